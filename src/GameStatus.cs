/// <summary>
/// Fifteen game states numbered 0 to 14 in declaration order; Init is 0 and the default.
/// </summary>
public enum GameStatus
{
	Init,
	Stay,
	Battle,
	Pause,
	FinishBattle,
	BattleWin,
	BattleWinAfter,
	BattleLose,
	GiveUp,
	End,
	HostDisconnected,
	WaitContinue,
	WaitGuestCompleteContinue,
	WaitPvPRematch,
	ConversationEvent
}
