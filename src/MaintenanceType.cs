/// <summary>
/// Kind of maintenance of the maintenance reply (mainteType): all of the game (reply plain or
/// encrypted) or a part of it.
/// </summary>
public enum MaintenanceType
{
	NonEncryptedAll = 0,
	EncryptedAll = 1,
	Portition = 2,
}
