/*
 * Holds the changeable state of one game unit: combat stats, grid positions, AI mode,
 * heart-building and heart-targeting numbers, render and UI colors, asset names, and revive and
 * summon timings. The abstract class exposes paired Get/Set methods over protected fields, which
 * derived types such as CastleParameter can also reach directly. Nearly every setter stores its
 * argument as given, with no range checks. The targeting group is the exception: the base setters
 * clear the competing target first, so a unit aims at a heart or at a building heart object but
 * not both, and -1 means no target.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseParameter
{
	/// <summary>
	/// Values are not contiguous. The hex entries are 0x15 = 21, 0x16 = 22, 0x17 = 23, 0x63 = 99
	/// and 0x64 = 100, while the defender entries use decimal 11 to 14. CharacterData casts a raw
	/// integer from JSON straight to this enum, so stored numbers must match these values.
	/// </summary>
	public enum AIType {
		Patrol = 0,
		CastleDefender = 11,
		HeartDefender = 12,
		CharacterDefender = 13,
		CharacterDefender_L = 14,	// 左側陣営のキャラクター防衛
		CastleAttacker = 0x15,
		HeartAttacker = 0x16,
		CharacterAttacker = 0x17,
		HeartMachineBuilder = 0x63,
		NoAction = 0x64,

		//--[Old]---
		None = 0x0,
		Attacker = 0x1,
		Crasher = 0x2,
		Supporter = 0x3,
		ProtoWait = 0x4,
		ProtoCrashTimer = 0x5
	}

	public enum SkillType {
		HpRec
	}

	protected int id;
	protected int attack;
	protected int defense;
	protected int maxHp;
	protected int currentHp;
	protected float runSpeed;
	protected int view;
	protected SkillType skillType;
	protected int gender;
	protected float attackRange;
	protected float additionalAttackRange;
	/// <summary>
	/// The current and previous grid positions are set independently; nothing here copies one into
	/// the other.
	/// </summary>
	protected Point gridPosition;
	protected Point prevGridPosition;
	protected AIType aiType;
	protected int attackSpanFrame;
	protected int attackRndSpanFrame;
	/// <summary>
	/// Defaults to 0, unlike the -1 "none" default of the three heart numbers below.
	/// </summary>
	protected int cancelBuildingHeartNo;
	/// <summary>
	/// -1 means no target, which IsNoneTargetHeart tests for. SetTargetHeartNo and
	/// SetTargetBuildingHeartObjectNo each reset the other field to -1.
	/// </summary>
	protected int targetHeartNo = -1;
	protected int targetBuildingHeartObjectNo = -1;
	protected int buildingHeartNo = -1;
	protected int buildingEffectIndex = -1;
	protected Point buildingHeartGridPosition;
	protected Vector3 buildingHeartPosition;
	protected Point trailTargetPoint;
	protected Color SilhouetteColor;
	protected Color RimColor;

	protected Color uiColor;
	protected Color uiBackColor;
	protected Color uiMiniMapColor;
	protected string iconTextureId;
	protected string bodyMeshName;
	protected string headMeshName;
	protected string modelId;
	protected int openingBoxId;
	protected int openingEffectIndex;
	protected int outlook;
	protected int reviveCost;
	protected int reviveInterval;
	protected int summonInterval;

	protected float attackSpeed;

	protected int dropId;
	protected int uId;
	protected SkillTarget skillTarget;
	/// <summary>
	/// Starts as an empty list, so GetSkillTargetNoList returns a list even before any setter call.
	/// </summary>
	protected List<int> skillTargetNoList = new List<int>();

	public int GetOpeningBoxId()
	{
		return openingBoxId;
	}

	public void SetOpeningBoxId(int id)
	{
		openingBoxId = id;
	}

	public int GetOpeningEffectIdex()
	{
		return openingEffectIndex;
	}

	public void SetOpeningEffectIndex(int index)
	{
		openingEffectIndex = index;
	}

	public int GetId()
	{
		return id;
	}

	public int GetAttack()
	{
		return attack;
	}

	public int GetDefense()
	{
		return defense;
	}

	public int GetMaxHp()
	{
		return maxHp;
	}

	public int GetCurrentHp()
	{
		return currentHp;
	}

	public float GetRunSpeed()
	{
		return runSpeed;
	}

	public int GetView()
	{
		return view;
	}

	public SkillType GetSkillType()
	{
		return skillType;
	}

	public int GetGender()
	{
		return gender;
	}

	public Point GetGridPosition()
	{
		return gridPosition;
	}

	public float GetAttackRange()
	{
		return attackRange;
	}

	public AIType GetAIType()
	{
		return aiType;
	}

	public Point GetPrevGridPosition()
	{
		return prevGridPosition;
	}

	public int GetAttackSpanFrame()
	{
		return attackSpanFrame;
	}

	public int GetAttackRndSpanFrame()
	{
		return attackRndSpanFrame;
	}

	public float GetAttackSpeed()
	{
		return attackSpeed;
	}

	public void SetId(int id)
	{
		this.id = id;
	}

	public void SetAttack(int attack)
	{
		this.attack = attack;
	}

	public void SetDefense(int defense)
	{
		this.defense = defense;
	}

	public void SetMaxHp(int maxHp)
	{
		this.maxHp = maxHp;
	}

	public void SetCurrentHp(int currentHp)
	{
		this.currentHp = currentHp;
	}

	public void SetRunSpeed(float runSpeed)
	{
		this.runSpeed = runSpeed;
	}

	public void SetView(int view)
	{
		this.view = view;
	}

	public void SetSkillType(SkillType skillType)
	{
		this.skillType = skillType;
	}

	public void SetGender(int gender)
	{
		this.gender = gender;
	}

	public void SetGridPosition(Point gridPosition)
	{
		this.gridPosition = gridPosition;
	}

	public void SetAttackRange(float attackRange)
	{
		this.attackRange = attackRange;
	}

	public void SetAIType(AIType aiType)
	{
		this.aiType = aiType;
	}

	public void SetPrevGridPosition(Point prevGridPosition)
	{
		this.prevGridPosition = prevGridPosition;
	}

	public void SetAttackSpanFrame(int attackSpanFrame)
	{
		this.attackSpanFrame = attackSpanFrame;
	}

	public void SetAttackRndSpanFrame(int attackSpanFrame)
	{
		this.attackRndSpanFrame = attackSpanFrame;
	}

	public void SetAttackSpeed(float attackSpeed)
	{
		this.attackSpeed = attackSpeed;
	}

	public Point GetBuildingHeartGridPosition()
	{
		return buildingHeartGridPosition;
	}

	public void SetBuildingHeartGridPosition(Point grid)
	{
		buildingHeartGridPosition = grid;
	}

	public Vector3 GetBuildingHeartPosition()
	{
		return buildingHeartPosition;
	}

	public void SetBuildingHeartPosition(Vector3 pos)
	{
		buildingHeartPosition = pos;
	}

	public int GetBuildingHeartNo()
	{
		return buildingHeartNo;
	}

	/// <summary>
	/// Clears targetHeartNo before storing, so starting to build drops any heart target;
	/// targetBuildingHeartObjectNo is left unchanged.
	/// </summary>
	public void SetBuildingHeartNo(int no)
	{
		ClearTargetHeartNo();
		buildingHeartNo = no;
	}

	public int GetCancelBuildingHeartNo()
	{
		return cancelBuildingHeartNo;
	}

	public void SetCancelBuildingHeartNo(int no)
	{
		cancelBuildingHeartNo = no;
	}

	public int GetTargetBuildingHeartObjectNo()
	{
		return targetBuildingHeartObjectNo;
	}

	/// <summary>
	/// Virtual: an override that skips the base call loses the clearing of targetHeartNo and can
	/// leave both targets set.
	/// </summary>
	public virtual void SetTargetBuildingHeartObjectNo(int no)
	{
		ClearTargetHeartNo();
		targetBuildingHeartObjectNo = no;
	}

	/// <summary>
	/// Resets only the building heart target and leaves the heart target untouched, unlike
	/// ClearTargetNo, which resets both.
	/// </summary>
	public void ClearTargetBuildingHeart()
	{
		targetBuildingHeartObjectNo = -1;
	}

	public bool IsNoneTargetBuildingHeart()
	{
		return targetBuildingHeartObjectNo == -1;
	}

	public int GetBuildingEffectIndex()
	{
		return buildingEffectIndex;
	}

	public void SetBuildingEffectIndex(int no)
	{
		buildingEffectIndex = no;
	}

	public int GetTargetHeartNo()
	{
		return targetHeartNo;
	}

	/// <summary>
	/// Mirror of SetTargetBuildingHeartObjectNo. For example, calling
	/// SetTargetBuildingHeartObjectNo(3) and then SetTargetHeartNo(5) leaves the object number at
	/// -1 and the heart number at 5.
	/// </summary>
	public virtual void SetTargetHeartNo(int no)
	{
		ClearTargetBuildingHeart();
		targetHeartNo = no;
	}

	public void ClearTargetHeartNo()
	{
		targetHeartNo = -1;
	}

	/// <summary>
	/// Virtual, so derived types can reset more state. The base version returns both heart fields
	/// to -1, which makes IsNoneTargetHeart and IsNoneTargetBuildingHeart both true.
	/// </summary>
	public virtual void ClearTargetNo()
	{
		ClearTargetHeartNo();
		ClearTargetBuildingHeart();
	}

	public bool IsNoneTargetHeart()
	{
		return targetHeartNo == -1;
	}

	public void SetTrailTargetPoint(Point point)
	{
		trailTargetPoint = point;
	}

	public Point GetTrailTargetPoint()
	{
		return trailTargetPoint;
	}

	public void SetSilhouetteColor(Color silhouette)
	{
		SilhouetteColor = silhouette;
	}

	public Color GetSilhouetteColor()
	{
		return SilhouetteColor;
	}

	public void SetRimColor(Color rim)
	{
		RimColor = rim;
	}

	public Color GetRimColor()
	{
		return RimColor;
	}

	public Color GetUiColor()
	{
		return uiColor;
	}

	public void SetUiColor(Color color)
	{
		uiColor = color;
	}

	public Color GetUiBackColor()
	{
		return uiBackColor;
	}

	public void SetUiBackColor(Color color)
	{
		uiBackColor = color;
	}

	public Color GetUiMiniMapColor()
	{
		return uiMiniMapColor;
	}

	public void SetUiMiniMapColor(Color color)
	{
		uiMiniMapColor = color;
	}

	public string GetIconTextureId()
	{
		return iconTextureId;
	}

	/// <summary>
	/// Unlike the other setters, this one returns the stored name, so a call can be used as an
	/// expression.
	/// </summary>
	public string SetIconTextureId(string name)
	{
		return iconTextureId = name;
	}

	public string GetBodyMeshName()
	{
		return bodyMeshName;
	}

	public void SetBodyMeshName(string name)
	{
		bodyMeshName = name;
	}

	public string GetHeadMeshName()
	{
		return headMeshName;
	}

	public void SetHeadMeshName(string name)
	{
		headMeshName = name;
	}

	public int GetOutlook()
	{
		return outlook;
	}

	public void SetOutlook(int value)
	{
		outlook = value;
	}

	public int GetReviveCost()
	{
		return reviveCost;
	}

	public void SetReviveCost(int cost)
	{
		reviveCost = cost;
	}

	public int GetReviveInterval()
	{
		return reviveInterval;
	}

	public void SetReviveInterval(int interval)
	{
		reviveInterval = interval;
	}

	public int GetSummonInterval()
	{
		return summonInterval;
	}

	public void SetSummonInterval(int interval)
	{
		summonInterval = interval;
	}

	public void SetDropId(int id)
	{
		dropId = id;
	}

	public int GetDropId()
	{
		return dropId;
	}

	public void SetUid(int uid)
	{
		uId = uid;
	}

	public int GetUid()
	{
		return uId;
	}

	public SkillTarget GetSkillTarget()
	{
		return skillTarget;
	}

	public void SetSkillTargetType(SkillTarget skillTarget)
	{
		this.skillTarget = skillTarget;
	}

	/// <summary>
	/// Stores the caller's list reference, not a copy, so later changes to that list show through
	/// GetSkillTargetNoList. Passing null replaces the initial empty list with null.
	/// </summary>
	public void SetSkillTargetNoList(List<int> list)
	{
		skillTargetNoList = list;
	}

	public List<int> GetSkillTargetNoList()
	{
		return skillTargetNoList;
	}

	public void SetModelId(string modelId)
	{
		this.modelId = modelId;
	}

	public string GetModelId()
	{
		return modelId;
	}

	/// <summary>
	/// Kept apart from attackRange; no method here adds the two together.
	/// </summary>
	public void SetAdditionalAttackRange(float range)
	{
		additionalAttackRange = range;
	}

	public float GetAdditionalAttackRange()
	{
		return additionalAttackRange;
	}
}
