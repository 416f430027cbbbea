using System;

/// <summary>
/// What the model ids say about a model, and the name parts of its assets. A model id reads
/// "kind_letter_number" (for example "cha_f_001", "uni_l_003", "dish_h_001"): the letter is the
/// gender of a character or costume, the size of a unit, or the kind of a weapon. The weapon and
/// size readings are MultiBattleSharedLogic's.
/// </summary>
public static class ModelStaticData
{
	private const string ArrowPrefix = "arw";
	private const string CommonAnimPrefix = "com";

	/// <summary>
	/// The letter part of a model id, or "" when it has none.
	/// </summary>
	private static string GetLetter(string modelId)
	{
		if (string.IsNullOrEmpty(modelId))
		{
			return string.Empty;
		}
		string[] split = modelId.Split('_');
		return (split.Length < 2) ? string.Empty : split[1];
	}

	public static WeaponType GetWeaponType(string modelId)
	{
		return MultiBattleSharedLogic.GetWeaponType(modelId ?? string.Empty);
	}

	public static UnitData.SIZE GetUnitSize(string modelId)
	{
		return MultiBattleSharedLogic.GetUnitSize(modelId ?? string.Empty);
	}

	/// <summary>
	/// "f" or "m" ("m" for any other letter).
	/// </summary>
	public static string GetGenderString(string modelId)
	{
		return (GetGenderType(modelId) == GenderType.Female) ? "f" : "m";
	}

	/// <summary>
	/// Female for the letter "f", Male otherwise.
	/// </summary>
	public static GenderType GetGenderType(string modelId)
	{
		return (GetLetter(modelId) == "f") ? GenderType.Female : GenderType.Male;
	}

	/// <summary>
	/// The gender part of a character animation name: "f_" or "m_".
	/// </summary>
	public static string GetGenderPrefix(GenderType gender)
	{
		return (gender == GenderType.Female) ? "f_" : "m_";
	}

	/// <summary>
	/// The weapon part of a character animation name: the weapon's model id letter, or "com" for
	/// the animations every weapon shares (None, Non).
	/// </summary>
	public static string GetCharaAnimPrefix(WeaponType weaponType)
	{
		switch (weaponType)
		{
			case WeaponType.Sword: return "s";
			case WeaponType.Lance: return "l";
			case WeaponType.Hammer: return "h";
			case WeaponType.Bow: return "b";
			case WeaponType.Gun: return "g";
			case WeaponType.Wand: return "w";
			default: return CommonAnimPrefix;
		}
	}

	/// <summary>
	/// The name of a character animation clip for the first nine animation types ("idle", "run",
	/// "attack", "die", "win1", "win2", "lose1", "lose2", "skill"); attack clips are numbered after it.
	/// </summary>
	public static string GetAnimTypePrefix(AnimationType animType)
	{
		switch (animType)
		{
			case AnimationType.Idle: return "idle";
			case AnimationType.Run: return "run";
			case AnimationType.Attack: return "attack";
			case AnimationType.Die: return "die";
			case AnimationType.Win1: return "win1";
			case AnimationType.Win2: return "win2";
			case AnimationType.Lose1: return "lose1";
			case AnimationType.Lose2: return "lose2";
			case AnimationType.Skill: return "skill";
			case AnimationType.CreateHeart: return "create";
			case AnimationType.OpenPandora: return "open";
			default: return animType.ToString().ToLower();
		}
	}

	/// <summary>
	/// The model part of a unit's animation names: the unit's model id.
	/// </summary>
	public static string GetUnitAnimPrefix(string modelId)
	{
		return modelId ?? string.Empty;
	}

	/// <summary>
	/// The clip part of a unit's animation names, as UnitAnimationPattern names them.
	/// </summary>
	public static string GetUnitAnimTypePrefix(UnitAnimationType animType)
	{
		switch (animType)
		{
			case UnitAnimationType.Run: return "run";
			case UnitAnimationType.Attack: return "attack";
			case UnitAnimationType.Die: return "die";
			default: return "idle";
		}
	}

	/// <summary>
	/// The arrow model that goes with a bow: the bow's id with "arw" for its kind part
	/// ("wep_b_001" gives "arw_b_001"). Other weapons' ids come back unchanged.
	/// </summary>
	public static string GetChangeBowArrowPrefix(string weaponId)
	{
		if (GetWeaponType(weaponId) != WeaponType.Bow)
		{
			return weaponId;
		}
		int index = weaponId.IndexOf('_');
		return ArrowPrefix + weaponId.Substring(index);
	}

	/// <summary>
	/// Which shared texture an effect uses: 0 or 1 for the effects drawn from the "eff_tex" atlas
	/// (names ending "_t0" or "_t1"), 2 for effects with their own texture.
	/// </summary>
	public static int GetEffectTexType(string bundleName)
	{
		if (string.IsNullOrEmpty(bundleName))
		{
			return 2;
		}
		if (bundleName.EndsWith("_t0", StringComparison.Ordinal))
		{
			return 0;
		}
		if (bundleName.EndsWith("_t1", StringComparison.Ordinal))
		{
			return 1;
		}
		return 2;
	}

	/// <summary>
	/// Whether an effect plays in a loop: its id says "loop".
	/// </summary>
	public static bool IsLoopEffectId(string modelId)
	{
		return !string.IsNullOrEmpty(modelId) && modelId.IndexOf("loop", StringComparison.OrdinalIgnoreCase) >= 0;
	}
}
