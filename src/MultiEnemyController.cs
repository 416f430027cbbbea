/*
 * Runs an enemy character in multiplayer co-op. The overrides of the decision, movement, attack
 * and damage steps act only when PhotonManager reports this client as master. The master applies
 * each action locally through base or Do* methods and then sends a Photon event with the enemy
 * number, target and its own x/z position. The public Multi* methods apply an action without
 * deciding or sending, so handlers for incoming events can replay it on any client. Per-status
 * Update* handlers switch currentStatus through ChangeStatus and read the target player, heart
 * machine or castle from myParameter. DoStart must run before the others, since it assigns the
 * manager they all use.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

/**
 * ☆まとめ☆
 *
 * EnemyControllerのサブクラスとして、マルチ対戦側で敵キャラクを動作させる専用のクラス。
 * 主に、ネットワーク同期が必要な処理をオーバーライドして、同期的な動作をするmulti系メソッドを呼び出している。
 * SinglePlayモードでは使用しない。
 * AIなどによる移動・攻撃などはマスタークライアント側のPhoton通信パケットに基づいて動作している。
 * 
 */
public class MultiEnemyController : EnemyController
{
    
    /// <summary>
    /// Assigned from PhotonManager.Instance in DoStart. Every master check below dereferences it,
    /// so it must be set before any update or event handler runs.
    /// </summary>
    protected PhotonManager photonManager;
    /// <summary>
    /// Controls whether MultiLog writes to BattleConsole. It is set to true and nothing in this
    /// class changes it.
    /// </summary>
    private bool isEnableMultiLog = true;

    /// <summary>
    /// Leaves SyncWait only. Any other status is left as it is, so a late or repeated call cannot
    /// cut into an action already under way.
    /// </summary>
    public void ChangeStateToIdleFromSyncWait()
    {
        if (this.currentStatus == EnemyStatus.SyncWait)
        {
            ChangeStatus(BaseStatus.Idle);
        }
    }

    /// <summary>
    /// Switches to Idle whatever the current status is, unlike ChangeStateToIdleFromSyncWait. This
    /// is the step that ends the WaitStartMultiBattle status set in DoStart.
    /// </summary>
    public void StartMultiBattle()
    {
        ChangeStatus(BaseStatus.Idle);
    }

    /// <summary>
    /// Replays a trail start without sending anything. The status and the trail target are recorded
    /// first. UpdateStartAndGoalPosition then fills pStart and pGoal from this client's own grid
    /// and the target, and only after that does the route search read them. Reordering these calls
    /// would search with stale endpoints.
    /// </summary>
    public void MultiWaitStartTrail(Point targetGrid)
    {
        Point myGrid = this.gridConverter.ConvertGridPosition(transform.position);
        this.ChangeStatus(BaseStatus.WaitStartTrail);
        myParameter.SetTrailTargetPoint(targetGrid);
        this.UpdateStartAndGoalPosition(myGrid, targetGrid);
        this.StartSearchEnemyNsRouteSync(pStart, pGoal, TouchType.Single, false);
    }

    /// <summary>
    /// Init runs before the manager is fetched. The final status keeps the enemy waiting until
    /// StartMultiBattle puts it into Idle.
    /// </summary>
    protected override void DoStart()
    {
        Init();
        photonManager = PhotonManager.Instance;
        ChangeStatus(BaseStatus.WaitStartMultiBattle);
    }

    protected override void CancelTimeTrail()
    {
        // Only the master cancels the trail. It also sends its current position with the cancel so
        // the other clients can line the enemy up. On other clients this call does nothing.
        if(photonManager.IsMeMasterClient())
        {
            base.CancelTimeTrail();
            SendEnemyCancelTrailEvent(transform.position);
        }
    }

    /**
     * 有効視野から出ていったキャラクターがいる場合に呼び出される
     */
    protected override void CancelDistTrail()
    {
        // Same master-only pattern as CancelTimeTrail: cancel locally, then tell the other clients
        // with the current position.
        if (photonManager.IsMeMasterClient())
        {
            base.CancelDistTrail();
            SendEnemyCancelTrailEvent(transform.position);
        }
    }

    /**
     * The Update state that waits for the unit to take orders.
     */
    protected override void UpdateIdle()
    {
        // Non-master clients skip idle logic completely, so an idle enemy there waits for an event
        // from the master.
        if (photonManager.IsMeMasterClient())
        {
            base.UpdateIdle();
        }
    }

    /**
     * AIのふるまいを決定する。
     * 
     * 　・プレイヤーの検索　※デバッグ中は行わない
     * 　・戦闘状態の更新
     */
    override protected bool RunAction()
    {
        // While the debug flag is on, no client makes AI decisions, not even the master.
        if (GameConst.DEBUG_OPERATE_ENEMY)
        {
            return false;
        }

        if (photonManager.IsMeMasterClient() == false)
        {
            // マスターではないので、意思決定はしない
            return false;
        }

        return base.RunAction();
    }

    /**
     * ひとつ先のグリッドに、味方が存在している場合には、後ろに退避する。
     */
    override protected bool WhenSomeoneHad(Point a_currentGrid, bool a_isChangeGrid, bool checkIdle = false)
    {
        //自分がMasterであり、グリッドに入った
        if (photonManager.IsMeMasterClient() == false || a_isChangeGrid != true)
        {
            // Masterでないか、グリッド移動していない場合は、情報を同期する必要はない
            return false;
        }

        // Reached only on the master after entering a new grid. When another character blocks the
        // way toward pGoal, a retreat grid is worked out from the previous grid and the local
        // movement is interrupted toward it. The same goal and current position are then sent to
        // the others, who call MultiGoBackWord. The true return tells callers to stop the rest of
        // this frame's processing.
        if (IsSomeoneOnGridFromEnemySide(a_currentGrid, this.pGoal, checkIdle))//誰か検知!!
        {
            Point pBackGrid = GetTargetGridForEscape(transform.position, baseParam.GetPrevGridPosition(), GameSide.Enemy);
            MoveIntterpution(pBackGrid, transform.position, a_currentGrid, GameSide.Enemy);
            SendEnemyGoBackWardEvent(pBackGrid, transform.position);
            return true;
        }
        return false;
    }

    override protected void UpdateAttackPlayer()
    {
        // The target is looked up by the player number stored in myParameter. A missing or dead
        // target clears the number and returns to Idle, whichever client runs this.
        PlayerController targetPlayer = this.playerManager.GetPlayerController(this.myParameter.GetTargetPlayerNo());
        if (targetPlayer == null || targetPlayer.isDead())
        {
            // プレイヤーがいなくなったり、やられたらアイドルに戻る
            this.myParameter.ClearTargetPlayerNo();
            this.ChangeStatus(BaseStatus.Idle);
        }
        else
        {
            // The full decision path runs only on the master in MultiCoop. Any other client goes
            // straight to the attack animation in the else branch and relies on the event that put
            // it into this status.
            if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop && this.photonManager.IsMeMasterClient())
            {

                //停止命令がConsoleから入っていた場合に発生する処理
                if (this.m_aiMode == MultiBattleCharacterController.AIMode.Stay)
                {
                    this.myParameter.ClearTargetPlayerNo();
                    this.ChangeStatus(BaseStatus.Idle);
                    // Stay mode ends the attack. The target is cleared, the enemy idles, and the
                    // others get a stay event with this x/z so their copies stop at the same
                    // place.
                    this.photonManager.SendEnemyStayEventToOthers(this.myNo, this.transform.position.x, this.transform.position.z);
                    return;
                }

                // 移動する必要があるなら移動する
                Point myGrid = this.gridConverter.ConvertGridPosition(transform.position);

                // Passing true as the grid-change flag forces the occupancy check even without a
                // grid change. If a retreat starts, the attack is dropped for this frame.
                if (this.WhenSomeoneHad(myGrid, true, true))
                    return;

                bool attackable = false;
                // A number above zero means a target is already held, so only that player's range
                // is checked. Otherwise the nearest player in range becomes the target. Example:
                // no target, and player 3 is nearest within range, so the target becomes 3 and
                // attackable is true. A result of 0 or less leaves attackable false.
                if (this.myParameter.GetTargetPlayerNo() > 0)
                {
                    if (this.IsTargetPlayerInAttackRange(transform.position, this.myParameter.GetGridPosition(), (int)this.GetAttackRange(), this.GetRangeType(), this.myParameter.GetTargetPlayerNo()))
                    {
                        attackable = true;
                    }
                }
                else
                {
                    int playerNo = this.GetNearestPlayerId(transform.position, myGrid, (int)this.GetAttackRange(), this.GetRangeType());
                    if (playerNo > 0)
                    {
                        attackable = true;
                        this.myParameter.SetTargetPlayerNo(playerNo);
                    }
                }

                if (attackable)
                {
                    GameObject player = this.playerManager.GetPlayer(this.myParameter.GetTargetPlayerNo());
                    // Stored so that later rotation and movement face the player being attacked.
                    this.arrivalPosition = player.transform.position;
                    // 攻撃状態に遷移
                    if (this.animationPlayer.IsBodyPlaying(AnimationType.Attack) == false)
                    {
                        animationPlayer.CrossFade(AnimationType.Attack,0.3f);
                        this.StartAttackProc();
                    }
                    this.ChangeStatus(BaseStatus.WaitAttackPlayer);
                }
                else
                {
                    // Out of range: attacking units are sent to idle and a chase grid is
                    // requested. When no grid comes back, this method leaves the status at
                    // AttackPlayer, so the next update tries again.
                    OrderAttackingPlayerUnitToIdle();
                    Point? nextTarget = this.GetTrailTargetPoint(transform.position, myGrid, this.myParameter.GetTargetPlayerNo(), this.GetRangeType(), (int)this.GetAttackRange(), BaseController.GameSide.Enemy);
                    if (nextTarget.HasValue)
                    {
                        this.RunMoveToTargetPlayerCharacter(this.myParameter.GetTargetPlayerNo(), nextTarget.Value);
                    }
                }
            }
            else
            {
                // Non-master path. Unlike the master path, the player object is null-checked here
                // before its position is read.
                GameObject player = this.playerManager.GetPlayer(this.myParameter.GetTargetPlayerNo());
                if (player != null)
                {
                    this.arrivalPosition = player.transform.position;
                }
                // 攻撃状態に遷移
                if (this.animationPlayer.IsBodyPlaying(AnimationType.Attack) == false)
                {
                    animationPlayer.CrossFade(AnimationType.Attack,0.3f);
                    this.StartAttackProc();
                }
                this.ChangeStatus(BaseStatus.WaitAttackPlayer);
            }
        }
    }

    /**
     * 対象のプレイヤーをアタックした後に継続するための特殊処理
     */
    override protected void UpdateWaitAttackPlayer()
    {
        // Runs while a swing plays: the enemy keeps turning toward the target. When the attack
        // animation ends, the master re-checks range and either returns to AttackPlayer for
        // another swing or stops and sends a stay event. Other clients always return to
        // AttackPlayer, so the two statuses alternate once per swing until the master reports
        // otherwise.
        PlayerController targetPlayer = this.playerManager.GetPlayerController(this.myParameter.GetTargetPlayerNo());
        if (targetPlayer == null || targetPlayer.isDead())
        {
            // プレイヤーがいなくなったり、やられたらアイドルに戻る
            this.myParameter.ClearTargetPlayerNo();
            this.ChangeStatus(27);
        }
        else
        {
            GameObject player = this.playerManager.GetPlayer(this.myParameter.GetTargetPlayerNo());
            RotateWithSlerp(player.transform.position, this.rotateSpeed);

            // 攻撃モーションを継続するか？
            if (this.animationPlayer.IsPlaying(AnimationType.Attack) == false)
            {
                Point myGrid = this.gridConverter.ConvertGridPosition(transform.position);
                // The additional range is reset before the range check below reads GetAttackRange,
                // so the check uses the range without that addition.
                this.ResetAdditionalRange();

                // 攻撃モーションを継続する
                if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop && this.photonManager.IsMeMasterClient())
                {
                    if (this.IsTargetPlayerInAttackRange(transform.position, myGrid,(int)this.GetAttackRange(), this.GetRangeType(), this.myParameter.GetTargetPlayerNo()) == false)
                    {
                        // 攻撃できなくなったので、移動に戻る
                        this.animationPlayer.CrossFade(AnimationType.Idle, 0.3f);
                        this.ChangeStatus(BaseStatus.Idle);
                        this.OrderUnitToIdle();

                        // Conditional Event
                        photonManager.SendEnemyStayEventToOthers(myNo, this.transform.position.x, this.transform.position.z);

                    }
                    else
                    {
                        this.ChangeStatus(BaseStatus.AttackPlayer);
                        this.OrderIdleUnitToAttackPlayer(this.myParameter.GetTargetPlayerNo());
                    }

                }
                else
                {
                    this.ChangeStatus(BaseStatus.AttackPlayer);
                    this.OrderIdleUnitToAttackPlayer(this.myParameter.GetTargetPlayerNo());
                }


            }

        }
    }

    override protected void UpdateAttackPlayerHeartMachine()
    {
        // Heart-machine attack. Only the master checks occupancy and may retreat. No range check
        // is made here, because range is checked again once the swing finishes.
        if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop && this.photonManager.IsMeMasterClient())
        {
            // 移動する必要があるなら移動する
            Point myGrid = this.gridConverter.ConvertGridPosition(transform.position);

            if (this.WhenSomeoneHad(myGrid, true, true))
                return;
        }

        if (this.animationPlayer.IsBodyPlaying(AnimationType.Attack) == false)
        {
            animationPlayer.CrossFade(AnimationType.Attack,0.3f);
            this.StartAttackProc();
        }
        this.ChangeStatus(BaseStatus.WaitAttackPlayerHeartMachine);
    }

    override protected void UpdateWaitAttackPlayerHeartMachine()
    {
        // A dead or missing heart machine ends the attack before its position is read. That keeps
        // the lookup on the next line from running for a heart that no longer exists.
        if (!this.IsPlayerHeartMachineAlive(this.myParameter.GetTargetHeartNo()))
        {
            this.ChangeStatus(35);
            return;
        }

        var heart       = this.playerHeartMachineManager.GetHeartMachine(this.myParameter.GetTargetHeartNo());
        var heartCenter = heart.transform.position;
        RotateWithSlerp(heartCenter, this.rotateSpeed);
        // 攻撃モーションを継続するか？
        if (this.animationPlayer.IsPlaying(AnimationType.Attack) == false)
        {
            Point myGrid = this.gridConverter.ConvertGridPosition(transform.position);
            this.ResetAdditionalRange();

            // 攻撃モーションを継続する
            if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop && this.photonManager.IsMeMasterClient())
            {
                // Same pattern as the player attack. Out of range means Idle plus a stay event. In
                // range means the next swing, with idle units ordered onto the same heart.
                if (this.IsTargetPlayerHeartMachineInAttackRange(transform.position, myGrid, (int)this.GetAttackRange(), this.GetRangeType(), this.myParameter.GetTargetHeartNo()) == false)
                {
                    // 攻撃できなくなったので、移動に戻る
                    this.animationPlayer.CrossFade(AnimationType.Idle, 0.3f);
                    this.ChangeStatus(BaseStatus.Idle);
                    this.OrderUnitToIdle();

                    // Conditional Event
                    photonManager.SendEnemyStayEventToOthers(myNo, this.transform.position.x, this.transform.position.z);

                }
                else
                {
                    this.ChangeStatus(BaseStatus.AttackPlayerHeartMachine);
                    this.OrderIdleUnitToAttackPlayerHeartMachine(this.myParameter.GetTargetHeartNo());
                }

            }
            else
            {
                this.ChangeStatus(BaseStatus.AttackPlayerHeartMachine);
                this.OrderIdleUnitToAttackPlayerHeartMachine(this.myParameter.GetTargetHeartNo());
            }


        }
    }

    override protected void UpdateAttackPlayerCastle()
    {
       
        // Castle attack. On the master, stay mode clears the target and idles, and a possible
        // retreat is checked before the swing starts.
        if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop && this.photonManager.IsMeMasterClient())
        {

            //停止命令がConsoleから入っていた場合に発生する処理
            if (this.m_aiMode == MultiBattleCharacterController.AIMode.Stay)
            {
                this.myParameter.ClearTargetPlayerNo();
                this.ChangeStatus(BaseStatus.Idle);
                return;
            }

            // 移動する必要があるなら移動する
            Point myGrid = this.gridConverter.ConvertGridPosition(transform.position);

            if (this.WhenSomeoneHad(myGrid, true, true))
                return;
        }

        if (this.animationPlayer.IsBodyPlaying(AnimationType.Attack) == false)
        {
            animationPlayer.CrossFade(AnimationType.Attack,0.3f);
            this.StartAttackProc();
        }
        this.ChangeStatus(BaseStatus.WaitAttackPlayerCastle);
    }

    override protected void UpdateWaitAttackPlayerCastle()
    {
        // Once the player castle is gone, the status changes and no rotation or swing follows.
        if (!this.IsCastleAlive(BattleSide.Player))
        {
            this.ChangeStatus(43);
        }
        else
        {
            Vector3 castlePosition = this.castleManager.GetCastlePosition(BattleSide.Player);
            RotateWithSlerp(castlePosition, this.rotateSpeed);

            // 攻撃モーションを継続するか？
            if (this.animationPlayer.IsPlaying(AnimationType.Attack) == false)
            {
                Point myGrid = this.gridConverter.ConvertGridPosition(transform.position);
                this.ResetAdditionalRange();

                // 攻撃モーションを継続する
                if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop && this.photonManager.IsMeMasterClient())
                {
                    // This range check takes only the position, grid and attack range, with no
                    // range type, unlike the player and heart checks.
                    if (this.IsPlayerCastleInAttackRange(transform.position, myGrid, (int)this.GetAttackRange()) == false)
                    {
                        // 攻撃できなくなったので、移動に戻る
                        this.animationPlayer.CrossFade(AnimationType.Idle, 0.3f);
                        this.ChangeStatus(BaseStatus.Idle);
                        this.OrderUnitToIdle();

                        // Conditional Event
                        photonManager.SendEnemyStayEventToOthers(myNo, this.transform.position.x, this.transform.position.z);

                    }
                    else
                    {
                        this.ChangeStatus(BaseStatus.AttackPlayerCastle);
                        this.OrderIdleUnitToAttackCastle(BattleSide.Player);
                    }
                }
                else
                {
                    this.ChangeStatus(BaseStatus.AttackPlayerCastle);
                    this.OrderIdleUnitToAttackCastle(BattleSide.Player);
                }
            }
        }
    }

    /**
     * 追跡移動状態中の状態を更新する。
     * 
     * 攻撃範囲内にプレイヤーユニットがいることを検知した場合は、
     * 攻撃範囲を更新して、攻撃モードに遷移させる。
     */
    override protected void UpdateTrailSearch()
    {
        // The stay-mode check runs every frame on the master, before the throttle below.
        if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop && this.photonManager.IsMeMasterClient())
        {

            //停止命令がConsoleから入っていた場合に発生する処理
            if (this.m_aiMode == MultiBattleCharacterController.AIMode.Stay)
            {
                this.myParameter.ClearTargetPlayerNo();
                this.ChangeStatus(BaseStatus.Idle);
                this.photonManager.SendEnemyStayEventToOthers(this.myNo, this.transform.position.x, this.transform.position.z);
                return;
            }
        }

        // Throttled check. The counter goes back to 1 after each check and rises by one on the
        // other calls. Example: with trailSearchFrame 5 the counter goes 1,2,3,4 and then reaches
        // 5, so the check runs on every fifth call.
        if (this.trailSearchCount >= this.trailSearchFrame)
        {
            Point currentGrid = this.gridConverter.ConvertGridPosition(transform.position);
            this.trailSearchCount = 1;

            PlayerController targetPlayer = this.playerManager.GetPlayerController(this.myParameter.GetTargetPlayerNo());
            if (targetPlayer == null || targetPlayer.isDead())
            {
                // プレイヤーがいなくなったり、やられたらアイドルに戻る
                this.myParameter.ClearTargetPlayerNo();
                this.ChangeStatus(BaseStatus.Idle);
            }
            else
            {
                if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop && this.photonManager.IsMeMasterClient())
                {
                    // On the master, a target in range switches to AttackPlayer, orders the units
                    // and sends the attack event. Otherwise a new chase grid is requested, but
                    // only when no route search is already running, so searches do not pile up.
                    if (this.IsTargetPlayerInAttackRange(transform.position, this.myParameter.GetGridPosition(), (int)this.GetAttackRange(), this.GetRangeType(), this.myParameter.GetTargetPlayerNo()))
                    {
                        // 攻撃状態に遷移
                        this.ChangeStatus(BaseStatus.AttackPlayer);
                        this.animationPlayer.CrossFade(AnimationType.Idle, 0.17f);
                        this.OrderUnitToAttackPlayer(this.myParameter.GetTargetPlayerNo());
                        this.photonManager.SendAttackPlayerEventToOthers(this.photonManager.GetID(), this.myNo, this.myParameter.GetTargetPlayerNo(), transform.position.x, transform.position.z);
                    }
                    else if (this.isSearchingRoot == false)
                    {
                        Point? nextTarget = this.GetTrailTargetPoint(transform.position, currentGrid, this.myParameter.GetTargetPlayerNo(), this.GetRangeType(), (int)this.GetAttackRange(), BaseController.GameSide.Enemy);
                        if (nextTarget.HasValue)
                        {
                            this.RunMoveToTargetPlayerCharacter(this.myParameter.GetTargetPlayerNo(), nextTarget.Value);
                        }
                    }
                }
            }
        }
        else
        {
            this.trailSearchCount++;
        }
    }

    /**
     * EnemyController#UpdateMove()の差分処理を吸収した、MultiCoop向けの拡張処理
     */
    protected override void UpdateMove(float a_deltaTime, bool a_isTrail = false)
    {
        // 移動する前から対象のグリッドを取得する
        Point currentGrid = this.UpdateGridPosition(transform.position);
        bool isChangeGrid = this.IsChangeGrid(currentGrid);
        // 目的地を目指す
        if(a_isTrail)
        {
            // While trailing, turning stops once the enemy stands in the goal grid, so it does not
            // keep rotating toward a stale arrival point there.
            if(currentGrid!= pGoal)
                RotateWithSlerp(arrivalPosition, this.rotateSpeed);
        }
        else
        {
            RotateWithSlerp(arrivalPosition, this.rotateSpeed);
        }

        // Records the position before the move below.
        trailStartPosition = transform.position;
        this.Move(arrivalPosition, this.GetRunSpeed(), a_deltaTime);

        // The occupancy check runs after the move but uses the grid from before it. A retreat
        // skips arrival handling and re-decision for this frame.
        if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop && this.photonManager.IsMeMasterClient())
        {
            // Conditional Event
            if(WhenSomeoneHad(currentGrid, isChangeGrid))
                return;
        }

        // 今回の移動先と目的地が一致しているか？
        if(transform.position == arrivalPosition)
        {
            // 目的位置に到達している
            bool existsNextRoot = this.ExistsRoot && isSearchingRoot == false;
            // When more route points remain and no search is pending, the next waypoint is taken
            // at once, so the enemy does not stop for a frame between points.
            if (existsNextRoot)
            {
                // Loopの順番を変更して、行動を止めるのを抑制
                this.UpdateArraivalPosition();
            }
            else
            {
                // A master that was trailing goes back to TrailSearch to pick a new target grid.
                // Every other case clears input and idles.
                if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop && this.photonManager.IsMeMasterClient())
                {
                    if (a_isTrail)
                    {
                        this.ChangeStatus(BaseStatus.TrailSearch);
                    }
                    else
                    {
                        this.playerInput.Clear();
                        this.ChangeStatus(BaseStatus.Idle);
                    }
                }
                else
                {
                    this.playerInput.Clear();
                    this.ChangeStatus(BaseStatus.Idle);
                }

                this.animationPlayer.CrossFade(AnimationType.Idle, 0.3f);
            }
        }


        // In a plain move, re-decision happens only when a new grid was entered.
        if (a_isTrail == false)
        {
            // グリッドが切り替わった場合は次の動作を決定する
            if (isChangeGrid)
            {
                this.RunAction();
            }
        }
        else
        {
            // 追跡の場合は、グリッドの切り替えの場合でも、相手の動きにあわせて、経路を再検索する
            // グリッドの切り替え時に判定が走っても、オンライン同期で自分の位置が更新されるので、判定ズレが発生する。
            if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop && this.photonManager.IsMeMasterClient())
            {
                // Re-route throttle for trailing on the master. The counter goes back to 1 after
                // each check and rises otherwise. Example: with searchTargetFrame 4 the counter
                // goes 1,2,3 and then reaches 4, where 4 % 4 is 0 and a check runs. A new route is
                // sent only when the chase grid differs from the stored trail target and no search
                // is running, so an unchanged target does not restart the route.
                if (this.currentStatus == 7 && this.searchTargetFrameCounter % this.searchTargetFrame == 0)
                {
                    Point? nextTarget = this.GetTrailTargetPoint(transform.position, currentGrid, this.myParameter.GetTargetPlayerNo(), this.GetRangeType(), (int)this.GetAttackRange(), BaseController.GameSide.Enemy);
                    if (nextTarget.HasValue && (this.isSearchingRoot == false) && this.myParameter.GetTrailTargetPoint() != nextTarget.Value )
                    {
                        this.RunMoveToTargetPlayerCharacter(this.myParameter.GetTargetPlayerNo(), nextTarget.Value);
                    }
                    this.searchTargetFrameCounter = 1;
                }
                else
                {
                    this.searchTargetFrameCounter++;
                }
            }
        }
    }

    private void SendEnemyCancelTrailEvent(Vector3 position)
    {
        // Skipped when this client is alone in the room, since nobody would receive it.
        if (this.photonManager.IsOnlyMe() == false)
        {
            // 引数情報の作成
            this.photonManager.SendEnemyCancelTrailToOthers(this.myNo, position.x, position.z);
        }
    }

    private void SendEnemyGoBackWardEvent(Point goal, Vector3 position)
    {
        // Sends the retreat goal as grid x/y and the current world position as x/z.
        if (this.photonManager.IsOnlyMe() == false)
        {
            // 引数情報の作成
            this.photonManager.SendEnemyGoBackWardEvent(this.myNo, goal.x, goal.y, position.x, position.z);
        }
    }

    /// <summary>
    /// Receiving side of the go-backward event. It retreats from this client's own current grid and
    /// sends nothing back.
    /// </summary>
    public void MultiGoBackWord(Point goal)
    {
        Point myGrid = this.gridConverter.ConvertGridPosition(transform.position);
        MoveIntterpution(goal, transform.position, myGrid, GameSide.Enemy);
    }

    /**
     * プレイヤー城ダメージ処理のオーバーライド
     * Photonパケットを送る
     */
    override protected void DamagePlayerCastle(int a_damage)
    {
        // Damage is not applied here. On the master an event goes to all clients, and
        // MultiPlayerCastleDamage applies the damage on each. Non-master clients do nothing.
        if (this.photonManager.IsMeMasterClient())
        {
            this.SendDamagePlayerCastleEventToAll(a_damage);
        }
    }
    /**
     * プレイヤー城ダメージイベント送信
     */
    private void SendDamagePlayerCastleEventToAll(int damage)
    {
        // 引数情報の作成
        this.photonManager.SendDamagePlayerCastleEventToAll(this.photonManager.GetID(), myNo, damage);
    }

    /**
     * プレイヤー城ダメージ時マルチによるダメージ処理
     */
    public void MultiPlayerCastleDamage(int damage)
    {
        // Applies the damage straight to the player castle with no master check. Every client that
        // handles the event runs it.
        var playerCastle = castleManager.GetCastleController(BattleSide.Player);
        playerCastle.Damage(damage);
    }

    /**
     * プレイヤーハート爆弾ダメージ処理のオーバーライド
     * Photonパケットを送る
     */
    override protected void DamagePlayerHeartMachine(int a_heartNo, int a_damage)
    {
        // Master only. The sender id and this enemy's number go with the heart number and damage.
        if (this.photonManager.IsMeMasterClient())
            this.SendDamagePlayerHeartMachineEventToMaster(this.photonManager.GetID(), a_heartNo, a_damage);
    }
    /**
     * プレイヤーハート爆弾ダメージイベント送信
     */
    private void SendDamagePlayerHeartMachineEventToMaster(int fromNo, int heartNo, int damage)
    {
        // 引数情報の作成
        this.photonManager.SendDamagePlayerHeartMachineEventToMaster(this.photonManager.GetID(), myNo, heartNo, damage);
    }

    /**
     * プレイヤーハート爆弾ダメージ時マルチによるダメージ処理
     */
    public void MultiPlayerHeartMachineDamage(int heartNo, int damage)
    {
        // A heart that cannot be found is ignored. The damage is credited to this enemy's number.
        var heart = playerHeartMachineManager.GetHeartMachineController(heartNo);
        if(heart != null)
            heart.Damage(damage, myNo);
    }

    /**
     * ハート爆弾建築停止命令
     */
    public void MultiPauseBuildHeartMachine()
    {
        // Pausing the build is followed by showing the weapon again on the enemy side.
        this.PauseBuildHeartMachine();
        SwitchShowWeapon(true,GameSide.Enemy);
    }

	override protected bool DamageProcDead()
    {
        // Sets HP to zero and shows zero in the UI, then reports death. Unlike MultiDie, it does
        // not run DeathProcess.
        this.myParameter.SetCurrentHp(0);
        this.ProcDamageUI(0);
        return true;
    }

    public void MultiDie()
    {
        this.myParameter.SetCurrentHp(0);
        this.ProcDamageUI(0);
        this.DeathProcess();
    }

    /**
    * 毒ダメージ処理のオーバーライド
    * Photonパケット送信
    */
    override protected bool PoisonDamageProc()
    {
        // The base class works out the poison damage and whether it killed. On the master a kill
        // runs MultiDie and sends a death event, otherwise the poison damage and position are
        // sent. Non-master clients only return the base result.
        bool retDead = base.PoisonDamageProc();
        if (this.photonManager.IsMeMasterClient())
        {
            if (retDead)
            {

                this.MultiDie();
                this.photonManager.SendDeadEnemyEventToOthers(this.myNo);
            }
            else
            {
                this.photonManager.SendPosionDamageEnemyToOthers(this.photonManager.GetID(), this.myNo, this.poisonDamage, this.transform.position.x, this.transform.position.z, string.Empty); 
                }

        }
        return retDead;
    }

    /**
    * キャラクタやユニットにダメージを与える処理
    */
    public bool MultiDamageProc(DamageInfoBean bean)
    {
        MultiLog("$$$ MultiDamageProc Start $$$");

        
         // Unit damage is applied and dumped to the log before the character's own HP is touched.
         this.indivUnitManager.MultiProcessDamage(bean.UnitDamage);

         MultiLog("===== MultiEnemyController MultiUnitDamage start =====");
         indivUnitManager.DumpUnitHp();
         MultiLog("===== MultiEnemyController MultiUnitDamage end   =====");
        

        MultiLog("!! myNo:" + myNo + " HP:" + myParameter.GetCurrentHp() + " damage:" + bean.CharacterDamage);

        bool isDead = false;
        // Example: HP 30 and damage 30 give restHp 0, which goes to DamageProcDead and returns
        // true. HP 30 and damage 10 store 20, update the UI and return false.
        int restHp = this.myParameter.GetCurrentHp() - bean.CharacterDamage;

        if(restHp <= 0)
        {
            isDead =  this.DamageProcDead();
            return isDead;
        }
        else
        {
            this.myParameter.SetCurrentHp(restHp);
            this.ProcDamageUI();

            if (this.photonManager.IsMeMasterClient())
            {
                // Only an enemy that is idle or waiting to summon fights back, against the damage
                // source in bean.FromNo, so an enemy busy with another action keeps it.
                if (this.currentStatus == BaseStatus.Idle || this.currentStatus == EnemyStatus.WaitSummon)
                {
                    // 攻撃モードに遷移
                    this.RunAttackTargetPlayerCharacter(bean.FromNo);
                }
            }
            if(isEnableDamageRimColor)
            {
                StartDamageRimColor(GameSide.Enemy);
            }
        }
        MultiLog("$$$ MultiDamageProc end   $$$");

        return isDead;
    }

    /**
     * 復活処理のオーバーライド
     */
    override public void Revive()
    {
        // リスポーン場所を決める。本拠地とも違うならランダムで。
        Point aRespawnGrid = this.GetRespawnGrid();

        // 決めた場所に線プ場する
        SendEnemyReviveEvent(aRespawnGrid);
    }

    private void SendEnemyReviveEvent(Point respawn)
    {
        if (this.photonManager.IsMeMasterClient())
        {
            // The master revives locally first and then sends the grid, so all clients use the
            // same respawn point.
            MultiRevive(respawn);
            this.photonManager.SendEnemyReviveEventToOthers(this.photonManager.GetID(), this.myNo, respawn.x, respawn.y);
        }
    }

    /**
     * 各クライアントが復活Packetを受け取った時に実行する処理。表示だけは先に復活させて、あとから同期する。
     */
    public void MultiRevive(Point respawn)
    {
        // An enemy still in WaitDead finishes its death processing first, so DoRevive always
        // starts from a fully dead enemy.
        if (GetStatus() == BaseStatus.WaitDead)
        {
            ProcDead();
        }

        DoRevive(respawn);
    }

    /**
     * リスポーンまでルートすら計算しないバージョン。
     */
    public void LocalRevive()
    {
        // リスポーン場所を決める。本拠地とも違うならランダムで。
        Point aRespawnGrid = this.GetRespawnGrid();

        // Revives with a grid chosen here and sends no event.
        DoRevive(aRespawnGrid);
    }

    override public bool RunSummon(int a_num)
    {
        // The units are not reserved here. MultiRunSummon does that, and only the master sends the
        // summon event.
        if (CanSummon() == false)
        {
            return false;
        }

        this.SendSummonEvent(a_num);
        return true;
    }

    private void SendSummonEvent(int a_num)
    {
        if (this.photonManager.IsMeMasterClient())
        {
            photonManager.SendEnemySummonEventToAll(this.photonManager.GetID(), this.myNo, a_num);
        }
    }

    public void MultiRunSummon(int a_num)
    {
        // Reserves up to a_num units and stops at the first failure. Example: with a_num 3, if the
        // second reserve fails, one unit is reserved.
        for (int i = 0; i < a_num; i++)
        {
            if (!this.indivUnitManager.MultiReserve())
            {
                break;
            }
        }
    }

    /**
     * プレイヤーハート爆弾への移動(オーバーライド)
     */
    protected override void RunMoveToTargetPlayerHeartMachine(Point a_toPosition)
    {
        // Pattern of the Run* overrides from here on. The master applies the Do* step locally,
        // then sends the target grid x/y and its current x/z. Non-master clients do nothing and
        // wait for the event.
        if (this.photonManager.IsMeMasterClient())
        {
            DoMoveToTarget(a_toPosition,true);
            photonManager.SendMoveToPlayerHeartMachineEventToOthers(photonManager.GetID(), myNo,a_toPosition.x,a_toPosition.y, transform.position.x,transform.position.z);
        }
    }

    /**
     * プレイヤーハート爆弾への攻撃(オーバーライド)
     */
    protected override void RunAttackTargetPlayerHeartMachine(int a_heartNo)
    {
        if (this.photonManager.IsMeMasterClient())
        {
            DoAttackTargetPlayerHeartMachine(a_heartNo);
            photonManager.SendAttackPlayerHeartMachineEventToOthers(photonManager.GetID(), myNo, a_heartNo, transform.position.x, transform.position.z);
        }
    }

    /**
     * 対象のプレイヤーキャラクター目指して進む
     */
    protected override void RunMoveToTargetPlayerCharacter(int a_playerNo, Point a_toPosition)
    {
        if (this.photonManager.IsMeMasterClient())
        {
            // A successful move sends a trail event. A failed one sends a stay event instead, so
            // the other clients do not keep an old chase going.
            if (DoMoveToTargetPlayerCharacter(a_playerNo, a_toPosition, true))
            {
                photonManager.SendTrailPlayerEventToOthers(photonManager.GetID(), myNo, a_playerNo, a_toPosition.x,a_toPosition.y, transform.position.x, transform.position.z);
            }
            else
            {
                photonManager.SendEnemyStayEventToOthers(this.myNo, transform.position.x, transform.position.z);

            }
        }
    }

    /**
     * プレイヤーキャラクターを攻撃する
     */
    override protected void RunAttackTargetPlayerCharacter(int a_playerNo)
    {
        if (this.photonManager.IsMeMasterClient())
        {
            DoAttackTargetPlayerCharacter(a_playerNo);
            photonManager.SendAttackPlayerEventToOthers(photonManager.GetID(), myNo, a_playerNo, transform.position.x, transform.position.z);
        }
    }

    override protected void RunMoveToCenterForStay()
    {
        // This one is not limited to the master and sends to all. The event carries the client id
        // and position but no enemy number.
        photonManager.SendEnemyMoveToCenterForStayToAll(photonManager.GetID(), transform.position.x, transform.position.z);
    }

    /**
     * 対象のプレイヤー城跡地に向かう
     */
    protected override void RunMoveToTargetPlayerCastle(Point a_toPosition)
    {
        if (this.photonManager.IsMeMasterClient())
        {
            DoMoveToTarget(a_toPosition,true);
            photonManager.SendMoveToPlayerCastleEventToOthers(photonManager.GetID(), myNo,a_toPosition.x,a_toPosition.y,transform.position.x,transform.position.z);
        }
    }

    /**
     * 対象のプレイヤー城跡地を攻撃する
     */
    protected override void RunAttackTargetPlayerCastle()
    {
        if (this.photonManager.IsMeMasterClient())
        {
            DoAttackTargetPlayerCastle();
            photonManager.SendAttackPlayerCastleEventToOthers(photonManager.GetID(), myNo, transform.position.x, transform.position.z);
        }
    }

    /**
     * 対象のハート目指して進む
     */
    protected override void RunMoveToTargetHeart(Point a_toPosition)
    {
        if (this.photonManager.IsMeMasterClient())
		{
			DoMoveToTarget(a_toPosition,true);
            photonManager.SendMoveToStrayHeartEventToOthers(photonManager.GetID(), myNo,a_toPosition.x,a_toPosition.y,transform.position.x,transform.position.z);
        }
    }

    /**
     * ハートを建築する
     */
    protected override void RunBuildTargetHeart(Point a_haertGrid)
    {
        if (this.photonManager.IsMeMasterClient())
        {
            // The build event is sent only when the build actually started. It carries the master
            // client id instead of GetID.
            if (DoBuildTargetHeart(a_haertGrid, false))
            {
                photonManager.SendEnemyBuildStrayHeartEventToOthers(myNo,photonManager.GetMasterClientID(),a_haertGrid.x,a_haertGrid.y,transform.position.x,transform.position.z);
            }
        }
    }


    /**
     * 建築モードを中止させる。
     */
    protected override void CancelBuildHeartMachine()
    {
        if (this.photonManager.IsMeMasterClient())
        {
            // The master cancels and tells the others. Other clients only stop the building effect
            // and leave the build state to the master's event.
            base.CancelBuildHeartMachine();
            this.photonManager.SendPauseBuildHeartEventToOthers(this.myNo, 1);
        }
        else
        {
            StopPlayerBuildingEffect();
        }
    }

    override protected void CounterAttack(int fromParentNo)
    {
        // Goes through the master-only attack override, so only the master counterattacks and the
        // others follow its event.
        this.RunAttackTargetPlayerCharacter(fromParentNo);
    }

    override protected void RunMoveToTargetPatrolPoint(Point a_toPosition)
    {
        if (this.photonManager.IsMeMasterClient())
        {
            DoMoveToTarget(a_toPosition, true);
            photonManager.SendEnemyMoveToTargetPatrolPointToOthers(photonManager.GetID(), myNo, a_toPosition.x, a_toPosition.y, transform.position.x, transform.position.z);
        }
    }

    override protected void RunMoveToTargetCharacterForDefence(Point a_toPosition)
    {
        if (this.photonManager.IsMeMasterClient())
        {
            DoMoveToTarget(a_toPosition, true);
            photonManager.SendEnemyMoveToTargetCharacterForDefenceToOthers(photonManager.GetID(), myNo, a_toPosition.x, a_toPosition.y, transform.position.x, transform.position.z);
        }
    }

    override protected void RunMoveToTargetStartGrid(Point a_toPosition)
    {
        if (this.photonManager.IsMeMasterClient())
        {
            DoMoveToTarget(a_toPosition, true);
            photonManager.SendEnemyMoveToTargetStartGridToOthers(photonManager.GetID(), myNo, a_toPosition.x, a_toPosition.y, transform.position.x, transform.position.z);
        }
    }

    private void MultiLog(string message)
    {
        if (this.isEnableMultiLog)
        {
            // Messages go to BattleConsole as warnings, with true passed as the second argument.
            BattleConsole.LogWarning(message, true);
        }
    }

    /**
    * スキル発動
    */
    public void MultiOpenSkill()
    {
        // Applies a skill start received from the network. The crossfade into the skill animation
        // uses rotateTime as its fade length.
        this.ChangeStatus(BaseStatus.OpenSkill);
        DoCommonSkillProc(BaseController.GameSide.Enemy);
        animationPlayer.CrossFade(AnimationType.Skill,rotateTime);
    }

    /**
     * スキル発動後、移動するとき
     */
    public void MultiMoveAfterOpenSkill(TouchType type, Point goal, bool isSync)
    {
        // A skill still in its opening status is ended first, so the move below does not run on
        // top of it.
        if (BaseStatus.IsOpeningSkill(currentStatus))
        {
            ChangeStatus(BaseStatus.Idle);
            FinishSkillProc();
        }
        MultiMove(type,goal);
    }

    public void MultiMove(TouchType type, Point goal)
    {
        // Movement itself is handed to multiBattleCharacterController.
        multiBattleCharacterController.MultiMove(type, goal);
    }

    /*
     * 敵に対する攻撃
     */
    public void MultiRunAttackEnemy(int enemyNo)
    {
        // The tap handlers below replay a player-style action from the enemy's current position.
        DoTapEnemyEventBase02(transform.position, enemyNo);
    }

    /**
     * 敵城を攻撃する
     */
    public void MultiTapEnemyCastle()
    {
        DoTapEnemyCastleEventBase02(transform.position);
    }

  /**
     * ハートを攻撃する
     */
    public void MultiTapStrayHeart(Point tapPoint, Point myGrid, TouchType type)
    {
        DoTapStrayHeartEventBase01(transform.position, tapPoint, myGrid, type);
    }

	/**
     * ハートを攻撃する
     */
    public void MultiTapHeartMachine(int heartNo)
    {
        // This enemy's grid is worked out here because the heart-machine handler needs it along
        // with the position.
        Point aMyGrid = this.gridConverter.ConvertGridPosition(transform.position);
        DoTapHeartMachineEventBase02(transform.position, aMyGrid, heartNo);
    }

    /// <summary>
    /// These overrides have empty bodies, so the base skill power and skill damage steps do not run
    /// for this enemy.
    /// </summary>
    protected override void SkillPowerProc()
    {
    }

    protected override void DoSkillDamageEvent01(int playerNo)
	{
	}

	protected override void DoSkillDamageEnvet02(CharacterSkill charaSkill, List<int> targetList)
	{
	}

    protected override void DoSkillDamageEvent03(CharacterSkill charaSkill)
    {
    }

}
