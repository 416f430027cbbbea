/*
 * Reads player, host and quest data out of Photon room custom properties, and packs multiplayer
 * battle events into hashtables that are raised to other clients. The Get readers build keys with
 * MakePlayerDataKey, MakePlayerCharacterDataKey and MakeQuestDataKey, and they pass those keys
 * through thin wrappers to MultiBattleSharedLogic, where the value conversion lives. Heart setup
 * depends on senderIdSlot, playersPhotonId and disconnectedUserListForContinue already being
 * filled. It fills syncPlayerHeartNumDict and playerNumDict, and GetPlusHeartNumRatio later reads
 * playerNumDict. Each named send helper builds a readable log with PhotonSendLog and then hands
 * its arguments to one of the two SendEvent overloads, which fix the positional payload layout
 * that receivers decode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;

//コ・オプ用通信マネージャー
public partial class PhotonManager
{
	/// <summary>
	/// 指定したphotonIDのプレイヤーのマルチ用データを取得する
	/// </summary>
	public MultiSendData GetPlayerData(int photonId)
	{
		// Reads the room this client has joined, so it only works while in a room. GetHostData and
		// GetQuestData take a RoomInfo instead, so they can be given any listed room.
		var customProps = PhotonNetwork.room.customProperties;

		// The player-level fields use photonId as the player key, except MapMasterID. MapMasterID
		// is always read from player key 1, which is the same key GetHostData reads the host from.
		var multiSendData = new MultiSendData()
		{
			UserID = GetCustomPropStringValue( customProps , MakePlayerDataKey( photonId , PlayerDataKeyEnum.UserID ) ),
			UserName = GetCustomPropStringValue( customProps , MakePlayerDataKey( photonId , PlayerDataKeyEnum.UserName ) ),
			UserLevel = GetCustomPropIntValue( customProps , MakePlayerDataKey( photonId , PlayerDataKeyEnum.UserLevel ) ),
			UserNiceCount = GetCustomPropIntValue( customProps , MakePlayerDataKey( photonId , PlayerDataKeyEnum.UserNiceCount ) ),
			ClassRank = GetCustomPropIntValue( customProps , MakePlayerDataKey( photonId , PlayerDataKeyEnum.ClassRank ) ),
			MapMasterID = GetCustomPropIntValue( customProps , MakePlayerDataKey( 1 , PlayerDataKeyEnum.MapMasterId ) )
		};

		// A new list is created on each call, so callers never share one character list between
		// results.
		multiSendData.Characters = new List<MultiCharacterData>();
		// Character slots are 1-based in the keys, so loop index i maps to position i+1. If
		// maxCharacterNum were 3, the positions read would be 1, 2 and 3.
		for( var i=0;i<maxCharacterNum;i++ )
		{
			var position = i + 1;
			
			var id = GetCustomPropIntValue( customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.ID ) );
			// A slot whose ID reads as 0 is skipped rather than added, so the returned list holds
			// only filled slots and can be shorter than maxCharacterNum. For example, IDs 12, 0, 7
			// give a two-entry list, and list indexes then no longer match slot positions.
			if( id == 0 ){
				
				continue;
			}

			multiSendData.Characters.Add( new MultiCharacterData()
			{
				Id				= id ,
				Name			= GetCustomPropStringValue(	customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.Name ) ) ,
				Level			= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.Level ) ) ,
				Luck			= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.Luck ) ) ,
				LuckMax			= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.LuckMax ) ) ,
				WLevel			= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.WLevel ) ) ,
				WRarity			= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.WRarity ) ) ,
				WEvoRank		= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.WEvoRank ) ) ,
				CLevel			= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.CLevel ) ) ,
				CRarity			= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.CRarity ) ) ,
				CEvoRank		= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.CEvoRank ) ) ,
				HeadModelId		= GetCustomPropStringValue(	customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.HeadModelId ) ) ,
				BodyModelId		= GetCustomPropStringValue(	customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.BodyModelId ) ) ,
				WeaponModelId	= GetCustomPropStringValue(	customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.WeaponModelId ) ) ,
				UnitModelId		= GetCustomPropStringValue(	customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.UnitModelId ) ) ,
				Hp				= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.Hp ) ) ,
				Attack			= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.Attack ) ) ,
				Defense			= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.Defense ) ) ,
				WeaponAttackType	= GetCustomPropStringValue(	customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.WeaponAttackType ) ) ,
				Ability			= GetCustomPropStringValue(	customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.Ability ) ) ,
				SkillName		= GetCustomPropStringValue(	customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.SkillName ) ) ,
				ParentUserId	= GetCustomPropStringValue(	customProps , MakePlayerCharacterDataKey( photonId , position , PlayerCharacterDataKeyEnum.ParentUserID ) )
			} );
		}

		return multiSendData;
	}

	/// <summary>
	/// 部屋の所有者のキャラ「以外」のプロパティおよび部屋名を取得する
	/// </summary>
	public MultiSendData GetHostData( RoomInfo room )
	{
		var customProps = room.customProperties;

		// The host's UserID under player key 1 is the presence check. If the room carries no host
		// data, null is returned, and callers must handle that case instead of receiving a
		// half-filled object.
		if( !customProps.ContainsKey( MakePlayerDataKey( 1 , PlayerDataKeyEnum.UserID ) ) )
		{
			return null;
		}

		// Unlike GetPlayerData, this fills RoomName and leaves Characters unset. Host characters
		// are read one slot at a time with GetHostCharaData.
		return new MultiSendData()
		{
			UserID = GetCustomPropStringValue( customProps , MakePlayerDataKey( 1 , PlayerDataKeyEnum.UserID ) ),
			UserName = GetCustomPropStringValue( customProps , MakePlayerDataKey( 1 , PlayerDataKeyEnum.UserName ) ),
			UserLevel = GetCustomPropIntValue( customProps , MakePlayerDataKey( 1 , PlayerDataKeyEnum.UserLevel ) ),
			UserNiceCount = GetCustomPropIntValue( customProps , MakePlayerDataKey( 1 , PlayerDataKeyEnum.UserNiceCount ) ),
			RoomName = GetCustomPropStringValue( customProps , MakePlayerDataKey( 1 , PlayerDataKeyEnum.RoomName ) ),
			ClassRank = GetCustomPropIntValue( customProps , MakePlayerDataKey( 1 , PlayerDataKeyEnum.ClassRank ) ),
			MapMasterID = GetCustomPropIntValue( customProps , MakePlayerDataKey( 1 , PlayerDataKeyEnum.MapMasterId ) )
		};
	}

	/// <summary>
	/// マルチで選択したときに渡すクエストデータを取得する
	/// </summary>
	public StageQuestData GetQuestData(RoomInfo room)
	{
		var customProps = room.customProperties;
		// The Age key is the only presence check. Once it exists, the other quest keys are read
		// without checks, and each gets whatever MultiBattleSharedLogic returns for a missing key.
		if (!customProps.ContainsKey(MakeQuestDataKey(QuestDataKeyEnum.Age)))
		{
			return null;
		}

		// Age and Difficulty are stored as plain ints and cast back to their enums below. The cast
		// does not verify that the number is a defined member of AgeType or QuestDifficulty.
		int age = GetCustomPropIntValue(customProps, MakeQuestDataKey(QuestDataKeyEnum.Age));
		int difficulty = GetCustomPropIntValue(customProps, MakeQuestDataKey(QuestDataKeyEnum.Difficulty));
		// The event flag is stored as an int, and only the value 1 yields fEvent true, so stored
		// values such as 0 or 2 both read as false.
		int isEvent = GetCustomPropIntValue(customProps, MakeQuestDataKey(QuestDataKeyEnum.IsEvent));

		return new StageQuestData()
		{
			Age = (AgeType)age,
			StageId = GetCustomPropIntValue(customProps, MakeQuestDataKey(QuestDataKeyEnum.StageId)),
			QuestId = GetCustomPropIntValue(customProps, MakeQuestDataKey(QuestDataKeyEnum.QuestId)),
			Title = GetCustomPropStringValue(customProps, MakeQuestDataKey(QuestDataKeyEnum.Title)),
			Difficulty = (QuestDifficulty)difficulty,
			StageName = GetCustomPropStringValue(customProps, MakeQuestDataKey(QuestDataKeyEnum.StageName)),
			MapId = GetCustomPropStringValue(customProps, MakeQuestDataKey(QuestDataKeyEnum.MapId)),
			fEvent = isEvent == 1
		};
	}

	/// <summary>
	/// パンドラの箱を共有プロパティから取得する
	/// </summary>
	public List<PandoraBoxData> GetPandoraBoxData()
	{
		// Always reads the joined room's properties, and leaves parsing of the box list to
		// MultiBattleSharedLogic.
		return MultiBattleSharedLogic.GetPandoraBoxData( PhotonNetwork.room.customProperties );
	}

	/// <summary>
	/// Returns the box grid point, which MultiBattleSharedLogic parses from the joined room's
	/// properties.
	/// </summary>
	public Point GetPandoraBoxGrid()
	{
		return MultiBattleSharedLogic.GetPandoraBoxGrid( PhotonNetwork.room.customProperties );
	}

	/// <summary>
	/// ドロップアイテム一覧を共有プロパティから取得する
	/// </summary>
	public Dictionary<int, int> GetItemBoxData(BattleData battleData)
	{
		// battleData is passed unchanged to the shared parser, which combines it with the room
		// properties to build the int-to-int drop dictionary.
		return MultiBattleSharedLogic.GetItemBoxData( battleData , PhotonNetwork.room.customProperties );
	}

	//部屋につけられたホストのキャラデータを取得
	public MultiCharacterData GetHostCharaData(RoomInfo room , int no=1)
	{
		var customProps = room.customProperties;

        // no selects the host character slot, 1-based like GetPlayerData's positions. If that
        // slot's ID key is absent the method returns null, which is how callers detect an empty
        // slot. Only presence is checked, so unlike GetPlayerData, a slot stored with ID 0 still
        // returns an object.
        if (!customProps.ContainsKey(MakePlayerCharacterDataKey(1, no, PlayerCharacterDataKeyEnum.ID)))
        {
            return null;
        }
        return new MultiCharacterData()
		{
			Id			= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.ID))	,
			Name		= GetCustomPropStringValue(	customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.Name))	,
			Level		= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.Level) )	,
			Luck		= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.Luck)	),
			LuckMax		= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.LuckMax) )	,
			WLevel		= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.WLevel) )	,
			WRarity		= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.WRarity) )	,
			WEvoRank	= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.WEvoRank))	,
			CLevel		= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.CLevel) )	,
			CRarity		= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.CRarity) )	,
			CEvoRank	= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.CEvoRank) )	,
			HeadModelId	= GetCustomPropStringValue(	customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.HeadModelId))	,
			BodyModelId		= GetCustomPropStringValue(	customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.BodyModelId))	,
			WeaponModelId	= GetCustomPropStringValue(	customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.WeaponModelId))	,
			UnitModelId		= GetCustomPropStringValue(	customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.UnitModelId))	,
			Hp				= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.Hp) )			,
			Attack			= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.Attack))	,
			Defense			= GetCustomPropIntValue(		customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.Defense))	,
			WeaponAttackType	= GetCustomPropStringValue(	customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.WeaponAttackType ))	,
			Ability						= GetCustomPropStringValue( customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.Ability ))	,
            SkillName                   = GetCustomPropStringValue(customProps, MakePlayerCharacterDataKey(1, no, PlayerCharacterDataKeyEnum.SkillName)),
			ParentUserId	= GetCustomPropStringValue(	customProps , MakePlayerCharacterDataKey( 1 , no , PlayerCharacterDataKeyEnum.ParentUserID ))	
		};
	}

	//StringプロパティValue取得
	public string GetCustomPropStringValue( ExitGames.Client.Photon.Hashtable customProp , string key )
	{
		// These three wrappers only forward to MultiBattleSharedLogic. Missing-key and conversion
		// behaviour is therefore decided there, and it is shared with the box and item readers
		// above.
		return MultiBattleSharedLogic.GetCustomPropStringValue( customProp , key );
	}
	//intプロパティValue取得
	public int GetCustomPropIntValue(ExitGames.Client.Photon.Hashtable customProp , string key)
	{
		return MultiBattleSharedLogic.GetCustomPropIntValue( customProp , key );
	}

	//floatプロパティValue取得
	public float GetCustomPropFloatValue(ExitGames.Client.Photon.Hashtable customProp , string key)
	{
		return MultiBattleSharedLogic.GetCustomPropFloatValue( customProp , key );
	}

	//プレイヤー数取得
	public int GetPlayerNum()
	{
		// Counts the players Photon currently lists for the room, and that list includes this
		// client.
		return PhotonNetwork.playerList.Length;
	}

	//状態取得
	public PeerState GetState()
	{
		return PhotonNetwork.connectionStateDetailed;
	}

	//プレイヤーリスト取得
	public PhotonPlayer[] GetPlayerList()
	{
		// Returns Photon's player array itself, so SetPlayerPhotonKey sees the same players that
		// GetPlayerNum counts.
		return PhotonNetwork.playerList;
	}

	//送信元IDリスト取得
	public int[] GetValidSenderIdList()
	{
		// The array is sized by GetValidSenderIdNum, which must equal the number of positive
		// entries in senderIdSlot. Otherwise the fill below either runs past the array or leaves
		// trailing zeros.
		int[] validSenderIdList = new int[GetValidSenderIdNum()];
		int index = 0;
		for(int i = 0; i < senderIdSlot.Length; i++)
		{
			// Zero and negative slots count as empty, and positive IDs are copied in slot order,
			// so slots [4, 0, 2] give [4, 2].
			if(senderIdSlot[i] > 0)
			{
				validSenderIdList[index] = senderIdSlot[i];
				index++;
			}
		}
		return validSenderIdList;
	}

	//状態を示す文字列を取得
	public string GetStateString()
	{
		// Gives the enum member name of the detailed connection state as text.
		return GetState().ToString();
	}

	// <summary>
	// ハート減少速度の倍率を取得
	// </summary>
	public int GetPlusHeartNumRatio()
	{
		// playerNumDict is filled only by InitPlayerHeartNum, so this must run after that call.
		// The value is the number of times this client's ID appears in playersPhotonId.
		int num = playerNumDict[GetID()];
		return num;
	}

	//プレイヤーのハートリストの初期化
	public void InitPlayerHeartNum( int startNum )
	{
		// Every valid sender starts with startNum hearts. These entries are added with no presence
		// check, so the dictionary is expected not to hold these IDs yet.
		int[] senderIDList = GetValidSenderIdList();
		for (int i = 0; i < senderIDList.Length; i++)
		{
			syncPlayerHeartNumDict.Add(senderIDList[ i ], startNum);
		}

		//途中から参加したユーザー
		for(int i = 0; i < disconnectedUserListForContinue.Count; ++i)
		{
			// IDs kept in disconnectedUserListForContinue also get startNum, but only when not
			// already present, because such a user may also be among the valid senders added
			// above.
			int dropID = disconnectedUserListForContinue[ i ];			
			if(syncPlayerHeartNumDict.ContainsKey(dropID) == false)
			{
				syncPlayerHeartNumDict.Add(dropID, startNum);
			}
		}

		// The keys are copied to a list first, so the loop body can change syncPlayerHeartNumDict
		// through SetPlayerHeartNum and UpdatePlayerHeartNum without disturbing the enumeration.
		List<int> heartKeyList = new List<int>(syncPlayerHeartNumDict.Keys);
		foreach (int heartKey in heartKeyList)
		{
			//同じIDが存在するか確認する
			int playerNum = 0;
			// playerNum counts how often the key occurs in playersPhotonId. A key not found there
			// ends at 0, and a key found once ends at 1.
			for (int i = 0; i < playersPhotonId.Length; i++)
			{
				if( heartKey == playersPhotonId[ i ] )
				{
					playerNum++;
				}
			}

			// Only repeated IDs get extra hearts, and each extra occurrence adds startNum. With
			// startNum 3 and an ID listed three times, playerNum is 3, the set call receives 6,
			// the update call receives 3 + 6 = 9, and plusNum is 6.
			if (playerNum > 1)
			{
				SetPlayerHeartNum(heartKey, startNum * (playerNum - 1), false);
				UpdatePlayerHeartNum(heartKey, startNum + startNum * (playerNum - 1), false);

				int plusNum = startNum * (playerNum - 1);
				// The local heart display is raised by plusNum only when the repeated ID is this
				// client's own.
				if (heartKey == GetID())
				{
                    Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>().PlusHeart(plusNum);
				}
			}

			// A count is recorded for every heart key, including counts of 0 and 1, so
			// GetPlusHeartNumRatio finds an entry for any ID that got hearts here.
			playerNumDict.Add(heartKey, playerNum);
		}
	}

	//プレイヤーのキーリスト初期化
	public void SetPlayerPhotonKey()
	{
		// Appends the ID of every player in the current list to coopPlayersKeyList. This method
		// does not clear the list first, so a second call adds the IDs again.
		PhotonPlayer[] playerArray = GetPlayerList();
		foreach(PhotonPlayer player in playerArray)
		{
			int key = player.ID;
			coopPlayersKeyList.Add(key);
		}
	}

	//マルチコードにイベント名からコードへ変更し送信
	public void SendEvent( PhotonManager.MultiBattleEventCode code , PhotonManager.SendEventReceiver receiver , string traceCode , params object[] param)
	{
		//送信データの格納
		ExitGames.Client.Photon.Hashtable data = new ExitGames.Client.Photon.Hashtable();

		//メソッドコード登録
		data.Add((byte)0, (int)code);

		//デバックログ
		data.Add((byte)1, traceCode);

		//汎用コード登録
		for(int i = 0; i < param.Length; i++)
		{
			// Payload layout that receivers read by position: key 0 holds the event code as an
			// int, key 1 holds the trace string, and each param goes to key index+2 in call order.
			// With six params, they occupy keys 2 through 7.
			data.Add((byte)(i + 2) , param[i]);
		}
		// In PvP an event ends with its sender's side, its own units being Player; the receiver's flip reads it.
		if (m_ManagePlayType == PlayType.MultiPvp)
		{
			// The side marker goes directly after the last param, for example at key 8 when there
			// are six params. Receivers therefore need each event's param count to find it.
			data.Add((byte)(param.Length + 2), (int)BattleSide.Player);
		}

		//使用者決定
		RaiseEventOptions options = new RaiseEventOptions();
		// GetReceiverGroup maps the SendEventReceiver value to Photon's receiver setting. The
		// event is then raised with event code 1 and reliable delivery, and every event built here
		// shares that one code and is told apart by key 0.
		options.Receivers = GetReceiverGroup(receiver);

		//送信
		PhotonNetwork.RaiseEvent(1, data, true, options);
	}

	/// <summary>
	/// Uses the same payload layout as the overload above, including the PvP side marker, but
	/// delivers to the listed actor numbers through TargetActors instead of a receiver group.
	/// </summary>
	public void SendEvent( PhotonManager.MultiBattleEventCode code , int[] target , string traceCode , params object[] param)
	{
		//送信データの格納
		ExitGames.Client.Photon.Hashtable data = new ExitGames.Client.Photon.Hashtable();

		//メソッドコード登録
		data.Add((byte)0, (int)code);

		//デバックログ
		data.Add((byte)1, traceCode);

		//汎用コード登録
		for(int i = 0; i < param.Length; i++)
		{
			data.Add((byte)(i + 2), param[i]);
		}
		if (m_ManagePlayType == PlayType.MultiPvp)
		{
			data.Add((byte)(param.Length + 2), (int)BattleSide.Player);
		}

		//使用者決定
		RaiseEventOptions options = new RaiseEventOptions();
		options.TargetActors = target;

		//送信
		PhotonNetwork.RaiseEvent(1 , data , true , options);
	}

	// ギブアップ処理を他のユーザーに送信
	public void SendGiveUpEventToOthers(int fromNo)
	{
		// 処理内容
		string contentLog = "送信元ID:" + fromNo;
		// Each helper from here on first builds a debug string with PhotonSendLog from the code,
		// the target and a readable summary. That string travels as key 1, and the order of
		// arguments after it is the order receivers decode.
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.SendGiveUpToOthers, PhotonManager.SendEventReceiver.Others, contentLog, "ギブアップイベントを送信しました。");

		SendEvent(
			PhotonManager.MultiBattleEventCode.SendGiveUpToOthers,
			PhotonManager.SendEventReceiver.Others,
			debugLog,
			fromNo);
	}
	
	// ギブアップの処理を接続している部屋主に送信
	public void SendGuestLoseEventToMaster(int fromNo)
	{
		// 処理内容
		string contentLog = "送信元ID:" + fromNo;		
		// Goes only to the room master, while the give-up event above goes to everyone else. Both
		// events carry just the sender number.
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.SendGuestLoseToMaster, PhotonManager.SendEventReceiver.Master, contentLog, "ゲーム敗北イベントを送信しました。");

		SendEvent(
			PhotonManager.MultiBattleEventCode.SendGuestLoseToMaster,
			PhotonManager.SendEventReceiver.Master,
			debugLog,
			fromNo);
	}
	
	// コンテニューの処理を他ユーザーに送信
	public void SendContinueEventToOthers(int fromNo, string dropIds, int castleHp)
	{
		// 処理内容
		string contentLog = "送信元ID:" + fromNo + " ドロップID群:" + dropIds + " 残り敵城HP:" + castleHp;		
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.SendContinueToOthers, PhotonManager.SendEventReceiver.Others, contentLog, "コンテニューイベントを送信しました。");
		
		// Keys 2, 3 and 4 hold fromNo, the dropIds string and castleHp, in that order.
		SendEvent(
			PhotonManager.MultiBattleEventCode.SendContinueToOthers,
			PhotonManager.SendEventReceiver.Others,
			debugLog,
			fromNo,
			dropIds,
			castleHp);
	}
	
	// コンテニュー処理を完了したことを部屋主に送信
	public void SendCompleteContinueProcEventToMaster(int fromNo)
	{
		// 処理内容
		string contentLog = "送信元ID:" + fromNo;		
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.SendCompleteContinueProcToMaster, PhotonManager.SendEventReceiver.Master, contentLog, "コンテニュー処理完了イベントを送信しました。");
		
		SendEvent(
			PhotonManager.MultiBattleEventCode.SendCompleteContinueProcToMaster,
			PhotonManager.SendEventReceiver.Master,
			debugLog,
			fromNo);
	}
	
	// コンテニューに伴うゲーム再開処理を全ユーザーに送信
	public void SendGameRestartToAll(int fromNo)
	{
		// 処理内容
		string contentLog = "送信元ID:" + fromNo;		
		// Broadcasts to All, with the sender number as the only parameter.
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.SendGameRestartToAll, PhotonManager.SendEventReceiver.All, contentLog, "コンテニューによるゲーム再開イベントを送信しました。");
		
		SendEvent(
			PhotonManager.MultiBattleEventCode.SendGameRestartToAll,
			PhotonManager.SendEventReceiver.All,
			debugLog,
			fromNo);
	}
	
	//自分以外にバトル開始ボタン押下イベント送信
	//param pattern : 敵構成パターンNo
	public void SendPushBattleStartEventToOthers(int pattern , string senderIds )
	{
		//処理内容
		string contentLog = "攻撃パターンNo:" + pattern + " 参加者PhotonID:" + senderIds;
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.PushBattleStart , PhotonManager.SendEventReceiver.Others , contentLog , "バトル開始ボタン押下イベントを送信しました。");

		// pattern goes at key 2, and the comma-separated senderIds string goes at key 3.
		SendEvent(
			PhotonManager.MultiBattleEventCode.PushBattleStart , 
			PhotonManager.SendEventReceiver.Others , 
			debugLog ,
			pattern , 
			senderIds );
	}

	//特定プレイヤーにバトル開始ボタン押下イベント送信
	public void SendPushBattleStartEventToTarget( int pattern , string senderIds )
	{
		// senderIds must be comma-separated integers, so "1,3,4" becomes [1, 3, 4]. int.Parse
		// throws a FormatException on an empty piece, so a trailing comma or an empty string fails
		// before anything is stored or sent.
		string[] senderArr = senderIds.Split(',');
		int[] senderIdsInt = new int[senderArr.Length];
		for(int i = 0 ; i < senderArr.Length ; i++){
			int senderId = int.Parse(senderArr[i]);
			senderIdsInt[i] = senderId;
		}
		// As a side effect, joinedPlayers is replaced with the parsed IDs before the event goes
		// out.
		this.joinedPlayers = new List<int>(senderIdsInt);

		//処理内容
		string contentLog = "攻撃パターンNo:" + pattern + " 参加者PhotonID:" + senderIds;
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.PushBattleStartToTarget , senderIdsInt , contentLog , "バトル開始ボタン押下イベントを送信しました。");

		// The parsed array selects the receiving actors, and the original string is still sent as
		// a parameter at key 3.
		SendEvent(
			PhotonManager.MultiBattleEventCode.PushBattleStartToTarget , 
			senderIdsInt , 
			debugLog ,
			pattern , 
			senderIds );
	}

	//バトル開始イベント送信
	public void SendBattleStartEvent( int seed )
	{
		// seed is the only parameter, and the All receiver value sends it to everyone.
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.BattleStart , PhotonManager.SendEventReceiver.All , string.Empty , "バトル開始イベントを送信しました。");

		SendEvent(
			PhotonManager.MultiBattleEventCode.BattleStart , 
			PhotonManager.SendEventReceiver.All , 
			debugLog ,
			seed );
	}

	//バトル画面演出完了イベント送信
	public void SendFinishInitializeEventToMaster()
	{
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.FinishInitializeToMaster, PhotonManager.SendEventReceiver.Master, string.Empty, "バトル画面初期化完了イベントを送信しました。");

		// This event and several below carry a single int 0 as their only parameter, so key 2 is
		// present in the payload even though the caller supplies no value.
		SendEvent(
			PhotonManager.MultiBattleEventCode.FinishInitializeToMaster , 
			PhotonManager.SendEventReceiver.Master , 
			debugLog ,
			0 );
	}
	
	//バトル画面演出完了の送信（再接続時等に全員に再送）
	public void SendFinishInitializeEventToAll( int fromNo )
	{
		//処理内容
		string contentLog = "送信元ID:" + fromNo;		
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.FinishInitializeToAll, PhotonManager.SendEventReceiver.All, contentLog, "バトル画面初期化完了イベントを送信しました。");
		
		// Unlike the master-only version above, this carries fromNo at key 2 rather than 0.
		SendEvent(PhotonManager.MultiBattleEventCode.FinishInitializeToAll , PhotonManager.SendEventReceiver.All , debugLog , fromNo);
	}

	//ゲーム開始イベント送信
	public void SendGameStartEventToAll()
	{
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.GameStart , PhotonManager.SendEventReceiver.All , string.Empty , "ゲーム開始イベントを送信しました。");

		SendEvent(
			PhotonManager.MultiBattleEventCode.GameStart , 
			PhotonManager.SendEventReceiver.All , 
			debugLog ,
			0 );
	}

	//プレイアローカメラ演出が終わった報告イベント
	public void SendFinishPlayStartCameraEventToMaster()
	{
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.FinishPlayStartCamera , PhotonManager.SendEventReceiver.Master , string.Empty , "バトルカメラ演出終了イベントを送信しました。");

		SendEvent(
			PhotonManager.MultiBattleEventCode.FinishPlayStartCamera , 
			PhotonManager.SendEventReceiver.Master , 
			debugLog ,
			0 );
	}

	//マルチ用パンドラの箱開封開始イベント送信(部屋主へ)
	public void SendOpenPandoraBoxEventToMaster( int fromNo , int index , float posX , float posZ )
	{
		//処理内容
		string contentLog = "送信元ID:" + fromNo + "パンドラの箱index:" + index + " " + GetVectorLogString( "現在位置" , posX , posZ );
		// The position travels as two floats, X at key 4 and Z at key 5, after fromNo and index.
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.OpenPandoraBoxToMaster , PhotonManager.SendEventReceiver.Master , contentLog , "パンドラの箱開封開始イベントを送信しました。");

		SendEvent(
			PhotonManager.MultiBattleEventCode.OpenPandoraBoxToMaster,
			PhotonManager.SendEventReceiver.Master,
			debugLog ,
			fromNo ,
			index ,
			posX ,
			posZ );
	}

	//マルチ用パンドラの箱開封開始イベント送信(全員)
	public void SendOpenPandoraBoxEventToAll( int fromNo , int index , int grade , float posX , float posZ )
	{
		//処理内容
		string contentLog = "パンドラの箱index:" + index + " " + GetVectorLogString( "現在位置" , posX , posZ );
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.OpenPandoraBoxToAll , PhotonManager.SendEventReceiver.All , contentLog , "パンドラの箱開封開始イベントを送信しました。");

		// This broadcast puts grade between index and the position, giving fromNo at key 2, index
		// at 3, grade at 4, posX at 5 and posZ at 6. Its log summary omits the sender number.
		SendEvent(
			PhotonManager.MultiBattleEventCode.OpenPandoraBoxToAll,
			PhotonManager.SendEventReceiver.All,
			debugLog ,
			fromNo ,
			index ,
			grade ,
			posX ,
			posZ );
	}
	
	//マルチ用パンドラの箱開封中断通知イベント送信(部屋主へ)
	public void SendCancelOpenPandoraBoxToMaster( int fromNo , int index , float posX , float posZ )
	{
		//処理内容
		string contentLog = "送信元ID:" + fromNo + " パンドラの箱index:" + index + " " + GetVectorLogString( "現在位置" , posX , posZ );
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.CancelOpenPandoraBoxToMaster , PhotonManager.SendEventReceiver.Master , contentLog , "パンドラの箱開封キャンセルイベントを送信しました。");

		SendEvent(
			PhotonManager.MultiBattleEventCode.CancelOpenPandoraBoxToMaster,
			PhotonManager.SendEventReceiver.Master,
			debugLog ,
			fromNo ,
			index ,
			posX ,
			posZ );
	}
	
	//マルチ用パンドラの箱開封中断通知イベント送信(全員)
	public void SendCancelOpenPandoraBoxToAll( int fromNo , int index , float posX , float posZ )
	{
		//処理内容
		string contentLog = "パンドラの箱index:" + index + " " + GetVectorLogString( "現在位置" , posX , posZ );
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.CancelOpenPandoraBoxToAll , PhotonManager.SendEventReceiver.All , contentLog , "パンドラの箱開封キャンセルイベントを送信しました。");

		SendEvent(
			PhotonManager.MultiBattleEventCode.CancelOpenPandoraBoxToAll,
			PhotonManager.SendEventReceiver.All,
			debugLog ,
			fromNo ,
			index ,
			posX ,
			posZ );
	}

	//マルチ用パンドラの箱開封中断通知イベント送信(部屋主へ)
	public void SendCancelOpenPandoraBoxToMasterForOther( int fromNo , int index , float posX , float posZ )
	{
		//処理内容
		string contentLog = "パンドラの箱index:" + index + " " + GetVectorLogString( "現在位置" , posX , posZ );
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.CancelOpenPandoraBoxToMasterForOther , PhotonManager.SendEventReceiver.Master , contentLog , "パンドラの箱開封キャンセルイベントを送信しました。");

		// Takes the same params as SendCancelOpenPandoraBoxToMaster but uses its own event code,
		// so the master receives it as a separate event.
		SendEvent(
			PhotonManager.MultiBattleEventCode.CancelOpenPandoraBoxToMasterForOther,
			PhotonManager.SendEventReceiver.Master,
			debugLog ,
			fromNo ,
			index ,
			posX ,
			posZ );
	}
	
	//マルチ用パンドラの箱開封中断通知イベント送信(指定)
	public void SendCancelOpenPandoraBoxToTarget( int[] target , int fromNo , int index , float posX , float posZ )
	{
		//処理内容
		string contentLog = "パンドラの箱index:" + index + " " + GetVectorLogString( "現在位置" , posX , posZ );
		// target is used both for the log and as the TargetActors list of the event.
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.CancelOpenPandoraBoxToTarget , target , contentLog , "パンドラの箱開封キャンセルイベントを送信しました。");

		SendEvent(
			PhotonManager.MultiBattleEventCode.CancelOpenPandoraBoxToTarget,
			target ,
			debugLog ,
			fromNo ,
			index ,
			posX ,
			posZ );
	}

	//マルチ用タイプに応じ、タッチしてキャラを移動させるイベント送信
	public void SendTapForMoveEvent( int myNo , TouchType type , int goalX , int goalY , float posX , float posZ )
	{
		//処理内容
		string contentLog = "キャラNo:" + myNo + " タッチタイプ:" + type.ToString() + " " + GetPointLogString( "移動先" , goalX , goalY ) + " " + GetVectorLogString( "現在位置" , posX , posZ );
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.TapForMove , PhotonManager.SendEventReceiver.Others , contentLog , "移動イベントを送信しました。");

		// TouchType is sent as its int value. The keys are myNo 2, type 3, goal X and Y at 4 and
		// 5, and position X and Z at 6 and 7.
		SendEvent(
			PhotonManager.MultiBattleEventCode.TapForMove,
			PhotonManager.SendEventReceiver.Others,
			debugLog ,
			myNo , (int)type , goalX , goalY , posX , posZ );
	}

	//スキルを使った後にタッチしてキャラを移動させるイベント送信
	public void SendMoveAfterOpenSkillEvent( int myNo , TouchType type , int goalX , int goalY , float posX , float posZ , BattleSide battleSide )
	{
		//処理内容
		string contentLog = "キャラNo:" + myNo + " タッチタイプ:" + type.ToString() + " " + GetPointLogString( "移動先" , goalX , goalY ) + " " + GetVectorLogString( "現在位置" , posX , posZ ) + " サイド:" + battleSide;
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.MoveAfterOepnSkill , PhotonManager.SendEventReceiver.Others , contentLog , "スキル使用後の移動イベントを送信しました。");

		// battleSide is sent as an int at key 8 after the position. In PvP, SendEvent still
		// appends its own side marker at key 9.
		SendEvent(
			PhotonManager.MultiBattleEventCode.MoveAfterOepnSkill,
			PhotonManager.SendEventReceiver.Others,
			debugLog ,
			myNo , (int)type , goalX , goalY , posX , posZ , (int)battleSide );
	}

	//敵追跡イベント送信
	public void SendTrailEnemyEvent( int fromNo , int enemyNo , int goalX , int goalY , float posX , float posZ )
	{
		//処理内容
		string contentLog = "キャラNo:" + fromNo + " 敵ID:" + enemyNo +  " " + GetPointLogString( "追跡先" , goalX , goalY ) + " " + GetVectorLogString( "現在位置" , posX , posZ );
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.TrailEnemy , PhotonManager.SendEventReceiver.Others , contentLog , "敵追跡イベントを送信しました。");

		// The keys are fromNo 2, enemyNo 3, goal X and Y at 4 and 5, and position at 6 and 7.
		SendEvent(
			PhotonManager.MultiBattleEventCode.TrailEnemy,
			PhotonManager.SendEventReceiver.Others,
			debugLog ,
			fromNo , enemyNo , goalX , goalY , posX , posZ );
	}
	
	//追跡先更新イベント送信（対象の敵が死亡し、追跡先が変わった場合に送られる。）
	public void SendUpdateTrailTargetEvent( int fromNo , int goalX , int goalY , float posX , float posZ , int targetNo )
	{
		//処理内容
		string contentLog = "キャラNo:" + fromNo + " " + GetPointLogString( "更新追跡先" , goalX , goalY ) + " " + GetVectorLogString( "現在位置" , posX , posZ );
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.UpdateTrailTarget , PhotonManager.SendEventReceiver.Others , contentLog , "追跡先更新イベントを送信しました。");

		// targetNo is sent last, at key 7, but it is not part of the log summary.
		SendEvent(
			PhotonManager.MultiBattleEventCode.UpdateTrailTarget,
			PhotonManager.SendEventReceiver.Others,
			debugLog ,
			fromNo , goalX , goalY , posX , posZ , targetNo );
	}
	
	//WaitStartTrailEvent送信
	public void SendWaitStartTrailEvent( int fromNo , int goalX , int goalY , float posX , float posZ , int battleSide )
	{
		//処理内容
		string contentLog = "キャラNo:" + fromNo + " " + GetPointLogString( "追跡先" , goalX , goalY ) + " " + GetVectorLogString( "現在位置" , posX , posZ ) + " バトルサイド:" + battleSide;
		string debugLog = PhotonSendLog(PhotonManager.MultiBattleEventCode.WaitStartTrail , PhotonManager.SendEventReceiver.Others , contentLog , "追跡開始待ちステートへの移行イベントを送信しました。");

		// battleSide is already an int here and is sent at key 7, after the position.
		SendEvent(
			PhotonManager.MultiBattleEventCode.WaitStartTrail,
			PhotonManager.SendEventReceiver.Others,
			debugLog ,
			fromNo , goalX , goalY , posX , posZ , battleSide );
	}

	// <summary>
	// 退避移動イベント送信
	// </summary>
	public void SendGoBackWardEvent( int fromNo , int goalX , int goalY , float posX , float posZ )
	{
		//処理内容
		string contentLog = GetPointLogString( "退避先" , goalX , goalY ) + " " + GetVectorLogString( "現在位置" , posX , posZ );
		string debugLog = PhotonSendLog( PhotonManager.MultiBattleEventCode.GoBackWard , PhotonManager.SendEventReceiver.Others , contentLog , "退避移動イベントを送信しました。" );

		// fromNo is sent at key 2, although the log summary names only the retreat target and the
		// position.
		SendEvent(
			PhotonManager.MultiBattleEventCode.GoBackWard,
			PhotonManager.SendEventReceiver.Others,
			debugLog ,
			fromNo, goalX, goalY, posX, posZ );
	}
}
