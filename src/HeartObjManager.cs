/*
 * Creates and tracks the heart point objects on the stage grid, keeping their GameObjects in a
 * dictionary by heart id. A MultiBattleHeartObjManager holds the grid map, converter, parameters
 * and controllers. CreateHeartAndMachine is the setup path: it gives both heart machine managers
 * their data, creates machine models in advance, places a heart on each heart cell and places a
 * finished machine on each cell owned by a side. Later calls from HeartMachineSubManager set a
 * point's side, build state and machine id by grid cell, which also switch sight visibility and
 * construction effects. Lookups by cell scan every heart object and convert its world position to
 * a grid cell.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeartObjManager : MonoBehaviour
{
    /// <summary>
    /// Filled by the callback in CreateHeartObject and reset by Init.
    /// </summary>
    private Dictionary<int, GameObject> heartObjectsDict;
    MultiBattleHeartObjManager multiBattleHeartObjManager = new MultiBattleHeartObjManager();
    public MultiBattleHeartObjManager GetMultiBattleHeartObjManager()
    {
        return multiBattleHeartObjManager;
    }
    private BaseGridMap gridMap
    {
        get { return multiBattleHeartObjManager.gridMap; }
        set { multiBattleHeartObjManager.gridMap = value; }
    }
    private GridConverter gridConverter
    {
        get { return multiBattleHeartObjManager.gridConverter; }
        set { multiBattleHeartObjManager.gridConverter = value; }
    }


    #region built-in methods

    // Use this for initialization
    void Start()
    {
        // Init runs before registration, so the dictionary and grid helpers exist by the time
        // other components can find this one in the scene.
        Init();
        Toolbox.Get<SceneManager>().CurrentScene.Set(this);
    }
    #endregion


    public void  Init()
    {
        heartObjectsDict = new Dictionary<int, GameObject>();
        // Both grid helpers come from the StageManager, so the stage must be set up before Init
        // runs.
        gridMap = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().GetGridMap();
        gridConverter = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().GetGridConverter();

        multiBattleHeartObjManager.heartObjControllerDict = new Dictionary<int, MultiBattleHeartObjController>();
    }

    /// <summary>
    /// 消費可能なハートが現在何個あるとかを求める
    /// </summary>
    public List<int> GetStrayHeartIdList() {
        return multiBattleHeartObjManager.GetStrayHeartIdList();
    }

    /// <summary>
    /// ハート(とハート採取装置)の最大数を返す
    /// </summary>
    public int getHeartCountMax() {
        return multiBattleHeartObjManager.getHeartCountMax();
    }

    /// <summary>
    /// ハートのObjを返す
    /// </summary>
    public GameObject GetHeartObject(int id) {
        if (!heartObjectsDict.ContainsKey(id)) return null;
        return heartObjectsDict[id];
    }

    /// <summary>
    /// ハートの状態を返す
    /// </summary>
    public HeartObjParameter GetHeartObjParameter(int id)
    {
        return multiBattleHeartObjManager.GetHeartObjParameter(id);
    }

    /// <summary>
    /// ハートのタイプを変更する
    /// </summary>
    public void SetHeartTypeSide( Point point, BattleSide side )
    {
        multiBattleHeartObjManager.SetHeartTypeSide( point, side );

        // 視界のオン・オフ
        SetSightVisible( point, side == BattleSide.Player );
    }

    /// <summary>
    /// ハートの状態を変更する
    /// </summary>
    public void SetHeartBuildState( Point point, HeartMachineController.State state )
    {
        multiBattleHeartObjManager.SetHeartBuildState( point, state );

        // 建造エフェクトの再生状態を変更する。
        if (state != HeartMachineController.State.Building) StopEffectConstruction( point );
        else StartEffectConstruction(point);
    }

    /// <summary>
    /// ハートにハート採取装置IDを登録する
    /// </summary>
    public void SetHeartMachineId( Point point, int id )
    {
        multiBattleHeartObjManager.SetHeartMachineId(point, id);
    }

    /// <summary>
    /// ハートからハート採取装置情報をクリアする
    /// </summary>
    public void ClearHeartMachine( Point point)
    {
        multiBattleHeartObjManager.ClearHeartMachine( point );

        // 視界オフ
        SetSightVisible(point, false);
    }



    /// <summary>
    /// ハートオブジェクトの生成とオブジェクト内の生成
    /// </summary>
    public void CreateHeartAndMachine(string heartObjModelId, HeartMachineData pMachineData, HeartMachineData eMachineData)
    {
        /* マネージャにマシンデータを登録する */
        Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartMachineManager>().machineData = pMachineData;
        // Both managers must already be registered in the scene. The default builds below read
        // each side's model id from this data.
        Toolbox.Get<SceneManager>().CurrentScene.Get<EnemysHeartMachineManager>().machineData = eMachineData;

        // モデルクリエイタでハートマシンのModelを用意しておく
        InitModelCreate(pMachineData, eMachineData, gridMap.HeartGridList.Count);

        foreach (var grid in gridMap.HeartGridList)
        {
            var gridPos = new Point(grid.X, grid.Y);

            // ここでハートを置いておく
            CreateHeartObject( heartObjModelId, gridPos );

            // ここでハートとハートマシンをリンクさせる
            var sid = grid.BattleSide;
            // Cells with a side other than Player or Enemys get only a heart. With the initial
            // placement flag set the cost check is skipped, so a sub manager is always returned
            // and the machine is built complete.
            switch ( sid )
            {
                case BattleSide.Player :
                    HeartMachineManager pHmManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartMachineManager>();
                    var pSubManager = pHmManager.CreateHeartMachineSubManager( sid, true );
                    pSubManager.DefaultBuild( gridPos );
                    break;
                case BattleSide.Enemys :
                    HeartMachineManager eHmManager = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemysHeartMachineManager>();
                    var eSubManager = eHmManager.CreateHeartMachineSubManager( sid, true );
                    eSubManager.DefaultBuild( gridPos );
                    break;
            }
        }
    }

    /// <summary>
    /// ハートオブジェクトの生成とコントローラ生成
    /// </summary>
    private void CreateHeartObject( string modelId, Point targetGrid )
    {
        // The inner manager assigns the id and controller and calls back with them. The model is
        // shown, given a HeartObjController if it lacks one, linked to the inner controller and
        // stored under the id; a repeated id makes Dictionary.Add throw.
        multiBattleHeartObjManager.CreateHeartObject( modelId, targetGrid, (int id, MultiBattleHeartObjController controller) =>
        {
            /* ハートモデルの生成 */
            GameObject model = Toolbox.Get<ModelCreator>().CreateHeartModel(modelId, id);
            if (!model.activeInHierarchy)
            {
                model.SetActive(true);
            }
            
            /* コントローラの用意 */
            if (model.GetComponent<HeartObjController>() == null)
            {
                model.AddComponent<HeartObjController>();
            }
            model.GetComponent<HeartObjController>().multiBattleHeartObjController = controller;
            
            heartObjectsDict.Add(id, model);

            // 視界追加
            BaseSceneBattle scene = Toolbox.Get<SceneManager>().CurrentScene as BaseSceneBattle;
            // Sight is set up only in a battle scene with sight enabled. The point's sight is made
            // with the value 4, outLook is set to 4, and the sight starts hidden before being
            // added to the scene's sight objects.
            if (scene == null) return;
            if (!scene.isSight) return;
            HeartObjController controllerObj = model.GetComponent<HeartObjController>();
            controllerObj.SetSight(scene.SetSightObject(controllerObj.transform, 4f));
            controllerObj.outLook = 4.0f;
            controllerObj.SetSightVisible(false);
            scene.AddSightObject(controllerObj);
        });
    }

    /// <summary>
    /// ハート採取装置モデルの生成
    /// </summary>
    /// <param name="pMachineData"></param>
    /// <param name="eMachineData"></param>
    /// <param name="max"></param>
    public void InitModelCreate(HeartMachineData pMachineData, HeartMachineData eMachineData, int max)
    {
        // とりあえず最大個数作っておく
        for (int i = 0; i < max; i++)
        {
            GameObject hmModel = Toolbox.Get<ModelCreator>().CreateHeartMachineModel(pMachineData.ModelId, BattleSide.Player, i);
            GameObject hmModelE = Toolbox.Get<ModelCreator>().CreateHeartMachineModel(eMachineData.ModelId, BattleSide.Enemys, i);
            // Deactivated right after creation so the models stay hidden until a build uses them.
            hmModel.SetActive(false);
            hmModelE.SetActive(false);
        }
    }


    public void StartEffectConstruction( Point a_point )
    {
        foreach (KeyValuePair<int, GameObject> kvp in heartObjectsDict)
        {
            // Converts each heart's world position to a cell and acts on the first match only.
            // Nothing happens when no heart sits on the cell.
            Point buildGrid = gridConverter.ConvertGridPosition( kvp.Value.transform.position );
            if( buildGrid == a_point ){
                kvp.Value.GetComponent<HeartObjController>().StartEffectConstruction();
                break;
            }
        }
    }

    public void StopEffectConstruction( Point a_point )
    {
        // Uses the same scan as StartEffectConstruction but stops the effect instead.
        foreach (KeyValuePair<int, GameObject> kvp in heartObjectsDict)
        {
            Point buildGrid = gridConverter.ConvertGridPosition( kvp.Value.transform.position );
            if( buildGrid == a_point ){
                kvp.Value.GetComponent<HeartObjController>().StopEffectConstruction();
                break;
            }
        }
    }

    // 視界のオン・オフを切り替える
    public void SetSightVisible(Point a_point, bool a_isSight )
    {
        HeartObjController controller = GetHeartController(a_point);
        // A cell with no heart leaves nothing to change.
        if (controller == null) return;
        controller.SetSightVisible( a_isSight );
    }

    /// <summary>
    /// ハートObjControllerを返す
    /// </summary>
    public HeartObjController GetHeartController( Point a_point )
    {
        // Scans every heart, so the cost grows with the heart count. Returns null when no heart
        // converts to the given cell.
        foreach (KeyValuePair<int, GameObject> kvp in heartObjectsDict)
        {
            Point pos = gridConverter.ConvertGridPosition( kvp.Value.transform.position );
            if ( pos == a_point ) return kvp.Value.GetComponent<HeartObjController>();
        }
        return null;
    }

    public HeartObjController GetHeartController( int a_index )
    {
        // Direct lookup by heart id; returns null when the id is unknown.
        if (!heartObjectsDict.ContainsKey(a_index)) return null;
        return heartObjectsDict[a_index].GetComponent<HeartObjController>();
    }

    /// <summary>
    /// 指定したサイドが建造可能なハートのIndexリストを返す
    /// </summary>
    /// <param name="a_side">Player or Enemys</param>
    /// <returns>List HeartIdList</returns>
    public List<int> GetBuildableHeartIdList( BattleSide a_side )
    {
        return multiBattleHeartObjManager.GetBuildableHeartIdList(a_side);
    }

    /// <summary>
    /// 指定したグリッド位置の Id
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    public int GetHeartId(Point point)
    {
        return multiBattleHeartObjManager.GetHeartId(point);
    }



}
