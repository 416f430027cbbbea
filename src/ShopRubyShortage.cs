/*
 * Fills and shows the notice that the player holds too little ruby, for either a single lineup
 * item or a whole pickup. Awake caches the child widgets and sets m_isCanInitialize only if all of
 * them were found. The serialized m_isPickupWindow flag selects which Initialize overload is
 * accepted. Both overloads write the name and amounts through InitializeCommon, and the lineup
 * overload also sets rarity and rebuilds the icon. Open and Close then drive the shared open/close
 * component.
 */
using UnityEngine;

public class ShopRubyShortage : MonoBehaviour
{
	private CommonOpenClose m_openClose = null;

	private GarbezaUIText m_nameText = null;

	private ItemRarityUI m_rarity = null;

	private GameObject m_goIconParent = null;

	private BaseIconUI m_icon = null;

	private GarbezaUIText m_priceText = null;

	private GarbezaUIText m_shortageText = null;

	private GarbezaUIButton m_purchaseButton = null;

	/// <summary>
	/// Looked up from the child named BackButton and exposed as CancelButton.
	/// </summary>
	private GarbezaUIButton m_cancelButton = null;

	[SerializeField]
	private bool m_isPickupWindow = false;

	private bool m_isCanInitialize = false;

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

	public GarbezaUIButton CancelButton
	{
		get
		{
			return this.m_cancelButton;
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
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(base.gameObject, "EquipAll/EquipName", out this.m_nameText))
		{
			return;
		}
		// Pickup windows skip the rarity and icon lookups, which leaves those fields null.
		if (!this.m_isPickupWindow)
		{
			if (!Utility.FindChildAndComponentNullCheck<ItemRarityUI>(base.gameObject, "EquipAll/RarityAll", out this.m_rarity))
			{
				return;
			}
			if (!Utility.FindChildNullCheck(base.transform, "EquipAll/Icon_M_Position", out this.m_goIconParent))
			{
				return;
			}
		}
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(base.gameObject, "PriceRubyAll/Number", out this.m_priceText))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(base.gameObject, "ShortageAll/NumAll/Number", out this.m_shortageText))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(base.gameObject, "PurchaseButton", out this.m_purchaseButton))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(base.gameObject, "BackButton", out this.m_cancelButton))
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
		if (this.m_isPickupWindow)
		{
			Console.LogError("Not Lineup", true);
			return;
		}
		this.InitializeCommon(lineup.Name, lineup.PriceRuby);
		this.m_rarity.SetRarity(lineup.Rarity, lineup.EvoRank);
		// The earlier icon is destroyed before a new one is made, so repeated calls keep only one
		// icon.
		if (this.m_icon != null)
		{
			UnityEngine.Object.Destroy(this.m_icon.gameObject);
			this.m_icon = null;
		}
		this.m_icon = BaseIconUI.CreateUI(this.m_goIconParent, BaseIconUI.ICON_TYPE.M, lineup.Type, null);
		this.m_icon.SetItemData(new ItemData(lineup));
		// The icon parent's depth is then set from this window's own local z position.
		GarbezaUIUtility.ZtoDepth(this.m_goIconParent, base.transform.localPosition.z);
	}

	public void Initialize(ShopPickupData pickup)
	{
		if (!this.m_isCanInitialize)
		{
			Console.LogError("Not Initialize", true);
			return;
		}
		if (!this.m_isPickupWindow)
		{
			Console.LogError("Not Pickup", true);
			return;
		}
		this.InitializeCommon(pickup.PickUpName, pickup.PriceRuby);
	}

	public void Open(System.Action finishCallback = null)
	{
		if (!this.m_isCanInitialize)
		{
			Console.LogError("Not Initialize", true);
			return;
		}
		// Wraps the callback so the open/close component gets a delegate even when none was
		// passed.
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
	/// Fills the texts only when ruby minus price is negative. Example: holding 50 ruby against a
	/// price of 120 gives num = -70, so the shortage text shows 50 and 70. With enough ruby it logs
	/// an error and leaves the texts unchanged.
	/// </summary>
	private void InitializeCommon(string itemName, int price)
	{
		int ruby = StaticGameVarbs.PlayerUserStatus.Ruby;
		int num = ruby - price;
		if (num < 0)
		{
			this.m_nameText.Text = itemName;
			this.m_priceText.Text = string.Format(this.SystemText.GetText("txt_shop_0019"), price);
			this.m_shortageText.Text = string.Format(this.SystemText.GetText("txt_shop_0025"), ruby, -num);
		}
		else
		{
			Console.LogError(string.Format("CarryRuby({0}) >= PriceRuby({1})", ruby, price), true);
		}
	}
}
