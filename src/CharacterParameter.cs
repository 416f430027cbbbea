/*
 * Holds the changing battle state of one character on top of BaseParameter's stats, and builds
 * instances from CharaStatusData through MakePlayer or MakeEnemy. One field, targetCharacterNo,
 * backs the character, enemy and player target accessors alike, with -1 meaning no target.
 * SetTargetEnemyNo and the overridden heart-target setters each clear the other kind of target, so
 * a character chasing a heart machine drops its enemy target and the reverse. Callers set and
 * clear the forced-move fields (enemy, enemy heart, stray heart grid and goal) and the
 * top-priority action type; nothing in this class acts on them. Only MakeEnemy fills the summon,
 * defense and patrol fields.
 */
using System;
using System.Collections.Generic;
public class CharacterParameter : BaseParameter
{
	/// <summary>
	/// Shared by the Character, Enemy and Player target accessors; -1 is the no-target value that
	/// IsNoneTarget tests.
	/// </summary>
	protected int targetCharacterNo = -1;
	protected int lastAttackCharacterNo;
	protected int damagedEnemyNo;

	/// <summary>
	/// Grid and goal of a forced move toward a stray heart; null when unset, and
	/// ClearForceMoveToStrayHeart resets both together.
	/// </summary>
	protected Nullable<Point> forceMoveToStrayHeartGird;
	protected Nullable<Point> forceMoveToStrayHeartGoal;

	protected bool continueMoveAfterSkill;

	protected int forceMoveToEnemyNo;

	protected MultiBattleCharacterController.ActionType topPriorityActionType;

	protected int forceMoveToEnemyHeartNo;

    protected int attackStartWaitFrame;

    //暫定実装
    protected int summonMax;
    protected int defenseCharacterNo;
    protected List<Point> patrolGrids;
	
    // 角待ち場所から移動する際に向かっていたハートマシン番号.
    // どのタイミングで死ぬか分からず、ブレーク用ルーチンが設定できないため、
    // 死亡時に個体が保持していたターゲットハートマシンとは別で保持しておく必要がある
	protected int reservedAttackHeartMachineNo = -1;

	public CharacterParameter()
	{}
	
    public Boolean GetContinueMoveAfterSkill() { return continueMoveAfterSkill; }
    public void SetContinueMoveAfterSkill( Boolean cont ) { continueMoveAfterSkill = cont; }

	public int GetLastAttackEnemyNo() { return lastAttackCharacterNo; }
	public void SetLastAttackEnemyNo(int no) { lastAttackCharacterNo = no; }

	public int GetDamagedEnemyNo() { return damagedEnemyNo; }
	public void SetDamagedEnemyNo(int no) { damagedEnemyNo = no; }

	public void ClearDamagedEnemyNo() { damagedEnemyNo = -1; }

	public int GetTargetCharacterNo() { return targetCharacterNo; }
	public void SetTargetCharacterNo(int no) { targetCharacterNo = no; }
	public void ClearTargetCharacterNo() { targetCharacterNo = -1; }

    public int GetTargetEnemyNo() { return targetCharacterNo; }
    /// <summary>
    /// Clears both heart targets before storing the enemy number. The assignment comes last, so
    /// nothing the clearing calls do to targetCharacterNo can overwrite the new value.
    /// SetTargetCharacterNo and SetTargetPlayerNo write the same field but leave heart targets in
    /// place.
    /// </summary>
    public void SetTargetEnemyNo(int no) { this.ClearTargetBuildingHeart(); this.ClearTargetHeartNo(); targetCharacterNo = no; }
    public void ClearTargetEnemyNo() { targetCharacterNo = -1; }

    /// <summary>
    /// True only for -1; any other stored value, including 0, counts as a target.
    /// </summary>
    public Boolean IsNoneTarget() { return (targetCharacterNo == -1); }

	/// <summary>
	/// Resets the damaged, forced-move and target enemy numbers to -1; the top-priority action,
	/// stray-heart fields and heart targets are left as they are.
	/// </summary>
	public void ClearAllTargetEnemyInfo() { 
		ClearDamagedEnemyNo(); 
		ClearForceMoveToEnemyNo();
		ClearTargetEnemyNo();
	}
	
	// Bugfix: resolves issue where players sometimes don't aim at Heart mechinas.
	public override void SetTargetBuildingHeartObjectNo(int no) { ClearTargetEnemyNo(); base.SetTargetBuildingHeartObjectNo(no);}
	public override void SetTargetHeartNo(int no) { ClearTargetEnemyNo(); base.SetTargetHeartNo(no); }
    /// <summary>
    /// Drops the enemy target before the base class clears its own target state, so a full clear
    /// also leaves targetCharacterNo at -1.
    /// </summary>
    public override void ClearTargetNo() { ClearTargetEnemyNo(); base.ClearTargetNo(); }

	public void SetForceMoveToEnemyNo(int no) { forceMoveToEnemyNo = no; }
	public int GetForceMoveToEnemyNo() { return forceMoveToEnemyNo; }
	public void ClearForceMoveToEnemyNo() { forceMoveToEnemyNo = -1; }

	public void SetForceMoveToEnemyHeartNo(int no) { forceMoveToEnemyHeartNo = no; }
	public int GetForceMoveToEnemyHeartNo() { return forceMoveToEnemyHeartNo; }
	public void ClearForceMoveToEnemyHeartNo() { forceMoveToEnemyHeartNo = -1; }

	public void SetTopPriorityActionType( MultiBattleCharacterController.ActionType type ) { topPriorityActionType = type; }
	public MultiBattleCharacterController.ActionType GetTopPriorityActionType() { return topPriorityActionType; }
	public void ClearTopPriorityActionType() { topPriorityActionType = MultiBattleCharacterController.ActionType.None;}
	
	public void SetForceMoveToStrayHeartGird( Nullable<Point> grid ) { forceMoveToStrayHeartGird = grid; }
	public Nullable<Point> GetForceMoveToStrayHeartGrid() { return forceMoveToStrayHeartGird; }
	public void ClearForceMoveToStrayHeartGrid() { forceMoveToStrayHeartGird = null; }
	
	public void SetForceMoveToStrayHeartGoal( Nullable<Point> goal ) { forceMoveToStrayHeartGoal = goal; }
	public Nullable<Point> GetForceMoveToStrayHeartGoal() { return forceMoveToStrayHeartGoal; }
	public void ClearForceMoveToStrayHeartGoal() { forceMoveToStrayHeartGoal = null; }

	public void ClearForceMoveToStrayHeart() {ClearForceMoveToStrayHeartGrid(); ClearForceMoveToStrayHeartGoal();}

	public int GetReservedAttackHeartMachineNo() { return reservedAttackHeartMachineNo; }
	public void SetReservedAttackHeartMachineNo(int heartNo) { reservedAttackHeartMachineNo = heartNo; }


	/// <summary>
	/// Builds a player-side parameter: attack, range and attack span come from the weapon, defense
	/// and max HP from the costume, and the rest from the character entry. Current HP is read back
	/// from GetMaxHp only after SetMaxHp, so a player starts at full health. AI type, drop id, uid
	/// and the summon, defense and patrol fields are not set here.
	/// </summary>
	public static CharacterParameter MakePlayer(CharaStatusData a_characterStatusData)
	{
		var ca = new CharacterParameter();
        ca.SetId(a_characterStatusData.Chara.Index);  // .Index == Character No.
        ca.SetAttack(a_characterStatusData.Weapon.NowAttack);
        ca.SetDefense(a_characterStatusData.Costume.NowDefense);
        ca.SetMaxHp(a_characterStatusData.Costume.NowHp);
        ca.SetAttackRange(a_characterStatusData.Weapon.Range);
        ca.SetAttackSpanFrame(a_characterStatusData.Weapon.AttackSpanFrame);
        ca.SetRunSpeed(a_characterStatusData.Chara.RunSpeed);
        ca.SetCurrentHp(ca.GetMaxHp());
        ca.SetOutlook(a_characterStatusData.Chara.Outlook);
        ca.SetReviveCost(a_characterStatusData.Chara.ReviveCost);
        ca.SetReviveInterval(a_characterStatusData.Chara.ReviveInterval);
        ca.SetModelId(a_characterStatusData.Chara.ModelId);  // 3Dモデルの名刺

        // The icon id is the model id with "_icn" appended, e.g. model "abc" gives "abc_icn".
        ca.SetIconTextureId(a_characterStatusData.Chara.ModelId + "_icn");

        // Index 1 to 4 picks that slot's silhouette, rim, UI, UI back and minimap colours, e.g.
        // Index 3 takes the P3 constants. Any other index sets only the enemy silhouette colour
        // and leaves the other four colours unset here.
        switch (a_characterStatusData.Chara.Index)
		{
		case 1:
			ca.SetSilhouetteColor(GameConst.P1_SILHOUETTE_COLOR);
			ca.SetRimColor(GameConst.P1_RIM_COLOR);
            ca.SetUiColor(GameConst.P1_UI_COLOR);
            ca.SetUiBackColor(GameConst.P1_UI_BACK_COLOR);
            ca.SetUiMiniMapColor(GameConst.P1_UI_MINIMAP_COLOR);
            break;
        case 2:
			ca.SetSilhouetteColor(GameConst.P2_SILHOUETTE_COLOR);
			ca.SetRimColor(GameConst.P2_RIM_COLOR);
            ca.SetUiColor(GameConst.P2_UI_COLOR);
            ca.SetUiBackColor(GameConst.P2_UI_BACK_COLOR);
            ca.SetUiMiniMapColor(GameConst.P2_UI_MINIMAP_COLOR);
            break;
        case 3:
			ca.SetSilhouetteColor(GameConst.P3_SILHOUETTE_COLOR);
			ca.SetRimColor(GameConst.P3_RIM_COLOR);
            ca.SetUiColor(GameConst.P3_UI_COLOR);
            ca.SetUiBackColor(GameConst.P3_UI_BACK_COLOR);
            ca.SetUiMiniMapColor(GameConst.P3_UI_MINIMAP_COLOR);
            break;
        case 4:
			ca.SetSilhouetteColor(GameConst.P4_SILHOUETTE_COLOR);
			ca.SetRimColor(GameConst.P4_RIM_COLOR);
            ca.SetUiColor(GameConst.P4_UI_COLOR);
            ca.SetUiBackColor(GameConst.P4_UI_BACK_COLOR);
            ca.SetUiMiniMapColor(GameConst.P4_UI_MINIMAP_COLOR);
            break;
        default:
			ca.SetSilhouetteColor(GameConst.E_SILHOUETTE_COLOR);
			break;
		}
		
		return ca;
	}

    /// <summary>
    /// Reads the same field as GetTargetCharacterNo and GetTargetEnemyNo.
    /// </summary>
    public int GetTargetPlayerNo() { return targetCharacterNo; }

    public int GetAttackStartWaitFrame() { return attackStartWaitFrame; }
    public int GetSummonMax()
    {
        return summonMax;
    }
    public void SetSummonMax(int a_max)
    {
        summonMax = a_max;
    }
    public void SetTargetPlayerNo(int no) { targetCharacterNo = no; }
    public void ClearTargetPlayerNo() { targetCharacterNo = -1; }
    public void SetAttackStartWaitFrame(int frame) { attackStartWaitFrame = frame; }
    public int GetDefenseCharacterNo()
    {
        return defenseCharacterNo;
    }
    /// <summary>
    /// Returns the list itself, not a copy, so the caller's changes show up here; it stays null for
    /// parameters built by MakePlayer.
    /// </summary>
    public List<Point> GetPatrolGrids()
    {
        return patrolGrids;
    }
    /// <summary>
    /// Builds an enemy-side parameter with the same stat mapping as MakePlayer, plus AI type,
    /// summon interval, drop id and uid. It always uses the enemy silhouette colour, whatever the
    /// Index.
    /// </summary>
    public static CharacterParameter MakeEnemy(CharaStatusData a_characterStatusData)
    {
        var ca = new CharacterParameter();
        ca.SetId(a_characterStatusData.Chara.Index);  // .Index == Character No.
        ca.SetAttack(a_characterStatusData.Weapon.NowAttack);
        ca.SetDefense(a_characterStatusData.Costume.NowDefense);
        ca.SetMaxHp(a_characterStatusData.Costume.NowHp);
        ca.SetAttackRange(a_characterStatusData.Weapon.Range);
        ca.SetAttackSpanFrame(a_characterStatusData.Weapon.AttackSpanFrame);
        ca.SetRunSpeed(a_characterStatusData.Chara.RunSpeed);
        ca.SetCurrentHp(ca.GetMaxHp());
        ca.SetAIType(a_characterStatusData.Chara.AiType);
        ca.SetOutlook(a_characterStatusData.Chara.Outlook);
        ca.SetReviveCost(a_characterStatusData.Chara.ReviveCost);
        ca.SetReviveInterval(a_characterStatusData.Chara.ReviveInterval);
        ca.SetSummonInterval(a_characterStatusData.Chara.SummonInterval);
        ca.SetModelId(a_characterStatusData.Chara.ModelId);  // 3Dモデルの名刺

        ca.SetIconTextureId(a_characterStatusData.Chara.ModelId + "_icn");

        ca.SetDropId(a_characterStatusData.Chara.DropId);
        ca.SetUid(a_characterStatusData.Chara.Id);
        ca.SetSilhouetteColor(GameConst.E_SILHOUETTE_COLOR);

        //暫定実装
        ca.summonMax = a_characterStatusData.Chara.SummonMax;
        ca.defenseCharacterNo = a_characterStatusData.Chara.TrackingCharaId;
        // Each PatrolGrid entry becomes a Point in the same order, and an empty PatrolGrid yields
        // an empty list. PatrolGrid must not be null, since foreach over null throws.
        ca.patrolGrids = new List<Point>();
        foreach (GridPosFormat gp in a_characterStatusData.Chara.PatrolGrid)
        {
            ca.patrolGrids.Add(new Point(gp.x, gp.y));
        }
	
        return ca;
    }
}
