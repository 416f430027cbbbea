/*
 * Drives the player-side character in a single-player battle. Touch input sets a tap state that
 * lasts one frame. Tap and attack events from the base controller pass through optional
 * operationForcing checks before reaching the matching base handlers. DoUpdate runs a per-frame
 * state machine over currentStatus that covers moving, trailing, attacking, building, skills,
 * death and pandora box opening. LateUpdate consumes at most one queued touch per frame to start
 * or redirect movement, and only when no route search is cooling down. Flags set when building,
 * box opening or swing sounds start are read by ChangeStateCommonProc, which undoes that action
 * when the status moves away.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// プレイヤー（シングル戦）
/// </summary>
public class SinglePlayerController : PlayerController
{
    #region

    /// <summary>
    /// Read from sceneBattle on every access. Every check in this class treats null as "no
    /// restriction", so taps, skills, summons and character changes all pass when no forcing object
    /// is set.
    /// </summary>
    public OperationForcing operationForcing
    {
        get
        {
            // Because nothing is cached, a forcing object that sceneBattle sets or clears
            // mid-battle takes effect on the next tap.
            return sceneBattle.operationForcing;
        }
    }

    /// <summary>
    /// Runs as a Unity coroutine. Init and every event subscription happen only after the input
    /// component is found, so no tap, attack or skill handler in this class can run before
    /// playerInput is assigned.
    /// </summary>
    private IEnumerator Start()
    {
        // Init for NetworkInstance.
        this.playerInput = this.GetComponent<SinglePlayerInput>();
        // Polls once per frame until the SinglePlayerInput component exists. The loop yields, so
        // other objects keep updating while it waits.
        while (this.playerInput == null)
        {
            this.playerInput = this.GetComponent<SinglePlayerInput>();
            yield return 0;
        }

        // Common init
        Init();

        // Regist self event handler
        RegistTapEventHandler();
        // Registration here and below uses +=, so each handler is added to whatever the base
        // controller already has on these events.
        RegistAttackEventHandler();

        // Regist Event
        this.ProcChangeCurrentPlayer += DoProcChangeCurrentPlayer;

        // Regist skill Event
        this.OpenSkillEvent += DoOpenSkillEvent;

        // The three skill damage events differ by target: a single enemy number, an explicit list
        // of enemy numbers, or every enemy the manager knows.
        this.SkillDamageEvent01 += DoSkillDamageEvent01;
        this.SkillDamageEvent02 += DoSkillDamageEnvet02;
        this.SkillDamageEvent03 += DoSkillDamageEvent03;

        // Skill 009's camera work is routed here, and the handler zooms the view out.
        this.DoSkill009CameraWork += DoSkill009CameraWorkProc;

        // This is a plain assignment rather than +=. It replaces any delegate
        // multiBattleCharacterController held before, so character and unit damage for this player
        // goes only through ApplyDamage below.
        multiBattleCharacterController.ApplyDamage = this.ApplyDamage;

        yield return null;
    }

    /// <summary>
    /// Each target kind has three tap events. Each handler below checks operationForcing and then
    /// forwards the same arguments to the matching ...Base method.
    /// </summary>
    private void RegistTapEventHandler()
    {
        this.TapMapEvent01 += DoTapMapEvent01;
        this.TapMapEvent02 += DoTapMapEvent02;
        this.TapMapEvent03 += DoTapMapEvent03;

        this.TapHeartMachineEvent01 += DoTapHeartMachineEvent01;
        this.TapHeartMachineEvent02 += DoTapHeartMachineEvent02;
        this.TapHeartMachineEvent03 += DoTapHeartMachineEvent03;

        this.TapStrayHeartEvent01 += DoTapStrayHeartEvent01;
        this.TapStrayHeartEvent02 += DoTapStrayHeartEvent02;
        this.TapStrayHeartEvent03 += DoTapStrayHeartEvent03;

        this.TapEnemyEvent01 += DoTapEnemyEvent01;
        this.TapEnemyEvent02 += DoTapEnemyEvent02;
        this.TapEnemyEvent03 += DoTapEnemyEvent03;

        this.TapEnemyCastleEvent01 += DoTapEnemyCastleEvent01;
        this.TapEnemyCastleEvent02 += DoTapEnemyCastleEvent02;
        this.TapEnemyCastleEvent03 += DoTapEnemyCastleEvent03;
    }

    /// <summary>
    /// These fire when an attack lands. Enemy damage is delegated to
    /// multiBattleCharacterController, while castle and heart machine damage is computed locally.
    /// </summary>
    private void RegistAttackEventHandler()
    {
        this.AttackEventToEnemy += DoAttackEventToEnemy;
        this.AttackEventToCastle += DoAttackEventToCastle;
        this.AttackEventToHeartMachine += DoAttackEventToHeartMachine;
    }

    /// <summary>
    /// ダブルタップで索敵。
    /// </summary>
    public override void DoubleTap()
    {
        // While GameConst.DEBUG_OPERATE_ENEMY is set, taps on this character are ignored entirely.
        if (!GameConst.DEBUG_OPERATE_ENEMY)
        {
            // The position comes from the last entry of Input.touches. DoUpdate clears touchType
            // and isTouched at the end of every frame, so this tap state is visible only for the
            // current frame.
            Touch touch = Input.touches[Input.touchCount - 1];
            touchPosition = touch.position;
            touchType = TouchType.Double;
            isTouched = true;

            TapProc();
        }
    }

    /// <summary>
    /// シングルタップ
    /// </summary>
    public override void SingleTap(Vector2 pos)
    {
        if (!GameConst.DEBUG_OPERATE_ENEMY)
        {
            // Identical to DoubleTap apart from the touch type. The pos argument is not read; the
            // most recent touch position is used instead.
            Touch touch = Input.touches[Input.touchCount - 1];
            touchPosition = touch.position;
            touchType = TouchType.Single;
            isTouched = true;

            TapProc();
        }
    }

    public override void LongTap()
    {
        // A long tap tries to open a pandora box. It returns early in this order: forcing forbids
        // "other" operations, the map has no pandora grid, a box is already being opened, or the
        // character is moving.
        if (operationForcing != null && !operationForcing.IsValidOther())
        {
            return;
        }

        if (gridMap.PandoraGrid == null)
        {
            return;
        }

        if (currentStatus == (int)Status.OPENING_PANDORA_BOX_SKILL || BaseStatus.IsMoving(currentStatus))
        {
            return;
        }

        // On success commonFlagStartOpening is set. ChangeStateCommonProc uses it to cancel the
        // opening if the status leaves OPENING_PANDORA_BOX_SKILL before pandoraBoxManager reports
        // the box finished.
        if (OpenPandoraBox(base.transform.position, gridConverter.ConvertGridPosition(transform.position), GameSide.Player))
        {
            commonFlagStartOpening = true;
            ProcStartOpenPandora();
            ChangeStatus((int)Status.OPENING_PANDORA_BOX_SKILL);
        }
    }
    #endregion

    #region Tap event


    /// <summary>
    /// Map tap, first variant. Forcing can veto the tap by grid before any effect is shown.
    /// </summary>
    protected void DoTapMapEvent01(Vector3 position, Point tapPoint, Point myGrid, TouchType type)
    {
        // operationForcingチェック:始
        if (operationForcing != null && !operationForcing.IsValidFieldTap(tapPoint))
        {
            return;
        }
        // operationForcingチェック:終

        StartEffectTap(false, gridConverter.ConvertPosition(tapPoint));

        // The tap effect has already started, so it appears even when the tap goes no further.
        // While the character attacks something on the enemy side, a single tap stops here and
        // only other tap types reach the base handler.
        if (!BaseStatus.IsAttackingEnemySide(currentStatus) || type != TouchType.Single)
        {
            DoTapMapEventBase01(position, tapPoint, myGrid, type);
        }
    }

    /// <summary>
    /// Same flow as DoTapMapEvent01 but forwards to DoTapMapEventBase02.
    /// </summary>
    protected void DoTapMapEvent02(Vector3 position, Point tapPoint, Point myGrid, TouchType type)
    {
        // operationForcingチェック:始
        if (operationForcing != null && !operationForcing.IsValidFieldTap(tapPoint))
        {
            return;
        }
        // operationForcingチェック:終

        StartEffectTap(false, gridConverter.ConvertPosition(tapPoint));

        if (!BaseStatus.IsAttackingEnemySide(currentStatus) || type != TouchType.Single)
        {
            DoTapMapEventBase02(position, tapPoint, myGrid, type);
        }
    }

    /// <summary>
    /// Map tap, third variant. It receives a raw input vector instead of the character's grid.
    /// </summary>
    protected void DoTapMapEvent03(Vector3 position, Point tapPoint, Vector3 input, TouchType type)
    {
        // operationForcingチェック:始
        if (operationForcing != null)
        {
            // Uses the private IsValidFieldTap rather than operationForcing.IsValidFieldTap
            // directly. The private check also accepts a tap from which a forced enemy, heart
            // machine or castle is in range, and any tap when "other" operations are allowed.
            if (!IsValidFieldTap(tapPoint))
            {
                BattleConsole.LogWarning("IsValidFieldTap(tapPoint) == false.", true);
                return;
            }

            BattleConsole.LogWarning("DoTapMapEvent03 operationForcing.OnTap()", true);
        }
        // operationForcingチェック:終

        StartEffectTap(true, gridConverter.ConvertPosition(tapPoint));

        // Unlike variants 01 and 02, the tap effect is started with true. The filter on single
        // taps during enemy-side attacks is the same.
        if (!BaseStatus.IsAttackingEnemySide(currentStatus) || type != TouchType.Single)
        {
            DoTapMapEventBase03(position, tapPoint, input, type);
        }
    }

    /// <summary>
    /// Heart machine taps are validated against the tapped machine's number.
    /// </summary>
    protected void DoTapHeartMachineEvent01(Vector3 position, int heartNo)
    {
        // operationForcingチェック:始
        if (operationForcing != null && !operationForcing.IsValidEnemyHeartTap(heartNo))
        {
            return;
        }
        // operationForcingチェック:終

        DoTapHeartMachineEventBase01(position, heartNo);
    }

    /// <summary>
    /// Same check as the first variant, with the character's grid passed through to the base
    /// handler.
    /// </summary>
    protected void DoTapHeartMachineEvent02(Vector3 position, Point myGrid, int heartNo)
    {
        // operationForcingチェック:始
        if (operationForcing != null && !operationForcing.IsValidEnemyHeartTap(heartNo))
        {
            return;
        }
        // operationForcingチェック:終

        DoTapHeartMachineEventBase02(position, myGrid, heartNo);
    }

    /// <summary>
    /// This variant receives a grid instead of a machine number. The id of the machine on tapPoint
    /// is looked up first, and that id is what forcing validates.
    /// </summary>
    protected void DoTapHeartMachineEvent03(Vector3 position, Point tapPoint, Point myGrid, int range, WeaponParameter.RangeType rangeType)
    {
        // operationForcingチェック:始
        if (operationForcing != null)
        {
            int heartMachineNo = sceneBattle.Get<EnemysHeartMachineManager>()
                .GetHeartMachinesIdOnGridPosition(tapPoint);
            if (!operationForcing.IsValidEnemyHeartTap(heartMachineNo))
            {
                return;
            }
        }
        // operationForcingチェック:終

        DoTapHeartMachineEventBase03(position, tapPoint, myGrid, range, rangeType);
    }

    /// <summary>
    /// Stray heart taps are validated by the tapped grid.
    /// </summary>
    protected void DoTapStrayHeartEvent01(Vector3 position, Point tapPoint, Point myGrid, TouchType type)
    {
        // operationForcingチェック:始
        if (operationForcing != null && !operationForcing.IsValidStrayHeartTap(tapPoint))
        {
            return;
        }
        // operationForcingチェック:終

        DoTapStrayHeartEventBase01(position, tapPoint, myGrid, type);
    }

    /// <summary>
    /// ハートを取るために移動をする
    /// </summary>
    protected void DoTapStrayHeartEvent02(Vector3 position, Point tapPoint, Point myGrid)
    {
        // operationForcingチェック:始
        if (operationForcing != null)
        {
            // Same validation as the other stray heart variants, but both outcomes are also
            // written to BattleConsole.
            if (!operationForcing.IsValidStrayHeartTap(tapPoint))
            {
                BattleConsole.LogWarning("operationForcing.IsValidStrayHeartTap(tapPoint) == false.", true);
                return;
            }

            BattleConsole.LogWarning("DoTapStrayHeartEvent02 OnStrayHeartTap().", true);
        }
        // operationForcingチェック:終

        DoTapStrayHeartEventBase02(position, tapPoint, myGrid);
    }

    /// <summary>
    /// Third stray heart variant: grid check, then forward.
    /// </summary>
    protected void DoTapStrayHeartEvent03(Vector3 position, Point tapPoint, Point myGrid)
    {
        // operationForcingチェック:始
        if (operationForcing != null && !operationForcing.IsValidStrayHeartTap(tapPoint))
        {
            return;
        }
        // operationForcingチェック:終

        DoTapStrayHeartEventBase03(position, tapPoint, myGrid);
    }

    /// <summary>
    /// Enemy taps are validated by enemy number in all three variants.
    /// </summary>
    protected void DoTapEnemyEvent01(Vector3 position, int enemyNo)
    {
        // operationForcingチェック:始
        if (operationForcing != null && !operationForcing.IsValidEnemyTap(enemyNo))
        {
            return;
        }
        // operationForcingチェック:終

        DoTapEnemyEventBase01(position, enemyNo);
    }

    protected void DoTapEnemyEvent02(Vector3 position, int enemyNo)
    {
        // operationForcingチェック:始
        if (operationForcing != null && !operationForcing.IsValidEnemyTap(enemyNo))
        {
            return;
        }
        // operationForcingチェック:終

        DoTapEnemyEventBase02(position, enemyNo);
    }

    /// <summary>
    /// The range argument is only forwarded; forcing looks at the enemy number alone.
    /// </summary>
    protected void DoTapEnemyEvent03(Vector3 position, Point myGrid, int enemyNo, int range)
    {
        // operationForcingチェック:始
        if (operationForcing != null && !operationForcing.IsValidEnemyTap(enemyNo))
        {
            return;
        }
        // operationForcingチェック:終

        DoTapEnemyEventBase03(position, myGrid, enemyNo, range);
    }

    /// <summary>
    /// Castle taps pass IsValidCastleTap, which takes no argument, so forcing either allows or
    /// blocks castle taps as a whole.
    /// </summary>
    protected void DoTapEnemyCastleEvent01(Vector3 position)
    {
        // operationForcingチェック:始
        if (operationForcing != null && !operationForcing.IsValidCastleTap())
        {
            return;
        }
        // operationForcingチェック:終

        DoTapEnemyCastleEventBase01(position);
    }

    protected void DoTapEnemyCastleEvent02(Vector3 position)
    {
        // operationForcingチェック:始
        if (operationForcing != null && !operationForcing.IsValidCastleTap())
        {
            return;
        }
        // operationForcingチェック:終

        DoTapEnemyCastleEventBase02(position);
    }

    protected void DoTapEnemyCastleEvent03(Vector3 position, Point tapPoint, Point myGrid)
    {
        // operationForcingチェック:始
        if (operationForcing != null && !operationForcing.IsValidCastleTap())
        {
            return;
        }
        // operationForcingチェック:終

        DoTapEnemyCastleEventBase03(position, tapPoint, myGrid);
    }

    #endregion

    #region update

    /// <summary>
    /// Per-frame logic. It refreshes the action icons, runs interrupted-action cleanup, then the
    /// status switch. After that it ticks the route search cool-down, clears this frame's tap state
    /// and ends the weapon trail once no attack animation plays.
    /// </summary>
    protected override void DoUpdate(float deltaTime)
    {
        // One icon state feeds both the per-player damage icon and, for the current player only,
        // the large action icon.
        ScreenBattle.ActionIconEnum actionIconState = GetCurrentActionIconState();

        //自分の状態をアイコンで表して呉れる。
        screenBattle.ChangeBattleDamageIconStatus(myNo, actionIconState);

        // Only the character the user currently controls drives the shared current-action icon.
        if (IsCurrentPlayer())
        {
            // カレントプレイヤーの状態(攻撃アイコン)表示
            screenBattle.ChangeCurrentActionIconSprite(actionIconState);
        }

        // ステート変更時の共通処理.
        ChangeStateCommonProc();

        // ChangeStateCommonProc has already run at this point. Cleanup for an interrupted build,
        // box opening or swing sound therefore happens before the new status is handled below.
        if (isAttackRangeCircle)
        {
            DrawAttackRangeCircle();
        }

        // Each case handles one frame of its status. A break inside a case ends only that status's
        // work; the search breaker and tap reset after the switch still run.
        switch (currentStatus)
        {
            // 停止状態.
            case (int)BaseStatus.Idle:
            {
                // Reservations come first: a pending build, then a pending heart machine attack.
                // Either one changes the status and skips this frame's enemy search.
                Point currentPoint = gridConverter.ConvertGridPosition(base.transform.position);

                // ハートマシンを建設状態にする予約があったら、新しい状態に遷移する
                if (StartReservedHeartMachineBuild(transform.position, currentPoint))
                {
                    break;
                }

                // ハートマシンを攻撃状態にする予約があったら、新しい状態に遷移する
                if (StartReservedHeartMachineAttack(transform.position, currentPoint))
                {
                    break;
                }

                // Search is time-based. searchEnemyTimer accumulates deltaTime, RunAction runs
                // once the timer reaches searchEnemyTimeSpan, and the timer restarts at 0. With a
                // span of 0.5 and deltaTime 0.1, an idle character searches about every fifth
                // frame.
                if (searchEnemyTimer >= searchEnemyTimeSpan)
                {
                    currentAction = RunAction();
                    searchEnemyTimer = 0;
                }
                else
                {
                    searchEnemyTimer += deltaTime;
                }
                break;
            }
            // 通常移動(到着後stop状態に移行する).
            case (int)BaseStatus.Move:
            {
                // Turn toward arrivalPosition, then step toward it. The grid is recomputed from
                // the new transform, so the checks below see the grid just entered.
                RotateWithSlerp(arrivalPosition, rotateSpeed);

                base.Move(arrivalPosition, GetRunSpeed(), deltaTime);

                // プレイヤーのグリッド座標更新.
                Point tempGrid = UpdateGridPosition(base.transform.position);

                // isChange is true only on the frame the character crosses into a different grid.
                bool isChange = IsChangeGrid(tempGrid);

                // Only the current player reports its position to the chaser. The other party
                // members move without sending.
                if (IsCurrentPlayer())
                {
                    // チェイサーに座標送信.
                    SendPositionToChaser(base.transform.position);
                }

                // 割り込み処理.
                if (IsSomeoneOnGridFromPlayerSide(tempGrid, pGoal))
                {
                    // If another player-side character holds this grid (pGoal is passed too), the
                    // character escapes toward a grid chosen from its position and previous grid.
                    // The rest of the frame is then skipped.
                    Point tGrid = GetTargetGridForEscape(base.transform.position,
                        baseParam.GetPrevGridPosition(), GameSide.Player);
                    MoveIntterpution(tGrid, base.transform.position, tempGrid, GameSide.Player);
                    break;
                }

                // Only normal Move can stop to attack, and only on a grid change while
                // isEnableAttackFromGridCenter is set. ForceMove below has no such check, so a
                // double-tap move runs to its goal without engaging.
                if (isChange && isEnableAttackFromGridCenter
                    && SetAttackTarget(base.transform.position, tempGrid))
                {
                    break;
                }

                // Reached only when neither an interruption nor an attack took over this frame.
                ProcCharacterArrivedRoutePoint();
                break;
            }
            // Forced movement is the same as Move but without the attack-on-arrival check.
            case (int)BaseStatus.ForceMove:
            {
                // 移動回転.
                RotateWithSlerp(arrivalPosition, rotateSpeed);

                // 通常移動.
                Move(arrivalPosition, GetRunSpeed(), deltaTime);

                // プレイヤーのグリッド座標更新.
                Point tempGrid = UpdateGridPosition(base.transform.position);

                // isChange is computed as in Move but is not read in this case.
                bool isChange = IsChangeGrid(tempGrid);

                if (IsCurrentPlayer())
                {
                    // チェイサーに座標送信.
                    SendPositionToChaser(base.transform.position);
                }

                // 割り込み処理.
                if (IsSomeoneOnGridFromPlayerSide(tempGrid, pGoal))
                {
                    Point tGrid = GetTargetGridForEscape(base.transform.position,
                        baseParam.GetPrevGridPosition(), GameSide.Player);
                    MoveIntterpution(tGrid, base.transform.position, tempGrid, GameSide.Player);
                    break;
                }

                // Route point arrival is handled only after the interruption check.
                ProcCharacterArrivedRoutePoint();
                break;
            }
            // 割り込み移動(二段移動).
            case (int)BaseStatus.GoBackward:
            {
                // 移動回転.
                RotateWithSlerp(goBackwardPosition, rotateSpeed * 1.5f);

                // 通常移動.
                Move(goBackwardPosition, GetRunSpeed(), deltaTime);

                // チェイサーに座標送信.
                if (IsCurrentPlayer())
                {
                    // Position is sent every frame of the retreat, not only on arrival.
                    SendPositionToChaser(base.transform.position);
                }

                // Arrival is an exact Vector3 equality with goBackwardPosition. Until it holds,
                // the character only turns and moves.
                if (base.transform.position == goBackwardPosition)
                {
                    // プレイヤーのグリッド座標更新.
                    Point tempGrid = gridConverter.ConvertGridPosition(base.transform.position);

                    // 割り込み処理.
                    if (IsSomeoneOnGridFromPlayerSide(tempGrid, pGoal))
                    {
                        Point tGrid = GetTargetGridForEscape(base.transform.position,
                            baseParam.GetPrevGridPosition(), GameSide.Player);
                        MoveIntterpution(tGrid, base.transform.position, tempGrid, GameSide.Player);
                        // If the retreat lands on an occupied grid, another escape starts instead
                        // of going idle.
                        break;
                    }

                    // The retreat ends in Idle with a 0.3 second cross-fade.
                    ChangeStatus((int)BaseStatus.Idle);

                    // Play Idle.
                    animationPlayer.CrossFade(AnimationType.Idle, 0.3f);
                }

                break;
            }
            // 移動からgridMove状態.
            case (int)BaseStatus.MoveToCenterForAttackEnemy:
            case (int)BaseStatus.MoveToCenterForAttackCastle:
            case (int)BaseStatus.MoveToCenterForStay:
            case (int)BaseStatus.MoveToCenterForAttackEnemyHeartMachine:
            case (int)BaseStatus.MoveToCenterForBuildHeartMachine:
            // All these MoveToCenter... statuses share one handler: turn at twice rotateSpeed
            // toward centerGridPosition and move there. Arrival is again an exact position match.
            case (int)BaseStatus.MoveToCenterForChangedSide:
            {
                // 移動回転.
                RotateWithSlerp(centerGridPosition, rotateSpeed * 2.0f);

                // 移動処理.
                Move(centerGridPosition, GetRunSpeed(), deltaTime);

                // チェイサーに座標送信.
                if (IsCurrentPlayer())
                {
                    // Chaser updates continue while centering.
                    SendPositionToChaser(base.transform.position);
                }

                // The occupancy check is done only once, on arrival at the center.
                if (base.transform.position == centerGridPosition)
                {
                    // プレイヤーのグリッド座標更新.
                    Point tempGrid = gridConverter.ConvertGridPosition(base.transform.position);

                    // 割り込み処理.
                    if (IsSomeoneOnGridFromPlayerSide(tempGrid, pGoal))
                    {
                        Point tGrid = GetTargetGridForEscape(base.transform.position,
                            baseParam.GetPrevGridPosition(), GameSide.Player);
                        MoveIntterpution(tGrid, base.transform.position, tempGrid, GameSide.Player);
                        // An occupied center grid starts an escape instead of settling.
                        break;
                    }


                    // Settled: go idle, play Idle, then order the units.
                    ChangeStatus((int)BaseStatus.Idle);
                    // Play Idle.
                    animationPlayer.CrossFade(AnimationType.Idle, 0.3f);

                    // After recentering, units are ordered to move with the current grid as both
                    // start and goal.
                    OrderPlayerUnitToMove(tempGrid, tempGrid, TouchType.Single);
                }

                break;
            }
            // 敵に攻撃(開始).
            case (int)BaseStatus.AttackEnemy:
            {
                // AttackEnemy starts one swing. It is entered from RunAttackEnemy, from
                // counterattacks, and back from WaitAttackEnemy after each swing.
                Point current = gridConverter.ConvertGridPosition(base.transform.position);

                EnemyController enemyController =
                    enemyManager.GetEnemyController(myParameter.GetTargetEnemyNo());

                // A missing or dead target ends the attack. The target number and the target
                // marker effect are cleared and the character idles.
                if (enemyController == null || enemyController.isDead())
                {
                    myParameter.ClearTargetEnemyNo();
                    ChangeStatus((int)BaseStatus.Idle);
                    ClearTargetEffect();
                    break;
                }

                // 割り込み処理.
                if (IsSomeoneOnGridFromPlayerSide(current, pGoal, true))
                {
                    // The occupancy check here passes a third argument of true, unlike the
                    // movement states.
                    Point tGrid = GetTargetGridForEscape(base.transform.position,
                        baseParam.GetPrevGridPosition(), GameSide.Player);
                    MoveIntterpution(tGrid, base.transform.position, current, GameSide.Player);
                    break;
                }

                // Range is measured from the character's current grid with the weapon range cast
                // to int.
                bool enemyPermission = IsTargetEnemyInAttackRange(base.transform.position, current, (int) GetAttackRange(),
                    GetRangeType(), myParameter.GetTargetEnemyNo());

                // Only an enemy still in range gets a swing; otherwise the character idles.
                if (enemyPermission)
                {
                    GameObject enemyObj = enemyManager.GetEnemy(myParameter.GetTargetEnemyNo());
                    // arrivalPosition is set to the enemy's current position.
                    arrivalPosition = enemyObj.transform.position;

                    // The swing and StartAttackProc start only if the attack body animation is not
                    // already playing. Re-entering AttackEnemy therefore never restarts a swing in
                    // progress.
                    if (!animationPlayer.IsBodyPlaying(AnimationType.Attack))
                    {
                        animationPlayer.CrossFade(AnimationType.Attack, 0.3f);
                        StartAttackProc();
                    }

                    // WaitAttackEnemy then watches the swing and decides whether to attack again.
                    ChangeStatus((int)BaseStatus.WaitAttackEnemy);
                }
                else
                {
                    // Out of range: the character stands idle and the attacking units are told to
                    // idle too, rather than chase.
                    ChangeStatus((int)BaseStatus.Idle);
                    animationPlayer.CrossFade(AnimationType.Idle, 0.3f);

                    // 攻撃対象に動いて欲しくないので射程外での攻撃待機となる
                    OrderAttackingEnemyUnitToIdle();
                    ClearTargetEffect();
                }

                break;
            }
            // 城に攻撃(開始).
            case (int)BaseStatus.AttackEnemyCastle:
            {
                // Unlike AttackEnemy, no range or liveness check happens here. In this class,
                // RunAttackCastle and WaitAttackEnemyCastle test range before setting this status.
                Point current = gridConverter.ConvertGridPosition(base.transform.position);

                // 割り込み処理.
                if (IsSomeoneOnGridFromPlayerSide(current, pGoal, true))
                {
                    Point tGrid = GetTargetGridForEscape(base.transform.position,
                        baseParam.GetPrevGridPosition(), GameSide.Player);
                    MoveIntterpution(tGrid, base.transform.position, current, GameSide.Player);
                    break;
                }

                // The swing starts only if none is playing, as in AttackEnemy.
                if (!animationPlayer.IsBodyPlaying(AnimationType.Attack))
                {
                    animationPlayer.CrossFade(AnimationType.Attack, 0.3f);
                    StartAttackProc();
                }

                ChangeStatus((int)BaseStatus.WaitAttackEnemyCastle);
                break;
            }
            // ハートマシンに攻撃(開始).
            case (int)BaseStatus.AttackEnemyHeartMachine:
            {
                // As with the castle, range is checked before this status is set, by
                // RunAttackHeartMachine or WaitAttackEnemyHeartMachine.
                Point current = gridConverter.ConvertGridPosition(base.transform.position);

                // 割り込み処理.
                if (IsSomeoneOnGridFromPlayerSide(current, pGoal, true))
                {
                    Point tGrid = GetTargetGridForEscape(base.transform.position,
                        baseParam.GetPrevGridPosition(), GameSide.Player);
                    MoveIntterpution(tGrid, base.transform.position, current, GameSide.Player);
                    break;
                }

                // The swing starts only if none is playing, as in AttackEnemy.
                if (!animationPlayer.IsBodyPlaying(AnimationType.Attack))
                {
                    animationPlayer.CrossFade(AnimationType.Attack, 0.3f);
                    StartAttackProc();
                }

                ChangeStatus((int)BaseStatus.WaitAttackEnemyHeartMachine);
                break;
            }
            // 追跡中.
            case (int)BaseStatus.Trail:
            {
                // プレイヤーのグリッド座標更新.
                Point tempGrid = UpdateGridPosition(base.transform.position);
                // Trail recomputes the grid before moving. The interruption check below runs only
                // on frames where the grid changed.
                bool isChange = IsChangeGrid(tempGrid);

                // 移動回転.
                RotateWithSlerp(arrivalPosition, rotateSpeed);

                // 移動処理.
                Move(arrivalPosition, GetRunSpeed(), deltaTime);

                // チェイサーに座標送信.
                if (IsCurrentPlayer())
                {
                    // The current player keeps the chaser updated while trailing.
                    SendPositionToChaser(base.transform.position);
                }

                // 割り込み処理.
                if (isChange && IsSomeoneOnGridFromPlayerSide(tempGrid, pGoal))
                {
                    Point tGrid = GetTargetGridForEscape(base.transform.position,
                        baseParam.GetPrevGridPosition(), GameSide.Player);
                    MoveIntterpution(tGrid, base.transform.position, tempGrid, GameSide.Player);
                    break;
                }

                // Route point arrival is processed every frame of the trail.
                ProcCharacterArrivedRoutePoint();

                // 追跡ターゲットのグリッド座標変化チェック.
                if (searchTargetFrameCounter % searchTargetFrame == 0)
                {
                    // The target grid is recomputed from the enemy number, range type and range,
                    // so it follows the enemy as it moves.
                    Point? trailTarget = GetTrailTargetPoint(base.transform.position, tempGrid,
                        myParameter.GetTargetEnemyNo(), GetRangeType(), (int) GetAttackRange(), GameSide.Player);
                    // A new route is requested only when a target grid exists, no route search is
                    // cooling down, and the grid differs from the stored trail point. A stationary
                    // enemy therefore triggers no repeated searches.
                    if (trailTarget != null && !isSearchingRoot
                        && myParameter.GetTrailTargetPoint() != (Point) trailTarget)
                    {
                        myParameter.SetTrailTargetPoint((Point) trailTarget);
                        UpdateStartAndGoalPosition(tempGrid, (Point) trailTarget);
                        StartSearchPlayerRoute(tempGrid, trailTarget.GetValueOrDefault(), TouchType.Single);
                    }

                    // The counter restarts at 1, not 0. With searchTargetFrame of 4 it runs 1, 2,
                    // 3, 4, checks at 4 and restarts, so the target is rechecked every 4 frames.
                    searchTargetFrameCounter = 1;
                }
                else
                {
                    searchTargetFrameCounter++;
                }

                break;
            }
            // 追跡中.
            case (int)BaseStatus.TrailSearch:
            {
                // Throttled like Trail. trailSearchCount restarts at 1 and the check runs once it
                // reaches trailSearchFrame.
                if (trailSearchCount >= trailSearchFrame)
                {
                    Point trailCurrent = gridConverter.ConvertGridPosition(base.transform.position);

                    trailSearchCount = 1;

                    // The target is re-read on each check and may have died or vanished since
                    // trailing began.
                    EnemyController enemyController = enemyManager.GetEnemyController(myParameter.GetTargetEnemyNo());

                    // ターゲットが存在しない場合
                    if (enemyController == null || enemyController.isDead())
                    {
                        myParameter.ClearTargetEnemyNo();
                        ChangeStatus((int)BaseStatus.Idle);
                        ClearTargetEffect();
                        break;
                    }
                    else if (IsTargetEnemyInAttackRange(base.transform.position, trailCurrent, (int) GetAttackRange(),
                        GetRangeType(), myParameter.GetTargetEnemyNo()))
                        // ターゲットが攻撃レンジ内
                    {
                        // In range now: switch to AttackEnemy, which starts the swing next frame,
                        // with a short 0.17 second fade to Idle.
                        ChangeStatus((int)BaseStatus.AttackEnemy);
                        animationPlayer.CrossFade(AnimationType.Idle, 0.17f);

                        break;
                    }
                    else if (!isSearchingRoot)
                    {
                        // Out of range and no search cooling down: wait for a fresh route.
                        // LateUpdate moves WaitStartTrail into Trail once a touch is queued and a
                        // route exists.
                        ChangeStatus((int)BaseStatus.WaitStartTrail);

                        Point? trailTarget = GetTrailTargetPoint(base.transform.position, trailCurrent,
                            myParameter.GetTargetEnemyNo(), GetRangeType(), (int) GetAttackRange(), GameSide.Player);
                        // With no reachable trail grid, the status still becomes WaitStartTrail
                        // but no route is requested.
                        if (trailTarget != null)
                        {
                            myParameter.SetTrailTargetPoint((Point) trailTarget);

                            UpdateStartAndGoalPosition(trailCurrent, (Point) trailTarget);
                            StartSearchPlayerRoute(trailCurrent, trailTarget.GetValueOrDefault(), TouchType.Single);
                        }
                    }
                }
                else
                {
                    trailSearchCount++;
                }

                break;
            }
            // 敵に攻撃中.
            case (int)BaseStatus.WaitAttackEnemy:
            {
                // WaitAttackEnemy runs while a swing plays and then decides between another swing
                // and stopping.
                EnemyController enemyController = enemyManager.GetEnemyController(myParameter.GetTargetEnemyNo());

                // If the target died mid-swing, the finish state waits for the animation before
                // going idle.
                if (enemyController == null || enemyController.isDead())
                {
                    myParameter.ClearTargetEnemyNo();
                    ChangeStatus((int)BaseStatus.WaitFinishAttackEnemy);
                    ClearTargetEffect();

                    break;
                }

                GameObject enemyObj = enemyManager.GetEnemy(myParameter.GetTargetEnemyNo());

                // The character keeps facing the enemy during the swing.
                RotateWithSlerp(enemyObj.transform.position, rotateSpeed);

                // The range re-test and the next swing wait until the attack animation ends.
                if (animationPlayer.IsPlaying(AnimationType.Attack))
                {
                    break;
                }

                Point now = gridConverter.ConvertGridPosition(base.transform.position);
                // ResetAdditionalRange is called before every range re-test in the three waiting
                // states.
                ResetAdditionalRange();
                if (!IsTargetEnemyInAttackRange(base.transform.position, now, (int) GetAttackRange(),
                    GetRangeType(), myParameter.GetTargetEnemyNo()))
                {
                    animationPlayer.CrossFade(AnimationType.Idle, 0.3f);

                    ChangeStatus((int)BaseStatus.Idle);
                    OrderUnitToIdle();
                    ClearTargetEffect();
                }
                else
                {
                    // Returning to AttackEnemy starts the next swing. AttackEnemy and
                    // WaitAttackEnemy thus alternate once per attack animation while the enemy
                    // stays alive and in range.
                    ChangeStatus((int)BaseStatus.AttackEnemy);
                    OrderIdleUnitToAttackEnemy(myParameter.GetTargetEnemyNo());
                }

                break;
            }
            // 城に攻撃中.
            case (int)BaseStatus.WaitAttackEnemyCastle:
            {
                // A destroyed castle moves to the finish state, which decides between Idle and
                // game end.
                if (!IsCastleAlive(BattleSide.Enemys))
                {
                    ChangeStatus((int)BaseStatus.WaitFinishAttackEnemyCastle);
                    ClearTargetEffect();

                    break;
                }

                // Castle position is fetched each frame for facing.
                Vector3 castlePos = castleManager.GetCastlePosition(BattleSide.Enemys);

                RotateWithSlerp(castlePos, rotateSpeed);

                // The range re-test and the next swing wait until the attack animation ends.
                if (animationPlayer.IsPlaying(AnimationType.Attack))
                {
                    break;
                }

                Point now = gridConverter.ConvertGridPosition(base.transform.position);
                ResetAdditionalRange();

                // Castle range is checked from the character's current grid only, with no range
                // type.
                if (!IsEnemyCastleInAttackRange(base.transform.position, now, (int) GetAttackRange()))
                {
                    animationPlayer.CrossFade(AnimationType.Idle, 0.3f);

                    ChangeStatus((int)BaseStatus.Idle);
                    OrderUnitToIdle();
                    ClearTargetEffect();
                }
                else
                {
                    // Loops back to start another castle swing and re-orders idle units onto the
                    // castle.
                    ChangeStatus((int)BaseStatus.AttackEnemyCastle);
                    OrderIdleUnitToAttackCastle(BattleSide.Enemys);
                }

                break;
            }
            // ハートマシンに攻撃中
            case (int)BaseStatus.WaitAttackEnemyHeartMachine:
            {
                // The target machine number was stored by RunAttackHeartMachine or by a reserved
                // attack.
                if (!IsEnemyHeartMachineAlive(myParameter.GetTargetHeartNo()))
                {
                    ChangeStatus((int)BaseStatus.WaitFinishAttackEnemyHeartMachine);
                    ClearTargetEffect();

                    break;
                }

                // The machine's position is used only for facing.
                Vector3 enemyHeartPosition =
                    enemysHeartMachineManager
                        .GetHeartMachine(myParameter.GetTargetHeartNo()).transform.position;

                RotateWithSlerp(enemyHeartPosition, rotateSpeed);

                // The range re-test and the next swing wait until the attack animation ends.
                if (animationPlayer.IsPlaying(AnimationType.Attack))
                {
                    break;
                }

                Point now = gridConverter.ConvertGridPosition(base.transform.position);
                ResetAdditionalRange();

                // Out of range ends the attack and orders units idle.
                if (!IsTargetEnemyHeartMachineInAttackRange(base.transform.position, now,
                    (int) GetAttackRange(), GetRangeType(), myParameter.GetTargetHeartNo()))
                {
                    animationPlayer.CrossFade(AnimationType.Idle, 0.3f);

                    ChangeStatus((int)BaseStatus.Idle);
                    OrderUnitToIdle();
                    ClearTargetEffect();
                }
                else
                {
                    // In range: loop back for another heart machine swing.
                    ChangeStatus((int)BaseStatus.AttackEnemyHeartMachine);
                    OrderIdleUnitToAttackHeartMachine(myParameter.GetTargetHeartNo());
                }

                break;
            }
            // 敵に攻撃終了.
            case (int)BaseStatus.WaitFinishAttackEnemy:
            {
                // Waits for the final swing to end. If the last attacked enemy is dead and the
                // character is not at pGoal, the route to pGoal is searched again so interrupted
                // movement resumes.
                if (!animationPlayer.IsBodyPlaying(AnimationType.Attack))
                {
                    if (enemyManager.IsDeadEnemy(myParameter.GetLastAttackEnemyNo()))
                    {
                        Point now = gridConverter.ConvertGridPosition(transform.position);
                        if (now != pGoal)
                        {
                            StartSearchPlayerRoute(now, pGoal, TouchType.Single);
                        }
                    }

                    ChangeStatus((int)BaseStatus.Idle);

                    // Play Idle.
                    animationPlayer.CrossFade(AnimationType.Idle, 0.3f);
                }
                break;
            }
            // 城に攻撃終了.
            case (int)BaseStatus.WaitFinishAttackEnemyCastle:
            {
                // After the last swing, a surviving castle returns to Idle.
                if (!animationPlayer.IsBodyPlaying(AnimationType.Attack))
                {
                    if (IsCastleAlive(BattleSide.Enemys))
                    {
                        ChangeStatus((int)BaseStatus.Idle);

                        // Play Idle.
                        animationPlayer.CrossFade(AnimationType.Idle, 0.3f);
                    }
                    else
                    {
                        // A destroyed enemy castle sends the character to the game-end wait
                        // instead of Idle.
                        ChangeStateToWaitGameEnd();
                        ClearTargetEffect();
                    }
                }
                break;
            }
            // ハートマシンに攻撃終了
            case (int)BaseStatus.WaitFinishAttackEnemyHeartMachine:
            {
                // After the last swing, the target marker is cleared only if the machine was
                // destroyed. Either way the character idles.
                if (!animationPlayer.IsBodyPlaying(AnimationType.Attack))
                {
                    if (!IsEnemyHeartMachineAlive(myParameter.GetTargetHeartNo()))
                    {
                        ClearTargetEffect();
                    }

                    ChangeStatus((int)BaseStatus.Idle);

                    // Play Idle.
                    animationPlayer.CrossFade(AnimationType.Idle, 0.3f);
                }
                break;
            }
            // 死亡.
            case (int)BaseStatus.WaitDead:
            {
                // Nothing happens until the death animation finishes.
                if (animationPlayer.IsBodyPlaying(AnimationType.Die))
                {
                    break;
                }

                // Then deadWaitFrame frames are counted, starting from 1, before the character
                // disappears. The counter is reset to 1 so the next death waits the same number of
                // frames.
                if (deadWaitCount >= deadWaitFrame)
                {
                    //死んだ時にポンする

                    ShowDeadEffect("Play_se_0703", string.Empty);
                    deadWaitCount = 1;

                    ChangeStatus((int)BaseStatus.Dead);
                    // The object is deactivated and its sight hidden. ReviveProc re-enables both.
                    base.gameObject.SetActive(false);

                    SetSightVisible(false);

                    ProcDeadUI(true);

                    // 自キャラが死んだときはプレイヤーキャラを変更する
                    if (sceneBattle.enableBattleCameraFocus && IsCurrentPlayer())
                    {
                        // Control passes to the first party number from 1 to
                        // GameConst.MAX_PARTY_NUM that has a non-null controller. This happens
                        // only when this character was current and battle camera focus is enabled.
                        for (int no = 1; no <= GameConst.MAX_PARTY_NUM; no++)
                        {
                            if (playerManager.GetPlayerController(no) == null)
                            {
                                continue;
                            }
                            playerManager.SetCurrentPlayer(no, true, false);
                            break;
                        }
                    }
                }
                else
                {
                    deadWaitCount++;
                }

                break;
            }
            // ハートマシンを設置.
            case (int)BaseStatus.Building:
            {
                // While building, the character faces the machine being built.
                RotateWithSlerp(myParameter.GetBuildingHeartPosition(), rotateSpeed);

                HeartMachineParameter heartMachineParam =
                    playerHeartMachineManager.GetHeartMachineParameter(myParameter.GetBuildingHeartNo());

                // The build ends when the machine's parameter is gone or its state is Completed.
                // Until then the character stays in Building.
                if (heartMachineParam == null || heartMachineParam.BuildState == HeartMachineController.State.Completed)
                {
                    ChangeStatus((int)BaseStatus.Idle);

                    // Play Idle.
                    animationPlayer.CrossFade(AnimationType.Idle, 0.3f);

                    // 建設中に非表示にしていた武器を表示に戻す。
                    SwitchShowWeapon(true, PlayerController.GameSide.Player);

                    // Tells ChangeStateCommonProc that leaving Building was a completion, so it
                    // must not pause the build.
                    isCompletedBuildHeartMachine = true;

                    // The stored build effect is stopped and its index set to -1, the value used
                    // for "no effect".
                    effectManager.StopEffect(BuildEffect, myParameter.GetBuildingEffectIndex());
                    myParameter.SetBuildingEffectIndex(-1);

                    ClearTargetEffect();
                }

                break;
            }
            // スキル廃案.
            case (int)Status.OPENING_SKILL:
            {
                // This status does nothing per frame.
                break;
            }
            // スキル発動.
            case (int)Status.DOING_SKILL:
            {
                // All skill cleanup waits until the skill loop animation ends.
                if (animationPlayer.IsLoopAnimationEnd(AnimationType.Skill))
                {
                    bool tempBool = false;

                    // ContinueMoveAfterSkill is set by DoOpenSkillEvent when a skill was used
                    // while moving. It is consumed here only while LastWinSide is still Unknown,
                    // so no movement resumes once a side has won.
                    if (myParameter.GetContinueMoveAfterSkill())
                    {
                        if (StaticGameVarbs.LastWinSide == BattleSide.Unknown)
                        {
                            myParameter.SetContinueMoveAfterSkill(false);

                            // The grid center is computed so a character already at its goal grid
                            // can tell whether it stopped off-center.
                            Point gridPosition = gridConverter.ConvertGridPosition(base.transform.position);
                            float x = gridMap.GetGridCenterPositionX(gridPosition.x);
                            float z = gridMap.GetGridCenterPositionY(gridPosition.y);

                            // 移動中であれば、継続して再開する.
                            if (gridPosition != pGoal)
                            {
                                // Not yet at the goal: the route to pGoal is searched again.
                                StartSearchPlayerRoute(gridPosition, pGoal, TouchType.Single);
                            }
                            else if (gridPosition == pGoal)
                            {
                                // At the goal grid but away from its center, tempBool makes the
                                // character walk back to the center instead of idling.
                                if (base.transform.position != new Vector3(x, base.transform.position.y, z))
                                {
                                    tempBool = true;
                                }
                            }
                        }
                    }

                    // Blackout skills end the map color effect, and zoom skills reverse the camera
                    // view set when the skill began.
                    if (IsBlackoutSkill(mySkill.GetSkillId()))
                    {
                        Toolbox.Get<SceneManager>()
                            .CurrentScene.Get<BattleMapColor>()
                            .OnEnd();
                    }

                    if (IsCameraZoomInSkill(mySkill.GetSkillId()) || IsCameraZoomOutSkill(mySkill.GetSkillId()))
                    {
                        cameraManager.SetCameraViewReverse();
                    }

                    // These undo DoOpenSkillEvent's setup: drag flags are cleared and pinch zoom,
                    // which was disabled there, is re-enabled.
                    playerManager.SetAllPlayerDragedFlag(false);
                    cameraManager.SetActivePinchEvent(true);

                    // 発動前に非表示にした武器を表示に戻す。
                    SwitchShowWeapon(true, PlayerController.GameSide.Player);

                    // Either way the animation fades to Idle; tempBool then chooses recentering or
                    // plain Idle.
                    animationPlayer.CrossFade(AnimationType.Idle, 0.3f);
                    if (tempBool)
                    {
                        ChangeStateToMoveToCenterForStay(base.transform.position);
                    }
                    else
                    {
                        ChangeStatus((int)BaseStatus.Idle);
                    }
                }

                break;
            }
            // パンドラの箱開封.
            case (int)Status.OPENING_PANDORA_BOX_SKILL:
            {
                // The character stays in this status, facing the box, until the manager reports
                // the opening finished.
                if (pandoraBoxManager.IsFinishedOpen(myParameter.GetOpeningBoxId()))
                {
                    ChangeStatus((int)BaseStatus.Idle);
                }
                else
                {
                    Vector3 boxPosition = pandoraBoxManager.GetPandoraBoxPosition(myParameter.GetOpeningBoxId());

                    RotateWithSlerp(boxPosition, rotateSpeed);
                }

                break;
            }
            // Keeps a lose animation playing: whenever neither Lose1 nor Lose2 is playing, Lose2
            // is started again.
            case (int)Status.LOSE_READY:
            {
                if (!animationPlayer.IsPlaying(AnimationType.Lose1) &&
                    !animationPlayer.IsPlaying(AnimationType.Lose2))
                {
                    animationPlayer.CrossFade(AnimationType.Lose2, 0.3f);
                }
                break;
            }
            // These statuses do nothing per frame; other code moves them on.
            case (int)Status.ATTACK_ENEMY_INIT_FINISHED_BY_CUT_IN:
            case (int)Status.DEMO_MOVIE_WAITING:
            {
                break;
            }
        }

        // パス検索（同フレーム検索ユニットのブレーカー).
        if (isSearchingRoot)
        {
            // The route search breaker. After a search sets isSearchingRoot, it stays set for
            // searchWaitFrame frames. With searchWaitFrame 3, the count goes 1, 2, 3 and clears
            // the flag on the third frame, then restarts at 1.
            if (searchRootFrameCount % searchWaitFrame == 0)
            {
                searchRootFrameCount = 1;
                isSearchingRoot = false;
            }
            else
            {
                searchRootFrameCount++;
            }
        }

        // Tap state from SingleTap or DoubleTap is cleared every frame, so tap handlers only see
        // taps made this frame.
        touchType = TouchType.None;
        isTouched = false;

        // Any active weapon trail fades out over 0.5 seconds once the attack animation stops.
        if (!animationPlayer.IsPlaying(AnimationType.Attack))
        {
            if (m_weaponTrail != null && m_weaponTrail.IsActive())
            {
                EndTrail(0.5f);
            }
        }
    }

    /// <summary>
    /// Consumes queued touches to start or redirect movement, but only while no route search is
    /// cooling down. During a cool-down, a character waiting to trail just keeps its run animation
    /// going.
    /// </summary>
    private void LateUpdate()
    {
        // 経路探索中でない場合
        if (!isSearchingRoot)
        {
            Point moveCurrent = gridConverter.ConvertGridPosition(base.transform.position);

            TouchType queueType = TouchType.None;
            // At most one queued touch is used per frame. A dequeued Single is turned into Double,
            // so queued touches are handled as double taps by the status cases below.
            if (touchQueue.Count > 0)
            {
                queueType = (TouchType) touchQueue.Dequeue();
                if (queueType == TouchType.Single)
                {
                    queueType = TouchType.Double;
                }
            }

            switch (currentStatus)
            {
                // Standing, building, retreating, opening a box or waiting for a forced move can
                // all be redirected by a queued touch.
                case (int)BaseStatus.Idle:
                case (int)BaseStatus.Building:
                case (int)BaseStatus.GoBackward:
                case (int)Status.OPENING_PANDORA_BOX_SKILL:
                case (int)BaseStatus.WaitForceMove:
                {
                    // Every case requires ExistsRoot, so a touch without a route leaves the status
                    // unchanged.
                    if (queueType == TouchType.Double && ExistsRoot)
                    {
                        OrderPlayerUnitToMove(moveCurrent, pGoal, queueType);
                        ChangeStatus((int)BaseStatus.ForceMove);
                        UpdateArraivalPosition();
                        animationPlayer.CrossFade(AnimationType.Run, rotateTime);
                    }
                    else if (queueType == TouchType.Single && ExistsRoot)
                    {
                        OrderPlayerUnitToMove(moveCurrent, pGoal, queueType);
                        ChangeStatus((int)BaseStatus.Move);
                        UpdateArraivalPosition();
                        animationPlayer.CrossFade(AnimationType.Run, rotateTime);
                    }
                    break;
                }
                // Any queued touch with a route turns the pending trail into Trail, using a fixed
                // 0.3 second run fade.
                case (int)BaseStatus.WaitStartTrail:
                {
                    if (queueType != TouchType.None && ExistsRoot)
                    {
                        OrderPlayerUnitToMove(moveCurrent, pGoal, queueType);
                        ChangeStatus((int)BaseStatus.Trail);
                        UpdateArraivalPosition();
                        animationPlayer.CrossFade(AnimationType.Run, 0.3f);
                    }

                    break;
                }
                // 通常移動<Single>.
                case (int)BaseStatus.Move:
                {
                    // A double touch during Move upgrades it to ForceMove. The route is re-issued
                    // and arrivalPosition refreshed.
                    if (queueType == TouchType.Double && ExistsRoot)
                    {
                        OrderPlayerUnitToMove(moveCurrent, pGoal, queueType);
                        ChangeStatus((int)BaseStatus.ForceMove);
                        UpdateArraivalPosition();
                        animationPlayer.CrossFade(AnimationType.Run, rotateTime);
                    }
                    else if (queueType == TouchType.Single && ExistsRoot)
                    {
                        OrderPlayerUnitToMove(moveCurrent, pGoal, queueType);
                        UpdateArraivalPosition();
                        animationPlayer.CrossFade(AnimationType.Run, rotateTime);
                    }
                    break;
                }
                // 通常移動<Double>.
                case (int)BaseStatus.ForceMove:
                {
                    // During ForceMove a queued touch re-issues the route. Only a single touch
                    // would downgrade the status to Move.
                    if (queueType != TouchType.None && ExistsRoot)
                    {
                        if (queueType == TouchType.Single)
                        {
                            ChangeStatus((int)BaseStatus.Move);
                        }

                        OrderPlayerUnitToMove(moveCurrent, pGoal, queueType);
                        UpdateArraivalPosition();
                        animationPlayer.CrossFade(AnimationType.Run, rotateTime);
                    }
                    break;
                }
                // 停止状態or攻撃.
                case (int)BaseStatus.AttackEnemy:
                case (int)BaseStatus.AttackEnemyCastle:
                case (int)BaseStatus.AttackEnemyHeartMachine:
                case (int)BaseStatus.WaitAttackEnemy:
                case (int)BaseStatus.WaitFinishAttackEnemy:
                case (int)BaseStatus.WaitAttackEnemyCastle:
                case (int)BaseStatus.WaitFinishAttackEnemyCastle:
                case (int)BaseStatus.WaitAttackEnemyHeartMachine:
                case (int)BaseStatus.WaitFinishAttackEnemyHeartMachine:
                case (int)Status.DEMO_MOVIE_WAITING:
                {
                    // In attack and demo states only a double touch interrupts. The three attack
                    // span frame counters restart at 1 before the forced move begins.
                    if (queueType == TouchType.Double && ExistsRoot)
                    {
                        attackEnemySpanFrameCount = 1;
                        attackCastleSpanFrameCount = 1;
                        attackHeartMachineSpanFrameCount = 1;
                        OrderPlayerUnitToMove(moveCurrent, pGoal, queueType);
                        ChangeStatus((int)BaseStatus.ForceMove);
                        UpdateArraivalPosition();
                        animationPlayer.CrossFade(AnimationType.Run, rotateTime);
                    }
                    break;
                }
                // 追跡中.
                case (int)BaseStatus.Trail:
                case (int)BaseStatus.TrailSearch:
                {
                    // A touch during a trail abandons it. The route is re-issued and the status
                    // follows the touch type.
                    if (queueType != TouchType.None && ExistsRoot)
                    {
                        if (queueType == TouchType.Single)
                        {
                            ChangeStatus((int)BaseStatus.Move);
                        }
                        else if (queueType == TouchType.Double)
                        {
                            ChangeStatus((int)BaseStatus.ForceMove);
                        }

                        OrderPlayerUnitToMove(moveCurrent, pGoal, queueType);
                        UpdateArraivalPosition();
                        animationPlayer.CrossFade(AnimationType.Run, 0.3f);
                    }

                    break;
                }
            }
        }
        // 経路探索中の場合
        else
        {
            switch (currentStatus)
            {
                case (int)BaseStatus.WaitStartTrail:
                {
                    // The run animation is restarted if it stopped while the trail waits for its
                    // route.
                    if (!animationPlayer.IsBodyPlaying(AnimationType.Run))
                    {
                        animationPlayer.CrossFade(AnimationType.Run, 0.17f);
                    }

                    break;
                }
            }
        }
    }

    #endregion

    #region Common


    /// <summary>
    /// ステート変更時の、ステートによっては入れたくない共通処理です、
    /// </summary>
    protected void ChangeStateCommonProc()
    {
        // Leaving Building before completion pauses the build so the character can move off the
        // grid again, and shows the hidden weapon. The else-if chain means at most one kind of
        // cleanup runs per frame.
        if (currentStatus != (int)BaseStatus.Building
            && commonFlagStartBuilding && !isCompletedBuildHeartMachine)
        {
            commonFlagStartBuilding = false;

            // 建設途中状態を解除する.これを実施しないと、マスを移動出来ない.
            PauseBuildHeartMachine();

            // 中断の場合は、武器表示を戻しておく。
            SwitchShowWeapon(true, PlayerController.GameSide.Player);
        }
        else if (tempCurrentStatus == (int)Status.OPENING_PANDORA_BOX_SKILL
            && currentStatus != (int)Status.OPENING_PANDORA_BOX_SKILL
            && commonFlagStartOpening)
        {
            // Leaving a box opening early, as tracked by tempCurrentStatus and the flag set in
            // LongTap, cancels the opening and its effect and shows the weapon again.
            commonFlagStartOpening = false;

            pandoraBoxManager.CancelOpen(myParameter.GetOpeningBoxId());
            CancelOpenPandoraBoxEffect();

            // 中断の場合は、武器表示を戻しておく。
            SwitchShowWeapon(true, PlayerController.GameSide.Player);
        }
        else if (BaseStatus.IsAttackingEnemySide(tempCurrentStatus)
            && !BaseStatus.IsAttackingEnemySide(currentStatus)
            && commonFlagStartPlaySwingSe)
        {
            // Leaving an enemy-side attack while the swing sound flag is set stops the sound and
            // hides the attack effect.
            commonFlagStartPlaySwingSe = false;

            StopSound();

            HideAttackEffectSelf();
        }
    }

    protected override void ReviveProc()
    {
        // Revival needs the character to be both dead and inactive, and costs
        // GameConst.REVIVE_HEART_NUM hearts. If the hearts cannot be paid, only an alert is shown.
        if (playerManager.IsDeadPlayer(myNo) && !playerManager.IsActivePlayer(myNo))
        {
            //コンティニューが出来る
            if (playerHeartManager.UseHeart(GameConst.REVIVE_HEART_NUM))
            {
                // The respawn grid is taken before any state is reset.
                Point grid = GetRespawnGrid();

                playerManager.Revive(myNo);
                myParameter.SetCurrentHp(myParameter.GetMaxHp());
                // The old grid becomes the previous grid. HP, damage links and forced enemy
                // targets are reset so the revived character starts clean.
                myParameter.SetPrevGridPosition(myParameter.GetGridPosition());
                myParameter.SetGridPosition(grid);
                myParameter.SetDamagedEnemyNo(-1);
                myParameter.ClearForceMoveToEnemyNo();
                multiBattleBaseController.SetCharacterGrid(grid);
                base.transform.position = gridConverter.ConvertPosition(myParameter.GetGridPosition());
                // pGoal is set to the respawn grid so the character does not resume an old route.
                pGoal = gridConverter.ConvertGridPosition(base.transform.position);
                SendPositionToChaser(base.transform.position);
                ChangeStatus((int)BaseStatus.Idle);
                animationPlayer.Play(AnimationType.Idle);
                // The revived character is placed with a fixed Euler rotation.
                base.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 50));
                base.gameObject.SetActive(true);
                SetSightVisible(true);
                ProcDeadUI(false);
                // The HP UI is refreshed with the restored HP and 100 as the second argument.
                ProcDamageUI(myParameter.GetCurrentHp(), 100);

                // A revived current player gets its selection effect and UI back, and the camera
                // refocuses when enabled.
                if (IsCurrentPlayer())
                {
                    StartEffectSelection();
                    screenBattle.SetSelectUiActive(myNo - 1, true);

                    if (sceneBattle.enableBattleCameraFocus)
                    {
                        playerManager.FocusCurrentPlayer();
                    }
                }
                else
                {
                    PlayerController currentPlayerController =
                        playerManager.GetPlayerController(playerManager.GetCurrentPlayerNo());

                    // Otherwise the revived character becomes current, unless the current
                    // character is in the middle of opening a skill.
                    if (currentPlayerController == null || !BaseStatus.IsOpeningSkill(currentPlayerController.GetStatus()))
                    {
                        playerManager.SetCurrentPlayer(myNo, sceneBattle.enableBattleCameraFocus, false);
                    }
                }

                playerManager.UpdateHpSoundParamater();

                // Each successful revive is counted for the battle missions.
                battleMissionManager.IncrementReviveCount();
            }
            else
            {
                sceneBattle.messageManager
                    .AddAlertMessage(BattleMessageManager.AlertType.HeartIsNotEnough, myNo);
            }
        }
    }

    protected override void SummonUnit()
    {
        if (operationForcing != null)
        {
            // Converts myNo to a zero-based slot, asks the screen for its index counting empty
            // slots, then adds 1 for forcing's numbering. For myNo 2 the screen is asked about
            // slot 1.
            int index = screenBattle.GetPlayerIndexWithEmpty(myNo - 1) + 1;
            if (!operationForcing.IsValidSummonUnit(index))
            {
                return;
            }
        }

        // With no forcing, or when forcing allows it, a unit summon is reserved.
        indivUnitManager.Reserve();
    }

    #endregion

    #region HeartMachine

    protected bool StartReservedHeartMachineBuild(Vector3 position, Point current)
    {
        // A reserved stray heart goal triggers a build only when the character stands on that goal
        // grid. The reservation is cleared whether or not the build starts, so it is tried once.
        if (myParameter.GetForceMoveToStrayHeartGoal() != null)
        {
            bool isBuildTarget = false;

            if (current == myParameter.GetForceMoveToStrayHeartGoal().GetValueOrDefault()
                && myParameter.GetForceMoveToStrayHeartGoal() != null)
            {
                isBuildTarget = BuildOrResumeHeartMachineProc(position, current,
                    myParameter.GetForceMoveToStrayHeartGrid().Value, GameSide.Player);
            }

            // Both parts of the reservation are cleared together, even when the build was not
            // attempted.
            myParameter.ClearForceMoveToStrayHeartGoal();
            myParameter.ClearForceMoveToStrayHeartGrid();

            if (isBuildTarget)
            {
                return true;
            }
        }

        return false;
    }

    protected bool StartReservedHeartMachineAttack(Vector3 position, Point current)
    {
        // -1 means no reserved attack. A reserved machine becomes the target and the reservation
        // is reset to -1, so the attack starts once.
        if (myParameter.GetReservedAttackHeartMachineNo() > -1)
        {
            myParameter.SetTargetHeartNo(myParameter.GetReservedAttackHeartMachineNo());
            ChangeStatus((int)BaseStatus.AttackEnemyHeartMachine);
            OrderUnitToAttackEnemyHeartMachine(myParameter.GetReservedAttackHeartMachineNo());
            myParameter.SetReservedAttackHeartMachineNo(-1);
            return true;
        }

        return false;
    }

    #endregion

    #region Attack

    protected void DoAttackEventToEnemy()
    {
        // Damage to enemies is left entirely to multiBattleCharacterController.
        multiBattleCharacterController.DoAttack();
    }

    protected void DoAttackEventToCastle()
    {
        // Damage is dealt only if both the enemy castle controller and its parameters exist.
        CastleController castleController = castleManager.GetCastleController(BattleSide.Enemys);
        CastleParameter castleParameter = castleManager.GetCastleParameter(BattleSide.Enemys);

        if (castleController != null && castleParameter != null)
        {
            float levelAttackBonus = this.GetLevelAttackBonus(myParameter.GetGridPosition(), castleParameter.GetGridPosition(), GetRangeType());

            // The damage is the base calculation from this character's attack, the castle's
            // defense, a level bonus that depends on both grids and the range type, skillPowerRate
            // and PandoraAttackRate. All the other factors are passed as 1f.
            int damage = DamageCalculator.CalculateBaseDamage(GetAttack(), castleParameter.Defense, levelAttackBonus,
                skillPowerRate, 1f, 1f, 1f, 1f, 1f, 1f, PandoraAttackRate, 1f);
            castleController.Damage(damage);
        }
    }

    protected void DoAttackEventToHeartMachine()
    {
        // Uses the heart machine stored as the current target, so a target change before the hit
        // lands damages the new target.
        HeartMachineController heartMachineController =
                    enemysHeartMachineManager.GetHeartMachineController(myParameter.GetTargetHeartNo());
        HeartMachineParameter heartMachineParam =
                    enemysHeartMachineManager.GetHeartMachineParameter(myParameter.GetTargetHeartNo());

        if (heartMachineController != null && heartMachineParam != null)
        {
            float levelAttackBonus = this.GetLevelAttackBonus(myParameter.GetGridPosition(), heartMachineParam.GetGridPosition(), GetRangeType());

            // Same formula as the castle, with the machine's defense, and the damage is credited
            // to myNo.
            int damage = DamageCalculator.CalculateBaseDamage(GetAttack(), heartMachineParam.GetDefense(), levelAttackBonus,
                skillPowerRate, 1f, 1f, 1f, 1f, 1f, 1f, PandoraAttackRate, 1f);
            heartMachineController.Damage(damage, myNo);
        }
    }

    /// <summary>
    /// Receives damage routed through multiBattleCharacterController. Unit damage is applied and
    /// checked first, then this character's HP.
    /// </summary>
    private void ApplyDamage(BaseController.DamageInfoBean damageBean)
    {
        indivUnitManager.multiBattleIndividualUnitManager.ApplyDamage(damageBean.UnitDamage);
        indivUnitManager.multiBattleIndividualUnitManager.HpCheck();

        // HP at or below zero kills the character, except in the tutorial battle, where HP is held
        // at 1. For example, 30 HP taking 30 damage gives 0, so the character dies outside the
        // tutorial and is left with 1 HP inside it.
        int hp = myParameter.GetCurrentHp() - damageBean.CharacterDamage;
        if (hp > 0)
        {
            myParameter.SetCurrentHp(hp);
            ProcDamageUI(false);
        }
        else if (Tutorial.isInTutorialBattle)
        {
            myParameter.SetCurrentHp(1);
            ProcDamageUI(false);
        }
        else
        {
            Die();
        }

        // 反撃.
        if (isEnableCounter && currentStatus == (int)BaseStatus.Idle)
        {
            // Counterattack happens only when counters are enabled and the character is idle. The
            // attacker is remembered as the damaged-by enemy and becomes the target.
            myParameter.SetDamagedEnemyNo(damageBean.FromNo);

            Point current = gridConverter.ConvertGridPosition(base.transform.position);

            // 近い
            if (IsTargetEnemyInAttackRange(base.transform.position, current, (int) GetAttackRange(),
                GetRangeType(), myParameter.GetDamagedEnemyNo()))
            {
                // Attacker in range: attack directly.
                ChangeStatus((int)BaseStatus.AttackEnemy);
                myParameter.SetTargetEnemyNo(myParameter.GetDamagedEnemyNo());
            }
            //遠い
            else
            {
                // Out of range: wait for a route toward a trail grid near the attacker. If none
                // exists, the character stays in WaitStartTrail.
                ChangeStatus((int)BaseStatus.WaitStartTrail);
                myParameter.SetTargetEnemyNo(myParameter.GetDamagedEnemyNo());

                Point? trailTarget = GetTrailTargetPoint(base.transform.position, gridConverter.ConvertGridPosition(base.transform.position),
                    myParameter.GetTargetEnemyNo(), GetRangeType(), (int) GetAttackRange(),
                    GameSide.Player);

                if (trailTarget != null)
                {
                    UpdateStartAndGoalPosition(current, (Point) trailTarget);
                    StartSearchPlayerRoute(current, trailTarget.GetValueOrDefault(), TouchType.Single);
                }
            }
        }

        // The rim color flashes only for real character damage while not invincible.
        if (damageBean.CharacterDamage > 0 && !isInvincible && isEnableDamageRimColor)
        {
            StartDamageRimColor(PlayerController.GameSide.Player);
        }

        // The HP-linked sound is refreshed after every hit, including ones that kill.
        playerManager.UpdateHpSoundParamater();
    }

    protected override bool DirectDamageProc(int fromNo, int damage)
    {
        // Returns whether this damage killed the character. While opening a skill or while
        // invincible, damage is ignored and false is returned.
        if (BaseStatus.IsOpeningSkill(currentStatus))
        {
            return false;
        }

        if (isInvincible)
        {
            return false;
        }

        bool death = false;

        // Unlike ApplyDamage, there is no tutorial floor here: HP at or below zero always dies.
        int hp = myParameter.GetCurrentHp() - damage;
        if (hp > 0)
        {
            myParameter.SetCurrentHp(hp);
            ProcDamageUI(false);
        }
        else
        {
            Die();
            death = true;
        }

        // The rim color flash ignores invincibility here, since invincible characters already
        // returned above.
        if (damage > 0 && isEnableDamageRimColor)
        {
            StartDamageRimColor(BaseController.GameSide.Player);
        }

        playerManager.UpdateHpSoundParamater();

        return death;
    }
    #endregion

    #region Action

    /// <summary>
    /// Chooses what to attack next, by trying the three target kinds in an order set by the top
    /// priority action. The first success sets the status and orders the units, and its action type
    /// is returned. None is returned when nothing is in reach.
    /// </summary>
    protected override MultiBattleCharacterController.ActionType RunAction()
    {
        MultiBattleCharacterController.ActionType result = MultiBattleCharacterController.ActionType.None;

        bool isSuccess = false;

        Vector3 position = base.transform.position;
        Point current = gridConverter.ConvertGridPosition(base.transform.position);
        WeaponParameter.RangeType rangeType = baseWeapon.GetRangeType();

        int range = (int) GetAttackRange();

        // Order by priority: None tries enemy, heart machine, castle. AttackCastle tries castle
        // first, AttackEnemy tries enemy first, and AttackHeartMachine tries the forced machine
        // first.
        switch (myParameter.GetTopPriorityActionType())
        {
            case MultiBattleCharacterController.ActionType.None:
                // 敵.
                isSuccess = RunAttackEnemy(position, current, range, rangeType);
                if (isSuccess)
                {
                    result = MultiBattleCharacterController.ActionType.AttackEnemy;
                    break;
                }

                // ハートマシン.
                isSuccess = RunAttackHeartMachine(position, current, range, rangeType);
                if (isSuccess)
                {
                    result = MultiBattleCharacterController.ActionType.AttackHeartMachine;
                    break;
                }

                // 城.
                isSuccess = RunAttackCastle(position, current, range);
                if (isSuccess)
                {
                    result = MultiBattleCharacterController.ActionType.AttackCastle;
                    break;
                }

                break;

            case MultiBattleCharacterController.ActionType.AttackCastle:
                // 城.
                isSuccess = RunAttackCastle(position, current, range);
                if (isSuccess)
                {
                    result = MultiBattleCharacterController.ActionType.AttackCastle;
                    break;
                }

                // 敵.
                isSuccess = RunAttackEnemy(position, current, range, rangeType);
                if (isSuccess)
                {
                    result = MultiBattleCharacterController.ActionType.AttackEnemy;
                    break;
                }

                // ハートマシン.
                isSuccess = RunAttackHeartMachine(position, current, range, rangeType);
                if (isSuccess)
                {
                    result = MultiBattleCharacterController.ActionType.AttackHeartMachine;
                    break;
                }

                break;

            case MultiBattleCharacterController.ActionType.AttackEnemy:
                // 敵.
                myParameter.SetDamagedEnemyNo(myParameter.GetForceMoveToEnemyNo());
                isSuccess = RunAttackEnemy(position, current, range, rangeType);
                if (isSuccess)
                {
                    result = MultiBattleCharacterController.ActionType.AttackEnemy;
                    break;
                }

                // ハートマシン.
                isSuccess = RunAttackHeartMachine(position, current, range, rangeType);
                if (isSuccess)
                {
                    result = MultiBattleCharacterController.ActionType.AttackHeartMachine;
                    break;
                }

                // 城.
                isSuccess = RunAttackCastle(position, current, range);
                if (isSuccess)
                {
                    result = MultiBattleCharacterController.ActionType.AttackCastle;
                    break;
                }

                break;

            case MultiBattleCharacterController.ActionType.AttackHeartMachine:
                // ハートマシン.
                isSuccess = RunAttackHeartMachine(position, current, range, rangeType
                    , myParameter.GetForceMoveToEnemyHeartNo());
                // The forced heart machine number is passed, so only that machine is tried first.
                if (isSuccess)
                {
                    result = MultiBattleCharacterController.ActionType.AttackHeartMachine;
                    break;
                }

                // 敵.
                isSuccess = RunAttackEnemy(position, current, range, rangeType);
                if (isSuccess)
                {
                    result = MultiBattleCharacterController.ActionType.AttackEnemy;
                    break;
                }

                // 城.
                isSuccess = RunAttackCastle(position, current, range);
                if (isSuccess)
                {
                    result = MultiBattleCharacterController.ActionType.AttackCastle;
                    break;
                }

                break;
        }

        // Only a success clears the priority and forced targets. After a failure they stay, and
        // the next timed search tries the same preference again.
        if (isSuccess)
        {
            myParameter.SetTopPriorityActionType(MultiBattleCharacterController.ActionType.None);
            myParameter.ClearForceMoveToEnemyHeartNo();
            myParameter.ClearForceMoveToEnemyNo();
        }

        return result;
    }

    /// <summary>
    /// 城に攻撃
    /// </summary>
    protected bool RunAttackCastle(Vector3 position, Point current, int range)
    {
        // 敵の城がまだ存在しているか.
        if (IsCastleAlive(BattleSide.Enemys))
        {
            //　攻撃範囲内か.
            if (IsEnemyCastleInAttackRange(position, current, range))
            {
                // Both checks must pass: the enemy castle is alive and within range of the current
                // grid.
                ChangeStatus((int)BaseStatus.AttackEnemyCastle);
                OrderUnitToAttackCastle(BattleSide.Enemys);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// ハートマシンに攻撃
    /// </summary>
    protected bool RunAttackHeartMachine(Vector3 position, Point current, int range,
        WeaponParameter.RangeType rangeType, int targetHeartNo = -1)
    {
        // -1 means no machine found.
        int enemyHeartMachineId = -1;

        // 指定ありの場合
        if (targetHeartNo > 0)
        {
            enemyHeartMachineId = targetHeartNo;

            // A positive targetHeartNo is a forced target. If the machine's grid is known but out
            // of range, the forced target is dropped and false is returned. A number of 0 or below
            // falls through to the nearest-machine search.
            if (enemysHeartMachineManager.GetHeartMachinesGridPositions().ContainsKey(targetHeartNo)
                && !IsTargetEnemyHeartMachineInGridRange(current, range, rangeType, targetHeartNo))
            {
                myParameter.ClearForceMoveToEnemyHeartNo();
                return false;
            }
        }
        else
        {
            // 一番近いハートマシンを取得.
            enemyHeartMachineId = GetNearestEnemyHeartMachineId(position, current, range, rangeType);
        }

        // Attacks only a live machine with an id of 0 or more, storing it as the target.
        if (enemyHeartMachineId >= 0)
        {
            // ハートマシンは生存しているか.
            if (IsEnemyHeartMachineAlive(enemyHeartMachineId))
            {
                ChangeStatus((int)BaseStatus.AttackEnemyHeartMachine);
                myParameter.SetTargetHeartNo(enemyHeartMachineId);
                OrderUnitToAttackEnemyHeartMachine(enemyHeartMachineId);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 敵に攻撃
    /// </summary>
    protected bool RunAttackEnemy(Vector3 position, Point current,
        int range, WeaponParameter.RangeType rangeType)
    {
        // 一番近い敵を取得.
        int enemyId = GetNearestEnemyId(position, current, range, rangeType);
        // A positive id is attacked at once. A negative id means no enemy in reach, which may
        // start a trail. An id of exactly 0 does neither.
        if (enemyId > 0)
        {
            ChangeStatus((int)BaseStatus.AttackEnemy);
            myParameter.SetTargetEnemyNo(enemyId);
            OrderUnitToAttackEnemy(enemyId);

            return true;
        }

        // 敵はいないが、攻撃された状態であれば、遠くの攻撃された敵を目指す
        if (enemyId < 0)
        {
            // 攻撃された敵が死んだ場合は紐付けをリセットする
            if (enemyManager.IsDeadEnemy(myParameter.GetDamagedEnemyNo()))
            {
                myParameter.ClearDamagedEnemyNo();
            }

            // The damaged-by link is dropped if that enemy died. A surviving attacker is trailed
            // and becomes the target, even though this method still returns false.
            if (myParameter.GetDamagedEnemyNo() > 0)
            {
                Point? trailTarget = GetTrailTargetPoint(position, current,
                    myParameter.GetDamagedEnemyNo(), GetRangeType(), range, GameSide.Player);
                if (trailTarget != null)
                {
                    ChangeStatus((int)BaseStatus.WaitStartTrail);
                    myParameter.SetTargetEnemyNo(myParameter.GetDamagedEnemyNo());
                    myParameter.SetTrailTargetPoint((Point) trailTarget);
                    UpdateStartAndGoalPosition(current, (Point) trailTarget);
                    // Uses pStart and pGoal after UpdateStartAndGoalPosition has been given the
                    // current grid and the trail target.
                    SearchPlayerRoute(pStart, pGoal, TouchType.Single);
                }
            }
        }

        return false;
    }

    protected void DoSkillDamageEvent01(int enemyNo)
    {
        // Single-target skill damage, skipped for missing or dead enemies. The hit enemy becomes
        // the last attacked enemy, which WaitFinishAttackEnemy reads.
        EnemyController enemyController = enemyManager.GetEnemyController(enemyNo);
        if (enemyController != null && !enemyController.isDead())
        {
            enemyController.DirectDamage(mySkill.GetPower(), myNo);
            myParameter.SetLastAttackEnemyNo(enemyNo);
        }
    }

    protected void DoSkillDamageEnvet02(CharacterSkill charaSkill, List<int> targetList)
    {
        // Damages each listed enemy that exists and is alive. The hit effect is shown only for
        // enemies in player sight, but damage applies to all of them.
        for (int index = 0; index < targetList.Count; index++)
        {
            int enemyNo = targetList[index];
            EnemyController enemyController = enemyManager.GetEnemyController(enemyNo);
            if (enemyController != null && !enemyController.isDead())
            {
                if (enemyController.IsInPlayerSight())
                {
                    ShowSkillAttackEffect(charaSkill.GetSkillId(), enemyManager.GetEnemy(enemyNo).transform.position);
                }
                enemyController.DirectDamage(mySkill.GetPower(), myNo);
            }
        }

        // The damage sound plays once if the list was non-empty, even when every listed enemy was
        // already dead.
        if (targetList.Count > 0)
        {
            string seName = SoundNames.Instance.GetSkillSEEventName(charaSkill.GetDamageSeId());
            PlaySe(seName);
        }
    }

    protected void DoSkillDamageEvent03(CharacterSkill charaSkill)
    {
        // Copies the enemy keys into an array first. Iterating this snapshot means any change made
        // to the dictionary while damaging does not invalidate the loop.
        int[] array = new int[enemyManager.GetEnemyControllerDictionary().Keys.Count];
        enemyManager.GetEnemyControllerDictionary().Keys.CopyTo(array, 0);
        for (int index = 0; index < array.Length; index++)
        {
            int key = array[index];
            EnemyController enemyController = enemyManager.GetEnemyController(key);
            if (enemyController != null && !enemyController.isDead())
            {
                if (enemyController.IsInPlayerSight())
                {
                    ShowSkillAttackEffect(charaSkill.GetSkillId(), enemyManager.GetEnemy(key).transform.position);
                }

                enemyController.DirectDamage(mySkill.GetPower(), myNo);
            }
        }

        // The sound depends on the snapshot length, not on how many enemies were hit.
        if (array.Length > 0)
        {
            string seName = SoundNames.Instance.GetSkillSEEventName(charaSkill.GetDamageSeId());
            PlayCrispSe(seName);
        }
    }

    public bool OpenPandoraBox(Vector3 position, Point grid, GameSide side)
    {
        // Looks for a box this player can open near the grid. A null grid or an index of -1 leaves
        // nothing started and returns false.
        Point? gridPoint = GetPlayerOpenablePandoraBoxGrid(grid);
        if (gridPoint != null)
        {
            PandoraBoxManager pandoraBoxManager = Toolbox.Get<SceneManager>()
                .CurrentScene.Get<PandoraBoxManager>();
            int index = pandoraBoxManager.GetPandoraBoxIndex((Point)gridPoint);
            if (index > -1)
            {
                // The expected grade comes from the controller's own pandoraBoxManager field,
                // while the opening goes through the manager fetched from the current scene.
                int expectedGrade = this.pandoraBoxManager.GetPandoraBoxExpectedGrade(index);
                pandoraBoxManager.Open(myNo, index, expectedGrade);
                baseParam.SetOpeningBoxId(index);

                // The opening box id and its effect index are stored in baseParam for the opening
                // state and for cancellation.
                int effectIndex = effectManager.StartEffect(BuildEffect, transform, false);
                baseParam.SetOpeningEffectIndex(effectIndex);
                return true;
            }
        }

        return false;
    }

    public void DoChangeCurrentPlayerProc(Vector3 position, bool playSe)
    {
        // operationForcingチェック:始
        if (operationForcing != null)
        {
            // Same slot-to-index conversion as SummonUnit, checked against the forcing rule for
            // changing characters.
            int index = screenBattle.GetPlayerIndexWithEmpty(myNo - 1) + 1;
            if (!operationForcing.IsValidChangeCharacter(index))
            {
                return;
            }
        }
        // operationForcingチェック:終

        PlayerController c = playerManager.GetPlayerController(playerManager.GetCurrentPlayerNo());

        // Switches control to this character when no current controller exists, or when this
        // character is alive and the current one is not opening a skill.
        if (c == null
            || (!isDead() && !BaseStatus.IsOpeningSkill(c.GetStatus())))
        {
            playerManager.SetCurrentPlayer(myNo, sceneBattle.enableBattleCameraFocus, playSe);
        }
    }

    /// <summary>
    /// プレイヤーを振り向きコンポーネントで選択した
    /// </summary>
    public void DoProcChangeCurrentPlayer(int charaNo, bool enableCameraFocus)
    {
        // 現在の操作キャラは乗っ取られていない場合のみ切り替える.
        PlayerController pc = playerManager.GetPlayerController(playerManager.GetCurrentPlayerNo());
        // Same condition as DoChangeCurrentPlayerProc, but switches to charaNo with the given
        // camera focus and always plays the sound.
        if (pc == null || (!isDead() && !BaseStatus.IsOpeningSkill(pc.GetStatus())))
        {
            playerManager.SetCurrentPlayer(charaNo, enableCameraFocus, true);
        }
    }

    /// <summary>
    /// 指定の場所から、移動せずに居られる場所に移動するステートに移行.、
    /// 起動直後等に利用する
    /// </summary>
    public void ChangeStateToMoveToCenterForStay(Vector3 position)
    {
        Point current = gridConverter.ConvertGridPosition(position);

        // When the grid is taken by another player-side character, the character force-moves to a
        // neighbouring grid within distance 1, or just idles if none exists.
        if (!IsEmptyGrid(current, true, PlayerController.GameSide.Player))
        {
            Point? neightborhood = GetNeighborhoodGrid(position, current,
                    baseParam.GetPrevGridPosition(), GameSide.Player, 1);
            if (neightborhood != null)
            {
                // The move starts from the transform's position rather than the position argument.
                MoveTo(base.transform.position, (Point) neightborhood, TouchType.Double);
            }
            else
            {
                ChangeStatus((int)BaseStatus.Idle);
            }

            return;
        }

        ChangeStatus((int)BaseStatus.MoveToCenterForStay);

        if (!animationPlayer.IsPlaying(AnimationType.Run))
        {
            animationPlayer.CrossFade(AnimationType.Run, 0.3f);
        }

        // When the grid is free, the character walks to its center at height 0. The MoveToCenter
        // handler in DoUpdate then settles it there.
        Point current2 = gridConverter.ConvertGridPosition(position);
        centerGridPosition = new Vector3(
                gridMap.GetGridCenterPositionX(current2.x),
                0,
                gridMap.GetGridCenterPositionY(current2.y));
    }

    public override bool BuildOrResumeHeartMachineProc(Vector3 position, Point grid, Point tapPoint, GameSide side, bool freeBuild = false)
    {
        // A heart cost shortage only shows an alert and fails. Other reasons for a refused build
        // fail silently through BuildHeartMachine.
        if (CanBuildHeart(grid, tapPoint) == HeartBuildResult.CostShortage)
        {
            sceneBattle.messageManager.AddAlertMessage(BattleMessageManager.AlertType.HeartIsNotEnough, myNo);
            return false;
        }

        if (BuildHeartMachine(position, grid, tapPoint, side, freeBuild))
        {
            // The target marker is placed on the heart's tap grid once the build or resume starts.
            TargetEffectBuildingHeart(tapPoint);
            return true;
        }

        return false;
    }

    public void DoOpenSkillEvent()
    {
        // operationForcingチェック:始
        if (operationForcing != null)
        {
            // The skill slot is validated by the same slot-to-index conversion as summoning.
            int index = screenBattle.GetPlayerIndexWithEmpty(myNo - 1) + 1;
            if (!operationForcing.IsValidSkill(index))
            {
                return;
            }
        }
        // operationForcingチェック:終

        if (!CanOpenSkill())
        {
            return;
        }

        // From here the skill is committed: the used flag is set and pinch zoom is disabled until
        // the DOING_SKILL handler in DoUpdate re-enables it.
        usedSkill = true;

        IsDragedForSkill = true;

        cameraManager.SetActivePinchEvent(false);

        // Remembers that the character was moving, so the DOING_SKILL handler can resume the route
        // afterwards.
        if (BaseStatus.IsMoving(currentStatus))
        {
            myParameter.SetContinueMoveAfterSkill(true);
        }

        // The status changes before the common skill steps and blackout run, and before the camera
        // work and targeting.
        ChangeStatus((int)Status.DOING_SKILL);
        DoCommonSkillProc(GameSide.Player);
        DoSkillBlackout();
        DoSkillCameraWork();

        SetSkillTarget();

        animationPlayer.CrossFade(AnimationType.Skill, rotateTime);
    }

    protected override void SkillPowerProc()
    {
        base.SkillPowerProc();

        // Adds the status icon refresh for this character after the base behavior.
        screenBattle.ShowStatusIcon(myNo);
    }

    protected void DoSkill009CameraWorkProc()
    {
        // Zooms the camera out to the skill zoom-out size.
        cameraManager.SetCameraViewSize(CameraManager.skillZoomOut);
    }

    private bool IsValidFieldTap(Point a_tapPoint)
    {
        // Layered acceptance for forced map taps. It first allows the tap if forcing allows the
        // field tap directly. It then allows it when the forced enemy, heart machine or castle
        // would be in range from the tapped grid. Finally it falls back to whether "other"
        // operations are valid.
        if (operationForcing == null)
        {
            return true;
        }

        if (operationForcing.IsValidFieldTap(a_tapPoint))
        {
            BattleConsole.LogWarning("IsValidFieldTap operationForcing.IsValidFieldTap(a_tapPoint) is True.", true);
            return true;
        }

        // -1 means forcing names no enemy. Range is measured from the tapped grid, not the current
        // one.
        int targetEnemyNo = operationForcing.GetEnemyTapIndex();

        if (targetEnemyNo != -1)
        {
            if (IsTargetEnemyInGridRange(a_tapPoint, (int) myParameter.GetAttackRange(), baseWeapon.GetRangeType(),
                targetEnemyNo))
            {
                return true;
            }
        }

        // Same check for a forced enemy heart machine, where -1 again means none.
        int heatNo = operationForcing.GetEnemyHeartTapIndex();
        if (heatNo != -1)
        {
            if (IsTargetEnemyHeartMachineInGridRange(a_tapPoint, (int) myParameter.GetAttackRange(),
                baseWeapon.GetRangeType(), heatNo))
            {
                return true;
            }
        }

        // Castle range counts only when forcing allows castle taps.
        if (operationForcing.IsValidCastleTap())
        {
            if (IsEnemyCastleInGridRange(a_tapPoint, (int)myParameter.GetAttackRange()))
            {
                return true;
            }
        }
            
        // Last resort: the result of IsValidOther is logged and returned.
        BattleConsole.LogWarning("IsValidFieldTap operationForcing.IsValidOther():" + operationForcing.IsValidOther(), true);
        return operationForcing.IsValidOther();
    }

    protected override void ChangeStatus(int newStatus)
    {
        // Only forwards to the base implementation.
        base.ChangeStatus(newStatus);
    }
}

#endregion
