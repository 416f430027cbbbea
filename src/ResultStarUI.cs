/*
 * Play switches on a game-time counter that Update advances each frame, firing the sparkle and the
 * shake once each when their frame is reached and stopping once both have fired. Reset clears
 * every flag and the shaker, so it must run before reuse and before shaker is set. Skip jumps to
 * the end state without shaking.
 */
using System;
using UnityEngine;

/// <summary>
/// One star of the clear bonus: it appears when played, its sparkle starts effectStartFrame later
/// and the camera shakes shakeStartFrame later (frames at 30 per second of game time, counted from
/// Play).
/// </summary>
public class ResultStarUI : MonoBehaviour
{
	//------------------------------
	// 定数
	//------------------------------
	private const string StarAnimationPath = "StarAnim";
	private const string EffectAnimationPath = "EffectAnim";

	//------------------------------
	// メンバ
	//------------------------------
	private GarbezaSsSpritePlayer m_starAnimation = null;
	private GarbezaSsSpritePlayer m_effectAnimation = null;

	/// <summary>
	/// Seconds of game time since Play; nowFrame turns it into frames, so 0.5 s reads as frame 15.
	/// </summary>
	private float m_counter = 0f;
	private bool m_active = false;
	private bool m_played = false;
	private bool m_effectPlayed = false;
	private bool m_shaked = false;

	//------------------------------
	// プロパティ
	//------------------------------
	public ResultStateEvaluationDropItem resultState { private get; set; }

	/// <summary>エフェクト開始フレーム (Play から)</summary>
	public float effectStartFrame { get; set; }

	/// <summary>揺れ開始フレーム (Play から)</summary>
	public float shakeStartFrame { get; set; }

	/// <summary>エフェクトをループさせるか</summary>
	public bool isLoop { get; set; }

	/// <summary>画面を揺らす処理</summary>
	public Action shaker { private get; set; }

	private float nowFrame { get { return m_counter * 30f; } }

	//------------------------------
	// メソッド
	//------------------------------
	void Awake()
	{
		Utility.FindChildAndComponentNullCheck(gameObject, StarAnimationPath, out m_starAnimation);
		Utility.FindChildAndComponentNullCheck(gameObject, EffectAnimationPath, out m_effectAnimation);
	}

	void Update()
	{
		if (!m_active)
		{
			return;
		}

		// With effectStartFrame 0 the sparkle starts on the first Update after Play, before any
		// time is added.
		if (!m_effectPlayed && nowFrame >= effectStartFrame)
		{
			PlayEffect();
		}

		if (!m_shaked && nowFrame >= shakeStartFrame)
		{
			m_shaked = true;
			if (shaker != null)
			{
				shaker();
			}
		}

		// Checked before time is added, so the counter stops at the frame of the last event.
		if (m_effectPlayed && m_shaked)
		{
			m_active = false;
			return;
		}

		// Falls back to Unity's deltaTime when no result state or time manager is set.
		m_counter += (resultState != null && resultState.timeManager != null) ? resultState.timeManager.Dt() : Time.deltaTime;
	}

	public void Reset()
	{
		m_counter = 0f;
		m_active = false;
		m_played = false;
		m_effectPlayed = false;
		m_shaked = false;
		// The shaker is dropped here, so the caller has to set it again after each Reset.
		shaker = null;

		if (m_starAnimation != null)
		{
			m_starAnimation.Stop();
			m_starAnimation.gameObject.SetActive(false);
		}
		if (m_effectAnimation != null)
		{
			m_effectAnimation.Stop();
			m_effectAnimation.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 星を出す (毎フレーム呼ばれてもよい; 最初の１回だけ効く)
	/// </summary>
	public void Play()
	{
		if (m_played)
		{
			return;
		}
		m_played = true;
		m_active = true;

		if (m_starAnimation != null)
		{
			m_starAnimation.gameObject.SetActive(true);
			m_starAnimation.Play(false, null);
		}
	}

	/// <summary>
	/// 最後の状態へ: 星は出たまま、エフェクトはループなら再生、揺れはなし
	/// </summary>
	public void Skip()
	{
		if (m_starAnimation != null)
		{
			m_starAnimation.gameObject.SetActive(true);
			// A star never played starts its animation before being jumped to its last frame.
			if (!m_played)
			{
				m_starAnimation.Play(false, null);
			}
			m_starAnimation.SetFrame(m_starAnimation.GetMaxFrame());
		}

		if (!m_effectPlayed)
		{
			PlayEffect();
			// A looping sparkle keeps running; a one-shot sparkle is jumped to its last frame.
			if (!isLoop && m_effectAnimation != null)
			{
				m_effectAnimation.SetFrame(m_effectAnimation.GetMaxFrame());
			}
		}

		m_played = true;
		// Marked as shaken so no shake follows a skip.
		m_shaked = true;
		m_active = false;
	}

	private void PlayEffect()
	{
		m_effectPlayed = true;
		if (m_effectAnimation == null)
		{
			return;
		}
		m_effectAnimation.gameObject.SetActive(true);
		m_effectAnimation.Play(isLoop, null);
	}
}
