/*
 * Runs the character status screen, with its character, weapon and costume tabs, the character
 * icon strip and a skill selection popup. OnCreate finds the UI roots under two anchors and wires
 * the home and global menu buttons. It then queues four init methods on a TaskPlayer, and these
 * look up the remaining objects and attach button callbacks. Most button presses turn off
 * ScreenManager's event receiver in ClickCallback and turn it back on in the finish path or a
 * later callback. The skill popup rebuilds a pooled list of buttons from the selected character's
 * unlocked skills. While the popup is open, State holds a per-frame action that OnUpdate runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ScreenCharacterStatus : GarbezaScreenBase
{
	// コンストラクタ
	public ScreenCharacterStatus() { }

	/// <summary>
	/// Resolved from Toolbox on every access. SetSkillDone uses it to fetch message box text.
	/// </summary>
	protected GarbezaSystemText sysText {
		get { return Toolbox.Get<GarbezaSystemText>(); }
	}

	//==========================================
	// 
	//		プロパティ
	// 
	//==========================================
	/**
	 * @brief 選択中のステータス種類（スキル、武器等）
	 * */
	public STATUS_TAB_TYPE StatusType {
		// Decides which detail panel is shown, whether the unit-change button is visible and
		// active, and whether dragging rotates the model.
		get; set;
	}

	/**
	 * @brief ローディングスプライト
	 */
	public SsSprite LoadSprite {
		// Assigned in InitCharaUnitChange from the "LoadingSprite" child of the front anchor.
		get; set;
	}

	/**
	 * タスクPLAYERが存在しないかを返す
	 * */
	public bool IsTaskPlayer {
		// True only while m_taskPlayer is null. OnInitialize returns this value directly.
		get { return m_taskPlayer == null; }
	}

	private const string SEPIA_PATH		= "2D/2DEffect/Sepia/SepiaMat";			//! セピア戦闘不能材質のパス
	private const string NORMAL_COLOR_STR	= "_ColorNormal";					//! 上書きする戦闘不能材質の色
	/**
	 * @brief TaskPlayer
	 * */
	private TaskPlayer		m_taskPlayer;
	/**
	 * @brief キャラクターデータリスト
	 * */
	private List<CharaDataSet> m_charaDataList;
	/**
	 * @brief
	 * */
	private	DetailDataUI		m_detailDataUI;
	/**
	 * @brief
	 * */
	private DetailTabBtnAllUI	m_detailTabBtnUI;
	/**
	 * @brief
	 * */
	private	CharaNameAllUI		m_charaNameAllUI;
	/**
	 * @brief
	 * */
	private	CharaIconAllUI		m_charaIconAllUI;
	/**
	 * @brief 
	 * */
	private	SceneCharacterStatus	m_currentScene;

	//	スキルメニュー用
	/**
	 * @brief
	 * */
	private	Dictionary<string, TweenScale> m_twDictionary;
	/**
	 * @brief
	 * */
	private	GameObject				m_shield;
	/**
	 * @brief 
	 * */
	private	GameObject				m_changeCharaObj;
	/**
	 * @brief 
	 * */
	private	GarbezaUIButton			m_changeCharaBtn;
	/**
	 * @brief
	 * */
	private	GameObject				m_guiScaler;
	/**
	 * @brief
	 * */
	private	GameObject				m_guiFrontScaler;
	/**
	 * @brief 
	 * */
	private GameObject				m_detailAllObj;
	/**
	 * @brief
	 * */
	private GarbezaUIText				m_description;
	/**
	 * @brief
	 * */
	private GarbezaUIText				m_skillName;
	/**
	 * @brief 入力用
	 * */
	private InputPartsUI			m_charaInput;
	/**
	 * @brief
	 * */
	private Vector2					m_scrollPos = new Vector2();
	/**
	 * @brief
	 * */
	private Vector2					m_scrollOffset = new Vector2();
	/**
	 * @brief
	 * */
	private UISprite				m_skillIcon;
	/**
	 * @brief
	 * */
	private List<SkillDisplayData>	m_skillDisplayList = new List<SkillDisplayData>();
	/**
	 * @brief
	 * */
	private UIScrollView			m_scrollView;
	/**
	 * @brief
	 * */
	private UIGrid					m_grid;
	/**
	 * @brief
	 * */
	private UIScrollBar				m_scrollBer;
	/**
	 * @brief
	 * */
	private UISprite				m_arrowDown;
	/**
	 * @brief
	 * */
	private UISprite				m_arrowUp;
	/**
	 * @brief
	 * */
	private int						m_skillMenuNum;

	/**
	 * @brief アクション
	 * @detail 主に毎フレーム更新として使用する
	 * */
	private Action					State { get; set; }



	// 生成した時に一度だけ呼ばれます.
	protected override void OnCreate()
	{
		// The current scene must be a SceneCharacterStatus, because the as-cast yields null
		// otherwise and the next line dereferences it.
		m_currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneCharacterStatus;
		// This list is indexed by the scene's SelectId throughout the class.
		m_charaDataList = m_currentScene.CharaDataList;
		
		// The tab defaults to CHARA. A tab value left in StaticGameVarbs overrides it once and is
		// reset to CHARA, so it only affects this opening. For example, a stored WEAPON opens on
		// the weapon tab and leaves CHARA behind.
		StatusType = STATUS_TAB_TYPE.CHARA;
		if (StaticGameVarbs.SelectCharaDetailTabType != StatusType) {
			StatusType = StaticGameVarbs.SelectCharaDetailTabType;
			StaticGameVarbs.SelectCharaDetailTabType = STATUS_TAB_TYPE.CHARA;
		}

		m_guiScaler = ScreenManager.GetGameObject("AnchorCharacterStatus");
		// The FILE_DEF_PATH child replaces m_guiScaler itself, and DetailAll is searched under
		// that child. If either lookup fails, the method returns before the TaskPlayer exists, so
		// no init task is queued.
		if (!Utility.FindChildNullCheck(m_guiScaler.transform, GameConst.FILE_DEF_PATH, out m_guiScaler) ||
			!Utility.FindChildNullCheck(m_guiScaler.transform, "DetailAll", out m_detailAllObj)) {
			return;
		}
		
		m_guiFrontScaler = ScreenManager.GetGameObject("AnchorCharacterStatusFront");
		
		GameObject obj					= null;
		GarbezaUIButton btn				= null;

		// m_taskPlayer is set here, so IsTaskPlayer becomes false from this point unless the field
		// is cleared later.
		m_taskPlayer = Utility.SetComponent<TaskPlayer>(gameObject);

		// ーーーーーーーーーーーーーー ホーム ーーーーーーーーーーーーーーー
		if (!Utility.FindChildNullCheck(m_guiFrontScaler.transform, GameConst.FILE_DEF_PATH, out m_guiFrontScaler) ||
			!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_guiFrontScaler, "BackButtonAll/Home", out btn)) {
			return;
		}
		btn.ClickCallback	= (btton) => {
			ScreenManager.SetEventReceiver(false);
			return;
		};
		// Home fades the screen to black and, when the fade completes, asks the scene to handle
		// the pop. This path never turns the event receiver back on.
		btn.FinishCallback	= (button) => {
			ScreenMaskFade.Run(FadeType.Normal, Color.black, 0.0f, 0.2f, 1.0f, 0.2f, true, () => {
																										m_currentScene.SendPopButton();
																									});
			return;
		};

		CommonHomeUI commonHomeUi		= null;
		if (!Utility.FindChildNullCheck(m_guiFrontScaler.transform, "ScreenTitleAll/GlobalMenuButtonAll", out obj)) {
			return;
		}
		commonHomeUi	= Utility.SetComponent<CommonHomeUI>(obj);
		// The global menu's finish callback is handed straight to the scene's SceneTerminal.
		commonHomeUi.FinishCallback = m_currentScene.SceneTerminal;

		// タスク登録
		m_taskPlayer.AddTask(InitSkill);
		// These tasks depend on their order. The skill button wired in InitDetailData uses
		// m_twDictionary and m_shield from InitSkill. The tab callbacks in InitTabBtnAndCharaName
		// use m_changeCharaObj and m_detailDataUI from the two tasks before them.
		m_taskPlayer.AddTask(InitCharaUnitChange);
		m_taskPlayer.AddTask(InitDetailData);
		m_taskPlayer.AddTask(InitTabBtnAndCharaName);

		// タスク開始
		m_taskPlayer.PlayTask(true);
	}

	// 初期化処理.
	protected override bool	OnInitialize()
	{
		//	タスクプレイヤーの監視
		return IsTaskPlayer;
	}

	// 開始処理.
	protected override bool	OnStart()
	{
		return true;
	}

	// 更新処理.
	protected override void	OnUpdate()
	{
		// State is SkillBarColorAnim while the skill popup is open, and SkillReverseAnim sets it
		// back to null.
		if (State != null) {
			State();
		}
	}

	// 停止処理.
	protected override bool	OnStop()
	{
		return true;
	}

	// 終了処理.
	protected override bool	OnTerminate()
	{
		// m_detailDataUI and m_charaIconAllUI are dereferenced without a check, so termination
		// assumes InitDetailData and InitTabBtnAndCharaName have both run.
		m_detailDataUI.WepUniUI.DestroyIcon();
		m_detailDataUI.CosUI.DestroyIcon();

		m_charaIconAllUI.DestroyMaterialAll();

		return true;
	}


	/**
	 * @brief スキル画面の取得
	 * */
	private bool InitSkill()
	{
		GameObject		obj		= null;
		GarbezaUIButton	btn		= null;

		// A PopupAll child named "Shield" becomes the tap blocker. Every other child must carry a
		// TweenScale, which is stored under the child's name. A child without one ends the task
		// with false.
		if (!Utility.FindChildNullCheck(m_guiFrontScaler.transform, "PopupAll", out obj)) {
			return false;
		}
		
		// A fresh dictionary is built on each run. Dictionary.Add throws if two PopupAll children
		// share a name.
		m_twDictionary = new Dictionary<string, TweenScale>();

		foreach (Transform trans in obj.transform) {
			switch(trans.name) {
				case "Shield":
					InputPartsUI input = null;
					m_shield = trans.gameObject;
					
					if (!Utility.ComponentNullCheck<InputPartsUI>(m_shield, out input)) {
						return false;
					}
					// Tapping the shield outside the popup closes it through the reverse
					// animation.
					input.ClickCallback = (inp) => {
						ScreenManager.SetEventReceiver(false);
						SkillReverseAnim();
						return;
					};
					break;
				default:
					TweenScale tween = null;
					
					if (!Utility.ComponentNullCheck<TweenScale>(trans.gameObject, out tween)) {
						return false;
					}
					m_twDictionary.Add( trans.name, tween);
					break;
			}
		}

		// The four lookups short-circuit, so the first missing object stops the task and leaves
		// the later fields unset.
		if (!Utility.FindChildAndComponentNullCheck<UISprite>(m_guiFrontScaler, "PopupAll/SkillAll/StatusAll/SkillIcon", out m_skillIcon) ||

			!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_guiFrontScaler, "PopupAll/SkillAll/StatusAll/Description", out m_description) ||
			!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_guiFrontScaler, "PopupAll/SkillAll/StatusAll/SkillName", out m_skillName) ||

			!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_guiFrontScaler, "PopupAll/SkillAll/Decision", out btn)) {
			return false;
		}
		btn.ClickCallback	= (btton) => {
			ScreenManager.SetEventReceiver(false);
			return;
		};
		// Decision forwards to the scene's SendSkillChangeButton through SetSkillAction.
		btn.FinishCallback	= SetSkillAction;
		
		return true;
	}

	/**
	 * @brief キャラクターユニット変更
	 * */
	private bool InitCharaUnitChange()
	{
		if (!Utility.FindChildNullCheck(m_guiFrontScaler.transform, "CharaUnitChangeBtnAll", out m_changeCharaObj) ||
			!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_changeCharaObj, "CharaUnitChangeBtn", out m_changeCharaBtn)) {
			return false;
		}

		m_changeCharaBtn.ClickCallback	= (btton) => {
			ScreenManager.SetEventReceiver(false);
			return;
		};
		// Outside the WEAPON tab the button does nothing except turn input back on. In the WEAPON
		// tab it asks the scene to change the character unit first.
		m_changeCharaBtn.FinishCallback	= (button) => {
			if (StatusType != STATUS_TAB_TYPE.WEAPON) {
				ScreenManager.SetEventReceiver(true);
				return;
			}
			m_currentScene.ChangeCharaUnit();
			ScreenManager.SetEventReceiver(true);
			return;
		};

		// Initial visibility follows the tab, and the tab callbacks apply the same rule again on
		// every switch.
		if (StatusType == STATUS_TAB_TYPE.WEAPON) {
			m_changeCharaObj.SetActive(true);
		}
		else {
			m_changeCharaObj.SetActive(false);
		}

		if (!Utility.FindChildAndComponentNullCheck<InputPartsUI>(m_guiFrontScaler, "CharaInputAll", out m_charaInput)) {
			return false;
		}

		// Drag deltas rotate the model only on the weapon and costume tabs. On the CHARA tab they
		// are ignored.
		m_charaInput.DragCallback	= (inp , vec) => {
			if (StatusType != STATUS_TAB_TYPE.CHARA) {
				m_currentScene.NowModelRotation(vec);
			}
			return;
		};

		SsSprite sprite = null;
		if (!Utility.FindChildAndComponentNullCheck<SsSprite>(m_guiFrontScaler, "LoadingSprite", out sprite)) {
			return false;
		}
		LoadSprite = sprite;

		return true;
	}

	/**
	 * @brief キャラクター詳細データの取得
	 * */
	private bool InitDetailData()
	{
		m_detailDataUI	= DetailDataUI.CreateUI(m_detailAllObj);
		m_detailDataUI.InitIconAll();

		// キャラクター画面
		m_detailDataUI.CharaUI.SkillChangeBtn.ClickCallback = (button) => {
			ScreenManager.SetEventReceiver(false);
			return;
		};
		// Rebuilds the skill list, then plays the "SkillAll" tween forward. ForwardFinished turns
		// input back on when the tween ends. The method also starts the per-frame arrow alpha sync
		// and shows the shield. "SkillAll" must be a PopupAll child registered by InitSkill, or
		// the indexer throws KeyNotFoundException.
		m_detailDataUI.CharaUI.SkillChangeBtn.FinishCallback = (button) => {
			CreateSkillScrollView();

			string keyStr =  "SkillAll";

			m_twDictionary[keyStr].enabled = true;
			// The tween returned by the helper replaces the stored entry before PlayForward is
			// called on it.
			m_twDictionary[keyStr] = Utility.TweenNullCheckAndSetCallBack<TweenScale>(m_twDictionary[keyStr], ForwardFinished);
			m_twDictionary[keyStr].PlayForward();

			//スキル切り替え時の効果音
			Toolbox.Get<SoundManager>().PlaySe("PLAY_SE_0006", this.gameObject, null);

			State = SkillBarColorAnim;
			m_shield.gameObject.SetActive(true);
			return;
		};

		// 武器画面
		m_detailDataUI.WepUniUI.EquipChangeBtn.ClickCallback = (btton) => {
			ScreenManager.SetEventReceiver(false);
			return;
		};
		// Each weapon button sends its own list type and filter to the scene: Change with Weapon,
		// SelectBase with All, and SelectEvolution with All.
		m_detailDataUI.WepUniUI.EquipChangeBtn.FinishCallback = (btton) => {
			m_currentScene.SendEquipEnhancedEvoButton(ItemListType.Change, FilterCategory.Weapon);
			return; };

		m_detailDataUI.WepUniUI.ReinforceBtn.ClickCallback = (btton) => {
			ScreenManager.SetEventReceiver(false);
			return;
		};
		m_detailDataUI.WepUniUI.ReinforceBtn.FinishCallback = (btton) => {
			m_currentScene.SendEquipEnhancedEvoButton(ItemListType.SelectBase, FilterCategory.All);
			return; };

		m_detailDataUI.WepUniUI.EnhancedWeaponBtn.ClickCallback = (btton) => {
			ScreenManager.SetEventReceiver(false);
			return;
		};
		m_detailDataUI.WepUniUI.EnhancedWeaponBtn.FinishCallback = (btton) => {
			m_currentScene.SendEquipEnhancedEvoButton(ItemListType.SelectEvolution, FilterCategory.All);
			return; };

		// ユニゾン装備しているかのインジケータ
		m_detailDataUI.WepUniUI.SetIndicatorActive(false);

		// コスチューム画面
		m_detailDataUI.CosUI.SetIndicatorActive(false);

		m_detailDataUI.CosUI.EquipChangeBtn.ClickCallback = (btton) => {
			ScreenManager.SetEventReceiver(false);
			return;
		};
		// The filter comes from the gender of the current costume's model: Female gives
		// WoManCostume, Male gives ManCostume, and any other value gives plain Costume. If the
		// costume is null, the error is logged and no list is requested.
		m_detailDataUI.CosUI.EquipChangeBtn.FinishCallback = (btton) => {
			
			var costum = m_charaDataList[m_currentScene.SelectId].Status.Costume;
			if (costum == null)
			{
				Console.LogError("SetFilter Error", true);
				return;
			}
			
			switch (ModelStaticData.GetGenderType(costum.ModelId))
			{
			case GenderType.Female:
				m_currentScene.SendEquipEnhancedEvoButton(ItemListType.Change, FilterCategory.WoManCostume);
				break;
			case GenderType.Male:
				m_currentScene.SendEquipEnhancedEvoButton(ItemListType.Change, FilterCategory.ManCostume);
				break;
			default:
				m_currentScene.SendEquipEnhancedEvoButton(ItemListType.Change, FilterCategory.Costume);
				break;
			}
			return; };

		m_detailDataUI.CosUI.ReinforceBtn.ClickCallback = (btton) => {
			ScreenManager.SetEventReceiver(false);
			return;
		};
		m_detailDataUI.CosUI.ReinforceBtn.FinishCallback = (btton) => {
			m_currentScene.SendEquipEnhancedEvoButton(ItemListType.SelectBase, FilterCategory.All);
			return; };

		m_detailDataUI.CosUI.EnhancedCostumeBtn.ClickCallback = (btton) => {
			ScreenManager.SetEventReceiver(false);
			return;
		};
		m_detailDataUI.CosUI.EnhancedCostumeBtn.FinishCallback = (btton) => {
			m_currentScene.SendEquipEnhancedEvoButton(ItemListType.SelectEvolution, FilterCategory.All);
			return; };

		// キャラクターステータスの表示
		m_detailDataUI.SetStatusObjActive(StatusType);

		return true;
	}

	/**
	 * @brief 詳細タブのボタンとキャラクター名の取得
	 * */
	private bool InitTabBtnAndCharaName()
	{
		GameObject obj			= null;
	
		// DetailTabBtnAllUI----------------------
		m_detailTabBtnUI	= DetailTabBtnAllUI.CreateUI(m_detailAllObj);
		// Each tab button maps its object name to a tab. An unrecognised name only turns input
		// back on. A recognised name updates the tab highlight, the panel, the unit-change
		// visibility and the attached model for the current SelectId, then hides the pressed
		// button.
		for (int i = 0; i < m_detailTabBtnUI.StatusTitleBtn.Length; i++)
		{
			m_detailTabBtnUI.StatusTitleBtn[i].ClickCallback = (button) => {
				ScreenManager.SetEventReceiver(false);
				return;
			};
			m_detailTabBtnUI.StatusTitleBtn[i].FinishCallback = (button) => {
				switch (button.name)
				{
					case "Status_OFF":
						StatusType = STATUS_TAB_TYPE.CHARA;
						break;
					case "Weapon_OFF":
						StatusType = STATUS_TAB_TYPE.WEAPON;
						break;
					case "Costume_OFF":
						StatusType = STATUS_TAB_TYPE.COSTUME;
						break;
					default:
						ScreenManager.SetEventReceiver(true);
						return;
				}
				
				//	タブの押下状態の適用
				m_detailTabBtnUI.SetTabActive(StatusType);

				//	ステータス種類の表示更新
				m_detailDataUI.SetStatusObjActive(StatusType);
				
				if (StatusType == STATUS_TAB_TYPE.WEAPON) {
					m_changeCharaObj.SetActive(true);
				}
				else {
					m_changeCharaObj.SetActive(false);
				}
				
				//	アタッチするキャラクターモデルの変更
				m_currentScene.SetAttachModel(m_currentScene.SelectId);

				button.gameObject.SetActive(false);
				ScreenManager.SetEventReceiver(true);
				return;
			};
		}
		
		//	タブの押下状態の適用
		m_detailTabBtnUI.SetTabActive(StatusType);

		// CharaNameAllUI----------------------
		if (!Utility.FindChildNullCheck(m_guiScaler.transform, "CharacterNameAll", out obj)) {
			return false;
		}
		m_charaNameAllUI	= Utility.SetComponent<CharaNameAllUI>(obj);
		
		// CharaIconAllUI--------------------------
		if (!Utility.FindChildAndComponentNullCheck<CharaIconAllUI>(m_guiScaler, "CharacterIconAll", out m_charaIconAllUI)) {
			return false;
		}
		// The order inside this callback matters. The model is swapped using the tapped index
		// before SelectId is updated, and UpdateCharaIconAll runs after the update so that it
		// highlights the new selection.
		m_charaIconAllUI.SetCharaIconAll(m_charaDataList, (index) => {
												m_currentScene.RemoveAttachModel();
												m_currentScene.SetAttachModel(index);
												m_currentScene.SelectId = index;
												UpdateCharaIconAll();
												
												ScreenManager.SetEventReceiver(true);
												return;
											});

		return true;
	}

	//==========================================
	//	アクション
	//==========================================
	public void UpdateCharaSkillParameter(SkillData skillData)
	{
		// A null skill is logged and ignored.
		if (skillData == null) {
			Console.LogError("UpdateCharaSkillParameter skillData null", true);
			return;
		}
		
		m_detailDataUI.CharaUI.UpdateCharaSkillParameter(skillData);
	}
	
	public void UpdateCharaIconAll()
	{
		if (m_charaIconAllUI == null) {
			Console.LogError("UpdateCharaIconAll m_charaIconAllUI null", true);
			return;
		}
		m_charaIconAllUI.UpdateCharaIconAll(m_charaDataList, m_currentScene.SelectId);
	}

	/// <summary>
	/// selectId must be a valid index into m_charaDataList, and a null entry is skipped. The status
	/// is pushed together with the current tab, and the displayed name comes from the character's
	/// model id.
	/// </summary>
	public void UpdateParameter(int selectId)
	{
		if( m_charaDataList[selectId] == null ) {
			return;
		}
		
		CharaStatusData statusData	= m_charaDataList[selectId].Status;

		m_detailDataUI.UpdateParameter(statusData, StatusType);

		if (m_charaDataList != null) {
			m_charaNameAllUI.SetCharaName(m_charaDataList[selectId].Status.Chara.ModelId);
		}
	}
	/// <summary>
	/// Fills the popup's scroll list with the selected character's unlocked skills. It reuses
	/// existing button entries, creates missing ones, destroys surplus ones, restores the scroll
	/// position and marks the equipped skill.
	/// </summary>
	private void CreateSkillScrollView()
	{
		GameObject	obj				= null;
		GarbezaUIButton	btn			= null;
		bool		result			= false;
		bool		subResult		= false;
		GameObject	frontObj		= ScreenManager.GetGameObject("AnchorCharacterStatusFront");

		//	スクロールビュー関連OBJECTの取得
		if( m_scrollView == null ) {
			// Scroll parts are looked up once, while m_scrollView is null. These paths start at
			// the raw front anchor, so they add FILE_DEF_PATH themselves.
			result = Utility.FindChildNullCheck(frontObj.transform, GameConst.FILE_DEF_PATH + "/PopupAll/SkillAll/StatusAll/ScrollAll/ScrollView", out obj);
			subResult = Utility.ComponentNullCheck<UIScrollView>(obj, out m_scrollView);
			
			if (!result || !subResult) {
				return;
			}
			
			result = Utility.FindChildNullCheck(m_scrollView.transform, "Grid", out obj);
			subResult = Utility.ComponentNullCheck<UIGrid>(obj, out m_grid);
			
			if (!result || !subResult) {
				return;
			}
			
			result = Utility.FindChildNullCheck(frontObj.transform, GameConst.FILE_DEF_PATH + "/PopupAll/SkillAll/StatusAll/ScrollAll/ScrollBar", out obj);
			subResult = Utility.ComponentNullCheck<UIScrollBar>(obj, out m_scrollBer);
			
			if (!result || !subResult) {
				return;
			}

			result = Utility.FindChildNullCheck(m_scrollBer.transform, "ArrowDown", out obj);
			subResult = Utility.ComponentNullCheck<UISprite>(obj, out m_arrowDown);
			
			if (!result || !subResult) {
				return;
			}
			
			result = Utility.FindChildNullCheck(m_scrollBer.transform, "ArrowUp", out obj);
			subResult = Utility.ComponentNullCheck<UISprite>(obj, out m_arrowUp);
			
			if (!result || !subResult) {
				return;
			}
		}


		//	スキル情報のリスト化
		Dictionary<string, SkillData>	unlockSkillList = m_currentScene.CharaUnlockSkills[m_currentScene.SelectId];
		int								finExecutionNum = unlockSkillList.Count;
		int								execCount		= 0;
		
		foreach (var item in unlockSkillList.Values) {
			SkillDisplayData						displayData = new SkillDisplayData();

			// An entry is created only when execCount is past the pooled entries; otherwise the
			// existing entry is reused. For example, with 3 pooled entries and 5 skills, entries 0
			// to 2 are reused and "Skill_03" and "Skill_04" are created.
			if (execCount >= m_skillDisplayList.Count && m_skillDisplayList.Count < finExecutionNum ) {
				// The index is padded to two digits, giving "Skill_07" for index 7. The finish
				// callback parses that suffix back into the index.
				obj				= GarbezaUIUtility.CreateGameObject("Skill_" + execCount.ToString().PadLeft(2, '0'), m_grid.gameObject, "2D/Parts/ScrollMenu/Skill_Org");
				result			= Utility.ComponentNullCheck<GarbezaUIButton>(obj, out btn);
				subResult		= Utility.ComponentNullCheck<BoxCollider>(obj, out displayData.SkillCollider);
				// A missing component abandons the whole rebuild, including the later trim, layout
				// and equipped-skill steps.
				if (!result || !subResult) {
					return;
				}
				displayData.SkillBtn = btn;

				//	初期化
				SkillPrmInit(item, displayData);
				
				//	スキルInfoの追加
				m_skillDisplayList.Add(displayData);
			}
			else {
				displayData = m_skillDisplayList[execCount];
				btn			= m_skillDisplayList[execCount].SkillBtn;

				// Renaming keeps each reused button's name matched to its current position.
				btn.name	= "Skill_" + execCount.ToString().PadLeft(2, '0');

				SkillPrmUpdate(item, displayData);
			}

			btn.ClickCallback	= (button) => {
				ScreenManager.SetEventReceiver(false);
				return;
			};
			// The text after '_' is the list index. For example, "Skill_03" splits into "Skill"
			// and "03", which gives 3 for SkillSelectActive.
			btn.FinishCallback	= (button) => {
				// ボタンのオブジェクト名から選択された個数を取得
				string buttonStr	= button.name;
				// _で分解
				string[] strings	= buttonStr.Split('_');

				if (strings.Length < 1) {
					return;
				}

				int index			= int.Parse(strings[1]);

				// スキルを描画
				SkillSelectActive(index);
				ScreenManager.SetEventReceiver(true);
				return;
			};

			execCount++;
		}
		
		//	生成と配置の保存
		Vector3		tmpPos		= m_scrollView.transform.localPosition;

		//	スクロールバーの位置保存初期化
		if (m_scrollPos == Vector2.zero) {
			m_scrollPos = new Vector2(tmpPos.x, tmpPos.y);
		}
		tmpPos				= m_scrollView.panel.clipOffset;
		if (m_scrollOffset == Vector2.zero) {
			m_scrollOffset = new Vector2(tmpPos.x, tmpPos.y);
		}

		//	スクロールメニュー表記に用いたオブジェクト回数を保存
		m_skillMenuNum		= finExecutionNum;

		//	生成したスクロールメニュー数よりスキルの数が少ない場合、余ったメニューの消去
		int count			= (int)m_skillDisplayList.Count - 1;
		while (count >= 0) {

			if (count < m_skillMenuNum) {
				break;
			}

			DestroyScrollView((int)count);
			count -= 1;
		}

		//	アイコンの整列
		m_grid.Reposition();

		//	スクロールバーの初期位置へ戻す
		m_scrollView.ResetPosition();

		//	スキルメニューの現在位置を最初に戻す
		m_scrollView.gameObject.SetActive(false);
		// Deactivating and reactivating the scroll view makes Unity run its disable and enable
		// handling.
		m_scrollView.gameObject.SetActive(true);
		
		//	スクロールビューの位置保存
		m_scrollView.transform.localPosition	= m_scrollPos;
		m_scrollView.panel.clipOffset			= m_scrollOffset;
		
		//	現在装備しているスキルの選択を表示を行う
		SkillData equipSkillData		= m_charaDataList[m_currentScene.SelectId].Status.Skill;
		SkillEquipActive(equipSkillData.Id);

		//	色のみ更新
		Color color = m_arrowDown.color;
		color.a = m_scrollBer.alpha;
		m_arrowDown.color = color;
		m_arrowUp.color = color;
	}

	/// <summary>
	/// Sets the button's text and icon. It then searches the button's first child for the
	/// "SelectBg" and "EquipIcon" sprites. If either child lacks a UISprite, the method returns and
	/// the remaining field stays null.
	/// </summary>
	private void SkillPrmInit(SkillData sData, SkillDisplayData data)
	{
		bool					result;
		//　データ
		if (data != null) {
			data.SkillBtn.Text = sData.Name;
			data.SkillBtn.SpriteName = sData.Icon;
		}
		Transform parentObj		= data.SkillBtn.gameObject.transform.GetChild(0);
		UISprite sprite			= null;

		foreach (Transform child in parentObj.transform) {
			switch (child.name) {
				case "SelectBg":
					result = Utility.ComponentNullCheck<UISprite>(child.gameObject, out sprite);

					if (!result) {
						return;
					}
					data.SelectSp = sprite;
					break;
				case "EquipIcon":
					result = Utility.ComponentNullCheck<UISprite>(child.gameObject, out sprite);
					
					if (!result) {
						return;
					}
					data.EquipIcon = sprite;
					break;
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Refreshes the text and icon, and hides both markers so that SkillEquipActive can show the
	/// right one again.
	/// </summary>
	private void SkillPrmUpdate(SkillData sData, SkillDisplayData data)
	{
		//　データ
		if (data != null) {
			
			data.SkillBtn.SpriteName		= sData.Icon;
			data.SkillBtn.Text				= sData.Name;
		}
		if (data.SelectSp != null) {
			data.SelectSp.gameObject.SetActive(false);
		}
		if (data.EquipIcon != null) {
			data.EquipIcon.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hides every selection background and shows the one at index. It also fills the description
	/// panel and records SelectSkillId. If index matches no skill, every background ends up hidden
	/// and the panel is left unchanged.
	/// </summary>
	private void SkillSelectActive(int index)
	{
		Dictionary<string, SkillData>	unlockSkillList = m_currentScene.CharaUnlockSkills[m_currentScene.SelectId];
		int								execCount		= 0;

		foreach (var item in unlockSkillList.Values) {
			//	表示がリザルトされているかいないかに依存するので該当文を関値ではなくここにおく
			m_skillDisplayList[execCount]. SelectSp.gameObject.SetActive(false);

			if (execCount == index) {
				m_skillDisplayList[execCount]. SelectSp.gameObject.SetActive(true);
				m_description.Text = item.Detail;
				m_skillIcon.spriteName = item.Icon;
				m_skillName.Text = item.Name;
				m_currentScene.SelectSkillId = item.Id;
			}
			execCount++;
		}
	}

	/// <summary>
	/// Works like SkillSelectActive but matches by skill id and sets both the equip mark and the
	/// selection background. If no skill has the id, both markers are hidden on every entry.
	/// </summary>
	private void SkillEquipActive(int skillId)
	{
		Dictionary<string, SkillData>	unlockSkillList = m_currentScene.CharaUnlockSkills[m_currentScene.SelectId];
		int								execCount		= 0;
		
		foreach (var item in unlockSkillList.Values) {
			//	表示がリザルトされているかいないかに依存するので該当文を関値ではなくここにおく
			m_skillDisplayList[execCount].EquipIcon	.gameObject.SetActive(false);
			m_skillDisplayList[execCount].SelectSp	.gameObject.SetActive(false);
			
			if (item.Id == skillId) {
				m_skillDisplayList[execCount].EquipIcon	.gameObject.SetActive(true);
				m_skillDisplayList[execCount].SelectSp	.gameObject.SetActive(true);
				m_description.Text		= item.Detail;
				m_skillIcon.spriteName	= item.Icon;
				m_skillName.Text		= item.Name;
				m_currentScene.SelectSkillId = item.Id;
			}
			execCount++;
		}
	}

	/// <summary>
	/// Runs each frame while the popup is open, copying the scroll bar's alpha onto both arrows.
	/// </summary>
	private void SkillBarColorAnim()
	{
		//	色のみ更新
		Color color			= m_arrowDown.color;
		color.a				= m_scrollBer.alpha;
		m_arrowDown.color	= color;
		m_arrowUp.color		= color;

		return;
	}

	/// <summary>
	/// Walks down from the last entry so that each removal leaves the lower indices unchanged.
	/// </summary>
	private void DestroyAllScrollView()
	{
		int count			= (int)m_skillDisplayList.Count - 1;
		// スキルビューの破壊
		while (count >= 0) {
			DestroyScrollView((int)count);
			count -= 1;
		}
		return;
	}

	/// <summary>
	/// Destroys the button object, then removes the entry from the list by reference, which shifts
	/// every later entry down one index.
	/// </summary>
	private void DestroyScrollView(int ListId)
	{
		GameObject.Destroy(m_skillDisplayList[ListId].SkillBtn.gameObject); // スキルビューの破壊
		// スキルリストから削除
		m_skillDisplayList.Remove(m_skillDisplayList[ListId]);
		
		return;
	}

	/// <summary>
	/// Called when the popup's forward tween finishes, and turns input back on.
	/// </summary>
	private void ForwardFinished()
	{
		ScreenManager.SetEventReceiver(true);
		return;
	}

	/// <summary>
	/// Called when the reverse tween finishes. It hides the shield and turns input back on.
	/// </summary>
	private void PopUpReverseFinished()
	{
		m_shield.SetActive(false);
		ScreenManager.SetEventReceiver(true);
		
		return;
	}

	private void ChangeStatusBtn()
	{
		return;
	}
	
	private void ChangeSkillBtn()
	{
		return;
	}

	/// <summary>
	/// Closes the popup by playing "SkillAll" in reverse with PopUpReverseFinished as its callback.
	/// It plays the close sound and clears State so the arrow sync stops.
	/// </summary>
	private void SkillReverseAnim()
	{
		string keyStr =  "SkillAll";

		m_twDictionary[keyStr] = Utility.TweenNullCheckAndSetCallBack<TweenScale>(m_twDictionary[keyStr], PopUpReverseFinished);
		m_twDictionary[keyStr].PlayReverse();

		//スキル表示終了時の効果音
		Toolbox.Get<SoundManager>().PlaySe("PLAY_SE_0007", this.gameObject, null);

		State = null;
		return;
	}

	/// <summary>
	/// The scene receives the change request and reads the selection from SelectSkillId, which the
	/// skill list set earlier.
	/// </summary>
	private void SetSkillAction(GarbezaUIButton button)
	{
		m_currentScene.SendSkillChangeButton();

		return;
	}

	/// <summary>
	/// When IsPop is true, a message box is shown whose action array holds SkillReverseAnim, so the
	/// popup closes through that box. Otherwise the popup closes at once.
	/// </summary>
	public void SetSkillDone(bool IsPop)
	{
		if (IsPop) {
			string diaText		= sysText.GetText("txt_sys_0020");
			string contentText	= sysText.GetText("txt_change_equipment_0005");
			Action[] actions	= new Action[] { SkillReverseAnim };
			Toolbox.Get<MessageBoxManager>().SetActive(diaText, contentText, 22, null, actions, true, null, MessageBoxManager.MsBtnActionType.Always);
		}
		else {
			SkillReverseAnim();
		}
		return;
	}
}
