/*
 * Checks the screen fade on a freshly reset engine: the covered callback fires only after enough
 * frames, the fade then holds paused, and FadeResume runs the uncover callback and ends the fade.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The game's own framework that every job runs through: the screen fade.
public class FrameworkTests
{
	public FrameworkTests()
	{
		// Each test starts from a reset engine, so no fade is left over from an earlier test.
		Engine.Reset();
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			Engine.Step();
		}
	}

	[Fact]
	public void FadeCallsBackWhenCoveredAndHoldsUntilResumed()
	{
		bool covered = false, uncovered = false;
		ScreenMaskFade.DefaultRun(FadeType.Normal, () => covered = true);
		// Three frames are too few to cover the screen, so the callback has not run yet.
		Frames(3);
		Assert.False(covered);
		Assert.True(ScreenMaskFade.IsFading());
		Frames(30);
		Assert.True(covered);
		Assert.True(ScreenMaskFade.IsFadePause());

		ScreenMaskFade.FadeResume(() => uncovered = true);
		Frames(30);
		Assert.True(uncovered);
		Assert.False(ScreenMaskFade.IsFading());
	}
}
