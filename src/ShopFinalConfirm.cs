/*
 * Fills and shows the purchase confirmation window for a shop item, paid in either gold or ruby.
 * Awake looks up every child widget once and sets m_isCanInitialize only if all of them were
 * found; each public method checks that flag first. A caller fills the window with one of the two
 * Initialize overloads, then shows it with Open and hides it with Close. Both overloads funnel
 * into InitializeCommon for the name, price and balance texts. The serialized m_isPickupWindow
 * flag decides which overload is accepted and whether the rarity and icon widgets are looked up at
 * all.
 */
using UnityEngine;

public class ShopFinalConfirm : MonoBehaviour
{
	private CommonOpenClose m_openClose = null;

	private GameObject m_goIconParent = null;

	private BaseIconUI m_icon = null;

	private GarbezaUIText m_nameText = null;

	private ItemRarityUI m_rarity = null;

	private GarbezaUIText m_priceText = null;

	private UISprite m_priceRubyIcon = null;

	private UISprite m_priceGoldIcon = null;

	private GarbezaUIText m_spendBeforeText = null;

	private GarbezaUIText m_spendAfterText = null;

	private UISprite m_spendRubyIcon = null;

	private UISprite m_spendGoldIcon = null;

	private GarbezaUIButton m_purchaseButton = null;

	private GarbezaUIButton m_backButton = null;

	[SerializeField]
	private bool m_isPickupWindow = false;

	/// <summary>
	/// True only when Awake got past every lookup. An early return leaves it false, and every
	/// public method then logs an error and does nothing.
	/// </summary>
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

	public GarbezaUIButton BackButton
	{
		get
		{
			return this.m_backButton;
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
		// Rarity and icon parent are looked up only for lineup windows, so in a pickup window
		// m_rarity and m_goIconParent stay null.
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
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(base.gameObject, "CostAll/Number", out this.m_priceText))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck<UISprite>(base.gameObject, "CostAll/RubyIcon", out this.m_priceRubyIcon))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck<UISprite>(base.gameObject, "CostAll/GoldIcon", out this.m_priceGoldIcon))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(base.gameObject, "OwnAll/NumAll/Before", out this.m_spendBeforeText))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(base.gameObject, "OwnAll/NumAll/After", out this.m_spendAfterText))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck<UISprite>(base.gameObject, "OwnAll/OwnTitleAll/RubyIcon", out this.m_spendRubyIcon))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck<UISprite>(base.gameObject, "OwnAll/OwnTitleAll/GoldIcon", out this.m_spendGoldIcon))
		{
			return;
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

	public void Initialize(ShopLineupData lineup, bool isPurchaseWithGold)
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
		ItemData itemData = new ItemData(lineup);
		// Picks the price that matches the paying currency; the same flag later chooses which
		// icons InitializeCommon shows.
		int price = (!isPurchaseWithGold) ? lineup.PriceRuby : lineup.PriceGold;
		this.InitializeCommon(itemData.Name, price, isPurchaseWithGold);
		this.m_rarity.SetRarity(itemData.Rarity, itemData.EvoRank);
		// Removes the icon from a previous Initialize call, so repeated calls leave only one icon
		// under the parent.
		if (this.m_icon != null)
		{
			UnityEngine.Object.Destroy(this.m_icon.gameObject);
			this.m_icon = null;
		}
		this.m_icon = BaseIconUI.CreateUI(this.m_goIconParent, BaseIconUI.ICON_TYPE.M, lineup.Type, null);
		this.m_icon.SetItemData(itemData);
	}

	public void Initialize(ShopPickupData pickup, bool isPurchaseWithGold)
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
		int price = (!isPurchaseWithGold) ? pickup.PriceRuby : pickup.PriceGold;
		this.InitializeCommon(pickup.PickUpName, price, isPurchaseWithGold);
	}

	public void Open(System.Action finishCallback = null)
	{
		if (!this.m_isCanInitialize)
		{
			Console.LogError("Not Initialize", true);
			return;
		}
		// Wraps the callback so the open/close component gets a non-null delegate even when the
		// caller passed none; Close passes its callback through unchanged.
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
	/// Shows only the icons for the paying currency and reads the player's current balance in it.
	/// Example: paying 300 gold while holding 1000 gold shows 1000 before and 700 after. The after
	/// value is num - price with no lower bound.
	/// </summary>
	private void InitializeCommon(string text, int price, bool isPurchaseWithGold)
	{
		int num = 0;
		if (isPurchaseWithGold)
		{
			this.m_priceGoldIcon.enabled = true;
			this.m_spendGoldIcon.enabled = true;
			this.m_priceRubyIcon.enabled = false;
			this.m_spendRubyIcon.enabled = false;
			num = StaticGameVarbs.PlayerUserStatus.Gold;
		}
		else
		{
			this.m_priceGoldIcon.enabled = false;
			this.m_spendGoldIcon.enabled = false;
			this.m_priceRubyIcon.enabled = true;
			this.m_spendRubyIcon.enabled = true;
			num = StaticGameVarbs.PlayerUserStatus.Ruby;
		}
		this.m_nameText.Text = text;
		this.m_priceText.Text = string.Format(this.SystemText.GetText("txt_shop_0019"), price);
		this.m_spendBeforeText.Text = string.Format(this.SystemText.GetText("txt_shop_0019"), num);
		// The after text uses its own format string, txt_shop_0038, while the price and before
		// texts share txt_shop_0019.
		this.m_spendAfterText.Text = string.Format(this.SystemText.GetText("txt_shop_0038"), num - price);
	}
}
