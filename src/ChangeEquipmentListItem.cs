/*
 * Drives one entry of the equipment-change list: the character's name, weapon and costume icons
 * with change buttons, and a 3D preview of the character, unit and shadow. Create instantiates the
 * prefab and adds this component, Awake resolves every child reference, and Initialize then binds
 * the data, wires input to the public callbacks and starts building the model. The model comes
 * from a shared per-character cache; if the character or its weapon resources are missing, their
 * asset bundles are downloaded first and IsStable stays false until the download ends. Tapping the
 * model plays an attack animation that Update switches back to idle once it stops.
 */
using UnityEngine;
using System;
/// <summary>
/// 装備替え画面用の設定項目です。
/// </summary>
public class ChangeEquipmentListItem : MonoBehaviour
{
	/// <summary>
	/// Set only by Initialize, and read by InitializeModel and DisplayModelSetting to choose which
	/// models to build.
	/// </summary>
	private CharaStatusData             m_charaData             = null;           // キャラクターデータ.

    /// <summary>
    /// キャラクターデータ
    /// </summary>
    public CharaStatusData              CharaData               { get { return m_charaData;     } }

    #region 装備替えパネル
    private GarbezaUIText                  m_nameText              = null;             // ネーム表示.
    private GameObject                  m_weaponIconParent      = null;             // 武器アイコン親オブジェクト.
    private GarbezaUIButton                m_weaponChangeButton    = null;             // 武器変更ボタン.
    private GameObject                  m_costumeIconParent     = null;             // コスチュームアイコン親オブジェクト.
    private GarbezaUIButton                m_costumeChangeButton   = null;             // コスチューム変更ボタン.
    #endregion
    #region モデル基盤

    /// <summary>
    /// 操作用（Chara）
    /// </summary>
    private InputPartsUI                m_inputChara            = null;

    /// <summary>
    /// 操作用（Unit・Weapon）
    /// </summary>
    private InputPartsUI                m_inputItem             = null;

    /// <summary>
    /// モデルの親
    /// </summary>
    private GameObject                  m_goModelRoot           = null;

    /// <summary>
    /// キャラ用モデルの親
    /// </summary>
    private GameObject                  m_goCharaModelParent    = null;

    /// <summary>
    /// ユニット用フィールドのスケール調整クラス
    /// </summary>
    private UnitModelRegulation         m_unitModelRegulation   = null;

    /// <summary>
    /// ユニットのエフェクト再生クラス
    /// </summary>
    private UnitParticleController      m_particleController    = null;

    /// <summary>
    /// シャドウモデルの親
    /// </summary>
    private GameObject                  m_goShadowParent        = null;

    /// <summary>
    /// キャラ素体
    /// </summary>
    private CharaResourceData           m_charaResource         = null;

    #endregion
    private bool                        m_isCanInitialize       = false; // 初期化が完了しているかどうか.
    /// <summary>
    /// Set before a bundle download starts and cleared in both the success and failure handlers, so
    /// IsStable reports false while a request is pending.
    /// </summary>
    private bool                        m_isDownloading         = false; // ダウンロード中のフラグ.
    public bool                         IsStable                { get { return !m_isDownloading; } }
    /// <summary>
    /// Raised when an attack animation starts, and cleared by Update when the clip stops or by
    /// OnEnable and DisplayModelSetting when idle is forced.
    /// </summary>
    private bool                        m_isPlayModelAttackAnimation = false;   // モデルのアニメーションを再生しているかどうか

    /// <summary>
    /// Captured once in Awake so SetModelScreenOutside can bring the model root back to where the
    /// prefab placed it.
    /// </summary>
    private Vector3                     m_baseModelRootPos      = Vector3.zero;// モデル初期位置
    /// <summary>
    /// Filled by DisplayModelSetting; OnEnable reads it to decide whether the unit particles need
    /// restarting.
    /// </summary>
    private UnitData.SIZE               m_unitSize              = UnitData.SIZE.SMALL;

    #region
    #region コールバック関数
    /// <summary>
    /// 武器の変更ボタンのコールバック
    /// </summary>
    public Action<ChangeEquipmentListItem> ChangeWeaponButtonFinishCallback { private get; set; }
    /// <summary>
    /// 着ぐるみの変更ボタンのコールバック
    /// </summary>
    public Action<ChangeEquipmentListItem> ChangeCostumeButtonFinishCallback { private get; set; }
    /// <summary>
    /// 武器のロングタップのコールバック
    /// </summary>
    public Action<ChangeEquipmentListItem> WeaponIconLongTapCallback { private get; set; }
    /// <summary>
    /// 着ぐるみのロングタップのコールバック
    /// </summary>
    public Action<ChangeEquipmentListItem> CostumeIconLongTapCallback { private get; set; }
    /// <summary>
    /// キャラのロングタップのコールバック
    /// </summary>
    public Action<ChangeEquipmentListItem> LongTapCallback { private get; set; }
	#endregion
    #region シングルトン

    /// <summary>
    /// Fetched from Toolbox on every access instead of being cached.
    /// </summary>
    private AssetBundleManager          AssetBundleMgr          { get { return Toolbox.Get<AssetBundleManager>();   } }

    private ModelCreator                Creator                 { get { return Toolbox.Get<ModelCreator>();         } }

    #endregion
    #endregion


    #region MonobehaviourMethod.
    /// <summary>
    /// Lookups run in order and stop at the first failure; later ones depend on earlier results
    /// (the panel, m_goModelRoot, m_unitModelRegulation), so the order cannot be changed freely.
    /// </summary>
    void Awake()
    {
        // 装備替えパネル
        if ( !Utility.FindChildAndComponentNullCheck( gameObject, "UIAll/UserName/Neme",     out m_nameText            ) ) return;
        GameObject          work    = null;
        if ( !Utility.FindChildNullCheck(               transform,  "UIAll/ChangePanel",    out work                  ) ) return;
        if ( !Utility.FindChildAndComponentNullCheck( work,         "WeaponAll/ChangeButtan",   out m_weaponChangeButton  ) ) return;
        if ( !Utility.FindChildNullCheck(               work.transform, "WeaponAll/IconPosition",   out m_weaponIconParent    ) ) return;
        if ( !Utility.FindChildAndComponentNullCheck( work,         "CostumeAll/ChangeButtan",  out m_costumeChangeButton ) ) return;
        if ( !Utility.FindChildNullCheck(               work.transform, "CostumeAll/IconPosition",  out m_costumeIconParent   ) ) return;


        // モデル操作用
        if ( !gameObject.ComponentNullCheck(            out m_inputItem                     ) ) return;
        // The item input sits on this object itself, while the character input is a child under
        // the player model area.
        if ( !Utility.FindChildAndComponentNullCheck( gameObject, "ModelAll/PlayerAll/InputParts",  out m_inputChara ) ) return;
        // モデル
        if ( !Utility.FindChildNullCheck(               transform,  "ModelAll",                                         out m_goModelRoot               ) ) return;
        if ( !Utility.FindChildNullCheck(               m_goModelRoot.transform, "PlayerAll/3DPlayer",                  out m_goCharaModelParent        ) ) return;
        if ( !Utility.FindChildAndComponentNullCheck( m_goModelRoot,  "UnitAll",                                        out m_unitModelRegulation       ) ) return;
        // The particle controller is searched for under the unit regulation object, not under the
        // model root.
        if ( !Utility.FindChildAndComponentNullCheck( m_unitModelRegulation.gameObject, "3DUnit_l",                     out m_particleController        ) ) return;
        if ( !Utility.FindChildNullCheck(               m_goModelRoot.transform, "3DShadow",                            out m_goShadowParent            ) ) return;

        // Recorded before anything moves the root, so it is the prefab's own local position.
        m_baseModelRootPos = m_goModelRoot.transform.localPosition;
        m_isCanInitialize = true;
    }

    /// <summary>
    /// Polled every frame: once the attack clip is no longer playing, the character goes back to
    /// idle and the flag clears so this check stops.
    /// </summary>
    void Update()
    {
        // モデルアニメーションを止める
        if (m_isPlayModelAttackAnimation && m_charaResource != null && m_charaResource.CharaAnim != null) {
            if (!m_charaResource.CharaAnim.IsPlaying(AnimationType.Attack)) {
                m_charaResource.CharaAnim.Play(AnimationType.Idle);
                m_isPlayModelAttackAnimation = false;
            }
        }
    }

    /// <summary>
    /// When the item is re-enabled with a finished model, animations are reset to idle, and large
    /// units get their particles replayed.
    /// </summary>
    private void OnEnable()
    {
        if ( !m_isDownloading && m_charaResource != null ) {
            if ( m_charaResource.CharaAnim != null ) {
                m_isPlayModelAttackAnimation = false;
                m_charaResource.CharaAnim.Play( AnimationType.Idle );
            }
            if ( m_charaResource.UnitAnim != null ) {
                m_charaResource.UnitAnim.Play( AnimationType.Idle );
            }
            if ( m_unitSize == UnitData.SIZE.LAEGE && m_particleController != null ) {
                m_particleController.Play(0);
            }
        }
    }
    #endregion

    #region publicメソッド
    /// <summary>
    /// 生成します
    /// </summary>
    /// <param name="parent">親</param>
    /// <param name="objName">オブジェクト名</param>
    /// <returns></returns>
    public static ChangeEquipmentListItem Create( GameObject parent, string objName )
    {
        // The prefab path is fixed; a null result logs and returns null, so callers must check the
        // result before calling Initialize.
        GameObject      obj     = GarbezaUIUtility.CreateGameObject( objName, parent, "2D/Parts/ScrollMenu/ChangeEquipment_Org" );
        if ( obj == null ) {
            Console.LogError( "Miss ChangeEquipmentListItem Create" );
            return null;
        }
        ChangeEquipmentListItem     item    = obj.SetComponent<ChangeEquipmentListItem>();
        return item;
    }

    /// <summary>
    /// 初期化処理.
    /// </summary>
    /// <param name="data">キャラクターデータ.</param>
    /// <param name="offset">深度値の加算(10ごとに+100される).</param>
    public void Initialize( CharaStatusData data, float offset = 0f )
    {
        // Requires Awake to have found every reference; without them the handlers and icons below
        // would touch null fields.
        if ( !m_isCanInitialize ) {
            Console.LogError( "Not Initialize" );
            return;
        }

        if ( data == null ) {
            Console.LogError( "CharaStatusData null" );
            return;
        }
        m_charaData = data;
        m_nameText.Text = data.Chara.Name;
        m_weaponChangeButton.DisableMultipleInput();
        m_weaponChangeButton.FinishCallback += delegate( GarbezaUIButton button )
        {
            // The public callback is read when the button fires, not when it is wired here, so it
            // may be assigned after Initialize.
            if ( ChangeWeaponButtonFinishCallback != null ) {
                ChangeWeaponButtonFinishCallback( this );
            }
        };
        m_costumeChangeButton.DisableMultipleInput();
        m_costumeChangeButton.FinishCallback += delegate( GarbezaUIButton button )
        {
            if ( ChangeCostumeButtonFinishCallback != null ) {
                ChangeCostumeButtonFinishCallback( this );
            }
        };
        // A long tap on the character is passed to the owner, while plain clicks on the character
        // or the item start the attack animation.
        m_inputChara.LongTapCallback = delegate( InputPartsUI inputParts )
        {
            if ( LongTapCallback != null ) {
                LongTapCallback( this );
            }
        };

		m_inputItem.ClickCallback	= delegate( InputPartsUI inputParts )
		{
			PlayModelAttackAnimation();
		};
		m_inputChara.ClickCallback	= delegate( InputPartsUI inputParts )
		{
			PlayModelAttackAnimation();
		};
        // New medium-sized icons are created under the icon parents on each call.
        WeaponIconUI    weaponIcon  = WeaponIconUI.CreateUI( m_weaponIconParent, BaseIconUI.ICON_TYPE.M );
        weaponIcon.SetWeaponData( data.Weapon, data.Unit );
        weaponIcon.InputUI.LongTapCallback = delegate( InputPartsUI input )
        {
            // タッチ検出区間内で指を離したか
            if ( input.IsDrag ) {
                // A long tap that turned into a drag is ignored, so scrolling the list does not
                // open the weapon action.
                return;
            }
            if ( WeaponIconLongTapCallback != null ) {
                WeaponIconLongTapCallback( this );
            }
        };
        CostumeIconUI   costumeIcon = CostumeIconUI.CreateUI( m_costumeIconParent, BaseIconUI.ICON_TYPE.M );
        costumeIcon.SetCostumeData( data.Costume );
        costumeIcon.InputUI.LongTapCallback = delegate( InputPartsUI input )
        {
            // タッチ検出区間内で指を離したか
            if ( input.IsDrag ) {
                return;
            }
            if ( CostumeIconLongTapCallback != null ) {
                CostumeIconLongTapCallback( this );
            }
        };
        // Sets the depth of this item's UI from the offset, which lets stacked list items draw in
        // order.
        GarbezaUIUtility.ZtoDepth( gameObject, offset );
        // Runs last because it reads m_charaData, which is assigned at the top of this method.
        InitializeModel();

    }

    /// <summary>
    /// モデル解放処理
    /// </summary>
    public void DetachModel()
    {
        // Only acts when a model is held; it restores the particle controller's scale, releases
        // the scene resources and drops the reference so a second call does nothing.
        if ( m_charaResource != null ) {
            m_particleController.DetachReinstateScale();
            m_charaResource.SceneReleaseResource();
            m_charaResource = null;
        }
    }

    /// <summary>
    /// モデルのキャラエフェクト表示削除
    /// </summary>
    public void SetModelScreenOutside( bool isOutside )
    {
        if ( !m_isCanInitialize ) {
            Console.LogError( "Not Initialize" );
            return;
        }

        if ( isOutside ) {
            // Sets y to 1000 and keeps x and z, which moves the model out of view without
            // destroying it; false puts it back at the Awake position.
            m_goModelRoot.transform.localPosition = new Vector3(m_baseModelRootPos.x, 1000, m_baseModelRootPos.z);
        }
        else {
            m_goModelRoot.transform.localPosition = m_baseModelRootPos;
        }
    }
    #endregion

    #region privateメソッド

    /// <summary>
    /// モデルの生成を行います
    /// </summary>
    private void InitializeModel()
    {

        // The shared cache must already have an entry for this character id; otherwise only an
        // error is logged and no model is built.
        if ( StaticGameVarbs.CharacterResourceDict.ContainsKey( m_charaData.Chara.Id ) ) {
            m_charaResource = StaticGameVarbs.CharacterResourceDict[m_charaData.Chara.Id];
            // キャラクターデータが無いか、武器モデルが存在しない場合はダウンロードする
            if ( m_charaResource == null || !m_charaResource.WeaponResourceCheck() ) {
                // Raised before the request so the owner sees IsStable as false until a handler
                // clears it.
                m_isDownloading = true;
                // ダウンロードするバンドルのリスト
                System.Collections.Generic.List<string> bundleList = new System.Collections.Generic.List<string>();
                // 装備変更されたバンドル
                System.Collections.Generic.Dictionary<string, int> attachWeaponBundleNames = null;

                // キャラクターデータが無い場合はそもそも登録されていなくて、更にそもそもフルでダウンロードしていないと予測される
                if ( m_charaResource == null ) {
                    // バンドル名を登録する(キャラクターのバンドルを全て登録する)
                    int index = StaticGameVarbs.CharacterList.IndexOf( m_charaData );
                    // The character's position in CharacterList selects its set of bundle names,
                    // so the entry must be the same instance stored in that list.
                    if ( index >= 0 ) {
                        bundleList.AddRange( StaticGameVarbs.AsyncCharaDetailsBundleNames[index].Keys );
                    }
                    else {
                        Console.LogError( "OutOfRange " + index );
                        return;
                    }
                }
                // そうでない場合は、再ダウンロード対象の武器モデルを特定し、バンドルを登録する
                else
                {
                    // ダウンロードする武器のバンドル名を取得する
                    attachWeaponBundleNames = StaticGameVarbs.CreateSingleIndexAttachWeaponBundleNames( m_charaData );
                    // With a cached character, only the bundles for its attached weapon are
                    // downloaded again.
                    bundleList.AddRange( attachWeaponBundleNames.Keys );
                }

				// On success the model is built from the loaded bundles and those bundles are
				// released; on failure the cached reference is dropped so no model is shown.
				AssetBundleMgr.Download(
                bundleList.ToArray(),
				delegate(UnityEngine.AssetBundle[] bundles) {
                    DisplayModelSetting();
					AssetBundleMgr.Release( bundleList.ToArray() );
				    m_isDownloading = false;
                },
				delegate() {
					Console.LogError("Download Character Bundles : " + m_charaData.Chara.Name);
					m_isDownloading  = false;
					m_charaResource  = null;
					AssetBundleMgr.Release( bundleList.ToArray() );
				});
            }
            else {
                // Everything needed is cached, so the model is built right away with no download.
                DisplayModelSetting();
                m_isDownloading = false;
            }
        }
        else {
            Console.LogErrorFormat( "StaticGameVarbs.CharacterResourceDict[{0}] not Contains", m_charaData.Chara.Id );
        }
	}

    /// <summary>
    /// モデル表示設定
    /// </summary>
    private void DisplayModelSetting()
    {
        // Builds the character with its costume and weapon under the character parent and stores
        // the result in m_charaResource, replacing the cached value taken earlier.
        int charaId = m_charaData.Chara.Id;
        string charaModelId = m_charaData.Chara.ModelId;
        string costumeModelId = m_charaData.Costume.ModelId;
        string weaponId = m_charaData.Weapon.ModelId;
        m_charaResource = Creator.CreateCharacterCacheModelNoneAdd2D( charaId, m_goCharaModelParent.transform, charaModelId, costumeModelId, weaponId, AnimationType.Idle, IdleAnimType.None );
        m_isPlayModelAttackAnimation   = false;
        // ユニット
        string unitId = m_charaData.Unit.ModelId;
        m_unitSize       = ModelStaticData.GetUnitSize( unitId );
        // The unit's size decides which base point the unit model is placed under.
        GameObject modelBasePoint = m_unitModelRegulation.GetModelBasePoint( UnitModelRegulation.ConvertUnitSizeToModelType( m_unitSize ) );
        m_charaResource.UnitModel = Creator.CreateCacheUnitAdd2D( modelBasePoint.transform, charaId, unitId );
        // Only large units have particle effects; the controller is reinitialized for the new
        // model before playback starts.
        if ( m_unitSize == UnitData.SIZE.LAEGE ) {
            // ユニットのエフェクトを有効化する
            m_particleController.ReInitialize();
            m_particleController.Play(0);
        }

        // シャドウ
        m_charaResource.ShadowModel = Creator.CreateShadowAdd2D( m_goShadowParent.transform, charaId );
    }

    /// <summary>
    /// モデルの攻撃アニメーションを再生
    /// </summary>
    private void PlayModelAttackAnimation()
    {
        if ( m_charaResource != null && m_charaResource.CharaAnim != null ) {
            m_charaResource.CharaAnim.CrossFade( AnimationType.Attack, 0.3f );		// ※装備変更中にタップ時、一瞬Attackモーションが再生される問題の対処
            // Update watches this flag to return the character to idle when the attack ends.
            m_isPlayModelAttackAnimation   = true;
        }
    }
    #endregion
}
