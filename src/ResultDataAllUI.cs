/*
 * Shows the details of one newly obtained weapon or costume on the result screen, as a status
 * panel plus 3D models fetched through a delegate. Awake finds the animations, the costume root
 * and the cache node, and indexes transforms under the weapon and unit roots by name. Reset
 * rebuilds the two status panels from template children and parks any shown models back in the
 * cache. ActiveGetNewItemData fills a panel, parents models under slots chosen from their names,
 * and plays the in-animation, the background and a sound. Hide plays the out-animation and, on its
 * completion, hides everything and runs the caller's action. SetNewItemDelegate and resultState
 * must be set before anything is shown.
 */
using System;
using UnityEngine;

/// <summary>
/// 取得したアイテムのステータス表示
/// </summary>
public class ResultDataAllUI : MonoBehaviour
{
    //------------------------------
    // 定数
    //------------------------------
    /// <summary> 武器用ステータスUI </summary>
    private const string WeaponStatusPath = "WeaponUnitStatusAll";
    /// <summary> コス用ステータスUI </summary>
    private const string CostumeStatusPath = "CostumeStatusAll";
    /// <summary> 3D武器ユニットルート </summary>
    private const string WeaponUnitModelRootPath = "UW_All";
    /// <summary> 3Dユニットルート </summary>
    private const string UnitModelRootPath = WeaponUnitModelRootPath + "/UnitAll";
    /// <summary> 3D武器ルート </summary>
    private const string WeaponModelRootPath = WeaponUnitModelRootPath + "/WeaponAll";
    /// <summary> 3Dコスモデルのパス </summary>
    private const string CostumeModelPath = "PC_All/PlayerAll/3DPlayer";
    /// <summary> アニメーションのパス </summary>
    private const string AnimationPath = "GetAnim";
    /// <summary> 背景アニメーションのパス </summary>
    private const string BackAnimationPath = "BackAnimation";

    /// <summary> キャッシュのノード </summary>
    private const string CachePath = "CacheAll";

    /// <summary> 武器ルートのプレフィックス </summary>
    private const string WeaponRootPrefix = "3DWeapon_";
    /// <summary> ユニットルートのプレフィックス </summary>
    private const string UnitRootPrefix = "3DUnit_";
    /// <summary> モデル名用の分割文字 / // name format : [prefix]_[id]_[model]_[index] </summary>
    private const char SplitCharacter = '_';
    /// <summary> モデル用ノード名 </summary>
    private const string WeaponCenterPointName = "wep_cen";

    /// <summary> モデル配置用レイヤー名 </summary>
    private const string ModelLayer = "FrontGUI";

    /// <summary> 武器プレフィックス </summary>
    private const string WeaponPrefix = "wep";
    /// <summary> ユニットプレフィックス </summary>
    private const string UnitPrefix = "uni";
    /// <summary> コスチュームプレフィックス </summary>
    private const string CostumePrefix = "cos";

    /// <summary> 再生する効果音の名前 </summary>
    private const string SoundName = "Play_se_0109";

    /// <summary> 文字列で分割した際の最大数</summary>
    private const int SPLIT_MAX = 3;

    /// <summary>モデルタイプ</summary>
    private enum ModelType
    {
        /// <summary>
        /// Each value has its own displayed-model field, so a weapon, a sub weapon, a unit and a
        /// costume can each occupy a slot at the same time.
        /// </summary>
        Weapon,
        SubWeapon,
        Unit,
        Costume,
    }

    //------------------------------
    // メンバ
    //------------------------------
    /// <summary>背景アニメーション</summary>
    private GarbezaSsSpritePlayer m_back = null;
    /// <summary>UIの情報</summary>
    private DetailWepUniUI m_weaponStatus = null;
    /// <summary>
    /// Costume status panel, created by Reset from a template child; it and m_weaponStatus are
    /// switched so only one is active while an item is shown.
    /// </summary>
    private DetailCosUI m_costumeStatus = null;
    /// <summary>アニメーション</summary>
    private GarbezaSsSpritePlayer m_animation = null;
    /// <summary>武器用モデル</summary>
    private GameObject m_weapon = null;
    /// <summary>サブ武器用モデル</summary>
    private GameObject m_subWeapon = null;
    /// <summary>ユニット用モデル</summary>
    private GameObject m_unit = null;
    /// <summary>コスチューム用モデル</summary>
    private GameObject m_costume = null;
    /// <summary>モデル保存用のノード</summary>
    private Transform m_cache = null;
    /// <summary> 武器ルート</summary>
    private System.Collections.Generic.Dictionary<string, Transform> m_weaponRoot = null;
    /// <summary> ユニットルート</summary>
    private System.Collections.Generic.Dictionary<string, Transform> m_unitRoot = null;
    /// <summary> コスチュームルート</summary>
    private Transform m_costumeRoot = null;
    /// <summary>戦闘終了ステート</summary>
    public ResultStateEvaluationDropItem resultState { private get; set; }
    /// <summary> モデルを取ってくるデリゲート </summary>
    private GetNewItemModelDelegate GetNewItemModel = null;

    //------------------------------
    // メソッド
    //------------------------------
    private void Awake()
    {
        // パスからスクリプト取得
        Utility.FindChildAndComponentNullCheck(gameObject, AnimationPath,       out m_animation);
        // A child that is not found leaves its field null; the play helpers check m_animation and
        // m_back for null before use.
        Utility.FindChildAndComponentNullCheck(gameObject, BackAnimationPath,   out m_back);
        // Costume models are parented straight under this transform, with no name-based slot
        // lookup.
        Utility.FindChildAndComponentNullCheck(gameObject, CostumeModelPath,    out m_costumeRoot);
        Utility.FindChildAndComponentNullCheck(gameObject, CachePath,           out m_cache);

        // 武器ルートの調査
        GameObject root;
        // GetComponentsInChildren includes the root itself and, by default, only active objects,
        // so only nodes active at Awake become slots. Dictionary.Add throws on a repeated key, so
        // every indexed node name must be unique.
        if (Utility.FindChildNullCheck(gameObject.transform, WeaponModelRootPath, out root))
        {
            m_weaponRoot = new System.Collections.Generic.Dictionary<string, UnityEngine.Transform>();
            Transform[] nodes = root.transform.GetComponentsInChildren<Transform>();
            foreach (Transform node in nodes)
            {
                m_weaponRoot.Add(node.name, node);
            }
        }

        // ユニットルートの調査
        if (Utility.FindChildNullCheck(gameObject.transform, UnitModelRootPath, out root))
        {
            // Unit slots are indexed the same way, keyed by node name under the unit root.
            m_unitRoot = new System.Collections.Generic.Dictionary<string, UnityEngine.Transform>();
            Transform[] nodes = root.transform.GetComponentsInChildren<Transform>();
            foreach (Transform node in nodes)
            {
                m_unitRoot.Add(node.name, node);
            }
        }
    }

    //------------------------------
    // 3D表示制御用
    //------------------------------
    /// <summary>
    /// 3Dを表示用の親に付ける
    /// </summary>
    private void Forward3DDisplayParent(ModelType a_type, GameObject a_modelData)
    {
        // 表示中のモデルを入れ替え
        Reverse3DDisplayParent(a_type);

        // The previous model of this type has already gone back to the cache, so a null model just
        // leaves the slot empty.
        if (a_modelData == null)
        {
            return;
        }

        switch (a_type)
        {
        case ModelType.Weapon:  // 武器
        case ModelType.SubWeapon:
            // Weapon and sub weapon share the placement code below; only the field that remembers
            // the model differs.
            if (ModelType.Weapon == a_type)
            {
                m_weapon = a_modelData;
            }
            else
            {
                m_subWeapon = a_modelData;
            }
            // The slot comes from the second '_'-separated part of the model name: for example
            // "wep_12_a_0" splits into four parts and selects the node "3DWeapon_12".
            string[] tWeaponModel = a_modelData.name.Split(SplitCharacter);
            // With fewer than three parts, or with no slot of that name, the model is remembered
            // in its field but stays inactive under the cache.
            if (tWeaponModel.Length < SPLIT_MAX)
            {
                return;
            }

            string tWeaponName = WeaponRootPrefix + tWeaponModel[1];
            if (!m_weaponRoot.ContainsKey(tWeaponName))
            {
                return;
            }
            // Passing false keeps the model's local position, rotation and scale, so it is placed
            // relative to the slot node.
            a_modelData.transform.SetParent(m_weaponRoot[tWeaponName], false);
            // 武器用はノードの調整
            GameObject centerPointNode = Utility.FindGameObjectInChildren(a_modelData, WeaponCenterPointName);
            if (centerPointNode != null)
            {
                // Negating the center node's offset puts that node on the slot's origin: a wep_cen
                // at (0, 0.5, 0) moves the model to (0, -0.5, 0). This holds when wep_cen is a
                // direct child of the model.
                a_modelData.transform.localPosition = -centerPointNode.transform.localPosition;
            }
            a_modelData.SetActive(true);
            break;
        case ModelType.Unit:    // ユニット
            m_unit = a_modelData;

            string[] tUnitModel = a_modelData.name.Split(SplitCharacter);
            if (tUnitModel.Length < SPLIT_MAX)
            {
                return;
            }

            // Units follow the same naming rule, with the unit prefix and the unit slot table.
            string tUnitName = UnitRootPrefix + tUnitModel[1];
            if (!m_unitRoot.ContainsKey(tUnitName))
            {
                return;
            }

            a_modelData.transform.SetParent(m_unitRoot[tUnitName], false);
            a_modelData.SetActive(true);

            // ユニットのエフェクト再生用
            UnitParticleController tEffectScript = m_unitRoot[tUnitName].GetComponent<UnitParticleController>();
            if (tEffectScript != null)
            {
                tEffectScript.ReInitialize();
                tEffectScript.Play(0.0f);
            }
            break;
        case ModelType.Costume: // コスチューム
            m_costume = a_modelData;
            // The costume always goes under the single costume root, with no name check.
            a_modelData.transform.SetParent(m_costumeRoot, false);
            a_modelData.SetActive(true);
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// 表示中の3Dをキャッシュに戻す
    /// </summary>
    private void Reverse3DDisplayParent(ModelType a_type)
    {
        GameObject tObj = null;
        switch (a_type)
        {
        case ModelType.Weapon:  tObj = m_weapon;    break;
        case ModelType.SubWeapon:  tObj = m_subWeapon;    break;
        case ModelType.Unit:    tObj = m_unit;      break;
        case ModelType.Costume: tObj = m_costume;   break;
        }
        
        // The current model is deactivated and moved under the cache, keeping its local transform
        // values.
        if (tObj != null)
        {
            tObj.SetActive(false);
            tObj.transform.SetParent(m_cache, false);
            tObj = null;
        }
    }

    /// <summary>
    /// すべての3Dを表示解除してキャッシュに戻す
    /// </summary>
    private void ReverseAll3DDisplayParent()
    {
        // Unlike Reverse3DDisplayParent, this also nulls each field, so a later call finds nothing
        // left to move.
        if (m_weapon != null)
        {
            m_weapon.SetActive(false);
            m_weapon.transform.SetParent(m_cache, false);
            m_weapon = null;
        }
        
        if (m_subWeapon != null)
        {
            m_subWeapon.SetActive(false);
            m_subWeapon.transform.SetParent(m_cache, false);
            m_subWeapon = null;
        }

        if (m_unit != null)
        {
            m_unit.SetActive(false);
            m_unit.transform.SetParent(m_cache, false);
            m_unit = null;
        }

        if (m_costume != null)
        {
            m_costume.SetActive(false);
            m_costume.transform.SetParent(m_cache, false);
            m_costume = null;
        }
    }

    /// <summary>
    /// キャッシュにモデルを追加する
    /// </summary>
    public void AddCacheModel(GameObject a_obj)
    {
        // Resets world rotation and moves every object in the hierarchy to the ModelLayer layer,
        // then parks the model inactive under the cache until Forward3DDisplayParent shows it.
        a_obj.transform.rotation = UnityEngine.Quaternion.identity;
        GarbezaUIUtility.SetLayerRecursively(a_obj, ModelLayer);
        a_obj.transform.SetParent(m_cache, false);
        a_obj.SetActive(false);
    }

    /// <summary>
    /// 新規取得アイテムデータの表示
    /// </summary>
    /// <param name="a_data"> リザルトアイテムデータ </param>
    /// <param name="a_newData"> 新規アイテムデータ </param>
    public void ActiveGetNewItemData(ResultItemData a_data, NewItemData a_newData)
    {
        // 表示
        ShowUI(a_data, a_newData);

        // 演出開始
        PlayInAnimation();
        // The background plays forward here and in reverse in Hide.
        PlayBackAnimation(SsAnimePlayDirection.Forward);

        // SEをここで再生
        resultState.PlaySe(SoundName);
    }


    /// <summary>
    /// 表示するUIの選択
    /// </summary>
    private void ShowUI(ResultItemData a_data, NewItemData a_newData)
    {
        // Without a delegate, no panel or model changes, but the caller still plays the animations
        // and the sound.
        if (GetNewItemModel == null)
        {
            return;
        }

        // Only weapon and costume types switch panels and models; any other type leaves the
        // current display as it is.
        switch (a_data.Type)
        {
        // 武器
        case ItemType.Weapon:
            m_costumeStatus.gameObject.SetActive(false);
            m_weaponStatus.gameObject.SetActive(true);
            // The weapon panel takes both the weapon and its unit data.
            m_weaponStatus.UpdateWeaponParameter(a_newData.Weapon, a_newData.Unit);
            m_weaponStatus.UpdateUnitParameter  (a_newData.Unit);
            
            // The delegate is called once per model with the same state index, and each call
            // replaces what that slot was showing.
            Forward3DDisplayParent(ModelType.Weapon, GetNewItemModel(a_data.State).WeaponModel);
            Forward3DDisplayParent(ModelType.SubWeapon, GetNewItemModel(a_data.State).SubWeaponModel);
            Forward3DDisplayParent(ModelType.Unit, GetNewItemModel(a_data.State).UnitModel);

            // After the models are placed, the unit's animation is set to idle.
            GetNewItemModel(a_data.State).UnitAnim.Play(AnimationType.Idle);

            break;
        // コスチューム
        case ItemType.Costume:
            m_weaponStatus.gameObject.SetActive(false);
            m_costumeStatus.gameObject.SetActive(true);
            m_costumeStatus.UpdateCostumeParameter(a_newData.Costume);

            // For costumes, only the chara model's body is shown, and its animation is set to
            // ExIdle.
            Forward3DDisplayParent(ModelType.Costume, GetNewItemModel(a_data.State).CharaModel.Body);

            GetNewItemModel(a_data.State).CharaAnim.Play(AnimationType.ExIdle);
            break;
        }
    }

    /// <summary> NewItemModelを取ってくるデリゲート登録 </summary>
    public void SetNewItemDelegate( GetNewItemModelDelegate a_delegate ) { GetNewItemModel = a_delegate; }

    /// <summary>隠す</summary>
    public void Hide(Action a_action)
    {
        // HideUI and a_action run only from the out-animation's completion callback; when
        // m_animation is null, PlayOutAnimation returns without calling it, so neither runs.
        PlayOutAnimation(() =>
        {
            HideUI();

            a_action.Invoke();
        });
        // The background plays in reverse while the out-animation runs.
        PlayBackAnimation(SsAnimePlayDirection.Reverse);
    }

    /// <summary>
    /// UIを隠す
    /// </summary>
    private void HideUI()
    {
        m_animation.gameObject.SetActive(false);
        m_back.gameObject.SetActive(false);
        m_weaponStatus.gameObject.SetActive(false);
        m_costumeStatus.gameObject.SetActive(false);

        // 3Dを隠す
        ReverseAll3DDisplayParent();
    }

    /// <summary>リセット</summary>
    public void Reset()
    {
        // Destroy is deferred to the end of the frame, but the fields are reassigned right away to
        // new panels built from the template children.
        if (m_weaponStatus != null)
        {
            Destroy(m_weaponStatus.gameObject);
        }
        if (m_costumeStatus != null)
        {
            Destroy(m_costumeStatus.gameObject);
        }

        GameObject prefab = null;
        // The new panel is set to result mode with its equip, reinforce and enhance buttons and
        // its indicator hidden, and starts inactive until ShowUI turns it on.
        if (Utility.FindChildNullCheck(transform, WeaponStatusPath, out prefab))
        {
            m_weaponStatus = DetailWepUniUI.CreateUI(prefab, "WeaponStatus");
            m_weaponStatus.InitIcon();
            m_weaponStatus.IsDisplayMode = DetailWepUniUI.DisPlayMode.Result;
            m_weaponStatus.EquipChangeBtn.gameObject.SetActive(false);
            m_weaponStatus.ReinforceBtn.gameObject.SetActive(false);
            m_weaponStatus.EnhancedWeaponBtn.gameObject.SetActive(false);
            m_weaponStatus.SetIndicatorActive(false);
            m_weaponStatus.gameObject.SetActive(false);
        }
        if (Utility.FindChildNullCheck(transform, CostumeStatusPath, out prefab))
        {
            m_costumeStatus = DetailCosUI.CreateUI(prefab, "CostumeStatus");
            m_costumeStatus.InitIcon();
            m_costumeStatus.IsDisplayMode = DetailCosUI.DisPlayMode.Result;
            m_costumeStatus.EquipChangeBtn.gameObject.SetActive(false);
            m_costumeStatus.ReinforceBtn.gameObject.SetActive(false);
            m_costumeStatus.EnhancedCostumeBtn.gameObject.SetActive(false);
            m_costumeStatus.SetIndicatorActive(false);
            m_costumeStatus.gameObject.SetActive(false);
        }

        // Both sprite animations start hidden; the play helpers activate them again.
        if (m_animation != null)
        {
            m_animation.gameObject.SetActive(false);
        }

        if (m_back != null)
        {
            m_back.gameObject.SetActive(false);
        }

        // 3Dを隠す
        ReverseAll3DDisplayParent();
    }

    /// <summary>
    /// UIの背景エフェクト
    /// </summary>
    private void PlayBackAnimation(SsAnimePlayDirection a_direction)
    {
        if (m_back == null)
        {
            return;
        }

        m_back.gameObject.SetActive(true);
        // The direction is set on the sprite before Play, so Hide can run the same background
        // backwards.
        m_back.Sprite.PlayDirection = a_direction;
        m_back.Play(false, null);
    }

    /// <summary>
    /// UIのOut演出
    /// </summary>
    private void PlayOutAnimation(Action a_action)
    {
        if (m_animation == null)
        {
            return;
        }

        m_animation.gameObject.SetActive(true);
        // a_action is passed to Out as its completion callback.
        m_animation.Out(a_action);
    }

    /// <summary>
    /// UIのIn演出
    /// </summary>
    private void PlayInAnimation()
    {
        if (m_animation == null)
        {
            return;
        }

        m_animation.gameObject.SetActive(true);
        // The in-animation runs with no completion callback; nothing waits for it.
        m_animation.In(null);
    }

    /// <summary> モデルをとってくるデリゲート </summary>
    public delegate NewItemModel GetNewItemModelDelegate(int a_state);
}
