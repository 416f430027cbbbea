using System.Text.Json;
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

			// Continue: battleContinueRuby charges its rubies on the server's user, and the battle loads again with the
			// enemy castle's HP as the loss left it.
			int rubies = StaticGameVarbs.PlayerUserStatus.Ruby, price = StaticGameVarbs.ServiceStatus.ContinueRubyPrice;
			int theirs = battle.Get<CastleManager>().GetCastleParameter(BattleSide.Enemys).GetCurrentHp();
			Play.Tap("ContinueButton");
			SceneSingleBattle again = null;
			Play.StepUntil(s => (again = Toolbox.Get<SceneManager>().CurrentScene as SceneSingleBattle) != battle && again != null
				&& again.GetGameState() == GameStatus.Battle, 3000);
			Assert.NotSame(battle, again);
			Assert.Equal(GameStatus.Battle, again.GetGameState());
			Assert.True(StaticGameVarbs.BattleContinue.IsContinued);
			Assert.Equal(theirs, again.Get<CastleManager>().GetCastleParameter(BattleSide.Enemys).GetCurrentHp());
			mine = again.Get<CastleManager>().GetCastleParameter(BattleSide.Player);
			Assert.Equal(mine.GetMaxHp(), mine.GetCurrentHp());
			JsonElement user = Play.ServerUser(dir, PlayerPreference.WoSID);
			Assert.Equal(rubies - price, user.GetProperty("FreeRuby").GetInt32() + user.GetProperty("ChargeRuby").GetInt32());
			Assert.Equal(rubies - price, StaticGameVarbs.PlayerUserStatus.Ruby);
			Assert.Equal(StaticGameVarbs.InBattleToken, user.GetProperty("Battle").GetProperty("Token").GetString());
		});
	}
}
