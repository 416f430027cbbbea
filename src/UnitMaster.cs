/*
 * Keeps unit master data in a static cache keyed by unit id, built lazily from the stored JSON
 * database. CreateAllUnitList loads the saved JSON, reads its version and parses every entry under
 * list with UpdateData; GetUnitData and AllUnitData run that load on first use. UpdateList merges
 * server additions and changes into the cache when it is loaded and into the saved client
 * dictionary, then saves with the new version. CacheClear drops the cache, so the next lookup
 * reloads from storage.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

///=============================================================================
/// ユニットマスター データセット
///=============================================================================
public static class UnitMaster
{
	public static long Version { get; private set; }	// マスター バージョン

	/// <summary>
	/// Null means not loaded; every reader checks this before building.
	/// </summary>
	static Dictionary<string, UnitData> CacheData = null;

	public static bool IsCacheActive() { return CacheData != null; }

	//-------------------------------------------------------------------------
	// ユニット情報 キャッシュクリア
	public static void CacheClear()
	{
		if(CacheData != null) {
			CacheData.Clear();
			CacheData = null;
			Version = 0;
		}
	}

	//-------------------------------------------------------------------------
	// 全ユニット情報 生成
	public static Dictionary<string, UnitData> CreateAllUnitList()
	{
		// Replaces any existing cache with a fresh dictionary; the loaded object is passed through
		// Json.Serialize so that JsonNode can parse it.
		CacheData = new Dictionary<string, UnitData>();

		// データベースをロード
		var obj = JsonDbFiler.Load(JsonDBID.UnitMasterData, string.Empty);

		// Jsonのパース
		JsonNode json = JsonNode.Parse( Json.Serialize(obj) );

		// マスターバージョンの取得
		Version = json["version"].Get<long>();
		Console.Log("UnitMaster ver." + Version);

		var _list = json["list"].Get<IDictionary>();
		foreach(string keyId in _list.Keys)
		{
			// ユニット内データパース 処理
			CacheData[keyId.ToString()] = UpdateData(json["list"], keyId);
		}

		return CacheData;
	}

	//-------------------------------------------------------------------------
	// IDによるユニット情報 取得
	public static UnitData GetUnitData(string unitId)
	{
		if(CacheData == null) {
			CreateAllUnitList();

		}
		// An unknown id throws KeyNotFoundException from the dictionary indexer; otherwise the
		// caller gets a new UnitData built from the cached entry.
		return ( new UnitData(CacheData[unitId]) );
	}

	//-------------------------------------------------------------------------
	// 全ユニット情報 取得
	public static Dictionary<string, UnitData> AllUnitData()
	{
		// Returns the cache dictionary itself, so any change a caller makes to it changes the
		// cache.
		if(CacheData == null) return CreateAllUnitList();
		return (CacheData);
	}

	//-------------------------------------------------------------------------
	// 全ユニット情報 更新
	public static void UpdateList(Dictionary<string, object> clientDict, Dictionary<string, object> serverDict)
	{
		// データダウンロード追加用
		var _addList = serverDict["addList"] as IDictionary;
		// addList holds new units and list holds changed ones. Both are applied the same way,
		// except that an empty addList entry is logged and not written to the saved list. Both
		// version values must be boxed longs for the casts to succeed.
		var _list = serverDict["list"] as IDictionary;

		Console.LogWarning(string.Format("UnitMaster Update! ver.{0} =>> {1} : add={2}, update={3}", (long)clientDict["version"], (long)serverDict["version"], _addList.Count, _list.Count));

		if(_addList.Count > 0) 
		{
			JsonNode addList = JsonNode.Parse( Json.Serialize(_addList) );

			foreach(string key in _addList.Keys)
			{
				// The cache is updated only when it is loaded; otherwise the next load picks the
				// entry up from the saved file.
				if(CacheData != null) CacheData[key] = UpdateData(addList, key);

				IDictionary _clientUnit = (IDictionary)clientDict["list"];
				if(addList[key].Count > 0)
				{
					_clientUnit[key] = addList[key].Get<IDictionary>();
				}
				else
				{
					Console.LogWarning("UnitMaster Format Error ID = " +key );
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
		JsonDbFiler.Save(clientDict, JsonDBID.UnitMasterData, string.Empty);
	}

	//-------------------------------------------------------------------------
	// ユニット内データパース処理
	private static UnitData UpdateData(JsonNode parsedJson, string keyId)
	{
		UnitData data = new UnitData();

		// ユニット情報のパース ハードコーディング
		data.Id = (int)parsedJson[keyId]["unitId"].Get<long>();
		data.Name = parsedJson[keyId]["name"].Get<string>();
		data.ModelId = parsedJson[keyId]["modelId"].Get<string>();
		data.IconId = data.ModelId + "_icn";
		data.Size = ModelStaticData.GetUnitSize(data.ModelId);	// モデルIDから追加
		// speed is scaled by 0.1, so 10 means one block and a speed of 25 gives 2.5.
		data.RunSpeed = (int)parsedJson[keyId]["speed"].Get<long>() * 0.1f;	//10で1ブロック移動
		data.RunSpeedRank = parsedJson[keyId]["speedRank"].Get<string>();
		data.AttackType = (WeaponParameter.AttackType)(int)parsedJson[keyId]["atkType"].Get<long>();
		data.ShadowScale = (int)parsedJson[keyId]["shadow"].Get<long>();
		data.SummonFrame = (int)parsedJson[keyId]["summonTime"].Get<long>();
		data.SummonCost = (int)parsedJson[keyId]["cost"].Get<long>();
		data.SelfEffectId = parsedJson[keyId]["selfEffId"].Get<string>();
		data.SelfEffectCarry = (int)parsedJson[keyId]["selfEffCarry"].Get<long>();
		data.AtkSoundId = parsedJson[keyId]["atkSeName"].Get<string>();
		data.Attack = (int)parsedJson[keyId]["atk"].Get<long>();
		data.Defense = (int)parsedJson[keyId]["def"].Get<long>();
		data.Hp = (int)parsedJson[keyId]["hp"].Get<long>();

		float atkSpeedRate;
		// atkSpeedRate arrives as a string and is parsed with the invariant culture, so 1.5 reads
		// as 1.5 whatever the device locale; if parsing fails, AttackSpeedRate keeps the default
		// from UnitData.
		if(float.TryParse(parsedJson[keyId]["atkSpeedRate"].Get<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out atkSpeedRate))
		{
			data.AttackSpeedRate = atkSpeedRate;
		}

		return (data);
	}

}
