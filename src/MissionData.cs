using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ミッション一つ分の情報
/// </summary>
public class MissionData
{
    public MissionData()
    {
    }

    /// <summary>
    /// Reward items are deep-copied, but ChallengeData is shared by reference with the source. A
    /// null RewardItemList in the target throws here.
    /// </summary>
    public MissionData(MissionData target)
    {
        this.Id = target.Id;
        this.UniqueId = target.UniqueId;
        this.Type = target.Type;
        this.Title = target.Title;
        this.Detail = target.Detail;
        this.State = target.State;
        this.ProgressTarget = target.ProgressTarget;
        this.ProgressNow = target.ProgressNow;
        this.ProgressType = target.ProgressType;
        this.MeetValue = target.MeetValue;

        RewardItemList = new List<ItemData>();
        for(int i = 0; i < target.RewardItemList.Count; ++i)
        {
            var item = new ItemData(target.RewardItemList[i]);
            RewardItemList.Add(item);
        }

        this.ChallengeData = target.ChallengeData;
        this.ForTime = target.ForTime;
        this.ForReceiveTime = target.ForReceiveTime;
        this.LeftSecCount = target.LeftSecCount;
    }

    /// <summary> ミッションのID </summary>
    public int Id
    {
        get; set;
    }

    /// <summary> 一時デバッグ用 </summary>
    public int UniqueId
    {
        get; set;
    }

    /// <summary> ミッションの区分 </summary>
    public MissionType Type
    {
        get; set;
    }

    /// <summary> ミッション名 </summary>
    public string Title
    {
        get; set;
    }

    /// <summary> ミッションの説明文文章 </summary>
    public string Detail
    {
        get; set;
    }

    /// <summary> ミッションの達成状態 </summary>
    public MissionState State
    {
        get; set;
    }

    /// <summary> ゴール条件の値 </summary>
    public int ProgressTarget
    {
        get; set;
    }

    /// <summary> 現在値 </summary>
    public int ProgressNow
    {
        get; set;
    }

    /// <summary> 達成度 or 消化 </summary>
    /// <remarks> true == 達成度、 false = 消化 </remarks>
    public bool ProgressType
    {
        // When true, the UI shows only done or not-done. When false, it shows
        // ProgressNow/ProgressTarget.
        get; set;
    }

    /// <summary> ProgressTypeのMODE </summary>
    public int MeetValue
    {
        get; set;
    }

    /// <summary> 報酬アイテムリスト </summary>
    public List<ItemData> RewardItemList
    {
        get; set;
    }

    /// <summary> 挑戦するボタンから飛ばす用の情報 </summary>
    public BannerData ChallengeData
    {
        get; set;
    }

    /// <summary> 挑戦期限で表示する文字 </summary>
    public string ForTime
    {
        get; set;
    }

    /// <summary> 報酬受け取り期限で表示する文字 </summary>
    public string ForReceiveTime
    {
        get; set;
    }

    /// <summary> 挑戦期限までの残り秒数 </summary>
    public int LeftSecCount
    {
        get; set;
    }
}
