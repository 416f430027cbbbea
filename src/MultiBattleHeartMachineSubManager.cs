/*
 * Keeps one side's heart collection machines, keyed by the smallest free integer ID, and builds
 * their controllers on grid cells. The heartMachineManager property picks the player or enemy
 * manager by _Side. DefaultBuild and BuildRun first append the cell to that manager's
 * activeGridPosList. CreateHeartMachineController then reads the last entry of that list, so the
 * append must come first. The new machine's ID, side and build state are also written onto the
 * heart object at that cell. RemoveHeartMachine undoes the grid registration and drops the
 * dictionary entry.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// fromサーバー
/// バトルハート装置サブマネージャー
/// </summary>
public class MultiBattleHeartMachineSubManager
{
    /// <summary>
    /// Selects which side's heart machine manager the property and RemoveHeartMachine use; it is
    /// also copied into each new machine's parameter and into the heart object it is built on.
    /// </summary>
    public BattleSide _Side;
    /// <summary>
    /// Keys come from getHeartMachinesID, so a key freed by RemoveHeartMachine is reused by the
    /// next build.
    /// </summary>
    public Dictionary<int, MultiBattleHeartMachineController> hmControllerDict = new Dictionary<int, MultiBattleHeartMachineController>();

    /// <summary>
    /// ハート装置マネージャーの取得
    /// </summary>
    /// <value>ハート装置マネージャー</value>
    private MultiBattleHeartMachineManager heartMachineManager
    {
        get
        {
            // Any side other than Enemys or Player yields null, so DefaultBuild, BuildRun and
            // CreateHeartMachineController need _Side set to one of those two first.
            if (_Side == BattleSide.Enemys)
            {
                return Toolbox.Get<SceneManager>().CurrentScene.Get<EnemysHeartMachineManager>().GetMultiBattleHeartMachineManager();
            }
            else if(_Side == BattleSide.Player)
            {
                return Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartMachineManager>().GetMultiBattleHeartMachineManager();
            }
            return null;
        }
    }

    /// <summary>
    /// ハート装置オブジェクトのIDを取得
    /// </summary>
    /// <returns>ハート装置オブジェクトのID</returns>
    public int getHeartMachinesID()
    {
        // Returns the smallest non-negative key not in use. The loop checks Count+1 candidates
        // against Count keys, so one of them is always free. Example: keys {0,1,3} give Count 3; 0
        // and 1 are taken, so 2 is returned.
        for (int i = 0; i <= hmControllerDict.Count; i++)
        {
            if (!hmControllerDict.ContainsKey(i))
                return i;
        }

        // ここにはこない
        return hmControllerDict.Count;
    }

    /// <summary>
    /// ハート装置オブジェクトの数を取得
    /// </summary>
    /// <returns>ハート装置オブジェクトの数</returns>
    public int GetHeartMachineObjCount()
    {
        return hmControllerDict.Count;
    }

    /// <summary>
    /// ハート採取装置パラメータを取得
    /// </summary>
    /// <param name="Id">ハート採取装置ID</param>
    /// <returns>ハート採取装置の情報</returns>
    public HeartMachineParameter GetHeartMachineParameter(int Id)
    {
        // An unknown ID yields null rather than throwing.
        if (!hmControllerDict.ContainsKey(Id))
            return null;

        return hmControllerDict[Id].GetHeartMachineParameter();
    }

    /// <summary>
    /// ハート装置オブジェクトの削除する
    /// </summary>
    /// <param name="id">削除したいハート装置のォブジェクトのID</param>
    public void RemoveHeartMachine(int id)
    {
        if (!hmControllerDict.ContainsKey(id))
            return;

        // Fetches the manager directly instead of using the property. For a side that is neither
        // Player nor Enemys, only the dictionary entry is removed.
        MultiBattleHeartMachineManager heartMachineManager = null;
        if (_Side == BattleSide.Player)
        {
            heartMachineManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartMachineManager>().GetMultiBattleHeartMachineManager();
            // 配置済みのグリッドからを削除
            heartMachineManager.RemoveActiveGridPosList(hmControllerDict[id].position);
        }
        else if (_Side == BattleSide.Enemys)
        {
            heartMachineManager = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemysHeartMachineManager>().GetMultiBattleHeartMachineManager();
            // 配置済みのグリッドからを削除
            heartMachineManager.RemoveActiveGridPosList(hmControllerDict[id].position);
        }

        // Runs after the position lookup above, which still needs the entry.
        hmControllerDict.Remove(id);
    }

    /// <summary>
    /// ハート採取装置の座標に一致するIDを取得
    /// </summary>
    /// <param name="point">ハート装置の座標</param>
    /// <returns>ハート装置IDOR-1</returns>
    public int GetHeartMachineId(Point point)
    {
        // Scans in dictionary order and returns the first machine whose stored grid position
        // equals point, or -1 if none matches.
        int retID = -1;

        foreach (KeyValuePair<int, MultiBattleHeartMachineController> hmControllerPair in hmControllerDict)
        {
            Point gridPos = hmControllerPair.Value.GetHeartMachineParameter().GetGridPosition();
            if (gridPos == point)
            {
                retID = hmControllerPair.Key;
                break;
            }
        }

        return retID;
    }

    /// <summary>
    /// ハート装置管理サブマネージャーの初期配置
    /// </summary>
    /// <param name="buildGrid">ハート装置の配置座標（に戻す情報）</param>
    public void DefaultBuild(Point buildGrid)
    {
        // Must happen before CreateHeartMachineController, which takes the build cell from the end
        // of this list.
        heartMachineManager.activeGridPosList.Add(buildGrid);

        // 成功したら、管理リストに登録
        int heartMachineId = getHeartMachinesID();
        // true makes the controller start at full HP in the Completed state, with no build phase.
        MultiBattleHeartMachineController machine = CreateHeartMachineController(heartMachineId, true);
        hmControllerDict.Add(heartMachineId, machine);

        BattleConsole.Log(_Side + "[" + heartMachineId + "] " + "ハート採取装置の初期配置 Pos(" + buildGrid.x + ", " + buildGrid.y + ")", true);
    }

    /// <summary>
    /// ハート採取装置の建造処理
    /// </summary>
    /// <param name="buildGrid">ハート採取装置の配置座標</param>
    public bool BuildRun(Point buildGrid, int a_builderId, bool a_isFree)
    {
        // Registers the cell before charging or creating, as CreateHeartMachineController reads
        // the newest list entry.
        heartMachineManager.activeGridPosList.Add(buildGrid);

        // Free builds skip the charge. This method does not check the balance itself, and it
        // returns true in every path.
        if(!a_isFree)
        {
            int heartCost = heartMachineManager.getCost();
            heartMachineManager.ConsumeHeart(heartCost);
        }

        // 成功したら、管理リストに登録
        int heartMachineId = getHeartMachinesID();
        // false gives the machine 1 HP and the None state, then calls BuildStart with a_builderId.
        MultiBattleHeartMachineController machine = CreateHeartMachineController(heartMachineId, false, a_builderId);

        hmControllerDict.Add(heartMachineId, machine);

        BattleConsole.Log(_Side + "[" + heartMachineId + "] " + "ハート採取装置の建造受け付け Pos(" + buildGrid.x + ", " + buildGrid.y + ")", true);

        return true;
    }

    /// <summary>
    /// ハート採取装置コントローラを生成
    /// </summary>
    /// <param name="fDef">初期配置か建造中か</param>
    /// <returns>生成したハート採取装置コントローラ</returns>
    private MultiBattleHeartMachineController CreateHeartMachineController(int Id, bool fDef, int a_builderId = 0)
    {
        // Uses the most recently added grid position as this machine's cell; an empty list would
        // make idx-1 equal to -1.
        int idx = heartMachineManager.activeGridPosList.Count;

        Point buildGridPos = heartMachineManager.activeGridPosList[idx - 1];

        MultiBattleStageManager _stageManager = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().GetMultiBattleStageManager();
        BaseGridMap _gridMap = _stageManager.GetGridMap();
        float grid_x = _gridMap.GetGridCenterPositionX(buildGridPos.x);
        float grid_z = _gridMap.GetGridCenterPositionY(buildGridPos.y);

        MultiBattleHeartMachineController con = new MultiBattleHeartMachineController();
        con.activeSelf = true;
        // World position is the cell centre, moved 0.1 toward negative z, the same offset
        // CreateHeartObject gives heart objects.
        con.position = new Vector3(grid_x, 0, grid_z - 0.1f);

        HeartMachineParameter hmParam = new HeartMachineParameter();
        hmParam.SetId(Id);
        hmParam.side = _Side;
        hmParam.SetMaxHp(heartMachineManager.getMaxHp());
        // A machine under construction starts at 1 HP. diffCurrentHp is set to match, and both are
        // overwritten to max below for initial placement.
        hmParam.SetCurrentHp(1);
        hmParam.diffCurrentHp = 1;
        hmParam.SetGridPosition(buildGridPos);
        hmParam.BuildState = HeartMachineController.State.None;
        hmParam.BuildWait = heartMachineManager.getCreateWaitSecTime();
        hmParam.RecoverNum = heartMachineManager.getRecoverHeartNum();
        hmParam.hmSubManager = this;

        //DEF
        hmParam.Defense = heartMachineManager.getDefense();

        // An initial placement skips construction: it gets full HP and is marked Completed before
        // the state is copied to the heart object.
        if (fDef)
        {
            hmParam.SetCurrentHp(heartMachineManager.getMaxHp());
            hmParam.diffCurrentHp = heartMachineManager.getMaxHp();
            hmParam.BuildState = HeartMachineController.State.Completed;
        }
        con.SetHeartMachineParameter(hmParam);

        con.index = Id;
        MultiBattleHeartObjManager heartObjManager = Toolbox.Get<SceneManager>().CurrentScene.Get<HeartObjManager>().GetMultiBattleHeartObjManager();
        // The heart object at the cell is located by converting world positions back to grid
        // points. If no heart is there, these three calls change nothing.
        heartObjManager.SetHeartTypeSide(buildGridPos, _Side);
        heartObjManager.SetHeartBuildState(buildGridPos, hmParam.BuildState);
        heartObjManager.SetHeartMachineId(buildGridPos, Id);

        // BuildStart runs only after the parameter is set and the heart object is tagged.
        if (!fDef)
        {
            con.BuildStart(a_builderId);
        }

        return con;
    }

}
