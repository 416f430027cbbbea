/*
 * Runs a reinforce screen in which a base item absorbs the selected materials. OnCreate finds the
 * UI under two panel layers, wires the buttons, builds the sprite animation players, starts the
 * item's model download and starts a sound bank download. OnInitialize waits for both downloads to
 * finish. The reinforce button runs a chain of checks that ends in a server post, and
 * FinishConnectReinforce then starts a state machine. Each frame OnUpdate runs the State and
 * ModelState delegates that SetState and the steps install. Item data is shared through
 * StaticGameVarbs: SelectItem is the base, EnhancedItem is the result and SelectMaterialItemList
 * holds the materials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ScreenReinforce : GarbezaScreenBase
{
	/// <summary>
	/// Keys the weapon bundle dictionary. MainModel is always added, and AttachmentModel is added
	/// only for bows.
	/// </summary>
	private enum ModelBundleType
	{
		MainModel,
		AttachmentModel,
		NumOfType
	}

	/// <summary>
	/// Steps of one reinforce run, in order. SetState gives SelectMaterials, RunLevelUpProduction
	/// and CheckContinue no per-frame delegate, so those states move on only through callbacks:
	/// FinishConnectReinforce, or the result window's open and button callbacks.
	/// </summary>
	private enum StateType
	{
		SelectMaterials,
		BeginMaterialInhale,
		RunMaterialInhale,
		BeginSuccessProduction,
		RunSuccessProduction,
		WaitBeginLevelUpProduction,
		BeginLevelUpProduction,
		RunLevelUpProduction,
		CheckContinue,
		NumOfState
	}

	private const float CostumeFrontAngleY = 180f;

	/// <summary>
	/// Idle spin speed in degrees per second. RoateModel scales it by Time.deltaTime, so 20 gives
	/// one full turn in 18 seconds. The code writes this value as the literal 20f.
	/// </summary>
	private const float AddRotateAngleY = 20f;

	/// <summary>
	/// Spin speed that StateRunMaterialInhale reaches when its curve rate reaches 1.
	/// </summary>
	private const float AddFastRotateAngleY = 480f;

	/// <summary>
	/// Ramp time for the inhale spin-up. StateRunMaterialInhale divides by the same 0.5 and sets it
	/// when skipping.
	/// </summary>
	private const float AccelRotateSec = 0.5f;

	/// <summary>
	/// Duration of the turn back to the front angle after success. StateBeginSuccessProduction's
	/// delegate and the skip in StateRunSuccessProduction both use 0.6.
	/// </summary>
	private const float DecelRoateSec = 0.6f;

	/// <summary>
	/// Passed as the last argument to both Utility.QuadraticCurve and QuadraticCurveInv.
	/// </summary>
	private const float CurveParam = 3f;

	/// <summary>
	/// Delay before the result window opens, used when the player has not skipped.
	/// </summary>
	private const float WaitBeginLevelUpProductionSec = 1f;

	/// <summary>
	/// Shorter delay that StateWaitBeginLevelUpProduction uses once m_isSkip is set.
	/// </summary>
	private const float SkipWaitBeginLevelUpProductionSec = 0.5f;

	/// <summary>
	/// Played by each material's finish player except the last material's.
	/// </summary>
	private const string MaterialInhaleFinishSsaFilePath = "2D/SSAnim/AnimData/strg_08_anime_ssa";

	private const string LastMaterialInhaleFinishFrontSsaFilePath = "2D/SSAnim/AnimData/strg_09_anime_ssa";

	private const string LastMaterialInhaleFinishBackSsaFilePath = "2D/SSAnim/AnimData/strg_10_anime_ssa";

	private const string LastMaterialInhaleFinishBackLoopSsaFilePath = "2D/SSAnim/AnimData/strg_11_anime_ssa";

	/// <summary>
	/// Indexed by the EnhancementSuccessLv value cast from 0 to 2 in InitializeSsa. Its length of 3
	/// matches the literal 3 used in the loops there and in StopAllSsa.
	/// </summary>
	private static readonly string[] SuccessTextSsaFilePathList = new string[3]
	{
		"2D/SSAnim/AnimData/strg_01_anime_ssa",
		"2D/SSAnim/AnimData/strg_03_anime_ssa",
		"2D/SSAnim/AnimData/strg_05_anime_ssa"
	};

	private static readonly string[] SuccessEffectSsaFilePathList = new string[3]
	{
		"2D/SSAnim/AnimData/strg_02_anime_ssa",
		"2D/SSAnim/AnimData/strg_04_anime_ssa",
		"2D/SSAnim/AnimData/strg_06_anime_ssa"
	};

	/// <summary>
	/// Local offsets for the text and effect players of each success level. InitializeSsa assigns
	/// them by level.
	/// </summary>
	private static readonly Vector3 SuccessSsaPosition = new Vector3(-18f, -23f);

	private static readonly Vector3 GreatSuccessSsaPosition = new Vector3(-8f, -23f);

	private static readonly Vector3 SuperSuccessSsaPosition = new Vector3(-10f, -23f);

	private const string SoundBankName = "se_sys_home";

	private GameObject m_goScalerFront;

	private GameObject m_goScalerGUI;

	private CommonHomeUI m_toHomeButton;

	private GarbezaUIButton m_backButton;

	private CommonHomeUI m_homeButton;

	private GarbezaUIButton m_baseChangeButton;

	private ReinforceRarityConfirmationUI m_rarityConfirm;

	private GarbezaUIButton m_reinforceButton;

	private ReinforceWeaponStatusUI m_weaponStatusUI;

	private ReinforceCostumeStatusUI m_costumeStatusUI;

	private GarbezaUIText m_lvBeforeText;

	private GarbezaUIText m_lvAfterText;

	private ItemExpUI m_expUI;

	private ReinforceMaterialWindowUI m_materialWindowUI;

	private ReinforceWeaponResultUI m_weaponResultUI;

	private ReinforceCostumeResultUI m_costumeResultUI;

	/// <summary>
	/// Copied from EnhancedItem.SuccessLv and used as an index into both success player arrays, so
	/// it must lie between 0 and 2.
	/// </summary>
	private int m_successLv;

	private CharacterAnimationPlayer m_modelPlayer;

	private GameObject m_goMaterialInhalePoint;

	/// <summary>
	/// Holds one player per selected material minus one. The last material uses the three dedicated
	/// players below.
	/// </summary>
	private GarbezaSsSpritePlayer[] m_materialInhaleFinishAnimPlayers;

	private GarbezaSsSpritePlayer m_lastMaterialInhaleFinishFrontAnimPlayer;

	private GarbezaSsSpritePlayer m_lastMaterialInhaleFinishBackAnimPlayer;

	private GarbezaSsSpritePlayer m_lastMaterialInhaleFinishBackLoopAnimPlayer;

	private GarbezaSsSpritePlayer[] m_successTextAnimPlayers;

	private GarbezaSsSpritePlayer[] m_successEffectAnimPlayers;

	/// <summary>
	/// Transform that RoateModel and the success turn rotate. It stays null until the model
	/// download callback sets it, and RoateModel skips rotation while it is null.
	/// </summary>
	private Transform m_rotateTarget;

	private StateType m_state;

	/// <summary>
	/// Seconds spent in the current state. SetState resets it to 0, and each running step advances
	/// it or overwrites it.
	/// </summary>
	private float m_stateSec;

	private InputPartsUI m_input;

	/// <summary>
	/// Set by ClickReaction during the inhale and success steps to shorten the production.
	/// ContinueReinforce clears it.
	/// </summary>
	private bool m_isSkip;

	private bool m_isBankDownloadFinish;

	/// <summary>
	/// Cleared when StaticGameVarbs.DetailToEvoEnhancedItemData() is non-null. It decides whether
	/// leaving the screen pops the scene or sets SceneItemList, and whether the back button
	/// destroys the item list objects.
	/// </summary>
	private bool m_isTransitionFromItemList = true;

	private float m_rotateAngleY = 20f;

	/// <summary>
	/// Per-frame step handler. A null value means the screen is waiting on a callback.
	/// </summary>
	private Action State
	{
		get;
		set;
	}

	/// <summary>
	/// Per-frame model handler that OnUpdate runs after State. It is either RoateModel or the
	/// temporary turn-to-front delegate.
	/// </summary>
	private Action ModelState
	{
		get;
		set;
	}

	private AssetBundleManager AssetBundleMgr
	{
		get
		{
			return Toolbox.Get<AssetBundleManager>();
		}
	}

	private GarbezaSystemText SystemText
	{
		get
		{
			return Toolbox.Get<GarbezaSystemText>();
		}
	}

	private MessageBoxManager MessageBox
	{
		get
		{
			return Toolbox.Get<MessageBoxManager>();
		}
	}

	private ModelCreator Creator
	{
		get
		{
			return Toolbox.Get<ModelCreator>();
		}
	}

	private AssetBundleObjLoader Loader
	{
		get
		{
			return Creator.GetAssetBundleLoader();
		}
	}

	protected override void OnCreate()
	{
		// Both scaler roots must be found. If either is missing, nothing else is initialized and
		// the bank flag never becomes true.
		GameObject panel = ScreenManager.GetPanel(GarbezaScreenManager.Layer.GUI);
		if (!Utility.FindChildNullCheck(panel.transform, "AnchorReinforce/" + GameConst.FILE_DEF_PATH, out m_goScalerGUI))
		{
			Console.LogError("The path has been changed");
			return;
		}
		panel = ScreenManager.GetPanel(GarbezaScreenManager.Layer.FrontGUI);
		if (!Utility.FindChildNullCheck(panel.transform, "AnchorReinforceFront/" + GameConst.FILE_DEF_PATH, out m_goScalerFront))
		{
			Console.LogError("The path has been changed");
			return;
		}
		InitializeCommon();
		InitializeItemUI();
		InitializeSsa();
		// The callback only sets a flag, and OnInitialize polls that flag before leaving the setup
		// phase.
		Toolbox.Get<SoundManager>().DownloadBank("se_sys_home", delegate
		{
			m_isBankDownloadFinish = true;
		});
	}

	protected override bool OnInitialize()
	{
		// Returns false while any asset bundle or the sound bank is still loading. Only after both
		// finish does it enter SelectMaterials and resume the fade.
		if (AssetBundleMgr.IsDownloading)
		{
			return false;
		}
		if (!m_isBankDownloadFinish)
		{
			return false;
		}
		SetState(StateType.SelectMaterials);
		ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);
		return true;
	}

	protected override bool OnStart()
	{
		// Holds the start until the screen mask fade has finished.
		if (ScreenMaskFade.IsFading())
		{
			return false;
		}
		return true;
	}

	protected override void OnUpdate()
	{
		// State runs before ModelState, so a step that replaces ModelState takes effect in the
		// same frame.
		if (State != null)
		{
			State();
		}
		if (ModelState != null)
		{
			ModelState();
		}
	}

	protected override bool OnStop()
	{
		return true;
	}

	protected override bool OnTerminate()
	{
		// Releases the bank that OnCreate downloaded.
		Toolbox.Get<SoundManager>().ReleaseBank("se_sys_home");
		return true;
	}

	/// <summary>
	/// Called with the result of the EnhancementSend request. On success the production starts. On
	/// failure only the event receiver is turned back on, which ConnectReinforce had turned off,
	/// and the state stays at SelectMaterials.
	/// </summary>
	public void FinishConnectReinforce(bool isConnectSuccess)
	{
		if (isConnectSuccess)
		{
			SetState(StateType.BeginMaterialInhale);
		}
		else
		{
			ScreenManager.SetEventReceiver(true);
		}
	}

	private void InitializeCommon()
	{
		if (!Utility.FindChildAndComponentNullCheck(m_goScalerGUI, "TitleAll/ScreenTitleAll/GlobalMenuButtonAll", out m_toHomeButton))
		{
			return;
		}
		// Leaving for home destroys the item list anchors kept under both layers and clears the
		// enhance and evolution data.
		m_toHomeButton.FinishCallback = delegate
		{
			ScreenManager.RemoveObjectDestroy(GarbezaScreenManager.Layer.GUI, GameConst.ANCHOR_ITEMLIST);
			ScreenManager.RemoveObjectDestroy(GarbezaScreenManager.Layer.FrontGUI, GameConst.ANCHOR_ITEMLIST_FRONT);
			StaticGameVarbs.EnhanceEvoClear();
		};
		if (!Utility.FindChildAndComponentNullCheck(m_goScalerGUI, "TitleAll/BackButtonAll/BackButton", out m_backButton) || !Utility.FindChildAndComponentNullCheck(m_goScalerGUI, "TitleAll/ScreenTitleAll/GlobalMenuButtonAll", out m_homeButton))
		{
			Console.LogError("The path has been changed");
			return;
		}
		// When the screen was not reached from the item list, the item list objects are destroyed
		// before BackScene pops the scene.
		m_backButton.FinishCallback = delegate
		{
			if (!m_isTransitionFromItemList)
			{
				ScreenManager.RemoveObjectDestroy(GarbezaScreenManager.Layer.GUI, GameConst.ANCHOR_ITEMLIST);
				ScreenManager.RemoveObjectDestroy(GarbezaScreenManager.Layer.FrontGUI, GameConst.ANCHOR_ITEMLIST_FRONT);
			}
			BackScene();
		};
		Utility.DisableMultipleInput(m_backButton);
		m_homeButton.FinishCallback = delegate
		{
			ScreenManager.RemoveObjectDestroy(GarbezaScreenManager.Layer.GUI, GameConst.ANCHOR_ITEMLIST);
			ScreenManager.RemoveObjectDestroy(GarbezaScreenManager.Layer.FrontGUI, GameConst.ANCHOR_ITEMLIST_FRONT);
			StaticGameVarbs.EnhanceEvoClear();
			StaticGameVarbs.IsCharaDetailTransition = false;
		};
		if (!Utility.FindChildAndComponentNullCheck(m_goScalerGUI, "Button_Change", out m_baseChangeButton))
		{
			Console.LogError("The path has been changed");
			return;
		}
		// After the fade, the base selection is cleared and the item list reopens in base-select
		// mode, either by popping back to it or by setting it as a new scene.
		m_baseChangeButton.FinishCallback = delegate
		{
			ScreenMaskFade.DefaultRun(FadeType.LeftWave, delegate
			{
				StaticGameVarbs.ItListType = ItemListType.SelectBase;
				StaticGameVarbs.SelectItem = null;
				StaticGameVarbs.EnhancedItem = null;
				if (m_isTransitionFromItemList)
				{
					Toolbox.Get<SceneManager>().PopScene();
				}
				else
				{
					StaticGameVarbs.IsCharaDetailTransition = false;
					Toolbox.Get<SceneManager>().SetScene("SceneItemList");
				}
			});
		};
		Utility.DisableMultipleInput(m_baseChangeButton);
		if (!Utility.FindChildAndComponentNullCheck(m_goScalerGUI, "Button_Reinforce", out m_reinforceButton))
		{
			Console.LogError("The path has been changed");
			return;
		}
		// The event receiver is turned off on press and back on at finish. Then gold, the max
		// level and grade check, and the high-rarity check run in that order. A check that opens a
		// dialog returns true, and that dialog's callback continues the chain to ConnectReinforce.
		m_reinforceButton.ClickCallback = delegate
		{
			ScreenManager.SetEventReceiver(false);
		};
		m_reinforceButton.FinishCallback = delegate
		{
			ScreenManager.SetEventReceiver(true);
			if (IsGoldLacking())
			{
				MessageBoxManager.MsgData msgData = new MessageBoxManager.MsgData();
				msgData.TitleText = SystemText.GetText("txt_reinforce_0003");
				msgData.Text = SystemText.GetText("txt_reinforce_0004");
				msgData.BtnActs = new MessageBoxManager.BtnActData[1];
				msgData.BtnActs[0] = new MessageBoxManager.BtnActData();
				msgData.BtnActs[0].BtnName = SystemText.GetText("txt_sys_0001");
				MessageBox.SetActive(msgData, true, delegate
				{
				});
			}
			else if (!CheckBaseLevelMaxAndNotGradeUp())
			{
				if (!CheckInMaterialHighRarity())
				{
					ConnectReinforce();
				}
			}
		};
		CheckReinforceButtonEnable();
		if (!Utility.FindChildAndComponentNullCheck(m_goScalerGUI, "MaterialWindowAll", out m_materialWindowUI))
		{
			Console.LogError("The path has been changed");
			return;
		}
		m_materialWindowUI.Initialize();
		// Opens the item list in material-select mode, sorted by exp in descending order.
		// PushScene is used rather than SetScene.
		m_materialWindowUI.WindowClickCallback = delegate
		{
			ScreenMaskFade.DefaultRun(FadeType.LeftWave, delegate
			{
				StaticGameVarbs.ItListType = ItemListType.SelectMaterial;
				StaticGameVarbs.SoCategory = SortCategory.Exp;
				StaticGameVarbs.ListOrderType = ListOrder.Descend;
				Toolbox.Get<SceneManager>().PushScene("SceneItemList");
			});
		};
		if (!Utility.FindChildAndComponentNullCheck(m_goScalerFront, "InputParts", out m_input))
		{
			Console.LogError("The path has been changed");
			return;
		}
		// The full-screen input stays hidden until StateBeginMaterialInhale shows it. Its clicks
		// only set the skip flag.
		m_input.ClickCallback = delegate
		{
			ClickReaction();
		};
		m_input.gameObject.SetActive(false);
		if (!Utility.FindChildAndComponentNullCheck(m_goScalerFront, "RarityConfirmationUI", out m_rarityConfirm))
		{
			return;
		}
	}

	private void InitializeSsa()
	{
		GameObject ssaBackPoint;
		GameObject ssaFrontPoint;
		// If any anchor is missing, the players are never created and StopAllSsa would later find
		// null arrays.
		if (!Utility.FindChildNullCheck(m_goScalerGUI.transform, "MaterialInhalePoint", out m_goMaterialInhalePoint) || !Utility.FindChildNullCheck(m_goMaterialInhalePoint.transform, "SsaFront", out ssaFrontPoint) || !Utility.FindChildNullCheck(m_goMaterialInhalePoint.transform, "SsaBack", out ssaBackPoint))
		{
			return;
		}
		int finishPlayerCount = 0;
		// Example: 4 selected materials give 3 finish players. A list with 0 or 1 material, or a
		// null list, gives none.
		if (StaticGameVarbs.SelectMaterialItemList != null && StaticGameVarbs.SelectMaterialItemList.Count > 1)
		{
			finishPlayerCount = StaticGameVarbs.SelectMaterialItemList.Count - 1;
		}
		m_materialInhaleFinishAnimPlayers = new GarbezaSsSpritePlayer[finishPlayerCount];
		for (int i = 0; i < finishPlayerCount; i++)
		{
			m_materialInhaleFinishAnimPlayers[i] = GarbezaSsSpritePlayer.Create("2D/SSAnim/AnimData/strg_08_anime_ssa", ssaFrontPoint);
		}
		m_lastMaterialInhaleFinishFrontAnimPlayer = GarbezaSsSpritePlayer.Create("2D/SSAnim/AnimData/strg_09_anime_ssa", ssaFrontPoint);
		m_lastMaterialInhaleFinishBackAnimPlayer = GarbezaSsSpritePlayer.Create("2D/SSAnim/AnimData/strg_10_anime_ssa", ssaBackPoint);
		m_lastMaterialInhaleFinishBackLoopAnimPlayer = GarbezaSsSpritePlayer.Create("2D/SSAnim/AnimData/strg_11_anime_ssa", ssaBackPoint);
		GameObject successSsaPoint;
		if (!Utility.FindChildNullCheck(m_goScalerFront.transform, "SuccessSsa", out successSsaPoint))
		{
			return;
		}
		m_successTextAnimPlayers = new GarbezaSsSpritePlayer[3];
		m_successEffectAnimPlayers = new GarbezaSsSpritePlayer[3];
		int index = 0;
		Vector3 position;
		// Casts each index to EnhancementSuccessLv to choose a position. Any index that matches no
		// listed level logs an error and keeps Vector3.zero.
		while (index < 3)
		{
			m_successTextAnimPlayers[index] = GarbezaSsSpritePlayer.Create(SuccessTextSsaFilePathList[index], successSsaPoint);
			m_successEffectAnimPlayers[index] = GarbezaSsSpritePlayer.Create(SuccessEffectSsaFilePathList[index], successSsaPoint);
			m_successTextAnimPlayers[index].UIParts.IsSpecialRenderQueue = true;
			m_successTextAnimPlayers[index].UIParts.SpecialRenderQueue = -1;
			m_successEffectAnimPlayers[index].UIParts.IsSpecialRenderQueue = true;
			m_successEffectAnimPlayers[index].UIParts.SpecialRenderQueue = -1;
			position = Vector3.zero;
			switch ((EnhancementSuccessLv)index)
			{
			default:
				Console.LogError("OutOfRange " + index);
				break;
			case EnhancementSuccessLv.Success:
				position = SuccessSsaPosition;
				break;
			case EnhancementSuccessLv.GreatSuccess:
				position = GreatSuccessSsaPosition;
				break;
			case EnhancementSuccessLv.SuperSuccess:
				position = SuperSuccessSsaPosition;
				break;
			}
			m_successTextAnimPlayers[index].transform.localPosition = position;
			m_successEffectAnimPlayers[index].transform.localPosition = position;
			index++;
		}
		// Stops every player that was just created, so nothing plays until the production starts
		// it.
		StopAllSsa();
	}

	private void InitializeItemUI()
	{
		// Records where the screen was entered from. The back and base-change buttons read this
		// flag.
		if (StaticGameVarbs.DetailToEvoEnhancedItemData() != null)
		{
			m_isTransitionFromItemList = false;
		}
		ItemData selectItem = StaticGameVarbs.SelectItem;
		GarbezaUIText titleText = null;
		if (!Utility.FindChildAndComponentNullCheck(m_goScalerGUI, "BaseEquipmentAll/TitleAll/Title", out titleText))
		{
			return;
		}
		GarbezaUIText nameText = null;
		if (!Utility.FindChildAndComponentNullCheck(m_goScalerGUI, "Equipment/NameAll/Name", out nameText))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck(m_goScalerGUI, "BaseEquipmentAll/LevelAll/LvBefore", out m_lvBeforeText))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck(m_goScalerGUI, "BaseEquipmentAll/LevelAll/LvAfter", out m_lvAfterText))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck(m_goScalerGUI, "BaseEquipmentAll/ItemExpUI", out m_expUI))
		{
			return;
		}
		ItemRarityUI rarity = null;
		if (!Utility.FindChildAndComponentNullCheck(m_goScalerGUI, "Equipment/NameAll/ItemRarityUI", out rarity))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck(m_goScalerGUI, "BaseEquipmentAll/WeaponStatusAll", out m_weaponStatusUI))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck(m_goScalerGUI, "BaseEquipmentAll/CostumeStatusAll", out m_costumeStatusUI))
		{
			return;
		}
		GameObject goShadowParent = null;
		if (!Utility.FindChildNullCheck(m_goScalerGUI.transform, "Equipment/3DObject/3DShadow", out goShadowParent))
		{
			return;
		}
		// Fills the title, name and rarity, then starts the model download for the item type. An
		// unknown type only logs an error, but the gold and exp texts are still set afterwards.
		switch (selectItem.Type)
		{
		default:
			Console.LogError(string.Format("Illegal type SelectItemData.Type"));
			break;
		case ItemType.Weapon:
		{
			WeaponData weapon = selectItem.Weapon;
			titleText.SystemID = "txt_reinforce_0001";
			nameText.Text = weapon.Name;
			rarity.SetRarity(weapon.Rarity, weapon.EvoRank);
			InitializeWeaponStatusUI();
			WeaponModelRegulation modelPoint = null;
			if (!Utility.FindChildAndComponentNullCheck(m_goScalerGUI, "Equipment/3DObject/WeaponAll", out modelPoint))
			{
				return;
			}
			// For a bow, the arrow bundle name comes from
			// ModelStaticData.GetChangeBowArrowPrefix(weapon.ModelId). Both values are downloaded
			// together and released once the models have been created.
			Dictionary<ModelBundleType, string> bundleDictionary = new Dictionary<ModelBundleType, string>();
			bundleDictionary.Add(ModelBundleType.MainModel, weapon.ModelId);
			if (weapon.WeaponType == WeaponType.Bow)
			{
				bundleDictionary.Add(ModelBundleType.AttachmentModel, ModelStaticData.GetChangeBowArrowPrefix(weapon.ModelId));
			}
			AssetBundleMgr.Download(Enumerable.ToArray(bundleDictionary.Values), delegate
			{
				// Places the main model on the base point for its model type and centers it. A bow
				// also gets the arrow model on the Arrow point.
				WeaponModelRegulation.ModelType type = WeaponModelRegulation.ConvertWeaponTypeToModelType(weapon.WeaponType);
				GameObject weaponModel = Creator.CreateWeapon(bundleDictionary[ModelBundleType.MainModel]);
				GarbezaUIUtility.SetChild(weaponModel, modelPoint.GetModelBasePoint(type));
				WeaponModelPositionAdjustment positionAdjustment = Utility.SetComponent<WeaponModelPositionAdjustment>(weaponModel);
				positionAdjustment.AdjustmentCenterPosition();
				if (type == WeaponModelRegulation.ModelType.Bow)
				{
					weaponModel = Creator.CreateWeapon(bundleDictionary[ModelBundleType.AttachmentModel]);
					GarbezaUIUtility.SetChild(weaponModel, modelPoint.GetModelBasePoint(WeaponModelRegulation.ModelType.Arrow));
					positionAdjustment = Utility.SetComponent<WeaponModelPositionAdjustment>(weaponModel);
					positionAdjustment.AdjustmentCenterPosition();
				}
				// Starts the idle spin on the weapon's regulation transform.
				m_rotateAngleY = 20f;
				m_rotateTarget = modelPoint.transform;
				ModelState = RoateModel;
				Toolbox.Get<AssetBundleManager>().Release(Enumerable.ToArray(bundleDictionary.Values));
			}, delegate
			{
				Console.LogError("Error Weapon Model Load");
			});
			break;
		}
		case ItemType.Costume:
		{
			CostumeData costume = selectItem.Costume;
			titleText.SystemID = "txt_reinforce_0002";
			nameText.Text = costume.Name;
			rarity.SetRarity(costume.Rarity, costume.EvoRank);
			InitializeCostumeStatusUI();
			GameObject goModelPoint = null;
			if (!Utility.FindChildNullCheck(m_goScalerGUI.transform, "Equipment/3DObject/3DCostume", out goModelPoint))
			{
				return;
			}
			string headId = Creator.GetEquipCharaId(selectItem);
			// The bundle list is the keys of the character bundle names plus the shadow bundle.
			// The same array is released after creation.
			Dictionary<string, int> characterBundleNames = Creator.GetCharacterBundleNames(headId, selectItem.ModelId, string.Empty, LoadAnimType.HomeIdleOnly, string.Empty, IdleAnimType.Ex);
			List<string> bundleList = new List<string>();
			bundleList.AddRange(characterBundleNames.Keys);
			bundleList.Add("shadow");
			bundleList.Add("shadow");
			AssetBundleMgr.Download(bundleList.ToArray(), delegate
			{
				ModelBean modelBean = Creator.CreateCharacterNonController(headId, selectItem.ModelId, string.Empty, IdleAnimType.Ex);
				GameObject body = modelBean.Body;
				GarbezaUIUtility.SetChild(body, goModelPoint);
				m_modelPlayer = new CharacterAnimationPlayer(modelBean);
				m_modelPlayer.Play(AnimationType.ExIdle);
				// Turns the costume model point to 180 degrees, the value CostumeFrontAngleY
				// names, before the idle spin starts.
				Vector3 eulerAngles = goModelPoint.transform.eulerAngles;
				eulerAngles.y = 180f;
				goModelPoint.transform.eulerAngles = eulerAngles;
				m_rotateAngleY = 20f;
				m_rotateTarget = goModelPoint.transform;
				ModelState = RoateModel;
				GameObject shadow = Creator.CreateShadow();
				GarbezaUIUtility.SetChild(shadow, goShadowParent);
				Toolbox.Get<AssetBundleManager>().Release(bundleList.ToArray());
			}, delegate
			{
				Console.LogError("Error Costume Model Load");
			});
			break;
		}
		}
		InitializeNecessaryGoldAndGetExp();
	}

	private void InitializeItemCommonStatusUI()
	{
		ItemData selectItem = StaticGameVarbs.SelectItem;
		ItemData enhancedItem = StaticGameVarbs.EnhancedItem;
		m_lvBeforeText.Text = string.Format(SystemText.GetText("txt_sys_0006"), selectItem.Level);
		// The before text takes its format from system text; the after text is the bare number.
		// Each turns to LEVEL_MAX_COLOR once its level reaches its own MaxLevel.
		if (selectItem.Level >= selectItem.MaxLevel)
		{
			m_lvBeforeText.TextColor = GameConst.LEVEL_MAX_COLOR;
		}
		m_lvAfterText.Text = string.Format("{0}", enhancedItem.Level);
		Utility.SetStatusTextColor(selectItem.Level, enhancedItem.Level, m_lvAfterText);
		if (enhancedItem.Level >= enhancedItem.MaxLevel)
		{
			m_lvAfterText.TextColor = GameConst.LEVEL_MAX_COLOR;
		}
		m_expUI.SetItemData(enhancedItem);
	}

	private void InitializeWeaponStatusUI()
	{
		InitializeItemCommonStatusUI();
		m_weaponStatusUI.Initialize();
		m_costumeStatusUI.gameObject.SetActive(false);
	}

	private void InitializeCostumeStatusUI()
	{
		InitializeItemCommonStatusUI();
		m_costumeStatusUI.Initialize();
		m_weaponStatusUI.gameObject.SetActive(false);
	}

	private void InitializeNecessaryGoldAndGetExp()
	{
		ItemData enhancedItem = StaticGameVarbs.EnhancedItem;
		GarbezaUIText goldText = null;
		TweenColor goldTween = null;
		if (!Utility.FindChildAndComponentNullCheck(m_goScalerGUI, "ListTextAll/NecessaryGoldAll/NecessaryGold_Num", out goldText) || !Utility.ComponentNullCheck(goldText.gameObject, out goldTween))
		{
			Console.LogError("The path has been changed");
			return;
		}
		// N0 adds group separators with no decimals; for example, 12345 shows as "12,345" under an
		// English culture. The tween plays only when the gold is below the cost, using the same
		// strict comparison as IsGoldLacking.
		goldText.Text = string.Format("{0:N0}", enhancedItem.EnhancementTotalCost);
		if (StaticGameVarbs.PlayerUserStatus.Gold < enhancedItem.EnhancementTotalCost)
		{
			goldTween.PlayForward();
		}
		GarbezaUIText expText = null;
		if (!Utility.FindChildAndComponentNullCheck(m_goScalerGUI, "ListTextAll/GetEXPAll/GetEXP_Num", out expText))
		{
			Console.LogError("The path has been changed");
		}
		else
		{
			expText.Text = string.Format("{0}", enhancedItem.ResultReinforceExp);
		}
	}

	private void SetState(StateType state)
	{
		// Every transition resets m_stateSec to 0 before the new delegate is chosen, including the
		// transitions that steps make from inside their own callbacks.
		m_state = state;
		m_stateSec = 0f;
		switch (m_state)
		{
		default:
			Console.LogError("Illegal state = " + m_state);
			break;
		case StateType.SelectMaterials:
		case StateType.RunLevelUpProduction:
		case StateType.CheckContinue:
			State = null;
			break;
		case StateType.BeginMaterialInhale:
			State = StateBeginMaterialInhale;
			break;
		case StateType.RunMaterialInhale:
			State = StateRunMaterialInhale;
			break;
		case StateType.BeginSuccessProduction:
			State = StateBeginSuccessProduction;
			break;
		case StateType.RunSuccessProduction:
			State = StateRunSuccessProduction;
			break;
		case StateType.WaitBeginLevelUpProduction:
			State = StateWaitBeginLevelUpProduction;
			break;
		case StateType.BeginLevelUpProduction:
			State = StateBeginLevelUpProduction;
			break;
		}
	}

	private void ClickReaction()
	{
		// Only the states from BeginMaterialInhale through WaitBeginLevelUpProduction accept a
		// skip. Clicks in the selection and level-up states are ignored.
		switch (m_state)
		{
		default:
			Console.LogError("Illegal state = " + m_state);
			break;
		case StateType.SelectMaterials:
		case StateType.BeginLevelUpProduction:
		case StateType.RunLevelUpProduction:
		case StateType.CheckContinue:
			break;
		case StateType.BeginMaterialInhale:
		case StateType.RunMaterialInhale:
		case StateType.BeginSuccessProduction:
		case StateType.RunSuccessProduction:
		case StateType.WaitBeginLevelUpProduction:
			m_isSkip = true;
			break;
		}
	}

	private void CheckReinforceButtonEnable()
	{
		if (IsReinforce())
		{
			m_reinforceButton.SetEnable(true, true);
		}
		else
		{
			m_reinforceButton.SetEnable(false, true);
		}
	}

	private bool IsReinforce()
	{
		// Reinforcing needs at least one selected material. A null list counts as none.
		return StaticGameVarbs.SelectMaterialItemList != null && StaticGameVarbs.SelectMaterialItemList.Count > 0;
	}

	private bool IsGoldLacking()
	{
		// Gold equal to the cost is enough.
		return StaticGameVarbs.PlayerUserStatus.Gold < StaticGameVarbs.EnhancedItem.EnhancementTotalCost;
	}

	/// <summary>
	/// Returns true only when the base is at or above its max level and the enhanced item has the
	/// same Grade as the base. An unknown type logs an error and returns false.
	/// </summary>
	private bool IsBaseLevelMaxAndNotGradeUp()
	{
		ItemData selectItem = StaticGameVarbs.SelectItem;
		switch (selectItem.Type)
		{
		default:
			Console.LogError("Illegal type StaticGameVarbs.SelectItemData.Type");
			return false;
		case ItemType.Costume:
			if (selectItem.Costume.Level < selectItem.Costume.MaxLevel)
			{
				return false;
			}
			break;
		case ItemType.Weapon:
			if (selectItem.Weapon.Level < selectItem.Weapon.MaxLevel)
			{
				return false;
			}
			break;
		}
		ItemData enhancedItem = StaticGameVarbs.EnhancedItem;
		return selectItem.Grade == enhancedItem.Grade;
	}

	private bool IsInMaterialHighRarity()
	{
		if (StaticGameVarbs.SelectMaterialItemList != null)
		{
			// Returns true at the first weapon or costume material whose rarity reaches
			// GameConst.MATERIAL_ITEM_HIGHRARITY. Other types log an error and are skipped.
			foreach (ItemData selectMaterialItem in StaticGameVarbs.SelectMaterialItemList)
			{
				switch (selectMaterialItem.Type)
				{
				default:
					Console.LogError("Illegal type StaticGameVarbs.SelectItemData.Type");
					break;
				case ItemType.Costume:
					if (selectMaterialItem.Costume.Rarity >= GameConst.MATERIAL_ITEM_HIGHRARITY)
					{
						return true;
					}
					break;
				case ItemType.Weapon:
					if (selectMaterialItem.Weapon.Rarity >= GameConst.MATERIAL_ITEM_HIGHRARITY)
					{
						return true;
					}
					break;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Opens a two-button dialog and returns true so the caller stops. Only the second button's
	/// action sets a close callback that continues to the rarity check and then the connect.
	/// </summary>
	private bool CheckBaseLevelMaxAndNotGradeUp()
	{
		if (IsBaseLevelMaxAndNotGradeUp())
		{
			MessageBoxManager.MsgData msgData = new MessageBoxManager.MsgData();
			msgData.TitleText = SystemText.GetText("txt_reinforce_0005");
			msgData.Text = SystemText.GetText("txt_reinforce_0007");
			msgData.BtnActs = new MessageBoxManager.BtnActData[2];
			msgData.BtnActs[0] = new MessageBoxManager.BtnActData();
			msgData.BtnActs[0].BtnName = SystemText.GetText("txt_sys_0008");
			msgData.BtnActs[0].SpriteName = GameConst.NO_BTN_NAME;
			msgData.BtnActs[0].Act = delegate
			{
				MessageBox.CloseCompetedCallback = delegate
				{
				};
			};
			msgData.BtnActs[1] = new MessageBoxManager.BtnActData();
			msgData.BtnActs[1].BtnName = SystemText.GetText("txt_sys_0007");
			msgData.BtnActs[1].Act = delegate
			{
				MessageBox.CloseCompetedCallback = delegate
				{
					if (!CheckInMaterialHighRarity())
					{
						ConnectReinforce();
					}
				};
			};
			msgData.BtnActs[1].SpriteName = GameConst.YES_BTN_NAME;
			MessageBox.SetActive(msgData, true, null);
			return true;
		}
		return false;
	}

	private bool CheckInMaterialHighRarity()
	{
		if (IsInMaterialHighRarity())
		{
			// Yes closes the window before connecting, and No only closes it. Returning true stops
			// the caller until the player chooses.
			m_rarityConfirm.YesButtonClickCallback = delegate
			{
				m_rarityConfirm.Close(delegate
				{
					ConnectReinforce();
				});
			};
			m_rarityConfirm.NoButtonClickCallback = delegate
			{
				m_rarityConfirm.Close(delegate
				{
				});
			};
			m_rarityConfirm.Open();
			return true;
		}
		return false;
	}

	private void ConnectReinforce()
	{
		// The event receiver stays off until FinishConnectReinforce turns it back on on failure.
		// On success, ContinueReinforce or a scene change follows.
		ScreenManager.SetEventReceiver(false);
		Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.EnhancementSend, string.Empty);
	}

	private void BackScene()
	{
		// After the fade, each selected material's MaterialId is reset to 0 and the list is
		// emptied. The base, enhanced and simulation data are cleared before the scene pops.
		ScreenMaskFade.DefaultRun(FadeType.LeftWave, delegate
		{
			StaticGameVarbs.ItListType = ItemListType.SelectBase;
			if (StaticGameVarbs.SelectMaterialItemList != null)
			{
				foreach (ItemData selectMaterialItem in StaticGameVarbs.SelectMaterialItemList)
				{
					selectMaterialItem.MaterialId = 0;
				}
				StaticGameVarbs.SelectMaterialItemList.Clear();
			}
			// Through the character detail path, ItemBundleNameList becomes null, or holds the
			// base's icon id with count 1 when that icon is not in IconCacheLoader.AllCacheDict.
			if (StaticGameVarbs.IsCharaDetailTransition)
			{
				StaticGameVarbs.ItemBundleNameList = null;
				if (!IconCacheLoader.AllCacheDict.ContainsKey(StaticGameVarbs.SelectItem.IconId))
				{
					StaticGameVarbs.ItemBundleNameList = new Dictionary<string, int>();
					StaticGameVarbs.ItemBundleNameList[StaticGameVarbs.SelectItem.IconId] = 1;
				}
			}
			StaticGameVarbs.SelectItem = null;
			StaticGameVarbs.EnhancedItem = null;
			StaticGameVarbs.EnhancementSimulation = null;
			Toolbox.Get<SceneManager>().PopScene();
		});
	}

	private void ContinueReinforce()
	{
		// The enhanced result becomes the new base. Its exp and cost are zeroed first, and a fresh
		// ItemData built from it becomes the next EnhancedItem.
		StaticGameVarbs.UpdateEnhancedCarryItems(StaticGameVarbs.SelectItem);
		ItemData itemData = StaticGameVarbs.EnhancedItem;
		itemData.ResultReinforceExp = 0;
		itemData.EnhancementTotalCost = 0;
		StaticGameVarbs.SelectItem = itemData;
		StaticGameVarbs.EnhancedItem = new ItemData(itemData);
		if (StaticGameVarbs.SelectMaterialItemList != null)
		{
			foreach (ItemData selectMaterialItem in StaticGameVarbs.SelectMaterialItemList)
			{
				selectMaterialItem.MaterialId = 0;
			}
			StaticGameVarbs.SelectMaterialItemList.Clear();
		}
		// Refreshes the button, the material window, the cost texts, the animations and the status
		// UI for the new base. Then it clears skip, hides the input and returns to
		// SelectMaterials.
		CheckReinforceButtonEnable();
		m_materialWindowUI.ReInitialize();
		InitializeNecessaryGoldAndGetExp();
		StopAllSsa();
		switch (itemData.Type)
		{
		case ItemType.Weapon:
			InitializeWeaponStatusUI();
			break;
		case ItemType.Costume:
			InitializeCostumeStatusUI();
			break;
		}
		m_isSkip = false;
		m_input.gameObject.SetActive(false);
		SetState(StateType.SelectMaterials);
	}

	private void TerminateItemList()
	{
		ScreenManager.RemoveObjectDestroy(GarbezaScreenManager.Layer.GUI, GameConst.ANCHOR_ITEMLIST);
		ScreenManager.RemoveObjectDestroy(GarbezaScreenManager.Layer.FrontGUI, GameConst.ANCHOR_ITEMLIST_FRONT);
		// Nulls the material list as well as destroying the item list anchors, because these paths
		// leave the screen for another scene.
		StaticGameVarbs.SelectMaterialItemList = null;
	}

	private void PlaySsaFinishedStop(GarbezaSsSpritePlayer player)
	{
		if (player == null)
		{
			Console.LogError("player null");
		}
		else
		{
			// The completion callback stops the same player, so it does not stay visible after its
			// single run.
			player.Play(false, delegate
			{
				player.Stop();
			});
		}
	}

	private void StopAllSsa()
	{
		// Relies on every array that InitializeSsa created, including a finish-player array that
		// may be empty.
		GarbezaSsSpritePlayer[] materialInhaleFinishAnimPlayers = m_materialInhaleFinishAnimPlayers;
		foreach (GarbezaSsSpritePlayer garbezaSsSpritePlayer in materialInhaleFinishAnimPlayers)
		{
			garbezaSsSpritePlayer.Stop();
		}
		m_lastMaterialInhaleFinishFrontAnimPlayer.Stop();
		m_lastMaterialInhaleFinishBackAnimPlayer.Stop();
		m_lastMaterialInhaleFinishBackLoopAnimPlayer.Stop();
		for (int i = 0; i < 3; i++)
		{
			m_successTextAnimPlayers[i].Stop();
			m_successEffectAnimPlayers[i].Stop();
		}
	}

	protected void PlaySe(string seId)
	{
		Toolbox.Get<SoundManager>().PlaySe(seId);
	}

	private void RoateModel()
	{
		if (!(m_rotateTarget == null))
		{
			Vector3 eulerAngles = m_rotateTarget.eulerAngles;
			// Example at 20 degrees per second and a delta time of 0.05: the Y angle goes from
			// 359.5 to 360.5, which wraps to 0.5.
			eulerAngles.y = (eulerAngles.y + m_rotateAngleY * Time.deltaTime) % 360f;
			m_rotateTarget.eulerAngles = eulerAngles;
		}
	}

	private void StateBeginMaterialInhale()
	{
		m_input.gameObject.SetActive(true);
		int finishCount = 0;
		// The callback fires once per material. Non-final materials play the next finish player,
		// unless skipping, and the closure's finishCount advances. The final one plays the front
		// and back players, moves the back player into its loop and enters BeginSuccessProduction.
		m_materialWindowUI.PlayAnimation(m_goScalerGUI, m_goMaterialInhalePoint.transform.localPosition, delegate(bool isAllFinish)
		{
			if (isAllFinish)
			{
				PlaySsaFinishedStop(m_lastMaterialInhaleFinishFrontAnimPlayer);
				m_lastMaterialInhaleFinishBackAnimPlayer.Play(false, delegate
				{
					m_lastMaterialInhaleFinishBackAnimPlayer.Stop();
					m_lastMaterialInhaleFinishBackLoopAnimPlayer.Play(true);
				});
				SetState(StateType.BeginSuccessProduction);
			}
			else if (!m_isSkip)
			{
				PlaySsaFinishedStop(m_materialInhaleFinishAnimPlayers[finishCount]);
				finishCount++;
			}
		});
		// Moves to RunMaterialInhale in the same frame, so this setup runs only once.
		SetState(StateType.RunMaterialInhale);
	}

	private void StateRunMaterialInhale()
	{
		m_stateSec += Time.deltaTime;
		if (m_isSkip)
		{
			m_materialWindowUI.SkipAnimation();
			// A skip makes the window animation jump ahead and pins the spin-up at full speed.
			m_stateSec = 0.5f;
		}
		// Example: at 0.25 seconds the rate is 0.5, and from 0.5 seconds on it stays at 1, the end
		// of the 20 to 480 curve.
		float rate = Mathf.Clamp01(m_stateSec / 0.5f);
		m_rotateAngleY = Utility.QuadraticCurve(20f, 480f, rate, 3f);
	}

	private void StateBeginSuccessProduction()
	{
		m_successLv = StaticGameVarbs.EnhancedItem.SuccessLv;
		// The effect player starts looping only after the text animation for the same level has
		// completed.
		m_successTextAnimPlayers[m_successLv].Play(false, delegate
		{
			m_successEffectAnimPlayers[m_successLv].Play(true);
		});
		float startAngleY = m_rotateTarget.localEulerAngles.y;
		float endAngleY = 0f;
		// A costume turns to 180 or 540, the next value ahead of its current angle, and a weapon
		// turns to 360. Example: a costume at 250 degrees gets 540 as its end angle.
		if (StaticGameVarbs.SelectItem.Type == ItemType.Costume)
		{
			if (startAngleY >= 180f)
			{
				endAngleY = 540f;
			}
			else
			{
				endAngleY = 180f;
			}
		}
		else
		{
			endAngleY = 360f;
		}
		// Reads m_stateSec, which StateRunSuccessProduction advances earlier in the same frame. At
		// 0.6 seconds it restores the idle spin and moves to WaitBeginLevelUpProduction.
		ModelState = delegate
		{
			Vector3 localEulerAngles = m_rotateTarget.localEulerAngles;
			float time = Mathf.Min(0.6f, m_stateSec);
			float t = Mathf.Clamp01(time / 0.6f);
			localEulerAngles.y = Utility.QuadraticCurveInv(startAngleY, endAngleY, t, 3f);
			Console.LogFormat("AngleY = {0}\nRate = {1}", localEulerAngles.y, t);
			m_rotateTarget.localEulerAngles = localEulerAngles;
			if (m_stateSec >= 0.6f)
			{
				m_rotateAngleY = 20f;
				ModelState = RoateModel;
				SetState(StateType.WaitBeginLevelUpProduction);
			}
		};
		// Seeds one frame of progress and evaluates the turn at once. The SetState below then
		// resets the timer to 0 for the running step.
		m_stateSec = Time.deltaTime;
		ModelState();
		PlaySe("Play_se_0102");
		SetState(StateType.RunSuccessProduction);
	}

	private void StateRunSuccessProduction()
	{
		if (m_isSkip)
		{
			// A skip jumps the timer to the end of the turn, so the next ModelState call completes
			// it, and puts the text animation on its last frame.
			m_stateSec = 0.6f;
			m_successTextAnimPlayers[m_successLv].SetFrame(m_successTextAnimPlayers[m_successLv].GetMaxFrame());
		}
		else
		{
			m_stateSec += Time.deltaTime;
		}
	}

	private void StateWaitBeginLevelUpProduction()
	{
		m_stateSec += Time.deltaTime;
		// Moves on after 1 second, or after 0.5 seconds once skip is set. The timer keeps counting
		// from its reset in SetState.
		if (m_isSkip)
		{
			if (m_stateSec >= 0.5f)
			{
				SetState(StateType.BeginLevelUpProduction);
			}
		}
		else if (m_stateSec >= 1f)
		{
			SetState(StateType.BeginLevelUpProduction);
		}
	}

	private void StateBeginLevelUpProduction()
	{
		GameObject goWindowPosition = null;
		if (!Utility.FindChildNullCheck(m_goScalerFront.transform, "WindowPosition", out goWindowPosition))
		{
			// If the anchor is missing, the state does not change and this step runs again next
			// frame.
			return;
		}
		ItemData selectItem = StaticGameVarbs.SelectItem;
		ReinforceResultBaseUI resultUI = null;
		switch (selectItem.Type)
		{
		default:
			Console.LogError(string.Format("Illegal type SelectItemData.Type"));
			State = null;
			return;
		case ItemType.Weapon:
			m_weaponResultUI = ReinforceWeaponResultUI.Create(goWindowPosition, "ReinforceWeaponResult");
			m_weaponResultUI.Initialize(selectItem, 0);
			resultUI = m_weaponResultUI;
			break;
		case ItemType.Costume:
			m_costumeResultUI = ReinforceCostumeResultUI.Create(goWindowPosition, "ReinforceCostumeResult");
			m_costumeResultUI.Initialize(selectItem, 0);
			resultUI = m_costumeResultUI;
			break;
		}
		resultUI.Explain.Text = string.Empty;
		// The left button goes to SceneEquipment when StaticGameVarbs.ChanceTime is null and to
		// SceneChanceTime otherwise. Both first update the carried items and terminate the item
		// list.
		if (StaticGameVarbs.ChanceTime == null)
		{
			resultUI.LeftButton.SystemID = "txt_reinforce_0008";
			resultUI.LeftButton.FinishCallback = delegate
			{
				StaticGameVarbs.UpdateEnhancedCarryItems(StaticGameVarbs.SelectItem);
				ScreenMaskFade.DefaultRun(FadeType.LeftWave, delegate
				{
					TerminateItemList();
					Toolbox.Get<SceneManager>().SetScene("SceneEquipment");
				});
			};
		}
		else
		{
			resultUI.LeftButton.SystemID = "txt_reinforce_0018";
			resultUI.LeftButton.FinishCallback = delegate
			{
				StaticGameVarbs.UpdateEnhancedCarryItems(StaticGameVarbs.SelectItem);
				ScreenMaskFade.DefaultRun(FadeType.LeftWave, delegate
				{
					TerminateItemList();
					Toolbox.Get<SceneManager>().SetScene("SceneChanceTime");
				});
			};
		}
		Utility.DisableMultipleInput(resultUI.LeftButton);
		resultUI.RightButton.SystemID = "txt_reinforce_0009";
		// The right button closes the window, destroys it and starts another reinforce round on
		// the same screen.
		resultUI.RightButton.FinishCallback = delegate
		{
			resultUI.Close(delegate
			{
				UnityEngine.Object.Destroy(resultUI.gameObject);
				ContinueReinforce();
			});
		};
		Utility.DisableMultipleInput(resultUI.RightButton);
		// The buttons stay disabled until the exp animation finishes inside the open callback, and
		// that callback moves the state to CheckContinue.
		resultUI.SetEnableButtons(false);
		resultUI.Open(delegate
		{
			resultUI.Explain.SystemID = "txt_reinforce_0011";
			resultUI.PlayAddExpAnimation(delegate
			{
				resultUI.SetEnableButtons(true);
				resultUI.Explain.SystemID = "txt_reinforce_0012";
				SetState(StateType.CheckContinue);
			});
		});
		// RunLevelUpProduction has no per-frame delegate, so only the result window's callbacks
		// move the screen on.
		SetState(StateType.RunLevelUpProduction);
	}
}
