using System;
using System.Collections.Generic;

/// <summary>
/// 操作に制限をかける用のコントローラー。
/// コントローラーにポーズ機能はない。通常かロックされているかの用途位しか無い。
/// </summary>
public class OperationForcing
{
	/// <summary>
	/// 制限をかける対象
	/// 対象用途やメソッド type1 メソッド作成日 新規or変更 
	/// </summary>
	private enum Target
	{
		None,                   // なし                type1 20200117 新規
		FieldSwipe,             // フィールドスワイプ  type1 20200117 新規
		FieldTap,               // フィールドタップ    type1 20200117 新規
		EnemyTap,               // 敵タップ            type1 20200117 新規
		CastleTap,              // 城タップ            type1 20200117 新規
		EnemyHeartTap,          // Heart誘引タップ     type1 20200117 新規
		StrayHeartTap,          // Heart追加タップ     type1 20200117 新規
		SummonUnit,             // ユニット召喚        type1 20200117 新規
		ChangeCharacter,        // キャラクター交代    type1 20200117 新規
		CharacterFaceIcon,      // キャラクター顔UI    type1 20200117 新規
		CharacterDamageIcon,    // キャラクターダメUI  type1 20200117 新規
		InstructionToEveryone,  // 全員への指示        type1 20200120 新規
		SkillSwipe,             // スキルスワイプ      type1 20200122 新規
        Other					// その他     		   type1 20200131 新規
	}


	private int m_index;                                            // 指定インデックス。オブジェクトインデックスなど
	private Point m_point;                                          // 座標指定するもの用
	private Target m_mode;                                          // 現状モード
	/// <summary>
	/// Null means no restriction is active; GetPermit then reports every target as allowed.
	/// </summary>
	private Dictionary<Target, bool> m_permitted;                   // 有効なモード

	/// <summary>
	/// 制御が効いているもの
	/// </summary>
	/// <param name="a_target">対象</param>
	/// <param name="a_value">効かせるかどうか</param>
	private void SetPermit(Target a_target, bool a_value)
	{
		if (m_permitted == null) { m_permitted = new Dictionary<Target, bool>(); }

		m_permitted[a_target] = a_value;
	}

	/// <summary>
	/// 制御が効いているかどうか
	/// </summary>
	private bool GetPermit(Target a_target)
	{

		// Both a null map and an absent key count as permitted, so only targets set explicitly are
		// blocked.
		if (m_permitted == null) { BattleConsole.LogWarning("GetPermit m_permitted is NULL."); return true; }
		if (!m_permitted.ContainsKey(a_target)) { BattleConsole.LogWarning("GetPermit m_permitted.ContainsKey(a_target) is False."); return true; }
		BattleConsole.LogWarning("GetPermit a_target:" + a_target +" m_permitted[a_target]:"+ m_permitted[a_target]);

		return m_permitted[a_target];
	}

	/// <summary>
	/// 制限解除
	/// </summary>
	public void ReleaseRestriction()
	{
		// Dropping the map lifts every restriction in one step, since GetPermit defaults to true.
		m_permitted = null;
		m_mode = Target.None;
	}

	/// <summary>
	/// 制限をかける、操作に敏感になる
	/// </summary>
	public bool AllRestrictions()
	{
		foreach (Target target in Enum.GetValues(typeof(Target)))
		{
			// None is never stored; every other target is set to blocked.
			if(target == Target.None) continue;

			SetPermit(target, false);
		}
		return true;
	}

	/// <summary>
	/// その他の操作を有効にしているかどうか
	/// </summary>
	public bool IsValidOther()
	{
		// When Other is permitted, every IsValid check below returns true before the specific
		// checks run.
		return GetPermit(Target.Other);
	}

	/// <summary>
	/// 一律で操作のオンオフを切り替える
	/// </summary>
	public void SetPermitField(bool a_value)
	{
		// Swipe and both character icons go on or off together; every To/End pair for field taps,
		// enemy, castle and heart calls this.
		SetPermit(Target.FieldSwipe, a_value);
		SetPermit(Target.CharacterFaceIcon, a_value);
		SetPermit(Target.CharacterDamageIcon, a_value);
	}

	/// <summary>
	/// そのタップが有効かどうか
	/// </summary>
	/// <param name="point">指定タップ座標</param>
	public bool IsValidFieldTap(Point a_point)
	{
		if (IsValidOther()) return true;

		if (!GetPermit(Target.FieldTap)) return false;

		// The tap counts only at the exact point stored by ToFieldTap or ToStrayHeartTap, which
		// share m_point.
		return (m_point == a_point);
	}

	/// <summary>
	/// そのタップを有効にする
	/// </summary>
	/// <param name="point">タップを有効にする座標</param>
	public void ToFieldTap(Point a_point)
	{
		SetPermit(Target.FieldTap, true);
		SetPermitField(true);

		m_point = a_point;
		m_mode = Target.FieldTap;
	}

	/// <summary>
	/// タップを終了
	/// </summary>
	public void EndFieldTap()
	{
		SetPermit(Target.FieldTap, false);
		SetPermitField(false);

		m_mode = Target.None;
	}

	/// <summary>
	/// 敵のタップが有効な状態かどうか
	/// </summary>
	public bool IsValidEnemyTap(int a_index)
	{
		if (IsValidOther()) return true;

		if (!GetPermit(Target.EnemyTap)) return false;

		// m_index is shared by every indexed mode, so the last To* call decides which index
		// matches.
		return (m_index == a_index);
	}

	/// <summary>
	/// 敵のタップできるようにする
	/// </summary>
	/// <param name="index">selectedIndexを入れる。selectedIndexはEnemyCharacter</param>
	public void ToEnemyTap(int a_index)
	{
		SetPermit(Target.EnemyTap, true);
		SetPermitField(true);

		m_index = a_index;
		m_mode = Target.EnemyTap;
	}

	/// <summary>
	/// 敵のタップできるIndex番号を取得
	/// </summary>
	public int GetEnemyTapIndex()
	{
		// -1 means any enemy when Other is permitted, or none when enemy taps are blocked.
		if (IsValidOther()) { return -1; }

		if (!GetPermit(Target.EnemyTap)) { return -1; }

		return m_index;
	}

	/// <summary>
	/// 敵タップ終了
	/// </summary>
	public void EndEnemyTap()
	{
		SetPermit(Target.EnemyTap, false);
		SetPermitField(false);

		m_index = -1;
		m_mode = Target.None;
	}

	/// <summary>
	/// 城のタップが有効な状態かどうか
	/// </summary>
	public bool IsValidCastleTap()
	{
		if (IsValidOther()) return true;

		return GetPermit(Target.CastleTap);
	}

	/// <summary>
	/// 城を有効にする
	/// </summary>
	public void ToCastleTap()
	{
		SetPermit(Target.CastleTap, true);
		SetPermitField(true);

		m_mode = Target.CastleTap;
	}

	/// <summary>
	/// 城のタップ終了
	/// </summary>
	public void EndCastleTap()
	{
		SetPermit(Target.CastleTap, false);
		SetPermitField(false);

		m_mode = Target.None;
	}

	/// <summary>
	/// Heart誘引のタップが有効な状態かどうか
	/// </summary>
	public bool IsValidEnemyHeartTap(int a_index)
	{
		if (IsValidOther()) return true;

		if (!GetPermit(Target.EnemyHeartTap)) return false;

		return (m_index == a_index);
	}

	/// <summary>
	/// Heart誘引を有効にする
	/// </summary>
	/// <param name="index"></param>
	public void ToEnemyHeartTap(int a_index)
	{
		SetPermit(Target.EnemyHeartTap, true);
		SetPermitField(true);

		m_index = a_index;
		m_mode = Target.EnemyHeartTap;
	}

	/// <summary>
	/// テンマ誘引のタップできるIndex番号を取得
	/// </summary>
	public int GetEnemyHeartTapIndex()
	{
		if (IsValidOther()) { return -1; }

		if (!GetPermit(Target.EnemyHeartTap)) { return -1; }

		return m_index;
	}

	/// <summary>
	/// Heart誘引のタップ終了
	/// </summary>
	public void EndEnemyHeartTap()
	{
		SetPermit(Target.EnemyHeartTap, false);
		SetPermitField(false);

		m_index = -1;
		m_mode = Target.None;
	}

	/// <summary>
	/// Heart追加タップが有効な状態かどうか
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public bool IsValidStrayHeartTap(Point a_point)
	{
		// The log text says False, yet this branch runs when Other is permitted.
		if (IsValidOther()) { BattleConsole.LogWarning("IsValidStrayHeartTap IsValidOther is False."); return true; }

		if (!GetPermit(Target.StrayHeartTap)) { BattleConsole.LogWarning("IsValidStrayHeartTap GetPermit(Target.StrayHeartTap) is False."); return false; }

		return (m_point == a_point);
	}

	/// <summary>
	/// Heart追加を有効にする
	/// </summary>
	/// <param name="point"></param>
	public void ToStrayHeartTap(Point a_point)
	{
		SetPermit(Target.StrayHeartTap, true);
		SetPermitField(true);

		m_point = a_point;
		m_mode = Target.StrayHeartTap;
	}

	/// <summary>
	/// Heart追加のタップ終了
	/// </summary>
	public void EndStrayHeartTap()
	{
		SetPermit(Target.StrayHeartTap, false);
		SetPermitField(false);

		m_mode = Target.None;
	}

	/// <summary>
	/// スワイプが有効な状態かどうか
	/// </summary>
	/// <returns></returns>
	public bool IsValidSwipe()
	{
		if (IsValidOther()) return true;

		return GetPermit(Target.FieldSwipe);
	}

	/// <summary>
	/// スワイプを有効にする
	/// </summary>
	public void ToSwipe()
	{
		SetPermitField(true);

		m_mode = Target.FieldSwipe;
	}

	/// <summary>
	/// スワイプ終了
	/// </summary>
	public void EndSwipe()
	{
		SetPermitField(false);

		m_mode = Target.None;
	}

	/// <summary>
	/// ユニット召喚出来る状態かどうか
	/// </summary>
	/// <returns></returns>
	public bool IsValidSummonUnit(int a_index)
	{
		if (IsValidOther()) return true;

		if (!GetPermit(Target.SummonUnit)) return false;

		// The index is enforced only while summon is the current mode; after the parameterless
		// ToSummonUnit any index passes.
		if (m_mode == Target.SummonUnit) return (m_index == a_index);
		return true;
	}

	/// <summary>
	/// ユニット召喚出来るようにする
	/// </summary>
	public void ToSummonUnit(int a_index)
	{
		SetPermit(Target.SummonUnit, true);

		m_index = a_index;
		m_mode = Target.SummonUnit;
	}

	/// <summary>
	/// ユニット召喚出来るようにする
	/// </summary>
	public bool ToSummonUnit()
	{
		SetPermit(Target.SummonUnit, true);

		return true;
	}

	/// <summary>
	/// ユニット召喚不可能
	/// </summary>
	public void EndSummonUnit()
	{
		SetPermit(Target.SummonUnit, false);

		m_index = -1;
		m_mode = Target.None;
	}

	/// <summary>
	/// キャラチェンジできる状態かどうか
	/// </summary>
	/// <returns></returns>
	public bool IsValidChangeCharacter(int a_index)
	{
		if (IsValidOther()) return true;

		if (!GetPermit(Target.ChangeCharacter)) return false;

		return (m_index == a_index);
	}

	/// <summary>
	/// キャラ顔アイコン出来る状態かどうか
	/// </summary>
	/// <returns></returns>
	public bool IsValidFaceIcon(int a_index)
	{
		if (IsValidOther()) return true;

		if (!GetPermit(Target.CharacterFaceIcon)) return false;

		if (m_mode == Target.CharacterFaceIcon) return (m_index == a_index);
		return true;
	}

	/// <summary>
	/// キャラ顔アイコン出来るようにする
	/// </summary>
	public void ToFaceIcon(int a_index)
	{
		// Face and damage icons exclude each other; enabling one blocks the other, and both allow
		// character changes.
		SetPermit(Target.ChangeCharacter, true);
		SetPermit(Target.CharacterFaceIcon, true);
		SetPermit(Target.CharacterDamageIcon, false);

		m_index = a_index;
		m_mode = Target.CharacterFaceIcon;
	}

	/// <summary>
	/// キャラ顔アイコン不可能
	/// </summary>
	public void EndFaceIcon()
	{
		SetPermit(Target.ChangeCharacter, false);
		SetPermit(Target.CharacterFaceIcon, false);

		m_index = -1;
		m_mode = Target.None;
	}

	/// <summary>
	/// キャラダメアイコン出来る状態かどうか
	/// </summary>
	/// <returns></returns>
	public bool IsValidDamageIcon(int a_index)
	{
		if (IsValidOther()) return true;

		if (!GetPermit(Target.CharacterDamageIcon)) return false;

		if (m_mode == Target.CharacterDamageIcon) return (m_index == a_index);
		return true;
	}

	/// <summary>
	/// キャラダメアイコン出来るようにする
	/// </summary>
	public void ToDamageIcon(int a_index)
	{
		SetPermit(Target.ChangeCharacter, true);
		SetPermit(Target.CharacterFaceIcon, false);
		SetPermit(Target.CharacterDamageIcon, true);

		m_index = a_index;
		m_mode = Target.CharacterDamageIcon;
	}

	/// <summary>
	/// キャラダメアイコン不可能
	/// </summary>
	public void EndDamageIcon()
	{
		SetPermit(Target.ChangeCharacter, false);
		SetPermit(Target.CharacterDamageIcon, false);

		m_index = -1;
		m_mode = Target.None;
	}

	/// <summary>
	/// 全員に対する指揮かどうか
	/// </summary>
	/// <returns></returns>
	public bool IsValidInstructionToEveryone()
	{
		if (IsValidOther()) return true;

		return GetPermit(Target.InstructionToEveryone);
	}

	/// <summary>
	/// 全員に対する指揮を可能にする
	/// </summary>
	public void ToInstructionToEveryone()
	{
		SetPermit(Target.InstructionToEveryone, true);

		m_mode = Target.InstructionToEveryone;
	}

	/// <summary>
	/// 全員に対する指揮終了
	/// </summary>
	public void EndInstructionToEveryone()
	{
		SetPermit(Target.InstructionToEveryone, false);

		m_mode = Target.None;
	}

	/// <summary>
	/// スキルが出来る状態かどうか
	/// </summary>
	/// <returns></returns>
	public bool IsValidSkill(int a_index)
	{
		// With the parameterless ToSkill, m_mode is unchanged, so any index passes.
		if (IsValidOther()) return true;

		if (!GetPermit(Target.SkillSwipe)) return false;

		if (m_mode == Target.SkillSwipe) return (m_index == a_index);
		return true;
	}

	/// <summary>
	/// スキルを有効にする
	/// </summary>
	public void ToSkill(int a_index)
	{
		SetPermit(Target.SkillSwipe, true);

		m_index = a_index;
		m_mode = Target.SkillSwipe;
	}

	/// <summary>
	/// スキルを有効にする
	/// </summary>
	public void ToSkill()
	{
		SetPermit(Target.SkillSwipe, true);
	}

	/// <summary>
	/// スキル終了
	/// </summary>
	public void EndSkill()
	{
		SetPermit(Target.SkillSwipe, false);

		m_index = -1;
		m_mode = Target.None;
	}
}
