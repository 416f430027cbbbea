using UnityEngine;
using System;

/// <summary>
/// 自動プレイクラス.
/// デバッグ等、自動でキャラクターを動かす必要があるときに使用する.
/// </summary>
public class AutoPlay
{
	public AutoPlay(){}
	public bool IsAutoPlay {get;set;}
	
	public void Initialize()
	{}

	public void Update()
	{}

	public void Set(Action state, string stateName="")
	{}

	public void Push(Action state, string stateName="")
	{}

	public void Push(Action state, float waitSec, string stateName="")
	{}

	public void PushAuto(Action state, string stateName="")
	{}

	public void PushAuto(Action state, float waitSec, string stateName="")
	{}
	
	/// <summary>
	/// 行動を追加する
	/// </summary>
	/// <param name="action">追加する行動</param>
	public void AddAction(AutoPlayAction action)
	{}
	/// <summary>
	/// 行動配列をセットする
	/// </summary>
	/// <param name="actions">セットする行動配列</param>
	public void SetActions(AutoPlayAction[] actions)
	{}
	/// <summary>
	/// 行動配列をクリアする
	/// </summary>
	public void ClearActions()
	{}
	
	/// <summary>
	/// 指定した経過秒毎に指定した行動を実行する
	/// </summary>
	/// <param name="action">実行する行動</param>
	/// <param name="finishCallback">実行終了時のコールバック</param>
	/// <param name="getIntervalSeconds">次の実行までの感覚間隔</param>
	public void StartAction(AutoPlayAction action, Action finishCallback=null, Func<float> getIntervalSeconds=null)
	{}

	/// <summary>
	/// 上記、自動実行を停止する
	/// </summary>
	/// <param name="finishCallback">実行終了時のコールバック</param>
	public void StopAction(Action finishCallback=null)
	{}

	/// <summary>
	/// 指定した経過秒毎に行動を順番に実行する
	/// </summary>
	/// <param name="finishCallback">実行終了時のコールバック</param>
	/// <param name="getIntervalSeconds">次の実行までの感覚間隔</param>
	public void StartActions(Action finishCallback=null, Func<float> getIntervalSeconds=null)
	{}

	/// <summary>
	/// 指定した経過秒毎に行動を順番に実行する
	/// </summary>
	/// <param name="actions">行動配列のセット</param>
	/// <param name="finishCallback">実行終了時のコールバック</param>
	/// <param name="getIntervalSeconds">次の実行までの感覚間隔</param>
	public void StartActions(AutoPlayAction[] actions, Action finishCallback=null, Func<float> getIntervalSeconds=null)
	{}

	/// <summary>
	/// 指定した経過秒毎に行動を乱数順に実行
	/// </summary>
	/// <param name="finishCallback">実行終了時のコールバック</param>
	/// <param name="getIntervalSeconds">次の実行までの感覚間隔</param>
	public void StartActionRandom(Action finishCallback=null, Func<float> getIntervalSeconds=null)
	{}
	
	/// <summary>
	/// 指定した経過秒毎に行動を乱数順に実行する
	/// </summary>
	/// <param name="actions">行動配列のセット</param>
	/// <param name="finishCallback">実行終了時のコールバック</param>
	/// <param name="getIntervalSeconds">次の実行までの感覚間隔</param>
	public void StartActionRandom(AutoPlayAction[] actions, Action finishCallback=null, Func<float> getIntervalSeconds=null)
	{}

	/// <summary>
	/// 指定した経過秒毎に行動を乱数順に実行する
	/// </summary>
	/// <param name="finishCallback">実行終了時のコールバック</param>
	/// <param name="getIntervalSeconds">次の実行までの感覚間隔</param>
	public void StartActionsRandom(Action finishCallback=null, Func<float> getIntervalSeconds=null)
	{}
	
	/// <summary>
	/// 指定した経過秒毎に行動を乱数順に実行する
	/// </summary>
	/// <param name="actions">行動配列のセット</param>
	/// <param name="finishCallback">実行終了時のコールバック</param>
	/// <param name="getIntervalSeconds">次の実行までの感覚間隔</param>
	public void StartActionsRandom(AutoPlayAction[] actions, Action finishCallback=null, Func<float> getIntervalSeconds=null)
	{}

	public void Pop()
	{}

	public void Reset()
	{}
	public string GetStateNames(){return "";}



	/// <summary>
	/// 待機処理
	/// </summary>
	/// <returns></returns>
	private Action GetAutoWait(Action state, float waitSec)
	{
		// time is captured by the closure, so each returned action keeps its own counter across
		// calls and adds one deltaTime per call.
		float time = 0.0f;
		Action action;
		action = (() =>
		{
			time += Time.deltaTime;
			// time is never reset, so once it reaches waitSec, state runs on every later call. At
			// 60 fps with waitSec 0.5, that starts around the 30th call. A waitSec of zero or less
			// runs state on the first call.
			if(time >= waitSec)
			{state();}
		});
		return action;
	}

	/// <summary>
	/// 実行後にポップする処理
	/// </summary>
	/// <returns></returns>
	private Action GetAutoPop(Action state)
	{
		Action action;
		action = (() =>
		{
			// state runs before Pop. If state throws, Pop is not reached.
			state();
			Pop();
		});
		return action;
	}
}

/// <summary>
/// 自動実行時などに使用する行動に関する定義を集めたクラス
/// </summary>
public class AutoPlayAction
{
	/// <summary>
	/// Name starts as an empty string and Callback as null, so callers must null-check Callback
	/// before invoking it.
	/// </summary>
	public AutoPlayAction()
	{
		this.Name = string.Empty;
		this.Callback = null;
	}
	
	/// <summary>
	/// this() runs first and its defaults are then overwritten, so passing null here leaves Name
	/// null rather than empty.
	/// </summary>
	public AutoPlayAction(string name, Action callback=null)
		:this()
	{
		this.Name = name;
		this.Callback = callback;
	}

	/// <summary>行動の文字列</summary>
	/// <value>The name.</value>
    public string Name{get;set;}
	/// <summary>実行した時に呼ばれるコールバック</summary>
	/// <value>The callback.</value>
	public Action Callback{get;set;}
}
