/*
 * Shows the item chosen for evolution next to its evolved form, switching between the weapon and
 * costume layouts according to StaticGameVarbs.SelectItem. Awake finds the status panels, the two
 * EvolutionItemUI views and the title texts. Initialize then picks the layout and starts the model
 * loads, and IsStable reports when the needed loads have finished.
 */
using UnityEngine;

/// <summary>
/// 進化アイテムの情報表示を行います.
/// </summary>
public class EvolutionItemListUI : MonoBehaviour
{
    /// <summary>
    /// 武器ステータス
    /// </summary>
    private EvolutionWeaponStatusUI m_weaponStatusUI;

    /// <summary>
    /// 防具ステータス
    /// </summary>
    private EvolutionCostumeStatusUI m_costumeStatusUI;

    /// <summary>
    /// 選択アイテムの情報
    /// </summary>
    private EvolutionItemUI m_beforeItemUI;

    /// <summary>
    /// 進化後アイテムの情報
    /// </summary>
    private EvolutionItemUI m_afterItemUI;

    /// <summary>
    /// アイテムタイトル(装備品目)
    /// </summary>
    private GarbezaUIText m_itemTitleText;

    /// <summary>
    /// アイテム名
    /// </summary>
    private GarbezaUIText m_itemTypeText;

    /// <summary>
    /// 初期化可能か
    /// </summary>
    private bool m_isCanInitialize;

    /// <summary>
    /// 進化後アイテムを非表示にしたか
    /// </summary>
    private bool m_isAfterItemOff;

    /// <summary>
    /// 停止判定プロパティ.
    /// </summary>
    public bool IsStable { get { return m_beforeItemUI.IsStable && (m_isAfterItemOff || m_afterItemUI.IsStable); } }

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        GameObject go;
        // Each lookup finds the child and then its component; any failure returns early and leaves
        // m_isCanInitialize false.
        if (!Utility.FindChildNullCheck(transform, "Weapon", out go) || !Utility.ComponentNullCheck<EvolutionWeaponStatusUI>(go, out m_weaponStatusUI))
        {
            return;
        }

        if (!Utility.FindChildNullCheck(transform, "Costume", out go) || !Utility.ComponentNullCheck<EvolutionCostumeStatusUI>(go, out m_costumeStatusUI))
        {
            return;
        }

        if (!Utility.FindChildNullCheck(transform, "ItemModels/BeforeAll", out go) || !Utility.ComponentNullCheck<EvolutionItemUI>(go, out m_beforeItemUI))
        {
            return;
        }

        if (!Utility.FindChildNullCheck(transform, "ItemModels/AfterAll", out go) || !Utility.ComponentNullCheck<EvolutionItemUI>(go, out m_afterItemUI))
        {
            return;
        }

        if (!Utility.FindChildNullCheck(transform, "ItemListTitle/ItemListText", out go) || !Utility.ComponentNullCheck<GarbezaUIText>(go, out m_itemTitleText))
        {
            return;
        }

        if (!Utility.FindChildNullCheck(transform, "ItemModels/ItemTitleAll/ItemText", out go) || !Utility.ComponentNullCheck<GarbezaUIText>(go, out m_itemTypeText))
        {
            return;
        }

        m_isCanInitialize = true;
    }

    /// <summary>
    /// 各パーツの初期化処理
    /// </summary>
    public void Initialize()
    {
        // This needs every lookup in Awake to have succeeded.
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Start Initialize ");
            return;
        }

        // A type other than costume or weapon is only logged, and the panels, texts and
        // m_isAfterItemOff are left unchanged.
        switch (StaticGameVarbs.SelectItem.Type)
        {
            default:
                Console.LogError("Error SelectItem Type");
                break;

            case ItemType.Costume:
                {
                    // Only the status panel matching the item type stays active.
                    m_costumeStatusUI.gameObject.SetActive(true);
                    m_weaponStatusUI.gameObject.SetActive(false);

                    m_itemTitleText.SystemID = "txt_evolution_0002";
                    m_itemTypeText.SystemID = "txt_evolution_0004";

                    m_costumeStatusUI.Initialize();
                    // The costume overload receives the whole ItemData; the after view also gets
                    // SelectItem, so its level text is colored against the original.
                    m_beforeItemUI.Initialize(StaticGameVarbs.SelectItem);

                    // Without an evolved item, the after view is cleared rather than loaded, and
                    // m_isAfterItemOff lets IsStable skip waiting on it, since AllOff loads no
                    // model.
                    m_isAfterItemOff = StaticGameVarbs.EvolutionItem == null;
                    if (StaticGameVarbs.EvolutionItem != null)
                    {
                        m_afterItemUI.Initialize(StaticGameVarbs.EvolutionItem, StaticGameVarbs.SelectItem);
                    }
                    else
                    {
                        m_afterItemUI.AllOff();
                    }
                    break;
                }

            case ItemType.Weapon:
                {
                    m_costumeStatusUI.gameObject.SetActive(false);
                    m_weaponStatusUI.gameObject.SetActive(true);

                    m_itemTitleText.SystemID = "txt_evolution_0001";
                    m_itemTypeText.SystemID = "txt_evolution_0003";

                    m_weaponStatusUI.Initialize();
                    // Weapons pass their WeaponData to the weapon overload, and SelectItem is
                    // still passed as the comparison item for the after view.
                    m_beforeItemUI.Initialize(StaticGameVarbs.SelectItem.Weapon);

                    m_isAfterItemOff = StaticGameVarbs.EvolutionItem == null;
                    if (StaticGameVarbs.EvolutionItem != null)
                    {
                        m_afterItemUI.Initialize(StaticGameVarbs.EvolutionItem.Weapon, StaticGameVarbs.SelectItem);
                    }
                    else
                    {
                        m_afterItemUI.AllOff();
                    }
                    break;
                }
        }
    }
}
