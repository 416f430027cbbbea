/*
 * Static PvP session state shared across scenes: the chosen matching type, lobby and room, the
 * opponent's data, the parsed result and each player's rematch choice. Initializer clears it for a
 * new session, and ResultDataParser fills ResultData. Photon events arrive through the Responder
 * methods, which update these flags and notify the UI through RematchResponsedAction. A
 * beginPvpBattlePlay message outside the opponent-confirm scene counts as an agreed rematch and
 * ends in BattleRematchStart.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections.Generic;

namespace PvP
{
  public static class StaticStatus
  {
    public enum MatchingType { Standard, Auto }
    public enum RematchErrorType { None, NonRuby, Disconnect, Other }

    public static MatchingType SelectMatchingType;
    public static string SelectedPvPLobbyName;
    public static string SelectedPvPRoomName;
    public static MultiSendData OpponentSendData = null;
    public static PvPResultData ResultData = null;
    /// <summary>
    /// Keyed by Photon player ID, taken from a rematch message's sender number or a leave event. It
    /// is emptied by Initializer and again when a rematch begins, so the previous round's choices
    /// don't carry over.
    /// </summary>
    static Dictionary<int, PvpRematchType> m_RematchAgreementDict = new Dictionary<int, PvpRematchType>();

    public static bool IsPrivateMatch { get; private set; }
    public static bool IsLoadingDisconnect { get; private set; }
    public static bool IsRematch { get; private set; }
    public static bool IsRematchInterval { get; private set; }
    /// <summary>
    /// Set by UI code and invoked after each recorded rematch choice or error; a null value means
    /// nothing is notified.
    /// </summary>
    public static Action RematchResponsedAction { private get; set; }
    public static Action<Action> RematchStartAction { private get; set; }
    public static RematchErrorType RematchError { get; set; }

    public static bool IsRematchFailed
    {
      get
      {
        // 相手が、再戦拒否か再戦なのに切断した時
        bool falseRematch = (IsRematchMyState == PvpRematchType.Rematch && IsRematchOpponentState == PvpRematchType.NoRematch)
                         || (IsRematchMyState == PvpRematchType.Rematch && RematchError != RematchErrorType.None);
        return falseRematch;
      }
    }

    public static PvpRematchType IsRematchOpponentState
    {
      get
      {
        if (m_RematchAgreementDict != null)
        {
          // Returns the first entry whose key isn't the local Photon ID; with two players that is
          // the opponent, and NoDecide means no answer yet.
          foreach (var item in m_RematchAgreementDict.Keys)
          {
            if (item != PhotonManager.Instance.GetID())
            {
              return m_RematchAgreementDict[item];
            }
          }
        }
        return PvpRematchType.NoDecide;
      }
    }

    public static PvpRematchType IsRematchMyState
    {
      get
      {
        if (m_RematchAgreementDict != null)
        {
          foreach (var item in m_RematchAgreementDict.Keys)
          {
            if (item == PhotonManager.Instance.GetID())
            {
              return m_RematchAgreementDict[item];
            }
          }
        }
        return PvpRematchType.NoDecide;
      }
    }

    private static ServerConnectManager ServerConnMgr { get { return Toolbox.Get<ServerConnectManager>(); } }

    public static void Initializer()
    {
      PvCountSetter.InitPvPLog();
      SelectedPvPLobbyName = string.Empty;
      SelectedPvPRoomName = string.Empty;
      OpponentSendData = null;
      ResultData = null;
      IsPrivateMatch = false;
      IsRematch = false;
      IsRematchInterval = false;
      IsLoadingDisconnect = false;
      RematchError = RematchErrorType.None;
      m_RematchAgreementDict.Clear();
    }

    public static void ResultDataParser(string jsonString)
    {
      Console.LogWarning("ResultDataParser: " + jsonString);
      var allJsonNode = JsonNode.Parse(jsonString);
      // Filling the new result runs PvPResultData's lose-type handling, so give-up and disconnect
      // announcements fire during parsing.
      ResultData = new PvPResultData();
      ResultData.SetResultDataFormat(allJsonNode);
      SelectMatchingType = (MatchingType)allJsonNode["matchType"].Get<long>();
      IsPrivateMatch = allJsonNode["fPrivateRoom"].Get<long>() != 0;
    }

    public static void ResponderRematchInfo(Hashtable responseTable)
    {
      // Payload keys are bytes: key 1 holds the sender's player number and key 2 the rematch type,
      // and both must be boxed ints or the unboxing casts throw InvalidCastException.
      int fromNo = (int)responseTable[(byte)1];
      var rematchType = (PvpRematchType)(int)responseTable[(byte)2];
      UpdateRematchInfo(fromNo, rematchType);
    }

    // Photonサーバが受け取ったブロードキャストメッセージを各Roomメンバーに送ったメッセージ
    public static void ResponderFromPhotonServer(string jsonString)
    {
      Console.LogWarning("ResponderFromPhotonServer: " + jsonString);
      // A null or empty payload, or one with no "params" text anywhere, is treated as a lost
      // connection.
      if (string.IsNullOrEmpty(jsonString) || jsonString.IndexOf("params") == -1)
      {
        if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiBattle")
        {
          var scene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
          scene.AnnounceDisconnected("b001-0300-s");
        }
        return;
      }

      var allJsonNode = JsonNode.Parse(jsonString);
      foreach (JsonNode matchJsonNode in allJsonNode)
      {
        ServerConnMgr.IsOperateMatch("battleDisposition", matchJsonNode, (matchJson) =>
        {
          PvPServerResponse.BattleDisposition(matchJson);
        });
        ServerConnMgr.IsOperateMatch("beginPvpBattlePlay", matchJsonNode, (matchJson) =>
        {
          if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "ScenePvPOpponentConfirm")
          {
            ServerConnMgr.BeginPvPBattlePlayResponse(ReqID.BeginPvPBattlePlay, matchJson);
          }
          else
          {
            // Flags are reset before BattleRematch, so the restart continuation starts from a
            // cleared IsLoadingDisconnect and an empty agreement table. A leave that arrives
            // afterwards, while IsRematchInterval is true, sets IsLoadingDisconnect again and
            // stops the restart.
            IsRematch = true;
            IsRematchInterval = true;
            m_RematchAgreementDict.Clear();
            RematchError = RematchErrorType.None;
            IsLoadingDisconnect = false;
            PvPServerResponse.BattleRematch(matchJson, BattleRematchStart);
          }
        });
        ServerConnMgr.IsOperateMatch("battleResult", matchJsonNode, (matchJson) =>
        {
          PvPServerResponse.BattleResult(matchJson);
        });
        ServerConnMgr.IsOperateMatch("chanceTimeInfo", matchJsonNode, (matchJson) =>
        {
          ServerConnMgr.ChanceTimeInfoResponse(ReqID.PvpChanceTimeInfo, matchJson);
        });   
        ServerConnMgr.IsOperateMatch("maintenance", matchJsonNode, (matchJson) =>
        {
          ServerConnMgr.MaintenanceResponse(ReqID.None, matchJson);
        });   
        ServerConnMgr.IsOperateMatch("unknown", matchJsonNode, (matchJson) =>
        {
          ServerConnMgr.UnknownResponse(ReqID.None, matchJson);
        });
      }
    }

    // OnLeaveでサーバに送ったメッセージをRoomメンバーに送ったメッセージ
    public static void ResponderLeaveEvent(int senderId)
    {
      Console.LogWarning("PvP ResponderLeaveEvent: SenderID=" + senderId);
      if (senderId != PhotonManager.Instance.GetID())
      {
        // After a result, with the opponent still undecided and no rematch under way, a leave
        // counts as refusing: RematchError becomes Disconnect, and IsRematchFailed turns true if
        // this player chose Rematch.
        if (ResultData != null && IsRematchOpponentState == PvpRematchType.NoDecide && !IsRematchInterval)
        {
          RematchError = RematchErrorType.Disconnect;
          // 退出Playerは再戦しない扱いにする
          UpdateRematchInfo(senderId, PvpRematchType.NoRematch);
        }
        else
        {
          // With no battle scene current yet, the leave counts as one while the battle loads.
          var battleScene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
          var gameState = battleScene != null ? battleScene.GetGameState() : GameStatus.Init;
          Console.LogWarning(string.Format("PvP LeaveEvent: SenderID={0} GameStatus={1} IsRematchInterval={2}",
            senderId, gameState, IsRematchInterval));
          //Pvpバトル終了後、ステージ退出処理を含む
          if (gameState <= GameStatus.BattleWin || gameState == GameStatus.WaitPvPRematch || IsRematchInterval)
          {
            Console.LogWarning("PvP IsLoadingDisconnect = true");
            IsLoadingDisconnect = true;
          }
        }
      }
    }

    public static void DisconnectLeaveEvent()
    {
      IsLoadingDisconnect = true;
    }

    public static void ResponderErrorAction(RematchErrorType errorType)
    {
      RematchError = errorType;
      if (RematchResponsedAction != null)
        RematchResponsedAction();
    }

    private static void UpdateRematchInfo(int fromNo, PvpRematchType rematchType)
    {
      Console.LogWarning(string.Format("UpdateRematchInfo: fromNo={0}, rematchType={1}", fromNo, rematchType));
      m_RematchAgreementDict[fromNo] = rematchType;
      if(RematchResponsedAction != null)
        RematchResponsedAction();
    }

    private static void BattleRematchStart()
    {
      if (RematchStartAction == null)
        return;
      RematchStartAction(() =>
      {
        // housekeeping
        if (ResultData.WinSide == BattleSide.Enemys)
          StaticGameVarbs.PlayerUserStatus.Ruby -= ResultData.RematchRuby;

        if (IsLoadingDisconnect)
          return;

        IsRematchInterval = false;
        StaticGameVarbs.BattleContinue = new BattleContinueData();
        StaticGameVarbs.BattleContinue.IsContinued = true;
        var sceneBattle = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
        sceneBattle.SetGameState(GameStatus.WaitPvPRematch);
        ScreenMaskFade.Run(FadeType.LeftWave, UnityEngine.Color.black, 0f, 0.3f, 1f, 0.3f, true, () =>
        {
          // From here ResultData is null, so a later ResponderLeaveEvent takes its
          // loading-disconnect branch instead of recording a refusal.
          ResultData = null;

          var battlePhaseManager = Toolbox.Get<SceneManager>().CurrentScene.Get<BattlePauseManager>();
          if (battlePhaseManager.IsPaused)
            battlePhaseManager.PauseBattle();
          sceneBattle.InitBattleObjectsForContinue();
          Toolbox.Get<SoundManager>().StopBgmEvent(() =>
          {
            Toolbox.Get<SceneManager>().SetScene("SceneMultiBattle");
          });
        }, true);
      });
    }
  }
}
