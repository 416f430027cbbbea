/*
 * Holds the shared state and behaviour of item detail popups, whose widgets a subclass looks up in
 * Awake before setting m_isCanInitialize. Open and Close play a TweenScale forward or in reverse,
 * track PopupState through the animation, and turn two input shields on and off around it. Lock
 * helpers swap sprites, change m_itemData.Lock and mirror the lock into the static LockCarryItems
 * table. The evolution helpers build a list of item ids along the EvoTargetId chain, which the
 * subclass's evo button steps through.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ItemDetailBaseUI : MonoBehaviour
{
    /// <summary>
    /// IsOpen counts OpenAnimation as open and IsClose counts CloseAnimation as closed, so repeat
    /// calls made during an animation return at once.
    /// </summary>
    public enum PopupState
    {
        Close,
        CloseAnimation,
        Open,
        OpenAnimation,
        NumOfState,
    }

    protected const string IndicatorPath = "2D/Parts/Common/IndicatorSprite";
    /// <summary>
    /// Added to the caller's offset in Initialize to give m_indicatorOffset.
    /// </summary>
    protected const int IndicatorBaseOffset = -50;

    protected ItemData m_itemData;

    protected int m_evolutionGenealogyIndex;

    /// <summary>
    /// Entry 0 is the item's own Id, followed by the ids along its EvoTargetId chain.
    /// </summary>
    protected List<string> m_evolutionGenealogyList = new List<string>();

    protected GarbezaUIText m_titleText;

    protected GarbezaUIText m_explainText;

    protected TweenScale m_tweenScale;

    protected PopupState m_popupState;

    //Indicator用
    protected int m_indicatorOffset;

    //3つ以上は未対応
    protected GarbezaUIButton m_centerButton;

    protected GarbezaUIButton m_leftButton;

    protected GarbezaUIButton m_rightButton;

    //ロックボタン
    protected GarbezaUIButton m_lockButton;

    protected UISprite m_lockIcon;

    //進化ボタン
    protected GarbezaUIButton m_evoButton;

    protected GarbezaUIText m_evoAddRarityText;

    //背景UIがタップされた時に反応する
    protected InputShieldUI m_shield;

    //表示上消した時や非表示の時でも操作を送らない
    protected InputShieldUI m_frontShield;

    protected bool m_isCanInitialize;

    /// <summary>
    /// Colour the evo rarity text shows while the evo button is enabled.
    /// </summary>
    protected Color m_evoAddRarityTextColor = Color.white;

    public PopupState NowPopupState { get { return m_popupState; } }

    public bool IsOpen
    {
        get { return m_popupState == PopupState.Open || m_popupState == PopupState.OpenAnimation; }
    }

    public bool IsClose
    {
        get { return m_popupState == PopupState.Close || m_popupState == PopupState.CloseAnimation; }
    }

    public GarbezaUIText Title { get { return m_titleText; } }

    public GarbezaUIText Explain { get { return m_explainText; } }

    public GarbezaUIButton CenterButton { get { return m_centerButton; } }

    public GarbezaUIButton LeftButton { get { return m_leftButton; } }

    public GarbezaUIButton RightButton { get { return m_rightButton; } }

    public System.Action ShieldClickCallback { get; set; }

    public System.Action<ItemData> LockCallback { get; set; }

    protected GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }

    protected AssetBundleManager AssetBundleMgr { get { return Toolbox.Get<AssetBundleManager>(); } }

    protected ModelCreator Creator { get { return Toolbox.Get<ModelCreator>(); } }

    public virtual void Open(System.Action finishCallback = null)
    {
        if (m_isCanInitialize == false)
        {
            Console.LogError("Not Initialize");
            return;
        }

        // Opening while already open or opening only runs finishCallback.
        if (IsOpen == true)
        {
            if (finishCallback != null) finishCallback();
            return;
        }

        SetShieldEnable(true);
        // The front shield blocks input while the popup grows and is turned off again when the
        // tween finishes.
        m_frontShield.SetEnable(true, false);

        m_tweenScale.enabled = true;
        m_popupState = PopupState.OpenAnimation;

        EventDelegate.Callback fc =
            () =>
            {
                m_popupState = PopupState.Open;

                m_frontShield.SetEnable(false, false);
                if (finishCallback != null) finishCallback();
            };

        m_tweenScale.SetOnFinished(fc);
        m_tweenScale.PlayForward();

        PlaySe("Play_se_0006");
    }

    public virtual void Close(System.Action finishCallback = null)
    {
        if (m_isCanInitialize == false)
        {
            Console.LogError("Not Initialize");
            return;
        }

        if (IsClose == true)
        {
            if (finishCallback != null) finishCallback();
            return;
        }

        // Input is blocked while the popup shrinks; the finish callback turns off both shields and
        // the tween component.
        m_frontShield.SetEnable(true, false);
        m_popupState = PopupState.CloseAnimation;

        EventDelegate.Callback fc =
            () =>
            {
                m_popupState = PopupState.Close;

                m_tweenScale.enabled = false;

                m_frontShield.SetEnable(false, false);
                SetShieldEnable(false);

                if (finishCallback != null) finishCallback();
            };

        m_tweenScale.SetOnFinished(fc);
        m_tweenScale.PlayReverse();
        PlaySe("Play_se_0007");
    }

    public void SetLockButtonVisible(bool isVisible)
    {
        if (m_lockButton != null)
            m_lockButton.gameObject.SetActive(isVisible);
    }

    public void SetEvoButtonVisible(bool isVisible)
    {
        if (m_evoButton != null)
            m_evoButton.gameObject.SetActive(isVisible);
    }

    public void SetDefaultExplainText()
    {
        if (m_explainText != null)
            m_explainText.SystemID = "txt_sys_0028";
    }

    protected void SetShieldEnable(bool isEnable)
    {
        if (m_isCanInitialize == false)
        {
            Console.LogError("Not Initialize");
            return;
        }

        // Passes the same value to both parameters of SetEnable.
        m_shield.SetEnable(isEnable, isEnable);
    }

    protected void SetFadeCallback(TweenAlpha target, System.Action addCallback)
    {
        // Wraps the action so that a null addCallback is allowed; SetOnFinished sets the target's
        // finish callback to this wrapper.
        EventDelegate.Callback fc =
            () =>
            {
                if (addCallback != null) addCallback();
            };

        target.SetOnFinished(fc);
    }

    protected void ItemLock()
    {
        // Does nothing unless the item, the icon and the button all exist. Only locking raises
        // LockCallback.
        if (m_itemData != null && m_lockIcon != null && m_lockButton != null)
        {
            m_itemData.Lock = 1;
            m_lockIcon.spriteName = "icon_lock_01";
            m_lockButton.SpriteName = "other_0022";
            if (LockCallback != null) LockCallback(m_itemData);
        }
    }

    protected void ItemUnLock()
    {
        if (m_itemData != null && m_lockIcon != null && m_lockButton != null)
        {
            m_itemData.Lock = 0;
            m_lockIcon.spriteName = "icon_lock_03";
            m_lockButton.SpriteName = "b_button_base";
        }
    }

    protected void UpdateLockCarry()
    {
        // Flips the item's entry, keyed by CarryId, in the dictionary for its type, whatever Lock
        // now holds, so it must run exactly once per toggle. Emptied type dictionaries are
        // removed, and the whole table becomes null when no type remains; unlocking the only
        // locked item therefore leaves LockCarryItems null.
        if (m_itemData == null) return;

        if (StaticGameVarbs.LockCarryItems == null)
        {
            StaticGameVarbs.LockCarryItems = new Dictionary<ItemType, Dictionary<int, ItemData>>();
        }

        if (StaticGameVarbs.LockCarryItems.ContainsKey(m_itemData.Type) == false)
        {
            StaticGameVarbs.LockCarryItems.Add(m_itemData.Type, new Dictionary<int, ItemData>());
        }

        var dict = StaticGameVarbs.LockCarryItems[m_itemData.Type];

        if (dict.ContainsKey(m_itemData.CarryId) == false)
        {
            dict.Add(m_itemData.CarryId, m_itemData);
        }
        else
        {
            dict.Remove(m_itemData.CarryId);
        }

        if (dict.Count <= 0)
        {
            StaticGameVarbs.LockCarryItems.Remove(m_itemData.Type);
            if (StaticGameVarbs.LockCarryItems.Count == 0)
            {
                StaticGameVarbs.LockCarryItems = null;
            }
        }
    }

    protected void InitilaizeEvolutionGenealogy(ItemData item)
    {
        // Follows EvoTargetId from a copy of the item, swapping the next form into that copy so
        // its EvoTargetId leads further on. The walk stops at 0 or at the first form whose EvoRank
        // or Rarity exceeds the service limits, and that form is left out; a chain A to B to C
        // with C over the limit gives [A, B].
        if (item == null)
        {
            Console.LogError("ItemData null");
            return;
        }

        m_evolutionGenealogyList.Clear();

        m_evolutionGenealogyList.Add(item.Id.ToString());
        // The index is reset because the list is rebuilt.
        m_evolutionGenealogyIndex = 0;

        var temp = new ItemData(item);
        var isEvoUnplayable = false;
        while (temp.EvoTargetId != 0)
        {
            var idStr = temp.EvoTargetId.ToString();
            switch (item.Type)
            {
                default:
                    Console.LogError("Illegal ItemType = " + m_itemData.Type);
                    return;

                case ItemType.Weapon:
                    {
                        var weaponData = WeaponMaster.GetWeaponData(idStr);
                        if (weaponData.EvoRank > StaticGameVarbs.ServiceStatus.EvoRankMax ||
                            weaponData.Rarity > StaticGameVarbs.ServiceStatus.RarityMax)
                        {
                            isEvoUnplayable = true;
                        }
                        else
                        {
                            temp.Weapon = new WeaponData(weaponData);
                        }
                    }
                    break;

                case ItemType.Costume:
                    {
                        var costumeData = CostumeMaster.GetCostumeData(idStr);
                        if (costumeData.EvoRank > StaticGameVarbs.ServiceStatus.EvoRankMax ||
                            costumeData.Rarity > StaticGameVarbs.ServiceStatus.RarityMax)
                        {
                            isEvoUnplayable = true;
                        }
                        else
                        {
                            temp.Costume = new CostumeData(costumeData);
                        }
                    }
                    break;
            }

            if (isEvoUnplayable == true) break;

            m_evolutionGenealogyList.Add(idStr);
        }
    }

    //切り替える余地あればあり
    protected bool IsEvolution()
    {
        return m_evolutionGenealogyList.Count > 1;
    }

    protected void SetEvoAddRarity(int addRarity)
    {
        // A positive value gives "+n" in red; zero or less gives "-" in white. The colour is only
        // stored here and is applied by SetEvoButtonEnable.
        if (m_evoAddRarityText != null)
        {
            if (addRarity > 0)
            {
                m_evoAddRarityText.Text = string.Format("+{0}", addRarity);
                m_evoAddRarityTextColor = Color.red;
            }
            else
            {
                m_evoAddRarityText.Text = "-";
                m_evoAddRarityTextColor = Color.white;
            }
        }
    }

    protected void SetEvoButtonEnable(bool isEnable)
    {
        if (m_evoButton != null)
            m_evoButton.SetEnable(isEnable, true);

        if (m_evoAddRarityText != null)
        {
            if (isEnable == true)
            {
                m_evoAddRarityText.TextColor = m_evoAddRarityTextColor;
            }
            else
            {
                // When disabled, the stored colour is multiplied component-wise by the button's
                // DisableColor.
                m_evoAddRarityText.TextColor = m_evoButton.DisableColor * m_evoAddRarityTextColor;
            }
        }
    }

    protected GameObject CreateIndicator(GameObject parent)
    {
        var indicator = GarbezaUIUtility.CreateGameObject("IndicatorSsSPlayer", parent, IndicatorPath);
        // Depth comes from m_indicatorOffset, so Initialize must have set it before this runs.
        GarbezaUIUtility.ZtoDepth(indicator, m_indicatorOffset);

        return indicator;
    }

    protected void PlaySe(string seId)
    {
        Toolbox.Get<SoundManager>().PlaySe(seId, null);
    }
}
