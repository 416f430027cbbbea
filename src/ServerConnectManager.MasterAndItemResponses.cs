/*
 * Applies server responses for character details, master data, carried items and enhancement
 * settings to client state. Each handler first calls IsErrorParams, and on error shows the
 * message; several also tell the current scene, or screen, that the request failed. The master
 * handlers compare the response "version" with the in-memory cache or with the JsonDbFiler copy,
 * and then update, initialize, save or rebuild. The character and item handlers rebuild shared
 * StaticGameVarbs collections and then notify whichever scene is current, matching it by its
 * object name. CarryItemsResponse reads WeaponMaster, CostumeMaster and, when it is set, the
 * EnhancementStatus stored by EnhancementStatusResponse.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// Server connect manager.
/// </summary>
public partial class ServerConnectManager : IToolboxSingleton
{
	#region Response

	/// <summary>
	/// キャラステータスのレスポンス処理.
	/// </summary>
	/// <param name="reqId">リクエストIdです.</param>
	/// <param name="Params">受け取ったパラメータです.</param>
	private void CharacterDetailsResponse(ReqID reqId, JsonNode Params)
	{
		// On error, the equipment scene (if it is current) is told false, so a failed request
		// still reaches the scene that made it.
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneEquipment")
			{
				SceneEquipment x = Toolbox.Get<SceneManager>().CurrentScene as SceneEquipment;
				x.ResponsedSceneChange(false);
			}
			return;
		}

		// CharacterList is replaced rather than appended to, so characters from an earlier
		// response never remain.
		StaticGameVarbs.CharaDetailsBgId = Params["bgId"].Get<string>();
		StaticGameVarbs.CharacterList = new List<CharaStatusData>();
		int CharaNum = Params["characters"].Count;
		JsonNode CharactersParams = Params["characters"];
		// Each element of "characters" must carry chara, weapon, unit, costume and skill nodes,
		// which are read by index i in response order.
		for (int i = 0; i < CharaNum; i++)
		{
			JsonNode CharaParams = CharactersParams[i]["chara"];
			JsonNode WeaponParams = CharactersParams[i]["weapon"];
			JsonNode UnitParams = CharactersParams[i]["unit"];
			JsonNode CostumeParams = CharactersParams[i]["costume"];
			JsonNode SkillParams = CharactersParams[i]["skill"];

			// Each part gets a fresh data object filled by its own Set...Format method from the
			// matching sub-node.
			CharaStatusData CharaStatus = new CharaStatusData();
			CharaStatus.Chara = new CharacterData();
			CharaStatus.Chara.SetCharacterFormat(CharaParams);
			CharaStatus.Weapon = new WeaponData();
			CharaStatus.Weapon.SetWeaponFormat(WeaponParams);
			CharaStatus.Unit = new UnitData();
			CharaStatus.Unit.SetUnitFormat(UnitParams);
			CharaStatus.Costume = new CostumeData();
			CharaStatus.Costume.SetCostumeFormat(CostumeParams);

			// A skill id of 0 keeps the empty SkillData from the parameterless constructor; any
			// other id builds the SkillData from SkillMaster's entry.
			int skillId = (int)SkillParams["id"].Get<long>();
			CharaStatus.Skill = new SkillData();
			if (skillId != 0)
			{
				CharaStatus.Skill = new SkillData(SkillMaster.GetSkillData(skillId));
			}
			// UnlockIds is assigned after the skill object is chosen, so it holds exactly the ids
			// in this response; for example, unlockSkillIds [3, 7] gives [3, 7].
			CharaStatus.Skill.UnlockIds = new List<int>();
			int sls = SkillParams["unlockSkillIds"].Count;
			for (int us = 0; us < sls; us++)
			{
				CharaStatus.Skill.UnlockIds.Add((int)SkillParams["unlockSkillIds"][us].Get<long>());
			}

			StaticGameVarbs.CharacterList.Add(CharaStatus);
		}

		// The second pass uses the same index c as CharacterList, so
		// AsyncCharaDetailsBundleNames[c] lists the bundles for CharacterList[c].
		StaticGameVarbs.AsyncCharaDetailsBundleNames = new List<Dictionary<string, int>>();
		StaticGameVarbs.ItemBundleNameList = new Dictionary<string, int>();
		for (int c = 0; c < CharaNum; c++)
		{
			Dictionary<string, int> CharaStatusBundleDic = new Dictionary<string, int>();

			string characterId = StaticGameVarbs.CharacterList[c].Chara.ModelId;
			string costumeId = StaticGameVarbs.CharacterList[c].Costume.ModelId;
			string weaponId = StaticGameVarbs.CharacterList[c].Weapon.ModelId;
			string unitId = StaticGameVarbs.CharacterList[c].Unit.ModelId;
			string iconCharaId = StaticGameVarbs.CharacterList[c].Chara.IconName;
			string iconUnitId = StaticGameVarbs.CharacterList[c].Unit.IconId;
			string iconWeaponId = StaticGameVarbs.CharacterList[c].Weapon.IconId;
			string iconCostumeId = StaticGameVarbs.CharacterList[c].Costume.IconId;

			// The values are always 1, so the dictionaries act as name sets, and a name added
			// twice is stored once.
			CharaStatusBundleDic["shadow"] = 1;
			// Battle model bundles for character, costume and weapon with idle and attack
			// animations, then the player-side unit bundles, are merged into the per-character
			// set.
			Dictionary<string, int> battleCharacterDic = Toolbox.Get<ModelCreator>().GetCharacterBundleNames(characterId, costumeId, weaponId, LoadAnimType.IdleAndAttack);

			StaticGameVarbs.MergedBundleNameList(ref CharaStatusBundleDic, battleCharacterDic);
			Dictionary<string, int> unitDic = Toolbox.Get<ModelCreator>().GetUnitBundleNames(BattleSide.Player, unitId, true, false);
			StaticGameVarbs.MergedBundleNameList(ref CharaStatusBundleDic, unitDic);

			CharaStatusBundleDic[iconCharaId] = 1;

			StaticGameVarbs.AsyncCharaDetailsBundleNames.Add(CharaStatusBundleDic);
			// ItemBundleNameList is shared by all characters, so equipment icons that repeat
			// across characters collapse into one key.
			StaticGameVarbs.ItemBundleNameList[iconWeaponId] = 1;
			StaticGameVarbs.ItemBundleNameList[iconUnitId] = 1;
			StaticGameVarbs.ItemBundleNameList[iconCostumeId] = 1;
		}

		// On success, the home scene moves to SceneCharacterStatus and the equipment scene is told
		// true; any other current scene gets no notification.
		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome")
		{
			SceneHome x = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
			x.SceneChange("SceneCharacterStatus");
		}
		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneEquipment")
		{
			SceneEquipment x = Toolbox.Get<SceneManager>().CurrentScene as SceneEquipment;
			x.ResponsedSceneChange(true);
		}
	}

	/// <summary>
	/// キャッシュクリアのレスポンス処理.
	/// </summary>
	/// <param name="reqId">リクエストIdです.</param>
	/// <param name="Params">受け取ったパラメータです.</param>
	private void CacheClearResponse(ReqID reqId, JsonNode Params)
	{
		// Shows the error and stops, leaving the stored clear date unchanged.
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);
			return;
		}

		string lastCacheClearDateTime = Params["lastDate"].Get<string>();
		NetworkConsole.Log(string.Format("CacheClear Controll Server-Ver.{0} App-Ver.{1}", lastCacheClearDateTime, PlayerPreference.CacheClearDate));
		// Any difference between the strings triggers the clear; they are not compared by order,
		// so an older server date also clears the cache.
		if (lastCacheClearDateTime != PlayerPreference.CacheClearDate)
		{
			StaticGameVarbs.MasterCacheClear();
		}
		// The server date is stored whether or not a clear ran, so the next response carrying the
		// same date skips the clear.
		PlayerPreference.CacheClearDate = lastCacheClearDateTime;
	}

	/// <summary>
	/// 全プレイヤ情報のレスポンス処理.
	/// </summary>
	/// <param name="reqId">リクエストIdです.</param>
	/// <param name="Params">受け取ったパラメータです.</param>
	private void PvpAllRankListResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);
			return;
		}

		// Only a strictly newer server version updates an active cache; for example, cached 5 with
		// server 5 does nothing, and server 6 calls UpdateList with the whole response.
		long version = Params["version"].Get<long>();
		if (PvP.BattleRankMaster.IsCacheActive() && PvP.BattleRankMaster.IsVersion() > 0)
		{
			NetworkConsole.LogWarning("BattleRankMaster is CacheActive Version Check. For MasterVer." + version, true);
			if (version > PvP.BattleRankMaster.IsVersion())
			{
				PvP.BattleRankMaster.UpdateList(Params.Get<Dictionary<string, object>>());
			}
		}
		else
		{
			// With no active cache, or a cached version of 0 or less, the list is initialized from
			// the full response together with its version.
			PvP.BattleRankMaster.InitializeList(version, Params.Get<Dictionary<string, object>>());
		}
	}

	/// <summary>
	/// マップのレスポンス処理.
	/// </summary>
	/// <param name="reqId">リクエストIdです.</param>
	/// <param name="Params">受け取ったパラメータです.</param>
	private void MapListMasterResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);
			return;
		}

		// Same version rule as the rank list: an active cache with a positive version is updated
		// only by a higher server version, and otherwise the list is initialized.
		long version = Params["version"].Get<long>();
		if (MapListMaster.IsCacheActive() && MapListMaster.IsVersion() > 0)
		{
			NetworkConsole.LogWarning("MapListMaster is CacheActive Version Check. For MasterVer." + version, true);
			if (version > MapListMaster.IsVersion())
			{
				MapListMaster.UpdateList(Params.Get<Dictionary<string, object>>());
			}
		}
		else
		{
			MapListMaster.InitializeList(version, Params.Get<Dictionary<string, object>>());
		}
	}

	/// <summary>
	/// ミッションのレスポンス処理.
	/// </summary>
	/// <param name="reqId">リクエストIdです.</param>
	/// <param name="Params">受け取ったパラメータです.</param>
	private void MissionMasterResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);
			return;
		}

		// Same version rule: an active cache with a positive version is updated only by a higher
		// server version, and otherwise the list is initialized.
		long version = Params["version"].Get<long>();
		if (MissionMaster.IsCacheActive() && MissionMaster.IsVersion() > 0)
		{
			NetworkConsole.LogWarning("MissionMaster is CacheActive Version Check. For MasterVer." + version, true);
			if (version > MissionMaster.IsVersion())
			{
				MissionMaster.UpdateList(Params.Get<Dictionary<string, object>>());
			}
		}
		else
		{
			MissionMaster.InitializeList(version, Params.Get<Dictionary<string, object>>());
		}
	}

	/// <summary>
	/// スキルのレスポンス処理.
	/// </summary>
	/// <param name="reqId">リクエストIdです.</param>
	/// <param name="Params">受け取ったパラメータです.</param>
	private void SkillMaseterResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);
			return;
		}

		long version = Params["version"].Get<long>();
		// With the cache active, a newer version saves the whole response to disk and rebuilds the
		// skill list; an equal or older version does nothing.
		if (SkillMaster.IsCacheActive())
		{
			long ccacheVersion = SkillMaster.Version;
			if (version > ccacheVersion)
			{
				//Save
				JsonDbFiler.Save(Params.Get<Dictionary<string, object>>(), JsonDBID.SkillMasterData);
				//Update
				SkillMaster.CreateAllSkillList();
			}
		}
		else
		{
			//Load Check
			Dictionary<string, object> cacheData = JsonDbFiler.Load(JsonDBID.SkillMasterData);
			// With no stored copy, the response is saved but the skill list is not rebuilt here.
			if (cacheData == null)
			{
				//Save
				JsonDbFiler.Save(Params.Get<Dictionary<string, object>>(), JsonDBID.SkillMasterData);
			}
			else
			{
				// The stored version is unboxed straight to long, so it must have been stored as a
				// boxed long for this cast to succeed.
				long ccacheVersion = (long)cacheData["version"];
				if (version > ccacheVersion)
				{
					//Save
					JsonDbFiler.Save(Params.Get<Dictionary<string, object>>(), JsonDBID.SkillMasterData);
					//Update
					SkillMaster.CreateAllSkillList();
				}
			}
		}
	}

	/// <summary>
	/// スキル設定のレスポンス処理.
	/// </summary>
	/// <param name="reqId">リクエストIdです.</param>
	/// <param name="Params">受け取ったパラメータです.</param>
	private void SetSkillResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			// The error path checks the screen manager's current screen, while the success path
			// checks the scene manager's current scene object.
			ShowErrorMessage(Params);
			if (Toolbox.Get<GarbezaScreenManager>().CurrentScreenName == "ScreenCharacterStatus")
			{
				ScreenCharacterStatus scs = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenCharacterStatus;
				scs.SetSkillDone(false);
			}
			return;
		}

		// Success is reported only to SceneCharacterStatus; any other current scene gets no
		// notification.
		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneCharacterStatus")
		{
			SceneCharacterStatus x = Toolbox.Get<SceneManager>().CurrentScene as SceneCharacterStatus;
			x.ResponsedSetSkill();
		}
	}

	/// <summary>
	/// 武器マスターのレスポンス処理.
	/// </summary>
	/// <param name="reqId">リクエストIdです.</param>
	/// <param name="Params">受け取ったパラメータです.</param>
	private void WeaponMasterResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);
			return;
		}

		long version = Params["version"].Get<long>();
		int addListCount = Params["addList"].Count;
		int listCount = Params["list"].Count;

		// With the cache active and a newer server version, the disk copy is loaded and merged
		// with the full response through UpdateList.
		if (WeaponMaster.IsCacheActive())
		{
			long ccacheVersion = WeaponMaster.Version;
			NetworkConsole.LogWarning("WeaponMaster is CacheActive Version Check. = " + ccacheVersion, true);
			if (version > ccacheVersion)
			{
				//Load
				Dictionary<string, object> cacheData = JsonDbFiler.Load(JsonDBID.WeaponMasterData);
				//Update
				Dictionary<string, object> updateWeaponData = Params.Get<Dictionary<string, object>>();
				WeaponMaster.UpdateList(cacheData, updateWeaponData);
			}
		}
		else
		{
			//Load Check
			Dictionary<string, object> cacheData = JsonDbFiler.Load(JsonDBID.WeaponMasterData);
			// First run with nothing on disk: only the version and "addList" (stored under "list")
			// are saved, and then the weapon list is built.
			if (cacheData == null)
			{
				//Save
				Dictionary<string, object> newData = new Dictionary<string, object>();
				newData["version"] = version;
				newData["list"] = Params["addList"].Get<Dictionary<string, object>>();
				JsonDbFiler.Save(newData, JsonDBID.WeaponMasterData);
				//Update
				WeaponMaster.CreateAllWeaponList();
			}
			else
			{
				// A newer server version is merged first; CreateAllWeaponList then runs either
				// way. For example, stored 3 with server 4 merges and builds, while stored 4 with
				// server 4 only builds.
				long ccacheVersion = (long)cacheData["version"];
				if (version > ccacheVersion)
				{
					//Update
					Dictionary<string, object> updateWeaponData = Params.Get<Dictionary<string, object>>();
					WeaponMaster.UpdateList(cacheData, updateWeaponData);
				}
				WeaponMaster.CreateAllWeaponList();
			}
		}
	}

	/// <summary>
	/// ユニットマスターのレスポンス処理.
	/// </summary>
	/// <param name="reqId">リクエストIdです.</param>
	/// <param name="Params">受け取ったパラメータです.</param>
	private void UnitMasterResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);
			return;
		}

		long version = Params["version"].Get<long>();
		int addListCount = Params["addList"].Count;
		int listCount = Params["list"].Count;

		// Same flow as WeaponMaster: an active cache merges newer data from the disk copy, and
		// otherwise a missing disk copy is seeded from "addList".
		if (UnitMaster.IsCacheActive())
		{
			long ccacheVersion = UnitMaster.Version;
			NetworkConsole.LogWarning("UnitMaster is CacheActive Version Check. = " + ccacheVersion, true);
			if (version > ccacheVersion)
			{
				//Load
				Dictionary<string, object> cacheData = JsonDbFiler.Load(JsonDBID.UnitMasterData);
				//Update
				Dictionary<string, object> updateUnitData = Params.Get<Dictionary<string, object>>();
				UnitMaster.UpdateList(cacheData, updateUnitData);
			}
		}
		else
		{
			//Load Check
			Dictionary<string, object> cacheData = JsonDbFiler.Load(JsonDBID.UnitMasterData);
			if (cacheData == null)
			{
				//Save
				Dictionary<string, object> newData = new Dictionary<string, object>();
				newData["version"] = version;
				newData["list"] = Params["addList"].Get<Dictionary<string, object>>();
				JsonDbFiler.Save(newData, JsonDBID.UnitMasterData);
				//Update
				UnitMaster.CreateAllUnitList();
			}
			else
			{
				// A newer version is merged through UpdateList, and CreateAllUnitList runs whether
				// or not a merge happened.
				long ccacheVersion = (long)cacheData["version"];
				if (version > ccacheVersion)
				{
					//Update
					Dictionary<string, object> updateUnitData = Params.Get<Dictionary<string, object>>();
					UnitMaster.UpdateList(cacheData, updateUnitData);
				}
				UnitMaster.CreateAllUnitList();
			}
		}
	}

	/// <summary>
	/// コスチュームマスターのレスポンス処理.
	/// </summary>
	/// <param name="reqId">リクエストIdです.</param>
	/// <param name="Params">受け取ったパラメータです.</param>
	private void CostumeMasterResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);
			return;
		}

		long version = Params["version"].Get<long>();
		int addListCount = Params["addList"].Count;
		int listCount = Params["list"].Count;

		// Same flow as WeaponMaster and UnitMaster, using the costume JsonDBID and CostumeMaster.
		if (CostumeMaster.IsCacheActive())
		{
			long ccacheVersion = CostumeMaster.Version;
			NetworkConsole.LogWarning("CostumeMaster is CacheActive Version Check. = " + ccacheVersion, true);
			if (version > ccacheVersion)
			{
				//Load
				Dictionary<string, object> cacheData = JsonDbFiler.Load(JsonDBID.CostumeMasterData);
				//Update
				Dictionary<string, object> updateCostumeData = Params.Get<Dictionary<string, object>>();
				CostumeMaster.UpdateList(cacheData, updateCostumeData);
			}
		}
		else
		{
			//Load Check
			Dictionary<string, object> cacheData = JsonDbFiler.Load(JsonDBID.CostumeMasterData);
			if (cacheData == null)
			{
				//Save
				Dictionary<string, object> newData = new Dictionary<string, object>();
				newData["version"] = version;
				newData["list"] = Params["addList"].Get<Dictionary<string, object>>();
				JsonDbFiler.Save(newData, JsonDBID.CostumeMasterData);
				//Update
				CostumeMaster.CreateAllCostumeList();
			}
			else
			{
				// A newer version is merged, and CreateAllCostumeList runs in both cases.
				long ccacheVersion = (long)cacheData["version"];
				if (version > ccacheVersion)
				{
					//Update
					Dictionary<string, object> updateCostumeData = Params.Get<Dictionary<string, object>>();
					CostumeMaster.UpdateList(cacheData, updateCostumeData);
				}
				CostumeMaster.CreateAllCostumeList();
			}
		}
	}

	/// <summary>
	/// 所持アイテムのレスポンス処理.
	/// </summary>
	/// <param name="reqId">リクエストIdです.</param>
	/// <param name="Params">受け取ったパラメータです.</param>
	private void CarryItemsResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			// On error, only the first matching scene in this chain is told false, along with
			// reqId for the character status scene.
			ShowErrorMessage(Params);
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneCharacterStatus")
			{
				SceneCharacterStatus sccs = Toolbox.Get<SceneManager>().CurrentScene as SceneCharacterStatus;
				sccs.ResponsedEquipEnhancedEvo(false, reqId);
			}
			else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneEquipment")
			{
				SceneEquipment sccs = Toolbox.Get<SceneManager>().CurrentScene as SceneEquipment;
				sccs.ResponsedSceneChange(false);
			}
			else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneChangeEquipment")
			{
				SceneChangeEquipment sc = Toolbox.Get<SceneManager>().CurrentScene as SceneChangeEquipment;
				sc.ResponsedChangeEquipment(false);
			}
			else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMission")
			{
				SceneMission sc = Toolbox.Get<SceneManager>().CurrentScene as SceneMission;
				sc.ResponsedChallengeToMission(false);
			}
			return;
		}

		// CarryItems is rebuilt on every response, while NewGetItems is created only once and
		// kept, so locally tracked new flags carry over between responses.
		StaticGameVarbs.CarryItems = new Dictionary<ItemType, Dictionary<int, ItemData>>();
		if (StaticGameVarbs.NewGetItems == null)
		{
			StaticGameVarbs.NewGetItems = new Dictionary<ItemType, Dictionary<int, int>>();
		}
		JsonNode WeaponParams = null;
		ItemType itemType = ItemType.Weapon;
		int itemNum = 0;
		// Sections are keyed by the numeric ItemType value as a string; a section whose value
		// reads as null is skipped, so no dictionary is created for that type.
		if (Params[((int)itemType).ToString()].Get<object>() != null)
		{
			StaticGameVarbs.CarryItems[itemType] = new Dictionary<int, ItemData>();
			if (!StaticGameVarbs.NewGetItems.ContainsKey(itemType))
			{
				StaticGameVarbs.NewGetItems[itemType] = new Dictionary<int, int>();
			}
			WeaponParams = Params[((int)itemType).ToString()];
			itemNum = WeaponParams.Count;
			for (int w = 0; w < itemNum; w++)
			{
				ItemData item = new ItemData();
				item.Type = ItemType.Weapon;
				// Flags and ids arrive as JSON integers (long) and are narrowed to int.
				item.CarryId = (int)WeaponParams[w]["carryId"].Get<long>();
				item.Id = (int)WeaponParams[w]["Id"].Get<long>();
				item.EquipId = (int)WeaponParams[w]["equipFlag"].Get<long>();
				item.NewGet = (int)WeaponParams[w]["newFlag"].Get<long>();
				item.Lock = (int)WeaponParams[w]["lockFlag"].Get<long>();
				item.RecivedDate = null;
				DateTime recivedDate;
				// A receivedDate that cannot be parsed leaves RecivedDate null.
				if (DateTime.TryParse(WeaponParams[w]["receivedDate"].Get<string>(), out recivedDate))
				{
					item.RecivedDate = recivedDate;
				}

				// The weapon master data is fetched by id string, and then this carried instance's
				// level, luck, attack, experience and bonus are written onto it.
				item.Weapon = WeaponMaster.GetWeaponData(item.Id.ToString());
				item.Weapon.Level = (int)WeaponParams[w]["lv"].Get<long>();
				item.Weapon.Luck = (int)WeaponParams[w]["luck"].Get<long>();
				item.Weapon.NowAttack = (int)WeaponParams[w]["atk"].Get<long>();
				item.Weapon.NowExp = (int)WeaponParams[w]["nowExp"].Get<long>();
				item.Weapon.TargetExp = (int)WeaponParams[w]["targetExp"].Get<long>();
				item.Weapon.AtkEnhanceBonus = WeaponParams[w]["atkEnhanceBonus"].Get<string>();

				item.Weapon.SpAtk = new SpAtkData();
				item.Weapon.SpAtk.Id = (int)WeaponParams[w]["spAtk"]["Id"].Get<long>();
				item.Weapon.SpAtk.Type = (SpAtkData.SpAtkType)(int)WeaponParams[w]["spAtk"]["type"].Get<long>();
				int sizeCount = WeaponParams[w]["spAtk"]["targetSize"].Count;
				// TargetSizeList is created only when targetSize has entries; with none, it keeps
				// SpAtkData's own default.
				if (sizeCount > 0)
				{
					item.Weapon.SpAtk.TargetSizeList = new List<UnitData.SIZE>();
					for (int c = 0; c < sizeCount; c++)
					{
						item.Weapon.SpAtk.TargetSizeList.Add((UnitData.SIZE)(int)WeaponParams[w]["spAtk"]["targetSize"][c].Get<long>());
					}
				}

				item.Unit = WeaponMaster.GetWeaponSetUnitData(item.Id.ToString());
				// Experience is adjusted only after an enhancement status has been received, using
				// its level bonus and bonus plus.
				if (StaticGameVarbs.EnhancementStatus != null)
				{
					float lvBonus = StaticGameVarbs.EnhancementStatus.LvBonus;
					int lvBonusPlus = StaticGameVarbs.EnhancementStatus.LvBonusPlus;
					EnhancementMaster.AddExpCalc(ref item, lvBonus, lvBonusPlus);
				}

				// The first time a CarryId is seen, the server's newFlag is recorded; after that,
				// the recorded local value overrides the server. For example, server 1 with
				// recorded 0 gives NewGet 0.
				if (!StaticGameVarbs.NewGetItems[itemType].ContainsKey(item.CarryId))
				{
					StaticGameVarbs.NewGetItems[itemType][item.CarryId] = item.NewGet;
				}
				else
				{
					item.NewGet = StaticGameVarbs.NewGetItems[itemType][item.CarryId];
				}

				// Entries are keyed by CarryId, so a repeated carryId in one response keeps the
				// last one.
				StaticGameVarbs.CarryItems[itemType][item.CarryId] = new ItemData(item);
			}
		}
		JsonNode CostumeParams = null;
		itemType = ItemType.Costume;
		int costumeNum = 0;
		// Costumes follow the same steps as weapons, with defense, HP and their enhancement
		// bonuses in place of attack.
		if (Params[((int)itemType).ToString()].Get<object>() != null)
		{
			StaticGameVarbs.CarryItems[itemType] = new Dictionary<int, ItemData>();
			if (!StaticGameVarbs.NewGetItems.ContainsKey(itemType))
			{
				StaticGameVarbs.NewGetItems[itemType] = new Dictionary<int, int>();
			}
			CostumeParams = Params[((int)itemType).ToString()];
			costumeNum = CostumeParams.Count;
			for (int j = 0; j < costumeNum; j++)
			{
				ItemData item = new ItemData();
				item.Type = ItemType.Costume;
				item.CarryId = (int)CostumeParams[j]["carryId"].Get<long>();
				item.Id = (int)CostumeParams[j]["Id"].Get<long>();
				item.EquipId = (int)CostumeParams[j]["equipFlag"].Get<long>();
				item.NewGet = (int)CostumeParams[j]["newFlag"].Get<long>();
				item.Lock = (int)CostumeParams[j]["lockFlag"].Get<long>();
				item.RecivedDate = null;
				DateTime recivedDate;
				if (DateTime.TryParse(CostumeParams[j]["receivedDate"].Get<string>(), out recivedDate))
				{
					item.RecivedDate = recivedDate;
				}

				item.Costume = CostumeMaster.GetCostumeData(item.Id.ToString());
				item.Costume.Level = (int)CostumeParams[j]["lv"].Get<long>();
				item.Costume.Luck = (int)CostumeParams[j]["luck"].Get<long>();
				item.Costume.NowDefense = (int)CostumeParams[j]["def"].Get<long>();
				item.Costume.NowHp = (int)CostumeParams[j]["hp"].Get<long>();
				item.Costume.NowExp = (int)CostumeParams[j]["nowExp"].Get<long>();
				item.Costume.TargetExp = (int)CostumeParams[j]["targetExp"].Get<long>();
				item.Costume.DefEnhanceBonus = CostumeParams[j]["defEnhanceBonus"].Get<string>();
				item.Costume.HpEnhanceBonus = CostumeParams[j]["hpEnhanceBonus"].Get<string>();
				if (StaticGameVarbs.EnhancementStatus != null)
				{
					float lvBonus = StaticGameVarbs.EnhancementStatus.LvBonus;
					int lvBonusPlus = StaticGameVarbs.EnhancementStatus.LvBonusPlus;
					EnhancementMaster.AddExpCalc(ref item, lvBonus, lvBonusPlus);
				}

				// Same new-flag rule as weapons: record on first sight, then the local value wins.
				if (!StaticGameVarbs.NewGetItems[itemType].ContainsKey(item.CarryId))
				{
					StaticGameVarbs.NewGetItems[itemType][item.CarryId] = item.NewGet;
				}
				else
				{
					item.NewGet = StaticGameVarbs.NewGetItems[itemType][item.CarryId];
				}

				StaticGameVarbs.CarryItems[itemType][item.CarryId] = new ItemData(item);
			}
		}

		// Keys are copied to arrays before removal so the dictionaries are not changed while being
		// enumerated; tracked new flags for items no longer carried are dropped.
		ItemType[] typeKeys = StaticGameVarbs.NewGetItems.Keys.ToArray();
		for (int tk = 0; tk < typeKeys.Length; ++tk)
		{
			int[] itemKeys = StaticGameVarbs.NewGetItems[typeKeys[tk]].Keys.ToArray();
			for (int ik = 0; ik < itemKeys.Length; ++ik)
			{
				if (!StaticGameVarbs.CarryItems[typeKeys[tk]].ContainsKey(itemKeys[ik]))
				{
					StaticGameVarbs.NewGetItems[typeKeys[tk]].Remove(itemKeys[ik]);
				}
			}
		}

		// The icon bundle set is rebuilt from carried weapons (weapon and unit icons) and
		// costumes, replacing any set built by CharacterDetailsResponse.
		StaticGameVarbs.ItemBundleNameList = new Dictionary<string, int>();
		foreach (int wk in StaticGameVarbs.CarryItems[ItemType.Weapon].Keys)
		{
			string iconWeaponId = StaticGameVarbs.CarryItems[ItemType.Weapon][wk].Weapon.IconId;
			string iconUnitId = StaticGameVarbs.CarryItems[ItemType.Weapon][wk].Unit.IconId;
			StaticGameVarbs.ItemBundleNameList[iconWeaponId] = 1;
			StaticGameVarbs.ItemBundleNameList[iconUnitId] = 1;
		}
		foreach (int ck in StaticGameVarbs.CarryItems[ItemType.Costume].Keys)
		{
			string iconCostumeId = StaticGameVarbs.CarryItems[ItemType.Costume][ck].Costume.IconId;
			StaticGameVarbs.ItemBundleNameList[iconCostumeId] = 1;
		}

		// On success, the first matching branch wins; a non-empty EquipItemOverSceneName is
		// checked before the home and mission scenes.
		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneCharacterStatus")
		{
			SceneCharacterStatus sccs = Toolbox.Get<SceneManager>().CurrentScene as SceneCharacterStatus;
			sccs.ResponsedEquipEnhancedEvo(true, reqId);
		}
		else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name ==  "SceneEquipment")
		{
			SceneEquipment sccs = Toolbox.Get<SceneManager>().CurrentScene as SceneEquipment;
			sccs.ResponsedSceneChange(true);
		}
		else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneChangeEquipment")
		{
			SceneChangeEquipment sc = Toolbox.Get<SceneManager>().CurrentScene as SceneChangeEquipment;
			sc.ResponsedChangeEquipment(true);
		}
		else if(!string.IsNullOrEmpty(StaticGameVarbs.EquipItemOverSceneName))
		{
			// SceneChange(true) is called only when both the anchor and the OwnedOverWindowUI
			// child are found.
			GameObject ownedOverWindowAnchor = Toolbox.Get<GarbezaScreenManager>().GetGameObject("AnchorOwnedOverWindow");
			if (ownedOverWindowAnchor != null)
			{
				OwnedOverWindowUI OwnedOverWindowUI = null;
				if ( Utility.FindChildAndComponentNullCheck<OwnedOverWindowUI>(ownedOverWindowAnchor, GameConst.FILE_DEF_PATH + "/OwnedOverWindow", out OwnedOverWindowUI) )
				{
					OwnedOverWindowUI.SceneChange(true);
				}
			}
		}
		else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome" || Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMission")
		{
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMission")
			{
				SceneMission sm = Toolbox.Get<SceneManager>().CurrentScene as SceneMission;
				sm.ResponsedChallengeToMission(true);
			}
			// The mission scene is notified first; then home and mission both start a fade and
			// pass the jump to LinkCommander.JumpSceneName as its callback.
			ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
			{
				Toolbox.Get<SceneManager>().SetScene(LinkCommander.JumpSceneName, null);
			});
		}
	}

	/// <summary>
	/// 装備切りかえのレスポンス処理.
	/// </summary>
	/// <param name="reqId">リクエストIdです.</param>
	/// <param name="Params">受け取ったパラメータです.</param>
	private void ChangeEquipItemResponse(ReqID reqId, JsonNode Params)
	{
		// Both outcomes are reported only to SceneItemList; on error, the message is shown first.
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneItemList")
			{
				SceneItemList sc = Toolbox.Get<SceneManager>().CurrentScene as SceneItemList;
				sc.ResponsedEquipChange(false);
			}
			return;
		}

		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneItemList")
		{
			SceneItemList sc = Toolbox.Get<SceneManager>().CurrentScene as SceneItemList;
			sc.ResponsedEquipChange(true);
		}
	}

	/// <summary>
	/// ロックセットのレスポンス処理.
	/// </summary>
	/// <param name="reqId">リクエストIdです.</param>
	/// <param name="Params">受け取ったパラメータです.</param>
	/// <remarks>
	/// エラーはポップアップは出さない
	/// </remarks>
	private void ChangeLockItemResponse(ReqID reqId, JsonNode Params)
	{
		// Errors return silently, with no popup, and leave LockCarryItems as it was.
		if (IsErrorParams(Params))
		{
			return;
		}

		// The dictionary is emptied before the field is cleared, so any other reference to the
		// same instance also sees it empty.
		StaticGameVarbs.LockCarryItems.Clear();
		StaticGameVarbs.LockCarryItems = null;
	}

	/// <summary>
	/// 強化状態のレスポンス処理.
	/// </summary>
	/// <param name="reqId">リクエストIdです.</param>
	/// <param name="Params">受け取ったパラメータです.</param>
	private void EnhancementStatusResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);
			return;
		}

		#region ParamSet

		// A new parameter object replaces the old one each time, and CarryItemsResponse reads it
		// for its experience adjustment.
		StaticGameVarbs.EnhancementStatus = new EnhancementParam();
		float costParam;
		// Float values arrive as strings; a string that fails to parse leaves that field at
		// EnhancementParam's default.
		if (float.TryParse(Params["identityBonus"].Get<string>(), out costParam))
		{
			StaticGameVarbs.EnhancementStatus.IdentityBonus = costParam;
		}
		if (float.TryParse(Params["moreTypeBonus"].Get<string>(), out costParam))
		{
			StaticGameVarbs.EnhancementStatus.MoreTypeBonus = costParam;
		}
		if (float.TryParse(Params["lvBonus"].Get<string>(), out costParam))
		{
			StaticGameVarbs.EnhancementStatus.LvBonus = costParam;
		}
		// The integer bonuses arrive as JSON longs and are narrowed to int.
		StaticGameVarbs.EnhancementStatus.LvBonusPlus = (int)Params["lvBonusPlus"].Get<long>();
		StaticGameVarbs.EnhancementStatus.GradeBonus = (int)Params["gradeBonus"].Get<long>();
		StaticGameVarbs.EnhancementStatus.GradeWBonus = (int)Params["gradeWBonus"].Get<long>();

		#endregion
	}

	/// <summary>
	/// 強化レベルテーブルのレスポンス処理.
	/// </summary>
	/// <param name="reqId">リクエストIdです.</param>
	/// <param name="Params">受け取ったパラメータです.</param>
	private void EnhancementLvTableResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);
			return;
		}
		long version = Params["version"].Get<long>();
		// With the table cache active, a newer version clears the in-memory table and saves the
		// response; the table is not rebuilt here.
		if (EnhancementMaster.IsLvExpPairTableCacheActive())
		{
			long ccacheVersion = EnhancementMaster.LvExpPairTableVersion;
			NetworkConsole.LogWarning("EnhancementMaster : LvExpPairTable is CacheActive Version Check. = " + ccacheVersion, true);
			if (version > ccacheVersion)
			{
				//Clear
				EnhancementMaster.LvExpPairTableCacheClear();
				JsonDbFiler.Save(Params.Get<Dictionary<string, object>>(), JsonDBID.EnhancementLvMasterData);
			}
		}
		else
		{
			//Load Check
			Dictionary<string, object> cacheData = JsonDbFiler.Load(JsonDBID.EnhancementLvMasterData);
			// With no stored copy, the response is saved without clearing anything.
			if (cacheData == null)
			{
				//Save
				JsonDbFiler.Save(Params.Get<Dictionary<string, object>>(), JsonDBID.EnhancementLvMasterData);
			}
			else
			{
				// A higher server version than the stored copy clears the in-memory table and then
				// saves; an equal or lower version does nothing.
				long ccacheVersion = (long)cacheData["version"];
				if (version > ccacheVersion)
				{
					//Clear
					EnhancementMaster.LvExpPairTableCacheClear();
					//Save
					JsonDbFiler.Save(Params.Get<Dictionary<string, object>>(), JsonDBID.EnhancementLvMasterData);
				}
			}
		}
	}

	/// <summary>
	/// 強化費用テーブルのレスポンス処理.
	/// </summary>
	/// <param name="reqId">リクエストIdです.</param>
	/// <param name="Params">受け取ったパラメータです.</param>
	private void EnhancementCostTableResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);
			return;
		}

		long version = Params["version"].Get<long>();
		// Same flow as the level table, using the cost table cache and its JsonDBID.
		if (EnhancementMaster.IsCostTableCacheActive())
		{
			long ccacheVersion = EnhancementMaster.CostTableVersion;
			NetworkConsole.LogWarning("EnhancementMaster : CostTable is CacheActive Version Check. = " + ccacheVersion, true);
			if (version > ccacheVersion)
			{
				//Clear
				EnhancementMaster.CostTableCacheClear();
				JsonDbFiler.Save(Params.Get<Dictionary<string, object>>(), JsonDBID.EnhancementCostMasterData);
			}
		}
		else
		{
			//Load Check
			Dictionary<string, object> cacheData = JsonDbFiler.Load(JsonDBID.EnhancementCostMasterData);
			// With no stored copy, the response is saved directly.
			if (cacheData == null)
			{
				//Save
				JsonDbFiler.Save(Params.Get<Dictionary<string, object>>(), JsonDBID.EnhancementCostMasterData);
			}
			else
			{
				// A higher server version saves the response; this branch does not call
				// CostTableCacheClear.
				long ccacheVersion = (long)cacheData["version"];
				if (version > ccacheVersion)
				{
					//Save
					JsonDbFiler.Save(Params.Get<Dictionary<string, object>>(), JsonDBID.EnhancementCostMasterData);
				}
			}
		}
	}

	#endregion
}
