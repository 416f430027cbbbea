using Xunit;

// The single battle's hits: the game deals damage from its attack clips' events (the clip data the asset server ships),
// so the enemies that walk to the player's castle bring it down, and the lost battle offers to continue.
public class BattleWinTests
{
	[Fact]
	public void TheEnemiesHitsBringThePlayersCastleDownAndTheLossOffersToContinue()
	{
		Play.InTempDir("battlehits", dir =>
		{
			SceneSingleBattle battle = BattleTests.ToBattle(dir);
			CastleParameter mine = battle.Get<CastleManager>().GetCastleParameter(BattleSide.Player);
			Assert.Equal(mine.GetMaxHp(), mine.GetCurrentHp());
			Play.StepUntil(s => mine.GetCurrentHp() < mine.GetMaxHp(), 2400);
			Assert.True(mine.GetCurrentHp() < mine.GetMaxHp());
			string screen = Play.StepUntil(s => s.Contains("ContinueButton"), 2400);
			Assert.Equal(0, mine.GetCurrentHp());
			Assert.Contains("GiveupButton", screen);
		});
	}
}
