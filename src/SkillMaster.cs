/*
 * Loads every skill definition from the stored SkillMasterData JSON into a static dictionary keyed
 * by skill id. AllSkillData and GetSkillData build it on first use. It reads only the stored
 * document and takes no server data here. CacheClear drops the dictionary and sets Version to 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// Skill master.
/// </summary>
public static class SkillMaster
{
	// データHash形式で保管
	static Dictionary<int, SkillData> CacheData = null;
	public static long Version { get; private set; }

	/// <summary>
	/// スキルデータがキャッシュ状態かを返す
	/// キャッシュメモリが存在してこのコードまで処理が流れていたらキャッシュ済みなので
	/// キャッシュデータがあるかないか確認するだけで判定してOK
	/// </summary>
	/// <returns>The cache active.</returns>
	public static bool IsCacheActive()
	{
		return !(CacheData == null);
	}

	/// <summary>
	/// キャッシュ情報を都度クリアする
	/// </summary>
	public static void CacheClear()
	{
		if(CacheData != null)
		{
			CacheData.Clear();
			CacheData = null;

			Version = 0;
		}
	}
	
	
	/// <summary>
	/// スキルデータを全て読み込み
	/// </summary>
	public static Dictionary<int, SkillData> CreateAllSkillList()
	{
		CacheData = new Dictionary<int, SkillData>();
		Dictionary<string, object> dict = JsonDbFiler.Load(JsonDBID.SkillMasterData);
		
		// Json用データ整形
		JsonNode json = JsonNode.Parse(MiniJSON.Json.Serialize(dict));

		Version = json["version"].Get<long>();
		Console.Log("SkillMaster ver." + Version );

		// "list" is an object keyed by strings, not an array, so each entry is fetched again
		// through json["list"][key].
		IDictionary json_list = json["list"].Get<IDictionary>();
		foreach(string key in json_list.Keys)
		{
			var dat = json["list"][key];
			SkillData data = new SkillData();
			data.Id = (int)dat["id"].Get<long>();
			data.Name = dat["name"].Get<string>();
			data.Detail = dat["detail"].Get<string>();
			data.WaitEffectId = dat["effWaitId"].Get<string>();
			data.AttackEffectId = dat["effAtkId"].Get<string>();
			data.DamageEffectId = dat["effDmgId"].Get<string>();
			data.WaitSeId = dat["seWaitId"].Get<string>();
			data.AttackSeId = dat["seAtkId"].Get<string>();
			data.DamageSeId = dat["seDmgId"].Get<string>();
			data.AnimeId = dat["animeId"].Get<string>();
			data.Power = (int)dat["power"].Get<long>();
			data.Timer = (int)dat["timer"].Get<long>();
			data.Absolute = (int)dat["absolute"].Get<long>();
			data.Type = (SkillType)dat["type"].Get<long>();
			data.Range = (SkillRange)dat["range"].Get<long>();
			data.Target = (SkillTarget)dat["target"].Get<long>();
			// The icon name comes from the type number plus one, padded to two digits. Example:
			// type 0 gives "Skill_Type_01" and type 11 gives "Skill_Type_12".
			data.Icon = "Skill_Type_" + ((int)data.Type+1).ToString().PadLeft(2, '0');
			data.BeforeSkillId = (int)dat["beforeSkillId"].Get<long>();
			// A repeated id overwrites the earlier skill.
			CacheData[data.Id] = data;
		}

		return CacheData;
	}
	
	/// <summary>
	/// スキルデータ情報を全て返す
	/// </summary>
	public static Dictionary<int, SkillData> AllSkillData()
	{
		if(CacheData == null)
		{
			return CreateAllSkillList();
		}
		return CacheData;
	}

	/// <summary>
	/// 指定スキルデータ情報を返す
	/// </summary>
	/// <param name="skillId">スキルID.</param>
	public static SkillData GetSkillData(int skillId)
	{
		if(CacheData == null)
		{
			 CreateAllSkillList();
		}
		// A skill id that is not cached throws KeyNotFoundException from the Dictionary indexer.
		return CacheData[skillId];
	}
}
