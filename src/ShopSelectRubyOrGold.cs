/*
 * Drives a shop panel that shows an item and compares paying with rubies against paying with gold.
 * Awake looks up the child texts, icon parent and buttons by path, and sets m_isCanInitialize only
 * when the earlier lookups succeed; Initialize, Open and Close all refuse to run otherwise.
 * Callers fill the panel with Initialize before Open and reach the three buttons through the
 * properties to attach their own handlers. Both price rows are computed from the player status in
 * StaticGameVarbs at the moment Initialize runs.
 */
using UnityEngine;

/// <summary>
/// ルビーか所持金の選択画面処理
/// </summary>
public class ShopSelectRubyOrGold : MonoBehaviour {

    /*************************************************
     * メンバ

     **************************************************/

    /// <summary>
    /// 画面開閉状態管理コンポーネント
    /// </summary>
    private CommonOpenClose m_openClose;

    /// <summary>
    /// 名前のテキスト
    /// </summary>
    private GarbezaUIText m_nameText;
    /// <summary>
    /// レア度
    /// </summary>
    private ItemRarityUI m_rarity;
    /// <summary>
    /// 大きめのアイコン用親ゲームオブジェクト
    /// </summary>
    private GameObject m_goIconParent;
    /// <summary>
    /// 大きめのアイコン
    /// </summary>
    private BaseIconUI m_icon;

    /// <summary>
    /// ルビー使用時の支払い親ゲームオブジェクト
    /// </summary>
    private GameObject m_goRubyPaymentParent;
    /// <summary>
    /// ルビー使用時の支払い前のルビー数
    /// </summary>
    private GarbezaUIText m_rubySpendBeforeText;
    /// <summary>
    /// ルビー使用時の支払い後のルビー数
    /// </summary>
    private GarbezaUIText m_rubySpendAfterText;
    /// <summary>
    /// ルビー不足数
    /// </summary>
    private GarbezaUIText m_rubyShortageText;

    /// <summary>
    /// 所持金か0ルビー使用時の支払い親ゲームオブジェクト
    /// </summary>
    private GameObject m_goGoldPaymentParent;
    /// <summary>
    /// 所持金か0ルビー使用時の支払い前の所持金数
    /// </summary>
    private GarbezaUIText m_goldSpendBeforeText;
    /// <summary>
    /// 所持金か0ルビー使用時の支払い後の所持金数
    /// </summary>
    private GarbezaUIText m_goldSpendAfterText;
    /// <summary>
    /// 所持金不足文
    /// </summary>
    private GarbezaUIText m_goldShortageText;

    /// <summary>
    /// Found in Awake and exposed read-only; this class attaches no handlers to them.
    /// </summary>
    private GarbezaUIButton m_cancelButton;
    private GarbezaUIButton m_rubyButton;
    private GarbezaUIButton m_goldButton;

    /// <summary>
    /// 初期化可能かどうか
    /// </summary>
    private bool m_isCanInitialize;

    public CommonOpenClose OpenClose { get { return m_openClose; } }
    public GarbezaUIButton CancelButton { get { return m_cancelButton; } }
    public GarbezaUIButton RubyButton { get { return m_rubyButton; } }
    public GarbezaUIButton GoldButton { get { return m_goldButton; } }

    // GarbezaSystemTextを略す
    private GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }

    /// <summary>
    /// Each lookup that fails returns at once, leaving m_isCanInitialize false so the public
    /// methods only log an error.
    /// </summary>
    void Awake()
    {
        // 画面開閉状態管理コンポーネント
        if (!Utility.ComponentNullCheck<CommonOpenClose>(gameObject, out m_openClose))
        {
            return;
        }

        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(gameObject, "EquipAll/EquipName", out m_nameText))
        {
            return;
        }
        if (!Utility.FindChildAndComponentNullCheck<ItemRarityUI>(gameObject, "EquipAll/RarityAll", out m_rarity))
        {
            return;
        }
        if (!Utility.FindChildNullCheck(transform, "EquipAll/Icon_M_Position", out m_goIconParent))
        {
            return;
        }
        
        if (!Utility.FindChildNullCheck(transform, "RubyAll/NumAll/PaymentAll", out m_goRubyPaymentParent))
        {
            return;
        }
        // Before and After are searched under the payment parent, while the shortage number is
        // searched from this object's root.
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_goRubyPaymentParent, "Before", out m_rubySpendBeforeText))
        {
            return;
        }
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_goRubyPaymentParent, "After", out m_rubySpendAfterText))
        {
            return;
        }
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(gameObject, "RubyAll/NumAll/ShortageAll/Number", out m_rubyShortageText))
        {
            return;
        }

        if (!Utility.FindChildNullCheck(transform, "GoldAll/NumAll/PaymentAll", out m_goGoldPaymentParent))
        {
            return;
        }
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_goGoldPaymentParent, "Before", out m_goldSpendBeforeText))
        {
            return;
        }
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_goGoldPaymentParent, "After", out m_goldSpendAfterText))
        {
            return;
        }
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(gameObject, "GoldAll/NumAll/ShortageAll/Number", out m_goldShortageText))
        {
            return;
        }

        // The three button lookups are chained: the gold button is only searched when both earlier
        // ones were found, and m_isCanInitialize is set below whatever these lookups return.
        if (Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "BackButton", out m_cancelButton)
            && Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "RubyButton", out m_rubyButton))
        {
            Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "GoldButton", out m_goldButton);
        }

        m_isCanInitialize = true;
    }


    /// <summary>
    /// 初期化
    /// Open前に呼び基本情報を入れる
    /// </summary>
    public void Initialize(ShopLineupData lineup)
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }

        if (lineup == null)
        {
            Console.LogError("ShopLineupData null");
            return;
        }

        // パネルに載せる情報を作る

        m_nameText.Text = lineup.Name;

        m_rarity.SetRarity(lineup.Rarity, lineup.EvoRank);

        // The old icon is destroyed before a new one is created, so calling Initialize again for
        // another lineup replaces the icon instead of adding a second one.
        if (m_icon != null)
        {
            Destroy(m_icon.gameObject);
            m_icon = null;
        }
        // The icon is built under the larger icon parent from the lineup's type, then given an
        // ItemData made from the same lineup.
        m_icon = BaseIconUI.CreateUI(m_goIconParent, BaseIconUI.ICON_TYPE.M, lineup.Type);
        m_icon.SetItemData(new ItemData(lineup));

        // ルビー情報
        int preRuby = StaticGameVarbs.PlayerUserStatus.Ruby;
        // When the price exceeds the rubies held, the before/after row is hidden and only the
        // shortage is shown; for 100 rubies and a price of 150, resultRuby is -50 and the text is
        // formatted with 100 and 50.
        int resultRuby = preRuby - lineup.PriceRuby;
        if (resultRuby < 0)
        {
            m_goRubyPaymentParent.SetActive(false);
            m_rubyShortageText.Text = string.Format(SystemText.GetText("txt_shop_0025"), preRuby, -resultRuby);
        }
        else
        {
            m_goRubyPaymentParent.SetActive(true);
            m_rubySpendBeforeText.Text = string.Format(SystemText.GetText("txt_shop_0019"), preRuby);
            m_rubySpendAfterText.Text = string.Format(SystemText.GetText("txt_shop_0038"), resultRuby);
            // Cleared so a shortage message from an earlier Initialize does not stay visible.
            m_rubyShortageText.Text = string.Empty;
        }

        // ゴールド情報
        int preGold = StaticGameVarbs.PlayerUserStatus.Gold;
        // Gold follows the same rules and text keys as rubies, but the two rows are decided
        // independently, so one can show a shortage while the other shows a payment.
        int resultGold = preGold - lineup.PriceGold;
        if (resultGold < 0)
        {
            m_goGoldPaymentParent.SetActive(false);
            m_goldShortageText.Text = string.Format(SystemText.GetText("txt_shop_0025"), preGold, -resultGold);
        }
        else
        {
            m_goGoldPaymentParent.SetActive(true);
            m_goldSpendBeforeText.Text = string.Format(SystemText.GetText("txt_shop_0019"), preGold);
            m_goldSpendAfterText.Text = string.Format(SystemText.GetText("txt_shop_0038"), resultGold);
            m_goldShortageText.Text = string.Empty;
        }
    }

    /// <summary>
    /// 開く
    /// </summary>
    public void Open(System.Action finishCallback = null)
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }

        // The wrapper lets callers omit the callback while CommonOpenClose still receives a
        // non-null delegate.
        m_openClose.Open(delegate
            {
                if (finishCallback != null)
                {
                    finishCallback();
                }
            });
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    /// <param name="finishCallback"></param>
    public void Close(System.Action finishCallback = null)
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }

        // Unlike Open, the callback is passed straight through and may be null.
        m_openClose.Close(finishCallback);
    }
}
