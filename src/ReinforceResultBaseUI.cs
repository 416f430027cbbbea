/*
 * Base for reinforcement result popups. It drives the open and close scale tween through a
 * four-state popup state. It also steps an experience bar from the values in
 * m_duringLevelUpItemData up to the enhanced item's totals one level at a time, playing a level-up
 * effect at each level crossed. Derived classes supply the skip and status refresh through the
 * abstract members, and m_isCanInitialize must be true before Open, Close or the button and shield
 * helpers will run.
 */
using System;
using UnityEngine;

public abstract class ReinforceResultBaseUI : MonoBehaviour
{
	const float AddExpAnimationSec = 1.0f;
	const string LevelUpSsaFilePath = "2D/SSAnim/AnimData/strg_07_anime_ssa";

	/// <summary>
	/// Indicator パスのパス
	/// </summary>
	protected const string IndicatorPath = "2D/Parts/Common/IndicatorSprite";

	/// <summary>
	/// Indicator のソート順オフセット
	/// </summary>
	protected const int IndicatorBaseOffset = -50;

	protected ItemData m_duringLevelUpItemData            = null;
	protected GarbezaUIText m_titleText                      = null;
	protected GarbezaUIText m_explainText                    = null;
	protected ItemExpUI m_itemExpUI                       = null;
	protected TweenScale m_tweenScale                     = null;
	protected PopupState m_popupState                     = PopupState.Close;
	protected int m_indicatorOffset                       = 0;
	protected GarbezaUIButton m_leftButton                   = null;
	protected GarbezaUIButton m_rightButton                  = null;
	protected InputShieldUI m_shield                      = null;
	protected InputShieldUI m_frontShield                 = null;
	protected System.Action m_animationFinishCallback     = null;
	protected BoxCollider m_skipCollider                  = null;
	protected bool m_isSkip                               = false;
	protected bool m_isCanInitialize                      = false;

	protected GameObject m_goLevelUpAnimPoint = null;

	private GarbezaSsSpritePlayer m_levelUpAnimPlayer = null;

	#region ---------- プロパティ
	/// <summary>
	/// 開いているかどうか
	/// </summary>
	public bool IsOpen
	{
		// Two states count as open and the other two as closed, so for each of the four states
		// exactly one of IsOpen and IsClose is true.
		get { return ( m_popupState == PopupState.Open || m_popupState == PopupState.OpenAnimation ); }
	}

	/// <summary>
	/// 閉じているかどうか
	/// </summary>
	public bool IsClose
	{
		get { return ( m_popupState == PopupState.Close || m_popupState == PopupState.CloseAnimation ); }
	}

	/// <summary>
	/// 説明テキストUI
	/// </summary>
	public GarbezaUIText Explain
	{
		get { return m_explainText; }
	}

	public GarbezaUIButton LeftButton
	{
		get { return m_leftButton; }
	}

	public GarbezaUIButton RightButton
	{
		get { return m_rightButton; }
	}

	/// <summary>
	/// システムテキストのプロパティ
	/// </summary>
	protected GarbezaSystemText SystemText
	{
		get { return Toolbox.Get<GarbezaSystemText>(); }
	}

	/// <summary>
	/// アセットバンドルマネージャーのプロパティ
	/// </summary>
	protected AssetBundleManager AssetBundleManager
	{
		get { return Toolbox.Get<AssetBundleManager>(); }
	}
	
	/// <summary>
	/// モデル作成のプロパティ
	/// </summary>
	protected ModelCreator Creator
	{
		get { return Toolbox.Get<ModelCreator>(); }
	}
	#endregion

	/// <summary>
	/// ポップアップの状態
	/// </summary>
	protected enum PopupState
	{
		Close = 0,
		CloseAnimation,
		Open,
		OpenAnimation,

		NumOfState
	}

	#region ---------- パブリック関数
	/// <summary>
	/// 開く時のアニメーションを再生する
	/// </summary>
	/// <param name="finishCallback"> アニメーション終了後の処理 </param>
	public virtual void Open( Action finishCallback = null )
	{
		if( !m_isCanInitialize )
		{
			Console.LogError( "Not Initialize" );
			return;
		}

		// Already open or opening: the callback runs at once and no tween or sound plays.
		if ( IsOpen ) { if( finishCallback != null ) finishCallback(); return; }

		SetShieldEnable( true );

		// The front shield is on only while the tween runs; the back shield stays on until Close
		// finishes.
		m_frontShield.SetEnable( true, false );

		m_tweenScale.enabled = true;

		m_popupState = PopupState.OpenAnimation;
		EventDelegate.Callback callback = () =>
		{
			m_popupState = PopupState.Open;
			
			m_frontShield.SetEnable( false, false );

			if( finishCallback != null ) finishCallback();
		};
		// SetOnFinished replaces the previous handler, so only the latest Open or Close callback
		// runs when the tween ends.
		m_tweenScale.SetOnFinished( callback );
		m_tweenScale.PlayForward();

		PlaySe( "Play_se_0006" );
	}

	/// <summary>
	/// 閉じる時のアニメーションを再生する
	/// </summary>
	/// <param name="finishCallback"> アニメーション終了後の処理 </param>
	public virtual void Close( Action finishCallback = null )
	{
		if( !m_isCanInitialize )
		{
			Console.LogError( "Not Initialize" );
			return;
		}

		if ( IsClose ) { if( finishCallback != null ) finishCallback(); return; }

		m_frontShield.SetEnable( true, false );

		m_popupState = PopupState.CloseAnimation;
		EventDelegate.Callback callback = () =>
		{
			m_popupState = PopupState.Close;
			
			// The tween is disabled only after closing ends; Open enables it again.
			m_tweenScale.enabled = false;
			
			m_frontShield.SetEnable( false, false );
			
			SetShieldEnable( false );

			if( finishCallback != null ) finishCallback();
		};
		m_tweenScale.SetOnFinished( callback );
		m_tweenScale.PlayReverse();

		PlaySe( "Play_se_0007" );
	}

	/// <summary>
	/// 効果音再生
	/// </summary>
	protected void PlaySe( string seId )
	{
		Toolbox.Get<SoundManager>().PlaySe( seId );
	}
	#endregion


	#region ---------- プロテクト関数
	/// <summary>
	/// ボタンがクリックされた際に呼ばれる
	/// </summary>
	protected virtual void OnClick()
	{
		if( !m_isCanInitialize )
		{
			Console.LogError( "Not Initialize" );
			return;
		}

		// An initialized click only forwards to the derived Skip.
		Skip();
	}

	/// <summary>
	/// ボタンを有効化・無効化する
	/// </summary>
	/// <param name="isEnable"> 有効化するか </param>
	public void SetEnableButtons( bool isEnable )
	{
		if( !m_isCanInitialize )
		{
			Console.LogError( "Not Initialize" );
			return;
		}

		m_leftButton.SetEnable( isEnable, true );
		m_rightButton.SetEnable( isEnable, true );
	}

	/// <summary>
	/// シールドを有効化・無効化する
	/// </summary>
	/// <param name="isEnable"> 有効化するか </param>
	protected void SetShieldEnable( bool isEnable )
	{
		if( !m_isCanInitialize )
		{
			Console.LogError( "Not Initialize" );
			return;
		}

		m_shield.SetEnable( isEnable, isEnable );
	}
	#endregion


	#region ---------- 派生クラス用
	/// <summary>
	/// 経験値加算アニメーションを再生する
	/// </summary>
	public abstract void PlayAddExpAnimation( Action finishCallback = null );

	/// <summary>
	/// 経験値加算アニメーションをスキップする
	/// </summary>
	protected abstract void Skip();

	/// <summary>
	/// 現在のレベルアップ時のステータスを更新する
	/// </summary>
	protected abstract void UpdateLevelUpStatus();

	/// <summary>
	/// 経験値加算アニメーションを再生する処理を設定する
	/// </summary>
	protected void SetAddExpAnimation()
	{
		// 強化対象のデータを取得
		ItemData targetItemData = StaticGameVarbs.EnhancedItem;

		// もうこれ以上加算されないなら終了
		if( m_duringLevelUpItemData.Level >= m_duringLevelUpItemData.MaxLevel || 
			m_duringLevelUpItemData.NowTotalExp >= targetItemData.NowTotalExp )
		{
			// Recursion ends when the working item is at max level or has caught up with the
			// enhanced item's total experience; either way the finish callback runs and nothing
			// more is animated.
			if( m_animationFinishCallback != null ) m_animationFinishCallback();
			return;
		}

		// Created on the first segment; later calls return early.
		CreateLevelUpSsa();

		// 対象個数分強化
		int nowToNextExp = EnhancementMaster.GetTargetExp( ref m_duringLevelUpItemData, m_duringLevelUpItemData.Level );
		int targetToNextExp = EnhancementMaster.GetTargetExp( ref m_duringLevelUpItemData, m_duringLevelUpItemData.Level + 1 );
		int targetExp = targetItemData.NowTotalExp;

		// 経験値を確認する
		bool isLevelUp = false;
		// Reaching the next threshold exactly counts as a level up; capping targetExp keeps each
		// segment to at most one level.
		if( targetToNextExp <= targetExp )
		{
			targetExp = targetToNextExp;
			isLevelUp = true;
		}

		PlaySe( "Play_se_0008" );

		// Each segment runs for AddExpAnimationSec (1.0 s), so the example above takes three
		// segments.
		m_itemExpUI.PlayAddExpAnimation( m_duringLevelUpItemData.NowTotalExp,
										 targetExp,
										 nowToNextExp,
										 targetToNextExp,
										 AddExpAnimationSec,
										 () =>
		{
			// Stops the sound started for this segment. If m_isSkip is set when the segment ends,
			// the level-up effect still plays for this segment's level up, the working item jumps
			// to the final values and the animation ends without recursing.
			PlaySe( "Stop_se_0008" );

			// スキップ処理
			if( m_isSkip ) {
				// レベルアップしてた場合
				if( isLevelUp )
				{
					PlayLevelUpSsa();
				}

				FixEnhanced();

				// アニメーション終了
				if( m_animationFinishCallback != null ) m_animationFinishCallback();
				return;
			}

			// 現在の経験値を対象の値に変更
			m_duringLevelUpItemData.NowTotalExp = targetExp;

			// レベルアップだった場合
			if( isLevelUp )
			{
				// レベルを上げる
				m_duringLevelUpItemData.Level += 1;
				// Status is refreshed after the level is raised so it reflects the new level.
				UpdateLevelUpStatus();
				PlayLevelUpSsa();
			}

			// 再帰でアニメーションを再生する
			SetAddExpAnimation();
		});
	}


	/// <summary>
	/// 強化確定（ スキップ強制終了時用 ）
	/// </summary>
	protected void FixEnhanced()
	{
		// Copies the final level and total, so a skip ends in the same state the full animation
		// reaches.
		m_duringLevelUpItemData.Level = StaticGameVarbs.EnhancedItem.Level;
		m_duringLevelUpItemData.NowTotalExp = StaticGameVarbs.EnhancedItem.NowTotalExp;
		UpdateLevelUpStatus();
	}


	/// <summary>
	/// インジケーターを生成する
	/// </summary>
	/// <param name="parent"> 親オブジェクト </param>
	protected GameObject CreateIndicator( GameObject parent )
	{
		GameObject indicator = GarbezaUIUtility.CreateGameObject( "IndicatorSsSPlayer", parent, IndicatorPath );
		// Depth comes from m_indicatorOffset, which starts at 0.
		GarbezaUIUtility.ZtoDepth( indicator, m_indicatorOffset );

		return indicator;
	}
	#endregion


	#region ---------- 内部処理
	/// <summary>
	/// レベルアップ演出のSSAを生成する
	/// </summary>
	protected void CreateLevelUpSsa()
	{
		// The player is created once and reused; it is parked stopped at render queue 10 until
		// PlayLevelUpSsa plays it.
		if( m_levelUpAnimPlayer != null ) return;
		if( m_goLevelUpAnimPoint == null )
		{
			Console.LogError( "m_golevelUpAnimPoint null" );
			return;
		}

		// 生成
		m_levelUpAnimPlayer = GarbezaSsSpritePlayer.Create( LevelUpSsaFilePath, m_goLevelUpAnimPoint );
		if( m_levelUpAnimPlayer != null )
		{
			m_levelUpAnimPlayer.UIParts.IsSpecialRenderQueue = true;
			m_levelUpAnimPlayer.UIParts.SpecialRenderQueue = 10;

			// 一時停止
			m_levelUpAnimPlayer.Stop();
		}
	}

	/// <summary>
	/// レベルアップ演出のSSAのアニメーションを再生する
	/// </summary>
	protected void PlayLevelUpSsa( Action finishCallback = null )
	{
		// Needs CreateLevelUpSsa to have succeeded; otherwise the effect and its sound are skipped
		// and finishCallback is never called.
		if( m_levelUpAnimPlayer == null )
		{
			Console.LogError( "m_levelUpAnimPlayer null" );
			return;
		}

		// Plays once, then stops so the same player can be replayed at the next level up.
		m_levelUpAnimPlayer.Play( false, () =>
		{
			m_levelUpAnimPlayer.Stop();

			// 終わったらコールバック
			if( finishCallback != null ) finishCallback();
		});

		PlaySe( "Play_se_0103" );
	}
	#endregion
}
