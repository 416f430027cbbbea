/// <summary>
/// Converts a battle event's code and its byte-keyed Photon payload into mirrored form when the
/// payload names the opposite side for the given actor number. The single static method copies the
/// Hashtable into an int-keyed dictionary and branches on the event code. Each branch reads a
/// BattleSide at a fixed payload index, or checks only for actor 2. It then may rename the code
/// through the ref parameter, insert an entry, swap two entries, overwrite one, or toggle a 0/1
/// flag. Every dictionary entry is then written back into the same table, so the caller sees both
/// the new code and the changed payload.
/// </summary>
public class PvpMultiBattleSharedLogic
{
	/// <summary>
	/// Works in place: eventCode is replaced through ref and table is updated, never replaced.
	/// actorNr is only compared with 1 and 2, so any other number leaves the code and all values as
	/// they were. Even then, every entry is still written back unchanged. Codes with no case behave
	/// the same way.
	/// </summary>
	public static void FlipEvent(int actorNr, ref PhotonManager.MultiBattleEventCode eventCode, ExitGames.Client.Photon.Hashtable table)
	{
		// Integer keys let insertEntry compute neighbouring indices with plain arithmetic (i - 1)
		// before the byte keys are restored at the end.
		System.Collections.Generic.Dictionary<int, object> dictionary = new System.Collections.Generic.Dictionary<int, object>();
		foreach (System.Collections.DictionaryEntry entry in table)
		{
			// Each key must be a boxed byte, because unboxing with (byte) throws
			// InvalidCastException for any other key type, even an int of the same value.
			dictionary[(int)((byte)entry.Key)] = entry.Value;
		}
		// Exchanges the values stored under two existing keys; the entry count stays the same. A
		// missing key makes the dictionary indexer throw.
		System.Action<int, int> swapEntries = delegate(int index1, int index2)
		{
			object value = dictionary[index1];
			dictionary[index1] = dictionary[index2];
			dictionary[index2] = value;
		};
		// True when the BattleSide stored at index belongs to the opposite actor: Enemys for actor
		// 1, Player for actor 2. For example, actor 2 with BattleSide.Player at index 7 gives
		// true. The stored value must be a boxed int, since (int) unboxing precedes the enum cast.
		System.Func<int, bool> isOpponentSide = (int index) => (actorNr == 1 && (BattleSide)(int)dictionary[index] == BattleSide.Enemys) || (actorNr == 2 && (BattleSide)(int)dictionary[index] == BattleSide.Player);
		// Shifts every entry from index upward by one key, then stores value at index. With keys
		// 0..5 (Count 6), insertEntry(1, 0) copies 5→6, 4→5, 3→4, 2→3 and 1→2, then sets 1 to 0.
		// The result has keys 0..6. This relies on keys 0..Count-1 being present, because each
		// step reads key i - 1.
		System.Action<int, object> insertEntry = delegate(int index, object value)
		{
			for (int i = dictionary.Count; i > index; i--)
			{
				dictionary[i] = dictionary[i - 1];
			}
			dictionary[index] = value;
		};
		// Every side check reads its index before any insert or swap runs, so the index refers to
		// the incoming layout. After insertEntry(1, 0) that same side value sits one key higher.
		switch (eventCode)
		{
		// Both codes map to EnemyTapForMove with the payload untouched. No case maps
		// EnemyTapForMove back, so this rename goes one way only.
		case PhotonManager.MultiBattleEventCode.MoveAfterOepnSkill:
		case PhotonManager.MultiBattleEventCode.TapForMove:
		{
			bool opponentSide = isOpponentSide(7);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyTapForMove;
			}
			break;
		}
		// Renames to the player-side code and inserts 0 at index 1. This pushes the old entries
		// 1.. up one key, so the side read at 5 ends up at 6 and the table gains one key.
		case PhotonManager.MultiBattleEventCode.AttackEnemyHeartMachineToAll:
		{
			bool opponentSide = isOpponentSide(5);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.AttackPlayerHeartMachineToAll;
				insertEntry(1, 0);
			}
			break;
		}
		// Handled like the case above and ends in the same code, so after the flip a receiver
		// cannot tell which of the two events it came from.
		case PhotonManager.MultiBattleEventCode.SwapStatusToAttackEnemyHeartMachineToAll:
		{
			bool opponentSide = isOpponentSide(5);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.AttackPlayerHeartMachineToAll;
				insertEntry(1, 0);
			}
			break;
		}
		// The payload length is kept. Index 2 is overwritten with 0 rather than shifted.
		case PhotonManager.MultiBattleEventCode.BuildStrayHeartToOthers:
		{
			bool opponentSide = isOpponentSide(7);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyBuildStrayHeartToOthers;
				dictionary[2] = 0;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DamageEnemyHeartMachineToOthers:
		{
			bool opponentSide = isOpponentSide(4);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DamagePlayerHeartMachineToOthers;
				insertEntry(1, 0);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.SummonToOthers:
		{
			bool opponentSide = isOpponentSide(3);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemySummonToOthers;
				// Overwrites index 3, the same slot just read as the side, with the int 1. The
				// outgoing payload therefore no longer carries the original side value.
				dictionary[3] = 1;
			}
			break;
		}
		// Renamed only; the payload is left as it came, unlike the summon case above.
		case PhotonManager.MultiBattleEventCode.PlayerSummonCompleteToOthers:
		{
			bool opponentSide = isOpponentSide(3);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemySummonCompleteToOthers;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PlayerUnitDeadToOthers:
		{
			bool opponentSide = isOpponentSide(3);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyUnitDeadToOthers;
			}
			break;
		}
		// Both attack codes collapse into AttackPlayerToAll, with a 0 inserted at index 1 as in
		// the heart-machine attack case.
		case PhotonManager.MultiBattleEventCode.AttackEnemyToAll:
		case PhotonManager.MultiBattleEventCode.CounterAttackEnemyToAll:
		{
			bool opponentSide = isOpponentSide(5);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.AttackPlayerToAll;
				insertEntry(1, 0);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.SwapStatusToAttackEnemyToAll:
		{
			bool opponentSide = isOpponentSide(5);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.AttackPlayerToAll;
				insertEntry(1, 0);
			}
			break;
		}
		// The only branch that reorders without adding: the values under keys 1 and 2 trade places
		// and the code becomes DamageEnemyToOthers.
		case PhotonManager.MultiBattleEventCode.GetDamageMod:
		{
			bool opponentSide = isOpponentSide(6);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DamageEnemyToOthers;
				swapEntries(1, 2);
			}
			break;
		}
		// TrailEnemy reads its side at 7. It ends in the same code as UpdateTrailTarget, but
		// inserts a single 0 at 1 instead of copied values.
		case PhotonManager.MultiBattleEventCode.TrailEnemy:
		{
			bool opponentSide = isOpponentSide(7);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.TrailPlayerToAll;
				insertEntry(1, 0);
			}
			break;
		}
		// Dead and DeadEnemyToOthers map to each other with the same index 2. Because the payload
		// is untouched, running the flip twice for the same actor returns the original code.
		case PhotonManager.MultiBattleEventCode.DeadEnemyToOthers:
		{
			bool opponentSide = isOpponentSide(2);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.Dead;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.Dead:
		{
			bool opponentSide = isOpponentSide(2);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DeadEnemyToOthers;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.OpenSkillToAll:
		{
			bool opponentSide = isOpponentSide(6);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.OpenSkillEnemyToAll;
			}
			break;
		}
		// A mirrored pair like Dead, read at index 6. The same back-and-forth property holds for
		// every Player/Enemy pair below that only renames.
		case PhotonManager.MultiBattleEventCode.DirectDamageEnemyToAll:
		{
			bool opponentSide = isOpponentSide(6);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DirectDamagePlayerToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DirectDamagePlayerToAll:
		{
			bool opponentSide = isOpponentSide(6);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DirectDamageEnemyToAll;
			}
			break;
		}
		// StayToAll and MoveToCenterForStayToAll rename one way into their Enemy forms; no case
		// maps those back.
		case PhotonManager.MultiBattleEventCode.StayToAll:
		{
			bool opponentSide = isOpponentSide(4);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyStayToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.MoveToCenterForStayToAll:
		{
			bool opponentSide = isOpponentSide(4);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyMoveToCenterForStayToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PlayerReviveToAll:
		{
			bool opponentSide = isOpponentSide(5);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyReviveToAll;
			}
			break;
		}
		// Reads the side at 3, renames to the player-castle code, then inserts 0 at 1. The
		// UnitDamage variant further down renames without inserting.
		case PhotonManager.MultiBattleEventCode.DamageEnemyCastleToOthers:
		{
			bool opponentSide = isOpponentSide(3);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DamagePlayerCastleToAll;
				insertEntry(1, 0);
			}
			break;
		}
		// Both castle attack codes read the side at 4 and become AttackPlayerCastleToAll with a 0
		// inserted at index 1.
		case PhotonManager.MultiBattleEventCode.AttackEnemyCastleToAll:
		{
			bool opponentSide = isOpponentSide(4);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.AttackPlayerCastleToAll;
				insertEntry(1, 0);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.SwapStatusToAttackEnemyCastleToAll:
		{
			bool opponentSide = isOpponentSide(4);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.AttackPlayerCastleToAll;
				insertEntry(1, 0);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.UnitDamageEnemyCastleToOthers:
		{
			bool opponentSide = isOpponentSide(3);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.UnitDamagePlayerCastleToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.UnitDamageEnemyHeartMachineToOthers:
		{
			bool opponentSide = isOpponentSide(4);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.UnitDamagePlayerHeartMachineToOthers;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.GainPlayerHeartToOthers:
		{
			bool opponentSide = isOpponentSide(3);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.GainEnemyHeartToOthers;
			}
			break;
		}
		// Copies are taken before inserting so that the shifts cannot change what is read. With
		// original keys 0..7, inserting the value of 1 at 2 gives 0,1,orig1,orig2..orig7.
		// Inserting the value of 6 at 3 then gives 0,1,orig1,orig6,orig2..orig7. Ten keys result.
		case PhotonManager.MultiBattleEventCode.UpdateTrailTarget:
		{
			bool opponentSide = isOpponentSide(7);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.TrailPlayerToAll;
				// Both entries must be boxed ints here, or the unboxing cast throws.
				int value = (int)dictionary[1];
				int value2 = (int)dictionary[6];
				insertEntry(2, value);
				insertEntry(3, value2);
			}
			break;
		}
		// The HP recovery pair reads its side at 8 and swaps the Player and Enemy names in both
		// directions.
		case PhotonManager.MultiBattleEventCode.PlayerHpRecoveryToAll:
		{
			bool opponentSide = isOpponentSide(8);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyHpRecoveryToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.EnemyHpRecoveryToAll:
		{
			bool opponentSide = isOpponentSide(8);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PlayerHpRecoveryToAll;
			}
			break;
		}
		// From here through the unit heal pair, every case reads the side at index 9 and swaps the
		// Player/Enemy half of the name. The payload is never touched.
		case PhotonManager.MultiBattleEventCode.RemoveEnemyBuffToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.RemovePlayerBuffToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.RemovePlayerBuffToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.RemoveEnemyBuffToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.RemoveEnemyDebuffToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.RemovePlayerDebuffToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.RemovePlayerDebuffToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.RemoveEnemyDebuffToAll;
			}
			break;
		}
		// Each buff kind (power, run speed, defense, summon speed, invincible) has a Player code
		// and an Enemy code that map onto each other.
		case PhotonManager.MultiBattleEventCode.BuffPlayerPowerUpToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffEnemyPowerUpToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuffEnemyPowerUpToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffPlayerPowerUpToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuffPlayerRunSpeedUpToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffEnemyRunSpeedUpToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuffEnemyRunSpeedUpToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffPlayerRunSpeedUpToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuffPlayerDefenseUpToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffEnemyDefenseUpToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuffEnemyDefenseUpToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffPlayerDefenseUpToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuffPlayerSummonSpeedUpToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffEnemySummonSpeedUpToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuffEnemySummonSpeedUpToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffPlayerSummonSpeedUpToAll;
			}
			break;
		}
		// The debuff kinds mirror the buff block: a Player/Enemy pair per kind, each turning into
		// the other.
		case PhotonManager.MultiBattleEventCode.DebuffPlayerPowerDownToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DebuffEnemyPowerDownToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DebuffEnemyPowerDownToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DebuffPlayerPowerDownToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DebuffPlayerRunSpeedDownToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DebuffEnemyRunSpeedDownToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DebuffEnemyRunSpeedDownToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DebuffPlayerRunSpeedDownToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DebuffPlayerDefenseDownToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DebuffEnemyDefenseDownToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DebuffEnemyDefenseDownToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DebuffPlayerDefenseDownToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DebuffPlayerSummonSpeedDownToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DebuffEnemySummonSpeedDownToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DebuffEnemySummonSpeedDownToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DebuffPlayerSummonSpeedDownToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuffPlayerInvincibleToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffEnemyInvincibleToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuffEnemyInvincibleToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffPlayerInvincibleToAll;
			}
			break;
		}
		// Poison application is a two-way pair at index 9. Poison damage below is one-way and
		// reads index 7.
		case PhotonManager.MultiBattleEventCode.PoisonEnemyToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PoisonPlayerToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PoisonPlayerToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PoisonEnemyToAll;
			}
			break;
		}
		// Maps to PoisonDamageToOthers. No case turns that code back into the Player form.
		case PhotonManager.MultiBattleEventCode.PoisonDamagePlayerToOthers:
		{
			bool opponentSide = isOpponentSide(7);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PoisonDamageToOthers;
			}
			break;
		}
		// The Pandora stat-change codes (defense, attack, run speed, summon speed) each form a
		// two-way Player/Enemy pair.
		case PhotonManager.MultiBattleEventCode.PandoraPlayerDefenseChangeToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PandoraEnemyDefenseChangeToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PandoraEnemyDefenseChangeToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PandoraPlayerDefenseChangeToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PandoraPlayerAttackChangeToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PandoraEnemyAttackChangeToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PandoraEnemyAttackChangeToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PandoraPlayerAttackChangeToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PandoraPlayerRunSpeedChangeToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PandoraEnemyRunSpeedChangeToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PandoraEnemyRunSpeedChangeToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PandoraPlayerRunSpeedChangeToAll;
			}
			break;
		}
		// The heart change pairs, including the Increase variant, follow the same two-way rename
		// at index 9.
		case PhotonManager.MultiBattleEventCode.ChangePlayerHeartToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.ChangeEnemyHeartToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.ChangeEnemyHeartToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.ChangePlayerHeartToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PandoraPlayerSummonSpeedChangeToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PandoraEnemySummonSpeedChangeToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PandoraEnemySummonSpeedChangeToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PandoraPlayerSummonSpeedChangeToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.ChangePlayerHeartIncreaseToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.ChangeEnemyHeartIncreaseToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.ChangeEnemyHeartIncreaseToAll:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.ChangePlayerHeartIncreaseToAll;
			}
			break;
		}
		// The unit direct-damage and heal pairs are the last index-9 group; they mirror each other
		// without payload changes.
		case PhotonManager.MultiBattleEventCode.PlayerUnitDirectDamageToOthers:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyUnitDirectDamageToOthers;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.EnemyUnitDirectDamageToOthers:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PlayerUnitDirectDamageToOthers;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PlayerUnitHealToOthers:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyUnitHealToOthers;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.EnemyUnitHealToOthers:
		{
			bool opponentSide = isOpponentSide(9);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PlayerUnitHealToOthers;
			}
			break;
		}
		// The castle direct-damage and direct-recovery pairs read the side at index 7 and rename
		// in both directions.
		case PhotonManager.MultiBattleEventCode.DirectDamagePlayerCastleToAll:
		{
			bool opponentSide = isOpponentSide(7);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DirectDamageEnemyCastleToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DirectDamageEnemyCastleToAll:
		{
			bool opponentSide = isOpponentSide(7);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DirectDamagePlayerCastleToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DirectRecoveryPlayerCastleToAll:
		{
			bool opponentSide = isOpponentSide(7);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DirectRecoveryEnemyCastleToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DirectRecoveryEnemyCastleToAll:
		{
			bool opponentSide = isOpponentSide(7);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DirectRecoveryPlayerCastleToAll;
			}
			break;
		}
		// The flag-toggle cases never rename the event and do not read a side. They act only when
		// actorNr is 2, and actor 1's payload passes through unchanged.
		case PhotonManager.MultiBattleEventCode.PauseBuildHeartToOthers:
		{
			bool fromSecondActor = actorNr == 2;
			if (fromSecondActor)
			{
				// Any nonzero value becomes 0 and 0 becomes 1; for example, 5 turns into 0. The
				// value at 2 must be a boxed int.
				dictionary[2] = (((int)dictionary[2] != 0) ? 0 : 1);
			}
			break;
		}
		// This case and TapHeartMachine02ToAll both toggle index 5; EnemyCastleTap02ToAll uses 4.
		case PhotonManager.MultiBattleEventCode.EnemyTap02ToAll:
		{
			bool fromSecondActor = actorNr == 2;
			if (fromSecondActor)
			{
				dictionary[5] = (((int)dictionary[5] != 0) ? 0 : 1);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.EnemyCastleTap02ToAll:
		{
			bool fromSecondActor = actorNr == 2;
			if (fromSecondActor)
			{
				dictionary[4] = (((int)dictionary[4] != 0) ? 0 : 1);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.TapHeartMachine02ToAll:
		{
			bool fromSecondActor = actorNr == 2;
			if (fromSecondActor)
			{
				dictionary[5] = (((int)dictionary[5] != 0) ? 0 : 1);
			}
			break;
		}
		// The stray-heart tap toggles index 7, the highest flag index among the toggle cases.
		case PhotonManager.MultiBattleEventCode.StrayHeartTap01ToAll:
		{
			bool fromSecondActor = actorNr == 2;
			if (fromSecondActor)
			{
				dictionary[7] = (((int)dictionary[7] != 0) ? 0 : 1);
			}
			break;
		}
		// The heart-machine build-complete and destroy events both toggle the flag at index 3.
		case PhotonManager.MultiBattleEventCode.HeartMachineBuildCompleteToOthers:
		{
			bool fromSecondActor = actorNr == 2;
			if (fromSecondActor)
			{
				dictionary[3] = (((int)dictionary[3] != 0) ? 0 : 1);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.HeartMachineDestroyToOthers:
		{
			bool fromSecondActor = actorNr == 2;
			if (fromSecondActor)
			{
				dictionary[3] = (((int)dictionary[3] != 0) ? 0 : 1);
			}
			break;
		}
		// GoBackWard is the only rename case after the toggle group; it reads the side at 6 and
		// renames one way.
		case PhotonManager.MultiBattleEventCode.GoBackWard:
		{
			bool opponentSide = isOpponentSide(6);
			if (opponentSide)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyGoBackWard;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.TapEvent:
		{
			bool fromSecondActor = actorNr == 2;
			if (fromSecondActor)
			{
				dictionary[2] = (((int)dictionary[2] != 0) ? 0 : 1);
			}
			break;
		}
		// WaitStartTrail toggles index 6 for actor 2, the same way as the other flags.
		case PhotonManager.MultiBattleEventCode.WaitStartTrail:
		{
			bool fromSecondActor = actorNr == 2;
			if (fromSecondActor)
			{
				dictionary[6] = (((int)dictionary[6] != 0) ? 0 : 1);
			}
			break;
		}
		}
		// Every entry is written back, including any key that insertEntry appended. Existing keys
		// are overwritten and nothing is removed, so the table ends with the flipped layout.
		foreach (System.Collections.Generic.KeyValuePair<int, object> keyValuePair in dictionary)
		{
			// Keys go back to byte, which restores the key type read at the start.
			table[(byte)keyValuePair.Key] = keyValuePair.Value;
		}
	}
}
