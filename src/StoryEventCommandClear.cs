/*
 * Clears the message text on the screen found by the name "StoryEvent" and completes on its first
 * update by returning true.
 */
using UnityEngine;

/// <summary>
/// ストーリーイベントのクリアコマンド
/// 本来はreturnの戻り値で処理するが、返すタイミングにより
/// 表示がおかしくなるので終了時に初期化へ記載
/// </summary>
public class StoryEventCommandClear : IStoryEventCommand
{
	private StoryEventUI m_screen;

	public override void OnInitialize()
	{
		GameObject _ss = GameObject.Find("StoryEvent");
		m_screen = _ss.GetComponent<StoryEventUI>();
	}
	
	public override bool OnUpdate(float dt)
	{
		m_screen.ClearMessageText();
		
		return true;
	} 
}
