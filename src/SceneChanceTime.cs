/// <summary>
/// ChanceTime画面
/// </summary>
public class SceneChanceTime : SceneBase
{
    /// <summary>
    /// 生成時
    /// </summary>
    protected override void OnCreate()
    {
        // Records an increment for the ChanceTime count type each time the scene is created.
        PvCountSetter.SetIncrement(PvCountTypes.ChanceTime);
        ScreenManager.SetScreen("ScreenChanceTime");
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <returns>初期化が完了したらtrue</returns>
    protected override bool OnInitialize()
    {
        return true;
    }

    /// <summary>
    /// 開始処理
    /// </summary>
    /// <returns>処理が完了したらtrue</returns>
    protected override bool OnStart()
    {
        return true;
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    protected override void OnUpdate()
    {
    }

    /// <summary>
    /// 停止処理
    /// </summary>
    /// <returns>処理が完了したらtrue</returns>
    protected override bool OnStop()
    {
        return true;
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    /// <returns>終了したらtrue</returns>
    protected override bool OnTerminate()
    {
        Toolbox.Get<GarbezaScreenManager>().ClearScreen(null);
        return true;
    }

    /// <summary>
    /// ChanceTime終了リクエスト送信
    /// </summary>
    public void RequestEndChanceTime()
    {
        // Input stays disabled until ResponseEndChanceTime turns it back on. The request body is
        // empty.
        ScreenManager.SetEventReceiver(false);
        var serverConnectManager = Toolbox.Get<ServerConnectManager>();
        serverConnectManager.PostRequest(ReqID.EndChanceTime, string.Empty);
    }

    /// <summary>
    /// ChanceTime終了リクエスト受信
    /// </summary>
    public void ResponseEndChanceTime(bool isSuccess)
    {
        // Input is re-enabled before the screen check, so it comes back even when the current
        // screen is not ScreenChanceTime.
        ScreenManager.SetEventReceiver(true);
        // The result reaches the screen only if ScreenChanceTime is still current; otherwise it is
        // logged and dropped.
        var screen = ScreenManager.CurrentScreen as ScreenChanceTime;
        if (screen != null)
        {
            screen.ResponseEndChanceTime(isSuccess);
        }
        else
        {
            Console.LogError("Not CurrentScreen ScreenChanceTime", true);
        }
    }

    /// <summary>
    /// 更新集会に遷移
    /// </summary>
    public void TransitionHomeScene()
    {
		// Disables input while the UpdateHome request, with an empty body, is pending.
		ScreenManager.SetEventReceiver(false);
		var serverConnectManager = Toolbox.Get<ServerConnectManager>();
        serverConnectManager.PostRequest(ReqID.UpdateHome, string.Empty);
    }

	/// <summary>
	/// 更新集会のエラー処理
	/// </summary>
	public void ErrorResponseUpdateHome()
	{
	}

	/// <summary>
	/// ステージ選択ユニットリスト付き取得リクエスト送信
	/// </summary>
	public void RequestStageListWithUD()
	{
		// Input is disabled before either branch. Both branches post with an empty body.
		ScreenManager.SetEventReceiver(false);
        // ログインボーナスの日付が変わっていたら
        if (StaticGameVarbs.CheckLoginBonusDate())
        {
            // ホーム画面情報を取得する
            var serverConnectManager = Toolbox.Get<ServerConnectManager>();
            // When CheckLoginBonusDate returns true, UpdateHome is requested instead of the stage
            // list.
            serverConnectManager.PostRequest(ReqID.UpdateHome, string.Empty);
        }
		else
        {
			var serverConnectManager = Toolbox.Get<ServerConnectManager>();
			// Otherwise the StageListWithUD request is posted.
			serverConnectManager.PostRequest( ReqID.StageListWithUD, string.Empty );
		}
	}

	/// <summary>
	/// ステージ選択ユニットリスト付き取得リクエスト受信
	/// </summary>
	public void ResponseStageListWithUD( bool isSuccess )
	{
		// Follows the same pattern as ResponseEndChanceTime: input first, then forward only to a
		// current ScreenChanceTime.
		ScreenManager.SetEventReceiver( true );
		var screen = ScreenManager.CurrentScreen as ScreenChanceTime;
		if(screen != null)
        {
			screen.ResponseStageListWithUD( isSuccess );
		}
        else
        {
			Console.LogError( "Not CurrentScreen ScreenChanceTime", true );
		}
	}

    /// <summary>
    /// ガチャのボタン押した時
    /// </summary>
    public void RequestGachaSend()
    {
        ScreenManager.SetEventReceiver(false);
        // The button id goes into shared state because the request body is empty. Only the first
        // button is used, so Buttons needs at least one entry.
        StaticGameVarbs.GachaSendButtonId = StaticGameVarbs.ChanceTime.Gacha.Buttons[0].Id;
        var serverConnectManager = Toolbox.Get<ServerConnectManager>();
        serverConnectManager.PostRequest(ReqID.GachaSend, string.Empty);
    }

    /// <summary>
    /// ガチャのボタン押した時のレスポンス
    /// </summary>
    public void ResponseGachaSend(bool isSuccess)
    {
        // Re-enables input, then passes the gacha result to the screen if it is still current.
        ScreenManager.SetEventReceiver(true);
        var screen = ScreenManager.CurrentScreen as ScreenChanceTime;
        if (screen != null)
        {
            screen.ResponseGachaSend(isSuccess);
        }
        else
        {
            Console.LogError("Not CurrentScreen ScreenChanceTime", true);
        }
    }

    /// <summary>
    /// ガチャの詳細ボタン押した時
    /// </summary>
    public void RequestGachaDetail()
    {
        ScreenManager.SetEventReceiver(false);
        // Stores the chance-time gacha id as the selected gacha before posting the detail request
        // with an empty body.
        StaticGameVarbs.GachaSelectedId = StaticGameVarbs.ChanceTime.Gacha.Id;
        var serverConnectManager = Toolbox.Get<ServerConnectManager>();
        serverConnectManager.PostRequest(ReqID.GachaDetail, string.Empty);
    }

    /// <summary>
    /// ガチャの詳細ボタン押した時のレスポンス
    /// </summary>
    public void ResponseGachaDetail(bool isSuccess)
    {
        // Re-enables input, then forwards the detail result only to a current ScreenChanceTime.
        ScreenManager.SetEventReceiver(true);
        var screen = ScreenManager.CurrentScreen as ScreenChanceTime;
        if (screen != null)
        {
            screen.ResponseGachaDetail(isSuccess);
        }
        else
        {
            Console.LogError("Not CurrentScreen ScreenChanceTime", true);
        }
    }

}
