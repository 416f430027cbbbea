using UnityEngine;
using System.Collections.Generic;
using System;


/// <summary>
/// Hermiteの制御基盤クラス
/// Hermite補完で制御するで使える機能
/// Play 再生
/// Pause 一時停止
/// Resume 一時停止中のポーズを解除する
/// Stop 強制再生終了
/// NowTime 再生時間
/// EndTime 終了時間
/// </summary>
public class HermiteAnimationController : MonoBehaviour 
{
	//遅延時間
	private float m_delayTime = 0.0f;
	//終了時間
	private float m_endTime = 0.0f;
	//開始位置
	private Vector3 m_startPos;
	//開始方向
	private Vector3 m_startVec;
	//終点位置
	private Vector3 m_endPos;
	//終了方向
	private Vector3 m_endVec;

	//ポーズ中かのフラグ
	private bool m_isPause = false;
	//現在の時間
	private float m_time = float.MaxValue;

	//コールバックを制御するクラス
	private Callback m_callback = new Callback();

	/// <summary>
	/// 再生中かの判定
	/// </summary>
	public bool IsPlaying { get { return ( NowTime < EndTime && !IsPaused ); } }
	/// <summary>
	/// ポーズ中かの判定
	/// </summary>
	public bool IsPaused { get{ return m_isPause; } }
	/// <summary>
	/// 現在の経過時間
	/// </summary>
	public float NowTime { get{ return m_time; } set{ m_time = value; } }
	/// <summary>
	/// 遅延時間
	/// </summary>
	public float DelayTime { get{ return m_delayTime; } set { m_delayTime = value; } }
	/// <summary>
	/// 終了までの時間
	/// </summary>
	public float EndTime{ get{ return m_endTime; } }

	/// <summary>
	/// Hermiteを使った常時更新する場所
	/// </summary>
	private Action UpdateState { get; set; }

	
	/// <summary>
	/// HermiteAnimationControllerの更新
	/// </summary>
	private void Update() 
	{
		// m_time starts at float.MaxValue and Finish sets it back there, so NowTime stays past
		// EndTime until SetParam resets it to 0.
		if( IsPlaying && !IsPaused )
		{
			// The delay counts down before time advances. The frame on which the delay runs out
			// still returns, so motion begins on the following frame.
			if( m_delayTime > 0.0f )
			{
				m_delayTime -= Time.deltaTime;
				return;
			}

			// Elapsed time is measured from the end of the delay.
			m_time +=	Time.deltaTime;

			if( UpdateState != null ) { UpdateState();}

			// Callbacks run after the position update, so they see this frame's position.
			m_callback.Execute( m_time );

			// Epsilon absorbs float drift. Finish then runs any callbacks that are still pending.
			if( m_time >= EndTime - Mathf.Epsilon )
			{
				Finish();
			}
		}
	}

	/// <summary>
	/// 曲線を使って再生する
	/// </summary>
	/// <param name="startPos">開始位置</param>
	/// <param name="startVec">開始方向</param>
	/// <param name="endPos">終点位置</param>
	/// <param name="endVec">終了方向</param>
	/// <param name="endTime">終了時間</param>
	/// <param name="delayTime">遅延再生する場合</param>
	public void Play( Vector3 startPos, Vector3 startVec, Vector3 endPos, Vector3 endVec, float endTime, float delayTime = 0f )
	{
		SetParam( startPos, startVec, endPos, endVec, endTime, delayTime );

		// Hermite takes start position, start direction, end direction, end position. The last
		// argument is progress: with endTime 2 and m_time 0.5 it is 0.25. endTime must be above
		// zero for it to be finite.
		UpdateState = ()=>{transform.localPosition = Utility.Hermite( m_startPos, m_startVec, m_endVec, m_endPos, m_time / m_endTime ); };
	}

	/// <summary>
	/// 放物線を使って再生する
	/// </summary>
	/// <param name="startPos">開始位置</param>
	/// <param name="startVec">開始方向</param>
	/// <param name="endPos">終点位置</param>
	/// <param name="endVec">終了方向</param>
	/// <param name="endTime">終了時間</param>
	/// <param name="delayTime">遅延再生する場合</param>
	public void PlayQuadraticCurve( Vector3 startPos, Vector3 startVec, Vector3 endPos, Vector3 endVec, float endTime, float delayTime = 0f, float curveParam = 3f )
	{
		SetParam( startPos, startVec, endPos, endVec, endTime, delayTime );

		// Progress is reshaped by QuadraticCurve with curveParam before it is passed to Hermite.
		UpdateState = ()=>{ float t = Utility.QuadraticCurve( 0f, 1f, m_time / m_endTime, curveParam ); transform.localPosition = Utility.Hermite( m_startPos, m_startVec, m_endVec, m_endPos, t ); };
	}

	/// <summary>
	/// 逆の放物線を使って再生する
	/// </summary>
	/// <param name="startPos">開始位置</param>
	/// <param name="startVec">開始方向</param>
	/// <param name="endPos">終点位置</param>
	/// <param name="endVec">終了方向</param>
	/// <param name="endTime">終了時間</param>
	/// <param name="delayTime">遅延再生する場合</param>
	public void PlayQuadraticCurveInv( Vector3 startPos, Vector3 startVec, Vector3 endPos, Vector3 endVec, float endTime, float delayTime = 0f, float curveParam = 3f )
	{
		SetParam( startPos, startVec, endPos, endVec, endTime, delayTime );

		// The same as PlayQuadraticCurve, but with the inverse curve reshaping progress.
		UpdateState = ()=>{ float t = Utility.QuadraticCurveInv( 0f, 1f, m_time / m_endTime, curveParam ); transform.localPosition = Utility.Hermite( m_startPos, m_startVec, m_endVec, m_endPos, t ); };
	}

	/// <summary>
	/// 再生を強制終了
	/// </summary>
	public void Stop()
	{
		Finish();
	}

	/// <summary>
	/// 再生を一時停止
	/// </summary>
	public void Pause()
	{
		if( !IsPaused )
		{
			m_isPause = true;
		}
	}

	/// <summary>
	/// ポーズを解除して再生
	/// </summary>
	public void Resume()
	{
		if( IsPaused )
		{
			m_isPause = false;
		}
	}

	/// <summary>
	/// コールバック追加
	/// </summary>
	/// <param name="time">指定した関数を実行する時間</param>
	/// <param name="action">実行する関数 nullの時無視</param>
	public void AddCallback( float time, Action action )
	{
		// A null action is dropped, so Execute never calls null.
		if( action == null ) 
		{
			return;
		}

		m_callback.Add( time, action );
	}

	/// <summary>
	/// コールバック削除
	/// </summary>
	public void ClearCallback()
	{
		m_callback.Clear();
	}

	/// <summary>
	/// パラメータ代入
	/// </summary>
	/// <param name="startPos">開始位置</param>
	/// <param name="startVec">開始方向</param>
	/// <param name="endPos">終点位置</param>
	/// <param name="endVec">終了方向</param>
	/// <param name="endTime">終了時間</param>
	/// <param name="delayTime">遅延再生する場合</param>
	private void SetParam( Vector3 startPos, Vector3 startVec, Vector3 endPos, Vector3 endVec, float endTime, float delayTime )
	{
		// Only the run index is rewound. Callbacks added before keep firing on every Play until
		// ClearCallback.
		m_callback.Reset();

		m_time			=	0f;
		m_startPos		=	startPos;
		m_startVec		=	startVec;
		m_endPos		=	endPos;
		m_endVec		=	endVec;
		m_endTime		=	endTime;
		m_delayTime		=	delayTime;
		
		// The object snaps to the start position at once, even while a delay is pending.
		transform.localPosition =	Utility.Hermite( startPos, startVec, endVec, endPos, 0f );
	}
	
	/// <summary>
	/// 再生終了時に行う処理（コールバックは再生完了時の分）
	/// </summary>
	private void Finish()
	{
		// Clearing UpdateState stops the motion. Passing MaxValue fires every callback not yet
		// run.
		UpdateState = null;
		m_time =	float.MaxValue;
		m_callback.Execute( float.MaxValue );
	}	

	/// <summary>
	/// 入れ子クラス
	/// </summary>
	private class Callback
	{
		//コールバックリスト
		private List<KeyValuePair<float, Action>> m_list = new List<KeyValuePair<float, Action>>();
		//コールバックの実行が終わっているかのインデックス
		private int m_listIndex = 0;
		//リスト側が事後処理済みか（ソート前かソート後か）
		private bool m_isSorted = false;

		/// <summary>
		/// コールバックの実行
		/// </summary>
		/// <param name="time">再生経過時間</param>
		 public void Execute( float time )
		{
			// Sorting is done lazily, on the first Execute after an Add.
			if( !m_isSorted )
			{
				m_list.Sort( Compare );
				m_isSorted = true;
			}

			while( m_listIndex < m_list.Count )
			{
				// Callbacks fire in time order. A long frame can fire several at once.
				if( time >= m_list[m_listIndex].Key )
				{
					m_list[m_listIndex].Value();
					m_listIndex++;
				}
				else{ break; }
			}
		}

		/// <summary>
		/// コールバックの再生をリセット
		/// </summary>
		public void Reset()
		{
			m_listIndex = 0;
		}

		/// <summary>
		/// 追加
		/// </summary>
		/// <param name="time"></param>
		/// <param name="action"></param>
		public void Add( float time, Action action )
		{
			m_list.Add( new KeyValuePair<float, Action>( time, action ) );
			// A new entry may be out of order, so the next Execute sorts again.
			m_isSorted = false;
		}

		/// <summary>
		/// リストのクリア
		/// </summary>
		public void Clear()
		{
			m_list.Clear();
			// An empty list counts as sorted.
			m_isSorted = true;
		}

		/// <summary>
		/// ソート用比較関数
		/// </summary>
		/// <returns>-1:小さい 0:同じ 1:大きい</returns>
		/// <param name="lhs">左辺</param>
		/// <param name="rhs">右辺</param>
		private static int Compare( KeyValuePair<float, Action> lhs, KeyValuePair<float, Action> rhs )
		{
			// Equal times compare as 0. List.Sort is not stable, so callbacks sharing a time have
			// no set order.
			if( lhs.Key < rhs.Key ) { return -1; }
			else if( lhs.Key > rhs.Key ) { return 1; }
			else{ return 0; }
		}
	}
}
