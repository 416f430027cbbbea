/*
 * Shows the player's gold and animates gains. While idle, Update compares the stored value with
 * StaticGameVarbs.PlayerUserStatus.Gold each frame and rewrites the text when it changes.
 * PlayAnimation launches a CommonRubyCoinSplash, whose per-coin callbacks raise the text step by
 * step and pulse the icon. The last coin writes the exact capped total, and after its pulse Update
 * steps through Play, PlayFinish, Wait and None, so the caller's callback runs a frame later. Only
 * one animation may run at a time.
 */
using System;
using UnityEngine;

public class CommonUserGoldUI : MonoBehaviour
{
	private enum AnimState
	{
		None,
		Play,
		PlayFinish,
		Wait,
		NumOfState,
	}
	
	private const float AnimIconTweenScale		= 1.4f;
	private const float AnimIconTweenDuration	= 0.07f;
	private const int	MaxAnimIcon				= 20;
	/// <summary>
	/// One coin per 100 gold of the gain.
	/// </summary>
	private const int	AnimIconGoldLowestDigit	= 100;

	private UISprite	m_goldIcon;
	private GarbezaUIText	m_goldText;
	private int			m_prevGold;
	private Action		m_animFinishCallback;
	private AnimState	m_animState;
	private bool		m_isCanInitialize;


	private void Awake()
	{
		if(!Utility.FindChildAndComponentNullCheck<UISprite>(this.gameObject , "Icon", out m_goldIcon))
		{
			return;
		}

		if(!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(this.gameObject , "Num", out m_goldText))
		{
			return;
		}

		// Set only when both children were found; otherwise every method here does nothing.
		m_isCanInitialize = true;
	}

	private void Start()
	{
		if(m_isCanInitialize)
		{
			// ゴールドの表示を更新
			UpdateGoldText();
		}
	}

	private void Update()
	{
		if(m_isCanInitialize)
		{
			switch(m_animState)
			{
			case AnimState.None:
				// 変更されていたらテキストを更新
				// また、アニメーション再生中は無視
				if(this.IsChangeUserGold()){ this.UpdateGoldText(); }
				break;

			// 再生待ち
			case AnimState.Play:
				break;

			// 再生終了直後
			case AnimState.PlayFinish:
				m_animState = AnimState.Wait;
				break;
				
			// 再生終了時のメソッド呼び出しのため1フレーム待つ
			case AnimState.Wait:
				// The state returns to None before the callback runs, so the callback may start
				// another PlayAnimation.
				m_animState = AnimState.None;
				if(null != m_animFinishCallback)
				{
					// Cleared before invoking, so the same callback can't run twice.
					Action oldCallback = m_animFinishCallback;
					m_animFinishCallback = null;
					oldCallback();
				}
				break;
			}
		}
	}

	// =========================================================================
	// public関数
	// =========================================================================
	// - ゴールドアニメ再生
	public void PlayAnimation(int beforeGold, int addGold, Transform startTarget, System.Action finishCallback)
	{
		if(!m_isCanInitialize){ return; }

		if(null == startTarget)
		{
			Console.LogError("startTarget null", useDisplay: true);
			return;
		}

		if(AnimState.None != m_animState)
		{
			Console.LogError("Already PlayAnimation", useDisplay: true);
			return;
		}

		if(addGold <= 0)
		{
			Console.LogErrorFormat("addGold({0}) <= 0", addGold);
			return;
		}

		m_animFinishCallback = finishCallback;
		m_animState = AnimState.Play;

		Vector3 startPos = this.transform.InverseTransformPoint(startTarget.position);
		// The coins fly in the icon's plane.
		startPos.z = m_goldIcon.transform.localPosition.z;

		// コインアニメを表示させるのに使うオブジェクト
		GameObject goAnimRoot = GarbezaUIUtility.CreateGameObject("AnimRoot", this.gameObject, (GameObject)null);

		// Clamped to GoldCapacity. For example, 9,900 plus 500 with a capacity of 10,000 ends at
		// 10,000.
		int afterRuby = Mathf.Clamp(beforeGold + addGold, 0, StaticGameVarbs.ServiceStatus.GoldCapacity);
		int nowGold   = beforeGold;
		// For example, 50 gold gives 1 coin, 750 gives 7, and 2,000 or more gives the maximum of
		// 20.
		int numOfIcon = Mathf.Clamp(addGold / AnimIconGoldLowestDigit, 1, MaxAnimIcon);
		Vector3 originScale = m_goldIcon.transform.localScale;
		CommonRubyCoinSplash splash = CommonRubyCoinSplash.Create(goAnimRoot);
		splash.Play(m_goldIcon, numOfIcon, startPos, (int counter) => {
			
			// A counter of 0 means the last coin has arrived.
			if(0 == counter)
			{
				m_goldText.Text = string.Format("{0:N0}", afterRuby);
				GameObject.Destroy(goAnimRoot);
				TweenScale tweenScale = TweenScale.Begin(m_goldIcon.gameObject,
													AnimIconTweenDuration,
													new Vector3(AnimIconTweenScale, AnimIconTweenScale));
				tweenScale.SetOnFinished(() => {
					GameObject.Destroy(tweenScale);
					m_goldIcon.transform.localScale = originScale;
					m_animState = AnimState.PlayFinish;
				});
			}
			else
			{
				// The scale is reset before each pulse, so every pulse starts from the original
				// size.
				m_goldIcon.transform.localScale = originScale;
				TweenScale.Begin(m_goldIcon.gameObject,
								AnimIconTweenDuration,
								new Vector3(AnimIconTweenScale, AnimIconTweenScale));
				// Integer step: 750 over 7 coins adds 107 for each of the first 6 arrivals, capped
				// at afterRuby. The seventh arrival writes afterRuby itself.
				nowGold = Mathf.Min(nowGold + addGold/numOfIcon, afterRuby);
				m_goldText.Text = string.Format("{0:N0}", nowGold);
			}
		});
	}

	// =========================================================================
	// private関数
	// =========================================================================
	// - 現在保有しているゴールド数が前回の値と違うか
	private bool IsChangeUserGold()
	{
		if(null == StaticGameVarbs.PlayerUserStatus){ return false; }
		return (m_prevGold != StaticGameVarbs.PlayerUserStatus.Gold);
	}

	// - ゴールドのテキストを同期
	private void UpdateGoldText()
	{
		// With no status loaded, 0 is shown.
		int gold = (null != StaticGameVarbs.PlayerUserStatus) ? StaticGameVarbs.PlayerUserStatus.Gold : 0;
		gold = Mathf.Clamp(gold, 0, StaticGameVarbs.ServiceStatus.GoldCapacity);
		m_goldText.Text = string.Format("{0:N0}", gold);
		m_prevGold = gold;
	}
}
