using UnityEngine;
using System;

/// <summary>
/// ストーリーイベントシーンで使用するキャラのアニメを管理するクラス.
/// </summary>
public class StoryEventCharaAnim : MonoBehaviour
{
	/// <summary>
	/// ストーリーシェイク 1秒.
	/// </summary>
	private const float ShakeTime = 1f;
	
	/// <summary>
	///アニメの種類.
	/// </summary>
	private enum Mode
	{
		None,
		Move,
		Shake,
	}
	
	/// <summary>
	/// 現在の再生時間.
	/// </summary>
	private float m_currentTime = 0.0f;
	
	/// <summary>
	/// 再生用ターゲット時間.
	/// </summary>
	private float m_targetTime = 0.0f;
	
	/// <summary>
	/// 移動処理の開始地点.
	/// </summary>
	private float m_startPos = 0.0f;
	
	/// <summary>
	/// 移動処理のターゲット地点.
	/// </summary>
	private float m_targetPos = 0.0f;
	
	/// <summary>
	/// 完了時のコールバック.
	/// </summary>
	private System.Action m_finishCallback;
	
	/// <summary>
	/// 二次曲線を使用して補間する際のパラメータ.
	/// </summary>
	private const float CurveParam = 3f;
	
	/// <summary>
	/// 現在のモード.
	/// </summary>
	private Mode m_currentMode = Mode.None;
	
	/// <summary>
	/// シェイクの回数.
	/// </summary>
	private int m_shakeCount = 1;
	
	/// <summary>
	/// シェイクの幅.
	/// </summary>
	private float m_shakePower;
	
	/// <summary>
	/// save delegate
	/// </summary>
	private Action<float> m_run;
	
	/// <summary>
	/// Gets or sets the story chara.
	/// </summary>
	/// <value>The story chara.</value>
	public StoryEventChara StoryChara
	{
		get;
		set;
	}
	
	#region mono
	/// <summary>
	/// 開始処理.
	/// </summary>
	void Start ()
	{
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{
		// Waits until the owning character has been given its StoryEvent, which supplies the frame
		// time.
		if (StoryChara.StoryEvent == null)
		{
			return;
		}
		
		if (m_run != null)
		{
			// Shake runs through this delegate, separate from the timed move below, so both can
			// advance in the same frame.
			m_run(StoryChara.StoryEvent.DT);
		}
		
		if (m_targetTime > 0)
		{
			m_currentTime += StoryChara.StoryEvent.DT;
			
			if (m_currentTime >= m_targetTime)
			{
				m_currentTime = m_targetTime;
			}
			
			// CurrentTime の数値を元に 移動値を 変化
			UpdatePos();
			
			if (m_currentTime >= m_targetTime)
			{
				m_targetTime = 0;
				// The finished position becomes the next start, so a move that follows begins
				// where this one ended.
				m_startPos = m_targetPos;
				
				m_currentMode = Mode.None;
				
				// 処理が完了した
				if (m_finishCallback != null)
				{
					System.Action finishCallback = m_finishCallback;
					m_finishCallback = null;
					finishCallback();
				}
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Plaies the position.
	/// </summary>
	/// <param name="targetPos">Target position.</param>
	/// <param name="time">Time.</param>
	/// <param name="finishCallback">Finish callback.</param>
	public void PlayPos( int targetPos, float time, System.Action finishCallback )
	{
		m_currentTime = 0;
		m_targetTime = time;
		// Only x is tweened; y and z stay as they are.
		m_startPos = transform.localPosition.x;
		m_targetPos = targetPos;
		m_finishCallback = finishCallback;
		m_currentMode = Mode.Move;
	}
	
	/// <summary>
	/// シェイクエフェクトを開始する.
	/// </summary>
	public void BeginShakeEffect( System.Action finishCallback )
	{
		float elapsedTime = 0;
		
		// A move or shake is already under way, so the new shake is skipped and its callback is
		// called at once.
		if ( m_currentMode != Mode.None )
		{
			// 大概は履歴に対して何かをした可能性が高い.
			if ( finishCallback != null )
			{
				finishCallback();
			}
			
			return;
		}
		
		// 一応ポジション保存
		var basePos = transform.localPosition;
		
		// Four up-and-down cycles, starting 10 units wide, over ShakeTime.
		BeginShake(4, 10);
		m_finishCallback = finishCallback;
		
		m_run = (deltaTime) =>
		{
			bool finish = false;
			elapsedTime += deltaTime;
			
			// Clamped so the last frame lands exactly on the final step and then finishes.
			if (elapsedTime >= ShakeTime)
			{
				elapsedTime = ShakeTime;
				finish = true;
			}
			
			ShakeObject(basePos, elapsedTime, ShakeTime);

			if ( finish )
			{
				EndShake(basePos);

				System.Action callback = m_finishCallback;
				m_finishCallback = null;
				// Clearing the delegate ends the shake; Update no longer calls it.
				m_run = null;

				if ( callback != null )
				{
					callback();
				}
			}
		};
	}
	
	/// <summary>
	/// 時間に合わせてキャラクターの位置を更新する.
	/// </summary>
	void UpdatePos()
	{
		if (m_currentMode == Mode.None)
		{
			return;
		}
		
		float pos = Utility.QuadraticCurveInv(m_startPos, m_targetPos, m_currentTime / m_targetTime, CurveParam);
		transform.localPosition = new Vector3(pos, transform.localPosition.y, transform.localPosition.z);
	}
	
	/// <summary>
	/// キャラのシェイクを開始する.
	/// </summary>
	private void BeginShake(int shakeCount, float shakePower)
	{
		m_shakeCount = shakeCount;
		m_shakePower = shakePower;
		m_currentMode = Mode.Shake;
	}
	
	/// <summary>
	/// キャラのシェイクを終了する.
	/// </summary>
	/// <param name='endPos'>シェイク終了時の位置.</param>
	private void EndShake(Vector3 endPos)
	{
		m_shakeCount = 1;
		m_shakePower = 0;
		m_currentMode = Mode.None;
		
		transform.localPosition = endPos;
	}
	
	/// <summary>
	/// キャラのシェイクを更新する.
	/// </summary>
	private void ShakeObject(Vector3 basePos, float elapsedTime, float finishTime)
	{
		float z = transform.localPosition.z;
		// Maps time onto half-cycles, from 0 to 2 times the count. With a count of 4 and 1 second,
		// 0.3 s gives 2.4.
		float recTime = finishTime > 0 ? elapsedTime * m_shakeCount * 2 / finishTime : 2f * m_shakeCount;
		recTime = Mathf.Clamp(recTime, 0, 2f * m_shakeCount);
		// Index of the full cycle, from 0 to the count. For 2.4 that is 1, so the strength drops
		// one step for each cycle.
		int sec = Mathf.FloorToInt(recTime) / 2;
		float shakePower = Utility.QuadraticCurveInv(m_shakePower, 0.0f, (float)sec / (float)m_shakeCount, CurveParam);
		Vector3 pos = basePos + Utility.SineCurve(new Vector3(0, -shakePower), new Vector3(0, shakePower), recTime);
		// Adds horizontal jitter within the current strength on top of the vertical sine.
		pos += new Vector3(UnityEngine.Random.Range(-shakePower, shakePower), 0f);
		pos.z = z;
		transform.localPosition = pos;
	}
}
