/*
 * Holds one side's heart machine settings and grid reservations. Each cost, time, HP, income and
 * defense getter reads m_data when it is set and falls back to the constants below when it is
 * null. activeGridPosList holds reserved grid cells: isBuildPermit rejects a reserved cell and
 * RemoveActiveGridPosList releases one. Controller and parameter lookups go through HmSubManager
 * and return an empty dictionary, -1 or null while it is unset. The heart balance comes from the
 * GetMyHeart delegate.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MultiBattleHeartMachineManager
{
    /// <summary>
    /// These constants are used only while m_data is null.
    /// </summary>
    private const int CREATE_WAIT_SEC = 15;             // 建造所要時間
    private const int MACHINE_HP_MAX = 1000;            // 採取装置のHPマックス
    private const int OneSec_GET_NUM = 3;               // 1秒あたりの入手ハート数
    private const int CREATE_COST = 30;                 // ハート採取装置建造コスト
    private const int DEFENSE = 0;

    public MultiBattleHeartMachineSubManager HmSubManager;                    // ハート採取装置
    /// <summary>
    /// Must be created by InitActiveGridPosList before isBuildPermit runs, because that method
    /// iterates it without a null check.
    /// </summary>
    public List<Point> activeGridPosList;                // ハート採取装置で予約済みのグリッド位置
    public Func<BattleSide, bool, object> CreateHeartMachineSubManager;
    public HeartMachineData m_data;

    public BattleSide Side;
    /// <summary>
    /// Read through myHeart by isCostMeetRequirement, so it must be assigned before any cost check.
    /// </summary>
    public Func<int> GetMyHeart;
    public Action<int> ConsumeHeart;

    public HeartMachineData machineData
    {
        get
        {
            return m_data;
        }
        set
        {
            m_data = value;
        }
    }

    protected int myHeart
    {
        get
        {
            return GetMyHeart();
        }
    }

    /// <summary>
    /// ハート採取装置を作成するための予約済みグリッドからひとつ削除する
    /// </summary>
    /// <param name="position"></param>
    public void RemoveActiveGridPosList(Vector3 position)
    {
        // Converts the world position to a grid cell, then removes a single matching reservation
        // even if the cell appears more than once. A null list is left alone.
        GridConverter conv = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().GetGridConverter();
        Point gridPos = conv.ConvertGridPosition(position);
        List<Point> activeList = activeGridPosList;
        if (activeList != null)
        {
            for (int index = activeList.Count - 1; index >= 0; index--)
            {
                if (activeList[index] == gridPos)
                {
                    activeList.Remove(activeList[index]);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// ハート採取装置が建造可能か
    /// </summary>
    /// <param name="buildGrid"></param>
    public bool isBuildPermit(Point buildGrid)
    {
        // この地点にハート採取装置が作れるかを返します。
        foreach (Point gridPos in activeGridPosList)
        {
            if (buildGrid == gridPos)
            {
                BattleConsole.Log("現在このグリッド(" + buildGrid.x + ", " + buildGrid.y + ")にはハート採取装置を建造出来ません！", true);
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// ハート装置コストの取得
    /// </summary>
    /// <returns>The cost.</returns>
    public int getCost()
    {
        if (m_data == null)
        {
            return CREATE_COST;
        }

        return m_data.BuildCost;
    }

    /// <summary>
    /// ハート採取装置の建造時間の取得
    /// </summary>
    /// <returns>The create wait sec time.</returns>
    public int getCreateWaitSecTime()
    {
        if (m_data == null)
        {
            return CREATE_WAIT_SEC;
        }

        return m_data.BuildTimeSec;
    }

    /// <summary>
    /// ハート採取装置のHPの取得
    /// </summary>
    /// <returns>The max hp.</returns>
    public int getMaxHp()
    {
        if (m_data == null)
        {
            return MACHINE_HP_MAX;
        }
        return m_data.MaxHp;
    }

    /// <summary>
    /// ハートの自動獲得数の取得
    /// </summary>
    /// <returns>The recover heart number.</returns>
    public int getRecoverHeartNum()
    {
        if (m_data == null)
        {
            return OneSec_GET_NUM;
        }
        return m_data.OneSecPlusHearts;
    }

    /// <summary>
    /// コストを満たしていればtrueを返却する
    /// </summary>
    /// <returns><c>true</c> if this instance is cost meet requirement the specified cost; otherwise, <c>false</c>.</returns>
    /// <param name="cost">Cost.</param>
    public bool isCostMeetRequirement(int cost)
    {
        // A cost equal to the balance counts as met: a cost of 30 with 30 hearts returns true.
        return cost <= myHeart;
    }

    /// <summary>
    /// 防衛力の取得
    /// </summary>
    /// <returns> The defense value.</returns>
    public int getDefense()
    {
        if (m_data == null)
        {
            return DEFENSE;
        }

        return m_data.Defense;
    }

    /// <summary>
    /// すべてのハート装置の位置を取得する
    /// </summary>
    /// <returns>The hear machines grid positions.</returns>
    public Dictionary<int, Point> GetHeartMachinesGridPositions()
    {
        // A fresh snapshot keyed by machine id; it is empty while HmSubManager is unset.
        Dictionary<int, Point> retDict = new Dictionary<int, Point>();
        if (HmSubManager != null)
        {
            foreach (KeyValuePair<int, MultiBattleHeartMachineController> pair in HmSubManager.hmControllerDict)
            {
                retDict.Add(pair.Key, pair.Value.GetHeartMachineParameter().GetGridPosition());
            }
        }

        return retDict;
    }

    /// <summary>
    /// Gets the hear machines identifier on grid position.
    /// </summary>
    /// <returns>The hear machines identifier on grid position.</returns>
    /// <param name="point">Point.</param>
    public int GetHeartMachinesIdOnGridPosition(Point point)
    {
        // -1 means there is no sub manager; otherwise the sub manager's own result is returned
        // unchanged.
        if (HmSubManager == null)
        {
            return -1;
        }

        return HmSubManager.GetHeartMachineId(point);
    }

    public Dictionary<int, MultiBattleHeartMachineController> GetHeartMachineChontrollers()
    {
        // A copy of the sub manager's dictionary, so callers can change it without affecting the
        // sub manager.
        Dictionary<int, MultiBattleHeartMachineController> retDict = new Dictionary<int, MultiBattleHeartMachineController>();
        if (HmSubManager == null)
        {
            return retDict;
        }
        foreach (KeyValuePair<int, MultiBattleHeartMachineController> pair in HmSubManager.hmControllerDict)
        {
            retDict.Add(pair.Key, pair.Value);
        }

        return retDict;
    }

    public HeartMachineParameter GetHeartMachineParameter(int Id)
    {
        if (HmSubManager == null)
        {
            return null;
        }

        return HmSubManager.GetHeartMachineParameter(Id);
    }

    public MultiBattleHeartMachineController GetHeartMachineController(int Id)
    {
        // Copies the whole controller dictionary on every lookup, so each call costs time
        // proportional to the number of machines.
        Dictionary<int, MultiBattleHeartMachineController> dict = GetHeartMachineChontrollers();
        if (!dict.ContainsKey(Id))
        {
            return null;
        }
        return dict[Id];
    }

    public void InitActiveGridPosList()
    {
        // Replaces any existing list, dropping every reservation.
        activeGridPosList = new List<Point>();
    }
}
