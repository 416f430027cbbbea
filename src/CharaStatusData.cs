/// <summary>
/// Everything about one character as a player owns or meets it: the character, its weapon and
/// the weapon's unit (soldier), its costume, its skill and the user it belongs to.
/// </summary>
public class CharaStatusData
{
	public CharacterData Chara { get; set; }
	public WeaponData Weapon { get; set; }
	public UnitData Unit { get; set; }
	public CostumeData Costume { get; set; }
	public SkillData Skill { get; set; }
	public UserStatusData User { get; set; }

	/// <summary>
	/// The character's grade: the luck of its weapon and costume together (at most their max luck).
	/// </summary>
	public int Grade
	{
		get
		{
			int grade = 0;
			if (Weapon != null)
			{
				grade += Weapon.Luck;
			}
			if (Costume != null)
			{
				grade += Costume.Luck;
			}
			return grade;
		}
	}

	public CharaStatusData()
	{
	}

	/// <summary>
	/// Puts copies of a newly equipped (or changed) weapon and its unit in place.
	/// </summary>
	public void UpdateWepUnit(WeaponData weapon, UnitData unit)
	{
		Weapon = (weapon != null) ? new WeaponData(weapon) : null;
		Unit = (unit != null) ? new UnitData(unit) : null;
	}

	/// <summary>
	/// Puts a copy of a newly equipped (or changed) costume in place.
	/// </summary>
	public void UpdateCostume(CostumeData costume)
	{
		Costume = (costume != null) ? new CostumeData(costume) : null;
	}
}
