/*
 * Resolves one attack by a unit against whatever its parameters target. It acts only when
 * unitManager reports this unit's number as the attack key unit, then branches on currentStatus.
 * Character targets have their damage worked out by the target's multiBattleCharacterController,
 * which receives the unit count and the attacker's size. Castle and heart machine targets get one
 * base-damage figure from DamageCalculator, which is then multiplied by the unit count here. Each
 * branch looks up its target and the attacker's data, and does nothing if any lookup returns null.
 */
using UnityEngine;

public class SingleUnitController : UnitController
{
	// Use this for initialization
	void Start () {
        // Init comes from UnitController; Unity calls Start once before the first Update of an
        // enabled component, so setup runs before any attack.
        Init();
	}

    /**
     * データに基づいて攻撃処理を行う．
     */
    protected override void Attack()
    {
        // Any unit whose myNo is not the attack key unit returns here, so only that unit applies
        // damage through this method.
        if (!unitManager.IsAttackKeyUnit(myNo)) return;
        // Each status and its _MULTI variant share one case and are handled the same way; any
        // status not listed leaves the switch without dealing damage.
        switch (currentStatus)
        {
            case BaseStatus.PlayerAttackStatus.ENEMY_ATTACK:
            case BaseStatus.PlayerAttackStatus.ENEMY_ATTACK_MULTI:
                // The target comes from myParameter's enemy id, but the weapon comes from the
                // player identified by unitManager.parentId. The range type used for the level
                // bonus is therefore the parent's weapon, not the unit's.
                var enemyController = enemyManager.GetEnemyController(myParameter.GetTargetEnemyId());
                var enemyParam = enemyManager.GetCharacterParameter(myParameter.GetTargetEnemyId());
                var weaponParam = playerManager.GetPlayerWeapon(unitManager.parentId);
                // Damage is skipped if the target, its parameters or the parent's weapon is
                // missing, if the target is dead, or if BaseStatus.IsOpeningSkill reports the
                // target's status.
                if (enemyController != null && enemyParam != null && weaponParam != null && 
                    !enemyController.isDead() && !BaseStatus.IsOpeningSkill(enemyController.GetStatus()))
                {
                    // The target's unit size feeds the compatibility rate alongside the attacker's
                    // own unitData.
                    var size = enemyController.GetIndividualUnitManager().unitData.Size;
                    float levelAttackBonus = GetLevelAttackBonus(myParameter.GetGridPosition(), enemyParam.GetGridPosition(), weaponParam.GetRangeType());
                    float compatibilityRate = GetUnitAttackCompatibilityRate(unitManager.unitData, size);
                    float abilityPowerRate = multiBattleBaseController.AbilityPowerRate;
                    // The unit count and parentId are passed in here rather than multiplied
                    // afterwards. The attacker's size goes in as a one-element array, and the
                    // literal 1.0f arguments fix those factors in place of computed ones.
                    BaseController.DamageInfoBean damageInfo = enemyController.multiBattleCharacterController.CalculateDamage(
                        unitManager.unitData.AttackType, 
                        GetAttack(), 
                        unitManager.unitNum, 
                        unitManager.parentId, 
                        levelAttackBonus,
                        1.0f,
                        abilityPowerRate,
                        1.0f,
                        compatibilityRate,
                        1.0f,
                        new UnitData.SIZE[1] { unitManager.unitData.Size});

                    // The damage info built by the target's controller is handed back to that same
                    // controller to apply.
                    enemyController.multiBattleCharacterController.ApplyDamage(damageInfo);
                }
                break;
            case BaseStatus.PlayerAttackStatus.AUTO_ATTACK:
            case BaseStatus.PlayerAttackStatus.AUTO_ATTACK_MULTI:
                // Mirrors the enemy branch with the sides swapped: a player target, and the weapon
                // of the enemy parent found through enemyManager by parentId.
                var playerController = playerManager.GetPlayerController(myParameter.GetTargetPlayerId());
                var playerParam = playerManager.GetPlayerParameter(myParameter.GetTargetPlayerId());
                var enemyWeaponParam = enemyManager.GetEnemyWeapon(unitManager.parentId);
                if (playerController != null && playerParam != null && enemyWeaponParam != null && 
                    !playerController.isDead() && !BaseStatus.IsOpeningSkill(playerController.GetStatus()))
                {
                    // Same size-to-compatibility step as the enemy branch, using the targeted
                    // player's unit size.
                    var size = playerController.GetIndividualUnitManager().unitData.Size;
                    float levelAttackBonus = GetLevelAttackBonus(myParameter.GetGridPosition(), playerParam.GetGridPosition(), enemyWeaponParam.GetRangeType());
                    float compatibilityRate = GetUnitAttackCompatibilityRate(unitManager.unitData, size);
                    float abilityPowerRate = multiBattleBaseController.AbilityPowerRate;
                    BaseController.DamageInfoBean damageInfo = playerController.multiBattleCharacterController.CalculateDamage(
                        unitManager.unitData.AttackType,
                        GetAttack(),
                        unitManager.unitNum,
                        unitManager.parentId,
                        levelAttackBonus,
                        1.0f,
                        abilityPowerRate,
                        1.0f,
                        compatibilityRate,
                        1.0f,
                        new UnitData.SIZE[1] { unitManager.unitData.Size });

                    playerController.multiBattleCharacterController.ApplyDamage(damageInfo);
                }
                break;
            // Castle branches use no size or compatibility rate. The level bonus is measured from
            // the parent player's grid position, not from myParameter's, and the castle's Defense
            // property feeds the damage. The condition also requires baseParam to be non-null.
            case BaseStatus.PlayerAttackStatus.PLAYER_CASTLE_ATTACK:
            case BaseStatus.PlayerAttackStatus.PLAYER_CASTLE_ATTACK_MULTI:
                var playerCastleController = castleManager.GetCastleController(myParameter.GetTargetCastleSide());
                var playerCastleParam = castleManager.GetCastleParameter(myParameter.GetTargetCastleSide());
                var playerParam2 = playerManager.GetPlayerParameter(unitManager.parentId);
                var playerWeaponParam = playerManager.GetPlayerWeapon(unitManager.parentId);
                if (playerCastleController != null && playerCastleParam != null && baseParam != null && playerParam2 != null && playerWeaponParam != null)
                {
                    float levelAttackBonus = GetLevelAttackBonus(playerParam2.GetGridPosition(), playerCastleParam.GetGridPosition(), playerWeaponParam.GetRangeType());
                    float abilityPowerRate = multiBattleBaseController.AbilityPowerRate;
                    // Only attack, castle defense, level bonus and ability power rate vary; every
                    // other factor is passed as 1.0f.
                    int damage = DamageCalculator.CalculateBaseDamage(
                    GetAttack(), playerCastleParam.Defense, levelAttackBonus, 1.0f, 1.0f, abilityPowerRate, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f);
                    // The per-unit result is scaled by unitNum with integer multiplication; for
                    // example, 12 base damage with unitNum 5 deals 60 to the castle.
                    playerCastleController.Damage(damage * unitManager.unitNum);
                }
                break;
            case BaseStatus.PlayerAttackStatus.ENEMY_CASTLE_ATTACK:
            case BaseStatus.PlayerAttackStatus.ENEMY_CASTLE_ATTACK_MULTI:
                // The enemy-side castle attack uses the same steps as the player side, with the
                // parent's grid position and weapon looked up through enemyManager.
                var enemyCastleController = castleManager.GetCastleController(myParameter.GetTargetCastleSide());
                var enemyCastleParam = castleManager.GetCastleParameter(myParameter.GetTargetCastleSide());
                var enemyParam2 = enemyManager.GetCharacterParameter(unitManager.parentId);
                var enemyWeaponParam2 = enemyManager.GetEnemyWeapon(unitManager.parentId);
                if (enemyCastleController != null && enemyCastleParam != null && baseParam != null && enemyParam2 != null && enemyWeaponParam2 != null)
                {
                    float levelAttackBonus = GetLevelAttackBonus(enemyParam2.GetGridPosition(), enemyCastleParam.GetGridPosition(), enemyWeaponParam2.GetRangeType());
                    float abilityPowerRate = multiBattleBaseController.AbilityPowerRate;
                    int damage = DamageCalculator.CalculateBaseDamage(
                    GetAttack(), enemyCastleParam.Defense, levelAttackBonus, 1.0f, 1.0f, abilityPowerRate, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f);
                    enemyCastleController.Damage(damage * unitManager.unitNum);
                }
                break;
            // Heart machine branches follow the castle pattern, but defense comes from
            // GetDefense() and, unlike the castle branches, baseParam is not checked.
            case BaseStatus.PlayerAttackStatus.PLAYER_HEART_MACHINE_ATTACK:
            case BaseStatus.PlayerAttackStatus.PLAYER_HEART_MACHINE_ATTACK_MULTI:
                var enemyHeartMachine = enemysHeartMachineManager.GetHeartMachineController(myParameter.GetTargetHeartMachineId());
                var enemyHeartMachineParam = enemysHeartMachineManager.GetHeartMachineParameter(myParameter.GetTargetHeartMachineId());
                var playerParam3 = playerManager.GetPlayerParameter(unitManager.parentId);
                var playerWeaponParam2 = playerManager.GetPlayerWeapon(unitManager.parentId);
                if (enemyHeartMachine != null && enemyHeartMachineParam != null && playerParam3 != null && playerWeaponParam2 != null)
                {
                    float levelAttackBonus = GetLevelAttackBonus(playerParam3.GetGridPosition(), enemyHeartMachineParam.GetGridPosition(), playerWeaponParam2.GetRangeType());
                    float abilityPowerRate = multiBattleBaseController.AbilityPowerRate;
                    int damage = DamageCalculator.CalculateBaseDamage(
                        GetAttack(), enemyHeartMachineParam.GetDefense(), levelAttackBonus, 1.0f, 1.0f, abilityPowerRate, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f);
                    // Besides the damage scaled by unitNum, parentId is passed so the heart
                    // machine receives the attacking parent's id along with the damage.
                    enemyHeartMachine.Damage(damage * unitManager.unitNum, unitManager.parentId);
                }
                break;
            case BaseStatus.PlayerAttackStatus.ENEMY_HEART_MACHINE_ATTACK:
            case BaseStatus.PlayerAttackStatus.ENEMY_HEART_MACHINE_ATTACK_MULTI:
                // The enemy side targets a machine from playerHeartMachineManager, while the level
                // bonus uses the enemy parent's grid position and weapon range type.
                var playerHeartMachine = playerHeartMachineManager.GetHeartMachineController(myParameter.GetTargetHeartMachineId());
                var playerHeartMachineParam = playerHeartMachineManager.GetHeartMachineParameter(myParameter.GetTargetHeartMachineId());
                var enemyParam3 = enemyManager.GetCharacterParameter(unitManager.parentId);
                var enemyWeaponParam3 = enemyManager.GetEnemyWeapon(unitManager.parentId);
                if (playerHeartMachine != null && playerHeartMachineParam != null && enemyParam3 != null && enemyWeaponParam3 != null)
                {
                    float levelAttackBonus = GetLevelAttackBonus(enemyParam3.GetGridPosition(), playerHeartMachineParam.GetGridPosition(), enemyWeaponParam3.GetRangeType());
                    float abilityPowerRate = multiBattleBaseController.AbilityPowerRate;
                    int damage = DamageCalculator.CalculateBaseDamage(
                        GetAttack(), playerHeartMachineParam.GetDefense(), levelAttackBonus, 1.0f, 1.0f, abilityPowerRate, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f);
                    // Same scaling as the other machine branch: base damage times unitNum, sent
                    // together with the enemy parent's id.
                    playerHeartMachine.Damage(damage * unitManager.unitNum, unitManager.parentId);
                }
                break;
        }
    }
}
