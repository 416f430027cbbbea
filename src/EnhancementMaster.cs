/*
 * Computes item enhancement values from fixed formulas and from three master tables: level
 * thresholds, cost by rarity and growth corrections. Each table is loaded from JsonDbFiler into a
 * static dictionary on first use and kept until its clear method runs. Every lookup serializes
 * that dictionary and parses it again into a JsonNode, refreshing and logging the matching version
 * property. GrowthFormulaCalc first calls GetGrowthFormula to pick the curve and fill the
 * correction values, then feeds the item's stats to that curve, adding an HP result only for
 * costumes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class EnhancementMaster
{
	// 強化結果計算系
	public static int GradeBnsPlus = 500;

	// 強化結果
	public static int AddExpCalc(ref ItemData item, float lvBonus, int lvBonusPlus)
	{
		// Only weapons and costumes carry a per-item experience value; any other type keeps
		// baseExp at 0, so the result is 0.
		int baseExp = 0;
		switch (item.Type)
		{
		case ItemType.Weapon:
			{
				baseExp = item.Weapon.AddExp;
			} break;

		case ItemType.Costume:
			{
				baseExp = item.Costume.AddExp;
			} break;
		}

		// The multiplier grows linearly with level: baseExp 100, Level 3, lvBonus 0.5 and
		// lvBonusPlus 1 give 100 * (2 * 0.5 + 1) = 200, while Level 1 leaves only lvBonusPlus.
		float tmpAddExp = ((float)baseExp) * (((item.Level - 1) * lvBonus) + lvBonusPlus);
		// The rounded value is also written to the item passed by ref as AttachExp, then returned.
		item.AttachExp = Mathf.RoundToInt(tmpAddExp);

		return item.AttachExp;
	}

	// 強化経験値 → 強化レベル計算系
	private static Dictionary<string, object> LvExpPairTable;
	/// <summary>
	/// Read from the table's "version" key on each lookup and reset to 0 when the cache is cleared.
	/// </summary>
	public static long LvExpPairTableVersion { get; private set; }

	//キャッシュ
	public static bool IsLvExpPairTableCacheActive()
	{
		return LvExpPairTable != null;
	}

	/// <summary>
	/// Dropping the reference makes the next lookup reload the table; with no cache loaded this
	/// does nothing.
	/// </summary>
	public static void LvExpPairTableCacheClear()
	{
		if (LvExpPairTable == null)
			return;

		LvExpPairTable.Clear();
		LvExpPairTable = null;
		LvExpPairTableVersion = 0;
	}

	public static int GetTargetExp(ref ItemData item, int targetLv)
	{
		return GetTargetExp(item.Rarity, targetLv);
	}

	/// <summary>
	/// Reads the threshold from the table keyed by rarity and then by level, both as strings.
	/// Rarity of 0 or less, level 1 or less, or a table that fails to load or is not a string-keyed
	/// dictionary, all give 0.
	/// </summary>
	public static int GetTargetExp(int rarity, int targetLv)
	{
		if (rarity > 0 && targetLv > 1)
		{
			if (LvExpPairTable == null)
				LvExpPairTable = JsonDbFiler.Load (JsonDBID.EnhancementLvMasterData) as Dictionary<string, object>;

			if (LvExpPairTable != null)
			{
				// The whole table is reparsed on every call so the nested lookup below can go
				// through JsonNode.
				JsonNode parsedJson = JsonNode.Parse (MiniJSON.Json.Serialize (LvExpPairTable));
				LvExpPairTableVersion = parsedJson ["version"].Get<long>();
				Console.Log("LvExpPairTable ver." + LvExpPairTableVersion);
				long targetExp = parsedJson [rarity.ToString ()][targetLv.ToString ()].Get<long>();
				return (int)targetExp;
			}
		}

		return 0;
	}

	/// <summary>
	/// Keeps the key of each level entry whose threshold carryExp reaches, so the last such entry
	/// in enumeration order wins. With "2":100 then "3":300, carryExp 250 gives 2 and 300 gives 3.
	/// A positive carryExp below every threshold gives 1, while rarity or carryExp of 0 or less, or
	/// a failed load, gives 0.
	/// </summary>
	public static int CheckArrivalLevel(int rarity, int carryExp)
	{
		if (rarity > 0 && carryExp > 0)
		{
			if (LvExpPairTable == null)
				LvExpPairTable = JsonDbFiler.Load (JsonDBID.EnhancementLvMasterData) as Dictionary<string, object>;

			if (LvExpPairTable != null)
			{
				JsonNode parsedJson = JsonNode.Parse (MiniJSON.Json.Serialize (LvExpPairTable));
				LvExpPairTableVersion = parsedJson ["version"].Get<long>();
				Console.Log("LvExpPairTable ver." + LvExpPairTableVersion);

				int level = 1;
				// Reads the cached dictionary rather than the parsed node; a rarity with no key
				// here throws KeyNotFoundException.
				Dictionary<string, object> rarityMasterDict = LvExpPairTable [rarity.ToString ()] as Dictionary<string, object>;
				foreach(KeyValuePair<string, object> pair in rarityMasterDict)
				{
					if (carryExp >= System.Convert.ToInt32 (pair.Value)) {
						level = int.Parse (pair.Key);
					}
				}

				return level;
			}
		}

		return 0;
	}

	// 強化コスト計算系
	private static Dictionary<string, object> CostTable;
	public static long CostTableVersion { get; private set; }

	//キャッシュ
	public static bool IsCostTableCacheActive()
	{
		return CostTable != null;
	}

	public static void CostTableCacheClear()
	{
		if (CostTable == null)
			return;

		CostTable.Clear();
		CostTable = null;
		CostTableVersion = 0;
	}

	/// <summary>
	/// Rarity is not range-checked: its string form must be a key of the cost table or the indexer
	/// throws KeyNotFoundException. A failed load returns 0.
	/// </summary>
	public static int GetCost(int rarity)
	{
		// CostTable
		if (CostTable == null)
			CostTable = JsonDbFiler.Load (JsonDBID.EnhancementCostMasterData) as Dictionary<string, object>;

		if (CostTable != null) {
			JsonNode parsedJson = JsonNode.Parse (MiniJSON.Json.Serialize (CostTable));
			CostTableVersion = parsedJson ["version"].Get<long>();
			Console.Log("CostTable ver." + CostTableVersion);
			int dataCost = System.Convert.ToInt32 (CostTable[rarity.ToString ()]);
			return dataCost;
		}

		return 0;
	}

	// 成長式
	private static Dictionary<string, object> GrowthFormulaTable;
	public static long GrowthFormulaTableVersion { get; private set; }

	//キャッシュ
	public static bool IsGrowthFormulaTableCacheActive()
	{
		return GrowthFormulaTable != null;
	}

	public static void GrowthFormulaTableCacheClear()
	{
		if (GrowthFormulaTable == null)
			return;
		
		GrowthFormulaTable.Clear();
		GrowthFormulaTable = null;
		GrowthFormulaTableVersion = 0;
	}

	/// <summary>
	/// The correction key names chosen below must match the ones GetGrowthFormula writes into
	/// CorrectionDict.
	/// </summary>
	public static void GrowthFormulaCalc(ItemData itemData, out float mainEnhanceParam, out float hpEnhanceParam)
	{
		Dictionary<string, float> CorrectionDict = new Dictionary<string, float> ();
		GrowthFormulaType type = GetGrowthFormula (itemData, ref CorrectionDict);

		int maxLv = 1;
		int nowLv = 1;
		int maxParam = 1;
		int baseParam = 1;
		// -1 marks that the item has no HP stat; each curve branch checks it before computing
		// hpEnhanceParam.
		int maxHpParam = -1;
		int baseHpParam = -1;
		string MainGrowString = string.Empty;
		string MainLimitString = string.Empty;
		string HpGrowString = string.Empty;
		string HpLimitString = string.Empty;

		if (itemData.Type == ItemType.Weapon)
		{
			maxLv = itemData.Weapon.MaxLevel;
			nowLv = itemData.Weapon.Level;
			maxParam = itemData.Weapon.MaxAttack;
			baseParam = itemData.Weapon.BaseAttack;
			MainGrowString = "AtkGrowCorrection";
			MainLimitString = "AtkLimitCorrection";
		}
		else if (itemData.Type == ItemType.Costume)
		{
			maxLv = itemData.Costume.MaxLevel;
			nowLv = itemData.Costume.Level;
			maxParam = itemData.Costume.MaxDefense;
			baseParam = itemData.Costume.BaseDefense;
			maxHpParam = itemData.Costume.MaxHp;
			baseHpParam = itemData.Costume.BaseHp;
			MainGrowString = "DefGrowCorrection";
			MainLimitString = "DefLimitCorrection";
			HpGrowString = "HpGrowCorrection";
			HpLimitString = "HpLimitCorrection";
		}

		mainEnhanceParam = 0f;
		hpEnhanceParam = 0f;
		// Balance uses no corrections, matching GetGrowthFormula, which returns for Balance before
		// reading any.
		switch (type)
		{
		case GrowthFormulaType.Early:
			{
				mainEnhanceParam = EarlyGrowthFormulaCalc (maxLv, nowLv, maxParam, baseParam, CorrectionDict [MainGrowString], CorrectionDict [MainLimitString]);

				if (maxHpParam != -1) {
					hpEnhanceParam = EarlyGrowthFormulaCalc (maxLv, nowLv, maxHpParam, baseHpParam, CorrectionDict [HpGrowString], CorrectionDict [HpLimitString]);
				}
			} break;

		case GrowthFormulaType.Balance:
			{
				mainEnhanceParam = BalanceGrowthFormulaCalc (maxLv, nowLv, maxParam, baseParam);

				if (maxHpParam != -1) {
					hpEnhanceParam = BalanceGrowthFormulaCalc (maxLv, nowLv, maxHpParam, baseHpParam);
				}
			} break;

		case GrowthFormulaType.Slowly:
			{
				mainEnhanceParam = SlowlyGrowthFormulaCalc (maxLv, nowLv, maxParam, baseParam, CorrectionDict [MainGrowString], CorrectionDict [MainLimitString]);

				if (maxHpParam != -1) {
					hpEnhanceParam = SlowlyGrowthFormulaCalc (maxLv, nowLv, maxHpParam, baseHpParam, CorrectionDict [HpGrowString], CorrectionDict [HpLimitString]);
				}
			} break;
		}
	}

	/// <summary>
	/// Returns the item's own GrowType and fills CorrectionDict from the table path rarity, then
	/// atk, def or hp, then early or slowly, then GrowCorrection or LimitCorrection, each stored as
	/// a string. For other item types, or when the table fails to load, the dictionary is left as
	/// passed and Early is returned.
	/// </summary>
	private static GrowthFormulaType GetGrowthFormula(ItemData itemData, ref Dictionary<string, float> CorrectionDict)
	{
		ItemType itemType = itemData.Type;
		GrowthFormulaType growType = GrowthFormulaType.Early;

		if (itemType == ItemType.Weapon || itemType == ItemType.Costume)
		{
			if (GrowthFormulaTable == null)
				GrowthFormulaTable = JsonDbFiler.Load (JsonDBID.EnhancementGrowthFormulaData) as Dictionary<string, object>;

			if (GrowthFormulaTable != null)
			{
				JsonNode parsedJson = JsonNode.Parse (MiniJSON.Json.Serialize (GrowthFormulaTable));
				GrowthFormulaTableVersion = parsedJson ["version"].Get<long>();
				Console.Log("GrowthFormulaTable ver." + GrowthFormulaTableVersion);
				float correction = 0.0f;
				float limit = 0.0f;

				// All six keys start at 0, so a string that fails float.TryParse leaves 0 rather
				// than an absent key.
				CorrectionDict ["AtkGrowCorrection"] = 0f;
				CorrectionDict ["AtkLimitCorrection"] = 0f;
				CorrectionDict ["DefGrowCorrection"] = 0f;
				CorrectionDict ["DefLimitCorrection"] = 0f;
				CorrectionDict ["HpGrowCorrection"] = 0f;
				CorrectionDict ["HpLimitCorrection"] = 0f;

				switch (itemType)
				{
				case ItemType.Weapon:
					{
						int weaponRarity = itemData.Weapon.Rarity;
						growType = itemData.Weapon.GrowType;
						// Balance has no table entry and GetGrowTypeToString gives an empty string
						// for it, so this returns before any lookup.
						if (growType == GrowthFormulaType.Balance)
						{
							return growType;
						}
						string growTypeString = GetGrowTypeToString (growType);

						string growCorrection = parsedJson [weaponRarity.ToString ()] ["atk"] [growTypeString] ["GrowCorrection"].Get<string> ();
						string limitCorrection = parsedJson [weaponRarity.ToString ()] ["atk"] [growTypeString] ["LimitCorrection"].Get<string> ();

						correction = 0.0f;
						if (float.TryParse (growCorrection, out correction))
						{
							CorrectionDict ["AtkGrowCorrection"] = correction;
						}

						limit = 0.0f;
						if (float.TryParse (limitCorrection, out limit))
						{
							// Limits are stored as percentages: "20" becomes 0.2, which lets the
							// Early and Slowly curves end at 120% of MaxAttack.
							CorrectionDict ["AtkLimitCorrection"] = limit / 100f;
						}
					} break;

				case ItemType.Costume:
					{
						int costumeRarity = itemData.Costume.Rarity;
						growType = itemData.Costume.GrowType;
						if (growType == GrowthFormulaType.Balance)
						{
							return growType;
						}

						string growTypeString = GetGrowTypeToString (growType);

						string defGrowCorrection = parsedJson [costumeRarity.ToString ()] ["def"] [growTypeString] ["GrowCorrection"].Get<string> ();
						string defLimitCorrection = parsedJson [costumeRarity.ToString ()] ["def"] [growTypeString] ["LimitCorrection"].Get<string> ();

						correction = 0.0f;
						if (float.TryParse (defGrowCorrection, out correction))
						{
							CorrectionDict ["DefGrowCorrection"] = correction;
						}

						limit = 0.0f;
						if (float.TryParse (defLimitCorrection, out limit))
						{
							CorrectionDict ["DefLimitCorrection"] = limit / 100f;
						}

						string hpGrowCorrection = parsedJson [costumeRarity.ToString ()] ["hp"] [growTypeString] ["GrowCorrection"].Get<string> ();
						string hpLimitCorrection = parsedJson [costumeRarity.ToString ()] ["hp"] [growTypeString] ["LimitCorrection"].Get<string> ();

						correction = 0.0f;
						if (float.TryParse (hpGrowCorrection, out correction))
						{
							CorrectionDict ["HpGrowCorrection"] = correction;
						}

						limit = 0.0f;
						if (float.TryParse (hpLimitCorrection, out limit))
						{
							CorrectionDict ["HpLimitCorrection"] = limit / 100f;
						}
					} break;
				}
			}
		}

		return growType;
	}
	
	/// <summary>
	/// Maps a grow type to its key in the growth table; Balance and any unlisted value give an
	/// empty string.
	/// </summary>
	private static string GetGrowTypeToString(GrowthFormulaType growType)
	{
		string growTypeString = string.Empty;
		
		switch (growType)
		{
		case GrowthFormulaType.Early:
			{
				growTypeString = "early";
			} break;
			
		case GrowthFormulaType.Slowly:
			{
				growTypeString = "slowly";
			} break;
			
		case GrowthFormulaType.Balance:
			{
				
			} break;	
		}
		
		return growTypeString;
	}
	
	// maxLv        : 武器・防具の最大Lv
	// nowLv        : 強化時（Level+1）
	// maxParam     : 武器・防具の最大パラメータ（MaxAttack or MaxDefense）
	// baseParam    : 武器・防具の基础パラメータ（BaseAttack or BaseDefense）
	// growCorrection    : 強化成長補正（GrowtypeはかならずGrowthFormulaType.Early）
	// limitCorrection    : 強化上限補正値（GrowtypeはかならずGrowthFormulaType.Early）
	private static float EarlyGrowthFormulaCalc(int maxLv, int nowLv, int maxParam, int baseParam, float growCorrection, float limitCorrection)
	{
		Console.LogWarning(string.Format("{0}: maxLv={1}, nowLv={2}, maxParam={3}, baseParam={4}, growCorrection={5}, limitCorrection={6}", "Early", maxLv, nowLv, maxParam, baseParam, growCorrection, limitCorrection));
		// (maxLv + 0.5 - 0.5 * nowLv) * nowLv equals maxLv + (maxLv - 1) + ... over nowLv terms,
		// so gains are largest at low levels; growCorrection adds 10 * growCorrection per level,
		// flattening the curve.
		float numerator = (maxLv + 0.5f - nowLv * 0.5f) * nowLv + growCorrection * 10.0f * nowLv;
		// (1 + maxLv) * maxLv / 2 is exact in integers because one of two consecutive numbers is
		// even; at nowLv == maxLv the numerator equals this denominator, so the ratio reaches 1.
		float denominator = (1 + maxLv) * maxLv / 2 + growCorrection * 10.0f * maxLv;
		// Span from base to the raised cap maxParam * (1 + limitCorrection): maxParam 200,
		// baseParam 100 and limit 0.1 give 120.
		float maxParameter = maxParam + (maxParam * limitCorrection) - baseParam;
		// With maxLv 10, growCorrection 0 and the values above, nowLv 5 gives 40 / 55 * 120 + 100
		// = 187.27 and nowLv 10 gives 220.
		float outParam = numerator / denominator * maxParameter + baseParam;
		Console.LogWarning (string.Format ("{0}: ({1} / {2} * {3} + {4}) = {5}", "Early", numerator, denominator, maxParameter, baseParam, outParam));

		return outParam;
	}

	// maxLv        : 武器・防具の最大Lv
	// nowLv        : 強化時（Level+1）
	// maxParam     : 武器・防具の最大パラメータ（MaxAttack or MaxDefense）
	// baseParam    : 武器・防具の基础パラメータ（BaseAttack or BaseDefense）
	private static float BalanceGrowthFormulaCalc(int maxLv, int nowLv, int maxParam, int baseParam)
	{
		// nowLv 1 returns baseParam and nowLv == maxLv returns maxParam; no limit correction
		// raises the cap on this curve.
		Console.LogWarning(string.Format("{0}: maxLv={1}, nowLv={2}, maxParam={3}, baseParam={4}", "Balance", maxLv, nowLv, maxParam, baseParam));
		// The per-level step is computed in float, so it is not truncated before it is multiplied.
		// For example, (150 - 100) / (10 - 1) = 5.56, so level 10 gives 150. maxLv of
		// 1 divides by zero.
		float outParam = (float)(maxParam - baseParam) / (maxLv - 1) * (nowLv - 1) + baseParam;
		Console.LogWarning(string.Format("{0}: outParam = {1}", "Balance", outParam));

		return outParam;
	}

	// maxLv        : 武器・防具の最大Lv
	// nowLv        : 強化時（Level+1）
	// maxParam     : 武器・防具の最大パラメータ（MaxAttack or MaxDefense）
	// baseParam    : 武器・防具の基础パラメータ（BaseAttack or BaseDefense）
	// growCorrection    : 強化成長補正（GrowtypeはかならずGrowthFormulaType.Slowly）
	// limitCorrection    : 強化上限補正値（GrowtypeはかならずGrowthFormulaType.Slowly）
	private static float SlowlyGrowthFormulaCalc(int maxLv, int nowLv, int maxParam, int baseParam, float growCorrection, float limitCorrection)
	{
		Console.LogWarning(string.Format("{0}: maxLv={1}, nowLv={2}, maxParam={3}, baseParam={4}, growCorrection={5}, limitCorrection={6}", "Slowly", maxLv, nowLv, maxParam, baseParam, growCorrection, limitCorrection));
		// (0.5 + 0.5 * nowLv) * nowLv equals 1 + 2 + ... + nowLv, so gains grow with each level,
		// mirroring Early. With maxLv 10, growCorrection 0, span 120 and baseParam 100, nowLv 5
		// gives 15 / 55 * 120 + 100 = 132.73.
		float numerator = (0.5f + nowLv * 0.5f) * nowLv + growCorrection * 10.0f * nowLv;
		float denominator = (1 + maxLv) * maxLv / 2 + growCorrection * 10.0f * maxLv;
		float maxParameter = maxParam + (maxParam * limitCorrection) - baseParam;
		float outParam = numerator / denominator * maxParameter + baseParam;
		Console.LogWarning (string.Format ("{0}: ({1} / {2} * {3} + {4}) = {5}", "Slowly", numerator, denominator, maxParameter, baseParam, outParam));

		return outParam;
	}

	// 等级突破
	public static float GetEnhanceGradeBonusParam(int basePrm, int grade)
	{
		// Returns basePrm * grade / GradeBnsPlus, for example 1000 * 5 / 500 = 10. Any of the
		// three at 0 or below gives 0, which also keeps a changed GradeBnsPlus of 0 from being a
		// divisor.
		float retGradeBnsPrm = 0;

		if (basePrm > 0 && grade > 0 && GradeBnsPlus > 0)
		{
			// 等级突破攻击力 =　基础攻击力　*　(突破ランク / 因子500)
			retGradeBnsPrm = (float)(basePrm * ((float)grade / (float)GradeBnsPlus));

			if (PlayerPreference.LogEnableCalculation)
				Console.LogWarning (string.Format ("{0}: retGradeBnsPrm = ({1} * ({2}/{3})) = {4}", "GetGradeBonusParam", basePrm, grade, GradeBnsPlus, retGradeBnsPrm));
		}

		return retGradeBnsPrm;
	}
}
