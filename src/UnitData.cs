using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A unit (the soldiers a weapon summons), from the master data (UnitMaster) or a battle's
/// character data.
/// </summary>
public class UnitData
{
	/// <summary>
	/// A unit's size. The numbers are the master data's target size numbers (small, middle, large), and
	/// each is what one unit of that size weighs against a side's SIZE_MAX (MultiBattleIndividualUnitManager.totalSize).
	/// </summary>
	public enum SIZE
	{
		SMALL = 1,
		MIDDLE,
		LAEGE,
	}

	/// <summary>
	/// Attack bonus against units of the sizes in TargetList (PowerList holds the rates).
	/// </summary>
	public class CompatibilityAttackData
	{
		public List<float> PowerList { get; set; }
		public List<SIZE> TargetList { get; set; }
	}

	/// <summary>
	/// Defense bonus against units of the sizes in TargetList (PowerList holds the rates).
	/// </summary>
	public class CompatibilityDefenseData
	{
		public List<float> PowerList { get; set; }
		public List<SIZE> TargetList { get; set; }
	}

	public int Id { get; set; }
	public string Name { get; set; }
	public string ModelId { get; set; }
	public string IconId { get; set; }
	public SIZE Size { get; set; }
	public float RunSpeed { get; set; }
	public string RunSpeedRank { get; set; }
	public WeaponParameter.AttackType AttackType { get; set; }
	public int ShadowScale { get; set; }
	/// <summary>
	/// Time to summon, in frames.
	/// </summary>
	public int SummonFrame { get; set; }
	public int SummonCost { get; set; }
	public string AtkEffectId { get; set; }
	public string SelfEffectId { get; set; }
	public int SelfEffectCarry { get; set; }
	public string AtkSoundId { get; set; }
	public int Attack { get; set; }
	public int Defense { get; set; }
	public int Hp { get; set; }
	public float AttackSpeedRate { get; set; }
	public CompatibilityAttackData CompatibilityAttack { get; set; }
	public CompatibilityDefenseData CompatibilityDefense { get; set; }

	/// <summary>
	/// Time to summon, in seconds (SummonFrame at the normal frame rate).
	/// </summary>
	public float SummonTime
	{
		get { return SummonFrame / (float)GameConst.FrameRateNormal; }
	}

	public UnitData()
	{
	}

	/// <summary>
	/// A copy; the compatibility lists are shared with the original.
	/// </summary>
	public UnitData(UnitData target)
	{
		Id = target.Id;
		Name = target.Name;
		ModelId = target.ModelId;
		IconId = target.IconId;
		Size = target.Size;
		RunSpeed = target.RunSpeed;
		RunSpeedRank = target.RunSpeedRank;
		AttackType = target.AttackType;
		ShadowScale = target.ShadowScale;
		SummonFrame = target.SummonFrame;
		SummonCost = target.SummonCost;
		AtkEffectId = target.AtkEffectId;
		SelfEffectId = target.SelfEffectId;
		SelfEffectCarry = target.SelfEffectCarry;
		AtkSoundId = target.AtkSoundId;
		Attack = target.Attack;
		Defense = target.Defense;
		Hp = target.Hp;
		AttackSpeedRate = target.AttackSpeedRate;
		CompatibilityAttack = target.CompatibilityAttack;
		CompatibilityDefense = target.CompatibilityDefense;
	}

	/// <summary>
	/// Fills the unit from a server JSON node, with the keys UnitMaster reads (unitId, name,
	/// modelId, speed in tenths, speedRank, atkType, shadow, summonTime in frames, cost, selfEffId,
	/// selfEffCarry, atkSeName, atk, def, hp, atkSpeedRate as text); size and icon come from the
	/// model id. Every key read here must be present.
	/// </summary>
	public void SetUnitFormat(JsonNode unitJson)
	{
		Id = (int)unitJson["unitId"].Get<long>();
		Name = unitJson["name"].Get<string>();
		ModelId = unitJson["modelId"].Get<string>();
		IconId = ModelId + "_icn";
		Size = ModelStaticData.GetUnitSize(ModelId);
		RunSpeed = (int)unitJson["speed"].Get<long>() * 0.1f;
		RunSpeedRank = unitJson["speedRank"].Get<string>();
		AttackType = (WeaponParameter.AttackType)(int)unitJson["atkType"].Get<long>();
		ShadowScale = (int)unitJson["shadow"].Get<long>();
		SummonFrame = (int)unitJson["summonTime"].Get<long>();
		SummonCost = (int)unitJson["cost"].Get<long>();
		AtkEffectId = unitJson["atkEffId"].Get<string>();
		SelfEffectId = unitJson["selfEffId"].Get<string>();
		SelfEffectCarry = (int)unitJson["selfEffCarry"].Get<long>();
		AtkSoundId = unitJson["atkSeName"].Get<string>();
		Attack = (int)unitJson["atk"].Get<long>();
		Defense = (int)unitJson["def"].Get<long>();
		Hp = (int)unitJson["hp"].Get<long>();
		float atkSpeedRate;
		if (float.TryParse(unitJson["atkSpeedRate"].Get<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out atkSpeedRate))
		{
			AttackSpeedRate = atkSpeedRate;
		}
	}

	/// <summary>
	/// "S", "M" or "L".
	/// </summary>
	public static string GetSizeString(SIZE size)
	{
		return GetSizeStringLower(size).ToUpper();
	}

	/// <summary>
	/// "s", "m" or "l", the size letter of unit model ids (as in "uni_l_003").
	/// </summary>
	public static string GetSizeStringLower(SIZE size)
	{
		switch (size)
		{
			case SIZE.MIDDLE:
				return "m";
			case SIZE.LAEGE:
				return "l";
			default:
				return "s";
		}
	}
}
