/*
 * Static handlers for PvP server messages that StaticStatus dispatches from Photon broadcasts.
 * Each one checks the params for an error through ServerConnectManager and acts on only one
 * branch.
 */
namespace PvP
{
  public class PvPServerResponse
  {
    private static string toServerErrorSuffix = "-s";

    private static ServerConnectManager ServerConnMgr { get { return Toolbox.Get<ServerConnectManager>(); } }

    /// <summary>
    /// 対戦の相手の通信不良切断通知を受けて確認画面を出すかどうかを選択される
    /// </summary>
    public static void BattleDisposition(JsonNode jsonParams)
    {
      if (ServerConnMgr.IsErrorParams(jsonParams))
      {
        if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiBattle")
        {
          var scene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
          // Server-side codes get the "-s" suffix; e.g. "b001-0300" is announced as "b001-0300-s".
          scene.AnnounceDisconnected(jsonParams["errorCode"].Get<string>() + toServerErrorSuffix);
        }
      }
      else
      {
      }
    }

    /// <summary>
    /// 対戦終了後、再戦の結果を受け取った時の処理（再戦開始なのか再戦失敗なのか）
    /// </summary>
    public static void BattleRematch(JsonNode jsonParams, System.Action SuccessCallback)
    {
      if (ServerConnMgr.IsErrorParams(jsonParams))
      {
      }
      else
      {
        // Error params are dropped, and only success reaches the callback.
        SuccessCallback();
      }
    }

    /// <summary>
    /// 対戦終了後、勝敗値
    /// </summary>
    public static void BattleResult(JsonNode jsonParams)
    {
      if (ServerConnMgr.IsErrorParams(jsonParams))
      {
        StaticStatus.RematchErrorType errType;
        string errCode = jsonParams["errorCode"].Get<string>();
        switch (errCode)
        {
        case "b001-0210":  // ルビー不足
          errType = StaticStatus.RematchErrorType.NonRuby;
          break;
        default:
          errType = StaticStatus.RematchErrorType.Other;
          break;
        }
        // ResponderErrorAction stores the type in RematchError and then notifies the rematch UI;
        // any code other than b001-0210 maps to Other.
        StaticStatus.ResponderErrorAction(errType);
      }
      else
      {
      }
    }
  }
}
