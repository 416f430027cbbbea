/*
 * Runs the shop screen on top of the screen base lifecycle. OnCreate finds the scene and the UI
 * anchors and starts the sound bank downloads. OnInitialize waits for those banks and an icon
 * cache pass, then wires every button and popup. A purchase moves through a chain of popups
 * (ruby-or-gold choice, shortage check, final confirmation) to ConnectPurchase, which passes
 * currency and id to the scene through StaticGameVarbs. Filter and sort settings also live in
 * StaticGameVarbs and drive a pooled lineup grid, while m_isPurchaseWithPickup switches the shared
 * popups between a single item and the rotating pickup banner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;
using UnityEngine;

public class ScreenShop : GarbezaScreenBase
{
    /// <summary>
    /// The values are advanced with ++ in OnInitialize, so their order Init, Loading, Completed
    /// must stay as it is.
    /// </summary>
    protected enum LoadProcess
    {
        Init,
        Loading,
        Completed
    }

    /// <summary>
    /// ReloadCache sets Loading and its callback sets LoadFinish; OnUpdate then walks Wait and
    /// Completed, one step per update.
    /// </summary>
    private enum ReloadProcess
    {
        Loading,
        LoadFinish,
        Wait,
        Completed,

        NumOfProcess
    }

    /// <summary>
    /// Prefab path used for each banner that ReInitializeBannaer creates.
    /// </summary>
    private const string BannerPrefabFilePath = "2D/Parts/Shop/ShopBanner";

    /// <summary>
    /// Common bank requested first in InitializeSound and released in ReleaseSound.
    /// </summary>
    private const string SoundBankName = "se_sys_home";

    private SceneShop m_scene;

    /// <summary>
    /// Start of the period that ElapsedSec measures; reset in OnCreate and after each successful
    /// purchase.
    /// </summary>
    private DateTime m_startTime = DateTime.Now;
    /// <summary>
    /// Rounds the seconds since m_startTime to an int. Convert.ToInt32 on a double rounds to
    /// nearest with ties to even, so 2.5 s gives 2 and 3.5 s gives 4. Offer LeftTime values are
    /// compared against this to decide whether an offer has run out.
    /// </summary>
    private int ElapsedSec { get { return Convert.ToInt32((DateTime.Now - m_startTime).TotalSeconds); } }

    /// <summary>
    /// These properties look up their service from Toolbox on every access instead of caching it.
    /// </summary>
    private MessageBoxManager MessageBox { get { return Toolbox.Get<MessageBoxManager>(); } }
    private GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }
    private ModelCreator Creator { get { return Toolbox.Get<ModelCreator>(); } }
    private RubyPurchaseManager RubyPurchaseMgr { get { return Toolbox.Get<RubyPurchaseManager>(); } }
    private SoundManager SoundMgr { get { return Toolbox.Get<SoundManager>(); } }

    /// <summary>
    /// Root under the GUI layer anchor, searched for the header, lineup, sort, filter and banner
    /// parts.
    /// </summary>
    private GameObject m_goGUIScaler = null;

    /// <summary>
    /// Root under the FrontGUI layer anchor, searched for the shields, popups and the item detail
    /// point.
    /// </summary>
    private GameObject m_goFrontScaler = null;

    private GarbezaUIButton m_backButton = null;

    private CommonHomeUI m_homeButton = null;

    private GarbezaUIButton m_toGachaButton = null;

    /// <summary>
    /// Backdrop shield raised while a popup is open; clicking it closes the pickup detail window
    /// when that is open.
    /// </summary>
    private InputShieldUI m_shield = null;

    /// <summary>
    /// Input blocker raised during popup open and close animations and lowered in their completion
    /// callbacks.
    /// </summary>
    private InputShieldUI m_frontShield = null;

    private GameObject m_goPopupParent = null;

    private ShopSelectRubyOrGold m_selectRubyOrGold = null;

    private ShopRubyShortage m_rubyShortage = null;

    private ShopRubyShortage m_pickupRubyShortage = null;

    private ShopGoldShortage m_goldShortage = null;

    private ShopFinalConfirm m_finalConfirm = null;

    private ShopFinalConfirm m_pickupFinalConfirm = null;

    private GarbezaUIButton m_sortButton = null;

    private GarbezaUIButton m_filterButton = null;

    private ShopFilter m_filter = null;

    private ShopSort m_easySort = null;

    private ShopSort m_detailSort = null;

    /// <summary>
    /// Filter, sort and order of the last lineup build; ReInitializeLineupList compares them with
    /// StaticGameVarbs to skip rebuilds when nothing changed.
    /// </summary>
    private FilterCategory m_currentFilter = FilterCategory.None;

    private SortCategory m_currentSort = SortCategory.None;

    private ListOrder m_currentSortOrder = ListOrder.None;

    private UIScrollView m_lineupScrollView = null;

    private UIGrid m_lineupGrid = null;

    /// <summary>
    /// Pool of lineup cells: new cells are created on demand, and surplus cells are hidden rather
    /// than destroyed when the list shrinks.
    /// </summary>
    private List<ShopLineupUI> m_lineupList = new List<ShopLineupUI>();

    /// <summary>
    /// Item being bought in a single-item purchase; set by CheckPurchaseLineup and read by the
    /// selection, shortage and confirmation steps and by ConnectPurchase.
    /// </summary>
    private ShopLineupData m_currentLineup = null;

    /// <summary>
    /// Filler cell added to the grid when the item count is odd; created once, then moved and shown
    /// or hidden.
    /// </summary>
    private BoxCollider m_lineupCellCollider = null;

    private GameObject m_goBannerParent = null;

    private List<ShopBannerUI> m_bannerList = new List<ShopBannerUI>();

    /// <summary>
    /// Index of the shown pickup, used for both StaticGameVarbs.ShopData.PickupList and
    /// m_bannerList, which hold entries in the same order.
    /// </summary>
    private int m_currentPickupIndex = 0;

    private GarbezaUIButton m_bannerLeftButton = null;

    private GarbezaUIButton m_bannerRightButton = null;

    private GarbezaUIButton m_purchaseButton = null;

    private GarbezaUIButton m_detailButton = null;

    private GarbezaUIText m_timeLeftText = null;

    private CountDownTimer m_timeLeftTimer = null;

    private ShopPickupDetailUI m_pickupDetail = null;

    /// <summary>
    /// Pickup at m_currentPickupIndex, used by the pickup purchase chain and the countdown.
    /// </summary>
    private ShopPickupData m_currentPickup = null;

    private GameObject m_goLineupDetailPoint = null;

    /// <summary>
    /// Non-null exactly while an item detail window exists; OpenLineupDetail refuses to open
    /// another while it is set.
    /// </summary>
    private ItemDetailBaseUI m_lineupDetail = null;

    /// <summary>
    /// Currency of the purchase in progress, read by FinalConfirm and ConnectPurchase.
    /// </summary>
    private bool m_isPurchaseWithGold = false;

    /// <summary>
    /// True for a pickup set purchase and false for a single lineup item; the shared popups and
    /// ConnectPurchase pick their data from this.
    /// </summary>
    private bool m_isPurchaseWithPickup = false;

    /// <summary>
    /// Set by the exit voice's completion callback; OnTerminate cannot finish until then.
    /// </summary>
    private bool m_isExitVoiceFinish = false;

    private LoadProcess m_LoadProcess = LoadProcess.Init;

    private ReloadProcess m_reloadProcess = ReloadProcess.Completed;

    /// <summary>
    /// Set once every bank download started by InitializeSound has reported back; OnInitialize does
    /// nothing until it is true.
    /// </summary>
    private bool m_isBankDownloadFinish = false;

    /// <summary>
    /// Entry and exit voice bank names, both built for the same randomly chosen character.
    /// </summary>
    private string m_inVoiceBank = string.Empty;

    /// <summary>
    /// Purchase voice banks, one per character, split by the character model's gender.
    /// </summary>
    private List<string> m_purchaseFinishMaleVoiceBankList = new List<string>();

    private List<string> m_purchaseFinishFemaleVoiceBankList = new List<string>();

    private string m_exitVoiceBank = string.Empty;

    /// <summary>
    /// Resets the load state and the elapsed clock, resolves the current scene as SceneShop and
    /// finds the GUI and FrontGUI anchors that later lookups search under.
    /// </summary>
    protected override void OnCreate()
    {
        m_LoadProcess = LoadProcess.Init;
        m_startTime = DateTime.Now;

        // カレントシーンの取得.
        m_scene = Toolbox.Get<SceneManager>().CurrentScene as SceneShop;
        if (m_scene == null)
        {
            Console.LogError("Not CurrentScene SceneShop");
            return;
        }

        // キャンバスの取得
        GameObject guiCanvas = ScreenManager.GetPanel(GarbezaScreenManager.Layer.GUI);
        GameObject frontGuiCanvas = ScreenManager.GetPanel(GarbezaScreenManager.Layer.FrontGUI);
        // アンカーの取得.
        if (!Utility.FindChildNullCheck(guiCanvas.transform, "AnchorShop/" + GameConst.FILE_DEF_PATH, out m_goGUIScaler)
            || !Utility.FindChildNullCheck(frontGuiCanvas.transform, "AnchorShopFront/" + GameConst.FILE_DEF_PATH, out m_goFrontScaler))
        {
            return;
        }

        // InitializeSound runs only when the scene and both anchors were found; otherwise
        // m_isBankDownloadFinish stays false and OnInitialize never completes.
        InitializeSound();
    }

    /// <summary>
    /// Returns false until the bank downloads and the icon cache pass are both done.
    /// </summary>
    protected override bool OnInitialize()
    {
        if (!m_isBankDownloadFinish)
        {
            return false;
        }
        switch (m_LoadProcess)
        {
            case LoadProcess.Init:

                // Moving to Loading before the asynchronous call makes later calls fall through
                // the switch and wait, so the cache pass starts only once.
                m_LoadProcess++;

                IconCacheLoader.CreateOrderList(Enumerable.ToArray<string>(StaticGameVarbs.ItemBundleNameList.Keys),
                    () =>
                    {
                        // InitializeFrontGUI must run first: it finds m_goPopupParent, which
                        // InitializeSortFilter searches for the menus, and the shields used by
                        // every later callback. InitializeSortFilter then resets the filter and
                        // sort globals before InitializeLineupList reads them.
                        InitializeFrontGUI();
                        InitializeSortFilter();
                        InitializeHeader();
                        InitializePickup();
                        InitializeLineupList();

                        // The screen fade resumes only after everything is built; OnStart waits
                        // for this fade to end.
                        ScreenMaskFade.FadeResume(FadeType.NoneSelected);

                        // Reaching Completed lets the next OnInitialize call return true.
                        m_LoadProcess++;
                    }
                );
                break;

            case LoadProcess.Completed:
                break;
        }
        return (m_LoadProcess == LoadProcess.Completed) ? true : false;
    }

    protected override bool OnStart()
    {
        if (ScreenMaskFade.IsFading())
        {
            return false;
        }

        // The entry voice plays once the fade has finished.
        PlayVoice(m_inVoiceBank, null);

        return true;
    }

    protected override void OnUpdate()
    {
        // Reload steps run only while a reload is in progress.
        if (m_reloadProcess != ReloadProcess.Completed)
        {
            ReloadState();
        }
    }

    protected override bool OnStop()
    {
        // Starts the exit voice and returns at once; OnTerminate keeps returning false until this
        // callback sets the flag.
        PlayVoice(m_exitVoiceBank, () =>
        {
            m_isExitVoiceFinish = true;
        });
        return true;
    }

    protected override bool OnTerminate()
    {
        if (!m_isExitVoiceFinish)
        {
            return false;
        }

        // Banks are released only after the exit voice has finished.
        ReleaseSound();
        return true;
    }

    /// <summary>
    /// On success, plays a sound and a purchase voice, restarts the elapsed clock and shows a
    /// result message whose button starts ReloadCache. A failure result takes no action here.
    /// </summary>
    public void FinishConnectPurchase(bool isSuccess)
    {
        if (isSuccess)
        {
            PlaySe("Play_se_0104");

            string voiceBankName = string.Empty;
            // A voice matching the bought costume's gender is chosen only for single costume
            // purchases; pickups and other items draw from both lists.
            if (!m_isPurchaseWithPickup && StaticGameVarbs.ShopBuyFinishInfo.SingleProductData.Type == ItemType.Costume)
            {
                if (ModelStaticData.GetGenderType(StaticGameVarbs.ShopBuyFinishInfo.SingleProductData.Costume.ModelId) == GenderType.Male)
                {
                    // UnityEngine.Random.Range with int arguments excludes the maximum, so with
                    // three male banks the index is 0, 1 or 2.
                    int voiceIndex = UnityEngine.Random.Range(0, m_purchaseFinishMaleVoiceBankList.Count);
                    voiceBankName = m_purchaseFinishMaleVoiceBankList[voiceIndex];
                }
                else
                {
                    int voiceIndex = UnityEngine.Random.Range(0, m_purchaseFinishFemaleVoiceBankList.Count);
                    voiceBankName = m_purchaseFinishFemaleVoiceBankList[voiceIndex];
                }
            }
            else
            {
                // Both lists are treated as one: with 3 male and 2 female banks the total is 5,
                // and index 3 falls past the male list and picks female entry 3 - 3 = 0.
                int totalVoiceCount = m_purchaseFinishMaleVoiceBankList.Count + m_purchaseFinishFemaleVoiceBankList.Count;
                int voiceIndex = UnityEngine.Random.Range(0, totalVoiceCount);
                if (voiceIndex < m_purchaseFinishMaleVoiceBankList.Count)
                {
                    voiceBankName = m_purchaseFinishMaleVoiceBankList[voiceIndex];
                }
                else
                {
                    voiceBankName = m_purchaseFinishFemaleVoiceBankList[voiceIndex - m_purchaseFinishMaleVoiceBankList.Count];
                }
            }
            PlayVoice(voiceBankName, null);

            // Later LeftTime checks now measure from this purchase instead of from screen
            // creation.
            m_startTime = DateTime.Now;

            MessageBoxManager.MsgData msgData = new MessageBoxManager.MsgData();
            msgData.TitleText = SystemText.GetText("txt_shop_0036");

            // The same text template receives either the pickup name or the single product's name.
            if (m_isPurchaseWithPickup)
            {
                msgData.Text = string.Format(SystemText.GetText("txt_shop_0037"), StaticGameVarbs.ShopBuyFinishInfo.PickupProductData.PickUpName);
            }
            else
            {
                msgData.Text = string.Format(SystemText.GetText("txt_shop_0037"), StaticGameVarbs.ShopBuyFinishInfo.SingleProductData.Name);
            }

            msgData.BtnActs = new MessageBoxManager.BtnActData[1];
            msgData.BtnActs[0] = new MessageBoxManager.BtnActData();
            msgData.BtnActs[0].BtnName = SystemText.GetText("txt_sys_0001");
            // The lineup and banners are rebuilt only when the player confirms the result message.
            msgData.BtnActs[0].Act = () =>
            {
                ReloadCache();
            };

            MessageBox.SetActive(msgData, true, null);
        }
        else
        {
            // 購入失敗
        }
    }

    /// <summary>
    /// Finds each popup under the FrontGUI anchor and binds its buttons; any failed lookup returns
    /// early and leaves the remaining windows unbound. Most handlers follow one pattern: raise
    /// m_frontShield, close the popup, and in the close callback lower both shields before moving
    /// on to the next step of the purchase chain.
    /// </summary>
    private void InitializeFrontGUI()
    {
        if (!Utility.FindChildAndComponentNullCheck<InputShieldUI>(m_goFrontScaler, "Shield", out m_shield)
            || !Utility.FindChildAndComponentNullCheck<InputShieldUI>(m_goFrontScaler, "FrontShield", out m_frontShield))
        {
            return;
        }
        m_shield.SetEnable(false, false);
        // Backdrop clicks act only while the pickup detail window is open, closing it and playing
        // a sound; at other times the click does nothing here.
        m_shield.InputParts.ClickCallback = (InputPartsUI input) =>
        {
            if (m_pickupDetail.OpenClose.IsOpen)
            {
                m_frontShield.SetEnable(true, false);
                m_pickupDetail.Close(() =>
                {
                    m_shield.SetEnable(false);
                    m_frontShield.SetEnable(false);
                });
                PlaySe("Play_se_0002");
            }
        };

        m_frontShield.SetEnable(false);

        if (!Utility.FindChildAndComponentNullCheck<ShopPickupDetailUI>(m_goFrontScaler, "WindowAll", out m_pickupDetail))
        {
            return;
        }
        // Buying from the pickup detail closes the window first and starts the pickup purchase
        // check from the close callback.
        m_pickupDetail.PurchaseButton.FinishCallback = (GarbezaUIButton button) =>
        {
            m_frontShield.SetEnable(true, false);
            m_pickupDetail.Close(() =>
            {
                m_shield.SetEnable(false);
                m_frontShield.SetEnable(false);
                CheckPurchasePickup();
            });
        };
        Utility.DisableMultipleInput(m_pickupDetail.PurchaseButton);
        m_pickupDetail.BackButton.FinishCallback = (GarbezaUIButton butoon) =>
        {
            m_frontShield.SetEnable(true, false);
            m_pickupDetail.Close(() =>
            {
                m_shield.SetEnable(false, false);
                m_frontShield.SetEnable(false);
            });
        };
        Utility.DisableMultipleInput(m_pickupDetail.BackButton);
        // A long tap on an icon inside the pickup detail opens the item detail without a buy
        // button, so it only displays the item.
        m_pickupDetail.IconLongTapCallback = (ShopLineupData lineup) =>
        {
            OpenLineupDetail(lineup, false);
        };

        if (!Utility.FindChildNullCheck(m_goFrontScaler.transform, "PopupAll", out m_goPopupParent))
        {
            return;
        }

        if (!Utility.FindChildAndComponentNullCheck<ShopSelectRubyOrGold>(m_goPopupParent, "RubyOrGoldSelectAll", out m_selectRubyOrGold))
        {
            return;
        }
        // Cancel just closes the choice; the current purchase data stays set but no further step
        // runs.
        m_selectRubyOrGold.CancelButton.FinishCallback = (GarbezaUIButton button) =>
        {
            m_frontShield.SetEnable(true, false);
            m_selectRubyOrGold.Close(() =>
            {
                m_shield.SetEnable(false);
                m_frontShield.SetEnable(false);
            });
        };
        Utility.DisableMultipleInput(m_selectRubyOrGold.CancelButton);
        // Choosing ruby clears m_isPurchaseWithGold and runs the ruby shortage check, with the
        // pickup overload for a pickup set and the current lineup otherwise.
        m_selectRubyOrGold.RubyButton.FinishCallback = (GarbezaUIButton button) =>
        {
            m_frontShield.SetEnable(true, false);
            m_selectRubyOrGold.Close(() =>
            {
                m_shield.SetEnable(false);
                m_frontShield.SetEnable(false);
                m_isPurchaseWithGold = false;
                if (m_isPurchaseWithPickup)
                {
                    CheckShortageRuby();
                }
                else
                {
                    CheckShortageRuby(m_currentLineup);
                }
            });
        };
        Utility.DisableMultipleInput(m_selectRubyOrGold.RubyButton);
        // Gold always continues with m_currentLineup; in this class the choice popup is opened
        // only from CheckPurchaseLineup.
        m_selectRubyOrGold.GoldButton.FinishCallback = (GarbezaUIButton button) =>
        {
            m_frontShield.SetEnable(true, false);
            m_selectRubyOrGold.Close(() =>
            {
                m_shield.SetEnable(false);
                m_frontShield.SetEnable(false);
                m_isPurchaseWithGold = true;
                CheckShortageGold(m_currentLineup);
            });
        };
        Utility.DisableMultipleInput(m_selectRubyOrGold.GoldButton);
        if (!Utility.FindChildAndComponentNullCheck<ShopRubyShortage>(m_goPopupParent, "RubyShortageAll", out m_rubyShortage)
            || !Utility.FindChildAndComponentNullCheck<ShopRubyShortage>(m_goPopupParent, "PickupRubyShortageAll", out m_pickupRubyShortage))
        {
            return;
        }
        // The normal and pickup shortage windows get the same handlers; only the data they are
        // later initialized with differs.
        InitializeRubyShortageWindow(m_rubyShortage);
        InitializeRubyShortageWindow(m_pickupRubyShortage);

        if (!Utility.FindChildAndComponentNullCheck<ShopGoldShortage>(m_goPopupParent, "GoldShortageAll", out m_goldShortage))
        {
            return;
        }
        InitializeGoldShortageWindow(m_goldShortage);

        if (!Utility.FindChildAndComponentNullCheck<ShopFinalConfirm>(m_goPopupParent, "FinalConfirmAll", out m_finalConfirm)
            || !Utility.FindChildAndComponentNullCheck<ShopFinalConfirm>(m_goPopupParent, "PickupFinalConfirmAll", out m_pickupFinalConfirm))
        {
            return;
        }
        InitializeFinalConfirmWindow(m_finalConfirm);
        // Both confirmation windows share the same handlers, so ConnectPurchase decides from
        // m_isPurchaseWithPickup which offer is bought.
        InitializeFinalConfirmWindow(m_pickupFinalConfirm);

        // The item detail point is where OpenLineupDetail creates its windows, and its z position
        // is passed to them.
        if (!Utility.FindChildNullCheck(m_goFrontScaler.transform, "ItemDetailPoint", out m_goLineupDetailPoint))
        {
            return;
        }
    }

    /// <summary>
    /// Binds one ruby shortage popup; ui is captured separately for each call, so the same method
    /// serves both shortage windows.
    /// </summary>
    private void InitializeRubyShortageWindow(ShopRubyShortage ui)
    {
        ui.PurchaseButton.FinishCallback = (GarbezaUIButton button) =>
        {
            m_frontShield.SetEnable(true, false);
            ui.Close(() =>
            {
                m_shield.SetEnable(false);
                m_frontShield.SetEnable(false);
                // The ruby store opens from the close callback, after both shields are lowered;
                // when the store hides, the shortage check runs again.
                OpenRubyPurchase();
            });
        };
        Utility.DisableMultipleInput(ui.PurchaseButton);
        ui.CancelButton.FinishCallback = (GarbezaUIButton button) =>
        {
            m_frontShield.SetEnable(true, false);
            ui.Close(() =>
            {
                m_shield.SetEnable(false);
                m_frontShield.SetEnable(false);
            });
        };
        Utility.DisableMultipleInput(ui.CancelButton);
    }

    /// <summary>
    /// The gold shortage popup only informs: OK closes it and the purchase ends.
    /// </summary>
    private void InitializeGoldShortageWindow(ShopGoldShortage ui)
    {
        ui.OKButton.FinishCallback = (GarbezaUIButton button) =>
        {
            m_frontShield.SetEnable(true, false);
            ui.Close(() =>
            {
                m_shield.SetEnable(false);
                m_frontShield.SetEnable(false);
            });
        };
        Utility.DisableMultipleInput(ui.OKButton);
    }

    /// <summary>
    /// Binds one final confirmation popup; ConnectPurchase runs only after the popup has finished
    /// closing.
    /// </summary>
    private void InitializeFinalConfirmWindow(ShopFinalConfirm ui)
    {
        // Screen-wide event receiving is off from the click until the finish callback turns it
        // back on, so no other input is handled in between.
        ui.PurchaseButton.ClickCallback = (GarbezaUIButton button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };
        ui.PurchaseButton.FinishCallback = (GarbezaUIButton button) =>
        {
            ScreenManager.SetEventReceiver(true);
            m_frontShield.SetEnable(true, false);
            ui.Close(() =>
            {
                m_shield.SetEnable(false);
                m_frontShield.SetEnable(false);
                ConnectPurchase();
            });
        };
        ui.BackButton.FinishCallback = (GarbezaUIButton button) =>
        {
            m_frontShield.SetEnable(true, false);
            ui.Close(() =>
            {
                m_shield.SetEnable(false);
                m_frontShield.SetEnable(false);
            });
        };
        Utility.DisableMultipleInput(ui.BackButton);

    }

    /// <summary>
    /// Binds the back and gacha buttons to scene changes and prepares the shared user data anchor
    /// on the FrontGUI layer.
    /// </summary>
    private void InitializeHeader()
    {
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goGUIScaler, "BackAll/UIButton_Back", out m_backButton)
            || !Utility.FindChildAndComponentNullCheck<CommonHomeUI>(m_goGUIScaler, "TitleAll/GlobalMenuButtonAll", out m_homeButton))
        {
            return;
        }

        m_backButton.FinishCallback = (GarbezaUIButton button) =>
        {
            m_scene.BackScene();
        };
        Utility.DisableMultipleInput(m_backButton);

        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goGUIScaler, "toGacha", out m_toGachaButton))
        {
            return;
        }
        Utility.DisableMultipleInput(m_toGachaButton);
        // += adds to whatever FinishCallback already holds instead of replacing it, as the other
        // bindings in this class do.
        m_toGachaButton.FinishCallback += targetButton =>
        {
            m_scene.SendGachaSceneChange();
        };

        // The anchor is created from its prefab and registered with the screen manager only when
        // the FrontGUI layer has none yet; otherwise the existing one is fetched and reactivated.
        GameObject goGlobalMenuUserStateAnchor = ScreenManager.GetGameObject(GarbezaScreenManager.Layer.FrontGUI, "AnchorUserData");
        if (goGlobalMenuUserStateAnchor == null)
        {
            goGlobalMenuUserStateAnchor = GarbezaUIUtility.CreateGameObject(
                    "AnchorUserData",
                    ScreenManager.GetPanel(GarbezaScreenManager.Layer.FrontGUI),
                    "2D/Parts/Common/AnchorUserData");
            ScreenManager.AddObject(GarbezaScreenManager.Layer.FrontGUI, goGlobalMenuUserStateAnchor, false);
        }
        else
        {
            goGlobalMenuUserStateAnchor = ScreenManager.GetGameObject("AnchorUserData");
            goGlobalMenuUserStateAnchor.SetActive(true);
        }

        GameObject goSelect;
        // The UserAll part of that anchor is hidden while this screen is up.
        string path = GameConst.FILE_DEF_PATH + "/" + "UserAll";
        if (Utility.FindChildNullCheck(goGlobalMenuUserStateAnchor.transform, path, out goSelect))
        {
            goSelect.SetActive(false);
        }
    }

    /// <summary>
    /// Counts bank downloads: counter rises before each DownloadBank call, each completion lowers
    /// it, and the flag turns true when it reaches zero. With three characters the count reaches 6:
    /// the common bank, the entry and exit voices, and one purchase bank per character.
    /// </summary>
    private void InitializeSound()
    {
        m_isBankDownloadFinish = false;
        int counter = 0;
        Action finishCallback = () =>
        {
            counter--;
            if (counter <= 0)
            {
                m_isBankDownloadFinish = true;
            }
        };

        counter++;
        SoundMgr.DownloadBank(SoundBankName, finishCallback);

        List<CharaStatusData> charaList = StaticGameVarbs.CharacterList;
        // Without characters only the common bank is requested, and the voice bank names and lists
        // stay empty.
        if (charaList == null)
        {
            Console.LogError("StaticGameVarbs.CharacterList null");
            return;
        }
        if (charaList.Count == 0)
        {
            Console.LogError("StaticGameVarbs.CharacterList 0");
            return;
        }
        // One random character supplies both the entry and the exit voice, so they always come
        // from the same character.
        int charaIndex = UnityEngine.Random.Range(0, charaList.Count);
        // Random.Range(1, 4) yields 1, 2 or 3 as the entry voice id; the exit voice uses id 5 and
        // the purchase voices id 4.
        int inVoiceId = UnityEngine.Random.Range(1, 4);
        m_inVoiceBank = GetVoiceBankName(charaList[charaIndex].Chara, inVoiceId);
        counter++;
        SoundMgr.DownloadBank(m_inVoiceBank, finishCallback);

        m_exitVoiceBank = GetVoiceBankName(charaList[charaIndex].Chara, 5);
        counter++;
        SoundMgr.DownloadBank(m_exitVoiceBank, finishCallback);

        // Every character gets a purchase voice bank, filed into the male or female list by model
        // gender for FinishConnectPurchase to pick from.
        for (int i = 0; i < charaList.Count; i++)
        {
            string bankName = GetVoiceBankName(charaList[i].Chara, 4);

            if (ModelStaticData.GetGenderType(charaList[i].Chara.ModelId) == GenderType.Male)
            {
                m_purchaseFinishMaleVoiceBankList.Add(bankName);
            }
            else
            {
                m_purchaseFinishFemaleVoiceBankList.Add(bankName);
            }

            counter++;
            SoundMgr.DownloadBank(bankName, finishCallback);
        }
    }

    /// <summary>
    /// Builds a bank name from the model's gender string, age number and a three-digit voice id.
    /// Ids are clamped to 1..5, so 0 becomes 1 and 7 becomes 5, and id 4 formats as sh004.
    /// </summary>
    private string GetVoiceBankName(CharacterData character, int voiceId)
    {
        voiceId = Mathf.Clamp(voiceId, 1, 5);
        string genderString = ModelStaticData.GetGenderString(character.ModelId);
        string ageString = Creator.GetAgeCharaNumber(character.ModelId);
        return string.Format("cha_{0}_{1}_sh{2:D3}", genderString, ageString, voiceId);
    }

    /// <summary>
    /// Releases the same set of banks that InitializeSound requested.
    /// </summary>
    private void ReleaseSound()
    {
        SoundMgr.ReleaseBank(SoundBankName);
        SoundMgr.ReleaseBank(m_inVoiceBank);
        SoundMgr.ReleaseBank(m_exitVoiceBank);
        for (int i = 0; i < m_purchaseFinishMaleVoiceBankList.Count; i++)
        {
            SoundMgr.ReleaseBank(m_purchaseFinishMaleVoiceBankList[i]);
        }
        for (int i = 0; i < m_purchaseFinishFemaleVoiceBankList.Count; i++)
        {
            SoundMgr.ReleaseBank(m_purchaseFinishFemaleVoiceBankList[i]);
        }
    }

    /// <summary>
    /// アイテム詳細画面を開く.
    /// </summary>
    /// <param name="lineup">アイテム情報.</param>
    /// <param name="isPurchaseButton">購入ボタン表示.</param>
    /// <param name="purchaseButtonClickCallback">購入ボタン押した時のコールバック関数.</param>
    private void OpenLineupDetail(ShopLineupData lineup, bool isPurchaseButton, Action purchaseButtonClickCallback = null)
    {

        // Builds a costume or weapon detail window at the detail point and opens it; with
        // isPurchaseButton it shows cancel and buy buttons, otherwise a single close button.
        if (lineup == null)
        {
            //エラー
            Console.LogError("ShopLineupData null");
            return;
        }

        // m_lineupDetail is cleared only by CloseLineupDetail after the window is destroyed, so a
        // tap during that time is ignored.
        if (m_lineupDetail != null)
        {
            Console.Log("Cancel Multi-tap");
            return;
        }

        ItemData itemData = new ItemData(lineup);
        // データ不整合対応：カタログにあって所持していないBaseEnhanceアイテムのアイテム詳細画面を開くと、LvMax/BaseParameterで表示
        if (itemData.IsBaseEnhance)
        {
            // The item is forced to its maximum level, and its experience total is taken from
            // GetTargetExp for that level.
            itemData.Level = itemData.MaxLevel;
            itemData.NowTotalExp = EnhancementMaster.GetTargetExp(ref itemData, itemData.Level);
        }

        // The item count is shown only when the window has no buy button.
        bool isDispItemCount = (isPurchaseButton) ? false : true;

        // The anchor's z position is truncated to an int and handed to the detail UI.
        int GoLinuDetailPointPosZ = (int)m_goLineupDetailPoint.transform.localPosition.z;
        switch (itemData.Type)
        {
            // Only costume and weapon windows exist; any other type logs and returns before
            // m_lineupDetail is used, so no window opens.
            default:
                Console.LogError(string.Format("Illegal ItemData Type = {0} Id = {1}", lineup.Type, lineup.Id));
                return;
            case ItemType.Costume:
                // データ不整合対応：カタログにあって所持していないBaseEnhanceアイテムのアイテム詳細画面を開くと、LvMax/BaseParameterで表示
                if (itemData.IsBaseEnhance)
                {
                    itemData.Costume.NowDefense = itemData.Costume.MaxDefense;
                    itemData.Costume.NowHp = itemData.Costume.MaxHp;
                }
                ItemCostumeDetailUI costumeUI = ItemCostumeDetailUI.Create(m_goLineupDetailPoint, "ItemCostumeDetailUI");
                costumeUI.Initialize(itemData, isDispItemCount, GoLinuDetailPointPosZ);
                m_lineupDetail = costumeUI;
                break;
            case ItemType.Weapon:
                // データ不整合対応：カタログにあって所持していないBaseEnhanceアイテムのアイテム詳細画面を開くと、LvMax/BaseParameterで表示
                if (itemData.IsBaseEnhance)
                {
                    itemData.Weapon.NowAttack = itemData.Weapon.MaxAttack;
                }
                ItemWeaponDetailUI weaponUI = ItemWeaponDetailUI.Create(m_goLineupDetailPoint, "ItemWeaponDetailUI");
                weaponUI.Initialize(itemData, isDispItemCount, GoLinuDetailPointPosZ);
                m_lineupDetail = weaponUI;
                break;
        }
        m_lineupDetail.Title.SystemID = "txt_shop_0012";
        m_lineupDetail.Explain.SystemID = "txt_shop_0007";
        m_lineupDetail.SetLockButtonVisible(false);
        m_lineupDetail.SetEvoButtonVisible(true);

        // Tapping outside the window closes it with a sound, the same as the close buttons.
        m_lineupDetail.ShieldClickCallback = () =>
        {
            CloseLineupDetail();
            PlaySe("Play_se_0002");
        };

        if (isPurchaseButton)
        {
            m_lineupDetail.LeftButton.SystemID = "txt_sys_0016";
            m_lineupDetail.LeftButton.SpriteName = GameConst.NO_BTN_NAME;
            m_lineupDetail.LeftButton.FinishCallback = (GarbezaUIButton button) =>
            {
                CloseLineupDetail();
            };
            Utility.DisableMultipleInput(m_lineupDetail.LeftButton);

            m_lineupDetail.RightButton.SystemID = "txt_shop_0013";
            m_lineupDetail.RightButton.SpriteName = GameConst.YES_BTN_NAME;
            // The buy button does not close the window itself; the lineup long tap passes a
            // callback that closes it and then starts the purchase check in the close callback.
            m_lineupDetail.RightButton.FinishCallback = (GarbezaUIButton button) =>
            {
                if (purchaseButtonClickCallback != null)
                {
                    purchaseButtonClickCallback();
                }
            };
            Utility.DisableMultipleInput(m_lineupDetail.RightButton);
        }
        else
        {
            m_lineupDetail.CenterButton.SystemID = "txt_sys_0001";
            m_lineupDetail.CenterButton.SpriteName = GameConst.YES_BTN_NAME;
            m_lineupDetail.CenterButton.FinishCallback = (GarbezaUIButton button) =>
            {
                // Taps while the window is still opening or closing are ignored.
                if (m_lineupDetail.NowPopupState != ItemDetailBaseUI.PopupState.Open)
                {
                    return;
                }
                CloseLineupDetail();
            };
            Utility.DisableMultipleInput(m_lineupDetail.CenterButton);
        }
        m_lineupDetail.Open();
    }

    /// <summary>
    /// アイテム詳細画面を閉じる.
    /// </summary>
    /// <param name="finishCallback">終了時コールバック.</param>
    private void CloseLineupDetail(Action finishCallback = null)
    {
        // The window is destroyed and the field cleared only after the close animation;
        // finishCallback runs last, when OpenLineupDetail already accepts a new open.
        m_lineupDetail.Close(() =>
        {
            Destroy(m_lineupDetail.gameObject);
            m_lineupDetail = null;

            if (finishCallback != null)
            {
                finishCallback();
            }
        });
    }

    // 確認ポップアップを開く
    // アイテム詳細画面 ⇒ 確認ポップアップ　
    private void FinalConfirm()
    {
        // CheckCarryItemOver is given the FrontGUI layer; when it returns true, no confirmation
        // opens and the purchase stops here.
        if (StaticGameVarbs.CheckCarryItemOver(GarbezaScreenManager.Layer.FrontGUI))
        {
            return;
        }

        // m_shield stays up behind the confirmation, while m_frontShield blocks input only until
        // the open animation completes.
        m_shield.SetEnable(true);
        m_frontShield.SetEnable(true, false);

        if (m_isPurchaseWithPickup)
        {
            m_pickupFinalConfirm.Initialize(m_currentPickup, m_isPurchaseWithGold);
            m_pickupFinalConfirm.Open(() =>
            {
                m_frontShield.SetEnable(false);
            });
        }
        else
        {
            m_finalConfirm.Initialize(m_currentLineup, m_isPurchaseWithGold);
            // Only the single-item confirmation is moved to the popup parent's depth; the pickup
            // confirmation keeps its own.
            GarbezaUIUtility.ZtoDepth(m_finalConfirm.gameObject, m_goPopupParent.transform.localPosition.z);
            m_finalConfirm.Open(() =>
            {
                m_frontShield.SetEnable(false);
            });
        }
    }

    /// <summary>
    /// Checks that the offer is still on sale, then publishes the currency and the lineup or pickup
    /// id through StaticGameVarbs and calls the scene's BuySend.
    /// </summary>
    private void ConnectPurchase()
    {
        bool isTimeOver = false;
        int shopLineupId = -1;

        // 時間が超過していたら
        if (m_isPurchaseWithPickup)
        {
            // A negative LeftTime means no time limit. Otherwise the offer is valid while LeftTime
            // exceeds the elapsed seconds: with LeftTime 600, a purchase at 599 s goes ahead and
            // one at 600 s shows the time-over message.
            if (m_currentPickup.LeftTime < 0 || m_currentPickup.LeftTime > ElapsedSec)
            {
                shopLineupId = m_currentPickup.Id;
            }
            else
            {
                isTimeOver = true;
            }
        }
        else
        {
            if (m_currentLineup.LeftTime < 0 || m_currentLineup.LeftTime > ElapsedSec)
            {
                shopLineupId = m_currentLineup.Id;
            }
            else
            {
                isTimeOver = true;
            }
        }

        if (isTimeOver)
        {
            ErrorMessageLineupTimeOver();
        }
        else
        {
            // shopLineupId is assigned whenever the time check passes, so a negative value here
            // comes from the data's own Id; it gets the same time-over message.
            if (shopLineupId < 0)
            {
                Console.LogError("Illegal ShopLineupId = " + shopLineupId);

                ErrorMessageLineupTimeOver();
            }
            else
            {
                // Both the currency and the id are written before BuySend, which is called without
                // arguments.
                if (m_isPurchaseWithGold)
                {
                    StaticGameVarbs.SelectCurrency = ShopData.CurrencyType.Gold;
                }
                else
                {
                    StaticGameVarbs.SelectCurrency = ShopData.CurrencyType.Ruby;
                }
                StaticGameVarbs.ShopBuySendId = shopLineupId;
                m_scene.BuySend();
            }
        }
    }

    /// <summary>
    /// Shows a one-button message; its button has no action of its own.
    /// </summary>
    private void ErrorMessageLineupTimeOver()
    {
        MessageBoxManager.MsgData msgData = new MessageBoxManager.MsgData();
        msgData.TitleText = SystemText.GetText("txt_shop_0029");

        msgData.Text = SystemText.GetText("txt_shop_0030");

        msgData.BtnActs = new MessageBoxManager.BtnActData[1];
        msgData.BtnActs[0] = new MessageBoxManager.BtnActData();
        msgData.BtnActs[0].BtnName = SystemText.GetText("txt_sys_0001");

        // Assigning an empty action replaces any close callback still set on the message box
        // manager.
        MessageBox.CloseCompetedCallback = () =>
        {
        };
        MessageBox.SetActive(msgData, true, null);
    }

    /// <summary>
    /// ルビー購入ポップアップを開く.
    /// </summary>
    private void OpenRubyPurchase()
    {
        // The store hides itself once a ruby purchase finishes. Whenever it hides, the shortage
        // check runs again, so with enough rubies the flow continues to the final confirmation and
        // otherwise the shortage popup opens again.
        RubyPurchaseMgr.SetPurchaseFinishCallback(() =>
        {
            RubyPurchaseMgr.Hide();
        });
        RubyPurchaseMgr.Show(false);
        RubyPurchaseMgr.SetHideFinishCallback(() =>
        {
            CheckAgainRubyPurchase();
        });
    }

    /// <summary>
    /// ルビー不足状態か再判定する.
    /// </summary>
    private void CheckAgainRubyPurchase()
    {
        // Runs the same shortage check as the first attempt, for the pickup set or the current
        // lineup.
        if (m_isPurchaseWithPickup)
        {
            CheckShortageRuby();
        }
        else
        {
            CheckShortageRuby(m_currentLineup);
        }
    }

    /// <summary>
    /// Blocks screen events and shows the loading indicator while the icon cache is rebuilt, then
    /// rebuilds the lineup and banners before unblocking.
    /// </summary>
    private void ReloadCache()
    {
        ScreenManager.SetEventReceiver(false);
        m_reloadProcess = ReloadProcess.Loading;
        Toolbox.Get<LoadIndicatorManager>().SetRun(true, LoadIndicatorManager.Type.Loading);
        IconCacheLoader.CreateOrderList(Enumerable.ToArray<string>(StaticGameVarbs.ItemBundleNameList.Keys),
        () =>
        {
            // true forces the rebuild even when filter and sort are unchanged.
            ReInitializeLineupList(true);
            ReInitializeBannaer();

            Toolbox.Get<LoadIndicatorManager>().SetRun(false, LoadIndicatorManager.Type.Loading);
            m_reloadProcess = ReloadProcess.LoadFinish;
            ScreenManager.SetEventReceiver(true);
        });
    }

    /// <summary>
    /// After the reload callback sets LoadFinish, the state becomes Wait on the next update and
    /// Completed on the one after. Loading is left alone here; only ReloadCache's callback advances
    /// it.
    /// </summary>
    private void ReloadState()
    {
        switch (m_reloadProcess)
        {
            case ReloadProcess.LoadFinish:
                m_reloadProcess = ReloadProcess.Wait;
                break;
            case ReloadProcess.Wait:
                m_reloadProcess = ReloadProcess.Completed;
                break;
        }
    }

    private void PlaySe(string seId)
    {
        SoundMgr.PlaySe(seId);
    }

    /// <summary>
    /// The event name is the bank name with Play_ in front, so bank B plays event Play_B.
    /// </summary>
    private void PlayVoice(string bankName, Action finishCallback = null)
    {
        string eventName = "Play_" + bankName;
        SoundMgr.PlayVoice(eventName, null, finishCallback);
    }

    /// <summary>
    /// ソート画面&フィルター画面を初期化する.
    /// </summary>
    private void InitializeSortFilter()
    {
        // フィルター・ソートタイプの初期化
        StaticGameVarbs.FilCategory = FilterCategory.None;
        // Each initialization starts from no filter, descending sale start date and the easy menu,
        // overwriting whatever the globals held before.
        StaticGameVarbs.SoCategory = SortCategory.SaleStartDate;
        StaticGameVarbs.ListOrderType = ListOrder.Descend;
        StaticGameVarbs.SortMenuType = SortMenuBaseUI.SortMenuType.EasyDetail;

        // Each failed lookup below returns early and leaves the remaining sort and filter controls
        // unbound.
        if (!Utility.FindChildAndComponentNullCheck<ShopSort>(m_goPopupParent, "SortMenuEasy", out m_easySort))
        {
            return;
        }

        // OK copies the menu's choices into StaticGameVarbs, updates the sort button label and
        // rebuilds the lineup before closing; CloseSort lowers m_shield once both menus have
        // closed.
        m_easySort.OkBtn.FinishCallback = (GarbezaUIButton button) =>
        {
            m_frontShield.SetEnable(true, false);
            m_easySort.UpdateSortCategory();
            m_easySort.UpdateListOrder();
            m_sortButton.Text = SortFilterText.GetSortName();
            ReInitializeLineupList();
            CloseSort(() =>
            {
                m_frontShield.SetEnable(false);
            });
        };
        Utility.DisableMultipleInput(m_easySort.OkBtn);
        m_easySort.CancelBtn.FinishCallback = (GarbezaUIButton button) =>
        {
            m_frontShield.SetEnable(true, false);
            CloseSort(() =>
            {
                m_frontShield.SetEnable(false);
            });
        };
        Utility.DisableMultipleInput(m_easySort.CancelBtn);
        // Switching crossfades the menus: the detail menu is activated, refreshed and faded in
        // while the easy menu fades out and is deactivated afterward. SortMenuType records which
        // menu the sort button opens next.
        m_easySort.SwitchDetailEasyButton.FinishCallback = (GarbezaUIButton button) =>
        {
            m_frontShield.SetEnable(true, false);
            m_detailSort.gameObject.SetActive(true);
            m_detailSort.ShowSortCategory();
            m_detailSort.ShowListOrder();
            m_detailSort.FadeIn(false);
            m_easySort.FadeOut(false, () =>
            {
                m_easySort.gameObject.SetActive(false);
                m_frontShield.SetEnable(false);
            });
            StaticGameVarbs.SortMenuType = SortMenuBaseUI.SortMenuType.Detail;
        };
        Utility.DisableMultipleInput(m_easySort.SwitchDetailEasyButton);

        if (!Utility.FindChildAndComponentNullCheck<ShopSort>(m_goPopupParent, "SortMenuDetail", out m_detailSort))
        {
            return;
        }
        m_detailSort.OkBtn.FinishCallback = (GarbezaUIButton button) =>
        {
            m_frontShield.SetEnable(true, false);
            m_detailSort.UpdateSortCategory();
            m_detailSort.UpdateListOrder();
            m_sortButton.Text = SortFilterText.GetSortName();
            ReInitializeLineupList();
            CloseSort(() =>
            {
                m_frontShield.SetEnable(false);
            });
        };
        Utility.DisableMultipleInput(m_detailSort.OkBtn);
        m_detailSort.CancelBtn.FinishCallback = (GarbezaUIButton button) =>
        {
            m_frontShield.SetEnable(true, false);
            CloseSort(() =>
            {
                m_frontShield.SetEnable(false);
            });
        };
        Utility.DisableMultipleInput(m_detailSort.CancelBtn);
        // Mirror of the easy menu's switch, returning to the easy menu and recording it in
        // SortMenuType.
        m_detailSort.SwitchDetailEasyButton.FinishCallback = (GarbezaUIButton button) =>
        {
            m_frontShield.SetEnable(true, false);
            m_easySort.gameObject.SetActive(true);
            m_easySort.ShowSortCategory();
            m_easySort.ShowListOrder();
            m_easySort.FadeIn(false);
            m_detailSort.FadeOut(false, () =>
            {
                m_detailSort.gameObject.SetActive(false);
                m_frontShield.SetEnable(false);
            });
            StaticGameVarbs.SortMenuType = SortMenuBaseUI.SortMenuType.EasyDetail;
        };
        Utility.DisableMultipleInput(m_detailSort.SwitchDetailEasyButton);

        if (!Utility.FindChildAndComponentNullCheck<ShopFilter>(m_goPopupParent, "FilterMenuAll", out m_filter))
        {
            return;
        }
        // OK stores the chosen categories, rebuilds the lineup and updates the filter button label
        // before the popup closes.
        m_filter.OKButton.FinishCallback = (GarbezaUIButton button) =>
        {
            m_frontShield.SetEnable(true, false);
            m_filter.UpdateFilterCategory();
            ReInitializeLineupList();
            SetFilterButtonText();
            m_filter.Close(() =>
            {
                m_shield.SetEnable(false);
                m_frontShield.SetEnable(false);
            });
        };
        Utility.DisableMultipleInput(m_filter.OKButton);
        m_filter.CancelButton.FinishCallback = (GarbezaUIButton button) =>
        {
            m_frontShield.SetEnable(true, false);
            m_filter.Close(() =>
            {
                m_shield.SetEnable(false);
                m_frontShield.SetEnable(false);
            });
        };
        Utility.DisableMultipleInput(m_filter.CancelButton);

        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goGUIScaler, "CommodityAll/Sort", out m_sortButton))
        {
            return;
        }
        // Both menus are opened on every press so they share one open state; the unused one is
        // faded out and deactivated when its open completes.
        m_sortButton.FinishCallback = (GarbezaUIButton button) =>
        {
            m_frontShield.SetEnable(true, false);
            m_shield.SetEnable(true);

            if (StaticGameVarbs.SortMenuType == SortMenuBaseUI.SortMenuType.EasyDetail)
            {
                m_easySort.ShowSortCategory();
                m_easySort.ShowListOrder();
                m_easySort.FadeIn(true);
                m_easySort.Open(() =>
                {
                    m_frontShield.SetEnable(false);
                });
                m_detailSort.FadeOut(true);
                m_detailSort.Open(() =>
                {
                    m_detailSort.gameObject.SetActive(false);
                });
            }
            else
            {
                m_detailSort.ShowSortCategory();
                m_detailSort.ShowListOrder();
                m_detailSort.FadeIn(true);
                m_detailSort.Open(() =>
                {
                    m_frontShield.SetEnable(false);
                });
                m_easySort.FadeOut(true);
                m_easySort.Open(() =>
                {
                    m_easySort.gameObject.SetActive(false);
                });
            }
        };
        Utility.DisableMultipleInput(m_sortButton);
        // The label is set right away from the values reset above.
        m_sortButton.Text = SortFilterText.GetSortName();

        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goGUIScaler, "CommodityAll/Filter", out m_filterButton))
        {
            return;
        }
        // The filter popup shows the categories currently in StaticGameVarbs each time it opens.
        m_filterButton.FinishCallback = (GarbezaUIButton button) =>
        {
            m_shield.SetEnable(true);
            m_filter.ShowFilterCategory();
            m_frontShield.SetEnable(true, false);
            m_filter.Open(() =>
            {
                m_frontShield.SetEnable(false);
            });
        };
        Utility.DisableMultipleInput(m_filterButton);
        SetFilterButtonText();
    }

    private void SetFilterButtonText()
    {
        // The label always names both an item-type group and a payment group: when no bit of All
        // is set, All is added, and the same is done for AllPayment.
        FilterCategory filter = StaticGameVarbs.FilCategory;
        // 最後の選択が全てでない場合あおよび、全支払方法でない場合、下二つを追加
        if ((filter & FilterCategory.All) == 0)
        {
            filter |= FilterCategory.All;
        }
        if ((filter & FilterCategory.AllPayment) == 0)
        {
            filter |= FilterCategory.AllPayment;
        }
        m_filterButton.Text = SortFilterText.GetFilterName(filter);
    }

    private void CloseSort(Action finishCallback = null)
    {
        // Closes both sort menus and waits for both: counter is raised before each Close, the
        // first completion brings it from 2 to 1 and returns, and the second brings it to 0,
        // lowers m_shield and runs finishCallback.
        int counter = 0;

        Action callback = () =>
        {
            counter--;
            if (counter > 0)
            {
                return;
            }
            m_shield.SetEnable(false);

            if (finishCallback != null)
            {
                finishCallback();
            }
        };

        counter++;
        // Each menu is activated before closing, because the unused one was deactivated after its
        // open or fade.
        m_detailSort.gameObject.SetActive(true);
        m_detailSort.Close(callback);

        counter++;
        m_easySort.gameObject.SetActive(true);
        m_easySort.Close(callback);
    }

    private void LoadSortFilterDB()
    {
        // Restores saved sort and filter settings stored under the name of
        // StaticGameVarbs.FilSoSeveSceneName.
        Dictionary<string, object> sortFilterTable = SortFilterLoadSave.LoadSortFilterDB();
        string key = StaticGameVarbs.FilSoSeveSceneName.ToString();
        if (sortFilterTable.ContainsKey(key))
        {
            // The stored value is cast to int[] and read at indices 0 to 3 as filter, sort
            // category, list order and menu type; a missing key only logs and leaves the globals
            // unchanged.
            int[] filterSort = sortFilterTable[key] as int[];
            StaticGameVarbs.FilCategory = (FilterCategory)filterSort[0];
            StaticGameVarbs.SoCategory = (SortCategory)filterSort[1];
            StaticGameVarbs.ListOrderType = (ListOrder)filterSort[2];
            StaticGameVarbs.SortMenuType = (SortMenuBaseUI.SortMenuType)filterSort[3];
        }
        else
        {
            Console.LogError("Illegal SortFilterSeveSceneCategory = " + key);
        }
    }

    private List<ShopLineupData> CreateFilterLineupList(List<ShopLineupData> lineupList)
    {
        // ShopAll and None skip filtering and return a new list holding the same entries.
        if (StaticGameVarbs.FilCategory == FilterCategory.ShopAll || StaticGameVarbs.FilCategory == FilterCategory.None)
        {
            return new List<ShopLineupData>(lineupList);
        }
        // 支払方法でフィルター
        lineupList = CreateRubyAndGoldFilterLineupList(lineupList);
        // An empty result after payment filtering is returned at once.
        if (lineupList.Count == 0)
        {
            return lineupList;
        }

        // 商品タイプでフィルター
        FilterCategory filter = StaticGameVarbs.FilCategory;
        // 最後の選択が全てでない場合、追加
        if ((filter & FilterCategory.All) == 0)
        {
            // When no item-type bit of All is set, the filter is replaced by All rather than
            // combined with it, which also drops the payment bits; payment was already applied
            // above.
            filter = FilterCategory.All;
        }
        List<ShopLineupData> filterList = new List<ShopLineupData>();

        for (int index = 0; index < lineupList.Count; index++)
        {
            switch (lineupList[index].Type)
            {
                // Entries of any other item type are logged and left out.
                default:
                    Console.LogError("Illegal ItemType = " + lineupList[index].Type);
                    break;

                case ItemType.Weapon:
                    // A weapon passes when the Weapon category passes IsFilter; otherwise it needs
                    // the category for its own weapon type, and types outside the six listed are
                    // logged and left out.
                    if (SortFilterText.IsFilter(filter, FilterCategory.Weapon))
                    {
                        filterList.Add(lineupList[index]);
                    }
                    else
                    {
                        switch (lineupList[index].Weapon.WeaponType)
                        {
                            default:
                                Console.LogError("Illegal WeaponType = " + lineupList[index].Weapon.WeaponType);
                                break;
                            case WeaponType.Sword:
                                if (SortFilterText.IsFilter(filter, FilterCategory.Sword))
                                {
                                    filterList.Add(lineupList[index]);
                                }
                                break;
                            case WeaponType.Lance:
                                if (SortFilterText.IsFilter(filter, FilterCategory.Lance))
                                {
                                    filterList.Add(lineupList[index]);
                                }
                                break;
                            case WeaponType.Hammer:
                                if (SortFilterText.IsFilter(filter, FilterCategory.Hammer))
                                {
                                    filterList.Add(lineupList[index]);
                                }
                                break;
                            case WeaponType.Bow:
                                if (SortFilterText.IsFilter(filter, FilterCategory.Bow))
                                {
                                    filterList.Add(lineupList[index]);
                                }
                                break;
                            case WeaponType.Gun:
                                if (SortFilterText.IsFilter(filter, FilterCategory.Gun))
                                {
                                    filterList.Add(lineupList[index]);
                                }
                                break;
                            case WeaponType.Wand:
                                if (SortFilterText.IsFilter(filter, FilterCategory.Wand))
                                {
                                    filterList.Add(lineupList[index]);
                                }
                                break;
                        }
                    }
                    break;
                // Costumes follow the same two-level rule: the Costume category, else the male or
                // female costume category picked by the model's gender.
                case ItemType.Costume:
                    if (SortFilterText.IsFilter(filter, FilterCategory.Costume))
                    {
                        filterList.Add(lineupList[index]);
                    }
                    else if (ModelStaticData.GetGenderType(lineupList[index].Costume.ModelId) == GenderType.Male)
                    {
                        if (SortFilterText.IsFilter(filter, FilterCategory.ManCostume))
                        {
                            filterList.Add(lineupList[index]);
                        }
                    }
                    else
                    {
                        if (SortFilterText.IsFilter(filter, FilterCategory.WoManCostume))
                        {
                            filterList.Add(lineupList[index]);
                        }
                    }
                    break;
            }
        }
        return filterList;
    }

    private List<ShopLineupData> CreateRubyAndGoldFilterLineupList(List<ShopLineupData> lineupList)
    {
        // Applies the payment part of the filter in passes that each move their matches out of the
        // remaining list, so no item is added twice. For A (ruby 100, gold 0), B (ruby 0, gold
        // 500) and C (ruby 100, gold 500): Ruby adds A and C and leaves B, then Gold adds B;
        // RubyAndGold alone adds only C. The result is grouped by pass, not kept in input order.
        FilterCategory filter = StaticGameVarbs.FilCategory;
        // 最後の選択が「支払い方法全て」でない場合、「支払い方法全て」がフィルターされる
        if ((filter & FilterCategory.AllPayment) == 0)
        {
            filter = FilterCategory.AllPayment;
        }
        // When no payment bit was set, filter became AllPayment above, and the input list itself
        // comes back unfiltered.
        if (SortFilterText.IsFilter(filter, FilterCategory.AllPayment))
        {
            return lineupList; // 全ての支払い方法だから、フィルターしない
        }

        List<ShopLineupData> filterList = new List<ShopLineupData>();
        if (SortFilterText.IsFilter(filter, FilterCategory.Ruby))
        {
            List<ShopLineupData> goldLineup = new List<ShopLineupData>();
            for (int index = 0; index < lineupList.Count; index++)
            {
                if (lineupList[index].PriceRuby > 0)
                {
                    filterList.Add(lineupList[index]); // もし、ルビー払い可能だったら、購入リストに追加。
                }
                else
                {
                    goldLineup.Add(lineupList[index]); // ゴールド払いのみだけ、リストに追加
                }
            }
            // Only the entries without a ruby price stay available to the later passes.
            lineupList = goldLineup;
        }

        if (SortFilterText.IsFilter(filter, FilterCategory.Gold))
        {
            List<ShopLineupData> rubyLineup = new List<ShopLineupData>();
            for (int index = 0; index < lineupList.Count; index++)
            {
                if (lineupList[index].PriceGold > 0)
                {
                    filterList.Add(lineupList[index]); // もし、ゴールド払い可能だったら、購入リストに追加。
                }
                else
                {
                    rubyLineup.Add(lineupList[index]); // ルビー払いのみだけ、リストに追加
                }
            }
            lineupList = rubyLineup;
        }

        // This pass sees only what earlier passes left: after a Ruby pass the remainder has no
        // ruby price, so nothing further is added here.
        if (SortFilterText.IsFilter(filter, FilterCategory.RubyAndGold))
        {
            for (int index = 0; index < lineupList.Count; index++)
            {
                if (lineupList[index].PriceGold > 0 && lineupList[index].PriceRuby > 0)
                {
                    filterList.Add(lineupList[index]); // もし、ルビー・ゴールド払い可能だったら、購入リストに追加。
                }
            }
        }

        return filterList;
    }

    /// <summary>
    /// Splits the list into items with a ruby price and gold-only items, sorts each group
    /// separately and puts ruby items first. Groups of 0 or 1 entries are kept as they are, and
    /// isRuby tells a price sort which price to compare.
    /// </summary>
    private List<ShopLineupData> CreateSortLineupList(List<ShopLineupData> lineupList)
    {
        List<ShopLineupData> rubyLineupList = new List<ShopLineupData>();
        List<ShopLineupData> goldLineupList = new List<ShopLineupData>();

        for (int index = 0; index < lineupList.Count; index++)
        {
            if (lineupList[index].PriceRuby > 0)
            {
                //  ルビー払い可能
                rubyLineupList.Add(lineupList[index]);
            }
            else
            {
                goldLineupList.Add(lineupList[index]);
            }
        }

        if (rubyLineupList.Count > 1)
        {
            rubyLineupList = SortLineupList(rubyLineupList, true);
        }

        if (goldLineupList.Count > 1)
        {
            goldLineupList = SortLineupList(goldLineupList, false);
        }

        List<ShopLineupData> sortList = new List<ShopLineupData>();
        sortList.AddRange(rubyLineupList);
        sortList.AddRange(goldLineupList);
        return sortList;
    }

    /// <summary>
    /// Sorts one payment group by StaticGameVarbs.SoCategory and ListOrderType. Each ordering
    /// breaks ties by ascending Id in both directions. A stat that applies to only one item kind
    /// sorts that kind and then appends the other kind by Id.
    /// </summary>
    private List<ShopLineupData> SortLineupList(List<ShopLineupData> lineupList, bool isRuby)
    {
        List<ShopLineupData> weaponLineupList = new List<ShopLineupData>();
        List<ShopLineupData> costumeLineupList = new List<ShopLineupData>();
        for (int index = 0; index < lineupList.Count; index++)
        {
            switch (lineupList[index].Type)
            {
                // Entries of any other type are logged and left out of the result.
                default:
                    Console.LogError("Illegal ItemType = " + lineupList[index].Type);
                    break;
                case ItemType.Costume:
                    //  防具
                    costumeLineupList.Add(lineupList[index]);
                    break;
                case ItemType.Weapon:
                    //  武器
                    weaponLineupList.Add(lineupList[index]);
                    break;
            }
        }

        List<ShopLineupData> sortList = new List<ShopLineupData>();
        switch (StaticGameVarbs.SoCategory)
        {
            // An unknown category logs and returns the still-empty sortList, so no entries of this
            // group are returned.
            default:
                Console.LogError("Illegal SortCategory = " + StaticGameVarbs.SoCategory);
                break;

            // 価格別    
            case SortCategory.Price:

                IOrderedEnumerable<ShopLineupData> priceOrder = null;

                // Weapons and costumes are merged and ordered together: with A at 300 and B at
                // 100, ascending gives B then A, and equal prices fall back to the lower Id first.
                sortList.AddRange(weaponLineupList);
                sortList.AddRange(costumeLineupList);

                if (StaticGameVarbs.ListOrderType == ListOrder.Ascend)
                {
                    priceOrder = sortList.OrderBy((ShopLineupData lineup) => isRuby ? lineup.PriceRuby : lineup.PriceGold)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }
                else
                {
                    priceOrder = sortList.OrderByDescending((ShopLineupData lineup) => isRuby ? lineup.PriceRuby : lineup.PriceGold)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }

                sortList = priceOrder.ToList<ShopLineupData>();
                break;

            case SortCategory.SaleStartDate:

                IOrderedEnumerable<ShopLineupData> saleStartOrder = null;

                sortList.AddRange(weaponLineupList);
                sortList.AddRange(costumeLineupList);

                if (StaticGameVarbs.ListOrderType == ListOrder.Ascend)
                {
                    saleStartOrder = sortList.OrderBy((ShopLineupData lineup) => lineup.OnSaleDate)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }
                else
                {
                    saleStartOrder = sortList.OrderByDescending((ShopLineupData lineup) => lineup.OnSaleDate)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }

                sortList = saleStartOrder.ToList<ShopLineupData>();
                break;

            case SortCategory.Rarity:

                IOrderedEnumerable<ShopLineupData> rarityOrder = null;

                sortList.AddRange(weaponLineupList);
                sortList.AddRange(costumeLineupList);

                if (StaticGameVarbs.ListOrderType == ListOrder.Ascend)
                {
                    // Within equal rarity, EvoRank is ascending even when rarity is descending.
                    rarityOrder = sortList.OrderBy((ShopLineupData lineup) => lineup.Rarity)
                        .ThenBy((ShopLineupData lineup) => lineup.EvoRank)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }
                else
                {
                    rarityOrder = sortList.OrderByDescending((ShopLineupData lineup) => lineup.Rarity)
                        .ThenBy((ShopLineupData lineup) => lineup.EvoRank)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }

                sortList = rarityOrder.ToList<ShopLineupData>();
                break;

            // 武器攻撃力別
            case SortCategory.Attack:
                // Weapons are ordered by FixAttack(); every costume follows, ordered by Id.
                IOrderedEnumerable<ShopLineupData> attackOrder = null;

                if (StaticGameVarbs.ListOrderType == ListOrder.Ascend)
                {
                    // 武器
                    attackOrder = weaponLineupList.OrderBy((ShopLineupData lineup) => lineup.Weapon.FixAttack())
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }
                else
                {
                    // 武器
                    attackOrder = weaponLineupList.OrderByDescending((ShopLineupData lineup) => lineup.Weapon.FixAttack())
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }

                sortList = attackOrder.ToList<ShopLineupData>();
                costumeLineupList = SortLineupListOrderById(costumeLineupList);
                sortList.AddRange(costumeLineupList);

                break;

            // 武器タイプ別
            case SortCategory.AttackType:
                IOrderedEnumerable<ShopLineupData> attackTpyeOrder = null;

                if (StaticGameVarbs.ListOrderType == ListOrder.Ascend)
                {
                    // 武器
                    attackTpyeOrder = weaponLineupList.OrderBy((ShopLineupData lineup) => (int)lineup.Weapon.AttackType)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }
                else
                {
                    // 武器
                    attackTpyeOrder = weaponLineupList.OrderByDescending((ShopLineupData lineup) => (int)lineup.Weapon.AttackType)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }

                sortList = attackTpyeOrder.ToList<ShopLineupData>();
                costumeLineupList = SortLineupListOrderById(costumeLineupList);
                sortList.AddRange(costumeLineupList);

                break;

            // 武器攻撃速度別
            case SortCategory.AttackSpeed:

                IOrderedEnumerable<ShopLineupData> attackSppedOrder = null;

                if (StaticGameVarbs.ListOrderType == ListOrder.Ascend)
                {
                    attackSppedOrder = weaponLineupList.OrderBy((ShopLineupData lineup) => lineup.Weapon.AttackSpanFrame)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }
                else
                {
                    attackSppedOrder = weaponLineupList.OrderByDescending((ShopLineupData lineup) => lineup.Weapon.AttackSpanFrame)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }

                sortList = attackSppedOrder.ToList<ShopLineupData>();
                costumeLineupList = SortLineupListOrderById(costumeLineupList);
                sortList.AddRange(costumeLineupList);

                break;

            // 武器射程別
            case SortCategory.Range:

                IOrderedEnumerable<ShopLineupData> rangeOrder = null;

                if (StaticGameVarbs.ListOrderType == ListOrder.Ascend)
                {
                    rangeOrder = weaponLineupList.OrderBy((ShopLineupData lineup) => lineup.Weapon.Range)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }
                else
                {
                    rangeOrder = weaponLineupList.OrderByDescending((ShopLineupData lineup) => lineup.Weapon.Range)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }

                sortList = rangeOrder.ToList<ShopLineupData>();
                costumeLineupList = SortLineupListOrderById(costumeLineupList);
                sortList.AddRange(costumeLineupList);

                break;

            // 対象ユニットサイズ別
            case SortCategory.UnitSize:

                IOrderedEnumerable<ShopLineupData> unitSizeOrder = null;

                if (StaticGameVarbs.ListOrderType == ListOrder.Ascend)
                {
                    unitSizeOrder = weaponLineupList.OrderBy((ShopLineupData lineup) => (int)lineup.Unit.Size)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }
                else
                {
                    unitSizeOrder = weaponLineupList.OrderByDescending((ShopLineupData lineup) => (int)lineup.Unit.Size)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }
                sortList = unitSizeOrder.ToList<ShopLineupData>();

                // Costumes are appended here in the order they arrived, without the Id ordering
                // the other weapon sorts apply.
                sortList.AddRange(costumeLineupList);

                break;

            // 対象ユニットHP別
            case SortCategory.UnitHp:

                IOrderedEnumerable<ShopLineupData> unitHpOrder = null;

                if (StaticGameVarbs.ListOrderType == ListOrder.Ascend)
                {
                    unitHpOrder = weaponLineupList.OrderBy((ShopLineupData lineup) => lineup.Unit.Hp)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }
                else
                {
                    unitHpOrder = weaponLineupList.OrderByDescending((ShopLineupData lineup) => lineup.Unit.Hp)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }

                sortList = unitHpOrder.ToList<ShopLineupData>();

                costumeLineupList = SortLineupListOrderById(costumeLineupList);
                sortList.AddRange(costumeLineupList);

                break;

            // 対象ユニット攻撃力別
            case SortCategory.UnitAttack:

                IOrderedEnumerable<ShopLineupData> unitAttackOrder = null;

                if (StaticGameVarbs.ListOrderType == ListOrder.Ascend)
                {
                    unitAttackOrder = weaponLineupList.OrderBy((ShopLineupData lineup) => lineup.Unit.Attack)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }
                else
                {
                    unitAttackOrder = weaponLineupList.OrderByDescending((ShopLineupData lineup) => lineup.Unit.Attack)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }

                sortList = unitAttackOrder.ToList<ShopLineupData>();

                costumeLineupList = SortLineupListOrderById(costumeLineupList);
                sortList.AddRange(costumeLineupList);
                break;

            // 対象ユニット防御力別
            case SortCategory.UnitDefense:

                IOrderedEnumerable<ShopLineupData> unitDefenseOrder = null;

                if (StaticGameVarbs.ListOrderType == ListOrder.Ascend)
                {
                    unitDefenseOrder = weaponLineupList.OrderBy((ShopLineupData lineup) => lineup.Unit.Defense)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);

                }
                else
                {
                    unitDefenseOrder = weaponLineupList.OrderByDescending((ShopLineupData lineup) => lineup.Unit.Defense)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }

                sortList = unitDefenseOrder.ToList<ShopLineupData>();

                costumeLineupList = SortLineupListOrderById(costumeLineupList);
                sortList.AddRange(costumeLineupList);
                break;

            // 対象ユニット移動速度別
            case SortCategory.UnitSpeed:

                IOrderedEnumerable<ShopLineupData> unitSpeedOrder = null;

                if (StaticGameVarbs.ListOrderType == ListOrder.Ascend)
                {
                    unitSpeedOrder = weaponLineupList.OrderBy((ShopLineupData lineup) => lineup.Unit.RunSpeed)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }
                else
                {
                    unitSpeedOrder = weaponLineupList.OrderByDescending((ShopLineupData lineup) => lineup.Unit.RunSpeed)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }

                sortList = unitSpeedOrder.ToList<ShopLineupData>();

                costumeLineupList = SortLineupListOrderById(costumeLineupList);
                sortList.AddRange(costumeLineupList);

                break;
            // Costume stat sorts mirror the weapon ones: costumes ordered by FixHp() come first,
            // then weapons by Id.
            case SortCategory.Hp:

                IOrderedEnumerable<ShopLineupData> hpOrder = null;

                if (StaticGameVarbs.ListOrderType == ListOrder.Ascend)
                {
                    hpOrder = costumeLineupList.OrderBy((ShopLineupData lineup) => lineup.Costume.FixHp())
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }
                else
                {
                    hpOrder = costumeLineupList.OrderByDescending((ShopLineupData lineup) => lineup.Costume.FixHp())
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }

                sortList = hpOrder.ToList<ShopLineupData>();

                weaponLineupList = SortLineupListOrderById(weaponLineupList);
                sortList.AddRange(weaponLineupList);
                break;
            case SortCategory.Defense:

                IOrderedEnumerable<ShopLineupData> defenseOrder = null;

                if (StaticGameVarbs.ListOrderType == ListOrder.Ascend)
                {
                    defenseOrder = costumeLineupList.OrderBy((ShopLineupData lineup) => lineup.Costume.FixDefense())
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }
                else
                {
                    defenseOrder = costumeLineupList.OrderByDescending((ShopLineupData lineup) => lineup.Costume.FixDefense())
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }

                sortList = defenseOrder.ToList<ShopLineupData>();

                weaponLineupList = SortLineupListOrderById(weaponLineupList);
                sortList.AddRange(weaponLineupList);
                break;

            case SortCategory.Ability:
                IOrderedEnumerable<ShopLineupData> abilityOrder = null;
                // Costumes with ability Id 0 are pulled out so that, in either direction, they
                // come after the costumes that have an ability; weapons by Id follow them.
                List<ShopLineupData> noAbilityLineupList = costumeLineupList.FindAll(
                    (ShopLineupData linenup) => { return linenup.Costume.Ability.Id == 0; }
                );
                // removeには処理時間がかかるのでケースごと分別
                for (int index = 0; index < noAbilityLineupList.Count; index++)
                {
                    costumeLineupList.Remove(noAbilityLineupList[index]);
                }

                if (StaticGameVarbs.ListOrderType == ListOrder.Ascend)
                {
                    abilityOrder = costumeLineupList.OrderBy((ShopLineupData lineup) => lineup.Costume.Ability.Id)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }
                else
                {
                    abilityOrder = costumeLineupList.OrderByDescending((ShopLineupData lineup) => lineup.Costume.Ability.Id)
                        .ThenBy((ShopLineupData lineup) => lineup.Id);
                }

                sortList = abilityOrder.ToList<ShopLineupData>();

                noAbilityLineupList = SortLineupListOrderById(noAbilityLineupList);
                sortList.AddRange(noAbilityLineupList);
                weaponLineupList = SortLineupListOrderById(weaponLineupList);
                sortList.AddRange(weaponLineupList);
                break;
        }

        return sortList;
    }

    private List<ShopLineupData> SortLineupListOrderById(List<ShopLineupData> lineupList)
    {
        // OrderBy is a stable sort, so entries with equal Ids keep their incoming order.
        IOrderedEnumerable<ShopLineupData> idOrder =
            lineupList.OrderBy((ShopLineupData lineup) => lineup.Id);
        return idOrder.ToList<ShopLineupData>();
    }

    private void InitializeLineupList()
    {
        // The scroll view and its grid must both be found before the first build runs.
        if (!Utility.FindChildAndComponentNullCheck<UIScrollView>(m_goGUIScaler, "CommodityAll/ScrollAll/ScrollView", out m_lineupScrollView)
            || !Utility.FindChildAndComponentNullCheck<UIGrid>(m_lineupScrollView.gameObject, "Grid", out m_lineupGrid))
        {
            return;
        }

        ReInitializeLineupList();
    }

    /// <summary>
    /// Rebuilds the grid from StaticGameVarbs.ShopData by filtering, sorting, resetting displayed
    /// stats and filling pooled ShopLineupUI cells; iSRequiredUpdate forces a rebuild even when the
    /// settings are unchanged.
    /// </summary>
    private void ReInitializeLineupList(bool iSRequiredUpdate = false)
    {
        if (StaticGameVarbs.ShopData == null)
        {
            Console.LogError("StaticGameVarbs.ShopData null");
            return;
        }
        if (StaticGameVarbs.ShopData.LineupList == null)
        {
            Console.LogError("StaticGameVarbs.ShopData.LineupList null");
            return;
        }
        // When filter, sort and order match the last build, the cells are kept and only laid out
        // again, so the OK buttons rebuild only on a real change.
        if (!iSRequiredUpdate
            && m_currentFilter == StaticGameVarbs.FilCategory
            && m_currentSort == StaticGameVarbs.SoCategory
            && m_currentSortOrder == StaticGameVarbs.ListOrderType)
        {
            m_lineupGrid.Reposition();
            m_lineupScrollView.ResetPosition();
            return;
        }

        // An empty lineup logs and leaves the grid as it was, and the cached settings are not
        // updated.
        if (StaticGameVarbs.ShopData.LineupList.Count == 0)
        {
            Console.LogError("StaticGameVarbs.ShopData.LineupList.Count = 0");
            return;
        }

        m_currentFilter = StaticGameVarbs.FilCategory;
        m_currentSort = StaticGameVarbs.SoCategory;
        m_currentSortOrder = StaticGameVarbs.ListOrderType;

        List<ShopLineupData> shopLineupList = StaticGameVarbs.ShopData.LineupList;
        shopLineupList = CreateFilterLineupList(shopLineupList);
        shopLineupList = CreateSortLineupList(shopLineupList);

        int updateListCount = shopLineupList.Count;

        // Current attack, HP and defense are set to their maximums on the lineup data objects
        // before they are displayed.
        for (int index = 0; index < updateListCount; index++)
        {
            switch (shopLineupList[index].Type)
            {
                default:
                    Console.LogErrorFormat("Illegal ItemData Type = {0} Id = {1}", shopLineupList[index].Type, shopLineupList[index].Id);
                    break;
                case ItemType.Weapon:
                    shopLineupList[index].Weapon.NowAttack = shopLineupList[index].Weapon.MaxAttack;
                    break;
                case ItemType.Costume:
                    shopLineupList[index].Costume.NowHp = shopLineupList[index].Costume.MaxHp;
                    shopLineupList[index].Costume.NowDefense = shopLineupList[index].Costume.MaxDefense;
                    break;
            }
        }

        // Walks the larger of the new count and the pool size: indices below the new count reuse
        // or create a cell, and the rest are hidden. With 7 items and 10 pooled cells, cells 0 to
        // 6 show and 7 to 9 hide; with 12 items, cells 10 and 11 are created.
        int loopCount = Mathf.Max(updateListCount, m_lineupList.Count);
        for (int index = 0; index < loopCount; index++)
        {
            if (index < updateListCount)
            {
                if (index < m_lineupList.Count)
                {
                    m_lineupList[index].gameObject.SetActive(true);
                }
                else
                {
                    ShopLineupUI ui = ShopLineupUI.Create(m_lineupGrid.gameObject, "ShopLineupUI");
                    // The callbacks take their lineup from the cell, so a reused cell acts on
                    // whatever data Initialize last gave it. A long tap opens the detail with a
                    // buy button that closes it and then starts the purchase check.
                    ui.IconLongTapCallback = (ShopLineupData selectLineup) =>
                    {
                        OpenLineupDetail(selectLineup, true, () =>
                        {
                            CloseLineupDetail(() =>
                            {
                                CheckPurchaseLineup(selectLineup);
                            });
                        });
                    };
                    ui.ClickCallback = (ShopLineupData lineup) =>
                    {
                        CheckPurchaseLineup(lineup);
                    };
                    m_lineupList.Add(ui);
                }

                m_lineupList[index].Initialize(shopLineupList[index], 0);

                Console.LogFormat("{0} : TimeLeft = {1}", shopLineupList[index].Name, shopLineupList[index].LeftTime);
            }
            else if (index < m_lineupList.Count)
            {
                m_lineupList[index].gameObject.SetActive(false);
            }
        }

        // An odd count gets a filler cell with a grid-cell-sized collider and drag-scroll
        // component placed right after the last item; with 5 items it sits at sibling index 5. An
        // even count moves an existing filler to the same position and hides it.
        if (updateListCount % 2 == 1)
        {
            if (m_lineupCellCollider == null)
            {
                GameObject go = GarbezaUIUtility.CreateGameObject("CellObj", m_lineupGrid.gameObject);
                m_lineupCellCollider = go.AddComponent<BoxCollider>();
                m_lineupCellCollider.size = new Vector3(m_lineupGrid.cellWidth, m_lineupGrid.cellHeight);
                go.AddComponent<UIDragScrollView>();
            }
            else
            {
                m_lineupCellCollider.gameObject.SetActive(true);
            }
            m_lineupCellCollider.transform.SetSiblingIndex(updateListCount);
        }
        else if (m_lineupCellCollider != null)
        {
            m_lineupCellCollider.transform.SetSiblingIndex(updateListCount);
            m_lineupCellCollider.gameObject.SetActive(false);
        }

        m_lineupGrid.Reposition();
        m_lineupScrollView.ResetPosition();
    }

    private void CheckPurchaseLineup(ShopLineupData lineup)
    {
        if (lineup == null)
        {
            // エラー
            Console.LogError("ShopLineupData null");
            return;
        }

        // Marks this as a single-item purchase, so the shared popups and ConnectPurchase use
        // m_currentLineup.
        m_isPurchaseWithPickup = false;

        m_currentLineup = lineup;

        // ルビーとゴールド売っているの時『ルビー／ゴールド選択画面を開く
        if (m_currentLineup.PriceRuby > 0 & m_currentLineup.PriceGold > 0)
        {
            // Items with both prices open the ruby-or-gold choice, which sets
            // m_isPurchaseWithGold; single-price items set it here and go straight to their
            // shortage check.
            m_selectRubyOrGold.Initialize(m_currentLineup);
            m_shield.SetEnable(true, true);
            GarbezaUIUtility.ZtoDepth(m_selectRubyOrGold.gameObject, m_goPopupParent.transform.localPosition.z);
            m_selectRubyOrGold.Open();
        }
        else if (m_currentLineup.PriceRuby > 0)
        {
            // ルビーだけの時。
            // ルーピー不足ではない場合『確認画面』(アイテムの詳細)を開く
            m_isPurchaseWithGold = false;
            CheckShortageRuby(m_currentLineup);
        }
        else if (m_currentLineup.PriceGold > 0)
        {
            // ゴールドだけの時、
            // ゴールド不足ではない場合『確認画面』(アイテムの詳細)を開く
            m_isPurchaseWithGold = true;
            CheckShortageGold(m_currentLineup);
        }
        else
        {
            Console.LogError("Ruby & Gold 0Price");
        }
    }

    /// <summary>
    /// ルビー不足確認.
    /// </summary>
    /// <param name="lineup">ラインナップ情報.</param>
    private void CheckShortageRuby(ShopLineupData lineup)
    {
        // A balance below the price opens the shortage popup, while an equal balance counts as
        // enough: 500 rubies buys a 500-ruby item.
        int playerRuby = StaticGameVarbs.PlayerUserStatus.Ruby;
        if (playerRuby < lineup.PriceRuby)
        {
            m_rubyShortage.Initialize(lineup);
            m_shield.SetEnable(true);
            GarbezaUIUtility.ZtoDepth(m_rubyShortage.gameObject, m_goPopupParent.transform.localPosition.z);
            m_rubyShortage.Open();
        }
        else
        {
            FinalConfirm();
        }
    }

    /// <summary>
    /// ゴールド不足確認.
    /// </summary>
    /// <param name="lineup">ラインナップ情報.</param>
    private void CheckShortageGold(ShopLineupData lineup)
    {
        // Same rule for gold: only a balance strictly below the price opens the shortage popup.
        int playerGold = StaticGameVarbs.PlayerUserStatus.Gold;
        if (playerGold < lineup.PriceGold)
        {
            m_goldShortage.Initialize(lineup);
            m_shield.SetEnable(true);
            GarbezaUIUtility.ZtoDepth(m_goldShortage.gameObject, m_goPopupParent.transform.localPosition.z);
            m_goldShortage.Open();
        }
        else
        {
            FinalConfirm();
        }
    }

    private void InitializePickup()
    {
        // Missing pickup data logs and returns before any pickup button or banner is bound.
        if (StaticGameVarbs.ShopData == null)
        {
            Console.LogError("StaticGameVarbs.ShopData null");
            return;
        }
        if (StaticGameVarbs.ShopData.PickupList == null)
        {
            Console.LogError("StaticGameVarbs.ShopData.PickupList null");
            return;
        }

        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goGUIScaler, "RecommendAll/PurchaseButton", out m_purchaseButton)
            || !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goGUIScaler, "RecommendAll/DetailButton", out m_detailButton))
        {
            return;
        }

        m_purchaseButton.FinishCallback = (GarbezaUIButton button) =>
        {
            CheckPurchasePickup();
        };
        Utility.DisableMultipleInput(m_purchaseButton);
        m_detailButton.FinishCallback = (GarbezaUIButton button) =>
        {
            OpenPickupDetailWindow();
        };
        Utility.DisableMultipleInput(m_detailButton);

        // The banner setup runs only after both pickup buttons were found.
        InitializeBannaer();
    }

    private void InitializeBannaer()
    {
        if (!Utility.FindChildNullCheck(m_goGUIScaler.transform, "RecommendAll/BannerPosition", out m_goBannerParent))
        {
            return;
        }

        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_goGUIScaler, "RecommendAll/TimeLeft", out m_timeLeftText))
        {
            return;
        }

        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goGUIScaler, "RecommendAll/LeftButton", out m_bannerLeftButton)
            || !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goGUIScaler, "RecommendAll/RightButton", out m_bannerRightButton))
        {
            return;
        }

        // The arrows step through the pickups and wrap around: with 3 pickups, left from 0 goes to
        // 2 and right from 2 goes to 0.
        m_bannerLeftButton.FinishCallback = (GarbezaUIButton button) =>
        {
            int newIndex = m_currentPickupIndex - 1;
            if (newIndex < 0)
            {
                newIndex = StaticGameVarbs.ShopData.PickupList.Count - 1;
            }
            ChangeBannerPage(newIndex);
        };
        Utility.DisableMultipleInput(m_bannerLeftButton);
        m_bannerRightButton.FinishCallback = (GarbezaUIButton button) =>
        {
            int newIndex = m_currentPickupIndex + 1;
            if (newIndex >= StaticGameVarbs.ShopData.PickupList.Count)
            {
                newIndex = 0;
            }
            ChangeBannerPage(newIndex);
        };
        Utility.DisableMultipleInput(m_bannerRightButton);

        ReInitializeBannaer();
    }

    private void ReInitializeBannaer()
    {
        // Builds one banner per pickup from scratch and shows the first; runs at initialization
        // and again after each reload.
        List<ShopPickupData> shopPickupList = StaticGameVarbs.ShopData.PickupList;
        int updateListCount = shopPickupList.Count;

        if (updateListCount == 0)
        {
            Console.LogError("StaticGameVarbs.ShopData.PickupList.Count = 0");
            return;
        }

        // Unity's Destroy takes effect at the end of the frame, so old banners remain children
        // until then; m_bannerList is cleared separately.
        foreach(Transform child in m_goBannerParent.transform)
        {
            Destroy(child.gameObject);
        }

        m_bannerList.Clear();

        for (int index = 0; index < updateListCount; index++)
        {
            string objName = string.Format("Banner{0}", index + 1);
            // Banners are named Banner1, Banner2 and so on, and each loads its image from its
            // pickup's URL.
            GameObject goBanner = GarbezaUIUtility.CreateGameObject(objName, m_goBannerParent, BannerPrefabFilePath);
            WWWImageLoader wwwImage = null;
            ShopBannerUI ui = null;
            if (!Utility.ComponentNullCheck<WWWImageLoader>(goBanner, out wwwImage)
            || !Utility.ComponentNullCheck<ShopBannerUI>(goBanner, out ui)
            )
            {
                return;
            }
            wwwImage.Initialize(shopPickupList[index].PickUpImgUrl, null);

            // Every banner starts invisible; only the current one is faded in, and
            // ChangeBannerPage swaps which one shows.
            ui.Alpha = 0.0f;
            m_bannerList.Add(ui);

            Console.LogFormat("ShopPickupData : Name = {0} TimeLeft = {1}", shopPickupList[index].PickUpName, shopPickupList[index].LeftTime);
        }

        // A rebuild always returns to the first pickup.
        m_currentPickupIndex = 0;
        m_currentPickup = shopPickupList[0];
        m_bannerList[0].FadeIn();
        // The countdown component is attached to this screen's own object; ChangePickupTimeLeft
        // restarts it for each pickup shown.
        m_timeLeftTimer = Utility.SetComponent<CountDownTimer>(gameObject);
        ChangePickupTimeLeft();

        // With only one pickup the arrow buttons are hidden.
        if (updateListCount < 2)
        {
            m_bannerLeftButton.gameObject.SetActive(false);
            m_bannerRightButton.gameObject.SetActive(false);
        }
    }

    private void ChangeBannerPage(int newIndex)
    {
        // Selecting the page already shown does nothing. Otherwise the old banner fades out, the
        // index and m_currentPickup move to the new entry, and the new banner fades in with a
        // fresh countdown.
        if (newIndex == m_currentPickupIndex)
        {
            return;
        }
        m_bannerList[m_currentPickupIndex].FadeOut();
        m_currentPickupIndex = newIndex;
        m_currentPickup = StaticGameVarbs.ShopData.PickupList[m_currentPickupIndex];
        if (m_currentPickup == null)
        {
            Console.LogError(string.Format("StaticGameVarbs.ShopData.PickupList[{0}] == null", m_currentPickupIndex));
            return;
        }
        m_bannerList[m_currentPickupIndex].FadeIn();
        ChangePickupTimeLeft();
    }

    /// <summary>
    /// The time left is LeftTime minus the seconds since m_startTime: with LeftTime 90000 and 600 s
    /// elapsed, the countdown starts at 89400. A negative LeftTime stops the timer and blanks the
    /// text, and an offer already past its time stops it and shows the zero text.
    /// </summary>
    private void ChangePickupTimeLeft()
    {
        int currentPickupTimeLeft = GetCurrentPickupTimeLeft();

        if (currentPickupTimeLeft >= 0)
        {
            int elapsedSec = ElapsedSec;
            if (elapsedSec < currentPickupTimeLeft)
            {
                m_timeLeftTimer.StartSecCountDown(currentPickupTimeLeft - elapsedSec,
                (int currentTimeLeft) =>
                {
                    UpdatePickupTimeLeftText(currentTimeLeft);
                }
                );
                // The text is also set right away from the timer's current count, not only from
                // the tick callback.
                UpdatePickupTimeLeftText(m_timeLeftTimer.CountSec);
            }
            else
            {
                m_timeLeftTimer.StopCount();
                UpdatePickupTimeLeftText(0);
            }
        }
        else
        {
            m_timeLeftTimer.StopCount();
            m_timeLeftText.TextColor = Color.white;
            m_timeLeftText.Text = string.Empty;
            return;
        }
    }

    /// <summary>
    /// A pickup with a missing or empty set reports 0, which ChangePickupTimeLeft shows as expired.
    /// </summary>
    private int GetCurrentPickupTimeLeft()
    {
        if (m_currentPickup.PickUpSet == null)
        {
            Console.LogError(string.Format("StaticGameVarbs.ShopData.PickupList[{0}].PickUpSet == null", m_currentPickupIndex));
            return 0;
        }
        if (m_currentPickup.PickUpSet.Count == 0)
        {
            Console.LogError(string.Format("StaticGameVarbs.ShopData.PickupList[{0}].PickUpSet.Count == 0", m_currentPickupIndex));
            return 0;
        }
        return m_currentPickup.LeftTime;
    }

    /// <summary>
    /// Splits seconds into hours, minutes and seconds: 89400 gives 24 h 50 m 0 s in white, while
    /// 3725 gives 1 h 2 m 5 s in red, since anything under 24 hours turns red. Zero or less shows
    /// the other text, also in red.
    /// </summary>
    private void UpdatePickupTimeLeftText(int timeLeft)
    {
        if (timeLeft > 0)
        {
            int hour, minute, second;
            hour = timeLeft / 3600;
            minute = (timeLeft - (hour * 3600)) / 60;
            second = (timeLeft) % 60;
            Color color = Color.white;
            if (hour < 24)
            {
                color = Color.red;
            }
            m_timeLeftText.TextColor = color;
            m_timeLeftText.Text = string.Format(SystemText.GetText("txt_shop_0008"), hour, minute, second);
        }
        else
        {
            m_timeLeftText.TextColor = Color.red;
            m_timeLeftText.Text = SystemText.GetText("txt_shop_0009");
        }
    }

    /// <summary>
    /// Buys the current pickup set, reading the price from the first entry of PickUpSet.
    /// </summary>
    private void CheckPurchasePickup()
    {
        if (m_currentPickup.PickUpSet == null)
        {
            Console.LogError(string.Format("StaticGameVarbs.ShopData.PickupList[{0}].PickUpSet == null", m_currentPickupIndex));
            return;
        }
        if (m_currentPickup.PickUpSet.Count == 0)
        {
            Console.LogError(string.Format("StaticGameVarbs.ShopData.PickupList[{0}].PickUpSet.Count == 0", m_currentPickupIndex));
            return;
        }

        m_isPurchaseWithPickup = true;

        // Only ruby-priced pickups go on; without a ruby price the pickup logs and stops here, and
        // no popup opens.
        if (m_currentPickup.PickUpSet[0].PriceRuby > 0)
        {
            m_isPurchaseWithGold = false;
            CheckShortageRuby();
        }
        else
        {
            Console.Log("Pickup Price Ruby 0Price");
            if (m_currentPickup.PickUpSet[0].PriceGold > 0)
            {
                Console.LogError("Pickup Price Gold Setting");
            }
        }
    }

    private void CheckShortageRuby()
    {
        // The balance is compared with the first set entry's ruby price, the same rule as the
        // single-item ruby check.
        int playerRuby = StaticGameVarbs.PlayerUserStatus.Ruby;
        if (playerRuby < m_currentPickup.PickUpSet[0].PriceRuby)
        {
            // ルビー不足
            m_pickupRubyShortage.Initialize(m_currentPickup);
            m_shield.SetEnable(true);
            m_pickupRubyShortage.Open();
        }
        else
        {
            // 不足なし
            FinalConfirm();
        }
    }

    private void OpenPickupDetailWindow()
    {
        // Loads the pickup at the current banner index into the detail window, moves it to depth 0
        // and raises the backdrop shield; the shield stays up until the window is closed by one of
        // its buttons or a backdrop click.
        m_pickupDetail.SetPickup(StaticGameVarbs.ShopData.PickupList[m_currentPickupIndex]);
        GarbezaUIUtility.ZtoDepth(m_pickupDetail.gameObject, 0.0f);
        m_shield.SetEnable(true);
        m_frontShield.SetEnable(true, false);
        m_pickupDetail.Open(() =>
        {
            m_frontShield.SetEnable(false);
        });
    }
}
