/*
 * Runs a filter panel whose toggle buttons each stand for one FilterCategory flag. Awake finds the
 * OK, cancel, clear and three group buttons. It then maps every button under BtnAll, by object
 * name, to a category in m_filterButtonDictionary and gives each one a toggle callback. A button's
 * on or off state lives only in its sprite name. Toggling changes only the sprites;
 * UpdateFilterCategory ORs the lit categories into StaticGameVarbs.FilCategory, and
 * ShowFilterCategory lights the buttons again from that value. Each group button switches its
 * whole group, and its label text tracks whether that group is fully on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// サブメインメニュー、ショップのフィルターUIクラス.
/// </summary>
public class ShopFilter : MonoBehaviour
{
    /// <summary>
    /// The sprite names double as the selection state: IsFilterButtonSelect compares against the on
    /// name, so renaming these sprites changes what counts as selected.
    /// </summary>
    private const string BUTTON_ON_NAME = "button_grn";
    private const string BUTTON_OFF_NAME = "button_gry";

    #region private member

    /// <summary>記憶管理用 OpenCloseコンポーネント.</summary>
    private CommonOpenClose m_openClose = null;

    /// <summary>決定ボタン.</summary>
    private GarbezaUIButton m_okButton = null;

    /// <summary>戻るボタン.</summary>
    private GarbezaUIButton m_cancelButton = null;

    /// <summary>クリアボタン.</summary>
    private GarbezaUIButton m_clearButton = null;

    /// <summary>武器全選択ボタン.</summary>
    private GarbezaUIButton m_allWeaponButton = null;

    /// <summary>Costume全選択ボタン.</summary>
    private GarbezaUIButton m_allCostumeButton = null;

    /// <summary>RubyGold全選択ボタン.</summary>
    private GarbezaUIButton m_allRubyGoldButton = null;

    /// <summary>OpenCloseのオブジェクトが全部登録できたら True.</summary>
    private bool m_isCanInitialize = false;

    /// <summary>各ボタンとボタンにセットされたFilterCategoryとの紐付け. </summary>
    private Dictionary<FilterCategory, GarbezaUIButton> m_filterButtonDictionary = new Dictionary<FilterCategory, GarbezaUIButton>();
    #endregion

    #region public method

    /// <summary>OpenCloseを返す.</summary>
    /// <value>OpenClose.</value>
    public CommonOpenClose OpenClose
    {
        get { return m_openClose; }
    }

    /// <summary>決定ボタンを取得する.</summary>
    /// <value>決定ボタン.</value>
    public GarbezaUIButton OKButton
    {
        get { return m_okButton; }
    }

    /// <summary>戻るボタンを取得する.</summary>
    /// <value>戻るボタン.</value>
    public GarbezaUIButton CancelButton
    {
        get { return m_cancelButton; }
    }

    /// <summary>Gets the system text.</summary>
    /// <value>The system text.</value>
    private GarbezaSystemText SystemText
    {
        get { return Toolbox.Get<GarbezaSystemText>(); }
    }

    #endregion

    #region private method

    /// <summary>初期化処理.</summary>
    private void Awake()
    {
        // Each required lookup returns early on failure, leaving m_isCanInitialize false so Open
        // and Close only log an error.
        if (!Utility.ComponentNullCheck<CommonOpenClose>(this.gameObject, out m_openClose))
        {
            return;
        }

        // OK and cancel are only looked up here; their callbacks are left to callers, who reach
        // them through the OKButton and CancelButton getters.
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(this.gameObject, "OKBtn", out m_okButton) || !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(this.gameObject, "CancelBtn", out m_cancelButton))
        {
            return;
        }

        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(this.gameObject, "ClearButton", out m_clearButton))
        {
            return;
        }

        // The clear button resets sprites and labels only; it does not store the cleared state.
        m_clearButton.FinishCallback = button => { this.FilterClear(); };
        Utility.DisableMultipleInput(m_clearButton);

        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(this.gameObject, "AllWeaponButton", out m_allWeaponButton))
        {
            return;
        }

        // A group button turns its whole group off when every member is on and otherwise turns
        // every member on; for example, with only Sword lit, one tap lights all six weapon
        // buttons.
        m_allWeaponButton.FinishCallback = button =>
        {
            this.SetAllWeaponFilterEnable(!this.IsAllWeaponFilterOn());
        };

        Utility.DisableMultipleInput(m_allWeaponButton);

        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(this.gameObject, "AllCostumeButton", out m_allCostumeButton))
        {
            return;
        }

        m_allCostumeButton.FinishCallback = button =>
        {
            this.SetAllCostumeFilterEnable(!this.IsAllCostumeFilterOn());
        };

        Utility.DisableMultipleInput(m_allCostumeButton);

        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(this.gameObject, "AllRubyGoldButton", out m_allRubyGoldButton))
        {
            return;
        }

        m_allRubyGoldButton.FinishCallback = button =>
        {
            this.SetAllRubyGoldFilterEnable(!this.IsAllRubyGoldFilterOn());
        };

        Utility.DisableMultipleInput(m_allRubyGoldButton);

        // ボタンの全体を探す.
        GameObject objBtnAll = null;

        // Category buttons are collected from every descendant of BtnAll, so each button there
        // must carry one of the names handled below.
        if (!Utility.FindChildNullCheck(this.gameObject.transform, "BtnAll", out objBtnAll))
        {
            return;
        }

        // 子供にある全部のボタンを探す.
        GarbezaUIButton[] btnUIALL = objBtnAll.GetComponentsInChildren<GarbezaUIButton>();
        for (int buttonNumber = 0; buttonNumber < btnUIALL.Length; buttonNumber++)
        {
            // ボタンごとに、どのカテゴリに該当するのか設定する.
            FilterCategory tmpFilter = FilterCategory.None;
            // The switch keys on the GameObject name; each case sets the category and a callback
            // that flips that button and then refreshes its group button's text.
            switch (btnUIALL[buttonNumber].name)
            {
                // 剣.
                case "SwordButton":
                    tmpFilter = FilterCategory.Sword;
                    // Weapon buttons refresh the weapon group label after toggling, so its text
                    // reflects the new all-on state.
                    btnUIALL[buttonNumber].FinishCallback = (button) =>
                        {
                            this.UpdateFilterButtonSelectState(FilterCategory.Sword);
                            this.UpdateAllWeaponButtonText();
                        };
                    break;

                // 槍.
                case "LanceButton":
                    tmpFilter = FilterCategory.Lance;
                    btnUIALL[buttonNumber].FinishCallback = (button) =>
                        {
                            this.UpdateFilterButtonSelectState(FilterCategory.Lance);
                            this.UpdateAllWeaponButtonText();
                        };
                    break;

                // 鎚.
                case "HammerButton":
                    tmpFilter = FilterCategory.Hammer;
                    btnUIALL[buttonNumber].FinishCallback = (button) =>
                        {
                            this.UpdateFilterButtonSelectState(FilterCategory.Hammer);
                            this.UpdateAllWeaponButtonText();
                        };
                    break;

                // 弓.
                case "BowButton":
                    tmpFilter = FilterCategory.Bow;
                    btnUIALL[buttonNumber].FinishCallback = (button) =>
                        {
                            this.UpdateFilterButtonSelectState(FilterCategory.Bow);
                            this.UpdateAllWeaponButtonText();
                        };
                    break;

                // 銃.
                case "GunButton":
                    tmpFilter = FilterCategory.Gun;
                    btnUIALL[buttonNumber].FinishCallback = (button) =>
                        {
                            this.UpdateFilterButtonSelectState(FilterCategory.Gun);
                            this.UpdateAllWeaponButtonText();
                        };
                    break;

                // 杖.
                case "WandButton":
                    tmpFilter = FilterCategory.Wand;
                    btnUIALL[buttonNumber].FinishCallback = (button) =>
                        {
                            this.UpdateFilterButtonSelectState(FilterCategory.Wand);
                            this.UpdateAllWeaponButtonText();
                        };
                    break;

                // 男.
                case "ManCostumeButton":
                    tmpFilter = FilterCategory.ManCostume;
                    // Costume buttons refresh the costume group label instead.
                    btnUIALL[buttonNumber].FinishCallback = (button) =>
                        {
                            this.UpdateFilterButtonSelectState(FilterCategory.ManCostume);
                            this.UpdateAllCostumeButtonText();
                        };
                    break;

                // 女.
                case "WomanCostumeButton":
                    tmpFilter = FilterCategory.WoManCostume;
                    btnUIALL[buttonNumber].FinishCallback = (button) =>
                        {
                            this.UpdateFilterButtonSelectState(FilterCategory.WoManCostume);
                            this.UpdateAllCostumeButtonText();
                        };
                    break;

                // ルビーゴールド.
                case "RubyGoldButton":
                    tmpFilter = FilterCategory.RubyAndGold;
                    // RubyAndGold, Ruby and Gold form the coin group and refresh the coin group
                    // label.
                    btnUIALL[buttonNumber].FinishCallback = (button) =>
                        {
                            this.UpdateFilterButtonSelectState(FilterCategory.RubyAndGold);
                            this.UpdateAllRubyGoldButtonText();
                        };
                    break;

                // ルビー.
                case "RubyButton":
                    tmpFilter = FilterCategory.Ruby;
                    btnUIALL[buttonNumber].FinishCallback = (button) =>
                        {
                            this.UpdateFilterButtonSelectState(FilterCategory.Ruby);
                            this.UpdateAllRubyGoldButtonText();
                        };
                    break;

                // ゴールド.
                case "GoldButton":
                    tmpFilter = FilterCategory.Gold;
                    btnUIALL[buttonNumber].FinishCallback = (button) =>
                        {
                            this.UpdateFilterButtonSelectState(FilterCategory.Gold);
                            this.UpdateAllRubyGoldButtonText();
                        };
                    break;

                // Unknown names are logged and still get DisableMultipleInput, but they stay out
                // of the dictionary, so no filter state is read from them.
                default:
                    Console.LogError("Illegal FilterButton = " + btnUIALL[buttonNumber].name);
                    break;
            }

            // 連打禁止にする.
            Utility.DisableMultipleInput(btnUIALL[buttonNumber]);

            // ボタンが登録されたかを確認する.
            if (tmpFilter != FilterCategory.None)
            {
                // A second button with the same category is logged and ignored; the first one
                // found keeps the mapping.
                if (!m_filterButtonDictionary.ContainsKey(tmpFilter))
                {
                    m_filterButtonDictionary.Add(tmpFilter, btnUIALL[buttonNumber]);
                }
                else
                {
                    Console.LogError("Multiple Registration FilterCategory = " + tmpFilter);
                }
            }
        }

        // Reached only when every lookup succeeded; a missing BtnAll or group button leaves the
        // panel unusable through Open and Close.
        this.m_isCanInitialize = true;
    }

    /// <summary>開く.</summary>
    /// <param name="finishCallback">開ききったら発動.</param>
    public void Open(Action finishCallback = null)
    {
        // Open refuses to run until Awake has completed every lookup.
        if (!this.m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }

        // The wrapper skips a null finishCallback instead of invoking it.
        m_openClose.Open(() =>
        {
            if (finishCallback != null)
            {
                finishCallback();
            }
        });
    }

    /// <summary>閉じる.</summary>
    /// <param name="finishCallback">閉じきったら発動.</param>
    public void Close(Action finishCallback = null)
    {
        if (!this.m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }

        m_openClose.Close(finishCallback);
    }

    /// <summary>
    /// ボタンオプションの状態をセットする.
    /// </summary>
    /// <returns>FilterCategory.</returns>
    public FilterCategory UpdateFilterCategory()
    {
        // Starts from None and ORs in each lit button's flag; for example, Sword and Bow lit gives
        // Sword | Bow, and nothing lit gives None. The result is also written to
        // StaticGameVarbs.FilCategory, which ShowFilterCategory reads.
        FilterCategory category = FilterCategory.None;

        foreach (var filterCategory in m_filterButtonDictionary.Keys)
        {
            if (this.IsFilterButtonSelect(filterCategory))
            {
                category |= (FilterCategory)filterCategory;
            }
        }

        StaticGameVarbs.FilCategory = category;
        return category;
    }

    /// <summary>
    /// ボタンオプションの状態を表示する.
    /// </summary>
    public void ShowFilterCategory()
    {
        // Reads the stored value rather than the buttons, so calling this after toggling without
        // UpdateFilterCategory resets the screen to the last stored filter.
        var category = StaticGameVarbs.FilCategory;

        foreach (var filterCategory in m_filterButtonDictionary.Keys)
        {
            // A key lights only when all of its bits are in the stored value; with Sword | Gun
            // stored, Sword and Gun light and every other registered button turns gray.
            if ((filterCategory & category) == filterCategory)
            {
                this.SetFilterButtonSelectState(filterCategory, true);
            }
            else
            {
                this.SetFilterButtonSelectState(filterCategory, false);
            }
        }
    }

    /// <summary>
    /// フィルターのボタンの状態を切り替える.
    /// </summary>
    /// <param name="category">セットしたいカテゴリ.</param>
    /// <param name="isSelect">Onの状態かにしたいかどうか.</param>
    private void SetFilterButtonSelectState(FilterCategory category, bool isSelect)
    {
        // The dictionary indexer throws for a category whose button was never registered, so every
        // category passed here must have been found under BtnAll.
        m_filterButtonDictionary[category].SpriteName = isSelect ? BUTTON_ON_NAME : BUTTON_OFF_NAME;
    }

    /// <summary>
    /// フィルターのボタンの状態を切り替える.
    /// </summary>
    /// <param name="category">切り替えたいカテゴリ.</param>
    private void UpdateFilterButtonSelectState(FilterCategory category)
    {
        // Flips the state by reading the current sprite, so it works from whatever state
        // ShowFilterCategory or a group button left behind.
        this.SetFilterButtonSelectState(category, !this.IsFilterButtonSelect(category));
    }

    /// <summary>
    /// フィルターのボタンの状態をみる.
    /// </summary>
    /// <param name="category">みたいカテゴリ.</param>
    /// <returns>Onの状態ならTrue,OFFならFalse.</returns>
    private bool IsFilterButtonSelect(FilterCategory category)
    {
        // Selection is read back from the sprite name alone; any sprite other than the on sprite
        // counts as off.
        return (m_filterButtonDictionary[category].SpriteName == BUTTON_ON_NAME);
    }

    /// <summary>すべての武器のフィルタがOnになってるかチェックする.</summary>
    /// <returns>Trueすべての武器ボタンのフィルタがON, False限りでないフィルタがOFFの場合.</returns>
    private bool IsAllWeaponFilterOn()
    {
        // The negated OR of negations is true only when all six weapon buttons are lit; a single
        // gray weapon makes it false.
        return !((!this.IsFilterButtonSelect(FilterCategory.Sword)) ||
            (!this.IsFilterButtonSelect(FilterCategory.Lance)) ||
            (!this.IsFilterButtonSelect(FilterCategory.Hammer)) ||
            (!this.IsFilterButtonSelect(FilterCategory.Bow)) ||
            (!this.IsFilterButtonSelect(FilterCategory.Gun)) ||
            (!this.IsFilterButtonSelect(FilterCategory.Wand)));
    }

    /// <summary>すべての衣装のフィルタがOnになってるかチェックする.</summary>
    /// <returns>Trueすべての衣装ボタンのフィルタがON, False限りでないフィルタがOFFの場合.</returns>
    private bool IsAllCostumeFilterOn()
    {
        // True only when both costume buttons are lit.
        return !((!this.IsFilterButtonSelect(FilterCategory.ManCostume)) || (!this.IsFilterButtonSelect(FilterCategory.WoManCostume)));
    }

    /// <summary>すべてのコインのフィルタがOnになってるかチェックする.</summary>
    /// <returns>TrueすべてのコインボタンのフィルタがON, False限りでないフィルタがOFFの場合.</returns>
    private bool IsAllRubyGoldFilterOn()
    {
        // True only when RubyAndGold, Ruby and Gold are all lit.
        return !((!this.IsFilterButtonSelect(FilterCategory.RubyAndGold)) || (!this.IsFilterButtonSelect(FilterCategory.Ruby)) || (!this.IsFilterButtonSelect(FilterCategory.Gold)));
    }

    /// <summary>フィルターをクリアする.</summary>
    private void FilterClear()
    {
        // Only the sprites are reset; StaticGameVarbs.FilCategory keeps its old value until
        // UpdateFilterCategory runs.
        foreach (var button in m_filterButtonDictionary)
        {
            button.Value.SpriteName = BUTTON_OFF_NAME;
        }

        // All three group labels are refreshed, because clearing can change each group's all-on
        // state.
        this.UpdateAllWeaponButtonText();
        this.UpdateAllCostumeButtonText();
        this.UpdateAllRubyGoldButtonText();
    }

    /// <summary>すべての武器のフィルターをEnable or Disableにセットする.</summary>
    /// <param name="isEnable">Trueすべての武器のフィルターをEnableにセットする, Falseすべての武器のフィルターをDisableにセットする.</param>
    private void SetAllWeaponFilterEnable(bool isEnable)
    {
        // Sets every weapon sprite directly instead of toggling each one, then updates the group
        // label to match.
        this.SetFilterButtonSelectState(FilterCategory.Sword, isEnable);
        this.SetFilterButtonSelectState(FilterCategory.Lance, isEnable);
        this.SetFilterButtonSelectState(FilterCategory.Hammer, isEnable);
        this.SetFilterButtonSelectState(FilterCategory.Bow, isEnable);
        this.SetFilterButtonSelectState(FilterCategory.Gun, isEnable);
        this.SetFilterButtonSelectState(FilterCategory.Wand, isEnable);

        this.UpdateAllWeaponButtonText();
    }

    /// <summary>すべての衣装のフィルターをEnable or Disableにセットする.</summary>
    /// <param name="isEnable">Trueすべての衣装のフィルターをEnableにセットする, Falseすべての衣装のフィルターをDisableにセットする.</param>
    private void SetAllCostumeFilterEnable(bool isEnable)
    {
        this.SetFilterButtonSelectState(FilterCategory.ManCostume, isEnable);
        this.SetFilterButtonSelectState(FilterCategory.WoManCostume, isEnable);

        this.UpdateAllCostumeButtonText();
    }

    /// <summary>すべてのコインのフィルターをEnable or Disableにセットする.</summary>
    /// <param name="isEnable">TrueすべてのコインのフィルターをEnableにセットする, FalseすべてのコインのフィルターをDisableにセットする.</param>
    private void SetAllRubyGoldFilterEnable(bool isEnable)
    {
        this.SetFilterButtonSelectState(FilterCategory.Gold, isEnable);
        this.SetFilterButtonSelectState(FilterCategory.Ruby, isEnable);
        this.SetFilterButtonSelectState(FilterCategory.RubyAndGold, isEnable);

        this.UpdateAllRubyGoldButtonText();
    }

    /// <summary>すべての武器ボタンの表示テキストを更新する.</summary>
    private void UpdateAllWeaponButtonText()
    {
        // The system text ID chooses the label: 0019 when every weapon is lit and 0018 otherwise;
        // costumes pair 0021 with 0020 and coins pair 0023 with 0022 the same way.
        m_allWeaponButton.SystemID = this.IsAllWeaponFilterOn() ? "txt_filter_button_0019" : "txt_filter_button_0018";
    }

    /// <summary>すべての衣装ボタンの表示テキストを更新する.</summary>
    private void UpdateAllCostumeButtonText()
    {
        m_allCostumeButton.SystemID = this.IsAllCostumeFilterOn() ? "txt_filter_button_0021" : "txt_filter_button_0020";
    }

    /// <summary>すべてのコインボタンの表示テキストを更新する.</summary>
    private void UpdateAllRubyGoldButtonText()
    {
        m_allRubyGoldButton.SystemID = this.IsAllRubyGoldFilterOn() ? "txt_filter_button_0023" : "txt_filter_button_0022";
    }

    #endregion
}
