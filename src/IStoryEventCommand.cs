using UnityEngine;
using System;

/// <summary>
/// ストーリーイベント　コマンドの基底クラス.
/// </summary>
public abstract class IStoryEventCommand
{
	/// <summary>
	/// コマンドの種類.
	/// </summary>
	public StoryEventCommandType Type
	{
		get;
		set;
	}
	
	/// <summary>
	/// コマンドの引数.
	/// </summary>
	public string[] Arguments
	{
		get;
		set;
	}
	
	/// <summary>
	/// 初期化.
	/// </summary>
	public virtual void OnInitialize()
	{
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	/// <param name="dt">前回更新からの時間.</param>
	/// <returns>終了したか.</returns>
	public virtual bool OnUpdate(float dt)
	{
		// By default a command finishes on its first update.
		return true;
	}
	
	/// <summary>
	/// 終了.
	/// </summary>
	public virtual void OnTerminate()
	{
	}
	
	/// <summary>
	/// 押されたとき.
	/// </summary>
	public virtual void OnPress(bool isPressed)
	{
	}
	
	/// <summary>
	/// 長押しされたとき.
	/// </summary>
	public virtual void OnHold(bool isHeld)
	{
	}
	
	/// <summary>
	/// デバッグ用の情報.
	/// </summary>
	public virtual string DebugInfo()
	{
		return string.Empty;
	}
	
	/// <summary>
	/// 使用するリソースの一覧.
	/// </summary>
	public virtual string[] GetResourceList()
	{
		// Null means no assets are needed; subclasses return the names to load before the scene
		// plays.
		return null;
	}
	
	/// <summary>
	/// 使用するサウンドバンドルの一覧.
	/// </summary>
	public virtual string[] GetSoundBundleList()
	{
		return null;
	}
	
	/// <summary>
	/// 使用するBGMバンドルの一覧.
	/// </summary>
	public virtual string[] GetBgmBundleList()
	{
		return null;
	}
}
