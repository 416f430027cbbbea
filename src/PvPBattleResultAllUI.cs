/*
 * Runs the PvP battle result screen. It builds two result panels, one for private matches and one
 * for normal matches, makes one of them current, and forwards win/lose, BP gauge and rematch calls
 * to it. The whole screen fades through a TweenAlpha on the input shield, and a four-value fade
 * state tracks the fade. Timed waits work by putting a delta-time lambda in State, which Update
 * runs every frame until the lambda clears itself. Expected order: CreateUI, CreateResultUI,
 * SetPrivateMatch, then InitResultBpData and an input-callback setter, then PlayAnimation.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PvPBattleResultAllUI : MonoBehaviour
{
	/// <summary>
	/// Only the first four values are ever stored in m_fadeState; NumOfState just counts them.
	/// </summary>
	public enum FadeState
	{
		FadeIn = 0,
		FadeInAnimation,
		FadeOut,
		FadeOutAnimation,

		NumOfState,
	}

	/// <summary>
	/// Only one timed wait exists at a time: the BP wait in PlayAnimation and the wait in
	/// SetRematchStartText both assign it, so a new assignment replaces a pending one.
	/// </summary>
	Action<float> State;
	/// <summary>
	/// Set by SetNormalInputCallback and run at most once by BpAnimFinishCallback, which clears it
	/// after calling it.
	/// </summary>
	Action BpAnimEndNextState;

	/// <summary>
	/// Starts as FadeOut, so the first Close only runs its callback and the first FadeIn really
	/// plays.
	/// </summary>
	FadeState m_fadeState = FadeState.FadeOut;
	/// <summary>
	/// Null until SetPrivateMatch picks a panel; every forwarder returns early while it is null.
	/// </summary>
	PvPBaseResultUI m_nowPvPResultUI = null;

	/// <summary>
	/// Counts the running fade-in too, so FadeIn called mid-animation runs its callback at once
	/// instead of waiting for the tween.
	/// </summary>
	public bool IsFadeIn { get { return FadeState.FadeIn == m_fadeState || FadeState.FadeInAnimation == m_fadeState; } }
	public bool IsFadeOut { get { return FadeState.FadeOut == m_fadeState || FadeState.FadeOutAnimation == m_fadeState; } }

	/// <summary>
	/// Returns null both before a panel is chosen and, with an error log, when the private panel is
	/// current.
	/// </summary>
	public GarbezaUIButton YesBtn
	{
		get
		{
			if (null == m_nowPvPResultUI)
			{
				return null;
			}

			PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
			if (null == temp)
			{
				Console.LogError("WinYesBtn private battle Error!! ");
				return null;
			}

			return temp.YesBtn;
		}
	}
	public GarbezaUIButton NoBtn
	{
		get
		{
			if (null == m_nowPvPResultUI)
			{
				return null;
			}

			PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
			if (null == temp)
			{
				Console.LogError("NoBtn private battle Error!! ");
				return null;
			}

			return temp.NoBtn;
		}
	}
	public GarbezaUIButton StopBtn
	{
		get
		{
			if (null == m_nowPvPResultUI)
			{
				return null;
			}

			PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
			if (null == temp)
			{
				Console.LogError("StopBtn private battle Error!! ");
				return null;
			}

			return temp.StopBtn;
		}
	}

	public bool IsBpWindowOpen
	{
		get
		{
			if (null == m_nowPvPResultUI)
			{
				return false;
			}

			PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
			if (null == temp)
			{
				Console.LogError("IsBpWindowOpen private battle Error!! ");
				return false;
			}

			return temp.IsBpWindowOpen;
		}
	}

	/// <summary>
	/// Like IsBpWindowOpen, this returns false when no normal panel is current, so one is not
	/// simply the negation of the other.
	/// </summary>
	public bool IsBpWindowClose
	{
		get
		{
			if (null == m_nowPvPResultUI)
			{
				return false;
			}

			PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
			if (null == temp)
			{
				Console.LogError("IsBpWindowOpen private battle Error!! ");
				return false;
			}

			return temp.IsBpWindowClose;
		}
	}

	InputShieldUI m_shield;
	TweenAlpha m_twAlpha;
	PvP.BattleRankData m_resultRankData;
	BattleJudge m_battleJudge;

	// BpAnimation
	bool m_isPrivateMatchMode = false;
	/// <summary>
	/// Reset by InitResultBpData and set when the BP animation ends or on the first skip tap; the
	/// tap handler reads it to decide whether a tap closes the BP step.
	/// </summary>
	bool m_isBpAnimationFinish	= false;

	/// <summary>
	/// Looked up from Toolbox on every access rather than cached.
	/// </summary>
	GarbezaScreenManager ScreenManager			{ get { return Toolbox.Get<GarbezaScreenManager>(); } }

	/// <summary>
	/// If the child "InputShield" or its TweenAlpha is missing, m_twAlpha stays null, and then
	/// FadeIn and Close do nothing.
	/// </summary>
	void Awake()
	{
		if (!Utility.FindChildAndComponentNullCheck<InputShieldUI>(gameObject, "InputShield", out m_shield) ||
			!Utility.ComponentNullCheck<TweenAlpha>(m_shield.gameObject, out m_twAlpha))
		{
			return;
		}
	}

	/// <summary>
	/// Filled by CreateResultUI in order: private panel first, normal panel second.
	/// </summary>
	List<PvPBaseResultUI> m_pvpResultUIList = new List<PvPBaseResultUI>();

	void Update()
	{
		if (null != State)
		{
			State(UnityEngine.Time.deltaTime);
		}
	}
	/// <summary>
	/// プライベートマッチの入力コールバック
	/// </summary>
	/// <param name="judge"></param>
	public void SetPrivateMatchInputCallback(BattleJudge judge, Action finishCallback = null)
	{
		// In private mode there is no BP step, so any tap on the shield ends the screen straight
		// away.
		m_shield.InputParts.ClickCallback = (InputPartsUI inp) =>
			 {
				 ScreenManager.SetEventReceiver(false);
				 m_shield.SetEnable(false);

				 m_nowPvPResultUI.SetAnimationActive(false);

				 if (null != finishCallback)
				 {
					 finishCallback();
				 }
			 };
	}

	public void SetNormalInputCallback(BattleJudge judge, Action finishCallback = null)
	{
		BpAnimEndNextState = finishCallback;

		// Two-tap flow. The first tap skips the BP animation and puts a handler on the panel's own
		// InputUI, and a second tap there finishes. If the animation already ended on its own and
		// is not playing, the first tap finishes at once.
		m_shield.InputParts.ClickCallback = (InputPartsUI inp) =>
		{
			ScreenManager.SetEventReceiver(false);
			m_shield.SetEnable(false);

			PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
			if (null == temp)
			{
				Console.LogError("SetBpParameter private battle Error!! ");
				return;
			}

			if (m_isBpAnimationFinish && !temp.IsPlayBpAnimation())
			{
				BpAnimFinishCallback();
				return;
			}

			// 最初のスキップ
			temp.BpAnimationSkip();
			m_isBpAnimationFinish = true;
			// Turns event receiving back on after the disable at the top of this handler, so the
			// second tap can arrive.
			ScreenManager.SetEventReceiver(true);

			m_nowPvPResultUI.InputUI.ClickCallback = (InputPartsUI input) =>
			{
				ScreenManager.SetEventReceiver(false);
				BpAnimFinishCallback();
			};
		};
	}

	// bpゲージLv間の猶予(秒)
	float m_bpAnimWaitTime = 2f;
	/// <summary>
	/// Reached from a tap or from the timer in PlayAnimation. If both paths fire, the later call
	/// repeats the UI steps but not the stored callback, which was already cleared.
	/// </summary>
	void BpAnimFinishCallback()
	{
		m_nowPvPResultUI.InputUI.IsColliderEnable = false;
		CloseBpUI();
		m_nowPvPResultUI.SetAnimationActive(false);

		if (null != BpAnimEndNextState)
		{
			BpAnimEndNextState();
			BpAnimEndNextState = null;
		}
	}

	/// <summary>
	/// 表示に使用するresult UIを作る
	/// </summary>
	public void CreateResultUI()
	{
		// プライベートマッチ用UI作成
		GameObject parentObj = null;
		// If this anchor is missing, no panel is created. If only the normal anchor is missing,
		// the private panel is added but Init is never called on it.
		if (!Utility.FindChildNullCheck(gameObject.transform, "PvpPrivateWinLosePos", out parentObj))
		{
			return;
		}
		m_pvpResultUIList.Add(PvPBaseResultUI.CreateResultUI(parentObj, "PrivateResultUI"));

		// 通常対戦用UI
		if (!Utility.FindChildNullCheck(gameObject.transform, "PvpWinLosePos", out parentObj))
		{
			return;
		}
		m_pvpResultUIList.Add(PvPNormalResultUI.CreateNormalResultUI(parentObj, "NormalResultUI"));

		// Init runs only after both panels exist.
		for (int i = 0; i < m_pvpResultUIList.Count; ++i)
		{
			m_pvpResultUIList[i].Init();
		}
	}

	/// <summary>
	/// プライベートマッチか設定するも
	/// 個々で表示UI変更してくれると扱いやすい
	/// </summary>
	/// <param name="isPrivateMatch"></param>
	public void SetPrivateMatch(bool isPrivateMatch)
	{
		m_isPrivateMatchMode = isPrivateMatch;

		// Private mode takes the entry that is not a PvPNormalResultUI, and normal mode takes the
		// one that is. For example, with [private, normal] and false, index 0 is skipped and index
		// 1 is chosen. The field is not reset first, so a failed search keeps the earlier choice
		// and the error below does not fire.
		for (int i = 0; i < m_pvpResultUIList.Count; ++i)
		{
			var temp = m_pvpResultUIList[i] as PvPNormalResultUI;

			if ((m_isPrivateMatchMode && null != temp) ||
				(!m_isPrivateMatchMode && null == temp))
			{
				continue;
			}

			m_nowPvPResultUI = m_pvpResultUIList[i];
		}

		if (null == m_nowPvPResultUI)
		{
			Console.LogError("PvPBattleResultAllUI SetPrivateMatch m_NowPvPResultUI null");
		}
	}

	/// <summary>
	/// 表示を開始する前にセットする情報 (WinLoseResultのResultRankDataもここで作成)
	/// </summary>
	/// <param name="judge"></param>
	/// <param name="myRankData"></param>
	/// <param name="resultBp"></param>
	public void InitResultBpData(BattleJudge judge, PvP.BattleRankData myRankData, PvP.ResultBp resultBp, bool isRematchEnabled)
	{
		// Private matches have no BP data; this returns before the judge is even stored.
		if (m_isPrivateMatchMode)
		{
			return;
		}

		m_battleJudge = judge;

		// Must run first, because it fills m_resultRankData, which SetBpParameter reads. If
		// resultBp is rejected, the previous value (null on first use) is passed on.
		CreateResultBpData(myRankData, resultBp);
		SetBpParameter(myRankData, m_resultRankData, m_battleJudge, isRematchEnabled);
		m_isBpAnimationFinish = false;
	}

	public void PlayAnimation(BattleJudge judge, Action finishCallback = null)
	{
		if (null == m_nowPvPResultUI)
		{
			return;
		}

		// In normal mode the BP animation starts after the result animation. finishCallback is
		// called once PlayBpAnimation returns, without waiting for the BP animation's own
		// callback.
		m_nowPvPResultUI.PlayResultAnimation(judge, () =>
		{
			if (!m_isPrivateMatchMode)
			{
				PlayBpAnimation(() =>
				{
					m_isBpAnimationFinish = true;

					// bpアニメーション後一定時間処理をはさむ
					float counter = 0f;
					// Waits m_bpAnimWaitTime seconds before closing. At 2 s and 60 fps (deltaTime
					// about 0.0167), counter reaches 2 after about 120 frames.
					State = (deltaTime) => {
						counter += deltaTime;
						if (counter < m_bpAnimWaitTime) { return; }
						BpAnimFinishCallback();
						State = null;
					};
				});
			}
			if (null != finishCallback)
			{
				finishCallback();
			}
		});
		// The BP window opens straight after the result animation starts, not after it ends.
		if (!m_isPrivateMatchMode)
		{
			OpenBpUI();
		}
		// Turns on taps here so they can reach the input callbacks installed earlier.
		m_nowPvPResultUI.InputUI.enabled = true;
		m_nowPvPResultUI.InputUI.IsColliderEnable = true;
		ScreenManager.SetEventReceiver(true);

	}

	/// <summary>
	/// Plays the shield alpha tween forward. The state goes to FadeInAnimation before the tween
	/// plays and to FadeIn in its finish callback.
	/// </summary>
	public void FadeIn(Action finishCallback = null)
	{
		if (null == m_twAlpha)
		{
			return;
		}

		if (IsFadeIn)
		{
			if (null != finishCallback)
			{
				finishCallback();
			}
			return;
		}
		m_twAlpha.enabled = true;

		m_fadeState = FadeState.FadeInAnimation;
		EventDelegate.Callback callback = () => {
			m_fadeState = FadeState.FadeIn;
			if (null != finishCallback)
			{
				finishCallback();
			}
		};
		m_twAlpha.SetOnFinished(callback);
		m_twAlpha.PlayForward();
	}

	/// <summary>
	/// Plays the tween in reverse and disables it when finished. As with FadeIn, a call made during
	/// the fade-out runs its callback at once.
	/// </summary>
	public void Close(Action finishCallback = null)
	{
		if (null == m_twAlpha)
		{
			return;
		}

		if (IsFadeOut)
		{
			if (null != finishCallback)
			{
				finishCallback();
			}
			return;
		}

		m_fadeState = FadeState.FadeOutAnimation;
		EventDelegate.Callback callback = () => {
			m_fadeState = FadeState.FadeOut;
			m_twAlpha.enabled = false;
			if (null != finishCallback)
			{
				finishCallback();
			}
		};
		m_twAlpha.SetOnFinished(callback);
		m_twAlpha.PlayReverse();
	}

	/// <summary>
	/// Each rematch forwarder from here on does nothing when no panel is chosen, and logs an error
	/// without acting when the private panel is current.
	/// </summary>
	public void OpenRematchUI(Action finishCallback = null)
	{
		if (null == m_nowPvPResultUI)
		{
			return;
		}

		PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
		if (null == temp)
		{
			Console.LogError("OpenRematchUI private battle Error!! ");
			return;
		}

		temp.OpenRematchUI(finishCallback);
	}

	public void CloseRematchUI(Action finishCallback = null)
	{
		if (null == m_nowPvPResultUI)
		{
			return;
		}

		PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
		if (null == temp)
		{
			Console.LogError("CloseRematchUI private battle Error!! ");
			return;
		}

		temp.CloseRematchUI(finishCallback);
	}

	public void SetActiveRematchUI(bool tf)
	{
		if (null == m_nowPvPResultUI)
		{
			return;
		}

		PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
		if (null == temp)
		{
			Console.LogError("SetActiveRematchUI private battle Error!! ");
			return;
		}

		temp.SetActiveRematchUI(tf);
	}

	public void SetActiveMatchingWait(bool tf)
	{
		if (null == m_nowPvPResultUI)
		{
			return;
		}

		PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
		if (null == temp)
		{
			Console.LogError("SetActiveRematchUI private battle Error!! ");
			return;
		}

		temp.SetActiveMatchingWait(tf);
	}

	public void SetActiveRematchStartAll(bool tf)
	{
		if (null == m_nowPvPResultUI)
		{
			return;
		}

		PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
		if (null == temp)
		{
			Console.LogError("SetActiveRematchUI private battle Error!! ");
			return;
		}

		temp.SetActiveRematchStartAll(tf);
	}

	public void MatchingWaitPlay()
	{
		if (null == m_nowPvPResultUI)
		{
			return;
		}

		PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
		if (null == temp)
		{
			Console.LogError("MatchingWaitPlay private battle Error!! ");
			return;
		}

		temp.MatchingWaitPlay();
	}

	public void MatchingWaitStop()
	{
		if (null == m_nowPvPResultUI)
		{
			return;
		}

		PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
		if (null == temp)
		{
			Console.LogError("MatchingWaitStop private battle Error!! ");
			return;
		}

		temp.MatchingWaitStop();
	}

	public void RematchCountdownPlay(Action timeOutCallback = null)
	{
		if (null == m_nowPvPResultUI)
		{
			return;
		}

		PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
		if (null == temp)
		{
			Console.LogError("RematchCountdownPlay private battle Error!! ");
			return;
		}

		temp.RematchCountdownPlay(timeOutCallback);
	}

	public void RematchCountdownStop()
	{
		if (null == m_nowPvPResultUI)
		{
			return;
		}

		PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
		if (null == temp)
		{
			Console.LogError("RematchCountdownStop private battle Error!! ");
			return;
		}

		temp.RematchCountdownStop();
	}

	public void SetRematchParameter(BattleJudge judge, PvpRematchType rematchOpponentState, int consumptionRuby, int nowRuby, int rematchCountDown)
	{
		if (null == m_nowPvPResultUI)
		{
			return;
		}

		PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
		if (null == temp)
		{
			Console.LogError("SetRematchParameter private battle Error!! ");
			return;
		}

		temp.SetRematchParameter(judge, rematchOpponentState, consumptionRuby, nowRuby, rematchCountDown);
	}

	public void SetRematchMatchingStateText(BattleJudge judge, PvpRematchType rematchOpponentState)
	{
		if (null == m_nowPvPResultUI)
		{
			return;
		}

		PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
		if (null == temp)
		{
			Console.LogError("SetRematchMatchingStateText private battle Error!! ");
			return;
		}

		temp.SetRematchMatchingStateText(judge, rematchOpponentState);
	}

	/// <summary>
	/// Shows the start text, then waits animWaitTime seconds through State before finishCallback.
	/// This replaces any pending State wait, and if the early returns hit, finishCallback never
	/// runs.
	/// </summary>
	public void SetRematchStartText(BattleJudge judge, int consumptionRuby, float animWaitTime = 2f, Action finishCallback = null)
	{
		if (null == m_nowPvPResultUI)
		{
			return;
		}

		PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
		if (null == temp)
		{
			Console.LogError("SetRematchStartText private battle Error!! ");
			return;
		}

		temp.SetRematchStartText(judge, consumptionRuby);

		float counter = 0f;
		State = (deltaTime) => {
			counter += deltaTime;
			if (counter < animWaitTime) { return; }

			if (null != finishCallback)
			{
				finishCallback();
			}
			State = null;
		};
	}

	public void SetBpWindowActive(bool tf)
	{
		if (null == m_nowPvPResultUI)
		{
			return;
		}

		PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
		if (null == temp)
		{
			Console.LogError("SetBpWindowActive private battle Error!! ");
			return;
		}

		temp.SetBpWindowActive(tf);
	}

	public void SetWinLoseAnimActive(bool tf)
	{
		if (null == m_nowPvPResultUI)
		{
			return;
		}

		m_nowPvPResultUI.SetAnimationActive(tf);
	}

	/// <summary>
	/// Builds the post-battle rank from NewBp: the rank master gives the target rank, and the same
	/// NewBp then fills in the display format.
	/// </summary>
	void CreateResultBpData(PvP.BattleRankData myRankData, PvP.ResultBp resultBp)
	{
		if (null == resultBp)
		{
			Console.LogError("PvPBattleResultAllUI CreateResultBpData resultBp null");
			return;
		}

		// Only negative BP is rejected; zero is accepted.
		if (0 > resultBp.NewBp)
		{
			Console.LogError("PvPBattleResultAllUI CreateResultBpData resultBp < 0");
			return;
		}

		m_resultRankData = new PvP.BattleRankData(PvP.BattleRankMaster.GetBpTargetRank(resultBp.NewBp));
		m_resultRankData.SetUserRankDataFormat(resultBp.NewBp);
	}

	void PlayBpAnimation(Action finishCallback = null)
	{
		if (null == m_nowPvPResultUI)
		{
			return;
		}

		PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
		if (null == temp)
		{
			Console.LogError("SetBpParameter private battle Error!! ");
			return;
		}

		temp.PlayBpAnimation(finishCallback);
	}

	void SetBpParameter(PvP.BattleRankData myRankData, PvP.BattleRankData resultRankData, BattleJudge judge, bool isRematchEnabled)
	{
		if (null == m_nowPvPResultUI)
		{
			return;
		}

		PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
		if (null == temp)
		{
			Console.LogError("SetBpParameter private battle Error!! ");
			return;
		}

		temp.SetParameter(myRankData, resultRankData, judge, isRematchEnabled);
	}

	void OpenBpUI(Action finishCallback = null)
	{
		if (null == m_nowPvPResultUI)
		{
			return;
		}

		PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
		if (null == temp)
		{
			Console.LogError("OpenBpUI private battle Error!! ");
			return;
		}

		temp.OpenBpUI(finishCallback);
	}

	void CloseBpUI(Action finishCallback = null)
	{
		if (null == m_nowPvPResultUI)
		{
			return;
		}

		PvPNormalResultUI temp = m_nowPvPResultUI as PvPNormalResultUI;
		if (null == temp)
		{
			Console.LogError("CloseBpUI private battle Error!! ");
			return;
		}

		temp.CloseBpUI(finishCallback);
	}

	/// <summary>
	/// Fetches the sound manager from Toolbox on each call.
	/// </summary>
	void PlaySe(string seId)
	{
		var soundManager = Toolbox.Get<SoundManager>();
		soundManager.PlaySe(seId);
	}

	/// <summary>
	/// Instantiates the "PvpBattleResultAll" prefab under parentObj and attaches this component. It
	/// returns null if creation fails, and CreateResultUI must still be called afterwards.
	/// </summary>
	public static PvPBattleResultAllUI CreateUI(GameObject parentObj, string name = "PvPBattleResultAllUI")
	{
		PvPBattleResultAllUI ret = null;
		var obj = GarbezaUIUtility.CreateGameObject(name, parentObj, GameConst.PVPRESULT_RESOURCE_PATH + "PvpBattleResultAll");
		if (null == obj)
		{
			Console.LogError("Miss battleResultAllUI Create");
			return null;
		}

		ret = Utility.SetComponent<PvPBattleResultAllUI>(obj);
		return ret;
	}
}
