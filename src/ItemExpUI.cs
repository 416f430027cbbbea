/*
 * Shows an item's experience bar and text, using m_expBar and the text and bar setters of
 * BaseExpUI. SetItemData, SetTypeExpPrm, SetExpPrm and SetNotMasterExpPrm draw a fixed state.
 * PlayAddExpAnimation puts a delegate into State that Update runs with the frame time until the
 * bar reaches its target, and EndAnimation jumps straight to that end.
 */
using UnityEngine;

public class ItemExpUI : BaseExpUI
{
    /// <summary>
    /// Elapsed time, counted from the level's lower bound, at which the running animation ends.
    /// </summary>
    private float m_finishAnimationSec;

    private bool m_isCanInitialize;

    public bool IsPlayAnimation { get { return State != null; } }

    private System.Action<float> State { get; set; }

    private void Awake()
    {
        if (InitializeBaseParameter() == false) return;

        m_isCanInitialize = true;
    }

    private void Update()
    {
        if (State != null) State(Time.deltaTime);
    }

    public void SetItemData(ItemData itemData)
    {
        if (m_isCanInitialize == false)
        {
            Console.LogError("Not Initialize");
            return;
        }

        if (itemData == null)
        {
            Console.LogError("itemData null");
            return;
        }

        // Weapons and costumes use the same formula; any other type logs and leaves the bar
        // unchanged.
        switch (itemData.Type)
        {
            default:
                Console.LogError(string.Format("Illegal type SelectItemData.Type"));
                break;

            case ItemType.Weapon:
                {
                    var maxLevel = itemData.IsBaseEnhance ? itemData.MaxLevel : itemData.Level;
                    SetExpPrm(itemData.Level, maxLevel, itemData.NowTotalExp, itemData.TargetExp, itemData.Rarity);
                }
                break;

            case ItemType.Costume:
                {
                    var maxLevel = itemData.IsBaseEnhance ? itemData.MaxLevel : itemData.Level;
                    SetExpPrm(itemData.Level, maxLevel, itemData.NowTotalExp, itemData.TargetExp, itemData.Rarity);
                }
                break;
        }
    }

    public void SetTypeExpPrm(WeaponData weaponData, bool isUseMaster = true)
    {
        var maxLevel = weaponData.IsBaseEnhance ? weaponData.MaxLevel : weaponData.Level;
        if (isUseMaster == true)
        {
            SetExpPrm(weaponData.Level, maxLevel, weaponData.NowExp, weaponData.TargetExp, weaponData.Rarity);
        }
        else
        {
            SetNotMasterExpPrm(weaponData.Level, maxLevel, weaponData.NowExp, weaponData.PrevExp, weaponData.TargetExp, weaponData.Rarity);
        }
    }

    public void SetTypeExpPrm(CostumeData costumeData, bool isUseMaster = true)
    {
        var maxLevel = costumeData.IsBaseEnhance ? costumeData.MaxLevel : costumeData.Level;
        if (isUseMaster == true)
        {
            SetExpPrm(costumeData.Level, maxLevel, costumeData.NowExp, costumeData.TargetExp, costumeData.Rarity);
        }
        else
        {
            SetNotMasterExpPrm(costumeData.Level, maxLevel, costumeData.NowExp, costumeData.PrevExp, costumeData.TargetExp, costumeData.Rarity);
        }
    }

    public void SetExpPrm(int level, int maxLevel, int nowTotalExp, int targetExp, int rarity)
    {
        // At max level the total experience is shown with a full bar; otherwise the current
        // level's lower bound is looked up from EnhancementMaster by rarity and level.
        if (level >= maxLevel)
        {
            SetMaxLvExpText(nowTotalExp);
            m_expBar.fillAmount = 1f;
        }
        else
        {
            SetExpText(nowTotalExp, targetExp);

            var currentLvExp = EnhancementMaster.GetTargetExp(rarity, level);
            SetExpBer(nowTotalExp, currentLvExp, targetExp);
        }
    }

    /// <summary>
    /// Same as SetExpPrm, except that the caller supplies the level's lower bound.
    /// </summary>
    public void SetNotMasterExpPrm(int level, int maxLevel, int nowTotalExp, int currentLvExp, int targetExp, int rarity)
    {
        if (level >= maxLevel)
        {
            SetMaxLvExpText(nowTotalExp);
            m_expBar.fillAmount = 1f;
        }
        else
        {
            SetExpText(nowTotalExp, targetExp);
            SetExpBer(nowTotalExp, currentLvExp, targetExp);
        }
    }

    public void PlayAddExpAnimation(
        int startExp, int targetExp, int currentLvExp, int nextLvExp,
        float maxAnimationSec = 3f, System.Action finishCallback = null
    )
    {
        // Time scales so that a whole level takes maxAnimationSec. With level bounds 100 to 200,
        // start 150, target 180 and 3 s, elapsed starts at 1.5 and the end is at 2.4; the first
        // frame at rate 0.625 gives 80 × 0.625 + 100 = 150.
        if (m_isCanInitialize == false)
        {
            Console.LogError("Not Initialize");
            return;
        }

        // A target not above the start fills the bar and finishes at once.
        if (startExp >= targetExp)
        {
            m_expBar.fillAmount = 1f;
            if (finishCallback != null) finishCallback();
            return;
        }

        // Guards against a zero or negative level span, which the divisions below would divide by.
        if (currentLvExp >= nextLvExp)
        {
            Console.LogError("currentLvExp >= nextLvExp");
            return;
        }

        if (targetExp > nextLvExp)
        {
            Console.LogError("targetExp > nextLvExp");
            return;
        }

        var elapsedTime = ((float)(startExp - currentLvExp) / (nextLvExp - currentLvExp)) * maxAnimationSec;
        m_finishAnimationSec = ((float)(targetExp - currentLvExp) / (nextLvExp - currentLvExp)) * maxAnimationSec;

        m_expBar.fillAmount = elapsedTime / m_finishAnimationSec;
        SetExpText(startExp, nextLvExp);

        State =
            (deltaTime) =>
            {
                elapsedTime += deltaTime;
                var rate = elapsedTime / m_finishAnimationSec;

                var exp = (int)((targetExp - currentLvExp) * rate) + currentLvExp;
                // The cap stops the last frame's overshoot from passing the target.
                exp = Mathf.Min(exp, targetExp);

                SetExpBer(exp, currentLvExp, nextLvExp);
                SetExpText(exp, nextLvExp);

                if (elapsedTime >= m_finishAnimationSec)
                {
                    State = null;
                    if (finishCallback != null) finishCallback();
                }
            };
    }

    public void EndAnimation()
    {
        if (m_isCanInitialize == false)
        {
            Console.LogError("Not Initialize");
            return;
        }

        if (State != null)
        {
            // Passing the full finish time as the frame time guarantees elapsed reaches the end,
            // so the final values are drawn and finishCallback runs.
            State(m_finishAnimationSec);
            State = null;
        }
    }
}
