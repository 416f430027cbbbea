/// <summary>
/// Builds the full user detail screen from child objects. InitUserDetailAll attaches
/// CommonUserDetail to DataAll and takes the Shield with its TweenAlpha. InitClassRankAll attaches
/// CommonClassRankUI and ClassRankListAllUI and wires the buttons that open and close the rank
/// list. Both init methods have to run before SetParamUserDetail, SetUserName, Open or Close, which
/// use the child components directly. Open and Close fan out to the detail and rank panels and play
/// the dimming alpha, passing the caller's callback only to the detail panel.
/// </summary>
public class CommonUserDetailAllUI : UnityEngine.MonoBehaviour
{
	/// <summary>ポップアップ状態. </summary>
	public enum PopupState : int
	{
		Close = 0,			// 閉
		CloseAnimation,		// 閉じアニメ中
		Open,				// 開
		OpenAnimation,		// 開きアニメ中
		NumOfState,
	}
	
	private CommonUserDetailAllUI.PopupState	m_PopupState;			//状態

	private CommonClassRankUI					m_ClassRankUI;			//ランク用のUI(配列ではない)
	private CommonUserDetail 					m_UserDetailUI;			//ユーザー覧用のUI(配列ではない)
	
	private ClassRankListAllUI					m_RankListAllUI;		//ランクリスト用のUI(配列ではない)

	private TweenAlpha							m_TwAlpha;				//暗転用のアルファ
	
	// =========================================================================
	// property
	// =========================================================================
	protected GarbezaSystemText sysText
	{
		get { return Toolbox.Get<GarbezaSystemText>(); }
	}
	//! 画面管理マネージャー.
	protected GarbezaScreenManager ScreenManager
	{
		get { return Toolbox.Get<GarbezaScreenManager>(); }
	}
	/// <summary> ポップ状態がOpenAnimationかOpenの時true </summary>
	public bool IsOpen
	{
		get
		{
			return ((m_PopupState == CommonUserDetailAllUI.PopupState.Open) ||
					(m_PopupState == CommonUserDetailAllUI.PopupState.OpenAnimation));
		}
	}

	/// <summary> ポップ状態がCloseAnimationかCloseの時true </summary>
	public bool IsClose
	{
		get
		{
			return ((m_PopupState == CommonUserDetailAllUI.PopupState.Close) ||
					(m_PopupState == CommonUserDetailAllUI.PopupState.CloseAnimation));
		}
	}
	public InputShieldUI Shield
	{
		get;
		private set;
	}


	private void Awake()
	{

	}

	private void Start()
	{

	}

	private void Update()
	{


	}
	
	//ユーザー情報処理初期化
	public void InitUserDetailAll()
	{
		//ユーザー情報のポジションなど情報取得
		UnityEngine.GameObject dataAllObj = null;  //ユーザー情報オブジェクト格納用
		InputShieldUI shield = null;
		// A missing child, or a Shield without a TweenAlpha, returns early and leaves
		// m_UserDetailUI and Shield null.
		if(!Utility.FindChildNullCheck(this.gameObject.transform, "DataAll", out dataAllObj) ||
			!Utility.FindChildAndComponentNullCheck<InputShieldUI>(this.gameObject, "Shield", out shield) ||
			!Utility.ComponentNullCheck<TweenAlpha>(shield.gameObject, out m_TwAlpha))
		{
			return;
		}
		
		//ユーザー情報取得
		m_UserDetailUI = Utility.SetComponent<CommonUserDetail>(dataAllObj);
		this.Shield = shield;
		// The shield starts disabled, so the screen behind keeps taking input until Open.
		this.Shield.SetEnable(false, false);
		
	}
	
	//ランク処理初期化
	public void InitClassRankAll()
	{
		//ランク情報のポジションなど情報取得
		UnityEngine.GameObject rankAllObj = null;
		
		//ランク情報オブジェクト格納用
		if(!Utility.FindChildNullCheck(this.gameObject.transform, "ClassRankAll", out rankAllObj))
		{
			return;
		}
		
		//ボタンの処理付与
		m_ClassRankUI = Utility.SetComponent<CommonClassRankUI>(rankAllObj);
		m_ClassRankUI.InitClassRankIcon();
			
		// Input is turned off on click and back on only after the rank list finishes opening, so
		// nothing else reacts while it animates.
		m_ClassRankUI.ClassListButton.ClickCallback = (GarbezaUIButton button) => {
			//入力禁止
			ScreenManager.SetEventReceiver(false);
        };

		//詳細表示ボタン押されたらランクリストを表示
		m_ClassRankUI.ClassListButton.FinishCallback = (GarbezaUIButton button) => {
			// m_RankListAllUI is read when the button finishes, so it can be assigned further down
			// this method.
			m_RankListAllUI.Open( () => {
				ScreenManager.SetEventReceiver(true);//押せるように
				// Counts one rank-list view per completed open.
				PvCountSetter.SetIncrement( PvCountTypes.PvPRankList );
			});
        };
					
		
		//ランクリスト情報取得
		UnityEngine.GameObject rankListAllObj = null;  //ランクリスト情報オブジェクト格納用
		
		//あれば
		if(!Utility.FindChildNullCheck(this.gameObject.transform, "ClassListAllUI", out rankListAllObj))
		{
			return;
		}
		
		//詳細ランク情報取得
		m_RankListAllUI = Utility.SetComponent<ClassRankListAllUI>(rankListAllObj);
		m_RankListAllUI.Shield.SetEnable(false, false);
		// Tapping the rank list's shield closes the list, with input blocked until the close
		// finishes.
		m_RankListAllUI.Shield.InputParts.ClickCallback = (InputPartsUI inp) => {
				//入力禁止
				ScreenManager.SetEventReceiver(false);
				m_RankListAllUI.Close(() =>{
					ScreenManager.SetEventReceiver(true);//押せるように
				});
			};

		// スクロールビュー生成
		m_RankListAllUI.CreateScrollView(PvP.BattleRankMaster.GetAllRankData());
	}
	/// <summary> ユーザー情報パラメータ設定. </summary>
	public void SetParamUserDetail(UserStatusData userData)
	{
		m_UserDetailUI.SetParamUserDetail(userData); //ユーザー情報の数字を設定
		m_ClassRankUI.SetParamClassRankDetail(userData.MyBpRank);	//クラスランクを設定

	}
	
	/// <summary> ユーザーの名前を格納 </summary>
	public void SetUserName()
	{
		//名前格納
		m_UserDetailUI.SetUserName();
	}
	
	/// <summary>ポップを開く. </summary>
	/// <param name="finishCallback">再生終了時にコールバックする関数を渡す.</param>
	public void Open(System.Action finishCallback = null)
	{
		//1つでも初期化していなかったら
		if(!m_UserDetailUI.IsInitialize || !m_ClassRankUI.IsInitialize)
		{
			// Both panels must have found all their parts; otherwise the call is dropped and
			// finishCallback never runs.
			return;
		}
		
		//開いていたら
		if (IsOpen)
		{
			// A repeated Open while the state is OpenAnimation promotes it to Open and calls back
			// at once without replaying any tween.
			m_PopupState = CommonUserDetailAllUI.PopupState.Open;
			
			//コールバック
			if(null != finishCallback)
			{
				finishCallback();
			}
			return;	
		}
		
		m_PopupState = CommonUserDetailAllUI.PopupState.OpenAnimation;
		// Enabling the shield blocks input to what lies behind while the popup is up.
		this.Shield.SetEnable(true, true);
		
		//CommonUserDetailのオープン
		m_UserDetailUI.Open(finishCallback);
		// Only the detail panel receives finishCallback; the rank panel gets null.
		m_ClassRankUI.Open(null);
		
		// 暗転の再生
		m_TwAlpha.PlayForward();
		
		// Unlike CommonUserDetail, the sound here does not depend on IsOpenClaseSE.
		PlaySe( "Play_se_0006" );
	}
	
	/// <summary>ポップを閉じる. </summary>
	/// <param name="finishCallback">再生終了時にコールバックする関数を渡す.</param>
	public void Close(System.Action finishCallback = null)
	{
		//1つでも初期化していなかったら
		if(!m_UserDetailUI.IsInitialize || !m_ClassRankUI.IsInitialize)
		{
			return;
		}
		
		//閉じていたら
		if (this.IsClose)
		{
			// A repeated Close while the state is CloseAnimation settles it to Close and calls
			// back at once.
			m_PopupState = CommonUserDetailAllUI.PopupState.Close;
			
			//コールバック
			if(null != finishCallback)
			{
				finishCallback();
			}
			
			// 暗転されてる状態から暗転していない状態になるので
			// 入力禁止
			this.Shield.SetEnable(false, false);
			return;
		}
		
		m_PopupState = CommonUserDetailAllUI.PopupState.CloseAnimation;
		
		
		//終了処理のコールバック
		System.Action detailFinishCallback = delegate()
		{
			// Runs from CommonUserDetail.Close after its slide ends. The caller's callback runs
			// first, and the shield blocks input until the panel is fully closed.
			if(null != finishCallback)
			{
				finishCallback();
			}
			
			//暗転されてる状態から暗転していない状態になるので
			// 入力禁止
			this.Shield.SetEnable(false, false);
		};
		
		//CommonUserDetailのクローズ
		m_UserDetailUI.Close(detailFinishCallback);
		m_ClassRankUI.Close(null);

		// 暗転の再生
		m_TwAlpha.PlayReverse();

		// Plays regardless of the detail panel's sound flag.
		PlaySe( "Play_se_0007" );
	}

	/// <summary> SEを鳴らす. </summary>
	private void PlaySe( string seId )
	{
		Toolbox.Get<SoundManager>().PlaySe( seId, null );
	}
}
