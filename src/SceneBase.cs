using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the scenes. SceneManager calls OnCreate once, polls OnInitialize and then OnStart until
/// each returns true, calls OnUpdate every frame, and on leaving polls OnStop and then OnTerminate
/// until each returns true.
/// </summary>
public abstract class SceneBase : MonoBehaviour
{
	private Dictionary<Type, object> m_items = new Dictionary<Type, object>();

	public Action BackHomeFinishCallback { get; set; }

	public Action ErrorBackHomeFinishCallback { get; set; }

	public GarbezaScreenManager ScreenManager { get { return Toolbox.Get<GarbezaScreenManager>(); } }

	public SceneManager SceneManager { get { return Toolbox.Get<SceneManager>(); } }

	public SoundManager Sound { get { return Toolbox.Get<SoundManager>(); } }

	public AssetBundleManager AssetBundleManager { get { return Toolbox.Get<AssetBundleManager>(); } }

	public ModelCreator modelCreator { get { return Toolbox.Get<ModelCreator>(); } }

	/// <summary>
	/// Registers an object of this scene under its own type, so Get finds it by that type or a base.
	/// </summary>
	public void Set<T>(T item)
	{
		if (item == null)
		{
			return;
		}

		m_items[item.GetType()] = item;
	}

	/// <summary>
	/// The object registered with Set whose type is T, or else the first one that is a T.
	/// </summary>
	public T Get<T>()
	{
		object item;
		if (m_items.TryGetValue(typeof(T), out item) && IsAlive(item))
		{
			return (T)item;
		}

		foreach (object value in m_items.Values)
		{
			if (value is T && IsAlive(value))
			{
				return (T)value;
			}
		}

		return default(T);
	}

	/// <summary>
	/// Back to the home scene under a fade; the finish callback runs before the change.
	/// </summary>
	public virtual void SceneBackHome()
	{
		Action finishCallback = BackHomeFinishCallback;
		BackHomeFinishCallback = null;
		ErrorBackHomeFinishCallback = null;

		ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
		{
			if (finishCallback != null)
			{
				finishCallback();
			}

			SceneManager.SetScene("SceneHome");
		});
	}

	/// <summary>
	/// The return home failed: the scene stays, input comes back and the error callback runs.
	/// </summary>
	public virtual void SceneBackHomeError()
	{
		Action errorCallback = ErrorBackHomeFinishCallback;
		BackHomeFinishCallback = null;
		ErrorBackHomeFinishCallback = null;

		if (ScreenManager != null)
		{
			ScreenManager.SetEventReceiver(true);
		}

		if (errorCallback != null)
		{
			errorCallback();
		}
	}

	protected virtual void OnCreate()
	{
	}

	protected virtual bool OnInitialize()
	{
		return true;
	}

	protected virtual bool OnStart()
	{
		return true;
	}

	protected virtual void OnUpdate()
	{
	}

	protected virtual bool OnStop()
	{
		return true;
	}

	protected virtual bool OnTerminate()
	{
		return true;
	}

	protected virtual void FixedUpdate()
	{
	}

	internal void CallCreate()
	{
		OnCreate();
	}

	internal bool CallInitialize()
	{
		return OnInitialize();
	}

	internal bool CallStart()
	{
		return OnStart();
	}

	internal void CallUpdate()
	{
		OnUpdate();
	}

	internal bool CallStop()
	{
		return OnStop();
	}

	internal bool CallTerminate()
	{
		return OnTerminate();
	}

	private static bool IsAlive(object item)
	{
		UnityEngine.Object engineObject = item as UnityEngine.Object;
		if ((object)engineObject != null)
		{
			return engineObject != null;
		}

		return true;
	}
}
