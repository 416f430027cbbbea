/*
 * Keeps weapon master data in a static cache keyed by weapon id, loaded lazily from the stored
 * JSON database with the same load, merge and save flow as UnitMaster. Unlike UnitMaster, a
 * missing database makes the build return null, and an unknown id returns null with an error log
 * instead of throwing. Helper lookups combine entries: the unit a weapon sets, found through
 * UnitMaster, and the evolution rank measured against the entry OriginId points to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

///=============================================================================
/// 武器マスター保持
///=============================================================================
public static class WeaponMaster 
{
	public static long Version { get; private set; }	// マスター バージョン

	static Dictionary<string, WeaponData> CacheData = null;

	public static bool IsCacheActive() { return CacheData != null; }

	//-------------------------------------------------------------------------
	// 武器情報 キャッシュクリア
	public static void CacheClear()
	{
		if(CacheData != null) {
			CacheData.Clear();
			CacheData = null;
			Version = 0;
		}
	}

	//-------------------------------------------------------------------------
	// 全武器情報 生成
	public static Dictionary<string, WeaponData> CreateAllWeaponList()
	{
		// データベースをロード
		var obj = JsonDbFiler.Load(JsonDBID.WeaponMasterData, string.Empty);
		// Returns before the dictionary is created, so a missing database leaves CacheData as it
		// was.
		if(obj == null) return null;

		CacheData = new Dictionary<string, WeaponData>();

		// Jsonのパース
		JsonNode json = JsonNode.Parse( Json.Serialize(obj) );

		// マスターバージョンの取得
		Version = json["version"].Get<long>();
		Console.Log("WeaponMaster ver." + Version);
		
		var _list = json["list"].Get<IDictionary>();
		foreach(string keyId in _list.Keys)
		{
			// 武器内データパース 処理
			CacheData[keyId.ToString()] = UpdateData(json["list"], keyId);
		}
		
		return CacheData;
	}

	//-------------------------------------------------------------------------
	// IDによる武器情報 取得
	public static WeaponData GetWeaponData(string weaponId)
	{
		Dictionary<string, WeaponData> list = null;

		// 取得データが初期チェック
		if(CacheData == null) {
			// A failed build comes back as null, so callers of this method must handle a missing
			// weapon.
			list = CreateAllWeaponList();
			if(list == null) return null;
		}
		else {
			list = CacheData;
		}

		// 存在チェック
		if(!list.ContainsKey(weaponId)) {
			Console.LogError("WeaponMaster: WeaponData Not Found. ID:" + weaponId);
			return null;
		}

		// Hands back a new WeaponData built from the cached entry.
		return ( new WeaponData(list[weaponId]) );
	}

	//-------------------------------------------------------------------------
	// 指定の武器がセットするユニット情報 取得
	public static UnitData GetWeaponSetUnitData(string weaponId)
	{
		WeaponData data = GetWeaponData(weaponId);
		// UnitId is turned back into the string key that UnitMaster uses; an unknown unit id
		// throws inside UnitMaster.
		UnitData unitData = UnitMaster.GetUnitData( data.UnitId.ToString() );

		return ( unitData );
	}

	//-------------------------------------------------------------------------
	// 指定の武器の進化ランクを取得
	public static int GetWeaponEvoRank(string weaponId)
	{
		WeaponData data = GetWeaponData(weaponId);

		if(data == null) return 0;

		// The rank is the rarity gained over the entry OriginId points to: rarity 5 over an origin
		// of rarity 3 gives 2. A missing weapon or origin gives 0.
		WeaponData originData = GetWeaponData( data.OriginId.ToString() );

		if(originData == null) return 0;

		return (data.Rarity - originData.Rarity);
	}

	//-------------------------------------------------------------------------
	// 全武器情報 更新
	public static void UpdateList(Dictionary<string, object> clientDict, Dictionary<string, object> serverDict)
	{
		// データダウンロード追加用
		var _addList = serverDict["addList"] as IDictionary;
		// addList holds new weapons and list holds changed ones; both version values must be boxed
		// longs for the casts below.
		var _list = serverDict["list"] as IDictionary;
		
		Console.LogWarning(string.Format("WeaponMaster Update! ver.{0} =>> {1} : add={2}, update={3}", (long)clientDict["version"], (long)serverDict["version"], _addList.Count, _list.Count));
		
		if(_addList.Count > 0) 
		{
			JsonNode addList = JsonNode.Parse( Json.Serialize(_addList) );
			
			foreach(string key in _addList.Keys)
			{
				// The cache is updated only when it is loaded; otherwise the next load reads the
				// entry from the saved file.
				if(CacheData != null) CacheData[key] = UpdateData(addList, key);
				
				IDictionary _clientUnit = (IDictionary)clientDict["list"];
				if(addList[key].Count > 0)
				{
					// An empty addList entry is logged and left out of the saved list, although
					// the cache step above still parses it.
					_clientUnit[key] = addList[key].Get<IDictionary>();
				}
				else
				{
					Console.LogWarning("WeaponMaster Format Error ID = " +key);
				}
				
				clientDict["list"] = _clientUnit;
			}
		}
		
		if(_list.Count > 0) 
		{
			JsonNode list = JsonNode.Parse( Json.Serialize(_list) );
			
			foreach(string key in _list.Keys)
			{
				if(CacheData != null) CacheData[key] = UpdateData(list, key);
				
				IDictionary _clientUnit = (IDictionary)clientDict["list"];
				_clientUnit[key] = list[key].Get<IDictionary>();
				clientDict["list"] = _clientUnit;
			}
		}
		
		// 新しいマスター情報で更新して保存
		Version = (long)serverDict["version"];
		clientDict["version"] = (long)serverDict["version"];
		JsonDbFiler.Save(clientDict, JsonDBID.WeaponMasterData, string.Empty);
	}

	//-------------------------------------------------------------------------
	// 武器内データパース処理
	private static WeaponData UpdateData(JsonNode parsedJson, string keyId)
	{
		WeaponData data = new WeaponData();

		// 武器情報のパース ハードコーディング
		data.Id = (int)parsedJson[keyId]["Id"].Get<long>();
		data.OriginId = (int)parsedJson[keyId]["originId"].Get<long>();
		data.Name = parsedJson[keyId]["name"].Get<string>();
		data.ModelId = parsedJson[keyId]["modelId"].Get<string>();
		// WeaponType comes from the model id and not from the JSON.
		data.WeaponType = ModelStaticData.GetWeaponType(data.ModelId); // モデルIDから追加
		data.IconId = data.ModelId + "_icn";
		data.Rarity = (int)parsedJson[keyId]["rarity"].Get<long>();
		data.GrowType = (GrowthFormulaType)(int)parsedJson[keyId]["growType"].Get<long>();
		data.Range = (int)parsedJson[keyId]["atkRange"].Get<long>();
		data.RangeType = (WeaponParameter.RangeType)(int)parsedJson[keyId]["atkRangeType"].Get<long>();
		data.AttackType = (WeaponParameter.AttackType)(int)parsedJson[keyId]["atkType"].Get<long>();
		data.AttackSpanFrame = (int)parsedJson[keyId]["atkInterval"].Get<long>();
		data.AtkEffectId = parsedJson[keyId]["atkEffId"].Get<string>();
		data.SelfEffectId = parsedJson[keyId]["selfEffId"].Get<string>();
		data.UnitId = (int)parsedJson[keyId]["unitId"].Get<long>();
		data.AddExp = (int)parsedJson[keyId]["addExp"].Get<long>();
		data.MaxLuck = (int)parsedJson[keyId]["maxLuck"].Get<long>();
		data.SalePrice = (int)parsedJson[keyId]["salePrice"].Get<long>();
		data.LibraryId = (int)parsedJson[keyId]["libraryId"].Get<long>();
		data.LibraryState = (ItemLibraryState)(int)parsedJson[keyId]["libraryState"].Get<long>();
		data.Level = (int)parsedJson[keyId]["lv"].Get<long>();
		data.MaxLevel = (int)parsedJson[keyId]["maxLv"].Get<long>();
		data.Luck = (int)parsedJson[keyId]["luck"].Get<long>();
		data.NowAttack = (int)parsedJson[keyId]["atk"].Get<long>();
		data.BaseAttack = (int)parsedJson[keyId]["baseAtk"].Get<long>();
		data.MaxAttack = (int)parsedJson[keyId]["maxAtk"].Get<long>();
		data.NowExp = (int)parsedJson[keyId]["nowExp"].Get<long>();
		data.TargetExp = (int)parsedJson[keyId]["targetExp"].Get<long>();
		data.AtkEnhanceBonus = parsedJson[keyId]["atkEnhanceBonus"].Get<string>();

		data.SpAtk = new SpAtkData();
		// spAtk is a nested object. targetSize is an array of UnitData.SIZE values, and
		// TargetSizeList is created only when the array has elements, so an empty array leaves it
		// unassigned.
		data.SpAtk.Id = (int)parsedJson[keyId]["spAtk"]["Id"].Get<long>();
		data.SpAtk.Type = (SpAtkData.SpAtkType)(int)parsedJson[keyId]["spAtk"]["type"].Get<long>();
		int _targetSize = parsedJson[keyId]["spAtk"]["targetSize"].Count;
		if(_targetSize > 0)
		{
			data.SpAtk.TargetSizeList = new List<UnitData.SIZE>();
			for(int i=0; i<_targetSize; i++)
			{
				data.SpAtk.TargetSizeList.Add((UnitData.SIZE)(int)parsedJson[keyId]["spAtk"]["targetSize"][i].Get<long>());
			}
		}

		// Any nonzero isBaseEnhance value counts as true.
		data.IsBaseEnhance = (parsedJson[keyId]["isBaseEnhance"].Get<long>()==0)? false: true;
		data.EvolutionId = (int)parsedJson[keyId]["evolutionId"].Get<long>();

		data.EvoCondition = new Dictionary<string, int>();
		// evoMatrials maps ids to integers; each pair is copied into EvoCondition, so an empty
		// object gives an empty dictionary.
		var evoList = parsedJson[keyId]["evoMatrials"].Get<IDictionary>();
		foreach(string id in evoList.Keys)
		{
			data.EvoCondition[id.ToString()] = (int)parsedJson[keyId]["evoMatrials"][id].Get<long>();
		}

		return (data);
	}

}
