using System;
using UnityEngine;

/// <summary>
/// Screen fade. Run waits the delay, fades out, runs the callback, holds at least the wait time
/// (and, when paused, until FadeResume), then fades in and runs the resume callback. One fade at a
/// time: a new Run takes over from the current cover.
/// </summary>
public class ScreenMaskFade : MonoBehaviour
{
	private enum Phase
	{
		None,
		Delay,
		FadeOut,
		Hold,
		FadeIn,
	}

	private static ScreenMaskFade s_runner;

	private static Phase s_phase = Phase.None;
	private static FadeType s_type = FadeType.Normal;
	private static Color s_color = Color.black;
	private static float s_alpha;
	private static float s_timer;
	private static float s_delayTime;
	private static float s_fadeOutTime;
	private static float s_waitTime;
	private static float s_fadeInTime;
	private static bool s_isPause;
	private static bool s_isVisit;
	private static Action s_fadeOutCallback;
	private static Action s_resumeCallback;

	public static void Run(FadeType type, Color color, float delayTime, float fadeOutTime, float waitTime, float fadeInTime, bool isPause, Action fadeOutCallback = null, bool isVisit = false)
	{
		EnsureRunner();

		if (type != FadeType.NoneSelected)
		{
			s_type = type;
		}

		s_color = color;
		s_delayTime = delayTime;
		s_fadeOutTime = fadeOutTime;
		s_waitTime = waitTime;
		s_fadeInTime = fadeInTime;
		s_isPause = isPause;
		s_isVisit = isVisit;
		s_fadeOutCallback = fadeOutCallback;
		s_resumeCallback = null;
		s_timer = 0f;
		s_phase = Phase.Delay;
	}

	/// <summary>
	/// The usual transition: black, 0.3 s out, paused until the next scene or screen resumes it.
	/// </summary>
	public static void DefaultRun(FadeType type, Action fadeOutCallback, bool isVisit = false)
	{
		Run(type, Color.black, 0f, 0.3f, 0f, 0.3f, true, fadeOutCallback, isVisit);
	}

	public static void FadeResume()
	{
		FadeResume(FadeType.NoneSelected, null);
	}

	public static void FadeResume(Action resumeCallback)
	{
		FadeResume(FadeType.NoneSelected, resumeCallback);
	}

	/// <summary>
	/// Lets a paused fade go on to fade in; the callback runs when the screen is uncovered. With no
	/// fade under way it runs at once.
	/// </summary>
	public static void FadeResume(FadeType type, Action resumeCallback = null)
	{
		if (s_phase == Phase.None)
		{
			if (resumeCallback != null)
			{
				resumeCallback();
			}
			return;
		}

		if (type != FadeType.NoneSelected)
		{
			s_type = type;
		}

		s_isPause = false;
		s_resumeCallback = resumeCallback;
	}

	public static bool IsFading()
	{
		return s_phase != Phase.None;
	}

	/// <summary>
	/// True while the screen is covered and waits for FadeResume.
	/// </summary>
	public static bool IsFadePause()
	{
		return s_phase == Phase.Hold && s_isPause;
	}

	/// <summary>
	/// Whether the current fade stops covered after fading out.
	/// </summary>
	public static void SetAfterPause(bool isPause)
	{
		s_isPause = isPause;
	}

	private static void EnsureRunner()
	{
		if (s_runner != null)
		{
			return;
		}

		GameObject go = new GameObject("ScreenMaskFade");
		DontDestroyOnLoad(go);
		s_runner = go.AddComponent<ScreenMaskFade>();

		// A new runner (after the engine was reset) starts uncovered.
		s_phase = Phase.None;
		s_alpha = 0f;
	}

	private void Update()
	{
		if (s_runner != this)
		{
			return;
		}

		float deltaTime = Time.deltaTime;

		switch (s_phase)
		{
			case Phase.Delay:
				s_timer += deltaTime;
				if (s_timer >= s_delayTime)
				{
					s_timer = 0f;
					s_phase = Phase.FadeOut;
				}
				break;

			case Phase.FadeOut:
				s_alpha = (s_fadeOutTime <= 0f) ? 1f : Mathf.Min(1f, s_alpha + deltaTime / s_fadeOutTime);
				if (s_alpha >= 1f)
				{
					s_timer = 0f;
					s_phase = Phase.Hold;
					Action fadeOutCallback = s_fadeOutCallback;
					s_fadeOutCallback = null;
					if (fadeOutCallback != null)
					{
						fadeOutCallback();
					}
				}
				break;

			case Phase.Hold:
				s_timer += deltaTime;
				if (!s_isPause && s_timer >= s_waitTime)
				{
					s_phase = Phase.FadeIn;
				}
				break;

			case Phase.FadeIn:
				s_alpha = (s_fadeInTime <= 0f) ? 0f : Mathf.Max(0f, s_alpha - deltaTime / s_fadeInTime);
				if (s_alpha <= 0f)
				{
					s_phase = Phase.None;
					Action resumeCallback = s_resumeCallback;
					s_resumeCallback = null;
					if (resumeCallback != null)
					{
						resumeCallback();
					}
				}
				break;
		}
	}
}
