using System.IO;
using UnityEngine;
using Xunit;

// The home's Option button: SceneMenu / ScreenMenu, its options screen (ScreenOption) and its volume settings, kept by the
// game's saved settings; and back to the title.
public class MenuTests
{
	[Fact]
	public void OptionVolumeIsKept()
	{
		string dir = Play.TempDir("menu");
		try
		{
			Play.AtHome(dir);
			// The home's Option button opens the menu scene; its Option entry opens the options screen.
			Assert.StartsWith("tapped", Player.Tap("SubMenuAll/Option"));
			Assert.StartsWith("scene SceneMenu  screen ScreenMenu", Play.StepUntil("scene SceneMenu  screen ScreenMenu", 1200));
			Player.Step(30);
			Assert.StartsWith("tapped", Player.Tap("Grid/Option"));
			string option = Play.StepUntil("scene SceneMenu  screen ScreenOption", 1200);
			Assert.Contains("SEAll\n          VolumeAll [button]", option);
			Player.Step(30);
			Assert.Equal(100, Toolbox.Get<SoundManager>().GetVolume(SoundCategory.SE));

			// A touch at the screen's left edge on the SE slider's knob turns the SE volume down to 0.
			Assert.StartsWith("tapped", Player.Tap("SEAll/VolumeAll/Switch"));
			Player.Step(5);
			Assert.Equal(0, Toolbox.Get<SoundManager>().GetVolume(SoundCategory.SE));
			Assert.Equal(100, Toolbox.Get<SoundManager>().GetVolume(SoundCategory.BGM));

			// Back to the menu and in again: the slider shows the kept volume.
			Assert.StartsWith("tapped", Player.Tap("BackAll/BackButton"));
			Assert.StartsWith("scene SceneMenu  screen ScreenMenu", Play.StepUntil("scene SceneMenu  screen ScreenMenu", 1200));
			Player.Step(30);
			Assert.StartsWith("tapped", Player.Tap("Grid/Option"));
			Play.StepUntil("scene SceneMenu  screen ScreenOption", 1200);
			Player.Step(30);
			Assert.Equal(0f, GameObject.Find("SEAll/VolumeAll").GetComponent<OptionSlideBarUI>().Current);
			Assert.Equal(100f, GameObject.Find("BGMAll/VolumeAll").GetComponent<OptionSlideBarUI>().Current);
			Assert.StartsWith("tapped", Player.Tap("BackAll/BackButton"));
			Play.StepUntil("scene SceneMenu  screen ScreenMenu", 1200);
			Player.Step(30);

			// The menu's Title entry returns to the title.
			Assert.StartsWith("tapped", Player.Tap("Grid/Title"));
			string title = Play.StepUntil(Play.Title, 1800);
			Assert.StartsWith(Play.Title, title);
			Assert.Contains("TapToStartButton [button]", title);
			Player.Stop();

			// A new start on the same saved data: the game reads the volume back from its saved settings.
			Play.Start(dir);
			Assert.StartsWith(Play.Title, Play.StepUntil(Play.Title, 6000));
			Assert.Equal(0f, PlayerPreference.VolumeSe);
			Assert.Equal(0, Toolbox.Get<SoundManager>().GetVolume(SoundCategory.SE));
			Assert.Equal(100, Toolbox.Get<SoundManager>().GetVolume(SoundCategory.BGM));
		}
		finally
		{
			Play.Stop(dir);
		}
	}

	// The menu's account tools: the campaign code window (a code of the server's list gives its reward once; sent again it
	// is refused) and the device transfer window's code issue.
	[Fact]
	public void CampaignCodeAndTransferCode()
	{
		const string Window = "CampaignCode/WindowAll/inputCodeAll/BaseAll/";
		string dir = Play.TempDir("campaign");
		try
		{
			Play.AtHome(dir);
			Assert.StartsWith("tapped", Player.Tap("SubMenuAll/Option"));
			Play.StepUntil("scene SceneMenu  screen ScreenMenu", 1200);
			Player.Step(30);
			long rubies = Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("FreeRuby").GetInt64();
			for (int round = 0; round < 2; round++)
			{
				Assert.StartsWith("tapped", Player.Tap("Grid/CampaignCode"));
				Player.Step(30);
				Assert.StartsWith("tapped", Player.Tap(Window + "InputCode"));
				Player.Step(5);
				Assert.StartsWith("typed", Player.TypeText(Window + "InputCode", "WELCOME2026"));
				Player.Step(5);
				Assert.StartsWith("tapped", Player.Tap(Window + "ConfirmButton"));
				string message = round == 0 ? "Campaign code accepted: 100 rubies." : "This campaign code has already been used.";
				string answer = Play.StepUntil(s => s.Contains("Text \"" + message + "\""), 600);
				Assert.Contains("Text \"" + message + "\"", answer);
				Assert.Contains("Text \"Menu022\"", answer);
				Assert.StartsWith("tapped", Player.Tap("SingleBtnAll/Btn_1"));
				Player.Step(60);
				if (round == 1)
				{
					Assert.StartsWith("tapped", Player.Tap(Window + "CloseButton"));
					Player.Step(60);
				}
				Assert.Equal(rubies + 100, Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("FreeRuby").GetInt64());
			}
			Assert.DoesNotContain("inputCodeAll", Player.Screen());

			// The transfer window's Issue button: the server issues this user a transfer code, shown and saved by the game.
			Assert.StartsWith("tapped", Player.Tap("Grid/Trans"));
			Player.Step(30);
			Assert.StartsWith("tapped", Player.Tap("Screen1All/BaseAll/IssueButton"));
			string code = null;
			Play.StepUntil(s => !string.IsNullOrEmpty(code = PlayerPreference.DeviceMoveCode), 600);
			Assert.False(string.IsNullOrEmpty(code));
			Assert.Equal(code, Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("DeviceMoveCode").GetString());
			Assert.Contains("Code \"[ff0000][b]" + code + "[/b][-]\"", Player.Screen());
		}
		finally
		{
			Play.Stop(dir);
		}
	}
}
