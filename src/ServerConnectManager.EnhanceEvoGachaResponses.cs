/*
 * Applies the server's responses for item enhancement, evolution, material conversion, item sale,
 * the item library and gacha to client state. Each handler first runs IsErrorParams; on error it
 * shows the message, tells the matching scene that the request failed, and returns. On success it
 * copies values from the JsonNode into StaticGameVarbs or a master cache, and only then calls the
 * current scene back with true, so the scene reads the new values. The scene is found by comparing
 * CurrentSceneObject.name with a fixed string. The growth-formula and evo-material handlers keep a
 * stored JsonDbFiler entry in step with the server version. The library and gacha handlers look up
 * weapons, costumes and materials in masters that must already be loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;
using UnityEngine;

public partial class ServerConnectManager : IToolboxSingleton
{
	/// <summary>
	/// Replaces the stored growth-formula table only when the server version is strictly newer than
	/// the reference version. If the in-memory cache is active, its version is the reference;
	/// otherwise the stored file's version is. Example: reference 3 and server 4 clears the cache
	/// and saves; a server version of 3 or lower changes nothing.
	/// </summary>
	private void EnhancementGrowthFormulaTableResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);
			return;
		}

		// The version must be numeric. It is compared with a strict greater-than, so a server
		// version equal to the cached one keeps the existing data.
		long version = Params["version"].Get<long>();

		if (EnhancementMaster.IsGrowthFormulaTableCacheActive())
		{
			long cashVersion = EnhancementMaster.GrowthFormulaTableVersion;
			NetworkConsole.LogWarning("EnhancementMaster : GrowthFormulaTable is CacheActive Version Check. = " + cashVersion, true);
			if (version > cashVersion)
			{
				EnhancementMaster.GrowthFormulaTableCacheClear();
				// The whole response dictionary is saved, including its "version" key, which the
				// file branch below reads back on a later call.
				JsonDbFiler.Save(Params.Get<Dictionary<string, object>>(), JsonDBID.EnhancementGrowthFormulaData);
			}
		}
		else
		{
			// With no active cache, the stored file is the only record of which version the client
			// already holds.
			Dictionary<string, object> result = JsonDbFiler.Load(JsonDBID.EnhancementGrowthFormulaData);

			if (result == null)
			{
				// If nothing is stored yet, the response is saved as is. No cache clear is needed
				// because no cache is active in this branch.
				JsonDbFiler.Save(Params.Get<Dictionary<string, object>>(), JsonDBID.EnhancementGrowthFormulaData);
				return;
			}

			// The stored "version" must come back as a boxed long. Otherwise this unboxing cast
			// throws.
			long cashVersion = (long)result["version"];
			if (version > cashVersion)
			{
				EnhancementMaster.GrowthFormulaTableCacheClear();
				JsonDbFiler.Save(Params.Get<Dictionary<string, object>>(), JsonDBID.EnhancementGrowthFormulaData);
			}
		}
	}

	/// <summary>
	/// Stores the enhancement result in StaticGameVarbs.EnhancedItem and the player's gold, then
	/// reports the outcome to SceneReinforce.
	/// </summary>
	private void EnhancementSendResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);

			// The failure is reported only while the reinforce scene is showing. In any other
			// scene the error message is the only feedback.
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneReinforce")
			{
				SceneReinforce script = Toolbox.Get<SceneManager>().CurrentScene as SceneReinforce;
				script.ResponsedReinforce(false);
			}
			return;
		}

		// 成功補正
		StaticGameVarbs.EnhancedItem.SuccessLv = (int)Params["successLv"].Get<long>();
		float successValue;
		// successValue arrives as a string. If parsing fails, SuccessValue keeps whatever value it
		// held before.
		if (float.TryParse(Params["successValue"].Get<string>(), out successValue))
		{
			StaticGameVarbs.EnhancedItem.SuccessValue = successValue;
		}

		// 獲得総経験値
		StaticGameVarbs.EnhancedItem.ResultReinforceExp = (int)Params["totalExp"].Get<long>();

		// 所持金
		StaticGameVarbs.PlayerUserStatus.Gold = (int)Params["gold"].Get<long>();

		// 強化された武器 アイテムデータ
		int itemType = (int)ItemType.Weapon;
		// The response keys each item block by the decimal text of the ItemType value, not by its
		// name.
		string type = itemType.ToString();
		// A missing or null block means that item type was not enhanced. EnhancedItem.Weapon then
		// keeps its previous value.
		if (Params[type].Get<object>() != null)
		{
			// Starts from the currently selected weapon, so any field the response does not carry
			// keeps the selected item's value. Only the fields below are overwritten.
			WeaponData weaponItem = new WeaponData(StaticGameVarbs.SelectItem.Weapon);
			weaponItem.Level = (int)Params[type]["lv"].Get<long>();
			weaponItem.NowExp = (int)Params[type]["nowExp"].Get<long>();
			weaponItem.TargetExp = (int)Params[type]["targetExp"].Get<long>();
			weaponItem.Luck = (int)Params[type]["luck"].Get<long>();
			weaponItem.NowAttack = (int)Params[type]["atk"].Get<long>();
			// The bonus is stored exactly as the server sends it, as a string.
			weaponItem.AtkEnhanceBonus = Params[type]["atkEnhanceBonus"].Get<string>();
			StaticGameVarbs.EnhancedItem.Weapon = weaponItem;
		}

		// 強化された防具 アイテムデータ
		itemType = (int)ItemType.Costume;
		type = itemType.ToString();
		if (Params[type].Get<object>() != null)
		{
			// Same pattern as the weapon block: it starts from the selected costume and overwrites
			// level, experience, luck, defense, HP and both bonus strings.
			CostumeData costumeItem = new CostumeData(StaticGameVarbs.SelectItem.Costume);
			costumeItem.Level = (int)Params[type]["lv"].Get<long>();
			costumeItem.NowExp = (int)Params[type]["nowExp"].Get<long>();
			costumeItem.TargetExp = (int)Params[type]["targetExp"].Get<long>();
			costumeItem.Luck = (int)Params[type]["luck"].Get<long>();
			costumeItem.NowDefense = (int)Params[type]["def"].Get<long>();
			costumeItem.NowHp = (int)Params[type]["hp"].Get<long>();
			costumeItem.DefEnhanceBonus = Params[type]["defEnhanceBonus"].Get<string>();
			costumeItem.HpEnhanceBonus = Params[type]["hpEnhanceBonus"].Get<string>();
			StaticGameVarbs.EnhancedItem.Costume = costumeItem;
		}

		// Runs only after every field above is written, so ResponsedReinforce(true) sees the
		// finished result.
		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneReinforce")
		{
			SceneReinforce script = Toolbox.Get<SceneManager>().CurrentScene as SceneReinforce;
			script.ResponsedReinforce(true);
		}
	}

	/// <summary>
	/// Uses the same version rule as the growth-formula table. In addition, whenever the stored
	/// file is the reference, CreateAllEvoMaterials runs after any save. When the in-memory cache
	/// is active, it does not run here.
	/// </summary>
	private void EvoMaterialsResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);
			return;
		}

		// 進化素材マスタのバージョン取得
		long version = Params["version"].Get<long>();

		if (EvoMaterialsMaster.IsCacheActive())
		{
			long cashVersion = EvoMaterialsMaster.Version;
			NetworkConsole.LogWarning("EvoMaterialsMaster is CacheActive Version Check. = " + cashVersion, true);
			if (version > cashVersion)
			{
				EvoMaterialsMaster.CacheClear();
				JsonDbFiler.Save(Params.Get<Dictionary<string, object>>(), JsonDBID.EvoMaterialsMasterData);
			}
		}
		else
		{
			Dictionary<string, object> result = JsonDbFiler.Load(JsonDBID.EvoMaterialsMasterData);

			if (result == null)
			{
				JsonDbFiler.Save(Params.Get<Dictionary<string, object>>(), JsonDBID.EvoMaterialsMasterData);
				// Called after the save, so it runs once the stored entry exists for the first
				// time.
				EvoMaterialsMaster.CreateAllEvoMaterials();
				return;
			}

			long cashVersion = (long)result["version"];
			if (version > cashVersion)
			{
				EvoMaterialsMaster.CacheClear();
				JsonDbFiler.Save(Params.Get<Dictionary<string, object>>(), JsonDBID.EvoMaterialsMasterData);
			}
			// Reached whether or not the stored data was replaced, so the material list is built
			// on every call that takes this branch.
			EvoMaterialsMaster.CreateAllEvoMaterials();
		}
	}

	/// <summary>
	/// Rebuilds the set of evolution materials the player carries and the rarity limit for
	/// evolution. Only ReqID.EvoMaterialItems notifies SceneEquipment; other request IDs that use
	/// this handler update state without a callback.
	/// </summary>
	private void EvoCarryMaterialsResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);

			if (reqId == ReqID.EvoMaterialItems)
			{
				if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneEquipment")
				{
					SceneEquipment script = Toolbox.Get<SceneManager>().CurrentScene as SceneEquipment;
					script.ResponsedSceneChange(false);
				}
			}
			return;
		}

		EvoMaterialsMaster.EvoLimitRarity = (int)Params["evoLimit"].Get<long>();
		// The dictionary is replaced, not merged, so any material missing from this response no
		// longer counts as carried.
		StaticGameVarbs.CarryEvoMaterialItems = new Dictionary<int, EvoMaterialData>();

		IDictionary dicMaterials = Params["materials"].Get<IDictionary>();
		foreach (string key in dicMaterials.Keys)
		{
			// Looks each material up in EvoMaterialsMaster by its string key, so the master must
			// be loaded first. Only CarryNum is set from the response.
			EvoMaterialData evoMaterial = EvoMaterialsMaster.GetEvoMaterialData(key);
			evoMaterial.CarryNum = (int)Params["materials"][key].Get<long>();

			// Keys must be integer strings. For example, key "1203" is stored under 1203, and a
			// non-numeric key makes int.Parse throw.
			StaticGameVarbs.CarryEvoMaterialItems[int.Parse(key)] = evoMaterial;
		}

		if (reqId == ReqID.EvoMaterialItems)
		{
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneEquipment")
			{
				SceneEquipment script = Toolbox.Get<SceneManager>().CurrentScene as SceneEquipment;
				script.ResponsedSceneChange(true);
			}
		}
	}

	/// <summary>
	/// Only records whether the evolved item was obtained for the first time, then reports to
	/// SceneEvolution.
	/// </summary>
	private void EvoSendResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);

			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneEvolution")
			{
				SceneEvolution script = Toolbox.Get<SceneManager>().CurrentScene as SceneEvolution;
				script.ResponsedEvolution(false);
			}
			return;
		}

		// アイテム 初取得
		StaticGameVarbs.EvolutionItem.NewGet = (int)Params["newFlag"].Get<long>();

		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneEvolution")
		{
			SceneEvolution script = Toolbox.Get<SceneManager>().CurrentScene as SceneEvolution;
			script.ResponsedEvolution(true);
		}
	}

	/// <summary>
	/// Rebuilds the carried-material dictionary in the same way as EvoCarryMaterialsResponse but
	/// does not read "evoLimit", so EvoLimitRarity keeps its value.
	/// </summary>
	private void EvoMatConversionResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);

			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneEvolutionItem")
			{
				SceneEvolutionItem script = Toolbox.Get<SceneManager>().CurrentScene as SceneEvolutionItem;
				script.ResponsedEvolutionItem(false);
			}
			return;
		}

		// Replaced wholesale, so materials used up by the conversion drop out when the server no
		// longer lists them.
		StaticGameVarbs.CarryEvoMaterialItems = new Dictionary<int, EvoMaterialData>();

		IDictionary dicMaterials = Params["materials"].Get<IDictionary>();
		foreach (string key in dicMaterials.Keys)
		{
			EvoMaterialData evoMaterial = EvoMaterialsMaster.GetEvoMaterialData(key);
			evoMaterial.CarryNum = (int)Params["materials"][key].Get<long>();

			StaticGameVarbs.CarryEvoMaterialItems[int.Parse(key)] = evoMaterial;
		}

		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneEvolutionItem")
		{
			SceneEvolutionItem script = Toolbox.Get<SceneManager>().CurrentScene as SceneEvolutionItem;
			script.ResponsedEvolutionItem(true);
		}
	}

	/// <summary>
	/// A successful sale only updates gold from the server's total. The item list itself is left to
	/// SceneItemList.
	/// </summary>
	private void ItemSaleSendResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);

			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneItemList")
			{
				SceneItemList script = Toolbox.Get<SceneManager>().CurrentScene as SceneItemList;
				script.ResponsedSale(false);
			}
			return;
		}

		// 所持金
		StaticGameVarbs.PlayerUserStatus.Gold = (int)Params["gold"].Get<long>();

		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneItemList")
		{
			SceneItemList script = Toolbox.Get<SceneManager>().CurrentScene as SceneItemList;
			script.ResponsedSale(true);
		}
	}

	/// <summary>
	/// Rebuilds the library (the register of known items) from "libList", then rebuilds the icon
	/// bundle name list from the entries that are not NotFound.
	/// </summary>
	private void LibraryUpdateResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);

			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneEquipment")
			{
				SceneEquipment script = Toolbox.Get<SceneManager>().CurrentScene as SceneEquipment;
				script.ResponsedSceneChange(false);
			}
			return;
		}

		// 図鑑登録リスト
		StaticGameVarbs.LibraryItems = new Dictionary<ItemType, Dictionary<int, ItemData>>();
		// Both buckets are created before the loop because the store at the end of each iteration
		// indexes straight into LibraryItems[typeId].
		StaticGameVarbs.LibraryItems[ItemType.Weapon] = new Dictionary<int, ItemData>();
		StaticGameVarbs.LibraryItems[ItemType.Costume] = new Dictionary<int, ItemData>();

		for (int i = 0; i < Params["libList"].Count; i++)
		{
			JsonNode libItem = Params["libList"][i];

			// アイテム種別
			ItemType typeId = (ItemType)(int)libItem["typeId"].Get<long>();
			// アイテムID
			int id = (int)libItem["Id"].Get<long>();

			ItemData createItem = new ItemData();
			createItem.Id = id;
			createItem.Type = typeId;

			switch (typeId)
			{
				case ItemType.Weapon:
					// Both the weapon and its set unit are fetched, because the icon loop below
					// reads Unit.IconId for every weapon entry.
					WeaponData weapon = WeaponMaster.GetWeaponData(id.ToString());
					UnitData unit = WeaponMaster.GetWeaponSetUnitData(id.ToString());

					// アイテムの情報
					weapon.LibraryState = (ItemLibraryState)(int)libItem["libraryState"].Get<long>();

					createItem.Weapon = weapon;
					createItem.Unit = unit;
					break;
				case ItemType.Costume:
					CostumeData costume = CostumeMaster.GetCostumeData(id.ToString());

					// アイテムの情報
					costume.LibraryState = (ItemLibraryState)(int)libItem["libraryState"].Get<long>();

					createItem.Costume = costume;
					break;
			}

			// A duplicate id of the same type overwrites the earlier entry, so the last one in
			// libList wins.
			StaticGameVarbs.LibraryItems[typeId][id] = createItem;
		}

		// アイコン画像名リスト
		StaticGameVarbs.ItemBundleNameList = new Dictionary<string, int>();
		foreach (int id in StaticGameVarbs.LibraryItems[ItemType.Weapon].Keys)
		{
			// Both names are read before the state check, so every weapon entry needs a Unit from
			// the weapon master even when it is NotFound.
			string weaponName = StaticGameVarbs.LibraryItems[ItemType.Weapon][id].Weapon.IconId;
			string unitName = StaticGameVarbs.LibraryItems[ItemType.Weapon][id].Unit.IconId;
			// Icons are only listed for entries whose state is not NotFound. The value 1 is a
			// placeholder, so a weapon and its unit that share an icon name leave a single entry.
			if (StaticGameVarbs.LibraryItems[ItemType.Weapon][id].Weapon.LibraryState != ItemLibraryState.NotFound)
			{
				StaticGameVarbs.ItemBundleNameList[weaponName] = 1;
				StaticGameVarbs.ItemBundleNameList[unitName] = 1;
			}
		}

		// Unlike the weapon loop, the costume icon name is read only for entries that are not
		// NotFound.
		foreach (int id in StaticGameVarbs.LibraryItems[ItemType.Costume].Keys)
		{
			if (StaticGameVarbs.LibraryItems[ItemType.Costume][id].Costume.LibraryState != ItemLibraryState.NotFound)
			{
				string costumeName = StaticGameVarbs.LibraryItems[ItemType.Costume][id].Costume.IconId;
				StaticGameVarbs.ItemBundleNameList[costumeName] = 1;
			}
		}

		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneEquipment")
		{
			SceneEquipment script = Toolbox.Get<SceneManager>().CurrentScene as SceneEquipment;
			script.ResponsedSceneChange(true);
		}
	}

	/// <summary>
	/// Refreshes ruby and gold totals and the gacha lineup, then moves to SceneGacha by whichever
	/// route fits the current scene. On error, each of the three scenes that can start this request
	/// gets its own failure callback. Only the one whose name matches is called.
	/// </summary>
	private void GachaUpdateResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);

			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome")
			{
				SceneHome script = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
				script.ResponsedError();
			}

			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneShop")
			{
				SceneShop script = Toolbox.Get<SceneManager>().CurrentScene as SceneShop;
				script.ResponsedSceneChangeToGacha(false);
			}

			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneGachaResult")
			{
				SceneGachaResult script = Toolbox.Get<SceneManager>().CurrentScene as SceneGachaResult;
				script.ResponsedGachaUpdate(false);
			}
			return;
		}

		// 所持ルビー
		StaticGameVarbs.PlayerUserStatus.Ruby = (int)Params["ruby"].Get<long>();
		// The ruby figures are taken as three separate server values. None is derived from the
		// others.
		StaticGameVarbs.PlayerUserStatus.FreeRuby = (int)Params["freeRuby"].Get<long>();
		StaticGameVarbs.PlayerUserStatus.ChargedRuby = (int)Params["chargeRuby"].Get<long>();
		// 所持ゴールド
		StaticGameVarbs.PlayerUserStatus.Gold = (int)Params["gold"].Get<long>();

		// Cleared before the empty check, so an empty lineup leaves GachaList empty as well as
		// stopping the scene change.
		StaticGameVarbs.GachaList = new List<GachaData>();

		// With no gacha to show, a message box offering only CancelBtnAct appears and no scene
		// callback runs, so the calling scene is not told the request ended.
		if (Params["list"].Count <= 0)
		{
			string titleTxt = SystemText.GetText("txt_error_01");
			string description = string.Format(SystemText.GetText("txt_server_0011"), new object[0]);
			System.Action[] aAction = { CancelBtnAct };
			Toolbox.Get<MessageBoxManager>().SetActive(titleTxt, description, 22, null, aAction);

			return;
		}

		for (int i = 0; i < Params["list"].Count; i++)
		{
			JsonNode dicGacha = Params["list"][i];
			GachaData gachaData = new GachaData();

			// ガチャ固有の情報
			gachaData.Id = (int)dicGacha["id"].Get<long>();
			gachaData.Name = dicGacha["name"].Get<string>();
			gachaData.Marker = (GachaMaker)(int)dicGacha["type"].Get<long>();
			gachaData.MarkerText = dicGacha["typeText"].Get<string>();
			gachaData.LeftTime = (int)dicGacha["leftTime"].Get<long>();

			// ガチャ召喚PickUpデータ
			gachaData.PickUpList = new List<GachaPickUpData>();
			// Which pickup fields are read depends on PickUpType. Both reads the costume and the
			// weapon, CostumeOnly only the costume, and WeaponOnly only the weapon. idleAnimType
			// is read for every type.
			for (int j = 0; j < Params["list"][i]["pickupList"].Count; j++)
			{
				JsonNode pickup = Params["list"][i]["pickupList"][j];
				GachaPickUpData pickupData = new GachaPickUpData();

				pickupData.WallImgUrl = pickup["wallBannerUrl"].Get<string>();
				pickupData.Type = (PickUpType)(int)pickup["pickUpType"].Get<long>();

				if (pickupData.Type == PickUpType.Both || pickupData.Type == PickUpType.CostumeOnly)
				{
					pickupData.CharaModelId = pickup["charaModelId"].Get<string>();
					pickupData.CostumeId = (int)pickup["costumeId"].Get<long>();
					// CostumeMaster and WeaponMaster must already hold these ids. The pickup
					// stores the objects they return.
					pickupData.Costume = CostumeMaster.GetCostumeData(pickupData.CostumeId.ToString());
				}

				if (pickupData.Type == PickUpType.Both || pickupData.Type == PickUpType.WeaponOnly)
				{
					pickupData.WeaponId = (int)pickup["weaponId"].Get<long>();
					pickupData.Weapon = WeaponMaster.GetWeaponData(pickupData.WeaponId.ToString());
					// SpAtk is replaced with a new object before its fields are filled, so no
					// special-attack data from the master's weapon carries over.
					pickupData.Weapon.SpAtk = new SpAtkData();
					pickupData.Weapon.SpAtk.Id = (int)pickup["spAtk"]["Id"].Get<long>();
					pickupData.Weapon.SpAtk.Type = (SpAtkData.SpAtkType)(int)pickup["spAtk"]["type"].Get<long>();
					// TargetSizeList is created only when targetSize has entries. For an empty
					// array it keeps SpAtkData's default.
					long typeCount = pickup["spAtk"]["targetSize"].Count;
					if (typeCount > 0)
					{
						pickupData.Weapon.SpAtk.TargetSizeList = new List<UnitData.SIZE>();
						for (int l = 0; l < typeCount; l++)
						{
							pickupData.Weapon.SpAtk.TargetSizeList.Add((UnitData.SIZE)(int)pickup["spAtk"]["targetSize"][l].Get<long>());
						}
					}
				}

				pickupData.IdleAnimType = (IdleAnimType)(int)pickup["idleAnimType"].Get<long>();

				gachaData.PickUpList.Add(pickupData);
			}

			// ガチャ召喚ボタンデータ
			gachaData.Buttons = new List<GachaButtonData>();
			for (int j = 0; j < Params["list"][i]["buttons"].Count; j++)
			{
				JsonNode button = Params["list"][i]["buttons"][j];
				GachaButtonData buttonData = new GachaButtonData();

				buttonData.Id = (int)button["id"].Get<long>();
				buttonData.Type = (GachaCostType)(int)button["type"].Get<long>();
				buttonData.Count = (int)button["count"].Get<long>();
				buttonData.Price = (int)button["price"].Get<long>();
				buttonData.Text = button["text"].Get<string>();
				// Enabled is kept as the server's integer, not converted to a bool.
				buttonData.Enabled = (int)button["enabled"].Get<long>();

				gachaData.Buttons.Add(buttonData);
			}

			StaticGameVarbs.GachaList.Add(gachaData);
		}

		// SceneHome and SceneRuby change straight to SceneGacha. SceneShop and SceneGachaResult
		// get a callback and decide for themselves. Any other scene fades out and then pushes
		// SceneGacha.
		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome")
		{
			SceneHome script = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
			script.SceneChange("SceneGacha");
		}
		else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneShop")
		{
			SceneShop script = Toolbox.Get<SceneManager>().CurrentScene as SceneShop;
			script.ResponsedSceneChangeToGacha(true);
		}
		else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneGachaResult")
		{
			SceneGachaResult script = Toolbox.Get<SceneManager>().CurrentScene as SceneGachaResult;
			script.ResponsedGachaUpdate(true);
		}
		else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneRuby")
		{
			SceneRuby script = Toolbox.Get<SceneManager>().CurrentScene as SceneRuby;
			script.SceneChange("SceneGacha");
		}
		else
		{
			// エフェクトフェードアウト
			ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0.0f, 0.3f, 0.0f, 0.3f, true, () =>
			{
				// The push sits inside the fade's completion callback, so it runs only after the
				// fade has finished.
				Toolbox.Get<SceneManager>().PushScene("SceneGacha");
			});
		}
	}

	/// <summary>
	/// Builds the gacha description master when none exists (IsVersion() is 0) or rebuilds it when
	/// the server version is newer. Example: current 5 and server 6 rebuilds; server 5 keeps the
	/// current data. SceneGacha is notified on success even when nothing was rebuilt. On error no
	/// scene is notified.
	/// </summary>
	private void GachaDescriptionResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);
			return;
		}

		long version = Params["version"].Get<long>();
		if (GachaDescriptionMaster.IsVersion() == 0)
		{
			GachaDescriptionMaster.Create(version, Params.Get<Dictionary<string, object>>());
		}
		else if (GachaDescriptionMaster.IsVersion() > 0 && version > GachaDescriptionMaster.IsVersion())
		{
			Console.LogWarning(string.Format("GachaDescriptionMaster ver-Up old.{0} => new.{1}", GachaDescriptionMaster.IsVersion(), version), true);
			GachaDescriptionMaster.Create(version, Params.Get<Dictionary<string, object>>());
		}

		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneGacha")
		{
			SceneGacha script = Toolbox.Get<SceneManager>().CurrentScene as SceneGacha;
			script.ResponsedGetDescription(true);
		}
	}

	/// <summary>
	/// Reads the rates and item lists for the button stored in StaticGameVarbs.GachaSendButtonId,
	/// which must be set before the request. If the response has no block for that id,
	/// GachaProvideData stays a new empty object and no scene is notified.
	/// </summary>
	private void GachaDetailResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);

			// SceneGacha is checked on its own, and SceneShop and SceneChanceTime in a separate
			// chain. Only one name can match, so at most one failure callback runs.
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneGacha")
			{
				SceneGacha script = Toolbox.Get<SceneManager>().CurrentScene as SceneGacha;
				script.ResponsedGetDetail(false);
			}

			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneShop")
			{
				SceneShop script = Toolbox.Get<SceneManager>().CurrentScene as SceneShop;
				script.ResponsedSceneChangeToGacha(false);
			}
			else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneChanceTime")
			{
				SceneChanceTime script = Toolbox.Get<SceneManager>().CurrentScene as SceneChanceTime;
				script.ResponseGachaDetail(false);
			}
			return;
		}

		StaticGameVarbs.GachaProvideData = new GachaProvideData();

		string buttonId = StaticGameVarbs.GachaSendButtonId.ToString();
		if (Params[buttonId].Get<object>() != null)
		{
			JsonNode detailData = Params[buttonId];

			// レアリティ別確率
			Dictionary<string, string> rarityPerSet = new Dictionary<string, string>();
			// Rates are kept as the server's strings, keyed by the server's rarity keys, and are
			// not converted to numbers.
			foreach (string key in detailData["perRarity"].Get<IDictionary>().Keys)
			{
				rarityPerSet[key] = detailData["perRarity"][key].Get<string>();
			}
			StaticGameVarbs.GachaProvideData.RarityPerSet = rarityPerSet;

			// The weapon list is assigned only when the block is present and non-empty. Otherwise
			// WeaponList keeps GachaProvideData's default.
			if (detailData["weapon"].Get<object>() != null && detailData["weapon"].Count > 0)
			{
				// 武器ガチャ排出リスト
				Dictionary<string, List<string>> weaponList = new Dictionary<string, List<string>>();
				foreach (string key in detailData["weapon"].Get<IDictionary>().Keys)
				{
					JsonNode weaponData = detailData["weapon"][key];

					// Each key maps to its string array, in the server's order.
					weaponList[key] = new List<string>();
					for (int i = 0; i < weaponData.Count; i++)
					{
						weaponList[key].Add(weaponData[i].Get<string>());
					}
				}
				StaticGameVarbs.GachaProvideData.WeaponList = weaponList;
			}

			// Same rule as the weapon list. An absent or empty costume block leaves CostumeList at
			// its default.
			if (detailData["costume"].Get<object>() != null && detailData["costume"].Count > 0)
			{
				// 防具ガチャ排出リスト
				Dictionary<string, List<string>> costumeList = new Dictionary<string, List<string>>();
				foreach (string key in detailData["costume"].Get<IDictionary>().Keys)
				{
					JsonNode costumeData = detailData["costume"][key];

					costumeList[key] = new List<string>();
					for (int i = 0; i < costumeData.Count; i++)
					{
						costumeList[key].Add(costumeData[i].Get<string>());
					}
				}
				StaticGameVarbs.GachaProvideData.CostumeList = costumeList;
			}

			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneGacha")
			{
				SceneGacha script = Toolbox.Get<SceneManager>().CurrentScene as SceneGacha;
				script.ResponsedGetDetail(true);
			}
			else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneShop")
			{
				SceneShop script = Toolbox.Get<SceneManager>().CurrentScene as SceneShop;
				script.ResponsedSceneChangeToGacha(true);
			}
			else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneChanceTime")
			{
				SceneChanceTime script = Toolbox.Get<SceneManager>().CurrentScene as SceneChanceTime;
				script.ResponseGachaDetail(true);
			}
		}
	}

	/// <summary>
	/// Records the gacha draw: ruby totals, the drawn items and the owned-item count. The icon name
	/// list is reset and handed to CreateItemFormat for each item, so after the loop it holds the
	/// names for this draw.
	/// </summary>
	private void GachaSendResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params))
		{
			ShowErrorMessage(Params);

			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneGacha")
			{
				SceneGacha script = Toolbox.Get<SceneManager>().CurrentScene as SceneGacha;
				script.ResponsedGacha(false);
			}
			else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneChanceTime")
			{
				SceneChanceTime script = Toolbox.Get<SceneManager>().CurrentScene as SceneChanceTime;
				script.ResponseGachaSend(false);
			}
			return;
		}

		// 所持ルビー
		StaticGameVarbs.PlayerUserStatus.Ruby = (int)Params["ruby"].Get<long>();
		StaticGameVarbs.PlayerUserStatus.FreeRuby = (int)Params["freeRuby"].Get<long>();
		StaticGameVarbs.PlayerUserStatus.ChargedRuby = (int)Params["chargeRuby"].Get<long>();

		// アイコン画像名リスト
		StaticGameVarbs.ItemBundleNameList = new Dictionary<string, int>();

		StaticGameVarbs.GachaResultList = new List<ItemData>();
		// The item count is read once and reused both for the loop and for the owned-item count at
		// the end.
		int count = Params["items"].Count;
		for (int i = 0; i < count; i++)
		{
			JsonNode item = Params["items"][i];
			ItemData resultItem = new ItemData();

			resultItem.Type = (ItemType)(int)item["itemType"].Get<long>();
			resultItem.Id = (int)item["id"].Get<long>();
			resultItem.CarryId = (int)item["carryId"].Get<long>();
			resultItem.NewGet = (int)item["newFlag"].Get<long>();
			// Newly drawn items always start unlocked, whatever the server sends.
			resultItem.Lock = 0;
			resultItem.SuggestType = (GachaSuggest)(int)item["suggestType"].Get<long>();
			resultItem.CreateItemFormat(item, StaticGameVarbs.ItemBundleNameList);
			if (resultItem.Type == ItemType.Weapon)
			{
				// This code does not create Weapon or Weapon.SpAtk; for weapon items,
				// CreateItemFormat must already have set them up. Only the special-attack fields
				// are written here.
				resultItem.Weapon.SpAtk.Id = (int)item["spAtk"]["Id"].Get<long>();
				resultItem.Weapon.SpAtk.Type = (SpAtkData.SpAtkType)(int)item["spAtk"]["type"].Get<long>();
				// As in the pickup data, TargetSizeList is set only when targetSize has entries.
				long typeCount = item["spAtk"]["targetSize"].Count;
				if (typeCount > 0)
				{
					resultItem.Weapon.SpAtk.TargetSizeList = new List<UnitData.SIZE>();
					for (int l = 0; l < typeCount; l++)
					{
						resultItem.Weapon.SpAtk.TargetSizeList.Add((UnitData.SIZE)(int)item["spAtk"]["targetSize"][l].Get<long>());
					}
				}
			}
			
			// Items keep the order of the server's "items" array.
			StaticGameVarbs.GachaResultList.Add(resultItem);
		}

		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneGacha")
		{
			SceneGacha script = Toolbox.Get<SceneManager>().CurrentScene as SceneGacha;
			script.ResponsedGacha(true);
		}
		else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneChanceTime")
		{
			SceneChanceTime script = Toolbox.Get<SceneManager>().CurrentScene as SceneChanceTime;
			script.ResponseGachaSend(true);
		}

		// Runs after the scene callback, so that callback still sees the count from before the
		// draw. Example: 10 owned plus an 11-item draw gives 21.
		StaticGameVarbs.PlayerUserStatus.CarryItemNow += count;
	}
}
