/*
 * Runs one staging action on a character of the StoryEventUI screen, taking its settings from
 * Arguments and stepping from Init to Start to Idle in OnUpdate. The command ends only when the
 * screen's finish callback sets m_finish, so OnUpdate keeps returning false while the action
 * plays.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ストーリーイベント　演出コマンド
/// </summary>
public class StoryEventCommandAction : IStoryEventCommand
{
	/// <summary>
	/// イベントの状態
	/// </summary>
	private enum EventState
	{
		Init,
		Start,
		Idle,
		End
	}

	/// <summary>
	/// ステート
	/// </summary>
	private EventState m_eventState;

	/// <summary>
	/// 画面
	/// </summary>
	private StoryEventUI m_screen;

	/// <summary>
	/// 終了フラグ
	/// </summary>
	private bool m_finish;

	/// <summary>
	/// 相手
	/// </summary>
	private string m_charaId = string.Empty;
	
	/// <summary>
	/// 演出
	/// </summary>
	private string m_action = string.Empty;

	/// <summary>
	/// 普段は開始、終了位置はこのどちらかに固定。
	/// 引数にての変更は存在しない模様。
	/// なので、直書きと判断
	/// </summary>
	private int m_startPos, m_endPos;

	/// <summary>
	/// フリップしているか
	/// </summary>
	private bool m_flip;

	/// <summary>
	/// 初期化
	/// </summary>
	public override void OnInitialize()
	{
		m_finish = false;
		
		GameObject _ss = GameObject.Find("StoryEvent");
		m_screen = _ss.GetComponent<StoryEventUI>();

		// Arguments are read by position: 0 is the character id, 1 the flip flag, 2 the entry
		// side, 3 the action name and 4 the end x position.
		m_charaId = base.Arguments[0];
		m_action  = base.Arguments[3];
		
		// If Arguments[4] is not an integer, TryParse leaves m_endPos at 0; any side other than
		// "右" gives a start x of -1280.
		int.TryParse(base.Arguments[4], out m_endPos);
		m_startPos = base.Arguments[2] == "右" ? 1280 : -1280;
		
		m_flip = base.Arguments[1] == "反転" ? true : false;
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	public override bool OnUpdate(float dt)
	{
		switch (m_eventState)
		{
		case EventState.Init:
			if ( m_screen.IsDownload() ) // 素材DL時は更新しない
			{
				break;
			}
			
			// Only "フレームイン" creates the face here, placed at m_startPos.
			if ( m_action == "フレームイン" )
			{
				// 画像登場
				m_screen.CreateCharaFace( m_charaId, m_flip, m_startPos, true);
			}

			// インジケータ 表示切り替え
			m_screen.DispIndicator(false);
			
			m_eventState = EventState.Start;
			break;
		
		case EventState.Start:
			switch (m_action)
			{
			case "フレームイン":
				m_screen.SetCharaPos( m_charaId, m_flip, m_startPos );
				m_screen.PlayCharaFace(m_charaId, m_endPos, m_screen.StoryEventManager.CharaFrameInSpeed, false, () =>
				{
					m_eventState = EventState.End;
					m_finish = true;
				});
				break;
			
			case "フレームアウト":
				m_screen.PlayCharaFace(m_charaId, m_endPos, m_screen.StoryEventManager.CharaFrameOutSpeed, true, () =>
				{
					m_eventState = EventState.End;
					m_finish = true;
				});
				break;

			case "シェイク":
				m_screen.PlayCharaShake(m_charaId, () =>
					{
						m_eventState = EventState.End;
						m_finish = true;
					}
				);
				break;

			default:
				break;
			}
			
			// Idle is set as soon as the action has been started; an action name matching no case
			// starts nothing and leaves m_finish false.
			m_eventState = EventState.Idle;
			break;
		
		case EventState.Idle:
		case EventState.End:
		default:
			break;
		}
		
		return m_finish;
	}
	
	/// <summary>
	/// 押されたとき
	/// </summary>
	public override void OnPress(bool isPressed)
	{
		// 仕様上は演出中には押せない
		if (!isPressed)
		{
			if (m_eventState != EventState.Idle)
			{
				return;
			}
			// A release only moves Idle to End and does not set m_finish, so the command still
			// waits for the action's callback.
			m_eventState = EventState.End;
		}
	}

	public override string[] GetResourceList()
	{
		List< string > returnList = new List<string>();
		
		string cha = base.Arguments[ 0 ];
		
		returnList.Add(cha);
		
		return returnList.ToArray();
	}
}
