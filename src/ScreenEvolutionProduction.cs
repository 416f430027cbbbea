/*
 * Plays an item evolution sequence and then offers the next step. On creation it builds 2D sprite
 * animations and one icon per consumed material. It queues asset bundles for the before and after
 * 3D models of a costume or weapon, and it starts a sound bank download. OnInitialize waits until
 * the bundles, the bank and both particle effects are ready. Each frame OnUpdate calls the
 * delegate held in State, which SetState swaps as the sequence moves through a timed run driven by
 * the nested Callback scheduler, then a wait, then a detail panel. Clicks skip the run or cut the
 * wait, and the panel's buttons leave for the equipment or reinforcement scene.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/**
 * 進化演出画面クラス 
 */
public class ScreenEvolutionProduction : GarbezaScreenBase
{
	/// <summary>
	/// Seconds after the run state starts at which each scheduled step fires, used as keys in
	/// m_productionCallback. List.Sort does not keep insertion order, so steps that share a key,
	/// such as the two at 0, have no fixed order between them.
	/// </summary>
	private const float   BeginInhaleItemSec                     = 0.033333335f;
	private const float   BeginModelEvolutionAnimSec             = 0f;
	private const float   BeginEvolutionEffectSec                = 0f;
	private const float   BeginSuccessTextSec                    = 2.2333333f;
	/// <summary>
	/// This step also ends the run through FinishRunEvolutionProduction. It has the largest key
	/// added, larger than the 1.6 s costume step, so after sorting it always fires last.
	/// </summary>
	private const float   BeginSuccessEffectSec                  = 2.6666667f;

	private const int     BeginEvolutionAnimationFrame           = 48;

	/// <summary>
	/// Downloaded in InitializeProduction and released in OnTerminate. OnInitialize stays false
	/// until the download callback sets m_isBankDownloadFinish.
	/// </summary>
	private const string  SoundBankName                          = "se_sys_home";
	/// <summary>
	/// Lengths of the wait state, counted from entering it: 2 s after a skip and 5 s otherwise.
	/// </summary>
	private const float   WaitSkipProductionEndSec               = 2f;
	private const float   WaitProductionEndSec                   = 5f;
	/// <summary>
	/// Degrees per second added to the model's y angle in RotateModel, scaled by TimeManager's Dt.
	/// </summary>
	private const float   RotateAngle                            = 45f;
	private const float   IconSize                               = 120f;

	static readonly private string  BgSsaFilePath                = "2D/SSAnim/AnimData/evl_bg_01_anime_ssa";
	static readonly private string  BgLoopSsaFilePath            = "2D/SSAnim/AnimData/gcy_bg_lp_anime_1_ssa";
	/// <summary>
	/// Chosen by material count minus three in InitializeProductionSSA. Three materials pick index
	/// 0 and seven pick index 4.
	/// </summary>
	static readonly private string[] EvolutionItemSsaFilePathList = {
																	 "2D/SSAnim/AnimData/evl_item_03_anime_ssa",
																	 "2D/SSAnim/AnimData/evl_item_04_anime_ssa",
																	 "2D/SSAnim/AnimData/evl_item_05_anime_ssa",
																	 "2D/SSAnim/AnimData/evl_item_06_anime_ssa",
																	 "2D/SSAnim/AnimData/evl_item_07_anime_ssa",
																	};
	static readonly private string  EvolutionSuccessSsaFilePath      = "2D/SSAnim/AnimData/evl_text_anime_ssa";
	static readonly private string  EvolutionSuccessLoopSsaFilePath  = "2D/SSAnim/AnimData/evl_text_ef_lp_anime_ssa";
	/// <summary>
	/// Bundle names for the evolution clips (costume, weapon, and bow), the root prefab that holds
	/// the locators, and the two effects.
	/// </summary>
	static readonly private string  CostumeEvolutionAnimBundleName = "evolution_costume";
	static readonly private string  WeaponEvolutionAnimBundleName  = "evolution_weapon";
	static readonly private string  BowEvolutionAnimBundleName     = "evolution_weapon_B";
	static readonly private string  ModelAnimRootBundleName        = "eff_8003_2";
	static readonly private string  EvolutionEffectBundleName      = "eff_8002_0";
	static readonly private string  SuccessEffectBundleName        = "eff_8004_0_l";
	/// <summary>
	/// Child paths under the instantiated root prefab where the before and after models are
	/// parented, so that the evolution clip moves them.
	/// </summary>
	static readonly private string  BaseModelAnimLocatorPath       = "anim/anim_locator/before";
	static readonly private string  EvolutionModelAnimLocatorPath  = "anim/anim_locator/after";

	// ステート
	private enum StateType
	{
		/// <summary>
		/// Set only through SetState. Both None and CheckContinue leave State null, so OnUpdate
		/// then does nothing.
		/// </summary>
		None = 0,
		BeginEvolutionProduction,
		RunEvolutionProduction,
		WaitProductionEnd,
		OpenEvolutionResult,
		CheckContinue,

		NumOfType,
	}

	/// <summary>
	/// Keys of m_bundleDictionary. Each key is added with Dictionary.Add, which throws on a
	/// duplicate, so each setup path must fill a key only once. The attachment keys are filled only
	/// for costumes and for bows.
	/// </summary>
	private enum BundleType
	{
		BaseModel = 0,
		BaseModelAttachment,
		EvolutionModel,
		EvolutionModelAttachment,
		EvolutionModelAnimation,
		ModelAnimationRoot,

		NumOfType,
	}

	// ステート管理			
	private System.Action					State
	{
		// The per-frame handler run by OnUpdate. A null value means idle.
		set;
		get;
	}

	// 親で取得すると初期化されていないためUIが動かない
	private GarbezaSystemText					SystemText
	{
		get
		{
			return Toolbox.Get<GarbezaSystemText>();
		}
	}

	/// <summary>
	/// Services are looked up in Toolbox on every access, not cached.
	/// </summary>
	private AssetBundleManager				AssetBundleMgr
	{
		get
		{
			return Toolbox.Get<AssetBundleManager>();
		}
	}

	private ModelCreator					Creator
	{
		get
		{
			return Toolbox.Get<ModelCreator>();
		}
	}

	/// <summary>
	/// The loader pulls prefabs, clips and effect objects out of bundles that have already been
	/// downloaded.
	/// </summary>
	private AssetBundleObjLoader			Loader
	{
		get
		{
			return Creator.GetAssetBundleLoader();
		}
	}

	private GarbezaSsSpritePlayer				m_bgAnimPlayer;

	private GarbezaSsSpritePlayer				m_bgLoopAnimPlayer;

	private GarbezaSsSpritePlayer				m_inhaleItemAnimPlayer;

	private GarbezaSsSpritePlayer				m_successTextAnimPlayer;

	private GarbezaSsSpritePlayer				m_successLoopAnimPlayer;

	/// <summary>
	/// One entry per evolution material, each pairing an icon with a sprite tracer. The inhale step
	/// shows them and hides them again.
	/// </summary>
	private List<EvolutionProductionTraceParts>	m_inhaleItemUIList = new List<EvolutionProductionTraceParts>();

	/// <summary>
	/// The parent of all 3D models. SetModelVisible hides the models by moving this object rather
	/// than by deactivating it.
	/// </summary>
	private GameObject						m_modelPoint;

	private ItemCostumeDetailUI				m_costumeUI;

	private ItemWeaponDetailUI				m_weaponUI;

	private WeaponModelRegulation			m_weaponModelParent;

	private GameObject						m_goCostumeModelParent;

	private ParticleController				m_evolutionEffectController;

	private ParticleController				m_successEffectController;

	private CharacterAnimationPlayer		m_baseModelPlayer;

	private CharacterAnimationPlayer		m_evolutionModelPlayer;

	private CharacterAnimationMonitor		m_animationMonitor;

	/// <summary>
	/// Controllers that play the evolution clip. There is one for the model root, plus one for the
	/// arrow root when the item is a bow.
	/// </summary>
	private List<AnimationController>		m_animationControllerList = new List<AnimationController>();

	/// <summary>
	/// Maps each BundleType to the bundle name read later by the 3D setup methods and by the clip
	/// Play call in the run.
	/// </summary>
	private Dictionary<BundleType, string>	m_bundleDictionary = new Dictionary<BundleType, string>();

	/// <summary>
	/// Every bundle name passed to AssetBundleMgr.Download. ReleaseBundle hands the same list back,
	/// so any bundle downloaded here must be in it.
	/// </summary>
	private List<string>						m_loadBundleList = new List<string>();

	/// <summary>
	/// Set by both the success and the failure download callbacks, and by the early failure path in
	/// InitializeProduction, so OnInitialize is not held on bundles.
	/// </summary>
	private bool							m_isBundleLoadFinish;

	/// <summary>
	/// The timed step list for the run state. StateBeginEvolutionProduction fills it, and
	/// StateRunEvolutionProduction advances it.
	/// </summary>
	private Callback						m_productionCallback = new Callback();

	/// <summary>
	/// Count of particle effects whose InitializedCallback has not fired yet. InitializeEffect adds
	/// one per effect and each callback removes one. OnInitialize waits for zero.
	/// </summary>
	private int								m_effectNonInitilaizeCount;

	private InputPartsUI					m_input;

	/// <summary>
	/// Set by a click during the run. Once set, it also selects the cleanup in
	/// FinishRunEvolutionProduction and the shorter wait in StateWaitProductionEnd.
	/// </summary>
	private bool							m_isSkip;

	private StateType						m_state;

	private float							m_stateSec;					// ステートの開始から経過した時間

	/// <summary>
	/// While true, the run and wait states call RotateModel each frame. It is set when the clip
	/// ends on the weapon path, or when the monitored evolution animation ends on the costume path.
	/// </summary>
	private bool							m_isModelRotate;

	private bool							m_isBankDownloadFinish;

	/**
	 * 生成処理
	 */
	protected override void	OnCreate()
	{
		// Setup starts here so that the bundle and bank downloads run while OnInitialize polls the
		// readiness flags.
		InitializeProduction();
	}

	/**
	 * 初期化処理
	 */
	protected override bool	OnInitialize()
	{
		// Returns false while any of the three readiness conditions is still open.
		if ( m_isBundleLoadFinish == false )
		{
			return false;
		}
	
		if ( m_isBankDownloadFinish == false )
		{
			return false;
		}

		if ( m_effectNonInitilaizeCount > 0 )
		{
			return false;
		}

		// Models stay out of view until the model step of the run calls SetModelVisible(true).
		SetModelVisible(false);

		ScreenMaskFade.FadeResume(FadeType.NoneSelected);

		return true;
	}

	/**
     * 開始処理
     */
    protected override bool	OnStart()
	{
		// Start is held back while ScreenMaskFade reports a fade in progress.
		if ( ScreenMaskFade.IsFading() == true )
		{
			return false;
		}

		return true;
	}

	/**
     * 更新処理
     */
    protected override void	OnUpdate()
	{
		// State is null when idle, after CheckContinue, or after a setup failure reset the state
		// to None.
		if ( State != null )
		{
			State();
		}
	}

	/**
     * 終了処理
     */
    protected override bool	OnStop()
	{
		return true;
	}

	/**
     * 破棄処理
     */
    protected override bool	OnTerminate()
	{
		// Releases the bundles and the sound bank that were downloaded during creation.
		ReleaseBundle();

		Toolbox.Get<SoundManager>().ReleaseBank(SoundBankName);

		return true;
	}

	// 合成演出生成処理
	private void	InitializeProduction()
	{
		// The state is set before setup so that a failure below can reset it to None. Otherwise
		// StateBeginEvolutionProduction runs on the first update.
		SetState(StateType.BeginEvolutionProduction);

		// Because of the ||, the 3D setup runs only if the SSA setup succeeded. On either failure
		// the state is cleared, the bundle flag is set, and the bank download below is not
		// started.
		if ( InitializeProductionSSA() == false ||
			 InitializeProduction3DAnimation() == false )
		{
			m_isBundleLoadFinish = true;

			SetState(StateType.None);

			return;
		}

		// The completion callback sets the flag that OnInitialize waits for.
		Toolbox.Get<SoundManager>().DownloadBank(SoundBankName, () =>
		{
			m_isBankDownloadFinish = true;
		});
	}

	// 演出SSAのUIの生成処理
	private bool	InitializeProductionSSA()
	{
		// The FrontGUI panel holds the material animation, the success texts and the click input.
		// The background animations go on the GUI panel further down.
		GameObject	moneyMain = ScreenManager.GetPanel(GarbezaScreenManager.Layer.FrontGUI);
		GameObject	anchorEvolution;

		if ( Utility.FindChildNullCheck(moneyMain.transform, "AnchorEvolutionFront/" + GameConst.FILE_DEF_PATH, out anchorEvolution) == false )
		{
			Console.LogError("The path has been changed", true);

			return false;
		}

		GameObject	fileDefPoint;
		GameObject	itemIconRoot;

		if ( Utility.FindChildNullCheck(anchorEvolution.transform, "SsaxPoint", out fileDefPoint) == false ||
			 Utility.FindChildNullCheck(anchorEvolution.transform, "ItemIconRoot", out itemIconRoot) == false )
		{
			Console.LogError("The path has been changed", true);

			return false;
		}

		// 排出される消費素材のアイコンを生成する
		Dictionary<string, int>	conditionDic	= StaticGameVarbs.SelectItem.EvoCondition;
		// Material ids taken from the selected item's EvoCondition. Their count chooses the
		// animation file and the number of tracers.
		List<string>	conditionKeyList	= new List<string>(conditionDic.Keys);
		// Despite its name, this is the material count, not an index.
		int				keyIndex			= conditionKeyList.Count;
		string			ssaFilePath			= string.Empty;

		// 演出SSAの吸出し素材インデックスを条件数から割り出す
		switch ( keyIndex )
		{
		// Only counts 3 through 7 have a matching animation file. Any other count logs an error
		// and fails the setup.
		case 3:
			ssaFilePath	= EvolutionItemSsaFilePathList[0];
			break;
		case 4:
			ssaFilePath	= EvolutionItemSsaFilePathList[1];
			break;
		case 5:
			ssaFilePath	= EvolutionItemSsaFilePathList[2];
			break;
		case 6:
			ssaFilePath	= EvolutionItemSsaFilePathList[3];
			break;
		case 7:
			ssaFilePath	= EvolutionItemSsaFilePathList[4];
			break;
		default:
			Console.LogError("Illegal value StaticGameVarbs.SelectItem.EvoCondition = " + keyIndex, true);

			return false;
		}

		Console.Log("SSAX File = " + ssaFilePath, true);

		m_inhaleItemAnimPlayer	= GarbezaSsSpritePlayer.Create(ssaFilePath, fileDefPoint);

		// For i = 0 the tracer name is "tracer_01". With five materials the tracers run from
		// tracer_01 to tracer_05, each bound to the icon for conditionKeyList[i].
		for ( int i = 0; i < keyIndex; i++ )
		{
			// Each tracer and each parts component is added to the same player GameObject, so that
			// object carries one of each per material.
			GarbezaSsSpriteTracer	inhaleItemTracer	= m_inhaleItemAnimPlayer.gameObject.AddComponent<GarbezaSsSpriteTracer>();
			string				tracerName			= string.Format("tracer_{0:D2}", i + 1);

			inhaleItemTracer.SetSprite(m_inhaleItemAnimPlayer.Sprite, tracerName);

			EvolutionItemIconUI	itemIconUI		= EvolutionItemIconUI.CreateUI(itemIconRoot, BaseIconUI.ICON_TYPE.M);
			EvoMaterialData		evoMaterialData	= EvoMaterialsMaster.GetEvoMaterialData(conditionKeyList[i]);

			itemIconUI.SetEvolutuionItemData(evoMaterialData);
			// The frame is hidden and the collider is turned off, so the icons take no clicks away
			// from m_input.
			itemIconUI.SetFrameVisible(false);
			itemIconUI.InputUI.IsColliderEnable	= false;

			EvolutionProductionTraceParts	EvolutionProductionTraceParts	= m_inhaleItemAnimPlayer.gameObject.AddComponent<EvolutionProductionTraceParts>();

			EvolutionProductionTraceParts.Set(itemIconUI, inhaleItemTracer);

			// The icons stay hidden until the BeginInhaleItemSec step shows them.
			EvolutionProductionTraceParts.SetVisible(false);

			m_inhaleItemUIList.Add(EvolutionProductionTraceParts);
		}

		m_inhaleItemAnimPlayer.UIParts.IsSpecialRenderQueue	= true;
		m_inhaleItemAnimPlayer.UIParts.SpecialRenderQueue	= -1;

		// 演出SSAの停止
		m_inhaleItemAnimPlayer.Stop();

// 成功SSAの生成
		m_successTextAnimPlayer					= GarbezaSsSpritePlayer.Create(EvolutionSuccessSsaFilePath, fileDefPoint);

		// 成功SSAの停止
		m_successTextAnimPlayer.Stop();

// 成功ループSSAの生成
		m_successLoopAnimPlayer					= GarbezaSsSpritePlayer.Create(EvolutionSuccessLoopSsaFilePath, fileDefPoint);

		// 成功ループSSAの停止
		m_successLoopAnimPlayer.Stop();

		// If the input parts are not found, setup fails without logging an error.
		if ( Utility.FindChildAndComponentNullCheck<InputPartsUI>(anchorEvolution, "InputParts", out m_input) == false )
		{
			return false;
		}

		// ClickReaction decides what the click does from the current m_state.
		m_input.ClickCallback = (InputPartsUI inputParts) => 
		{
			ClickReaction();
		};

// 背景SSAの生成
		GameObject	moneyLarge = ScreenManager.GetPanel(GarbezaScreenManager.Layer.GUI);
		GameObject	layerBgPoint;

		if ( Utility.FindChildNullCheck(moneyLarge.transform, "AnchorEvolutionProduction/" + GameConst.FILE_DEF_PATH + "/SsaBgPoint", out layerBgPoint) == false )
		{
			return false;
		}

		m_bgAnimPlayer					= GarbezaSsSpritePlayer.Create(BgSsaFilePath, layerBgPoint);

		// 演出SSAの設定
		m_bgAnimPlayer.UIParts.IsSpecialRenderQueue	= true;
		// The render queue is the negated local z of the background point, truncated. For example,
		// a z of 10.7 gives -10.
		m_bgAnimPlayer.UIParts.SpecialRenderQueue	= -(int)layerBgPoint.transform.localPosition.z;

		// 演出SSAの停止
		m_bgAnimPlayer.Stop();

// 背景ループSSAの生成
		m_bgLoopAnimPlayer				= GarbezaSsSpritePlayer.Create(BgLoopSsaFilePath, layerBgPoint);

		// 演出SSAの設定
		m_bgLoopAnimPlayer.UIParts.IsSpecialRenderQueue	= true;
		m_bgLoopAnimPlayer.UIParts.SpecialRenderQueue	= -(int)layerBgPoint.transform.localPosition.z;

		// 演出SSAの停止
		m_bgLoopAnimPlayer.Stop();

		return true;
	}
	
	// 演出3DAnimationを生成する
	private bool	InitializeProduction3DAnimation()
	{
		GameObject	scene3DMain = ScreenManager.GetPanel(GarbezaScreenManager.Layer.GUI);
		GameObject	anchorEvolutionProduction;

		if ( Utility.FindChildNullCheck(scene3DMain.transform, "AnchorEvolutionProduction/" + GameConst.FILE_DEF_PATH, out anchorEvolutionProduction) == false ||
			 Utility.FindChildNullCheck(anchorEvolutionProduction.transform, "ModelPoint", out m_modelPoint) == false )
		{
			Console.LogError("The path has been changed", true);

			return false;
		}

		// Chosen by item type, but it runs only inside the download callback, because it reads
		// objects out of the bundles.
		System.Func<bool>	initializeAction = null;

		switch ( StaticGameVarbs.SelectItem.Type )
		{
		case ItemType.Costume:
			// コスチュームを操作対象にする

			if ( Utility.FindChildNullCheck(m_modelPoint.transform, "3DCostume", out m_goCostumeModelParent) == false )
			{
				Console.LogError("The path has been changed", true);

				return false;
			}

			// ロード対象Bundleの設定
			AddBudleListCostumeModelBundle(StaticGameVarbs.SelectItem, true);
			AddBudleListCostumeModelBundle(StaticGameVarbs.EvolutionItem, false);

			m_loadBundleList.Add(CostumeEvolutionAnimBundleName);
			m_bundleDictionary.Add(BundleType.EvolutionModelAnimation, CostumeEvolutionAnimBundleName);

			initializeAction	= InitializeCostume3DAnimation;

			break;
		case ItemType.Weapon:
			// 武器を操作対象にする

			if ( Utility.FindChildAndComponentNullCheck<WeaponModelRegulation>(m_modelPoint, "WeaponAll", out m_weaponModelParent) == false )
			{
				Console.LogError("The path has been changed", true);

				return false;
			}

			// ロード対象Bundleの設定
			AddBudleListWeaponModelBundle(StaticGameVarbs.SelectItem.Weapon, true);
			AddBudleListWeaponModelBundle(StaticGameVarbs.EvolutionItem.Weapon, false);

			// Bows use their own clip bundle, and every other listed weapon type shares one. An
			// unknown type logs an error and leaves the name empty, and that empty name is still
			// queued and keyed.
			string	clipBundleName = string.Empty;

			switch ( StaticGameVarbs.SelectItem.Weapon.WeaponType )
			{
			case WeaponType.Bow:
				clipBundleName	= BowEvolutionAnimBundleName;
				break;
			case WeaponType.None:
			case WeaponType.Sword:
			case WeaponType.Gun:
			case WeaponType.Hammer:
			case WeaponType.Lance:
			case WeaponType.Wand:
				clipBundleName	= WeaponEvolutionAnimBundleName;
				break;
			default:
				Console.LogError("Illegal WeaponType = " + StaticGameVarbs.SelectItem.Weapon.WeaponType, true);
				break;
			}
				
			m_loadBundleList.Add(clipBundleName);
			m_bundleDictionary.Add(BundleType.EvolutionModelAnimation, clipBundleName);

			initializeAction	= InitializeWeapon3DAnimation;

			break;
		default:
			Console.LogError("Error SelectItem Type", true);

			return false;
		}

	// 共有Bundle
		m_loadBundleList.Add(ModelAnimRootBundleName);
		m_bundleDictionary.Add(BundleType.ModelAnimationRoot, ModelAnimRootBundleName);

		m_loadBundleList.Add(EvolutionEffectBundleName);

		m_loadBundleList.Add(SuccessEffectBundleName);

		m_loadBundleList.Add("eff_tex");

		// The failure callback logs, drops the state to None and sets m_isBundleLoadFinish, so
		// OnInitialize can still complete.
		AssetBundleMgr.Download(m_loadBundleList.ToArray(), (AssetBundle[] bundles) =>
		{
			if ( initializeAction != null && initializeAction() == false )
			{
				SetState(StateType.None);
			}

			if ( InitializeEffect() == false )
			{
				SetState(StateType.None);
			}

			m_isBundleLoadFinish	= true;
		}, () =>
		{
			Console.LogError("Bundles Load Miss", true);

			SetState(StateType.None);

			m_isBundleLoadFinish	= true;
		});

		return true;
	}

	// コスチュームの演出3DAnimationを生成する
	private bool	InitializeCostume3DAnimation()
	{
		// The root prefab is instantiated as "ModelRoot" under the costume parent. Its locators
		// hold the two models, and its AnimationController plays the clip.
		GameObject	modelAnimRoot = Loader.LoadBundleObject(m_bundleDictionary[BundleType.ModelAnimationRoot]) as GameObject;

		if ( modelAnimRoot == null )
		{
			Console.LogError("Not Load Bunlde = " + m_bundleDictionary[BundleType.ModelAnimationRoot], true);

			return false;
		}

		GameObject	rootModel			= GarbezaUIUtility.CreateGameObject("ModelRoot", m_goCostumeModelParent, modelAnimRoot);

		if ( rootModel == null )
		{
			return false;
		}

		Utility.SetActiveAllChieldren(rootModel, true);

		// アニメーションコントローラーのコンポーネント
		AnimationController animationController = Utility.SetComponent<AnimationController>(rootModel);

		m_animationControllerList.Add(animationController);

		// 変身前の進化素材とアニメーションをLocatorに当てる
		GameObject	beforeLocator;

		if ( Utility.FindChildNullCheck(rootModel.transform, BaseModelAnimLocatorPath, out beforeLocator) == false )
		{
			return false;
		}

		// The before model is built from the attachment and model names that
		// AddBudleListCostumeModelBundle stored, using evolution idle animations.
		ModelBean	baseModelBean		= Creator.CreateCharacterNonController(
													m_bundleDictionary[BundleType.BaseModelAttachment],
													m_bundleDictionary[BundleType.BaseModel],
													string.Empty,
													IdleAnimType.Evolution);

		GameObject	body				= baseModelBean.Body;

		GarbezaUIUtility.SetChild(body, beforeLocator);

		// Both models idle in ExIdle until the 1.6 s run step switches them to Evolution.
		m_baseModelPlayer				= new CharacterAnimationPlayer(baseModelBean);

		m_baseModelPlayer.Play(AnimationType.ExIdle);

		// 変身後の進化素材とアニメーションをLocatorに当てる
		GameObject	afterLocator;

		if ( Utility.FindChildNullCheck(rootModel.transform, EvolutionModelAnimLocatorPath, out afterLocator) == false )
		{
			return false;
		}

		ModelBean	evolutionModelBean	= Creator.CreateCharacterNonController(
															m_bundleDictionary[BundleType.EvolutionModelAttachment],
															m_bundleDictionary[BundleType.EvolutionModel],
															string.Empty,
															IdleAnimType.Evolution);
		GameObject	modelBody			= evolutionModelBean.Body;

		GarbezaUIUtility.SetChild(modelBody, afterLocator);

		m_evolutionModelPlayer				= new CharacterAnimationPlayer(evolutionModelBean);

		m_evolutionModelPlayer.Play(AnimationType.ExIdle);

		// The monitor is attached to this screen's object. A non-null m_evolutionModelPlayer marks
		// the costume path in StateBeginEvolutionProduction, while the weapon path leaves it null.
		m_animationMonitor						= Utility.SetComponent<CharacterAnimationMonitor>(gameObject);

		// 演出アニメーションの設定
		foreach ( AnimationController controller in m_animationControllerList )
		{
			// The costume path has a single controller, so this clip load runs once.
			AnimationClip	animationClip = Loader.LoadBundle<AnimationClip>(CostumeEvolutionAnimBundleName);

			if ( animationClip != null )
			{
				controller.AddClip(animationClip);
			}
			else
			{
				Console.LogError("Not Load AnimationClip = " + CostumeEvolutionAnimBundleName, true);

				return false;
			}
		}

		return true;
	}

	// 武器の演出3DAnimationを生成する
	private bool	InitializeWeapon3DAnimation()
	{
		GameObject	modelAnimRoot = Loader.LoadBundleObject(m_bundleDictionary[BundleType.ModelAnimationRoot]) as GameObject;

		if ( modelAnimRoot == null )
		{
			Console.LogError("Not Load Bunlde = " + m_bundleDictionary[BundleType.ModelAnimationRoot], true);

			return false;
		}

		WeaponType						weaponType	= StaticGameVarbs.SelectItem.Weapon.WeaponType;
		// The root prefab goes under the weapon parent's base point for this weapon's model type.
		WeaponModelRegulation.ModelType	modelType	= WeaponModelRegulation.ConvertWeaponTypeToModelType(weaponType);
		GameObject						rootModel	= GarbezaUIUtility.CreateGameObject("ModelRoot", m_weaponModelParent.GetModelBasePoint(modelType), modelAnimRoot);

		if ( rootModel == null )
		{
			return false;
		}

		// アニメーションコントローラーのコンポーネント
		AnimationController animationController = Utility.SetComponent<AnimationController>(rootModel);

		m_animationControllerList.Add(animationController);

		// 変身前の武器Modelをモデル構築
		GameObject	beforeLocator;

		if ( Utility.FindChildNullCheck(rootModel.transform, BaseModelAnimLocatorPath, out beforeLocator) == false )
		{
			return false;
		}

		// The before and after weapons use the BaseModel and EvolutionModel names that
		// AddBudleListWeaponModelBundle stored.
		GameObject						baseWeapon	= Creator.CreateWeapon(m_bundleDictionary[BundleType.BaseModel]);

		GarbezaUIUtility.SetChild(baseWeapon, beforeLocator);

		// Each weapon gets a position adjuster and is recentred on its locator.
		WeaponModelPositionAdjustment	adjust		= Utility.SetComponent<WeaponModelPositionAdjustment>(baseWeapon);

		// Prefab設置のオフセットを解除する
		adjust.AdjustmentCenterPosition();

		// 変身後の武器Modelをモデル構築
		GameObject	afterLocator;

		if ( Utility.FindChildNullCheck(rootModel.transform, EvolutionModelAnimLocatorPath, out afterLocator) == false )
		{
			return false;
		}

		GameObject		evolutionWeapon	= Creator.CreateWeapon(m_bundleDictionary[BundleType.EvolutionModel]);

		GarbezaUIUtility.SetChild(evolutionWeapon, afterLocator);

		adjust	= Utility.SetComponent<WeaponModelPositionAdjustment>(evolutionWeapon);

		// Prefab設置のオフセットを解除する
		adjust.AdjustmentCenterPosition();

		// 弓の場合は矢モデルは別で構築する
		if ( weaponType == WeaponType.Bow )
		{
			WeaponModelRegulation.ModelType	arrowModelType	= WeaponModelRegulation.ModelType.Arrow;
			GameObject						arrowModel		= GarbezaUIUtility.CreateGameObject("ModelAttachmentRoot", m_weaponModelParent.GetModelBasePoint(arrowModelType), modelAnimRoot);

			if ( arrowModel == null )
			{
				return false;
			}

			// アニメーションコントローラーのコンポーネント
			AnimationController attachmentAnimationController	= Utility.SetComponent<AnimationController>(arrowModel);

			m_animationControllerList.Add(attachmentAnimationController);

			// 変身前の武器ModelをLocatorにBind
			GameObject	attachmentBeforeLocator;

			if ( Utility.FindChildNullCheck(arrowModel.transform, BaseModelAnimLocatorPath, out attachmentBeforeLocator) == false )
			{
				return false;
			}

			GameObject	baseAttachmentWeapon	= Creator.CreateWeapon(m_bundleDictionary[BundleType.BaseModelAttachment]);

			GarbezaUIUtility.SetChild(baseAttachmentWeapon, attachmentBeforeLocator);

			adjust = Utility.SetComponent<WeaponModelPositionAdjustment>(baseAttachmentWeapon);

			// Prefab設置のオフセットを解除する
			adjust.AdjustmentCenterPosition();

			// 変身後の武器ModelをLocatorにBind
			GameObject	attachmentAfterLocator;

			if ( Utility.FindChildNullCheck(arrowModel.transform, EvolutionModelAnimLocatorPath, out attachmentAfterLocator) == false )
			{
				return false;
			}

			GameObject	evolutionAttachmentWeapon = Creator.CreateWeapon(m_bundleDictionary[BundleType.EvolutionModelAttachment]);

			GarbezaUIUtility.SetChild(evolutionAttachmentWeapon, attachmentAfterLocator);

			adjust	= Utility.SetComponent<WeaponModelPositionAdjustment>(evolutionAttachmentWeapon);

			// Prefab設置のオフセットを解除する
			adjust.AdjustmentCenterPosition();
		}

		// 演出アニメーションの設定
		foreach ( AnimationController controller in m_animationControllerList )
		{
			// For a bow this loop runs twice and adds the same clip to both controllers. A missing
			// clip fails the setup after the models have been built.
			AnimationClip	animationClip = Loader.LoadBundleObject(m_bundleDictionary[BundleType.EvolutionModelAnimation]) as AnimationClip;

			if ( animationClip != null )
			{
				controller.AddClip(animationClip);
			}
			else
			{
				Console.LogError("Not Load AnimationClip = " + m_bundleDictionary[BundleType.EvolutionModelAnimation], true);

				return false;
			}
		}

		return true;
	}

	// 演出用エフェクトを生成する
	private bool	InitializeEffect()
	{
		GameObject	moneyLarge = ScreenManager.GetPanel(GarbezaScreenManager.Layer.GUI);
		GameObject	anchorEvolutionProduction;
		GameObject	effectPoint;

		if ( Utility.FindChildNullCheck(moneyLarge.transform, "AnchorEvolutionProduction/" + GameConst.FILE_DEF_PATH, out anchorEvolutionProduction) == false ||
			 Utility.FindChildNullCheck(anchorEvolutionProduction.transform, "EffectPoint", out effectPoint) == false )
		{
			Console.LogError("The path has been changed", true);

			return false;
		}

		// 進化のエフェクト生成
		string		effectName			= EvolutionEffectBundleName;
		// Each effect is instantiated and given a ParticleController whose InitializedCallback
		// stops it, sets its sorting order and counts it as ready.
		GameObject	evolutionEffectModel = Creator.CreateEffect(effectName, Loader.LoadBundleObject(effectName) as GameObject);

		if ( evolutionEffectModel == null )
		{
			Console.LogError("Not Load Bundle = " + effectName, true);

			return false;
		}

		m_evolutionEffectController				= Utility.SetComponent<ParticleController>(evolutionEffectModel);
		m_evolutionEffectController.InitializedCallback	= () =>
		{
			m_evolutionEffectController.Stop();

			ParticleSortingLayer	sortingLayer	= Utility.SetComponent<ParticleSortingLayer>(m_evolutionEffectController.gameObject);

			// The evolution effect gets order 1 and the success effect gets order 0.
			sortingLayer.SetOrderInLayer(1);

			m_effectNonInitilaizeCount--;
		};

		// The counter goes up only after the callback is assigned. OnInitialize completes only
		// after both effects have reported in.
		m_effectNonInitilaizeCount++;

		GarbezaUIUtility.SetChild(evolutionEffectModel, effectPoint);

		// 成功時の演出エフェクト生成
		string		effectSuccessName		= SuccessEffectBundleName;
		GameObject	successEffectModel		= Creator.CreateEffect(effectSuccessName, Loader.LoadBundleObject(effectSuccessName) as GameObject);

		if ( successEffectModel == null )
		{
			Console.LogError("Not Load Bundle = " + effectSuccessName, true);

			return false;
		}

		m_successEffectController				= Utility.SetComponent<ParticleController>(successEffectModel);
		m_successEffectController.InitializedCallback	= () =>
		{
			m_successEffectController.Stop();

			ParticleSortingLayer sortingLayer	= Utility.SetComponent<ParticleSortingLayer>(m_successEffectController.gameObject);

			sortingLayer.SetOrderInLayer(0);

			m_effectNonInitilaizeCount--;
		};

		m_effectNonInitilaizeCount++;

		GarbezaUIUtility.SetChild(successEffectModel, effectPoint);

		return true;
	}

	// 着せ替えモデルBundle名のロード対象設定
 //     <param name="isBase">true:演出前 false:演出後</param>
	private void	AddBudleListCostumeModelBundle(ItemData itemData, bool isBase)
	{
		// isBase chooses between the before keys and the after keys. The model key takes
		// itemData.ModelId and the attachment key takes the equip chara id. Only the names from
		// GetCharacterBundleNames are queued for download.
		BundleType		weaponBundleType	= isBase ? BundleType.BaseModel : BundleType.EvolutionModel;
		BundleType		attachmentBundleType= isBase ? BundleType.BaseModelAttachment : BundleType.EvolutionModelAttachment;
		string			attachmentBundleName= Creator.GetEquipCharaId(itemData);
		Dictionary<string, int>	bndlDic		= Creator.GetCharacterBundleNames(attachmentBundleName, itemData.ModelId, string.Empty, LoadAnimType.Evolution, string.Empty, IdleAnimType.None);

		m_bundleDictionary.Add(weaponBundleType, itemData.ModelId);
		m_bundleDictionary.Add(attachmentBundleType, attachmentBundleName);
		m_loadBundleList.AddRange(bndlDic.Keys);
	}

	// 武器モデルBundle名のロード対象設定
 //     <param name="isBase">true:演出前 false:演出後</param>
	private void	AddBudleListWeaponModelBundle(WeaponData weaponData, bool isBase)
	{
		BundleType		weaponBundleType	= isBase ? BundleType.BaseModel : BundleType.EvolutionModel;

		// The weapon's ModelId is both keyed and queued. Only bows also add an arrow bundle,
		// derived from the model id, under the attachment key. InitializeWeapon3DAnimation reads
		// that key only for bows.
		m_bundleDictionary.Add(weaponBundleType, weaponData.ModelId);
		m_loadBundleList.Add(weaponData.ModelId);

		if ( weaponData.WeaponType == WeaponType.Bow )
		{
			BundleType	attachmentBundleType	= isBase ? BundleType.BaseModelAttachment : BundleType.EvolutionModelAttachment;
			string		attachmentBundleName	= ModelStaticData.GetChangeBowArrowPrefix(weaponData.ModelId);

			m_bundleDictionary.Add(attachmentBundleType, attachmentBundleName);
			m_loadBundleList.Add(attachmentBundleName);
		}
	}

	// 3Dモデルを表示するか
	private void	SetModelVisible(bool isVisible)
	{
		if ( isVisible )
		{
			m_modelPoint.transform.localPosition = Vector3.zero;
		}
		else
		{
			// Hiding moves the model point 2000 units up in local space instead of deactivating
			// it.
			m_modelPoint.transform.localPosition = new Vector3(0f, 2000f, 0f);
		}
	}

	// モデルの回転を行う
	private void	RotateModel()
	{
		// A weapon turns the whole WeaponModelRegulation object, so a bow and its arrow root
		// rotate together.
		GameObject	modelRoot	= null;

		switch ( StaticGameVarbs.SelectItem.Type )
		{
		case ItemType.Costume:
			if ( m_goCostumeModelParent != null )
			{
				modelRoot	= m_goCostumeModelParent;
			}
			break;
		case ItemType.Weapon:
			if ( m_weaponModelParent != null )
			{
				// 武器は弓のアロー対策で親モデルを対象にする
				modelRoot	= m_weaponModelParent.gameObject;
			}
			break;
		default:
			Console.LogError("Error SelectItem Type", true);
			break;
		}

		if ( modelRoot != null )
		{
			Vector3 angles = modelRoot.transform.localEulerAngles;

			// For example, a Dt of 0.016 adds 0.72 degrees on that frame.
			angles.y	+= Toolbox.Get<TimeManager>().Dt() * RotateAngle;

			modelRoot.transform.localEulerAngles = angles;
		}
	}

	// ステート移行
	private void SetState(StateType state)
	{
		m_state			= state;
		// Every transition resets m_stateSec, so each state's timer counts from its own entry.
		m_stateSec		= 0.0f;

		switch ( m_state )
		{
		case StateType.None:
			State		= null;
			break;
		case StateType.BeginEvolutionProduction:
			State		= StateBeginEvolutionProduction;
			break;
		case StateType.RunEvolutionProduction:
			State		= StateRunEvolutionProduction;

			break;
		case StateType.WaitProductionEnd:
			State		= StateWaitProductionEnd;
			break;
		case StateType.OpenEvolutionResult:
			State		= StateOpenEvolutionResult;
			break;
		case StateType.CheckContinue:
			State		= null;
			break;
		default:
			Console.LogError("Illegal Value m_state" + m_state, true);
			break;
		}
	}
	
	/*
		強化成功時の動きをクリックで飛ばす
	*/
	private void	ClickReaction()
	{
		// During the run, a click only sets the skip flag, which the next
		// StateRunEvolutionProduction acts on. During the wait, a click opens the result at once.
		// In all other states the click is ignored.
		switch ( m_state )
		{
		case StateType.None:
		case StateType.BeginEvolutionProduction:
		case StateType.OpenEvolutionResult:
		case StateType.CheckContinue:
			break;
		case StateType.RunEvolutionProduction:
			m_isSkip	= true;
			break;
		case StateType.WaitProductionEnd:
			NextStateOpenEvolutionResult();
			break;

		default:
			Console.LogError("Illegal Value m_state" + m_state, true);
			break;
		}
	}

	// 合成演出のステートを強制的に終了させる
	private void	FinishRunEvolutionProduction()
	{
		// 吸出演出をスキップしていた場合の初期化
		if ( m_isSkip )
		{
			// With a skip, the sequence is forced to its end pose: the icons are hidden, the
			// inhale player is stopped, each controller is moved to MaxTime, and the evolution
			// effect is stopped.
			foreach ( EvolutionProductionTraceParts uiParts in m_inhaleItemUIList )
			{
				uiParts.SetVisible(false);
			}

			m_inhaleItemAnimPlayer.Stop();

			foreach ( AnimationController animationController in m_animationControllerList )
			{
				animationController.NowTime	= animationController.MaxTime;
			}

			m_evolutionEffectController.Stop();

			// Only the weapon path starts rotating here. The costume path starts rotation from the
			// animation monitor callback.
			if ( m_evolutionModelPlayer == null )
			{
				// 進化対象が未設定時はモデルの回転を始める
				m_isModelRotate = true;
			}
		}

		SetState(StateType.WaitProductionEnd);
	}

	// ステート移行時に結果を表示する
	private void	NextStateOpenEvolutionResult()
	{
		SetState(StateType.OpenEvolutionResult);
	}

	// 装備画面に遷移する
	private void	TransitionToEquipment()
	{
		// The fade runs first. Item list teardown, the carry-item update and the scene change all
		// happen in its completion callback.
		ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
		{
			TerminateItemList();

			UpdateEvolutionCarryItems();

			Toolbox.Get<SceneManager>().SetScene("SceneEquipment");
		});
	}

	// 強化を続けるか確認する
	private void	ContinueReinforce()
	{
		ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
		{
			// This runs while SelectItem is still the base item. After it, the evolved item
			// becomes SelectItem, and EnhancedItem is a new ItemData built from it, before the
			// reinforcement scene is pushed.
			UpdateEvolutionCarryItems();

			StaticGameVarbs.ItListType	= ItemListType.SelectBase;
			StaticGameVarbs.SelectItem	= StaticGameVarbs.EvolutionItem;
			StaticGameVarbs.EnhancedItem	= new ItemData(StaticGameVarbs.SelectItem);
			Toolbox.Get<SceneManager>().PopPushScene("SceneReinforce", null);
		});
	}

	// 合成で進化した限界突破素材チュートリアル用をマスクに変更する
	private void	UpdateEvolutionCarryItems()
	{
		StaticGameVarbs.UpdateEvolutionCarryItems(StaticGameVarbs.SelectItem);
	}

	// ロードしているBundleをReleaseする
	private void	ReleaseBundle()
	{
		// Release happens only when something was queued. The lists are then cleared, so a second
		// call does nothing.
		if ( m_loadBundleList.Count > 0 )
		{
			AssetBundleMgr.Release(m_loadBundleList.ToArray());

			m_loadBundleList.Clear();
			m_bundleDictionary.Clear();
		}
	}

	// アイテムリストを破棄する
	private void	TerminateItemList()
	{
		ScreenManager.RemoveObjectDestroy(GarbezaScreenManager.Layer.GUI    , GameConst.ANCHOR_ITEMLIST);
		ScreenManager.RemoveObjectDestroy(GarbezaScreenManager.Layer.FrontGUI, GameConst.ANCHOR_ITEMLIST_FRONT);
	}

	#region State関数
	/// <summary>
	/// Runs for one frame only. It switches to the run state first, then starts the background, the
	/// sound effect and the step schedule.
	/// </summary>
	private void	StateBeginEvolutionProduction()
	{
		SetState(StateType.RunEvolutionProduction);

		// 演出で使用するループSSAを停止
		m_bgLoopAnimPlayer.Stop();

		// 演出BGSSA再生
		m_bgAnimPlayer.Play(false, () =>
		{
			// 終了したら空にする
			m_bgAnimPlayer.Stop();

			// ループSSA再生
			m_bgLoopAnimPlayer.Play(true);
		});

		// 強化演出で使用するSEの再生(仮)
		Toolbox.Get<SoundManager>().PlaySe("Play_se_0105");

		// 演出で使用するアニメーションの再生

		m_productionCallback.Clear();
		m_productionCallback.Reset();

		m_isModelRotate					= false;

		m_productionCallback.Add(BeginInhaleItemSec, () =>
		{
			// 強化演出アイテムが吸い込まれる演出SSAの再生
			m_inhaleItemAnimPlayer.Play(false, () =>
			{
				foreach ( EvolutionProductionTraceParts uiParts in m_inhaleItemUIList )
				{
					uiParts.SetVisible(false);
				}

				m_inhaleItemAnimPlayer.Stop();
			});

			m_inhaleItemAnimPlayer.ForceUpdate();

			foreach ( EvolutionProductionTraceParts uiParts in m_inhaleItemUIList )
			{
				uiParts.SetVisible(true);

				uiParts.ForceUpdate();
			}
		});

		// At 0 s the models are shown and every controller plays the evolution clip from
		// BeginModelEvolutionAnimSec, with a callback registered at the clip's MaxTime.
		m_productionCallback.Add(BeginModelEvolutionAnimSec, () =>
		{
			// 3Dモデルの表示
			SetModelVisible(true);

			// DetailでModel表示を非表示にしているので再表示
			foreach ( AnimationController controller in m_animationControllerList )
			{
				controller.ClearCallback();

				controller.Play(m_bundleDictionary[BundleType.EvolutionModelAnimation], false, false, BeginModelEvolutionAnimSec);

				controller.AddCallback(controller.MaxTime, () =>
				{
					// On the weapon path, where there is no evolution player, rotation starts when
					// the clip ends.
					if ( m_evolutionModelPlayer == null )
					{
						// 進化対象が未設定時はモデルの回転を始める
						m_isModelRotate = true;
					}
				});
			}
		});

		// 演出エフェクトの再生
		m_productionCallback.Add(BeginEvolutionEffectSec, () =>
		{
			m_evolutionEffectController.Play(BeginEvolutionEffectSec);
		});

		// 成功テキスト演出SSAの再生
		m_productionCallback.Add(BeginSuccessTextSec, () =>
		{
			m_successTextAnimPlayer.Play(false, () =>
			{
				// 終了したら停止し、入れ替わりでループSSAを再生
				m_successTextAnimPlayer.Stop();
				m_successLoopAnimPlayer.Play(true);
			});
		});

		// 成功演出エフェクトの再生
		m_productionCallback.Add(BeginSuccessEffectSec, () =>
		{
			// The success effect starts at time 0, and then the run ends and the wait begins.
			m_successEffectController.Play(0f);

			FinishRunEvolutionProduction();
		});

		// Costume path only. The monitor is reset, both players idle, and a 1.6 s step plays
		// Evolution. Rotation starts when the monitored evolution animation ends.
		if ( m_evolutionModelPlayer != null )
		{
			m_animationMonitor.Reset();
			m_baseModelPlayer.Play(AnimationType.ExIdle);
			m_evolutionModelPlayer.Play(AnimationType.ExIdle);

			m_productionCallback.Add(1.6f, () =>
			{
				// 演出の進化アニメーションを再生
				m_baseModelPlayer.Play(AnimationType.Evolution);
				// アニメーションを監視して終わったら姿模モデル描画
				m_animationMonitor.PlayAndStartMonitor(m_evolutionModelPlayer, AnimationType.Evolution, () =>
				                                       {
					m_evolutionModelPlayer.Play(AnimationType.ExIdle);
					// 進化対象が設定されている場合は演出モデルのアニメーションと合わせてから回転を始める
					m_isModelRotate = true;
				});
			});
		}
	}

	private void	StateRunEvolutionProduction()
	{
		if ( m_isSkip )
		{
			// 強化が成功演出を飛ばすときの音再生(仮)
			Toolbox.Get<SoundManager>().PlaySe("Skip_se_0105");
			// float.MaxValue makes every remaining step fire in time order on this frame,
			// including the success step, which moves the state on to WaitProductionEnd.
			m_productionCallback.Execute(float.MaxValue);
			// 終了したら強制的に空にする
			if ( m_bgAnimPlayer.IsPlaying == true )
			{
				// If the background animation is still playing, it jumps to its last frame, so its
				// end callback starts the looping background.
				m_bgAnimPlayer.SetFrame(m_bgAnimPlayer.GetMaxFrame());
			}
		}
		else
		{
			// Time is added before Execute, so the steps at 0 s fire on the first run frame.
			m_stateSec	+= Time.deltaTime;

			// For example, when m_stateSec passes 2.25 the 2.2333333 s step fires once. Because
			// the index moves past it, it never fires again.
			m_productionCallback.Execute(m_stateSec);

			if ( m_isModelRotate )
			{
				RotateModel();
			}
		}
	}	

	private void	StateWaitProductionEnd()
	{
		// 演出再生が終わったら3Dモデルを回転させて待機する
		if ( m_isModelRotate )
		{
			RotateModel();
		}

		m_stateSec	+= Time.deltaTime;

		// The 2 s skip wait and the 5 s normal wait both count from entering this state.
		if ( m_isSkip )
		{
			if ( m_stateSec >= WaitSkipProductionEndSec )
			{
				NextStateOpenEvolutionResult();
			}
		}
		else
		{
			if ( m_stateSec >= WaitProductionEndSec )
			{
				NextStateOpenEvolutionResult();
			}
		}
	}
	
	private void	StateOpenEvolutionResult()
	{
		GameObject	front = ScreenManager.GetPanel(GarbezaScreenManager.Layer.FrontGUI);
		GameObject	detailPoint;

		// If the detail point is missing, the method returns without changing state, so it tries
		// again on the next frame.
		if ( Utility.FindChildNullCheck(front.transform, "AnchorEvolutionFront/" + GameConst.FILE_DEF_PATH + "/DetailPoint", out detailPoint) == false )
		{
			return;
		}

		ItemDetailBaseUI	detailUI	= null;

		switch ( StaticGameVarbs.SelectItem.Type )
		{
		case ItemType.Costume:
			{
				m_costumeUI				= ItemCostumeDetailUI.Create(detailPoint);

				m_costumeUI.Initialize(StaticGameVarbs.EvolutionItem, false, (int)detailPoint.transform.localPosition.z);

				detailUI				= m_costumeUI;

				// Only the costume panel is opened here, before it is set up and opened again
				// below with the shared code.
				m_costumeUI.Open(null);	// コスチュームは3D表示があるので開く
			}
			break;
		case ItemType.Weapon:
			{
				m_weaponUI				= ItemWeaponDetailUI.Create(detailPoint);
				
				m_weaponUI.Initialize(StaticGameVarbs.EvolutionItem, false, (int)detailPoint.transform.localPosition.z);

				detailUI				= m_weaponUI;
			}
			break;
		default:
			Console.LogError("Error SelectItem Type", true);
			break;
		}

		detailUI.Title.SystemID		= "txt_evol_production_0001";

		detailUI.Explain.SystemID	= "txt_evol_production_0004";

		detailUI.SetLockButtonVisible(false);

		detailUI.LeftButton.SystemID		= "txt_evol_production_0002";
		// Each button closes the panel first and leaves the screen only from the close callback.
		detailUI.LeftButton.FinishCallback	= (GarbezaUIButton button) =>
		{
			detailUI.Close(()=>
			{
				// レフトボタンがクリックされたら装備画面に遷移する
				TransitionToEquipment();
			});
		};

		Utility.DisableMultipleInput(detailUI.LeftButton);

		detailUI.RightButton.SystemID		= "txt_evol_production_0003";
		detailUI.RightButton.FinishCallback	= (GarbezaUIButton button) =>
		{
			detailUI.Close(()=>
			{
				ContinueReinforce();
			});
		};

		Utility.DisableMultipleInput(detailUI.RightButton);

		// The models are hidden while the detail panel is shown.
		SetModelVisible(false);

		System.Action action = null;
		action = () =>
		{
		};

		// 開く演出の後にコールバックする
		detailUI.Open(action);

		// CheckContinue leaves State null, so from here only the panel buttons drive the screen.
		SetState(StateType.CheckContinue);
	}
	#endregion // State関数

	/// <summary>
	/// A timed step list. Add appends a step and marks the list unsorted, the first Execute
	/// afterwards sorts it by time, and m_listIndex points at the next step. Each step fires once
	/// until Reset.
	/// </summary>
	private class Callback
	{
		private List<KeyValuePair<float, System.Action> >	m_list = new List<KeyValuePair<float, System.Action> >();
		private int m_listIndex;
		private bool	m_isSorted;

		public void Execute(float time)
		{
			if ( m_isSorted == false )
			{
				// 時間に対するKey昇順(時間-昇順)に並び替える
				m_list.Sort(Compare);

				m_isSorted	= true;
			}

			// Example: with keys 0, 0, 0.0333, 1.6, 2.2333 and 2.6667, Execute(0.02) runs both
			// steps at 0 and stops at 0.0333. Execute(1.7) then runs the next two.
			while ( m_listIndex < m_list.Count )
			{
				// めり込み補正で0.0秒の時の対応
				if ( time >= m_list[m_listIndex].Key )
				{
					m_list[m_listIndex].Value();		// コールバック
					m_listIndex++;
				}
				else
				{
					break;	// おそらく処理の書き方がよくないが今回は十分であろう
				}
			}
		}

		public void Reset()
		{
			// Only the index is rewound, so the steps already added fire again.
			m_listIndex	= 0;
		}

		public void Add(float time, System.Action action)
		{
			m_list.Add(new KeyValuePair<float, System.Action>(time, action));

			m_isSorted	= false;
		}

		public void Clear()
		{
			m_list.Clear();

			// An empty list needs no sorting, so it is marked as sorted.
			m_isSorted	= true;
		}

		static private int Compare(KeyValuePair<float, System.Action> lhs, KeyValuePair<float, System.Action> rhs)
		{
			// Sorts by ascending time. Equal times return 0 and keep no fixed order.
			if ( lhs.Key < rhs.Key )
			{
				return -1;
			}
			else if ( lhs.Key > rhs.Key)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}
	}

}
