/*
 * Drives the result-screen pose of the player character from StaticGameVarbs.judge: a winner
 * starts in Idle and moves into win animations after the screen fade, while a loser plays Lose1
 * and stays there.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ユーザー操作キャラに対するコントローラークラス
/// </summary>
public class JudgePlayerController : BaseController {
	/// <summary>
	/// 初期化メソッド。
	/// </summary>
	private IEnumerator Start() {
		this.playerInput = base.GetComponent<SinglePlayerInput>();
		// Waits one frame at a time until a SinglePlayerInput component exists.
		while(this.playerInput == null) {
			this.playerInput = base.GetComponent<SinglePlayerInput>();

			yield return (0);
		}

		this.currentStatus = Status.Start;

		if(StaticGameVarbs.judge == BattleJudge.Win) {
			this.animationPlayer.Play(AnimationType.Idle);
		}else {
			this.animationPlayer.Play(AnimationType.Lose1);
		}
		yield return null;
	}

	/// <summary>
	/// 任意Updateメソッド。
	/// </summary>
	/// <param name="deltaTime">Delta time.</param>
	protected override void DoUpdate(float deltaTime) {
		// After the fade, Idle blends into Win1 over 0.5 s; whenever neither Win1 nor Win2 is
		// playing, Win2 is started again, so Win2 repeats after Win1 ends.
		if(!ScreenMaskFade.IsFading() && StaticGameVarbs.judge == BattleJudge.Win) {
			if(this.animationPlayer.IsPlaying(AnimationType.Idle)) {
				this.animationPlayer.CrossFade(AnimationType.Win1, 0.5f);
			}else {
				if(!this.animationPlayer.IsPlaying(AnimationType.Win1) &&
				   !this.animationPlayer.IsPlaying(AnimationType.Win2)) {
					this.animationPlayer.CrossFade(AnimationType.Win2, 0.1f);
				}
			}
		}
	}
	/// <summary>攻撃。</summary>
	protected override void Attack () {}

	/// <summary>攻撃処理開始。</summary>
	protected override void StartAttackProc () {}

	/// <summary>
	/// ダメージエフェクト。
	/// </summary>
	/// <param name="current">Current.</param>
	/// <param name="total">Total.</param>
	protected override void ShowDamageEffect (int current, int total) {}

	/// <summary>攻撃エフェクト。</summary>
	/// <param name="e">Effect Path.</param>
	protected override void ShowAttackEffect (string e) {}
}
