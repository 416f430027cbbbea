/*
 * Routes banner-board and push-notification links to an in-app scene jump, an in-app command or an
 * external browser, and keeps the link's ids and parsed query in static state until the server
 * request it triggers is answered. SetLinkAction parses the id and query, then dispatches by
 * action type. Scene jumps record JumpSceneName plus a gacha, quest or event id and post a server
 * request. QuestListResponsedLinkAction later checks the stored quest id or the age/stage/diffi
 * query values against master data, then either writes the stage selection and fades to the stage
 * select scene, or shows an error box and clears the quest link state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バナーボードやプッシュ通知で使用する外部リンク処理を一括管理するクラス
/// </summary>
public static class LinkCommander
{
    public static string JumpSceneName { get; private set; }
    /// <summary>
    /// Only the Gacha branch of InAppJumpScene writes this, and nothing in this class clears it, so
    /// it keeps its last value across later links.
    /// </summary>
    public static int LinkGachaId { get; set; }     // 万能鍵のガチャ選択を実現するためBanner/Pushのデータを保持する
    public static int LinkEventId { get; set; }     // 万能鍵のイベント選択を実現するためBanner/Pushのデータを保持する
    /// <summary>
    /// True when an event id was linked or when the saved preference already selects event quests,
    /// so it can be true without any link at all.
    /// </summary>
    public static bool IsEventLink
    {
        get
        {
            return (LinkEventId != 0 || PlayerPreference.SelectedQuestType == OpenQuestType.Event);
        }
    }

    public static int QuestLinkId { get; set; }              // 万能鍵のクエスト選択を実現するためBanner/Pushのデータを保持する
    /// <summary>
    /// Because LinkQueryParse runs on every SetLinkAction, any link whose query has at least one
    /// key=value pair makes this true (even a Shop jump), until QuestListResponsedLinkAction sets
    /// the dictionary to null.
    /// </summary>
    public static bool IsQuestLink
    {
        get
        {
            return (QuestLinkId != 0 || (m_QueryDict != null && m_QueryDict.Count > 0));
        }
    }
    /// <summary>
    /// Null and empty are both possible: LinkQueryParse always assigns a new dictionary, while
    /// QuestListResponsedLinkAction resets it to null.
    /// </summary>
    private static Dictionary<string, string> m_QueryDict = null;    // QueryStringを分解して保持する辞書
                                                                     /// <summary>QueryString分解済み辞書</summary>
    public static Dictionary<string, string> QueryDict
    {
        get
        {
            // Lazily recreates an empty dictionary so callers of QueryDict never see null, even
            // after the quest-link handler has cleared the field.
            if (m_QueryDict == null)
            {
                m_QueryDict = new Dictionary<string, string>();
            }

            return m_QueryDict;
        }
    }

    /// <summary>
    /// Both managers are looked up through Toolbox on every access rather than cached.
    /// </summary>
    private static GarbezaScreenManager ScreenManager { get { return Toolbox.Get<GarbezaScreenManager>(); } }
    private static MessageBoxManager MessageBox { get { return Toolbox.Get<MessageBoxManager>(); } }

    /// <summary>
    /// バナーボードやプッシュ通知で使用する外部リンク処理を行う。
    /// </summary>
    /// <param name="bannerData">バナーボードで受け取ったデータ</param>
    public static void SetLinkAction(BannerData bannerData)
    {
        // ActionId is turned into a string here only to be parsed back to int by the overload
        // below.
        SetLinkAction(bannerData.LinkAction, bannerData.ActionCode, bannerData.ActionId.ToString(), bannerData.ActionQuery);
    }

    /// <summary>
    /// バナーボードやプッシュ通知で使用する外部リンク処理を行う。
    /// </summary>
    /// <param name="actionType">アクション処理タイプ</param>
    /// <param name="code">各種実行に使用する情報（アプリ内ページならシーン名、アプリ内コマンドならコマンド名、アプリ外Webページでは Base64URL Encode された URL）</param>
    /// <param name="id">それぞれの受け取りデータの中に定義されていた場合、ゲーム内リンク先の選択時に使える機能を持っております</param>
    /// <param name="query">それぞれの受け取りデータの中に定義されていた場合、ゲーム内リンク先の選択時に使える機能を持っております</param>
    public static void SetLinkAction(LinkActionType actionType, string code, string id = "0", string query = "")
    {
        int idInt = 0;
        // A non-numeric id stops everything silently: the query is not parsed, nothing is logged
        // and no action runs. The default "0" always parses.
        if (!int.TryParse(id, out idInt)) { return; }

        Console.LogWarning(string.Format("SetLinkAction: type={0}, code={1}, id={2}, query={3}", actionType, code, id, query));

        // クエリー解析
        LinkQueryParse(query);

        // The query was already parsed above, so the dictionary is replaced even when the action
        // type matches none of these cases and nothing else happens.
        switch (actionType)
        {
            case LinkActionType.inAppJumpScene:
                InAppJumpScene(code, idInt);
                break;
            case LinkActionType.inAppCommand:
                InAppCommand(code, idInt);
                break;
            case LinkActionType.outAppUrl:
                OutAppUrl(code, idInt);
                break;
        }
    }

    /// <summary>
    /// アプリ内でシーンを切り替える。
    /// </summary>
    /// <param name="actSceneName">ジャンプ先のシーン名</param>
    private static void InAppJumpScene(string actSceneName, int actionId)
    {
        // Each known page only records the target scene (and an id where relevant) and posts a
        // server request with an empty body; this method never changes scenes itself.
        switch (actSceneName)
        {
            case "Gacha":
                // ガチャページへ
                JumpSceneName = "SceneGacha";
                LinkGachaId = actionId;
                Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.GachaUpdate, string.Empty);
                break;

            case "Shop":
                // ショップページへ
                JumpSceneName = "SceneShop";
                Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.ShopUpdate, string.Empty);
                break;

            case "Ruby":
                // ルビー購入ページへ
                JumpSceneName = "SceneRuby";
                Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.RubyShopUpdate, string.Empty);
                break;

            case "QuestList":
                // クエスト選択ページへ
                JumpSceneName = "SceneSelectStage";
                // QuestList and EventList share the same scene and StageList request; the only
                // difference is which id property is set, which is what IsQuestLink and
                // IsEventLink read.
                QuestLinkId = actionId;
                Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.StageList, string.Empty);
                break;

            case "EventList":
                // イベント選択ページへ
                JumpSceneName = "SceneSelectStage";
                LinkEventId = actionId;
                Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.StageList, string.Empty);
                break;

            case "Reinforce":
                // 強化メニューページへ
                JumpSceneName = "SceneItemList";
                // Only the Reinforce path clears EnhancementStatus; Evolution sets the same list
                // type, filter and order fields but leaves it untouched.
                StaticGameVarbs.EnhancementStatus = null;
                StaticGameVarbs.ItListType = ItemListType.SelectBase;
                StaticGameVarbs.FilCategory = FilterCategory.All;
                StaticGameVarbs.ListOrderType = ListOrder.Ascend;
                Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.EnhancementItems, string.Empty);
                break;

            case "Evolution":
                // 進化メニューページへ
                JumpSceneName = "SceneItemList";
                StaticGameVarbs.ItListType = ItemListType.SelectEvolution;
                StaticGameVarbs.FilCategory = FilterCategory.All;
                StaticGameVarbs.ListOrderType = ListOrder.Ascend;
                Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.EvoCarryItems, string.Empty);
                break;

            default:
                // An unknown scene name turns the event receiver back on and clears JumpSceneName.
                ScreenManager.SetEventReceiver(true);
                JumpSceneName = string.Empty;
                break;
        }
    }

    /// <summary>
    /// アプリ内でコマンドを処理する。
    /// </summary>
    /// <param name="command">実行するコマンド名</param>
    private static void InAppCommand(string command, int actionId)
    {
        switch (command)
        {
            case "News":
                // お知らせページ表示
                Toolbox.Get<WebViewManager>().OpenNewsInfo(actionId, null);
                break;

            case "Support":
                // お問い合わせ受付フロー
                ScreenManager.SetEventReceiver(false);
                var SystemText = Toolbox.Get<GarbezaSystemText>();
                SystemTextUtility.LoadBundle("InquiryTextJson", () =>
                {
                    ScreenManager.SetEventReceiver(true);
                    var msgData = new MessageBoxManager.MsgData();
                    msgData.TitleText = SystemText.GetText("txt_inquiry_0001");
                    msgData.Text = SystemText.GetText("txt_inquiry_0004");
                    msgData.Alignment = NGUIText.Alignment.Left;
                    msgData.BtnActs = new MessageBoxManager.BtnActData[2];
                    msgData.BtnActs[0] = new MessageBoxManager.BtnActData();
                    msgData.BtnActs[0].BtnName = SystemText.GetText("txt_inquiry_0003");
                    msgData.BtnActs[1] = new MessageBoxManager.BtnActData();
                    msgData.BtnActs[1].BtnName = SystemText.GetText("txt_inquiry_0002");
                    // Button 0 has no action. Button 1 registers a close callback, so the mail
                    // check runs only after the box has finished closing.
                    msgData.BtnActs[1].Act = () =>
                    {
                        MessageBox.CloseCompetedCallback = () =>
                        {
                            if (NativeUnityPlugin.IsMailAccountAlreadyRegistered())
                            {
                                Toolbox.Get<WebViewManager>().OpenWebView(WebPage.Support);
                            }
                            else
                            {
                                // Reassigns the captured msgData variable to a new notice box
                                // shown when no mail account is registered.
                                msgData = new MessageBoxManager.MsgData();
                                msgData.TitleText = SystemText.GetText("txt_inquiry_0001");
                                msgData.Text = SystemText.GetText("txt_inquiry_0008");
                                MessageBox.SetActive(msgData, true);
                            }
                        };
                    };
                    MessageBox.SetActive(msgData, true);
                });
                break;

            case "Lobi":
                // コミュニティページへ
                NativeUnityPlugin.LobiCommunityOpen();
                break;

            default:
                // Unknown commands re-enable input and log a warning.
                ScreenManager.SetEventReceiver(true);
                Console.LogWarning("Not Supported Command. : " + command);
                break;
        }
    }

    /// <summary>
    /// アプリ外の Web に出る。
    /// </summary>
    /// <param name="url">Web に出る URL。Base64アルゴリズムでエンコードされている。</param>
    private static void OutAppUrl(string url, int actionId)
    {
        if (url.IndexOf("http") == -1 && url.IndexOf("mailto") == -1)
        {
            var base64url = Encryptor.SafeUrlBase64Decoding(url);
            var byteArray = System.Convert.FromBase64String(base64url);
            url = System.Text.Encoding.UTF8.GetString(byteArray);
        }

        if (!string.IsNullOrEmpty(url))
        {
            // リンクを開く
            Application.OpenURL(url);
        }
    }

    private static void LinkQueryParse(string rawQuery)
    {
        // A fresh dictionary replaces the old one on every call, so an empty query leaves it empty
        // rather than keeping earlier values.
        m_QueryDict = new Dictionary<string, string>();

        if (!string.IsNullOrEmpty(rawQuery))
        {
            // Splits on '&' and then '='. For "age=2&stage=105" the result is {age:"2",
            // stage:"105"}. Pairs without '=' are skipped, "a=b=c" keeps only "b", and a repeated
            // key keeps its last value. Only the value is URL-unescaped.
            var split1Items = rawQuery.Split("&"[0]);
            for (int idx = 0; idx < split1Items.Length; idx++)
            {
                var split2Items = split1Items[idx].Split("="[0]);
                if (split2Items.Length > 1)
                {
                    Console.LogWarning(string.Format("Query keyValue={0}:{1}", split2Items[0], split2Items[1]));
                    m_QueryDict[split2Items[0]] = WWW.UnEscapeURL(split2Items[1]);
                }
            }
        }
        else
        {
            Console.LogWarning("LinkQueryParse non rawQuery.");
        }
    }

    private static int GetQuestQueryValue(string key)
    {
        // Returns -1 when the key is absent. A present but non-numeric value makes TryParse write
        // 0, so callers see 0 rather than -1.
        int value = -1;

        if (m_QueryDict != null && m_QueryDict.ContainsKey(key))
        {
            int.TryParse(m_QueryDict[key], out value);
        }
        return value;
    }


    /// <summary>
    /// クエストリスト解凍時のクエリー処理
    /// </summary>
    public static void QuestListResponsedLinkAction(AgeType age, int stageId)
    {
        // Called with the age and stage currently in use. A stored QuestLinkId takes priority;
        // otherwise the age and stage query values may override the arguments.
        var isLinkError = false;

        var stageList = StageMaster.GetStageList(age);
        if (stageList == null)
        {
            Console.LogWarning("LinkAction Quest Check. Non StageList.");
            isLinkError = true;
        }
        else
        {
            // Always looks up the Normal difficulty list for the passed stageId, whatever the
            // diffi query says.
            var questList = QuestListMaster.GetQuestList(stageId)[QuestDifficulty.Normal];
            if (questList == null)
            {
                Console.LogWarning("LinkAction Quest Check. Non QuestList.");
                isLinkError = true;
            }
            else  if (QuestLinkId > 0)
            {
                // A quest id not found in the list is not an error; only a matching quest whose
                // state is Hidden fails the link.
                for (int idx = 0; idx < questList.Count; idx++)
                {
                    if (questList[idx].Id == QuestLinkId)
                    {
                        if (questList[idx].State == QuestState.Hidden)
                        {
                            Console.LogWarning("LinkAction Quest Check. Lock QuestID=" + QuestLinkId);
                            isLinkError = true;
                        }
                        break;
                    }
                }
            }
            else
            {
                // A positive age value replaces the argument by a direct enum cast and fails if
                // that age is not permitted for stage selection.
                var val = GetQuestQueryValue("age");
                if (val > 0)
                {
                    age = (AgeType)val;
                    if (!StageMaster.IsSelectStagePermitAge(age))
                    {
                        Console.LogWarning("LinkAction Quest Check. Lock Age=" + age);
                        isLinkError = true;
                    }
                }

                val = GetQuestQueryValue("stage");
                if (val > 0)
                {
                    stageId = val;
                    // Searches every age's stage list for the id. The break leaves only the inner
                    // loop, so the search continues through the remaining ages. A locked match is
                    // an error; an unlocked match sets age to that stage's age, overriding the age
                    // query. If no age has the id, stageId is still replaced and no error is
                    // raised.
                    foreach (var ageKey in StageMaster.AllStageData().Keys)
                    {
                        stageList = StageMaster.GetStageList(ageKey);
                        for (int idx = 0; idx < stageList.Count; idx++)
                        {
                            if (stageList[idx].Id == stageId)
                            {
                                if (stageList[idx].State == StageMaster.State.Lock)
                                {
                                    Console.LogWarning("LinkAction Quest Check. Lock StageID=" + stageId);
                                    isLinkError = true;
                                }
                                else
                                {
                                    age = ageKey;
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        if (isLinkError)
        {
            // On failure the quest id and query are dropped, so IsQuestLink becomes false;
            // LinkEventId and JumpSceneName are left as they are.
            QuestLinkId = 0;
            m_QueryDict = null;
            var title = Toolbox.Get<GarbezaSystemText>().GetText("txt_mission_0001");
            var msg = Toolbox.Get<GarbezaSystemText>().GetText("txt_mission_link01");
            var btnNames = new string[] { Toolbox.Get<GarbezaSystemText>().GetText("txt_sys_0001") };
            Action[] acts = null;
            Toolbox.Get<MessageBoxManager>().SetActive(title, msg, 22, btnNames, acts, true);

            // When the link came through the mission scene, that scene is told the challenge
            // failed; the success branch below sends true instead.
            if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMission")
            {
                var sceneMission = Toolbox.Get<SceneManager>().CurrentScene as SceneMission;
                sceneMission.ResponsedChallengeToMission(false);
            }
        }
        else
        {
            Console.LogWarning("Link");
            // The selection is written before the fade, and the quest type is forced to Normal
            // even if event quests were selected before.
            StaticGameVarbs.SelectStageData.Age = age;
            StaticGameVarbs.SelectStageData.StageId = stageId;
            PlayerPreference.SelectedQuestType = OpenQuestType.Normal;

            var val = GetQuestQueryValue("diffi");
            // Any value of 0 or more is applied, so "diffi=0", or a diffi value that is not
            // numeric, sets difficulty 0. Only a missing key keeps the current difficulty.
            if (val > -1)
            {
                StaticGameVarbs.SelectStageData.Difficulty = (QuestDifficulty)val;
            }

            m_QueryDict = null;

            if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMission")
            {
                var sceneMission = Toolbox.Get<SceneManager>().CurrentScene as SceneMission;
                sceneMission.ResponsedChallengeToMission(true);
            }

            // Switches to the stage select scene only from the fade's completion callback.
            ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0.0f, 0.3f, 1.5f, 0.3f, true, () =>
            {
                Toolbox.Get<SceneManager>().SetScene("SceneSelectStage");
            });
        }
    }
}
