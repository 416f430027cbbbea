/*
 * Runs the gacha result screen: a staged load, then a tap-driven reveal of every item in
 * StaticGameVarbs.GachaResultList, then a scrollable result list. OnCreate finds the UI nodes and
 * starts the sound bank downloads. OnInitialize waits for the banks, then calls UpdateLoadProcess
 * once per call to build the icon cache, load each item's models one after another into a hidden
 * pool, and create the scroll UI and sprite animations. After that, SetState installs a per-frame
 * handler that OnUpdate calls. The states run from touch wait, to a one-shot rarity animation, to
 * a timed show of each item, to the result list. Input callbacks set m_isClick, the state methods
 * consume it, and m_currentRepeatIndex and m_elapsedTime tie each shown item to the Callback
 * timeline.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class ScreenGachaResult : GarbezaScreenBase
{
	const int	ResultScrollStartAt					= 3010;

	/// <summary>
	/// Rarities are clamped to this range and mapped to a pattern index by subtracting
	/// LowestRarity, so rarity 3 gives 0, 4 gives 1 and 5 gives 2.
	/// </summary>
	const int	LowestRarity						= 3;
	const int	HighestRarity						= 5;
	/// <summary>
	/// Must equal HighestRarity - LowestRarity + 1 and the lengths of SsaFilePathArray,
	/// TextSsaFilePathArray and OnlyOnceProductionSkipPossibleFrames, which are all indexed by the
	/// rarity index.
	/// </summary>
	const int	NumOfRarityPattern					= 3;

	/// <summary>
	/// Degrees added per unit of TimeManager.Dt() in RotateModel while a costume or weapon model is
	/// on show.
	/// </summary>
	const float	RotateAngle							= 45.0f;

	/// <summary>
	/// Converts frame counts into seconds, and is the Application.targetFrameRate set once loading
	/// finishes. For example, StartNextRepeatProductionFrame 150 / 30 gives 5 seconds per item.
	/// </summary>
	const float	AnimationFps						= 30.0f;

	/// <summary>
	/// Restored by ResetRotateModel after each costume item, which undoes the -60 offset and the
	/// rotation added while the item was on show.
	/// </summary>
	static readonly Vector3 DefaultCostumeAngle		= new Vector3( 0, -180, 0f );
	static readonly Vector3 DefaultWeaponAngle		= Vector3.zero;

	const string BgLoopSsaFilePath					= "2D/SSAnim/AnimData/gcy_bg_lp_anime_1_ssa";
	const string StartSsaFilePath					= "2D/SSAnim/AnimData/gcy_st_lp_anime_1_ssa";
	const string TouchWaitSsaFilePath				= "2D/SSAnim/AnimData/gcy_touch_lp_anime_1_ssa";
	const string TouchEffectSsaFilePath				= "2D/SSAnim/AnimData/gcy_touch_ef_anime_1_ssa";
	const string FlashSsaFilePath					= "2D/SSAnim/AnimData/gcy_flash_01_anime_1_ssa";

	/// <summary>
	/// Indexed by rarity index. Only entries whose rarity appears in the results are instantiated.
	/// </summary>
	static readonly string[] SsaFilePathArray		= new string[] 
	{
		"2D/SSAnim/AnimData/gcy_01_anime_1_ssa",
		"2D/SSAnim/AnimData/gcy_02_anime_1_ssa",
		"2D/SSAnim/AnimData/gcy_03_anime_1_ssa",
	};
	/// <summary>
	/// The order must match LoopSsaType, because InitializeSsa casts each array index to that enum.
	/// </summary>
	static readonly string[] LoopSsaFilePathArray	= new string[] 
	{
		"2D/SSAnim/AnimData/gcy_lp_01_anime_1_ssa",
		"2D/SSAnim/AnimData/gcy_lp_02_anime_1_ssa",
		"2D/SSAnim/AnimData/gcy_lp_03_anime_1_ssa",
		"2D/SSAnim/AnimData/gcy_lp_08_anime_1_ssa",
		"2D/SSAnim/AnimData/gcy_lp_09_anime_1_ssa",
		"2D/SSAnim/AnimData/gcy_lp_10_anime_1_ssa",
		"2D/SSAnim/AnimData/gcy_lp_11_anime_1_ssa",
		"2D/SSAnim/AnimData/gcy_lp_12_anime_1_ssa",
		"2D/SSAnim/AnimData/gcy_lp_13_anime_1_ssa",
		"2D/SSAnim/AnimData/gcy_lp_18_anime_1_ssa",
	};
	static readonly string[] TextSsaFilePathArray	= new string[] 
	{
		"2D/SSAnim/AnimData/gcy_text_01_anime_1_ssa",
		"2D/SSAnim/AnimData/gcy_text_02_anime_1_ssa",
		"2D/SSAnim/AnimData/gcy_text_03_anime_1_ssa",
	};

	/// <summary>
	/// Per rarity index, the frame after which a tap may cut the one-shot animation short. For
	/// example, index 2 gives 102 / 30 = 3.4 seconds.
	/// </summary>
	static readonly float[] OnlyOnceProductionSkipPossibleFrames = new float[]
	{
		57, 86, 102,
	};
	/// <summary>
	/// The start animation plays frames 0 to 29 once, then loops frames 30 to 105.
	/// </summary>
	const int	StartSsaLoopStartFrame				= 30;
	const int	StartSsaLoopEndFrame				= 105;
	/// <summary>
	/// The touch-wait animation plays frames 0 to 9 once, loops 10 to 84, and after a tap plays
	/// from 85 to its last frame.
	/// </summary>
	const int	TouchWaitSsaLoopStartFrame			= 10;
	const int	TouchWaitSsaLoopEndFrame			= 84;
	const int	TouchWaitSsaVanishStartFrame		= 85;

	const int	StartTextSsaFrame					= 12;
	/// <summary>
	/// Each item in the repeat production lasts 150 / 30 = 5 seconds unless a tap jumps the clock
	/// ahead.
	/// </summary>
	const int	StartNextRepeatProductionFrame		= 150;
	/// <summary>
	/// A costume's evolution animation starts 5 / 30 seconds after its item begins.
	/// </summary>
	const int	StartCharaAnimFrame					= 5;
	const int	ModelFaceFrontFrame					= 40;

	const string SeBankName							= "se_sys_gacha";

	const int	SePlayStartFrame					= 103;

	/// <summary>
	/// UpdateLoadProcess moves through these steps in declaration order. IconCacheLoading and
	/// ModelLoading are idle steps that async callbacks leave. ErrorSkip makes OnInitialize finish
	/// without running the production.
	/// </summary>
	enum LoadProcess
	{
		BeginIconCache,
		IconCacheLoading,
		BeginModelLoad,
		ModelLoading,
		ScreenInitialize,
		Wait,
		Completed,
		ErrorSkip,
	}

	/// <summary>
	/// SetState maps each value except None and NumOfState to one State* method.
	/// </summary>
	enum StateType
	{
		None,
		BeginProduction,
		TouchWaitProductionPlaying,
		OnlyOnceProductionPlaying,
		RepeatProductionPlaying,
		BeginResultShow,
		ResultShowing,

		NumOfState,
	}

	/// <summary>
	/// Values 0 to 9 line up with the entries of LoopSsaFilePathArray.
	/// </summary>
	enum LoopSsaType
	{
		Loop01,
		Loop02,
		Loop03,
		Loop08,
		Loop09,
		Loop10,
		Loop11,
		Loop12,
		Loop13,
		Loop18,

		NumOfType,
	}

	/// <summary>
	/// A timeline of actions, each fired once when the clock passed to Execute reaches its time. An
	/// action may call Clear and Reset and add new entries while it runs. Execute then stops its
	/// walk, so the new list is started from index 0 on the next call.
	/// </summary>
	class Callback
	{
		int					m_listIndex;
		bool				m_isSorted;
		bool				m_isReset;
		List<KeyValuePair<float, Action>>
							m_list							= new List<KeyValuePair<float, Action>>();

		public Callback()
		{
		}

		/// <summary>
		/// Fires, in time order, every pending entry whose time is at or before the given time.
		/// Each call resumes from where the last call stopped.
		/// </summary>
		public void Execute( float time )
		{
			// Sorts lazily, so entries added after the last run are put in order before any is
			// fired.
			if( m_isSorted == false )
			{
				m_list.Sort( Compare );
				m_isSorted	= true;
			}

			// Cleared here so that only a Reset made by an action during this walk can end it.
			m_isReset		= false;

			while( m_listIndex < m_list.Count )
			{
				if( time >= m_list[m_listIndex].Key )
				{
					m_list[m_listIndex].Value();

					// An action reset the list. The index is left at 0 rather than incremented, so
					// the replacement list starts from its first entry.
					if( m_isReset == true )
					{
						break;
					}

					++m_listIndex;
				}
				else
				{
					// The list is sorted, so the first entry still in the future means no later
					// entry is due.
					break;
				}
			}
		}

		/// <summary>
		/// Rewinds only. The entries stay in place, so pair this with Clear to discard them.
		/// </summary>
		public void Reset()
		{
			m_listIndex		= 0;
			m_isReset		= true;
		}

		public void Add( float time, Action action )
		{
			m_list.Add( new KeyValuePair<float, Action>( time, action ) );
			m_isSorted		= false;
		}

		/// <summary>
		/// Leaves m_listIndex untouched, which is why PlayRepeatProduction calls Reset as well. An
		/// empty list counts as sorted.
		/// </summary>
		public void Clear()
		{
			m_list.Clear();
			m_isSorted	= true;
		}

		/// <summary>
		/// Orders entries ascending by time. List.Sort is unstable, so entries with equal times
		/// have no guaranteed order.
		/// </summary>
		static int Compare( KeyValuePair<float, Action> lhs, KeyValuePair<float, Action> rhs )
		{
			if( lhs.Key < rhs.Key )
			{
				return -1;
			}
			else if( lhs.Key > rhs.Key )
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}
	}

	SceneGachaResult				m_scene;

	GameObject						m_goGUIScaler;
	GameObject						m_goFrontScaler;
	ItemListScrollUI				m_resultScroll;
	InputPartsUI					m_inputParts;
	/// <summary>
	/// Set by the input callbacks and read and cleared by the state methods. Its meaning depends on
	/// m_currentState.
	/// </summary>
	bool							m_isClick;

	LoadProcess						m_loadProcess;
	StateType						m_currentState;
	/// <summary>
	/// Index into GachaResultList of the item being shown. StopRepeatProduction and
	/// ResetRotateModel read it, so it must still point at the shown item when they run.
	/// </summary>
	int								m_currentRepeatIndex;

	CharacterAnimationMonitor		m_animationMonitor;

	/// <summary>
	/// Seconds since the current one-shot animation or repeat item began. It drives the skip
	/// threshold and m_repeatCallback.
	/// </summary>
	float							m_elapsedTime;
	bool							m_isModelRotate;
	/// <summary>
	/// Set by a long tap. The next end-of-item callback then jumps straight to the result list.
	/// </summary>
	bool							m_isForceEndRepeatProduction;

	Callback						m_repeatCallback		= new Callback();
	float							m_onlyOnceProductionSkipPossibleTime;

	bool							m_isBankDownloadFinish;
	/// <summary>
	/// These stay empty when no bank was requested. PlayVoice then skips the voice and calls its
	/// callback at once.
	/// </summary>
	string							m_startVoice			= string.Empty;
	string							m_confirmVoice			= string.Empty;
	string							m_resultVoice			= string.Empty;

	GameObject						m_goCostumeParent;
	TweenScale						m_costumeTweenScale;

	WeaponModelRegulation			m_weaponRegulation;
	TweenScale						m_weaponTweenScale;

	UnitModelRegulation				m_unitRegulation;
	TweenScale						m_unitTweenScale;
	UnitParticleController			m_unitParticleController;

	/// <summary>
	/// An inactive parent that holds every loaded model not on show. Models are moved to a display
	/// point for their item and back here afterwards.
	/// </summary>
	GameObject						m_goModelPool;

	/// <summary>
	/// Keyed by weapon model id. Index 0 is the weapon and index 1 is the arrow for bows. A null
	/// value marks a load that failed.
	/// </summary>
	Dictionary<string, List<GameObject>>
									m_weaponModelDictionary	= new Dictionary<string, List<GameObject>>();
	/// <summary>
	/// Keyed by unit model id. Entries are added only after a successful load.
	/// </summary>
	Dictionary<string, GameObject>	m_unitModelDictionary	= new Dictionary<string, GameObject>();
	/// <summary>
	/// Keyed by body model id. A null value marks a load that failed.
	/// </summary>
	Dictionary<string, ModelBean>	m_costumeModelDictionary= new Dictionary<string, ModelBean>();

	GarbezaSsSpritePlayer					m_bgAnimPlayer;
	GarbezaSsSpritePlayer					m_startAnimPlayer;
	GarbezaSsSpritePlayer[]				m_animPlayers;
	GarbezaSsSpritePlayer[]				m_textAnimPlayers;
	GarbezaSsSpritePlayer					m_touchWaitAnimPlayer;
	GarbezaSsSpritePlayer					m_touchEffectAnimPlayer;
	GarbezaSsSpritePlayer					m_flashAnimPlayer;
	GachaProductionGearsTrajectory		m_gearsTrajectory;
	GachaProductionStarsTrajectory		m_starsTrajectory;
	GachaProductionStarsTwinkle			m_starsTwinkle;
	/// <summary>
	/// Holds only the loop players created for the rarities present, as chosen in InitializeSsa.
	/// </summary>
	Dictionary<LoopSsaType, GarbezaSsSpritePlayer>
										m_loopAnimPlayerDictionary	= new Dictionary<LoopSsaType, GarbezaSsSpritePlayer>();

	/// <summary>
	/// Each of these properties looks up its service through Toolbox on every access.
	/// </summary>
	AssetBundleManager				AssetBundleMgr			{ get { return Toolbox.Get<AssetBundleManager>(); } }
	ModelCreator					Creator					{ get { return Toolbox.Get<ModelCreator>(); } }
	GarbezaSystemText					SystemText				{ get { return Toolbox.Get<GarbezaSystemText>(); } }
	MessageBoxManager				MessageBox				{ get{ return Toolbox.Get<MessageBoxManager>(); } }
	SoundManager					SoundMgr				{ get { return Toolbox.Get<SoundManager>(); } }
	/// <summary>
	/// The per-frame state handler that OnUpdate invokes. It stays null until the first SetState,
	/// so nothing runs before loading completes.
	/// </summary>
	Action							UpdateState				{ get; set; }

	/// <summary>
	/// Resolves the scene and every UI node the screen needs. Any failed lookup sets ErrorSkip and
	/// returns before the pool is hidden and the sound downloads start.
	/// </summary>
	protected override void OnCreate()
	{
		UpdateState						= null;

		m_scene							= Toolbox.Get<SceneManager>().CurrentScene as SceneGachaResult;
		if( m_scene == null )
		{
			Console.LogError( "Not CurrentScene SceneGachaResult" );
			m_loadProcess				= LoadProcess.ErrorSkip;
			return;
		}

		GameObject goGUI				= ScreenManager.GetPanel( GarbezaScreenManager.Layer.GUI );
		GameObject goFrontGUI			= ScreenManager.GetPanel( GarbezaScreenManager.Layer.FrontGUI );
		if( Utility.FindChildNullCheck( goGUI.transform		, "AnchorGachaResult/"		+ GameConst.FILE_DEF_PATH	, out m_goGUIScaler				) == false ||
			Utility.FindChildNullCheck( goFrontGUI.transform	, "AnchorGachaResultFront/"	+ GameConst.FILE_DEF_PATH	, out m_goFrontScaler			) == false )
		{
			m_loadProcess				= LoadProcess.ErrorSkip;
			return;
		}

		if( Utility.FindChildNullCheck					( m_goGUIScaler.transform	, "ModelPoint/3DCostume"	, out m_goCostumeParent			) == false ||
			Utility.ComponentNullCheck< TweenScale >	( m_goCostumeParent			,							out m_costumeTweenScale			) == false ||
			Utility.FindChildAndComponentNullCheck
						< WeaponModelRegulation >		( m_goGUIScaler				, "ModelPoint/WeaponAll"	, out m_weaponRegulation		) == false ||
			Utility.ComponentNullCheck< TweenScale >	( m_weaponRegulation.gameObject,						out m_weaponTweenScale			) == false ||
			Utility.FindChildAndComponentNullCheck
						< UnitModelRegulation >			( m_goGUIScaler				, "ModelPoint/UnitAll"		, out m_unitRegulation			) == false ||
			Utility.ComponentNullCheck< TweenScale >	( m_unitRegulation.gameObject,							out m_unitTweenScale			) == false ||
			Utility.ComponentNullCheck
					< UnitParticleController >			( m_unitRegulation
																	.GetModelBasePoint
																	(	UnitData.SIZE.LAEGE
																	)	,									out m_unitParticleController	) == false ||
			Utility.FindChildNullCheck						( m_goGUIScaler.transform	, "ModelPoint/ModelPool"	, out m_goModelPool				) == false )
		{
			m_loadProcess				= LoadProcess.ErrorSkip;
			return;
		}
		// Hides the pool, so models parked there are not drawn.
		m_goModelPool.gameObject.SetActive( false );

		m_loadProcess					= LoadProcess.BeginIconCache;

		InitializeSound();
	}

	/// <summary>
	/// Returns false to keep waiting. The sound banks must finish first, then each call advances
	/// the load process by one step until it is Completed.
	/// </summary>
	protected override bool OnInitialize()
	{
		if( m_isBankDownloadFinish == false )
		{
			return false;
		}

		if( m_loadProcess == LoadProcess.ErrorSkip )
		{
			ScreenMaskFade.FadeResume( FadeType.NoneSelected );
			return true;
		}

		UpdateLoadProcess();

		if( m_loadProcess != LoadProcess.Completed )
		{
			return false;
		}

		// The production starts only after models, UI and animations all exist, because the state
		// handlers use them without null checks.
		SetState( StateType.BeginProduction );
		ScreenMaskFade.FadeResume( FadeType.NoneSelected );
		return true;
	}

	/// <summary>
	/// Holds the start until the screen fade has finished.
	/// </summary>
	protected override bool OnStart()
	{
		if( ScreenMaskFade.IsFading() == true )
		{
			return false;
		}

		return true;
	}

	protected override void OnUpdate()
	{
		if( UpdateState != null )
		{
			UpdateState();
		}
	}

	protected override bool OnStop()
	{
		return true;
	}

	protected override bool OnTerminate()
	{
		ReleaseSound();
		return true;
	}

	/// <summary>
	/// On success, fades out, clears ChanceTime and switches to the stage select scene inside the
	/// fade callback. A failed response does nothing here.
	/// </summary>
	public void ResponseStageListWithUD( bool isSuccess )
	{
		if( isSuccess == true )
		{
			ScreenMaskFade.DefaultRun( FadeType.LeftWave, new System.Action( 
			()=>
			{
				StaticGameVarbs.ChanceTime = null;

				Toolbox.Get< SceneManager >().SetScene( "SceneSelectStage", null );
			}
				), true);
			return;
		}
	}

	/// <summary>
	/// Builds the result scroll, which stays hidden until StateBeginResultShow, and wires the input
	/// callbacks that feed m_isClick.
	/// </summary>
	void InitializeCommon()
	{
		GameObject goBase		= null;
		if( Utility.FindChildNullCheck( m_goGUIScaler.transform, "", out goBase ) == false )
		{
			return;
		}

		m_resultScroll		= ItemListScrollUI.CreateScrollUI( goBase, "ItemListScrollUI", 0 );
		m_resultScroll.SetTitleText( SystemText.GetText( "txt_gacha_0021" ) );
		m_resultScroll.CreateScrollIconAll( StaticGameVarbs.GachaResultList, ResultScrollStartAt, true );
		m_resultScroll.ZtoDepth( 0 );
		// Event receiving is turned off while the close button animates and restored in
		// FinishCallback before the scene transition is chosen.
		m_resultScroll.CloseBtn.ClickCallback = (button)=>
		{
			ScreenManager.SetEventReceiver( false );
		};

		m_resultScroll.CloseBtn.FinishCallback = (button)=>
		{
			ScreenManager.SetEventReceiver( true );

			// With no ChanceTime the flow returns to the gacha scene. Otherwise a resumed chance,
			// a coop win or loss, or a MultiPvp play goes home, and any other case requests the
			// stage list.
			if( StaticGameVarbs.ChanceTime == null )
			{
				m_scene.BackSceneGachaRequest();
			}
			else
			{
				bool IsCoopResult = false;
				if (StaticGameVarbs.ResultsInfo != null) {
					if (StaticGameVarbs.ResultsInfo.IsCoopLoseGest || StaticGameVarbs.ResultsInfo.IsCoopWinGest) {
						IsCoopResult = true;
					}
				}
				if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp) {
					IsCoopResult = true;
				}
				if (StaticGameVarbs.NowPlayType == PlayType.MultiGvg)
				{
				}
				if ( StaticGameVarbs.ChanceTime.IsResume || IsCoopResult ) {
					m_scene.TransitionHomeScene();
				}
				else {
					m_scene.RequestStageListWithUD();
				}
			}
		};
		m_resultScroll.gameObject.SetActive( false );

		if( Utility.FindChildAndComponentNullCheck
			< InputPartsUI >	( m_goFrontScaler,		"Input", out m_inputParts ) == false )
		{
			return;
		}
		m_inputParts.ClickCallback			= (inputParts)=>
		{
			// The same tap means different things per state: it reveals in touch wait, skips after
			// the threshold in the one-shot state, and jumps to the next item in the repeat
			// production.
			switch( m_currentState )
			{
			case StateType.TouchWaitProductionPlaying:

				// Only the first tap counts. Later taps are ignored until the state machine clears
				// the flag.
				if( m_isClick == false )
				{
					m_isClick			= true;

					// Shifts the tap point to coordinates centred on the screen, then divides by
					// the front scaler's scale. For example, with a 1280x720 screen size and a tap
					// at (1000, 360), the offset is (360, 0), and a scale of 0.5 gives (720, 0).
					Vector2 effectPos	= inputParts.oldpos() - GarbezaUIResolution.ScreenSize * 0.5f;
					effectPos /= m_goFrontScaler.transform.localScale.x;

					m_touchEffectAnimPlayer.transform.localPosition = effectPos;
					m_touchEffectAnimPlayer.Play( false, ()=>
					{
						m_touchEffectAnimPlayer.Stop();
					});

					PlaySe( "Play_se_0153" );
				}
				break;

			case StateType.OnlyOnceProductionPlaying:
				// Taps before the rarity's skip time are dropped, not queued.
				if( m_elapsedTime >= m_onlyOnceProductionSkipPossibleTime )
				{
					m_isClick			= true;
				}
				break;

			case StateType.RepeatProductionPlaying:
				m_isClick				= true;
				break;
			}
		};
		// A long tap also sets m_isClick, so the end-of-item callback fires on the next frame and
		// the force flag sends it straight to the result list.
		m_inputParts.LongTapCallback		= (inputPartsUI)=>
		{
			if( m_currentState == StateType.RepeatProductionPlaying )
			{
				m_isForceEndRepeatProduction	= true;
				m_isClick						= true;
			}
		};
	}

	/// <summary>
	/// Creates sprite players only for the rarity patterns present in the results. Later code may
	/// read only the players created here: PlayRepeatProduction, for example, reads only the loop
	/// entries for the shown item's rarity, and those are always created.
	/// </summary>
	void InitializeSsa()
	{
		bool[] isEnable				= new bool[ NumOfRarityPattern ];
		if(  StaticGameVarbs.GachaResultList != null )
		{
			for( int i = 0; i < StaticGameVarbs.GachaResultList.Count; ++ i )
			{
				// Out-of-range rarities are folded in, so 1 counts as index 0 and 6 counts as
				// index 2. This matches the clamp in PlayRepeatProduction.
				int rarityIndex		= Mathf.Clamp( StaticGameVarbs.GachaResultList[i].Rarity, LowestRarity, HighestRarity );
				rarityIndex			-= LowestRarity;
				isEnable[ rarityIndex ]	= true;
			}
		}

		GameObject goBase			= null;
		if( Utility.FindChildNullCheck( m_goGUIScaler.transform, "SsaAll", out goBase ) == false )
		{
			return;
		}

		{
			m_startAnimPlayer		= GarbezaSsSpritePlayer.Create( StartSsaFilePath, goBase );
			m_startAnimPlayer.Stop();

			m_animPlayers			= new GarbezaSsSpritePlayer[ NumOfRarityPattern ];
			for( int i = 0; i < NumOfRarityPattern; ++ i )
			{
				if( isEnable[ i ] == true )
				{
					m_animPlayers[ i ]	= GarbezaSsSpritePlayer.Create( SsaFilePathArray[ i ], goBase );
					m_animPlayers[ i ].Stop();
				}
			}

			int numOfLoopType		= LoopSsaFilePathArray.Length;
			for( int i = 0; i < numOfLoopType; ++ i )
			{
				Vector3 localPosition	= Vector3.zero;
				// Loop01, Loop13 and Loop12 are always created. Loop08 is created only for index
				// 0, Loop09 only for index 1, and Loop02 for index 1 or 2. Loop03, Loop10, Loop18
				// and Loop11 are created only for index 2. The z offsets set the stacking order
				// among them.
				switch( (LoopSsaType)i )
				{
				case LoopSsaType.Loop01:
					localPosition		= new Vector3( 0, 0, +0 );
					break;
				case LoopSsaType.Loop02:
					if( isEnable[ 1 ] == false &&
						isEnable[ 2 ] == false )
					{
						continue;
					}
					localPosition		= new Vector3( 0, 0, -1 );
					break;
				case LoopSsaType.Loop03:
					if( isEnable[ 2 ] == false )
					{
						continue;
					}
					localPosition		= new Vector3( 0, 0, -2 );
					break;
				case LoopSsaType.Loop08:
					if( isEnable[ 0 ] == false )
					{
						continue;
					}
					localPosition		= new Vector3( 0, 0, -3 );
					break;
				case LoopSsaType.Loop09:
					if( isEnable[ 1 ] == false )
					{
						continue;
					}
					localPosition		= new Vector3( 0, 0, -3 );
					break;
				case LoopSsaType.Loop10:
					if( isEnable[ 2 ] == false )
					{
						continue;
					}
					localPosition		= new Vector3( 0, 0, -3 );
					break;
				case LoopSsaType.Loop13:
					localPosition		= new Vector3( 0, 0, -4 );
					break;
				case LoopSsaType.Loop12:
					localPosition		= new Vector3( 0, 0, -5 );
					break;
				case LoopSsaType.Loop18:
					if( isEnable[ 2 ] == false )
					{
						continue;
					}
					localPosition		= new Vector3( 0, 0, -6 );
					break;
				case LoopSsaType.Loop11:
					if( isEnable[ 2 ] == false )
					{
						continue;
					}
					localPosition		= new Vector3( 0, 0, -10 );
					break;
				// Reached only if LoopSsaFilePathArray has more entries than this switch handles.
				default:
					Console.LogError( "Out of Range " + i );
					continue;
				}

				GarbezaSsSpritePlayer	loopPlayer	= GarbezaSsSpritePlayer.Create( LoopSsaFilePathArray[ i ], goBase );
				m_loopAnimPlayerDictionary[ (LoopSsaType)i ]
											= loopPlayer;
				loopPlayer.transform.localPosition	= localPosition;
				loopPlayer.Stop();
			}

			m_gearsTrajectory			= GachaProductionGearsTrajectory.Create( goBase, "GachaProductionGearsTrajectory" );
			m_gearsTrajectory.Initialize();
			m_gearsTrajectory.transform.localPosition	= new Vector3( 0, 0, -9 );

			// Left null when only rarity-3 results exist. StopRepeatProduction null-checks it, and
			// PlayRepeatProduction uses it only for indices 1 and 2.
			if( isEnable[1] == true|| isEnable[2] == true )
			{
				m_starsTrajectory		= GachaProductionStarsTrajectory.Create( goBase, "GachaProductionStarsTrajectory" );
				m_starsTrajectory.Initialize();
				m_starsTrajectory.transform.localPosition	= new Vector3( 0, 0, -8 );
			}

			m_starsTwinkle				= GachaProductionStarsTwinkle.Create( goBase, "GachaProductionStarsTwinkle" );
			m_starsTwinkle.Initialize();
			m_starsTwinkle.transform.localPosition			= new Vector3( 0, 0, -7 );
		}

		{
			GameObject goPoint			= null;
			if( Utility.FindChildNullCheck( goBase.transform, "SsaBgPoint", out goPoint ) == false )
			{
				return;
			}

			m_bgAnimPlayer			= GarbezaSsSpritePlayer.Create( BgLoopSsaFilePath, goPoint );
			// The background, touch effect and flash players each get a special render queue
			// value: -1, 10 and 20.
			m_bgAnimPlayer.UIParts.IsSpecialRenderQueue	= true;
			m_bgAnimPlayer.UIParts.SpecialRenderQueue	= -1;
			m_bgAnimPlayer.Play( true );
		}

		{
			goBase							= null;
			if( Utility.FindChildNullCheck( m_goFrontScaler.transform, "SsaAll", out goBase ) == false )
			{
				return;
			}

			m_touchWaitAnimPlayer			= GarbezaSsSpritePlayer.Create( TouchWaitSsaFilePath, goBase );
			m_touchWaitAnimPlayer.Stop();

			m_touchEffectAnimPlayer			= GarbezaSsSpritePlayer.Create( TouchEffectSsaFilePath, goBase );
			m_touchEffectAnimPlayer.UIParts.IsSpecialRenderQueue	= true;
			m_touchEffectAnimPlayer.UIParts.SpecialRenderQueue		= 10;
			m_touchEffectAnimPlayer.Stop();

			m_textAnimPlayers				= new GarbezaSsSpritePlayer[ NumOfRarityPattern ];
			for( int i = 0; i < NumOfRarityPattern; ++ i )
			{
				if( isEnable[ i ] == true )
				{
					m_textAnimPlayers[ i ]			= GarbezaSsSpritePlayer.Create( TextSsaFilePathArray[ i ], goBase );
					m_textAnimPlayers[ i ].Stop();
				}
			}

			m_flashAnimPlayer				= GarbezaSsSpritePlayer.Create( FlashSsaFilePath, goBase );
			m_flashAnimPlayer.UIParts.IsSpecialRenderQueue	= true;
			m_flashAnimPlayer.UIParts.SpecialRenderQueue		= 20;
			m_flashAnimPlayer.Stop();
		}

		// Used to run the costume evolution animation, and reset in StopRepeatProduction.
		m_animationMonitor			= Utility.SetComponent< CharacterAnimationMonitor >( gameObject );
	}

	void InitializeSound()
	{
		m_isBankDownloadFinish		= false;

		// Counts the bank downloads still outstanding. It is incremented before each DownloadBank
		// call, and the shared callback sets m_isBankDownloadFinish when it drops to zero.
		int	counter		= 0;
		Action finishCallback			= ()=>
		{
			--counter;
			if( counter <= 0 )
			{
				m_isBankDownloadFinish	= true;
			}
		};

		//GachaResultCharaが何のキャラかは判らんので、seだけだよ。
		++counter;
		SoundMgr.DownloadBank( SeBankName, finishCallback );

		List< CharaStatusData > characterList
								= StaticGameVarbs.CharacterList;

		// Falls back to the battle participants whose user ID matches the player's. If neither
		// source exists, only the SE bank is requested.
		if( characterList == null )
		{
			if( StaticGameVarbs.BattleInObjects != null &&
				StaticGameVarbs.BattleInObjects.Player != null &&
				StaticGameVarbs.BattleInObjects.Player.Characters != null )
			{
				List< CharaStatusData > characterList2
								= StaticGameVarbs.BattleInObjects.Player.Characters;

				characterList		= new List<CharaStatusData>();

				for( int i = 0; i < characterList2.Count; ++ i )
				{
					if( characterList2[i].User.UserID == StaticGameVarbs.PlayerUserStatus.UserID )
					{
						characterList.Add( characterList2[i] );
					}
				}
			}
			else
			{
				Console.LogError( "Not CharacterList" );
				return;
			}
		}

		if( characterList.Count == 0 )
		{
			Console.LogError( "StaticGameVarbs.CharacterList 0" );
			return;
		}

		// Picks a random index from 0 to Count - 1 to choose which character speaks the gacha
		// voices.
		int	randomIndex					= UnityEngine.Random.Range( 0, characterList.Count );
		CharacterData	characterData	= characterList[ randomIndex ].Chara;

		++counter;
		m_startVoice			= GetVoiceBankName( characterData, 1 );
		SoundMgr.DownloadBank( m_startVoice, finishCallback );

		bool isHighestRareChara	= false;
		if( StaticGameVarbs.GachaResultList != null )
		{
			for( int i = 0; i < StaticGameVarbs.GachaResultList.Count; ++ i )
			{
				// Checks for rarity exactly equal to HighestRarity, without clamping, so a rarity
				// above 5 does not select the confirm and result voices.
				if( StaticGameVarbs.GachaResultList[i].Rarity == HighestRarity )
				{
					isHighestRareChara	= true;
					break;
				}
			}
		}

		if( isHighestRareChara == true )
		{
			++counter;
			m_confirmVoice		= GetVoiceBankName( characterData, 2 );
			SoundMgr.DownloadBank( m_confirmVoice, finishCallback );
		}

		++counter;
		// Voice 3 follows when a top-rarity item is present, otherwise voice 4.
		m_resultVoice		= GetVoiceBankName( characterData, isHighestRareChara == true ? 3 : 4 );
		SoundMgr.DownloadBank( m_resultVoice, finishCallback );
	}

	/// <summary>
	/// Clamps voiceId to 1..4 and pads it to three digits, so voiceId 2 ends in "ga002" and 9 ends
	/// in "ga004".
	/// </summary>
	string GetVoiceBankName( CharacterData character, int voiceId )
	{
		voiceId						= Mathf.Clamp( voiceId, 1, 4 );

		string gender				= ModelStaticData.GetGenderString( character.ModelId );
		string ageString			= Creator.GetAgeCharaNumber( character.ModelId );

		return string.Format( "cha_{0}_{1}_ga{2:D3}", gender, ageString, voiceId );
	}

	/// <summary>
	/// Releases all four names, including voice names left empty when that bank was not requested.
	/// </summary>
	void ReleaseSound()
	{
		SoundMgr.ReleaseBank( SeBankName );
		SoundMgr.ReleaseBank( m_startVoice );
		SoundMgr.ReleaseBank( m_confirmVoice );
		SoundMgr.ReleaseBank( m_resultVoice );
	}

	/// <summary>
	/// Shows the first item before switching state, so the repeat handler's first Execute already
	/// sees the new timeline.
	/// </summary>
	void BeginPlayRepeatProduction()
	{
		m_currentRepeatIndex			= 0;
		m_isForceEndRepeatProduction	= false;

		PlayRepeatProduction();

		SetState( StateType.RepeatProductionPlaying );
	}

	/// <summary>
	/// Shows the item at m_currentRepeatIndex. It plays the flash, the effects for the item's
	/// rarity and its SE, restarts the clock, rebuilds the timeline and moves the item's model onto
	/// the stage. It also runs from inside the previous item's end callback, which is why the
	/// timeline is cleared and reset here.
	/// </summary>
	void PlayRepeatProduction()
	{
		m_isClick					= false;

		//ここで毎回取得しているのは、10人以下と11～14人以上の違いがあるから。
		ItemData itemData			= StaticGameVarbs.GachaResultList[ m_currentRepeatIndex ];
		int		rarity				= itemData.Rarity;

		m_flashAnimPlayer.Play
		( 
			isLoop		: false, 
			finishCallback	: ()=>
			{
				m_flashAnimPlayer.Stop();
			}
		);

		{
			// Same result as the clamp in InitializeSsa: rarity 7 gives 5 and index 2, and rarity
			// 2 gives index -1, clamped to 0.
			if( rarity > 5 ) 
			{
				rarity  = 5;
			}
			int rarityIndex			= rarity - LowestRarity;
			rarityIndex				= Mathf.Clamp( rarityIndex, 0, 2 );

			m_gearsTrajectory.Play(true);
			m_starsTwinkle.Play(true);

			switch( rarityIndex )
			{
			case 0:
				m_loopAnimPlayerDictionary[ LoopSsaType.Loop01 ].Play( true );
				m_loopAnimPlayerDictionary[ LoopSsaType.Loop08 ].Play( true );
				m_loopAnimPlayerDictionary[ LoopSsaType.Loop13 ].Play( true );
				m_loopAnimPlayerDictionary[ LoopSsaType.Loop12 ].Play( true );
				break;
			case 1:
				m_loopAnimPlayerDictionary[ LoopSsaType.Loop01 ].Play( true );
				m_loopAnimPlayerDictionary[ LoopSsaType.Loop02 ].Play( true );
				m_loopAnimPlayerDictionary[ LoopSsaType.Loop09 ].Play( true );
				m_loopAnimPlayerDictionary[ LoopSsaType.Loop13 ].Play( true );
				m_loopAnimPlayerDictionary[ LoopSsaType.Loop12 ].Play( true );
				m_starsTrajectory.Play(true);
				break;
			case 2:
				m_loopAnimPlayerDictionary[ LoopSsaType.Loop01 ].Play( true );
				m_loopAnimPlayerDictionary[ LoopSsaType.Loop02 ].Play( true );
				m_loopAnimPlayerDictionary[ LoopSsaType.Loop03 ].Play( true );
				m_loopAnimPlayerDictionary[ LoopSsaType.Loop10 ].Play( true );
				m_loopAnimPlayerDictionary[ LoopSsaType.Loop13 ].Play( true );
				m_loopAnimPlayerDictionary[ LoopSsaType.Loop12 ].Play( true );
				m_loopAnimPlayerDictionary[ LoopSsaType.Loop18 ].Play( true );
				m_loopAnimPlayerDictionary[ LoopSsaType.Loop11 ].Play( true );
				m_starsTrajectory.Play(true);
				break;
			default:
				Console.LogError( "Illegal Index " + rarityIndex );
				break;
			}

			// For example, index 1 plays "Skip_se_0151".
			string	seId	= string.Format( "Skip_se_015{0}", rarityIndex );
			PlaySe( seId );

			// Timeline times are relative to this reset, so each item counts from 0.
			m_elapsedTime		= 0.0f;

			m_repeatCallback.Clear();
			m_repeatCallback.Reset();

			m_repeatCallback.Add( 0.4f, ()=>
			{
				m_textAnimPlayers[ rarityIndex ].Play( false );
			});
		}

		// At 5 seconds the item is cleaned up. StopRepeatProduction must run before the index
		// changes because it parks the current item's models.
		m_repeatCallback.Add( StartNextRepeatProductionFrame / AnimationFps, ()=>
		{
			StopRepeatProduction();

			if( m_isForceEndRepeatProduction == true )
			{
				// Jumping the index to Count makes the check below go to the result list, whatever
				// items remain.
				m_currentRepeatIndex		= StaticGameVarbs.GachaResultList.Count;
			}
			else
			{
				++ m_currentRepeatIndex;
			}

			if( m_currentRepeatIndex >= StaticGameVarbs.GachaResultList.Count )
			{
				PlaySe( "Reset_bgm_vol" );
				SetState( StateType.BeginResultShow );
			}
			else
			{
				PlayRepeatProduction();
			}
		});

		// Character items show no model. Costumes and weapons are shown only when their dictionary
		// entry exists and is not null.
		switch( itemData.Type )
		{
		case ItemType.Character:
			break;
		case ItemType.Costume:
			{
				if( m_costumeModelDictionary.ContainsKey( itemData.ModelId ) == true && m_costumeModelDictionary[ itemData.ModelId ] != null )
				{
					ModelBean bean		= m_costumeModelDictionary[ itemData.ModelId ];
					GarbezaUIUtility.SetChild( bean.Body, m_goCostumeParent );

					CharacterAnimationPlayer	player	= new CharacterAnimationPlayer( bean );
					player.Play( AnimationType.ExIdle );

					m_repeatCallback.Add( StartCharaAnimFrame / AnimationFps, ()=>
					{
						m_animationMonitor.PlayAndStartMonitor( player, AnimationType.Evolution, ()=>
						{
							player.Play( AnimationType.ExIdle );
						});
					});

					// Starts the costume 60 degrees behind its current yaw. RotateModel turns it
					// back while m_isModelRotate is set, and ResetRotateModel restores the default
					// afterwards.
					Vector3 localAngle	= m_goCostumeParent.transform.localEulerAngles;
					localAngle.y		-= 60.0f;
					m_goCostumeParent.transform.localEulerAngles = localAngle;

					PlayTweenScale( m_costumeTweenScale );
					m_isModelRotate		= true;
				}
			}
			break;
		case ItemType.Weapon:
			{
				if( m_weaponModelDictionary.ContainsKey( itemData.ModelId ) == true && m_weaponModelDictionary[ itemData.ModelId ] != null )
				{
					List<GameObject>	objectList	
											= m_weaponModelDictionary[ itemData.ModelId ];

					// The weapon goes to the base point for its weapon type. A bow also puts the
					// arrow, index 1, on the arrow point.
					GameObject goModelBase	= m_weaponRegulation.GetModelBasePoint( itemData.Weapon.WeaponType );
					GarbezaUIUtility.SetChild( objectList[0], goModelBase );
					WeaponModelPositionAdjustment	weaponAdjustment
											= Utility.SetComponent< WeaponModelPositionAdjustment >( objectList[0] );
					weaponAdjustment.AdjustmentCenterPosition();

					if( itemData.Weapon.WeaponType == WeaponType.Bow )
					{
						GameObject goArrawBase	= m_weaponRegulation.GetModelBasePoint( WeaponModelRegulation.ModelType.Arrow );
						GarbezaUIUtility.SetChild( objectList[1], goArrawBase );

						weaponAdjustment
							=	Utility.SetComponent< WeaponModelPositionAdjustment >( objectList[1] );
						weaponAdjustment.AdjustmentCenterPosition();
					}

					Vector3 localAngle		= m_weaponRegulation.transform.localEulerAngles;
					localAngle.y			-= 60.0f;
					m_weaponRegulation.transform.localEulerAngles = localAngle;

					PlayTweenScale( m_weaponTweenScale );
					m_isModelRotate			= true;
				}

				// The unit is shown independently of the weapon. Its entry is never null because
				// failed loads do not add one.
				if( m_unitModelDictionary.ContainsKey( itemData.Unit.ModelId ) == true )
				{
					GameObject goModelBase	= m_unitRegulation.GetModelBasePoint( itemData.Unit.Size );
					GarbezaUIUtility.SetChild( m_unitModelDictionary[itemData.Unit.ModelId], goModelBase );

					UnitAnimationPlayer	animationPlayer
											= new UnitAnimationPlayer( m_unitModelDictionary[itemData.Unit.ModelId],
																		itemData.Unit.Size, itemData.Unit.ModelId );
					animationPlayer.Play( AnimationType.Idle );

					// Only large units restart the particle controller. StopRepeatProduction
					// detaches it for the same size.
					if( itemData.Unit.Size == UnitData.SIZE.LAEGE )
					{
						m_unitParticleController.ReInitialize();
						m_unitParticleController.Play( 0.0f );
					}

					PlayTweenScale( m_unitTweenScale );
				}
			}
			break;
		}
	}

	/// <summary>
	/// Stops the rotation and restores the default angle. Any item that is not a costume, including
	/// a character, resets the weapon node.
	/// </summary>
	void ResetRotateModel()
	{
		m_isModelRotate			= false;

		ItemData itemData		= StaticGameVarbs.GachaResultList[ m_currentRepeatIndex ];
		if( itemData.Type == ItemType.Costume )
		{
			m_goCostumeParent.transform.localEulerAngles = DefaultCostumeAngle;
		}
		else
		{
			m_weaponRegulation.transform.localEulerAngles = DefaultWeaponAngle;
		}
	}

	void RotateModel()
	{
		ItemData itemData		= StaticGameVarbs.GachaResultList[ m_currentRepeatIndex ];
		if( itemData.Type == ItemType.Costume )
		{
			RotateModel( m_goCostumeParent.transform );
		}
		else
		{
			RotateModel( m_weaponRegulation.transform );
		}
	}

	/// <summary>
	/// Adds RotateAngle times TimeManager.Dt() to the target's yaw each frame.
	/// </summary>
	void RotateModel( Transform target )
	{
		if( target != null )
		{
			Vector3 localAngle	= target.localEulerAngles;
			localAngle.y		+= Toolbox.Get< TimeManager >().Dt() * RotateAngle;
			target.localEulerAngles = localAngle;
		}
	}

	/// <summary>
	/// Stops every effect and returns the current item's models to the pool. The item is chosen by
	/// m_currentRepeatIndex, so it must be called before that index moves on.
	/// </summary>
	void StopRepeatProduction()
	{
		m_gearsTrajectory.Stop();
		if( m_starsTrajectory != null )
		{
			m_starsTrajectory.Stop();
		}
		m_starsTwinkle.Stop();

		m_flashAnimPlayer.Stop();
		for( int i = 0; i < m_textAnimPlayers.Length; ++ i )
		{
			if( m_textAnimPlayers[i] != null )
			{
				m_textAnimPlayers[i].Stop();
			}
		}

		List<LoopSsaType>		loopTypeList	= m_loopAnimPlayerDictionary.Keys.ToList();
		for( int i = 0; i < loopTypeList.Count; ++ i )
		{
			m_loopAnimPlayerDictionary[ loopTypeList[i] ].Stop();
		}

		ItemData itemData		= StaticGameVarbs.GachaResultList[ m_currentRepeatIndex ];
		switch( itemData.Type )
		{
		case ItemType.Character:
			break;
		case ItemType.Costume:
			{
				if( m_costumeModelDictionary.ContainsKey( itemData.ModelId ) == true && m_costumeModelDictionary[ itemData.ModelId ] != null )
				{
					ModelBean bean	= m_costumeModelDictionary[ itemData.ModelId ];
					GarbezaUIUtility.SetChild( bean.Body, m_goModelPool );

					StopTweenScale( m_costumeTweenScale );
				}
			}
			break;
		case ItemType.Weapon:
			{
				if( m_weaponModelDictionary.ContainsKey( itemData.ModelId ) == true && m_weaponModelDictionary[ itemData.ModelId ] != null )
				{
					List<GameObject>	objectList	
											= m_weaponModelDictionary[ itemData.ModelId ];

					GarbezaUIUtility.SetChild( objectList[0], m_goModelPool );

					if( itemData.Weapon.WeaponType == WeaponType.Bow )
					{
						GarbezaUIUtility.SetChild( objectList[1], m_goModelPool );
					}

					StopTweenScale( m_weaponTweenScale );
				}

				if( m_unitModelDictionary.ContainsKey( itemData.Unit.ModelId ) == true )
				{
					// Large units detach the particle controller before the model is parked,
					// matching the ReInitialize done when it was shown.
					if( itemData.Unit.Size == UnitData.SIZE.LAEGE )
					{
						m_unitParticleController.DetachReinstateScale();
					}

					GarbezaUIUtility.SetChild( m_unitModelDictionary[ itemData.Unit.ModelId ], m_goModelPool );
					StopTweenScale( m_unitTweenScale);
				}
			}
			break;
		}

		ResetRotateModel();

		m_animationMonitor.Reset();
	}

	/// <summary>
	/// Scales forward, then plays in reverse once through a one-shot finish handler, so the model
	/// grows and then shrinks back.
	/// </summary>
	void PlayTweenScale( TweenScale tween )
	{
		EventDelegate eventDelegate	= new EventDelegate(()=>
		{
			tween.PlayReverse();
		});

		eventDelegate.oneShot		= true;
		tween.SetOnFinished( eventDelegate );
		tween.PlayForward();
	}

	/// <summary>
	/// Clears the finish handler first so the pending reverse cannot fire. It then resets the tween
	/// to its start value and disables it, so the next PlayTweenScale starts clean.
	/// </summary>
	void StopTweenScale( TweenScale tween )
	{
		tween.onFinished.Clear();
		tween.PlayForward();
		tween.ResetToBeginning();
		tween.enabled				= false;
	}

	/// <summary>
	/// An unmapped state such as None logs an error and leaves the previous UpdateState running
	/// while m_currentState still changes.
	/// </summary>
	void SetState( StateType state )
	{
		m_currentState				= state;

		switch( state )
		{
		case StateType.BeginProduction:
			UpdateState				= StateBeginProduction;
			break;

		case StateType.TouchWaitProductionPlaying:
			UpdateState				= StateTouchWaitProductionPlaying;
			break;

		case StateType.OnlyOnceProductionPlaying:
			UpdateState				= StateOnlyOnceProductionPlaying;
			break;

		case StateType.RepeatProductionPlaying:
			UpdateState				= StateRepeatProductionPlaying;
			break;

		case StateType.BeginResultShow:
			UpdateState				= StateBeginResultShow;
			break;

		case StateType.ResultShowing:
			UpdateState				= StateResultShowing;
			break;

		default:
			Console.LogError( "Illegal StateType " + state );
			break;
		}
	}

	void PlaySe( string seId )
	{
		SoundMgr.PlaySe( seId, null );
	}

	/// <summary>
	/// An empty bank name means that voice was not downloaded. The callback still runs so callers
	/// are not left waiting.
	/// </summary>
	void PlayVoice( string bankName, Action finishCallback = null )
	{
		if( string.IsNullOrEmpty( bankName ) == true )
		{
			if( finishCallback != null )
			{
				finishCallback();
			}
			return;
		}

		string		cueName				= "Play_" + bankName;
		SoundMgr.PlayVoice( cueName, null, finishCallback );
	}

	void StopVoice( Action finishCallback = null )
	{
		SoundMgr.PlayVoice( "Stop_homevoice", null, finishCallback );
	}

	/// <summary>
	/// Advances the load by at most one step per call. Async steps wait in IconCacheLoading and
	/// ModelLoading until their callbacks move the state on.
	/// </summary>
	void UpdateLoadProcess()
	{
		switch( m_loadProcess )
		{
		case LoadProcess.BeginIconCache:
			// Loading runs at 60 fps, and the Wait step drops it to AnimationFps for the
			// production.
			Application.targetFrameRate
					= 60;

			m_loadProcess
					= LoadProcess.IconCacheLoading;
			//ヘルパに所有していない武器もあるから、Static~変数の値をと言うより、ストレート指定
			IconCacheLoader.CreateOrderList
				( StaticGameVarbs.ItemBundleNameList.Keys.ToArray(), 
					()=>
					{
						m_loadProcess = LoadProcess.BeginModelLoad;
					}
				);
			break;

		case LoadProcess.IconCacheLoading:
			break;

		case LoadProcess.BeginModelLoad:
			m_loadProcess		= LoadProcess.ModelLoading;
			BeginModelCreateAndLoad();
			break;

		// Moves to Wait first, so the next call sets the frame rate and marks loading Completed.
		case LoadProcess.ScreenInitialize:
			m_loadProcess		= LoadProcess.Wait;
			InitializeCommon();
			InitializeSsa();
			break;

		case LoadProcess.Wait:
			Application.targetFrameRate
					= (int)AnimationFps;
			m_loadProcess		= LoadProcess.Completed;
			break;
		}
	}

	/// <summary>
	/// A null or empty result list sets ErrorSkip, which the next OnInitialize call turns into an
	/// immediate finish.
	/// </summary>
	void BeginModelCreateAndLoad()
	{
		if( StaticGameVarbs.GachaResultList == null )
		{
			m_loadProcess		= LoadProcess.ErrorSkip;
			Console.LogError( "StaticGameVarbs.GachaResultList null" );
			return;
		}
		
		if( StaticGameVarbs.GachaResultList.Count == 0 )
		{
			m_loadProcess		= LoadProcess.ErrorSkip;
			Console.LogError( "StaticGameVarbs.GachaResultList.Count 0" );
			return;
		}

		int		counter			= 0;
		NextModelCreateAndLoad( counter );
	}

	/// <summary>
	/// Loads items strictly one at a time: each finish callback starts the next index. For 3 items,
	/// loads run for 0, 1 and 2, and when counter reaches 3 the load process moves to
	/// ScreenInitialize.
	/// </summary>
	void NextModelCreateAndLoad( int counter )
	{
		ModelCreateAndLoad( counter, ()=>
		{
			++counter;
			if( counter >= StaticGameVarbs.GachaResultList.Count )
			{
				m_loadProcess	= LoadProcess.ScreenInitialize;
			}
			else
			{
				NextModelCreateAndLoad( counter );
			}
		});
	}

	/// <summary>
	/// Collects the bundles an item still needs, downloads them, builds the models and releases the
	/// bundles. It always calls finishCallback, on success, failure, repeat model ids and
	/// unsupported types alike, so the sequential chain never stalls.
	/// </summary>
	void ModelCreateAndLoad( int counter, Action finishCallback )
	{
		ItemData item			= StaticGameVarbs.GachaResultList[ counter ];
		if( item == null )
		{
			Console.LogErrorFormat( "StaticGameVarbs.GachaResultList[{0}] null", counter );

			if( finishCallback != null )
			{
				finishCallback();
			}
			return;
		}

		List<string>	bundleList				= new List<string>();
		Action			createAction			= null;

		switch( item.Type )
		{

		case ItemType.Weapon:
			{
				bool	isWeaponEnable			= m_weaponModelDictionary.ContainsKey( item.ModelId );
				bool	isUnitEnable			= m_unitModelDictionary.ContainsKey( item.Unit.ModelId );
				// Both models already exist, from an earlier item with the same ids, so nothing is
				// loaded.
				if( isWeaponEnable == true && isUnitEnable == true )
				{
					if( finishCallback != null )
					{
						finishCallback();
					}
					return;
				}

				if( isWeaponEnable == false )
				{
					bundleList.Add( item.ModelId );
	
					string arrowModelId	= string.Empty;
					// Bows add the arrow bundle as well. The arrow id is captured so
					// CreateWeaponModel builds the arrow too.
					if( item.Weapon.WeaponType == WeaponType.Bow )
					{
						arrowModelId	= ModelStaticData.GetChangeBowArrowPrefix( item.ModelId );
						bundleList.Add( arrowModelId );
					}
	
					createAction		= ()=>
					{
						CreateWeaponModel( item.ModelId, arrowModelId );
					};
				}

				if( isUnitEnable == false )
				{
					bundleList.AddRange( Creator.GetUnitBundleNames( BattleSide.Player, item.Unit.ModelId, true, false ).Keys );

					// Uses += so a weapon create action, if any, runs first, followed by this unit
					// create action.
					createAction		+= ()=>
					{
						CreateUnitMode( item.Unit.ModelId );
					};
				}
			}
			break;

		case ItemType.Costume:
			if( m_costumeModelDictionary.ContainsKey( item.ModelId ) == true )
			{
				if( finishCallback != null )
				{
					finishCallback();
				}
				return;
			}

			string headId			= Creator.GetCharaIdOfMyAge( item.ModelId );
			Dictionary<string, int> bundleDictionary
								= Creator.GetCharacterBundleNames( headId, item.ModelId, string.Empty, LoadAnimType.Evolution, string.Empty, IdleAnimType.None );
			bundleList.AddRange( bundleDictionary.Keys );

			createAction		= ()=>
			{
				CreateCostumeModel( item.ModelId, headId );
			};
			break;

		// Any other type, including Character, is logged and skipped.
		default:
			Console.LogErrorFormat( "StaticGameVarbs.GachaResultList[{0}].Type {1}", counter, item.Type );

			if( finishCallback != null )
			{
				finishCallback();
			}
			return;
		}

		// On success the models are instantiated before the bundles are released.
		AssetBundleMgr.Download( bundleList.ToArray(), ( bundles )=>
		{
			if( createAction != null )
			{
				createAction();
			}

			AssetBundleMgr.Release( bundleList.ToArray() );

			if( finishCallback != null )
			{
				finishCallback();
			}
		}, ()=>
		{
			Console.LogError( "Bundles Load Miss \nItemName = " + item.Name );
			foreach( string bundleName in bundleList )
			{
				Console.LogWarning( "BundleName " + bundleName );
			}

			if( item.Type == ItemType.Costume )
			{
				// Setting null marks the key as attempted. ContainsKey then returns true, so
				// PlayRepeatProduction and StopRepeatProduction also check this entry for null.
				m_costumeModelDictionary[ item.ModelId ]
									= null;
			}
			else
			{
				// A weapon list that is already loaded (only the unit failed) is kept; otherwise null
				// marks the key as attempted, and the repeat production skips the null entry.
				if( m_weaponModelDictionary.ContainsKey( item.ModelId ) == false )
				{
					m_weaponModelDictionary[ item.ModelId ]
										= null;
				}
			}

			AssetBundleMgr.Release( bundleList.ToArray() );

			if( finishCallback != null )
			{
				finishCallback();
			}
		}, ".bndl");
	}

	/// <summary>
	/// The list is stored in the dictionary before it is filled. The arrow, when present, is added
	/// second, so index 1 is always the arrow.
	/// </summary>
	void CreateWeaponModel( string modelId, string arrowModelId = "" )
	{
		List<GameObject>		objectList	= new List<GameObject>();
		m_weaponModelDictionary[ modelId ]	= objectList;

		GameObject goWeapon					= Creator.CreateWeapon( modelId );
		GarbezaUIUtility.SetChild( goWeapon, m_goModelPool );
		objectList.Add( goWeapon );

		if( string.IsNullOrEmpty( arrowModelId ) == false )
		{
			GameObject goArrow				= Creator.CreateWeapon( arrowModelId );
			GarbezaUIUtility.SetChild( goArrow, m_goModelPool );
			objectList.Add( goArrow );
		}
	}

	/// <summary>
	/// Sets particle sorting from this screen's layer, then parks the unit in the pool under its
	/// model id.
	/// </summary>
	void CreateUnitMode( string modelId )
	{
		GameObject	unitObject	= Creator.CreateUnitNonController( BattleSide.Player, modelId, false );
		ParticleSortingLayer layer = Utility.SetComponent< ParticleSortingLayer >( unitObject );
		layer.SetOrderInLayer( gameObject.layer );

		GarbezaUIUtility.SetChild( unitObject, m_goModelPool );
		m_unitModelDictionary[modelId]	= unitObject;
	}

	/// <summary>
	/// Keyed by body id, the id that PlayRepeatProduction and StopRepeatProduction look up.
	/// </summary>
	void CreateCostumeModel( string bodyModelId, string headModelId )
	{
		ModelBean bean			= Creator.CreateCharacterNonController( headModelId, bodyModelId, string.Empty, IdleAnimType.Evolution );
		GameObject goBody		= bean.Body;
		GarbezaUIUtility.SetChild( goBody, m_goModelPool );

		m_costumeModelDictionary[ bodyModelId ]	= bean;
	}

	void StateBeginProduction()
	{
		//これがないと、ガチャの演出終了後に位置が入れ替わらなくて、タップエフェクトの縦位置が狂う。
		Toolbox.Get< TapEffectManager >().isValid = false;

		// Plays the intro frames once, then switches to the looping range.
		// StateTouchWaitProductionPlaying waits for that loop to begin.
		m_startAnimPlayer.Play
		( 
			start	: 0	, 
			end	: StartSsaLoopStartFrame - 1, 
			isLoop		: false, 
			finishCallback	: ()=>
			{
				m_startAnimPlayer.Play
				( 
					start	: StartSsaLoopStartFrame	, 
					end	: StartSsaLoopEndFrame		, 
					isLoop		: true
				);
			}
		);

		m_touchWaitAnimPlayer.Play
		( 
			start	: 0, 
			end	: TouchWaitSsaLoopStartFrame - 1, 
			isLoop		: false,
			finishCallback	: ()=>
			{
				m_touchWaitAnimPlayer.Play
				( 
					start	: TouchWaitSsaLoopStartFrame	, 
					end	: TouchWaitSsaLoopEndFrame	, 
					isLoop		: true
				);
			}
		);

		// Clears any earlier tap so only a tap made during touch wait counts.
		m_isClick					= false;
		SetState( StateType.TouchWaitProductionPlaying );
	}

	void StateTouchWaitProductionPlaying()
	{
		// A tap made during the start intro stays pending and takes effect once the start
		// animation reaches its loop.
		if( m_isClick == true && m_startAnimPlayer.IsLoop == true )
		{
			int animStartFrame		= TouchWaitSsaVanishStartFrame;
			// The collider is off while the touch-wait animation vanishes, and is turned back on
			// in its finish callback.
			m_inputParts.IsColliderEnable
									= false;
			m_touchWaitAnimPlayer.Play
			(
				animStartFrame			, 
				m_touchWaitAnimPlayer.GetMaxFrame(),
				false, 
				()=>
				{
					m_inputParts.IsColliderEnable
									= true;
					m_touchWaitAnimPlayer.Stop();
				}
			);

			// Takes the highest rarity present, from 3 up to at most 5. For example, [3, 4, 3]
			// gives 4 (index 1), [6] gives 5, and all-below-3 stays 3.
			int	rarity				= LowestRarity;
			foreach( ItemData item in StaticGameVarbs.GachaResultList )
			{
				//ここは、所持している１番高いレアリティになるように
				//ここ変えるとRarityIndexも変えないとならないので、要注意
				if( item.Rarity > rarity )
				{
					if( item.Rarity >= HighestRarity )
					{
						rarity				= HighestRarity;
						break;
					}
					else
					{
						rarity				= item.Rarity;
					}
				}
			}

			int rarityIndex			= rarity - LowestRarity;
			m_animPlayers[ rarityIndex ].Play
			(
				isLoop		: false,
				finishCallback	: ()=>
				{
					m_animPlayers[ rarityIndex ].Stop();

					// The one-shot animation ending is what starts the per-item production.
					BeginPlayRepeatProduction();
				}
			);

			// For example, index 2 plays "Play_se_0152".
			string	seId			= string.Format( "Play_se_015{0}", rarityIndex );
			PlaySe( seId );

			m_startAnimPlayer.Stop();

			PlayVoice( m_startVoice );
			PlayVoice( m_confirmVoice );

			m_elapsedTime			= 0.0f;
			m_onlyOnceProductionSkipPossibleTime
							= Utility.FrameToTime( OnlyOnceProductionSkipPossibleFrames[ rarityIndex ], AnimationFps );

			SetState( StateType.OnlyOnceProductionPlaying );

			// Cleared after the state switch so the tap that started the reveal cannot count as a
			// skip.
			m_isClick				= false;
		}
	}

	/// <summary>
	/// The clock here uses Time.deltaTime. A tap accepted after the skip time jumps the playing
	/// rarity animation to its last frame and stops the touch-wait animation and the voice.
	/// </summary>
	void StateOnlyOnceProductionPlaying()
	{
		m_elapsedTime				+= Time.deltaTime;

		if( m_isClick == true )
		{
			for( int i = 0; i < m_animPlayers.Length; ++ i )
			{
				if( m_animPlayers[i] != null && 
					m_animPlayers[i].IsPlaying == true )
				{
					m_animPlayers[i].SetFrame( m_animPlayers[i].GetMaxFrame() );
					break;
				}
			}
			m_touchWaitAnimPlayer.Stop();
			StopVoice();
		}
	}

	/// <summary>
	/// A tap adds a full item length, 5 seconds, so every remaining timeline entry, including the
	/// end-of-item callback, fires in this Execute call. PlayRepeatProduction then clears m_isClick
	/// for the next item.
	/// </summary>
	void StateRepeatProductionPlaying()
	{
		if( m_isClick == true )
		{
			m_elapsedTime			+= StartNextRepeatProductionFrame / AnimationFps;
		}

		m_elapsedTime				+= Time.deltaTime;

		m_repeatCallback.Execute( m_elapsedTime );

		// Rotation is applied after the callbacks, so it is skipped for the frame on which an item
		// ended.
		if( m_isModelRotate == true )
		{
			RotateModel();
		}
	}

	/// <summary>
	/// Restores the tap effect manager, swaps the input area for the result scroll, plays the
	/// result voice and moves to the idle state.
	/// </summary>
	void StateBeginResultShow()
	{
		Toolbox.Get< TapEffectManager >().isValid = true;

		m_resultScroll.gameObject.SetActive( true );
		m_inputParts.gameObject.SetActive( false );
		PlayVoice( m_resultVoice );

		SetState( StateType.ResultShowing );
	}

	/// <summary>
	/// Nothing is left to do per frame. The scroll's close button drives the next scene change.
	/// </summary>
	void StateResultShowing()
	{
	}
}
