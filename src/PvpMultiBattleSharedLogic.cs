/// <summary>
/// Mirrors a battle event received from the other client into the local point of view, by renaming
/// player/enemy events and reshaping their payload.
/// </summary>
public class PvpMultiBattleSharedLogic
{
	/// <summary>
	/// Rewrites eventCode in place and writes payload changes back into table; table keys are
	/// expected to be bytes and side values ints castable to BattleSide.
	/// </summary>
	public static void FlipEvent(int actorNr, ref PhotonManager.MultiBattleEventCode eventCode, ExitGames.Client.Photon.Hashtable table)
	{
		// Payload is copied into an int-keyed dictionary so entries can be shifted and swapped by
		// position before being written back.
		System.Collections.Generic.Dictionary<int, object> dictionary = new System.Collections.Generic.Dictionary<int, object>();
		foreach (System.Collections.DictionaryEntry entry in table)
		{
			// The unbox to byte throws InvalidCastException if any key in table is not a byte.
			dictionary[(int)((byte)entry.Key)] = entry.Value;
		}
		// Exchanges two payload positions; both keys must already exist or the indexer throws
		// KeyNotFoundException.
		System.Action<int, int> swapEntries = delegate(int index1, int index2)
		{
			object value = dictionary[index1];
			dictionary[index1] = dictionary[index2];
			dictionary[index2] = value;
		};
		// True when the side stored at the given index belongs to the sender's opponent: Enemys
		// for actor 1, Player for actor 2. Any other actorNr always yields false, so the event
		// passes through unchanged. The index differs per event code and must match that event's
		// payload layout.
		System.Func<int, bool> isOpponentSide = (int index) => (actorNr == 1 && (BattleSide)(int)dictionary[index] == BattleSide.Enemys) || (actorNr == 2 && (BattleSide)(int)dictionary[index] == BattleSide.Player);
		// Shifts every entry at or after index up by one, then stores value at index. It relies on
		// keys being contiguous from 0; with Count 5 and index 1, keys 4..1 move to 5..2 and value
		// lands at 1.
		System.Action<int, object> insertEntry = delegate(int index, object value)
		{
			// Walking downward from Count keeps each entry from being overwritten before it has
			// been moved.
			for (int i = dictionary.Count; i > index; i--)
			{
				dictionary[i] = dictionary[i - 1];
			}
			dictionary[index] = value;
		};
		// Events with no case here are written back unchanged apart from the byte-key round trip.
		switch (eventCode)
		{
		case PhotonManager.MultiBattleEventCode.MoveAfterOepnSkill:
		case PhotonManager.MultiBattleEventCode.TapForMove:
		{
			// The side check reads the payload before any change, so the index refers to the
			// sender's layout.
			bool flag = isOpponentSide(7);
			if (flag)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyTapForMove;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.AttackEnemyHeartMachineToAll:
		{
			bool flag2 = isOpponentSide(5);
			if (flag2)
			{
				eventCode = PhotonManager.MultiBattleEventCode.AttackPlayerHeartMachineToAll;
				// The player-side event expects an extra leading value, so a 0 is inserted at
				// position 1 and every later entry moves up by one.
				insertEntry(1, 0);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.SwapStatusToAttackEnemyHeartMachineToAll:
		{
			bool flag3 = isOpponentSide(5);
			if (flag3)
			{
				eventCode = PhotonManager.MultiBattleEventCode.AttackPlayerHeartMachineToAll;
				insertEntry(1, 0);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuildStrayHeartToOthers:
		{
			bool flag4 = isOpponentSide(7);
			if (flag4)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyBuildStrayHeartToOthers;
				// Position 2 is forced to 0 in the enemy form of this event.
				dictionary[2] = 0;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DamageEnemyHeartMachineToOthers:
		{
			bool flag5 = isOpponentSide(4);
			if (flag5)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DamagePlayerHeartMachineToOthers;
				insertEntry(1, 0);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.SummonToOthers:
		{
			bool flag6 = isOpponentSide(3);
			if (flag6)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemySummonToOthers;
				// Position 3 is the same slot that was just checked for side; it is overwritten
				// with 1 after the check.
				dictionary[3] = 1;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PlayerSummonCompleteToOthers:
		{
			bool flag7 = isOpponentSide(3);
			if (flag7)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemySummonCompleteToOthers;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PlayerUnitDeadToOthers:
		{
			bool flag8 = isOpponentSide(3);
			if (flag8)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyUnitDeadToOthers;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.AttackEnemyToAll:
		case PhotonManager.MultiBattleEventCode.CounterAttackEnemyToAll:
		{
			bool flag9 = isOpponentSide(5);
			if (flag9)
			{
				eventCode = PhotonManager.MultiBattleEventCode.AttackPlayerToAll;
				insertEntry(1, 0);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.SwapStatusToAttackEnemyToAll:
		{
			bool flag10 = isOpponentSide(5);
			if (flag10)
			{
				eventCode = PhotonManager.MultiBattleEventCode.AttackPlayerToAll;
				insertEntry(1, 0);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.GetDamageMod:
		{
			bool flag11 = isOpponentSide(6);
			if (flag11)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DamageEnemyToOthers;
				// The damage event carries positions 1 and 2 in the opposite order from the
				// received one, so they are exchanged.
				swapEntries(1, 2);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.TrailEnemy:
		{
			bool flag12 = isOpponentSide(7);
			if (flag12)
			{
				eventCode = PhotonManager.MultiBattleEventCode.TrailPlayerToAll;
				// As with the other attack events, a 0 at position 1 shifts the rest of the
				// payload up by one.
				insertEntry(1, 0);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DeadEnemyToOthers:
		{
			bool flag13 = isOpponentSide(2);
			// Dead and DeadEnemyToOthers map onto each other, so a mirrored event maps back to its
			// original name.
			if (flag13)
			{
				eventCode = PhotonManager.MultiBattleEventCode.Dead;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.Dead:
		{
			bool flag14 = isOpponentSide(2);
			if (flag14)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DeadEnemyToOthers;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.OpenSkillToAll:
		{
			bool flag15 = isOpponentSide(6);
			if (flag15)
			{
				eventCode = PhotonManager.MultiBattleEventCode.OpenSkillEnemyToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DirectDamageEnemyToAll:
		{
			bool flag16 = isOpponentSide(6);
			if (flag16)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DirectDamagePlayerToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DirectDamagePlayerToAll:
		{
			bool flag17 = isOpponentSide(6);
			if (flag17)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DirectDamageEnemyToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.StayToAll:
		{
			bool flag18 = isOpponentSide(4);
			if (flag18)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyStayToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.MoveToCenterForStayToAll:
		{
			bool flag19 = isOpponentSide(4);
			if (flag19)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyMoveToCenterForStayToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PlayerReviveToAll:
		{
			bool flag20 = isOpponentSide(5);
			if (flag20)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyReviveToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DamageEnemyCastleToOthers:
		{
			bool flag21 = isOpponentSide(3);
			if (flag21)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DamagePlayerCastleToAll;
				// Position 3 was checked before the insert; after insertEntry that value sits at
				// position 4.
				insertEntry(1, 0);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.AttackEnemyCastleToAll:
		{
			bool flag22 = isOpponentSide(4);
			if (flag22)
			{
				eventCode = PhotonManager.MultiBattleEventCode.AttackPlayerCastleToAll;
				insertEntry(1, 0);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.SwapStatusToAttackEnemyCastleToAll:
		{
			bool flag23 = isOpponentSide(4);
			if (flag23)
			{
				eventCode = PhotonManager.MultiBattleEventCode.AttackPlayerCastleToAll;
				insertEntry(1, 0);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.UnitDamageEnemyCastleToOthers:
		{
			bool flag24 = isOpponentSide(3);
			if (flag24)
			{
				eventCode = PhotonManager.MultiBattleEventCode.UnitDamagePlayerCastleToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.UnitDamageEnemyHeartMachineToOthers:
		{
			bool flag25 = isOpponentSide(4);
			if (flag25)
			{
				eventCode = PhotonManager.MultiBattleEventCode.UnitDamagePlayerHeartMachineToOthers;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.GainPlayerHeartToOthers:
		{
			bool flag26 = isOpponentSide(3);
			if (flag26)
			{
				eventCode = PhotonManager.MultiBattleEventCode.GainEnemyHeartToOthers;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.UpdateTrailTarget:
		{
			bool flag27 = isOpponentSide(7);
			if (flag27)
			{
				eventCode = PhotonManager.MultiBattleEventCode.TrailPlayerToAll;
				// Both values are read before either insert, because each insert shifts the keys
				// that follow.
				int value = (int)dictionary[1];
				int value2 = (int)dictionary[6];
				// Inserting at 2 moves the old entry 6 to 7, so the second insert at 3 must use
				// the saved value2 rather than reading the dictionary again.
				insertEntry(2, value);
				insertEntry(3, value2);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PlayerHpRecoveryToAll:
		{
			// Paired cases like this and the next one map each name onto the other, so applying
			// the mapping twice restores the original code.
			bool flag28 = isOpponentSide(8);
			if (flag28)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyHpRecoveryToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.EnemyHpRecoveryToAll:
		{
			bool flag29 = isOpponentSide(8);
			if (flag29)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PlayerHpRecoveryToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.RemoveEnemyBuffToAll:
		{
			bool flag30 = isOpponentSide(9);
			if (flag30)
			{
				eventCode = PhotonManager.MultiBattleEventCode.RemovePlayerBuffToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.RemovePlayerBuffToAll:
		{
			bool flag31 = isOpponentSide(9);
			if (flag31)
			{
				eventCode = PhotonManager.MultiBattleEventCode.RemoveEnemyBuffToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.RemoveEnemyDebuffToAll:
		{
			bool flag32 = isOpponentSide(9);
			if (flag32)
			{
				eventCode = PhotonManager.MultiBattleEventCode.RemovePlayerDebuffToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.RemovePlayerDebuffToAll:
		{
			bool flag33 = isOpponentSide(9);
			if (flag33)
			{
				eventCode = PhotonManager.MultiBattleEventCode.RemoveEnemyDebuffToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuffPlayerPowerUpToAll:
		{
			bool flag34 = isOpponentSide(9);
			if (flag34)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffEnemyPowerUpToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuffEnemyPowerUpToAll:
		{
			bool flag35 = isOpponentSide(9);
			if (flag35)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffPlayerPowerUpToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuffPlayerRunSpeedUpToAll:
		{
			bool flag36 = isOpponentSide(9);
			if (flag36)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffEnemyRunSpeedUpToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuffEnemyRunSpeedUpToAll:
		{
			bool flag37 = isOpponentSide(9);
			if (flag37)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffPlayerRunSpeedUpToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuffPlayerDefenseUpToAll:
		{
			bool flag38 = isOpponentSide(9);
			if (flag38)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffEnemyDefenseUpToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuffEnemyDefenseUpToAll:
		{
			bool flag39 = isOpponentSide(9);
			if (flag39)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffPlayerDefenseUpToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuffPlayerSummonSpeedUpToAll:
		{
			bool flag40 = isOpponentSide(9);
			if (flag40)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffEnemySummonSpeedUpToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuffEnemySummonSpeedUpToAll:
		{
			bool flag41 = isOpponentSide(9);
			if (flag41)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffPlayerSummonSpeedUpToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DebuffPlayerPowerDownToAll:
		{
			bool flag42 = isOpponentSide(9);
			if (flag42)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DebuffEnemyPowerDownToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DebuffEnemyPowerDownToAll:
		{
			bool flag43 = isOpponentSide(9);
			if (flag43)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DebuffPlayerPowerDownToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DebuffPlayerRunSpeedDownToAll:
		{
			bool flag44 = isOpponentSide(9);
			if (flag44)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DebuffEnemyRunSpeedDownToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DebuffEnemyRunSpeedDownToAll:
		{
			bool flag45 = isOpponentSide(9);
			if (flag45)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DebuffPlayerRunSpeedDownToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DebuffPlayerDefenseDownToAll:
		{
			bool flag46 = isOpponentSide(9);
			if (flag46)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DebuffEnemyDefenseDownToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DebuffEnemyDefenseDownToAll:
		{
			bool flag47 = isOpponentSide(9);
			if (flag47)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DebuffPlayerDefenseDownToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DebuffPlayerSummonSpeedDownToAll:
		{
			bool flag48 = isOpponentSide(9);
			if (flag48)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DebuffEnemySummonSpeedDownToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DebuffEnemySummonSpeedDownToAll:
		{
			bool flag49 = isOpponentSide(9);
			if (flag49)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DebuffPlayerSummonSpeedDownToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuffPlayerInvincibleToAll:
		{
			bool flag50 = isOpponentSide(9);
			if (flag50)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffEnemyInvincibleToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.BuffEnemyInvincibleToAll:
		{
			bool flag51 = isOpponentSide(9);
			if (flag51)
			{
				eventCode = PhotonManager.MultiBattleEventCode.BuffPlayerInvincibleToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PoisonEnemyToAll:
		{
			bool flag52 = isOpponentSide(9);
			if (flag52)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PoisonPlayerToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PoisonPlayerToAll:
		{
			bool flag53 = isOpponentSide(9);
			if (flag53)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PoisonEnemyToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PoisonDamagePlayerToOthers:
		{
			bool flag54 = isOpponentSide(7);
			if (flag54)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PoisonDamageToOthers;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PandoraPlayerDefenseChangeToAll:
		{
			bool flag55 = isOpponentSide(9);
			if (flag55)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PandoraEnemyDefenseChangeToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PandoraEnemyDefenseChangeToAll:
		{
			bool flag56 = isOpponentSide(9);
			if (flag56)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PandoraPlayerDefenseChangeToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PandoraPlayerAttackChangeToAll:
		{
			bool flag57 = isOpponentSide(9);
			if (flag57)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PandoraEnemyAttackChangeToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PandoraEnemyAttackChangeToAll:
		{
			bool flag58 = isOpponentSide(9);
			if (flag58)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PandoraPlayerAttackChangeToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PandoraPlayerRunSpeedChangeToAll:
		{
			bool flag59 = isOpponentSide(9);
			if (flag59)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PandoraEnemyRunSpeedChangeToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PandoraEnemyRunSpeedChangeToAll:
		{
			bool flag60 = isOpponentSide(9);
			if (flag60)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PandoraPlayerRunSpeedChangeToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.ChangePlayerHeartToAll:
		{
			bool flag61 = isOpponentSide(9);
			if (flag61)
			{
				eventCode = PhotonManager.MultiBattleEventCode.ChangeEnemyHeartToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.ChangeEnemyHeartToAll:
		{
			bool flag62 = isOpponentSide(9);
			if (flag62)
			{
				eventCode = PhotonManager.MultiBattleEventCode.ChangePlayerHeartToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PandoraPlayerSummonSpeedChangeToAll:
		{
			bool flag63 = isOpponentSide(9);
			if (flag63)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PandoraEnemySummonSpeedChangeToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PandoraEnemySummonSpeedChangeToAll:
		{
			bool flag64 = isOpponentSide(9);
			if (flag64)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PandoraPlayerSummonSpeedChangeToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.ChangePlayerHeartIncreaseToAll:
		{
			bool flag65 = isOpponentSide(9);
			if (flag65)
			{
				eventCode = PhotonManager.MultiBattleEventCode.ChangeEnemyHeartIncreaseToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.ChangeEnemyHeartIncreaseToAll:
		{
			bool flag66 = isOpponentSide(9);
			if (flag66)
			{
				eventCode = PhotonManager.MultiBattleEventCode.ChangePlayerHeartIncreaseToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PlayerUnitDirectDamageToOthers:
		{
			bool flag67 = isOpponentSide(9);
			if (flag67)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyUnitDirectDamageToOthers;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.EnemyUnitDirectDamageToOthers:
		{
			bool flag68 = isOpponentSide(9);
			if (flag68)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PlayerUnitDirectDamageToOthers;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PlayerUnitHealToOthers:
		{
			bool flag69 = isOpponentSide(9);
			if (flag69)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyUnitHealToOthers;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.EnemyUnitHealToOthers:
		{
			bool flag70 = isOpponentSide(9);
			if (flag70)
			{
				eventCode = PhotonManager.MultiBattleEventCode.PlayerUnitHealToOthers;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DirectDamagePlayerCastleToAll:
		{
			bool flag71 = isOpponentSide(7);
			if (flag71)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DirectDamageEnemyCastleToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DirectDamageEnemyCastleToAll:
		{
			bool flag72 = isOpponentSide(7);
			if (flag72)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DirectDamagePlayerCastleToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DirectRecoveryPlayerCastleToAll:
		{
			bool flag73 = isOpponentSide(7);
			if (flag73)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DirectRecoveryEnemyCastleToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.DirectRecoveryEnemyCastleToAll:
		{
			bool flag74 = isOpponentSide(7);
			if (flag74)
			{
				eventCode = PhotonManager.MultiBattleEventCode.DirectRecoveryPlayerCastleToAll;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.PauseBuildHeartToOthers:
		{
			// These toggle events are mirrored by actor number alone, not by a side field: only
			// events from actor 2 are flipped.
			bool flag75 = actorNr == 2;
			if (flag75)
			{
				// Any nonzero value becomes 0 and 0 becomes 1, so a value of 2 does not survive a
				// round trip.
				dictionary[2] = (((int)dictionary[2] != 0) ? 0 : 1);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.EnemyTap02ToAll:
		{
			bool flag76 = actorNr == 2;
			if (flag76)
			{
				dictionary[5] = (((int)dictionary[5] != 0) ? 0 : 1);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.EnemyCastleTap02ToAll:
		{
			bool flag77 = actorNr == 2;
			if (flag77)
			{
				dictionary[4] = (((int)dictionary[4] != 0) ? 0 : 1);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.TapHeartMachine02ToAll:
		{
			bool flag78 = actorNr == 2;
			if (flag78)
			{
				dictionary[5] = (((int)dictionary[5] != 0) ? 0 : 1);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.StrayHeartTap01ToAll:
		{
			bool flag79 = actorNr == 2;
			if (flag79)
			{
				dictionary[7] = (((int)dictionary[7] != 0) ? 0 : 1);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.HeartMachineBuildCompleteToOthers:
		{
			bool flag80 = actorNr == 2;
			if (flag80)
			{
				dictionary[3] = (((int)dictionary[3] != 0) ? 0 : 1);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.HeartMachineDestroyToOthers:
		{
			bool flag81 = actorNr == 2;
			if (flag81)
			{
				dictionary[3] = (((int)dictionary[3] != 0) ? 0 : 1);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.GoBackWard:
		{
			bool flag82 = isOpponentSide(6);
			if (flag82)
			{
				eventCode = PhotonManager.MultiBattleEventCode.EnemyGoBackWard;
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.TapEvent:
		{
			bool flag83 = actorNr == 2;
			if (flag83)
			{
				dictionary[2] = (((int)dictionary[2] != 0) ? 0 : 1);
			}
			break;
		}
		case PhotonManager.MultiBattleEventCode.WaitStartTrail:
		{
			bool flag84 = actorNr == 2;
			if (flag84)
			{
				dictionary[6] = (((int)dictionary[6] != 0) ? 0 : 1);
			}
			break;
		}
		}
		// Every entry is written back, including ones added by insertEntry; keys above 255 would
		// wrap when cast to byte.
		foreach (System.Collections.Generic.KeyValuePair<int, object> keyValuePair in dictionary)
		{
			// Existing keys are overwritten rather than removed, so the table keeps every original
			// entry.
			table[(byte)keyValuePair.Key] = keyValuePair.Value;
		}
	}
}
