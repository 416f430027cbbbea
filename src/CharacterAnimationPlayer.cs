/*
 * Drives a character built from separate head and body models, each with its own legacy Animation
 * component, keeping the two in step by sending every play, cross-fade, stop and speed change to
 * both. Clip names come from the shared CharacterAnimationPattern. Typed animations get their
 * names from GetAnimationName, using the bean's gender, weapon, head name and idle type. Attack
 * clips are named by joining a weapon prefix, a gender prefix and GetRandomAttackName for an
 * attack index. Play and cross-fade calls act only when both names resolve to a state, and
 * otherwise log both names. The bean is read on every call, so changes to its gender, weapon or
 * idle type take effect on the next call.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// キャラクターのアニメーションプレイヤークラス
/// </summary>
public class CharacterAnimationPlayer : AnimationPlayer
{
	// モデルのデータ
	private	ModelBean bean;

	// アニメーションコンポーネント(ヘッド/ボディ)
	private	Animation			headAnimation;
	private	Animation			bodyAnimation;
	private	AnimationState	headState;
	private	AnimationState	bodyState;

	private	int	attackAnimNoFrom = 1;	//<! 攻撃アニメーションの始め番号
	private	int	attackAnimNoTo   = 4;	//<! 攻撃アニメーションの終わり番号
	
	private	List<int>	attackNoList;		//<! 特仕様：再生する攻撃モーションのNo

	private	bool	playAttack1Only = false;
	private	bool	playAttack2Only = false;
	private	bool	playAttack3Only = false;

	/// <summary>
	/// Builds every clip name; the three-argument constructor configures it with Construct first,
	/// while the single-argument constructor uses it as created here.
	/// </summary>
	private CharacterAnimationPattern animationPattern = new CharacterAnimationPattern();
	
	// コンストラクタ
	public CharacterAnimationPlayer( ModelBean bean )
	{
		// bean設定
		this.bean = bean;			
		// Animation Componentを取得
		headAnimation = bean.Head.transform.GetComponent<Animation>();		
		// bean.Head and bean.Body must already exist, since their Animation components are fetched
		// once here and reused by every later call.
		bodyAnimation = bean.Body.transform.GetComponent<Animation>();
	}
	
	// コンストラクタ
	public CharacterAnimationPlayer( ModelBean bean ,string skillAnimName, int patternNo)
	{
		// bean設定
		this.bean = bean;	
		// スキルアニメーション用のアニメーションパターンを作成
		animationPattern.Construct(patternNo, skillAnimName);
		// Animation Componentを取得
		headAnimation = bean.Head.transform.GetComponent<Animation>();		
		bodyAnimation = bean.Body.transform.GetComponent<Animation>();
	}
	
	// 指定アニメーションスピードを設定
	public void SetAttackAnimationSpeed( float speed )
	{
		// Attack indices run from attackAnimNoFrom up to but excluding attackAnimNoTo, so with 1
		// and 4 the indices 1, 2 and 3 are set; body and head names differ only by the bool passed
		// to GetRandomAttackName.
		for( int i = attackAnimNoFrom; i < attackAnimNoTo; ++i )
		{
			string	genderPrefix = animationPattern.GetGenderPrefix( bean.GenderType );
			string weaponPrefix = animationPattern.GetWeaponPrefix (bean.WeaponType);
			
			// Attack names are built as weapon prefix, then gender prefix, then the suffix for the
			// index; every attack method here joins them in this same order.
			string	headAttackName = weaponPrefix + genderPrefix + animationPattern.GetRandomAttackName( i, false );
			string	bodyAttackName = weaponPrefix + genderPrefix + animationPattern.GetRandomAttackName( i, true );
			
			// Unity's Animation indexer yields null for an unknown name, so each attack clip in
			// the range must exist on both components.
			bodyAnimation[bodyAttackName].speed = speed;
			headAnimation[headAttackName].speed = speed;
		}
	}

	/// <summary>
	/// スピードを再開します
	/// </summary>
	public void Resume()
	{
		// Every state at speed 0 goes back to 1.0 rather than to its speed before Pause, so a clip
		// cross-faded at 1.5 resumes at 1.0; a state set to 0 by other code is restarted too.
		foreach( AnimationState ani in headAnimation )
		{
			if (ani.speed == 0.0f)
			{
				ani.speed = 1.0f;
			}
		}
		foreach( AnimationState ani in bodyAnimation )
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
		// Only enabled states with a positive speed are frozen; disabled states and those with
		// zero or negative speed keep their value.
		foreach( AnimationState ani in headAnimation )
		{
			if (ani.enabled == true && ani.speed > 0.0f)
			{
				ani.speed = 0.0f;
			}
		}
		foreach( AnimationState ani in bodyAnimation )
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
		// GetAnimationName fills the names through ref parameters, body first and head second, the
		// reverse of the order these locals are declared in.
		string	headName = "";
		string	bodyName = "";

		// アニメーション名
		animationPattern.GetAnimationName( bean.GenderType, bean.WeaponType,
										   type, bean.Head.name, bean.IdleType,
										   ref bodyName, ref headName, true );
		// Bodyアニメーションスピードをリセット
		bodyAnimation[bodyName].speed = 1.0f;
		// Headアニメーションスピードをリセット
		headAnimation[headName].speed = 1.0f;
	}

	// アタックアニメーションのスピードをリセット
	public void ResetAttackAnimationSpeed( int index )
	{
		// Builds the same pair of names as PlayAttack does for this index, so calling this after a
		// speed-setting CrossFadeAttack puts those clips back to 1.0.
		string	genderPrefix = animationPattern.GetGenderPrefix( bean.GenderType );
		string weaponPrefix = animationPattern.GetWeaponPrefix (bean.WeaponType);

		string	headAttackName = weaponPrefix + genderPrefix + animationPattern.GetRandomAttackName( index, false );
		string	bodyAttackName = weaponPrefix + genderPrefix + animationPattern.GetRandomAttackName( index, true );
		
		// Bodyアニメーションスピードをリセット
		bodyAnimation[bodyAttackName].speed = 1.0f;
		// Headアニメーションスピードをリセット
		headAnimation[headAttackName].speed = 1.0f;		
	}
	
	/// <summary>
	/// 攻撃アニメーションの現在のNoを取得
	/// </summary>
	public int GetCurrentAttackAnimNo()
	{
		return animationPattern.GetCurrentAttackAnimNo();
	}


	/// <summary>
	/// 指定したアニメーションを再生
	/// </summary>
	public void Play( AnimationType type )
	{
		string	headName = "";
		string	bodyName = "";

		animationPattern.GetAnimationName( bean.GenderType, bean.WeaponType,
										   type, bean.Head.name, bean.IdleType,
										   ref bodyName, ref headName, true );
										   
		// Both states must exist before either starts, so the head never plays without the body;
		// when one is missing nothing plays and both names are logged so the missing one can be
		// spotted.
		if( bodyAnimation[bodyName] != null && headAnimation[headName] != null )
		{
			bodyAnimation.Play( bodyName );
			headAnimation.Play( headName );
		}
		else
		{
			Console.LogError( bodyName, true );
			Console.LogError( headName, true );
		}
	}

	// アタックアニメーションの再生
	public void PlayAttack( int index )
	{
		string	genderPrefix = animationPattern.GetGenderPrefix( bean.GenderType );
		string weaponPrefix = animationPattern.GetWeaponPrefix (bean.WeaponType);

		string	headAttackName = weaponPrefix + genderPrefix + animationPattern.GetRandomAttackName( index, false );
		string	bodyAttackName = weaponPrefix + genderPrefix + animationPattern.GetRandomAttackName( index, true );
										   
		// Same both-or-neither rule as Play, applied to the attack names for the given index.
		if( bodyAnimation[bodyAttackName] != null && headAnimation[headAttackName] != null )
		{
			bodyAnimation.Play( bodyAttackName );
			headAnimation.Play( headAttackName );
		}
		else
		{
			Console.LogError( bodyAttackName, true );
			Console.LogError( headAttackName, true );			
		}		
	}


	/// <summary>
	/// 前のアニメーションからクロスフェードする。
	/// </summary>
	public void CrossFade( AnimationType type, float fade )
	{
		string	headName = "";
		string	bodyName = "";

		animationPattern.GetAnimationName( bean.GenderType, bean.WeaponType,
										   type, bean.Head.name, bean.IdleType,
										   ref bodyName, ref headName, true );
										   
		// fade is passed unchanged to both components, so head and body blend over the same
		// duration.
		if( bodyAnimation[bodyName] != null && headAnimation[headName] != null )
		{
			bodyAnimation.CrossFade( bodyName, fade );
			headAnimation.CrossFade( headName, fade );
		}
		else
		{
			Console.LogError( bodyName, true );
			Console.LogError( headName, true );
		}
	}
	
	
	// アタットアニメーションのクロスフェード
	public void CrossFadeAttack( int index, float fade )
	{
		string	genderPrefix = animationPattern.GetGenderPrefix( bean.GenderType );
		string weaponPrefix = animationPattern.GetWeaponPrefix (bean.WeaponType);

		string	headAttackName = weaponPrefix + genderPrefix + animationPattern.GetRandomAttackName( index, false );
		string	bodyAttackName = weaponPrefix + genderPrefix + animationPattern.GetRandomAttackName( index, true );
											   
		if( bodyAnimation[bodyAttackName] != null && headAnimation[headAttackName] != null )
		{
			bodyAnimation.CrossFade( bodyAttackName, fade );
			headAnimation.CrossFade( headAttackName, fade );
		}
		else
		{
			Console.LogError( bodyAttackName, true );
			Console.LogError( headAttackName, true );
		}		
	}
	
	// アタットアニメーションのクロスフェード
	public void CrossFadeAttack( int index, float fade, float speed )
	{
		string	genderPrefix = animationPattern.GetGenderPrefix( bean.GenderType );
		string weaponPrefix = animationPattern.GetWeaponPrefix (bean.WeaponType);

		string	headAttackName = weaponPrefix + genderPrefix + animationPattern.GetRandomAttackName( index, false );
		string	bodyAttackName = weaponPrefix + genderPrefix + animationPattern.GetRandomAttackName( index, true );
											   
		if( bodyAnimation[bodyAttackName] != null && headAnimation[headAttackName] != null )
		{
			// Speed is set before the cross-fade starts, so the clip already runs at the new speed
			// during the blend, and it keeps that speed until reset or changed.
			bodyAnimation[bodyAttackName].speed = speed;
			headAnimation[headAttackName].speed = speed;
		
			bodyAnimation.CrossFade( bodyAttackName, fade );
			headAnimation.CrossFade( headAttackName, fade );
		}
		else
		{
			Console.LogError( bodyAttackName, true );
			Console.LogError( headAttackName, true );
		}				
	}	


	/// <summary>
	/// 前のアニメーションからクロスフェードする。
	/// </summary>
	public void CrossFade( AnimationType type, float fade, float speed )
	{
		string	headName = "";
		string	bodyName = "";

		animationPattern.GetAnimationName( bean.GenderType, bean.WeaponType,
										   type, bean.Head.name, bean.IdleType,
										   ref bodyName, ref headName, true );
										   
		if( bodyAnimation[bodyName] != null && headAnimation[headName] != null )
		{
			bodyAnimation[bodyName].speed = speed;
			headAnimation[headName].speed = speed;
		
			bodyAnimation.CrossFade( bodyName, fade );
			headAnimation.CrossFade( headName, fade );
		}
		else
		{
			Console.LogError( bodyName, true );
			Console.LogError( headName, true );
		}
	}

	// アニメーションストップ
	public void Stop( AnimationType type )
	{
		string	headName = "";
		string	bodyName = "";

		// 特別処理 : Attackの時は全てのAttackアニメーションを停止する
		if( type == AnimationType.Attack )
		{
			string	genderPrefix = animationPattern.GetGenderPrefix( bean.GenderType );
			string weaponPrefix = animationPattern.GetWeaponPrefix (bean.WeaponType);

			// For Attack, every index from attackAnimNoFrom to attackAnimNoTo minus one is stopped
			// on both components, so whichever attack clip is running gets halted.
			for( int i = attackAnimNoFrom; i < attackAnimNoTo; ++i )
			{
				headName = weaponPrefix + genderPrefix + animationPattern.GetRandomAttackName( i, false );
				bodyName = weaponPrefix + genderPrefix + animationPattern.GetRandomAttackName( i, true );

				bodyAnimation.Stop( bodyName );
				headAnimation.Stop( headName );
			}
		}
		else
		{
			// アニメーション名
			animationPattern.GetAnimationName( bean.GenderType, bean.WeaponType,
											   type, bean.Head.name, bean.IdleType,
											   ref bodyName, ref headName, true );
			bodyAnimation.Stop( bodyName );
			headAnimation.Stop( headName );
		}
	}
	
	/// <summary>
	/// ループアニメーションが最後まで再生されたか否か
	/// </summary>
	public bool IsLoopAnimationEnd(AnimationType type)
	{
		string	headName = "";
		string	bodyName = "";
			
		animationPattern.GetAnimationName( bean.GenderType, bean.WeaponType,
										   type, bean.Head.name, bean.IdleType,
										   ref bodyName, ref headName, true );		
		
		// True only when both states have reached their length; for example a body of length 1.0
		// at time 1.2 with a head of length 1.0 at time 0.8 gives false.
		if (bodyAnimation[bodyName].length <= bodyAnimation[bodyName].time &&
			headAnimation[headName].length <= headAnimation[headName].time)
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
		string	headName = "";
		string	bodyName = "";

		// 特別処理 : Attackの時は全てのAttackアニメーションを確認する
		if( type == AnimationType.Attack )
		{
			string	genderPrefix = animationPattern.GetGenderPrefix( bean.GenderType );
			string weaponPrefix = animationPattern.GetWeaponPrefix (bean.WeaponType);

			// Attack counts as playing only when a single index has both its body and its head
			// clip playing; a body clip for index 1 with a head clip for index 2 gives false.
			for( int i = attackAnimNoFrom; i < attackAnimNoTo; ++i )
			{
				headName = weaponPrefix + genderPrefix + animationPattern.GetRandomAttackName( i, false );
				bodyName = weaponPrefix + genderPrefix + animationPattern.GetRandomAttackName( i, true );
				
				if( bodyAnimation.IsPlaying( bodyName ) == true &&
					headAnimation.IsPlaying( headName ) == true )
				{
					return true;
				}
			}

			return false;
		}
		else
		{
			// アニメーション名
			animationPattern.GetAnimationName( bean.GenderType, bean.WeaponType,
											   type, bean.Head.name, bean.IdleType,
											   ref bodyName, ref headName, true );
			// Both components must report the clip as playing for true.
			return bodyAnimation.IsPlaying( bodyName ) && headAnimation.IsPlaying( headName );			
		}
	}

	/// <summary>
	///  体側の特定アニメーションがPlayしているか.
	/// </summary>
	public bool IsBodyPlaying(AnimationType type)
	{
		string headName = "";
		string bodyName = "";

		// 特別処理 : Attackの時は全てのAttackアニメーションを確認する
		if ( type == AnimationType.Attack ) 
		{
			string genderPrefix = animationPattern.GetGenderPrefix (bean.GenderType);
			string weaponPrefix = animationPattern.GetWeaponPrefix (bean.WeaponType);

			// Unlike IsPlaying, only the body component is checked, so any attack index playing on
			// the body alone returns true.
			for (int i = attackAnimNoFrom; i < attackAnimNoTo; ++i) 
			{
				bodyName = weaponPrefix + genderPrefix + animationPattern.GetRandomAttackName (i, true);

				if ( bodyAnimation.IsPlaying( bodyName ) == true )
				{
					return true;
				}
			}

			return false;
		} 
		else
		{
			// アニメーション名
			animationPattern.GetAnimationName (bean.GenderType, bean.WeaponType,
				type, bean.Head.name, bean.IdleType,
				ref bodyName, ref headName, true);
			return bodyAnimation.IsPlaying (bodyName);			
		}
	}

	/// <summary>
	///  頭側の特定アニメーションがPlayしているか.
	/// </summary>
	public bool IsHeadPlaying(AnimationType type)
	{
		string headName = "";
		string bodyName = "";

		// 特別処理 : Attackの時は全てのAttackアニメーションを確認する
		if ( type == AnimationType.Attack ) 
		{
			string genderPrefix = animationPattern.GetGenderPrefix (bean.GenderType);
			string weaponPrefix = animationPattern.GetWeaponPrefix (bean.WeaponType);

			// Mirrors IsBodyPlaying for the head component only.
			for (int i = attackAnimNoFrom; i < attackAnimNoTo; ++i) 
			{
				headName = weaponPrefix + genderPrefix + animationPattern.GetRandomAttackName (i, false);

				if ( headAnimation.IsPlaying( headName ) == true )
				{
					return true;
				}
			}

			return false;
		} 
		else
		{
			// アニメーション名
			animationPattern.GetAnimationName (bean.GenderType, bean.WeaponType,
				type, bean.Head.name, bean.IdleType,
				ref bodyName, ref headName, true);
			return headAnimation.IsPlaying (headName);			
		}
	}

	// 衣装Prefix取得
	private	string	GetCostumePrefix()
	{
		// 一旦　女性決め打ち
		return "cos_f_";
	}
	
	
	// 攻撃モーションを1番目のみにするモードをオン
	public void SetAttack1OnlyMode()
	{
		// Each mode setter clears all three flags first, so at most one of them is true at a time.
		ResetAttackMode();
		playAttack1Only = true;
	}

	// 攻撃モーションを2番目のみにするモードをオン
	public void SetAttack2OnlyMode()
	{
		ResetAttackMode();
		playAttack2Only = true;
	}

	// 攻撃モーションを3番目のみにするモードをオン
	public void SetAttack3OnlyMode()
	{
		ResetAttackMode();
		playAttack3Only = true;
	}
	
	// 攻撃モードのリセット
	public void ResetAttackMode()
	{
		playAttack1Only = false;
		playAttack2Only = false;
		playAttack3Only = false;		
	}
	


	/// <summary>
	/// 指定のアニメ―ションを再生できるか
	/// 特別な理由がなければ使用しないように
	/// </summary>
	/// <returns>再生できる場合<c>true</c>、それ以外は<c>false</c></returns>
	/// <param name="type">アニメーションの種類</param>
	public bool AnimPlayCheck(AnimationType type)
	{
		string	headName = "";
		string	bodyName = "";
		
		switch (type) {
		case AnimationType.HomeIdle1_1:
		case AnimationType.HomeIdle2_1:
		case AnimationType.HomeIdle1_2:
		case AnimationType.HomeIdle2_2:
		case AnimationType.HomeIdle1_3:
		case AnimationType.HomeIdle2_3:
			// Home idle types are looked up with WeaponType.None, so their names ignore any held
			// weapon.
			animationPattern.GetAnimationName(bean.GenderType, WeaponType.None, type, bean.Head.name, bean.IdleType,
				ref bodyName, ref headName, true);
			break;
		default:
			WeaponType weaponType = bean.WeaponType;
			// Other types take the weapon type from the right weapon's name when one is held,
			// which can differ from bean.WeaponType, and fall back to bean.WeaponType otherwise.
			if(bean.WeaponR != null)
			{
				weaponType = ModelStaticData.GetWeaponType(bean.WeaponR.name);
			}
			animationPattern.GetAnimationName(bean.GenderType, weaponType, type,  bean.Head.name, bean.IdleType,
				ref bodyName, ref headName, true);
			break;
		}
		
		
		// Only checks that both states exist; nothing is played or changed.
		if( bodyAnimation[bodyName] != null && headAnimation[headName] != null )
		{
			return true;
		}
		return false;
	}
}
