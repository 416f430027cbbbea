/*
 * Holds an enemy's battle state on top of BaseParameter's stats, built from CharaStatusData by
 * Make. Its target player number uses -1 for no target. Make writes the summon, defense and patrol
 * fields directly rather than through setters.
 */
using System;
using System.Collections.Generic;

public class EnemyParameter : BaseParameter {

    /// <summary>
    /// -1 means no target, but the field starts at 0, so IsNoneTarget stays false until
    /// ClearTargetPlayerNo or SetTargetPlayerNo(-1) is called.
    /// </summary>
    protected int targetPlayerNo;
    protected int attackStartWaitFrame;

    //暫定実装
    protected int summonMax;
    protected int defenseCharacterNo;
    protected List<Point> patrolGrids;

    public EnemyParameter()
	{}
    
    public int GetTargetPlayerNo() { return targetPlayerNo; }
    public int GetAttackStartWaitFrame() { return attackStartWaitFrame; }
    public int GetSummonMax()
    {
        return summonMax;
    }
    public void SetSummonMax(int a_max)
    {
        summonMax = a_max;
    }
    public void SetTargetPlayerNo(int no) { targetPlayerNo = no; }
    public void ClearTargetPlayerNo() { targetPlayerNo = -1; }
    public void SetAttackStartWaitFrame(int frame) { attackStartWaitFrame = frame; }
    public Boolean IsNoneTarget() { return (targetPlayerNo == -1); }
    public int GetDefenseCharacterNo()
    {
        return defenseCharacterNo;
    }
    /// <summary>
    /// Returns the internal list itself, so the caller's changes show up here.
    /// </summary>
    public List<Point> GetPatrolGrids()
    {
        return patrolGrids;
    }
    /// <summary>
    /// Maps the weapon, costume and character entries into stats the same way
    /// CharacterParameter.MakeEnemy does. Current HP is copied from max HP after max HP is set, so
    /// the enemy starts at full health.
    /// </summary>
    public static EnemyParameter Make(CharaStatusData a_characterStatusData)
    {
        var ca = new EnemyParameter();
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
        // Patrol grids become Points in the same order; an empty PatrolGrid leaves an empty list.
        ca.patrolGrids = new List<Point>();
        foreach(GridPosFormat gp in a_characterStatusData.Chara.PatrolGrid)
        {
            ca.patrolGrids.Add(new Point(gp.x, gp.y));
        }
	
        return ca;
    }
}
