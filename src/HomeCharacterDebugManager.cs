/*
 * Drives idle animations for three pairs of home characters on a debug stage. Controllers are
 * registered by number with AddHccDict, and RegistPair then groups them into three pair
 * dictionaries. Each Update advances three independent timers. When a timer reaches its random
 * span, both members of that pair play their second idle animation, unless the pair's playing flag
 * is still set. The flags are set when a pair starts and are cleared only through the public
 * setters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// デバッグステージ3：キャラクタマネージャ
/// </summary>
public class HomeCharacterDebugManager : MonoBehaviour
{
	/// <summary>
	/// Keyed by model id; each dictionary holds the two members of one pair.
	/// </summary>
	private Dictionary<string, HomeCharacterController> position1Dict;
	private Dictionary<string, HomeCharacterController> position2Dict;
	private Dictionary<string, HomeCharacterController> position3Dict;

	private float pair1Span;
	private float pair2Span;
	private float pair3Span;

	private float pair1Timer;
	private float pair2Timer;
	private float pair3Timer;

	private bool isPlayingPair1;
	private bool isPlayingPair2;
	private bool isPlayingPair3;

	/// <summary>
	/// Characters by the number given to AddHccDict. RegistPair reads keys 1, 2 and 3, plus each of
	/// those characters' position number plus 3.
	/// </summary>
	private Dictionary<int, HomeCharacterController> hccDict;
	
	/// <summary>
	/// 以下の初期化
	/// hccDict
	/// positionXDict
	/// </summary>
	private void Init()
	{
		hccDict = new Dictionary<int, HomeCharacterController>();
		position1Dict = new Dictionary<string, HomeCharacterController>();
		position2Dict = new Dictionary<string, HomeCharacterController>();
		position3Dict = new Dictionary<string, HomeCharacterController>();
	}

	// Use this for initialization
	void Start ()
	{
		Init();
		pair1Span = GetTimeSpan();
		pair2Span = GetTimeSpan();
		pair3Span = GetTimeSpan();
		Toolbox.Get<SceneManager>().CurrentScene.Set(this);
	}

	// Update is called once per frame
	void Update ()
	{
		var dt = Toolbox.Get<TimeManager>().Dt();

		// pair1の処理
		if (pair1Timer >= pair1Span)
		{
			// On the frame a span elapses, the timer resets to 0 without adding dt. A new span is
			// drawn even when the pair was still playing and was skipped.
			if (!isPlayingPair1) PlayPair1Animation();
			pair1Timer = 0;
			pair1Span = GetTimeSpan();
		}
		else
		{
			pair1Timer += dt;
		}
		// pair2の処理
		if (pair2Timer >= pair2Span)
		{
			if (!isPlayingPair2) PlayPair2Animation();
			pair2Timer = 0;
			pair2Span = GetTimeSpan();
		}
		else
		{
			pair2Timer += dt;
		}
		// pair3の処理
		if (pair3Timer >= pair3Span)
		{
			if (!isPlayingPair3) PlayPair3Animation();
			pair3Timer = 0;
			pair3Span = GetTimeSpan();
		}
		else
		{
			pair3Timer += dt;
		}
	}

	/// <summary>
	/// ペア1のアニメーションを再生する
	/// </summary>
	private void PlayPair1Animation()
	{
		// Set before playing, so Update skips this pair until SetPlayingPairFlag1(false) is
		// called.
		SetPlayingPairFlag1( true );
		foreach (KeyValuePair<string, HomeCharacterController> keyValuePair in position1Dict)
		{
			keyValuePair.Value.PlayIdle2Anim();
		}
	}

	/// <summary>
	/// ペア2のアニメーションを再生する
	/// </summary>
	private void PlayPair2Animation()
	{
		SetPlayingPairFlag2( true );
		foreach (KeyValuePair<string, HomeCharacterController> keyValuePair in position2Dict)
		{
			keyValuePair.Value.PlayIdle2Anim();
		}
	}

	/// <summary>
	/// ペア3のアニメーションを再生する
	/// </summary>
	private void PlayPair3Animation()
	{
		SetPlayingPairFlag3( true );
		foreach (KeyValuePair<string, HomeCharacterController> keyValuePair in position3Dict)
		{
			keyValuePair.Value.PlayIdle2Anim();
		}
	}

	/// <summary>
	/// 引数に与えたフラグを_isPlayingPair1に格納する
	/// </summary>
	/// <param name="flag">セットする値</param>
	public void SetPlayingPairFlag1(bool flag)
	{
		isPlayingPair1 = flag;
	}
	
	/// <summary>
	/// 引数に与えたフラグを_isPlayingPair2に格納する
	/// </summary>
	/// <param name="flag">セットする値</param>
	public void SetPlayingPairFlag2(bool flag)
	{
		isPlayingPair2 = flag;
	}
	
	/// <summary>
	/// 引数に与えたフラグを_isPlayingPair3に格納する
	/// </summary>
	/// <param name="flag">セットする値</param>
	public void SetPlayingPairFlag3 (bool flag)
	{
		isPlayingPair3 = flag;
	}

	public void AddHccDict(int no, HomeCharacterController hcc)
	{
		hccDict.Add(no, hcc);
	}

	/// <summary>
	/// ここでペアを登録しちゃう
	/// </summary>
	public void RegistPair()
	{
		// ポジションNo1の登録
		var pos1Hcc1 = hccDict[1];
		// The partner is found at the first character's position number plus 3, so position 1
		// gives key 4. A missing key throws KeyNotFoundException, and two members with the same
		// model id make Add throw.
		var pos1Hcc2 = hccDict[pos1Hcc1.GetPositionNo() + 3];
		position1Dict.Add(pos1Hcc1.GetModlId(), pos1Hcc1);
		position1Dict.Add(pos1Hcc2.GetModlId(), pos1Hcc2);
		
		// ポジションNo2の登録
		var pos2Hcc1 = hccDict[2];
		var pos2Hcc2 = hccDict[pos2Hcc1.GetPositionNo() + 3];
		position2Dict.Add(pos2Hcc1.GetModlId(), pos2Hcc1);
		position2Dict.Add(pos2Hcc2.GetModlId(), pos2Hcc2);
		
		// ポジションNo3の登録
		var pos3Hcc1 = hccDict[3];
		var pos3Hcc2 = hccDict[pos3Hcc1.GetPositionNo() + 3];
		position3Dict.Add(pos3Hcc1.GetModlId(), pos3Hcc1);
		position3Dict.Add(pos3Hcc2.GetModlId(), pos3Hcc2);
	}

	private float GetTimeSpan()
	{
		// Uses the integer overload, whose upper bound is exclusive, so the span is a whole number
		// of seconds from 10 to 29.
		return UnityEngine.Random.Range( 10, 30 );
	}
}
