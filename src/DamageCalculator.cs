/*
 * Computes battle damage with random factors. CalculateAttackDamage chooses plain or chained
 * damage from the weapon's chain type, and both paths go through CalculateBaseDamage. That method
 * scales attack and defence by rates, subtracts them, applies a chain of multipliers and replaces
 * small results with a random 50 to 100. It logs every step while IsEnableDumpDamageParam is true.
 * Chained hits then shrink with their order.
 */
using System;
using UnityEngine;


public class DamageCalculator {

	private const int CorrectionValue1 = 5;
	private const int CorrectionValue2 = 10;
	private const int CorrectionValue3 = 30;
	private const int LowestDamage = 300;	// 最低ダメージ値（ランダム値以外でこの値を超えた場合）

	private static bool IsEnableDumpDamageParam = true;

	/// <summary>
	/// Worked example, with all rates at 1 except the skill rates at 0 and a random factor of 1.0:
	/// attack 5000 and defence 1000 give pwr1 5000 and dfs2 1000. Then damage1 = 5000/5 -
	/// 1000/10*2*1.0 = 800, which passes through the multipliers unchanged.
	/// </summary>
	public static int CalculateBaseDamage(int attack, int defense, float attackLevelBonusRate, float attackSkillRate, float defenseSkillRate, float attackAbilityRate, float defenseAbilityRate, float specialAttackRate, float attackUnitCompRate, float defenseUnitCompRate, float attackPandoraRate, float defensePandoraRate)
	{
		//--- アビリティ補正（＋令全体補正）
		float pwr1 = attack * attackAbilityRate + attack * attackSkillRate;
		float dfs1 = defense * defenseAbilityRate + defense * defenseSkillRate;

		//    ・パワー、防御それぞれ、端数丸め
		int pwr2 = Mathf.RoundToInt(pwr1);
		// The subtraction uses the rounded defence dfs2 but the unrounded pwr1. There, dfs2 /
		// CorrectionValue2 is integer division, so 1005 and 1009 both give 100.
		int dfs2 = Mathf.RoundToInt(dfs1);

		//--- ランダム値補正
		float correctionRandomValue = GetDamageRandomValue();

		//--- 基本ダメージ計算
		float damage1 = pwr1 / CorrectionValue1 - dfs2 / CorrectionValue2 * 2 * correctionRandomValue;
		//Rounding.
		int damage2 = Mathf.RoundToInt(damage1);

		//--- 属性攻撃補正
		float damage3 = damage2 * specialAttackRate;

		//アビリティタイプ補正
		float damage4 = damage3 * attackLevelBonusRate;

		//--- 部隊編成補正
		float damage5 = damage4 * attackUnitCompRate;

		//--- 防御ダメージ補正
		float damage6 = damage5 * defenseUnitCompRate;

		// Rounding.
		int damage7 = Mathf.RoundToInt(damage6);

		// Lowest lebel.
		if( damage7 < 0 ) {
			// A negative result becomes 1. GetLowestDamage then replaces any value up to 300, so 1
			// is never returned.
			damage7 = 1;
		}
		int damage8 = GetLowestDamage(damage7);


		if( IsEnableDumpDamageParam ) {
			BattleConsole.LogWarning( "===== Damage Params =====", true );
			BattleConsole.LogWarning( "attack:" + attack + " " +
									  "defense:" + defense + " " +
									  "attackLevelBonusRate:" + attackLevelBonusRate + " " +
									  "attackSkillRate:" + attackSkillRate + " " +
									  "defenseSkillRate:" + defenseSkillRate + " " +
									  "attackAbilityRate:" + attackAbilityRate + " " +
									  "defenseAbilityRate:" + defenseAbilityRate + " " +
									  "specialAttackRate:" + specialAttackRate + " " +
									  "attackUnitCompRate:" + attackUnitCompRate + " " +
									  "defenseUnitCompRate:" + defenseUnitCompRate + " " +
									  "attackPandoraRate:" + attackPandoraRate + " " +
									  "defensePandoraRate:" + defensePandoraRate + " " +
									  "pwr1:" + pwr1 + " " +
									  "dfs1:" + dfs1 + " " +
									  "pwr2:" + pwr2 + " " +
									  "dfs2:" + dfs2 + " " +
									  "correctionRandomValue:" + correctionRandomValue + " " +
									  "damage1:" + damage1 + " " +
									  "damage2:" + damage2 + " " +
									  "damage3:" + damage3 + " " +
									  "damage4:" + damage4 + " " +
									  "damage5:" + damage5 + " " +
									  "damage6:" + damage6 + " " +
									  "damage7:" + damage7 + " " +
									  "damage8:" + damage8, true );
			BattleConsole.LogWarning( "=========================", true );
		}
		return damage8;
	}

	public static int CalculateAttackDamage (WeaponParameter.AttackType attackType, int attack, int attackOrder, int defense, 
	                                         float attackLevelBonusRate, float attackSkillRate, float defenseSkillRate, 
	                                         float attackAbilityRate, float defenseAbilityRate, float specialAttackRate, 
	                                         float attackUnitCompRate, float defenseUnitCompRate, float attackPandoraRate, float defensePandoraRate) {
		// Only weapons whose chain type is Chain take the reduced path; otherwise attackOrder has
		// no effect.
		if (WeaponData.GetChainType (attackType) == WeaponParameter.AttackType.Chain) {
			float baseChainDamage = CalculateBaseDamage (attack, defense, attackLevelBonusRate, attackSkillRate, defenseSkillRate, attackAbilityRate, defenseAbilityRate, specialAttackRate, attackUnitCompRate, defenseUnitCompRate, attackPandoraRate, defensePandoraRate);
			return CalculateChainDamage (baseChainDamage, attackOrder);
		} else {
			return CalculateBaseDamage (attack, defense, attackLevelBonusRate, attackSkillRate, defenseSkillRate, attackAbilityRate, defenseAbilityRate, specialAttackRate, attackUnitCompRate, defenseUnitCompRate, attackPandoraRate, defensePandoraRate);
		}
	}

	//連撃
	private static int CalculateChainDamage (int attack, int attackOrder, int defense, 
	                                         float attackLevelBonusRate, float attackSkillRate, float defenseSkillRate, 
	                                         float attackAbilityRate, float defenseAbilityRate, float specialAttackRate, 
	                                         float attackUnitCompRate, float defenseUnitCompRate, float attackPandoraRate, float defensePandoraRate) {

		float chainDamage = CalculateBaseDamage (attack, defense, attackLevelBonusRate, attackSkillRate, defenseSkillRate, attackAbilityRate, defenseAbilityRate, specialAttackRate, attackUnitCompRate, defenseUnitCompRate, attackPandoraRate, defensePandoraRate ) * GetChainRate( attackOrder );

		if( chainDamage < 1.0f ) {
			chainDamage = 1.0f;
		}
		return Mathf.CeilToInt( chainDamage );
	}
	/// <summary>
	/// Multiplies the damage by the order rate and rounds up, never going below 1. For example, 800
	/// at order 1 gives 800 × 0.7 = 560.
	/// </summary>
	private static int CalculateChainDamage( float damage, int order )
	{
		float chainDamage = damage * GetChainRate( order );

		if( chainDamage < 1.0f ) {
			chainDamage = 1.0f;
		}
		return Mathf.CeilToInt( chainDamage );
	}
	private static float GetChainRate( int a_order ) {
		// Order 0 keeps full damage, and each later hit loses another 30 percent: 1.0, 0.7, 0.4,
		// then 0.1 from order 3 on. The floor also catches negative rates.
		float chainRate = 1.0f - a_order * 0.30f;
		return chainRate < 0.1f ? 0.1f : chainRate;
	}

	private static int GetLowestDamage(int damage)
	{
		// Values of 300 or less become Random.Range(50, 101), an integer from 50 to 100 because
		// the int upper bound is exclusive. Only damage above 300 survives as computed.
		if (damage <= LowestDamage)
		{
			return UnityEngine.Random.Range(50, 101);
		}
		return damage;
	}

	private static float GetDamageRandomValue()
	{
		// This float overload includes both ends. A larger factor scales up the defence term and
		// so gives less damage.
		return UnityEngine.Random.Range(0.96f, 1.05f);
	}
}
