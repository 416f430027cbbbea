/*
 * Builds and fills one row of the shop list for a single lineup item: ruby and gold prices, how
 * many own it, rarity, a weapon or costume stat block, and a clickable icon. Create instantiates
 * the row prefab under a parent and adds this component. Its Awake caches the child widgets and
 * sets m_isCanInitialize only if all of them are found. Initialize then fills the row and wires
 * input. Clicks on the row or its icon reach ClickCallback, and a long tap on the icon reaches
 * IconLongTapCallback, each with the lineup stored in m_lineup.
 */
using System;
using UnityEngine;

public class ShopLineupUI : MonoBehaviour
{
	/// <summary>
	/// Read by the click and long-tap delegates when they fire, so they report the lineup from the
	/// latest Initialize call.
	/// </summary>
	private ShopLineupData m_lineup = null;

	private GarbezaUIButton m_button = null;

	private GameObject m_goIconParent = null;

	private ItemRarityUI m_rarity = null;

	private GameObject m_goWeaponInfoRoot = null;

	private GarbezaUIText m_weaponAttackText = null;

	private GarbezaUIText m_weaponAttackTypeText = null;

	private GarbezaUIText m_weaponRangeText = null;

	private GameObject m_goCostumeInfoRoot = null;

	private UITexture m_costumeAbilityIcon = null;

	private GarbezaUIText m_costumeHpText = null;

	private GarbezaUIText m_costumeDefenseText = null;

	private GarbezaUIText m_rubyNumText = null;

	private GarbezaUIText m_goldNumText = null;

	private GarbezaUIText m_possessionNumText = null;

	private bool m_isCanInitialize = false;

	/// <summary>
	/// Callers can only assign these callbacks. Each one is invoked with m_lineup and skipped when
	/// null.
	/// </summary>
	public Action<ShopLineupData> ClickCallback
	{
		private get;
		set;
	}

	public Action<ShopLineupData> IconLongTapCallback
	{
		private get;
		set;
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
		if (!Utility.ComponentNullCheck<GarbezaUIButton>(base.gameObject, out this.m_button))
		{
			return;
		}
		if (!Utility.FindChildNullCheck(base.transform, "Root/IconPosition", out this.m_goIconParent))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck<ItemRarityUI>(base.gameObject, "Root/RarityAll", out this.m_rarity))
		{
			return;
		}
		if (!Utility.FindChildNullCheck(base.transform, "Root/WeaponInfoAll", out this.m_goWeaponInfoRoot) || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(this.m_goWeaponInfoRoot, "MaxAttackAll/MAXAttackNum", out this.m_weaponAttackText) || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(this.m_goWeaponInfoRoot, "TypeAll/TypeContent", out this.m_weaponAttackTypeText) || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(this.m_goWeaponInfoRoot, "TypeAll/Range", out this.m_weaponRangeText))
		{
			return;
		}
		if (!Utility.FindChildNullCheck(base.transform, "Root/CostumeInfoAll", out this.m_goCostumeInfoRoot) || !Utility.FindChildAndComponentNullCheck<UITexture>(this.m_goCostumeInfoRoot, "AbilityIconPosition", out this.m_costumeAbilityIcon) || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(this.m_goCostumeInfoRoot, "MaxHPAll/MAXHPNum", out this.m_costumeHpText) || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(this.m_goCostumeInfoRoot, "MaxDefAll/MAXDefNum", out this.m_costumeDefenseText))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(base.gameObject, "Root/RubyAll/RubyNum", out this.m_rubyNumText))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(base.gameObject, "Root/GoldAll/GoldNum", out this.m_goldNumText))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(base.gameObject, "Root/PossessionAll/Possession", out this.m_possessionNumText))
		{
			return;
		}
		this.m_isCanInitialize = true;
	}

	/// <summary>
	/// Logs an error and returns null when the prefab could not be created.
	/// </summary>
	public static ShopLineupUI Create(GameObject parent, string objName = "ShopLineupUI")
	{
		GameObject gameObject = GarbezaUIUtility.CreateGameObject(objName, parent, "2D/Parts/ScrollMenu/ShopCommodity_Org");
		if (gameObject == null)
		{
			Console.LogError("Miss ShopLineupUI Create", true);
			return null;
		}
		return Utility.SetComponent<ShopLineupUI>(gameObject);
	}

	public void Initialize(ShopLineupData lineup, int offset)
	{
		if (!this.m_isCanInitialize)
		{
			Console.LogError("Not Initialize", true);
			return;
		}
		if (lineup == null)
		{
			Console.LogError("ShopLineupData null", true);
			return;
		}
		// Clears the icon from an earlier Initialize so a reused row holds one icon; Unity removes
		// the destroyed objects at the end of the frame.
		foreach (Transform item in this.m_goIconParent.transform)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		this.m_lineup = lineup;
		// A price of zero or below shows the system text txt_shop_0014 in place of a number; a
		// positive price is formatted with txt_shop_0019.
		if (lineup.PriceRuby > 0)
		{
			this.m_rubyNumText.Text = string.Format(this.SystemText.GetText("txt_shop_0019"), lineup.PriceRuby);
		}
		else
		{
			this.m_rubyNumText.SystemID = "txt_shop_0014";
		}
		if (lineup.PriceGold > 0)
		{
			this.m_goldNumText.Text = string.Format(this.SystemText.GetText("txt_shop_0019"), lineup.PriceGold);
		}
		else
		{
			this.m_goldNumText.SystemID = "txt_shop_0014";
		}
		this.m_possessionNumText.Text = string.Format(this.SystemText.GetText("txt_shop_0015"), lineup.OwnPersonCount);
		// Builds a temporary ItemData raised to its maximum level, with the total exp for that
		// level, so the row shows the item's stats at that level.
		ItemData itemData = new ItemData(lineup);
		itemData.Level = itemData.MaxLevel;
		itemData.NowTotalExp = EnhancementMaster.GetTargetExp(ref itemData, itemData.Level);
		this.m_button.Label.Text = itemData.Name;
		this.m_rarity.SetRarity(itemData.Rarity, itemData.EvoRank);
		switch (itemData.Type)
		{
		case ItemType.Weapon:
		{
			// Current attack is set to the maximum before FixAttack is read, and the costume block
			// is hidden so only weapon stats show.
			itemData.Weapon.NowAttack = itemData.Weapon.MaxAttack;
			this.m_goCostumeInfoRoot.SetActive(false);
			this.m_goWeaponInfoRoot.SetActive(true);
			this.m_weaponAttackText.Text = string.Format("{0}", itemData.Weapon.FixAttack());
			this.m_weaponAttackTypeText.Text = itemData.Weapon.GetAttackType();
			this.m_weaponRangeText.Text = string.Format("{0}", itemData.Weapon.Range);
			WeaponIconUI weaponIconUI = WeaponIconUI.CreateUI(this.m_goIconParent, BaseIconUI.ICON_TYPE.M, itemData.IconId);
			weaponIconUI.SetWeaponData(itemData.Weapon, itemData.Unit);
			// A long tap that happens during a drag is ignored.
			weaponIconUI.InputUI.LongTapCallback = delegate(InputPartsUI input)
			{
				if (input.IsDrag)
				{
					return;
				}
				if (this.IconLongTapCallback != null)
				{
					this.IconLongTapCallback(this.m_lineup);
				}
			};
			// A tap on the icon acts as a tap on the row button and plays the button's tap sound.
			weaponIconUI.InputUI.ClickCallback = delegate(InputPartsUI input)
			{
				this.m_button.Click();
				Toolbox.Get<SoundManager>().PlaySe(this.m_button.TapSE, null);
			};
			break;
		}
		case ItemType.Costume:
		{
			itemData.Costume.NowDefense = itemData.Costume.MaxDefense;
			itemData.Costume.NowHp = itemData.Costume.MaxHp;
			this.m_goCostumeInfoRoot.SetActive(true);
			this.m_costumeHpText.Text = string.Format("{0}", itemData.Costume.FixHp());
			this.m_costumeDefenseText.Text = string.Format("{0}", itemData.Costume.FixDefense());
			string iconName = itemData.Costume.Ability.IconName;
			// An empty icon name clears the texture. A name missing from
			// IconCacheLoader.AllCacheDict logs an error and leaves whatever texture was there
			// before.
			if (!string.IsNullOrEmpty(iconName))
			{
				Texture2D mainTexture = null;
				if (IconCacheLoader.AllCacheDict.TryGetValue(iconName, out mainTexture))
				{
					this.m_costumeAbilityIcon.mainTexture = mainTexture;
				}
				else
				{
					Console.LogError("Not IconCacheLoader.AllCacheDict key = " + iconName, true);
				}
			}
			else
			{
				this.m_costumeAbilityIcon.mainTexture = null;
			}
			this.m_goWeaponInfoRoot.SetActive(false);
			CostumeIconUI costumeIconUI = CostumeIconUI.CreateUI(this.m_goIconParent, BaseIconUI.ICON_TYPE.M, itemData.IconId);
			costumeIconUI.SetCostumeData(itemData.Costume);
			costumeIconUI.InputUI.LongTapCallback = delegate(InputPartsUI input)
			{
				if (input.IsDrag)
				{
					return;
				}
				if (this.IconLongTapCallback != null)
				{
					this.IconLongTapCallback(this.m_lineup);
				}
			};
			costumeIconUI.InputUI.ClickCallback = delegate(InputPartsUI input)
			{
				this.m_button.Click();
				Toolbox.Get<SoundManager>().PlaySe(this.m_button.TapSE, null);
			};
			break;
		}
		// An unknown type returns before the button callback and depth are set, so the row keeps
		// whatever an earlier Initialize set.
		default:
			Console.LogError(string.Format("Illegal ItemData Type = {0} Id = {1}", lineup.Type, lineup.Id), true);
			return;
		}
		// The row button forwards its finished click to ClickCallback with the current lineup.
		this.m_button.FinishCallback = delegate(GarbezaUIButton buuton)
		{
			if (this.ClickCallback != null)
			{
				this.ClickCallback(this.m_lineup);
			}
		};
		// Input limiting and depth setup run last, after the callbacks are wired; offset is handed
		// to ZtoDepth as given.
		Utility.DisableMultipleInput(this.m_button);
		GarbezaUIUtility.ZtoDepth(base.gameObject, offset);
	}
}
