/*
 * Shows a PvP match's two teams side by side before battle and starts the VS animation once both
 * sides are known. OnCreate binds every UI part from the GUI and FrontGUI layers. It then fills
 * the local player's side from StaticGameVarbs.MyMultiSendData, and fills the map too when
 * hosting, while the other side shows a waiting or loading state. The scene hands over the other
 * player's data through SetOpponentData, which fills the missing side, locks the top menu and
 * plays the VS animation, whose end calls the scene's battle start event. ResetOpponentData
 * reverses this: a host goes back to waiting, while a guest only pauses the animations.
 */
using UnityEngine;
using System;

/// <summary>
/// スクリーン：PVP対戦相手の確認
/// </summary>
public class ScreenPvPOpponentConfirm : GarbezaScreenBase
{
    /// <summary> ホスト側用の装飾色 </summary>
    private static readonly Color HostSideDecoColor = new Color32( 68, 165, 214, 255 );
    /// <summary> ゲスト側用の装飾色 </summary>
    private static readonly Color GuestSideDecoColor = new Color32( 236, 114, 59, 255 );


    /// <summary>
    /// 装飾パーツ
    /// </summary>
    private class DecoParts
    {
        private UISprite m_topParts;    //!< 上のパーツ
        private UISprite m_bottomParts; //!< 下のパーツ

        /// <summary>
        /// 初期化
        /// </summary>
        public bool Initialize( GameObject goParent )
        {
            // Both sprites must be found. The && short-circuits, so DecoBottom is not searched
            // when DecoTop is missing, and the method returns false.
            bool check_all = Utility.FindChildAndComponentNullCheck<UISprite>( goParent, "DecoTop", out m_topParts )
                          && Utility.FindChildAndComponentNullCheck<UISprite>( goParent, "DecoBottom", out m_bottomParts );

            return check_all;
        }

        /// <summary>
        /// 色の設定
        /// </summary>
        public void SetColor( Color color )
        {
            // If Initialize failed, either sprite can be null, and this guard turns SetColor into
            // a no-op.
            if( m_topParts != null && m_bottomParts != null ) {
                m_topParts.color = color;
                m_bottomParts.color = color;
            }
        }
    }


    private ScenePvPOpponentConfirm m_scene = null;     //!< 使用シーン

    /// <summary>
    /// Parent of the buttons, passcode, team panels, map info and decorations, found under the GUI
    /// layer.
    /// </summary>
    private GameObject m_goScaler;      //!< スケーラー
    /// <summary>
    /// Parent of the VS and countdown players, found under the FrontGUI layer.
    /// </summary>
    private GameObject m_goFrontScaler; //!< スケーラー手前側

    private GarbezaUIButton m_backButton = null;       //!< 戻るボタン
    private UISprite m_backButtonSprite = null;     //!< 戻るボタンのスプライト

    private CommonHomeUI m_homeButton = null;   //!< ホームボタン

    private GarbezaUIText m_passCodeText = null;   //!< パスコードテキスト

    /// <summary>
    /// Shows the host's team whichever player is host. SetMyTeamData fills it with the player's own
    /// data when hosting, and SetOpponentData fills it when the player is a guest.
    /// </summary>
    private PvPOpponentConfirmTeamUI m_hostTeamUI = null;   //!< 対戦相手側
    /// <summary>
    /// Shows the guest's team. It is filled with the player's own data as guest, or with the
    /// incoming data as host.
    /// </summary>
    private PvPOpponentConfirmTeamUI m_guestTeamUI = null;  //!< 自分側
    private DecoParts m_leftDecoParts = new DecoParts();    //!< 左側の装飾パーツ
    private DecoParts m_rightDeciParts = new DecoParts();   //!< 右側の装飾パーツ
    private UISprite m_baseSprite = null;   //!< ベース

    /// <summary>
    /// Visible only on the host while no guest data has arrived; a guest hides it from the start.
    /// </summary>
    private GameObject m_goMatchingWait = null; //!< 相手側のデータが来るのを待つ用のオブジェクト

    private GarbezaUIText m_mapNameText = null;    //!< マップ名テキスト
    private GarbezaUIText m_mapSizeText = null;    //!< マップサイズテキスト
    private UITexture m_mapTexture = null;      //!< マップテクスチャ

    private GarbezaSsSpritePlayer m_versusSsaPlayer = null;    //!< VS演出用SSAプレイヤー
    private GarbezaSsSpritePlayer m_countDownSsaPlayer = null; //!< カウントダウン用SSAプレイヤー


    /// <summary> シーンマネージャー </summary>
    private SceneManager SceneMgr {
        // Each of these properties looks the service up through Toolbox on every access and caches
        // nothing.
        get { return Toolbox.Get<SceneManager>(); }
    }

    /// <summary> メッセージボックスマネージャー </summary>
    private MessageBoxManager MessageBox {
        get { return Toolbox.Get<MessageBoxManager>(); }
    }

    /// <summary> システムテキストアクセサー </summary>
    private GarbezaSystemText SystemText {
        get { return Toolbox.Get<GarbezaSystemText>(); }
    }

    /// <summary> サウンドマネージャー </summary>
    private SoundManager SoundMgr {
        get { return Toolbox.Get<SoundManager>(); }
    }


    /// <summary>
    /// 生成の処理
    /// </summary>
    protected override void OnCreate()
    {
        // The as cast gives null when the current scene is of another type. The button callbacks
        // and the VS finish callback all call into m_scene.
        m_scene = SceneMgr.CurrentScene as ScenePvPOpponentConfirm;

        // Runs in OnCreate, so all fields are bound before OnInitialize. Any failed lookup returns
        // early and leaves the fields after it unassigned.
        InitializeCommon();
    }

    /// <summary>
    /// 初期化の処理
    /// </summary>
    protected override bool OnInitialize()
    {
        // フェード処理
        ScreenMaskFade.FadeResume( FadeType.NoneSelected, null );

        return true;
    }

    /// <summary>
    /// 開始の処理
    /// </summary>
    protected override bool OnStart()
    {
        // Reports start as not finished while the fade resumed in OnInitialize is still running.
        if( ScreenMaskFade.IsFading() ) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 更新の処理
    /// </summary>
    protected override void OnUpdate()
    {
    }

    /// <summary>
    /// 停止の処理
    /// </summary>
    protected override bool OnStop()
    {
        return true;
    }

    /// <summary>
    /// 終了の処理
    /// </summary>
    protected override bool OnTerminate()
    {
        // Both panels are finished whether or not an opponent ever arrived.
        m_hostTeamUI.Finish();
        m_guestTeamUI.Finish();

        return true;
    }


    /// <summary>
    /// 相手のデータを設定する
    /// </summary>
    public void SetOpponentData( MultiSendData multiData )
    {
        // With null data it only logs and returns, so no VS animation plays and no battle start
        // event follows from this call.
        if( multiData == null ) {
            Console.LogError( "multiData null", true );
            return;
        }

        // For a host the incoming data is the guest's: the wait object is hidden and the guest
        // panel is shown and filled. For a guest the data is the host's, and it also supplies the
        // map, because InitializeMap sets map data only on the host.
        if( StaticGameVarbs.IsMultiPlayerHost ) {
            m_goMatchingWait.gameObject.SetActive( false );

            m_guestTeamUI.gameObject.SetActive( true );
            m_guestTeamUI.Initilaize( multiData );
        }
        else {
            m_hostTeamUI.Initilaize( multiData );

            SetMapData( multiData.MapMasterID );
        }

        // VS、カウントダウン演出開始
        StartSortieWaiting();
    }

    /// <summary>
    /// 相手のデータを初期化する
    /// </summary>
    public void ResetOpponentData()
    {
        // The host clears and hides the guest panel, shows the wait object again, re-enables the
        // top menu and stops both animations. The guest only pauses the animations: the host panel
        // keeps its data and the menu stays disabled.
        if( StaticGameVarbs.IsMultiPlayerHost ) {
            m_guestTeamUI.SetEmptyParameter();
            m_goMatchingWait.gameObject.SetActive( true );
            m_guestTeamUI.gameObject.SetActive( false );
            SetTopMenuEnable( true );
            m_versusSsaPlayer.Stop();
            m_countDownSsaPlayer.Stop();
        }
        else {
            m_versusSsaPlayer.Pause();
            m_countDownSsaPlayer.Pause();
        }
    }

    /// <summary>
    /// カウントダウン演出を再生する
    /// </summary>
    public void PlayCountDownSsa( Action finishCallback )
    {
        // finishCallback is handed straight to the countdown player. This playback is started only
        // by the caller, not by StartSortieWaiting.
        m_countDownSsaPlayer.Play( false, finishCallback );
        Console.LogWarning( "PlayCountDownSsa", true );
    }


    /// <summary>
    /// 共通項目の初期化
    /// </summary>
    private void InitializeCommon()
    {
        // Both scalers are required. An early return here leaves every later field, including the
        // team panels and players, unbound.
        if( !Utility.FindChildNullCheck( ScreenManager.GetPanel( GarbezaScreenManager.Layer.GUI ).transform, "AnchorPvPOpponentConfirm/" + GameConst.FILE_DEF_PATH, out m_goScaler ) || !Utility.FindChildNullCheck( ScreenManager.GetPanel( GarbezaScreenManager.Layer.FrontGUI ).transform, "AnchorPvPOpponentConfirmFront/" + GameConst.FILE_DEF_PATH, out m_goFrontScaler ) ) {
            return;
        }

        // The Root/Back sprite under the button is recolored by SetTopMenuEnable to show the
        // enabled or disabled state.
        if( !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( m_goScaler, "BackAll/UIButton_Back", out m_backButton ) || !Utility.FindChildAndComponentNullCheck<UISprite>( m_backButton.gameObject, "Root/Back", out m_backButtonSprite ) ) {
            return;
        }
        // Pressing back only forwards to the scene's PopDoneButton.
        m_backButton.FinishCallback = ( button ) => {
            m_scene.PopDoneButton();
        };
        Utility.DisableMultipleInput( m_backButton );

        if( !Utility.FindChildAndComponentNullCheck<CommonHomeUI>( m_goScaler, "GlobalMenuButtonAll", out m_homeButton ) ) {
            return;
        }
        //ボタン音制御
        m_homeButton.IsSendDone          = false;
        // Because IsSendDone is off, this callback sends the done signal itself, after the scene
        // has been told about the home press.
        m_homeButton.CheckFinishCallback = () => {
            m_scene.PopHomeButton();
            m_homeButton.SendDoneButton();
        };

        if( !Utility.FindChildAndComponentNullCheck<GarbezaUIText>( m_goScaler, "PassCodeAll/PassNum", out m_passCodeText ) ) {
            return;
        }
        // Shows the passcode stored for the current play type. A null or empty value shows the
        // system text txt_sys_0023 instead.
        if( string.IsNullOrEmpty( StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType] ) ) {
            m_passCodeText.Text = Toolbox.Get<GarbezaSystemText>().GetText( "txt_sys_0023" );
        }
        else {
            m_passCodeText.Text = StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType];
        }

        // Matching runs first because it binds the team panels and fills the player's own side.
        // InitializeMap then binds the map fields that SetOpponentData later uses for a guest.
        InitializeMatching();
        InitializeMap();
    }

    /// <summary>
    /// マッチング関連の初期化
    /// </summary>
    private void InitializeMatching()
    {
        // All six parts are required. Any failure skips the decoration setup, the animation stop
        // and the team setup below.
        if( !Utility.FindChildNullCheck( m_goScaler.transform, "ConnectInfoAll", out m_goMatchingWait ) || !Utility.FindChildAndComponentNullCheck<PvPOpponentConfirmTeamUI>( m_goScaler, "HostTeamAll", out m_hostTeamUI ) || !Utility.FindChildAndComponentNullCheck<PvPOpponentConfirmTeamUI>( m_goScaler, "GuestTeamAll", out m_guestTeamUI ) || !Utility.FindChildAndComponentNullCheck<UISprite>( m_goScaler, "BaseAll/Base", out m_baseSprite ) || !Utility.FindChildAndComponentNullCheck<GarbezaSsSpritePlayer>( m_goFrontScaler, "CenterButtonAnimationPosition/VSAnimation", out m_versusSsaPlayer ) || !Utility.FindChildAndComponentNullCheck<GarbezaSsSpritePlayer>( m_goFrontScaler, "CenterButtonAnimationPosition/CountDownAnimation", out m_countDownSsaPlayer ) ) {
            return;
        }
        GameObject decoPartsObject = null;
        // decoPartsObject is reused, first for the left group and then for the right one.
        if( !Utility.FindChildNullCheck( m_goScaler.transform, "BaseAll/DecoLeftAll", out decoPartsObject ) || !m_leftDecoParts.Initialize( decoPartsObject ) || !Utility.FindChildNullCheck( m_goScaler.transform, "BaseAll/DecoRightAll", out decoPartsObject ) || !m_rightDeciParts.Initialize( decoPartsObject ) ) {
            return;
        }

        // Both players are stopped so nothing plays before opponent data arrives.
        m_versusSsaPlayer.Stop();
        m_countDownSsaPlayer.Stop();

        SetMyTeamData();

        // A host keeps the guest side hidden behind the wait object. A guest gets an empty host
        // panel with a loading indicator and a disabled top menu. In this file only the host
        // branch of ResetOpponentData re-enables that menu, so a guest's back and home buttons
        // stay disabled here.
        if( StaticGameVarbs.IsMultiPlayerHost ) {
            m_guestTeamUI.SetEmptyParameter();
            m_goMatchingWait.gameObject.SetActive( true );
            m_guestTeamUI.gameObject.SetActive( false );
        }
        else {
            m_hostTeamUI.SetEmptyParameter();
            m_hostTeamUI.SetLoadingIndicatorVisible( true );
            m_goMatchingWait.gameObject.SetActive( false );
            SetTopMenuEnable( false );
        }
    }

    /// <summary>
    /// 自分側のチームデータ設定
    /// </summary>
    private void SetMyTeamData()
    {
        // ベース
        m_baseSprite.flip = ( StaticGameVarbs.IsMultiPlayerHost ) ? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Horizontally;
        // ランク表示用の背景
        m_hostTeamUI.SetRankBaseSpriteName( StaticGameVarbs.IsMultiPlayerHost );
        // The base sprite is mirrored for a guest. Each panel's rank background is chosen by
        // whether that panel is the local player's own side: the host panel gets true when
        // hosting, the guest panel when not.
        m_guestTeamUI.SetRankBaseSpriteName( !StaticGameVarbs.IsMultiPlayerHost );

        MultiSendData myMultiSendData = StaticGameVarbs.MyMultiSendData;
        // The left decoration always takes the local player's side color and the right one the
        // other side's. For example, a guest gets left (236,114,59) and right (68,165,214).
        if( StaticGameVarbs.IsMultiPlayerHost ) {
            // 自分はホスト
            m_hostTeamUI.Initilaize( myMultiSendData );
            m_leftDecoParts.SetColor( HostSideDecoColor );
            m_rightDeciParts.SetColor( GuestSideDecoColor );
        }
        else {
            // 自分はゲストだよ
            m_guestTeamUI.Initilaize( myMultiSendData );
            m_leftDecoParts.SetColor( GuestSideDecoColor );
            m_rightDeciParts.SetColor( HostSideDecoColor );
        }
    }

    /// <summary>
    /// マップ関連の初期化
    /// </summary>
    private void InitializeMap()
    {
        // All three map parts are required; on failure the map fields stay unbound.
        if( !Utility.FindChildAndComponentNullCheck<GarbezaUIText>( m_goScaler, "MapInfoAll/MapName", out m_mapNameText ) || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>( m_goScaler, "MapInfoAll/MapSize", out m_mapSizeText ) || !Utility.FindChildAndComponentNullCheck<UITexture>( m_goScaler, "MapInfoAll/Map", out m_mapTexture ) ) {
            return;
        }

        // 初期段階では空
        m_mapNameText.Text = string.Empty;
        // The texts start blank, so a guest sees no map info until SetOpponentData supplies the
        // host's map.
        m_mapSizeText.Text = string.Empty;

        // Only the host has the map ID at this point, taken from its own send data.
        if( StaticGameVarbs.IsMultiPlayerHost) {
            SetMapData(StaticGameVarbs.MyMultiSendData.MapMasterID);
        }
    }

    /// <summary>
    /// データからマップに関わる部分を設定する
    /// </summary>
    private void SetMapData( int mapMasterId )
    {
        // An unknown ID gives null, which leaves the texts blank and the texture unchanged.
        PvP.MapData data = MapListMaster.GetMapData( mapMasterId );
        if( data == null ) {
            return;
        }

        // マップ名
        m_mapNameText.Text = data.Name;
        // マップサイズ
        m_mapSizeText.Text = string.Format( SystemText.GetText( "pvp_map_size_0001" ), data.SizeText );

        // マップに使用するテクスチャをキャッシュデータから取得する
        string bundleName = MapTextureCacheManager.ConvertMapIdToBundleName( data.ModelId );

        // The name and size are set first, and the texture is assigned only when the load callback
        // runs.
        MapTextureCacheManager.LoadMapTexture( bundleName,
                                               ( texture ) =>
                                               {
                                                   m_mapTexture.mainTexture = texture;
                                               } );
    }

    /// <summary>
    /// 出撃待機の開始
    /// </summary>
    private void StartSortieWaiting()
    {
        // The menu is locked before the VS animation so back and home cannot be pressed while
        // heading into battle.
        SetTopMenuEnable( false );

        // The battle start event fires from the VS player's callback, not directly from this
        // method.
        m_versusSsaPlayer.Play( false, () => {
            m_scene.CallBattleStartEvent();
        } );

        // 演出音
        PlaySe( "Play_se_0011" );
    }

    /// <summary>
    /// 上側のメニュー表示のセット
    /// </summary>
    private void SetTopMenuEnable( bool isEnable )
    {
        m_homeButton.SetEnable( isEnable );

        // The back button's sprite is recolored by hand to the button's normal or disabled color
        // to match the new state.
        m_backButton.SetEnable( isEnable, false );

        // 戻るボタン専用
        m_backButtonSprite.color = ( isEnable ) ? m_backButton.Color : m_backButton.DisableColor;
    }

    private void PlaySe( string seId )
    {
        // Plays the sound effect by ID through the sound manager.
        SoundMgr.PlaySe( seId );
    }
}
