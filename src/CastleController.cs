/*
 * Drives one castle in battle: it plays the castle's idle, hit and damage-change animations, eases
 * a displayed HP value toward the real HP each frame, moves the model through the None, Partially,
 * Full and Finish destruction states with effects and sounds, and ends the battle when a castle
 * falls. Damage and SilentDamage lower HP and set targetDiffCurrentHp. DoUpdate then runs
 * UpdateCastleStatus, which calls UpdateCastleModel to pick a state change once the displayed HP
 * catches up. HP and status live on the MultiBattleCastleController held by the base class. In
 * cooperative play only the master client decides the finish, and other clients wait until
 * LastWinSide is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 城の挙動の設定
/// 
/// 添付対象:城ルート
/// </summary>
public class CastleController : BaseController
{
    #region 定数定義

    /// フェードアウトにかかる時間
    private const float fadeOutTime = 4f;

    /// フェードインにかかる時間
    private const float fadeInTime = 1f;

    /// 破壊される前の待機
    private const float fadeWait = 2f;
    /// <summary>
    /// フィニッシュタイマー(この値より時間を短くすると、表現として足りない場所が出る可能性がある)
    /// </summary>
    private const float FinishLifeTime = 3f;
    /// <summary>
    /// y軸補正用
    /// </summary>
    private const float AdjustmentY = 5f;
    /// <summary>
    /// 危機判定の割合
    /// </summary>
    private const float m_dyingRate = 0.5714286f;

    /// <summary>
    /// Effect spawned at the castle's own position 0.83 seconds into each full-destruction
    /// sequence.
    /// </summary>
    private const string DestructionCastle = "eff_1104_0";
    #endregion

    #region メンバ変数定義

    /// 城の基準位置
    private Vector3 defPosition;
    private float lowRangeX;
    private float highRangeX;
    private float lowRangeY;
    private float highRangeY;

    /// <summary>
    /// Counts down from FinishLifeTime once the status moves from Full to Finish. At zero the
    /// battle end runs, or on a non-master cooperative client it waits for the result.
    /// </summary>
    private float finishLifeTimer;

    /// <summary>
    /// Model object under this root that matches the model id and destruction status passed to
    /// InitCastleModel.
    /// </summary>
    private GameObject childCastle;

    /// カメラを揺らすターゲットのname(最初はtop、中盤以降はlow)
    private string shakeTargetName;

    // 画面のずれを無くすためにpositionをlockをかける
    private Vector3 LockPos;

    /// <summary>
    /// Set by FinishMove before a multiplayer end is processed and cleared only by
    /// InitSendGameEndEventFlag. In PvP it decides whether FinishMove waits for ResultData.
    /// </summary>
    private bool isSendGameEndEvent = false;

    /// <summary>
    /// Handle to the running partial-destruction coroutine, kept so that full destruction or
    /// recovery can stop that exact run midway.
    /// </summary>
    IEnumerator changeStatusCoroutine = null;
    /// <summary>
    /// True from ChangeCastleStatusToPartially until its animations end or it is cancelled. It
    /// blocks a second start and keeps DoUpdate from fading back to move.
    /// </summary>
    private bool isStartPartiallyCoroutine = false;
    /// <summary>
    /// True while a full-destruction sequence runs. It blocks recovery and the move fallback in
    /// DoUpdate.
    /// </summary>
    private bool isStartFullCoroutine = false;

    /// <summary>
    /// Animation on the current child model. It is fetched again after each model swap so that
    /// calls reach the new model.
    /// </summary>
    private Animation castleAnimation;

    /// <summary>
    /// Whether the player's castle is under the danger threshold. Toggling it raises the
    /// CastleDying alert once per drop rather than on every check.
    /// </summary>
    private bool m_isDying = false;

    /// <summary>
    /// True once the partially destroyed model is in place, so that recovery knows to swap it back
    /// and stop its effects.
    /// </summary>
    private bool isFinishChangedToPartiallyModel = false;

    /// <summary>
    /// Set on a non-master cooperative client whose finish timer ran out. FinishMove then waits
    /// until LastWinSide is known.
    /// </summary>
    private bool isWaitingForFinishEvent = false;
    #endregion

    /// <summary>
    /// Creates the multiplayer controller at construction so that myParameter, which reads through
    /// it, has something to read from.
    /// </summary>
    public CastleController()
    {
        multiBattleCastleController = new MultiBattleCastleController();
    }

    /// <summary>
    /// Typed view of the base class's multiBattleBaseController. The cast relies on that field
    /// holding the MultiBattleCastleController set in the constructor.
    /// </summary>
    public new MultiBattleCastleController multiBattleCastleController
    {
        get
        {
            return (MultiBattleCastleController)multiBattleBaseController;
        }
        set
        {
            multiBattleBaseController = value;
        }
    }

    /// <summary>
    /// Castle HP and status are stored on the multiplayer controller, so every read and write here
    /// goes through it.
    /// </summary>
    private CastleParameter myParameter
    {
        get
        {
            return multiBattleCastleController.myParameter;
        }

        set
        {
            multiBattleCastleController.myParameter = value;
        }
    }

    #region MonoBehaiviour実装
    /// <summary>
    /// Caches the managers, starts the move animation on the child model and attaches the normal
    /// effect to the castles of both sides.
    /// </summary>
    private void Start()
    {
        InitManager();
        PlayMoveAnimation();
        castleManager.AttachNormalEffect(BattleSide.Player);
        castleManager.AttachNormalEffect(BattleSide.Enemys);
    }
    #endregion

    //子Model取得
    private Transform GetCastleChildTransform()
    {
        // The model name depends on the model id and the current destruction status, so the child
        // found here changes after each status swap.
        string parentModelName = Toolbox.Get<ModelCreator>().GetCastleModelName(myParameter.ModelId, myParameter.destructiveStatus);
        // The animated child is named from the first ten characters of the parent name plus _mdl.
        // Substring throws if the parent name is shorter than ten characters.
        string childModelName = parentModelName.Substring(0, 10) + "_mdl";
        return this.gameObject.transform.FindChild(parentModelName).FindChild(childModelName);
    }

    /// <summary>
    /// Also refreshes castleAnimation from the current child before playing move. This is why the
    /// swap paths call it after changing the model.
    /// </summary>
    public void PlayMoveAnimation()
    {
        var childModelTransform = GetCastleChildTransform();
        if (childModelTransform != null)
        {
            castleAnimation = childModelTransform.gameObject.GetComponent<Animation>();
            if (castleAnimation != null)
            {
                castleAnimation.Play("move");
            }
        }
    }
    // 反転モデル初期化
    public void InitCastleModel(CastleParameter param)
    {
        // Records the rest position that UpdateCastleStatus restores once the displayed HP
        // settles.
        defPosition = this.transform.position;
        string name = Toolbox.Get<ModelCreator>().GetCastleModelName(param.ModelId, param.destructiveStatus);
        // Uses the status from the passed parameter, not from myParameter.
        childCastle = this.transform.FindChild(name).gameObject;
        // ここでちゃんとlocalPositionを0に持っていかないと城がずれる！！！
        childCastle.transform.localPosition = new Vector3(0, 0, 0);
    }

    protected override void DoUpdate(float deltaTime)
    {
        if (myParameter == null)
        {
            return;
        }

        // When neither move nor hit is playing and no destruction sequence runs, for example right
        // after a hit ends, move fades back in over 0.3 seconds. The two coroutine flags keep this
        // from cutting into the change animations.
        if (castleAnimation.IsPlaying("move") == false
            && castleAnimation.IsPlaying("hit") == false
            && isStartPartiallyCoroutine == false
            && isStartFullCoroutine == false)
        {
            castleAnimation.CrossFade("move", 0.3f);
        }

        UpdateCastleStatus(deltaTime);
    }

    #region 城ダメージ
    /// <summary>
    /// Called after every damage with whether HP reached zero. Only a zero HP starts the finish.
    /// </summary>
    private void DamagedAction(bool finish)
    {
        if (finish == true)
        {
            // The master's elapsed battle time is both sent to the others and used locally, so all
            // clients finish with one clear time.
            float clearTime = StaticGameVarbs.BattlePlayTime;
            if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop)
            {
                // Non-master cooperative clients do nothing here.
                if (PhotonManager.Instance.IsMeMasterClient())
                {
                    PhotonManager.Instance.SendFinishCastleEventToOthers((int)myParameter.side, clearTime);

                    ProcFinish(myParameter.side, clearTime);
                }
            }
            else
            {
                ProcFinish(myParameter.side, clearTime);
            }
        }
    }

    /// <summary>
    /// The first call sets LastWinSide, so any later call stops at the guard and the finish runs
    /// once per battle.
    /// </summary>
    public void ProcFinish(BattleSide side, float clearTime)
    {
        if (StaticGameVarbs.LastWinSide != BattleSide.Unknown)
        {
            return;
        }

        // The winner is the side opposite this castle's side. For example, the enemy castle
        // falling makes the player the winner.
        switch (myParameter.side)
        {
            case BattleSide.Enemys:
                StaticGameVarbs.LastWinSide = BattleSide.Player;
                break;
            case BattleSide.Player:
                StaticGameVarbs.LastWinSide = BattleSide.Enemys;
                break;
        }
        BaseSceneBattle bm = Toolbox.Get<SceneManager>().CurrentScene as BaseSceneBattle;
        bm.SetFinishBattleState();
        Vector3 castlePos = castleManager.GetCastlePosition(side);
        // The camera follows the fallen castle for FinishLifeTime seconds, the same length as the
        // finish countdown in UpdateCastleStatus.
        cameraManager.ChasePosition(castlePos, FinishLifeTime);
        // Orthographic size is switched on one frame later through the coroutine below.
        StartCoroutine(ActiveCameraOrthographicSize());

        // Clear time is stored only when the side passed in is the enemy side.
        if (side == BattleSide.Enemys)
        {
            StaticGameVarbs.SetClearTime(clearTime);
        }
    }

    private IEnumerator ActiveCameraOrthographicSize()
    {
        // Yielding 0 skips one frame before the camera call.
        yield return 0;
        cameraManager.SetActiveOrthographicSize(true);
    }
    // 城のステータスを変化させる
    private void UpdateCastleStatus(float deltaTime)
    {
        // A targetDiffCurrentHp of -1 means no pending change. Any other value means the displayed
        // diffCurrentHp is still moving toward it.
        if (myParameter.targetDiffCurrentHp != -1)
        {
            if (myParameter.diffCurrentHp > myParameter.targetDiffCurrentHp)
            {
                // After damage, diffCurrentHp moves toward the target through Utility.Lerp with
                // factor 6 * deltaTime and is truncated to int. The clamp below keeps it from
                // falling under the real HP.
                myParameter.diffCurrentHp = (int)Utility.Lerp(myParameter.diffCurrentHp, myParameter.targetDiffCurrentHp, 6 * deltaTime);

                if (myParameter.diffCurrentHp < myParameter.GetCurrentHp())
                {
                    myParameter.diffCurrentHp = myParameter.GetCurrentHp();
                }
            }
            else if (myParameter.diffCurrentHp < myParameter.targetDiffCurrentHp)
            {
                // After recovery, the display climbs at 150 HP per second, truncated each frame.
                // For example, deltaTime 0.05 adds (int)7.5 = 7.
                myParameter.diffCurrentHp += (int)(150 * deltaTime);

                // Clamped to both the target and the real HP, so it never overshoots.
                if (myParameter.diffCurrentHp > myParameter.targetDiffCurrentHp)
                {
                    myParameter.diffCurrentHp = myParameter.targetDiffCurrentHp;
                }

                if (myParameter.diffCurrentHp > myParameter.GetCurrentHp())
                {
                    myParameter.diffCurrentHp = myParameter.GetCurrentHp();
                }
            }

            // Once the display meets the real HP, the root snaps back to its rest position, the
            // pending change is cleared, and UpdateCastleModel decides whether the model should
            // change.
            if (myParameter.diffCurrentHp == myParameter.GetCurrentHp())
            {
                transform.localPosition = defPosition;

                myParameter.targetDiffCurrentHp = -1;

                UpdateCastleModel();
            }
        }
        else
        {
            // With no pending change, a Full castle moves on to Finish and starts the countdown.
            // This happens once, because the status is then no longer Full.
            if (myParameter.destructiveStatus == CastleManager.Status.Full)
            {
                myParameter.destructiveStatus = CastleManager.Status.Finish;
                finishLifeTimer = FinishLifeTime;
            }

            if (finishLifeTimer > 0)
            {
                finishLifeTimer -= deltaTime;

                if (finishLifeTimer <= 0)
                {
                    finishLifeTimer = 0f;


                    // On a non-master cooperative client the end waits for the master's result
                    // instead of running now.
                    if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop && !PhotonManager.Instance.IsMeMasterClient())
                    {
                        isWaitingForFinishEvent = true;
                    }
                    else
                    {
                        FinishMove();
                    }
                }
            }

            // Polled every update until LastWinSide is set, for example by ProcFinish.
            if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop && !PhotonManager.Instance.IsMeMasterClient() && isWaitingForFinishEvent)
            {
                if (StaticGameVarbs.LastWinSide != BattleSide.Unknown)
                {
                    isWaitingForFinishEvent = false;
                    FinishMove();
                }
            }
        }
    }

    // CastleDestroyの処理
    private void UpdateCastleModel()
    {
        // Zero HP picks full destruction. A castle at None skips the break animation, a castle at
        // Partially plays it, and one already Full or Finish is left alone.
        if (myParameter.diffCurrentHp <= 0)
        {
            // 城Full化（マルチ開始時に城が0の場合、破壊演出を飛ばす）
            if (myParameter.destructiveStatus == CastleManager.Status.None)
            {
                DirectChangeCastleStatusToFull();
            }
            // 城Full化（途中で城が0になった場合、破壊演出を再生させる）
            else if (myParameter.destructiveStatus == CastleManager.Status.Partially)
            {
                ChangeCastleStatusToFull();
            }
        }
        else if (myParameter.GetCurrentHp() <= myParameter.GetMaxHp() - myParameter.GetMaxHp() / 3.5f)
        {
            // 城Partially化（通常遷移)
            if (myParameter.destructiveStatus == CastleManager.Status.None)
            {
                ChangeCastleStatusToPartially();
            }
        }

        // プレイヤーの城の危機対応
        if (myParameter.side == BattleSide.Player)
        {
            // The danger threshold is max minus max * m_dyingRate. For example, max 700 gives 700
            // - 400 = 300. The alert fires when HP drops below it, and the flag clears only when
            // HP rises above it again.
            if (m_isDying == true)
            {
                if (myParameter.GetCurrentHp() > myParameter.GetMaxHp() - myParameter.GetMaxHp() * m_dyingRate)
                {
                    m_isDying = false;
                }
            }
            else
            {
                if (myParameter.GetCurrentHp() < myParameter.GetMaxHp() - myParameter.GetMaxHp() * m_dyingRate)
                {
                    m_isDying = true;
                    sceneBattle.messageManager.AddAlertMessage(BattleMessageManager.AlertType.CastleDying, 0);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Lowers HP like Damage but plays no hit animation and runs no finish check. If HP crosses the
    /// partial threshold, the model is swapped to the partial one at once instead of through the
    /// change animations.
    /// </summary>
    public void SilentDamage(int damage)
    {
        int currentHp = myParameter.GetCurrentHp();
        currentHp -= damage;
        if (currentHp <= 0)
        {
            currentHp = 0;
        }

        myParameter.SetCurrentHp(currentHp);
        // Setting the target makes UpdateCastleStatus ease the displayed HP down and then run
        // UpdateCastleModel.
        myParameter.targetDiffCurrentHp = currentHp;

        // 半壊に差し掛かった場合、演出を飛ばして半壊状態にする
        if (myParameter.GetCurrentHp() <= myParameter.GetMaxHp() - myParameter.GetMaxHp() / 3.5f
            && myParameter.destructiveStatus == CastleManager.Status.None)
        {
            // Runs the same steps as the end of ChangeCastleStatusPartiallyCoroutine, without the
            // change1 and change2 animations.
            castleManager.DetachNormalEffect(myParameter.side);
            effectManager.StartEffect("eff_1107_0", GetAdjustedPosition(transform.position), true);
            castleManager.ChangeFixedCastleStatus(myParameter.side, CastleManager.Status.Partially);
            // The model was swapped, so the Animation is taken from the new child.
            this.castleAnimation = GetCastleChildTransform().gameObject.GetComponent<Animation>();
            isFinishChangedToPartiallyModel = true;
            effectManager.StartEffect("eff_1102_0_l", GetAdjustedPosition(transform.position), true);
            PlayMoveAnimation();
            isStartPartiallyCoroutine = false;
        }
    }

    /// <summary>
    /// 城の位置から城の表面の位置を算出する
    /// </summary>
    /// <returns>城の表面の座標</returns>
    /// <param name="position">城の座標.</param>
    private Vector3 GetAdjustedPosition(Vector3 position)
    {
        // Raises the point by AdjustmentY. For example, (2, 0, 3) becomes (2, 5, 3).
        return new Vector3(position.x, position.y + AdjustmentY, position.z);
    }

    /// <summary>
    /// Returns false only while full destruction runs. Otherwise it cancels any partial change in
    /// progress, restores the intact model and its effects if the partial model was in place, and
    /// returns true.
    /// </summary>
    private bool RecoveryCastleModelFromPartiallyToNone()
    {
        if (isStartFullCoroutine == true)
        {
            // 全壊中は回復しない
            return false;
        }

        if (isStartPartiallyCoroutine == true)
        {
            // 変化演出中なら止める
            if (changeStatusCoroutine != null)
            {
                StopCoroutine(changeStatusCoroutine);
                changeStatusCoroutine = null;
            }
            isStartPartiallyCoroutine = false;
        }

        if (isFinishChangedToPartiallyModel == true)
        {
            // モデルを戻す（城は完全に壊れてないが、リカバリ--すると、予約してたHPに達して半壊演出が再生されてしまうので、すぐ削除しておきたい）
            castleManager.ChangeFixedCastleStatus(myParameter.side, CastleManager.Status.None);
            effectManager.StopEffect("eff_1102_0_l");
            effectManager.StopEffect("eff_1107_0");

            // Detaching and then attaching resets the normal effect for this side on the restored
            // model.
            castleManager.DetachNormalEffect(myParameter.side);
            castleManager.AttachNormalEffect(myParameter.side);

            // Refreshes castleAnimation from the restored model and restarts move.
            PlayMoveAnimation();

            isFinishChangedToPartiallyModel = false;
        }
        return true;
    }
    
    private void DirectChangeCastleStatusToFull()
    {
        StartCoroutine(DirectChangeCastleStatusToFullCoroutine());
    }

    /// <summary>
    /// 全壊演出を省いて、すぐにモデルを全壊モデルに変更する
    /// </summary>
    /// <returns>The castle status to full coroutine.</returns>
    private IEnumerator DirectChangeCastleStatusToFullCoroutine()
    {
        // The flag is set first so that recovery and the move fallback in DoUpdate stay off for
        // the whole sequence.
        isStartFullCoroutine = true;

        StartCoroutine(ChangeCastleStatusFullEffect1Coroutine());
        StartCoroutine(ChangeCastleStatusFullEffect2Coroutine());

        // Waits FinishLifeTime + 0.4 = 3.4 seconds, the same delay as
        // ChangeCastleStatusFullEffect2Coroutine, before change2 plays and the Full model is
        // swapped in.
        yield return new WaitForSeconds(FinishLifeTime + 0.4f);

        yield return StartCoroutine(ChangeCastleStatusFullChildCoroutine());
    }

    private void ChangeCastleStatusToFull()
    {
        StartCoroutine(ChangeCastleStatusFullCoroutine());
    }

    private IEnumerator ChangeCastleStatusFullCoroutine()
    {
        isStartFullCoroutine = true;
        // A partial change still running is stopped so that its later swap to the partial model
        // cannot land after the full destruction.
        if (isStartPartiallyCoroutine == true)
        {
            if (changeStatusCoroutine != null)
            {
                StopCoroutine(changeStatusCoroutine);
                changeStatusCoroutine = null;
            }
            isStartPartiallyCoroutine = false;   
        }

        StartCoroutine(ChangeCastleStatusFullEffect1Coroutine());
        StartCoroutine(ChangeCastleStatusFullEffect2Coroutine());

        // Unlike the direct path, change2 plays at once, and the two effect coroutines run
        // alongside it.
        yield return StartCoroutine(ChangeCastleStatusFullChildCoroutine());
    }

    private IEnumerator ChangeCastleStatusFullEffect1Coroutine()
    {
        // The sound plays at once. After 0.83 seconds the normal and partial effects are removed
        // and the destruction effect is spawned.
        PlayCrispSe("Play_se_0719");
        yield return new WaitForSeconds(0.83f);

        castleManager.DetachNormalEffect(myParameter.side);
        effectManager.StopEffect("eff_1102_0_l");
        effectManager.SimpleStartEffect(DestructionCastle, this.transform.position);
    }

    private IEnumerator ChangeCastleStatusFullEffect2Coroutine()
    {
        // Fires 3.4 seconds after the sequence starts, whichever path started it.
        yield return new WaitForSeconds(FinishLifeTime + 0.4f);
        effectManager.StartEffect("eff_1105_0_l", GetAdjustedPosition(transform.position), true);

        cameraManager.FixedShake(ShakeGameObject.ShakeType.VHRandom, 0.05f, 0.5f, false);
    }

    private IEnumerator ChangeCastleStatusFullChildCoroutine()
    {
        // Waits frame by frame until change2 stops, then swaps to the Full model and clears the
        // flag.
        castleAnimation.Play("change2");

        while (castleAnimation.IsPlaying("change2"))
        {
            yield return 0;
        }

        castleManager.ChangeFixedCastleStatus(myParameter.side, CastleManager.Status.Full);
        isStartFullCoroutine = false;
    }

    private void ChangeCastleStatusToPartially()
    {
        // Ignored while a partial change runs, so repeated calls from UpdateCastleModel do not
        // restart it.
        if (isStartPartiallyCoroutine == true)
        {
            return;
        }

        isStartPartiallyCoroutine = true;

        castleManager.DetachNormalEffect(myParameter.side);
        effectManager.StartEffect("eff_1107_0", GetAdjustedPosition(transform.position), true);
        PlaySe("Play_se_0718");
        // The IEnumerator is kept so that StopCoroutine can cancel this exact run.
        changeStatusCoroutine = ChangeCastleStatusPartiallyCoroutine();
        StartCoroutine(changeStatusCoroutine);

        if (myParameter.side == BattleSide.Player)
        {
            sceneBattle.messageManager.AddAlertMessage(BattleMessageManager.AlertType.CastlePartialDestruction, 0);
        }
    }

    private IEnumerator ChangeCastleStatusPartiallyCoroutine()
    {
        // Order: change2 on the intact model, swap to the partial model, fetch its Animation,
        // change1 on the new model, then back to move.
        castleAnimation.Play("change2");

        while (castleAnimation.IsPlaying("change2"))
        {
            yield return 0;
        }

        castleManager.ChangeFixedCastleStatus(myParameter.side, CastleManager.Status.Partially);
        this.castleAnimation = GetCastleChildTransform().gameObject.GetComponent<Animation>();
        isFinishChangedToPartiallyModel = true;
        effectManager.StartEffect("eff_1102_0_l", GetAdjustedPosition(transform.position), true);
        castleAnimation.Play("change1");

        while (castleAnimation.IsPlaying("change1"))
        {
            yield return 0;
        }

        PlayMoveAnimation();
        isStartPartiallyCoroutine = false;
    }

    #region その他の処理
    /// <summary>
    /// Runs only while no judge is set. Single play calls GameEndProc. In multiplayer PvP with the
    /// flag clear, it proceeds only once PvP ResultData exists. In every other multiplayer case it
    /// sets the flag and calls MultiGameEndProc.
    /// </summary>
    private void FinishMove()
    {
        if (StaticGameVarbs.judge == BattleJudge.None)
        {
            if (StaticGameVarbs.IsMultiPlay == true)
            {
                // 4v4などの複数対戦があるとき、isSendGameEndEventをもとに、実際にサーバに戦闘結果を送るか判定しているので、この判定はその前に行っておく
                if (StaticGameVarbs.BattleMode == BattleMode.PvP && !isSendGameEndEvent)
                {
                    if (PvP.StaticStatus.ResultData != null)
                    {
                        // Indexing UserBPDict with the local user's id throws if that id is
                        // absent.
                        Console.LogWarning(string.Format("PvPResult: MatchingType={0} WinSide={1} LoseType={2} (myBP:{3}>>{4})",
                            PvP.StaticStatus.SelectMatchingType,
                            PvP.StaticStatus.ResultData.WinSide,
                            PvP.StaticStatus.ResultData.NowLoseType,
                            PvP.StaticStatus.ResultData.UserBPDict[StaticGameVarbs.PlayerUserStatus.UserID].OldBp,
                            PvP.StaticStatus.ResultData.UserBPDict[StaticGameVarbs.PlayerUserStatus.UserID].NewBp), true);

                        // 通常サーバ送信防止
                        isSendGameEndEvent = true;

                        // この処理は、「リザルトが出た場合」かつ「複数対戦じゃない場合」に通る
                        // 複数対戦の場合には、SceneMultiBattle.UpdateRecieveResultでresultDataを取得しないとPvPResultが出ないので、
                        // 複数PvP対戦では、このフラグを下げたらだめ
                        CastleController targetController = Toolbox.Get<SceneManager>().CurrentScene.Get<CastleManager>().GetCastleController(myParameter.side);
                        // The end is processed through the controller that CastleManager holds for
                        // this castle's side.
                        targetController.MultiGameEndProc();
                    }
                }
                else
                {
                    isSendGameEndEvent = true;
                    MultiGameEndProc();
                }
            }
            else
            {
                GameEndProc();
            }
        }
    }

    /// <summary>
    /// Records a castle-destroy win or loss with the rank of the winning side, then removes this
    /// side's castle parameters. Any side other than Enemys or Player only removes the parameters.
    /// </summary>
    public void GameEndProc()
    {
        BaseSceneBattle bm = Toolbox.Get<SceneManager>().CurrentScene as BaseSceneBattle;
        switch (myParameter.side)
        {
            case BattleSide.Enemys:
                bm.SetBattleWin(JudgeType.CastleDestroy, bm.GetBattleJudgeRank(BattleSide.Player));
                break;
            case BattleSide.Player:
                bm.SetBattleLose(JudgeType.CastleDestroy, bm.GetBattleJudgeRank(BattleSide.Enemys));
                break;
            default:
                break;
        }
        castleManager.RemoveParamCastle(myParameter.side);
    }

    // マルチ用
    public void MultiGameEndProc()
    {
        // Same as GameEndProc, but for SceneMultiBattle. The cast gives null if the current scene
        // is of another type.
        SceneMultiBattle bm = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
        switch (myParameter.side)
        {
            case BattleSide.Enemys:
                bm.SetBattleWin(JudgeType.CastleDestroy, bm.GetBattleJudgeRank(BattleSide.Player));
                break;
            case BattleSide.Player:
                bm.SetBattleLose(JudgeType.CastleDestroy, bm.GetBattleJudgeRank(BattleSide.Enemys));
                break;
        }
        castleManager.RemoveParamCastle(myParameter.side);
    }
    #endregion

    /// <summary>
    /// CastleParameterをセットし、初回のモデルをCastleParameterに応じて作成する
    /// </summary>
    /// <param name="param"></param>
    public void SetCastleParameter(CastleParameter param)
    {
        multiBattleCastleController.SetCastleParameter(param);
    }

    #region ダメージ処理

    /// <summary>
    /// Ignored once HP is already zero, so damage to a fallen castle cannot start the finish again.
    /// HP is clamped at zero. For example, 120 HP taking 300 becomes 0.
    /// </summary>
    public void Damage(int damage)
    {
        int currentHp = myParameter.GetCurrentHp();
        if (currentHp <= 0)
        {
            return;
        }

        currentHp -= damage;
        if (currentHp <= 0)
        {
            currentHp = 0;
        }

        myParameter.SetCurrentHp(currentHp);
        myParameter.targetDiffCurrentHp = currentHp;

        // Hit restarts from the beginning unless a change animation is playing, so damage does not
        // interrupt a destruction sequence.
        if (castleAnimation.IsPlaying("change1") == false
            && castleAnimation.IsPlaying("change2") == false)
        {
            if (castleAnimation.IsPlaying("hit"))
            {
                castleAnimation.Stop("hit");
            }
            castleAnimation.CrossFade("hit", rotateTime);
        }

        // Passing true starts the finish path in DamagedAction.
        DamagedAction(currentHp <= 0);

        if (myParameter.side == BattleSide.Player)
        {
            sceneBattle.Get<BattleDamageIconManager>().ShowIconWithDamage(BattleDamageIconManager.Type.Castle);
        }
    }
    #endregion

    #region 回復
    public bool Recovery(int recovery)
    {
        // The HP change itself happens in the multiplayer controller, and a false result there
        // ends the call.
        if (multiBattleCastleController._Recovery(recovery) == false)
        {
            //　ここから先の処理はやめて帰る。
            return false;
        }

        bool isSuccessed = false;
        // The model goes back to intact only above the partial threshold. For example, max 3500
        // needs more than 2500. Otherwise the method returns false.
        if (myParameter.GetCurrentHp() > myParameter.GetMaxHp() - myParameter.GetMaxHp() / 3.5f)
        {
            isSuccessed = RecoveryCastleModelFromPartiallyToNone();
        }

        return isSuccessed;
    }
    #endregion

    /// <summary>
    /// ゲーム終了イベント送信フラグの初期化
    /// </summary>
    public void InitSendGameEndEventFlag()
    {
        isSendGameEndEvent = false;
    }

    public Animation GetAnimation()
    {
        return castleAnimation;
    }

    #region Override Function
    /// <summary>
    /// These overrides are left empty, so the attack and effect hooks do nothing for a castle.
    /// </summary>
    protected override void Attack()
    {
    }

    protected override void StartAttackProc()
    {
    }

    protected override void ShowDamageEffect(int current, int total)
    {
    }

    protected override void ShowAttackEffect(string e)
    {
    }

    /// <summary>
    /// A point is in sight when some castle cell is within outLook on x and some cell, possibly a
    /// different one, is within outLook - 1 on y. Each axis stays true once matched. For example,
    /// with outLook 3, cells (0,0) and (10,10) and point (2,9), x matches at (0,0) and y at
    /// (10,10), so the result is true.
    /// </summary>
    public override bool IsInSight(Point a_point)
    {
        if (isSight == false)
        {
            return false;
        }

        if (gridConverter == null)
        {
            // Fetched on first use and kept afterwards.
            gridConverter = stageManager.GetGridConverter();
        }

        // Uses the grid cells of this castle's own side.
        List<Point> targetCastleGridList = (myParameter.side == BattleSide.Player) ? castleManager.GetPlayerCastleGridList() : castleManager.GetEnemyCastleGridList();
        bool xRange = false;
        bool yRange = false;

        foreach (Point point in targetCastleGridList)
        {
            if (xRange == false)
            {
                xRange = Math.Abs(a_point.x - point.x) <= outLook;
            }
            if (yRange == false)
            {
                yRange = Math.Abs(a_point.y - point.y) <= outLook - 1f; // -1で調整
            }

            if (xRange == true && yRange == true)
            {
                return true;
            }
        }

        return false;
    }

    #endregion
}
