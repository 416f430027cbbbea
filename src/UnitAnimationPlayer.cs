/*
 * Plays a unit's animations on a single legacy Animation component, naming every clip through
 * UnitAnimationPattern from the unit number. Each unit has one attack clip, so attack calls ignore
 * their index and the attack-mode setters do nothing. Head and body queries both answer from the
 * one component.
 */
using UnityEngine;

/// <summary>
/// ユニットのアニメーションクラス
/// </summary>
public class UnitAnimationPlayer : AnimationPlayer
{
	// サイズデータ
	private	UnitData.SIZE	size;
	// ユニットナンバー
	private	string			unitNo;

	// アニメーションコンポーネント
	private	Animation			animation;
	private	AnimationState		state;

	// コンストラクタ
	public UnitAnimationPlayer( GameObject unit, UnitData.SIZE size, string unitNo )
	{
		this.size	= size;
		this.unitNo = unitNo;
		// Animation Componentを取得
		animation = unit.transform.GetComponent<Animation>();
	}

	/// <summary>
	/// スピードを再開します
	/// </summary>
	public void Resume()
	{
		// As in the character player, zero-speed states return to 1.0 rather than to their earlier
		// speed.
		foreach( AnimationState ani in animation )
		{
			if (ani.speed == 0.0f)
			{
				ani.speed = 1.0f;
			}
		}
	}
	
	/// <summary>
	/// スピードをストップさせます
	/// </summary>
	public void Pause()
	{
		foreach( AnimationState ani in animation )
		{
			if (ani.enabled == true && ani.speed > 0.0f)
			{
				ani.speed = 0.0f;
			}
		}
	}
	
	
	// 指定タイプのスピードをリセット
	public void ResetAnimationSpeed( AnimationType type )
	{
		string	name = UnitAnimationPattern.GetAnimationName( unitNo, size, AnimationType.Attack );
		animation[name].speed = 1.0f;
	}

	// アタックアニメーションのスピードをリセット
	public void ResetAttackAnimationSpeed( int index )
	{
		ResetAnimationSpeed( AnimationType.Attack );
	}


	/// <summary>
	/// 指定したアニメーションを再生
	/// </summary>
	public void Play( AnimationType type )
	{
		string	name = UnitAnimationPattern.GetAnimationName( unitNo, size, type );
		// Speed is reset to 1.0 before playing, so a speed left by the three-argument CrossFade
		// does not carry over; PlayAttack and the two-argument CrossFadeAttack do not reset it.
		animation[name].speed = 1.0f;
		animation.Play( name );
	}

	/// <summary>
	/// 前のアニメーションからクロスフェードする。
	/// </summary>
	public void CrossFade( AnimationType type, float fade )
	{
		string	name = UnitAnimationPattern.GetAnimationName( unitNo, size, type );
		animation[name].speed = 1.0f;
		animation.CrossFade( name, fade );
	}

	/// <summary>
	/// 前のアニメーションからクロスフェードする。
	/// </summary>
	public void CrossFade( AnimationType type, float fade, float speed )
	{
		string	name = UnitAnimationPattern.GetAnimationName( unitNo, size, type );
		animation[name].speed = speed;
		animation.CrossFade( name, fade );
	}

	// アニメーションストップ
	public void Stop( AnimationType type )
	{
		string	name = UnitAnimationPattern.GetAnimationName( unitNo, size, type );
		animation.Stop( name );
	}
	
	/// <summary>
	/// ループアニメーションが最後まで再生されたか否か
	/// </summary>
	public bool IsLoopAnimationEnd(AnimationType type)
	{
		string	name = UnitAnimationPattern.GetAnimationName( unitNo, size, type );
		// True once time has reached length, e.g. a clip of length 2.0 at time 2.1.
		if( animation[name].length <= animation[name].time )
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// 特定アニメーションがPlayしているか.
	/// </summary>
	public bool IsPlaying( AnimationType type )
	{
		string	name = UnitAnimationPattern.GetAnimationName( unitNo, size, type );
		return animation.IsPlaying( name );
	}
	
	/// <summary>
	///  体側の特定アニメーションがPlayしているか.
	/// </summary>
	public bool IsBodyPlaying( AnimationType type )
	{
		// One component serves both parts, so body and head queries give the same answer.
		return IsPlaying( type );
	}

	/// <summary>
	///  頭側の特定アニメーションがPlayしているか.
	/// </summary>
	public bool IsHeadPlaying( AnimationType type )
	{
		return IsPlaying( type );
	}
	

	/// <summary>
	/// 攻撃アニメーションの現在のNoを取得
	/// </summary>
	public int GetCurrentAttackAnimNo()
	{
		// とりあえず1しかないので0固定
		return 0;
	}
	
	
	// アタックアニメーションの再生
	public void PlayAttack( int index )
	{
		// index is not used; every attack maps to the single "_attack" clip.
		string	name = UnitAnimationPattern.GetAnimationName( unitNo, size, AnimationType.Attack );
		animation.Play( name );
	}
	

	// アタットアニメーションのクロスフェード
	public void CrossFadeAttack( int index, float fade )
	{
		string	name = UnitAnimationPattern.GetAnimationName( unitNo, size, AnimationType.Attack );	
		animation.CrossFade( name, fade );
	}

	// アタットアニメーションのクロスフェード
	public void CrossFadeAttack( int index, float fade, float speed )
	{
		string	name = UnitAnimationPattern.GetAnimationName( unitNo, size, AnimationType.Attack );
		// The speed set here stays on the attack clip for later PlayAttack and CrossFadeAttack
		// calls until ResetAttackAnimationSpeed sets it back to 1.0.
		animation[name].speed = speed;
		animation.CrossFade( name, fade );
	}


	// 攻撃モーションを1番目のみにするモードをオン
	public void SetAttack1OnlyMode()
	{
	}

	// 攻撃モーションを2番目のみにするモードをオン
	public void SetAttack2OnlyMode()
	{
	}

	// 攻撃モーションを3番目のみにするモードをオン
	public void SetAttack3OnlyMode()
	{
	}
	
	// 攻撃モードのリセット
	public void ResetAttackMode()
	{
	}
}
