/*
 * Wraps one mailbox message and builds its display strings from localized text templates looked up
 * by id. Dates are kept as strings and parsed on each read, and the raw strings are shown when
 * parsing fails. Counts and units depend on the attached GiftItem's type, where ruby and gold
 * scale by FaceValue. ReceiveItem applies the gift to the player's status without changing
 * ReadState.
 */
using System;

/// <summary>
/// メールデータ
/// </summary>
public class MailData
{
    #region 表示関係
    /// <summary>
    /// Each constant is a text id passed to systemText.GetText. The returned template is then
    /// filled with string.Format or used as a date format.
    /// </summary>
    private const string DateIndicateTextId = "Mail005";    //受信/期限表示テキストID
    private const string DateIndicateMinuteId = "Mail006";  //受信/期限表示テキストID(分)
    private const string DateIndicateHourId = "Mail007";    //受信/期限表示テキストID(時)
    private const string DateIndicateDayId = "Mail008";     //受信/期限表示テキストID(日)
    private const string DateReceivedTextId = "Mail009";    //受領日表示テキストID
    private const string ItemNameAndNumberTextId = "Mail012"; //アイテム名+数テキストID
    private const string DetailedDateTextId = "Mail013";    //詳細日テキストID
    private const string MailReceivePiecesId = "Mail022";   //受取数用単位テキストID
    private const string NumberFormatId = "txt_sys_0029";    //数用フォーマットテキストID

    private GarbezaSystemText systemText
    {
        // The text service is fetched from Toolbox on each access instead of being cached in a
        // field.
        get { return Toolbox.Get<GarbezaSystemText>(); }
    }

    /// <summary>
    /// 受信/期限表示
    /// </summary>
    public string dateIndicateString
    {
        get
        {
            DateTime deliveryDate;
            // If either date fails to parse, both raw strings are returned joined by "/", and no
            // template is used.
            if (!DateTime.TryParse(DeliveryDate, out deliveryDate))
            {
                return DeliveryDate + "/" + LimitDate;
            }
            DateTime limitDate;
            if (!DateTime.TryParse(LimitDate, out limitDate))
            {
                return DeliveryDate + "/" + LimitDate;
            }
            DateTime now = DateTime.Now;
            TimeSpan interval = now.Subtract(deliveryDate);
            string deliveryString;
            // The largest nonzero unit is chosen from whole days, then whole hours, then minutes.
            // Delivery 1 day 3 hours ago gives the day text with 1. Delivery 2 hours 30 minutes
            // ago gives the hour text with 2.
            if (interval.Days > 0)
            {
                deliveryString = string.Format(systemText.GetText(DateIndicateDayId), interval.Days);
            }
            else if (interval.Hours > 0)
            {
                deliveryString = string.Format(systemText.GetText(DateIndicateHourId), interval.Hours);
            }
            else
            {
                deliveryString = string.Format(systemText.GetText(DateIndicateMinuteId), interval.Minutes);
            }

            // The limit is measured forward from the same "now" used for the delivery age. The
            // same day, hour and minute rule picks its text.
            interval = limitDate.Subtract(now);
            string limitString;
            if (interval.Days > 0)
            {
                limitString = string.Format(systemText.GetText(DateIndicateDayId), interval.Days);
            }
            else if (interval.Hours > 0)
            {
                limitString = string.Format(systemText.GetText(DateIndicateHourId), interval.Hours);
            }
            else
            {
                limitString = string.Format(systemText.GetText(DateIndicateMinuteId), interval.Minutes);
            }
            return string.Format(systemText.GetText(DateIndicateTextId), deliveryString, limitString);
        }
    }

    public bool isAlreadyReceive
    {
        get
        {
            // Without a gift the mail is never treated as already received, whatever ReadState
            // holds.
            if (GiftItem == null)
            {
                return false;
            }

            return ReadState == State.Received;
        }
    }

    /// <summary>
    /// メール詳細リストの表示：アイテム名＋ｘ整数
    /// </summary>
    public string itemNameAndNumberString
    {
        get
        {
            if (GiftItem == null)
            {
                return string.Empty;
            }

            // The count passed here is itemNum, so ruby and gold show their total value rather
            // than the number of units.
            return string.Format(systemText.GetText(ItemNameAndNumberTextId), GiftItem.Name, FormatNum(itemNum));
        }
    }


    /// <summary>
    /// メール詳細リストの表示用：受領日時＋日付け【月/日】
    /// </summary>
    public string receivedDateString
    {
        get
        {
            DateTime deliveryDate;
            if (!DateTime.TryParse(DeliveryDate, out deliveryDate))
            {
                // Without a parsed date the raw string is shown as-is. Otherwise the date is
                // formatted with the DetailedDateTextId template and wrapped in the received-date
                // text.
                return DeliveryDate;
            }
            return string.Format(systemText.GetText(DateReceivedTextId), deliveryDate.ToString(systemText.GetText(DetailedDateTextId)));
        }
    }

    /// <summary>
    /// アイテム名
    /// </summary>
    public string itemName
    {
        get
        {
            if (GiftItem == null)
            {
                return string.Empty;
            }
            return GiftItem.Name;
        }
    }

    /// <summary>
    /// アイテム数
    /// </summary>
    public int itemNum
    {
        get
        {
            if (GiftItem == null)
            {
                return 0;
            }
            // Ruby and gold are counted as FaceValue times Num, so 3 units worth 100 each give
            // 300. Every other type gives Num unchanged.
            switch (GiftItem.Type)
            {
                case ItemType.Gold:
                    return GiftItem.Gold.FaceValue * GiftItem.Num;
                case ItemType.Ruby:
                    return GiftItem.Ruby.FaceValue * GiftItem.Num;
                default:
                    return GiftItem.Num;
            }
        }
    }

    /// <summary>
    /// アイテムの数詞を得る
    /// </summary>
    /// <returns>種類によって変わるアイテムの数詞</returns>
    public string itemPieces
    {
        get
        {
            if (GiftItem == null)
            {
                return string.Empty;
            }
            // Gold gets no unit word. Every other gift type uses the MailReceivePiecesId text.
            switch (GiftItem.Type)
            {
                case ItemType.Gold:
                    return string.Empty;
            }
            return Toolbox.Get<GarbezaSystemText>().GetText(MailReceivePiecesId);
        }
    }


    /// <summary>
    /// アイテム名＋整数
    /// </summary>
    private string FormatNum(int a_num)
    {
        return string.Format(systemText.GetText(NumberFormatId), a_num);
    }
    #endregion 表示関係

    #region プロパティ
    public int Id { get; set; }

    public State ReadState { get; set; }

    public bool Protected { get; set; }

    public string Title { get; set; }

    public string Detail { get; set; }

    public string DeliveryDate { get; set; }

    public string LimitDate { get; set; }

    public ItemData GiftItem { get; set; }

    /// <summary>
    /// メールの読み状態
    /// </summary>
    public enum State
    {
        Unread = 0,
        Readed,
        Received,
    }

    #endregion プロパティ
    //==============================================================
    #region コンストラクタ
    public MailData()
    {

    }

    /// <summary>
    /// コンストラクタ(コピー)
    /// </summary>
    public MailData(MailData target)
    {
        Id = target.Id;
        ReadState = target.ReadState;
        Protected = target.Protected;
        Title = target.Title;
        Detail = target.Detail;
        DeliveryDate = target.DeliveryDate;
        LimitDate = target.LimitDate;
        // The gift is rebuilt with ItemData's copy constructor, so the two mails do not share an
        // item object.
        if (target.GiftItem != null)
            GiftItem = new ItemData(target.GiftItem);
    }

    public bool ReceiveItem()
    {
        // Returns false only when there is no gift. Every typed case returns true, including types
        // with no branch below, which change nothing.
        if (GiftItem == null)
        {
            return false;
        }

        switch (GiftItem.Type)
        {
            case ItemType.Weapon:
            case ItemType.Costume:
                // Weapons and costumes only raise the carried-item count by Num. No item object is
                // added here.
                StaticGameVarbs.PlayerUserStatus.CarryItemNow += GiftItem.Num;
                break;
            case ItemType.Ruby:
                {
                    // The total, FaceValue times Num, is added both to AddRuby and to the Ruby
                    // balance.
                    int ruby = GiftItem.Ruby.FaceValue * GiftItem.Num;
                    StaticGameVarbs.PlayerUserStatus.AddRuby += ruby;
                    StaticGameVarbs.PlayerUserStatus.Ruby += ruby;
                    break;
                }
            case ItemType.Gold:
                {
                    // Gold is totalled in the same way, then added to AddGold and to the Gold
                    // balance.
                    int gold = GiftItem.Gold.FaceValue * GiftItem.Num;
                    StaticGameVarbs.PlayerUserStatus.AddGold += gold;
                    StaticGameVarbs.PlayerUserStatus.Gold += gold;
                    break;
                }
        }
        return true;
    }
    #endregion コンストラクタ
}
