/*
 * Fills a pickup detail panel with icons for every item in a pickup set, up to twelve, and reports
 * long taps on them. Awake caches the open/close component, twelve icon slots named IconPosition_1
 * to IconPosition_12, and two buttons. It sets m_isCanInitialize only when all of them are found.
 * SetPickup rebuilds the icons and a dictionary from each icon's input component to its lineup.
 * The long-tap delegates use that dictionary to find the item that was tapped.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopPickupDetailUI : MonoBehaviour
{
	/// <summary>
	/// Matches the number of icon slots; the loops and the array size use the same value of 12.
	/// </summary>
	private const int MaxLineup = 12;

	private CommonOpenClose m_openClose = null;

	private GameObject[] m_goIconParents = new GameObject[12];

	private GarbezaUIButton m_purchaseButton = null;

	private GarbezaUIButton m_backButton = null;

	private bool m_isCanInitialize = false;

	/// <summary>
	/// Keyed by icon input so a long tap can be mapped back to its lineup; cleared on each
	/// SetPickup call.
	/// </summary>
	private Dictionary<InputPartsUI, ShopLineupData> m_lineupButtonDictionary = new Dictionary<InputPartsUI, ShopLineupData>();

	public CommonOpenClose OpenClose
	{
		get
		{
			return this.m_openClose;
		}
	}

	public GarbezaUIButton PurchaseButton
	{
		get
		{
			return this.m_purchaseButton;
		}
	}

	public GarbezaUIButton BackButton
	{
		get
		{
			return this.m_backButton;
		}
	}

	public System.Action<ShopLineupData> IconLongTapCallback
	{
		private get;
		set;
	}

	private void Awake()
	{
		if (!Utility.ComponentNullCheck<CommonOpenClose>(base.gameObject, out this.m_openClose))
		{
			return;
		}
		// Slot names are 1-based while the array index is 0-based, so index 0 holds
		// IconPosition_1.
		for (int i = 0; i < 12; i++)
		{
			string name = string.Format("IconPositionAll/IconPosition_{0}", i + 1);
			if (!Utility.FindChildNullCheck(base.transform, name, out this.m_goIconParents[i]))
			{
				return;
			}
		}
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(base.gameObject, "PurchaseButton", out this.m_purchaseButton))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(base.gameObject, "BackButton", out this.m_backButton))
		{
			return;
		}
		this.m_isCanInitialize = true;
	}

	public void Open(System.Action finishCallback = null)
	{
		if (!this.m_isCanInitialize)
		{
			Console.LogError("Not Initialize", true);
			return;
		}
		this.m_openClose.Open(finishCallback);
	}

	public void Close(System.Action finishCallback = null)
	{
		if (!this.m_isCanInitialize)
		{
			Console.LogError("Not Initialize", true);
			return;
		}
		this.m_openClose.Close(finishCallback);
	}

	public void SetPickup(ShopPickupData pickupData)
	{
		if (!this.m_isCanInitialize)
		{
			Console.LogError("Not Initialize", true);
			return;
		}
		if (pickupData == null)
		{
			Console.LogError("ShopPickupData null", true);
			return;
		}
		if (pickupData.PickUpSet == null)
		{
			Console.LogError("ShopPickupData.PickUpSet null", true);
			return;
		}
		// Old icons and the dictionary are cleared before the count is checked, so a set with zero
		// or more than twelve items leaves the panel empty.
		for (int i = 0; i < 12; i++)
		{
			foreach (Transform item in this.m_goIconParents[i].transform)
			{
				UnityEngine.Object.Destroy(item.gameObject);
			}
		}
		this.m_lineupButtonDictionary.Clear();
		int count = pickupData.PickUpSet.Count;
		if (count < 1 || count > 12)
		{
			Console.LogError("OutOfRange ShopPickupData.PickUpSet.Count = " + pickupData.PickUpSet.Count, true);
			return;
		}
		// A null entry or an unknown type stops the loop, leaving in place the icons already made
		// for earlier entries.
		for (int j = 0; j < count; j++)
		{
			ShopLineupData shopLineupData = pickupData.PickUpSet[j];
			if (shopLineupData == null)
			{
				Console.LogError(string.Format("ShopPickupData.PickUpSet[{0} null", j), true);
				return;
			}
			ItemType type = shopLineupData.Type;
			if (type != ItemType.Weapon)
			{
				if (type != ItemType.Costume)
				{
					Console.LogError(string.Format("Illegal ShopPickupData.PickUpSet[{0}].Type = {1}", j, shopLineupData.Type), true);
					return;
				}
				CostumeIconUI costumeIconUI = CostumeIconUI.CreateUI(this.m_goIconParents[j], BaseIconUI.ICON_TYPE.M2, null);
				// Places the new icon at z -1 relative to its slot.
				costumeIconUI.transform.localPosition = new Vector3(0f, 0f, -1f);
				costumeIconUI.SetCostumeData(shopLineupData.Costume);
				// Looks up the tapped input in the dictionary, so a tap on an icon that is not in
				// the current set does nothing.
				costumeIconUI.InputUI.LongTapCallback = delegate(InputPartsUI button)
				{
					if (this.IconLongTapCallback != null)
					{
						ShopLineupData arg;
						if (this.m_lineupButtonDictionary.TryGetValue(button, out arg))
						{
							this.IconLongTapCallback(arg);
						}
					}
				};
				this.m_lineupButtonDictionary.Add(costumeIconUI.InputUI, shopLineupData);
			}
			else
			{
				WeaponIconUI weaponIconUI = WeaponIconUI.CreateUI(this.m_goIconParents[j], BaseIconUI.ICON_TYPE.M2, null);
				weaponIconUI.transform.localPosition = new Vector3(0f, 0f, -1f);
				weaponIconUI.SetWeaponData(shopLineupData.Weapon, shopLineupData.Unit);
				weaponIconUI.InputUI.LongTapCallback = delegate(InputPartsUI button)
				{
					if (this.IconLongTapCallback != null)
					{
						ShopLineupData arg;
						if (this.m_lineupButtonDictionary.TryGetValue(button, out arg))
						{
							this.IconLongTapCallback(arg);
						}
					}
				};
				this.m_lineupButtonDictionary.Add(weaponIconUI.InputUI, shopLineupData);
			}
		}
	}
}
