/*
 * Shows a weapon item's detail popup: the weapon's stats, the unit attached to it, and turntable
 * 3D models of both loaded from asset bundles. Awake caches every widget and model anchor and sets
 * m_isCanInitialize only when all are found. Initialize wires the buttons and calls SetItemData,
 * which fills the texts and starts ChangeWeaponModel and ChangeUnitModel. Each model change clears
 * its anchors, shows a loading indicator and downloads bundles; the completion callback builds the
 * model, stores a rotation step in WeaponState or UnitState, and releases the bundles. Update runs
 * both rotation steps once both are set, and Open and Close start or stop a large unit's
 * particles.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemWeaponDetailUI : ItemDetailBaseUI
{
	//----------------------------------------------------
	// 定数定義
	//----------------------------------------------------
	private const float AddRotateAngleY = 20f;


	//----------------------------------------------------
	// メンバ変数
	//----------------------------------------------------
	private ItemRarityUI			m_itemRarityUI		= null;
	private GarbezaUIText				m_itemNameText		= null;
	private GarbezaUIText				m_itemLvText		= null;
	private ItemExpUI				m_itemExpUI			= null;
	private GarbezaUIText				m_itemAttackText	= null;
	private GarbezaUIText				m_itemAttackSpeedText = null;
	private GarbezaUIText				m_gradeText			= null;
	private UISprite				m_gradeMaxSprite	= null;
	private GarbezaUIText				m_itemRangeText		= null;
	private GarbezaUIText				m_itemAttackTypeText = null;
	private GarbezaUIText				m_itemSpAttackText	= null;	
	private UISprite				m_newMarkSprite		= null;

	private GarbezaUIText				m_unitNameText		= null;
	private UISprite				m_unitSizeSprite	= null;
	private GarbezaUIText				m_unitSummonCostText = null;
	private GarbezaUIText				m_unitHpText		= null;
	private GarbezaUIText				m_unitSpeedText		= null;
	private GarbezaUIText				m_unitAttackText	= null;
	private GarbezaUIText				m_unitDefenseText	= null;
	private GarbezaUIText				m_unitAttackTypeText = null;

	/// <summary>
	/// Anchor components whose model base points receive the loaded 3D models. OnDestroy nulls them
	/// so late download callbacks can tell the popup is gone.
	/// </summary>
	private UnitModelRegulation			m_unitModelRegulation		= null;
	private WeaponModelRegulation		m_weaponModelRegulation		= null;
	private UnitParticleController		m_particleController		= null;
	/// <summary>
	/// Parents for the loading indicators shown while each model downloads.
	/// </summary>
	private GameObject					m_goWeaponIndicatorParent	= null;
	private GameObject					m_goUnitIndicatorParent		= null;
	/// <summary>
	/// Incremented on every model change; each download captures the new value and discards its
	/// result if a later change has moved the counter on.
	/// </summary>
	private int							m_weaponLoadCount			= 0;
	private int							m_unitLoadCount				= 0;



	/// <summary>
	/// Per-frame rotation step for the weapon turntable; cleared when a new weapon model is
	/// requested and set again once it has loaded.
	/// </summary>
	private System.Action WeaponState
	{
		get;
		set;
	}
	/// <summary>
	/// Unit counterpart of WeaponState, cleared and set by ChangeUnitModel.
	/// </summary>
	private System.Action UnitState
	{
		get;
		set;
	}



	//----------------------------------------------------
	// 外部からのメソッド
	//----------------------------------------------------
	private void Awake()
	{
		// Input Check
		GameObject goDetailUI = null;
		// Any failed lookup returns early and leaves m_isCanInitialize false, so Initialize,
		// SetItemData and the model loaders refuse to run.
		if( ! Utility.FindChildNullCheck( this.transform, "DetailUI", out goDetailUI) )	{ return; }
		if( ! Utility.ComponentNullCheck( goDetailUI, out m_tweenScale) )				{ return; }
		m_popupState = PopupState.Close;    // 初期状態を指定する
		if( ! Utility.FindChildAndComponentNullCheck( goDetailUI, "TitleAll/Title", out m_titleText) )	{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goDetailUI, "Explain", out m_explainText) )		{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goDetailUI, "CenterButton", out m_centerButton) )	{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goDetailUI, "LeftButton", out m_leftButton) )		{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goDetailUI, "RightButton", out m_rightButton) )	{ return; }

		if( ! Utility.FindChildAndComponentNullCheck( goDetailUI, "LockButton", out m_lockButton) )			{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( m_lockButton.gameObject, "Root/LockIcon", out m_lockIcon) )	{ return; }
		// 進化ボタンの追加
		if( ! Utility.FindChildAndComponentNullCheck( goDetailUI, "EvoRankButton", out m_evoButton) )				{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( m_evoButton.gameObject, "Root/AddRarity", out m_evoAddRarityText) ) { return; }
		// Captures the label's colour as set in the prefab, before any code changes it.
		m_evoAddRarityTextColor = m_evoAddRarityText.TextColor;

		// ステータス
		GameObject goWeaponAll = null;
		if( ! Utility.FindChildNullCheck( goDetailUI.transform, "StatusAll/WeaponAll",  out goWeaponAll) )			{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goWeaponAll, "Level", out m_itemLvText) )						{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goWeaponAll, "NameAll/Name", out m_itemNameText) )			{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goWeaponAll, "ItemRarityUI", out m_itemRarityUI) )			{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goWeaponAll, "ItemExpUI", out m_itemExpUI) )					{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goWeaponAll, "AttackAll/AttackNum", out m_itemAttackText) )	{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goWeaponAll, "AttackSpeedAll/AttackSpeedNum", out m_itemAttackSpeedText) )	{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goWeaponAll, "GradeAll/GradeNum", out m_gradeText) )			{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goWeaponAll, "GradeAll/Max", out m_gradeMaxSprite) )			{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goWeaponAll, "RangeAll/RangeNum", out m_itemRangeText) )		{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goWeaponAll, "AttackTypeAll/AttackTypeNum", out m_itemAttackTypeText) ) { return; }
		if( ! Utility.FindChildAndComponentNullCheck( goWeaponAll, "SPAttackAll/SPAttackText", out m_itemSpAttackText) )		{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goWeaponAll, "New", out m_newMarkSprite) )					{ return; }

		GameObject goUnitAll = null;
		if( ! Utility.FindChildNullCheck( goDetailUI.transform, "StatusAll/UnitAll", out goUnitAll) )				{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goUnitAll, "NameAll/Name", out m_unitNameText) )				{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goUnitAll, "NameAll/UnitSize", out m_unitSizeSprite) )		{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goUnitAll, "NameAll/SummonCostAll/Num", out m_unitSummonCostText) )		{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goUnitAll, "HPAll/HPNum", out m_unitHpText) )											{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goUnitAll, "MoveSpeedAll/MoveSpeedNum", out m_unitSpeedText) )	{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goUnitAll, "AttackAll/AttackNum", out m_unitAttackText) )		{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goUnitAll, "DefenseAll/DefenseNum", out m_unitDefenseText) )	{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( goUnitAll, "AttackTypeAll/AttackTypeNum", out m_unitAttackTypeText) )	{ return; }

		// 3Dオブジェクト 
		GameObject go3DObject;
		if( ! Utility.FindChildNullCheck( goDetailUI.transform, "3DObject", out go3DObject) ) 						{ return; }
		if( ! Utility.FindChildAndComponentNullCheck( go3DObject, "WeaponAll", out m_weaponModelRegulation) )		{ Console.LogError("The path has been changed", true); return; }
		if( ! Utility.FindChildAndComponentNullCheck( go3DObject, "UnitAll", out m_unitModelRegulation) )			{ Console.LogError("The path has been changed", true); return; }

		// シールド等
		if( ! Utility.FindChildAndComponentNullCheck( gameObject, "Shield", out m_shield) || 
			! Utility.FindChildAndComponentNullCheck( gameObject, "FrontShield", out m_frontShield) ) 			{ Console.LogError("The path has been changed", true); return; }

		// 位置調整
		if( ! Utility.FindChildNullCheck( goDetailUI.transform, "WeaponIndicatorPoint", out m_goWeaponIndicatorParent) )				{ return; }
		if( ! Utility.FindChildNullCheck( goDetailUI.transform, "UnitIndicatorPoint", out m_goUnitIndicatorParent) )					{ return; }
		
		// 初期化可能OK
		m_isCanInitialize = true;

		// 非表示を指定する
		SetShieldEnable( false);
		m_frontShield.SetEnable( false, false);
	}

	private void Start()
	{
		// The shield is null if Awake returned before finding it, so the click handler is wired
		// only when it exists.
		if( m_shield != null)
		{
			/// 背景シールドクリック
			m_shield.InputParts.ClickCallback = (inputParts) =>
			{
				// Clicks on the background shield are ignored unless the popup is open.
				if( m_popupState == PopupState.Open)
				{
					// Popupが開いている場合はYesScrollとみなす
					if( ShieldClickCallback != null)
					{
						ShieldClickCallback();
					}
				}
			};
		}
	}

	private void Update()
	{
		// Rotation advances only when both models have a rotation step, so a loaded weapon waits
		// for its unit and vice versa. Because both steps run in the same frame, the angles stay
		// equal after the shared reset in the load callbacks.
		if( WeaponState != null && UnitState != null)
		{
			WeaponState();
			UnitState();
		}
	}

	private void OnDestroy()
	{
		// Nulling the anchors lets pending download callbacks see that the popup is gone and only
		// release their bundles.
		m_weaponModelRegulation = null;
		m_unitModelRegulation = null;
	}

	public override void Open( System.Action finishCallback = null)
	{
		// A large unit's particles start only after the open animation finishes, and only if they
		// are not already playing.
		base.Open( () => 
		{	
			if( m_particleController != null)
			{
				if( ! m_particleController.IsPlaying)
				{
					m_particleController.Play( 0.0f);	// 演出開始から表示
				}
			}

			if( finishCallback != null)
			{
				finishCallback();
			}
		});
	}

	public override void Close( System.Action finishCallback = null)
	{
		// Particles stop immediately, before the close animation runs.
		if( m_particleController != null)
		{
			m_particleController.Stop();
		}

		base.Close( () => 
		{	
			if( finishCallback != null)
			{
				finishCallback();
			}
		});
	}



	//----------------------------------------------------
	// 生成と初期化、更新
	//----------------------------------------------------
	public static ItemWeaponDetailUI Create( GameObject parent, string objName = "ItemWeaponDetailUI")
	{
		// Instantiates the popup prefab under parent; returns null when it cannot be created.
		GameObject go = GarbezaUIUtility.CreateGameObject( objName, parent, "2D/Parts/Item/ItemWeaponDetailUI");
		if( go == null)	{ Console.LogError("Miss ItemWeaponDetailUI Create", true); return null; }
		ItemWeaponDetailUI tc = Utility.SetComponent<ItemWeaponDetailUI>( go);
		return tc;
	}

	public void Initialize( ItemData itemData, bool isOneButton, int offset = 0)
	{
		// Requires a successful Awake. offset moves the status indicators by offset - 50 (an
		// offset of 0 gives -50) and is passed to ZtoDepth at the end.
		if( ! m_isCanInitialize)
		{
			Console.LogError("Not Start Initialize ", true);
			return;
		}
		if( itemData == null)
		{
            Console.LogError("itemData null", true);
			return;
		}

		// ステータスラベルの表示位置オフセットを指定する
		m_indicatorOffset = offset - 50;
		
		// ボタン
		if( isOneButton)
		{
			// One-button mode shows only the centre button; otherwise the left and right buttons
			// replace it.
			m_centerButton.gameObject.SetActive( true);
			m_leftButton.gameObject.SetActive( false);
			m_rightButton.gameObject.SetActive( false);
		}
		else
		{
			m_centerButton.gameObject.SetActive( false);
			m_leftButton.gameObject.SetActive( true);
			m_rightButton.gameObject.SetActive( true);
		}
		// ロックボタン
		m_lockButton.FinishCallback = ( (GarbezaUIButton button)=>
		{
			// Toggles the lock of the item currently shown: Lock 0 locks it, any other value
			// unlocks it, then UpdateLockCarry runs.
			if( m_itemData != null)
			{
				if( m_itemData.Lock == 0)
				{
					ItemLock();
				}
				else
				{
					ItemUnLock();
				}
				UpdateLockCarry();
			}
		});
		Utility.DisableMultipleInput( m_lockButton);

		// Each press steps to the next genealogy entry and wraps at the end; with three entries
		// the index runs 0, 1, 2, 0. It calls only SetEvoAddRarity and ChangeWeaponModel, so the
		// stat texts keep showing the item set by SetItemData.
		m_evoButton.FinishCallback = ( (GarbezaUIButton button)=>
		{
			// 進化ボタン
			m_evolutionGenealogyIndex++;
			if( m_evolutionGenealogyIndex >= m_evolutionGenealogyList.Count)
			{
				m_evolutionGenealogyIndex = 0;
			}
			WeaponData newWeaponData = WeaponMaster.GetWeaponData( m_evolutionGenealogyList[m_evolutionGenealogyIndex]);
			SetEvoAddRarity( newWeaponData.EvoRank);
			ChangeWeaponModel( newWeaponData.ModelId, newWeaponData.WeaponType);
		});
		Utility.DisableMultipleInput( m_evoButton);
		SetEvoButtonVisible(false);

		// ステータスセット
		SetItemData( itemData);
		GarbezaUIUtility.ZtoDepth( this.gameObject, offset);
	}

	public void SetItemData( ItemData itemData)
	{
		if( ! m_isCanInitialize)
		{
			Console.LogError("Not Initialize", true);     
			return;
		}
		if( itemData == null)
		{
			Console.LogError("itemData null", true);
			return;
		}

		// 情報セット
		m_itemData = itemData;

		// 進化系統の登録
		InitilaizeEvolutionGenealogy( m_itemData);

		// 進化ABランク名の設定
		SetEvoAddRarity( m_itemData.EvoRank); 

		// 武器情報をセット
		WeaponData weaponData = itemData.Weapon;
		// An item without weapon data stops here, after m_itemData, the genealogy and the evo
		// label have been updated but before any text or model changes.
		if( weaponData == null)
		{
			Console.LogError("weaponData null", true);
			return;
		}
		m_itemNameText.Text = weaponData.Name;
		m_itemRarityUI.SetRarity( weaponData.Rarity, weaponData.EvoRank);
		// txt_sys_0006 is used as a format string with the level as argument {0}.
		m_itemLvText.Text = string.Format( SystemText.GetText("txt_sys_0006"), weaponData.Level);
		// Without base enhancement the level counts as capped; e.g. IsBaseEnhance false with level
		// 5 gives maxLevel 5, so 5 >= 5 and the level uses LEVEL_MAX_COLOR.
		int maxLevel = weaponData.IsBaseEnhance ? weaponData.MaxLevel : weaponData.Level;
		if( weaponData.Level >= maxLevel)
		{
			m_itemLvText.TextColor = GameConst.LEVEL_MAX_COLOR;
		}
		else
		{
			m_itemLvText.TextColor = Color.white;
		}
		
		m_itemExpUI.SetItemData( itemData);
		m_itemAttackText.Text = string.Format( "{0}", weaponData.FixAttack());
		m_itemAttackSpeedText.Text = string.Format( "{0}", weaponData.AttackSpanFrame);
		m_itemRangeText.Text = string.Format( "{0}", weaponData.Range);
		m_itemAttackTypeText.Text = weaponData.GetAttackType();

		// Luck of 100 or more empties the grade text and shows the max sprite. Below that the
		// number is shown, coloured once it reaches MaxLuck.
		if( weaponData.Luck >= 100)
		{
			m_gradeMaxSprite.enabled = true;
			m_gradeText.Text = string.Empty;
		}
		else
		{
			m_gradeMaxSprite.enabled = false;
			m_gradeText.Text = string.Format( "{0}", weaponData.Luck);
			if( weaponData.Luck >= weaponData.MaxLuck)
			{
				m_gradeText.TextColor = GameConst.LEVEL_MAX_COLOR;
			}
			else
			{
				m_gradeText.TextColor = Color.white;
			}
		}
		m_itemSpAttackText.Text = weaponData.GetSpAtkText();

		// NewGet acts as a flag: any nonzero value shows the new mark.
		m_newMarkSprite.gameObject.SetActive( itemData.NewGet != 0);

		ChangeWeaponModel( weaponData.ModelId, weaponData.WeaponType);	// 武器の3Dモデルの切り替え


		
		// 副官情報をセット
		UnitData unitData = itemData.Unit;
		// itemData.Unit is dereferenced directly, so the item must carry a unit.
		m_unitNameText.Text = unitData.Name;
		switch( unitData.Size)
		{
		// An unknown size is logged and leaves the size sprite with its previous name.
		default:
			Console.LogErrorFormat( "Illegal UnitSize = {0}", unitData.Size);
			break;
		case UnitData.SIZE.SMALL:
			m_unitSizeSprite.spriteName = "unit_s_common";
			break;
		case UnitData.SIZE.MIDDLE:
			m_unitSizeSprite.spriteName = "unit_m_common";
			break;
		case UnitData.SIZE.LAEGE:
			m_unitSizeSprite.spriteName = "unit_l_common";
			break;
		}
		m_unitSummonCostText.Text = string.Format( "{0}", unitData.SummonCost);
		m_unitHpText.Text = string.Format( "{0}", unitData.Hp);
		m_unitSpeedText.Text = string.Format( "{0}", unitData.RunSpeedRank);
		m_unitAttackText.Text = string.Format( "{0}", unitData.Attack);
		m_unitDefenseText.Text = string.Format( "{0}", unitData.Defense);
		m_unitAttackTypeText.Text = string.Format( "{0}", WeaponData.GetAttackType( unitData.AttackType)	);

		ChangeUnitModel( unitData.ModelId, unitData.Size);	// 副官の3Dモデルの切り替え
		
		// ロック状態の取得
		if( m_itemData.Lock == 0)
		{
			// Applies the stored lock state to the display; the lock button's callback flips it
			// later.
			ItemUnLock();
		}
		else
		{
			ItemLock();
		}
	}


	//----------------------------------------------------
	// モデル関連
	//----------------------------------------------------
	private void ChangeWeaponModel( string modelId, WeaponType weaponType)
	{
		Console.Log( string.Format( "Weapon ModelID : {0}\nWeapon Type : {1}", modelId, weaponType), true);
		if( ! m_isCanInitialize)
		{
			Console.LogError("Not Initialize", true);
			return;
		}
		if( string.IsNullOrEmpty( modelId))
		{
			Console.LogError("modelId null or empty", true);
			return;
		}

		// Weaponの生成済みのモデルを削除する。
		for( int type = 0; type < 7; type++)
		{
			// Destroys every child of the weapon base points for ModelType values 0 through 6, so
			// no earlier model survives the switch.
			GameObject basePoint = m_weaponModelRegulation.GetModelBasePoint( (WeaponModelRegulation.ModelType)type);
			foreach( Transform trans in basePoint.transform)
			{
				GameObject.Destroy( trans.gameObject);
			}
		}

		WeaponState = null;	// 回転処理停止
		// Pre-increment stores this call's ticket; e.g. two quick calls capture 1 and 2, and when
		// the first download completes the counter is already 2, so its result is dropped.
		int loadCount = ++m_weaponLoadCount;

		// 進化ボタン非表示
		SetEvoButtonEnable( false);

		// ロードするassetbundleの名前のListを作成する。
		List<string> bundleList = new List<string>();
		bundleList.Add( modelId);	// アニメーションも含んだ本体
		// Bows need a second bundle. The callback relies on bundleList[0] being the body and
		// bundleList[1] the arrow.
		if( weaponType == WeaponType.Bow)
		{
			bundleList.Add( ModelStaticData.GetChangeBowArrowPrefix( modelId));	// 矢。無い場合はデフォルトの矢がロードされる。
		}

		// ロードの間インジケータを出しておく。
		var goIndicator = CreateIndicator( m_goWeaponIndicatorParent);

		// 対象のアセットバンドルをダウンロード、利用中にして取得する。
		AssetBundleMgr.Download( bundleList.ToArray(), 
			(AssetBundle[] bundles)=>
			{
				// The popup was destroyed during the download: OnDestroy nulled the anchor, so
				// only the bundles are released.
				if( m_weaponModelRegulation == null)
				{
					Toolbox.Get<AssetBundleManager>().Release( bundleList.ToArray());
					return;
				}

				// インジケータの削除
				if( goIndicator != null)
				{
					// 親を外すことで、大元のHierarchyが汚れることを回避
					goIndicator.transform.parent = null;

					// The indicator is removed before the staleness check, so every download
					// clears its own indicator whether or not it is still current.
					GameObject.Destroy( goIndicator);
				}

				// A newer weapon load was started; drop this result.
				if( loadCount != m_weaponLoadCount)
				{
					Toolbox.Get<AssetBundleManager>().Release( bundleList.ToArray());
					return;
				}

				// アセットバンドルからロードしたオブジェクトを生成して、表示する。
				WeaponModelRegulation.ModelType modelType = WeaponModelRegulation.ConvertWeaponTypeToModelType( weaponType);

				GameObject go = Creator.CreateWeapon( bundleList[0]);
				
				// 親を設定
				GarbezaUIUtility.SetChild( go, m_weaponModelRegulation.GetModelBasePoint( modelType));
				// 本体モデル真ん中揃え
				WeaponModelPositionAdjustment posAdjustment = Utility.SetComponent<WeaponModelPositionAdjustment>( go);
				posAdjustment.AdjustmentCenterPosition();

				// 弓の場合はあわせて矢も生成する
				if( modelType == WeaponModelRegulation.ModelType.Bow)
				{
					// The arrow is parented under its own Arrow base point, separate from the bow
					// body.
					go = Creator.CreateWeapon( bundleList[1]);
					// 親を設定
					GarbezaUIUtility.SetChild( go, m_weaponModelRegulation.GetModelBasePoint( WeaponModelRegulation.ModelType.Arrow));
					// 矢モデル 真ん中揃え
					posAdjustment = Utility.SetComponent<WeaponModelPositionAdjustment>( go);
					posAdjustment.AdjustmentCenterPosition();
				}
				// 武器モデルの生成時から回転をするが、その場合に回してしまっているのが
				// わからないように、回転を戻しておく。
				m_weaponModelRegulation.transform.eulerAngles = Vector3.zero;
				// The unit turntable is reset as well, so both models restart from the same angle
				// and, turning at the same rate in Update, stay aligned.
				m_unitModelRegulation.transform.eulerAngles = Vector3.zero;

				// 回転させる処理をセットする
				WeaponState = ()=>
				{
					Vector3 rot = m_weaponModelRegulation.transform.eulerAngles;
					// Adds AddRotateAngleY degrees per second scaled by frame time and wraps into
					// 0 to 360; at 60 fps that is about 0.33 degrees per frame, a full turn every
					// 18 seconds.
					rot.y = ( rot.y + AddRotateAngleY * Time.deltaTime) % 360.0f;	
					m_weaponModelRegulation.transform.eulerAngles = rot;
				};

				// ロード完了後、進化前画面、かつ進化可能な場合は、進化ボタンを表示する。
				if( IsEvolution())
				{
					SetEvoButtonEnable( true);
				}

				// ダウンロードしたアセットバンドルをリリース
				Toolbox.Get<AssetBundleManager>().Release( bundleList.ToArray());
			}, 
			// ロード失敗時
			()=>
			{
				// On failure the evo button is re-enabled only if the popup still exists, this is
				// still the latest weapon load and IsEvolution holds. No rotation step is set, so
				// neither model turns.
				Console.LogError("Error Weapon Model Load", true);
				if( goIndicator != null)
				{
					goIndicator.transform.parent = null;
					GameObject.Destroy( goIndicator);
				}
				if( m_weaponModelRegulation != null && loadCount == m_weaponLoadCount && IsEvolution())
				{
					SetEvoButtonEnable( true);
				}
			}, ".bndl");

	}
	private void ChangeUnitModel( string modelId, UnitData.SIZE unitSize)
	{
		Console.Log( string.Format( "Unit ModelID : {0}\nUnitSize : {1}", modelId, unitSize), true);
		if( ! m_isCanInitialize)
		{
			Console.LogError("Not Initialize", true);
			return;
		}
		if( string.IsNullOrEmpty( modelId))
		{
			Console.LogError("modelId null or empty", true);
			return;
		}

		// 大型ユニットの場合実行されているとパーティクルを止めておく
		if( m_particleController != null)
		{
			// The previous large unit's particles are stopped and forgotten before its model is
			// destroyed below.
			m_particleController.Stop();
			m_particleController = null;
		}

		// 全てのモデルを消しておく
		for( int type = 0; type < 3; type++)
		{
			// Clears the unit base points for ModelType values 0 through 2.
			GameObject basePoint = m_unitModelRegulation.GetModelBasePoint( (UnitModelRegulation.ModelType)type);
			foreach( Transform trans in basePoint.transform)
			{
				GameObject.Destroy( trans.gameObject);
			}
		}

		UnitState = null;	// 回転処理停止
		// Uses the same ticket scheme as m_weaponLoadCount, with its own counter so weapon and
		// unit loads never cancel each other.
		int loadCount = ++m_unitLoadCount;

		// ロードするassetbundleの名前のListを作成する。
		List<string> bundleList = new List<string>(Creator.GetUnitBundleNames( BattleSide.Player, modelId, true, false).Keys);

		// ロードの間インジケータを出しておく。
		var goIndicator = CreateIndicator( m_goUnitIndicatorParent);

		// 対象のアセットバンドルをダウンロード、利用中にして取得する。
		AssetBundleMgr.Download( bundleList.ToArray(), 
			(AssetBundle[] bundles)=>
			{	
				// The popup was destroyed during the download, so only the bundles are released.
				if( m_unitModelRegulation == null )
				{
					Toolbox.Get<AssetBundleManager>().Release( bundleList.ToArray());
					return;
				}

				// インジケータの削除
				if( goIndicator != null)
				{
					// 親を外すことで、大元のHierarchyが汚れることを回避
					goIndicator.transform.parent = null;
					
					GameObject.Destroy( goIndicator);
				}

				// A newer unit load was started; drop this result.
				if( loadCount != m_unitLoadCount)
				{
					Toolbox.Get<AssetBundleManager>().Release( bundleList.ToArray());
					return;
				}

				// アセットバンドルからロードしたオブジェクトを生成して、表示する。
				UnitModelRegulation.ModelType modelType = UnitModelRegulation.ConvertUnitSizeToModelType( unitSize);
				// Unlike the weapon path, the unit is built from modelId rather than from an entry
				// of the bundle list.
				GameObject go = Creator.CreateUnit( BattleSide.Player, modelId, false, 100);
				// 親を設定
				GarbezaUIUtility.SetChild( go, m_unitModelRegulation.GetModelBasePoint( modelType));
				// モデルのアニメーションは待機状態にしておく
				UnitAnimationPlayer animPlayer = new UnitAnimationPlayer( go, unitSize, modelId);
				animPlayer.Play( AnimationType.Idle);

				// ModelのLayerに合わせて
				ParticleSortingLayer particleSortingLayer = Utility.SetComponent<ParticleSortingLayer>(go);
				particleSortingLayer.SetOrderInLayer( this.gameObject.layer);

				// 大型ユニットの場合はパーティクルの制御
				if( modelType == UnitModelRegulation.ModelType.Laege)
				{
					// The particle controller sits on the large base point. It is reinitialized
					// for the new model and started only if the popup is already open; otherwise
					// Open starts it later.
					if( Utility.ComponentNullCheck( m_unitModelRegulation.GetModelBasePoint( UnitModelRegulation.ModelType.Laege), out m_particleController))
					{
						m_particleController.ReInitialize();
						if( IsOpen)
						{
							if( ! m_particleController.IsPlaying)
							{
								m_particleController.Play( 0.0f);	// 演出開始から表示
							}
						}
						else
						{
							m_particleController.Stop();
						}
					}
				}

				// Resets both turntables, the same as the weapon callback, so the two models keep
				// matching angles.
				m_weaponModelRegulation.transform.eulerAngles = Vector3.zero;
				m_unitModelRegulation.transform.eulerAngles = Vector3.zero;

				// 回転させる処理をセットする
				UnitState = ()=>
				{
					Vector3 rot = m_unitModelRegulation.transform.eulerAngles;
					rot.y = ( rot.y + AddRotateAngleY * Time.deltaTime) % 360.0f;	
					m_unitModelRegulation.transform.eulerAngles = rot;
				};

                Toolbox.Get<AssetBundleManager>().Release( bundleList.ToArray());
			}, 
			// ロード失敗時
			()=>
			{
				// On failure only the indicator is removed. UnitState stays null, so Update
				// rotates neither model until a later unit load succeeds.
				Console.LogError("Error Unit Model Load", true);
				if( goIndicator != null)
				{
					goIndicator.transform.parent = null;
					GameObject.Destroy( goIndicator);
				}
			}, ".bndl");
	}

}
