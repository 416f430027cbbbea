using System;
using UnityEngine;

/// <summary>
/// Base of the screens. Initialize calls OnCreate; each frame then polls OnInitialize and OnStart
/// until each returns true, and calls OnUpdate. Terminate polls OnStop and then OnTerminate until
/// each returns true, then calls back.
/// </summary>
public abstract class GarbezaScreenBase : MonoBehaviour
{
	private enum State
	{
		None,
		Initializing,
		Starting,
		Running,
		Stopping,
		Terminating,
		Terminated,
	}

	[SerializeField]
	private UIAtlas[] m_atlases = new UIAtlas[0];

	[SerializeField]
	private GameObject[] m_parts = new GameObject[0];

	private State m_state = State.None;
	private Action m_terminateCallback;

	/// <summary>
	/// Atlases whose textures the screen manager loads before the screen starts.
	/// </summary>
	public UIAtlas[] Atlases { get { return m_atlases ?? new UIAtlas[0]; } }

	/// <summary>
	/// Part prefabs the screen manager builds on the panels before Initialize; each part's layer picks its panel.
	/// </summary>
	public GameObject[] Parts { get { return m_parts; } }

	/// <summary>
	/// True once the screen has started and until it is asked to end.
	/// </summary>
	public bool IsStable { get { return m_state == State.Running; } }

	public GarbezaScreenManager ScreenManager { get { return Toolbox.Get<GarbezaScreenManager>(); } }

	public void Initialize()
	{
		if (m_state != State.None)
		{
			return;
		}

		m_state = State.Initializing;
		OnCreate();
	}

	public void Terminate(Action finishCallback)
	{
		if (m_state == State.Terminated)
		{
			if (finishCallback != null)
			{
				finishCallback();
			}
			return;
		}

		m_terminateCallback = finishCallback;
		m_state = State.Stopping;
	}

	/// <summary>
	/// Removes a background object that the screen put on a panel.
	/// </summary>
	public void RemoveBgObject(string objectName)
	{
		GarbezaScreenManager manager = ScreenManager;
		if (manager == null)
		{
			return;
		}

		foreach (GarbezaScreenManager.Layer layer in Enum.GetValues(typeof(GarbezaScreenManager.Layer)))
		{
			GameObject go = manager.GetGameObject(layer, objectName);
			if (go != null)
			{
				manager.RemoveObjectDestroy(layer, go);
				return;
			}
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

	private void Update()
	{
		switch (m_state)
		{
			case State.Initializing:
				if (OnInitialize() && m_state == State.Initializing)
				{
					m_state = State.Starting;
				}
				break;

			case State.Starting:
				if (OnStart() && m_state == State.Starting)
				{
					m_state = State.Running;
				}
				break;

			case State.Running:
				OnUpdate();
				break;

			case State.Stopping:
				if (OnStop())
				{
					m_state = State.Terminating;
				}
				break;

			case State.Terminating:
				if (OnTerminate())
				{
					m_state = State.Terminated;
					Action finishCallback = m_terminateCallback;
					m_terminateCallback = null;
					if (finishCallback != null)
					{
						finishCallback();
					}
				}
				break;
		}
	}
}
