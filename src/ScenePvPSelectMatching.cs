/*
 * Entry scene of PvP matching, where the player chooses to host, to join as a guest, or to use
 * auto matching. OnCreate resets PvP.StaticStatus. Each choice sets IsMultiPlayerHost and the
 * matching type before a server request, and the response methods push the next scene on success.
 */
using UnityEngine;

public class ScenePvPSelectMatching :  SceneBase
{
    protected override void OnCreate()
    {
        PvP.StaticStatus.Initializer();
        Toolbox.Get<GarbezaScreenManager>().SetScreen("ScreenPvPSelectMatching");


        if ( !Sound.IsPlayingBgm() ) Sound.PlayBgm("bgm_004");
    }


    protected override bool OnInitialize()
    {
        // Registers a suspend action that disconnects Photon if connected; there is no guard flag
        // here, so each call adds it again.
        SuspendResumeProc.AddAction(
            () => {
                if ( PhotonManager.Instance.IsConnected() ) PhotonManager.Instance.Disconnect();
            }
            , null
            , null
        );

        return true;
    }


    protected override bool OnStart()
    {
        return true;
    }
    protected override void OnUpdate()
    {
    }

    protected override bool OnTerminate()
    {
        Toolbox.Get<GarbezaScreenManager>().ClearScreen();
        return true;
    }



    //-----------------------------------------------------------------------
    // シーンコール
    //-----------------------------------------------------------------------
    public void TransitionWaitOpponet()
    {
        StaticGameVarbs.IsMultiPlayerHost = true;
        PvP.StaticStatus.SelectMatchingType = PvP.StaticStatus.MatchingType.Standard;
        
        // マップ選択画面開く準備。ここからサーバー系のシーンコール
        Toolbox.Get<ServerConnectManager>().PostRequest( ReqID.PvpSelectMapList );
    }

    public void ConnResponsedMapSelect(bool connSuccess)
    {
        // Input is turned back on whether or not the request succeeded.
        ScreenManager.SetEventReceiver(true);
        if ( connSuccess )
        {
            ScreenMaskFade.DefaultRun( FadeType.LeftWave, () => { SceneManager.PushScene("ScenePvPMapSelect");} );
        }
    }



    // ロビー見る
    public void ConnRequestCheckLobby()
    {
        StaticGameVarbs.IsMultiPlayerHost = false;
        PvP.StaticStatus.SelectMatchingType = PvP.StaticStatus.MatchingType.Standard;
        Toolbox.Get<ServerConnectManager>().PostRequest( ReqID.LobbyNames );
    }
    public void ConnResponsedTransitionSerchOpponent(bool fSuccess)
    {
        ScreenManager.SetEventReceiver(true);
        if (fSuccess) ScreenMaskFade.DefaultRun( FadeType.LeftWave, () => { SceneManager.PushScene("ScenePvPOpponentSelect"); } );
    }


    // あっとに任せる
    public void TransitionAutoMatchingOpponent()
    {
        // Only sets the matching type; no request or scene change follows here.
        PvP.StaticStatus.SelectMatchingType = PvP.StaticStatus.MatchingType.Auto;
    }

}
