/*
 * Drives an effect made of the ParticleSystems, Animations and Animators under this object as one
 * unit, with a shared clock, lifetime, speed, scale and timed callbacks. Awake gathers the
 * components and calls Stop, leaving the effect hidden and not playing. InitState works out the
 * lifetime on the first Update or LateUpdate. Play installs an UpdateState that waits out a delay,
 * restarts every component, then advances m_time each frame and fires callbacks until Finish ends
 * playback. Stop, Pause, Resume and the speed and scale setters act directly on the gathered
 * components.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// パーティクルを制御するクラス.
/// </summary>
public class ParticleController : MonoBehaviour
{
	/// <summary>
	/// Used as the lifetime whenever any component loops, so IsPlaying stays true until Stop.
	/// </summary>
	private const float LifeTimeMax = float.MaxValue;
	
	// パーティクル.
	private ParticleSystem[] m_particleSystems = null;
	// アニメーション.
	private Animation[] m_animations = null;
	// アニメーター.
	private Animator[] m_animators = null;
	
	// 描画コンポーネント.
	private Renderer[] m_renderers = null;
	
	/// <summary>
	/// Playback time in seconds scaled by Speed; IsPlaying compares it with m_lifeTime, and Finish
	/// sets the two equal.
	/// </summary>
	private float m_time;
	private float m_lifeTime;
	private bool m_isPaused;
	private Vector3 m_position = Vector3.zero;
	/// <summary>
	/// The percent the effect is currently scaled to; SetScalePercent divides by it to get a
	/// relative factor.
	/// </summary>
	private int m_scalePercent = 100;
	private float m_baseSpeed = 1f;
	private float m_relativeSpeed = 1f;
	/// <summary>
	/// When false, the speed setters still change Speed, which drives m_time, but UpdateSpeed does
	/// not pass it on to the components.
	/// </summary>
	private bool m_isSpeedUpdate = true;
	
	// コールバック.
	private Callback m_callback = new Callback();
	

	public float NowTime { get { return m_time; } }
	public float LifeTime { get { return m_lifeTime; } }
	// 再生中.
	public bool IsPlaying { get { return m_time < m_lifeTime; } }
	// 一時停止中.
	public bool IsPaused { get { return m_isPaused; } }
	// 速度 = 基準速度 x 相対速度.
	public float Speed { get { return m_baseSpeed * m_relativeSpeed; } }
	// 速度更新モード.
	public bool IsSpeedUpdate { get { return m_isSpeedUpdate; } }
	// 初期化完了コールバック.
	public Action InitializedCallback { get; set; }
	// 各種更新処理.
	private Action InitState { get; set; }
	/// <summary>
	/// Null when idle; Play sets a delay step that replaces itself with the ticking step, and
	/// Finish clears it.
	/// </summary>
	private Action UpdateState { get; set; }
	
	
	protected virtual void Awake()
	{
		m_particleSystems = GetComponentsInChildren<ParticleSystem>();
		m_animations = GetComponentsInChildren<Animation>();
		m_animators = GetComponentsInChildren<Animator>();
		m_renderers = GetComponentsInChildren<Renderer>();
		
		// Runs each frame until it completes, then clears itself. The lifetime is the longest
		// component time found, and any looping component makes it LifeTimeMax.
		InitState = delegate ()
		{
			float time = 0f;
			
			if (m_animators != null)
			{
				for (int i = 0; i < m_animators.Length; i++)
				{
					if (m_animators[i] != null)
					{
						AnimatorStateInfo stateInfo = m_animators[i].GetCurrentAnimatorStateInfo(0);
						AnimatorClipInfo[] clipInfos = m_animators[i].GetCurrentAnimatorClipInfo(0);
						
						time = stateInfo.length;
						// A state with no length aborts the whole pass; InitState stays set and
						// retries on the next Update or LateUpdate.
						if (time <= 0f) return;
						if (m_lifeTime < time) m_lifeTime = time;
						
						for (int j = 0; j < clipInfos.Length; j++)
						{
							if (clipInfos[j].clip.wrapMode == WrapMode.Loop)
							{
								m_lifeTime = LifeTimeMax;
							}
						}
					}
				}
			}
			
			if (m_animations != null)
			{
				for (int i = 0; i < m_animations.Length; i++)
				{
					time = m_animations[i].clip.length;
					if (m_lifeTime < time) m_lifeTime = time;
					if (m_animations[i].wrapMode == WrapMode.Loop)
					{
						m_lifeTime = LifeTimeMax;
					}
				}
			}
			
			if (m_particleSystems != null)
			{
				for (int i = 0; i < m_particleSystems.Length; i++)
				{
					// Emission duration plus start delay plus particle lifetime, e.g. 2 + 0.5 + 1
					// = 3.5.
					time = m_particleSystems[i].startLifetime + m_particleSystems[i].startDelay + m_particleSystems[i].duration;
					if (m_lifeTime < time) m_lifeTime = time;
					if (m_particleSystems[i].loop)
					{
						m_lifeTime = LifeTimeMax;
					}
				}
			}

			// If Play has not been called, m_time follows the new lifetime so IsPlaying stays
			// false; a running playback keeps its time.
			if (UpdateState == null) m_time = m_lifeTime;
			if (InitializedCallback != null)
			{
				InitializedCallback();
			}
			InitializedCallback = null;
			InitState = null;
		};
		
		Stop();
	}

	// Update is called once per frame
	protected virtual void Update()
	{
		if (InitState != null)
		{
			InitState();
		}
		
		if (UpdateState != null)
		{
			UpdateState();
		}
	}
	
	protected virtual void LateUpdate()
	{
		// Gives an unfinished InitState a second try later in the same frame.
		if (InitState != null)
		{
			InitState();
		}
	}
	
	protected virtual void OnDestroy()
	{
		m_particleSystems = null;
		m_animations = null;
		m_animators = null;
		m_renderers = null;
		m_callback.Clear();
	}

	/// <summary>
	/// 再生します.
	/// </summary>
	/// <param name="delay">再生開始までの遅延時間.</param>
	public void Play(float delay = 0f)
	{
		m_time = 0f;
		m_isPaused = false;
		// Rewinds the callback list so each registered callback fires again in this playback.
		m_callback.Reset();
		
		UpdateState = delegate ()
		{
			if (IsPaused) return;
			// The delay counts down in scaled time and not while paused; delay 1 at Speed 2 ends
			// after 0.5 seconds.
			delay -= Time.deltaTime * Speed;
			
			if (delay <= 0f)
			{
				// アニメーターを再生.
				if (m_animators != null)
				{
					for (int i = 0; i < m_animators.Length; i++)
					{
						if (m_animators[i] != null)
						{
							AnimatorStateInfo stateInfo = m_animators[i].GetCurrentAnimatorStateInfo(0);
							
							// Restarts each animator's current state from normalized time 0.
							m_animators[i].Play(stateInfo.fullPathHash, 0, 0f);
							m_animators[i].enabled = true;
						}
					}
				}
				// アニメーションを再生.
				if (m_animations != null)
				{
					for (int i = 0; i < m_animations.Length; i++)
					{
						if (m_animations[i] != null)
						{
							m_animations[i].Stop();
							m_animations[i].Play();
						}
					}
				}
				// パーティクルを再生.
				if (m_particleSystems != null)
				{
					for (int i = 0; i < m_particleSystems.Length; i++)
					{
						if (m_particleSystems[i] != null)
						{
							// Stop and Clear first, so particles left over from an earlier run do
							// not carry into this one.
							m_particleSystems[i].Stop();
							m_particleSystems[i].Clear();
							m_particleSystems[i].Play();
						}
					}
				}
				
				SetRendererEnable(true);
				
				// パーティクルが再生中かどうかを常に監視し、終了を知らせてくれるUpdate関数に変える.
				UpdateState = delegate ()
				{
					if (IsPlaying && !IsPaused)
					{
						m_time += Time.deltaTime * Speed;
						
						// コールバック実行.
						m_callback.Execute(m_time);
						
						// 終了チェック.
						if (m_time >= m_lifeTime)
						{
							// Finish also runs any callbacks still pending and hides the
							// renderers.
							Finish();
						}
					}
				};
			}
		};
	}
	
	/// <summary>
	/// 停止します.
	/// </summary>
	public void Stop()
	{
		// Finish comes first, so pending callbacks fire and renderers are hidden even when Stop
		// interrupts playback.
		Finish();
		
		if (m_animators != null)
		{
			for (int i = 0; i < m_animators.Length; i++)
			{
				if (m_animators[i] != null)
				{
					AnimatorStateInfo stateInfo = m_animators[i].GetCurrentAnimatorStateInfo(0);
					
					// The state length is passed as the normalized time to play from.
					m_animators[i].Play(stateInfo.fullPathHash, 0, stateInfo.length);
					m_animators[i].enabled = true;
				}
			}
		}
		if (m_animations != null)
		{
			for (int i = 0; i < m_animations.Length; i++)
			{
				if (m_animations[i] != null)
				{
					m_animations[i].Stop();
				}
			}
		}
		if (m_particleSystems != null)
		{
			for (int i = 0; i < m_particleSystems.Length; i++)
			{
				if (m_particleSystems[i] != null)
				{
					m_particleSystems[i].Stop();
				}
			}
		}
	}

	
	/// <summary>
	/// 一時停止を解除します.
	/// </summary>
	public void Resume()
	{
		// Acts only when paused during playback; clearing m_isPaused also lets UpdateState advance
		// m_time again.
		if (IsPlaying && IsPaused)
		{
			if (m_animators != null)
			{
				for (int i = 0; i < m_animators.Length; i++)
				{
					if (m_animators[i] != null)
					{
						m_animators[i].enabled = true;
					}
				}
			}
			if (m_animations != null)
			{
				for (int i = 0; i < m_animations.Length; i++)
				{
					if (m_animations[i] != null)
					{
						foreach (AnimationState state in m_animations[i])
						{
							if (state != null)
							{
								state.enabled = true;
							}
						}
					}
				}
			}
			if (m_particleSystems != null)
			{
				for (int i = 0; i < m_particleSystems.Length; i++)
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
	/// 一時停止します.
	/// </summary>
	public void Pause()
	{
		// Acts only while playing; besides freezing the components, m_isPaused halts m_time and
		// the delay countdown.
		if (IsPlaying && !IsPaused)
		{
			if (m_animators != null)
			{
				for (int i = 0; i < m_animators.Length; i++)
				{
					if (m_animators[i] != null)
					{
						m_animators[i].enabled = false;
					}
				}
			}
			if (m_animations != null)
			{
				for (int i = 0; i < m_animations.Length; i++)
				{
					if (m_animations[i] != null)
					{
						foreach (AnimationState state in m_animations[i])
						{
							if (state != null)
							{
								state.enabled = false;
							}
						}
					}
				}
			}
			if (m_particleSystems != null)
			{
				for (int i = 0; i < m_particleSystems.Length; i++)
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
	/// 位置を設定します.
	/// パーティクル生成後はScalePercentの設定→位置の設定の順で設定すること.
	/// </summary>
	/// <param name="position"></param>
	public void SetPosition(Vector3 position)
	{
		transform.localPosition = position;
		// Kept so SetScalePercent can put this object back here after scaling.
		m_position = position;
	}
	
	/// <summary>
	/// 回転を設定します.
	/// パーティクル生成後は位置の設定→回転の設定の順で設定すること.
	/// </summary>
	/// <param name="rotation"></param>
	public void SetRotation(Quaternion rotation)
	{
		transform.localRotation = rotation;
	}
	
	/// <summary>
	/// パーティクルの拡大率を設定します.
	/// パーティクル生成後は位置の設定→拡大率の設定の順で設定すること.
	/// </summary>
	/// <param name="scalePercent"></param>
	public void SetScalePercent(int scalePercent)
	{
		if (m_particleSystems == null && m_animations == null
			&& m_animators == null)
		{
			return;
		}
		// Values below 1 become 1, which keeps m_scalePercent a nonzero divisor.
		if (scalePercent < 1) scalePercent = 1;
		
		// The factor is relative to the current scale: 100 to 150 gives 1.5, then 150 to 75 gives
		// 0.5, so each result matches the requested percent of the original.
		float scale = (float)scalePercent / (float)m_scalePercent;
		// Each object is moved and scaled once, however many of these components it holds.
		HashSet<Transform> scaled = new HashSet<Transform>();
		
		// アニメーターのスケール設定.
		if (m_animators != null)
		{
			for (int i = 0; i < m_animators.Length; i++)
			{
				if (m_animators[i] != null)
				{
					GameObject target = m_animators[i].gameObject;
					if (target == null || !IsScaleTarget(target.transform, scaled)) continue;
					target.transform.localPosition *= scale;
					target.transform.localScale *= scale;
				}
			}
		}
		
		// アニメーションのスケール設定.
		if (m_animations != null)
		{
			for (int i = 0; i < m_animations.Length; i++)
			{
				GameObject target = m_animations[i].gameObject;
				
				if (target == null || !IsScaleTarget(target.transform, scaled)) continue;
				target.transform.localPosition *= scale;
				target.transform.localScale *= scale;
			}
		}
		
		// パーティクルのスケール設定.
		if (m_particleSystems != null)
		{
			for (int i = 0; i < m_particleSystems.Length; i++)
			{
				if (m_particleSystems[i] == null) continue;
				
				// 位置、速度、サイズ.
				ParticleSystem.Particle[] particles = new ParticleSystem.Particle[m_particleSystems[i].particleCount];
				// Live particles are rescaled in place, so the change shows at once and not only
				// on particles emitted later.
				m_particleSystems[i].GetParticles(particles);
				for (int j = 0; j < particles.Length; j++)
				{
					particles[j].position *= scale;
					particles[j].velocity *= scale;
					particles[j].startSize *= scale;
				}
				m_particleSystems[i].SetParticles(particles, m_particleSystems[i].particleCount);
				
				// 初期生成に関わるもの。変わり難いので回数が掛かってしまうが、直接調整する.
				m_particleSystems[i].startSpeed *= scale;
				m_particleSystems[i].startSize *= scale;
				
				if (IsScaleTarget(m_particleSystems[i].transform, scaled))
				{
					m_particleSystems[i].transform.localScale *= scale;
					m_particleSystems[i].transform.localPosition *= scale;
				}
			}
		}
		
		// This object may itself hold a component and have been moved above, so its position is
		// restored to the one from SetPosition.
		transform.localPosition = m_position;
		
		m_scalePercent = scalePercent;
	}
	
	/// <summary>
	/// Whether SetScalePercent moves and scales this object: not when it did so already, nor when
	/// the object lies under another object holding one of these components, as it then moves and
	/// grows with that one.
	/// </summary>
	private bool IsScaleTarget(Transform target, HashSet<Transform> scaled)
	{
		// Checks every ancestor up to the scene root, not only those inside this effect.
		for (Transform parent = target.parent; parent != null; parent = parent.parent)
		{
			if (Array.Exists(m_animators, component => component != null && component.transform == parent)
				|| Array.Exists(m_animations, component => component != null && component.transform == parent)
				|| Array.Exists(m_particleSystems, component => component != null && component.transform == parent))
			{
				return false;
			}
		}
		// HashSet.Add returns false for a transform already handled in this call.
		return scaled.Add(target);
	}
	
	/// <summary>
	/// パーティクルの速度、基準速度を任意の値に変更.
	/// </summary>
	/// <param name="speed"></param>
	public void SetBaseSpeed(float speed)
	{
		m_baseSpeed = speed;
		
		// For example, base 2 and relative 0.5 give Speed 1.
		UpdateSpeed();
	}
	
	/// <summary>
	/// パーティクルの速度、相対速度を基準速度の何倍の速度にするかを指定.
	/// </summary>
	/// <param name="speed"></param>
	public void SetRelativeSpeed(float speed)
	{
		m_relativeSpeed = speed;
		
		UpdateSpeed();
	}
	
	/// <summary>
	/// 速度更新モードを任意タイミングにした時に.
	/// SetBaseSpeed SetRelativeSpeed のどちらかを呼んで速度を更新する.
	/// </summary>
	/// <param name="isUpdate">速度更新モードを任意タイミングにするとき、true.</param>
	public void SetSpeedUpdate(bool isUpdate)
	{
		// Does not push the current speed; the next SetBaseSpeed or SetRelativeSpeed call does.
		m_isSpeedUpdate = isUpdate;
	}
	
	/// <summary>
	/// 任意の時間でのコールバック.
	/// </summary>
	/// <param name="time"></param>
	/// <param name="action"></param>
	public void AddCallback(float time, Action action)
	{
		if (action == null)
		{
			return;
		}
		
		// The time is compared with m_time, the scaled playback time.
		m_callback.Add(time, action);
	}

	/// <summary>
	/// コールバックを削除.
	/// </summary>
	public void ClearCallback()
	{
		m_callback.Clear();
	}
	
	/// <summary>
	/// 再生終了.
	/// </summary>
	private void Finish()
	{
		// Equal times make IsPlaying false.
		m_time = m_lifeTime;
		
		SetRendererEnable(false);
		
		// コールバックを終了まで実行.
		m_callback.Execute(LifeTimeMax);
		
		// Stops the clock; passing LifeTimeMax above has already run every callback not yet fired.
		UpdateState = null;
	}
	
	/// <summary>
	/// 描画コンポーネントの有効無効を設定.
	/// </summary>
	/// <param name="flg"></param>
	private void SetRendererEnable(bool flg)
	{
		if (m_renderers != null)
		{
			foreach (Renderer renderer in m_renderers)
			{
				renderer.enabled = flg;
			}
		}
	}
	
	/// <summary>
	/// 速度を反映する.
	/// </summary>
	private void UpdateSpeed()
	{
		if (!m_isSpeedUpdate) return;
		
		if (m_animators != null)
		{
			for (int i = 0; i < m_animators.Length; i++)
			{
				if (m_animators[i] != null)
				{
					m_animators[i].speed = Speed;
				}
			}
		}
		if (m_animations != null)
		{
			for (int i = 0; i < m_animations.Length; i++)
			{
				if (m_animations[i] != null)
				{
					foreach (AnimationState state in m_animations[i])
					{
						if (state != null)
						{
							state.speed = Speed;
						}
					}
				}
			}
		}
		if (m_particleSystems != null)
		{
			for (int i = 0; i < m_particleSystems.Length; i++)
			{
				if (m_particleSystems[i] != null)
				{
					m_particleSystems[i].playbackSpeed = Speed;
				}
			}
		}
	}
	
	//------------------------------------------------------------------------------------------
	/// <summary>
	/// ある時間1回だけ呼ばれる関数を管理.
	/// </summary>
	private class Callback
	{
		/// <summary>
		/// Index of the next callback to run; the entries before it have fired since the last
		/// Reset.
		/// </summary>
		private int m_listIndex;
		private bool m_isSorted;
		private List<KeyValuePair<float, Action>> m_list = new List<KeyValuePair<float, Action>>();
		
		/// <summary>
		/// 関数実行.
		/// </summary>
		/// <param name="time">現在時刻．予約登録された時刻以上ならその関数を実行する.</param>
		public void Execute(float time)
		{
			// Sorting waits until the first Execute after an Add, which is why callbacks can be
			// added in any order.
			if (!m_isSorted)
			{
				m_list.Sort(Compare);
				m_isSorted = true;
			}
			
			while (m_listIndex < m_list.Count)
			{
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
		/// 実行地点をリセット.
		/// </summary>
		public void Reset()
		{
			m_listIndex = 0;
		}
		
		/// <summary>
		/// 時刻を登録.登録順は問わない.
		/// </summary>
		/// <param name="time">時刻</param>
		/// <param name="action">実行する関数</param>
		public void Add(float time, Action action)
		{
			m_list.Add(new KeyValuePair<float, Action>(time, action));
			m_isSorted = false;
		}
		
		/// <summary>
		/// 関数の登録を削除.
		/// </summary>
		public void Clear()
		{
			m_list.Clear();
			// An empty list counts as sorted; m_listIndex is left as it is.
			m_isSorted = true;
		}
		
		/// <summary>
		/// Orders by time, ascending; List.Sort is not stable, so callbacks sharing a time may run
		/// in either order.
		/// </summary>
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
			else
			{
				return 0;
			}
		}
	}
}
