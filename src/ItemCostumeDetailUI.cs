/*
 * Shows a costume item's detail popup: name, rarity, level, experience, HP, defense, ability,
 * grade and a slowly turning 3D model, plus the lock and evolution-preview buttons kept in
 * ItemDetailBaseUI. Awake finds every child widget by path and sets m_isCanInitialize only when
 * all lookups succeed, and Initialize, SetItemData and ChangeModel check that flag first.
 * Initialize wires the button callbacks and then calls SetItemData, which fills the widgets and
 * calls ChangeModel. ChangeModel downloads asset bundles and, in the download callback, builds the
 * model and puts a rotation delegate into State, which Update runs every frame. m_modelLoadId tags
 * each load so that a download finishing after a newer request builds nothing.
 */
using UnityEngine;

public class ItemCostumeDetailUI : ItemDetailBaseUI
{
    /// <summary>
    /// Degrees per second the model turns about Y once built; at 20, a full turn takes 18 seconds.
    /// </summary>
    private const float AddRotateAngleY = 20;

    private ItemRarityUI m_itemRarityUI;

    private GarbezaUIText m_itemNameText;

    private GarbezaUIText m_itemLvText;

    private ItemExpUI m_itemExpUI;

    private GarbezaUIText m_hpText;

    private GarbezaUIText m_defenseText;

    private GarbezaUIText m_abilityText;
    private UITexture m_abilityIcon;
    private GameObject m_goAbilityBlank;

    private GarbezaUIText m_gradeText;

    private UISprite m_gradeMaxSprite;

    private UISprite m_newMarkSprite;

    private GameObject m_modelParent;

    private CharacterAnimationPlayer m_modelPlayer;

    private GameObject m_goIndicatorParent;

    /// <summary>
    /// Raised by one on each ChangeModel call; each download callback compares the value it
    /// captured with this field to tell whether a newer load has replaced it.
    /// </summary>
    private int m_modelLoadId;

    /// <summary>
    /// Per-frame action run by Update; it is null while no model is shown or a load is pending, and
    /// holds the rotation delegate once a model is built.
    /// </summary>
    private System.Action State { get; set; }

    private void Awake()
    {
        GameObject uiTrans = null;
        // Each lookup returns early on failure and leaves m_isCanInitialize false, so later public
        // calls only log. The lock icon and the evo rarity text are searched under buttons found
        // just before them, so those pairs must stay in this order.
        if (Utility.FindChildNullCheck(transform, "DetailUI", out uiTrans) == false) return;

        if (Utility.ComponentNullCheck(uiTrans, out m_tweenScale) == false) return;
        // The popup starts closed; Open and Close in the base class decide what to do from this
        // state.
        m_popupState = PopupState.Close;

        if (Utility.FindChildAndComponentNullCheck(uiTrans, "TitleAll/Title", out m_titleText) == false) return;

        if (Utility.FindChildAndComponentNullCheck(uiTrans, "Explain", out m_explainText) == false) return;

        if (Utility.FindChildAndComponentNullCheck(uiTrans, "CenterButton", out m_centerButton) == false) return;

        if (Utility.FindChildAndComponentNullCheck(uiTrans, "LeftButton", out m_leftButton) == false) return;

        if (Utility.FindChildAndComponentNullCheck(uiTrans, "RightButton", out m_rightButton) == false) return;

        if (Utility.FindChildAndComponentNullCheck(uiTrans, "LockButton", out m_lockButton) == false ||
            Utility.FindChildAndComponentNullCheck(m_lockButton.gameObject, "Root/LockIcon", out m_lockIcon) == false) return;

        if (Utility.FindChildAndComponentNullCheck(uiTrans, "EvoRankButton", out m_evoButton) == false ||
            Utility.FindChildAndComponentNullCheck(m_evoButton.gameObject, "Root/AddRarity", out m_evoAddRarityText) == false) return;

        // Keeps the prefab colour of the evo rarity text as the starting colour; SetEvoAddRarity
        // later replaces it with red or white.
        m_evoAddRarityTextColor = m_evoAddRarityText.TextColor;

        GameObject underTrans = null;
        if (Utility.FindChildNullCheck(uiTrans.transform, "StatusAll/CostumeAll", out underTrans) == false) return;

        if (Utility.FindChildAndComponentNullCheck(underTrans, "Level", out m_itemLvText) == false) return;

        if (Utility.FindChildAndComponentNullCheck(underTrans, "NameAll/Name", out m_itemNameText) == false) return;

        if (Utility.FindChildAndComponentNullCheck(underTrans, "ItemRarityUI", out m_itemRarityUI) == false) return;

        if (Utility.FindChildAndComponentNullCheck(underTrans, "ItemExpUI", out m_itemExpUI) == false) return;

        if (Utility.FindChildAndComponentNullCheck(underTrans, "HPAll/HPNum", out m_hpText) == false) return;

        if (Utility.FindChildAndComponentNullCheck(underTrans, "DefenseAll/DefenseNum", out m_defenseText) == false) return;

        if (Utility.FindChildAndComponentNullCheck(underTrans, "GradeAll/GradeNum", out m_gradeText) == false ||
            Utility.FindChildAndComponentNullCheck(underTrans, "GradeAll/Max", out m_gradeMaxSprite) == false) return;

        if (Utility.FindChildAndComponentNullCheck(underTrans, "AbilityAll/AbilityText", out m_abilityText) == false ||
            Utility.FindChildAndComponentNullCheck(underTrans, "AbilityAll/AbilityIcon", out m_abilityIcon) == false ||
            Utility.FindChildNullCheck(underTrans.transform, "AbilityAll/BlankAll", out m_goAbilityBlank) == false) return;

        if (Utility.FindChildAndComponentNullCheck(underTrans, "New", out m_newMarkSprite) == false) return;

        if (Utility.FindChildNullCheck(uiTrans.transform, "3DCostume", out m_modelParent) == false) return;

        if (Utility.FindChildAndComponentNullCheck(gameObject, "Shield", out m_shield) == false ||
            Utility.FindChildAndComponentNullCheck(gameObject, "FrontShield", out m_frontShield) == false)
        {
            Console.LogError("The path has been changed");
            return;
        }

        if (Utility.FindChildNullCheck(uiTrans.transform, "IndicatorPoint", out m_goIndicatorParent) == false) return;

        // Reached only when every widget above was found.
        m_isCanInitialize = true;

        // Both shields stay off until Open turns them on. This must follow the flag assignment,
        // because SetShieldEnable refuses to run while m_isCanInitialize is false.
        SetShieldEnable(false);
        m_frontShield.SetEnable(false, false);
    }

    private void Start()
    {
        // The lambda reads ShieldClickCallback at click time, so callers may assign it after
        // Start.
        if (m_shield != null)
            m_shield.InputParts.ClickCallback = inputParts =>
            {
                Console.Log("Shield Click");
                if (ShieldClickCallback != null) ShieldClickCallback();
            };
    }

    private void Update()
    {
        if (State != null) State();
    }

    private void OnDestroy()
    {
        // Once m_modelParent is null, a download that finishes later only releases its bundles
        // instead of building a model.
        m_modelPlayer = null;
        m_modelParent = null;
    }

    public static ItemCostumeDetailUI Create(GameObject parent, string objName = "ItemCostumeDetailUI")
    {
        // Instantiates the prefab at this resource path under parent; on failure it logs and
        // returns null, so callers must check the result.
        var gameObject = GarbezaUIUtility.CreateGameObject(objName, parent, "2D/Parts/Item/ItemCostumeDetailUI");
        if (gameObject == null)
        {
            Console.LogError("Miss ItemCostumeDetailUI Create");
            return null;
        }

        var itemCostumeDetailUI = Utility.SetComponent<ItemCostumeDetailUI>(gameObject);
        return itemCostumeDetailUI;
    }

    /// <summary>
    /// 初期化の前にはStartする必要がある
    /// </summary>
    public void Initialize(ItemData itemData, bool isOneButton, int offset = 0)
    {
        // m_isCanInitialize is set only at the end of a successful Awake.
        if (m_isCanInitialize == false)
        {
            Console.LogError("Not Start Initialize");
            return;
        }
        if (itemData == null)
        {
            Console.LogError("itemData null");
            return;
        }

        // Indicator depth is the caller's offset plus IndicatorBaseOffset (-50); for example,
        // offset 10 gives -40.
        m_indicatorOffset = offset + IndicatorBaseOffset;

        // One-button mode shows only the centre button; otherwise the left and right pair is shown
        // and the centre is hidden.
        if (isOneButton == true)
        {
            m_centerButton.gameObject.SetActive(true);
            m_leftButton.gameObject.SetActive(false);
            m_rightButton.gameObject.SetActive(false);
        }
        else
        {
            m_centerButton.gameObject.SetActive(false);
            m_leftButton.gameObject.SetActive(true);
            m_rightButton.gameObject.SetActive(true);
        }

        // Toggles from the current Lock value (0 means unlocked) and then flips the item's entry
        // in LockCarryItems. Only ItemLock raises LockCallback.
        m_lockButton.FinishCallback = (button) =>
        {
            if (m_itemData != null)
            {
                if (m_itemData.Lock == 0)
                {
                    ItemLock();
                }
                else
                {
                    ItemUnLock();
                }
                UpdateLockCarry();
            }
        };
        Utility.DisableMultipleInput(m_lockButton);

        m_evoButton.FinishCallback = (button) =>
        {
            // Cycles through the genealogy and wraps back to index 0, the item itself; with three
            // entries the index goes 0, 1, 2, 0.
            m_evolutionGenealogyIndex++;
            if (m_evolutionGenealogyIndex >= m_evolutionGenealogyList.Count)
            {
                m_evolutionGenealogyIndex = 0;
            }

            // Works on a copy whose costume is swapped, so m_itemData is left unchanged; only the
            // rarity label and the model follow the preview, and the text stats keep showing the
            // real item.
            var previewData = new ItemData(m_itemData);
            previewData.Costume = CostumeMaster.GetCostumeData(m_evolutionGenealogyList[m_evolutionGenealogyIndex]);
            SetEvoAddRarity(previewData.EvoRank);
            ChangeModel(previewData);
        };
        Utility.DisableMultipleInput(m_evoButton);

        // The evo button starts hidden; a caller must show it with SetEvoButtonVisible.
        SetEvoButtonVisible(false);

        SetItemData(itemData);

        // Depth uses the raw offset, while the indicator gets the extra -50 stored above.
        GarbezaUIUtility.ZtoDepth(gameObject, offset);
    }

    /// <summary>
    /// May be called again to switch items: it rebuilds the genealogy (index back to 0), refreshes
    /// every widget and reloads the model.
    /// </summary>
    public void SetItemData(ItemData itemData)
    {
        if (m_isCanInitialize == false)
        {
            Console.LogError("Not Initialize");
            return;
        }
        if (itemData == null)
        {
            Console.LogError("itemData null");
            return;
        }

        var costume = itemData.Costume;
        if (costume == null)
        {
            Console.LogError("costumeData null");
            return;
        }

        m_itemData = itemData;

        // The genealogy is rebuilt first so that the evo button's index and list match the new
        // item.
        InitilaizeEvolutionGenealogy(m_itemData);
        SetEvoAddRarity(m_itemData.EvoRank);

        m_itemNameText.Text = costume.Name;
        m_itemRarityUI.SetRarity(costume.Rarity, costume.EvoRank);

        m_itemLvText.Text = string.Format(SystemText.GetText("txt_sys_0006"), costume.Level);

        // Without IsBaseEnhance, maxLevel equals Level, so the level is always shown in the max
        // colour. For example, Level 30 with MaxLevel 50 is white when IsBaseEnhance is true and
        // max-coloured when it is false.
        var maxLevel = costume.IsBaseEnhance ? costume.MaxLevel : costume.Level;
        if (costume.Level >= maxLevel)
        {
            m_itemLvText.TextColor = GameConst.LEVEL_MAX_COLOR;
        }
        else
        {
            m_itemLvText.TextColor = Color.white;
        }

        m_itemExpUI.SetItemData(itemData);

        m_hpText.Text = string.Format("{0}", costume.FixHp());
        m_defenseText.Text = string.Format("{0}", costume.FixDefense());

        m_itemExpUI.SetItemData(itemData);

        Texture2D iconTexture = null;
        var iconName = costume.Ability.IconName;
        if (string.IsNullOrEmpty(iconName) == false)
        {
            // Icons come only from the preloaded cache; a missing key logs and leaves the previous
            // texture on the icon.
            if (IconCacheLoader.AllCacheDict.TryGetValue(iconName, out iconTexture))
            {
                m_abilityIcon.mainTexture = iconTexture;
            }
            else
            {
                Console.LogError("Not IconCacheLoader.AllCacheDict key = " + iconName);
            }
            m_abilityText.Text = costume.Ability.Name;

            m_goAbilityBlank.SetActive(false);
        }
        else
        {
            // With no ability the icon is cleared, a placeholder text is shown and the blank
            // overlay is turned on.
            m_abilityIcon.mainTexture = null;
            m_abilityText.Text = SystemText.GetText("txt_sys_0024");

            m_goAbilityBlank.SetActive(true);
        }

        // Luck of 100 or more shows the Max sprite with an empty number. Below that, the number is
        // shown and turns max-coloured once it reaches MaxLuck; for example, Luck 40 with MaxLuck
        // 40 shows "40" in the max colour.
        if (costume.Luck >= 100)
        {

            m_gradeMaxSprite.enabled = true;
            m_gradeText.Text = string.Empty;
        }
        else
        {
            m_gradeMaxSprite.enabled = false;

            m_gradeText.Text = string.Format("{0}", costume.Luck);

            if (costume.Luck >= costume.MaxLuck)
            {
                m_gradeText.TextColor = GameConst.LEVEL_MAX_COLOR;
            }
            else
            {
                m_gradeText.TextColor = Color.white;
            }
        }

        // Any nonzero NewGet shows the new mark.
        m_newMarkSprite.gameObject.SetActive(itemData.NewGet != 0);

        ChangeModel(itemData);

        // ItemLock also raises LockCallback, so loading an item that is already locked fires that
        // callback.
        if (m_itemData.Lock == 0) //1はLOCKだぞ
        {
            ItemUnLock();
        }
        else
        {
            ItemLock();
        }
    }

    private void ChangeModel(ItemData itemData)
    {
        // Clears the old model, stops the rotation and disables the evo button before downloading.
        // Success and failure both remove the loading indicator. An early return in the head
        // lookup below leaves the popup with no model and the evo button disabled.
        if (m_isCanInitialize == false)
        {
            Console.LogError("Not Initialize");
            return;
        }
        if (itemData == null)
        {
            Console.LogError("itemData null");
            return;
        }

        var modelId = itemData.ModelId;
        if (string.IsNullOrEmpty(modelId))
        {
            Console.LogError("modelId null or empty");
            return;
        }

        foreach (Transform child in m_modelParent.transform)
        {
            Destroy(child.gameObject);
        }
        State = null;
        SetEvoButtonEnable(false);
        // Captured by both callbacks so they can detect a newer request.
        var loadId = ++m_modelLoadId;

        var headId = string.Empty;
        // An unequipped item (EquipId 0) viewed in Change list mode with a character selected
        // borrows that character's model as the head. A missing or null dictionary entry logs an
        // error and aborts. In every other case the head comes from Creator.GetEquipCharaId.
        if (itemData.EquipId == 0 && StaticGameVarbs.ItListType == ItemListType.Change && StaticGameVarbs.SelectCharaId != 0)
        {
            var charaIdStr = StaticGameVarbs.SelectCharaId.ToString();
            CharacterData charaData;
            if (StaticGameVarbs.UniqueCharacterList.TryGetValue(charaIdStr, out charaData))
            {
                if (charaData != null)
                {
                    headId = charaData.ModelId;
                }
                else
                {
                    Console.LogError(string.Format("StaticGameVarbs.UniqueCharacterList[{0}] = null", charaIdStr));
                    return;
                }
            }
            else
            {
                Console.LogError(string.Format("Illegal key StaticGameVarbs.UniqueCharacterList[{0}]", charaIdStr));
                return;
            }
        }
        else
        {
            headId = Creator.GetEquipCharaId(itemData);
        }

        var bundleNameDict = Creator.GetCharacterBundleNames(headId, modelId, "", LoadAnimType.HomeIdleOnly, "", IdleAnimType.Ex);
        var bundleList = new System.Collections.Generic.List<string>();
        // Only the dictionary's keys are used, as the bundle names to download.
        bundleList.AddRange(bundleNameDict.Keys);

        // Shown while the download runs; removed in whichever callback fires.
        var goIndicator = CreateIndicator(m_goIndicatorParent);

        AssetBundleMgr.Download(
            bundleList.ToArray(),
            (bundles) =>
            {
                // The view was torn down during the download, so it only releases the bundles.
                if (m_modelParent == null)
                {
                    Toolbox.Get<AssetBundleManager>().Release(bundleList.ToArray());
                    return;
                }

                if (goIndicator != null)
                {
                    // Detaching first removes the indicator from the hierarchy at once, because
                    // Unity's Destroy only takes effect at the end of the frame.
                    goIndicator.transform.parent = null;
                    Destroy(goIndicator);
                }

                // A newer model load has started since this one, so build nothing.
                if (loadId != m_modelLoadId)
                {
                    Toolbox.Get<AssetBundleManager>().Release(bundleList.ToArray());
                    return;
                }

                var bean = Creator.CreateCharacterNonController(headId, modelId, "", IdleAnimType.Ex);
                var model = bean.Body;

                GarbezaUIUtility.SetChild(model, m_modelParent);
                m_modelPlayer = new CharacterAnimationPlayer(bean);
                m_modelPlayer.Play(AnimationType.ExIdle);

                // Each new model starts from the same facing, whatever angle the previous model's
                // rotation had reached.
                var modelEuler = m_modelParent.transform.eulerAngles;
                modelEuler.y = 180f; //固定になるのは仕様
                m_modelParent.transform.eulerAngles = modelEuler;

                State =
                    () =>
                    {
                        var euler = m_modelParent.transform.eulerAngles;
                        // Adds 20 degrees per second times the frame time and wraps the result at
                        // 360; a 0.5 s frame from 350 gives 360 % 360 = 0.
                        euler.y = (euler.y + AddRotateAngleY * Time.deltaTime) % 360;
                        m_modelParent.transform.eulerAngles = euler;
                    };

                // The evo button is enabled again only when the genealogy has more than one entry.
                if (IsEvolution() == true)
                {
                    SetEvoButtonEnable(true);
                }

                Toolbox.Get<AssetBundleManager>().Release(bundleList.ToArray());
            },
            () =>
            {
                Console.LogError("Error Costume Model Load");
                if (goIndicator != null)
                {
                    goIndicator.transform.parent = null;
                    Destroy(goIndicator);
                }
                // After a failure the button is enabled again only if the view still exists, this
                // load is still the latest and an evolution exists.
                if (m_modelParent != null && loadId == m_modelLoadId && IsEvolution() == true)
                {
                    SetEvoButtonEnable(true);
                }
            },
            ".bndl"
        );
    }
}
