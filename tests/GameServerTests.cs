using System.IO;
using System.Reflection;
using Xunit;

// The game's own request path (ServerConnectManager → RequestClient) against the game server stand-in on loopback:
// url-safe base64 of Blowfish over the MiniJSON sections out, Blowfish over JSON back, and a server error in params.
public class GameServerTests
{
	// The server lost its users (its data folder is new) while the game keeps its ids: the server cannot open the
	// signing request (it is under a token it does not know) and answers errorCode a001-0002 in params; the game stops
	// its start-up and hands its error dialog the code with the support and reset choices.
	[Fact]
	public void AnUnknownUserGetsTheServersErrorInTheGamesDialog()
	{
		Play.InTempDir("server", dir =>
		{
			Play.AtTitle(dir);
			Player.Stop();
			Directory.Delete(Path.Combine(dir, "serverdata"), true);

			Play.Start(dir);
			FieldInfo shown = typeof(MessageBoxManager).GetField("m_msgData", BindingFlags.Instance | BindingFlags.NonPublic);
			MessageBoxManager.MsgData dialog = null;
			for (int i = 0; i < 3000 && dialog == null; i += 10)
			{
				Player.Step(10);
				MessageBoxManager box = Toolbox.Get<MessageBoxManager>();
				dialog = box != null ? (MessageBoxManager.MsgData)shown.GetValue(box) : null;
			}

			Assert.NotNull(dialog);
			Assert.Equal("a001-0002", Toolbox.Get<ServerConnectManager>().CatchErrorCode);
			// The text names the code where the text table has the game's message format (it may hold only the key).
			GarbezaSystemText texts = Toolbox.Get<GarbezaSystemText>();
			Assert.Equal(string.Format(texts.GetText("txt_error_05"), texts.GetText("txt_server_0014"), "a001-0002"), dialog.Text);
			Assert.Equal(texts.GetText("txt_error_02"), dialog.TitleText);
			Assert.Equal(2, dialog.BtnActs.Length);
			Assert.Equal(texts.GetText("txt_sys_0022"), dialog.BtnActs[1].BtnName);
			// The box opens over the stopped start-up and shows the text.
			Player.Step(30);
			Assert.True(Toolbox.Get<MessageBoxManager>().IsOpen);
			string screen = Player.Screen();
			Assert.StartsWith("scene -", screen);
			Assert.Contains("AnchorMessageBox", screen);
			Assert.Contains("\"" + dialog.Text.Replace("\n", "\\n") + "\"", screen);
		});
	}
}
