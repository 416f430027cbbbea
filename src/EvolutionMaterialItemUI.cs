/*
 * Displays one evolution material as an icon with its name and a count, and can highlight it with
 * a flash animation when it can be up-converted. Create spawns the prefab under a parent, and
 * Awake resolves its parts. Initialize must then build the icon and hook the click, before
 * SetEvolutionMaterial fills the view and looks up the carried material one size up.
 * IsUpConversion combines the material's own stock with the room that carried item has left under
 * the capacity.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 進化素材アイテムのUI設定を行います.
/// </summary>
public class EvolutionMaterialItemUI : MonoBehaviour {

    /// <summary>
    /// 名前のデフォルトカラー
    /// </summary>
    private static readonly Color32 DefaultNameColor = new Color32(255, 180, 0, 255);

    /// <summary>
    /// 進化素材データ
    /// </summary>
    private EvoMaterialData m_materialItemData;

    /// <summary>
    /// 進化素材変換データ
    /// </summary>
    private EvoMaterialData m_conversionMaterialItemData;

    /// <summary>
    /// クリック時のコールバック処理
    /// </summary>
    public Action<EvoMaterialData> ClickCallback { private get; set; }

    /// <summary>
    /// アイコン親
    /// </summary>
    private GameObject m_goIconParent;

    /// <summary>
    /// 素材アイコン
    /// </summary>
    private EvolutionItemIconUI m_icon;

    /// <summary>
    /// 所持数
    /// </summary>
    private GarbezaUIText m_possessionNumText;

    /// <summary>
    /// 名前
    /// </summary>
    private GarbezaUIText m_nameText;

    /// <summary>
    /// フラッシュスプライト
    /// </summary>
    private UISprite m_flashSprite;

    /// <summary>
    /// Nameカラーアニメーション
    /// </summary>
    private TweenColor m_nameTweenColor;

    /// <summary>
    /// 数カラーアニメーション
    /// </summary>
    private TweenColor m_numberTweenColor;

    /// <summary>
    /// フラッシュ拡縮アニメーション
    /// </summary>
    private TweenScale m_flashTweenScale;

    /// <summary>
    /// 初期化可能か
    /// </summary>
    private bool m_isCanInitialize;

    /// <summary>
    /// SystemText管理クラスアクセス.
    /// </summary>
    private GarbezaSystemText SystemText
    {
        get { return Toolbox.Get<GarbezaSystemText>(); }
    }

    /// <summary>
    /// 進化素材の情報プロパティ
    /// </summary>
    public EvoMaterialData EvolutionMaterial { get { return m_materialItemData; } }

    /// <summary>
    /// 進化素材の変換情報プロパティ
    /// </summary>
    public EvoMaterialData ConversionEvolutionMaterial { get { return m_conversionMaterialItemData; } }

    /// <summary>
    /// 変換可能か
    /// </summary>
    public bool IsUpConversion
    {
        get
        {
            if (m_materialItemData == null)
            {
                return false;
            }
            // This needs a nonzero UpConvNum and enough stock for one conversion; for example,
            // UpConvNum 5 with CarryNum 4 fails. The next-size item must then be absent from the
            // carried list or below EvoMatCapacity.
            if (m_materialItemData.UpConvNum != 0
                && m_materialItemData.CarryNum >= m_materialItemData.UpConvNum)
            {
                if (m_conversionMaterialItemData == null
                    || m_conversionMaterialItemData.CarryNum < StaticGameVarbs.ServiceStatus.EvoMatCapacity)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// アイコンのコリダーの有効フラグプロパティ
    /// </summary>
    public bool IsColliderEnable
    {
        set
        {
            if (m_icon != null)
            {
                // Does nothing until Initialize has created the icon.
                m_icon.InputUI.IsColliderEnable = value;
            }
        }
    }

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        // 素材アイコン親
        if (!Utility.FindChildNullCheck(transform, "IconPoint", out m_goIconParent))
        {
            return;
        }

        // 名前
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(gameObject, "Name", out m_nameText))
        {
            return;
        }

        // 所持数
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(gameObject, "Number", out m_possessionNumText))
        {
            return;
        }

        if (!Utility.FindChildAndComponentNullCheck<UISprite>(gameObject, "Flash", out m_flashSprite)
            || !Utility.FindChildAndComponentNullCheck<TweenColor>(gameObject, "Name", out m_nameTweenColor)
            || !Utility.FindChildAndComponentNullCheck<TweenColor>(gameObject, "Number", out m_numberTweenColor)
            || !Utility.FindChildAndComponentNullCheck<TweenScale>(gameObject, "Flash", out m_flashTweenScale))
        {
            return;
        }

        m_isCanInitialize = true;
        // Called after the flag is set because SetFlashEnable refuses to run otherwise, so the
        // view starts without the flash.
        SetFlashEnable(false);
    }

    /// <summary>
    /// EvolutionMaterialItemUIを生成します
    /// </summary>
    /// <param name="parent">生成親</param>
    /// <param name="objName">生成Object名</param>
    /// <returns>生成したEvolutionMaterialItemUI</returns>
    public static EvolutionMaterialItemUI Create(GameObject parent, string objName = "EvolutionMaterialItemUI")
    {
        // Instantiates the prefab at the given resource path under parent; on failure the caller
        // gets null.
        GameObject transObj = GarbezaUIUtility.CreateGameObject(objName, parent, "2D/Parts/EvolutionMaterial/EvolutionMaterialItemUI");

        if (transObj == null)
        {
            Console.LogError("Miss EvolutionMaterialItemUI Create");
            return null;
        }

        EvolutionMaterialItemUI result = Utility.SetComponent<EvolutionMaterialItemUI>(transObj);
        return result;
    }

    /// <summary>
    /// 各パーツの初期化
    /// </summary>
    public void Initialize()
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Start Initialize ");
            return;
        }

        // アイコンの生成
        m_icon = EvolutionItemIconUI.CreateUI(m_goIconParent, BaseIconUI.ICON_TYPE.S, null);

        // The click passes the currently stored material to ClickCallback, so it reflects the
        // latest SetEvolutionMaterial call, and it plays the select sound even without a callback.
        m_icon.InputUI.ClickCallback = (inputParts) =>
        {
            // 選択時のコールバック
            if (ClickCallback != null)
            {
                ClickCallback(m_materialItemData);
            }

            // 選択時のSE
            Toolbox.Get<SoundManager>().PlaySe("Play_se_0001", null);
        };
    }

    /// <summary>
    /// 素材情報を反映
    /// </summary>
    /// <param name="materialData">反映させたい素材情報</param>
    /// <param name="isFlash">フラッシュ表示可能か</param>
    public void SetEvolutionMaterial(EvoMaterialData materialData, bool isFlash = false)
    {
        // Without an explicit count the carried count is shown; a null material passes 0 and is
        // then rejected by the main overload.
        SetEvolutionMaterial(materialData, materialData != null ? materialData.CarryNum : 0, isFlash);
    }

    /// <summary>
    /// 素材の情報を反映
    /// </summary>
    /// <param name="materialData">反映させたい素材情報</param>
    /// <param name="num">所持数</param>
    /// <param name="isFlash">変換表示可能か</param>
    public void SetEvolutionMaterial(EvoMaterialData materialData, int num, bool isFlash = false)
    {
        // Initialize must also have run, because the icon it creates is used below.
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Start Initialize ");
            return;
        }

        // 引数チェック
        if (materialData == null)
        {
            Console.LogError("materialData null");
            return;
        }

        m_materialItemData = materialData;
        // The conversion target is recomputed for each material; IsUpConversion and the conversion
        // window both read it.
        m_conversionMaterialItemData = GetUpConversionMaterial();

        // 名前表示
        m_nameText.Text = materialData.Name;

        // アイコン表示
        m_icon.SetEvolutuionItemData(materialData);

        // 所持数表示
        m_possessionNumText.Text = string.Format(SystemText.GetText("txt_evolution_item_0010"), num);

        // The flash shows only when it was requested and the material can be up-converted; every
        // other case turns it off.
        if (isFlash)
        {
            if (IsUpConversion)
            {
                SetFlashEnable(true);
            }
            else
            {
                SetFlashEnable(false);
            }
        }
        else
        {
            SetFlashEnable(false);
        }
    }

    /// <summary>
    /// フラッシュエフェクトの有効フラグをセットします
    /// </summary>
    /// <param name="isEnable">有効にするか</param>
    private void SetFlashEnable(bool isEnable)
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Initialize ");
            return;
        }

        if (isEnable)
        {
            m_flashSprite.enabled = true;
            // Enabling plays the scale tween and both color tweens forward.
            m_flashTweenScale.PlayForward();
            m_nameTweenColor.PlayForward();
            m_numberTweenColor.PlayForward();
        }
        else
        {
            // Disabling stops the tweens and resets both text colors, because a stopped color
            // tween leaves the text at whatever color it last set.
            m_flashSprite.enabled = false;
            m_flashTweenScale.enabled = false;
            m_nameTweenColor.enabled = false;
            m_nameText.TextColor = DefaultNameColor;
            m_numberTweenColor.enabled = false;
            m_possessionNumText.TextColor = Color.white;
        }
    }

    /// <summary>
    /// 変換できる素材を取得する
    /// </summary>
    /// <returns>変換出来る素材情報</returns>
    private EvoMaterialData GetUpConversionMaterial()
    {
        // No conversion target is looked up for Super or Large materials.
        if (m_materialItemData.Size == EvoMatSize.Super || m_materialItemData.Size == EvoMatSize.Large)
        {
            return null;
        }
        // Searches the carried materials for the same category one size step up and returns the
        // first match in iteration order, or null if none is carried.
        var tmpList = new List<EvoMaterialData>(StaticGameVarbs.CarryEvoMaterialItems.Values);
        for (int i = 0; i < tmpList.Count; ++i)
        {

            if (m_materialItemData.Category == tmpList[i].Category
                && (int)m_materialItemData.Size + 1 == (int)tmpList[i].Size)
            {
                return tmpList[i];
            }
        }
        return null;
    }
}
