using UnityEngine;

/// <summary>
/// ストーリーイベント　待機コマンド.
/// </summary>
public class StoryEventCommandWait : IStoryEventCommand
{
	/// <summary>
	/// 残り時間.
	/// </summary>
	private float m_time;
	
	/// <summary>
	/// 初期化.
	/// </summary>
	public override void OnInitialize()
	{
		// The argument is a frame count at 30 fps; a non-integer throws. A value of 0 or less
		// finishes on the first update.
		m_time = Utility.FrameToTime( int.Parse(base.Arguments[0]), 30.0f);
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	/// <param name="dt">前回更新からの時間.</param>
	public override bool OnUpdate(float dt)
	{
		// Leftover time is not carried over, so overshoot is at most one frame.
		m_time -= dt;
		return m_time <= 0.0f;
	}
	
	public override string DebugInfo()
	{
		return "m_time = " + m_time;
	}
}
