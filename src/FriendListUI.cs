/// <summary>
/// Binds one friend-list row: Awake finds the child objects under "FrameBtn" and caches their text,
/// sprite and sub-UI components, UpdatePrmDisplay fills them from a CharaStatusData and keeps that
/// data, and ResetPrmDisplay blanks them and drops the data. The row's list index is not stored; it
/// is parsed from the GameObject name each time a callback fires, so the name given in CreateUI
/// matters. The class-rank icon exists only after InitClassRank has run, and both display methods
/// skip it until then.
/// </summary>
public class FriendListUI : UnityEngine.MonoBehaviour {
    private UserNameUI m_nameUI;
    private NiceUI m_niceAllUI;
    private GarbezaUIText m_hp;
    private GarbezaUIText m_grade;
    private UISprite m_gradeMaxSprite;
    private GarbezaUIText m_attackNum;
    private GarbezaUIText m_weaponAttackType;
    private GarbezaUIText m_defenceNum;
    private UITexture m_abilityIcon;
    private GarbezaUIText m_skillName;
    private CharaLevelRarityUI m_levelRarityUI;
    private UnityEngine.GameObject m_indicatorObj;
    private ClassRankIconUI m_rankIconUI;
    /// <summary>
    /// Set by UpdatePrmDisplay and cleared by ResetPrmDisplay; the long-tap callback receives this
    /// value, so a tap on a reset row passes null.
    /// </summary>
    private CharaStatusData m_charaStatusData;
    private UIDragScrollView m_dragScrollView;
    private UnityEngine.GameObject m_rootObj;
    private UnityEngine.GameObject m_forwardWindowObj;
    public FriendListUI() {
    }
    protected GarbezaSystemText sysText {
        get {
            return Toolbox.Get<GarbezaSystemText>();
        }
    }
    public GarbezaUIButton FriendBtn {
        get;
        private set;
    }
    public InputPartsUI FriendInput {
        get;
        private set;
    }
    private void Awake() {
        UnityEngine.GameObject childObj = null;
        GarbezaUIButton frameButton = null;
        InputPartsUI frameInput = null;
        // All three components must sit on the same "FrameBtn" object. If any lookup fails, Awake
        // stops and FriendBtn and FriendInput stay unset, which the callback setters depend on.
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(base.gameObject, "FrameBtn", out frameButton) || !Utility.ComponentNullCheck<InputPartsUI>(((UnityEngine.Component)frameButton).gameObject, out frameInput) || !Utility.ComponentNullCheck<UIDragScrollView>(((UnityEngine.Component)frameButton).gameObject, out m_dragScrollView)) {
            return;
        }
        FriendBtn = frameButton;
        FriendInput = frameInput;
        // Each later lookup is relative to an object found earlier, so the order matters: Root,
        // then ForwardWindow, then the children of ForwardWindow.
        if (!Utility.FindChildNullCheck(base.gameObject.transform, "FrameBtn/Root", out m_rootObj)) {
            return;
        }
        if (!Utility.FindChildNullCheck(m_rootObj.transform, "ForwardWindow", out m_forwardWindowObj)) {
            return;
        }
        if (!Utility.FindChildNullCheck(m_forwardWindowObj.transform, "NiceAll", out childObj)) {
            return;
        }
        m_niceAllUI = Utility.SetComponent<NiceUI>(childObj);
        if (!Utility.FindChildNullCheck(m_rootObj.transform, "UserNameAll", out childObj)) {
            return;
        }
        m_nameUI = Utility.SetComponent<UserNameUI>(childObj);
        // Evaluation stops at the first failed lookup, leaving the remaining fields null.
        // IndicatorSprite is searched from the row root, not from ForwardWindow.
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_forwardWindowObj, "TextAll/HPAll/HPNum", out m_hp) || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_forwardWindowObj, "TextAll/GradeAll/GradeNum", out m_grade) || !Utility.FindChildAndComponentNullCheck<UISprite>(m_forwardWindowObj, "TextAll/GradeAll/GradeMax", out m_gradeMaxSprite) || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_forwardWindowObj, "TextAll/AttackAll/AttackNum", out m_attackNum) || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_forwardWindowObj, "TextAll/AttackTypeAll/AttackTypeLb", out m_weaponAttackType) || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_forwardWindowObj, "TextAll/DefenceAll/DefenceNum", out m_defenceNum) || !Utility.FindChildAndComponentNullCheck<UITexture>(m_forwardWindowObj, "TextAll/AbilityAll/AbilityIcon", out m_abilityIcon) || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_forwardWindowObj, "TextAll/SkillAll/SkillName", out m_skillName) || !Utility.FindChildNullCheck(base.gameObject.transform, "IndicatorSprite", out m_indicatorObj)) {
            return;
        }
        // SubWindow is reached only if every earlier lookup succeeded, so m_levelRarityUI is the
        // field most likely to stay null.
        if (!Utility.FindChildNullCheck(m_forwardWindowObj.transform, "SubWindow", out childObj)) {
            return;
        }
        m_levelRarityUI = Utility.SetComponent<CharaLevelRarityUI>(childObj);
    }
    /// <summary>
    /// Requires Awake to have found ForwardWindow. When the position object already has children,
    /// the method reuses the ClassRankIconUI on the first child instead of creating a new icon.
    /// </summary>
    public void InitClassRank() {
        UnityEngine.GameObject positionObj;
        bool found;
        bool hasComponent = false;
        found = Utility.FindChildNullCheck(m_forwardWindowObj.transform, "ClassRancIconPosition", out positionObj);
        if (!found) {
            return;
        }
        if (positionObj.transform.childCount == 0) {
            m_rankIconUI = ClassRankIconUI.CreateUI(positionObj, null);
        } else {
            ClassRankIconUI existingIcon = null;
            UnityEngine.Transform firstChild = positionObj.transform.GetChild(0);
            hasComponent = Utility.ComponentNullCheck<ClassRankIconUI>(((UnityEngine.Component)firstChild).gameObject, out existingIcon);
            // If that first child has no ClassRankIconUI, m_rankIconUI keeps its previous value
            // and ZtoDepth is skipped.
            if (!hasComponent) {
                return;
            }
            m_rankIconUI = existingIcon;
        }
        // The icon's depth is derived from the position object's local z.
        m_rankIconUI.ZtoDepth(positionObj.transform.localPosition.z);
    }
    public void SetLongTapCallback(System.Action<CharaStatusData, int> longTapCallback = null) {
        // Assigning the callback replaces any earlier one. A long press that happens during a drag
        // hands event receiving back to the screen manager instead of reporting the tap.
        FriendInput.LongTapCallback = new System.Action<InputPartsUI>((InputPartsUI inp) => {
            if (inp.IsDrag) {
                Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
                return;
            }
            if ((object)longTapCallback != null) {
                // Passes the data last given to UpdatePrmDisplay and the index parsed from the
                // current object name.
                longTapCallback.Invoke(m_charaStatusData, GetListIndex());
            }
            return;
        } );
    }
    public void SetFriendBtnFinishCallback(System.Action<int> finishCallback = null) {
        // Replaces any earlier finish callback. The caller receives only the index parsed from the
        // name.
        FriendBtn.FinishCallback = new System.Action<GarbezaUIButton>((GarbezaUIButton button) => {
            if ((object)finishCallback != null) {
                finishCallback.Invoke(GetListIndex());
            }
            return;
        } );
    }
    /// <summary>
    /// Splits the name on '_', parses the second part and subtracts one, so indices in names are
    /// one-based. For example, "FriendListUI_03" gives 2. The default "FriendListUI_00" gives -1
    /// and logs an error. A name with no '_' returns -1 without logging, and any parts after the
    /// second are ignored.
    /// </summary>
    private int GetListIndex() {
        string[] nameParts = ((UnityEngine.Object)base.gameObject).name.Split(new char[]{'_'});
        if (nameParts.Length < 2) {
            return -1;
        }
        int index = 0;
        // On a failed parse the value is 0, which becomes -1 below, so both errors are logged.
        if (!int.TryParse(nameParts[1], out index)) {
            Console.LogError("FriendBtn Index TryParse Error", true);
        }
        index--;
        if (index < 0) {
            Console.LogError("FriendBtn Out Of Range Index = " + index, true);
        }
        // Negative results are still returned after logging, so callers must handle -1.
        return index;
    }
    /// <summary>
    /// Reads data.Chara, Weapon, Skill, User and Costume without null checks, so each must be set.
    /// </summary>
    public void UpdatePrmDisplay(CharaStatusData data) {
        m_charaStatusData = data;
        m_hp.Text = data.Chara.NowHp.ToString();
        m_attackNum.Text = data.Chara.NowAttack.ToString();
        m_weaponAttackType.Text = WeaponData.GetAttackType(data.Weapon.AttackType);
        m_defenceNum.Text = data.Chara.NowDefense.ToString();
        m_skillName.Text = data.Skill.Name;
        m_niceAllUI.UpdatePrmDisplay(data.User.Nice);
        m_nameUI.UpdatePrmDisplay(data.User);
        // A grade of 200 or more hides the number and shows the max sprite instead. Below 200, the
        // number is shown and coloured LEVEL_MAX_COLOR once it reaches the sum of the two MaxLuck
        // values. For example, grade 150 with MaxLuck values of 80 and 70 is coloured, while grade
        // 149 stays white.
        if (data.Grade >= 200) {
            ((UnityEngine.Behaviour)m_gradeMaxSprite).enabled = true;
            m_grade.Text = string.Empty;
        } else {
            ((UnityEngine.Behaviour)m_gradeMaxSprite).enabled = false;
            m_grade.Text = string.Format("{0}", (object)data.Grade);
            if (data.Grade >= data.Weapon.MaxLuck + data.Costume.MaxLuck) {
                m_grade.TextColor = GameConst.LEVEL_MAX_COLOR;
            } else {
                m_grade.TextColor = UnityEngine.Color.white;
            }
        }
        // The texture is looked up in IconCacheLoader.AllCacheDict by icon name, so it must
        // already be cached. A null or empty name clears the icon.
        if (!string.IsNullOrEmpty(data.Costume.Ability.IconName)) {
            m_abilityIcon.mainTexture = (UnityEngine.Texture)IconCacheLoader.AllCacheDict[data.Costume.Ability.IconName];
        } else {
            m_abilityIcon.mainTexture = (UnityEngine.Texture)null;
        }
        m_levelRarityUI.SetLevel(data.Chara.Level);
        m_levelRarityUI.SetWeaponRarity(data.Weapon.Rarity, data.Weapon.EvoRank);
        m_levelRarityUI.SetCostumeRarity(data.Costume.Rarity, data.Costume.EvoRank);
        if ((UnityEngine.Object)m_rankIconUI != (UnityEngine.Object)null) {
            m_rankIconUI.SetClassRankData(data.User.MyBpRank);
        }
    }
    /// <summary>
    /// Returns every display element to its empty state and clears the stored data, so a later long
    /// tap passes null.
    /// </summary>
    public void ResetPrmDisplay() {
        string empty = string.Empty;
        m_charaStatusData = null;
        m_hp.Text = empty;
        m_attackNum.Text = empty;
        m_weaponAttackType.Text = empty;
        m_defenceNum.Text = empty;
        m_skillName.Text = empty;
        m_niceAllUI.ResetPrmDisplay();
        m_nameUI.ResetPrmDisplay();
        m_abilityIcon.mainTexture = (UnityEngine.Texture)null;
        ((UnityEngine.Behaviour)m_gradeMaxSprite).enabled = false;
        ((UnityEngine.Component)m_grade).gameObject.gameObject.SetActive(true);
        m_grade.Text = empty;
        m_levelRarityUI.SetLevel(0);
        m_levelRarityUI.SetWeaponRarity(0, 0);
        m_levelRarityUI.SetCostumeRarity(0, 0);
        // The rank icon is reset only when InitClassRank has set one and it is active in the
        // hierarchy.
        if ((UnityEngine.Object)m_rankIconUI != (UnityEngine.Object)null && ((UnityEngine.Component)m_rankIconUI).gameObject.activeInHierarchy) {
            m_rankIconUI.ResetIcon();
        }
    }
    public void SetIndicatorActive(bool tf) {
        if ((UnityEngine.Object)m_indicatorObj == (UnityEngine.Object)null) {
            return;
        }
        m_indicatorObj.SetActive(tf);
    }
    /// <summary>
    /// UpdatePrmDisplay and ResetPrmDisplay set this sprite's state themselves, so the next call to
    /// either overrides this value.
    /// </summary>
    public void SetGradeMaxSpriteEnabled(bool tf) {
        if ((UnityEngine.Object)m_gradeMaxSprite == (UnityEngine.Object)null) {
            return;
        }
        ((UnityEngine.Behaviour)m_gradeMaxSprite).enabled = tf;
    }
    /// <summary>
    /// Does nothing when Awake did not find the UIDragScrollView.
    /// </summary>
    public void SetDragScrollViewEnabled(bool tf) {
        if ((UnityEngine.Object)m_dragScrollView == (UnityEngine.Object)null) {
            return;
        }
        ((UnityEngine.Behaviour)m_dragScrollView).enabled = tf;
    }
    /// <summary>
    /// Instantiates the "Friend_Org" prefab under parentObj with the given name and attaches
    /// FriendListUI. It logs and returns null if creation fails. The part of the name after the
    /// first '_' later becomes the list index.
    /// </summary>
    public static FriendListUI CreateUI(UnityEngine.GameObject parentObj, string name = "FriendListUI_00") {
        FriendListUI ui = null;
        UnityEngine.GameObject obj = GarbezaUIUtility.CreateGameObject(name, parentObj, GameConst.FRIEND_RESOURCE_PATH + "Friend_Org");
        if ((UnityEngine.Object)obj == (UnityEngine.Object)null) {
            Console.LogError("Miss friendListUI Create", true);
            return null;
        }
        ui = Utility.SetComponent<FriendListUI>(obj);
        return ui;
    }
}
