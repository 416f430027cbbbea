using UnityEngine;
using Xunit;

// The home's Option button: SceneMenu / ScreenMenu, its options screen (ScreenOption) and its volume settings, kept by the
// game's saved settings; and back to the title.
public class MenuTests
{
	[Fact]
	public void OptionVolumeIsKept()
	{
		Play.InTempDir("menu", dir =>
		{
			Play.AtHome(dir);
			// The home's Option button opens the menu scene; its Option entry opens the options screen.
			Play.Tap("SubMenuAll/Option");
			Assert.StartsWith("scene SceneMenu  screen ScreenMenu", Play.StepUntil("scene SceneMenu  screen ScreenMenu", 1200));
			Player.Step(30);
			Play.Tap("Grid/Option");
			string option = Play.StepUntil("scene SceneMenu  screen ScreenOption", 1200);
			Assert.Contains("SEAll\n          VolumeAll [button]", option);
			Player.Step(30);
			Assert.Equal(100, Toolbox.Get<SoundManager>().GetVolume(SoundCategory.SE));

			// A touch at the screen's left edge on the SE slider's knob turns the SE volume down to 0.
			Play.Tap("SEAll/VolumeAll/Switch", 5);
			Assert.Equal(0, Toolbox.Get<SoundManager>().GetVolume(SoundCategory.SE));
			Assert.Equal(100, Toolbox.Get<SoundManager>().GetVolume(SoundCategory.BGM));

			// Back to the menu and in again: the slider shows the kept volume.
			Play.Tap("BackAll/BackButton");
			Assert.StartsWith("scene SceneMenu  screen ScreenMenu", Play.StepUntil("scene SceneMenu  screen ScreenMenu", 1200));
			Player.Step(30);
			Play.Tap("Grid/Option");
			Play.StepUntil("scene SceneMenu  screen ScreenOption", 1200);
			Player.Step(30);
			Assert.Equal(0f, GameObject.Find("SEAll/VolumeAll").GetComponent<OptionSlideBarUI>().Current);
			Assert.Equal(100f, GameObject.Find("BGMAll/VolumeAll").GetComponent<OptionSlideBarUI>().Current);
			Play.Tap("BackAll/BackButton");
			Play.StepUntil("scene SceneMenu  screen ScreenMenu", 1200);
			Player.Step(30);

			// The menu's Title entry returns to the title.
			string title = Play.TapUntil("Grid/Title", s => s.StartsWith(Play.Title), 1800);
			Assert.StartsWith(Play.Title, title);
			Assert.Contains("TapToStartButton [button]", title);
			Player.Stop();

			// A new start on the same saved data: the game reads the volume back from its saved settings.
			Play.AtTitle(dir);
			Assert.Equal(0f, PlayerPreference.VolumeSe);
			Assert.Equal(0, Toolbox.Get<SoundManager>().GetVolume(SoundCategory.SE));
			Assert.Equal(100, Toolbox.Get<SoundManager>().GetVolume(SoundCategory.BGM));
		});
	}

	// The menu's account tools: the campaign code window (a code of the server's list gives its reward once; sent again it
	// is refused) and the device transfer window's code issue.
	[Fact]
	public void CampaignCodeAndTransferCode()
	{
		const string Window = "CampaignCode/WindowAll/inputCodeAll/BaseAll/";
		Play.InTempDir("campaign", dir =>
		{
			Play.AtHome(dir);
			Play.Tap("SubMenuAll/Option");
			Play.StepUntil("scene SceneMenu  screen ScreenMenu", 1200);
			Player.Step(30);
			long rubies = Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("FreeRuby").GetInt64();
			for (int round = 0; round < 2; round++)
			{
				Play.Tap("Grid/CampaignCode", 30);
				Play.Tap(Window + "InputCode", 5);
				Assert.StartsWith("typed", Player.TypeText(Window + "InputCode", "WELCOME2026"));
				Player.Step(5);
				string message = round == 0 ? "Campaign code accepted: 100 rubies." : "This campaign code has already been used.";
				string answer = Play.TapUntil(Window + "ConfirmButton", s => s.Contains("Text \"" + message + "\""), 600);
				Assert.Contains("Text \"" + message + "\"", answer);
				Assert.Contains("Text \"Menu022\"", answer);
				Play.Tap("SingleBtnAll/Btn_1", 60);
				if (round == 1)
				{
					Play.Tap(Window + "CloseButton", 60);
				}
				Assert.Equal(rubies + 100, Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("FreeRuby").GetInt64());
			}
			Assert.DoesNotContain("inputCodeAll", Player.Screen());

			// The transfer window's Issue button: the server issues this user a transfer code, shown and saved by the game.
			Play.Tap("Grid/Trans", 30);
			string code = null;
			Play.TapUntil("Screen1All/BaseAll/IssueButton", s => !string.IsNullOrEmpty(code = PlayerPreference.DeviceMoveCode), 600);
			Assert.False(string.IsNullOrEmpty(code));
			Assert.Equal(code, Play.ServerUser(dir, PlayerPreference.WoSID).GetProperty("DeviceMoveCode").GetString());
			Assert.Contains("Code \"[ff0000][b]" + code + "[/b][-]\"", Player.Screen());
		});
	}
}
