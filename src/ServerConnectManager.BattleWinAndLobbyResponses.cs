/*
 * Turns server responses into client state and scene callbacks for battle wins, chance time,
 * campaign codes, multiplayer lobby names and version-up notices. Each handler takes a request id
 * and a parsed JsonNode, usually tests it with IsErrorParams, and then either shows or forwards
 * the error or copies response fields into shared static state such as StaticGameVarbs,
 * PlayerUserStatus and PhotonManager.Instance. The handlers pick which scene to notify by
 * comparing the current scene object's name with fixed strings and casting CurrentScene to the
 * matching type; when no name matches, no scene is told anything. The win-result handler is the
 * largest. It rebuilds ResultsInfo from scratch and then gathers the asset bundle names for the
 * new items, the castle and two effects into AsyncResultBundleNames. Only after that does it call
 * WinResponsed on the battle scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using JsonFx.Json;
using UnityEngine;

public partial class ServerConnectManager : IToolboxSingleton
{
    /// <summary>
    /// On failure this stores reqId, shows the error dialog and calls WinResponsed(false) on
    /// whichever battle scene is current. On success it first clears the matching battle token. A
    /// tutorial battle then gets only the success call. Any other battle gets a full ResultsInfo, a
    /// bundle-name list for the result screen, and then WinResponsed(true).
    /// </summary>
    private void BattleWinResultResponse(ReqID reqId, JsonNode Params)
    {
        if (IsErrorParams(Params))
        {
            // The failed request id is kept in m_LastReqId before the error dialog is raised; the
            // other handlers here do not record it.
            this.m_LastReqId = reqId;
            this.ShowErrorMessage(Params);

            // インゲーム更新失敗
            if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSingleBattle")
            {
                // The scene is found by its GameObject name and then cast to the matching scene
                // class. Single, multi and tutorial battles each get the same false notice, and
                // any other scene gets none.
                var scene = Toolbox.Get<SceneManager>().CurrentScene as SceneSingleBattle;
                scene.WinResponsed(false); // エラー通知
            }
            else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiBattle")
            {
                var scene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
                scene.WinResponsed(false); // エラー通知
            }
            else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneTutorialBattle")
            {
                // The tutorial case casts to the base type SceneTutorialBattleBase, so any
                // subclass served under the "SceneTutorialBattle" object name receives the call.
                var scene = Toolbox.Get<SceneManager>().CurrentScene as SceneTutorialBattleBase;
                scene.WinResponsed(false); // エラー通知
            }
        }
        else
        {
            // 通信成功後
            string battleToken = Params["battleToken"].Get<string>();
            // The in-memory and the persisted battle token are cleared only when the response
            // echoes the current token. For example, with InBattleToken "X", a reply carrying "X"
            // empties both, while a reply carrying "Y" leaves "X" stored.
            if (StaticGameVarbs.InBattleToken == battleToken)
            {
                StaticGameVarbs.InBattleToken = string.Empty;
                PlayerPreference.BattleToken = string.Empty;
            }

            // Tutorial battles skip all result parsing and bundle gathering. The scene is told of
            // success at once, and ResultsInfo keeps whatever it held before.
            if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneTutorialBattle")
            {
                var scene = Toolbox.Get<SceneManager>().CurrentScene as SceneTutorialBattleBase;
                scene.WinResponsed(true); // 結果成功通知
            }
            else
            {
                // ResultsInfo and every sub-object and list are created fresh here, so nothing
                // from an earlier battle result carries over; the lists start empty and are
                // appended to below.
                StaticGameVarbs.ResultsInfo = new ResultsData();
                StaticGameVarbs.ResultsInfo.ClearInfo = new StageQuestData();
                StaticGameVarbs.ResultsInfo.RewardStars = new RewardStarsInfo();
                StaticGameVarbs.ResultsInfo.Castle = new ResultCastleData();
                StaticGameVarbs.ResultsInfo.Characters = new List<ResultCharaData>();
                StaticGameVarbs.ResultsInfo.RewardItemList = new List<ResultItemData>();
                StaticGameVarbs.ResultsInfo.NewGetItemList = new List<NewItemData>();

                var stage = Params["stage"];
                // JSON integers are read as long and narrowed with (int) before any enum cast; in
                // the default unchecked context a value beyond int range wraps instead of failing.
                StaticGameVarbs.ResultsInfo.ClearInfo.Age = (AgeType)(int)stage["age"].Get<long>();
                StaticGameVarbs.ResultsInfo.ClearInfo.StageId = (int)stage["id"].Get<long>();

                var quest = Params["quest"];
                // Flag fields are numeric: any nonzero value becomes true and 0 becomes false.
                StaticGameVarbs.ResultsInfo.ClearInfo.fEvent = (quest["fEvent"].Get<long>() != 0);
                StaticGameVarbs.ResultsInfo.ClearInfo.QuestId = (int)quest["id"].Get<long>();
                StaticGameVarbs.ResultsInfo.ClearInfo.EventId = (int)quest["eventId"].Get<long>();
                StaticGameVarbs.ResultsInfo.ClearInfo.Difficulty = (QuestDifficulty)(int)quest["difficulty"].Get<long>();
                StaticGameVarbs.ResultsInfo.ClearInfo.PlayType = (PlayType)(int)quest["playType"].Get<long>();
                StaticGameVarbs.ResultsInfo.ClearInfo.FirstClear = (quest["firstClear"].Get<long>() != 0);
                // AfterPlayType is read from the same "playType" field as PlayType, so both start
                // with the same value.
                StaticGameVarbs.ResultsInfo.ClearInfo.AfterPlayType = (PlayType)(int)quest["playType"].Get<long>();
                // IsAfterCoopHost comes from the client's own IsMultiPlayerHost flag, not from the
                // response.
                StaticGameVarbs.ResultsInfo.ClearInfo.IsAfterCoopHost = StaticGameVarbs.IsMultiPlayerHost;
                StaticGameVarbs.ResultsInfo.ClearInfo.IsPvPUnlock = (quest["isPvpUnlock"].Get<long>() != 0);

                StaticGameVarbs.ResultsInfo.GachaUnlockName = Params["unlockGacha"].Get<string>();

                var stars = Params["rewardStars"];
                StaticGameVarbs.ResultsInfo.RewardStars.WinStar = (int)stars["win"].Get<long>();
                StaticGameVarbs.ResultsInfo.RewardStars.TimeStar = (int)stars["time"].Get<long>();
                StaticGameVarbs.ResultsInfo.RewardStars.DamageStar = (int)stars["damage"].Get<long>();

                var characters = Params["characters"];
                // One ResultCharaData is built per "characters" entry and added in response order;
                // the entry count is read once into max before the loop.
                for (int i = 0, max = characters.Count; i < max; ++i)
                {
                    ResultUserData user = new ResultUserData();
                    user.UserID = characters[i]["user"]["uId"].Get<string>();
                    user.UserName = characters[i]["user"]["uName"].Get<string>();

                    ResultCharaData chara = new ResultCharaData();
                    chara.User = user;
                    chara.Id = (int)characters[i]["Id"].Get<long>();
                    chara.Name = characters[i]["name"].Get<string>();
                    chara.ModelId = characters[i]["modelId"].Get<string>();
                    // The icon name is the model id plus "_icn", for example model "abc" gives
                    // icon "abc_icn".
                    chara.IconName = chara.ModelId + "_icn";
                    chara.Age = (AgeType)(int)characters[i]["age"].Get<long>();
                    chara.Gender = (GenderType)(int)characters[i]["gender"].Get<long>();
                    // A gender of GenderType.NoneLength is replaced with Female, so that value
                    // never reaches the result data.
                    if (chara.Gender == GenderType.NoneLength)
                    {
                        chara.Gender = GenderType.Female;
                    }
                    chara.OldLv = (int)characters[i]["oldLv"].Get<long>();
                    chara.CapMaxLv = (int)characters[i]["maxLv"].Get<long>();
                    chara.Luck = (int)characters[i]["luck"].Get<long>();
                    // luckyRewards is copied element by element into an int array; an entry with
                    // no rewards yields an empty array rather than null.
                    int luckyRewardsCount = characters[i]["luckyRewards"].Count;
                    List<int> luckRewardList = new List<int>();
                    for (int j = 0; j < luckyRewardsCount; ++j)
                    {
                        luckRewardList.Add((int)characters[i]["luckyRewards"][j].Get<long>());
                    }
                    chara.LuckRewards = luckRewardList.ToArray();
                    chara.BaseExp = (int)characters[i]["baseExp"].Get<long>();
                    chara.LastExp = (int)characters[i]["lastExp"].Get<long>();
                    // targetExpList is copied the same way, keeping the server's order, alongside
                    // the base and last experience values read just above.
                    int targetExpListCount = characters[i]["targetExpList"].Count;
                    List<int> targetExpList = new List<int>();
                    for (int j = 0; j < targetExpListCount; ++j)
                    {
                        targetExpList.Add((int)characters[i]["targetExpList"][j].Get<long>());
                    }
                    chara.TargetExpList = targetExpList.ToArray();
                    // Old and new HP, attack and defense are kept as the strings sent and are not
                    // converted to numbers.
                    chara.OldHp = characters[i]["oldHp"].Get<string>();
                    chara.NewHp = characters[i]["newHp"].Get<string>();
                    chara.OldAtk = characters[i]["oldAtk"].Get<string>();
                    chara.NewAtk = characters[i]["newAtk"].Get<string>();
                    chara.OldDef = characters[i]["oldDef"].Get<string>();
                    chara.NewDef = characters[i]["newDef"].Get<string>();
                    // LearningSkillIds is null when the character learned nothing, not an empty
                    // dictionary, so readers of it need a null check.
                    if (characters[i]["learningSkills"].Count > 0)
                    {
                        // Keys are enumerated from the raw IDictionary, and each value is read
                        // back through the JsonNode indexer with the same key and cast to
                        // SkillData.LearningType.
                        var learningSkills = characters[i]["learningSkills"].Get<IDictionary>();
                        chara.LearningSkillIds = new Dictionary<string, SkillData.LearningType>();
                        foreach (string key in learningSkills.Keys)
                        {
                            chara.LearningSkillIds[key] = (SkillData.LearningType)(int)characters[i]["learningSkills"][key].Get<long>();
                        }
                    }
                    else
                    {
                        chara.LearningSkillIds = null;
                    }
                    // A nonzero mainParty marks the character as part of the battle party.
                    chara.IsBattleMember = (characters[i]["mainParty"].Get<long>() != 0);

                    StaticGameVarbs.ResultsInfo.Characters.Add(chara);
                }

                var castle = Params["castle"];
                StaticGameVarbs.ResultsInfo.Castle.ModelId = castle["modelId"].Get<string>();
                StaticGameVarbs.ResultsInfo.Castle.NewModelId = castle["newModelId"].Get<string>();
                // The castle's "old" values map onto the Base and Now fields: oldLv becomes
                // BaseLevel, oldVar becomes BaseVar, oldHp becomes NowHp and oldStamina becomes
                // BaseStamina.
                StaticGameVarbs.ResultsInfo.Castle.BaseLevel = (int)castle["oldLv"].Get<long>();
                StaticGameVarbs.ResultsInfo.Castle.CapMaxLv = (int)castle["maxLv"].Get<long>();
                StaticGameVarbs.ResultsInfo.Castle.BaseExp = (int)castle["baseExp"].Get<long>();
                StaticGameVarbs.ResultsInfo.Castle.LastExp = (int)castle["lastExp"].Get<long>();
                int castleTargetExpListCount = castle["targetExpList"].Count;
                List<int> castleTargetExpList = new List<int>();
                for (int i = 0; i < castleTargetExpListCount; ++i)
                {
                    castleTargetExpList.Add((int)castle["targetExpList"][i].Get<long>());
                }
                StaticGameVarbs.ResultsInfo.Castle.TargetExpList = castleTargetExpList.ToArray();
                StaticGameVarbs.ResultsInfo.Castle.BaseVar = (int)castle["oldVar"].Get<long>();
                StaticGameVarbs.ResultsInfo.Castle.NewVar = (int)castle["newVar"].Get<long>();
                StaticGameVarbs.ResultsInfo.Castle.NowHp = (int)castle["oldHp"].Get<long>();
                StaticGameVarbs.ResultsInfo.Castle.NewHp = (int)castle["newHp"].Get<long>();
                StaticGameVarbs.ResultsInfo.Castle.BaseStamina = (int)castle["oldStamina"].Get<long>();
                StaticGameVarbs.ResultsInfo.Castle.NewStamina = (int)castle["newStamina"].Get<long>();

                // IsCastleChange is set only when a non-empty new model id arrives; nothing here
                // sets it back to false, so an earlier true stays.
                if (!string.IsNullOrEmpty(StaticGameVarbs.ResultsInfo.Castle.NewModelId))
                {
                    StaticGameVarbs.IsCastleChange = true;
                }

                // 報酬と新規取得の情報を取得
                StaticGameVarbs.ItemBundleNameList = new Dictionary<string, int>();

                // ItemBundleNameList, reset just above, is used as a set: each name maps to 1, so
                // repeated models collapse into one entry.
                var rewardsAndGets = Params["rewardList"];
                for (int i = 0, max = rewardsAndGets.Count; i < max; ++i)
                {
                    ResultItemData item = new ResultItemData();
                    item.Type = (ItemType)(int)rewardsAndGets[i]["typeId"].Get<long>();
                    item.RewardType = (int)rewardsAndGets[i]["rewardType"].Get<long>();
                    item.BoxType = (int)rewardsAndGets[i]["boxType"].Get<long>();
                    item.Id = (int)rewardsAndGets[i]["itemId"].Get<long>();
                    item.Rarity = (int)rewardsAndGets[i]["rarity"].Get<long>();
                    // The first modelList entry is taken as the item's model and, unless changed
                    // below, as its bundle name.
                    item.ModelId = rewardsAndGets[i]["modelList"][0].Get<string>();
                    string itemBundleName = item.ModelId;
                    // Weapons and costumes switch the bundle name to the icon bundle (ModelId plus
                    // "_icn") and raise CarryItemNow by one when player status exists. Ruby, gold
                    // and evolution materials read only their amount field. Any other type keeps
                    // the raw model id as its bundle name.
                    switch (item.Type)
                    {
                        case ItemType.Weapon:
                        case ItemType.Costume:
                            itemBundleName = item.ModelId + "_icn";
                            if (StaticGameVarbs.PlayerUserStatus != null)
                            {
                                StaticGameVarbs.PlayerUserStatus.CarryItemNow += 1;
                            }
                            break;
                        case ItemType.Ruby:
                            item.RubyNum = (int)rewardsAndGets[i]["rubyNum"].Get<long>();
                            break;
                        case ItemType.Gold:
                            item.GoldNum = (int)rewardsAndGets[i]["goldNum"].Get<long>();
                            break;
                        case ItemType.EvoMaterial:
                            item.EvoMaterialNum = (int)rewardsAndGets[i]["evoMaterialNum"].Get<long>();
                            break;
                    }
                    // For example, a weapon with model "w01" registers "w01_icn", while a gold
                    // item with model "g" registers "g".
                    StaticGameVarbs.ItemBundleNameList[itemBundleName] = 1;

                    int modelListCount = rewardsAndGets[i]["modelList"].Count;
                    // A second modelList entry becomes SubModelId. Its unit size is looked up from
                    // static model data and its icon bundle (SubModelId plus "_icn") is
                    // registered. With one entry, SubModelId is the empty string.
                    if (modelListCount > 1)
                    {
                        item.SubModelId = rewardsAndGets[i]["modelList"][1].Get<string>();
                        item.UnitSize = ModelStaticData.GetUnitSize(item.SubModelId);
                        StaticGameVarbs.ItemBundleNameList[item.SubModelId + "_icn"] = 1;
                    }
                    else
                    {
                        item.SubModelId = string.Empty;
                    }

                    // newCnt arrives as a string. An empty string gives State -1, and any other
                    // value is parsed with int.Parse, so "2" gives State 2.
                    string newCnt = rewardsAndGets[i]["newCnt"].Get<string>();
                    int newTypeNum = -1;
                    if (newCnt != string.Empty)
                    {
                        newTypeNum = int.Parse(newCnt);
                    }
                    item.State = newTypeNum;

                    StaticGameVarbs.ResultsInfo.RewardItemList.Add(item);
                }

                // atkSpeed is declared once outside the loop and reused as the TryParse output for
                // each weapon's unit.
                float atkSpeed;
                var newGet = Params["newGetList"];
                int newGetListCount = newGet.Count;
                // Weapon entries carry both a "weapon" and a "unit" object and fill Weapon and
                // Unit. Costume entries fill Costume. Entries of any other type are added with
                // only Type set.
                for (int i = 0; i < newGetListCount; ++i)
                {
                    NewItemData newItem = new NewItemData();
                    newItem.Type = (ItemType)(int)newGet[i]["typeId"].Get<long>();

                    switch (newItem.Type)
                    {
                        case ItemType.Weapon:
                            var weapon = newGet[i]["weapon"];
                            newItem.Weapon = new WeaponData();
                            newItem.Weapon.Id = (int)weapon["Id"].Get<long>();
                            newItem.Weapon.Name = weapon["name"].Get<string>();
                            newItem.Weapon.ModelId = weapon["modelId"].Get<string>();
                            newItem.Weapon.IconId = newItem.Weapon.ModelId + "_icn";
                            newItem.Weapon.Level = (int)weapon["lv"].Get<long>();
                            newItem.Weapon.MaxLevel = (int)weapon["maxLv"].Get<long>();
                            newItem.Weapon.Rarity = (int)weapon["rarity"].Get<long>();
                            newItem.Weapon.Luck = (int)weapon["luck"].Get<long>();
                            newItem.Weapon.MaxLuck = (int)weapon["maxLuck"].Get<long>();
                            newItem.Weapon.NowAttack = (int)weapon["atk"].Get<long>();
                            newItem.Weapon.BaseAttack = (int)weapon["baseAtk"].Get<long>();
                            newItem.Weapon.Range = (int)weapon["atkRange"].Get<long>();
                            newItem.Weapon.RangeType = (WeaponParameter.RangeType)(int)weapon["atkRangeType"].Get<long>();
                            newItem.Weapon.AttackType = (WeaponParameter.AttackType)(int)weapon["atkType"].Get<long>();
                            newItem.Weapon.AttackSpanFrame = (int)weapon["atkInterval"].Get<long>();
                            newItem.Weapon.PrevExp = (int)weapon["prevExp"].Get<long>();
                            newItem.Weapon.NowExp = (int)weapon["nowExp"].Get<long>();
                            newItem.Weapon.TargetExp = (int)weapon["targetExp"].Get<long>();
                            newItem.Weapon.AtkEnhanceBonus = weapon["atkEnhanceBonus"].Get<string>();
                            newItem.Weapon.SpAtk = new SpAtkData();
                            newItem.Weapon.SpAtk.Id = (int)weapon["spAtk"]["Id"].Get<long>();
                            newItem.Weapon.SpAtk.Type = (SpAtkData.SpAtkType)(int)weapon["spAtk"]["type"].Get<long>();
                            newItem.Weapon.IsBaseEnhance = (weapon["isBaseEnhance"].Get<long>() != 0);
                            // TargetSizeList is created only when targetSize has entries;
                            // otherwise it stays as SpAtkData's constructor left it.
                            int targetSizeCount = weapon["spAtk"]["targetSize"].Count;
                            if (targetSizeCount > 0)
                            {
                                newItem.Weapon.SpAtk.TargetSizeList = new List<UnitData.SIZE>();
                                for (int j = 0; j < targetSizeCount; ++j)
                                {
                                    newItem.Weapon.SpAtk.TargetSizeList.Add((UnitData.SIZE)(int)weapon["spAtk"]["targetSize"][j].Get<long>());
                                }
                            }

                            var unit = newGet[i]["unit"];
                            newItem.Unit = new UnitData();
                            newItem.Unit.Id = (int)unit["unitId"].Get<long>();
                            newItem.Unit.Name = unit["name"].Get<string>();
                            newItem.Unit.ModelId = unit["modelId"].Get<string>();
                            newItem.Unit.IconId = newItem.Unit.ModelId + "_icn";
                            // The unit's size is looked up locally from its model id rather than
                            // read from the response.
                            newItem.Unit.Size = ModelStaticData.GetUnitSize(newItem.Unit.ModelId);
                            newItem.Unit.Attack = (int)unit["atk"].Get<long>();
                            newItem.Unit.Defense = (int)unit["def"].Get<long>();
                            newItem.Unit.Hp = (int)unit["hp"].Get<long>();
                            // speed arrives as an integer in tenths, so a value of 35 becomes a
                            // RunSpeed of 3.5.
                            newItem.Unit.RunSpeed = (float)((int)unit["speed"].Get<long>() * 0.1f);
                            newItem.Unit.RunSpeedRank = unit["speedRank"].Get<string>();
                            // atkSpeedRate arrives as text and is parsed with the invariant
                            // culture, so "1.5" reads the same on any device locale; if parsing
                            // fails, AttackSpeedRate keeps its prior value.
                            if (float.TryParse(unit["atkSpeedRate"].Get<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out atkSpeed))
                            {
                                newItem.Unit.AttackSpeedRate = atkSpeed;
                            }
                            newItem.Unit.ShadowScale = (int)unit["shadow"].Get<long>();
                            newItem.Unit.SummonFrame = (int)unit["summonTime"].Get<long>();
                            newItem.Unit.SummonCost = (int)unit["cost"].Get<long>();
                            newItem.Unit.AttackType = (WeaponParameter.AttackType)(int)unit["atkType"].Get<long>();
                            break;

                        case ItemType.Costume:
                            var costume = newGet[i]["costume"];
                            newItem.Costume = new CostumeData();
                            newItem.Costume.Id = (int)costume["Id"].Get<long>();
                            newItem.Costume.Name = costume["name"].Get<string>();
                            newItem.Costume.ModelId = costume["modelId"].Get<string>();
                            newItem.Costume.IconId = newItem.Costume.ModelId + "_icn";
                            newItem.Costume.Level = (int)costume["lv"].Get<long>();
                            newItem.Costume.MaxLevel = (int)costume["maxLv"].Get<long>();
                            newItem.Costume.Rarity = (int)costume["rarity"].Get<long>();
                            newItem.Costume.Luck = (int)costume["luck"].Get<long>();
                            newItem.Costume.MaxLuck = (int)costume["maxLuck"].Get<long>();
                            newItem.Costume.NowDefense = (int)costume["def"].Get<long>();
                            newItem.Costume.NowHp = (int)costume["hp"].Get<long>();
                            newItem.Costume.PrevExp = (int)costume["prevExp"].Get<long>();
                            newItem.Costume.NowExp = (int)costume["nowExp"].Get<long>();
                            newItem.Costume.TargetExp = (int)costume["targetExp"].Get<long>();
                            newItem.Costume.DefEnhanceBonus = costume["defEnhanceBonus"].Get<string>();
                            newItem.Costume.HpEnhanceBonus = costume["hpEnhanceBonus"].Get<string>();
                            newItem.Costume.Ability = new AbilityData();
                            newItem.Costume.Ability.Id = (int)costume["ability"]["Id"].Get<long>();
                            newItem.Costume.Ability.Name = costume["ability"]["name"].Get<string>();
                            newItem.Costume.Ability.IconName = costume["ability"]["iconName"].Get<string>();
                            newItem.Costume.IsBaseEnhance = (costume["isBaseEnhance"].Get<long>() != 0);
                            break;
                    }

                    StaticGameVarbs.ResultsInfo.NewGetItemList.Add(newItem);
                }

                // FirstMemberBonusList is reset to null on every win result. It is filled only in
                // MultiCoop play when "firstMemberBonus" is present, non-null and non-empty, and
                // otherwise stays null rather than an empty list.
                StaticGameVarbs.FirstMemberBonusList = null;
                if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop)
                {
                    if (Params["firstMemberBonus"].Get<object>() != null)
                    {
                        var firstMember = Params["firstMemberBonus"];
                        if (firstMember.Count > 0)
                        {
                            StaticGameVarbs.FirstMemberBonusList = new List<MultiFirstMemberData>();

                            for (int firstMemberBonusCnt = 0; firstMemberBonusCnt < firstMember.Count; ++firstMemberBonusCnt)
                            {
                                var firstMemberBonus = new MultiFirstMemberData(firstMember[firstMemberBonusCnt]);
                                
                                // Each parsed bonus entry is logged with its index, name, count
                                // and bonus ruby before it is stored.
                                Console.LogWarning("firstMember index["+ firstMemberBonusCnt + "] Name=" + firstMemberBonus.Name + ", Count=" + firstMemberBonus.Count + ", BonusRuby=" 
                                    + firstMemberBonus.BonusRuby, true);

                                StaticGameVarbs.FirstMemberBonusList.Add(firstMemberBonus);
                            }
                        }
                    }
                }
                
                
                // A second pass over the NewGetItemList entries built above collects the bundles
                // their models need. Everything is merged into the single bundleNames dictionary,
                // which becomes the one element of AsyncResultBundleNames.
                StaticGameVarbs.AsyncResultBundleNames = new List<Dictionary<string, int>>();
                Dictionary<string, int> bundleNames = new Dictionary<string, int>();
                for (int i = 0; i < newGetListCount; ++i)
                {
                    ItemType type = StaticGameVarbs.ResultsInfo.NewGetItemList[i].Type;

                    switch (type)
                    {
                        case ItemType.Weapon:
                            string weaponModelId = StaticGameVarbs.ResultsInfo.NewGetItemList[i].Weapon.ModelId;
                            // Weapon entries need both the weapon model and the unit model; Unit
                            // was filled in the first pass for every weapon entry.
                            string modelId = StaticGameVarbs.ResultsInfo.NewGetItemList[i].Unit.ModelId;
                            bundleNames[weaponModelId] = 1;
                            var weaponType = ModelStaticData.GetWeaponType(weaponModelId);
                            // Bows also register the separate bundle name returned by
                            // GetChangeBowArrowPrefix for the weapon model.
                            if (weaponType == WeaponType.Bow)
                            {
                                weaponModelId = ModelStaticData.GetChangeBowArrowPrefix(weaponModelId);
                                bundleNames[weaponModelId] = 1;
                            }
                            Dictionary<string, int> unitBundleNames = Toolbox.Get<ModelCreator>().GetUnitBundleNames(BattleSide.Player, modelId, true, false);
                            StaticGameVarbs.MergedBundleNameList(ref bundleNames, unitBundleNames);
                            break;

                        case ItemType.Costume:
                            string costumeModelId = StaticGameVarbs.ResultsInfo.NewGetItemList[i].Costume.ModelId;
                            // A costume's gender comes from its model id. That gender picks the
                            // player's character id for their age, and the character bundles are
                            // requested with that costume and idle-only animation.
                            GenderType genderType = ModelStaticData.GetGenderType(costumeModelId);
                            string characterId = Toolbox.Get<ModelCreator>().GetCharaIdOfMyAge(genderType);
                            Dictionary<string, int> characterBundleNames = Toolbox.Get<ModelCreator>().GetCharacterBundleNames(characterId, costumeModelId, string.Empty, LoadAnimType.IdleOnly, string.Empty, IdleAnimType.Ex);
                            StaticGameVarbs.MergedBundleNameList(ref bundleNames, characterBundleNames);
                            break;
                    }
                }
                string currentCastleId = StaticGameVarbs.ResultsInfo.Castle.ModelId;
                string newCastleId = StaticGameVarbs.ResultsInfo.Castle.NewModelId;
                int baseCastleVar = StaticGameVarbs.ResultsInfo.Castle.BaseVar;
                int newCastleVar = StaticGameVarbs.ResultsInfo.Castle.NewVar;
                // The current castle's bundles are always merged, using its current model id and
                // BaseVar.
                Dictionary<string, int> castleModelIds = Toolbox.Get<ModelCreator>().GetCastleObjectBundleNames(BattleSide.Player, baseCastleVar, currentCastleId);
                StaticGameVarbs.MergedBundleNameList(ref bundleNames, castleModelIds);
                // A second castle set is loaded when the model changes or the var changes. If only
                // the var changed, the current model id is reused: current "c1", new "" and var 1
                // to 2 load "c1" at var 2.
                if ((newCastleId != string.Empty) || (baseCastleVar != newCastleVar))
                {
                    if (newCastleId == string.Empty)
                    {
                        newCastleId = currentCastleId;
                    }
                    castleModelIds = Toolbox.Get<ModelCreator>().GetCastleObjectBundleNames(BattleSide.Player, newCastleVar, newCastleId);
                    StaticGameVarbs.MergedBundleNameList(ref bundleNames, castleModelIds);
                }

                // AddEffectList is rebuilt with two named effects, each requested once, and merged
                // into the same bundle set.
                StaticGameVarbs.AddEffectList = new Dictionary<string, int>();
                Toolbox.Get<ModelCreator>().AddEffectList("eff_tex", 1, ref StaticGameVarbs.AddEffectList);
                Toolbox.Get<ModelCreator>().AddEffectList("eff_1106_0_l", 1, ref StaticGameVarbs.AddEffectList);
                StaticGameVarbs.MergedBundleNameList(ref bundleNames, StaticGameVarbs.AddEffectList);

                StaticGameVarbs.AsyncResultBundleNames.Add(bundleNames);

                // Response通知
                if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSingleBattle")
                {
                    // The success notice goes out only after ResultsInfo and the bundle lists are
                    // fully written; the tutorial case returned its notice earlier.
                    var scene = Toolbox.Get<SceneManager>().CurrentScene as SceneSingleBattle;
                    scene.WinResponsed(true); // 結果成功通知
                }
                else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiBattle")
                {
                    var scene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
                    scene.WinResponsed(true); // 結果成功通知
                }
            }
        }
    }

    //----------------------------------------
    #region    チャンスタイム関連

    // チャンスタイム情報.
    public void ChanceTimeInfoResponse(ReqID reqId, JsonNode Params)
    {
        // On error the handler passes a callback to ShowErrorMessage. Only for a ChanceTimeInfo
        // request does that callback call ResponsedError, and only if the home scene is current
        // when it runs.
        if (IsErrorParams(Params))
        {
            this.ShowErrorMessage(Params, () =>
                {
                    if (reqId == ReqID.ChanceTimeInfo)
                    {
                        if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome")
                        {
                            var scene = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
                            scene.ResponsedError();
                        }
                    }
                });
        }
        else
        {
            // On success the player's ruby, free ruby, charged ruby and gold are overwritten with
            // the server's values.
            StaticGameVarbs.PlayerUserStatus.Ruby = (int)Params["ruby"].Get<long>();
            StaticGameVarbs.PlayerUserStatus.FreeRuby = (int)Params["freeRuby"].Get<long>();
            StaticGameVarbs.PlayerUserStatus.ChargedRuby = (int)Params["chargeRuby"].Get<long>(); // ※注意:params名
            StaticGameVarbs.PlayerUserStatus.Gold = (int)Params["gold"].Get<long>();

            // ChanceTime is replaced by a new ChanceTimeData(false), then filled from the whole
            // response through SetJsonData.
            StaticGameVarbs.ChanceTime = new ChanceTimeData(false);
            StaticGameVarbs.ChanceTime.SetJsonData(Params);

            // Only a ChanceTimeInfo request answered while on the home scene marks the data as
            // resumed and fades into SceneChanceTime. For any other request id, the data is
            // updated and no scene changes.
            if (reqId == ReqID.ChanceTimeInfo)
            {
                if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome")
                {
                    StaticGameVarbs.ChanceTime.IsResume = true;
                    ScreenMaskFade.DefaultRun(FadeType.Normal, () =>
                        {
                            Toolbox.Get<SceneManager>().SetScene("SceneChanceTime", (Action)null);
                        }, true);
                }
            }
        }
    }

    /// <summary>
    /// The end-of-chance-time reply shows no error dialog. On error the scene is told false and
    /// ChanceTime is kept. On success ChanceTime is cleared before the scene is told true.
    /// </summary>
    private void EndChanceTimeResponse(ReqID reqId, JsonNode Params)
    {
        if (IsErrorParams(Params))
        {
            if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneChanceTime")
            {
                var scene = Toolbox.Get<SceneManager>().CurrentScene as SceneChanceTime;
                scene.ResponseEndChanceTime(false);
            }
        }
        else
        {
            StaticGameVarbs.ChanceTime = null;

            if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneChanceTime")
            {
                var scene = Toolbox.Get<SceneManager>().CurrentScene as SceneChanceTime;
                scene.ResponseEndChanceTime(true);
            }
        }
    }
    #endregion

    #region    ユーザー招待関連

    private void SendCampaignCodeResponse(ReqID reqId, JsonNode Params)
    {
        // The CampaignCode object is searched for under the front GUI panel. The server's message
        // is passed on for both outcomes, and only a missing object is logged; a missing
        // CampaignCodeUI component is passed over silently.
        GameObject panel = Toolbox.Get<GarbezaScreenManager>().GetPanel(GarbezaScreenManager.Layer.FrontGUI);
        GameObject target = Utility.FindGameObjectInChildren(panel, "CampaignCode");
        if (target != null)
        {
            CampaignCodeUI ui = null;
            if (Utility.ComponentNullCheck<CampaignCodeUI>(target, out ui))     // 招待コード入力.
            {
                if (IsErrorParams(Params))
                {
                    ui.ResponsedCodeSend(false, Params["message"].Get<string>());
                }
                else
                {
                    ui.ResponsedCodeSend(true, Params["message"].Get<string>());
                }
            }
        }
        else
        {
            Console.LogError("SendCampaignCodeResponse: CampaignCodeUI is Not Found.", true);
        }
    }
    #endregion

    #region    マルチ用ロビー関連

    private void LobbyNameResponse(ReqID reqId, JsonNode Params)
    {
        // An error or a null name leaves LobbyName as the empty string; otherwise the server's
        // name is stored.
        if (IsErrorParams(Params) || Params["name"].Get<object>() == null)
        {
            PhotonManager.Instance.LobbyName = string.Empty;
        }
        else
        {
            PhotonManager.Instance.LobbyName = Params["name"].Get<string>();
        }

        if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiSelectCharacter")
        {
            // The multi character-select scene is cast to SceneSelectCharacter and goes ahead with
            // SceneChange(true) whether or not the request failed, while the PvP map select is
            // told the actual outcome.
            var scene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectCharacter;
            scene.SceneChange(true);
        }
        else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "ScenePvPMapSelect")
        {
            var scene = Toolbox.Get<SceneManager>().CurrentScene as ScenePvPMapSelect;
            if (IsErrorParams(Params))
            {
                scene.ConnResponsedLobbyName(false);
            }
            else
            {
                scene.ConnResponsedLobbyName(true);
            }
        }
    }

    private void LobbyNamesResponse(ReqID reqId, JsonNode Params)
    {
        // LobbyNames is replaced with a new list filled from "names" in order, and the array's
        // Count is re-read on each pass.
        PhotonManager.Instance.LobbyNames = new List<string>();
        for (int i = 0; i < Params["names"].Count; ++i)
        {
            PhotonManager.Instance.LobbyNames.Add(Params["names"][i].Get<string>());
        }
        // Character select again moves on unconditionally, while the PvP matching scene receives
        // the error state of the reply.
        if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiSelectCharacter")
        {
            var scene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectCharacter;
            scene.SceneChange(true);
        }
        else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "ScenePvPSelectMatching")
        {
            var scene = Toolbox.Get<SceneManager>().CurrentScene as ScenePvPSelectMatching;
            if (IsErrorParams(Params))
            {
                scene.ConnResponsedTransitionSerchOpponent(false);
            }
            else
            {
                scene.ConnResponsedTransitionSerchOpponent(true);
            }
        }
    }

    /// <summary>
    /// The reply to a lobby state update is accepted without being read or acted on.
    /// </summary>
    private void SendLobbyStateResponse(ReqID reqId, JsonNode Params)
    {
    }
    //----------------------------------------
    #endregion


    //----------------------------------------
    #region    バージョンアップ
    private void VersionUpInfoResponse(ReqID reqId, JsonNode Params)
    {
        // The server message is shown in a dialog with one button whose click runs OutSideLinkURL.
        // The same system text is used for okText and the button label.
        string msg = Params["message"].Get<string>();
        string okText = SystemText.GetText("txt_sys_0020");
        bool isMultiDialogFinished = false;
        // Formatting with "{0}" returns msg itself, or an empty string when msg is null.
        string message = string.Format("{0}", msg);
        string[] btnTexts = new string[] { SystemText.GetText("txt_sys_0020") };
        System.Action[] onClkActions = new System.Action[]
            {
                OutSideLinkURL
            };

        // OutsideUrl is updated only when outSideUrl is present and non-empty; otherwise the
        // previously stored value stays.
        if (Params["outSideUrl"].Get<object>() != null)
        {
            string getOutsideLinkURL = Params["outSideUrl"].Get<string>();
            if (getOutsideLinkURL != string.Empty)
            {
                StaticGameVarbs.OutsideUrl = getOutsideLinkURL;
            }
        }

        Toolbox.Get<MessageBoxManager>().SetActive(okText, message, 22, btnTexts, onClkActions, isMultiDialogFinished, closedCallback: null, buttonActionType: MessageBoxManager.MsBtnActionType.Always);
        // If a screen fade is still under way when the dialog opens, it is resumed with
        // FadeType.NoneSelected and no callback.
        if (ScreenMaskFade.IsFading())
        {
            ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);
        }
    }
    //----------------------------------------
    #endregion
}
