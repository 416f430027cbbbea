/*
 * Tracks which Photon sender IDs hold which player slots, reacts to players joining and leaving in
 * the room, while the battle loads and during battle, and turns incoming custom events into calls
 * on the current scene's controllers and managers. senderIdSlot (0 marks an empty slot) and
 * userIdSlot are the shared slot tables that the join, leave, disconnect and join-info paths all
 * read and write. Incoming battle events go through OnEventHandler, which unpacks the Photon
 * hashtable into the reused paramTable, and then through ProcMultiBattleEvent, which switches on
 * the event code. In the usual pattern a ...ToMaster event is relayed by the master as a ...ToAll
 * or ...ToOthers event, and those forms are applied to the local scene. Leavers are first recorded
 * by OnWellKnownEventHandler in the disconnect lists, which ProcDisconnectedUsers later reconciles
 * with the slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using ExitGames.Client.Photon;


public partial class PhotonManager
{
    /// <summary>
    /// Collects the distinct non-empty user IDs in slot order, so a user in several slots is listed
    /// once; for example, slots {"a", "", "a", "b"} give ["a", "b"].
    /// </summary>
    public List<string> GetUserIdList()
    {
        List<string> result = new List<string>();
        for (int i = 0; i < userIdSlot.Length; i++)
        {
            // Null and empty entries mark unused slots; the Contains check drops repeats and keeps
            // the first occurrence's position.
            if (!string.IsNullOrEmpty(userIdSlot[i]) && !result.Contains(userIdSlot[i]))
            {
                result.Add(userIdSlot[i]);
            }
        }
        return result;
    }

    private void DumpUserIdSlot()
    {
        for (int i = 0; i < userIdSlot.Length; i++)
        {
        }
    }

    /// <summary>
    /// Writes every slot index with its sender ID at error level, one line each between start and
    /// end markers; a 0 is an empty slot.
    /// </summary>
    public void DumpSenderIdArray()
    {
        Console.LogError("===== senderId start =====");
        for (int i = 0; i < senderIdSlot.Length; i++)
        {
            Console.LogError(" $i:" + i + " id:" + senderIdSlot[i]);
        }
        Console.LogError("===== senderId  end  =====");
    }

    /// <summary>
    /// Looks up a player's user ID in the room custom properties by the per-sender key; it returns
    /// null when the room has no properties, when the key is absent, or when the stored value is
    /// not a string.
    /// </summary>
    public string GetUserIdFromPhotonId(int senderId)
    {
        // Guards the indexing below, since a room without properties has nothing to read.
        if (!ExistsRoomProperties())
        {
            return null;
        }
        // The key combines the sender ID with the UserID field, so each player's user ID sits
        // under its own property name.
        string key = MakePlayerDataKey(senderId, PlayerDataKeyEnum.UserID);
        if (!PhotonNetwork.room.customProperties.ContainsKey(key))
        {
            return null;
        }
        // The "as" cast yields null rather than throwing when the stored value is some other type.
        string result = PhotonNetwork.room.customProperties[key] as string;
        return result;
    }

    /// <summary>
    /// Builds the "d_" prefixed form of the user ID and returns it only when some slot holds
    /// exactly that string; otherwise it returns null. For example, userId "42" gives "d_42" when
    /// userIdSlot contains "d_42".
    /// </summary>
    public string GetDummyId(string userId)
    {
        // A null userId still yields "d_", because string concatenation treats null as empty.
        string dummyId = "d_" + userId;
        for (int i = 0; i < userIdSlot.Length; i++)
        {
            if (dummyId.Equals(userIdSlot[i]))
            {
                return dummyId;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first slot index whose entry equals dummyId, or -1 when none does; dummyId must
    /// not be null, because Equals is called on it.
    /// </summary>
    public int GetDummyIdSlotIndex(string dummyId)
    {
        for (int i = 0; i < userIdSlot.Length; i++)
        {
            if (dummyId.Equals(userIdSlot[i]))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Handles the room's join and leave notifications by logging them and raising OnJoinEvent or
    /// OnLeaveEvent with the sender ID; any other code is ignored.
    /// </summary>
    private void OnWellKnownEventHandler(byte eventCode, object content, int senderId)
    {
        switch ((MultiBattleClassificationCode)eventCode)
        {
            // Join only logs and notifies; slot assignment happens in the JoinEvent... methods.
            case MultiBattleClassificationCode.PlayerEventJoin:
                PhotonWellKnownEventLog(eventCode, senderId, "プレイヤーNo." + senderId + "が入室しました。");
                if (OnJoinEvent != null)
                    OnJoinEvent(senderId);
                break;
            case MultiBattleClassificationCode.PlayerEventLeave:
                // The leaver is recorded in both lists before OnLeaveEvent runs, so subscribers
                // already find it there. The list for continue is kept apart from
                // disconnectedUserList, so ClearDisconnectedUserList does not touch it.
                disconnectedUserList.Add(senderId);
                disconnectedUserListForContinue.Add(senderId);

                PhotonWellKnownEventLog(eventCode, senderId, "プレイヤーNo." + senderId + "が退室しました。");
                if (OnLeaveEvent != null)
                    OnLeaveEvent(senderId);
                break;
            // Codes other than join and leave fall through without effect.
            default:
                break;
        }
    }

    /// <summary>
    /// Builds a list of "senderId-slot" pairs for every occupied slot whose player has published
    /// its complete-user key, and sends it to the master. For example, slots {5, 0, 7} with both
    /// players complete give "5-0,7-2". Nothing is sent when no slot qualifies. The room must be
    /// joined, because PhotonNetwork.room is read directly.
    /// </summary>
    public void SyncJoinUser()
    {
        joinUserDataList.Clear();
        string senderIdsText = string.Empty;
        for (int i = 0; i < senderIdSlot.Length; i++)
        {
            int index = i;
            int senderId = senderIdSlot[i];
            // A 0 marks an empty slot and is skipped.
            if (senderId == 0)
                continue;
            // The complete-user key is written in the same property update as the player's data
            // (see JoinEventInJoinRoom), so players whose data has not arrived yet are left out.
            if (!PhotonNetwork.room.customProperties.ContainsKey(GetCompleteUserKey(senderId)))
                continue;

            // The slot index is kept with the ID, so receivers can put each player back at the
            // same position even when slots have gaps.
            senderIdsText += senderId + "-" + index + ",";
        }

        // An empty string here means no slot qualified, and no event is sent.
        if (string.IsNullOrEmpty(senderIdsText))
            return;

        // Drops the trailing comma that the loop leaves after the last pair.
        senderIdsText = senderIdsText.Substring(0, senderIdsText.Length - 1);
        SendJoinUserInfoToMaster(senderIdsText);
    }

    /// <summary>
    /// Sends the pair list as ProvideJoinUserToMaster with a log line; the master's handler
    /// forwards it to the others and applies it locally through ProcJoinUserInfo.
    /// </summary>
    public void SendJoinUserInfoToMaster(string senderIds)
    {
        string content = "入室順senderId:" + senderIds;
        string log = PhotonSendLog(MultiBattleEventCode.ProvideJoinUserToMaster, SendEventReceiver.Master, content, "入室者情報を送信しました。");
        SendEvent(MultiBattleEventCode.ProvideJoinUserToMaster, SendEventReceiver.Master, log, senderIds);
    }

    /// <summary>
    /// The others receive the list as ProvideJoinUserToOthers and only apply it; they do not
    /// forward it again.
    /// </summary>
    public void SendJoinUserInfoToOthers(string senderIds)
    {
        string content = "入室順senderId:" + senderIds;
        string log = PhotonSendLog(MultiBattleEventCode.ProvideJoinUserToOthers, SendEventReceiver.Others, content, "入室者情報を送信しました。");
        SendEvent(MultiBattleEventCode.ProvideJoinUserToOthers, SendEventReceiver.Others, log, senderIds);
    }

    /// <summary>
    /// Forms the property key that marks a player's data as fully published; for example, sender 3
    /// gives the prefix followed by "3".
    /// </summary>
    private string GetCompleteUserKey(int senderId)
    {
        return CompleteUserKeyPrefix + senderId.ToString();
    }

    /// <summary>
    /// Puts senderId into the lowest slot holding 0 and returns that index; for example, {4, 0, 0}
    /// with 9 becomes {4, 9, 0} and returns 1. It does not check whether the ID is already present,
    /// so two calls with the same ID fill two slots. The method expects at least one slot to be 0.
    /// </summary>
    public int SetSenderIdToMinBlankSlot(int senderId)
    {
        int ret = -1;
        for (int i = 0; i < senderIdSlot.Length; i++)
        {
            if (senderIdSlot[i] == 0)
            {
                ret = i;
                break;
            }
        }

        // The first zero found wins, so players fill slots from the front.
        senderIdSlot[ret] = senderId;

        return ret;
    }

    /// <summary>
    /// Writes the ID at the given index without any check; ProcJoinUserInfo uses it to copy the
    /// master's slot layout.
    /// </summary>
    public void SetSenderIdToSlot(int index, int senderId)
    {
        senderIdSlot[index] = senderId;
    }

    /// <summary>
    /// Counts occupied slots; only positive entries count, so empty (0) entries and any negative
    /// entries are left out.
    /// </summary>
    public int GetValidSenderIdNum()
    {
        int result = 0;
        for (int i = 0; i < senderIdSlot.Length; i++)
        {
            if (senderIdSlot[i] > 0)
                result++;
        }

        return result;
    }

    /// <summary>
    /// Resets every slot to the empty value 0.
    /// </summary>
    public void ClearSenderIdSlot()
    {
        for (int i = 0; i < senderIdSlot.Length; i++)
        {
            senderIdSlot[i] = 0;
        }
    }

    /// <summary>
    /// Returns the field itself rather than a copy, so anything the caller writes into the array
    /// changes the slots.
    /// </summary>
    public int[] GetSenderIdSlot()
    {
        return senderIdSlot;
    }

    /// <summary>
    /// Finds the next blank slot after the one already chosen. It fills the first empty index with
    /// a nonzero placeholder, scans for the lowest remaining 0 and then resets that index to 0. For
    /// example, {3, 0, 0, 5} with firstEmptyIndex 1 returns 2. It returns -1 when no other slot is
    /// blank.
    /// </summary>
    public int GetSecondEmptySenderIdIndex(int firstEmptyIndex)
    {
        // The placeholder only has to be nonzero, so the scan below skips this index.
        senderIdSlot[firstEmptyIndex] = 999;
        int ret = -1;
        for (int i = 0; i < senderIdSlot.Length; i++)
        {
            if (senderIdSlot[i] == 0)
            {
                ret = i;
                break;
            }
        }

        // The index is reset to 0 whatever it held before, so callers should pass an index that
        // was empty.
        senderIdSlot[firstEmptyIndex] = 0;

        return ret;
    }

    /// <summary>
    /// Linear search for the ID; passing 0 returns true whenever any slot is empty.
    /// </summary>
    public bool ContainsSenderIdSlot(int senderId)
    {
        for (int i = 0; i < senderIdSlot.Length; i++)
        {
            if (senderIdSlot[i] == senderId)
                return true;
        }

        return false;
    }

    /// <summary>
    /// slotから引数のsnederIdを0にする。見つからない場合は-1
    /// </summary>
    /// <param name="senderId"></param>
    /// <returns></returns>
    public int RemoveSenderIdFromSlot(int senderId)
    {
        // Clears only the lowest slot holding senderId and returns its index; other slots with the
        // same ID are left alone.
        int ret = -1;
        for (int i = 0; i < senderIdSlot.Length; i++)
        {
            // Skipping empty slots means senderId 0 is never matched, so it returns -1.
            if (senderIdSlot[i] == 0)
                continue;

            if (senderId == senderIdSlot[i])
            {
                ret = i;
                break;
            }
        }

        // -1 means the ID was not in any slot, and nothing is changed.
        if (ret == -1)
            return ret;

        senderIdSlot[ret] = 0;
        return ret;
    }

    /// <summary>
    /// マッチングやマルチ出撃決定になったらチャットコントローラーで
    /// PhotonのMasterClientかどうかを格納しているのでそこから参照する
    /// </summary>
    /// <returns></returns>
    public bool CheckMaster()
    {
        // Outside MultiPvp, Photon's own master-client state decides.
        bool _IsMaster = IsMeMasterClient();
        // In MultiPvp, the stored host flag replaces Photon's master-client check.
        if (ManagePlayType == PlayType.MultiPvp)
        {
            _IsMaster = StaticGameVarbs.IsMultiPlayerHost;
        }
        return _IsMaster;
    }

    /// <summary>
    /// Handles a join that happens in the room. The master, on its own join, takes a slot and
    /// publishes its data, and it reserves slots for later joiners unless the room is locked. A
    /// guest publishes its own data only. A guest ignores other players' joins.
    /// </summary>
    public void JoinEventInJoinRoom(int senderId)
    {
        // Slot bookkeeping belongs to the master (or the PvP host); guests mirror it later through
        // ProcJoinUserInfo.
        if (CheckMaster())
        {
            if (GetID() == senderId)
            {
                // まずは自分の入室情報とSlotを同期させる
                int slotIndex = SetSenderIdToMinBlankSlot(senderId);
                // All of the master's data goes into one hashtable, so a single
                // SetCustomProperties call publishes it together.
                Hashtable sendTable = new Hashtable();

                // The current Photon ID is kept in tempMyPhotonId before the data is built.
                tempMyPhotonId = GetID();

                // Order of merges: player data, then quest data (host only), then character data.
                sendTable.Merge(MakeMyPlayerData());

                // MasterClient限定で
                if (StaticGameVarbs.HostQuestData != null)
                {
                    // Quest data is added only when a host quest is set.
                    sendTable.Merge(MakeQuestData());
                }
                // Character data is built for up to maxCharacterNum characters.
                sendTable.Merge(MakeMyCharacterData(maxCharacterNum));

                // The complete-user key goes into the same table as the data, so SyncJoinUser
                // never counts a player whose data is not there.
                sendTable.Add(GetCompleteUserKey(senderId), senderId);

                // The room name is stored under the master's own player-data key.
                sendTable.Add(MakePlayerDataKey(GetID(), PlayerDataKeyEnum.RoomName), PhotonNetwork.room.name);
                // The password for the current play type is published only when it is non-empty.
                if (!string.IsNullOrEmpty(StaticGameVarbs.MultiPasscodeDict[m_ManagePlayType]))
                {
                    sendTable.Add(MakePlayerDataKey(GetID(), PlayerDataKeyEnum.RoomPassword), StaticGameVarbs.MultiPasscodeDict[m_ManagePlayType]);
                }

                // One call publishes everything collected above.
                PhotonNetwork.room.SetCustomProperties(sendTable);
            }
            else
            {
                // While joining is locked, later joiners get no slot.
                if (!IsLockJoinRoom)
                {
                    SetSenderIdToMinBlankSlot(senderId);
                }
            }
        }
        else
        {
            // MasterClientでもなく送信者が自分だと
            if (GetID() == senderId)
            {
                // A locked guest publishes nothing, so it never gets a complete-user key and
                // SyncJoinUser leaves it out.
                if (IsLocked())
                {
                    return;
                }

                // The guest publishes player data, character data and its complete-user key in one
                // update, without quest or room data.
                tempMyPhotonId = GetID();

                Hashtable sendTable = new Hashtable();

                // Same merge order as on the master, minus the quest data.
                sendTable.Merge(MakeMyPlayerData());
                sendTable.Merge(MakeMyCharacterData(maxCharacterNum));

                // The complete-user key is added last to the same table, so its presence implies
                // that the data above was published with it.
                sendTable.Add(GetCompleteUserKey(senderId), senderId);

                PhotonNetwork.room.SetCustomProperties(sendTable);
            }
        }
    }

    /// <summary>
    /// Handles a leave that happens in the room. The master frees the leaver's slot and removes its
    /// data. A guest leaves by force when the master leaves while a confirmation scene is open, and
    /// in PvP also when any other player leaves while ScenePvPOpponentConfirm is open.
    /// </summary>
    public void LeaveEventInJoinRoom(int senderId)
    {
        // Only the master (or the PvP host) owns the slots and player data, so only it removes
        // them.
        if (CheckMaster())
        {
            // The slot is freed before the player's data is removed.
            RemoveSenderIdFromSlot(senderId);
            RemovePlayerData(senderId);
        }
        else
        {
            // masterClientId is compared with the leaver to detect that the master left.
            if (senderId == masterClientId)
            {
                // The current scene is recognised by its GameObject name, then cast to the
                // matching scene type to force the leave.
                if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiRoomLastConfirmation")
                {
                    SceneMultiRoomLastConfirmation scene = Toolbox.Get<SceneManager>().CurrentScene as SceneMultiRoomLastConfirmation;
                    scene.ForceLeaveRoom();
                }
                else if (Toolbox.Get<SceneManager>().CurrentSceneObject.name == "ScenePvPOpponentConfirm")
                {
                    ScenePvPOpponentConfirm scene = Toolbox.Get<SceneManager>().CurrentScene as ScenePvPOpponentConfirm;
                    scene.ForceLeaveRoom();
                }
            }
            // In PvP, a guest on the opponent-confirm scene also leaves when any player other than
            // itself leaves.
            if (ManagePlayType == PlayType.MultiPvp)
            {
                if (GetID() != senderId && Toolbox.Get<SceneManager>().CurrentSceneObject.name == "ScenePvPOpponentConfirm")
                {
                    ScenePvPOpponentConfirm scene = Toolbox.Get<SceneManager>().CurrentScene as ScenePvPOpponentConfirm;
                    scene.ForceLeaveRoom();
                    //ホストが退出した場合でレスポンダー側の人がラスコンにいた場合
                }
            }
        }
    }

    /// <summary>
    /// バトル読み込み中でのRoom退室時の処理
    /// </summary>
    /// <param name="senderId"></param>
    public void LeaveEventInBattleLoad( int senderId )
    {
        // Only PvP reacts during battle load; the leave goes to the PvP status responder, and
        // other play types ignore it.
        if( StaticGameVarbs.NowPlayType == PlayType.MultiPvp )
        {
            PvP.StaticStatus.ResponderLeaveEvent( senderId );
        }
    }

    /// <summary>
    /// Events.OtherPlayerLeftでDisconnectしたメンバーをリストにしとく
    /// その処理で、masterClientの退室したphotonIdを持ってくる場合があるのでそれも考慮する
    /// </summary>
    public void ProcDisconnectedUsers()
    {
        // Goes through the leavers recorded by OnWellKnownEventHandler; the list is not cleared
        // here, and ClearDisconnectedUserList does that.
        for (int i = 0; i < disconnectedUserList.Count; i++)
        {
            int disconnectedId = disconnectedUserList[i];

            // A leaver no longer in any slot has been handled already and is skipped.
            if (!ContainsSenderIdSlot(disconnectedId))
            {
                continue;
            }

            // The master takes over the leaver's characters and hearts; a guest only hides the
            // icon and frees the slot.
            if (IsMeMasterClient())
            {
                // The leaver's other slot icons are expanded before its heart icon is hidden.
                ExpandOtherPlayerIcon(disconnectedId);

                //退室したプレイヤーのアイコンを非表示にする。
                int slotIndex = GetMinPlayerSlotIndex(disconnectedId);
                SetActivePlayerHreatIcon(slotIndex, false);

                // ReplaceSenderIdToMasterId runs before the leaver's slot is cleared.
                ReplaceSenderIdToMasterId(disconnectedId);
                RemoveSenderIdFromSlot(disconnectedId);

                // The leaver's heart count from syncPlayerHeartNumDict is added to the local heart
                // manager, so those hearts stay in play.
                PlayerHeartManager playerHeartManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>();
                playerHeartManager.PlusHeart(syncPlayerHeartNumDict[disconnectedId]);
            }
            else
            {
                //退室したプレイヤーのアイコンを非表示にする。
                int slotIndex = GetMinPlayerSlotIndex(disconnectedId);
                // The heart icon is found at the leaver's lowest slot index.
                SetActivePlayerHreatIcon(slotIndex, false);
                // Only the lowest slot with this ID is cleared, as in RemoveSenderIdFromSlot.
                RemoveSenderIdFromSlot(disconnectedId);
            }
        }
    }

    /// <summary>
    /// Empties only the list ProcDisconnectedUsers reads; the list kept for continue is separate.
    /// </summary>
    public void ClearDisconnectedUserList()
    {
        disconnectedUserList.Clear();
    }

    /// <summary>
    /// True when the master's own ID was recorded as a leaver.
    /// </summary>
    public bool ContainsMasterIdInDisconnectedUserList()
    {
        return disconnectedUserList.Contains(masterClientId);
    }

    /// <summary>
    /// True when the name list holds any entries.
    /// </summary>
    public bool HasDisconnectedUserName()
    {
        return disconnectedUserNameList.Count > 0;
    }

    /// <summary>
    /// Returns the live list, so changes made by callers change this state.
    /// </summary>
    public List<int> GetDisconnectedPhotonIdList()
    {
        return disconnectedUserList;
    }

    public List<string> GetDisconnectedUserNameList()
    {
        return disconnectedUserNameList;
    }

    public void ClearDisconnectedUserNameList()
    {
        disconnectedUserNameList.Clear();
    }

    /// <summary>
    /// Checks the separate list that the leave handler fills along with disconnectedUserList.
    /// </summary>
    public bool ContainsSenderIdInDisconnectUserListForContinue(int senderId)
    {
        return disconnectedUserListForContinue.Contains(senderId);
    }

    public void JoinEventInBattle(int senderId)
    {

    }



    /// <summary>
    /// Handles a player leaving during battle. PvP hands the leave to its own status logic.
    /// Otherwise the leave is ignored once the battle is over. The master takes over the leaver's
    /// characters and hearts, and a guest either leaves (when the master went) or shows the
    /// master's name in the leaver's slots.
    /// </summary>
    public void LeaveEventInBattle(int senderId)
    {
        // PvP returns early, so none of the slot handling below runs for it.
        if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp)
        {
            PvP.StaticStatus.ResponderLeaveEvent(senderId);
            return;
        }


        // && binds tighter than ||, so the leave is ignored when the scene is null, when
        // FinishBattle is reached with LastWinSide 0, or when the state is BattleWin, End or
        // BattleWinAfter.
        if (SceneMultiBattle == null ||
            (StaticGameVarbs.LastWinSide == 0) && (SceneMultiBattle.GetGameState() == GameStatus.FinishBattle) ||
            (SceneMultiBattle.GetGameState() == GameStatus.BattleWin) ||
            (SceneMultiBattle.GetGameState() == GameStatus.End) ||
            (SceneMultiBattle.GetGameState() == GameStatus.BattleWinAfter))
        {
            return;
        }

        // The master, not the PvP host flag, decides this branch.
        if (IsMeMasterClient())
        {
            // -1 means the leaver has no slot; the error is only logged, and the announcement and
            // removal below still run.
            int slotIndex = GetMinPlayerSlotIndex(senderId);
            if (slotIndex < 0)
            {
                PhotonErrorLog("slotIndex is -1.");
            }
            else
            {
                // Expands icons for the leaver's slots, hides its heart icon and clears the player
                // names on its other slots.
                ExpandOtherPlayerIcon(senderId);

                SetActivePlayerHreatIcon(slotIndex, false);
                // The null and count check makes an empty or missing slot list a no-op.
                List<int> otherSlotList = GetPlayerSlotIndexList(senderId);
                if (otherSlotList != null && otherSlotList.Count > 0)
                {
                    for (int i = 0; i < otherSlotList.Count; i++)
                    {
                        m_screenBattle.ClearPlayerName(otherSlotList[i]);
                    }
                }


                // The leaver's hearts are added to the master's heart manager after its slots are
                // handed over.
                ReplaceSenderIdToMasterId(senderId);

                // syncPlayerHeartNumDict holds the leaver's last synced heart count.
                PlayerHeartManager playerHeartManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>();
                playerHeartManager.PlusHeart(syncPlayerHeartNumDict[senderId]);
            }

            // The announcement must come before the slot removal, because AnnounceLeaveUser only
            // shows the message while the leaver is still in a slot.
            AnnounceLeaveUser(senderId);
            RemoveSenderIdFromSlot(senderId);
        }
        else
        {
            // masterClient
            if (senderId == masterClientId)
            {
                // When the master leaves, a guest leaves the battle room itself.
                this.SceneMultiBattle.ForceLeaveRoom();
            }
            else
            {
                // The heart icon for the leaver's lowest slot is hidden.
                int slotIndex = GetMinPlayerSlotIndex(senderId);
                SetActivePlayerHreatIcon(slotIndex, false);
                // The master's name is shown in every slot the leaver held.
                string masterName = GetUserName(masterClientId);

                // A null or empty list leaves the names unchanged.
                List<int> sameSlotIndexList = GetPlayerSlotIndexList(senderId);
                if (sameSlotIndexList != null && sameSlotIndexList.Count > 0)
                {
                    for (int i = 0; i < sameSlotIndexList.Count; i++)
                    {
                        m_screenBattle.SetPlayerName(sameSlotIndexList[i], masterName);
                    }
                }

                // As on the master, the announcement comes before the removal, so the slot check
                // inside still finds the leaver.
                AnnounceLeaveUser(senderId);
                RemoveSenderIdFromSlot(senderId);
            }
        }
    }

    /// <summary>
    /// Shows the disconnect notice only for a sender with a known name that still holds a slot.
    /// </summary>
    private void AnnounceLeaveUser(int senderId)
    {
        // Without a known name there is nothing to show, so the notice is skipped.
        if (userNameDict.ContainsKey(senderId))
        {
            if (ContainsSenderIdSlot(senderId))
            {
                m_screenBattle.ShowMultiDisconnectInfo(senderId);
            }
        }
    }

    /// <summary>
    /// Unpacks one custom event and passes it to ProcMultiBattleEvent. Key 0 holds the event code
    /// as an int, key 1 the log text, and keys 2 and up the parameters, which are copied to
    /// paramTable one key lower. For example, {0: code, 1: "log", 2: 7, 3: 1.5f} gives paramTable
    /// {1: 7, 2: 1.5f}.
    /// </summary>
    private void OnEventHandler(byte eventCode, object content, int senderId)
    {
        // paramTable is one shared table reused for every event, so handlers must read it before
        // the next event arrives.
        paramTable.Clear();


        // The content must be a Hashtable; a different type makes this cast throw
        // InvalidCastException.
        Hashtable sendDataTable = (Hashtable)content;

        switch ((MultiBattleClassificationCode)eventCode)
        {
            case MultiBattleClassificationCode.MultiBattle:
                // The code is unboxed as int, so senders must store it as an int, not a byte.
                MultiBattleEventCode multiEventCode = (MultiBattleEventCode)((int)sendDataTable[(byte)0]);
                // The log text travels with the event and is passed on for logging.
                string logContent = (string)sendDataTable[(byte)1];
                // Count bounds the loop, so parameters must sit at consecutive byte keys starting
                // at 2.
                int hashtableCount = sendDataTable.Count;

                // Starting at 2 skips the code and log entries.
                for (int i = 2; i < hashtableCount; i++)
                {
                    object temp = sendDataTable[(byte)i];

                    // Parameter keys start at 1 after shifting, matching the param[(byte)1] reads
                    // in ProcMultiBattleEvent.
                    paramTable.Add((byte)(i - 1), temp);
                }

                // In a coop battle scene, once the local player has given up (fGiveUp 1), incoming
                // battle events are dropped.
                if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop && Toolbox.Get<SceneManager>().CurrentSceneObject.name == "SceneMultiBattle" && StaticGameVarbs.fGiveUp == 1)
                {

                }
                else
                {
                    ProcMultiBattleEvent(multiEventCode, paramTable, senderId, logContent);
                }

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Applies one decoded battle event. Cases that end in ToMaster are handled by the master,
    /// which relays them through a Send... call and, when followed by goto case, also applies them
    /// locally. ToAll and ToOthers cases act on the local scene, looking up the named controller
    /// first and doing nothing when the battle scene or the controller is missing. Parameter keys
    /// start at 1, in the order the sender packed them.
    /// </summary>
    private void ProcMultiBattleEvent(MultiBattleEventCode code, Hashtable param, int senderId, string logContent)
    {
        // In PvP the other player's event is first turned to this client's point of view. Each side tells its own
        // units as Player (the side its events end with), so the other's event is flipped as the flip's actor 2's.
        if (ManagePlayType == PlayType.MultiPvp && senderId != GetID() && senderId != masterClientId)
        {
            // Events from this client itself and from the master (the server in PvP) are not
            // flipped.
            PvpMultiBattleSharedLogic.FlipEvent(2, ref code, param);
        }
        // The event is logged after any flip, so the log shows the local code.
        PhotonReceiveLog(code, logContent, senderId, string.Empty, "マルチバトルイベントを受信しました。");

        // battle is null whenever the current scene is not SceneMultiBattle, and most cases check
        // it before acting.
        SceneBase scene = Toolbox.Get<SceneManager>().CurrentScene;
        SceneMultiBattle battle = scene as SceneMultiBattle;
        // Most battle events name a character first; they are applied only once the battle scene holds it.
        MultiPlayerController player = null;
        MultiEnemyController enemy = null;

        switch (code)
        {
            // The room: the master hands the joined players (senderId-slot pairs) on to the others, and each shows them.
            case MultiBattleEventCode.ProvideJoinUserToMaster:
            {
                // Key 1 holds the "senderId-slot" list; the master forwards it before applying it.
                string joinUsers = (string)param[(byte)1];
                SendJoinUserInfoToOthers(joinUsers);
                ProcJoinUserInfo(joinUsers, scene);
                break;
            }
            // Guests only apply the list; they do not send it on.
            case MultiBattleEventCode.ProvideJoinUserToOthers:
                ProcJoinUserInfo((string)param[(byte)1], scene);
                break;
            case MultiBattleEventCode.PushBattleStart:
            case MultiBattleEventCode.PushBattleStartToTarget:
            {
                // Key 1 holds the attack pattern, stored globally before the IDs are read.
                StaticGameVarbs.AttackPatternNo = (int)param[(byte)1];
                // Key 2 holds the joined player IDs as one string, split and parsed as ints; a
                // non-numeric entry throws FormatException.
                List<int> ids = SplitIds((string)param[(byte)2]).Select(int.Parse).ToList();
                // joinedPlayers is set even when neither confirmation scene is current.
                joinedPlayers = ids;
                if (scene is SceneMultiRoomLastConfirmation)
                    ((SceneMultiRoomLastConfirmation)scene).ShowEmptyPlayers(ids);
                else if (scene is ScenePvPOpponentConfirm)
                    ((ScenePvPOpponentConfirm)scene).GuestBattleStartEvent(ids);
                break;
            }
            // The battle's start: each player reports its screen ready; the master starts the game once all are.
            case MultiBattleEventCode.FinishInitializeToMaster:
                // The master marks the sender itself as ready.
                readyPlayers[senderId] = true;
                break;
            case MultiBattleEventCode.FinishInitializeToAll:
                // The ToAll form names the ready player in key 1 instead of relying on the sender.
                readyPlayers[(int)param[(byte)1]] = true;
                break;
            case MultiBattleEventCode.GameStart:
                if (battle != null)
                    battle.StartGame();
                break;
            // The battle check gates the call, but the start is played through ScreenBattle.
            case MultiBattleEventCode.PlayPvPBattleStart:
                if (battle != null)
                    ScreenBattle.PlayBattleStart();
                break;

            // Players' moves.
            case MultiBattleEventCode.TapForMove:
            {
                // Keys: 1 player number, 2 touch type, 3 and 4 grid point, 5 and 6 the sender's x
                // and z.
                int fromNo = (int)param[(byte)1];
                player = battle != null ? GetMultiPlayerController(fromNo) : null;
                if (player != null)
                {
                    // The sender's position is synced before MultiMove runs, so the move starts
                    // from the synced place.
                    SyncSenderGridPosition(fromNo, (float)param[(byte)5], (float)param[(byte)6], BaseController.GameSide.Player);
                    player.MultiMove((TouchType)(int)param[(byte)2], new Point((int)param[(byte)3], (int)param[(byte)4]));
                }
                break;
            }
            case MultiBattleEventCode.MoveAfterOepnSkill:
            {
                // Same key layout as TapForMove.
                int fromNo = (int)param[(byte)1];
                player = battle != null ? GetMultiPlayerController(fromNo) : null;
                if (player != null)
                {
                    // Unlike TapForMove, this uses SyncSenderPosition with a BattleSide.
                    SyncSenderPosition(fromNo, (float)param[(byte)5], (float)param[(byte)6], BattleSide.Player);
                    player.MultiMoveAfterOpenSkill((TouchType)(int)param[(byte)2], new Point((int)param[(byte)3], (int)param[(byte)4]));
                }
                break;
            }
            case MultiBattleEventCode.EnemyTapForMove:
            {
                // Same layout as TapForMove, keyed by enemy number and synced on the enemy side.
                int enemyNo = (int)param[(byte)1];
                enemy = battle != null ? GetMultiEnemyController(enemyNo) : null;
                if (enemy != null)
                {
                    SyncSenderGridPosition(enemyNo, (float)param[(byte)5], (float)param[(byte)6], BaseController.GameSide.Enemy);
                    enemy.MultiMove((TouchType)(int)param[(byte)2], new Point((int)param[(byte)3], (int)param[(byte)4]));
                }
                break;
            }
            case MultiBattleEventCode.GoBackWard:
                // Keys 2 and 3 give the grid point to go back to.
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiGoBackWord(new Point((int)param[(byte)2], (int)param[(byte)3]));
                break;
            case MultiBattleEventCode.EnemyGoBackWard:
                enemy = battle != null ? GetMultiEnemyController((int)param[(byte)1]) : null;
                if (enemy != null)
                    enemy.MultiGoBackWord(new Point((int)param[(byte)2], (int)param[(byte)3]));
                break;
            case MultiBattleEventCode.TrailEnemy:
                // The point comes from keys 3 and 4, and key 2 is passed as the second argument to
                // MultiTrailEnemy.
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiTrailEnemy(new Point((int)param[(byte)3], (int)param[(byte)4]), (int)param[(byte)2]);
                break;
            case MultiBattleEventCode.UpdateTrailTarget:
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiUpdateTrailTarget(new Point((int)param[(byte)2], (int)param[(byte)3]));
                break;
            case MultiBattleEventCode.WaitStartTrail:
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiWaitStartTrail(new Point((int)param[(byte)2], (int)param[(byte)3]));
                break;
            case MultiBattleEventCode.StayToAll:
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiChangeStateToIdle();
                break;
            case MultiBattleEventCode.MoveToCenterForStayToAll:
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiChangeStateToMoveToCenterForStay();
                break;
            case MultiBattleEventCode.Dead:
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiDead();
                break;

            // Summons: the master hands a player's summon on to all.
            case MultiBattleEventCode.SummonToMaster:
                // The master only relays; it applies nothing here.
                SendSummonEventToAll((int)param[(byte)1]);
                break;
            case MultiBattleEventCode.SummonToAll:
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiSummonUnit();
                break;
            case MultiBattleEventCode.SummonToOthers:
                // In the ToOthers form the player number is in key 2, not key 1.
                player = battle != null ? GetMultiPlayerController((int)param[(byte)2]) : null;
                if (player != null)
                    player.MultiSummonUnit();
                break;
            case MultiBattleEventCode.EnemySummonToAll:
            case MultiBattleEventCode.EnemySummonToOthers:
                // The enemy number is in key 2 and the summon argument in key 3.
                enemy = battle != null ? GetMultiEnemyController((int)param[(byte)2]) : null;
                if (enemy != null)
                    enemy.MultiRunSummon((int)param[(byte)3]);
                break;
            case MultiBattleEventCode.PlayerSummonCompleteToOthers:
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                // Key 2 is passed to the unit manager's MultiSummonComplete.
                if (player != null)
                    player.GetIndividualUnitManager().MultiSummonComplete((int)param[(byte)2]);
                break;
            case MultiBattleEventCode.EnemySummonCompleteToOthers:
                enemy = battle != null ? GetMultiEnemyController((int)param[(byte)1]) : null;
                if (enemy != null)
                    enemy.GetIndividualUnitManager().MultiSummonComplete((int)param[(byte)2]);
                break;
            case MultiBattleEventCode.PlayerUnitDeadToMaster:
                // The master relays to the others, then falls into the ToOthers case to apply the
                // death itself, since a ToOthers event does not come back to its sender.
                SendPlayerUnitDeadEventToOthers((int)param[(byte)1], (string)param[(byte)2]);
                // goto case reuses the apply code after the relay.
                goto case MultiBattleEventCode.PlayerUnitDeadToOthers;
            case MultiBattleEventCode.PlayerUnitDeadToOthers:
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.GetIndividualUnitManager().MultiDieUnit((string)param[(byte)2]);
                break;
            case MultiBattleEventCode.EnemyUnitDeadToMaster:
                // Same relay-then-apply pattern as the player-unit death above.
                SendEnemyUnitDeadEventToOthers((int)param[(byte)1], (string)param[(byte)2]);
                goto case MultiBattleEventCode.EnemyUnitDeadToOthers;
            case MultiBattleEventCode.EnemyUnitDeadToOthers:
                enemy = battle != null ? GetMultiEnemyController((int)param[(byte)1]) : null;
                if (enemy != null)
                    enemy.GetIndividualUnitManager().MultiDieUnit((string)param[(byte)2]);
                break;

            // Players' attacks: a guest asks the master, which hands the attack on to all.
            case MultiBattleEventCode.AttackEnemyCastleToMaster:
                // The master only sends the ToAll form and applies nothing here, unlike the goto
                // case pairs.
                SendAttackEnemyCastleEventToAll((int)param[(byte)1], (float)param[(byte)2], (float)param[(byte)3]);
                break;
            case MultiBattleEventCode.AttackEnemyCastleToAll:
            case MultiBattleEventCode.AttackEnemyCastleToOthers:
                // ToAll and ToOthers apply alike.
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiRunAttackCastle();
                break;
            case MultiBattleEventCode.SwapStatusToAttackEnemyCastleToAll:
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiSwapStatusToAttackEnemyCastle();
                break;
            case MultiBattleEventCode.AttackEnemyHeartMachineToMaster:
                // Keys 1 to 4 are relayed as they are: player, heart machine, x, z.
                SendAttackEnemyHeartMachineEventToAll((int)param[(byte)1], (int)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4]);
                break;
            case MultiBattleEventCode.AttackEnemyHeartMachineToAll:
            case MultiBattleEventCode.AttackEnemyHeartMachineToOthers:
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiRunAttackHeartMachine((int)param[(byte)2]);
                break;
            case MultiBattleEventCode.SwapStatusToAttackEnemyHeartMachineToMaster:
                SendSwapStatusToAttackEnemyHeartMachineToAll((int)param[(byte)1], (int)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4]);
                break;
            case MultiBattleEventCode.SwapStatusToAttackEnemyHeartMachineToAll:
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiSwapStatusToAttackEnemyHeartMachine((int)param[(byte)2]);
                break;
            case MultiBattleEventCode.AttackEnemyToMaster:
                SendAttackEnemyEventToAll((int)param[(byte)1], (int)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4]);
                break;
            case MultiBattleEventCode.AttackEnemyToAll:
            case MultiBattleEventCode.AttackEnemyToOthers:
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiRunAttackEnemy((int)param[(byte)2]);
                break;
            case MultiBattleEventCode.SwapStatusToAttackEnemyToMaster:
                SendSwapStatusToAttackEnemyEventToAll((int)param[(byte)1], (int)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4]);
                break;
            case MultiBattleEventCode.SwapStatusToAttackEnemyToAll:
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiSwapStatusToAttackEnemy((int)param[(byte)2]);
                break;
            case MultiBattleEventCode.CounterAttackEnemyToMaster:
                SendCounterAttackEnemyEventToAll((int)param[(byte)1], (int)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4]);
                break;
            case MultiBattleEventCode.CounterAttackEnemyToAll:
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiCounterAttackEnemy((int)param[(byte)2]);
                break;
            case MultiBattleEventCode.EnemyTap02ToMaster:
                // The side travels as an int and is cast back to BattleSide.
                SendEnemyTap02EventToAll((int)param[(byte)1], (int)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (BattleSide)(int)param[(byte)5]);
                break;
            case MultiBattleEventCode.EnemyTap02ToAll:
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiChangeStateToAttackEnemy((int)param[(byte)2]);
                break;
            case MultiBattleEventCode.EnemyCastleTap02ToMaster:
                SendEnemyCastleTap02EventToAll((int)param[(byte)1], (float)param[(byte)2], (float)param[(byte)3], (BattleSide)(int)param[(byte)4]);
                break;
            case MultiBattleEventCode.EnemyCastleTap02ToAll:
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiTapEnemyCastle();
                break;
            case MultiBattleEventCode.TapHeartMachine02ToMaster:
                SendTapHeartMachineEvent02EventToAll((int)param[(byte)1], (float)param[(byte)2], (float)param[(byte)3], (int)param[(byte)4], (BattleSide)(int)param[(byte)5]);
                break;
            case MultiBattleEventCode.TapHeartMachine02ToAll:
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiTapHeartMachine((int)param[(byte)4]);
                break;
            case MultiBattleEventCode.StrayHeartTap01ToMaster:
                SendStrayHeartTap01EventToAll((int)param[(byte)1], (TouchType)(int)param[(byte)2], (int)param[(byte)3], (int)param[(byte)4], (float)param[(byte)5], (float)param[(byte)6], (BattleSide)(int)param[(byte)7]);
                break;
            case MultiBattleEventCode.StrayHeartTap01ToAll:
            case MultiBattleEventCode.StrayHeartTap01ToOthers:
            {
                // Keys 3 and 4 give the heart's grid point.
                Point strayHeart = new Point((int)param[(byte)3], (int)param[(byte)4]);
                // The x and z from keys 5 and 6 are made into a ground position (y 0) and
                // converted to a grid position by the stage's grid converter.
                Vector3 position = new Vector3((float)param[(byte)5], 0f, (float)param[(byte)6]);
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiTapStrayHeart(strayHeart, Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().GetGridConverter().ConvertGridPosition(position), (TouchType)(int)param[(byte)2]);
                break;
            }
            case MultiBattleEventCode.BuildStrayHeartToMaster:
                // The master forwards the build to the others and applies nothing here.
                SendBuildStrayHeartEventToOthers((int)param[(byte)1], (TouchType)(int)param[(byte)2], (int)param[(byte)3], (int)param[(byte)4], (float)param[(byte)5], (float)param[(byte)6]);
                break;
            case MultiBattleEventCode.PauseBuildHeartToMaster:
            {
                // The master relays and then pauses the player's build locally, whatever side key
                // 2 names.
                int fromNo = (int)param[(byte)1];
                // Key 2 carries the side for the receivers.
                SendPauseBuildHeartEventToOthers(fromNo, (int)param[(byte)2]);
                player = battle != null ? GetMultiPlayerController(fromNo) : null;
                if (player != null)
                    player.MultiPauseBuildHeartMachine();
                break;
            }
            case MultiBattleEventCode.PauseBuildHeartToOthers:
            {
                // In the ToOthers form, key 2 decides whether the enemy or the player controller
                // pauses.
                int fromNo = (int)param[(byte)1];
                if (battle == null)
                    break;
                // Any side other than Enemys goes to the player controller.
                if ((BattleSide)(int)param[(byte)2] == BattleSide.Enemys)
                {
                    enemy = GetMultiEnemyController(fromNo);
                    if (enemy != null)
                        enemy.MultiPauseBuildHeartMachine();
                }
                else
                {
                    player = GetMultiPlayerController(fromNo);
                    if (player != null)
                        player.MultiPauseBuildHeartMachine();
                }
                break;
            }
            case MultiBattleEventCode.PlayerReviveToMaster:
                // The relay puts senderId first, so in PlayerReviveToAll the player number sits at
                // key 2 and the point at keys 3 and 4.
                SendPlayerReviveEventToAll(senderId, (int)param[(byte)1], (int)param[(byte)2], (int)param[(byte)3]);
                break;
            case MultiBattleEventCode.PlayerReviveToAll:
            {
                // Reviving players are looked up among the dead controllers.
                int fromNo = (int)param[(byte)2];
                // The dead controller is looked up twice: once to check it and once to call
                // MultiRevive.
                if (battle != null && GetDeadMultiPlayerController(fromNo) != null)
                    GetDeadMultiPlayerController(fromNo).MultiRevive(new Point((int)param[(byte)3], (int)param[(byte)4]));
                break;
            }

            // Strategy-skill effects: a guest's effect goes to the master, which hands it on to all, and each applies it.
            case MultiBattleEventCode.DirectDamageEnemyToMaster:
                // The master relays the five keys in the same order.
                SendDirectDamageEnemyEventToAll((int)param[(byte)1], (string)param[(byte)2], (int)param[(byte)3], (string)param[(byte)4], (string)param[(byte)5]);
                break;
            case MultiBattleEventCode.DirectDamageEnemyToAll:
            {
                // Keys: 1 attacker, 2 target list, 3 damage, 5 sound name.
                int fromNo = (int)param[(byte)1];
                int damage = (int)param[(byte)3];
                foreach (int enemyNo in SplitIds((string)param[(byte)2]).Select(int.Parse))
                {
                    enemy = battle != null ? GetMultiEnemyController(enemyNo) : null;
                    // DirectDamage runs on every client for each live listed enemy; only the
                    // master acts on a true result by ending the enemy and telling the others.
                    if (enemy != null && !enemy.isDead() && enemy.DirectDamage(damage, fromNo) && IsMeMasterClient())
                    {
                        enemy.MultiDie();
                        SendDeadEnemyEventToOthers(enemyNo);
                    }
                }
                // The sound plays once after the loop, even when no target was hit.
                PlaySkillSe((string)param[(byte)5]);
                break;
            }
            case MultiBattleEventCode.DirectDamagePlayerToMaster:
                SendDirectDamagePlayerEventToAll((int)param[(byte)1], (string)param[(byte)2], (int)param[(byte)3], (string)param[(byte)4], (string)param[(byte)5]);
                break;
            case MultiBattleEventCode.DirectDamagePlayerToAll:
            {
                int fromNo = (int)param[(byte)1];
                int damage = (int)param[(byte)3];
                // Each live listed player takes the damage; note that the player call takes
                // (fromNo, damage), the reverse of the enemy call.
                foreach (int playerNo in SplitIds((string)param[(byte)2]).Select(int.Parse))
                {
                    player = battle != null ? GetMultiPlayerController(playerNo) : null;
                    if (player != null && !player.isDead())
                        player.DirectDamage(fromNo, damage);
                }
                PlaySkillSe((string)param[(byte)5]);
                break;
            }
            case MultiBattleEventCode.PlayerHpRecoveryToMaster:
                SendPlayerHpRecoveryToAll((int)param[(byte)1], (string)param[(byte)2], (int)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (string)param[(byte)6], (string)param[(byte)7]);
                break;
            case MultiBattleEventCode.PlayerHpRecoveryToAll:
                // The target list string is passed whole to MultiPlusTargetHp with the amount from
                // key 3.
                if (battle != null)
                    battle.Get<PlayerManager>().MultiPlusTargetHp((string)param[(byte)2], (int)param[(byte)3]);
                PlaySkillSe((string)param[(byte)7]);
                break;
            case MultiBattleEventCode.EnemyHpRecoveryToMaster:
                SendEnemyHpRecoveryToAll((int)param[(byte)1], (string)param[(byte)2], (int)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (string)param[(byte)6], (string)param[(byte)7]);
                break;
            case MultiBattleEventCode.EnemyHpRecoveryToAll:
            {
                // Key 3 holds the recovery amount, added through EnemyManager for each listed
                // enemy that has a controller.
                int recovery = (int)param[(byte)3];
                foreach (int enemyNo in SplitIds((string)param[(byte)2]).Select(int.Parse))
                {
                    enemy = battle != null ? GetMultiEnemyController(enemyNo) : null;
                    if (enemy != null)
                        battle.Get<EnemyManager>().MultiPlusHp(enemyNo, recovery);
                }
                PlaySkillSe((string)param[(byte)7]);
                break;
            }
            case MultiBattleEventCode.BuffPlayerPowerUpToMaster:
                // These ToMaster cases relay their keys unchanged: 1 caster, 2 targets, 3 to 6
                // floats, 7 and 8 strings; poison carries an int at key 3.
                SendBuffPlayerPowerUpToAll((int)param[(byte)1], (string)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (float)param[(byte)6], (string)param[(byte)7], (string)param[(byte)8]);
                break;
            case MultiBattleEventCode.BuffPlayerRunSpeedUpToMaster:
                SendBuffPlayerRunSpeedUpToAll((int)param[(byte)1], (string)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (float)param[(byte)6], (string)param[(byte)7], (string)param[(byte)8]);
                break;
            case MultiBattleEventCode.BuffPlayerDefenseUpToMaster:
                SendBuffPlayerDefenseUpToAll((int)param[(byte)1], (string)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (float)param[(byte)6], (string)param[(byte)7], (string)param[(byte)8]);
                break;
            case MultiBattleEventCode.BuffPlayerSummonSpeedUpToMaster:
                SendBuffPlayerSummonSpeedUpToAll((int)param[(byte)1], (string)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (float)param[(byte)6], (string)param[(byte)7], (string)param[(byte)8]);
                break;
            case MultiBattleEventCode.DebuffEnemyPowerDownToMaster:
                SendDebuffEnemyPowerDownToAll((int)param[(byte)1], (string)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (float)param[(byte)6], (string)param[(byte)7], (string)param[(byte)8]);
                break;
            case MultiBattleEventCode.DebuffEnemyRunSpeedDownToMaster:
                SendDebuffEnemyRunSpeedDownEventToAll((int)param[(byte)1], (string)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (float)param[(byte)6], (string)param[(byte)7], (string)param[(byte)8]);
                break;
            case MultiBattleEventCode.DebuffEnemyDefenseDownToMaster:
                SendDebuffEnemyDefenseDownEventToAll((int)param[(byte)1], (string)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (float)param[(byte)6], (string)param[(byte)7], (string)param[(byte)8]);
                break;
            case MultiBattleEventCode.DebuffEnemySummonSpeedDownToMaster:
                SendDebuffEnemySummonSpeedDownEventToAll((int)param[(byte)1], (string)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (float)param[(byte)6], (string)param[(byte)7], (string)param[(byte)8]);
                break;
            case MultiBattleEventCode.RemovePlayerDebuffToMaster:
                SendRemovePlayerDebuffToAll((int)param[(byte)1], (string)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (float)param[(byte)6], (string)param[(byte)7], (string)param[(byte)8]);
                break;
            case MultiBattleEventCode.RemoveEnemyDebuffToMaster:
                SendRemoveEnemyDebuffToAll((int)param[(byte)1], (string)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (float)param[(byte)6], (string)param[(byte)7], (string)param[(byte)8]);
                break;
            case MultiBattleEventCode.RemovePlayerBuffToMaster:
                SendRemovePlayerBuffToAll((int)param[(byte)1], (string)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (float)param[(byte)6], (string)param[(byte)7], (string)param[(byte)8]);
                break;
            case MultiBattleEventCode.RemoveEnemyBuffToMaster:
                SendRemoveEnemyBuffToAll((int)param[(byte)1], (string)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (float)param[(byte)6], (string)param[(byte)7], (string)param[(byte)8]);
                break;
            case MultiBattleEventCode.BuffPlayerInvincibleToMaster:
                SendPlayerInvincibleEventToAll((int)param[(byte)1], (string)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (float)param[(byte)6], (string)param[(byte)7], (string)param[(byte)8]);
                break;
            case MultiBattleEventCode.PoisonEnemyToMaster:
                // Poison is the one relay in this group with an int at key 3.
                SendPoisonEnemyEventToAll((int)param[(byte)1], (string)param[(byte)2], (int)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (float)param[(byte)6], (string)param[(byte)7], (string)param[(byte)8]);
                break;
            // Each live target takes the (converted) rate, poison or guard for the time, as the single battle sets it.
            case MultiBattleEventCode.BuffPlayerPowerUpToAll:
            case MultiBattleEventCode.DebuffPlayerPowerDownToAll:
            case MultiBattleEventCode.BuffPlayerRunSpeedUpToAll:
            case MultiBattleEventCode.DebuffPlayerRunSpeedDownToAll:
            case MultiBattleEventCode.BuffPlayerDefenseUpToAll:
            case MultiBattleEventCode.DebuffPlayerDefenseDownToAll:
            case MultiBattleEventCode.BuffPlayerSummonSpeedUpToAll:
            case MultiBattleEventCode.DebuffPlayerSummonSpeedDownToAll:
            case MultiBattleEventCode.BuffPlayerInvincibleToAll:
            case MultiBattleEventCode.PoisonPlayerToAll:
            case MultiBattleEventCode.RemovePlayerDebuffToAll:
            case MultiBattleEventCode.RemovePlayerBuffToAll:
                // Each live listed player gets the effect from SetSkillEffect; dead players are
                // skipped.
                foreach (int playerNo in SplitIds((string)param[(byte)2]).Select(int.Parse))
                {
                    player = battle != null ? GetMultiPlayerController(playerNo) : null;
                    if (player != null && !player.isDead())
                        SetSkillEffect(player, code, param);
                }
                // The skill sound is read from key 8 and plays once.
                PlaySkillSe((string)param[(byte)8]);
                break;
            case MultiBattleEventCode.BuffEnemyPowerUpToAll:
            case MultiBattleEventCode.DebuffEnemyPowerDownToAll:
            case MultiBattleEventCode.BuffEnemyRunSpeedUpToAll:
            case MultiBattleEventCode.DebuffEnemyRunSpeedDownToAll:
            case MultiBattleEventCode.BuffEnemyDefenseUpToAll:
            case MultiBattleEventCode.DebuffEnemyDefenseDownToAll:
            case MultiBattleEventCode.BuffEnemySummonSpeedUpToAll:
            case MultiBattleEventCode.DebuffEnemySummonSpeedDownToAll:
            case MultiBattleEventCode.BuffEnemyInvincibleToAll:
            case MultiBattleEventCode.PoisonEnemyToAll:
            case MultiBattleEventCode.RemoveEnemyDebuffToAll:
            case MultiBattleEventCode.RemoveEnemyBuffToAll:
                foreach (int enemyNo in SplitIds((string)param[(byte)2]).Select(int.Parse))
                {
                    enemy = battle != null ? GetMultiEnemyController(enemyNo) : null;
                    if (enemy != null && !enemy.isDead())
                        SetSkillEffect(enemy, code, param);
                }
                PlaySkillSe((string)param[(byte)8]);
                break;
            case MultiBattleEventCode.DirectDamagePlayerCastleToMaster:
                SendPlayerCastleDirectDamageEventToAll((int)param[(byte)1], (float)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (string)param[(byte)5], (string)param[(byte)6]);
                break;
            case MultiBattleEventCode.DirectDamageEnemyCastleToMaster:
                SendEnemyCastleDirectDamageEventToAll((int)param[(byte)1], (float)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (string)param[(byte)5], (string)param[(byte)6]);
                break;
            case MultiBattleEventCode.DirectRecoveryPlayerCastleToMaster:
                SendPlayerCastleDirectRecoveryEventToAll((int)param[(byte)1], (float)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (string)param[(byte)5], (string)param[(byte)6]);
                break;
            case MultiBattleEventCode.DirectRecoveryEnemyCastleToMaster:
                SendEnemyCastleDirectRecoveryEventToAll((int)param[(byte)1], (float)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (string)param[(byte)5], (string)param[(byte)6]);
                break;
            case MultiBattleEventCode.DirectDamagePlayerCastleToAll:
            case MultiBattleEventCode.DirectDamageEnemyCastleToAll:
            case MultiBattleEventCode.DirectRecoveryPlayerCastleToAll:
            case MultiBattleEventCode.DirectRecoveryEnemyCastleToAll:
            {
                // The float value is truncated toward zero; for example, 12.9 gives 12.
                int value = (int)(float)param[(byte)2];
                BattleSide side = BattleSide.Player;
                if (code == MultiBattleEventCode.DirectDamageEnemyCastleToAll || code == MultiBattleEventCode.DirectRecoveryEnemyCastleToAll)
                    side = BattleSide.Enemys;
                // A castle already at 0 HP is neither damaged nor healed.
                if (battle == null || battle.Get<CastleManager>().GetCastleParameter(side).GetCurrentHp() <= 0)
                    break;
                // The two Damage codes hit the castle and the two Recovery codes heal it.
                if (code == MultiBattleEventCode.DirectDamagePlayerCastleToAll || code == MultiBattleEventCode.DirectDamageEnemyCastleToAll)
                    battle.Get<CastleManager>().GetCastleController(side).Damage(value);
                else
                    battle.Get<CastleManager>().GetCastleController(side).Recovery(value);
                PlaySkillSe((string)param[(byte)6]);
                break;
            }
            case MultiBattleEventCode.ChangePlayerHeartToMaster:
                SendChangePlayerHeartEventToAll((int)param[(byte)1], (string)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (float)param[(byte)6], (string)param[(byte)7], (string)param[(byte)8]);
                break;
            case MultiBattleEventCode.ChangeEnemyHeartToMaster:
                SendChangeEnemyHeartEventToAll((int)param[(byte)1], (string)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (float)param[(byte)6], (string)param[(byte)7], (string)param[(byte)8]);
                break;
            case MultiBattleEventCode.ChangePlayerHeartToAll:
                // The change arrives as a float and is truncated to int before PlusHeart.
                if (battle != null)
                    battle.Get<PlayerHeartManager>().PlusHeart((int)(float)param[(byte)3]);
                PlaySkillSe((string)param[(byte)8]);
                break;
            case MultiBattleEventCode.ChangeEnemyHeartToAll:
                if (battle != null)
                    battle.Get<EnemyHeartManager>().PlusHeart((int)(float)param[(byte)3]);
                PlaySkillSe((string)param[(byte)8]);
                break;
            // A heart machines' output change for the time: the ...ToMaster form names no target, so none is handed on.
            case MultiBattleEventCode.ChangePlayerHeartIncreaseToMaster:
                // string.Empty is inserted as the target, so the ToMaster keys 2 to 7 become keys
                // 3 to 8 in the ToAll form.
                SendChangePlayerHeartIncreaseEventToAll((int)param[(byte)1], string.Empty, (float)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (string)param[(byte)6], (string)param[(byte)7]);
                break;
            case MultiBattleEventCode.ChangeEnemyHeartIncreaseToMaster:
                SendChangeEnemyHeartIncreaseEventToAll((int)param[(byte)1], string.Empty, (float)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4], (float)param[(byte)5], (string)param[(byte)6], (string)param[(byte)7]);
                break;
            case MultiBattleEventCode.ChangePlayerHeartIncreaseToAll:
            case MultiBattleEventCode.ChangeEnemyHeartIncreaseToAll:
            {
                // Key 3 holds the rate and key 4 the duration.
                float increaseRate = (float)param[(byte)3];
                float increaseTime = (float)param[(byte)4];
                if (battle == null)
                    break;
                BattleSide side = code == MultiBattleEventCode.ChangeEnemyHeartIncreaseToAll ? BattleSide.Enemys : BattleSide.Player;
                // Every heart machine on the chosen side gets the new rate and duration, and its
                // timer is reset to 0.
                foreach (HeartMachineController machine in HeartMachines(side).GetHeartMachineChontrollers().Values)
                {
                    machine.PandoraHeartIncreaseRate = increaseRate;
                    machine.PandoraHeartIncreaseTime = increaseTime;
                    machine.PandoraHeartIncreaseTimer = 0;
                }
                PlaySkillSe((string)param[(byte)8]);
                break;
            }
            // Units: the owner of a player's units (the master, of the enemies') hits or heals as many as named, then hands
            // on which, for each character.
            case MultiBattleEventCode.PlayerUnitDirectDamageToTarget:
            case MultiBattleEventCode.PlayerUnitHealToTarget:
            case MultiBattleEventCode.EnemyUnitDirectDamageToMaster:
            case MultiBattleEventCode.EnemyUnitHealToMaster:
            {
                // Keys: 1 caster, 2 owner numbers, 3 how many units, 4 amount, 5 and 6 position, 7
                // skill name, 8 sound name.
                int fromNo = (int)param[(byte)1];
                int targetNum = (int)param[(byte)3];
                float value = (float)param[(byte)4];
                float posX = (float)param[(byte)5];
                float posZ = (float)param[(byte)6];
                string skillName = (string)param[(byte)7];
                string seName = (string)param[(byte)8];
                // The two Enemy... codes act on enemies, and the two Player... codes act on
                // players.
                bool onEnemy = code == MultiBattleEventCode.EnemyUnitDirectDamageToMaster || code == MultiBattleEventCode.EnemyUnitHealToMaster;
                // The two Heal codes heal; the others damage.
                bool heal = code == MultiBattleEventCode.PlayerUnitHealToTarget || code == MultiBattleEventCode.EnemyUnitHealToMaster;
                foreach (int no in SplitIds((string)param[(byte)2]).Select(int.Parse))
                {
                    BaseController owner = null;
                    if (battle != null)
                        owner = onEnemy ? (BaseController)GetMultiEnemyController(no) : GetMultiPlayerController(no);
                    if (owner == null || owner.isDead())
                        continue;
                    IndividualUnitManager units = owner.GetIndividualUnitManager();
                    // The chosen units are decided here and their IDs joined with commas, so
                    // receivers act on the same units instead of choosing their own; the amount is
                    // truncated to int.
                    string ids = string.Join(",", (heal ? units.HealHp(targetNum, (int)value).unitHealDict : units.ProcessDamage(targetNum, (int)value).unitDamageDict).Select(unit => unit.Key));
                    // Only damage can kill units, so unit-death events are sent only when not
                    // healing.
                    if (!heal)
                        units.SendUnitDeadEvent();
                    // The owner number and the chosen unit IDs are relayed under the matching
                    // ToOthers code.
                    if (code == MultiBattleEventCode.PlayerUnitDirectDamageToTarget)
                        SendPlayerUnitDiretDamageEventToOthers(fromNo, no.ToString(), ids, value, posX, posZ, skillName, seName);
                    else if (code == MultiBattleEventCode.PlayerUnitHealToTarget)
                        SendPlayerUnitHealEventToOthers(fromNo, no.ToString(), ids, value, posX, posZ, skillName, seName);
                    else if (heal)
                        SendEnemyUnitHealEventToOthers(fromNo, no.ToString(), ids, value, posX, posZ, skillName, seName);
                    else
                        SendEnemyUnitDiretDamageEventToOthers(fromNo, no.ToString(), ids, value, posX, posZ, skillName, seName);
                }
                // The sound plays once after all owners are done.
                PlaySkillSe(seName);
                break;
            }
            case MultiBattleEventCode.PlayerUnitDirectDamageToOthers:
            case MultiBattleEventCode.PlayerUnitHealToOthers:
            case MultiBattleEventCode.EnemyUnitDirectDamageToOthers:
            case MultiBattleEventCode.EnemyUnitHealToOthers:
            {
                // The two Enemy... codes act on enemies.
                bool onEnemy = code == MultiBattleEventCode.EnemyUnitDirectDamageToOthers || code == MultiBattleEventCode.EnemyUnitHealToOthers;
                // The amount arrives as a float and is truncated; for example, 40.0 gives 40.
                int value = (int)(float)param[(byte)4];
                // Every listed unit gets the same amount; for example, ids "3,5" with 40 give {3:
                // 40, 5: 40}. The IDs must be distinct, since ToDictionary throws on duplicate
                // keys.
                Dictionary<int, int> hit = SplitIds((string)param[(byte)3]).ToDictionary(int.Parse, unitId => value);
                foreach (int no in SplitIds((string)param[(byte)2]).Select(int.Parse))
                {
                    BaseController owner = null;
                    if (battle != null)
                        owner = onEnemy ? (BaseController)GetMultiEnemyController(no) : GetMultiPlayerController(no);
                    if (owner == null)
                        continue;
                    if (code == MultiBattleEventCode.PlayerUnitHealToOthers || code == MultiBattleEventCode.EnemyUnitHealToOthers)
                        owner.GetIndividualUnitManager().MultiHealHp(hit);
                    else
                        owner.GetIndividualUnitManager().MultiProcessDamage(hit);
                }
                // The sound is read from key 8, as in the ToTarget form.
                PlaySkillSe((string)param[(byte)8]);
                break;
            }
            case MultiBattleEventCode.OpenSkillEnemyToAll:
                enemy = battle != null ? GetMultiEnemyController((int)param[(byte)1]) : null;
                if (enemy != null)
                    enemy.MultiOpenSkill();
                break;

            // Enemies, which the master moves.
            case MultiBattleEventCode.DeadEnemyToAll:
            case MultiBattleEventCode.DeadEnemyToOthers:
                enemy = battle != null ? GetMultiEnemyController((int)param[(byte)1]) : null;
                if (enemy != null)
                    enemy.MultiDie();
                break;
            case MultiBattleEventCode.EnemyReviveToAll:
            case MultiBattleEventCode.EnemyReviveToOthers:
            {
                // The enemy number is at key 2, and the revive point at keys 3 and 4.
                int enemyNo = (int)param[(byte)2];
                if (battle != null && GetDeadMultiEnemyController(enemyNo) != null)
                    GetDeadMultiEnemyController(enemyNo).MultiRevive(new Point((int)param[(byte)3], (int)param[(byte)4]));
                break;
            }
            case MultiBattleEventCode.HeartMachineBuildCompleteToMaster:
                // The master relays the build, then applies it through goto case.
                SendHeartMachineBuildCompleteEventToOthers((int)param[(byte)1], (int)param[(byte)2], (int)param[(byte)3]);
                goto case MultiBattleEventCode.HeartMachineBuildCompleteToOthers;
            case MultiBattleEventCode.HeartMachineBuildCompleteToOthers:
                if (battle != null)
                    HeartMachines((BattleSide)(int)param[(byte)3]).GetHeartMachineController((int)param[(byte)2]).MultiBuildComplete();
                break;
            case MultiBattleEventCode.HeartMachineDestroyToMaster:
                SendHeartMachineDestroyEventToOthers((int)param[(byte)1], (int)param[(byte)2], (int)param[(byte)3]);
                goto case MultiBattleEventCode.HeartMachineDestroyToOthers;
            case MultiBattleEventCode.HeartMachineDestroyToOthers:
                if (battle != null)
                    HeartMachines((BattleSide)(int)param[(byte)3]).GetHeartMachineController((int)param[(byte)2]).MultiDestroy();
                break;

            // Enemies' moves and attacks, which the master decides: the others follow from the enemy's place there.
            case MultiBattleEventCode.TrailPlayerToOthers:
            {
                // Keys: 2 enemy, 3 target player, 4 and 5 grid point, 6 and 7 the master's enemy
                // position.
                int enemyNo = (int)param[(byte)2];
                enemy = battle != null ? GetMultiEnemyController(enemyNo) : null;
                if (enemy != null)
                {
                    // The enemy is placed at the master's position before it moves.
                    SyncSenderGridPosition(enemyNo, (float)param[(byte)6], (float)param[(byte)7], BaseController.GameSide.Enemy);
                    enemy.DoMoveToTargetPlayerCharacter((int)param[(byte)3], new Point((int)param[(byte)4], (int)param[(byte)5]), true);
                }
                break;
            }
            case MultiBattleEventCode.MoveToStrayHeartToOthers:
            case MultiBattleEventCode.MoveToPlayerCastleToOthers:
            case MultiBattleEventCode.MoveToPlayerHeartMachineToOthers:
            case MultiBattleEventCode.EnemyMoveToTargetPatrolPointToOthers:
            case MultiBattleEventCode.EnemyMoveToTargetStartGridToOthers:
            case MultiBattleEventCode.EnemyMoveToTargetCharacterForDefenceToOthers:
            {
                // All six kinds share one layout: 2 enemy, 3 and 4 target point, 5 and 6 the
                // master's position.
                int enemyNo = (int)param[(byte)2];
                enemy = battle != null ? GetMultiEnemyController(enemyNo) : null;
                if (enemy != null)
                {
                    SyncSenderGridPosition(enemyNo, (float)param[(byte)5], (float)param[(byte)6], BaseController.GameSide.Enemy);
                    enemy.DoMoveToTarget(new Point((int)param[(byte)3], (int)param[(byte)4]), true);
                }
                break;
            }
            case MultiBattleEventCode.AttackPlayerToOthers:
                enemy = battle != null ? GetMultiEnemyController((int)param[(byte)2]) : null;
                if (enemy != null)
                    enemy.DoAttackTargetPlayerCharacter((int)param[(byte)3]);
                break;
            case MultiBattleEventCode.AttackPlayerCastleToOthers:
                enemy = battle != null ? GetMultiEnemyController((int)param[(byte)2]) : null;
                if (enemy != null)
                    enemy.DoAttackTargetPlayerCastle();
                break;
            case MultiBattleEventCode.AttackPlayerHeartMachineToOthers:
                enemy = battle != null ? GetMultiEnemyController((int)param[(byte)2]) : null;
                if (enemy != null)
                    enemy.DoAttackTargetPlayerHeartMachine((int)param[(byte)3]);
                break;
            // The master alone keeps the enemies' hearts (HeartMachineController.GainHeart) and has paid for the build.
            case MultiBattleEventCode.EnemyBuildStrayHeartToOthers:
            {
                // Here the enemy number is in key 1, not key 2.
                int enemyNo = (int)param[(byte)1];
                enemy = battle != null ? GetMultiEnemyController(enemyNo) : null;
                if (enemy != null)
                {
                    SyncSenderGridPosition(enemyNo, (float)param[(byte)5], (float)param[(byte)6], BaseController.GameSide.Enemy);
                    enemy.DoBuildTargetHeart(new Point((int)param[(byte)3], (int)param[(byte)4]), true);
                }
                break;
            }
            case MultiBattleEventCode.EnemyStateToIdleFromSyncWaitToOthers:
                enemy = battle != null ? GetMultiEnemyController((int)param[(byte)2]) : null;
                if (enemy != null)
                    enemy.ChangeStateToIdleFromSyncWait();
                break;

            // Damage: what hits an enemy, its castle or its heart machines goes to the master, which applies it, hands it
            // on to the others and ends an enemy it kills; the enemies' hits on the players' side come from the master.
            case MultiBattleEventCode.DamageEnemyToMaster:
            case MultiBattleEventCode.UnitDamageEnemyToMaster:
            {
                // Keys: 1 attacker, 2 enemy, 3 character damage, 4 and 5 unit IDs and values.
                int fromNo = (int)param[(byte)1];
                int enemyNo = (int)param[(byte)2];
                enemy = battle != null ? GetMultiEnemyController(enemyNo) : null;
                if (enemy == null)
                    break;
                // DamageBean builds the damage info from keys 1, 3, 4 and 5.
                BaseController.DamageInfoBean bean = DamageBean(fromNo, (int)param[(byte)3], (string)param[(byte)4], (string)param[(byte)5]);
                // The damage is relayed to the others before it is applied, so any death event
                // sent below follows it.
                if (code == MultiBattleEventCode.DamageEnemyToMaster)
                    SendDamageEnemyEventToOthers(fromNo, enemyNo, bean);
                else
                    SendUnitDamageEnemyEventToOthers(fromNo, enemyNo, bean);
                // Only the master acts on a true result here, ending the enemy and telling the
                // others.
                if (enemy.MultiDamageProc(bean))
                {
                    enemy.MultiDie();
                    SendDeadEnemyEventToOthers(enemyNo);
                }
                break;
            }
            case MultiBattleEventCode.DamageEnemyToOthers:
            case MultiBattleEventCode.UnitDamageEnemyToOthers:
                // The others apply the damage but ignore the result; an enemy's death reaches them
                // as DeadEnemyToOthers.
                enemy = battle != null ? GetMultiEnemyController((int)param[(byte)2]) : null;
                if (enemy != null)
                    enemy.MultiDamageProc(DamageBean((int)param[(byte)1], (int)param[(byte)3], (string)param[(byte)4], (string)param[(byte)5]));
                break;
            case MultiBattleEventCode.GetDamageMod:
            {
                // Keys: 1 player, 2 attacker, 3 character damage, 4 and 5 unit damage.
                int characterDamage = (int)param[(byte)3];
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                {
                    // The units take damage before the character does.
                    player.MultiUnitDamage(DamageBean((int)param[(byte)2], characterDamage, (string)param[(byte)4], (string)param[(byte)5]).UnitDamage);
                    player.MultiCharaDamage(characterDamage);
                }
                break;
            }
            case MultiBattleEventCode.DamageEnemyCastleToMaster:
                // Both castle relays share the same apply code, while each keeps its own event
                // code for the others.
                SendDamageEnemyCastleEventToOthers((int)param[(byte)1], (int)param[(byte)2]);
                goto case MultiBattleEventCode.DamageEnemyCastleToOthers;
            case MultiBattleEventCode.UnitDamageEnemyCastleToMaster:
                SendUnitDamageEnemyCastleEventToOthers((int)param[(byte)1], (int)param[(byte)2]);
                goto case MultiBattleEventCode.DamageEnemyCastleToOthers;
            case MultiBattleEventCode.DamageEnemyCastleToOthers:
            case MultiBattleEventCode.UnitDamageEnemyCastleToOthers:
                if (battle != null)
                    battle.Get<CastleManager>().GetCastleController(BattleSide.Enemys).Damage((int)param[(byte)2]);
                break;
            case MultiBattleEventCode.DamagePlayerCastleToAll:
                // Damage to the player castle comes from the master and is applied through the
                // attacking enemy's controller.
                enemy = battle != null ? GetMultiEnemyController((int)param[(byte)2]) : null;
                if (enemy != null)
                    enemy.MultiPlayerCastleDamage((int)param[(byte)3]);
                break;
            case MultiBattleEventCode.UnitDamagePlayerCastleToMaster:
                // The master only relays to all.
                SendUnitDamagePlayerCastleEventToAll((int)param[(byte)1], (int)param[(byte)2]);
                break;
            case MultiBattleEventCode.UnitDamagePlayerCastleToAll:
                if (battle != null)
                    battle.Get<CastleManager>().GetCastleController(BattleSide.Player).Damage((int)param[(byte)2]);
                break;
            case MultiBattleEventCode.DamageEnemyHeartMachineToMaster:
                SendDamageEnemyHeartMachineEventToOthers((int)param[(byte)1], (int)param[(byte)2], (int)param[(byte)3]);
                goto case MultiBattleEventCode.DamageEnemyHeartMachineToOthers;
            case MultiBattleEventCode.UnitDamageEnemyHeartMachineToMaster:
                SendUnitDamageEnemyHeartMachineEventToOthers((int)param[(byte)1], (int)param[(byte)2], (int)param[(byte)3]);
                goto case MultiBattleEventCode.DamageEnemyHeartMachineToOthers;
            case MultiBattleEventCode.DamageEnemyHeartMachineToOthers:
            case MultiBattleEventCode.UnitDamageEnemyHeartMachineToOthers:
            {
                // The heart machine is checked for existence before Damage is called with the
                // amount from key 3 and the attacker from key 1.
                int heartId = (int)param[(byte)2];
                if (battle != null && HeartMachines(BattleSide.Enemys).GetHeartMachineController(heartId) != null)
                    HeartMachines(BattleSide.Enemys).GetHeartMachineController(heartId).Damage((int)param[(byte)3], (int)param[(byte)1]);
                break;
            }
            case MultiBattleEventCode.DamagePlayerHeartMachineToMaster:
                // The master relays the four keys to all.
                SendDamagePlayerHeartMachineEventToAll((int)param[(byte)1], (int)param[(byte)2], (int)param[(byte)3], (int)param[(byte)4]);
                break;
            case MultiBattleEventCode.DamagePlayerHeartMachineToAll:
                enemy = battle != null ? GetMultiEnemyController((int)param[(byte)2]) : null;
                if (enemy != null)
                    enemy.MultiPlayerHeartMachineDamage((int)param[(byte)3], (int)param[(byte)4]);
                break;
            case MultiBattleEventCode.UnitDamagePlayerHeartMachineToMaster:
                SendUnitDamagePlayerHeartMachineEventToAll((int)param[(byte)1], (int)param[(byte)2], (int)param[(byte)3]);
                break;
            case MultiBattleEventCode.UnitDamagePlayerHeartMachineToAll:
            {
                int heartId = (int)param[(byte)2];
                if (battle != null && HeartMachines(BattleSide.Player).GetHeartMachineController(heartId) != null)
                    HeartMachines(BattleSide.Player).GetHeartMachineController(heartId).Damage((int)param[(byte)3], (int)param[(byte)1]);
                break;
            }

            // Hearts and messages.
            case MultiBattleEventCode.GainPlayerHeartToMaster:
                // The master relays to the others, then adds the hearts itself.
                SendGainPlayerHeartEventToOthers((int)param[(byte)1], (int)param[(byte)2]);
                goto case MultiBattleEventCode.GainPlayerHeartToOthers;
            case MultiBattleEventCode.GainPlayerHeartToOthers:
                if (battle != null)
                    battle.Get<PlayerHeartManager>().PlusHeart((int)param[(byte)2]);
                break;
            case MultiBattleEventCode.OpenSkillToAll:
                // Key 2 holds the target list, parsed as ints, and key 3 the skill target type.
                player = battle != null ? GetMultiPlayerController((int)param[(byte)1]) : null;
                if (player != null)
                    player.MultiOpenSkill(SplitIds((string)param[(byte)2]).Select(int.Parse).ToList(), (SkillTarget)(int)param[(byte)3]);
                break;
            // The count is stored for the sender ID, not for a number in the parameters.
            case MultiBattleEventCode.SyncHeartNumToAll:
            case MultiBattleEventCode.SyncHeartNumToOthers:
                if (battle != null)
                    UpdatePlayerHeartNum(senderId, (int)param[(byte)1]);
                break;
            case MultiBattleEventCode.StrategyMessage:
                // Keys 1 and 2 are passed to AddStrategyMessage with false.
                if (battle != null)
                    battle.Get<MultiBattleMessageManager>().AddStrategyMessage((int)param[(byte)1], (int)param[(byte)2], false);
                break;

            // Heart gifts (target, sender, hearts), Pandora boxes, heart gains and the summon count: the master moves a gift
            // (the sender pays, the target gains and sends back what it cannot hold) and lets a box open once at a time.
            case MultiBattleEventCode.SendHeartToMaster:
            {
                // Keys: 1 target, 2 sender, 3 hearts.
                int target = (int)param[(byte)1];
                int sender = (int)param[(byte)2];
                int heart = (int)param[(byte)3];
                SendSendHeartToAll(target, sender, heart);
                SendReceiveHeartToAll(target, sender, heart);
                break;
            }
            case MultiBattleEventCode.SendBackPlusHeartToMaster:
                // Key 1 holds the original target and key 2 the original sender, so the swap
                // returns the excess to the sender. For example, if A gives 5 to B and B can hold
                // only 2, B reports 3 and A receives 3.
                SendReceiveHeartToAll((int)param[(byte)2], (int)param[(byte)1], (int)param[(byte)3]);
                break;
            case MultiBattleEventCode.SendHeartToAll:
            {
                int sender = (int)param[(byte)2];
                int heart = (int)param[(byte)3];
                // The sender pays from its own heart manager; the others only update their shown
                // count for the sender.
                if (battle != null && sender == GetID())
                {
                    // m_SendingHeart is cleared when the sender's own debit arrives.
                    m_SendingHeart = false;
                    battle.Get<PlayerHeartManager>().MinusHeart(heart);
                }
                else if (battle != null)
                    UpdatePlayerHeartNum(sender, GetPlayerHeartNum(sender) - heart, true);
                break;
            }
            case MultiBattleEventCode.ReceiveHeartToAll:
            {
                int target = (int)param[(byte)1];
                int sender = (int)param[(byte)2];
                int heart = (int)param[(byte)3];
                if (battle != null && target == GetID())
                {
                    PlayerHeartManager hearts = battle.Get<PlayerHeartManager>();
                    // The free room is measured before the hearts are added; for example, max 10
                    // and current 8 give room 2.
                    int room = hearts.GetMaxHeart() - hearts.GetCurrentHeart();
                    hearts.PlusHeart(heart);
                    ShakeMyHeartIcon(true);
                    // With room 2 and 5 hearts, 3 go back to the master for the sender.
                    if (heart > room)
                        SendBackPlusHeartEventToMaster(target, sender, heart - room);
                }
                else if (battle != null)
                    UpdatePlayerHeartNum(target, GetPlayerHeartNum(target) + heart, true);
                break;
            }
            case MultiBattleEventCode.OpenPandoraBoxToMaster:
            {
                // The master checks that the box exists and can open; otherwise the request is
                // dropped.
                int index = (int)param[(byte)2];
                // The grade comes from the master's manager, so every client opens the same grade.
                if (battle != null && battle.Get<PandoraBoxManager>().IsExists(index) && battle.Get<PandoraBoxManager>().IsCanOpen(index))
                    SendOpenPandoraBoxEventToAll((int)param[(byte)1], index, battle.Get<PandoraBoxManager>().GetPandoraBoxExpectedGrade(index), (float)param[(byte)3], (float)param[(byte)4]);
                break;
            }
            case MultiBattleEventCode.OpenPandoraBoxToAll:
            {
                // Keys: 1 player, 2 box index, 3 grade, 4 and 5 position.
                int fromNo = (int)param[(byte)1];
                player = battle != null ? GetMultiPlayerController(fromNo) : null;
                if (player != null)
                {
                    SyncSenderGridPosition(fromNo, (float)param[(byte)4], (float)param[(byte)5], BaseController.GameSide.Player);
                    player.MultiOpenPandoraBox(fromNo, (int)param[(byte)2], (int)param[(byte)3]);
                }
                break;
            }
            case MultiBattleEventCode.CancelOpenPandoraBoxToMaster:
                SendCancelOpenPandoraBoxToAll((int)param[(byte)1], (int)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4]);
                break;
            case MultiBattleEventCode.CancelOpenPandoraBoxToMasterForOther:
                // This request is sent only to the player GetPlayerIdExceptArg returns for the
                // requester.
                SendCancelOpenPandoraBoxToTarget(GetPlayerIdExceptArg(senderId), (int)param[(byte)1], (int)param[(byte)2], (float)param[(byte)3], (float)param[(byte)4]);
                break;
            case MultiBattleEventCode.CancelOpenPandoraBoxToAll:
            case MultiBattleEventCode.CancelOpenPandoraBoxToTarget:
            {
                int fromNo = (int)param[(byte)1];
                int index = (int)param[(byte)2];
                // A live player cancels normally; if the player has died, its dead controller uses
                // the after-death variant.
                player = battle != null ? GetMultiPlayerController(fromNo) : null;
                if (player != null)
                    player.MultiCancelOpenPandoraBox(index);
                else if (battle != null && GetDeadMultiPlayerController(fromNo) != null)
                    GetDeadMultiPlayerController(fromNo).MultiCancelOpenPandoraBoxAfterDie(index);
                break;
            }
            case MultiBattleEventCode.CompleteMakePandoraBoxToMaster:
                // The master marks the sender as having finished making its boxes.
                completeMakePandoraPlayers[senderId] = true;
                break;
            case MultiBattleEventCode.GainPlayerHeartToAll:
                // Unlike most cases, this one does not check the battle scene.
                PlusLocalPlayerHeart((int)param[(byte)1]);
                break;
            case MultiBattleEventCode.GainEnemyHeartToAll:
                // In the ToAll form the amount is in key 1.
                if (battle != null)
                    battle.Get<EnemyHeartManager>().PlusHeart((int)param[(byte)1]);
                break;
            case MultiBattleEventCode.GainEnemyHeartToOthers:
                // In the ToOthers form the amount is in key 2.
                if (battle != null)
                    battle.Get<EnemyHeartManager>().PlusHeart((int)param[(byte)2]);
                break;
            case MultiBattleEventCode.SyncSummonNum:
                // The unit count is in key 2 and shown only when ScreenBattle exists.
                if (battle != null && ScreenBattle != null)
                    ScreenBattle.UpdateUnitNum((int)param[(byte)2]);
                break;

            // The end: the master decides it and tells the others.
            case MultiBattleEventCode.FinishCastleToOthers:
            {
                // Key 1 gives the finished side and key 2 a float passed on to ProcFinish.
                BattleSide side = (BattleSide)(int)param[(byte)1];
                if (battle != null)
                    battle.Get<CastleManager>().GetCastleController(side).ProcFinish(side, (float)param[(byte)2]);
                break;
            }
            case MultiBattleEventCode.CheckmateWinToAll:
                if (battle != null)
                {
                    // The clear time is stored before the enemies' loss is processed.
                    StaticGameVarbs.SetClearTime((float)param[(byte)1]);
                    battle.Get<EnemyManager>().MultiLoseProc();
                }
                break;
            case MultiBattleEventCode.CheckmateLoseToAll:
                if (battle != null)
                    battle.Get<PlayerManager>().MultiLoseProc();
                break;
            case MultiBattleEventCode.SendGuestLoseToMaster:
                // The master collects each guest that lost by sender ID.
                loseGuestPhotonIdList.Add(senderId);
                break;
            case MultiBattleEventCode.SendCompleteContinueProcToMaster:
                completeContinuePhotonIdList.Add(senderId);
                break;
            case MultiBattleEventCode.SendGameRestartToAll:
                // The restart uses this client's lowest player number.
                if (battle != null)
                    battle.Get<MultiContinueManager>().BattleRestart(GetMyMinPlayerNo());
                break;
            case MultiBattleEventCode.SendGiveUpToOthers:
                if (battle != null)
                    battle.MultiLoseSelectGiveUp();
                break;

            // The PvP server's messages (it is the master, actor 0): the battle's data, the result, the rematch choices, errors.
            case MultiBattleEventCode.BeginBattleParameter:
                // The server's battle data string goes to the PvP responder.
                PvP.StaticStatus.ResponderFromPhotonServer((string)param[(byte)1]);
                break;
            case MultiBattleEventCode.PvpGameResult:
                PvP.StaticStatus.ResultDataParser((string)param[(byte)1]);
                break;
            case MultiBattleEventCode.PvpRematchSelected:
                PvP.StaticStatus.ResponderRematchInfo(param);
                break;
            case MultiBattleEventCode.ServerError:
            case MultiBattleEventCode.ServerApiError:
                // In battle the error is announced; elsewhere the responder gets null.
                if (battle != null)
                    battle.AnnouncePvPServerError((string)param[(byte)1]);
                else
                    PvP.StaticStatus.ResponderFromPhotonServer(null);
                break;
            default:
                break;
        }
    }

    // A strategy skill's effect on a live target ({fromNo, targets, rate or poison damage, time, ...}).
    private void SetSkillEffect(BaseController target, MultiBattleEventCode code, Hashtable param)
    {
        // Sets the effect named by the code on one target: rates from key 3, durations from key 4,
        // with the timer restarted. Up and down codes go through the same setters, so the sent
        // rate carries the direction. Codes not listed change nothing.
        switch (code)
        {
            case MultiBattleEventCode.BuffPlayerPowerUpToAll:
            case MultiBattleEventCode.BuffEnemyPowerUpToAll:
            case MultiBattleEventCode.DebuffEnemyPowerDownToAll:
            case MultiBattleEventCode.DebuffPlayerPowerDownToAll:
                // The power rate, time and timer are set together, and the timer restarts at 0.
                target.SetSkillPowerRate((float)param[(byte)3]);
                target.SetSkillPowerTime((float)param[(byte)4]);
                target.SetSkillPowerTimer(0);
                break;
            case MultiBattleEventCode.BuffPlayerRunSpeedUpToAll:
            case MultiBattleEventCode.BuffEnemyRunSpeedUpToAll:
            case MultiBattleEventCode.DebuffEnemyRunSpeedDownToAll:
            case MultiBattleEventCode.DebuffPlayerRunSpeedDownToAll:
                target.SetSkillRunSpeedRate((float)param[(byte)3]);
                target.SetSkillRunSpeedTime((float)param[(byte)4]);
                target.SetSkillRunSpeedTimer(0);
                break;
            case MultiBattleEventCode.BuffPlayerDefenseUpToAll:
            case MultiBattleEventCode.BuffEnemyDefenseUpToAll:
            case MultiBattleEventCode.DebuffEnemyDefenseDownToAll:
            case MultiBattleEventCode.DebuffPlayerDefenseDownToAll:
                target.SetSkillDefenseRate((float)param[(byte)3]);
                target.SetSkillDefenseTime((float)param[(byte)4]);
                target.SetSkillDefenseTimer(0);
                break;
            case MultiBattleEventCode.BuffPlayerSummonSpeedUpToAll:
            case MultiBattleEventCode.BuffEnemySummonSpeedUpToAll:
            case MultiBattleEventCode.DebuffEnemySummonSpeedDownToAll:
            case MultiBattleEventCode.DebuffPlayerSummonSpeedDownToAll:
                target.SetSkillSummonSpeedRate((float)param[(byte)3]);
                target.SetSkillSummonSpeedTime((float)param[(byte)4]);
                target.SetSkillSummonSpeedTimer(0);
                break;
            case MultiBattleEventCode.BuffPlayerInvincibleToAll:
            case MultiBattleEventCode.BuffEnemyInvincibleToAll:
                // Invincibility ignores key 3 and uses only the duration.
                target.SetInvincible(true);
                target.SetInvincibleTime((float)param[(byte)4]);
                target.SetInvincibleTimer(0);
                break;
            case MultiBattleEventCode.PoisonEnemyToAll:
            case MultiBattleEventCode.PoisonPlayerToAll:
                // For poison, key 3 holds int damage rather than a float rate.
                target.SetPoisonDamage((int)param[(byte)3]);
                target.SetPoisonTime((float)param[(byte)4]);
                // The poison timer starts at 0.01f rather than 0.
                target.SetPoisonTimer(0.01f);
                break;
            case MultiBattleEventCode.RemovePlayerDebuffToAll:
            case MultiBattleEventCode.RemoveEnemyDebuffToAll:
                // Removing debuffs or buffs reads no parameters.
                target.DeactivateBadEffect();
                break;
            case MultiBattleEventCode.RemovePlayerBuffToAll:
            case MultiBattleEventCode.RemoveEnemyBuffToAll:
                target.DeactivateGoodEffect();
                break;
        }
    }

    // The senderId-slot pairs the master sends ("1-0,2-1"): each player's data as its room properties hold it, shown
    // at its slot.
    private void ProcJoinUserInfo(string senderIds, SceneBase scene)
    {
        // The list is rebuilt from scratch on each call.
        joinUserDataList.Clear();
        foreach (string pair in SplitIds(senderIds))
        {
            // A pair without a '-' or with non-numeric parts makes the parsing below throw.
            string[] idSlot = pair.Split('-');
            int senderId = int.Parse(idSlot[0]);
            int slot = int.Parse(idSlot[1]);
            // This client's slot table is overwritten to match the master's layout.
            SetSenderIdToSlot(slot, senderId);
            MultiSendData data = GetPlayerData(senderId);
            for (int i = 0; i < data.Characters.Count; i++)
            {
                // Every character of the player is shown at that player's slot index.
                data.Characters[i].ShowIndex = slot;
            }
            joinUserDataList.Add(data);
        }
        // Only the two confirmation scenes take the list; in any other scene the slots and list
        // are updated without display.
        if (scene is SceneMultiRoomLastConfirmation)
            ((SceneMultiRoomLastConfirmation)scene).SyncJoinUserInfo(joinUserDataList);
        else if (scene is ScenePvPOpponentConfirm)
            ((ScenePvPOpponentConfirm)scene).SyncJoinUserInfo(joinUserDataList);
    }

    // The damage the senders pack: the character's, and each unit's as "id,id" and "value,value".
    private BaseController.DamageInfoBean DamageBean(int fromNo, int characterDamage, string unitIds, string unitValues)
    {
        // For example, ids "3,7", values "10,20" and character damage 50 give UnitDamage {3: 10,
        // 7: 20}.
        BaseController.DamageInfoBean bean = new BaseController.DamageInfoBean { FromNo = fromNo, CharacterDamage = characterDamage, UnitDamage = new Dictionary<int, int>() };
        // The values list must have at least as many entries as the IDs list, and it is matched by
        // position.
        string[] ids = SplitIds(unitIds);
        string[] values = SplitIds(unitValues);
        // Assignment by indexer means a repeated unit ID keeps its last value.
        for (int i = 0; i < ids.Length; i++)
            bean.UnitDamage[int.Parse(ids[i])] = int.Parse(values[i]);
        return bean;
    }

    /// <summary>
    /// Player gives the player heart machine manager; any other side gives the enemies' manager.
    /// </summary>
    private HeartMachineManager HeartMachines(BattleSide side)
    {
        // Both managers are fetched from the current scene on every call.
        if (side == BattleSide.Player)
            return Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartMachineManager>();
        return Toolbox.Get<SceneManager>().CurrentScene.Get<EnemysHeartMachineManager>();
    }

    /// <summary>
    /// Reads the master server's event table: key 0 holds the byte event code, and only code 2 is
    /// handled.
    /// </summary>
    private void OnMasterServerEventHandler(Dictionary<byte, object> contentTable)
    {
        // The code must be stored as a byte, or the unboxing cast throws.
        byte eventCode = (byte)contentTable[(byte)0];

        // Other codes are ignored.
        if (eventCode == 0x02)
        {
            Debug.Log(string.Format("!!!RaiseEvent OnMasterServerEventHandler"));
            string playerList = contentTable[(byte)1].ToString();
            // Key 1 is turned into a string and split on '#' into player names; the whole list is
            // logged.
            List<string> playerNames = playerList.Split('#').ToList();

            Debug.Log(string.Format("Player List : {0}", playerList));
        }
    }

    /// <summary>
    /// otherの子キャラのアイコンを展開する
    /// </summary>
    /// <param name="senderId"></param>
    public void ExpandOtherPlayerIcon(int senderId)
    {
        // Expands the icon for every slot index GetPlayerSlotIndexList returns for the sender.
        List<int> otherSlotList = GetPlayerSlotIndexList(senderId);
        for (int i = 0; i < otherSlotList.Count; i++)
        {
            ScreenBattle.ExpandPlayerIcon(otherSlotList[i]);
        }
    }

    /// <summary>
    /// Expands the icon at every index of playersPhotonId except the ones holding this client's own
    /// ID.
    /// </summary>
    public void ExpandOtherPlayerIcon()
    {
        for (int i = 0; i < playersPhotonId.Length; i++)
        {
            // Only entries equal to this client's ID are skipped; all others are expanded,
            // whatever they hold.
            if (playersPhotonId[i] == GetID())
            {
                continue;
            }
            ScreenBattle.ExpandPlayerIcon(i);
        }
    }
}
