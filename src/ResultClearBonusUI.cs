/*
 * Plays the clear-bonus presentation on its own clock. Reset copies the time, win and damage star
 * results into m_getBonus and configures the star and treasure widgets. Play starts the clock, and
 * Update starts the ribbon, the star frame and each earned star and treasure once the frame count
 * passes their start frames. Skip forces everything to its end. resultState and SetTresure must
 * come before Reset for the treasures to get their counts and state.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResultClearBonusUI : MonoBehaviour
{
	#region 定数
	private const string TresurePattern = "ClearItemAll_{0:00}";
	private const string RibbonAnimationPath = "RibbonAnim";
	private const string StarFrameAnimationPath = "StarFrameAnim";
	private const string StarPathPattern = "StarAll/StarAll_{0:00}";
	#endregion
	#region プロパティ
	/// <summary>
	/// Supplies timeManager for the clock and is handed to every star and treasure widget.
	/// </summary>
	public ResultStateEvaluationDropItem resultState { private get; set; }

	/// <summary>
	/// With the default EndFrame of 58 at 30 frames per second, this turns true after about 1.93
	/// seconds of clock time.
	/// </summary>
	public bool isEnd { get { return nowFrame >= EndFrame; } }
	/// <summary>
	/// Yields only the treasure slots whose star was earned (non-zero bonus).
	/// </summary>
	public IEnumerable<ResultClearItemUI> tresures
	{
		get
		{
			if (m_tresureUIList == null)
			{
				yield break;
			}

			foreach (KeyValuePair<int, ResultClearItemUI> pair in m_tresureUIList)
			{
				if(m_getBonus[pair.Key] == 0)
				{
					continue;
				}

				yield return pair.Value;
			}
		}
	}

	/// <summary>
	/// m_counter accumulates time-manager deltas, and the frame count is that time times 30.
	/// </summary>
	private float nowFrame { get { return m_counter * 30f; } }
	#endregion

	#region アニメーションデータ
	/// <summary>
	/// Each array is indexed by star slot: 0 time, 1 win, 2 damage, in the order Reset fills
	/// m_getBonus. Star effect and shake frames are absolute here and made relative to the star's
	/// start in Reset.
	/// </summary>
	public float EndFrame = 58f;
	public float RibbonStartFrame = 0f;
	public float StarFrameStartFrame = 3f;
	public float[] StarStartFrame = { 0f, 10f, 20f };
	public float[] StarEffectStartFrame = { 21f, 16f, 52f };
	public float[] ShakeStartFrame = { 37f, 47f, 57f };
	public bool[] StarEffectLoopFrag = { false, true, false };
	public float[] TreasureEffectStartFrame = { 16f, 27f, 38f };
	public float[] TreasureTraceStartFrame = { 17f, 28f, 39f };
	public float[] TreasureMoveFrame = { 8f, 6f, 6f };
	#endregion

	private GarbezaSsSpritePlayer m_ribbonAnimation = null;
	private GarbezaSsSpritePlayer m_starFrameAnimation = null;
	private Dictionary<int, ResultStarUI> m_resultStarUIList = null;
	/// <summary>
	/// Its length sets how many slots every loop visits, so the timing arrays need at least this
	/// many entries.
	/// </summary>
	private int[] m_getBonus = new int[3];
	private Dictionary<int, ResultClearItemUI> m_tresureUIList = null;
	private UICameraShakeController m_shake = null;

	private float m_counter = 0f;
	private bool m_active = false;
	private bool m_ribbonPlayed = false;
	private bool m_starFramePlayed = false;

	void Awake()
	{
		Utility.ComponentNullCheck(gameObject, out m_shake);
		Utility.FindChildAndComponentNullCheck(gameObject, RibbonAnimationPath, out m_ribbonAnimation);
		Utility.FindChildAndComponentNullCheck(gameObject, StarFrameAnimationPath, out m_starFrameAnimation);
		m_resultStarUIList = new Dictionary<int, ResultStarUI>();
		for (int i = 0; i < m_getBonus.Length; ++i)
		{
			ResultStarUI component;
			// A star whose child is missing is left out of the dictionary.
			if(!Utility.FindChildAndComponentNullCheck(gameObject, string.Format(StarPathPattern, i + 1), out component))
			{
				continue;
			}
			m_resultStarUIList.Add(i, component);
		}
	}

	public void SetTresure(Transform a_parent)
	{
		m_tresureUIList = new Dictionary<int, ResultClearItemUI>();

		for (int i = 0; i < m_getBonus.Length; ++i)
		{
			ResultClearItemUI component;
			if (!Utility.FindChildAndComponentNullCheck(a_parent.gameObject, string.Format(TresurePattern, i + 1), out component))
			{
				continue;
			}
			m_tresureUIList.Add(i, component);
			component.resultState = resultState;
		}
	}

	void Update()
	{
		// 準備中は動かさない
		if (!m_active)
		{
			return;
		}

		if(!m_ribbonPlayed)
		{
			if(nowFrame >= RibbonStartFrame)
			{
				m_ribbonAnimation.gameObject.SetActive(true);
				m_ribbonAnimation.Play(false, null);
				m_ribbonPlayed = true;
			}
		}

		if(!m_starFramePlayed)
		{
			if(nowFrame >= StarFrameStartFrame)
			{
				m_starFrameAnimation.gameObject.SetActive(true);
				m_starFrameAnimation.Play(false, null);
				m_starFramePlayed = true;
			}
		}

		// Play and the treasure animations are called on every frame after their start frame, so
		// those methods must tolerate repeated calls. Each earned slot needs entries in both
		// dictionaries.
		for (int i = 0; i < m_getBonus.Length; ++i)
		{
			if(m_getBonus[i] == 0)
			{
				continue;
			}

			if(nowFrame >= StarStartFrame[i])
			{
				m_resultStarUIList[i].Play();
			}
			if(nowFrame >= TreasureEffectStartFrame[i])
			{
				m_tresureUIList[i].PlayEffectAnimation();
			}
			if(nowFrame >= TreasureTraceStartFrame[i])
			{
				m_tresureUIList[i].PlayTraceAnimation();
			}
		}

		// The clock advances after the checks, so the first active frame runs at frame 0 and the
		// ribbon starts at once.
		m_counter += resultState.timeManager.Dt();
	}

	public void Reset()
	{
		m_counter = 0f;
		m_active = false;
		m_ribbonPlayed = false;
		m_starFramePlayed = false;

		if(StaticGameVarbs.ResultsInfo != null)
		{
			m_getBonus[0] = StaticGameVarbs.ResultsInfo.RewardStars.TimeStar;
			m_getBonus[1] = StaticGameVarbs.ResultsInfo.RewardStars.WinStar;
			m_getBonus[2] = StaticGameVarbs.ResultsInfo.RewardStars.DamageStar;
		}

		if (m_ribbonAnimation != null)
		{
			m_ribbonAnimation.Stop();
			m_ribbonAnimation.gameObject.SetActive(false);
		}
		if(m_starFrameAnimation != null)
		{
			m_starFrameAnimation.Stop();
			m_starFrameAnimation.gameObject.SetActive(false);
		}

		if(m_resultStarUIList != null)
		{
			foreach (KeyValuePair<int, ResultStarUI> data in m_resultStarUIList)
			{
				data.Value.Reset();
				data.Value.resultState = resultState;
				// Example: star 1 starts at frame 10 and its effect at frame 16, so the star
				// receives 6.
				data.Value.effectStartFrame = StarEffectStartFrame[data.Key] - StarStartFrame[data.Key];
				data.Value.shakeStartFrame = ShakeStartFrame[data.Key] - StarStartFrame[data.Key];
				data.Value.isLoop = StarEffectLoopFrag[data.Key];
				// Without a shake controller on this object, the stars get no shaker.
				if (m_shake == null)
				{
					continue;
				}
				data.Value.shaker = Shake;
			}
		}
		if (m_tresureUIList != null)
		{
			foreach (KeyValuePair<int, ResultClearItemUI> data in m_tresureUIList)
			{
				// Passes each treasure its earned count and its move duration in frames.
				data.Value.Reset(m_getBonus[data.Key], TreasureMoveFrame[data.Key]);
			}
		}
	}

	public void Play()
	{
		m_active = true;
	}

	/// <summary>
	/// A ribbon or star frame that has not started yet is started, then jumped to its last frame.
	/// Earned stars and treasures are skipped to their end, and clearing m_active stops Update.
	/// </summary>
	public void Skip()
	{
		if(m_ribbonAnimation != null)
		{
			if(!m_ribbonPlayed)
			{
				m_ribbonAnimation.gameObject.SetActive(true);
				m_ribbonAnimation.Play(false, null);
			}
			m_ribbonAnimation.SetFrame(m_ribbonAnimation.GetMaxFrame());
		}
		if(m_starFrameAnimation != null)
		{
			if(!m_starFramePlayed)
			{
				m_starFrameAnimation.gameObject.SetActive(true);
				m_starFrameAnimation.Play(false, null);
			}
			m_starFrameAnimation.SetFrame(m_starFrameAnimation.GetMaxFrame());
		}

		for (int i = 0; i < m_getBonus.Length; i++)
		{
			if (m_getBonus[i] == 0)
			{
				continue;
			}

			if (m_resultStarUIList != null && m_resultStarUIList.ContainsKey(i))
			{
				m_resultStarUIList[i].Skip();
			}
			if (m_tresureUIList != null && m_tresureUIList.ContainsKey(i))
			{
				m_tresureUIList[i].SkipEffectAnimation();
			}
		}

		m_active = false;
	}

	/// <summary>
	/// Resets the UI camera position before each new shake.
	/// </summary>
	private void Shake()
	{
		if(m_shake == null)
		{
			return;
		}
		m_shake.ResetUICameraPosition();
		m_shake.ShakeUICamera();
	}
}
