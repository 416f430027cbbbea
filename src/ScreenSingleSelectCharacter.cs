/*
 * Builds and runs a character selection screen where characters from a grid fill numbered sortie
 * slots. OnCreate finds the front and main UI roots and wires the back, home, decision and grid
 * buttons. It also sets up one SelectCharaUI panel per usable slot. OnStart wires long-press
 * handlers on the player panels and makes the first empty slot the active one. A grid tap calls
 * SelectCharacter, which writes the id into the scene's SelectCharaIds at m_selectSortieIndex (0
 * means empty) and swaps duplicates. It then refreshes the number badges, flashes, indicators and
 * decision button, while the shield collider blocks touches during a pending action.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キャラクター選択画面
/// </summary>
public class ScreenSingleSelectCharacter : GarbezaScreenBase
{
	private GarbezaSystemText SystemText 
	{
		get
		{
			// Fetched from Toolbox on each access rather than cached in a field.
			return Toolbox.Get<GarbezaSystemText>( );
		}
	}
	
	/// <summary>
	/// Anchor names are resolved through ScreenManager.GetGameObject and are virtual, so a derived
	/// screen can use other anchors. UIMain holds the slot panels, character grid and decision
	/// button; UIFront holds the title, back and menu buttons.
	/// </summary>
	protected virtual string UIMain
	{
		get
		{
			return "AnchorSelectCharacter";
		}
	}
	
	protected virtual string UIFront 
	{
		get
		{
			return "AnchorSelectCharacterFrontSingle";
		}
	}
	
	/// <summary>
	/// Owns the selection state (SelectCharaIds, SelectMax, character data). It comes from an
	/// as-cast in OnCreate, so it is null when the current scene is of another type.
	/// </summary>
	protected SceneSelectCharacter m_currentScene;
	/// <summary>
	/// Taken from the scene in OnCreate and searched by id in CreateBattleInParameter to build the
	/// battle lists.
	/// </summary>
	protected List<CharaDataSet> m_charaDataList;

	/// <summary>
	/// 画面チェンジ中のシールド
	/// </summary>
	protected BoxCollider m_sceneChangeShild;

	/// <summary>
	/// タイトルラベル
	/// </summary>
	protected GarbezaUIText m_titleLbl;
	/// <summary>
	/// 下部メッセージ
	/// </summary>
	protected GarbezaUIText m_messageLbl;
	/// <summary>
	/// 共通UI
	/// </summary>
	private CommonHomeUI m_commonHome;
	/// <summary>
	/// 並び順オブジェクト
	/// </summary>
	private UISprite[] m_order;
	/// <summary>
	/// マス目のフラッシュ表示
	/// </summary>
	private UISprite[] m_buttonFlash; 
	/// <summary>
	/// 決定ボタン
	/// </summary>
	private GarbezaUIButton m_decisionBtn;
	/// <summary>
	/// プレイヤーキャラ詳細ボタン
	/// </summary>
	private GarbezaUIButton[] m_charaDetailBtn;
	/// <summary>
	/// プレイヤー情報UI
	/// </summary>
	private SelectCharaUI[] m_selectCharaUi;
	/// <summary>
	/// 選択中の出撃枠インデックス
	/// </summary>
	private int m_selectSortieIndex;
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void OnCreate( )
	{
		// OnCreate returns at the first missing child or component, so every step after that point
		// stays unwired.
		m_currentScene = Toolbox.Get<SceneManager>( ).CurrentScene as SceneSelectCharacter;
		m_charaDataList = m_currentScene.CharaDataList;
		
		// The front anchor comes first: title, shield, back button and global menu live under its
		// FILE_DEF_PATH child.
		GameObject uiFront = ScreenManager.GetGameObject( UIFront );

		//全体親取得
		if( !Utility.FindChildNullCheck( uiFront.transform, GameConst.FILE_DEF_PATH, out uiFront ) )
		{
			return;
		}
		
		GameObject screenTitleAll = null;
		// The title label is optional: a missing path just skips this step, but a found object
		// without GarbezaUIText ends OnCreate.
		string screenTitleAllPath = "ScreenTitleAll/TitleLabel";
		if( Utility.FindChildNullCheck( uiFront.transform, screenTitleAllPath, out screenTitleAll ) )
		{
			if( !Utility.ComponentNullCheck<GarbezaUIText>( screenTitleAll, out m_titleLbl ) )
			{
				return;
			}

			m_titleLbl.Text	= SystemText.GetText( "CharSelect_03" );
		}

		GarbezaUIButton sceneChangeButton = null;
		// Both the shield collider and the back button are required. Button click handlers enable
		// the shield to swallow further touches until the finish handler runs.
		if( !Utility.FindChildAndComponentNullCheck<BoxCollider>( uiFront, "SceneChangeShield", out m_sceneChangeShild ) ||
		    !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( uiFront, "BackButtonAll/Home", out sceneChangeButton ) )
		{
			return;
		}

		sceneChangeButton.Action	= GarbezaUIButton.ActionType.Always;
		// The click handler raises the shield and turns off event reception immediately; the
		// finish handler below does the actual work afterwards.
		sceneChangeButton.ClickCallback	= ( btton ) => 
		{
			//シーンチェンジ中のシールド有効化
			m_sceneChangeShild.enabled	= true;

			//画面のタッチ領域更新
			ScreenManager.SetEventReceiver( false );
		};

		sceneChangeButton.FinishCallback	= ( button ) =>
		{
			// The current slots are saved before popping, so the selection is kept when the player
			// returns to this screen.
			SeveCharaSelectIds( );

			//シーン戻る
			m_currentScene.PopSceneButton( );
		};

		//ホーム画面へ戻る時はメニューを出さない
		GameObject h_menuButtonParent = null;
		if( !Utility.FindChildNullCheck( uiFront.transform, "ScreenTitleAll/GlobalMenuButtonAll", out h_menuButtonParent ) )
		{
			return; 
		}

		// CommonHomeUI is attached to the global menu button parent. Its finish callback raises
		// the shield and sends the scene to the home terminal.
		m_commonHome	= Utility.SetComponent<CommonHomeUI>( h_menuButtonParent );
		m_commonHome.FinishCallback		= ( ) =>
		{
			//シーンチェンジ中のシールド有効化
			m_sceneChangeShild.enabled	= true;

			//ホーム画面に飛ばす
			m_currentScene.SceneTerminal( );
		};

		//全体親取得
		uiFront = ScreenManager.GetGameObject( UIMain );
		// Switches to the main anchor, which holds the decision button, slot panels and character
		// grid.
		if( !Utility.FindChildNullCheck( uiFront.transform, GameConst.FILE_DEF_PATH, out uiFront ) )
		{
			return;
		}

		//決定ボタン
		if( !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( uiFront, "Confirm", out m_decisionBtn ) )
		{
			return;
		}
		
		m_decisionBtn.IsEnableLabel		= true;
		// The button starts disabled; DecisionBtnUpdate enables it once CheckSelectIds passes and
		// no slot indicator is active.
		m_decisionBtn.SetEnable( false, true );
		m_decisionBtn.Action				= GarbezaUIButton.ActionType.Always;
		m_decisionBtn.ClickCallback		= ( btton ) => 
		{
			//シーンチェンジ中のシールド有効化
			m_sceneChangeShild.enabled	= true;

			//画面のタッチ領域更新
			ScreenManager.SetEventReceiver( false );
			
		};
		
		m_decisionBtn.FinishCallback		= ( btton ) =>
		{
			// Confirming is delegated to a virtual method, so a derived screen can change what
			// happens.
			DecisionButtonFinishCallBack( btton );
		};

		// The array is sized to SelectMax while the loop walks DEF_SELECT_MAX panels. Only usable
		// panels are stored: with SelectMax 3, panels 0 to 2 go into the array and higher panels
		// only get the dark overlay.
		m_selectCharaUi		= new SelectCharaUI[m_currentScene.SelectMax];	//SelectCharaUI配列

		//プレイヤー情報UI
		//最大選択キャラ数分
		for( int i = 0; i < GameConst.DEF_SELECT_MAX; i++ )
		{
			GameObject uiObj = null;
			// Panel paths are 1-based, so i = 0 maps to StatusAll/SelectCharaUI_01.
			string  uiParent = "StatusAll/SelectCharaUI_0" + ( i+1 ) + "";
			if( !Utility.FindChildNullCheck( uiFront.transform, uiParent, out uiObj ) )
			{
				return;
			}

			SelectCharaUI selectCharaUi = null;

			selectCharaUi	= Utility.SetComponent<SelectCharaUI>( uiObj );
			selectCharaUi.SetGradeMaxSpriteEnable( false );
			selectCharaUi.SetIndicatorObjActive( false );

			//選択中オブジェクトOff
			selectCharaUi.SetSelectSortieObjActive( false );

			//選択可能キャラ数
			if( i < m_currentScene.SelectMax )
			{
				// Usable slots show their attention object and drop the dark overlay; the rest
				// stay dark, without attention, and are not stored.
				selectCharaUi.SetAttentionActive( true );
				selectCharaUi.SetDifficultyDarkObjsActive( false );

				//inedxと一致した時しか選択中オブジェクトをTrueにしない
				if( m_selectSortieIndex == i )
				{
					// Only the slot matching m_selectSortieIndex (0 for a fresh field) gets the
					// marker here; OnStart recomputes the active slot.
					selectCharaUi.SetSelectSortieObjActive( true );
				}

				m_selectCharaUi[i] = selectCharaUi;
			}
			else
			{
				selectCharaUi.SetAttentionActive( false );
				selectCharaUi.SetDifficultyDarkObjsActive( true );
			}

			//未選択時表示文字列
			selectCharaUi.SetNotSelectText( GetNotSelectText( m_currentScene.SelectType, i ) );
		}

		//選択済みは矢印を非表示にする
		for( int i = 0; i < m_selectCharaUi.Length; i++ )
		{
			// Slots beyond the saved ids hide their indicator. With 2 saved ids and 3 slots, only
			// slot 2 is hidden; with none saved, all slots are hidden.
			if( m_currentScene.SelectCharaIds.Count == 0 ||
			    (int)m_currentScene.SelectCharaIds.Count <= i )
			{
				SetIndicatorActive( i, false );
			}
		}

		// Badges and flashes are indexed by grid position, not by character id;
		// UniqueCharaSortOrder maps a position to an id.
		m_order			= new UISprite[m_currentScene.UniqueCharacterMax];
		m_buttonFlash	= new UISprite[m_currentScene.UniqueCharacterMax];

		//キャラボタン
		for (int i = 0; i < m_currentScene.UniqueCharacterMax; i++) 
		{
			UITexture icon = null;
			// Grid paths are two-digit and 1-based: i = 0 gives CharaAll/Chara_01/Chara. The
			// handlers below parse that suffix back into an index.
			string   iconPath = string.Format( "CharaAll/Chara_{0,0:D2}/Chara", i+1 );

			// sceneChangeButton is reused to hold the current grid button. Each handler uses its
			// own button argument, so the reuse does not tie the handlers to one button.
			if( !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( uiFront, iconPath, out sceneChangeButton ) ||
			    !Utility.FindChildAndComponentNullCheck<UITexture>( uiFront, iconPath+"/Root/Icon", out icon ) )
			{
				return;
			}

			//キャラ数分はオブジェクトをアクティブにしておく
			sceneChangeButton.gameObject.transform.parent.gameObject.SetActive( true );
			icon.gameObject.SetActive( true );

			//キャラデータがなければアタッチしない
			CharaDataSet charaDataSet	= m_currentScene.GetCharaIdData( StaticGameVarbs.UniqueCharaSortOrder[i] );
			// The icon texture is set only when data exists, the icon is cached and the id matches
			// this grid position. Otherwise the button stays visible but cannot be pressed.
			if( charaDataSet != null &&
			    StaticGameVarbs.CharaIconTexCache.ContainsKey( charaDataSet.Status.Chara.IconName ) &&
			    charaDataSet.Status.Chara.Id == StaticGameVarbs.UniqueCharaSortOrder[i] )
			{
				icon.mainTexture	= StaticGameVarbs.CharaIconTexCache[charaDataSet.Status.Chara.IconName];
			}
			else
			{
				//キャラデータがなければボタンは押せないようにしておく
				sceneChangeButton.SetEnable( false, false );	
			}

			sceneChangeButton.SpriteName		= string.Empty;
			sceneChangeButton.Sprite.gameObject.SetActive( true );

			//通常タップでキャラ選択
			sceneChangeButton.ClickCallback		= ( button ) =>
			{
				//画面のタッチ領域更新
				ScreenManager.SetEventReceiver( false );
			};

			// A fresh isLongTap is captured per button. Pressing down resets it and a long tap
			// sets it. On release it decides between playing the click sound and lowering the
			// shield the long tap left raised.
			bool isLongTap	= false;
			sceneChangeButton.PressCallback		= ( button, tf ) => 
			{
				if( tf )
				{
					m_sceneChangeShild.enabled	= true;

					//長押しフラグを初期化
					isLongTap					= false;
				}
				else
				{
					//長押しタップをしていなければ通常タップ
					if( !isLongTap )
					{
						button.PlaySeClick(  );
					}
					else
					{
						m_sceneChangeShild.enabled	= false;
					}
				}
			};

			//長押しで詳細表示
			sceneChangeButton.LongTapCallback	= ( button ) =>
			{
				// A long press opens the detail view instead of selecting. The index comes from
				// the parent name: Chara_05 gives index 4 and the id at UniqueCharaSortOrder[4].
				isLongTap					= true;

				//ボタンが押されたボタン探す
				GameObject parent			= button.gameObject.transform.parent.gameObject;
				string name					= parent.name;

				string[] splits				= name.Split( new char[] { '_' } );
				// A name without an underscore re-enables input and stops here.
				if( splits.Length < 2 )
				{
					ScreenManager.SetEventReceiver( true );
					return;
				}
			
				int index					= int.Parse( splits[1] )-1;
				if( index > m_order.Length )
				{
					Console.Log( "Not IconChara ", true );
					return;
				}
			
				int charaId					= StaticGameVarbs.UniqueCharaSortOrder[index];
				// The detail view gets its character through StaticGameVarbs.SelectCharaId, set
				// just before SendCharacterDetailButton.
				StaticGameVarbs.SelectCharaId	= charaId;

				//タップ領域有効化
				ScreenManager.SetEventReceiver( true );

				//キャラ詳細表示
				m_currentScene.SendCharacterDetailButton( );
			};

			//ボタンタップ、シーンチェンジ中はもう押せないようにする
			sceneChangeButton.FinishCallback	= ( button) =>
			{
				//タップされたボタンを探して、対応したキャラをセットする
				string name						= button.transform.parent.name;
				string[] splits					= name.Split( new char[] { '_' } );
				// Parsed the same way as the long tap: Chara_03 gives index 2. The id at that
				// position goes into the active slot.
				int index						= int.Parse( splits[1] ) - 1;//_01で始まっているので-1

				//タップされた結果
				int charaId						= StaticGameVarbs.UniqueCharaSortOrder[index];
				SelectCharacter( charaId, m_selectSortieIndex );

				// SelectCharacter has already re-enabled the event receiver; lowering the shield
				// lets taps through again.
				m_sceneChangeShild.enabled		= false;
			};


			//選択順番UIセット

			UISprite frame = null;
			// Every grid cell needs Number, Flash and Sprite children. The number and flash start
			// hidden and are shown by SetPrmUpdate and by selection.
			if( !Utility.FindChildAndComponentNullCheck<UISprite>( uiFront, iconPath+"/Root/Number", out m_order[i] ) ||
			    !Utility.FindChildAndComponentNullCheck<UISprite>( uiFront, iconPath+"/Root/Flash", out m_buttonFlash[i] ) ||
			    !Utility.FindChildAndComponentNullCheck<UISprite>( uiFront, iconPath+"/Root/Sprite", out frame ) )
			{
				return;
			}
			m_order[i].gameObject.SetActive( false );

			//フラッシュは非表示にしておく
			m_buttonFlash[i].gameObject.SetActive( false );
			frame.gameObject.SetActive( true );
			frame.spriteName = "frame_common_07";
		}

		//メッセージラベル取得
		screenTitleAllPath = "MessageAll/Message";
		// The message label is optional, like the title.
		if( Utility.FindChildNullCheck( uiFront.transform, screenTitleAllPath, out screenTitleAll ) )
		{
			if( !Utility.ComponentNullCheck<GarbezaUIText>( screenTitleAll, out m_messageLbl ) )
			{
				return;
			}
			
			m_messageLbl.Text	= SystemText.GetText( "CharSelect_01" );
		}
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	/// <returns>廃棄完了ならtrue</returns>
	protected override bool OnInitialize( )
	{
		return true;
	}
	
	/// <summary>
	/// 開始
	/// </summary>
	/// <returns>完了ならtrue</returns>
	protected override bool OnStart( )
	{
		//全体親取得
		GameObject uiFront = ScreenManager.GetGameObject( UIMain );
		if( uiFront == null )
		{
			return false;
		}

		// OnStart reports failure only when the main anchor or its root child is missing.
		if( !Utility.FindChildNullCheck( uiFront.transform, GameConst.FILE_DEF_PATH, out uiFront ) )
		{
			return false;
		}

		// There is one detail button per usable slot, found at PlayerAll/PU_All_0n/HitRect with n
		// starting at 1.
		m_charaDetailBtn	= new GarbezaUIButton[m_currentScene.SelectMax];

		//プレイヤーキャラボタン長押し
		for( int i = 0; i < m_currentScene.SelectMax; i++ )
		{
			string charaDetailPath		= "PlayerAll/PU_All_0"+ ( i+1 );
			//キャラ詳細ボタン
			if( !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>( uiFront, charaDetailPath + "/HitRect", out m_charaDetailBtn[i] ) )
			{
				// A missing hit rect ends setup early but still returns true, which skips the
				// flash reset and cursor update below.
				return true;
			}

			bool isLongTap	= false;
			// Tap and long-tap sounds are configured separately. The press handler plays the click
			// itself only on a release without a long tap.
			m_charaDetailBtn[i].IsEnableSE	= true;
			m_charaDetailBtn[i].TapSE		= "PLAY_SE_0003";
			m_charaDetailBtn[i].LongTapSE	= "PLAY_SE_0001";
 			m_charaDetailBtn[i].PressCallback		= ( button, tf ) => 
			{
				if( tf )
				{
					m_sceneChangeShild.enabled	= true;
					
					//長押しフラグを初期化
					isLongTap					= false;
				}
				else
				{
					//長押しタップをしていなければ通常タップ
					if( !isLongTap )
					{
						button.PlaySeClick(  );
					}
					else
					{
						m_sceneChangeShild.enabled	= false;
					}
				}
			};

			//通常タップで選択中の枠をフラッシュ
			m_charaDetailBtn[i].FinishCallback		= ( button ) => 
			{
				//プレイヤーボタンのどれが押されたかを探す
				GameObject parent			= button.transform.parent.gameObject;
				string name					= parent.name;
				string[] splits				= name.Split( new char[] { '_' } );
				if( splits.Length < 2 )
				{
					ScreenManager.SetEventReceiver( true );
					return;
				}
				
				//プレイヤーボタンの順番と同じ順番で登録する
				m_selectSortieIndex			= int.Parse( splits[2] ) - 1;

				//全ての選択中表示を解除
				SetAllSelectFlashUiActive( false );
				//下に登録されているキャラがいれば選択中の枠を表示する
				if( m_currentScene.SelectCharaIds[m_selectSortieIndex] != 0 )
				{
					int index								= StaticGameVarbs.UniqueCharaSortOrder.IndexOf( m_currentScene.SelectCharaIds[m_selectSortieIndex] );
					SetSelectFlashUiActive( index, true );
				}

				// Moves the selection marker and the attention prompt to the newly active slot.
				CharaUiSortieObjAllActiveUpdate( m_selectSortieIndex );
				CharaUiAttentionAllUpdate( m_selectSortieIndex );

				//タップ領域ゆうこう
				m_sceneChangeShild.enabled	= false;
			};

			//長押しでキャラ詳細表示
			m_charaDetailBtn[i].LongTapCallback		= ( button ) =>
			{
				//長押しタップしたらプレイヤーのボタンが押されたこととする
				isLongTap					  = true;
				
				//タップ領域ゆうこうでshildも有効に
				ScreenManager.SetEventReceiver( false );
				// Input is turned off and the shield raised before the detail view opens; every
				// early return below turns input back on.
				m_sceneChangeShild.enabled	= true;
				
				//ボタンが押されたボタン探す
				GameObject parent			= button.gameObject.transform.parent.gameObject;
				string name					= parent.name;
				
				string[] splits				= name.Split( new char[] { '_' } );
				if( splits.Length < 2 )
				{
					ScreenManager.SetEventReceiver( true );
					return;
				}
				
				int index					= int.Parse( splits[2] )-1;
				// This reads the id held in the tapped slot. An empty slot (0) logs a warning
				// instead of opening details.
				int charaId					= m_currentScene.SelectCharaIds[index];
				if( charaId == 0 )
				{
					ScreenManager.SetEventReceiver( true );
					Console.LogWarning( "Not CharaId", true );
					return;
				}
				
				//キャラ詳細表示
				StaticGameVarbs.SelectCharaId	= charaId;
				m_currentScene.SendCharacterDetailButton( );
			};
		}
		
		//フラッシュを全て無効にしておく
		SetAllSelectFlashUiActive( false );
		
		//ロード開始時に選択されていたキャラクターたちを反映
		if( m_currentScene.SelectCharaIds != null &&
		   m_currentScene.SelectCharaIds.Count != 0 )
		{	
			//もっとも前にいるまだ選択していないキャラを選択対象にする
			for( int i = 0; i < m_currentScene.SelectCharaIds.Count; i++ )
			{
				// The first slot holding 0 becomes active. If none is empty, the index keeps its
				// earlier value, which is 0 on a fresh screen. Afterwards, the active slot's
				// character flashes in the grid, or nothing flashes when its id is not in the sort
				// order and IndexOf returns -1.
				if( m_currentScene.SelectCharaIds[i] == 0 )
				{
					m_selectSortieIndex	= i;
					break;
				}
			}

			//見つかった前列のプレイヤーに代入されている、キャラ詳細と枠をアクティブに変更
			int index			= StaticGameVarbs.UniqueCharaSortOrder.IndexOf( m_currentScene.SelectCharaIds[m_selectSortieIndex] );
			//見つからなかったらスルー
			if( index != -1 )
			{
				//選択枠表示
				SetSelectFlashUiActive( index, true );
			}
		}
		//カーソル位置更新
		CharaUiSortieObjAllActiveUpdate( m_selectSortieIndex );
		// The marker and attention text are refreshed even when no ids were saved, using the
		// current slot index.
		CharaUiAttentionAllUpdate( m_selectSortieIndex );
		
		return true;
	}

	/// <summary>
	/// フレームワーク処理用：毎フレーム処理
	/// </summary>
	protected override void OnUpdate( )
	{
	}
	
	/// <summary>
	/// 終了
	/// </summary>
	/// <returns>完了ならtrue</returns>
	protected override bool OnStop( )
	{
		return true;
	}
	
	/// <summary>
	/// 廃棄処理
	/// </summary>
	/// <returns>廃棄完了ならtrue</returns>
	protected override bool OnTerminate( )
	{
		return true;
	}
	
	//-----------------------------------------------
	//継承用
	//-----------------------------------------------
	/// <summary>
	/// DoneButtonコールバック
	/// </summary>
	/// <param name='button'>
	/// Button.
	/// </param>
	protected virtual void DecisionButtonFinishCallBack( GarbezaUIButton button )
	{
		// If the battle lists cannot be built, nothing is saved and the scene does not advance.
		if( !CreateBattleInParameter( ) )
		{
			return;
		}

		// Saves a copy of the ordered ids just rebuilt by CreateBattleInParameter, then advances
		// the scene.
		UserSelectCharaData.SaveSelectChara( new List<int>( StaticGameVarbs.SelectCharaIds ) );

		//シーン次へ
		m_currentScene.SendDoneButton();
	}
	/// <summary>
	/// 対戦用キャラクター配列作成とBattleInParamenterに値を渡す処理
	/// </summary>
	/// <returns><c>true</c> if this instance create battle in parameter; otherwise, <c>false</c>.</returns>
	protected virtual bool CreateBattleInParameter( )
	{
		//全キャラ、選択枠が指定枚数分選択されているかチェック
		bool isPlay	= m_currentScene.CheckSelectIds( true );
		// CheckSelectIds(true) is the same check that enables the decision button.
		if( !isPlay )
		{
			return false;
		}
		
		//選択したキャラクターリスト作成
		StaticGameVarbs.SelectCharaIds	= new List<int>( );
		// Both global lists are replaced with new instances rather than cleared, so holders of the
		// old lists keep the old contents.
		StaticGameVarbs.BattleInPlayerCharaList	= new List<CharaStatusData>();
		// The outer loop follows slot order, so both lists come out in slot order. Ids with no
		// match in m_charaDataList are dropped: slots [12, 0, 7] where 0 has no match give [12,
		// 7].
		for( int i = 0; i < m_currentScene.SelectCharaIds.Count; i++ )
		{
			//一致して入るIdをさがして
			for( int j = 0; j < m_charaDataList.Count; j++ )
			{
				if( m_currentScene.SelectCharaIds[i] != m_charaDataList[j].Status.Chara.Id )
				{
					continue;
				}
				
				// The status object is added by reference, so the battle list and m_charaDataList
				// share the same CharaStatusData.
				int id	= m_charaDataList[j].Status.Chara.Id;
				
				//選択順に登録されていく
				StaticGameVarbs.SelectCharaIds.Add( id );
				//バトルインパラメータに新しい同じ参照を持たせる
				StaticGameVarbs.BattleInPlayerCharaList.Add( m_charaDataList[j].Status );
			}
		}
		
		return true;
	}

	/// <summary>
	/// 現在選択中のキャラをゲームに保存
	/// </summary>
	public void SeveCharaSelectIds( )
	{
		//シーン戻る前にキャラクター選択リストを保存
		StaticGameVarbs.SelectCharaIds	= new List<int>( m_currentScene.SelectCharaIds );
		// The global list and the list passed to the save call are separate copies of the scene's
		// slots.
		UserSelectCharaData.SaveSelectChara( new List<int>( StaticGameVarbs.SelectCharaIds ) );
	}

	//-----------------------------------------------
	//キャラ選択
	//-----------------------------------------------
	/// <summary>
	/// キャラクター選択:選択中の画面配置に対応したアイコンがそこに追加される
	/// </summary>
	/// <param name="charaId">キャライD.</param>
	/// <param name="selectSortieIndex">選択順（０～）</param>
	public void SelectCharacter( int charaId, int selectSortieIndex )
	{
		//キャラIdからデータを取ってくる
		CharaDataSet currentCharaData			= m_currentScene.GetCharaIdData( charaId );
		//選択されたキャラクターの並び順のインデックス取得
		int charaIdx							= StaticGameVarbs.UniqueCharaSortOrder.IndexOf( currentCharaData.Status.Chara.Id );

		if( m_currentScene.SelectCharaIds.Count < selectSortieIndex )
		{
			Console.LogError( "selectSortieIndex SelectCharaIds.Count over", true );
		}

		//対象場所ですでに選択中の場合は、削除する＋変更先がすでに選択中のナンバーだったときに対応させる
		bool isChange			= false;
		// currentId and currentIdx hold any character evicted from the target slot, so it can move
		// to wherever the new character came from.
		int currentId			= 0;
		int currentIdx			= 0;
		// Step one: if the target slot is occupied, clear it to 0, hide its indicator and remove
		// its model and status.
		if( m_currentScene.SelectCharaIds[selectSortieIndex] != 0 )
		{
			isChange							= true;
			//キャラIdを退避して削除する
			int id								= m_currentScene.SelectCharaIds[selectSortieIndex];
			int idx								= StaticGameVarbs.UniqueCharaSortOrder.IndexOf( id );
			
			//キャラが選択された結果
			m_currentScene.SelectCharaIds[selectSortieIndex]	= 0;
			//インジケーターを非表示にする表示に対応した番号
			SetIndicatorActive( selectSortieIndex, false );
			//モデル削除
			m_currentScene.RemoveAttachModelAndPrm( id, selectSortieIndex );
			
			//同じキャラ削除されて増えるプレイヤーキャラを入れ替えるUI
			currentId							= id;
			currentIdx							= idx;
		}
		
		//選択するキャラIdがすでに選択している場合は、対象の入れ替えを行う
		if( m_currentScene.SelectCharaIds.Contains( charaId ) )//全体でチェック
		{
			// Step two runs after the target slot is cleared, so a match here is in another slot.
			// That slot is cleared, and an evicted character moves into it, making a swap.
			// Example: slots [5, 8, 0], choose 8 for slot 0; slot 0 drops 5, slot 1 drops 8 and
			// takes 5, then slot 0 gets 8, giving [8, 5, 0].
			int id								= charaId;
			int idx								= StaticGameVarbs.UniqueCharaSortOrder.IndexOf( id );
			
			//未指定に入れ替えて
			int beforeIndex						= m_currentScene.SelectCharaIds.IndexOf( id );
			
			//キャラが選択された結果
			m_currentScene.SelectCharaIds[beforeIndex]		= 0;
			//インジケーターを非表示にする表示に対応した番号
			SetIndicatorActive( selectSortieIndex, false );
			//モデル削除
			m_currentScene.RemoveAttachModelAndPrm( id, beforeIndex );
			
			//選択中のキャラを置き換えるときは、ボタン配置で置き換えて、以降の処理は変更先のキャラで行う
			if( isChange )
			{
				//変更先にキャラId
				m_currentScene.SelectCharaIds[beforeIndex]		= currentId;
				//VRAM開放中はwebreqestしないよう
				//ResuourceCharaData vramが空ならロードしてstatusだけ表示
				//ロードしなおさなくてはいけない
				if( currentCharaData.Resource.UnitModel == null )
				{
					//プレイヤーデータに入っているキャラのアイコンをつける
					AsyncIndicatorUpdate( currentId, beforeIndex );
				}
				else
				{
					//変更先にキャラのもでる、プレハブ、ステータスを配置する
					m_currentScene.SetAttachModelAndPrm( currentId, beforeIndex );
				}
			}
		}
		
		//対象場所にキャラIdを挿入
		m_currentScene.SelectCharaIds[selectSortieIndex] = charaId;
		//VRAM開放中はwebreqestしないよう
		//ResuourceCharaData vramが空ならロードしてstatusだけ表示
		//ロードしなおさなくてはいけない
		if( currentCharaData.Resource.UnitModel == null )
		{
			//キャラクターのidを渡して、UIアイコンとプレイヤーステータスをセットする
			AsyncIndicatorUpdate( charaId, selectSortieIndex );

			//決定ボタン有効確認
			DecisionBtnUpdate( );
			
			//イベントタップON
			ScreenManager.SetEventReceiver( true );
			// Without a loaded model, only the indicator and status panel are filled. The early
			// return skips the model attach and the grid flash update.
			return;
		}
		
		//キャラモデル、プレハブ、ステータスを配置する
		m_currentScene.SetAttachModelAndPrm( charaId, selectSortieIndex );
		
		//前の枠フラッシュ解除
		SetAllSelectFlashUiActive( false );
		//選択された順番に対応したキャラクターを表示する
		SetSelectFlashUiActive( charaIdx, true );
		
		//決定ボタン更新
		DecisionBtnUpdate( );
		
		//イベントタップON
		ScreenManager.SetEventReceiver( true );
	}

	/// <summary>
	/// プレイヤ情報UIに任意のキャラの情報を表示
	/// </summary>
	/// <param name='data'>
	/// Data.	=タップに対応した見えているプレイヤーステータス
	/// </param>
	/// <param name='SelectId'>
	/// Select identifier.	0~5
	/// </param>
	public void SetPrmUpdate( CharaDataSet data, int SelectId )
	{
		//キャラIdからモデルを取ってくる
		int index						= StaticGameVarbs.UniqueCharaSortOrder.IndexOf( data.Status.Chara.Id );

		//キャラがタップした選択順に対応した所に入る前に、数字。並び順を表示
		SetSelectNumberUiActive( index, true );
		// Shows the badge on the character's grid cell; SetSelectNo then picks which number it
		// displays.
		SetSelectNo( index, SelectId );

		//選択順に対応したキャラを表示
		if( m_selectCharaUi == null ||
		    m_selectCharaUi.Length < 0 ||
		    m_selectCharaUi.Length < SelectId )
		{
			Console.LogError( "SetPrmReset null",  true );
		}

		m_selectCharaUi[SelectId].UpdatePrmDisplay( data.Status );
	}

	/// <summary>
	/// プレイヤー情報UIに表示されているプレイヤー情報を未選択の表示に戻す
	/// </summary>
	/// <param name="data">キャラデータ</param>
	/// <param name="SelectId">選択順</param>
	public void SetPrmReset( CharaDataSet data, int SelectId )
	{
		//プレイヤー情報表示指定されているものを非表示にして、一致したものに今回の表示を表示するようにする
		int index						= StaticGameVarbs.UniqueCharaSortOrder.IndexOf( data.Status.Chara.Id );
		// Undoes SetPrmUpdate: hides the cell's number badge and flash, then returns the slot
		// panel to its unselected display.
		SetSelectNumberUiActive( index, false );

		//前のフレームの選択枠表示を消す
		SetSelectFlashUiActive( index, false );

		//選択順に対応したキャラを表示
		if( m_selectCharaUi == null ||
		    m_selectCharaUi.Length < 0 ||
		    m_selectCharaUi.Length < SelectId )
		{
			Console.LogError( "SetPrmReset null",  true );
		}

		m_selectCharaUi[SelectId].ResetPrmDisplay( );
	}
	/// <summary>
	/// 決定ボタン更新
	/// </summary>
	public void DecisionBtnUpdate(  )
	{
		// Both branches pass true as the second SetEnable argument; only the enabled flag changes.
		if( m_currentScene.CheckSelectIds( true ) &&
		    IndicatorCheck( ) )
		{
			m_decisionBtn.SetEnable( true, true );
		}
		else
		{
			m_decisionBtn.SetEnable( false, true );
		}
	}

	//-----------------------------------------------
	//指標
	//-----------------------------------------------
	/// <summary>
	/// 指標の表示と非表示を切り替える
	/// </summary>
	/// <param name='index'>
	/// Index.
	/// </param>
	public void SetIndicatorActive( int index, bool tf )
	{
		if( m_selectCharaUi == null ||
		    m_selectCharaUi.Length < 0 ||
		    m_selectCharaUi.Length < index )
		{
			Console.LogError( "SetIndicatorActive null",  true );
		}
		m_selectCharaUi[index].SetIndicatorObjActive( tf );
	}

	/// <summary>
	/// シーンチェンジ中のシールド切り替え
	/// </summary>
	/// <param name="tf"></param>
	public void SetSceneChangeShildEnabled( bool tf )
	{
		if( m_sceneChangeShild == null )
		{
			Console.LogError( "m_SceneChangeShild = null",  true );
		}
		
		m_sceneChangeShild.enabled	= tf;
	}
	
	//-----------------------------------------------
	//下位プライベート
	//-----------------------------------------------
	//非同期でタッチUIとプレイヤーステータスを更新
	private void AsyncIndicatorUpdate( int CharaId, int DisplayIndex = -1 )
	{
		// Shows the slot indicator, fills the status panel from the id's data and writes the id
		// into that slot. Callers in this class always pass a slot index rather than the default
		// of -1.
		CharaDataSet currentCharaData		= m_currentScene.GetCharaIdData( CharaId );
		
		//キャラアイコン表示
		SetIndicatorActive( DisplayIndex, true );
		//キャラプレイヤー情報表示
		SetPrmUpdate( currentCharaData, DisplayIndex );
		
		//キャラIdをそのまま渡す
		if( m_currentScene.SelectCharaIds != null )
		{
			m_currentScene.SelectCharaIds[DisplayIndex]	= CharaId;
		}
	}
	//指標に数字を登録して表示非表示制御
	private void SetSelectNumberUiActive( int Index, bool active )
	{
		if( m_order == null ||
		    m_order[Index] == null )
		{
			Console.LogError( "m_order null", true );
			return;
		}
		m_order[Index].gameObject.SetActive( active );
	}
	//指標の選択枠の表示非表示
	private void SetSelectFlashUiActive( int Index, bool active )
	{
		if( m_buttonFlash == null ||
		    m_buttonFlash[Index] == null )
		{
			Console.LogError( "m_buttonFlash null", true );		
			return;
		}
		m_buttonFlash[Index].gameObject.SetActive( active );
	}
	//指標の選択枠の表示非表示ALL制御
	private void SetAllSelectFlashUiActive( bool active )
	{
		// Covers every grid cell, so the call sets or clears all flashes regardless of the current
		// selection.
		for( int i = 0; i < m_buttonFlash.Length; i++ )
		{
			SetSelectFlashUiActive( i, active );
		}
	}

	//指標の横の番号をプレイヤーを選択した順番に変更
	private void SetSelectNo( int Index, int SelectId )
	{
		if( m_order == null ||
		    m_order[Index] == null )
		{
			Console.LogError( "m_order null", true );
			return;
		}
		if( m_selectCharaUi == null ||
		    m_selectCharaUi[SelectId] == null )
		{
			Console.LogError( "m_SelectCharaUi null", true );	
			return;
		}

		// The badge sprite is the 1-based slot as two digits: SelectId 2 gives b_b_num03.
		m_order[Index].spriteName = string.Format("b_b_num{0,0:D2}",
                                                       (SelectId)+1);
	}

	//選択キャラのテキストの中身を確定
	private string GetNotSelectText( GameConst.SELECT_CHARA_MAX_TYPE type, int index )
	{
		string text	= string.Empty;
		//選択キャラ超えていなければ共通の文言を表示
		if( !m_currentScene.IsNowSelectCharaOver )
		{
			// When the select count is not over its limit, every slot gets CharSelect_10.
			return SystemText.GetText( "CharSelect_10" ) ;
		}

		//選択超えている時は選択キャラ種類数に対応した文言
		switch( m_currentScene.SelectType )
		{
		// Over the limit, normal type adds text to slots 1 and 2, hard only to slot 2, and multi
		// co-op only to slot 2 with its own key. Other slots fall through to the empty string.
		case GameConst.SELECT_CHARA_MAX_TYPE.DEF_NORMAL_SELECT_MAX:
			if( index == 1 )
			{
				return SystemText.GetText( "CharSelect_07" );
			}
			if( index == 2 )
			{
				return SystemText.GetText( "CharSelect_08" );
			}
			break;
		case GameConst.SELECT_CHARA_MAX_TYPE.DEF_HARD_SELECT_MAX:
			if( index == 2 )
			{
				return SystemText.GetText( "CharSelect_08" );
			}	
			break;
		case GameConst.SELECT_CHARA_MAX_TYPE.DEF_MULTICOOP_SELECT_MAX ://マルチのみ
			if( index == 2 )
			{
				return SystemText.GetText( "CharSelect_09" );
			}	
			break;
		}

		return text;
	}

	//インデックスのキャラを選択中を表示したあとに注意文言を表示
	private void CharaUiAttentionAllUpdate( int SortieIndex )
	{
		//全て通常の文言を表示して、
		//選択されていなければ、選択しますを表示してあげる
		for( int i = 0; i < m_selectCharaUi.Length; i++ )
		{
			// Every panel first gets CharSelect_11. Only the active slot, when empty and with its
			// attention object visible, is switched to CharSelect_02.
			m_selectCharaUi[i].SetAttentionText( SystemText.GetText( "CharSelect_11" ) );
		}

		//選択されていなければ、選択しますを表示
		if( m_selectCharaUi == null ||
		    m_selectCharaUi.Length < 0 ||
		   	m_selectCharaUi.Length < SortieIndex )
		{
			Console.LogError( "CharaUiSortieObjAllActiveUpdate null", true );
		}
		
		if( m_currentScene.SelectCharaIds.Count == 0 ||
		    m_currentScene.SelectCharaIds[SortieIndex] == 0 )
		{
			if( m_selectCharaUi[SortieIndex].GetAttentionObjActiveInHierarchy() )
			{
				m_selectCharaUi[SortieIndex].SetAttentionText( SystemText.GetText( "CharSelect_02" ) );
			}
		}
	}
	private void CharaUiSortieObjAllActiveUpdate( int SortieIndex )
	{
		//画面表示に登録されているオブジェクト全て消す
		for( int i = 0; i < m_selectCharaUi.Length; i++ )
		{
			// Clears every slot marker, then lights the one at m_selectSortieIndex; the callers
			// here pass that same field as SortieIndex.
			m_selectCharaUi[i].SetSelectSortieObjActive( false );
		}
		
		//indexに対応したオブジェクアクティブにする
		if( m_selectCharaUi == null ||
		    m_selectCharaUi.Length < 0 ||
		   	m_selectCharaUi.Length < SortieIndex )
		{
			Console.LogError( "CharaUiSortieObjAllActiveUpdate null", true );
		}
		m_selectCharaUi[m_selectSortieIndex].SetSelectSortieObjActive( true );
	}

	/// <summary>
	/// 指標がすべて非表示になっているかのチェック
	/// </summary>
	/// <returns></returns>
	private bool IndicatorCheck( )
	{
		for( int i = 0; i < m_selectCharaUi.Length; i++ )
		{
			// Null entries are skipped. The result is false as soon as a stored panel still shows
			// its indicator, and true otherwise, including for an empty array.
			if( m_selectCharaUi[i] == null )
			{
				continue;
			}

			if( m_selectCharaUi[i].GetIndicatorObjActiveInHierarchy() )
			{
				return false;
			}
		}

		return true;
	}
}
