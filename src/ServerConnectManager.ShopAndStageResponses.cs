/*
 * Handles server replies for the shop and purchases, stamina recovery with ruby, and the stage,
 * event, quest and quest-character lists, each as a handler that takes a request id and a parsed
 * JSON node. Every handler first checks the payload with IsErrorParams; on error it shows the
 * message and most then tell the current scene that the request failed. On success a handler
 * copies values into the shared StaticGameVarbs state or into the stage, quest, event and banner
 * masters. It then picks the next step by comparing the current scene object's name and casting
 * CurrentScene to the matching scene class. The shop handler and the quest-character handler both
 * rebuild ItemBundleNameList, so whichever runs later replaces the icon names the other gathered.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class ServerConnectManager : IToolboxSingleton
{
	#region Response

	/// <summary>
	/// Rebuilds the shop catalogue from the reply and moves the player into the shop screen. The
	/// next step depends on which scene sent the request.
	/// </summary>
	private void ShopUpdateResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params) == true)
		{
			ShowErrorMessage(Params);
			// Each failure hook passes false so the calling scene can undo its waiting state. A
			// scene not named here only gets the error message.
			if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome")
			{
				SceneHome SH = (SceneHome)Toolbox.Get<SceneManager>().CurrentScene;
				SH.ResponsedError();
			}
			if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneGacha")
			{
				SceneGacha SG = (SceneGacha)Toolbox.Get<SceneManager>().CurrentScene;
				SG.ResponsedShopSceneChange(false);
			}
			if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneShop")
			{
				SceneShop SS = (SceneShop)Toolbox.Get<SceneManager>().CurrentScene;
				SS.ResponsedBuySend(false);
			}
			return;
		}
		// Currency values arrive as JSON longs and are cast to int. In C#'s default unchecked
		// context, a value above int.MaxValue wraps instead of throwing.
		StaticGameVarbs.PlayerUserStatus.Ruby			= (int)Params["ruby"].Get<long>();
		StaticGameVarbs.PlayerUserStatus.FreeRuby		= (int)Params["freeRuby"].Get<long>();
		StaticGameVarbs.PlayerUserStatus.ChargedRuby	= (int)Params["chargeRuby"].Get<long>();
		StaticGameVarbs.PlayerUserStatus.Gold			= (int)Params["gold"].Get<long>();

		// The shop data is replaced, not merged, so items from an earlier reply that the server no
		// longer lists disappear.
		StaticGameVarbs.ShopData = new ShopData();
		StaticGameVarbs.ShopData.PickupList = new List<ShopPickupData>();
		StaticGameVarbs.ShopData.LineupList = new List<ShopLineupData>();

		// Used as a set of icon bundle names: the value is always 1, and a repeated icon just
		// overwrites the same key. For example, two lineup weapons that share an IconId leave a
		// single entry.
		StaticGameVarbs.ItemBundleNameList = new Dictionary<string, int>();

		// Each pickup is a named banner holding a set of items. Every entry in its "list" array
		// becomes one ShopLineupData in PickUpSet.
		for (int i = 0; i < Params["pickupList"].Count; i++)
		{
			JsonNode item = Params["pickupList"][i];

			ShopPickupData SPD = new ShopPickupData();

			SPD.PickUpName = item["pickUpName"].Get<string>();
			SPD.PickUpImgUrl = item["pickupBannerUrl"].Get<string>();
			SPD.PickUpSet = new List<ShopLineupData>();

			for (int j = 0; j < item["list"].Count; j++)
			{
				JsonNode PickUpItem = item["list"][j];

				ShopLineupData PickUpData = new ShopLineupData();

				PickUpData.Id = (int)item["id"].Get<long>();

				PickUpData.PriceRuby = (int)item["priceRuby"].Get<long>();
				PickUpData.PriceGold = (int)item["priceGold"].Get<long>();
				PickUpData.LeftTime = (int)item["leftTime"].Get<long>();
				// The type comes from the inner list entry and chooses which id field is read
				// next. A type other than Weapon or Costume keeps only the id, prices and time,
				// and adds no icon.
				PickUpData.Type = (ItemType)(int)PickUpItem["typeId"].Get<long>();

				// Weapons resolve both the weapon and the unit that comes with it from
				// WeaponMaster. The special attack is then rebuilt from the reply over the
				// master's data.
				switch (PickUpData.Type)
				{
					case ItemType.Weapon:
						PickUpData.WeaponId = (int)PickUpItem["weaponId"].Get<long>();
						PickUpData.Weapon = WeaponMaster.GetWeaponData(PickUpData.WeaponId.ToString());
						PickUpData.Unit = WeaponMaster.GetWeaponSetUnitData(PickUpData.WeaponId.ToString());
						PickUpData.Weapon.SpAtk = new SpAtkData();
						PickUpData.Weapon.SpAtk.Id = (int)PickUpItem["spAtk"]["Id"].Get<long>();
						PickUpData.Weapon.SpAtk.Type = (SpAtkData.SpAtkType)(int)PickUpItem["spAtk"]["type"].Get<long>();

						// TargetSizeList is created only when the reply lists at least one size.
						// With an empty array it keeps whatever the master data gave it.
						int cnt = PickUpItem["spAtk"]["targetSize"].Count;

						if (cnt > 0)
						{
							PickUpData.Weapon.SpAtk.TargetSizeList = new List<UnitData.SIZE>();
							for (int k = 0; k < cnt; k++)
							{
								PickUpData.Weapon.SpAtk.TargetSizeList.Add((UnitData.SIZE)(int)PickUpItem["spAtk"]["targetSize"][k].Get<long>());
							}
						}
						// Registers both the weapon icon and the paired unit icon, so both bundles
						// can be loaded for the shop screen.
						StaticGameVarbs.ItemBundleNameList[PickUpData.Weapon.IconId] = 1;
						StaticGameVarbs.ItemBundleNameList[PickUpData.Unit.IconId] = 1;
						break;
					case ItemType.Costume:
						PickUpData.CostumeId = (int)PickUpItem["costumeId"].Get<long>();
						PickUpData.Costume = CostumeMaster.GetCostumeData(PickUpData.CostumeId.ToString());
						StaticGameVarbs.ItemBundleNameList[PickUpData.Costume.IconId] = 1;
						break;
				}

				SPD.PickUpSet.Add(PickUpData);
			}

			StaticGameVarbs.ShopData.PickupList.Add(SPD);
		}
		// Single lineup items carry every field on the same node, including sale date and owner
		// count, which pickups do not read.
		for (int i = 0; i < Params["lineupList"].Count; i++)
		{
			JsonNode item = Params["lineupList"][i];

			ShopLineupData SLD = new ShopLineupData();

			SLD.Id = (int)item["id"].Get<long>();
			SLD.PriceRuby = (int)item["priceRuby"].Get<long>();
			SLD.PriceGold = (int)item["priceGold"].Get<long>();
			SLD.OnSaleDate = (int)item["onSaleDate"].Get<long>();
			SLD.LeftTime = (int)item["leftTime"].Get<long>();
			SLD.OwnPersonCount = (int)item["ownPersonCount"].Get<long>();

			SLD.Type = (ItemType)(int)item["typeId"].Get<long>();

			// Same type dispatch as the pickup loop, without the special-attack rebuild.
			switch (SLD.Type)
			{
				case ItemType.Weapon:
					SLD.WeaponId = (int)item["weaponId"].Get<long>();
					SLD.Weapon = WeaponMaster.GetWeaponData(SLD.WeaponId.ToString());
					SLD.Unit = WeaponMaster.GetWeaponSetUnitData(SLD.WeaponId.ToString());
					StaticGameVarbs.ItemBundleNameList[SLD.Weapon.IconId] = 1;
					StaticGameVarbs.ItemBundleNameList[SLD.Unit.IconId] = 1;
					break;
				case ItemType.Costume:
					SLD.CostumeId = (int)item["costumeId"].Get<long>();
					SLD.Costume = CostumeMaster.GetCostumeData(SLD.CostumeId.ToString());
					StaticGameVarbs.ItemBundleNameList[SLD.Costume.IconId] = 1;
					break;
			}

			StaticGameVarbs.ShopData.LineupList.Add(SLD);
		}

		// Only the first matching scene name is handled. Home and the ruby scene switch to the
		// shop, gacha and shop get a success callback, and any other scene goes through the fade.
		if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome")
		{
			SceneHome SH = (SceneHome)Toolbox.Get<SceneManager>().CurrentScene;
			SH.SceneChange("SceneShop");
		}
		else if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneGacha")
		{
			SceneGacha SG = (SceneGacha)Toolbox.Get<SceneManager>().CurrentScene;
			SG.ResponsedShopSceneChange(true);
		} 
		else if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneShop")
		{
			SceneShop SS = (SceneShop)Toolbox.Get<SceneManager>().CurrentScene;
			SS.ResponsedBuySend(true);
		} 
		else if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneRuby")
		{
			SceneRuby SR = (SceneRuby)Toolbox.Get<SceneManager>().CurrentScene;
			SR.SceneChange("SceneShop");
		}
		else
		{
			// Fallback for any other scene: runs the left-wave black mask fade and pushes
			// SceneShop from its completion callback, so the push happens only after the fade
			// step.
			ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0.0f, 0.3f, 0.0f, 0.3f, true, () => Toolbox.Get<SceneManager>().PushScene("SceneShop"), true);
		}
	}

	/// <summary>
	/// Applies a purchase: updates currencies, records what was bought in ShopBuyFinishInfo and
	/// counts the new items into CarryItemNow. On success it does not call back into a scene.
	/// </summary>
	private void ShopBuySendResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params) == true)
		{
			ShowErrorMessage(Params);
			if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneShop")
			{
				SceneShop SS = (SceneShop)Toolbox.Get<SceneManager>().CurrentScene as SceneShop;
				SS.ResponsedBuySend(false);
			}
			return;
		}
		StaticGameVarbs.PlayerUserStatus.Ruby			= (int)Params["ruby"].Get<long>();
		StaticGameVarbs.PlayerUserStatus.FreeRuby		= (int)Params["freeRuby"].Get<long>();
		StaticGameVarbs.PlayerUserStatus.ChargedRuby	= (int)Params["chargeRuby"].Get<long>();
		StaticGameVarbs.PlayerUserStatus.Gold			= (int)Params["gold"].Get<long>();

		// A fresh info object for each purchase. If the reply omits "buyPickup" or "buySingle",
		// that field stays as the new ShopBuyInfo leaves it.
		StaticGameVarbs.ShopBuyFinishInfo = new ShopBuyInfo();

		// A missing key or a JSON null both give null here, so each kind of purchase is parsed
		// only when present. A reply can fill both parts.
		if(Params["buyPickup"].Get<object>() != null)
		{
			JsonNode item = Params["buyPickup"];

			ShopPickupData SPD = new ShopPickupData();

			SPD.PickUpName = item["pickUpName"].Get<string>();
			SPD.PickUpImgUrl = item["pickupBannerUrl"].Get<string>();
			SPD.PickUpSet = new List<ShopLineupData>();

			// Each entry of a bought pickup set is counted separately. For example, a set of three
			// weapons raises CarryItemNow by 3.
			for (int i = 0; i < item["list"].Count; i++)
			{
				JsonNode PickUpItem = item["list"][i];

				ShopLineupData PickUpData = new ShopLineupData();

				PickUpData.Id = (int)item["id"].Get<long>();
				PickUpData.PriceRuby = (int)item["priceRuby"].Get<long>();
				PickUpData.PriceGold = (int)item["priceGold"].Get<long>();
				PickUpData.LeftTime = (int)item["leftTime"].Get<long>();

				PickUpData.Type = (ItemType)(int)PickUpItem["typeId"].Get<long>();

				switch (PickUpData.Type)
				{
					case ItemType.Weapon:
						PickUpData.WeaponId = (int)PickUpItem["weaponId"].Get<long>();
						PickUpData.Weapon = WeaponMaster.GetWeaponData(PickUpData.WeaponId.ToString());
						PickUpData.Unit = WeaponMaster.GetWeaponSetUnitData(PickUpData.WeaponId.ToString());
						PickUpData.Weapon.SpAtk = new SpAtkData();
						PickUpData.Weapon.SpAtk.Id = (int)PickUpItem["spAtk"]["Id"].Get<long>();
						PickUpData.Weapon.SpAtk.Type = (SpAtkData.SpAtkType)(int)PickUpItem["spAtk"]["type"].Get<long>();

						int cnt = PickUpItem["spAtk"]["targetSize"].Count;

						if (cnt > 0)
						{
							PickUpData.Weapon.SpAtk.TargetSizeList = new List<UnitData.SIZE>();
							for (int j = 0; j < cnt; j++)
							{
								PickUpData.Weapon.SpAtk.TargetSizeList.Add((UnitData.SIZE)(int)PickUpItem["spAtk"]["targetSize"][j].Get<long>());
							}
						}
						// Only weapons and costumes raise the carried-item count. Other item types
						// are recorded but not counted.
						StaticGameVarbs.PlayerUserStatus.CarryItemNow = StaticGameVarbs.PlayerUserStatus.CarryItemNow + 1;
						break;
					case ItemType.Costume:
						PickUpData.CostumeId = (int)PickUpItem["costumeId"].Get<long>();
						PickUpData.Costume = CostumeMaster.GetCostumeData(PickUpData.CostumeId.ToString());
						StaticGameVarbs.PlayerUserStatus.CarryItemNow = StaticGameVarbs.PlayerUserStatus.CarryItemNow + 1;
						break;
				}

				SPD.PickUpSet.Add(PickUpData);
			}
			StaticGameVarbs.ShopBuyFinishInfo.PickupProductData = SPD;
		}
		// A single purchase is parsed like a lineup entry and adds at most one to CarryItemNow.
		if(Params["buySingle"].Get<object>() != null)
		{
			JsonNode item = Params["buySingle"];

			ShopLineupData SLD = new ShopLineupData();

			SLD.Id = (int)item["id"].Get<long>();
			SLD.PriceRuby = (int)item["priceRuby"].Get<long>();
			SLD.PriceGold = (int)item["priceGold"].Get<long>();
			SLD.OnSaleDate = (int)item["onSaleDate"].Get<long>();
			SLD.LeftTime = (int)item["leftTime"].Get<long>();
			SLD.OwnPersonCount = (int)item["ownPersonCount"].Get<long>();
			SLD.Type = (ItemType)(int)item["typeId"].Get<long>();

			switch (SLD.Type)
			{
				case ItemType.Weapon:
					SLD.WeaponId = (int)item["weaponId"].Get<long>();
					SLD.Weapon = WeaponMaster.GetWeaponData(SLD.WeaponId.ToString());
					SLD.Unit = WeaponMaster.GetWeaponSetUnitData(SLD.WeaponId.ToString());
					StaticGameVarbs.PlayerUserStatus.CarryItemNow = StaticGameVarbs.PlayerUserStatus.CarryItemNow + 1;
					break;
				case ItemType.Costume:
					SLD.CostumeId = (int)item["costumeId"].Get<long>();
					SLD.Costume = CostumeMaster.GetCostumeData(SLD.CostumeId.ToString());
					StaticGameVarbs.PlayerUserStatus.CarryItemNow = StaticGameVarbs.PlayerUserStatus.CarryItemNow + 1;
					break;
			}
			StaticGameVarbs.ShopBuyFinishInfo.SingleProductData = SLD;
		}
	}

	/// <summary>
	/// Applies stamina recovered with ruby. If PlayerUserStatus is null, the reply is ignored and
	/// normalResponseCallback is not run.
	/// </summary>
	private void StaminaRubyResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params) == true)
		{
			// The error goes through errorResponseCallback instead of a scene lookup, so the
			// caller decides how to recover.
			ShowErrorMessage(Params, errorResponseCallback);
			return;
		}
		else if (StaticGameVarbs.PlayerUserStatus != null)
		{
			// Sets RecoverStaminaSec to -1 before the new stamina values are stored. Only ruby is
			// updated, not free or charged ruby.
			StaticGameVarbs.PlayerUserStatus.RecoverStaminaSec	= -1;
			StaticGameVarbs.PlayerUserStatus.NowStamina			= (int)Params["stamina"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.MaxStamina			= (int)Params["staminaMax"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.Ruby				= (int)Params["ruby"].Get<long>();

			// Pushes the new values into the stamina display when one is registered.
			if (StaticGameVarbs.MyStamina != null)
			{
				StaticGameVarbs.MyStamina.UpdateStamina(StaticGameVarbs.PlayerUserStatus);
			}

			// Runs only after every status field is written, so the callback sees the updated
			// stamina.
			if (normalResponseCallback != null){ normalResponseCallback(); }
		}
	}

	/// <summary>
	/// Loads or refreshes the stage list, reads campaign, event and tip data, then sends the
	/// current scene on to stage selection.
	/// </summary>
	private void StageListResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);
			// Battle scenes get SceneChange(Lose, false) and the other scenes their response hook
			// with false. Only the first matching name is handled.
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSingleBattle")
			{
				SceneSingleBattle SSB = (SceneSingleBattle)Toolbox.Get<SceneManager>().CurrentScene;
				SSB.SceneChange(BattleJudge.Lose, false);
			}
			else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiBattle")
			{
				SceneMultiBattle SMB = (SceneMultiBattle)Toolbox.Get<SceneManager>().CurrentScene;
				SMB.SceneChange(BattleJudge.Lose, false);
			}
			else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneResult")
			{
				SceneResult SR = (SceneResult)Toolbox.Get<SceneManager>().CurrentScene;
				SR.ResultEndResponsed(false);
			}
			else if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneGachaResult")
			{
				SceneGachaResult SG = (SceneGachaResult)Toolbox.Get<SceneManager>().CurrentScene;
				SG.ResponseStageListWithUD(false);
			}
			else if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneChanceTime")
			{
				SceneChanceTime CT = (SceneChanceTime)Toolbox.Get<SceneManager>().CurrentScene;
				CT.ResponseStageListWithUD(false);
			}
			else if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMission")
			{
				SceneMission CT = (SceneMission)Toolbox.Get<SceneManager>().CurrentScene;
				CT.ResponsedChallengeToMission(false);
			}
			return;
		}

		// The reply's version decides whether the cached stage data is rewritten.
		long resVersion = Params["version"].Get<long>();

		if (StageMaster.IsCacheActive())
		{
			long serverVersion = StageMaster.IsVersion();

			// The cache is rewritten only for a strictly newer version. With a cached version 5, a
			// reply of 6 saves and rebuilds, while a reply of 5 keeps the cache.
			if (resVersion > serverVersion)
			{
				JsonDbFiler.Save(Params.Get<Dictionary<string, object>>(), JsonDBID.StageData);
				StageMaster.CreateAllList();
			}
		}
		else
		{
			// With no active cache, the lists are built straight from this reply and its version.
			StageMaster.InitializeList(resVersion, Params.Get<Dictionary<string, object>>());
		}

		// Turns a zero StageAfterOrder into 1. Any other value is left as it is.
		if(StaticGameVarbs.StageAfterOrder == 0)
		{
			StaticGameVarbs.StageAfterOrder = 1;
		}

		// The normal campaign is replaced only when present. Without "cpNormal",
		// StageMaster.CpData keeps its earlier value.
		if(Params["cpNormal"].Get<object>() != null)
		{
			JsonNode item = Params["cpNormal"];

			QuestCampaignData qcd = new QuestCampaignData();

			qcd.Type = (CampaignType)(int)item["cpType"].Get<long>();
			qcd.Title = item["cpTitle"].Get<string>();
			qcd.LeftSecCount = (int)item["cpLimit"].Get<long>();

			// The age and difficulty lists are created only when non-empty, so an empty array
			// leaves them as QuestCampaignData sets them.
			int cnt = item["cpAgeType"].Count;

			if (cnt > 0)
			{
				qcd.AgeList = new List<AgeType>();
				for (int i = 0 ; i < cnt ; i++)
				{
					qcd.AgeList.Add((AgeType)(int)item["cpAgeType"][i].Get<long>());
				}
			}

			int cnt2 = item["cpDifficultyType"].Count;

			if (cnt2 > 0)
			{
				qcd.DifficultyList = new List<QuestDifficulty>();
				for (int i = 0 ; i < cnt2 ; i++)
				{
					qcd.DifficultyList.Add((QuestDifficulty)(int)item["cpDifficultyType"][i].Get<long>());
				}
			}

			StageMaster.CpData = qcd;
		}

		// Any nonzero value turns the event campaign flag on, and zero turns it off. A missing key
		// leaves the flag unchanged.
		if (Params["cpEvent"].Get<object>() != null)
		{
			EventInfo.IsEventCp = !(Params["cpEvent"].Get<long>() == 0);
		}

		// BannerInfo.Parse receives the whole reply plus the key, and reads the tips from there.
		if (Params["difficultyTips"].Get<object>() != null)
		{
			BannerInfo.Parse(Params, "difficultyTips");
		}

		// During a quest link, the data is stored but no scene change happens here.
		if(LinkCommander.IsQuestLink)
		{
			return;
		}

		// Only the first matching scene is handled. Battle scenes use SceneChange(Lose, true), and
		// the others either switch to SceneSelectStage or get their success hook.
		if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome")
		{
			SceneHome SH = (SceneHome)Toolbox.Get<SceneManager>().CurrentScene;
			SH.SceneChange("SceneSelectStage");
		}
		else if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSingleBattle")
		{
			SceneSingleBattle SSB = (SceneSingleBattle)Toolbox.Get<SceneManager>().CurrentScene;
			SSB.SceneChange(BattleJudge.Lose, true);
		}
		else if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiBattle")
		{
			SceneMultiBattle SMB = (SceneMultiBattle)Toolbox.Get<SceneManager>().CurrentScene;
			SMB.SceneChange(BattleJudge.Lose, true);
		}
		else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneResult")
		{
			SceneResult SR = (SceneResult)Toolbox.Get<SceneManager>().CurrentScene;
			SR.ResultEndResponsed(true);
		}
		else if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneGachaResult")
		{
			SceneGachaResult SG = (SceneGachaResult)Toolbox.Get<SceneManager>().CurrentScene;
			SG.ResponseStageListWithUD(true);
		}
		else if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneChanceTime")
		{
			SceneChanceTime CT = (SceneChanceTime)Toolbox.Get<SceneManager>().CurrentScene;
			CT.ResponseStageListWithUD(true);
		}
		else if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiRoomLastConfirmation")
		{
			SceneMultiRoomLastConfirmation SMRLC = (SceneMultiRoomLastConfirmation)Toolbox.Get<SceneManager>().CurrentScene;
			SMRLC.SceneChange("SceneSelectStage");
		}
		else if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMission")
		{
			// The mission scene is told it succeeded first. The fade then uses a different third
			// argument than the fallback, and replaces the scene with SetScene instead of pushing
			// it.
			SceneMission SM = (SceneMission)Toolbox.Get<SceneManager>().CurrentScene;
			SM.ResponsedChallengeToMission(true);
			ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0.0f, 0.3f, 1.5f, 0.3f, true, () => Toolbox.Get<SceneManager>().SetScene("SceneSelectStage"), true);
		}
		else
		{
			// Fallback for unlisted scenes: fade, then push SceneSelectStage on top.
			ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0.0f, 0.3f, 0.0f, 0.3f, true, () => Toolbox.Get<SceneManager>().PushScene("SceneSelectStage"), true);
		}
	}

	/// <summary>
	/// Rebuilds event info and refreshes the event banners when the stage-select screen is showing.
	/// An error only shows the message.
	/// </summary>
	private void EventListResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) 
		{
			ShowErrorMessage(Params);
			return;
		}
		
		EventInfo.CreateEventInfo(Params);

		// Screens are looked up through GarbezaScreenManager, not SceneManager, so this checks the
		// screen shown inside the current scene.
		if (Toolbox.Get<GarbezaScreenManager>().CurrentScreenName == "ScreenSelectStage")
		{
			ScreenSelectStage ss = (ScreenSelectStage)Toolbox.Get<GarbezaScreenManager>().CurrentScreen;
			ss.UpdateEventBannerLoad();
		}
	}

	/// <summary>
	/// Loads one stage's quest list, keeps the selection in step and refreshes the stage-select
	/// screen or passes control to the quest link.
	/// </summary>
	private void QuestListResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);
			if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMission")
			{
				SceneMission SM = (SceneMission)Toolbox.Get<SceneManager>().CurrentScene;
				SM.ResponsedChallengeToMission(false);
			}
			return;
		}

		long resVersion = Params["version"].Get<long>();
		AgeType resAgeType = (AgeType)(int)Params["age"].Get<long>();
		int resStageId = (int)Params["stageId"].Get<long>();

		// When unlockOrder is 0 and no quest link is active, the reply's age and stage become the
		// selected stage.
		if(Params["unlockOrder"].Get<long>() == 0)
		{
			if(LinkCommander.IsQuestLink == false)
			{
				StaticGameVarbs.SelectStageData.Age = resAgeType;
				StaticGameVarbs.SelectStageData.StageId = resStageId;
			}
		}

		if (QuestListMaster.IsCacheActive())
		{
			long serverVersion = QuestListMaster.IsVersion(resStageId);

			// QuestListAfterOrder is read by stage id, so an entry for resStageId must already
			// exist. A zero entry forces a rewrite even when the version matches, for example
			// version 3 cached and version 3 received.
			if (resVersion > serverVersion || StaticGameVarbs.QuestListAfterOrder[resStageId] == 0)
			{
				QuestListMaster.FileSave(Params.Get<Dictionary<string, object>>(), JsonDBID.QuestData, resStageId);
				QuestListMaster.CreateAllList(resStageId);
			}
		}
		else
		{
			QuestListMaster.InitializeList(resVersion, resStageId, Params.Get<Dictionary<string, object>>());
		}

		// Marking the stage as loaded means a later reply with the same version for this stage
		// keeps the cache.
		StaticGameVarbs.QuestListAfterOrder[resStageId] = 1;

		// A quest link takes over navigation with the parsed age and stage. Otherwise only the
		// stage-select screen is refreshed.
		if(LinkCommander.IsQuestLink)
		{
			LinkCommander.QuestListResponsedLinkAction(resAgeType, resStageId);
		}
		else
		{
			if (Toolbox.Get<GarbezaScreenManager>().CurrentScreenName == "ScreenSelectStage")
			{
				ScreenSelectStage ss = (ScreenSelectStage)Toolbox.Get<GarbezaScreenManager>().CurrentScreen;
				ss.ShowUpdateQuestListWithFocus();
			}
		}
	}

	/// <summary>
	/// Builds the list of characters that can join a quest, gathers the asset bundles each one
	/// needs, then moves to character selection.
	/// </summary>
	private void QuestCharaListResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);
			return;
		}

		// A missing nice count keeps the old value and only logs an error.
		if(Params["nice"].Get<object>() != null)
		{
			StaticGameVarbs.PlayerUserStatus.Nice = (int)Params["nice"].Get<long>();
		}
		else
		{
			Console.LogError("SeverResponse: My Nice Count is Null.", true);
		}

		if (Params["battleCameraTips"].Get<object>() != null)
		{
			BannerInfo.Parse(Params, "battleCameraTips");
		}

		if (Params["coopBattleTips"].Get<object>() != null)
		{
			BannerInfo.Parse(Params, "coopBattleTips");
		}

		// The character list is replaced, not merged, so it holds exactly this reply's characters
		// in reply order.
		StaticGameVarbs.CharacterList = new List<CharaStatusData>();

		// cnt is read once and used by both loops below. The second loop depends on the first
		// having added one entry per character at the same index.
		int cnt = Params["characters"].Count;
		JsonNode characters = Params["characters"];

		#region parse and Create Response CharacterData

		for (int i = 0; i < cnt; i++)
		{
			JsonNode chara = characters[i]["chara"];
			JsonNode weapon = characters[i]["weapon"];
			JsonNode unit = characters[i]["unit"];
			JsonNode costume = characters[i]["costume"];
			JsonNode skill = characters[i]["skill"];
			
			CharaStatusData CSD = new CharaStatusData();
			
			#region CharacterData
			CSD.Chara = new CharacterData();
			
			CSD.Chara.SetCharacterFormat(chara);
			
			#endregion CharacterData
			
			#region WeaponData
			CSD.Weapon = new WeaponData();
			
			CSD.Weapon.SetWeaponFormat(weapon);
			#endregion
			
			#region UnitData
			CSD.Unit = new UnitData();
			
			CSD.Unit.SetUnitFormat(unit);
			#endregion
			
			#region CostumeData
			CSD.Costume = new CostumeData();
			
			CSD.Costume.SetCostumeFormat(costume);
			#endregion
			
			#region skill
			// Skill id 0 means no skill: the empty SkillData stays. Any other id copies the
			// master's skill data into a new SkillData.
			int skillId = (int)skill["id"].Get<long>();

			CSD.Skill = new SkillData();

			if(skillId != 0)
			{
				CSD.Skill = new SkillData(SkillMaster.GetSkillData(skillId));
			}

			// Unlock ids are set after the copy, so they always come from the reply and never from
			// the master.
			CSD.Skill.UnlockIds = new List<int>();
			for(int j = 0, cntSkill = skill["unlockSkillIds"].Count; j < cntSkill; j++)
			{
				CSD.Skill.UnlockIds.Add((int)skill["unlockSkillIds"][j].Get<long>());
			}
			#endregion
			
			StaticGameVarbs.CharacterList.Add(CSD);
		}
		#endregion

		#region LoadQuest add loadBundleName

		// Both bundle collections are rebuilt from scratch, so earlier shop icons are dropped
		// here.
		StaticGameVarbs.AsyncCharaDetailsBundleNames = new List<Dictionary<string, int>>();
		StaticGameVarbs.ItemBundleNameList = new Dictionary<string, int>();

		// Each character gets its own bundle dictionary, merged from model bundles (character,
		// costume and weapon with idle and attack animations) and player-side unit bundles.
		for(int i = 0; i < cnt; i++)
		{
			Dictionary<string, int> details = new Dictionary<string, int>();

			string chara = StaticGameVarbs.CharacterList[i].Chara.ModelId;
			string costume = StaticGameVarbs.CharacterList[i].Costume.ModelId;
			string weapon = StaticGameVarbs.CharacterList[i].Weapon.ModelId;
			string unit = StaticGameVarbs.CharacterList[i].Unit.ModelId;
			string charaIconName = StaticGameVarbs.CharacterList[i].Chara.IconName;
			string unitIconName = StaticGameVarbs.CharacterList[i].Unit.IconId;
			string weaponIconName = StaticGameVarbs.CharacterList[i].Weapon.IconId;
			string costumeIconName = StaticGameVarbs.CharacterList[i].Costume.IconId;

			Dictionary<string, int> bundleNames = Toolbox.Get<ModelCreator>().GetCharacterBundleNames(chara, costume, weapon, LoadAnimType.IdleAndAttack, string.Empty, IdleAnimType.None);

			StaticGameVarbs.MergedBundleNameList(ref details, bundleNames);

			bundleNames = Toolbox.Get<ModelCreator>().GetUnitBundleNames(BattleSide.Player, unit, true, false);

			StaticGameVarbs.MergedBundleNameList(ref details, bundleNames);

			// Adds the shared "shadow" bundle to every character's set.
			details["shadow"] = 1;

			StaticGameVarbs.AsyncCharaDetailsBundleNames.Add(details);

			// Icon bundles go into the shared set, so characters with the same icons add only one
			// key each.
			StaticGameVarbs.ItemBundleNameList[weaponIconName] = 1;
			StaticGameVarbs.ItemBundleNameList[unitIconName] = 1;
			StaticGameVarbs.ItemBundleNameList[costumeIconName] = 1;
		}
		#endregion

		// From stage select, the scene changes with no target name. From home, the target depends
		// on the play type.
		if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSelectStage")
		{
			SceneSelectStage SSS = (SceneSelectStage)Toolbox.Get<SceneManager>().CurrentScene;
			SSS.SceneChange();
		}
		else if(Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome")
		{
			SceneHome SH = (SceneHome)Toolbox.Get<SceneManager>().CurrentScene;
			// Only multiplayer co-op and PvP pick a scene. Any other play type stays on SceneHome
			// after the data is loaded.
			switch(StaticGameVarbs.NowPlayType)
			{
				case PlayType.MultiCoop:
					SH.SceneChange("SceneMultiSelectCharacter");
					break;
				case PlayType.MultiPvp:
					SH.SceneChange("ScenePvPSelectCharacter");
					break;
			}
		}
	}
	#endregion Response
}
