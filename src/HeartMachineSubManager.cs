/*
 * Owns the GameObjects of one side's heart collection machines, keyed by machine id, alongside a
 * MultiBattleHeartMachineSubManager. That inner object holds the side, id allocation, parameters
 * and controllers. DefaultBuild and BuildRun first append the grid cell to the owning manager's
 * activeGridPosList and take the next id. They then create the model, parameter, controller and
 * heart point links, and register the object in both dictionaries under that id. The owning
 * HeartMachineManager is looked up from the scene by Side on each access, and RemoveHeartMachine
 * undoes the registration and hides the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeartMachineSubManager : MonoBehaviour
{
    #region public

    // ハート採取装置Indexとオブジェクトのリンク
    public Dictionary<int, GameObject> hmObjectsDict;

    MultiBattleHeartMachineSubManager multiBattleHeartMachineSubManager = new MultiBattleHeartMachineSubManager();
    public MultiBattleHeartMachineSubManager GetMultiBattleHeartMachineSubManager()
    {
        return multiBattleHeartMachineSubManager;
    }

    private BattleSide _Side
    {
        get { return multiBattleHeartMachineSubManager._Side; }
        set { multiBattleHeartMachineSubManager._Side = value; }
    }
    public BattleSide Side{
        get { return _Side; }
        set { _Side = value; }
    }

    private HeartMachineManager heartMachineManager {
        get {
            // Resolved again on every access: Enemys and Player map to their scene managers, and
            // any other side gives null.
            if( _Side == BattleSide.Enemys ) return Toolbox.Get<SceneManager>().CurrentScene.Get<EnemysHeartMachineManager>();
            if( _Side == BattleSide.Player ) return Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartMachineManager>();
            return null;
        }
    }
    private HeartObjManager m_heartObjManager;
    /// <summary>
    /// Fetched from the current scene on first use and cached after that.
    /// </summary>
    private HeartObjManager heartObjManager {
        get {
            if ( m_heartObjManager == null ) {
                m_heartObjManager = Toolbox.Get<SceneManager>().CurrentScene.Get<HeartObjManager>();
            }
            return m_heartObjManager;
        }
    }
    #endregion


    #region built-in methods
    void Awake()
    {
        // Awake runs as soon as AddComponent attaches this component, so both dictionaries exist
        // before the first build call.
        InitObjectsDict();
    }

    // Use this for initialization
    void Start()
    {
    }
    #endregion


    #region
    /// <summary>
    /// 建造するハート採取装置ID(Index)の取得
    /// 将来的な拡張性のため、IDで管理
    /// </summary>
    private int getHeartMachinesID()
    {
        return multiBattleHeartMachineSubManager.getHeartMachinesID();
    }

    /// <summary>
    /// ハート採取装置用のGameObject(prefab)を生成 (create模型)
    /// return: 生成したObj
    /// </summary>
    private GameObject CreateHeartMachineObject(int Id, bool fDef, int a_builderId = 0)
    {
        // グリッドの中心位置を求める
        int index = heartMachineManager.activeGridPosList.Count;
        // Uses the last cell in the owning manager's list, so callers must append the target cell
        // first; both build methods do this.
        Point gridPos = heartMachineManager.activeGridPosList[index-1];
        BaseGridMap gridMap = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().GetGridMap();
        var posx = gridMap.GetGridCenterPositionX( gridPos.x );
        var posz = gridMap.GetGridCenterPositionY( gridPos.y );

        // Hmodelを小さく見せるため、深めにモデルを設置する
        var obj = Toolbox.Get<ModelCreator>().CreateHeartMachineModel(heartMachineManager.getModelName(), Side, Id);
        obj.SetActive( true );
        obj.transform.position = new Vector3( posx, 0, posz-0.1f );
        // A machine under construction starts at zero scale and so is not visible. Initial
        // placement resets the scale to one below.
        obj.transform.localScale = Vector3.zero;
        
        
        // ハート採取装置のパラメタ生成
        var param = new HeartMachineParameter();
        param.SetId( Id );
        param.side         = Side;
        param.SetMaxHp       ( heartMachineManager.getMaxHp()           );
        // A new build starts at 1 HP in state None. Initial placement replaces this with max HP
        // and the Completed state.
        param.SetCurrentHp   ( 1                 );
        param.diffCurrentHp  = 1;
        param.SetGridPosition( gridPos );
        param.BuildState   = HeartMachineController.State.None;
        param.BuildWait    = heartMachineManager.getCreateWaitSecTime();
        param.RecoverNum   = heartMachineManager.getRecoverHeartNum();
        param.Defense      = heartMachineManager.getDefense();
        
        if( fDef )
        {
            param.SetCurrentHp( heartMachineManager.getMaxHp() );
            param.diffCurrentHp = heartMachineManager.getMaxHp();
            param.BuildState = HeartMachineController.State.Completed;
            obj.transform.localScale = Vector3.one;
        }

        // HeartMachineControllerの設定
        HeartMachineController controller = obj.GetComponent<HeartMachineController>();
        // A model without a controller gets a new one with a fresh inner controller. An existing
        // controller is reset with InitVarbs and keeps its inner controller.
        if (controller == null)
        {
            controller = obj.AddComponent<HeartMachineController>();
            controller.multiBattleHeartMachineController = new MultiBattleHeartMachineController();
        }else{
            controller.InitVarbs();
        }
        controller.SetHeartMachineParameter(param);
        controller.hmSubManager = this;
        controller.index = Id;

        // ハートポイントの設定
        heartObjManager.SetHeartTypeSide(gridPos, Side);
        // Marks the heart point with its side, build state and machine id. Only the player side
        // makes the point's sight visible, and any state other than Building stops the
        // construction effect.
        heartObjManager.SetHeartBuildState(gridPos, param.BuildState);
        heartObjManager.SetHeartMachineId(gridPos, Id);

        // ハートポイントの取得
        var heartObjController = heartObjManager.GetHeartController(gridPos);
        controller.heartObjController = heartObjController;
        // Initial placement marks the heart point as placed from the start. Otherwise construction
        // begins with the given builder id.
        if( fDef )
            heartObjController.SetInitialPlacement();

        if( !fDef )
            controller.BuildStart( a_builderId );

        return obj;
    }
    #endregion


    #region
    /// <summary>
    /// ハート採取装置Objの総数を返す
    /// </summary>
    public int GetHeartMachineObjCount()
    {
        return multiBattleHeartMachineSubManager.GetHeartMachineObjCount();
    }

    /// <summary>
    /// ハート採取装置のオブジェクトを返す
    /// </summary>
    public GameObject GetHeartMachine(int Id)
    {
        if (!hmObjectsDict.ContainsKey(Id)) return null;
        return hmObjectsDict[Id];
    }

    /// <summary>
    /// ハート採取装置の制御オブジェクトを返す
    /// </summary>
    public HeartMachineController GetHeartMachineController(int Id)
    {
        if (!hmObjectsDict.ContainsKey(Id)) return null;
        // Null when the id is unknown or when the object has no HeartMachineController.
        return hmObjectsDict[Id].GetComponent<HeartMachineController>();
    }

    /// <summary>
    /// ハート採取装置のパラメタを返す
    /// </summary>
    public HeartMachineParameter GetHeartMachineParameter(int Id)
    {
        return multiBattleHeartMachineSubManager.GetHeartMachineParameter(Id);
    }


    public int GetHeartMachineId(Point point)
    {
        return multiBattleHeartMachineSubManager.GetHeartMachineId(point);
    }

    #endregion




    #region
    /// <summary>
    /// 初期配置 (ハート採取装置をいきなり建造済み状態で設置する)
    /// </summary>
    public void DefaultBuild(Point buildGrid)
    {
        // 配置座標をリストに保持
        heartMachineManager.activeGridPosList.Add(buildGrid);

        // 建造するHMID(Index)の取得
        int buildHmId = this.getHeartMachinesID();
        
        // ハート採取装置の作成
        var hmObj = CreateHeartMachineObject( buildHmId, true );

        // オブジェクトのリストに追加
        hmObjectsDict.Add( buildHmId, hmObj );
        // The same id keys both dictionaries, and Dictionary.Add throws if that id is already
        // present.
        multiBattleHeartMachineSubManager.hmControllerDict.Add( buildHmId, hmObj.GetComponent<HeartMachineController>().multiBattleHeartMachineController ); 

        // 建造通知
        BattleConsole.Log( string.Empty + Side + "[" + buildHmId + "] ハート採取装置の初期配置 Pos(" + buildGrid.x + ", " + buildGrid.y + ")", true );
    }

    /// <summary>
    /// ハート採取装置の建造.
    /// </summary>
    public bool BuildRun(Point buildGrid, int a_builderId /* worker id */, bool a_isFree )
    {
        // 配置座標をリストに保持
        heartMachineManager.activeGridPosList.Add(buildGrid);
        
        // コスト消費
        if( !a_isFree ){
            int cost = heartMachineManager.getCost();
            // The cost is taken here without being compared to the current hearts. That comparison
            // happens in HeartMachineManager.CreateHeartMachineSubManager when fDefaultBuild is
            // false.
            heartMachineManager.ConsumeHeart( cost );
        }
        
        // 建造するHMID(Index)の取得
        int buildHmId = this.getHeartMachinesID();
        
        // ハート採取装置の作成
        var hmObj = CreateHeartMachineObject( buildHmId, false, a_builderId );

        // オブジェクトのリストに追加
        hmObjectsDict.Add( buildHmId, hmObj );
        multiBattleHeartMachineSubManager.hmControllerDict.Add( buildHmId, hmObj.GetComponent<HeartMachineController>().multiBattleHeartMachineController ); 
        // 建造通知
        BattleConsole.Log( string.Empty + Side + "[" + buildHmId + "] ハート採取装置の建造受け付け Pos(" + buildGrid.x + ", " + buildGrid.y + ")", true );
        // Always true once the steps above have finished.
        return true;
    }
    #endregion



    #region
    public void RemoveHeartMachine(int id)
    {
        // Unknown ids are ignored. Otherwise the inner sub manager drops the id first, then the
        // object is deactivated rather than destroyed and taken out of the dictionary.
        if (!hmObjectsDict.ContainsKey(id)) return;
        multiBattleHeartMachineSubManager.RemoveHeartMachine( id );
        var hmObj = hmObjectsDict[id];
        hmObj.SetActive( false );
        hmObjectsDict.Remove(id);
    }

    public void InitObjectsDict()
    {
        // Replaces both dictionaries, dropping references to any existing objects without hiding
        // them.
        hmObjectsDict   = new Dictionary<int, GameObject>();
        multiBattleHeartMachineSubManager.hmControllerDict = new Dictionary<int, MultiBattleHeartMachineController>();
    }
    #endregion
}
