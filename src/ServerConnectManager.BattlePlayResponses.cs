/*
 * Processes four server responses on the battle path: the helper list, the story-read and unlock
 * state, battle start, and battle lose or give-up. Each handler first checks IsErrorParams. On
 * error it shows a message, tells the active scene (picked by comparing the current scene object's
 * name) that the request failed, and returns. On success it copies JsonNode fields into the shared
 * StaticGameVarbs state and then calls the scene again with a success flag. The handlers share
 * that global state, so BattleLoseResponse clears the battle token that BeginBattlePlayResponse
 * stored, but only when the two tokens match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// サーバー接続管理
/// </summary>
public partial class ServerConnectManager : IToolboxSingleton
{
	//======================================================================
	// Response処理
	//======================================================================

	#region Response処理

	/// <summary>ヘルパー情報取得完了時レスポンス処理</summary>
	void SendCharaHelperResponse(ReqID reqId, JsonNode Params)
	{
		// On error, only SceneSelectFriendLastConf hands a scene method
		// (ResponsedReloadHelperError) to ShowErrorMessage as its second argument. The
		// character-select scenes first get SceneChange(false), and every other scene only sees
		// the message.
		if (IsErrorParams(Params))
		{
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSelectFriendLastConf")
			{
				var currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectFriendLastConf;
				ShowErrorMessage(Params, currentScene.ResponsedReloadHelperError);
			}
			else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSingleSelectCharacter"
		     || Toolbox.Get<SceneManager>().CurrentSceneObject.name == "ScenePvPSelectCharacter")
			{
				// The `as` cast depends on the scene object's name and the scene's runtime type
				// matching. A name that matches with a different type would give null here.
				var currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectCharacter;
				currentScene.SceneChange(false);
				ShowErrorMessage(Params, null);
			}
			else
			{
				ShowErrorMessage(Params, null);
			}
			return;
		}

		// HelperList is replaced on every successful response, so helpers from an earlier request
		// never carry over. Entry i always comes from helpers[i], and the bundle loop further down
		// depends on that alignment.
		StaticGameVarbs.HelperList = new List<CharaStatusData>();
		int i;
		int helperNum = Params["helpers"].Count;
		for (i = 0; i < helperNum; i++)
		{
			JsonNode chara = Params["helpers"][i]["chara"];
			JsonNode weapon = Params["helpers"][i]["weapon"];
			JsonNode unit = Params["helpers"][i]["unit"];
			JsonNode costume = Params["helpers"][i]["costume"];
			JsonNode skill = Params["helpers"][i]["skill"];
			var result = new CharaStatusData();

			result.User = new UserStatusData();
			result.User.UserID = Params["helpers"][i]["uId"].Get<string>();
			result.User.Level = (int)Params["helpers"][i]["uLv"].Get<long>();
			result.User.Name = Params["helpers"][i]["uName"].Get<string>();
			// A missing or null "nice" value is logged and stored as 0, so one bad helper does not
			// stop the list from being built.
			if (Params["helpers"][i]["nice"].Get<object>() != null) {
				result.User.Nice = (int)Params["helpers"][i]["nice"].Get<long>();
			} else {
				Console.LogError("Helper Nice Count is Null.", true);
				result.User.Nice = 0;
			}
			// MyBpRank is set only when pvpRankId is present and the rank master finds that id.
			// Only then is nowBp read and formatted into the rank data. Otherwise MyBpRank keeps
			// whatever UserStatusData starts with.
			if (Params["helpers"][i]["pvpRankId"].Get<object>() != null) {
				int bpRankId = (int)Params["helpers"][i]["pvpRankId"].Get<long>();
				var rankData = PvP.BattleRankMaster.GetRankData(bpRankId);
				if (rankData != null) {
					rankData.SetUserRankDataFormat((int)Params["helpers"][i]["nowBp"].Get<long>());
					result.User.MyBpRank = rankData;
				}
			}
			result.Chara = new CharacterData();
			result.Chara.SetCharacterFormat(chara);
			result.Weapon = new WeaponData();
			result.Weapon.SetWeaponFormat(weapon);
			result.Unit = new UnitData();
			result.Unit.SetUnitFormat(unit);
			result.Costume = new CostumeData();
			result.Costume.SetCostumeFormat(costume);
			//パートナー情報
			var skillId = (int)skill["id"].Get<long>();
			// A skill id of 0 leaves an empty SkillData. Any other id copies the master's data.
			// UnlockIds is assigned after either branch, so it is always a list, empty when
			// unlockSkillIds has no entries.
			result.Skill = new SkillData();
			if (skillId != 0)
			{
				result.Skill = new SkillData(SkillMaster.GetSkillData(skillId));
			}
			result.Skill.UnlockIds = new List<int>();
			JsonNode unlockSkillIds = skill["unlockSkillIds"];
			var unlockSkillNum = unlockSkillIds.Count;
			int skillIndex;
			for (skillIndex = 0; skillIndex < unlockSkillNum; skillIndex++)
			{
				result.Skill.UnlockIds.Add((int)unlockSkillIds[skillIndex].Get<long>());
			}
			StaticGameVarbs.HelperList.Add(result);
		}
		// Builds a second list parallel to HelperList: one dictionary of bundle name to count for
		// each helper. "shadow" is always set to 1, and the character and unit bundle names are
		// merged in through the ref parameter.
		StaticGameVarbs.AsyncHelperBundleNames = new List<Dictionary<string, int>>();
		for (i = 0; i < helperNum; i++)
		{
			Dictionary<string, int> bundleNameList = new Dictionary<string, int>();
			string chara = StaticGameVarbs.HelperList[i].Chara.ModelId;
			string costume = StaticGameVarbs.HelperList[i].Costume.ModelId;
			string weapon = StaticGameVarbs.HelperList[i].Weapon.ModelId;
			string unit = StaticGameVarbs.HelperList[i].Unit.ModelId;
			//シャドウ
			bundleNameList["shadow"] = 1;
			//キャラ
			var bundleNames = Toolbox.Get<ModelCreator>().GetCharacterBundleNames(chara, costume, weapon, LoadAnimType.IdleOnly, string.Empty, IdleAnimType.None);
			StaticGameVarbs.MergedBundleNameList(ref bundleNameList, bundleNames);
			//ユニット
			bundleNames = Toolbox.Get<ModelCreator>().GetUnitBundleNames(BattleSide.Player, unit, true, false);
			StaticGameVarbs.MergedBundleNameList(ref bundleNameList, bundleNames);
			StaticGameVarbs.AsyncHelperBundleNames.Add(bundleNameList);
		}

		//応答によってシーン変更
		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSingleSelectCharacter"
		    || Toolbox.Get<SceneManager>().CurrentSceneObject.name == "ScenePvPSelectCharacter")
		{
			// The success path runs only after both lists are filled. Character-select scenes move
			// on with SceneChange(true), and the friend confirmation scene reloads its helper
			// display. Other scenes get no callback.
			var currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectCharacter;
			currentScene.SceneChange(true);
		}
		else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSelectFriendLastConf")
		{
			var currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectFriendLastConf;
			currentScene.ResponsedReloadHelper();
		}
	}
	
	/// <summary>探索回数解放済み判定取得完了時レスポンス処理</summary>
	void StoryAlreadyReadResponse(ReqID reqId, JsonNode Params)
	{
		// The error message is shown before SceneSelectStage is told about the failure with
		// ResponsedAlreadyRead(false).
		if (IsErrorParams(Params))
		{
			//エラー時の処置
			ShowErrorMessage(Params, null);
			//必要に応じてシーンによって個別に対処する
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSelectStage")
			{
				var currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectStage;
				currentScene.ResponsedAlreadyRead(false);
			}
			return;
		}

		//各応答項目を処理施設メンバ変数に格納する.
		StaticGameVarbs.SelectStageData.fEvent = (Params["fEvent"].Get<long>() == 0) ? false : true;
		// These writes assume SelectStageData is already non-null when this response arrives.
		StaticGameVarbs.SelectStageData.QuestId = (int)Params["questId"].Get<long>();
		StaticGameVarbs.SelectStageData.EventId = (int)Params["eventId"].Get<long>();
		// QuestUnlockCharaIds is replaced only when the response carries unlockCharaList. When the
		// list is absent, the previous list stays.
		if (Params["unlockCharaList"].Get<object>() != null)
		{
			StaticGameVarbs.QuestUnlockCharaIds = new List<int>();
			int unlockCharaNum = Params["unlockCharaList"].Count;
			int i;
			for (i = 0; i < unlockCharaNum; i++)
			{
				var charaId = (int)Params["unlockCharaList"][i].Get<long>();
				StaticGameVarbs.QuestUnlockCharaIds.Add(charaId);
			}
		}
		// carryItemNow is optional. When it is absent, the stored value is left unchanged.
		if (Params["carryItemNow"].Get<object>() != null)
		{
			StaticGameVarbs.PlayerUserStatus.CarryItemNow = (int)Params["carryItemNow"].Get<long>();
		}
		// Each unlock flag comes as an integer and is cast straight to FuncState, so its value
		// must match the enum's numbering.
		StaticGameVarbs.PlayerUserStatus.CoopState = (UserStatusData.FuncState)(int)Params["coopUnLock"].Get<long>();
		StaticGameVarbs.PlayerUserStatus.PvpState = (UserStatusData.FuncState)(int)Params["pvpUnLock"].Get<long>();
		StaticGameVarbs.PlayerUserStatus.GuildState = (UserStatusData.FuncState)(int)Params["gvgUnLock"].Get<long>();
		// The time-travel and last-age flags are stored as raw ints, not bools.
		StageMaster.EnabledTimeTravel = (int)Params["fTimeTravel"].Get<long>();
		StageMaster.EnabledLastAge = (int)Params["fLastAgeUnveil"].Get<long>();
		// Once the local tips flag is true, it is never reset here. For example: local false and
		// server 1 gives true and is saved; later, a server 0 is skipped because the local flag is
		// already true. With local false and server 0, CacheSave still runs and stores false.
		if(Params["isShowDifficultyTips"].Get<object>() != null) {
			if(StageMaster.IsShowDifficultyTips == false) {
				StageMaster.IsShowDifficultyTips = (Params["isShowDifficultyTips"].Get<long>() == 0) ? false : true;
				StageMaster.CacheSave();
			}
		}

		//必要に応じてシーンによって個別に対処する
		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSelectStage")
		{
			var currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectStage;
			currentScene.ResponsedAlreadyRead(true);
		}
	}

	/// <summary>応答：バトル開始</summary>
	void BeginBattlePlayResponse(ReqID reqId, JsonNode Params)
	{
		// A multi-coop BeginBattlePlay that fails on the last confirmation screen first runs the
		// Photon error handling. It then passes ServerErrorSceneChange to ShowErrorMessage instead
		// of null.
		if (IsErrorParams(Params))
		{
			if (reqId == ReqID.BeginBattlePlay && StaticGameVarbs.NowPlayType == PlayType.MultiCoop && Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiRoomLastConfirmation")
			{
				PhotonManager.Instance.GeneralErrorProc();
				var currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiRoomLastConfirmation;
				ShowErrorMessage(Params, currentScene.ServerErrorSceneChange);
			}
			else
			{
				ShowErrorMessage(Params, null);
				// These are separate ifs rather than else-if, but since the scene names differ, at
				// most one branch runs. The title scene goes back to SceneLoadResource.
				if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneTitle")
				{
					var currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneTitle;
					currentScene.SceneChange(false, "SceneLoadResource");
				}
				if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSelectFriendLastConf")
				{
					var currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectFriendLastConf;
					currentScene.SceneChange(false);
				}
				else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiRoomLastConfirmation")
				{
					var currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiRoomLastConfirmation;
					currentScene.BattleStartOperateFinish(false);
				}
			}
			return;
		}
		// The token is always kept in memory. Only a story BeginBattlePlay also saves it to
		// PlayerPreference, where BattleLoseResponse later clears it.
		StaticGameVarbs.InBattleToken = Params["battleToken"].Get<string>();
		if (reqId == ReqID.BeginBattlePlay && StaticGameVarbs.SelectStageData != null && StaticGameVarbs.NowPlayType == PlayType.Story)
		{
			PlayerPreference.BattleToken = Params["battleToken"].Get<string>();
		}
		// Stamina is optional. When present, the five values are copied first and MyStamina (if it
		// exists) is refreshed from them, so it reads the new numbers.
		if (Params["stamina"].Get<object>() != null)
		{
			JsonNode stamina = Params["stamina"];
			StaticGameVarbs.PlayerUserStatus.NowStamina = (int)stamina["nowStamina"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.MaxStamina = (int)stamina["maxStamina"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.RecoverStaminaSec = (int)stamina["recoverStaminaSec"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.RecoverPerSec = (int)stamina["recoverPerSec"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.RecoverPerStamina = (int)stamina["recoverPerStamina"].Get<long>();
			
			if (StaticGameVarbs.MyStamina != null)
			{
				StaticGameVarbs.MyStamina.UpdateStamina(StaticGameVarbs.PlayerUserStatus);
			}
		}
		
		// BattleInObjects must be built before the per-side loop below, which reads
		// side.Characters[i] for each JSON character.
		StaticGameVarbs.BattleInObjects = MultiBattleSharedLogic.CreateBattleData(Params);
		//エフェクト事前ロード用配列作成
		JsonNode effectList = Params["effectList"];
		// Each effect entry is parsed before the id check, and entries with model id "eff_1202_0"
		// are then dropped from DefEffectList.
		StaticGameVarbs.DefEffectList = new List<EffectFormat>();
		int i;
		int effectNum = effectList.Count;
		for (i = 0; i < effectNum; i++)
		{
			var info = new EffectFormat();
			info.ModelId = effectList[i]["modelId"].Get<string>();
			info.Carry = (int)effectList[i]["carry"].Get<long>();
			info.IsLoop = ModelStaticData.IsLoopEffectId(info.ModelId);
			if (info.ModelId == "eff_1202_0")
			{
				continue;
			}
			StaticGameVarbs.DefEffectList.Add(info);
		}
		//パンドラの箱：追加エフェクト事前ロード用配列作成
		StaticGameVarbs.AddEffectList = new Dictionary<string, int>();
		
		// The loop count comes from list.Count, but entries are read by string keys "0", "1", …,
		// so the list is expected to be keyed by consecutive index strings. Every entry is added
		// with a carry of 4.
		JsonNode list = Params["pandorasBox"]["list"];
		int listNum = list.Count;
		for (i = 0; i < listNum; i++)
		{
			string indexStr = i.ToString();
			string p_effectName = Params["pandorasBox"]["list"][indexStr]["effectName"].Get<string>();
			Toolbox.Get<ModelCreator>().AddEffectList(p_effectName, 4, ref StaticGameVarbs.AddEffectList);
		}
		int j;
		string[] sideKeys = new string[] { "player", "enemy" };
		for (j = 0; j < sideKeys.Length; j++)
		{
			// j = 0 maps to the player side and j = 1 to the enemy side. characters[i] must line
			// up with side.Characters[i].
			BattleSideInObjectData side = j == 0 ? StaticGameVarbs.BattleInObjects.Player : StaticGameVarbs.BattleInObjects.Enemys;
			JsonNode characters = Params[sideKeys[j]]["characters"];
			int charaLength = characters.Count;
			for (i = 0; i < charaLength; i++)
			{
				CharaStatusData chara = side.Characters[i];
				// Each weapon attack effect is added with a carry of 1. arte1[s] is the value just
				// appended, so the index always matches.
				int atkEffectsLength = characters[i]["weapon"]["atkEffects"].Count;
				if(atkEffectsLength > 0)
				{
					List<string> arte1 = new List<string>();
					JsonNode atkEffects = characters[i]["weapon"]["atkEffects"];
					for ( int s = 0; s < atkEffectsLength; s++ )
					{
						arte1.Add( atkEffects[s].Get<string>() );
						Toolbox.Get<ModelCreator>().AddEffectList( arte1[s], 1, ref StaticGameVarbs.AddEffectList );
					}
				}
				// The weapon's own effect defaults to a carry of 1. The four listed ids get 2
				// instead.
				int selfEffCarry = 1;
				switch(chara.Weapon.SelfEffectId) {
				case "eff_2401_0":
				case "eff_2402_0":
				case "eff_2403_0":
				case "eff_2404_0":
					selfEffCarry = 2;
					break;
				}
				Toolbox.Get<ModelCreator>().AddEffectList(chara.Weapon.SelfEffectId, selfEffCarry, ref StaticGameVarbs.AddEffectList);

				// The unit attack effect always uses a carry of 1. The unit's own effect uses the
				// server-sent selfEffCarry, cast from long to int.
				long selfEffCarryValue = characters[i]["unit"]["selfEffCarry"].Get<long>();
				Toolbox.Get<ModelCreator>().AddEffectList(chara.Unit.AtkEffectId, 1, ref StaticGameVarbs.AddEffectList);
				Toolbox.Get<ModelCreator>().AddEffectList(chara.Unit.SelfEffectId, (int)selfEffCarryValue, ref StaticGameVarbs.AddEffectList);
				//スキル
				if (characters[i]["skill"].Get<object>() != null)
				{
					// Skill effects are added only when the character's skill node is non-null.
					// The attack and damage carries come from the server, and the wait effect
					// always uses 1.
					long skEffAtkCarryValue = characters[i]["skill"]["effAtkCarry"].Get<long>();
					long skEffDmgCarryValue = characters[i]["skill"]["effDmgCarry"].Get<long>();
					Toolbox.Get<ModelCreator>().AddEffectList(chara.Skill.WaitEffectId, 1, ref StaticGameVarbs.AddEffectList);
					Toolbox.Get<ModelCreator>().AddEffectList(chara.Skill.AttackEffectId, (int)skEffAtkCarryValue, ref StaticGameVarbs.AddEffectList);
					Toolbox.Get<ModelCreator>().AddEffectList(chara.Skill.DamageEffectId, (int)skEffDmgCarryValue, ref StaticGameVarbs.AddEffectList);
				}
			}
		}
		//バトルで必要なataのbundleリスト
		StaticGameVarbs.AsyncBattleIdBundleNames = StaticGameVarbs.MakeBattleBundleList(StaticGameVarbs.BattleInObjects);

		//セーブ
		if (reqId == ReqID.BeginBattlePlay && StaticGameVarbs.SelectStageData != null && StaticGameVarbs.IsMultiCoopGest() == false)
		{
			// The stage selection is saved only for BeginBattlePlay with stage data present, and
			// never for a multi-coop guest.
			UserSelectStageData.SaveInSelectStage(StaticGameVarbs.SelectStageData);
		}
		//応答によってシーン変更
		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSelectFriendLastConf")
		{
			// The success callbacks go to whichever scene is active. The title scene sets
			// IsTitleToBattle before switching straight to SceneSingleBattle.
			var currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectFriendLastConf;
			currentScene.SceneChange(true);
		}
		else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiRoomLastConfirmation")
		{
			var currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiRoomLastConfirmation;
			currentScene.BattleStartOperateFinish(true);
		}
		else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneTutorial")
		{
			var currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneTutorial;
			currentScene.SceneGoToBattle();
		}
		else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMenu")
		{
			var currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneMenu;
			currentScene.SceneGoToBattle();
		}
		else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneTitle")
		{
			StaticGameVarbs.IsTitleToBattle = true;
			var currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneTitle;
			currentScene.SceneChange(true, "SceneSingleBattle");
		}
	}
	
	/// <summary>応答：バトル中断</summary>
	void BattleLoseResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			// m_LastReqId is recorded only on the error path of this handler.
			m_LastReqId = reqId;
			ShowErrorMessage(Params, null);
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSingleBattle")
			{
				// In either battle scene, a pending give-up (fGiveUp == 1) is cancelled on the
				// battle screen. Otherwise the scene gets LoseResponsed(false).
				var currentGarbezaScreen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
				if(StaticGameVarbs.fGiveUp == 1){
					currentGarbezaScreen.GiveUpCancelAct();
				}else{
					var currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneSingleBattle;
					currentScene.LoseResponsed(false);
				}
			}
			else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiBattle")
			{
				var currentGarbezaScreen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
				if(StaticGameVarbs.fGiveUp == 1){
					currentGarbezaScreen.GiveUpCancelAct();
				}else{
					var currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
					currentScene.LoseResponsed(false);
				}
			}
			return;
		}
		// Both stored tokens are cleared only when the returned token equals the in-memory one, so
		// a response for a different battle leaves the current token in place.
		string responsedBattleToken = Params["battleToken"].Get<string>();
		if (StaticGameVarbs.InBattleToken == responsedBattleToken)
		{
			StaticGameVarbs.InBattleToken = string.Empty;
			PlayerPreference.BattleToken = string.Empty;
		}
		// ResultsInfo is replaced with a fresh ResultsData. Only LoseInfo is filled from the stage
		// and quest nodes.
		StaticGameVarbs.ResultsInfo = new ResultsData();
		StaticGameVarbs.ResultsInfo.LoseInfo = new StageQuestData();
		JsonNode stageInfo = Params["stage"];
		StaticGameVarbs.ResultsInfo.LoseInfo.Age = (AgeType)(int)stageInfo["age"].Get<long>();
		StaticGameVarbs.ResultsInfo.LoseInfo.StageId = (int)stageInfo["id"].Get<long>();
		JsonNode questInfo = Params["quest"];
		StaticGameVarbs.ResultsInfo.LoseInfo.fEvent = (questInfo["fEvent"].Get<long>() == 0) ? false : true;
		StaticGameVarbs.ResultsInfo.LoseInfo.QuestId = (int)questInfo["id"].Get<long>();
		StaticGameVarbs.ResultsInfo.LoseInfo.EventId = (int)questInfo["eventId"].Get<long>();
		StaticGameVarbs.ResultsInfo.LoseInfo.Difficulty = (QuestDifficulty)(int)questInfo["difficulty"].Get<long>();
		StaticGameVarbs.ResultsInfo.LoseInfo.PlayType = (PlayType)(int)questInfo["playType"].Get<long>();
		// PlayType and AfterPlayType are both read from the same quest playType.
		StaticGameVarbs.ResultsInfo.LoseInfo.AfterPlayType = (PlayType)(int)questInfo["playType"].Get<long>();
		//結果画面のボタンアクション切り分けに使用
		StaticGameVarbs.ResultsInfo.LoseInfo.IsAfterCoopHost = StaticGameVarbs.IsMultiPlayerHost;
		// Clearing BattleContinue happens before the scene is notified, so the lose or give-up
		// flow starts without any continue data.
		StaticGameVarbs.BattleContinue = null;
		// On success, a pending give-up goes to GiveUpResponseAct on the battle screen, and a
		// normal lose goes to the scene's LoseResponsed(true).
		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSingleBattle")
		{
			var currentGarbezaScreen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
			if(StaticGameVarbs.fGiveUp == 1){
				currentGarbezaScreen.GiveUpResponseAct();
			}else{
				var currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneSingleBattle;
				currentScene.LoseResponsed(true);
			}
		}
		else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiBattle")
		{
			var currentGarbezaScreen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
			if(StaticGameVarbs.fGiveUp == 1){
				currentGarbezaScreen.GiveUpResponseAct();
			}else{
				var currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
				currentScene.LoseResponsed(true);
			}
		}
	}
	#endregion
}
