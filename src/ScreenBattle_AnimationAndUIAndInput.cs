/*
 * Runs the per-frame HUD updates and the end-of-battle sequences. OnUpdate drives the opening
 * camera, the unit and heart counters, castle gauges, summon timers, select-frame blink,
 * skill-name outline pulse, flying drop effects, tutorial shields and damage icon animations. The
 * front-layer parts for victory, continue, battle start, PvP results, ability cut-in and checkmate
 * are built here. The continue, give-up and victory sequences advance through tween onFinished
 * handlers, each checking that the window has fully closed before acting. The unit and heart
 * counters read their previous value back from their labels, so a change can play an increase or
 * decrease animation.
 */
using System.Collections.Generic;
using PvP;
using UnityEngine;

public partial class ScreenBattle : GarbezaScreenBase
{
    #region アニメーション制御部分（BaseSceneBattle内でで利用）
    protected override void OnUpdate()
    {
        // Called every frame; it only does work while a start-camera phase is pending.
        PlayStartCameraDirection();

        // In co-op only the master client reads the unit total; SendSummonNumEvent passes changes
        // on to the others.
        if ( StaticGameVarbs.NowPlayType == PlayType.MultiCoop )
        {
            if ( PhotonManager.Instance.IsMeMasterClient() )
            {
                UpdateUnitNum();
            }
        }
        else
        {
            UpdateUnitNum();
        }

        UpdateHeartNum();
        UpdateCastleUI();

        if (m_minimap != null)
        {
            m_minimap.UpdateItemPositions();
        }
        for ( int i = 0; i < CHARACTER_MAX; i++ )
        {
            if ( IsLoopSkipForTutorial( i ) || IsLoopSkipWithEmpty( m_StartPlayerNumMax, i ) )
            {
                continue;
            }
            int count = i;
            int currentPlayerIndex = GetPlayerNoWithEmpty( m_StartPlayerNumMax, i );
            // The summon count and timer of each occupied slot come from that player's individual
            // unit manager; a null manager leaves the slot as it is.
            IndividualUnitManager iuManager = playerUnitManager.GetIndividualUnitManager( currentPlayerIndex + 1 );
            if ( iuManager == null )
            {
                continue;
            }

            int reserveNum = iuManager.reserveNum;
            float summonTimer = iuManager.summonTimer;

            // A reserve of zero shows an empty label, while a reserve of 2 shows "2".
            if ( reserveNum == 0 )
            {
                m_SummonNum [count].text = string.Empty;
            }
            else
            {
                m_SummonNum [count].text = reserveNum.ToString ();
            }

            // The overlay shows the remaining share: a summonTimer of 0.25 leaves the overlay 0.75
            // filled.
            m_SummonTime [count].fillAmount = 1.0f - summonTimer;
        }

        if (m_minimap != null)
        {
            m_minimap.UpdateMove(isDrag);
        }

        // Moves the minimap view toward the drag goal and stores the pointer position for the next
        // drag callback.
        UpdateDragMove();

        if ( StaticGameVarbs.BattleInObjects != null )
        {
            for ( int i = 0; i < CHARACTER_MAX; i++ )
            {
                if (IsLoopSkipForTutorial(i) || IsLoopSkipWithEmpty(m_StartPlayerNumMax, i))
                {
                    continue;
                }
                int count = i;
                int currentPlayerIndex = GetPlayerNoWithEmpty(m_StartPlayerNumMax, i);
                // The select frame blinks only while shown.
                if ( m_SelectUi [count].gameObject.activeSelf )
                {
                    AnimeSerect( count );
                }

                // Pulses one channel of the skill name's outline colour by m_OutlineEffColor each
                // frame. Attack pulses red and heal pulses green between 0.5 and 1; buff pulses
                // red between 0 and 0.5, and debuff red between 0.2 and 0.7. Any other type is set
                // to black.
                if ( m_PlayerSkillName [count] != null && m_PlayerSkillName [count].gameObject.activeSelf )
                {
                    SkillType skillType = StaticGameVarbs.BattleInObjects.Player.Characters[currentPlayerIndex].Skill.Type;
                    switch ( skillType )
                    {
                        case SkillType.Attack:
                            if ( !m_fOutlineEffReturn[count] )
                            {
                                //赤
                                m_PlayerSkillName [count].effectColor -= new Color( m_OutlineEffColor [count], 0.0f, 0.0f, 0.0f );

                                if ( m_PlayerSkillName [count].effectColor.r <= 0.5f )
                                {
                                    m_fOutlineEffReturn [count] = true;
                                }
                            }
                            else
                            {
                                m_PlayerSkillName [count].effectColor += new Color( m_OutlineEffColor [count], 0.0f, 0.0f, 0.0f );

                                if ( m_PlayerSkillName [count].effectColor.r >= 1.0f )
                                {
                                    m_fOutlineEffReturn [count] = false;
                                }
                            }
                            break;

                        case SkillType.Heal:
                            if ( !m_fOutlineEffReturn[count] )
                            {
                                //緑
                                m_PlayerSkillName [count].effectColor -= new Color( 0.0f, m_OutlineEffColor [count], 0.0f, 0.0f );

                                if ( m_PlayerSkillName [count].effectColor.g <= 0.5f )
                                {
                                    m_fOutlineEffReturn [count] = true;
                                }
                            }
                            else
                            {
                                m_PlayerSkillName [count].effectColor += new Color( 0.0f, m_OutlineEffColor [count], 0.0f, 0.0f );

                                if ( m_PlayerSkillName [count].effectColor.g >= 1.0f )
                                {
                                    m_fOutlineEffReturn [count] = false;
                                }
                            }
                            break;

                        case SkillType.Buff:
                            if ( !m_fOutlineEffReturn[count] )
                            {
                                m_PlayerSkillName [count].effectColor -= new Color( m_OutlineEffColor [count], 0.0f, 0.0f, 0.0f);

                                if ( m_PlayerSkillName [count].effectColor.r <= 0.0f )
                                {
                                    m_fOutlineEffReturn [count] = true;
                                }
                            }
                            else
                            {
                                m_PlayerSkillName [count].effectColor += new Color( m_OutlineEffColor [count], 0.0f, 0.0f, 0.0f);

                                if ( m_PlayerSkillName [count].effectColor.r >= 0.5f )
                                {
                                    m_fOutlineEffReturn [count] = false;
                                }
                            }
                            break;

                        case SkillType.Debuff:
                            if ( !m_fOutlineEffReturn[count] )
                            {
                                m_PlayerSkillName [count].effectColor -= new Color( m_OutlineEffColor [count], 0.0f, 0.0f, 0.0f );

                                if ( m_PlayerSkillName [count].effectColor.r <= 0.2f )
                                {
                                    m_fOutlineEffReturn [count] = true;
                                }
                            }
                            else
                            {
                                m_PlayerSkillName [count].effectColor += new Color( m_OutlineEffColor [count], 0.0f, 0.0f, 0.0f );

                                if ( m_PlayerSkillName [count].effectColor.r >= 0.7f )
                                {
                                    m_fOutlineEffReturn [count] = false;
                                }
                            }
                            break;

                        default:
                            m_PlayerSkillName [count].effectColor = Color.black;
                            break;
                    }
                }
            }
        }

        //エフェクトアイテム移動
        for ( int i = 0; i < m_EffctAll.Count; i++ )
        {
            // Removals made by MoveEffect shift the list, so the entry after a removed one is next
            // advanced in the following frame.
            if ( m_EffctAll [i] == null )
            {// 起き得ない
                return;
            }
            MoveEffect( m_EffctAll [i] );
        }

        UpdateTutorialShield();
        UpdateDedMessageActive();

        // ポーズ
        if ( Input.GetKeyDown( KeyCode.P ) )
        {
            // Keyboard shortcuts: P calls PauseBattle; G blocks field input, pauses and gives up.
            currentScene.Get<BattlePauseManager>().PauseBattle();
        }
        if ( Input.GetKeyDown( KeyCode.G ) )
        {
            m_PlayerMoveRect.gameObject.SetActive( false );
            currentScene.Get<BattlePauseManager>().PauseBattle();
            GiveUpBtnAction();
        }

        // HP labels whose scale tween is running are re-anchored every frame.
        for ( int i = 0; i < m_hpScale.Length; i++ )
        {
            if ( m_hpScale[i] == null )
            {
                continue;
            }
            if ( !m_hpScale[i].enabled )
            {
                continue;
            }
            UpdateHpPosition( i );
        }

        // A non-null tracer marks a bound slot. Pause syncing runs before the tracer follows the
        // trace animation.
        for ( int i = 0; i < m_playerTracer.Length; i++ )
        {
            if ( m_playerTracer[i] == null )
            {
                continue;
            }
            UpdateIconDamageAnimation( i );
            UpdateIconTraceAnimation( i );
        }
    }

    private void UpdateHpPosition( int a_index )
    {
        // Keeps the scaled label growing to the right of its default X by shifting it half its
        // extra width: a label 40 wide at scale 1.5 is 60 wide and moves 10 to the right. Y and Z
        // are set to 0.
        float v_nowWidth = m_HpNum[a_index].width * m_hpScale[a_index].transform.localScale.x;
        m_hpScale[a_index].transform.localPosition = Vector3.right * ( m_hpDefaultX[a_index] + ( v_nowWidth - m_HpNum[a_index].width ) / 2.0f );
    }

    protected override bool OnTerminate()
    {
        // Removes the gesture hooks added in OnCreate and releases every bank downloaded there.
        FinalizeGestureForMessageList();

        foreach ( string bank in JingleList )
        {
            Toolbox.Get<SoundManager>().ReleaseBank( bank );
        }

        return true;
    }
    #endregion

    #region 生成部分（BaseSceneBattle内で利用）
    public void MakeWinResultParts()
    {
        // Reuses AnchorBattleFront if the front layer already has it, otherwise instantiates it
        // from 2D/Parts. Each node that is not found returns early and leaves later parts unbound,
        // including the final deactivation.
        string anchorNameBattleFront = "AnchorBattleFront";
        goFront = ScreenManager.GetGameObject( GarbezaScreenManager.Layer.FrontGUI, anchorNameBattleFront );
        if ( goFront == null )
        {
            goFront = GarbezaUIUtility.CreateGameObject( anchorNameBattleFront, ScreenManager.GetPanel( GarbezaScreenManager.Layer.FrontGUI ), "2D/Parts/" + anchorNameBattleFront );
        }
        else
        {
            goFront = ScreenManager.GetGameObject( anchorNameBattleFront );
        }
        ScreenManager.AddObject( GarbezaScreenManager.Layer.FrontGUI, goFront, false );

        // 画面暗転時のシールド用
        if ( Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/Shield", out obj ) )
        {
            if ( !Utility.ComponentNullCheck<UISprite>( obj, out m_Shield ) )
            {
                return;
            }
            // A zero-duration alpha tween, so the shield starts fully transparent.
            TweenAlpha.Begin( m_Shield.gameObject, 0.0f, 0.0f );
        }

        if ( Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/Victory/SsSpritePlayer", out obj ) )
        {
            if ( !Utility.ComponentNullCheck<GarbezaSsSpritePlayer>( obj, out m_VictorySsPlayer ) )
            {
                return;
            }
            m_VictorySsPlayer.gameObject.SetActive( false );
        }

        // There is no nice window in the tutorial, so the next-phase button below goes straight to
        // VictoryNextScene.
        if ( Tutorial.isInTutorialBattle )
        {
            m_NiceWindow = null;
        }
        else
        {
            m_NiceWindow = NicePlayerWindow.OutReferenceComponent( goFront.transform, GameConst.FILE_DEF_PATH + "/NiceWindowAll" );
            m_NiceWindow.InitializeStatus( StaticGameVarbs.BattleInObjects.Player.Characters, m_StartPlayerNumMax, playerManager );
            m_NiceWindow.ConfirmButton.FinishCallback = VictoryNextScene;
        }

        if ( Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/NextPhaseButton", out obj ) )
        {
            if ( !Utility.ComponentNullCheck<GarbezaUIButton>( obj, out m_NextPhaseBtn ) )
            {
                return;
            }

            if ( m_NiceWindow != null )
            {
                // With a nice window, the next-phase button disables itself, hides the victory
                // animation and opens the window. The window's confirm button, bound above, calls
                // VictoryNextScene.
                m_NextPhaseBtn.FinishCallback = ( button ) =>
                {
                    m_NextPhaseBtn.SetEnable( false, false );
                    m_VictorySsPlayer.gameObject.SetActive( false );
                    m_NiceWindow.Open();
                };
            }
            else
            {
                m_NextPhaseBtn.FinishCallback = VictoryNextScene;
            }
            // The button is collapsed to zero scale and hidden; onFinishTweenAlphaShield shows it
            // and scales it back to one.
            TweenScale.Begin( m_NextPhaseBtn.gameObject, 0.0f, Vector3.zero );
            m_NextPhaseBtn.gameObject.SetActive( false );
        }

        string str = string.Empty;
        if ( !Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/Victory", out m_Victory ) )
        {
            return;
        }

        // バトルゲームオーバー
        if ( Tutorial.isEnd && !Tutorial.isViewer )
        {
            if ( Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/ContinueWindowAll", out m_ContinueWindowAll ) )
            {
                if ( !Utility.ComponentNullCheck<TweenScale>( m_ContinueWindowAll, out m_ContinueWindowTweenScale ) )
                {
                    return;
                }
            }

            if ( Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/ContinueWindowAll/BaseAll/Text3All/Ruby2All/Ruby2Num", out obj ) )
            {
                if ( !Utility.ComponentNullCheck<UILabel>( obj, out m_ContinueRubyBefore ) )
                {
                    return;
                }
                m_ContinueRubyBefore.text = string.Format( "{0:N0}", StaticGameVarbs.PlayerUserStatus.Ruby );
            }

            if ( StaticGameVarbs.PlayerUserStatus != null && StaticGameVarbs.ServiceStatus != null )
            {
                // afterRuby is the balance once the continue price is paid; below zero means a
                // shortage. For example, a balance of 30 and a price of 50 give -20. The shortage
                // text then shows 30 and 20, and the continue button opens the ruby purchase flow
                // instead of continuing.
                int afterRuby = StaticGameVarbs.PlayerUserStatus.Ruby - StaticGameVarbs.ServiceStatus.ContinueRubyPrice;
                if ( Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/ContinueWindowAll/BaseAll/Text3All/Ruby3All/Ruby3Num", out obj ) )
                {
                    if ( !Utility.ComponentNullCheck<UILabel>( obj, out m_ContinueRubyAfter ) )
                    {
                        return;
                    }
                    m_ContinueRubyAfter.text = string.Format( "{0:N0}", afterRuby );
                }

                if ( afterRuby < 0 )
                {
                    if ( Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/ContinueWindowAll/BaseAll/Text3All", out obj ) )
                    {
                        obj.SetActive( false );
                    }
                    if ( Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/ContinueWindowAll/BaseAll/Text3_2All", out obj ) )
                    {
                        obj.gameObject.SetActive( true );
                        if ( m_RubyShortageText == null )
                        {
                            Utility.FindChildAndComponentNullCheck<GarbezaUIText>( obj, "Text", out m_RubyShortageText );
                        }

                        if ( m_RubyShortageText != null )
                        {
                            m_RubyShortageText.Text = string.Format( SystemText.GetText( "txt_continue_013" ), StaticGameVarbs.PlayerUserStatus.Ruby, ( -afterRuby ) );
                        }
                    }
                }

                if ( Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/ContinueWindowAll/BaseAll/ContinueButton", out obj ) )
                {
                    if ( !Utility.ComponentNullCheck<GarbezaUIButton>( obj, out m_ContinueBtn ) )
                    {
                        return;
                    }

                    if ( afterRuby < 0 )
                    {
                        m_ContinueBtn.FinishCallback = ShowRubyWindow;
                    }
                    else
                    {
                        // The click stops UI input at once; EventContinue stops it as well and
                        // waits for the closing tween.
                        m_ContinueBtn.ClickCallback = ( a_button ) =>
                        {
                            ScreenManager.SetEventReceiver( false );
                        };
                        m_ContinueBtn.FinishCallback = EventContinue;
                    }
                }
            }

            str = GameConst.FILE_DEF_PATH + "/ContinueWindowAll/BaseAll/GiveupButton";
            if ( Utility.FindChildNullCheck( goFront.transform, str, out obj ) )
            {
                if ( !Utility.ComponentNullCheck<GarbezaUIButton>( obj, out m_GiveUpBtn ) )
                {
                    return;
                }
                m_GiveUpBtn.ClickCallback = ( a_button ) =>  
                    {  
                        ScreenManager.SetEventReceiver( false ); 
                    };
                m_GiveUpBtn.FinishCallback = EventGiveUp;
            }

            UILabel label = null;

            if ( Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/ContinueWindowAll/BaseAll/Text1", out obj ) )
            {
                if ( !Utility.ComponentNullCheck<UILabel>( obj, out label ) )
                {
                    return;
                }
                label.text = SystemText.GetText( "txt_continue_001" );
            }
            if ( Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/ContinueWindowAll/BaseAll/Text2All/TextLine2_1", out obj ) )
            {
                if ( !Utility.ComponentNullCheck<UILabel>( obj, out label ) )
                {
                    return;
                }
                label.text = SystemText.GetText( "txt_continue_002" );
            }
            if ( StaticGameVarbs.ServiceStatus != null )
            {
                if ( Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/ContinueWindowAll/BaseAll/Text2All/Ruby1All/Ruby1Num", out obj ) )
                {
                    if ( !Utility.ComponentNullCheck<UILabel>( obj, out label ) )
                    {
                        return;
                    }
                    label.text = StaticGameVarbs.ServiceStatus.ContinueRubyPrice.ToString();
                }
            }
            if ( Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/ContinueWindowAll/BaseAll/Text2All/TextLine2_2", out obj ) )
            {
                if ( !Utility.ComponentNullCheck<UILabel>( obj, out label ) )
                {
                    return;
                }
                label.text = SystemText.GetText( "txt_continue_004" );
            }
            if ( Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/ContinueWindowAll/BaseAll/Text4", out obj ) )
            {
                if ( !Utility.ComponentNullCheck<UILabel>( obj, out label ) )
                {
                    return;
                }
                label.text = SystemText.GetText( "txt_continue_005" );
            }
        }

        if ( Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/BattleStart", out obj ) )
        {
            if ( !Utility.ComponentNullCheck<GarbezaSsSpritePlayer>( obj, out m_BattleStartSsPlayer ) )
            {
                return;
            }
        }

		// PvP only: the result panel is created under its position node.
		if ( StaticGameVarbs.BattleMode == BattleMode.PvP)
		{
			if ( ! Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/PvpBattleResultAllPos", out obj ) )
			{
				return;
			}
			m_PvPResultAllUI = PvPBattleResultAllUI.CreateUI( obj, "PvPBattleResultAllUI" );
			m_PvPResultAllUI.CreateResultUI();
        }

        // The front layer starts hidden. The Show methods activate it and test activeSelf to avoid
        // starting twice.
        goFront.SetActive( false );
    }

    public void CreateAbilityCutInParts()
    {
        // Collects costume abilities with a non-zero id and asks the controller to build that many
        // cut-in parts. It reads goAbilityFront, so it must run after OnInitialize sets that
        // field.
        if ( ! Tutorial.isInTutorialBattle )
        {
            List<CharaStatusData> v_charaData = StaticGameVarbs.BattleInObjects.Player.Characters;

            if ( v_charaData.Count > 0 )
            {
                if ( Utility.FindChildAndComponentNullCheck<AbilityCutInEffectController>( goAbilityFront, "AbilityCutInController", out m_AbilityCutInEffectController ) )
                {
                }
                AbilityData v_abilityData = null;

                for ( int i = 0; i < v_charaData.Count; i++ )
                {
                    v_abilityData = v_charaData [i].Costume.Ability;
                    if ( v_abilityData == null || v_abilityData.Id == 0 )
                    {
                        continue;
                    }

                    m_AbilityDataList.Add( v_abilityData );
                }

                // カットイン生成
                m_AbilityCutInEffectController.CreateParts( m_AbilityDataList.Count );
            }
        }
    }

    public void PlayAbilityEffect()
    {
        if ( m_AbilityCutInEffectController == null )
        {
            Console.LogError( "m_AbilityCutInEffectController is null!!!", true );
            return;
        }
        // Chains fly-in, then flash, then fade-out. The player ability icon animation starts when
        // fly-in finishes, alongside the flash.
        m_AbilityCutInEffectController.PlayFlyInAnimation( () =>
           {
               m_AbilityCutInEffectController.PlayFlashAnimation( () =>
               {
                   m_AbilityCutInEffectController.PlayFadeOutAnimation( null );

               } );

                if ( m_PlayerAbilityIconEffect == null )
                {
                    Console.LogError( "m_PlayerAbilityIconEffect is null!!!", true );
                    return;
                }

                m_PlayerAbilityIconEffect.PlayAnimation();
           } );
    }

    public void MakeCheckmateParts()
    {
        // フロントの生成
        string v_anchorNameFront = "AnchorCheckmateFront"; // 名称
        // Reuses AnchorCheckmateFront if present, otherwise creates an empty one. It then adds a
        // centred anchor and scaler and loads the checkmate animation there, stopped and hidden
        // until PlayCheckmateSsAnime.
        GameObject v_goFront = ScreenManager.GetGameObject( GarbezaScreenManager.Layer.FrontGUI, v_anchorNameFront );
        if ( v_goFront == null )
        {
            v_goFront = GarbezaUIUtility.CreateGameObject( v_anchorNameFront, ScreenManager.GetPanel( GarbezaScreenManager.Layer.FrontGUI ), (GameObject)null );
        }
        else
        {
            v_goFront = ScreenManager.GetGameObject( v_anchorNameFront );
        }
        ScreenManager.AddObject( GarbezaScreenManager.Layer.FrontGUI, v_goFront, true );

        GameObject v_anchorCanter = GarbezaUIUtility.CreateGameObject( "AnchorCenter", ScreenManager.GetPanel( GarbezaScreenManager.Layer.FrontGUI ), (GameObject)null );
        v_anchorCanter.AddComponent<UIAnchor>().side = UIAnchor.Side.Center;
        v_anchorCanter.transform.parent = v_goFront.transform;
        GameObject v_scalerObj = GarbezaUIParts.CreateScalerObject( v_anchorCanter );

        m_CheckmateSsPlayer = GarbezaSsSpritePlayer.Create( CheckmateSsFilePath, v_scalerObj );
        m_CheckmateSsPlayer.Stop();
        m_CheckmateSsPlayer.gameObject.SetActive( false );
    }

    public void PlayCheckmateSsAnime( System.Action action = null )
    {
        // Plays once and calls action when finished; the sound starts at the same time.
        if ( ! m_CheckmateSsPlayer.gameObject.activeSelf )
        {
            m_CheckmateSsPlayer.gameObject.SetActive( true );
        }
        m_CheckmateSsPlayer.Play( false, action );
        Toolbox.Get<SoundManager>().PlaySe( "Play_se_0813" );
    }

    public void NextPhaseButtonEnabled( bool enabled )
    {
        // Enabling also turns UI event reception back on; disabling leaves reception as it is.
        if ( m_NextPhaseBtn != null )
        {
            if ( enabled )
            {
                ScreenManager.SetEventReceiver( true );
            }

            m_NextPhaseBtn.SetEnable( enabled, false );
        }
    }
    #endregion

    #region UI制御部分（BaseSceneBattle内で利用）
    public void ShowWinResultParts()
    {
        // Guarded by the front layer, so it runs once per showing. Solo and co-op fade the shield
        // to 0.67 over 0.5 seconds and continue in onFinishTweenAlphaShield. PvP shows the win
        // result panel with the shield hidden and the next-phase button off.
        if ( goFront.activeSelf )
        {
            return;
        }
        goFront.SetActive( true );

        switch ( StaticGameVarbs.BattleMode )
        {
            case BattleMode.Single:
            case BattleMode.Multi:
            {
                TweenAlpha v_alpha = TweenAlpha.Begin( m_Shield.gameObject, 0.5f, 0.67f );
                EventDelegate.Set( v_alpha.onFinished, onFinishTweenAlphaShield );
            }
            break;

            case BattleMode.PvP:
            {
                    PvP.ResultBp v_bp = PvP.StaticStatus.ResultData.MyResultBp;
                    ShowResultParts( BattleJudge.Win, StaticGameVarbs.PlayerUserStatus.MyBpRank, v_bp );
                    NextPhaseButtonEnabled( false );

                    m_Shield.gameObject.SetActive(false);
            }
            break;
        }
    }

    public void HideGiveUpWindow( System.Action finishCallback = null )
    {
        // Only closes the message box when this screen opened the give-up window.
        if ( IsOpenGiveupWindow )
        {
            Toolbox.Get<MessageBoxManager>().Close( finishCallback );
        }
    }

    private void ShowRubyWindow( GarbezaUIButton btn )
    {
        // Closes the continue window first; OnFinishShowRubyWindow then opens the purchase flow.
        EventDelegate.Set( m_ContinueWindowTweenScale.onFinished, OnFinishShowRubyWindow );
        m_ContinueWindowTweenScale.PlayReverse();
    }

    /// <summary>
    /// ルビーウィンドウ表示完了時
    /// </summary>
    private void OnFinishShowRubyWindow()
    {
        // Acts only once the reverse tween has collapsed the window. Solo opens the ruby purchase
        // screen, whose hide callback reopens the continue window through SetContinueButtonEvent.
        // Other modes show a message whose button leads to give up.
        if ( m_ContinueWindowAll.transform.localScale == Vector3.zero )
        {
            m_Shield.gameObject.SetActive(false);
            switch ( StaticGameVarbs.NowPlayType )
            {
                case PlayType.Solo:
                {
                    m_ContinueWindowAll.SetActive( false );
                    RubyPurchaseManager v_rubyPurchaseManager = Toolbox.Get<RubyPurchaseManager>();
                    v_rubyPurchaseManager.Show( false );
                    v_rubyPurchaseManager.SetHideFinishCallback( SetContinueButtonEvent );
                    v_rubyPurchaseManager.SetPushCloseButtonCallback( FinishPushRubyWindowCloseButton );
                    }
                    break;

                default:
                    Toolbox.Get<MessageBoxManager>().SetActive( SystemText.GetText( "txt_continue_011" ), SystemText.GetText( "txt_continue_012" ), null, () =>
                                                                {
                        ScreenManager.SetEventReceiver(false);
                        onFinishEventGiveUp();
                                                                } );
                    break;
            }
        }
    }

    private void FinishPushRubyWindowCloseButton()
    {
        // Brings back the shield that was hidden when the purchase screen opened.
        m_Shield.gameObject.SetActive( true );
    }

    /// <summary>
    /// 継続ボタンへイベント設定
    /// </summary>
    private void SetContinueButtonEvent()
    {
        // Recomputes the balance when the purchase screen closes. If it now covers the price, the
        // normal before/after lines return and the button continues. Otherwise only the shortage
        // text is refreshed and the button still opens the shop. Either way the window reopens.
        int afterRuby = StaticGameVarbs.PlayerUserStatus.Ruby - StaticGameVarbs.ServiceStatus.ContinueRubyPrice;
        m_ContinueRubyBefore.text = string.Format( "{0:N0}", StaticGameVarbs.PlayerUserStatus.Ruby );
        m_ContinueRubyAfter.text = string.Format( "{0:N0}", afterRuby );
        if ( afterRuby >= 0 )
        {
            bool isSucess = Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/ContinueWindowAll/BaseAll/Text3All", out obj);
            if ( isSucess )
            {
                obj.SetActive( true );
            }

            isSucess = Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/ContinueWindowAll/BaseAll/Text3_2All", out obj);
            if ( isSucess )
            {
                obj.SetActive( false );
            }

            m_ContinueBtn.FinishCallback = EventContinue;
        }
        else
        {
            if ( m_RubyShortageText != null )
            {
                m_RubyShortageText.Text = string.Format( SystemText.GetText( "txt_continue_013" ), StaticGameVarbs.PlayerUserStatus.Ruby, ( -afterRuby ) );
            }
        }

        m_ContinueWindowAll.SetActive( true );
        m_ContinueWindowTweenScale.PlayForward();
    }

    public void ShowContinueWindow()
    {
        // Fades the shield in and opens the continue window when the fade ends; PvP shows the lose
        // result panel instead.
        switch ( StaticGameVarbs.BattleMode )
        {
            case BattleMode.Single:
            case BattleMode.Multi:
            default:
            {
                if (!goFront.activeSelf)
                {
                    goFront.SetActive(true);
                    TweenAlpha v_alpha = TweenAlpha.Begin(m_Shield.gameObject, 0.5f, 0.67f);

                    EventDelegate.Set(v_alpha.onFinished, onFinishTweenAlphaShieldForContinue);
                }
            }
            break;

            case BattleMode.PvP:
            {
                    PvPShowLoseResultParts();
            }
            break;
        }
    }

    private void onFinishTweenAlphaShieldForContinue()
    {
        m_ContinueWindowAll.SetActive( true );
        m_Victory.SetActive( false );

        // The before/after lines are recomputed each time the window opens.
        int afterRuby = StaticGameVarbs.PlayerUserStatus.Ruby - StaticGameVarbs.ServiceStatus.ContinueRubyPrice;
        m_ContinueRubyBefore.text = string.Format( "{0:N0}", StaticGameVarbs.PlayerUserStatus.Ruby );
        m_ContinueRubyAfter.text = string.Format( "{0:N0}", afterRuby );

        UILabel label = null;
        bool isSucess = Utility.FindChildNullCheck( goFront.transform, GameConst.FILE_DEF_PATH + "/ContinueWindowAll/BaseAll/Text1", out obj);
        bool isSuccess2 = Utility.ComponentNullCheck<UILabel>( obj, out label );

        if ( isSucess && isSuccess2)
        {
            // The heading depends on whether the loss was a checkmate.
            if ( StaticGameVarbs.judgeType == JudgeType.Checkmate )
            {
                label.text = SystemText.GetText( "txt_continue_006" );
            }
            else
            {
                label.text = SystemText.GetText( "txt_continue_001" );
            }
        }

        m_ContinueWindowTweenScale.PlayForward();
    }

    private void onFinishTweenAlphaShield()
    {
        // Input is restored so the next-phase button can be pressed. The victory animation, the
        // button's scale-in and the win jingle follow.
        SetAllInputRectActive( true );
        m_VictorySsPlayer.gameObject.SetActive( true );
        m_VictorySsPlayer.In();
        m_NextPhaseBtn.gameObject.SetActive( true );
        TweenScale.Begin( m_NextPhaseBtn.gameObject, 0.2f, Vector3.one );


        PlayJingleBgm();
    }

    private void PlayJingleBgm()
    {
        // 年代
        string agestr = string.Empty;
        // The age string is only checked for emptiness; the sound played does not depend on it.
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
        Toolbox.Get<SoundManager>().PlaySe( "Play_jin_007" );
    }

    private void VictoryNextScene( GarbezaUIButton btn )
    {
        // Stops UI input and stores the nice selections. Only when the scene is in the BattleWin
        // state does it move on: WinRequest for solo and co-op, or the rematch selection for PvP.
        ScreenManager.SetEventReceiver( false );

        if (m_NiceWindow != null)
        {
            StaticGameVarbs.BattleNice = m_NiceWindow.NiceUserIds;
        }

        if ( currentScene.GetGameState() == GameStatus.BattleWin )
        {
            switch ( StaticGameVarbs.BattleMode )
            {
                case BattleMode.Single:
                case BattleMode.Multi:
                default:
                {
                    currentScene.WinRequest();
                }
                break;

                case BattleMode.PvP:
                {
                    ShowRematchSelect( BattleJudge.Win );
                }
                break;
            }
        }
    }

    /// <summary>
    /// ドロップアイテムのエフェクトをアイテム枠へ移動させる
    /// </summary>
    private void MoveEffect( EffectMovePrm prm )
    {
        // Moves the effect along Utility.Hermite from the drop's screen position to the item box,
        // with Y tangents of +10 and -10. time grows by TimeManager.Dt() each frame. Once it
        // reaches 1, the effect is stopped, its object destroyed and the entry removed.
        Vector3 v_startPos = prm.m_startPos;
        Vector3 v_endPos = prm.m_endPos;
        Vector3 v_startTangent = Vector3.zero;
        Vector3 v_endTangent = Vector3.zero;
        v_startTangent.y += 10.0f;
        v_endTangent.y -= 10.0f;

        prm.m_obj.transform.localPosition = Utility.Hermite( v_startPos, v_startTangent, v_endTangent, v_endPos, prm.time );
        prm.time += Toolbox.Get<TimeManager>().Dt() * 1.0f;

        if ( prm.time >= 1.0f )
        {
            currentScene.effectManager.StopEffect( "eff_1203_0_l", prm.Id );
            Destroy( prm.m_obj );
            m_EffctAll.Remove( prm );
        }
    }
    #endregion

    #region 城UI
    private void UpdateCastleUI()
    {
        // Both sides are refreshed every frame.
        UpdateCastleStatus( BattleSide.Player );
        UpdateCastleStatus( BattleSide.Enemys );
    }

    private void UpdateCastleStatus( BattleSide side )
    {
        CastleParameter v_castleParameter = currentScene.Get<CastleManager>().GetCastleParameter( side );
        if ( v_castleParameter == null )
        {
            return;
        }

        // The side's integer value is the UI index; for a PvP guest the two sides are swapped
        // explicitly below.
        int v_uiIndex = (int)side;
        int v_currentHp = v_castleParameter.diffCurrentHp;
        int v_maxHp = v_castleParameter.GetMaxHp();

        // ゲスト側は左右が逆になる
        if ( StaticGameVarbs.IsMultiPvPGest )
        {
            if ( side == BattleSide.Player )
            {
                v_uiIndex = kUICastlePosRight;
            }
            if ( side == BattleSide.Enemys )
            {
                v_uiIndex = kUICastlePosLeft;
            }
        }

        m_CastleHpLabel[v_uiIndex].text = v_currentHp.ToString();
        m_CastleHpMaxLabel[v_uiIndex].text = v_maxHp.ToString();
        // Fill is current over max HP; for example, 300 of 1200 fills a quarter.
        m_CastleHpGage[v_uiIndex].fillAmount = (float)v_currentHp / (float)v_maxHp;

        if ( m_minimap != null )
        {
            m_minimap.UpdateCastlePosition( side );
        }
    }

    public void ShowMultiDisconnectInfo( int senderId )
    {
        // Co-op battle mode only. Each bound indicator checks whether the sender is its user.
        if ( StaticGameVarbs.BattleMode != BattleMode.Multi )
        {
            return;
        }

        for ( int i = 0; i < m_MultiDisconnectUi.Length; i++ )
        {
            if ( m_MultiDisconnectUi[i] == null )
            {
                continue;
            }
            m_MultiDisconnectUi[i].IsMatchUser( senderId, null );
        }
    }
    #endregion

    #region ハート数
    private void UpdateHeartNum()
    {
        PlayerHeartManager v_heartManager = currentScene.Get<PlayerHeartManager>();
        if ( v_heartManager == null )
        {
            return;
        }
        UpdateHeartNum( v_heartManager.GetCurrentHeart() );
    }

    public void UpdateHeartNum( int heartNum )
    {
        // The previous value is read back from the label text. Only a decrease animates, and not
        // on the first call: label 12 with a new value of 10 plays the decrease animation, while
        // 10 to 12 plays nothing. int.Parse throws if the label text is not a number.
        bool v_isFirst = tempHeartNum == int.MinValue;
        tempHeartNum = int.Parse( m_HeartLabel.text );
        m_HeartLabel.text = heartNum.ToString();

        if ( !v_isFirst && tempHeartNum > heartNum )
        {
            ShakeHeartIcon( false );
        }
    }

    public void SetFinishEventToMultiHeartTween( int index )
    {
        // Each index has its own named handler; indexes outside 0 to 3 get none.
        switch ( index )
        {
            case 0:
                m_MultiHeartTweenScale[index].SetOnFinished( OnFinishMultiHeartTweenScaleEvent_0 );
                break;
            case 1:
                m_MultiHeartTweenScale[index].SetOnFinished( OnFinishMultiHeartTweenScaleEvent_1 );
                break;
            case 2:
                m_MultiHeartTweenScale[index].SetOnFinished( OnFinishMultiHeartTweenScaleEvent_2 );
                break;
            case 3:
                m_MultiHeartTweenScale[index].SetOnFinished( OnFinishMultiHeartTweenScaleEvent_3 );
                break;
        }
    }

    public void OnFinishHeartTweenScaleEvent()
    {
        m_HeartIconTweenScale.ResetToBeginning();
    }

    public void OnFinishMultiHeartTweenScaleEvent_0()
    {
        m_MultiHeartTweenScale[0].ResetToBeginning();
    }

    public void OnFinishMultiHeartTweenScaleEvent_1()
    {
        m_MultiHeartTweenScale[1].ResetToBeginning();
    }

    public void OnFinishMultiHeartTweenScaleEvent_2()
    {
        m_MultiHeartTweenScale[2].ResetToBeginning();
    }

    public void OnFinishMultiHeartTweenScaleEvent_3()
    {
        m_MultiHeartTweenScale[3].ResetToBeginning();
    }

    public void ShakeHeartIcon( bool increase )
    {
        if ( increase )
        {
            PlayIncreaseHeartAnim();
        }
        else
        {
            PlayDecreaseHeartAnim();
        }
    }

    /// <summary>
    /// Frame ranges of the heart animation: 0–17 decrease, 30–57 increase, 70–87 short increase.
    /// Each plays once.
    /// </summary>
    public void PlayDecreaseHeartAnim()
    {
        m_HeartIconSsPlayer.Play( 0, 17, false, null );
    }

    public void PlayIncreaseHeartAnim()
    {
        m_HeartIconSsPlayer.Play( 30, 57, false, null );
    }

    public void PlayShortIncreaseHeartAnim()
    {
        m_HeartIconSsPlayer.Play( 70, 87, false, null );
    }

    public void ShakeMultiHeartIcon( int index )
    {
        // Rewinds before playing, so a repeated shake restarts from the beginning.
        if ( m_MultiHeartTweenScale != null && m_MultiHeartTweenScale[index] != null )
        {
            m_MultiHeartTweenScale[index].ResetToBeginning();
            m_MultiHeartTweenScale[index].PlayForward();
        }
    }

    public void SetMultiHeartActive( int index, bool tf )
    {
        // Out-of-range or unbound indexes are ignored, here and in the two setters below.
        if ( index < 0 || index >= m_MultiHeartObj.Length || m_MultiHeartObj[index] == null )
        {
            return;
        }
        m_MultiHeartObj[index].SetActive( tf );
    }

    public void SetMultiHeartNum( int index, int Num )
    {
        if ( index < 0 || index >= m_MultiHeartBtn.Length || m_MultiHeartBtn[index] == null )
        {
            return;
        }
        m_MultiHeartBtn[index].Text = Num.ToString();
    }

    public void SetMultiHeartNumWithShake( int index, int Num )
    {
        if ( index < 0 || index >= m_MultiHeartBtn.Length || m_MultiHeartBtn[index] == null )
        {
            return;
        }
        m_MultiHeartBtn[index].Text = Num.ToString();
        ShakeMultiHeartIcon( index );
    }

    /// <summary>
    /// マルチプレイ時、他プレーヤーのハートボタンを設定する
    /// </summary>
    public void SetMultiHeartNum()
    {
        // Co-op only. For each player not controlled by this client, shows their heart button with
        // their current heart count and routes it to their controller's SendHeartProc. Players
        // whose network id is already handled are skipped, as are players who dropped before a
        // continue, so a user with several characters gets one button.
        if ( StaticGameVarbs.BattleMode == BattleMode.PvP )
        {
            return;
        }

        if ( StaticGameVarbs.IsMultiPlay )
        {
            List<int> v_photonIdList = new List<int>();
            // The player count is re-read here, which also updates the value the slot helpers use.
            m_StartPlayerNumMax = playerManager.GetPlayerNum();
            for ( int i = 0; i < m_StartPlayerNumMax; i++ )
            {
                PlayerController v_playerController = playerManager.GetPlayerController( 1 + i );
                if ( PhotonManager.Instance.IsMyCharacter( i + 1 ) )
                {
                    continue;
                }

                int v_photonId = PhotonManager.Instance.GetPlayerPhotonId( i );
                if ( StaticGameVarbs.BattleContinue.IsContinued && PhotonManager.Instance.ContainsSenderIdInDisconnectUserListForContinue( v_photonId ) )
                {
                    continue;
                }

                if ( v_photonIdList.Contains( v_photonId ) )
                {
                    continue;
                }

                v_photonIdList.Add( v_photonId );
                SetMultiHeartActive( i, true );
                SetMultiHeartNum( i, PhotonManager.Instance.GetPlayerHeartNum( PhotonManager.Instance.GetPlayerPhotonId( i ) ) );
                // Every remote player's controller is cast to MultiPlayerController.
                MultiPlayerController v_multiPlayerController = (MultiPlayerController)v_playerController;
                m_MultiHeartBtn[i].FinishCallback = v_multiPlayerController.SendHeartProc;
            }
        }
    }
    #endregion

    #region ユニット数
    private void UpdateUnitNum()
    {
        if ( playerUnitManager == null )
        {
            return;
        }
        UpdateUnitNum( playerUnitManager.totalSize );
    }

    public void UpdateUnitNum( int unitNum )
    {
        // As with the heart counter, the previous value comes from the label. Any change after the
        // first call animates up or down. When this client is the multiplayer master, the change
        // is also sent to the others.
        bool v_isFirst = tempUnitNum == int.MinValue;
        tempUnitNum = int.Parse( m_UnitLabel.text );
        m_UnitLabel.text = unitNum.ToString();

        if ( !v_isFirst && tempUnitNum != unitNum )
        {
            ShakeUnitIcon( tempUnitNum < unitNum );
            ShakeUnitNum();
            SendSummonNumEvent( unitNum );
        }
    }

    private void SendSummonNumEvent( int num )
    {
        if ( StaticGameVarbs.IsMultiPlay && PhotonManager.Instance.IsMeMasterClient() )
        {
            PhotonManager.Instance.SendSummonNumEventToOthers( PhotonManager.Instance.GetID(), num );
        }
    }

    public void OnFinishUnitIconTweenScaleEvent()
    {
        m_UnitIconTweenScale.ResetToBeginning();
    }

    public void OnFinishUnitNumTweenScaleEvent()
    {
        m_UnitNumTweenScale.ResetToBeginning();
    }

    public void ShakeUnitIcon( bool increase )
    {
        if ( increase )
        {
            PlayIncreaseUnitAnim();
        }
        else
        {
            PlayDecreaseUnitAnim();
        }
    }

    public void ShakeUnitNum()
    {
    }

    /// <summary>
    /// Frame ranges of the unit animation: 0–19 increase, 20–42 decrease.
    /// </summary>
    public void PlayDecreaseUnitAnim()
    {
        m_UnitIconSsPlayer.Play( 20, 42, false, null );
    }

    public void PlayIncreaseUnitAnim()
    {
        m_UnitIconSsPlayer.Play( 0, 19, false, null );
    }
    #endregion

    #region コンティニュー
    /// <summary>
    /// Both buttons stop UI input, close the window and act once the closing tween ends.
    /// </summary>
    private void EventContinue( GarbezaUIButton btn )
    {
        ScreenManager.SetEventReceiver( false );
        EventDelegate.Set( m_ContinueWindowTweenScale.onFinished, onFinishedEventContinue );
        m_ContinueWindowTweenScale.PlayReverse();
    }

    private void EventGiveUp( GarbezaUIButton btn )
    {
        ScreenManager.SetEventReceiver( false );
        EventDelegate.Set( m_ContinueWindowTweenScale.onFinished, onFinishEventGiveUp );
        m_ContinueWindowTweenScale.PlayReverse();
    }

    private void onFinishedEventContinue()
    {
        // Acts only after the window has collapsed. The victory node is re-enabled, the window and
        // front layer are hidden, and the choice is passed to the scene.
        if ( m_ContinueWindowAll.transform.localScale == Vector3.zero )
        {
            m_Victory.SetActive( true );
            m_ContinueWindowAll.SetActive( false );
            goFront = ScreenManager.GetGameObject( GarbezaScreenManager.Layer.FrontGUI, "AnchorBattleFront" );
            if ( goFront != null )
            {
                goFront.SetActive( false );
            }
            currentScene.LoseSelectContinue.Invoke();
        }
    }

    private void onFinishEventGiveUp()
    {
        if ( m_ContinueWindowAll.transform.localScale == Vector3.zero )
        {
            m_Victory.SetActive( true );
            m_ContinueWindowAll.SetActive( false );
            goFront = ScreenManager.GetGameObject( GarbezaScreenManager.Layer.FrontGUI, "AnchorBattleFront" );
            if ( goFront != null )
            {
                goFront.SetActive( false );
            }
            currentScene.LoseSelectGiveUp.Invoke();
        }
    }

    /// <summary>
    /// Closes the window without a choice; nothing is passed to the scene.
    /// </summary>
    public void HideContinueWindow()
    {
        EventDelegate.Set( m_ContinueWindowTweenScale.onFinished, onFinishedHideContinueWindow );
        m_ContinueWindowTweenScale.PlayReverse();
    }

    private void onFinishedHideContinueWindow()
    {
        if ( m_ContinueWindowAll.transform.localScale == Vector3.zero )
        {
            m_Victory.SetActive( true );
            m_ContinueWindowAll.SetActive( false );
            goFront = ScreenManager.GetGameObject( GarbezaScreenManager.Layer.FrontGUI, "AnchorBattleFront" );
            if ( goFront != null )
            {
                goFront.SetActive( false );
            }
        }
    }

    public bool IsShowContinueWindow()
    {
        return m_ContinueWindowAll.activeSelf;
    }
    #endregion
}
