/*
 * Runs the result screen's reward sequence as a mode machine: clear bonus, grade bonus, moving
 * treasures, then opening item icons. InitializeUI finds child objects under AnchorObject and
 * AnchorFrontObject, attaches the UI components and fills per-slot character data.
 * OnResourceUpdate builds the drop items and sets the mode to ResetUI. After that, OnUpdate
 * advances m_Mode frame by frame, and the tap callback set in OnStateInit skips ahead by moving
 * the same field.
 */
using System.Collections.Generic;
using UnityEngine;

// 報酬演出
public class ResultStateEvaluationDropItem : ResultStateBase
{
	private enum ANIM_MODE
	{
		NONE,
		ResetUI,				// UIの初期化
		Wait,					// 演出待機
		CLEAR_REWARD,			// クリア報酬
		GRADE_REWARD,			// ランク報酬
		MOVE_ITEM,				// アイテム移動開始
		SINGLE_OPEN,			// 単体オープン
		ANIM_END,				// アニメーション終了
	}

	private const string ScalerPath = "AnchorCenter/UIScaler";
	private const string ClearBonusPath = ScalerPath + "/ClearBonusAll";
	private const string GradeBonusPath = ScalerPath + "/GradeBonusAll";
	private const string GetItemPath = ScalerPath + "/GetItemAll";
	private const string DataPath = ScalerPath + "/DataAll";

	/// <summary>
	/// Stays NONE until OnResourceUpdate succeeds, so OnUpdate's switch does nothing before the
	/// models are loaded.
	/// </summary>
	private ANIM_MODE m_Mode = ANIM_MODE.NONE;

	private ResultClearBonusUI m_ClearBonusUI;
	private ResultGradeBonusUI m_GradeBonusUI;
	private ResultGetItemAllUI m_ResultGetItemAllUI;

	public override void OnInit()
	{
		// UIの初期化
		InitializeUI();
	}

	public override void OnStateInit()
	{
		AnchorObject.SetActive( true );
		// A tap skips the running step and moves to the next mode. In SINGLE_OPEN it reveals icons
		// without changing mode, and only ANIM_END leaves the state.
		currentScreen.ScreenInput.FinishCallback = (button) => {
			switch( m_Mode ) {
			case ANIM_MODE.CLEAR_REWARD:
				m_ClearBonusUI.Skip();
				m_Mode = ANIM_MODE.GRADE_REWARD;
				break;
			case ANIM_MODE.GRADE_REWARD:
				m_GradeBonusUI.Skip();
				m_Mode = ANIM_MODE.MOVE_ITEM;
				break;
			case ANIM_MODE.MOVE_ITEM:
				m_ResultGetItemAllUI.SkipMoveTresures();
				m_Mode = ANIM_MODE.SINGLE_OPEN;
				break;
			case ANIM_MODE.SINGLE_OPEN:
				m_ResultGetItemAllUI.OnTapShowItemIcons();
				break;
			case ANIM_MODE.ANIM_END:
				currentScreen.StateNext();
				break;
			}
			
			// Runs after every tap, whatever the mode was.
			screenManager.SetEventReceiver( true );
		};
	}

	// UIの初期化
	public void ResetUI()
	{
		m_ClearBonusUI.Reset();
		m_GradeBonusUI.Reset();
		m_ResultGetItemAllUI.Reset();
		m_Mode = ANIM_MODE.Wait;

		// Clear-bonus treasures are added first, then grade-bonus ones, so the get-item UI
		// receives them in that order.
		var tresures = new List<ResultTresureUI>();
		foreach( var tresure in m_ClearBonusUI.tresures ) {
			tresures.Add( tresure );
		}
		foreach( var tresure in m_GradeBonusUI.tresures ) {
			tresures.Add( tresure );
		}
		m_ResultGetItemAllUI.tresures = tresures;
	}

	public override void OnUpdate()
	{
		// ResetUI takes one whole frame and ends in Wait, so playback starts on a later frame.
		if( m_Mode == ANIM_MODE.ResetUI ) {
			ResetUI();
			return;
		}
		
		// Holds in Wait until the screen mask fade has finished.
		if( !ScreenMaskFade.IsFading() && m_Mode == ANIM_MODE.Wait ) {
			m_Mode = ANIM_MODE.CLEAR_REWARD;
		}

		switch( m_Mode ) {
		case ANIM_MODE.CLEAR_REWARD:
			// Play is called every frame while in this mode. The mode advances on the frame isEnd
			// turns true.
			m_ClearBonusUI.Play();
			if( m_ClearBonusUI.isEnd ) {
				m_Mode = ANIM_MODE.GRADE_REWARD;
			}
			break;
		case ANIM_MODE.GRADE_REWARD:
			m_GradeBonusUI.Play();
			if( m_GradeBonusUI.isEnd ) {
				m_Mode = ANIM_MODE.MOVE_ITEM;
			}
			break;
		case ANIM_MODE.MOVE_ITEM:
			m_ResultGetItemAllUI.StartMoveTresures();
			if( m_ResultGetItemAllUI.isReady ) {
				m_Mode = ANIM_MODE.SINGLE_OPEN;
			}
			break;
		case ANIM_MODE.SINGLE_OPEN:
			m_ResultGetItemAllUI.StartShowItemIcons();
			if(  m_ResultGetItemAllUI.isEnd ) {
				m_Mode = ANIM_MODE.ANIM_END;
			}
			break;
		}
		
		// デバッグスキップ
		if( Input.GetButtonDown( "Jump" ) ) {
			// Sets the mode back to Wait, so the sequence replays from the clear reward.
			ResetUI();
		}
	}

	public override void OnTerminate()
	{
		// Cleared so taps no longer drive m_Mode once the state has been left.
		currentScreen.ScreenInput.FinishCallback = null;
		AnchorObject.SetActive( false );
		Console.Log( AnchorObject.name + "OnTerminate" );
	}

	// モデルロード完了
	public override void OnResourceUpdate()
	{
		// If the get-item UI was not found in InitializeUI, the mode stays NONE and the sequence
		// never starts.
		if( m_ResultGetItemAllUI == null ) {
			Console.LogError( "CreateDropItemAll Error" );
			return;
		}
		m_ResultGetItemAllUI.CreateDropItemAll();

		// 演出開始
		m_Mode = ANIM_MODE.ResetUI;
	}

	// 空欄時の位置調整
	private int ConvertEmptyIndex( int maxNum, int loop )
	{
		// Maps a slot to a character index. With 3 members, slot 3 reads character 2, because slot
		// 2 is left empty. With 2 members, slot 3 reads character 1. Other slots map to
		// themselves.
		if( maxNum == 3 && loop == 3 ) {
			return loop - 1;
		} else if( maxNum == 2 && loop == 3 ) {
			return loop - 2;
		} else {
			return loop;
		}
	}

	// 空欄用の飛ばし
	private bool IsLoopSkipWithEmpty( int maxNum, int loop )
	{
		// Empty slots are slot 2 for 3 members, slots 1 and 2 for 2 members, and every slot but 0
		// for 1 member. Two members therefore fill slots 0 and 3 with characters 0 and 1.
		if( maxNum == 3 && loop == 2 ) {
			return true;
		} else if( maxNum == 2 && loop == 1 ) {
			return true;
		} else if( maxNum == 2 && loop == 2 ) {
			return true;
		} else if( maxNum == 1 && loop != 0 ) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// UIの初期化 結果
	/// </summary>
	public void InitializeUI()
	{
		GameObject obj;
		int maxMemberNum = 0;

		// ロビー人数
		if( StaticGameVarbs.IsMultiPlay ) {
			// Multiplay always uses four slots. During a tutorial or viewer, the player's
			// character count replaces any of these values.
			maxMemberNum = 4;
		} else if( StaticGameVarbs.SelectCharaIds != null ) {
			maxMemberNum = StaticGameVarbs.SelectCharaIds.Count;
		} else {
			maxMemberNum = StaticGameVarbs.BattleInObjects.Player.Characters.Count;
		}
		
		if( Tutorial.isInProgress || Tutorial.isViewer ) {
			maxMemberNum = StaticGameVarbs.BattleInObjects.Player.Characters.Count;
		}
		// クリア報酬
		if( Utility.FindChildNullCheck( AnchorObject.transform, ClearBonusPath, out obj ) ) {
			m_ClearBonusUI = Utility.SetComponent<ResultClearBonusUI>( obj );
			m_ClearBonusUI.resultState = this;

			if( Utility.FindChildNullCheck( AnchorFrontObject.transform, ClearBonusPath, out obj ) ) {
				m_ClearBonusUI.SetTresure( obj.transform );
			}
		}

		// ランク報酬
		if( Utility.FindChildNullCheck( AnchorObject.transform, GradeBonusPath, out obj ) ) {
			m_GradeBonusUI = Utility.SetComponent<ResultGradeBonusUI>( obj );
			m_GradeBonusUI.resultState = this;

			// Screen-Frontのボーンを取得
			if( Utility.FindChildNullCheck( AnchorFrontObject.transform, GradeBonusPath, out obj ) ) {
				m_GradeBonusUI.SetFront( obj.transform );
			}

			// Non-skipped slots index ResultsInfo.Characters directly, so the list must be longer
			// than every mapped index.
			for( int i = 0; i < m_GradeBonusUI.playersCount; ++i ) {
				if( IsLoopSkipWithEmpty( maxMemberNum, i ) ) {
					m_GradeBonusUI.SetParameter( i, null );
					continue;
				}
				int loop = ConvertEmptyIndex( maxMemberNum, i );

				ResultCharaData data = StaticGameVarbs.ResultsInfo.Characters[loop];
				m_GradeBonusUI.SetParameter( i, data );
			}
		}

		
		// アイテム入手
		if( Utility.FindChildNullCheck( AnchorObject.transform, GetItemPath, out obj ) ) {
			m_ResultGetItemAllUI = Utility.SetComponent<ResultGetItemAllUI>( obj );
			m_ResultGetItemAllUI.resultState= this;
			// Screen-Frontのボーンを取得
			if( Utility.FindChildNullCheck( AnchorFrontObject.transform, GetItemPath, out obj ) ) {
				m_ResultGetItemAllUI.SetFront( obj );
			}
			// 会議データ読み込み
			if( Utility.FindChildNullCheck( AnchorFrontObject.transform, DataPath, out obj ) ) {
				var script = Utility.SetComponent<ResultDataAllUI>( obj );
				// 取得データの割当て
				script.SetNewItemDelegate( (int a_state) => {
					// NewItemModelList is read when the delegate is called, not when it is set up.
					return currentScene.NewItemModelList[a_state];
				} );
				m_ResultGetItemAllUI.SetDataUI( script );
			}
		}

		// Kept hidden until OnStateInit activates it.
		AnchorObject.SetActive( false );
	}

	// 会議用にモデルをキャッシュ
	public void AddCacheModel( GameObject Obj )
	{
		// Models are cached only if both the get-item UI and its data UI were found during
		// InitializeUI. Otherwise the call is ignored.
		if( m_ResultGetItemAllUI == null ) {
			return;
		}

		if( m_ResultGetItemAllUI.dataUI == null ) {
			return;
		}
		m_ResultGetItemAllUI.dataUI.AddCacheModel( Obj );
	}
}
