/*
 * Builds server requests and queues them in m_PostList, for item sales, quests and battles, gacha,
 * shop, paid currency, warehouse, system counters and master-data version checks. Each method
 * reads the values it needs from StaticGameVarbs, PlayerPreference, PvCountSetter, LinkCommander
 * or PhotonManager. It wraps them in a dictionary keyed by kCategory, kOperate and, when there are
 * parameters, kParams, then appends that dictionary to m_PostList. Several methods call others
 * first, so their requests land earlier in the list. For example, StageList can queue
 * serviceStatus, the user status request, stageList, questList and eventList in that order.
 * Because the list keeps call order, changing the order of calls inside a method changes the order
 * of the queued requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// POST送信 通信関連司令塔／予定
/// </summary>
public partial class ServerConnectManager : IToolboxSingleton
{
    /// <summary>
	/// 武器と防具を売りに出す
	/// </summary>
	private void ItemSaleSend()
	{
		// 今回はリストの中にパラメーターが入っている
		List<Dictionary<string, object>> saleList = new List<Dictionary<string, object>>();
		// Builds one entry per item in SelectMaterialItemList. An empty selection still queues
		// itemSaleSend, with an empty saleList.
		foreach (ItemData item in StaticGameVarbs.SelectMaterialItemList)
		{
			Dictionary<string, object> sale = new Dictionary<string, object>();
			// The cast to int stores the item type's numeric value in the request, not the enum
			// itself.
			sale.Add("typeId", (int)item.Type);
			sale.Add("carryId", item.CarryId);
			saleList.Add(sale);
		}
		// The per-item list sits under the single key saleList, and that dictionary becomes the
		// request's params.
		Dictionary<string, object> paramsList = new Dictionary<string, object>()
		{{"saleList", saleList}};

		Dictionary<string, object> itemSale = new Dictionary<string, object>()
		{ {kCategory, "equip"}, {kOperate, "itemSaleSend"}, {kParams, paramsList}};
		m_PostList.Add(itemSale);
	}



	/// <summary>
	/// ごつ組み合成更新通信
	/// </summary>
	private void LibraryUpdate()
	{
		// Queuing the master version checks here puts them ahead of libraryUpdate in m_PostList.
		EquipItemMasterUpdate();

		Dictionary<string, object> combineUpdate = new Dictionary<string, object>()
		{ {kCategory, "equip"}, {kOperate, "libraryUpdate"}};
		m_PostList.Add(combineUpdate);
	}



	/// <summary>
	/// ステージリスト更新通信
	/// </summary>
	private void StageList(bool fUserData)
	{
		// When fUserData is true, serviceStatus and the user status request are queued before
		// stageList. When it is false, the batch starts with stageList.
		if (fUserData)
		{
			// WebAPIサービスステータスの確認
			ServiceStatus();

			// ステータス情報を更新する
			UserStatus(0);
		}

		// afterOrder comes from the game's stored state and version from StageMaster.IsVersion, so
		// the server is told what the client already holds.
		Dictionary<string, object> param = new Dictionary<string, object>()
		{{"afterOrder", StaticGameVarbs.StageAfterOrder}, {"version", StageMaster.IsVersion()}};

		Dictionary<string, object> gameStart = new Dictionary<string, object>()
		{ {kCategory, "quest"}, {kOperate, "stageList"}, {kParams, param}};
		m_PostList.Add(gameStart);

		// questList is queued right after stageList. QuestList may queue nothing, depending on the
		// age and event checks it makes.
		QuestList();

        // evId stays 0 unless a results record with clear or lose info exists. A value above 0
        // makes the eventList request be queued below.
        int evId = 0;
        if(StaticGameVarbs.ResultsInfo != null)
        {
            StageQuestData sd = null;
            
            // Clear info is checked before lose info, so when both are set the event id comes from
            // ClearInfo.
            if(StaticGameVarbs.ResultsInfo.ClearInfo != null)
            {
                sd = StaticGameVarbs.ResultsInfo.ClearInfo;
            }
            else if(StaticGameVarbs.ResultsInfo.LoseInfo != null)
            {
                sd = StaticGameVarbs.ResultsInfo.LoseInfo;
            }

            if(sd != null)
            {
                evId = sd.EventId;
            }
        }

		// リンク時 もしくは 報酬イベント発生時はイベント情報取得
		if (LinkCommander.IsEventLink || evId > 0)
		{
			// Example: a lost battle whose LoseInfo.EventId is 5, with no event link active, gives
			// evId 5. eventList is then queued after questList.
			EventList();
		}
    }



    /// <summary>
    /// イベント情報更新通信
    /// </summary>
    private void EventList()
    {
        // Takes no parameters, so the request carries only its category and operation.
        Dictionary<string, object> gameStart = new Dictionary<string, object>()
        { { kCategory, "quest" }, { kOperate, "eventList" } };
        m_PostList.Add(gameStart);
    }



	/// <summary>
	/// クエスト一覧更新通信
	/// </summary>
	private void QuestList()
	{
		// 年齢情報 クエスト情報に無い場合はユーザーの情報を引く 年齢層イベント発生ステージも
		int age = (int)StaticGameVarbs.SelectStageData.Age;
		// A stage age of 0 falls back to the player's own age. Example: stage age 0 and MyAge 3
		// gives an age parameter of 3.
		if (age == 0)
		{
			age = (int)StaticGameVarbs.PlayerUserStatus.MyAge;
		}
        int stId = StaticGameVarbs.SelectStageData.StageId;

        // The request is skipped only for an event stage whose age is still 0 after the fallback.
        // A non-event stage queues questList whatever the age.
        if(age > 0 || !StaticGameVarbs.SelectStageData.fEvent)
        {
            // The shared per-stage dictionary is created on first use, so later lookups in this
            // method can index it directly.
            if(StaticGameVarbs.QuestListAfterOrder == null)
            {
                // 初期化
                StaticGameVarbs.QuestListAfterOrder = new Dictionary<int, int>();
            }

            // A stage seen for the first time gets an afterOrder of 0. The lookup two lines below
            // then cannot throw KeyNotFoundException.
            if(!StaticGameVarbs.QuestListAfterOrder.ContainsKey(stId))
            {
                StaticGameVarbs.QuestListAfterOrder[stId] = 0;
            }
        
	    	// The version is looked up per stage id, matching the per-stage afterOrder entry.
	    	long ver = QuestListMaster.IsVersion(stId);
            Dictionary<string, object> qList = new Dictionary<string, object>()
	    	{{"afterOrder", StaticGameVarbs.QuestListAfterOrder[stId]},{"version", ver},
            {"age", age}, { "stageId", stId }};

            // クエストリンクを使用時 検索対象クエストを指定
            if(LinkCommander.IsQuestLink)
            {
                // With a quest link active, afterOrder and version are sent as 0 and checkQuestId
                // names the linked quest. The value stored in QuestListAfterOrder is not changed
                // by this override.
                qList["afterOrder"] = 0;
                qList["version"] = 0;
                qList["checkQuestId"] = LinkCommander.QuestLinkId;
            }

	    	Dictionary<string, object> questList = new Dictionary<string, object>()
	    	{ {kCategory, "quest"}, {kOperate, "questList"}, {kParams, qList}};
	    	m_PostList.Add(questList);
        }
    }



	/// <summary>
	/// クエスト制限キャラリスト更新通信
	/// </summary>
	private void QuestCharaList()
	{
		// The skill master check is queued first. The map master check is added only for MultiPvp,
		// so both precede questCharaList in the batch.
		SkillMasterList();

        // 追加 対人マッチングの場合のみインゲームマスターのリストを取得する
        if(StaticGameVarbs.NowPlayType == PlayType.MultiPvp) MapMasterList();

        // 突っ込んでいるプレイタイプを送信 多人データを使う場合サーバー側のリストが必要だから
        int ptype = (int)StaticGameVarbs.NowPlayType;

		// The play type goes out as its integer value.
		Dictionary<string, object> paramsList = new Dictionary<string, object>()
		{{"playType", ptype}};

		Dictionary<string, object> questCharaList = new Dictionary<string, object>()
		{ {kCategory, "quest"}, {kOperate, "questCharaList"}, {kParams, paramsList}};
		m_PostList.Add(questCharaList);
	}



	/// <summary>
	/// ストーリー読んだ更新
	/// </summary>
	private void StoryAlreadyRead()
	{
        // fSkip and fEvent are both sent as 1 or 0 rather than as booleans. Convert.ToInt32 maps
        // true to 1 and false to 0.
        Dictionary<string, object> paramsList = new Dictionary<string, object>()
		{{"fSkip", (PvCountSetter.fStoryQuestSkip) ? 1 : 0},
        {"fEvent", Convert.ToInt32(StaticGameVarbs.SelectStageData.fEvent)}, {"questId", StaticGameVarbs.SelectStageData.QuestId}};

		Dictionary<string, object> storyRead = new Dictionary<string, object>()
		{ {kCategory, "quest"}, {kOperate, "storyAlreadyRead"}, {kParams, paramsList}};
		m_PostList.Add(storyRead);
	}



	/// <summary>
	/// バトル開始通信
	/// </summary>
	private void BeginBattlePlay()
	{
		// チュートリアルバトルではない タイトルフラグの初期化
		StaticGameVarbs.IsTitleToBattle = false;


        // playType is stored in the params first and read back just below. The cast back to int
        // unboxes the value that was just stored.
        Dictionary<string, object> paramsDict = new Dictionary<string, object>();
        paramsDict["playType"] = ((int)StaticGameVarbs.NowPlayType);

        int typ = (int)paramsDict["playType"];

		// ストーリーへ移行 フレンドidとユニットリストを送信する
		// （バトル開始時にここで記録を送信するようにする、当面はそんな使い方しかしない）
        if(typ == (int)PlayType.Solo)
        {
            // ※バトルメンバーリストから主人公の情報を引く
            int lastIndex = StaticGameVarbs.BattleInPlayerCharaList.Count - 1;
            // The helper id is taken from the last entry of BattleInPlayerCharaList. The list must
            // hold at least one entry, because a count of 0 makes the index -1 and the indexer
            // throws.
            string userId = StaticGameVarbs.BattleInPlayerCharaList[lastIndex].User.UserID;

            // Solo reads fEvent and questId from the selected stage. MultiCoop reads them from the
            // host's quest data instead. Any other play type sends only playType.
            paramsDict["fEvent"] = Convert.ToInt32(StaticGameVarbs.SelectStageData.fEvent);
            paramsDict["questId"] = StaticGameVarbs.SelectStageData.QuestId;
            paramsDict["helperId"] = userId;
            paramsDict["list"] = StaticGameVarbs.SelectCharaIds;
        }
        else if(typ == (int)PlayType.MultiCoop)
        {
            paramsDict["fEvent"] = Convert.ToInt32(StaticGameVarbs.HostQuestData.fEvent);
            paramsDict["questId"] = StaticGameVarbs.HostQuestData.QuestId;
            // The users value is the object held in MultiPlayUserList, placed into the params as
            // it is.
            paramsDict["users"] = StaticGameVarbs.MultiPlayUserList;
        }

		Dictionary<string, object> battlePlay = new Dictionary<string, object>()
		{ {kCategory, "quest"}, {kOperate, "beginBattlePlay"}, {kParams, paramsDict}};
		// Solo, MultiCoop and the tutorial variant all queue under the same beginBattlePlay
		// operation. Only the params differ.
		m_PostList.Add(battlePlay);
	}


    /// <summary>
	/// バトル開始通信 チュートリアルバトルはマルチなのにソロ通信
    /// チュートリアルバトルをソロ扱いにしたいからこっちを作る
	/// </summary>
    /// <param name="tutorialQuestId">※データにないので引数で渡す</param>
    private void BeginBattleTutorialPlay(int tutorialQuestId)
    {
        // タイプはソロでいい チュートリアルクエストを開始する為
        StaticGameVarbs.NowPlayType = PlayType.Solo;
        
        // ソロ開始通信とほぼ同じにする
        Dictionary<string, object> paramsDict = new Dictionary<string, object>();
        // The quest id comes from the argument rather than from the selected stage data.
        paramsDict["questId"] = tutorialQuestId;
        paramsDict["playType"] = ((int)PlayType.Solo);
        paramsDict["fEvent"] = 0;
        // helperId is an empty string and list is a new empty list, so the request has the same
        // keys as a solo start.
        paramsDict["helperId"] = string.Empty;
        paramsDict["list"] = new List<int>();

		Dictionary<string, object> battlePlay = new Dictionary<string, object>()
		{ {kCategory, "quest"}, {kOperate, "beginBattlePlay"}, {kParams, paramsDict}};
		m_PostList.Add(battlePlay);
    }


    /// <summary>
    /// ポーズメニュー通信 ユーザー情報等を更新する
    /// </summary>
    private void ResumeBattlePlay()
    {
        // Queues the user status, service status, equipment masters (weapon, unit, costume),
        // evolution materials, missions and PvP ranks, in that order, all ahead of
        // resumeBattlePlay.
        UserStatus(0);
		ServiceStatus();
		EquipItemMasterUpdate();
        EvoMaterialsMasterUpdate();
		MissionMasterList();
		PvPBattleRankMasterList();
        // Clears any stored continue data before the resume request is queued.
        StaticGameVarbs.BattleContinue = null;

        // The resume request takes its token from PlayerPreference.BattleToken. The lose, win and
        // continue requests use StaticGameVarbs.InBattleToken.
        Dictionary<string, object> param = new Dictionary<string, object>()
        { { "battleToken", PlayerPreference.BattleToken }};

        Dictionary<string, object> resumeScript = new Dictionary<string, object>()
        { { kCategory, "quest" }, { kOperate, "resumeBattlePlay" }, { kParams, param } };
        m_PostList.Add(resumeScript);
    }


	/// <summary>
	/// バトルに負けた通信 InBattleTokenは破壊される
	/// </summary>
	private void BattleLose()
	{
		// Sends the in-battle token together with the give-up flag, so the server is told whether
		// the battle ended by surrender.
		Dictionary<string, object> loseParamsList = new Dictionary<string, object>()
		{{"battleToken", StaticGameVarbs.InBattleToken}, {"giveUp", StaticGameVarbs.fGiveUp}};

		Dictionary<string, object> battleLose = new Dictionary<string, object>()
		{ {kCategory, "quest"}, {kOperate, "battleLose"}, {kParams, loseParamsList}};
		m_PostList.Add(battleLose);
	}

	/// <summary>
	/// バトルに勝って結果を送る通信
	/// </summary>
	private void BattleWinResult()
	{
		// The int casts drop any fractional part toward zero. For example, a clear time of 95.7
		// seconds would be sent as 95.
		int time = (int)StaticGameVarbs.BattleScore.ClearTimeSec;
		int type = (int)StaticGameVarbs.BattleScore.JudgeType;
		int cHp = StaticGameVarbs.BattleScore.LastMyCastleHp;
		// ToArray copies the drop ids and nice entries into new arrays, so later changes to the
		// source collections do not alter this queued request.
		int[] drop = StaticGameVarbs.BattleScore.DropPickupIds.ToArray();
		string[] nice = StaticGameVarbs.BattleNice.ToArray();

		// 配列にした記録内容
		Dictionary<string, object> score = new Dictionary<string, object>()
		{{"clearTime", time}, {"judgeType", type}, {"lastCastleHp", cHp}, {"dropItem", drop}};
		// Each mission counter is copied from BattleMission at the moment the request is queued.
		Dictionary<string, object> mission = new Dictionary<string, object>()
		{ {"summonCount", StaticGameVarbs.BattleMission.SummonCount}, 
        {"killEnemyNum", StaticGameVarbs.BattleMission.KillEnemyNum}, 
        {"killEnemyUnitNum", StaticGameVarbs.BattleMission.KillEnemyUnitNum},
        {"reviveCount", StaticGameVarbs.BattleMission.ReviveCount},
        {"gainHeartNum", StaticGameVarbs.BattleMission.GainHeartNum},
        {"achievedMaxHeart", StaticGameVarbs.BattleMission.AchievedMaxHeart}
		};

		// battleToken, score, nice and mission are always present. member is added only for
		// MultiCoop.
		Dictionary<string, object> paramsList = new Dictionary<string, object>()
		{{"battleToken", StaticGameVarbs.InBattleToken}, {"score", score}, {"nice", nice}, {"mission", mission} };

		// マルチの場合一緒に戦ったユーザーのリストを登録させるコードを追加
		if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop)
		{
			// In MultiCoop, the values of PhotonManager's UserIdDict are sent as the array of
			// members who fought together.
			paramsList["member"] = PhotonManager.Instance.UserIdDict.Values.ToArray();
		}

		Dictionary<string, object> battleWinResult = new Dictionary<string, object>()
		{ {kCategory, "quest"}, {kOperate, "battleWinResult"}, {kParams, paramsList}};
		m_PostList.Add(battleWinResult);
	}



	/// <summary>
	/// マルチルーム参加したIDを送る通信
	/// </summary>
	private void LobbyName()
	{
		// Takes no parameters. The request carries only its category and operation.
		Dictionary<string, object> waiting = new Dictionary<string, object>()
		{ {kCategory, "quest"}, {kOperate, "lobbyName"} };
		m_PostList.Add(waiting);
	}

	/// <summary>
	/// マルチとPVPロビーでのメンバーリスト通信名をマルチルームに返す
	/// </summary>
	private void LobbyNames()
	{
		Dictionary<string, object> waiting = new Dictionary<string, object>()
		{ { kCategory, "quest" }, { kOperate, "lobbyNames" } };
		m_PostList.Add(waiting);
	}

	/// <summary>
	/// マルチの人数送信
	/// </summary>
	private void SendLobbyState()
	{
		// Sends the current lobby name and room count read from PhotonManager when this is called.
		Dictionary<string, object> param = new Dictionary<string, object>()
		{
			{ "name", PhotonManager.Instance.LobbyName },
			{ "count", PhotonManager.Instance.RoomCount }
		};

		Dictionary<string, object> waiting = new Dictionary<string, object>()
		{ { kCategory, "quest" }, { kOperate, "sendLobbyState" }, { kParams, param } };
		m_PostList.Add(waiting);
	}


	/// <summary>
	/// ガチャ送信更新通信
	/// </summary>
	private void GachaUpdate(bool withLockSend = false)
	{
		// The equipment master checks are queued first. The lock-state request from ChangeLockItem
		// follows only when withLockSend is true.
		EquipItemMasterUpdate();

		if (withLockSend)
		{
			// ガチャは装備のロック情報を送る
			ChangeLockItem();
		}

        // 0～22のチュートリアル進行度の間に通信パラメーターに1を送る
        int tuto = ((int)Tutorial.progress <= 22) ? 1 : 0;

        Dictionary<string, object> param = new Dictionary<string, object>()
        { {"tutorial", tuto}};

		Dictionary<string, object> gachaUpdate = new Dictionary<string, object>()
		{ {kCategory, "gacha"}, {kOperate, "gachaUpdate"}, { kParams, param }};
		m_PostList.Add(gachaUpdate);
	}

	/// <summary>
	/// ガチャ詳細取得通信
	/// </summary>
	private void GachaDetail()
	{
		// The gacha button id in StaticGameVarbs is sent as the id of the gacha whose details are
		// requested.
		int id = StaticGameVarbs.GachaSendButtonId;
		Dictionary<string, object> param = new Dictionary<string, object>()
		{{"id", id}};

		Dictionary<string, object> gachaDetail = new Dictionary<string, object>()
		{ {kCategory, "gacha"}, {kOperate, "gachaDetail"}, {kParams, param}};
		m_PostList.Add(gachaDetail);
	}

	/// <summary>
	/// ガチャ説明通信
	/// </summary>
	private void GachaDescription()
	{
		// Sends the version of the gacha descriptions the client holds.
		long version = GachaDescriptionMaster.IsVersion();
		Dictionary<string, object> param = new Dictionary<string, object>()
		{{"version", version}};

		Dictionary<string, object> gachaDesc = new Dictionary<string, object>()
		{ {kCategory, "gacha"}, {kOperate, "gachaDescription"}, {kParams, param}};
		m_PostList.Add(gachaDesc);
	}


	/// <summary>
	/// ガチャを引く更新通信
	/// </summary>
	private void GachaSend()
	{
		// 選択してるindexからガチャボタンIDの番号を取得
		int butId = StaticGameVarbs.GachaSendButtonId;
        // The selected gacha id is copied into GachaSendAfterId when the request is queued, so
        // that value is kept for use after the draw.
        StaticGameVarbs.GachaSendAfterId = StaticGameVarbs.GachaSelectedId;

		Dictionary<string, object> paramsList = new Dictionary<string, object>()
		{{"buttonId", butId}};

		Dictionary<string, object> gachaSend = new Dictionary<string, object>()
		{ {kCategory, "gacha"}, {kOperate, "gachaSend"}, {kParams, paramsList}};
		m_PostList.Add(gachaSend);
	}



	/// <summary>
	/// ショップ更新通信
	/// </summary>
	private void ShopUpdate()
	{
        // The equipment masters are queued first, then the three enhancement tables, then
        // shopUpdate.
        EquipItemMasterUpdate();
		EnhancementMasterList();

		Dictionary<string, object> shopUpdate = new Dictionary<string, object>()
		{ {kCategory, "shop"}, {kOperate, "shopUpdate"}};
		m_PostList.Add(shopUpdate);
	}

	/// <summary>
	/// ショップを購入する通信
	/// </summary>
	private void ShopBuySend()
	{
		int shopId = StaticGameVarbs.ShopBuySendId;
		// The selected currency is sent as its integer value, alongside the shop item id.
		int select = (int)StaticGameVarbs.SelectCurrency;
		Dictionary<string, object> paramsList = new Dictionary<string, object>()
		{ {"id", shopId}, {"selectCurrencyType", select} };

		Dictionary<string, object> shopBuySend = new Dictionary<string, object>()
		{ { kCategory, "shop" }, { kOperate, "shopBuySend" }, { kParams, paramsList } };
		m_PostList.Add(shopBuySend);
	}


	/// <summary>
	/// 保有ルビー更新
	/// </summary>
	private void MyRubyUpdate()
	{
		// Takes no parameters. The same form is used by the ruby shop, store-product, warehouse
		// and service-status requests below.
		Dictionary<string, object> myRubyUpdate = new Dictionary<string, object>()
		{ {kCategory, "ruby"}, {kOperate, "myRubyUpdate"}};
		m_PostList.Add(myRubyUpdate);
	}

	/// <summary>
	/// ルビーショップ更新通信
	/// </summary>
	private void RubyShopUpdate()
	{
		Dictionary<string, object> rubyShopUpdate = new Dictionary<string, object>()
		{ {kCategory, "ruby"}, {kOperate, "rubyShopUpdate"}};
		m_PostList.Add(rubyShopUpdate);
	}


	/// <summary>
	/// IOS課金購入情報を送る通信
    /// </summary>
	private void RubyiOSProduct()
	{
        // Takes no parameters. Only the operation name tells the server this is the iOS product
        // request.
        Dictionary<string, object> iOSProduct = new Dictionary<string, object>()
		{ {kCategory, "ruby"}, {kOperate, "rubyiOSProduct"}};
		m_PostList.Add(iOSProduct);
	}

	/// <summary>
	/// android課金購入情報を送る通信
    /// </summary>
	private void RubyAndroidProduct()
	{
		Dictionary<string, object> androidProduct = new Dictionary<string, object>()
		{ {kCategory, "ruby"}, {kOperate, "rubyAndroidProduct"}};
		m_PostList.Add(androidProduct);
	}


    /// <summary>
	/// ユーザーのBirth情報を送る通信
    /// </summary>
	private void RubyUpdateUserBirth()
    {
        // Year and month come from UserBillingData and are sent as two separate integers.
        int year = StaticGameVarbs.UserBillingData.BirthYear;
        int month = StaticGameVarbs.UserBillingData.BirthMonth;

        Dictionary<string, object> paramsList = new Dictionary<string, object>()
		{{"birthYear", year}, {"birthMonth", month} };

        Dictionary<string, object> rubyUpdateUserBirth = new Dictionary<string, object>()
		{ { kCategory, "ruby" }, { kOperate, "updateUserBirth" }, { kParams, paramsList }};
		m_PostList.Add(rubyUpdateUserBirth);
    }

    /// <summary>
	/// IOS課金購入処理を開始する通信
    /// </summary>
	private void PurchaseiOSProduct()
	{
        // The receipt string is passed on exactly as stored in IOSProductData.
        string base64 = StaticGameVarbs.IOSProductData.Base64Receipt;

        // receipt部分にbase64化した情報を送る
        Dictionary<string, object> paramsList = new Dictionary<string, object>()
		{{"receipt", base64 } };

        Dictionary<string, object> productPurchase = new Dictionary<string, object>()
		{ { kCategory, "ruby" }, { kOperate,"purchaseiOSProduct" }, { kParams, paramsList } };
		m_PostList.Add(productPurchase);
	}


	/// <summary>
	/// Android課金処理を開始する通信
    /// </summary>
	private void PurchaseAndroidProduct()
    {
        // The purchase data string is passed on exactly as stored in AndroidProductData.
        string purchaseData = StaticGameVarbs.AndroidProductData.PurchaseData;

        Dictionary<string, object> paramsList = new Dictionary<string, object>()
		{{"purchaseData", purchaseData } };

        Dictionary<string, object> productPurchase = new Dictionary<string, object>()
		{ { kCategory, "ruby" }, { kOperate,"purchaseAndroidProduct" }, { kParams, paramsList } };
		m_PostList.Add(productPurchase);
    }

    /// <summary>
    /// Androidの購入ペイロードを送る通信 GPSで購入情報を識別する
    /// </summary>
	private void AndroidDeveloperPayload()
    {
        // Only the product id is sent under the purchaseAndroidDeveloperPayload operation.
        string id = StaticGameVarbs.AndroidProductData.PurchaseProductId;

        Dictionary<string, object> paramsList = new Dictionary<string, object>(){
            {"productId", id}};

        Dictionary<string, object> devPayload = new Dictionary<string, object>()
		{ { kCategory, "ruby" }, { kOperate,"purchaseAndroidDeveloperPayload" }, { kParams, paramsList } };
		m_PostList.Add(devPayload);
    }



    /// <summary>
	/// 倉庫情報更新通信
	/// </summary>
	private void WarehouseUpdate()
	{
		// Takes no parameters. Only the operation name distinguishes it.
		Dictionary<string, object> warehouseUpdate = new Dictionary<string, object>()
		{ {kCategory, "ruby"}, {kOperate, "warehouseUpdate"}};
		m_PostList.Add(warehouseUpdate);
	}

    /// <summary>
	/// 倉庫購入通信
	/// </summary>
	private void WarehouseProduct()
	{
		Dictionary<string, object> warehousePurchase = new Dictionary<string, object>()
		{ {kCategory, "ruby"}, {kOperate, "warehouseProduct"}};
		m_PostList.Add(warehousePurchase);
	}


    /// <summary>
	/// 倉庫拡張通信
	/// </summary>
	private void ExtendWarehouse()
	{
        // Sends both the expansion amount and the ruby amount to spend, both read from
        // RubyShopData.
        int expansion = StaticGameVarbs.RubyShopData.ExtendWarehouseAmount;
        int ruby = StaticGameVarbs.RubyShopData.SpendRubyForExpansion;

		Dictionary<string, object> paramsList = new Dictionary<string, object>()
		{{"amount", expansion}, {"ruby", ruby} };

		Dictionary<string, object> warehouseUpdate = new Dictionary<string, object>()
		{ {kCategory, "ruby"}, {kOperate, "extendWarehouse"}, {kParams, paramsList}};
		m_PostList.Add(warehouseUpdate);
	}



	/// <summary>
	/// デバッグ用のルビーを追加する通信 
	/// </summary>
	private void DebugAddRuby()
	{
		// The amount to add is read from DebugAddRubyNum and sent under the key ruby.
		int num = StaticGameVarbs.DebugAddRubyNum;
		Dictionary<string, object> paramsList = new Dictionary<string, object>()
		{{"ruby", num }};

		Dictionary<string, object> debug = new Dictionary<string, object>()
		{ { kCategory, "ruby" }, { kOperate, "debugAddRuby" }, { kParams, paramsList }};
		m_PostList.Add(debug);
	}



	/// <summary>
	/// バトルコンティニュー通信
	/// </summary>
	private void BattleContinue()
	{
		// Uses the user category, not quest, even though it carries the in-battle token.
		Dictionary<string, object> paramsList = new Dictionary<string, object>()
		{{"battleToken", StaticGameVarbs.InBattleToken}};

		Dictionary<string, object> puchase = new Dictionary<string, object>()
		{ { kCategory, "user" }, { kOperate, "battleContinueRuby" }, { kParams, paramsList }};
		m_PostList.Add(puchase);
	}





	/// <summary>
	/// サービスステータスの確認（毎回必ず送ってるけどエラー無ければ値も特にいらない・・）
	/// </summary>
	private void ServiceStatus()
	{
		// Takes no parameters. StageList and ResumeBattlePlay both queue it as part of their
		// batches.
		Dictionary<string, object> servicestatus = new Dictionary<string, object>()
		{ {kCategory, "system"}, {kOperate, "serviceStatus"}};
		m_PostList.Add(servicestatus);
	}



    /// <summary>
	/// PvCounterの送信
	/// </summary>
	private void PvCounter()
	{
		// Nothing is queued while CountDict is null. Otherwise the dictionary itself is used as
		// the params object, with no copy made.
		if (PvCountSetter.CountDict != null)
		{
			Dictionary<string, object> servicestatus = new Dictionary<string, object>()
			{ { kCategory, "system" }, { kOperate, "pvCounter" }, { kParams, PvCountSetter.CountDict } };
			m_PostList.Add(servicestatus);
		}
	}

    /// <summary>
    /// 起動してから送られてくる時間数を送る通信
    /// </summary>
	private void PlayTimeCounter()
	{
        // The OnePlaySec value is sent under the key SecCount.
        Dictionary<string, object> param = new Dictionary<string, object>(){{"SecCount", PlayerPreference.OnePlaySec}};

		Dictionary<string, object> playCounter = new Dictionary<string, object>()
		{{ kCategory, "system" }, { kOperate, "playTimeCounter" }, { kParams, param }}; 
        
        m_PostList.Add(playCounter);
	}


    /// <summary>
    /// スキップしたチュートリアル用ストーリーのリストを送る通信
    /// </summary>
    private void SkipTutorialStoryIdList()
    {
        // Nothing is queued while the dictionary is null. Only its keys are sent, copied into a
        // string array, and the values are not used.
        if (PvCountSetter.SkipTutoStoryIdDict != null)
        {
            string[] list = PvCountSetter.SkipTutoStoryIdDict.Keys.ToArray();

            Dictionary<string, object> param = new Dictionary<string, object>() {{ "skipStoryIds", list }};

            Dictionary<string, object> skipIds = new Dictionary<string, object>()
            {{ kCategory, "system"}, { kOperate, "skipTutorialStoryIds" }, { kParams, param }};

            m_PostList.Add(skipIds);
        }
    }


    /// <summary>
    /// キャッシュクリアの時間情報を送る通信
    /// </summary>
    private void CacheClear()
    {
        // Sends the stored cache-clear date under the key lastDate.
        Dictionary<string, object> param = new Dictionary<string, object>()
		{ {"lastDate", PlayerPreference.CacheClearDate}};

        Dictionary<string, object> cacheClear = new Dictionary<string, object>()
		{ { kCategory, "system" }, { kOperate, "cacheClear" }, { kParams, param } };
		m_PostList.Add(cacheClear);
    }







	/// <summary>
	/// スキルマスターの更新確認
	/// </summary>
	private void SkillMasterList()
	{
		// The version defaults to 0. It is read from the loaded cache when that is active, or else
		// from the stored JSON data. If neither is available, 0 is sent.
		long ver = 0;
		if (SkillMaster.IsCacheActive())
		{
			// StartDBControllerからされるマスターロード
			ver = SkillMaster.Version;
		}
		else
		{
			// StaticBatchDataControllerからほやっとされるマスターロード待ちの場合
			Dictionary<string, object> list = JsonDbFiler.Load(JsonDBID.SkillMasterData);
			if (list != null)
			{
				// The unboxing cast needs the stored version to be boxed as a long. A boxed int
				// would throw InvalidCastException.
				ver = (long)list["version"];
			}
		}
		Dictionary<string, object> param = new Dictionary<string, object>()
		{ {"version", ver} };

		// 最新のマスターバージョン情報をサーバーが返して書き換える
		Dictionary<string, object> unitMasterList = new Dictionary<string, object>()
		{ {kCategory, "master"}, {kOperate, "skillList"}, {kParams, param}};
		m_PostList.Add(unitMasterList);
	}



	/// <summary>
	/// ユニットマスターの更新確認
	/// </summary>
	private void UnitMasterList()
	{
		// Uses the same cache-then-file version lookup as the skill master check, with UnitMaster
		// and its own JSON id.
		long ver = 0;
		if (UnitMaster.IsCacheActive())
		{
			// StartDBControllerからされるマスターロード
			ver = UnitMaster.Version;
		}
		else
		{
			// StaticBatchDataControllerからほやっとされるマスターロード待ちの場合
			Dictionary<string, object> list = JsonDbFiler.Load(JsonDBID.UnitMasterData);
			if (list != null)
			{
				ver = (long)list["version"];
			}
		}
		Dictionary<string, object> param = new Dictionary<string, object>()
		{ {"version", ver} };

		// 最新のマスターバージョン情報をサーバーが返して書き換える
		Dictionary<string, object> unitMasterList = new Dictionary<string, object>()
		{ {kCategory, "master"}, {kOperate, "unitMasterList"}, {kParams, param}};
		m_PostList.Add(unitMasterList);
	}

	/// <summary>
	/// 装備（武器と防具）マスター更新通信
	/// </summary>
	private void EquipItemMasterUpdate()
	{
		
		// Queues three checks in a row: weaponMasterList, then unitMasterList, then
		// costumeMasterList through CostumeMasterList.
		long ver = 0;
		if (WeaponMaster.IsCacheActive())
		{
			// StartDBControllerからされるマスターロード
			ver = WeaponMaster.Version;
		}
		else
		{
			// StaticBatchDataControllerからほやっとされるマスターロード待ちの場合
			Dictionary<string, object> list = JsonDbFiler.Load(JsonDBID.WeaponMasterData);
			if (list != null)
			{
				ver = (long)list["version"];
			}
		}
		Dictionary<string, object> param = new Dictionary<string, object>()
		{ {"version", ver} };

		// 最新のマスターバージョン情報をサーバーが返して書き換える
		Dictionary<string, object> weaponMasterList = new Dictionary<string, object>()
		{ {kCategory, "master"}, {kOperate, "weaponMasterList"}, {kParams, param}};
		m_PostList.Add(weaponMasterList);
		

        // ver is reset so the weapon version cannot leak into the unit request when the unit cache
        // is inactive and no stored file exists.
        ver = 0;
		if (UnitMaster.IsCacheActive())
		{
			// StartDBControllerからされるマスターロード
			ver = UnitMaster.Version;
		}
		else
		{
			// StaticBatchDataControllerからほやっとされるマスターロード待ちの場合
			Dictionary<string, object> list = JsonDbFiler.Load(JsonDBID.UnitMasterData);
			if (list != null)
			{
				ver = (long)list["version"];
			}
		}
		// param and weaponMasterList are reassigned to new dictionaries here. The weapon request
		// already queued above keeps its own objects.
		param = new Dictionary<string, object>()
		{ {"version", ver} };

		// 最新のマスターバージョン情報をサーバーが返して書き換える
		weaponMasterList = new Dictionary<string, object>()
		{ {kCategory, "master"}, {kOperate, "unitMasterList"}, {kParams, param}};
		m_PostList.Add(weaponMasterList);


		// The costume check is queued last, after the weapon and unit checks.
		CostumeMasterList();
	}

	/// <summary>
	/// 衣装マスター更新通信
	/// </summary>
	private void CostumeMasterList()
	{
		// Uses the same cache-then-file version lookup, reading CostumeMaster and the costume JSON
		// data.
		long ver = 0;
		if (CostumeMaster.IsCacheActive())
		{
			// StartDBControllerからされるマスターロード
			ver = CostumeMaster.Version;
		}
		else
		{
			// StaticBatchDataControllerからほやっとされるマスターロード待ちの場合
			Dictionary<string, object> list = JsonDbFiler.Load(JsonDBID.CostumeMasterData);
			if (list != null)
			{
				ver = (long)list["version"];
			}
		}
		Dictionary<string, object> param = new Dictionary<string, object>()
		{ {"version", ver} };

		// 最新のマスターバージョン情報をサーバーが返して書き換える
		Dictionary<string, object> unitMasterList = new Dictionary<string, object>()
		{ {kCategory, "master"}, {kOperate, "costumeMasterList"}, {kParams, param}};
		m_PostList.Add(unitMasterList);
	}

	/// <summary>
	/// 強化マスター更新通信
	/// </summary>
	private void EnhancementMasterList()
	{
		// Queues three separate checks, for the level-to-experience table, the cost table and the
		// growth formula table. Each has its own cache flag and its own version.
		long ver = 0;
		if (EnhancementMaster.IsLvExpPairTableCacheActive())
		{
			// StartDBControllerからされるマスターロード
			ver = EnhancementMaster.LvExpPairTableVersion;
		}
		else
		{
			// StaticBatchDataControllerからほやっとされるマスターロード待ちの場合
			Dictionary<string, object> list = JsonDbFiler.Load(JsonDBID.EnhancementLvMasterData);
			if (list != null)
			{
				ver = (long)list["version"];
			}
		}
		Dictionary<string, object> param = new Dictionary<string, object>()
		{ {"version", ver} };

		// 最新のマスターバージョン情報をサーバーが返して書き換える
		Dictionary<string, object> enhanceLvMasterList = new Dictionary<string, object>()
		{ {kCategory, "master"}, {kOperate, "enhancementLvTable"}, {kParams, param}};
		m_PostList.Add(enhanceLvMasterList);

		// ver is reset to 0 before each table, so a version from the previous table is never sent
		// for the next one.
		ver = 0;
		if (EnhancementMaster.IsCostTableCacheActive())
		{
			// StartDBControllerからされるマスターロード
			ver = EnhancementMaster.CostTableVersion;
		}
		else
		{
			// StaticBatchDataControllerからほやっとされるマスターロード待ちの場合
			Dictionary<string, object> list = JsonDbFiler.Load(JsonDBID.EnhancementCostMasterData);
			if (list != null)
			{
				ver = (long)list["version"];
			}
		}
		param = new Dictionary<string, object>()
		{ {"version", ver} };

		// 最新のマスターバージョン情報をサーバーが返して書き換える
		Dictionary<string, object> enhanceCostMasterList = new Dictionary<string, object>()
		{ {kCategory, "master"}, {kOperate, "enhancementCostTable"}, {kParams, param}};
		m_PostList.Add(enhanceCostMasterList);

		// Same reset before the growth formula table, the last of the three.
		ver = 0;
		if (EnhancementMaster.IsGrowthFormulaTableCacheActive())
		{
			// StartDBControllerからされるマスターロード
			ver = EnhancementMaster.GrowthFormulaTableVersion;
		}
		else
		{
			// StaticBatchDataControllerからほやっとされるマスターロード待ちの場合
			Dictionary<string, object> list = JsonDbFiler.Load(JsonDBID.EnhancementGrowthFormulaData);
			if (list != null)
			{
				ver = (long)list["version"];
			}
		}
		param = new Dictionary<string, object>()
		{ { "version", ver } };

		// 最新のマスターバージョン情報をサーバーが返して書き換える
		Dictionary<string, object> beforeEnhanceMasterList = new Dictionary<string, object>()
		{ {kCategory, "master"}, {kOperate, "growthFormulaTable"}, {kParams, param}};
		m_PostList.Add(beforeEnhanceMasterList);

    }

	/// <summary>
	/// 進化素材マスター更新通信
	/// </summary>
	private void EvoMaterialsMasterUpdate()
	{
		// Uses the same cache-then-file version lookup for the evolution materials master.
		long ver = 0;
		if (EvoMaterialsMaster.IsCacheActive())
		{
			ver = EvoMaterialsMaster.Version;
		}
		else
		{
			// StaticBatchDataControllerからほやっとされるマスターロード待ちの場合
			Dictionary<string, object> list = JsonDbFiler.Load(JsonDBID.EvoMaterialsMasterData);
			if (list != null)
			{
				ver = (long)list["version"];
			}
		}
		Dictionary<string, object> param = new Dictionary<string, object>()
        { {"version", ver} };

		// 最新のマスターバージョン情報をサーバーが返して書き換える
		Dictionary<string, object> evoMaterials = new Dictionary<string, object>()
		{ {kCategory, "master"}, {kOperate, "evoMaterials"}, {kParams, param}};
		m_PostList.Add(evoMaterials);
	}

	/// <summary>
	/// ミッションマスター更新通信
	/// </summary>
	private void MissionMasterList()
	{
		// Unlike the masters above, the version comes straight from MissionMaster.IsVersion, with
		// no JSON file fallback in this method.
		Dictionary<string, object> param = new Dictionary<string, object>()
		{{"version", MissionMaster.IsVersion()}};

		// 最新のマスターバージョン情報をサーバーが返して書き換える
		Dictionary<string, object> missionMasterList = new Dictionary<string, object>()
		{ {kCategory, "master"}, {kOperate, "missionMasterList"}, {kParams, param}};
		m_PostList.Add(missionMasterList);
		
	}



	/// <summary>
	/// PVPのランクマスター情報更新
	/// </summary>
	private void PvPBattleRankMasterList()
	{
		// Takes the version directly from PvP.BattleRankMaster.IsVersion.
		Dictionary<string, object> param = new Dictionary<string, object>()
		{{"version", PvP.BattleRankMaster.IsVersion()}};

		// 最新のマスターバージョン情報をサーバーが返して書き換える
		Dictionary<string, object> pvpAllRankList = new Dictionary<string, object>()
		{ {kCategory, "master"}, {kOperate, "pvpAllRankList"}, {kParams, param}};
		m_PostList.Add(pvpAllRankList);
	}

    /// <summary>
	/// マップリスト(データベースなので追加変更することはできません)
	/// </summary>
	private void MapMasterList()
	{
		// Takes the version directly from MapListMaster.IsVersion. QuestCharaList queues this only
		// for MultiPvp.
		Dictionary<string, object> param = new Dictionary<string, object>()
		{{"version", MapListMaster.IsVersion()}};

		// 最新のマスターバージョン情報をサーバーが返して書き換える
		Dictionary<string, object> mapMasterList = new Dictionary<string, object>()
		{ {kCategory, "master"}, {kOperate, "mapList"}, {kParams, param}};
		m_PostList.Add(mapMasterList);   
	}


    /// <summary>
    /// PVPで選ぶマップリストを送る通信
    /// </summary>
    private void PvpSelectMapList()
    {
        // Takes no parameters and is the only request here that uses the pvp category.
        Dictionary<string, object> mapList = new Dictionary<string, object>()
		{ { kCategory, "pvp" }, { kOperate, "pvpSelectMapList" } };
		m_PostList.Add(mapList);
    }
}
