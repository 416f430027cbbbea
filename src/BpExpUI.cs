/*
 * Drives a rank-points bar and its text on a PvP result screen. SetBpPrm draws a still state,
 * while the two Play methods put a per-frame delegate in State that Update feeds with
 * Time.deltaTime until the bar reaches its target. Both animations map time linearly onto the
 * level's range, so a full level takes maxAnimationSec and a partial move starts partway along
 * that timeline. The m_isPlayAdd and m_isPlaySub flags and the shared durations let EndAnimation
 * jump a running animation to its end. Awake must succeed before any public method does work.
 */
using UnityEngine;

using System.Linq;

public class BpExpUI : BaseExpUI
{
    //呼び出すアニメーションの間隔
    private float m_finishAnimationSec;
    /// <summary>
    /// Full span of the subtract timeline, equal to maxAnimationSec; it is the rate divisor and the
    /// jump EndAnimation applies.
    /// </summary>
    private float m_maxElapsedTime;
    //初期化できたか
    private bool m_isCanInitialize;
    //動いているのが足しているアニメーションか
    private bool m_isPlayAdd;
    //動いているのが引いているアニメーションか
    private bool m_isPlaySub;
    //動いているのが最大ランクをもっているか
    private bool m_isMaxRank;
    //最大ランクのID
    private int m_lastRankId;

    /// <summary> アニメーションをプレイしているか </summary>
    public bool IsPlayAnimation { get { return State != null; } }

    //更新処理　アニメーションで使っているデリゲート
    private System.Action<float> State { get; set; }

    /// <summary>
    /// When the base setup fails, m_isCanInitialize stays false, so SetBpPrm, both Play methods and
    /// EndAnimation only log an error.
    /// </summary>
    private void Awake()
    {
        if (!InitializeBaseParameter())
            return;

        //最大のランクを探す
        int[] rankKeys = PvP.BattleRankMaster.GetAllRankData().Keys.ToArray();
        // Takes the last key in the array of the rank table's keys as the last rank's id, so the
        // table needs at least one entry; SetBpPrm uses that rank's TargetBp as the bar's upper
        // bound at max rank.
        m_lastRankId = rankKeys[rankKeys.Length - 1];

        m_isCanInitialize = true;
    }


    // Update is called once per frame
    private void Update()
    {
        // State is null when idle; each animation clears it itself on its final frame.
        if (State != null)
            State(Time.deltaTime);
    }

    /// <summary>
    /// ステータスを設定し処理開始
    /// </summary>
    /// <param name="resultRankData">リザルトのランクのデータ</param>
    public void SetBpPrm(PvP.BattleRankData resultRankData)
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Initialize", true);
            return;
        }

        if(resultRankData == null)
        {
            Console.LogError("BattleRankData null", true);
            return;
        }

        int maxRank = StaticGameVarbs.ServiceStatus.BattleRankMax;

        //最大ランク以上か？
        int lvupExp = resultRankData.TargetBp;
        // At or above the max rank's target BP, the text switches to the max-level form and the
        // bar's upper bound becomes the last rank's TargetBp instead of resultRankData.TargetBp;
        // PrevBp is passed as the bar's lower bound.
        if (resultRankData.NowBp >= PvP.BattleRankMaster.GetRankTargetBp(maxRank))
        {
            SetMaxLvExpText(resultRankData.NowBp);
            lvupExp = PvP.BattleRankMaster.GetRankData(m_lastRankId).TargetBp;
        }
        else
        {
            //経験値のテキストを設定
            SetExpText(resultRankData.NowBp,lvupExp);
        }
        
        //経験値バーを操作
        SetExpBer(resultRankData.NowBp,resultRankData.PrevBp,lvupExp);
    }

    /// <summary>
    /// Fills the bar from startExp to targetExp inside the level [currentLvExp, nextLvExp], then
    /// runs finishCallback. For current 0, next 100, start 20, target 60, max 3: elapsedTime starts
    /// at 0.6 and m_finishAnimationSec is 1.8, so the move takes 1.2 seconds.
    /// </summary>
    public void PlayAddBpExpAnimation(int startExp, int targetExp, int currentLvExp,int nextLvExp,float maxAnimationSec = 3, bool maxRankFlag = false,System.Action finishCallback = null)
    {
        // EndAnimation reads these flags to choose how far to jump the running delegate.
        m_isPlayAdd = true;
        m_isPlaySub = false;
        m_isMaxRank = maxRankFlag;

        if (!m_isCanInitialize)
        {
            Console.LogError("Not Initialize", true);
            return;
        }

        //足していないならアニメーションしない
        if (startExp >= targetExp)
        {
            // Nothing to add: the bar is shown full and the callback runs at once, with no State
            // installed.
            m_expBar.fillAmount = 1;
            if (finishCallback != null)
                finishCallback();
            return;
        }

        // An empty or reversed level range would make the divisions below zero or negative.
        if(currentLvExp >= nextLvExp)
        {
            Console.LogError("currentLvExp >= nextLvExp", true);
            return;
        }

        // targetExp must stay within the level; startExp is not range-checked.
        if (targetExp > nextLvExp)
        {
            Console.LogError("targetExp > nextLvExp", true);
            return;
        }

        //アニメーションを待機させる時間
        float elapsedTime = ((float)(startExp - currentLvExp) / (float)(nextLvExp - currentLvExp)) * maxAnimationSec;

        //アニメーションを再生する時間
        m_finishAnimationSec = ((float)(targetExp - currentLvExp)/ (float)(nextLvExp - currentLvExp)) * maxAnimationSec;

        if (!m_isMaxRank)
            SetExpText(startExp, nextLvExp);
        else
            SetMaxLvExpText(startExp);

        SetExpBer(startExp,currentLvExp, nextLvExp);

        State = (deltaTime) =>
        {
            elapsedTime += deltaTime;

            //アニメーションの進行率
            float rate = elapsedTime / m_finishAnimationSec;

            // rate starts at (start - current) / (target - current), so exp begins exactly at
            // startExp; in the example 0.6 / 1.8 × 60 + 0 = 20.
            int exp = (int)((targetExp - currentLvExp) * rate) + currentLvExp;

            // Clamped because the last frame's elapsedTime usually overshoots
            // m_finishAnimationSec.
            exp = Mathf.Min(exp, targetExp);

            SetExpBer(exp, currentLvExp, nextLvExp);

            if (!m_isMaxRank)
                SetExpText(exp, nextLvExp);
            else
                SetMaxLvExpText(exp);

            // The final frame still draws the clamped value before State is cleared, so the bar
            // ends on targetExp.
            if (elapsedTime >= m_finishAnimationSec)
            {
                State = null;

                if (finishCallback != null)
                    finishCallback();
            }
        };
    }

    /// <summary>
    /// Mirror of the add animation, with elapsedTime counting down from startExp's point on the
    /// timeline to targetExp's. For current 0, next 100, start 60, target 20, max 3: elapsedTime
    /// starts at 1.8, m_finishAnimationSec is 0.6 and m_maxElapsedTime is 3, so the drop takes 1.2
    /// seconds.
    /// </summary>
    public void PlaySubBpExpAnimation(int startExp, int targetExp, int currentLvExp, int nextLvExp, float maxAnimationSec = 3, bool maxRankFlag = false, System.Action finishCallback = null)
    {
        m_isPlayAdd = false;
        m_isPlaySub = true;
        m_isMaxRank = maxRankFlag;

        if (!m_isCanInitialize)
        {
            Console.LogError("Not Initialize", true);
            return;
        }

        //引いていないならアニメーションしない
        if (startExp <= targetExp)
        {
            // Nothing to subtract: the bar is shown full and the callback runs immediately.
            m_expBar.fillAmount = 1;
            if (finishCallback != null)
                finishCallback();
            return;
        }

        if (currentLvExp >= nextLvExp)
        {
            Console.LogError("currentLvExp >= nextLvExp", true);
            return;
        }

        if (targetExp > nextLvExp)
        {
            Console.LogError("targetExp > nextLvExp", true);
            return;
        }

        //経過時間の最大値
        m_maxElapsedTime = 1 * maxAnimationSec;

        //アニメーションを待機させる時間
        float elapsedTime = ((float)(startExp - currentLvExp) / (float)(nextLvExp - currentLvExp)) * maxAnimationSec;

        //アニメーションを再生する時間
        m_finishAnimationSec = ((float)(targetExp - currentLvExp) / (float)(nextLvExp - currentLvExp)) * maxAnimationSec;

        if(!m_isMaxRank)
            SetExpText(startExp, nextLvExp);
        else
            SetMaxLvExpText(startExp);

        SetExpBer(startExp, currentLvExp, nextLvExp);

        State = (deltaTime) =>
        {
            elapsedTime -= deltaTime;

            //アニメーションの進行率
            float rate = elapsedTime / m_maxElapsedTime;

            // Dividing by the full span and scaling by the whole level keeps exp linear in time;
            // in the example 1.8 / 3 × 100 + 0 gives 60 on the first frame.
            int exp = (int)((nextLvExp - currentLvExp) * rate) + currentLvExp;

            // Clamped from below because the final frame can undershoot m_finishAnimationSec.
            exp = Mathf.Max(exp, targetExp);

            SetExpBer(exp, currentLvExp, nextLvExp);

            if (!m_isMaxRank)
                SetExpText(exp, nextLvExp);
            else
                SetMaxLvExpText(exp);

            // Stops once the countdown reaches targetExp's point on the timeline.
            if (elapsedTime <= m_finishAnimationSec)
            {
                State = null;

                if (finishCallback != null)
                    finishCallback();
            }
        };
    }

    /// <summary>
    /// アニメーション強制終了
    /// </summary>
    public void EndAnimation()
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Initialize", true);
            return;
        }
        
        if (State != null)
        {
            // The delegate runs once with an oversized delta. For adding, m_finishAnimationSec
            // pushes elapsedTime to or past the finish; for subtracting, m_maxElapsedTime pulls it
            // back by the whole span. The clamped final value is drawn, and finishCallback runs
            // when the delegate's end test passes.
            float time = 0;
            
            if (m_isPlayAdd)
                time = m_finishAnimationSec;
            else if (m_isPlaySub)
                time = m_maxElapsedTime;
                
            State(time);
            // Cleared whether or not the delegate cleared itself, so Update runs it no further.
            State = null;
        }

        m_isPlayAdd = false;
        m_isPlaySub = false;
    }
}
