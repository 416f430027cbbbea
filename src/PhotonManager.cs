/*
 * Lazily created singleton that holds per-match multiplayer state on top of Photon. Init stores
 * the play type and wires Photon event callbacks, and ClearVarbs then switches on that play type
 * to set player and character limits and to reset every collection. The four-entry playersPhotonId
 * array maps each character slot to the Photon ID that controls it, and most lookups here scan it
 * in ascending order. Room custom properties are the shared store between clients:
 * MakeMyPlayerData and MakeQuestData build the tables, SetUserName reads names and user IDs back,
 * and RemovePlayerData deletes one player's entries.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;

/// <summary>
/// 【コアライブラリ】フォトンマネージャー
/// マルチプレイ用のフォトンの管理をしてくれます
/// </summary>
public partial class PhotonManager
{
	// Photon 関連////////////////////////////////////////////////////////
	public const string AutoPvpLobbyName = "AutoPvP";
	/// <summary>
	/// Key with no per-player prefix under which MakeMyPlayerData stores the class rank, so every
	/// client writes the same entry.
	/// </summary>
	public const string AutoPvpQueryKeyC0 = "C0";

	/// <summary>
	/// One frame at 30 fps (1000 / 30 ≈ 33.333 ms).
	/// </summary>
	private const float oneFrameMilliSec = 33.333f;
	// フレームレート落ち対策で入れる、ping値に留める最大ディレイ
	private const int maxDelayMilliSec = 180;
	//ユニット攻撃で送信するダメージデータのDICTは繋げて１つのStringに
	private const char UnitDamageSplit = ',';
	// 送信レート(セキュリティの問題で20を超えるような設定値にはしない)
	private const int sendRate = 15;

	/// <summary>
	/// Room property key name for locking a room against joins.
	/// </summary>
	private const string RoomKeyLock = "lock";
	public bool IsLockJoinRoom = false;
	private const string CompleteUserKeyPrefix = "cmp";

	/// <summary>
	/// Overwritten by ClearVarbs for the active play type: 3 for coop, 4 for PvP and GvG.
	/// </summary>
	private int maxCharacterNum = 4;
	/// <summary>
	/// Photon ID that takes over slots in ReplaceSenderIdToMasterId; ClearVarbs sets 1 for coop and
	/// 0 for PvP and GvG.
	/// </summary>
	private int masterClientId = 1;

	/// <summary>
	/// Created on first access to Instance and reused afterwards.
	/// </summary>
	private static PhotonManager instance = null;

	private int myId = 0;
	/// <summary>
	/// Size of playersPhotonId and senderIdSlot, so valid slot indexes are 0 to 3.
	/// </summary>
	private const int MaxPlayersPhotonIdSlotNum = 4;

	/// <summary>
	/// Player count a full room must reach for IsAllPlayerConnected; ClearVarbs sets it.
	/// </summary>
	public int MaxPlayerNum { get; private set; }

	private RoomOptions roomOptions = null;

	private StageInfo stageInfo;
	private Dictionary<int, int> unitCostDict;

	private Dictionary<int, string> playerNames;

	private Dictionary<int, bool> readyPlayers;
	
	private List<int> joinedPlayers;

	private Dictionary<int, bool> completeMakePandoraPlayers;

	// 次に送られてくるフレームがなかったときに判断をするディレイ
	private int delayMilliSec = 0;
	// 全プレイヤーのディレイの平均
	private int playersDelayMilliSecAverage = 0;
	// プレイヤーのディレイ
	private Dictionary<int, int> playersDelayMilliSec;

	// パーティーのプレーヤーの情報登録用ハッシュテーブルのプレーヤーナンバーのキーリスト
	private List<int> coopPlayersKeyList;

	// 各キャラクターのハート管理
	private bool isEnableLocalHeartNum = false;
	private Dictionary<int, int> localPlayerHeartNumDict;
	private Dictionary<int, int> syncPlayerHeartNumDict;

	private Dictionary<int, int> playerNumDict;

	// 各スロットに入っているPhotonIDリスト
	private int[] playersPhotonId;
	// 送信中ならtrue
	private bool m_SendingHeart = false;

	// 各スロットに入っているユーザーID(BattleScreenManagerを生成できない状況でユーザーIDが知りたいので作成）
	private string[] userIdSlot;

	// <summary>各光のString(UserID or PhotonID)から対応するユーザーネームを取得するためのコレクション</summary>	
	private Dictionary<int, string> userNameDict;
	/// <summary>
	/// Photon ID to user ID, filled from room properties by SetUserName.
	/// </summary>
	private Dictionary<int, string> m_UserIdDict;
	public Dictionary<int, string> UserIdDict {
		get { return m_UserIdDict; }
	}

	// ゲストプレイヤーで、負けなかったプレーヤーのIDを記録するコレクション
	private List<int> loseGuestPhotonIdList;
	// 追加進行時に通信をせずにローカルで解決できるようにする為の記録コレクション
	private List<int> completeContinuePhotonIdList;

	// Leaveした人のPhotonpIDが入る
	private List<int> disconnectedUserList;
	private List<string> disconnectedUserNameList;

	//追加進行処理中に切断した人が入る
	private List<int> disconnectedUserListForContinue;

	/// <summary>
	/// Reset by both ClearVarbs and ClearVarbsForContinue.
	/// </summary>
	private List<MultiSendData> joinUserDataList;

	//ゲストの誰が、マスターのどのスロットに入っているかの記録
	private int[] senderIdSlot;

	// 5人以上プレイの時、自分のID入れ替え中に入る一時的なマイID(いま使ってるかよく分からない）
	private int tempMyPhotonId = 0;

	/// <summary>
	/// Local time taken in Init.
	/// </summary>
	private double startTime;

	/// <summary>
	/// Static, so it is built once with the singleton and shared by every access.
	/// </summary>
	private static Dictionary<PvPConnectTo, PvPConnectInfo> m_pvpConnectInfoDict;

	/// <summary>
	/// Static callbacks, so they stay assigned across ClearVarbs resets.
	/// </summary>
	public static JoinEvent OnJoinEvent;
	public static LeaveEvent OnLeaveEvent;

	/// <summary>
	/// Private so the instance can only come from the Instance property.
	/// </summary>
	private PhotonManager()
	{
	}

	public bool IsAllPlayerConnected {
		// Compares the live room player count with the limit ClearVarbs set; in PvP this is true
		// once two players are in.
		get { return GetPlayerNum() == MaxPlayerNum; }
	}

	public string MyName { get; set; }

	public Dictionary<PvPConnectTo, PvPConnectInfo> PvPConnectInfoDict {
		get { return m_pvpConnectInfoDict; }
	}

	private EffectManager effectManager {
		get { return EffectManager.instance; }
	}

	/// <summary>
	/// First access creates the instance and builds the PvP connection table; later accesses return
	/// that same object.
	/// </summary>
	public static PhotonManager Instance {
		get {
			if (instance == null) {
				instance = new PhotonManager();
				MakePvPConnectInfo();
			}
			return instance;
		}
	}

	/// <summary>
	/// PvPの接続先一覧を作成
	/// </summary>
	private static void MakePvPConnectInfo()
	{
		// Dictionary.Add throws on a repeated key, so each PvPConnectTo value may appear only once
		// in this table.
		m_pvpConnectInfoDict = new Dictionary<PvPConnectTo, PvPConnectInfo>();
		PvPConnectInfo develop = new PvPConnectInfo("203.0.113.10", 20001);
		m_pvpConnectInfoDict.Add(PvPConnectTo.Develop, develop);
		PvPConnectInfo taLocal = new PvPConnectInfo("192.168.111.25", 5055);
		m_pvpConnectInfoDict.Add(PvPConnectTo.TALocal, taLocal);
		PvPConnectInfo ixvevikLocal = new PvPConnectInfo("192.168.234.62", 5055);
		m_pvpConnectInfoDict.Add(PvPConnectTo.PDPDravitia, ixvevikLocal);
		PvPConnectInfo staging = new PvPConnectInfo("203.0.113.10", 20002);
		m_pvpConnectInfoDict.Add(PvPConnectTo.Staging, staging);
		PvPConnectInfo production = new PvPConnectInfo("203.0.113.20", 20001);
		m_pvpConnectInfoDict.Add(PvPConnectTo.Production, production);
	}

	/// <summary>
	/// クリア変数！
	/// </summary>
	public void ClearVarbs()
	{
		// Switches on the play type stored by Init, so Init must run before this.
		switch (m_ManagePlayType) {
		case PlayType.MultiCoop:
		// Coop shares its branch with default, so any other play type gets 3 characters, 4 players
		// and master ID 1.
		default:
			maxCharacterNum = 3;
			MaxPlayerNum = 4;
			masterClientId = 1;
			break;
		case PlayType.MultiPvp:
			maxCharacterNum = 4;
			MaxPlayerNum = 2;
			masterClientId = 0;
			break;
		case PlayType.MultiGvg:
			maxCharacterNum = 4;
			MaxPlayerNum = 4;
			masterClientId = 0;
			break;
		}
		
		// Fresh collections replace the old ones instead of clearing them, so nothing from the
		// previous match carries over.
		readyPlayers = new Dictionary<int, bool>();
		completeMakePandoraPlayers = new Dictionary<int, bool>();

		playerNames = new Dictionary<int, string>();

		localPlayerHeartNumDict = new Dictionary<int, int>();
		syncPlayerHeartNumDict = new Dictionary<int, int>();
		
		// Emptied here and in ClearVarbsForContinue.
		coopPlayersKeyList = new List<int>();
		
		// 各スロットに入っているPhotonIDリスト
		playersPhotonId = new int[MaxPlayersPhotonIdSlotNum];
		
		// Reset in both clear methods.
		playerNumDict = new Dictionary<int, int>();
		
		// 各スロットに入っているユーザーID(BattleScreenManagerを生成できない状況でユーザーIDが知りたいので作成）
		userIdSlot = new string[] {string.Empty,string.Empty,string.Empty,string.Empty};
		
		// <summary>各光のString(UserID or PhotonID)から対応するユーザーネームを取得するためのコレクション</summary>	
		userNameDict = new Dictionary<int, string>();
		// Reset together with userNameDict so names and user IDs stay in step.
		m_UserIdDict = new Dictionary<int, string>();
		
		// ゲストプレイヤーで、負けなかったプレーヤーのIDを記録するコレクション
		loseGuestPhotonIdList = new List<int>();
		// 追加進行時に通信をせずにローカルで解決できるようにする為の記録コレクション
		completeContinuePhotonIdList = new List<int>();
		
		// Leaveした人のPhotonpIDが入る
		disconnectedUserList = new List<int>();
		disconnectedUserNameList = new List<string>();

		//追加進行処理中に切断した人が入る
		disconnectedUserListForContinue = new List<int>();
		// Reset in both clear methods.
		joinUserDataList = new List<MultiSendData>();

		//ゲストの誰が、マスターのどのスロットに入っているかの記録
		senderIdSlot = new int[MaxPlayersPhotonIdSlotNum];
		
		// Emptied in both clear methods.
		paramTable = new ExitGames.Client.Photon.Hashtable();
		
		// Every reset reopens the room lock flag.
		IsLockJoinRoom = false;
	}
	
	/// <summary>
	/// 追加進行特有の初期準備
	/// </summary>
	public void ClearVarbsForContinue()
	{
		// Resets only part of the state: slot arrays (playersPhotonId, userIdSlot, senderIdSlot),
		// disconnectedUserListForContinue and the player and character limits are kept, so slot
		// ownership survives into the continued round.
		readyPlayers = new Dictionary<int, bool>();
		completeMakePandoraPlayers = new Dictionary<int, bool>();
		
		playerNames = new Dictionary<int, string>();
		
		localPlayerHeartNumDict = new Dictionary<int, int>();
		syncPlayerHeartNumDict = new Dictionary<int, int>();
		
		coopPlayersKeyList = new List<int>();

		playerNumDict = new Dictionary<int, int>();

		// <summary>各光のString(UserID or PhotonID)から対応するユーザーネームを取得するためのコレクション</summary>	
		userNameDict = new Dictionary<int, string>();
		m_UserIdDict = new Dictionary<int, string>();

		// ゲストプレイヤーで、負けなかったプレーヤーのIDを記録するコレクション
		loseGuestPhotonIdList = new List<int>();
		// 追加進行時に通信をせずにローカルで解決できるようにする為の記録コレクション
		completeContinuePhotonIdList = new List<int>();
		
		// Leaveした人のPhotonpIDが入る
		disconnectedUserList = new List<int>();
		disconnectedUserNameList = new List<string>();

		// Cleared here as well.
		joinUserDataList = new List<MultiSendData>();

		paramTable = new ExitGames.Client.Photon.Hashtable();
		
		// A continued round also starts unlocked.
		IsLockJoinRoom = false;
	}
	
	/// <summary>
	/// Photonチーム各キャライドスロットにフォトンIDを登録
	/// </summary>
	/// <param name="array">Photonid.</param>
	public void SetPlayersPhotonId(int[] array)
	{
		// Guards against an empty input array.
		if (array.Length > 0 && playersPhotonId.Length > 0)
		{
			for (int i = 0; i < playersPhotonId.Length; i++)
			{
				// If the input has fewer than four entries the loop exits on its first pass and no
				// slot changes; entries beyond four are ignored. Example: {5,5,7,9,2} gives slots
				// {5,5,7,9}.
				if (array.Length < playersPhotonId.Length) break;
				playersPhotonId[i] = array[i];
			}
		}
	}
	
	/// <summary>
	/// Photonカスタムデータからユーザーネームを登録するためのメソッド
	/// </summary>
	public void SetUserName()
	{
		// For each player in the room, copies name and user ID from that player's keys in the room
		// properties; a missing key leaves any earlier dictionary entry as it was.
		foreach (PhotonPlayer player in GetPlayerList())
		{
			string key = MakePlayerDataKey(player.ID, PlayerDataKeyEnum.UserName);
			object name = PhotonNetwork.room.customProperties[key] as object;
			// The value is cast to string, so a non-string stored under this key would throw.
			if (name != null) userNameDict[player.ID] = (string)name;
			
			key = MakePlayerDataKey(player.ID, PlayerDataKeyEnum.UserID);
			object id = PhotonNetwork.room.customProperties[key] as object;
			if (id != null) m_UserIdDict[player.ID] = (string)id;
		}
	}
	
	/// <summary>
	/// プレイヤーのフォトンIDから適しているユーザーネームを返してくれるメソッド
	/// </summary>
	/// <returns>ユーザーネーム</returns>
	/// <param name="photonID">フォトンID</param>
	public string GetUserName(int photonID)
	{
		// Returns an empty string when SetUserName has not recorded the ID.
		if (userNameDict.ContainsKey(photonID)) return userNameDict[photonID];
		else return string.Empty;
	}
	
	/// <summary>
	/// 受信したキャラクターNoに対応したキャラクターの操作権限をマスターに委譲
	/// </summary>
	/// <param name="senderId">送信者のフォトンID</param>
	public bool ReplaceSenderIdToMasterId(int senderId)
	{
		// Every slot held by the sender, not just the first, goes to masterClientId. Example in
		// coop: slots {1,3,3,2} with sender 3 become {1,1,1,2}, frames 2 and 3 are enabled, and
		// the result is true.
		bool check = false;
		for (int i=0; i<playersPhotonId.Length; i++)
		{
			if ( playersPhotonId[i] == senderId )
			{
				playersPhotonId[i] = masterClientId;
				check = true;
				// Frame numbers are 1-based, hence i + 1.
				m_sceneMultiBattle.Get<BattleDamageIconManager>().SetFrameEnabled(i+1, true);
			}
		}
		// False when the sender owned no slot, so nothing changed.
		return check;
	}
	
	/// <summary>
	/// 自分が操作できるキャラクターのスロットインデックスを返す
	/// </summary>
	/// <returns>自分が操作できるキャラクターのスロットインデックス(0から)</returns>
	public int GetMyMinPlayerSlotIndex()
	{
		
		// Lowest 0-based slot owned by this client. Example: slots {2,4,4,1} with own ID 4 gives
		// 1.
		for (int i = 0; i < playersPhotonId.Length; i++)
		{
			if (playersPhotonId[i] == GetID())
			{
				return i;
			}
		}
		// -1 when this client owns no slot.
		return -1;
	}
	/// <summary>
	/// 自分が操作できるキャラクターナンバーを返す
	/// </summary>
	/// <returns>自分が操作できるキャラクターナンバー(１～３)</returns>
	public int GetMyMinPlayerNo()
	{
		
		for (int i = 0; i < playersPhotonId.Length; i++)
		{
			if (playersPhotonId[i] == GetID())
			{
				// Same scan as GetMyMinPlayerSlotIndex, plus one: for slots {2,4,4,1} and own ID 4
				// this returns 2.
				return i + 1;
			}
		}
		// -1 when this client owns no slot.
		return -1;
	}
	/// <summary>
	/// photonIdの入っているスロットのrをreturnする。昇順に検索。
	/// </summary>
	/// <returns>ミンキャラのルーム番目</returns>
	/// <param name='photonId'>Photonid.</param>
	public int GetMinPlayerSlotIndex(int photonId)
	{
		// Same scan for any Photon ID; -1 if that ID holds no slot.
		for (int i = 0; i < playersPhotonId.Length; i++)
		{
			if (playersPhotonId[i] == photonId)
			{
				return i;
			}
		}
		return -1;
	}
	/// <summary>
	/// photonIdの入ってるスロットをリストで返す。昇順にリストに。
	/// </summary>
	/// <returns></returns>
	public List<int> GetPlayerSlotIndexList(int photonId)
	{
		// Collects every slot the ID holds, in ascending order; empty when it holds none.
		List<int> slotList = new List<int>();		
		for (int i = 0; i < playersPhotonId.Length; i++)
		{
			if (playersPhotonId[i] == photonId)
			{
				slotList.Add(i);
			}
		}
		return slotList;
	}
	
	/// <summary>
	/// 指定したキャラのIDが自分のものかを調べるためのメソッド。
	/// </summary>
	/// <returns>本人のキャラクターの場合true、他人のキャラクターの場合false</returns>
	/// <param name="myCharaNo">キャラクター番号(１から)</param>
	public bool IsMyCharacter(int myCharaNo)
	{
		// In PvP no character counts as this client's, whoever holds the slot.
		if (ManagePlayType == PlayType.MultiPvp) {
			return false;
		}
		// myCharaNo is 1-based; 0 or anything above 4 throws IndexOutOfRangeException.
		return playersPhotonId[myCharaNo - 1] == GetID();
	}

	/// <summary>
	/// Same check as IsMyCharacter without the PvP exception, so it compares the slot in every play
	/// type.
	/// </summary>
	public bool IsMyCharacterStrict(int myCharaNo)
	{
		return playersPhotonId[myCharaNo - 1] == GetID();
	}
	/// <summary>
	/// スロットに入っている該当のPhotonIDを呼び出し
	/// </summary>
	/// <param name="slotIndex"></param>
	/// <returns></returns>
	public int GetPlayerPhotonId(int slotIndex)
	{
		// slotIndex is 0-based (0 to 3).
		return playersPhotonId[slotIndex];
	}

	/////////////////////////////////////////////////////////
	

	private List<RoomInfo> roomInfo;
	
	private bool isListedLobby;
	
	public List<string> LobbyNames { get; set; }

	public string LobbyName { get; set; }

	public int RoomCount { get; private set; }
	
	private ExitGames.Client.Photon.Hashtable paramTable;
	
	
	/// <summary>
	/// 自分のゲストデータを送信するためのハッシュテーブル
	///
	/// キャラ未完成版
	/// </summary>
	public ExitGames.Client.Photon.Hashtable MakeMyPlayerData()
	{
		// Builds this client's player entries for the room properties; returns null and logs when
		// the send data or its user ID is missing, so callers must check for null.
		ExitGames.Client.Photon.Hashtable hashTable = new ExitGames.Client.Photon.Hashtable();
		if (StaticGameVarbs.MyMultiSendData == null)
		{
			Console.LogError("MyMultiSendData is Null.", true);
			return null;
		}
		if (StaticGameVarbs.MyMultiSendData.UserID == null)
		{
			Console.LogError("MyMultiSendData.UserID is Null.", true);
			return null;
		}
		// Each key is built from this client's own Photon ID, so players write separate entries.
		hashTable.Add(MakePlayerDataKey(GetID(), PlayerDataKeyEnum.UserID), StaticGameVarbs.MyMultiSendData.UserID);
		hashTable.Add(MakePlayerDataKey(GetID(), PlayerDataKeyEnum.UserName), StaticGameVarbs.MyMultiSendData.UserName);
		hashTable.Add(MakePlayerDataKey(GetID(), PlayerDataKeyEnum.UserLevel), StaticGameVarbs.MyMultiSendData.UserLevel);
		hashTable.Add(MakePlayerDataKey(GetID(), PlayerDataKeyEnum.UserNiceCount), StaticGameVarbs.MyMultiSendData.UserNiceCount);
		hashTable.Add(MakePlayerDataKey(GetID(), PlayerDataKeyEnum.ClassRank), StaticGameVarbs.MyMultiSendData.ClassRank);
		hashTable.Add(MakePlayerDataKey(GetID(), PlayerDataKeyEnum.MapMasterId), StaticGameVarbs.MyMultiSendData.MapMasterID);
		hashTable.Add(AutoPvpQueryKeyC0, StaticGameVarbs.MyMultiSendData.ClassRank);
		// Reverse entry from user ID to Photon ID, which GetPhotonIdFromUserId reads back.
		hashTable.Add(StaticGameVarbs.MyMultiSendData.UserID, GetID());
		return hashTable;
	}
	
	/// <summary>キャラ付随データ除く親確定ルームデータ</summary>
	public ExitGames.Client.Photon.Hashtable MakeQuestData()
	{
		// Host quest data for the room properties; returns null and logs if the data or any of its
		// title, stage name or map ID is null.
		ExitGames.Client.Photon.Hashtable hashTable = new ExitGames.Client.Photon.Hashtable();
		if (StaticGameVarbs.HostQuestData == null)
		{
			Console.LogError("HostQuestData is Null.", true);
			return null;
		}
		if (StaticGameVarbs.HostQuestData.Title == null)
		{
			Console.LogError("HostQuestData.Title is Null.", true);
			return null;
		}
		if (StaticGameVarbs.HostQuestData.StageName == null)
		{
			Console.LogError("HostQuestData.StageName is Null.", true);
			return null;
		}
		if (StaticGameVarbs.HostQuestData.MapId == null)
		{
			Console.LogError("HostQuestData.MapId is Null.", true);
			return null;
		}
		// Age and Difficulty are cast to int before they are stored.
		hashTable.Add(MakeQuestDataKey(QuestDataKeyEnum.Age), (int)StaticGameVarbs.HostQuestData.Age);
		hashTable.Add(MakeQuestDataKey(QuestDataKeyEnum.Difficulty), (int)StaticGameVarbs.HostQuestData.Difficulty);
		hashTable.Add(MakeQuestDataKey(QuestDataKeyEnum.QuestId), StaticGameVarbs.HostQuestData.QuestId);
		hashTable.Add(MakeQuestDataKey(QuestDataKeyEnum.StageId), StaticGameVarbs.HostQuestData.StageId);
		hashTable.Add(MakeQuestDataKey(QuestDataKeyEnum.Title), StaticGameVarbs.HostQuestData.Title);
		hashTable.Add(MakeQuestDataKey(QuestDataKeyEnum.StageName), StaticGameVarbs.HostQuestData.StageName);
		hashTable.Add(MakeQuestDataKey(QuestDataKeyEnum.MapId), StaticGameVarbs.HostQuestData.MapId);
		// The event flag is stored as 1 or 0.
		hashTable.Add(MakeQuestDataKey(QuestDataKeyEnum.IsEvent), StaticGameVarbs.HostQuestData.fEvent ? 1 : 0);
		return hashTable;
	}
	
	/// <summary>
	/// パンドラの箱データを書き込む
	/// </summary>
	public void WritePandoraBoxData()
	{
		// Does nothing while disconnected; otherwise builds the box table from the current battle
		// objects and sets it on the room.
		if (IsConnected())
		{
			ExitGames.Client.Photon.Hashtable table = MakePandoraBoxData();
			PhotonNetwork.room.SetCustomProperties(table);
		}
	}
	
	/// <summary>
	/// アイテムボックスデータを書き込む
	/// </summary>
	public void WriteItemBoxData()
	{
		// Same connected check and room write as WritePandoraBoxData, for the item box table.
		if (IsConnected())
		{
			ExitGames.Client.Photon.Hashtable table = MakeItemBoxData();
			PhotonNetwork.room.SetCustomProperties(table);
		}
	}
	
	/// <summary>
	/// パンドラのBOXデータが入っているか調べる
	/// </summary>
	/// <returns>パンドラのBOXデータがあるかどうかのBool</returns>
	public bool ExistsPandoraBoxData()
	{
		// Checks only that the key exists; IsSpawnPandoraBox also needs the value to be 1.
		if (PhotonNetwork.room.customProperties.ContainsKey("pbox")) return true;
		else return false;
	}
	
	/// <summary>
	/// アイテムボックスデータが入っているか調べる
	/// </summary>
	/// <returns>アイテムボックスデータがあるかどうかのbool</returns>
	public bool ExistsItemBoxData()
	{
		// Checks key existence only, as in ExistsPandoraBoxData.
		if (PhotonNetwork.room.customProperties.ContainsKey("ibox")) return true;
		else return false;
	}
	
	/// <summary>
	/// パンドラのBOXが存在するかを確認するメソッド
	/// </summary>
	/// <returns>パンドラのBOXが存在するかどうかのBool</returns>
	public bool IsSpawnPandoraBox()
	{
		// True only when the stored value reads as 1.
		return GetCustomPropIntValue(PhotonNetwork.room.customProperties, "pbox") == 1;
	}
	
	/// <summary>
	/// アイテムボックスが存在するか確認する
	/// </summary>
	/// <returns>アイテムボックスが存在するかどうかのbool</returns>
	public bool IsSpawnItemBox()
	{
		// True only when the stored value reads as 1.
		return GetCustomPropIntValue(PhotonNetwork.room.customProperties, "ibox") == 1;
	}

	/// <summary>
	/// パンドラの箱データ作成！
	/// </summary>
	/// <returns>パンドラの箱データ(フォトンのカスタムデータ)</returns>
	public ExitGames.Client.Photon.Hashtable MakePandoraBoxData()
	{
		return MultiBattleSharedLogic.MakePandoraBoxData(StaticGameVarbs.BattleInObjects);
	}
	
	/// <summary>
	/// アイテムボックスデータを作成！
	/// </summary>
	/// <returns>アイテムボックスデータのフォトンカスタムデータ</returns>
	public ExitGames.Client.Photon.Hashtable MakeItemBoxData()
	{
		return MultiBattleSharedLogic.MakeItemBoxData(StaticGameVarbs.BattleInObjects);
	}
	
	/// <summary>
	/// 指定したIDのプレーヤーのデータを削除
	/// </summary>
	/// <param name="photonId"></param>
	public void RemovePlayerData(int photonId)
	{
		// Removes this player's entries from the room's custom property table, using the same keys
		// MakeMyPlayerData builds.
		PhotonNetwork.room.customProperties.Remove(MakePlayerDataKey(photonId, PlayerDataKeyEnum.UserID));
		PhotonNetwork.room.customProperties.Remove(MakePlayerDataKey(photonId, PlayerDataKeyEnum.UserName));
		PhotonNetwork.room.customProperties.Remove(MakePlayerDataKey(photonId, PlayerDataKeyEnum.UserLevel));
		PhotonNetwork.room.customProperties.Remove(MakePlayerDataKey(photonId, PlayerDataKeyEnum.UserNiceCount));
		PhotonNetwork.room.customProperties.Remove(MakePlayerDataKey(photonId, PlayerDataKeyEnum.ClassRank));
		PhotonNetwork.room.customProperties.Remove(MakePlayerDataKey(photonId, PlayerDataKeyEnum.MapMasterId));
		// Entry keyed by the integer Photon ID itself.
		PhotonNetwork.room.customProperties.Remove(photonId);
		PhotonNetwork.room.customProperties.Remove(GetCompleteUserKey(photonId));

		// Walks character numbers 1 to 3 for this player.
		for (int i=0; i<3; i++)
		{
			int id = GetCustomPropIntValue(PhotonNetwork.room.customProperties, MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.ID));
			// A character whose ID reads as 0 is skipped and its other entries are left alone.
			if (id == 0) continue;
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.ID));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.Name));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.Level));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.Luck));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.LuckMax));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.WLevel));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.WRarity));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.WEvoRank));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.CLevel));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.CRarity));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.CEvoRank));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.HeadModelId));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.BodyModelId));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.WeaponModelId));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.UnitModelId));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.Hp));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.Attack));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.Defense));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.WeaponAttackType));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.Ability));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.SkillName));
			PhotonNetwork.room.customProperties.Remove(MakePlayerCharacterDataKey(photonId, i + 1, PlayerCharacterDataKeyEnum.ParentUserID));
		}
	}

	/// <summary>
	/// 文字列に対応するフォトンIDを返すメソッド
	/// </summary>
	/// <returns>フォトンID</returns>
	/// <param name="userId">User identifier.</param>
	public int GetPhotonIdFromUserId(string userId)
	{
		// Reads the entry MakeMyPlayerData stores under the user ID; if that key is absent,
		// unboxing null to int throws NullReferenceException.
		int num = (int) PhotonNetwork.room.customProperties[userId];
		return num;
	}

	#region AA
	private PlayType m_ManagePlayType;
	private SceneMultiBattle m_sceneMultiBattle;
	/// <summary>
	/// Caches the current scene on first use; if it is not a SceneMultiBattle the cache stays null
	/// and the lookup runs again next time.
	/// </summary>
	private SceneMultiBattle SceneMultiBattle {
		get {
			if (m_sceneMultiBattle == null) {
				m_sceneMultiBattle = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiBattle;
			}
			return m_sceneMultiBattle;
		}
	}
	private ScreenBattle m_screenBattle;
	/// <summary>
	/// Caches the current screen in the same way, repeating the lookup while it is not a
	/// ScreenBattle.
	/// </summary>
	private ScreenBattle ScreenBattle {
		get {
			if (m_screenBattle == null) {
				m_screenBattle = Toolbox.Get<GarbezaScreenManager>().CurrentScreen as ScreenBattle;
			}
			return m_screenBattle;
		}
	}
	public PlayType ManagePlayType {
		get { return m_ManagePlayType; }
	}
	/// <summary>
	/// Init meThat is called at first PhotonManager user.
	/// </summary>
	public void Init(PlayType playType)
	{
		// The play type is stored first because ClearVarbs switches on it and the log line below
		// shows it.
		m_ManagePlayType = playType;
		Console.LogWarning("PhotonManager Init. For " + m_ManagePlayType, true);
		// These assignments replace any handlers registered before on the static PhotonNetwork
		// hooks.
		PhotonNetwork.OnEventCall = OnEventHandler;
		PhotonNetwork.OnWellKnownEventCall = OnWellKnownEventHandler;
		PhotonNetwork.OnMasterServerCall = OnMasterServerEventHandler;
		// Turns off automatic lobby joining before InitLobby runs.
		PhotonNetwork.autoJoinLobby = false;
		InitLobby();
		startTime = GetLocalTime();
	}

	#endregion AA
}
