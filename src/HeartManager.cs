/*
 * Holds one side's heart count through a MultiBattleHeartManager. Every public method forwards to
 * that object with its arguments unchanged, so the limits and checks live there. Subclasses such
 * as PlayerHeartManager register the component with the scene. Heart machine managers reach it
 * through delegates to read and spend hearts.
 */
using UnityEngine;

public abstract class HeartManager : MonoBehaviour
{
    MultiBattleHeartManager multiBattleHeartManager = new MultiBattleHeartManager();
    public MultiBattleHeartManager GetMultiBattleHeartManager()
    {
        return multiBattleHeartManager;
    }

    /// <summary>
    /// ハートの初期値と最大値
    /// </summary>
    public void InitHeart(int capHeart, int defHeart)
    {
        // The cap comes first, followed by the starting value.
        multiBattleHeartManager.InitHeart( capHeart, defHeart );
    }

    public int GetMaxHeart()
    {
        return multiBattleHeartManager.GetMaxHeart();
    }

    /// <summary>
    /// 現在のハートを取得
    /// </summary>
    public int GetCurrentHeart()
    {
        return multiBattleHeartManager.GetCurrentHeart();
    }

    /// <summary>
    /// ハートを減らす
    /// </summary>
    public void MinusHeart(int num)
    {
        multiBattleHeartManager.MinusHeart( num );
    }

    /// <summary>
    /// ハートを加算
    /// </summary>
    public void PlusHeart(int num)
    {
        multiBattleHeartManager.PlusHeart( num );
    }

    /// <summary>
    /// ハートを強制的にset
    /// </summary>
    public void ForceSetHeart(int num)
    {
        multiBattleHeartManager.ForceSetHeart(num);
    }

    /// <summary>
    /// ハートを最大値にする(デバッグ用)
    /// </summary>
    public void ResetMaxHeart()
    {
        multiBattleHeartManager.ResetMaxHeart();
    }

    /// <summary>
    /// ハートを0にする(デバッグ用)
    /// </summary>
    public void ResetZeroHeart()
    {
        multiBattleHeartManager.ResetZeroHeart();
    }

    /// <summary>
    /// ハートケース0かどうか
    /// </summary>
    public bool IsHeartEmpty()
    {
        return multiBattleHeartManager.IsHeartEmpty();
    }

    /// <summary>
    /// ハートが最大値かどうか
    /// </summary>
    public bool IsMaxHeart()
    {
        return multiBattleHeartManager.IsMaxHeart();
    }

    /// <summary>
    /// 指定した値を使用できるかどうか
    /// </summary>
    public bool CanUseHeart(int num)
    {
        return multiBattleHeartManager.CanUseHeart( num );
    }

    /// <summary>
    /// 指定した値を使用
    /// </summary>
    public bool UseHeart(int num)
    {
        // Passes back the inner manager's result, unlike MinusHeart, which returns nothing.
        return multiBattleHeartManager.UseHeart( num );
    }
}
