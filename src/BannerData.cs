using UnityEngine;
using System;

/// <summary>
/// バナー情報
/// </summary>
public class BannerData
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public BannerData()
    {

    }

    /// <summary>
    /// コピーコンストラクタ
    /// </summary>
    public BannerData(BannerData target)
    {
        // This is a shallow copy. All fields are strings, value types or a nullable value type.
        this.ImageUrl = target.ImageUrl;
        this.LinkAction = target.LinkAction;
        this.ActionCode = target.ActionCode;
        this.ActionId = target.ActionId;
        this.ActionQuery = target.ActionQuery;
        this.Description = target.Description;
        this.EndTime = target.EndTime;
        this.EndDate = target.EndDate;
    }

    /// <summary>
    /// バナー画像URL
    /// </summary>
    public string ImageUrl
    {
        get; set;
    }

    /// <summary>
    /// 遷移先画面（タイプ）
    /// </summary>
    public LinkActionType LinkAction
    {
        get; set;
    }

    /// <summary>
    /// 遷移先画面コード
    /// </summary>
    public string ActionCode
    {
        get; set;
    }

    /// <summary>
    /// 遷移先ID
    /// </summary>
    public int ActionId
    {
        get; set;
    }

    /// <summary>
    /// 子URL
    /// </summary>
    public string ActionQuery
    {
        get; set;
    }

    public string Description
    {
        get; set;
    }

    /// <summary>
    /// バナー終了日時
    /// </summary>
    public string EndTime
    {
        get; set;
    }

    /// <summary>
    /// This is kept alongside the string EndTime. The copy constructor carries both without
    /// checking whether they agree.
    /// </summary>
    public DateTime? EndDate
    {
        get; set;
    }
}
