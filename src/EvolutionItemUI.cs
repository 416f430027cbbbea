/*
 * Shows one weapon or costume with its name, level, rarity and a slowly rotating 3D model loaded
 * from asset bundles. Each Initialize overload fills the texts at once and then downloads the
 * bundles. The success callback replaces earlier models, starts the rotation by assigning the
 * State delegate that Update runs every frame, marks the view finished and releases the bundles.
 * AllOff clears the texts and stops the rotation.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 武器or防具(＊限凸関係)アイテムの情報表示を行います.
/// </summary>
public class EvolutionItemUI : MonoBehaviour
{
    /// <summary>
    /// モデルキャラの回転加算角度
    /// </summary>
    private const float AddRotateAngleY = 20;

    /// <summary>
    /// レアリティUI
    /// </summary>
    private ItemRarityUI m_itemRarityUI;

    /// <summary>
    /// アイテム名UIテキスト
    /// </summary>
    private GarbezaUIText m_itemNameText;

    /// <summary>
    /// アイテムLvUIテキスト
    /// </summary>
    private GarbezaUIText m_itemLvText;

    /// <summary>
    /// 武器モデルの親
    /// </summary>
    private WeaponModelRegulation m_weaponModelParent;

    /// <summary>
    /// 防具モデルの親
    /// </summary>
    private GameObject m_costumeModelParent;

    /// <summary>
    /// 防具モデルのアニメーションプレイヤー
    /// </summary>
    private CharacterAnimationPlayer m_modelPlayer;

    /// <summary>
    /// 生成したモデル一覧
    /// </summary>
    private List<GameObject> m_createdModels = new List<GameObject>();

    /// <summary>
    /// 初期化可能か
    /// </summary>
    private bool m_isCanInitialize;

    /// <summary>
    /// 初期化終了判定
    /// </summary>
    private bool m_isInitializeFinish;

    /// <summary>
    /// 初期化終了判定プロパティ
    /// </summary>
    public bool IsStable { get { return m_isInitializeFinish; } }

    /// <summary>
    /// Stateプロパティ
    /// </summary>
    private System.Action State { get; set; }

    /// <summary>
    /// SystemText管理クラスアクセス.
    /// </summary>
    private GarbezaSystemText SystemText
    {
        get { return Toolbox.Get<GarbezaSystemText>(); }
    }

    /// <summary>
    /// AssetBundleManagerアクセス.
    /// </summary>
    private AssetBundleManager AssetBundleManager
    {
        get { return Toolbox.Get<AssetBundleManager>(); }
    }

    /// <summary>
    /// ModelCreatorアクセス.
    /// </summary>
    private ModelCreator Creator
    {
        get { return Toolbox.Get<ModelCreator>(); }
    }

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        // レアリティUI取得
        GameObject go;
        // Awake needs all five children; any miss returns early and leaves the view unusable.
        if (!Utility.FindChildNullCheck(transform, "RarityAll", out go)
            || !Utility.ComponentNullCheck<ItemRarityUI>(go, out m_itemRarityUI))
        {
            return;
        }

        // アイテム名取得
        if (!Utility.FindChildNullCheck(transform, "ItemName", out go)
            || !Utility.ComponentNullCheck<GarbezaUIText>(go, out m_itemNameText))
        {
            return;
        }

        // アイテムLv取得
        if (!Utility.FindChildNullCheck(transform, "ItemLv", out go)
            || !Utility.ComponentNullCheck<GarbezaUIText>(go, out m_itemLvText))
        {
            return;
        }

        // 武器モデル親取得
        // 防具モデル親取得
        if (!Utility.FindChildAndComponentNullCheck<WeaponModelRegulation>(gameObject, "WeaponAll", out m_weaponModelParent)
            || !Utility.FindChildNullCheck(transform, "3DCostume", out m_costumeModelParent))
        {
            return;
        }

        m_isCanInitialize = true;
    }

    /// <summary>
    /// Update
    /// </summary>
    private void Update()
    {
        // State holds the per-frame behavior; null means the model is not rotating.
        if (State != null)
        {
            State();
        }
    }

    /// <summary>
    /// 削除時の処理を行います
    /// </summary>
    private void OnDestroy()
    {
        // Drops the reference to the animation player created by the costume load.
        m_modelPlayer = null;
    }

    /// <summary>
    /// 生成済みモデルを削除します
    /// </summary>
    private void DestroyCreatedModels()
    {
        foreach (GameObject model in m_createdModels)
        {
            // Entries may already have been destroyed elsewhere, and Unity's null comparison skips
            // them before the list is emptied.
            if (model != null)
            {
                Destroy(model);
            }
        }
        m_createdModels.Clear();
    }

    /// <summary>
    /// 武器の情報表示の初期化処理
    /// </summary>
    /// <param name="weaponData">表示させたい武器データ</param>
    /// <param name="beforeItem">変更前の確認表示有り:進化前データ</param>
    public void Initialize(WeaponData weaponData, ItemData beforeItem = null)
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Start Initialize ");
            return;
        }

        // 引数チェック
        if (weaponData == null)
        {
            Console.LogError("weaponData null");
            return;
        }


        // Any previous rotation stops now, but the old models stay in place until a download
        // succeeds.
        State = null;

        // 名前表示
        m_itemNameText.Text = weaponData.Name;

        // Lv表記
        m_itemLvText.Text = string.Format(SystemText.GetText("txt_sys_0006"), weaponData.Level);
        if (beforeItem != null)
        {
            // When a comparison item is given, the level text is colored by comparing the old
            // level with the new one.
            Utility.SetStatusTextColor<int>(beforeItem.Level, weaponData.Level, m_itemLvText);
        }

        //maxLvは色を変える
        if (weaponData.Level >= weaponData.MaxLevel)
        {
            // The max-level color is applied after the comparison color, so it takes precedence.
            m_itemLvText.TextColor = GameConst.LEVEL_MAX_COLOR;
        }

        // レアリティ表示
        m_itemRarityUI.SetRarity(weaponData.Rarity, weaponData.EvoRank);

        // モデル表示
        List<string> bundleList = new List<string>();
        bundleList.Add(weaponData.ModelId);
        // Bows need a second bundle for the arrow model; the callback reads index 1 back as that
        // bundle.
        if (weaponData.WeaponType == WeaponType.Bow)
        {
            bundleList.Add(ModelStaticData.GetChangeBowArrowPrefix(weaponData.ModelId));
        }

        AssetBundleManager.Download(bundleList.ToArray(),
        (AssetBundle[] bundles) =>
        {
            WeaponModelRegulation.ModelType modelType = WeaponModelRegulation.ConvertWeaponTypeToModelType(weaponData.WeaponType);
            // Old models are destroyed only here, after the new bundles arrive, so a failed
            // download leaves the previous model shown.
            DestroyCreatedModels();
            GameObject wobj = Creator.CreateWeapon(bundleList[0]);
            m_createdModels.Add(wobj);
            GarbezaUIUtility.SetChild(wobj, m_weaponModelParent.GetModelBasePoint(modelType));
            WeaponModelPositionAdjustment wmp = Utility.SetComponent<WeaponModelPositionAdjustment>(wobj);
            // Each model is parented under the base point for its model type and then centered by
            // the adjustment component.
            wmp.AdjustmentCenterPosition();
            if (weaponData.WeaponType == WeaponType.Bow)
            {
                wobj = Creator.CreateWeapon(bundleList[1]);
                m_createdModels.Add(wobj);
                GarbezaUIUtility.SetChild(wobj, m_weaponModelParent.GetModelBasePoint(WeaponModelRegulation.ModelType.Arrow));
                wmp = Utility.SetComponent<WeaponModelPositionAdjustment>(wobj);
                wmp.AdjustmentCenterPosition();
            }

            State = () => {
                // モデルの回転
                Vector3 stageParentRotate = m_weaponModelParent.transform.eulerAngles;
                stageParentRotate.y += AddRotateAngleY * Time.deltaTime;
                // Adds 20 degrees per second and wraps into the range 0 to 360, so a full turn
                // takes 18 seconds.
                stageParentRotate.y = stageParentRotate.y % 360;
                m_weaponModelParent.transform.eulerAngles = stageParentRotate;
            };

            // Only the success path sets this; the error callback just logs, so IsStable keeps
            // whatever value it had.
            m_isInitializeFinish = true;

            // アセットバンドル解放
            Toolbox.Get<AssetBundleManager>().Release(bundleList.ToArray());

        },
        () =>
        {
            Console.LogError("Error Weapon Model Load");
        });

    }

    /// <summary>
    /// 防具の情報表示の初期化処理
    /// </summary>
    /// <param name="itemData">表示したい防具データ</param>
    /// <param name="before">変更前の確認表示有り:進化前データ</param>
    public void Initialize(ItemData itemData, ItemData before = null)
    {

        if (!m_isCanInitialize)
        {
            Console.LogError("Not Start Initialize ");
            return;
        }

        // 引数チェック
        if (itemData == null)
        {
            Console.LogError("itemData null");
            return;
        }

        // コスチュームデータの取得
        CostumeData costumeData = itemData.Costume;
        if (costumeData == null)
        {
            Console.LogError("costumeData null");
            return;
        }

        // Same order as the weapon overload: rotation stops now, and the models are replaced in
        // the download callback.
        State = null;

        // 名前表示
        m_itemNameText.Text = costumeData.Name;

        // Lv表記
        m_itemLvText.Text = string.Format(SystemText.GetText("txt_sys_0006"), itemData.Level);
        if (before != null)
        {
            Utility.SetStatusTextColor<int>(before.Level, itemData.Level, m_itemLvText);
        }

        //maxLvは色を変える
        if (itemData.Level >= itemData.MaxLevel)
        {
            m_itemLvText.TextColor = GameConst.LEVEL_MAX_COLOR;
        }

        // レアリティ表示
        m_itemRarityUI.SetRarity(itemData.Rarity, itemData.EvoRank);

        // モデル表示
        string headId = Creator.GetEquipCharaId(itemData);
        // The character bundle names come back as dictionary keys, and only those keys are
        // downloaded.
        Dictionary<string, int> bundleData = Creator.GetCharacterBundleNames(headId, itemData.ModelId, string.Empty, LoadAnimType.HomeIdleOnly, string.Empty, IdleAnimType.Ex);
        List<string> bundleList = new List<string>();
        bundleList.AddRange(bundleData.Keys);

        AssetBundleManager.Download(bundleList.ToArray(),
            (AssetBundle[] bundles) =>
            {
                // 着せ替え衣装モデルの生成
                DestroyCreatedModels();
                ModelBean modelBean = Creator.CreateCharacterNonController(headId, itemData.ModelId, string.Empty, IdleAnimType.Ex);
                GameObject obj = modelBean.Body;
                m_createdModels.Add(obj);
                GarbezaUIUtility.SetChild(obj, m_costumeModelParent);
                // A new animation player is created for each load and plays the Ex idle.
                m_modelPlayer = new CharacterAnimationPlayer(modelBean);
                m_modelPlayer.Play(AnimationType.ExIdle);
                // 後ろ向きにする
                Vector3 modelRotate = m_costumeModelParent.transform.eulerAngles;
                // The parent is turned to face away, and the rotation then continues from 180
                // degrees.
                modelRotate.y = 180f;
                m_costumeModelParent.transform.eulerAngles = modelRotate;

                State = () => {
                    // モデルの回転
                    Vector3 stageParentRotate = m_costumeModelParent.transform.eulerAngles;
                    stageParentRotate.y += AddRotateAngleY * Time.deltaTime;
                    stageParentRotate.y = stageParentRotate.y % 360;
                    m_costumeModelParent.transform.eulerAngles = stageParentRotate;
                };

                m_isInitializeFinish = true;
                // アセットバンドル解放
                Toolbox.Get<AssetBundleManager>().Release(bundleList.ToArray());
            },
            () =>
            {
                Console.LogError("Error Costume Model Load");
            });
    }

    /// <summary>
    /// 半選択状態のオフ
    /// </summary>
    public void AllOff()
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }

        // Stops the rotation and blanks the texts; created models are not destroyed here.
        State = null;

        // 名前表示をリセット
        m_itemNameText.Text = "";

        // Lv表記をリセット
        m_itemLvText.Text = "";

        // レアリティ表示をリセット
        m_itemRarityUI.SetRarity(0, 0);
    }
}
