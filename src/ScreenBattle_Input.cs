/*
 * Handles input and sets the HUD for the battle screen. Field drags set a goal that UpdateDragMove
 * eases the minimap view toward. Slot taps, the exit and give-up flow, co-op strategy messages
 * that close on an outside touch, tutorial guides and shields, floating HP bars, status and action
 * icons, damage animations and the PvP result and rematch flow are handled here. Most setters take
 * a 0-based player index and convert it to a HUD slot with GetPlayerIndexWithEmpty before
 * indexing. The rematch code reacts to network state in StaticStatus and ends in PvPNonRematchAct
 * once no rematch will happen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PvP;
using UnityEngine;
/// <summary>
/// バトル画面の入力受け取り部分
/// </summary>
public partial class ScreenBattle : GarbezaScreenBase
{
    #region 画面操作
    /// <summary>
    /// ドラッグ距離によるスクロール速度の倍率
    /// </summary>
    private float GetDragSpeedRatio( float distance )
    {
        // Tiered by pointer movement since the last stored position: up to 9 gives 0.3, up to 30
        // gives 0.5, and more gives 1. For example, a move of 20 gives 0.5, so the camera goal
        // steps 6 × 0.5 = 3 units.
        if ( distance <= 9.0f )
        {
            return 0.3f;
        }
        if ( distance > 9.0f && distance <= FRAME_TOTAL_SECOND_CAMERA )
        {
            return 0.5f;
        }
        return 1.0f;
    }

    /// <summary>
    /// 各プレイヤー用の操作系の再設定を更新
    /// </summary>
    public void BattleRectDrag( InputPartsUI btn, Vector2 position ) //プレーヤー操作用に改造
    {
        //チュートリアルの制御
        if ( operationForcing != null && ! operationForcing.IsValidSwipe() )
        {
            return;
        }

        // Drags are ignored while the current player's status is opening a skill.
        PlayerController v_playerController = playerManager.GetPlayerController( playerManager.GetCurrentPlayerNo() );
        if ( v_playerController != null )
        {
            if ( BaseStatus.IsOpeningSkill( v_playerController.GetStatus() ) )
            {
                return;
            }
        }

        // inputPosition is refreshed every frame by UpdateDragMove, so distance is the motion
        // since then. A distance of 3 or less does nothing.
        Vector2 nowPosition = Input.mousePosition;
        float distance = Vector2.Distance (inputPosition, nowPosition);

        if ( distance > dragProtectDistance )
        {
            if (!isDrag)
            {
                isDrag = true;
            }

            cameraManager.ZoomAnimClear();

            // The goal is the minimap view point moved against the drag direction by a fixed
            // length: 6 times the speed ratio, whatever the exact distance within a tier.
            Vector2 moveVec = nowPosition - inputPosition;
            Vector2 moveNormarize = moveVec.normalized;

            Vector3 amount = new Vector3( moveNormarize.x, moveNormarize.y, 0.0f );

            moveAmount = amount * 6.0f * GetDragSpeedRatio( distance );

            Vector3 pos = m_minimap.viewPoint;
            dragGoal = pos - moveAmount;

            // Marks the camera as driven by the map view.
            cameraManager.MapViewFlag = true;
        }
    }

    public void BattleRectClick( InputPartsUI btn, bool pr ) //プレーヤー操作用に改造
    {
        // A release ends a drag; a press changes nothing.
        if ( isDrag )
        {
            if (!pr)
            {
                isDrag = false;
            }
        }
    }

    private void UpdateDragMove()
    {
        // マウスの位置を更新する
        inputPosition = Input.mousePosition;

        if ( isDrag && m_minimap != null )
        {
            Vector3 v_pos = m_minimap.viewPoint;

            // カメラの拡大・縮小率によってスクロールスピードを調整する
            Vector3 goalEachSpeed = Vector3.Lerp( v_pos, dragGoal, CameraManager.dragSpeed * cameraManager.GetDragSpeedRateByViewSize() * Time.deltaTime );
            // The view covers a fraction of the remaining way each frame, scaled by drag speed,
            // view size rate and frame time, so it slows as it nears dragGoal.
            m_minimap.UpdatePosition( goalEachSpeed );
        }
    }

    private void InitializeMiniMap( Transform a_anchor )
    {
        GameObject child = null;
        if ( Utility.FindChildNullCheck( a_anchor, GameConst.FILE_DEF_PATH + "/AllMap", out child ) )
        {
            // The minimap is attached at runtime and gets MapClick as its press handler.
            m_minimap = child.AddComponent<Minimap>();
            m_minimap.Initialize(currentScene, MapClick);
        }
    }

    public void UpdateMiniMapHeartDefault()
    {
        if (m_minimap == null)
        {
            return;
        }
        m_minimap.UpdateHeartDefault();
    }

    public void SetMiniMapPlayerActive(int id, bool tf)
    {
        if (m_minimap == null)
        {
            return;
        }

        m_minimap.SetPlayerActive(id, tf);
    }

    public void SetMiniMapEnemyActive(int id, bool tf)
    {
        if (m_minimap == null)
        {
            return;
        }

        m_minimap.SetEnemyActive(id, tf);
    }

    public void SetMiniMapInputRectActive(bool tf)
    {
        if (m_minimap == null)
        {
            return;
        }

        m_minimap.SetInputRectActive(tf);
    }

    public void MiniMapMoveStop()
    {
        if (m_minimap == null)
        {
            return;
        }

        m_minimap.pressFlag = false;
    }

    /// <summary>
    /// プレーヤー操作用に改造
    /// </summary>
    /// <param name="btn">Button</param>
    private void MapClick( InputPartsUI btn, bool pr )
    {
        // Forwards presses to the minimap unless tutorial forcing forbids swipes, the player
        // manager is not available yet, or the current player is opening a skill.
        if ( operationForcing != null && ! operationForcing.IsValidSwipe() )
        {
            return;
        }

        // たまにPlayerManagerがいないタイミングあり。
        if ( playerManager == null )
        {
            return;
        }

        PlayerController v_playerController = playerManager.GetPlayerController( playerManager.GetCurrentPlayerNo() );

        if ( v_playerController != null )
        {
            if ( BaseStatus.IsOpeningSkill( v_playerController.GetStatus() ) )
            {
                return;
            }
        }

        if ( m_minimap == null )
        {
            return;
        }

        m_minimap.Press(pr);
    }

    /// <summary>
    /// 各プレイヤー用の操作系対応
    /// </summary>
    public void UIClickAnime( InputPartsUI btn )
    {
        // Plays the icon button click of the slot whose change or summon input matches btn.
        for ( int i = 0; i < CHARACTER_MAX; i++ )
        {
            if ( btn == m_InputPlayerChangeBtn[i] || btn == m_InputPlayerSummonBtn [i] )
            {
                m_PlayerBtn[i].Click();
            }
        }
    }
    /// <summary>
    /// 各プレイヤー用の操作系対応
    /// </summary>
    public void UIFocusAnime( InputPartsUI btn )
    {
        // For the slot whose icon or select frame matches, plays the click only if the manager
        // could focus the current player.
        for ( int i = 0; i < CHARACTER_MAX; i++ )
        {
            if ( btn == m_InputPlayerBtn[i] || btn == m_InputPlayerSelectBtn[i] )
            {
                if (playerManager.FocusCurrentPlayer())
                {
                    m_PlayerBtn[i].Click();
                }
            }
        }
    }

    /// <summary>
    /// 各プレイヤー用の操作系とフォーカス対応
    /// </summary>
    public void FocusCharacter(int a_index)
    {
        playerManager.SetCurrentPlayer(a_index, true, true);
    }

    public void ChangeCurrentPlayer(int a_index)
    {
        // Under forcing that blocks swipes, switching is still allowed to the player whose damage
        // icon the tutorial permits. a_index is 1-based; with two players, a_index 2 is checked as
        // slot number 4.
        if (operationForcing != null && !operationForcing.IsValidSwipe())
        {
            int playerNo = GetPlayerIndexWithEmpty(a_index - 1) + 1;
            if (! operationForcing.IsValidDamageIcon(playerNo))
            {
                return;
            }
        }
        playerManager.SetCurrentPlayer(a_index, true, true);
    }

    public void FocusPlayerCastle()
    {
        if (operationForcing != null && !operationForcing.IsValidSwipe())
        {
            return;
        }
        if (cameraManager == null)
        {
            return;
        }
        // Chases the player's castle with the same 3.0 argument that FocusGuide uses.
        cameraManager.MapViewFlag = true;
        cameraManager.ChasePosition(currentScene.Get<CastleManager>().GetCastle(BattleSide.Player).transform.position, 3.0f);
    }
    #endregion

    #region エフェクト系
    public void ItemEffectPlay(Vector3 Pos)
    {
        // Creates Effect_N (N = list size + 1) under the effect parent at the drop's screen
        // position, aimed at the box of the latest pickup, the last index of DropPickupIds. obj.Id
        // first holds that box index, then is replaced by the effect id MoveEffect needs to stop
        // it.
        int Count = m_EffctAll.Count;
        Count++;

        EffectMovePrm obj = new EffectMovePrm();

        GameObject go = GarbezaUIUtility.CreateGameObject("Effect_" + Count, m_EffectAllObj, (GameObject)null);

        int itemCount = StaticGameVarbs.BattleScore.DropPickupIds.Count - 1;
        obj.Id = itemCount;

        // エフェクトを行くポジにする
        Vector3 pos = GetItemBoxPos(obj.Id);

        Pos = cameraManager.WorldToScreen(Pos);
        go.transform.localPosition = Pos;
        go.SetActive(true);

        obj.m_endPos = pos;
        obj.m_startPos = Pos;
        obj.time = 0.0f;
        obj.m_obj = go;

        obj.Id = currentScene.effectManager.StartEffect2D("eff_1203_0_l", Vector3.zero, go.transform);
        m_EffctAll.Add(obj);
    }
    #endregion

    #region EX
    public void AnimeSerect( int id )
    {
        if ( m_SelectUi[id] == null )
        {
            return;
        }
        // Blinks the select frame. The colour moves toward m_StartColor by 4 × frame time each
        // step, and the target alpha flips to 1 at or below 0.2 and to 0 at or above 0.99.
        Color exSelectColor = m_SelectUi[id].color;

        exSelectColor = Utility.Lerp(exSelectColor, m_StartColor[id], 4.0f * Toolbox.Get<TimeManager>().Dt());
        m_SelectUi[id].color = exSelectColor;
        if ( exSelectColor.a <= 0.2f )
        {
            m_StartColor[id].a = 1.0f;
        }
        else if ( exSelectColor.a >= 0.99f )
        {
            m_StartColor[id].a = 0.0f;
        }
    }

    public void AnimeSerectInit( int id )
    {
        if ( m_SelectUi[id] == null )
        {
            return;
        }
        Color exSelectColor = m_SelectUi[id].color;
        // Starts at alpha 0.9 with a target of 1, so the blink first brightens and then fades.
        exSelectColor.a = 0.9f;
        m_SelectUi[id].color = exSelectColor;
        m_SelectUi[id].gameObject.SetActive( true );
        exSelectColor.a = 1.0f;
        m_StartColor[id] = exSelectColor;
    }
    #endregion

    #region ドローン追従型HPバーを操作

    public void SetDedActive( int id, bool tf )
    {
        // Converts the player index to its slot before toggling the dead panel.
        id = GetPlayerIndexWithEmpty( id );
        m_DedAll[id].SetActive( tf );
    }

    /// <summary>死亡メッセージの表示を変更する。</summary>
    private void UpdateDedMessageActive()
    {
        // Shows or hides the revive message of each visible dead panel. It shows only for the
        // local user's character (every character outside co-op), and only when the hearts cover a
        // revive.
        bool hasEnoughHeart = playerHeartManager.CanUseHeart( GameConst.REVIVE_HEART_NUM );

        for ( int i = 0; i < m_DedAll.Length; i++ )
        {
            // 死んでいるプレイヤーのみ
            if ( m_DedAll[i] != null && m_DedAll[i].activeSelf )
            {
                bool isMychara = false;
                if ( StaticGameVarbs.NowPlayType == PlayType.MultiCoop )
                {
                    isMychara = PhotonManager.Instance.IsMyCharacter( i + 1 );
                }
                else
                {
                    isMychara = true;
                }

                if ( hasEnoughHeart )
                {
                    // The index i is a UI slot; SetDedMessageActive expects a player index, so it
                    // is converted back first.
                    SetDedMessageActive( GetPlayerNoWithEmpty( m_StartPlayerNumMax, i ), isMychara, true );
                }
                else
                {
                    SetDedMessageActive( GetPlayerNoWithEmpty( m_StartPlayerNumMax, i ), isMychara, false );
                }
            }
        }
    }
    /// <summary>
    /// 死亡メッセージの表示を変更する。
    /// </summary>
    /// <param name="isMychara"> Mycharaのことであればtrue。 </param>
    /// <param name="enoughHeart"> 十分なハートがもっていればtrue。 </param>
    private void SetDedMessageActive( int id, bool isMychara, bool enoughHeart )
    {
        // Converts the player index back to its slot. When isMychara is false, the message keeps
        // its current state.
        id = GetPlayerIndexWithEmpty( id );
		if ( isMychara && enoughHeart )
        {
            m_DeadPlayerMessage[id].SetActive( true );
		}
        else if ( isMychara && ! enoughHeart )
        {
			m_DeadPlayerMessage[id].SetActive( false );
		}
	}

    public void SetPlayerHpAllActive(int id, bool tf)
    {
        id = GetPlayerIndexWithEmpty(id);
        m_HpAll[id].SetActive(tf);
    }

    public void SetSelectUiActive(int id, bool tf)
    {
        id = GetPlayerIndexWithEmpty(id);

        m_SelectUi[id].gameObject.SetActive(tf);
        m_SelectAnimation[id].SetActive(tf);

        if (tf)
        {
            AnimeSerectInit(id);
        }
    }

    public void SetHeartHpBerPos(int id, Vector3 Pos, float Offset)
    {
        if (m_HeartGageObj == null)
        {
            return;
        }

        // The offset is added to world Z before projecting to screen space; heart bars pass -0.4
        // and unit bars 1.0.
        Pos.z += Offset;
        Pos = cameraManager.WorldToScreen(Pos);

        m_HeartGageObj[id].transform.localPosition = Pos;
    }

    public void SetHeartHpBerActive(int id, bool tf)
    {
        if (m_HeartGageObj == null)
        {
            return;
        }
        m_HeartGageObj[id].SetActive(tf);
    }

    public void SetHeartFillAmount(int id, float percent)
    {
        if (m_HeartGage == null)
        {
            return;
        }
        m_HeartGage[id].fillAmount = percent;
    }

    public void SetHeartTimeFillAmount(int id, float percent)
    {
        if (m_HeartTime == null)
        {
            return;
        }
        m_HeartTime[id].fillAmount = percent;
    }

    public void SetHeartTimeActive(int id, bool tf)
    {
        if (m_HeartTime == null)
        {
            return;
        }
        m_HeartTime[id].gameObject.SetActive(tf);
    }

    public void SetPlayerHpNum(int id, int NumHp)
    {
        // Pops the HP number: it resets to the tween's from scale and plays forward. On finish it
        // jumps to the to scale, swaps in a second handler and plays back; on that finish it
        // disables the tween at scale one. UpdateHpPosition re-anchors the label at each step, and
        // each call re-arms both stages.
        id = GetPlayerIndexWithEmpty(id);

        m_HpNum[id].text = NumHp.ToString();
		m_hpScale [id].style = UITweener.Style.Once;
		m_hpScale[id].transform.localScale = m_hpScale [id].from;
		m_hpScale[id].transform.localPosition = Vector3.right * m_hpDefaultX[id];

		m_hpScale [id].SetOnFinished( () =>
		{
			m_hpScale[id].transform.localScale = m_hpScale [id].to;
			m_hpScale[id].SetOnFinished( () =>
			{
				m_hpScale[id].enabled = false;
				m_hpScale[id].transform.localScale = Vector3.one;
                UpdateHpPosition(id);
			} );

			m_hpScale [id].PlayReverse ();
            UpdateHpPosition(id);
        } );

		m_hpScale [id].enabled = true;
		m_hpScale [id].PlayForward ();
        UpdateHpPosition(id);
    }

    public void SetPlayerFillAmount(int id, float percent)
    {
        id = GetPlayerIndexWithEmpty(id);

        m_HpGage[id].fillAmount = percent;
    }

    public void SetPlayerFieldHpBerFillAmount(int id, float percent)
    {
        id = GetPlayerIndexWithEmpty(id);

        // When this slot holds the current player, the floating current-player panel gets the same
        // fill.
        m_FieldHpGage[id].fillAmount = percent;

        if ( IsCurrentPlayer( GetPlayerNoWithEmpty( m_StartPlayerNumMax, id ) ) )
        {
            SetCurrentPlayerFieldHpBerFillAmount( percent );
        }
    }

    public void SetCurrentPlayerFieldHpBerFillAmount( float percent )
    {
        m_CurrentPlayerFieldHpGage[0].fillAmount = percent;
    }

    public void SetPlayerFieldHpBerActive(int id, bool tf)
    {
        // nowId keeps the player index for IsCurrentPlayer. When the current player's bar would be
        // shown, it is hidden again because the current-player panel takes its place.
        int nowId = id;
        id = GetPlayerIndexWithEmpty(id);
        m_FieldGageAll[id].SetActive(tf);

        if ( IsCurrentPlayer( nowId ) )
        {
            if ( tf )
            {
                m_FieldGageAll[id].SetActive( false );
            }
            SetCurrentPlayerFieldHpBerActive(tf);
        }
    }

    public void SetCurrentPlayerFieldHpBerActive(bool tf)
    {
        m_CurrentPlayerStateInfo[0].SetActive(tf);
    }

    public void SetPlayerFieldHpBerPos(int id, Vector3 Pos, float Offset)
    {
        id = GetPlayerIndexWithEmpty(id);

        if ( m_FieldGageAll == null )
        {
            return;
        }
        Pos.z += Offset;
        Pos = cameraManager.WorldToScreen(Pos);

        m_FieldGageAll[id].transform.localPosition = Pos;

        // The current-player panel follows the same screen position.
        if ( IsCurrentPlayer( GetPlayerNoWithEmpty( m_StartPlayerNumMax, id ) ) )
        {
            m_CurrentPlayerStateInfo[0].transform.localPosition = Pos;
        }
    }

    public void SetCurrentPlayerFieldHpBerPos( int id, Vector3 Pos, float Offset)
    {
        id = GetPlayerIndexWithEmpty(id);
        if ( m_CurrentPlayerStateInfo == null )
        {
            return;
        }
        Pos.z += Offset;
        Pos = cameraManager.WorldToScreen(Pos);

        m_CurrentPlayerStateInfo[0].transform.localPosition = Pos;
    }

    public void ChangeCurrentActionIconSprite( ActionIconEnum action )
    {
        // None leaves the icon unchanged. Other actions set b_icn_act_0 plus the enum number; for
        // example, Battle gives b_icn_act_01.
        if ( m_CurrentPlayerActionIcon[0] != null )
        {
            // Noneは処理しない
            if ( action != ActionIconEnum.None )
            {
                if ( m_CurrentActionIcon != action )
                {
                    m_CurrentActionIcon = action;
                    int actionValue = (int)action;
                    string iconName = ActionIconNamePrefix + actionValue;
                    m_CurrentPlayerActionIcon[0].spriteName = iconName;
                }
            }
        }
    }

    public void ChangeBattleDamageIconStatus( int a_index, ActionIconEnum a_action )
    {
        if ( currentScene == null )
        {
            return;
        }

        if ( currentScene.Get<BattleDamageIconManager>() == null )
        {
            return;
        }

        // None hides the status icon of the damage icon at a_index.
        if ( a_action != ActionIconEnum.None )
        {
            int actionValue = (int)a_action;
            string iconName = ActionIconNamePrefix + actionValue;
            currentScene.Get<BattleDamageIconManager>().SetStatusIcon( a_index, iconName );
        }
        else
        {
            currentScene.Get<BattleDamageIconManager>().HideStatusIcon( a_index );
        }
    }

    /// <summary>
    /// Keeps the list free of duplicates, so ShowStatusIcon places each icon once.
    /// </summary>
    public void AddStatusIconList( StatusIconEnum status )
    {
        if ( ! statusIconList.Contains( status ) )
        {
            statusIconList.Add( status );
        }
    }

    public void RemoveStatusIconList( StatusIconEnum status )
    {
        if ( statusIconList.Contains( status ) )
        {
            statusIconList.Remove( status );
        }
    }

    public void ClearStatusIconList()
    {
        statusIconList.Clear();
    }

    public void MakeCurrentPlayerStatusIconList( int id )
    {
        ClearStatusIconList();
        // Clears the list, then lets the player's controller add its statuses through
        // _AddStatusIcon.
        BaseController baseController = playerManager.GetPlayerController( id );
        baseController._AddStatusIcon();
    }

    public void SetActiveStatusIcon(bool active)
    {
        m_CurrentPlayerDownIcon[0].gameObject.SetActive(active);
        m_CurrentPlayerUpIcon[0].gameObject.SetActive(active);
        m_CurrentPlayerPoisonIcon[0].gameObject.SetActive(active);
    }


    public void ShowStatusIcon()
    {
        // Hides all three icons, then shows the listed ones in list order at the saved X positions
        // and Y 14. The up and down tweens get the same X, so their motion stays in place. For
        // example, [Poison, Down] puts poison at the first saved X and down at the second.
        SetActiveStatusIcon(false);
        for ( int i = 0; i < statusIconList.Count; i++ )
        {
            StatusIconEnum status = statusIconList[i];

            UISprite sprite = GetStatusIconSprite( status );
            TweenPosition tween = GetStatusIconTween( status );

            if ( ! sprite.gameObject.activeSelf )
            {
                float positionX = GetStatusIconPositionX( i );
                sprite.transform.localPosition = new Vector3( positionX, 14.0f, 0.0f );

                if ( tween != null )
                {
                    tween.from = new Vector3( positionX, tween.from.y, tween.from.z );
                    tween.to = new Vector3( positionX, tween.to.y, tween.to.z );
                }

                sprite.gameObject.SetActive( true );
            }
        }
    }

    private UISprite GetStatusIconSprite( StatusIconEnum status )
    {
        switch ( status )
        {
            case StatusIconEnum.Down:
                return m_CurrentPlayerDownIcon[0];

            case StatusIconEnum.Up:
                return m_CurrentPlayerUpIcon[0];

            case StatusIconEnum.Poison:
                return m_CurrentPlayerPoisonIcon[0];

            default:
                break;
        }

        return null;
    }

    private TweenPosition GetStatusIconTween( StatusIconEnum status )
    {
        switch ( status )
        {
            case StatusIconEnum.Down:
                return m_CurrentPlayerDownIconTween[0];

            case StatusIconEnum.Up:
                return m_CurrentPlayerUpIconTween[0];

            default:
                break;
        }

        return null;
    }

    // 毎フレーム毎StatusIconを表示する場合
    private float GetStatusIconPositionX( int index )
    {
        // A fourth or later entry gets X 0.
        switch ( index )
        {
            case 0:
            return m_CurrentPlayerStatusIconPosition[0].x;

            case 1:
            return m_CurrentPlayerStatusIconPosition[1].x;

            case 2:
            return m_CurrentPlayerStatusIconPosition[2].x;

            default:
            break;
        }
        return 0.0f;
    }

    public void ChangeCurrentPlayerGage(int id) // IDはCurrentPlayerであるかないかで使用する場所が変わる
    {
        // id is a 0-based player index, converted to its slot. Copies the slot's fill to the panel
        // and re-shows the bars of living players in occupied slots. It then hides this slot's
        // bar, sets the panel's number sprite, moves the panel over the player and rebuilds the
        // status icon list.
        id = GetPlayerIndexWithEmpty(id);

        m_CurrentPlayerFieldHpGage[0].fillAmount = m_FieldHpGage[id].fillAmount;
        for ( int i = 0; i < m_FieldGageAll.Length; i++ )
        {
            if ( IsLoopSkipForTutorial( i ) || IsLoopSkipWithEmpty( m_StartPlayerNumMax, i ) )
            {
                continue;
            }

            int count = GetPlayerNoWithEmpty( m_StartPlayerNumMax, i ) + 1;
            PlayerController player = playerManager.GetPlayerController( count );
            if ( player != null && !player.isDead() )
            {
                if ( !m_FieldGageAll[i].activeSelf ) // 非アクティブなら
                {
                    m_FieldGageAll[i].SetActive( true );
                }
            }
        }

        m_CurrentPlayerNumber[0].spriteName = "b_b_num0" + ( id + 1 );
        m_FieldGageAll[id].SetActive( false );

        // Turns the 1-based slot number back into the 1-based player number.
        int pNo = GetChangePlayerNoWithEmpty( id + 1 );
        GameObject player_obj = playerManager.GetPlayer( pNo );
        SetCurrentPlayerFieldHpBerPos( id, player_obj.transform.position, 1.0f );

        if ( !m_CurrentPlayerStateInfo[0].activeSelf ) // 非アクティブなら
        {
            m_CurrentPlayerStateInfo[0].SetActive(true);
        }

        ShowStatusIcon( pNo );
    }

    public void ShowStatusIcon( int playerNo )
    {
        MakeCurrentPlayerStatusIconList( playerNo );
    }

    public void SetEnemyHpBerFillAmount(int id, float percent)
    {
        // Out-of-range ids are ignored.
        if (m_EnemyHpGage == null)
        {
            return;
        }

        if (m_EnemyHpGage.Length <= id)
        {
            return;
        }

        m_EnemyHpGage[id].fillAmount = percent;
    }

    public void SetEnemyHpBerActive(int id, bool tf)
    {
        if ( m_EnemyGageAll == null )
        {
            return;
        }

        if ( m_EnemyGageAll.Length <= id )
        {
            return;
        }

        if ( m_EnemyGageAll [id] == null )
        {
            return;
        }

        m_EnemyGageAll[id].SetActive(tf);
    }

    public void SetEnemyHpBerPos(int id, Vector3 Pos, float Offset)//ドローンカメラに追従させる。
    {
        if (m_EnemyGageAll == null)
        {
            return;
        }

        Pos.z += Offset;
        Pos = cameraManager.WorldToScreen(Pos);

        m_EnemyGageAll[id].transform.localPosition = Pos;
    }

    public void SetSummonTimeActive(int id, bool tf)
    {
        m_SummonTime[id].gameObject.SetActive(tf);
    }

    public void SetSummonTimeNumActive(int id, bool tf)
    {
        m_SummonNum[id].gameObject.SetActive(tf);
    }

    public void SetItemBoxActive( int index, bool tf )
    {
        m_ItemObjSpAll[index].gameObject.SetActive(tf);
    }

    public void SetItemBoxSpriteName( int index, string spriteName )
    {
        m_ItemObjSpAll[index].spriteName = spriteName;
    }

    public UISprite GetItemBox( int index )
    {
        return m_ItemObjSpAll[index];
    }

    public Vector3 GetItemBoxPos( int index )
    {
        // Sum of the parent's and the box's local positions; ItemEffectPlay uses it as the end
        // point of the flight.
        return m_ItemObj.transform.localPosition + m_ItemObjSpAll[index].gameObject.transform.localPosition;
    }

    public void SetAllInputRectActive( bool tf )
    {
        // Turning input off also stops minimap movement and clears the drag state.
        if ( m_PlayerMoveRect != null )
        {
            // タップ操作ブロック
            m_PlayerMoveRect.gameObject.SetActive(tf);

            // GarbezaUIButtonの受信を止める
            Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(tf);

            // フラグ初期化
            if (!tf)
            {
                MiniMapMoveStop();
                isDrag = tf;
            }
        }
    }

    public void ExitMenu( GarbezaUIButton btn )
    {
        // Ignored while the button is disabled, a give-up is under way, or a winner is set.
        // Outside multiplayer the battle is paused. From the tutorial menu or in viewer mode the
        // give-up happens at once; otherwise a box offers cancel or give up.
        if ( ! m_ExitBtn.enabled )
        {
            return;
        }

        if ( StaticGameVarbs.fGiveUp == 1 )
        {
            return;
        }

        if ( StaticGameVarbs.LastWinSide != BattleSide.Unknown )
        {
            return;
        }

        m_PlayerMoveRect.gameObject.SetActive( false );

        if ( ! StaticGameVarbs.IsMultiPlay )
        {
            currentScene.Get<BattlePauseManager>().PauseBattle();
        }

        if ( Tutorial.isFromMenu || Tutorial.isViewer )
        {
            GiveUpResponseAct();
        }
        else
        {
            IsOpenGiveupWindow = true;
            MessageBoxManager.MsgData v_messageData = new MessageBoxManager.MsgData();
            v_messageData.TitleText = SystemText.GetText( "txt_continue_010" );
            v_messageData.Text = SystemText.GetText( "txt_continue_009" );
            v_messageData.FontSize = 22;
            v_messageData.BtnActs = new MessageBoxManager.BtnActData[2];
            v_messageData.BtnActs [0] = new MessageBoxManager.BtnActData();
            v_messageData.BtnActs [0].Act = GiveUpCancelAct;
            v_messageData.BtnActs [0].BtnName = SystemText.GetText( "txt_continue_007" );
            v_messageData.BtnActs[1] = new MessageBoxManager.BtnActData();
            v_messageData.BtnActs[1].Act = GiveUpBtnAction;
            v_messageData.BtnActs[1].BtnName = SystemText.GetText( "txt_continue_008" );
            // PvP: the text depends on whether the play type has a valid four-digit numeric
            // passcode. Confirming calls the scene's LoseSelectGiveUp instead of GiveUpBtnAction.
            if (StaticGameVarbs.BattleMode == BattleMode.PvP)
            {
                int passCode = 0;
                // 対戦後降参するかどうかのメッセージを変更する
                bool tossFlag = false;
                string temp = StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType];
                if (string.IsNullOrEmpty(temp) || ! int.TryParse(temp, out passCode) || temp.Length != 4)
                {
                    Console.Log("passCode = " + temp, true);
                }
                else
                {
                    tossFlag = true;
                }

                if (!tossFlag)
                {
                    v_messageData.Text = SystemText.GetText("txt_common_pvp_004");
                }
                else
                {
                    v_messageData.Text = SystemText.GetText("txt_common_pvp_008");
                }
                v_messageData.BtnActs[1].Act = currentScene.LoseSelectGiveUp;
            }
            Toolbox.Get<MessageBoxManager>().SetActive( v_messageData, true, GiveupWindowFinishCallback);
        }
    }

    private void GiveupWindowFinishCallback()
    {
        IsOpenGiveupWindow = false;
    }

    /// <summary>
    /// 降参するボタンを押したとき
    /// </summary>
    private void GiveUpBtnAction()
    {
        // Outside the Battle state this acts as a cancel. Otherwise it marks the give-up, hides
        // the damage icons and posts the lose request to the server.
        if(currentScene.GetGameState() != GameStatus.Battle)
        {
            GiveUpCancelAct();
            return;
        }

        StaticGameVarbs.fGiveUp = 1;
        currentScene.Get<BattleDamageIconManager>().SetHideSceneState( true );

        Toolbox.Get<ServerConnectManager>().PostRequest( ReqID.BattleLose, string.Empty );
    }

    public void GiveUpResponseAct()
    {
        // PauseBattle is called here only when paused, as in GiveUpCancelAct, while ExitMenu calls
        // it to pause, so it works as a toggle. The scene then records a checkmate loss with the
        // enemy's rank, enters GiveUp, plays the animation and is told the lose response arrived.
        // Input and the exit animation are switched off.
        if ( currentScene.Get<BattlePauseManager>().IsPaused )
        {
            currentScene.Get<BattlePauseManager>().PauseBattle();
        }

        BaseSceneBattle tempCs = currentScene;
        tempCs.SetBattleLose( JudgeType.Checkmate, tempCs.GetBattleJudgeRank( BattleSide.Enemys ) ); // 敵軍勝利
        tempCs.SetGameState( GameStatus.GiveUp );
        tempCs.PlayGiveUpAnimation();
        SetAllInputRectActive( false );
        m_ExitBtn.IsEnableAnimation = false;
        tempCs.LoseResponsed( true );
    }

    public void GiveUpCancelAct()
    {
        // Undoes ExitMenu: clears the flags, restores field input and resumes the battle if
        // paused.
        m_isExitMenu = false;
        StaticGameVarbs.fGiveUp = 0;

        m_PlayerMoveRect.gameObject.SetActive( true );

        if ( currentScene.Get<BattlePauseManager>().IsPaused )
        {
            currentScene.Get<BattlePauseManager>().PauseBattle();
        }
    }


    /// <summary>
    /// メッセージベースボタンをタップした時
    /// </summary>
    public void TapMessageBase( GarbezaUIButton btn )
    {
        if ( operationForcing != null && ! operationForcing.IsValidInstructionToEveryone() )
        {
            return;
        }

        // Solo and PvP toggle order mode and the button sprite; co-op toggles the message list.
        switch ( StaticGameVarbs.NowPlayType )
        {
            case PlayType.Solo:
            case PlayType.MultiPvp:
            default :
				m_isMessageButtonAll = !m_isMessageButtonAll;
				m_messageBaseButtonSprite.spriteName = m_isMessageButtonAll ? MessageButtonAllName : MessageButtonSingleName;
				currentScene.Get<BattleOrderManager>().IsOrderMode = m_isMessageButtonAll;
                break;

            case PlayType.MultiCoop:
                m_messageWindowTween.Toggle();
                m_isMessageListOpen = !m_isMessageListOpen;
                break;
        }
    }

    /// <summary>
    /// ボタン名の数字から指示文IDを取り、送信する
    /// </summary>
    public void SendMeg( GarbezaUIButton btn )
    {
        // The message id is the first run of digits in the button's object name, so MsgSelectBtn03
        // sends 3. PvP sends it to everyone with the current player number and leaves the list
        // open. Otherwise the list closes and the co-op scene sends the message.
        if ( ! this.m_isMessageListOpen )
        {
            return;
        }
        Match m = Regex.Match( ( (Object)btn ).name, "(\\d{1,})" );
        if ( ! m.Success )
        {
            return;
        }
        int msgID = int.Parse( m.Groups[1].Value );
        
        if ( StaticGameVarbs.BattleMode == BattleMode.PvP )
        {
            PhotonManager.Instance.SendStrategyMessageToAll( msgID, playerManager.GetCurrentPlayerNo() );
        }
        else
        {
            this.CloseMessageList();
            ( (SceneMultiBattle)currentScene ).SendStrategyMessage(msgID);
        }
    }

    /// <summary>
    /// 指示文書一覧を開いている時は一覧を閉じる
    /// </summary>
    private void CloseMessageList()
    {
        if ( !m_isMessageListOpen )
        {
            return;
        }
        m_messageWindowTween.PlayReverse();
        m_isMessageListOpen = false;
    }

    /// <summary>
    /// 画面タッチを検知し、メッセージリストを閉じるかを確定する
    /// </summary>
    /// <param name="a_touch">タッチ場所</param>
    private void MessageListTouch( Touch a_touch )
    {
        // Closes the open list when a touch ends outside the base button and every message button,
        // unless forcing blocks other input.
        if ( !m_isMessageListOpen )
        {
            return;
        }

        //チュートリアルの制御
        if ( operationForcing != null && ! operationForcing.IsValidOther() )
        {
            return;
        }

        if ( !DecideMessageListClose( a_touch.position ) )
        {
            return;
        }
        
        CloseMessageList();
    }

    /// <summary>
    /// スワイプを検知し、メッセージリストを閉じるかを確定する
    /// </summary>
    /// <param name="a_swipe">タッチ、スワイプ情報</param>
    private void MessageListSwipe( SwipeInfo a_swipe )
    {
        if ( !m_isMessageListOpen )
        {
            return;
        }

        //チュートリアルの制御
        if ( operationForcing != null && ! operationForcing.IsValidOther() )
        {
            return;
        }

        // Swipes are judged by where they start.
        if ( !DecideMessageListClose( a_swipe.startPoint ) )
        {
            return;
        }
        
        CloseMessageList();
    }

    /// <summary>
    /// メッセージリスト内をタッチしているかを判定する
    /// </summary>
    /// <returns>
    /// true : 範囲外
    /// false : 範囲内
    /// </returns>
    /// <param name="a_position">タッチ場所</param>
    private bool DecideMessageListClose( Vector2 a_position )
    {
        // Converts the screen position to UI coordinates by dividing by the resolution rate and
        // subtracting the base centre; for example, rate 2 and centre (480, 320) turn (1000, 700)
        // into (20, 30). The point is then tested against each button's box collider rect.
        Vector2 v_position = new Vector2( a_position.x / GarbezaUIResolution.ResolutionRateX - GarbezaUIResolution.BaseCenter.x, a_position.y / GarbezaUIResolution.ResolutionRateY - GarbezaUIResolution.BaseCenter.y );

        Rect v_colloderRect = GetColloderRect( this.m_messageBaseButton.gameObject, this.GetLocalPositionWithParent( this.m_messageBaseButton.transform ) );
        if ( this.IsPointInRect( v_position, v_colloderRect ) )
        {
            return false;
        }

        foreach ( GarbezaUIButton v_button in this.m_messageButtons )
        {
            Rect v_colloderRectNote = this.GetColloderRect( v_button.gameObject, this.GetLocalPositionWithParent( v_button.transform ) );
            if ( this.IsPointInRect( v_position, v_colloderRectNote ) )
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// コライダー情報を取得する
    /// </summary>
    /// <returns>コライダー情報による範囲（データ無しの場合は全領域0に設定）</returns>
    /// <param name="a_object">ゲームオブジェクト(Null非許容)</param>
    /// <param name="a_position">ゲームオブジェクト位置</param>
    private Rect GetColloderRect( GameObject a_object, Vector3 a_position )
    {
        // コライダー情報を取得
        BoxCollider v_boxCollider = null;
        // Without a BoxCollider the rect has zero size at the origin, so only the point (0, 0) can
        // fall inside it.
        if ( ! Utility.ComponentNullCheckThrough<BoxCollider>( a_object, out v_boxCollider ) )
        {
            return new Rect( 0.0f, 0.0f, 0.0f, 0.0f );
        }
        // The rect is centred on a_position with the collider's size; the collider's centre offset
        // is not applied.
        return new Rect( a_position.x - ( v_boxCollider.size.x / 2.0f ), a_position.y - ( v_boxCollider.size.y / 2.0f ), v_boxCollider.size.x, v_boxCollider.size.y );
    }

    /// <summary>
    /// 親に対する位置を含めた位置情報を取得する
    /// </summary>
    /// <returns>自身の位置情報</returns>
    /// <param name="a_transform">Transform</param>
    private Vector3 GetLocalPositionWithParent( Transform a_transform )
    {
        // Adds only the immediate parent's offset, so deeper nesting is not included.
        return a_transform.parent.localPosition + a_transform.localPosition;
    }

    /// <summary>
    /// 任意の点が長方形内部に存在するかを取得する。
    /// </summary>
    /// <returns>
    /// true : 点が長方形内部に存在
    /// false : 点が長方形内部に存在していない
    /// </returns>
    /// <param name="a_point">点</param>
    /// <param name="a_rect">長方形の範囲</param>
    private bool IsPointInRect( Vector2 a_point, Rect a_rect )
    {
        // Points on the edges count as inside.
        if ( a_point.x < a_rect.xMin )
        {
            return false;
        }
        if ( a_point.x > a_rect.xMax )
        {
            return false;
        }
        if ( a_point.y < a_rect.yMin )
        {
            return false;
        }
        if ( a_point.y > a_rect.yMax )
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// タッチ、スワイプ用の関数を追加する
    /// </summary>
    private void InitializeGestureForMessageList()
    {
        if ( ! StaticGameVarbs.IsMultiPlay )
        {
            return;
        }

        // Static event subscriptions. FinalizeGestureForMessageList must remove them, or the
        // handlers stay attached after the screen ends.
        IT_Gesture.onTouchUpE += this.MessageListTouch;
        IT_Gesture.onSwipeStartE += this.MessageListSwipe;
    }

    /// <summary>
    /// タッチ、スワイプ用の関数を追加解除する
    /// </summary>
    private void FinalizeGestureForMessageList()
    {
        if ( ! StaticGameVarbs.IsMultiPlay )
        {
            return;
        }

        IT_Gesture.onTouchUpE -= this.MessageListTouch;
        IT_Gesture.onSwipeStartE -= this.MessageListSwipe;
    }

    // スキルアイコン
    public void SetSkillActive(int index, bool tf)
    {
        index = GetPlayerIndexWithEmpty(index);
        if (index < 0 || index >= m_PlayerSkill.Length || m_PlayerSkill[index] == null)
        {
            return;
        }

        m_PlayerSkill[index].gameObject.SetActive(tf);
    }

    private IEnumerator SetStartCameraViewCoroutine()
    {
        // Waits one second, then sets the camera view size to 4.8; started by PlayBattleStart.
        yield return new WaitForSeconds( 1 );
        currentScene.Get<CameraManager>().SetCameraViewSize( 4.8f );
    }
    #endregion

    #region スキルの方向指定矢印
    public void PlaySkillArrowAnimation(int index)
    {
        index = GetPlayerIndexWithEmpty(index);
        // Hides the arrow when its out animation finishes.
        m_SkillArrowSsPlayer[index].Out(
                                     () =>
                                     {
                m_SkillArrowSsPlayer[index].gameObject.SetActive(false);
            } );
    }

    public bool IsPlayerSkillArrowActive(int index)
    {
        index = GetPlayerIndexWithEmpty(index);
        return m_SkillArrowSsPlayer[index].gameObject.activeSelf;
    }

    public void SetPlayerSkillArrowActive(int index, bool active)
    {
        index = GetPlayerIndexWithEmpty(index);
        m_SkillArrowSsPlayer[index].gameObject.SetActive(active);
    }

    public void SetPlayerName(int index, string name)
    {
        index = GetPlayerIndexWithEmpty(index);
        m_PlayerName[index].text = name;
    }

    public void ClearPlayerName(int index)
    {
        index = GetPlayerIndexWithEmpty(index);
        m_PlayerName[index].text = string.Empty;
    }

    public void PlaySummonCompAnimation(int index)
    {
        index = GetPlayerIndexWithEmpty(index);
        m_SummonCompSsPlayer[index].Play(false);
    }
    #endregion

    #region チュートリアルの案内
    public void HideGuide()
    {
        // Every ShowGuide method calls this first, so at most one guide and one explanation show
        // at a time.
        m_swipeGuide.SetActive(false);
        m_skillGuide.SetActive(false);
        m_tapGuideDown.SetActive(false);
        m_tapGuideDownUnderUI.SetActive(false);
        m_tapGuideUp.SetActive(false);
        m_tapGuideDownRight.SetActive(false);
        m_tapGuideDownRightUnderUI.SetActive(false);
        m_explainText.SetActive(false);

        currentScene.Get<BattleDamageIconManager>().HideTapGuide();
    }

    public void ShowGuidePlayerButton( int a_index, string a_textId = "TutorialDirection001")
    {
        HideGuide();
        // a_index is 1-based: 1 and 2 use the lower-left guide, and 3 and 4 the lower-right one.
        if ( a_index > m_PlayerBtn.Length )
        {
            return;
        }
        TutorialGuide v_tutorialGuide = (a_index) < 3 ? m_tapGuideDown : m_tapGuideDownRight;
        v_tutorialGuide.SetTarget(m_PlayerBtn[a_index - 1].transform);
        v_tutorialGuide.SetActive(true);
        m_explainText.SetTextAndActive( a_textId );
    }

/// <summary>
/// ダメージアイコン側の矢印表示
/// </summary>
/// <param name="a_index">Index.</param>
/// <param name="a_textId">A text identifier.</param>
    public void ShowGuideDamageIcon( int a_index, string a_textId = "TutorialDirection001" )
    {
        HideGuide();

        if ( a_index > m_PlayerBtn.Length )
        {
            return;
        }

        // Here the arrow is drawn by the damage icon manager instead of a guide.
        currentScene.Get<BattleDamageIconManager>().ShowTapGuide( a_index );
        m_explainText.SetTextAndActive( a_textId );
    }

    public void ShowGuideUnitButton( int a_index, string a_textId = "TutorialDirection001" )
    {
        HideGuide();
        if ( a_index > m_UnitBtn.Length )
        {
            return;
        }
        TutorialGuide v_tutorialGuide = (a_index) < 3 ? m_tapGuideDown : m_tapGuideDownRight;
        v_tutorialGuide.SetTarget(m_UnitBtn[a_index - 1].transform);
        v_tutorialGuide.SetActive(true);
        m_explainText.SetTextAndActive( a_textId );
    }

    public void ShowGuideMessageMainButton( string a_textId = "TutorialDirection001" )
    {
        HideGuide();
        m_tapGuideUp.SetTarget( m_messageBaseButton.transform );
        m_tapGuideUp.SetActive( true );
        m_explainText.SetTextAndActive( a_textId );
    }

    public void ShowGuideSwipe( Vector3 a_position, string a_textId = "TutorialDirection002" )
    {
        HideGuide();
        m_swipeGuide.SetTarget( a_position );
        m_swipeGuide.SetActive( true );
        m_explainText.SetTextAndActive( a_textId );
    }

    public void ShowGuideField( Point a_point, string a_textId = "TutorialDirection001", bool a_isLeft = true )
    {
        HideGuide();

        // Converts the grid point to a world position and points the left or right under-UI guide
        // at it.
        var v_gridConverter = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().GetGridConverter();
        TutorialGuide v_tutorialGuide = a_isLeft ? m_tapGuideDownUnderUI : m_tapGuideDownRightUnderUI;
        v_tutorialGuide.SetTarget( v_gridConverter.ConvertPosition( a_point ), cameraManager );

        v_tutorialGuide.SetActive( true );
        m_explainText.SetTextAndActive( a_textId );
    }

    public void ShowGuideFieldNearestEmptyGrid( Point a_point, string a_textId = "TutorialDirection001" )
    {
        HideGuide();

        // 現在のプレイヤーコントーローラを取るにはこういう処理になる。

        var v_playerManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>();
        int v_playerIndex = v_playerManager.GetCurrentPlayerNo();

        PlayerController v_playerController = v_playerManager.GetPlayerController( v_playerIndex );
        if (v_playerController == null) {
            return;
        }
        // Targets the nearest empty grid to a_point on the player side. If none is found, every
        // guide stays hidden.
        Point? v_nearestPoint = v_playerController.GetNearestEmptyTargetGrid( a_point, BaseController.GameSide.Player );
        if ( v_nearestPoint == null )
        {
            return;
        }

        var v_gridConverter = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().GetGridConverter();
        m_tapGuideDownUnderUI.SetTarget( v_gridConverter.ConvertPosition( v_nearestPoint.Value ), cameraManager );

        m_tapGuideDownUnderUI.SetActive( true );
        m_explainText.SetTextAndActive( a_textId );
    }

    public void ShowGuideEnemy( int a_index, string a_textId = "TutorialDirection001" )
    {
        HideGuide();

        GameObject v_enemyObject = null;
        // Uses the enemy object whether it is alive or dead, then targets the nearest empty
        // position to it.
        if ( ! Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().IsDeadEnemy( a_index ) ) {
            v_enemyObject = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetEnemy( a_index );
        }
        else {
            v_enemyObject = Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>().GetDeadEnemy( a_index );
        }
        if ( v_enemyObject == null )
        {
            return;
        }

        PlayerManager v_playerManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>();
        int v_playerIndex = v_playerManager.GetCurrentPlayerNo();
        PlayerController v_playerController = v_playerManager.GetPlayerController( v_playerIndex );
        if ( v_playerController == null ) {
            return;
        }

        Vector3? v_nearestVector = v_playerController.GetNearestEmptyTargetVector3( v_enemyObject.transform.position, BaseController.GameSide.Player );
        if ( v_nearestVector == null )
        {
            return;
        }

        m_tapGuideDownUnderUI.SetTarget( v_nearestVector.Value, cameraManager );

        m_tapGuideDownUnderUI.SetActive( true );
        m_explainText.SetTextAndActive( a_textId );
    }

    public void ShowGuideSkill( int a_index, string a_textId = "TutorialDirection003" )
    {
        HideGuide();
        if ( a_index > m_PlayerBtn.Length )
        {
            return;
        }

        m_skillGuide.SetTarget( m_PlayerBtn[a_index - 1].transform );
        m_skillGuide.SetActive( true );
        m_explainText.SetTextAndActive( a_textId );
    }

    public void ShowGuideCastle( BattleSide a_side, string a_textId = "TutorialDirection001" )
    {
        HideGuide();

        GameObject v_castleObject = Toolbox.Get<SceneManager>().CurrentScene.Get<CastleManager>().GetCastle( a_side );
        if ( v_castleObject == null )
        {
            return;
        }

        PlayerManager v_playerManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>();
        int v_playerIndex = v_playerManager.GetCurrentPlayerNo();
        PlayerController v_playerController = v_playerManager.GetPlayerController( v_playerIndex );
        if ( v_playerController == null ) {
            return;
        }
        // The target comes from the current player's position through ChoiseEnemyCastleVector3.
        // a_side only decides whether a castle object exists.
        Vector3 v_nearestVector = v_playerController.ChoiseEnemyCastleVector3( v_playerController.transform.position, BaseController.GameSide.Player );

        m_tapGuideDownUnderUI.SetTarget( v_nearestVector, cameraManager );

        m_tapGuideDownUnderUI.SetActive( true );
        m_explainText.SetTextAndActive( a_textId );
    }

    public void FocusGuide()
    {
        // Only acts while the under-UI guide is showing.
        if ( !m_tapGuideDownUnderUI.gameObject.activeSelf )
        {
            return;
        }

        cameraManager.ChasePosition( this.m_tapGuideDownUnderUI.GetTargetPosition3D(), 3.0f );
    }
    #endregion

    #region チュートリアルの操作制御

    public bool IsValidChangeCharacter( int a_index )
    {
        // With no forcing everything is allowed. Otherwise the 1-based player number is converted
        // to the 1-based slot number before asking.
        if ( this.operationForcing == null )
        {
            return true;
        }

        int v_charaNo = GetPlayerIndexWithEmpty( a_index - 1) + 1;
        return this.operationForcing.IsValidChangeCharacter( v_charaNo );
    }

    private void UpdateTutorialShield()
    {
        // Without restrictions, the message shield is off and the character shield comes down with
        // button depths reset. Otherwise the message shield covers the button unless instructions
        // are allowed, and the character shield layout is refreshed every frame.
        if ( this.operationForcing == null || this.operationForcing.IsValidOther() )
        {
            m_messageButtonShield.SetActive( false );
            if ( this.m_characterButtonShield.activeSelf )
            {
                this.HideCharacterButtonShield();
            }

            return;
        }

        m_messageButtonShield.SetActive( ! this.operationForcing.IsValidInstructionToEveryone() );
        this.UpdateCharacterButtonShield();
    }

    private void UpdateCharacterButtonShield()
    {
        // Controls the tutorial allows are moved to just below the shield's z (buttons by 1,
        // select frames by 2); the rest go back to 0, or -1 for select frames. For example, a
        // shield z of -10 puts an allowed button at -11.
        this.m_characterButtonShield.SetActive( true );
        if ( m_PlayerBtn != null )
        {
            for ( int i = 0; i < m_PlayerBtn.Length; i++ )
            {
                GarbezaUIButton v_target = m_PlayerBtn [i];
                if ( v_target == null )
                {
                    continue;
                }

                Vector3 v_localPosition = v_target.transform.localPosition;

                int v_charaNo = GetPlayerIndexWithEmpty( i) + 1;
                bool v_isInvalidCharacter = this.operationForcing.IsValidFaceIcon( v_charaNo ) || this.operationForcing.IsValidSkill( v_charaNo );
                v_localPosition.z = v_isInvalidCharacter ? this.m_characterButtonShield.transform.localPosition.z - 1.0f : 0.0f;

                v_target.transform.localPosition = v_localPosition;
            }
        }

        if ( m_SelectUi != null )
        {
            for ( int i = 0; i < m_SelectUi.Length; i++ )
            {
                UISprite v_target = m_SelectUi [i];
                if ( v_target == null )
                {
                    continue;
                }

                Vector3 v_localPosition = v_target.transform.localPosition;
                v_localPosition.z = this.operationForcing.IsValidSwipe() ? this.m_characterButtonShield.transform.localPosition.z - 2.0f : -1.0f;
                v_target.transform.localPosition = v_localPosition;
            }
        }

        if ( m_UnitBtn != null )
        {
            for ( int i = 0; i < m_UnitBtn.Length; i++ )
            {
                GarbezaUIButton v_target = m_UnitBtn [i];
                if ( v_target == null )
                {
                    continue;
                }

                Vector3 v_localPosition = v_target.transform.localPosition;
                v_localPosition.z = this.operationForcing.IsValidSummonUnit( i + 1 ) ? this.m_characterButtonShield.transform.localPosition.z - 1.0f : 0.0f;
                v_target.transform.localPosition = v_localPosition;
            }
        }
    }

    private void HideCharacterButtonShield()
    {
        // Restores the default depths: buttons at z 0 and select frames at -1.
        this.m_characterButtonShield.SetActive( false );
        this.ResetButtonZ( this.m_PlayerBtn );
        this.ResetButtonZ( this.m_UnitBtn );

        if ( this.m_SelectUi != null )
        {
            foreach ( UISprite v_target in this.m_SelectUi )
            {
                if ( v_target == null )
                {
                    continue;
                }
                
                Vector3 v_localPosition = v_target.transform.localPosition;
                v_localPosition.z = -1.0f;
                v_target.transform.localPosition = v_localPosition;
            }
        }
    }

    private void ResetButtonZ( IEnumerable<GarbezaUIButton> a_buttons )
    {
        if ( a_buttons == null )
        {
            return;
        }

        foreach ( GarbezaUIButton v_target in a_buttons )
        {
            if ( v_target == null )
            {
                continue;
            }
            
            Vector3 v_localPosition = v_target.transform.localPosition;
            v_localPosition.z = 0.0f;
            v_target.transform.localPosition = v_localPosition;
        }
    }

    public void ExitButtonEnable( bool a_value )
    {
        // Forced off while the tutorial is in progress. The Pause sprite takes the button's normal
        // or disabled colour.
        if ( Tutorial.isInProgress )
        {
            a_value = false;
        }

        this.m_ExitBtn.SetEnable( a_value, true );

        UISprite v_target;
        if ( Utility.FindChildAndComponentNullCheck<UISprite>( this.m_ExitBtn.gameObject, "Root/Pause", out v_target ) )
        {
            v_target.color = a_value ? this.m_ExitBtn.Color : this.m_ExitBtn.DisableColor;
        }
    }
    #endregion

    #region HPゲージの追加機能部分
    /// <summary>
    /// Repositions every floating bar over its object; dead players and enemies are still tracked
    /// through their dead objects.
    /// </summary>
    public void UpdateHPGuages()
    {
        UpdatePlayerHPGuages();
        UpdateEnemyHPGuages();
        UpdateHeartHPGuages();
    }

    // プレイヤーのHPバーの制御
    private void UpdatePlayerHPGuages()
    {
        if ( playerManager == null )
        {
            return;
        }

        // i + 1 is the 1-based player number and i is the player index, which
        // SetPlayerFieldHpBerPos converts to a slot.
        for ( int i = 0; i < CHARACTER_MAX; i++ )
        {
            GameObject player = null;
            if ( !playerManager.IsDeadPlayer( i + 1 ) )
            {
                player = playerManager.GetPlayer( i + 1 );
            }
            else
            {
                player = playerManager.GetDeadPlayer( i + 1 );
            }

            if ( player == null )
            {
                continue;
            }
            Vector3 tempPos = player.transform.position;
            SetPlayerFieldHpBerPos( i, tempPos, 1.0f );
        }
    }

    // エネミーのHPバーの制御
    private void UpdateEnemyHPGuages()
    {
        EnemyManager enemyManager = currentScene.Get<EnemyManager>();
        if ( enemyManager == null )
        {
            return;
        }

        for ( int i = 0; i < CHARACTER_MAX; i++ )
        {
            GameObject enemy = null;
            if ( !enemyManager.IsDeadEnemy( i + 1 ) )
            {
                enemy = enemyManager.GetEnemy( i + 1 );
            }
            else
            {
                enemy = enemyManager.GetDeadEnemy( i + 1 );
            }

            if ( enemy == null )
            {
                continue;
            }
            Vector3 tempPos = enemy.transform.position;
            SetEnemyHpBerPos( i, tempPos, 1.0f );
        }
    }

    // ハートのHPバーの制御
    private void UpdateHeartHPGuages()
    {
        HeartObjManager heartObjManager = currentScene.Get<HeartObjManager>();
        PlayerHeartMachineManager playerHeartMachineManager = currentScene.Get<PlayerHeartMachineManager>();
        EnemysHeartMachineManager enemysHeartMachineManager = currentScene.Get<EnemysHeartMachineManager>();

        if ( heartObjManager == null )
        {
            return;
        }

        int listLength = heartObjManager.getHeartCountMax();
        for ( int i = 0; i < listLength; i++ )
        {
            HeartMachineParameter temp = null;
            HeartMachineController tempHMC = null;

            HeartObjParameter hop = heartObjManager.GetHeartObjParameter( i );
            GameObject v_replacedHeartObject = null;
            // An Unknown side or no parameter hides the bar. Otherwise fill is current over max HP
            // (50 of 200 gives 0.25), and the build bar shows until Completed. The bar hides when
            // the controller is hidden, HP is zero, or the machine is destroyed.
            switch ( hop.side )
            {
                case BattleSide.Player:
                {
                    if ( playerHeartMachineManager == null )
                    {
                        continue;
                    }
                    temp= playerHeartMachineManager.GetHeartMachineParameter(hop.MachineId);
                    v_replacedHeartObject = playerHeartMachineManager.GetHeartMachine(hop.MachineId);
                    tempHMC =  playerHeartMachineManager.GetHeartMachineController(hop.MachineId);
                    break;
                }

                case BattleSide.Enemys:
                {
                    if ( enemysHeartMachineManager == null )
                    {
                        continue;
                    }
                    temp = enemysHeartMachineManager.GetHeartMachineParameter(hop.MachineId);
                    v_replacedHeartObject = enemysHeartMachineManager.GetHeartMachine(hop.MachineId);
                    tempHMC =  enemysHeartMachineManager.GetHeartMachineController(hop.MachineId);
                    break;
                }

                case BattleSide.Unknown:
                {
                    SetHeartHpBerActive( i, false ); // Unknownは非アクティブの処理
                    continue;
                }

                default:
                {
                    Console.LogError( "Not Type!!", true );
                    break;
                }
            }

            if ( temp == null )
            {
                SetHeartHpBerActive( i, false ); // objectがnullは非アクティブ
            }
            else
            {
                int numHp = temp.GetMaxHp();
                int diffhp = temp.diffCurrentHp;
                // ゲージ
                float percent = (float)diffhp / (float)numHp;
                SetHeartFillAmount( i, percent );// バー

                // 建設進捗ゲージの表示・非表示
                float v_restRate = tempHMC.getBuildProgress();
                SetHeartTimeFillAmount( i, v_restRate );
                SetHeartTimeActive( i, temp.BuildState != HeartMachineController.State.Completed );

                // The later SetHeartHpBerActive(false) overrides this one within the same frame.
                SetHeartHpBerActive(i, !tempHMC.isHidden );
                if ( (diffhp <= 0) || (temp.BuildState == HeartMachineController.State.Destroyed))
                {
                    SetHeartHpBerActive( i, false );
                }

                Vector3 tempPos = v_replacedHeartObject.transform.position;
                SetHeartHpBerPos( i, tempPos, -0.4f );
            }
        }
    }
    #endregion

    #region アイコンにダメージ表示を行う。
    public void ShowDamage( int a_index )
    {
        // Starts both looping animations for the player's slot, unless the icon is shrunk or they
        // are already playing.
        int v_index = this.GetPlayerIndexWithEmpty( a_index );
        if ( this.m_playerIconShrinked [v_index] )
        {
            return;
        }

        if ( this.m_playerTraceAnim[v_index] != null && ! this.m_playerTraceAnim[v_index].IsPlaying )
        {
            this.m_playerTraceAnim[v_index].gameObject.SetActive( true );
            this.m_playerTraceAnim[v_index].Play( true );
        }

        if ( this.m_playerDamageAnim[v_index] != null && ! this.m_playerDamageAnim[v_index].IsPlaying )
        {
            this.m_playerDamageAnim[v_index].gameObject.SetActive( true );
            this.m_playerDamageAnim[v_index].Play( true );
        }
    }

    public void HideDamage( int a_index )
    {
        int v_index = this.GetPlayerIndexWithEmpty( a_index );
        // Stops both animations. For an unshrunk slot, it also returns the tracer's object to the
        // trace animation's position.
        if ( this.m_playerTraceAnim[v_index] != null && this.m_playerTraceAnim[v_index].gameObject.activeSelf )
        {
            this.m_playerTraceAnim[v_index].Stop();
            this.m_playerTraceAnim[v_index].gameObject.SetActive( false );
            if ( this.m_playerTracer[v_index] != null && ! this.m_playerIconShrinked [v_index] )
            {
                this.m_playerTracer[v_index].transform.localPosition = this.m_playerTraceAnim[v_index].transform.localPosition;
            }
        }

        if ( this.m_playerDamageAnim[v_index] != null && this.m_playerDamageAnim[v_index].gameObject.activeSelf )
        {
            this.m_playerDamageAnim[v_index].Stop();
            this.m_playerDamageAnim[v_index].gameObject.SetActive( false );
        }
    }

    private void UpdateIconTraceAnimation( int a_index )
    {
        if ( this.m_playerIconShrinked[a_index] )
        {
            return;
        }

        if ( this.m_playerTracer[a_index] == null )
        {
            return;
        }

        if ( this.m_playerTraceAnim[a_index] == null )
        {
            return;
        }

        if ( ! this.m_playerTraceAnim[a_index].IsPlaying )
        {
            return;
        }

        // Puts the slot's icon base at the animation node's position plus the tracked part offset.
        this.m_playerTracer[a_index].transform.localPosition = this.m_playerTraceAnim[a_index].transform.localPosition + this.m_playerTracer[a_index].Position;
    }

    private void UpdateIconDamageAnimation( int a_index )
    {
        if ( this.m_playerIconShrinked[a_index] )
        {
            return;
        }

        if ( this.m_playerTraceAnim[a_index] != null && this.m_playerTraceAnim[a_index].gameObject.activeSelf )
        {
            // When IsPlaying equals IsPaused, the animation is out of step with the pause, so it
            // is stopped on pause and restarted on resume.
            if ( this.m_playerTraceAnim[a_index].IsPlaying == this.pauseManager.IsPaused )
            {
                if ( this.pauseManager.IsPaused )
                {
                    this.m_playerTraceAnim[a_index].Stop();
                }
                else
                {
                    this.m_playerTraceAnim[a_index].Play( true );
                }
            }
        }

        if ( this.m_playerDamageAnim[a_index] != null && this.m_playerDamageAnim[a_index].gameObject.activeSelf )
        {
            if ( this.m_playerDamageAnim[a_index].IsPlaying == this.pauseManager.IsPaused )
            {
                if ( this.pauseManager.IsPaused )
                {
                    this.m_playerDamageAnim[a_index].Stop();
                }
                else
                {
                    this.m_playerDamageAnim[a_index].Play( true );
                }
            }
        }
    }

    public void SetBaloonMessage( int a_senderIndex, string a_text )
    {
        // a_senderIndex is 1-based and is used as a slot index after subtracting one.
        int v_index = a_senderIndex - 1;
        if ( this.m_baloons[v_index] == null )
        {
            return;
        }

		this.m_baloons[v_index].Open( a_text );
	}

    public BattleJudge DebugJudge { get; private set; }

    public void InitPvPResultDebug()
    {
        // Rebuilds the PvP result panel and hides the front layer.
        Destroy( m_PvPResultAllUI.gameObject );

        if ( !Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/PvpBattleResultAllPos", out obj ) )
        {
            return;
        }
        m_PvPResultAllUI = PvPBattleResultAllUI.CreateUI( obj, "PvPBattleResultAllUI" );
        m_PvPResultAllUI.CreateResultUI();

        goFront.SetActive( false );
    }

    private void PvPShowLoseResultParts()
    {
        // Guarded by the front layer. Shows the lose result with the shield hidden and the
        // next-phase button off.
        if ( goFront.activeSelf )
        {
            return;
        }

        goFront.SetActive( true );
        this.NextPhaseButtonEnabled( false );

        m_Shield.gameObject.SetActive(false);

        PvP.ResultBp v_bp = PvP.StaticStatus.ResultData.MyResultBp;
        ShowResultParts( BattleJudge.Lose, StaticGameVarbs.PlayerUserStatus.MyBpRank, v_bp );
    }

    private void ShowResultParts( BattleJudge judge, PvP.BattleRankData myRankData, PvP.ResultBp resultBp )
    {
        // Registers the rematch callbacks, then acts after the fade. Ranked matches show BP data
        // and lead to the rematch selection; private matches set an input callback that ends
        // without a rematch. Finally the result animation and jingle play.
        PvP.StaticStatus.RematchResponsedAction = () => UpdateRematchStateAction( judge );
        PvP.StaticStatus.RematchStartAction = ( act ) => ShowRematchStartUI( judge, act );

        m_PvPResultAllUI.FadeIn( () =>
                                 {
            ScreenManager.SetEventReceiver( true );

            m_PvPResultAllUI.SetPrivateMatch( PvP.StaticStatus.IsPrivateMatch );
            if ( ! PvP.StaticStatus.IsPrivateMatch )
            {
                m_PvPResultAllUI.InitResultBpData( judge, myRankData, resultBp, PvP.StaticStatus.IsRematch );

                m_PvPResultAllUI.SetNormalInputCallback( judge, () => ShowRematchSelect( judge ) );
            }
            else
            {
                m_PvPResultAllUI.SetPrivateMatchInputCallback( judge, () => PvPNonRematchAct( judge ) );
            }

            m_PvPResultAllUI.PlayAnimation( judge );

            PvPPlayJingleBgm( judge );
        }
                               );
    }

    private void UpdateRematchStateAction( BattleJudge judge )
    {
       Console.LogWarning("相手の再戦選択...rematchType = " + StaticStatus.IsRematchOpponentState, true);
       Console.LogWarning("自分の再戦選択...rematchType = " + StaticStatus.IsRematchMyState, true);
       Console.LogWarning("再戦エラー種別...ErroType = " + StaticStatus.RematchError, true);
       
       // Ignored once this client has declined, while the BP window is open, or after the flow has
       // ended. If the opponent said yes and this client is undecided, it shows their waiting
       // text. If this client said yes and the opponent is undecided, it shows the waiting panel.
       // If the opponent refused with rematch enabled, or both decided but it failed, it stops the
       // countdown and shows a box leading to PvPNonRematchAct.
       if (StaticStatus.IsRematchMyState == PvpRematchType.NoRematch 
        || m_PvPResultAllUI.IsBpWindowOpen || m_isPvPRematchEnd)
       {
            return;
       }

       if(StaticStatus.IsRematchOpponentState == PvpRematchType.Rematch
        && StaticStatus.IsRematchMyState == PvpRematchType.None)
       {
           //相手だけ再戦の場合,お相手を待っています
            this.m_PvPResultAllUI.SetRematchMatchingStateText(judge,StaticStatus.IsRematchOpponentState);
       }
       else if(StaticStatus.IsRematchOpponentState == PvpRematchType.None
        && StaticStatus.IsRematchMyState == PvpRematchType.Rematch)
       {
           //自分だけ再戦の場合
           this.m_PvPResultAllUI.SetActiveMatchingWait(true);
           this.m_PvPResultAllUI.SetActiveRematchUI(false);
           this.m_PvPResultAllUI.StopBtn.gameObject.SetActive(false);
           this.m_PvPResultAllUI.SetRematchParameter(judge,StaticStatus.IsRematchOpponentState,StaticStatus.ResultData.RematchRuby,StaticGameVarbs.PlayerUserStatus.Ruby,
           StaticStatus.ResultData.RematchCountDown);
           this.m_PvPResultAllUI.MatchingWaitPlay();
       }
       else if(StaticStatus.IsRematchOpponentState == PvpRematchType.NoRematch 
            && StaticStatus.IsRematchMyState == PvpRematchType.None
            && StaticStatus.ResultData.IsRematchEnabled)
       {
            this.m_PvPResultAllUI.RematchCountdownStop();

            string systemTextTitle = SystemText.GetText("pvp_rematch_0012");
            string systemText = SystemText.GetText("pvp_rematch_0011");
            string[] btnLabels = new string[]{SystemText.GetText("txt_sys_0001")};
            System.Action[] btnActions = new System.Action[]{()=>PvPNonRematchAct(judge)};
            Toolbox.Get<MessageBoxManager>().SetActive(systemTextTitle,systemText,
                                             22,btnLabels , btnActions, true, null, MessageBoxManager.MsBtnActionType.Always);
       }
       else if(StaticStatus.IsRematchOpponentState != PvpRematchType.None
            && StaticStatus.IsRematchMyState != PvpRematchType.None  
            && StaticStatus.IsRematchFailed)
       {
            this.m_PvPResultAllUI.RematchCountdownStop();

            string systemTextTitle = SystemText.GetText("pvp_rematch_0012");
            string systemText = SystemText.GetText("pvp_rematch_0016");
            string[] btnLabels = new string[]{SystemText.GetText("txt_sys_0001")};
            System.Action[] btnActions = new System.Action[]{()=>PvPNonRematchAct(judge)};
            Toolbox.Get<MessageBoxManager>().SetActive(systemTextTitle,systemText,
                                             22,btnLabels , btnActions, true, null, MessageBoxManager.MsBtnActionType.Always);
       }
       
    }

    //再戦を申し込む前シーンのチェックをする
    private bool IsSkipRematchSelect(BattleJudge judge)
    {
        //再戦できない場合
        if (!PvP.StaticStatus.ResultData.IsRematchEnabled)
        {
            PvPRematchSelectAct(false, judge, false, true);
            return true;
        }

        //相手側が再戦を拒否した場合
        if (StaticStatus.IsRematchOpponentState == PvpRematchType.NoRematch) 
        {
            string systemTextTitle = SystemText.GetText("pvp_rematch_0012");
            string systemText = SystemText.GetText("pvp_rematch_0011");
            string[] btnLabels = new string[]{SystemText.GetText("txt_sys_0001")};
            System.Action[] btnActions = new System.Action[]{()=>PvPNonRematchAct(judge)};

            Toolbox.Get<MessageBoxManager>().SetActive(systemTextTitle,systemText,
                                             22,btnLabels , btnActions, true, null, MessageBoxManager.MsBtnActionType.Always);
            
            return true;
        }

        //ルビーがない時
        if (StaticGameVarbs.PlayerUserStatus.Ruby < StaticStatus.ResultData.RematchRuby
            && (judge == BattleJudge.Lose))
        {
            PvPRematchSelectAct(false, judge, true, false);

            string systemTextTitle = SystemText.GetText("txt_shop_0023");
            string systemText = SystemText.GetText("pvp_rematch_0013");
            string[] btnLabels = new string[]{SystemText.GetText("txt_sys_0001")};
            System.Action[] btnActions = new System.Action[]{()=>PvPNonRematchAct(judge)};
            
            Toolbox.Get<MessageBoxManager>().SetActive(systemTextTitle,systemText,
                                            22,btnLabels , btnActions, true, null, MessageBoxManager.MsBtnActionType.Always);

            return true;
        }
        return false;

    }
    /// <summary>
    /// Yes and No stop input on click; Yes sends a rematch and restores input, and No sends a
    /// refusal. After the rematch UI opens a countdown runs, and on timeout a refusal is sent only
    /// if this client has not chosen yet.
    /// </summary>
    private void ShowRematchSelect(BattleJudge judge)
    {
        if (IsSkipRematchSelect(judge))
        {
            return;
        }
        

        // 再戦系分岐
        m_PvPResultAllUI.YesBtn.ClickCallback = ( btn ) =>
                                                {
            ScreenManager.SetEventReceiver( false );
        };
        m_PvPResultAllUI.YesBtn.FinishCallback = ( btn ) =>
                                                 {
            PvPRematchSelectAct( true, judge, false );
            ScreenManager.SetEventReceiver( true );
        };

        m_PvPResultAllUI.NoBtn.ClickCallback = ( btn ) =>
                                               {
            ScreenManager.SetEventReceiver( false );
        };
        m_PvPResultAllUI.NoBtn.FinishCallback = ( btn ) =>
                                                {
            PvPRematchSelectAct( false, judge, false );
        };

        m_PvPResultAllUI.SetRematchParameter(judge, StaticStatus.IsRematchOpponentState, StaticStatus.ResultData.RematchRuby, StaticGameVarbs.PlayerUserStatus.Ruby,
            StaticStatus.ResultData.RematchCountDown);
        m_PvPResultAllUI.OpenRematchUI( () =>
                                        {
            ScreenManager.SetEventReceiver( true );
            m_PvPResultAllUI.RematchCountdownPlay
            (
             ()=>
             {
                if (StaticStatus.IsRematchMyState != PvpRematchType.None) 
                {
                    Console.LogWarning("TimeOut Callback Not PvPRematchSelectAct", true);
                    return;
                }
                PvPRematchSelectAct(false, judge, false);
             }
            );                                  
                                        }
                                      );
    }

    private void PvPRematchSelectAct(bool isRematch, BattleJudge judge, bool isNotRuby, bool isAutoPvPNonRematchAct = true)
    {
        // Sends the choice and logs it unless isNotRuby is set. Unless isAutoPvPNonRematchAct is
        // false, it ends the flow when this client refused or the opponent already did.
        PvpRematchType v_rematchType = ( isRematch ? PvpRematchType.Rematch : PvpRematchType.NoRematch );
        PhotonManager.Instance.SendBattleResult( PhotonManager.Instance.GetID(), v_rematchType );
        if(!isNotRuby)
        {
            PvCountSetter.SetPvPRematchLog(judge, v_rematchType);
        }

        //PvPRematchSelectActを抜ける時
        if (!isAutoPvPNonRematchAct)
        {
            return;
        }

        //自分が再戦しない、または相手が再戦を拒否した場合は非再戦へ
        if(!isRematch || StaticStatus.IsRematchOpponentState == PvpRematchType.NoRematch)
        {
            this.PvPNonRematchAct(judge);
        }

    }

    private void ShowRematchStartUI( BattleJudge judge, System.Action finishCallback = null )
    {
        // Hides the rematch and waiting UI and passes the price, 2.0 and the callback to the start
        // text.
        m_PvPResultAllUI.SetActiveRematchUI( false );
        m_PvPResultAllUI.SetActiveMatchingWait( false );
        m_PvPResultAllUI.SetRematchStartText( judge, PvP.StaticStatus.ResultData.RematchRuby, 2.0f, finishCallback );
    }

    /// <summary>
    /// 再戦しないことが確定した時
    /// </summary>
    public void PvPNonRematchAct( BattleJudge judge)
    {
        // Marks the flow ended so UpdateRematchStateAction stops reacting. A winner with the nice
        // window sees it; confirming stores the selections and, in SceneMultiBattle, runs the
        // post-win action. A loser is reported to the scene.
        this.m_isPvPRematchEnd = true;
        
        m_PvPResultAllUI.SetWinLoseAnimActive( false );

        if ( ! PvP.StaticStatus.IsPrivateMatch )
        {
            m_PvPResultAllUI.SetBpWindowActive( false );
            Toolbox.Get<MessageBoxManager>().Close();
            m_PvPResultAllUI.CloseRematchUI();
        }
        
        switch ( judge )
        {
            default:
               Console.LogError( "OutSide Judge. judgeType=" + judge, true );
               break;
               
            case BattleJudge.Win:
                if (m_NiceWindow != null)
                {
                    m_Shield.gameObject.SetActive(true);
                    m_NiceWindow.ConfirmButton.FinishCallback = (obj) =>
                    {
                        Console.Log("m_NiceWindow.ConfirmButton Send.", true);
                        StaticGameVarbs.BattleNice = m_NiceWindow.NiceUserIds;
                        if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiBattle")
                        {
                            SceneMultiBattle sceneMultiBattle = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
                            sceneMultiBattle.BattleWinAfterAction();
                        }
                    };
                    m_NiceWindow.Open(() =>
                    {
                        ScreenManager.SetEventReceiver(true);
                        NextPhaseButtonEnabled(true);
                    });
                }
                break;

            case BattleJudge.Lose:
                currentScene.LoseResponsed( true );
               break;
        }
    }

    private void PvPPlayJingleBgm( BattleJudge judge )
    {
        // 年代
        string agestr = string.Empty;
        // The win or lose jingle is chosen by the judge.
        if ( Tutorial.isInTutorialBattle )
        {
            agestr = Tutorial.age.ToString().ToLower();
        }
        else
        {
            agestr = StaticGameVarbs.BattleInObjects.Quest.Age.ToString().ToLower();
        }
        if ( string.IsNullOrEmpty( agestr ) )
        {
            Console.LogError( "AgeString IsNullOrEmpty Error", true );
            return;
        }

        string fileName = null;
		switch ( judge )
		{
			default:
				Console.LogError( "PlayPvPJingleBgm Not judge = " + judge.ToString(), true );
				break;

			case BattleJudge.Win:
				fileName = "jin_007";
				break;

			case BattleJudge.Lose:
				fileName = "jin_012";
				break;
		}

		Toolbox.Get<SoundManager>().PlaySe( "Play_" + fileName );
    }

    #endregion
}
