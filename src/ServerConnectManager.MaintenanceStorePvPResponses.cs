/*
 * Handles server responses for maintenance notices, unclassified errors, the ruby store, warehouse
 * expansion, battle continues and PvP battle start. Parsed values go into StaticGameVarbs. Each
 * handler then ends in one of three ways: it invokes normalResponseCallback, it shows an error
 * through ShowErrorMessage, or it reports the outcome to the current scene. To reach the scene, it
 * casts SceneManager's current scene after matching its object name. Most handlers branch on
 * IsErrorParams first, so success fields are read only from responses without an error. A static
 * helper keeps ad-view counts, story skip IDs and PvP rematch logs; InitPvPLog must run before
 * SetPvPRematchLog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class ServerConnectManager : IToolboxSingleton
{
	/// <summary>
	/// Builds a single maintenance message box from the response's message and mainteType. It
	/// starts with one button wired to RetryBtnAct, then swaps labels and callbacks according to
	/// the request, the current scene and the maintenance type.
	/// </summary>
	public void MaintenanceResponse(ReqID reqId, JsonNode Params)
	{
		// This is recorded unconditionally, even for ReqID.None, whereas UnknownResponse keeps the
		// previous value when reqId is None.
		m_LastReqId = reqId;

		string mainteMssage = Params["message"].Get<string>();
		// The JSON number arrives as a long, so it is narrowed to int before the enum cast.
		MaintenanceType mainteType = (MaintenanceType)(int)Params["mainteType"].Get<long>();

		// このFlagは「再試行ボタン押下」の処理を行うか否かに使用
		// 確認メーッセージを明示的につけた場合はダメ
		bool isRetryBt = true;

		// メッセージボックス初期化
		string txtMaintenance = SystemText.GetText("txt_maintenance");
		// This only copies the server message; the partial-maintenance PvP branch below may wrap
		// it in a further template.
		string msgTex = string.Format("{0}", mainteMssage);
		// The label and callback arrays pair up by index, so every branch below replaces both
		// arrays together to keep them the same length.
		string[] buttonLabels      = new string[] { SystemText.GetText("txt_sys_0019") };
		Action[] buttonCallbacks = new Action[] { RetryBtnAct };

		// For SendCharaHelper, or for lobby requests during MultiCoop, the current scene must be a
		// SceneSelectCharacter, because this is a direct cast rather than an "as" cast.
		if (reqId == ReqID.SendCharaHelper ||
		    (StaticGameVarbs.NowPlayType == PlayType.MultiCoop && (reqId == ReqID.LobbyName || reqId == ReqID.LobbyNames))) {
			SceneSelectCharacter sceneSelectChara = (SceneSelectCharacter)Toolbox.Get<SceneManager>().CurrentScene;
			sceneSelectChara.SceneChange(false);
		}

		// These screens are fetched with "as" and null-checked, so a name match with a different
		// screen type is skipped silently.
		if (Toolbox.Get<GarbezaScreenManager>().CurrentScreenName == "ScreenLastConfirmation") {
			ScreenLastConfirmation screenLastConfirmation = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenLastConfirmation;
			if (screenLastConfirmation != null) {
				screenLastConfirmation.ResetDecisionButtonPlayerIn();
			}
		}

		if (Toolbox.Get<GarbezaScreenManager>().CurrentScreenName == "ScreenMultiRoomLastConfirmation") {
			ScreenMultiRoomLastConfirmation screenMultiRoomLastConfirmation = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenMultiRoomLastConfirmation;
			if (screenMultiRoomLastConfirmation != null) {
				screenMultiRoomLastConfirmation.ResetDecisionButtonPlayerIn();
			}
		}

		// A give-up in battle gets two buttons: the first calls the battle screen's
		// GiveUpCancelAct and the second calls RetryBtnAct. isRetryBt stays true on this path.
		if (reqId == ReqID.BattleLose && StaticGameVarbs.fGiveUp == 1) {
			ScreenBattle screenBattle = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
			buttonLabels      = new string[] { SystemText.GetText("txt_sys_0014"), SystemText.GetText("txt_sys_0019") };
			buttonCallbacks = new Action[] { screenBattle.GiveUpCancelAct, RetryBtnAct };
		}
		else {
			// Partial maintenance hit by a gacha or shop refresh on the home scene pairs
			// CancelBtnAct with a button that posts the other request. For example, a GachaUpdate
			// offers a ShopUpdate post, and a ShopUpdate offers a GachaUpdate post.
			if ((reqId == ReqID.GachaUpdate || reqId == ReqID.ShopUpdate) &&
			    Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome" &&
			    mainteType == MaintenanceType.Portition) {
				//部分メンテなのでキャンセルできるようにする
				if (reqId == ReqID.GachaUpdate) {
					buttonLabels      = new string[] { SystemText.GetText("txt_sys_0014"), SystemText.GetText("txt_server_0013") };
					buttonCallbacks = new Action[] { CancelBtnAct, delegate { PostRequest(ReqID.ShopUpdate, string.Empty); } };
				}
				else if (reqId == ReqID.ShopUpdate) {
					buttonLabels      = new string[] { SystemText.GetText("txt_sys_0014"), SystemText.GetText("txt_server_0012") };
					buttonCallbacks = new Action[] { CancelBtnAct, delegate { PostRequest(ReqID.GachaUpdate, string.Empty); } };
				}
			}
			else {
				// Any maintenance type not listed in this switch keeps the default single
				// RetryBtnAct button.
				switch (mainteType) {
					case MaintenanceType.NonEncryptedAll:
					case MaintenanceType.EncryptedAll:
						// Without an outSideUrl field the default retry button stays. With an
						// empty URL there is one AppQuit button. With a non-empty URL the link is
						// saved to StaticGameVarbs.OutsideUrl, and OutSideLinkURL is paired with
						// AppQuit.
						if (Params["outSideUrl"].Get<object>() != null) {
							string mainteLink = Params["outSideUrl"].Get<string>();
							if (string.IsNullOrEmpty(mainteLink)) {
								// 無い場合は「アプリ終了」
								isRetryBt = false;
								buttonLabels      = new string[] { SystemText.GetText("txt_app_quit") };
								buttonCallbacks = new Action[] { AppQuit };
							}
							else {
								StaticGameVarbs.OutsideUrl = mainteLink;
								isRetryBt = false;
								buttonLabels      = new string[] { SystemText.GetText("txt_sys_0021"), SystemText.GetText("txt_app_quit") };
								buttonCallbacks = new Action[] { OutSideLinkURL, AppQuit };
							}
						}
						break;
					// Partial maintenance defaults to a single CancelBtnAct button. For
					// BeginPvPBattlePlay or None, the message is instead wrapped in the
					// txt_pvp_maintenance template, and the only button leaves the current PvP
					// scene.
					case MaintenanceType.Portition:
						// PvPメンテなのでキャンセルできるようにする
						buttonLabels      = new string[] { SystemText.GetText("txt_sys_0014") };
						buttonCallbacks = new Action[] { CancelBtnAct };
						if (reqId == ReqID.BeginPvPBattlePlay || reqId == ReqID.None) {
							msgTex = string.Format(SystemText.GetText("txt_pvp_maintenance"), msgTex);
							buttonLabels      = new string[] { SystemText.GetText("txt_sys_0001") };
							buttonCallbacks = new Action[] {
							() => {
								// The callback checks the scene name only when it runs, not when
								// the box is built. If neither named scene is current at that
								// moment, it does nothing.
								if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "ScenePvPOpponentConfirm") {
									ScenePvPOpponentConfirm opponentConfirmScene = (ScenePvPOpponentConfirm)Toolbox.Get<SceneManager>().CurrentScene;
									opponentConfirmScene.ServerErrorSceneChange();
								}
								else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiBattle") {
									SceneMultiBattle sceneMultiBattle = (SceneMultiBattle)Toolbox.Get<SceneManager>().CurrentScene;
									sceneMultiBattle.GoBackHomeAction();
								}
							}
						};
						}
						break;
				}
			}
		}

		// The isRetryBt flag chosen above is passed as the last argument; it is false only on the
		// two full-maintenance outSideUrl paths.
		Toolbox.Get<MessageBoxManager>().SetActive(txtMaintenance, msgTex, 22, buttonLabels, buttonCallbacks, isRetryBt);

		// MessageBoxの前がフェードの途中だった可能性を考慮
		if (ScreenMaskFade.IsFading()) {
			ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);
		}
	}

	/// <summary>
	/// Acts only when IsErrorParams reports an error; a non-error response is ignored entirely. It
	/// stores the error code in m_CatchErrorCode and shows a txt_error_05 message built from the
	/// message title and the code.
	/// </summary>
	public void UnknownResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			// わざとコード冗長に書いている
			if (reqId != ReqID.None) {
				m_LastReqId = reqId;
			}

			// The code is saved before the special case below, so m_CatchErrorCode is set even
			// when handling is delegated.
			string errorCode = Params[kErrorCode].Get<string>();
			m_CatchErrorCode = errorCode;

			string errorTitle = Params["message"].Get<string>();
			string txtError   = SystemText.GetText("txt_error_02");
			string msgTex     = string.Format(SystemText.GetText("txt_error_05"), errorTitle, errorCode);
			string[] buttonLabels      = { SystemText.GetText("txt_sys_0019") };
			Action[] buttonCallbacks = { RetryBtnAct };
			// This one code on SendCampaignCode is passed to SendCampaignCodeResponse and returns
			// early. That skips SetEventReceiver, the message box and the fade resume below.
			if (errorCode == ("a001-0011") && reqId == ReqID.SendCampaignCode) {
				SendCampaignCodeResponse(reqId, Params);
				return;
			}

			// The four listed codes replace the message text with txt_server_0014 plus the code
			// and show two buttons. The first opens the support web view and calls RetryBtnAct
			// once the view closes; the second sends ReqID.ResetRun.
			switch (errorCode) {
				case ("a001-0002"): // DB不整合（要求が生成された時はパラメーター不足）
				case ("a001-0004"): // リクエストが２重に送られた時にありえる（現状使わない）
				case ("a001-0008"): // DB不整合
				case ("a001-0012"): // 初回の異常はデータダウンロード時に引っかかる
					msgTex = string.Format(SystemText.GetText("txt_error_05"), SystemText.GetText("txt_server_0014"), errorCode);
					buttonLabels      = new string[] { SystemText.GetText("Menu013"), SystemText.GetText("txt_sys_0022") };
					buttonCallbacks = new Action[] {
					() => {
						Toolbox.Get<WebViewManager>().OpenWebView(WebPage.Support, isLinkClose =>
						                  {
							// 閉じた後の処理
							RetryBtnAct();
						});
					},
					() => {
						SendPostRequest(ReqID.ResetRun);
					}
				};
					break;
				default:
					// A multi-coop BeginBattlePlay failure on the room last-confirmation scene
					// calls GeneralErrorProc immediately, before the user taps anything. Its only
					// button calls that scene's ServerErrorSceneChange; every other code keeps the
					// retry button.
					if (StaticGameVarbs.SelectStageData != null
					    && StaticGameVarbs.NowPlayType == PlayType.MultiCoop
					    && reqId == ReqID.BeginBattlePlay
					    && Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiRoomLastConfirmation") {
						PhotonManager.Instance.GeneralErrorProc();
						SceneMultiRoomLastConfirmation MultiRoomLastConfirmation = (SceneMultiRoomLastConfirmation)Toolbox.Get<SceneManager>().CurrentScene;
						buttonLabels      = new string[] { SystemText.GetText("txt_sys_0001") };
						buttonCallbacks = new Action[] { MultiRoomLastConfirmation.ServerErrorSceneChange };
					}
					break;
			}

			// This is called here before the box is shown, unlike in MaintenanceResponse, which
			// does not make this call.
			Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
			Toolbox.Get<MessageBoxManager>().SetActive(txtError, msgTex, 22, buttonLabels, buttonCallbacks, true);

			// MessageBoxの前がフェードの途中だった可能性を考慮
			if (ScreenMaskFade.IsFading()) {
				ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);
			}
		}
	}

	/// <summary>
	/// On both outcomes the menu screen is told to refresh its ruby display, with false after an
	/// error and true after the three balances are written. The refresh happens only when
	/// ScreenMenu is the current screen.
	/// </summary>
	private void MyRubyUpdateResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage(Params);
			if (Toolbox.Get<GarbezaScreenManager>().CurrentScreenName == "ScreenMenu") {
				ScreenMenu screenMenu = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenMenu;
				screenMenu.UpdateCarryRubyDetail(false);
			}
		}
		else {
			// 更新があれば更新する
			StaticGameVarbs.PlayerUserStatus.Ruby    = (int)Params["ruby"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.FreeRuby    = (int)Params["freeRuby"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.ChargedRuby = (int)Params["chargeRuby"].Get<long>();
			if (Toolbox.Get<GarbezaScreenManager>().CurrentScreenName == "ScreenMenu") {
				ScreenMenu screenMenu = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenMenu;
				screenMenu.UpdateCarryRubyDetail(true);
			}
		}
	}

	/// <summary>
	/// On success a fresh RubyShopData replaces any existing one, so sale flags set by
	/// RubyShopUpdateResponse are reset before the warehouse amounts are written.
	/// </summary>
	private void WarehouseUpdateResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage(Params, errorResponseCallback);
		}
		else {
			// 更新があれば更新する
			StaticGameVarbs.PlayerUserStatus.Ruby            = (int)Params["ruby"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.FreeRuby        = (int)Params["freeRuby"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.ChargedRuby     = (int)Params["chargeRuby"].Get<long>();
			StaticGameVarbs.RubyShopData                     = new RubyShopData();
			StaticGameVarbs.RubyShopData.UserWarehouseAmount = (int)Params["warehouseAmount"].Get<long>();
			StaticGameVarbs.RubyShopData.MaxWarehouseAmount  = (int)Params["warehouseAmountMax"].Get<long>();

			normalResponseCallback.Invoke();
		}
	}

	/// <summary>
	/// No callback is invoked here. Success updates balances, shop flags and the banner, then
	/// navigates to SceneRuby; an error only shows the message.
	/// </summary>
	private void RubyShopUpdateResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage(Params);
		}
		else {
			StaticGameVarbs.PlayerUserStatus.Ruby        = (int)Params["ruby"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.FreeRuby    = (int)Params["freeRuby"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.ChargedRuby = (int)Params["chargeRuby"].Get<long>();
			StaticGameVarbs.RubyShopData                 = new RubyShopData();
			// The banner is parsed only when the rubyShopBanner field is present and non-null.
			if (Params["rubyShopBanner"].Get<object>() != null) {
				BannerInfo.Parse(Params, "rubyShopBanner");
			}
			// Any non-zero value counts as true for both flags, so 2 gives true, unlike saleIcon
			// below, where only 1 gives true.
			StaticGameVarbs.RubyShopData.RubySaleFlag      = Params["rubySaleFlag"].Get<long>() == 0 ? false : true;
			StaticGameVarbs.RubyShopData.WarehouseSaleFlag = Params["warehouseSaleFlag"].Get<long>() == 0 ? false : true;

			// From the home scene the switch goes through SceneHome.SceneChange. From any other
			// scene a fade runs first, and PushScene happens in its delegate.
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome") {
				SceneHome sceneHome = (SceneHome)Toolbox.Get<SceneManager>().CurrentScene;
				sceneHome.SceneChange("SceneRuby");
			}
			else {
				ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0f, 0.3f, 0f, 0.3f, true,
				                   delegate {
					Toolbox.Get<SceneManager>().PushScene("SceneRuby", null);
				});
			}
		}
	}

	/// <summary>
	/// Rebuilds RubyDataList and UserBillingData from scratch on every success, so the previous
	/// product list is dropped.
	/// </summary>
	private void RubyiOSProductResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage(Params, errorResponseCallback);
		}
		else {
			StaticGameVarbs.RubyDataList               = new List<RubyData>();
			StaticGameVarbs.UserBillingData            = new UserBillingData();
			StaticGameVarbs.UserBillingData.MonthBillingAmount = (int)Params["monthBillingAmount"].Get<long>();
			StaticGameVarbs.UserBillingData.BillingAmountLow   = (int)Params["billingAmountRankLow"].Get<long>();
			StaticGameVarbs.UserBillingData.BillingAmountMiddle  = (int)Params["billingAmountRankMdl"].Get<long>();
			StaticGameVarbs.UserBillingData.BirthYear    = (int)Params["birthYear"].Get<long>();
			StaticGameVarbs.UserBillingData.BirthMonth   = (int)Params["birthMonth"].Get<long>();
			// Entries are keyed by 1-based strings. For a list Count of 3, the keys read are "1",
			// "2" and "3"; WarehouseProductResponse uses 0-based keys instead.
			int totalCount = Params["list"].Count;
			JsonNode list  = Params["list"];
			for (int i = 0; i < totalCount; i++) {
				string key     = (i + 1).ToString();
				RubyData work  = new RubyData();
				work.Price     = (int)list[key]["price"].Get<long>();
				work.ProductId = list[key]["productId"].Get<string>();
				work.SpriteName = list[key]["spriteName"].Get<string>();
				work.RubyDetail = list[key]["rubyDetail"].Get<string>();
				work.RubyText   = list[key]["rubyText"].Get<string>();
				// Only exactly 1 gives true here; 0, 2 or any other value gives false.
				work.SaleIcon   = (int)list[key]["saleIcon"].Get<long>() == 1 ? true : false;
				work.SaleText   = list[key]["saleText"].Get<string>();
				work.Tier       = (int)list[key]["tier"].Get<long>();
				work.RubyNum    = (int)list[key]["num"].Get<long>();
				work.Order      = (int)list[key]["order"].Get<long>();

				StaticGameVarbs.RubyDataList.Add(work);
			}

			normalResponseCallback.Invoke();
		}
	}

	/// <summary>
	/// Mirrors the iOS product handler, but also stores the store public key and does not read
	/// tier, so Tier keeps RubyData's default.
	/// </summary>
	private void RubyAndroidProductResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage(Params, errorResponseCallback);
		}
		else {
			StaticGameVarbs.RubyDataList               = new List<RubyData>();
			StaticGameVarbs.UserBillingData            = new UserBillingData();
			StaticGameVarbs.UserBillingData.MonthBillingAmount = (int)Params["monthBillingAmount"].Get<long>();
			StaticGameVarbs.UserBillingData.BillingAmountLow   = (int)Params["billingAmountRankLow"].Get<long>();
			StaticGameVarbs.UserBillingData.BillingAmountMiddle  = (int)Params["billingAmountRankMdl"].Get<long>();
			StaticGameVarbs.UserBillingData.BirthYear    = (int)Params["birthYear"].Get<long>();
			StaticGameVarbs.UserBillingData.BirthMonth   = (int)Params["birthMonth"].Get<long>();
			StaticGameVarbs.AndroidPublicKey           = Params["publicKey"].Get<string>();

			// Uses the same 1-based string keys as the iOS list.
			int totalCount = Params["list"].Count;
			JsonNode list  = Params["list"];
			for (int i = 0; i < totalCount; i++) {
				string key     = (i + 1).ToString();
				RubyData work  = new RubyData();
				work.Price     = (int)list[key]["price"].Get<long>();
				work.ProductId = list[key]["productId"].Get<string>();
				work.SpriteName = list[key]["spriteName"].Get<string>();
				work.RubyDetail = list[key]["rubyDetail"].Get<string>();
				work.RubyText   = list[key]["rubyText"].Get<string>();
				work.SaleIcon   = (int)list[key]["saleIcon"].Get<long>() == 1 ? true : false;
				work.SaleText   = list[key]["saleText"].Get<string>();
				work.Order      = (int)list[key]["order"].Get<long>();
				work.RubyNum    = (int)list[key]["num"].Get<long>();

				StaticGameVarbs.RubyDataList.Add(work);
			}

			normalResponseCallback.Invoke();
		}
	}

	/// <summary>
	/// The response carries no payload to store, so success only invokes normalResponseCallback.
	/// </summary>
	private void RubyUpdateUserBirthResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage(Params, errorResponseCallback);
		}
		else {
			normalResponseCallback.Invoke();
		}
	}

	/// <summary>
	/// On error the code is kept in LastPurchaseErrorCode before the message is shown. On success
	/// the previous Ruby value is saved to OldUserRuby before being overwritten, so both balances
	/// are available afterwards.
	/// </summary>
	private void PurchaseiOSProductResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			StaticGameVarbs.LastPurchaseErrorCode = Params[kErrorCode].Get<string>();
			ShowErrorMessage(Params, errorResponseCallback);
		}
		else {
			StaticGameVarbs.OldUserRuby                  = StaticGameVarbs.PlayerUserStatus.Ruby;
			StaticGameVarbs.PlayerUserStatus.Ruby        = (int)Params["ruby"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.FreeRuby    = (int)Params["freeRuby"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.ChargedRuby = (int)Params["chargeRuby"].Get<long>();
			// UserBillingData is created only if missing, so other billing fields set by the
			// product response survive; only MonthBillingAmount is replaced.
			if (StaticGameVarbs.UserBillingData == null) {
				StaticGameVarbs.UserBillingData = new UserBillingData();
			}
			StaticGameVarbs.UserBillingData.MonthBillingAmount = (int)Params["billingPerMonth"].Get<long>();
			StaticGameVarbs.VerifiedReceiptData              = new List<VerifiedReceiptData>();
			// Every key of the transactionId map is looked up again in rubyDetail, freeRubyDetail
			// and productId, so those maps must share the same keys. For example, key "T1" reads
			// transactionId["T1"], rubyDetail["T1"] and productId["T1"].
			IDictionary dicVc                                = Params["transactionId"].Get<IDictionary>();
			foreach (string key in dicVc.Keys) {
				VerifiedReceiptData val = new VerifiedReceiptData();
				val.TransactionId        = key;
				val.VerifiedState        = (int)Params["transactionId"][key].Get<long>();
				val.RubyNum              = (int)Params["rubyDetail"][key].Get<long>();
				val.FreeRubyNum          = (int)Params["freeRubyDetail"][key].Get<long>();
				val.ProductId            = Params["productId"][key].Get<string>();
				StaticGameVarbs.VerifiedReceiptData.Add(val);
			}

			normalResponseCallback.Invoke();
		}
	}

	/// <summary>
	/// Writes into the existing AndroidProductData without creating it, so that object must already
	/// be set before this response arrives.
	/// </summary>
	private void AndroidDeveloperPayloadResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage(Params, errorResponseCallback);
		}
		else {
			StaticGameVarbs.AndroidProductData.PurchaseDeveloperPayload = Params["developerPayload"].Get<string>();

			normalResponseCallback.Invoke();
		}
	}

	/// <summary>
	/// Same balance and billing update as the iOS purchase, but without any receipt list.
	/// </summary>
	private void PurchaseAndroidProductResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			StaticGameVarbs.LastPurchaseErrorCode = Params[kErrorCode].Get<string>();
			ShowErrorMessage(Params, errorResponseCallback);
		}
		else {
			StaticGameVarbs.OldUserRuby                  = StaticGameVarbs.PlayerUserStatus.Ruby;
			StaticGameVarbs.PlayerUserStatus.Ruby        = (int)Params["ruby"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.FreeRuby    = (int)Params["freeRuby"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.ChargedRuby = (int)Params["chargeRuby"].Get<long>();
			if (StaticGameVarbs.UserBillingData == null) {
				StaticGameVarbs.UserBillingData = new UserBillingData();
			}
			StaticGameVarbs.UserBillingData.MonthBillingAmount = (int)Params["billingPerMonth"].Get<long>();

			normalResponseCallback.Invoke();
		}
	}

	/// <summary>
	/// Unlike WarehouseUpdateResponse, this keeps an existing RubyShopData and creates one only
	/// when it is null, so sale flags already set survive.
	/// </summary>
	private void WarehouseProductResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage(Params, errorResponseCallback);
		}
		else {
			// 未割当ケースがあるので作っておく
			if (StaticGameVarbs.RubyShopData == null) {
				StaticGameVarbs.RubyShopData = new RubyShopData();
			}
			StaticGameVarbs.RubyShopData.UserWarehouseAmount = (int)Params["warehouseAmount"].Get<long>();
			StaticGameVarbs.RubyShopData.MaxWarehouseAmount  = (int)Params["warehouseAmountMax"].Get<long>();

			StaticGameVarbs.WarehouseList = new List<ExpansionWarehouseData>();
			int totalCount                = Params["list"].Count;
			JsonNode list                 = Params["list"];
			// Warehouse entries use 0-based string keys. For a list Count of 2, the keys read are
			// "0" and "1".
			for (int i = 0; i < totalCount; i++) {
				string key                 = (i).ToString();
				ExpansionWarehouseData val = new ExpansionWarehouseData();
				val.Id                     = (int)list[key]["id"].Get<long>();
				val.Name                   = list[key]["name"].Get<string>();
				val.Amount                 = (int)list[key]["amount"].Get<long>();
				val.Ruby                   = (int)list[key]["ruby"].Get<long>();
				val.Sale                   = (int)list[key]["sale"].Get<long>() == 1 ? true : false;
				val.SaleText               = list[key]["saleText"].Get<string>();
				StaticGameVarbs.WarehouseList.Add(val);
			}

			normalResponseCallback.Invoke();
		}
	}

	/// <summary>
	/// warehouseAmount is written both to the player's CarryItemMax and to RubyShopData.
	/// RubyShopData is used without a null check, so an earlier warehouse response must have
	/// created it.
	/// </summary>
	private void ExtendWarehouseResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage(Params, errorResponseCallback);
		}
		else {
			StaticGameVarbs.PlayerUserStatus.Ruby            = (int)Params["ruby"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.FreeRuby        = (int)Params["freeRuby"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.ChargedRuby     = (int)Params["chargeRuby"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.CarryItemMax    = (int)Params["warehouseAmount"].Get<long>();
			StaticGameVarbs.RubyShopData.UserWarehouseAmount = (int)Params["warehouseAmount"].Get<long>();
			StaticGameVarbs.RubyShopData.MaxWarehouseAmount  = (int)Params["warehouseAmountMax"].Get<long>();

			normalResponseCallback.Invoke();
		}
	}

	/// <summary>
	/// Applies the same balance and monthly-billing update as a purchase, including saving
	/// OldUserRuby.
	/// </summary>
	private void DebugAddRubyResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage(Params, errorResponseCallback);
		}
		else {
			StaticGameVarbs.OldUserRuby                  = StaticGameVarbs.PlayerUserStatus.Ruby;
			StaticGameVarbs.PlayerUserStatus.Ruby        = (int)Params["ruby"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.FreeRuby    = (int)Params["freeRuby"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.ChargedRuby = (int)Params["chargeRuby"].Get<long>();
			if (StaticGameVarbs.UserBillingData == null) {
				StaticGameVarbs.UserBillingData = new UserBillingData();
			}
			StaticGameVarbs.UserBillingData.MonthBillingAmount = (int)Params["billingPerMonth"].Get<long>();

			normalResponseCallback.Invoke();
		}
	}

	/// <summary>
	/// Only the ruby balance is written on success. The current battle scene is told the outcome
	/// either way, by evaluating IsErrorParams a second time as the success flag.
	/// </summary>
	private void BattleContinueResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage(Params);
		}
		else {
			StaticGameVarbs.PlayerUserStatus.Ruby = (int)Params["ruby"].Get<long>();
		}
		// シーンによって分岐
		if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSingleBattle") {
			SceneSingleBattle sceneSolqBattle = (SceneSingleBattle)Toolbox.Get<SceneManager>().CurrentScene;
			sceneSolqBattle.ContinueResponsed(!IsErrorParams(Params));
		}
		else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiBattle") {
			SceneMultiBattle sceneMultiBattle = (SceneMultiBattle)Toolbox.Get<SceneManager>().CurrentScene;
			sceneMultiBattle.ContinueResponsed(!IsErrorParams(Params));
		}
	}

	/// <summary>
	/// On error the selection scene gets false, which only triggers its scene transition. On
	/// success the map list is stored through SetDataFormat before the scene gets true.
	/// </summary>
	private void PvpSelectMapListResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage(Params);
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "ScenePvPSelectMatching") {
				ScenePvPSelectMatching selScene = (ScenePvPSelectMatching)Toolbox.Get<SceneManager>().CurrentScene;
				selScene.ConnResponsedMapSelect(false); // シーン遷移のみ
			}
		}
		else {
			PvP.SelectMapList.SetDataFormat(Params);
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "ScenePvPSelectMatching") {
				ScenePvPSelectMatching selScene = (ScenePvPSelectMatching)Toolbox.Get<SceneManager>().CurrentScene;
				selScene.ConnResponsedMapSelect(true);
			}
		}
	}

	/// <summary>
	/// Prepares everything a PvP battle needs: the token, battle objects, default effects,
	/// Pandora's box effects and per-character effect counts, the bundle list, and finally the
	/// opponent-confirm scene's success call.
	/// </summary>
	public void BeginPvPBattlePlayResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			// Only a MultiPvp BeginPvPBattlePlay failure on the opponent-confirm scene calls
			// GeneralErrorProc and makes the error box's callback leave that scene. Other failures
			// show a plain error and report false to that scene if it is current.
			if (reqId == ReqID.BeginPvPBattlePlay && StaticGameVarbs.NowPlayType == PlayType.MultiPvp && Toolbox.Get<SceneManager>().CurrentSceneObject.name == "ScenePvPOpponentConfirm") {
				PhotonManager.Instance.GeneralErrorProc();
				ScenePvPOpponentConfirm opponentConfirmScene = (ScenePvPOpponentConfirm)Toolbox.Get<SceneManager>().CurrentScene;
				ShowErrorMessage(Params, opponentConfirmScene.ServerErrorSceneChange);
			}
			else {
				ShowErrorMessage(Params);
				if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "ScenePvPOpponentConfirm") {
					ScenePvPOpponentConfirm opponentConfirmScene = (ScenePvPOpponentConfirm)Toolbox.Get<SceneManager>().CurrentScene;
					opponentConfirmScene.ResponsedBeginBattle(false);
				}
			}
		}
		else {
			StaticGameVarbs.InBattleToken = Params["battleToken"].Get<string>();
			// InBattle用のオブジェクト作成
			StaticGameVarbs.BattleInObjects = MultiBattleSharedLogic.CreateBattleData(Params);
			// shareパートは共通で先にPlayerとして保持
			JsonNode effectNode    = Params["effectList"];
			StaticGameVarbs.DefEffectList = new List<EffectFormat>();
			// The effect list is indexed by integer position, while the pandorasBox list below is
			// read with string keys "0", "1" and so on.
			for (int i = 0, count = effectNode.Count; i < count; i++) {
				EffectFormat newFmt = new EffectFormat();
				newFmt.ModelId = effectNode[i]["modelId"].Get<string>();
				newFmt.Carry   = (int)effectNode[i]["carry"].Get<long>();
				newFmt.IsLoop  = ModelStaticData.IsLoopEffectId(newFmt.ModelId);
				StaticGameVarbs.DefEffectList.Add(newFmt);
			}

			// パンドラの箱
			StaticGameVarbs.AddEffectList = new Dictionary<string, int>();
			JsonNode pandorasListNode     = Params["pandorasBox"]["list"];
			for (int i = 0, count = pandorasListNode.Count; i < count; i++) {
				string key         = i.ToString();
				string effectModel = Params["pandorasBox"]["list"][key]["effectName"].Get<string>();
				// Each Pandora's box effect name is registered with a count of 4 into the shared
				// AddEffectList dictionary.
				Toolbox.Get<ModelCreator>().AddEffectList(effectModel, 4, ref StaticGameVarbs.AddEffectList);
			}

			/// キャラ別の必要エフェクトを記録しておく
			// 先攻後攻を判定
			string 先攻string = "player";
			string 後攻string = "enemy";
			if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp) {
				if (StaticGameVarbs.IsMultiPlayerHost) {
					先攻string = "host";
					後攻string = "guest";
				}
				else {
					先攻string = "guest";
					後攻string = "host";
				}
			}
			string[] strArray = { 先攻string, 後攻string };

			for (int kind = 0; kind < strArray.Length; kind++) {
				BattleSideInObjectData sideObj = (kind == 0) ? StaticGameVarbs.BattleInObjects.Player : StaticGameVarbs.BattleInObjects.Enemys;
				JsonNode charasNode            = Params[strArray[kind]]["characters"];
				// 各位置ごとのキャラ
				for (int i = 0, count = charasNode.Count; i < count; i++) {
					// Position i in the JSON characters array is matched to sideObj.Characters[i],
					// so both must list characters in the same order.
					CharaStatusData chaUserData = sideObj.Characters[i];

					// Each weapon attack effect is registered with a count of 1.
					int effCounts = charasNode[i]["weapon"]["atkEffects"].Count;
					if (effCounts > 0) {
						List<string> atkList = new List<string>();
						for (int atkIndex = 0; atkIndex < effCounts; atkIndex++) {
							atkList.Add(charasNode[i]["weapon"]["atkEffects"][atkIndex].Get<string>());
							Toolbox.Get<ModelCreator>().AddEffectList(atkList[atkIndex], 1, ref StaticGameVarbs.AddEffectList);
						}
					}
					// The four listed weapon self-effect IDs are registered with a count of 2;
					// every other ID gets 1.
					int carry = 1;
					switch (chaUserData.Weapon.SelfEffectId) {
						case ("eff_2401_0"):  // ちび美鶴の
						case ("eff_2402_0"):  // アーネットの
						case ("eff_2403_0"):  // レイシャーの
						case ("eff_2404_0"):  // セディナの
							carry = 2;
							break;
					}
					Toolbox.Get<ModelCreator>().AddEffectList(chaUserData.Weapon.SelfEffectId, carry, ref StaticGameVarbs.AddEffectList);

					// 武具
					int selfCounts = (int)charasNode[i]["unit"]["selfEffCarry"].Get<long>();
					Toolbox.Get<ModelCreator>().AddEffectList(chaUserData.Unit.AtkEffectId, 1, ref StaticGameVarbs.AddEffectList);
					Toolbox.Get<ModelCreator>().AddEffectList(chaUserData.Unit.SelfEffectId, selfCounts, ref StaticGameVarbs.AddEffectList);

					// LRであるかどうかを判定してエフェクトをPost値作成
					if (charasNode[i]["skill"].Get<object>() != null) {
						int skillAtkCount = (int)charasNode[i]["skill"]["effAtkCarry"].Get<long>();
						int skillDmgCount = (int)charasNode[i]["skill"]["effDmgCarry"].Get<long>();
						Toolbox.Get<ModelCreator>().AddEffectList(chaUserData.Skill.WaitEffectId, 1, ref StaticGameVarbs.AddEffectList);
						Toolbox.Get<ModelCreator>().AddEffectList(chaUserData.Skill.AttackEffectId, skillAtkCount, ref StaticGameVarbs.AddEffectList);
						Toolbox.Get<ModelCreator>().AddEffectList(chaUserData.Skill.DamageEffectId, skillDmgCount, ref StaticGameVarbs.AddEffectList);
					}
				}
			}

			// ここでAB処理予約リストを作成しておく
			StaticGameVarbs.AsyncBattleIdBundleNames = StaticGameVarbs.MakeBattleBundleList(StaticGameVarbs.BattleInObjects);
			// The scene is told of success only after all effect and bundle data are stored.
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "ScenePvPOpponentConfirm") {
				((ScenePvPOpponentConfirm)Toolbox.Get<SceneManager>().CurrentScene).ResponsedBeginBattle(true);
			}
		}
	}

	private void PvPNiceUserResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			// PostPvPNiceLogRequest送信なので、バトルシーンへの遷移を阻害しないようエラー表示はしない
		}
		else {
			// A successful post clears BattleNice; after an error the value is left unchanged.
			StaticGameVarbs.BattleNice = null;
		}
	}

	/// <summary>
	/// The response is ignored in both the error and the success case.
	/// </summary>
	private void PvPRematchLogResponse(ReqID reqId, JsonNode Params)
	{
	}

}

/// <summary>
/// 広告等の回数を数えておく
/// </summary>
public static class PvCountSetter
{
	/// <summary>
	/// Starts as null, is created on the first SetIncrement, and goes back to null after
	/// ClearCounter.
	/// </summary>
	public static Dictionary<string, int> CountDict = null;

	public static bool fStoryQuestSkip = false;
	public static Dictionary<string, int> SkipTutoStoryIdDict = null;

	// PvPリマッチログ用変数
	// リマッチ最初.winloseは1:win,2:lose
	private static List<int> m_PvpRematchJudgeLog = null;
	// リマッチ最初.yesno更は1:rematch,2:not
	private static List<int> m_PvpRematchSelectLog = null;

	//広告視聴で使用するキー;
	public static void SetIncrement(string countType)
	{
		// The first call for a key stores 1 and each later call adds 1. Three calls with the same
		// key leave that key at 3.
		if (CountDict == null) {
			CountDict = new Dictionary<string, int>();
		}
		if (CountDict.ContainsKey(countType)) {
			CountDict[countType]++;
		}
		else {
			CountDict[countType] = 1;
		}

		Console.Log("PvCountSetter.SetIncrement: countType = " + countType + ", Cnt = " + CountDict[countType]);
	}

	public static void ClearCounter()
	{
		// The dictionary is set back to null, not just emptied, so the next SetIncrement creates a
		// fresh one.
		if (CountDict != null) {
			CountDict.Clear();
			CountDict = null;
		}
	}

	// ストーリークエストのスキップ用処理-----------

	public static void SetDictSkipStoryID(string storyId)
	{
		if (SkipTutoStoryIdDict == null) {
			SkipTutoStoryIdDict = new Dictionary<string, int>();
		}
		// The value is always 1, so the dictionary acts as a set of story IDs; adding a repeated
		// ID just overwrites the entry.
		SkipTutoStoryIdDict[storyId] = 1;
		Console.Log("PvCountSetter.SetDictSkipStoryID: storyId = " + storyId);
	}

	public static void ClearSkipStoryIDDict()
	{
		if (SkipTutoStoryIdDict != null) {
			SkipTutoStoryIdDict.Clear();
			SkipTutoStoryIdDict = null;
		}
	}

	// ここから下はPvPリマッチログ関係で使用する処理------

	public static void InitPvPLog()
	{
		// Calling this again replaces both lists, discarding any entries logged so far.
		m_PvpRematchJudgeLog = new List<int>();
		m_PvpRematchSelectLog = new List<int>();
	}

	public static void SetPvPRematchLog(BattleJudge judge, PvpRematchType rematchType)
	{
		// A Win is logged as 1 and any other judge as 2. Rematch is logged as 1 and any other
		// choice as 2. Both lists grow together, so their entries stay aligned by index.
		m_PvpRematchJudgeLog.Add((judge == BattleJudge.Win) ? 1 : 2);
		m_PvpRematchSelectLog.Add((rematchType == PvpRematchType.Rematch) ? 1 : 2);
	}

	public static Dictionary<string, object> PostPvPRematchLogParam()
	{
		// Returns null until InitPvPLog has created both lists.
		if (m_PvpRematchJudgeLog == null || m_PvpRematchSelectLog == null) {
			return null;
		}

		// The dictionary holds the live lists themselves, so entries added after this call also
		// appear in the returned parameters.
		Dictionary<string, object> param = new Dictionary<string, object>()
		{
			{ "winlose", m_PvpRematchJudgeLog },
			{ "yesno", m_PvpRematchSelectLog }
		};
		return param;
	}
}
