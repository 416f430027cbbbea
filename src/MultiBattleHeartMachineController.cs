/*
 * Drives a single heart machine's build state and HP. BuildStart, BuildPause and BuildResume move
 * BuildState from None to Building and between Building and BuildPause, reporting each change to
 * the scene's HeartObjManager by grid position. BuildingAction uses m_BuildingTimer to restore HP
 * in steps of one hundredth, and calls BuildCompleted once the timer passes BuildWait. Damage and
 * Recovery keep HP within 0 to max and keep targetDiffCurrentHp equal to it.
 */
using UnityEngine;
using System;

public class MultiBattleHeartMachineController : MultiBattleBaseController
{
    public Action BuildCompleted;                                        // ハート採取装置完成時のコールバック

    public HeartMachineParameter myParameter;
    public float m_BuildingTimer;                                        // 建造タイマー
    public float m_IntervalChecker;                                        // 回復間隔チェック用
    public float lifeTime;

    public int index
    {
        get { return myParameter.index; }
        set { myParameter.index = value; }
    }

    /// <summary>
    /// Stores the same object as both baseParam and myParameter, so the base and typed views always
    /// agree.
    /// </summary>
    public void SetHeartMachineParameter(HeartMachineParameter param)
    {
        baseParam = param;
        myParameter = param;
    }

    public HeartMachineParameter GetHeartMachineParameter()
    {
        return myParameter;
    }

    /// <summary>
    /// Returns 1 when BuildWait is 0, which avoids a division by zero, and for machines that are
    /// not started or already completed. A paused build still reports its ratio: timer 6 with wait
    /// 15 gives 0.4.
    /// </summary>
    public float getBuildProgress()
    {
        if (myParameter.BuildWait == 0f || myParameter.BuildState == HeartMachineController.State.None || myParameter.BuildState == HeartMachineController.State.Completed)
        {
            return 1f;
        }
        return m_BuildingTimer / (float)myParameter.BuildWait;
    }

    /// <summary>
    /// Only a machine that is None (not built) starts; both timers are reset so progress and recovery begin
    /// from zero.
    /// </summary>
    public void BuildStart(int a_builderId)
    {
        if (myParameter.BuildState == HeartMachineController.State.None)
        {
            this.m_BuildingTimer = 0f;
            this.m_IntervalChecker = 0f;
            this.myParameter.BuildState = HeartMachineController.State.Building;
            myParameter.builderId = a_builderId;
            Toolbox.Get<SceneManager>().CurrentScene.Get<HeartObjManager>().SetHeartBuildState(this.myParameter.GetGridPosition(), this.myParameter.BuildState);
        }
    }

    public void BuildPause()
    {
        if (myParameter.BuildState == HeartMachineController.State.Building)
        {
            BattleConsole.Log("ハート採取装置 建造・一時停止:" + myParameter.BuildState, true);
            this.myParameter.BuildState = HeartMachineController.State.BuildPause;
            Toolbox.Get<SceneManager>().CurrentScene.Get<HeartObjManager>().SetHeartBuildState(this.myParameter.GetGridPosition(), this.myParameter.BuildState);
        }
    }

    public void BuildResume(int a_builderId)
    {
        if (myParameter.BuildState == HeartMachineController.State.BuildPause)
        {
            BattleConsole.Log("ハート採取装置 建造・再開:" + myParameter.BuildState, true);
            this.myParameter.BuildState = HeartMachineController.State.Building;
            myParameter.builderId = a_builderId;

            Toolbox.Get<SceneManager>().CurrentScene.Get<HeartObjManager>().SetHeartBuildState(this.myParameter.GetGridPosition(), this.myParameter.BuildState);
        }
    }

    /// <summary>
    /// A machine already at 0 HP ignores further hits. Damage of 150 on 100 HP clamps to 0 and
    /// passes finish = true to the shake.
    /// </summary>
    public void Damage(int damage)
    {
        int currentHp = myParameter.GetCurrentHp();
        if (currentHp <= 0)
        {
            return;
        }

        currentHp -= damage;
        if (currentHp <= 0)
        {
            currentHp = 0;
        }
        myParameter.SetCurrentHp(currentHp);
        myParameter.targetDiffCurrentHp = currentHp;
        
        DamagedShake((currentHp <= 0));
    }

    /// <summary>
    /// Sets lifeTime to 0.5 for an ordinary hit and to 1 for the hit that destroys the machine.
    /// </summary>
    void DamagedShake(bool finish)
    {
        const float NORMAL = 0.5f;
        const float SCALE_MAX = 1f;
        float u = NORMAL;
        if (finish)
        {
            u = SCALE_MAX;
        }

       lifeTime = u;
    }

    /**
     * ハート採取装置建造行動
     */
    public void BuildingAction()
    {
        if (myParameter.GetCurrentHp() <= 0)
        {
            return;
        }

        int buildWaitSec = myParameter.BuildWait;
        int machineHpMax = myParameter.GetMaxHp();

        // Divides the build into 100 intervals, each restoring 1% of max HP. With wait 15 and max
        // 1000, the interval is 0.15 s and the step is 10 HP; 0.3 s since the last checkpoint
        // gives a ratio of 2, so 20 HP.
        float intervalSec = buildWaitSec / 100f;
        float recoveryStep = machineHpMax / 100f;

        float diffTime = m_BuildingTimer - m_IntervalChecker;
        if (diffTime >= intervalSec)
        {
            m_IntervalChecker = m_BuildingTimer;
            // With a zero interval the ratio is 100, which restores a full max HP in one step.
            float ratio = intervalSec > 0f ? diffTime / intervalSec : 100f;
            int recoveryValue = Mathf.RoundToInt(recoveryStep * ratio);
            Recovery(recoveryValue);
        }

        // BuildCompleted is invoked directly, so it must be assigned before the timer exceeds
        // BuildWait.
        if (m_BuildingTimer > buildWaitSec)
        {// 建造時間に達した場合、ハート採取装置として登録する。
            BuildCompleted();
        }
    }

    /// <summary>
    /// Has no effect on a destroyed machine (0 HP) or one already at full HP; otherwise it clamps
    /// the result at max.
    /// </summary>
    public void Recovery(int recovery)
    {
        int currentHp = myParameter.GetCurrentHp();
        int maxHp = myParameter.GetMaxHp();
        if (currentHp <= 0 || currentHp >= maxHp)
        {
            return;
        }

        currentHp += recovery;
        if (currentHp > maxHp)
        {
            currentHp = maxHp;
        }
        myParameter.SetCurrentHp(currentHp);
        myParameter.targetDiffCurrentHp = currentHp;
    }
}
