/*
 * Manages a sliding panel that lists an event's quests in a scroll view. It builds one menu object
 * per quest, stacks the menus vertically, loads banners and drop-item icons, and can scroll to a
 * chosen quest and flash it. CreateQuestScrollView reuses, replaces or destroys menus keyed by
 * list index and records the quest to focus in OpenQuestId. Open then slides the panel in, and
 * OpenAnimInit starts icon loading and the focus. Focusing runs as the State delegate, called from
 * Update each frame until the scroll bar reaches its target; it then either plays the quest's
 * flash or runs the focus callback and restores screen input.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class EventQuestAllUI : MonoBehaviour 
{
    public enum PopupState 
    {
        Close = 0,
        CloseAnimation,
        Open,
        OpenAnimation,
        NumOfState
    }

    public PopupState m_popupState;
    /// <summary>
    /// Handed to the focused menu's flash when a focus ends with FlashFlag set; it is cleared at
    /// the end of every focus.
    /// </summary>
    public Action QuestOpenFinishCallback;
	
	/// <summary>
	/// Distance below which FocusAnimUpdate stops easing and snaps the scroll bar to the target.
	/// </summary>
	public const float NUMBER_POINT_MAX = 0.01f;        // 目的地と見なす誤差の範囲
	public const int SPACE_HEIGHT = 0;
	public float m_ChaseSpeed = 10.0f;                // 追いつくのにかかる時間	
	private Action FocusFinishCallback;
    private EventBaseData m_EventData;
	/// <summary>
	/// Per-frame step run by Update; FocusQuestIndex sets it to FocusAnimUpdate, and that method
	/// sets it back to null when done.
	/// </summary>
	private Action State;                               // 現在の処理
	private TweenPosition m_twPos;                      // 自身の移動Tween
    private UIScrollView m_scrollView;                  // スクロールビュー
	private UIScrollBar m_scrollBar;                    // スクロールバー
	private UISprite m_arrowUP;                         // 上矢印
	private UISprite m_arrowDown;                       // 下矢印
	/// <summary>
	/// Scroll bar value from 0 to 1 that FocusQuestIndex computes for the focused quest.
	/// </summary>
	private float m_targetPoint;                        // 目標位置
	/// <summary>
	/// Number of quests currently shown; loops over menus and over m_QuestDataList run up to this
	/// count.
	/// </summary>
	private int m_menuNum = 0;                          // クエストメニューの数
	/// <summary>
	/// Index in m_QuestDataList of the quest being focused, or -1 after a failed search.
	/// </summary>
	private int m_openQuestIndex = 0;                   // 最初に開いてるクエストの
	/// <summary>
	/// Running downward offset built by GetQuestListPos; it is reset at the start of each rebuild
	/// so positions count from the first menu.
	/// </summary>
	private int m_SPACE_HEIGHT = 0;                     // クエストメニュー間のスペース

	private int m_battleHeight = 0;
	private int m_storyHeight = 0;

    /// <summary>生成されたメニューのオブジェクト情報を入れておくDictionary</summary>
	private Dictionary<int, StageEventMenuUI> QuestDisplayDict = new Dictionary<int, StageEventMenuUI>();

    /// <summary>現在の属してるクエストリストを入れておくリスト</summary>
    private List<QuestData> m_QuestDataList = new List<QuestData>();
    /// <summary> フォーカスすべきクエスト</summary>
    public int OpenQuestId {get; set;}
    /// <summary> フラッシュ再生フラグ</summary>
    public bool FlashFlag { get; set; }

    public GarbezaUIText Title { get; private set; }
    public GarbezaUIButton CloseBtn {get; private set;}
    public LevelBtnAllUI LvBtnAllUI {get; private set;}

    /// <summary> フォーカス中のフラグ</summary>
    public bool IsFocusAnim { get { return State == this.FocusAnimUpdate ? true : false; } }
    public PopupState NowPopupState { get { return m_popupState; } }
    public bool IsOpen { get { return m_popupState == PopupState.Open; } }
    public bool IsClose { get { return m_popupState == PopupState.Close; } }
    public bool IsOpenOrAnim { get { return m_popupState == PopupState.Open || m_popupState == PopupState.OpenAnimation; } }
    public bool IsCloseOrAnim { get { return m_popupState == PopupState.Close || m_popupState == PopupState.CloseAnimation; } }
    public bool IsIconFinish { get; private set; }

    private void Awake()
    {
        GameObject obj = null;
        GarbezaUIText title = null;
        GarbezaUIButton closeBtn = null;
       	TweenPosition twPos = null;
		
        // Each failed lookup stops Awake and leaves later fields null; Update reads the scroll bar
        // and both arrow sprites every frame, so the prefab must provide all of them.
        if( !Utility.ComponentNullCheck<TweenPosition>(gameObject, out twPos) )return;
		m_twPos = twPos;
        // タイトル
        if ( !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(gameObject, "TitleAll/TitleText", out title) )return;
        Title = title;
        // 閉じるボタン
        if( !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( gameObject, "CloseAll/Close", out closeBtn) )return;
        CloseBtn = closeBtn;
        // 難易度ボタン
        if ( !Utility.FindChildNullCheck (gameObject.transform, "LevelBtnAll", out obj) )return;
        LvBtnAllUI = Utility.SetComponent<LevelBtnAllUI>(obj);
        // スクロールビュー
        if ( !Utility.FindChildAndComponentNullCheck <UIScrollView> (
            gameObject, 
			"ScrollAll/ScrollView", out m_scrollView 
			)) return;
		// スクロールバー
		if ( !Utility.FindChildAndComponentNullCheck <UIScrollBar> (
            gameObject, 
			"ScrollAll/ScrollBar", out m_scrollBar 
			)) return;
		if ( !Utility.FindChildAndComponentNullCheck <UISprite> (
            m_scrollBar.gameObject, 
			"start", out m_arrowUP 
			)) return;
		if ( !Utility.FindChildAndComponentNullCheck <UISprite> (
            m_scrollBar.gameObject, 
			"end", out m_arrowDown 
			)) return;

		OpenQuestId = 0;
        FlashFlag = false;
    }

    private void Update ()
    {
        if( State != null ) State();

        // スライダー上下矢印のアルファ値をスクロールバーに合わせる
		m_arrowUP.alpha = m_scrollBar.alpha;
		m_arrowDown.alpha = m_scrollBar.alpha;
    }

	public void FocusAnimUpdate()
	{
		// The bar value is eased toward m_targetPoint through Utility.Lerp, using m_ChaseSpeed
		// times the frame time as the factor.
		float dt = Toolbox.Get<TimeManager>().Dt();
		// 目標位置まで移動する
		m_scrollBar.value = Utility.Lerp(m_scrollBar.value, m_targetPoint, m_ChaseSpeed * dt);
		// range is signed, so a bar above the target counts as arrived on this frame and is
		// snapped to it.
		float range = m_targetPoint - m_scrollBar.value;
		if( range < NUMBER_POINT_MAX )
		{
			m_scrollBar.value = m_targetPoint;
			State = null;
			// With FlashFlag set, the focused menu plays its flash with QuestOpenFinishCallback
			// and input is not re-enabled here; otherwise the focus callback runs once and screen
			// input, blocked when the focus was requested, is turned back on.
			if ( FlashFlag ) {
				QuestDisplayDict[m_openQuestIndex].PlayFlash ( QuestOpenFinishCallback );
				FlashFlag = false;
			} else {
				if ( null != FocusFinishCallback ) {
					FocusFinishCallback ();
					FocusFinishCallback = null;
				}
				Toolbox.Get<GarbezaScreenManager>().SetEventReceiver( true );
			}
			// Clearing the callback and OpenQuestId stops a later OpenAnimInit from focusing the
			// same quest again.
			QuestOpenFinishCallback = null;
            OpenQuestId = 0;
		}
	}

    public void InitBannerAll( Action finishCallback = null )
    {
		for( int index = 0; index < m_menuNum; ++index )
		{
            // A story menu only has its button hidden when it is the quest about to flash. A
            // battle menu loads its banner, and both delegates passed to InitBanner feed
            // DownloadFinishProc.
            if ( QuestDisplayDict[index].Type != QuestType.EventBattle ) {
                var info = QuestDisplayDict[index] as StageStoryEventMenuUI;
                if ( OpenQuestId == m_QuestDataList[index].Id && FlashFlag ) {
				    info.SetBtnActive ( false );
                }
            } else {
				var info = QuestDisplayDict[index] as StageBaseDetailEventMenuUI;
				// A failed cast logs an error and ends the loop, so later menus get no banner.
				if( info == null )
				{
					Console.LogError( "StageBaseDetailEventMenuUI as Error" );
					return;
				}
                info.InitBanner ( m_QuestDataList[index].TargetBannerUrl, delegate {
                	DownloadFinishProc( finishCallback );
                }, delegate {
                    DownloadFinishProc( finishCallback );
                });
            }
        }
    }

    public void OpenAnimInit()
    {
        // With icons to load, a plain focus starts now, while a flash focus is left to
        // CreateIconFinishCallback, which calls FocusQuestIndex after the icons are built; with no
        // icons, any pending focus starts at once.
        if( m_IconBundleList != null && m_IconBundleList.Count != 0 )
        {
            IconCacheLoader.CreateOrderList( m_IconBundleList.Keys.ToArray(), CreateIconFinishCallback );
            if( OpenQuestId != 0 && false == FlashFlag)
            {
		        FocusQuestIndex ( OpenQuestId );
            }
        } else
        {
            if ( OpenQuestId != 0  )
            {
                FocusQuestIndex( OpenQuestId );
            }
        }
    }

    public void Close ( bool IsAnimation = true, Action finishCallback = null )
    {
        // Already closed or closing: only the callback runs.
        if( IsCloseOrAnim )
        {
            if( finishCallback != null )
            {
                finishCallback();
            }
            return;
        }
        if( IsAnimation == false )
        {
            m_twPos.enabled = false;
            // Snapping puts the panel at the tween's from position with factor 0, so a later
            // animated Open plays the full slide.
            gameObject.transform.localPosition = m_twPos.@from;
            m_popupState = PopupState.Close;
            m_twPos.tweenFactor = 0.0f;
            if( finishCallback != null )
            {
                finishCallback();
            }
            return;
        }
        this.m_popupState = PopupState.CloseAnimation;
        // The Close state is entered only from this one-shot finish handler; SetOnFinished
        // replaces any handler left by an unfinished Open.
        EventDelegate ed = new EventDelegate( delegate()
        {
            this.m_popupState = PopupState.Close;
            m_twPos.enabled = false;
            if( finishCallback != null )
            {
                finishCallback();
            }
        } );
        ed.oneShot = true;
        this.m_twPos.SetOnFinished( ed );
        m_twPos.PlayReverse();
        Toolbox.Get<SoundManager>().PlaySe( "PLAY_SE_0007", this.gameObject );
    }


	public void Open ( bool IsAnimation = true, Action openFinishCallback = null, Action focusFinishCallback = null )
	{
		// The focus callback is stored before the early returns, so every path hands it to
		// FocusAnimUpdate.
		IsIconFinish = false;
		FocusFinishCallback = focusFinishCallback;
		// Already open or opening: OpenAnimInit still runs, so calling Open again restarts icon
		// loading and any pending focus.
		if( IsOpenOrAnim )
		{
            OpenAnimInit();
			if( openFinishCallback != null )
			{
				openFinishCallback();
			}
			return;
		}
        if( IsAnimation == false )
        {
			m_twPos.enabled = false;
			gameObject.transform.localPosition = m_twPos.to;
			m_popupState = PopupState.Open;
			m_twPos.tweenFactor = 1.0f;
            OpenAnimInit();
			if( openFinishCallback != null )
			{
				openFinishCallback();
			}
			return;
        }
        m_twPos.enabled = true;
		this.m_popupState = PopupState.OpenAnimation;
		// UpdatePosition runs before OpenAnimInit, so icon loading and focusing start after the
		// scroll view has been refreshed at its final place.
		EventDelegate ed = new EventDelegate( delegate()
		{
			this.m_popupState = PopupState.Open;
			m_scrollView.UpdatePosition();
            OpenAnimInit();
			if( openFinishCallback != null )
			{
				openFinishCallback();
			}
		} );
		ed.oneShot = true;
		this.m_twPos.SetOnFinished( ed );
		m_twPos.PlayForward();
        Toolbox.Get<SoundManager>().PlaySe( "PLAY_SE_0006", this.gameObject );
	}

	public void CreateQuestScrollViewDummy( int DummyNum = 5 )
	{
		// Resets the layout offset, the cached heights and the banner counters before building
		// placeholder menus.
		m_SPACE_HEIGHT = 0;
		m_battleHeight = 0;
		m_storyHeight = 0;
		m_bannerLoadCount = 0;
		m_bannerLoadMax = 0;

		var questdata = new QuestData();
		var oldQuestData = new QuestData();
		questdata.Type = QuestType.Battle;

		m_menuNum = DummyNum;

		for(int i = 0; i < m_menuNum; ++i)
		{
			// QuestDisplayDictにQuestTypeが同じものを発見したら生成しない
			if( QuestDisplayDict.Count == 0 || QuestDisplayDict.ContainsKey(i) == false )
			{
				// With the default of 5, indices 0 and 4 become story menus and 1 to 3 become
				// battle menus; menus already in QuestDisplayDict are kept.
				if( i == 0 || i == DummyNum -1 ) {
					questdata.Type = QuestType.EventStoryPrologue;
				} else {
					questdata.Type = QuestType.EventBattle;
				}
				QuestDisplayDict[i] = BaseStageMenuUI.QuestCreateUI( m_scrollView.gameObject, questdata.Type, "Quest_" + i.ToString().PadLeft(2, '0') ) as StageEventMenuUI;
			}

			// メニュー高さ取得
			switch (questdata.Type)
			{
			case QuestType.EventBattle:
				if ( m_battleHeight == 0 ) {
					// Half the window collider height is cached once for each type.
					m_battleHeight = (int)(QuestDisplayDict[i].WindowCol.size.y * 0.5f);
				}
				break;
			case QuestType.EventStoryPrologue:
			case QuestType.EventStoryEpilogue:
				if ( m_storyHeight == 0 ) {
					m_storyHeight = (int)(QuestDisplayDict[i].WindowCol.size.y * 0.5f);
				}
				break;
			}

			// 位置変更
			if(i != 0)
			{
				// Every menu after the first is placed below the one before it by GetQuestListPos;
				// the first keeps its own position.
				QuestDisplayDict[i].transform.localPosition = GetQuestListPos( QuestDisplayDict[i], QuestDisplayDict[i-1], questdata,  oldQuestData );
			}
			oldQuestData.Type = questdata.Type;
		}
		UpdateScrollAllReset();
	}

    /// <summary> フォーカスすべきスコープ指定番号が存在すればフォーカスする</summary>
    public void CreateQuestScrollView( List<QuestData> questList, QuestDifficulty questDifficulty, EventBaseData eventData, int focusquestId = 0, Action<int, List<QuestData>> finishCallback = null )
    {
		// Reset so that GetQuestListPos accumulates offsets from the first menu of this list.
		m_SPACE_HEIGHT = 0;
		bool isCampaign = CampaignCheck( questDifficulty, eventData.CpData );
		if( eventData == null )
		{
			Console.LogError( "eventData null Errer" );
		}
    	m_EventData = eventData;

        if( questList == null || questList.Count == 0 )
        {
            // An empty or null list destroys every menu, stores that list and sets m_menuNum to 0,
            // so later loops over m_menuNum do not index into it.
            for(int i = 0; i < m_menuNum; ++i)
            {
                DestroyScrollView ( i );
            }
            m_QuestDataList = questList;
            m_menuNum = 0;
            return;
        }

        Title.Text = m_EventData.Name;
		QuestType type = QuestType.Battle;

		m_menuNum = questList.Count;

		// An existing menu at an index is destroyed when its type differs from the new quest, then
		// recreated by the following check; a menu of matching type is reused and only has its
		// data replaced.
		for(int i = 0; i < m_menuNum; ++i)
		{
            // スクロールビューに何か表示されている場合タイプが変わってたら消去
			if( QuestDisplayDict.Count != 0 && QuestDisplayDict.ContainsKey(i) && questList[i].Type != QuestDisplayDict[i].Type) 
            {
				DestroyScrollView(i);
			}

			// QuestDisplayDictにQuestTypeが同じものを発見したら生成しない
			if( QuestDisplayDict.Count == 0 || QuestDisplayDict.ContainsKey(i) == false )
			{
				type = questList[i].Type;
				// Names carry the zero-padded index, for example Quest_03 for index 3, which the
				// button's finish handler parses back.
				QuestDisplayDict[i] = BaseStageMenuUI.QuestCreateUI( m_scrollView.gameObject, type, "Quest_" + i.ToString().PadLeft(2, '0') ) as StageEventMenuUI;
			}
            QuestDisplayDict[i].SetQuestData( questList[i] );
            QuestDisplayDict[i].SetEventData( m_EventData );
            if( isCampaign )
            {
                QuestDisplayDict[i].SetCampaignData( eventData.CpData.Title, eventData.CpData.LeftSecCount );
            } else
            {
                QuestDisplayDict[i].SetCampaignData( string.Empty, 0 );
            }
            // Clicking any quest blocks screen input.
            QuestDisplayDict[i].MenuBtn.ClickCallback = delegate( GarbezaUIButton btn )
            {
				Toolbox.Get<GarbezaScreenManager>().SetEventReceiver( false );
            };
            QuestDisplayDict[i].MenuBtn.FinishCallback = delegate( GarbezaUIButton btn )
            {
                // The index is read from the parent's name: Quest_03 splits into Quest and 03 and
                // parses to 3, which is passed to finishCallback together with the stored list. A
                // name that does not split into exactly two parts logs an error and returns.
                var index2 = btn.transform.parent.name.Split( '_' );
                if ( index2.Length != 2 ) {
                    Console.LogError( "questIndex Error" );
                    return;
                }
                var index3 = int.Parse( index2[1] );
                if( finishCallback != null )
                {
                    finishCallback( index3, m_QuestDataList );
                }
            };

            // Only quests with a banner URL raise the count that DownloadFinishProc waits for.
            if ( !string.IsNullOrEmpty( questList[i].TargetBannerUrl ) )
            {
                ++m_bannerLoadMax;
            }

            // リストに入っているアイテムのアイコンIdを保存しておく
            for ( int j = 0; j < questList[i].ItemList.Count ; ++j )
            {
                // The dictionary serves as a set of icon ids, unit icons included, which
                // OpenAnimInit passes to IconCacheLoader; the stored value is never read.
                m_IconBundleList[questList[i].ItemList[j].IconId] = 1;
                if( questList[i].ItemList[j].Unit != null )
                {
                    // ユニットだった場合はそのアイコンも取得してくる
                    m_IconBundleList[questList[i].ItemList[j].Unit.IconId] = 1;
                }
            }

			// 位置変更
			if(i != 0)
			{
				QuestDisplayDict[i].transform.localPosition = GetQuestListPos( QuestDisplayDict[i], QuestDisplayDict[i-1], questList[i], questList[i-1] );
			}
		}
		// Entries at indices past the new list are removed, so going from 6 menus to 4 destroys
		// indices 4 and 5.
		int beforeScrollItemNum = QuestDisplayDict.Count;
		for (int i = 0; i < beforeScrollItemNum; ++i) {
			if (i >= questList.Count) {
				DestroyScrollView(i);
			}
		}
		UpdateScrollAllReset();
        // The list is stored before InitBannerAll, which reads it by index.
        m_QuestDataList = questList;
        InitBannerAll();

        // The focus itself is deferred: input is blocked now, and OpenAnimInit or
        // CreateIconFinishCallback calls FocusQuestIndex later.
        if ( focusquestId != 0 )
        {
		    // フォーカスアニメーション開始
            OpenQuestId = focusquestId;
		    Toolbox.Get<GarbezaScreenManager>().SetEventReceiver( false );
        }
	}
    private int m_bannerLoadCount = 0;
    private int m_bannerLoadMax = 0;
    /// <summary>
    /// Called once for each banner load result; finishCallback runs only when the count equals
    /// m_bannerLoadMax exactly, so results that arrive after that point do not call it again.
    /// </summary>
    private void DownloadFinishProc( Action finishCallback )
    {
        ++m_bannerLoadCount;
        if( m_bannerLoadCount == m_bannerLoadMax )
        {
            if ( finishCallback != null )
            {
                finishCallback();
            }
        }
    }

	// スクロールバーのリセット
	private void UpdateScrollAllReset()
	{
		// Called after menus are added or removed, so the scroll view and its bars match the new
		// content.
		m_scrollView.ResetPosition();
		m_scrollView.UpdateScrollbars();
	}

	// 全てのスクロールビューを破棄する
	private void DestroyAllScrollView()
	{
		int menuNum = QuestDisplayDict.Count;
		for (int i = 0; i < menuNum; ++i)
		{
			DestroyScrollView( i );
		}
	}

	// スクロールビューを破棄する
	private void DestroyScrollView( int ListId )
	{
		if( QuestDisplayDict == null || QuestDisplayDict.Count == 0 ) return;

		// Detaching first removes the object from the scroll view at once, since Destroy only
		// takes effect at the end of the frame. ListId must be a key in the dictionary, or the
		// indexer throws.
		QuestDisplayDict[ListId].gameObject.transform.parent = null;
		GameObject.Destroy( QuestDisplayDict[ListId].gameObject );
		QuestDisplayDict.Remove( ListId );
	}

	// 表示するクエストメニューの座標を取得する
	private Vector3 GetQuestListPos( StageEventMenuUI qMenuData, StageEventMenuUI oldqMenuData, QuestData qData, QuestData oldData )
	{
		// Example with Height 100 and OffsetHeight 20 for every menu: the second menu lands at y
		// -180 and the third at -360, because the offset grows by the new menu's Height plus the
		// previous menu's Height minus its OffsetHeight. Only y is rewritten. Calls must come in
		// index order after m_SPACE_HEIGHT is reset.
		Vector3 Vec3 = qMenuData.transform.localPosition;

		// クエストタイプがBaseStageMenuUIで定義されている予定高さと、スペースの分引く
		m_SPACE_HEIGHT += (qMenuData.Height);

        m_SPACE_HEIGHT += oldqMenuData.Height;
        m_SPACE_HEIGHT -= oldqMenuData.OffsetHeight;
        Vec3.y = 0;
		Vec3.y -= m_SPACE_HEIGHT;
		return Vec3;
	}

    /// <summary> ロードしているデータのキーをアイテムIdにして保存しておく箱</summary>
    private Dictionary<string, int> m_IconBundleList = new Dictionary<string, int>();
    public void CreateIconFinishCallback()
    {
        // Runs when icon loading finishes: it fills each battle menu's drop slots, then starts a
        // pending flash focus.
        for ( int i = 0; i < m_menuNum; ++i )
        {
            if( QuestDisplayDict[i] == null ) continue;
            if ( QuestDisplayDict[i].Type != QuestType.EventBattle ) {
                var info = QuestDisplayDict[i] as StageStoryEventMenuUI;
            // ストーリーの時はボタンを親にセットしてあげて、boxColを表示させる
                if ( OpenQuestId == m_QuestDataList[i].Id ) {
                    info.SetBtnActive ( false );
                }
            } else {
                var info = QuestDisplayDict[i] as StageBaseDetailEventMenuUI;
                info.DropInfoAllObj.SetActive ( true );
                // Slots up to the quest's item count get a newly created icon, after any icon
                // already under the slot is destroyed; the remaining slots are hidden. For the
                // quest about to flash, the drop group and its button are hidden.
                for ( int j = 0; j < info.DorpInfoUIList.Count; ++j ) {
                    if( j < m_QuestDataList[i].ItemList.Count ) {
                        info.DorpInfoUIList[j].IconPos.SetActive( true );
                        if ( 0 != info.DorpInfoUIList[j].IconPos.transform.childCount ) {
                            Destroy ( info.DorpInfoUIList[j].IconUI.gameObject );
                            info.DorpInfoUIList[j].IconUI = null;
                        }
                        info.DorpInfoUIList[j].IconUI = BaseIconUI.CreateUI( info.DorpInfoUIList[j].IconPos, BaseIconUI.ICON_TYPE.S, m_QuestDataList[i].ItemList[j].Type, m_QuestDataList[i].ItemList[j].IconId );
                        info.DorpInfoUIList[j].IconUI.SetItemData( m_QuestDataList[i].ItemList[j] );
                        if ( OpenQuestId == m_QuestDataList[i].Id && FlashFlag ) {
                            info.DropInfoAllObj.SetActive( false );
                            info.SetBtnActive ( false );
                        }
                    } else {
                        info.DorpInfoUIList[j].IconPos.SetActive( false );
                    }
                }
                if ( info.DorpInfoUIList.Count != 0 ) {
                    info.TwIndicatorItem.gameObject.SetActive ( false );
                }

                // The first slot is shown and faded in; the others are hidden when pickup
                // animation is on.
                for( int j = 0; j < info.DorpInfoUIList.Count; ++j )
                {
                    info.DorpInfoUIList[j].InitTwAlpha ();
                    if ( j != 0 ) {
                        if( info.IsPickupAnim ) {
                            info.AnimInit(0);
                            info.DorpInfoUIList[j].gameObject.SetActive (false);
                        }
                    } else {
                        info.DorpInfoUIList[j].gameObject.SetActive (true);
                        info.DorpInfoUIList[j].AlphaListAllPlayForward (true);
                    }
                }
                info.IsPickupAnimStart = true;
            }
        }
        if ( OpenQuestId != 0 && FlashFlag ) {
            FocusQuestIndex( OpenQuestId );
        }
    }

    public void FocusQuestIndex( int questId )
    {
        // -1 marks not found; with duplicate ids the last matching index wins.
        m_openQuestIndex = -1;
        float range = 0.0f;
        // 現在開いてるクエストが屈指番目かを取得
        for (int i = 0; i < m_menuNum; ++i)
		{
            if(questId != m_QuestDataList[i].Id)continue;
            m_openQuestIndex = i;
        }
        // 見つからなければフォーカスせず入力を戻す
        if ( m_openQuestIndex < 0 )
        {
            OpenQuestId = 0;
            FlashFlag = false;
            Toolbox.Get<GarbezaScreenManager>().SetEventReceiver( true );
            return;
        }
        
        // range sums Height * 2 - OffsetHeight for every menu above the focused one.
        for (int i = 0; i < QuestDisplayDict.Count; ++i)
		{
            if ( m_openQuestIndex == i ) break;
            // クエストメニューが一つ目をフォーカスしてる場合はナニしない
            range += (((QuestDisplayDict[i].Height * 2) - QuestDisplayDict[i].OffsetHeight));
        }

        if ( m_menuNum < m_openQuestIndex ) return;
        // スクロールする距離取得
        float Dis = m_SPACE_HEIGHT + QuestDisplayDict[m_menuNum - 1].Height + QuestDisplayDict[0].Height - m_scrollView.panel.height;
        // 目標位置指定
        float target = range / Dis;
        target = Mathf.Clamp( target, 0.0f, 1.0f );
        if ( target < 0.0f ) target = 0.0f;
        m_targetPoint = target;
        // Update now runs FocusAnimUpdate each frame until that method clears State.
        State = FocusAnimUpdate;
    }

    public void SetDifficultyBadges( List<QuestDifficulty> DifficultyList )
    {
        // All badges are cleared first, so a null or empty list leaves none shown.
        LvBtnAllUI.SetBadgeActionAll( false );
        if ( DifficultyList == null || DifficultyList.Count == 0 )
        {
            return;
        }
        for ( int i = 0; i < DifficultyList.Count; ++i )
        {
            LvBtnAllUI.SetBadgeAction( DifficultyList[i], true );
        }
    }

    private bool CampaignCheck( QuestDifficulty questDifficulty, QuestCampaignData cpData )
    {
		// A campaign applies only when its difficulty list contains the current difficulty.
		if( cpData == null ) return false;
        for( int i = 0; i < cpData.DifficultyList.Count; ++i )
        {
            if( cpData.DifficultyList[i] == questDifficulty )
            {
                return true;
            }
        }
        return false;
    }

    public static string QuestTypeToString( QuestType type )
    {
		string chars = string.Empty;
		// Types other than the event battle and story types return an empty string.
		switch (type)
		{
		case QuestType.EventBattle:
			chars = "EventDetail";
			break;
		case QuestType.EventStoryPrologue:
		case QuestType.EventStoryEpilogue:
			chars = "EventStory";
			break;
		}
        return chars;
    }
}
