/*
 * Runs the sliding event list popup: a scroll view of EventListUI rows, a scroll bar with arrow
 * sprites, and a position tween that moves the panel. m_popupState tracks Close, Open and their
 * two animating states, and Open and Close fire their callback once the target state is reached.
 * CreateEventScrollView fills the grid from event data, reusing or removing rows. It wires each
 * row so that a banner tap marks that row selected and a detail tap opens the event's web page.
 */
using UnityEngine;
using System.Collections.Generic;

#region EventListUIの全体UI
public class EventListAllUI : MonoBehaviour
{
	#region Enum
	public enum PopupState
	{
		Close,
		CloseAnimation,
		Open,
		OpenAnimation,
		NumOfState,
	}
	#endregion


	/// <summary>
	/// Only Open, Close and their tween delegates change this; the Is* properties read it so a
	/// redundant move is skipped.
	/// </summary>
	public PopupState m_popupState;

	#region Property
	public TweenPosition TwPos { get; private set; }

	public UIScrollView ScrollView { get; private set; }
	public UIScrollBar ScrollBar { get; private set; }
	public UIGrid Grid { get; private set; }

	#endregion

	public bool IsOpen { get { return m_popupState == PopupState.Open; } }
	public bool IsClose { get { return m_popupState == PopupState.Close; } }
	public bool IsOpenOrAnim { get { return m_popupState == PopupState.Open || m_popupState == PopupState.OpenAnimation; } }
	public bool IsCloseOrAnim { get { return m_popupState == PopupState.Close || m_popupState == PopupState.CloseAnimation; } }

	private List<EventListUI> m_EventDisplayList = new List<EventListUI>();


	private UISprite m_ArrowUP;
	private UISprite m_ArrowDown;

	void Awake()
	{
		GameObject retObj = null;



		TweenPosition retTwPos = null;
		UIScrollView retScrollView = null;
		UIScrollBar retScrollBar = null;
		UIGrid retGrid = null;
		UISprite retSprite = default(UISprite);

		var retComp = Utility.ComponentNullCheck(gameObject, out retTwPos);
		if (retComp)
			TwPos = retTwPos;

		var retResult = Utility.FindChildNullCheck(transform, "ScrollAll/ScrollView", out retObj);
		if (retResult) {
			retComp = Utility.ComponentNullCheck(retObj, out retScrollView);
			if (!retComp)
				return;
			ScrollView = retScrollView;
		}

		retResult = Utility.FindChildNullCheck(transform, "ScrollAll/ScrollBar", out retObj);
		if (retResult) {
			retComp = Utility.ComponentNullCheck(retObj, out retScrollBar);
			if (!retComp)
				return;
			ScrollBar = retScrollBar;
		}

		// Grid and the arrow sprites are looked up under ScrollView and ScrollBar, so those two
		// must have been found first.
		retResult = Utility.FindChildNullCheck(ScrollView.gameObject.transform, "Grid", out retObj);
		if (retResult) {
			retComp = Utility.ComponentNullCheck(retObj, out retGrid);
			if (!retComp)
				return;
			Grid = retGrid;
		}

		retResult = Utility.FindChildNullCheck(ScrollBar.gameObject.transform, "start", out retObj);
		if (retResult) {
			retComp = Utility.ComponentNullCheck(retObj, out retSprite);
			if (!retComp)
				return;
			m_ArrowUP = retSprite;
		}
		
		retResult = Utility.FindChildNullCheck(ScrollBar.gameObject.transform, "end", out retObj);
		if (retResult) {
			retComp = Utility.ComponentNullCheck(retObj, out retSprite);
			if (!retComp)
				return;
			m_ArrowDown = retSprite;
		}
	}

	void Update()
	{
		// Each frame the up and down arrows copy the scroll bar's alpha, so they fade along with
		// it.
		m_ArrowUP.alpha = ScrollBar.alpha;
		m_ArrowDown.alpha = ScrollBar.alpha;
	}
	
	public void Close(bool IsAnimation = true, System.Action finishCallback = null)
	{
		// When the panel is already closed or closing, the callback runs at once and no tween
		// starts.
		if( IsCloseOrAnim ) {
			if( finishCallback != null )
				finishCallback() ;

			return ;
		}

		if (!IsAnimation)	//アニメーションしなくていい
		{
			// Without animation, the panel snaps to the tween's from position with tweenFactor 0,
			// which is where a later PlayForward begins.
			TwPos.enabled = false;
			gameObject.transform.localPosition = TwPos.from;
			m_popupState = PopupState.Close;
			TwPos.tweenFactor = 0f;
			
			if (finishCallback != null)	//終了コールバック
				finishCallback();
			
			return ;
		}

		// The state stays CloseAnimation until the one-shot delegate sets Close at the tween's
		// end, so Close calls made meanwhile return early.
		m_popupState = PopupState.CloseAnimation;
		EventDelegate retDelegate = new EventDelegate(() => 
			{
				m_popupState = PopupState.Close;
				TwPos.enabled = false;

				if (finishCallback != null)	//終了コールバック
					finishCallback();
				
			}) ;

		retDelegate.oneShot = true;
		TwPos.SetOnFinished(retDelegate);

		TwPos.PlayReverse();
	}
	
	public void Open(bool IsAnimation = true, System.Action finishCallback = null)
	{
		if( IsOpenOrAnim ) {
			if( finishCallback != null )
				finishCallback() ;
			
			return ;
		}

		if (!IsAnimation)	//アニメーションしなくていい
		{
			TwPos.enabled = false;
			gameObject.transform.localPosition = TwPos.to;
			m_popupState = PopupState.Open;
			TwPos.tweenFactor = 1f;

			if (finishCallback != null)	//終了コールバック
				finishCallback();

			return ;
		}

		// Open mirrors Close: it snaps to the to position or plays forward, and sets Open only
		// when the tween finishes.
		TwPos.enabled = true;
		m_popupState = PopupState.OpenAnimation;
		EventDelegate retDelegate = new EventDelegate(() => 
		{
			m_popupState = PopupState.Open;
			TwPos.enabled = false;
			
			if (finishCallback != null)	//終了コールバック
				finishCallback();
			
		}) ;
		
		retDelegate.oneShot = true;
		TwPos.SetOnFinished(retDelegate);

		TwPos.PlayForward();
	}

	/// <summary>
	/// 中のイベントリスト作成
	/// </summary>
	/// <param name="eventList"></param>
	/// <param name="selectedIndex"></param>
	/// <param name="FinishCallback"></param>
	public void CreateEventScrollView(List<EventBaseData> eventList, int selectedIndex, System.Action<GarbezaUIButton> FinishCallback = null)
	{
		for (int i = 0; i < eventList.Count; ++i)
		{
			//リストが足りないなら生成する
			if (m_EventDisplayList.Count < eventList.Count)
				m_EventDisplayList.Add(EventListUI.CreateUI(Grid.gameObject, "Event_id" + eventList[i].Id.ToString()));

			bool selected = (selectedIndex == i)?true:false;

			// Only the row at selectedIndex is passed as selected.
			m_EventDisplayList[i].SetParameter(i, selected, eventList[i]);


			//イベントボタン用
			m_EventDisplayList[i].EventBtn.ClickCallback = (GarbezaUIButton btn) =>
			{
				//対象ボタンがISEnableSE=trueかつタップサウンドがあれば再生。
				if(btn.IsEnableSE && !string.IsNullOrEmpty(btn.TapSE)){
					PlaySe(btn.TapSE);
				}
			};
			// A finished banner tap first marks this row as the only selected one, then passes the
			// button to FinishCallback.
			m_EventDisplayList[i].EventBtn.FinishCallback = (GarbezaUIButton btn) =>
			{
				ChangeBannerButtonEnabled(btn);

				if (FinishCallback != null)
					FinishCallback(btn);
			};


			//詳細ボタン用
			m_EventDisplayList[i].DetailBtn.ClickCallback = (GarbezaUIButton btn) =>
			{
				//再タップ禁止
				Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);
			};

			m_EventDisplayList[i].DetailBtn.FinishCallback = (GarbezaUIButton btn) =>
			{
				// The event is found from the button's name rather than the loop index, and its
				// DetailUrl is opened.
				int id = GetSelectedButtonIndex(btn);
				OpenWebViewUI(eventList[id].DetailUrl);
			};
		}

		int retMax = m_EventDisplayList.Count;
		// Extra rows are removed from the end backward, so RemoveAt never shifts an index still to
		// be visited; for example, 5 rows and 3 events destroy row 4, then row 3.
		for (int i = retMax; i > 0; --i) 
		{
			if (i > eventList.Count)
				DestroyScrollView(i - 1);
		}

		// After rows change, the scroll position is reset and the grid is laid out again.
		ScrollView.ResetPosition();
		Grid.Reposition();
	}


	/// <summary>
	/// 押されたボタンのindexを返す
	/// </summary>
	/// <param name="btn"></param>
	/// <returns></returns>
	public int GetSelectedButtonIndex(GarbezaUIButton btn)
	{
		//"_"の文字で分解
		var retValues = btn.name.Split (new char[]{ '_' });
		
		int num = 0;
		// The index is the text after the first '_' in the button name; for example, "Btn_2" gives
		// 2. A name without '_' or with a non-numeric part logs an error and returns 0.
		if (retValues.Length < 2 || !int.TryParse  (retValues[1], out num))
			Console.LogError ("EventList SelectedBannerButton: Faild to [Splited or TryParse].");
		
		return num;
	}

	/// <summary>
	/// 指定indexのイベントボタンを返す.
	/// </summary>
	/// <param name="eventIndex">Event index. (サーバーから送られる位置)</param>
	/// <returns>The index button.</returns>
	public GarbezaUIButton GetIndexButton(int eventIndex)
	{
		// Returns null when no row exists at that index.
		if (m_EventDisplayList == null ||
		    m_EventDisplayList.Count <= eventIndex)
			return null;
		
		
		return m_EventDisplayList[eventIndex].EventBtn;
	}

	/// <summary>
	/// 引数のボタン以外はタッチを拒否し、わかりやすくする
	/// </summary>
	/// <param name="btn"></param>
	private void ChangeBannerButtonEnabled(GarbezaUIButton btn)
	{
		if (m_EventDisplayList == null)
			return;
		
		int num = GetSelectedButtonIndex (btn);
		for (int i = 0; i < m_EventDisplayList.Count; ++i) 
		{
			if(i == num)
				m_EventDisplayList[i].SetSelectedButton(true);
			else
				m_EventDisplayList[i].SetSelectedButton(false);
		}
	}

	private void DestroyAllScrollView()
	{
		int retMax = m_EventDisplayList.Count;

		for (int i = retMax - 1; i >= 0; --i)
			DestroyScrollView(i);
	}

	/// <summary>
	/// リストのデータを消す
	/// </summary>
	/// <param name="ListId"></param>
	private void DestroyScrollView(int ListId)
	{
		// Unity destroys objects only at the end of the frame, so the button is unparented first
		// to keep it out of a grid reposition done in the same frame.
		m_EventDisplayList[ListId].EventBtn.gameObject.transform.parent = null;

		Destroy(m_EventDisplayList[ListId].EventBtn.gameObject);
		m_EventDisplayList.RemoveAt(ListId);
	}

	public void CreateIconFinishCallback()
	{
	}

	private void OpenWebViewUI(string url, System.Action<bool> closedCallback = null)
	{
		Toolbox.Get<WebViewManager>().OpenWebViewWithUrl (url, Toolbox.Get<GarbezaSystemText>().GetText("WebViewTitle_03"), closedCallback);
		// Each opening of a detail page also increments the EventDetailLink count through
		// PvCountSetter.
		PvCountSetter.SetIncrement(PvCountTypes.EventDetailLink);
	}

	private void PlaySe(string seId)
	{
		Toolbox.Get<SoundManager>().PlaySe(seId);
	}
}
#endregion
