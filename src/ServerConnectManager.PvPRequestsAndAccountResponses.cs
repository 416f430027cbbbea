/*
 * Queues PvP requests and handles the server's account, service and status responses. The PvP
 * methods only add category/operate/params dictionaries to m_PostList and send nothing themselves.
 * Button callbacks resend m_LastReqId or quit or open a link. HeaderBundleUpdateCheck compares a
 * header stamp with the stored one before letting finishAction run. Most handlers follow one
 * pattern: on IsErrorParams they call ShowErrorMessage, otherwise they write StaticGameVarbs and
 * PlayerPreference, then notify whichever scene or screen is current, chosen by its name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MiniJSON;
using UnityEngine;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;
using Convert = System.Convert;
using Key = System.String;
using Decimal = System.Decimal;

public partial class ServerConnectManager : IToolboxSingleton
{
	/// <summary>
	/// Only queues the request in m_PostList; it goes out whenever the post list is next sent.
	/// </summary>
	void BeginPvPBattlePlay()
	{
		Dictionary<Key, object> param = MakeBeginMultiBattleParameter();
		Dictionary<Key, object> dict = new Dictionary<Key, object> {
			{ kCategory,	"pvp" },
			{ kOperate,		"beginPvpBattlePlay" },
			{ kParams,		param },
		};
		m_PostList.Add(dict);
	}

	/// <summary>
	/// Needs MultiPlayUserList to hold at least two entries: index 0 is read as host (and supplies
	/// mapId) and index 1 as guest. Each entry must have userId, helperId, charaList and photonId.
	/// fPrivateRoom becomes 1 when the passcode stored for the current play type is non-empty and 0
	/// when it is null or "".
	/// </summary>
	Dictionary<Key, object> MakeBeginMultiBattleParameter()
	{
		PlayType playType = StaticGameVarbs.NowPlayType;

		Dictionary<string, object> retDict = new Dictionary<Key, object>();
		retDict ["matchType"]	= (int) PvP.StaticStatus.SelectMatchingType;
		retDict ["fPrivateRoom"]= string.IsNullOrEmpty(StaticGameVarbs.MultiPasscodeDict[playType]) ? 0 : 1;
		retDict ["mapId"]		= StaticGameVarbs.MultiPlayUserList[0]["mapId"];

		Dictionary<string, object> tempDict = StaticGameVarbs.MultiPlayUserList[0];
		retDict ["hostUserId"]		= tempDict["userId"];
		retDict ["hostHelperId"]	= tempDict["helperId"];
		retDict ["hostList"]		= tempDict["charaList"];
		retDict ["hostPhotonId"]	= tempDict["photonId"];

		tempDict = StaticGameVarbs.MultiPlayUserList[1];
		retDict ["guestUserId"]		= tempDict["userId"];
		retDict ["guestHelperId"]	= tempDict["helperId"];
		retDict ["guestList"]		= tempDict["charaList"];
		retDict ["guestPhotonId"]	= tempDict["photonId"];

		return retDict;
	}

	public string BeginMultiBattleParameter()
	{
		// Builds the same parameters as the queued PvP request, but returns them as a MiniJSON
		// string for callers that need the text form.
		Dictionary<Key, object> dicParam = MakeBeginMultiBattleParameter();
		string			jsonParam = Json.Serialize(dicParam);

		return jsonParam;
	}

	void PvPNiceUser()
	{
		// An absent or empty list queues nothing, so the server is never sent an empty "nice"
		// array.
		if (StaticGameVarbs.BattleNice == null || StaticGameVarbs.BattleNice.Count <= 0) {
			return;
		}

		// ToArray makes a new array, so later changes to BattleNice do not alter the queued
		// parameters.
		string[] targetUserIds = StaticGameVarbs.BattleNice.ToArray();

		if (0 < targetUserIds.Length) {

			Dictionary<string, object> structure = new Dictionary<string, object> {
				{ "nice", targetUserIds }
			};

			Dictionary<Key, object> dict = new Dictionary<Key, object> {
				{ kCategory,	"pvp" },
				{ kOperate,		"pvpNiceUser" },
				{ kParams,		structure },
			};

			m_PostList.Add(dict);
		}
	}

	void PvPRematchLog()
	{
		// A null result means there is no rematch data to log, and no request is queued.
		Dictionary<string, object> retDict = PvCountSetter.PostPvPRematchLogParam();
		if (retDict == null) {
			return;
		}

		Dictionary<Key, object> dict = new Dictionary<Key, object> {
			{ kCategory,	"pvp" },
			{ kOperate,		"insertRematchLog" },
			{ kParams,		retDict },
		};

		m_PostList.Add(dict);
	}

	public void RetryBtnAct()
	{
		// Resends the last request with 0 and an empty serial, then closes the message box. The
		// send happens before the close.
		SendPostRequest(m_LastReqId, 0, String.Empty);
		Toolbox.Get<MessageBoxManager>().Close(Toolbox.Get<MessageBoxManager>().CloseCompetedCallback);
	}

	public void TimeOutRetryBtnAct()
	{
		// Unlike RetryBtnAct, this passes 1 with the stored m_RetrySerial and puts m_LastReqId
		// back into m_RequestQue. It does not close the message box.
		SendPostRequest(m_LastReqId, 1, m_RetrySerial);
		m_RequestQue.Add(m_LastReqId);
	}

	public void CheckSerialBtnAct()
	{
		// Sends ReqID.CheckSerial with the same 0 and empty-serial arguments as a plain retry.
		SendPostRequest(ReqID.CheckSerial, 0, String.Empty);
	}

	public void OutSideLinkURL()
	{
		// Only an empty string is filtered out here; any other value is passed to
		// Application.OpenURL.
		if (StaticGameVarbs.OutsideUrl != String.Empty) {
			Application.OpenURL(StaticGameVarbs.OutsideUrl);
		}
	}

	public void CancelBtnAct()
	{
		// Only writes a log line. It serves as the button action for the name-change confirmation
		// box below.
		Console.Log("CancelBtnAct.", true);
	}

	public void AppQuit()
	{
		Application.Quit();
	}

	/// <summary>
	/// Decides whether finishAction runs now or only after an update prompt. There are three
	/// branches: skip the check, adopt the incoming stamp silently, or compare the two stamps.
	/// finishAction runs right away in every case except the one where the header stamp parses as
	/// later than the stored stamp. In that case it is handed to MessageBoxMgr.Close once the index
	/// reload finishes.
	/// </summary>
	void HeaderBundleUpdateCheck(ReqID reqId, string bundleUpdate, Action finishAction)
	{
		bool isUpdate		= false;
		string sceneName	= string.Empty;

		// With no current scene object, sceneName stays empty and no scene-name test matches. The
		// message-box and download tests still apply.
		if (Toolbox.Get<SceneManager>().CurrentSceneObject != null) {
			sceneName = Toolbox.Get<SceneManager>().CurrentSceneObject.name;
		}

		// FirstUpdateHome always skips the check. PlayTimeCounter skips it while on one of the
		// listed PvP or multiplayer scenes, while a message box is open, or while bundles are
		// downloading.
		if ((reqId == ReqID.FirstUpdateHome)
			|| ((reqId == ReqID.PlayTimeCounter)
			&& ((sceneName == "ScenePvPOpponentSelect") || (sceneName == "ScenePvPOpponentConfirm")
				|| (sceneName == "SceneMultiParticipation") || (sceneName == "SceneMultiRoomLastConfirmation")
				|| (sceneName == "SceneMultiBattle") || MessageBoxMgr.IsOpen || Toolbox.Get<AssetBundleManager>().IsDownloading))) {
			isUpdate = false;
		}
		else if (string.IsNullOrEmpty(PlayerPreference.BundleUpdate) || StaticGameVarbs.IsBootBundleListUpdate) {
			PlayerPreference.BundleUpdate	= bundleUpdate;
			StaticGameVarbs.IsBootBundleListUpdate	= false;
		}
		else {
			DateTime	nowTime;

			// Both stamps must parse as DateTime. If the stored stamp fails to parse, an error is
			// logged and finishAction runs. If the header stamp fails to parse, nothing is logged
			// and finishAction runs.
			if (DateTime.TryParse(PlayerPreference.BundleUpdate, out nowTime)) {
				DateTime updateTime;

				if (DateTime.TryParse(bundleUpdate, out updateTime)) {
					// An equal or earlier header stamp is not an update. For example, if both
					// parse to the same instant, no box is shown and finishAction runs at the end.
					if (updateTime > nowTime) {
						Console.LogWarning("HeaderBundleUpdateCheck: Update!!! :" + bundleUpdate, true);
						string updateTitle	= SystemText.GetText("txt_server_update");
						string updateMsg	= SystemText.GetText("txt_server_0015");
						// A single action means the box shows a single button. Pressing it starts
						// the index reload.
						Action[] actionList	= new Action[1];

						// The stored stamp is written only after the index reloads successfully.
						// After a failure the old stamp stays, so the next check prompts again.
						// On that path the box is still closed and finishAction still runs.
						actionList [0] = () => {
							// The event receiver is switched off and the loading indicator shown
							// while InitializeIndex runs. Both the success and error callbacks
							// switch them back.
							Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);
							LoadIndicatorMgr.SetRun(true, LoadIndicatorManager.Type.Loading);
							Toolbox.Get<AssetBundleManager>().InitializeIndex(
								() => {
									PlayerPreference.BundleUpdate = bundleUpdate;
									Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
									LoadIndicatorMgr.SetRun(false, LoadIndicatorManager.Type.Loading);
									MessageBoxMgr.Close(finishAction);
								},
								(errorText) => {
									Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
									LoadIndicatorMgr.SetRun(false, LoadIndicatorManager.Type.Loading);
									MessageBoxMgr.Close(finishAction);
								});
						};
						// Before the box opens, the indicator is hidden and the receiver
						// re-enabled. The button action reverses both while it reloads.
						LoadIndicatorMgr.SetRun(false, LoadIndicatorManager.Type.Loading);
						Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
						MessageBoxMgr.SetActive(updateTitle, updateMsg, 22, null, actionList, false, null,
							MessageBoxManager.MsBtnActionType.Onece);
						// Stops the call at the end so that finishAction does not run twice; the
						// box's callbacks own it from here.
						isUpdate = true;
					}
				}
			}
			else {
				Console.LogError("HeaderBundleUpdateCheck: Not Found. :" + bundleUpdate, true);
			}
		}

		if (!isUpdate) {
			finishAction();
		}
	}

	/// <summary>
	/// Unlike the other handlers, this one does not call IsErrorParams. The preference writes
	/// happen whether or not fReset is set, and they come after any AppReset. With fReset set, the
	/// method returns before UI updates, user-ID registration, status creation and the start-up
	/// action.
	/// </summary>
	void FirstRunResponse(ReqID reqId, JsonNode Params)
	{
		if (Params["fReset"].Get<long>() != 0L) {
			// ゲーム変数を初期化する
			StaticGameVarbs.AppReset();
		}

		StaticGameVarbs.InHomeOpenNewsInfo = false;	// 最初にHOMEを開かないようにする

		NetworkConsole.Log(string.Format("WoS ID : {0}\nUserID : {1}\n",
			Params[kWoSId].Get<Key>(),
			Params["userid"].Get<Key>()), true);

		PlayerPreference.WoSID			= Params[kWoSId].Get<Key>();
		PlayerPreference.BfToken		= Params["token"].Get<Key>();
		PlayerPreference.UserId			= Params["userid"].Get<Key>();
		// Sets the fresh-account state: first-user flag on, tutorial progress at Default, and no
		// pending device-transfer code.
		PlayerPreference.FirstUser		= true;
		PlayerPreference.TutorialProgress = Tutorial.Progress.Default;
		PlayerPreference.DeviceMoveCode = string.Empty;

		if (Params["fReset"].Get<long>() != 0L) {
			// ここでは処理を行わない
			return;
		}

		// DL済みの媒体だとリセット通信が走らない為、ここでタイトルUIの表示を更新する
		if (Toolbox.Get<GarbezaScreenManager>().CurrentScreenName == "ScreenTitle") {
			ScreenTitle scene = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenTitle;
			scene.ShowUserId(PlayerPreference.UserId);
		}

		// Hands the app version and the new user ID to the managers fetched from Toolbox.
		Toolbox.Get<TapjoyManager>().SetAppVersion(NativeUnityPlugin.GetApplicationVersion());
		Toolbox.Get<TapjoyManager>().SetUserID(PlayerPreference.UserId);
		Toolbox.Get<PartytrackManager>().SetUserID(PlayerPreference.UserId);

		// A new status object holding only the ID and an optional name. The other fields stay at
		// their defaults until a user-status response fills them.
		StaticGameVarbs.PlayerUserStatus = new UserStatusData();
		StaticGameVarbs.PlayerUserStatus.UserID = PlayerPreference.UserId;

		// The name may be absent or null, and reading it as object first keeps a missing name from
		// being written.
		if (Params["name"].Get<object>() != null) {
			StaticGameVarbs.PlayerUserStatus.Name = Params["name"].Get<Key>();
		}

		// Invoked once and then cleared, so a later first-run or signing response does not call it
		// again.
		if (m_StartUpFinishAction != null) {
			m_StartUpFinishAction();
			m_StartUpFinishAction	= null;
		}
	}

	/// <summary>
	/// Mirrors the non-reset tail of FirstRunResponse, but only refreshes the token and user ID. It
	/// clears AidSerial and leaves WoSID and FirstUser as they were.
	/// </summary>
	void SigningRunResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage(Params);
		}
		else {
			PlayerPreference.BfToken		= Params["token"].Get<Key>();
			PlayerPreference.AidSerial		= String.Empty;
			PlayerPreference.UserId			= Params["userid"].Get<Key>();

			// Unityコンソールにメッセージログ
			NetworkConsole.Log("UserId: " + Params["userid"].Get<Key>() + ". refreshed Token.", true);


			// DL済みの媒体だとリセット通信が走らない為、ここでタイトルUIの表示を更新する
			if (Toolbox.Get<GarbezaScreenManager>().CurrentScreenName == "ScreenTitle") {
				ScreenTitle scene = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenTitle;
				scene.ShowUserId(PlayerPreference.UserId);
			}

			Toolbox.Get<TapjoyManager>().SetAppVersion(NativeUnityPlugin.GetApplicationVersion());
			Toolbox.Get<TapjoyManager>().SetUserID(PlayerPreference.UserId);
			Toolbox.Get<PartytrackManager>().SetUserID(PlayerPreference.UserId);

			StaticGameVarbs.PlayerUserStatus = new UserStatusData();
			StaticGameVarbs.PlayerUserStatus.UserID = PlayerPreference.UserId;

			if (Params["name"].Get<object>() != null) {
				StaticGameVarbs.PlayerUserStatus.Name = Params["name"].Get<Key>();
			}

			if (m_StartUpFinishAction != null) {
				m_StartUpFinishAction();
				m_StartUpFinishAction	= null;
			}
		}
	}

	/// <summary>
	/// On error, deviceMoveNewClear is reset to 0. On success, the code and its date are stored in
	/// StaticGameVarbs and the code is also persisted, before the transfer UI is looked up.
	/// </summary>
	void CodeIssueResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage( Params );
			StaticGameVarbs.deviceMoveNewClear = 0;
		}
		else {
			StaticGameVarbs.deviceMoveCode = Params["code"].Get<Key>();
			StaticGameVarbs.deviceMoveDate = Params["date"].Get<Key>();

			PlayerPreference.DeviceMoveCode = StaticGameVarbs.deviceMoveCode;

			GameObject anchorObject = null;
			// The UI lookup path is FrontGUI panel, then AnchorTransfer, then FILE_DEF_PATH/Root.
			// If any link is missing, the notification is skipped, but the code is already saved.
			GameObject baseObject	= Toolbox.Get<GarbezaScreenManager>().GetPanel(GarbezaScreenManager.Layer.FrontGUI);
			if (Utility.FindChildNullCheck(baseObject.transform, "AnchorTransfer", out anchorObject)) {
				string pathStr	= String.Empty;
				bool   tempBool = false;
				pathStr = string.Format("{0}/Root", GameConst.FILE_DEF_PATH);
				if (Utility.FindChildNullCheck(anchorObject.transform, pathStr, out anchorObject)) {
					DeviceTransferUI target;
					tempBool = Utility.ComponentNullCheck<DeviceTransferUI>(anchorObject, out target);
					if (!tempBool) {
						return;
					}
					target.ResponsedCodeIssue();
				}
			}
		}
	}

	/// <summary>
	/// Acts only when the response carries a WoS ID; without one, nothing changes.
	/// </summary>
	void DeviceMoveResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage(Params);
		}
		else {
			if (Params[kWoSId].Get<object>() != null) {
				GameObject anchorObject = null;
				GameObject baseObject	= Toolbox.Get<GarbezaScreenManager>().GetPanel(GarbezaScreenManager.Layer.FrontGUI);
				if (Utility.FindChildNullCheck(baseObject.transform, "AnchorTransfer", out anchorObject)) {
					DeviceTransferUI target = null;
					string           pathStr = string.Format("{0}/Root", GameConst.FILE_DEF_PATH);
					if (Utility.FindChildNullCheck(anchorObject.transform, pathStr, out anchorObject)) {
						// A Root found without a DeviceTransferUI returns here, before the new WoS
						// ID, token and user ID are written. A missing AnchorTransfer or Root
						// instead falls through to the writes.
						if (!Utility.ComponentNullCheck<DeviceTransferUI>(anchorObject, out target)) {
							return;
						}
						// The UI is notified before the preferences are overwritten, so at that
						// moment PlayerPreference still holds the old IDs.
						target.ResponsedDeviceMove();
					}
				}
				PlayerPreference.WoSID			= Params[kWoSId].Get<Key>();
				PlayerPreference.BfToken		= Params["token"].Get<Key>();
				PlayerPreference.UserId			= Params["userid"].Get<Key>();
				// FirstUser is false because the account was moved in from another device rather
				// than created.
				PlayerPreference.FirstUser		= false;
				
				// DL済みの媒体だとリセット通信が走らない為、ここでタイトルUIの表示を更新する
				if (Toolbox.Get<GarbezaScreenManager>().CurrentScreenName == "ScreenTitle") {
					ScreenTitle scene = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenTitle;
					scene.ShowUserId(PlayerPreference.UserId);
				}
			}
		}
	}

	void PushNotifyTokenResponse(ReqID reqId, JsonNode Params)
	{
		// Only errors have an effect here; a successful response changes nothing.
		if (IsErrorParams(Params)) {
			ShowErrorMessage(Params);
		}
		else {
		}
	}

	/// <summary>
	/// Has no error check and rebuilds the service master data. Ruby and gold item tables are
	/// recreated on every call, and a repeated Id keeps the last entry. A gold item's price is
	/// stored as its FaceValue.
	/// </summary>
	void ServiceStatusResponse(ReqID reqId, JsonNode Params)
	{
		StaticGameVarbs.ServiceStatus	= ServiceStatusData.SetDataFormat(Params);

		EnhancementMaster.GradeBnsPlus = (int)Params["gradeAddParam"].Get<long>();

		StaticGameVarbs.RubyItemFormat = new Dictionary<int, RubyItemData>();
		for (int itr = 0; itr < Params["itemRuby"].Count; itr++) {
			JsonNode        node = Params["itemRuby"][itr];
			RubyItemData    data = new RubyItemData();
			data.Id = (int)node["Id"].Get<long>();
			data.Name = node["name"].Get<Key>();
			data.Detail = node["detail"].Get<Key>();
			data.IconId = node["iconId"].Get<Key>();

			StaticGameVarbs.RubyItemFormat[data.Id] = data;
		}

		StaticGameVarbs.GoldItemFormat = new Dictionary<int, GoldItemData>();
		for (int itr = 0; itr < Params["itemGold"].Count; itr++) {
			JsonNode        node = Params["itemGold"][itr];
			GoldItemData    data = new GoldItemData();
			data.Id = (int)node["Id"].Get<long>();
			data.Name = node["name"].Get<Key>();
			data.Detail = node["detail"].Get<Key>();
			data.IconId = node["iconId"].Get<Key>();
			data.FaceValue = (int)node["price"].Get<long>();

			StaticGameVarbs.GoldItemFormat[data.Id] = data;
		}

		// バナー情報取得
		if (Params["homeBanners"].Get<object>() != null && Params["loadScreenBanner"].Get<object>() != null) {
			BannerInfo.Parse(Params, "homeBanners");
			BannerInfo.Parse(Params, "loadScreenBanner");
		}

		// キャラクター情報取得
		if (Params["charaList"].Get<object>() != null) {
			StaticGameVarbs.UniqueCharacterList = new Dictionary<Key, CharacterData>();
			StaticGameVarbs.UniqueCharaSortOrder = new List<int>();
			for (int i = 0, iLen = Params["charaList"].Count; i < iLen; i++) {
				CharacterData tmpData	= new CharacterData();

				tmpData.Id				= (int)Params["charaList"][i]["Id"].Get<long>();
				tmpData.Name			= Params["charaList"][i]["name"].Get<Key>();
				tmpData.ModelId			= Params["charaList"][i]["modelId"].Get<Key>();
				// The "_icn" suffix matches the keys built for TitleToBattleBaseBundleList below.
				// For example, modelId "c01" gives "c01_icn".
				tmpData.IconName		= tmpData.ModelId + "_icn";

				StaticGameVarbs.UniqueCharacterList[tmpData.Id.ToString()] = tmpData;
				// A repeated Id overwrites its dictionary entry but is added to
				// UniqueCharaSortOrder a second time.
				StaticGameVarbs.UniqueCharaSortOrder.Add(tmpData.Id);
			}
		}

		// Rebuilt from whatever UniqueCharacterList now holds. Each icon name maps to 1, so
		// repeated model IDs collapse into one key.
		StaticGameVarbs.TitleToBattleBaseBundleList = new Dictionary<string, int>();

		string[] names = StaticGameVarbs.UniqueCharacterList.Keys.ToArray();
		for (int i = 0; i < names.Length; i++) {
			string modelId	= StaticGameVarbs.UniqueCharacterList[names[i]].ModelId + "_icn";
			StaticGameVarbs.TitleToBattleBaseBundleList[modelId] = 1;
		}
	}

	void PlayTimeCounterResponse(ReqID reqId, JsonNode Params)
	{
		// Errors are ignored without a message, and the play timer is not started.
		if (IsErrorParams(Params)) {
			// NOP	O.o;
		}
		else {
			StaticGameVarbs.StartPlayTimeCount();	// プレイタイマーのカウントを始める

			// LoginCountReport
			if (reqId == ReqID.PlayTimeCounter) {
				Toolbox.Get<TapjoyManager>().SetUserBasicStatus(StaticGameVarbs.PlayerUserStatus.Level, 0);
				Toolbox.Get<TapjoyManager>().SetUserExtendStatus(StaticGameVarbs.PlayerUserStatus.Ruby,
																 StaticGameVarbs.PlayerUserStatus.FreeRuby,
																 StaticGameVarbs.PlayerUserStatus.ChargedRuby,
					StaticGameVarbs.PlayerUserStatus.Gold, StaticGameVarbs.PlayerUserStatus.LoginDayTotal);
			}
		}
	}

	void PvCounterResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			// NOP	O.o;
		}
		else {
			// The counters are cleared only after a successful post, so they remain after a failed
			// one.
			PvCountSetter.ClearCounter();
		}
	}

	void SkipTutorialStoryIdsResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			// NOP	O.o;
		}
		else {
			// As with the counters, the skipped story IDs are cleared only when the server
			// accepted them.
			PvCountSetter.ClearSkipStoryIDDict();
		}
	}

	/// <summary>
	/// The result is routed by the current scene. Errors reach SceneInputName as false. On success,
	/// SceneHome renames the existing status and shows a confirmation box, and SceneInputName gets
	/// a fresh status object. A response without a name changes nothing.
	/// </summary>
	void UserNameSignResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage( Params );
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneInputName") {
				SceneInputName scene	= Toolbox.Get<SceneManager>().CurrentScene as SceneInputName;
				scene.ResponsedNameEntry(false);
			}
		}
		else {
			if (Params["name"].Get<object>() != null) {
				if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneHome") {
					StaticGameVarbs.PlayerUserStatus.Name = Params["name"].Get<Key>();
					// The scene test uses SceneManager but the cast uses GarbezaScreenManager's
					// current screen, so both must agree on Home.
					ScreenHome scene = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenHome;
					scene.ResponsedEditUserName();

					string	titleStr	= SystemText.GetText("txt_sys_0020");
					string	msgStr		= string.Format(SystemText.GetText("txt_server_0010"), StaticGameVarbs.PlayerUserStatus.Name);
					
					// CancelBtnAct only logs, so the confirmation box's button just dismisses it
					// through the box's own handling.
					Action[]	actionList = new Action[]{ CancelBtnAct };
					Toolbox.Get<MessageBoxManager>().SetActive(titleStr, msgStr, 22, null, actionList, true, null,
						MessageBoxManager.MsBtnActionType.Always);
				}
				else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneInputName") {
					StaticGameVarbs.PlayerUserStatus = new UserStatusData();
					StaticGameVarbs.PlayerUserStatus.UserID = PlayerPreference.UserId;
					StaticGameVarbs.PlayerUserStatus.Name = Params["name"].Get<Key>();
					SceneInputName scene = Toolbox.Get<SceneManager>().CurrentScene as SceneInputName;
					scene.ResponsedNameEntry(true);
				}
			}
		}
	}

	void UserAgeSelectStatusResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage(Params);
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSelectAge") {
				SceneSelectAge scene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectAge;
				scene.ResponsedCharacterData(false);
			}
		}
		else {
			// Any nonzero enabledSkipInfo enables tutorial skip.
			StaticGameVarbs.isTutorialSkipValid = !(Params["enabledSkipInfo"].Get<long>() == 0L);
			
			StaticGameVarbs.AgeCharaList = new Dictionary<AgeType, List<CharaStatusData>>();
			// Reads the keys "1", "2" and "3" and stores each list under the AgeType with that
			// number.
			for (int i = 1; i < 4; i++) {
				List<CharaStatusData> charaList = new List<CharaStatusData>();
				for (int j = 0; j < Params[i.ToString()].Count; j++) {
					JsonNode        node = Params[i.ToString()][j];
					CharaStatusData data = new CharaStatusData();
					data.Chara = new CharacterData();
					data.Chara.Id = (int)node["Id"].Get<long>();
					data.Chara.Name = node["name"].Get<Key>();
					data.Chara.ModelId = node["modelId"].Get<Key>();

					data.Weapon = new WeaponData();
					data.Weapon.ModelId = node["wepModelId"].Get<Key>();

					data.Costume = new CostumeData();
					data.Costume.ModelId = node["cosModelId"].Get<Key>();

					charaList.Add(data);
				}
				StaticGameVarbs.AgeCharaList[(AgeType)i] = charaList;
			}

			// The scene is notified only after all three lists are built, so it can read
			// AgeCharaList right away.
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSelectAge") {
				SceneSelectAge scene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectAge;
				scene.ResponsedCharacterData(true);
			}
		}
	}

	void UserAgeDoneResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage(Params);
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSelectAge") {
				SceneSelectAge scene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectAge;
				scene.ResponsedDoneAge(false);
			}
		}
		else {
			// Without myAge, nothing is stored and SceneSelectAge is not notified of success.
			if (Params["myAge"].Get<object>() != null) {
				// The status object may not exist yet, but the preference is written regardless.
				if (StaticGameVarbs.PlayerUserStatus != null) {
					#pragma warning disable S3358
					StaticGameVarbs.PlayerUserStatus.MyAge = (AgeType)(int)Params["myAge"].Get<long>();
					#pragma warning restore S3358
				}
				#pragma warning disable S3358
				PlayerPreference.SelectedAge = (AgeType)(int)Params["myAge"].Get<long>();
				#pragma warning restore S3358
			
				if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneSelectAge") {
					SceneSelectAge scene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectAge;
					scene.ResponsedDoneAge(true);
				}
			}
		}
	}

	/// <summary>
	/// Forwards the outcome to SceneTutorial as false or true, and does nothing on any other scene.
	/// </summary>
	void BattleTutorialSkipResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage( Params );
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneTutorial") {
				SceneTutorial scene	= Toolbox.Get<SceneManager>().CurrentScene as SceneTutorial;
				scene.ResponsedTutorialSkip(false);
			}
		}
		else {
			if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneTutorial")
			{
				SceneTutorial scene	= Toolbox.Get<SceneManager>().CurrentScene as SceneTutorial;
				scene.ResponsedTutorialSkip(true);
			}
		}
	}

	/// <summary>
	/// Replaces PlayerUserStatus with a new object built entirely from the response. Every other
	/// handler that reads or patches the status sees these values next.
	/// </summary>
	void UserStatusResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			// NOP	O.o;
		}
		else {
			StaticGameVarbs.PlayerUserStatus				= new UserStatusData();
			StaticGameVarbs.PlayerUserStatus.UserID			= Params["userId"].Get<Key>();
			StaticGameVarbs.PlayerUserStatus.Name			= Params["name"].Get<Key>();
			StaticGameVarbs.PlayerUserStatus.LoginDayTotal	= (int)Params["loginDayCnt"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.Nice			= (int)Params["nice"].Get<long>();

			#pragma warning disable S3358
			StaticGameVarbs.PlayerUserStatus.MyAge			= (AgeType)(int)Params["myAge"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.Level			= (int)Params["level"].Get<long>();			// プレイヤーレベル
			StaticGameVarbs.PlayerUserStatus.MaxLevel		= (int)Params["maxLevel"].Get<long>();		// プレイヤー上限レベル
			StaticGameVarbs.PlayerUserStatus.PrevExp		= (int)Params["prevExp"].Get<long>();		// 現在レベルでの初期経験値
			StaticGameVarbs.PlayerUserStatus.NowExp			= (int)Params["nowExp"].Get<long>();		// 累計経験値現在値
			StaticGameVarbs.PlayerUserStatus.TargetExp		= (int)Params["targetExp"].Get<long>();		// 経験値現在値
			StaticGameVarbs.PlayerUserStatus.NowStamina		= (int)Params["nowStamina"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.MaxStamina		= (int)Params["maxStamina"].Get<long>();
			// Resets the recovery-counted flag, since the stamina timing fields that follow come
			// fresh from the server.
			StaticGameVarbs.PlayerUserStatus.IsRecoverCounted = false;
			StaticGameVarbs.PlayerUserStatus.RecoverStaminaSec	= (int)Params["recoverStaminaSec"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.RecoverPerSec		= (int)Params["recoverPerSec"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.RecoverPerStamina	= (int)Params["recoverPerStamina"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.Ruby			= (int)Params["ruby"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.FreeRuby		= (int)Params["freeRuby"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.ChargedRuby	= (int)Params["chargeRuby"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.Gold			= (int)Params["gold"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.CarryItemNow	= (int)Params["carryItemNow"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.CarryItemMax	= (int)Params["carryItemMax"].Get<long>();

			// The castle's model, level, HP and defence come from the nested "castle" object.
			StaticGameVarbs.PlayerUserStatus.ModelId		= Params["castle"]["modelId"].Get<Key>();
			StaticGameVarbs.PlayerUserStatus.Variation		= (int)Params["castle"]["lv"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.Hp				= (int)Params["castle"]["hp"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.Defence		= (int)Params["castle"]["def"].Get<long>();

			StaticGameVarbs.PlayerUserStatus.CoopState		= (UserStatusData.FuncState)(int)Params["coopUnLock"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.PvpState		= (UserStatusData.FuncState)(int)Params["pvpUnLock"].Get<long>();
			StaticGameVarbs.PlayerUserStatus.GuildState		= (UserStatusData.FuncState)(int)Params["gvgUnLock"].Get<long>();

			PlayerPreference.SelectedAge = StaticGameVarbs.PlayerUserStatus.MyAge;

			// A nonzero flag forces tutorial progress to End. A zero flag leaves progress as it
			// was and never moves it back.
			if (Params["doneGachaTutorial"].Get<long>() != 0L) {
				PlayerPreference.TutorialProgress = Tutorial.Progress.End;
			}
			#pragma warning restore S3358

			int rankId = (int)Params["pvpRankId"].Get<long>();
			PvP.BattleRankData rankData = PvP.BattleRankMaster.GetRankData(rankId);
			// An unknown rank ID leaves MyBpRank at the new object's default.
			if (rankData != null) {
				rankData.SetUserRankDataFormat((int)Params["nowBp"].Get<long>());
				StaticGameVarbs.PlayerUserStatus.MyBpRank = rankData;
			}

			// スタミナ更新
			if (StaticGameVarbs.MyStamina != null) {
				// Runs after every field is set, so the stamina tracker sees the complete new
				// status.
				StaticGameVarbs.MyStamina.UpdateStamina(StaticGameVarbs.PlayerUserStatus);
			}

			// Unityコンソールにメッセージログ
			NetworkConsole.Log(string.Format("MyAge = {0}, Stamina: {1}/{2} ({3}) : {4}.sec = {5}",
				StaticGameVarbs.PlayerUserStatus.MyAge,
				StaticGameVarbs.PlayerUserStatus.NowStamina, StaticGameVarbs.PlayerUserStatus.MaxStamina,
				StaticGameVarbs.PlayerUserStatus.RecoverStaminaSec,
				StaticGameVarbs.PlayerUserStatus.RecoverPerSec, StaticGameVarbs.PlayerUserStatus.RecoverPerStamina), true);
			
			// UserAndServiceStatus on SceneTitle goes to the tutorial setup. Every other case
			// refreshes ScreenHome, but only if that screen is current.
			if (reqId == ReqID.UserAndServiceStatus
				&& Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneTitle") {
				SceneTitle scene = Toolbox.Get<SceneManager>().CurrentScene as SceneTitle;
				scene.TutorialUserSetupResponse(true);
			}
			else {
				if (Toolbox.Get<GarbezaScreenManager>().CurrentScreenName == "ScreenHome") {
					ScreenHome scene = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenHome;
					scene.ShowUpdateUserData();
				}
			}

			// The same status report as the PlayTimeCounter path, here sent for the first home
			// update.
			if (reqId == ReqID.FirstUpdateHome) {
				Toolbox.Get<TapjoyManager>().SetUserBasicStatus(StaticGameVarbs.PlayerUserStatus.Level, 0);
				Toolbox.Get<TapjoyManager>().SetUserExtendStatus(
					StaticGameVarbs.PlayerUserStatus.Ruby,
					StaticGameVarbs.PlayerUserStatus.FreeRuby,
					StaticGameVarbs.PlayerUserStatus.ChargedRuby,
					StaticGameVarbs.PlayerUserStatus.Gold,
					StaticGameVarbs.PlayerUserStatus.LoginDayTotal);
			}
		}
	}

	/// <summary>
	/// On success, the whole response dictionary is saved under JsonDBID.UserLog before ScreenHome
	/// is told. Other request IDs routed here save without notifying any screen.
	/// </summary>
	void UserLogResponse(ReqID reqId, JsonNode Params)
	{
		if (IsErrorParams(Params)) {
			ShowErrorMessage(Params);
			if (reqId == ReqID.UserLog && Toolbox.Get<GarbezaScreenManager>().CurrentScreenName == "ScreenHome") {
				ScreenHome scene = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenHome;
				scene.ConnResponsedUserDetailLog(false);
			}
		}
		else {
			JsonDbFiler.Save(Params.Get<Dictionary<Key, object>>(), JsonDBID.UserLog, string.Empty);
			
			if (reqId == ReqID.UserLog && Toolbox.Get<GarbezaScreenManager>().CurrentScreenName == "ScreenHome") {
				ScreenHome scene = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenHome;				
				scene.ConnResponsedUserDetailLog(true);
			}
		}
	}
}
