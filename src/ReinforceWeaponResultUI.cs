/*
 * Displays the result popup of a weapon reinforcement. Awake looks up every child widget under
 * DetailUI and sets m_isCanInitialize only when all lookups succeed; the public entry points log
 * an error and do nothing otherwise. Initialize fills the current status panel from an ItemData
 * and starts an asynchronous load of the weapon model, plus an arrow model for bows, which then
 * spins through the State delegate run each Update. PlayAddExpAnimation builds a working copy of
 * StaticGameVarbs.SelectItem carrying the enhanced grade, and UpdateLevelUpStatus and
 * UpdateAfterStatusUI refresh the after-status panel from that copy against the original. Skip
 * ends the experience animation early while the popup is open.
 */
using UnityEngine;

public class ReinforceWeaponResultUI : ReinforceResultBaseUI
{
    /// <summary>
    /// Multiplied by Time.deltaTime in the rotation state, so a full turn takes 360 / 20 = 18
    /// seconds.
    /// </summary>
    const float AddRotateAngleY = 20f; // 1秒に回転する角度
    ItemRarityUI m_itemRarityUI;
    GarbezaUIText m_itemNameText;
    GarbezaUIText m_itemLvText;
    GarbezaUIText m_itemAttackText;
    GarbezaUIText m_itemAttackSpeedText;
    GarbezaUIText m_gradeText;
    UISprite m_gradeMaxSprite;
    GarbezaUIText m_itemRangeText;
    GarbezaUIText m_itemAttackTypeText;
    GarbezaUIText m_itemSpAttackText;
    WeaponModelRegulation m_weaponModelRegulation;
    GameObject m_goIndicatorParent;
    /// <summary>
    /// Holds the after-enhancement level, attack and grade widgets; it is created here so Awake can
    /// write its fields through out parameters.
    /// </summary>
    AfterStatusUI m_afterStatusUI = new AfterStatusUI();

    class AfterStatusUI
    {
        public GameObject m_goLevelParent;
        public GameObject m_goAttackParent;
        public GameObject m_goGradeParent;

        public GarbezaUIText m_lvText;
        public GarbezaUIText m_attackText;
        public GarbezaUIText m_gradeText;
        public UISprite m_gradeMaxSprite;

        /// <summary>
        /// Hides all three after-status rows, so a freshly initialized popup shows only current
        /// values until UpdateAfterStatusUI turns the rows back on.
        /// </summary>
        public void AllOff()
        {
            m_goLevelParent.gameObject.SetActive(false);
            m_goAttackParent.gameObject.SetActive(false);
            m_goGradeParent.gameObject.SetActive(false);
        }
    }

    void Awake()
    {
        GameObject detailUI;
        // Each lookup returns early on failure, which leaves m_isCanInitialize false so later
        // calls refuse to run.
        if (!Utility.FindChildNullCheck(transform, "DetailUI", out detailUI)) return;
        if (!Utility.ComponentNullCheck(detailUI, out m_tweenScale)) return;
        m_popupState = PopupState.Close;

        if (!Utility.FindChildAndComponentNullCheck(detailUI, "TitleAll/Title", out m_titleText)) return;
        if (!Utility.FindChildAndComponentNullCheck(detailUI, "Explain", out m_explainText)) return;

        if (!Utility.FindChildAndComponentNullCheck(detailUI, "LeftButton", out m_leftButton)) return;
        if (!Utility.FindChildAndComponentNullCheck(detailUI, "RightButton", out m_rightButton)) return;

        GameObject weaponAll;
        if (!Utility.FindChildNullCheck(detailUI.transform, "StatusAll/WeaponAll", out weaponAll)) return;
        if (!Utility.FindChildAndComponentNullCheck(weaponAll, "Level", out m_itemLvText)) return;
        if (!Utility.FindChildAndComponentNullCheck(weaponAll, "NameAll/Name", out m_itemNameText)) return;
        if (!Utility.FindChildAndComponentNullCheck(weaponAll, "ItemRarityUI", out m_itemRarityUI)) return;
        if (!Utility.FindChildAndComponentNullCheck(weaponAll, "ItemExpUI", out m_itemExpUI)) return;
        if (!Utility.FindChildAndComponentNullCheck(weaponAll, "AttackAll/AttackNum", out m_itemAttackText)) return;
        if (!Utility.FindChildAndComponentNullCheck(weaponAll, "AttackSpeedAll/AttackSpeedNum", out m_itemAttackSpeedText)) return;
        if (!Utility.FindChildAndComponentNullCheck(weaponAll, "GradeAll/GradeNum", out m_gradeText)) return;
        if (!Utility.FindChildAndComponentNullCheck(weaponAll, "GradeAll/Max", out m_gradeMaxSprite)) return;
        if (!Utility.FindChildAndComponentNullCheck(weaponAll, "RangeAll/RangeNum", out m_itemRangeText)) return;
        if (!Utility.FindChildAndComponentNullCheck(weaponAll, "AttackTypeAll/AttackTypeNum", out m_itemAttackTypeText)) return;
        if (!Utility.FindChildAndComponentNullCheck(weaponAll, "SPAttackAll/SPAttackText", out m_itemSpAttackText)) return;

        // アフターステータスUIまわり
        if (!Utility.FindChildNullCheck(weaponAll.transform, "AfterAll/AfterLevelAll", out m_afterStatusUI.m_goLevelParent)) return;
        if (!Utility.FindChildAndComponentNullCheck(m_afterStatusUI.m_goLevelParent, "Level", out m_afterStatusUI.m_lvText)) return;
        if (!Utility.FindChildNullCheck(weaponAll.transform, "AfterAll/AfterAttackAll", out m_afterStatusUI.m_goAttackParent)) return;
        if (!Utility.FindChildAndComponentNullCheck(m_afterStatusUI.m_goAttackParent, "AttackNum", out m_afterStatusUI.m_attackText)) return;
        if (!Utility.FindChildNullCheck(weaponAll.transform, "AfterAll/AfterGradeAll", out m_afterStatusUI.m_goGradeParent)) return;
        if (!Utility.FindChildAndComponentNullCheck(m_afterStatusUI.m_goGradeParent, "GradeNum", out m_afterStatusUI.m_gradeText)) return;
        if (!Utility.FindChildAndComponentNullCheck(m_afterStatusUI.m_goGradeParent, "Max", out m_afterStatusUI.m_gradeMaxSprite)) return;

        GameObject threeDObject;
        if (!Utility.FindChildNullCheck(detailUI.transform, "3DObject", out threeDObject)) return;

        GameObject weaponModel;
        // The model root must carry WeaponModelRegulation, whose base points receive the loaded
        // models and whose transform the rotation state turns.
        if (!Utility.FindChildNullCheck(threeDObject.transform, "WeaponAll", out weaponModel)
            || !Utility.ComponentNullCheck(weaponModel, out m_weaponModelRegulation))
        {
            Console.LogError("The path has been changed");
            return;
        }

        // Both shields are looked up on this object itself rather than under DetailUI.
        if (!Utility.FindChildAndComponentNullCheck(gameObject, "Shield", out m_shield)
            || !Utility.FindChildAndComponentNullCheck(gameObject, "FrontShield", out m_frontShield))
        {
            Console.LogError("The path has been changed");
            return;
        }
        if (!Utility.ComponentNullCheck(gameObject, out m_skipCollider)) return;

        if (!Utility.FindChildNullCheck(detailUI.transform, "LevelUpAnim", out m_goLevelUpAnimPoint)) return;

        if (!Utility.FindChildNullCheck(detailUI.transform, "IndicatorPoint", out m_goIndicatorParent)) return;

        // Reached only after every lookup above has succeeded.
        m_isCanInitialize = true;

        SetShieldEnable(false);
        m_frontShield.SetEnable(false);
    }

    /// <summary>
    /// Per-frame action: null when idle, set to the rotation closure once a model finishes loading,
    /// and cleared at the start of each ChangeWeaponModel so an old rotation stops before new
    /// models arrive.
    /// </summary>
    System.Action State { get; set; }

    void Update()
    {
        if (null != State)
        {
            State();
        }
    }

    void OnDestroy()
    {
        // A download that completes after destruction finds this null and only releases its
        // bundles instead of touching the model root.
        m_weaponModelRegulation = null;
    }
    
    /// <summary>
    /// パラメータアップアニメーション
    /// </summary>
    /// <param name="finishCallback">アニメーション終了後に呼ばれる</param>
    public override void PlayAddExpAnimation(System.Action finishCallback = null)
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Start Initialize");
            return;
        }

        // The skip collider is enabled only while the animation runs; the finish callback and Skip
        // both turn it off again.
        m_skipCollider.enabled = true;

        // Wraps the caller's callback so cleanup runs and the field is cleared before
        // finishCallback is invoked, making the wrapper one-shot.
        m_animationFinishCallback = () =>
        {
            m_skipCollider.enabled = false;
            m_animationFinishCallback = null;

            // アニメーション終了後に呼ぶ
            if (null != finishCallback)
            {
                finishCallback();
            }
        };

        ItemData itemData = StaticGameVarbs.SelectItem;

        // レベルUP中は武器レベル、経験値、ステータスのみ変わるので
        // 進化したItemDataのコピーを作成して、レベルをベースに戻す
        m_duringLevelUpItemData = new ItemData(itemData);
        // The copy keeps the pre-enhancement level and experience but takes the enhanced grade, so
        // the grade row shows its final value for the whole level-up animation.
        m_duringLevelUpItemData.Grade = StaticGameVarbs.EnhancedItem.Grade;

        UpdateAfterStatusUI();

        // A weapon already at max level gets no experience animation; the finish callback runs
        // right after the after-status panel is shown.
        if (itemData.Level >= itemData.MaxLevel)
        {
            if (null != m_animationFinishCallback)
            {
                m_animationFinishCallback();
            }
            return;
        }

        // 経験値アニメーションスタート
        SetAddExpAnimation();
    }

    /// <summary>
    /// アニメーションスキップ
    /// </summary>
    protected override void Skip()
    {
        // Skipping is ignored unless the popup is fully open.
        if (m_popupState != PopupState.Open)
        {
            return;
        }

        m_skipCollider.enabled = false;

        // スキップ時、終了処理と時間短縮処理
        m_isSkip = true;

        // 経験値アニメーション終了
        m_itemExpUI.EndAnimation();

        // レベルUPのスキップ
        FixEnhanced();
    }

    /// <summary>
    /// 進化するエフェクトでのみ変数アニメーションをさせる
    /// </summary>
    protected override void UpdateLevelUpStatus()
    {
        // Only the Weapon of the during-level-up copy is changed; StaticGameVarbs.SelectItem is
        // left as is, so UpdateAfterStatusUI can still compare against it.
        WeaponData weaponData = m_duringLevelUpItemData.Weapon;

        float attack = 0;
        float luck = 0;

        EnhancementMaster.GrowthFormulaCalc(m_duringLevelUpItemData, out attack, out luck);
        // Attack is recomputed from the copy's current state and rounded to the nearest integer;
        // Mathf.RoundToInt sends halves to the even number, so 123.5 becomes 124 and 122.5 becomes
        // 122.
        weaponData.NowAttack = (int)Mathf.RoundToInt(attack);

        // 経験値取得
        if (weaponData.Level < weaponData.MaxLevel)
        {
            // The next target is looked up for Level + 1, so it is fetched only while another
            // level exists.
            weaponData.TargetExp = EnhancementMaster.GetTargetExp(ref m_duringLevelUpItemData, weaponData.Level + 1);
        }

        UpdateAfterStatusUI();

        // 経験値はアニメーションで行うので経験値更新の必要なし
    }

    /// <summary>
    /// 作成 (Load)
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="objName"></param>
    public static ReinforceWeaponResultUI Create(GameObject parent, string objName = "ReinforceWeaponResult")
    {
        // Instantiates the prefab at this resource path under parent and then attaches this
        // component; returns null if the prefab could not be created.
        GameObject go = GarbezaUIUtility.CreateGameObject(objName, parent, "2D/Parts/Reinforce/ReinforceWeaponResult");

        if (go == null)
        {
            Console.LogError("Miss ReinforceWeaponResult Create");
            return null;
        }

        ReinforceWeaponResultUI reinforceWeaponResultUI = Utility.SetComponent<ReinforceWeaponResultUI>(go);

        return reinforceWeaponResultUI;
    }

    //-------------------
    // Initialize
    //-------------------

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="itemData"></param>
    /// <param name="offset"></param>
    public void Initialize(ItemData itemData, int offset = 0)
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Start Initialize ");
            return;
        }

        if (itemData == null)
        {
            Console.LogError("itemData null");
            return;
        }

        // Stored for the loading indicator, shifted down by 50; for example, an offset of 100
        // gives 50, and the default of 0 gives -50.
        m_indicatorOffset = offset - 50;

        m_titleText.SystemID = "txt_reinforce_0010";

        m_afterStatusUI.AllOff();
        SetItemData(itemData);

        GarbezaUIUtility.ZtoDepth(gameObject, offset); // 配下にスプライトが存在しないのでここで変更
    }

    /// <summary>
    /// ステータス情報の更新
    /// </summary>
    /// <param name="itemData"></param>
    void SetItemData(ItemData itemData)
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }

        if (itemData == null)
        {
            Console.LogError("itemData null");
            return;
        }
        // Only weapon items are shown; an item without weapon data logs an error and leaves the
        // panel unchanged.
        WeaponData weaponData = itemData.Weapon;
        if (weaponData == null)
        {
            Console.LogError("weaponData null");
            return;
        }

        m_itemNameText.Text = weaponData.Name;
        m_itemRarityUI.SetRarity(weaponData.Rarity, weaponData.EvoRank);
        m_itemLvText.Text = string.Format(SystemText.GetText("txt_sys_0006"), weaponData.Level);

        // At or above max level, the level text switches to the max colour.
        if (weaponData.Level >= weaponData.MaxLevel)
        {
            m_itemLvText.TextColor = GameConst.LEVEL_MAX_COLOR;
        }

        m_itemExpUI.SetItemData(itemData);

        m_itemAttackText.Text = string.Format("{0}", weaponData.FixAttack());
        m_itemAttackSpeedText.Text = string.Format("{0}", weaponData.AttackSpanFrame);

        m_itemRangeText.Text = string.Format("{0}", weaponData.Range);
        m_itemAttackTypeText.Text = weaponData.GetAttackType();

        // Grade
        m_gradeText.TextColor = Color.white;
        // The colour is reset to white first because SetGrade only ever applies the max colour and
        // never clears it.
        SetGrade(weaponData, m_gradeText, m_gradeMaxSprite);

        m_itemSpAttackText.Text = weaponData.GetSpAtkText();

        ChangeWeaponModel(weaponData.ModelId, weaponData.WeaponType);
    }

    /// <summary>
    /// 武器モデル変更 (Load)
    /// </summary>
    /// <param name="modelId"></param>
    /// <param name="weaponType"></param>
    void ChangeWeaponModel(string modelId, WeaponType weaponType)
    {
        Console.Log(string.Format("Weapon ModelID : {0}\nWeapon Type : {1}", modelId, weaponType));

        if (!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }

        if (string.IsNullOrEmpty(modelId))
        {
            Console.LogError("modelId null or empty");
            return;
        }

        // 先に、モデルポイントを全部消す
        {
        // Destroys every child under the base points for ModelType values 0 through 6, so models
        // from an earlier call do not pile up.
        for (int i = 0; i < 7; ++i)
        {
            GameObject modelPoint = m_weaponModelRegulation.GetModelBasePoint((WeaponModelRegulation.ModelType)i);

            foreach (Transform transform in modelPoint.transform)
            {
                Destroy(transform.gameObject);
            }
        }
        }
        // Stops any rotation until the new model has loaded.
        State = null;

        System.Collections.Generic.List<string> bundleList = new System.Collections.Generic.List<string>();
        // Index 0 is always the weapon bundle, and for bows index 1 is the arrow bundle; the load
        // callback reads them by position.
        bundleList.Add(modelId);

        if (weaponType == WeaponType.Bow)
        {
            bundleList.Add(ModelStaticData.GetChangeBowArrowPrefix(modelId));
        }

        // The indicator is shown while the download runs and is destroyed in the success callback.
        GameObject goIndicator = CreateIndicator(m_goIndicatorParent);

        this.AssetBundleManager.Download(bundleList.ToArray(),
        (bundles) =>
        {
            // The popup was destroyed during the download, since OnDestroy nulls this field, so
            // only the bundles are released.
            if (m_weaponModelRegulation == null)
            {
                Toolbox.Get<AssetBundleManager>().Release(bundleList.ToArray());
                return;
            }

            if (goIndicator != null)
            {
                // Detaching removes the indicator from the hierarchy at once, because Destroy only
                // takes effect at the end of the frame.
                goIndicator.transform.parent = null;
                Destroy(goIndicator);
            }

            // 近接の場合、武器。遠距離の場合、弓があれば矢も作る
            WeaponModelRegulation.ModelType type = WeaponModelRegulation.ConvertWeaponTypeToModelType(weaponType);

            // The weapon is placed under the base point that matches its weapon type, and the
            // adjustment component then recentres it.
            GameObject gameObj = Creator.CreateWeapon(bundleList[0]);
            GarbezaUIUtility.SetChild(gameObj, m_weaponModelRegulation.GetModelBasePoint(type));

            // 中央にオブジェクトを合わせる為の処理
            WeaponModelPositionAdjustment weaponModelPositionAdjustment = Utility.SetComponent<WeaponModelPositionAdjustment>(gameObj);
            weaponModelPositionAdjustment.AdjustmentCenterPosition();

            // Bows also get the arrow model from bundleList[1], placed under the Arrow base point.
            if (type == WeaponModelRegulation.ModelType.Bow)
            {
                gameObj = Creator.CreateWeapon(bundleList[1]);
                GarbezaUIUtility.SetChild(gameObj, m_weaponModelRegulation.GetModelBasePoint(WeaponModelRegulation.ModelType.Arrow));

                // 中央にオブジェクトを合わせる為の処理
                weaponModelPositionAdjustment = Utility.SetComponent<WeaponModelPositionAdjustment>(gameObj);
                weaponModelPositionAdjustment.AdjustmentCenterPosition();
            }

            // Rotation restarts from zero for each new model.
            m_weaponModelRegulation.transform.eulerAngles = Vector3.zero;

            // 回転アニメ
            State = () =>
            {
                Vector3 angle = m_weaponModelRegulation.transform.eulerAngles;

                // Adds the per-second angle scaled by frame time and wraps at 360; for example,
                // with a 0.1 s frame, 355 becomes 357, and 359 becomes 361 % 360 = 1.
                angle.y = (angle.y + AddRotateAngleY * Time.deltaTime) % 360f;
                    
                m_weaponModelRegulation.transform.eulerAngles = angle;
            };

            // The bundles are released right after the models have been instantiated from them.
            Toolbox.Get<AssetBundleManager>().Release(bundleList.ToArray());

        },
        () =>
        {
            Console.LogError("Error Weapon Model Load");
        },
        ".bndl");
    }

    /// <summary>
    /// 強化後ステータスUIの更新
    /// </summary>
    void UpdateAfterStatusUI()
    {
        // bef is the unchanged selected item and af the during-level-up copy, so each row compares
        // the original against the current animated values.
        WeaponData bef = StaticGameVarbs.SelectItem.Weapon;
        WeaponData af = m_duringLevelUpItemData.Weapon;

        m_itemExpUI.SetItemData(m_duringLevelUpItemData);

        m_afterStatusUI.m_goLevelParent.SetActive(true);

        m_afterStatusUI.m_lvText.Text = string.Format("{0}", af.Level);
        // The colour shows the change from bef to af; the max-level check below overrides it.
        Utility.SetStatusTextColor(bef.Level, af.Level, m_afterStatusUI.m_lvText);

        if (m_duringLevelUpItemData.Level >= m_duringLevelUpItemData.MaxLevel)
        {
            m_afterStatusUI.m_lvText.TextColor = GameConst.LEVEL_MAX_COLOR;
        }

        int befAttack = bef.FixAttack();
        int afAttack = af.FixAttack();

        m_afterStatusUI.m_goAttackParent.SetActive(true);

        m_afterStatusUI.m_attackText.Text = string.Format("{0}", afAttack);
        Utility.SetStatusTextColor(befAttack, afAttack, m_afterStatusUI.m_attackText);

        m_afterStatusUI.m_goGradeParent.SetActive(true);

        // The grade colour is first set by comparing Luck values; SetGrade then writes the text
        // and applies the max colour when Luck reaches MaxLuck.
        Utility.SetStatusTextColor(bef.Luck, af.Luck, m_afterStatusUI.m_gradeText);
        SetGrade(af, m_afterStatusUI.m_gradeText, m_afterStatusUI.m_gradeMaxSprite);
    }

    void SetGrade(WeaponData weaponData, GarbezaUIText uiText, UISprite sprite)
    {
        // A Luck of 100 or more shows the Max sprite instead of a number; below that, the number
        // is shown, so Luck 80 with MaxLuck 80 prints 80 in the max colour.
        if (weaponData.Luck >= 100)
        {
            sprite.enabled = true;
            uiText.Text = string.Empty;
        }
        else
        {
            sprite.enabled = false;
            uiText.Text = string.Format("{0}",  weaponData.Luck);

            if (weaponData.Luck >= weaponData.MaxLuck)
            {
                uiText.TextColor = GameConst.LEVEL_MAX_COLOR;
            }
        }
    }
}
