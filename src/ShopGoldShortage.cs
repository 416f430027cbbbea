/*
 * Fills and shows the notice that the player holds too little gold for a shop lineup item. Awake
 * caches the child widgets and sets m_isCanInitialize only when every lookup succeeds; Initialize,
 * Open and Close all check that flag. Initialize writes the name and amounts through
 * InitializeCommon, then sets rarity and builds a weapon or costume icon under the icon parent.
 */
using UnityEngine;

public class ShopGoldShortage : MonoBehaviour
{
	private CommonOpenClose m_openClose = null;

	private GarbezaUIText m_nameText = null;

	private ItemRarityUI m_rarity = null;

	private GameObject m_goIconParent = null;

	private BaseIconUI m_icon = null;

	private GarbezaUIText m_priceText = null;

	private GarbezaUIText m_shortageText = null;

	private GarbezaUIButton m_okButton = null;

	private bool m_isCanInitialize = false;

	public CommonOpenClose OpenClose
	{
		get
		{
			return this.m_openClose;
		}
	}

	public GarbezaUIButton OKButton
	{
		get
		{
			return this.m_okButton;
		}
	}

	private GarbezaSystemText SystemText
	{
		get
		{
			return Toolbox.Get<GarbezaSystemText>();
		}
	}

	private void Awake()
	{
		if (!Utility.ComponentNullCheck<CommonOpenClose>(base.gameObject, out this.m_openClose))
		{
			return;
		}
		// The || chain stops at the first failed lookup, which leaves later fields null and the
		// window unusable.
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(base.gameObject, "EquipAll/EquipName", out this.m_nameText) || !Utility.FindChildAndComponentNullCheck<ItemRarityUI>(base.gameObject, "EquipAll/RarityAll", out this.m_rarity) || !Utility.FindChildNullCheck(base.transform, "EquipAll/Icon_M_Position", out this.m_goIconParent))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(base.gameObject, "PriceGoldAll/Number", out this.m_priceText))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(base.gameObject, "ShortageAll/NumAll/Number", out this.m_shortageText))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(base.gameObject, "OKButton", out this.m_okButton))
		{
			return;
		}
		this.m_isCanInitialize = true;
	}

	public void Initialize(ShopLineupData lineup)
	{
		if (!this.m_isCanInitialize)
		{
			Console.LogError("Not Initialize", true);
			return;
		}
		this.InitializeCommon(lineup.Name, lineup.PriceGold);
		this.m_rarity.SetRarity(lineup.Rarity, lineup.EvoRank);
		// Any icon from an earlier call is destroyed first. If the type is neither weapon nor
		// costume, m_icon then stays null.
		if (this.m_icon != null)
		{
			UnityEngine.Object.Destroy(this.m_icon.gameObject);
			this.m_icon = null;
		}
		ItemType type = lineup.Type;
		if (type == ItemType.Weapon)
		{
			WeaponIconUI weaponIconUI = WeaponIconUI.CreateUI(this.m_goIconParent, BaseIconUI.ICON_TYPE.M, null);
			weaponIconUI.SetWeaponData(lineup.Weapon, lineup.Unit);
			this.m_icon = weaponIconUI;
		}
		else if (type != ItemType.Costume)
		{
			Console.LogError("Illegal ItemType " + lineup.Type, true);
		}
		else
		{
			CostumeIconUI costumeIconUI = CostumeIconUI.CreateUI(this.m_goIconParent, BaseIconUI.ICON_TYPE.M, null);
			costumeIconUI.SetCostumeData(lineup.Costume);
			this.m_icon = costumeIconUI;
		}
	}

	public void Open(System.Action finishCallback = null)
	{
		if (!this.m_isCanInitialize)
		{
			Console.LogError("Not Initialize", true);
			return;
		}
		// Wraps the callback so CommonOpenClose receives a delegate even when none was passed;
		// Close passes its callback through unchanged.
		this.m_openClose.Open(delegate
		{
			if (finishCallback != null)
			{
				finishCallback();
			}
		});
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

	/// <summary>
	/// Fills the texts only when gold minus price is negative. Example: holding 200 gold against a
	/// price of 500 gives num = -300, so the shortage text shows 200 and 300. With enough gold it
	/// logs an error and leaves the texts as they were, while Initialize still goes on to set
	/// rarity and icon.
	/// </summary>
	private void InitializeCommon(string itemName, int price)
	{
		int gold = StaticGameVarbs.PlayerUserStatus.Gold;
		int num = gold - price;
		if (num < 0)
		{
			this.m_nameText.Text = itemName;
			this.m_priceText.Text = string.Format(this.SystemText.GetText("txt_shop_0019"), price);
			this.m_shortageText.Text = string.Format(this.SystemText.GetText("txt_shop_0025"), gold, -num);
		}
		else
		{
			Console.LogError(string.Format("CarryGold({0}) >= PriceGold({1})", gold, price), true);
		}
	}
}
