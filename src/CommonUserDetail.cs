/// <summary>
/// Drives the user detail popup. Awake looks up every label and gauge sprite under this object and
/// wires the name edit button. SetParamUserDetail fills the labels from a UserStatusData and the
/// UserLog JSON record and sets a target fraction for each gauge. Open and Close slide the panel
/// with its TweenPosition while tracking a four-value state. While the state is Open, Update moves
/// each gauge toward its target, and Close resets the current gauge values so the next Open fills
/// them from zero.
/// </summary>
public class CommonUserDetail : UnityEngine.MonoBehaviour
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

	//プログレスバーの識別子
	private enum ProgressType : int
	{
		AgePast = 0,
		AgePresent,
		AgeFuture,
		AgeAllTotal,
		Weapon,
		Costume,

		/// <summary>
		/// Length sizes the four per-gauge arrays below. A new gauge type has to go before it, be
		/// looked up in InitUserData and be given a target in SetParamUserDetail.
		/// </summary>
		Length,
	}

	/// <summary>
	/// These are keys into GarbezaSystemText. Each looked-up string is used as a string.Format
	/// pattern with one argument.
	/// </summary>
	private const string DispTargetExpId	= "UserDetail_017";
	private const string DispWinBattleId	= "UserDetail_018";
	private const string DispBattleCntId	= "UserDetail_019";
	private const string DispProgressId		= "UserDetail_020";
	/// <summary>
	/// At max level, its text fills the DispTargetExpId pattern in place of the next-level exp.
	/// </summary>
	private const string DispLevelMaxId		= "UserDetail_024";

	protected TimeManager						m_timeMgr;
	private KeyboardController					m_KeyboardCtrl;
	private TweenPosition	  					m_TwPosUserDetail;
	private GarbezaUIButton						m_EditNameBtn; //EditnameButton
	private UILabel m_DispNameLbl;				//表示用Nameラベル
	private UILabel m_DispUserIdLbl; 			//表示用Userラベル
	private UILabel m_DispLoginDayLbl;			//表示用ログイン日数ラベル
	private UILabel m_DispMyNiceLbl;			//表示用称号ラベル
	private UILabel m_DispNowExpLbl; 			//表示用現在Expラベル
	private UILabel m_DispTargetExpLbl;			//表示用目標Expラベル
	private UILabel m_DispHpLbl; 				//表示用HPラベル
	private UILabel m_DispDefenceLbl; 			//表示用防御ラベル
	private UILabel m_DispSoloWinBattleLbl;  	//表示用シングル勝利数ラベル
	private UILabel m_DispSoloBattleCntLbl; 	//表示用シングル回数ラベル

	private UILabel m_DispMultiWinBattleLbl; 	//表示用マルチ勝利数ラベル
	private UILabel m_DispMultiBattleCntLbl; 	//表示用マルチ回数ラベル

	private UILabel m_DispPvpWinBattleLbl; 		//表示用VS勝利数ラベル
	private UILabel m_DispPvpBattleCntLbl;		//表示用VS回数ラベル

	private UILabel m_DispTotalWinBattleLbl; 	//表示用その他勝利数ラベル
	private UILabel m_DispTotalBattleCntLbl; 	//表示用その他回数ラベル

	/// <summary>
	/// Starts as Close, the enum's 0, so the first Open plays the slide.
	/// </summary>
	private CommonUserDetail.PopupState			m_PopupState;  //状態

	/// <summary>
	/// Targets are fractions in 0..1 set by SetParamUserDetail. m_NowProg moves toward them in
	/// UpdateProgBarAnimation.
	/// </summary>
	private float[] m_TargetProg = new float[(int)ProgressType.Length];	//表示用目標プログレスバー
	private float[] m_NowProg = new float[(int)ProgressType.Length];	//表示用プログレスバー
	private UILabel[] m_ProgLbl = new UILabel[(int)ProgressType.Length];		//表示用プログレスラベル
	private UISprite[] m_ProgBarSp = new UISprite[(int)ProgressType.Length];	//表示用プログレスバー

	// =========================================================================
	// property
	// =========================================================================
	protected GarbezaSystemText sysText
	{
		// Fetched from Toolbox on every access rather than cached.
		get { return Toolbox.Get<GarbezaSystemText>(); }
	}
	//! 時間管理マネージャー.
	protected TimeManager TimeMgr
	{
		get
		{
			// Looked up from Toolbox on first use, then reused.
			if( null == m_timeMgr )
			{
				m_timeMgr = Toolbox.Get<TimeManager>();
			}
			return m_timeMgr;
		}
	}
	/// <summary> ポップ状態がOpenAnimationかOpenの時true </summary>
	public bool IsOpen
	{
		get
		{
			return ((m_PopupState == CommonUserDetail.PopupState.Open) ||
					(m_PopupState == CommonUserDetail.PopupState.OpenAnimation));
		}
	}

	/// <summary> ポップ状態がCloseAnimationかCloseの時true </summary>
	public bool IsClose
	{
		get
		{
			return ((m_PopupState == CommonUserDetail.PopupState.Close) ||
					(m_PopupState == CommonUserDetail.PopupState.CloseAnimation));
		}
	}
	
	public bool IsInitialize
	{
		// True only once InitUserData found every component. CommonUserDetailAllUI drops Open and
		// Close calls while it is false.
		get;
		private set;
	}

	public bool IsOpenClaseSE
	{
		// Gates the open and close sound effects. InitUserData sets it to false.
		get;
		set;
	}

	private void Awake()
	{
		// The lookups run in Awake, so the fields are filled as soon as the component is added.
		InitUserData();
		m_KeyboardCtrl = Utility.SetComponent<KeyboardController>(this.gameObject);
	}

	private void Start()
	{

	}

	private void Update()
	{
		//開いていなかったら動かさない
		if(m_PopupState != CommonUserDetail.PopupState.Open)
		{
			return;
		}

		UpdateProgBarAnimation();
	}
			

	private void InitUserData()
	{
		// The chain short-circuits: the first missing child stops evaluation, later fields stay
		// null and IsInitialize stays false. The TweenPosition sits on this object, so paths
		// searched from its gameObject start at the same root as the first lookups.
		if(!Utility.ComponentNullCheck<TweenPosition>(this.gameObject, out m_TwPosUserDetail) ||

			// ユーザーの名前表示
			!Utility.FindChildAndComponentNullCheck<UILabel>(this.gameObject, "NameAll/Name", out m_DispNameLbl) ||
			
			//名前変更ボタン
			!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(this.gameObject, "NameAll/EditButton", out m_EditNameBtn) ||
				
			// ユーザーID表示
			!Utility.FindChildAndComponentNullCheck<UILabel>(this.gameObject, "Data1All/IDAll/IDNum", out m_DispUserIdLbl) ||

			// ログイン日数
			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data1All/LoginAll/LoginNum", out m_DispLoginDayLbl) ||

			// 称号
			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data1All/NiceAll/NiceNum", out m_DispMyNiceLbl) ||

			// 現在の経験値
			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data2All/NextRankAll/EXPNum", out m_DispNowExpLbl) ||

			// ネクスト経験値
			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data2All/NextRankAll/NextEXPNum", out m_DispTargetExpLbl) ||

			// HP表示
			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data2All/HPAll/HPNum", out m_DispHpLbl) ||
				
			// 防御表示
			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data2All/DefenceAll/DefenceNum", out m_DispDefenceLbl) ||
				
			// 1人用勝利数
			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data3All/SoloAll/SoloNum", out m_DispSoloWinBattleLbl) ||
				
			// 1人用挑戦数
			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data3All/SoloAll/SoloMaxNum", out m_DispSoloBattleCntLbl) ||
				
			// マルチ勝利数
			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data3All/MultiAll/MultiNum", out m_DispMultiWinBattleLbl) ||
				
			// マルチ挑戦数
			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data3All/MultiAll/MultiMaxNum", out m_DispMultiBattleCntLbl) ||
				
			// VS勝利数
			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data3All/VSAll/VSNum", out m_DispPvpWinBattleLbl) ||
				
			// VS挑戦数
			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data3All/VSAll/VSMaxNum", out m_DispPvpBattleCntLbl) ||
				
			// 総勝利数
			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data3All/TotalAll/TotalNum", out m_DispTotalWinBattleLbl) ||
				
			// 総挑戦数
			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data3All/TotalAll/TotalMaxNum", out m_DispTotalBattleCntLbl) ||

			//ストーリー進捗率
			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data4All/PastAll/Num", out m_ProgLbl[(int)ProgressType.AgePast]) ||
			!Utility.FindChildAndComponentNullCheck<UISprite>(m_TwPosUserDetail.gameObject, "Data4All/PastAll/Gauge", out m_ProgBarSp[(int)ProgressType.AgePast]) ||

			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data4All/CurrentAll/Num", out m_ProgLbl[(int)ProgressType.AgePresent]) ||
			!Utility.FindChildAndComponentNullCheck<UISprite>(m_TwPosUserDetail.gameObject, "Data4All/CurrentAll/Gauge", out m_ProgBarSp[(int)ProgressType.AgePresent]) ||

			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data4All/FutureAll/Num", out m_ProgLbl[(int)ProgressType.AgeFuture]) ||
			!Utility.FindChildAndComponentNullCheck<UISprite>(m_TwPosUserDetail.gameObject, "Data4All/FutureAll/Gauge", out m_ProgBarSp[(int)ProgressType.AgeFuture]) ||

			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data4All/TotalAll/Num", out m_ProgLbl[(int)ProgressType.AgeAllTotal]) ||
			!Utility.FindChildAndComponentNullCheck<UISprite>(m_TwPosUserDetail.gameObject, "Data4All/TotalAll/Gauge", out m_ProgBarSp[(int)ProgressType.AgeAllTotal]) ||

			//武器コストユキュ率
			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data5All/WeaponAll/Num", out m_ProgLbl[(int)ProgressType.Weapon]) ||
			!Utility.FindChildAndComponentNullCheck<UISprite>(m_TwPosUserDetail.gameObject, "Data5All/WeaponAll/Gauge", out m_ProgBarSp[(int)ProgressType.Weapon]) ||

			!Utility.FindChildAndComponentNullCheck<UILabel>(m_TwPosUserDetail.gameObject, "Data5All/CostumeAll/Num", out m_ProgLbl[(int)ProgressType.Costume]) ||
			!Utility.FindChildAndComponentNullCheck<UISprite>(m_TwPosUserDetail.gameObject, "Data5All/CostumeAll/Gauge", out m_ProgBarSp[(int)ProgressType.Costume]))
		{
			return;
		}

		// Editing starts from the button's FinishCallback.
		m_EditNameBtn.FinishCallback = this.SendFinishEditNameButton;
					
		IsInitialize = true;
		IsOpenClaseSE = false;
	}

	//バーの初期化
	private void InitGage()
	{
		// Only the current values are reset. The targets and the displayed text keep their values
		// until the next SetParamUserDetail.
		for(int i = 0 ; i < (int)ProgressType.Length ; ++i)
		{
			m_NowProg[i] = 0.0f;
		}
	}

	private void SendFinishEditNameButton(GarbezaUIButton btn)
	{

		// 入力フォームの表示
		m_KeyboardCtrl.OpenKeyTypeDefault(m_DispNameLbl.text, true, (string inputText) => {
			m_DispNameLbl.text = StringConverter.Check(inputText);
		}, null);
	}

	//プログレスアニメの更新
	private void UpdateProgBarAnimation()
	{
		for(int i = 0 ; i < (int)ProgressType.Length ; ++i)
		{
			//コンポーネントが見つかっていない場合更新しない
			if(m_ProgLbl[i] == null && m_ProgBarSp[i] == null)
			{
				return;
			}

			// dt is added directly, so a gauge fills at one full bar per second of TimeMgr time. A
			// target of 0.45 is reached after about 0.45 seconds.
			float dt = TimeMgr.Dt();//時間取ってくる
			//目標値に達するまで進める
			if(m_NowProg[i] < m_TargetProg[i])
			{
				m_NowProg[i] += dt;
				if(m_NowProg[i] > m_TargetProg[i])
				{
					// Clamps the last step's overshoot, so the bar stops exactly at the target.
					m_NowProg[i] = m_TargetProg[i];
				}
				//そして数値を更新する
				m_ProgLbl[i].text = string.Format("{0}%", UnityEngine.Mathf.RoundToInt(m_NowProg[i]*100.0f));//UI表示用float = 100*1.0f
				// The label shows the rounded percentage with a plain "{0}%" pattern, so 0.456
				// shows as 46%. The reset in SetParamUserDetail uses the DispProgressId text
				// instead.
				m_ProgBarSp[i].fillAmount = m_NowProg[i];//UI表示用float = 1.0f
			}
		
		}
	}

	/// <summary> ユーザー情報パラメータ設定. </summary>
	public void SetParamUserDetail(UserStatusData userData)
	{
		//ユーザー情報を格納
		m_DispNameLbl.text			= userData.Name;					//表示用Nameラベル
		m_DispUserIdLbl.text		= userData.UserID;					//表示用Userラベル
		m_DispLoginDayLbl.text		= userData.LoginDayTotal.ToString();//表示用ログイン日数ラベル
		m_DispNowExpLbl.text		= userData.NowExp.ToString();		//表示用現在Expラベル
		m_DispMyNiceLbl.text		= userData.Nice.ToString();			//表示用称号ラベル
		m_DispHpLbl.text			= userData.Hp.ToString();			//表示用HPラベル
		m_DispDefenceLbl.text		= userData.Defence.ToString();		//表示用防御ラベル
			
		//最終上限値ならMAXと表示
		if(userData.Level >= userData.MaxLevel)
		{
			m_DispTargetExpLbl.text = string.Format(sysText.GetText(DispTargetExpId), sysText.GetText(DispLevelMaxId));
		}
		else
		{
			//次のランクのExp表示
			m_DispTargetExpLbl.text 	= string.Format(sysText.GetText(DispTargetExpId), userData.TargetExp);
		}

		
		//クリア系の別の処理
		System.Collections.Generic.Dictionary<string, object> dic = JsonDbFiler.Load(JsonDBID.UserLog, string.Empty);	//Jsonデータ取得
		// The UserLog record is serialized and parsed again into a JsonNode so fields can be read
		// by key. Every key read below is expected to exist, and each long is cast to int.
		JsonNode node = JsonNode.Parse(MiniJSON.Json.Serialize(dic));						//JsonデータをJsonNodeに渡す

		//ここから格納
		int winSoloBattle		= (int)node["soloWinCnt"].Get<long>();		//一人用の勝利数カウント
		int winMultiBattle		= (int)node["multiWinCnt"].Get<long>();	//マルチの勝利数カウント
		int winPvpBattle		= (int)node["pvpWinCnt"].Get<long>();		//VSの勝利数カウント
		int winSoloMaxBattle	= (int)node["soloTotalCnt"].Get<long>();	//一人用の挑戦数カウント
		int winMultiMaxBattle	= (int)node["multiTotalCnt"].Get<long>();	//マルチの挑戦数カウント
		int winPvpMaxBattle		= (int)node["pvpTotalCnt"].Get<long>();	//VSの挑戦数カウント
		// The totals are plain sums of the three modes. For example, 3 solo, 2 multi and 1 VS wins
		// give 6.
		int winTotalBattle		= winSoloBattle+winMultiBattle+winPvpBattle;	//総勝利数
		int BattleMaxTotal		= winSoloMaxBattle+winMultiMaxBattle+winPvpMaxBattle;	//総挑戦数

		//1人用勝利数更新
		m_DispSoloWinBattleLbl.text		= string.Format(sysText.GetText(DispWinBattleId), winSoloBattle);
		m_DispSoloBattleCntLbl.text		= string.Format(sysText.GetText(DispBattleCntId), winSoloMaxBattle);
		//マルチ勝利数更新
		m_DispMultiWinBattleLbl.text	= string.Format(sysText.GetText(DispWinBattleId), winMultiBattle);
		m_DispMultiBattleCntLbl.text	= string.Format(sysText.GetText(DispBattleCntId), winMultiMaxBattle);
		//VS勝利数更新
		m_DispPvpWinBattleLbl.text		= string.Format(sysText.GetText(DispWinBattleId), winPvpBattle);
		m_DispPvpBattleCntLbl.text		= string.Format(sysText.GetText(DispBattleCntId), winPvpMaxBattle);
		//総勝利数更新
		m_DispTotalWinBattleLbl.text	= string.Format(sysText.GetText(DispWinBattleId), winTotalBattle);
		m_DispTotalBattleCntLbl.text	= string.Format(sysText.GetText(DispBattleCntId), BattleMaxTotal);

		//ストーリープログレスバー格納
		int past		= (int)node["storyProgress1"].Get<long>();
		// Stored as whole percentages and divided by 100 below, so a value of 45 becomes a target
		// of 0.45.
		int present		= (int)node["storyProgress2"].Get<long>();
		int future		= (int)node["storyProgress3"].Get<long>();
		int allTotal	= (int)node["storyProgress4"].Get<long>();

		//ストーリープログレスバー更新
		m_TargetProg[(int)ProgressType.AgePast] 	= (float)past/100.0f;
		m_TargetProg[(int)ProgressType.AgePresent] 	= (float)present/100.0f;
		m_TargetProg[(int)ProgressType.AgeFuture] 	= (float)future/100.0f;
		m_TargetProg[(int)ProgressType.AgeAllTotal] = (float)allTotal/100.0f;

		//ユキュプログレスバー格納
		int currentWeapon	= (int)node["weaponCollection"].Get<long>();
		// Collection gauges are the collected count over the total. For example, 30 of 120 weapons
		// gives 0.25.
		int weaponTotal		= (int)node["weaponTotal"].Get<long>();
		int currentCostume	= (int)node["costumeCollection"].Get<long>();
		int costumeTotal	= (int)node["costumeTotal"].Get<long>();

		//ユキュプログレスバー更新
		m_TargetProg[(int)ProgressType.Weapon]  	=  (float)currentWeapon/(float)weaponTotal;
		m_TargetProg[(int)ProgressType.Costume]		=  (float)currentCostume/(float)costumeTotal;

		//最後に0%の表示にする前回の数値消失ように
		for(int i = 0 ; i < (int)ProgressType.Length ; ++i)
		{
			//0%の表示に変更
			m_ProgLbl[i].text = string.Format(sysText.GetText(DispProgressId), 0);
			// The display reads 0 at once, but m_NowProg is not reset here; that happens in Close
			// through InitGage.
			m_ProgBarSp[i].fillAmount = 0.0f;
		}
		
	}

	/// <summary>
	/// Strips BBCode markup from the displayed name before storing it in
	/// StaticGameVarbs.EditedUserName.
	/// </summary>
	public void SetUserName()
	{
		//GameVarbsに編集した名前格納
		StaticGameVarbs.EditedUserName = m_DispNameLbl.text.RemoveBBCode();
	}

	/// <summary>ポップを開く. </summary>
	/// <param name="finishCallback">再生終了時にコールバックする関数を渡す.</param>
	public void Open(System.Action finishCallback = null)
	{
		// Without the tween, neither Open nor Close does anything, and the callback is not called.
		if (m_TwPosUserDetail == null)
		{	return; }

		//開いていたら
		if (this.IsOpen)
		{
			//コールバック
			if(null != finishCallback)
			{
				// Already open or opening: the callback runs at once and no new tween starts.
				finishCallback();
			}
			return;	
		}

		// Re-enabled here because Close's finish delegate disables the tween.
		m_TwPosUserDetail.enabled = true;
		m_PopupState = CommonUserDetail.PopupState.OpenAnimation;
		EventDelegate.Callback callback = delegate()
		{
			// This is the only step that moves the state to Open, which lets Update start filling
			// the gauges.
			m_PopupState = CommonUserDetail.PopupState.Open;

			//コールバック
			if(null != finishCallback)
			{
				finishCallback();
			}
			
		};
		m_TwPosUserDetail.SetOnFinished(callback);
		m_TwPosUserDetail.PlayForward();

		//Openの音を鳴らすか鳴らさないか
		if (!IsOpenClaseSE)
		{
			// Only the sound is skipped; the tween is already playing.
			return;
		}

	
		PlaySe( "Play_se_0006" );
	}

	/// <summary>ポップを閉じる. </summary>
	/// <param name="finishCallback">再生終了時にコールバックする関数を渡す.</param>
	public void Close(System.Action finishCallback = null)
	{
		if (m_TwPosUserDetail == null)
		{	return; }

		//閉じていたら
		if (this.IsClose)
		{
			//コールバック
			if(null != finishCallback)
			{
				// Already closed or closing: calls back at once and still resets the current gauge
				// values.
				finishCallback();
			}

			InitGage();//ゲージ初期化
			return;
		}

		m_PopupState = CommonUserDetail.PopupState.CloseAnimation;
		EventDelegate.Callback callback = delegate()
		{
			// Sets the state to Close and disables the tween, calls back, then zeroes the current
			// gauges so the next Open refills them from 0.
			m_PopupState = CommonUserDetail.PopupState.Close;
			m_TwPosUserDetail.enabled = false;

			//コールバック
			if(null != finishCallback)
			{
				finishCallback();
			}
			
			InitGage();//ゲージ初期化
		};

		//入力フォームが残っていたら封印する
		m_KeyboardCtrl.Close();

		m_TwPosUserDetail.SetOnFinished(callback);
		// Plays the same tween that Open plays forward, in reverse, so the panel returns to its
		// start position.
		m_TwPosUserDetail.PlayReverse();

		//Closeの音を鳴らすか鳴らさないか
		if (!IsOpenClaseSE)
		{
			return;
		}

		PlaySe( "Play_se_0007" );
	}

	/// <summary> SEを鳴らす. </summary>
	private void PlaySe( string seId )
	{
		Toolbox.Get<SoundManager>().PlaySe( seId, null );
	}
}
