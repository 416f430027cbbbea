/// <summary>
/// アニメーションの種類
/// </summary>
public enum AnimationType
{
	Idle = 0,
	Run,
	Attack,
	Die,
	Win1,
	Win2,
	Lose1,
	Lose2,
	Skill,
	/// <summary>
	/// Evaluates to 9, the count of Idle through Skill; being a member itself, it pushes
	/// HomeIdle1_1 to 10.
	/// </summary>
	MaxNum,
	HomeIdle1_1,
	HomeIdle2_1,
	HomeIdle1_2,
	HomeIdle2_2,
	HomeIdle1_3,
	HomeIdle2_3,
	ExIdle,
	Evolution,
	CreateHeart,
	OpenPandora,
	/// <summary>
	/// Explicitly 20, one past OpenPandora's implicit 19, so it counts every value from 0.
	/// </summary>
	Length = 20,
}

/// <summary>
/// アニメーションクラスインターフェース
/// </summary>
public interface AnimationPlayer
{
	/**
	 * 通常アニメーション再生
	 */
	void Play(AnimationType type);
	
	/**
	 * 攻撃アニメーション再生
	 */
	void PlayAttack(int index);
	
	/**
	 * 通常アニメーション再生
	 */
	void CrossFade(AnimationType type, float fade = 0.3f);
	/// <summary>
	/// Speed overload; unlike the two-argument form, fade has no default and must be given.
	/// </summary>
	void CrossFade(AnimationType type, float fade, float speed);
	
	/**
	 * 攻撃アニメーション再生
	 */
	void CrossFadeAttack(int index, float fade);
	/// <summary>
	/// Same pattern as CrossFade, but the attack animation is chosen by index instead of
	/// AnimationType.
	/// </summary>
	void CrossFadeAttack(int index, float fade, float speed);
	
	/**
	 * アニメーション速度リセット
	 */
	void ResetAnimationSpeed(AnimationType type);
	/// <summary>
	/// Attack animations are selected by int index, so their speed reset takes an index, not
	/// AnimationType.
	/// </summary>
	void ResetAttackAnimationSpeed(int index);
	
	/**
	 * 停止
	 */
	void Stop(AnimationType type);
	
	/**
	 * 再生終了判定
	 */
	bool IsLoopAnimationEnd(AnimationType type);
	
	/**
	 * 再生中判定
	 */
	bool IsPlaying(AnimationType type);
	
	/**
	 * ボディ部分の再生判定（バトルカットイン用）
	 */
	bool IsBodyPlaying(AnimationType type);
	
	/**
	 * ヘッド部分の再生判定
	 */
	bool IsHeadPlaying(AnimationType type);
	
	/**
	 * アニメーションストップ
	 */
	void Pause();
	
	/**
	 * アニメーションリザルム
	 */
	void Resume();
	
	/**
	 * Attack1のアニメーションを連続で流す
	 */
	void SetAttack1OnlyMode();
	
	/**
	 * Attack2のアニメーションを連続で流す
	 */
	void SetAttack2OnlyMode();
	
	/**
	 * Attack3のアニメーションを連続で流す
	 */
	void SetAttack3OnlyMode();
	
	/**
	 * AttackのアニメーションをON
	 */
	void ResetAttackMode();
	
	/**
	 * 現在のアニメーション番号を取得
	 */
	int GetCurrentAttackAnimNo();
}
