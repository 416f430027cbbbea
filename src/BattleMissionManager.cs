/*
 * Counts battle events for missions: summons, enemy kills, enemy unit kills, revives, hearts
 * gained, and whether the heart cap was reached. Start zeroes the counters and registers the
 * component with the current scene, and other code raises the counters through the increment
 * methods.
 */
using UnityEngine;

public class BattleMissionManager : MonoBehaviour
{
    public int SummonCount { get; set; }            //召喚回数（旧VSキャラ出陣回数）

    public int KillEnemyCount { get; set; }         //敵キル数（現状は敵キャラへの撃破数のみカウント）

    public int KillEnemyUnitCount { get; set; }     //敵ユニットキル数

    public int ReviveCount { get; set; }            //味方復帰数（現在はキャラ復帰のみ）

    /// <summary>
    /// Raised by whatever amount is passed to AddGainHeartCount, which can be any int.
    /// </summary>
    public int GainHeartCount { get; set; }         //ハート獲得数（申請により追加）

    /// <summary>
    /// Once AchievedMaxHeart sets it, it stays true; only Init clears it.
    /// </summary>
    public bool HadMaxHeart { get; set; }           //ハート上限到達フラグ（申請により追加）

    // 変数初期化
    private void Init()
    {
        SummonCount = 0;
        KillEnemyCount = 0;
        KillEnemyUnitCount = 0;
        ReviveCount = 0;
        GainHeartCount = 0;
        HadMaxHeart = false;
    }

    private void Start()
    {
        Init();
        Toolbox.Get<SceneManager>().CurrentScene.Set(this);
    }

    /// <summary>
    /// VS召喚の達成をカウント
    /// </summary>
    public void IncrementSummonCount()
    {
        SummonCount++;
    }

    /// <summary>
    /// VSキャラ撃破をカウント
    /// </summary>
    public void IncrementKillEnemyCount()
    {
        KillEnemyCount++;
    }

    /// <summary>
    /// VSユニット撃破をカウント
    /// </summary>
    public void IncrementKillEnemyUnitCount()
    {
        KillEnemyUnitCount++;
    }

    /// <summary>
    /// キャラ復帰をカウント
    /// </summary>
    public void IncrementReviveCount()
    {
        ReviveCount++;
    }

    /// <summary>
    /// ハート獲得をカウント
    /// </summary>
    public void AddGainHeartCount(int add)
    {
        GainHeartCount += add;
    }

    /// <summary>
    /// ハートの上限到達をマークする
    /// </summary>
    public void AchievedMaxHeart()
    {
        HadMaxHeart = true;
    }

    /// <summary>
    /// Writes every counter to the battle console as warnings between two banner lines.
    /// </summary>
    public void DumpParams()
    {
        BattleConsole.LogWarning("===== Mission Params Dump Start =====", true);

        BattleConsole.LogWarning(" SummonCount:" + SummonCount, true);

        BattleConsole.LogWarning(" KillEnemyCount:" + KillEnemyCount, true);

        BattleConsole.LogWarning(" KillEnemyUnitCount:" + KillEnemyUnitCount, true);
        
        BattleConsole.LogWarning(" ReviveCount:" + ReviveCount, true);
        
        BattleConsole.LogWarning(" GainHeartCount:" + GainHeartCount, true);
        
        BattleConsole.LogWarning(" HadMaxHeart:" + HadMaxHeart, true);
        
        BattleConsole.LogWarning("=====================================", true);
    }
}
