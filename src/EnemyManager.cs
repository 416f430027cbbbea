/*
 * Tracks the enemy side's soldiers by soldier number, in paired living and dead dictionaries of
 * game objects, controllers and shader models. Parameters, weapons, AI timers and respawn settings
 * live on a MultiBattleCharacterManager created in Start, which the private properties below
 * forward to. Die moves a soldier's entries from the living to the dead dictionaries and then
 * tests for checkmate; Revive moves them back. Start must run before any other call, because it
 * creates every dictionary and the shared manager that the forwarding properties read and write.
 * ThinkingUpdate advances the AI timer, switches the AI mode when the shared manager asks for a
 * new one, and runs the thinking player.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyManager : MonoBehaviour
{
	public const int NumMax = 4;
	/// <summary>
	/// Living soldiers' objects keyed by soldier number; Die moves an entry to deadEnemyObjectDict
	/// and Revive moves it back.
	/// </summary>
	private Dictionary<int, GameObject> enemyObjectDict;
	private Dictionary<int, EnemyController> enemyControllerDict;
	private Dictionary<int, ModelBean> enemyShaderModelDict;
	/// <summary>
	/// Soldiers stay here while dead; ReviveEnemy indexes a four-slot array with key minus one, so
	/// keys are expected to run from 1 to 4.
	/// </summary>
	private Dictionary<int, GameObject> deadEnemyObjectDict;
	private Dictionary<int, EnemyController> deadEnemyControllerDict;
	private Dictionary<int, ModelBean> deadEnemyShaderModelDict;
	private EnemyHeartManager enemyHeartManager;
	private HeartObjManager heartObjManager;
	private StageManager stageManager;

	private MultiBattleCharacterManager multiBattleCharacterManager;

	/// <summary>
	/// Each forwarding property reads multiBattleCharacterManager, so touching one before Start
	/// throws a NullReferenceException.
	/// </summary>
	private Dictionary<int, CharacterParameter> characterParamDict
	{
		get { return multiBattleCharacterManager.paramDict; }
		set { multiBattleCharacterManager.paramDict = value; }
	}
	private Dictionary<int, WeaponParameter> enemyWeaponDict
	{
		get { return multiBattleCharacterManager.weaponDict; }
		set { multiBattleCharacterManager.weaponDict = value; }
	}
	private Dictionary<int, CharacterParameter> deadCharacterParamDict
	{
		get { return multiBattleCharacterManager.deadParamDict; }
		set { multiBattleCharacterManager.deadParamDict = value; }
	}
	private Dictionary<int, WeaponParameter> deadEnemyWeaponDict
	{
		get { return multiBattleCharacterManager.deadWeaponDict; }
		set { multiBattleCharacterManager.deadWeaponDict = value; }
	}

	//自陣　プレイヤー状態把握用クラス
	private ThinkingEnemyPlayer m_thinking
	{
		get { return multiBattleCharacterManager.m_thinking; }
		set { multiBattleCharacterManager.m_thinking = value; }
	}

	private bool m_validRespawn
	{
		get { return multiBattleCharacterManager.m_validRespawn; }
		set { multiBattleCharacterManager.m_validRespawn = value; }
	}
	//================================================
	// 復活演出を行わない処理の有効無効
	//================================================
	public bool validRespawn
	{
		set
		{
			m_validRespawn = value;
		}
	}
	// 味方リスポーン順番
	private List<int> m_summonOrder
	{
		get { return multiBattleCharacterManager.m_summonOrder; }
		set { multiBattleCharacterManager.m_summonOrder = value; }
	}

	private BaseSceneBattle m_sceneBattle = null;
	/// <summary>
	/// The scene is cached on first use; if the current scene is not a BaseSceneBattle the cast
	/// gives null, and the lookup is retried on every later access.
	/// </summary>
	private BaseSceneBattle sceneBattle
	{
		get
		{
			if( m_sceneBattle == null )
			{
				m_sceneBattle = Toolbox.Get<SceneManager>().CurrentScene as BaseSceneBattle;
			}
			return m_sceneBattle;
		}
	}

	private CastleManager m_castleManager = null;
	/// <summary>
	/// Fetched from the battle scene on first use and cached after that.
	/// </summary>
	private CastleManager castleManager
	{
		get
		{
			if( m_castleManager == null ) m_castleManager = sceneBattle.Get<CastleManager>();
			return m_castleManager;
		}
	}

	private Dictionary<MultiBattleCharacterController,MultiBattleHeartObjController> m_buildingHeart
	{
		get { return multiBattleCharacterManager.m_buildingHeart; }
		set { multiBattleCharacterManager.m_buildingHeart = value; }
	}

	//残り何秒で、敵陣AIの目的が相手防衛から、自陣ハート奪取を目的とするのか。
	private float m_limitCount
	{
		get { return multiBattleCharacterManager.m_limitCount; }
		set { multiBattleCharacterManager.m_limitCount = value; }
	}
	private float m_defenseCount
	{
		get { return multiBattleCharacterManager.m_defenseCount; }
		set { multiBattleCharacterManager.m_defenseCount = value; }
	}


	private float m_counter
	{
		get { return multiBattleCharacterManager.m_counter;  }
		set { multiBattleCharacterManager.m_counter = value; }
	}

	private MultiBattleCharacterController.AIMode m_aiMode
	{
		get { return multiBattleCharacterManager.m_aiMode; }
		set { multiBattleCharacterManager.m_aiMode = value; }
	}

	// チュートリアルの動きのフラグ
	public bool isStayMode
	{ 
		get{ return multiBattleCharacterManager.isStayMode;  }
		set{ multiBattleCharacterManager.isStayMode = value; } 
	}
	public bool isTutoroalMode
	{ 
		get{ return multiBattleCharacterManager.isTutoroalMode;  }
		set{ multiBattleCharacterManager.isTutoroalMode = value; } 
	}

	private const float scaleSkeleton = 2.5f;

	public MultiBattleCharacterManager GetMultiBattleCharacterManager()
	{
		return multiBattleCharacterManager;
	}

	// Use this for initialization
	void Start()
	{
		// The shared manager is created first because every forwarding property assigned below
		// writes into it.
		multiBattleCharacterManager = new MultiBattleCharacterManager();
		multiBattleCharacterManager.battleMode = StaticGameVarbs.BattleMode;
		multiBattleCharacterManager.battleSide = BattleSide.Enemys;
		enemyObjectDict = new Dictionary<int, GameObject>();
		enemyControllerDict = new Dictionary<int, EnemyController>();
		// These four assignments go through the setters into the shared manager, not into fields
		// of this class.
		characterParamDict = new Dictionary<int, CharacterParameter>();
		enemyWeaponDict = new Dictionary<int, WeaponParameter>();
		enemyShaderModelDict = new Dictionary<int, ModelBean>();
		deadEnemyObjectDict = new Dictionary<int, GameObject>();
		deadEnemyControllerDict = new Dictionary<int, EnemyController>();
		deadCharacterParamDict = new Dictionary<int, CharacterParameter>();
		deadEnemyWeaponDict = new Dictionary<int, WeaponParameter>();
		deadEnemyShaderModelDict = new Dictionary<int, ModelBean>();

		enemyHeartManager = sceneBattle.Get<EnemyHeartManager>();
		heartObjManager = sceneBattle.Get<HeartObjManager>();
		stageManager = sceneBattle.Get<StageManager>();
		// Passes the heart manager's multi-battle counterpart to the shared manager.
		multiBattleCharacterManager.enemyHeartManager = enemyHeartManager.GetMultiBattleHeartManager();

		m_thinking = new ThinkingEnemyPlayer(multiBattleCharacterManager);
		m_summonOrder = new List<int>{ 1, 2, 3, 4 };

		// Without battle input objects, the limit and defense counts keep whatever values the
		// shared manager already holds.
		if( StaticGameVarbs.BattleInObjects != null ) {
			m_limitCount = StaticGameVarbs.BattleInObjects.Quest.AiChangeTimer;
			m_defenseCount = StaticGameVarbs.BattleInObjects.Quest.NormaTime;
		}
		m_counter = 0f;

		// Registers this manager so other code can reach it through
		// CurrentScene.Get<EnemyManager>().
		Toolbox.Get<SceneManager>().CurrentScene.Set(this);
	}

	public void SetGameEndState()
	{
		// Only living-dictionary controllers whose status is not DEAD are switched; controllers in
		// the dead dictionary are left alone.
		foreach( KeyValuePair<int, EnemyController> pair in enemyControllerDict ) {
			if( pair.Value.GetStatus() != (int)CharacterStatus.DEAD ) {
				pair.Value.ChangeStateToWaitGameEnd();
			}
		}
	}

	/// <summary>
	/// Returns the live dictionary itself, so changes made by callers change this manager's state.
	/// </summary>
	public Dictionary<int, EnemyController> GetEnemyControllerDictionary()
	{
		return enemyControllerDict;
	}
	public Dictionary<int, GameObject> GetEnemyObjectDictionary()
	{
		return enemyObjectDict;
	}
	/// <summary>
	/// Builds a fresh dictionary on each call; adding or removing keys in it does not touch
	/// enemyControllerDict, though the controllers are the same objects.
	/// </summary>
	public Dictionary<int, BaseController> GetBaseControllerDictionary()
	{
		var dictionary = new Dictionary<int, BaseController>();
		foreach( KeyValuePair<int,EnemyController> pair in enemyControllerDict ) {
			dictionary.Add( pair.Key, pair.Value );
		}
		return dictionary;
	}
	public Dictionary<int, CharacterParameter> GetCharacterParameterDictionary()
	{
		return characterParamDict;
	}
	public Dictionary<int, BaseParameter> GetBaseParameterDictionary()
	{
		return multiBattleCharacterManager.GetBaseParameterDictionary();
	}
	public Dictionary<int, WeaponParameter> GetWeaponParameterDictionary()
	{
		return enemyWeaponDict;
	}

	/// <summary>
	/// 死亡している敵兵を復活させる
	/// </summary>
	public void ReviveEnemy()
	{
		// Slots are marked in a first pass and revived in a second, so no Revive call runs while
		// deadEnemyObjectDict is being enumerated. Each inactive dead soldier spends
		// REVIVE_HEART_NUM hearts if UseHeart succeeds; with hearts for only one revive, the first
		// inactive soldier in enumeration order is revived.
		var availableList = new bool[4];
		//死亡している兵士数をチェック
		foreach( var pair in deadEnemyObjectDict ) {
			var obj = pair.Value;
			if( !obj.activeSelf ) {
				if( enemyHeartManager.UseHeart( GameConst.REVIVE_HEART_NUM ) ) {
					// A key outside 1 to 4 throws an IndexOutOfRangeException here.
					availableList[ pair.Key - 1 ] = true;
				}
			}
		}
		for( int i = 0; i < availableList.Length; ++i ) {
			if( availableList[i] ) {
				deadEnemyControllerDict[i+1].Revive();
			}
		}
	}

	/// <summary>
	/// 敵兵を除去する
	/// </summary>
	/// <param name='no'>
	/// 兵士番号
	/// </param>
	public void RemoveEnemy(int no)
	{
		// The shared manager is cleared first; Dictionary.Remove on a number that is absent does
		// nothing.
		multiBattleCharacterManager.RemoveCharacter_( no );
		enemyObjectDict.Remove(no);
		enemyControllerDict.Remove(no);
		enemyShaderModelDict.Remove(no);
	}

	/// <summary>
	/// 死亡敵兵を除去する
	/// </summary>
	/// <param name='no'>
	/// 兵士番号
	/// </param>
	public void RemoveDeadEnemy(int no)
	{
		multiBattleCharacterManager.RemoveDeadCharacter_( no );
		deadEnemyObjectDict.Remove(no);
		deadEnemyControllerDict.Remove(no);
		deadEnemyShaderModelDict.Remove(no);
	}

	/// <summary>
	/// 敵兵の数を返却する
	/// </summary>
	/// <returns>
	/// 兵士数の値
	/// </returns>
	public int GetEnemyNum()
	{
		return enemyObjectDict.Count;
	}

	/// <summary>
	/// 死んでいる敵兵の数を返却する
	/// </summary>
	/// <returns>
	/// 兵士数の値
	/// </returns>
	public int GetDeadEnemyNum()
	{
		return deadEnemyObjectDict.Count;
	}
	public int GetTotalEnemyNum()
	{
		// Living plus dead; IsEnemySideCheckmate assumes soldier numbers run from 1 to this total.
		return GetEnemyNum() + GetDeadEnemyNum();
	}
	/// <summary>
	/// 敵兵のオブジェクトを返却する
	/// </summary>
	/// <param name='no'>
	/// 兵士番号
	/// </param>
	/// <returns>
	/// 敵兵情報
	/// </returns>
	public GameObject GetEnemy(int no)
	{
		if (!enemyObjectDict.ContainsKey(no)) {
			return null;
		}
		return enemyObjectDict[no];
	}

	/// <summary>
	/// 死亡の敵兵のオブジェクトを返却する
	/// </summary>
	/// <param name='no'>
	/// 兵士番号
	/// </param>
	/// <returns>
	/// 敵兵情報
	/// </returns>
	public GameObject GetDeadEnemy(int no)
	{
		if (!deadEnemyObjectDict.ContainsKey(no)) {
			return null;
		}
		return deadEnemyObjectDict[no];
	}

	/// <summary>
	/// 敵兵のオブジェクトを登録する
	/// </summary>
	/// <param name='no'>
	/// 兵士番号
	/// </param>
	/// <param name='param'>
	/// 兵士オブジェクト
	/// </param>
	public void SetEnemy(int no, GameObject enemy)
	{
		// A duplicate number is ignored and the first object is kept.
		if (!enemyObjectDict.ContainsKey(no)) {
			enemyObjectDict.Add(no, enemy);
		}
	}

	/// <summary>
	/// 自兵のパラメータを登録する
	/// </summary>
	/// <param name='no'>
	/// 兵士番号
	/// </param>
	/// <param name='param'>
	/// 兵士パラメータ
	/// </param>
	public void SetCharacterParameter(int no, CharacterParameter param)
	{
		multiBattleCharacterManager.SetCharacterParameter( no, param );
	}

	/// <summary>
	/// 自兵の武器パラメータを登録する
	/// </summary>
	/// <param name='no'>
	/// 兵士番号
	/// </param>
	/// <param name='param'>
	/// 武器パラメータ
	/// </param> 
	public void SetEnemyWeapon(int no, WeaponParameter param)
	{
		multiBattleCharacterManager.SetCharacterWeapon( no, param );
	}
	
	/// <summary>
	/// 敵兵の位置情報を返却する
	/// </summary>
	/// <returns>
	/// 相手の位置情報
	/// </returns>
	public Dictionary<int, Point> GetEnemyGirdPosition()
	{
		return multiBattleCharacterManager.GetCharacterGirdPosition();
	}

	/// <summary>
	/// 敵兵の現在位置情報を返却する
	/// </summary>
	/// <returns>
	/// 相手の位置情報
	/// </returns>
	public Dictionary<int, Vector3> GetEnemyPosition()
	{
		return multiBattleCharacterManager.GetCharacterPosition();
	}

	/// <summary>
	/// 兵士パラメータを返却する
	/// </summary>
	/// <param name='no'>
	/// 兵士番号
	/// </param>
	/// <returns>
	/// 兵士パラメータ
	/// </returns>
	public CharacterParameter GetCharacterParameter(int no)
	{
		return multiBattleCharacterManager.GetCharacterParameter( no );
	}

	/// <summary>
	/// 死亡した兵士パラメータを返却する
	/// </summary>
	/// <param name='no'>
	/// 兵士番号
	/// </param>
	/// <returns>
	/// 兵士パラメータ
	/// </returns>
	public CharacterParameter GetDeadCharacterParameter(int no)
	{
		return multiBattleCharacterManager.GetDeadCharacterParameter( no );
	}

	/// <summary>
	/// 兵士コントローラを返却する
	/// </summary>
	/// <param name='no'>
	/// 兵士番号
	/// </param>
	/// <returns>
	/// 兵士パラメータ
	/// </returns>
	public EnemyController GetEnemyController(int no)
	{
		if (!enemyControllerDict.ContainsKey(no)) {
			return null;
		}
		return enemyControllerDict[no];
	}

	
	/// <summary>
	/// 死亡兵士コントローラを返却する
	/// </summary>
	/// <param name='no'>
	/// 兵士番号
	/// </param>
	/// <returns>
	/// 兵士パラメータ
	/// </returns>
	public EnemyController GetDeadEnemyController(int no)
	{
		if (!deadEnemyControllerDict.ContainsKey(no)) {
			return null;
		}
		return deadEnemyControllerDict[no];
	}
	public Dictionary<int, EnemyController> GetDeadEnemyControllerDictionary()
	{
		return deadEnemyControllerDict;
	}

	/// <summary>
	/// 兵士の武器パラメータを返却する
	/// </summary>
	/// <param name='no'>
	/// 兵士番号
	/// </param>
	/// <returns>
	/// 武器パラメータ
	/// </returns>
	public WeaponParameter GetEnemyWeapon(int no)
	{
		return multiBattleCharacterManager.GetCharacterWeapon( no );
	}

	/// <summary>
	/// 死亡した兵士の武器パラメータを返却する
	/// </summary>
	/// <param name='no'>
	/// 兵士番号
	/// </param>
	/// <returns>
	/// 武器パラメータ
	/// </returns>
	public WeaponParameter GetDeadEnemyWeapon(int no)
	{
		return multiBattleCharacterManager.GetDeadCharacterWeapon( no );
	}

	/// <summary>
	/// 兵士のコントローラを登録する
	/// </summary>
	/// <param name='no'>
	/// 兵士番号
	/// </param>
	/// <param name='param'>
	/// 兵士オブジェクト
	/// </param>
	public void SetEnemyController(int no, EnemyController controller)
	{
		// A duplicate number keeps the first controller here, yet the shared manager still
		// receives the new controller's multiBattleCharacterController.
		if (!enemyControllerDict.ContainsKey(no)) {
			enemyControllerDict.Add(no, controller);
		}
		multiBattleCharacterManager.SetCharacterController( no, controller.multiBattleCharacterController );
	}
	
	/// <summary> 死亡味方:true/false.
	/// Determines whether this instance is dead.
	/// </summary>
	/// <description>
	/// no 兵士番号
	/// return:【bool】Dead:true/互換をしているか
	/// </description>
	public bool IsDeadEnemy(int no)
	{
		// Being dead means having an entry in deadEnemyObjectDict.
		return deadEnemyObjectDict.ContainsKey(no);
	}

	/// <summary> 死亡味方の活動状態を判定する：true/false.
	/// Determines whether this instance is dead.
	/// </summary>
	/// <description>
	/// no 兵士番号
	/// return:【bool】Dead:true/互換をしているか
	/// </description>
	public bool IsActiveEnemy(int no)
	{
		// Throws KeyNotFoundException for a soldier that is not dead, so check IsDeadEnemy first.
		return deadEnemyObjectDict[no].activeSelf;
	}

	public void SetEnemyShaderModel(int no, ModelBean player)
	{
		if (!enemyShaderModelDict.ContainsKey(no)) {
			enemyShaderModelDict.Add(no, player);
		}
	}
	public ModelBean GetEnemyShaderModel(int no)
	{
		if (!enemyShaderModelDict.ContainsKey(no)) {
			return null;
		}
		return enemyShaderModelDict[no];
	}

	public void SetDeadEnemyShaderModel(int no, ModelBean player)
	{
		if (!deadEnemyShaderModelDict.ContainsKey(no)) {
			deadEnemyShaderModelDict.Add(no, player);
		}
	}
	public ModelBean GetDeadEnemyShaderModel(int no)
	{
		if (!deadEnemyShaderModelDict.ContainsKey(no)) {
			return null;
		}
		return deadEnemyShaderModelDict[no];
	}

	public void Die(int no)
	{
		// The shared manager is updated before the local entries are read; missing living entries
		// are copied as null by the getters.
		multiBattleCharacterManager.Die_( no );
		GameObject players = GetEnemy(no);
		EnemyController controller = GetEnemyController(no);
		ModelBean player = GetEnemyShaderModel(no);

		// Add throws an ArgumentException if the number is already in the dead dictionaries.
		deadEnemyObjectDict.Add(no, players);
		deadEnemyControllerDict.Add(no, controller);
		deadEnemyShaderModelDict.Add(no, player);

		// Also calls RemoveCharacter_ on the shared manager after Die_ has run.
		RemoveEnemy(no);

		var screen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
		screen.SetMiniMapEnemyActive( no, false );

		// Checkmate is tested after every death. In multiplayer only the master client records the
		// clear time and broadcasts the win; in single play LoseProc runs directly.
		if( IsEnemySideCheckmate() ) {
			if( StaticGameVarbs.IsMultiPlay ) {
				if( PhotonManager.Instance.IsMeMasterClient() ) {
					var time = StaticGameVarbs.BattlePlayTime;
					StaticGameVarbs.SetClearTime( time );
					PhotonManager.Instance.SendCheckmateWinEventToAll( time );
				}
			} else {
				LoseProc();
			}
		}
	}

	public bool IsEnemySideCheckmate()
	{
		// Gives false when checkmate is switched off or a judgement has already been made.
		if( StaticGameVarbs.fEnableCheckmate == false ) return false;
		if( StaticGameVarbs.judge != BattleJudge.None  ) return false;

		int characterNum = GetTotalEnemyNum();
		int num = 0;
		// The heart test is the same for every number, so either every dead soldier counts or none
		// does. Example: total 4, all four dead and hearts short of a revive gives num 4, which
		// equals characterNum.
		for( int i=1; i<(characterNum+1); i++ ) {
			if( IsDeadEnemy( i ) && (enemyHeartManager.CanUseHeart( GameConst.REVIVE_HEART_NUM ) == false) ) {
				num++;
			}
		}

		// With no soldiers at all both values are 0, so the heart machine check still runs.
		if( num == characterNum ) {
			int max = heartObjManager.getHeartCountMax();
			int count = 0;
			for( int i=0; i<max; i++ ) {
				HeartObjParameter p = heartObjManager.GetHeartObjParameter( i );
				// Only enemy-side heart machines whose build state is Completed keep the enemy in
				// the game.
				if( p.side == BattleSide.Enemys && p.MachineBuildState == HeartMachineController.State.Completed ) {
					count++;
				}
			}

			if( count <= 0 ) {
				BattleConsole.Log( "チェックメイト:敵側が全員死亡、復活ハート不足、ハート装置が無く、勝利！", true );
				// Sets the winner as a side effect, so each call that returns true also writes
				// LastWinSide.
				StaticGameVarbs.LastWinSide = BattleSide.Player;
				return true;
			}
		}

		return false;
	}

	public void EnemysCheckmate()
	{
		// Unlike Die, the multiplayer path here runs MultiLoseProc on every client without
		// checking for the master client.
		if( IsEnemySideCheckmate() ) {
			if( StaticGameVarbs.IsMultiPlay ) {
				MultiLoseProc();
			} else {
				LoseProc();
			}
		}
	}
	
	/// <summary>
	/// Ends the battle in the player's favour: the battle is finished at once, and the checkmate
	/// animation's callback records a checkmate win with the player's rank.
	/// </summary>
	public void LoseProc()
	{
		StaticGameVarbs.SetClearTime();
		SceneSingleBattle sceneBattle = Toolbox.Get<SceneManager>().CurrentScene as SceneSingleBattle;
		sceneBattle.SetFinishBattleState();
		var screen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
		screen.PlayCheckmateSsAnime( ()=> {
			sceneBattle.SetBattleWin(JudgeType.Checkmate, sceneBattle.GetBattleJudgeRank(BattleSide.Player));
		} );
	}
	public void MultiLoseProc()
	{
		SceneMultiBattle sceneBattle = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
		sceneBattle.SetFinishBattleState();
		var screen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
		screen.PlayCheckmateSsAnime( ()=> {
			sceneBattle.SetBattleWin(JudgeType.Checkmate, sceneBattle.GetBattleJudgeRank(BattleSide.Player));
		} );
	}

	public void Revive(int no)
	{
		// Mirrors Die: the shared manager is updated first, then the dead entries are copied to
		// the living dictionaries and removed from the dead ones.
		multiBattleCharacterManager.Revive_( no );
		GameObject obSkin = GetDeadEnemy(no);
		EnemyController controller = GetDeadEnemyController(no);
		ModelBean player = GetDeadEnemyShaderModel(no);

		// Add throws an ArgumentException if the number is already alive.
		enemyObjectDict.Add(no, obSkin);
		enemyControllerDict.Add(no, controller);
		enemyShaderModelDict.Add(no, player);

		RemoveDeadEnemy(no);

		var screen = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
		// The minimap marker comes back only when the controller is not hidden.
		screen.SetMiniMapEnemyActive( no, true && !controller.isHidden );
	}
	
	public void PauseAnimation()
	{
		// Living and dead controllers are both paused, together with every active individual unit
		// under each one; ResumeAnimation walks the same sets.
		foreach( KeyValuePair<int, EnemyController> pair in enemyControllerDict ) {
			pair.Value.PauseAnimation();

			var individualUnitManager = pair.Value.GetIndividualUnitManager();
			var indexlist = individualUnitManager.GetActiveIndexList();
			foreach( var index in indexlist ) {
				individualUnitManager.GetUnitController( index ).PauseAnimation();
			}
		}
		foreach( KeyValuePair<int, EnemyController> pair in deadEnemyControllerDict ) {
			pair.Value.PauseAnimation();

			var individualUnitManager = pair.Value.GetIndividualUnitManager();
			var indexlist = individualUnitManager.GetActiveIndexList();
			foreach( var index in indexlist ) {
				individualUnitManager.GetUnitController( index ).PauseAnimation();
			}
		}
	}

	public void ResumeAnimation()
	{
		foreach( KeyValuePair<int, EnemyController> pair in enemyControllerDict ) {
			pair.Value.ResumeAnimation();

			var individualUnitManager = pair.Value.GetIndividualUnitManager();
			var indexlist = individualUnitManager.GetActiveIndexList();
			foreach( var index in indexlist ) {
				individualUnitManager.GetUnitController( index ).ResumeAnimation();
			}
		}
		foreach( KeyValuePair<int, EnemyController> pair in deadEnemyControllerDict ) {
			pair.Value.ResumeAnimation();

			var individualUnitManager = pair.Value.GetIndividualUnitManager();
			var indexlist = individualUnitManager.GetActiveIndexList();
			foreach( var index in indexlist ) {
				individualUnitManager.GetUnitController( index ).ResumeAnimation();
			}
		}
	}

	public float GetEnemyClosestDistance()
	{
		// The soldier's height is zeroed before measuring, while the castle centre keeps its own
		// height.
		var castlePosition = castleManager.GetPlayerCastleCenterPosition();

		// With no living soldiers the loop never runs and float.MaxValue is returned.
		float distance = float.MaxValue;
		foreach( KeyValuePair<int, GameObject> pair in enemyObjectDict ) {
			Vector3 position = pair.Value.transform.position;
			position.y = 0f;
			var tempDistance = Vector3.Distance( castlePosition, position );
			if( tempDistance < distance ) {
				distance = tempDistance;
			}
		}

		return (distance < 0) ? 0 : distance;
	}
	
	public bool ThinkingUpdate()
	{
		// The counter grows by the frame's delta time on every call.
		m_counter += Toolbox.Get<TimeManager>().Dt();
		var mode = GetAppropriateMode();
		// SwitchMode is called only when the wanted mode differs from the current one.
		if( m_aiMode != mode ) {
			SwitchMode( mode );
		}
		return m_thinking.Run();
	}

	public MultiBattleHeartObjController GetBuildReservedHeart( MultiBattleCharacterController a_member )
	{
		return multiBattleCharacterManager.GetBuildReservedHeart( a_member );
	}
	public void RemoveBuildReservedHeart( MultiBattleCharacterController a_member )
	{
		multiBattleCharacterManager.RemoveBuildReservedHeart( a_member );
	}

	public bool IsBuildingHeart( MultiBattleHeartObjController a_heart )
	{
		return multiBattleCharacterManager.IsBuildingHeart( a_heart );
	}
	public int GetBuildingHeartNum()
	{
		// Without a building map the count is zero.
		if( m_buildingHeart == null ) return 0;

		int num = 0;
		// Adds the enemy heart machine cost once per entry, so the result is entries times cost;
		// two entries at cost 3 give 6.
		for( int i=0; i<m_buildingHeart.Count; i++ ) {
			num += Toolbox.Get<SceneManager>().CurrentScene.Get<EnemysHeartMachineManager>().getCost();
		}
		
		return num;
	}

	/// <summary>
	/// Side-wide mode; the overload taking a member asks for that member's mode.
	/// </summary>
	MultiBattleCharacterController.AIMode GetAppropriateMode()
	{
		return multiBattleCharacterManager.GetAppropriateMode();
	}

	void SwitchMode( MultiBattleCharacterController.AIMode a_mode )
	{
		multiBattleCharacterManager.SwitchMode( a_mode );
	}

	public MultiBattleCharacterController.AIMode GetAppropriateMode( MultiBattleCharacterController a_member )
	{
		return multiBattleCharacterManager.GetAppropriateMode( a_member );
	}

	//自兵を目標に移動させる
	public void MoveEnemy(int a_index, Point a_point)
	{
		EnemyController controller = GetEnemyController(a_index);
		// Numbers that are dead or unknown are ignored.
		if( controller == null )	return;
		controller.DoMoveToTarget( a_point, false );
	}

	/// <summary>
	/// 回復用コマンド
	/// </summary>
	public void PlusHpToAll(int plusHp)
	{
		foreach (KeyValuePair<int, CharacterParameter> pair in characterParamDict)
		{
			// Only the upper bound is clamped: current 80, max 100 and plusHp 30 give 100. Unlike
			// PlusHp, no damage UI is refreshed.
			var number = pair.Value.GetCurrentHp() + plusHp;
			// レベル上限以上になる場合は上限に合わせる
			if( number > pair.Value.GetMaxHp() ) {
				number = pair.Value.GetMaxHp();
			}
			pair.Value.SetCurrentHp( number );
		}		
	}
	public void MultiPlusHp( int no, int plusHp )
	{
		multiBattleCharacterManager.MultiPlusHp_( no, plusHp );
		// The indexer throws KeyNotFoundException when the soldier is not alive.
		enemyControllerDict[no].ProcDamageUI();
	}
	public void PlusHp( int no, int plusHp )
	{
		// Throws KeyNotFoundException when no parameter exists for this number.
		var player = characterParamDict[no];
		var hp = player.GetCurrentHp() + plusHp;

		// レベル上限以上になる場合は上限に合わせる
		if( hp > player.GetMaxHp() ) {
			hp = player.GetMaxHp();
		}
		
		player.SetCurrentHp( hp );
		enemyControllerDict[no].ProcDamageUI();
	}
	public void SetHp( int no, int currentHp )
	{
		var player = characterParamDict[no];

		// レベル上限以上になる場合は上限に合わせる
		if( currentHp > player.GetMaxHp() ) {
			currentHp = player.GetMaxHp();
		}

		player.SetCurrentHp( currentHp );
		enemyControllerDict[no].ProcDamageUI();
	}

	public List<int> ForceGetEnemyNo()
	{
		// Living numbers come first, followed by dead ones.
		var aliveList = GetAliveNoList();
		var deadList = GetDeadNoList();
		aliveList.AddRange( deadList );
		return aliveList;
	}

	public List<int> GetAliveNoList()
	{
		return multiBattleCharacterManager.GetAliveNoList();
	}

	public List<int> GetDeadNoList()
	{
		return multiBattleCharacterManager.GetDeadNoList();
	}

	/// <summary>
	/// 測定終了時、敵兵の操作を終了する
	/// </summary> 
	public void StartSingleBattle()
	{
		// Only living soldiers are set to idle; dead ones are skipped.
		foreach (KeyValuePair<int, EnemyController> pair in enemyControllerDict) {
			pair.Value.ChangeStateToIdle();
		}
	}
	public void StartMultiBattle()
	{
		foreach (KeyValuePair<int, EnemyController> pair in enemyControllerDict) {
			// The direct cast throws an InvalidCastException if a living controller is not a
			// MultiEnemyController.
			MultiEnemyController controller = (MultiEnemyController)pair.Value;
			controller.StartMultiBattle();
		}
	}

	public void SetAllEnemyDragedFlag( bool draged )
	{
		// Both living and dead controllers get the flag, so a soldier revived later already
		// carries it.
		foreach( KeyValuePair<int, EnemyController> pair in enemyControllerDict ) {
			EnemyController playerController = pair.Value;
			playerController.IsDragedForSkill = draged;
		}
		foreach( KeyValuePair<int, EnemyController> pair in deadEnemyControllerDict ) {
			EnemyController playerController = pair.Value;
			playerController.IsDragedForSkill = draged;
		}
	}
}
