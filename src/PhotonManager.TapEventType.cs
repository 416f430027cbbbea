/*
 * Declares, inside the PhotonManager partial class, fifteen tap event kinds grouped by what was
 * tapped (map, heart machine, stray heart, enemy, enemy castle), plus DoTapEffect.
 */
using Photon;
using ExitGames.Client.Photon;

/// <summary>
/// Photonに関するAPi達
/// </summary>
public partial class PhotonManager
{
	public enum TapEventType
	{
		DoTapMapEventBase01,
		DoTapMapEventBase02,
		DoTapMapEventBase03,
		DoTapHeartMachineEventBase01,
		DoTapHeartMachineEventBase02,
		DoTapHeartMachineEventBase03,
		DoTapStrayHeartEventBase01,
		DoTapStrayHeartEventBase02,
		DoTapEnemyEventBase01,
		DoTapEnemyEventBase02,
		DoTapEnemyEventBase03,
		DoTapEnemyCastleEventBase01,
		DoTapEnemyCastleEventBase02,
		DoTapEnemyCastleEventBase03,
		DoTapEffect
	}
}
