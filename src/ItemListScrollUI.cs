/*
 * Shows a scrolling grid of weapon and costume items in a popup frame, creating icons only for the
 * rows that fit on screen and recycling them as the list scrolls. CreateScrollIconAll builds one
 * empty anchor object per row under the main grid and grows a dummy sprite to the full content
 * height, so the scroll view and bar span every row. It also builds a limited set of row "drums",
 * each holding ListMax icons. Every frame, Update turns the scroll bar value into a starting row,
 * moves each drum under the anchor of the row it now shows and refills its icons from m_itemList.
 * Tapping an icon maps its drum and slot back to an item index and opens a weapon or costume
 * detail popup on a panel drawn above the list, while Open and Close drive the frame and the input
 * shield.
 */
using UnityEngine;
using System.Collections.Generic;

// アイテムリストのスクロールUI
public class ItemListScrollUI : MonoBehaviour 
{

    #region メンバ
    /// <summary>
    /// Added to StartAt for the detail panel's render queue, so with StartAt 3000 the detail popups
    /// render from 3050, above the scroll panel.
    /// </summary>
    private const int            DetailPanelOffSet = 50;        //コスチュームUIのデプス調整(Detail)
    /// <summary>
    /// Set only on the first CreateScrollIconAll call; later calls keep this list and ignore the
    /// list passed in.
    /// </summary>
    private List<ItemData>       m_itemList;                    //リストの一覧(アイテム全リスト)
    /// <summary>
    /// Icons in drum order: drum d, slot s sits at d * ListMax + s, which is not the item's own
    /// index once drums are recycled.
    /// </summary>
    private List<GachaIconBaseAllUI>  m_itemListDisplay;         //リストの一覧(表示用)
    private bool                 m_isRenderQueue;               //レンダーキューをセットしたかどうか
    private CommonOpenClose      m_openClose;                   //フレーム
    private InputShieldUI        m_shield;                      //シールド
    private GarbezaUIText           m_titleText;    //タイトルテキスト

    /// <summary>
    /// Parent of both detail popups; its render queue is set from StartAt in CreateScrollIconAll.
    /// </summary>
    private UIPanel m_detailPanel;            // [DetailPanelOffSet]
    private ItemWeaponDetailUI m_statusWeaponDetailData;          // 詳細データ
    private ItemCostumeDetailUI m_statusCostumeDetailData;          // 詳細データ

    /// <summary>
    /// Columns per row; used both to count rows and to turn a drum and slot pair into an item
    /// index.
    /// </summary>
    [SerializeField] private int ListMax = 5;                  //一行あたりの表示数
    /// <summary>
    /// When false, no detail popups are created and taps on icons do not open one.
    /// </summary>
    private bool m_detailFlag = true;

    /// <summary>
    /// One empty anchor per list row, laid out by m_gridUI; a drum is reparented onto an anchor to
    /// appear at that row's position.
    /// </summary>
    private List<GameObject>     m_scrollPointObj;                              // スクロールする1ページ分
    /// <summary>
    /// The recycled rows, m_numListMax of them; entry d is the object created as Dram_(d+1).
    /// </summary>
    private GameObject[]         m_scrollDramObjs;                              // 表示するオブジェクト郡
    /// <summary>
    /// Row each drum currently shows; this value times ListMax plus a slot gives the item index.
    /// </summary>
    private int[]                m_scrollDramIndexs;                            // 表示する一ページ郡の数値
    private UIScrollView         m_scrollView;                                  // スクロールビュー
    private UIScrollBar          m_scrollBar;                                   // スクロールバー
    private UIGrid               m_gridUI;                                      // スクロールUI本体
    private UISprite             m_arrowUP;                                     // スクロールバーUIパーツ
    private UISprite             m_arrowDown;                                   // スクロールバーUIパーツ
    /// <summary>
    /// Its height grows by one cell per row so the scroll content spans the whole list even though
    /// only a few rows hold icons.
    /// </summary>
    private UISprite             m_dummySprite;                                 // スクロールバーUIパーツ


    /// <summary>
    /// Stays false if any child lookup in Awake fails, which makes Update, Open, Close and
    /// SetShieldEnable do nothing.
    /// </summary>
    private bool                 m_isCanInitialize = false;                     //初期化済み
    /// <summary>
    /// Drum count: rows that fit in the clip region, plus one or two spare rows when the list is
    /// taller than the view.
    /// </summary>
    private int                  m_numListMax;                                  //表示できる列の数
    /// <summary>
    /// Row count, rounded up so a partly filled last row still counts.
    /// </summary>
    private int                  m_listNum;                                     //表示列数
    private int                  m_nowIndex;                                    //ステータスを表示しているアイテムリストのインデックス
    /// <summary>
    /// First row shown by drum 0, derived each frame from the scroll bar value.
    /// </summary>
    private int                  m_listStartPoint;                              //列基準のスクロールビューの開始地点(最大位置のみで詰まり対策)

    #endregion  [メンバ]

    #region プロパティ

    /// <summary>
    /// 開いているかの判定
    /// </summary>
    public bool IsOpen
    {
        get{ return m_openClose.IsOpen; }
    }

    /// <summary>
    /// 閉じているかの判定
    /// </summary>
    public bool IsClose
    {
        get{ return m_openClose.IsClose; }
    }

    /// <summary>
    /// モデル生成クラス
    /// </summary>
    protected ModelCreator modelCreator { get { return Toolbox.Get<ModelCreator>(); } }

    /// <summary>
    /// 画面管理情報
    /// </summary>
    protected GarbezaScreenManager ScreenManager { get { return Toolbox.Get<GarbezaScreenManager>(); } }

    /// <summary>
    /// 入力シールド クリックコールバック
    /// </summary>
    public System.Action ShieldClickCallback { get; set; }

    /// <summary>
    /// 閉じるボタン
    /// </summary>
    public GarbezaUIButton CloseBtn { get; private set; }    

    #endregion [プロパティ]

    #region Unity
    // Awake
    private void Awake()
    {
        // ------------------------------------------------------------------------------------------------    
        // コンポーネント 初期化
        // ------------------------------------------------------------------   
        //閉じるボタン
        GarbezaUIButton closeBtn = null;
        //スクロールビューのクリッピングパネル
        UIPanel panel = null;

        // The lookups short-circuit in order, so a lookup that searches under m_openClose,
        // m_scrollBar or m_scrollView runs only after that parent was found.
        if(!Utility.FindChildAndComponentNullCheck(gameObject, "DetailPanel", out m_detailPanel)
            || !Utility.FindChildAndComponentNullCheck(gameObject, "ScrollPopUp", out m_openClose)
            || !Utility.FindChildAndComponentNullCheck(m_openClose.gameObject, "TitleAll/Text", out m_titleText)
            || !Utility.FindChildAndComponentNullCheck(gameObject, "Shield", out m_shield)
            || !Utility.FindChildAndComponentNullCheck(m_openClose.gameObject, "ScrollView", out m_scrollView)
            || !Utility.FindChildAndComponentNullCheck(m_openClose.gameObject, "ScrollView", out panel)
            || !Utility.FindChildAndComponentNullCheck(m_openClose.gameObject, "ScrollBar",  out m_scrollBar)
            || !Utility.FindChildAndComponentNullCheck(m_scrollBar.gameObject, "ArrowUP", out m_arrowUP)
            || !Utility.FindChildAndComponentNullCheck(m_scrollBar.gameObject, "ArrowDown", out m_arrowDown)
            || !Utility.FindChildAndComponentNullCheck(m_scrollView.gameObject, "Grid", out m_gridUI)
            || !Utility.FindChildAndComponentNullCheck(m_scrollView.gameObject, "Dummy", out m_dummySprite)
            || !Utility.FindChildAndComponentNullCheck(m_openClose.gameObject, "CloseAll/CloseButtom", out closeBtn))
        {
            // Any missing part leaves m_isCanInitialize false.
            return;
        }

        // Outside the scene object named Scene2DWork the input shield starts switched off; Open
        // turns it on again.
        if (Toolbox.Get<SceneManager>().CurrentSceneObject.name != "Scene2DWork")
        {
            m_shield.SetEnable(false, false);
        }

        // 閉じるボタン
        CloseBtn = closeBtn;
        // スクロールビューの幅と高さを決める
       
        m_dummySprite.width = (int)panel.finalClipRegion.z;
        // The z of NGUI's finalClipRegion is the clip width, so the dummy spans the view
        // horizontally; its height starts at zero and grows per row in CreateScrollIconAll.
        m_dummySprite.height = 0;

        // -------------------------------------------------------------------------------------------------------------
        // インスタンスの初期化
        // -------------------------------------------------------------------------------------------------------------
        m_isCanInitialize = true;
    }

    
    // スタート
    private void Start()
    {
        // Runs after Awake, so m_shield is already resolved when the handler is registered.
        SetShieldClickCallback();
    }

    // 更新
    private void Update()
    {
        if(!m_isCanInitialize)
        {
            return;
        }
        // ---------------------------------------------------------------------------------------------------------
        // アローサイズの変更(拡大率)
        // ---------------------------------------------------------------------------------------------------------
        m_arrowUP.alpha = m_scrollBar.alpha;
        // The arrows copy the scroll bar's alpha so they fade together with it.
        m_arrowDown.alpha = m_scrollBar.alpha;

        // ---------------------------------------------------------------------------------------------------------
        // 表示の更新
        // ---------------------------------------------------------------------------------------------------------
        {
            // Maps the bar value 0..1 onto a start row; with 10 rows and 6 drums this is (10 - 5)
            // * value, so 0.5 gives row 2 and 1.0 gives row 5.
            m_listStartPoint = (int)((m_listNum - (m_numListMax - 1)) * m_scrollBar.value);
            
            // At the very bottom the product reaches one past the last usable start, so it is
            // pulled back to m_listNum - m_numListMax (4 in the example). The last drum then lands
            // on row 9, not on an anchor index that does not exist.
            if(m_listStartPoint == m_listNum - (m_numListMax - 1))
            {
                m_listStartPoint = m_listNum - m_numListMax;
            }

            // With fewer rows than drums (the start then truncates to 0 or goes negative) no
            // recycling is needed and every icon is refreshed in place.
            if(m_listStartPoint < 0 || m_listNum < m_numListMax)
            {
                ScrollUpdate();
                return;
            }

            // Before CreateScrollIconAll both counts are 0, so the start works out to 0 and
            // neither branch above fires; this null check is what stops those early frames.
            if (m_scrollDramIndexs == null)
                return;

            DramScrollUpdate();
        }
    }

    // 破棄
    public void Destroy()
    {    
        // Only the references to the detail popups are dropped; their GameObjects are not
        // destroyed here.
        m_statusWeaponDetailData = null;
        m_statusCostumeDetailData = null;
    }
    #endregion  [Unity]

    #region メソッド
    // --------------------------------------------------------------------
    ///BackAll用
    ///(全て表示)スクロール非表示更新処理
    ///リストが5未満の場合
    // --------------------------------------------------------------------
    private void ScrollUpdate()
    {
        // Used when every row has its own drum, so item i and display icon i match one to one.
        for(int i = 0; i < m_itemList.Count; i++)
        {
            UpdateIconUI(m_itemList[i], m_itemListDisplay[i]);
        }
    }
    // --------------------------------------------------------------------
        ///Backall用
        ///(全て表示)スクロールビュー更新処理
        ///リストが5以上の場合
    // --------------------------------------------------------------------
    private void DramScrollUpdate()
    {
        // スクロールビューの更新(切り取った中での更新)
        for(int scrollDramIndex = 0; scrollDramIndex < m_numListMax; scrollDramIndex++)
        {
            // 実際のインデックスを入れる
            m_scrollDramIndexs[scrollDramIndex] = m_listStartPoint + scrollDramIndex;
            // スクロールポイントめがけて動かす
            m_scrollDramObjs[scrollDramIndex].transform.SetParent(m_scrollPointObj[m_scrollDramIndexs[scrollDramIndex]].transform, false);
            // リスト5(lineMax)列分回す
            for(int itemIndex = 0; itemIndex < ListMax; itemIndex++)
            {
                // 実際に最大リストの座標
                int indexMax = m_scrollDramIndexs[scrollDramIndex] * ListMax + itemIndex;
                // 格納してる表示してるデフォ＋リストの一覧内の座標
                int npIndex = scrollDramIndex * ListMax + itemIndex;

                // Each drum has just been reparented with worldPositionStays false, so it takes
                // its new row anchor's position. With start row 4, drum 1 and slot 2, the row is
                // 5, indexMax is 27 and npIndex is 7. The break stops at the end of the created
                // icons.
                if(npIndex >= m_itemListDisplay.Count)
                    break;

                // 実際のリストから多いなら
                if(indexMax >= m_itemList.Count)
                {
                    // 非表示
                    m_itemListDisplay[npIndex].gameObject.SetActive(false);
                }
                else
                {
                    // アクティブにして更新
                    m_itemListDisplay[npIndex].gameObject.SetActive(true);
                    // Slots beyond the last item, which only occur in the final partial row, are
                    // hidden above; every other slot is shown and refilled from its item.
                    UpdateIconUI(m_itemList[indexMax], m_itemListDisplay[npIndex]);
                }
            }        
        }
    }

    

    // --------------------------------------------------------------------
    /// シールドクリック時のコールバック設定
    /// InputPartsUIにクリックした瞬間に、コールバックが設定されているかどうか
    /// でクリックとして判定されてしまうので、予め登録しておいて、
    /// 設定されているかだけチェックすると良いかもしれない。
    /// 実行の場合、シールドを消したりして消した方が良い。
    // --------------------------------------------------------------------
    private void SetShieldClickCallback()
    {
        if(m_shield == null)
        {
            Console.LogError( "m_shield = null");
            return;
        }

        if(m_shield.InputParts == null)
        {
            Console.LogError("m_shield.InputParts = null");
            return;
        }

        // The handler is registered once and reads ShieldClickCallback at click time, so callers
        // can set or change that property later without registering again.
        m_shield.InputParts.ClickCallback = (inputParts) => 
        {
            if(ShieldClickCallback != null) 
            {
                ShieldClickCallback();        
            }
        };
    }


    // --------------------------------------------------------------------
    /// <summary>
    /// スクロールビュー生成(アイテムグリッド)
    /// </summary>
    /// <param name="OriginalItemList">データベースで取っているデータリスト</param>
    /// <param name="StartAt">リストのレンダーキュー開始値</param>
    /// <param name="DetailFlag">詳細表示するかどうかのフラグ</param>
    // --------------------------------------------------------------------    
    public void CreateScrollIconAll(List<ItemData> OriginalItemList, int StartAt, bool DetailFlag)
    {
            // 一番上から始める
            m_listStartPoint = 0;
            // Must be set before any UpdateIconUI call below, since that method uses it to decide
            // whether icons get detail callbacks.
            m_detailFlag = DetailFlag;

            if(m_detailFlag)
            {
                // Detail popups are created under m_detailPanel on each call with DetailFlag true,
                // and their lock buttons are then shown.
                m_statusWeaponDetailData = ItemWeaponDetailUI.Create(m_detailPanel.gameObject, "ItemWeaponDetailUI");
                m_statusCostumeDetailData = ItemCostumeDetailUI.Create(m_detailPanel.gameObject, "ItemCostumeDetailUI");
                LockActive(true);
            }

            //第一次生成時に利用したソートリストを使いまわす
            if(m_itemList == null)
            {
                m_itemList = OriginalItemList;
            }
            // Row count rounded up: 23 items give 23 / 5 = 4 full rows, plus 1 for the remainder,
            // so 5 rows.
            m_listNum = (int)m_itemList.Count / ListMax;
            ///「m_itemList.Count % ListMax」ソートで多くもグリッドが5未満のリスト対処
            if(m_itemList.Count % ListMax != 0)
            {
                m_listNum += 1;
            }

            //スクロールビューの表示領域から-1のリストを作る。
            m_numListMax = (int)(m_scrollView.panel.finalClipRegion.w / m_gridUI.cellHeight);

            // With clip height 400 and cell height 100 the base is 4 drums. Five rows (500) exceed
            // 400 + 50, giving 6 drums; four rows (400) exceed neither limit and stay at 4. The
            // spare drums cover rows that are only partly visible while scrolling.
            if (m_gridUI.cellHeight * m_listNum > m_scrollView.panel.finalClipRegion.w + m_gridUI.cellHeight*0.5f)
            {
                m_numListMax += 2;
            }
            else if (m_gridUI.cellHeight * m_listNum > m_scrollView.panel.finalClipRegion.w )
            {
                m_numListMax += 1;                
            }

            // UIPanelのレンダーキュー起動
            if(!m_isRenderQueue)
            {
                // Render queues are set only on the first call; StartAt has no effect on later
                // calls.
                m_isRenderQueue = true;
                m_detailPanel.startingRenderQueue = (StartAt + DetailPanelOffSet);
                m_scrollView.panel.startingRenderQueue = StartAt;     
            }

            // -------------------------------------------------------------------
            // オブジェクト初期化部
            // 基本的にリストと同じ規模生成して購読
            // -------------------------------------------------------------------
            {
                // オブジェクトがあるならオブジェクトのみ削除
                if(m_scrollPointObj != null)
                {
                    // The layout is reset before surplus row anchors are removed; anchors for rows
                    // that still exist are kept and reused.
                    m_gridUI.Reposition();
                    m_scrollView.ResetPosition();
                    for(int i = m_scrollPointObj.Count - 1; i >= 0; i--)
                    {
                        // リストが生成したオブジェクトより小さいならデストロイ
                        if(i >= m_listNum)
                        {
                            // Walking from the end keeps RemoveAt from shifting entries not yet
                            // visited.
                            GameObject.Destroy(m_scrollPointObj[i]);
                            m_scrollPointObj.RemoveAt(i);
                        }
                    }
                } 
                else
                {
                    // スクロールポイントを初期化(順番に表示できる場所)
                    m_scrollPointObj = new List<GameObject>();
                }
                // リストのデストロイ
                if(m_scrollDramObjs != null)
                {
                    for(int i = 0; i < m_scrollDramObjs.Length; i++)
                    {
                        // Every drum is destroyed along with the icons under it; all drums and
                        // icons are rebuilt below.
                        GameObject.Destroy(m_scrollDramObjs[i]);
                    }
                }            
            }
            // UIを5個おきに表示するための入れ物確保
            m_scrollDramObjs = new GameObject[m_numListMax];
            // Sized to the drum count even when the list has fewer rows, so trailing entries can
            // stay unset; Update then takes the ScrollUpdate path, which does not touch them.
            m_scrollDramIndexs = new int[m_numListMax];
            m_itemListDisplay = new List<GachaIconBaseAllUI>();
            // ダミーのハイト初期化
            m_dummySprite.height = 0;
            // 行リストの数だけ回す
            for(int line = 0; line < m_listNum; line++)
            {
                // 行リスト保存する場所がなければ作る
                if(m_scrollPointObj.Count <= line)
                {
                    // One anchor per row, named Item_All_1, Item_All_2 and so on, parented to the
                    // main grid so its Reposition stacks them by cellHeight.
                    m_scrollPointObj.Add(GarbezaUIUtility.CreateGameObject("Item_All_" + (line + 1), m_gridUI.gameObject));
                }

                // ダミーサイズを1ずつ増やしていく(-1の行分)
                m_dummySprite.height += (int)m_gridUI.cellHeight;

                // 表示できるスクロール分しか生成しない
                if(line >= m_scrollDramObjs.Length)
                    continue;

                // スクロールするレコードをサイクルするために登録する
                m_scrollDramIndexs[line] = line;
                // スクロールドラム作成
                m_scrollDramObjs[line] = GarbezaUIUtility.CreateGameObject("Dram_" + (line + 1), m_scrollPointObj[line]);
                // このドラムのグリッドを生成
                UIGrid gridUI = Utility.SetComponent<UIGrid>(m_scrollDramObjs[line]);              
                // Each drum lays out its icons with the main grid's cell size, ListMax per line.
                gridUI.cellHeight = m_gridUI.cellHeight;
                gridUI.cellWidth = m_gridUI.cellWidth;
                gridUI.maxPerLine = ListMax;
                string path = GameConst.MENU_RESOURCE_PATH + "GachaResultBase_Org";
                // LIST_MAX(5)じゃなくリストのカウントの数まで
                for(int lp = 0; lp < ListMax; lp++)
                {
                    bool ret = false;
                    // 5未満のリストが降ってきたら
                    if (m_itemList.Count <= line * ListMax + lp)
                    {
                        // The items ran out inside the last row, so the final layout steps that
                        // follow the loop are done here before leaving.
                        gridUI.Reposition();
                        m_gridUI.Reposition();
                        m_scrollView.ResetPosition();
                        return;
                    }
                    // ベース生成
                    GameObject scrollIconObj = GarbezaUIUtility.CreateGameObject("IconAll_" + line + "_" + lp, m_scrollDramObjs[line], path);
                    // ベースからパスを取得して生成
                    GachaIconBaseAllUI gachaIcon = null;
                    // The object name IconAll_line_slot is what GetDramAndSelectIndex later
                    // parses; line here equals the drum index, because drums are built only for
                    // the first rows.
                    ret = Utility.ComponentNullCheck(scrollIconObj, out gachaIcon);
                    // なければ、リターン
                    if(!ret) return;
                    // 他UIのスクロールにアクセスできないように
                    gachaIcon.ScrollView = m_scrollView;
                    // 更新処理
                    UpdateIconUI(m_itemList[line * ListMax + lp], gachaIcon);
                    // Added in drum-major order, matching the npIndex layout that DramScrollUpdate
                    // uses.
                    m_itemListDisplay.Add(gachaIcon);
                }
                // グリッドのリポジション
                gridUI.Reposition();
            }
            m_gridUI.Reposition();
            m_scrollView.ResetPosition();

    }

    // --------------------------------------------------------------------
    // リストの情報を更新し、アイコン生成
    // @param (ItemData)Idata アイテムのリスト情報
    // @param (GachaIconBaseAllUI)Ddata 更新先のスクロール表示リスト
    // --------------------------------------------------------------------
    public void UpdateIconUI(ItemData Idata, GachaIconBaseAllUI Ddata)
    {
        // リストのタイプの判定、代入
        string path = GameConst.CATEGORYICON_RESOURCE_PATH;
        string TypeStr = string.Empty;
        const string  iconName = "Icon";

        // Icons are reused for different items, so the UI for the other item type is removed
        // before the matching one is built. The icon resource becomes the category path plus
        // CostumeIcon_M or WeaponIcon_M.
        switch(Idata.Type)
        {
            //コスチューム
            case ItemType.Costume:
            {
                if(Ddata.WeaponUi != null)
                {
                    Ddata.RemoveWeaponUI();
                }
                TypeStr = "Costume";
                path += TypeStr + iconName + "_M";
                Ddata.CreateCostumeUI(Ddata.name, path, () =>
                {
                    
                });
                Ddata.CostumeUi.SetCostumeData(Idata.Costume);
                if(m_detailFlag)
                {
                    // Costume handlers are set only when detail display is on. They are assigned,
                    // not added, so the per-frame refresh replaces them instead of stacking them.
                    Ddata.CostumeUi.InputUI.ClickCallback = (inp) =>
                    {
                        ScreenManager.SetEventReceiver(false);
                        ShowPopUpStatus(inp.transform.parent.name);                        
                    };
                    // Pressing down blocks screen events. A release that was neither a long tap
                    // nor a drop counts as a click, and any other release restores events.
                    Ddata.CostumeUi.InputUI.PressCallback = (inp, press) =>
                    {
                        if(press)
                        {
                            ScreenManager.SetEventReceiver(false);
                        }
                        else if(!inp.IsLongTap && !inp.IsDrop)
                        {
                            Ddata.CostumeUi.InputUI.ClickCallback(inp);
                        }
                        else
                        {
                            ScreenManager.SetEventReceiver(true);
                        }
                    };
                    // A long tap opens the popup unless the list is being dragged.
                    Ddata.CostumeUi.InputUI.LongTapCallback = (inp) =>
                    {
                        if(inp.IsDrag) return;

                        ScreenManager.SetEventReceiver(false);
                        ShowPopUpStatus(inp.transform.parent.name);
                    };                   
                }
                break;
            }
            //武器
            case ItemType.Weapon:
            {
                if(Ddata.CostumeUi != null)
                {
                    Ddata.RemoveCostumeUI();
                }
                TypeStr = "Weapon";
                path += TypeStr + iconName + "_M";
                Ddata.CreateWeaponUI(Ddata.name, path, null);
                Ddata.WeaponUi.SetWeaponData(Idata.Weapon, Idata.Unit);
                if(m_detailFlag)
                {
                    // When m_detailFlag is false no click callback is set here, and the press
                    // callback below skips it on release.
                    Ddata.WeaponUi.InputUI.ClickCallback = (inp) =>
                    {
                        ShowPopUpStatus(inp.transform.parent.name); 
                    };
                }
                // Press and long-tap handlers are set whatever m_detailFlag is.
                Ddata.WeaponUi.InputUI.PressCallback = (inp, press) =>
                {
                    if(press)
                    {
                        ScreenManager.SetEventReceiver(false);
                    }
                    else if(!inp.IsLongTap && !inp.IsDrop && Ddata.WeaponUi.InputUI.ClickCallback != null)
                    {
                        Ddata.WeaponUi.InputUI.ClickCallback(inp);
                    }
                    else
                    {
                        ScreenManager.SetEventReceiver(true);
                    }
                };
                // Goes to ShowPopUpStatus, which shows nothing when m_detailFlag is false.
                Ddata.WeaponUi.InputUI.LongTapCallback = (inp) =>
                {
                    if(inp.IsDrag) return;

                    ShowPopUpStatus(inp.transform.parent.name);
                };
                break;
            }
        }

        // Newボタン
        if (Idata.NewGet != 0)
        {
            // A nonzero NewGet shows the new marker and zero hides it; both branches matter
            // because icons are reused.
            Ddata.SetNewActive(true);
        }
        else
        {
            Ddata.SetNewActive(false);
        }

        // Lockボタン
        if (Idata.Lock != 0)
        {
            // Same rule for the lock marker, driven by Lock.
            Ddata.SetLockActive(true);
        }
        else
        {
            Ddata.SetLockActive(false);
        } 
        
    }



    // ステータスの表示
    private void ShowPopUpStatus(string indexStr)
    {
        ScreenManager.SetEventReceiver(false);
        //---------------------------------------------------------------------
        //パネルの選択のドラム、選択内のインデックス取得
        int DramIndex = -1;
        int SelectIndex = -1;

        // The tapped object's parent is expected to carry the IconAll_drum_slot name. The parsed
        // drum is mapped through m_scrollDramIndexs to the row it currently shows, so IconAll_1_2
        // on a drum showing row 5 gives item 27 and display icon 7.
        GetDramAndSelectIndex(indexStr, out DramIndex, out SelectIndex);

        //選択してるスクロールUIリスト内のインデックス番号
        m_nowIndex = m_scrollDramIndexs[DramIndex] * ListMax + SelectIndex;
        int ListAt = DramIndex * ListMax + SelectIndex;

        //解放したCategory1でリストを使いまわしているので同じリストは表示させない
        if(m_detailFlag)
        {
            // The item comes from the whole list and the icon from the display list, each using
            // its own index computed above.
            ShowWepCosStatusPopUp(m_itemList[m_nowIndex], m_itemListDisplay[ListAt]);
        }
    }

    //選んだUIドラムとインデックスを取得
    private void GetDramAndSelectIndex(string DramName, out int DramIndex, out int SelectIndex)
    {
        // Splits a name such as IconAll_1_2 on underscores; part 1 is the drum and part 2 the
        // slot. A part that fails to parse yields 0, because TryParse sets its output to zero on
        // failure.
        string str = DramName;
        string[] words = str.Split('_');

        if(words.Length < 1)
        {
            Console.LogError("GetDramAndSelectIndex Length Error Name = " + str);
        }

        // ドラム番号
        int dr = -1;
        // 選んだスクロールの位置
        int sc = -1;

        if (!int.TryParse(words[1], out dr))
        {
            Console.LogError("GetDramAndSelectIndex dramIndex TryParse Error dramIndex =" + dr);
        }
        DramIndex = dr;
        if (!int.TryParse(words[2], out sc))
        {
            Console.LogError("GetDramAndSelectIndex selectIndex TryParse Error selectIndex =" + sc);
        }
        SelectIndex = sc;
    }

    /// <summary>
    /// フレーム表示
    /// </summary>
    /// <param name="finishCallback">完了コールバック</param>
    public void Open(System.Action finishCallback = null)
    {
        if(!m_isCanInitialize)
        {
            Console.LogError( "Not Initialize");
            return;
        }
        // The frame object is activated before its open animation starts, and the shield is
        // enabled so its clicks reach ShieldClickCallback.
        m_openClose.gameObject.SetActive (true);
        m_shield.SetEnable(true, true);
        m_openClose.Open(finishCallback);
    }
    
    /// <summary>
    /// フレーム非表示
    /// </summary>
    /// 注意：閉じた後、何か起動するのなら、コールバックがあって起動した方が良い。
    /// （閉じる前に起動するとウィンドウが入力を受け付けなくなるかもなので）
    public void Close(System.Action finishCallback = null)
    {
        if(!m_isCanInitialize)
        {
            Console.LogError( "Not Initialize");
            return;
        }

        // After the close animation the shield goes off and the caller's callback runs while the
        // frame is still active; only then is the frame deactivated.
        m_openClose.Close(() =>
        {
             m_shield.SetEnable (false, false);
            
             if(finishCallback != null)
             {
                 finishCallback();
             }
                     
            
            m_openClose.gameObject.SetActive (false);
        });
    }

    /// <summary>
    /// シールドの有効設定
    /// </summary>
    /// @param (bool)isEnable trueではシールドを有効化する falseでは無効化する
    private void SetShieldEnable(bool isEnable)
    {
        if(!m_isCanInitialize)
        {
            Console.LogError( "Not Initialize");
            return;
        }

        m_shield.SetEnable(isEnable,isEnable);
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// このゲームオブジェクトと子のゲームオブジェクトのdepthをオフセット分だけ加算する。
    /// </summary>
    /// <param name="Offset">オフセット</param>
    // --------------------------------------------------------------------
    public void ZtoDepth(int Offset = 0)
    {
        GarbezaUIUtility.ZtoDepth(this.gameObject,Offset);
    }

    /// <summary>
    /// 鍵ボタン表示
    /// </summary>
    public void LockActive(bool tf)
    {
        // Touches only the detail popups that exist; before CreateScrollIconAll runs with
        // DetailFlag true, this does nothing.
        if(m_statusCostumeDetailData != null)
        {
            m_statusCostumeDetailData.SetLockButtonVisible(tf);
        }
        if(m_statusWeaponDetailData != null)
        {
            m_statusWeaponDetailData.SetLockButtonVisible(tf);
        }
    }

    public void ShowWepCosStatusPopUp(ItemData Idata, GachaIconBaseAllUI Ddata)
    {    
        //表示しているなら
        if(m_statusWeaponDetailData.IsOpen || m_statusCostumeDetailData.IsOpen)
        {
            // While either detail popup is open, further taps only restore screen events and are
            // otherwise ignored.
            ScreenManager.SetEventReceiver(true);
            return;
        }

        // Scrolling on the tapped icon stays off until its popup finishes closing.
        Ddata.SetScrllEnabled(false);
        // Weaponならパネル生成
        if (Ddata.WeaponUi != null)
        {
            if (m_statusWeaponDetailData == null)
            {
                Console.LogError("m_statusWeaponDetailData null");
            }

            Vector3 width = m_statusWeaponDetailData.gameObject.transform.parent.transform.localPosition;
            // Initialize receives the item and the z of the popup parent's local position, cast to
            // int.
            m_statusWeaponDetailData.Initialize(Idata, true, (int)width.z);
            m_statusWeaponDetailData.Title.SystemID = "txt_itemlist_0008";
            m_statusWeaponDetailData.CenterButton.SystemID = "txt_sys_0014";
            m_statusWeaponDetailData.CenterButton.ClickCallback = (button) =>
            {
                ScreenManager.SetEventReceiver(false);
            };
            // Both the centre button's finish and a shield click close the popup; after the close
            // animation, scrolling on the icon and screen events are enabled again.
            m_statusWeaponDetailData.CenterButton.FinishCallback = (button)=>
            {
                m_statusWeaponDetailData.Close(()=>
                {
                    Ddata.SetScrllEnabled(true);
                    ScreenManager.SetEventReceiver(true);
                });
            };
            m_statusWeaponDetailData.ShieldClickCallback = () => 
            {
                ScreenManager.SetEventReceiver(false);
                m_statusWeaponDetailData.Close(()=>
                {
                    Ddata.SetScrllEnabled(true);
                    ScreenManager.SetEventReceiver(true);
                });
            };

            // Screen events return once the open animation completes.
            m_statusWeaponDetailData.Open(()=>
            {
                ScreenManager.SetEventReceiver(true);
            });
        }
        //Costumeならパネル生成
        if (Ddata.CostumeUi != null)
        {
            if (m_statusCostumeDetailData == null)
            {
                Console.LogError("m_statusCostumeDetailData null");
            }

            Vector3 width = m_statusCostumeDetailData.gameObject.transform.parent.transform.localPosition;
            // Follows the same sequence as the weapon popup, with its own title text ID.
            m_statusCostumeDetailData.Initialize(Idata, true, (int)width.z);
            m_statusCostumeDetailData.Title.SystemID = "txt_itemlist_0009";
            m_statusCostumeDetailData.CenterButton.SystemID = "txt_sys_0014";
            m_statusCostumeDetailData.CenterButton.ClickCallback = (button)=>
            {
                ScreenManager.SetEventReceiver(false);
            };
            m_statusCostumeDetailData.CenterButton.FinishCallback = (button)=>
            {
                m_statusCostumeDetailData.Close(()=>
                {
                    Ddata.SetScrllEnabled(true);
                    ScreenManager.SetEventReceiver(true);
                });
            };
            m_statusCostumeDetailData.ShieldClickCallback = ()=>
            {
                ScreenManager.SetEventReceiver(false);
                m_statusCostumeDetailData.Close(()=>
                {
                    Ddata.SetScrllEnabled(true);
                    ScreenManager.SetEventReceiver(true);
                });
            };

            m_statusCostumeDetailData.Open(()=>
            {
                ScreenManager.SetEventReceiver(true);
            });
        }
        ScreenManager.SetEventReceiver(true);
    }

    /// <summary>
    /// タイトルのテキスト設定
    /// </summary>
    /// <param name="title"></param>
    public void SetTitleText(string title)
    {
        if(m_titleText == null)
        {
            Console.LogError( "m_titleText = null");
            return;
        }
        m_titleText.Text = title;
    }

    /// <summary>生成</summary>
    /// <param name="Name">オブジェクト名</param>
    /// <param name="Zoffset">Depth</param>
    public static ItemListScrollUI CreateScrollUI(GameObject Parent, string Name = "ItemListScrollUI", int Zoffset = 0)
    {
        // リソースから生成
        bool ret = false;
        GameObject viewObj = null;
        ItemListScrollUI baseUI = null;
        // The prefab is loaded from VIEW_RESOURCE_PATH plus Name, and the new object takes that
        // name; null is returned if the prefab lacks this component.
        viewObj = GarbezaUIUtility.CreateGameObject(Name, Parent, GameConst.VIEW_RESOURCE_PATH + Name);
        ret = Utility.ComponentNullCheck(viewObj, out baseUI);

        // コンポーネントがなければリターン
        if(!ret) return null;
            
        // The depth offset is applied to this object and all its children.
        baseUI.ZtoDepth(Zoffset);
        
        return baseUI;
    }

    #endregion [メソッド]
}
