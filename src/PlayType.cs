/// <summary>
/// The mode of play. The number is sent to the server as playType and read back from it;
/// Solo is 0 (SceneMultiBattle tests NowPlayType != 0 for a connected game), and the three
/// multi modes follow in BattleMode's order. Single, Story and SingleStory are the names the
/// battle and the server replies give the one-player game that the party screen sets as Solo.
/// </summary>
public enum PlayType
{
	Solo = 0,
	MultiCoop,
	MultiPvp,
	MultiGvg,
	Single = Solo,
	Story = Solo,
	SingleStory = Solo,
}
