/*
 * Holds one ability's data as settable properties (identity, icon, effect parameters, target,
 * side, range, trigger, power and description), with no logic of its own.
 */
using System;

// Character's ability info
public class CharacterAbility
{
	private const int ALL_RANGE_NUM = 99;

    public int Id { get; set; }
    public string Name { get; set; }
    public string IconId { get; set; }
    public AbilityEffectParam Param { get; set; }   // アビリティエフェクトの各種パラメータ
    public AbilityTarget Target { get; set; } // アビリティの効果を受ける対象
    public BattleSide Side { get; set; } // 味方・敵
	public int Range { get; set; } // 範囲
    public AbilityTrigger Trigger { get; set; } // 発動条件
    public float Power { get; set; } // 効果に影響する強さ
    public string Description { get; set; } // アビリティの説明
}
