/*
 * Runs a list of sprite animation players on one timeline. Subclasses fill m_animations and must
 * call AnimationUpdate every frame. Play resets the clock and starts each entry once its delay has
 * passed, in array order. In group mode the run restarts or stops only after all started entries
 * finish. In per-entry mode each entry loops on its own after its own pause.
 */
using System;
using UnityEngine;

/// <summary>
/// ガチャ演出で使用するクラス群の基底クラスです
/// GachaProductionView、SceneMainMenuから利用されます
/// </summary>
public class GachaProductionBase : MonoBehaviour
{
	protected class AnimData
	{
		public GarbezaSsSpritePlayer m_player;
		public float              m_delayTime;
		public float              m_loopWaitTime;
		public float              m_leftTime;
		public bool               m_isLoopWait;
	}
	protected AnimData[]          m_animations; // アニメーション再生ステータス
	
	private float m_time;                  // 再生時間
	private int   m_index;                 // 次に再生するインデックス
	private int   m_finishCount;           // 再生完了時の数
	private bool  m_isWait;                // 再生中
	private Action m_finishCallback;      // 再生完了称の追加コールバック
	private bool  m_isLoop;               // ループフラグ.Stopが呼ばれると失効する

	/// <summary>
	/// True selects group mode: each entry plays once and the run restarts or stops after every
	/// started entry has finished. False hands each entry to SingleLoopPlay so it loops alone.
	/// </summary>
	[SerializeField] private bool m_allFinishAfterLoop = true;	//アニメーションの再生、停止のタイミング

	#region Public Method

	/// <summary>
	/// 再生
	/// </summary>
	/// <param name="isLoop">ループフラグ</param>
	/// <param name="finishCallback">再生完了時の追加コールバック</param>
	public void Play(bool isLoop=false, Action finishCallback=null)
	{
		Stop();
		m_time       = 0f;
		m_index      = 0;
		m_finishCount= 0;
		m_isWait     = true;
		m_isLoop     = isLoop;
		m_finishCallback = finishCallback;
		
		// Checked at once so entries with zero delay start in the same frame as Play.
		CheckWaitAnimation();
	}

	/// <summary>
	/// 再生中止
	/// </summary>
	public void Stop()
	{
		m_isWait = false;
		if (m_animations != null)
		{
			for (int i = 0; i < m_animations.Length; ++i)
			{
				m_animations[i].m_player.Stop();
				m_animations[i].m_isLoopWait = false;
			}
		}
	}
	
	#endregion

	#region Protected Method

	/// <summary>
	/// Update処理内要呼び出し
	/// </summary>
	protected void AnimationUpdate()
	{
		if (m_isWait)
		{
			m_time += Time.deltaTime;
			CheckWaitAnimation();
		}

		if (m_animations != null)
		{
			for (int i = 0; i < m_animations.Length; ++i)
			{
				if (m_animations[i].m_isLoopWait)
				{
					m_animations[i].m_leftTime -= Time.deltaTime;
					if (m_animations[i].m_leftTime <= 0)
					{
						SingleLoopPlay(m_animations[i]);
					}
				}
			}
		}
	}

	#endregion

	#region Inner Method
	
	/// <summary>
	/// 指定した時間を超えていたら再生する
	/// </summary>
	private void CheckWaitAnimation()
	{
		if (m_animations == null)
		{
			m_isWait = false;
			Console.LogError("m_animations == null", true);
			return;
		}
		
		// The loop breaks at the first entry still waiting, so a short delay placed after a longer
		// one waits for it. Example: delays 0, 0.5 and 1.0 start at Play, at m_time 0.5 and at
		// m_time 1.0, leaving m_index at 3.
		for (int i = m_index; i < m_animations.Length; ++i)
		{
			if (m_animations[m_index].m_delayTime <= m_time)
			{
				if ( !m_allFinishAfterLoop )
				{
					SingleLoopPlay( m_animations[m_index] );
				}
				else
				{
					m_animations[m_index].m_player.Play(false, 
					                                    delegate()
					{
						// Finishes that arrive while entries are still waiting are only counted.
						// The decision falls on the first finish after all have started, once the
						// count reaches m_index.
						++m_finishCount;
						if (m_isWait)
							return;
						if (m_finishCount >= m_index)
						{
							// Play(m_isLoop) restarts from time zero and passes no callback, so
							// m_finishCallback is null after a restart.
							if (m_isLoop)
								Play(m_isLoop);
							else
							{
								Stop();
								if (m_finishCallback != null)
									m_finishCallback();
							}
						}
					});
				}
				m_index++;
			}
			else
				break;
		}
		
		if (m_animations.Length <= m_index)
			m_isWait = false;
	}
	
	private void SingleLoopPlay( AnimData animData)
	{
		animData.m_isLoopWait = false;
		animData.m_player.Play(false, delegate()
		{
			if (m_isLoop)
			{
				if (animData.m_loopWaitTime > 0)
				{
					animData.m_isLoopWait = true;
					animData.m_leftTime = animData.m_loopWaitTime;
				}
				else
				{
					SingleLoopPlay(animData);
				}
			}
			else
			{
				// Without looping, the first entry to finish stops every entry and fires the
				// finish callback.
				Stop();
				if (m_finishCallback != null)
					m_finishCallback();
			}
		});
	}
	
	#endregion
}
