/*
 * Networked attack logic for one unit in a multiplayer battle, built on UnitController. Attack
 * runs once per attack status and returns early unless unitManager says this unit holds the attack
 * right. It then picks a target type (enemy or player character, castle, heart machine) and
 * computes damage from grid distance, unit compatibility and AbilityPowerRate. Damage on
 * enemy-side targets is sent through PhotonManager, mostly to the master client, and only by the
 * client that owns the parent character; damage on player characters is applied locally. Start
 * must run before Attack, because every Send helper reads the PhotonManager reference that Start
 * caches.
 */
using UnityEngine;

public class MultiUnitController : UnitController {
	/// <summary>
	/// Stays null until Start runs; every Send helper below dereferences it without a check.
	/// </summary>
	PhotonManager photonManager;

	public MultiUnitController() {}

	void Start () {
		// Init runs first so the base class's managers are ready before any later attack reads
		// them.
		Init();
		photonManager = PhotonManager.Instance;
	}

#region Unit→Enemyにイベント送信
	/// <summary>
	/// Unit→Enemyにダメージを与えたイベント
	/// </summary>
	/// <param name="parentId"></param>
	/// <param name="enemyNo"></param>
	/// <param name="damageBean"></param>
	void SendUnitDamageEnemyEvent(int parentId, int enemyNo, DamageInfoBean damageBean) {
		// Always routed to the master, whether or not this client is the master itself.
		SendUnitDamageEnemyEventToMaster(parentId, enemyNo, damageBean);
	}

	/// <summary>
	/// 敵キャラにダメージを与えたイベントを送るべきはMasterのみ
	/// </summary>
	/// <param name="parentId"></param>
	/// <param name="enemyNo"></param>
	/// <param name="damageBean"></param>
	void SendUnitDamageEnemyEventToMaster(int parentId, int enemyNo, DamageInfoBean damageBean) {
		// parentId comes from the caller here, unlike the castle and heart machine senders, which
		// read unitManager.parentId themselves; Attack passes unitManager.parentId, so both routes
		// carry the same owner id.
		photonManager.SendUnitDamageEnemyEventToMaster(parentId,
																		 enemyNo,
																		 damageBean);
	}
#endregion	Unit→Enemyにイベント送信

#region Unit→EnemyCastleにイベント送信
	/// <summary>
	/// Unit→Enemy Castleにダメージを与えたイベント
	/// </summary>
	/// <param name="damage"></param>
	void SendUnitDamageEnemyCastleEvent(int damage) {
		SendUnitDamageEnemyCastleEventToMaster(damage);
	}

	/// <summary>
	/// 敵のCastleにダメージを与えたイベントを送るべきはMasterのみ
	/// </summary>
	/// <param name="damage"></param>
	void SendUnitDamageEnemyCastleEventToMaster(int damage) {
		// The attacking unit's parent id goes along with the damage so the receiver knows which
		// character's units dealt it.
		photonManager.SendUnitDamageEnemyCastleEventToMaster(unitManager.parentId,
																				   damage);
	}

	void SendUnitDamageEnemyCastleEventToAll(int damage) {
	}
#endregion	Unit→EnemyCastleにイベント送信

#region Unit→PlayerCastleにイベント送信
	/// <summary>
	/// Unit→Player Castleにダメージを与えたイベント
	/// </summary>
	/// <param name="damage"></param>
	void SendUnitDamagePlayerCastleEvent(int damage) {
		// A master broadcasts straight to all clients, skipping the trip to itself; any other
		// client hands the event to the master instead.
		if(photonManager.IsMeMasterClient() == true) {
			SendUnitDamagePlayerCastleEventToAll(damage);
		}else{
			SendUnitDamagePlayerCastleEventToMaster(damage);
		}
	}

	/// <summary>
	/// プレイヤーのCastleにダメージを与えたイベントを送るべきはMasterのみ
	/// </summary>
	/// <param name="damage"></param>
	void SendUnitDamagePlayerCastleEventToMaster(int damage) {
		photonManager.SendUnitDamagePlayerCastleEventToMaster(unitManager.parentId,
		                                                                              damage);
	}

	/// <summary>
	/// Layerをいじって、Enemy Castle側に通知する必要あり
	/// Master以外から送ったEventはMasterに受け取られて、このメソッドが呼ばれる
	/// </summary>
	/// <param name="damage"></param>
	void SendUnitDamagePlayerCastleEventToAll(int damage) {
		photonManager.SendUnitDamagePlayerCastleEventToAll(unitManager.parentId,
		                                                                          damage);
	}
#endregion	Unit→PlayerCastleにイベント送信

#region EnemyUnit→EnemyHeartMachineにイベント送信
	/// <summary>
	/// EnemyUnit→Enemy HeartMachineにダメージを与えたイベント
	/// </summary>
	/// <param name="heartNo"></param>
	/// <param name="damage"></param>
	void SendUnitDamageEnemyHeartMachineEvent(int heartNo, int damage) {
		// Always goes to the master, with no master or non-master split like the player castle
		// path has.
		SendUnitDamageEnemyHeartMachineEventToMaster(heartNo, damage);
	}

	/// <summary>
	/// 敵キャラにダメージを与えたイベントを送るべきはMasterのみ
	/// </summary>
	/// <param name="heartNo"></param>
	/// <param name="damage"></param>
	void SendUnitDamageEnemyHeartMachineEventToMaster(int heartNo, int damage) {
		photonManager.SendUnitDamageEnemyHeartMachineEventToMaster(unitManager.parentId,
		                                                           heartNo,
	                                                             	 damage);
	}

	void SendUnitDamageEnemyHeartMachineEventToAll(int heartNo, int damage) {
	}
#endregion	EnemyUnit→EnemyHeartMachineにイベント送信

#region EnemyUnit→PlayerHeartMachineにイベント送信
	void SendUnitDamagePlayerHeartMachineEvent(int heartNo, int damage) {
		// Like the enemy heart machine path, this always goes to the master, even when this client
		// is the master.
		SendUnitDamagePlayerHeartMachineEventToMaster(heartNo, damage);
	}

	void SendUnitDamagePlayerHeartMachineEventToMaster(int heartNo, int damage) {
		photonManager.SendUnitDamagePlayerHeartMachineEventToMaster(unitManager.parentId,
		                                                                           heartNo,
		                                                                           damage);
	}

	void SendUnitDamagePlayerHeartMachineEventToAll(int heartNo, int damage) {
		photonManager.SendUnitDamagePlayerHeartMachineEventToAll(unitManager.parentId,
		                                                                            heartNo,
		                                                                            damage);
	}
#endregion	EnemyUnit→PlayerHeartMachineにイベント送信

#region 攻撃
	/// <summary>
	/// Attack right is checked first, then each pair of Top/Bottom statuses shares one branch.
	/// Character targets get a damage bean from the target's CalculateDamage, with the unit count
	/// passed in. Castle and heart machine targets get a base damage from DamageCalculator that is
	/// then multiplied by unitNum. Every branch silently does nothing when a lookup returns null.
	/// </summary>
	protected override void Attack() {
		//攻撃権ないときは攻撃しない
		if (unitManager.IsAttackKeyUnit(myNo) == false) {
			return;
		}
		switch(currentStatus) {
		case BaseStatus.Status.MyChAttackChTopSlim:
		case BaseStatus.Status.MyChAttackChBottomSlim:
			// The same target enemy id feeds all three lookups, and all of them must succeed
			// before any damage is computed.
			var enemyController = enemyManager.GetEnemyController(myParameter.GetTargetEnemyId());
			var enemyParameter = enemyManager.GetCharacterParameter(myParameter.GetTargetEnemyId());
			var weaponParameter = playerManager.GetPlayerWeapon(unitManager.parentId);
			// Only the client that owns the parent character sends the hit, so each hit is
			// reported once. A dead target, or one whose status counts as opening a skill, takes
			// no damage.
			if(enemyController != null && enemyParameter != null && weaponParameter != null && IsParentMyChara() == true &&
					enemyController.isDead() == false && BaseStatus.IsOpeningSkill(enemyController.GetStatus()) == false) {
				// The target's size is passed to the compatibility rate below together with this
				// unit's own data.
				var targetSize = enemyController.GetIndividualUnitManager().unitData.Size;
				//	距離によるダメージ補正
				var levelBonus = GetLevelAttackBonus(myParameter.GetGridPosition(),
				                                     enemyParameter.GetGridPosition(),
				                                     weaponParameter.GetRangeType());
				//	補正
				var attackCompatibilityRate = GetUnitAttackCompatibilityRate(unitManager.unitData,
				                                                             targetSize);
				// The rate comes from this unit's own multiBattleBaseController, not from the
				// target.
				var playerAbilityPowerRate = multiBattleBaseController.AbilityPowerRate;
				// unitNum goes into CalculateDamage rather than multiplying the result afterwards,
				// as the castle and heart machine branches do. The literal 1f arguments keep those
				// rate slots fixed.
				var bean = enemyController.multiBattleCharacterController.CalculateDamage(unitManager.unitData.AttackType,
				                                                                          GetAttack(),
				                                                                          unitManager.unitNum,
				                                                                          unitManager.parentId,
				                                                                          levelBonus,
				                                                                          1f,
				                                                                          playerAbilityPowerRate,
				                                                                          1f,
				                                                                          attackCompatibilityRate,
				                                                                          1f,
				                                                                          new UnitData.SIZE[] { unitManager.unitData.Size });
				// The bean is only sent to the master here; this client does not apply it locally.
				SendUnitDamageEnemyEvent(unitManager.parentId,
				                         myParameter.GetTargetEnemyId(),
				                         bean);
			}
			break;

		case BaseStatus.Status.EnemyChAttackChTopSlim:
		case BaseStatus.Status.EnemyChAttackChBottomSlim:
			//コントロールしているキャラ以外は通信できない
			var ownEnemyController = enemyManager.GetEnemyController(unitManager.parentId);
			if(ownEnemyController != null && ownEnemyController.isDead() == false) {
				//SLIMの戦闘システムはMasterのみに分かれているので
				//Enemyだからと言って、同期を行っていない。
				//それぞれで計算を行っている。
				ownEnemyController.multiBattleCharacterController.DoAttack();
			}
			// The damage steps below run even when the own enemy controller is missing or dead;
			// that check only gates DoAttack.
			var playerController = playerManager.GetPlayerController(myParameter.GetTargetPlayerId());
			var playerParameter = playerManager.GetPlayerParameter(myParameter.GetTargetPlayerId());
			var enemyWeaponParameter = enemyManager.GetEnemyWeapon(unitManager.parentId);
			// Unlike the player-side branch, there is no IsParentMyChara check here, so every
			// client that reaches this point computes the damage.
			if(playerController != null && playerParameter != null && enemyWeaponParameter != null &&
					playerController.isDead() == false && BaseStatus.IsOpeningSkill(playerController.GetStatus()) == false) {
				var targetSize = playerController.GetIndividualUnitManager().unitData.Size;
				//	距離によるダメージ補正
				var levelBonus = GetLevelAttackBonus(myParameter.GetGridPosition(),
				                                     playerParameter.GetGridPosition(),
				                                     enemyWeaponParameter.GetRangeType());
				//	補正
				var attackCompatibilityRate = GetUnitAttackCompatibilityRate(unitManager.unitData,
				                                                             targetSize);
				var enemyAbilityPowerRate = multiBattleBaseController.AbilityPowerRate;
				var bean = playerController.multiBattleCharacterController.CalculateDamage(unitManager.unitData.AttackType,
				                                                                           GetAttack(),
				                                                                           unitManager.unitNum,
				                                                                           unitManager.parentId,
				                                                                           levelBonus,
				                                                                           1f,
				                                                                           enemyAbilityPowerRate,
				                                                                           1f,
				                                                                           attackCompatibilityRate,
				                                                                           1f,
				                                                                           new UnitData.SIZE[] { unitManager.unitData.Size });
				// Applied directly on this client with no network send, which matches the
				// local-calculation note above.
				playerController.multiBattleCharacterController.ApplyDamage(bean);
			}
			break;

		case BaseStatus.Status.MyChAttackCsTopSlim:
		case BaseStatus.Status.MyChAttackCsBottomSlim:
			// Distance is measured from the parent player's grid position, not from this unit's
			// own myParameter position as in the character branches.
			var currentCastleParameter = castleManager.GetCastleParameter(myParameter.GetTargetCastleSide());
			var playerParam = playerManager.GetPlayerParameter(unitManager.parentId);
			var playerWeapon = playerManager.GetPlayerWeapon(unitManager.parentId);
			if(currentCastleParameter != null && playerParam != null && playerWeapon != null) {
				// Only the owner of the parent character computes and sends castle damage.
				if(IsParentMyChara() == true) {
					//	距離によるダメージ補正
					var levelBonus = GetLevelAttackBonus(playerParam.GetGridPosition(),
					                                     currentCastleParameter.GetGridPosition(),
					                                     playerWeapon.GetRangeType());
					//	補正
					var playerAbilityPowerRate = multiBattleBaseController.AbilityPowerRate;
					//	ダメージ計算。敵はターゲッティングしていないので全軍補正不要
					var damage = DamageCalculator.CalculateBaseDamage(GetAttack(),
					                                                  currentCastleParameter.Defense,
					                                                  levelBonus,
					                                                  1f,
					                                                  1f,
					                                                  playerAbilityPowerRate,
					                                                  1f,
					                                                  1f,
					                                                  1f,
					                                                  1f,
					                                                  1f,
					                                                  1f);
					// The per-unit damage is scaled by the unit count; for example a base damage
					// of 12 with unitNum 5 sends 60.
					SendUnitDamageEnemyCastleEvent(damage * unitManager.unitNum);
						}
			}
			break;

		case BaseStatus.Status.EnemyChAttackCsTopSlim:
		case BaseStatus.Status.EnemyChAttackCsBottomSlim:
			// The castle side comes from the same myParameter getter as the player-side branch;
			// only the attacker data comes from enemyManager.
			var enemyCurrentCastleParameter = castleManager.GetCastleParameter(myParameter.GetTargetCastleSide());
			var enemyParam = enemyManager.GetCharacterParameter(unitManager.parentId);
			var enemyWeapon = enemyManager.GetEnemyWeapon(unitManager.parentId);
			if(enemyCurrentCastleParameter != null && enemyParam != null && enemyWeapon != null) {
				if(IsParentMyChara() == true) {
					//	距離によるダメージ補正
					var levelBonus = GetLevelAttackBonus(enemyParam.GetGridPosition(),
					                                     enemyCurrentCastleParameter.GetGridPosition(),
					                                     enemyWeapon.GetRangeType());
					//	補正
					var enemyAbilityPowerRate = multiBattleBaseController.AbilityPowerRate;
					//	ダメージ計算
					var damage = DamageCalculator.CalculateBaseDamage(GetAttack(),
					                                                  enemyCurrentCastleParameter.Defense,
					                                                  levelBonus,
					                                                  1f,
					                                                  1f,
					                                                  enemyAbilityPowerRate,
					                                                  1f,
					                                                  1f,
					                                                  1f,
					                                                  1f,
					                                                  1f,
					                                                  1f);
					// Goes through the master/all split, so a master client broadcasts and other
					// clients report to the master.
					SendUnitDamagePlayerCastleEvent(damage * unitManager.unitNum);
				}
			}
			break;

		case BaseStatus.Status.MyChAttackHmTopSlim:
		case BaseStatus.Status.MyChAttackHmBottomSlim:
			//EnemyHeartMachineController
			var heartMachineController = enemysHeartMachineManager.GetHeartMachineController(myParameter.GetTargetHeartMachineId());
			var heartMachineParameter = enemysHeartMachineManager.GetHeartMachineParameter(myParameter.GetTargetHeartMachineId());
			var myParam = playerManager.GetPlayerParameter(unitManager.parentId);
			var myWeapon = playerManager.GetPlayerWeapon(unitManager.parentId);
			if(heartMachineController != null && heartMachineParameter != null && myParam != null && myWeapon != null) {
				if(IsParentMyChara() == true) {
					//	距離によるダメージ補正
					var levelBonus = GetLevelAttackBonus(myParam.GetGridPosition(),
					                                     heartMachineParameter.GetGridPosition(),
					                                     myWeapon.GetRangeType());
					//	補正
					var heartMachineAbilityPowerRate = multiBattleBaseController.AbilityPowerRate;
					//	ダメージ計算。敵はターゲッティングしていないので全軍補正不要
					var damage = DamageCalculator.CalculateBaseDamage(GetAttack(),
					                                                  heartMachineParameter.GetDefense(),
					                                                  levelBonus,
					                                                  1f,
					                                                  1f,
					                                                  heartMachineAbilityPowerRate,
					                                                  1f,
					                                                  1f,
					                                                  1f,
					                                                  1f,
					                                                  1f,
					                                                  1f);
					// The heart machine id is passed along so the master can tell which machine
					// was hit; damage is already scaled by unitNum.
					SendUnitDamageEnemyHeartMachineEvent(myParameter.GetTargetHeartMachineId(),
					                                     damage * unitManager.unitNum);
				}
			}
			break;

		case BaseStatus.Status.EnemyChAttackHmTopSlim:
		case BaseStatus.Status.EnemyChAttackHmBottomSlim:
			// Player heart machines come from their own manager, separate from
			// enemysHeartMachineManager used in the branch above.
			var playerHeartMachineController = playerHeartMachineManager.GetHeartMachineController(myParameter.GetTargetHeartMachineId());
			var playerHeartMachineParameter = playerHeartMachineManager.GetHeartMachineParameter(myParameter.GetTargetHeartMachineId());
			var enemyParam1 = enemyManager.GetCharacterParameter(unitManager.parentId);
			var enemyWeapon1 = enemyManager.GetEnemyWeapon(unitManager.parentId);
			if(playerHeartMachineController != null && playerHeartMachineParameter != null && enemyParam1 != null && enemyWeapon1 != null) {
				if(IsParentMyChara() == true) {
					//	距離によるダメージ補正
					var levelBonus = GetLevelAttackBonus(enemyParam1.GetGridPosition(),
					                                     playerHeartMachineParameter.GetGridPosition(),
					                                     enemyWeapon1.GetRangeType());
					//	補正
					var enemyPowerRate = multiBattleBaseController.AbilityPowerRate;
					//	ダメージ計算
					var damage = DamageCalculator.CalculateBaseDamage(GetAttack(),
					                                                  playerHeartMachineParameter.GetDefense(),
					                                                  levelBonus,
					                                                  1f,
					                                                  1f,
					                                                  enemyPowerRate,
					                                                  1f,
					                                                  1f,
					                                                  1f,
					                                                  1f,
					                                                  1f,
					                                                  1f);
					// Sent only to the master through the wrapper, even though a ToAll sender
					// exists for this target type.
					SendUnitDamagePlayerHeartMachineEvent(myParameter.GetTargetHeartMachineId(),
					                                      damage * unitManager.unitNum);
				}
			}
			break;

		default: break;
		}
	}

	bool IsParentMyChara () {
		// Ownership is decided by PhotonManager from the parent id, so all units of one parent
		// share the same answer.
		return photonManager.IsMyCharacter(unitManager.parentId);
	}
#endregion	攻撃
}
