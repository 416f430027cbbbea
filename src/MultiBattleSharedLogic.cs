/*
 * Turns the server's battle JSON into a BattleData, then into a StageInfo with a cell grid, and
 * finally into character controllers and unit managers registered for a multiplayer battle.
 * CreateBattleData runs first. MakeBattleStage reads its Map, Quest, Player and Enemys and fetches
 * grid JSON through a caller-supplied loader. MakeBattlePlayers and MakeBattleEnemies look
 * characters up by the 1-based number used as StageInfo keys, and SetAbilityRate needs both
 * managers filled. The host flag in StaticGameVarbs decides which JSON side is local and whether
 * castles are mirrored. Pandora and item box data travel as Photon Hashtables built and read by
 * paired key helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using UnityEngine;
using MiniJSON;
using JsonFx.Json;
using ExitGames.Client.Photon;
using System.Text.RegularExpressions;
using nsRouteSearch;

/// <summary>
/// The class holds no fields; every method is static. The only shared state it reads is
/// StaticGameVarbs (play type, selected stage, host flag), so the same input can give different
/// results on the host and guest clients.
/// </summary>
public static class MultiBattleSharedLogic
{
	// ステータス文字列配列からバトルで必要となるステータスを生成 ***********************
	public static BattleData CreateBattleData(JsonNode Params)
	{
		// Every JsonNode read below uses Get<long> or Get<string> with no presence check, except
		// for tutorial, quest id, fEvent and skill. Integer values arrive as long and are narrowed
		// with (int) casts, which wrap silently on overflow in C#'s default unchecked context.
		BattleData battleData = new BattleData();
		
		// The root is viewed as a plain IDictionary only to test for the optional tutorial key;
		// without it, battleData.Tutorial is left unset.
		var castDict = Params.Get<System.Collections.IDictionary>();
		if( castDict.Contains("tutorial") == true )
		{
			battleData.Tutorial = new TutorialInfo();
			// The tutorial states are read as long and cast to int; the partner model id is stored
			// as the raw string.
			battleData.Tutorial.PartnerCharaModelId = Params["tutorial"]["partnerCharaModel"].Get<string>();
			battleData.Tutorial.AbilityState = (int)Params["tutorial"]["ability"].Get<long>();
			battleData.Tutorial.PandoraState = (int)Params["tutorial"]["pandora"].Get<long>();
			battleData.Tutorial.SightState = (int)Params["tutorial"]["sight"].Get<long>();
		}

		// クエストデータ
		JsonNode eventVerQuest = Params["quest"];
		// jsonDict exists so the optional "id" key can be tested before the quest-only fields
		// below are read.
		var jsonDict = eventVerQuest.Get<System.Collections.IDictionary>();

		battleData.Quest = new QuestData();
		battleData.Quest.Age = (AgeType)(int)eventVerQuest["age"].Get<long>();
		battleData.Quest.BgmId = eventVerQuest["bgmId"].Get<string>();
		// Any nonzero sight value enables sight; only 0 disables it.
		battleData.Quest.SightEnabled = (eventVerQuest["sight"].Get<long>() == 0) ? false : true;
		battleData.Quest.Type   = QuestType.Battle;
		// The Get<object> null test comes first, so a missing or null fEvent keeps the default
		// Battle type instead of being read as a number. Only the value 1 selects EventBattle; for
		// example, 2 still gives Battle.
		if( eventVerQuest["fEvent"].Get<object>() != null && eventVerQuest["fEvent"].Get<long>() == 1 )
		{
			battleData.Quest.Type = QuestType.EventBattle;
		}

		// クエストIDが入っている場合はクエストの情報を取得
		if( jsonDict.Contains("id") == true )
		{
			// These four fields and the summon order list are read only when the quest carries an
			// id; otherwise they keep their defaults, and MakeBattleStage later passes whatever
			// SummonOrderList holds to SetEnemySummonTurn.
			battleData.Quest.Id = (int)eventVerQuest["id"].Get<long>();
			battleData.Quest.fEnemyRivive = (int)eventVerQuest["fEnemyRevive"].Get<long>();
			battleData.Quest.AiChangeTimer = (int)eventVerQuest["aiTimer"].Get<long>();
			battleData.Quest.NormaTime = (int)eventVerQuest["normaTime"].Get<long>();

			JsonNode summonOrderList = eventVerQuest["summonOrderList"];
			int summonOrderListCount = summonOrderList.Count;
			// The array is sized to the JSON list, so an empty list yields a zero-length array,
			// not null.
			battleData.Quest.SummonOrderList = new int[summonOrderListCount];
			for( int i = 0; i < summonOrderListCount; ++i )
			{
				battleData.Quest.SummonOrderList[i] = (int)summonOrderList[i].Get<long>();
			}
		}

		// 	ステージ(マップ)データ
		battleData.Map = new BattleFieldMapData();
		// The map model id drives three derived values: the route asset id and grid asset id come
		// from the helpers below, and its difficulty digit later feeds StageInfo.SetMapId.
		battleData.Map.ModelId                   = Params["map"]["modelId"].Get<string>();

		// Example: a model id "abc_x2y" has difficulty digit 2, which gives route id "abc_b" and
		// grid id "abc_b_g".
		battleData.Map.RouteAssetId              = GetConvertRouteId(battleData.Map.ModelId);
		battleData.Map.GridAssetId               = GetConvertGridInfoId(battleData.Map.ModelId);
		// The heart, item box and Pandora box models are fixed here rather than read from the
		// JSON.
		battleData.Map.HeartModelId              = GameConst.HEART_MODEL;
		battleData.Map.ItemBoxModelId            = "obj3010";
		battleData.Map.PandoraBoxModelId         = "obj3020";

		float f1, f2, f3;
		// Coordinates arrive as strings and are parsed with the invariant culture, so a "."
		// decimal point works on any device locale. Because of &&, a failure on x skips y and z
		// and leaves StartCoordinate unchanged.
		if( float.TryParse(Params["map"]["startCoordinate"]["x"].Get<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out f1) &&
		    float.TryParse(Params["map"]["startCoordinate"]["y"].Get<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out f2) &&
		    float.TryParse(Params["map"]["startCoordinate"]["z"].Get<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out f3) )
		{
			battleData.Map.StartCoordinate           = new Vector3( f1, f2, f3 );
		}
		// The same rule as the start point applies: all three parts must parse or EndCoordinate is
		// left untouched. f1 to f3 are only reused scratch variables.
		if( float.TryParse(Params["map"]["endCoordinate"]["x"].Get<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out f1) &&
		    float.TryParse(Params["map"]["endCoordinate"]["y"].Get<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out f2) &&
		    float.TryParse(Params["map"]["endCoordinate"]["z"].Get<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out f3) )
		{
			battleData.Map.EndCoordinate = new Vector3( f1, f2, f3 );
		}

		// パンドラのデータ
		battleData.Pandora = new BattlePandoraBoxData();
		// The grid's y value is stored in the Vector3 z component, with y set to 0;
		// MakePandoraBoxData reads it back from .z.
		int x = (int)Params["pandorasBox"]["grid"]["x"].Get<long>();
		int y = (int)Params["pandorasBox"]["grid"]["y"].Get<long>();
		battleData.Pandora.PandoraBoxGrid = new Vector3(x, 0, y);

		battleData.Pandora.PandoraBoxes = new List<PandoraBoxData>();
		JsonNode pandoraBoxesNode = Params["pandorasBox"]["list"];
		// The list is indexed with string keys "0", "1" and so on, built from i, so it is treated
		// as an object keyed by position; keys 0 to Count - 1 are expected.
		for( int i = 0, iMax = pandoraBoxesNode.Count; i < iMax; i++)
		{
			string index = i.ToString();
			PandoraBoxData pandoraData = new PandoraBoxData();
			pandoraData.BoxId     = (int)Params["pandorasBox"]["list"][index]["boxId"].Get<long>();
			pandoraData.GroupId   = (int)Params["pandorasBox"]["list"][index]["groupId"].Get<long>();
			pandoraData.Category  = (int)Params["pandorasBox"]["list"][index]["category"].Get<long>();
			pandoraData.Target    = (int)Params["pandorasBox"]["list"][index]["target"].Get<long>();
			pandoraData.CharaCount = (int)Params["pandorasBox"]["list"][index]["charaCount"].Get<long>();
			pandoraData.UnitCount = (int)Params["pandorasBox"]["list"][index]["unitCount"].Get<long>();
			pandoraData.Result    = (int)Params["pandorasBox"]["list"][index]["result"].Get<long>();
			// Power and Duration are parsed from strings; on a failed parse the field keeps its
			// default rather than throwing.
			if (float.TryParse(Params["pandorasBox"]["list"][index]["power"].Get<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out f1))
			{
				pandoraData.Power = f1;
			}
			if (float.TryParse(Params["pandorasBox"]["list"][index]["duration"].Get<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out f2))
			{
				pandoraData.Duration = f2;
			}
			pandoraData.GoodBad   = (int)Params["pandorasBox"]["list"][index]["goodBad"].Get<long>();
			pandoraData.EffectName = Params["pandorasBox"]["list"][index]["effectName"].Get<string>();
			pandoraData.SoundId =  Params["pandorasBox"]["list"][index]["seId"].Get<string>();
			pandoraData.Message = Params["pandorasBox"]["list"][index]["message"].Get<string>();
			// Boxes keep JSON order; MakePandoraBoxData later numbers its keys by this list index.
			battleData.Pandora.PandoraBoxes.Add( pandoraData );
		}

		// 自鯖データと敵鯖データを入れる
		string playerNodeName = "player";
		// By default the JSON sides are named player and enemy; only multiplayer PvP with a
		// selected stage switches to host and guest naming.
		string enemyNodeName = "enemy";
		if (StaticGameVarbs.SelectStageData != null)
		{
			if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp)
			{
				// Each client maps its own role to index 0: the host reads "host" as its player
				// and the guest reads "guest". Both clients therefore see themselves as Player and
				// the other as Enemys.
				if (StaticGameVarbs.IsMultiPlayerHost)
				{
					playerNodeName = "host";
					enemyNodeName = "guest";
				}
				else
				{
					playerNodeName = "guest";
					enemyNodeName = "host";					
				}
			}
		}
		// Index 0 is always the local side and index 1 the opposing side. This index is later cast
		// to BattleSide and picks Player or Enemys at the end of the loop.
		string[] playerEnemyKeys = new string[] {playerNodeName, enemyNodeName};
		for (int i = 0; i < playerEnemyKeys.Length; ++i)
		{
			BattleSideInObjectData bsio = new BattleSideInObjectData();
			
			// Castle integers come as numbers, but PosX and PosY come as strings parsed with the
			// invariant culture; a failed parse leaves the position at its default.
			JsonNode castleNode						= Params[playerEnemyKeys[i]]["castle"];
			bsio.Castle						 		= new CastleData();
			bsio.Castle.ModelId						= castleNode["modelId"].Get<string>();
			bsio.Castle.Level						= (int)castleNode["lv"].Get<long>();
			bsio.Castle.MaxHp						= (int)castleNode["hp"].Get<long>();
			bsio.Castle.Defense						= (int)castleNode["def"].Get<long>();
			if (float.TryParse(castleNode["posX"].Get<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out f1))
			{
				bsio.Castle.PosX = f1;
			}
			if (float.TryParse(castleNode["posY"].Get<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out f2))
			{
				bsio.Castle.PosY = f2;
			}
			
			JsonNode heartNode						= Params[playerEnemyKeys[i]]["heart"];
			bsio.Heart								= new HeartMachineData();
			// The heart machine model is a constant; every other heart field is copied from the
			// JSON.
			bsio.Heart.ModelId						= GameConst.HEART_MACHINE_MODEL;
			bsio.Heart.DefCarry						= (int)heartNode["defCarry"].Get<long>();
			bsio.Heart.BuildCost					= (int)heartNode["cost"].Get<long>();
			bsio.Heart.BuildTimeSec					= (int)heartNode["time"].Get<long>();
			bsio.Heart.MaxHp						= (int)heartNode["hp"].Get<long>();
			bsio.Heart.OneSecPlusHearts				= (int)heartNode["oneSecPlus"].Get<long>();
			bsio.Heart.Defense						= (int)heartNode["defense"].Get<long>();
			
			bsio.Characters                          = new List<CharaStatusData>();
			JsonNode characterNode                   = Params[playerEnemyKeys[i]]["characters"];
			// characters is indexed by integer, unlike the string-keyed pandora list. Its order is
			// kept and fixes each character's 1-based Index.
			for( int charaIndex = 0, iMax = characterNode.Count; charaIndex < iMax; charaIndex++)
			{
				CharaStatusData charaStatusData = new CharaStatusData();
				// User data is read only for the local side (i == 0); for the opposing side User
				// is never assigned here.
				if (i == 0)
				{
					charaStatusData.User			  = new UserStatusData();
					charaStatusData.User.UserID		  = characterNode[charaIndex]["user"]["uId"].Get<string>();
					charaStatusData.User.Level		  = (int)characterNode[charaIndex]["user"]["uLv"].Get<long>();
					charaStatusData.User.Name		  = characterNode[charaIndex]["user"]["uName"].Get<string>();
					charaStatusData.User.Nice		  = (int)characterNode[charaIndex]["user"]["nice"].Get<long>();
					charaStatusData.User.NiceEnable   = (int)characterNode[charaIndex]["user"]["niceEnable"].Get<long>();
					charaStatusData.User.PhotonId = (int)characterNode[charaIndex]["user"]["photonId"].Get<long>();
				}

				charaStatusData.Chara                             = new CharacterData();
				// The loop index becomes the side directly, so the BattleSide values numbered 0
				// and 1 must stay aligned with this order; MakeCharacterSet branches on this
				// field.
				charaStatusData.Chara.BattleSide								= (BattleSide)i;
				charaStatusData.Chara.Id                          = (int)characterNode[charaIndex]["chara"]["Id"].Get<long>();
				// Index is 1-based: the first character gets 1. MakeBattleStage keys its
				// dictionaries with the same i + 1, and MakeBasicBattlePlayer and
				// MakeBasicBattleEnemy subtract 1 to get back into this list.
				charaStatusData.Chara.Index	                      = charaIndex + 1;
				charaStatusData.Chara.Name						  = characterNode[charaIndex]["chara"]["name"].Get<string>();
				charaStatusData.Chara.ModelId                     = characterNode[charaIndex]["chara"]["modelId"].Get<string>();
				// Icon names are derived by suffix; for example, model "abc" gives "abc_icn".
				charaStatusData.Chara.IconName					  = charaStatusData.Chara.ModelId + "_icn";
				charaStatusData.Chara.Level                       = (int)characterNode[charaIndex]["chara"]["lv"].Get<long>();
				charaStatusData.Chara.Luck                        = (int)characterNode[charaIndex]["chara"]["luck"].Get<long>();
				// Speed is sent in tenths, so 25 becomes 2.5f; the int cast happens before the
				// multiply.
				charaStatusData.Chara.RunSpeed                    = (int)characterNode[charaIndex]["chara"]["speed"].Get<long>() * 0.1f;
				charaStatusData.Chara.Outlook                     = (int)characterNode[charaIndex]["chara"]["fov"].Get<long>();
				charaStatusData.Chara.AiType                      = (BaseParameter.AIType)(int)characterNode[charaIndex]["chara"]["ai"].Get<long>();
				charaStatusData.Chara.ReviveCost                  = (int)characterNode[charaIndex]["chara"]["revivCost"].Get<long>();
				charaStatusData.Chara.ReviveInterval              = (int)characterNode[charaIndex]["chara"]["revivInterval"].Get<long>();
				charaStatusData.Chara.SummonInterval              = (int)characterNode[charaIndex]["chara"]["summonInterval"].Get<long>();
				
				GridPosFormat startGrid = new GridPosFormat();
				// The start grid has x, y and a height h; MakeBattleStage uses only x and y for
				// start points.
				startGrid.x                   = (int)characterNode[charaIndex]["chara"]["startGrid"]["x"].Get<long>();
				startGrid.y                   = (int)characterNode[charaIndex]["chara"]["startGrid"]["y"].Get<long>();
				startGrid.h                   = (int)characterNode[charaIndex]["chara"]["startGrid"]["h"].Get<long>();
				charaStatusData.Chara.StartPos = startGrid;
				
				charaStatusData.Chara.DropId                      = (int)characterNode[charaIndex]["chara"]["dropItem"].Get<long>();
				charaStatusData.Chara.SummonMax                   = (int)characterNode[charaIndex]["chara"]["summonMax"].Get<long>();
				charaStatusData.Chara.PatrolGrid = new List<GridPosFormat>();

				JsonNode moveGridNode             = characterNode[charaIndex]["chara"]["moveGrid"];
				int moveGridCount = moveGridNode.Count;				
				// Patrol points are kept in JSON order; an empty moveGrid gives an empty but
				// non-null PatrolGrid.
				for( int gridIndex = 0; gridIndex < moveGridCount; gridIndex++ )
				{
					GridPosFormat grid = new GridPosFormat();
					grid.x       = (int)characterNode[charaIndex]["chara"]["moveGrid"][gridIndex]["x"].Get<long>();
					grid.y       = (int)characterNode[charaIndex]["chara"]["moveGrid"][gridIndex]["y"].Get<long>();
					grid.h       = (int)characterNode[charaIndex]["chara"]["moveGrid"][gridIndex]["h"].Get<long>();
					charaStatusData.Chara.PatrolGrid.Add( grid);
				}
				
				charaStatusData.Chara.TrackingCharaId             = (int)characterNode[charaIndex]["chara"]["trackingCharaId"].Get<long>();
				
				charaStatusData.Weapon                            = new WeaponData();
				charaStatusData.Weapon.Id                         = (int)characterNode[charaIndex]["weapon"]["Id"].Get<long>();
				charaStatusData.Weapon.ModelId                    = characterNode[charaIndex]["weapon"]["modelId"].Get<string>();
				charaStatusData.Weapon.Level                      = (int)characterNode[charaIndex]["weapon"]["lv"].Get<long>();
				charaStatusData.Weapon.Rarity                     = (int)characterNode[charaIndex]["weapon"]["rarity"].Get<long>();
				charaStatusData.Weapon.Luck                       = (int)characterNode[charaIndex]["weapon"]["luck"].Get<long>();
				charaStatusData.Weapon.NowAttack                  = (int)characterNode[charaIndex]["weapon"]["atk"].Get<long>();
				charaStatusData.Weapon.Range                      = (int)characterNode[charaIndex]["weapon"]["atkRange"].Get<long>();
				charaStatusData.Weapon.RangeType                  = (WeaponParameter.RangeType)(int)characterNode[charaIndex]["weapon"]["atkRangeType"].Get<long>();
				charaStatusData.Weapon.AttackType                 = (WeaponParameter.AttackType)(int)characterNode[charaIndex]["weapon"]["atkType"].Get<long>();
				charaStatusData.Weapon.AttackSpanFrame            = (int)characterNode[charaIndex]["weapon"]["atkInterval"].Get<long>();
				charaStatusData.Weapon.UnitId                     = (int)characterNode[charaIndex]["weapon"]["unitId"].Get<long>();
				charaStatusData.Weapon.AtkEffectId                = characterNode[charaIndex]["weapon"]["atkEffId"].Get<string>();
				charaStatusData.Weapon.SelfEffectId               = characterNode[charaIndex]["weapon"]["selfEffId"].Get<string>();
				// 武器タイプの取得はモデルIDをもとに取る(_区切りの二番目の要素で判別。暫定措置)
				charaStatusData.Weapon.WeaponType                 = GetWeaponType(charaStatusData.Weapon.ModelId);

				// 追撃エフェクトは文字列の配列で持つ
				int atkEffectsCount = characterNode[charaIndex]["weapon"]["atkEffects"].Count;
				// AtkEffects is assigned only when at least one effect exists, so with an empty
				// list it keeps whatever WeaponData starts with.
				if (0 < atkEffectsCount )
				{
					List<string> effects = new List<string>();
					for( int effectsIndex = 0; effectsIndex < atkEffectsCount; effectsIndex++ )
					{
						effects.Add( characterNode[charaIndex]["weapon"]["atkEffects"][effectsIndex].Get<string>()  );
					}
					charaStatusData.Weapon.AtkEffects = effects.ToArray();
				}
			
				// SpAtk is always created, but its TargetSizeList and PowerList are created only
				// when their JSON lists are non-empty.
				charaStatusData.Weapon.SpAtk                      = new SpAtkData();
				charaStatusData.Weapon.SpAtk.Id                   = (int)characterNode[charaIndex]["weapon"]["spAtk"]["Id"].Get<long>();
				charaStatusData.Weapon.SpAtk.Type                 = (SpAtkData.SpAtkType)(int)characterNode[charaIndex]["weapon"]["spAtk"]["type"].Get<long>();

				var targetSizeList                                = characterNode[charaIndex]["weapon"]["spAtk"]["targetSize"];
				int targetListCount = targetSizeList.Count;
				if( 0 < targetListCount )
				{
					charaStatusData.Weapon.SpAtk.TargetSizeList = new List<UnitData.SIZE>();
					for( int index = 0; index < targetListCount; ++index )
					{
						charaStatusData.Weapon.SpAtk.TargetSizeList.Add( (UnitData.SIZE)(int)targetSizeList[index].Get<long>() );
					}
				}
				var powerList = characterNode[charaIndex]["weapon"]["spAtk"]["power"];
				int powerListCount = powerList.Count;
				if( 0 < powerListCount )
				{
					charaStatusData.Weapon.SpAtk.PowerList = new List<float>();
					for( int index = 0; index < powerListCount; ++index )
					{
						float power;
						// A power string that fails to parse is skipped, so PowerList can end up
						// shorter than the JSON list, and its indices then no longer match
						// TargetSizeList position for position.
						if( float.TryParse(powerList[index].Get<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out power))
						{
							charaStatusData.Weapon.SpAtk.PowerList.Add(power);
						}
					}					
				}
				
				charaStatusData.Unit                              = new UnitData();
				charaStatusData.Unit.Id                           = (int)characterNode[charaIndex]["unit"]["unitId"].Get<long>();
				charaStatusData.Unit.ModelId                      = characterNode[charaIndex]["unit"]["modelId"].Get<string>();
				// Size is taken from the second underscore part of the model id via GetUnitSize,
				// not from the JSON; an id without an underscore counts as SMALL.
				charaStatusData.Unit.IconId						  = charaStatusData.Unit.ModelId + "_icn";
				charaStatusData.Unit.Size						  = GetUnitSize(charaStatusData.Unit.ModelId);
				charaStatusData.Unit.Attack                       = (int)characterNode[charaIndex]["unit"]["atk"].Get<long>();
				charaStatusData.Unit.Defense                      = (int)characterNode[charaIndex]["unit"]["def"].Get<long>();
				charaStatusData.Unit.Hp                           = (int)characterNode[charaIndex]["unit"]["hp"].Get<long>();
				// Unit speed uses the same tenths scaling as the character run speed.
				charaStatusData.Unit.RunSpeed                     = (int)characterNode[charaIndex]["unit"]["speed"].Get<long>() * 0.1f;
				if (float.TryParse(characterNode[charaIndex]["unit"]["atkSpeedRate"].Get<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out f1))
				{
					charaStatusData.Unit.AttackSpeedRate = f1;
				}
				charaStatusData.Unit.AttackType                   = (WeaponParameter.AttackType)(int)characterNode[charaIndex]["unit"]["atkType"].Get<long>();
				charaStatusData.Unit.ShadowScale                  = (int)characterNode[charaIndex]["unit"]["shadow"].Get<long>();
				charaStatusData.Unit.SummonFrame                  = (int)characterNode[charaIndex]["unit"]["summonTime"].Get<long>();
				charaStatusData.Unit.SummonCost                   = (int)characterNode[charaIndex]["unit"]["cost"].Get<long>();
				charaStatusData.Unit.AtkEffectId                  = characterNode[charaIndex]["unit"]["atkEffId"].Get<string>();
				charaStatusData.Unit.SelfEffectId                 = characterNode[charaIndex]["unit"]["selfEffId"].Get<string>();
				charaStatusData.Unit.AtkSoundId                   = characterNode[charaIndex]["unit"]["atkSeName"].Get<string>();
				
				int selfEffCarry = (int)characterNode[charaIndex]["unit"]["selfEffCarry"].Get<long>();
				
				var unitAtkPowerList = characterNode[charaIndex]["unit"]["unitSpAtk"]["power"];
				int unitAtkListCount = unitAtkPowerList.Count;
				// The compatibility object is created only when the power list is non-empty. Each
				// index pairs power[i] with size[i] read at the same index, so the size list is
				// expected to be at least as long as the power list.
				if( 0 < unitAtkListCount )
				{
					charaStatusData.Unit.CompatibilityAttack            = new UnitData.CompatibilityAttackData();
					charaStatusData.Unit.CompatibilityAttack.PowerList = new List<float>();
					charaStatusData.Unit.CompatibilityAttack.TargetList = new List<UnitData.SIZE>();
					
					for( int index = 0; index < unitAtkListCount; ++index )
					{
						float unitPower;
						// A power that fails to parse is dropped while its size is still added, so
						// PowerList and TargetList can differ in length.
						if( float.TryParse(unitAtkPowerList[index].Get<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out unitPower ))
						{
							charaStatusData.Unit.CompatibilityAttack.PowerList.Add( unitPower );
						}
						int unitTargetSize = (int)characterNode[charaIndex]["unit"]["unitSpAtk"]["size"][index].Get<long>();
						charaStatusData.Unit.CompatibilityAttack.TargetList.Add( (UnitData.SIZE)unitTargetSize );
					}					
				}
				
				var unitDefPowerList = characterNode[charaIndex]["unit"]["unitSpDef"]["power"];
				int unitDefListCount = unitDefPowerList.Count;
				// The defense lists follow the same pairing and parse rule as the attack lists
				// above, applied to unitSpDef.
				if( 0 < unitDefListCount)
				{
					charaStatusData.Unit.CompatibilityDefense = new UnitData.CompatibilityDefenseData();
					charaStatusData.Unit.CompatibilityDefense.PowerList = new List<float>();
					charaStatusData.Unit.CompatibilityDefense.TargetList = new List<UnitData.SIZE>();
					
					for( int index = 0; index < unitDefListCount; ++index )
					{
						float unitPower;
						if( float.TryParse(unitDefPowerList[index].Get<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out unitPower))
						{
							charaStatusData.Unit.CompatibilityDefense.PowerList.Add( unitPower );
						}
						int unitTargetSize = (int)characterNode[charaIndex]["unit"]["unitSpDef"]["size"][index].Get<long>();
						charaStatusData.Unit.CompatibilityDefense.TargetList.Add( (UnitData.SIZE)unitTargetSize );
					}					
				}
				
				// Costume and its Ability are always created for every character, so the Ability
				// later handed to AbilitySetter is non-null for data built here.
				charaStatusData.Costume                           	  = new CostumeData();
				charaStatusData.Costume.Id                            = (int)characterNode[charaIndex]["costume"]["Id"].Get<long>();
				charaStatusData.Costume.ModelId                       = characterNode[charaIndex]["costume"]["modelId"].Get<string>();
				charaStatusData.Costume.Level                         = (int)characterNode[charaIndex]["costume"]["lv"].Get<long>();
				charaStatusData.Costume.Rarity                        = (int)characterNode[charaIndex]["costume"]["rarity"].Get<long>();
				charaStatusData.Costume.Luck                          = (int)characterNode[charaIndex]["costume"]["luck"].Get<long>();
				charaStatusData.Costume.NowDefense                    = (int)characterNode[charaIndex]["costume"]["def"].Get<long>();
				charaStatusData.Costume.NowHp                         = (int)characterNode[charaIndex]["costume"]["hp"].Get<long>();
				charaStatusData.Costume.Ability                       = new AbilityData();
				charaStatusData.Costume.Ability.Id                    = (int)characterNode[charaIndex]["costume"]["ability"]["Id"].Get<long>();
				charaStatusData.Costume.Ability.Name                  = characterNode[charaIndex]["costume"]["ability"]["name"].Get<string>();
				charaStatusData.Costume.Ability.IconName              = characterNode[charaIndex]["costume"]["ability"]["iconName"].Get<string>();
				charaStatusData.Costume.Ability.Target                = (int)characterNode[charaIndex]["costume"]["ability"]["target"].Get<long>();
				charaStatusData.Costume.Ability.Side                  = (int)characterNode[charaIndex]["costume"]["ability"]["side"].Get<long>();
				charaStatusData.Costume.Ability.Range                 = (int)characterNode[charaIndex]["costume"]["ability"]["range"].Get<long>();
				charaStatusData.Costume.Ability.Trigger               = (int)characterNode[charaIndex]["costume"]["ability"]["trigger"].Get<long>();
				// Ability power is a string; a failed parse leaves Power at its default.
				// SetAbilityRate later treats this value as a percentage.
				if( float.TryParse(characterNode[charaIndex]["costume"]["ability"]["power"].Get<string>() , NumberStyles.Float, CultureInfo.InvariantCulture, out f1 ))
				{
					charaStatusData.Costume.Ability.Power				    = f1;
				}
				charaStatusData.Costume.Ability.EffectParameter       = (int)characterNode[charaIndex]["costume"]["ability"]["effectParameter"].Get<long>();
				// Skill is optional: a null or missing skill node leaves Skill unset, and the
				// later steps check for null before building a CharacterSkill.
				if( characterNode[charaIndex]["skill"].Get<object>() != null )
				{
					charaStatusData.Skill										= new SkillData();
					charaStatusData.Skill.Id 									= (int)characterNode[charaIndex]["skill"]["id"].Get<long>();
					charaStatusData.Skill.Name								= characterNode[charaIndex]["skill"]["name"].Get<string>();
					charaStatusData.Skill.Detail							= characterNode[charaIndex]["skill"]["detail"].Get<string>();
					charaStatusData.Skill.WaitEffectId						= characterNode[charaIndex]["skill"]["effWaitId"].Get<string>();
					charaStatusData.Skill.AttackEffectId					= characterNode[charaIndex]["skill"]["effAtkId"].Get<string>();
					charaStatusData.Skill.DamageEffectId					= characterNode[charaIndex]["skill"]["effDmgId"].Get<string>();
					charaStatusData.Skill.WaitSeId						    = characterNode[charaIndex]["skill"]["seWaitId"].Get<string>();
					charaStatusData.Skill.AttackSeId						    = characterNode[charaIndex]["skill"]["seAtkId"].Get<string>();
					charaStatusData.Skill.DamageSeId						    = characterNode[charaIndex]["skill"]["seDmgId"].Get<string>();
					charaStatusData.Skill.AnimeId							= characterNode[charaIndex]["skill"]["animeId"].Get<string>();
					charaStatusData.Skill.Power							    = (int)characterNode[charaIndex]["skill"]["power"].Get<long>();
					charaStatusData.Skill.Timer								= (int)characterNode[charaIndex]["skill"]["timer"].Get<long>();
					charaStatusData.Skill.Type								= (SkillType)(int)characterNode[charaIndex]["skill"]["type"].Get<long>();
					charaStatusData.Skill.Range								= (SkillRange)(int)characterNode[charaIndex]["skill"]["range"].Get<long>();
					charaStatusData.Skill.Target							= (SkillTarget)(int)characterNode[charaIndex]["skill"]["target"].Get<long>();
					charaStatusData.Skill.Absolute							= (int)characterNode[charaIndex]["skill"]["absolute"].Get<long>();
				}
				bsio.Characters.Add(charaStatusData);
			}
			
			// After the two passes, Player holds the local side and Enemys the opposing one.
			if( i == 0 )
			{
				battleData.Player = bsio;
			}
			else if( i == 1)
			{
				battleData.Enemys = bsio;
			}
		}
		return battleData;
	}
	
	// StageInfoの生成
	public static StageInfo MakeBattleStage(BattleData battleData, BattleMode battleMode, Func<string, JsonNode>makeGridJson )
	{
		// StageInfo is built from BattleData alone, apart from the grid JSON fetched through
		// makeGridJson. CreateBattleData must have filled Map, Quest, Player and Enemys first.
		StageInfo stage = new StageInfo();
		string mapname = battleData.Map.ModelId;
		// The map id is the difficulty digit from the model name, or 1 when the name has no
		// underscore.
		stage.SetMapId(GetMapDiff(mapname));
		stage.SetAgeType(battleData.Quest.Age);
		// Respawn is turned on only for the exact value 1.
		stage.SetRespawn(battleData.Quest.fEnemyRivive == 1 ? true : false);
		stage.SetEnemySummonTurn(battleData.Quest.SummonOrderList);
				
		Dictionary<int, StageInfo.StageCharacter> playerDict = new Dictionary<int, StageInfo.StageCharacter>();
		Dictionary<int,Point> playerPosDict = new Dictionary<int, Point>();
		int charaCount = battleData.Player.Characters.Count;
		
		// Keys are i + 1, matching Chara.Index, so MakeBattlePlayers later passes the same number
		// to MakeBasicBattlePlayer.
		for( int i = 0; i < charaCount; i++ )
		{
			StageInfo.StageCharacter stageCharacter = MakeCharacterSet( battleData.Player.Characters[i], battleMode );
			
			playerDict.Add( i + 1, stageCharacter);
			// Start points drop the height h and keep only x and y.
			int px = battleData.Player.Characters[i].Chara.StartPos.x;
			int py = battleData.Player.Characters[i].Chara.StartPos.y;
			playerPosDict.Add( i + 1, new Point( px, py ) );
		}
		stage.SetStagePlayerDictionary(playerDict);
		stage.SetPlayerNum(playerDict.Count);
		stage.SetPlayerStartGridDictionary(playerPosDict);
		
		stage.SetPlayerCastleModelName(battleData.Player.Castle.ModelId);
		stage.SetPlayerCastleHp(battleData.Player.Castle.MaxHp);
		stage.SetPlayerCastleDef(battleData.Player.Castle.Defense);
		
		Dictionary<int, StageInfo.StageCharacter> enemyDict = new Dictionary<int, StageInfo.StageCharacter>();
		Dictionary<int, Point> enemyPosDict = new Dictionary<int, Point>();
		Dictionary<int, int> enemySummonDict = new Dictionary<int, int>();
		charaCount = battleData.Enemys.Characters.Count;
		
		for( int i = 0; i < charaCount; i++ )
		{
			StageInfo.StageCharacter stageCharacter = MakeCharacterSet(battleData.Enemys.Characters[i], battleMode );
			
			enemyDict.Add(i + 1, stageCharacter);
			int px = battleData.Enemys.Characters[i].Chara.StartPos.x;
			int py = battleData.Enemys.Characters[i].Chara.StartPos.y;
			enemyPosDict.Add( i + 1, new Point (px, py ) );
			
			// Only the enemy side gets a summon-limit dictionary; it is keyed the same way as the
			// others.
			int summonMax = battleData.Enemys.Characters[i].Chara.SummonMax;
			enemySummonDict.Add( i + 1, summonMax );
			
		}
		stage.SetStageEnemyDictionary(enemyDict);
		stage.SetEnemyNum(enemyDict.Count);
		stage.SetEnemyStartGridDictionary(enemyPosDict);
		stage.SetEnemySummonMaxNumDictionary(enemySummonDict);
		
		stage.SetEnemyCastleModelName(battleData.Enemys.Castle.ModelId);
		stage.SetEnemyCastleHp(battleData.Enemys.Castle.MaxHp);
		stage.SetEnemyCastleDef(battleData.Enemys.Castle.Defense);
		
		// These respawn, summon and Pandora spawn values are fixed here and do not come from
		// BattleData.
		stage.SetEnemyRespawnSpanFrame(300);
		stage.SetEnemyRespawnCost(50);
		stage.SetEnemySummonSpanFrame(90);
		stage.SetPandoraSpawnNum(1);
		stage.SetPandoraSpawnRate(100);

		// makeGridJson receives the grid asset id (for example "abc_b_g") and must return its
		// parsed JSON. MakeGridFormatJson may swap castle data in it before the cells are
		// converted into Grid objects.
		List<GridPosFormat> gridList = MakeGridFormatJson( makeGridJson.Invoke( battleData.Map.GridAssetId ), battleMode);
		List<Grid> mapGridList = MakeGridFormatList( gridList );
		stage.SetMapGridList( mapGridList );
		
		return stage;
	}
	
	// グリッド情報の生成
	public static string GetConvertGridInfoId( string mapModelName )
	{
        // Appends "_g" to the route id, so grid ids follow route ids; for example, "abc_c" becomes
        // "abc_c_g".
        return string.Format("{0}_g", GetConvertRouteId (mapModelName));
	}
	
	// ルート名からマップの難易度を取得
	public static int GetMapDiff( string mapModelName )
	{
		// Splits on underscores and reads the single character at position 1 of the second part;
		// for example, "abc_x3" gives part "x3" and difficulty 3.
		string[] splitArray = new string[]{"_"};
		string[] splitMapModelNameArray = mapModelName.Split ( splitArray, System.StringSplitOptions.None );
		// Names with no underscore default to difficulty 1. A second part shorter than two
		// characters makes Substring throw, and a non-digit there makes int.Parse throw.
		if ( splitMapModelNameArray.Length < 2 ) {
			return 1;
		}
		return int.Parse( splitMapModelNameArray[1].Substring (1, 1 ) );
	}
	
	// 戦闘用マップを読み込み
	public static string GetConvertRouteId( string mapModelName )
	{
		// 難易度によって読み込む戦闘用マップを変更しているだけの雑な処理
		int mapDifficult = GetMapDiff (mapModelName);
		string mapDiffString = string.Empty;
		// Only difficulties 1 to 3 map to a suffix (_a, _b, _c); any other digit leaves the suffix
		// empty, so "abc_x5" yields just "abc".
		switch (mapDifficult) {
			case 1:
				mapDiffString = "_a";
				break;
			case 2:
				mapDiffString = "_b";
				break;
			case 3:
				mapDiffString = "_c";
				break;
		}
		
		string[] splitArray = new string[]{"_"};
		string[] splitMapModelNameArray = mapModelName.Split ( splitArray, System.StringSplitOptions.None );
		// Names without an underscore are returned unchanged. Otherwise only the first part is
		// kept and everything after it is dropped; for example, "abc_x1_z" gives "abc_a".
		if ( splitMapModelNameArray.Length < 2 ) {
			return mapModelName;
		}
		return splitMapModelNameArray[0] + mapDiffString;
	}
	
	// Modelidから武器タイプを取得dish_h_001
	public static WeaponType GetWeaponType(string modelId)
	{
		string[] splitArray = new string[]{"_"};
		// Only the second underscore-separated part matters, and it must be exactly one of the
		// listed letters. "abc_s_001" gives Sword, while "abc_sw_001" or "abc" gives None.
		string[] splitModelIdArray = modelId.Split( splitArray, System.StringSplitOptions.None );
		if (splitModelIdArray.Length < 2 )
		{
			return WeaponType.None;
		}

		switch (splitModelIdArray[1])
		{
			case "s": //sword"
				return WeaponType.Sword;
			case "b": //bow"
				return WeaponType.Bow;
			case "g": //gun"
				return WeaponType.Gun;
			case "h": //hammer"
				return WeaponType.Hammer;
			case "l": //lance"
				return WeaponType.Lance;
			case "w": //wand"
				return WeaponType.Wand;
			default:
				return WeaponType.None;
		}
	}

	public static UnitData.SIZE GetUnitSize(string modelId)
	{
		// Uses the same parsing rule as GetWeaponType but with size letters. SMALL is the fallback
		// both for ids without an underscore and for unknown letters; for example, "abc_l" gives
		// LAEGE and "abc_x" gives SMALL.
		string[] splitArray = new string[]{"_"};
		string[] splitModelIdArray = modelId.Split( splitArray, System.StringSplitOptions.None );
		if (splitModelIdArray.Length < 2 )
		{
			return UnitData.SIZE.SMALL;
		}
		
		switch (splitModelIdArray[1])
		{
			case "s": //small"
				return UnitData.SIZE.SMALL;
			case "m": //middle"
				return UnitData.SIZE.MIDDLE;
			case "l": //large"
				return UnitData.SIZE.LAEGE;
			default:
				return UnitData.SIZE.SMALL;
		}
	}

	// キャラステータスの生成
	public static StageInfo.StageCharacter MakeCharacterSet( CharaStatusData a_characterStatusData, BattleMode battleMode )
	{
		// Player-side characters use MakePlayer and every other side uses MakeEnemy, based on the
		// BattleSide set in CreateBattleData.
		CharacterParameter charaParameter;
		if( a_characterStatusData.Chara.BattleSide == BattleSide.Player )
		{
			charaParameter = CharacterParameter.MakePlayer( a_characterStatusData );
		}else{
			charaParameter = CharacterParameter.MakeEnemy( a_characterStatusData );
		}
		
		WeaponParameter weaponParameter = WeaponParameter.Make( a_characterStatusData.Weapon );
		StageInfo.StageCharacter stageCharacter = new StageInfo.StageCharacter();
		
		// Id is the 1-based Chara.Index, the same number used as the StageInfo dictionary key.
		stageCharacter.SetId( a_characterStatusData.Chara.Index );
		stageCharacter.SetParameter( charaParameter );
		stageCharacter.SetWeaponParameter( weaponParameter );
		// Unit size is derived again from the unit model id rather than copied from Unit.Size;
		// both come from GetUnitSize, so they agree.
		stageCharacter.SetUnitSize( GetUnitSize( a_characterStatusData.Unit.ModelId) );
		stageCharacter.SetAiType( charaParameter.GetAIType() );

		// Characters without a skill get no CharacterSkill at all.
		if( a_characterStatusData.Skill != null )
		{
			CharacterSkill characterSkill = SkillSetter( a_characterStatusData.Skill );
			stageCharacter.SetCharacterSkill( characterSkill );
		}
		
		return stageCharacter;
	}
	
	public static CharacterSkill SkillSetter( SkillData skillData )
	{
		// Copies the SkillData fields into a new CharacterSkill through its setters; Name, Detail
		// and Target are not copied.
		CharacterSkill skill = new CharacterSkill();
		skill.SetSkillId( skillData.Id );
		skill.SetWaitEffectId( skillData.WaitEffectId );
		skill.SetAttackEffectId( skillData.AttackEffectId );
		skill.SetDamageEffectId( skillData.DamageEffectId );
		skill.SetSkillAnimName( skillData.AnimeId );
		skill.SetPower( skillData.Power );
		skill.SetTimer( skillData.Timer );
		skill.SetSkillType( skillData.Type );
		skill.SetSkillRange( skillData.Range );
		
		skill.SetWaitSeId( skillData.WaitSeId );
		skill.SetAttackSeId( skillData.AttackSeId );
		skill.SetDamageSeId( skillData.DamageSeId );
		skill.SetAbsolute( skillData.Absolute );
		return skill;
	}
	
	public static CharacterAbility AbilitySetter( AbilityData abilityData )
	{
		// Enum fields are plain int casts, so the numeric codes from the data must match the enum
		// numbering; an unmatched code yields an undefined enum value rather than an error.
		return new CharacterAbility()
		{
			Id          = abilityData.Id,
			Name        = abilityData.Name,
			IconId      = abilityData.IconName,
			Target      = (AbilityTarget)abilityData.Target,
			Side        = (BattleSide)abilityData.Side,
			Range       = abilityData.Range,
			Trigger     = (AbilityTrigger)abilityData.Trigger,
			Power       = abilityData.Power,
			Description = abilityData.Detail,
			Param       = (AbilityEffectParam)abilityData.EffectParameter,
		};		
	}
	

	private static int GetIndex( int x, int y, int width)
	{
		// Row-major cell index: with width 10, cell (3, 2) maps to 3 + 2 * 10 = 23. The same
		// formula keys MakeGridFormatDict and every lookup in MakeGridFormatJson.
		return x + (y * width);
	}
	
	// サーバーより取得したグリッド情報を生成
	private static List<GridPosFormat> MakeGridFormatJson(JsonNode ParsedJson, BattleMode battleMode)
	{
		// Only a non-host client in PvP or GvG mirrors the data, so on each client castlePlayer
		// describes its own castle; the host and other modes use the data as-is.
		if (StaticGameVarbs.IsMultiPlayerHost == false)
		{
			// 対戦・ギルド戦の場合はお城の位置を入れ替え
			if ( battleMode == BattleMode.PvP || 
				battleMode == BattleMode.GvG )
			{
				// The castle lists are swapped in the node's dictionary before the loops below
				// read castlePlayer and castleEnemy, so this step must stay ahead of them.
				var cp = ParsedJson["castlePlayer"].Get<object>();
				ParsedJson.Get<Dictionary<string, object>>()["castlePlayer"] = ParsedJson["castleEnemy"].Get<object>();
				ParsedJson.Get<Dictionary<string, object>>()["castleEnemy"] = cp;

				// ハートマシュも入れ替える
				foreach (JsonNode node in ParsedJson["hMachine"])
				{
					// Heart machine sides flip 0 to 1 and anything else to 0, matching the castle
					// swap.
					node.Get<Dictionary<string, object>>()["side"] =  node["side"].Get<long >() == 0 ? 1L : 0L;
				}
			}
		}
		// Logs the whole grid JSON after any swap.
		Debug.Log( MiniJSON.Json.Serialize(ParsedJson.Get<object>() ));
		int mapWidth  = (int)ParsedJson["mapWidth"].Get<long>();
		int mapHeight = (int)ParsedJson["mapHeight"].Get<long>();
		// Starts from a full width * height grid of default cells, so cells not named in any list
		// below stay flat (h 0), on side Unknown and with all flags false.
		Dictionary<int,GridPosFormat> gridList = MakeGridFormatDict(mapWidth, mapHeight);

		JsonNode heartList = ParsedJson["heart"];
		int length = heartList.Count;
		// Each list below finds its cell by GetIndex with mapWidth; a coordinate whose index is
		// not in the dictionary makes the indexer throw KeyNotFoundException.
		for(int i = 0; i < length; i++){
			
			int x = (int)heartList[i]["x"].Get<long>();
			int y = (int)heartList[i]["y"].Get<long>();
			int h = (int)heartList[i]["h"].Get<long>();
			// Lists are applied in order (hearts, heart machines, castles, ponds, stairs, hills,
			// pandora). A cell named in several lists keeps the last h written, while its flags
			// accumulate.
			gridList[GetIndex (x,y,mapWidth)].x = x;
			gridList[GetIndex (x,y,mapWidth)].y = y;
			gridList[GetIndex (x,y,mapWidth)].h = h;
			gridList[GetIndex (x,y,mapWidth)].IsStrayHeart = true;
		}
				
		JsonNode hMachineList = ParsedJson["hMachine"];
		length = hMachineList.Count;
		for(int i = 0; i < length; i++){
			
			int x = (int)hMachineList [i]["x"].Get<long>();
			int y = (int)hMachineList [i]["y"].Get<long>();
			int h = (int)hMachineList [i]["h"].Get<long>();
			gridList[GetIndex (x,y,mapWidth)].x = x;
			gridList[GetIndex (x,y,mapWidth)].y = y;
			gridList[GetIndex (x,y,mapWidth)].h = h;
			// A heart machine's side comes from the JSON number, which was already flipped above
			// on a mirroring client.
			gridList[GetIndex (x,y,mapWidth)].Side = (BattleSide)(int)hMachineList [i]["side"].Get<long>();
			gridList[GetIndex (x,y,mapWidth)].IsHeartMachine = true;
		}
		
		JsonNode castlePlayerList = ParsedJson["castlePlayer"];
		length = castlePlayerList.Count;
		for( int i = 0; i < length; i++ )
		{
			int x = (int)castlePlayerList[i]["x"].Get<long>();
			int y = (int)castlePlayerList[i]["y"].Get<long>();
			int h = (int)castlePlayerList[i]["h"].Get<long>();
			
			// Only the value 1 marks the castle's center cell; the other cells of the castle get
			// only IsCastle.
			bool isCenter = (int)castlePlayerList[i]["isCenter"].Get<long>() == 1 ? true : false;
			gridList[GetIndex (x,y,mapWidth)].x = x;
			gridList[GetIndex (x,y,mapWidth)].y = y;
			gridList[GetIndex (x,y,mapWidth)].h = h;
			// Side is assigned from the list the cell came from, not from the JSON.
			gridList[GetIndex (x,y,mapWidth)].Side = BattleSide.Player;
			gridList[GetIndex (x,y,mapWidth)].IsCastle = true;
			if (isCenter)
			{
				gridList[GetIndex (x,y,mapWidth)].IsCastleCenter = true;
			}
		}
		
		JsonNode castleEnemyList = ParsedJson["castleEnemy"];
		length = castleEnemyList.Count;
		for( int i = 0; i < length; i++ )
		{
			int x = (int)castleEnemyList[i]["x"].Get<long>();
			int y = (int)castleEnemyList[i]["y"].Get<long>();
		    int h = (int)castleEnemyList[i]["h"].Get<long>();
			
			bool isCenter = (int)castleEnemyList[i]["isCenter"].Get<long>() == 1 ? true : false;
			gridList[GetIndex (x,y,mapWidth)].x = x;
			gridList[GetIndex (x,y,mapWidth)].y = y;
			gridList[GetIndex (x,y,mapWidth)].h = h;
			gridList[GetIndex (x,y,mapWidth)].Side = BattleSide.Enemys;
			gridList[GetIndex (x,y,mapWidth)].IsCastle = true;
			if (isCenter)
			{
				gridList[GetIndex (x,y,mapWidth)].IsCastleCenter = true;
			}
		}
		
		JsonNode pondList = ParsedJson["pond"];
		length = pondList.Count;
		for( int i = 0; i < length; i++ )
		{
			int x = (int)pondList[i]["x"].Get<long>();
			int y = (int)pondList[i]["y"].Get<long>();
			int h = (int)pondList[i]["h"].Get<long>();

			gridList[GetIndex (x,y,mapWidth)].x = x;
			gridList[GetIndex (x,y,mapWidth)].y = y;
			gridList[GetIndex (x,y,mapWidth)].h = h;
			gridList[GetIndex (x,y,mapWidth)].IsPond = true;
		}
		
		JsonNode stairList = ParsedJson["stairs"];
		length = stairList.Count;
		for( int i = 0; i < length; i++ )
		{
			int x = (int)stairList[i]["x"].Get<long>();
			int y = (int)stairList[i]["y"].Get<long>();
			int h = (int)stairList[i]["h"].Get<long>();

			gridList[GetIndex (x,y,mapWidth)].x = x;
			gridList[GetIndex (x,y,mapWidth)].y = y;
			gridList[GetIndex (x,y,mapWidth)].h = h;
			gridList[GetIndex (x,y,mapWidth)].IsStair = true;
		}
		
		JsonNode hillList = ParsedJson["hills"];
		length = hillList.Count;
		for( int i = 0; i < length; i++ )
		{
			int x = (int)hillList[i]["x"].Get<long>();
			int y = (int)hillList[i]["y"].Get<long>();
			int h = (int)hillList[i]["h"].Get<long>();
			
			gridList[GetIndex (x,y,mapWidth)].x = x;
			gridList[GetIndex (x,y,mapWidth)].y = y;
			// Hills set only the height and raise no flag.
			gridList[GetIndex (x,y,mapWidth)].h = h;
		}
		
		JsonNode pandoraList = ParsedJson["pandora"];
		length = pandoraList.Count;
		
		for( int i = 0; i < length; i++ )
		{
			int x = (int)pandoraList[i]["x"].Get<long>();
			int y = (int)pandoraList[i]["y"].Get<long>();
			int h = (int)pandoraList[i]["h"].Get<long>();
			gridList[GetIndex (x,y,mapWidth)].x = x;
			gridList[GetIndex (x,y,mapWidth)].y = y;
			gridList[GetIndex (x,y,mapWidth)].h = h;
			// Pandora cells get both the box flag and the spawn flag.
			gridList[GetIndex (x,y,mapWidth)].IsPandoraBox = true;
			gridList[GetIndex (x,y,mapWidth)].IsPandoraSpawn = true;
		}
		
		// The dictionary values become the list, so callers get one entry per cell of the map.
		return new List<GridPosFormat>( gridList.Values);
	}
	
	private static Dictionary<int,GridPosFormat> MakeGridFormatDict(int width,int height)
	{
		Dictionary<int, GridPosFormat> gridFormat;
        gridFormat = new Dictionary<int, GridPosFormat>();

		// Cells are created with x in the outer loop and y in the inner loop, each keyed by
		// GetIndex(x, y, width); a zero width or height yields an empty grid.
		for (int x = 0; x < width; x++) {
			for (int y = 0; y < height; y++) {
					GridPosFormat grid = new GridPosFormat();
					grid.x = x;
					grid.y = y;
					grid.h = 0;
					grid.Side = BattleSide.Unknown;
					grid.Cost = 0;
					grid.IsCastle = false;
					grid.IsCastleCenter = false;
					grid.IsStair = false;
					grid.IsStrayHeart = false;
					grid.IsHeartMachine = false;
					grid.IsPond = false;
					grid.IsPandoraSpawn = false;
					grid.IsPandoraBox = false;
					gridFormat.Add( GetIndex(x, y, width), grid );

			}
		}
		return gridFormat;
	}
	
	// サーバーから取得したグリッド位置情報をバトルで使用するグリッドクラスに変換
	private static Grid ConvertGridFormatClass(GridPosFormat gridFormat)
	{
		// A field-for-field copy: h becomes Level and Side becomes BattleSide, while Cost is not
		// carried over.
		return new Grid()
		{
			X                = gridFormat.x,
			Y                = gridFormat.y,
			Level            = gridFormat.h,
			BattleSide       = gridFormat.Side,
			IsCastle         = gridFormat.IsCastle,
			IsCastleCenter   = gridFormat.IsCastleCenter,
			IsStair          = gridFormat.IsStair,
			IsStrayHeart     = gridFormat.IsStrayHeart,
			IsHeartMachine   = gridFormat.IsHeartMachine,
			IsPond           = gridFormat.IsPond,
			IsPandoraBox     = gridFormat.IsPandoraBox,
			IsPandoraSpawn   = gridFormat.IsPandoraSpawn,

		};
	}
	
	// バトルで使用するのグリッドクラスのリストにグリッドフォーマットのリストを変換
	private static List<Grid> MakeGridFormatList(List<GridPosFormat> gridList)
	{
		// The output keeps the order of the incoming list.
		List<Grid> mapGridList = new List<Grid>();
		foreach (GridPosFormat gridFormat in gridList)
		{
			mapGridList.Add(ConvertGridFormatClass(gridFormat));
		}
		return mapGridList;
	}
	
	// プレイヤー・ユニットの生成
	public static void MakeBattlePlayers(BattleData battleData, StageInfo stageInfo, BaseGridMap gridMap, MultiBattleCharacterManager playerManager, MultiBattleUnitManager unitManager, BattleMode battleMode)
	{
		// Each StageInfo player entry is built with its dictionary key as the character number,
		// which MakeBasicBattlePlayer uses for the start grid, the manager slots and the
		// BattleData index.
		Dictionary<int, StageInfo.StageCharacter> playerDict = stageInfo.GetStagePlayerDictionary();
		
		foreach( var kvp in playerDict )
		{
			MakeBasicBattlePlayer(battleData, kvp.Value, stageInfo, gridMap, kvp.Key, playerManager, unitManager, battleMode);
		}
	}
	
	public static void MakeBasicBattlePlayer(BattleData battleData, StageInfo.StageCharacter chara, StageInfo stageInfo, BaseGridMap gridMap, int no, MultiBattleCharacterManager playerManager, MultiBattleUnitManager unitManager, BattleMode battleMode )
	{
		// ステータスを取得
		CharacterParameter charaParameter = (CharacterParameter)chara.GetParameter();
		// The start grid comes from StageInfo by number; the previous grid is seeded one cell to
		// the +x side, so it never equals the current cell at spawn.
		charaParameter.SetGridPosition( stageInfo.GetPlayerStartGridDictionary()[no]);
		charaParameter.SetPrevGridPosition( new Point(charaParameter.GetGridPosition().x + 1, charaParameter.GetGridPosition().y));
		
		// no - 1 converts the 1-based number back to a list index; a number with no matching
		// BattleData entry throws.
		UnitData unitData = battleData.Player.Characters[no - 1].Unit;
		SkillData skillData = battleData.Player.Characters[no - 1].Skill;
		AbilityData abilityData = battleData.Player.Characters[no - 1].Costume.Ability;
		
		// キャラクターを作成
		MultiBattleCharacterController charaController = new MultiBattleCharacterController();
		charaController.battleMode = battleMode;
		charaController.battleSide = BattleSide.Player;
		// Grid x maps to world X and grid y to world Z, with height 0.
		float gridCenterPosX = gridMap.GetGridCenterPositionX( charaParameter.GetGridPosition().x );
		float gridCenterPosY = gridMap.GetGridCenterPositionY( charaParameter.GetGridPosition().y );
		charaController.position = new Vector3(gridCenterPosX, 0.0f, gridCenterPosY);
		
		// 武器を設定
		WeaponParameter weapon = chara.GetWeaponParameter();

		charaController.SetMyNo( no );
		charaController.SetCharacterParameter( charaParameter );
		charaController.SetWeaponParameter( weapon );
		
		// スキルを設定
		if( skillData != null )
		{
			// Player characters get their skill and ability whenever present, unlike enemies,
			// which get them only in PvP and GvG.
			CharacterSkill skill = SkillSetter( skillData );
			charaController.SetCharacterSkill( skill );
		}
		
		// アビリティを設定
		if( abilityData != null )
		{
			CharacterAbility ability = AbilitySetter( abilityData );
			charaController.SetCharacterAbility( ability );			
		}
		
		// キャラクターマネージャに登録
		playerManager.SetCharacterParameter( no, charaParameter );
		playerManager.SetCharacterController( no, charaController );
		playerManager.SetCharacterWeapon( no, weapon );
		
		// ユニットを設定
		MultiBattleIndividualUnitManager iuManager = unitManager.GetIndividualUnitManager( no );
		// The unit manager is told the character's start cell as a simple-map index, and then gets
		// its UnitData before Initialize is called; these steps run in this order.
		iuManager.UpdataCharacterPositionGrid( gridMap.GetSimpleMap().GetIndex(charaParameter.GetGridPosition().x, charaParameter.GetGridPosition().y ));
		
		iuManager.unitData = unitData;
		iuManager.Initialize();
	}
	
	public static void MakeBasicBattleEnemy(BattleData battleData, StageInfo.StageCharacter chara, StageInfo stageInfo, BaseGridMap gridMap, int no, MultiBattleCharacterManager enemyManager, MultiBattleUnitManager unitManager, BattleMode battleMode )
	{
		// ステータスを取得
		CharacterParameter charaParameter = (CharacterParameter)chara.GetParameter();
		// Mirrors MakeBasicBattlePlayer, but reads the enemy start grid and the Enemys list and
		// marks the controller as Enemys.
		charaParameter.SetGridPosition( stageInfo.GetEnemyStartGridDictionary()[no]);
		charaParameter.SetPrevGridPosition( new Point(charaParameter.GetGridPosition().x + 1, charaParameter.GetGridPosition().y));
		
		UnitData unitData       = battleData.Enemys.Characters[no - 1].Unit;
		SkillData skillData     = battleData.Enemys.Characters[no - 1].Skill;
		AbilityData abilityData = battleData.Enemys.Characters[no - 1].Costume.Ability;
		
		// キャラクターを作成
		MultiBattleCharacterController charaController = new MultiBattleCharacterController();
		charaController.battleMode = battleMode;
		charaController.battleSide = BattleSide.Enemys;
		float gridCenterPosX       = gridMap.GetGridCenterPositionX( charaParameter.GetGridPosition().x );
		float gridCenterPosY       = gridMap.GetGridCenterPositionY( charaParameter.GetGridPosition().y );
		charaController.position   = new Vector3(gridCenterPosX, 0.0f, gridCenterPosY);

		// 武器を設定
		WeaponParameter weapon = chara.GetWeaponParameter();

		charaController.SetMyNo( no );
		charaController.SetCharacterParameter( charaParameter );
		charaController.SetWeaponParameter( weapon );

		// Skill and ability are attached to enemies only in PvP and GvG; in other modes enemy
		// controllers get neither.
		if (battleMode == BattleMode.PvP || battleMode == BattleMode.GvG )
		{
			if( skillData != null )
			{
				CharacterSkill skill = SkillSetter( skillData );
				charaController.SetCharacterSkill( skill );
			}
			
			// アビリティを設定
			if( abilityData != null )
			{
				CharacterAbility ability = AbilitySetter( abilityData );
				charaController.SetCharacterAbility( ability );			
			}
		}
		
		// キャラクターマネージャに登録
		enemyManager.SetCharacterParameter( no, charaParameter );
		enemyManager.SetCharacterController( no, charaController );
		enemyManager.SetCharacterWeapon( no, weapon );
		
		
		// ユニットを設定
		MultiBattleIndividualUnitManager iuManager = unitManager.GetIndividualUnitManager( no );
		iuManager.UpdataCharacterPositionGrid( gridMap.GetSimpleMap().GetIndex( charaParameter.GetGridPosition().x, charaParameter.GetGridPosition().y ));
	
		iuManager.unitData = unitData;
		iuManager.Initialize();
	}

	// 敵の生成
	public static void MakeBattleEnemies(BattleData battleData, StageInfo stageInfo, BaseGridMap gridMap, MultiBattleCharacterManager enemyManager,
	                                    MultiBattleUnitManager unitManager, BattleMode battleMode)
	{
		// Runs the same loop as MakeBattlePlayers over the enemy dictionary.
		Dictionary<int, StageInfo.StageCharacter> enemyDict = stageInfo.GetStageEnemyDictionary();
		
		foreach( var kvp in enemyDict )
		{
			MakeBasicBattleEnemy(battleData, kvp.Value, stageInfo, gridMap, kvp.Key, enemyManager, unitManager, battleMode);
		}
	}
	/// <summary>
	/// Turns an ability value given in percent into an additive offset: 110 gives 0.1, 100 gives 0
	/// and 95 gives -0.05.
	/// </summary>
	private static float ConvertAbilityPower(float power)
	{
		// 効果値は、効果点をパーセント値にしたうえで100%分は引く
		return (power / 100.0f) - 1.0f;
	}

	public static void SetAbilityRate(MultiBattleCharacterManager characterManager, MultiBattleUnitManager unitManager)
	{
		// ユニットごとの能力補正は、以下のようになっています。

		// ・攻撃力(NowAttack)
		// ・防御力(NowDefense)
		// ・HP(NowHp)
		// ・走力(NowRunSpeed)
		// ・召喚速度(SummonSpeed)


		// 能力補正値
		// デバフは下記のように変換されて入っています。パーセンテージ値に換算
		// 95..-5%
		// 90..-10%
		// 85..-15%
		float abilityPowerRateSmall             = 1.0f; // ユニット単体計算でいいためユニットサイズごとに持たせる
		float abilityDefenseRateSmall           = 1.0f; // ユニット単体計算でいいためユニットサイズごとに持たせる
		float abilityHpRateSmall                = 1.0f; // ユニット単体計算でいいためユニットサイズごとに持たせる
		float abilityRunSpeedRateSmall          = 1.0f; // ユニット単体計算でいいためユニットサイズごとに持たせる
		float abilitySummonSpeedRateSmall       = 1.0f; // ユニット単体計算でいいためユニットサイズごとに持たせる
		float abilityPowerRateMiddle            = 1.0f; // ユニット単体計算でいいためユニットサイズごとに持たせる
		float abilityDefenseRateMiddle          = 1.0f; // ユニット単体計算でいいためユニットサイズごとに持たせる
		float abilityHpRateMiddle               = 1.0f; // ユニット単体計算でいいためユニットサイズごとに持たせる
		float abilityRunSpeedRateMiddle         = 1.0f; // ユニット単体計算でいいためユニットサイズごとに持たせる
		float abilitySummonSpeedRateMiddle      = 1.0f; // ユニット単体計算でいいためユニットサイズごとに持たせる
		float abilityPowerRateLarge             = 1.0f; // ユニット単体計算でいいためユニットサイズごとに持たせる
		float abilityDefenseRateLarge           = 1.0f; // ユニット単体計算でいいためユニットサイズごとに持たせる
		float abilityHpRateLarge                = 1.0f; // ユニット単体計算でいいためユニットサイズごとに持たせる
		float abilityRunSpeedRateLarge          = 1.0f; // ユニット単体計算でいいためユニットサイズごとに持たせる
		float abilitySummonSpeedRateLarge       = 1.0f; // ユニット単体計算でいいためユニットサイズごとに持たせる

		// Rates start at 1.0 per size and ability offsets are added to them. For example, two +10%
		// attack abilities targeting SMALL give 1.0 + 0.1 + 0.1 = 1.2 for every SMALL unit of this
		// manager's characters.
		Dictionary<int, MultiBattleCharacterController> characterControllerDict =
			characterManager.GetCharacterControllerDictionary_();
		
		foreach (var kvpChara in characterControllerDict)
		{
			// A character with no ability adds nothing, but its units still receive the computed
			// rates in the second pass.
			CharacterAbility charaAbility = kvpChara.Value.GetCharacterAbility();
			if( charaAbility == null )
			{
				continue;
			}
			bool isApply = false;
			UnitData.SIZE boardUnitSize = UnitData.SIZE.SMALL;
			// キャラが所持しているキャラユニットを取得する
			MultiBattleIndividualUnitManager iuManager = unitManager.GetIndividualUnitManager(kvpChara.Key);
			
			// キャラが対象としているユニットを探す
			foreach (var kvpBoard in characterControllerDict)
			{
				// An ability applies if any character in the same manager, including its owner,
				// has a unit of the targeted size; the search stops at the first match. Targets
				// other than the three unit sizes never match.
				MultiBattleIndividualUnitManager boardIuManager = unitManager.GetIndividualUnitManager(kvpBoard.Key);
				
				// Each character's unit size is read from its unit controller under key 1, so
				// every individual unit manager must hold that entry.
				if (charaAbility.Target == AbilityTarget.LUnit && boardIuManager.unitControllerDict[1].unitManager.unitData.Size == UnitData.SIZE.LAEGE)
				{
					// キャラがLユニット対象の能力を持っていて、味方にLユニットを持つキャラがいる場合
					boardUnitSize = UnitData.SIZE.LAEGE;
					isApply = true;
				}else if (charaAbility.Target == AbilityTarget.MUnit && boardIuManager.unitControllerDict[1].unitManager.unitData.Size == UnitData.SIZE.MIDDLE)
				{
					boardUnitSize = UnitData.SIZE.MIDDLE;
					isApply = true;
				}else if (charaAbility.Target == AbilityTarget.SUnit && boardIuManager.unitControllerDict[1].unitManager.unitData.Size == UnitData.SIZE.SMALL)
				{
					boardUnitSize = UnitData.SIZE.SMALL;
					isApply = true;
				}
				
				if (isApply)
				{
					break;
				}
			}
			
			// boardUnitSize always equals the targeted size, so the offset lands in that size's
			// bucket. A matching ability counts once, even when several characters carry that
			// size.
			if (isApply )
			{
				// 探したキャラのユニットを強化
				
				// キャラが対象としているユニットの特性補正を決定する
				
				float conveatedPower = ConvertAbilityPower(charaAbility.Power); //計算された実際のパワー
				
				// Effect params other than these five change nothing.
				switch (charaAbility.Param)
				{
					case AbilityEffectParam.Attack:
						switch (boardUnitSize)
						{
							case UnitData.SIZE.SMALL:
								abilityPowerRateSmall += conveatedPower;
								break;
							case UnitData.SIZE.MIDDLE:
								abilityPowerRateMiddle += conveatedPower;
								break;
							case UnitData.SIZE.LAEGE:
								abilityPowerRateLarge += conveatedPower;
								break;
						}
						break;
					case AbilityEffectParam.Defense:
						switch (boardUnitSize)
						{
							case UnitData.SIZE.SMALL:
								abilityDefenseRateSmall += conveatedPower;
								break;
							case UnitData.SIZE.MIDDLE:
								abilityDefenseRateMiddle += conveatedPower;
								break;
							case UnitData.SIZE.LAEGE:
								abilityDefenseRateLarge += conveatedPower;
								break;
						}
						break;
					case AbilityEffectParam.Hp:
						switch (boardUnitSize)
						{
							case UnitData.SIZE.SMALL:
								abilityHpRateSmall += conveatedPower;
								break;
							case UnitData.SIZE.MIDDLE:
								abilityHpRateMiddle += conveatedPower;
								break;
							case UnitData.SIZE.LAEGE:
								abilityHpRateLarge += conveatedPower;
								break;
						}
						break;
					case AbilityEffectParam.RunSpeed:
						switch (boardUnitSize)
						{
							case UnitData.SIZE.SMALL:
								abilityRunSpeedRateSmall += conveatedPower;
								break;
							case UnitData.SIZE.MIDDLE:
								abilityRunSpeedRateMiddle += conveatedPower;
								break;
							case UnitData.SIZE.LAEGE:
								abilityRunSpeedRateLarge += conveatedPower;
								break;
						}
						break;
					case AbilityEffectParam.SummonSpeed:
						switch (boardUnitSize)
						{
							case UnitData.SIZE.SMALL:
								abilitySummonSpeedRateSmall += conveatedPower;
								break;
							case UnitData.SIZE.MIDDLE:
								abilitySummonSpeedRateMiddle += conveatedPower;
								break;
							case UnitData.SIZE.LAEGE:
								abilitySummonSpeedRateLarge += conveatedPower;
								break;
						}
						break;
				}
			}
		}

		// In the second pass all units of a character get the rates of their own size bucket, so
		// the rates are shared across the whole manager and not tied to the character that owns
		// the ability.
		foreach (var kvpChara in characterControllerDict)
		{
			MultiBattleIndividualUnitManager iuManager = unitManager.GetIndividualUnitManager(kvpChara.Key);
			// キャラクターが持っているユニットが対象
			Dictionary<int, MultiBattleUnitController> unitControllerList = iuManager.unitControllerDict;
			
			// ユニットに対してユニット効果を更新する処理
			switch (iuManager.unitControllerDict[1].unitManager.unitData.Size)
			{
				case UnitData.SIZE.SMALL:
					foreach (var unitController in unitControllerList)
					{
						unitController.Value.AbilityPowerRate        = abilityPowerRateSmall;
						unitController.Value.AbilityDefenseRate      = abilityDefenseRateSmall;
						unitController.Value.AbilityHpRate           = abilityHpRateSmall;
						unitController.Value.AbilityRunSpeedRate     = abilityRunSpeedRateSmall;
						unitController.Value.AbilitySummonSpeedRate  = abilitySummonSpeedRateSmall;
					}
					break;
					
				case UnitData.SIZE.MIDDLE:
					foreach (var unitController in unitControllerList)
					{
						unitController.Value.AbilityPowerRate        = abilityPowerRateMiddle;
						unitController.Value.AbilityDefenseRate      = abilityDefenseRateMiddle;
						unitController.Value.AbilityHpRate           = abilityHpRateMiddle;
						unitController.Value.AbilityRunSpeedRate     = abilityRunSpeedRateMiddle;
						unitController.Value.AbilitySummonSpeedRate  = abilitySummonSpeedRateMiddle;
					}
					break;
					
				case UnitData.SIZE.LAEGE:
					foreach (var unitController in unitControllerList)
					{
						unitController.Value.AbilityPowerRate        = abilityPowerRateLarge;
						unitController.Value.AbilityDefenseRate      = abilityDefenseRateLarge;
						unitController.Value.AbilityHpRate           = abilityHpRateLarge;
						unitController.Value.AbilityRunSpeedRate     = abilityRunSpeedRateLarge;
						unitController.Value.AbilitySummonSpeedRate  = abilitySummonSpeedRateLarge;
					}
					break;
			}
		}
	}
	
	// パスファインディング用データの生成
	public static ShortTable MakeTableWithStringArray( string[] a_data )
	{
		// The header must contain "x<width>,y<height>,ver<number>"; Match searches anywhere in the
		// line, and a header without it returns null. For example, "x3,y2,ver1" gives width 3 and
		// height 2.
		Match matchPattern = Regex.Match( a_data[0], @"x(\d{1,}),y(\d{1,}),ver(\d{1,})" );
		if( !matchPattern.Success )
		{
			return null;
		}
		
		int widthNum = int.Parse( matchPattern.Groups[1].Value );
		int heightNum = int.Parse( matchPattern.Groups[2].Value );
		// sqNum is the cell count, and the table holds one value for every pair of cells. For a 3
		// by 2 map the data is 6 lines of 6 values, 36 shorts in all.
		int sqNum = widthNum * heightNum;
		
		List<short> dataList = new List<short>();
		
		for( int i = 0; i < sqNum; i++ )
		{
			// Line i + 1 holds the row for cell i. Fewer lines or values than needed throws an
			// index error, and a non-numeric or out-of-range value makes short.Parse throw.
			string [] numList = a_data[i + 1].Split(',');
			for( int j = 0; j < sqNum ; j++ )
			{
				short num = short.Parse( numList[j] );
				dataList.Add( num );
			}
		}

		// dataList holds the rows one after another in file order; ShortTable gets the width, the
		// height and this flat list.
		return new ShortTable( widthNum, heightNum, dataList );
	}
	
	// パンドラBOX.鯖情報アイテムボックの情報を作る/////////////////////////////////
    public static string GetCustomPropStringValue(Hashtable customProp, string key)
    {
    	// A missing key and a stored null both read as an empty string; any other value is cast to
    	// string, which throws if the stored object has another type.
    	if (customProp.ContainsKey(key) == false)    { return String.Empty;}
    	
        object val = customProp[key];
        if (val == null)                             { return String.Empty;}
        
        return (string)val;
    }
	
	public static int GetCustomPropIntValue(Hashtable customProp, string key)
	{
    	// Missing or null reads as 0. The (int) cast unboxes, so a value stored as another numeric
    	// type, such as long, throws InvalidCastException rather than converting.
    	if (customProp.ContainsKey(key) == false)    { return 0;}
    	
        object val = customProp[key];
        if (val == null)                             { return 0;}
        
        return (int)val;
    }
	
	public static float GetCustomPropFloatValue(Hashtable customProp, string key)
	{
    	// The same unboxing rule applies to float: a value stored as double or int throws instead
    	// of converting, and missing or null gives 0.
    	if (customProp.ContainsKey(key) == false)    { return 0.0f;}
    	
        object val = customProp[key];
        if (val == null)                             { return 0.0f;}
        
        return (float)val;
    }
	
	
	// キー情報は短くしているので可読性が低くなっているので注意してください
	private static string MakePandoraBoxDataKeyPrefix(int index = -1)
	{
		// With no index the prefix is "b", used for the grid keys "b_gx" and "b_gy"; with an index
		// it becomes, for example, "b2".
		if (index == -1)
		{
			return "b";
		}
		else
		{
			return "b" + index.ToString();
		}
	}
	
	private static string MakeItemBoxDataKeyPrefix(int index)
	{
		// Item box keys use "i" plus the entry number, for example "i0".
		return "i" + index.ToString();
	}
	
	/// <summary>
	/// Each value selects a short key suffix. GridX and GridY are handled only by the grid key
	/// builder and the others only by the indexed builder, so passing the wrong kind gives a bare
	/// "_" suffix.
	/// </summary>
	private enum PandoraBoxKeyEnum
	{
		GridX,
		GridY,
		GoodOrBad,
		Type,
		Range,
		Power,
		CharaNum,
		UnitNum,
		Time,
		EffectName,
		Sound,
		Message
	}
	
	/// <summary>
	/// Selects the "ei" or "di" suffix for an item box entry.
	/// </summary>
	private enum ItemBoxKeyEnum
	{
		EnemyId,
		DropId
	}
	
	private static string MakePandoraBoxGridDataKey(MultiBattleSharedLogic.PandoraBoxKeyEnum keyEnum)
	{
		// Grid keys carry no index, so the table holds a single Pandora grid position.
		string key = MakePandoraBoxDataKeyPrefix();
		
		string lastKey = "_";
		switch(keyEnum)
		{
			case MultiBattleSharedLogic.PandoraBoxKeyEnum.GridX:
				lastKey += "gx";
				break;
			case MultiBattleSharedLogic.PandoraBoxKeyEnum.GridY:
				lastKey += "gy";
				break;
		}
		return key + lastKey;
	}
	
	private static string MakePandoraBoxDatakey(int index, MultiBattleSharedLogic.PandoraBoxKeyEnum keyEnum)
	{
		string key = MakePandoraBoxDataKeyPrefix( index );

		string lastKey = "_";
		// Example: index 1 with Power gives "b1_pw". The suffixes must match between
		// MakePandoraBoxData and GetPandoraBoxData, which both call this method.
		switch( keyEnum )
		{
				case MultiBattleSharedLogic.PandoraBoxKeyEnum.CharaNum:
					lastKey += "cn";
					break;
				case MultiBattleSharedLogic.PandoraBoxKeyEnum.EffectName:
					lastKey += "en";
					break;
				case MultiBattleSharedLogic.PandoraBoxKeyEnum.GoodOrBad:
					lastKey += "gb";
					break;
				case MultiBattleSharedLogic.PandoraBoxKeyEnum.Power:
					lastKey += "pw";
					break;
				case MultiBattleSharedLogic.PandoraBoxKeyEnum.Range:
					lastKey += "rn";
					break;
				case MultiBattleSharedLogic.PandoraBoxKeyEnum.Time:
					lastKey += "tm";
					break;
				case MultiBattleSharedLogic.PandoraBoxKeyEnum.Type:
					lastKey += "ty";
					break;
				case MultiBattleSharedLogic.PandoraBoxKeyEnum.UnitNum:
					lastKey += "un";
					break;
				case MultiBattleSharedLogic.PandoraBoxKeyEnum.Sound:
					lastKey += "se";
					break;
				case MultiBattleSharedLogic.PandoraBoxKeyEnum.Message:
					lastKey += "mg";
					break;
		}

		return key + lastKey;
	}
	
	private static string MakeItemBoxDatakey( int index, MultiBattleSharedLogic.ItemBoxKeyEnum keyEnum)
	{
		string key = MakeItemBoxDataKeyPrefix( index );
		
		string lastKey = "_";
		// Example: index 0 gives "i0_ei" for the enemy id and "i0_di" for the drop id.
		switch (keyEnum)
		{
			case MultiBattleSharedLogic.ItemBoxKeyEnum.EnemyId:
				lastKey += "ei";
				break;
			case MultiBattleSharedLogic.ItemBoxKeyEnum.DropId:
				lastKey += "di";
				break;
		}
		return key + lastKey;
	}

	// ハッシュテーブルの作成処理
	public static Hashtable MakePandoraBoxData(BattleData battleData)
	{
		// Builds the Pandora box payload. For an empty list "pbox" is 0 and no other keys are
		// added; otherwise "pbox" is set to 1 after all entries.
		Hashtable ht = new Hashtable();

		if (0 == battleData.Pandora.PandoraBoxes.Count)
		{
			ht.Add( "pbox", 0 );
			return ht;
		}
		
		// Grid x comes from the Vector3 x and grid y from z, where CreateBattleData stored it;
		// both are cast to int.
		ht.Add(MakePandoraBoxGridDataKey(MultiBattleSharedLogic.PandoraBoxKeyEnum.GridX), (int)battleData.Pandora.PandoraBoxGrid.x);
		ht.Add(MakePandoraBoxGridDataKey(MultiBattleSharedLogic.PandoraBoxKeyEnum.GridY), (int)battleData.Pandora.PandoraBoxGrid.z);
		
		List<PandoraBoxData> pandoraBoxes = battleData.Pandora.PandoraBoxes;
		for (int i = 0; i < pandoraBoxes.Count; ++i)
		{
			PandoraBoxData pandoraBox = pandoraBoxes[i];
			
			// Keys are numbered by list position. Some fields are stored under keys named for
			// other things: Target under Range, Duration under Time and Result under Type, and
			// GetPandoraBoxData reads them back the same way. BoxId, GroupId and Category are not
			// sent.
			ht.Add(MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.CharaNum  ), pandoraBox.CharaCount);
			ht.Add(MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.EffectName), pandoraBox.EffectName);
			ht.Add(MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.GoodOrBad ), pandoraBox.GoodBad);
			ht.Add(MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.Power     ), pandoraBox.Power);
			ht.Add(MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.Range     ), pandoraBox.Target);
			ht.Add(MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.Time      ), pandoraBox.Duration);
			ht.Add(MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.Type      ), pandoraBox.Result);
			ht.Add(MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.UnitNum   ), pandoraBox.UnitCount);
			ht.Add(MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.Sound   ), pandoraBox.SoundId);
			ht.Add(MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.Message   ), pandoraBox.Message);
		}
		
		// パンドラボックスのデータが入っていることを示すフラグ
		ht.Add( "pbox", 1);
		
		return ht;
	}
	
	public static Hashtable MakeItemBoxData(BattleData battleData)
	{
		Hashtable ht = new Hashtable();
		
		// Keyed by the enemy's Chara.Id: entries with drop id 0 are skipped, and a repeated enemy
		// id keeps the last drop id.
		Dictionary<int,int> enemyAndItemBox = new Dictionary<int, int>();
        for (int i = 0, iMax = battleData.Enemys.Characters.Count; i < iMax; i++) 
		{
			int enemyId = battleData.Enemys.Characters[i].Chara.Id;
			int dropId  = battleData.Enemys.Characters[i].Chara.DropId;
                
            if (0 == dropId) { continue;}

			enemyAndItemBox[enemyId] = dropId;
		}
		
		if( 0 == enemyAndItemBox.Count )
		{
			// With no drops the table holds only "ibox" = 0 and no entry keys, so GetItemBoxData
			// returns null for it.
			ht.Add("ibox", 0);
			return ht;
		}
		else
		{
			// Entries are renumbered from 0 in dictionary order, so the keys carry no link to the
			// enemy's list position; the enemy id travels as the value.
			int count = 0;
			foreach (KeyValuePair<int,int> kvp in enemyAndItemBox)
			{
				ht.Add( MakeItemBoxDatakey( count, MultiBattleSharedLogic.ItemBoxKeyEnum.EnemyId), kvp.Key);
				ht.Add( MakeItemBoxDatakey( count, MultiBattleSharedLogic.ItemBoxKeyEnum.DropId),  kvp.Value);
				count++;
			}
		}
			
		ht.Add("ibox", 1);

		return ht;
	}
	
	public static List<PandoraBoxData> GetPandoraBoxData(Hashtable ht)
	{
		// The presence of "b0_ty" decides whether any box data exists; a table built from an empty
		// list has only "pbox", so this returns null.
		if( false == ht.ContainsKey(MakePandoraBoxDatakey(0, MultiBattleSharedLogic.PandoraBoxKeyEnum.Type)))
		{
			return null;
		}
		
		List<PandoraBoxData> pandoraData = new List<PandoraBoxData>();
		
		// Exactly three entries are read. For indices that were never written the getters return 0
		// or empty strings, so those entries come back with default values.
		for( int i = 0; i < 3 ;  i++ )
		{
			PandoraBoxData data = new PandoraBoxData();
			data.CharaCount     = GetCustomPropIntValue(ht,   MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.CharaNum));
			data.Duration       = GetCustomPropFloatValue(ht, MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.Time));
			data.EffectName     = GetCustomPropStringValue(ht,MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.EffectName));
			data.GoodBad        = GetCustomPropIntValue(ht,   MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.GoodOrBad));
			data.Power          = GetCustomPropFloatValue(ht, MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.Power));
			data.Result         = GetCustomPropIntValue(ht,   MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.Type));
			data.Target         = GetCustomPropIntValue(ht,   MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.Range));
			data.UnitCount      = GetCustomPropIntValue(ht,   MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.UnitNum));
			data.SoundId        = GetCustomPropStringValue(ht,   MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.Sound));
			data.Message        = GetCustomPropStringValue(ht,   MakePandoraBoxDatakey(i, MultiBattleSharedLogic.PandoraBoxKeyEnum.Message));
			pandoraData.Add(data);
		}
		
		return pandoraData;
	}
	
	public static Dictionary<int, int> GetItemBoxData(BattleData battleData, Hashtable ht)
	{
		// A missing "i0_ei" means no item boxes, and the method returns null.
		if( false == ht.ContainsKey(MakeItemBoxDatakey(0, MultiBattleSharedLogic.ItemBoxKeyEnum.EnemyId)) )
		{
			return null;
		}
		
		Dictionary<int, int> enemyAndItemBoxDict = new Dictionary<int, int>();
		
		int length = battleData.Enemys.Characters.Count;
		// Keys are probed for indices 0 up to the local enemy count, since MakeItemBoxData writes
		// at most one entry per enemy of its own BattleData; a missing key reads as 0 and is
		// skipped.
		for( int i = 0; i < length; ++i )
		{
			int enemyId = GetCustomPropIntValue(ht, MakeItemBoxDatakey(i, MultiBattleSharedLogic.ItemBoxKeyEnum.EnemyId ));
			if (enemyId == 0) { continue;}
			
			int dropId = GetCustomPropIntValue(ht, MakeItemBoxDatakey(i, MultiBattleSharedLogic.ItemBoxKeyEnum.DropId));
			enemyAndItemBoxDict[enemyId] = dropId;
		}
		
		return enemyAndItemBoxDict;
	}
	
	public static Point GetPandoraBoxGrid(Hashtable ht)
	{
		// Returns (-1, -1) when no grid key was written, as for a table built from an empty
		// Pandora list.
		if( false == ht.ContainsKey(MakePandoraBoxGridDataKey(MultiBattleSharedLogic.PandoraBoxKeyEnum.GridX)) )
		{
			return new Point(-1,-1);
		}
		
		int x = GetCustomPropIntValue(ht, MakePandoraBoxGridDataKey(MultiBattleSharedLogic.PandoraBoxKeyEnum.GridX));
		int y = GetCustomPropIntValue(ht, MakePandoraBoxGridDataKey(MultiBattleSharedLogic.PandoraBoxKeyEnum.GridY));

		return new Point( x, y );
	}
	
}
