using System;
using System.Collections.Generic;

/// <summary>
/// メールボックスで使うデータ
/// </summary>
public class PostData
{
	#region プロパティ
    /// <summary>
    /// Mailbox limits and the two mail stores, keyed by mail id.
    /// </summary>
    public int MailCapacity { get; set; }               //郵便受け箱の最大数
    public int ProtectMax { get; set; }                 //R以下保護できる数
    public int UnreceiveLimit { get; set; }             //未受領最大数
    public int ResponsedReceiveCnt { get; set; }        //レスポンスで受け取ったメール数
    public int ReceivedEnd { get; set; }                //過去分受信最終ページ
    public Dictionary<int, MailData> UnreceivedDict { get; set; }   //未受領
    public Dictionary<int, MailData> ReceivedDict { get; set; }     //受領済み

    #region enum
    /// <summary>
    /// 指令の種類
    /// </summary>
    public enum OrderType
    {
        Read = 0,           //既読
        Received,           //受領
        Protect,            //保護
        Remove,             //削除
        /// <summary>
        /// The final entry takes the next implicit value after Remove.
        /// </summary>
        ExceptForReceived,  //未読＋保護前提
    }
    /// <summary>
    /// 取得タイプ
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// Chooses which of the two stores to fetch.
        /// </summary>
        Both = 0,           //未受領＋受領済み両方
        Unreceive,          //未受領だけ
        Received           //受領済みだけ
    }
    #endregion enum
	#endregion プロパティ
}
