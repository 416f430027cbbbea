/// <summary>
/// A weapon's kind, read from the second part of its model id (MultiBattleSharedLogic.GetWeaponType).
/// None is 0: no weapon, and the common animations; Non marks a weapon-less resource set.
/// </summary>
public enum WeaponType
{
	None = 0,
	Sword,
	Lance,
	Hammer,
	Bow,
	Gun,
	Wand,
	Non,
}
