/*
 * Stores the stage's heart objects by integer ID and tracks, for each one, its owning side, the
 * build state of any machine on it, and that machine's ID. The machine sub-manager writes these
 * fields when it builds, and ClearHeartMachine resets them. Point-based lookups do a linear scan
 * and convert each controller's world position back to a grid point with gridConverter.
 * heartObjControllerDict, gridMap and gridConverter have no initialisers, so they must be assigned
 * before any call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// バトルハートオブジェクトマネージャー
/// </summary>
public class MultiBattleHeartObjManager
{
    /// <summary>
    /// それぞれのハートオブジェクトのParameter格納用
    /// </summary>
	public Dictionary<int, MultiBattleHeartObjController> heartObjControllerDict;
    /// <summary>
    /// Gives cell centre coordinates when CreateHeartObject positions a new heart.
    /// </summary>
    public BaseGridMap gridMap;
    /// <summary>
    /// Turns stored world positions back into grid points for every point-based lookup.
    /// </summary>
    public GridConverter gridConverter;

    /// <summary>
    /// 所有者のいないハートオブジェクトのIDリストを取得
    /// </summary>
    /// <returns>所有者のいないハートオブジェクトのIDリスト</returns>
    public List<int> GetStrayHeartIdList()
    {
        // Collects every heart whose side is still Unknown, meaning no machine has claimed it.
        List<int> isActiveHeartList = new List<int>();

        foreach (KeyValuePair<int, MultiBattleHeartObjController> heartObjControllersDict in heartObjControllerDict)
        {
            HeartObjParameter param = GetHeartObjParameter(heartObjControllersDict.Key);

            // GetHeartObjParameter cannot return null here, since the key comes from the
            // dictionary itself.
            if (param.side == BattleSide.Unknown)
            {
                // 所有者が無なら、管理リストに登録
                isActiveHeartList.Add(heartObjControllersDict.Key);
            }
        }

        return isActiveHeartList;
    }

    /// <summary>
    /// 生成するハートオブジェクトの数/ ステージID
    /// </summary>
    /// <returns>最大ハートオブジェクト数</returns>
    public int getHeartCountMax()
    {
        // Returns the number of hearts created so far, not a configured limit.
        return heartObjControllerDict.Count;
    }

    /// <summary>
    /// ハートオブジェクトのID
    /// </summary>
    /// <returns>ハートオブジェクトのID</returns>
    private int getHeartID()
    {
        // Same smallest-free-key search as the machine IDs: with keys {0,2}, 1 is returned.
        for (int i = 0; i <= heartObjControllerDict.Count; i++)
        {
            if (!heartObjControllerDict.ContainsKey(i))
                return i;
        }

        // ここにはこない
        return heartObjControllerDict.Count;
    }

    /// <summary>
    /// ハート採取装置の座標に一致するIDを取得
    /// </summary>
    /// <param name="point">ハート装置の座標</param>
    /// <returns>ハート装置ID or -1</returns>
    public int GetHeartId(Point point)
    {
        // 座標からハートのインデックス検索
        foreach (KeyValuePair<int, MultiBattleHeartObjController> heartControllersDict in heartObjControllerDict)
        {
            // Compares in grid space, so any world point that converts to the cell matches, and
            // the first match in dictionary order wins.
            Point gridPos = gridConverter.ConvertGridPosition(heartControllersDict.Value.position);
            if (gridPos == point)
                return heartControllersDict.Key;
        }

        return -1;
    }

    /// <summary>
    /// ハートオブジェクトのパラメータを取得
    /// </summary>
    /// <param name="id">ハートID</param>
    /// <returns>ハートオブジェクトパラメータ</returns>
    public HeartObjParameter GetHeartObjParameter(int id)
    {
        // Returns null for an unknown ID, so callers must check before dereferencing.
        if (!heartObjControllerDict.ContainsKey(id))
            return null;

        return heartObjControllerDict[id].GetHeartObjParameter();
    }

    /// <summary>
    /// ハートオブジェクトの所属属性を変更する
    /// </summary>
    /// <param name="point">ハートの座標</param>
    /// <param name="side">変更する所属属性</param>
    public void SetHeartTypeSide(Point point, BattleSide side)
    {
        // 座標からハートのインデックス検索
        foreach (KeyValuePair<int, MultiBattleHeartObjController> heartControllersDict in heartObjControllerDict)
        {
            // Only the first heart found at the point is updated. If no heart is there, nothing
            // changes.
            Point gridPos = gridConverter.ConvertGridPosition(heartControllersDict.Value.position);
            if (gridPos == point)
            {
                heartControllersDict.Value.GetHeartObjParameter().side = side;
                break;
            }
        }
    }

    /// <summary>
    /// ハートオブジェクトの建造ステートを変更する
    /// </summary>
    /// <param name="point">ハートの座標</param>
    /// <param name="state">変更する建造ステート</param>
    public void SetHeartBuildState(Point point, HeartMachineController.State state)
    {
        // 座標からハートのインデックス検索
        foreach (KeyValuePair<int, MultiBattleHeartObjController> heartControllersDict in heartObjControllerDict)
        {
            // Updates the state seen by GetBuildableHeartIdList; the same first-match rule
            // applies.
            Point gridPos = gridConverter.ConvertGridPosition(heartControllersDict.Value.position);
            if (gridPos == point)
            {
                heartControllersDict.Value.GetHeartObjParameter().MachineBuildState = state;
                break;
            }
        }
    }

    /// <summary>
    /// ハートオブジェクトの建設装置を更する
    /// </summary>
    /// <param name="point">ハートの座標</param>
    /// <param name="id">変更する建設装置ID</param>
    public void SetHeartMachineId(Point point, int id)
    {
        // 座標からハートのインデックス検索
        foreach (KeyValuePair<int, MultiBattleHeartObjController> heartControllersDict in heartObjControllerDict)
        {
            // Records which machine sits on this heart; ClearHeartMachine writes -1 here.
            Point gridPos = gridConverter.ConvertGridPosition(heartControllersDict.Value.position);
            if (gridPos == point)
            {
                heartControllersDict.Value.GetHeartObjParameter().MachineId = id;
                break;
            }
        }
    }

    /// <summary>
    /// ハート採取装置の管理情報をクリアする
    /// </summary>
    /// <param name="point">ハートの座標</param>
    public void ClearHeartMachine(Point point)
    {
        // Restores the same defaults CreateHeartObject sets: Unknown side, None state, and machine
        // ID -1.
        SetHeartTypeSide(point, BattleSide.Unknown);
        SetHeartBuildState(point, HeartMachineController.State.None);
        SetHeartMachineId(point, -1);
    }

    /// <summary>
    /// ハートオブジェクトを生成
    /// </summary>
    /// <param name="modelId"></param>
    /// <param name="targetGrid"></param>
    /// <param name="extraInit"></param>
    public void CreateHeartObject(string modelId, Point targetGrid, Action<int, MultiBattleHeartObjController> extraInit = null)
    {
        // The ID is chosen before the callback so extraInit receives the ID the controller will be
        // stored under.
        int id = getHeartID();

        float grid_x = gridMap.GetGridCenterPositionX(targetGrid.x);
        float grid_z = gridMap.GetGridCenterPositionY(targetGrid.y);

        MultiBattleHeartObjController con = new MultiBattleHeartObjController();
        // Runs before the position and parameter are assigned, so values the callback sets for
        // either are overwritten below.
        if (extraInit != null)
            extraInit(id, con);

        // The world position is the cell centre moved 0.1 toward negative z; GetHeartId and the
        // Set methods map it back to targetGrid.
        con.position = new Vector3(grid_x, 0, grid_z - 0.1f);

        HeartObjParameter param = new HeartObjParameter();
        // 初期所有者は無し
        param.side = BattleSide.Unknown;
        // 初期化ステートは無し
        param.MachineBuildState = HeartMachineController.State.None;
        // ハートオブジェクトにパラメータを登録
        con.SetHeartObjParameter(param);

        // 格納用のディクショナリーに登録(登録された順番でキーが決められる)
        heartObjControllerDict.Add(id, con);
    }

    /// <summary>
    /// 配置可能なハートのリスト
    /// </summary>
    /// <param name="a_side">プレイヤーサイド</param>
    /// <returns></returns>
	public List<int> GetBuildableHeartIdList(BattleSide a_side)
    {
        // Unowned hearts are always buildable. Hearts owned by a_side count only while their
        // machine is in BuildPause, so construction can resume.
        List<int> buildableHeartList = new List<int>();

        // 配置可能グリッド数を取得
        foreach (KeyValuePair<int, MultiBattleHeartObjController> heartObjControllersDict in heartObjControllerDict)
        {
            HeartObjParameter param = GetHeartObjParameter(heartObjControllersDict.Key);

            // 所有者が無なら
            if (param.side == BattleSide.Unknown)
            {
                // 管理リストに登録
                buildableHeartList.Add(heartObjControllersDict.Key);
            }
            // 所有者が自PLならかつ装置のステートが建設一時停止中の場合
            else if (param.side == a_side)
            {
                // Hearts owned by the other side are never listed, whatever their state.
                if (param.MachineBuildState == HeartMachineController.State.BuildPause)
                {
                    // 管理リストに登録
                    buildableHeartList.Add(heartObjControllersDict.Key);
                }
            }
        }

        return buildableHeartList;
    }

    /// <summary>
    /// Returns the controller itself rather than its parameter, or null when the ID is absent.
    /// </summary>
    public MultiBattleHeartObjController GetHeartObjController(int id)
    {
        if (!heartObjControllerDict.ContainsKey(id))
            return null;

        return heartObjControllerDict[id];
    }
}
