/*
 * Bundles one player's public profile, the room and lobby they are in, quest details and a list of
 * display characters for multi-battle. The copy constructor gives a new Characters list.
 */
using System.Collections.Generic;

public class MultiSendData
{
    #region プロパティ
    //====================================================================
    //===================================戦士の公開情報
	public string UserID { get; set; }
    public string UserName { get; set; }
    public int UserLevel { get; set; }
    public int UserNiceCount { get; set; }
    public int ClassRank { get; set; }
    //====================================部屋の公開情報
    public int MapMasterID { get; set; }
    public string RoomName { get; set; }

    public string LobbyName { get; set; }
    public int MaxJoinUserNum { get; set; }
    public int JoinUserNum { get; set; }

    //====================================クエスト情報
    public StageQuestData QuestInfo { get; set; }

    //====================================立ちキャラ情報
    //新マルチ仕様
    public List<MultiCharacterData> Characters { get; set; }

    public int PhotonId { get; set; }
    #endregion プロパティ
    //=====================================================================
    #region コンストラクタ

    public MultiSendData()
    {

    }

    /// <summary>
    /// コンストラクタ(コピー用)
    /// </summary>
    /// <param name="target"></param>
    public MultiSendData(MultiSendData target)
    {
        // Scalar and string fields are copied directly. QuestInfo is assigned by reference, so the
        // copy and target point to the same StageQuestData.
        this.UserID = target.UserID;
        this.UserName = target.UserName;
        this.UserLevel = target.UserLevel;
        this.UserNiceCount = target.UserNiceCount;
        this.ClassRank = target.ClassRank;

        this.MapMasterID = target.MapMasterID;
        this.RoomName = target.RoomName;

        this.LobbyName = target.LobbyName;
        this.QuestInfo = target.QuestInfo;
        this.MaxJoinUserNum = target.MaxJoinUserNum;
        this.JoinUserNum = target.JoinUserNum;

        // A new list is built, but it holds the same MultiCharacterData objects as target's list.
        // A null list stays null.
        if (target.Characters != null)
            this.Characters = new List<MultiCharacterData>(target.Characters);

        this.PhotonId = target.PhotonId;
    }


    #endregion コンストラクタ    
}
