/*
 * Turns order, sort and filter settings into display text by looking up keys in the system text
 * table fetched from Toolbox. The parameterless overloads read the current setting from
 * StaticGameVarbs and pass it to the typed overload. Filter names are built from FilterCategory
 * bit flags. A complete group mask gives one group text; otherwise each set member adds its own
 * text, joined with "/" by AddFilterText. When the text table is unavailable, the name methods
 * return an empty string.
 */
using System;
using UnityEngine;

/// <summary>
/// SortFilterText クラス
/// </summary>
public static class SortFilterText
{
	#region プロパティ

	/// <summary>
	/// Resolved through Toolbox on every access, not cached, so each method's null check sees the
	/// current instance.
	/// </summary>
	private static GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }

	#endregion

	#region パブリックメソッド

	#region ソート関連

	/// <summary>
	/// ソートの昇順・降順を文字列で取得
	/// <summary>
	/// <param name="order">ソートの昇順・降順</param>
	/// <returns>昇順・降順</returns>
	public static string GetOrderName(ListOrder order)
	{
		if (SystemText == null)
		{
			return string.Empty;
		}
		
		// Ascend and Descend each map to one text key. Any other value logs an error and returns
		// an empty string.
		switch (order)
		{
			case ListOrder.Ascend:
			{
				return SystemText.GetText("txt_sort_order_0001");
			}
			case ListOrder.Descend:
			{
				return SystemText.GetText("txt_sort_order_0002");
			}
			default:
			{
				Console.LogError("Illegal ListOrder = " + order, true);
				break;
			}
		}
		
		return string.Empty;
	}
	/// <summary>
	/// ソートの昇順・降順を文字列で取得
	/// </summary>
	/// <returns>昇順・降順</returns>
	public static string GetOrderName()
	{
		return GetOrderName(StaticGameVarbs.ListOrderType);	
	}

	/// <summary>
	/// ソートのデータ条件を文字列で取得
	/// <summary>
	/// <param name="category">ソートのデータ条件</param>
	/// <returns>データ条件</returns>
	public static string GetSortName(SortCategory category)
	{
		if (SystemText == null)
		{
			return string.Empty;
		}

		// Each SortCategory has its own text key. PictureBookID returns an empty string without a
		// lookup, and an unknown value logs an error and returns an empty string.
		switch (category)
		{
			case SortCategory.Obtaining:
			{
				return SystemText.GetText("txt_sort_0001");
			}
			case SortCategory.Rarity:
			{
				return SystemText.GetText("txt_sort_0002");
			}
			case SortCategory.Level:
			{
				return SystemText.GetText("txt_sort_0003");
			}
			case SortCategory.Attack:
			{
				return SystemText.GetText("txt_sort_0004");
			}
			case SortCategory.AttackType:
			{
				return SystemText.GetText("txt_sort_0005");
			}
			case SortCategory.AttackSpeed:
			{
				return SystemText.GetText("txt_sort_0006");
			}
			case SortCategory.Range:
			{
				return SystemText.GetText("txt_sort_0007");
			}
			case SortCategory.Grade:
			{
				return SystemText.GetText("txt_sort_0008");
			}
			case SortCategory.UnitSize:
			{
				return SystemText.GetText("txt_sort_0009");
			}
			case SortCategory.UnitHp:
			{
				return SystemText.GetText("txt_sort_0010");
			}
			case SortCategory.UnitAttack:
			{
				return SystemText.GetText("txt_sort_0011");
			}
			case SortCategory.UnitDefense:
			{
				return SystemText.GetText("txt_sort_0012");
			}
			case SortCategory.UnitSpeed:
			{
				return SystemText.GetText("txt_sort_0013");
			}
			case SortCategory.Hp:
			{
				return SystemText.GetText("txt_sort_0014");
			}		
			case SortCategory.Defense:
			{
				return SystemText.GetText("txt_sort_0015");
			}
			case SortCategory.Ability:
			{
				return SystemText.GetText("txt_sort_0016");
			}
			case SortCategory.Exp:
			{	
				return SystemText.GetText("txt_sort_0017");
			}
			case SortCategory.PictureBookID:
			{
				return string.Empty;
			}		
			case SortCategory.SalePrice:
			{
				return SystemText.GetText("txt_sort_0019");
			}
			case SortCategory.Price:
			{
				return SystemText.GetText("txt_sort_0020");
			}
			case SortCategory.SaleStartDate:
			{
				return SystemText.GetText("txt_sort_0021");
			}
			default:
			{
				Console.LogError("Illegal SortCategory = " + category, true);
				break;
			}
		}
		
		return string.Empty;
	}
	/// <summary>
	/// ソートのデータ条件を文字列で取得
	/// <summary>
	/// <returns>データ条件</returns>
	public static string GetSortName()
	{
		return GetSortName(StaticGameVarbs.SoCategory);	
	}

	#endregion

	#region フィルター関連

	/// <summary>
	/// フィルターの絞り込み条件を文字列で取得
	/// <summary>
	/// <param name="category">フィルターの絞り込み条件</param>
	/// <returns>絞込み条件</returns>
	public static string GetFilterName(FilterCategory category)
	{
		if (SystemText == null)
		{
			return string.Empty;
		}

		string filterName = string.Empty;
		// Both a full All mask and a value sharing no bit with All give the same all-items text.
		// Anything in between is spelled out by weapon and costume texts.
		if(IsFilter(category, FilterCategory.All) || ((category & FilterCategory.All) == 0))
		{
			filterName = SystemText.GetText("txt_filter_0001");
		}
		else
		{
			// Weapon text comes first, then costume text. They are joined with "/" only when both
			// are non-empty.
			filterName = GetWeaponFilterName(category);
			filterName = AddFilterText(filterName,GetCostumeFilterName(category));
		}

		#region 課金
		// A full AllPayment mask adds no payment text. Otherwise each of RubyAndGold, Ruby and
		// Gold whose bits are all present is appended in that order, even after the all-items
		// text.
		if(!IsFilter(category, FilterCategory.AllPayment))
		{
			if(IsFilter(category, FilterCategory.RubyAndGold))
			{
				filterName = AddFilterText(filterName,SystemText.GetText("txt_filter_0014"));
			}
			if(IsFilter(category, FilterCategory.Ruby))
			{
				filterName = AddFilterText(filterName,SystemText.GetText("txt_filter_0015"));
			}
			if(IsFilter(category, FilterCategory.Gold))
			{
				filterName = AddFilterText(filterName,SystemText.GetText("txt_filter_0016"));
			}
		}
		#endregion
		
		return filterName;
	}
	/// <summary>
	/// フィルターの絞り込み条件を文字列で取得
	/// <summary>
	/// <returns>絞込み条件</returns>
	public static string GetFilterName()
	{
		FilterCategory category = StaticGameVarbs.FilCategory;
		// With no filter chosen on the change list, the shown filter is derived from the selected
		// character's model gender: all six weapon bits plus that gender's costume bit. Other
		// gender values keep None.
		if(category == FilterCategory.None && StaticGameVarbs.ItListType == ItemListType.Change)
		{
			int id = StaticGameVarbs.SelectEquipCharaId;
			GenderType genderType = ModelStaticData.GetGenderType(StaticGameVarbs.UniqueCharacterList[id.ToString()].ModelId);
			switch(genderType)
			{
				case GenderType.Female:	// 女
					category = FilterCategory.Sword | FilterCategory.Lance | FilterCategory.Hammer | FilterCategory.Bow | FilterCategory.Gun | FilterCategory.Wand | FilterCategory.WoManCostume;
					break;
				case GenderType.Male:		// 男
					category = FilterCategory.Sword | FilterCategory.Lance | FilterCategory.Hammer | FilterCategory.Bow | FilterCategory.Gun | FilterCategory.Wand | FilterCategory.ManCostume;
					break;
				default:				// なんか別の指定
					break;
			}
						
		}
		
		return GetFilterName(category);
	}

	/// <summary>
	/// フィルターの武器の絞り込み条件を文字列で取得
	/// <summary>
	/// <param name="category">フィルターの絞り込み条件</param>
	/// <returns>絞込み条件</returns>
	public static string GetWeaponFilterName(FilterCategory category)
	{
		if (SystemText == null)
		{
			return string.Empty;
		}

		string filterName = string.Empty;
		// Checks go from widest to narrowest. The full Weapon mask gives one text and skips the
		// rest. Otherwise a ShortWeapon match skips the Sword, Lance and Hammer checks, and a
		// LongWeapon match skips Bow, Gun and Wand.
		if(IsFilter(category, FilterCategory.Weapon))
		{
			filterName = SystemText.GetText("txt_filter_0002");
		}
		else
		{
			if(IsFilter(category, FilterCategory.ShortWeapon))
			{
				filterName = SystemText.GetText("txt_filter_0003");
			}
			else
			{
				if(IsFilter(category, FilterCategory.Sword))
				{
					// filterName is still empty here, so plain assignment gives the same result as
					// AddFilterText.
					filterName = SystemText.GetText("txt_filter_0004");
				}
				if(IsFilter(category, FilterCategory.Lance))
				{
					filterName = AddFilterText(filterName,SystemText.GetText("txt_filter_0005"));
				}
				if(IsFilter(category, FilterCategory.Hammer))
				{
					filterName = AddFilterText(filterName,SystemText.GetText("txt_filter_0006"));
				}
			}

			if(IsFilter(category, FilterCategory.LongWeapon))
			{
				filterName = AddFilterText(filterName,SystemText.GetText("txt_filter_0007"));
			}
			else
			{
				if(IsFilter(category, FilterCategory.Bow))
				{
					filterName = AddFilterText(filterName,SystemText.GetText("txt_filter_0008"));
				}
				if(IsFilter(category, FilterCategory.Gun))
				{
					filterName = AddFilterText(filterName,SystemText.GetText("txt_filter_0009"));
				}
				if(IsFilter(category, FilterCategory.Wand))
				{
					filterName = AddFilterText(filterName,SystemText.GetText("txt_filter_0010"));
				}
			}
		}
		
		return filterName;
	}

	/// <summary>
	/// フィルターのコスチュームの絞り込み条件を文字列で取得
	/// <summary>
	/// <param name="category">フィルターの絞り込み条件</param>
	/// <returns>絞込み条件</returns>
	public static string GetCostumeFilterName(FilterCategory category)
	{
		if (SystemText == null)
		{
			return string.Empty;
		}

		string filterName = string.Empty;
		
		// Only the first match is used, in the order Costume, ManCostume, WoManCostume, so at most
		// one costume text is returned.
		if(IsFilter(category, FilterCategory.Costume))
		{
			filterName = SystemText.GetText("txt_filter_0011");
		}
		else if(IsFilter(category, FilterCategory.ManCostume))
		{
			filterName = SystemText.GetText("txt_filter_0012");
		}
		else if(IsFilter(category, FilterCategory.WoManCostume))
		{
			filterName = SystemText.GetText("txt_filter_0013");
		}
		
		return filterName;
	}

	/// <summary>
	/// 指定した絞込み条件かどうか
	/// </summary>
	/// <param name="target">確認元</param>
	/// <param name="flag">確認する絞込み条件</param>
	/// <returns>指定した絞込み条件だったらtrue</returns>
	public static bool IsFilter(FilterCategory target, FilterCategory flag)
	{
		// Every bit of flag must be present. IsFilter(Sword | Lance, Sword) is true,
		// IsFilter(Sword, Sword | Lance) is false, and a flag of 0 always matches.
		return ((target & flag) == flag);
	}

	#endregion
	#endregion
	#region プライベートメソッド

	/// <summary>
	/// 元の文字列の最後にテキストを加える
	/// <summary>
	/// <param name="originalText">元の文字列</param>
	/// <param name="addText">付加する文字列</param>
	/// <returns>付加済みの文字列</returns>
	private static string AddFilterText(string originalText, string addText)
	{
		// A null or empty addText keeps the original, and an empty original takes addText as is.
		// Otherwise the two are joined with "/": ("A", "B") gives "A/B".
		if( string.IsNullOrEmpty(addText) )
		{
			return originalText;
		}
		else if( string.IsNullOrEmpty(originalText) )
		{
			return addText;
		}
		else
		{
			return originalText + "/" + addText;
		}
	}
	#endregion
}
