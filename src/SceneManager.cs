using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene stack. Only the top scene is loaded: a push or pop ends the current scene and loads the
/// new top by name. A scene's root object has the scene's name and holds its SceneBase.
/// </summary>
public class SceneManager : IToolboxSingleton
{
	public class SceneParameter
	{
		public SceneParameter(string sceneName)
		{
			SceneName = sceneName;
		}

		public string SceneName { get; private set; }
	}

	private enum State
	{
		Idle,
		Stopping,
		Terminating,
		Loading,
		Initializing,
		Starting,
		Running,
	}

	// Bottom first; the last entry is the current scene.
	private List<SceneParameter> m_stack = new List<SceneParameter>();

	private State m_state = State.Idle;
	private SceneBase m_currentScene;
	private GameObject m_currentObject;
	private GameObject m_oldObject;
	private string m_loadingName;
	private Action m_finishCallback;

	public SceneBase CurrentScene { get { return m_currentScene; } }

	public GameObject CurrentSceneObject { get { return m_currentObject; } }

	/// <summary>
	/// True while a scene runs (or none is set) and no change is under way.
	/// </summary>
	public bool IsStable { get { return m_state == State.Running || m_state == State.Idle; } }

	protected override void Awake()
	{
		base.Awake();
		Toolbox.Set(this);
	}

	/// <summary>
	/// Empties the stack and makes this scene the only one.
	/// </summary>
	public bool SetScene(string sceneName, Action finishCallback = null)
	{
		return SetScene(new SceneParameter(sceneName), finishCallback);
	}

	public bool SetScene(SceneParameter parameter, Action finishCallback = null)
	{
		if (!CanChange() || parameter == null || string.IsNullOrEmpty(parameter.SceneName))
		{
			return false;
		}

		m_stack.Clear();
		m_stack.Add(parameter);
		return Change(finishCallback);
	}

	public bool PushScene(string sceneName, Action finishCallback = null)
	{
		if (!CanChange() || string.IsNullOrEmpty(sceneName))
		{
			return false;
		}

		m_stack.Add(new SceneParameter(sceneName));
		return Change(finishCallback);
	}

	/// <summary>
	/// Back to the scene below the current one.
	/// </summary>
	public bool PopScene(Action finishCallback = null)
	{
		if (!CanChange())
		{
			return false;
		}

		if (m_stack.Count < 2)
		{
			Console.LogWarning("SceneManager.PopScene: no scene below " + CurrentName(), true);
			return false;
		}

		m_stack.RemoveAt(m_stack.Count - 1);
		return Change(finishCallback);
	}

	/// <summary>
	/// Replaces the current scene with another, keeping the ones below.
	/// </summary>
	public bool PopPushScene(string sceneName, Action finishCallback = null)
	{
		if (!CanChange() || string.IsNullOrEmpty(sceneName))
		{
			return false;
		}

		if (m_stack.Count > 0)
		{
			m_stack.RemoveAt(m_stack.Count - 1);
		}

		m_stack.Add(new SceneParameter(sceneName));
		return Change(finishCallback);
	}

	/// <summary>
	/// Swaps the current scene with the one below it and goes to it.
	/// </summary>
	public bool ReplaceCurrentAndPrevScene(Action finishCallback = null)
	{
		if (!CanChange() || m_stack.Count < 2)
		{
			return false;
		}

		int top = m_stack.Count - 1;
		SceneParameter current = m_stack[top];
		m_stack[top] = m_stack[top - 1];
		m_stack[top - 1] = current;
		return Change(finishCallback);
	}

	/// <summary>
	/// Ends the current scene and empties the stack; the callback runs once it has ended.
	/// </summary>
	public bool ClearScene(Action finishCallback = null)
	{
		if (!CanChange())
		{
			return false;
		}

		m_stack.Clear();
		return Change(finishCallback);
	}

	/// <summary>
	/// 0 is the current scene, 1 the one below, and so on; past the bottom the name is empty.
	/// </summary>
	public SceneParameter GetSceneParameter(int index)
	{
		int at = m_stack.Count - 1 - index;
		if (index < 0 || at < 0)
		{
			return new SceneParameter(string.Empty);
		}

		return m_stack[at];
	}

	private void Update()
	{
		switch (m_state)
		{
			case State.Stopping:
				if (m_currentScene == null || m_currentScene.CallStop())
				{
					m_state = State.Terminating;
				}
				break;

			case State.Terminating:
				if (m_currentScene == null || m_currentScene.CallTerminate())
				{
					EndCurrent();
				}
				break;

			case State.Loading:
				FindLoaded();
				break;

			case State.Initializing:
				// A scene that asked for a change meanwhile is left to the change.
				if (m_currentScene == null || (m_currentScene.CallInitialize() && m_state == State.Initializing))
				{
					m_state = State.Starting;
				}
				break;

			case State.Starting:
				if (m_currentScene == null || (m_currentScene.CallStart() && m_state == State.Starting))
				{
					m_state = State.Running;
				}
				break;

			case State.Running:
				if (m_currentScene != null)
				{
					m_currentScene.CallUpdate();
				}
				break;
		}
	}

	private bool CanChange()
	{
		// A change is taken while a scene starts or runs, not while another change is under way.
		return m_state == State.Idle || m_state == State.Initializing || m_state == State.Starting || m_state == State.Running;
	}

	private bool Change(Action finishCallback)
	{
		m_finishCallback = finishCallback;

		if (m_currentObject == null)
		{
			m_currentScene = null;
			EndCurrent();
		}
		else
		{
			m_state = State.Stopping;
		}

		return true;
	}

	private void EndCurrent()
	{
		// Suspend and resume actions belong to the scene that set them.
		SuspendResumeProc.Clear();

		if (m_currentObject != null)
		{
			m_oldObject = m_currentObject;
			Destroy(m_currentObject);
		}

		// The old scene stays CurrentScene (destroyed) until the new one is found: the new scene's objects start before
		// that and ask it for managers it does not have yet (Chaser waits for the PlayerManager).
		m_currentObject = null;

		Action finishCallback = m_finishCallback;
		m_finishCallback = null;

		if (m_stack.Count == 0)
		{
			m_state = State.Idle;
		}
		else
		{
			m_loadingName = m_stack[m_stack.Count - 1].SceneName;
			m_state = State.Loading;
			UnityEngine.SceneManagement.SceneManager.LoadScene(m_loadingName, LoadSceneMode.Additive);
		}

		if (finishCallback != null)
		{
			finishCallback();
		}
	}

	private void FindLoaded()
	{
		GameObject root = GameObject.Find(m_loadingName);
		// The new scene starts once the last screen of the old one has ended.
		if (root == null || root == m_oldObject || (Toolbox.IsExist<GarbezaScreenManager>() && !Toolbox.Get<GarbezaScreenManager>().IsStable))
		{
			return;
		}

		m_oldObject = null;
		m_currentObject = root;
		m_currentScene = root.GetComponent<SceneBase>();

		if (m_currentScene == null)
		{
			Console.LogError("SceneManager: scene " + m_loadingName + " has no scene behaviour.", true);
			m_state = State.Running;
			return;
		}

		m_state = State.Initializing;
		// A new scene takes input; what the old one turned off (a menu tap, a request) ends with it.
		if (Toolbox.IsExist<GarbezaScreenManager>())
		{
			Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
		}
		m_currentScene.CallCreate();
	}

	private string CurrentName()
	{
		return m_stack.Count > 0 ? m_stack[m_stack.Count - 1].SceneName : string.Empty;
	}
}
