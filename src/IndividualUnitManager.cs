/*
 * Manages the pooled units summoned for one parent character on one battle side, and keeps most of
 * their state in the shared multiBattleIndividualUnitManager, to which many properties and methods
 * forward. Initialize builds a fixed pool of inactive unit objects keyed by index. Reserve or
 * MultiReserve spend hearts and start production, Update advances the timer, and SummonComplete or
 * MultiSummonComplete activates a pooled unit, groups it and repositions the models. In
 * multiplayer, the master client completes summons and broadcasts the unit id over Photon, and
 * MultiSummonComplete applies a completion for a given id. Damage, heal and death for multiplayer
 * arrive as index dictionaries or comma strings. multiBattleIndividualUnitManager and unitData
 * must be set before Initialize, and Initialize must run before anything reads the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using nsRouteSearch;

/// <summary>
/// Attached to the character's GameObject; the controller property fetches the PlayerController or
/// EnemyController from the same object.
/// </summary>
public class IndividualUnitManager : MonoBehaviour{
#region 定数
	/// <summary>
	/// ユニット撃破エフェクト
	/// </summary>
	private const string DeathUnitSmoke = "eff_0901_0";
#endregion 定数


#region 変数
	// ユニットデータ。
	public MultiBattleIndividualUnitManager multiBattleIndividualUnitManager;
	
	// サーチャー
	private BaseSceneBattle m_sceneBattle;
	/// <summary>
	/// Cache filled on first read of screenBattle; stays null until then.
	/// </summary>
	private ScreenBattle m_screenBattle;
	/// <summary>
	/// Cache filled on first read of missionManager, which only SummonComplete and
	/// MultiSummonComplete use.
	/// </summary>
	private BattleMissionManager m_missionManager;

	/// <summary>
	/// データ&モデルペア
	/// </summary>
	private Dictionary<int, KeyValuePair<UnitController, GameObject>> m_units;
	
	/// <summary>
	/// ユニットオブジェクトのゲームオブジェクト名
	/// </summary>
	private string m_gameObjectName = null;

	/// <summary>
	/// バトルシーン。
	/// </summary>
	private BaseSceneBattle sceneBattle {
		get {
			// The `as` cast yields null when the current scene is not a BaseSceneBattle, so in
			// that case the lookup is repeated on every access.
			if ( m_sceneBattle == null ) {
				m_sceneBattle = Toolbox.Get<SceneManager>().CurrentScene as BaseSceneBattle;
			}
			return m_sceneBattle;
		}
	}

	/// <summary>
	/// バトル画面。
	/// </summary>
	private ScreenBattle screenBattle {
		get {
			if ( m_screenBattle == null ) {
				// Same lazy pattern as sceneBattle; a current screen of another type leaves the
				// cache null and retried.
				m_screenBattle = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
			}
			return m_screenBattle;
		}
	}

	/// <summary>
	/// エフェクト管理。
	/// </summary>
	private EffectManager effectManager {
		// Not cached; each access resolves sceneBattle first.
		get { return sceneBattle.effectManager; }
	}

	/// <summary>
	/// ミッション管理。
	/// </summary>
	private BattleMissionManager missionManager {
		get {
			if ( m_missionManager == null ) {
				// Looked up on the current scene once and reused for later calls.
				m_missionManager = Toolbox.Get<SceneManager>().CurrentScene.Get<BattleMissionManager>();
			}
			return m_missionManager;
		}
	}

	/// <summary>
	/// 死亡モーションを有効にするか。
	/// </summary>
	private static bool isEnableDieMotion {
		// Constant true, so RemoveUnitIndex always resets the root scale and SendUnitDeadEvent
		// only reports indices that IsUnitValid accepts.
		get { return true; }
	}

	/// <summary>
	/// ユニットのグループ化を有効にするか。
	/// </summary>
	public static bool isUnitGroup {
		// Constant true, so UpdateUnitPositionOffset never takes its early return.
		get { return true; }
	}

	// ユニットポジションを保存しておくDictionary(Dictionary<インスタンスID, グリッド番号値>)
	private Dictionary<int,int> unitPositions{
		// Maps unit index to grid number in the shared manager; Initialize replaces it with an
		// empty map and RemoveUnitIndex clears it when the last unit goes.
		get{return multiBattleIndividualUnitManager.m_unitPositions;}
		set{multiBattleIndividualUnitManager.m_unitPositions = value;}
	}

	/// <summary>
	/// 仲間キャラのグリッド番号が無いとき
	/// </summary>
	private bool isUnitPositionFix{
		get{return multiBattleIndividualUnitManager.m_isUnitPositionFix;}
		set{multiBattleIndividualUnitManager.m_isUnitPositionFix = value;}
	}

	// Unitのグループ化data
	private List<MultiBattleUnitGroupManager> unitGroup{
		get{return multiBattleIndividualUnitManager.m_unitGroup;}
		set{multiBattleIndividualUnitManager.m_unitGroup = value;}
	}

	// 最大Index数
	private int unitIndexMax{
		get{return multiBattleIndividualUnitManager.m_unitIndexMax;}
		set{multiBattleIndividualUnitManager.m_unitIndexMax = value;}
	}

	/// <summary>
	/// 無敵フラグ
	/// true:無敵
	/// false:通常
	/// </summary>
	public bool isInvincible{
		// Reads true only inside a tutorial battle with the stored flag set; outside the tutorial,
		// setting true does not change what is read.
		get{return (Tutorial.isInTutorialBattle && multiBattleIndividualUnitManager.m_isInvincible);}
		set{multiBattleIndividualUnitManager.m_isInvincible = value;}
	}

	// リザーブダメージ。
	private Dictionary<int, int> m_reserveDamage{
		// Damage waiting for indices that were not valid when MultiProcessDamage received it,
		// summed per index in the shared manager.
		get{return multiBattleIndividualUnitManager.m_reserveDamage;}
		set{multiBattleIndividualUnitManager.m_reserveDamage = value;}
	}

	/// <summary>
	/// バトル領域判定。
	/// </summary>
	public BattleSide battleSide {
		// Decides the unit manager, controller type, object name prefix and target castle side
		// used throughout this class.
		get { return multiBattleIndividualUnitManager.battleSide; }
		set { multiBattleIndividualUnitManager.battleSide = value; }
	}

	/// <summary>
	/// 所属キャラID。
	/// </summary>
	public int parentId {
		get { return multiBattleIndividualUnitManager.parentId; }
		set { multiBattleIndividualUnitManager.parentId = value; }
	}

	/// <summary>
	/// キャラが配置されているグリッド番号
	/// </summary>
	public int parentGridIndex {
		get { return multiBattleIndividualUnitManager.parentGridIndex; }
		set { multiBattleIndividualUnitManager.parentGridIndex = value; }
	}

	/// <summary>
	/// ユニットオブジェクトのゲームオブジェクト名
	/// </summary>
	/// <value>The name of the game object.</value>
	public string gameObjectName{
		// Written by CreateUnitObject with each model's name, so after Initialize it holds the
		// name of the last model built.
		get {return m_gameObjectName;}
		set {m_gameObjectName = value;}
	}

	/// <summary>
	/// 生産カウンター。
	/// </summary>
	private float timer {
		// Seconds of scaled production time; Update adds to it, and Initialize and both completion
		// methods reset it to 0.
		get { return multiBattleIndividualUnitManager.m_timer; }
		set { multiBattleIndividualUnitManager.m_timer = value; }
	}

	/// <summary>
	/// 生産中か判定。
	/// </summary>
	private bool isSummoning
	{
		get { return multiBattleIndividualUnitManager.m_isSummoning; }
		set { multiBattleIndividualUnitManager.m_isSummoning = value; }
	}

	/// <summary>
	/// 自領域に応じたユニット管理クラスを取得。
	/// </summary>
	private UnitManager unitManager {
		get {
			// Enemys resolves to EnemyUnitManager and every other side to PlayerUnitManager; the
			// result is looked up again on every access.
			if ( battleSide == BattleSide.Enemys ) {
				return Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyUnitManager>();
			}
			return Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerUnitManager>();
		}
	}

	/// <summary>
	/// 生成時間補正値取得。
	/// スキル。
	/// </summary>
	public float summonTimeSkillRate {
		// The three rates multiply the frame delta in Update; for example rates 1.0, 1.5 and 1.0
		// make production run 1.5 times as fast.
		get {return multiBattleIndividualUnitManager.summonTimeSkillRate;}
	}
	/// <summary>
	/// 生成時間補正値取得。
	/// パンドラ。
	/// </summary>
	public float summonTimePandoraRate {
		get {return multiBattleIndividualUnitManager.summonTimePandoraRate;}
	}
	/// <summary>
	/// 生成時間補正値取得。
	/// サモン。
	/// </summary>
	public float summonTimeSummonRate {
		get {return multiBattleIndividualUnitManager.summonTimeSummonRate;}
	}

	public UnitData unitData
	{
		get {return multiBattleIndividualUnitManager.unitData;}
		set {multiBattleIndividualUnitManager.unitData = value;}
	}
	/// <summary>
	/// 生産タイマー。
	/// 0〜1。
	/// </summary>
	public float summonTimer {
		// Progress of the current production as timer over SummonTime, for example 1.5 over 3
		// gives 0.5; not clamped to 1.
		get {
			// Returns 1 when idle, without data, or with zero SummonTime, the last of which keeps
			// the division from dividing by zero.
			if(!isSummoning)return 1f;
			if(unitData == null)return 1f;
			if(0 == unitData.SummonTime) return 1f;
			return timer / unitData.SummonTime;
		}
	}

	/// <summary>
	/// 必要ハート数。
	/// </summary>
	public int reserveCost {
		get {return multiBattleIndividualUnitManager.reserveCost;}
	}

	/// <summary>
	/// ユニット最大数。
	/// </summary>
	public int totalSize {
		get {return multiBattleIndividualUnitManager.totalSize;}
	}

	/// <summary>
	/// 生成完了ユニットのユニット数を取得。
	/// </summary>
	public int totalCompleteSize {
		get {return multiBattleIndividualUnitManager.totalCompleteSize;}
	}

	/// <summary>
	/// ユニット数。
	/// </summary>
	public int unitNum {
		get { return multiBattleIndividualUnitManager.unitNum; }
		// Only this class changes the count, by incrementing on completion and decrementing or
		// zeroing on removal.
		private set { multiBattleIndividualUnitManager.unitNum = value;	}
	}

	/// <summary>
	/// 生成予約数。
	/// </summary>
	public int reserveNum {
		get { return multiBattleIndividualUnitManager.reserveNum; }
		private set { multiBattleIndividualUnitManager.reserveNum = value; }
	}

	/// <summary>
	/// 生成予約数を含めたユニット総数を取得。
	/// ゲーム開始時に相手陣地に配置されてるユニット数に使用。
	/// </summary>
	public int allUnitNum {
		get {return multiBattleIndividualUnitManager.allUnitNum;}
	}
#endregion 変数


#region Accessor
	/// <summary>
	/// 指定インデックスのユニットのコントローラを取得。
	/// </summary>
	public UnitController GetUnitController(int a_index){
		// Returns null for an index outside the pool instead of throwing.
		if( ! m_units.ContainsKey( a_index ) ){
			return null;
		}
		return m_units[ a_index ].Key;
	}

	/// <summary>
	/// 指定インデックスのユニットオブジェクトを取得。
	/// </summary>
	public GameObject GetUnitObject( int a_index ){
		if( ! m_units.ContainsKey( a_index ) ){
			return null;
		}
		// Key's GameObject is the named container built in CreateUnitObject, not the model;
		// activation is toggled on this object.
		return m_units[ a_index ].Key.gameObject;
	}

	/// <summary>
	/// 指定インデックスのモデルオブジェクトを取得。
	/// </summary>
	private GameObject GetModelObject( int a_index ){
		if( ! m_units.ContainsKey( a_index ) ){
			return null;
		}
		// The model parented under the container; UpdateUnitPositionOffset moves this transform.
		return m_units[ a_index ].Value;
	}

	/// <summary>
	/// 操作対象ユニットか判定。
	/// </summary>
	private bool IsUnitValid( int a_index ){
		return multiBattleIndividualUnitManager.IsUnitValid( a_index );
	}

	/// <summary>
	/// ポジションリストを取得。
	/// </summary>
	public List<int> positions{
		get{return multiBattleIndividualUnitManager.positions;}
	}
#endregion Accessor


#region ハードコーディング
	/// <summary>
	/// 指定サイズのユニットの最大個数を取得。
	/// </summary>
	private static int MaxUnitNum( UnitData.SIZE a_size ){
		// Pool size per unit size comes from the shared manager's static table.
		return MultiBattleIndividualUnitManager.MaxUnitNum(a_size);
	}

	/// <summary>
	/// 所属キャラのコントローラを取得。
	/// </summary>
	private BaseController controller
	{
		get
		{
			// Player side gives the PlayerController on this object, any other side the
			// EnemyController; MultiReserve casts the player result to MultiPlayerController.
			if(BattleSide.Player == battleSide)
				return GetComponent<PlayerController>();
			return GetComponent<EnemyController>();
		}
	}
#endregion ハードコーディング


#region 生成・消滅関係


#region 初期化
	/// <summary>
	/// GetActiveIndexList.
	/// </summary>
	public List<int> GetActiveIndexList()
	{
		// Lists the pool indices whose container is active, that is, completed and not yet
		// removed, in dictionary enumeration order.
		List<int> _activeIndexList = new List<int>();
		
		foreach( KeyValuePair<int, KeyValuePair<UnitController, GameObject>> unit in m_units ){
			if(GetUnitObject( unit.Key ).activeSelf){
				_activeIndexList.Add(unit.Key);
			}
		}
		
		return _activeIndexList;
	}
	/// <summary>
	/// めんどいから、
	/// 生成タイマーに
	/// 修正フレームレート足しとく。
	/// </summary>
	void Update(){
		// Production only advances while the shared manager reports a summon in progress.
		if( ! isSummoning ){
			return;
		}
		float dt = Toolbox.Get<TimeManager>().Dt();
		// Scales the frame delta by the skill, Pandora and summon rates before adding it.
		timer += dt * summonTimeSkillRate * summonTimePandoraRate * summonTimeSummonRate;
		// Strictly greater, so with SummonTime 3 a timer of exactly 3.0 waits one more frame.
		if( timer > unitData.SummonTime ){
			// In multiplayer only the master client completes production; on other clients the
			// timer keeps growing past SummonTime here and nothing in Update resets it.
			if(StaticGameVarbs.IsMultiPlay){
				if(BattleSide.Player == battleSide){
					if(PhotonManager.Instance.IsMeMasterClient()){
						// A -1 result means no pooled slot matched, and then no completion event
						// is sent to the other clients.
						int _unitId = SummonComplete();
						screenBattle.PlaySummonCompAnimation(parentId - 1);	// 両陣営から見て自分の陣営の生産が完了した旨を表示

						//ユニットIdが-1だと、エラーなので、過足排除!!orz
						if(_unitId > -1){
							// 上に大量のログが流れてビビってるかもしれないので自キャラユニットも寝てることを知るためにRPC飛ばしとく。
							PhotonManager.Instance.SendPlayerSummonCompleteEventToOthers(parentId, _unitId);// 送るeventを出し分ける
						}
					}
				}
				else{
					// Enemy production also completes only on the master client, and no completion
					// animation is played for it.
					if(PhotonManager.Instance.IsMeMasterClient()){
						int _unitId = SummonComplete();
						
						//ユニットIdが-1だと、エラーなので、過足排除!!orz
						if(_unitId > -1){
							// 上に大量のログが流れてビビってるかもしれないので自キャラユニットも寝てることを知るためにRPC飛ばしとく。
							PhotonManager.Instance.SendEnemySummonCompleteEventToOthers(parentId, _unitId);// 送るeventを出し分ける
						}
					}
				}
			}
			else{
				// Single play completes locally, ignores the returned id, and shows the animation
				// only for the player side.
				SummonComplete();

				if ( battleSide == BattleSide.Player ) {
					screenBattle.PlaySummonCompAnimation(parentId - 1);	// 両陣営から見て自分の陣営の生産が完了した旨を表示
				}
			}
		}
	}

	/// <summary>
	/// 初期化。
	/// </summary>
	public void Initialize(){
		// The shared manager is initialized first, then the timer, the pool and the position and
		// group containers are replaced with fresh empty ones.
		multiBattleIndividualUnitManager.Initialize();

		timer = 0f;
		
		m_units = new Dictionary<int, KeyValuePair<UnitController, GameObject>>();
		
		unitPositions = new Dictionary<int,int>();

		unitGroup = new List<MultiBattleUnitGroupManager>();
		
		// unitData must be set here, since its Size picks the pool size; if MaxUnitNum gives 5,
		// indices 0 to 4 each get an inactive container.
		for( int i = 0; i < MaxUnitNum( unitData.Size ); i++ ){
			KeyValuePair<UnitController, GameObject> pair = CreateUnitObject( i );
			
			m_units.Add( i, pair );
			// Registers each unit's MultiBattleUnitController under the same index so the shared
			// manager can reach the unit.
			multiBattleIndividualUnitManager.unitControllerDict.Add(i, pair.Key.multiBattleUnitController);
		}
	}

	/// <summary>
	/// 生成開始。
	/// </summary>
	private void SummonStart(){
		// The shared manager decides whether a new production actually starts.
		multiBattleIndividualUnitManager.SummonStart();
	}

	/// <summary>
	/// 生成完了。
	/// </summary>
	private int SummonComplete(){
		// The shared manager picks the index; an index outside the pool returns -1 and leaves
		// timer and isSummoning unchanged, so Update tries again next frame.
		int unitId = MakeUnitId();
		if( ! m_units.ContainsKey( unitId ) ){
			MultiLog("!!!!! === m_units.ContainsKey(unitId):false return unitId:" + unitId);
			return -1;
		}
		// Stops the current production before the unit is placed; SummonStart at the end may begin
		// the next one.
		timer = 0f;
		isSummoning = false;
		
		unitNum++;
		MultiLog("!!! SummonComplete() unitId:" + unitId + " unitNum:" + unitNum + " oldUnitNum:" + (unitNum-1) + " m_unitIndexMax:" + unitIndexMax);
		// 最大値を更新
		if( unitId > unitIndexMax ){
			unitIndexMax = unitId;
		}
		
		// Activation, grouping and the offset update come before UnitController.Initialize, so the
		// controller starts with its group and model offset already set.
		GetUnitObject(unitId).SetActive(true);

		// グループ内にユニットを追加
		AddUnitToGroup(unitId);
		UpdateUnitPositionOffset();

		// Finds the SingleUnitController or MultiUnitController that CreateUnitObject added to the
		// container.
		GetUnitObject(unitId).GetComponent<UnitController>().Initialize(unitId);
		
		if ( battleSide == BattleSide.Player ) {
			// Only the player side counts summons toward missions.
			missionManager.IncrementSummonCount();							// Player側のSummonコントローラーの場合のみSummon数を加算させます。
		}
		SetSoundParamater();												// SE用の変数を設定します。
		
		SummonStart();														// 次の生産を開始
		return unitId;
	}

	/// <summary>
	/// マルチ用生成完了。
	/// 親キャラごとにユニット管理を持つ。
	/// 生産完了後に敵キャラごとに管理されていた情報をそれぞれに適応する。
	/// </summary>
	/// <param name="unitId">Unit identifier.</param>
	public void MultiSummonComplete( int unitId ){
		// unitId must be an index created by Initialize, since the object found here is used
		// without a null check.
		timer = 0f;
		isSummoning = false;

		GameObject unitObj = GetUnitObject(unitId);
		UnitController unitController = unitObj.GetComponent<UnitController>();

		// Calls ProcDead when the object is active and preparing, or when the unit is attacking
		// whatever its activity.
		if(unitObj.activeSelf && unitController.GetStatus() == (int)UnitController.State.Preparing || unitController.GetStatus() == (int)UnitController.State.Attacking){
			unitController.ProcDead();
		}

		// 非アクティブだったらSummon処理完了
		if( ! unitObj.activeSelf ){
			unitNum++;
			MultiLog("!!! MultiSummonComplete() unitId:" + unitId + " unitNum:" + unitNum + " oldUnitNum:" + (unitNum-1) + " m_unitIndexMax:" + unitIndexMax);
			// 最大値を更新
			if( unitId > unitIndexMax ){
				unitIndexMax = unitId;
			}
			
			unitObj.SetActive(true);
			
			// グループ内にユニットを追加
			AddUnitToGroup(unitId);
			UpdateUnitPositionOffset();

			unitController.Initialize( unitId );
			
			if ( battleSide == BattleSide.Player ) {
				missionManager.IncrementSummonCount();		// Player側のSummonコントローラーの場合のみSummon数を加算させます。
			}
		}
		
		SetSoundParamater();								// SE用の変数を設定します。
		
		SummonStart();										// 次の生産を開始
		
		// Unlike Update, this path shows the completion animation for the player side on every
		// client that calls it.
		if ( battleSide == BattleSide.Player ) {
			// マルチプレイの時は全員分のユニット生成完了メッセージを表示
			screenBattle.PlaySummonCompAnimation(parentId - 1);				// 両陣営から見て自分の陣営の生産が完了した旨を表示
		}
	}
#endregion 初期化

	/// <summary>
	/// 生成予約可能か判定。
	/// </summary>
	public bool IsEnoughCost(){
		// Cost check delegated to the shared manager; Reserve uses it before spending hearts.
		return multiBattleIndividualUnitManager.IsEnoughCost();
	}

	/// <summary>
	/// 生成予約可能か判定。
	/// </summary>
	public bool IsEnoughSize(){
		// Capacity check delegated to the shared manager; Reserve runs it after the cost check.
		return multiBattleIndividualUnitManager.IsEnoughSize();
	}

	/// <summary>
	/// 生成予約。
	/// </summary>
	public bool Reserve(){
		// Checks run in order: missing data, heart cost, then capacity; each failure returns false
		// without spending hearts, and alerts are shown only for the player side.
		if(null == unitData){
			return false;
		}
		if(! IsEnoughCost()){
			if(battleSide == BattleSide.Player){
				sceneBattle.messageManager.AddAlertMessage(BattleMessageManager.AlertType.HeartIsNotEnough, parentId);
			}
			return false;
		}
		if(! IsEnoughSize()){
			if(battleSide == BattleSide.Player){
				sceneBattle.messageManager.AddAlertMessage(BattleMessageManager.AlertType.CanNotSummonAnyMore, parentId);
			}
			return false;
		}
		// Hearts are taken from the side's unit manager before the reservation count rises.
		unitManager.ConsumeHeart( unitData.SummonCost );
		reserveNum++;
		SummonStart();
		
		return true;
	}
	
	/// <summary>
	/// マルチプレイ対応 生成予約。
	/// </summary>
	public bool MultiReserve(){
		// No cost or capacity check here; every call with data adds a reservation and returns
		// true.
		if(null == unitData){
			return false;
		}

		if(battleSide == BattleSide.Player){
			// The player side requires the controller on this object to be a MultiPlayerController
			// for this cast.
			MultiPlayerController _unitController = (MultiPlayerController)controller;
			bool _isMyChara = _unitController.IsMyChara(parentId);
			
			// In PvP the Photon check replaces the controller's answer about ownership.
			if(StaticGameVarbs.BattleMode == BattleMode.PvP){
				_isMyChara = PhotonManager.Instance.IsMyCharacterStrict(parentId);
			}
			
			// Hearts are spent only for this client's own character, while reserveNum still rises
			// for every character so the counts stay in step.
			if(_isMyChara){
				unitManager.ConsumeHeart( unitData.SummonCost );
			}
		}
		else{
			// Enemy reservations always spend hearts from the enemy unit manager.
			unitManager.ConsumeHeart( unitData.SummonCost );
		}
		reserveNum++;
		SummonStart();
		
		return true;
	}

	/// <summary>
	/// ユニットオブジェクトのインスタンスを生成。
	/// </summary>
	private KeyValuePair<UnitController, GameObject> CreateUnitObject( int a_unitId ){
		// Without unitData a pair of nulls is returned.
		if( unitData == null ){
			return new KeyValuePair< UnitController, GameObject >( null, null );
		}
		
		// For parentId 2 and index 3 this gives P2_Unit_3 on the player side and E2_Unit_3 on the
		// enemy side.
		string unitObjName = parentId + "_Unit_" + a_unitId;
		switch ( battleSide ) {
			case BattleSide.Player:  unitObjName = "P" + unitObjName;  break;
			case BattleSide.Enemys:	unitObjName = "E" + unitObjName;  break;
		}
		GameObject unitObj = new GameObject( unitObjName );

		GameObject modelObj = null;
		UnitController unitController = null ;

		// The visible model comes from the ModelCreator cache for this side and model id, with the
		// data's shadow scale.
		modelObj = Toolbox.Get<ModelCreator>().CreateCacheUnit(battleSide, unitData.ModelId, false, unitData.ShadowScale);		

		// マルチプレイか？
		// コントローラーを分ける
		if (StaticGameVarbs.IsMultiPlay) {
			// A freshly made GameObject has only a Transform, so the lookup finds nothing and the
			// component is added.
			unitController = unitObj.GetComponent<MultiUnitController> ();
			if (unitController == null) {
				unitController = unitObj.AddComponent<MultiUnitController> ();
			}
		} else {
			unitController = unitObj.GetComponent<SingleUnitController> ();
			if (unitController == null) {
				unitController = unitObj.AddComponent<SingleUnitController> ();
			}
		}
		
		// Each unit gets its own MultiBattleUnitController, which Initialize registers with the
		// shared manager.
		unitController.multiBattleUnitController = new MultiBattleUnitController();

		// キャラのサイズでアニメーション管理クラスを分ける。
		UnitData.SIZE unitSize = ModelStaticData.GetUnitSize (unitData.ModelId);
		UnitAnimationPlayer unitAnimationPlayer = new UnitAnimationPlayer (modelObj, unitSize, unitData.ModelId);
		unitController.InitializeParticles (modelObj);
		unitController.SetAnimationPlayer (unitAnimationPlayer);
		m_gameObjectName = modelObj.name;
		// Hierarchy becomes scene object, then container, then model, so the model's localPosition
		// is the per-unit offset.
		modelObj.transform.parent = unitObj.transform;
		unitObj.transform.parent = Toolbox.Get<SceneManager>().CurrentSceneObject.transform;

		// Stats come from unitData, and the parameter keeps a reference to the shared manager.
		UnitParameter parameter = new UnitParameter();
		parameter.SetRunSpeed(unitData.RunSpeed);
		parameter.SetMaxHp(unitData.Hp);
		parameter.SetAttackSpeedRate(unitData.AttackSpeedRate);
		parameter.SetAttack(unitData.Attack);
		parameter.unitManager = multiBattleIndividualUnitManager;
		// Each side's units target the opposite side's castle.
		switch( battleSide ){
			case BattleSide.Player:				parameter.SetTargetCastleSide( BattleSide.Enemys );		break;
			case BattleSide.Enemys:				parameter.SetTargetCastleSide( BattleSide.Player );		break;
		}
		unitController.SetUnitParameter(parameter);
		
		// The controller links back to this manager and gets the pool index as both index and
		// number.
		unitController.unitManager = this;
		unitController.index = a_unitId;
		unitController.SetMyNo(a_unitId);
		
		// The attack effect locator is set only when the model has a child with this name.
		GameObject effLocator = Utility.FindGameObjectInChildren(modelObj, "uni_eff_01");
		if(effLocator != null)
			unitController.SetAttackEffectLocator(effLocator.transform);
		
		// Containers stay inactive in the pool until a summon completes.
		unitObj.SetActive( false );
		return new KeyValuePair< UnitController, GameObject >( unitController, modelObj );
	}

	/// <summary>
	/// 指定インデックスのユニットを削除。
	/// </summary>
	private bool RemoveUnitIndex( int a_index ){
		// An index the shared manager does not treat as valid is left alone and reported as false.
		if( ! IsUnitValid( a_index ) ){
			return false;
		}
		GameObject unitObj = GetUnitObject( a_index );
		
		UnitController unitController = unitObj.GetComponent<UnitController>();
		if(unitController != null)
		{
			// Particles are stopped before the container is deactivated.
			unitController.StopParticles();
		}
		unitObj.SetActive( false );

		if(isEnableDieMotion)
		{
			// Only affects one model id; see ResetRootScale.
			ResetRootScale(unitObj);
		}

		// グループからユニットを除外
		RemoveUnitFromGroup(a_index);

		MultiLog("!!! RemoveUnitIndex a_index:" + a_index + " unitNum:" + unitNum + " newUnitNum:" + (unitNum-1));
		unitNum--;
		// When the last unit goes, the max index and the positions reset, and the player side gets
		// an alert and a voice line.
		if( unitNum == 0 ){
			unitIndexMax = 0;
			unitPositions.Clear();
			// 壊走結構でアラートを表示
			if(unitController != null && battleSide == BattleSide.Player){
				unitController.AlertPlay(parentId-1, Color.blue);
				sceneBattle.messageManager.AddAlertMessage(BattleMessageManager.AlertType.UnitWasWipedOut, parentId);
			}
			// 壊走呟き
			if ( battleSide == BattleSide.Player ) {
				// Fetches the parent's controller from the player unit manager by parentId; a null
				// result skips the voice.
				PlayerController playerController = (PlayerController)Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerUnitManager>().GetCharacterController( parentId );
				if ( playerController != null ) {
					// Builds the voice event for the unit-zero type from the character's model id.
					string seInfo = SoundNames.Instance.GetPlayerBattleVoiceEventName( playerController.GetBaseParam().GetModelId(), SoundNames.BattleVoiceType.UnitZero, 1, 1 );
					playerController.PlaySe ( seInfo );
				}
			}
		}
		// 現在のMaxIndexが消失した
		else if( a_index >= unitIndexMax ){
			for( int i = unitIndexMax; i >= 0; i-- ){
				if( ! IsUnitValid( i ) ){
					continue;
				}
				unitIndexMax = i;
				break;
			}
		}
		
		// The sound parameter is refreshed whichever branch ran.
		SetSoundParamater();	// SE用の変数を設定します。
		return true;
	}

	/// <summary>
	/// 全ユニット削除。
	/// </summary>
	public void RemoveAllUnit(){
		// Every active container gets a sound, the smoke effect at its position and deactivation;
		// groups are cleared once at the end instead of per unit, and no wipe-out alert is raised.
		foreach( KeyValuePair<UnitController, GameObject> pair in m_units.Values ){
			if( pair.Key.gameObject.activeSelf ){
				// エフェクトを再生
				UnitController _unitController = pair.Key;
				if(_unitController != null)
				{
					_unitController.StopParticles();
					_unitController.PlaySe(SE.Play_se_0709.ToString());
				}
				effectManager.StartEffect( DeathUnitSmoke, _unitController.transform.position, true );
				pair.Key.gameObject.SetActive( false );
			}
		}

		// Counts, positions and groups reset, while reserveNum and the production timer are left
		// as they are.
		unitNum = 0;
		unitIndexMax = 0;
		
		unitPositions.Clear();
		ClearGroup();
	}

	/// <summary>
	/// 指定ユニットを撃破。
	/// </summary>
	public void KillUnit( int a_num ){
		// Kills up to a_num active units in pool order, counting only those whose
		// ChangeStateToDead returns true; with a_num 2 and active units 0 (refused), 1 and 3,
		// units 1 and 3 die.
		int killedUnitCount = 0;
		foreach( KeyValuePair<UnitController, GameObject> pair in m_units.Values ){
			if( killedUnitCount >= a_num  ) break;
			if( !pair.Key.gameObject.activeSelf ) continue;
			if ( pair.Key.ChangeStateToDead() ){
				killedUnitCount++;
			}
		}
	}

	/// <summary>
	/// ユニットID(左から?インデックス番目)を作成。
	/// </summary>
	private int MakeUnitId(){
		// The shared manager picks which pool index the next completed unit takes.
		return multiBattleIndividualUnitManager.MakeUnitId();
	}

	// uni_l_004対応
	private void ResetRootScale(GameObject obj)
	{
		// Only model uni_l_004 has its root scale reset, through the children reference and then
		// root.
		if(unitData.ModelId.Equals("uni_l_004"))
		{
			GameObject reference = Utility.FindGameObjectInChildren( obj, "reference");
			GameObject root = Utility.FindGameObjectInChildren(reference, "root");
			root.transform.localScale = new Vector3(1f,1f,1f);
		}
	}
#endregion 生成・消滅


#region ユニット革命
	/// <summary>
	/// ユニットの位置決め。
	/// 左上開始版。
	/// </summary>
	/// <param name="a_startIndex">開始グリッドインデックス。</param>
	/// <param name="a_direction">経路探索順序タイプ。</param>
	public System.Collections.IEnumerator MakeUnitPositions ( int a_startIndex, int a_direction, SearchMap a_searchMap, List<int> a_invalidGrids ){
		
		// Runs the whole placement on the first MoveNext and ends, so no work is spread over
		// frames.
		MakeUnitPositionsRun( a_startIndex, a_direction, a_searchMap, a_invalidGrids );
		
		yield break;
	}
	/// <summary>
	/// ユニットの位置決め。
	/// 左上開始版。
	/// </summary>
	/// <param name="a_startPoint">開始グリッド座標。</param>
	/// <param name="a_direction">経路探索順序タイプ。</param>
	public void MakeUnitPosition ( Point a_startPoint, int a_direction, SearchMap a_searchMap, List<int> a_invalidGrids ){
		// Converts the start point to a grid index through the search map.
		MakeUnitPositionsRun( a_searchMap.GetIndex( a_startPoint.x, a_startPoint.y ), a_direction, a_searchMap, a_invalidGrids );
	}

	/// <summary>
	/// ユニットの位置決め。
	/// 左上開始版。
	/// </summary>
	/// <param name="a_startIndex">開始グリッドインデックス。</param>
	/// <param name="a_direction">経路探索順序タイプ。</param>
	public void MakeUnitPosition ( int a_startIndex, int a_direction, SearchMap a_searchMap, List<int> a_invalidGrids ){
		// This int overload forwards to the shared manager's MakeUnitPosition, while the Point
		// overload goes through MakeUnitPositionsRun.
		multiBattleIndividualUnitManager.MakeUnitPosition(a_startIndex, a_direction, a_searchMap, a_invalidGrids);
	}

	/// <summary>
	/// ユニットの位置決め。
	/// 左上開始版。
	/// </summary>
	/// <param name="a_startIndex">開始グリッドインデックス。</param>
	/// <param name="a_direction">経路探索順序タイプ。</param>
	private void MakeUnitPositionsRun ( int a_startIndex, int a_direction, SearchMap a_searchMap, List<int> a_invalidGrids ){
		// Search-map variant; the same pattern follows for ShortTableSearch.
		multiBattleIndividualUnitManager.MakeUnitPositionsRun(a_startIndex, a_direction, a_searchMap, a_invalidGrids);
	}
	

	/// <summary>
	/// ユニットの位置決め。
	/// 左上開始版。
	/// </summary>
	/// <param name="a_startIndex">開始グリッドインデックス。</param>
	/// <param name="a_direction">経路探索順序タイプ。</param>
	public System.Collections.IEnumerator MakeUnitPositions ( int a_startIndex, int a_direction, ShortTableSearch a_search, List<int> a_invalidGrids ){
		
		// Like the SearchMap coroutine, it finishes in a single step.
		MakeUnitPositionsRun( a_startIndex, a_direction, a_search, a_invalidGrids );
		
		yield break;
	}
	/// <summary>
	/// ユニットの位置決め。
	/// 左上開始版。
	/// </summary>
	/// <param name="a_startPoint">開始グリッド座標。</param>
	/// <param name="a_direction">経路探索順序タイプ。</param>
	public void MakeUnitPosition ( Point a_startPoint, int a_direction, ShortTableSearch a_search, List<int> a_invalidGrids ){
		// The start point is converted with the table search's own index mapping.
		MakeUnitPositionsRun( a_search.GetIndex( a_startPoint.x, a_startPoint.y ), a_direction, a_search, a_invalidGrids );
	}

	/// <summary>
	/// ユニットの位置決め。
	/// 左上開始版。
	/// </summary>
	/// <param name="a_startIndex">開始グリッドインデックス。</param>
	/// <param name="a_direction">経路探索順序タイプ。</param>
	public void MakeUnitPosition ( int a_startIndex, int a_direction, ShortTableSearch a_search, List<int> a_invalidGrids ){
		// Forwards to the shared manager's MakeUnitPosition, as the SearchMap int overload does.
		multiBattleIndividualUnitManager.MakeUnitPosition(a_startIndex, a_direction, a_search, a_invalidGrids);
	}

	/// <summary>
	/// ユニットの位置決め。
	/// 左上開始版。
	/// </summary>
	/// <param name="a_startIndex">開始グリッドインデックス。</param>
	/// <param name="a_direction">経路探索順序タイプ。</param>
	private void MakeUnitPositionsRun ( int a_startIndex, int a_direction, ShortTableSearch a_search, List<int> a_invalidGrids ){
		// Both search variants end in the shared manager's placement routine.
		multiBattleIndividualUnitManager.MakeUnitPositionsRun(a_startIndex, a_direction, a_search, a_invalidGrids);
	}

	/// <summary>
	/// 経路探索ルートタイプから経路探索順序Enumeratorを構築して返す。
	/// </summary>
	private IEnumerable<Direction> GetDirectionEnum( int a_direction ){
		// Builds the order in which directions are tried from the route type number.
		return multiBattleIndividualUnitManager.GetDirectionEnum( a_direction);
	}

	/// <summary>
	/// ユニットが現在いるグリッド番号を返す。
	/// </summary>
	public int GetNowGrid( int a_unitIndex ){
		// The grid lookup is done by the shared manager for the given unit index.
		return multiBattleIndividualUnitManager.GetNowGrid(a_unitIndex);
	}

	/// <summary>
	/// ユニットの位置決め。
	/// </summary>
	public void AddUnitPosition( int a_unitIndex, int a_gridIndex ){
		// Dictionary.Add throws an ArgumentException when the unit index already has a position.
		unitPositions.Add( a_unitIndex, a_gridIndex );
	}

	/// <summary>
	/// 必要な位置の数を取得。
	/// </summary>
	private int NeedPositionCount(){
		// The shared manager computes how many grid positions placement needs.
		return multiBattleIndividualUnitManager.NeedPositionCount();
	}

	/// <summary>
	/// 他キャラクターの配置グリッド番号を取得。
	/// </summary>
	/// <returns>The other character position list.</returns>
	private List<int> GetOtherCharacterPositionList ()
	{
		// Player side appends all enemy positions onto the list returned by the player manager for
		// parentId; the enemy side does the mirror. The returned list is modified by AddRange.
		if(battleSide == BattleSide.Player)
		{
			List<int> enemyPositions = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyUnitManager>().GetPositions();
			List<int> playerPositions = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerUnitManager>().GetPositions(parentId);
			playerPositions.AddRange(enemyPositions);
			return playerPositions;
		}
		else
		{
			List<int> enemysPositions = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyUnitManager>().GetPositions(parentId);
			List<int> playersPositions = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerUnitManager>().GetPositions();
			playersPositions.AddRange(enemysPositions);
			return playersPositions;
		}
	}

	/// <summary>
	/// ユニットの位置オフセットを取得。
	/// </summary>
	/// <param name="a_unitIndex">ユニットのインデックス。</param>
	public Vector3 GetPositionOffset( int a_unitIndex ){
		// The offset comes from the shared manager and is applied to model transforms in
		// UpdateUnitPositionOffset.
		return multiBattleIndividualUnitManager.GetPositionOffset(a_unitIndex);
	}
#endregion ユニット革命


#region Unitのグループ化
	/// <summary>
	/// グループ内にユニットを追加
	/// </summary>
	private bool AddUnitToGroup( int a_unitIndex ){
		// Called after activation in both completion paths, before offsets are refreshed.
		return multiBattleIndividualUnitManager.AddUnitToGroup(a_unitIndex);
	}

	/// <summary>
	/// グループ内からユニットを除外
	/// </summary>
	private bool RemoveUnitFromGroup( int a_unitIndex ){
		// Called from RemoveUnitIndex before the unit count falls.
		return multiBattleIndividualUnitManager.RemoveUnitFromGroup(a_unitIndex);
	}
	
	/// <summary>
	/// ユニットのグループ番号を返す
	/// </summary>
	public int GetUnitGroupIndex( int a_unitIndex ){
		// Group lookup for a unit index is done by the shared manager.
		return multiBattleIndividualUnitManager.GetUnitGroupIndex( a_unitIndex );
	}

	/// <summary>
	/// ユニットの位置オフセットを更新。
	/// </summary>
	private void UpdateUnitPositionOffset(){
		if(!isUnitGroup){
			return;
		}

		// Moves every pooled model, active or not, to its offset under its container.
		foreach( KeyValuePair<int, KeyValuePair<UnitController, GameObject>> pair in m_units ){
			// 座標指定
			pair.Value.Value.transform.localPosition = GetPositionOffset(pair.Key);
		}
	}
	
	// グループ番号を返すイテレーター
	public IEnumerable<int> groupIndexEnum{
		get{
			// Yields 0 up to the group count minus one, reading the count on each step, so it
			// reflects the group list while it is being enumerated.
			for(int i=0; i<unitGroup.Count; i++){
				yield return i;
			}
		}
	}
	
	/// <summary>
	/// ユニットグループを空にする
	/// </summary>
	private void ClearGroup(){
		// RemoveAllUnit calls this after resetting counts and positions.
		multiBattleIndividualUnitManager.ClearGroup();
	}
#endregion


#region ダメージ処理
	/// <summary>
	/// Result of a damage pass; a default value holds a null dictionary until SetUnitDamageDict is
	/// called.
	/// </summary>
	public struct UnitDamageBean
	{
		private Dictionary<int, int> m_unitDamageDict;
		
		/// <summary>
		/// key=ユニットのインデックス, value=ダメージ
		/// </summary>
		public IEnumerable<KeyValuePair<int, int>> unitDamageDict
		{
			// Exposed as IEnumerable, so callers enumerate the pairs rather than look them up by
			// key.
			get {return m_unitDamageDict;}
		}
		
		/// <summary>
		/// キャラクターのユニット領域に存在するユニットがキャラクターにダメージを与えている場合にtrueが返ってくるフラグ。
		/// </summary>
		public bool isCharacterDamage { get; set; }
		public int characterOrder { get; set; }
		
		/// <summary>
		/// Stores the given dictionary directly as the per-unit damage.
		/// </summary>
		public void SetUnitDamageDict(Dictionary<int, int> dict){ m_unitDamageDict = dict;}
	}

	/// <summary>
	/// ユニットを回復した結果
	/// </summary>
	public struct UnitHealBean
	{
		private Dictionary<int, int> m_unitHealDict;
		/// <summary>
		/// key=ユニットのインデックス, value=回復量
		/// </summary>
		public IEnumerable<KeyValuePair<int, int>> unitHealDict
		{
			get {return m_unitHealDict;}
		}
		/// <summary>
		/// Stores the given dictionary directly as the per-unit heal amounts.
		/// </summary>
		public void SetUnitHealDict(Dictionary<int, int> dict){ m_unitHealDict = dict;}
	}

	/// <summary>
	/// ダメージ処理を共通化
	/// 各ユニットのダメージ量と、それをターゲットとしていたユニットをDictionaryで返す
	/// </summary>
	private UnitDamageBean BaseProcessDamage( WeaponParameter.AttackType attackType, int attack,
			float attackLevelBonusRate, float attackSkillRate, float attackAbilityRate, float specialAttackRate, float attackUnitCompRate, float attackPandoraRate,
			params UnitData.SIZE[] attackFromSize ){
		// The damage math is done entirely in the shared manager.
		return multiBattleIndividualUnitManager.BaseProcessDamage(
			attackType, attack,
			attackLevelBonusRate, attackSkillRate, attackAbilityRate, specialAttackRate, attackUnitCompRate, attackPandoraRate,
			attackFromSize
		);
	}
	
	/// <summary>
	/// Applies a finished damage map through the shared manager.
	/// </summary>
	private void ApplyDamage(IEnumerable<KeyValuePair<int, int>> damageDict)
	{
		multiBattleIndividualUnitManager.ApplyDamage(damageDict);
	}

	/// <summary>
	/// 仲間ユニットにダメージを与える処理
	/// 戻り値にキャラクターにダメージを与えるユニットかどうかの情報も入る
	/// </summary>
	public UnitDamageBean ProcessDamage( WeaponParameter.AttackType attackType, int attack,
			float attackLevelBonusRate, float attackSkillRate, float attackAbilityRate, float specialAttackRate, float attackUnitCompRate, float attackPandoraRate,
			params UnitData.SIZE[] attackFromSize ){
		// Forwards all rates and attacker sizes unchanged.
		return multiBattleIndividualUnitManager.ProcessDamage(attackType, attack,
			attackLevelBonusRate, attackSkillRate, attackAbilityRate, specialAttackRate, attackUnitCompRate, attackPandoraRate,
			attackFromSize);
	}
	
	/// <summary>
	/// 仲間ユニットにダメージを与える処理
	/// ユニットに倒されない
	/// </summary>
	public UnitDamageBean ImmortalProcessDamage( WeaponParameter.AttackType attackType, int attack,
			float attackLevelBonusRate, float attackSkillRate, float attackAbilityRate, float specialAttackRate, float attackUnitCompRate, float attackPandoraRate,
			params UnitData.SIZE[] attackFromSize ){
		// Same arguments as ProcessDamage, sent to the shared manager's immortal variant.
		return multiBattleIndividualUnitManager.ImmortalProcessDamage(attackType, attack,
			attackLevelBonusRate, attackSkillRate, attackAbilityRate, specialAttackRate, attackUnitCompRate, attackPandoraRate,
			attackFromSize);
	}

	/// <summary>
	/// 仲間ユニットへのダメージを計算
	/// 戻り値にキャラクターにダメージを与えるユニットかどうかの情報も入る
	/// </summary>
	public UnitDamageBean CalcUnitDamage( WeaponParameter.AttackType attackType, int attack,
		float attackLevelBonusRate, float attackSkillRate, float attackAbilityRate, float specialAttackRate, float attackUnitCompRate, float attackPandoraRate,
		params UnitData.SIZE[] attackFromSize ){
		// Same arguments as ProcessDamage, sent to the shared manager's calculation.
		return multiBattleIndividualUnitManager.CalcUnitDamage(attackType, attack,
			attackLevelBonusRate, attackSkillRate, attackAbilityRate, specialAttackRate, attackUnitCompRate, attackPandoraRate,
			attackFromSize);
	}
	
	/// <summary>
	/// 仲間ユニットにダメージを与える処理
	/// </summary>
	public UnitDamageBean ProcessDamage( int targetNum, int damage ){
		// Target-count overload, also handled by the shared manager.
		return multiBattleIndividualUnitManager.ProcessDamage(targetNum, damage);
	}
#endregion ダメージ処理

	/// <summary>
	/// 仲間ユニットを回復する処理
	/// </summary>
	public UnitHealBean HealHp( int targetNum, int plusHp ){
		// Heal amounts and target choice come from the shared manager.
		return multiBattleIndividualUnitManager.HealHp(targetNum, plusHp);
	}

#region マルチ対応


#region マルチ対応用攻撃処理
	/// <summary>
	/// マルチ用のダメージ処理
	/// </summary>
	public void MultiProcessDamage( Dictionary<int, int> unitDamageDict ){
		// Damage for an index that is not valid is held per index; index 3 receiving 10 and then 5
		// while invalid holds 15.
		foreach( KeyValuePair<int, int> pair in unitDamageDict ){
			if( !IsUnitValid(pair.Key) ){
				// 操作対象ユニットではないならリザーブで待機させる
				if( m_reserveDamage.ContainsKey( pair.Key ) ){
					m_reserveDamage[ pair.Key ] += pair.Value;	// 既にリザーブがあるなら加算
				}
				else{
					m_reserveDamage.Add( pair.Key, pair.Value );	// リザーブ追加
				}
				continue;
			}
			// HP減らし
			UnitController unit = m_units[pair.Key].Key.GetComponent<UnitController>();
			if ( unit == null ) {
				continue;
			}
			UnitParameter param = unit.GetUnitParameter();
			if(param == null)
			{
				continue;
			}
			// HP is not floored at zero; SendUnitDeadEvent treats any value of 0 or less as dead.
			param.SetCurrentHp(param.GetCurrentHp() - pair.Value);
		}

		// ユニットHPのチェックだけ行なって、0のものがあったら通知を送る
		SendUnitDeadEvent();
	}

	/// <summary>
	/// ユニットHPのチェックだけ行なって、撃破済み or 0のものがあったら通知を送る
	/// </summary>
	public void SendUnitDeadEvent(){
		// Gathers indices whose HP is 0 or less; since isEnableDieMotion is true, only indices
		// IsUnitValid accepts are listed.
		List<int> deadUnitIdList = new List<int>();
		
		foreach( KeyValuePair<int, KeyValuePair<UnitController, GameObject>> unitPair in m_units ){
			UnitController unitController = unitPair.Value.Key;
			if ( unitController == null ) {
				continue;
			}
			UnitParameter unitParam = unitController.GetUnitParameter();
			if(unitParam == null)
			{
				continue;
			}
			if( unitParam.GetCurrentHp() <= 0 ){
				if(isEnableDieMotion){
					if(IsUnitValid(unitPair.Key))
						deadUnitIdList.Add(unitPair.Key);
				}
				else{
					deadUnitIdList.Add(unitPair.Key);
				}
			}
		}
		if(deadUnitIdList.Count > 0){
			// Joins indices with commas and drops the trailing one, so 1 and 4 give "1,4", the
			// format MultiDieUnit splits.
			string ids = string.Empty;
			for(int i=0; i<deadUnitIdList.Count; i++){
				ids += deadUnitIdList[i].ToString() + ",";
			}
			ids = ids.Substring(0, ids.Length - 1);
			
			// 味方ユニットならマスターに送る
			if(battleSide == BattleSide.Player){
				if(PhotonManager.Instance.IsMyCharacter(parentId)){ //既に撃破されているユニットは自分のだけ送ればいい@Photonイベント割り振り参照
					PhotonManager.Instance.SendPlayerUnitDeadEventToMaster(parentId, ids);
				}
			}
			else{
				// 敵ユニットは操作キャラがマスタークライアントの時のみ送る
				if(PhotonManager.Instance.IsMeMasterClient()){
					PhotonManager.Instance.SendEnemyUnitDeadEventToMaster(parentId, ids);
				}
			}
		}
	}

	/// <summary>
	/// マルチプレイ用ユニット消滅
	/// 操作対象もそれ以外もどちらも受け付ける
	/// </summary>
	/// <param name="ids">消滅させるユニットのインデックスを「,」区切りでつないでString化したもの</param>
	public void MultiDieUnit( string ids ){
		// Every comma-separated part must parse as an int and name a pooled index; int.Parse
		// throws otherwise.
		string[] idArray = ids.Split(new char[]{','});
		for(int i=0; i<idArray.Length; i++){
			int index = int.Parse(idArray[i]);
			
			UnitController unit = m_units[ index ].Key.GetComponent<UnitController>();
			if ( unit == null ) {
				continue;
			}
			UnitParameter param = unit.GetUnitParameter();
			if(param == null)
			{
				continue;
			}
			// Positive HP is forced to 0 so the local state agrees with the reported death.
			if( param.GetCurrentHp() > 0 ){
				param.SetCurrentHp( 0 );
			}
			// Only valid units are switched to dead; the result of the switch is not used.
			if( IsUnitValid( index ) && unit.ChangeStateToDead() ){ }
		}
	}
#endregion マルチ対応用攻撃処理

#region マルチ対応用回復処理
	/// <summary>
	/// マルチ用のHP回復処理
	/// </summary>
	public void MultiHealHp( Dictionary<int, int> unitHealDict ){
		// Unlike damage, heal for an index that is not valid is dropped, not held.
		foreach( KeyValuePair<int, int> pair in unitHealDict ){
			if( !IsUnitValid(pair.Key) ){
				continue;
			}
			// HP回復
			UnitController unit = m_units[pair.Key].Key.GetComponent<UnitController>();
			if ( unit == null ) {
				continue;
			}
			UnitParameter param = unit.GetUnitParameter();
			if(param == null)
			{
				continue;
			}
			// Heal is capped at max HP; HP 80 with max 100 healed by 30 becomes 100.
			int currentHp = param.GetCurrentHp() + pair.Value;
			if( currentHp > param.GetMaxHp() ){
				currentHp = param.GetMaxHp();
			}
			param.SetCurrentHp( currentHp );
		}
	}
#endregion マルチ対応用回復処理

	/// <summary>
	/// 現在のユニットのHP状態を見て判定
	/// 敵も味方もユニットが全滅した場合に味方のSideでtrueが返ってくる
	/// </summary>
	/// <returns></returns>
	private bool HpCheck(){
		// The shared manager makes this check from the current unit HP values.
		return multiBattleIndividualUnitManager.HpCheck();
	}

	/// <summary>
	/// ユニット消滅
	/// 
	/// Invokeされた結果、無事戻り値で消滅を知らされた側はPhotonManager経由でマスターに送る必要あり
	/// </summary>
	/// <param name="a_index">Index.</param>
	public bool DieUnit(int a_index){
		// Logs and removes; returns false when the index is not valid, so nothing is removed.
		MultiLog("# DieUnit a_index:" + a_index);
		return RemoveUnitIndex(a_index);
	}
#endregion マルチ対応

	/// <summary>
	/// キャストル平面のグリッド番号を更新。
	/// </summary>
	public void UpdataCharacterPositionGrid( int a_position ){
		// The shared manager stores the character's castle-plane grid number.
		multiBattleIndividualUnitManager.UpdataCharacterPositionGrid(a_position);
	}

	/// <summary>
	/// アタックキーとなるユニットか判定
	/// </summary>
	public bool IsAttackKeyUnit( int a_index ){
		// The shared manager decides which unit is the attack key.
		return multiBattleIndividualUnitManager.IsAttackKeyUnit(a_index);
	}

	
	/// <summary>
	/// エフェクトだけ出す
	/// </summary>
	/// <returns><c>true</c>, if random unit was damage effected, <c>false</c> otherwise.</returns>
	public bool DamageEffectRandomUnit(string a_effectId){
		// Random.Range with ints excludes the upper bound, so the +1 includes unitIndexMax; with
		// max 3 it picks 0 to 3 and returns false without retrying if that index is not valid.
		int randomIndex = UnityEngine.Random.Range(0, unitIndexMax + 1);
		if(!IsUnitValid(randomIndex)){
			return false;
		}
		
		effectManager.StartEffect(
			a_effectId,
			m_units[randomIndex].Key.transform.position,
			true
		);
		
		return true;
	}

	/// <summary>
	/// 予約を全キャンセル
	/// </summary>
	public void CancelAllReserve(){
		// Clearing reservations is done in the shared manager.
		multiBattleIndividualUnitManager.CancelAllReserve();
	}

	/// <summary>
	/// Only the player side sets the sound parameter, to the side's total complete size.
	/// </summary>
	private void SetSoundParamater(){
		if ( battleSide != BattleSide.Player ) {
			return;
		}
		Toolbox.Get<SoundManager>().SetRTPCParameter( SoundInfo.RtpcParameterType.PlayerCost, unitManager.totalCompleteSize );
	}

#region DebugLog関係
	/// <summary>
	/// Logging switch; with the side filter below, only enemy-side instances log by default.
	/// </summary>
	private bool isEnableMultiLog = true;
	
	private BattleSide multiLogBattleSide = BattleSide.Enemys;
	
	private void MultiLog(string message)
	{
		// A message is written only when logging is on and this instance is on the chosen side.
		if(isEnableMultiLog && battleSide == multiLogBattleSide)
		{
			BattleConsole.LogWarning(message, true);
		}
	}
	
	/// <summary>
	/// Logs HP of valid units from unitIndexMax down to 0, through MultiLog and its side filter.
	/// </summary>
	public void DumpUnitHp()
	{
		MultiLog(" parentId:" + parentId);
		
		for( int i = unitIndexMax; i >= 0; i-- ){
			if( ! IsUnitValid( i ) ){
				continue;
			}
			UnitController unit = m_units[i].Key.GetComponent<UnitController>();
			if ( unit == null ) {
				continue;
			}
			UnitParameter param = unit.GetUnitParameter();
			MultiLog("  # unitIndex:" + i + " hp:" + param.GetCurrentHp());
		}
	}
#endregion DebugLog関係
}
