/*
 * Turns failed server requests into error dialogs and builds the request entries that queue up for
 * sending. DidFailWithError and DidFailWithTimeout take failures, choose between retrying and
 * showing a message box, and drop the request from m_RequestQue. IsRequestPermitCheck reads that
 * queue to decide whether a new request may start. The private builders each append one dictionary
 * (category, operate, optional params) to m_PostList, and some call other builders first, so the
 * order of calls sets the order of entries. Retry and cancel actions rely on m_LastReqId,
 * m_RetrySerial and m_CatchErrorCode, which these handlers fill in before the dialog is shown.
 */
using System;
using System.Collections.Generic;
using R = RequestClient;

/// <summary>
/// Server Connection Manager Singleton.
/// </summary>
public partial class ServerConnectManager : IToolboxSingleton
{
    /// <summary>
    /// connection error callback
    /// </summary>
    /// <param name="reqId"></param>
    /// <param name="errType"></param>
    /// <param name="errorText"></param>
    public void DidFailWithError(ReqID reqId, R.ErrorType errType, string errorText, string errorCode = null)
    {
        // The error code is stored before anything else, including the early return below, so a
        // PlayTimeCounter failure still leaves its code in m_CatchErrorCode.
        m_CatchErrorCode = errorCode;

        // Stop send error dialog.
        if (reqId == ReqID.PlayTimeCounter) {
            // A PlayTimeCounter failure shows no dialog. It only leaves the queue, which frees
            // IsRequestPermitCheck to accept later requests.
            RemoveRequestQue(reqId);
            return;
        }

        // These defaults apply when errorText is null or empty: btns is null, there is one Cancel
        // action, and oneBtn is true.
        string[] btns = null;
        System.Action[] acts = { CancelBtnAct };
        bool oneBtn = true;
        string reqId_str = string.Format("({0})\n", reqId.ToString());
        reqId_str = "\n";

        // When errorText is present, the dialog switches to a single Retry button with
        // RetryBtnAct. m_LastReqId is recorded so the request being retried can be identified.
        if (!string.IsNullOrEmpty(errorText)) {
            m_LastReqId = reqId;
            btns = new string[] { SystemText.GetText("txt_sys_0019") };
            acts = new System.Action[] { RetryBtnAct };
            oneBtn = false;
            // Each error type wraps the text in its own localized template and logs it. Any other
            // ErrorType value keeps the raw errorText.
            switch (errType) {
                case R.ErrorType.Json:
                    errorText = string.Format(SystemText.GetText("txt_server_0004"), reqId_str, errorText);
                    NetworkConsole.LogError(string.Format("DidFailWithError: Failed to Json Parse.\n({0})\n{1}", reqId, errorText), true);
                    break;
                case R.ErrorType.Server:
                    errorText = string.Format(SystemText.GetText("txt_server_0005"), reqId_str, errorText);
                    NetworkConsole.LogError(string.Format("DidFailWithError: Failed to Server Connection.\n({0})\n{1}", reqId, errorText), true);
                    break;
                case R.ErrorType.Connect:
                    errorText = string.Format(SystemText.GetText("txt_server_0006"), reqId_str, errorText);
                    NetworkConsole.LogError(string.Format("DidFailWithError: Disconnected.\n({0})\n{1}", reqId, errorText), true);
                    break;
            }
        }

        string title = SystemText.GetText("txt_error_02");
        string mess = string.Format(SystemText.GetText("txt_server_0007"), errorText);

        // The error-code check runs after the button setup. acts[0] is replaced whichever array
        // was chosen above, so CheckSerialBtnAct overrides both Cancel and Retry, and the message
        // is swapped for a fixed text.
        switch (errorCode) {
            case "a001-0006":
                acts[0] = CheckSerialBtnAct;
                mess = string.Format(SystemText.GetText("txt_server_0008"));
                break;
        }
        Toolbox.Get<MessageBoxManager>().SetActive(title, mess, 22, btns, acts, oneBtn, null, MessageBoxManager.MsBtnActionType.Always);

        // 購入　画面の場合は購入ボタンに上書き
        if (errType == R.ErrorType.Server) {
            // 購入ポップアップ表示中の場合
            UnityEngine.GameObject rubyPurchaseAnchor = ScreenManager.GetGameObject(GarbezaScreenManager.Layer.FrontGUI, "AnchorRubyPurchaseFront");
            // Each level of this nested check needs the one before it to pass: the anchor must
            // exist and be active, and the RubyPurchaseAll child must be found and active.
            // connectionErrorCallback is also needed, and it applies only to Server errors.
            if(rubyPurchaseAnchor != null) {
                if (rubyPurchaseAnchor.activeSelf) {
                    UnityEngine.Transform rubyPurchaseAll = rubyPurchaseAnchor.transform.Find (GameConst.FILE_DEF_PATH + "/PopUpAll/RubyPurchaseAll");
                    if(rubyPurchaseAll != null && rubyPurchaseAll.gameObject.activeSelf) {
                        if (connectionErrorCallback != null) {
                            acts [0] = connectionErrorCallback;
                        }
                    }
                }
            }
        }
        if (ScreenMaskFade.IsFading()) {
            ScreenMaskFade.FadeResume();
        }
        // The entry leaves the queue only after the dialog is set up. IsRequestConnecting stays
        // true until this point.
        RemoveRequestQue(reqId);
    }
    /// <summary>
    /// Timeouts resend silently, adding one to callCount each time, until the count reaches
    /// timeoutRetryCap. For example, a first timeout with callCount 0 resends with count 1 and the
    /// same serial.
    /// </summary>
    public void DidFailWithTimeout(ReqID reqId, int callCount, string serial)
    {
        if (callCount < RequestClient.timeoutRetryCap) {

            NetworkConsole.LogWarning(string.Format("DidFailWithTimeout[{0}]: Retry (x{1}Count) Serial={2}", reqId, callCount + 1, serial), true);
            SendPostRequest(reqId, (callCount + 1), serial);//再送

        } else {

            // After the cap is reached, the request leaves the queue. Its id and serial are kept
            // in m_LastReqId and m_RetrySerial so a retry can reuse them, and the dialog offers
            // Retry (TimeOutRetryBtnAct) and Cancel.
            NetworkConsole.LogWarning(string.Format("DidFailWithTimeout[{0}]: Retry Stop. (x{1}Count) Serial={2}", reqId, callCount, serial), true);
            RemoveRequestQue(reqId);
            m_LastReqId = reqId;
            m_RetrySerial = serial;

            string[] btns = { SystemText.GetText("txt_sys_0019"), SystemText.GetText("txt_sys_0018") };
            System.Action[] acts = { TimeOutRetryBtnAct, CancelBtnAct };

            Toolbox.Get<MessageBoxManager>().SetActive(SystemText.GetText("txt_timeout"),
                                                        SystemText.GetText("txt_server_0009"), 22, btns, acts, true, null, MessageBoxManager.MsBtnActionType.Always);
            if (ScreenMaskFade.IsFading()) {
                ScreenMaskFade.FadeResume();
            }
        }
    }

    /// <summary>
    /// connecting information
    /// </summary>
    public bool IsRequestConnecting() {
        // Any queued request, of any id, counts as connecting.
        return (m_RequestQue.Count > 0);
    }
    /// <summary>
    /// Monitor information by ID Connection
    /// </summary>
    /// <param name="reqId"></param>
    /// <returns></returns>
    private bool IsRequestQue(ReqID reqId) {
        // A null or empty queue returns false straight away. Otherwise a linear scan looks for the
        // exact id.
        if (m_RequestQue == null || m_RequestQue.Count < 1) {
            return false;
        }

        for (int i = 0; i < m_RequestQue.Count; i++) {
            if (m_RequestQue[i] == reqId) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Removes the given id from the shared queue. Both failure handlers call this when they
    /// finish.
    /// </summary>
    private void RemoveRequestQue(ReqID reqId) {
        m_RequestQue.Remove(reqId);
    }


    /// <summary>
    /// check permitt
    /// </summary>
    /// <param name="reqId"></param>
    /// <returns></returns>
    private bool IsRequestPermitCheck(ReqID reqId) {
        // The purchase, birth-date and push-token ids listed first always pass, even while other
        // requests are in flight.
        switch (reqId) {
            case ReqID.RubyiOSProduct:
            case ReqID.RubyAndroidProduct:
            case ReqID.RubyUpdateUserBirth:
            case ReqID.PurchaseiOSProduct:
            case ReqID.PurchaseAndroidProduct:
            case ReqID.AndroidDeveloperPayload:
            case ReqID.UserPushNotifyKey:
                break;

            default:
                // With nothing queued, every request passes. The checks below run only while
                // something is already connecting.
                if (IsRequestConnecting()) {
                    // A PlayTimeCounter request is refused while another PlayTimeCounter is
                    // queued, whatever else is in flight.
                    if (reqId == ReqID.PlayTimeCounter && IsRequestQue(reqId)) {
                        NetworkConsole.LogWarning("既に送信キューにあるので同時リクエスト停止" + reqId, true);
                        return false;
                    }

                    // While SigningRun, FirstUpdateHome or UpdateHome is queued, only those three
                    // ids and PlayTimeCounter are refused. For example, with UpdateHome queued,
                    // UserLog passes but SigningRun returns false.
                    if (IsRequestQue(ReqID.SigningRun) || IsRequestQue(ReqID.FirstUpdateHome) || IsRequestQue(ReqID.UpdateHome)) {
                        if (reqId == ReqID.PlayTimeCounter || reqId == ReqID.SigningRun || reqId == ReqID.FirstUpdateHome || reqId == ReqID.UpdateHome) {
                            return false;
                        }
                    } else {
                        // Otherwise a queued PlayTimeCounter does not block other ids. Any other
                        // busy queue refuses the request: with UserLog queued, a second UserLog is
                        // logged and rejected.
                        if (IsRequestQue(ReqID.PlayTimeCounter) && reqId != ReqID.PlayTimeCounter)
                            break;
                        NetworkConsole.LogWarning("通信中のためリクエストを中止 ReqId:" + reqId, true);
                        return false;
                    }
                }
                break;
        }
        return true;
    }


    /// <summary>
    /// コマンド結果判定
    /// </summary>
    /// <param name="operateName">Response strings</param>
    /// <param name="responder"></param>
    /// <param name="sendOperate">等処理したいブロックを搭乗させる</param>
    public void IsOperateMatch(string operateName, JsonNode responder, System.Action<JsonNode> sendOperate)
    {
        // The callback runs only when the response name equals operateName and the params node is
        // not null. A mismatch does nothing, and a match without params only logs an error.
        string response = responder[kResponse].Get<string>();
        if (response == operateName) {
            if (responder[kParams].Get<object>() != null) {
                if (sendOperate != null) {
                    sendOperate(responder[kParams]);
                }
                
            } else {
                NetworkConsole.LogError("IsOperateMatch: Parameter section Not found.", true);
            }
        }
    }

    /// <summary>
    /// Post error param analysis
    /// </summary>
    public bool IsErrorParams(JsonNode json) {
        // Both conditions are needed: an empty node is never an error, and a non-empty one counts
        // only if it carries the error-code field.
        bool isError = (json.Count != 0) && (json[kErrorCode].Get<object>() != null);
        return isError;
    }
    /// <summary>
    /// Shows a server-reported error with a single action, which is CancelBtnAct unless the caller
    /// supplies one. A few error codes replace that action or show their own dialog.
    /// </summary>
    public void ShowErrorMessage(JsonNode ErrParams, Action defAction = null) {
        if (defAction == null) {
            defAction = CancelBtnAct;
        }
        string errCode = ErrParams[kErrorCode].Get<string>();
        if (string.IsNullOrEmpty(errCode)) {
            // A missing code becomes "None". That substituted value is what reaches
            // m_CatchErrorCode and the switch below.
            errCode = "None";
        }
        string message = ErrParams["message"].Get<string>();
        string toServer = string.Empty;
        // The "-s" suffix appears in the formatted message only when the toServer field exists.
        // Its value is ignored.
        if (ErrParams["toServer"].Get<object>() != null) {
            toServer = "-s";
        }

        string title = SystemText.GetText("txt_error_02");
        string mess = string.Format(SystemText.GetText("txt_error_06"), message, errCode, toServer);
        System.Action[] acts = { defAction };
        m_CatchErrorCode = errCode;
        switch (errCode) {
            case "a001-0014":   // ルビー課金レシート未検証
                // The caller's action is discarded here. Closing the dialog sends LoginBonus with
                // call count 0 and an empty serial.
                acts = new System.Action[] { () => { SendPostRequest(ReqID.LoginBonus, 0, string.Empty); } };
                break;
            case "q201-0007":   // battleToken unique check
                PlayerPreference.BattleToken = string.Empty;
                // The server's retrySerial is kept in the field, not captured as a local. The
                // Retry lambda reads m_RetrySerial when it is pressed and resends m_LastReqId with
                // count 1.
                m_RetrySerial = ErrParams["retrySerial"].Get<string>();
                acts = new System.Action[] { DuplicateBattleTokenAction, () => { SendPostRequest(m_LastReqId, 1, m_RetrySerial); } };

                // それぞれ押下時にバトルトークンを付与した遷移を判別するdelegateを加える
                string[] btns = { SystemText.GetText("txt_back_home"), SystemText.GetText("txt_sys_0019") };

                // This case uses MessageBoxMgr with two buttons and returns early, so the shared
                // SetActive call at the end is skipped.
                MessageBoxMgr.SetActive(title, mess, btns, acts);

                return;
            case "q201-0021":   // バトルトークン不正エラー
                // The token is cleared, and control then falls through to the standard
                // single-button dialog with the caller's action.
                PlayerPreference.BattleToken = string.Empty;     // サーバエラーを考慮しトークンをクリア
                break;
            case "a301-0032":   // ゆとり時間終了間際
                // defAction is forced back to CancelBtnAct, overriding any action the caller
                // passed.
                defAction = CancelBtnAct;
                acts = new System.Action[] { defAction };
                // This case shows its own dialog with an extra callback, which expects the current
                // scene to be SceneHome. It returns early so the standard dialog is not shown as
                // well.
                Toolbox.Get<MessageBoxManager>().SetActive(title, mess, 22, null, acts, true, () =>
                    {
                        SceneHome sceneHome = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
                        sceneHome.CancelChanceTimeRequest();
                    }, MessageBoxManager.MsBtnActionType.Always);
                return;
        }
        Toolbox.Get<MessageBoxManager>().SetActive(title, mess, 22, null, acts, true, null, MessageBoxManager.MsBtnActionType.Always);
    }

    /// <summary>
    /// Retry variant of ShowErrorMessage: it shows one Retry button, using RetryBtnAct unless a
    /// different action is given. m_LastReqId is set first so the retry knows which request to
    /// send.
    /// </summary>
    private void ShowErrorRetryMessage(ReqID reqId, JsonNode ErrParams, Action defAction = null) {
        m_LastReqId = reqId;
        if (defAction == null) {
            defAction = RetryBtnAct;
        }
        string errCode = ErrParams[kErrorCode].Get<string>();
        // Unlike ShowErrorMessage, the code is stored before the "None" substitution, so
        // m_CatchErrorCode can hold null or an empty string here.
        m_CatchErrorCode = errCode;
        if (string.IsNullOrEmpty(errCode)) {
            errCode = "None";
        }
        string message = ErrParams["message"].Get<string>();
        bool oneBtn = false;

        string title = SystemText.GetText("txt_error_02");
        string mess = string.Format(SystemText.GetText("txt_error_05"), message, errCode);
        string[] btns = { SystemText.GetText("txt_sys_0019") };
        System.Action[] acts = { defAction };

        Toolbox.Get<MessageBoxManager>().SetActive(title, mess, 22, btns, acts, oneBtn, null, MessageBoxManager.MsBtnActionType.Always);
    }

    /// <summary>
    /// 全端末でBattleTokenを使えなくし、ログインボーナスに飛ばす
    /// （他端末でログインすると、元端末でのバトルリザルト通信中に、バトルTokenがチェックされ、ゲームが進行不能になるため）
    /// </summary>
    private void DuplicateBattleTokenAction() {
        // Only SingleStory and MultiCoop, each with BattleWinResult or BattleLose as the last
        // request, do anything. Every other pairing of play type and request id leaves the scene
        // alone.
        if (StaticGameVarbs.NowPlayType == PlayType.SingleStory) {
            if (m_LastReqId == ReqID.BattleWinResult) {
                SceneSingleBattle battleScene = Toolbox.Get<SceneManager>().CurrentScene as SceneSingleBattle;
                // The flag is set before WinResponsed(true) runs, so the result handling already
                // sees it.
                battleScene.IsBattleAfterBackHome = true;      // 他の端末でリザルトが受けられた際、battle_winで処理を止めるための防御のフラグ
                battleScene.WinResponsed(true);

            } else if (m_LastReqId == ReqID.BattleLose) {
                SceneSingleBattle battleScene = Toolbox.Get<SceneManager>().CurrentScene as SceneSingleBattle;
                battleScene.IsBattleAfterBackHome = true;      // 他の端末でリザルトが受けられた際、battle_winで処理を止めるための防御のフラグ
                battleScene.LoseResponsed(true);
            }
        } else if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop) {
            if (m_LastReqId == ReqID.BattleWinResult) {
                // Same sequence as the single-player branch, cast to SceneMultiBattle instead.
                SceneMultiBattle battleScene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
                battleScene.IsBattleAfterBackHome = true;      // 他の端末でリザルトが受けられた際、battle_winで処理を止めるための防御のフラグ
                battleScene.WinResponsed(true);

            } else if (m_LastReqId == ReqID.BattleLose) {
                SceneMultiBattle battleScene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
                battleScene.IsBattleAfterBackHome = true;      // 他の端末でリザルトが受けられた際、battle_winで処理を止めるための防御のフラグ
                battleScene.LoseResponsed(true);
            }
        }
    }

    /// <summary>
    /// /***** request Headparameter *****/
    /// </summary>
    private void HeadParameter(string serial) {
        // The version value comes from AndroidAppVersionGetter whatever the platform. It is sent
        // with the serial and the bundle-update value as a header entry.
        string apVersion = string.Empty;
        apVersion = AppVersionGetter.AndroidAppVersionGetter();

        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
            { kVersion, apVersion },// appversion
            { kSerialId, serial },  // serialId
            { kBundleUp, PlayerPreference.BundleUpdate }// assetVersion
        };
        m_PostList.Add(buf_post);
    }
    /// <summary>
    /// 初回起動
    /// </summary>
    private void FirstRun(bool fReset = false) {
        bool wosId = false;
        string woS = string.Empty;

        // The bool is sent as an int, 1 for a reset and 0 otherwise, under the "fReset" key.
        int toHex = fReset ? 1: 0;
        Dictionary<string, object> set_param = new Dictionary<string, object>() { {"fReset", toHex} };
        if (wosId) {
            set_param.Add(kWoSId, woS);
        }
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
            { kCategory, "user" },
            { kOperate, "firstRun" },
            { kParams,  set_param }
        };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// サインイン
    /// </summary>
    private void SigningRun() {
        // サインイン処理
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
            { kCategory, "user" },
            { kOperate, "signingRun" }
        };
        // CacheClear runs after the signingRun entry is queued. When OnePlaySec is positive, a
        // PlayTimeCounter entry is appended right after signingRun in the same batch.
        m_PostList.Add(buf_post);
        CacheClear();

        if (PlayerPreference.OnePlaySec > 0) {
            PlayTimeCounter();
        }
    }

    /// <summary>
    /// Sends the stored serial and adds lastDeviceMoveCode only when a device-move code is saved.
    /// An empty code leaves the key out entirely.
    /// </summary>
    private void CheckSerial() {
        Dictionary<string, object> set_param = new Dictionary<string, object>() {
            { "serial", PlayerPreference.AidSerial }
        };
        if (!string.IsNullOrEmpty(PlayerPreference.DeviceMoveCode)) {
            set_param.Add("lastDeviceMoveCode", PlayerPreference.DeviceMoveCode);
        }
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
            { kCategory, "user" },
            { kOperate, "checkSerial" },
            { kParams,  set_param }
        };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// The flag is sent as "new": 1 when issuing and 0 otherwise. The same value is also written to
    /// StaticGameVarbs.deviceMoveNewClear.
    /// </summary>
    private void CodeIssue(bool issue = false) {
        int code_new = 0;
        if (issue) {
            code_new = 1;
        }
        StaticGameVarbs.deviceMoveNewClear = code_new;

        Dictionary<string, object> set_param = new Dictionary<string, object>() {
            { "new", code_new }
        };
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
            { kCategory, "user" },
            { kOperate, "codeIssue" },
            { kParams,  set_param }
        };
        m_PostList.Add(buf_post);
    }
    /// <summary>
    /// The log line shows "****" instead of the code, or "(empty)" when there is none, so the code
    /// itself never reaches the console.
    /// </summary>
    private void DeviceMove() {
        string deviceCode = StaticGameVarbs.deviceMoveCode;
        NetworkConsole.Log("deviceMoveCode: " + (string.IsNullOrEmpty(deviceCode) ? "(empty)" : "****"), true);
        Dictionary<string, object> set_param = new Dictionary<string, object>() {
            { "code", deviceCode }
        };
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
            { kCategory, "user" },
            { kOperate, "deviceMove" },
            { kParams,  set_param }
        };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// ユーザ登録
    /// </summary>
    private void UserNameSign() {
        int userNameFirstFlag = 0;
        string userName = string.Empty;
        // First registration is detected by the current scene object's name. In SceneInputName,
        // firstFlg is 1 and the name comes from nameEntryData; in any other scene, firstFlg is 0
        // and EditedUserName is sent.
        if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneInputName") {
            userNameFirstFlag = 1;
            userName = StaticGameVarbs.nameEntryData;
        } else {
            userName = StaticGameVarbs.EditedUserName;
        }
        Dictionary<string, object> set_param = new Dictionary<string, object>() {
            { "firstFlg", userNameFirstFlag },
            { "name", userName }
        };
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "user" },
                { kOperate, "userNameSign" },
                { kParams,  set_param }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// ユーザ誕生日生年月日情報問い合わせ
    /// </summary>
    private void UserAgeSelectStatus() {
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "user" },
                { kOperate, "userAgeSelectStatus" }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// ユーザ誕生日生年月日登録
    /// </summary>
    private void UserAgeDone() {
        // The selected age value is sent as its integer form under "age".
        int selectAgee = (int)StaticGameVarbs.SelectAgeData;
        Dictionary<string, object> set_param = new Dictionary<string, object>() {
            { "age", selectAgee }
        };
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "user" },
                { kOperate, "userAgeDone" },
                { kParams, set_param }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// ユーザバトルチュートリアルスキップ済み登録
    /// </summary>
    private void BattleTutorialSkip() {
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "user" },
                { kOperate, "tutorialBattleSkip" }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// ユーザ情報照会
    /// </summary>
    private void UserAndServiceStatus() {
        // サーバメンテナンス情報
        ServiceStatus();
        // ユーザ情報
        UserStatus();
    }
    /// <summary>
    /// Passing 0, the default, sends no params. Any other id adds a "userId" params block to
    /// request that user's status.
    /// </summary>
    private void UserStatus(int anotherUserId = 0) {
        // ユーザ情報
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
            { kCategory, "user" },
            { kOperate, "userStatus" }
        };

        if (anotherUserId != 0) {
            Dictionary<string, object> set_param = new Dictionary<string, object>() {
            { "userId", anotherUserId }
            };
            buf_post[kParams] = set_param;
        }
        m_PostList.Add(buf_post);
    }
    /// <summary>
    /// Push通知Token登録
    /// </summary>
    private void UserPushNotifyKey() {
        Dictionary<string, object> set_param = new Dictionary<string, object>() {
            { "notifyToken", PlayerPreference.PushNotifyToken }
        };
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
            { kCategory, "user" },
            { kOperate, "userPushNotifyToken" },
            { kParams,  set_param }
        };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// ユーザログ取得
    /// </summary>
    private void UserLog() {
        // getFlag is always sent as 1.
        int getFlag = 1;
        Dictionary<string, object> set_param = new Dictionary<string, object>() {
            { "getFlag", getFlag }
        };
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "user" },
                { kOperate, "userLog" },
                { kParams, set_param }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// 特殊なメニューとマスタ、ログイン
    /// </summary>
    private void FirstUpdateHome() {
        // Builds the first home batch in a fixed order: service status, equipment and evolution
        // masters, mission and PvP rank masters, user status, log, login bonus, play time, and
        // lastly updateSceneHome.
        ServiceStatus();

        EquipItemMasterUpdate();
        EvoMaterialsMasterUpdate();

        MissionMasterList();        // ミッション＆賞与メダル情報取得
        PvPBattleRankMasterList();

        UserStatus();
        UserLog();                              // ログ情報取得

        // The mode must be set before LoginBonus is called, because LoginBonus reads
        // SendLoginBonusMode when it builds its params.
        StaticGameVarbs.SendLoginBonusMode = LoginBonusData.Mode.GetOrder;
        LoginBonus();
        // The play-time count is suspended before its PlayTimeCounter entry is built.
        StaticGameVarbs.SuspendPlayTimeCount();
        PlayTimeCounter();

        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
            { kCategory, "user" },
            { kOperate, "updateSceneHome" }
        };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// !FirstRun系統の更新
    /// </summary>
    private void UpdateHome() {
        // The lighter home refresh uses the same order as FirstUpdateHome, minus the master
        // downloads. ChangeLockItem adds an entry only when pending lock changes exist.
        ServiceStatus();
        UserStatus();
        ChangeLockItem();
        StaticGameVarbs.SendLoginBonusMode = LoginBonusData.Mode.GetOrder;
        LoginBonus();
        StaticGameVarbs.SuspendPlayTimeCount();
        PlayTimeCounter();

        // PvP good-rating and rematch entries are added only when returning from MultiPvp, still
        // ahead of the closing updateSceneHome entry.
        if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp) {
            PvPNiceUser();
            PvPRematchLog();
        }

        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
            { kCategory, "user" },
            { kOperate, "updateSceneHome" }
        };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// ログインボーナス情報取得
    /// </summary>
    private void LoginBonus(bool withMasterUpdate = false) {
        // With withMasterUpdate set, the service status and two master entries come before the
        // loginBonus entry.
        if (withMasterUpdate) {
            ServiceStatus();
            EquipItemMasterUpdate();
            EvoMaterialsMasterUpdate();
        }

        Dictionary<string, object> set_param = new Dictionary<string, object>() {
            {"mode", (int)StaticGameVarbs.SendLoginBonusMode }
        };
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "user" },
                { kOperate, "loginBonus" },
                { kParams, set_param }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// お礼メールボックス情報取得
    /// </summary>
    private void PostUpdate(PostData.Type type) {
        // The requested type is stored in SendGetType as well as sent as an int, next to
        // SendFollowingMailId.
        StaticGameVarbs.SendGetType = type;
        Dictionary<string, object> set_param = new Dictionary<string, object>() {
                { "getType", (int)type },
                { "Id", StaticGameVarbs.SendFollowingMailId }
        };
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "user" },
                { kOperate, "updatePost" },
                { kParams, set_param }
            };
        m_PostList.Add(buf_post);
    }
    /// <summary>
    /// お礼メール状態変更
    /// </summary>
    private void PostChangeMailState() {
        Dictionary<string, object> set_param = new Dictionary<string, object>();
        int set_type = 0;
        // Each non-empty list goes under its own numeric key: "0" read, "1" receive, "2" protect,
        // "3" remove. Several can be sent at once; for example, read [5] and remove [7,8] produce
        // {"0":[5],"3":[7,8]}. If all lists are empty, an empty params object is still sent.
        if (StaticGameVarbs.SendReadIdList != null && StaticGameVarbs.SendReadIdList.Count > 0) {
            set_type = 0;
            set_param[set_type.ToString()] = StaticGameVarbs.SendReadIdList;
        }
        if (StaticGameVarbs.SendReciveIdList != null && StaticGameVarbs.SendReciveIdList.Count > 0) {
            set_type = 1;
            set_param[set_type.ToString()] = StaticGameVarbs.SendReciveIdList;
        }
        if (StaticGameVarbs.SendProtectIdList != null && StaticGameVarbs.SendProtectIdList.Count > 0) {
            set_type = 2;
            set_param[set_type.ToString()] = StaticGameVarbs.SendProtectIdList;
        }
        if (StaticGameVarbs.SendRemoveIdList != null && StaticGameVarbs.SendRemoveIdList.Count > 0) {
            set_type = 3;
            set_param[set_type.ToString()] = StaticGameVarbs.SendRemoveIdList;
        }

        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "user" },
                { kOperate, "postChangeMailState" },
                { kParams, set_param }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// ミッション
    /// </summary>
    private void MissionUpdate() {
        // マスタ情報 開放中のミッション情報をとるためにマスタ取得を呼ぶ
        MissionMasterList();

        // The mission master entry is queued first, then missionUpdate with "unlockIds" set to
        // null.
        Dictionary<string, object> set_param = new Dictionary<string, object>() {
                { "unlockIds", null }
            };
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "user" },
                { kOperate, "missionUpdate" },
                { kParams, set_param }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// ミッション報酬を受ける
    /// </summary>
    private void MissionGetReward() {
        // Both the mission id and its unique id come from the values selected beforehand in
        // StaticGameVarbs.
        Dictionary<string, object> set_param = new Dictionary<string, object>() {
                { "getMissionId", StaticGameVarbs.SendMissionGetRewardId },
                { "getUniqueId", StaticGameVarbs.SendMissionGetRewardUniqueId }
            };
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "user" },
                { kOperate, "missionGetReward" },
                { kParams, set_param }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// キャラクタ詳細情報
    /// </summary>
    private void CharacterDetails() {
        // スキルマスタも読んでおく
        SkillMasterList();

        // A skill master entry goes ahead of this one. The params are fixed: an empty userId and
        // charaId 0.
        Dictionary<string, object> set_param = new Dictionary<string, object>() {
                { "userId", string.Empty },
                { "charaId", 0 }
            };
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "user" },
                { kOperate, "characterDetails" },
                { kParams, set_param }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// スタミナのふっかつ薬お買い物処理
    /// </summary>
    private void StaminaRuby() {
        // No params; the request is identified by category and operate alone.
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "user" },
                { kOperate, "staminaRuby" }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// キャラヘルパー情報保存
    /// </summary>
    private void SendCharaHelper() {
        // The current play type is sent as an int together with the selected character ids.
        int send_play = (int)StaticGameVarbs.NowPlayType;
        Dictionary<string, object> set_param = new Dictionary<string, object>() {
                { "playType", send_play },
                { "list", StaticGameVarbs.SelectCharaIds }
            };
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "user" },
                { kOperate, "sendCharaHelper" },
                { kParams, set_param }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// ゆとり時間情報
    /// </summary>
    private void ChanceTimeInfo() {
        // Takes no params and sends the chanceTimeInfo operation.
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "user" },
                { kOperate, "chanceTimeInfo" }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// ゆとり時間  キャンセル処理
    /// </summary>
    private void EndChanceTime() {
        // Takes no params and sends endChanceTime.
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "user" },
                { kOperate, "endChanceTime" }
            };
        m_PostList.Add(buf_post);
    }
    /// <summary>
    /// キャンペーンコード送信
    /// </summary>
    private void SendCampaignCode() {
        // Sends the entered campaign code exactly as stored.
        Dictionary<string, object> set_param = new Dictionary<string, object>() {
                { "code", StaticGameVarbs.InputCampaignCode }
            };
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "user" },
                { kOperate, "sendCampaignCode" },
                { kParams, set_param }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// スキル設定送信
    /// </summary>
    private void SetSkill() {
        // SendSetSkill is placed in the params slot as it is, with no wrapping dictionary.
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "equip" },
                { kOperate, "setSkill" },
                { kParams, StaticGameVarbs.SendSetSkill }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// アイテム情報取りに行く
    /// </summary>
    private void CarryItems(bool withEnhancementRequest = true) {
        // With the default true, the entries go in this order: equipment master, EnhancementStatus
        // (which adds its own master first), then carryEquipItems.
        EquipItemMasterUpdate();
        if (withEnhancementRequest) {
            EnhancementStatus();
        }

        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "equip" },
                { kOperate, "carryEquipItems" }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// 装備アイテム変更
    /// </summary>
    private void ChangeEquipItem() {
        // The selected item's type, as an int, and its carry id are sent with the character being
        // equipped.
        Dictionary<string, object> set_param = new Dictionary<string, object>() {
                { "typeId", (int)StaticGameVarbs.SelectItem.Type },
                { "carryId", StaticGameVarbs.SelectItem.CarryId },
                { "charaId", StaticGameVarbs.SelectEquipCharaId }
            };
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "equip" },
                { kOperate, "changeEquipItem" },
                { kParams, set_param }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// アイテムのロックをかける
    /// </summary>
    private void ChangeLockItem() {

        // 更新リストがないなら終了する
        if(StaticGameVarbs.LockCarryItems == null){ return; }
        // A null or empty lock map returns before any entry is queued. This is why UpdateHome can
        // call it unconditionally.
        if(StaticGameVarbs.LockCarryItems.Count <= 0){ return; }
        // 構築
        List<Dictionary<string,object>> items = new List<Dictionary<string,object>>();
        // The nested map of type, then id, then item is flattened into a list of typeId, carryId
        // and lockFlag values from each ItemData. The inner dictionary keys are not sent. For
        // example, two types holding 2 and 1 items give 3 entries.
        foreach(KeyValuePair<ItemType,Dictionary<int, ItemData>> typeKV in StaticGameVarbs.LockCarryItems)
        {
            foreach(KeyValuePair<int,ItemData> idKV in typeKV.Value)
            {
                Dictionary<string,object> data = new Dictionary<string, object>();
                data["typeId"]   = (int)idKV.Value.Type;
                data["carryId"]  = idKV.Value.CarryId;
                data["lockFlag"] = idKV.Value.Lock;
                items.Add(data);
            }
        }
        Dictionary<string,object> set_param = new Dictionary<string,object>(){
            { "items",items },
        };
        // お送り
        Dictionary<string,object> buf_post = new Dictionary<string, object>() {
                { kCategory,"equip" },
                { kOperate,"changeLockItem" },
                { kParams,set_param }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// アイテム強化ステータス確認
    /// </summary>
    private void EnhancementStatus() {
        // The enhancement master entry is queued just before enhancementStatus.
        EnhancementMasterList();
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "equip" },
                { kOperate, "enhancementStatus" }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// アイテム強化送信
    /// </summary>
    private void EnhancementSend() {
        // The base item is sent as carryId, Id and originId only. Its type appears once at the top
        // level of params as "typeId".
        Dictionary<string, object> base_param = new Dictionary<string, object>() {
                { "carryId", StaticGameVarbs.SelectItem.CarryId },
                { "Id", StaticGameVarbs.SelectItem.Id },
                { "originId", StaticGameVarbs.SelectItem.OriginId },
            };

        List<Dictionary<string, object>> set_materials =
            new List<Dictionary<string, object>>();
        // Each material, unlike the base, carries its own typeId next to carryId, Id and originId.
        // An empty selection sends an empty materials list.
        foreach (ItemData _data in StaticGameVarbs.SelectMaterialItemList) {
            Dictionary<string, object> buf_mat = new Dictionary<string, object>();
            buf_mat["typeId"] = (int)_data.Type;
            buf_mat["carryId"] = _data.CarryId;
            buf_mat["Id"] = _data.Id;
            buf_mat["originId"] = _data.OriginId;

            set_materials.Add(buf_mat);
        }

        Dictionary<string, object> set_param = new Dictionary<string, object>() {
                { "typeId", (int)StaticGameVarbs.SelectItem.Type },
                { "base" , base_param},
                { "materials" , set_materials }
            };
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "equip" },
                { kOperate, "enhancementSend" },
                { kParams, set_param }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// 進化でアイテム情報取る
    /// </summary>
    private void EvoCarryItems() {
        // Queues the evolution master, then evoCarryMaterials, then the whole CarryItems chain
        // with enhancement included, so one call adds several entries.
        EvoMaterialsMasterUpdate();

        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "equip" },
                { kOperate, "evoCarryMaterials" }
            };
        m_PostList.Add(buf_post);

        CarryItems();
    }
    /// <summary>
    /// 進化送信
    /// </summary>
    private void EvoSend() {
        // Sends the selected item's type as an int, with its Id and carryId.
        Dictionary<string, object> set_param = new Dictionary<string, object>() {
                { "typeId", (int)StaticGameVarbs.SelectItem.Type },
                { "Id", StaticGameVarbs.SelectItem.Id },
                { "carryId", StaticGameVarbs.SelectItem.CarryId },
            };
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "equip" },
                { kOperate, "evoSend" },
                { kParams, set_param }
            };
        m_PostList.Add(buf_post);
    }

    /// <summary>
    /// 進化素材情報取得
    /// </summary>
    private void EvoMaterialItems() {
        // The same first two entries as EvoCarryItems, without the CarryItems chain that follows
        // them there.
        EvoMaterialsMasterUpdate();
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "equip" },
                { kOperate, "evoCarryMaterials" }
            };
        m_PostList.Add(buf_post);
    }
    /// <summary>
    /// 進化素材交換
    /// </summary>
    private void EvoMatConversion() {
        // The id and order count of the selected evolution material are sent as "id" and "count".
        int setId = StaticGameVarbs.SelectEvoMaterialItem.Id;
        int setCount = StaticGameVarbs.SelectEvoMaterialItem.OrderCount;
        Dictionary<string, object> set_param = new Dictionary<string, object>() {
                { "id", setId },
                { "count", setCount },
            };
        Dictionary<string, object> buf_post = new Dictionary<string, object>() {
                { kCategory, "equip" },
                { kOperate, "evoMaterialConversion" },
                { kParams, set_param }
            };
        m_PostList.Add(buf_post);
    }

}
