/*
 * Shows a login-bonus board whose day slots come from the scene: Awake finds the buttons, texts
 * and one icon parent per child of ItemAll, and sets m_isCanInitialize only when every lookup
 * succeeds. Initialize then picks the day or night list from StaticGameVarbs.MyLoginBonusData, and
 * ReInitialize rebuilds each slot's item icon and overlay, creating the get and next SSA players
 * on the slots marked NowGet and NextGet. m_nowGetDayIndex, set there as a one-based day number
 * with 0 meaning nothing to collect today, drives the item properties and the SSA play and stop
 * methods, so those run after Initialize.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

/// <summary>
/// ログインボーナスボード
/// </summary>
public class LoginBonusBoard : MonoBehaviour
{
    /// <summary>
    /// ボーナスアイコン
    /// </summary>
    private class BonusIcon
    {
        /// <summary>
        /// m_goIconParent is the slot's IconPosition object, which also parents the created item
        /// icon and the SSA players; m_goIcon is the current item icon, replaced on each
        /// ReInitialize.
        /// </summary>
        public GameObject m_goIconParent;
        /// <summary>
        /// Overlay shown once that day's bonus has been taken.
        /// </summary>
        public UISprite m_getAfterIcon;
        public GameObject m_goIcon;
    };

    /// <summary>
    /// SSAが元からもっているオフセット補正値
    /// </summary>
    private const int SsaBaseOffset = 30;

    /// <summary>
    /// ログインボーナスを受け取ったときのSSAファイルパス
    /// </summary>
    private const string GetLoginBonusSsaFilePath = "2D/SSAnim/AnimData/lb_ef_01_anime_ssa";

    /// <summary>
    /// つぎにもらえるログインボーナスのSSAファイルパス
    /// </summary>
    private const string NextLoginBonusSsaFilePaht = "2D/SSAnim/AnimData/lb_ef_02_anime_ssa";

    /// <summary>
    /// ログインボーナス数
    /// </summary>
    private int m_numOfLoginBonus;

    /// <summary>
    /// OKボタン
    /// </summary>
    private GarbezaUIButton m_okButton;

    /// <summary>
    /// 昼夜切り替えボタン
    /// </summary>
    private GarbezaUIButton m_changeButton;

    /// <summary>
    /// ログインボーナスを受け取る期間テキスト
    /// </summary>
    private GarbezaUIText m_periodText;

    /// <summary>
    /// 受け取り期限テキスト
    /// </summary>
    private GarbezaUIText m_expirationDateText;

    /// <summary>
    /// 受け取ったときのSSA
    /// </summary>
    private GarbezaSsSpritePlayer m_getAnimation;

    /// <summary>
    /// 次に受け取れるSSA
    /// </summary>
    private GarbezaSsSpritePlayer m_nextAnimation;

    /// <summary>
    /// 現在受け取れるログインボーナスの番号
    /// </summary>
    private int m_nowGetDayIndex;

    /// <summary>
    /// 表示オフセット
    /// </summary>
    private int m_offset;

    /// <summary>
    /// 昼かどうか
    /// </summary>
    private bool m_isDaytime;

    /// <summary>
    /// アイコンリスト
    /// </summary>
    private List<BonusIcon> m_iconList = new List<BonusIcon>();

    /// <summary>
    /// 初期化できるか
    /// </summary>
    private bool m_isCanInitialize;

    /// <summary>
    /// OKボタンのプロパティ
    /// </summary>
    public GarbezaUIButton OKButton
    {
        get { return m_okButton; }
    }

    /// <summary>
    /// 昼夜切り替えボタン
    /// </summary>
    public GarbezaUIButton ChangeButton
    {
        get { return m_changeButton; }
    }

    /// <summary>
    /// 再生する必要のあるGetAnimationがあるか
    /// </summary>
    public bool IsNeedPlayGetAnimation
    {
        // True only when ReInitialize found a NowGet day, because the index is one-based and stays
        // 0 otherwise.
        get { return m_nowGetDayIndex > 0; }
    }

    /// <summary>
    /// 最終日のログインボーナスを取ったか
    /// </summary>
    public bool IsGetLoginBonusLastDay
    {
        // On a seven-slot board this holds when today's day number is 7; m_numOfLoginBonus can be
        // lowered by ReInitialize when the list is shorter than the slots.
        get { return m_nowGetDayIndex == m_numOfLoginBonus; }
    }

    /// <summary>
    /// 今日もらえるアイテム
    /// </summary>
    public ItemData GetItem
    {
        // Subtracts one to turn the one-based day number into a list index, so day 3 reads element
        // 2 of the day or night list; the result is null when nothing is collectable today.
        get { return m_nowGetDayIndex > 0 ? m_isDaytime ? StaticGameVarbs.MyLoginBonusData.DaytimeList[m_nowGetDayIndex - 1] : StaticGameVarbs.MyLoginBonusData.NightList[m_nowGetDayIndex - 1] : null; }
    }

    /// <summary>
    /// 次にもらえるアイテム
    /// </summary>
    public ItemData NextItem
    {
        // On the last day the next item comes from NextList[0]; otherwise the one-based day
        // number, used directly as an index, points at tomorrow, so with day 3 today it reads
        // element 3, the fourth day. With index 0 it returns the first day's item.
        get { return IsGetLoginBonusLastDay ? StaticGameVarbs.MyLoginBonusData.NextList[0] : m_isDaytime ? StaticGameVarbs.MyLoginBonusData.DaytimeList[m_nowGetDayIndex] : StaticGameVarbs.MyLoginBonusData.NightList[m_nowGetDayIndex]; }
    }

    /// <summary>
    /// 期間テキスト設定
    /// </summary>
    public string PeriodTextSystemID
    {
        set
        {
            // This setter and the ExpirationDate setter do nothing when Awake did not find their
            // text.
            if (m_periodText == null)
            {
                return;
            }

            m_periodText.SystemID = value;
        }
    }

    /// <summary>
    /// 受け取り期限テキスト設定
    /// </summary>
    public string ExpirationDate
    {
        set
        {
            if (m_expirationDateText == null)
            {
                return;
            }

            m_expirationDateText.Text = value;
        }
    }

    /// <summary>
    /// 起動時
    /// </summary>
    private void Awake()
    {
        // Each failed lookup returns early, so m_isCanInitialize stays false and Initialize
        // refuses to run.
        if (!Utility.FindChildAndComponentNullCheck(gameObject, "OKButton", out m_okButton)) return;
        if (!Utility.FindChildAndComponentNullCheck(gameObject, "TabAll/TabOFF", out m_changeButton)) return;
        if (!Utility.FindChildAndComponentNullCheck(gameObject, "PeriodInfoAll/Period", out m_periodText)) return;
        if (!Utility.FindChildAndComponentNullCheck(gameObject, "PeriodInfoAll/ExpirationDate", out m_expirationDateText)) return;

        GameObject goItemAll;
        if (!Utility.FindChildNullCheck(transform, "ItemAll", out goItemAll)) return;
        // The number of days is the child count of ItemAll, and the children are looked up in
        // order as Day1, Day2 and onward.
        m_numOfLoginBonus = goItemAll.transform.childCount;

        for (var i = 0; i < m_numOfLoginBonus; i++)
        {
            var info = new BonusIcon();

            var path = string.Format("ItemAll/Day{0}/IconPosition", i + 1);
            // The lookup writes straight into the new BonusIcon's field; on a failure, icons
            // already added stay in m_iconList.
            if (!Utility.FindChildNullCheck(transform, path, out info.m_goIconParent)) return;
            
            // 取得済みアイコンの取得
            if (!Utility.FindChildAndComponentNullCheck(info.m_goIconParent, "GetAfterIcon", out info.m_getAfterIcon)) return;

            m_iconList.Add(info);
        }

        m_isCanInitialize = true;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="isDaytime">昼かどうか</param>
    /// <param name="offset">Index</param>
    public void Initialize(bool isDaytime, int offset)
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Initialize",true);
            return;
        }

        m_isDaytime = isDaytime;
        // The offset is kept for the SSA render queue and for the final depth pass in
        // ReInitialize.
        m_offset = offset;

        var bonusItemList = m_isDaytime ? StaticGameVarbs.MyLoginBonusData.DaytimeList : StaticGameVarbs.MyLoginBonusData.NightList;

        ReInitialize(bonusItemList);
    }

    /// <summary>
    /// ログインボーナスを受け取ったSSAを再生する
    /// </summary>
    public void PlayGetLoginBonusSsa(Action finishCallback)
    {
        if (m_getAnimation != null)
        {
            // The callback is handed to the player as its finish action; with no get animation it
            // runs at once instead.
            m_getAnimation.Play(false,
                                () =>
                                {
                                    if (finishCallback != null)
                                    {
                                        finishCallback();
                                    }
                                });
            // The sound starts alongside the animation rather than after it.
            Toolbox.Get<SoundManager>().PlaySe("Play_se_0009", null);
        }
        else if (finishCallback != null)
        {
            finishCallback();
        }
    }

    /// <summary>
    /// ログインボーナスを受け取ったSSAを止め、アイコンの色を戻す
    /// </summary>
    public void StopGetLoginBonusSsa()
    {
        if (m_getAnimation != null)
        {
            m_getAnimation.Stop();
            // Shows today's taken overlay; m_getAnimation is only created when ReInitialize meets
            // a NowGet day, which also sets m_nowGetDayIndex to at least 1.
            m_iconList[m_nowGetDayIndex - 1].m_getAfterIcon.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// つぎにもらえるログインボーナスのSSAを再生する
    /// </summary>
    public void PlayNextLoginBonusSsa()
    {
        if (m_nextAnimation != null)
        {
            // Passes true as the first argument, where the get animation passes false.
            m_nextAnimation.Play(true, null);
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="bonusItemList"></param>
    private void ReInitialize(List<ItemData> bonusItemList)
    {
        if (bonusItemList == null)
        {
            Console.LogError("BonusItemList null",true);
            return;
        }

        // A list shorter than the slots lowers m_numOfLoginBonus to match, so 7 slots and 5 items
        // give a count of 5 and only the first five slots are filled. A list longer than the slots
        // aborts the rebuild and leaves the previous icons and SSA players in place.
        if (m_iconList.Count != bonusItemList.Count)
        {
            Console.LogErrorFormat("BonusItemList Count = {0}", bonusItemList.Count);

            if (bonusItemList.Count <= m_numOfLoginBonus)
            {
                m_numOfLoginBonus = bonusItemList.Count;
            }
            else
            {
                return;
            }
        }
        
        // SSA削除
        if (m_getAnimation != null)
        {
            // Old SSA players are destroyed before the loop, so a repeated Initialize does not
            // leave an earlier get or next player behind.
            Destroy(m_getAnimation.gameObject);
            m_getAnimation = null;
        }
        if (m_nextAnimation != null)
        {
            Destroy(m_nextAnimation.gameObject);
            m_nextAnimation = null;
        }

        // 各情報リセット
        m_nowGetDayIndex = 0;

        // The index is reset before the loop, so a list with no NowGet entry leaves it at 0.
        for (var i = 0; i < bonusItemList.Count; i++)
        {
            // アイコン削除
            if (m_iconList[i].m_goIcon != null)
            {
                // Unity defers Destroy to the end of the frame, so the old icon is briefly still
                // present while the new one is created.
                Destroy(m_iconList[i].m_goIcon);
                m_iconList[i].m_goIcon = null;
            }

            // アイコンタイプ毎のアイコン生成
            switch (bonusItemList[i].Type)
            {
                case ItemType.Weapon:
                    // Each item type builds an M2-size icon under the slot's IconPosition and
                    // keeps its GameObject for the next rebuild; Gold and Ruby share
                    // GoldRubyIconUI.
                    var weaponIcon = WeaponIconUI.CreateUI(m_iconList[i].m_goIconParent, BaseIconUI.ICON_TYPE.M2);
                    weaponIcon.SetWeaponData(bonusItemList[i].Weapon, bonusItemList[i].Unit);
                    m_iconList[i].m_goIcon = weaponIcon.gameObject;
                    break;

                case ItemType.Costume:
                    var costumeIcon = CostumeIconUI.CreateUI(m_iconList[i].m_goIconParent, BaseIconUI.ICON_TYPE.M2);
                    costumeIcon.SetCostumeData(bonusItemList[i].Costume);
                    m_iconList[i].m_goIcon = costumeIcon.gameObject;
                    break;

                case ItemType.EvoMaterial:
                    var itemIcon = EvolutionItemIconUI.CreateUI(m_iconList[i].m_goIconParent, BaseIconUI.ICON_TYPE.M2);
                    itemIcon.SetEvolutuionItemData(bonusItemList[i].EvoMaterial);
                    m_iconList[i].m_goIcon = itemIcon.gameObject;
                    break;

                case ItemType.Gold:
                    var goldIcon = GoldRubyIconUI.CreateUI(m_iconList[i].m_goIconParent, BaseIconUI.ICON_TYPE.M2);
                    goldIcon.SetGoldRubyData(bonusItemList[i].Gold);
                    m_iconList[i].m_goIcon = goldIcon.gameObject;
                    break;

                case ItemType.Ruby:
                    var rubyIcon = GoldRubyIconUI.CreateUI(m_iconList[i].m_goIconParent, BaseIconUI.ICON_TYPE.M2);
                    rubyIcon.SetGoldRubyData(bonusItemList[i].Ruby);
                    m_iconList[i].m_goIcon = rubyIcon.gameObject;
                    break;
                default:
                    // An unknown type ends the whole rebuild here, so later slots keep their old
                    // icons and state and the final depth pass is skipped.
                    Console.LogErrorFormat("Illegal ItemType = {0}", bonusItemList[i].Type);
                    return;

            }

            // アイコンアニメーション生成
            switch (bonusItemList[i].LoginBonusState)
            {
                case ItemData.LoginBnsState.NotGet:
                    // 白フィルター無効
                    m_iconList[i].m_getAfterIcon.gameObject.SetActive(false);
                    break;

                case ItemData.LoginBnsState.NowGet:
                    // 白フィルター無効
                    m_iconList[i].m_getAfterIcon.gameObject.SetActive(false);

                    // インデックス設定
                    m_nowGetDayIndex = i + 1;

                    // アニメーション生成
                    m_getAnimation = GarbezaSsSpritePlayer.Create(GetLoginBonusSsaFilePath, m_iconList[i].m_goIconParent);
                    // The render queue is SsaBaseOffset minus the board offset, so an offset of 10
                    // gives 20, and the player is placed at local z -30.
                    m_getAnimation.UIParts.IsSpecialRenderQueue = true;
                    m_getAnimation.UIParts.SpecialRenderQueue = SsaBaseOffset - m_offset;
                    m_getAnimation.transform.localPosition = new Vector3(0, 0, -SsaBaseOffset);
                    // Created stopped; PlayGetLoginBonusSsa starts it later.
                    m_getAnimation.Stop();
                    break;

                case ItemData.LoginBnsState.NextGet:
                    // 白フィルター無効
                    m_iconList[i].m_getAfterIcon.gameObject.SetActive(false);

                    // アニメーション生成
                    m_nextAnimation = GarbezaSsSpritePlayer.Create(NextLoginBonusSsaFilePaht, m_iconList[i].m_goIconParent);
                    // Uses the same render queue and z placement as the get animation.
                    m_nextAnimation.UIParts.IsSpecialRenderQueue = true;
                    m_nextAnimation.UIParts.SpecialRenderQueue = SsaBaseOffset - m_offset;
                    m_nextAnimation.transform.localPosition = new Vector3(0, 0, -SsaBaseOffset);
                    // Left stopped until PlayNextLoginBonusSsa is called.
                    m_nextAnimation.Stop();
                    break;

                case ItemData.LoginBnsState.GetAfter:
                    // 白フィルター有効
                    m_iconList[i].m_getAfterIcon.gameObject.SetActive(true);
                    break;

                default:
                    // An unknown state ends the rebuild in the same way as an unknown item type.
                    Console.LogErrorFormat("Illegal LoginBonusState = {0}", bonusItemList[i].LoginBonusState);
                    return;
            }
        }

        // Depth変更
        GarbezaUIUtility.ZtoDepth(gameObject, m_offset);
    }
}
