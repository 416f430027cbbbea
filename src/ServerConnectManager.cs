/*
 * Builds, sends and routes the game's server requests, with a RequestClient component doing the
 * transport. A public PostRequest overload asks IsRequestPermitCheck for leave, may store the
 * shared callbacks, and calls SendPostRequest. That method starts a new post list, makes a serial
 * on the first attempt, queues the ReqID, adds the common parameters and the per-request body, and
 * hands the list to the client. Replies come back through DidFinishResponse or
 * DidFinishNonEncryptedResponse, which dequeue the request and pass each element to handlers by
 * its operate name. Awake must run before any request, because it creates the client and the
 * queue.
 */
using JsonFx.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ServerConnectManager : IToolboxSingleton
{
	private readonly string kSerialId = "aid";

	private readonly string kVersion = "ver";

	private readonly string kBundleUp = "bundle";

	private readonly string kCategory = "category";

	private readonly string kOperate = "operate";

	private readonly string kResponse = "response";

	private readonly string kParams = "params";

	private readonly string kWoSId = "wosid";

	private readonly string kErrorCode = "errorCode";

	/// <summary>
	/// Added in Awake and null until then, which is why GetRequestBaseURL checks it.
	/// </summary>
	private RequestClient m_ReqClient;

	/// <summary>
	/// Replaced with a new list on every send, so no parameters carry over from one request to the
	/// next; a null here after the builder has run means nothing is posted.
	/// </summary>
	private List<object> m_PostList;

	/// <summary>
	/// Pending request IDs in send order; an ID is added only on a request's first attempt and
	/// removed when any reply for it arrives.
	/// </summary>
	private List<ReqID> m_RequestQue;

	/// <summary>
	/// Two-digit hex sequence number built into each serial; it stays in 0..255 and wraps back to
	/// 0.
	/// </summary>
	private int m_RequestCount;

	private ReqID m_LastReqId;

	/// <summary>
	/// Cleared at the start of every send, so it only ever holds the code from the latest request.
	/// </summary>
	private string m_CatchErrorCode = string.Empty;

	private string m_RetrySerial;

	/// <summary>
	/// Set by AppStartUp from its finishCallback argument.
	/// </summary>
	private Action m_StartUpFinishAction;

	/// <summary>
	/// The three callbacks are single shared slots rather than per request, so a later PostRequest
	/// that sets them overwrites those of a request still in flight.
	/// </summary>
	private Action normalResponseCallback;

	private Action errorResponseCallback;

	private Action connectionErrorCallback;

	/// <summary>
	/// Never returns null: a null backing value is turned into string.Empty before it is returned.
	/// </summary>
	public string CatchErrorCode
	{
		get
		{
			if (string.IsNullOrEmpty(this.m_CatchErrorCode))
			{
				this.m_CatchErrorCode = string.Empty;
			}
			return this.m_CatchErrorCode;
		}
	}

	/// <summary>
	/// These helper accessors look the service up in Toolbox on every read rather than caching it.
	/// </summary>
	private GarbezaSystemText SystemText
	{
		get
		{
			return Toolbox.Get<GarbezaSystemText>();
		}
	}

	private LoadIndicatorManager LoadIndicatorMgr
	{
		get
		{
			return Toolbox.Get<LoadIndicatorManager>();
		}
	}

	private MessageBoxManager MessageBoxMgr
	{
		get
		{
			return Toolbox.Get<MessageBoxManager>();
		}
	}

	private GarbezaScreenManager ScreenManager
	{
		get
		{
			return Toolbox.Get<GarbezaScreenManager>();
		}
	}

	/// <summary>
	/// Adds the RequestClient to this GameObject, resets the queue and counter, and registers this
	/// instance in Toolbox; requests sent before this runs would have no client.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		this.m_ReqClient = base.gameObject.AddComponent<RequestClient>();
		this.m_RequestQue = new List<ReqID>();
		this.m_RequestCount = 0;
		Toolbox.Set<ServerConnectManager>(this);
	}

	/// <summary>
	/// Callbacks are not cleared after a reply in the code here, so callers that want the next
	/// request to fire no callback must call this first.
	/// </summary>
	public void ClearResponseCallback()
	{
		this.normalResponseCallback = null;
		this.errorResponseCallback = null;
		this.connectionErrorCallback = null;
	}

	/// <summary>
	/// Returns string.Empty when Awake has not yet created the client.
	/// </summary>
	public string GetRequestBaseURL()
	{
		if (this.m_ReqClient == null)
		{
			return string.Empty;
		}
		return this.m_ReqClient.BaseURL;
	}

	/// <summary>
	/// Picks the boot request from what is stored in PlayerPreference and keeps finishCallback for
	/// later; the stamina handler is attached only if none exists yet.
	/// </summary>
	public void AppStartUp(Action finishCallback)
	{
		this.m_StartUpFinishAction = finishCallback;
		StaticGameVarbs.IsBootBundleListUpdate = true;
		if (StaticGameVarbs.MyStamina == null)
		{
			StaticGameVarbs.MyStamina = Utility.SetComponent<StaminaHandler>(base.gameObject);
		}
		NetworkConsole.Log("Boot WoS ID: " + PlayerPreference.WoSID + " Aid: " + PlayerPreference.AidSerial, true);
		// With no WoS ID the boot sends FirstRun; with a WoS ID but no Aid serial it sends
		// SigningRun; with both it sends CheckSerial.
		if (PlayerPreference.WoSID == string.Empty)
		{
			this.PostRequest(ReqID.FirstRun, string.Empty);
		}
		else if (PlayerPreference.AidSerial == string.Empty)
		{
			this.PostRequest(ReqID.SigningRun, string.Empty);
		}
		else
		{
			this.PostRequest(ReqID.CheckSerial, string.Empty);
		}
	}

	/// <summary>
	/// Leaves all three stored callbacks untouched, so callbacks set by an earlier call stay in
	/// place. The serial argument is only a default, because SendPostRequest replaces it when
	/// callCount is 0.
	/// </summary>
	public void PostRequest(ReqID reqId, string serial = "")
	{
		if (this.IsRequestPermitCheck(reqId))
		{
			this.SendPostRequest(reqId, 0, serial);
		}
	}

	/// <summary>
	/// Replaces the normal and error callbacks but keeps whatever connection-error callback was
	/// stored before. Nothing is stored when the permit check fails.
	/// </summary>
	public void PostRequest(ReqID reqId, Action normalCallback, Action errorCallback)
	{
		if (this.IsRequestPermitCheck(reqId))
		{
			this.normalResponseCallback = normalCallback;
			this.errorResponseCallback = errorCallback;
			this.SendPostRequest(reqId, 0, string.Empty);
		}
	}

	/// <summary>
	/// Replaces all three callbacks, and only when IsRequestPermitCheck allows the request.
	/// </summary>
	public void PostRequest(ReqID reqId, Action normalCallback, Action errorCallback, Action connectionCalback)
	{
		if (this.IsRequestPermitCheck(reqId))
		{
			this.normalResponseCallback = normalCallback;
			this.errorResponseCallback = errorCallback;
			this.connectionErrorCallback = connectionCalback;
			this.SendPostRequest(reqId, 0, string.Empty);
		}
	}

	/// <summary>
	/// A callCount of 0 marks a first attempt: a new serial is made and the request is queued. Any
	/// other count reuses the serial passed in and leaves the queue alone.
	/// </summary>
	private void SendPostRequest(ReqID reqId, int callCount = 0, string serial = "")
	{
		this.m_PostList = new List<object>();
		// Resetting the error code here ties CatchErrorCode to this request only.
		this.m_CatchErrorCode = string.Empty;
		if (callCount == 0)
		{
			int requestId = (int)reqId;
			int unixTime = (int)Utility.UnixTimeNow();
			// Serial is the hex request ID (at least 2 digits), the hex Unix time (at least 4
			// digits) and the 2-digit counter, all lowercase: ID 3, time 1700000000 (0x6553F100)
			// and count 10 give "036553f1000a".
			serial = requestId.ToString("x2") + unixTime.ToString("x4") + this.m_RequestCount.ToString("x2");
			this.m_RequestCount++;
			// The counter wraps after 255, which keeps its part of the serial at exactly two hex
			// digits.
			if (this.m_RequestCount > 255)
			{
				this.m_RequestCount = 0;
			}
			this.m_RequestQue.Add(reqId);
			for (int i = 0; i < this.m_RequestQue.Count; i++)
			{
				// Logs the whole queue after each addition, not just the new entry.
				NetworkConsole.Log("RequestQue[" + i + "] = " + this.m_RequestQue[i], true);
			}
		}
		// The serial goes into the header parameters before any body is built, so every builder
		// below adds to a list that already holds the header.
		this.HeadParameter(serial);
		// A signing request saves its own serial as the Aid serial. This also happens on a retry,
		// where the reused serial is saved again.
		if (reqId == ReqID.SigningRun)
		{
			PlayerPreference.AidSerial = serial;
		}
		// These two common steps run for every request type, before the type-specific builder.
		this.PvCounter();
		this.SkipTutorialStoryIdList();
		// Dispatches to the body builder for the request; several IDs share one builder and differ
		// only by the argument, such as FirstRun and ResetRun with false or true. An ID with no
		// case still posts the list as built so far.
		switch (reqId)
		{
		case ReqID.FirstRun:
			this.FirstRun(false);
			break;
		case ReqID.ResetRun:
			this.FirstRun(true);
			break;
		case ReqID.SigningRun:
			this.SigningRun();
			break;
		case ReqID.CheckSerial:
			this.CheckSerial();
			break;
		case ReqID.UserAndServiceStatus:
			this.UserAndServiceStatus();
			break;
		case ReqID.MyUserStatus:
			this.UserStatus(0);
			break;
		case ReqID.UserPushNotifyKey:
			this.UserPushNotifyKey();
			break;
		case ReqID.CodeIssueCheck:
			this.CodeIssue(false);
			break;
		case ReqID.CodeIssue:
			this.CodeIssue(true);
			break;
		case ReqID.DeviceMove:
			this.DeviceMove();
			break;
		case ReqID.PlayTimeCounter:
			this.PlayTimeCounter();
			break;
		case ReqID.UserNameSign:
			this.UserNameSign();
			break;
		case ReqID.UserAgeSelectStatus:
			this.UserAgeSelectStatus();
			break;
		case ReqID.UserAgeDone:
			this.UserAgeDone();
			break;
		case ReqID.BattleTutorialSkip:
			this.BattleTutorialSkip();
			break;
		case ReqID.FirstUpdateHome:
			this.FirstUpdateHome();
			break;
		case ReqID.UpdateHome:
			this.UpdateHome();
			break;
		case ReqID.LoginBonus:
			this.LoginBonus(true);
			break;
		case ReqID.PostUpdate:
			this.PostUpdate(PostData.Type.Both);
			break;
		case ReqID.PostUpdateReceivedOnly:
			this.PostUpdate(PostData.Type.Received);
			break;
		case ReqID.PostChangeMailState:
			this.PostChangeMailState();
			break;
		case ReqID.MissionUpdate:
			this.MissionUpdate();
			break;
		case ReqID.MissionGetReward:
			this.MissionGetReward();
			break;
		case ReqID.CharacterDetails:
			this.CharacterDetails();
			break;
		case ReqID.UserLog:
			this.UserLog();
			break;
		case ReqID.SkillMasterUpdate:
			this.SkillMasterList();
			break;
		case ReqID.UnitMasterUpdate:
			this.UnitMasterList();
			break;
		case ReqID.SetSkill:
			this.SetSkill();
			break;
		case ReqID.CarryItems:
			this.CarryItems(true);
			break;
		case ReqID.ChangeEquipItem:
			this.ChangeEquipItem();
			break;
		case ReqID.ChangeLockItem:
			this.ChangeLockItem();
			break;
		case ReqID.EnhancementItems:
			// EnhancementItems builds the same body as CarryItems.
			this.CarryItems(true);
			break;
		case ReqID.EnhancementSend:
			this.EnhancementSend();
			break;
		case ReqID.EvoCarryItems:
			this.EvoCarryItems();
			break;
		case ReqID.EvoSend:
			this.EvoSend();
			break;
		case ReqID.EvoMaterialItems:
			this.EvoMaterialItems();
			break;
		case ReqID.EvoMatConversion:
			this.EvoMatConversion();
			break;
		case ReqID.ItemSaleSend:
			this.ItemSaleSend();
			break;
		case ReqID.LibraryUpdate:
			this.LibraryUpdate();
			break;
		case ReqID.GachaUpdate:
			this.GachaUpdate(false);
			break;
		case ReqID.GachaUpdateBack:
			this.GachaUpdate(true);
			break;
		case ReqID.GachaDetail:
			this.GachaDetail();
			break;
		case ReqID.GachaDescription:
			this.GachaDescription();
			break;
		case ReqID.GachaSend:
			this.GachaSend();
			break;
		case ReqID.ShopUpdate:
			this.ShopUpdate();
			break;
		case ReqID.ShopBuySend:
			this.ShopBuySend();
			break;
		case ReqID.StaminaRuby:
			this.StaminaRuby();
			break;
		case ReqID.StageList:
			this.StageList(false);
			break;
		case ReqID.StageListWithUD:
			this.StageList(true);
			break;
		case ReqID.EventList:
			this.EventList();
			break;
		case ReqID.QuestList:
			this.QuestList();
			break;
		case ReqID.QuestCharaList:
			this.QuestCharaList();
			break;
		case ReqID.SendCharaHelper:
			this.SendCharaHelper();
			break;
		case ReqID.StoryAlreadyRead:
			this.StoryAlreadyRead();
			break;
		case ReqID.BeginBattlePlay:
			this.BeginBattlePlay();
			break;
		case ReqID.BeginBattleTutorial1:
			// Each tutorial battle ID uses the same builder with its own GameConst value.
			this.BeginBattleTutorialPlay(GameConst.BattleTutorial1);
			break;
		case ReqID.BeginBattleTutorial2:
			this.BeginBattleTutorialPlay(GameConst.BattleTutorial2);
			break;
		case ReqID.BeginBattleTutorial3:
			this.BeginBattleTutorialPlay(GameConst.BattleTutorial3);
			break;
		case ReqID.BeginBattleTutorial4:
			this.BeginBattleTutorialPlay(GameConst.BattleTutorial4);
			break;
		case ReqID.ResumeBattlePlay:
			this.ResumeBattlePlay();
			break;
		case ReqID.BattleLose:
			this.BattleLose();
			break;
		case ReqID.BattleWinResult:
			this.BattleWinResult();
			break;
		case ReqID.ChanceTimeInfo:
			this.ChanceTimeInfo();
			break;
		case ReqID.EndChanceTime:
			this.EndChanceTime();
			break;
		case ReqID.SendCampaignCode:
			this.SendCampaignCode();
			break;
		case ReqID.LobbyName:
			this.LobbyName();
			break;
		case ReqID.LobbyNames:
			this.LobbyNames();
			break;
		case ReqID.SendLobbyState:
			this.SendLobbyState();
			break;
		case ReqID.MyRubyUpdate:
			this.MyRubyUpdate();
			break;
		case ReqID.RubyShopUpdate:
			this.RubyShopUpdate();
			break;
		case ReqID.RubyiOSProduct:
			this.RubyiOSProduct();
			break;
		case ReqID.RubyAndroidProduct:
			this.RubyAndroidProduct();
			break;
		case ReqID.RubyUpdateUserBirth:
			this.RubyUpdateUserBirth();
			break;
		case ReqID.PurchaseiOSProduct:
			this.PurchaseiOSProduct();
			break;
		case ReqID.PurchaseAndroidProduct:
			this.PurchaseAndroidProduct();
			break;
		case ReqID.AndroidDeveloperPayload:
			this.AndroidDeveloperPayload();
			break;
		case ReqID.WarehouseUpdate:
			this.WarehouseUpdate();
			break;
		case ReqID.WarehouseProduct:
			this.WarehouseProduct();
			break;
		case ReqID.ExtendWarehouse:
			this.ExtendWarehouse();
			break;
		case ReqID.DebugAddRuby:
			this.DebugAddRuby();
			break;
		case ReqID.BattleContinue:
			this.BattleContinue();
			break;
		case ReqID.PvpSelectMapList:
			this.PvpSelectMapList();
			break;
		case ReqID.BeginPvPBattlePlay:
			this.BeginPvPBattlePlay();
			break;
		}
		// The request is posted only if m_PostList is still non-null after the builder has run.
		if (this.m_PostList != null)
		{
			this.m_ReqClient.Post(reqId, this.m_PostList, callCount, serial);
		}
	}

	/// <summary>
	/// Handles a reply that carries a bundle header: it checks the header first, then passes every
	/// element of the reply through the operate table.
	/// </summary>
	public void DidFinishResponse(ReqID reqId, JsonNode json)
	{
		// The request leaves the pending queue before any validation, so a reply that fails the
		// checks is still treated as answered.
		this.RemoveRequestQue(reqId);
		// An empty reply, or a first element with no bundle value, is reported as a JSON error and
		// nothing is dispatched.
		if (json.Count == 0 || json[0]["bundle"].Get<object>() == null)
		{
			this.DidFailWithError(reqId, RequestClient.ErrorType.Json, "Response data is empty.", null);
			return;
		}
		// The element loop runs only inside the continuation passed to HeaderBundleUpdateCheck, so
		// handlers run only if that check invokes it, and only at that time.
		this.HeaderBundleUpdateCheck(reqId, json[0]["bundle"].Get<string>(), delegate
		{
			foreach (JsonNode json2 in json)
			{
				// An element with no content is reported as a server error, and the return leaves
				// the continuation, so no element after it is processed.
				if (json2.Count == 0)
				{
					this.DidFailWithError(reqId, RequestClient.ErrorType.Server, "Response:Operate Not found.", null);
					return;
				}
				// Every element is tested against every operate name in the order listed. Shared
				// operates such as cacheClear, serviceStatus, the counters and the master lists
				// are tried before the request-specific ones.
				this.IsOperateMatch("cacheClear", json2, delegate(JsonNode matchJson)
				{
					this.CacheClearResponse(reqId, matchJson);
				});
				this.IsOperateMatch("serviceStatus", json2, delegate(JsonNode matchJson)
				{
					this.ServiceStatusResponse(reqId, matchJson);
				});
				this.IsOperateMatch("playTimeCounter", json2, delegate(JsonNode matchJson)
				{
					this.PlayTimeCounterResponse(reqId, matchJson);
				});
				this.IsOperateMatch("pvCounter", json2, delegate(JsonNode matchJson)
				{
					this.PvCounterResponse(reqId, matchJson);
				});
				this.IsOperateMatch("skipTutorialStoryIds", json2, delegate(JsonNode matchJson)
				{
					this.SkipTutorialStoryIdsResponse(reqId, matchJson);
				});
				this.IsOperateMatch("skillList", json2, delegate(JsonNode matchJson)
				{
					this.SkillMaseterResponse(reqId, matchJson);
				});
				this.IsOperateMatch("weaponMasterList", json2, delegate(JsonNode matchJson)
				{
					this.WeaponMasterResponse(reqId, matchJson);
				});
				this.IsOperateMatch("unitMasterList", json2, delegate(JsonNode matchJson)
				{
					this.UnitMasterResponse(reqId, matchJson);
				});
				this.IsOperateMatch("costumeMasterList", json2, delegate(JsonNode matchJson)
				{
					this.CostumeMasterResponse(reqId, matchJson);
				});
				this.IsOperateMatch("enhancementStatus", json2, delegate(JsonNode matchJson)
				{
					this.EnhancementStatusResponse(reqId, matchJson);
				});
				this.IsOperateMatch("enhancementLvTable", json2, delegate(JsonNode matchJson)
				{
					this.EnhancementLvTableResponse(reqId, matchJson);
				});
				this.IsOperateMatch("enhancementCostTable", json2, delegate(JsonNode matchJson)
				{
					this.EnhancementCostTableResponse(reqId, matchJson);
				});
				this.IsOperateMatch("growthFormulaTable", json2, delegate(JsonNode matchJson)
				{
					this.EnhancementGrowthFormulaTableResponse(reqId, matchJson);
				});
				this.IsOperateMatch("evoMaterials", json2, delegate(JsonNode matchJson)
				{
					this.EvoMaterialsResponse(reqId, matchJson);
				});
				this.IsOperateMatch("missionMasterList", json2, delegate(JsonNode matchJson)
				{
					this.MissionMasterResponse(reqId, matchJson);
				});
				this.IsOperateMatch("pvpAllRankList", json2, delegate(JsonNode matchJson)
				{
					this.PvpAllRankListResponse(reqId, matchJson);
				});
				this.IsOperateMatch("mapList", json2, delegate(JsonNode matchJson)
				{
					this.MapListMasterResponse(reqId, matchJson);
				});
				this.IsOperateMatch("firstRun", json2, delegate(JsonNode matchJson)
				{
					this.FirstRunResponse(reqId, matchJson);
				});
				this.IsOperateMatch("signingRun", json2, delegate(JsonNode matchJson)
				{
					this.SigningRunResponse(reqId, matchJson);
				});
				this.IsOperateMatch("codeIssue", json2, delegate(JsonNode matchJson)
				{
					this.CodeIssueResponse(reqId, matchJson);
				});
				this.IsOperateMatch("deviceMove", json2, delegate(JsonNode matchJson)
				{
					this.DeviceMoveResponse(reqId, matchJson);
				});
				this.IsOperateMatch("userPushNotifyToken", json2, delegate(JsonNode matchJson)
				{
					this.PushNotifyTokenResponse(reqId, matchJson);
				});
				this.IsOperateMatch("userNameSign", json2, delegate(JsonNode matchJson)
				{
					this.UserNameSignResponse(reqId, matchJson);
				});
				this.IsOperateMatch("userAgeSelectStatus", json2, delegate(JsonNode matchJson)
				{
					this.UserAgeSelectStatusResponse(reqId, matchJson);
				});
				this.IsOperateMatch("userAgeDone", json2, delegate(JsonNode matchJson)
				{
					this.UserAgeDoneResponse(reqId, matchJson);
				});
				this.IsOperateMatch("tutorialBattleSkip", json2, delegate(JsonNode matchJson)
				{
					this.BattleTutorialSkipResponse(reqId, matchJson);
				});
				this.IsOperateMatch("userStatus", json2, delegate(JsonNode matchJson)
				{
					this.UserStatusResponse(reqId, matchJson);
				});
				this.IsOperateMatch("userLog", json2, delegate(JsonNode matchJson)
				{
					this.UserLogResponse(reqId, matchJson);
				});
				this.IsOperateMatch("loginBonus", json2, delegate(JsonNode matchJson)
				{
					this.LoginBonusResponse(reqId, matchJson);
				});
				this.IsOperateMatch("updateSceneHome", json2, delegate(JsonNode matchJson)
				{
					this.UpdateHomeResponse(reqId, matchJson);
				});
				this.IsOperateMatch("updatePost", json2, delegate(JsonNode matchJson)
				{
					this.PostUpdateResponse(reqId, matchJson);
				});
				this.IsOperateMatch("postChangeMailState", json2, delegate(JsonNode matchJson)
				{
					this.PostChangeMailStateResponse(reqId, matchJson);
				});
				this.IsOperateMatch("missionUpdate", json2, delegate(JsonNode matchJson)
				{
					this.MissionUpdateResponse(reqId, matchJson);
				});
				this.IsOperateMatch("missionGetReward", json2, delegate(JsonNode matchJson)
				{
					this.MissionGetRewardResponse(reqId, matchJson);
				});
				this.IsOperateMatch("characterDetails", json2, delegate(JsonNode matchJson)
				{
					this.CharacterDetailsResponse(reqId, matchJson);
				});
				this.IsOperateMatch("setSkill", json2, delegate(JsonNode matchJson)
				{
					this.SetSkillResponse(reqId, matchJson);
				});
				this.IsOperateMatch("carryEquipItems", json2, delegate(JsonNode matchJson)
				{
					this.CarryItemsResponse(reqId, matchJson);
				});
				this.IsOperateMatch("changeEquipItem", json2, delegate(JsonNode matchJson)
				{
					this.ChangeEquipItemResponse(reqId, matchJson);
				});
				this.IsOperateMatch("changeLockItem", json2, delegate(JsonNode matchJson)
				{
					this.ChangeLockItemResponse(reqId, matchJson);
				});
				this.IsOperateMatch("enhancementSend", json2, delegate(JsonNode matchJson)
				{
					this.EnhancementSendResponse(reqId, matchJson);
				});
				this.IsOperateMatch("evoCarryMaterials", json2, delegate(JsonNode matchJson)
				{
					this.EvoCarryMaterialsResponse(reqId, matchJson);
				});
				this.IsOperateMatch("evoSend", json2, delegate(JsonNode matchJson)
				{
					this.EvoSendResponse(reqId, matchJson);
				});
				this.IsOperateMatch("evoMaterialConversion", json2, delegate(JsonNode matchJson)
				{
					this.EvoMatConversionResponse(reqId, matchJson);
				});
				this.IsOperateMatch("itemSaleSend", json2, delegate(JsonNode matchJson)
				{
					this.ItemSaleSendResponse(reqId, matchJson);
				});
				this.IsOperateMatch("libraryUpdate", json2, delegate(JsonNode matchJson)
				{
					this.LibraryUpdateResponse(reqId, matchJson);
				});
				this.IsOperateMatch("gachaUpdate", json2, delegate(JsonNode matchJson)
				{
					this.GachaUpdateResponse(reqId, matchJson);
				});
				this.IsOperateMatch("gachaDescription", json2, delegate(JsonNode matchJson)
				{
					this.GachaDescriptionResponse(reqId, matchJson);
				});
				this.IsOperateMatch("gachaDetail", json2, delegate(JsonNode matchJson)
				{
					this.GachaDetailResponse(reqId, matchJson);
				});
				this.IsOperateMatch("gachaSend", json2, delegate(JsonNode matchJson)
				{
					this.GachaSendResponse(reqId, matchJson);
				});
				this.IsOperateMatch("shopBuySend", json2, delegate(JsonNode matchJson)
				{
					this.ShopBuySendResponse(reqId, matchJson);
				});
				this.IsOperateMatch("shopUpdate", json2, delegate(JsonNode matchJson)
				{
					this.ShopUpdateResponse(reqId, matchJson);
				});
				this.IsOperateMatch("staminaRuby", json2, delegate(JsonNode matchJson)
				{
					this.StaminaRubyResponse(reqId, matchJson);
				});
				this.IsOperateMatch("stageList", json2, delegate(JsonNode matchJson)
				{
					this.StageListResponse(reqId, matchJson);
				});
				this.IsOperateMatch("eventList", json2, delegate(JsonNode matchJson)
				{
					this.EventListResponse(reqId, matchJson);
				});
				this.IsOperateMatch("questList", json2, delegate(JsonNode matchJson)
				{
					this.QuestListResponse(reqId, matchJson);
				});
				this.IsOperateMatch("questCharaList", json2, delegate(JsonNode matchJson)
				{
					this.QuestCharaListResponse(reqId, matchJson);
				});
				this.IsOperateMatch("sendCharaHelper", json2, delegate(JsonNode matchJson)
				{
					this.SendCharaHelperResponse(reqId, matchJson);
				});
				this.IsOperateMatch("storyAlreadyRead", json2, delegate(JsonNode matchJson)
				{
					this.StoryAlreadyReadResponse(reqId, matchJson);
				});
				this.IsOperateMatch("beginBattlePlay", json2, delegate(JsonNode matchJson)
				{
					this.BeginBattlePlayResponse(reqId, matchJson);
				});
				this.IsOperateMatch("battleLose", json2, delegate(JsonNode matchJson)
				{
					this.BattleLoseResponse(reqId, matchJson);
				});
				this.IsOperateMatch("battleWinResult", json2, delegate(JsonNode matchJson)
				{
					this.BattleWinResultResponse(reqId, matchJson);
				});
				this.IsOperateMatch("chanceTimeInfo", json2, delegate(JsonNode matchJson)
				{
					this.ChanceTimeInfoResponse(reqId, matchJson);
				});
				this.IsOperateMatch("endChanceTime", json2, delegate(JsonNode matchJson)
				{
					this.EndChanceTimeResponse(reqId, matchJson);
				});
				this.IsOperateMatch("sendCampaignCode", json2, delegate(JsonNode matchJson)
				{
					this.SendCampaignCodeResponse(reqId, matchJson);
				});
				this.IsOperateMatch("lobbyName", json2, delegate(JsonNode matchJson)
				{
					this.LobbyNameResponse(reqId, matchJson);
				});
				this.IsOperateMatch("lobbyNames", json2, delegate(JsonNode matchJson)
				{
					this.LobbyNamesResponse(reqId, matchJson);
				});
				this.IsOperateMatch("sendLobbyState", json2, delegate(JsonNode matchJson)
				{
					this.SendLobbyStateResponse(reqId, matchJson);
				});
				this.IsOperateMatch("myRubyUpdate", json2, delegate(JsonNode matchJson)
				{
					this.MyRubyUpdateResponse(reqId, matchJson);
				});
				this.IsOperateMatch("rubyShopUpdate", json2, delegate(JsonNode matchJson)
				{
					this.RubyShopUpdateResponse(reqId, matchJson);
				});
				this.IsOperateMatch("rubyiOSProduct", json2, delegate(JsonNode matchJson)
				{
					this.RubyiOSProductResponse(reqId, matchJson);
				});
				this.IsOperateMatch("rubyAndroidProduct", json2, delegate(JsonNode matchJson)
				{
					this.RubyAndroidProductResponse(reqId, matchJson);
				});
				this.IsOperateMatch("updateUserBirth", json2, delegate(JsonNode matchJson)
				{
					this.RubyUpdateUserBirthResponse(reqId, matchJson);
				});
				this.IsOperateMatch("purchaseiOSProduct", json2, delegate(JsonNode matchJson)
				{
					this.PurchaseiOSProductResponse(reqId, matchJson);
				});
				this.IsOperateMatch("purchaseAndroidDeveloperPayload", json2, delegate(JsonNode matchJson)
				{
					this.AndroidDeveloperPayloadResponse(reqId, matchJson);
				});
				this.IsOperateMatch("purchaseAndroidProduct", json2, delegate(JsonNode matchJson)
				{
					this.PurchaseAndroidProductResponse(reqId, matchJson);
				});
				this.IsOperateMatch("warehouseUpdate", json2, delegate(JsonNode matchJson)
				{
					this.WarehouseUpdateResponse(reqId, matchJson);
				});
				this.IsOperateMatch("warehouseProduct", json2, delegate(JsonNode matchJson)
				{
					this.WarehouseProductResponse(reqId, matchJson);
				});
				this.IsOperateMatch("extendWarehouse", json2, delegate(JsonNode matchJson)
				{
					this.ExtendWarehouseResponse(reqId, matchJson);
				});
				this.IsOperateMatch("debugAddRuby", json2, delegate(JsonNode matchJson)
				{
					this.DebugAddRubyResponse(reqId, matchJson);
				});
				this.IsOperateMatch("battleContinueRuby", json2, delegate(JsonNode matchJson)
				{
					this.BattleContinueResponse(reqId, matchJson);
				});
				this.IsOperateMatch("pvpSelectMapList", json2, delegate(JsonNode matchJson)
				{
					this.PvpSelectMapListResponse(reqId, matchJson);
				});
				this.IsOperateMatch("beginPvpBattlePlay", json2, delegate(JsonNode matchJson)
				{
					this.BeginPvPBattlePlayResponse(reqId, matchJson);
				});
				this.IsOperateMatch("pvpNiceUser", json2, delegate(JsonNode matchJson)
				{
					this.PvPNiceUserResponse(reqId, matchJson);
				});
				this.IsOperateMatch("insertRematchLog", json2, delegate(JsonNode matchJson)
				{
					this.PvPRematchLogResponse(reqId, matchJson);
				});
				// The version-up, maintenance and unknown operates come last here and also appear
				// in the reply path without a bundle.
				this.IsOperateMatch("versionUpInfo", json2, delegate(JsonNode matchJson)
				{
					this.VersionUpInfoResponse(reqId, matchJson);
				});
				this.IsOperateMatch("maintenance", json2, delegate(JsonNode matchJson)
				{
					this.MaintenanceResponse(reqId, matchJson);
				});
				this.IsOperateMatch("unknown", json2, delegate(JsonNode matchJson)
				{
					this.UnknownResponse(reqId, matchJson);
				});
			}
		});
	}

	/// <summary>
	/// A reply path with no bundle check: it goes straight to the element loop and knows only the
	/// version-up, maintenance and unknown operates.
	/// </summary>
	public void DidFinishNonEncryptedResponse(ReqID reqId, JsonNode json)
	{
		// As in the bundle path, the request is dequeued before the reply is validated.
		this.RemoveRequestQue(reqId);
		// Only an empty top-level reply is rejected here; unlike the bundle path, there is no
		// bundle value to check.
		if (json.Count == 0)
		{
			this.DidFailWithError(reqId, RequestClient.ErrorType.Json, "Response data is empty.", null);
			return;
		}
		foreach (JsonNode json2 in json)
		{
			// An empty element ends processing with a server error, and any elements after it are
			// skipped.
			if (json2.Count == 0)
			{
				this.DidFailWithError(reqId, RequestClient.ErrorType.Server, "Response:Operate Not found.", null);
				return;
			}
			this.IsOperateMatch("versionUpInfo", json2, delegate(JsonNode matchJson)
			{
				this.VersionUpInfoResponse(reqId, matchJson);
			});
			this.IsOperateMatch("maintenance", json2, delegate(JsonNode matchJson)
			{
				this.MaintenanceResponse(reqId, matchJson);
			});
			this.IsOperateMatch("unknown", json2, delegate(JsonNode matchJson)
			{
				this.UnknownResponse(reqId, matchJson);
			});
		}
	}
}
