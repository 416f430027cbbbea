/*
 * Drives the item list screen in several modes picked by StaticGameVarbs.ItListType: equipment
 * change, enhancement base, enhancement material, evolution, bulk selling (Warehouse) and the
 * picture book. OnCreate finds or builds the two anchor objects, then queues setup steps on a
 * TaskPlayer in a fixed order: back button, sort/filter slot and stored settings, detail panels,
 * sort and filter menus, mode panels, and finally the icon list. Most state lives in
 * StaticGameVarbs (selected item, material list, enhancement simulation, sort and filter
 * settings), which this screen reads and writes and other scenes see. Each button's ClickCallback
 * blocks input with ScreenManager.SetEventReceiver(false), and its finish path or animation
 * callback unblocks it, so every path must end in SetEventReceiver(true). Material picks feed
 * EnhancementSimulationAdd and EnhancementSimulationSub, and SetEnhancementFixData copies the
 * simulated totals into the enhanced item before the enhancement scene is pushed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// アイテム一覧
/// </summary>
public class ScreenItemList : GarbezaScreenBase
{
   
    #region Enum

    /// <summary>
    /// Selects which of the three stat windows inside the equip popup is visible; ChangeEquipWindow
    /// turns exactly one of the weapon, unit and costume windows on for each value.
    /// </summary>
    private enum EQUIP_TYPE
    {
        COSTUME,
        WEAPON,
        UNIT,
    }

    #endregion

    #region Constant

    private const int      CORRECT_VAL      = 30;

    private const string   SCROLL_NAME      = "";
    /// <summary>
    /// Suffix placed between "Scroll" and "All", and after "Back", in child paths to pick the long
    /// scroll view variant; ListAllInit chooses it for the Change, SelectBase, SelectEvolution and
    /// PictureBook modes.
    /// </summary>
    private const string   SCROLL_LONGNAME  = "Long";
    #endregion


    #region Variable

    /// <summary>
    /// 現在のシーン
    /// </summary>
    private SceneItemList       currentScene;


    /// <summary>
    /// アンカーObj
    /// </summary>
    private GameObject          m_Go;
    /// <summary>
    /// Anchor on the FrontGUI layer holding the title bar, sort and filter buttons, popups and mode
    /// panels; almost every child lookup in the setup methods starts here, while m_Go on the GUI
    /// layer holds the scroll views.
    /// </summary>
    private GameObject          m_GoFront;

    /// <summary>
    /// ScrollViewObj
    /// </summary>
    private GameObject          m_ScrollViewObj;

    /// <summary>
    /// 選択時前に出すシールドObj
    /// </summary>
    private GameObject          m_Shield;



    /// <summary>
    /// 装備変更吹き出しObj
    /// </summary>
    private GameObject          m_PopUpEquipObj;

    /// <summary>
    /// 装備変更吹き出しObj内の決定ボタン
    /// </summary>
    private GarbezaUIButton       m_EquipDecisionBtn;
    
    /// <summary>
    /// 装備変更吹き出しObj内のキャンセルボタン
    /// </summary>
    private GarbezaUIButton       m_EquipCancelBtn;

    /// <summary>
    /// 装備変更吹き出しObj内の武器着せ替えボタン
    /// </summary>
    private GarbezaUIButton       m_EquipWeaponChengeBtn;

    /// <summary>
    /// 装備変更吹き出しObj内のユニット着せ替えボタン
    /// </summary>
    private GarbezaUIButton       m_EquipUnitChengeBtn;

    /// <summary>
    /// 吹き出し演出用
    /// </summary>
    TweenScale                  m_TwEquip;

    /// <summary>
    /// シールド押下時の  Input
    /// </summary>
    InputPartsUI                m_ShieldInput;

    /// <summary>
    /// 武器orユニットどちらの着せ替え画面を出しているか
    /// </summary>
    private EQUIP_TYPE          m_SelectTabType;


    /// <summary>
    /// Equip(装備変更吹き出し)武器画面
    /// </summary>
    private GameObject          m_WeaponEquipObj;

    /// <summary>
    /// Equip(装備変更吹き出し)衣装画面
    /// </summary>
    private GameObject          m_CostumeEquipObj;

    /// <summary>
    /// Equip(装備変更吹き出し)ユニット画面
    /// </summary>
    private GameObject          m_UnitEquipObj;



    /// <summary>
    /// ソート・フィルターメニューObj
    /// </summary>
    private GarbezaUIButton       m_FilterBtn;
    /// <summary>
    /// The sort button opens one of two sort menus, the simple (Easy) one or the detailed one,
    /// chosen by StaticGameVarbs.SortMenuType; the two panel objects are switched on and off around
    /// each open and close.
    /// </summary>
    private GarbezaUIButton       m_SortBtn;
    private GameObject          m_SortMenuEasyObj;
    private GameObject          m_SortMenuDetailObj;

    /// <summary>
    /// 絞り込みメニューObj
    /// </summary>
    private GameObject          m_FilterMenuObj;

    /// <summary>
    /// 絞り込みメニュー自体のアニメ
    /// </summary>
    TweenScale                  m_TwFilter;

    /// <summary>
    /// 装備中アイテムを上にもってくるボタン（ON･OFF）
    /// </summary>
    private GarbezaUIButton       m_ToggleButton;

    /// <summary>
    /// 絞り込みメニュー /
    /// ソートメニューDetail・Easy 内容物
    /// </summary>
    private ItemListFilterMenuUI    m_FilterMenu;
    /// <summary>
    /// m_SortMenu is the detailed menu and m_SortEasyMenu the simple one; both expose OK, Cancel
    /// and a switch button that hands the current choice over to the other menu.
    /// </summary>
    private ItemListSortMenuUI      m_SortMenu;
    private ItemListSortMenuUI      m_SortEasyMenu;

    /// <summary>
    /// ScrollView内生成物を操作する用の
    /// スクリプトをアタッチ
    /// </summary>
    private ItemListScrollManager   m_ScrollManager;


    /// <summary>
    /// Now/Result pairs hold the widgets of the current-equipment column and the candidate column
    /// for each item kind; the *ParameterInit methods bind them from the popup, and the
    /// Update*Parameter methods fill them with values.
    /// </summary>
    private CostumeStatusDisplayData    m_NowCostumeDisplayData;
    private CostumeStatusDisplayData    m_ResultCostumeDisplayData;
    private WeaponStatusDisplayData     m_NowWeaponDisplayData;
    private WeaponStatusDisplayData     m_ResultWeaponDisplayData;
    private UnitStatusDisplayData       m_NowUnitDisplayData;
    private UnitStatusDisplayData       m_ResultUnitDisplayData;

    /// <summary>
    /// Widgets shared by all item kinds (name, rarity, level, exp, icon slot) for the two columns;
    /// EquipAllParameterInit copies these references into the weapon and costume display data, and
    /// ShowWepCosPopUp creates icons under their IconPos.
    /// </summary>
    private CommonDisplayData           m_NowData;
    private CommonDisplayData           m_ResultData;

    /// <summary>
    /// Enlarged detail panels used by the enhancement, evolution and status views;
    /// StatusAllParameterInit reuses an existing child under the position node or creates one, and
    /// leaves it hidden.
    /// </summary>
    private ItemWeaponDetailUI          m_StatusWeaponDetailData;
    private ItemCostumeDetailUI          m_StatusCostumeDetailData;

    /// <summary>
    /// Bulk-sale panel root; BoxInit keeps it visible only in Warehouse mode.
    /// </summary>
    private GameObject          m_BoxAllObj;

    /// <summary>
    /// Enhancement material panel showing the simulated exp, level and gold; ReinforceInit keeps it
    /// visible only in SelectMaterial mode.
    /// </summary>
    private ItemListReinforceUI m_ItemListReinforce;

    /// <summary>
    /// Icon whose status panel was opened last, kept so the lock callback can update that icon's
    /// material marker after the panel is shown.
    /// </summary>
    private IconBaseAllUI m_SelectIconBase;
    
    /// <summary>
    /// ItemListBoxUI格納
    /// </summary>
    private ItemListBoxUI       m_ItemListBox;

    /// <summary>
    /// アイテムの所有数表示用
    /// </summary>
    private UILabel             m_NumOwned;


    /// <summary>
    /// Ping-pong colour tween on the owned-count label, started only when the count exceeds the
    /// limit and destroyed in OnTerminate.
    /// </summary>
    private TweenColor          m_ColorAnim;

    /// <summary>
    /// Item whose detail panel or popup is open; closing the panel through its button or shield
    /// clears this item's NewGet flag.
    /// </summary>
    private ItemData m_selectCacheItemData;

    /// <summary>
    /// Runs the setup steps queued in OnCreate; each step hands a bool result back to it.
    /// </summary>
    public TaskPlayer m_TaskPlayer;

    /// <summary>
    /// Scroll-variant suffix used in paths such as Scroll&lt;suffix&gt;All/ScrollView and
    /// Back&lt;suffix&gt;; ListAllInit must set it before CreateScrollIconAll runs, because the
    /// first build binds m_ScrollViewObj for good.
    /// </summary>
    private string m_strType = string.Empty;

    /// <summary>
    /// Cleared when the screen is leaving (back button, successful equip save); OnUpdate returns at
    /// once while it is false.
    /// </summary>
    public bool m_IsUpdate = true;

	#endregion



	#region Accessor

    /// <summary>
    /// モデル生成クラス
    /// </summary>
    protected ModelCreator modelCreator
    {
        // Looked up through Toolbox on every access, not cached.
        get
        {
            return Toolbox.Get<ModelCreator>();
        }
    }

    /// <summary>
    /// システムテキストファイル
    /// </summary>
    protected GarbezaSystemText sysText
    {
        get
        {
            return Toolbox.Get<GarbezaSystemText>();
        }
    }

    #endregion

	#region Flow

    /// <summary>
    /// Lets the last setup task skip its first invocation, so the fade resume happens on a later
    /// pass of that same task.
    /// </summary>
    private bool m_IsWaitOneFrame = false;

	protected override void OnCreate()
	{
        m_TaskPlayer = Utility.SetComponent<TaskPlayer>(gameObject);

        // The as-cast gives null when the active scene is some other type; later code dereferences
        // currentScene directly, so this screen requires a SceneItemList to be current.
        currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneItemList;

        // アンカー
        m_Go = ScreenManager.GetGameObject(GarbezaScreenManager.Layer.GUI, GameConst.ANCHOR_ITEMLIST);
        // When no anchor exists on the GUI layer, one is instantiated from the item prefab path
        // under the GUI panel and registered; otherwise the existing one from an earlier visit is
        // fetched again and re-activated.
        if (m_Go == null)
        {
            m_Go = GarbezaUIUtility.CreateGameObject(GameConst.ANCHOR_ITEMLIST, ScreenManager.GetPanel(GarbezaScreenManager.Layer.GUI),
                                                  GameConst.COMMON_ITEM_PATH + GameConst.ANCHOR_ITEMLIST);
            ScreenManager.AddObject(GarbezaScreenManager.Layer.GUI, m_Go, false);                       
        }
        else
        {
            m_Go = ScreenManager.GetGameObject(GameConst.ANCHOR_ITEMLIST);
            m_Go.SetActive(true);
        }

        // Same find-or-create pattern for the front anchor on the FrontGUI layer, which the popups
        // and buttons are looked up from.
        m_GoFront = ScreenManager.GetGameObject(GarbezaScreenManager.Layer.FrontGUI, GameConst.ANCHOR_ITEMLIST_FRONT);
        if (m_GoFront == null)
        {
            m_GoFront = GarbezaUIUtility.CreateGameObject(GameConst.ANCHOR_ITEMLIST_FRONT, ScreenManager.GetPanel(GarbezaScreenManager.Layer.FrontGUI),
                                                  GameConst.COMMON_ITEM_PATH + GameConst.ANCHOR_ITEMLIST_FRONT);
            ScreenManager.AddObject(GarbezaScreenManager.Layer.FrontGUI, m_GoFront, false);
        }
        else
        {
            m_GoFront = ScreenManager.GetGameObject(GameConst.ANCHOR_ITEMLIST_FRONT);
            m_GoFront.SetActive(true);
        }

        // Hides the user-data anchor if it is currently active.
        GameObject userData = ScreenManager.GetGameObject("AnchorUserData");
        if (userData != null && userData.activeSelf == true)
        {
            userData.SetActive(false);
        }
        
        // Queue order matters: SortFilterDefaultInit picks the slot name that SetSortFilterDB
        // reads, SortFilInit needs the shield found by BackBtnAllInit, and ListAllInit sets
        // m_strType before the scroll build task uses it.
        m_TaskPlayer.AddTask(BackBtnAllInit, null);

        //sortFilterdefaultinit:Listtypeで絞り込みを初期化
        m_TaskPlayer.AddTask(SortFilterDefaultInit, null);
        //ソートフィル初期化
        m_TaskPlayer.AddTask(SetSortFilterDB, null);
        
        m_TaskPlayer.AddTask(StatusAllParameterInit, null);
        
        //ソートフィルメニュー初期化
        m_TaskPlayer.AddTask(SortFilInit, null);

        //〇〇一覧メニューUI初期化
        m_TaskPlayer.AddTask(ListAllInit, null);


        // Builds the icon list from the scene's carried items; a null dictionary logs a warning
        // and returns false to the TaskPlayer instead of building.
        m_TaskPlayer.AddTask(() =>
            {
                // CarryItemが空だった場合
                if (currentScene.CarryItems == null)
                {
                    Console.LogWarning("Not CarryItems");
                    return false;
                }

                CreateScrollIconAll(currentScene.CarryItems);

                return true;
            }, null);

        // The first call only sets m_IsWaitOneFrame and returns false; on the next call a fade
        // that is still running is resumed with FadeType.NoneSelected.
        m_TaskPlayer.AddTask(() =>
            {
                if (m_IsWaitOneFrame == false)
                {
                    m_IsWaitOneFrame = true;
                    return false;
                }

                // フェードアウト中で1フレーム
                if (ScreenMaskFade.IsFading() == true && m_IsWaitOneFrame)
                {
                    ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);
                }

                return true;
            }, null);


        
        // タスク実行
        m_TaskPlayer.PlayTask(true);

	}

    /// <summary>
    /// Returns true only while m_TaskPlayer is null; the result goes back to the base screen class.
    /// </summary>
    protected override bool OnInitialize()
    {
        return (m_TaskPlayer == null);
    }

    protected override bool OnStart()
    {
        return true;
    }

    /// <summary>
    /// Holds no per-frame work; the m_IsUpdate check is the only step.
    /// </summary>
    protected override void OnUpdate()
    {
        if (m_IsUpdate == false)
        {
            return;
        }
    }

	protected override bool OnStop()
	{

		return true;
	}

    /// <summary>
    /// On leaving, the count tween component is destroyed, the scroll manager writes the carried
    /// and newly obtained item lists back (skipped for the picture book), and its textures are
    /// released.
    /// </summary>
    protected override bool OnTerminate()
    {
        Destroy(m_ColorAnim);


        if (StaticGameVarbs.ItListType != ItemListType.PictureBook)
        {
            m_ScrollManager.CarryItemListNewUpdate(StaticGameVarbs.CarryItems, StaticGameVarbs.NewGetItems);
        }

        m_ScrollManager.TexDestroy();

        return true;
	}

    /// <summary>
    /// Reads the stored sort/filter table and, if it has an entry for the slot chosen by
    /// SortFilterDefaultInit, loads it into StaticGameVarbs; with no entry the current values stay
    /// and the method still returns true.
    /// </summary>
    public bool SetSortFilterDB()
    {
        Dictionary<string, object> sortFilDBList = SortFilterLoadSave.LoadSortFilterDB();
        string sceneName = StaticGameVarbs.FilSoSeveSceneName.ToString();

        //読み込んだjsonを各変数に格納
        if (sortFilDBList.ContainsKey(sceneName))
        {
            // Stored layout is five ints in fixed order: filter category, sort category, list
            // order, sort menu type, and the equipped-first flag, where 0 means false and any
            // other value true.
            int[] SoFilList = sortFilDBList[sceneName] as int[];

            StaticGameVarbs.FilCategory                  = (FilterCategory)SoFilList[0];
            StaticGameVarbs.SoCategory                   = (SortCategory)SoFilList[1];
            StaticGameVarbs.ListOrderType                = (ListOrder)SoFilList[2];
            StaticGameVarbs.SortMenuType                 = (SortMenuBaseUI.SortMenuType)SoFilList[3];
            StaticGameVarbs.IsEquippedItemWithFrontOfList = SoFilList[4] == 0 ? false : true;

            // 着せ替え時はキャラの性別に合わない衣装の絞り込みを外す
            if (StaticGameVarbs.ItListType == ItemListType.Change)
            {
                int unitId = StaticGameVarbs.SelectEquipCharaId;
                GenderType genderType = ModelStaticData.GetGenderType(StaticGameVarbs.UniqueCharacterList[unitId.ToString()].ModelId);

                // In Change mode the filter bit for the other gender's costumes is removed.
                // IsFilter has confirmed the bit is set, so XOR clears it; for example, with both
                // ManCostume and WoManCostume set and a female character, only WoManCostume
                // remains.
                if (genderType == GenderType.Female && SortFilterText.IsFilter(StaticGameVarbs.FilCategory, FilterCategory.ManCostume))
                {
                    // 男の防具が含まれていればビットを削除
                    StaticGameVarbs.FilCategory ^= FilterCategory.ManCostume;
                }
                else if (genderType == GenderType.Male && SortFilterText.IsFilter(StaticGameVarbs.FilCategory, FilterCategory.WoManCostume))
                {
                    // 女の防具が含まれていればビットを削除
                    StaticGameVarbs.FilCategory ^= FilterCategory.WoManCostume;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// ソートフィル初期化
    /// 呼び出したシーンごとに画面側に持つボタンを変更させる
    /// </summary>
    /// <returns></returns>
    public bool SortFilterDefaultInit()
    {
        // Maps the list mode to the slot name under which sort/filter settings are saved and
        // loaded, so each calling scene keeps its own settings; a mode with no case leaves the
        // previous slot name.
        switch (StaticGameVarbs.ItListType)
        {
            case ItemListType.SelectBase:
                StaticGameVarbs.FilSoSeveSceneName = SortFilterSeveSceneCategory.ReinforceBase;
                break;
            case ItemListType.SelectEvolution:
                StaticGameVarbs.FilSoSeveSceneName = SortFilterSeveSceneCategory.EvolutionBase;
                break;
            case ItemListType.SelectMaterial:
                StaticGameVarbs.FilSoSeveSceneName = SortFilterSeveSceneCategory.ReinforceMaterial;
                break;
            case ItemListType.Warehouse:
                StaticGameVarbs.FilSoSeveSceneName = SortFilterSeveSceneCategory.Warehouse;
                break;
            case ItemListType.Change:
                // In Change mode the slot depends on the incoming filter category, which must
                // equal exactly one of Weapon, WoManCostume or ManCostume; any other value, such
                // as a combined flag, leaves the slot name unchanged.
                switch (StaticGameVarbs.FilCategory)
                {
                    //着せ替え時ややこしい
                    case FilterCategory.Weapon:
                        StaticGameVarbs.FilSoSeveSceneName = SortFilterSeveSceneCategory.ChangeWeapon;
                        break;
                    case FilterCategory.WoManCostume:
                        StaticGameVarbs.FilSoSeveSceneName = SortFilterSeveSceneCategory.ChangeWoManCostume;
                        break;
                    case FilterCategory.ManCostume:
                        StaticGameVarbs.FilSoSeveSceneName = SortFilterSeveSceneCategory.ChangeManCostume;
                        break;
                }
                break;
            case ItemListType.PictureBook:
                StaticGameVarbs.FilSoSeveSceneName = SortFilterSeveSceneCategory.PictureBook;
                break;
        }

        return true;
    }

    /// <summary>
    /// Persists the current sort/filter settings after each change from the menus or toggle;
    /// picture book mode returns without saving.
    /// </summary>
    public void SaveSortFilterDB()
    {
        if (StaticGameVarbs.ItListType == ItemListType.PictureBook)
        {
            Console.Log("図鑑画面のため保存しませんでした。");
            return;
        }

        SortFilterLoadSave.SaveSortFilterDB();
    }

    /// <summary>
    /// バックボタン初期化
    /// </summary>
    /// <returns></returns>
    public bool BackBtnAllInit()
    {
        // Binds the back button, the popup shield and the global menu; a missing node returns
        // false at once, so later bindings in this method are skipped.
        bool ret = false;

        // 戻るボタン
        GarbezaUIButton backBtn = null;
        GameObject backBtnObj = null;

        // Find the child, then its component only if found; ret stays false if either lookup
        // fails, which triggers the early return.
        ret = Utility.FindChildNullCheck(m_GoFront.transform, GameConst.FILE_DEF_PATH + "/BackButtonAll/UIButton", out backBtnObj);
        if (ret)
            ret &= Utility.ComponentNullCheck<GarbezaUIButton>(backBtnObj, out backBtn);
        if (!ret)
            return false;

        // Input is blocked on click and not restored here, because the finish callback leaves the
        // screen through BackScene.
        backBtn.ClickCallback = //戻るボタン
                (button) =>
                {
                    ScreenManager.SetEventReceiver(false);
                };
        // m_IsUpdate is cleared before BackScene so OnUpdate stops while the scene is unwinding.
        backBtn.FinishCallback = //戻るボタン
                (button) =>
                {
                    m_IsUpdate = false;

                    currentScene.BackScene();
                };

        // シールド押下時の　input
        ret = Utility.FindChildNullCheck(m_GoFront.transform, GameConst.FILE_DEF_PATH + "/PopUPAll/Shield", out m_Shield);
        // The shield is a full-screen input catcher shown behind popups; it starts hidden and each
        // popup turns it on while open.
        if (ret)
            ret &= Utility.ComponentNullCheck<InputPartsUI>(m_Shield, out m_ShieldInput);
        if (!ret)
            return false;

        m_Shield.SetActive(false);


        // IDLE時の 共通メニュー用無敵

        CommonHomeUI commonBtnUi = null;
        // backBtnObj is reused here to hold the global menu node.
        ret = Utility.FindChildNullCheck(m_GoFront.transform, GameConst.FILE_DEF_PATH + "/ScreenTitleAll/GlobalMenuButtonAll",
                                                      out backBtnObj);
        if (!ret)
            return false;
        
        // Attaches (or fetches) CommonHomeUI on the global menu node and sends its finish action
        // to the scene's SceneTerminal.
        commonBtnUi = Utility.SetComponent<CommonHomeUI>(backBtnObj);
        commonBtnUi.FinishCallback = currentScene.SceneTerminal;

        return true;
    }

    /// <summary>
    /// 一覧系画面identity周りは初期化
    /// </summary>
    /// <returns></returns>
    public bool ListAllInit()
    {
        // Sets the screen title and scroll variant for the mode, after running the three
        // mode-panel setups.
        bool ret = false;

        // タイトルラベル
        GarbezaUIText titleLabel = null;
        GameObject titleLabelObj = null;

        ret = Utility.FindChildNullCheck(m_GoFront.transform, GameConst.FILE_DEF_PATH + "/ScreenTitleAll/TitleLabel", out titleLabelObj);
        if (ret)
            ret &= Utility.ComponentNullCheck<GarbezaUIText>(titleLabelObj, out titleLabel);
        // A missing title label stops before the mode panels are set up; ReinforceInit, BoxInit
        // and EquipInit each return false when their mode is not active, and those results are
        // ignored.
        if (!ret)
            return false;

        //強化合成素材初期化
        ReinforceInit();

        //一括売却・所持金額初期化
        BoxInit();

        //装備変更初期化
        EquipInit();

        // The mode decides the title text ID and m_strType. BoxInit above writes "Box" into
        // m_strType, and each case here overwrites it, so "Box" remains only for a mode that
        // reaches default.
        switch (StaticGameVarbs.ItListType)
        {
            case ItemListType.Change:
                titleLabel.SystemID = "txt_itemlist_0001";
                m_strType = SCROLL_LONGNAME;
                break;
            case ItemListType.SelectBase:
                titleLabel.SystemID = "txt_itemlist_0002";
                m_strType = SCROLL_LONGNAME;
                break;
            case ItemListType.SelectMaterial:
                titleLabel.SystemID = "txt_itemlist_0003";
                // SelectMaterial and Warehouse use the plain scroll variant, leaving room for
                // their bottom panels.
                m_strType = "";
                break;
            case ItemListType.SelectEvolution:
                titleLabel.SystemID = "txt_itemlist_0004";
                m_strType = SCROLL_LONGNAME;
                break;
            case ItemListType.Warehouse:
                titleLabel.SystemID = "txt_itemlist_0005";
                m_strType = "";
                break;
            case ItemListType.PictureBook:
                titleLabel.SystemID = "txt_itemlist_0011";
                m_strType = SCROLL_LONGNAME;
                break;
            default:
                break;
        }

        return true;
    }

    /// <summary>
    /// ソート・フィルター初期化
    /// </summary>
    /// <returns></returns>
    private bool SortFilInit()
    {
        //ソートメニュー初期化
        if (!SortInit())
        {
            // Each step stops the chain on failure, so a missing sort node also leaves the filter
            // and toggle buttons without callbacks.
            Console.LogError("SortInit Error");
            return false;
        }
        //フィルターメニュー初期化
        if (!FilterInit())
        {
            Console.LogError("FilterInit Error");
            return false;
        }

        // 装備中アイテムを上にもってくる
        if (!ToggleInit())
        {
            Console.LogError("ToggleInit Error");
            return false;
        }

        return true;
    }

    /// <summary>
    /// ソートメニュー初期化
    /// </summary>
    /// <returns></returns>
    public bool SortInit()
    {
        // Binds the sort button and both sort menus. Picture book mode gets a plain
        // ascending/descending toggle; every other mode gets the Easy/Detail menu pair, where each
        // OK, Cancel and switch button hides one menu and arranges the other.
        bool ret = false;

        GameObject buttonObj = null;

        // メニュー全体ボタン、各メニュー取得
        ret = Utility.FindChildNullCheck(m_GoFront.transform, GameConst.FILE_DEF_PATH + "/Sort", out buttonObj);
        if (ret)
            ret &= Utility.ComponentNullCheck<GarbezaUIButton>(buttonObj, out m_SortBtn);
        if (!ret)
            return false;

        // The Easy and Detail menus are both required; if either node or its ItemListSortMenuUI is
        // missing, the method fails before any callback is set.
        ret = Utility.FindChildNullCheck(m_GoFront.transform, GameConst.FILE_DEF_PATH + "/PopUPAll/SortMenuEasy", out m_SortMenuEasyObj);
        if (ret)
            ret &= Utility.ComponentNullCheck<ItemListSortMenuUI>(m_SortMenuEasyObj, out m_SortEasyMenu);
        if (!ret)
            return false;

        ret = Utility.FindChildNullCheck(m_GoFront.transform, GameConst.FILE_DEF_PATH + "/PopUPAll/SortMenuDetail", out m_SortMenuDetailObj);
        if (ret)
            ret &= Utility.ComponentNullCheck<ItemListSortMenuUI>(m_SortMenuDetailObj, out m_SortMenu);
        if (!ret)
            return false;

        //ソートボタン本体の処理
        m_SortBtn.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };

        // Picture book mode skips the menus: each press flips the order and rebuilds the list
        // sorted by picture book ID with the equipped-first option off, and the button text shows
        // the new order.
        if (StaticGameVarbs.ItListType == ItemListType.PictureBook)
        {
            m_SortBtn.Text = SortFilterText.GetOrderName();
            m_SortBtn.FinishCallback = (button) =>
            {
                // Any order other than Ascend becomes Ascend, so two presses return to the
                // starting order.
                if (StaticGameVarbs.ListOrderType == ListOrder.Ascend)
                {
                    StaticGameVarbs.ListOrderType = ListOrder.Descend;
                }
                else
                {
                    StaticGameVarbs.ListOrderType = ListOrder.Ascend;
                }

                m_ScrollManager.CreateScrollIconAll(currentScene.CarryItems, StaticGameVarbs.FilCategory, SortCategory.PictureBookID, StaticGameVarbs.ListOrderType, false);

                m_SortBtn.Text = SortFilterText.GetOrderName();
                ScreenManager.SetEventReceiver(true);
            };

            //念のため
            m_SortMenuEasyObj.SetActive(false);
            // Both menu objects are hidden because nothing in this mode opens them.
            m_SortMenuDetailObj.SetActive(false);

            return true;

        }

        // Opens the menu matching SortMenuType with the current category and order shown, and puts
        // the other menu into its faded-out open state; input comes back when the first menu's
        // Open completes.
        m_SortBtn.FinishCallback = (button) =>
        {
            ItemListSortMenuUI firstSortMenu = null;
            ItemListSortMenuUI DisAppear = null;
            if (StaticGameVarbs.SortMenuType == SortMenuBaseUI.SortMenuType.EasyDetail)
            {
                //easy
                firstSortMenu = m_SortEasyMenu;
                DisAppear = m_SortMenu;
            }
            else
            { //detail
                firstSortMenu = m_SortMenu;
                DisAppear = m_SortEasyMenu;
            }
            firstSortMenu.gameObject.SetActive(true);
            firstSortMenu.ShowSortCategory(StaticGameVarbs.SoCategory);
            firstSortMenu.ShowListOrder(StaticGameVarbs.ListOrderType);          
            firstSortMenu.FadeIn(true, () => { });
            firstSortMenu.Open(() => ScreenManager.SetEventReceiver(true));

            // The menu not chosen is faded out and set open at once, so a later switch button can
            // bring it in without an open animation.
            DisAppear.FadeOut(true, () => { });
            DisAppear.ImmediatelyOpen();

            // The shield sits behind the open menu while either sort menu is up.
            m_Shield.SetActive(true);
        };

        // ソートボタンの表示文章変更
        m_SortBtn.Text = SortFilterText.GetSortName();

        // ソート順の決定ボタン本体の処理
        //detailからeasyの決定ボタン
        m_SortEasyMenu.OkBtn.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };
        // Easy OK: after the close animation, the menu's choice is written into the global sort
        // state, the button label and list are refreshed, settings are saved, and input is
        // unblocked.
        m_SortEasyMenu.OkBtn.FinishCallback = (button) =>
        {
            m_SortEasyMenu.Close(() =>
            {
                m_Shield.SetActive(false);
                m_SortEasyMenu.UpdateSortCategory();
                m_SortEasyMenu.UpdateListOrder();

                m_SortBtn.Text = SortFilterText.GetSortName();

                // The list rebuild uses the stored filter, the new sort and order, and the
                // equipped-first flag, so sorting never drops the current filter.
                m_ScrollManager.CreateScrollIconAll(currentScene.CarryItems, StaticGameVarbs.FilCategory, StaticGameVarbs.SoCategory, StaticGameVarbs.ListOrderType, StaticGameVarbs.IsEquippedItemWithFrontOfList);
                SaveSortFilterDB();

                m_SortMenuEasyObj.SetActive(false);
                ScreenManager.SetEventReceiver(true);
            });


            // While the Easy menu closes, the Detail object is made active, closed at once and
            // faded in, and its fade callback deactivates it again, leaving it ready and hidden.
            m_SortMenuDetailObj.SetActive(true);
            m_SortMenu.ImmediatelyClose();
            m_SortMenu.FadeIn(true, () => 
            {
                m_SortMenuDetailObj.SetActive(false);
            });
        };

        m_SortEasyMenu.CancelBtn.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };
        // Easy Cancel closes without writing the menu choice back, so the global sort state stays
        // as it was; the Detail menu is reset the same way as after OK.
        m_SortEasyMenu.CancelBtn.FinishCallback = (button) =>
        {
            m_SortEasyMenu.Close(() =>
            {
                m_Shield.SetActive(false);
                
                m_SortMenuEasyObj.SetActive(false);
                
                ScreenManager.SetEventReceiver(true);
            });

            m_SortMenuDetailObj.SetActive(true);
            m_SortMenu.ImmediatelyClose();
            m_SortMenu.FadeIn(true, () =>
            {
                m_SortMenuDetailObj.SetActive(false);
            });
        };

 
        //easyからdetailの決定ボタン
        m_SortEasyMenu.DetailEasyBtn.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };
        // Switches Easy to Detail, carrying over the category and order picked so far, and records
        // Detail as the menu to open first next time.
        m_SortEasyMenu.DetailEasyBtn.FinishCallback = (button) =>
        {
            m_SortMenuDetailObj.SetActive(true);
            m_SortMenu.ShowSortCategory(m_SortEasyMenu.SoCategory);
            m_SortMenu.ShowListOrder(m_SortEasyMenu.LiOrder);

            PlaySe("PLAY_SE_0006");
            m_SortMenu.FadeIn(false, () => { });
            m_SortEasyMenu.FadeOut(false,()=>
            {
                m_SortMenuEasyObj.SetActive(false);
                ScreenManager.SetEventReceiver(true);
            
            });
            // This choice becomes field 3 of the saved settings on the next save.
            StaticGameVarbs.SortMenuType = SortMenuBaseUI.SortMenuType.Detail;
            m_Shield.SetActive(true);
        };

        //detail决定ボタン
       
        m_SortMenu.OkBtn.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };
        // Detail OK mirrors Easy OK: the choice is written back on close, the list is rebuilt and
        // saved, and the Easy menu is reset to a hidden ready state.
        m_SortMenu.OkBtn.FinishCallback = (button) =>
        {
            m_SortMenu.Close(() =>
            {
                m_Shield.SetActive(false);
                m_SortMenu.UpdateSortCategory();
                m_SortMenu.UpdateListOrder();

                m_SortBtn.Text = SortFilterText.GetSortName();

                m_ScrollManager.CreateScrollIconAll(currentScene.CarryItems, StaticGameVarbs.FilCategory, StaticGameVarbs.SoCategory, StaticGameVarbs.ListOrderType, StaticGameVarbs.IsEquippedItemWithFrontOfList);
                SaveSortFilterDB();

                m_SortMenuDetailObj.SetActive(false);
                ScreenManager.SetEventReceiver(true);
            });
            
            
            m_SortMenuEasyObj.SetActive(true);
            m_SortEasyMenu.ImmediatelyClose();
            m_SortEasyMenu.FadeIn(true, () =>
            {
                m_SortMenuEasyObj.SetActive(false);
            });
        };

        //detailキャンセルボタン
        m_SortMenu.CancelBtn.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };

        // Detail Cancel closes without writing the choice back, then resets the Easy menu in the
        // same way.
        m_SortMenu.CancelBtn.FinishCallback = (button) =>
        {
            m_SortMenu.Close(() =>
            {
                m_Shield.SetActive(false);

                m_SortMenuDetailObj.SetActive(false);

                ScreenManager.SetEventReceiver(true);
            });

            m_SortMenuEasyObj.SetActive(true);
            m_SortEasyMenu.ImmediatelyClose();
            m_SortEasyMenu.FadeIn(true, () =>
            {
                m_SortMenuEasyObj.SetActive(false);
            });
        };


        //ソートメニューSORTボタン（detailからeasyにメニューを切り替える）
        m_SortMenu.DetailEasyBtn.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };
        // Switches Detail to Easy, carrying over the current category and order, and records
        // EasyDetail as the menu to open first.
        m_SortMenu.DetailEasyBtn.FinishCallback = (button) =>
        {
            m_SortMenuEasyObj.SetActive(true);

            m_SortEasyMenu.ShowSortCategory(m_SortMenu.SoCategory);
            m_SortEasyMenu.ShowListOrder(m_SortMenu.LiOrder);

            PlaySe("PLAY_SE_0006");

            m_SortEasyMenu.FadeIn(false, () => { });
            m_SortMenu.FadeOut(false, () =>
            {
                m_SortMenuDetailObj.SetActive(false);
                ScreenManager.SetEventReceiver(true);
            });

            StaticGameVarbs.SortMenuType = SortMenuBaseUI.SortMenuType.EasyDetail;

            m_Shield.SetActive(true);
        };

        // 初期設定
        m_SortMenuDetailObj.SetActive(false);
        // Both menus start hidden; the sort button's finish callback shows them.
        m_SortMenuEasyObj.SetActive(false);

        return true;
    }

    /// <summary>
    ///フィルターメニュー初期化
    /// </summary>
    /// <returns></returns>
    public bool FilterInit()
    {
        // Binds the filter button and filter menu, whose open and close are the m_TwFilter scale
        // tween played forward and in reverse.
        bool ret = false;

        GameObject buttonObj = null;

        // 絞り込みメニュー全体ボタン、各メニュー取得

        ret = Utility.FindChildNullCheck(m_GoFront.transform, GameConst.FILE_DEF_PATH + "/Filter", out buttonObj);
        if (ret)
            ret &= Utility.ComponentNullCheck<GarbezaUIButton>(buttonObj, out m_FilterBtn);
        if (!ret)
            return false;

        // The filter menu node must carry both a TweenScale and an ItemListFilterMenuUI, otherwise
        // setup fails.
        ret = Utility.FindChildNullCheck(m_GoFront.transform, GameConst.FILE_DEF_PATH + "/PopUPAll/FilterMenu", out m_FilterMenuObj);
        if (ret)
            ret &= Utility.ComponentNullCheck<TweenScale>(m_FilterMenuObj, out m_TwFilter);
        if (ret)
            ret &= Utility.ComponentNullCheck<ItemListFilterMenuUI>(m_FilterMenuObj, out m_FilterMenu);
        if (!ret)
            return false;

        // フィルターボタン本体の処理
        m_FilterBtn.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };
        // Opening activates the menu, shows the current categories, and plays the tween forward;
        // input comes back when the tween finishes.
        m_FilterBtn.FinishCallback = (button) =>
        {
            m_FilterMenuObj.SetActive(true);
            m_FilterMenu.ShowFilterCategory();

            // EventDelegate.Set replaces the tween's onFinished list, so each open or close
            // registers only its own completion action.
            EventDelegate.Set(m_TwFilter.onFinished, () => ScreenManager.SetEventReceiver(true));
            PlaySe("PLAY_SE_0006");
            m_TwFilter.PlayForward();

            m_Shield.SetActive(true);
        };

        // 絞り込みメニューの　決定･キャンセルボタン処理
        if (StaticGameVarbs.ItListType == ItemListType.Change)
        {
            // In Change mode the filter menu is told the selected character's gender, looked up
            // through its model ID in UniqueCharacterList; the ID must be a key there.
            int unitId = StaticGameVarbs.SelectEquipCharaId;
            GenderType genderType = ModelStaticData.GetGenderType(StaticGameVarbs.UniqueCharacterList[unitId.ToString()].ModelId);
            m_FilterMenu.SetmGenderMode(genderType);
        }
        else
        {
            // Other modes pass GenderType.NoneLength to the filter menu.
            m_FilterMenu.SetmGenderMode(GenderType.NoneLength);
        }

        m_FilterMenu.OkBtn.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };
        // On OK the reverse tween runs first, and only when it finishes is the filter applied, the
        // label refreshed, the list rebuilt, settings saved, and the menu hidden.
        m_FilterMenu.OkBtn.FinishCallback = (button) =>
        {
            
            EventDelegate.Set(m_TwFilter.onFinished, () =>
            {
                m_Shield.SetActive(false);
                m_FilterMenu.UpdateFilterCategory();

                m_FilterBtn.Text = SortFilterText.GetFilterName();
                m_ScrollManager.CreateScrollIconAll(currentScene.CarryItems, StaticGameVarbs.FilCategory, StaticGameVarbs.SoCategory, StaticGameVarbs.ListOrderType, StaticGameVarbs.IsEquippedItemWithFrontOfList);
                SaveSortFilterDB();

                ScreenManager.SetEventReceiver(true);
                m_FilterMenuObj.SetActive(false);
            });
            PlaySe("PLAY_SE_0007");
            m_TwFilter.PlayReverse();
        };
        m_FilterMenu.CancelBtn.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };
        // Cancel plays the same reverse tween but only hides the menu and shield, leaving the
        // stored filter untouched.
        m_FilterMenu.CancelBtn.FinishCallback = (button) =>
        {
            EventDelegate.Set(m_TwFilter.onFinished, () =>
            {
                m_Shield.SetActive(false);
                ScreenManager.SetEventReceiver(true);
                m_FilterMenuObj.SetActive(false);
            });
            PlaySe("PLAY_SE_0007");
            m_TwFilter.PlayReverse();
        };

        // ボタン名称設定
        m_FilterBtn.Text = SortFilterText.GetFilterName();

        // The menu starts hidden until the filter button opens it.
        m_FilterMenuObj.SetActive(false);
        return true;
    }

    /// <summary>
    /// 装備中のアイテムを見やすくする
    /// </summary>
    private bool ToggleInit()
    {
        // Binds the equipped-items-first toggle. Picture book mode disables it; other modes flip
        // the setting on press. In both cases the button's look matches the loaded flag.
        if (Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_GoFront, GameConst.FILE_DEF_PATH + "/ToggleButton", out m_ToggleButton) == false)
        {
            return false;
        }

        if (StaticGameVarbs.ItListType == ItemListType.PictureBook)
        {
            m_ToggleButton.SetEnable(false, true);
        }
        else
        {
            m_ToggleButton.FinishCallback = (button) =>
            {
                ChangeEquippedItemWithFrontOfList();
            };

            // Blocks repeated input on the toggle; its finish callback does not call
            // SetEventReceiver.
            Utility.DisableMultipleInput(m_ToggleButton);
        }

        SetEquippedItemWithFrontOfListButtonEnable(StaticGameVarbs.IsEquippedItemWithFrontOfList);

        return true;
    }

    /// <summary>
    /// Green sprite with the ON text when the flag is set, grey sprite with the OFF text otherwise.
    /// </summary>
    private void SetEquippedItemWithFrontOfListButtonEnable(bool isEnable)
    {
        if (isEnable)
        {
            m_ToggleButton.SpriteName = "button_grn";
            m_ToggleButton.SystemID =  "txt_sort_button_0003";
        }
        else
        {
            m_ToggleButton.SpriteName = "button_gry";
            m_ToggleButton.SystemID = "txt_sort_button_0004";
        }
    }
    /// <summary>
    /// Flips the global flag, restyles the button, saves settings, then rebuilds the list with the
    /// new ordering.
    /// </summary>
    private void ChangeEquippedItemWithFrontOfList()
    {
        StaticGameVarbs.IsEquippedItemWithFrontOfList = !StaticGameVarbs.IsEquippedItemWithFrontOfList;

        SetEquippedItemWithFrontOfListButtonEnable(StaticGameVarbs.IsEquippedItemWithFrontOfList);
        SaveSortFilterDB();

        m_ScrollManager.CreateScrollIconAll(currentScene.CarryItems, StaticGameVarbs.FilCategory, StaticGameVarbs.SoCategory, StaticGameVarbs.ListOrderType, StaticGameVarbs.IsEquippedItemWithFrontOfList);
    }

    /// <summary>
    /// 装備変更吹き出し初期化
    /// </summary>
    /// <returns></returns>
    private bool EquipInit()
    {
        // Sets up the equip-change popup, used only in Change mode: decision, cancel and two
        // window-switch buttons, plus the stat widget bindings; other modes hide the popup and
        // return false.
        bool ret = false;

        GameObject buttonObj = null;

        // 装備ポップアップ全体ボタン取得
        string popUpEquip = GameConst.FILE_DEF_PATH + "/PopUPAll/EquipPopUpAll";
        ret = Utility.FindChildNullCheck(m_GoFront.transform, popUpEquip, out m_PopUpEquipObj);
        // The tween is fetched before ret is checked, and its result does not affect ret.
        Utility.ComponentNullCheck<TweenScale>(m_PopUpEquipObj, out m_TwEquip);
        if (!ret)
            return false;

        // In any mode other than Change the popup stays hidden and none of its buttons are bound.
        if (StaticGameVarbs.ItListType != ItemListType.Change)
        {
            m_PopUpEquipObj.SetActive(false);
            return false;
        }

        // 決定ボタン
        ret = Utility.FindChildNullCheck(m_PopUpEquipObj.transform, "Btn1", out buttonObj);
        // Unlike the other setup methods, the component check runs even when the find failed, and
        // its result is ANDed into ret.
        ret &= Utility.ComponentNullCheck<GarbezaUIButton>(buttonObj, out m_EquipDecisionBtn);
        if (!ret)
            return false;

        m_EquipDecisionBtn.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };
        // Hands the equip change to the scene; the result comes back through FinishAction, which
        // unblocks input.
        m_EquipDecisionBtn.FinishCallback = (button) =>
        {
            //***********セーブ処理*************
            currentScene.SendEquipChangeButton();
        };

        // キャンセルボタン
        ret = Utility.FindChildNullCheck(m_PopUpEquipObj.transform, "Btn2", out buttonObj);
        ret &= Utility.ComponentNullCheck<GarbezaUIButton>(buttonObj, out m_EquipCancelBtn);
        if (!ret)
            return false;

        m_EquipCancelBtn.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };
        // Cancel plays the popup's close animation; EquipReverseAnim clears the selection and
        // unblocks input when it ends.
        m_EquipCancelBtn.FinishCallback = (button) =>
        {
            EquipReverseAnim();

        };

        // 着せ替えボタン
        ret = Utility.FindChildNullCheck(m_PopUpEquipObj.transform, "WindowAll/WeaponDown/ChangeButton", out buttonObj);
        ret &= Utility.ComponentNullCheck<GarbezaUIButton>(buttonObj, out m_EquipWeaponChengeBtn);
        if (!ret)
            return false;

        m_EquipWeaponChengeBtn.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };
        // The change button inside the weapon window switches to the unit window, and the one
        // inside the unit window switches back, so the two act as a toggle between the views of
        // one weapon pick.
        m_EquipWeaponChengeBtn.FinishCallback = (button) =>
        {
            m_SelectTabType = EQUIP_TYPE.UNIT;
            ChangeEquipWindow();
            ScreenManager.SetEventReceiver(true);
        };

        ret = Utility.FindChildNullCheck(m_PopUpEquipObj.transform, "WindowAll/UnitDown/ChangeButton", out buttonObj);
        ret &= Utility.ComponentNullCheck<GarbezaUIButton>(buttonObj, out m_EquipUnitChengeBtn);
        if (!ret)
            return false;

        m_EquipUnitChengeBtn.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };
        m_EquipUnitChengeBtn.FinishCallback = (button) =>
        {
            m_SelectTabType = EQUIP_TYPE.WEAPON;
            ChangeEquipWindow();
            ScreenManager.SetEventReceiver(true);
        };

        // Binds the shared, weapon, unit and costume stat widgets; these bindings exist only in
        // Change mode because this line is after the mode check.
        EquipAllParameterInit();

        // The popup starts hidden until ShowWepCosPopUp opens it.
        m_PopUpEquipObj.SetActive(false);


        return true;
    }

    /// <summary>
    /// Shows exactly the window named by m_SelectTabType and hides the other two.
    /// </summary>
    private void ChangeEquipWindow()
    {
        switch (m_SelectTabType)
        {
            case EQUIP_TYPE.WEAPON:
                m_WeaponEquipObj.SetActive(true);
                m_UnitEquipObj.SetActive(false);
                m_CostumeEquipObj.SetActive(false);
                break;

            case EQUIP_TYPE.UNIT:
                m_WeaponEquipObj.SetActive(false);
                m_UnitEquipObj.SetActive(true);
                m_CostumeEquipObj.SetActive(false);
                break;

            case EQUIP_TYPE.COSTUME:
                m_WeaponEquipObj.SetActive(false);
                m_UnitEquipObj.SetActive(false);
                m_CostumeEquipObj.SetActive(true);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// 一括売却・所持金額初期化
    /// </summary>
    /// <returns></returns>
    private bool BoxInit()
    {
        // Sets up the bulk-sale box, which only Warehouse mode shows: sale and reset buttons, the
        // selected gold total, and the material list used to collect items for sale.
        bool ret = Utility.FindChildNullCheck(m_GoFront.transform, GameConst.FILE_DEF_PATH + "/BoxAll", out m_BoxAllObj);
        ret &= Utility.ComponentNullCheck<ItemListBoxUI>(m_BoxAllObj, out m_ItemListBox);
        if (!ret)
            return false;

        // Writes "Box" into m_strType; ListAllInit overwrites it afterwards for every listed mode.
        m_strType = "Box";

        // Any mode other than Warehouse hides the box and returns false before binding its
        // buttons.
        if (StaticGameVarbs.ItListType != ItemListType.Warehouse)
        {
            m_BoxAllObj.SetActive(false);
            return false;
        }

        if (!m_BoxAllObj.activeInHierarchy)
            m_BoxAllObj.SetActive(true);

        // The sale selection reuses StaticGameVarbs.SelectMaterialItemList, so it is created here
        // if no earlier screen made it.
        if (StaticGameVarbs.SelectMaterialItemList == null)
            StaticGameVarbs.SelectMaterialItemList = new List<ItemData>();

        m_ItemListBox.SaleBtn.ClickCallback = (Button) =>
        {
            ScreenManager.SetEventReceiver(false);

        };
        // The sale goes ahead straight to the confirmation dialog only when no high-rarity item is
        // selected; otherwise SaleRarityConfirmationCheck opens a warning first and its Yes button
        // continues to the same dialog.
        m_ItemListBox.SaleBtn.FinishCallback = (Button) =>
        {
            if (!SaleRarityConfirmationCheck())
            {
                return;
            }
            SaleConfirmationInit();
           
        };
        m_ItemListBox.ResetBtn.ClickCallback = (Button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };
        // Reset clears every selected item's MaterialId, empties the list, zeroes the sale gold
        // and disables both buttons until an item is picked again.
        m_ItemListBox.ResetBtn.FinishCallback = (Button) =>
        {
            for (int i = 0; i < StaticGameVarbs.SelectMaterialItemList.Count; ++i)
            {
                StaticGameVarbs.SelectMaterialItemList[i].MaterialId = 0;
            }
            StaticGameVarbs.SelectMaterialItemList.Clear();
            m_ItemListBox.ResetBtn.SetEnable(false, true);
            m_ItemListBox.SaleBtn.SetEnable(false, true);
            StaticGameVarbs.BoxSaleGold = 0;
            m_ItemListBox.UpdatePrmAll();

            ScreenManager.SetEventReceiver(true);
     
        };

        // Both buttons start disabled each time the box is set up, and the first selection in
        // SelectSeleMaterial enables them.
        m_ItemListBox.ResetBtn.SetEnable(false, true);
        m_ItemListBox.SaleBtn.SetEnable(false, true);

        m_ItemListBox.UpdatePrmAll();

        return true;
    }

    /// <summary>
    /// 強化合成素材初期化
    /// </summary>
    /// <returns></returns>
    private bool ReinforceInit()
    {
        // Sets up the enhancement material panel, which only SelectMaterial mode shows, and
        // replays the simulation for materials already in the list.
        GameObject reinforceObj = null;
        bool ret = Utility.FindChildNullCheck(m_GoFront.transform, GameConst.FILE_DEF_PATH + "/ReinforceMaterialAll", out reinforceObj);
        ret &= Utility.ComponentNullCheck<ItemListReinforceUI>(reinforceObj, out m_ItemListReinforce);
        if (!ret)
            return false;

        // In other modes the panel is hidden and the buttons are not bound.
        if (StaticGameVarbs.ItListType != ItemListType.SelectMaterial)
        {
            reinforceObj.SetActive(false);
            return false;
        }

        if (!reinforceObj.activeInHierarchy)
            reinforceObj.SetActive(true);

        m_ItemListReinforce.ReinforceBtn.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };
        // Starts the enhancement through the scene; this method does not unblock input.
        m_ItemListReinforce.ReinforceBtn.FinishCallback = (button) =>
        {
            currentScene.SendEnhancementButton();
        };
        m_ItemListReinforce.ResetBtn.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };
        // Reset clears every material's MaterialId and the list, re-initializes the panel from the
        // base item, and disables both buttons.
        m_ItemListReinforce.ResetBtn.FinishCallback = (button) =>
        {
            for (int i = 0; i < StaticGameVarbs.SelectMaterialItemList.Count; ++i)
            {
                StaticGameVarbs.SelectMaterialItemList[i].MaterialId = 0;
            }
            StaticGameVarbs.SelectMaterialItemList.Clear();
            m_ItemListReinforce.SetPrmInit(StaticGameVarbs.SelectItem);
            m_ItemListReinforce.ResetBtn.SetEnable(false, true);
            m_ItemListReinforce.ReinforceBtn.SetEnable(false, true);

            ScreenManager.SetEventReceiver(true);
        };


        // The buttons start enabled only when materials are already selected; a missing list is
        // created here so later code can read Count.
        bool IsEnable = true;
        if (StaticGameVarbs.SelectMaterialItemList == null || StaticGameVarbs.SelectMaterialItemList.Count == 0)
        {
            if (StaticGameVarbs.SelectMaterialItemList == null)
                StaticGameVarbs.SelectMaterialItemList = new List<ItemData>();

            IsEnable = false;
        }

        m_ItemListReinforce.ReinforceBtn.SetEnable(IsEnable, true);
        m_ItemListReinforce.ResetBtn.SetEnable(IsEnable, true);

        // The panel is initialized from the base item before the stored materials are replayed
        // below.
        m_ItemListReinforce.SetPrmInit(StaticGameVarbs.SelectItem);


        //強化合成画面から戻ってきた時のためシュミレーション値を更新しておく
        if (StaticGameVarbs.SelectMaterialItemList.Count != 0)
        {
            // Each listed material goes through EnhancementSimulationAdd one by one, in list
            // order, as if it had just been picked.
            for (int i = 0; i < StaticGameVarbs.SelectMaterialItemList.Count; ++i)
            {
                EnhancementSimulationAdd(StaticGameVarbs.SelectMaterialItemList[i]);
            }
        }

        return true;
    }

    /// <summary>
    /// アイテムアイコンを生成し、スクロールビューに追加
    /// </summary>
    private void CreateScrollIconAll(Dictionary<ItemType, Dictionary<int, ItemData>> CarryItemDict)
    {
        // Builds the icon list. The first call binds the scroll view for m_strType, attaches the
        // ItemListScrollManager, shows this variant and its back button, and hides the other
        // variant. Later calls destroy the scroll view's children and rebuild.
        AssetBundleManager abm = null;
        if (abm == null)
            abm = currentScene.ABManager;
        
        UIScrollView    scrollView = null;
        GameObject      gridObj = null; 
        GameObject      backBtnObj = null;  // 中の戻るボタン
        UIGrid          uiGrid = null;

        // 所有数ラベル
        bool ret;

        // The owned-count label is bound from the chosen variant on every call; if it is missing,
        // nothing is built.
        ret = Utility.FindChildNullCheck(m_Go.transform, GameConst.FILE_DEF_PATH + "/Scroll" + m_strType + "All/NumberOwnedAll/Num", out backBtnObj);
        
        ret = ret && Utility.ComponentNullCheck<UILabel>(backBtnObj, out m_NumOwned);

        if (!ret)
            return;

        // m_ScrollViewObj stays null until the first successful build, so this branch runs once
        // per screen instance.
        if (m_ScrollViewObj == null)
        {
            ret = Utility.FindChildNullCheck(m_Go.transform, GameConst.FILE_DEF_PATH + "/Scroll" + m_strType + "All/ScrollView", out m_ScrollViewObj);
            ret = ret && Utility.ComponentNullCheck<UIScrollView>(m_ScrollViewObj, out scrollView);

            if (!ret)
                return;

            m_ScrollViewObj.transform.parent.gameObject.SetActive(true);
            // The scroll manager lives on the scroll view object; all later list rebuilds and item
            // queries go through it.
            m_ScrollManager = Utility.SetComponent<ItemListScrollManager>(m_ScrollViewObj);

            // 戻るボタン表示
            ret = Utility.FindChildNullCheck(m_Go.transform, GameConst.FILE_DEF_PATH + "/Back" + m_strType, out backBtnObj);

            if (!ret)
                return;

            backBtnObj.SetActive(true);


            // Itemリスト_左からの作成
            ret = Utility.FindChildNullCheck(m_ScrollViewObj.transform, "Grid", out gridObj);
            ret = ret && Utility.ComponentNullCheck<UIGrid>(gridObj, out uiGrid);

            if (!ret)
                return;

            // 右からのリスト用を隠す
            string tmpType = m_strType;
            // Picks the other variant: the plain suffix maps to Long, and any other suffix,
            // including Long and Box, maps to the plain one. That variant's scroll view and back
            // button are hidden.
            if (tmpType == "")
            {
                tmpType = SCROLL_LONGNAME;
            }
            else
            {
                tmpType = "";
            }
            ret = Utility.FindChildNullCheck(m_Go.transform, GameConst.FILE_DEF_PATH + "/Scroll" + tmpType + "All/ScrollView", out backBtnObj);

            if (!ret)
                return;

            backBtnObj.transform.parent.gameObject.SetActive(false);

            // 右から戻るボタン
            ret = Utility.FindChildNullCheck(m_Go.transform, GameConst.FILE_DEF_PATH + "/Back" + tmpType, out backBtnObj);

            if (!ret)
                return;

            backBtnObj.SetActive(false);
        }
        else
        {
            // Destroys every direct child of the scroll view object; Unity's Destroy takes effect
            // at the end of the frame.
            foreach (Transform child in m_ScrollViewObj.transform)
            {
                Destroy(child.gameObject);
            }
        }

        // The list is built from the global sort and filter state, so a rebuild here matches what
        // the menus last saved.
        m_ScrollManager.CreateScrollIconAll(CarryItemDict,
                                            StaticGameVarbs.FilCategory,
                                            StaticGameVarbs.SoCategory,
                                            StaticGameVarbs.ListOrderType,
                                            StaticGameVarbs.IsEquippedItemWithFrontOfList
                                           );
        
        SetNumOwned();
    }

    /// <summary>
    /// 装備強化シーン用ステータス初期化
    /// </summary>
    private bool EquipAllParameterInit()
    {
        // Binds the shared widgets for both columns from the NowUP and ResultUP nodes, then binds
        // the weapon, unit and costume widgets and copies the shared references into the weapon
        // and costume display data.
        GameObject keyObj = null;

        m_NowData = new CommonDisplayData();
        m_ResultData = new CommonDisplayData();

        if (Utility.FindChildNullCheck(m_PopUpEquipObj.transform,"WindowAll/UPCommonParts",out keyObj) == false)
        {
            return false;
        }

        // Children other than NowUP and ResultUP are skipped; a missing Name, Level or ExpAll part
        // inside them aborts the whole method with false.
        for (int i = 0; i < keyObj.transform.childCount; i++)
        {
            Transform child = keyObj.transform.GetChild(i);
            CommonDisplayData parameter;
            switch (child.name)
            {
                case "NowUP":
                    parameter = m_NowData;
                    break;

                case "ResultUP":
                    parameter = m_ResultData;
                    break;

                default:
                    continue;
            }

            // Matches grandchildren by exact name, and the out parameters write directly into the
            // chosen CommonDisplayData.
            foreach (Transform child2 in child)
            {
                switch (child2.name)
                {
                    case "Name":
                        if (Utility.ComponentNullCheck<GarbezaUIText>(child2.gameObject, out parameter.Name) == false)
                        {
                            return false;
                        }
                        break;
                    case "ItemRarityUI":
                        // Adds or fetches ItemRarityUI on the node without any failure path.
                        parameter.ItemRarity = Utility.SetComponent<ItemRarityUI>(child2.gameObject);

                        break;
                    case "Level":
                        if (Utility.FindChildAndComponentNullCheck<GarbezaUIText>(child2.gameObject, "Num", out parameter.Level) == false)
                        {
                            return false;
                        }
                        break;
                    case "ExpAll":
                        if (Utility.FindChildAndComponentNullCheck<GarbezaUIText>(child2.gameObject, "Num", out parameter.Exp) == false ||
                            Utility.FindChildAndComponentNullCheck<UISprite>(child2.gameObject, "EXPBarAll/Gage", out parameter.ExpGage) == false)
                        {
                            return false;
                        }
                        break;
                    case "IconPosition":
                        parameter.IconPos = child2.gameObject;
                        break;
                }
            }
            // These calls sit inside the loop, so they run once per NowUP or ResultUP node. Weapon
            // and costume data objects are created only on the first pass and reused afterwards,
            // while the unit ones are created anew on every pass.
            if(WeaponParameterInit() == false)
            {
                Console.LogError("WeaponParameterInit Error"); 
            }
            if (UnitParameterInit() == false)
            {
                Console.LogError("UnitParameterInit Error");
            }
            if (CostumeParameterInit() == false)
            {
                Console.LogError("CostumeParameterInit Error");
            }

            // The weapon and costume columns share the same name, level, exp and rarity widgets,
            // so filling either kind writes into the same labels.
            m_NowWeaponDisplayData.Name = m_NowData.Name;
            m_NowWeaponDisplayData.Level = m_NowData.Level;
            m_NowWeaponDisplayData.Exp = m_NowData.Exp;
            m_NowWeaponDisplayData.ExpGage = m_NowData.ExpGage;
            m_NowWeaponDisplayData.ItemRarity = m_NowData.ItemRarity;

            m_NowCostumeDisplayData.Name = m_NowData.Name;
            m_NowCostumeDisplayData.Level = m_NowData.Level;
            m_NowCostumeDisplayData.Exp = m_NowData.Exp;
            m_NowCostumeDisplayData.ExpGage = m_NowData.ExpGage;
            m_NowCostumeDisplayData.ItemRarity = m_NowData.ItemRarity;

            m_ResultWeaponDisplayData.Name = m_ResultData.Name;
            m_ResultWeaponDisplayData.Level = m_ResultData.Level;
            m_ResultWeaponDisplayData.Exp = m_ResultData.Exp;
            m_ResultWeaponDisplayData.ExpGage = m_ResultData.ExpGage;
            m_ResultWeaponDisplayData.ItemRarity = m_ResultData.ItemRarity;

            m_ResultCostumeDisplayData.Name = m_ResultData.Name;
            m_ResultCostumeDisplayData.Level = m_ResultData.Level;
            m_ResultCostumeDisplayData.Exp = m_ResultData.Exp;
            m_ResultCostumeDisplayData.ExpGage = m_ResultData.ExpGage;
            m_ResultCostumeDisplayData.ItemRarity = m_ResultData.ItemRarity;
        }
        return true;
    }

    /// <summary>
    /// 装備強化シーン用ステータス初期化
    /// </summary>
    private bool StatusAllParameterInit()
    {
        // Finds or creates the weapon and costume detail panels under their position nodes and
        // hides them. An existing first child is reused only if it carries the right component; an
        // empty node gets a fresh panel.
        GameObject keyObj = null;

        bool isFind;

        isFind = Utility.FindChildNullCheck(m_GoFront.transform,GameConst.FILE_DEF_PATH + "/PopUPAll/WeaponDetailPos", out keyObj);

        if (isFind == false)
        {
            return false;
        }

        // Only child 0 is checked, so extra children under the position node are ignored.
        if (keyObj.transform.childCount != 0)
        {
            Transform child = keyObj.transform.GetChild(0);

            isFind = Utility.ComponentNullCheck<ItemWeaponDetailUI>(child.gameObject, out m_StatusWeaponDetailData);

            if (isFind == false)
            {
                return false;
            }
        }
        else
        {
            m_StatusWeaponDetailData = ItemWeaponDetailUI.Create(keyObj,"ItemWeaponDetailUI");
        }
        m_StatusWeaponDetailData.gameObject.SetActive(false);

        isFind = Utility.FindChildNullCheck(m_GoFront.transform, GameConst.FILE_DEF_PATH + "/PopUPAll/CostumeDetailPos", out keyObj);

        if (isFind == false)
        {
            return false;
        }

        if (keyObj.transform.childCount != 0)
        {
            Transform child = keyObj.transform.GetChild(0);

            isFind = Utility.ComponentNullCheck<ItemCostumeDetailUI>(child.gameObject, out m_StatusCostumeDetailData);

            if (isFind == false)
            {
                return false;
            }
        }
        else
        {
            m_StatusCostumeDetailData = ItemCostumeDetailUI.Create(keyObj,"ItemCostumeDetailUI");
        }
        m_StatusCostumeDetailData.gameObject.SetActive(false);

        return true;
    }

    /// <summary>
    /// 装備強化シーン時の ステータス初期化
    /// 武器側
    /// </summary>
    private bool WeaponParameterInit()
    {
        // Creates the weapon display data once (both columns together), then binds them from the
        // NowDown and ResultDown children of WeaponDown; other children are skipped.
        if (m_NowWeaponDisplayData == null)
        {
            m_NowWeaponDisplayData = new WeaponStatusDisplayData();
            m_ResultWeaponDisplayData = new WeaponStatusDisplayData();
        }

        if (Utility.FindChildNullCheck(m_PopUpEquipObj.transform, "WindowAll/WeaponDown", out m_WeaponEquipObj) == false)
        {
            return false;
        }

        for (int i = 0; i < m_WeaponEquipObj.transform.childCount; i++)
        {
            Transform child = m_WeaponEquipObj.transform.GetChild(i);
            WeaponStatusDisplayData parameter;
            switch (child.name)
            {
                case "NowDown":
                    parameter = m_NowWeaponDisplayData;
                    break;

                case "ResultDown":
                    parameter = m_ResultWeaponDisplayData;
                    break;

                default:
                    continue;
            }

            // Sets CaseState from EquipState before SetPrmInit binds the widgets under the child.
            parameter.CaseState = parameter.EquipState;
            parameter.SetPrmInit(child);
        }
        
        return true;
    }

    /// <summary>
    /// 武器側のパラメータ更新用
    /// </summary>
    public void UpdateNowResultWeaponParameter()
    {
        // Fills the left column from the weapon the character has equipped now and the right
        // column from the selected item, with the right side coloured against the old values.
        ItemData old = m_ScrollManager.GetNowCharaItemData(ItemType.Weapon);
        UpdateWeaponParameter(m_NowWeaponDisplayData, old.Weapon);

        UpdateNewWeaponParameter(m_ResultWeaponDisplayData, StaticGameVarbs.SelectItem.Weapon, old.Weapon);
    }

    /// <summary>
    /// Fills one weapon column; a null weapon leaves the column as it was.
    /// </summary>
    public void UpdateWeaponParameter(WeaponStatusDisplayData displayData, WeaponData prmData)
    {
        if (prmData == null)
        {
            return;
        }

        // レベル算出
        WeaponData cnv = prmData;
        int nowLv = cnv.Level;
        // The level cap is MaxLevel for an enhancement base and the current level otherwise, so a
        // non-base weapon always counts as capped: it gets the max colour, a full gauge and the
        // capped exp text.
        int nextLv = cnv.IsBaseEnhance ? cnv.MaxLevel : cnv.Level;

        // レベル
        displayData.Level.Text = string.Format(sysText.GetText("txt_sys_0006"), nowLv);
        if (cnv.Level >= nextLv)
        {
            displayData.Level.TextColor = GameConst.LEVEL_MAX_COLOR;
        }
        else
        {
            displayData.Level.TextColor = Color.white;
        }

        displayData.Name.Text = cnv.Name;
        displayData.Attack.Text = cnv.FixAttack().ToString();
        displayData.AttackSpeed.Text = cnv.AttackSpanFrame.ToString();
        displayData.AttackType.Text = WeaponData.GetAttackTypeLong(cnv.AttackType);
        displayData.Range.Text = cnv.Range.ToString();
        // A Luck of 100 or more hides the number and shows the GradeMax sprite; below that, the
        // number is shown and coloured as maxed when it reaches MaxLuck.
        if (cnv.Luck >= 100)
        {
            displayData.GradeMax.enabled = true;
            displayData.Grade.Text = string.Empty;
        }
        else
        {
            displayData.GradeMax.enabled = false;
            displayData.Grade.Text = string.Format("{0}", cnv.Luck);
            if (cnv.Luck >= cnv.MaxLuck)
            {
                displayData.Grade.TextColor = GameConst.LEVEL_MAX_COLOR;
            }
            else
            {
                displayData.Grade.TextColor = Color.white;
            }
        }

        // Below the cap, the text shows NowExp and TargetExp, and the gauge measures progress from
        // this level's starting total to TargetExp.
        if (nowLv != nextLv)
        {
            displayData.Exp.Text = string.Format(sysText.GetText("txt_sys_0011"), cnv.NowExp, cnv.TargetExp);

            // 現レベル時の累計(累計↓)
            int levelTotal = EnhancementMaster.GetTargetExp(prmData.Rarity, prmData.Level);
            // For example, NowExp 150, level start 100 and TargetExp 200 give a fill of
            // (150-100)/(200-100) = 0.5.
            displayData.ExpGage.fillAmount = GetExpBer(prmData.NowExp, levelTotal, prmData.TargetExp);
        }
        else
        {
            displayData.Exp.Text = string.Format(sysText.GetText("txt_sys_0012"), cnv.NowExp);
            displayData.ExpGage.fillAmount = 1.0f;
        }

        displayData.ItemRarity.SetRarity(cnv.Rarity, cnv.EvoRank);

		// 特殊攻撃
		displayData.SpAtkLb.Text = prmData.GetSpAtkText();
    }

    /// <summary>
    /// Newな側のパラメータの更新用
    /// </summary>
    /// <returns></returns>
    public void UpdateNewWeaponParameter(WeaponStatusDisplayData displayData, WeaponData prmData, WeaponData prmDataOld)
    {
        if (prmData == null)
        {
            return;
        }

        // The candidate column is filled normally first, then four labels are coloured by
        // comparing old and new values; prmDataOld must be non-null here because it is read
        // directly.
        UpdateWeaponParameter(displayData, prmData);

        // 比較して色変え
        #region ATK
        Utility.SetStatusTextColor<int>(prmDataOld.FixAttack(), prmData.FixAttack(), displayData.Attack);
        #endregion

        #region AtkSp
        // AttackSpanFrame, Range and Luck are compared the same way as attack.
        Utility.SetStatusTextColor<int>(prmDataOld.AttackSpanFrame, prmData.AttackSpanFrame, displayData.AttackSpeed);
        #endregion

        #region Range
        Utility.SetStatusTextColor<int>(prmDataOld.Range, prmData.Range, displayData.Range);
        #endregion

        #region Grade
        Utility.SetStatusTextColor<int>(prmDataOld.Luck, prmData.Luck, displayData.Grade);
        #endregion

    }

    /// <summary>
    /// 装備強化シーン時の ステータス初期化
    /// ユニット側
    /// </summary>
    private bool UnitParameterInit()
    {
        // Creates fresh unit display data for both columns on every call, then binds them from the
        // NowDown and ResultDown children of UnitDown.
        m_NowUnitDisplayData = new UnitStatusDisplayData();
        m_ResultUnitDisplayData = new UnitStatusDisplayData();

        if (Utility.FindChildNullCheck(m_PopUpEquipObj.transform, "WindowAll/UnitDown", out m_UnitEquipObj) == false)
        {
            return false;
        }

        for (int i = 0; i < m_UnitEquipObj.transform.childCount; i++)
        {
            Transform child = m_UnitEquipObj.transform.GetChild(i);
            UnitStatusDisplayData parameter;
            switch (child.name)
            {
                case "NowDown":
                    parameter = m_NowUnitDisplayData;
                    break;

                case "ResultDown":
                    parameter = m_ResultUnitDisplayData;
                    break;

                default:
                    continue;
            }

            parameter.CaseState = parameter.EquipState;
            parameter.SetPrmInit(child);
        }

        return true;
    }

    /// <summary>
    /// 装備変更時の UnitWindow用パラメータ更新用
    /// </summary>
    public void UpdateNowResultUnitParameter()
    {
        // The unit column reads the Unit attached to the currently equipped weapon item and
        // compares it with the Unit of the selected item.
        ItemData old = m_ScrollManager.GetNowCharaItemData(ItemType.Weapon);
        UpdateUnitParameter(m_NowUnitDisplayData, old.Unit);

        UpdateNewUnitParameter(m_ResultUnitDisplayData, StaticGameVarbs.SelectItem.Unit, old.Unit);
    }

    /// <summary>
    /// Fills one unit column with name, summon cost, attack, defense, HP, speed rank text and
    /// attack type; a null unit leaves the column as it was.
    /// </summary>
    public void UpdateUnitParameter(UnitStatusDisplayData displayData, UnitData prmData)
    {
        if (prmData == null)
        {
            return;
        }

        displayData.Name.Text = prmData.Name;
        displayData.Cost.Text = prmData.SummonCost.ToString();

        displayData.Attack.Text = prmData.Attack.ToString();
        displayData.Defense.Text = prmData.Defense.ToString();
        displayData.Hp.Text = prmData.Hp.ToString();
        displayData.MoveSpeed.Text = prmData.RunSpeedRank;
        displayData.AttackType.Text = WeaponData.GetAttackTypeLong(prmData.AttackType);
    }

    /// <summary>
    /// 装備変更時の UnitWindow用パラメータ更新用
    /// </summary>
    public void UpdateNewUnitParameter(UnitStatusDisplayData displayData, UnitData prmData, UnitData prmDataOld)
    {
        if (prmData == null)
        {
            return;
        }

        UpdateUnitParameter(displayData, prmData);

        #region Hp
        Utility.SetStatusTextColor<int>(prmDataOld.Hp, prmData.Hp, displayData.Hp);
        #endregion

        #region Attack
        Utility.SetStatusTextColor<int>(prmDataOld.Attack, prmData.Attack, displayData.Attack);
        #endregion

        #region Defense
        Utility.SetStatusTextColor<int>(prmDataOld.Defense, prmData.Defense, displayData.Defense);
        #endregion

        #region MoveSpeed
        // Speed is coloured only when the rank text differs. A smaller RunSpeed value on the new
        // unit gets the up colour and a larger one the down colour; equal rank text stays white
        // even if RunSpeed differs.
        if (prmData.RunSpeedRank != prmDataOld.RunSpeedRank)
        {
            if (prmData.RunSpeed < prmDataOld.RunSpeed)
            {
                displayData.MoveSpeed.TextColor = GameConst.STATUS_UP_COLOR;
            }
            else
            {
                displayData.MoveSpeed.TextColor = GameConst.STATUS_DOWN_COLOR;
            }
        }
        else
        {
            displayData.MoveSpeed.TextColor = Color.white;
        }
        #endregion
    }

    /// <summary>
    /// 装備強化シーン時の ステータス初期化
    /// 防具側
    /// </summary>
    private bool CostumeParameterInit()
    {
        // Creates the costume display data once, then binds both columns from the NowDown and
        // ResultDown children of CostumeDown.
        if (m_NowCostumeDisplayData == null)
        {
            m_NowCostumeDisplayData = new CostumeStatusDisplayData();
            m_ResultCostumeDisplayData = new CostumeStatusDisplayData();
        }

        if (Utility.FindChildNullCheck(m_PopUpEquipObj.transform, "WindowAll/CostumeDown", out m_CostumeEquipObj) == false)
        {
            return false;
        }

        for (int i = 0; i < m_CostumeEquipObj.transform.childCount; i++)
        {
            Transform child = m_CostumeEquipObj.transform.GetChild(i);
            CostumeStatusDisplayData parameter;
            switch (child.name)
            {
                case "NowDown":
                    parameter = m_NowCostumeDisplayData;
                    break;

                case "ResultDown":
                    parameter = m_ResultCostumeDisplayData;
                    break;

                default:
                    continue;
            }
            parameter.CaseState = parameter.EquipState;
            parameter.SetPrmInit(child);
        }
        
        return true;
    }

    /// <summary>
    /// 装備変更時の CostumeWindow用パラメータ更新用
    /// </summary>
    public void UpdateNowResultCostumeParameter()
    {
        // Fills both costume columns from the currently equipped costume and the selected item,
        // then updates the costume icons created in ShowWepCosPopUp.
        ItemData old = m_ScrollManager.GetNowCharaItemData(ItemType.Costume); 
        UpdateCostumeParameter(m_NowCostumeDisplayData, old.Costume);

        UpdateNewCostumeParameter(m_ResultCostumeDisplayData, StaticGameVarbs.SelectItem.Costume, old.Costume);

        // アイコン更新
        m_NowData.CostumeUi.SetCostumeData(old.Costume);
        // m_NowData.CostumeUi and m_ResultData.CostumeUi must exist already; ShowWepCosPopUp
        // creates them before calling this.
        m_ResultData.CostumeUi.SetCostumeData(StaticGameVarbs.SelectItem.Costume);
    }

    public void UpdateCostumeParameter(CostumeStatusDisplayData displayData, CostumeData prmData)
    {
        if (prmData == null)
        {
            return;
        }

        // レベル算出
        CostumeData cnv = prmData;
        int nowLv = cnv.Level;
        // Same cap rule as weapons: MaxLevel only for an enhancement base, otherwise the current
        // level, so non-base costumes show as capped.
        int nextLv = cnv.IsBaseEnhance ? cnv.MaxLevel : cnv.Level;

        // レベル
        displayData.Level.Text = string.Format(sysText.GetText("txt_sys_0006"), nowLv);
        if (prmData.Level >= nextLv)
        {
            displayData.Level.TextColor = GameConst.LEVEL_MAX_COLOR;
        }
        else
        {
            displayData.Level.TextColor = Color.white;
        }

        displayData.Name.Text = prmData.Name;
        displayData.Hp.Text = prmData.FixHp().ToString();
        displayData.Defense.Text = prmData.FixDefense().ToString();
        if (prmData.Luck >= 100)
        {
            displayData.GradeMax.enabled = true;
            displayData.Grade.Text = string.Empty;
        }
        else
        {
            displayData.GradeMax.enabled = false;
            displayData.Grade.Text = string.Format("{0}", prmData.Luck);
            if (prmData.Luck >= prmData.MaxLuck)
            {
                displayData.Grade.TextColor = GameConst.LEVEL_MAX_COLOR;
            }
            else
            {
                displayData.Grade.TextColor = Color.white;
            }
        }

        if (nowLv != nextLv)
        {
            displayData.Exp.Text = string.Format(sysText.GetText("txt_sys_0011"), prmData.NowExp, prmData.TargetExp);

            // 現レベル時の累計(累計↓)
            int levelTotal = EnhancementMaster.GetTargetExp(prmData.Rarity, prmData.Level);
            displayData.ExpGage.fillAmount = GetExpBer(prmData.NowExp, levelTotal, prmData.TargetExp);
        }
        else
        {
            displayData.Exp.Text = string.Format(sysText.GetText("txt_sys_0012"), prmData.NowExp);
            displayData.ExpGage.fillAmount = 1.0f;
        }

        // アビリティ初期化
        if (displayData.AbilityIcon != null)
        {
            // The ability widgets are optional in a column; when present, the icon texture is
            // cleared first so an item without an icon does not keep the previous one.
            displayData.AbilityName.Text = prmData.Ability.Name;
            displayData.AbilityIcon.mainTexture = null;
            // A named icon hides the blank placeholder and takes the texture from the icon cache
            // under that name, so the name must be a key there; an empty name shows the
            // placeholder.
            if (string.IsNullOrEmpty(prmData.Ability.IconName) == false)
            {
                displayData.AbilityBlankAll.SetActive(false);
                displayData.AbilityIcon.mainTexture = (Texture)IconCacheLoader.AllCacheDict[prmData.Ability.IconName];
            }
            else
            {
                displayData.AbilityBlankAll.SetActive(true);
            }
        }

        displayData.ItemRarity.SetRarity(prmData.Rarity, prmData.EvoRank);
    }

    public void UpdateNewCostumeParameter(CostumeStatusDisplayData displayData, CostumeData prmData, CostumeData prmDataOld)
    {
        if (prmData == null)
        {
            return;
        }

        // Compares HP, defense and luck of the new costume against the old one for colouring;
        // prmDataOld must be non-null.
        UpdateCostumeParameter(displayData, prmData);

        // 比較して色変え
        #region Hp
        Utility.SetStatusTextColor<int>(prmDataOld.FixHp(), prmData.FixHp(), displayData.Hp);
        #endregion
        #region Defense
        Utility.SetStatusTextColor<int>(prmDataOld.FixDefense(), prmData.FixDefense(), displayData.Defense);
        #endregion

        #region Grade
        Utility.SetStatusTextColor<int>(prmDataOld.Luck, prmData.Luck, displayData.Grade);
        #endregion
    }

    /// <summary>
    /// 経験値の割合
    /// </summary>
    private float GetExpBer(int currentExp, int currentLvExp, int nextLvExp)
    {
        // Share of the current level's exp band already earned: (current - band start) / (band end
        // - band start). For 150, 100 and 200 the result is 0.5; when band start and end are
        // equal, the float division gives infinity or NaN.
        float retBer = (float)(currentExp - currentLvExp) / (float)(nextLvExp - currentLvExp);
        return retBer;
    }

    /// <summary>
    /// 強化合成の素材選択を行う
    /// </summary>
    public void SelectReinforceMaterial(ItemData Idata, IconBaseAllUI Ddata)
    {
        // Items shown as equipped cannot be picked as material; input is unblocked and nothing
        // changes.
        if (Ddata.EquipObj.activeInHierarchy) // 装備オブジェクトがアクティヴがついていたら抜ける
        {
            ScreenManager.SetEventReceiver(true);
            return;
        }

        bool MaterialEnable = false;
        if (!Ddata.MatObj.activeInHierarchy)
        {
            // At most ten materials can be picked; an eleventh tap is ignored.
            if (StaticGameVarbs.SelectMaterialItemList.Count >= 10)
            {
                
                ScreenManager.SetEventReceiver(true);
                return;
            }
            // MaterialId is the 1-based pick order, shown on the icon: the first pick is 1 and the
            // next is 2. The simulation runs before the item joins the list.
            Ddata.SetMatSelectActive(true, StaticGameVarbs.SelectMaterialItemList.Count + 1);

            // シュミレーション値を更新
            EnhancementSimulationAdd(Idata);

            Idata.MaterialId = StaticGameVarbs.SelectMaterialItemList.Count + 1;
            StaticGameVarbs.SelectMaterialItemList.Add(Idata);

            MaterialEnable = true;

            m_ItemListReinforce.ReinforceBtn.SetEnable(MaterialEnable, true);
            m_ItemListReinforce.ResetBtn.SetEnable(MaterialEnable, true);
            ScreenManager.SetEventReceiver(true);
            return;
        }


        // Deselect path: the marker is cleared, the simulation has this item taken out, and the
        // item leaves the list.
        Ddata.SetMatSelectActive(false, 0);

        EnhancementSimulationSub(Idata);

        Idata.MaterialId = 0;
        StaticGameVarbs.SelectMaterialItemList.Remove(Idata);

        // Remaining items are renumbered to stay 1..n; for example, after picks A=1, B=2, C=3 and
        // removing B, A stays 1 and C becomes 2.
        for (int i = 0; i < StaticGameVarbs.SelectMaterialItemList.Count; ++i)
        {
            StaticGameVarbs.SelectMaterialItemList[i].MaterialId = (i + 1);
        }

        // When the last material is removed, both buttons end up disabled; with items left they
        // stay enabled.
        if (StaticGameVarbs.SelectMaterialItemList.Count == 0)
        {
            m_ItemListReinforce.ReinforceBtn.SetEnable(false, true);
            m_ItemListReinforce.ReinforceBtn.SetEnable(MaterialEnable, true);
            m_ItemListReinforce.ResetBtn.SetEnable(MaterialEnable, true);
        }
        ScreenManager.SetEventReceiver(true);
    }

    public void SelectSeleMaterial(ItemData Idata, IconBaseAllUI Ddata)
    {
        // Same pick toggle as SelectReinforceMaterial, but for bulk sale: up to fifty items, with
        // each item's SalePrice added to or taken from BoxSaleGold instead of running the
        // enhancement simulation.
        if (Ddata.EquipObj.gameObject.activeInHierarchy)
        {
            ScreenManager.SetEventReceiver(true);
            return;
        }

        bool MaterialEnable = false;

        if (!Ddata.MatObj.activeInHierarchy)
        {
            // The fifty-item cap stops new picks; deselecting still works.
            if (StaticGameVarbs.SelectMaterialItemList.Count >= 50)
            {
                ScreenManager.SetEventReceiver(true);
                return;
            }

            Ddata.SetMatSelectActive(true, StaticGameVarbs.SelectMaterialItemList.Count + 1);
            // For example, picking items worth 300 and 500 gives BoxSaleGold 800, and deselecting
            // the 300 one leaves 500.
            StaticGameVarbs.BoxSaleGold += Idata.SalePrice;

            Idata.MaterialId = StaticGameVarbs.SelectMaterialItemList.Count + 1;
            StaticGameVarbs.SelectMaterialItemList.Add(Idata);
            MaterialEnable = true;

            m_ItemListBox.SaleBtn.SetEnable(MaterialEnable, true);
            m_ItemListBox.ResetBtn.SetEnable(MaterialEnable, true);

            m_ItemListBox.UpdatePrmAll();
            ScreenManager.SetEventReceiver(true);
            return;
        }


        Ddata.SetMatSelectActive(false, 0);
        // The price is taken off before the item is removed, and remaining items are renumbered
        // 1..n as in the enhancement path.
        StaticGameVarbs.BoxSaleGold -= Idata.SalePrice;

        Idata.MaterialId = 0;
        StaticGameVarbs.SelectMaterialItemList.Remove(Idata);

        for (int i = 0; i < StaticGameVarbs.SelectMaterialItemList.Count; ++i)
        {
            StaticGameVarbs.SelectMaterialItemList[i].MaterialId = (i + 1);
        }

        if (StaticGameVarbs.SelectMaterialItemList.Count == 0)
        {
            m_ItemListBox.SaleBtn.SetEnable(false, true);
            m_ItemListBox.SaleBtn.SetEnable(MaterialEnable, true);
            m_ItemListBox.ResetBtn.SetEnable(MaterialEnable, true);
        }

        m_ItemListBox.UpdatePrmAll();
        ScreenManager.SetEventReceiver(true);
    }

    //強化シーンへ
    public void ChangeReinforceSelect(ItemData Idata, IconBaseAllUI Ddata)
    {
        // Stores an ItemData built from the tapped item as EnhancedItem, and shows the weapon or
        // costume detail panel with a back button, a shield close, and a proceed button that leads
        // to the enhancement scene.
        StaticGameVarbs.EnhancedItem = new ItemData(Idata);
        m_selectCacheItemData = Idata;
        //普通の強化だし、Base側でもシュミレーション値を使った画面にする為こここでシュミレーションは不要
        
        Ddata.SetScrllEnabled(false);
        // An icon with both WeaponUi and CostumeUi would set up both panels; the two checks are
        // independent.
        if (Ddata.WeaponUi != null)
        {
            m_StatusWeaponDetailData.gameObject.SetActive(true);

            Vector3 vec = m_StatusWeaponDetailData.gameObject.transform.parent.transform.localPosition;
            // The panel's parent z position is passed as an int depth when the panel is
            // initialized.
            m_StatusWeaponDetailData.Initialize(Idata, false, (int)vec.z);

            m_StatusWeaponDetailData.Title.SystemID = "txt_itemlist_0006";
            m_StatusWeaponDetailData.Explain.SystemID = "txt_reinforce_0014";
            m_StatusWeaponDetailData.LeftButton.SystemID = "txt_sys_0014";
            m_StatusWeaponDetailData.LeftButton.ClickCallback =
                (button) =>
                {
                    ScreenManager.SetEventReceiver(false);
                };
            // Back button and shield close the panel the same way: after the close animation, the
            // item's NewGet flag is cleared, the panel hidden, input restored and scrolling
            // re-enabled.
            m_StatusWeaponDetailData.LeftButton.FinishCallback =
                (button) =>
                {
                   m_StatusWeaponDetailData.Close(() =>
                   {
                       m_selectCacheItemData.NewGet = 0;
                       m_StatusWeaponDetailData.gameObject.SetActive(false);
                       ScreenManager.SetEventReceiver(true);
                       Ddata.SetScrllEnabled(true); 
                   });
                };
            m_StatusWeaponDetailData.Open(()=>ScreenManager.SetEventReceiver(true));

            m_StatusWeaponDetailData.ShieldClickCallback = () =>
            {
                //ここに外からのタップで拡大見えを消す表示をする
                ScreenManager.SetEventReceiver(false);
                PlaySe("Play_se_0002");
                m_StatusWeaponDetailData.Close(() =>
                {
                    m_selectCacheItemData.NewGet = 0;
                    m_StatusWeaponDetailData.gameObject.SetActive(false);
                    ScreenManager.SetEventReceiver(true);
                    Ddata.SetScrllEnabled(true); 
                });
            };

            m_StatusWeaponDetailData.RightButton.SystemID = "txt_reinforce_0013";
            m_StatusWeaponDetailData.RightButton.ClickCallback =
                (button) =>
                {
                    ScreenManager.SetEventReceiver(false);
                };
            // Proceed: close the panel, run the left-wave fade, make the tapped item the
            // enhancement base, then push SceneReinforce with both anchors hidden.
            m_StatusWeaponDetailData.RightButton.FinishCallback =
                (button) =>
                {
                    m_StatusWeaponDetailData.Close(()=> 
                    {
                        ScreenMaskFade.Run(FadeType.LeftWave, Color.black,0f, 0.3f, 1f, 0.3f, true, () =>
                        {
                            Ddata.SetScrllEnabled(true);
                            StaticGameVarbs.SelectItem = Idata;
                            // If the new base was also in the material list, it is unmarked and
                            // removed so an item never feeds itself; the panel is re-initialized
                            // from the new base.
                            if (StaticGameVarbs.SelectMaterialItemList != null)
                            {
                                StaticGameVarbs.SelectItem.MaterialId = 0;
                                StaticGameVarbs.SelectMaterialItemList.Remove(StaticGameVarbs.SelectItem);
                                m_ItemListReinforce.SetPrmInit(StaticGameVarbs.SelectItem);

                                //強化合成画面から戻ってきた時のためシュミレーション値を更新しておく
                                if (StaticGameVarbs.SelectMaterialItemList.Count != 0)
                                {
                                    // The remaining materials are replayed into the simulation for
                                    // the new base.
                                    for (int i = 0; i < StaticGameVarbs.SelectMaterialItemList.Count; ++i)
                                    {
                                        EnhancementSimulationAdd(StaticGameVarbs.SelectMaterialItemList[i]);
                                    }
                                }

                                // The simulated totals are written into EnhancedItem only when at
                                // least one material remains.
                                if (StaticGameVarbs.SelectMaterialItemList.Count != 0)
                                {
                                    SetEnhancementFixData();
                                }
                            }

                            // Hiding both anchors keeps list taps from reaching this screen while
                            // the enhancement scene is on top.
                            SetAnchorActive(false);
                            Toolbox.Get<SceneManager>().PushScene("SceneReinforce", () => { });
                        });
                    });
                };

        }
        if (Ddata.CostumeUi != null)
        {
            m_StatusCostumeDetailData.gameObject.SetActive(true);

            Vector3 vec = m_StatusCostumeDetailData.gameObject.transform.parent.transform.localPosition;
            m_StatusCostumeDetailData.Initialize(Idata, false, (int)vec.z);

            m_StatusCostumeDetailData.Title.SystemID = "txt_itemlist_0007";
            m_StatusCostumeDetailData.Explain.SystemID = "txt_reinforce_0014";
            m_StatusCostumeDetailData.LeftButton.SystemID = "txt_sys_0014";
            m_StatusCostumeDetailData.LeftButton.ClickCallback =
                (button) =>
                {
                    ScreenManager.SetEventReceiver(false);
                };
            m_StatusCostumeDetailData.LeftButton.FinishCallback =
                (button) =>
                {
                    m_StatusCostumeDetailData.Close(() =>
                    {
                        m_selectCacheItemData.NewGet = 0;
                        m_StatusCostumeDetailData.gameObject.SetActive(false);
                        ScreenManager.SetEventReceiver(true);
                        Ddata.SetScrllEnabled(true); 
                    });
                };
            m_StatusCostumeDetailData.Open(()=>ScreenManager.SetEventReceiver(true));

            m_StatusCostumeDetailData.ShieldClickCallback = () =>
            {
                //ここに外からのタップで拡大見えを消す表示をする
                ScreenManager.SetEventReceiver(false);
                PlaySe("Play_se_0002");
                m_StatusCostumeDetailData.Close(() =>
                {
                    m_selectCacheItemData.NewGet = 0;
                    m_StatusCostumeDetailData.gameObject.SetActive(false);
                    ScreenManager.SetEventReceiver(true);
                    Ddata.SetScrllEnabled(true);
                });
            };

            m_StatusCostumeDetailData.RightButton.SystemID = "txt_reinforce_0013";
            m_StatusCostumeDetailData.RightButton.ClickCallback =
                (button) =>
                {
                    ScreenManager.SetEventReceiver(false);
                };
            // The costume panel's proceed path matches the weapon one step for step, using the
            // costume detail panel.
            m_StatusCostumeDetailData.RightButton.FinishCallback =
                (button) =>
                {
                    m_StatusCostumeDetailData.Close(() =>
                    {
                        ScreenMaskFade.Run(FadeType.LeftWave,Color.black,0f, 0.3f, 1f, 0.3f, true, () =>
                        {
                            Ddata.SetScrllEnabled(true);
                            StaticGameVarbs.SelectItem = Idata;

                            if (StaticGameVarbs.SelectMaterialItemList != null)
                            {
                                StaticGameVarbs.SelectItem.MaterialId = 0;
                                StaticGameVarbs.SelectMaterialItemList.Remove(StaticGameVarbs.SelectItem);
                                m_ItemListReinforce.SetPrmInit(StaticGameVarbs.SelectItem);

                                //強化合成画面から戻ってきた時のためシュミレーション値を更新しておく
                                if (StaticGameVarbs.SelectMaterialItemList.Count != 0)
                                {
                                    for (int i = 0; i < StaticGameVarbs.SelectMaterialItemList.Count; ++i)
                                    {
                                        EnhancementSimulationAdd(StaticGameVarbs.SelectMaterialItemList[i]);
                                    }
                                }

                                if (StaticGameVarbs.SelectMaterialItemList.Count != 0)
                                {
                                    SetEnhancementFixData();
                                }
                            }

                            SetAnchorActive(false);
                            Toolbox.Get<SceneManager>().PushScene("SceneReinforce", () => { });
                        });
                    });
                };
        }
    }


    //進化シーンへ
    public void ChangeRevolutionSelect(ItemData Idata, IconBaseAllUI Ddata)
    {
        // Shows the detail panel for an evolution pick; proceeding sets the item as SelectItem
        // with its Type set to weapon or costume, sets the list mode to None, hides both anchors
        // and pushes SceneEvolution.
        m_selectCacheItemData = Idata;
        Ddata.SetScrllEnabled(false);

        if (Ddata.WeaponUi != null)
        {
            m_StatusWeaponDetailData.gameObject.SetActive(true);

            Vector3 vec = m_StatusWeaponDetailData.gameObject.transform.parent.transform.localPosition;
            m_StatusWeaponDetailData.Initialize(Idata, false, (int)vec.z);

            m_StatusWeaponDetailData.Title.SystemID = "txt_itemlist_0006";
            m_StatusWeaponDetailData.Explain.SystemID = "txt_evolution_0010";
            m_StatusWeaponDetailData.LeftButton.SystemID = "txt_sys_0014";
            m_StatusWeaponDetailData.LeftButton.ClickCallback =
                (button) =>
                {
                    ScreenManager.SetEventReceiver(false);
                };
            m_StatusWeaponDetailData.LeftButton.FinishCallback =
                (button) =>
                {
                    m_StatusWeaponDetailData.Close(() =>
                    {
                        m_selectCacheItemData.NewGet = 0;
                        m_StatusWeaponDetailData.gameObject.SetActive(false);
                        ScreenManager.SetEventReceiver(true);
                        Ddata.SetScrllEnabled(true); 
                    });
                };
            m_StatusWeaponDetailData.Open(()=>ScreenManager.SetEventReceiver(true));

            m_StatusWeaponDetailData.ShieldClickCallback = () =>
            {
                //ここに外からのタップで拡大見えを消す表示をする
                ScreenManager.SetEventReceiver(false);
                PlaySe("Play_se_0002");
                m_StatusWeaponDetailData.Close(() =>
                {
                    m_selectCacheItemData.NewGet = 0;
                    m_StatusWeaponDetailData.gameObject.SetActive(false);
                    ScreenManager.SetEventReceiver(true);
                    Ddata.SetScrllEnabled(true); 
                });
            };


            m_StatusWeaponDetailData.RightButton.SystemID = "txt_evolution_0011";
            m_StatusWeaponDetailData.RightButton.ClickCallback =
                (button) =>
                {
                    ScreenManager.SetEventReceiver(false);
                };

            m_StatusWeaponDetailData.RightButton.FinishCallback =
                (button) =>
                {
                    m_StatusWeaponDetailData.Close(()=> 
                    {
                        ScreenMaskFade.Run(FadeType.LeftWave,Color.black, 0f, 0.3f, 1f, 0.3f, true, () =>
                        {
                            Ddata.SetScrllEnabled(true);

                            StaticGameVarbs.SelectItem = Idata;
                            // ItListType becomes None before the push, so later reads of the mode
                            // no longer see SelectEvolution.
                            StaticGameVarbs.ItListType = ItemListType.None;
                            StaticGameVarbs.SelectItem.Type = ItemType.Weapon;
                            m_Go.SetActive(false);
                            m_GoFront.SetActive(false);
                            Toolbox.Get<SceneManager>().PushScene("SceneEvolution", () => { });
                        });
                    });
                };

        }
        if (Ddata.CostumeUi != null)
        {
            m_StatusCostumeDetailData.gameObject.SetActive(true);

            Vector3 vec = m_StatusCostumeDetailData.gameObject.transform.parent.transform.localPosition;
            m_StatusCostumeDetailData.Initialize(Idata, false, (int)vec.z);
            m_StatusCostumeDetailData.Title.SystemID = "txt_itemlist_0007";
            m_StatusCostumeDetailData.Explain.SystemID = "txt_evolution_0010";
            m_StatusCostumeDetailData.LeftButton.SystemID = "txt_sys_0014";
            m_StatusCostumeDetailData.LeftButton.ClickCallback =
                (button) =>
                {
                    ScreenManager.SetEventReceiver(false);
                };
            m_StatusCostumeDetailData.LeftButton.FinishCallback =
                (button) =>
                {
                    m_StatusCostumeDetailData.Close(()=>
                    {
                        m_selectCacheItemData.NewGet = 0;
                        m_StatusCostumeDetailData.gameObject.SetActive(false);
                        ScreenManager.SetEventReceiver(true);
                        Ddata.SetScrllEnabled(true); 
                    });
                };
            m_StatusCostumeDetailData.Open(()=>ScreenManager.SetEventReceiver(true));

            m_StatusCostumeDetailData.ShieldClickCallback = () =>
            {
                //ここに外からのタップで拡大見えを消す表示をする
                ScreenManager.SetEventReceiver(false);
                PlaySe("Play_se_0002");
                m_StatusCostumeDetailData.Close(() =>
                {
                    m_selectCacheItemData.NewGet = 0;
                    m_StatusCostumeDetailData.gameObject.SetActive(false);
                    ScreenManager.SetEventReceiver(true);
                    Ddata.SetScrllEnabled(true);
                });
            };

            m_StatusCostumeDetailData.RightButton.SystemID = "txt_evolution_0011";
            m_StatusCostumeDetailData.RightButton.ClickCallback =
                (button) =>
                {
                    ScreenManager.SetEventReceiver(false);
                };

            m_StatusCostumeDetailData.RightButton.FinishCallback =
                (button) =>
                {
                    m_StatusCostumeDetailData.Close(() =>
                    {
                        ScreenMaskFade.Run(FadeType.LeftWave,Color.black, 0f, 0.3f, 1f, 0.3f, true, () =>
                        {
                            Ddata.SetScrllEnabled(true);

                            StaticGameVarbs.SelectItem = Idata;
                            StaticGameVarbs.ItListType = ItemListType.None;
                            StaticGameVarbs.SelectItem.Type = ItemType.Costume;
                            m_Go.SetActive(false);
                            m_GoFront.SetActive(false);
                            Toolbox.Get<SceneManager>().PushScene("SceneEvolution", () => { });
                        });
                    });
                };
        }
    }

    /// <summary>
    /// 装備ポップアップ表示 装備変更押下時
    /// </summary>
    public void ShowWepCosPopUp(ItemData Idata, IconBaseAllUI Ddata)
    {
        // SelectItem and the cache are set before the open-panel check, so even a refused tap
        // leaves this item as StaticGameVarbs.SelectItem.
        StaticGameVarbs.SelectItem = Idata;
        m_selectCacheItemData = Idata;

        //詳細情報が出ている時は装備画面を出さないようにする
        if (m_StatusWeaponDetailData.IsOpen || m_StatusCostumeDetailData.IsOpen)
        {
            // While a detail panel is open, the equip popup is refused and input is unblocked
            // right away.
            ScreenManager.SetEventReceiver(true);
            return;
        }
        Ddata.SetScrllEnabled(false);

        if (Ddata.WeaponUi != null)
        {
            m_PopUpEquipObj.SetActive(true);
            m_SelectTabType = EQUIP_TYPE.WEAPON;
            ChangeEquipWindow();

            // Icons of the other item kind are destroyed so the shared icon slots show only the
            // current kind.
            if (m_NowData.CostumeUi != null)
            {
                m_NowData.CostumeUi.DestroyIcon();
            }

            if (m_ResultData.CostumeUi != null)
            {
                m_ResultData.CostumeUi.DestroyIcon();
            }


            // Weapon icons are created once per slot under IconPos and reused on later openings.
            if (m_NowData.WeaponUi == null)
            {
                m_NowData.WeaponUi = WeaponIconUI.CreateUI(m_NowData.IconPos, BaseIconUI.ICON_TYPE.M2, "IconAll");
            }

            if (m_ResultData.WeaponUi == null)
            {
                m_ResultData.WeaponUi = WeaponIconUI.CreateUI(m_ResultData.IconPos, BaseIconUI.ICON_TYPE.M2, "IconAll");
            }
            // Fills both weapon columns and both unit columns, so the unit window already has
            // values when the change button switches to it.
            UpdateNowResultWeaponParameter();
            UpdateNowResultUnitParameter();

            // The left icon shows the character's current weapon with its unit, and the right icon
            // shows the selected item.
            ItemData old = m_ScrollManager.GetNowCharaItemData(ItemType.Weapon);

            m_NowData.WeaponUi.SetWeaponData(old.Weapon, old.Unit);
            m_ResultData.WeaponUi.SetWeaponData(Idata.Weapon, Idata.Unit);

        }
        // Costume picks open the popup on the costume window, swap weapon icons for costume icons,
        // and fill both costume columns.
        if (Ddata.CostumeUi != null)
        {
            m_PopUpEquipObj.SetActive(true);
            m_SelectTabType = EQUIP_TYPE.COSTUME;
            ChangeEquipWindow();

            if (m_NowData.WeaponUi != null)
            {
                m_NowData.WeaponUi.DestroyIcon();
            }

            if (m_ResultData.WeaponUi != null)
            {
                m_ResultData.WeaponUi.DestroyIcon();
            }

            if (m_NowData.CostumeUi == null)
            {
                m_NowData.CostumeUi = CostumeIconUI.CreateUI(m_NowData.IconPos, BaseIconUI.ICON_TYPE.M2, "IconAll");
            }

            if (m_ResultData.CostumeUi == null)
            {
                m_ResultData.CostumeUi = CostumeIconUI.CreateUI(m_ResultData.IconPos, BaseIconUI.ICON_TYPE.M2, "IconAll");
            }

            UpdateNowResultCostumeParameter();
        }

        // When the open tween ends, the decision and cancel buttons and the shield are shown and
        // input and scrolling come back; EquipReverseAnim hides the buttons again before closing.
        m_TwEquip = Utility.TweenNullCheckAndSetCallBack<TweenScale>(m_TwEquip, () =>
        {
            m_EquipCancelBtn.gameObject.SetActive(true);
            m_EquipDecisionBtn.gameObject.SetActive(true);
            m_Shield.gameObject.SetActive(true);

            ScreenManager.SetEventReceiver(true);
            Ddata.SetScrllEnabled(true);

        });

        PlaySe("PLAY_SE_0006");
        m_TwEquip.PlayForward();

        // 押された時の入力更新
        m_ShieldInput.ClickCallback = (inp) =>
        {
            // A shield tap closes the popup like Cancel; the callback removes itself so a second
            // tap during the close does nothing.
            ScreenManager.SetEventReceiver(false);
            PlaySe("Play_se_0002");
            EquipReverseAnim();
            m_ShieldInput.ClickCallback = null;
        };

   
    }

    /// <summary>
    /// 装備強化シーン時、装備画面表示ボタン押下時
    /// </summary>
    /// <param name="Idata">アイコンの保持しているデータ</param>
    /// <param name="Ddata">アイコンのUIクラス</param>
    public void ShowWepCosStatusPopUp(ItemData Idata, IconBaseAllUI Ddata)
    {
        //詳細情報が出ている時は装備画面を出さないようにする;
        if (m_StatusWeaponDetailData.IsOpen || m_StatusCostumeDetailData.IsOpen)
        {
            ScreenManager.SetEventReceiver(true);
            return;
        }
        // Opens the status panel for a tapped item. Its single center button and the shield close
        // it, and its lock control can drop the item from the current material or sale selection.
        Ddata.SetScrllEnabled(false);

        m_selectCacheItemData = Idata;

        // The icon is stored in a field because the lock callback may fire later and must update
        // the icon this panel belongs to.
        m_SelectIconBase = Ddata;
        if (Ddata.WeaponUi != null)
        {
            m_StatusWeaponDetailData.gameObject.SetActive(true);

            Vector3 vec = m_StatusWeaponDetailData.gameObject.transform.parent.transform.localPosition;

            // The picture book hides the lock control.
            if (StaticGameVarbs.ItListType == ItemListType.PictureBook)
            {
                m_StatusWeaponDetailData.SetLockButtonVisible(false);
            }

            m_StatusWeaponDetailData.Initialize(Idata, true, (int)vec.z);

            m_StatusWeaponDetailData.Title.SystemID = "txt_itemlist_0008";
            m_StatusWeaponDetailData.CenterButton.SystemID = "txt_sys_0014";
            m_StatusWeaponDetailData.SetDefaultExplainText();

            m_StatusWeaponDetailData.CenterButton.ClickCallback =
                (button) =>
                {
                    ScreenManager.SetEventReceiver(false);
                };
            m_StatusWeaponDetailData.CenterButton.FinishCallback =
                (button) =>
                {
                    m_StatusWeaponDetailData.Close(() =>
                    {
                        m_selectCacheItemData.NewGet = 0;
                        m_StatusWeaponDetailData.gameObject.SetActive(false);
                        ScreenManager.SetEventReceiver(true);
                        Ddata.SetScrllEnabled(true);
                    });
                };

            m_StatusWeaponDetailData.ShieldClickCallback = () =>
            {
                //ここに外からのタップで拡大見えを消す表示をする
                ScreenManager.SetEventReceiver(false);
                PlaySe("Play_se_0002");

                m_StatusWeaponDetailData.Close(() =>
                {
                    m_selectCacheItemData.NewGet = 0;
                    m_StatusWeaponDetailData.gameObject.SetActive(false);
                    ScreenManager.SetEventReceiver(true);
                    Ddata.SetScrllEnabled(true);
                });
            };

            // Items not currently picked (MaterialId 0) are left alone. SelectBase just removes
            // the item from the list, while SelectMaterial and Warehouse go through the
            // pick-toggle methods, which deselect an icon whose marker is active and update the
            // simulation or sale gold.
            m_StatusWeaponDetailData.LockCallback = (data) =>
            {
                if (data.MaterialId == 0)
                {
                    return;
                }

                switch (StaticGameVarbs.ItListType)
                {
                    case ItemListType.SelectBase:
                        if (StaticGameVarbs.SelectMaterialItemList.Remove(data))
                        {
                            data.MaterialId = 0;
                        }
                        break;
                    case ItemListType.SelectMaterial:
                        SelectReinforceMaterial(data, m_SelectIconBase);
                        break;
                    case ItemListType.Warehouse:
                        SelectSeleMaterial(data, m_SelectIconBase);
                        break;
                    default:
                        break;
                }
            };

            m_StatusWeaponDetailData.Open(() => ScreenManager.SetEventReceiver(true));
        }
        if (Ddata.CostumeUi != null)
        {
            m_StatusCostumeDetailData.gameObject.SetActive(true);

            Vector3 vec = m_StatusCostumeDetailData.gameObject.transform.parent.transform.localPosition;

            if (StaticGameVarbs.ItListType == ItemListType.PictureBook)
            {
                m_StatusCostumeDetailData.SetLockButtonVisible(false);
            }

            m_StatusCostumeDetailData.Initialize(Idata, true, (int)vec.z);
            m_StatusCostumeDetailData.Title.SystemID = "txt_itemlist_0009";
            m_StatusCostumeDetailData.CenterButton.SystemID = "txt_sys_0014";
            m_StatusCostumeDetailData.SetDefaultExplainText();

            m_StatusCostumeDetailData.CenterButton.ClickCallback =
                (button) =>
                {
                    ScreenManager.SetEventReceiver(false);
                };
            m_StatusCostumeDetailData.CenterButton.FinishCallback =
                (button) =>
                {
                    m_StatusCostumeDetailData.Close(() =>
                    {
                        m_selectCacheItemData.NewGet = 0;
                        m_StatusCostumeDetailData.gameObject.SetActive(false);
                        ScreenManager.SetEventReceiver(true);
                        Ddata.SetScrllEnabled(true);
                    });
                };

            // This shield close re-enables scrolling both before and after the close animation.
            m_StatusCostumeDetailData.ShieldClickCallback = () =>
            {
                Ddata.SetScrllEnabled(true);
                //ここに外からのタップで拡大見えを消す表示をする
                ScreenManager.SetEventReceiver(false);
                PlaySe("Play_se_0002");
                m_StatusCostumeDetailData.Close(() =>
                {
                    m_selectCacheItemData.NewGet = 0;
                    m_StatusCostumeDetailData.gameObject.SetActive(false);
                    ScreenManager.SetEventReceiver(true);
                    Ddata.SetScrllEnabled(true);
                });
            };

            m_StatusCostumeDetailData.LockCallback = (data) =>
            {
                if (data.MaterialId == 0)
                {
                    return;
                }

                switch (StaticGameVarbs.ItListType)
                {
                    case ItemListType.SelectBase:
                        if (StaticGameVarbs.SelectMaterialItemList.Remove(data))
                        {
                            data.MaterialId = 0;
                        }
                        break;
                    case ItemListType.SelectMaterial:
                        SelectReinforceMaterial(data, m_SelectIconBase);
                        break;
                    case ItemListType.Warehouse:
                        SelectSeleMaterial(data, m_SelectIconBase);
                        break;
                    default:
                        break;
                }
            };

            m_StatusCostumeDetailData.Open(() => ScreenManager.SetEventReceiver(true));
        }
    }


    /// <summary>
    /// アンカーの表示非表示切り替え
    /// </summary>
    public void SetAnchorActive(bool Tf)
    {
        // アンカーを非表示
        m_Go.SetActive(Tf);
        // Shows or hides both anchors together; the enhancement proceed path hides them before
        // pushing the next scene.
        m_GoFront.SetActive(Tf);
    }

    /// <summary>
    /// アンカーオブジェクトを破棄
    /// 別シーンでのカードタップ影響避け用
    /// </summary>
    public void DestroyAnchorAll()
    {
        // Removes both anchors from their layers and destroys them, so the next visit's OnCreate
        // builds them again.
        ScreenManager.RemoveObjectDestroy(GarbezaScreenManager.Layer.GUI,m_Go);
        ScreenManager.RemoveObjectDestroy(GarbezaScreenManager.Layer.FrontGUI, m_GoFront);
    }

    /// <summary>
    /// アイテム所持数を表示する
    /// </summary>
    public void SetNumOwned()
    {
        // Shows the owned count as "now/max" and makes the label pulse when the count is over the
        // limit. The label is looked up again if it was never bound.
        if (m_NumOwned == null)
        {
            GameObject backBtnObj = null;

            bool ret;

            ret = Utility.FindChildNullCheck(m_Go.transform, GameConst.FILE_DEF_PATH + "/Scroll" + m_strType + "All/NumberOwnedAll/Num", out backBtnObj);

            ret = ret && Utility.ComponentNullCheck<UILabel>(backBtnObj, out m_NumOwned);

            if (!ret)
                return;
        }

        int nowNum;
        int MaxNum;

        // The picture book counts from the scroll manager (carried against total list size); other
        // modes compare carried items with the player's carry limit.
        if (StaticGameVarbs.ItListType == ItemListType.PictureBook)
        {
            nowNum = m_ScrollManager.CarriedNum;
            MaxNum = m_ScrollManager.NumCarryItem();
        }
        else
        {
            nowNum = StaticGameVarbs.NumCarryItem();
            MaxNum = StaticGameVarbs.PlayerUserStatus.CarryItemMax;
        }

        // For example, 105 items with a limit of 100 shows "105/100" and starts the pulse.
        m_NumOwned.text = (nowNum + "/" + MaxNum);

        if (nowNum > MaxNum)
        {
            m_NumOwned.color = GameConst.NUM_OVER_COLOR;

            // Begin starts the tween, and the fields set after it override its duration and
            // colours, giving a 0.2 second white-to-over-colour ping-pong with ease in/out.
            m_ColorAnim = TweenColor.Begin(m_NumOwned.gameObject, 0.21f, GameConst.NUM_OVER_COLOR);
            m_ColorAnim.duration = 0.2f;
            m_ColorAnim.from = Color.white;
            m_ColorAnim.to = GameConst.NUM_OVER_COLOR;
            m_ColorAnim.style = UITweener.Style.PingPong;
            m_ColorAnim.method = UITweener.Method.EaseInOut;

        }
        else
        {
            // When the count is back within the limit, the pulse is stopped and the label reset to
            // white.
            if (m_ColorAnim != null)
            {
                m_ColorAnim.enabled = false;
            }
            m_NumOwned.color = Color.white;
        }

    }

    /// <summary>
    /// 一括売却　削除アイテムのレア度を確認する
    /// </summary>
    /// <returns>true:確認の必要がない・false:確認の必要がある</returns>
    public bool SaleRarityConfirmationCheck()
    {
        // Scans the sale selection for the first item at or above the high-rarity threshold. If
        // one exists, a warning popup opens and false is returned; the sale then goes on only
        // through that popup's Yes button.
        for (int i = 0; i < StaticGameVarbs.SelectMaterialItemList.Count; i++)
        {
            if (StaticGameVarbs.SelectMaterialItemList[i].Rarity >= GameConst.MATERIAL_ITEM_HIGHRARITY)
            {

                //高レア度の素材アイテムが選択された為ポップアップ起動
                m_ItemListBox.RarityConfirmation.BtnNo.ClickCallback =
                    (btn) =>
                    {
                        ScreenManager.SetEventReceiver(false);
                    };
                m_ItemListBox.RarityConfirmation.BtnNo.FinishCallback =
                    (btn) =>
                    {
                        m_ItemListBox.RarityConfirmation.Close(()=> { ScreenManager.SetEventReceiver(true); });
                    };
                m_ItemListBox.RarityConfirmation.BtnYes.ClickCallback =
                    (btn) =>
                    {
                        ScreenManager.SetEventReceiver(false);
                    };
                m_ItemListBox.RarityConfirmation.BtnYes.FinishCallback =
                    (btn) =>
                    {
                        // Yes closes the warning and opens the normal sale confirmation, so a sale
                        // with a rare item needs two confirmations.
                        m_ItemListBox.RarityConfirmation.Close(()=> { SaleConfirmationInit(); });
                    };

                m_ItemListBox.RarityConfirmation.Open(()=>ScreenManager.SetEventReceiver(true));

                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 一括売却　確認ダイアログ初期化
    /// </summary>
    public void SaleConfirmationInit()
    {
        // Refreshes and opens the sale confirmation. Yes records the gold before the sale for the
        // result dialog and asks the scene to sell; the outcome comes back through
        // FinishSaleAction.
        ScreenManager.SetEventReceiver(false);

        m_ItemListBox.SaleConfirmation.UpdatePrmAll();

        //【はい】押下
        m_ItemListBox.SaleConfirmation.BtnYes.ClickCallback =
            (btn) =>
            {
                ScreenManager.SetEventReceiver(false);
            };
        m_ItemListBox.SaleConfirmation.BtnYes.FinishCallback =
            (btn) =>
            {
 
                    m_ItemListBox.SaleConfirmation.Close(()=>
                    {
                        // OldGold is taken before the sale request so FinishSaleAction can compare
                        // it with the gold capacity.
                        m_ItemListBox.SaleResult.OldGold = StaticGameVarbs.PlayerUserStatus.Gold;
                        currentScene.SendSaleButton();
                    });

            };
        //【Cansel】押下
        m_ItemListBox.SaleConfirmation.BtnNo.ClickCallback =
           (btn) =>
           {
               ScreenManager.SetEventReceiver(false);
           };
        m_ItemListBox.SaleConfirmation.BtnNo.FinishCallback =
            (btn) =>
            {
        
               m_ItemListBox.SaleConfirmation.Close(
                     () =>
                     {
                         ScreenManager.SetEventReceiver(true);
                     });
            };
        m_ItemListBox.SaleConfirmation.Open(()=>ScreenManager.SetEventReceiver(true));
               
    }

    /// <summary>
    /// 一括売却 
    /// </summary>
    public void FinishSaleAction(bool fSuccess)
    {
        // After a successful sale the result dialog opens, the sale gold and buttons reset, and
        // closing the dialog rebuilds the list and owned count; a failed sale only unblocks input.
        if (fSuccess)
        {
            // The sale sound plays only when the gold before the sale was below capacity.
            if (m_ItemListBox.SaleResult.OldGold < StaticGameVarbs.ServiceStatus.GoldCapacity)
            {
                PlaySe("PLAY_SE_0104");
            }

            m_ItemListBox.SaleResult.UpdatePrmAll();

            m_ItemListBox.SaleResult.BtnYes.ClickCallback =
                (btn) =>
                {
                    ScreenManager.SetEventReceiver(false);
                };
            m_ItemListBox.SaleResult.BtnYes.FinishCallback =
                (btn) =>
                {
                    m_ItemListBox.SaleResult.Close(()=>
                    {
                        // The rebuild waits until the result dialog closes, so the sold items
                        // disappear after the player dismisses it.
                        m_ScrollManager.CreateScrollIconAll(StaticGameVarbs.CarryItems,
                                                            StaticGameVarbs.FilCategory,
                                                            StaticGameVarbs.SoCategory,
                                                            StaticGameVarbs.ListOrderType,
                                                            StaticGameVarbs.IsEquippedItemWithFrontOfList
                                                           );

                        SetNumOwned();

                        ScreenManager.SetEventReceiver(true);
                    });
                };
            m_ItemListBox.SaleResult.Open(()=> ScreenManager.SetEventReceiver(true));


            StaticGameVarbs.BoxSaleGold = 0;

            m_ItemListBox.UpdatePrmAll();
            m_ItemListBox.ResetBtn.SetEnable(false, true);
            m_ItemListBox.SaleBtn.SetEnable(false, true);
        }

        // Input is unblocked on both success and failure.
        ScreenManager.SetEventReceiver(true);
    }

    /// <summary>
    /// セーブ後アクション後
    /// </summary>
    /// <param name="fSuccess">セーブが成功したか</param>
    public void FinishAction(bool fSuccess)
    {
        // After the equip change is saved, a success leaves the screen: updating stops, the scroll
        // manager refreshes its equip icons, and a one-button message box runs BackScene when
        // pressed. A failure only unblocks input.
        ScreenManager.SetEventReceiver(true);
        if (fSuccess)
        {
            m_IsUpdate = false;

            //「新規入手」アイコンを更新
            m_ScrollManager.EquipIconChange();
 
            // 成功したのでシーン戻す
            MessageBoxManager.MsgData mData = new MessageBoxManager.MsgData();
            mData.BtnActs = new MessageBoxManager.BtnActData[1];
            mData.Text = sysText.GetText("txt_itemlist_0010");
            mData.TitleText = sysText.GetText("txt_itemlist_0001");
            mData.BtnActs[0] = new MessageBoxManager.BtnActData();
            mData.BtnActs[0].BtnName = sysText.GetText("txt_sys_0001");
            mData.BtnActs[0].Act = currentScene.BackScene;
            Toolbox.Get<MessageBoxManager>().SetActive(mData, true, null);
        }
    }

    private void EquipReverseAnim()//装備吹き出し演出用
    {
        // Closes the equip popup with the reverse tween. The decision and cancel buttons hide at
        // once; when the tween ends, the selected item's NewGet is cleared, SelectItem is set to
        // null, the shield hides and input returns.
        m_TwEquip = Utility.TweenNullCheckAndSetCallBack<TweenScale>(m_TwEquip, () =>
        {
            StaticGameVarbs.SelectItem.NewGet = 0;
            StaticGameVarbs.SelectItem = null;
            m_Shield.gameObject.SetActive(false);

            ScreenManager.SetEventReceiver(true);

            // All three windows are switched back on before the popup hides, and the next
            // ShowWepCosPopUp picks the visible one again through ChangeEquipWindow.
            m_WeaponEquipObj.SetActive(true);
            m_UnitEquipObj.SetActive(true);
            m_CostumeEquipObj.SetActive(true);
            m_PopUpEquipObj.SetActive(false);
        });

        m_EquipCancelBtn.gameObject.SetActive(false);
        m_EquipDecisionBtn.gameObject.SetActive(false);
        PlaySe("PLAY_SE_0007");
        m_TwEquip.PlayReverse();
    }

    //強化合成用のシュミレーション値をアイテム1つ1つ追加ごとに処理を行う
    public void EnhancementSimulationAdd(ItemData Idata)//押したアイテムのIdata
    {
        //最大レベル、獲得経験値、グレード値加算
        //ほぼ強化合成画面で使っていたシュミレーションとかわらない
        int simulationMaxLevel    =   StaticGameVarbs.SelectItem.MaxLevel;
        // Adds one material's effect to the shared EnhancementSimulation: grade bonus, exp (with
        // bonus), level reached, and gold cost. EnhancementSimulationSub undoes the same amounts.
        int simulationAttachExp   =   Idata.AttachExp;
        int simulationGrade       =   Idata.Grade;

        int gradeNormalBonus    = StaticGameVarbs.EnhancementStatus.GradeBonus;
        int gradeWeaponBonus    = StaticGameVarbs.EnhancementStatus.GradeWBonus;

        int baseOriginId        = StaticGameVarbs.SelectItem.OriginId;
        int matOriginId         = Idata.OriginId;

        // An item without an OriginId (0) cannot be simulated; the add is logged and skipped
        // entirely, including the gold cost.
        if (baseOriginId == 0 || matOriginId == 0)
        {
            Console.LogError(string.Format("Missing EquipItem[TYPE:{0} ID:{1}] OriginId.", StaticGameVarbs.SelectItem.Type, StaticGameVarbs.SelectItem.Id));
            return;
        }

        Console.LogWarning(string.Format("GradeBonusCheck: singleBonus={0}, doubleBonus={1}, baseOriginId={2} matOriginId={3}", gradeNormalBonus, gradeWeaponBonus, baseOriginId, matOriginId));
        // Grade is added only when base and material share OriginId and item type; for weapons, a
        // matching unit ID on top gives the larger weapon bonus.
        if (StaticGameVarbs.SelectItem.Type == Idata.Type)
        {
            if (StaticGameVarbs.SelectItem.Type == ItemType.Weapon && Idata.Type == ItemType.Weapon)
            {
                //Cloneの見分け
                int baseUnitId = StaticGameVarbs.SelectItem.Unit.Id;
                int matUnitId = Idata.Unit.Id;
                Console.LogWarning(string.Format("baseUnitId={0}, matUnitId={1}", baseUnitId, matUnitId));
                if(baseOriginId == matOriginId && baseUnitId == matUnitId) //ＩＤ一致　＆　クローンも一致
                {
                    // With matching origin and unit, for example a GradeWBonus of 2 and a material
                    // grade of 3, the grade added is 3+(2-1) = 4; a material grade of 0 or 1 adds
                    // exactly 2.
                    if(simulationGrade > 1)
                    {
                        simulationGrade += (gradeWeaponBonus - 1);
                    }
                    else
                    {
                        // ０か１のときは通常のダブルボーナス
                        simulationGrade = gradeWeaponBonus;
                    }
                    StaticGameVarbs.EnhancementSimulation.Grade += simulationGrade;
                    Console.LogWarning(string.Format("[2ID-MATCH] Grade W-BONUS +({0}+{1}) = {2}",
                                                     simulationGrade,
                                                     gradeWeaponBonus,
                                                     StaticGameVarbs.EnhancementSimulation.Grade
                                                    )
                                      );
                }
                else if(baseOriginId == matOriginId) //ＩＤ一致のみ
                {
                    StaticGameVarbs.EnhancementSimulation.Grade += simulationGrade;
                    Console.LogWarning(string.Format("[ID-MATCH] Grade BONUS +({0}) = {1}",
                                                     simulationGrade,
                                                     StaticGameVarbs.EnhancementSimulation.Grade
                                                    )
                                      );
                }
            }
            else if (baseOriginId == matOriginId) //ＩＤ一致のみ
            {
                StaticGameVarbs.EnhancementSimulation.Grade += simulationGrade;
                Console.LogWarning(string.Format("[ID-MATCH] Grade BONUS +({0}) = {1}",
                                                 simulationGrade,
                                                 StaticGameVarbs.EnhancementSimulation.Grade
                                                )
                                  );
            }

            //独自ボーナスの計算
            if (baseOriginId == matOriginId)
            {
                // Exp bonus order: same origin uses IdentityBonus; otherwise a weapon with the
                // same range type, or a costume whose model has the same gender, uses
                // MoreTypeBonus. For example, AttachExp 100 times 1.5 rounds to 150, and any other
                // case keeps 100.
                simulationAttachExp = Mathf.RoundToInt(Idata.AttachExp *StaticGameVarbs.EnhancementStatus.IdentityBonus);
                Console.LogWarning(string.Format("[ID-MATCH] EXP BONUS Add!({0}) = {1}",
                                                 StaticGameVarbs.EnhancementStatus.IdentityBonus,
                                                 simulationAttachExp
                                                )
                                  );
            }
            else if (StaticGameVarbs.SelectItem.Type == ItemType.Weapon &&
                     StaticGameVarbs.SelectItem.Weapon.RangeType == Idata.Weapon.RangeType)
            {
                simulationAttachExp = Mathf.RoundToInt(Idata.AttachExp * StaticGameVarbs.EnhancementStatus.MoreTypeBonus);
                Console.LogWarning(string.Format("[RangeType-MATCH] EXP BONUS Add!({0}) = {1}",
                                                 StaticGameVarbs.EnhancementStatus.MoreTypeBonus,
                                                 simulationAttachExp
                                                )
                                  );
            }
            else if (StaticGameVarbs.SelectItem.Type == ItemType.Costume)
            {
                GenderType genderType1 = ModelStaticData.GetGenderType(StaticGameVarbs.SelectItem.Costume.ModelId);
                GenderType genderType2 = ModelStaticData.GetGenderType(Idata.Costume.ModelId);
                if (genderType1 == genderType2)
                {
                    simulationAttachExp = Mathf.RoundToInt(Idata.AttachExp * StaticGameVarbs.EnhancementStatus.MoreTypeBonus);
                    Console.LogWarning(string.Format("[GenderType-MATCH] EXP BONUS Add!({0}) = {1}",
                                                     StaticGameVarbs.EnhancementStatus.MoreTypeBonus,
                                                     simulationAttachExp
                                                    )
                                      );
                }
            }
        }

        // Exp and level only move while the base is below its MaxLevel; a base already at its cap
        // still adds grade and gold.
        if (simulationMaxLevel > StaticGameVarbs.SelectItem.Level)  // 進化素材じゃない場合素通り
        {
            // The material's exp joins the running AddExp, and the level is found from base plus
            // added exp. For example, BaseExp 1000, AddExp 200 and a material worth 150 give
            // AddExp 350 and a total of 1350.
            int addTotalExp = StaticGameVarbs.EnhancementSimulation.AddExp + simulationAttachExp;
            int baseTotalExp = StaticGameVarbs.EnhancementSimulation.BaseExp + addTotalExp;

            int arrivalLv = EnhancementMaster.CheckArrivalLevel(StaticGameVarbs.EnhancedItem.Rarity, baseTotalExp);
            Console.LogWarning(string.Format("EXP Add! (BaseExp:{0} + add:{1}) = {2}, SimuLv:{3}, arrivalLv:{4}, MaxLv:{5}",
                                             StaticGameVarbs.EnhancementSimulation.BaseExp,
                                             addTotalExp,
                                             baseTotalExp,
                                             StaticGameVarbs.EnhancementSimulation.Level,
                                             arrivalLv,
                                             simulationMaxLevel
                                            )
                              );

            StaticGameVarbs.EnhancementSimulation.AddExp = addTotalExp;

            m_ItemListReinforce.UpdateExp();

            // The level only rises here and is capped at MaxLevel. For example, simulated level 5,
            // reached level 12 and MaxLevel 10 store 10; a reached level of 5 or lower leaves it
            // unchanged.
            if (StaticGameVarbs.EnhancementSimulation.Level < arrivalLv)
            {
                if(simulationMaxLevel < arrivalLv)
                {
                    arrivalLv = simulationMaxLevel;
                }
                StaticGameVarbs.EnhancementSimulation.Level = arrivalLv;

                m_ItemListReinforce.UpdateLevel();
            }
        }

        // The gold cost depends only on the material's rarity and is added for every material that
        // passed the OriginId check.
        StaticGameVarbs.EnhancementSimulation.Gold += EnhancementMaster.GetCost(Idata.Rarity);

        m_ItemListReinforce.UpdateGold();
    }

    public void EnhancementSimulationSub(ItemData Idata)
    {
        //合成素材を選び直した時、シュミレーションレベルをベースの値に戻す
        int simulationMaxLevel    =    StaticGameVarbs.SelectItem.MaxLevel;
        // Removes one material's effect from EnhancementSimulation, using the same grade rules as
        // the add and BonusExpSimulation for the exp amount.
        int simulationAttachExp   =    Idata.AttachExp;
        int simulationGrade       =    Idata.Grade;

        int gradeNormalBonus = StaticGameVarbs.EnhancementStatus.GradeBonus;
        int gradeWeaponBonus = StaticGameVarbs.EnhancementStatus.GradeWBonus;

        int baseOriginId = StaticGameVarbs.SelectItem.OriginId;
        int matOriginId = Idata.OriginId;

        if (baseOriginId == 0 || matOriginId == 0)
        {
            Console.LogError(string.Format("Missing EquipItem[TYPE:{0} ID:{1}] OriginId.", StaticGameVarbs.SelectItem.Type, StaticGameVarbs.SelectItem.Id));
            return;
        }

        // The grade taken off follows the same branches and formula as EnhancementSimulationAdd,
        // so the same amount comes off as went on.
        if (StaticGameVarbs.SelectItem.Type == Idata.Type)
        {
            if (StaticGameVarbs.SelectItem.Type == ItemType.Weapon && Idata.Type == ItemType.Weapon)
            {
                //Cloneの見分け
                int baseUnitId = StaticGameVarbs.SelectItem.Unit.Id;
                int matUnitId = Idata.Unit.Id;

                if (baseOriginId == matOriginId && baseUnitId == matUnitId)
                {
                    if (simulationGrade > 1)
                    {
                        simulationGrade += (gradeWeaponBonus - 1);
                    }
                    else
                    {
                        // ０か１のときは通常のダブルボーナス
                        simulationGrade = gradeWeaponBonus;
                    }
                    StaticGameVarbs.EnhancementSimulation.Grade -= simulationGrade;
                }
                else if (baseOriginId == matOriginId) //ＩＤ一致のみ
                {
                    StaticGameVarbs.EnhancementSimulation.Grade -= simulationGrade;
                }
            }
            else if (baseOriginId == matOriginId) //ＩＤ一致のみ
            {
                StaticGameVarbs.EnhancementSimulation.Grade -= simulationGrade;
            }
        }


        //独自ボーナスの計算
        simulationAttachExp = BonusExpSimulation(Idata);

        if (simulationMaxLevel > StaticGameVarbs.SelectItem.Level)  // 進化素材じゃない場合素通り
        {
            // Added exp is floored at 0. For example, AddExp 350 minus 150 leaves 200, and 100
            // minus 150 becomes 0. The OriginId check above means BonusExpSimulation's -1 result
            // cannot reach this line.
            int simulationSubExp = StaticGameVarbs.EnhancementSimulation.AddExp - simulationAttachExp;
            if (simulationSubExp < 0)
            {
                simulationSubExp = 0;
            }

            int totalExp = StaticGameVarbs.EnhancementSimulation.BaseExp + simulationSubExp;
            int arrivalLv = EnhancementMaster.CheckArrivalLevel(StaticGameVarbs.EnhancedItem.Rarity, totalExp);
            Console.LogWarning(string.Format("EXP Sub. (BaseExp:{0} - sub:{1}) = {2}, SimuLv:{3}, afterLv:{4}, MaxLv:{5}",
                                             StaticGameVarbs.EnhancementSimulation.BaseExp,
                                             simulationSubExp,
                                             totalExp,
                                             StaticGameVarbs.EnhancementSimulation.Level,
                                             arrivalLv,
                                             simulationMaxLevel
                                            )
                              );


            StaticGameVarbs.EnhancementSimulation.AddExp = simulationSubExp;

            m_ItemListReinforce.UpdateExp();

            // With a total of zero the level resets to the base item's level; otherwise it is set
            // to whatever level the remaining total reaches, which can be lower than before.
            if (totalExp != 0)
            {
                if (StaticGameVarbs.EnhancementSimulation.Level != arrivalLv)
                {
                    StaticGameVarbs.EnhancementSimulation.Level = arrivalLv;
                    m_ItemListReinforce.UpdateLevel();
                }
            }
            else
            {
                StaticGameVarbs.EnhancementSimulation.Level = StaticGameVarbs.SelectItem.Level;
                m_ItemListReinforce.UpdateLevel();
            }
        }

        // The material's rarity-based cost comes off the simulated gold.
        StaticGameVarbs.EnhancementSimulation.Gold -= EnhancementMaster.GetCost(Idata.Rarity);

        m_ItemListReinforce.UpdateGold();
    }

    /// <summary>
    /// 補正値素材から与えるexpがいくらになるか
    /// </summary>
    /// <param name="Idata">補正値を与えれるか調査する素材</param>
    /// <returns>素材がどれくらいのexpを与えるか</returns>
    public static int BonusExpSimulation(ItemData Idata)
    {
        // Returns the exp a material would give to the current base, with the same bonus order as
        // EnhancementSimulationAdd. With no base selected, or different item types, the plain
        // AttachExp is returned.
        if(StaticGameVarbs.SelectItem == null)
        {
            return Idata.AttachExp;
        }

        int simulationAttachExp = Idata.AttachExp;

        int baseOriginId    = StaticGameVarbs.SelectItem.OriginId;
        int matOriginId     = Idata.OriginId;

        if (baseOriginId == 0 || matOriginId == 0)
        {
            Console.LogError(string.Format("Missing EquipItem[TYPE:{0} ID:{1}] OriginId.", StaticGameVarbs.SelectItem.Type, StaticGameVarbs.SelectItem.Id));
            // -1 marks a missing OriginId on either item.
            return -1;
        }

        if (StaticGameVarbs.SelectItem.Type != Idata.Type)
        {
            return Idata.AttachExp;
        }

        //RoundToIntは小数点を四捨五入しているので値が正常にならない場合はここを確認して。
        if (baseOriginId == matOriginId)
        {
            // Same origin takes precedence; for example, AttachExp 80 with IdentityBonus 1.5
            // returns 120, while a range-type or gender match uses MoreTypeBonus instead and no
            // match returns 80.
            simulationAttachExp = Mathf.RoundToInt(Idata.AttachExp * StaticGameVarbs.EnhancementStatus.IdentityBonus);
            if (PlayerPreference.LogEnableCalculation)
            {
                Console.LogWarning(string.Format("[ID-MATCH] EXP BONUS Sub.({0}) = {1}",
                                                 StaticGameVarbs.EnhancementStatus.IdentityBonus,
                                                 simulationAttachExp
                                                )
                                  );
            }
        }
        else if (StaticGameVarbs.SelectItem.Type == ItemType.Weapon &&
                 StaticGameVarbs.SelectItem.Weapon.RangeType == Idata.Weapon.RangeType)
        {
            simulationAttachExp = Mathf.RoundToInt(Idata.AttachExp * StaticGameVarbs.EnhancementStatus.MoreTypeBonus);
            if (PlayerPreference.LogEnableCalculation)
            {
                Console.LogWarning(string.Format("[RangeType-MATCH] EXP BONUS Sub.({0}) = {1}",
                                                 StaticGameVarbs.EnhancementStatus.MoreTypeBonus,
                                                 simulationAttachExp
                                                )
                                  );
            }
        }
        else if (StaticGameVarbs.SelectItem.Type == ItemType.Costume)
        {
            GenderType genderType1 = ModelStaticData.GetGenderType(StaticGameVarbs.SelectItem.Costume.ModelId);
            GenderType genderType2 = ModelStaticData.GetGenderType(Idata.Costume.ModelId);
            if (genderType1 == genderType2)
            {
                simulationAttachExp = Mathf.RoundToInt(Idata.AttachExp * StaticGameVarbs.EnhancementStatus.MoreTypeBonus);
                if (PlayerPreference.LogEnableCalculation)
                {
                    Console.LogWarning(string.Format("[GenderType-MATCH] EXP BONUS Sub.({0}) = {1}",
                                                     StaticGameVarbs.EnhancementStatus.MoreTypeBonus,
                                                     simulationAttachExp
                                                    )
                                      );
                }
            }
        }

        return simulationAttachExp;
    }

    /// <summary>
    /// 強化対象のアイテムに
    /// シュミレーション事後の値を入れ込む処理
    /// </summary> 
    public void SetEnhancementFixData()
    {
        //強化確定によって消費するコイン
        StaticGameVarbs.EnhancedItem.EnhancementTotalCost   = StaticGameVarbs.EnhancementSimulation.Gold;
        //強化確定で上がる経験値 
        StaticGameVarbs.EnhancedItem.ResultReinforceExp     = StaticGameVarbs.EnhancementSimulation.AddExp;
        //強化確定で上がるレベル
        StaticGameVarbs.EnhancedItem.Level                  = StaticGameVarbs.EnhancementSimulation.Level;
        //強化確定で上がるグレード
        StaticGameVarbs.EnhancedItem.Grade                  = StaticGameVarbs.EnhancementSimulation.Grade;
        // セーブデータ更新時のパラメータ補正備え付け
        if (StaticGameVarbs.EnhancedItem.Level > StaticGameVarbs.EnhancedItem.MaxLevel)
        {
            // Writes the simulated gold, added exp, level and grade into EnhancedItem, capping the
            // level at MaxLevel. It then sets NowTotalExp to BaseExp plus the added exp, so the
            // level reached is worked out from the full total.
            StaticGameVarbs.EnhancedItem.Level = StaticGameVarbs.EnhancedItem.MaxLevel;
        }

        //今(強化確定後の想定)もっているExp（合成前切り捨て分を含む）
        int NowTotalExp = StaticGameVarbs.EnhancementSimulation.BaseExp + StaticGameVarbs.EnhancedItem.ResultReinforceExp;
     
        //NowTotalにベースExpを加算しないと到達Lvをマイナス査定します
        StaticGameVarbs.EnhancedItem.NowTotalExp = NowTotalExp;

        //今の(強化確定後の想定することのできるレベルにより)Expレベルから到達する次のレベル
        int NextEnhancementLevel = EnhancementMaster.CheckArrivalLevel(StaticGameVarbs.EnhancedItem.Rarity, NowTotalExp) + 1;
        
        // サーバーレスポンスパラメータ補正備え付け
        if (NextEnhancementLevel > StaticGameVarbs.EnhancedItem.MaxLevel)
        {
            // The next level is the one reached plus one, capped at MaxLevel; for example,
            // reaching 12 with MaxLevel 10 targets 10.
            NextEnhancementLevel = StaticGameVarbs.EnhancedItem.MaxLevel;
        }

        //到達するレベルの必要Exp
        StaticGameVarbs.EnhancedItem.TargetExp = EnhancementMaster.GetTargetExp(ref StaticGameVarbs.EnhancedItem, NextEnhancementLevel);

        //      レベルがMAXレベルだったら
        if (NextEnhancementLevel >= StaticGameVarbs.EnhancedItem.MaxLevel)
        {
            // At the cap, NowTotalExp is set equal to TargetExp so the exp bar reads as full.
            StaticGameVarbs.EnhancedItem.NowTotalExp = StaticGameVarbs.EnhancedItem.TargetExp;
        }
        Console.LogWarning(string.Format("NOW_EXP={0}, TARGET_EXP={1}, TARGET_Lv.{2}",
                                          NowTotalExp,
                                         StaticGameVarbs.EnhancedItem.TargetExp,
                                         NextEnhancementLevel
                                        )
                          );


        //強化の成長式
        //レベルが上がっていたら
        if (StaticGameVarbs.EnhancedItem.Level > StaticGameVarbs.SelectItem.Level)
        {
            // Stats are regrown only when the simulated level is above the base item's level;
            // otherwise attack, defense and HP keep their values.
            float mainEnhanceParam;
            float hpEnhanceParam;

            //強化パラメーターを作成
            EnhancementMaster.GrowthFormulaCalc(StaticGameVarbs.EnhancedItem, out mainEnhanceParam, out hpEnhanceParam);

            // Weapons get only the main value as attack; any other type is treated as a costume
            // and gets defense from the main value and HP from the HP value, both rounded to whole
            // numbers.
            if (StaticGameVarbs.EnhancedItem.Type == ItemType.Weapon)
            {
                //ATKの成長
                StaticGameVarbs.EnhancedItem.Weapon.NowAttack = Mathf.RoundToInt(mainEnhanceParam);
            }
            else
            {
                //防御力
                StaticGameVarbs.EnhancedItem.Costume.NowDefense = Mathf.RoundToInt(mainEnhanceParam);
                //HPの成長
                StaticGameVarbs.EnhancedItem.Costume.NowHp = Mathf.RoundToInt(hpEnhanceParam);
            }
            Console.LogWarning(string.Format("mainEnhanceParam={0} hpEnhanceParam={1}", Mathf.RoundToInt(mainEnhanceParam), Mathf.RoundToInt(hpEnhanceParam)));
        }

        Console.LogWarning(
            string.Format(
                "AddTotalExp={0} => Lv.{1} GoldCost={2} [Grade]={3} >>> {4}",
                StaticGameVarbs.EnhancedItem.ResultReinforceExp,
                StaticGameVarbs.EnhancedItem.Level,
                StaticGameVarbs.EnhancedItem.EnhancementTotalCost,
                StaticGameVarbs.SelectItem.Grade,
                StaticGameVarbs.EnhancedItem.Grade
                )
            );
    }

    /// <summary>
    /// Plays a sound effect by ID through the SoundManager from Toolbox.
    /// </summary>
    private void PlaySe(string seId)
    {
        SoundMgr.PlaySe(seId);
    }

    /// <summary>
    /// Looked up through Toolbox on every access, not cached.
    /// </summary>
    private SoundManager SoundMgr
    {
        get { return Toolbox.Get<SoundManager>(); }
    }

	#endregion
}
