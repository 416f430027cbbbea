/*
 * Runs the result screen as an ordered series of states, one for each name in ANCHOR_ALL.
 * ResultInit, called from OnCreate, finds each anchor and its "Front" twin, builds the matching
 * state, hands it the anchors, this screen and the scene, and starts state 0. OnUpdate ticks only
 * the state at m_ModeCnt. StateNext hides the current anchor, ends its state, and then starts the
 * next state or asks the scene to change once all states are done. It also re-enables events that
 * the skip mask's click switched off.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenResult : GarbezaScreenBase
{
	

	//変数宣言
	private SceneResult currentScene;
	/// <summary>
	/// Index of the active state, shared by m_StateCache and AnchorAll; only StateNext advances it.
	/// </summary>
	private int m_ModeCnt = 0;


	/// <summary>
	/// States in ANCHOR_ALL order, so entry i owns AnchorAll[i] and AnchorFrontAll[i].
	/// </summary>
	private List<ResultStateBase>	m_StateCache;

	/// <summary>
	/// The order here is the order the states run in; each name is also looked up with "Front"
	/// appended.
	/// </summary>
	private readonly string[] ANCHOR_ALL = {
		"AnchorEvaluationDropItem",
		"AnchorLevelUp",
	};


	private enum MODE_NUM
	{
		EVALUATION = 0,
		ITEMDROP,
		CHARLEVELUP,
		CASTLELEVELUP,
	}


	// Fieldへアクセスるた為のプロパティ
	public GarbezaUIButton ScreenInput
	{
		get;
		set;
	}
	public UnityEngine.GameObject[] AnchorAll
	{
		get;
		set;
	}
	public UnityEngine.GameObject[] AnchorFrontAll
	{
		get;
		set;
	}

   
	// State
	public T GetState<T>() where T : ResultStateBase 
	{
		// A linear scan that returns the first cached state whose runtime type is T or derives
		// from T, and null when none matches.
		T	result = null;
		for ( int i = 0; i < m_StateCache.Count; i++ )
		{
			result = m_StateCache[i] as T;
			if ( result != null ) return result;
		}
		return null;
	}

	protected override void OnCreate()
	{
		// An already set scene is kept; otherwise it is the current scene, or null if that scene
		// is not a SceneResult.
		if ( currentScene == null )
			currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneResult;

		ResultInit();
	}

	// 初期化内容が無い場合は、OnCreate内にコードを記述してください
	protected override bool OnInitialize()
	{
		// もう一つのアンカー達が非表示する
		for ( int i = 0; i < ANCHOR_ALL.Length; i++ )
		{
			// EVALUATION is 0, so with two names only index 1 (the level-up pair) is hidden and
			// the first state's anchors stay visible.
			if ( i != (int)MODE_NUM.EVALUATION )
			{
				// もう一つのアンカー達が非表示する
				this.AnchorAll[i].SetActive( false );
				this.AnchorFrontAll[i].SetActive( false );
			}
		}

		return true;
	}

	// 起動内容が無い場合は、常にtrueを返却
	protected override bool OnStart()
	{
		return true;
	}

	/// <summary>
	/// The count check stops ticking once StateNext has moved m_ModeCnt past the last state.
	/// </summary>
	protected override void OnUpdate()
	{
		//!< 表示しました状態機
		if ( this.m_StateCache.Count >  m_ModeCnt )
			this.m_StateCache[m_ModeCnt].OnUpdate();
	}
	
	protected override bool OnStop()
	{
		return true;
	}

	// 終了処理が無い場合は、常にtrueを返却
	protected override bool OnTerminate()
	{
		return true;
	}



	public void ResultInit()
	{
		var screenObj	= this.ScreenManager.
						  GetGameObject("AnchorResultFront");
		GameObject path;
		// UIViot取得
		GarbezaUIButton	input = null;

		bool result	= screenObj.transform.
						  FindChildNullCheck( GameConst.FILE_DEF_PATH + "/Input",
											  out path );
		// Both lookups run before the check; if either fails, ScreenInput, the anchors and the
		// state list all stay unset.
		bool componentResult = path.ComponentNullCheck( out input );

		if( !result || !componentResult )
		{
			return;
		}

		this.ScreenInput = input;
	
		AnchorAll = new UnityEngine.GameObject[ANCHOR_ALL.Length];
		AnchorFrontAll = new UnityEngine.GameObject[ANCHOR_ALL.Length];

		// state初期化
		this.m_StateCache = new List<ResultStateBase>();  

		// アンカーを管理する変数に代入
		for ( int i = 0; i < ANCHOR_ALL.Length; i++ )
		{
			AnchorAll[i] = ScreenManager.GetGameObject( ANCHOR_ALL[i] );
			AnchorFrontAll[i] = ScreenManager.GetGameObject( ANCHOR_ALL[i] + "Front" );

			//!< ステート作る
			if ( AnchorAll[i] == null )
			{
				Console.LogError( "Anchor null errer!!", true );
				return;
			}

			if ( AnchorFrontAll[i] == null )
			{
				Console.LogError( "Anchor Front null errer!!", true );
				return;
			}
			

			ResultStateBase state = null;
			// Picks the concrete state class from the anchor name.
			switch ( ANCHOR_ALL[i] )
			{
			case "AnchorEvaluationDropItem" : state = new ResultStateEvaluationDropItem(); break;
			case "AnchorLevelUp" : state = new ResultStateLevelUp(); break;
			}

			// The state is wired to its anchors, screen and scene before OnInit, so OnInit can use
			// them.
			state.AnchorObject  = AnchorAll[i];
			state.AnchorFrontObject = AnchorFrontAll[i];
			state.currentScreen = this;
			state.currentScene = currentScene;
			state.OnInit();

			m_StateCache.Add( state );
		}

		//!< 最初の状態
		m_StateCache[m_ModeCnt].OnStateInit();

		// マスク（スキップボタン）にボタンクリックコールバック登録
		this.ScreenInput.ClickCallback = button =>
		{
			// イベント受付を停止
			this.ScreenManager.SetEventReceiver( false );
		};
		return;
	}
	
	public void StateNext() 
	{
		//!< ステートを次に切り替える
		AnchorAll[	this.m_ModeCnt ].SetActive( false );

		//現在の状態の終了
		this.m_StateCache[	this.m_ModeCnt ].OnTerminate();

		// With two states, the first call moves to 1 and starts the level-up state; the second
		// makes it 2, which is not below 2, so the scene changes.
		this.m_ModeCnt++;
		if ( this.m_ModeCnt < AnchorAll.Length )
		{
			// 次のステートを初期化する
			this.m_StateCache[	this.m_ModeCnt ].OnStateInit();

		}
		else
		{
			// 最後のなら、シーン終了
			currentScene.SceneChange();
		}

		// イベント受付を再開
		this.ScreenManager.SetEventReceiver( true );

		return;
	}

	public ResultStateBase CurrentResultState()
	{
		return m_StateCache[ this.m_ModeCnt ];
	}

	/// <summary>
	/// Refreshes resources on every state, not only the active one.
	/// </summary>
	public void AllResourceUpdate()
	{
		for ( int i = 0; i < m_StateCache.Count; i++ )
		{
			m_StateCache[i].OnResourceUpdate();
		}
	}

}
