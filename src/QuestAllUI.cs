/*
 * Runs a sliding popup that lists quests as rows in a scroll view, and it can scroll to one chosen
 * quest and flash its row. CreateQuestScrollView reuses, rebuilds or removes rows to match a quest
 * list, collects the reward icon ids the rows need, and records which quest to focus. Open and
 * Close play the position tween and track the popup state. After the popup opens, OpenListInit
 * either starts loading the icons or focuses right away. FocusQuestIndex sets a scrollbar target,
 * and Update then runs FocusAnimUpdate each frame until the bar arrives. When it arrives, the row
 * flashes, or the focus callback runs and input is turned back on.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class QuestAllUI : MonoBehaviour
{
    /// <summary>
    /// Snap threshold on the scrollbar value. Once the gap to the target is below 0.01, the chase
    /// ends and the bar is set exactly to the target.
    /// </summary>
    public const float NUMBER_POINT_MAX = 0.01f;

    protected GarbezaSystemText sysText { get { return Toolbox.Get<GarbezaSystemText>(); } }
    /// <summary>
    /// 演出系
    /// </summary>

    // ポップアップの種類
    public enum PopupState 
    {
        Close = 0,	//!< 閉まっている
        CloseAnimation,	//!< 閉じるアニメー中
        Open,	//!< 開いている
        OpenAnimation,	//!< 開くアニメ中
        NumOfState	//!< この列挙体の総数
    }
    //! 現在のポップアップ状態を参照する
    public PopupState m_popupState = PopupState.Close;	

    /// <summary>
    /// Passed to the focused row's PlayFlash when the chase ends with FlashFlag set. It is cleared
    /// after every chase ends, whether or not a flash ran.
    /// </summary>
    public System.Action QuestOpenFinishCallback;
    
    //現在の状態
    System.Action FocusAnimState;
    /// <summary>
    /// Runs one frame of the scroll chase that FocusQuestIndex starts through FocusAnimState. Both
    /// branches finish the same way: they clear FocusAnimState so Update stops calling this method,
    /// then either flash the row or run the focus callback. Last, they clear OpenQuestId so a later
    /// OpenListInit does not focus the same quest again.
    /// </summary>
    public void FocusAnimUpdate()
    {
        // With the skip flag from Open, the bar jumps to the target in the first frame and no lerp
        // runs.
        if(m_SkipFocusAnim)
        {
            ScrollBar.value = m_TargetPoint;
            FocusAnimState = null;
            if(FlashFlag)
            {
                // The flash path leaves input as it is and hands QuestOpenFinishCallback to the
                // row. m_OpenQuestIndex is a valid key here because FocusQuestIndex clears
                // FlashFlag when no row matched.
                QuestDisplayDict[m_OpenQuestIndex].PlayFlash(QuestOpenFinishCallback);
                FlashFlag = false;
            }
            else
            {
                if(FocusFinishCallback != null)
                {
                    FocusFinishCallback();
                    FocusFinishCallback = null;
                }
                // Turns input back on. CreateQuestScrollView turns it off when a focus quest id is
                // given, and a row click also turns it off.
                Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
            }
            QuestOpenFinishCallback = null;
            OpenQuestId = 0;
        }
        else
        {
            var DeltaTime = Toolbox.Get<global::TimeManager>().Dt();

            // The blend factor is m_ChaseSpeed times the frame delta, for example 10 × 0.016 =
            // 0.16 at about 60 frames per second.
            ScrollBar.value = Utility.Lerp(ScrollBar.value, m_TargetPoint, m_ChaseSpeed * DeltaTime);
            float range = m_TargetPoint - ScrollBar.value;
            // The test uses the signed difference, so a bar already at or above the target also
            // ends the chase on this frame.
            if(range < NUMBER_POINT_MAX)
            {
                ScrollBar.value = m_TargetPoint;
                FocusAnimState = null;
                if(FlashFlag)
                {
                    QuestDisplayDict[m_OpenQuestIndex].PlayFlash(QuestOpenFinishCallback);
                    FlashFlag = false;
                }
                else
                {
                    if(FocusFinishCallback != null)
                    {
                        FocusFinishCallback();
                        FocusFinishCallback = null;
                    }
                    Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(true);
                }
                QuestOpenFinishCallback = null;
                OpenQuestId = 0;
            }
        }
    }

    /// <summary>
    /// Stored by each Open call and cleared after it runs once at the end of a chase that has no
    /// flash.
    /// </summary>
    System.Action FocusFinishCallback;
    bool m_SkipFocusAnim;

    /// <summary>
    /// Row widgets keyed by row index from 0. The index also appears in each row's name, such as
    /// "Quest_03", which the click handler parses back into the index.
    /// </summary>
    Dictionary<int, StageNormalMenuUI> QuestDisplayDict = new Dictionary<int, StageNormalMenuUI>();
    //! クエストリストデータ。
    List<QuestData> m_QuestDataList = new List<QuestData>();
    //! アイコンバンドル。
    Dictionary<string, int> m_IconBundleList = new Dictionary<string, int>();


    /// <summary>
    /// One row's share of the scrollable range, used to turn a row index into a scrollbar value.
    /// For example, 10 rows 100 high in a panel 800 high give 100 / (1000 − 800) = 0.5.
    /// </summary>
    float m_cellhightpercent;
    /// <summary>
    /// Scrollbar value the chase moves toward. FocusQuestIndex clamps it to 0 or more.
    /// </summary>
    float m_TargetPoint;
    /// <summary>
    /// Row index of the focused quest, or -1 when no row in the current list has that id.
    /// </summary>
    int m_OpenQuestIndex;
    //! スクロールバーの追従スピード
    public float m_ChaseSpeed = 10.0f;


    /// <summary>
    /// Titleへの参照取得
    /// </summary>
    public UILabel Title{get;private set;}
    /// <summary>
    /// 閉じるへの参照取得
    /// </summary>
    public GarbezaUIButton CloseBtn{get;private set;}
    /// <summary>
    /// ふわっとポジションへの参照取得
    /// </summary>
    public TweenPosition TwPos{get;private set;}
    /// <summary>
    /// レベルボタンオールへの参照取得
    /// </summary>
    public LevelBtnAllUI LvBtnAllUI{get;private set;}
    /// <summary>
    /// スクロールビューへの参照取得
    /// </summary>
    public UIScrollView ScrollView{get;private set;}
    /// <summary>
    /// スクロールバーへの参照取得
    /// </summary>
    public UIScrollBar ScrollBar{get;private set;}
    /// <summary>
    /// グリッドへの参照取得
    /// </summary>
    public UIGrid Grid{get;private set;}
    /// <summary>
    /// クエスト数
    /// </summary>
    public int MenuNum{get;private set;}
    /// <summary>
    /// Quest id to focus once the list is ready. 0 means none; the end of a chase resets it to 0.
    /// </summary>
    public int OpenQuestId{get;set;}
    /// <summary>
    /// When set, the focused row has its button and items hidden while it waits. The chase then
    /// ends with a flash instead of the focus callback, and focusing waits until the icons have
    /// loaded.
    /// </summary>
    public bool FlashFlag{get;set;}

    /// <summary>
    /// Caches child components by fixed paths. Each lookup returns at its first miss, which leaves
    /// that reference and all later ones null, and also skips the resets of OpenQuestId and
    /// FlashFlag at the end.
    /// </summary>
    void Awake()
    {
        GameObject obj = null;
        bool bRes = false;

        //遷移参照
        {
            TweenPosition Cmp = null;
            if(!Utility.ComponentNullCheck<TweenPosition>(gameObject,out Cmp))
                return;
            TwPos = Cmp;
        }

        //タイトル
        {
            bRes = Utility.FindChildNullCheck(gameObject.transform,"TitleAll/TitleText",out obj);
            UILabel Cmp = null;
            if(!bRes || !Utility.ComponentNullCheck<UILabel>(obj,out Cmp))
                return;
            Title = Cmp;
        }
        //閉じる
        {
            bRes = Utility.FindChildNullCheck(gameObject.transform,"CloseAll/Close",out obj);
            GarbezaUIButton Cmp = null;
            if(!bRes || !Utility.ComponentNullCheck<GarbezaUIButton>(obj,out Cmp))
                return;
            CloseBtn = Cmp;
        }
        //レベルボタンオール
        {
			bRes = Utility.FindChildNullCheck(gameObject.transform,"LevelBtnAll" ,out obj);
			if(!bRes)
                return;
            LvBtnAllUI = Utility.SetComponent<LevelBtnAllUI>(obj);
		}
        //スクロールビュー
        {
            bRes = Utility.FindChildNullCheck(gameObject.transform,"ScrollAll/ScrollView",out obj);
            UIScrollView Cmp = null;
            if(!bRes || !Utility.ComponentNullCheck<UIScrollView>(obj,out Cmp))
                return;
            ScrollView = Cmp;

        }
        //スクロールバー
        {
            bRes = Utility.FindChildNullCheck(gameObject.transform,"ScrollAll/ScrollBar",out obj);
            UIScrollBar Cmp = null;
            if(!bRes || !Utility.ComponentNullCheck<UIScrollBar>(obj,out Cmp))
                return;
            ScrollBar = Cmp;
        }
        //グリッド
        {
            // Searched under the ScrollView object, so this has to come after the ScrollView
            // lookup.
            bRes = Utility.FindChildNullCheck(ScrollView.gameObject.transform,"Grid",out obj);
            UIGrid Cmp = null;
            if(!bRes || !Utility.ComponentNullCheck<UIGrid>(obj,out Cmp))
                return;
            Grid = Cmp;
        }
        OpenQuestId = 0;
        FlashFlag = false;
    }

    /// <summary>
    /// Drives the focus chase: FocusAnimState holds FocusAnimUpdate while a chase runs and null
    /// otherwise.
    /// </summary>
    void Update()
    {
        //一つずつ追従
        if(FocusAnimState != null)
            FocusAnimState();

    }


    /// <summary>
    /// 現在のクエスト描画ステートを返す
    /// </summary>
    public bool IsFocusAnim
    {
        // Delegate equality compares the target and the method, so this is true only while
        // FocusAnimState holds this instance's FocusAnimUpdate.
        get{return FocusAnimState == new System.Action(FocusAnimUpdate) ? true : false;}
    }
    /// <summary>
    /// 現在の状態ポップアップ状態を取得し
    /// </summary>
    public PopupState NowPopupState
    { 
        get{ return m_popupState; }
    }
    /// <summary>
    /// 現在の状態が開いているか
    /// </summary>
    public bool IsOpen
    {
        // Counts the opening animation as open, so an Open call during the tween takes the
        // already-open path.
        get {  return (m_popupState == PopupState.Open || m_popupState == PopupState.OpenAnimation) ? true : false; }
    }
    /// <summary>
    /// 現在の状態が閉じているのか
    /// </summary>
    public bool IsClose
    {
        // Counts the closing animation as closed, so a second Close during the tween runs its
        // callback at once, before the tween ends.
        get{ return (m_popupState == PopupState.Close || m_popupState == PopupState.CloseAnimation) ? true : false;}
    }

    public bool IsIconFinish{get; private set;}              // 全部のアイコンの読み込み完了したか？

    /// <summary>
    /// When icons are needed, it starts the icon load with CreateIconFinishCallback as the
    /// completion. With no icons, it focuses right away if a quest id is pending.
    /// </summary>
    public void OpenListInit()
    {
        if(m_IconBundleList != null && m_IconBundleList.Count > 0)
        {
            IconCacheLoader.CreateOrderList( m_IconBundleList.Keys.ToArray(), CreateIconFinishCallback );
            if(OpenQuestId != 0)
            {
                // In a flash, the focus waits for CreateIconFinishCallback, which calls
                // FocusQuestIndex once the row icons are built.
                if(!FlashFlag)
                    FocusQuestIndex(OpenQuestId);
            }
        }
        else if(OpenQuestId != 0)
            FocusQuestIndex(OpenQuestId);
    }

    /// <summary>
    /// 閉じる関数
    /// </summary>
    /// <param name="IsAnimation">アニメーションするかどうか</param>
    /// <param name="finishCallback">閉じた後のコールバック</param>
    public void Close(bool IsAnimation = true,Action finishCallback = null)
	{
        // An already closed or closing popup only runs the callback.
        if(IsClose)
        {
            if(finishCallback != null)
                finishCallback();
            return;
        }

        if(!IsAnimation)
		{
			//演出なし（=ポジションセットで良い）
            gameObject.transform.localPosition = TwPos.from;
            m_popupState = PopupState.Close;
            TwPos.tweenFactor = 0.0f;

            if(finishCallback != null)
                finishCallback();

            return;
		}

        // Set before the tween starts, so IsClose is already true while the popup slides out.
        m_popupState = PopupState.CloseAnimation;

        System.Action Close_cb = ()=>
        {
			m_popupState = PopupState.Close;
            TwPos.enabled = false;
            if(finishCallback != null)
                finishCallback();

            return;
        };


        //アニメーションする
        EventDelegate EvtDlgt = new EventDelegate(()=>
        {

            Close_cb();
        });
        // Because it is one-shot, this handler is dropped after it fires and does not run again on
        // a later tween of TwPos.
        EvtDlgt.oneShot = true;
		TwPos.SetOnFinished(EvtDlgt);
		TwPos.PlayReverse();
        Toolbox.Get<SoundManager>().PlaySe( "PLAY_SE_0007", this.gameObject, null );
    }
    /// <summary>
    /// 開く関数
    /// </summary>
    /// <param name="IsShowAnimation">アニメーションするかどうか</param>
    /// <param name="openFinishCallback">開いた直後に呼ばれるコールバック</param>
    /// <param name="focusFinishCallback">フォーカス移動後に呼ばれるコールバック</param>
    public void Open(bool IsShowAnimation, bool focusAnimSkip,System.Action openFinishCallback = null, System.Action focusFinishCallback = null)
    {
        // Every call replaces the focus skip flag and the focus callback, even when the popup is
        // already open.
        IsIconFinish = false;
        m_SkipFocusAnim = focusAnimSkip;
        FocusFinishCallback = focusFinishCallback;
        // Reopening an open popup does not replay the tween. It only refreshes the list and runs
        // the open callback.
        if(IsOpen)
        {
            OpenListInit();
            if(openFinishCallback != null)
            {
                openFinishCallback();
            }
             return;
        }
        
        
        if(!IsShowAnimation)
		{
			//演出なし（=ポジションセットで良い）
            gameObject.transform.localPosition = TwPos.to;
            m_popupState = PopupState.Open;
            TwPos.tweenFactor = 1.0f;
            OpenListInit();
            if(openFinishCallback != null)
            {
                openFinishCallback();
            }
            return;
		}

        
        TwPos.enabled = true;
        m_popupState = PopupState.OpenAnimation;      
        // When skipping, the list init and any focus start now, while the tween plays. Otherwise
        // they wait for the tween's finish handler.
        if(m_SkipFocusAnim)
        {
            OpenListInit();
        }
        //アニメーションする
		EventDelegate EvtDlt = new EventDelegate(()=>
        {
            m_popupState = PopupState.Open;
            // Refreshes the scroll view position now that the tween has finished.
            ScrollView.UpdatePosition();
			if(!m_SkipFocusAnim)
            {
                OpenListInit();
            }   
            if(openFinishCallback != null)
            {
                openFinishCallback();
            }
        });
        EvtDlt.oneShot = true;
		TwPos.SetOnFinished(EvtDlt);
		TwPos.PlayForward();
        Toolbox.Get<SoundManager>().PlaySe( "PLAY_SE_0006", this.gameObject, null  );
    }
   /// <summary>
    /// スクロールビューのダミー生成　最初の生成
    /// </summary>
    public void CreateQuestScrollViewDummy()
    {
        // Builds a fixed five-row placeholder list: rows 0 and 4 are StoryPrologue and rows 1 to 3
        // are Battle. It only creates rows whose index is missing from QuestDisplayDict.
        int QuestNum = 5;
        QuestType eQuestType = QuestType.Battle;

        MenuNum = (int)QuestNum;
        for(int i = 0; i < MenuNum; i++)
        {
            if(QuestDisplayDict.Count == 0 || !QuestDisplayDict.ContainsKey(i)) 
            {
                if(i == 0 || i == QuestNum - 1)
                {
                    eQuestType = QuestType.StoryPrologue;
                }
                else
                {
                    eQuestType = QuestType.Battle;
                }
                QuestDisplayDict[i] = BaseStageMenuUI.QuestCreateUI(Grid.gameObject,eQuestType,"Quest_" + i.ToString().PadLeft(2,'0')) as StageNormalMenuUI;
        
            }

        }
        UpdateScrollAllReset();

        // Same row share as in CreateQuestScrollView. For example, 5 rows 100 high in a panel 300
        // high give 100 / 200 = 0.5.
        float widthPercent = QuestNum * Grid.cellHeight - ScrollView.panel.height;
        m_cellhightpercent = (float)Grid.cellHeight /  widthPercent;
    }


    /// <summary>
    /// クエストスクロールビューの生成
    /// </summary>
    /// <param name="questList">クエストリスト</param>
    /// <param name="questDifficulty">クエスト難易度タイプ</param>
    /// <param name="stageIndex">プロローグか</param>
    /// <param name="cpData">キャンペーンデータ</param>
	/// <param name="focusquestId">フォーカスするクエスト=0で無し</param>
    public void CreateQuestScrollView(List<QuestData> questList,QuestDifficulty questDifficulty, int stageIndex ,QuestCampaignData cpData,int focusquestId = 0 ,Action<int,List<QuestData>> finishCallback = null)
    {
        // Brings the row widgets in line with questList and fills each row with its data, campaign
        // label and click handlers. It collects the reward icon ids into m_IconBundleList for the
        // next OpenListInit, then trims extra rows and recomputes the scroll share. A nonzero
        // focusquestId is stored in OpenQuestId and input is turned off until the chase ends.
        QuestType eQuestType = QuestType.Battle;
        // The campaign label shows on every row when the campaign's difficulty list contains
        // questDifficulty.
        bool IsCpFlg = CampaignCheck(questDifficulty,cpData);

        //サイズ更新
        if(questList == null || questList.Count == 0)
        {
            //クエストリストがいない場合はすべてのクエストを削除する 一応
            for(int i = 0 ; i < MenuNum; i++)
                DestroyScrollView(i);

            // An empty or null list removes all rows and keeps the list as given. MenuNum and the
            // icon set are emptied.
            MenuNum = 0;
            m_IconBundleList = new Dictionary<string, int>();
            m_QuestDataList = questList;
            return;
        }

        MenuNum = questList.Count;
        m_IconBundleList = new Dictionary<string, int>();
        for(int QuestIndex = 0; QuestIndex < MenuNum; QuestIndex++)
        {
            //生成されているボタンと違う場合 破棄 作り直す
            if(!(QuestDisplayDict.Count == 0 ||  !QuestDisplayDict.ContainsKey(QuestIndex)))
            {
                // A row whose widget type differs from the quest's type is destroyed here. The
                // check below then builds a new one of the right type.
                if(questList[QuestIndex].Type != QuestDisplayDict[QuestIndex].Type)
                {
                    DestroyScrollView(QuestIndex);
                }
            }

            //リストが空 もしくは、稼働しているボタンの数が足りない場合
            if(QuestDisplayDict.Count == 0 ||  !QuestDisplayDict.ContainsKey(QuestIndex)) 
            {
                eQuestType = questList[QuestIndex].Type;
                QuestDisplayDict[QuestIndex] = BaseStageMenuUI.QuestCreateUI(Grid.gameObject,eQuestType,"Quest_" + QuestIndex.ToString().PadLeft(2,'0')) as StageNormalMenuUI;
            }

            // Sets the lock title on a prologue quest only when stageIndex is 0, the quest's Age
            // is not Another, and the player's age differs from it.
            if(StaticGameVarbs.PlayerUserStatus.MyAge != questList[QuestIndex].Age && questList[QuestIndex].Age != AgeType.Another
               && stageIndex == 0 && questList[QuestIndex].Type == QuestType.StoryPrologue) 
            {
                //ロックメッセージ
                questList[QuestIndex].LockTitle = sysText.GetText("StageSelect_25");
            }

            //データ設定
            QuestDisplayDict[QuestIndex].SetQuestData(questList[QuestIndex]);

            //状態に合わせて異なる演出をさせる
            if(OpenQuestId == questList[QuestIndex].Id && FlashFlag)
            {
                // For the quest waiting to flash, the button and item group are hidden until the
                // flash.
                QuestDisplayDict[QuestIndex].SetBtnActive(false);
                var updater = QuestDisplayDict[QuestIndex] as StageQuestNormalMenuUI;
                if(updater != null)
                    updater.ItemAllObj.SetActive(false);
            }

            if(IsCpFlg)
                QuestDisplayDict[QuestIndex].SetCampaignData(cpData.Title,cpData.LeftSecCount);
            else
                QuestDisplayDict[QuestIndex].SetCampaignData(String.Empty,0);

            //コールバック
            QuestDisplayDict[QuestIndex].MenuBtn.ClickCallback = null;
            // Turns input off on click. It comes back on when FocusAnimUpdate finishes without a
            // flash.
            QuestDisplayDict[QuestIndex].MenuBtn.ClickCallback = (btn)=>
            {
                Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);
            };

            QuestDisplayDict[QuestIndex].MenuBtn.FinishCallback = null;
            QuestDisplayDict[QuestIndex].MenuBtn.FinishCallback = (btn)=>{

                // Takes the row index from the parent object's name. For example, "Quest_03"
                // splits into two parts and gives 3; any other number of parts logs an error and
                // stops.
                var tmp = btn.gameObject.transform.parent.name.Split('_');
                if(tmp.Length != 2)
                {
                    Console.LogError("questIndex Error", true);
                    return;
                }

                int mIndex = int.Parse(tmp[1]);

                // Hands over m_QuestDataList as it is at click time, so the handler sees the
                // latest list.
                if(finishCallback != null)
                    finishCallback(mIndex,m_QuestDataList);
            };

            
            //プレゼントアイコン
            for(int i = 0, num = questList[QuestIndex].ItemList.Count; i < num; i++)
            {
                // Works as a set of icon ids, and the value is always 1. A reward's unit icon is
                // added too when the reward has a unit.
                m_IconBundleList[questList[QuestIndex].ItemList[i].IconId] = 1;
                if(questList[QuestIndex].ItemList[i].Unit == null) continue;
                m_IconBundleList[questList[QuestIndex].ItemList[i].Unit.IconId] = 1;
            }
           
        }

        // Takes the row count before any removal, then destroys every key at or past the new list
        // length. For example, 8 rows and 5 quests remove rows 5 to 7. This relies on the keys
        // running from 0 with no gaps.
        for(int i = QuestDisplayDict.Count, j = 0; j < i; j++)
        {
            if(j >= questList.Count)
                DestroyScrollView(j);
        }

        m_QuestDataList = questList;
        // With no icons to load, the Battle rows' indicators are hidden here and the icon
        // completion step runs at once, instead of after IconCacheLoader finishes.
        if(m_IconBundleList.Count == 0)
        {
            for(int QuestIndex = 0; QuestIndex < MenuNum; QuestIndex++)
            {
                if(QuestDisplayDict[QuestIndex].Type == QuestType.Battle)
                {
                    var data = QuestDisplayDict[QuestIndex] as StageQuestNormalMenuUI;
                    if(data != null)
                        data.TwIndicator.gameObject.SetActive(false);
                    else
                        Console.LogError("data.TwIndicator.gameObject.SetActive as StageQuestNormalMenuUI Error", true);
                }
            }

            CreateIconFinishCallback();
        }

        UpdateScrollAllReset();
        //100大きければ　1.0/内容量％　0.8 - 10項目(2) = 1.0/2 -> 30%移動
        //100小さければ 　0.0 でStart

        float widthPercent = MenuNum * Grid.cellHeight - ScrollView.panel.height;
        // A list that fits inside the panel gives 0, and then FocusQuestIndex targets 1.0 for
        // every row.
        m_cellhightpercent = widthPercent > 0.0f ? (float)Grid.cellHeight /  widthPercent : 0.0f;

        if(focusquestId != 0)
        {
            OpenQuestId = focusquestId;
            Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);
        }
    }
    /// <summary>
    /// スクロールビューのリセット
    /// </summary>
    void UpdateScrollAllReset()
    {
        // Resets the scroll position, lays out the grid again and updates the scrollbars. It runs
        // after rows are added or removed.
        ScrollView.ResetPosition();
        Grid.Reposition();
        ScrollView.UpdateScrollbars();
    }
    /// <summary>
    /// スクロールビューの破棄
    /// </summary>
    void DestroyAllScrollView()
    {
        // Takes the row count first, because DestroyScrollView removes entries while the loop
        // runs.
        for(int i = QuestDisplayDict.Count, j = 0;j < i ;j++)
            DestroyScrollView(j);
    }
    /// <summary>
    /// スクロールビューの破棄
    /// </summary>
    void DestroyScrollView(int ListId)
    {
        // Detaches the row from the grid before the destroy, so a Grid.Reposition in the same
        // frame no longer counts it.
        QuestDisplayDict[ListId].gameObject.transform.parent = null;
        GameObject.Destroy(QuestDisplayDict[ListId].gameObject);
        QuestDisplayDict.Remove(ListId);
    }
    /// <summary>
    /// キャンペーンのチェック
    /// </summary>
    /// <returns></returns>
    bool CampaignCheck(QuestDifficulty questDifficulty, QuestCampaignData cpData)
    {
        // A null campaign or a null difficulty list means no campaign.
        if(cpData == null)
            return false;

        if(cpData.DifficultyList == null)
            return false;

        for(int i = 0; i < cpData.DifficultyList.Count; i++)
        {
            if(cpData.DifficultyList[i] == questDifficulty)
                return true;
        }

        return false;
    }
    /// <summary>
    /// アイコン生成後コールバック
    /// </summary>
    public void CreateIconFinishCallback()
    {
        
        // Runs when the row icons are ready, or directly when there are none. It builds the reward
        // icons on the Battle rows and then starts any pending flash focus.
        for(int i = 0; i < MenuNum; i++)
        {
            if(QuestDisplayDict[i] == null)
                continue;

            // Story rows have no reward icons. Only the flash target's button is hidden.
            if(QuestDisplayDict[i].Type != QuestType.Battle)
            {
                var data = QuestDisplayDict[i] as StageStoryNormalMenuUI;
                if(OpenQuestId == m_QuestDataList[i].Id && FlashFlag)
                    data.SetBtnActive(false);
                continue;
            }

            var updater = QuestDisplayDict[i] as StageQuestNormalMenuUI;
            // A Battle quest whose state is the default QuestState shows no items.
            if(m_QuestDataList[i].State != default(QuestState))
            {
                updater.ItemAllObj.SetActive(true);
                for(int j = 0; j < updater.qIcnAllData.Count; j++)
                {
                    if(j < m_QuestDataList[i].ItemList.Count)
                    {//要素ある

                        //未取得
                        if(m_QuestDataList[i].ItemList[j].QuestRewardState == ItemData.QuestItemState.NotGet)
                        {
                            //？クエスチョンアイコン
                            updater.qIcnAllData[j].IconPos.SetActive(false);
                            // An unearned reward shows the question icon in place of the item
                            // icon.
                            updater.qIcnAllData[j].QuestionIcon.gameObject.SetActive(true);
                            
                        }
                        else
                        {
                            updater.qIcnAllData[j].IconPos.SetActive(true);
                            updater.qIcnAllData[j].QuestionIcon.gameObject.SetActive(false);
                           
                            //子供に存在してるかどうか？ しているならば削除
                            if(updater.qIcnAllData[j].IconPos.transform.childCount != 0)
                            {
                                // Destroys the icon from a previous fill before creating a new
                                // one, so refilling a row does not stack icons.
                                GameObject.Destroy(updater.qIcnAllData[j].Icon.gameObject);
                                updater.qIcnAllData[j].Icon = null;
                            }

                            //入手済みクエストの場合

                            updater.qIcnAllData[j].Icon = BaseIconUI.CreateUI(updater.qIcnAllData[j].IconPos,BaseIconUI.ICON_TYPE.S,m_QuestDataList[i].ItemList[j].Type,m_QuestDataList[i].ItemList[j].IconId);
                            updater.qIcnAllData[j].Icon.SetItemData(m_QuestDataList[i].ItemList[j]);
                           
                            updater.qIcnAllData[j].Icon.InputUI.ClickCallback = null;
                            // Clicking a reward icon only plays the row button's click sound.
                            updater.qIcnAllData[j].Icon.InputUI.ClickCallback = (inp)=>
                            {
                                updater.MenuBtn.PlaySeClick();
                            };
                           
                        }

                        //状態に合わせた演出
                        if(OpenQuestId == m_QuestDataList[i].Id && FlashFlag)
                        {
                            // The flash target's items and button stay hidden until it flashes.
                            updater.ItemAllObj.SetActive(false);
                            updater.SetBtnActive(false);
                        }
                    }
                    else
                    {
                        //要素が無い部分のアイコンやTween位置は非表示
                        updater.qIcnAllData[j].QuestionIcon.gameObject.SetActive(false);
                        // Icon slots past the quest's reward count are hidden.
                        updater.qIcnAllData[j].IconPos.SetActive(false);
                    }

                
                }

                updater.TwIndicator.gameObject.SetActive(false);
            }
            else
            {
                updater.ItemAllObj.SetActive(false);
            }
        }

        // Starts the deferred focus for a flash, which OpenListInit skipped while the icons
        // loaded.
        if(OpenQuestId != 0 && FlashFlag)
            FocusQuestIndex(OpenQuestId);
    }
    /// <summary>
    /// クエストのフォーカスアニメーション
    /// </summary>
    /// <param name="questId"></param>
    public void FocusQuestIndex(int questId)
    {
        // Ignored while a chase is already running.
        if(FocusAnimState != null)
            return;
        m_OpenQuestIndex = -1;
        // Keeps the last row whose quest id matches.
        for(var i = 0;i < MenuNum;i++)
        {
            if(questId != m_QuestDataList[i].Id) continue;

            m_OpenQuestIndex = i;
        }
        // With no row to flash, the chase ends on the non-flash path.
        if(m_OpenQuestIndex < 0) FlashFlag = false;

        if(MenuNum < m_OpenQuestIndex)
            return ;

        // The last row maps to 1.0, and each row before it subtracts one row share. With a share
        // of 0.5 and 10 rows, row 9 gives 1.0, row 7 gives 0.0 and row 6 gives −0.5, which is
        // clamped to 0.
        float range = 1.0f - ( m_cellhightpercent * ((MenuNum - 1) - m_OpenQuestIndex));
        //も一個はみ出していた場合は
        if( range < 0.0f ) 
            range =  0.0f;

        m_TargetPoint = range;
        // Starts the chase: Update calls FocusAnimUpdate each frame from now on.
        FocusAnimState = FocusAnimUpdate;
    }


    /// <summary>
    /// 難易度バッジ表示のモジュール
    /// </summary>
    public void SetDifficultyBadges( List<QuestDifficulty> DifficultyList )
    {
        //見えないようにする。
        LvBtnAllUI.SetBadgeActionAll( false );

        // All badges were hidden first, so a null or empty list leaves none showing and clears any
        // badges from an earlier call.
        if ( DifficultyList == null || DifficultyList.Count == 0 )
        { 
            return; 
        }

        for( int i = 0; i < DifficultyList.Count; i++ )
        {
            LvBtnAllUI.SetBadgeAction( DifficultyList[ i ], true );
        }
    }

    /// <summary>
    /// ストーリークエストタイプ文字
    /// </summary>
    public static string QuestTypeToString(QuestType type)
    {
        // Types that no case matches return the empty string.
        string QuestTypeStr = String.Empty;
        switch(type)
        {
            case QuestType.Battle:
            {
                QuestTypeStr = "Quest";
                break;
            }

            case QuestType.StoryPrologue:
            case QuestType.StoryEpilogue:
            {
                QuestTypeStr = "Story";
                break;
            }
        }
        return QuestTypeStr;
    }
}
