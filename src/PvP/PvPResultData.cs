/*
 * Holds the parsed outcome of a finished PvP battle: each side's battle-point change keyed by user
 * ID, which side won, the rematch countdown and ruby cost, and how the loser lost.
 * SetResultDataFormat fills it from the server JSON. It ends by reacting to the lose type in the
 * running multi-battle scene, so parsing also triggers the give-up and disconnect announcements.
 */
using System.Collections.Generic;

namespace PvP
{
  public class PvPResultData
  {
    public PvpLoseType NowLoseType;

    /// <summary>
    /// Rematch is offered only when the loser neither gave up nor disconnected and StaticStatus has
    /// not flagged a disconnect during loading.
    /// </summary>
    public bool IsRematchEnabled { get { return !(NowLoseType == PvpLoseType.GiveUp || NowLoseType == PvpLoseType.Disconnect || StaticStatus.IsLoadingDisconnect); } }
    public BattleSide WinSide { get; private set; }
    public int RematchCountDown { get; private set; }
    public int RematchRuby { get; private set; }
    public Dictionary<string, ResultBp> UserBPDict { get; private set; }
    public ResultBp MyResultBp {
      get
      {
        string myUserID = StaticGameVarbs.PlayerUserStatus.UserID;
        // Null when nothing has been parsed yet or the local user has no entry.
        return (UserBPDict == null || !UserBPDict.ContainsKey(myUserID)) ? null : UserBPDict[myUserID];
      }
    }

    public void SetResultDataFormat(JsonNode json)
    {
      string myUserID = StaticGameVarbs.PlayerUserStatus.UserID;
      UserBPDict = new Dictionary<string, ResultBp>();
      // WinSide is set only when a winner entry exists; without one it keeps its previous value.
      if (json["winnerUser"].Get<object>() != null)
      {
        var winnerJson = json["winnerUser"];
        var bp = SetResultUserBp(winnerJson);
        UserBPDict[bp.UserId] = bp;
        if (string.Equals(myUserID, bp.UserId))
          WinSide = BattleSide.Player;
        else
          WinSide = BattleSide.Enemys;
      }
      if (json["loserUser"].Get<object>() != null)
      {
        var loserJson = json["loserUser"];
        var bp = SetResultUserBp(loserJson);
        UserBPDict[bp.UserId] = bp;
      }
      RematchCountDown = (int)json["rematchCountDown"].Get<long>();
      RematchRuby = (int)json["rematchRuby"].Get<long>();
      // Must run last, because CheckLoseType branches on the WinSide set above.
      CheckLoseType((PvpLoseType)json["loseType"].Get<long>());
    }
    private ResultBp SetResultUserBp(JsonNode jsonUser)
    {
      return new ResultBp()
      {
        UserId = jsonUser["userId"].Get<string>(),
        OldBp = (int)jsonUser["oldBp"].Get<long>(),
        NewBp = (int)jsonUser["newBp"].Get<long>(),
      };
    }
    private void CheckLoseType(PvpLoseType loseType)
    {
      NowLoseType = loseType;
      switch (NowLoseType)
      {
      case PvpLoseType.GiveUp:
        // If the player won through the opponent giving up, the opponent's give-up is announced,
        // then a no-rematch result is reported to Photon and logged. Otherwise this player gave
        // up, and the give-up animation and processing run.
        if (WinSide == BattleSide.Player)
        {
          if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiBattle")
          {
            var scene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
            scene.AnnouncePvPGiveupUser(StaticStatus.OpponentSendData.UserName);
            PhotonManager.Instance.SendBattleResult(PhotonManager.Instance.GetID(), PvpRematchType.NoRematch);
            PvCountSetter.SetPvPRematchLog(BattleJudge.Win, PvpRematchType.NoRematch);
          }
        }
        else
        {
          if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiBattle")
          {
            var scene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
            scene.PlayGiveUpAnimation();
            scene.GiveUpProc();
          }
        }
        break;
      case PvpLoseType.Disconnect:
        if (WinSide == BattleSide.Player)
        {
          if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiBattle")
          {
            var scene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
            scene.AnnouncePvPDisconnectedUser(StaticStatus.OpponentSendData.UserName);
          }
        }
        break;
      }
    }
  }

  public class ResultBp
  {
    public string UserId { get; set; }
    public int OldBp { get; set; }
    public int NewBp { get; set; }
  }
}
