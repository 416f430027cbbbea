/*
 * Shows the result of reinforcing a costume: its current stats, the stats it reaches as experience
 * is added, and a slowly turning 3D model. Awake finds every widget, including fields inherited
 * from ReinforceResultBaseUI, and allows initialization only if all of them exist. Create
 * instantiates the prefab. Initialize fills the current-value side from an ItemData and starts the
 * model download. PlayAddExpAnimation builds a working item, m_duringLevelUpItemData, from
 * StaticGameVarbs.SelectItem with the grade of StaticGameVarbs.EnhancedItem, and
 * UpdateLevelUpStatus recomputes that item's stats so UpdateAfterStatusUI can show it against
 * SelectItem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reinforce Costume Result UI.
/// </summary>
public class ReinforceCostumeResultUI : ReinforceResultBaseUI
{
    /// <summary>
    /// Groups the after-value widgets. It is created along with the instance so Awake can fill its
    /// fields through out parameters.
    /// </summary>
    private AfterStatusUI m_afterStatusUI = new AfterStatusUI();

    private System.Action State { get; set; }
    /// <summary>
    /// Model turn speed in degrees per second. At 20, one full turn takes 18 seconds.
    /// </summary>
    private const float AddRotateAngleY = 20.0f;
    private ItemRarityUI m_itemRarityUI;
    private GarbezaUIText m_itemNameText;
    private GarbezaUIText m_itemLvText;
    private GarbezaUIText m_hpText;
    private GarbezaUIText m_defenseText;
    private GarbezaUIText m_abilityText;
    private UITexture m_abilityIcon;
    private GameObject m_goAbilityBlank;
    private GarbezaUIText m_gradeText;
    private UISprite m_gradeMaxSprite;
    private GameObject m_modelParent;
    private CharacterAnimationPlayer m_modelPlayer;
    /// <summary>
    /// Parent for the loading indicator that ChangeModel creates while the model bundles download.
    /// </summary>
    private GameObject m_goIndicatorParent;


    private void Awake()
    {
        GameObject detailUiObj = null;
        if (!Utility.FindChildNullCheck(this.transform, "DetailUI", out detailUiObj)) { return; }
        if (!Utility.ComponentNullCheck(detailUiObj, out m_tweenScale)) { return; }
        // The popup starts in the Close state, and Skip ignores input until the state is Open.
        m_popupState = ReinforceResultBaseUI.PopupState.Close;

        if (!Utility.FindChildAndComponentNullCheck(detailUiObj, "TitleAll/Title", out m_titleText)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(detailUiObj, "Explain", out m_explainText)) { return; }

        if (!Utility.FindChildAndComponentNullCheck(detailUiObj, "LeftButton", out m_leftButton)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(detailUiObj, "RightButton", out m_rightButton)) { return; }

        GameObject statusAllObj;
        if (!Utility.FindChildNullCheck(detailUiObj.transform, "StatusAll/CostumeAll", out statusAllObj)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(statusAllObj, "Level", out m_itemLvText)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(statusAllObj, "NameAll/Name", out m_itemNameText)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(statusAllObj, "ItemRarityUI", out m_itemRarityUI)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(statusAllObj, "ItemExpUI", out m_itemExpUI)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(statusAllObj, "HPAll/HPNum", out m_hpText)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(statusAllObj, "DefenseAll/DefenseNum", out m_defenseText)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(statusAllObj, "GradeAll/GradeNum", out m_gradeText)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(statusAllObj, "GradeAll/Max", out m_gradeMaxSprite)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(statusAllObj, "AbilityAll/AbilityText", out m_abilityText)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(statusAllObj, "AbilityAll/AbilityIcon", out m_abilityIcon)) { return; }
        if (!Utility.FindChildNullCheck(statusAllObj.transform, "AbilityAll/BlankAll", out m_goAbilityBlank)) { return; }

        if (!Utility.FindChildNullCheck(statusAllObj.transform, "AfterAll/AfterLevelAll", out m_afterStatusUI.m_goLevelParent)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(m_afterStatusUI.m_goLevelParent, "Level", out m_afterStatusUI.m_lvText)) { return; }
        if (!Utility.FindChildNullCheck(statusAllObj.transform, "AfterAll/AfterHPAll", out m_afterStatusUI.m_goHpParent)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(m_afterStatusUI.m_goHpParent, "HPNum", out m_afterStatusUI.m_hpText)) { return; }
        if (!Utility.FindChildNullCheck(statusAllObj.transform, "AfterAll/AfterDefenseAll", out m_afterStatusUI.m_goDefenceParent)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(m_afterStatusUI.m_goDefenceParent, "DefenseNum", out m_afterStatusUI.m_defenseText)) { return; }
        if (!Utility.FindChildNullCheck(statusAllObj.transform, "AfterAll/AfterGradeAll", out m_afterStatusUI.m_goGradeParent)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(m_afterStatusUI.m_goGradeParent, "GradeNum", out m_afterStatusUI.m_gradeText)) { return; }
        if (!Utility.FindChildAndComponentNullCheck(m_afterStatusUI.m_goGradeParent, "Max", out m_afterStatusUI.m_gradeMaxSprite)) { return; }
        if (!Utility.FindChildNullCheck(detailUiObj.transform, "3DCostume", out m_modelParent)) { return; }

        // Both shield lookups share one check, so a missing shield of either kind logs the same
        // message.
        if (!Utility.FindChildAndComponentNullCheck(this.gameObject, "Shield", out m_shield) || !Utility.FindChildAndComponentNullCheck(this.gameObject, "FrontShield", out m_frontShield))
        {
            Console.LogError("The path has been changed");
            return;
        }
        if (!Utility.ComponentNullCheck(this.gameObject, out m_skipCollider)) { return; }
        if (!Utility.FindChildNullCheck(detailUiObj.transform, "LevelUpAnim", out m_goLevelUpAnimPoint)) { return; }

        if (!Utility.FindChildNullCheck(detailUiObj.transform, "IndicatorPoint", out m_goIndicatorParent)) { return; }

        // Set only after every lookup above succeeded. Each public entry point checks this flag
        // before touching a widget.
        m_isCanInitialize = true;
        SetShieldEnable(false);
        m_frontShield.SetEnable(false);
    }

    private void Update()
    {
        if (State != null)
        {
            State();
        }
    }

    /// <summary>
    /// Nulling the parent makes a download that finishes after destruction take the early branch in
    /// ChangeModel, which only releases the bundles.
    /// </summary>
    private void OnDestroy()
    {
        m_modelParent = null;
        m_modelPlayer = null;
    }

    /// <summary>
    /// Enables the skip collider and wraps the caller's callback. The wrapper turns the collider
    /// off and clears itself before calling on, so the finish runs only once. SelectItem stays the
    /// before-values, and the working item becomes the after-values.
    /// </summary>
    public override void PlayAddExpAnimation(Action finishCallback = null)
    {
        if (m_isCanInitialize == false)
        {
            Console.LogError("Not Start Initialize");
            return;
        }

        m_skipCollider.enabled = true;
        m_animationFinishCallback = () =>
        {
            m_skipCollider.enabled = false;
            m_animationFinishCallback = null;
            if (finishCallback != null)
            {
                finishCallback();
            }
        };

        ItemData duringItemData = StaticGameVarbs.SelectItem;
        m_duringLevelUpItemData = new ItemData(duringItemData);
        // The grade comes from the enhanced item, so the after grade shows its final value from
        // the start while the level and stats catch up.
        m_duringLevelUpItemData.Grade = StaticGameVarbs.EnhancedItem.Grade;
        UpdateAfterStatusUI();

        // An item already at max level gets its after-values shown and finishes at once, with no
        // experience animation.
        if (duringItemData.Level >= duringItemData.MaxLevel)
        {
            if (m_animationFinishCallback != null)
            {
                m_animationFinishCallback();
            }
            return;
        }

        SetAddExpAnimation();
    }

    protected override void Skip()
    {
        if (m_popupState != ReinforceResultBaseUI.PopupState.Open)
        {
            return;
        }
        // Skip applies only while the popup is open. It disables the collider and marks the skip,
        // then forces the experience bar to its end state before FixEnhanced.
        m_skipCollider.enabled = false;
        m_isSkip = true;
        m_itemExpUI.EndAnimation();
        FixEnhanced();
    }

    /// <summary>
    /// Recomputes HP and defense for the working item's current level and refreshes the
    /// after-values. Mathf.RoundToInt rounds halves to even, so 152.5 becomes 152 and 153.5 becomes
    /// 154.
    /// </summary>
    protected override void UpdateLevelUpStatus()
    {
        CostumeData costume = m_duringLevelUpItemData.Costume;

        float defense = 0;
        float hp = 0;

        EnhancementMaster.GrowthFormulaCalc(m_duringLevelUpItemData, out defense, out hp);
        costume.NowDefense = Mathf.RoundToInt(defense);
        costume.NowHp = Mathf.RoundToInt(hp);

        // The next-level experience target is fetched only below max level. At max, TargetExp
        // keeps its previous value.
        if (costume.Level < costume.MaxLevel)
        {
            costume.TargetExp = EnhancementMaster.GetTargetExp(ref m_duringLevelUpItemData, (costume.Level + 1));
        }
        UpdateAfterStatusUI();
    }

    /// <summary>
    /// Instantiates the prefab under parent and returns its component. It returns null after
    /// logging when the prefab could not be created.
    /// </summary>
    public static ReinforceCostumeResultUI Create(GameObject parent, string objName = "ReinforceCostumeResult")
    {
        GameObject result = GarbezaUIUtility.CreateGameObject(objName, parent, "2D/Parts/Reinforce/ReinforceCostumeResult");
        if (result == null)
        {
            Console.LogError("Miss ReinforceCostumeResult Create");
            return null;
        }

        ReinforceCostumeResultUI reinforceCostumeResultUI = result.SetComponent<ReinforceCostumeResultUI>();
        return reinforceCostumeResultUI;
    }

    public void Initialize(ItemData itemData, int offset = 0)
    {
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

        // The indicator offset is the given depth offset minus 50. Example: offset 100 gives 50.
        m_indicatorOffset = offset + -50;
        m_titleText.SystemID = "txt_reinforce_0010";
        // The after-value groups stay hidden until an animation or a max-level finish calls
        // UpdateAfterStatusUI.
        m_afterStatusUI.AllOff();
        SetItemData(itemData);
        GarbezaUIUtility.ZtoDepth(gameObject, offset);
    }

    private void SetItemData(ItemData itemData)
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

        CostumeData costumeData = itemData.Costume;
        if (costumeData == null)
        {
            Console.LogError("costumeData null");
            return;
        }

        m_itemNameText.Text = costumeData.Name;
        m_itemRarityUI.SetRarity(costumeData.Rarity, costumeData.EvoRank);
        m_itemLvText.Text = string.Format(SystemText.GetText("txt_sys_0006"), costumeData.Level);

        // Only the max-level case changes the level colour. Below max the text keeps the colour it
        // already has.
        if (costumeData.Level >= costumeData.MaxLevel)
        {
            m_itemLvText.TextColor = GameConst.LEVEL_MAX_COLOR;
        }

        m_itemExpUI.SetItemData(itemData);

        //HPと防御力
        m_hpText.Text = string.Format("{0}", costumeData.FixHp());
        m_defenseText.Text = string.Format("{0}", costumeData.FixDefense());

        // アビリティ
        string abilityIconName = costumeData.Ability.IconName;
        // An ability counts as present when its icon name is non-empty. If the icon is missing
        // from the cache, the previous texture stays, but the ability name is still shown.
        if (!string.IsNullOrEmpty(abilityIconName))
        {
            Texture2D iconTexture = null;
            if (IconCacheLoader.AllCacheDict.TryGetValue(abilityIconName, out iconTexture))
            {
                m_abilityIcon.mainTexture = iconTexture;
            }
            else
            {
                Console.LogError("Not IconCacheLoader.AllCacheDict key = " + abilityIconName);
            }
            m_abilityText.Text = costumeData.Ability.Name;
            m_goAbilityBlank.SetActive(false);
        }
        else
        {
            m_abilityIcon.mainTexture = null;
            m_abilityText.Text = SystemText.GetText("txt_sys_0024");
            m_goAbilityBlank.SetActive(true);
        }

        // グレード
        m_gradeText.TextColor = Color.white;
        // The grade text is reset to white first because SetGrade only ever applies the max colour
        // and never resets it.
        SetGrade(costumeData, m_gradeText, m_gradeMaxSprite);

        ChangeModel(itemData);
    }

    /// <summary>
    /// Replaces the displayed model. It destroys the current children and stops the rotation, then
    /// downloads the model's asset bundles. On success it builds the model under m_modelParent,
    /// plays the ExIdle animation, faces it to 180 degrees and installs the rotation in State. A
    /// load failure is only logged.
    /// </summary>
    public void ChangeModel(ItemData itemData)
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

        string newModelId = itemData.ModelId;
        if (string.IsNullOrEmpty(newModelId))
        {
            Console.LogError("modelId null or empty");
            return;
        }

        // Destroy takes effect at the end of the frame, so old children still exist until then.
        foreach (Transform child in m_modelParent.transform)
        {
            Destroy(child.gameObject);
        }
        // Stops the rotation until the new model is ready.
        State = null;

        string headId = Creator.GetEquipCharaId(itemData);
        Dictionary<string, int> charaModelBundles = Creator.GetCharacterBundleNames(
                                                                    headId,
                                                                    newModelId,
                                                                    string.Empty,
                                                                    LoadAnimType.HomeIdleOnly,
                                                                    string.Empty,
                                                                    IdleAnimType.Ex);
        List<string> bundleList = new List<string>();
        bundleList.AddRange(charaModelBundles.Keys);

        // 本体ごとに必要なインジケーターを取得で作る
        var goIndicator = CreateIndicator(m_goIndicatorParent); 
        AssetBundleManager.Download(
            bundleList.ToArray(),
            (bundles) =>
            {
                // The view was destroyed while downloading, so the callback only releases the
                // bundles.
                if (m_modelParent == null)
                {
                    Toolbox.Get<AssetBundleManager>().Release(bundleList.ToArray());
                    return;
                }

                if (goIndicator != null)
                {
                    goIndicator.transform.parent = null;
                    Destroy(goIndicator);
                }

                ModelBean modelBean = Creator.CreateCharacterNonController(
                                                headId,
                                                newModelId,
                                                string.Empty,
                                                IdleAnimType.Ex);

                GameObject cloneModelObj = modelBean.Body;
                GarbezaUIUtility.SetChild(cloneModelObj, m_modelParent);
                m_modelPlayer = new CharacterAnimationPlayer(modelBean);
                m_modelPlayer.Play(AnimationType.ExIdle);

                Vector3 angles = m_modelParent.transform.eulerAngles;
                angles.y = 180f;
                m_modelParent.transform.eulerAngles = angles;
                State = () =>
                {
                    Vector3 rotationAngle = m_modelParent.transform.eulerAngles;
                    // Each frame adds speed × deltaTime degrees and wraps the angle at 360.
                    // Example: at 60 fps that is about 0.33° per frame.
                    rotationAngle.y = (rotationAngle.y + AddRotateAngleY * Time.deltaTime) % 360;
                    m_modelParent.transform.eulerAngles = rotationAngle;
                };

                // The bundles are released once the model has been built from them.
                Toolbox.Get<AssetBundleManager>().Release(bundleList.ToArray());
            },
            () =>
            {
                Console.LogError("Error Costume Model Load");
            }, ".bndl");
    }

    // NOTE: レベルアップアニメーションに合わせて表示ステータスの算出
    private void UpdateAfterStatusUI()
    {
        CostumeData beforeCostume = StaticGameVarbs.SelectItem.Costume;
        CostumeData afterCostume = m_duringLevelUpItemData.Costume;

        m_itemExpUI.SetItemData(m_duringLevelUpItemData);

        m_afterStatusUI.m_goLevelParent.SetActive(true);
        m_afterStatusUI.m_lvText.Text = string.Format("{0}", afterCostume.Level);
        Utility.SetStatusTextColor(beforeCostume.Level, afterCostume.Level, m_afterStatusUI.m_lvText);
        if (m_duringLevelUpItemData.Level >= m_duringLevelUpItemData.MaxLevel)
        {
            m_afterStatusUI.m_lvText.TextColor = GameConst.LEVEL_MAX_COLOR;
        }

        int before = beforeCostume.FixHp();
        int after = afterCostume.FixHp();
        m_afterStatusUI.m_goHpParent.SetActive(true);
        m_afterStatusUI.m_hpText.Text = string.Format("{0}", after);
        Utility.SetStatusTextColor(before, after, m_afterStatusUI.m_hpText);

        before = beforeCostume.FixDefense();
        after = afterCostume.FixDefense();
        m_afterStatusUI.m_goDefenceParent.SetActive(true);
        m_afterStatusUI.m_defenseText.Text = string.Format("{0}", after);
        Utility.SetStatusTextColor(before, after, m_afterStatusUI.m_defenseText);


        m_afterStatusUI.m_goGradeParent.SetActive(true);
        Utility.SetStatusTextColor(beforeCostume.Luck, afterCostume.Luck, m_afterStatusUI.m_gradeText);
        SetGrade(afterCostume, m_afterStatusUI.m_gradeText, m_afterStatusUI.m_gradeMaxSprite);
    }

    /// <summary>
    /// A luck of 100 or more shows the MAX sprite with empty text. Otherwise the number is shown,
    /// in the max colour once it reaches MaxLuck. Example: Luck 80 with MaxLuck 80 shows "80" in
    /// the max colour, and Luck 100 shows only the sprite.
    /// </summary>
    private void SetGrade(CostumeData costumeData, GarbezaUIText uiText, UISprite sprite)
    {
        if (costumeData.Luck >= 100)
        {
            sprite.enabled = true;
            uiText.Text = string.Empty;
        }
        else
        {
            sprite.enabled = false;
            uiText.Text = string.Format("{0}", costumeData.Luck);
            if (costumeData.Luck >= costumeData.MaxLuck)
            {
                uiText.TextColor = GameConst.LEVEL_MAX_COLOR;
            }
        }
    }

    /// <summary>
    /// Holds the after-value widgets. AllOff hides only the four group parents, so it needs Awake
    /// to have found them first.
    /// </summary>
    private class AfterStatusUI
    {
        public GameObject m_goLevelParent;
        public GameObject m_goHpParent;
        public GameObject m_goDefenceParent;
        public GameObject m_goGradeParent;
        public GarbezaUIText m_lvText;
        public GarbezaUIText m_hpText;
        public GarbezaUIText m_defenseText;
        public GarbezaUIText m_gradeText;
        public UISprite m_gradeMaxSprite;

        public void AllOff()
        {
            m_goLevelParent.gameObject.SetActive(false);
            m_goHpParent.gameObject.SetActive(false);
            m_goDefenceParent.gameObject.SetActive(false);
            m_goGradeParent.gameObject.SetActive(false);
        }
    }
}
