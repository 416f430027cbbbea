/*
 * Drives a single-player battle scene as a per-frame state machine switched on gameStatus.
 * OnCreate copies tutorial flags into static state and wires the lose-screen callbacks. OnStart
 * waits one frame, then sets enemy respawn and stage effects. In the Battle state, tutorial story
 * events run first; play time, enemy thinking and the enemy-distance sound parameter advance only
 * when no tutorial step holds the frame. StartEvent saves the status, switches to
 * ConversationEvent (which OnUpdate ignores) and pauses, and OnEndEvent restores both when the
 * story finishes.
 */
using System;
using UnityEngine;

public class SceneSingleBattle : BaseSceneBattle
{
	//イベント前のステータスを記録
	GameStatus		m_beforeEventStatus;
	/// <summary>
	/// Seconds counted down in TutorialEvent; while above zero, UpdateBattle returns early, so play
	/// time and enemy thinking stop.
	/// </summary>
	float			m_tutorialWait;
	/// <summary>
	/// Pandora box tutorial step, advanced FirstStory, FocusBox, SecondStory, End; other values
	/// fall through the switch and only hold the frame.
	/// </summary>
	Tutorial.PandoraBox m_tutorialPandoraBox;
	public override OperationForcing operationForcing
	{
		get
		{
			return m_operationForcing;
		}
	}
	OperationForcing		m_operationForcing;

	public override BattleMessageManager messageManager
	{
		get
		{
			// Looked up from the current scene on first use and cached; the lookup repeats while
			// it is still null.
			if( m_messageManager == null )
			{
				m_messageManager = Toolbox.Get<SceneManager>().CurrentScene.Get<BattleMessageManager>();
			}

			return m_messageManager;
		}
	}
	BattleMessageManager	m_messageManager;

	protected override void OnCreate()
	{
		StaticGameVarbs.BattleMode = BattleMode.Single;
		// A nonzero tutorial state means that tutorial's story still has to play; each story's
		// callback writes the state back to 0.
		StaticGameVarbs.isTutorialAbility = StaticGameVarbs.BattleInObjects.Tutorial.AbilityState != 0;
		StaticGameVarbs.isTutorialPandoraBox = StaticGameVarbs.BattleInObjects.Tutorial.PandoraState != 0;
		StaticGameVarbs.isTutorialSight = StaticGameVarbs.BattleInObjects.Tutorial.SightState != 0;
		LoseSelectGiveUp = new Action(LoseSelectGiveUpEvent);
		LoseSelectContinue = new Action(LoseSelectContinueEvent);
		OnCreateBaseProc();
	}

	protected override bool OnInitialize()
	{
		return OnInitializeBaseProc();
	}

	protected override bool OnStart()
	{
		// Nothing below runs until IsWaitOneFrame is true; false reports the start as not yet
		// done.
		if( !IsWaitOneFrame ) 
			return false;

		Get<EnemyManager>().validRespawn = stageInfo.GetRespawn();

		ShowStageEffect(StaticGameVarbs.BattleInObjects.Map.ModelId);

		MakeBattleDamageIcon();

		return true;
	}

	protected override void OnUpdate()
	{
		switch( gameStatus )
		{
		case GameStatus.Init:
			UpdateBattleInit();	break;
		case GameStatus.Battle:
			UpdateBattle();	break;
		case GameStatus.BattleWin:
			UpdateBattleWin(); break;
		case GameStatus.BattleWinAfter:
			UpdateBattleWinAfter(); break;
		case GameStatus.BattleLose:
			UpdateBattleLose();	break;
		case GameStatus.GiveUp:
			UpdateGiveUp();	break;
		case GameStatus.WaitContinue:
			UpdateWaitContinue();	break;
		case GameStatus.End:
			UpdateEnd();	break;
		// Nothing runs here; StartEvent's finish callback puts back the status saved before the
		// story.
		case GameStatus.ConversationEvent:
			break;
		}
	}

	//初期化状態
	protected virtual void UpdateBattleInit()
	{
		// The start flag keeps the continue coroutine from being launched again on later frames.
		if (StaticGameVarbs.BattleContinue != null && StaticGameVarbs.BattleContinue.IsContinued && !m_IsStartInitForContinue)
		{
			m_IsStartInitForContinue = true;
			
			StartCoroutine( InitProcForContinue() );
		}

		if (StaticGameVarbs.BattleContinue == null || StaticGameVarbs.BattleContinue.IsContinued == false)
		{
			m_IsFinishInitForContinue = true;	//未コンティニュー時はfalseのままだからOutGameに戻れなくなるバグ
		}

		//コンティニューの初期化終わるまで待つ
		if (!m_IsFinishInitForContinue) return;

		// After continue setup, frame dt is summed until fadeResumeTime; with 1 second and 0.02 s
		// frames that is about 50 frames, and then the fade, input rects and start camera change
		// once.
		if( !isFinishFadeResult )
		{
			if( fadeResumeTimer >= fadeResumeTime )
			{
				isFinishFadeResult = true;

				fadeResumeTimer = 0f;

				ScreenMaskFade.FadeResume(FadeType.NoneSelected);
				m_NowScreen.SetAllInputRectActive( false );

				m_NowScreen.PlayStartCamera();
			}
			else
			{
				fadeResumeTimer += Toolbox.Get<TimeManager>().Dt();
			}
		}
	}

	//バトル時
	protected virtual void UpdateBattle()
	{
		InitBattleProc();

		//ストーリーイベント
		if (TutorialEvent()) return;

		float dt = Toolbox.Get<TimeManager>().Dt();
		StaticGameVarbs.BattlePlayTime += dt;

		Get<EnemyManager>().ThinkingUpdate();

		// The timer is reset without adding that frame's dt, so the sound parameter updates a
		// little less often than once per m_EnemyDistanceTime.
		if( m_EnemyDistanceTimer >= m_EnemyDistanceTime )
		{
			m_EnemyDistanceTimer = 0f;
			Toolbox.Get<SoundManager>().SetRTPCParameter( SoundInfo.RtpcParameterType.EnemyDistance, Get<EnemyManager>().GetEnemyClosestDistance() );
		}
		else
		{
			m_EnemyDistanceTimer += dt;
		}
	}

	//勝利結果状態
	protected virtual void UpdateBattleWin()
	{
		//勝利報酬リザルトの初期化
		StaticGameVarbs.BattleContinue = null;
		// gameStatus is not changed here, so this runs on every frame while the status stays
		// BattleWin.
		m_NowScreen.ShowWinResultParts();
	}

	//勝利後状態
	protected virtual void UpdateBattleWinAfter()
	{
		// Fades to white and stops the win jingle when the fade completes; moving to End at once
		// keeps the fade from being started again.
		ScreenMaskFade.Run( FadeType.ResultWin, Color.white, 0, 1.5f, 1.0f, 1.0f, true, ()=>
		{
			Sound.StopSE("jin_007", null, FinishStopWinJingle);
		}, true);

		gameStatus = GameStatus.End;
	}

	//負け状態
	protected virtual void UpdateBattleLose()
	{
		ShowLoseSelect();

		// The lose screen is shown once; LoseSelectGiveUpEvent or LoseSelectContinueEvent takes
		// over from the player's choice.
		gameStatus = GameStatus.End;
	}

	//ギブアップ状態
	protected virtual void UpdateGiveUp()
	{
		//リザルト表示中に、ギブアップアニメーション用のフラグ設定
		if(!isPlayedGiveUpAnimation)
		{
			isPlayedGiveUpAnimation = true;
			gameStatus = GameStatus.End;
		}
	}

	//コンティニュー選択待機
	protected virtual void UpdateWaitContinue()
	{
	}

	//終了状態
	protected virtual void UpdateEnd()
	{
	}

	protected override bool OnTerminate()
	{
		base.OnTerminate();
		
		Toolbox.Get<GarbezaScreenManager>().ClearScreen();

		return true;
	}

	//敗北選択 ギブアップイベント
	protected void LoseSelectGiveUpEvent()
	{
		gameStatus = GameStatus.GiveUp;

		if(this.Get<BattlePauseManager>().IsPaused)
		{
			this.Get<BattlePauseManager>().PauseBattle();
		}

		// Sends the loss to the server with an empty body after the status has moved to GiveUp.
		Toolbox.Get<ServerConnectManager>().PostRequest( ReqID.BattleLose, string.Empty );
	}

	//敗北選択 コンティニューイベント
	protected void LoseSelectContinueEvent()
	{
		Toolbox.Get<ServerConnectManager>().PostRequest( ReqID.BattleContinue, string.Empty );
		// The status is left unchanged here, so the scene stays in End after the continue request.
		ScreenManager.SetEventReceiver(false);
	}

	//! ストーリーイベントを開始します
	/*!
		@param a_eventId 再生するストーリーのid
		@param a_callBack 終了時に呼び出されるコールバック
	*/
	public void StartEvent( string a_eventId, Action<StoryEventManager.StoryEventFinish> a_callBack )
	{

		// While the exit menu is open the story is not started and the callback is never called;
		// TutorialEvent checks the same flag and tries again next frame.
		if (m_NowScreen.isExitMenu)
		{
			return;
		}
		m_NowScreen.ExitButtonEnable (false);
		m_NowScreen.SetMiniMapInputRectActive (false);

		m_beforeEventStatus	= gameStatus;

		gameStatus = GameStatus.ConversationEvent;

		Get<BattlePauseManager>().Pause();

		// On finish the skip is recorded first, OnEndEvent then restores status and resumes, and
		// only after that does the caller's callback run, seeing the restored status.
		StoryEventManager.EventPlay( a_eventId, false, false, (StoryEventManager.StoryEventFinish a_finishState)=>
		{
			if( a_finishState == StoryEventManager.StoryEventFinish.Skip )
			{
				PvCountSetter.SetDictSkipStoryID( StoryEventManager.PlayStoryID );
			}

			OnEndEvent( a_finishState );

			if( a_callBack != null )
			{
				a_callBack( a_finishState );
			}
			m_NowScreen.ExitButtonEnable (true);
			m_NowScreen.SetMiniMapInputRectActive (true);
		}, GarbezaScreenManager.Layer.FrontGUI );
	}

	public void StartEvent( string a_eventId )
	{
		StartEvent( a_eventId, null );
	}

	//! イベントが終了したら呼び出されます
	private void OnEndEvent( StoryEventManager.StoryEventFinish a_finishState )
	{
		Get<BattlePauseManager>().Resume();
		
		gameStatus = m_beforeEventStatus;
	}

	/// <summary>
	/// Returns true to make UpdateBattle skip the rest of the frame. Pending tutorials run in
	/// order: ability, sight, then pandora box. Because StartEvent switches to ConversationEvent,
	/// each story starts only once.
	/// </summary>
	private bool TutorialEvent()
	{
		if (m_tutorialWait > 0)
		{
			m_tutorialWait -= Toolbox.Get<TimeManager>().Dt();
			return true;
		}

		if (StaticGameVarbs.isTutorialAbility)
		{
			if (m_NowScreen.isExitMenu)
			{
				return true;
			}
			StartEvent("story_tutorial05B_Past_01", (StoryEventManager.StoryEventFinish a_finishState) =>
			{
				StaticGameVarbs.isTutorialAbility = false;
				StaticGameVarbs.BattleInObjects.Tutorial.AbilityState = 0;
				m_tutorialWait = 0.5f;

				// After the ability story, enemies are held and controls restricted only when the
				// pandora tutorial is next; if sight is still pending, the sight story does that.
				if (!StaticGameVarbs.isTutorialPandoraBox || StaticGameVarbs.isTutorialSight)
					return;

				Get<EnemyManager>().isStayMode = true;
				Get<EnemyManager>().ThinkingUpdate();
				if (operationForcing == null)
				{
					m_operationForcing = new OperationForcing();
				}
				operationForcing.AllRestrictions();
			});
			return true;
		}

		if (StaticGameVarbs.isTutorialSight)
		{
			if (m_NowScreen.isExitMenu)
			{
				return true;
			}
			StartEvent("story_tutorial07B_Past_01", (StoryEventManager.StoryEventFinish a_finishState) =>
			{
				StaticGameVarbs.isTutorialSight = false;
				StaticGameVarbs.BattleInObjects.Tutorial.SightState = 0;
				m_tutorialWait = 0.5f;

				if (!StaticGameVarbs.isTutorialPandoraBox)
					return;

				Get<EnemyManager>().isStayMode = true;
				Get<EnemyManager>().ThinkingUpdate();
				if (operationForcing == null)
				{
					m_operationForcing = new OperationForcing();
				}
				operationForcing.AllRestrictions();
			});
			return true;
		}

		if (StaticGameVarbs.isTutorialPandoraBox)
		{
			if (m_NowScreen.isExitMenu)
			{
				return true;
			}
			switch (m_tutorialPandoraBox)
			{
				case Tutorial.PandoraBox.FirstStory:
					{
						Get<EnemyManager>().isStayMode = true;
						Get<EnemyManager>().ThinkingUpdate();
						if(operationForcing == null)
						{
							m_operationForcing = new OperationForcing();
						}
						operationForcing.AllRestrictions();
						// The 2-second wait is set before the story, but it only counts down after
						// the story ends, since UpdateBattle is not called during it; this gives
						// the 3-second camera move toward box 1 time to run.
						m_tutorialWait = 2;

						StartEvent("story_tutorial06B_Past_01", (StoryEventManager.StoryEventFinish a_finishState) =>
						{
							m_tutorialPandoraBox = Tutorial.PandoraBox.FocusBox;
							Get<CameraManager>().ChasePosition(Get<PandoraBoxManager>().GetPandoraBoxPosition(1), 3.0f);
						});
						break;
					}
				case Tutorial.PandoraBox.FocusBox:
					// FocusBox lasts one frame after the wait, then SecondStory starts the second
					// story.
					m_tutorialPandoraBox = Tutorial.PandoraBox.SecondStory;
					break;
				case Tutorial.PandoraBox.SecondStory:
					StartEvent("story_tutorial06B_Past_02", (StoryEventManager.StoryEventFinish a_finishState) =>
					{
						m_tutorialPandoraBox = Tutorial.PandoraBox.End;
						StaticGameVarbs.isTutorialPandoraBox = false;
						StaticGameVarbs.BattleInObjects.Tutorial.PandoraState = 0;
						Get<CameraManager>().ChasePlayer(Get<PlayerManager>().GetPlayer(1).transform.position, 3.0f);
						Get<EnemyManager>().isStayMode = false;
						// Ends the pandora tutorial: the camera returns to player 1, enemies think
						// again and the controls restricted at FirstStory are released.
						operationForcing.ReleaseRestriction();
					});
					break;
			}
			return true;
		}
		// False only when no tutorial flag is set and no wait remains.
		return false;
	}
}
