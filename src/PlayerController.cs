/*
 * Turns taps and outside orders for a player character into targeting, movement and attack state,
 * and drives that character's effects, sounds and battle UI. BaseTapProc converts an input to a
 * world position and grid. It then tests, in fixed order, the multi-battle hand-off, an off-map
 * grid, an enemy heart machine, a stray heart, a visible enemy, the enemy castle and plain floor,
 * and calls the matching event delegate that a subclass assigns. Those handlers use the DoTap*Base
 * and ForceMove* helpers, which set or clear targets in myParameter, change status and start a
 * route search. Most state lives in the MultiBattleCharacterController created in the constructor
 * and reached through forwarding properties, while later calls read the grid helpers, touch queue
 * and attack effect locator that Init sets up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using CielaSpike;
using System.Linq;

/// <summary>
/// Abstract base for player characters: subclasses supply the gesture handlers, heart building,
/// direct damage, revive, unit summoning and RunAction, and assign the tap event delegates that
/// BaseTapProc calls.
/// </summary>
public abstract class PlayerController : BaseController
{
    /// <summary>
    /// This property and the five after it hold no state of their own: each reads and writes the
    /// matching member of multiBattleCharacterController, so this class and that controller always
    /// see the same action, parameter, search counters and touch input.
    /// </summary>
    protected MultiBattleCharacterController.ActionType currentAction
    {
        get { return multiBattleCharacterController.currentAction; }
        set { this.multiBattleCharacterController.currentAction = value; }
    }
    protected CharacterParameter myParameter
    {
        get { return multiBattleCharacterController.myParameter; }
        set { this.multiBattleCharacterController.myParameter = value; }
    }
    protected int searchTargetFrame
    {
        get { return multiBattleCharacterController.searchTargetFrame; }
        set { this.multiBattleCharacterController.searchTargetFrame = value; }
    }
    protected int searchTargetFrameCounter
    {
        get { return multiBattleCharacterController.searchTargetFrameCounter; }
        set { this.multiBattleCharacterController.searchTargetFrameCounter = value; }
    }
    protected bool isTouched //タッチ入力が入った時に立つフラグ
    {
        get { return multiBattleCharacterController.isTouched; }
        set { this.multiBattleCharacterController.isTouched = value; }
    }
    protected TouchType touchType
    {
        get { return multiBattleCharacterController.touchType; }
        set { this.multiBattleCharacterController.touchType = value; }
    }

    /// <summary>
    /// Raw input position of the latest touch; TapProc copies it into a local once before use,
    /// because the field can be replaced while the tap is being handled.
    /// </summary>
    protected Vector3 touchPosition = Vector3.zero;                                 //ターゲットとした画面位置

    /// <summary>
    /// -1 is the sentinel for no running selection effect; StartEffectSelection stores the index
    /// returned by effectManager, and StopEffectSelection stops that index and puts -1 back.
    /// </summary>
    protected int effectSelectionIndex = -1;                                        //選択エフェクトの管理用インデックス

    /// <summary>
    /// These tap event slots are filled by subclasses. BaseTapProc invokes the chosen one directly,
    /// so every slot that a reachable branch can pick must be assigned before taps are handled.
    /// </summary>
    protected Action<Vector3,Point,Point,TouchType> TapMapEvent01;                  //何もいないマスをタップしたときに発生するイベント
    protected Action<Vector3,Point,Point,TouchType> TapMapEvent02;                  //進入不可能なマスをタップしたときに発生するイベント
    protected Action<Vector3, Point, Vector3, TouchType> TapMapEvent03;             //進入可能なマスをタップしたときに発生するイベント
    protected Action<Vector3,int> TapHeartMachineEvent01;                           //攻撃中の自ら施設ハートを変更する攻撃イベント
    protected Action<Vector3,Point,int> TapHeartMachineEvent02;                     //施設ハートを攻撃するイベント
    protected Action<Vector3,Point,Point,int, WeaponParameter.RangeType> TapHeartMachineEvent03;    //自ら施設ハートがタップされたが、範囲外にあるので強制移動する
    protected Action<Vector3, Point, Point, TouchType> TapStrayHeartEvent01;        //野良ハート施設を攻撃建設するイベント
    protected Action<Vector3, Point, Point> TapStrayHeartEvent02;                   //野良ハート施設が攻撃範囲外にあるので強制移動するイベント
    protected Action<Vector3, Point, Point> TapStrayHeartEvent03;                   //既に野良ハートを攻撃中だが、新しく野良ハートがタップされたのでそれに切り替えるイベント
    protected Action<Vector3,int> TapEnemyEvent01;                                  //攻撃中の敵を変更する攻撃イベント
    protected Action<Vector3,int> TapEnemyEvent02;                                  //敵を攻撃するイベント
    protected Action<Vector3,Point,int,int> TapEnemyEvent03;                        //自らがタップされたが、範囲外にあるので強制移動する
    protected Action<Vector3> TapEnemyCastleEvent01;                                //攻撃中の敵城を変更する攻撃イベント
    protected Action<Vector3> TapEnemyCastleEvent02;                                //敵城を攻撃するイベント
    protected Action<Vector3, Point, Point> TapEnemyCastleEvent03;                  //敵城がタップされたが、範囲外にあるので強制移動する
    /// <summary>
    /// Once this is assigned, BaseTapProc hands every non-Auto tap to it and skips all the
    /// single-battle branches; the bool it receives is baseSceneBattle.IsInSight for the tapped
    /// grid.
    /// </summary>
    protected Action<Vector3/*ターゲットとなった画面位置*/, TouchType/*0:自動、1:ダブル、2:シングル 3:トレイス */, bool> TapForMultiBattle;  // マルチバトル
    /// <summary>
    /// Attack picks one of these three from currentStatus when an animation point fires.
    /// </summary>
    protected Action AttackEventToEnemy;                                            //敵に攻撃するイベント
    protected Action AttackEventToCastle;                                           //敵の城に攻撃するイベント
    protected Action AttackEventToHeartMachine;                                     //敵の施設ハートに攻撃するイベント
    /// <summary>
    /// The button overload of ChangeCurrentPlayer calls this with the character's position and
    /// true.
    /// </summary>
    protected Action<Vector3,bool> ChangeCurrentPlayerProc;                         //切り替予告ボタンが押された時に発生するイベント
    /// <summary>
    /// ChangeCurrentPlayer(int, bool) passes both of its arguments straight to this delegate.
    /// </summary>
    protected Action<int,bool> ProcChangeCurrentPlayer;                             //call from outside
    /// <summary>
    /// These two delegates are stored on multiBattleBaseController rather than here; Init points
    /// them at this class's _CommonSkillExpireProc and _AddStatusIcon.
    /// </summary>
    protected Action CommonSkillExpireProc { get { return multiBattleBaseController.CommonSkillExpireProc; } set { multiBattleBaseController.CommonSkillExpireProc = value; } }
    protected Action AddStatusIcon { get { return multiBattleBaseController.AddStatusIcon; } set { multiBattleBaseController.AddStatusIcon = value; } }
    
    //ダブルタップ
    public abstract void DoubleTap();

    //シングルタップ
    public abstract void SingleTap(Vector2 pos);

    //ロングタップ
    public abstract void LongTap();

    //施設ハートを建設する関数
    public abstract bool  BuildOrResumeHeartMachineProc(Vector3 position,Point grid,Point tapPoint,GameSide side,bool freeBuild = false);

    //直接ダメージを受ける処理
    protected abstract bool DirectDamageProc(int fromNo, int damage);

    //復活処理
    protected abstract void ReviveProc();

    //ユニットを召喚する処理
    protected abstract void SummonUnit();

    //行動を実行する
    protected abstract MultiBattleCharacterController.ActionType RunAction();

    /// <summary>
    /// The controller is created at construction so that the forwarding properties have a target
    /// before Init or any tap handler runs.
    /// </summary>
    public PlayerController() {
        multiBattleCharacterController = new MultiBattleCharacterController();
    }

    //外部からの直接のターゲットを参照する用のメソッド
    public PlayerManager.TargetEffectData.Type targetType {
        // m_targetType and m_targetController are written only by ClearTargetEffect and the
        // TargetEffect* methods, so outside readers see the marker those methods last chose.
        get { return m_targetType; }
    }
    public BaseController targetController {
        get { return m_targetController; }
    }
    /// <summary>
    /// None is the state after ClearTargetEffect; for it IsTargetContradiction returns false at
    /// once.
    /// </summary>
    PlayerManager.TargetEffectData.Type m_targetType = PlayerManager.TargetEffectData.Type.None;
    BaseController                      m_targetController = null;

    //攻撃エフェクトの発生位置
    Transform                           m_attackEffectLocator = null;

    //子から参照する初期処理
    protected void Init() {          
        #region ポイント, 浮動小数点, ラプラス関連のテーブル読み込み
        InitManager();
        InitPandoraRate();
        InitAbilityRate();
        #endregion

        #region Nsroute関係
        directionCube = MakeDirectionCube();
        
        // The converter and map must be set before the status block below, which converts the
        // start position to a grid with gridConverter.
        gridConverter = stageManager.GetGridConverter();
        gridMap = stageManager.GetGridMap();

        rooter = new Rooter();
        nodeList = new System.Collections.Generic.List<Node>();
        #endregion

        #region ステータス初期化
        currentStatus = EnemyStatus.Idle;
        lastTouchPosition = transform.position;
        prevPlayerPosition = transform.position;
        // The start position is converted to a grid and back, so pGoal starts as the grid the
        // character stands on and arrivalPosition as that grid's world position.
        pGoal = gridConverter.ConvertGridPosition(lastTouchPosition);
        arrivalPosition = gridConverter.ConvertPosition(pGoal.x, pGoal.y);
        tempGridPosition = gridConverter.ConvertGridPosition(transform.position);
        #endregion

        // Queue.Synchronized locks every access to the queue; the route searches started with
        // StartCoroutineAsync below enqueue their touch type here.
        touchQueue = System.Collections.Queue.Synchronized(new System.Collections.Queue());

        transform.Rotate(rotateVector, Space.World);
        animationPlayer.Play(AnimationType.Idle);

        if (this.isAttackRangeCircle) {
            InitAttackRangeCircle();                                    //攻撃範囲表示用のサークルの初期化
        }
        searchWaitFrame = this.isEnableNsRoute ? searchNsRouteWaitFrame : searchRootWaitFrame;                                 //経路探索を行うまでのフレームをNsRoute用かRootを経路探索に使っているかで、チューニングを変更

        //バトル画面(オブジェクトＵＩ)とバトルシーンそれぞれのオブジェクトを取得する。(プレイヤーキャラのスクリプトが持っているのが一番効率的)
        screenBattle = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
        // Both lookups use as, so either field is null when the current screen or scene is of
        // another type; the UI methods below call screenBattle directly.
        baseSceneBattle = Toolbox.Get<SceneManager>().CurrentScene as BaseSceneBattle;

        //ユニット関係
        this.indivUnitManager = this.playerUnitManager.GetIndividualUnitManager(myNo);
        // Both the local indivUnitManager and the controller's copy are fetched for the same myNo,
        // keeping the two in step.
        this.multiBattleCharacterController.indivUnitManager = this.multiBattleCharacterController.playerUnitManager.GetIndividualUnitManager(this.myNo);

        changeMaterialColor = GetComponent<ChangeMaterialColor>();
        changeMaterialColor.Setup(gameObject);

        #region 武器攻撃円の軌跡の初期化
        // A null trail result is left as is; only a found trail is deactivated.
        m_weaponTrail = WeaponTrail.GetWeaponTrail(transform);
        if(m_weaponTrail != null)
            m_weaponTrail.Deactivate();
        #endregion

        // 攻撃エフェクト位置
        var bone = transform.FindChild( "reference/root/spine" );
        if ( bone != null )
        {
            // The locator is searched only under the spine bone; without that bone
            // m_attackEffectLocator stays null, which AttackEffectSelf and HideAttackEffectSelf
            // read as no self effect to show or stop.
            var loc = Utility.FindGameObjectInChildren( bone.gameObject, "wep_eff_01" );
            m_attackEffectLocator = loc != null ? loc.transform : null;
        }
        else
            m_attackEffectLocator = null;

        {
            var wd = GetMyWeapon().GetData();
            // Sword and Lance get a second search: if wep_eff_01 was not found under the spine,
            // swd_eff_01 is tried. Other weapon types keep the result of the first search.
            if ( wd.WeaponType == WeaponType.Sword || wd.WeaponType == WeaponType.Lance )
            {
                if ( bone != null && m_attackEffectLocator == null )
                {
                    var loc = Utility.FindGameObjectInChildren( bone.gameObject, "swd_eff_01" );
                    m_attackEffectLocator = loc != null ? loc.transform : null;
                }
            }
        }

        //ステータス変化処理を差し込む場合はここで行う
        base.PoisonDamageProc = this.PoisonDamageProc;
        // These assignments route base poison ticks to PoisonDamageProc and the shared status
        // delegates to this class's handlers, so they run from here on.
        this.AddStatusIcon  = this._AddStatusIcon;
        this.CommonSkillExpireProc = this._CommonSkillExpireProc;
    }
    //前空マスタップ
    protected Point? DoTapMapEventBase01(Vector3 position , Point tapPoint , Point myGrid , TouchType type)
    {
        // SE鳴らす
        this.PlaySe("Play_se_0804");
        //最短距離の空いているグリッドを取得
        var maxRange = 10;
        // The search radius grows from 1 to maxRange and the first radius that yields an empty
        // grid wins. Example: nothing free at radius 1 but one free grid at radius 2 stops the
        // loop at i = 2. After radius 10 with nothing found, an error is logged and null is
        // returned without moving.
        Point? nullablePoint = null;
        for (int i = 1; i <= maxRange; i++ )
        {
            nullablePoint = GetShortestDistanceAndEmptyTargetGrid(position,myGrid,tapPoint,i, GameSide.Player);
            if ( nullablePoint != null )
            {
                break;
            }
        }
        
        if ( nullablePoint == null ) {
            BattleConsole.LogError("DoTapMapEventBase01 : Out of MaxRange! "+tapPoint.ToString() , true);
            return null;
        }
        //現在の目標設定をクリアして、新たに移動処理する
        ClearTargetEnemyInfo();
        // Targets are cleared before the move and myParameter's targets after it; the marker is
        // cleared last so it matches the empty target.
        MoveTo(position , nullablePoint.Value , type);
        myParameter.ClearAllTargetEnemyInfo();
        
        ClearTargetEffect();

        // The grid actually moved to is returned so the caller can place its tap effect there.
        return nullablePoint;
    }
    //タップグリッドが空でないケース
    protected Point? DoTapMapEventBase02(Vector3 position , Point tapPoint , Point myGrid , TouchType type)
    {
        // A null result means no free grid near the tapped one; then no target is cleared, no move
        // starts and null is passed back.
        Point? nullablePoint = GetEmptyGridWhenTappedNoneGrid(position, myGrid, tapPoint);

        //発見したので、その方向へ移動する
        if ( nullablePoint != null )
        {
            //現在の目標設定をクリアして、新しい行き先へ移動処理する
            ClearTargetEnemyInfo();
            MoveTo(position, nullablePoint.Value , type);
            myParameter.ClearAllTargetEnemyInfo();

            ClearTargetEffect();
        }

        return nullablePoint;
    }
    //到達可能な床マス
    protected void DoTapMapEventBase03(Vector3 position , Point tapPoint ,Vector3 input , TouchType type)
    {
        //現在の目標設定をクリアして、新しい行き先へ移動処理する
        ClearTargetEnemyInfo();
        BattleConsole.LogWarning("## ClearTargetEnemyInfo() Finish." , true);

        // Unlike the other two map handlers, this one moves toward the raw input vector through
        // MoveTo(Vector3, TouchType), letting UpdateStartAndGoalPosition derive the goal.
        MoveTo(input , type);
        myParameter.ClearAllTargetEnemyInfo();

        ClearTargetEffect();
    }
    //敵施設ハートのターゲティング
    protected void DoTapHeartMachineEventBase01( Vector3 position , int heartNo )
    {
        // The controller changes the attack state first, then TargetEffectHeart writes the heart
        // number into myParameter and points the marker at it; the enemy and castle variants below
        // follow the same order.
        multiBattleCharacterController.DoTapHeartMachineEventBase01(position , heartNo);
        // エフェクトを敵施設へ
        TargetEffectHeart(heartNo);
    }
    //プレイヤーコントローラーのフリー移動
    protected Vector3 DoTapHeartMachineEventBase02(Vector3 position , Point myGrid , int heartNo )
    {
        // The vector from the controller is returned unchanged.
        Vector3 targetVec = multiBattleCharacterController.DoTapHeartMachineEventBase02(position, myGrid, heartNo);
        // エフェクトを敵施設へ
        TargetEffectHeart(heartNo);
        return targetVec;
    }
    //近くにトレイス可能な敵施設ハートがないので強制トレイス可能範囲まで移動する
    protected Point? DoTapHeartMachineEventBase03(Vector3 position , Point tapPoint , Point myGrid , int range, WeaponParameter.RangeType rangeType )
    {
        // A null grid makes ForceMoveToEnemyHeartMachine return false before any change, and the
        // null is passed back to the caller.
        Point? nullablePoint = GetShortestTargetHeartMachineGrid(position, myGrid, tapPoint, range, rangeType);
        ForceMoveToEnemyHeartMachine(nullablePoint ,position, myGrid, tapPoint);
        return nullablePoint;
    }
    //プレイヤーコントローラーのフリー移動
    protected void DoTapStrayHeartEventBase01( Vector3 position , Point tapPoint , Point myGrid , TouchType type )
    {
        multiBattleCharacterController.DoTapStrayHeartEventBase01( position, tapPoint, myGrid, type );
        //ハート施設建造エフェクトの起動
        TargetEffectBuildingHeart(tapPoint);
    }
    //近くにトレイス可能な野良ハートがないので強制トレイス可能範囲まで移動する
    protected Point? DoTapStrayHeartEventBase02(Vector3 position , Point tapPoint , Point myGrid )
    {
        // Range 1 asks for a free grid next to the stray heart. If none is found
        // ForceMoveToStrayHeart returns false without moving, but the building-heart marker below
        // is still updated.
        Point? nullablePoint = GetEmptyTargetGridFromTapGrid(position, myGrid, tapPoint, 1);

        ForceMoveToStrayHeart(nullablePoint ,position, myGrid, tapPoint);

        //ハート施設建造エフェクトの起動
        TargetEffectBuildingHeart(tapPoint);

        return nullablePoint;
    }
    //建造可能な野良ハートをハート施設を建てられる距離だったのでターゲット先を変更する
    protected void DoTapStrayHeartEventBase03(Vector3 position , Point tapPoint , Point myGrid )
    {
        this.attackEnemySpanFrameCount = 1;
        this.attackCastleSpanFrameCount = 1;
        // All three attack interval counters are reset to 1 before the character switches from
        // attacking to building.
        this.attackHeartMachineSpanFrameCount = 1;
        
        //敵ユニットへの攻撃処理中だった場合は敵ユニットへの攻撃処理を中断する
        if (BaseStatus.IsAttackingEnemySide(currentStatus)) {
            // Units are sent to idle only when the character was attacking the enemy side. Next
            // the current build is paused, which stops its effect and resets the stored build
            // effect index to -1, and then the tapped stray heart is built or resumed for the
            // player side.
            this.OrderUnitToIdle();
        }

        //他施設を建造中だった場合は建造を中断する
        PauseBuildHeartMachine();

        // 野良ハートの施設化開始
        BuildOrResumeHeartMachineProc(position, myGrid, tapPoint, GameSide.Player);

        //ハート施設建造エフェクトの起動
        TargetEffectBuildingHeart(tapPoint);
    }
    //プレイヤーコントローラーのフリー移動
    protected void DoTapEnemyEventBase01( Vector3 position , int enemyNo )
    {
        // Forwards to the controller, then TargetEffectCharacter sets the target enemy number and
        // points the marker at that enemy.
        multiBattleCharacterController.DoTapEnemyEventBase01(position, enemyNo);
        TargetEffectCharacter(enemyNo);
    }
    //プレイヤーコントローラーのフリー移動
    protected void DoTapEnemyEventBase02( Vector3 position , int enemyNo )
    {
        multiBattleCharacterController.DoTapEnemyEventBase02(position , enemyNo);
        TargetEffectCharacter(enemyNo);
    }
    //近くにトレイス可能な敵キャラクターがいないので強制トレイス可能範囲まで移動する
    protected Point? DoTapEnemyEventBase03(Vector3 position , Point myGrid , int enemyNo , int range )
    {        
        // The attack range is truncated to int for both calls, e.g. 2.7 becomes 2; the range
        // argument of this method is not what they receive.
        Point? nullablePoint = GetTrailTargetPoint( position , myGrid , enemyNo , GetRangeType() , (int)GetAttackRange() , GameSide.Player);
        ForceTrailEnemy(nullablePoint , position , myGrid , (int)GetAttackRange(), enemyNo );
        return nullablePoint;
    }
    //プレイヤーコントローラーのフリー移動
    protected void DoTapEnemyCastleEventBase01(Vector3 position )
    { 
        multiBattleCharacterController.DoTapEnemyCastleEventBase01(position);
        TargetEffectCastle();
    }
    //プレイヤーコントローラーのフリー移動
    protected void DoTapEnemyCastleEventBase02(Vector3 position  )
    {
        multiBattleCharacterController.DoTapEnemyCastleEventBase02(position);
        TargetEffectCastle();
    }
    //近くにトレイス可能な敵城がないので強制トレイス可能範囲まで移動する
    protected Point? DoTapEnemyCastleEventBase03(Vector3 position , Point tapPoint , Point myGrid)
    {
        // The castle goal is searched around the character's grid within attack range; a null goal
        // makes ForceMoveToEnemyCastle return false and nothing changes.
        Point? nullablePoint = GetShortestTargetEnemyCastleGrid(position , myGrid , (int)this.GetAttackRange());
        ForceMoveToEnemyCastle(nullablePoint , position , myGrid);
        return nullablePoint;      
    }

    //プレイヤーコントローラーから命令で移動する場合、指定の敵城キャラクターを攻撃可能距離まで移動させる
    public void OrderMoveToEnemyCastle(Vector3 position, Point castle, Point currentGrid)
    {
        // effectOn is false, so an ordered move to the castle leaves the target marker untouched.
        Point? nullablePoint = GetEmptyTargetEnemyCastleGrid(position, currentGrid, castle, (int)this.GetAttackRange());
        ForceMoveToEnemyCastle(nullablePoint, position, currentGrid, false);
    }
    //プレイヤーコントローラーから命令で移動する場合、指定のターゲットグリッドへ移動を行う
    public Point OrderMoveToTargetGrid(Vector3 position, Point current, Point target , TouchType touchType)
    {
        Point? p;
        p = null;

        //指定したグリッドが鉄床だった場合は、指定のグリッドから空いているグリッドを検索し、鉄床を発端に探索を行わないようにする
        if ( !gridMap.Get(target.x, target.y).IsPlane() ) {
            p = GetEmptyGridWhenTappedNoneGrid( position , current , target );
        }

        // Only a non-plane target is replaced, by the nearest free grid; if that search returns
        // null the target itself is used. Example: tapping a blocked grid whose neighbour is free
        // moves to the neighbour and returns it.
        MoveTo(position, p == null ? target : p.Value, touchType);

        // The returned grid is always the one that MoveTo received.
        return p == null ? target : p.Value;
    }
    //タップ操作処理
    protected void TapProc()
    {
        //touchPositionは差し替わることがあるので、内部退避して
        //使う変数群を振っておく。
        Vector3 inputPosition = touchPosition;

        //タップ操作があって、探索をしていない場合に行動を行う
        if ( isTouched && isSearchingRoot == false && IsCurrentPlayer() && !BaseStatus.IsOpeningSkill(currentStatus) )
        {
            //共通のタップ処理
            BaseTapProc( touchType , inputPosition );
        }
    }
    //外部からのタップ命令処理
    public void OrderTapProc( TouchType touch , Vector3 input )
    {
        //探索をしていない場合に行動を行う
        if ( isSearchingRoot == false && !BaseStatus.IsOpeningSkill(currentStatus) )
        {
            //共通のタップ処理
            BaseTapProc( touch , input );
        }
    }
    //入力されたタップ情報から行動を開始する
    public void BaseTapProc( TouchType touch ,Vector3 input )
    {
        //入力座標をワールド座標へ変換する
        var position = ConvertInputPositionToWorldPosition( input );

        //変換した座標からグリッド座標を取得する
        var p_tapPoint = gridConverter.ConvertGridPosition( position );

        //タップしたグリッドにキャラクターがいるかを取得する
        int enemyNo = GetEnemyNumberOnGridPosition( p_tapPoint, false );

        //タップしたグリッドに施設ハートがいるかを取得する
        int heartId = enemysHeartMachineManager.GetHeartMachinesIdOnGridPosition( p_tapPoint );

        //現在地を取得して格納する
        Point p_myGrid = gridConverter.ConvertGridPosition( transform.position );  

        // シングルバトル以外であれば、ここに入ります（トレイス意外は色々あるので）
        if ( TapForMultiBattle != null )
        {
            // In multi battle every tap except Auto goes to TapForMultiBattle and Auto taps are
            // dropped; either way the method returns here, so none of the branches below run while
            // that delegate is set.
            if ( touch != TouchType.Auto ) {
                TapForMultiBattle( position , touch, baseSceneBattle.IsInSight(p_tapPoint) );
            }
            return;
        }

        //「マップをタップした。」イベント(有効グリッド以外が押された)
        if ( BaseStatus.CanAcceptMoveProc(currentStatus) && touch != TouchType.Auto )
        {
            // The bounds test runs first so later gridMap.Get calls only see grids inside the map.
            // Every branch below repeats the CanAcceptMoveProc and non-Auto gate, so when the
            // status refuses moves or the touch is Auto, nothing happens at all. Example: on a map
            // 20 wide, a tap converting to (20, 5) or (-1, 5) takes this branch.
            if ( p_tapPoint.x < 0 || p_tapPoint.y < 0 || p_tapPoint.x >= gridMap.GetWidth() || p_tapPoint.y >= gridMap.GetHeight() )
            {
                BattleConsole.Log( " [TapMapEvent01] 領域外グリッドがタップされたため最も近いグリッドに移動します。" , true );
                //近い有効グリッドを探して渡す
                TapMapEvent01( transform.position , p_tapPoint , p_myGrid , touch);
                return;
            }
        }

        //タップグリッド上に施設ハートが存在する場合
        if ( BaseStatus.CanAcceptMoveProc(currentStatus) && touch != TouchType.Auto && heartId > -1 )
        {
            //施設ハートが攻撃範囲内にあるかチェックする
            if ( IsTargetEnemyHeartMachineInAttackRange( transform.position , p_myGrid , (int)this.GetAttackRange() , GetRangeType() , heartId ) == true )
            {
                //既に攻撃中のハートであるかチェックする
                if ( BaseStatus.IsAttackingEnemyHeartMachine( currentStatus ) && heartId == myParameter.GetTargetHeartNo() )
                {
                    // heartId above -1 means an enemy heart machine stands on the tapped grid;
                    // when it is already the one under attack, only the marker is refreshed.
                    BattleConsole.Log(" [TapHeartMachineEvent00] タップした敵ハート施設がターゲットと同じためアクションは起こしません。" , true);
                    TargetEffectHeart(heartId);
                }
                else
                {
                    //攻撃状態へ移行する
                    if ( BaseStatus.IsAttackingEnemySide(currentStatus) )
                    {
                        // Event01 switches targets while already attacking something on the enemy
                        // side; Event02 starts an attack from any other status.
                        BattleConsole.Log(" [TapHeartMachineEvent01] 敵ハート施設攻撃ステートに移行します。" , true);
                        TapHeartMachineEvent01(transform.position , heartId );
                    }
                    else
                    {
                        BattleConsole.Log(" [TapHeartMachineEvent02] 敵ハート施設攻撃ステートに移行します。" , true);
                        TapHeartMachineEvent02( transform.position , p_myGrid , heartId );
                    }
                }
            }
            //タップした施設ハートが攻撃範囲外にあるので強制移動処理に移行する
            else
            {
                // Out of range, the attack range (truncated to int) and range type go to the
                // handler that moves the character toward the heart.
                BattleConsole.Log(" [TapHeartMachineEvent03] 敵のハート施設が攻撃範囲外のため強制移動ステートに移行します。" , true);
                TapHeartMachineEvent03( transform.position , p_tapPoint , p_myGrid , (int)this.GetAttackRange() , GetRangeType() );
            }

            // This branch returns whatever happened, so a heart machine on the grid hides any
            // stray heart, enemy or castle check for that tap.
            return;
        }//end 施設ハート

        //野良ハート施設の場合はタップグリッド上に野良ハートが存在する場合
        if ( BaseStatus.CanAcceptMoveProc(currentStatus) && touch != TouchType.Auto && CheckHeartGridPosition(p_tapPoint) )
        {
            //ハート施設
            if ( IsTargetHeartGridInBuildRange( p_myGrid , p_tapPoint ) == true )
            {
                // The duplicate check runs only while Building: tapping the heart being built ends
                // the tap with no action. Example: building heart 4 and tapping heart 4's grid
                // logs and returns, while tapping heart 7 falls through to Event03.
                if ( currentStatus == EnemyStatus.Building ) 
                {
                    //既に攻撃中の野良ハートであるかチェックする
                    int tapHeartMachineId = GetPlayerHeartMachineIdFromTapPoint(p_tapPoint);
                    if (tapHeartMachineId == myParameter.GetBuildingHeartNo()) {
                        BattleConsole.Log("[TapStrayHeartEvent00] タップした野良ハートは現在建設中のハート施設と同じためアクションは起こしません。", true);
                        return;
                    }
                }
                if ( currentStatus == EnemyStatus.Building ) 
                {
                    BattleConsole.Log(" [TapStrayHeartEvent03] 野良ハートへ施設への建造を開始します。" , true);
                    TapStrayHeartEvent03( transform.position , p_tapPoint , p_myGrid );
                }
                else
                {
                    BattleConsole.Log(" [TapStrayHeartEvent01] 野良ハートへ施設への建造を開始します。" , true);
                    TapStrayHeartEvent01( transform.position , p_tapPoint , p_myGrid , touch );
                }
            }
            else
            {
                // Outside build range the character is moved next to the stray heart first.
                BattleConsole.Log(" [TapStrayHeartEvent02] 建設範囲外のため野良ハートへの強制移動ステートに移行します。" , true);
                TapStrayHeartEvent02( transform.position , p_tapPoint , p_myGrid );
            }

            return;
        }//end 野良ハート施設

        //タップグリッド上に敵キャラクターが存在する場合
        if ( BaseStatus.CanAcceptMoveProc(currentStatus) && touch != TouchType.Auto && enemyNo > 0 )
        {
            // enemyNo above 0 marks a character on the grid. A hidden enemy skips this whole
            // branch without returning, so the tap falls through to the castle and plain floor
            // checks as if no enemy were there.
            var eController = this.enemyManager.GetEnemyController( enemyNo );
            //タップした敵が隠れ状態でなければ攻撃範囲内チェック
            if (!eController.isHidden) {
                if (IsTargetEnemyInAttackRange(transform.position , p_myGrid, (int)this.GetAttackRange() , GetRangeType() , enemyNo) == true) {
                    //既に攻撃中の敵であるかチェックする
                    if (BaseStatus.IsAttackingEnemy(currentStatus) && enemyNo == myParameter.GetTargetEnemyNo() )
                    {
                        // Same target while already attacking only refreshes the marker, whether
                        // or not it is still in range.
                        BattleConsole.Log( " [TapEnemyEvent00] タップした敵がターゲットと同じため、攻撃範囲内でも外でもアクションは起こしません。" , true );
                        TargetEffectCharacter(enemyNo);
                    }
                    else {
                        //攻撃中の敵とは別の敵へ攻撃する
                        if (BaseStatus.IsAttackingEnemySide(currentStatus)) {
                            BattleConsole.Log( " [TapEnemyEvent01] 攻撃中の敵とは別の敵に対象を変更します。" , true );
                            TapEnemyEvent01(transform.position , enemyNo );
                        }
                        else
                        {
                            BattleConsole.Log( " [TapEnemyEvent02] 攻撃ステートに移行します。" , true );
                            TapEnemyEvent02(transform.position, enemyNo );
                        } 
                    }    
                }
                // 敵が範囲外であれば強制移動処理
                else
                {
                    // The attack range handed to the trail handler is truncated to int.
                    BattleConsole.Log( " [TapEnemyEvent03] タップした敵が攻撃範囲外のため追跡を開始します。" , true );
                    TapEnemyEvent03( transform.position , p_myGrid , enemyNo , (int)this.GetAttackRange()); //enemy target              
                }

                return;
            }   
        }//end 敵キャラクター

        //タップグリッド上に敵の城が存在する場合
        if ( BaseStatus.CanAcceptMoveProc(currentStatus) && touch != TouchType.Auto && CheckEnemyCastleGridPosition(p_tapPoint) == true )
        {
            // Castle range is tested from the character's own grid; the tapped castle grid is used
            // only by the out-of-range handler.
            if ( IsEnemyCastleInAttackRange(transform.position , p_myGrid , (int)GetAttackRange()) == true )
            {
                //既に攻撃中の敵であるかチェックする
                if (BaseStatus.IsAttackingEnemyCastle(currentStatus))
                {
                    // Any castle attack status counts as already attacking, with no target number
                    // compared, because the castle is looked up by side alone.
                    BattleConsole.Log( " [TapEnemyCastleEvent00] #Nothing >>既にタップした敵城へ攻撃中のため何もアクションは起こしません。" , true );
                    TargetEffectCastle();
                }
                else {
                    //攻撃状態へ移行する
                    if (BaseStatus.IsAttackingEnemySide(currentStatus)) {
                        BattleConsole.Log( " [TapEnemyCastleEvent01] 敵城攻撃ステートに移行します。" , true );
                        TapEnemyCastleEvent01(transform.position );
                    }
                    else {
                        BattleConsole.Log( " [TapEnemyCastleEvent02] 敵城攻撃ステートに移行します。" , true );
                        TapEnemyCastleEvent02(transform.position );
                    }
                }               
            }
            //敵の城が範囲外なら強制移動処理
            else {
                BattleConsole.Log( " [TapEnemyCastleEvent03] 敵の城が攻撃範囲外のため強制移動ステートに移行します。" , true );
                TapEnemyCastleEvent03( transform.position , p_tapPoint , p_myGrid );
            }

            return;
        }//end 敵の城

        //タップしたグリッドが何もない有効グリッドだったので通常移動処理を行う
        if ( BaseStatus.CanAcceptMoveProc(currentStatus) && touch != TouchType.Auto )
        {
            // Reached only when no heart machine, stray heart, visible enemy or castle claimed the
            // grid; the bounds test above keeps this index inside the map.
            Grid tappedGrid = gridMap.Get( p_tapPoint.x, p_tapPoint.y );
            //タップ位置からそこが進入不可だった場合の処理
            if ( !tappedGrid.CanReach() )
            {
                BattleConsole.Log( " [TapMapEvent02] 進入不可のグリッドがタップされたため最も近いグリッドに移動します。" , true );
                //近い有効グリッドを探して渡す
                TapMapEvent02( transform.position , p_tapPoint , p_myGrid , touch);
                return;
            }
            else
            {
                //各クラスに処理を投げる　ターゲットとなった座標メッセージを出す
                TapMapEvent03( transform.position , p_tapPoint , input , touch);
                // The third argument is the raw input vector, which DoTapMapEventBase03 passes to
                // MoveTo.
                return;
            }
        }
    }//end タップ処理
    //タップした座標周辺にキャラクターがいない場合、タップされた座標におけるタップグリッドのエフェクト更新処理
    public void TapEffectEvent01( Point tapPoint )
    {
        // SE鳴らす
        this.PlaySe("Play_se_0804");

        // エフェクトのみ更新
        StartEffectTap(false, gridConverter.ConvertPosition(tapPoint));

        // Plays the tap sound, shows the unreachable pointer at the grid's world position and
        // drops the marker; TargetEffectBuildingHeart(Point) ends here for a stray heart that is
        // not yet a facility.
        ClearTargetEffect();
    }
    //タップした座標のグリッド上に何もいないが、タップした座標の周辺のマスにキャラクターがいない場合、エフェクトの更新処理
    public void TapEffectEvent02( Vector3 position , Point tapPoint , Point myGrid )
    {
        // エフェクトのみ更新
        StartEffectTap(false, gridConverter.ConvertPosition(tapPoint));

        // The marker is cleared only when a free grid near the tapped one exists, the same test
        // DoTapMapEventBase02 makes before moving, so the marker stays when no move would follow.
        if (GetEmptyGridWhenTappedNoneGrid(position, myGrid, tapPoint) != null) {
            ClearTargetEffect();
        }
    }
    //タップしたグリッドが進入可能だった場合のエフェクト更新
    public void TapEffectEvent03( Point tapPoint )
    {
        // エフェクトのみ更新
        StartEffectTap(true, gridConverter.ConvertPosition(tapPoint));

        // Reachable grid, so the possible pointer is shown and the target marker dropped.
        ClearTargetEffect();
    }
    //敵の施設ハートの攻撃エフェクトのみ出す
    public void TapEnemyHeartEffectEvent( int heartNo )
    {
        TargetEffectHeart(heartNo);
    }
    //敵施設エフェクトのみ
    public void TapEnemyHeartEffectEvent(Point a_grid)
    {
        // Resolves the grid to an enemy heart id and reuses the id overload.
        int a_heartId = this.enemysHeartMachineManager.GetHeartMachinesIdOnGridPosition(a_grid);
        this.TapEnemyHeartEffectEvent(a_heartId);
    }
    //野良ハートの攻撃エフェクトのみ出す
    public void TapStrayHeartEffectEvent( Point tapPoint    )
    {
        TargetEffectBuildingHeart(tapPoint);
    }
    //敵のキャラクターの攻撃エフェクトのみ出す
    public void TapEnemyEffectEvent( int enemyNo )
    {
        TargetEffectCharacter(enemyNo);
    }
    //敵城の攻撃エフェクトのみ出す
    public void TapEnemyCastleEffectEvent(  )
    {
        TargetEffectCastle();
    }
    //ポインタエフェクト表示
    public void TapEffect( Point tapPoint , bool isPossible )
    {
        // isPossible picks between the reachable and unreachable pointer effects in
        // StartEffectTap.
        StartEffectTap(isPossible , gridConverter.ConvertPosition(tapPoint));
    }
    //デバッグ　状態が変わった時にコンソールに出力する
    protected void DebugShowChangedStatus()
    {
        // tempCurrentStatus is only read here, so the log repeats on each call while the two
        // statuses differ.
        if ( tempCurrentStatus != currentStatus )
        {
            Console.Log( "Player:"+myNo+" SwitchStatus from:"+EnemyStatus.GetStatusName(tempCurrentStatus)+" to:"+EnemyStatus.GetStatusName(currentStatus), true );
        }
    }
    //引数の座標と距離を考慮して一番近い空いているグリッドを返す
    protected Point? GetEmptyTargetGridFromTapGrid( Vector3 position, Point current, Point tapPoint , int range )
    {
        return multiBattleCharacterController.GetEmptyTargetGridFromTapGrid( position, current, tapPoint , range );
    }
    //ターゲットとなる施設ハートに最も近いグリッドを返します
    protected Point? GetShortestTargetHeartMachineGrid(Vector3 position, Point current, Point target, int range, WeaponParameter.RangeType rangeType)
    {
        // These wrappers forward to the controller unchanged; this one calls the controller's
        // GetEmptyTargetHeartMachineGrid, and the castle variant below fixes the side to
        // BattleSide.Enemys.
        return multiBattleCharacterController.GetEmptyTargetHeartMachineGrid(position, current, target, range, rangeType);
    }
    //引数の座標と距離を考慮して、一番最短なターゲットエネミーの空きグリッドを返す
    protected Point? GetEmptyTargetEnemyCastleGrid( Vector3 position, Point current, Point tapPoint , int range )
    {
        return multiBattleCharacterController.GetEmptyTargetEnemyCastleGrid( position, current, tapPoint , range );
    }
    //ターゲットとなる敵城のグリッドを返します
    public Point? GetShortestTargetEnemyCastleGrid(Vector3 position, Point current, int range)
    {
        return multiBattleCharacterController.GetShortestTargetCastleGrid(position, current, range, BattleSide.Enemys);
    }
    //敵の城にトレイスする
    protected bool ForceMoveToEnemyCastle( Point? goal , Vector3 position , Point current, bool effectOn = true )
    {
        // A null goal returns false before any state change, so a caller that received null knows
        // nothing happened.
        if ( goal == null ) {
            return false;
        }

        // ゴールがプレイヤーの位置であれば、そのままターゲットだけ更新する
        if ( current == goal.GetValueOrDefault() && goal != null)
        {
            // Already on the goal grid, no route is searched; the status makes the character move
            // to the centre of its own grid, stored in centerGridPosition with y set to 0.
            ChangeStatus(EnemyStatus.MoveToCenterForAttackCastle);
            centerGridPosition = new Vector3(gridMap.GetGridCenterPositionX(current.x), 0f, gridMap.GetGridCenterPositionY(current.y));
        }
        else
        {
            // Otherwise the character waits for a forced move and the NsRoute async search starts
            // directly with TouchType.Double, bypassing SearchPlayerRoute's goal checks and its
            // choice between sync and Root searches.
            ChangeStatus(EnemyStatus.WaitForceMove);
            UpdateStartAndGoalPosition(position , goal.Value);
            StartSearchPlayerNsRouteAsync(pStart , pGoal , TouchType.Double);
        }

        if ( effectOn ) {
            TargetEffectCastle();
        }

        // AttackCastle becomes the top priority action on both paths, with or without the marker.
        myParameter.SetTopPriorityActionType(MultiBattleCharacterController.ActionType.AttackCastle);
        return true;
    }
    //敵施設ハートにトレイスする
    protected bool ForceMoveToEnemyHeartMachine( Point? goal , Vector3 position , Point current, Point tapPoint )
    {
        if ( goal == null ) {
            return false;
        }

        //ゴールがプレイヤーの位置であれば、そのままターゲットだけ更新する
        if ( current == goal.Value )
        {
            ChangeStatus(EnemyStatus.MoveToCenterForAttackEnemyHeartMachine);
            centerGridPosition = new Vector3(gridMap.GetGridCenterPositionX(current.x), 0f, gridMap.GetGridCenterPositionY(current.y));
        }
        else
        {
            ChangeStatus(EnemyStatus.WaitForceMove);
            UpdateStartAndGoalPosition(position , goal.Value);
            StartSearchPlayerNsRouteAsync(pStart , pGoal , TouchType.Double);
        }

        // ハートIDを特定
        int heartId = 0;
        // Scans the heart grid positions for the tapped grid; if none matches, heartId stays 0 and
        // 0 is stored and targeted.
        var grids = enemysHeartMachineManager.GetHeartMachinesGridPositions();
        foreach (var pair in grids)
        {
            if ( pair.Value == tapPoint ) {
                heartId = pair.Key;
                break;
            }
        }

        myParameter.SetTopPriorityActionType(MultiBattleCharacterController.ActionType.AttackHeartMachine);
        myParameter.SetForceMoveToEnemyHeartNo( heartId );

        // エフェクトを敵施設へ
        TargetEffectHeart(heartId);
        return true;
    }
    //野良ハート施設グリッドにトレイスする
    protected bool ForceMoveToStrayHeart( Point? goal , Vector3 position , Point current, Point tapPoint )
    {
        // A null goal returns false before any state or marker change.
        if ( goal == null ) {
            return false;
        }

        //ゴールがプレイヤーの位置であれば、そのまま建造を開始させる
        if ( current == goal.Value )
        {
            // Standing on the goal, the character moves to its grid centre and the build status
            // follows; otherwise a forced NsRoute search starts.
            ChangeStatus(EnemyStatus.MoveToCenterForBuildHeartMachine);
            centerGridPosition = new Vector3(gridMap.GetGridCenterPositionX(current.x), 0f, gridMap.GetGridCenterPositionY(current.y));
        }
        else
        {
            ChangeStatus(EnemyStatus.WaitForceMove);
            UpdateStartAndGoalPosition(position,goal.Value);
            StartSearchPlayerNsRouteAsync(pStart , pGoal , TouchType.Double);
        }
        // Both the stray heart's own grid and the goal next to it are stored in myParameter.
        myParameter.SetForceMoveToStrayHeartGird(tapPoint);
        myParameter.SetForceMoveToStrayHeartGoal(goal);

        //ハート施設建造エフェクトの起動
        TargetEffectBuildingHeart(tapPoint);
        return true;
    }
    //野良ハートや敵施設ハートグリッドにオーダーされた場合の移動処理
    public void MoveToOrderGridBase( Vector3 position , Point current , Point? goal )
    {
        // goal.Value is read first, so callers must pass a non-null goal.
        if ( current == goal.Value )
        {
            ChangeStatus(EnemyStatus.MoveToCenterForStay);
            centerGridPosition = new Vector3(gridMap.GetGridCenterPositionX(current.x), 0f, gridMap.GetGridCenterPositionY(current.y));
        }
        else
        {
            ChangeStatus(EnemyStatus.WaitForceMove);
            UpdateStartAndGoalPosition(position,goal.Value);
            StartSearchPlayerNsRouteAsync(pStart , pGoal , TouchType.Double); 
        }
    }
    //移動処理(対象が施設グリッドキャラクターグリッド)
    public void MoveToOrderGrid( Vector3 position , Point current , Point heart )
    {
        // Range 1 asks for a free grid next to the target grid.
        Point? nullablePoint = GetEmptyTargetGridFromTapGrid(position , current , heart , 1);
        MoveToOrderGridBase(position , current , nullablePoint);
    }
    //ターゲットとなる敵キャラクターに最も近い空いているグリッドにトレイスする
    protected void ForceTrailEnemy( Point? goal , Vector3 position , Point current , int range , int eneNo )
    {
        // The damaged and target enemy numbers, top priority, force-move enemy number and marker
        // are set even when goal is null; only the movement depends on having a goal.
        myParameter.SetDamagedEnemyNo(eneNo);
        myParameter.SetTargetEnemyNo(eneNo);
        // ゴールがあればそこにトレイス
        if ( goal != null )
        {
            myParameter.SetTrailTargetPoint(goal.Value);
            //ゴールがプレイヤーの位置であれば、そのままターゲットだけ更新する
            if ( current == goal.Value )
            {
                ChangeStatus(EnemyStatus.MoveToCenterForAttackEnemy);
                centerGridPosition = new Vector3(gridMap.GetGridCenterPositionX(current.x), 0f, gridMap.GetGridCenterPositionY(current.y));
            }
            else
            {
                // Trailing goes through SearchPlayerRoute with Single, unlike the castle and heart
                // force moves, which call StartSearchPlayerNsRouteAsync with Double;
                // UpdateStartAndGoalPosition receives the current grid here, not a world position.
                ChangeStatus(EnemyStatus.WaitStartTrail);
                UpdateStartAndGoalPosition(current,goal.Value);
                SearchPlayerRoute(pStart , pGoal , TouchType.Single);
            }
        }

        myParameter.SetTopPriorityActionType(MultiBattleCharacterController.ActionType.AttackEnemy);
        myParameter.SetForceMoveToEnemyNo( eneNo ); // 追跡時に相手の現在地を調べておき停止時にそこに移動する

        //ターゲットとなったキャラクターのエフェクトの起動
        TargetEffectCharacter(eneNo);
    }
    //ターゲットを判定して、ターゲットが攻撃範囲内だった場合は攻撃状態に移行します。
    //範囲外だった場合はtrueを返します。(強制移動が必要であれば呼び出し元でコールしてください)
    protected bool SetAttackTarget(Vector3 currentPosition, Point currentGrid)
    {
        return multiBattleCharacterController.SetAttackTarget(currentPosition, currentGrid);
    }
    //目標になっている敵の情報を削除する
    protected void ClearTargetEnemyInfo()
    {
        multiBattleCharacterController.ClearTargetEnemyInfo();
    }
    protected int GetPlayerHeartMachineIdFromTapPoint( Point tapPoint )
    {
        // 野良ハートの場合は施設IDから取得
        int tapHeartMachineId = playerHeartMachineManager.GetHeartMachinesIdOnGridPosition(tapPoint);
        // Reads the player-side heart manager, so it gives the id of a stray heart already turned
        // into the player's facility; the enemy-side lookup follows below.
        return tapHeartMachineId;
    }
    protected int GetEnemyHeartMachineIdFromTapPoint(Point tapPoint)
    {
        int tapHeartMachineId = enemysHeartMachineManager.GetHeartMachinesIdOnGridPosition(tapPoint);
        return tapHeartMachineId;
    }
    //ハンドラーをプレイヤーから敵の対象を攻撃するように関数ポインタを差し替える
    protected void SwapUnitStatusToAttackEnemy(int eNo)
    {
        multiBattleCharacterController.SwapUnitStatusToAttackEnemy(eNo);
    }

    //ハンドラーをプレイヤーから敵の城の対象を攻撃するように関数ポインタを差し替える
    protected void SwapUnitStatusToAttackEnemyCastle()
    {
        multiBattleCharacterController.SwapUnitStatusToAttackEnemyCastle();
    }

    //ハンドラーをプレイヤーから敵の施設を攻撃するように関数ポインタを差し替える
    protected void SwapUnitStatusToAttackEnemyHeartMachine(int heartNo)
    {
        multiBattleCharacterController.SwapUnitStatusToAttackEnemyHeartMachine(heartNo);
    }
    /// <summary>
    /// カーソル位置まで移動する処理
    /// </summary>
    protected void MoveTo(Vector3 input,TouchType touchType)
    {
        // With only an input vector, UpdateStartAndGoalPosition derives the goal; both overloads
        // then search from pStart to pGoal as that call set them.
        BattleConsole.LogWarning("## input:" + input , true);
        
        //永続用の始点を更新
        UpdateStartAndGoalPosition( input );
        BattleConsole.LogWarning("## UpdateStartAndGoalPosition() Finsh." , true);  

        //探索
        SearchPlayerRoute( pStart , pGoal , touchType );
    }
    /// <summary>
    /// ゴールを指定して移動する処理
    /// </summary>
    public void MoveTo(Vector3 position,Point goal,TouchType touchType)
    {
        //永続用の始点を更新
        UpdateStartAndGoalPosition( position , goal );

        //探索
        SearchPlayerRoute(pStart , pGoal , touchType);
    }
    /* プレイヤーの経路探索　※処理が見にくくなるので、敵の追跡や、トレイスはこちらを使わないでください */
    protected void SearchPlayerRoute( Point start , Point goal , TouchType touchType )
    {
        // Three search paths: NsRoute async, NsRoute sync or Root async. The two async paths check
        // the goal first and can return without searching.
        if ( this.isEnableNsRoute )
        {
            if ( this.isEnableAsyncSearch )     SearchPlayerNsRouteAsync(start , goal , touchType );//非同期探索
            else                      SearchPlayerNsRouteSync(start , goal , touchType );//同期探索
        }
        else
        {
            SearchPlayerRootAsync( start , goal , touchType );
        }
    }
    protected void StartSearchPlayerRoute(Point currentGrid , Point goal , TouchType touchType)
    {
        // Unlike SearchPlayerRoute, this skips the goal checks, and each search receives
        // TouchType.Single whatever touchType holds.
        if ( this.isEnableNsRoute )
        {
            if ( this.isEnableAsyncSearch ) StartSearchPlayerNsRouteAsync( currentGrid , goal , TouchType.Single);//非同期探索
            else                            StartSearchPlayerNsRouteSync( currentGrid, goal , TouchType.Single);//同期探索
        }
        else
        {
            StartSearchPlayerRootAsync( currentGrid , goal , TouchType.Single); 
        }
    }
    /*NsRouteによる非同期経路探索　※処理が見にくくなるので、敵の追跡や、トレイスはこちらを使わないでください*/
    protected void SearchPlayerNsRouteAsync(Point start, Point goal, TouchType type)
    {
        // The simple map's stored direction for the goal index serves as a validity test:
        // Direction.None means no search starts. A pGoal equal to the character's own grid also
        // skips the search, so tapping one's own grid does nothing.
        nsRouteSearch.Direction dir = gridMap.GetSimpleMap().GetDirection(gridMap.GetSimpleMap().GetIndex(goal.x,goal.y)) ;         

        BattleConsole.LogWarning("## SearchPlayerNsRouteAsync() start:("+start.x+","+start.y+") goal:("+goal.x+","+goal.y+") type:"+type + " dir:"+dir.ToString() , true);

        //有効グリッドかどうか、ゴールの進入方向を判定する
        if (dir != nsRouteSearch.Direction.None && pGoal != myParameter.GetGridPosition())
        {
            StartSearchPlayerNsRouteAsync(start, goal , type);
        }
    }
    /*NsRouteによる同期経路探索*/
    protected void SearchPlayerNsRouteSync( Point start , Point goal , TouchType type )
    {
        multiBattleCharacterController.SearchPlayerNsRouteSync(start, goal, type);
    }
    /*Rootによる非同期経路探索　※処理が見にくくなるので、敵の追跡や、トレイスはこちらを使わないでください*/
    protected void SearchPlayerRootAsync(Point start, Point goal, TouchType type)
    {
        // The goal must exist, be reachable and differ from the character's grid; when reached
        // through MoveTo, pGoal and goal are the same grid.
        if ( gridMap.Get(goal.x, goal.y) != null &&
             gridMap.Get(goal.x, goal.y).CanReach() &&
             pGoal != myParameter.GetGridPosition() )
        {
            StartSearchPlayerRootAsync(start, goal, type);
        }
    }
    /*NsRouteによる非同期経路探索のコルーチンまで含めた見通しの良い実装*/
    protected void StartSearchPlayerNsRouteAsync(Point start, Point goal, TouchType type , bool ignoreEnemy = false)
    {
        BattleConsole.LogWarning("## StartSearchPlayerNsRouteAsync() Start ignore:"+ignoreEnemy,true);

        //プレイヤーのゴールが敵グリッドの場合はそのグリッドから近い空きグリッドをゴールにする
        if (!ignoreEnemy) {
            // Unless ignoreEnemy is set, pGoal is replaced by the free grid that
            // GetNearestEnemyGrid returns; a null result leaves pGoal as it was.
            var nearestEnemyGridPos = GetNearestEnemyGrid(start.x, start.y, goal.x, goal.y);
            if (nearestEnemyGridPos != null) {
                this.pGoal = nearestEnemyGridPos.Value;
            }
        }

        // The touch type is queued before the coroutine starts and isSearchingRoot is set after
        // it; while that flag is true, TapProc and OrderTapProc ignore taps.
        touchQueue.Enqueue(type);
        // The character grids collected from the player side are passed to the search as its block
        // list.
        var blockList = GetCharacterPointListFromPlayerSide(true);
        BattleConsole.LogWarning("## blockList.Count:"+blockList.Count,true);
        this.StartCoroutineAsync(SearchNsRouteAsync(start , goal , blockList)); // セマフォを通らずに他スレッドからコルーチンを開始
        BattleConsole.LogWarning("## SearchNsRouteAsync() Finish." , true);
        this.isSearchingRoot = true;
    }
    /*NsRouteによる同期経路探索のコルーチンまで含めた見通しの良い実装*/
    protected void StartSearchPlayerNsRouteSync( Point start , Point goal , TouchType type, bool ignoreEnemy = false )
    {
        multiBattleCharacterController.StartSearchPlayerNsRouteSync(start, goal, type, ignoreEnemy);
    }
    /*Rootによる非同期経路探索のコルーチンまで含めた見通しの良い実装*/
    protected void StartSearchPlayerRootAsync(Point start, Point goal, TouchType type , bool ignoreEnemy = false)
    {
        //プレイヤーのゴールが敵グリッドの場合はそのグリッドから近い空きグリッドをゴールにする
        if (!ignoreEnemy) {
            // Same goal adjustment, queueing and flag order as the NsRoute version, but the
            // coroutine is SearchRoot.
            var nearestEnemyGridPos = GetNearestEnemyGrid(start.x, start.y, goal.x, goal.y);
            if (nearestEnemyGridPos != null) {
                this.pGoal = nearestEnemyGridPos.Value;
            }
        }

        touchQueue.Enqueue(type);
        var blockList = GetCharacterPointListFromPlayerSide(true);        
        this.StartCoroutineAsync(SearchRoot(start, goal, blockList)); // セマフォを通らずに他スレッドからコルーチンを開始
        this.isSearchingRoot = true;
    }
    //キャラクターパラメーターをセットする
    public void SetCharacterParameter( CharacterParameter param )
    {
        multiBattleCharacterController.SetCharacterParameter(param);
    }

    //外部から参照する用のメソッド
    //ボタンを押してキャラを切り替える
    public void ChangeCurrentPlayer( InputPartsUI btn )
    {
        // The button argument is not read; the switch runs with the current position and sound on.
        ChangeCurrentPlayerProc(this.transform.position, true);
    }
    public void ChangeCurrentPlayer(Int32 charaNo , bool enableCameraFocus )
    {
        ProcChangeCurrentPlayer(charaNo , enableCameraFocus);
    }
    public void ChangeCurrentPlayer( Vector3 position , bool playSe )
    {
        //カレントプレイヤーIDを切り替える。
        playerManager.SetCurrentPlayerNo(myNo);

        //切り替えるプレイヤーコントローラー以外の非アクティブ処理
        var playerCons = playerManager.GetPlayerControllerDictionary();
        // UI slots are zero-based while player numbers start at 1, e.g. player 3 uses slot 2.
        // Every live and dead controller loses its selection UI and effect first, then only this
        // one gets them back.
        foreach( var pc in playerCons )
        {
            screenBattle.SetSelectUiActive(pc.Key - 1,false);
            pc.Value.StopEffectSelection();
        }
        var playerConsDead = playerManager.GetDeadPlayerControllerDictionary();
        foreach( var pc in playerConsDead )
        {
            screenBattle.SetSelectUiActive(pc.Key - 1, false);
            pc.Value.StopEffectSelection();
        }

        screenBattle.SetSelectUiActive(myNo - 1,true);
        screenBattle.ChangeCurrentPlayerGage(myNo - 1);
        StartEffectSelection();
        if ( playSe ) {
            // Sound and voice play only when playSe is set; the voice event comes from the model
            // id with the Select type and indices 1 and 1.
            PlaySe("Play_se_0801");

            //切り替えに成功した場合はSEを鳴らす
            string evtName = SoundNames.Instance.GetPlayerBattleVoiceEventName( this.myParameter.GetModelId() , SoundNames.BattleVoiceType.Select , 1 , 1 );
            PlayCrispVoice(evtName);
        }
    }
    //リスポーンするグリッドを取得する
    protected Point GetRespawnGrid()
    {
        // The stage start grid for myNo is used when it is empty and plane; otherwise the ring of
        // radius 1 around it is tried, then radius 2.
        Point pRespawn = stageManager.GetGridMap().GetStageInfo().GetPlayerStartGridDictionary()[myNo];
        if ( IsEmptyAndPlaneGrid(pRespawn) )
        {
            return pRespawn;
        }
        //もしスポーン位置がデフォルトで空いていなかったらその周辺のグリッドで発見する
        gridMap.GetAroundGridPosition( aroundGridList , pRespawn.x , pRespawn.y , 1 , true);
        foreach( Point p in aroundGridList )
        {
            if ( IsEmptyAndPlaneGrid(p) )
            {
                return p;
            }
        }
        //まだ空いてない場合はもう一回り拡張する
        gridMap.GetAroundGridPosition( aroundGridList , pRespawn.x , pRespawn.y , 2 , true);
        foreach( Point p in aroundGridList )
        {
            if ( IsEmptyAndPlaneGrid(p) )
            {
                return p;
            }
        }
        // When both rings are full, (0, 0) is returned without checking whether it is empty or
        // plane.
        return new Point(0,0);
    }
    //リスポーンするボタンを押した場合
    public void RecoveryPlayer( InputPartsUI btn )
    {
        ReviveProc();
    }
    //外部から召喚する場合はコントローラーからコールする
    public void Revive( )
    {
        ReviveProc();
    }
    //ボタンを押して召喚する
    public void SummonUnit( InputPartsUI btn )
    {
        if ( playerManager.IsDeadPlayer(myNo) == false )
        {
            // Summoning is allowed only while playerManager does not list this player as dead.
            SummonUnit();
        }
    }
    //相手のカメラに引っ張られるようにさせる
    protected void SendPositionToChaser(Vector3 position)
    {
        // Only the current player moves the camera, and not while the map view is shown;
        // prevPlayerPosition is updated in both cases.
        if (IsCurrentPlayer())
        {
            Vector3 p = position;
            
            if (!cameraManager.MapViewFlag)
            {
                cameraManager.ChasePlayer(p, 3f);
            }
            
            prevPlayerPosition = position;
        }
    }
    //建造中の施設ハートを一時停止する処理
    protected void PauseBuildHeartMachine()
    {
        // The heart paused is the one myParameter reports as the build to cancel; its build effect
        // is then stopped and the stored effect index reset to -1.
        var heartInfo = playerHeartMachineManager.GetHeartMachineController(myParameter.GetCancelBuildingHeartNo());
        heartInfo.BuildPause();
        effectManager.StopEffect( BuildEffect, myParameter.GetBuildingEffectIndex(), false );
        myParameter.SetBuildingEffectIndex(-1);
    }
    //死んだ時の見た目処理
    protected void ProcDeadUI(bool isDead)
    {
        // UI slot is myNo - 1. A living character gets the skill arrow back only if usedSkill is
        // false, a dead one loses it, and the selection UI is hidden only when the dead character
        // is the current player.
        int no = myNo - 1;
        screenBattle.SetPlayerFieldHpBerActive(no,!isDead);
        screenBattle.SetPlayerHpAllActive(no,!isDead);
        screenBattle.SetDedActive(no,isDead);
        if(isDead == false)
        {
            if ( usedSkill == false )
            {
                screenBattle.SetPlayerSkillArrowActive(no,true);
            }
        }
        else{
            screenBattle.SetPlayerSkillArrowActive(no,false);
        }
        if ( isDead && IsCurrentPlayer() ) {
            screenBattle.SetSelectUiActive(no,false);
        }
    }
    //敵からx1のささって減ったり回復したりしたときのHP正常化処理
    public void ProcDamageUI(Boolean healFlag = false)
    {
        int no = myNo - 1;
        // The ratio feeds both HP bars, e.g. 250 of 1000 HP gives 0.25; the damage icon is skipped
        // when healFlag is true.
        float per = (float)myParameter.GetCurrentHp() / (float)myParameter.GetMaxHp();
        screenBattle.SetPlayerHpNum( no , myParameter.GetCurrentHp() );
        screenBattle.SetPlayerFieldHpBerFillAmount(no , per );
        screenBattle.SetPlayerFillAmount(no , per );

        //バトル時の攻撃を受けたときのダメージを出す
        if ( healFlag == false ) {
            sceneBattle.Get<BattleDamageIconManager>().ShowIconWithDamage( myNo );
        }
    }
    //ダメージ x0.1の　ささって減ったり回復したりしたときのHP正常化処理
    public void ProcDamageUI( Int32 hp , float per )
    {
        // The caller supplies HP and ratio directly; Die passes (0, 0f) to empty both bars without
        // a damage icon.
        int no = myNo - 1;
        screenBattle.SetPlayerHpNum( no , hp );
        screenBattle.SetPlayerFieldHpBerFillAmount(no , per );
        screenBattle.SetPlayerFillAmount(no , per);
    }
    //分散移動
    protected IEnumerator TrailOrder( TouchType touchType )
    {
        // Each active unit gets its own goal from its group's current grid, converted from a
        // simple-map index to x and y. The coroutine yields after every tenth unit: with 25 units
        // it pauses after the 10th and 20th and orders the last 5 without a pause.
        int cnt = 0;
        List<int> activeList = indivUnitManager.GetActiveIndexList();
        foreach( int index in activeList )
        {
            // ユニットのゴール（プレイヤーの位置にいるユニットグループの指定項目(今は近い順)に入っている座標）かを取得
            int idx = indivUnitManager.GetNowGrid(indivUnitManager.GetUnitGroupIndex(index));
            Point goal = new Point(gridMap.GetSimpleMap().GetX(idx) , gridMap.GetSimpleMap().GetY(idx));

            // 指定したユニットを探索させる
            GameObject unit = indivUnitManager.GetUnitObject(index);
            UnitController uc = indivUnitManager.GetUnitController(index);
            uc.MoveTo(unit.transform.position , uc.GetUnitParameter().GetGridPosition() , goal , touchType );

            ++cnt;
            if ( cnt % 10 == 0 )
                yield return 0;

        }
    }
    //エフェクト　選択エフェクトストップ
    public void StopEffectSelection()
    {
        // The -1 check makes a second call return at once.
        if ( effectSelectionIndex == -1 )
        {
            return;
        }
        effectManager.StopEffect("eff_0101_0_l",effectSelectionIndex, true);
        effectSelectionIndex = -1;
    }
    //エフェクト　選択エフェクトスタート
    public void StartEffectSelection()
    {
        // Any running selection effect is stopped first, so at most one index is held; the new one
        // is started on this transform with offset Vector3.down * 0.15f.
        if ( effectSelectionIndex != -1 )
        {
            StopEffectSelection();
        }
        effectSelectionIndex = effectManager.StartEffect( "eff_0101_0_l" , Vector3.down * 0.15f, transform);
    }
    //エフェクト　タップエフェクトスタート　移動可能かどうかエフェクトを変える
    public void StartEffectTap( bool a_possible , Vector3 a_position )
    {
        // eff_0103_0 marks a reachable grid and eff_0104_0 one that is not; both positions go
        // through GetAdjustDepthPosition.
        if ( a_possible )
        {
            effectManager.StartEffect("eff_0103_0" , GetAdjustDepthPosition(a_position) , true );
        }
        else
        {
            effectManager.StartEffect("eff_0104_0" , GetAdjustDepthPosition(a_position) , true );
        }
    }
    protected override void StartAttackProc()
    {
        StartTrail();       // ここで切りたかったのに、攻撃軌跡の関数には、開始位置が入って来ない･･･
        // This flag gates ShowAttackEffect: the self effect appears only after an attack has
        // started here.
        commonFlagStartPlaySwingSe = true;
        // ボイス
        string evtName = SoundNames.Instance.GetPlayerBattleVoiceEventName( this.myParameter.GetModelId() , SoundNames.BattleVoiceType.Attack , animationPlayer.GetCurrentAttackAnimNo() , 1 );
        // The attack voice uses the current attack animation number as its index.
        PlayVoice(evtName);

        // 攻撃SE（命中時による再生かもしれないので、命中時SEは試遊会後になった）
        PlaySe( GetSwingSEEventName() );
    }

    protected override void ShowDamageEffect( int current, int total )
    {
        // Hit effects follow currentStatus, covering each attack state and its Wait twin; any
        // other status shows no target effect, but the hit sound below still plays.
        switch ( currentStatus )    {
        case EnemyStatus.AttackEnemy:
        case EnemyStatus.WaitAttackEnemy:
            // A missing or dead target enemy gets no effect.
            var eController = enemyManager.GetEnemyController(myParameter.GetTargetEnemyNo());
            if ( eController != null && eController.isDead() == false)
                eController.DamageEffectRandom(GetDamageEffect(current , total) );
            break;
        case EnemyStatus.AttackEnemyCastle:
        case EnemyStatus.WaitAttackEnemyCastle:
            var castle = castleManager.GetCastleController(BattleSide.Enemys);
            // Castle hits play the weapon's damage effect through AttackCastleEffect on the enemy
            // side, then the castle's hit sound.
            AttackCastleEffect( BattleSide.Enemys, GetDamageEffect(current , total) );
            castle.PlaySe( "Play_se_0717" );
            break;
        case EnemyStatus.AttackEnemyHeartMachine:
        case EnemyStatus.WaitAttackEnemyHeartMachine:
            var heart = enemysHeartMachineManager.GetHeartMachineController(myParameter.GetTargetHeartNo());
            // A heart not found for the target number gets neither effect nor sound.
            if ( heart != null )
            {
                // 命中エフェクト
                effectManager.StartEffect( "eff_1101_0", heart.transform.position, true );
                // 属性エフェクト
                effectManager.StartEffect( GetDamageEffect(current , total), heart.transform.position, true );
                heart.PlaySe( "Play_se_0720" );
            }
            break;
        }

        // ヒットSE
        string evtName = SoundNames.Instance.GetHitSEEventName( this.myParameter.GetModelId() , animationPlayer.GetCurrentAttackAnimNo() , this.ForceGetMyWeapon().GetWeaponType() );
        // The hit sound depends on model, attack animation number and weapon type; this lookup
        // uses ForceGetMyWeapon while the effect lookups use GetMyWeapon.
        PlaySe( evtName );
    }


    protected override void ShowAttackEffect(string e)
    {
        if (commonFlagStartPlaySwingSe) { 
            this.AttackEffectSelf();
        }
    }

    // 攻撃エフェクト：我が身
    protected string GetDamageEffect( int current , int total )
    {
        // current is one-based on entry and clamped to the last effect. Example: hit 3 with two
        // effects gives index 2, clamped to 1, so AtkEffects[1]. Hit 0 gives -1 and an empty
        // string, as does an empty effect array.
        current--;

        // 自分の武器の情報
        var p = GetMyWeapon();
        if ( p == null )
            return string.Empty;
        var data = p.GetData();
        if ( data == null )
            return string.Empty;

        // エフェクト数より大きいなら丸める
        if ( data.AtkEffects != null && data.AtkEffects.Length <= current )
            current = data.AtkEffects.Length - 1;

        if ( data.AtkEffects != null && current >= 0 && data.AtkEffects.Length > current )
        {
            return data.AtkEffects[current];
        }

        return string.Empty;
    }

    /// <summary>
    /// Shows the weapon's self effect only when Init found a locator and SelfEffectId is not empty;
    /// a null weapon or data returns with nothing shown.
    /// </summary>
    protected void AttackEffectSelf()
    {
        // 自分の武器の情報
        var p = GetMyWeapon();
        if (p == null)
            return;
        var data = p.GetData();
        if (data == null)
            return;

        // 我が身エフェクトを出す
        if (this.m_attackEffectLocator != null && data.SelfEffectId != string.Empty )
        {
            switch ( data.WeaponType )
            {
            case WeaponType.Wand:   // 杖は特別 : 敵の居る方向にvector3.forwardを寄せたかった。
                {
                    // y is zeroed so the effect points along the ground; the offset is
                    // charaWandEffectPositionOffset plus that flat forward times
                    // charaWandEffectForwardRatio. Example: forward (0.6, 0.2, 0.8) and ratio 0.5
                    // give a delta of (0.3, 0, 0.4).
                    var vfwd = new Vector3(base.transform.forward.x, 0, base.transform.forward.z);

                    // 位置
                    var fdelta = vfwd * charaWandEffectForwardRatio;
                    var vpos = charaWandEffectPositionOffset + fdelta;
                    effectManager.StartEffectToForward( data.SelfEffectId , base.transform.position, vfwd , vpos, Vector3.zero, false );
                    break;
                }
            case WeaponType.Bow:
            case WeaponType.Gun:    // 銃・弓もあわせてさせる
                // Bow and gun effects take the locator's world position and rotation at that
                // moment and are not parented, so they stay where they started.
                effectManager.SimpleStartEffect( data.SelfEffectId, m_attackEffectLocator.position, m_attackEffectLocator.rotation );
                break;
            default: 
                // Other weapons parent the effect to the locator with zero offset and no rotation,
                // so it follows the bone.
                effectManager.StartEffectChild( data.SelfEffectId, Vector3.zero, Quaternion.Euler(new Vector3(0, 0, 0)), m_attackEffectLocator);
                break;
            }
        }
    }
    // 我が身エフェクト・終了
    protected void HideAttackEffectSelf()
    {
        // 自分の武器の情報
        var p = GetMyWeapon();
        // Uses the same guards as AttackEffectSelf and stops the effect by its id alone.
        if (p == null)
            return;
        var data = p.GetData();
        if (data == null)
            return;

        // 我が身エフェクトを終わらせる
        if (this.m_attackEffectLocator != null && data.SelfEffectId != string.Empty)
            effectManager.StopEffect( data.SelfEffectId );
    }

    //攻撃射程円の初期化
    protected void InitAttackRangeCircle()
    {
        // A separate GameObject at the character's position holds the LineRenderer.
        rangeCircle = new GameObject("RangeCircle");
        rangeCircle.transform.position = transform.position;

        circleRenderer = rangeCircle.AddComponent<LineRenderer>();
        // 2π / 0.1 is about 62.83 steps of 0.1 radians, so 63 vertices, matching the 63 angles 0,
        // 0.1, up to 6.2 that DrawAttackRangeCircle writes.
        float deltaTheta = (2f * Mathf.PI) / 0.1f;

        circleRenderer.enabled = true;
        circleRenderer.SetColors(Color.red, Color.blue);
        circleRenderer.SetWidth(0.05f, 0.05f);
        circleRenderer.SetVertexCount((int)Mathf.Ceil(deltaTheta));

    }
    //攻撃射程円の更新
    protected void DrawAttackRangeCircle()
    {
        // radius = circleRangeComp × attack range, e.g. 0.5 and 4 give 2; points lie on the y = 0
        // plane around the character's current x and z.
        float radius = (1f * circleRangeComp) * GetAttackRange();
        int i = 0;
        for (float theta = 0; theta < (2 * Mathf.PI); theta += 0.1f)
        {
            float x = transform.position.x + radius * Mathf.Cos(theta);
            float z = transform.position.z + radius * Mathf.Sin(theta);
            Vector3 pos = new Vector3(x, 0, z);
            circleRenderer.SetPosition(i, pos);
            i++;
        }
    }

    //死む
    public void PlayGiveUpAnimation()
    {
        // The give-up animation also uses the GiveUp status of the win animation. Because of that,
        // IsPlayGiveUpAnimationRun also reports true after PlayWinAnimation.
        ChangeStatus(EnemyStatus.GiveUp);
        animationPlayer.CrossFade(AnimationType.Lose1, 0.5f, 0.8f);

    }
    //勝利モーション再生
    public Boolean PlayWinAnimation()
    {
        // The first call switches to GiveUp, crossfades into Win1 and returns false.
        if ( currentStatus != EnemyStatus.GiveUp ) //まだ勝利モーション再生していなければ
        {
            ChangeStatus(EnemyStatus.GiveUp);
            animationPlayer.CrossFade(AnimationType.Win1, 0.5f, 0.8f);
            return false; //再生終わったらだけtrueを返す
        }
        else
        {
            // Each later poll crossfades into Win2 and returns true once neither Win1 nor Win2 is
            // playing; while either plays it returns false.
            if ( !animationPlayer.IsPlaying(AnimationType.Win1) && 
                 !animationPlayer.IsPlaying(AnimationType.Win2) )//勝利モーション再生中かつアニメーションが終わった場合
            {
                animationPlayer.CrossFade(AnimationType.Win2, 0.3f, 0.5f);
                return true;
            }
            return false;
        }
    }
    public Boolean IsPlayGiveUpAnimationRun()
    {
        // True only while the status is GiveUp.
        if ( currentStatus != EnemyStatus.GiveUp ) //まだ死む再生していなければ
        {
            return false;
        }
        
        return true;
    }
    //敵や的などに攻撃イベントを送る、アニメーションポイントで使われるので勝手にいじらない事。
    protected override void Attack() {
        // Statuses outside the three attack pairs send no event; a subclass must assign each
        // delegate that its attack states reach, since they are called directly.
        switch ( currentStatus )
        {
        case EnemyStatus.AttackEnemy:
        case EnemyStatus.WaitAttackEnemy:
            AttackEventToEnemy();
            break;
        case EnemyStatus.AttackEnemyCastle:
        case EnemyStatus.WaitAttackEnemyCastle:
            AttackEventToCastle();
            break;
        case EnemyStatus.AttackEnemyHeartMachine:
        case EnemyStatus.WaitAttackEnemyHeartMachine:
            AttackEventToHeartMachine();
            break;
        }
    }
    //パンドラの箱エフェクトを消す
    protected void CancelOpenPandoraBoxEffect()
    {
        // Stops the opening effect by its stored index, then resets both the box id and the effect
        // index to -1.
        effectManager.StopEffect(BaseController.BuildEffect, myParameter.GetOpeningEffectIdex(), false);
        myParameter.SetOpeningBoxId(-1);
        myParameter.SetOpeningEffectIndex(-1);
    }
    //直接ダメージを与えるメソッド　敵の城と施設に攻撃された場合　敵列外から直接的な攻撃はすべてこちらを通して行う
    public bool DirectDamage( int fromNo , int damage )
    {
        // All direct damage goes to the subclass's DirectDamageProc, and its bool result is
        // returned as is.
        return DirectDamageProc(fromNo , damage);
    }
    //毒ダメージを受け続けるメソッド
    protected virtual bool PoisonDamageProc()
    {
        // Poison uses attacker number 0 and the poisonDamage amount.
        return this.DirectDamage(0 , this.poisonDamage);
    }
    //死体にする
    protected void Die()
    {
        // HP is set to 0 and targets are cleared before the status changes to WaitDead.
        // playerManager.Die is called last, after the units are removed and the UI is updated.
        sceneBattle.messageManager.AddAlertMessage(BattleMessageManager.AlertType.CharacterDown , myNo);
        myParameter.SetCurrentHp(0);
        myParameter.ClearTargetEnemyNo();
        myParameter.ClearDamagedEnemyNo();
        DeactivateBuffEffect();
        // エフェクトを切る
        ClearTargetEffect();
        StopSound();

        string evtName = SoundNames.Instance.GetPlayerBattleVoiceEventName( this.myParameter.GetModelId() , SoundNames.BattleVoiceType.Dead , 1 , 1 );
        PlayVoice(evtName);

        ChangeStatus(EnemyStatus.WaitDead);
        animationPlayer.CrossFade(AnimationType.Die, 0.3f);
        ProcDamageUI( 0 , 0.0f);
        StopEffectSelection();
        SwitchShowWeapon(true , GameSide.Player );
        RemoveAllUnit();
        playerManager.Die(myNo);
    }
    //スキルリチャージ
    public void ResetUsedSkillFlag()
    {
        usedSkill = false;
    }

    /* 管理クラスのゲッターにアクセスして、武器のパラメーターを入手する*/
    protected WeaponParameter GetMyWeapon()
    {
        // Callers in this class check GetMyWeapon's result for null, while ForceGetMyWeapon's
        // result is used directly.
        return multiBattleCharacterController.GetPlayerWeapon();
    }
    protected WeaponParameter ForceGetMyWeapon()
    {
        return multiBattleCharacterController.ForceGetMyWeapon();
    }

    private void Step(string e)
    {
        // The step sound plays only for the current player.
        if ( IsCurrentPlayer() ) {
            PlaySe("Play_se_0735");
        }
    }

    /* ターゲットエフェクトの更新系です　ターゲット対象が変わったらこちらを必ず呼び出すようにしてください */
    public void ClearTargetEffect()
    {
        // Clearing drops the target numbers in myParameter as well as the marker, so later readers
        // of either see no target.
        myParameter.ClearTargetNo();

        m_targetType = PlayerManager.TargetEffectData.Type.None;
        m_targetController = null;
    }
    //敵の城を参照する
    protected void TargetEffectCastle()
    {
        // Castle targets have no number: ClearTargetNo empties the others and the controller is
        // the enemy side's castle.
        myParameter.ClearTargetNo();

        m_targetType = PlayerManager.TargetEffectData.Type.Castle;
        m_targetController = castleManager.GetCastleController( BattleSide.Enemys );
    }
    //敵施設ハートを参照する
    protected void TargetEffectHeart(int heartNo)
    {
        // The enemy heart number goes into myParameter and the marker points at that heart's
        // controller.
        myParameter.SetTargetHeartNo(heartNo);

        m_targetType = PlayerManager.TargetEffectData.Type.Heart;
        m_targetController = enemysHeartMachineManager.GetHeartMachineController(heartNo);
    }
    //野良ハートを参照する
    protected void TargetEffectBuildingHeart( Point a_point )
    {
        // 施設化野良ハートかどうかチェック
        if(playerHeartMachineManager.IsTargetIconOnGridPosition(a_point))
        {
            // タップしたマスは施設化した野良ハートがいるマス
            this.TargetEffectBuildingHeart( heartObjManager.GetHeartId( a_point ) );
            // A grid with a target icon holds a stray heart already turned into a facility and is
            // targeted by its id; a plain stray heart gets only TapEffectEvent01's feedback, which
            // also clears the marker.
            return;
        }
        // タップしたマスは純粋な野良ハートがいるマス
        TapEffectEvent01( a_point ); 
    }
    //野良ハートを参照する
    protected void TargetEffectBuildingHeart( int a_no )
    {
        // Building-heart targets share Type.Heart with enemy hearts; IsTargetContradiction tells
        // them apart by which number in myParameter is set.
        myParameter.SetTargetBuildingHeartObjectNo( a_no );

        m_targetType       = PlayerManager.TargetEffectData.Type.Heart;
        m_targetController = heartObjManager.GetHeartController(a_no);
    }
    //キャラクターを参照する
    protected void TargetEffectCharacter( int a_no)
    {
        myParameter.SetTargetEnemyNo(a_no);

        m_targetType = PlayerManager.TargetEffectData.Type.Character;
        m_targetController = enemyManager.GetEnemyController(a_no);
    }
    //自分がターゲットしたターゲットグループとエフェクトが差異がないかチェック
    public bool IsTargetContradiction()
    {
        // 何もない場合は何もいじらない
        if ( m_targetType == PlayerManager.TargetEffectData.Type.None )
            return false;

        // Heartは３つ種類があるのでチェッカーが野太い
        if ( m_targetType == PlayerManager.TargetEffectData.Type.Heart )
        {
            // For a Heart marker: IsNoneTarget false is a contradiction. If
            // IsNoneTargetBuildingHeart is true, the marker must be the enemy heart at
            // GetTargetHeartNo; else if IsNoneTargetHeart is true, it must be the stray heart at
            // GetTargetBuildingHeartObjectNo; when both report a target, it returns true.
            if ( !myParameter.IsNoneTarget() ) //現在のキャラクターターゲットだとしたら、ありえない
            {
                return true;
            }
            else if ( myParameter.IsNoneTargetBuildingHeart() ) //現在の施設建築中ハートターゲットが存在する場合、Contradiction成分がある訳ないのでチェックしない
            {
                var heart = enemysHeartMachineManager.GetHeartMachineController( myParameter.GetTargetHeartNo() );
                if ( heart != m_targetController )
                {
                    return true;
                }
            }
            else if ( myParameter.IsNoneTargetHeart() ) //現在の野良ハートターゲットが存在する場合、Contradiction成分がある訳ないのでチェックしない
            {
                var heart = heartObjManager.GetHeartController( myParameter.GetTargetBuildingHeartObjectNo() );
                if ( heart != m_targetController )
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }
        // Characterもターゲットの種類がかち合っているかどうかは同じ
        else if ( m_targetType == PlayerManager.TargetEffectData.Type.Character )
        {
            // A Character marker is consistent only when IsNoneTarget is false, both heart checks
            // report no target and the enemy controller for GetTargetEnemyNo is the marked one.
            if ( myParameter.IsNoneTarget() )
            {
                return true;
            }
            else if ( !myParameter.IsNoneTargetHeart() )
            {
                return true;
            }
            else if ( !myParameter.IsNoneTargetBuildingHeart() )
            {
                return true;
            }
            else
            {
                var enemy = enemyManager.GetEnemyController( myParameter.GetTargetEnemyNo() );
                if ( enemy != m_targetController )
                {
                    return true;
                }
            }
        }
        else // castle
        {
            // Castle markers are consistent only when all three checks report no target.
            if ( !myParameter.IsNoneTarget() )
            {
                return true;
            }
            else if ( !myParameter.IsNoneTargetHeart() )
            {
                return true;
            }
            else if ( !myParameter.IsNoneTargetBuildingHeart() )
            {
                return true;
            }
        }

        return false;
    }


    //ターゲットの描画系
    public void UpdateTargetEffect()
    {
        //バトル中でなければターゲットを解除する
        if (sceneBattle.GetGameState() != GameStatus.Battle) {
            // Outside GameStatus.Battle the marker and target numbers are dropped on every call.
            ClearTargetEffect();
            return;
        }

        // The order decides which target wins when several are set: castle trailing, then building
        // heart, then enemy heart, then character. The hearts are read from baseParam and the
        // character from myParameter.
        if ( currentStatus == EnemyStatus.TrailCastleWalk ) 
        {
            TargetEffectCastle();
        } else if(!baseParam.IsNoneTargetBuildingHeart())
        {
            this.TargetEffectBuildingHeart( baseParam.GetTargetBuildingHeartObjectNo() );
        } else if (!baseParam.IsNoneTargetHeart()) {
            this.TargetEffectHeart( baseParam.GetTargetHeartNo() );
        } else if ( !myParameter.IsNoneTarget() ) {
            this.TargetEffectCharacter( myParameter.GetTargetEnemyNo());
        }
        // 何かフラグが立っている状態で呼び出された場合は、エフェクトを切る
        else if ( m_targetType != PlayerManager.TargetEffectData.Type.Castle ) {
            // With nothing set, a Castle marker is kept and any other is cleared; e.g. after a
            // castle tap the marker survives this update although no number is set.
            this.ClearTargetEffect();
        }
    }
    //目線エフェクト　選択色・非選択色の切り替え
    public override void SetSightVisible( Boolean a_isVisible )
    {
        // The base call runs first; the sight object is toggled only when SetSight has given one.
        base.SetSightVisible( a_isVisible );

        // 目線の表示切替え
        if ( m_sight == null )
            return;
        m_sight.gameObject.SetActive( a_isVisible );
    }

    //目線オブジェクトをセットする
    private SightController m_sight = null;
    public void SetSight( SightController a_sight )
    {
        m_sight = a_sight;
    }

    //カウンターを有効にするかどうか
    public void SetEnableCounter(Boolean a_value)
    {
        isEnableCounter = a_value;
    }    
}
