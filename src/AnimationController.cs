/*
 * Drives one clip at a time on the object's Animation while keeping its own elapsed-time clock,
 * m_time, which is float.MaxValue when stopped. Play and PlayLoop configure the clip's state and
 * restart the clock from 0. Each frame, Update applies any section loop, advances the clock, fires
 * the time-keyed callbacks held in Callback, and calls Finish once a non-looping clip reaches its
 * length. Only names added through AddClip can be played, because both play methods check
 * m_clipNameList first.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Animationを制御するクラスです。
/// </summary>
/// 
[RequireComponent(typeof(Animation))]
public class AnimationController : MonoBehaviour
{
	/// <summary>
	/// Each time the clip's own state time reaches the end frame, it jumps back to the start frame.
	/// Both frames are converted to seconds by FrameToTime at 30.
	/// </summary>
	[System.Serializable]
	public class SectionLoop
	{
		private float m_loopStart;
		private float m_loopEnd;
		private Animation loopAnim;
		private String  clipName;

		public	SectionLoop(Animation anim, String clip, int startFrame, int endFrame) {
			loopAnim 	= anim;
			clipName	= clip;
			m_loopStart = Utility.FrameToTime(startFrame, 30f);
			m_loopEnd	= Utility.FrameToTime(endFrame, 30f);
		}
		
		public	void		Update() {
			if(loopAnim[clipName].time >= m_loopEnd) {
				loopAnim[clipName].time = m_loopStart;
			}
		}
	}
	/// <summary>
	/// Names registered by AddClip, duplicates included; Play and PlayLoop ignore any name not
	/// listed here.
	/// </summary>
	[SerializeField]
	private List<string> m_clipNameList = new List<string>();

	private Animation m_animation;

	private string m_currentClipName = string.Empty;

	private bool m_isPause;

	private float m_speed = 1.0f;
	
	private bool m_isReverse;

	/// <summary>
	/// Callbacks persist across plays: Play and PlayLoop only rewind them, and only ClearCallback
	/// removes them.
	/// </summary>
	private Callback m_callback = new Callback();

	private SectionLoop m_sectionLoop;

	/// <summary>
	/// float.MaxValue marks the stopped state and makes IsPlaying false, whether or not the clip
	/// loops.
	/// </summary>
	private float m_time = float.MaxValue;

	/// <summary>
    /// アニメーションが再生中か取得する
    /// </summary>
	public bool IsPlaying
    {
        // A looping clip still counts as playing after its length has passed, as long as it is not
        // paused or stopped.
        get { return NowTime < MaxTime || (NowTime != float.MaxValue && !IsPaused && IsLoop); }
    }
	/// <summary>
    /// アニメーションがポーズ中か取得する
    /// </summary>
	public bool IsPaused
	{
		get { return m_isPause; }
	}
	/// <summary>
    /// アニメーションがループ再生か取得する
    /// </summary>
	public bool IsLoop
	{
		get { return CurrentState != null ? CurrentState.wrapMode == WrapMode.Loop : false; }
	}
	/// <summary>
    /// Animationを取得する
    /// </summary>
	public Animation Animation
	{
		get
		{
			if (m_animation == null) { m_animation = GetComponent<Animation>(); }
			return m_animation;
		}
	}
	/// <summary>
    /// 現在のアニメーションのAnimationClipを取得する
    /// </summary>
	public AnimationClip CurrentClip
	{
		get { return CurrentState != null ? CurrentState.clip : null; }
	}
	/// <summary>
    /// 現在のアニメーションのAnimationStateを取得する
    /// </summary>
	public AnimationState CurrentState
	{
		get { return Animation != null ? Animation[m_currentClipName] : null; }
	}
	/// <summary>
    /// 現在の再生時間を取得/設定する
    /// </summary>
	public float NowTime
	{
		get { return m_time; }
		set 
		{
			// m_time keeps the raw value while the state's time is clamped to 0..length, so a
			// value at or past the length makes IsPlaying false for a non-looping clip.
			m_time = value;
			// 時間設定可能な場合のみ
			if(CurrentState != null) {
				CurrentState.time = Mathf.Clamp(value, 0.0f, MaxTime);
			}
		}
	}
	/// <summary>
    /// アニメーションの再生時間を取得する
    /// </summary>
	public float MaxTime
	{
		get { return CurrentState != null ? CurrentState.length : 0.0f; }
	}
	
	void Start()
	{
		Animation.cullingType = AnimationCullingType.AlwaysAnimate;
	}
	
	void Update()
	{
		// アニメーションが再生中でポーズ中でなければ更新を行う
		if(IsPlaying && !IsPaused) {
			// Section Loop対応
			if(m_sectionLoop != null) m_sectionLoop.Update();
			// 時間を更新
			m_time += Time.deltaTime * m_speed;
			// コールバックを実行
			m_callback.Execute(m_time);
			// ループでなく、再生時間を超えたら終了とする
			if(!IsLoop && m_time >= MaxTime - Mathf.Epsilon) Finish();
		}
	}
	/// <summary>
    /// 指定したクリップが追加されているか取得する
    /// </summary>
	public bool IsExistClip(string clipName)
	{
		return m_clipNameList.Contains(clipName);
	}
	/// <summary>
    /// アニメーションを追加する
    /// </summary>
	public void AddClip(AnimationClip clip)
	{
		// Null clips are ignored; a clip is registered under its own name both in the list and on
		// the Animation.
		if(clip == null) return;
		m_clipNameList.Add(clip.name);
		Animation.AddClip(clip, clip.name);
	}
	/// <summary>
    /// 指定したアニメーションを削除する
    /// </summary>
	public void RemoveClip(AnimationClip clip)
	{
		if(clip == null) return;
		m_clipNameList.Remove(clip.name);
		Animation.RemoveClip(clip);
	}
	public void RemoveClip(string clipName)
	{
		m_clipNameList.Remove(clipName);
		Animation.RemoveClip(clipName);
	}
	/// <summary>
    /// アニメーションをすべて削除する
    /// </summary>
	public void ClearClip()
	{
		// Iterates over a copy because RemoveClip removes entries from this same list.
		foreach (var clipName in m_clipNameList.ToArray())
		{
			RemoveClip(clipName);
		}
		m_clipNameList.Clear();
	}
	/// <summary>
    /// アニメーションの再生速度を設定する
    /// </summary>
	public void SetSpeed(float speed)
	{
		// Negative speeds become 0, and direction comes only from m_isReverse, so SetSpeed(2)
		// during reverse playback gives a state speed of -2.
		m_speed = Mathf.Clamp(speed, 0.0f, float.MaxValue);
		if(CurrentState != null) CurrentState.speed = m_speed * (m_isReverse ? -1.0f : 1.0f);;
	}
	/// <summary>
	/// Loop frames count from the clip's start. The clip plays forward in Loop mode, so IsLoop
	/// stays true and Update never calls Finish; only Stop or another play call ends it.
	/// </summary>
	public void PlayLoop(string clipName, int loopStart, int loopEnd, float crossFadeTime)
	{
		if(!IsExistClip(clipName)) return;
		m_callback.Reset();
		m_time = 0.0f;
		Animation.Stop();
		Animation[clipName].time = 0.0f;
		Animation[clipName].speed = m_speed;
		Animation[clipName].wrapMode = WrapMode.Loop;
		Animation.CrossFade(clipName, crossFadeTime);
		m_currentClipName = clipName;

		m_sectionLoop = new SectionLoop(Animation, clipName, loopStart, loopEnd);
	}
	/// <summary>
	/// Dropping the section loop lets the clip wrap over its full length, since its Loop mode stays
	/// set.
	/// </summary>
	public void ResetPlayLoop()
	{
		if(m_sectionLoop == null) return;
		m_sectionLoop = null;
	}
	/// <summary>
    /// アニメーションを再再生する
    /// </summary>
	public void Play(string clipName, bool isLoop = false, bool isRevers = false, float crossFadeTime = 0.0f)
	{

		if(!IsExistClip(clipName)) return;
		
		// アニメーションの再生用フレームのコールバックを行うための変数を初期化
		// アニメーションの情報を初期化する再生中のアニメーションを止める。
		m_sectionLoop = null;
		m_callback.Reset();
		m_time = 0.0f;

		// クロスフェード時間が0より大きかったならcrossFadeTimeを使用する
		crossFadeTime = Mathf.Clamp(crossFadeTime, 0.0f, float.MaxValue);
		// With a crossfade, the old state goes to layer 0 and the new one to layer 1, so the new
		// clip blends in above it. Without one, everything stops and the clip starts at once.
		if(crossFadeTime > 0.0f)
		{
			// Lyaerをずらしてクロスフェードさせる
			if(CurrentState != null) CurrentState.layer = 0;
			Animation[clipName].layer     = 1;
			// リバースの有無からアニメーションの設定を行う
			m_isReverse = isRevers;
			// Reverse playback starts at the clip's end with a negative speed.
			if(m_isReverse) {
				Animation[clipName].time  = Animation[clipName].length;
				Animation[clipName].speed = m_speed * -1.0f;
			} else {
				Animation[clipName].time  = 0.0f;
				Animation[clipName].speed = m_speed;
			}
			// ループしない場合は、再生後の時間を工程おこなす waip 
			Animation[clipName].wrapMode = (isLoop ? WrapMode.Loop : WrapMode.Once );
			// クロスフェード化切り替えを行う
			Animation.CrossFade(clipName, crossFadeTime);
		}
		else
		{
			Animation.Stop();
			// リバースの有無からアニメーションの設定を行う
			m_isReverse = isRevers;
			if(m_isReverse) {
				Animation[clipName].time  = Animation[clipName].length;
				Animation[clipName].speed = m_speed * -1.0f;
			} else {
				Animation[clipName].time  = 0.0f;
				Animation[clipName].speed = m_speed;
			}
			// ループしない場合は、再生後の時間を工程おこなす waip 
			Animation[clipName].wrapMode = (isLoop ? WrapMode.Loop : WrapMode.Once );
			Animation.Play(clipName);
		}
		m_currentClipName = clipName;
	}
	/// <summary>
    /// アニメーションを止める
    /// </summary>
	public void Stop()
	{
		Animation.Stop();
		Finish();
	}
	/// <summary>
    /// アニメーションを一時停止する
    /// </summary>
	public void Pause()
	{
		// Disabling the state holds the clip where it is, while m_isPause stops Update from
		// advancing the clock and firing callbacks; Resume undoes both.
		if(!IsPaused) {
			if(CurrentState != null) CurrentState.enabled = false;
			m_isPause = true;
		}
	}
	/// <summary>
    /// アニメーションを再開する
    /// </summary>
	public void Resume()
	{
		if(IsPaused) {
			if(CurrentState != null) CurrentState.enabled = true;
			m_isPause = false;
		}
	}
	/// <summary>
    /// コールバックを追加する
    /// </summary>
	public void AddCallback(float time, Action action)
	{
		// Times are seconds of m_time since the last play call. A callback timed past the clip's
		// length still fires, from Finish.
		if(action == null) return;
		m_callback.Add(time, action);
	}
	/// <summary>
    /// すべてのコールバックを削除する
    /// </summary>
	public void ClearCallback()
	{
		m_callback.Clear();
	}
	/// <summary>
    /// assetbundle化したAnimationからnameを基にlengthを取得する
    /// </summary>
	public float MaxTimeFromClipName(string clipName)
	{
		if(Animation != null)
		{
			return Animation[clipName].length;
		}
		return 0.0f;
	}
	
	#region private
	/// <summary>
    /// コールバッククラスです。
    /// </summary>
	private class Callback
	{
		/// <summary>
		/// The list is sorted by time lazily, on the first Execute after an Add. m_listIndex marks
		/// the first callback not yet fired in the current play.
		/// </summary>
		private List<KeyValuePair<float, Action>> m_list = new List<KeyValuePair<float, Action>>();

		private int m_listIndex;

		private bool m_isSorted;

		public void Execute(float time)
		{
			if(!m_isSorted)
			{
				m_list.Sort(Compare);
				m_isSorted = true;
			}
			// Fires, in time order, every callback whose time has been reached, each at most once
			// until Reset. With callbacks at 0.5 and 1.0, Execute(0.6) fires the first and leaves
			// the index at 1, and Execute(1.2) then fires the second.
			while(m_listIndex < m_list.Count)
			{
				if(time >= m_list[m_listIndex].Key)
				{
					m_list[m_listIndex].Value();
					++m_listIndex;
				}
				else
				{
					break;
				}
			}
		}

		public void Reset()
		{
			m_listIndex = 0;
		}

		public void Add(float time, Action action)
		{
			m_list.Add(new KeyValuePair<float, Action>(time, action));
			m_isSorted = false;
		}

		public void Clear()
		{
			m_list.Clear();
			// An empty list counts as sorted.
			m_isSorted = true;
		}
		
		private static int Compare(KeyValuePair<float, Action> lhs, KeyValuePair<float, Action> rhs)
		{
			if(lhs.Key < rhs.Key) return -1;
			if(lhs.Key > rhs.Key) return 1;
			return 0;
		}
	}

	/// <summary>
    /// 終了処理を行う
    /// </summary>
	private void Finish()
	{
		// Executing at float.MaxValue fires every callback not yet fired, including those timed
		// beyond the clip's length.
		m_time = float.MaxValue;
		// 最後のコールバックを行う
		m_callback.Execute(float.MaxValue);
	}
		
	#endregion
}
