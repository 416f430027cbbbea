/*
 * Runs the window shown when the player holds more items than allowed, with buttons to expand
 * storage, enhance or sell. Awake binds those buttons; each one switches off screen input on press
 * and runs its Send...Button method on FinishCallback. Expanding either shows a limit message or
 * opens the warehouse window and closes this one. Enhancing and selling set the item-list state in
 * StaticGameVarbs, record the current scene and post a server request. SceneChange takes a success
 * flag and either fades into the item list or restores input. CreateUI finds or instantiates the
 * prefab in a screen-manager layer and attaches this component.
 */
using UnityEngine;

/// <summary>
/// アイテムのオーバー時に表示する共通ウィンドウ(在庫拡張、強化、売却)
/// </summary>
public class OwnedOverWindowUI : MonoBehaviour
{
    /// <summary>
    /// アイテム数の点滅用カラートゥイーン
    /// </summary>
    private TweenColor m_TwColor;

    /// <summary>
    /// ウィンドウ開閉クラス
    /// </summary>
    public CommonOpenClose TwOpneClose { get; private set; }
    
    /// <summary>
    /// アイテム数
    /// </summary>
    public UILabel ItemNum { get; private set; }

    /// <summary>
    /// ボタン(在庫を拡張する)
    /// </summary>
    public GarbezaUIButton BoxExtensionBtn { get; private set; }

    /// <summary>
    /// ボタン(強化する)
    /// </summary>
    public GarbezaUIButton ReinforceBtn { get; private set; }

    /// <summary>
    /// ボタン(売却する)
    /// </summary>
    public GarbezaUIButton SaleBoxBtn { get; private set; }

    /// <summary>
    /// 画面シールド
    /// </summary>
    public GameObject Shield { get; private set; }

    /// <summary>
    /// ウィンドウアニメーションの完了コールバック(＊注意　存在しないことが前提のコールバック)
    /// </summary>
    public System.Action FinishCallback { get; set; }

    /// <summary>
    /// スクリーンマネージャ
    /// </summary>
    protected GarbezaScreenManager ScreenManager
    {
        get
        {
            return Toolbox.Get<GarbezaScreenManager>();
        }
    }

    /// <summary>
    /// 文章管理データベースオブジェクト取得.
    /// </summary>
    protected GarbezaSystemText SystemText
    {
        get
        {
            return Toolbox.Get<GarbezaSystemText>();
        }
    }

    /// <summary>
    /// ロジック系初期化処理
    /// </summary>
    void Awake()
    {
        //------------------------------------------------------------------------------

        GameObject go;
        GarbezaUIButton btn;

        // Common path prefix for the three buttons; it is reassigned below for the count label.
        string useLayerPath = "WindowAll/BodyAll/ContentAll/ButtonAll/";

        // A missing button is skipped and its property stays null, while a button object without
        // the component ends Awake early.
        if (Utility.FindChildNullCheck(this.gameObject.transform, useLayerPath + "AddStockButton", out go) == true)
        {
            if (Utility.ComponentNullCheck(go, out btn) == false)
            {
                return;
            }

            BoxExtensionBtn = btn;

            //ボタンの押下時コールバックの設定
            BoxExtensionBtn.ClickCallback = (GarbezaUIButton button) =>
            {
                // Input is turned off on press; it comes back on after Close in the extension
                // path, before the limit message at the warehouse maximum, or in SceneChange for
                // the server paths.
                ScreenManager.SetEventReceiver(false);
            };

            //問い合わせ完了時コールバックの設定
            BoxExtensionBtn.FinishCallback = (GarbezaUIButton button) =>
            {
                // Whether storage can be expanded is checked only when the button's finish event
                // fires.
                SendBoxExtensionDoneButton();
            };
        }

        if (Utility.FindChildNullCheck(this.gameObject.transform, useLayerPath + "ReinforceButton", out go) == true)
        {
            if (Utility.ComponentNullCheck(go, out btn) == false)
            {
                return;
            }

            ReinforceBtn = btn;

            //ボタンの押下時コールバックの設定
            ReinforceBtn.ClickCallback = (GarbezaUIButton button) =>
            {
                ScreenManager.SetEventReceiver(false);
            };

            //問い合わせ完了時コールバックの設定
            ReinforceBtn.FinishCallback = (GarbezaUIButton button) =>
            {
                SendReinforceDoneButton();
            };
        }

        if (Utility.FindChildNullCheck(this.gameObject.transform, useLayerPath + "SaleButton", out go) == true)
        {
            if (Utility.ComponentNullCheck(go, out btn) == false)
            {
                return;
            }

            SaleBoxBtn = btn;

            //ボタンの押下時コールバックの設定
            SaleBoxBtn.ClickCallback = (GarbezaUIButton button) =>
            {
                ScreenManager.SetEventReceiver(false);
            };

            //問い合わせ完了時コールバックの設定
            SaleBoxBtn.FinishCallback = (GarbezaUIButton button) =>
            {
                SendBoxSaleDoneButton();
            };
        }

        //------------------------------------------------------------------------------

        useLayerPath = "WindowAll/BodyAll/ContentAll/OwnedNumberAll/";

        // The count label must carry both a UILabel and a TweenColor; if either is missing, Awake
        // stops before the open/close and shield lookups.
        if (Utility.FindChildNullCheck(this.gameObject.transform, useLayerPath + "Num", out go) == true)
        {
            UILabel label;
            TweenColor tw;
            if (Utility.ComponentNullCheck(go, out label) == false)
            {
                return;
            }
            if (Utility.ComponentNullCheck(go, out tw) == false)
            {
                return;
            }
            ItemNum         = label;
            this.m_TwColor  = tw;
        }

        //ウィンドウ開閉
        if (Utility.FindChildNullCheck(this.gameObject.transform, "WindowAll", out go) == true)
        {
            CommonOpenClose twOC;
            if (Utility.ComponentNullCheck(go, out twOC) == false)
            {
                return;
            }
            TwOpneClose = twOC;
        }

        //見えないシールド
        if (Utility.FindChildNullCheck(this.gameObject.transform, "Shield", out go) == true)
        {

            // Kept as a GameObject and toggled by Open and Close.
            Shield = go;
        }
    }

    /// <summary>
    /// Start
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// Update
    /// </summary>
    void Update()
    {

    }

    /// <summary>
    /// 数値のセット
    /// </summary>
    /// <param name="sData"></param>
    public void SetParameter(UserStatusData sData)
    {
        // Shows the carried count over the capacity, for example "98/100".
        ItemNum.text = sData.CarryItemNow.ToString() + "/" + sData.CarryItemMax.ToString();
    }
    
    /// <summary>
    /// 透過を見せて開くWindow
    /// </summary>
    public void Open(System.Action finishCallback = null)
    {
        // The shield and blinking start before the open animation, so input is blocked from the
        // first frame.
        Shield.SetActive(true);
        this.m_TwColor.enabled = true;
        TwOpneClose.Open(finishCallback);
    }
    
    /// <summary>
    /// 透過を見せて閉じるWindow
    /// </summary>
    public void Close(System.Action finishCallback = null)
    {
        // After the close animation, the caller's callback runs first, then the blink stops and
        // the shield is hidden.
        TwOpneClose.Close(() =>
        {
            // ウィンドウアニメーション完了コールバック呼び出し
            if (finishCallback != null)
            {
                finishCallback();
            }
            
            this.m_TwColor.enabled = false;
            Shield.SetActive(false);
        });
    }

    /// <summary>
    /// 在庫拡張完了ボタン押下処理
    /// </summary>
    public void SendBoxExtensionDoneButton()
    {
        //在庫拡張が可能かを調べて
        if (StaticGameVarbs.PlayerUserStatus.CarryItemMax >= StaticGameVarbs.ServiceStatus.WarehouseMax)
        {
            // The message box gets a single button label.
            string[] btnArray = { SystemText.GetText("txt_sys_0001") };

            // 入力受付を戻す
            ScreenManager.SetEventReceiver(true);

            // 拡張上限のメッセージ表示
            MessageBoxManager manager = Toolbox.Get<MessageBoxManager>();
            // Input is restored before the message appears, so the message box can take taps; the
            // window stays open because of the return below.
            manager.SetActive(
                    SystemText.GetText("Ruby_Warehouse_004"),                   // 倉庫在庫拡張確認メッセージ
                    SystemText.GetText("Ruby_Warehouse_001"),                   // 倉庫拡張ボタン
                    22,                                                 // 倉庫拡張
                    btnArray,
                    null,
                    true,
                    null,
                    MessageBoxManager.MsBtnActionType.Always);          // 常時表示可能
            return;
        }

        //拡張が可能であれば
        WarehouseExtensionManager manage = Toolbox.Get<WarehouseExtensionManager>();
        // The warehouse window opens first, then this window closes, and input is restored only
        // after the close animation.
        manage.ShowWarehouseWindow();

        //コールバックの設定
        Close(() =>
        {
            ScreenManager.SetEventReceiver(true);
        });
    }

    /// <summary>
    /// 強化完了ボタン押下処理
    /// </summary>
    public void SendReinforceDoneButton()
    {
        // ホームと強化画面を行き来したときに選択データを保持するため
        // ここで初期化する
        StaticGameVarbs.EnhancementStatus = null;

        // ホームと倉庫を行き来したときに状態を
        // 保持するためここで再読み込み
        StaticGameVarbs.ItListType = ItemListType.SelectBase;
        // Resets the item list to base selection, all categories, ascending order. The current
        // scene name is then recorded and the EnhancementItems request is posted, and input stays
        // off until SceneChange.
        StaticGameVarbs.FilCategory = FilterCategory.All;
        StaticGameVarbs.ListOrderType = ListOrder.Ascend;

        // 遷移する前のシーンを記録しておく
        StaticGameVarbs.EquipItemOverSceneName = Toolbox.Get<SceneManager>().CurrentSceneObject.name;

        //(Cueue)サーバーにポストして送る
        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.EnhancementItems, string.Empty);
    }

    /// <summary>
    /// 倉庫売却完了ボタン押下処理
    /// </summary>
    public void SendBoxSaleDoneButton()
    {
        // Sets the warehouse list to all categories sorted by sale price, highest first. The scene
        // name is then recorded and the CarryItems request is posted, and input stays off until
        // SceneChange.
        StaticGameVarbs.ItListType = ItemListType.Warehouse;
        StaticGameVarbs.FilCategory = FilterCategory.All;
        StaticGameVarbs.SoCategory = SortCategory.SalePrice;
        StaticGameVarbs.ListOrderType = ListOrder.Descend;

        // 遷移する前のシーンを記録しておく
        StaticGameVarbs.EquipItemOverSceneName = Toolbox.Get<SceneManager>().CurrentSceneObject.name;

        //(Cueue)サーバーにポストして送る
        Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.CarryItems, string.Empty);
    }

    /// <summary>
    /// 一覧遷移を呼ぶタイミング
    /// </summary>
    /// <param name="fSuccess"></param>
    public void SceneChange(bool fSuccess)
    {
        // On success, a fade to black runs, and the lambda passed to it calls FinishCallback once,
        // closes the window, and pushes the item list scene.
        if (fSuccess == true)
        {
            // アイテム一覧へ
            ScreenMaskFade.Run(
                    FadeType.Normal,
                    Color.black,
                    0.0f,
                    0.2f,
                    1.0f,
                    0.2f,
                    true,
                    () =>
                    {
                        // ウィンドウアニメーション完了コールバック呼び出し
                        if (FinishCallback != null)
                        {
                            FinishCallback();
                            // Cleared after the call so that a later success does not run the same
                            // callback again.
                            FinishCallback = null;
                        }

                        // ウィンドウを閉じる
                        Close(() =>
                        {
                            // Input comes back only after the close animation; the scene push
                            // below starts without waiting for it.
                            ScreenManager.SetEventReceiver(true);
                        });

                        //アイテム一覧遷移
                        Toolbox.Get<SceneManager>().PushScene("SceneItemList");
                    },
                    true);

        }
        else
        {
            // 失敗したらもう一回入力を受け付けるようにする
            ScreenManager.SetEventReceiver(true);
        }
    }

    /// <summary>
    /// レイヤーの切替
    /// </summary>
    /// <param name="Offset"></param>
    public void ZtoDepth( int Offset = 0)
    {
        // Passes straight to the shared helper on this object, with the optional offset.
        GarbezaUIUtility.ZtoDepth(this.gameObject, Offset);
    }

    /// <summary>
    /// UI生成
    /// </summary>
    /// <returns></returns>
    public static OwnedOverWindowUI CreateUI(GarbezaScreenManager.Layer layer = GarbezaScreenManager.Layer.FrontGUI, string name = "AnchorOwnedOverWindow")
    {
        OwnedOverWindowUI rbCtrl = null;

        // An existing object with this name in the layer is reused, so repeated calls do not
        // create a second window.
        GameObject ownedOverObj = Toolbox.Get<GarbezaScreenManager>().GetGameObject(layer, name);

        // 手持ちオーバーwindowの追加
        if (ownedOverObj == null)
        {
            // Instantiates the common prefab into the layer's panel and registers it with the
            // screen manager.
            ownedOverObj = GarbezaUIUtility.CreateGameObject(name, Toolbox.Get<GarbezaScreenManager>().GetPanel(layer), GameConst.COMMON_RESOURCE_PATH + "AnchorOwnedOverWindow");
            Toolbox.Get<GarbezaScreenManager>().AddObject(layer, ownedOverObj, true);
        }
        
        // Still null means creating it failed; the error is logged and no component is returned.
        if (ownedOverObj == null)
        {
            Console.LogError("Miss OwnedOverWindowUI Create");
            return null;
        }

        //シーン生成物の取得
        GameObject go;
        // The component goes on the OwnedOverWindow child under FILE_DEF_PATH, and null is
        // returned if that child is missing.
        if (Utility.FindChildNullCheck(ownedOverObj.transform, GameConst.FILE_DEF_PATH + "/OwnedOverWindow", out go) == true)
        {
            rbCtrl = Utility.SetComponent<OwnedOverWindowUI>(go);
        }
        return rbCtrl;
    }
}
