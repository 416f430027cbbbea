/*
 * Maps an animation type to a unit clip name made of the model's prefix from ModelStaticData, an
 * underscore and a fixed suffix; if the prefix were "gob", Attack would give "gob_attack".
 */
using System;
using UnityEngine;

/// <summary>
/// ユニットのアニメーション名を取得するクラス
/// アニメーション名は「プレフィックス_attack/idle/run/die」
/// </summary>
public static class UnitAnimationPattern
{
	/// <summary>
	/// アニメーションの種類によって、アニメーション名を取得
	/// </summary>
	/// <returns>アニメーション名</returns>
	/// <param name="modelId">モデルID</param>
	/// <param name="size">大きさ</param>
	/// <param name="animType">アニメーションの種類</param>
	public static string GetAnimationName( string modelId, UnitData.SIZE size, AnimationType animType )
	{
		// 分かち書き
		string prefix = ModelStaticData.GetUnitAnimPrefix( modelId ) + "_";

		switch( animType )
		{
			case AnimationType.Attack:
				return prefix + "attack";
			case AnimationType.Idle:
				return prefix + "idle";
			case AnimationType.Run:
				return prefix + "run";
			case AnimationType.Die:
				return prefix + "die";
			default:
				// Any type other than Attack, Idle, Run or Die throws, so callers must stay within
				// those four.
				throw new InvalidOperationException( string.Format( "UnitAnimationPattern.GetAnimationName() invalid animation type : {0}", animType ) );
		} 	
	}
}
