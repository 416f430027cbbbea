/*
 * Shows a player's battle rank detail in a popup that slides in and out with a position tween.
 * Awake looks up the tween, the class list button, the labels and the progress bar.
 * InitClassRankIcon must then run before SetParamClassRankDetail, because it sets the icon and the
 * last rank id that the detail method reads. Open and Close move through a four-state popup cycle,
 * and the tween's finish delegate sets the final state. Sound effects play only while
 * IsOpenClaseSE is true.
 */
using System;
using System.Linq;
using UnityEngine;

public class CommonClassRankUI : MonoBehaviour
{
	private const string DispTargetExpId = "UserDetail_017";

	private TweenPosition m_TwPosUserDetail = null;

	private PopupState m_PopupState = PopupState.Close;

	private ClassRankIconUI m_RankIconUI = null;

	private UILabel m_DispClassRankNameLbl = null;

	private UILabel m_DispClassRankNowBpLbl = null;

	private UILabel m_DispClassRankNextBpLbl = null;

	private UISprite m_ProgBarClassRankSp = null;

	/// <summary>
	/// Holds the last key of the rank master data, as set by InitClassRankIcon; it stays 0 until
	/// then.
	/// </summary>
	private int m_lastRankId = 0;

	/// <summary>テキスト用ユーティリティクラス</summary>
	private GarbezaSystemText sysText
	{
		get
		{
			return Toolbox.Get<GarbezaSystemText>();
		}
	}

	#region 初期化処理関連
	public bool IsInitialize
	{
		get;
		private set;
	}
	
	public bool IsOpenClaseSE
	{
		get;
		set;
	}
	#endregion

	#region 外部公開パラメータ
	public bool IsOpen
	{
		get
		{
			return ( m_PopupState == PopupState.Open || m_PopupState == PopupState.OpenAnimation );
		}
	}
	
	public bool IsClose
	{
		get
		{
			return ( m_PopupState == PopupState.Close || m_PopupState == PopupState.CloseAnimation );
		}
	}

	public PopupState NowPopupState
	{
		get
		{
			return m_PopupState;
		}
	}

	public TweenPosition MyTweenScale
	{
		get
		{
			return m_TwPosUserDetail;
		}
	}

	public GarbezaUIButton ClassListButton
	{
		get;
		private set;
	}
	#endregion

	#region  Mono関数
	private void Awake()
	{
		InitClassRankData ();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
	#endregion

	/// <summary>
	/// 各パーツの準備
	/// </summary>
	private void InitClassRankData()
	{
		// Each lookup returns early on failure, so IsInitialize stays false and the fields that
		// come after stay null.
		if ( !Utility.ComponentNullCheck<TweenPosition>( gameObject, out m_TwPosUserDetail ) ) { return; }

		GarbezaUIButton classListButton = null;
		if ( !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( gameObject, "ClassListButton", out classListButton ) ) { return; }
		
		if ( !Utility.FindChildAndComponentNullCheck<UILabel>( gameObject, "BaseAll/ClassRankAll/RankName", out m_DispClassRankNameLbl ) ) { return; }
		if ( !Utility.FindChildAndComponentNullCheck<UILabel>( gameObject, "BaseAll/NextRankAll/EXPNum", out m_DispClassRankNowBpLbl ) ) { return; }
		if ( !Utility.FindChildAndComponentNullCheck<UILabel>( gameObject, "BaseAll/NextRankAll/NextEXPNum", out m_DispClassRankNextBpLbl ) ) { return; }
		if ( !Utility.FindChildAndComponentNullCheck<UISprite>( gameObject, "BaseAll/BPBarAll/Bar", out m_ProgBarClassRankSp ) ) { return; }

		// The button is published only after every lookup has succeeded.
		ClassListButton = classListButton;

		IsInitialize = true;
		// Awake resets this to false, so a caller who wants the sounds must set it after Awake.
		IsOpenClaseSE = false;
	}

	public void InitClassRankIcon()
	{
		GameObject iconPositionObj = null;
		if ( !Utility.FindChildNullCheck( gameObject.transform, "BaseAll/ClassRankAll/ClassRankIconPosition", out iconPositionObj ) ) { return; }

		// An icon already under the position object is reused, so calling this again does not add
		// a second icon.
		if ( iconPositionObj.transform.childCount == 0 )
		{
			m_RankIconUI = ClassRankIconUI.CreateUI(iconPositionObj);
		}
		else
		{
			Transform child = iconPositionObj.transform.GetChild(0);
			if ( !Utility.ComponentNullCheck<ClassRankIconUI>( child.gameObject, out m_RankIconUI ) ) { return; }
		}

		m_RankIconUI.ZtoDepth( iconPositionObj.transform.localPosition.z );

		var allRank = PvP.BattleRankMaster.GetAllRankData();
		// Takes the final key in the dictionary's enumeration order as the last rank. With no rank
		// data, keys is empty and the index throws.
		int[] keys = allRank.Keys.ToArray();
		m_lastRankId = keys[keys.Length - 1];
	}

	public void SetParamClassRankDetail( PvP.BattleRankData battleRankData )
	{
		// アイコンをセットする
		m_RankIconUI.SetClassRankData( battleRankData );
		// ランク名表示
		m_DispClassRankNameLbl.text = string.Format( sysText.GetText("txt_sys_0032"), battleRankData.RankText, battleRankData.Title );
		// 現在のBP
		m_DispClassRankNowBpLbl.text = battleRankData.NowBp.ToString();
		// 次ランクのBP,状態
		var lmRank = StaticGameVarbs.ServiceStatus.BattleRankMax;
		// This branch runs once NowBp reaches the target of the service's maximum rank. From there
		// the bar is measured against the last rank's target instead of this rank's own target.
		if( battleRankData.NowBp >= PvP.BattleRankMaster.GetRankTargetBp( lmRank ) )
		{
			PvP.BattleRankData lastData = PvP.BattleRankMaster.GetRankData( m_lastRankId );
			if ( battleRankData.NowBp >= lastData.TargetBp )
			{
				// Caps the shown BP at the last rank's target, so points past it are not
				// displayed.
				m_DispClassRankNowBpLbl.text = lastData.TargetBp.ToString();
			}
			m_DispClassRankNextBpLbl.text = string.Format( sysText.GetText("txt_sys_0012"), string.Empty );
			// Example: PrevBp 1000, NowBp 1500 and last target 3000 give 500 / 2000 = 0.25.
			m_ProgBarClassRankSp.fillAmount = (float)(battleRankData.NowBp - battleRankData.PrevBp) / (float)(lastData.TargetBp - battleRankData.PrevBp);
		}
		else
		{
			m_DispClassRankNextBpLbl.text = string.Format( sysText.GetText( DispTargetExpId ), battleRankData.TargetBp );
			// Example: PrevBp 200, TargetBp 600 and NowBp 500 give 300 / 400 = 0.75.
			m_ProgBarClassRankSp.fillAmount = (float)(battleRankData.NowBp - battleRankData.PrevBp) / (float)(battleRankData.TargetBp - battleRankData.PrevBp);
		}
	}
	#region 開く/終了する
	/// <summary>
	/// ポップアップを開く
	/// </summary>
	public void Open( Action finishCallback = null )
	{
		// If the tween was never found, Open returns and the callback is not called.
		if( m_TwPosUserDetail == null ) 
		{
			return;
		}
		
		// IsOpen also counts OpenAnimation. A second Open during the animation therefore calls its
		// own callback at once, while the first callback waits for the tween.
		if( IsOpen )
		{
			// すでに開いているならそのまま終了
			if( finishCallback != null ) 
			{
				finishCallback();
			}
			return;
		}
		
		// 位置Tween開始
		m_TwPosUserDetail.enabled = true;
		m_PopupState = PopupState.OpenAnimation;
		
		EventDelegate.Callback tmpCallback = delegate() {
			m_PopupState = PopupState.Open;
			
			// 引数で指定されている方を実行
			if( finishCallback != null ) 
			{
				finishCallback();
			}
		};
		// The finish delegate is set on each call, so the delegate from the most recent Open or
		// Close is the one that runs.
		m_TwPosUserDetail.SetOnFinished( tmpCallback );
		m_TwPosUserDetail.PlayForward();

		// Openと同時にSE再生
		if (!IsOpenClaseSE)
		{
			return;
		}
		// Reached only when IsOpenClaseSE is true.
		PlaySe("Play_se_0006");
	}

	/// <summary>
	/// ポップアップを閉じる
	/// </summary>
	public void Close( Action finishCallback = null )
	{
		if( m_TwPosUserDetail == null )
		{
			return;
		}
		
		if( IsClose ) 
		{
			// すでに閉じているならそのまま終了
			if( finishCallback != null )
			{
				finishCallback();
			}
			return;
		}
		
		// とじるTween開始
		m_PopupState = PopupState.CloseAnimation;
		
		EventDelegate.Callback tmpCallback = delegate() {
			m_PopupState = PopupState.Close;
			// Tween無効化
			m_TwPosUserDetail.enabled = false;
			// 引数で指定されている方を実行
			if( finishCallback != null )
			{
				finishCallback();
			}
		};
		m_TwPosUserDetail.SetOnFinished( tmpCallback );
		m_TwPosUserDetail.PlayReverse();
		if (!IsOpenClaseSE) {
			return;
		}
		PlaySe("Play_se_0007");
	}
	#endregion
	/// <summary>
	/// SEを再生
	/// </summary>
	/// <param name="seId"></param>
	private void PlaySe( string seId )
	{
		Toolbox.Get<SoundManager>().PlaySe( seId );
	}
	
	#region Enum
	/// <summary>
	/// NumOfState counts the states; this class never assigns it.
	/// </summary>
	public enum PopupState
	{
		Close,		///< とじている
		CloseAnimation,	///< とじるアニメ中
		Open,		///< あいている
		OpenAnimation,	///< あけるアニメ中
		NumOfState,	///< State数
	}
	#endregion
}
