/*
 * Shows the login bonus popup, which has a daytime board and a night board. Create builds it from
 * a prefab, and Awake finds its children; m_isCanInitialize becomes true only if every child is
 * found. OpenAfterInitialized locks input and wires the buttons. It then loads system text, then
 * item icons, then initialises both boards and sets a wait state. Update runs that wait state,
 * which opens the window one frame later. Pressing OK closes the popup. Afterwards, either a
 * confirmation message box or CloseFinishCallback ends the flow. m_shield blocks input for the
 * popup's whole lifetime, while m_frontShield blocks it only during opening and closing
 * animations.
 */
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// ログインボーナス報酬ポップアップ表示。
/// </summary>
public class LoginBonusUI : MonoBehaviour
{
	private const string IndicatorPath = "2D/Parts/Common/IndicatorSprite";
	private const int SsaBaseOffset = 20;

	private CommonOpenClose m_openClose;
	private LoginBonusBoard m_daytimeBoard;
	private LoginBonusBoard m_nightBoard;
	private GameObject m_goIndicatorParent;
	/// <summary>
	/// Per-frame action run by Update; it is null when idle and clears itself once it has fired.
	/// </summary>
	private Action m_openWaitState;
	private InputShieldUI m_shield;
	private InputShieldUI m_frontShield;
	private UICameraShakeController m_cameraShakeController;
	private bool m_isCanInitialize;

	// プロパティ
	public Action CloseFinishCallback
	{
		private get;
		set;
	}

	// システムテキストハンドラ取得
	private GarbezaSystemText SystemText
	{
		get
		{
			return Toolbox.Get<GarbezaSystemText> ();
		}
	}

	// メッセージボックスマネージャ取得
	private MessageBoxManager MessageBox
	{
		get
		{
			return Toolbox.Get<MessageBoxManager> ();
		}
	}

	/// <summary>
	/// 初期化。
	/// </summary>
	private void Awake ()
	{
		// The first child that is missing stops Awake, leaving m_isCanInitialize false and the
		// remaining fields unset.
		if ( false == Utility.FindChildAndComponentNullCheck<CommonOpenClose> ( this.gameObject, "WindowAll", out m_openClose ) ) { return; }
		if ( false == Utility.FindChildAndComponentNullCheck<LoginBonusBoard> ( this.gameObject, "WindowAll/DaytimeAll", out m_daytimeBoard ) ) { return; }
		if ( false == Utility.FindChildAndComponentNullCheck<LoginBonusBoard> ( this.gameObject, "WindowAll/NightAll", out m_nightBoard ) ) { return; }
		if ( false == Utility.FindChildNullCheck ( this.transform, "IndicatorPoint", out m_goIndicatorParent ) ) { return; }
		if ( false == Utility.FindChildAndComponentNullCheck<InputShieldUI> ( this.gameObject, "Shield", out m_shield ) ) { return; }
		if ( false == Utility.FindChildAndComponentNullCheck<InputShieldUI> ( this.gameObject, "FrontShield", out m_frontShield ) ) { return; }
		if ( false == Utility.ComponentNullCheck<UICameraShakeController> ( this.gameObject, out m_cameraShakeController ) ) { return; }
		m_isCanInitialize = true;
		m_frontShield.SetEnable ( false, false );
	}

	/// <summary>
	/// 毎フレーム。
	/// </summary>
	private void Update ()
	{
		if ( null != m_openWaitState ) { m_openWaitState (); }
	}

	//=========================================================================
	/// <summary>
	/// 生成。
	/// </summary>
	static public LoginBonusUI Create ( GameObject parent, string objName = "LoginBonus" )
	{
		// オブジェクト作成。
		GameObject go = GarbezaUIUtility.CreateGameObject ( objName, parent, "2D/Parts/LoginBonus/LoginBonus" );
		// Logs the failure and returns null when the prefab object cannot be created.
		if ( go == null ) { Console.LogError( "Miss LoginBonus Create", true );  return( null );  }
		// 作成
		LoginBonusUI cInstance = Utility.SetComponent<LoginBonusUI> ( go );
		return cInstance;
	}

	//=========================================================================
	/// <summary>
	/// オフセット設定しOpen表示。
	/// </summary>
	public void OpenAfterInitialized ( int offset, Action finishCallback = null )
	{
		// Each failed check logs and calls CloseFinishCallback so the caller's flow continues;
		// finishCallback is not called in these cases.
		if ( false == m_isCanInitialize ) { Console.LogError ( "Not Initialize", true ); if ( null != CloseFinishCallback ) { CloseFinishCallback (); } return; }
		if ( null == StaticGameVarbs.MyLoginBonusData ) { Console.LogError ( "StaticGameVarbs.MyLoginBonusData null", true ); if ( null != CloseFinishCallback ) { CloseFinishCallback (); } return; }
		if ( null == StaticGameVarbs.ItemBundleNameList ) { Console.LogError ( "StaticGameVarbs.ItemBundleNameList null", true ); if ( null != CloseFinishCallback ) { CloseFinishCallback (); } return; }

		// 鍵を掛ける。
		m_shield.SetEnable ( true );

		SetOKButonAction ( m_daytimeBoard.OKButton );
		SetOKButonAction ( m_nightBoard.OKButton );
		m_daytimeBoard.ExpirationDate = StaticGameVarbs.MyLoginBonusData.DaytimeExpirationDate; // 有効期限をセット。
		m_nightBoard.ExpirationDate = StaticGameVarbs.MyLoginBonusData.NightExpirationDate; // 夜バージョンもセット。

		// 切り替えボタンのアクションセット
		m_daytimeBoard.ChangeButton.FinishCallback = ( GarbezaUIButton button ) =>
		{
			// 日中⇒夜に変更
			m_nightBoard.gameObject.SetActive ( true );
			m_nightBoard.PlayNextLoginBonusSsa ();
			m_daytimeBoard.gameObject.SetActive ( false );
			m_daytimeBoard.StopGetLoginBonusSsa ();
		};
		Utility.DisableMultipleInput ( m_daytimeBoard.ChangeButton );

		// 夜⇒日中に変更
		m_nightBoard.ChangeButton.FinishCallback = ( GarbezaUIButton button ) =>
		{
			m_daytimeBoard.gameObject.SetActive ( true );
			m_daytimeBoard.PlayNextLoginBonusSsa ();
			m_nightBoard.gameObject.SetActive ( false );
			m_nightBoard.StopGetLoginBonusSsa ();
		};
		Utility.DisableMultipleInput ( m_nightBoard.ChangeButton );

		// IndicatorSsSPlayer
		GameObject goIndicator = GarbezaUIUtility.CreateGameObject ( "IndicatorSsSPlayer", m_goIndicatorParent, IndicatorPath );

		// Z値からDepth値に変換
		GarbezaUIUtility.ZtoDepth ( this.gameObject, offset );
		
		//--- システムテキスト
		SystemTextUtility.LoadBundle
		(
			"LoginBonusJson",
			() =>
			{
				// 期間テキストID設定。
				m_daytimeBoard.PeriodTextSystemID = "txt_loginbonus_period_daytime";
				m_nightBoard.PeriodTextSystemID = "txt_loginbonus_period_night";

				// アイテムアイコンロード
				IconCacheLoader.CreateOrderList
				(
					StaticGameVarbs.ItemBundleNameList.Keys.ToArray (),
					() =>
					{
						// コールバック
						if ( goIndicator != null )
						{
							// Detaching first takes the indicator out of the hierarchy
							// immediately, since Destroy only takes effect later in the frame.
							goIndicator.transform.parent = null;
							UnityEngine.Object.Destroy ( goIndicator );
						}
						// 日中側初期化
						m_daytimeBoard.Initialize ( true, offset + ( int ) m_daytimeBoard.transform.localPosition.z );
						// 夜側初期化
						m_nightBoard.Initialize ( false, offset + ( int ) m_nightBoard.transform.localPosition.z );

						// 開始待機ステート設定
						SetOpenWaitState ( finishCallback );
					}
				);
			}
		);
	}

	//=========================================================================
	/// <summary>
	/// メッセージを強制的に削除。
	/// </summary>
	public void ForceClose ( Action finishCallback )
	{
		// While the popup is not closed, the camera is reset and the popup closes with
		// finishCallback. Otherwise the confirmation message box is closed instead, and
		// CloseFinishCallback is dropped so it does not run a second time.
		if ( m_openClose.NowPopupState != CommonOpenClose.PopupState.Close )
		{
			m_cameraShakeController.ResetUICameraPosition ();
			m_openClose.Close ( finishCallback );
		}
		else
		{
			this.CloseFinishCallback = null;
			this.MessageBox.Close ( finishCallback );
		}
	}

	/// <summary>
	/// 開始待機ステート設定。
	/// </summary>
	private void SetOpenWaitState ( Action finishCallback )
	{
		// 表示するボードを決定。
		LoginBonusBoard onBoard;
		LoginBonusBoard aNoneBoard;
		if ( StaticGameVarbs.MyLoginBonusData.InType == InType.DayTime )
		{ 
			// 日中
			onBoard = m_daytimeBoard;
			aNoneBoard = m_nightBoard;
		}
		else
		{
			// 夜
			onBoard = m_nightBoard;
			aNoneBoard = m_daytimeBoard;
		}
		// Only the board for the current time band stays visible.
		aNoneBoard.gameObject.SetActive ( false );

		// 鍵を掛けて長押しをさせないようにする。
		m_frontShield.SetEnable ( true, false );

		// 待機ステート
		bool isOneFrameWait = true;
		m_openWaitState = () =>
		{
			// The first Update call is consumed, so the window opens on the next frame.
			if ( isOneFrameWait ) { isOneFrameWait = false; return; }

			// 開く処理。
			m_openClose.Open
			(
				() =>
				{
					// When the get animation is needed, it plays with a camera shake, and the
					// front shield stays on until it ends. Otherwise the shield is lifted at once
					// and the next-bonus animation plays. In both cases finishCallback runs when
					// opening completes, without waiting for the get animation.
					if ( onBoard.IsNeedPlayGetAnimation )
					{
						onBoard.PlayGetLoginBonusSsa
						(
							() =>
							{
								m_frontShield.SetEnable ( false, false );
							}
						);
						m_cameraShakeController.WaitShakeUICamera ();
					}
					else
					{
						m_frontShield.SetEnable ( false, false );
						onBoard.PlayNextLoginBonusSsa ();
					}

					if ( finishCallback != null ) { finishCallback (); }
				}
			);
			// Clearing the state ensures Open is requested only once.
			m_openWaitState = null;
		};
	}

	/// <summary>
	/// 閉じる。
	/// </summary>
	private void Close ()
	{
		if ( false == m_isCanInitialize ) { Console.LogError ( "Not Initialize", true ); return; }

		// 鍵を掛ける。
		m_frontShield.SetEnable ( true, false );

		// 閉じる。
		m_openClose.Close
		(
			() =>
			{
				// 鍵を外す。
				m_frontShield.SetEnable ( false, false );
				// Both shields are lifted before deciding how the flow ends.
				m_shield.SetEnable ( false );
				// 確認メッセージ
				if ( StaticGameVarbs.MyLoginBonusData.InType == InType.DayTime )
				{
					// 日中
					if ( m_daytimeBoard.IsNeedPlayGetAnimation )
					{
						DisplayConfirmationMessage ();
						return;
					}
				}
				else
				{
					// 夜
					if ( m_nightBoard.IsNeedPlayGetAnimation )
					{
						DisplayConfirmationMessage ();
						return;
					}
				}
				// 終了コールバックがあれば呼ぶ。
				if ( CloseFinishCallback != null ) { CloseFinishCallback (); }
			}
		);
	}

	/// <summary>
	/// OKボタンのアクションセット。
	/// </summary>
	private void SetOKButonAction ( GarbezaUIButton okButton )
	{
		okButton.FinishCallback = ( GarbezaUIButton button ) =>
		{
			Close ();
		};
		Utility.DisableMultipleInput ( okButton );
	}

	/// <summary>
	/// 内容確認メッセージを表示。
	/// </summary>
	private void DisplayConfirmationMessage ()
	{
		MessageBoxManager.MsgData data = new MessageBoxManager.MsgData ();
		data.TitleText = SystemText.GetText ( "txt_loginbonus_0007" );
		// The first placeholder takes today's reward text and the second takes the next reward
		// text.
		data.Text = string.Format ( SystemText.GetText ( "txt_loginbonus_0012" ), GetNowLoginBonusMessage (), GetNextLoginBonusMessage () );
		data.BtnActs = new MessageBoxManager.BtnActData[ 1 ];
		data.BtnActs[ 0 ] = new MessageBoxManager.BtnActData ();
		data.BtnActs[ 0 ].BtnName = SystemText.GetText ( "txt_sys_0001" );

		// The message box has one button; when it closes, CloseFinishCallback runs.
		MessageBox.SetActive ( data, true, () => { if ( CloseFinishCallback != null ) { CloseFinishCallback (); } } );
	}

	/// <summary>
	/// 本日貰ったログインボーナスのメッセージを取得。
	/// </summary>
	private string GetNowLoginBonusMessage ()
	{
		string sMessage = string.Empty;

		ItemData data;
		if ( StaticGameVarbs.MyLoginBonusData.InType == InType.DayTime )
		{
			// 日中
			data = m_daytimeBoard.GetItem;
		}
		else
		{
			// 夜
			data = m_nightBoard.GetItem;
		}

		// Gold shows only its face value. Ruby wraps the face value in a currency format and adds
		// the item name. Any other item shows its name and count.
		if ( data.Type == ItemType.Gold )
		{
			// 世界通貨
			sMessage = string.Format ( SystemText.GetText ( "txt_loginbonus_0008" ), data.FaceValue );
		}
		else if ( data.Type == ItemType.Ruby )
		{
			// 有償通貨
			string sTempRuby = string.Format ( SystemText.GetText ( "txt_sys_0029" ), data.FaceValue );
			sMessage = string.Format ( SystemText.GetText ( "txt_loginbonus_0004" ), data.Name, sTempRuby );
		}
		else
		{
			// その他
			sMessage = string.Format ( SystemText.GetText ( "txt_loginbonus_0004" ), data.Name, data.Num );
		}

		return sMessage;
	}

	/// <summary>
	/// 次回、貰えるログインボーナスのメッセージを取得。
	/// </summary>
	private string GetNextLoginBonusMessage ()
	{
		string sMessage = string.Empty;

		// Once every bonus has been received, a fixed text replaces the next-reward details.
		if ( StaticGameVarbs.MyLoginBonusData.IsLastGet )
		{
			// 最後まで受け取り済み。
			sMessage = SystemText.GetText ( "txt_loginbonus_0011" );
		}
		else
		{
			InType nowInType;
			string sDayTime;
			string sNight;
			// In both branches txt_loginbonus_0001 fills the first format argument and 0002 fills
			// the last, so the variable names match their contents only in the daytime branch.
			if ( StaticGameVarbs.MyLoginBonusData.InType == InType.DayTime )
			{
				// 日中
				nowInType = InType.DayTime;
				sDayTime = SystemText.GetText ( "txt_loginbonus_0001" );
				sNight = SystemText.GetText ( "txt_loginbonus_0002" );
			}
			else
			{
				// 夜
				nowInType = InType.Night;
				sDayTime = SystemText.GetText ( "txt_loginbonus_0002" );
				sNight = SystemText.GetText ( "txt_loginbonus_0001" );
			}

			LoginBonusBoard board;
			if ( nowInType == InType.DayTime )
			{
				// 昼
				board = m_daytimeBoard;
			}
			else
			{
				// 夜
				board = m_nightBoard;
			}

			ItemData data = board.NextItem;
			
			// The last-day flag chooses the format: 0010 or 0009 for gold, and 0006 or 0005 for
			// the other types. Ruby and other items share the same formats with four arguments.
			if ( data.Type == ItemType.Gold )
			{
				// 世界通貨
				if ( board.IsGetLoginBonusLastDay )
				{
					// 最終だから次回は貰えない。
					sMessage = string.Format ( SystemText.GetText ( "txt_loginbonus_0010" ), sDayTime, data.FaceValue, sNight );
				}
				else
				{
					// 次回は貰える。
					sMessage = string.Format ( SystemText.GetText ( "txt_loginbonus_0009" ), sDayTime, data.FaceValue, sNight );
				}
			}
			else if ( data.Type == ItemType.Ruby )
			{
				// 有償通貨
				string sTempRuby = string.Format ( SystemText.GetText ( "txt_sys_0029" ), data.FaceValue );
				if ( board.IsGetLoginBonusLastDay )
				{
					// 最終だから次回は貰えない。
					sMessage = string.Format ( SystemText.GetText ( "txt_loginbonus_0006" ), sDayTime, data.Name, sTempRuby, sNight );
				}
				else
				{
					// 次回は貰える。
					sMessage = string.Format ( SystemText.GetText ( "txt_loginbonus_0005" ), sDayTime, data.Name, sTempRuby, sNight );
				}
			}
			else
			{
				// その他
				if ( board.IsGetLoginBonusLastDay )
				{
					// 最終だから次回は貰えない。
					sMessage = string.Format ( SystemText.GetText ( "txt_loginbonus_0006" ), sDayTime, data.Name, data.Num, sNight );
				}
				else
				{
					// 次回は貰える。
					sMessage = string.Format ( SystemText.GetText ( "txt_loginbonus_0005" ), sDayTime, data.Name, data.Num, sNight );
				}
			}

		}

		return sMessage;
	}
}
