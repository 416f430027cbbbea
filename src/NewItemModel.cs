using UnityEngine;

/// <summary>
/// The 3D models the result screen shows for one newly got item: a weapon (with its arrow for a bow)
/// and its unit, or a character wearing a costume.
/// </summary>
public class NewItemModel
{
	public GameObject WeaponModel { get; set; }
	public GameObject SubWeaponModel { get; set; }
	public GameObject UnitModel { get; set; }
	public UnitAnimationPlayer UnitAnim { get; set; }
	public ModelBean CharaModel { get; set; }
	public CharacterAnimationPlayer CharaAnim { get; set; }
}
