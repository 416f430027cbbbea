using System;
using UnityEngine;

/// <summary>
/// Runs its actions when the app is paused, resumed or quit, for as long as its object lives.
/// </summary>
public class SuspendResumeResponder : MonoBehaviour
{
	private Action m_suspendAction;
	private Action m_resumeAction;
	private Action m_quitAction;
	private bool m_isSuspended;

	public void SetAction(Action suspendAction, Action resumeAction, Action quitAction)
	{
		m_suspendAction = suspendAction;
		m_resumeAction = resumeAction;
		m_quitAction = quitAction;
	}

	private void OnApplicationPause(bool isPause)
	{
		if (isPause == m_isSuspended)
		{
			return;
		}

		m_isSuspended = isPause;
		Action action = isPause ? m_suspendAction : m_resumeAction;
		if (action != null)
		{
			action();
		}
	}

	private void OnApplicationQuit()
	{
		if (m_quitAction != null)
		{
			m_quitAction();
		}
	}
}
