/*
 * Sets up the tutorial menu screen. Creation disables and greys the global menu and back buttons
 * under one anchor, attaches a TutorialMenu to the front anchor's window, and activates a front
 * shield. OnInitialize returns false until the menu reports itself initialized. It then applies
 * Tutorial.progress and wires the right button to the battle and the left button to the skip
 * dialog, each preceded by raising the shield. Other code drives the opening animation through
 * StartOpen and IsAnimationEnd and toggles the shield.
 */
using System;

using UnityEngine;

public class ScreenTutorial : GarbezaScreenBase
{
    #region constants

    const string AnchorName      = "AnchorTutorialMenu";
    const string AnchorFrontName = "AnchorTutorialMenuFront";
    const string ScalerPath = "AnchorCenter/UIScaler";

    const string GlobalMenuButtonPath       = "AnchorCenter/UIScaler/TitleAll/GlobalMenuButtonAll/UIButton";
    const string GlobalMenuButtonSpritePath = "AnchorCenter/UIScaler/TitleAll/GlobalMenuButtonAll/UIButton/Root/UISprite";

    const string GlobalBackButtonPath       = "AnchorCenter/UIScaler/BackButtonAll/BackButton";
    const string GlobalBackButtonSpritePath = "AnchorCenter/UIScaler/BackButtonAll/BackButton/Root/Back";

    const string TutorialMenuPath           = "AnchorCenter/UIScaler/WindowAll";

    const string FrontShieldPath            = "AnchorCenter/UIScaler/FrontShield";
    #endregion

    SceneTutorial m_sceneTutorial;
    /// <summary>
    /// Resolves the current scene lazily and caches it once non-null. If the current scene is not a
    /// SceneTutorial, it returns null and retries on the next access.
    /// </summary>
    SceneTutorial sceneTutorial { get{
            if(m_sceneTutorial == null){
                m_sceneTutorial = Toolbox.Get<SceneManager>().CurrentScene as SceneTutorial;
            }
            return m_sceneTutorial;
    } }

    /// <summary>
    /// Becomes true only at the end of a successful OnInitialize, after both button callbacks are
    /// set.
    /// </summary>
    public bool isInitialize { get { return m_isInitialize;  } }
    bool m_isInitialize;

    // チュートリアルメニュー
    TutorialMenu m_tutorialMenu;

    // フロント操作禁止
    GameObject m_frontShield;

    protected override void OnCreate()
    {
        // The global buttons live under AnchorTutorialMenu, while the menu and shield live under
        // AnchorTutorialMenuFront.
        InitializeGlobalButtons( Toolbox.Get<GarbezaScreenManager>().GetGameObject(AnchorName) );
        InitializeMenu( Toolbox.Get<GarbezaScreenManager>().GetGameObject(AnchorFrontName) );
    }

    protected override bool OnInitialize()
    {
        // Returning false here leaves this screen uninitialized for now. Nothing below runs until
        // the menu's own isInitialize is true.
        if( !m_tutorialMenu.isInitialize )
        {
            return false;
        }

        m_tutorialMenu.InitializeState( Tutorial.progress );

        // バトルへ進むボタンのコールバック
        m_tutorialMenu.SetRightButtonCallback(
            () => {
                SetFrontShieldON();
            },
            (button) => {
                sceneTutorial.GoBattle();
            }
        );

        // チュートリアルスキップボタンのコールバック
        m_tutorialMenu.SetLeftButtonCallback(
            () => {
                SetFrontShieldON();
            },
            (button) => {
                sceneTutorial.TutorialSkipOpen();
            }
        );

        m_isInitialize = true;

        return true;
    }

    protected override bool OnStart()
    {
        return true;
    }

    protected override void OnUpdate()
    {
    }

    protected override bool OnStop()
    {
        return true;
    }

    protected override bool OnTerminate()
    {
        return true;
    }

    // グローバルメニューボタンと戻るボタンを無効化して暗くする
    private void InitializeGlobalButtons( GameObject a_anchor )
    {
        // The same locals are reused across four independent lookups, so a missing button or
        // sprite only skips its own step.
        GameObject a_child;
        GarbezaUIButton button;

        if( Utility.FindChildNullCheck( a_anchor.transform, GlobalMenuButtonPath, out a_child ) && Utility.ComponentNullCheck<GarbezaUIButton>( a_child, out button ) )
        {
            button.SetEnable( false, true );
        }

        UISprite sprite;
        if( Utility.FindChildNullCheck( a_anchor.transform, GlobalMenuButtonSpritePath, out a_child ) && Utility.ComponentNullCheck<UISprite>( a_child, out sprite ) )
        {
            sprite.color = Color.gray;
        }

        if( Utility.FindChildNullCheck( a_anchor.transform, GlobalBackButtonPath, out a_child ) && Utility.ComponentNullCheck<GarbezaUIButton>( a_child, out button ) )
        {
            button.SetEnable( false, true );
        }

        if( Utility.FindChildNullCheck( a_anchor.transform, GlobalBackButtonSpritePath, out a_child ) && Utility.ComponentNullCheck<UISprite>( a_child, out sprite ) )
        {
            sprite.color = Color.gray;
        }
    }

    // メニューの生成
    private void InitializeMenu( GameObject a_anchor )
    {
        GameObject a_child; 
        if( Utility.FindChildNullCheck( a_anchor.transform, TutorialMenuPath, out a_child ) )
        {
            // m_tutorialMenu stays null if the WindowAll child is not found; StartOpen and
            // IsAnimationEnd check for that.
            m_tutorialMenu = Utility.SetComponent<TutorialMenu>( a_child );
        }

        if( Utility.FindChildNullCheck( a_anchor.transform, FrontShieldPath, out m_frontShield ) )
        {
            // The shield starts active, blocking front input until SetFrontShieldOFF is called.
            m_frontShield.SetActive( true );
        }
    }

    // オープン演出開始
    public void StartOpen()
    {
        // Opening consists of calling Complete on the menu; this only logs an error if the menu
        // was never set.
        if( m_tutorialMenu == null )
        {
            Console.LogError( "m_tutorialMenuが存在しないので StartOpen できません！", true );
            return;
        }
        m_tutorialMenu.Complete();
    }

    // 演出が終わっているかをチェック
    public bool IsAnimationEnd()
    {
        if( m_tutorialMenu == null )
        {
            Console.LogError( "m_tutorialMenuが存在しないので IsAnimationEnd 判断できません！", true );
            // Reports the animation as ended when the menu is missing, so a caller polling for the
            // end is not left waiting.
            return true;
        }

        return m_tutorialMenu.IsStable();
    }

    // フロント操作許可
    public void SetFrontShieldOFF()
    {
        // Both shield methods are silent no-ops when the shield object was not found.
        if( m_frontShield == null )
        {
            return;
        }

        m_frontShield.SetActive( false );
    }

    // フロント操作禁止
    public void SetFrontShieldON()
    {
        if( m_frontShield == null )
        {
            return;
        }

        m_frontShield.SetActive( true );
    }
}
