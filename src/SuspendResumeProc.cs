using System;

/// <summary>
/// Actions that run when the app is suspended and resumed. They belong to the current scene:
/// SceneManager clears them when a scene ends. They are passed on through MobileSuspend.
/// </summary>
public static class SuspendResumeProc
{
	private static Action s_suspendAction;
	private static Action s_resumeAction;
	private static Action s_quitAction;
	private static MobileSuspend s_hooked;

	/// <summary>
	/// Replaces every action with these.
	/// </summary>
	public static void SetAction(Action suspendAction, Action resumeAction = null, Action quitAction = null)
	{
		s_suspendAction = suspendAction;
		s_resumeAction = resumeAction;
		s_quitAction = quitAction;
		Hook();
	}

	/// <summary>
	/// Adds these to the actions already set.
	/// </summary>
	public static void AddAction(Action suspendAction, Action resumeAction = null, Action quitAction = null)
	{
		s_suspendAction += suspendAction;
		s_resumeAction += resumeAction;
		s_quitAction += quitAction;
		Hook();
	}

	internal static void Clear()
	{
		s_suspendAction = null;
		s_resumeAction = null;
		s_quitAction = null;
	}

	private static void Hook()
	{
		MobileSuspend mobileSuspend = Toolbox.Get<MobileSuspend>();
		if (mobileSuspend == null || mobileSuspend == s_hooked)
		{
			return;
		}

		s_hooked = mobileSuspend;
		mobileSuspend.AddPauseCallback(OnSuspend);
		mobileSuspend.AddResumeCallback(OnResume);
	}

	private static void OnSuspend()
	{
		if (s_suspendAction != null)
		{
			s_suspendAction();
		}
	}

	private static void OnResume()
	{
		if (s_resumeAction != null)
		{
			s_resumeAction();
		}
	}
}
