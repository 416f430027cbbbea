/// <summary>
/// Tracks one side's heart count against a cap no higher than MAX_NUM.
/// </summary>
public class MultiBattleHeartManager
{
    // ハート所持上限値
    private const int MAX_NUM = 9999;

    private int maxHeart;
    private int currentHeart;

    public MultiBattleHeartManager()
    {
    }

    /// <summary>
    /// ハートの設定
    /// </summary>
    /// <param name="capHeart">上限値</param>
    /// <param name="defHeart">初期値</param>
    public void InitHeart(int capHeart, int defHeart)
    {
        // Only the cap is clamped. defHeart is stored as given, so current can start above max or
        // below zero; with cap 20000 and def 10000, max becomes 9999 and current stays 10000.
        if (capHeart > MAX_NUM)
        {
            this.maxHeart = MAX_NUM;
            this.currentHeart = defHeart;
        }
        else
        {
            this.maxHeart = capHeart;
            this.currentHeart = defHeart;
        }
    }

    /// <summary>
    /// ハート上限値取得
    /// </summary>
    /// <returns>ハート上限値</returns>
    public int GetMaxHeart()
    {
        return this.maxHeart;
    }

    /// <summary>
    /// 現在のハート数取得
    /// </summary>
    /// <returns>現在のハート数</returns>
    public int GetCurrentHeart()
    {
        return this.currentHeart;
    }

    /// <summary>
    /// ハートの減算処理
    /// </summary>
    /// <param name="num">減らしたいハートの数</param>
    public void MinusHeart(int num)
    {
        // Clamped at zero, so subtracting more than held gives 0, not a negative count.
        this.currentHeart -= num;
        if (this.currentHeart < 0)
        {
            this.currentHeart = 0;
        }
    }

    /// <summary>
    /// ハートの加算処理
    /// </summary>
    /// <param name="num">増やしたいハートの数</param>
    public void PlusHeart(int num)
    {
        // Clamped to maxHeart. Integer overflow is not guarded; a very large num can wrap negative
        // before the check.
        this.currentHeart += num;
        if (this.currentHeart > this.maxHeart)
        {
            this.currentHeart = this.maxHeart;
        }
    }

    /// <summary>
    /// ハートの強制値設定
    /// </summary>
    /// <param name="num">設定したいハートの数</param>
    public void ForceSetHeart(int num)
    {
        // Sets the value as given, with no clamping to 0 or maxHeart.
        this.currentHeart = num;
    }

    /// <summary>
    /// ハートの状態を初期状態にする
    /// </summary>
    public void ResetMaxHeart()
    {
        this.currentHeart = this.maxHeart;
    }

    /// <summary>
    /// ハートの状態を最小状態にする
    /// </summary>
    public void ResetZeroHeart()
    {
        this.currentHeart = 0;
    }

    /// <summary>
    /// ハートが空か調べる
    /// </summary>
    /// <returns>空かどうか</returns>
    public bool IsHeartEmpty()
    {
        // Equality only; a negative value set via ForceSetHeart or InitHeart reads as not empty.
        return (this.currentHeart == 0);
    }

    /// <summary>
    /// ハートが満タンか調べる
    /// </summary>
    /// <returns>満タンかどうか</returns>
    public bool IsMaxHeart()
    {
        return (this.currentHeart == this.maxHeart);
    }

    /// <summary>
    /// ハートを使えるかどうか
    /// </summary>
    /// <param name="num">消費したい数</param>
    public bool CanUseHeart(int num)
    {
        // A negative num always passes, and UseHeart then adds hearts through MinusHeart without
        // clamping to the cap.
        return (this.currentHeart - num >= 0);
    }

    /// <summary>
    /// ハートを消費する
    /// </summary>
    /// <param name="num">消費したい数</param>
	public bool UseHeart(int num)
    {
        if (!CanUseHeart(num))
        {
            return false;
        }

        this.MinusHeart(num);

        return true;
    }


}
