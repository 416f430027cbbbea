/*
 * Drives one chest through reset, appearance and flight. Reset puts it back at its starting place,
 * hidden, with a rank. PlayEffectAnimation plays the appear effect once and shows the sprite when
 * it ends, and a rank of 0 never shows. StartMove waits, then moves the chest in world space to a
 * target over the frames Reset was given, hides it and calls the callback on arrival. Time comes
 * from the result state's time manager when there is one, else from Unity's frame time.
 */
using System;
using UnityEngine;

/// <summary>
/// A treasure chest won on the result screen: an appearing effect shows it, then it flies to the
/// slot of its item in the item list. Frames are counted at 30 per second of game time.
/// </summary>
public class ResultTresureUI : MonoBehaviour
{
	//------------------------------
	// 定数
	//------------------------------
	private const string SpritePath = "TresureSprite";
	private const string EffectAnimPath = "EffectAnim";

	//------------------------------
	// メンバ
	//------------------------------
	/// <summary>宝箱の画像</summary>
	protected UISprite m_sprite = null;
	/// <summary>出現エフェクト</summary>
	protected GarbezaSsSpritePlayer m_effectAnim = null;
	/// <summary>宝箱のランク (0 なら宝箱なし)</summary>
	protected int m_rank = 0;

	/// <summary>
	/// Length of the flight in frames, set by Reset; Update turns it into seconds at 30 per second.
	/// </summary>
	private float m_moveFrame = 0f;
	/// <summary>
	/// Taken once in Awake, before any flight, so Reset can return the chest here after it has
	/// moved.
	/// </summary>
	private Vector3 m_startLocalPosition = Vector3.zero;
	private bool m_isPlayingEffect = false;

	private bool m_isMoving = false;
	private float m_moveWait = 0f;
	private float m_moveRate = 0f;
	private Vector3 m_moveFrom = Vector3.zero;
	private Vector3 m_moveTo = Vector3.zero;
	private Action m_moveCallback = null;

	/// <summary>戦闘終了ステート</summary>
	public ResultStateEvaluationDropItem resultState { protected get; set; }

	//------------------------------
	// メソッド
	//------------------------------
	protected virtual void Awake()
	{
		Utility.FindChildAndComponentNullCheck(gameObject, SpritePath, out m_sprite);
		Utility.FindChildAndComponentNullCheck(gameObject, EffectAnimPath, out m_effectAnim);
		m_startLocalPosition = transform.localPosition;
	}

	protected virtual void Update()
	{
		if (!m_isMoving)
		{
			return;
		}

		float dt = (resultState != null && resultState.timeManager != null) ? resultState.timeManager.Dt() : Time.deltaTime;

		// 移動開始待ち
		if (m_moveWait > 0f)
		{
			m_moveWait -= dt;
			if (m_moveWait > 0f)
			{
				return;
			}
			// The flight starts from where the chest stands when the wait ends, not where it stood
			// when StartMove was called.
			m_moveFrom = transform.position;
		}

		float moveTime = m_moveFrame / 30f;
		// Each tick adds dt over the flight time: 6 frames is 0.2 s, so a dt of 0.05 adds 0.25 and
		// the chest lands on the fourth tick. A flight of 0 frames or fewer lands at once.
		m_moveRate = (moveTime > 0f) ? m_moveRate + dt / moveTime : 1f;
		transform.position = Vector3.Lerp(m_moveFrom, m_moveTo, Mathf.Clamp01(m_moveRate));
		if (m_moveRate < 1f)
		{
			return;
		}

		// 到着: 宝箱はアイテム側で表示される
		EndMove();
		// The callback is cleared before it runs, so a callback that starts a new move keeps its
		// own callback.
		Action callback = m_moveCallback;
		m_moveCallback = null;
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// 初期化: ランク(0 なら宝箱なし)と移動にかけるフレーム数
	/// </summary>
	public virtual void Reset(int a_rank, float a_moveFrame)
	{
		m_rank = a_rank;
		m_moveFrame = a_moveFrame;
		m_isPlayingEffect = false;
		m_isMoving = false;
		m_moveCallback = null;
		transform.localPosition = m_startLocalPosition;
		gameObject.SetActive(true);

		if (m_sprite != null)
		{
			m_sprite.gameObject.SetActive(false);
		}
		if (m_effectAnim != null)
		{
			m_effectAnim.Stop();
			m_effectAnim.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 出現エフェクトを再生 (毎フレーム呼ばれてもよい)。終わると宝箱が見える
	/// </summary>
	public void PlayEffectAnimation()
	{
		// The flag keeps a call made every frame from restarting the effect.
		if (m_isPlayingEffect || m_rank == 0)
		{
			return;
		}
		m_isPlayingEffect = true;

		if (m_effectAnim == null)
		{
			ShowSprite();
			return;
		}
		m_effectAnim.gameObject.SetActive(true);
		m_effectAnim.Play(false, ShowSprite);
	}

	/// <summary>
	/// 出現エフェクトのスキップ: 最終フレームにして宝箱を見せる
	/// </summary>
	public virtual void SkipEffectAnimation()
	{
		if (m_rank == 0)
		{
			return;
		}

		if (m_effectAnim != null)
		{
			m_effectAnim.gameObject.SetActive(true);
			// The effect is started only if it has not run yet, then set straight to its last
			// frame.
			if (!m_isPlayingEffect)
			{
				m_effectAnim.Play(false, null);
			}
			m_effectAnim.SetFrame(m_effectAnim.GetMaxFrame());
		}
		m_isPlayingEffect = true;
		ShowSprite();
	}

	/// <summary>
	/// 移動開始: a_startFrame フレーム待ってから、Reset で受けたフレーム数で a_target (ワールド座標) へ。
	/// 着いたら宝箱を隠して a_callback を呼ぶ
	/// </summary>
	public void StartMove(Vector3 a_target, Action a_callback, float a_startFrame)
	{
		m_moveTo = a_target;
		m_moveFrom = transform.position;
		m_moveCallback = a_callback;
		// A start frame of 0 makes the flight begin on the next Update.
		m_moveWait = a_startFrame / 30f;
		m_moveRate = 0f;
		m_isMoving = true;
	}

	/// <summary>
	/// 移動のスキップ: 行き先に置いて隠す (コールバックは呼ばない; 呼び出し側がアイテム側をスキップする)
	/// </summary>
	public void SkipMove()
	{
		if (m_isMoving)
		{
			transform.position = m_moveTo;
		}
		m_moveCallback = null;
		EndMove();
	}

	private void EndMove()
	{
		m_isMoving = false;
		if (m_sprite != null)
		{
			m_sprite.gameObject.SetActive(false);
		}
		if (m_effectAnim != null)
		{
			m_effectAnim.gameObject.SetActive(false);
		}
	}

	private void ShowSprite()
	{
		if (m_sprite != null)
		{
			m_sprite.gameObject.SetActive(true);
		}
	}
}
