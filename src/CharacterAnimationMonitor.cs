/*
 * Plays one animation type on a CharacterAnimationPlayer and polls it every frame until it stops
 * playing, then clears its own state and calls the finish callback once. A new PlayAndStartMonitor
 * call replaces whatever was being monitored.
 */
using UnityEngine;

/// <summary>
/// アニメーション監視クラスです。
/// </summary>
public class CharacterAnimationMonitor : MonoBehaviour
{
	/// <summary>
    /// 監視中か取得する
    /// </summary>
	public bool IsMonitoring
	{
		get
		{
			return m_isMonitoring;
		}
	}
	
	private CharacterAnimationPlayer m_targetPlayer;
	private AnimationType m_monitorAnimType;
	private System.Action m_finishCallback;

	private bool m_isMonitoring;

	void Update()
	{
		// 監視中であれば、対象のアニメーションの終了待ちを行う
		if(m_isMonitoring && m_targetPlayer != null)
		{
			if(!m_targetPlayer.IsPlaying(m_monitorAnimType))
			{
				// アニメーション終了コールバックAction取得
				var finishCallback = m_finishCallback;
				// アニメーション終了処理を行う
				Reset();
				// コールバックを呼ぶ
				if(finishCallback != null) finishCallback();
			}
		}
	}
	/// <summary>
    /// 指定したアニメーションを再生し、監視を開始する
    /// </summary>
	public void PlayAndStartMonitor(CharacterAnimationPlayer targetPlayer, AnimationType animType, System.Action finishCallback = null)
	{
		if(targetPlayer == null)
		{
			Console.LogError("CharacterAnimationPlayer null", true);
			return;
		}
		m_targetPlayer = targetPlayer;
		m_monitorAnimType = animType;
		m_finishCallback = finishCallback;
		// 監視対象のアニメーションを再生
		m_targetPlayer.Play(m_monitorAnimType);
		// 監視開始
		m_isMonitoring = true;
	}
	/// <summary>
    /// 監視をリセットする
    /// </summary>
	public void Reset()
	{
		m_isMonitoring = false;
		m_targetPlayer = null;
		m_finishCallback = null;
	}
}
