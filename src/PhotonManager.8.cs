using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using ExitGames.Client.Photon;


public partial class PhotonManager
{
    public List<string> GetUserIdList()
    {
        List<string> result = new List<string>();
        for (int i = 0; i < userIdSlot.Length; i++)
        {
            // Skips empty entries and duplicates, keeping order of first appearance.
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

    public void DumpSenderIdArray()
    {
        Console.LogError("===== senderId start =====");
        for (int i = 0; i < senderIdSlot.Length; i++)
        {
            Console.LogError(" $i:" + i + " id:" + senderIdSlot[i]);
        }
        Console.LogError("===== senderId  end  =====");
    }

    public string GetUserIdFromPhotonId(int senderId)
    {
        // Returns null when room properties are absent or have no user-id key for this sender.
        if (!ExistsRoomProperties())
        {
            return null;
        }
        string key = MakePlayerDataKey(senderId, PlayerDataKeyEnum.UserID);
        if (!PhotonNetwork.room.customProperties.ContainsKey(key))
        {
            return null;
        }
        // `as` yields null if the stored value is not a string.
        string result = PhotonNetwork.room.customProperties[key] as string;
        return result;
    }

    public string GetDummyId(string userId)
    {
        // Dummy ids use a "d_" prefix: user "abc" is looked for as "d_abc". Returns null if no
        // slot holds it.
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

    public int GetDummyIdSlotIndex(string dummyId)
    {
        for (int i = 0; i < userIdSlot.Length; i++)
        {
            // Returns the first matching slot, or -1. A null dummyId throws here.
            if (dummyId.Equals(userIdSlot[i]))
            {
                return i;
            }
        }
        return -1;
    }

    private void OnWellKnownEventHandler(byte eventCode, object content, int senderId)
    {
        switch ((MultiBattleClassificationCode)eventCode)
        {
            case MultiBattleClassificationCode.PlayerEventJoin:
                PhotonWellKnownEventLog(eventCode, senderId, "プレイヤーNo." + senderId + "が入室しました。");
                if (OnJoinEvent != null)
                    OnJoinEvent(senderId);
                break;
            case MultiBattleClassificationCode.PlayerEventLeave:
                // Both lists get the id. disconnectedUserList is emptied by
                // ClearDisconnectedUserList. The continue list is not cleared here and is only
                // queried through ContainsSenderIdInDisconnectUserListForContinue.
                disconnectedUserList.Add(senderId);
                disconnectedUserListForContinue.Add(senderId);

                PhotonWellKnownEventLog(eventCode, senderId, "プレイヤーNo." + senderId + "が退室しました。");
                if (OnLeaveEvent != null)
                    OnLeaveEvent(senderId);
                break;
            default:
                break;
        }
    }

    public void SyncJoinUser()
    {
        // The list is cleared even when no one qualifies and the method returns early.
        joinUserDataList.Clear();
        string senderIdsText = string.Empty;
        for (int i = 0; i < senderIdSlot.Length; i++)
        {
            int index = i;
            int senderId = senderIdSlot[i];
            // A sender id of 0 means the slot is empty.
            if (senderId == 0)
                continue;
            // Only players who have published their complete-user key are reported. That key is
            // written in the same SetCustomProperties call as their player data.
            if (!PhotonNetwork.room.customProperties.ContainsKey(GetCompleteUserKey(senderId)))
                continue;

            senderIdsText += senderId + "-" + index + ",";
        }

        if (string.IsNullOrEmpty(senderIdsText))
            return;

        // Drops the trailing comma. Slots [5,0,7] give "5-0,7-2," before this line and "5-0,7-2"
        // after it, as senderId-slotIndex pairs.
        senderIdsText = senderIdsText.Substring(0, senderIdsText.Length - 1);
        SendJoinUserInfoToMaster(senderIdsText);
    }

    public void SendJoinUserInfoToMaster(string senderIds)
    {
        string content = "入室順senderId:" + senderIds;
        string log = PhotonSendLog(MultiBattleEventCode.ProvideJoinUserToMaster, SendEventReceiver.Master, content, "入室者情報を送信しました。");
        SendEvent(MultiBattleEventCode.ProvideJoinUserToMaster, SendEventReceiver.Master, log, senderIds);
    }

    public void SendJoinUserInfoToOthers(string senderIds)
    {
        string content = "入室順senderId:" + senderIds;
        string log = PhotonSendLog(MultiBattleEventCode.ProvideJoinUserToOthers, SendEventReceiver.Others, content, "入室者情報を送信しました。");
        SendEvent(MultiBattleEventCode.ProvideJoinUserToOthers, SendEventReceiver.Others, log, senderIds);
    }

    private string GetCompleteUserKey(int senderId)
    {
        return CompleteUserKeyPrefix + senderId.ToString();
    }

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

        senderIdSlot[ret] = senderId;

        return ret;
    }

    public void SetSenderIdToSlot(int index, int senderId)
    {
        senderIdSlot[index] = senderId;
    }

    public int GetValidSenderIdNum()
    {
        int result = 0;
        for (int i = 0; i < senderIdSlot.Length; i++)
        {
            // Counts only positive ids. Zero is empty, and negative values are not counted either.
            if (senderIdSlot[i] > 0)
                result++;
        }

        return result;
    }

    public void ClearSenderIdSlot()
    {
        for (int i = 0; i < senderIdSlot.Length; i++)
        {
            senderIdSlot[i] = 0;
        }
    }

    public int[] GetSenderIdSlot()
    {
        // Returns the live array, so callers' writes change the slots directly.
        return senderIdSlot;
    }

    public int GetSecondEmptySenderIdIndex(int firstEmptyIndex)
    {
        // Marks the first empty slot with a placeholder so the search below skips it, then puts 0
        // back. The array ends unchanged, so firstEmptyIndex must point at a slot that was 0.
        // Example: slots [5,0,0,8] with firstEmptyIndex 1 gives 2.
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

        // Restores the slot to empty. Without this the placeholder would count as an occupied
        // sender id.
        senderIdSlot[firstEmptyIndex] = 0;

        return ret;
    }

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
        int ret = -1;
        for (int i = 0; i < senderIdSlot.Length; i++)
        {
            // Empty slots are skipped, so asking to remove 0 returns -1.
            if (senderIdSlot[i] == 0)
                continue;

            if (senderId == senderIdSlot[i])
            {
                ret = i;
                break;
            }
        }

        // The slot array is untouched when the id is not found.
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
        bool _IsMaster = IsMeMasterClient();
        if (ManagePlayType == PlayType.MultiPvp)
        {
            // In PvP, host status comes from the stored host flag rather than Photon's master
            // client.
            _IsMaster = StaticGameVarbs.IsMultiPlayerHost;
        }
        return _IsMaster;
    }

    public void JoinEventInJoinRoom(int senderId)
    {
        if (CheckMaster())
        {
            if (GetID() == senderId)
            {
                // まずは自分の入室情報とSlotを同期させる
                int slotIndex = SetSenderIdToMinBlankSlot(senderId);
                Hashtable sendTable = new Hashtable();

                tempMyPhotonId = GetID();

                sendTable.Merge(MakeMyPlayerData());

                // MasterClient限定で
                if (StaticGameVarbs.HostQuestData != null)
                {
                    sendTable.Merge(MakeQuestData());
                }
                sendTable.Merge(MakeMyCharacterData(maxCharacterNum));

                // The complete-user key is added last. Its presence in room properties is what
                // SyncJoinUser uses to treat a player as fully joined.
                sendTable.Add(GetCompleteUserKey(senderId), senderId);

                sendTable.Add(MakePlayerDataKey(GetID(), PlayerDataKeyEnum.RoomName), PhotonNetwork.room.name);
                // The password is shared only when one is set for the current play type.
                if (!string.IsNullOrEmpty(StaticGameVarbs.MultiPasscodeDict[m_ManagePlayType]))
                {
                    sendTable.Add(MakePlayerDataKey(GetID(), PlayerDataKeyEnum.RoomPassword), StaticGameVarbs.MultiPasscodeDict[m_ManagePlayType]);
                }

                PhotonNetwork.room.SetCustomProperties(sendTable);
            }
            else
            {
                // While the room is join-locked, the host does not give the new player a slot.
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
                // A guest in a locked room publishes nothing, so it never gets a complete-user
                // key.
                if (IsLocked())
                {
                    return;
                }

                tempMyPhotonId = GetID();

                Hashtable sendTable = new Hashtable();

                sendTable.Merge(MakeMyPlayerData());
                sendTable.Merge(MakeMyCharacterData(maxCharacterNum));

                sendTable.Add(GetCompleteUserKey(senderId), senderId);

                PhotonNetwork.room.SetCustomProperties(sendTable);
            }
        }
    }

    public void LeaveEventInJoinRoom(int senderId)
    {
        if (CheckMaster())
        {
            RemoveSenderIdFromSlot(senderId);
            RemovePlayerData(senderId);
        }
        else
        {
            // When the host leaves, a guest on either confirmation scene is forced out of the
            // room.
            if (senderId == masterClientId)
            {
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
            if (ManagePlayType == PlayType.MultiPvp)
            {
                // In PvP, any other player leaving while this client is on the opponent-confirm
                // scene also forces it out.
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
        for (int i = 0; i < disconnectedUserList.Count; i++)
        {
            int disconnectedId = disconnectedUserList[i];

            // Ids no longer in a slot are skipped, so repeated or already-handled leaves are
            // ignored.
            if (!ContainsSenderIdSlot(disconnectedId))
            {
                continue;
            }

            if (IsMeMasterClient())
            {
                ExpandOtherPlayerIcon(disconnectedId);

                //退室したプレイヤーのアイコンを非表示にする。
                int slotIndex = GetMinPlayerSlotIndex(disconnectedId);
                SetActivePlayerHreatIcon(slotIndex, false);

                // Runs while disconnectedId still occupies its slot. The slot is cleared on the
                // next line.
                ReplaceSenderIdToMasterId(disconnectedId);
                RemoveSenderIdFromSlot(disconnectedId);

                PlayerHeartManager playerHeartManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>();
                // Indexing the dictionary throws KeyNotFoundException if no heart count was synced
                // for this id.
                playerHeartManager.PlusHeart(syncPlayerHeartNumDict[disconnectedId]);
            }
            else
            {
                //退室したプレイヤーのアイコンを非表示にする。
                int slotIndex = GetMinPlayerSlotIndex(disconnectedId);
                SetActivePlayerHreatIcon(slotIndex, false);
                RemoveSenderIdFromSlot(disconnectedId);
            }
        }
    }

    public void ClearDisconnectedUserList()
    {
        disconnectedUserList.Clear();
    }

    public bool ContainsMasterIdInDisconnectedUserList()
    {
        return disconnectedUserList.Contains(masterClientId);
    }

    public bool HasDisconnectedUserName()
    {
        return disconnectedUserNameList.Count > 0;
    }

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

    public bool ContainsSenderIdInDisconnectUserListForContinue(int senderId)
    {
        return disconnectedUserListForContinue.Contains(senderId);
    }

    public void JoinEventInBattle(int senderId)
    {

    }



    public void LeaveEventInBattle(int senderId)
    {
        // PvP leaves are handed to the PvP status and skip all co-op handling.
        if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp)
        {
            PvP.StaticStatus.ResponderLeaveEvent(senderId);
            return;
        }


        // && binds tighter than ||, so LastWinSide == 0 only qualifies the FinishBattle check. The
        // win and end states return regardless of LastWinSide.
        if (SceneMultiBattle == null ||
            (StaticGameVarbs.LastWinSide == 0) && (SceneMultiBattle.GetGameState() == GameStatus.FinishBattle) ||
            (SceneMultiBattle.GetGameState() == GameStatus.BattleWin) ||
            (SceneMultiBattle.GetGameState() == GameStatus.End) ||
            (SceneMultiBattle.GetGameState() == GameStatus.BattleWinAfter))
        {
            return;
        }

        if (IsMeMasterClient())
        {
            int slotIndex = GetMinPlayerSlotIndex(senderId);
            if (slotIndex < 0)
            {
                PhotonErrorLog("slotIndex is -1.");
            }
            else
            {
                ExpandOtherPlayerIcon(senderId);

                SetActivePlayerHreatIcon(slotIndex, false);
                List<int> otherSlotList = GetPlayerSlotIndexList(senderId);
                if (otherSlotList != null && otherSlotList.Count > 0)
                {
                    for (int i = 0; i < otherSlotList.Count; i++)
                    {
                        // On the host, the leaver's extra slots lose their names.
                        m_screenBattle.ClearPlayerName(otherSlotList[i]);
                    }
                }


                ReplaceSenderIdToMasterId(senderId);

                PlayerHeartManager playerHeartManager = Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>();
                playerHeartManager.PlusHeart(syncPlayerHeartNumDict[senderId]);
            }

            // Must run before RemoveSenderIdFromSlot. AnnounceLeaveUser shows the notice only
            // while the id is still in a slot.
            AnnounceLeaveUser(senderId);
            RemoveSenderIdFromSlot(senderId);
        }
        else
        {
            // masterClient
            if (senderId == masterClientId)
            {
                // A guest cannot continue the battle without the host, so it leaves the room.
                this.SceneMultiBattle.ForceLeaveRoom();
            }
            else
            {
                int slotIndex = GetMinPlayerSlotIndex(senderId);
                SetActivePlayerHreatIcon(slotIndex, false);
                // The leaver's slots are relabelled with the host's name.
                string masterName = GetUserName(masterClientId);

                List<int> sameSlotIndexList = GetPlayerSlotIndexList(senderId);
                if (sameSlotIndexList != null && sameSlotIndexList.Count > 0)
                {
                    for (int i = 0; i < sameSlotIndexList.Count; i++)
                    {
                        m_screenBattle.SetPlayerName(sameSlotIndexList[i], masterName);
                    }
                }

                // Same order as the host path: announce first, then free the slot.
                AnnounceLeaveUser(senderId);
                RemoveSenderIdFromSlot(senderId);
            }
        }
    }

    private void AnnounceLeaveUser(int senderId)
    {
        if (userNameDict.ContainsKey(senderId))
        {
            if (ContainsSenderIdSlot(senderId))
            {
                m_screenBattle.ShowMultiDisconnectInfo(senderId);
            }
        }
    }

    private void OnEventHandler(byte eventCode, object content, int senderId)
    {
        paramTable.Clear();


        Hashtable sendDataTable = (Hashtable)content;

        switch ((MultiBattleClassificationCode)eventCode)
        {
            case MultiBattleClassificationCode.MultiBattle:
                // Payload layout: key 0 holds the event code and key 1 the log text. Keys 2 and up
                // are parameters, moved down by one. Example: a table of count 4 becomes
                // paramTable keys 1 and 2. Parameter keys must be contiguous, because the loop
                // runs by Count.
                MultiBattleEventCode multiEventCode = (MultiBattleEventCode)((int)sendDataTable[(byte)0]);
                string logContent = (string)sendDataTable[(byte)1];
                int hashtableCount = sendDataTable.Count;

                for (int i = 2; i < hashtableCount; i++)
                {
                    object temp = sendDataTable[(byte)i];

                    paramTable.Add((byte)(i - 1), temp);
                }

                // In co-op battle after giving up, incoming battle events are dropped and not
                // processed.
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

    private void ProcMultiBattleEvent(MultiBattleEventCode code, Hashtable param, int senderId, string logContent)
    {
        // In PvP the other player's event is first turned to this client's point of view. Each side tells its own
        // units as Player (the side its events end with), so the other's event is flipped as the flip's actor 2's.
        if (ManagePlayType == PlayType.MultiPvp && senderId != GetID() && senderId != masterClientId)
            PvpMultiBattleSharedLogic.FlipEvent(2, ref code, param);
        PhotonReceiveLog(code, logContent, senderId, string.Empty, "マルチバトルイベントを受信しました。");

        Func<int, int> I = k => Convert.ToInt32(param[(byte)k]);
        Func<int, float> F = k => Convert.ToSingle(param[(byte)k]);
        Func<int, string> S = k => (string)param[(byte)k];
        Func<int, int, Point> P = (x, y) => new Point(I(x), I(y));
        SceneBase scene = Toolbox.Get<SceneManager>().CurrentScene;
        SceneMultiBattle battle = scene as SceneMultiBattle;
        MultiPlayerController player = null;
        MultiEnemyController enemy = null;
        // Most battle events name a character first; they are applied only once the battle scene holds it.
        Func<int, MultiPlayerController> Player = no => battle == null ? null : (player = GetMultiPlayerController(no));
        Func<int, MultiEnemyController> Enemy = no => battle == null ? null : (enemy = GetMultiEnemyController(no));

        switch (code)
        {
            // The room: the master hands the joined players (senderId-slot pairs) on to the others, and each shows them.
            case MultiBattleEventCode.ProvideJoinUserToMaster:
                SendJoinUserInfoToOthers(S(1));
                ProcJoinUserInfo(S(1), scene);
                break;
            case MultiBattleEventCode.ProvideJoinUserToOthers:
                ProcJoinUserInfo(S(1), scene);
                break;
            case MultiBattleEventCode.PushBattleStart:
            case MultiBattleEventCode.PushBattleStartToTarget:
            {
                StaticGameVarbs.AttackPatternNo = I(1);
                List<int> ids = SplitIds(S(2)).Select(int.Parse).ToList();
                joinedPlayers = ids;
                if (scene is SceneMultiRoomLastConfirmation)
                    ((SceneMultiRoomLastConfirmation)scene).ShowEmptyPlayers(ids);
                else if (scene is ScenePvPOpponentConfirm)
                    ((ScenePvPOpponentConfirm)scene).GuestBattleStartEvent(ids);
                break;
            }
            // The battle's start: each player reports its screen ready; the master starts the game once all are.
            case MultiBattleEventCode.FinishInitializeToMaster:
                readyPlayers[senderId] = true;
                break;
            case MultiBattleEventCode.FinishInitializeToAll:
                readyPlayers[I(1)] = true;
                break;
            case MultiBattleEventCode.GameStart:
                if (battle != null)
                    battle.StartGame();
                break;
            case MultiBattleEventCode.PlayPvPBattleStart:
                if (battle != null)
                    ScreenBattle.PlayBattleStart();
                break;

            // Players' moves.
            case MultiBattleEventCode.TapForMove:
                if (Player(I(1)) != null)
                {
                    SyncSenderGridPosition(I(1), F(5), F(6), BaseController.GameSide.Player);
                    player.MultiMove((TouchType)I(2), P(3, 4));
                }
                break;
            case MultiBattleEventCode.MoveAfterOepnSkill:
                if (Player(I(1)) != null)
                {
                    SyncSenderPosition(I(1), F(5), F(6), BattleSide.Player);
                    player.MultiMoveAfterOpenSkill((TouchType)I(2), P(3, 4));
                }
                break;
            case MultiBattleEventCode.EnemyTapForMove:
                if (Enemy(I(1)) != null)
                {
                    SyncSenderGridPosition(I(1), F(5), F(6), BaseController.GameSide.Enemy);
                    enemy.MultiMove((TouchType)I(2), P(3, 4));
                }
                break;
            case MultiBattleEventCode.GoBackWard:
                if (Player(I(1)) != null)
                    player.MultiGoBackWord(P(2, 3));
                break;
            case MultiBattleEventCode.EnemyGoBackWard:
                if (Enemy(I(1)) != null)
                    enemy.MultiGoBackWord(P(2, 3));
                break;
            case MultiBattleEventCode.TrailEnemy:
                if (Player(I(1)) != null)
                    player.MultiTrailEnemy(P(3, 4), I(2));
                break;
            case MultiBattleEventCode.UpdateTrailTarget:
                if (Player(I(1)) != null)
                    player.MultiUpdateTrailTarget(P(2, 3));
                break;
            case MultiBattleEventCode.WaitStartTrail:
                if (Player(I(1)) != null)
                    player.MultiWaitStartTrail(P(2, 3));
                break;
            case MultiBattleEventCode.StayToAll:
                if (Player(I(1)) != null)
                    player.MultiChangeStateToIdle();
                break;
            case MultiBattleEventCode.MoveToCenterForStayToAll:
                if (Player(I(1)) != null)
                    player.MultiChangeStateToMoveToCenterForStay();
                break;
            case MultiBattleEventCode.Dead:
                if (Player(I(1)) != null)
                    player.MultiDead();
                break;

            // Summons: the master hands a player's summon on to all.
            case MultiBattleEventCode.SummonToMaster:
                SendSummonEventToAll(I(1));
                break;
            case MultiBattleEventCode.SummonToAll:
                if (Player(I(1)) != null)
                    player.MultiSummonUnit();
                break;
            case MultiBattleEventCode.SummonToOthers:
                if (Player(I(2)) != null)
                    player.MultiSummonUnit();
                break;
            case MultiBattleEventCode.EnemySummonToAll:
            case MultiBattleEventCode.EnemySummonToOthers:
                if (Enemy(I(2)) != null)
                    enemy.MultiRunSummon(I(3));
                break;
            case MultiBattleEventCode.PlayerSummonCompleteToOthers:
                if (Player(I(1)) != null)
                    player.GetIndividualUnitManager().MultiSummonComplete(I(2));
                break;
            case MultiBattleEventCode.EnemySummonCompleteToOthers:
                if (Enemy(I(1)) != null)
                    enemy.GetIndividualUnitManager().MultiSummonComplete(I(2));
                break;
            case MultiBattleEventCode.PlayerUnitDeadToMaster:
                SendPlayerUnitDeadEventToOthers(I(1), S(2));
                if (Player(I(1)) != null)
                    player.GetIndividualUnitManager().MultiDieUnit(S(2));
                break;
            case MultiBattleEventCode.PlayerUnitDeadToOthers:
                if (Player(I(1)) != null)
                    player.GetIndividualUnitManager().MultiDieUnit(S(2));
                break;
            case MultiBattleEventCode.EnemyUnitDeadToMaster:
                SendEnemyUnitDeadEventToOthers(I(1), S(2));
                if (Enemy(I(1)) != null)
                    enemy.GetIndividualUnitManager().MultiDieUnit(S(2));
                break;
            case MultiBattleEventCode.EnemyUnitDeadToOthers:
                if (Enemy(I(1)) != null)
                    enemy.GetIndividualUnitManager().MultiDieUnit(S(2));
                break;

            // Players' attacks: a guest asks the master, which hands the attack on to all.
            case MultiBattleEventCode.AttackEnemyCastleToMaster:
                SendAttackEnemyCastleEventToAll(I(1), F(2), F(3));
                break;
            case MultiBattleEventCode.AttackEnemyCastleToAll:
            case MultiBattleEventCode.AttackEnemyCastleToOthers:
                if (Player(I(1)) != null)
                    player.MultiRunAttackCastle();
                break;
            case MultiBattleEventCode.SwapStatusToAttackEnemyCastleToAll:
                if (Player(I(1)) != null)
                    player.MultiSwapStatusToAttackEnemyCastle();
                break;
            case MultiBattleEventCode.AttackEnemyHeartMachineToMaster:
                SendAttackEnemyHeartMachineEventToAll(I(1), I(2), F(3), F(4));
                break;
            case MultiBattleEventCode.AttackEnemyHeartMachineToAll:
            case MultiBattleEventCode.AttackEnemyHeartMachineToOthers:
                if (Player(I(1)) != null)
                    player.MultiRunAttackHeartMachine(I(2));
                break;
            case MultiBattleEventCode.SwapStatusToAttackEnemyHeartMachineToMaster:
                SendSwapStatusToAttackEnemyHeartMachineToAll(I(1), I(2), F(3), F(4));
                break;
            case MultiBattleEventCode.SwapStatusToAttackEnemyHeartMachineToAll:
                if (Player(I(1)) != null)
                    player.MultiSwapStatusToAttackEnemyHeartMachine(I(2));
                break;
            case MultiBattleEventCode.AttackEnemyToMaster:
                SendAttackEnemyEventToAll(I(1), I(2), F(3), F(4));
                break;
            case MultiBattleEventCode.AttackEnemyToAll:
            case MultiBattleEventCode.AttackEnemyToOthers:
                if (Player(I(1)) != null)
                    player.MultiRunAttackEnemy(I(2));
                break;
            case MultiBattleEventCode.SwapStatusToAttackEnemyToMaster:
                SendSwapStatusToAttackEnemyEventToAll(I(1), I(2), F(3), F(4));
                break;
            case MultiBattleEventCode.SwapStatusToAttackEnemyToAll:
                if (Player(I(1)) != null)
                    player.MultiSwapStatusToAttackEnemy(I(2));
                break;
            case MultiBattleEventCode.CounterAttackEnemyToMaster:
                SendCounterAttackEnemyEventToAll(I(1), I(2), F(3), F(4));
                break;
            case MultiBattleEventCode.CounterAttackEnemyToAll:
                if (Player(I(1)) != null)
                    player.MultiCounterAttackEnemy(I(2));
                break;
            case MultiBattleEventCode.EnemyTap02ToMaster:
                SendEnemyTap02EventToAll(I(1), I(2), F(3), F(4), (BattleSide)I(5));
                break;
            case MultiBattleEventCode.EnemyTap02ToAll:
                if (Player(I(1)) != null)
                    player.MultiChangeStateToAttackEnemy(I(2));
                break;
            case MultiBattleEventCode.EnemyCastleTap02ToMaster:
                SendEnemyCastleTap02EventToAll(I(1), F(2), F(3), (BattleSide)I(4));
                break;
            case MultiBattleEventCode.EnemyCastleTap02ToAll:
                if (Player(I(1)) != null)
                    player.MultiTapEnemyCastle();
                break;
            case MultiBattleEventCode.TapHeartMachine02ToMaster:
                SendTapHeartMachineEvent02EventToAll(I(1), F(2), F(3), I(4), (BattleSide)I(5));
                break;
            case MultiBattleEventCode.TapHeartMachine02ToAll:
                if (Player(I(1)) != null)
                    player.MultiTapHeartMachine(I(4));
                break;
            case MultiBattleEventCode.StrayHeartTap01ToMaster:
                SendStrayHeartTap01EventToAll(I(1), (TouchType)I(2), I(3), I(4), F(5), F(6), (BattleSide)I(7));
                break;
            case MultiBattleEventCode.StrayHeartTap01ToAll:
            case MultiBattleEventCode.StrayHeartTap01ToOthers:
                if (Player(I(1)) != null)
                    player.MultiTapStrayHeart(P(3, 4), Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().GetGridConverter().ConvertGridPosition(new Vector3(F(5), 0f, F(6))), (TouchType)I(2));
                break;
            case MultiBattleEventCode.BuildStrayHeartToMaster:
                SendBuildStrayHeartEventToOthers(I(1), (TouchType)I(2), I(3), I(4), F(5), F(6));
                break;
            case MultiBattleEventCode.PauseBuildHeartToMaster:
                SendPauseBuildHeartEventToOthers(I(1), I(2));
                if (Player(I(1)) != null)
                    player.MultiPauseBuildHeartMachine();
                break;
            case MultiBattleEventCode.PauseBuildHeartToOthers:
                if ((BattleSide)I(2) == BattleSide.Enemys ? Enemy(I(1)) != null : Player(I(1)) != null)
                {
                    if (enemy != null)
                        enemy.MultiPauseBuildHeartMachine();
                    else
                        player.MultiPauseBuildHeartMachine();
                }
                break;
            case MultiBattleEventCode.PlayerReviveToMaster:
                SendPlayerReviveEventToAll(senderId, I(1), I(2), I(3));
                break;
            case MultiBattleEventCode.PlayerReviveToAll:
                if (battle != null && GetDeadMultiPlayerController(I(2)) != null)
                    GetDeadMultiPlayerController(I(2)).MultiRevive(P(3, 4));
                break;

            // Strategy-skill effects: a guest's effect goes to the master, which hands it on to all, and each applies it.
            case MultiBattleEventCode.DirectDamageEnemyToMaster:
                SendDirectDamageEnemyEventToAll(I(1), S(2), I(3), S(4), S(5));
                break;
            case MultiBattleEventCode.DirectDamageEnemyToAll:
                foreach (int no in SplitIds(S(2)).Select(int.Parse))
                {
                    if (Enemy(no) != null && !enemy.isDead() && enemy.DirectDamage(I(3), I(1)) && IsMeMasterClient())
                    {
                        enemy.MultiDie();
                        SendDeadEnemyEventToOthers(no);
                    }
                }
                PlaySkillSe(S(5));
                break;
            case MultiBattleEventCode.DirectDamagePlayerToMaster:
                SendDirectDamagePlayerEventToAll(I(1), S(2), I(3), S(4), S(5));
                break;
            case MultiBattleEventCode.DirectDamagePlayerToAll:
                foreach (int no in SplitIds(S(2)).Select(int.Parse))
                {
                    if (Player(no) != null && !player.isDead())
                        player.DirectDamage(I(1), I(3));
                }
                PlaySkillSe(S(5));
                break;
            case MultiBattleEventCode.PlayerHpRecoveryToMaster:
                SendPlayerHpRecoveryToAll(I(1), S(2), I(3), F(4), F(5), S(6), S(7));
                break;
            case MultiBattleEventCode.PlayerHpRecoveryToAll:
                if (battle != null)
                    battle.Get<PlayerManager>().MultiPlusTargetHp(S(2), I(3));
                PlaySkillSe(S(7));
                break;
            case MultiBattleEventCode.EnemyHpRecoveryToMaster:
                SendEnemyHpRecoveryToAll(I(1), S(2), I(3), F(4), F(5), S(6), S(7));
                break;
            case MultiBattleEventCode.EnemyHpRecoveryToAll:
                foreach (int no in SplitIds(S(2)).Select(int.Parse))
                {
                    if (Enemy(no) != null)
                        battle.Get<EnemyManager>().MultiPlusHp(no, I(3));
                }
                PlaySkillSe(S(7));
                break;
            case MultiBattleEventCode.BuffPlayerPowerUpToMaster:
                SendBuffPlayerPowerUpToAll(I(1), S(2), F(3), F(4), F(5), F(6), S(7), S(8));
                break;
            case MultiBattleEventCode.BuffPlayerRunSpeedUpToMaster:
                SendBuffPlayerRunSpeedUpToAll(I(1), S(2), F(3), F(4), F(5), F(6), S(7), S(8));
                break;
            case MultiBattleEventCode.BuffPlayerDefenseUpToMaster:
                SendBuffPlayerDefenseUpToAll(I(1), S(2), F(3), F(4), F(5), F(6), S(7), S(8));
                break;
            case MultiBattleEventCode.BuffPlayerSummonSpeedUpToMaster:
                SendBuffPlayerSummonSpeedUpToAll(I(1), S(2), F(3), F(4), F(5), F(6), S(7), S(8));
                break;
            case MultiBattleEventCode.DebuffEnemyPowerDownToMaster:
                SendDebuffEnemyPowerDownToAll(I(1), S(2), F(3), F(4), F(5), F(6), S(7), S(8));
                break;
            case MultiBattleEventCode.DebuffEnemyRunSpeedDownToMaster:
                SendDebuffEnemyRunSpeedDownEventToAll(I(1), S(2), F(3), F(4), F(5), F(6), S(7), S(8));
                break;
            case MultiBattleEventCode.DebuffEnemyDefenseDownToMaster:
                SendDebuffEnemyDefenseDownEventToAll(I(1), S(2), F(3), F(4), F(5), F(6), S(7), S(8));
                break;
            case MultiBattleEventCode.DebuffEnemySummonSpeedDownToMaster:
                SendDebuffEnemySummonSpeedDownEventToAll(I(1), S(2), F(3), F(4), F(5), F(6), S(7), S(8));
                break;
            case MultiBattleEventCode.RemovePlayerDebuffToMaster:
                SendRemovePlayerDebuffToAll(I(1), S(2), F(3), F(4), F(5), F(6), S(7), S(8));
                break;
            case MultiBattleEventCode.RemoveEnemyDebuffToMaster:
                SendRemoveEnemyDebuffToAll(I(1), S(2), F(3), F(4), F(5), F(6), S(7), S(8));
                break;
            case MultiBattleEventCode.RemovePlayerBuffToMaster:
                SendRemovePlayerBuffToAll(I(1), S(2), F(3), F(4), F(5), F(6), S(7), S(8));
                break;
            case MultiBattleEventCode.RemoveEnemyBuffToMaster:
                SendRemoveEnemyBuffToAll(I(1), S(2), F(3), F(4), F(5), F(6), S(7), S(8));
                break;
            case MultiBattleEventCode.BuffPlayerInvincibleToMaster:
                SendPlayerInvincibleEventToAll(I(1), S(2), F(3), F(4), F(5), F(6), S(7), S(8));
                break;
            case MultiBattleEventCode.PoisonEnemyToMaster:
                SendPoisonEnemyEventToAll(I(1), S(2), I(3), F(4), F(5), F(6), S(7), S(8));
                break;
            // Each live target takes the (converted) rate, poison or guard for the time, as the single battle sets it.
            case MultiBattleEventCode.BuffPlayerPowerUpToAll:
            case MultiBattleEventCode.BuffEnemyPowerUpToAll:
            case MultiBattleEventCode.DebuffEnemyPowerDownToAll:
            case MultiBattleEventCode.DebuffPlayerPowerDownToAll:
            case MultiBattleEventCode.BuffPlayerRunSpeedUpToAll:
            case MultiBattleEventCode.BuffEnemyRunSpeedUpToAll:
            case MultiBattleEventCode.DebuffEnemyRunSpeedDownToAll:
            case MultiBattleEventCode.DebuffPlayerRunSpeedDownToAll:
            case MultiBattleEventCode.BuffPlayerDefenseUpToAll:
            case MultiBattleEventCode.BuffEnemyDefenseUpToAll:
            case MultiBattleEventCode.DebuffEnemyDefenseDownToAll:
            case MultiBattleEventCode.DebuffPlayerDefenseDownToAll:
            case MultiBattleEventCode.BuffPlayerSummonSpeedUpToAll:
            case MultiBattleEventCode.BuffEnemySummonSpeedUpToAll:
            case MultiBattleEventCode.DebuffEnemySummonSpeedDownToAll:
            case MultiBattleEventCode.DebuffPlayerSummonSpeedDownToAll:
            case MultiBattleEventCode.BuffPlayerInvincibleToAll:
            case MultiBattleEventCode.BuffEnemyInvincibleToAll:
            case MultiBattleEventCode.PoisonEnemyToAll:
            case MultiBattleEventCode.PoisonPlayerToAll:
            case MultiBattleEventCode.RemovePlayerDebuffToAll:
            case MultiBattleEventCode.RemoveEnemyDebuffToAll:
            case MultiBattleEventCode.RemovePlayerBuffToAll:
            case MultiBattleEventCode.RemoveEnemyBuffToAll:
            {
                string effect = code.ToString();
                foreach (int no in SplitIds(S(2)).Select(int.Parse))
                {
                    BaseController target = effect.Contains("Enemy") ? (BaseController)Enemy(no) : Player(no);
                    if (target == null || target.isDead())
                        continue;
                    if (effect.StartsWith("Remove"))
                    {
                        if (effect.EndsWith("DebuffToAll"))
                            target.DeactivateBadEffect();
                        else
                            target.DeactivateGoodEffect();
                    }
                    else if (effect.Contains("Power"))
                    {
                        target.SetSkillPowerRate(F(3));
                        target.SetSkillPowerTime(F(4));
                        target.SetSkillPowerTimer(0);
                    }
                    else if (effect.Contains("RunSpeed"))
                    {
                        target.SetSkillRunSpeedRate(F(3));
                        target.SetSkillRunSpeedTime(F(4));
                        target.SetSkillRunSpeedTimer(0);
                    }
                    else if (effect.Contains("Defense"))
                    {
                        target.SetSkillDefenseRate(F(3));
                        target.SetSkillDefenseTime(F(4));
                        target.SetSkillDefenseTimer(0);
                    }
                    else if (effect.Contains("SummonSpeed"))
                    {
                        target.SetSkillSummonSpeedRate(F(3));
                        target.SetSkillSummonSpeedTime(F(4));
                        target.SetSkillSummonSpeedTimer(0);
                    }
                    else if (effect.Contains("Invincible"))
                    {
                        target.SetInvincible(true);
                        target.SetInvincibleTime(F(4));
                        target.SetInvincibleTimer(0);
                    }
                    else
                    {
                        target.SetPoisonDamage(I(3));
                        target.SetPoisonTime(F(4));
                        target.SetPoisonTimer(0.01f);
                    }
                }
                PlaySkillSe(S(8));
                break;
            }
            case MultiBattleEventCode.DirectDamagePlayerCastleToMaster:
                SendPlayerCastleDirectDamageEventToAll(I(1), F(2), F(3), F(4), S(5), S(6));
                break;
            case MultiBattleEventCode.DirectDamageEnemyCastleToMaster:
                SendEnemyCastleDirectDamageEventToAll(I(1), F(2), F(3), F(4), S(5), S(6));
                break;
            case MultiBattleEventCode.DirectRecoveryPlayerCastleToMaster:
                SendPlayerCastleDirectRecoveryEventToAll(I(1), F(2), F(3), F(4), S(5), S(6));
                break;
            case MultiBattleEventCode.DirectRecoveryEnemyCastleToMaster:
                SendEnemyCastleDirectRecoveryEventToAll(I(1), F(2), F(3), F(4), S(5), S(6));
                break;
            case MultiBattleEventCode.DirectDamagePlayerCastleToAll:
            case MultiBattleEventCode.DirectDamageEnemyCastleToAll:
            case MultiBattleEventCode.DirectRecoveryPlayerCastleToAll:
            case MultiBattleEventCode.DirectRecoveryEnemyCastleToAll:
            {
                BattleSide side = code.ToString().Contains("Enemy") ? BattleSide.Enemys : BattleSide.Player;
                if (battle == null || battle.Get<CastleManager>().GetCastleParameter(side).GetCurrentHp() <= 0)
                    break;
                if (code.ToString().Contains("Damage"))
                    battle.Get<CastleManager>().GetCastleController(side).Damage((int)F(2));
                else
                    battle.Get<CastleManager>().GetCastleController(side).Recovery((int)F(2));
                PlaySkillSe(S(6));
                break;
            }
            case MultiBattleEventCode.ChangePlayerHeartToMaster:
                SendChangePlayerHeartEventToAll(I(1), S(2), F(3), F(4), F(5), F(6), S(7), S(8));
                break;
            case MultiBattleEventCode.ChangeEnemyHeartToMaster:
                SendChangeEnemyHeartEventToAll(I(1), S(2), F(3), F(4), F(5), F(6), S(7), S(8));
                break;
            case MultiBattleEventCode.ChangePlayerHeartToAll:
                if (battle != null)
                    battle.Get<PlayerHeartManager>().PlusHeart((int)F(3));
                PlaySkillSe(S(8));
                break;
            case MultiBattleEventCode.ChangeEnemyHeartToAll:
                if (battle != null)
                    battle.Get<EnemyHeartManager>().PlusHeart((int)F(3));
                PlaySkillSe(S(8));
                break;
            // A heart machines' output change for the time: the ...ToMaster form names no target, so none is handed on.
            case MultiBattleEventCode.ChangePlayerHeartIncreaseToMaster:
                SendChangePlayerHeartIncreaseEventToAll(I(1), string.Empty, F(2), F(3), F(4), F(5), S(6), S(7));
                break;
            case MultiBattleEventCode.ChangeEnemyHeartIncreaseToMaster:
                SendChangeEnemyHeartIncreaseEventToAll(I(1), string.Empty, F(2), F(3), F(4), F(5), S(6), S(7));
                break;
            case MultiBattleEventCode.ChangePlayerHeartIncreaseToAll:
            case MultiBattleEventCode.ChangeEnemyHeartIncreaseToAll:
                if (battle == null)
                    break;
                foreach (HeartMachineController machine in HeartMachines(code == MultiBattleEventCode.ChangeEnemyHeartIncreaseToAll ? BattleSide.Enemys : BattleSide.Player).GetHeartMachineChontrollers().Values)
                {
                    machine.PandoraHeartIncreaseRate = F(3);
                    machine.PandoraHeartIncreaseTime = F(4);
                    machine.PandoraHeartIncreaseTimer = 0;
                }
                PlaySkillSe(S(8));
                break;
            // Units: the owner of a player's units (the master, of the enemies') hits or heals as many as named, then hands
            // on which, for each character.
            case MultiBattleEventCode.PlayerUnitDirectDamageToTarget:
            case MultiBattleEventCode.PlayerUnitHealToTarget:
            case MultiBattleEventCode.EnemyUnitDirectDamageToMaster:
            case MultiBattleEventCode.EnemyUnitHealToMaster:
            {
                bool onEnemy = code == MultiBattleEventCode.EnemyUnitDirectDamageToMaster || code == MultiBattleEventCode.EnemyUnitHealToMaster;
                bool heal = code == MultiBattleEventCode.PlayerUnitHealToTarget || code == MultiBattleEventCode.EnemyUnitHealToMaster;
                foreach (int no in SplitIds(S(2)).Select(int.Parse))
                {
                    BaseController owner = onEnemy ? (BaseController)Enemy(no) : Player(no);
                    if (owner == null || owner.isDead())
                        continue;
                    IndividualUnitManager units = owner.GetIndividualUnitManager();
                    string ids = string.Join(",", (heal ? units.HealHp(I(3), (int)F(4)).unitHealDict : units.ProcessDamage(I(3), (int)F(4)).unitDamageDict).Select(u => u.Key));
                    if (!heal)
                        units.SendUnitDeadEvent();
                    if (code == MultiBattleEventCode.PlayerUnitDirectDamageToTarget)
                        SendPlayerUnitDiretDamageEventToOthers(I(1), no.ToString(), ids, F(4), F(5), F(6), S(7), S(8));
                    else if (code == MultiBattleEventCode.PlayerUnitHealToTarget)
                        SendPlayerUnitHealEventToOthers(I(1), no.ToString(), ids, F(4), F(5), F(6), S(7), S(8));
                    else if (heal)
                        SendEnemyUnitHealEventToOthers(I(1), no.ToString(), ids, F(4), F(5), F(6), S(7), S(8));
                    else
                        SendEnemyUnitDiretDamageEventToOthers(I(1), no.ToString(), ids, F(4), F(5), F(6), S(7), S(8));
                }
                PlaySkillSe(S(8));
                break;
            }
            case MultiBattleEventCode.PlayerUnitDirectDamageToOthers:
            case MultiBattleEventCode.PlayerUnitHealToOthers:
            case MultiBattleEventCode.EnemyUnitDirectDamageToOthers:
            case MultiBattleEventCode.EnemyUnitHealToOthers:
            {
                Dictionary<int, int> hit = SplitIds(S(3)).ToDictionary(int.Parse, u => (int)F(4));
                foreach (int no in SplitIds(S(2)).Select(int.Parse))
                {
                    BaseController owner = code.ToString().StartsWith("Enemy") ? (BaseController)Enemy(no) : Player(no);
                    if (owner == null)
                        continue;
                    if (code == MultiBattleEventCode.PlayerUnitHealToOthers || code == MultiBattleEventCode.EnemyUnitHealToOthers)
                        owner.GetIndividualUnitManager().MultiHealHp(hit);
                    else
                        owner.GetIndividualUnitManager().MultiProcessDamage(hit);
                }
                PlaySkillSe(S(8));
                break;
            }
            case MultiBattleEventCode.OpenSkillEnemyToAll:
                if (Enemy(I(1)) != null)
                    enemy.MultiOpenSkill();
                break;

            // Enemies, which the master moves.
            case MultiBattleEventCode.DeadEnemyToAll:
            case MultiBattleEventCode.DeadEnemyToOthers:
                if (Enemy(I(1)) != null)
                    enemy.MultiDie();
                break;
            case MultiBattleEventCode.EnemyReviveToAll:
            case MultiBattleEventCode.EnemyReviveToOthers:
                if (battle != null && GetDeadMultiEnemyController(I(2)) != null)
                    GetDeadMultiEnemyController(I(2)).MultiRevive(P(3, 4));
                break;
            case MultiBattleEventCode.HeartMachineBuildCompleteToMaster:
                SendHeartMachineBuildCompleteEventToOthers(I(1), I(2), I(3));
                goto case MultiBattleEventCode.HeartMachineBuildCompleteToOthers;
            case MultiBattleEventCode.HeartMachineBuildCompleteToOthers:
                if (battle != null)
                    HeartMachines((BattleSide)I(3)).GetHeartMachineController(I(2)).MultiBuildComplete();
                break;
            case MultiBattleEventCode.HeartMachineDestroyToMaster:
                SendHeartMachineDestroyEventToOthers(I(1), I(2), I(3));
                goto case MultiBattleEventCode.HeartMachineDestroyToOthers;
            case MultiBattleEventCode.HeartMachineDestroyToOthers:
                if (battle != null)
                    HeartMachines((BattleSide)I(3)).GetHeartMachineController(I(2)).MultiDestroy();
                break;

            // Enemies' moves and attacks, which the master decides: the others follow from the enemy's place there.
            case MultiBattleEventCode.TrailPlayerToOthers:
                if (Enemy(I(2)) != null)
                {
                    SyncSenderGridPosition(I(2), F(6), F(7), BaseController.GameSide.Enemy);
                    enemy.DoMoveToTargetPlayerCharacter(I(3), P(4, 5), true);
                }
                break;
            case MultiBattleEventCode.MoveToStrayHeartToOthers:
            case MultiBattleEventCode.MoveToPlayerCastleToOthers:
            case MultiBattleEventCode.MoveToPlayerHeartMachineToOthers:
            case MultiBattleEventCode.EnemyMoveToTargetPatrolPointToOthers:
            case MultiBattleEventCode.EnemyMoveToTargetStartGridToOthers:
            case MultiBattleEventCode.EnemyMoveToTargetCharacterForDefenceToOthers:
                if (Enemy(I(2)) != null)
                {
                    SyncSenderGridPosition(I(2), F(5), F(6), BaseController.GameSide.Enemy);
                    enemy.DoMoveToTarget(P(3, 4), true);
                }
                break;
            case MultiBattleEventCode.AttackPlayerToOthers:
                if (Enemy(I(2)) != null)
                    enemy.DoAttackTargetPlayerCharacter(I(3));
                break;
            case MultiBattleEventCode.AttackPlayerCastleToOthers:
                if (Enemy(I(2)) != null)
                    enemy.DoAttackTargetPlayerCastle();
                break;
            case MultiBattleEventCode.AttackPlayerHeartMachineToOthers:
                if (Enemy(I(2)) != null)
                    enemy.DoAttackTargetPlayerHeartMachine(I(3));
                break;
            // The master alone keeps the enemies' hearts (HeartMachineController.GainHeart) and has paid for the build.
            case MultiBattleEventCode.EnemyBuildStrayHeartToOthers:
                if (Enemy(I(1)) != null)
                {
                    SyncSenderGridPosition(I(1), F(5), F(6), BaseController.GameSide.Enemy);
                    enemy.DoBuildTargetHeart(P(3, 4), true);
                }
                break;
            case MultiBattleEventCode.EnemyStateToIdleFromSyncWaitToOthers:
                if (Enemy(I(2)) != null)
                    enemy.ChangeStateToIdleFromSyncWait();
                break;

            // Damage: what hits an enemy, its castle or its heart machines goes to the master, which applies it, hands it
            // on to the others and ends an enemy it kills; the enemies' hits on the players' side come from the master.
            case MultiBattleEventCode.DamageEnemyToMaster:
            case MultiBattleEventCode.UnitDamageEnemyToMaster:
                if (Enemy(I(2)) != null)
                {
                    BaseController.DamageInfoBean bean = DamageBean(I(1), I(3), S(4), S(5));
                    if (code == MultiBattleEventCode.DamageEnemyToMaster)
                        SendDamageEnemyEventToOthers(I(1), I(2), bean);
                    else
                        SendUnitDamageEnemyEventToOthers(I(1), I(2), bean);
                    if (enemy.MultiDamageProc(bean))
                    {
                        enemy.MultiDie();
                        SendDeadEnemyEventToOthers(I(2));
                    }
                }
                break;
            case MultiBattleEventCode.DamageEnemyToOthers:
            case MultiBattleEventCode.UnitDamageEnemyToOthers:
                if (Enemy(I(2)) != null)
                    enemy.MultiDamageProc(DamageBean(I(1), I(3), S(4), S(5)));
                break;
            case MultiBattleEventCode.GetDamageMod:
                if (Player(I(1)) != null)
                {
                    player.MultiUnitDamage(DamageBean(I(2), I(3), S(4), S(5)).UnitDamage);
                    player.MultiCharaDamage(I(3));
                }
                break;
            case MultiBattleEventCode.DamageEnemyCastleToMaster:
                SendDamageEnemyCastleEventToOthers(I(1), I(2));
                goto case MultiBattleEventCode.DamageEnemyCastleToOthers;
            case MultiBattleEventCode.UnitDamageEnemyCastleToMaster:
                SendUnitDamageEnemyCastleEventToOthers(I(1), I(2));
                goto case MultiBattleEventCode.DamageEnemyCastleToOthers;
            case MultiBattleEventCode.DamageEnemyCastleToOthers:
            case MultiBattleEventCode.UnitDamageEnemyCastleToOthers:
                if (battle != null)
                    battle.Get<CastleManager>().GetCastleController(BattleSide.Enemys).Damage(I(2));
                break;
            case MultiBattleEventCode.DamagePlayerCastleToAll:
                if (Enemy(I(2)) != null)
                    enemy.MultiPlayerCastleDamage(I(3));
                break;
            case MultiBattleEventCode.UnitDamagePlayerCastleToMaster:
                SendUnitDamagePlayerCastleEventToAll(I(1), I(2));
                break;
            case MultiBattleEventCode.UnitDamagePlayerCastleToAll:
                if (battle != null)
                    battle.Get<CastleManager>().GetCastleController(BattleSide.Player).Damage(I(2));
                break;
            case MultiBattleEventCode.DamageEnemyHeartMachineToMaster:
                SendDamageEnemyHeartMachineEventToOthers(I(1), I(2), I(3));
                goto case MultiBattleEventCode.DamageEnemyHeartMachineToOthers;
            case MultiBattleEventCode.UnitDamageEnemyHeartMachineToMaster:
                SendUnitDamageEnemyHeartMachineEventToOthers(I(1), I(2), I(3));
                goto case MultiBattleEventCode.DamageEnemyHeartMachineToOthers;
            case MultiBattleEventCode.DamageEnemyHeartMachineToOthers:
            case MultiBattleEventCode.UnitDamageEnemyHeartMachineToOthers:
                if (battle != null && HeartMachines(BattleSide.Enemys).GetHeartMachineController(I(2)) != null)
                    HeartMachines(BattleSide.Enemys).GetHeartMachineController(I(2)).Damage(I(3), I(1));
                break;
            case MultiBattleEventCode.DamagePlayerHeartMachineToMaster:
                SendDamagePlayerHeartMachineEventToAll(I(1), I(2), I(3), I(4));
                break;
            case MultiBattleEventCode.DamagePlayerHeartMachineToAll:
                if (Enemy(I(2)) != null)
                    enemy.MultiPlayerHeartMachineDamage(I(3), I(4));
                break;
            case MultiBattleEventCode.UnitDamagePlayerHeartMachineToMaster:
                SendUnitDamagePlayerHeartMachineEventToAll(I(1), I(2), I(3));
                break;
            case MultiBattleEventCode.UnitDamagePlayerHeartMachineToAll:
                if (battle != null && HeartMachines(BattleSide.Player).GetHeartMachineController(I(2)) != null)
                    HeartMachines(BattleSide.Player).GetHeartMachineController(I(2)).Damage(I(3), I(1));
                break;

            // Hearts and messages.
            case MultiBattleEventCode.GainPlayerHeartToMaster:
                SendGainPlayerHeartEventToOthers(I(1), I(2));
                goto case MultiBattleEventCode.GainPlayerHeartToOthers;
            case MultiBattleEventCode.GainPlayerHeartToOthers:
                if (battle != null)
                    battle.Get<PlayerHeartManager>().PlusHeart(I(2));
                break;
            case MultiBattleEventCode.OpenSkillToAll:
                if (Player(I(1)) != null)
                    player.MultiOpenSkill(SplitIds(S(2)).Select(int.Parse).ToList(), (SkillTarget)I(3));
                break;
            case MultiBattleEventCode.SyncHeartNumToAll:
            case MultiBattleEventCode.SyncHeartNumToOthers:
                if (battle != null)
                    UpdatePlayerHeartNum(senderId, I(1));
                break;
            case MultiBattleEventCode.StrategyMessage:
                if (battle != null)
                    battle.Get<MultiBattleMessageManager>().AddStrategyMessage(I(1), I(2), false);
                break;

            // Heart gifts (target, sender, hearts), Pandora boxes, heart gains and the summon count: the master moves a gift
            // (the sender pays, the target gains and sends back what it cannot hold) and lets a box open once at a time.
            case MultiBattleEventCode.SendHeartToMaster:
                SendSendHeartToAll(I(1), I(2), I(3));
                SendReceiveHeartToAll(I(1), I(2), I(3));
                break;
            case MultiBattleEventCode.SendBackPlusHeartToMaster:
                SendReceiveHeartToAll(I(2), I(1), I(3));
                break;
            case MultiBattleEventCode.SendHeartToAll:
                if (battle != null && I(2) == GetID())
                {
                    m_SendingHeart = false;
                    battle.Get<PlayerHeartManager>().MinusHeart(I(3));
                }
                else if (battle != null)
                    UpdatePlayerHeartNum(I(2), GetPlayerHeartNum(I(2)) - I(3), true);
                break;
            case MultiBattleEventCode.ReceiveHeartToAll:
                if (battle != null && I(1) == GetID())
                {
                    PlayerHeartManager hearts = battle.Get<PlayerHeartManager>();
                    int room = hearts.GetMaxHeart() - hearts.GetCurrentHeart();
                    hearts.PlusHeart(I(3));
                    ShakeMyHeartIcon(true);
                    if (I(3) > room)
                        SendBackPlusHeartEventToMaster(I(1), I(2), I(3) - room);
                }
                else if (battle != null)
                    UpdatePlayerHeartNum(I(1), GetPlayerHeartNum(I(1)) + I(3), true);
                break;
            case MultiBattleEventCode.OpenPandoraBoxToMaster:
                if (battle != null && battle.Get<PandoraBoxManager>().IsExists(I(2)) && battle.Get<PandoraBoxManager>().IsCanOpen(I(2)))
                    SendOpenPandoraBoxEventToAll(I(1), I(2), battle.Get<PandoraBoxManager>().GetPandoraBoxExpectedGrade(I(2)), F(3), F(4));
                break;
            case MultiBattleEventCode.OpenPandoraBoxToAll:
                if (Player(I(1)) != null)
                {
                    SyncSenderGridPosition(I(1), F(4), F(5), BaseController.GameSide.Player);
                    player.MultiOpenPandoraBox(I(1), I(2), I(3));
                }
                break;
            case MultiBattleEventCode.CancelOpenPandoraBoxToMaster:
                SendCancelOpenPandoraBoxToAll(I(1), I(2), F(3), F(4));
                break;
            case MultiBattleEventCode.CancelOpenPandoraBoxToMasterForOther:
                SendCancelOpenPandoraBoxToTarget(GetPlayerIdExceptArg(senderId), I(1), I(2), F(3), F(4));
                break;
            case MultiBattleEventCode.CancelOpenPandoraBoxToAll:
            case MultiBattleEventCode.CancelOpenPandoraBoxToTarget:
                if (Player(I(1)) != null)
                    player.MultiCancelOpenPandoraBox(I(2));
                else if (battle != null && GetDeadMultiPlayerController(I(1)) != null)
                    GetDeadMultiPlayerController(I(1)).MultiCancelOpenPandoraBoxAfterDie(I(2));
                break;
            case MultiBattleEventCode.CompleteMakePandoraBoxToMaster:
                completeMakePandoraPlayers[senderId] = true;
                break;
            case MultiBattleEventCode.GainPlayerHeartToAll:
                PlusLocalPlayerHeart(I(1));
                break;
            case MultiBattleEventCode.GainEnemyHeartToAll:
                if (battle != null)
                    battle.Get<EnemyHeartManager>().PlusHeart(I(1));
                break;
            case MultiBattleEventCode.GainEnemyHeartToOthers:
                if (battle != null)
                    battle.Get<EnemyHeartManager>().PlusHeart(I(2));
                break;
            case MultiBattleEventCode.SyncSummonNum:
                if (battle != null && ScreenBattle != null)
                    ScreenBattle.UpdateUnitNum(I(2));
                break;

            // The end: the master decides it and tells the others.
            case MultiBattleEventCode.FinishCastleToOthers:
                if (battle != null)
                    battle.Get<CastleManager>().GetCastleController((BattleSide)I(1)).ProcFinish((BattleSide)I(1), F(2));
                break;
            case MultiBattleEventCode.CheckmateWinToAll:
                if (battle != null)
                {
                    StaticGameVarbs.SetClearTime(F(1));
                    battle.Get<EnemyManager>().MultiLoseProc();
                }
                break;
            case MultiBattleEventCode.CheckmateLoseToAll:
                if (battle != null)
                    battle.Get<PlayerManager>().MultiLoseProc();
                break;
            case MultiBattleEventCode.SendGuestLoseToMaster:
                loseGuestPhotonIdList.Add(senderId);
                break;
            case MultiBattleEventCode.SendCompleteContinueProcToMaster:
                completeContinuePhotonIdList.Add(senderId);
                break;
            case MultiBattleEventCode.SendGameRestartToAll:
                if (battle != null)
                    battle.Get<MultiContinueManager>().BattleRestart(GetMyMinPlayerNo());
                break;
            case MultiBattleEventCode.SendGiveUpToOthers:
                if (battle != null)
                    battle.MultiLoseSelectGiveUp();
                break;

            // The PvP server's messages (it is the master, actor 0): the battle's data, the result, the rematch choices, errors.
            case MultiBattleEventCode.BeginBattleParameter:
                PvP.StaticStatus.ResponderFromPhotonServer(S(1));
                break;
            case MultiBattleEventCode.PvpGameResult:
                PvP.StaticStatus.ResultDataParser(S(1));
                break;
            case MultiBattleEventCode.PvpRematchSelected:
                PvP.StaticStatus.ResponderRematchInfo(param);
                break;
            case MultiBattleEventCode.ServerError:
            case MultiBattleEventCode.ServerApiError:
                if (battle != null)
                    battle.AnnouncePvPServerError(S(1));
                else
                    PvP.StaticStatus.ResponderFromPhotonServer(null);
                break;
            default:
                break;
        }
    }

    // The senderId-slot pairs the master sends ("1-0,2-1"): each player's data as its room properties hold it, shown
    // at its slot.
    private void ProcJoinUserInfo(string senderIds, SceneBase scene)
    {
        joinUserDataList.Clear();
        foreach (string pair in SplitIds(senderIds))
        {
            string[] idSlot = pair.Split('-');
            int senderId = int.Parse(idSlot[0]);
            int slot = int.Parse(idSlot[1]);
            SetSenderIdToSlot(slot, senderId);
            MultiSendData data = GetPlayerData(senderId);
            for (int i = 0; i < data.Characters.Count; i++)
            {
                data.Characters[i].ShowIndex = slot;
            }
            joinUserDataList.Add(data);
        }
        if (scene is SceneMultiRoomLastConfirmation)
            ((SceneMultiRoomLastConfirmation)scene).SyncJoinUserInfo(joinUserDataList);
        else if (scene is ScenePvPOpponentConfirm)
            ((ScenePvPOpponentConfirm)scene).SyncJoinUserInfo(joinUserDataList);
    }

    // The damage the senders pack: the character's, and each unit's as "id,id" and "value,value".
    private BaseController.DamageInfoBean DamageBean(int fromNo, int characterDamage, string unitIds, string unitValues)
    {
        BaseController.DamageInfoBean bean = new BaseController.DamageInfoBean { FromNo = fromNo, CharacterDamage = characterDamage, UnitDamage = new Dictionary<int, int>() };
        string[] ids = SplitIds(unitIds);
        string[] values = SplitIds(unitValues);
        for (int i = 0; i < ids.Length; i++)
            bean.UnitDamage[int.Parse(ids[i])] = int.Parse(values[i]);
        return bean;
    }

    private HeartMachineManager HeartMachines(BattleSide side)
    {
        if (side == BattleSide.Player)
            return Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartMachineManager>();
        return Toolbox.Get<SceneManager>().CurrentScene.Get<EnemysHeartMachineManager>();
    }

    private void OnMasterServerEventHandler(Dictionary<byte, object> contentTable)
    {
        byte eventCode = (byte)contentTable[(byte)0];

        // Only master-server event code 0x02 is handled; other codes are ignored.
        if (eventCode == 0x02)
        {
            Debug.Log(string.Format("!!!RaiseEvent OnMasterServerEventHandler"));
            string playerList = contentTable[(byte)1].ToString();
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
        List<int> otherSlotList = GetPlayerSlotIndexList(senderId);
        for (int i = 0; i < otherSlotList.Count; i++)
        {
            ScreenBattle.ExpandPlayerIcon(otherSlotList[i]);
        }
    }

    public void ExpandOtherPlayerIcon()
    {
        for (int i = 0; i < playersPhotonId.Length; i++)
        {
            // Expands every icon index except those holding this client's own Photon id.
            if (playersPhotonId[i] == GetID())
            {
                continue;
            }
            ScreenBattle.ExpandPlayerIcon(i);
        }
    }
}
