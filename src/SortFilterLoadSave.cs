/*
 * Keeps one saved row of sort and filter settings per SortFilterSeveSceneCategory value in the
 * SortFilterData JSON store. LoadSortFilterDB reads the store and rebuilds it from defaults when
 * it is missing or has the wrong number of entries. It also fills any short row from
 * GetDefaultValue. SaveSortFilterDB loads the full table that way, replaces the current screen's
 * row with the global StaticGameVarbs values, and writes the table back.
 */
using System.Collections.Generic;

public static class SortFilterLoadSave
{
	/// <summary>
	/// ソートフィルターデータ取得
	/// </summary>
	/// <returns></returns>
	public static Dictionary<string, object> LoadSortFilterDB()
	{
		Dictionary<string, object> saveData = JsonDbFiler.Load(JsonDBID.SortFilterData, string.Empty);

		// Only the number of top-level entries is checked here. A table with the right count
		// passes even if a row is short; the loop below handles short rows.
		if(saveData == null || saveData.Count != (int)SortFilterSeveSceneCategory.Count)
		{
			// なんかおかしなデータだったら初期化
			saveData = CreateSortFilterInitialData();
		}

		// ここまで来たらちゃんとした形っぽいので値チェックする。
		JsonNode saveDataJsonNode = JsonNode.Parse(MiniJSON.Json.Serialize(saveData));
		// Each row is rebuilt as a fresh int[] of length SaveTypeList.Count, read through a
		// JsonNode built from the serialized table.
		Dictionary<string, object> data = new Dictionary<string, object>();
		for(int i= 0; i < (int)SortFilterSeveSceneCategory.Count; i++)
		{
			int[] values = new int[(int)SaveTypeList.Count];
			SortFilterSeveSceneCategory category = (SortFilterSeveSceneCategory)i;
			for(int j = 0; j < (int)SaveTypeList.Count; j++)
			{
				// Slot j is read as (SaveTypeList)j. A stored row shorter than SaveTypeList.Count
				// takes defaults for the missing slots: a row of 3 keeps slots 0 to 2 and fills 3
				// and 4 from defaults. Extra stored entries are dropped.
				if(j < saveDataJsonNode[category.ToString()].Count)
				{
					// 値がちゃんとあるなら保存されている値を入れて
					values[j] = (int)saveDataJsonNode[category.ToString()][j].Get<long>();
				}
				else
				{
					// 値がおかしかったらデフォルト値を入れる
					values[j] = GetDefaultValue(category, (SaveTypeList)j);
				}
			}
			data[category.ToString()] = values;
		}

		return data;
	}

	/// <summary>
	/// ソートフィルターの現在値を保存する
	/// </summary>
	public static void SaveSortFilterDB()
	{
		Dictionary<string, object> sortFilter = LoadSortFilterDB();
		// The array's fixed size must equal its element count to compile, so SaveTypeList.Count is
		// 5. These five values must stay in the SaveTypeList order that Load and GetDefaultValue
		// use. The bool is stored as 1 or 0.
		sortFilter[StaticGameVarbs.FilSoSeveSceneName.ToString()] = new int[(int)SaveTypeList.Count]{(int)StaticGameVarbs.FilCategory,
			(int)StaticGameVarbs.SoCategory,
			(int)StaticGameVarbs.ListOrderType,
			(int)StaticGameVarbs.SortMenuType,
			(StaticGameVarbs.IsEquippedItemWithFrontOfList ? 1 : 0) };

		// Writes the whole table, so the other categories' rows are saved back as loaded.
		JsonDbFiler.Save(sortFilter, JsonDBID.SortFilterData, string.Empty);
	}

	/// <summary>
	/// 初期値作成
	/// </summary>
	public static Dictionary<string, object> CreateSortFilterInitialData()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		for(int i= 0; i < (int)SortFilterSeveSceneCategory.Count; i++)
		{
			int[] defaultValue = new int[(int)SaveTypeList.Count];
			SortFilterSeveSceneCategory category = (SortFilterSeveSceneCategory)i;
			for(int j = 0; j < defaultValue.Length; j++)
			{
				defaultValue[j] = GetDefaultValue(category, (SaveTypeList)j);
			}
			// Keys are the enum member names, the same strings Load looks up, so renaming a member
			// changes the key.
			data.Add(category.ToString(), defaultValue);
		}
		// Saves the defaults at once and resets the global sort menu type. When LoadSortFilterDB
		// calls this, both saved and in-memory state change.
		JsonDbFiler.Save(data, JsonDBID.SortFilterData, string.Empty);

		StaticGameVarbs.SortMenuType = SortMenuBaseUI.SortMenuType.EasyDetail;

		return data;
	}

	/// <summary>
	/// Filter defaults to 0 for list screens, all six weapon bits for ChangeWeapon, and one costume
	/// bit for costume screens. SortType is EasyDetail for every category. The equipped-item flag
	/// is 0 only for PictureBook. An unhandled category or type logs an error and returns 0.
	/// </summary>
	private static int GetDefaultValue(SortFilterSeveSceneCategory category, SaveTypeList type)
	{	
		int result = 0;

		switch(type)
		{
			case SaveTypeList.Filter :
				switch(category)
				{
					case SortFilterSeveSceneCategory.ReinforceBase:
					case SortFilterSeveSceneCategory.ReinforceMaterial:
					case SortFilterSeveSceneCategory.EvolutionBase:
					case SortFilterSeveSceneCategory.Warehouse:
					case SortFilterSeveSceneCategory.PictureBook:
					case SortFilterSeveSceneCategory.Shop:
						result = 0;
						break;
					case SortFilterSeveSceneCategory.ChangeWeapon:
						result = (int)(FilterCategory.Sword | FilterCategory.Lance | FilterCategory.Hammer | FilterCategory.Bow | FilterCategory.Gun | FilterCategory.Wand);
						break;
					case SortFilterSeveSceneCategory.ChangeManCostume:
						result = (int)(FilterCategory.ManCostume);
						break;
					case SortFilterSeveSceneCategory.ChangeWoManCostume:
						result = (int)(FilterCategory.WoManCostume);
						break;
					default:
						Console.LogError("Illegal SortFilterSeveSceneCategory = " + category, true);
						break;
				}
				break;

			case SaveTypeList.Sort :
				switch(category)
				{
					case SortFilterSeveSceneCategory.ReinforceBase:
					case SortFilterSeveSceneCategory.EvolutionBase:
					case SortFilterSeveSceneCategory.Warehouse:
						result = (int)(SortCategory.Obtaining);
						break;
					case SortFilterSeveSceneCategory.ReinforceMaterial:
						result = (int)(SortCategory.Exp);
						break;
					case SortFilterSeveSceneCategory.ChangeWeapon:
					case SortFilterSeveSceneCategory.ChangeManCostume:
					case SortFilterSeveSceneCategory.ChangeWoManCostume:
						result = (int)(SortCategory.Rarity);
						break;
					case SortFilterSeveSceneCategory.PictureBook:
						result = (int)(SortCategory.PictureBookID);
						break;
					case SortFilterSeveSceneCategory.Shop:
						result = (int)(SortCategory.SaleStartDate);
						break;
					default:
						Console.LogError("Illegal SortFilterSeveSceneCategory = " + category, true);
						break;
				}
				break;
			case SaveTypeList.Order :
				switch(category)
				{
					case SortFilterSeveSceneCategory.ReinforceBase:
					case SortFilterSeveSceneCategory.EvolutionBase:
					case SortFilterSeveSceneCategory.Warehouse:
					case SortFilterSeveSceneCategory.PictureBook:
						result = (int)(ListOrder.Ascend);
						break;
					case SortFilterSeveSceneCategory.ReinforceMaterial:
					case SortFilterSeveSceneCategory.ChangeWeapon:
					case SortFilterSeveSceneCategory.ChangeManCostume:
					case SortFilterSeveSceneCategory.ChangeWoManCostume:
					case SortFilterSeveSceneCategory.Shop:
						result = (int)(ListOrder.Descend);
						break;
					default:
						Console.LogError("Illegal SortFilterSeveSceneCategory = " + category, true);
						break;
				}
				break;
			case SaveTypeList.SortType:
				result = (int)SortMenuBaseUI.SortMenuType.EasyDetail;
				break;
			case SaveTypeList.EquippedItemWithFrontOfList:
				if(category == SortFilterSeveSceneCategory.PictureBook)
				{
					result = 0;
				}
				else
				{
					result = 1;
				}
				break;
			default :
				Console.LogError("Illegal SaveTypeList = " + type, true);
				break;
		}
		return result;
	}
}
