using UnityEngine;
using System;
using System.Collections.Generic;

/**
 * ユニット側で発生するパーティクルを制御する
 */
public class UnitParticleController : MonoBehaviour
{
	/// <summary>
	/// パーティクルが止まる時間の最大値
	/// 計算上絶対止まらない値をいれておく
	/// </summary>
	private const float LifeTimeMax = float.MaxValue;

	// パーティクルシステム
	private ParticleSystem[] m_particleSystems = null;

    /// <summary>
    /// パーティクルのRenderer
    /// </summary>
    private Renderer[] m_renderers = null;

	/// <summary>
	/// Get currenttime.
	/// </summary>
	public float NowTime
	{
		get
		{
			return m_time;
		}
	}

	/// <summary>
	/// Gets the time of the life.
	/// lifecycle include delay time.
	/// </summary>
	public float LifeTime
	{
		get
		{
			return m_lifeTime;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="UnitParticleController"/> is playing.
	/// </summary>
	public bool IsPlaying
	{
		get
		{
			return m_time < m_lifeTime;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="UnitParticleController"/> is Pause.
	/// </summary>
    public bool IsPaused
	{
		get
		{
			return m_isPaused;
		}
	}

	/// <summary>
	/// 再生時間
	/// </summary>
	private float m_time = 0;

	/// <summary>
	/// The time of the life.
	/// lifecycle include delay time.
	/// </summary>
	private float m_lifeTime = 0;

	/// <summary>
	/// Whether pause or not
	/// </summary>
	private bool m_isPaused = false;

	/// <summary>
	/// Updates the state.
	/// For replace Update function
	/// </summary>
	private Action UpdateState
	{
		get;
		set;
	}

	/// <summary>
	/// シミュレーション空間
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private ParticleSystemSimulationSpace m_simulationSpace;

	/// <summary>
	/// 現在の大きさ、速度云々の割合
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private int m_scalePercent = 100;

	/// <summary>
	/// 基本的なスピード
	/// </summary>
	private float m_baseSpeed = 1;

	/// <summary>
	/// 相対的なスピード
	/// </summary>
	private float m_relativeSpeed = 1;

	/// <summary>
	/// 再生速度を更新するか
	/// カットのエフェクトなどでも使用するので、パーティクルのスピードが移動速度などに干渉させない為のフラグ
	/// </summary>
	private bool m_isSpeedUpdate = true;

	/// <summary>
	/// コールバック
	/// 指定の時間によってアクションを実行する。
	/// パーティクル終了時のコールバックなどに使用可能
	/// </summary>
	private Callback m_callback = new Callback();

    /// <summary>
    /// Gets the speed.
    /// </summary>
    public float Speed
	{
		get
		{
			return m_baseSpeed * m_relativeSpeed;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="UnitParticleController"/> speed update.
	/// </summary>
	public bool IsSpeedUpdate
	{
		get
		{
			return m_isSpeedUpdate;
		}
	}

	/// <summary>
	/// Gets the 大きさ、速度云々の割合.
	/// </summary>
	public int ScalePercent
	{
		get
		{
			return m_scalePercent;
		}
	}

	/// <summary>
	/// Gets the simulation space.
	/// </summary>
	public ParticleSystemSimulationSpace SimulationSpace
	{
		get
		{
			return m_simulationSpace;
		}
	}

	void OnDestroy()
	{
		m_renderers = null;

		m_callback.Clear();
	}

	void Awake()
	{
		Initialize();

		// 一度100%にしてから元の割合に変更
		int prevScalePercent = m_scalePercent;
		// Forcing 100 first makes SetScalePercent apply the whole serialized percent as a ratio
		// against freshly read, unscaled settings; e.g. a stored 150 scales everything by 1.5.
		m_scalePercent = 100;
		SetScalePercent(prevScalePercent);
	}

	void Update()
	{
		if (UpdateState != null)
		{
			UpdateState();
		}
	}

	public void ReInitialize()
	{
		// スケールは再取得前に戻す
		int prevScalePercent = m_scalePercent;
		// Systems are scaled back to 100% before re-reading, so the new lifetime and settings are
		// measured unscaled and the old percent can then be applied once.
		SetScalePercent(100);

		Initialize();

		SetScalePercent(prevScalePercent);
	}

	/// <summary>
	/// 枠組みのみ残す
	/// </summary>
	public void DetachReinstateScale()
	{
		// スケールは再取得前に戻す
		int prevScalePercent = m_scalePercent;
		SetScalePercent(100);

		ClearCallback();

		// LifeTimeMax is never below m_lifeTime, so IsPlaying turns false and Pause and Resume do
		// nothing until Play is called.
		m_time = LifeTimeMax;
		UpdateState = null;

		// 枠組みのみ取得
		m_particleSystems = null;

		m_relativeSpeed = 1.0f;

		m_scalePercent = prevScalePercent;

		return;
	}

	/// <summary>
	/// Play particle
	/// </summary>
	/// <param name="delay">Delay time [sec].</param>
	public void Play(float delay = 0.0f)
	{
		// Set life time
		m_time = 0;

		m_isPaused = false;

		// Initialize callback list
		m_callback.Reset();

		// Delay counts down in scaled time, so a speed of 2 halves the wait; systems restart only
		// once it reaches zero.
		UpdateState = () =>
		{
			// Subtraction
			delay -= Time.deltaTime * Speed;

			// Stand by
			if (delay <= 0.0f)
			{
				//パーティクルの再生(namespace UnityEngine)
				if (m_particleSystems != null)
				{
					for (int i = 0; i < m_particleSystems.Length; ++i)
					{
						if (m_particleSystems[i] != null)
						{
							// Stop and Clear before Play so a restart drops particles left from an
							// earlier run.
							m_particleSystems[i].Stop();
							m_particleSystems[i].Clear();
							m_particleSystems[i].Play();
						}
					}
				}

				SetRendererEnable(true);

				// Reset update
				UpdateState = () =>
				{
					if (IsPlaying && !IsPaused)
					{
						// Time advances by playback speed so callback times match the effect's own
						// timeline, not wall time.
						m_time += Time.deltaTime * Speed;

						// Execute callback
						m_callback.Execute(m_time);
					}
				};
			}
		};
	}

	/// <summary>
	/// Stop particle
	/// </summary>
	public void Stop()
	{
		Finish();

		//パーティクルの停止(namespace UnityEngine)
		if (m_particleSystems != null)
		{
			for (int i = 0; i < m_particleSystems.Length; ++i)
			{
				if (m_particleSystems[i] != null)
				{
					m_particleSystems[i].Stop();
				}
			}
		}
	}

	/// <summary>
	/// Resume particle
	/// </summary>
	public void Resume()
	{
		//再生が終わっていなくてポーズ状態の時再生
		if (IsPlaying && IsPaused)
		{
			//パーティクルの再生(namespace UnityEngine)
			if (m_particleSystems != null)
			{
				for (int i = 0; i < m_particleSystems.Length; ++i)
				{
					if (m_particleSystems[i] != null)
					{
						m_particleSystems[i].Play();
					}
				}
			}
			m_isPaused = false;
		}
	}

	/// <summary>
	/// Pause particle
	/// </summary>
	public void Pause()
	{
		//再生が終わっていなくてポーズ状態でない時停止
		if (IsPlaying && !IsPaused)
		{
			//パーティクルの一時停止(namespace UnityEngine)
			if (m_particleSystems != null)
			{
				for (int i = 0; i < m_particleSystems.Length; ++i)
				{
					if (m_particleSystems[i] != null)
					{
						m_particleSystems[i].Pause();
					}
				}
			}
			m_isPaused = true;
		}
	}

	/// <summary>
	/// Set rotation
	/// </summary>
	public void SetRotation(Quaternion rotation)
	{
		// Set rotation
		transform.localRotation = rotation;
	}

	/// <summary>
	/// Set scale percent
	/// </summary>
	public void SetScalePercent(int scalePercent)
	{
		// 1未満は1にする
		if (scalePercent < 1)
		{
			scalePercent = 1;
		}

		// Relative scale
		float relativeScale = scalePercent / (float)m_scalePercent;

		if (m_particleSystems != null)
		{
			for (int i = 0; i < m_particleSystems.Length; ++i)
			{
				if (m_particleSystems[i] == null) continue;

				var particles = new ParticleSystem.Particle[m_particleSystems[i].particleCount];

				// Get particles
				m_particleSystems[i].GetParticles(particles);

				for (int j = 0; j < particles.Length; ++j)
				{
					// Scale the particles
					particles[j].position *= relativeScale;
					particles[j].velocity *= relativeScale;
					// Lifetimes scale with size so a larger effect also lasts longer at the same
					// relative pace.
					particles[j].startLifetime *= relativeScale;
					particles[j].lifetime *= relativeScale;
					particles[j].startSize *= relativeScale;
				}

				// Set particles
				m_particleSystems[i].SetParticles(particles, m_particleSystems[i].particleCount);

				// Scale the emitter settings
				m_particleSystems[i].startSpeed *= relativeScale;
				m_particleSystems[i].startSize *= relativeScale;
				m_particleSystems[i].startLifetime *= relativeScale;
				m_particleSystems[i].gravityModifier *= relativeScale;
			}
		}

		// This replaces any relative speed set earlier with the absolute scale.
		SetRelativeSpeed(scalePercent / 100.0f);

		// LifeTimeMax times a ratio above 1 overflows to infinity, which still compares as never
		// finished.
		m_lifeTime *= relativeScale;

        m_scalePercent = scalePercent;
    }

	/// <summary>
	/// Set base speed
	/// </summary>
	public void SetBaseSpeed(float speed)
	{
		m_baseSpeed = speed;
		UpdateSpeed();
	}

	/// <summary>
	/// Set relative speed
	/// </summary>
	public void SetRelativeSpeed(float speed)
	{
		m_relativeSpeed = speed;
		UpdateSpeed();
	}

	/// <summary>
	/// Whether update on speed or not
	/// </summary>
	public void SetSpeedUpdate(bool isUpdate)
    {
        m_isSpeedUpdate = isUpdate;
	}

	/// <summary>
	/// Add Callback
	/// </summary>
	public void AddCallback(float time, Action action)
	{
		// アクションがNullの場合は実行しない
		if (action == null) return;

		m_callback.Add(time, action);
	}
	
	/// <summary>
	/// Clear all Callback
	/// </summary>
	public void ClearCallback()
	{
		m_callback.Clear();
	}
	public void SetSimulationSpace(ParticleSystemSimulationSpace simulationSpace)
	{
		if (m_particleSystems != null)
		{
			for (int i = 0; i < m_particleSystems.Length; ++i)
			{
				if (m_particleSystems[i] != null)
				{
					m_particleSystems[i].simulationSpace = simulationSpace;
				}
			}
		}
		m_simulationSpace = simulationSpace;

		if (IsPlaying)
		{
			// Changing space mid-play restarts the effect with no delay; callbacks before the
			// current time fire again after Reset.
			Play(0);
		}
	}

	/// <summary>
	/// Initialize
	/// </summary>
	private void Initialize()
	{
		ClearCallback();

		m_time = LifeTimeMax;
		UpdateState = null;

		// Get
		m_particleSystems = GetComponentsInChildren<ParticleSystem>();

        var rendererList = new List<Renderer>();
        for (int i = 0; i < m_particleSystems.Length; ++i)
        {
            if (m_particleSystems[i] != null)
            {
                var renderer = m_particleSystems[i].GetComponent<Renderer>();
                if (renderer != null)
                {
                    rendererList.Add(renderer);
                }
            }			
        }
        m_renderers = rendererList.ToArray();

        // Search for highest time to get life time.
        float time = 0;
        m_lifeTime = 0;
		if (m_particleSystems != null)
		{
			for (int i = 0; i < m_particleSystems.Length; ++i)
			{
				if (m_particleSystems[i] != null)
				{
					// Lifetime is the longest system's start lifetime plus delay plus duration;
					// e.g. 1 + 0.5 + 2 gives 3 seconds.
					time = m_particleSystems[i].startLifetime + m_particleSystems[i].startDelay + m_particleSystems[i].duration;
					if (m_lifeTime < time)
					{
						m_lifeTime = time;
					}

					//ループしてるときは止まらない！
					if (m_particleSystems[i].loop)
					{
						// Any looping system makes the whole effect endless, so only Stop ends it.
						m_lifeTime = LifeTimeMax;
					}
				}
			}
		}

		SetSimulationSpace(m_simulationSpace);

		// Leaves the effect stopped and hidden until Play; Stop also runs Finish, which fires any
		// remaining callbacks.
		Stop();
	}

	/// <summary>
	/// Finish particle
	/// </summary>
	private void Finish()
	{
		m_time = m_lifeTime;
        SetRendererEnable(false);

		// Execute all callback
		m_callback.Execute(LifeTimeMax);

		UpdateState = null;
	}

    /// <summary>
    /// エフェクト終わった後にRendererを無効にする。
    /// </summary>
    /// <param name="flg"></param>
    private void SetRendererEnable(bool flg)
    {
        if (m_renderers != null)
        {
            for (int i = 0; i < m_renderers.Length; ++i)
            {
                if (m_renderers[i] == null) continue;

                m_renderers[i].enabled = flg;
            }
        }        
    }

    /// <summary>
    /// Update speed value
    /// </summary>
    private void UpdateSpeed()
	{
		// When speed updates are off, Speed still changes the internal clock but the systems keep
		// their playback speed.
		if (!m_isSpeedUpdate) return;

		if (m_particleSystems != null)
		{
			for (int i = 0; i < m_particleSystems.Length; ++i)
			{
				if(m_particleSystems[i] != null)
				{
					m_particleSystems[i].playbackSpeed = Speed;
				}
			}
		}
	}

	/// <summary>
	/// コールバック用クラス
	/// </summary>
	private class Callback
	{
		/// <summary>
		/// リストのインデックス
		/// </summary>
		private int m_listIndex;

		/// <summary>
		/// ソートしたか
		/// </summary>
		private bool m_isSorted;

		/// <summary>
		/// コールバック用リスト
		/// </summary>
		private List<KeyValuePair<float, Action>> m_list = new List<KeyValuePair<float, Action>>();

		/// <summary>
		/// 指定の時間でコールバックを実行する
		/// </summary>
		/// <param name="time">Time.</param>
		public void Execute(float time)
		{
			if (!m_isSorted)
			{
				// Sort by Time
				m_list.Sort(Compare);

				m_isSorted = true;
			}

			while (m_listIndex < m_list.Count)
			{
				// Execute if much time
				if (time >= m_list[m_listIndex].Key)
				{
					m_list[m_listIndex].Value();
					m_listIndex++;
				}
				else
				{
					break;
				}
			}
		}

		/// <summary>
		/// Reset
		/// </summary>
		public void Reset()
		{
			m_listIndex = 0;
		}

		/// <summary>
		/// コールバックの追加
		/// </summary>
		/// <param name="time">実行時間</param>
		/// <param name="action">実行したいアクション</param>
		public void Add(float time, Action action)
		{
			m_list.Add(new KeyValuePair<float, Action>(time, action));
			m_isSorted = false;
		}

		/// <summary>
		/// 追加されているコールバックを削除
		/// </summary>
		public void Clear()
		{
			m_list.Clear();
			// An empty list counts as sorted so Execute skips sorting.
			m_isSorted = true;
		}

		/// <summary>
		/// Comparer
		/// </summary>
		/// <param name="lhs">Lhs.</param>
		/// <param name="rhs">Rhs.</param>
		private static int Compare(KeyValuePair<float, Action> lhs, KeyValuePair<float, Action> rhs)
		{
			if (lhs.Key < rhs.Key)
			{
				return -1;
			}
			else if (lhs.Key > rhs.Key)
			{
				return 1;
			}

			return 0;
		}
	}
}
