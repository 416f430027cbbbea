/*
 * Manages one battle side's heart collection machines as a component placed in front of a
 * MultiBattleHeartMachineManager. That shared object holds the machine data, side, heart callbacks
 * and occupied grid list that the properties here read and write. A subclass must set Side,
 * GetMyHeart and ConsumeHeart before any cost check runs. CreateHeartMachineSubManager attaches
 * one HeartMachineSubManager to the stage object on first use and links its inner sub manager into
 * the shared one, and the per-machine lookups go through that sub manager. Removal, controller
 * listing and target icon checks combine the grid list, machine ids and build progress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class HeartMachineManager : MonoBehaviour
{
    public HeartMachineSubManager HmSubManager;
    /// <summary>
    /// Field initializers run before the constructor body, so this object exists when the
    /// constructor hands it a delegate. The properties below keep their values in this object
    /// rather than in fields of this class.
    /// </summary>
    MultiBattleHeartMachineManager multiBattleHeartMachineManager = new MultiBattleHeartMachineManager();
    public MultiBattleHeartMachineManager GetMultiBattleHeartMachineManager()
    {
        return multiBattleHeartMachineManager;
    }

    public HeartMachineManager()
    {
        // Lets the shared manager create sub managers through this component, so the stage object
        // gets the component and the two layers stay linked.
        multiBattleHeartMachineManager.CreateHeartMachineSubManager = CreateHeartMachineSubManager;
    }
    #region
    /// <summary>
    /// Goes through m_data to the shared manager. getModelName reads ModelId from it and returns an
    /// empty string while it is unset.
    /// </summary>
    public HeartMachineData machineData
    {
        get { return m_data; }
        set { m_data = value; }
    }

    private HeartMachineData m_data
    {
        get { return multiBattleHeartMachineManager.m_data; }
        set { multiBattleHeartMachineManager.m_data = value; }
    }

    public BattleSide Side
    {
        get { return multiBattleHeartMachineManager.Side; }
        set { multiBattleHeartMachineManager.Side = value; }
    }

    /// <summary>
    /// Must be assigned before myHeart is read, because myHeart calls it directly.
    /// PlayerHeartMachineManager binds it to the player heart count in Start.
    /// </summary>
    protected Func<int> GetMyHeart
    {
        get { return multiBattleHeartMachineManager.GetMyHeart; }
        set { multiBattleHeartMachineManager.GetMyHeart = value; }
    }
    /// <summary>
    /// HeartMachineSubManager.BuildRun calls this with the build cost whenever the build is not
    /// free.
    /// </summary>
    public Action<int> ConsumeHeart
    {
        get { return multiBattleHeartMachineManager.ConsumeHeart; }
        set { multiBattleHeartMachineManager.ConsumeHeart = value; }
    }
    protected int myHeart
    {
        get { return GetMyHeart(); }
    }

    public List<Point> activeGridPosList
    {
        get { return multiBattleHeartMachineManager.activeGridPosList; }
        set { multiBattleHeartMachineManager.activeGridPosList = value; }
    }
        // 配置を行っているハート採取装置の設置済みグリッド
        // 配置数の把握などに使用する

    public string getModelName()
    {
        if (m_data == null) return String.Empty;
        return m_data.ModelId;
    }

    public int getCost()
    {
        return multiBattleHeartMachineManager.getCost();
    }

    public int getCreateWaitSecTime()
    {
        return multiBattleHeartMachineManager.getCreateWaitSecTime();
    }

    public int getMaxHp()
    {
        return multiBattleHeartMachineManager.getMaxHp();
    }

    public int getDefense()
    {
        return multiBattleHeartMachineManager.getDefense();
    }

    public int getRecoverHeartNum()
    {
        return multiBattleHeartMachineManager.getRecoverHeartNum();
    }

    public bool isCostMeetRequirement(int cost)
    {
        return multiBattleHeartMachineManager.isCostMeetRequirement(cost);
    }
    #endregion

    /// <summary>
    /// Stays zero until CreateHeartMachineSubManager has attached the sub manager.
    /// </summary>
    public int GetHeartMachinesCount()
    {
        if (HmSubManager == null) return 0;
        return HmSubManager.GetHeartMachineObjCount();
    }

    public GameObject GetHeartMachine(int Id)
    {
        if (HmSubManager == null) return null;
        return HmSubManager.GetHeartMachine(Id);
    }

    public HeartMachineController GetHeartMachineController(int Id)
    {
        // A negative id returns null without any dictionary lookup.
        if (HmSubManager == null || Id < 0) return null;
        return HmSubManager.GetHeartMachineController(Id);
    }

    public HeartMachineParameter GetHeartMachineParameter(int Id)
    {
        return multiBattleHeartMachineManager.GetHeartMachineParameter(Id);
    }

    public int GetHeartMachinesIdOnGridPosition(Point point)
    {
        return multiBattleHeartMachineManager.GetHeartMachinesIdOnGridPosition(point);
    }

    public Dictionary<int, Point> GetHeartMachinesGridPositions() {
        return multiBattleHeartMachineManager.GetHeartMachinesGridPositions();
    }
        // 全てのハート採取装置の位置を id に対応させて返す。

    #region

    /// <summary>
    /// 配置場所制限チェック
    /// 本来は島毎にチェックを行う
    ///</summary>
    public bool isBuildPermit(Point buildGrid)
    {
        return multiBattleHeartMachineManager.isBuildPermit(buildGrid);
    }

    /// <summary>
    /// Returns the single sub manager shared by every call, or null when a paid build lacks hearts.
    /// </summary>
    public HeartMachineSubManager CreateHeartMachineSubManager(BattleSide side, bool fDefaultBuild)
    {
        // 初期配置
        if (!fDefaultBuild)
        {
            // ハートの量チェック
            int cost = getCost();
            // Skipped for initial placement, so a call with fDefaultBuild true always reaches the
            // return below. A shortfall is logged with the side and current heart count before
            // null is returned.
            if( !isCostMeetRequirement(cost) )
            {
                BattleConsole.Log("["+side+"]:ハート採取装置建造のためのハートが足りません！ 現在のハート数:" + myHeart, true);
                return null;
            }
        }
        
        // MachineObjectのコンポーネントを作成。(削除するのはScene終了時に破棄される) 
        GameObject stageObj = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().GetStage();
        // The component is added to the stage object only on the first call and reused after that.
        // Its inner sub manager is handed to the shared manager at the same time.
        if( HmSubManager == null )
        {
            HmSubManager = stageObj.AddComponent<HeartMachineSubManager>();
            GetMultiBattleHeartMachineManager().HmSubManager = HmSubManager.GetMultiBattleHeartMachineSubManager();
        }
        // Rewritten on every call. HeartMachineSubManager uses Side to find its owning manager, so
        // it must be right before DefaultBuild or BuildRun runs.
        HmSubManager.Side = side;            // どっち側が持つHmか
        return HmSubManager;
    }


    #endregion

    #region
    /// <summary>
    /// 配置している座標を除外する
    /// </summary>
    public void RemoveActiveGridPosList( Vector3 position )
    {
        // 指定された座標(position)から、グリッドの位置を取得
        GridConverter converter = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().GetGridConverter();
        // Turns the world position into the same grid cell form that activeGridPosList stores.
        Point targetGridPos = converter.ConvertGridPosition( position );
        
        // Removes only one entry equal to the cell and then returns. The list is left unchanged
        // when nothing matches or when the list is null.
        List<Point> _activeGreidPosList = activeGridPosList;
        if( _activeGreidPosList != null )
        for(int i=_activeGreidPosList.Count-1; i >= 0 ; i-- )
        {
            if( _activeGreidPosList[i] == targetGridPos )
            {
                _activeGreidPosList.Remove( _activeGreidPosList[i] );
                return;
            }
        }
    }

    public void RemoveAllHeartMachines()
    {
        // The count is read once, and ids 0 to max-1 are passed on. RemoveHeartMachine ignores ids
        // it does not hold; for example, with 3 machines, ids 0, 1 and 2 are removed.
        int max = GetHeartMachinesCount();

        if( max > 0 ) 
        {
            for( int i=0; i < max; ++i ){
                HmSubManager.RemoveHeartMachine( i );
            }
        }
    }

    public Dictionary<int, HeartMachineController> GetHeartMachineChontrollers()
    {
        // Builds a new dictionary on each call, keyed by machine id. An entry is added only where
        // Utility.ComponentNullCheck returns true, and the result is empty when no sub manager
        // exists.
        Dictionary<int, HeartMachineController> controllers = new Dictionary<int,HeartMachineController>();
        if( HmSubManager == null ) return controllers;

        foreach( KeyValuePair<int, GameObject> _kvp in HmSubManager.hmObjectsDict ) {
            HeartMachineController controller;
            if( Utility.ComponentNullCheck<HeartMachineController>( _kvp.Value, out controller ) )
            {
                controllers.Add( _kvp.Key, controller );
            }
        }
        return controllers;
    }
    /// <summary>
    /// 配置している座標へのアクセス
    /// </summary>
    public void InitActiveGridPosList()
    {
        multiBattleHeartMachineManager.InitActiveGridPosList();
    }
    #endregion


    public bool IsTargetIconOnGridPosition(Point point)
    {
        // Finds the machine id on the cell and reuses the index check below.
        int index = GetHeartMachinesIdOnGridPosition(point);
        return IsTargetIconOnIndex(index);
    }

    /// <summary> ハートマシンIndex入力式 _isOn()
    /// ハート採取装置の建造完了状況からTargetIconを表示できるかを判定する
    /// 引数 : hm : Index(0～5)
    /// 戻値 : Targetアイコンが表示されるなら true>
    /// </summary>
    public bool IsTargetIconOnIndex(int a_index)
    {
        if (a_index == -1) return true;   // ハートマシン無しで均しならずっとターゲットアクティブ

        var hmController = GetHeartMachineController(a_index);
        // True while construction is unfinished: a progress of 0.5 gives true, and 1.0 gives
        // false.
        return hmController.getBuildProgress() < 1.0f;
    }

}
