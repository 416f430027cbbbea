/*
 * Runs the opening camera and the battle-start sequence. PlayStartCamera picks start and goal from
 * the map (reversed for a PvP guest) and arms the sequence. PlayStartCameraDirection, called each
 * frame from OnUpdate, waits for the fade, chases the goal, pauses, and chases back at a speed
 * scaled to take about FRAME_TOTAL_SECOND_CAMERA frames. After a second pause it starts the
 * battle, or in PvP notifies the master. PlayBattleStart shows the start animation, and
 * OnFinishBattleStartAnim hands control to the player and the enemies.
 */
using PvP;
using UnityEngine;

/// <summary>
/// バトル画面のUI制御部分
/// </summary>
public partial class ScreenBattle : GarbezaScreenBase {
    #region 開始カメラ演出

    /// <summary>
    /// 最初に発動して遅延カメラ
    /// </summary>
    public void PlayStartCamera() {
        // A missing map, or a zero start or end coordinate, disables the camera move. The fade
        // wait still runs and then starts the battle directly.
        if (StaticGameVarbs.BattleInObjects == null || StaticGameVarbs.BattleInObjects.Map == null || StaticGameVarbs.BattleInObjects.Map.StartCoordinate == Vector3.zero || StaticGameVarbs.BattleInObjects.Map.EndCoordinate == Vector3.zero) {
            isEnableStartCameraDirection = false;
        } else {
            camStartPosition = StaticGameVarbs.BattleInObjects.Map.StartCoordinate;
            camGoalPosition = StaticGameVarbs.BattleInObjects.Map.EndCoordinate;

            // 知略対戦
            if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp && StaticGameVarbs.IsMultiPvPGest) {
                // The guest's move runs the other way.
                camStartPosition = StaticGameVarbs.BattleInObjects.Map.EndCoordinate;
                camGoalPosition = StaticGameVarbs.BattleInObjects.Map.StartCoordinate;
            }
        }

        // カメラ追従の初期化
        isWaitingFinishFading = true;

        // チュートリアルバトル以外の場合スキルカットイン演出再生
        if ( ! Tutorial.isInTutorialBattle )
        {
            this.PlayAbilityEffect();
        }
    }

    /// <summary>
    /// カメラを城から始点へ動かすカメラ演出
    /// </summary>
    private void PlayStartCameraDirection() {
        if (isEnableStartCameraDirection) {
            if (isWaitingFinishFading && !ScreenMaskFade.IsFading()) {
                isWaitingFinishFading = false;
                //静的バトル時音声再生
                // 年代
                string agestr = AgeString.Instance.GetAgeStringForBattle();
                Toolbox.Get<SoundManager>().SetStateParameter("history", agestr);
                Toolbox.Get<SoundManager>().PlaySe("Play_jin_006");

                cameraManager.SetActivePinchEvent(false);
                cameraManager.SetActiveOrthographicSize(false);

                // The first chase passes half the XZ distance between start and goal; for example,
                // points 20 apart pass 10.
                float frameAll = Vector2.Distance(new Vector2(camStartPosition.x, camStartPosition.z),
                                                  new Vector2(camGoalPosition.x, camGoalPosition.z));
                cameraManager.SetSmoothChase( false );
                cameraManager.ChasePosition(camGoalPosition, frameAll / 2f);
            }

            //最初城から出て、次に始点のスライムのところにカメラが移動する。
            Vector3 cameraPosition = currentScene.Get<CameraManager>().GetCameraPosition();

            // Phase one ends within 0.5 of the goal after more than cameraFirstStayTime seconds
            // there. The chase back uses a speed scaled so it takes about
            // FRAME_TOTAL_SECOND_CAMERA frames.
            if (!isWaitingFinishFading && !isFinishCamera1Waiting && PhysicCalculator.Instance.IsInCircleRange(cameraPosition, camGoalPosition, 0.5f)) {
                currentScene.Get<CameraManager>().StopChase();
                if (cameraFirstStayCounter > cameraFirstStayTime) {
                    cameraFirstStayCounter = 0.0f;
                    isFinishCamera1Waiting = true;
                    cameraManager.SetSmoothChase( true );

                    cameraSpeedRatio = CalcCameraSpeedLerpRatio(cameraPosition, camStartPosition, BASE_CAMERA_SPEED, FRAME_TOTAL_SECOND_CAMERA);
                    cameraManager.ChasePosition(camStartPosition, BASE_CAMERA_SPEED * cameraSpeedRatio);
                } else {
                    cameraFirstStayCounter += Time.deltaTime;
                }
            }

            //始点付近にあるスライムまでゆっくり行く
            if (!isWaitingFinishFading && isFinishCamera1Waiting && !isFinishCamera2Waiting && PhysicCalculator.Instance.IsInCircleRange(cameraPosition, camStartPosition, 0.65f)) {
                // Phase two ends within 0.65 of the start after more than cameraSecondStayTime
                // seconds. PvP reports to the master; other modes start the battle immediately.
                if (cameraSecondStayCounter > cameraSecondStayTime) {
                    cameraSecondStayCounter = 0.0f;
                    isFinishCamera2Waiting = true;
                    cameraManager.SetSmoothChase(true);
                    cameraManager.SetActiveOrthographicSize(true);

                    if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp) {
                        PhotonManager.Instance.SendFinishPlayStartCameraEventToMaster();
                    } else {
                        PlayBattleStart();
                    }
                } else {
                    cameraSecondStayCounter += Time.deltaTime;
                }
            }
        } else if (isWaitingFinishFading && !ScreenMaskFade.IsFading()) {
            // Without the camera move, the battle starts as soon as the fade ends.
            isWaitingFinishFading = false;
            //静的バトル時音声再生
            // 年代
            string agestr = AgeString.Instance.GetAgeStringForBattle();
            Toolbox.Get<SoundManager>().SetStateParameter("history", agestr);
            Toolbox.Get<SoundManager>().PlaySe("Play_jin_006_pvp");

            PlayBattleStart();
        }
    }

    /// <summary>
    /// Lerp移動で目標に近づくまでのフレーム数から速度倍率を求める
    /// </summary>
    private float CalcCameraSpeedLerpRatio(Vector3 start, Vector3 goal, float speed, float frameCount) {
        // Simulates Lerp steps of speed × 0.033 until within 0.5 on XZ, then divides the step
        // count by frameCount; more than 100 loops returns 1. For example, speed 1.25 and points
        // 20 apart take 88 steps, giving 88 / 30 ≈ 2.93.
        int v_loopCount = 0;
        int v_frame = 0;
        Vector3 v_position = start;
        while (true) {
            v_position = Vector3.Lerp(v_position, goal, speed * 0.033f);
            v_frame++;
            float v_distance = Vector2.Distance(new Vector2(v_position.x, v_position.z), new Vector2(goal.x, goal.z));
            if (v_distance <= 0.5f) {
                break;
            }
            v_loopCount++;
            if (v_loopCount > 100) {
                return 1.0f;
            }
        }
        return v_frame / frameCount;
    }

    /// <summary>
    /// 等速移動で目標に近づくまでのフレーム数から速度倍率を求める
    /// </summary>
    private float CalcCameraSpeedTowardRatio(Vector3 start, Vector3 goal, float speed, float frameCount) {
        // Same approach with MoveTowards steps of speed × Time.deltaTime and a 1000-loop cap.
        int v_loopCount = 0;
        int v_frame = 0;
        Vector3 v_position = start;
        while (true) {
            v_position = Vector3.MoveTowards(v_position, goal, speed * Time.deltaTime);
            v_frame++;
            float v_distance = Vector2.Distance(new Vector2(v_position.x, v_position.z), new Vector2(goal.x, goal.z));
            if (v_distance <= 0.5f) {
                break;
            }
            v_loopCount++;
            if (v_loopCount > 1000) {
                return 1.0f;
            }
        }
        return v_frame / frameCount;
    }
    #endregion

    #region バトル開始演出

    /// <summary>
    /// バトルスタートのアニメーションを再生する
    /// </summary>
    public void PlayBattleStart() {
        // Guarded by the front layer's state.
        if (goFront.activeSelf) {
            return;
        }
        goFront.SetActive(true);
        m_BattleStartSsPlayer.gameObject.SetActive(true);
        m_BattleStartSsPlayer.Play(false, OnFinishBattleStartAnim);
        Toolbox.Get<SoundManager>().PlaySe("Play_se_0812", (System.Action)null);
        StartCoroutine(SetStartCameraViewCoroutine());
    }

    /// <summary>
    /// バトルスタートのアニメーション終了時、バトルを開始する
    /// </summary>
    public void OnFinishBattleStartAnim() {
        m_BattleStartSsPlayer.gameObject.SetActive(false);
        goFront.SetActive(false);

        // Solo starts with player 1. Multiplayer starts with the lowest player number this client
        // owns, and only the host starts the enemies. The player is then made current and focused
        // and plays a voice; the state becomes Battle and input opens.
        int v_playerNo = 1;
        int v_slotIndex = 0;
        if (StaticGameVarbs.IsMultiPlay) {
            v_playerNo = PhotonManager.Instance.GetMyMinPlayerNo();
            v_slotIndex = PhotonManager.Instance.GetMyMinPlayerSlotIndex();
            if (StaticGameVarbs.IsMultiPlayerHost) {
                currentScene.Get<EnemyManager>().StartMultiBattle();
            }
            Toolbox.Get<SoundManager>().StopSE("jin_006_pvp", null, null);
            currentScene.PlayBattleBgm();
        } else {
            Toolbox.Get<SoundManager>().StopSE("jin_006", null, null);
            currentScene.PlayBattleBgm();
            currentScene.Get<EnemyManager>().StartSingleBattle();
        }

        playerManager.GetPlayerController(v_playerNo).ChangeCurrentPlayer(Vector3.zero, false);
        playerManager.SetFocusPlayer(v_playerNo, 6.0f);

        CharacterParameter v_parameter = playerManager.GetPlayerParameter(v_playerNo);
        string v_voiceName = SoundNames.Instance.GetPlayerBattleVoiceEventName(v_parameter.GetModelId(), SoundNames.BattleVoiceType.Select, 1, 1);
        playerManager.GetPlayerController(v_playerNo).PlayCrispVoice(v_voiceName);

        currentScene.SetGameState(GameStatus.Battle);
        currentScene.SetExitButtonEnable(true);
        SetAllInputRectActive(true);
        currentScene.Get<CameraManager>().SetActivePinchEvent(true);
        currentScene.Get<BattleDamageIconManager>().SetHideSceneState(false);
    }
    #endregion
}
