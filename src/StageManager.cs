using UnityEngine;

/// <summary>
/// The stage info, grid map and converter live in MultiBattleStageManager; the properties below
/// only forward to it.
/// </summary>
public class StageManager : MonoBehaviour {

	GameObject stage;

	MultiBattleStageManager multiBattleStageManager=new MultiBattleStageManager();
	public MultiBattleStageManager GetMultiBattleStageManager(){
		return multiBattleStageManager;
	}

	StageInfo stageInfo{
		get{ return multiBattleStageManager.stageInfo;}
		set{ multiBattleStageManager.stageInfo=value;}
	}

	BaseGridMap gridMap{
		get{ return multiBattleStageManager.gridMap;}
		set{ multiBattleStageManager.gridMap=value;}
	}

	GridConverter gridConverter{
		get{ return multiBattleStageManager.gridConverter;}
		set{ multiBattleStageManager.gridConverter=value;}
	}

	// Use this for initialization
	void Start () {
		Init ();
		Toolbox.Get<SceneManager>().CurrentScene.Set(this);
	}
	/// <summary>
	/// ステージ生成情報から、ステージ情報を生成
	/// </summary>
	public void Init(){
		// Map and converter are built from this stage info, so it must be made first.
		stageInfo = StageMaker.Instance.MakeStage ();
		
		gridMap = new MapInfo (stageInfo);
		
		gridConverter = new GridConverter ();

		// Clears any previously created stage model; GetStage returns null until a Create call
		// runs.
		stage = null;
	}
	
	// <summary>
	/// ステージモデルを name,vector,identityから生成(必要な情報はdefault.txt～から取得する)
	/// </summary>
	/// <param name="name">ステージ名(ex.stage_1)</param>
	/// <param name="vector">生成座標</param>
	/// <param name="identity">生成rotation(単位行列)</param>
	public GameObject CreateStage(string name,Vector3 vector,Quaternion identity){
		// The model is parented to the current scene object, so it goes away with that scene.
		stage = Toolbox.Get<ModelCreator> ().CreateStageModel (name, vector, identity);
		stage.transform.parent = Toolbox.Get <SceneManager> ().CurrentSceneObject.transform;
		return stage;
	}

	/// <summary>
	/// ステージモデルを name,vector,identity から生成(必要な情報はPreIn/default.txt～から取得する)
	/// </summary>
	/// <param name="name">ステージ名(ex.stage_1)</param>
	/// <param name="vector">生成座標</param>
	/// <param name="identity">生成rotation(単位行列)</param>
	public GameObject CreateStageFromPreIn(string name,Vector3 vector,Quaternion identity){
		stage = Toolbox.Get<ModelCreator> ().CreateStageModelFromPreIn (name, vector, identity);
		stage.transform.parent = Toolbox.Get <SceneManager> ().CurrentSceneObject.transform;
		return stage;
	}

	/// <summary>
	/// ギミック（フィールドオブジェクト）のモデルを name,vector,identity から生成
	/// (必要な情報は(moveDir==0)Content/Prefab/Model～moveDir/(default.txt/stage_defaulttxt)からとる)
	/// </summary>
	/// <param name="name">生成ギミック名(model.txtの[]に入ってるやつ)</param>
	/// <param name="vector">生成座標</param>
	/// <param name="identity">生成rotation(単位行列)</param>
	public GameObject CreateGimmick(string name,Vector3 vector,Quaternion identity){
		// Gimmicks are not stored in stage, so GetStage keeps returning the stage model.
		GameObject gimmick = Toolbox.Get<ModelCreator> ().CreateStageModel (name, vector, identity);
		gimmick.transform.parent = Toolbox.Get <SceneManager> ().CurrentSceneObject.transform;
		return gimmick;
	}

	/// <summary>
	/// ギミック（フィールドオブジェクト）のモデルを name,vector,identity から生成
	/// (必要な情報はPreIn/(default.txt/stage_defaulttxt)からとる)
	/// </summary>
	/// <param name="name">生成ギミック名(model.txtの[]に入ってるやつ)</param>
	/// <param name="vector">生成座標</param>
	/// <param name="identity">生成rotation(単位行列)</param>
	public GameObject CreateGimmickFromPreIn(string name,Vector3 vector,Quaternion identity){
		GameObject gimmick = Toolbox.Get<ModelCreator> ().CreateStageModelFromPreIn (name, vector, identity);
		gimmick.transform.parent = Toolbox.Get <SceneManager> ().CurrentSceneObject.transform;
		return gimmick;
	}

	public GameObject GetStage(){
		return stage;
	}
	/// <summary>
	/// ステージ情報（各口の射程なんか）を取得
	/// <seealso cref="Init()で生成"/>
	/// </summary>
	/// <returns>The grid map.</returns>
	public BaseGridMap GetGridMap(){
		// Valid only after Init has run; before that the grid map may be unset.
		return multiBattleStageManager.GetGridMap ();
	}
	/// <summary>
	/// GridConverter を取得 see:GridConverter
	/// <seealso cref="Init()で生成"/>
	/// </summary>
	/// <returns>The grid converter.</returns>
	public GridConverter GetGridConverter(){
		return multiBattleStageManager.GetGridConverter ();
	}
}
