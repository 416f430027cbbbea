/// <summary>
/// Drives a gacha purchase confirmation window. Awake caches the shield, the window, the buttons,
/// the texts and the icons, and sets m_isInitialize only when every lookup succeeds; until then
/// every public method returns without effect. The caller fills the window either with ShowSetting,
/// which shows the balance before and after buying, or with ShortageShowSetting, which shows how
/// much is missing. It then wires the buttons with SetClickCallback and calls Open and Close. Open
/// turns the input shield on before animating, while Close turns it off only after the close
/// animation finishes.
/// </summary>
public class GachaFainalConfirmUI : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Sprite names applied together to the cost icon and the owned-currency icon.
    /// </summary>
    private const string GoldIconName = "item_common_01";
    private const string RubyIconName = "item_common_02";
    private InputShieldUI m_shield;
    private CommonOpenClose m_openClose;
    private GarbezaUIButton m_purchaseButton;
    private GarbezaUIButton m_backButton;
    private GarbezaUIText m_gachaNameText;
    private GarbezaUIText m_gachaCostText;
    private UISprite m_costIconSprite;
    private UISprite m_ownIconSprite;
    private UnityEngine.GameObject m_goBeforeAfterParent;
    private GarbezaUIText m_beforeText;
    private GarbezaUIText m_afterText;
    private UnityEngine.GameObject m_goShortageParent;
    private GarbezaUIText m_shortageText;
    /// <summary>
    /// True only when Awake found every object and component; the public methods check it before
    /// touching any cached field.
    /// </summary>
    private bool m_isInitialize;
    public GachaFainalConfirmUI() {
    }
    private GarbezaSystemText SystemText {
        get {
            return Toolbox.Get<GarbezaSystemText>();
        }
    }
    private void Awake() {
        if (!Utility.FindChildAndComponentNullCheck<InputShieldUI>(base.gameObject, "Shield", out m_shield) || !Utility.FindChildAndComponentNullCheck<CommonOpenClose>(base.gameObject, "WindowAll", out m_openClose)) {
            return;
        }
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(((UnityEngine.Component)m_openClose).gameObject, "PurchaseButton", out m_purchaseButton) || !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(((UnityEngine.Component)m_openClose).gameObject, "BackButton", out m_backButton)) {
            return;
        }
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(((UnityEngine.Component)m_openClose).gameObject, "GachaNameAll/GachaName", out m_gachaNameText) || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(((UnityEngine.Component)m_openClose).gameObject, "CostAll/Number", out m_gachaCostText)) {
            return;
        }
        if (!Utility.FindChildAndComponentNullCheck<UISprite>(((UnityEngine.Component)m_openClose).gameObject, "CostAll/Icon", out m_costIconSprite) || !Utility.FindChildAndComponentNullCheck<UISprite>(((UnityEngine.Component)m_openClose).gameObject, "OwnAll/OwnTitleAll/Icon", out m_ownIconSprite)) {
            return;
        }
        if (!Utility.FindChildNullCheck(((UnityEngine.Component)m_openClose).transform, "OwnAll/NumAll", out m_goBeforeAfterParent) || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_goBeforeAfterParent, "Before", out m_beforeText) || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_goBeforeAfterParent, "After", out m_afterText)) {
            return;
        }
        if (!Utility.FindChildNullCheck(((UnityEngine.Component)m_openClose).transform, "OwnAll/ShortageAll", out m_goShortageParent) || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_goShortageParent, "Text", out m_shortageText)) {
            return;
        }
        m_isInitialize = true;
    }
    public void ShowSetting(string gachaText, int carry, int price, bool isRuby) {
        if (!m_isInitialize) {
            return;
        }
        m_gachaNameText.Text = gachaText;
        // The "#,0" format adds group separators, so 12000 becomes "12,000" in cultures that group
        // with commas.
        m_gachaCostText.Text = string.Format("{0:#,0}", (object)price);
        // Button labels are set through system text IDs, and the purchase label differs between
        // the normal and the shortage mode.
        m_purchaseButton.SystemID = "txt_sys_0007";
        m_backButton.SystemID = "txt_sys_0008";
        // Both sections are toggled explicitly, so the same window can switch between modes and
        // show only one section.
        m_goBeforeAfterParent.SetActive(true);
        m_beforeText.Text = string.Format("{0:#,0}", (object)carry);
        // The after-purchase balance is carry minus price, inserted into a localized format. For
        // example, carry 500 and price 300 give 200.
        m_afterText.Text = string.Format(SystemText.GetText("txt_gacha_0029"), (object)(carry - price));
        m_goShortageParent.SetActive(false);
        SetIconSprite(isRuby);
    }
    public void ShortageShowSetting(string gachaText, int carry, int price) {
        if (!m_isInitialize) {
            return;
        }
        m_gachaNameText.Text = gachaText;
        m_gachaCostText.Text = string.Format("{0:#,0}", (object)price);
        m_purchaseButton.SystemID = "txt_gacha_0020";
        m_backButton.SystemID = "txt_sys_0016";
        m_goBeforeAfterParent.SetActive(false);
        m_goShortageParent.SetActive(true);
        // The localized text receives the amount held and the amount missing. For example, carry
        // 100 and price 300 give 100 and 200.
        m_shortageText.Text = string.Format(SystemText.GetText("txt_gacha_0027"), (object)carry, (object)(price - carry));
        // The shortage mode always shows the ruby icon, whatever currency the gacha uses.
        SetIconSprite(true);
    }
    public void SetClickCallback(System.Action purchaseButtonClickCallback, System.Action backButtonClickCallback) {
        if (!m_isInitialize) {
            return;
        }
        // Assigning the callback replaces any earlier one. A null callback makes the tap do
        // nothing here.
        m_purchaseButton.FinishCallback = new System.Action<GarbezaUIButton>((GarbezaUIButton button) => {
            if ((object)purchaseButtonClickCallback != null) {
                purchaseButtonClickCallback.Invoke();
            }
            return;
        } );
        Utility.DisableMultipleInput(m_purchaseButton);
        m_backButton.FinishCallback = new System.Action<GarbezaUIButton>((GarbezaUIButton button) => {
            if ((object)backButtonClickCallback != null) {
                backButtonClickCallback.Invoke();
            }
            return;
        } );
        Utility.DisableMultipleInput(m_backButton);
    }
    public void Open(System.Action finishCallback = null) {
        if (!m_isInitialize) {
            return;
        }
        // The shield is enabled before the open animation starts, so input behind the window is
        // blocked while it opens.
        m_shield.SetEnable(true);
        m_openClose.Open(new System.Action(() => {
            if ((object)finishCallback != null) {
                finishCallback.Invoke();
            }
            return;
        } ));
    }
    public void Close(System.Action finishCallback = null) {
        if (!m_isInitialize) {
            return;
        }
        m_openClose.Close(new System.Action(() => {
            // The shield is disabled only after the close animation completes, and before the
            // caller's callback runs.
            m_shield.SetEnable(false);
            if ((object)finishCallback != null) {
                finishCallback.Invoke();
            }
            return;
        } ));
    }
    /// <summary>
    /// Sets the cost icon and the owned icon to the same currency.
    /// </summary>
    private void SetIconSprite(bool isRuby) {
        if (isRuby) {
            m_costIconSprite.spriteName = RubyIconName;
            m_ownIconSprite.spriteName = RubyIconName;
        } else {
            m_costIconSprite.spriteName = GoldIconName;
            m_ownIconSprite.spriteName = GoldIconName;
        }
    }
}
