/*
 * Lock overlay for a home menu entry. SetState shows the locked frame for Lock and DirectUnlock,
 * hides the overlay for Unlocked, and shows it for any other state. DirectUnlock also arms a flag.
 * Update waits until no screen fade is running, the current scene object is SceneHome and the home
 * show process is Completed. It then plays the unlock animation once and hides the overlay when
 * the animation finishes.
 */
using UnityEngine;

/// <summary>
/// ホーム画面メニューのロック用UI
/// </summary>
public class HomeMenuLockUI : MonoBehaviour {

	// 解除演出の開始待ち
	private bool dirStartTiming = false;

	private GarbezaSsSpritePlayer	m_LockAnimation;	// ロックアニメーション

	void Awake()
	{
		gameObject.SetActive(true);

		// Lockアニメーション用
		if ( !Utility.FindChildAndComponentNullCheck<GarbezaSsSpritePlayer>(gameObject, "LockAnimation", out m_LockAnimation) )
			return;
	}

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		if ( dirStartTiming && ScreenMaskFade.IsFading() == false && Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome" )
		{
			SceneHome cSceneHome = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
			if (cSceneHome.HomeShowProcess == SceneHome.ShowProcess.Completed)
			{
				// The flag is cleared before Play, so the animation starts only once per
				// DirectUnlock.
				dirStartTiming	= false;
				m_LockAnimation.Play(false, () => onFinishTweenAlpha());
			}
		}
	}


	/// <summary>
	/// アルファ変化終了時
	/// </summary>
	private void onFinishTweenAlpha()
	{
		// メニューのアニメーションが終了したら、非表示にする
		gameObject.SetActive(false);
	}

    /// <summary>
    /// ステートの設定
    /// </summary>
    /// <param name="state"></param>
    public void SetState(UserStatusData.FuncState state)
    {
		switch(state)
		{
			case UserStatusData.FuncState.Lock:
				// ロック中
				gameObject.SetActive(true);
				m_LockAnimation.SetFrame(1);			// ロック状態のフレーム
				break;

			case UserStatusData.FuncState.DirectUnlock:
				// 演出付き解除
				gameObject.SetActive(true);
				dirStartTiming = true;
				m_LockAnimation.SetFrame(1);			// ロック状態のフレーム
				break;
			case UserStatusData.FuncState.Unlocked:
				// 解除状態
				gameObject.SetActive(false);
				break;

			default:
				// 解除
				gameObject.SetActive(true);
				break;
		}
    }
}
