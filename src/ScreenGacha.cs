/*
 * Runs the gacha screen. It shows a scrolling list of gachas, up to two draw buttons for the
 * selected gacha, and a wall of pick-ups with a rotating 3D character or weapon model. It also
 * handles the status panels and the confirm, shortage, description and provide-list popups.
 * OnInitialize wires the static UI in a fixed order, and OnUpdate builds the pick-up walls once
 * the screen fade has ended, then spins the selected model every frame. Selection lives in
 * m_SelectedGachaIndex and m_SelectedPickupIndex; list centering, the arrow buttons and the
 * evolution check change it, then call back into InitializeGachaSendButtons and
 * InitializeGachaWallBanner to refresh. Models arrive through asset bundle downloads whose
 * callbacks fill per-wall lists by index, release the bundles, and build nothing once the screen
 * or scene has changed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public partial class ScreenGacha : GarbezaScreenBase
{
    /// <summary>
    /// Prefab created under the scroll list's wrap content, once per gacha entry.
    /// InitializeGachaListScroll names the copies GachaBtn_1, GachaBtn_2 and so on, and
    /// SetCenteredGachaList reads the number back from that name.
    /// </summary>
    private readonly String ScrollInBtnFilePath = GameConst.MENU_RESOURCE_PATH + "Gacha_Org";
    /// <summary>
    /// Prefab for one wall per gacha. Each wall is created under the window panel, named
    /// WallGachaID_ plus the gacha id, and kept in m_WallObjectsCache under that id.
    /// </summary>
    private readonly String WallInObjFilePath = GameConst.GACHA_RESOURCE_PATH + "PickUpWall";
    /// <summary>
    /// Prefab for one wall texture per pick-up. Each copy goes under the wall's TextureAll child
    /// and is faded in only while its pick-up is selected.
    /// </summary>
    private readonly String WallInTexFilePath = GameConst.GACHA_RESOURCE_PATH + "WallTexture";
    /// <summary>
    /// Effect id that joins the effect bundle list. After that download, the effect is started on a
    /// load indicator in CreatePickUpModel.
    /// </summary>
    private readonly String PickUpModelEffectID = "eff_1203_0_l";

    /// <summary>
    /// Fixed number of draw buttons, Button1 and Button2. InitializeGachaSendButtons caches exactly
    /// this many and addresses slots 0 and 1 directly, so the layout must provide both.
    /// </summary>
    private const int GachaSendBtnMax = 2;
    /// <summary>
    /// Equals 3, because LayoutMax follows Left, Right and Center. It sizes both dimensions of the
    /// status label grids: the panel slots and the parameter rows of each panel.
    /// </summary>
    private const int ItemPrmMax = (int)StatusPos.LayoutMax;
    // まわる
    private const float AddRotateAngleY = 10f;

    /// <summary>
    /// Index into the digit sprite arrays of GachaBtnObjData: Ones is 0, Tens is 1 and Hundreds is
    /// 2. Element 0 of each array is therefore the rightmost digit.
    /// </summary>
    private enum NumPlace
    {
        Ones,
        Tens,
        Hundreds,
    }
    /// <summary>
    /// Status panel slots. Their names double as child names under StatusAll, because
    /// InitializePickUpItemStatus formats the enum value into the lookup path.
    /// </summary>
    enum StatusPos
    { 
        Left,
        Right,
        Center,
        LayoutMax,
    }

    /// <summary>
    /// Scene that owns this screen. Back navigation, the shop change and the server requests
    /// (SendGacha, SendGetDescription, SendGetDetail) all go through it.
    /// </summary>
    SceneGacha m_scene;
    /// <summary>
    /// GUI-layer anchor. Every main-screen lookup path in this class is resolved beneath it.
    /// </summary>
    GameObject m_GoAnchor;
    /// <summary>
    /// Shared AnchorUserData object on the FrontGUI layer. InitializeHeader reuses it when it is
    /// already registered and creates it otherwise; the tutorial copies displays out of it.
    /// </summary>
    GameObject m_GoFrontUser;

    /// <summary>
    /// FrontGUI-layer anchor that holds the description popup, the provide list and the final
    /// confirm UI.
    /// </summary>
    GameObject m_GoFrontAnchor;

    /// <summary>
    /// Default angles taken from the first parent node that receives a model. Vector3.zero marks
    /// them as not yet captured. Each loaded pick-up copies the stored value into its
    /// InitEulerAnglesList slot, and that value is used to reset facing.
    /// </summary>
    Vector3 m_DefCharaEulerAngles = Vector3.zero;
    Vector3 m_DefWeaponEulerAngles = Vector3.zero;

    /// <summary>
    /// Node that OnUpdate spins and drag input turns. It points at the selected pick-up's model
    /// parent and stays null until a model has loaded for the selection.
    /// </summary>
    GameObject m_EulerRotateObj;
    /// <summary>
    /// WeaponAll regulation component of whichever wall last finished a weapon load. Each weapon
    /// load callback assigns it again before placing its model.
    /// </summary>
    WeaponModelRegulation m_WeaponModelParent;

    GameObject   m_ScrollViewObj;
    UICenterOnChild m_CenterOnChild;
    UIWrapContent   m_Wrap;
    /// <summary>
    /// Highlight sprites for the list entries, indexed like m_ScrollInButtons. Only the selected
    /// entry's flash is left active.
    /// </summary>
    UISprite[] m_SelectedFlash;
    List<GarbezaUIButton> m_ScrollInButtons;
    /// <summary>
    /// Component references for the two draw buttons. They are built once, on the first
    /// InitializeGachaSendButtons call, and reused on every later refill.
    /// </summary>
    List<GachaBtnObjData> m_GachaBtnListCache;

    /// <summary>
    /// WindowPanel node. It is the parent of every wall object and holds the ModelInput drag area;
    /// once set, it also marks that the wall controls have been wired.
    /// </summary>
    GameObject m_RootWallObject;
    InputPartsUI    m_ModelInput;

    GarbezaUIButton m_PickUpLeftBtn;
    GarbezaUIButton m_PickUpRightBtn;
    GarbezaUIButton m_PickUpEvoCheckBtn;

    /// <summary>
    /// Per-panel labels, indexed by StatusPos cast to int.
    /// </summary>
    UILabel[]       m_StatusItemRarity  = new UILabel[ItemPrmMax];
    UILabel[]       m_StatusItemName    = new UILabel[ItemPrmMax];
    /// <summary>
    /// Grids indexed [panel, row], where the row is a parameter number from 0 to 2. Titles and
    /// values are filled in pairs by UpdateItemDetail.
    /// </summary>
    UILabel[,]      m_StatusItemPrmTitle = new UILabel[ItemPrmMax, ItemPrmMax];
    UILabel[,]      m_StatusItemPrmValue = new UILabel[ItemPrmMax, ItemPrmMax];
    GameObject[]    m_StatusItemRoot = new GameObject[ItemPrmMax];

    /// <summary>
    /// Labels on the evolution check button: the previewed stage ("+n" or "-") and the master
    /// rarity of the selected item.
    /// </summary>
    UILabel m_CheckEvoAddRank;
    UILabel m_CheckItemRarity;

    /// <summary>
    /// Value colours: rows 0 and 1 of the status panels take either the yellow or the default
    /// colour, depending on whether a weapon or a costume is shown.
    /// </summary>
    Color   m_PrmValueColorDef      = GameConst.GACHA_STATUS_PRM_DEF;
    Color   m_PrmValueColorYellow   = GameConst.GACHA_STATUS_PRM;

    GarbezaUIButton    m_DescriptionCallButton;
    GarbezaUIButton    m_ProvideListCallButton;
    AgreementAllUI  m_DescriptionUI;
    GachaProvideListUI m_ProvideListUI;
    GachaFainalConfirmUI    m_FainalConfirmUI;

    UISprite            m_TutorialShield;
    TutorialGuide       m_TapGuideDown;

    /// <summary>
    /// Walls keyed by gacha id. Entries are created once and kept for the screen's life, so
    /// switching gachas only toggles visibility, textures and models.
    /// </summary>
    Dictionary<int, GachaWallObjData> m_WallObjectsCache;
    /// <summary>
    /// Effect bundle names. The field is non-null once the effect download has been started, which
    /// keeps it from being started again.
    /// </summary>
    Dictionary<String, int> m_EffbundleNameDict;

    /// <summary>
    /// Index into StaticGameVarbs.GachaList of the centered gacha. It is 0 on first entry.
    /// </summary>
    int    m_SelectedGachaIndex;
    /// <summary>
    /// Index into the selected gacha's PickUpList. It is reset to 0 whenever the gacha changes and
    /// wrapped by the arrow buttons.
    /// </summary>
    int    m_SelectedPickupIndex;
    /// <summary>
    /// Number of gacha entries built into the scroll list.
    /// </summary>
    int    m_ListMax;

    /// <summary>
    /// Service accessors. Each fetches its manager on every use instead of storing it.
    /// </summary>
    AssetBundleManager ABManager {
        get {
            return Toolbox.Get<AssetBundleManager>();
        }
    }
    ModelCreator ModelCreator {
        get {
            return Toolbox.Get<ModelCreator>();
        }
    }
    EffectManager EeffectMngr {
        get {
            return EffectManager.instance;
        }
    }
    GarbezaSystemText SystemText {
        get {
            return Toolbox.Get<GarbezaSystemText>();
        }
    }
    MessageBoxManager MessageBox {
        get {
            return Toolbox.Get<MessageBoxManager>();
        }
    }
    RubyPurchaseManager RubyPurchaseMgr {
        get {
            return Toolbox.Get<RubyPurchaseManager>();
        }
    }

    /// <summary>
    /// Set in OnCreate when the tutorial is at its gacha step. It changes what OnStart returns and
    /// how InitializeTutorialUI sets up the overlay.
    /// </summary>
    bool m_IsTutorialUI;
    /// <summary>
    /// Becomes true on the first frame after the fade, when the walls are built. That keeps
    /// OnUpdate from building them again.
    /// </summary>
    bool m_OneFrameWait;
    // =============================================================================

    protected override void OnCreate()
    {
        // Takes the running scene as SceneGacha. Button callbacks later route back navigation,
        // shop changes and server requests through this reference.
        m_scene = Toolbox.Get<SceneManager>().CurrentScene as SceneGacha;

        GameObject panel = ScreenManager.GetPanel(GarbezaScreenManager.Layer.GUI);
        // Both anchors are looked up once here, and every Initialize step resolves its paths
        // beneath them. A missing anchor is only logged, and setup continues.
        if (Utility.FindChildNullCheck(panel.transform, "AnchorGacha", out m_GoAnchor) == false) {
            Console.LogError("AnchorGacha null.");
        }
        GameObject frontPanel = ScreenManager.GetPanel(GarbezaScreenManager.Layer.FrontGUI);
        if (Utility.FindChildNullCheck(frontPanel.transform, "AnchorGachaProvideItem", out m_GoFrontAnchor) == false) {
            Console.LogError("AnchorGachaProvideItem null.");
        }

        // Only the gacha step of the tutorial sets the flag. The result step is handled separately
        // in InitializeTutorialUI through Tutorial.progress.
        if (Tutorial.progress == Tutorial.Progress.Gacha) {
            m_IsTutorialUI = true;
        }
    }

    protected override bool OnInitialize()
    {
        // Order matters. InitializeHeader sets m_GoFrontUser, which InitializeTutorialUI copies
        // from. InitializePickUpItemStatus must fill the status labels before the walls built in
        // OnUpdate call UpdateItemStatus. The list and the send buttons both start from
        // m_SelectedGachaIndex.
        InitializeHeader();
        InitializeGachaListScroll(StaticGameVarbs.GachaList);
        InitializeGachaSendButtons(m_SelectedGachaIndex);
        InitializePickUpItemStatus();
        InitializeDetailAndProvideItem();

        InitializeTutorialUI(m_IsTutorialUI);

        return true;
    }

    protected override bool OnStart()
    {
        // During the gacha tutorial, start is tied to the story event manager: its IsStoryStart
        // becomes the result. With no manager, start succeeds at once and no preselection is
        // applied.
        if (m_IsTutorialUI) {
            StoryEventManager storyMng = StoryEventManager.GetStoryEventManager();
            if (storyMng == null) {
                return true;
            }
            return storyMng.IsStoryStart;
        }

        // A gacha id kept from an earlier draw takes precedence over a link-supplied id. Only the
        // link id is cleared after use, so the same link does not preselect again.
        if (StaticGameVarbs.GachaSendAfterId > 0) {
            SelectedGachaId(StaticGameVarbs.GachaSendAfterId);
        }
        else if (LinkCommander.LinkGachaId > 0) {
            SelectedGachaId(LinkCommander.LinkGachaId);
            LinkCommander.LinkGachaId = 0;
        }
        return true;
    }

    protected override void OnUpdate()
    {
        // Waits until the screen mask fade has ended, so wall creation, image loads and model
        // downloads begin after the transition and not during it. The flag makes this a one-time
        // build.
        if (ScreenMaskFade.IsFading() == false && m_OneFrameWait == false) {
            m_OneFrameWait = true;
            InitializeGachaWallBanner(m_SelectedGachaIndex);
        }

        // Spins the current model. Example: at 355 degrees with a 0.5 s frame, 355 + 10 × 0.5 =
        // 360, and the modulo wraps it to 0.
        if (m_EulerRotateObj != null) {
            Vector3 temp = m_EulerRotateObj.transform.eulerAngles;
            temp.y = (temp.y + AddRotateAngleY * Time.deltaTime) % 360f;
            m_EulerRotateObj.transform.eulerAngles = temp;
        }
    }

    protected override bool OnStop()
    {
        return true;
    }
    
    protected override bool OnTerminate()
    {
        return true;
    }

    void InitializeHeader()
    {
        GarbezaUIButton button = null;
        GameObject childObject = null;
        // Both the child lookup and the component lookup must succeed. Either failure logs and
        // returns, which also skips the shop button and the user data anchor below.
        if (Utility.FindChildNullCheck(m_GoAnchor.transform, GameConst.FILE_DEF_PATH + "/BackAll/UIButton_Back", out childObject) == false || 
            Utility.ComponentNullCheck(childObject, out button) == false) {

            Console.LogError("The path has been changed");
            return;
        }
        // Back goes through the scene's BackScene.
        button.FinishCallback = (GarbezaUIButton targetButton) =>
        {
            m_scene.BackScene();
        };
        Utility.DisableMultipleInput(button);

        // Adds CommonHomeUI to the global menu button group when that group exists; a missing
        // group is skipped silently.
        if (Utility.FindChildNullCheck(m_GoAnchor.transform, GameConst.FILE_DEF_PATH + "/TitleAll/GlobalMenuButtonAll", out childObject)) {
            Utility.SetComponent<CommonHomeUI>(childObject);
        }

        // ToShop
        GarbezaUIButton toShopButton = null;
        if (Utility.FindChildNullCheck(m_GoAnchor.transform, GameConst.FILE_DEF_PATH + "/toShop", out childObject) == false || 
            Utility.ComponentNullCheck(childObject, out toShopButton) == false) {

            Console.LogError("The path has been changed");
            return;
        }
        Utility.DisableMultipleInput(toShopButton);
        // The shop button only asks the scene to change to the shop.
        toShopButton.FinishCallback += (GarbezaUIButton targetButton) =>
        {
            m_scene.SendShopSceneChange();
        };

        // Reuses an AnchorUserData object already registered on FrontGUI. Otherwise it creates one
        // from the common prefab and registers it with the screen manager.
        m_GoFrontUser = ScreenManager.GetGameObject(GarbezaScreenManager.Layer.FrontGUI, "AnchorUserData"); 
        if (m_GoFrontUser == null) {
            m_GoFrontUser = GarbezaUIUtility.CreateGameObject("AnchorUserData", ScreenManager.GetPanel (GarbezaScreenManager.Layer.FrontGUI), "2D/Parts/Common/AnchorUserData");
            ScreenManager.AddObject (GarbezaScreenManager.Layer.FrontGUI, m_GoFrontUser, false);
        }
        else {
            // Fetched again by name before being made active.
            m_GoFrontUser = ScreenManager.GetGameObject("AnchorUserData");
            m_GoFrontUser.SetActive (true);
        }
        GameObject child;
        // The UserAll group under the user data anchor is hidden while this screen is shown.
        string childPath = GameConst.FILE_DEF_PATH + "/UserAll";
        if (Utility.FindChildNullCheck (m_GoFrontUser.transform, childPath, out child)) {
            child.SetActive (false);
        }
    }

    void InitializeGachaListScroll(List<GachaData> gachaList)
    {
        // One scroll entry per GachaData. The flash array below is sized by this count.
        m_ListMax = gachaList.Count;

        UIScrollView scrollView = null;
        GameObject childObject = null;
        // The first call finds the scroll view, its WrapContent child and that child's
        // UICenterOnChild and UIWrapContent. Later calls keep those references and destroy the
        // previous entries before rebuilding.
        if (m_ScrollViewObj == null) {
            if (Utility.FindChildNullCheck(m_GoAnchor.transform, GameConst.FILE_DEF_PATH + "/ScrollAll/ScrollView", out m_ScrollViewObj)) {
                if (Utility.ComponentNullCheck(m_ScrollViewObj, out scrollView) == false) {
                    return;
                }
                // The ScrollAll parent is activated so the list is visible.
                m_ScrollViewObj.transform.parent.gameObject.SetActive(true);
            }
            if (Utility.FindChildNullCheck(m_ScrollViewObj.transform, "WrapContent", out childObject)) {
                if (Utility.ComponentNullCheck(childObject, out m_CenterOnChild) == false) {
                    return;
                }
                if (Utility.ComponentNullCheck(childObject, out m_Wrap) == false) {
                    return;
                }
            }
        }
        else {
            foreach (Transform child in m_Wrap.transform) {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        // Fresh lists on each build. Indices match GachaList, so entry i is gacha i.
        m_ScrollInButtons = new List<GarbezaUIButton>();
        m_SelectedFlash = new UISprite[m_ListMax];
        for (int i = 0; i < m_ListMax; i++) {
            GachaData data = gachaList[i];

            // Names start at 1: GachaBtn_1 is GachaList[0]. SetCenteredGachaList parses this
            // suffix back to an index, so the format must stay in step with that parser.
            string name = string.Format("GachaBtn_{0}", i + 1);
            GameObject childPrefab = GarbezaUIUtility.CreateGameObject(name, m_Wrap.gameObject, ScrollInBtnFilePath);
            // A failed prefab creation ends the build early. Later entries, sorting, layout and
            // the onCenter hookup are then skipped.
            if (childPrefab == null) {
                return;
            }

            GarbezaUIButton uiButton = null;
            if (Utility.ComponentNullCheck(childPrefab, out uiButton)) {
                uiButton.Label.Text = data.Name;

                // Tapping an entry only centers it. The selection change itself happens in
                // SetCenteredGachaList through onCenter.
                uiButton.FinishCallback = (GarbezaUIButton button) =>
                {
                    m_CenterOnChild.CenterOn(button.transform);
                };
                Utility.DisableMultipleInput(uiButton);

                if (Utility.FindChildNullCheck(uiButton.transform, "Root/MarkerAll", out childObject) == false) {
                    return;
                }
                // The marker group is shown only for gachas whose Marker is not None, with
                // MarkerText in its Explain label.
                if (data.Marker == GachaMaker.None) {
                    childObject.SetActive(false);
                }
                else {
                    childObject.SetActive(true);
                    UILabel markerLabel = null;
                    if (Utility.FindChildNullCheck(childObject.transform, "Explain", out childObject)) {
                        if (Utility.ComponentNullCheck(childObject, out markerLabel) == false) {
                            return;
                        }
                        markerLabel.text = data.MarkerText;
                    }
                }

                // Flash sprite for entry i. Every entry except the current selection starts
                // hidden.
                if (Utility.FindChildNullCheck(uiButton.transform, "Root/Flash", out childObject)) {
                    if (Utility.ComponentNullCheck(childObject, out m_SelectedFlash[i]) == false) {
                        return;
                    }
                    if (m_SelectedGachaIndex != i) {
                        m_SelectedFlash[i].gameObject.SetActive(false);
                    }
                }

                m_ScrollInButtons.Add(uiButton);
            }
        }

        // Orders the children by name, then lays them out, so the visible order follows the
        // numbered names.
        m_Wrap.SortAlphabetically();
        m_Wrap.WrapContent();

        // From here on, every centering, whether from a tap or a drag, reaches
        // SetCenteredGachaList.
        m_CenterOnChild.onCenter = SetCenteredGachaList;

        // Publishes the selected gacha's id. GachaList must hold at least m_SelectedGachaIndex + 1
        // entries at this point.
        StaticGameVarbs.GachaSelectedId = StaticGameVarbs.GachaList[m_SelectedGachaIndex].Id;
    }

    /// <summary>
    /// Handles the newly centered entry. The name GachaBtn_3 splits on the underscore into GachaBtn
    /// and 3, giving index 2. Only when that differs from the current selection does it select the
    /// gacha and move the highlight, so re-centering the same entry does nothing. Names that do not
    /// parse are ignored.
    /// </summary>
    void SetCenteredGachaList(GameObject go)
    {
        GarbezaUIButton uiButton = null;
        if (Utility.ComponentNullCheck(go, out uiButton)) {
            string[] gameObjectSplit = uiButton.name.Split(new string[] { "_" }, System.StringSplitOptions.None);
            if (gameObjectSplit.Length >= 2) {
                int number = 0;
                if (int.TryParse(gameObjectSplit[1], out number)) {
                    number--;
                    if (m_SelectedGachaIndex != number) {
                        SelectedGacha(number);

                        // Exactly one flash stays on: the one at the new index.
                        for (int i = 0; i < m_ScrollInButtons.Count; i++) {
                            if (i == number) {
                                m_SelectedFlash[i].gameObject.SetActive(true);
                            }
                            else {
                                m_SelectedFlash[i].gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Changes the selection. The pick-up index returns to the first entry, then the draw buttons
    /// and the walls are refreshed for the new gacha.
    /// </summary>
    void SelectedGacha(int no)
    {
        m_SelectedGachaIndex = no;
        StaticGameVarbs.GachaSelectedId = StaticGameVarbs.GachaList[m_SelectedGachaIndex].Id;
        // Reset before refreshing, because InitializeGachaWallBanner reads m_SelectedPickupIndex
        // to decide which pick-up to show.
        m_SelectedPickupIndex = 0;

        InitializeGachaSendButtons(no);
        InitializeGachaWallBanner(no);
    }

    /// <summary>
    /// Finds the list index of a gacha id, centers its entry and selects it. An id that is not in
    /// GachaList leaves the screen unchanged.
    /// </summary>
    void SelectedGachaId(int gachaId)
    {
        for (int i = 0; i < StaticGameVarbs.GachaList.Count; i++) {
            int id = StaticGameVarbs.GachaList[i].Id;
            if (gachaId == id) {
                m_CenterOnChild.CenterOn(m_ScrollInButtons[i].transform);
                SelectedGacha(i);
                break;
            }
        }
    }

    /// <summary>
    /// Enables or disables every list entry. EvoCheckingWaitBtnEnabled uses it to lock gacha
    /// selection while an evolution preview loads.
    /// </summary>
    void GachaSelectButtonsEnabled(bool enabled)
    {
        for (int i = 0; i < m_ScrollInButtons.Count; i++) {
            m_ScrollInButtons[i].SetEnable(enabled, false);
        }
    }

    /// <summary>
    /// Fills the two draw buttons for one gacha. The first call finds and caches their parts. Each
    /// call then shrinks both buttons over 0.1 s. When the second button's tween finishes, it hides
    /// every digit group, sets count, price, cost icon, text and name, and grows the used buttons
    /// back over 0.2 s.
    /// </summary>
    void InitializeGachaSendButtons(int gachaIndex)
    {
        List<GachaButtonData> buttonDataList = StaticGameVarbs.GachaList[gachaIndex].Buttons;

        if (m_GachaBtnListCache == null) {
            m_GachaBtnListCache = new List<GachaBtnObjData>();
            for (int i = 0; i < GachaSendBtnMax; i++) {
                // Keeps the cache at GachaSendBtnMax entries.
                if (m_GachaBtnListCache.Count != GachaSendBtnMax) {
                    GachaBtnObjData data = new GachaBtnObjData();
                    GameObject childObject = null;
                    string childPath = "";

                    // Resolves to Button1 and Button2 under ButtonAll, for i = 0 and i = 1.
                    childPath = string.Format("{0}/ButtonAll/Button{1}", GameConst.FILE_DEF_PATH, i + 1);
                    if (Utility.FindChildNullCheck(m_GoAnchor.transform, childPath, out data.GObject)) {
                        if (Utility.ComponentNullCheck(data.GObject, out data.Button) == false) {
                            return;
                        }
                        // A zero-length tween to scale zero hides the button at once, until it is
                        // filled below.
                        TweenScale.Begin(data.Button.gameObject, 0f, Vector3.zero);
                    }

                    // Normal cost parts: the price label and the currency icon. The special cost
                    // label holds the button's text.
                    childPath = "Root/NormalCostAll/Num";
                    if (Utility.FindChildNullCheck(data.GObject.transform, childPath, out childObject)) {
                        if (Utility.ComponentNullCheck(childObject, out data.Price) == false) {
                            return;
                        }
                    }
                    childPath = "Root/NormalCostAll/Icon";
                    if (Utility.FindChildNullCheck(data.GObject.transform, childPath, out childObject)) {
                        if (Utility.ComponentNullCheck(childObject, out data.Icon) == false) {
                            return;
                        }
                    }
                    childPath = "Root/SpecialCostAll/Label";
                    if (Utility.FindChildNullCheck(data.GObject.transform, childPath, out childObject)) {
                        if (Utility.ComponentNullCheck(childObject, out data.Label) == false) {
                            return;
                        }
                    }

                    // Digit arrays are indexed by NumPlace, so element 0 is always the ones place.
                    data.TwoDigit = new UISprite[2];
                    data.ThreeDigit = new UISprite[3];

                    // Three digit groups, one for each width. The refill turns on only the group
                    // that fits the count.
                    childPath = "Root/NumberAll/OneDigit";
                    if (Utility.FindChildNullCheck(data.GObject.transform, childPath, out data.OneDigitRoot)) {
                        if (Utility.FindChildNullCheck(data.OneDigitRoot.transform, "OnesPlace", out childObject) == false) {
                            return;
                        }
                        if (Utility.ComponentNullCheck(childObject, out data.OneDigit) == false) {
                            return;
                        }
                    }
                    childPath = "Root/NumberAll/TwoDigit";
                    if (Utility.FindChildNullCheck(data.GObject.transform, childPath, out data.TwoDigitRoot)) {
                        if (Utility.FindChildNullCheck(data.TwoDigitRoot.transform, "OnesPlace", out childObject)) {
                            if (Utility.ComponentNullCheck(childObject, out data.TwoDigit[0]) == false) {
                                return;
                            }
                        }
                        if (Utility.FindChildNullCheck(data.TwoDigitRoot.transform, "TensPlace", out childObject)) {
                            if (Utility.ComponentNullCheck(childObject, out data.TwoDigit[1]) == false) {
                                return;
                            }
                        }
                    }
                    childPath = "Root/NumberAll/ThreeDigit";
                    if (Utility.FindChildNullCheck(data.GObject.transform, childPath, out data.ThreeDigitRoot)) {
                        if (Utility.FindChildNullCheck(data.ThreeDigitRoot.transform, "OnesPlace", out childObject)) {
                            if (Utility.ComponentNullCheck(childObject, out data.ThreeDigit[0]) == false) {
                                return;
                            }
                        }
                        if (Utility.FindChildNullCheck(data.ThreeDigitRoot.transform, "TensPlace", out childObject)) {
                            if (Utility.ComponentNullCheck(childObject, out data.ThreeDigit[1]) == false) {
                                return;
                            }
                        }
                        if (Utility.FindChildNullCheck(data.ThreeDigitRoot.transform, "HundredsPlace", out childObject)) {
                            if (Utility.ComponentNullCheck(childObject, out data.ThreeDigit[2]) == false) {
                                return;
                            }
                        }
                    }

                    m_GachaBtnListCache.Add(data);
                }
            }
        }
        // Shrinks both buttons. The variable keeps the second tween, and its onFinished performs
        // the refill, so the refill starts once the second button has shrunk.
        TweenScale tweenScale = TweenScale.Begin(m_GachaBtnListCache[0].Button.gameObject, 0.1f, Vector3.zero);
        tweenScale = TweenScale.Begin(m_GachaBtnListCache[1].Button.gameObject, 0.1f, Vector3.zero);
        // EventDelegate.Set replaces any earlier finish handlers, so repeated calls do not stack
        // refills on the same tween.
        EventDelegate.Set(tweenScale.onFinished, () =>
        {
            for (int i = 0; i < GachaSendBtnMax; i++) {
                GachaBtnObjData data = m_GachaBtnListCache[i];

                // All three digit groups are hidden first, so a switch from a two-digit to a
                // one-digit count leaves no stale digits.
                data.OneDigitRoot.SetActive(false);
                data.TwoDigitRoot.SetActive(false);
                data.ThreeDigitRoot.SetActive(false);

                // With fewer than two button entries, the second button stays shrunk and
                // unconfigured. Only slot 0 is filled and shown.
                if (buttonDataList.Count < GachaSendBtnMax && i > 0) {
                    continue;
                }
                TweenScale.Begin(data.Button.gameObject, 0.2f, Vector3.one);

                // The draw count is shown with sprites g_num_0 to g_num_9. Example: 25 uses
                // TwoDigit, tens (25 / 10) % 10 = 2 and ones 25 % 10 = 5. 120 uses ThreeDigit with
                // 1, 2 and 0.
                int count = buttonDataList[i].Count;
                if (count < 10) {
                    data.OneDigitRoot.SetActive(true);
                    data.OneDigit.spriteName = string.Format("g_num_{0}", count);
                }
                else if (count < 100) {
                    data.TwoDigitRoot.SetActive(true);
                    data.TwoDigit[(int)NumPlace.Tens].spriteName = string.Format("g_num_{0}", (count / 10) % 10);
                    data.TwoDigit[(int)NumPlace.Ones].spriteName = string.Format("g_num_{0}", (count / 1) % 10);
                }
                else if (count < 1000) {
                    data.ThreeDigitRoot.SetActive(true);
                    data.ThreeDigit[(int)NumPlace.Hundreds].spriteName = string.Format("g_num_{0}", (count / 100) % 10);
                    data.ThreeDigit[(int)NumPlace.Tens].spriteName = string.Format("g_num_{0}", (count / 10) % 10);
                    data.ThreeDigit[(int)NumPlace.Ones].spriteName = string.Format("g_num_{0}", (count / 1) % 10);
                }
                else {
                    // Counts of 1000 or more are displayed as 999.
                    data.ThreeDigitRoot.SetActive(true);
                    data.ThreeDigit[0].spriteName = "g_num_9";
                    data.ThreeDigit[1].spriteName = "g_num_9";
                    data.ThreeDigit[2].spriteName = "g_num_9";
                }

                // The name carries the slot and the button id, for example Button_1_42. The finish
                // callback splits it back apart, so the name must keep this three-part form.
                data.Button.name = string.Format ("Button_{0}_{1}", i, buttonDataList [i].Id);
                // ------------------------------------------------------------
                // ガチャ回数ボタン作成
                data.Price.text = string.Format("{0:N0}", buttonDataList[i].Price);
                data.Label.text = string.Format("{0}", buttonDataList[i].Text);
                // Non-gold costs use the item_common_02 icon; gold uses item_common_01.
                data.Icon.spriteName = "item_common_02";
                if (buttonDataList [i].Type == GachaCostType.Gold) {
                    data.Icon.spriteName = "item_common_01";
                }

                // A press turns the screen's event receiver off. ShowCheckMessage turns it back on
                // along its non-tutorial exit paths.
                data.Button.ClickCallback = (GarbezaUIButton button) =>
                {
                    ScreenManager.SetEventReceiver(false);
                };
                data.Button.FinishCallback = (GarbezaUIButton button) =>
                {
                    // Button_1_42 splits into Button, 1 and 42. Slot 1 picks the Buttons entry for
                    // the checks, and 42 is stored as GachaSendButtonId for the draw request.
                    string[] split = button.name.Split(new string[] { "_" }, StringSplitOptions.None);
                    if (split.Length >= 3) {
                        int index = 0;
                        int btnId = 0;
                        if (int.TryParse(split[1], out index) && int.TryParse(split[2], out btnId)) {
                            StaticGameVarbs.GachaSendButtonId = btnId;
                            ShowCheckMessage(index);
                        }
                    }
                };
            }
        });
    }

    /// <summary>
    /// Checks a draw request before it is sent. Tutorial and viewer modes send straight away.
    /// Otherwise it blocks expired gachas, handles a ruby or gold shortfall, and stops on an
    /// over-limit inventory. Finally it opens the final confirm UI, whose accept sends the draw.
    /// Every path except the tutorial one turns the event receiver back on.
    /// </summary>
    void ShowCheckMessage(int index)
    {
        if (Tutorial.isInProgress || Tutorial.isViewer) {
            m_scene.SendGacha();
            return;
        }

        // Reads gacha and button data by the current gacha index and the slot parsed from the
        // button name.
        int gachaId = StaticGameVarbs.GachaList[m_SelectedGachaIndex].Id;
        string gachaName = StaticGameVarbs.GachaList[m_SelectedGachaIndex].Name;
        int count = StaticGameVarbs.GachaList[m_SelectedGachaIndex].Buttons[index].Count;
        GachaCostType type = StaticGameVarbs.GachaList[m_SelectedGachaIndex].Buttons[index].Type;
        int price = StaticGameVarbs.GachaList[m_SelectedGachaIndex].Buttons[index].Price;
        // Cost types other than Ruby and Gold keep hold at 0 and keep the ruby text.
        int hold = 0;
        string typeText = SystemText.GetText("txt_gacha_0002");
        switch (type) {
            case GachaCostType.Ruby:
                hold = StaticGameVarbs.PlayerUserStatus.Ruby;
                typeText = SystemText.GetText("txt_gacha_0002");
                break;
            case GachaCostType.Gold:
                hold = StaticGameVarbs.PlayerUserStatus.Gold;
                typeText = SystemText.GetText("txt_gacha_0003");
                break;
        }

        MessageBoxManager.MsgData msg = new MessageBoxManager.MsgData();

        // txt_gacha_0005 is the text UpdateCountDownLabel writes once the countdown reaches zero,
        // so a matching label means the gacha's time is up. m_WallObjectsCache must already hold
        // this gacha's wall.
        string txtClosed = SystemText.GetText("txt_gacha_0005");
        if (m_WallObjectsCache[gachaId].LeftTimeLabel.text == txtClosed) {
            msg.TitleText = SystemText.GetText("txt_gacha_0001");
            msg.Text = SystemText.GetText("txt_gacha_0006");
            msg.FontSize = 22;
            msg.BtnActs = new MessageBoxManager.BtnActData[1];
            msg.BtnActs[0] = new MessageBoxManager.BtnActData();
            msg.BtnActs[0].BtnName = SystemText.GetText("txt_sys_0001");
            MessageBox.SetActive(msg);
            ScreenManager.SetEventReceiver(true);
            return;
        }

        // Shortfall. For rubies, the final confirm UI opens in shortage mode and its accept leads
        // to the ruby purchase screen. For gold, only a one-button message is shown.
        if (hold < price) {
            if (type == GachaCostType.Ruby) {
                string text = string.Format (SystemText.GetText ("txt_gacha_0007"), gachaName, count);
                m_FainalConfirmUI.SetClickCallback(
                    () =>
                    {
                        m_FainalConfirmUI.Close(
                            () =>
                            {
                                // After a purchase the purchase UI hides itself. Its hide callback
                                // runs ShowCheckMessage again for the same slot, so the new
                                // balance is checked and the flow restarts.
                                RubyPurchaseMgr.SetPurchaseFinishCallback(
                                    () =>
                                    {
                                        RubyPurchaseMgr.Hide();
                                    }
                                );
                                RubyPurchaseMgr.Show(false);
                                RubyPurchaseMgr.SetHideFinishCallback(
                                    () =>
                                    {
                                        ShowCheckMessage(index);
                                    }
                                );
                            }
                        );
                    },
                    () =>
                    {
                        // Cancel closes the shortage dialog and does nothing else.
                        m_FainalConfirmUI.Close(
                            () =>
                            {
                            }
                        );
                    }
                );
                m_FainalConfirmUI.ShortageShowSetting(text, hold, price);
                m_FainalConfirmUI.Open(null);
            }
            else {
                string title = SystemText.GetText("txt_gacha_0001");
                string text = string.Format(SystemText.GetText("txt_gacha_0004"), typeText);
                msg.TitleText = title;
                msg.Text = text;
                msg.FontSize = 22;
                msg.BtnActs = new MessageBoxManager.BtnActData[1];
                msg.BtnActs[0] = new MessageBoxManager.BtnActData();
                msg.BtnActs[0].BtnName = SystemText.GetText("txt_sys_0001");
                MessageBox.SetActive(msg);
            }
            ScreenManager.SetEventReceiver(true);
            return;
        }

        // When CheckCarryItemOver reports true, the draw stops here. The event receiver is
        // restored and no confirm is shown.
        if (StaticGameVarbs.CheckCarryItemOver(GarbezaScreenManager.Layer.FrontGUI)) {
            ScreenManager.SetEventReceiver(true);
            return;
        }

        string alertText = string.Format (SystemText.GetText ("txt_gacha_0007"), gachaName, count);
        bool costRubyType = type == GachaCostType.Ruby;
        m_FainalConfirmUI.ShowSetting(alertText, hold, price, costRubyType);
        // Accept closes the dialog, turns the receiver off and sends the draw. Cancel only closes
        // it.
        m_FainalConfirmUI.SetClickCallback(
            () =>
            {
                m_FainalConfirmUI.Close(
                    () =>
                    {
                        ScreenManager.SetEventReceiver(false);
                        m_scene.SendGacha();
                    }
                );
            },
            () =>
            {
                m_FainalConfirmUI.Close(
                    () =>
                    {
                    }
                );
            }
        );
        // Input returns once the dialog has finished opening.
        m_FainalConfirmUI.Open(
            () =>
            {
                ScreenManager.SetEventReceiver(true);
            }
        );
    }

    /// <summary>
    /// Builds and refreshes the pick-up walls. The first call finds the window panel and wires drag
    /// rotation, the left and right arrows, and the evolution check button. Every call then ensures
    /// each gacha has a cached wall and shows the countdown only for the selected gacha. It fades
    /// in the selected pick-up's texture, shows and resets its model, and hides all others.
    /// </summary>
    void InitializeGachaWallBanner(int gachaIndex)
    {
        int gachaId = StaticGameVarbs.GachaList[gachaIndex].Id;

        // ----------------------------------------------------------------------
        // 回転プレートと操作ボタンを作成する
        GameObject goChildren = null;
        // Control wiring runs once, while m_RootWallObject is still unset.
        if (m_RootWallObject == null) {
            string childPath = string.Format("{0}/GachaWindowAll/WindowPanel", GameConst.FILE_DEF_PATH);
            if (Utility.FindChildNullCheck(m_GoAnchor.transform, childPath, out m_RootWallObject)) {
                string childPathWallMoveBtn = "ModelInput";
                if (Utility.FindChildNullCheck(m_RootWallObject.transform, childPathWallMoveBtn, out goChildren)) {
                    if (Utility.ComponentNullCheck(goChildren, out m_ModelInput) == false) {
                        return;
                    }
                    m_ModelInput.DragCallback = (InputPartsUI inp, Vector2 vec) =>
                    {
                        if (m_EulerRotateObj != null) {
                            // A horizontal drag of vec.x turns the target by -vec.x degrees about
                            // the up axis. The turn is applied before its current local rotation.
                            m_EulerRotateObj.transform.localRotation = Quaternion.AngleAxis(-vec.x, Vector3.up) * m_EulerRotateObj.transform.localRotation;
                        }
                    };
                }

                childPathWallMoveBtn = string.Format("{0}/GachaWindowAll/LeftButton", GameConst.FILE_DEF_PATH);
                if (Utility.FindChildNullCheck(m_GoAnchor.transform, childPathWallMoveBtn, out goChildren)) {
                    if (Utility.ComponentNullCheck(goChildren, out m_PickUpLeftBtn) == false) {
                        return;
                    }
                    m_PickUpLeftBtn.FinishCallback = (GarbezaUIButton button) =>
                    {
                        // Left wraps around. With three pick-ups, index 0 becomes 2.
                        m_SelectedPickupIndex--;
                        if (m_SelectedPickupIndex < 0) {
                            int totalSelectMax = StaticGameVarbs.GachaList[m_SelectedGachaIndex].PickUpList.Count;
                            m_SelectedPickupIndex = totalSelectMax - 1;
                        }
                        InitializeGachaWallBanner(m_SelectedGachaIndex);
                    };
                }
                childPathWallMoveBtn = string.Format("{0}/GachaWindowAll/RightButton", GameConst.FILE_DEF_PATH);
                if (Utility.FindChildNullCheck(m_GoAnchor.transform, childPathWallMoveBtn, out goChildren)) {
                    if (Utility.ComponentNullCheck(goChildren, out m_PickUpRightBtn) == false) {
                        return;
                    }
                    m_PickUpRightBtn.FinishCallback = (GarbezaUIButton button) =>
                    {
                        // Right wraps around. With three pick-ups, index 2 becomes 0.
                        m_SelectedPickupIndex++;
                        int totalSelectMax = StaticGameVarbs.GachaList[m_SelectedGachaIndex].PickUpList.Count;
                        if (m_SelectedPickupIndex > totalSelectMax - 1) {
                            m_SelectedPickupIndex = 0;
                        }
                        InitializeGachaWallBanner(m_SelectedGachaIndex);
                    };
                }
                childPathWallMoveBtn = string.Format("{0}/GachaWindowAll/EvoCheckButton", GameConst.FILE_DEF_PATH);
                if (Utility.FindChildNullCheck(m_GoAnchor.transform, childPathWallMoveBtn, out goChildren)) {
                    if (Utility.ComponentNullCheck(goChildren, out m_PickUpEvoCheckBtn) == false) {
                        return;
                    }
                    m_PickUpEvoCheckBtn.ClickCallback = (GarbezaUIButton button) =>
                    {
                        ScreenManager.SetEventReceiver(false);
                    };
                    // Evolution check. It locks the list, the arrows and this button while
                    // CreateEvolutionModel loads the next stage. The successful load callback
                    // unlocks them again.
                    m_PickUpEvoCheckBtn.FinishCallback = (GarbezaUIButton button) =>
                    {
                        ScreenManager.SetEventReceiver(true);
                        CreateEvolutionModel();
                        EvoCheckingWaitBtnEnabled(false);
                    };
                }

                Utility.DisableMultipleInput(m_PickUpEvoCheckBtn);

                // Rarity and AddRank labels on the check button are filled by UpdateItemDetail and
                // UpdateEvoRankLabel.
                if (Utility.FindChildNullCheck(m_PickUpEvoCheckBtn.transform, "Root/Rarity", out goChildren)) {
                    if (Utility.ComponentNullCheck(goChildren, out m_CheckItemRarity) == false) {
                        return;
                    }
                }
                if (Utility.FindChildNullCheck(m_PickUpEvoCheckBtn.transform, "Root/AddRank", out goChildren)) {
                    if (Utility.ComponentNullCheck(goChildren, out m_CheckEvoAddRank) == false) {
                        return;
                    }
                }
            }
        }

        // The arrows appear only when the selected gacha has two or more pick-ups.
        if (StaticGameVarbs.GachaList[m_SelectedGachaIndex].PickUpList.Count < 2) {
            m_PickUpLeftBtn.gameObject.SetActive(false);
            m_PickUpRightBtn.gameObject.SetActive(false);
        }
        else {
            m_PickUpLeftBtn.gameObject.SetActive(true);
            m_PickUpRightBtn.gameObject.SetActive(true);
        }

        // end: 回転プレートと操作ボタンを作成する
        // ---------
        // begin: ガチャ筐体周りの各プレートを作成する

        if (m_WallObjectsCache == null) {
            m_WallObjectsCache = new Dictionary<int, GachaWallObjData>();
        }
        // Walls are built for every gacha, not only the selected one, so every gacha's models
        // start downloading on the first call.
        for (int gachaLengthMax = StaticGameVarbs.GachaList.Count, emmh = 0; emmh < gachaLengthMax; emmh++) {
            List<GachaPickUpData> pickUpList = StaticGameVarbs.GachaList[emmh].PickUpList;
            int cacheGachaId = StaticGameVarbs.GachaList[emmh].Id;
            if (m_WallObjectsCache.ContainsKey(cacheGachaId) == false) {
                GachaWallObjData wallData = new GachaWallObjData();

                string name = string.Format("WallGachaID_{0}", cacheGachaId);
                wallData.ParentObj = GarbezaUIUtility.CreateGameObject(name, m_RootWallObject, WallInObjFilePath);
                // A failed wall creation returns early. Gachas after it get no wall on this pass.
                if (wallData.ParentObj == null) {
                    return;
                }

                GameObject childObject = null;
                UILabel imageName = null;
                name = "TimeLeft";
                if (Utility.FindChildNullCheck(wallData.ParentObj.transform, name, out childObject)) {
                    if (Utility.ComponentNullCheck(childObject, out imageName) == false) {
                        return;
                    }
                    wallData.LeftTimeLabel = imageName;
                    wallData.LeftTimeLabel.gameObject.SetActive(false);
                }

                // A LeftTime of -1 or less means no deadline. Otherwise a CountDownTimer on the
                // label counts seconds and UpdateCountDownLabel redraws the label for each count.
                int leftTime = StaticGameVarbs.GachaList[emmh].LeftTime;
                if (leftTime > -1) {
                    wallData.LeftTimeLabel.gameObject.SetActive(true);
                    CountDownTimer timer = Utility.SetComponent<CountDownTimer>(wallData.LeftTimeLabel.gameObject);
                    timer.StartSecCountDown(leftTime, (int countSec) =>
                    {
                        // The label is found by searching upward from the timer's own object.
                        UILabel uiLabel = timer.GetComponentInParent< UILabel>();
                        UpdateCountDownLabel(uiLabel, countSec);
                    });
                }

                // These lists run in parallel and are indexed by pick-up, each with one slot per
                // pick-up. The null model slots are filled later by download callbacks at their
                // index.
                wallData.WallTextureList = new List<UITexture>();
                wallData.InitEulerAnglesList = new List<Vector3>();
                wallData.EvoIndex = new List<int>();
                wallData.CharaModelList = new List<ModelBean>();
                wallData.CharaAnimList = new List<CharacterAnimationPlayer>();
                wallData.WeaponModelList = new List<GameObject>();
                wallData.SubWeaponModelList = new List<GameObject>();
                wallData.LoadIndicatorList = new List<UISprite>();

                for (int pickUpLengthMax = pickUpList.Count, X = 0; X < pickUpLengthMax; X++) {
                    name = "TextureAll";
                    if (Utility.FindChildNullCheck(wallData.ParentObj.transform, name, out childObject)) {
                        GameObject childPrefab = null;
                        UITexture uiTex = null;

                        name = string.Format("WallTexture_{0}", X);
                        childPrefab = GarbezaUIUtility.CreateGameObject(name, childObject, WallInTexFilePath);
                        if (Utility.ComponentNullCheck(childPrefab, out uiTex) == false) {
                            return;
                        }

                        // The texture starts transparent while WWWImageLoader fetches WallImgUrl.
                        // The selection pass below fades it in.
                        uiTex.alpha = 0f;
                        WWWImageLoader loader = Utility.SetComponent<WWWImageLoader>(uiTex.gameObject);
                        loader.Initialize(pickUpList[X].WallImgUrl, null, null);

                        wallData.WallTextureList.Add(uiTex);
                    }
                    // Placeholders must be added before CreatePickUpModel, which writes into these
                    // slots by index.
                    wallData.InitEulerAnglesList.Add(Vector3.zero);
                    wallData.EvoIndex.Add(0);
                    wallData.CharaModelList.Add(null);
                    wallData.CharaAnimList.Add(null);
                    wallData.WeaponModelList.Add(null);
                    wallData.SubWeaponModelList.Add(null);
                    wallData.LoadIndicatorList.Add(null);
                    // Returns the same wall object, or null if the wall lacks its 3DModel child.
                    wallData = CreatePickUpModel(cacheGachaId, X, wallData, pickUpList[X]);
                }

                m_WallObjectsCache[cacheGachaId] = wallData;
            }

            // Every countdown is hidden, then shown again only for the selected gacha when it has
            // a deadline.
            m_WallObjectsCache[cacheGachaId].LeftTimeLabel.gameObject.SetActive(false);
            if (gachaId == cacheGachaId) {
                if (StaticGameVarbs.GachaList[emmh].LeftTime > -1) {
                    m_WallObjectsCache[cacheGachaId].LeftTimeLabel.gameObject.SetActive(true);
                }
            }

            // One pass per pick-up of this wall. A pick-up counts as selected only when this is
            // the selected gacha and the index matches m_SelectedPickupIndex.
            for (int pickUpLengthMax2 = pickUpList.Count, Y = 0; Y < pickUpLengthMax2; Y++) {
                bool selected = false;
                if (gachaId == cacheGachaId && m_SelectedPickupIndex == Y) {
                    selected = true;
                    // The indicator is shown for the selected pick-up and hidden again below if
                    // its model is already loaded. Otherwise the load callback hides it.
                    m_WallObjectsCache[cacheGachaId].LoadIndicatorList[Y].gameObject.SetActive(true);
                }
                else {
                    m_WallObjectsCache[cacheGachaId].LoadIndicatorList[Y].gameObject.SetActive(false);
                }

                UITexture wallTex = m_WallObjectsCache[cacheGachaId].WallTextureList[Y];
                // The selected texture fades to full over 0.3 s. Others fade to clear, which is
                // skipped when they are already clear.
                if (selected) {
                    TweenAlpha.Begin(wallTex.gameObject, 0.3f, 1f);
                }
                else if (wallTex.alpha != 0f) {
                    TweenAlpha.Begin(wallTex.gameObject, 0.3f, 0f);
                }

                // A copy of this pick-up's stage is normalized by UpdateEvoRankLabel for the
                // check-button label. The stored stage is passed on unchanged.
                if (selected) {
                    int evoIndex = m_WallObjectsCache[cacheGachaId].EvoIndex[Y];
                    UpdateEvoRankLabel(ref evoIndex);
                    UpdateItemStatus(pickUpList[Y], m_WallObjectsCache[cacheGachaId].EvoIndex[Y]);
                }

                switch (pickUpList[Y].Type) {
                    case PickUpType.EquipSet:
                        {
                            if (m_WallObjectsCache[cacheGachaId].CharaModelList[Y] != null) {
                                ModelBean cModel = m_WallObjectsCache[cacheGachaId].CharaModelList[Y];
                                if (selected) {
                                    cModel.Body.SetActive(true);
                                    // Restarts the idle animation and makes the body's parent the
                                    // rotation target. It resets that target to the stored initial
                                    // angles, so each return to a pick-up starts from its default
                                    // facing.
                                    m_WallObjectsCache[cacheGachaId].CharaAnimList[Y].Play(AnimationType.Idle);
                                    m_EulerRotateObj = cModel.Body.transform.parent.gameObject;
                                    m_EulerRotateObj.transform.eulerAngles = m_WallObjectsCache[cacheGachaId].InitEulerAnglesList[Y];
                                    m_WallObjectsCache[cacheGachaId].LoadIndicatorList[Y].gameObject.SetActive(false);
                                }
                                else {
                                    cModel.Body.SetActive(false);
                                }
                            }
                            break;
                        }
                    case PickUpType.WeaponOnly:
                        {
                            if (m_WallObjectsCache[cacheGachaId].WeaponModelList[Y] != null) {
                                GameObject wModel = m_WallObjectsCache[cacheGachaId].WeaponModelList[Y];
                                GameObject chModel = null;
                                // Bows carry an arrow model in the sub weapon slot, which is shown
                                // and hidden together with the bow.
                                if (pickUpList[Y].Weapon.WeaponType == WeaponType.Bow) {
                                    chModel = m_WallObjectsCache[cacheGachaId].SubWeaponModelList[Y];
                                }
                                if (selected) {
                                    wModel.SetActive(true);
                                    if (chModel != null) {
                                        chModel.SetActive(true);
                                    }
                                    // The rotation target is two levels above the weapon: the
                                    // parent of its base point.
                                    m_EulerRotateObj = wModel.transform.parent.gameObject.transform.parent.gameObject;
                                    m_EulerRotateObj.transform.eulerAngles = m_WallObjectsCache[cacheGachaId].InitEulerAnglesList[Y];
                                    m_WallObjectsCache[cacheGachaId].LoadIndicatorList[Y].gameObject.SetActive(false);
                                }
                                else {
                                    wModel.SetActive(false);
                                    if (chModel != null) {
                                        chModel.SetActive(false);
                                    }
                                }
                            }
                            break;
                        }
                    case PickUpType.CostumeOnly:
                        {
                            if (m_WallObjectsCache[cacheGachaId].CharaModelList[Y] != null) {
                                ModelBean cModel = m_WallObjectsCache[cacheGachaId].CharaModelList[Y];
                                if (selected) {
                                    cModel.Body.SetActive(true);
                                    // The idle pose chosen when the model was created selects the
                                    // matching home idle animation.
                                    switch (pickUpList[Y].IdleAnimType) {
                                        case IdleAnimType.Pos1:
                                            m_WallObjectsCache[cacheGachaId].CharaAnimList[Y].Play(AnimationType.HomeIdle1_1);
                                            break;
                                        case IdleAnimType.Pos2:
                                            m_WallObjectsCache[cacheGachaId].CharaAnimList[Y].Play(AnimationType.HomeIdle1_2);
                                            break;
                                        case IdleAnimType.Pos3:
                                            m_WallObjectsCache[cacheGachaId].CharaAnimList[Y].Play(AnimationType.HomeIdle1_3);
                                            break;
                                        case IdleAnimType.Ex:
                                            m_WallObjectsCache[cacheGachaId].CharaAnimList[Y].Play(AnimationType.ExIdle);
                                            break;
                                    }
                                    m_EulerRotateObj = cModel.Body.transform.parent.gameObject;
                                    m_EulerRotateObj.transform.eulerAngles = m_WallObjectsCache[cacheGachaId].InitEulerAnglesList[Y];
                                    m_WallObjectsCache[cacheGachaId].LoadIndicatorList[Y].gameObject.SetActive(false);
                                }
                                else {
                                    cModel.Body.SetActive(false);
                                }
                            }
                            break;
                        }
                    default: /* default節はいらない */ break;
                }
            }
        }
    }

    /// <summary>
    /// Enables or disables the evolution check button, with white or gray label text.
    /// </summary>
    void SetEvoCheckBtnEnabled(bool enabled)
    {
        m_PickUpEvoCheckBtn.SetEnable(enabled, false);
        m_PickUpEvoCheckBtn.SetEnableColor(enabled);
        if (enabled) {
            m_PickUpEvoCheckBtn.Label.TextColor = Color.white;
        }
        else {
            m_PickUpEvoCheckBtn.Label.TextColor = Color.gray;
        }
    }

    /// <summary>
    /// Locks or unlocks every selection control together: the arrows, the gacha list entries and
    /// the evolution check button.
    /// </summary>
    void EvoCheckingWaitBtnEnabled(bool enabled)
    {
        m_PickUpLeftBtn.SetEnable(enabled, true);
        m_PickUpRightBtn.SetEnable(enabled, true);
        GachaSelectButtonsEnabled(enabled);
        SetEvoCheckBtnEnabled(enabled);
    }

    /// <summary>
    /// Formats the remaining seconds. A day or more shows whole days, rounded up, in white: 90061 s
    /// is about 1.04 days and shows 2. Less than a day shows hours, minutes and seconds in red:
    /// 3725 s is 1 h 2 min 5 s. At zero or below, the label shows the closed text in red and the
    /// timer stops.
    /// </summary>
    void UpdateCountDownLabel(UILabel label, int countSec)
    {
        if (countSec > 0) {
            float dayOfFloat = (countSec / 60f / 60f / 24f);
            int hour = countSec / 60 / 60;
            int min = (countSec - (hour * 60 * 60)) / 60;
            int sec = countSec % 60;
            Color txtColor = Color.white;
            if (dayOfFloat >= 1f) {
                label.text = string.Format(SystemText.GetText("txt_gacha_0019"), Mathf.CeilToInt(dayOfFloat));
            }
            else {
                label.text = string.Format(SystemText.GetText("txt_gacha_0008"), hour, min, sec);
                txtColor = Color.red;
            }
            label.color = txtColor;
        }
        else {
            label.color = Color.red;
            label.text = SystemText.GetText("txt_gacha_0005");
            // The timer sits on the label's own object, where InitializeGachaWallBanner added it.
            label.GetComponent<CountDownTimer>().StopCount();
        }
    }

    /// <summary>
    /// Normalizes a stage through ref. Values at or below 0, or above EvoRankMax - 1, become 0 and
    /// show "-" in white; others show "+n" in red. With EvoRankMax 3, stepping up from 2 gives 3,
    /// which wraps to 0.
    /// </summary>
    void UpdateEvoRankLabel(ref int evoIndex)
    {
        if (evoIndex <= 0 || evoIndex > (StaticGameVarbs.ServiceStatus.EvoRankMax - 1)) {
            evoIndex = 0;
            m_CheckEvoAddRank.text = "-";
            m_CheckEvoAddRank.color = Color.white;
        }
        else {
            m_CheckEvoAddRank.text = string.Format("+{0}", evoIndex);
            m_CheckEvoAddRank.color = Color.red;
        }
    }

    /// <summary>
    /// Fades all three panels out over 0.3 s, then fades in the ones this pick-up type uses and
    /// fills them. An equip set uses Left for the weapon and Right for the costume; single items
    /// use Center.
    /// </summary>
    void UpdateItemStatus(GachaPickUpData pickUpData, int evoIndex = 0)
    {
        // The fade-out takes backgrounds to 0 as well. The fade-ins bring backgrounds back to 0.5.
        TweenAlphaChildrenAll(m_StatusItemRoot[(int)StatusPos.Left], 0.3f, 0f, 0f);
        TweenAlphaChildrenAll(m_StatusItemRoot[(int)StatusPos.Right], 0.3f, 0f, 0f);
        TweenAlphaChildrenAll(m_StatusItemRoot[(int)StatusPos.Center], 0.3f, 0f, 0f);

        switch (pickUpData.Type) {
            case PickUpType.EquipSet:
                TweenAlphaChildrenAll(m_StatusItemRoot[(int)StatusPos.Left], 0.3f, 1f, 0.5f);
                TweenAlphaChildrenAll(m_StatusItemRoot[(int)StatusPos.Right], 0.3f, 1f, 0.5f);
                UpdateItemDetail(StatusPos.Left, pickUpData.Weapon, null);
                UpdateItemDetail(StatusPos.Right, null, pickUpData.Costume);
                break;
            case PickUpType.WeaponOnly:
                TweenAlphaChildrenAll(m_StatusItemRoot[(int)StatusPos.Center], 0.3f, 1f, 0.5f);
                UpdateItemDetail(StatusPos.Center, pickUpData.Weapon, null);
                break;
            case PickUpType.CostumeOnly:
                TweenAlphaChildrenAll(m_StatusItemRoot[(int)StatusPos.Center], 0.3f, 1f, 0.5f);
                UpdateItemDetail(StatusPos.Center, null, pickUpData.Costume);
                break;
        }
    }

    /// <summary>
    /// Fills one status panel from the weapon data when it is given, otherwise from the costume
    /// data. One of the two must be non-null.
    /// </summary>
    void UpdateItemDetail(StatusPos stsPos, WeaponData wepData, CostumeData cosData)
    {
        int pos = (int)stsPos;
        int masterRarity, currentRarity;
        string name;
        string[] statusKey = new string[ItemPrmMax];
        string[] statusValue = new string[ItemPrmMax];

        if (wepData != null) {
            currentRarity = wepData.Rarity;
            // Rarity from the master data of OriginId goes to the evolution check button. The
            // panel shows the item's own rarity.
            masterRarity = WeaponMaster.GetWeaponData(wepData.OriginId.ToString()).Rarity;
            name = wepData.Name;

            // Weapon rows: maximum attack, range and attack type text.
            statusKey[0] = SystemText.GetText("common_parameter_0003");
            statusValue[0] = string.Format("{0}", wepData.MaxAttack);
            statusKey[1] = SystemText.GetText("common_parameter_0005");
            statusValue[1] = string.Format("{0}", wepData.Range);
            statusKey[2] = SystemText.GetText("common_parameter_0006");
            statusValue[2] = string.Format("{0}", wepData.GetAttackTypeLong());

            // Only the value colours of rows 0 and 1 are set. Row 2 keeps whatever colour it had.
            m_StatusItemPrmValue[pos, 0].color = m_PrmValueColorYellow;
            m_StatusItemPrmValue[pos, 1].color = m_PrmValueColorDef;
        }
        else {
            currentRarity = cosData.Rarity;
            masterRarity = CostumeMaster.GetCostumeData(cosData.OriginId.ToString()).Rarity;
            name = cosData.Name;

            // Costume rows: maximum HP, maximum defense and ability detail.
            statusKey[0] = SystemText.GetText("common_parameter_0008");
            statusValue[0] = string.Format("{0}", cosData.MaxHp);
            statusKey[1] = SystemText.GetText("common_parameter_0009");
            statusValue[1] = string.Format("{0}", cosData.MaxDefense);
            statusKey[2] = SystemText.GetText("common_parameter_0011");
            statusValue[2] = string.Format("{0}", cosData.Ability.Detail);

            m_StatusItemPrmValue[pos, 0].color = m_PrmValueColorYellow;
            m_StatusItemPrmValue[pos, 1].color = m_PrmValueColorYellow;
        }

        m_StatusItemRarity[pos].text = string.Format("{0}", currentRarity);
        m_StatusItemName[pos].text = name;
        // Every row is written, so all three title and value pairs are replaced on each call.
        for (int i = 0; i < ItemPrmMax; i++) {
            m_StatusItemPrmTitle[pos, i].text = statusKey[i];
            m_StatusItemPrmValue[pos, i].text = statusValue[i];
        }

        m_CheckItemRarity.text = string.Format("{0}", masterRarity);
    }

    /// <summary>
    /// Starts an ease-out alpha tween on every sprite and label under parent, including inactive
    /// ones only as GetComponentsInChildren allows. Sprites named Bg take bgAlpha; all other
    /// sprites and every label take alpha.
    /// </summary>
    void TweenAlphaChildrenAll(GameObject parent, float duration, float alpha, float bgAlpha= 0.5f)
    {
        TweenAlpha tweenAlpha =  null;
        UISprite[] sprites = parent.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites) {
            if (sprite.name == "Bg") {
                tweenAlpha = TweenAlpha.Begin(sprite.gameObject, duration, bgAlpha);
                tweenAlpha.method = UITweener.Method.EaseOut;
            }
            else {
                tweenAlpha = TweenAlpha.Begin(sprite.gameObject, duration, alpha);
                tweenAlpha.method = UITweener.Method.EaseOut;
            }
        }
        UILabel[] uiLabels = parent.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in uiLabels) {
            tweenAlpha = TweenAlpha.Begin(label.gameObject, duration, alpha);
            tweenAlpha.method = UITweener.Method.EaseOut;
        }
    }

    /// <summary>
    /// Starts loading the model for one pick-up of one wall. It adds a load indicator and starts
    /// the shared effect download on first use. It then downloads the bundles for the pick-up type;
    /// the callback builds the model, parents it, plays its idle, records initial angles and stores
    /// it in the wall's lists at index. Models not selected at that moment are hidden right away.
    /// </summary>
    GachaWallObjData CreatePickUpModel(int gachaId, int index, GachaWallObjData wallObj, GachaPickUpData pickUpData)
    {
        // nowGachaId is read again inside each callback, because the selection can change while
        // bundles download.
        int nowGachaId = StaticGameVarbs.GachaList[m_SelectedGachaIndex].Id;
        string parentName = string.Empty;
        Dictionary<String, int> bundleNameDict = null;
        GameObject rootGo = null;

        // ロード中インディケータ作成
        GameObject childObject = null;
        GameObject indicatorGo = null;
        UISprite uiSprite = null;
        // Without a 3DModel child the method returns null, and the caller stores that null in the
        // cache.
        if (Utility.FindChildNullCheck(wallObj.ParentObj.transform, "3DModel", out rootGo) == false) {
            Console.LogError("The CreatePickUpModel: 3DModel path has been changed.");
            return null;
        }
        if (Utility.FindChildNullCheck(rootGo.transform, "Indicator", out childObject)) {
            string name = string.Format("IndicatorSprite_{0}", index);
            indicatorGo = GarbezaUIUtility.CreateGameObject(name, childObject, GameConst.COMMON_RESOURCE_PATH + "IndicatorSprite");
            if (Utility.ComponentNullCheck(indicatorGo, out uiSprite)) {
                uiSprite.gameObject.SetActive(true);
                // The indicator is stored at index and stays active until the model finishes
                // loading.
                wallObj.LoadIndicatorList[index] = uiSprite;
            }
        }

        if (m_EffbundleNameDict == null) {
            m_EffbundleNameDict = new Dictionary<string, int>();

            m_EffbundleNameDict["eff_tex"] = 1;
            m_EffbundleNameDict[PickUpModelEffectID] = 1;

            ABManager.Download(m_EffbundleNameDict.Keys.ToArray(), (AssetBundle[] bundles) =>
                {
                    EeffectMngr.AddGachaEffectDefault();
                    // The effect is parented to indicatorGo as captured on this call, which is the
                    // indicator of the pick-up that started the download. It is scaled by 4.5 and
                    // turned -90 degrees about X.
                    EeffectMngr.StartEffect2D(PickUpModelEffectID, Vector3.zero, Quaternion.Euler(new Vector3(-90, 0, 0)), new Vector3(4.5f, 4.5f, 4.5f), indicatorGo.transform);

                    ABManager.Release(m_EffbundleNameDict.Keys.ToArray());
                }, null, ".bndl"
            );
        }

        // ----------------------------------------------------------------------
        // begin: ガチャ筐体各プレートのモデル作成と設定
        switch (pickUpData.Type) {
            case PickUpType.EquipSet:
                {
                    // An equip set loads character, costume and weapon bundles with idle-only
                    // animation.
                    bundleNameDict = ModelCreator.GetCharacterBundleNames(pickUpData.CharaModelId, pickUpData.Costume.ModelId, pickUpData.Weapon.ModelId, LoadAnimType.IdleOnly, string.Empty, IdleAnimType.None);
                    Console.Log(string.Format("GachaPickUp ModelIds Chara={0} Costume={1} Weapon={2} ", pickUpData.CharaModelId, pickUpData.Costume.ModelId, pickUpData.Weapon.ModelId));
                    ABManager.Download(bundleNameDict.Keys.ToArray(), (AssetBundle[] bundles) =>
                    {
                        // The do/while(false) lets break jump past model creation. Once the screen
                        // or scene has changed, the bundles are released and nothing is built.
                        do {
                            if (InScreenCheck()) {
                                ABManager.Release(bundleNameDict.Keys.ToArray());
                                break;
                            }

                            // ガチャ筐体のモデルを作る
                            ModelBean model = ModelCreator.CreateCharacterNonController(pickUpData.CharaModelId, pickUpData.Costume.ModelId, pickUpData.Weapon.ModelId, IdleAnimType.None);
                            GameObject bodyObj = model.Body;

                            parentName = "CharacterAll/3DPlayer_01";
                            GameObject parentPoint = null;
                            if (Utility.FindChildNullCheck(rootGo.transform, parentName, out parentPoint)) {
                                GarbezaUIUtility.SetChild(bodyObj, parentPoint);

                                CharacterAnimationPlayer anim = new CharacterAnimationPlayer(model);
                                anim.Play(AnimationType.Idle);

                                // The first captured parent angles become the default for every
                                // character model. Zero means not yet captured.
                                if (m_DefCharaEulerAngles == Vector3.zero) {
                                    m_DefCharaEulerAngles = parentPoint.transform.eulerAngles;
                                }
                                wallObj.InitEulerAnglesList[index] = m_DefCharaEulerAngles;

                                nowGachaId = StaticGameVarbs.GachaList[m_SelectedGachaIndex].Id;
                                // Only the currently selected pick-up of the selected gacha
                                // becomes the rotation target. Others are hidden until
                                // InitializeGachaWallBanner shows them.
                                if (nowGachaId == gachaId && m_SelectedPickupIndex == index) {
                                    m_EulerRotateObj = bodyObj.transform.parent.gameObject;
                                }
                                else {
                                    bodyObj.SetActive(false);
                                }

                                wallObj.CharaModelList[index] = model;
                                wallObj.CharaAnimList[index] = anim;
                                wallObj.LoadIndicatorList[index].gameObject.SetActive(false);
                            }
                            // Bundles are released after the model is built, including when the
                            // parent node lookup fails.
                            ABManager.Release(bundleNameDict.Keys.ToArray());
                        } while(false);
                    }, () =>
                    {
                        // A failed download only logs. Its indicator stays visible.
                        Console.LogError("Error Model AssetBundle Load");
                    }, ".bndl");
                    break;
                }
            case PickUpType.WeaponOnly:
                {
                    // Weapon-only loads just the weapon bundle, plus the arrow bundle for bows.
                    bundleNameDict = new Dictionary<string, int>();
                    bundleNameDict[pickUpData.Weapon.ModelId] = 1;
                    if (pickUpData.Weapon.WeaponType == WeaponType.Bow) {
                        bundleNameDict[ModelStaticData.GetChangeBowArrowPrefix(pickUpData.Weapon.ModelId)] = 1;
                    }

                    Console.Log(string.Format("GachaPickUp ModelIds Weapon={0}", pickUpData.Weapon.ModelId));
                    ABManager.Download(bundleNameDict.Keys.ToArray(), (AssetBundle[] bundles) =>
                    {
                        do {
                            if (InScreenCheck()) {
                                ABManager.Release(bundleNameDict.Keys.ToArray());
                                break;
                            }

                            // ガチャ筐体のモデルを作る
                            GameObject model = ModelCreator.CreateWeapon(pickUpData.Weapon.ModelId);

                            parentName = "WeaponAll";
                            if (Utility.FindChildAndComponentNullCheck(rootGo, parentName, out m_WeaponModelParent)) {
                                WeaponModelRegulation.ModelType modelType = WeaponModelRegulation.ConvertWeaponTypeToModelType(pickUpData.Weapon.WeaponType);
                                // The weapon is placed at the base point for its model type and
                                // recentred by WeaponModelPositionAdjustment.
                                GarbezaUIUtility.SetChild(model, m_WeaponModelParent.GetModelBasePoint(modelType));

                                // NOTE: 補正とスケール調整
                                WeaponModelPositionAdjustment wa = Utility.SetComponent<WeaponModelPositionAdjustment>(model);
                                wa.AdjustmentCenterPosition();

                                // 弓は矢も表示しておく
                                GameObject changeModel = null;
                                if (pickUpData.Weapon.WeaponType == WeaponType.Bow) {
                                    changeModel = ModelCreator.CreateWeapon(ModelStaticData.GetChangeBowArrowPrefix(pickUpData.Weapon.ModelId));
                                    GarbezaUIUtility.SetChild(changeModel, m_WeaponModelParent.GetModelBasePoint(WeaponModelRegulation.ModelType.Arrow));
                                    wa = Utility.SetComponent<WeaponModelPositionAdjustment>(changeModel);
                                    wa.AdjustmentCenterPosition();

                                    wallObj.SubWeaponModelList[index] = changeModel;
                                }
                                // Weapons share their own default angles, captured from the first
                                // WeaponAll node that receives a model.
                                if (m_DefWeaponEulerAngles == Vector3.zero) {
                                    m_DefWeaponEulerAngles = m_WeaponModelParent.transform.eulerAngles;
                                }
                                wallObj.InitEulerAnglesList[index] = m_DefWeaponEulerAngles;

                                nowGachaId = StaticGameVarbs.GachaList[m_SelectedGachaIndex].Id;
                                if (nowGachaId == gachaId && m_SelectedPickupIndex == index) {
                                    // The rotation target is the WeaponAll node itself.
                                    m_EulerRotateObj = m_WeaponModelParent.gameObject;
                                }else {
                                    model.SetActive(false);
                                    if (changeModel != null) {
                                        changeModel.SetActive(false);
                                    }
                                }

                                wallObj.WeaponModelList[index] = model;
                                wallObj.LoadIndicatorList[index].gameObject.SetActive(false);
                            }
                            ABManager.Release(bundleNameDict.Keys.ToArray());
                        } while(false);
                    }, () =>
                    {
                        Console.LogError("Error Model AssetBundle Load");
                    }, ".bndl");
                    break;
                }
            case PickUpType.CostumeOnly:
                {
                    // With no idle pose set, one is picked at random. Random.Range(1, 5) on ints
                    // yields 1 to 4, which is cast to IdleAnimType. That pose selects the home
                    // idle bundles below and the animation played after loading.
                    if (pickUpData.IdleAnimType == IdleAnimType.None) {
                        pickUpData.IdleAnimType = (IdleAnimType)UnityEngine.Random.Range(1, 5);
                    }

                    bundleNameDict = ModelCreator.GetCharacterBundleNames(pickUpData.CharaModelId, pickUpData.Costume.ModelId, string.Empty, LoadAnimType.HomeIdleOnly, string.Empty, pickUpData.IdleAnimType);
                    Console.Log(string.Format("GachaPickUp ModelIds Chara={0} Costume={1} (Idle{2})", pickUpData.CharaModelId, pickUpData.Costume.ModelId, (int)pickUpData.IdleAnimType));
                    ABManager.Download(bundleNameDict.Keys.ToArray(), (AssetBundle[] bundles) => 
                    {
                        do {
                            if (InScreenCheck()) {
                                ABManager.Release(bundleNameDict.Keys.ToArray());
                                break;
                            }

                            // ガチャ筐体のモデルを作る
                            ModelBean model = ModelCreator.CreateCharacterNonController(pickUpData.CharaModelId, pickUpData.Costume.ModelId, string.Empty, pickUpData.IdleAnimType);
                            GameObject bodyObj = model.Body;

                            // Costume-only models stand at 3DPlayer_02; equip sets use
                            // 3DPlayer_01.
                            parentName = "CharacterAll/3DPlayer_02";
                            GameObject parentPoint = null;
                            if (Utility.FindChildNullCheck(rootGo.transform, parentName, out parentPoint)) {
                                GarbezaUIUtility.SetChild(bodyObj, parentPoint);

                                CharacterAnimationPlayer anim = new CharacterAnimationPlayer(model);
                                switch (pickUpData.IdleAnimType) {
                                    case IdleAnimType.Pos1:
                                        anim.Play(AnimationType.HomeIdle1_1);
                                        break;
                                    case IdleAnimType.Pos2:
                                        anim.Play(AnimationType.HomeIdle1_2);
                                        break;
                                    case IdleAnimType.Pos3:
                                        anim.Play(AnimationType.HomeIdle1_3);
                                        break;
                                    case IdleAnimType.Ex:
                                        anim.Play (AnimationType.ExIdle);
                                        break;
                                }

                                if (m_DefCharaEulerAngles == Vector3.zero) {
                                    m_DefCharaEulerAngles = parentPoint.transform.eulerAngles;
                                }
                                wallObj.InitEulerAnglesList[index] = m_DefCharaEulerAngles;

                                nowGachaId = StaticGameVarbs.GachaList[m_SelectedGachaIndex].Id;
                                if (nowGachaId == gachaId && m_SelectedPickupIndex == index) {
                                    m_EulerRotateObj = bodyObj.transform.parent.gameObject;
                                }
                                else {
                                    bodyObj.SetActive(false);
                                }

                                wallObj.CharaModelList[index] = model;
                                wallObj.CharaAnimList[index] = anim;
                                wallObj.LoadIndicatorList[index].gameObject.SetActive(false);
                            }
                            ABManager.Release(bundleNameDict.Keys.ToArray());
                        } while(false);
                    }, () =>
                    {
                        Console.LogError("Error Model AssetBundle Load");
                    }, ".bndl");
                    break;
                }
            default: break;
        }
        // end: ガチャ筐体各プレートのモデル作成と設定
        
        return wallObj;
    }

    /// <summary>
    /// Advances the selected pick-up to its next evolution stage and reloads its model. The stage
    /// steps 0, 1, 2 and wraps through UpdateEvoRankLabel, then the status panels refresh. The old
    /// model is destroyed and the indicator shown. Stage 1 uses the item's EvolutionId data and
    /// stage 2 that item's own EvolutionId, each for equipment only when its rarity is within
    /// RarityMax. The load callback unlocks the controls.
    /// </summary>
    void CreateEvolutionModel()
    {
        int nowGachaId = StaticGameVarbs.GachaList[m_SelectedGachaIndex].Id;
        GachaPickUpData pickUpData = StaticGameVarbs.GachaList[m_SelectedGachaIndex].PickUpList[m_SelectedPickupIndex];

        // Example with EvoRankMax 3: a stored 2 becomes 3, which UpdateEvoRankLabel resets to 0,
        // so the base model returns.
        int index = m_WallObjectsCache[nowGachaId].EvoIndex[m_SelectedPickupIndex] + 1;
        UpdateEvoRankLabel(ref index);
        m_WallObjectsCache[nowGachaId].EvoIndex[m_SelectedPickupIndex] = index;

        UpdateItemStatus(pickUpData, index);

        string parentName = string.Empty;
        Dictionary<String, int> bundleNameDict = null;
        GameObject rootGo = null;
        string wepModelId = string.Empty;
        string cosModelId = string.Empty;
        WeaponData wepData = null;
        CostumeData cosData = null;

        if (Utility.FindChildNullCheck(m_WallObjectsCache[nowGachaId].ParentObj.transform, "3DModel", out rootGo) == false) {
            Console.LogError("The CreateEvolutionModel: 3DModel path has been changed.");
            return;
        }
        m_WallObjectsCache[nowGachaId].LoadIndicatorList[m_SelectedPickupIndex].gameObject.SetActive(true);

        // ----------------------------------------------------------------------
        // 進化後予想のモデルと差し替え
        switch (pickUpData.Type) {
            case PickUpType.EquipSet:
                {
                    // 先に旧モデルをデストロイ
                    GameObject bodyObj = m_WallObjectsCache[nowGachaId].CharaModelList[m_SelectedPickupIndex].Body;
                    // The old body is destroyed before the download, so only the indicator shows
                    // while loading.
                    UnityEngine.Object.Destroy(bodyObj);

                    wepModelId = pickUpData.Weapon.ModelId;
                    cosModelId = pickUpData.Costume.ModelId;

                    switch (index) 
                    { 
                        // Stage 0 keeps the base model ids.
                        case 0:
                            // ノーマルなので変更なし
                            break;
                        case 1:
                            // 一段進化の予想モデル
                            if (pickUpData.Weapon.EvolutionId != 0) {
                                // An evolution id of 0 means there is no next stage, and the base
                                // id stays.
                                wepData = WeaponMaster.GetWeaponData(pickUpData.Weapon.EvolutionId.ToString());
                                if (wepData.Rarity <= StaticGameVarbs.ServiceStatus.RarityMax) {
                                    wepModelId = wepData.ModelId;
                                }
                            }
                            if (pickUpData.Costume.EvolutionId != 0) {
                                cosData = CostumeMaster.GetCostumeData(pickUpData.Costume.EvolutionId.ToString());
                                if (cosData.Rarity <= StaticGameVarbs.ServiceStatus.RarityMax) {
                                    cosModelId = cosData.ModelId;
                                }
                            }
                            break;
                        // Stage 2 reads the EvolutionId of the first evolution. A zero there keeps
                        // the base model id for that part.
                        case 2:
                            // 二段進化の予想モデル
                            int wepEvoId = WeaponMaster.GetWeaponData(pickUpData.Weapon.EvolutionId.ToString()).EvolutionId;
                            if (wepEvoId != 0) {
                                wepData = WeaponMaster.GetWeaponData(wepEvoId.ToString());
                                if (wepData.Rarity <= StaticGameVarbs.ServiceStatus.RarityMax) {
                                    wepModelId = wepData.ModelId;
                                }
                            }
                            int cosEvoId = CostumeMaster.GetCostumeData(pickUpData.Costume.EvolutionId.ToString()).EvolutionId;
                            if (cosEvoId != 0) {
                                cosData = CostumeMaster.GetCostumeData(cosEvoId.ToString());
                                if (cosData.Rarity <= StaticGameVarbs.ServiceStatus.RarityMax) {
                                    cosModelId = cosData.ModelId;
                                }
                            }
                            break;
                    }

                    bundleNameDict = ModelCreator.GetCharacterBundleNames(pickUpData.CharaModelId, cosModelId, wepModelId, LoadAnimType.IdleOnly, string.Empty, IdleAnimType.None);
                    Console.Log(string.Format("GachaPickUp ModelIds Chara={0} Costume={1} Weapon={2} ", pickUpData.CharaModelId, cosModelId, wepModelId));
                    ABManager.Download(bundleNameDict.Keys.ToArray(), (AssetBundle[] bundles) =>
                    {
                        do {
                            // 新モデルを生成
                            if (InScreenCheck()) {
                                ABManager.Release(bundleNameDict.Keys.ToArray());
                                break;
                            }

                            // ガチャ筐体のモデルを作る
                            ModelBean model = ModelCreator.CreateCharacterNonController(pickUpData.CharaModelId, cosModelId, wepModelId, IdleAnimType.None);
                            GameObject bodyObj2 = model.Body;
                            parentName = "CharacterAll/3DPlayer_01";
                            GameObject parentPoint = null;
                            if (Utility.FindChildNullCheck(rootGo.transform, parentName, out parentPoint)) {
                                GarbezaUIUtility.SetChild(bodyObj2, parentPoint);
                                CharacterAnimationPlayer anim = new CharacterAnimationPlayer(model);
                                anim.Play(AnimationType.Idle);

                                // The rotation target is reset to the stored initial angles; the
                                // new body goes under the same parent node.
                                m_EulerRotateObj.transform.eulerAngles = m_WallObjectsCache[nowGachaId].InitEulerAnglesList[m_SelectedPickupIndex];

                                m_WallObjectsCache[nowGachaId].CharaModelList[m_SelectedPickupIndex] = model;
                                m_WallObjectsCache[nowGachaId].CharaAnimList[m_SelectedPickupIndex] = anim;
                                m_WallObjectsCache[nowGachaId].LoadIndicatorList[m_SelectedPickupIndex].gameObject.SetActive(false);
                            }

                            ABManager.Release(bundleNameDict.Keys.ToArray());

                            // The controls are unlocked only after a build that ran on this
                            // screen.
                            EvoCheckingWaitBtnEnabled(true);
                        } while(false);
                    }, () =>
                    {
                        Console.LogError("Error Model AssetBundle Load");
                    }, ".bndl");
                    break;
                }
            case PickUpType.WeaponOnly:
                {
                    GameObject wModel = m_WallObjectsCache[nowGachaId].WeaponModelList[m_SelectedPickupIndex];
                    // Both the main and the sub weapon model are destroyed; the sub slot holds an
                    // arrow only for bows.
                    UnityEngine.Object.Destroy(wModel);
                    wModel = m_WallObjectsCache[nowGachaId].SubWeaponModelList[m_SelectedPickupIndex];
                    UnityEngine.Object.Destroy(wModel);

                    wepModelId = pickUpData.Weapon.ModelId;

                    switch (index) 
                    { 
                        case 0:
                            // ノーマルなので変更なし
                            break;
                        case 1:
                            // 一段進化の予想モデル
                            if (pickUpData.Weapon.EvolutionId != 0) {
                                wepData = WeaponMaster.GetWeaponData(pickUpData.Weapon.EvolutionId.ToString());
                                if (wepData.Rarity <= StaticGameVarbs.ServiceStatus.RarityMax) {
                                    wepModelId = wepData.ModelId;
                                }
                            }
                            break;
                        case 2:
                            // 二段進化の予想モデル
                            int wepEvoId = WeaponMaster.GetWeaponData(pickUpData.Weapon.EvolutionId.ToString()).EvolutionId;
                            if (wepEvoId != 0) {
                                wepData = WeaponMaster.GetWeaponData(wepEvoId.ToString());
                                if (wepData.Rarity <= StaticGameVarbs.ServiceStatus.RarityMax) {
                                    wepModelId = wepData.ModelId;
                                }
                            }
                            break;
                    }

                    bundleNameDict = new Dictionary<string, int>();
                    bundleNameDict[wepModelId] = 1;
                    if (pickUpData.Weapon.WeaponType == WeaponType.Bow) {
                        // A bow's arrow bundle name is derived from the evolved model id, so the
                        // arrow matches the previewed bow.
                        bundleNameDict[ModelStaticData.GetChangeBowArrowPrefix(wepModelId)] = 1;
                    }

                    Console.Log(string.Format("GachaPickUp ModelIds Weapon={0}", wepModelId));
                    ABManager.Download(bundleNameDict.Keys.ToArray(), (AssetBundle[] bundles) =>
                    {
                        do {
                            // 新モデルを生成
                            if (InScreenCheck()) {
                                ABManager.Release(bundleNameDict.Keys.ToArray());
                                break;
                            }

                            // ガチャ筐体のモデルを作る
                            GameObject model = ModelCreator.CreateWeapon(wepModelId);

                            parentName = "WeaponAll";
                            if (Utility.FindChildAndComponentNullCheck(rootGo, parentName, out m_WeaponModelParent)) {
                                WeaponModelRegulation.ModelType modelType = WeaponModelRegulation.ConvertWeaponTypeToModelType(pickUpData.Weapon.WeaponType);
                                GarbezaUIUtility.SetChild(model, m_WeaponModelParent.GetModelBasePoint(modelType));

                                // NOTE: 補正とスケール調整
                                WeaponModelPositionAdjustment wa = Utility.SetComponent<WeaponModelPositionAdjustment>(model);
                                wa.AdjustmentCenterPosition();

                                // 弓は矢も表示しておく
                                GameObject changeModel = null;
                                if (pickUpData.Weapon.WeaponType == WeaponType.Bow) {
                                    changeModel = ModelCreator.CreateWeapon(ModelStaticData.GetChangeBowArrowPrefix(wepModelId));
                                    GarbezaUIUtility.SetChild(changeModel, m_WeaponModelParent.GetModelBasePoint(WeaponModelRegulation.ModelType.Arrow));
                                    wa = Utility.SetComponent<WeaponModelPositionAdjustment>(changeModel);
                                    wa.AdjustmentCenterPosition();
                                    // The new arrow replaces the sub slot, so the next preview
                                    // step destroys it together with the bow.
                                    m_WallObjectsCache[nowGachaId].SubWeaponModelList[m_SelectedPickupIndex] = changeModel;
                                }

                                m_EulerRotateObj.transform.eulerAngles = m_WallObjectsCache[nowGachaId].InitEulerAnglesList[m_SelectedPickupIndex];

                                m_WallObjectsCache[nowGachaId].WeaponModelList[m_SelectedPickupIndex] = model;
                                m_WallObjectsCache[nowGachaId].LoadIndicatorList[m_SelectedPickupIndex].gameObject.SetActive(false);
                            }

                            ABManager.Release(bundleNameDict.Keys.ToArray());

                            EvoCheckingWaitBtnEnabled(true);
                        } while(false);
                    }, () =>
                    {
                        Console.LogError("Error Model AssetBundle Load");
                    }, ".bndl");
                    break;
                }
            case PickUpType.CostumeOnly:
                {
                    // 先に旧モデルをデストロイ
                    GameObject bodyObj = m_WallObjectsCache[nowGachaId].CharaModelList[m_SelectedPickupIndex].Body;
                    UnityEngine.Object.Destroy(bodyObj);

                    cosModelId = pickUpData.Costume.ModelId;

                    switch (index) {
                        case 0:
                            // ノーマルなので変更なし
                            break;
                        case 1:
                            // 一段進化の予想モデル
                            if (pickUpData.Costume.EvolutionId != 0) {
                                // Costume-only stages take the evolved costume's model id
                                // directly, without the rarity comparison used for equipment.
                                cosModelId = CostumeMaster.GetCostumeData(pickUpData.Costume.EvolutionId.ToString()).ModelId;
                            }
                            break;
                        case 2:
                            // 二段進化の予想モデル
                            int cosEvoId = CostumeMaster.GetCostumeData(pickUpData.Costume.EvolutionId.ToString()).EvolutionId;
                            if (cosEvoId != 0) {
                                cosModelId = CostumeMaster.GetCostumeData(cosEvoId.ToString()).ModelId;
                            }
                            break;
                    }

                    bundleNameDict = ModelCreator.GetCharacterBundleNames(pickUpData.CharaModelId, cosModelId, string.Empty, LoadAnimType.HomeIdleOnly, string.Empty, pickUpData.IdleAnimType);
                    Console.Log(string.Format("GachaPickUp ModelIds Chara={0} Costume={1} (Idle{2})", pickUpData.CharaModelId, cosModelId, (int)pickUpData.IdleAnimType));
                    ABManager.Download(bundleNameDict.Keys.ToArray(), (AssetBundle[] bundles) =>
                    {
                        do {
                            // 新モデルを生成
                            if (InScreenCheck()) {
                                ABManager.Release(bundleNameDict.Keys.ToArray());
                                break;
                            }

                            // ガチャ筐体のモデルを作る
                            ModelBean model = ModelCreator.CreateCharacterNonController(pickUpData.CharaModelId, cosModelId, string.Empty, pickUpData.IdleAnimType);
                            GameObject bodyObj2 = model.Body;
                            parentName = "CharacterAll/3DPlayer_02";
                            GameObject parentPoint = null;
                            if (Utility.FindChildNullCheck(rootGo.transform, parentName, out parentPoint)) {
                                GarbezaUIUtility.SetChild(bodyObj2, parentPoint);
                                CharacterAnimationPlayer anim = new CharacterAnimationPlayer(model);
                                switch (pickUpData.IdleAnimType) {
                                    case IdleAnimType.Pos1:
                                        anim.Play(AnimationType.HomeIdle1_1);
                                        break;
                                    case IdleAnimType.Pos2:
                                        anim.Play(AnimationType.HomeIdle1_2);
                                        break;
                                    case IdleAnimType.Pos3:
                                        anim.Play(AnimationType.HomeIdle1_3);
                                        break;
                                    case IdleAnimType.Ex:
                                        anim.Play(AnimationType.ExIdle);
                                        break;
                                }
                                m_EulerRotateObj.transform.eulerAngles = m_WallObjectsCache[nowGachaId].InitEulerAnglesList[m_SelectedPickupIndex];

                                m_WallObjectsCache[nowGachaId].CharaModelList[m_SelectedPickupIndex] = model;
                                m_WallObjectsCache[nowGachaId].CharaAnimList[m_SelectedPickupIndex] = anim;
                                m_WallObjectsCache[nowGachaId].LoadIndicatorList[m_SelectedPickupIndex].gameObject.SetActive(false);
                            }

                            ABManager.Release(bundleNameDict.Keys.ToArray());

                            EvoCheckingWaitBtnEnabled(true);
                        } while(false);
                    }, () =>
                    {
                        Console.LogError("Error Model AssetBundle Load");
                    }, ".bndl");
                    break;
                }
        }
        // end: 進化後予想のモデルと差し替え
    }

    /// <summary>
    /// Returns true when the active screen is not ScreenGacha or the scene object is not
    /// SceneGacha, meaning this screen was left. Download callbacks then release their bundles and
    /// build nothing.
    /// </summary>
    bool InScreenCheck()
    {
        if (ScreenManager == null ||
           ScreenManager.CurrentScreen == null ||
          ScreenManager.CurrentScreen.name != "ScreenGacha" ||
          Toolbox.Get<SceneManager>().CurrentSceneObject == null ||
          Toolbox.Get<SceneManager>().CurrentSceneObject.name != "SceneGacha") {

            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets up the tutorial overlays under TutorialAll. In the gacha step it copies the ruby and
    /// coin displays into UserDataAll on the GUI layer, hides the front user anchor, and readies
    /// the shield and tap guide. In the result step only the shield is readied. Otherwise
    /// TutorialAll is hidden.
    /// </summary>
    void InitializeTutorialUI(bool fTutorialActive)
    {
        GameObject go;
        string path = string.Format("{0}/TutorialAll", GameConst.FILE_DEF_PATH);
        if (Utility.FindChildNullCheck(m_GoAnchor.transform, path, out go) == false) {
            Console.LogError("The path has been changed");
            return;
        }

        if (fTutorialActive) {
            Console.LogWarning("Gacha Tutorial Active.");
            go.SetActive(true);

            // ユーザデータ
            // 1個先でやらないとUserStatusがダサいことになる。。。
            GameObject goBean;
            path = string.Format("{0}/UserDataAll", GameConst.FILE_DEF_PATH);
            if (Utility.FindChildNullCheck(m_GoAnchor.transform, path, out goBean) == false) {
                Console.LogError("The path has been changed");
                return;
            }

            // ルビーの表示
            GameObject objChild = null; 
            path = string.Format("{0}/UserRubyAll", GameConst.FILE_DEF_PATH);
            if (Utility.FindChildNullCheck(m_GoFrontUser.transform, path, out go) == false) {
                Console.LogError("The path has been changed");
                return;
            }
            // The copy is reparented keeping its local transform and moved to the GUI layer, so it
            // draws with this screen's panel.
            objChild = GameObject.Instantiate(go) as GameObject;
            objChild.transform.SetParent(goBean.transform, false);
            GarbezaUIUtility.SetLayerRecursively(objChild, GarbezaScreenManager.Layer.GUI.ToString());

            // 貨幣の表示
            path = string.Format("{0}/UserCoinAll", GameConst.FILE_DEF_PATH);
            if (Utility.FindChildNullCheck(m_GoFrontUser.transform, path, out go) == false) {
                Console.LogError("The path has been changed");
                return;
            }
            objChild = GameObject.Instantiate(go) as GameObject;
            objChild.transform.SetParent(goBean.transform, false);
            GarbezaUIUtility.SetLayerRecursively(objChild, GarbezaScreenManager.Layer.GUI.ToString());

            // The FrontGUI user display is hidden, leaving only the copies on this screen.
            m_GoFrontUser.SetActive(false);

            path = string.Format("{0}/TutorialAll/Shield", GameConst.FILE_DEF_PATH);
            if (Utility.FindChildNullCheck(m_GoAnchor.transform, path, out go) == false || Utility.ComponentNullCheck(go, out m_TutorialShield) == false) {
                Console.LogError("The path has been changed");
                return;
            }
            // The shield is pushed back 20 units and made fully clear until ShowTapGuide brings it
            // forward.
            m_TutorialShield.transform.localPosition = Vector3.back * 20f;
            TweenAlpha.Begin(m_TutorialShield.gameObject, 0f, 0f);

            path = string.Format("{0}/TutorialAll/TapPointAll/LDPointPosition", GameConst.FILE_DEF_PATH);
            if (Utility.FindChildNullCheck(m_GoAnchor.transform, path, out go) == false || Utility.ComponentNullCheck(go, out m_TapGuideDown) == false) {
                Console.LogError("The path has been changed");
                return;
            }
        }
        else if (Tutorial.progress == Tutorial.Progress.GachaResult) {
            Console.LogWarning("Gacha Tutorial Result Active.");
            go.SetActive(true);

            path = string.Format("{0}/TutorialAll/Shield", GameConst.FILE_DEF_PATH);
            if (Utility.FindChildNullCheck(m_GoAnchor.transform, path, out go) == false || Utility.ComponentNullCheck(go, out m_TutorialShield) == false) {
                Console.LogError("The path has been changed");
                return;
            }
            m_TutorialShield.transform.localPosition = Vector3.back * 20f;
            TweenAlpha.Begin(m_TutorialShield.gameObject, 0f, 0f);
        }
        else {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Brings the shield to z 0, fades it to 0.3 alpha over 0.3 s, and shows the tap guide when the
    /// fade ends. InitializeTutorialUI must have found both objects in the gacha step.
    /// </summary>
    public void ShowTapGuide()
    {
        m_TutorialShield.transform.localPosition = Vector3.zero;
        TweenAlpha tweenAlpha = TweenAlpha.Begin(m_TutorialShield.gameObject, 0.3f, 0.3f);
        EventDelegate.Set(tweenAlpha.onFinished, onFinishTweenAlphaShield);
    }

    private void onFinishTweenAlphaShield()
    {
        m_TapGuideDown.SetActive(true);
    }

    /// <summary>
    /// Looks up the pick-up status panels that UpdateItemStatus fills: one per StatusPos, each
    /// with a rarity, a name and ItemPrmMax title/value rows.
    /// </summary>
    void InitializePickUpItemStatus()
    {
        // The path uses the enum name, for example StatusAll/Left, StatusAll/Right or
        // StatusAll/Center. Param rows are numbered from 1.
        for (int pos = 0; pos < ItemPrmMax; pos++) {
            string path = string.Format("{0}/StatusAll/{1}", GameConst.FILE_DEF_PATH, (StatusPos)pos);
            if (Utility.FindChildNullCheck(m_GoAnchor.transform, path, out m_StatusItemRoot[pos]) == false) {
                Console.LogError("The path has been changed");
                return;
            }
            Utility.FindChildAndComponentNullCheck(m_StatusItemRoot[pos], "Rarity", out m_StatusItemRarity[pos]);
            Utility.FindChildAndComponentNullCheck(m_StatusItemRoot[pos], "Name", out m_StatusItemName[pos]);
            for (int i = 0; i < ItemPrmMax; i++) {
                Utility.FindChildAndComponentNullCheck(m_StatusItemRoot[pos], string.Format("Param{0}/Title", i + 1), out m_StatusItemPrmTitle[pos, i]);
                Utility.FindChildAndComponentNullCheck(m_StatusItemRoot[pos], string.Format("Param{0}/Value", i + 1), out m_StatusItemPrmValue[pos, i]);
            }
        }
    }

    /// <summary>
    /// Creates the description popup, wires the description and provide list buttons, and finds the
    /// final confirm UI on the front anchor. Each button press turns the event receiver off. The
    /// description's confirm button turns it back on after closing.
    /// </summary>
    void InitializeDetailAndProvideItem()
    {
        string path = string.Empty;
        GameObject childObject = null;
        GameObject discriptionRoot = null;
        GameObject provideItemRoot = null;

        if (Utility.FindChildNullCheck(m_GoFrontAnchor.transform, GameConst.FILE_DEF_PATH, out discriptionRoot)) {
            m_DescriptionUI = AgreementAllUI.CreateUI(discriptionRoot, null);
            m_DescriptionUI.ConfirmButton.gameObject.SetActive(true);
            // The confirm button closes the description and returns input once closing ends.
            m_DescriptionUI.ConfirmButton.ClickCallback = (GarbezaUIButton btn) =>
                {
                    ScreenManager.SetEventReceiver(false);
                };
            m_DescriptionUI.ConfirmButton.FinishCallback = (GarbezaUIButton btn) =>
                {
                    m_DescriptionUI.Close(
                        () =>
                        {
                            ScreenManager.SetEventReceiver(true);
                        }
                    );
                };
        }

        // ガチャ詳細ボタン
        path = string.Format("{0}/ButtonAll/GachaDetail", GameConst.FILE_DEF_PATH);
        if (Utility.FindChildNullCheck(m_GoAnchor.transform, path, out childObject)) {
            if (Utility.ComponentNullCheck(childObject, out m_DescriptionCallButton) == false) {
                return;
            }
            m_DescriptionCallButton.ClickCallback = (GarbezaUIButton button) =>
            {
                ScreenManager.SetEventReceiver(false);
            };
            m_DescriptionCallButton.FinishCallback = (GarbezaUIButton button) =>
            {
                // The press only asks the scene for description data. The popup itself opens
                // through ShowDescription.
                m_scene.SendGetDescription();
            };
        }

        path = string.Format("{0}/Root", GameConst.FILE_DEF_PATH);
        if (Utility.FindChildNullCheck(m_GoFrontAnchor.transform, path, out provideItemRoot)) {
            if (Utility.ComponentNullCheck(provideItemRoot, out m_ProvideListUI) == false) {
                return;
            }
        }
        // 入手可能アイテムリストコールボタン
        path = string.Format("{0}/ButtonAll/GachaProvideList", GameConst.FILE_DEF_PATH);
        if (Utility.FindChildNullCheck(m_GoAnchor.transform, path, out childObject)) {
            if (Utility.ComponentNullCheck(childObject, out m_ProvideListCallButton) == false) {
                return;
            }
            m_ProvideListCallButton.ClickCallback = (GarbezaUIButton button) =>
            {
                ScreenManager.SetEventReceiver(false);
            };
            m_ProvideListCallButton.FinishCallback = (GarbezaUIButton button) =>
            {
                // Hands the selected gacha and the scene's SendGetDetail to the provide list UI.
                m_ProvideListUI.UIInitializer(StaticGameVarbs.GachaList[m_SelectedGachaIndex], m_scene.SendGetDetail);
            };
        }

        // ガチャ実行時確認UIの読み込み
        path = GameConst.FILE_DEF_PATH + "/FinalConfirmAll";
        // ShowCheckMessage opens and closes this dialog for every draw.
        if (Utility.FindChildAndComponentNullCheck<GachaFainalConfirmUI>(m_GoFrontAnchor, path, out m_FainalConfirmUI) == false) {
            return;
        }
    }

    /// <summary>
    /// Sets the popup's title and button text, then opens it.
    /// </summary>
    public void ShowDescription()
    {
        m_DescriptionUI.Title.text = SystemText.GetText("txt_gacha_0012");
        m_DescriptionUI.ConfirmButton.Text = SystemText.GetText("txt_sys_0001");
        m_DescriptionUI.Open(
            () =>
            {
                // Once the popup has opened, the description text is filled, the indicator turned
                // off, the scroll position reset, and the GachaInDescription view count
                // incremented.
                m_DescriptionUI.UiText.text = GachaDescriptionMaster.GetText();
                m_DescriptionUI.IndicatorObj.SetActive(false);
                m_DescriptionUI.ScrollView.ResetPosition();

                PvCountSetter.SetIncrement(PvCountTypes.GachaInDescription);
            }
        );
    }

    /// <summary>
    /// Opens the provide list UI and increments the GachaDetail view count.
    /// </summary>
    public void ShowProvideList()
    {
        m_ProvideListUI.ShowProvideList();

        PvCountSetter.SetIncrement(PvCountTypes.GachaDetail);
    }
}
