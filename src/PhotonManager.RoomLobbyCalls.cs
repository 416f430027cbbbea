/*
 * Builds and reads the string keys under which player, character and quest data live in Photon
 * room properties. It also drives the connection, lobby and room lifecycle through PhotonNetwork.
 * Key builders compose a prefix plus an underscore suffix: "p" plus the Photon ID for player data,
 * "pc" plus ID plus slot for characters, and "m" for quest data. MakeMyCharacterData and
 * GetRoomKeyForLobby both rely on these builders, so keys written to a room match the keys
 * published to the lobby. Lobby and room calls guard on the current join state and share cached
 * fields such as roomInfo, LobbyName, RoomCount, playerNames and tempMyPhotonId.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ExitGames.Client.Photon;

// Photon
public partial class PhotonManager
{
    /// <summary>
    /// Packs the local player's first count characters into a room-property table, with slot
    /// numbers starting at 1. Every key carries the current Photon ID from GetID. For example,
    /// player 3's first character Level becomes "pc31_lv". Indices past the end of
    /// StaticGameVarbs.MyMultiSendData.Characters are skipped, so a count larger than the list
    /// yields only the existing characters, and count 0 yields an empty table.
    /// </summary>
    public ExitGames.Client.Photon.Hashtable MakeMyCharacterData(int count)
    {
        ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
        for (int i = 0; i < count; i++)
        {
            if (StaticGameVarbs.MyMultiSendData.Characters.Count - 1 < i) { continue; }

            MultiCharacterData characterData = StaticGameVarbs.MyMultiSendData.Characters[i];

            // Only these reference fields are checked. A null in any of them logs and returns null
            // for the whole call, discarding characters already added, so callers must handle a
            // null result.
            if (characterData.Name == null) { Console.LogError("Characters Name is Null.", true); return null; }
            if (characterData.HeadModelId == null) { Console.LogError("Characters HeadModelId is Null.", true); return null; }
            if (characterData.BodyModelId == null) { Console.LogError("Characters BodyModelId is Null.", true); return null; }
            if (characterData.WeaponModelId == null) { Console.LogError("Characters WeaponModelId is Null.", true); return null; }
            if (characterData.UnitModelId == null) { Console.LogError("Characters UnitModelId is Null.", true); return null; }
            if (characterData.WeaponAttackType == null) { Console.LogError("Characters WeaponAttackType is Null.", true); return null; }
            if (characterData.SkillName == null) { Console.LogError("Characters SkillName is Null.", true); return null; }
            if (characterData.Ability == null) { Console.LogError("Characters Ability is Null.", true); return null; }
            if (characterData.ParentUserId == null) { Console.LogError("Characters ParentUserId is Null.", true); return null; }

            // basic
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.ID), characterData.Id);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.Name), characterData.Name);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.Level), characterData.Level);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.Luck), characterData.Luck);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.LuckMax), characterData.LuckMax);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.WLevel), characterData.WLevel);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.WRarity), characterData.WRarity);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.WEvoRank), characterData.WEvoRank);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.CLevel), characterData.CLevel);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.CRarity), characterData.CRarity);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.CEvoRank), characterData.CEvoRank);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.HeadModelId), characterData.HeadModelId);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.BodyModelId), characterData.BodyModelId);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.WeaponModelId), characterData.WeaponModelId);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.UnitModelId), characterData.UnitModelId);

            // for pvp
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.Hp), characterData.Hp);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.Attack), characterData.Attack);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.Defense), characterData.Defense);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.WeaponAttackType), characterData.WeaponAttackType);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.SkillName), characterData.SkillName);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.Ability), characterData.Ability);
            customProperties.Add(MakePlayerCharacterDataKey(GetID(), i + 1, PlayerCharacterDataKeyEnum.ParentUserID), characterData.ParentUserId);
        }
        return customProperties;
    }

    /// <summary>
    /// Writes the current room's full property table to the error log channel. PhotonNetwork.room
    /// must be non-null.
    /// </summary>
    public void DumpRoomProperties()
    {
        Console.LogError(PhotonNetwork.room.customProperties.ToStringFull(), true);
    }
    /// <summary>
    /// Player 1 yields "p1". This prefix is shared by every key that MakePlayerDataKey builds.
    /// </summary>
    private string MakePlayerDataKeyPrefix(int photonId)
    {
        return "p" + photonId;
    }
    /// <summary>
    /// Concatenates the ID and the slot with no separator: photonId 2 and slot 1 give "pc21".
    /// </summary>
    private string MakePlayerCharacterDataKeyPrefix(int photonId, int no)
    {
        return "pc" + photonId + no;
    }
    /// <summary>
    /// Quest keys are per room rather than per player, so the prefix has no ID.
    /// </summary>
    private string MakeQuestDataKeyPrefix()
    {
        return "m";
    }

    /// <summary>
    /// Returns "m_" plus a two-letter code, for example StageId gives "m_si". An enum value not
    /// listed here leaves the bare "m_".
    /// </summary>
    private string MakeQuestDataKey(QuestDataKeyEnum keyEnum)
    {
        string prefix = MakeQuestDataKeyPrefix();
        string keyEnd = "_";
        switch (keyEnum)
        {
            // quest
            case QuestDataKeyEnum.Age:
                keyEnd += "ag";
                break;
            case QuestDataKeyEnum.Difficulty:
                keyEnd += "df";
                break;
            case QuestDataKeyEnum.QuestId:
                keyEnd += "qi";
                break;
            case QuestDataKeyEnum.StageId:
                keyEnd += "si";
                break;
            case QuestDataKeyEnum.Title:
                keyEnd += "tl";
                break;
            case QuestDataKeyEnum.StageName:
                keyEnd += "sn";
                break;
            case QuestDataKeyEnum.MapId:
                keyEnd += "mi";
                break;
            case QuestDataKeyEnum.IsEvent:
                keyEnd += "ie";
                break;
        }

        return prefix + keyEnd;
    }
    /// <summary>
    /// Returns the player prefix plus a code, for example photonId 1 and RoomPassword give "p1_rp",
    /// the key that GetRoomList reads. An unlisted enum value yields only "p1_".
    /// </summary>
    private string MakePlayerDataKey(int photonId, PlayerDataKeyEnum keyEnum)
    {
        string prefix = MakePlayerDataKeyPrefix(photonId);
        string keyEnd = "_";
        switch (keyEnum)
        {
            // user
            case PlayerDataKeyEnum.UserID:
                keyEnd += "ui";
                break;
            case PlayerDataKeyEnum.UserName:
                keyEnd += "un";
                break;
            case PlayerDataKeyEnum.UserLevel:
                keyEnd += "ul";
                break;
            case PlayerDataKeyEnum.UserNiceCount:
                keyEnd += "uc";
                break;
            case PlayerDataKeyEnum.RoomName:
                keyEnd += "rm";
                break;
            case PlayerDataKeyEnum.RoomPassword:
                keyEnd += "rp";
                break;
            // classrank
            case PlayerDataKeyEnum.ClassRank:
                keyEnd += "cr";
                break;
            // for map setting
            case PlayerDataKeyEnum.MapMasterId:
                keyEnd += "mmi";
                break;
        }
        return prefix + keyEnd;
    }
    /// <summary>
    /// Builds the character prefix plus a code. Suffixes only need to be unique within one
    /// character prefix, so "cr" here does not clash with ClassRank's "cr", which sits under the
    /// "p" prefix. UnitModelId ("ui") and ParentUserID ("uid") differ by length.
    /// </summary>
    private string MakePlayerCharacterDataKey(int photonId, int no, PlayerCharacterDataKeyEnum keyEnum)
    {
        string prefix = MakePlayerCharacterDataKeyPrefix(photonId, no);
        string keyEnd = "_";
        switch (keyEnum)
        {
            // basic
            case PlayerCharacterDataKeyEnum.ID:
                keyEnd += "id";
                break;
            case PlayerCharacterDataKeyEnum.Name:
                keyEnd += "nm";
                break;
            case PlayerCharacterDataKeyEnum.Level:
                keyEnd += "lv";
                break;
            case PlayerCharacterDataKeyEnum.Luck:
                keyEnd += "lk";
                break;
            case PlayerCharacterDataKeyEnum.LuckMax:
                keyEnd += "lm";
                break;
            case PlayerCharacterDataKeyEnum.WLevel:
                keyEnd += "wl";
                break;
            case PlayerCharacterDataKeyEnum.WRarity:
                keyEnd += "wr";
                break;
            case PlayerCharacterDataKeyEnum.WEvoRank:
                keyEnd += "we";
                break;
            case PlayerCharacterDataKeyEnum.CLevel:
                keyEnd += "cl";
                break;
            case PlayerCharacterDataKeyEnum.CRarity:
                keyEnd += "cr";
                break;
            case PlayerCharacterDataKeyEnum.CEvoRank:
                keyEnd += "ce";
                break;
            case PlayerCharacterDataKeyEnum.HeadModelId:
                keyEnd += "hi";
                break;
            case PlayerCharacterDataKeyEnum.BodyModelId:
                keyEnd += "bi";
                break;
            case PlayerCharacterDataKeyEnum.WeaponModelId:
                keyEnd += "wi";
                break;
            case PlayerCharacterDataKeyEnum.UnitModelId:
                keyEnd += "ui";
                break;
            // for pvp
            case PlayerCharacterDataKeyEnum.Hp:
                keyEnd += "hp";
                break;
            case PlayerCharacterDataKeyEnum.Defense:
                keyEnd += "df";
                break;
            case PlayerCharacterDataKeyEnum.Attack:
                keyEnd += "at";
                break;
            case PlayerCharacterDataKeyEnum.SkillName:
                keyEnd += "sn";
                break;
            case PlayerCharacterDataKeyEnum.Ability:
                keyEnd += "ab";
                break;
            case PlayerCharacterDataKeyEnum.WeaponAttackType:
                keyEnd += "wt";
                break;
            case PlayerCharacterDataKeyEnum.ParentUserID:
                keyEnd += "uid";
                break;
        }
        return prefix + keyEnd;
    }

    /// <summary>
    /// Stores the given reference as is. Later changes by the caller are seen through this field.
    /// </summary>
    public void SetStageInfo(StageInfo stageInfo)
    {
        this.stageInfo = stageInfo;
    }
    /// <summary>
    /// Keeps the caller's dictionary instance rather than copying its entries.
    /// </summary>
    public void SetUnitCostDict(Dictionary<int, int> dict)
    {
        unitCostDict = dict;
    }

    // --------------------------------------------------
    // Functions
    // --------------------------------------------------
    #region 通信系
    //サーバーに接続
    public void Connect()
    {
        // The version string is passed to ConnectUsingSettings. Photon only matches clients that
        // connect with the same version, so changing it splits players from older builds.
        Connect("v4.2", sendRate);
    }

    public void Connect(string version, int sendRate)
    {
        // Cached state is reset before the new connection starts, so results from a previous
        // session cannot leak into callbacks for this one.
        ClearVarbs();

        // 接続先変更
        switch (ManagePlayType)
        {
            // Coop and any unlisted play type share the cloud settings. These must be set before
            // ConnectUsingSettings reads them.
            case PlayType.MultiCoop:
            default:
                PhotonNetwork.PhotonServerSettings.HostType = ServerSettings.HostingOption.PhotonCloud;
                PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.jp;
                PhotonNetwork.PhotonServerSettings.AppID = "YOUR_PHOTON_APP_ID_1";
                PhotonNetwork.PhotonServerSettings.Protocol = ExitGames.Client.Photon.ConnectionProtocol.Udp;

                PhotonNetwork.PhotonServerSettings.AppID = "YOUR_PHOTON_APP_ID_2";
                break;
            case PlayType.MultiPvp:
                // PvP connects to a self-hosted server picked from m_pvpConnectInfoDict by the
                // saved PvPConnectTo preference. A preference value without a dictionary entry
                // throws KeyNotFoundException here.
                PhotonNetwork.PhotonServerSettings.HostType = ServerSettings.HostingOption.SelfHosted;
                PhotonNetwork.PhotonServerSettings.ServerAddress = m_pvpConnectInfoDict[(PvPConnectTo)PlayerPreference.PvPConnectTo].IPAddress;
                PhotonNetwork.PhotonServerSettings.ServerPort = m_pvpConnectInfoDict[(PvPConnectTo)PlayerPreference.PvPConnectTo].Port;
                PhotonNetwork.PhotonServerSettings.Protocol = ExitGames.Client.Photon.ConnectionProtocol.Udp;

                PhotonNetwork.PhotonServerSettings.ServerAddress = "pvp-live.example";
                PhotonNetwork.PhotonServerSettings.ServerPort = 20001;
                break;
        }

        // Starts the asynchronous connect. Success or failure arrives through Photon callbacks,
        // not as a return value.
        PhotonNetwork.ConnectUsingSettings(version);
        // サーバからのメッセージ送信(通信)の送信率.通信量に影響.遅延にも影響
        PhotonNetwork.sendRate = sendRate;
    }

    #endregion

    #region 接続プレイヤー系

    //自分のID取得
    public int GetID() { return PhotonNetwork.player.ID; }

    //マスタークライアントのID取得
    public int GetMasterClientID() { return masterClientId; }

    /// <summary>
    /// Compares the live Photon ID with the cached masterClientId, so the result is only as current
    /// as that cached field.
    /// </summary>
    public bool IsMeMasterClient() { return GetID() == masterClientId; }
    /// <summary>
    /// Uses the stored tempMyPhotonId rather than the live ID. EnterLobby resets that value to 0.
    /// </summary>
    public bool WasMeMasterClient() { return tempMyPhotonId == masterClientId; }

    //保持しているID取得
    public int getMyPhotonId() { return tempMyPhotonId; }

    //ロビーの参加者の名前取得
    public Dictionary<int, string> GetJoinedPlayerNames()
    {
        // Rebuilds the cache from scratch on each call. With no room, the result is an empty
        // dictionary, and GetJoinedPlayerName then finds no keys.
        playerNames = new Dictionary<int, string>();

        if (PhotonNetwork.room != null)
        {
            ExitGames.Client.Photon.Hashtable hashtable = PhotonNetwork.room.customProperties;
            // Names are stored in room properties "n1" to "n4" and keyed here by slot 1 to 4.
            // Missing slots are skipped, and a non-string value throws on the cast.
            if (hashtable.ContainsKey("n1"))
            {
                playerNames.Add(1, (string)hashtable["n1"]);
            }
            if (hashtable.ContainsKey("n2"))
            {
                playerNames.Add(2, (string)hashtable["n2"]);
            }
            if (hashtable.ContainsKey("n3"))
            {
                playerNames.Add(3, (string)hashtable["n3"]);
            }
            if (hashtable.ContainsKey("n4"))
            {
                playerNames.Add(4, (string)hashtable["n4"]);
            }
        }
        return playerNames;
    }

    /// <summary>
    /// Reads per-slot delay values from room properties "d1" to "d4" and stores their rounded-up
    /// mean. Example: values 2, 3 and 3 sum to 8, and 8 / 3 = 2.67 rounds up to 3.
    /// </summary>
    public void SetPlayersDelayFrame()
    {
        playersDelayMilliSec = new Dictionary<int, int>();
        if (PhotonNetwork.room != null)
        {
            ExitGames.Client.Photon.Hashtable hashtable = PhotonNetwork.room.customProperties;
            if (hashtable.ContainsKey("d1"))
            {
                playersDelayMilliSec.Add(1, (int)hashtable["d1"]);
            }
            if (hashtable.ContainsKey("d2"))
            {
                playersDelayMilliSec.Add(2, (int)hashtable["d2"]);
            }
            if (hashtable.ContainsKey("d3"))
            {
                playersDelayMilliSec.Add(3, (int)hashtable["d3"]);
            }
            if (hashtable.ContainsKey("d4"))
            {
                playersDelayMilliSec.Add(4, (int)hashtable["d4"]);
            }

            Console.Log("===== players ping =====", true);
            int delaySum = 0;
            foreach (var item in playersDelayMilliSec)
            {
                // Looks up names in playerNames, so GetJoinedPlayerNames must have run first and
                // must have a name for every slot that has a delay value, or this throws.
                Console.Log(" " + playerNames[item.Key] + ": " + item.Value + " frame.", true);
                delaySum += item.Value;
            }
            Console.Log("========================", true);
            float playersDelayMilliSecAverageFloat = (float)delaySum / playersDelayMilliSec.Count;
            playersDelayMilliSecAverage = Mathf.CeilToInt(playersDelayMilliSecAverageFloat);
            Console.Log(">>> average delay frame is " + playersDelayMilliSecAverage + ".", true);
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for a slot not cached by the last GetJoinedPlayerNames call.
    /// </summary>
    public string GetJoinedPlayerName(int key) { return playerNames[key]; }
    #endregion

    #region ロビー接続
    //接続切断
    public void Disconnect()
    {
        // Acts only when a connection exists or is in progress, so repeated calls are harmless.
        // Cached state is cleared before the disconnect request goes out.
        if (GetState() != PeerState.Disconnected && GetState() != PeerState.Disconnecting)
        {
            ClearVarbs();

            // 切断
            PhotonNetwork.Disconnect();
        }
    }

    //入室要求
    public void JoinOrCreateRoom(string roomName)
    {
        // Unlike CreateRoom and JoinRoom, this overload does not require being in a lobby. It uses
        // default RoomOptions and the default lobby.
        if (!IsJoinedRoom() && !IsJoiningRoom())
        {
            roomOptions = new RoomOptions();
            PhotonNetwork.JoinOrCreateRoom(roomName, roomOptions, TypedLobby.Default);
        }
        else
        {
            PhotonLog("部屋に参加中のため入室できませんでした。");
        }
    }

    /// <summary>
    /// A RoomCount of -1 together with isListedLobby false marks that no room list has been fetched
    /// since the reset. GetRoomList and GetLobbysRoomList set isListedLobby back to true.
    /// </summary>
    public void InitLobby()
    {
        RoomCount = -1;
        LobbyName = string.Empty;
        isListedLobby = false;
        LobbyNames = new List<string>();
        roomInfo = new List<RoomInfo>();
    }

    /// <summary>
    /// LobbyName is updated only for a non-empty name, yet the TypedLobby is always built from the
    /// argument, so an empty name joins the default lobby while keeping the old LobbyName. Passing
    /// auto as true picks an SQL lobby, which AutoJoinRoom's filter strings need.
    /// </summary>
    public bool EnterLobby(string lobbyName = "", bool auto = false)
    {
        if (lobbyName != string.Empty)
        {
            Console.Log("LobbyName : " + LobbyName + " -> " + lobbyName, true);
            LobbyName = lobbyName;
        }
        tempMyPhotonId = 0;
        TypedLobby newLobby = new TypedLobby(lobbyName, auto ? LobbyType.SqlLobby : LobbyType.Default);

        return PhotonNetwork.JoinLobby(newLobby);
    }

    /// <summary>
    /// Sends event code 2 with no payload, reliably and to the master client only. The master
    /// client must handle that code for matching to start.
    /// </summary>
    public void StartPlayerMatch()
    {
        Debug.Log("Start player match");
        RaiseEventOptions options = new RaiseEventOptions();
        options.Receivers = ReceiverGroup.MasterClient;
        PhotonNetwork.RaiseEvent(2, null, true, options);
    }

    //部屋を作成(作成後、自動で部屋に入室)
    public bool CreateRoom(string roomName)
    {
        // Requires being in a lobby and not in or entering a room. Exceeding this guard only logs
        // and returns false.
        if (!IsJoinedRoom() && !IsJoiningRoom() && IsJoinedLobby())
        {
            Console.Log("PhotonManager.CreateRoom: " + roomName, true);
            roomOptions = new RoomOptions();
            // The byte cast wraps values above 255 (300 becomes 44), so MaxPlayerNum must stay
            // within a byte.
            roomOptions.maxPlayers = (byte)MaxPlayerNum;
            // Lists which room properties the lobby exposes in room lists. GetRoomList can filter
            // by passcode only because "p1_rp" is among them.
            roomOptions.customRoomPropertiesForLobby = GetRoomKeyForLobby();

            return PhotonNetwork.JoinOrCreateRoom(roomName, roomOptions, TypedLobby.Default);
        }
        else
        {
            PhotonLog("部屋に参加中のため入室できませんでした。");

            return false;
        }
    }

    //入室要求
    public bool JoinRoom(string roomName)
    {
        // Assigns fresh RoomOptions to the field, but PhotonNetwork.JoinRoom is called with the
        // name only. The returned bool reports whether the request was issued, not whether the
        // join succeeded.
        if (!IsJoinedRoom() && !IsJoiningRoom() && IsJoinedLobby())
        {
            roomOptions = new RoomOptions();
            return PhotonNetwork.JoinRoom(roomName);
        }
        else
        {
            PhotonLog("部屋に参加中のため入室できませんでした。");

            return false;
        }
    }


    /// <summary>
    /// PvP 入室
    /// </summary>
    public bool AutoCreateRoom(string roomName = null)
    {
        // A null roomName lets the Photon server assign a name. The room is created in the SQL
        // lobby named AutoPvpLobbyName, so AutoJoinRoom's SQL filter can match it.
        if (!IsJoinedRoom() && !IsJoiningRoom() && IsJoinedLobby())
        {
            Console.Log("PhotonMager.AutoCreateRoom: " + (roomName == null ? "[[AUTO]]" : roomName), true);
            roomOptions = new RoomOptions();
            roomOptions.maxPlayers = (byte)MaxPlayerNum;

            roomOptions.customRoomPropertiesForLobby = GetRoomKeyForLobby();

            TypedLobby newLobby = new TypedLobby(AutoPvpLobbyName, LobbyType.SqlLobby);
            return PhotonNetwork.CreateRoom(roomName, roomOptions, newLobby);
        }
        else
        {
            PhotonLog("部屋に参加中のため入室できませんでした。");

            return false;
        }
    }
    /// <summary>
    /// Returns true once the random-join request is issued and ignores
    /// PhotonNetwork.JoinRandomRoom's result, so a failed match is only reported through Photon
    /// callbacks. Filtering relies on the SQL string rather than on expected properties, which are
    /// null.
    /// </summary>
    public bool AutoJoinRoom(string lobbyName, string lobbyFilter)
    {
        if (!IsJoinedRoom() && !IsJoiningRoom() && IsJoinedLobby())
        {
            TypedLobby newLobby = new TypedLobby(lobbyName, LobbyType.SqlLobby);
            PhotonNetwork.JoinRandomRoom(null, (byte)MaxPlayerNum, MatchmakingMode.RandomMatching, newLobby, lobbyFilter);

            return true;
        }
        else
        {
            PhotonLog("部屋に参加中のため入室できませんでした。");

            return false;
        }
    }

    /// <summary> PhotonManagerで最後に発生した要求に関わるエラー値。 </summary>
    public short LastOperationResponseReturnCode
    {
        // Passes straight through to PhotonNetwork's global value. The setter lets callers reset
        // it before a request so they can tell whether a new response came in.
        get { return PhotonNetwork.LastOperationResponseReturnCode; }
        set { PhotonNetwork.LastOperationResponseReturnCode = value; }
    }

    //部屋を作成(作成後、自動で部屋に入室)
    //ロビー内に部屋一覧を保持し、参照可は非対応
    public void JoinOrCreateRoom(string roomName, string lobbyName, RoomOptions roomOptions)
    {
        // Uses the caller's RoomOptions without storing them in the roomOptions field, and a
        // Default-type lobby, so SQL filters cannot find rooms made here.
        if (!IsJoinedRoom() && !IsJoiningRoom())
        {
            TypedLobby newLobby = new TypedLobby(lobbyName, LobbyType.Default);
            PhotonNetwork.JoinOrCreateRoom(roomName, roomOptions, newLobby);
        }
        else
        {
            PhotonLog("部屋に参加中のため入室できませんでした。");
        }
    }

    //退室要求
    public bool LeaveRoom()
    {
        // Returns false without sending anything when not in a room.
        if (IsJoinedRoom())
        {
            return PhotonNetwork.LeaveRoom();
        }
        else
        {
            return false;
        }
    }

    //接続終了処理
    public void ProcDisconnect()
    {
        // Resets the lobby cache, then leaves any room, then disconnects. Disconnect runs even if
        // no room was left, because LeaveRoom simply returns false then.
        if (IsConnected())
        {
            InitLobby();

            //入っていたルーム退室
            bool retDoLeaveRoom = LeaveRoom();

            //サーバーとの接続切断
            Disconnect();
        }
    }

    //ルーム一覧を返す
    public RoomInfo[] GetRoomList()
    {
        // RoomCount records every listed room, including rooms that the passcode filter below
        // drops.
        RoomInfo[] allInfo = PhotonNetwork.GetRoomList();
        RoomCount = allInfo.Length;
        isListedLobby = true;

        roomInfo.Clear();

        // not use passcode
        if (string.IsNullOrEmpty(StaticGameVarbs.MultiPasscodeDict[m_ManagePlayType]))
        {
            roomInfo.AddRange(allInfo);
        }
        // use passcode
        else
        {
            int roomsCount = allInfo.Count();
            for (int i = 0; i < roomsCount; i++)
            {
                // Compares the stored passcode with the one under key "p1_rp", the key that room
                // listings expose. Only exact matches are kept.
                string passCode = allInfo[i].customProperties[MakePlayerDataKey(1, PlayerDataKeyEnum.RoomPassword)].ToString();
                if (passCode != StaticGameVarbs.MultiPasscodeDict[m_ManagePlayType]) { continue; }
                roomInfo.Add(allInfo[i]);
            }
        }

        // Returns a new array, so changing it does not alter the cached roomInfo list.
        return roomInfo.ToArray();
    }

    // 現在入っているロビーに所属するルーム情報をマスタから取得する
    public void GetLobbysRoomList()
    {
        // ロビー内じゃなかったら取得できないよ
        if (!IsJoinedLobby()) { return; }

        // Unlike GetRoomList, this applies no passcode filter and leaves RoomCount unchanged.
        LobbyName = PhotonNetwork.lobby.Name;
        RoomInfo[] allInfo = PhotonNetwork.GetRoomList();
        roomInfo.Clear();
        roomInfo.AddRange(allInfo);
        isListedLobby = true;
    }
    #endregion

    #region 共通

    /// <summary>
    /// Changes whether the room appears in lobby listings. PhotonNetwork.room must be non-null.
    /// </summary>
    public void SetRoomVisible(bool visible)
    {
        PhotonNetwork.room.visible = visible;
    }
    //ロック状態にする
    public void LockRoom()
    {
        // The lock is a property whose presence alone matters. IsLocked does not read the stored
        // value 1.
        ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
        customProperties.Add(RoomKeyLock, 1);
        // The second argument, expected values, is null, so the property is set without a
        // check-and-swap. The final false turns off web forwarding.
        PhotonNetwork.room.SetCustomProperties(customProperties, null, false);
    }

    //ロック状態か確認する
    public bool IsLocked()
    {
        // Any value stored under RoomKeyLock counts as locked. This check reads the room's
        // properties and needs PhotonNetwork.room to be non-null.
        if (PhotonNetwork.room.customProperties.ContainsKey(RoomKeyLock))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true whenever a room object is present.
    /// </summary>
    public bool ExistsRoomProperties()
    {
        if (PhotonNetwork.room == null)
        {
            return false;
        }
        return true;
    }

    #endregion


    /// <summary>
    /// Returns the property keys visible in the lobby, always built with Photon ID 1. Only player
    /// 1's values, which for MakeMyCharacterData are the creator's own keys when the creator has ID
    /// 1, appear in room listings. Non-PvP gives 8 player + 8 quest + 15 character + 1 lock = 32
    /// keys.
    /// </summary>
    public string[] GetRoomKeyForLobby()
    {
        List<string> keys = new List<string>();

        // ---------- common ----------
        keys.Add(MakePlayerDataKey(1, PlayerDataKeyEnum.UserID));
        keys.Add(MakePlayerDataKey(1, PlayerDataKeyEnum.UserName));
        keys.Add(MakePlayerDataKey(1, PlayerDataKeyEnum.UserLevel));
        keys.Add(MakePlayerDataKey(1, PlayerDataKeyEnum.UserNiceCount));
        keys.Add(MakePlayerDataKey(1, PlayerDataKeyEnum.RoomName));
        keys.Add(MakePlayerDataKey(1, PlayerDataKeyEnum.RoomPassword));
        keys.Add(MakePlayerDataKey(1, PlayerDataKeyEnum.ClassRank));
        keys.Add(MakePlayerDataKey(1, PlayerDataKeyEnum.MapMasterId));

        // ---------- play type dependent ----------
        if (ManagePlayType == PlayType.MultiPvp)
        {
            // Exposes the key that SQL lobby filters match on, in addition to the player keys
            // above.
            keys.Add(AutoPvpQueryKeyC0);  // for pvp lobby, C0 query key

            // Every character slot from 1 to maxCharacterNum gets 15 keys. With maxCharacterNum 3
            // that makes 8 + 1 + 45 + 1 = 55 keys.
            for (int i = 1; i <= maxCharacterNum; i++)
            {
                keys.Add(MakePlayerCharacterDataKey(1, i, PlayerCharacterDataKeyEnum.ID));
                keys.Add(MakePlayerCharacterDataKey(1, i, PlayerCharacterDataKeyEnum.Name));
                keys.Add(MakePlayerCharacterDataKey(1, i, PlayerCharacterDataKeyEnum.Level));
                keys.Add(MakePlayerCharacterDataKey(1, i, PlayerCharacterDataKeyEnum.Luck));
                keys.Add(MakePlayerCharacterDataKey(1, i, PlayerCharacterDataKeyEnum.LuckMax));
                keys.Add(MakePlayerCharacterDataKey(1, i, PlayerCharacterDataKeyEnum.WLevel));
                keys.Add(MakePlayerCharacterDataKey(1, i, PlayerCharacterDataKeyEnum.WRarity));
                keys.Add(MakePlayerCharacterDataKey(1, i, PlayerCharacterDataKeyEnum.WEvoRank));
                keys.Add(MakePlayerCharacterDataKey(1, i, PlayerCharacterDataKeyEnum.CLevel));
                keys.Add(MakePlayerCharacterDataKey(1, i, PlayerCharacterDataKeyEnum.CRarity));
                keys.Add(MakePlayerCharacterDataKey(1, i, PlayerCharacterDataKeyEnum.CEvoRank));
                keys.Add(MakePlayerCharacterDataKey(1, i, PlayerCharacterDataKeyEnum.HeadModelId));
                keys.Add(MakePlayerCharacterDataKey(1, i, PlayerCharacterDataKeyEnum.BodyModelId));
                keys.Add(MakePlayerCharacterDataKey(1, i, PlayerCharacterDataKeyEnum.WeaponModelId));
                keys.Add(MakePlayerCharacterDataKey(1, i, PlayerCharacterDataKeyEnum.UnitModelId));
            }
        }
        else
        {
            keys.Add(MakeQuestDataKey(QuestDataKeyEnum.Age));
            keys.Add(MakeQuestDataKey(QuestDataKeyEnum.StageId));
            keys.Add(MakeQuestDataKey(QuestDataKeyEnum.QuestId));
            keys.Add(MakeQuestDataKey(QuestDataKeyEnum.Title));
            keys.Add(MakeQuestDataKey(QuestDataKeyEnum.Difficulty));
            keys.Add(MakeQuestDataKey(QuestDataKeyEnum.StageName));
            keys.Add(MakeQuestDataKey(QuestDataKeyEnum.MapId));
            keys.Add(MakeQuestDataKey(QuestDataKeyEnum.IsEvent));

            // レアリティとかの判定用です。PvPではレアリティの変更ができないものの。。。(苦)
            keys.Add(MakePlayerCharacterDataKey(1, 1, PlayerCharacterDataKeyEnum.ID));
            keys.Add(MakePlayerCharacterDataKey(1, 1, PlayerCharacterDataKeyEnum.Name));
            keys.Add(MakePlayerCharacterDataKey(1, 1, PlayerCharacterDataKeyEnum.Level));
            keys.Add(MakePlayerCharacterDataKey(1, 1, PlayerCharacterDataKeyEnum.Luck));
            keys.Add(MakePlayerCharacterDataKey(1, 1, PlayerCharacterDataKeyEnum.LuckMax));
            keys.Add(MakePlayerCharacterDataKey(1, 1, PlayerCharacterDataKeyEnum.WLevel));
            keys.Add(MakePlayerCharacterDataKey(1, 1, PlayerCharacterDataKeyEnum.WRarity));
            keys.Add(MakePlayerCharacterDataKey(1, 1, PlayerCharacterDataKeyEnum.WEvoRank));
            keys.Add(MakePlayerCharacterDataKey(1, 1, PlayerCharacterDataKeyEnum.CLevel));
            keys.Add(MakePlayerCharacterDataKey(1, 1, PlayerCharacterDataKeyEnum.CRarity));
            keys.Add(MakePlayerCharacterDataKey(1, 1, PlayerCharacterDataKeyEnum.CEvoRank));
            keys.Add(MakePlayerCharacterDataKey(1, 1, PlayerCharacterDataKeyEnum.HeadModelId));
            keys.Add(MakePlayerCharacterDataKey(1, 1, PlayerCharacterDataKeyEnum.BodyModelId));
            keys.Add(MakePlayerCharacterDataKey(1, 1, PlayerCharacterDataKeyEnum.WeaponModelId));
            keys.Add(MakePlayerCharacterDataKey(1, 1, PlayerCharacterDataKeyEnum.UnitModelId));
        }

        // ---------- fixed key ----------
        keys.Add(RoomKeyLock);

        return keys.ToArray();
    }

    /// <summary>
    /// Collects data for every player in GetPlayerList except myPhotonId, in list order. If
    /// myPhotonId matches no player, everyone is included.
    /// </summary>
    public List<MultiSendData> GetJoinedPlayerData(int myPhotonId)
    {
        List<MultiSendData> multiSendDatas = new List<MultiSendData>();
        foreach (PhotonPlayer other in GetPlayerList())
        {
            if (other.ID == myPhotonId) { continue; }
            MultiSendData multiSendData = GetPlayerData(other.ID);
            multiSendDatas.Add(multiSendData);
        }
        return multiSendDatas;
    }
}
