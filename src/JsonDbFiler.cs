using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Ids of the JSON files kept on disk: master data (removed by DeleteDBAll) and user data
/// (removed by DeleteUDAll).
/// </summary>
public enum JsonDBID
{
	WeaponMasterData,
	UnitMasterData,
	CostumeMasterData,
	SkillMasterData,
	EvoMaterialsMasterData,
	EnhancementLvMasterData,
	EnhancementCostMasterData,
	EnhancementGrowthFormulaData,
	MissionMasterData,
	BattleRankMasterData,
	MapListMasterData,
	GachaDescriptionMasterData,
	StageData,
	QuestData,
	UserLog,
	MissionUnlockData,
	SelectedChara,
	SelectedStageInfo,
	SortFilterData,
}

/// <summary>
/// Keeps one JSON file per id (and prefix) under Application.persistentDataPath/JsonDB.
/// The text is MiniJSON's, so what is saved loads back with the same types (integers as long).
/// </summary>
public static class JsonDbFiler
{
	static readonly JsonDBID[] UserDataIds =
	{
		JsonDBID.UserLog,
		JsonDBID.MissionUnlockData,
		JsonDBID.SelectedChara,
		JsonDBID.SelectedStageInfo,
		JsonDBID.SortFilterData,
	};

	static string Folder
	{
		get { return Path.Combine(Application.persistentDataPath, "JsonDB"); }
	}

	static string FilePath(JsonDBID id, string prefix)
	{
		return Path.Combine(Folder, id.ToString() + (prefix ?? string.Empty) + ".json");
	}

	/// <summary>
	/// Returns null when nothing is saved under the id.
	/// </summary>
	public static Dictionary<string, object> Load(JsonDBID id, string prefix = "")
	{
		string path = FilePath(id, prefix);
		if (!File.Exists(path))
		{
			return null;
		}
		return MiniJSON.Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object>;
	}

	public static void Save(Dictionary<string, object> data, JsonDBID id, string prefix = "")
	{
		Directory.CreateDirectory(Folder);
		File.WriteAllText(FilePath(id, prefix), MiniJSON.Json.Serialize(data));
	}

	public static void Delete(JsonDBID id)
	{
		string path = FilePath(id, string.Empty);
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}

	/// <summary>
	/// Deletes every master-data file (every prefix), then calls finishCallback when given.
	/// </summary>
	public static void DeleteDBAll(Action finishCallback)
	{
		foreach (JsonDBID id in Enum.GetValues(typeof(JsonDBID)))
		{
			if (Array.IndexOf(UserDataIds, id) < 0)
			{
				DeleteAllOf(id);
			}
		}
		if (finishCallback != null)
		{
			finishCallback();
		}
	}

	/// <summary>
	/// Deletes every user-data file, then calls finishCallback when given.
	/// </summary>
	public static void DeleteUDAll(Action finishCallback)
	{
		foreach (JsonDBID id in UserDataIds)
		{
			DeleteAllOf(id);
		}
		if (finishCallback != null)
		{
			finishCallback();
		}
	}

	static void DeleteAllOf(JsonDBID id)
	{
		if (!Directory.Exists(Folder))
		{
			return;
		}
		foreach (string path in Directory.GetFiles(Folder, id.ToString() + "*.json"))
		{
			// A prefix follows the id name directly, so "StageData*" must not take another id's files.
			string rest = Path.GetFileNameWithoutExtension(path).Substring(id.ToString().Length);
			if (rest.Length == 0 || rest.StartsWith("_"))
			{
				File.Delete(path);
			}
		}
	}
}
