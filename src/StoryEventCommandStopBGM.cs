/*
 * Asks the sound manager to stop the background music on the first update only, then returns false
 * until the stop callback sets m_isFinish.
 */
using UnityEngine;

/// <summary>
/// ストーリーイベント　背景音停止コマンド.
/// </summary>
public class StoryEventCommandStopBGM : IStoryEventCommand
{
	private bool m_isStop;
	private bool m_isFinish;
	
	/// <summary>
	/// 更新.
	/// </summary>
	/// <param name="dt">前回更新からの時間.</param>
	public override bool OnUpdate(float dt)
	{
		if (!m_isStop)
		{
			Toolbox.Get<SoundManager> ().StopBgmEvent (
				() => {
					m_isFinish = true;
				}
			);
			m_isStop = true;
		}
		return m_isFinish;
	}
	
	public override string DebugInfo()
	{
		return "Stop BGM";
	}
}
