/*
 * Drives the growth gacha screen's animated number count-up, a purely visual sequence whose inputs
 * come from the inspector debug fields. OnCreate finds the GUI and front layers, creates the
 * sprite animation players and attaches tracers to the three number displays. Once the fade
 * finishes, OnStart begins the sequence. Each animation's completion callback then starts the next
 * phase: fast count-up, one or more count-up steps, an optional inflaming phase, a result, and
 * finally Finish. OnUpdate times the count-up side effects and calls UpdateTracer every frame so
 * the digits follow the tracer parts inside the playing animation.
 */
using System;
using System.Linq;
using UnityEngine;

public class ScreenGrowthGacha : GarbezaScreenBase
{
	/// <summary>
	/// Starting number for the count-up, read by StartCountUp; 999 is the cap at which the sequence
	/// ends immediately.
	/// </summary>
	[RangeAttribute(100, 999)]
	public int m_debugCurrentNum = 100;
	/// <summary>
	/// Number of increments to show; StartCountUp clamps it so the current number plus this never
	/// passes 999.
	/// </summary>
	[RangeAttribute(1, GachaCountUpMax)]
	public int m_debugUpNum = 1;
	/// <summary>
	/// When true and loops remain, the last step goes to StartInflamingSsa instead of finishing.
	/// </summary>
	public bool m_debugIsInflaming;
	/// <summary>
	/// Picks the result-up animation over the not-result-up one, and also shortens the plain loop
	/// by one when inflaming is on.
	/// </summary>
	public bool m_debugIsResultUp;
	/// <summary>
	/// Setting this in the inspector makes OnUpdate stop the effect players, hide and recentre the
	/// numbers, and restart from the fast count-up; the background and gear loops keep playing.
	/// </summary>
	public bool m_debugAnimReset;

	private enum State
	{
		FastCountUp = 0,
		CountUp,
		Inflaming,
		Result,

		Finish,
		NumOfState,
	};

	private const int GachaCountUpMax						= 3;
	private const string BgLoopSsaFilePath					= "2D/SSAnim/AnimData/gcy_bg_lp_anime_1_ssa";
	private const string GearLoopSsaFilePath				= "2D/SSAnim/AnimData/gcy_grow_01_anime_ssa";
	private const string ClockSsaFilePath					= "2D/SSAnim/AnimData/gcy_grow_03_anime_ssa";
	private const string ClockSlowlySsaFilePath				= "2D/SSAnim/AnimData/gcy_grow_04_anime_ssa";
	private const string FastCountUpSsaFilePath				= "2D/SSAnim/AnimData/gcy_grow_02_anime_ssa";
	private const string ScaleOutSsaFilePath				= "2D/SSAnim/AnimData/gcy_grow_tra_01_anime_ssa";
	private const string CountUpSsaFilePath					= "2D/SSAnim/AnimData/gcy_grow_tra_02_anime_ssa";
	private const string InflamingSsaFilePath				= "2D/SSAnim/AnimData/gcy_grow_tra_03_anime_ssa";
	private const string NotResultUpSsaFilePath				= "2D/SSAnim/AnimData/gcy_grow_tra_04_anime_ssa";
	private const string ResultUpSsaFilePath				= "2D/SSAnim/AnimData/gcy_grow_tra_05_anime_ssa";
	private const string LightningEffectSsaFilePath			= "2D/SSAnim/AnimData/gcy_grow_05_anime_ssa";
	private const string ResultEffectSsaFilePath			= "2D/SSAnim/AnimData/gcy_grow_08_anime_ssa";
	private const string CountUpContinueEffectSsaFilePath	= "2D/SSAnim/AnimData/gcy_grow_07_anime_ssa";
	private const string CountUpFinishEffectSsaFilePath		= "2D/SSAnim/AnimData/gcy_grow_09_anime_ssa";

	private const string ScaleOutTracePartsName				= "countup_strt";
	private const string CurrentNumberTracePartsName		= "countup_01";
	private const string NextNumberTracePartsName			= "countup_02";
	private const string ShakeNumberTracePartsName			= "shake";

	/// <summary>
	/// Starts at Finish so UpdateTracer does nothing before the sequence begins.
	/// </summary>
	private State m_state = State.Finish;
	private GameObject m_goGUIScaler;
	private GameObject m_goFrontScaler;

	private GrowthGachaNumberUI m_currentNumberUI;
	private GrowthGachaNumberUI m_nextNumberUI;
	private GrowthGachaNumberUI m_scaleOutNumberUI;
	private GarbezaSsSpritePlayer m_bgAnimPlayer;
	private GarbezaSsSpritePlayer m_gearLoopAnimPlayer;
	private GarbezaSsSpritePlayer m_clockAnimPlayer;
	private GarbezaSsSpritePlayer m_clockSlowlyAnimPlayer;
	private GarbezaSsSpritePlayer m_fastCountUpAnimPlayer;
	private GarbezaSsSpritePlayer m_lightningEffectAnimPlayer;
	private GarbezaSsSpritePlayer m_resultEffectAnimPlayer;
	private GarbezaSsSpritePlayer m_countUpContinueEffectAnimPlayer;
	private GarbezaSsSpritePlayer m_countUpFinishEffectAnimPlayer;
	private GarbezaSsSpritePlayer m_scaleOutAnimPlayer;
	private GarbezaSsSpritePlayer m_countUpAnimPlayer;
	private GarbezaSsSpritePlayer m_inflamingAnimPlayer;
	private GarbezaSsSpritePlayer m_notResultUpAnim;
	private GarbezaSsSpritePlayer m_resultUpAnim;
	private GarbezaSsSpriteTracer m_currentNumberTracer;
	private GarbezaSsSpriteTracer m_nextNumberTracer;
	private GarbezaSsSpriteTracer m_scaleOutNumberTracer;
	/// <summary>
	/// Time accumulated in OnUpdate since the current count-up step began; LoopCountUp resets it to
	/// zero.
	/// </summary>
	private float m_countUpElapsedTime;
	/// <summary>
	/// One-shot effect queued by LoopCountUp; OnUpdate runs it once the step passes
	/// CountUpEffectStartFrame, then clears it so it fires at most once per step.
	/// </summary>
	private Action m_countUpEffectPlayAction;
	private bool m_isInflaming;

	// カウントアップ再生を開始する開始フレームです。
	private static readonly float CountUpEffectStartFrame = 66;

	protected override void OnCreate()
	{
		GameObject guiLayer		= ScreenManager.GetPanel( GarbezaScreenManager.Layer.GUI );
		GameObject frontLayer	= ScreenManager.GetPanel( GarbezaScreenManager.Layer.FrontGUI );
		// If either anchor is missing, the method returns before any players or number UIs are
		// created, so the later phases have nothing to drive.
		if( !Utility.FindChildNullCheck( guiLayer.transform, "AnchorGrowthGacha/" + GameConst.FILE_DEF_PATH, out m_goGUIScaler ) || !Utility.FindChildNullCheck( frontLayer.transform, "AnchorGrowthGachaFront/" + GameConst.FILE_DEF_PATH, out m_goFrontScaler ) ){ return; }

		InitializeSsa();
		InitializeNumberUI();
	}

	protected override bool OnInitialize()
	{
		ScreenMaskFade.FadeResume( null );

		return true;
	}

	protected override bool OnStart()
	{
		// Returning false while the fade is running keeps the screen from starting, so the
		// animation does not begin under the mask.
		if( ScreenMaskFade.IsFading() == true ){ return false; }

		StartFastCountUpSsa();

		return true;
	}

	protected override void OnUpdate()
	{
		if( m_debugAnimReset == true )
		{
			m_debugAnimReset = false;
			m_clockAnimPlayer.Stop();
			m_clockSlowlyAnimPlayer.Stop();
			m_fastCountUpAnimPlayer.Stop();
			m_lightningEffectAnimPlayer.Stop();
			m_resultEffectAnimPlayer.Stop();
			m_scaleOutAnimPlayer.Stop();
			m_countUpAnimPlayer.Stop();
			m_inflamingAnimPlayer.Stop();
			m_notResultUpAnim.Stop();
			m_resultUpAnim.Stop();
			m_countUpContinueEffectAnimPlayer.Stop();
			m_countUpFinishEffectAnimPlayer.Stop();

			m_currentNumberUI.SetPosition( Vector3.zero, GrowthGachaNumberUI.Digit.All );
			m_nextNumberUI.SetPosition( Vector3.zero, GrowthGachaNumberUI.Digit.All );
			m_scaleOutNumberUI.SetPosition( Vector3.zero, GrowthGachaNumberUI.Digit.All );
			m_currentNumberUI.SetVisible( false );
			m_nextNumberUI.SetVisible( false );
			m_scaleOutNumberUI.SetVisible( false );
			StartFastCountUpSsa();
		}

		if( m_state == State.CountUp && m_countUpEffectPlayAction != null )
		{
			m_countUpElapsedTime += Time.deltaTime;
			// The frame count is converted to seconds and compared with real elapsed time, so the
			// effect appears partway through the step animation rather than at its start.
			if( m_countUpElapsedTime > Utility.FrameToTime( CountUpEffectStartFrame ) )
			{
				m_countUpEffectPlayAction();
				m_countUpEffectPlayAction = null;
			}
		}

		UpdateTracer();
	}

	protected override bool OnStop()
	{
		return true;
	}

	protected override bool OnTerminate()
	{
		return true;
	}
	
	// Ssaを初期化します
	private void InitializeSsa()
	{
		GameObject ssaLayer = null;
		// Each lookup returns early on failure, leaving every player created after that point
		// null.
		if( !Utility.FindChildNullCheck( m_goGUIScaler.transform, "SsaAll", out ssaLayer ) ){ return; }

		m_fastCountUpAnimPlayer							= GarbezaSsSpritePlayer.Create( FastCountUpSsaFilePath, ssaLayer );
		m_fastCountUpAnimPlayer.Stop();

		GameObject bgGrop = null;
		if( !Utility.FindChildNullCheck( ssaLayer.transform, "SsaBgPoint", out bgGrop ) ) { return; }

		m_bgAnimPlayer									= GarbezaSsSpritePlayer.Create( BgLoopSsaFilePath, bgGrop );
		// The background and gear loops get fixed render queues 0 and 1, so the gear draws over
		// the background.
		m_bgAnimPlayer.UIParts.IsSpecialRenderQueue		= true;
		m_bgAnimPlayer.UIParts.SpecialRenderQueue		= 0;
		m_bgAnimPlayer.Play( true, null );

		m_gearLoopAnimPlayer							= GarbezaSsSpritePlayer.Create( GearLoopSsaFilePath, bgGrop );
		m_gearLoopAnimPlayer.UIParts.IsSpecialRenderQueue	= true;
		m_gearLoopAnimPlayer.UIParts.SpecialRenderQueue		= 1;
		m_gearLoopAnimPlayer.Play( true, null );

		m_scaleOutAnimPlayer							= GarbezaSsSpritePlayer.Create( ScaleOutSsaFilePath, ssaLayer );
		m_scaleOutAnimPlayer.Stop();
		m_countUpAnimPlayer								= GarbezaSsSpritePlayer.Create( CountUpSsaFilePath, ssaLayer );
		m_countUpAnimPlayer.Stop();
		m_inflamingAnimPlayer							= GarbezaSsSpritePlayer.Create( InflamingSsaFilePath, ssaLayer );
		m_inflamingAnimPlayer.Stop();
		m_notResultUpAnim								= GarbezaSsSpritePlayer.Create( NotResultUpSsaFilePath, ssaLayer );
		m_notResultUpAnim.Stop();
		m_resultUpAnim									= GarbezaSsSpritePlayer.Create( ResultUpSsaFilePath, ssaLayer );
		m_resultUpAnim.Stop();

		GameObject frontSsaLayer = null;
		if( !Utility.FindChildNullCheck( m_goFrontScaler.transform, "SsaAll", out frontSsaLayer ) ){ return; }

		m_countUpContinueEffectAnimPlayer				= GarbezaSsSpritePlayer.Create( CountUpContinueEffectSsaFilePath, frontSsaLayer );
		m_countUpContinueEffectAnimPlayer.Stop();
		m_countUpFinishEffectAnimPlayer					= GarbezaSsSpritePlayer.Create( CountUpFinishEffectSsaFilePath, frontSsaLayer );
		m_countUpFinishEffectAnimPlayer.Stop();

		m_lightningEffectAnimPlayer						= GarbezaSsSpritePlayer.Create( LightningEffectSsaFilePath, frontSsaLayer );
		// Lightning and result effects, and the clock players below, are moved back along local z
		// by different amounts within the front layer.
		m_lightningEffectAnimPlayer.transform.localPosition	= new Vector3( 0.0f, 0.0f, -50.0f );
		m_lightningEffectAnimPlayer.Stop();
		m_resultEffectAnimPlayer						= GarbezaSsSpritePlayer.Create( ResultEffectSsaFilePath, frontSsaLayer );
		m_resultEffectAnimPlayer.transform.localPosition	= new Vector3( 0.0f, 0.0f, -50.0f );
		m_resultEffectAnimPlayer.Stop();
		m_clockAnimPlayer								= GarbezaSsSpritePlayer.Create( ClockSsaFilePath, frontSsaLayer );
		m_clockAnimPlayer.transform.localPosition		= new Vector3( 0.0f, 0.0f, -100.0f );
		m_clockAnimPlayer.Stop();
		m_clockSlowlyAnimPlayer							= GarbezaSsSpritePlayer.Create( ClockSlowlySsaFilePath, frontSsaLayer );
		m_clockSlowlyAnimPlayer.transform.localPosition	= new Vector3( 0.0f, 0.0f, -100.0f );
		m_clockSlowlyAnimPlayer.Stop();
	}

	// NumberUIを初期化します。
	private void InitializeNumberUI()
	{
		if( !Utility.FindChildAndComponentNullCheck<GrowthGachaNumberUI>( m_goGUIScaler, "CountAll/CurrentAll", out m_currentNumberUI ) ){ return; }
		if( !Utility.FindChildAndComponentNullCheck<GrowthGachaNumberUI>( m_goGUIScaler, "CountAll/NextAll", out m_nextNumberUI ) ){ return; }
		if( !Utility.FindChildAndComponentNullCheck<GrowthGachaNumberUI>( m_goGUIScaler, "CountAll/ScaleOutAll", out m_scaleOutNumberUI ) ){ return; }

		m_currentNumberUI.SetVisible( false );
		m_nextNumberUI.SetVisible( false );
		m_scaleOutNumberUI.SetVisible( false );

		// Tracers are added to the number objects themselves so each one can read position, scale
		// and alpha from a named part of whichever sprite it is bound to.
		m_currentNumberTracer		= Utility.SetComponent<GarbezaSsSpriteTracer>( m_currentNumberUI.gameObject );
		m_nextNumberTracer			= Utility.SetComponent<GarbezaSsSpriteTracer>( m_nextNumberUI.gameObject );
		m_scaleOutNumberTracer		= Utility.SetComponent<GarbezaSsSpriteTracer>( m_scaleOutNumberUI.gameObject );
	}

	/////////////////////////////////////////////////////////////// Event

	// FastCountUp を開始します。
	private void StartFastCountUpSsa()
	{
		m_state = State.FastCountUp;

		// The clock loops through the fast count-up and every count-up step; LoopCountUp stops it
		// on the last step.
		m_clockAnimPlayer.Play( true );
		m_fastCountUpAnimPlayer.Play( false,
			() =>
			{
				m_fastCountUpAnimPlayer.Stop();

				StartCountUp();
			}
		);
	}

	// カウントアップのアニメーションを開始します。
	private void StartCountUp()
	{
		m_state = State.CountUp;

		m_currentNumberUI.SetVisible( true );
		m_scaleOutNumberUI.SetVisible( true );

		int currentNum			= m_debugCurrentNum;
		int upNum				= m_debugUpNum;
		m_scaleOutNumberUI.SetNumber( currentNum );
		// The scale-out copy shows the starting number and follows the countup_strt part;
		// UpdateTracer applies its scale and alpha only while this player runs.
		m_scaleOutNumberTracer.SetSprite( m_scaleOutAnimPlayer.Sprite, ScaleOutTracePartsName );
		m_scaleOutAnimPlayer.Play( false,
			() =>
			{
				m_scaleOutNumberUI.SetVisible( false );
				m_scaleOutAnimPlayer.Stop();
			}
		);

		// At 999 the state goes straight to Finish and the number is pinned at the origin, because
		// nothing is left to count.
		if( currentNum >= 999 )
		{	// すでに最大なら何も出来ない
			m_state = State.Finish;
			m_clockAnimPlayer.Stop();
			m_currentNumberUI.SetNumber( 999 );
			m_currentNumberUI.SetPosition( Vector3.zero, GrowthGachaNumberUI.Digit.All );
			return;
		}

		m_isInflaming							= m_debugIsInflaming;
		m_nextNumberUI.SetVisible( true );

		// Example: current 997 with up 3 is clamped to up 2 and logs an error.
		if( currentNum + upNum > 999 )
		{
			upNum = 999 - currentNum;
			Console.LogError( "999Over CountUpNum", true );
		}
		// Worked example with current 100 and up 3: if both result-up and inflaming are set,
		// loopCount is 2, so steps 100→101 and 101→102 run and inflaming then shows 102→103. With
		// inflaming alone, loopCount is 3 and inflaming shows 103→104.
		int loopCount = m_debugIsResultUp && m_debugIsInflaming ? upNum - 1 : upNum;	// 確定二回目に当たりがあるか最後までわからないので
		// With up 1 plus result-up and inflaming, loopCount would be 0, so a single plain step
		// runs and inflaming is dropped.
		if( loopCount == 0 )
		{
			loopCount = 1;
			m_isInflaming = false;
		}

		LoopCountUp( currentNum, loopCount );
	}

	// ループしてカウントアップを行います。
	private void LoopCountUp( int number, int loopCount )
	{
		// The decrement happens before the callback captures loopCount, so a value of 0 here means
		// this is the final step.
		loopCount--;

		m_currentNumberUI.SetNumber( number );
		m_nextNumberUI.SetNumber( number + 1 );

		// カウントアップのトレースパーツをアニメーションに合わして表示する
		m_currentNumberTracer.SetSprite( m_countUpAnimPlayer.Sprite, CurrentNumberTracePartsName );
		m_nextNumberTracer.SetSprite( m_countUpAnimPlayer.Sprite, NextNumberTracePartsName );

		Action animeFinCallback =
			() =>
			{
				// Each step restarts the same count-up animation with the number advanced by one,
				// chaining through completion callbacks rather than a loop.
				if( loopCount > 0 )
				{
					LoopCountUp( number + 1, loopCount );
				}
				else
				{
					m_countUpAnimPlayer.Stop();
					m_clockAnimPlayer.Stop();
					// number + 1 is the value just reached, which becomes the current number for
					// the inflaming phase.
					if( m_isInflaming == true ){ StartInflamingSsa( number + 1 ); }
					else						{ StateFinish(); }
				}
			};

		m_countUpAnimPlayer.Play( false, animeFinCallback );

		// The tracers are forced and applied right after rebinding, so the digits sit at the new
		// animation's start on this frame rather than lagging one frame.
		m_currentNumberTracer.ForceUpdate();
		m_nextNumberTracer.ForceUpdate();
		UpdateTracer();
		m_countUpElapsedTime = 0.0f;
		// Intermediate steps queue the continue effect. A final step without inflaming queues the
		// finish effect. A final step leading into inflaming queues neither here.
		if( loopCount > 0 )
		{
			m_countUpEffectPlayAction =
				() =>
				{
					m_countUpContinueEffectAnimPlayer.Play( false,
						() =>
						{
							m_countUpContinueEffectAnimPlayer.Stop();
						}
					);
				};
		}
		else if( m_isInflaming == false )
		{
			m_countUpEffectPlayAction =
				() =>
				{
					m_countUpFinishEffectAnimPlayer.Play( false,
						() =>
						{
							m_countUpFinishEffectAnimPlayer.Stop();
						}
					);
				};
		}
	}

	// 確定演出を開始します。
	private void StartInflamingSsa( int number )
	{
		m_state = State.Inflaming;

		// The slow clock replaces the normal clock, which LoopCountUp has already stopped.
		m_clockSlowlyAnimPlayer.Play( true );

		m_currentNumberUI.SetNumber( number );
		m_nextNumberUI.SetNumber( number + 1 );

		// 確定演出のトレースパーツをアニメーションに合わして表示する
		m_currentNumberTracer.SetSprite( m_inflamingAnimPlayer.Sprite, CurrentNumberTracePartsName );
		m_nextNumberTracer.SetSprite( m_inflamingAnimPlayer.Sprite, NextNumberTracePartsName );

		m_inflamingAnimPlayer.Play( false,
			() =>
			{
				m_inflamingAnimPlayer.Stop();
				m_clockSlowlyAnimPlayer.Stop();
				StartResultSsa();
			}
		);

		m_currentNumberTracer.ForceUpdate();
		m_nextNumberTracer.ForceUpdate();
		UpdateTracer();

		// Lightning plays once alongside the inflaming animation; only the inflaming animation's
		// completion advances to the result.
		m_lightningEffectAnimPlayer.Play( false,
			() =>
			{
				m_lightningEffectAnimPlayer.Stop();
			}
		);
	}

	// 結果演出を開始します。
	private void StartResultSsa()
	{
		m_state = State.Result;

		GarbezaSsSpritePlayer anim = null;
		if( m_debugIsResultUp == true ){ anim = m_resultUpAnim; }
		else							{ anim = m_notResultUpAnim; }

		// 結果演出のトレースパーツをアニメーションに合わして表示する
		m_currentNumberTracer.SetSprite( anim.Sprite, CurrentNumberTracePartsName );
		m_nextNumberTracer.SetSprite( anim.Sprite, NextNumberTracePartsName );

		// The result animation has no callback; the result effect's completion is what moves the
		// state to Finish.
		anim.Play( false );

		m_resultEffectAnimPlayer.Play( false,
			() =>
			{
				m_resultEffectAnimPlayer.Stop();
				StateFinish();
			}
		);
	}

	// 終了ステートになります。
	private void StateFinish()
	{
		m_state = State.Finish;
	}

	// 数字の表示をアニメーションに合わしてトレースする
	private void UpdateTracer()
	{
		switch( m_state )
		{
		case State.FastCountUp:
		case State.Finish:

			break;

		case State.CountUp:
			{
				GrowthGachaNumberUI.Digit digit = GrowthGachaNumberUI.Digit.One;
				// 桁数が変わる可能性があるまではどちらも更新する
				if( m_currentNumberUI.HundredDigitNumber != m_nextNumberUI.HundredDigitNumber )
				{
					digit |= GrowthGachaNumberUI.Digit.Hundred;
				}
				if( m_currentNumberUI.TenDigitNumber != m_nextNumberUI.TenDigitNumber )
				{
					digit |= GrowthGachaNumberUI.Digit.Ten;
				}

				m_currentNumberUI.SetPosition( m_currentNumberTracer.Position, digit );
				m_nextNumberUI.SetPosition( m_nextNumberTracer.Position, digit );
			}
			break;

		// Same digit logic as CountUp, but the tracers are bound to the inflaming or result sprite
		// instead.
		case State.Inflaming:
		case State.Result:
			{
				GrowthGachaNumberUI.Digit digit = GrowthGachaNumberUI.Digit.One;
				// 桁数が変わる可能性があるまではどちらも更新する
				if( m_currentNumberUI.HundredDigitNumber != m_nextNumberUI.HundredDigitNumber )
				{
					digit |= GrowthGachaNumberUI.Digit.Hundred;
				}
				if( m_currentNumberUI.TenDigitNumber != m_nextNumberUI.TenDigitNumber )
				{
					digit |= GrowthGachaNumberUI.Digit.Ten;
				}

				m_currentNumberUI.SetPosition( m_currentNumberTracer.Position, digit );
				m_nextNumberUI.SetPosition( m_nextNumberTracer.Position, digit );
			}
			break;

		default:
			Console.LogError( "Illegal State " + m_state, true );
			break;
		}

		// The scale-out number is updated independently of the state, since its animation overlaps
		// the first count-up step.
		if( m_scaleOutAnimPlayer.IsPlaying == true )
		{
			m_scaleOutNumberUI.transform.localScale = m_scaleOutNumberTracer.Scale;
			m_scaleOutNumberUI.SetAlpha( m_scaleOutNumberTracer.Alpha );
		}
	}
}
