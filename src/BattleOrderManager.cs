/*
 * Turns squad commands into movement orders for every character except the one the player is
 * controlling. Start waits until the player, enemy, stage and both heart-machine managers exist in
 * the current scene, caches them, and only then registers this manager. The order methods that use
 * the cached fields therefore assume Start has finished. Each order finds targets on the grid
 * (castle centres, start positions, the front line or heart grids) and hands them to each
 * PlayerController. In multiplayer, some orders act only on characters this client owns and also
 * send the order as an event. MessageOrderCaptureHeart greedily assigns the nearest free character
 * to each heart grid.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleOrderManager : MonoBehaviour
{
    // (マルチプレイの)命令モードか否かを格納
    // プロパティはPvPを想定して作成するが.現在は使われていない
    public bool IsOrderMode { get; set; }

    // プレイヤー状態を管理するクラスのインスタンス
    private PlayerManager playerManager;
    /// <summary>
    /// Cached by Start; no method here changes these afterwards.
    /// </summary>
    private EnemyManager enemyManager;
    private StageManager stageManager;
    private PlayerHeartMachineManager playerHeartMachineManager;   //ハート機構データ（プレイヤー側）
    private EnemysHeartMachineManager enemysHeartMachineManager;   //ハート機構データ（敵側）

    /// <summary>
    /// Each loop retries its lookup once per frame until the manager appears. It also yields once
    /// even when the first lookup succeeds, so registration takes at least five frames.
    /// </summary>
    IEnumerator Start()
    {
        while (playerManager == null)
        {
            playerManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>();
            yield return 0;
        }

        while (enemyManager == null)
        {
            enemyManager = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>();
            yield return 0;
        }

        while (stageManager == null)
        {
            stageManager = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>();
            yield return 0;
        }

        while (playerHeartMachineManager == null)
        {
            playerHeartMachineManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartMachineManager>();
            yield return 0;
        }

        while (enemysHeartMachineManager == null)
        {
            enemysHeartMachineManager = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemysHeartMachineManager>();
            yield return 0;
        }

        // 参照管理マネージャーに登録
        Toolbox.Get<SceneManager>().CurrentScene.Set(this);
    }

    /// <summary>
    /// プレイヤー操作するキャラ以外を指定位置に移動させる
    /// </summary>
    /// <param name="input">方向指示したポジション</param>
    public void OrderGoThere(TouchType touch, Vector3 input)
    {
        // Every character except the controlled one receives the raw touch type and position, and
        // its controller interprets the tap.
        Dictionary<int, PlayerController> pdic = playerManager.GetPlayerControllerDictionary();

        int playerNo = playerManager.GetCurrentPlayerNo();

        // 操作キャラを除く全キャラを対象
        foreach (var item in pdic)
        {
            if (playerNo != item.Key)
            {
                item.Value.OrderTapProc(touch, input);
            }
        }
    }

    // メッセージ：指定したマスへ向かって
    public void MessageOrderGoThere(Point goal)
    {
        Dictionary<int, PlayerController> pdic = playerManager.GetPlayerControllerDictionary();

        int playerNo = playerManager.GetCurrentPlayerNo();

        // 自キャラ以外を指定マスへ向かわせる
        foreach (var item in pdic)
        {
            if (playerNo != item.Key)
            {
                // The character's world position is converted to its grid so the path starts where
                // it stands; all characters get the same goal grid.
                Vector3 myPos = playerManager.GetPlayer(item.Key).transform.position;
                Point myGridPosition = stageManager.GetGridConverter().ConvertGridPosition(myPos);

                item.Value.OrderMoveToTargetGrid(myPos, myGridPosition, goal, TouchType.Double);
            }
        }
    }

    // メッセージ：ついておいで
    public void MessageOrderFollowMe()
    {
        Dictionary<int, PlayerController> pdic = playerManager.GetPlayerControllerDictionary();

        int playerNo = playerManager.GetCurrentPlayerNo();

        // The controlled character's own parameters supply its current and previous grid for the
        // neighbourhood search below.
        CharacterParameter cp = playerManager.GetPlayerParameter(playerNo);
        Vector3 playerPos = playerManager.GetPlayer(playerNo).transform.position;
        Point playerGridPosition = cp.GetGridPosition();
        Point playerPrevGridPosition = cp.GetPrevGridPosition();
		
        //プレイヤーの近くの空きマスを探して、探せたらそこを移動先に
        Point? targetGrid = pdic[playerNo].GetNeighborhoodGrid(playerPos, playerGridPosition, playerPrevGridPosition, BaseController.GameSide.Player, 2);
        // If no free grid is found near the controlled character, no one is ordered. Otherwise all
        // other characters share the one grid that was found.
        if (!targetGrid.HasValue) {
            return;    //該当マスがないなら停止
        }

        foreach (var item in pdic)
        {
            if (playerNo != item.Key)
            {
                Vector3 myPos = playerManager.GetPlayer(item.Key).transform.position;
                Point myGridPosition = stageManager.GetGridConverter().ConvertGridPosition(myPos);

                item.Value.OrderMoveToTargetGrid(myPos, myGridPosition, targetGrid.Value, TouchType.Double);
            }
        }
    }

    // メッセージ：もどって
    public void MessageOrderGoBack()
    {
        // The Single and Double touch types are what separate "go back" from "guard the castle",
        // and likewise the two enemy-castle orders below; the target is the same.
        OrderGoToPlayerCastle(TouchType.Single);
    }

    // メッセージ：城をまもれ(二重タップ)
    public void MessageOrderGuardOurCastle()
    {
        OrderGoToPlayerCastle(TouchType.Double);
    }

    // メッセージ：すすんで
    public void MessageOrderGoAhead()
    {
        OrderGoToEnemyCastle(TouchType.Single);
    }

    // メッセージ：城をせめろ
    public void MessageOrderTakeEnemyCastle()
    {
        OrderGoToEnemyCastle(TouchType.Double);
    }

    // 敵の城へ移動させる
    private void OrderGoToEnemyCastle(TouchType touchType)
    {
        // Treats the grid map as a MapInfo. The castle centre is converted once and shared by all
        // characters.
        MapInfo mapInfo = stageManager.GetGridMap() as MapInfo;

        Dictionary<int, PlayerController> pdic = playerManager.GetPlayerControllerDictionary();

        // 敵の城の中心マス
        Grid castleCenterGrid = mapInfo.EnemyCastleCenterGrid;
        Point castleCenterPoint = mapInfo.ConvertToPoint(castleCenterGrid);

        // 自キャラ以外を相手の城に向かわせる
        foreach (var item in pdic)
        {
            if (playerManager.GetCurrentPlayerNo() != item.Key)
            {
                Vector3 myPos = playerManager.GetPlayer(item.Key).transform.position;
                Point myGridPosition = stageManager.GetGridConverter().ConvertGridPosition(myPos);

                // The float attack range is truncated, so 1.8 becomes 1. If no grid around the
                // castle centre is found at that range, the search is repeated once at range 2. A
                // character with no grid at either range is left where it is.
                int attackRange = (int)item.Value.GetAttackRange();
                
                Point? targetGrid = item.Value.GetShortestDistanceGridAroundTargetGrid(myPos, castleCenterPoint, attackRange);

                // 攻撃できるマスが見つからなかったら
                if (!targetGrid.HasValue) {
                    // 攻撃可能範囲を1増やして、もう一度探してみる
                    attackRange = attackRange + 1;
                    targetGrid = item.Value.GetShortestDistanceGridAroundTargetGrid(myPos, castleCenterPoint, attackRange);
                }

                if (!targetGrid.HasValue) {
                    continue;
                }
                // The touch type from the public order passes through here unchanged.
                item.Value.MoveTo(myPos, targetGrid.Value, touchType);
            }
        }
    }

    // 自分の城へ移動させる
    private void OrderGoToPlayerCastle(TouchType touchType)
    {
        // Works like the enemy-castle order, but searches for an empty grid, starting from the
        // character's own grid, on the player side. It uses the same one-step widening of the
        // range.
        MapInfo mapInfo = stageManager.GetGridMap() as MapInfo;

        Dictionary<int, PlayerController> pdic = playerManager.GetPlayerControllerDictionary();

        // 自分の城の中心マス
        Grid castleCenterGrid = mapInfo.PlayerCastleCenterGrid;
        Point castleCenterPoint = mapInfo.ConvertToPoint(castleCenterGrid);

        // 自キャラ以外を自分の城に向かわせる
        foreach (var item in pdic)
        {
            if (playerManager.GetCurrentPlayerNo() != item.Key)
            {
                Vector3 myPos = playerManager.GetPlayer(item.Key).transform.position;
                Point myGridPosition = stageManager.GetGridConverter().ConvertGridPosition(myPos);

                int attackRange = (int)item.Value.GetAttackRange();

                // GameSide.Player is passed to this search; the enemy-castle search takes no side.
                Point? targetGrid = item.Value.GetShortestDistanceAndEmptyTargetGrid(myPos, myGridPosition, castleCenterPoint, attackRange, BaseController.GameSide.Player);

                // 攻撃できるマスが見つからなかったら
                if (!targetGrid.HasValue) {
                    // 攻撃可能範囲を1増やして、もう一度探してみる
                    attackRange = attackRange + 1;
                    targetGrid = item.Value.GetShortestDistanceAndEmptyTargetGrid(myPos, myGridPosition, castleCenterPoint, attackRange, BaseController.GameSide.Player);
                }

                if (!targetGrid.HasValue) {
                    continue;
                }
                item.Value.MoveTo(myPos, targetGrid.Value, touchType);
            }
        }
    }

    // メッセージ：はじめのいちへもどって
    public void MessageGoBackToStartPosition(bool isMulti) {
        // Start grids come from the stage info, keyed by character number; the dictionary indexer
        // throws if a character number has no entry.
        StageInfo stageInfo = stageManager.GetGridMap().GetStageInfo();

        Dictionary<int, PlayerController> pdic = playerManager.GetPlayerControllerDictionary();

        // 自キャラ以外を初期位置
        foreach (var item in pdic) {
            if (playerManager.GetCurrentPlayerNo() != item.Key) {
                //マルチの初期位置への移動命令で、移動対象が自分用操作キャラの場合
                if (isMulti) {
                    MultiPlayerController player = (MultiPlayerController)item.Value;
                    if (player.IsMyChara(item.Key)) {
                        //相手に移動命令を通知
                        player.SendTapForMoveEvent(TouchType.Double, stageInfo.GetPlayerStartGridDictionary()[item.Key], playerManager.GetPlayer(item.Key).transform.position);
                        //自分の操作キャラも移動
                        player.MoveTo(playerManager.GetPlayer(item.Key).transform.position, stageInfo.GetPlayerStartGridDictionary()[item.Key], TouchType.Double);
                    }
                }
                //シングルの初期位置への移動命令 または マルチで移動対象がCPUの場合
                else {
                    // In single play, each non-controlled character makes a double-tap move to its
                    // start grid.
                    item.Value.MoveTo(playerManager.GetPlayer(item.Key).transform.position, stageInfo.GetPlayerStartGridDictionary()[item.Key], TouchType.Double);
                }
            }
        }
    }

    // メッセージ：とまって
    public void MessageOrderStay()
    {
        // With isMulti false, each controller takes the branch that casts it to
        // SinglePlayerController.
        bool isMulti = false;

        Dictionary<int, PlayerController> pdic = playerManager.GetPlayerControllerDictionary();

        // 自キャラ以外
        foreach (var item in pdic) {
            if (playerManager.GetCurrentPlayerNo() != item.Key) {
                //移動中だったら停止して待つ
                if (BaseStatus.IsMoving(item.Value.GetStatus())) {
                    Vector3 myPos = playerManager.GetPlayer(item.Key).transform.position;
                    //マルチの停止メッセージで、停止対象が自分用操作キャラの場合
                    if (isMulti) {
                        MultiPlayerController player = (MultiPlayerController)item.Value;
                        if (player.IsMyChara(item.Key)) {
                            player.RunChangeStateToMoveToCenterForStayEvent(myPos);
                        }
                    }
                    //シングルの停止メッセージ または マルチで停止対象がCPUの場合
                    else {
                        SinglePlayerController player = (SinglePlayerController)item.Value;
                        player.ChangeStateToMoveToCenterForStay(myPos);
                    }
                }
                //操作キャラは動いてないが、操作キャラによってGridの派生位置に近づけられて
                //配置できないグリッドの上で止まっているかもしれないので、配置可能なグリッドに戻す。
                else {
                    //マルチの停止メッセージで、停止対象が自分用操作キャラの場合
                    if (isMulti) {
                        MultiPlayerController player = (MultiPlayerController)item.Value;
                        if (player.IsMyChara(item.Key)) {
                            player.ChangeStateToIdle();
                        }
                    }
                    //シングルの停止メッセージ または マルチで停止対象がCPUの場合
                    else {
                        SinglePlayerController player = (SinglePlayerController)item.Value;
                        player.ChangeStateToIdle();
                    }
                }
            }
        }
    }

    // メッセージ：みんな一目散に陣地まで戻って！
    public void MessageGoToTheFrontLine(bool isMulti) {
        // Fetches the managers through Toolbox on each use rather than using the fields cached by
        // Start.
        MapInfo mapInfo = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().GetGridMap() as MapInfo;

        Dictionary<int, PlayerController> pdic = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerControllerDictionary();

        // 前線(自陣と敵陣の境界線)を割り出す
        int frontLineX = mapInfo.GetWidth() - 4;

        // 自キャラ以外を対象に命令
        foreach (var item in pdic) {
            if (Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetCurrentPlayerNo() != item.Key) {
                Vector3 myPos = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(item.Key).transform.position;
                // Each target keeps the character's current row and takes the front-line column.
                // For example, a map width of 20 and a character on row 3 give grid (16, 3).
                Point myGridPosition = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().GetGridConverter().ConvertGridPosition(myPos);

                // X座標だけ代入した前線のマスを作る
                // Y座標はとりあえず現状のままでいいんじゃね
                Point frontLineGrid = new Point(frontLineX, myGridPosition.y);
                
                //マルチの前線へ移動命令で、移動対象が自分用操作キャラの場合
                if (isMulti) {
                    // In multiplayer, only characters this client owns get the order, and it is
                    // sent as an event instead of being applied directly.
                    MultiPlayerController player = (MultiPlayerController)item.Value;
                    if (player.IsMyChara(item.Key)) {
                        //前線目的で移動命令
                        player.SendOrderMoveToTargetGridEvent(myPos, myGridPosition, frontLineGrid, TouchType.Double);
                    }
                }
                //シングルの前線へ移動命令 または マルチで移動対象がCPUの場合
                else {
                    //前線目的で移動命令
                    item.Value.OrderMoveToTargetGrid(myPos, myGridPosition, frontLineGrid, TouchType.Double);
                }
            }
        }
    }

    // メッセージ：めいれいしゃはハートをかくほして!
    public void MessageOrderCaptureHeart(bool isMulti) {
        // Works in stages. It collects heart grids neither side has built on, reads the grids of
        // each side's heart machines, and chooses which characters may be ordered. It then assigns
        // grids to characters in three passes (unoccupied, enemy-held, player-held), using each
        // character at most once.
        MapInfo mapInfo = stageManager.GetGridMap() as MapInfo;
        GridConverter converter = stageManager.GetGridConverter();

        // 占有されていないハートのマスを登録するリスト
        List<Point> unOccupiedHeartGridPositionList = new List<Point>();

        // 占有されていないハートのマスをリストに登録
        foreach (var heart in mapInfo.HeartGridList) {
            // A heart grid counts as unoccupied only when both heart managers report it buildable.
            Point heartPoint = new Point(heart.X, heart.Y);

            // もし、プレイヤー側でも敵側でもビルド可能だった場合
            if (playerHeartMachineManager.isBuildPermit(heartPoint) && enemysHeartMachineManager.isBuildPermit(heartPoint)) {
                // プレイヤー側にも敵側にも占有されていない
                unOccupiedHeartGridPositionList.Add(heartPoint);
            }
        }

        // プレイヤー側のハートのマスを登録(今のところ0000起動時は1か所のみ)
        Dictionary<int, Point> playerheartMachinesGridPosition = playerHeartMachineManager.GetHeartMachinesGridPositions();

        // 敵側のハートのマスを登録(今のところ0000起動時は1か所のみ)
        Dictionary<int, Point> enemyheartMachinesGridPosition = enemysHeartMachineManager.GetHeartMachinesGridPositions();

        // 管理すべきハートマスの数が全て0なら何もしない
        if (unOccupiedHeartGridPositionList.Count + playerheartMachinesGridPosition.Count +enemyheartMachinesGridPosition.Count == 0) {
            // Returns without ordering anyone when the map has no unoccupied heart grid and
            // neither side has a heart machine.
            return;
        }
        
        // 自身のキャラ番号を取得
        int myCharacterNo = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetCurrentPlayerNo();

        // キャラたちが自陣に戻るためのキャラ番号のリストを作成(もし相手のキャラだったら除去する)
        List<int> wantToMoveCharacterNoList = new List<int>();

        Dictionary<int, PlayerController> pdic = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerControllerDictionary();
        foreach (var item in pdic) {

            // In multiplayer, only characters this client owns are candidates, and PvP uses the
            // stricter ownership check. The controlled character is excluded in both modes.
            if (isMulti) {
                bool isMyChara = PhotonManager.Instance.IsMyCharacter(item.Key);
                if (StaticGameVarbs.BattleMode == BattleMode.PvP) {
                    isMyChara = PhotonManager.Instance.IsMyCharacterStrict(item.Key);
                }
                // 自分のキャラ以外で、かつ自身のチームなら
                if (myCharacterNo != item.Key && isMyChara) {
                    wantToMoveCharacterNoList.Add(item.Key);
                }
            }
            else {
                // 自分のキャラ以外なら
                if (myCharacterNo != item.Key) {
                    wantToMoveCharacterNoList.Add(item.Key);
                }
            }
        }

        #region 占有されていないハートのマスを一つづつ割り振る
        // 占有されていないハートマスが一つでもあったらさせる
        if (unOccupiedHeartGridPositionList.Count > 0) {
            // 占有されていないハートのグリッドの数ループ
            foreach (Point unOccupiedHeartGridPosition in unOccupiedHeartGridPositionList) {

                // とりあえずダミーとして最大数値を取っておく
                float distance = float.MaxValue;

                // 最短距離のグリッドのポイント
                Point shortestPoint = new Point(-1, -1);

                // 誰を向かわせるかのキャラ番号
                int whoMoveCharacterNo = 0;

                // 現在管理下にあるキャラの数ループ
                foreach (int characterNo in wantToMoveCharacterNoList) {

                    // For each heart grid in turn, the candidate with the smallest world distance
                    // is kept; on a tie the earlier candidate wins because the comparison is
                    // strict. Example: hearts A then B, character 2 is 3 units from A and 5 from
                    // B, and character 3 is 4 from A and 1 from B. A goes to character 2, who is
                    // removed, so B goes to character 3. Assignment follows grid order, not a
                    // global best match.
                    Vector3 wantToMoveCharacterPosition = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(characterNo).transform.position;

                    Vector3 unOccupiedHeartGridPosition_World = converter.ConvertPosition(unOccupiedHeartGridPosition);

                    // 管理しているキャラと占有されていない空きハートマスとのワールド距離を取る
                    float computedDistance = Vector3.Distance(wantToMoveCharacterPosition, unOccupiedHeartGridPosition_World);

                    // もし計算された距離がダミーの距離よりも小さければ
                    if (computedDistance < distance) {
                        // 最短距離計算中のマスとして選ぶ
                        shortestPoint = unOccupiedHeartGridPosition;

                        // 距離をダミーから変数に置き換える
                        distance = computedDistance;

                        // キャラ番号を再取得
                        whoMoveCharacterNo = characterNo;
                    }
                }

                // もし最短距離を計算中に値が入っていたら
                if (whoMoveCharacterNo > 0) {
                    // whoMoveCharacterNo stays 0 when the candidate list is empty, so this check
                    // depends on character numbers being above 0. The heart grid is then skipped
                    // and the (-1, -1) point is never used. The chosen character is removed only
                    // after the inner loop has ended, so the list is not changed while it is
                    // enumerated.
                    Vector3 targetCharacterPosition = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(whoMoveCharacterNo).transform.position;
                    Point targetCharacterGridPosition = converter.ConvertGridPosition(targetCharacterPosition);

                    PlayerController targetPlayerController = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(whoMoveCharacterNo);

                    //マルチの命令で、移動対象が自分用操作キャラの場合
                    if (isMulti) {
                        // In multiplayer, the order is sent as an event and only for characters
                        // this client owns. In single play, MoveToOrderGrid orders the grid move
                        // directly.
                        MultiPlayerController player = (MultiPlayerController)targetPlayerController;
                        if (player.IsMyChara(whoMoveCharacterNo)) {
                            //命令対象キャラに移動命令
                            player.SendOrderMoveToTargetGridEvent(targetCharacterPosition, targetCharacterGridPosition, shortestPoint, TouchType.Double);
                        }
                    }
                    //シングルの命令 または マルチで移動対象がCPUの場合
                    else {
                        //命令対象キャラに移動命令
                        targetPlayerController.MoveToOrderGrid(targetCharacterPosition, targetCharacterGridPosition, shortestPoint);
                    }

                    // ほかのハートの確保に行ってしまわないように、先ほどの命令対象キャラは退場させる
                    wantToMoveCharacterNoList.Remove(whoMoveCharacterNo);
                }
            }
        }
        #endregion

        #region 占有されている敵側のハートのマスを一つづつ割り振る
        // 占有されている敵側のハートマスが一つでもあったらさせる
        if (enemyheartMachinesGridPosition.Count > 0 && wantToMoveCharacterNoList.Count > 0) {
            // 占有されている敵側のハートのマスの数ループ
            foreach (var heartMachineGridPosition in enemyheartMachinesGridPosition) {

                // とりあえずダミーとして最大数値を取っておく
                float distance = float.MaxValue;

                // 最短距離のグリッドのポイント
                Point shortestPoint = new Point(-1, -1);

                // 誰を向かわせるかのキャラ番号
                int whoMoveCharacterNo = 0;

                // 現在管理下にあるキャラの数ループ
                foreach (int characterNo in wantToMoveCharacterNoList) {

                    // Enemy-held heart grids go to whoever is left after the unoccupied pass, by
                    // the same nearest-candidate rule. Here unOccupiedHeartGridPosition_World
                    // holds the enemy machine's grid in world space.
                    Vector3 wantToMoveCharacterPosition = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(characterNo).transform.position;

                    Vector3 unOccupiedHeartGridPosition_World = converter.ConvertPosition(heartMachineGridPosition.Value);

                    // 管理しているキャラと占有されていない空きハートマスとのワールド距離を取る
                    float computedDistance = Vector3.Distance(wantToMoveCharacterPosition, unOccupiedHeartGridPosition_World);

                    // もし計算された距離がダミーの距離よりも小さければ
                    if (computedDistance < distance) {
                        // 最短距離計算中のマスとして選ぶ
                        shortestPoint = heartMachineGridPosition.Value;

                        // 距離をダミーから変数に置き換える
                        distance = computedDistance;

                        // キャラ番号を再取得
                        whoMoveCharacterNo = characterNo;
                    }
                }

                // もし最短距離を計算中に値が入っていたら
                if (whoMoveCharacterNo > 0) {
                    // Dispatches the same way as the first pass, including the multiplayer
                    // ownership check, and then drops the character from the candidates.
                    Vector3 targetCharacterPosition = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(whoMoveCharacterNo).transform.position;
                    Point targetCharacterGridPosition = converter.ConvertGridPosition(targetCharacterPosition);

                    PlayerController targetPlayerController = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(whoMoveCharacterNo);

                    //マルチの命令で、移動対象が自分用操作キャラの場合
                    if (isMulti) {
                        MultiPlayerController player = (MultiPlayerController)targetPlayerController;
                        if (player.IsMyChara(whoMoveCharacterNo)) {
                            //命令対象キャラに移動命令
                            player.SendOrderMoveToTargetGridEvent(targetCharacterPosition, targetCharacterGridPosition, shortestPoint, TouchType.Double);
                        }
                    }
                    //シングルの命令 または マルチで移動対象がCPUの場合
                    else {
                        //命令対象キャラに移動命令
                        targetPlayerController.MoveToOrderGrid(targetCharacterPosition, targetCharacterGridPosition, shortestPoint);
                    }

                    // ほかのハートの確保に行ってしまわないように、先ほどの命令対象キャラは退場させる
                    wantToMoveCharacterNoList.Remove(whoMoveCharacterNo);
                }
            }
        }
        #endregion

        #region 占有されている自陣側のハートのマスを一つづつ割り振る
        // 占有されている自陣側のハートマスが一つでもあったらさせる
        if (playerheartMachinesGridPosition.Count > 0 && wantToMoveCharacterNoList.Count > 0) {
            // 占有されているハートのグリッドの数ループ
            foreach (var heartMachineGridPosition in playerheartMachinesGridPosition) {

                // とりあえずダミーとして最大数値を取っておく
                float distance = float.MaxValue;

                // 最短距離のグリッドのポイント
                Point shortestPoint = new Point(-1, -1);

                // 誰を向かわせるかのキャラ番号
                int whoMoveCharacterNo = 0;

                // 現在管理下にあるキャラの数ループ
                foreach (int otherCharacterNo in wantToMoveCharacterNoList) {

                    // Player-held heart grids come last, so characters go to their own hearts only
                    // if the unoccupied and enemy-held grids have not used them all.
                    Vector3 wantToMoveCharacterPosition = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(otherCharacterNo).transform.position;

                    Vector3 unOccupiedHeartGridPosition_World = converter.ConvertPosition(heartMachineGridPosition.Value);

                    // 管理しているキャラと占有されていない空きハートマスとのワールド距離を取る
                    float computedDistance = Vector3.Distance(wantToMoveCharacterPosition, unOccupiedHeartGridPosition_World);

                    // もし計算された距離がダミーの距離よりも小さければ
                    if (computedDistance < distance) {
                        // 最短距離計算中のマスとして選ぶ
                        shortestPoint = heartMachineGridPosition.Value;

                        // 距離をダミーから変数に置き換える
                        distance = computedDistance;

                        // キャラ番号を再取得
                        whoMoveCharacterNo = otherCharacterNo;
                    }
                }

                // もし最短距離を計算中に値が入っていたら
                if (whoMoveCharacterNo > 0) {
                    // Dispatches and removes the character the same way as the two earlier passes.
                    Vector3 targetCharacterPosition = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer(whoMoveCharacterNo).transform.position;
                    Point targetCharacterGridPosition = converter.ConvertGridPosition(targetCharacterPosition);

                    PlayerController targetPlayerController = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayerController(whoMoveCharacterNo);

                    //マルチの命令で、移動対象が自分用操作キャラの場合
                    if (isMulti) {
                        MultiPlayerController player = (MultiPlayerController)targetPlayerController;
                        if (player.IsMyChara(whoMoveCharacterNo)) {
                            //命令対象キャラに移動命令
                            player.SendOrderMoveToTargetGridEvent(targetCharacterPosition, targetCharacterGridPosition, shortestPoint, TouchType.Double);
                        }
                    }
                    //シングルの命令 または マルチで移動対象がCPUの場合
                    else {
                        //命令対象キャラに移動命令
                        targetPlayerController.MoveToOrderGrid(targetCharacterPosition, targetCharacterGridPosition, shortestPoint);
                    }

                    // ほかのハートの確保に行ってしまわないように、先ほどの命令対象キャラは退場させる
                    wantToMoveCharacterNoList.Remove(whoMoveCharacterNo);
                }
            }
        }
        #endregion
    }
}
