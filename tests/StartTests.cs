using System;
using System.IO;
using Xunit;

// The start, in-process: Boot runs through _System, the bundle index, sound and account start-up to the title.
public class StartTests
{
	[Fact]
	public void BootReachesTheTitle()
	{
		string dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
		Player.Start(new Player.Options { DataDir = dir });
		try
		{
			string title = "scene SceneTitle  screen ScreenTitle";
			string screen = Player.Screen();
			for (int i = 0; i < 200 && !screen.StartsWith(title); i++)
			{
				Player.Step(30);
				screen = Player.Screen();
			}
			Assert.StartsWith(title, screen);
		}
		finally
		{
			Player.Stop();
			Directory.Delete(dir, true);
		}
	}
}
