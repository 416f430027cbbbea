/*
 * Handles server replies for the home screen and for the login bonus, mailbox and mission screens
 * that open from it. Every handler first checks IsErrorParams; on error it shows a message,
 * notifies the current scene if it is one it knows, and returns. On success it parses the JsonNode
 * into static fields on StaticGameVarbs, then looks up the current scene by its object's name and
 * calls the matching scene method. The mail state handler reads and updates the dictionaries built
 * by the mail fetch handler, and the mission reward handler moves entries between lists built by
 * the mission list handler, so each of those fetches must have succeeded first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;


/// <summary>
/// ネットワークマネージャー.
/// ネットワーク通信などに使用
/// </summary>
public partial class ServerConnectManager : IToolboxSingleton
{
#region -- Response処理 --
/*** TYPE_ID : 1 SceneHome ***/

    /// <summary>
    /// ホーム画面の情報更新の返信受信
    /// end point :: /home/update
    /// </summary>
    void UpdateHomeResponse (ReqID reqId, JsonNode Params)
    {
        // On failure the castle status is set to null, so no later code works from stale castle
        // data. Each scene then gets its own recovery step, and the error message is shown last.
        if (IsErrorParams (Params)) {	// GameErrorの場合リトライメッセージを表示後エラー処理
            StaticGameVarbs.HomeCastleStatus = null;

            // The chance time branch shows a retry message bound to the reqId, sends the scene
            // home, and returns early, so ShowErrorMessage at the end is not also shown.
            if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneChanceTime") {
                ShowErrorRetryMessage (reqId, Params);
                SceneBase Scene = Toolbox.Get<SceneManager>().CurrentScene;
                Scene.SceneBackHomeError();
                return;

            } else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneTitle") {
                SceneTitle Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneTitle;
                // The success path near the end of this method makes the same SceneChange call
                // with true; here false is passed after the failure.
                Scene.SceneChange(false, "SceneLoadResource");

            } else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiBattle") {
                SceneMultiBattle Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
                // A multi battle that is waiting on this update is ended with BattleJudge.Lose
                // instead of being sent home.
                Scene.SceneChange(BattleJudge.Lose, false);

            } else {
                SceneBase Scene = Toolbox.Get<SceneManager>().CurrentScene;
                Scene.SceneBackHomeError();
            }

            ShowErrorMessage (Params);
            return;
        }
		
        // Only the FirstUpdateHome request sets IsTitleToHome; this method never sets it back to
        // false.
        if (reqId == ReqID.FirstUpdateHome)
            StaticGameVarbs.IsTitleToHome = true;
			
        // Any successful update clears the first-user preference, whichever reqId was sent.
        PlayerPreference.FirstUser = false;	// 初回プレイかどうか
		
        // ホーム城ステータス情報
        StaticGameVarbs.HomeCastleStatus = new HomeCastleData();
				
        // The four castle values come from the nested "castle" object. The numeric ones arrive as
        // long and are cast to int.
        StaticGameVarbs.HomeCastleStatus.ModelId = Params["castle"]["modelId"].Get<string>();	// モデルID
        StaticGameVarbs.HomeCastleStatus.Level = (int)Params["castle"]["lv"].Get<long>();	// 城レベル
        StaticGameVarbs.HomeCastleStatus.Hp = (int)Params["castle"]["hp"].Get<long>();	// 城HP
        StaticGameVarbs.HomeCastleStatus.Defence = (int)Params["castle"]["def"].Get<long>();	// 城守備力

        // ホーム城利用キャラ一覧
        StaticGameVarbs.CharacterList = new List<CharaStatusData>();

        // ホーム城情報一覧（Json配列で送られてくる）
        int homeCastleCount = Params["characters"].Count;

        // CharacterList was just replaced, so characters from earlier updates are dropped and the
        // list follows the server's array order exactly.
        for (int i = 0; i < homeCastleCount; i++) {
            CharaStatusData charaData = new CharaStatusData();
            charaData.Chara = new CharacterData(); // キャラ
            charaData.Chara.Id = (int)Params["characters"][i]["Id"].Get<long>();
            charaData.Chara.Name = Params["characters"][i]["name"].Get<string>();
            charaData.Chara.ModelId = Params["characters"][i]["modelId"].Get<string>();
            // Icon names are built by adding a suffix to the model id, so a modelId of "c001"
            // gives the icon "c001_icn". The costume icon below follows the same rule.
            charaData.Chara.IconName = charaData.Chara.ModelId + "_icn";

            charaData.Costume = new CostumeData();
            charaData.Costume.ModelId = Params["characters"][i]["cosModelId"].Get<string>(); // コスチューム
            charaData.Costume.IconId = charaData.Costume.ModelId + "_icn";

            StaticGameVarbs.CharacterList.Add(charaData); // リスト追加
        }

        // ==============================
        // 城の更新情報をセッティング
        if (StaticGameVarbs.PlayerUserStatus != null) {
            // These two fields are written only when PlayerUserStatus already exists. Otherwise
            // postUnreadCount and chanceTimeRight from the response are ignored.
            StaticGameVarbs.PlayerUserStatus.PostUnreadCount = (int)Params["postUnreadCount"].Get<long>();
            // Any nonzero value counts as true, so 2 and 1 both grant the chance time right and
            // only 0 clears it.
            StaticGameVarbs.PlayerUserStatus.ChanceTimeRight = Params["chanceTimeRight"].Get<long>() != 0 ? true : false;
			
            // フラグがOFFであれば、ChanceTime情報をDestroy
            if (!StaticGameVarbs.PlayerUserStatus.ChanceTimeRight)
                StaticGameVarbs.ChanceTime = null;
        }

        // ==============================
        // 更新時間を格納（ＤＢにあるニュースの時間をみて、アプリ更新で入ってきたニュースかどうかを判断するため）
        string updateTime = Params["infoUpdateDate"].Get<string>();
        // An empty or unparsable infoUpdateDate leaves UpdateNewsTime at its previous value
        // instead of resetting it. DateTime.TryParse reads the string using the current culture.
        DateTime newTime;
        if (!string.IsNullOrEmpty(updateTime)) {
            if (DateTime.TryParse(updateTime, out newTime))
                StaticGameVarbs.UpdateNewsTime = newTime;
        }
        
        // ==============================
        // ボイステーブルを使用するリストを作成
        StaticGameVarbs.HomeVoiceList = new List<HomeVoiceData>();
        // The voice list is rebuilt on every update. Weight and timeZone are stored exactly as the
        // server sends them.
        int homeVoiceCount = Params["voices"].Count;
        for (int i = 0; i < homeVoiceCount; i++) {
            HomeVoiceData homeVoiceData = new HomeVoiceData();
            homeVoiceData.BankFormatName = Params["voices"][i]["bankFormat"].Get<string>();
            homeVoiceData.Weight = (int)Params["voices"][i]["weight"].Get<long>();
            homeVoiceData.TimeZone = (int)Params["voices"][i]["timeZone"].Get<long>();
            StaticGameVarbs.HomeVoiceList.Add(homeVoiceData);
        }

        // ==============================
        // Home画面で使われるアセットバンドルを列挙
        StaticGameVarbs.homeBundleNameList = new Dictionary<string, int>();
			
        // 背景の追加
        StaticGameVarbs.homeBundleNameList[StaticGameVarbs.HomeCastleStatus.ModelId] = 1;

        // 城の必要パーツを列挙
        Dictionary<string, int> castleBundleNameList = Toolbox.Get<ModelCreator>().GetCastleObjectBundleNames(BattleSide.Player, StaticGameVarbs.HomeCastleStatus.Level, StaticGameVarbs.HomeCastleStatus.ModelId);
        // homeBundleNameList works as a set of bundle names, and every value written is 1. The
        // castle model id was added first, then the castle parts are merged in. IsCastleChange is
        // reset only after the bundles have been recomputed.
        StaticGameVarbs.MergedBundleNameList(ref StaticGameVarbs.homeBundleNameList, castleBundleNameList);
        StaticGameVarbs.IsCastleChange = false;
			
        // 影
        StaticGameVarbs.homeBundleNameList["shadow"] = 1;
			
        // キャラクターの追加
        for (int i = 0; i < homeCastleCount; i++) {
            // This second pass uses homeCastleCount and CharacterList from the loop above. The
            // indices line up because that list was filled from the same count in the same order.
            string charaModelId = StaticGameVarbs.CharacterList[i].Chara.ModelId;
            string costumeModelId = StaticGameVarbs.CharacterList[i].Costume.ModelId;
            string weaponModelId = string.Empty;
            string iconName = StaticGameVarbs.CharacterList[i].Chara.IconName;	// 先にアイコンは追加
            // The character icon goes into the set before the model parts, and the weapon model id
            // is passed as an empty string.
            StaticGameVarbs.homeBundleNameList[iconName] = 1;

            // キャラクター必要パーツを列挙
            castleBundleNameList = Toolbox.Get<ModelCreator>().GetCharacterBundleNames(charaModelId, costumeModelId, weaponModelId, LoadAnimType.HomeAllIdle, string.Empty, IdleAnimType.None);
            // The castleBundleNameList variable is reused here to hold each character's parts
            // before they are merged into the home set.
            StaticGameVarbs.MergedBundleNameList(ref StaticGameVarbs.homeBundleNameList, castleBundleNameList);
        }

        // エフェクトの追加パーツを列挙
        StaticGameVarbs.AddEffectList = SceneHome.GetHomeEffectList();
        // The effect list is also kept in AddEffectList, so the same names stay available after
        // the merge.
        StaticGameVarbs.MergedBundleNameList(ref StaticGameVarbs.homeBundleNameList, StaticGameVarbs.AddEffectList);

        // Home画面切り替え
        if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneTitle") {
            SceneTitle Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneTitle;
            // From the title, a successful update moves on to SceneLoadResource, passing true.
            Scene.SceneChange (true, "SceneLoadResource");

        } else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome") {
            SceneHome Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
            // If the player is already on the home scene, it reloads its status in place instead
            // of changing scene.
            Scene.SceneStatusReload ();

        } else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSelectStage") {
            SceneSelectStage Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectStage;
            Scene.SceneBackHome ();

        } else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "ScenePrologue") {
            ScenePrologue Scene = Toolbox.Get<SceneManager>().CurrentScene as ScenePrologue;
            Scene.SceneGoToHome ();

        } else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneGacha") {
            SceneGacha Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneGacha;
			// チュートリアル演出中はSceneBackHomeする
			if (Tutorial.isEnd && !Tutorial.isViewer) {
				Scene.SceneBackHome ();
			} else {
				Scene.SceneGoToHome ();
			}

        
        } else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiParticipation") {
            SceneMultiParticipation Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiParticipation;
            Scene.SceneBackHome();

        } else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSingleBattle") {
			// The single battle and multi battle branches also test the type with is, so if the
			// named object holds another scene class, nothing is called.
			if (Toolbox.Get<SceneManager>().CurrentScene is SceneSingleBattle) {
	            SceneSingleBattle Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneSingleBattle;
	            Scene.SceneBackHome();
			}

        } else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiBattle") {
            if (Toolbox.Get<SceneManager>().CurrentScene is SceneMultiBattle) {
	            SceneMultiBattle Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
	            Scene.SceneBackHome ();
			}

        } else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiRoomLastConfirmation") {
            SceneMultiRoomLastConfirmation Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiRoomLastConfirmation;
            Scene.SceneBackHome();

        } else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneResult") {
            SceneResult Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneResult;
            Scene.SceneBackHome();

        } else {
       		// Any scene not named above falls back to the base SceneBackHome.
       		Toolbox.Get<SceneManager>().CurrentScene.SceneBackHome();
        }
    }
#endregion

#region -- TYPE_ID : 2 SceneHome:report 0Reward --
	/// <summary>
	/// ログインボーナス情報取得の返信受信
	/// end point :: /loginBonus/get
	/// end point :: 3_28  login/report～
	/// </summary>
	void LoginBonusResponse(ReqID reqId, JsonNode Params)
	{
		// Only SceneMenu is told about the failure, with false; other scenes get just the message.
		if (IsErrorParams (Params))
		{	// GameErrorの場合リトライメッセージを表示後エラー処理
			ShowErrorMessage(Params);

            // SceneMenuチェック
            if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMenu")
            {
                SceneMenu Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneMenu;
                Scene.ResponsedLoginBonus(false);
            }
			return;
		}

		// An empty response object changes no stored data and notifies no scene.
		if (Params.Count > 0)
		{
			// The bundle name set is shared by all three reward loops through CreateItemFormat.
			// After this response it holds entries for the daytime, night and next rewards
			// together.
			StaticGameVarbs.ItemBundleNameList = new Dictionary<string, int>();


			// データ格納
			StaticGameVarbs.MyLoginBonusData = new LoginBonusData();
			
			
			// 新対応ログインボーナス対応　表示するかどうか判定 表示する = 得る
			// 0:取得なし   1:取得
			// 取得の場合、昼報酬、夜報酬を用意する
			// 取得なしの場合は、昼、夜ともにList格納しないまま返す

			// どの種類のログインボーナスなのか。
			// 1:ログインボーナス 2:記念ボーナス 3:特別ボーナス
			StaticGameVarbs.MyLoginBonusData.OpenMode = (LoginBonusData.Mode)(int)Params["mode"].Get<long>();

			// サーバーが推奨しているログインボーナスの種類（SceneMenuで使っている）
			// 1:通常ログインボーナス 2:記念ボーナス 3:特別ボーナス
			StaticGameVarbs.MyLoginBonusData.InType = (InType)(int)Params["inType"].Get<long>();

			// 昼
			StaticGameVarbs.MyLoginBonusData.DaytimeList = new List<ItemData>();
			// 昼の報酬　Json配列で送られてくる
			int count = Params["inDaytime"].Count;
			// Each daytime entry is built the same way: type, Id and state are cast from long,
			// then the item's json node and the shared bundle set are passed to CreateItemFormat.
			for (int i = 0; i < count; i++)
			{
				JsonNode json = Params["inDaytime"][i];
				ItemData itemData = new ItemData();
				// アイテムデータを作成する
				itemData.Type =  (ItemType)(int)json["type"].Get<long>(); // アイテム種類

				itemData.Id = (int)json["Id"].Get<long>(); // アイテムID
				// とってない場合は表示しないけど。とるかのステータス
				// 0:redeem 1:取得
				itemData.LoginBonusState = (ItemData.LoginBnsState)(int)json["state"].Get<long>(); 
				
				// CreateItemFormat receives the raw json node of this reward, so fields beyond
				// type, Id and state are read from the same node.
				itemData.CreateItemFormat(json, StaticGameVarbs.ItemBundleNameList);
				
				// 報酬リストに詰め込む
				StaticGameVarbs.MyLoginBonusData.DaytimeList.Add(itemData);
			}
			
			// 夜
			StaticGameVarbs.MyLoginBonusData.NightList = new List<ItemData>();
			// 夜の報酬　Json配列で送られてくる
			count = Params["inNight"].Count;
			// The night rewards follow the daytime loop step for step, reusing the count variable.
			for (int i = 0; i < count; i++)
			{
				JsonNode json = Params["inNight"][i];
				ItemData itemData = new ItemData();
				// アイテムデータを作成する
				itemData.Type =  (ItemType)(int)json["type"].Get<long>(); // アイテム種類

				itemData.Id = (int)json["Id"].Get<long>(); // アイテムID
				// とってない場合は表示しないけど。とるかのステータス
				// 0:redeem 1:取得
				itemData.LoginBonusState = (ItemData.LoginBnsState)(int)json["state"].Get<long>(); 
				
				itemData.CreateItemFormat(json, StaticGameVarbs.ItemBundleNameList);
				
				// 報酬リストに詰め込む
				StaticGameVarbs.MyLoginBonusData.NightList.Add(itemData);
			}
			
			// 次の報酬
			StaticGameVarbs.MyLoginBonusData.NextList = new List<ItemData>();
			// 次の報酬　Json配列で送られてくる
			count = Params["nextItemList"].Count;
			// The next rewards are parsed with the same steps into their own list.
			for (int i = 0; i < count; i++)
			{
				JsonNode json = Params["nextItemList"][i];
				ItemData itemData = new ItemData();
				// アイテムデータを作成する
				itemData.Type =  (ItemType)(int)json["type"].Get<long>(); // アイテム種類

				itemData.Id = (int)json["Id"].Get<long>(); // アイテムID
				// とってない場合は表示しないけど。とるかのステータス
				// 0:redeem 1:取得
				itemData.LoginBonusState = (ItemData.LoginBnsState)(int)json["state"].Get<long>(); 
				
				itemData.CreateItemFormat(json, StaticGameVarbs.ItemBundleNameList);
				
				// 報酬リストに詰め込む
				StaticGameVarbs.MyLoginBonusData.NextList.Add(itemData);
			}
			
			// この生成したいNextLoginBonusDateをひょうじするかどうかで、メニューに
			// new マーク出してるので、値の格納だけはしっかりしとく
			// 表示するしないにかかわらず、Nextデータを持っておく形で
			// DTをも持つ
			PlayerPreference.NextLoginBonusDate = Params["nextDate"].Get<string>();

			// 有効期限
			JsonNode timeLimitJson = Params["expirationDate"];
			// Both expiration values are stored as the server's strings and are not parsed into
			// dates.
			StaticGameVarbs.MyLoginBonusData.DaytimeExpirationDate = timeLimitJson["daytime"].Get<string>();
			StaticGameVarbs.MyLoginBonusData.NightExpirationDate = timeLimitJson["night"].Get<string>();
			// 最終日かどうか
			StaticGameVarbs.MyLoginBonusData.IsLastGet = Params["lastGetFlag"].Get<long>() != 0 ? true : false;
			
			// アニメーション表示時に使われるログインボーナスデータを生成
			if (StaticGameVarbs.MyLoginBonusData.OpenMode == LoginBonusData.Mode.GetOrder) 
			{
				// The animation copy is made through the copy constructor only in GetOrder mode.
				// In other modes GetShowLoginBnsData keeps whatever value it had before.
				StaticGameVarbs.GetShowLoginBnsData = new LoginBonusData(StaticGameVarbs.MyLoginBonusData);
			}
			
			// The log line joins the mode, the inType and the next date read from the response.
			NetworkConsole.Log("Mode." + StaticGameVarbs.MyLoginBonusData.OpenMode + " LoginBonus: Type=" + StaticGameVarbs.MyLoginBonusData.InType + " (NextDate=" + PlayerPreference.NextLoginBonusDate + ")", true);
			
			
			// ここでロジック
			if (reqId == ReqID.LoginBonus && Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMenu")
			{
				// Scenes are notified only for ReqID.LoginBonus. For other reqIds the data is
				// stored silently.
				SceneMenu Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneMenu;
				Scene.ResponsedLoginBonus(true);
			}
            else if (reqId == ReqID.LoginBonus && Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome")
            {
                SceneHome Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
                Scene.SceneStatusReload();
            }
		}
	}

#endregion
#region -- TYPE_ID : 3 SceneHome:BasicButton:gift --
	/// <summary>
	/// ポスト情報取得の返信受信
	/// end point :: /post/update
	/// end point :: 3_26  gift/get - /gift/retire
	/// </summary>
	void PostUpdateResponse(ReqID reqId, JsonNode Params)
	{
		// On failure the home scene gets ResponsedError, so it can recover instead of moving to
		// the mail scene.
		if (IsErrorParams (Params))
		{	// GameErrorの場合リトライメッセージを表示後エラー処理
			ShowErrorMessage(Params);

			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome")
			{
				SceneHome Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
				Scene.ResponsedError();
			}
			return;
		}

		// The type of the sent request decides whether the mail store is rebuilt or appended to;
		// only Both (a fetch from the first page) discards earlier pages.
		PostData.Type sendGetType = StaticGameVarbs.SendGetType;
		// 新規取得時は初期化
		if (sendGetType == PostData.Type.Both) {
			// For the other request types, the fields below are written into the existing
			// MyPostData. That object must therefore already exist from an earlier Type.Both
			// fetch.
			StaticGameVarbs.MyPostData = new PostData();
		}
		// 受取上限数
		StaticGameVarbs.MyPostData.MailCapacity = (int)Params["mailCapacity"].Get<long>();
		
		// お気に入り登録上限数
		StaticGameVarbs.MyPostData.ProtectMax = (int)Params["protectMax"].Get<long>();
		
		// プレゼントBOXにたまる十分条件
		StaticGameVarbs.MyPostData.UnreceiveLimit = (int)Params["unreceiveLimit"].Get<long>();
		
		// 既に取得しているプレゼントの閾値
		StaticGameVarbs.MyPostData.ResponsedReceiveCnt = (int)Params["responsedReceiveCnt"].Get<long>();
		
		// The bundle set is reset on every page. After a paged append it names only the gifts from
		// this page, not from earlier ones.
		StaticGameVarbs.ItemBundleNameList = new Dictionary<string, int>();
		
		// 未受取プレゼント（新）
		if (Params["unReceive"].Get<object>() != null || Params["unReceive"].Count > 0)
		{
			// Without Type.Both the dictionary is kept, so mails with a known Id are overwritten
			// and new ones are added. If an Id repeats within one array, the last entry wins.
			if (sendGetType == PostData.Type.Both) {
				StaticGameVarbs.MyPostData.UnreceivedDict = new Dictionary<int, MailData>();
			}
			// JSONの配列数を取得
			int size = Params["unReceive"].Count;
			for (int i = 0; i < size; i++)
			{
				
				// 正確にはJsonNodeのDictionary<string,JsonNode>型で格納されてきている  ( value == JsonNode )
				JsonNode json = Params["unReceive"][i];
				// MailDataを生成
				MailData mailData = new MailData();
				mailData.Id = (int)json["Id"].Get<long>();
				mailData.ReadState = (MailData.State)(int)json["state"].Get<long>();
				mailData.Protected = json["protect"].Get<long>() == 0 ? false : true;
				mailData.Title = json["title"].Get<string>();
				mailData.Detail = json["detail"].Get<string>();
				mailData.DeliveryDate = json["deliveryDate"].Get<string>();
				mailData.LimitDate = json["limit"].Get<string>();
				// A gift item is attached only when the gift node has entries; otherwise GiftItem
				// keeps the value MailData starts with.
				if (json["gift"].Count > 0)
				{
					ItemData giftItem = new ItemData();
					giftItem.Id = (int)json["gift"]["Id"].Get<long>();
					giftItem.Type = (ItemType)(int)json["gift"]["type"].Get<long>();
					giftItem.CreateItemFormat(json["gift"], StaticGameVarbs.ItemBundleNameList);
					mailData.GiftItem = giftItem;
				}

				// 辞書に格納
				StaticGameVarbs.MyPostData.UnreceivedDict[mailData.Id] = mailData;
			}
			// The unread count covers the whole dictionary, earlier pages included. For example,
			// three mails in the Unread state out of five stored gives 3. It is written to
			// PlayerUserStatus without a null check.
			int unreadCount = 0;
			foreach (int mailId in StaticGameVarbs.MyPostData.UnreceivedDict.Keys)
			{
				if (StaticGameVarbs.MyPostData.UnreceivedDict[mailId].ReadState == MailData.State.Unread)
					unreadCount++;
			}
			// 未読数
			StaticGameVarbs.PlayerUserStatus.PostUnreadCount = unreadCount;
		}
		
		// 受取済み（新）
		if (Params["received"].Get<object>() != null || Params["received"].Count > 0)
		{
			// The received dictionary follows the same rule: it is rebuilt only for Both and
			// merged by Id otherwise.
			if (sendGetType == PostData.Type.Both) {
				StaticGameVarbs.MyPostData.ReceivedDict = new Dictionary<int, MailData>();
			}
			// JSONの配列数を取得
			int size = Params["received"].Count;
			for (int i = 0; i < size; i++)
			{
				// 正確にはJsonNodeのDictionary<string,JsonNode>型で格納されてきている  ( value == JsonNode )
				JsonNode json = Params["received"][i];
				// MailDataを生成
				MailData mailData = new MailData();
				mailData.Id = (int)json["Id"].Get<long>();
				mailData.ReadState = (MailData.State)(int)json["state"].Get<long>();
				mailData.Protected = json["protect"].Get<long>() == 0 ? false : true;
				mailData.Title = json["title"].Get<string>();
				mailData.Detail = json["detail"].Get<string>();
				mailData.DeliveryDate = json["deliveryDate"].Get<string>();
				mailData.LimitDate = json["limit"].Get<string>();

				if (json["gift"].Count > 0)
				{
					ItemData giftItem = new ItemData();
					giftItem.Id = (int)json["gift"]["Id"].Get<long>();
					giftItem.Type = (ItemType)(int)json["gift"]["type"].Get<long>();
					giftItem.CreateItemFormat(json["gift"], StaticGameVarbs.ItemBundleNameList);
					mailData.GiftItem = giftItem;
				}

				// 辞書に格納
				StaticGameVarbs.MyPostData.ReceivedDict[mailData.Id] = mailData;
			}
			// 取得済み最終十分数
			StaticGameVarbs.MyPostData.ReceivedEnd = (int)Params["receivedEnd"].Get<long>();
		}

		// From home, the mail scene is opened. Inside ScenePost only a Received-type fetch
		// triggers a callback, so other types update the data without notifying the scene.
		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome")
		{
			SceneHome Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
			Scene.SceneChange("ScenePost");
		}
		else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "ScenePost")
		{
			ScenePost Scene = Toolbox.Get<SceneManager>().CurrentScene as ScenePost;
			if (sendGetType == PostData.Type.Received) {
				Scene.ResponsedPrevMails(true);	// 先頭10個（取得済み配列より取得）
			}
		}
		
	}

	/// <summary>
	/// ポスト既読　受取登録削除　保護登録等情報の返信受信
	/// end point :: /post/update
	/// end point :: 3_27  gift/read/register
	/// </summary>
	void PostChangeMailStateResponse(ReqID reqId, JsonNode Params)
	{
		// Which failure callback runs depends on the order type sent with the request, as recorded
		// in SendOrderState.
		if (IsErrorParams (Params))
		{	// GameErrorの場合リトライメッセージを表示後エラー処理
			ShowErrorMessage(Params);

			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "ScenePost")
			{
				ScenePost Scene = Toolbox.Get<SceneManager>().CurrentScene as ScenePost;
				if (StaticGameVarbs.SendOrderState == PostData.OrderType.Received)	// 未受け取りリスト
					Scene.ResponsedReciveMailGift(false);
				else
					Scene.ResponsedUpdateMailState();	// 未受取下部タブ部分の挙動として反映
			}
			return;
		}
		
		// 返信成功  [orderType idList]  const.js MailOrder
		System.Collections.IDictionary ParamList = Params.Get<System.Collections.IDictionary>();
		// 返送されるのは1~3個の"キー"のはず。送られてくる文字列は、様々　JS PostPresenter.updateMail参照
		// キー名は依頼時に送ったORDER指定文字列を取る. 値はそのリクエストの処理対象が配列で渡され,後処理される

		foreach (string orderType in ParamList.Keys)
		{
			// Each key of the response object is tried as an integer. A numeric key such as "2" is
			// read as an OrderType value, and the value under it is an array of ids.
			int testID = 0;
			if (int.TryParse(orderType, out testID)) {
				// Each id in the array is processed under the same order type; the key is parsed
				// again with int.Parse for the switch.
				for (int i = 0; i < Params[orderType].Count; i++)
				{	// 受信した変更対象IDリスト処理
					int id = (int)Params[orderType][i].Get<long>();
					// 該当要素を探して処理
					switch ((PostData.OrderType)int.Parse(orderType))
					{
					case PostData.OrderType.Read:		// 開封確認結果
						// The id must already be in UnreceivedDict, because a missing key makes
						// the Dictionary indexer throw KeyNotFoundException.
						StaticGameVarbs.MyPostData.UnreceivedDict[id].ReadState = MailData.State.Readed;	// 状態変更
						StaticGameVarbs.SendReadIdList = null;		// 後始末
						break;
					
					case PostData.OrderType.Received:	// 受取確認結果
						// Confirmed ids pile up in a list that is created on first use. Removing
						// them from SendReciveIdList leaves only the ids the server did not
						// confirm.
						if (StaticGameVarbs.ResponsedReceivedIdList == null)
							StaticGameVarbs.ResponsedReceivedIdList = new List<int>();
						StaticGameVarbs.ResponsedReceivedIdList.Add(id);
						StaticGameVarbs.SendReciveIdList.Remove(id);	// 残りリクエスト対象より削除
						break;
					
					case PostData.OrderType.Protect:	// 保護変更確認結果
						// XOR with true flips the flag, so each confirmed id toggles protection.
						// For example, false becomes true, and a second confirmation makes it
						// false again.
						StaticGameVarbs.MyPostData.ReceivedDict[id].Protected ^= true;
						StaticGameVarbs.SendProtectIdList = null;
						break;
					
					case PostData.OrderType.Remove:		// 削除確認結果
						// Dictionary.Remove returns false for an id that is not stored and does
						// not throw.
						StaticGameVarbs.MyPostData.ReceivedDict.Remove(id);
						StaticGameVarbs.SendRemoveIdList = null;
						break;
					}
				}
			}
			else {
				// 受信したId指定 と 受信箱limit超えIdリスト処理
				for (int i = 0; i < Params[orderType].Count; i++)
				{
					// Ids under a non-numeric key go into ResponsedLimitOverIdList, which is
					// created on first use. This method never clears that list.
					int id = (int)Params[orderType][i].Get<long>();
					// 受信箱超過時は、返信受け取ってもローカル格納できないIdが入る
					if (StaticGameVarbs.ResponsedLimitOverIdList == null)
						StaticGameVarbs.ResponsedLimitOverIdList = new List<int>();
					StaticGameVarbs.ResponsedLimitOverIdList.Add(id);
				}
			}
		}

// 求むトリガー　処理
		StaticGameVarbs.PlayerUserStatus.AddRuby = 0;
		// Both reward counters are zeroed here, whatever the order type was.
		StaticGameVarbs.PlayerUserStatus.AddGold = 0;

		// The scene callbacks and the unread recount below run only while ScenePost is current.
		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "ScenePost")
		{
			ScenePost Scene = Toolbox.Get<SceneManager>().CurrentScene as ScenePost;
			if (StaticGameVarbs.SendOrderState == PostData.OrderType.Received)
			{
				int[] param = null;
				// 受取リクエストのみ、空なら処理しない
				if (StaticGameVarbs.SendReciveIdList.Count > 0)
				{
					// After the removals in the Received case, param holds only ids that were
					// requested but not confirmed. If none remain, null is passed.
					param = StaticGameVarbs.SendReciveIdList.ToArray(); // 受取リクエストのあったID群を送る
				}

				// 受取超過（10個ずつしか受取できない、受信箱のマックス枠があるので、くるくるまわして）idにより、受取可能なのにリクエストだしてしまって、受け取れなかったやつが入る.
				StaticGameVarbs.RecivedMailLimitedList = new HashSet<int>();

				// The limited set is recreated for every Received response. It is filled only when
				// receiveBoxLimited is present, so otherwise it stays empty.
				if (Params["receiveBoxLimited"].Get<object>() != null)
				{
					int recivedMailLimit = Params["receiveBoxLimited"].Count;
					for (int i = 0; i < recivedMailLimit; i++)
					{
						int id = (int)Params["receiveBoxLimited"][i].Get<long>();
						StaticGameVarbs.RecivedMailLimitedList.Add(id);
					}
				}

				Scene.ResponsedReciveMailGift(true, param);
				// SendReciveIdList is set to null only after the callback, so the scene can still
				// read it during ResponsedReciveMailGift.
				StaticGameVarbs.SendReciveIdList = null;
			}
			else
			{
				Scene.ResponsedUpdateMailState();
			}
			
			// 未読削減
			int unreadCount = 0;
			// The unread count is recomputed over every unreceived mail after the Read updates
			// above, so opened mails no longer count.
			foreach (int mailId in StaticGameVarbs.MyPostData.UnreceivedDict.Keys)
			{
				if (StaticGameVarbs.MyPostData.UnreceivedDict[mailId].ReadState == MailData.State.Unread)
					unreadCount++;
			}

			StaticGameVarbs.PlayerUserStatus.PostUnreadCount = unreadCount;
		}
	}
#endregion 
#region -- TYPE_ID : 4 SceneHome:BasicButton:mission --
	/// <summary>
	/// ミッション情報取得の返信受信
	/// end point :: /mission/update
	/// end point :: /3_25 mission/get/list
	/// </summary>
	void MissionUpdateResponse(ReqID reqId, JsonNode Params)
	{
		// On failure the home scene gets ResponsedError and the mission scene is not opened.
		if (IsErrorParams (Params))
		{	// GameErrorの場合リトライメッセージを表示後エラー処理
			ShowErrorMessage(Params);
			
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome")
			{
				SceneHome Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
				Scene.ResponsedError();
			}
			return;
		}
		
		// ミッション格納リストを生成
		StaticGameVarbs.MyMissionList = new MissionList();

		// MyMissionList is replaced on every fetch. A list missing from the response is left as
		// the new MissionList holds it, not as the previous fetch held it.
		StaticGameVarbs.ItemBundleNameList = new Dictionary<string, int>();
		// 受け取り可能リスト
		if (Params["limited"].Get<object>() != null || Params["limited"].Count > 0)
		{
			StaticGameVarbs.MyMissionList.LimitedList = new List<MissionData>();
			// JSONの配列数を取得
			int size = Params["limited"].Count;
			for (int i = 0; i < size; i++)
			{
				
				// 正確にはJsonNodeのDictionary<string,JsonNode>型で格納されてきている  ( value == JsonNode )
				JsonNode json = Params["limited"][i];
				// MissionDataを生成
				MissionData missionData = MissionMaster.GetMissionData((int)json["Id"].Get<long>());
				// Each mission starts from the master data for its Id, and the progress fields
				// from the response are then written onto that object.
				missionData.UniqueId = (int)json["uniqueId"].Get<long>();
				missionData.ProgressNow = (int)json["progressNow"].Get<long>();
				missionData.ProgressType = json["progressType"].Get<long>() == 0 ? false : true;
				missionData.State = (MissionState)(int)json["state"].Get<long>();
				missionData.ForTime = json["forTime"].Get<string>();
				missionData.ForReceiveTime = json["forReceiveTime"].Get<string>();
				// leftTime is kept as a count of seconds in LeftSecCount.
				missionData.LeftSecCount = (int)json["leftTime"].Get<long>();
				
				// テーブルに意味適用
				int rewardCount = missionData.RewardItemList.Count;
				for (int j = 0; j < rewardCount; j++)
				{
					// Every reward icon is added to the bundle set, and costume rewards also add
					// the icon of their Unit.
					StaticGameVarbs.ItemBundleNameList[missionData.RewardItemList[j].IconId] = 1;
					if (missionData.RewardItemList[j].Type == ItemType.Costume)
					{
						StaticGameVarbs.ItemBundleNameList[missionData.RewardItemList[j].Unit.IconId] = 1;
					}
				}
				
				// 限定ミッションにはアクション情報が含まれる
				JsonNode actionData = json["action"];
				// Challenge link data is attached only when the action node has entries.
				if (actionData.Count > 0)
				{
					missionData.ChallengeData = new BannerData();
					missionData.ChallengeData.LinkAction = (LinkActionType)(int)actionData["actionType"].Get<long>();
					missionData.ChallengeData.ActionCode = actionData["actionCode"].Get<string>();
					missionData.ChallengeData.ActionId = (int)actionData["actionId"].Get<long>();
					missionData.ChallengeData.ActionQuery = actionData["actionQuery"].Get<string>();
				}
				
				// リストに格納
				StaticGameVarbs.MyMissionList.LimitedList.Add(missionData);
			}
		}
		
		// 未クリアリスト
		if (Params["normal"].Get<object>() != null || Params["normal"].Count > 0)
		{
			StaticGameVarbs.MyMissionList.NormalList = new List<MissionData>();
			// JSONの配列数を取得
			int size = Params["normal"].Count;
			for (int i = 0; i < size; i++)
			{
				// 正確にはJsonNodeのDictionary<string,JsonNode>型で格納されてきている  ( value == JsonNode )
				JsonNode json = Params["normal"][i];
				// MissionDataを生成
				MissionData missionData = MissionMaster.GetMissionData((int)json["Id"].Get<long>());
				// Normal missions take only progress and state from the response; UniqueId and the
				// time fields are not read here.
				missionData.ProgressNow = (int)json["progressNow"].Get<long>();
				missionData.ProgressType = json["progressType"].Get<long>() == 0 ? false : true;
				missionData.State = (MissionState)(int)json["state"].Get<long>();
				
				// テーブルに意味適用
				int rewardCount = missionData.RewardItemList.Count;
				for (int j = 0; j < rewardCount; j++)
				{
					StaticGameVarbs.ItemBundleNameList[missionData.RewardItemList[j].IconId] = 1;
					if (missionData.RewardItemList[j].Type == ItemType.Costume)
					{
						StaticGameVarbs.ItemBundleNameList[missionData.RewardItemList[j].Unit.IconId] = 1;
					}
				}
				
				JsonNode actionData = json["action"];
				if (actionData.Count > 0)
				{
					missionData.ChallengeData = new BannerData();
					missionData.ChallengeData.LinkAction = (LinkActionType)(int)actionData["actionType"].Get<long>();
					missionData.ChallengeData.ActionCode = actionData["actionCode"].Get<string>();
					missionData.ChallengeData.ActionId = (int)actionData["actionId"].Get<long>();
					missionData.ChallengeData.ActionQuery = actionData["actionQuery"].Get<string>();
				}
				
				// リストに格納
				StaticGameVarbs.MyMissionList.NormalList.Add(missionData);
			}
		}
		
		// 受取済みリスト
		if (Params["received"].Get<object>() != null || Params["received"].Count > 0)
		{
			// Received missions read uniqueId and progress but no action data.
			StaticGameVarbs.MyMissionList.ReceivedList = new List<MissionData>();
			// JSONの配列数を取得
			int size = Params["received"].Count;
			for (int i = 0; i < size; i++)
			{
				// 正確にはJsonNodeのDictionary<string,JsonNode>型で格納されてきている  ( value == JsonNode )
				JsonNode json = Params["received"][i];
				// MissionDataを生成
				MissionData missionData = MissionMaster.GetMissionData((int)json["Id"].Get<long>());
				missionData.UniqueId = (int)json["uniqueId"].Get<long>();
				missionData.ProgressNow = (int)json["progressNow"].Get<long>();
				missionData.ProgressType = json["progressType"].Get<long>() == 0 ? false : true;
				missionData.State = (MissionState)(int)json["state"].Get<long>();
				
				// テーブルに意味適用
				int rewardCount = missionData.RewardItemList.Count;
				for (int j = 0; j < rewardCount; j++)
				{
					StaticGameVarbs.ItemBundleNameList[missionData.RewardItemList[j].IconId] = 1;
					if (missionData.RewardItemList[j].Type == ItemType.Costume)
					{
						StaticGameVarbs.ItemBundleNameList[missionData.RewardItemList[j].Unit.IconId] = 1;
					}
				}
				
				// リストに格納
				StaticGameVarbs.MyMissionList.ReceivedList.Add(missionData);
			}
		}
		
		// After the lists are stored, the home scene moves to SceneMission; other scenes get no
		// callback.
		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome")
		{
			SceneHome Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneHome;
			Scene.SceneChange("SceneMission");
		}
	}
	
	/// <summary>
	/// ミッション情報取得の返信受信
	/// end point :: /mission/reward/*
	/// end point :: 3_25 reward/*
	/// </summary>
	void MissionGetRewardResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams (Params))
		{	// GameErrorの場合リトライメッセージを表示後エラー処理
			ShowErrorMessage(Params);

			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMission")
			{
				SceneMission Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneMission;
				Scene.ResponsedGetReward(false);
			}
			return;
		}
		
		// ミッション格納リスト処理
		int missionId = (int)Params["getMissionId"].Get<long>();
		// getMissionId stays 0 unless a limited or normal entry below matches.
		int uniqueId = 0;
		int getMissionId = 0;
		
		// The limited list is searched only when getUniqueId is present and greater than 0, and
		// matches are made by UniqueId, not by mission Id.
		if (Params["getUniqueId"].Get<object>() != null)
		{	// 限定ミッション処理
			uniqueId = (int)Params["getUniqueId"].Get<long>();
			if (uniqueId > 0)
			{
				// Iterating from the end lets Remove drop an element without shifting the indices
				// still to be visited.
				for (int i = StaticGameVarbs.MyMissionList.LimitedList.Count - 1; i >= 0; i--)
				{
					MissionData tmpMissionData = StaticGameVarbs.MyMissionList.LimitedList[i];
					if (uniqueId == tmpMissionData.UniqueId)
					{	// LimitedListより、この要素を削除
						tmpMissionData.State = MissionState.RewardReceived;			// ミッションステータス　受取済みにするのは Normalと同じ 別リストで管理したいから、差はuniqueIdがあるかどうかだけの差
						// Insert at index 0 keeps the newest received mission first. If two
						// entries match, the one at the lower index ends up in front.
						StaticGameVarbs.MyMissionList.ReceivedList.Insert(0, tmpMissionData);	// 先頭追加
						StaticGameVarbs.MyMissionList.LimitedList.Remove(tmpMissionData);	// 削除
						getMissionId = missionId;
					}
				}
			}
		}
		
		// The normal list is searched by Id even after a limited match, so any normal entry with
		// the same Id is also moved.
		if (missionId > 0)
		{
			for (int i = StaticGameVarbs.MyMissionList.NormalList.Count - 1; i >= 0; i--)
			{
				MissionData tmpMissionData = StaticGameVarbs.MyMissionList.NormalList[i];
				if (missionId == tmpMissionData.Id)
				{	// NormalListより、この要素を削除
					tmpMissionData.State = MissionState.RewardReceived;
					StaticGameVarbs.MyMissionList.ReceivedList.Insert(0, tmpMissionData);	// 先頭追加
					StaticGameVarbs.MyMissionList.NormalList.Remove(tmpMissionData);		// 削除
					getMissionId = missionId;
				}
			}
		}
		
		// 求むトリガー　処理
		StaticGameVarbs.PlayerUserStatus.AddRuby = 0;
		StaticGameVarbs.PlayerUserStatus.AddGold = 0;
		
		// Rewards are read again from MissionMaster by getMissionId. For example, a Ruby reward
		// with FaceValue 10 and Num 3 adds 30 to both AddRuby and Ruby.
		int itemCount = MissionMaster.GetMissionData(getMissionId).RewardItemList.Count;
		for (int i = 0; i < itemCount; i++)
		{
			ItemData itemdata = MissionMaster.GetMissionData(getMissionId).RewardItemList[i];
			switch (itemdata.Type)
			{
				case ItemType.Weapon:
				case ItemType.Costume:
					// 実質変更したのはここだけ。　持ち数を増やすこと、ステータスから持ち数を get 操作できないので。
					StaticGameVarbs.PlayerUserStatus.CarryItemNow++;
					break;
				case ItemType.Ruby:
					int ruby = itemdata.Ruby.FaceValue * itemdata.Num;
					StaticGameVarbs.PlayerUserStatus.AddRuby += ruby;
					StaticGameVarbs.PlayerUserStatus.Ruby += ruby;
					break;
				case ItemType.Gold:
					int gold = itemdata.Gold.FaceValue * itemdata.Num;
					StaticGameVarbs.PlayerUserStatus.AddGold += gold;
					StaticGameVarbs.PlayerUserStatus.Gold += gold;
					break;
			}
		}


		// The pending reward ids are cleared before the scene callback, so the scene sees them as
		// 0.
		StaticGameVarbs.SendMissionGetRewardId = 0;
		StaticGameVarbs.SendMissionGetRewardUniqueId = 0;
		
		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMission")
		{
			SceneMission Scene = Toolbox.Get<SceneManager>().CurrentScene as SceneMission;
			// The mission scene is told of the success only after the lists and the currencies
			// have been updated.
			Scene.ResponsedGetReward(true);
		}
	}
#endregion
}
