/*
 * Runs the rematch popup shown after a PvP battle: a window with an input shield, a text showing
 * the opponent's choice, a ruby cost panel shown only on a loss, a countdown, and a matching-wait
 * panel. Awake finds the widgets by child path and stops at the first one that is missing. Callers
 * fill the popup with SetParameter and may set the start message with SetRematchStartText, then
 * call Open and CountdownPlay. SetParameter must run before CountdownPlay because the countdown
 * starts from the limit it stores. The countdown is a lambda kept in State, which Update calls
 * each frame until it times out, is stopped, or its contents are hidden.
 */
using System;
using UnityEngine;

public class PvPRematchAllUI : MonoBehaviour
{

    /// <summary>
    /// Per-frame callback that Update calls with Time.deltaTime. Null means idle. Only
    /// CountdownPlay assigns a non-null value, and that lambda clears the field itself when it
    /// ends.
    /// </summary>
    private Action<float>     State;

    private CommonOpenClose   m_openClose;
    private InputShieldUI     m_shield;

    private TweenAlpha        m_twAlpha;
    private TweenScale        m_twScale;
    private GameObject        m_contentsAll;
    private GarbezaUIText        m_countText;
    private GarbezaUIText        m_winMatchingStateText;
    private GarbezaUIText        m_loseMatchingStateText;
    private GarbezaUIText        m_loseMatchingRubyText;
    private GarbezaUIText        m_rematchStartText;
    private GameObject        m_loseTextAll;
    private GameObject        m_ownAll;
    private GarbezaUIText        m_beforeRubyText;
    private GarbezaUIText        m_afterRubyText;

    private PvPMatchingWaitUI m_matchingWaitUI;

    /// <summary>
    /// Countdown length in whole seconds, set by SetParameter. If CountdownPlay runs while this is
    /// 0, the counter starts at 1 and the timeout fires on the first frame.
    /// </summary>
    private int               m_countMax;
    /// <summary>
    /// Cleared by CountdownStop and by the countdown lambda. The lambda checks it every frame, so
    /// clearing it ends a running countdown on its next tick.
    /// </summary>
    private bool              m_isCountdown;

    private GarbezaSystemText    SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }

    /// <summary>
    /// Both IsOpen and IsClose report false when Awake did not find the window, so a caller can see
    /// both false at once.
    /// </summary>
    public bool IsOpen { get { if (m_openClose == null) { return false; } return m_openClose.IsOpen; } }
    public bool IsClose { get { if (m_openClose == null) { return false; } return m_openClose.IsClose; } }

    public GarbezaUIButton YesBtn { get; private set; }
    public GarbezaUIButton NoBtn { get; private set; }
    /// <summary>
    /// Null when the wait panel was never found, because Awake returned before attaching it.
    /// </summary>
    public GarbezaUIButton StopBtn { get { if (m_matchingWaitUI == null) { return null; } return m_matchingWaitUI.StopBtn; } }

    void Awake()
    {
        GameObject waitAll = null;
        GarbezaUIButton button = null;

        // Each lookup returns from Awake on failure, so every field assigned after a missing child
        // stays null. Only the window-based and wait-panel methods check for that.
        if (!Utility.FindChildAndComponentNullCheck(this.gameObject, "RematchWindowAll", out m_openClose))                              { return; }
        if (!Utility.FindChildAndComponentNullCheck(this.gameObject, "RematchShield", out m_shield))                                    { return; }
        if (!Utility.FindChildNullCheck(m_openClose.transform, "ContentsAll", out m_contentsAll))                     { return; }
        if (!Utility.FindChildAndComponentNullCheck(m_contentsAll, "Count", out m_countText))                         { return; }
        if (!Utility.ComponentNullCheck(m_countText.gameObject, out m_twScale))                                       { return; }
        if (!Utility.ComponentNullCheck(m_countText.gameObject, out m_twAlpha))                                       { return; }
        if (!Utility.FindChildAndComponentNullCheck(m_contentsAll, "Text", out m_winMatchingStateText))               { return; }
        if (!Utility.FindChildNullCheck(m_contentsAll.transform, "LoseTextAll", out m_loseTextAll))       { return; }
        if (!Utility.FindChildAndComponentNullCheck(m_loseTextAll, "Line1All/Num", out m_loseMatchingRubyText))       { return; }
        if (!Utility.FindChildAndComponentNullCheck(m_loseTextAll, "Line2", out m_loseMatchingStateText))             { return; }
        if (!Utility.FindChildNullCheck(m_contentsAll.transform, "OwnAll", out m_ownAll))                { return; }
        if (!Utility.FindChildAndComponentNullCheck(m_ownAll, "NumAll/Before", out m_beforeRubyText))   { return; }
        if (!Utility.FindChildAndComponentNullCheck(m_ownAll, "NumAll/After", out m_afterRubyText))     { return; }
        if (!Utility.FindChildAndComponentNullCheck(m_openClose.gameObject, "RematchStartAll/Text", out m_rematchStartText)) { return; }
        if (!Utility.FindChildNullCheck(m_openClose.transform, "WaitContentsAll", out waitAll))                       { return; }
        // The wait panel is handled through a PvPMatchingWaitUI on the WaitContentsAll child. The
        // SetActiveMatchingWait, MatchingWaitPlay, MatchingWaitStop and StopBtn members forward to
        // it.
        m_matchingWaitUI = Utility.SetComponent<PvPMatchingWaitUI>(waitAll);
        // The same local receives both button lookups, so each result is stored in its property
        // right after the lookup.
        if (!Utility.FindChildAndComponentNullCheck(m_openClose.gameObject, "ContentsAll/ReMatchButton", out button)) { return; }
        YesBtn = button;
        if (!Utility.FindChildAndComponentNullCheck(m_openClose.gameObject, "ContentsAll/NoButton", out button))       { return; }
        NoBtn = button;
    }

    void Update()
    {
        if (State != null)
        {
            State(Time.deltaTime);
        }
    }

    public void Open(Action finishCallback = null)
    {
        if (m_openClose == null) { return; }
        // The shield goes up before the open animation starts, so taps are blocked while the
        // window animates in and while it stays open.
        m_shield.SetEnable(true);

        m_openClose.Open(
            () =>
            {
                if (finishCallback != null)
                {
                    finishCallback();
                }
            }
        );
    }

    public void Close(Action finishCallback = null)
    {
        if (m_openClose == null) { return; }
        m_openClose.Close(
           () =>
           {
               if (finishCallback != null)
               {
                   finishCallback();
               }
               // The shield drops only after the close animation and the caller's callback have
               // run, so input stays blocked until then.
               m_shield.SetEnable(false);
           }
        );
    }

    public void SetActiveMatchingWait(bool tf)
    {
        if (m_matchingWaitUI == null)
        {
            Console.LogError("SetEnableMatchingWait m_matchingWaitUI = null");
            return;
        }
        m_matchingWaitUI.gameObject.SetActive(tf);
    }

    public void MatchingWaitPlay()
    {
        if (m_matchingWaitUI == null)
        {
            Console.LogError("MatchingWaitPlay m_matchingWaitUI = null");
            return;
        }
        m_matchingWaitUI.Play();
    }

    public void MatchingWaitStop()
    {
        if (m_matchingWaitUI == null)
        {
            Console.LogError("MatchingWaitStop m_matchingWaitUI = null");
            return;
        }
        m_matchingWaitUI.Stop();
    }

    public void CountdownPlay(Action timeOutCallback = null)
    {
        // Starting one above the limit makes the integer part show the limit during the first
        // second. Example: limit 10 gives counter 11.0, and after 0.5 s it is 10.5, displayed as
        // "10". The timeout fires once the counter reaches 1, that is after about 10 seconds.
        float counter = m_countMax + 1;
        m_isCountdown = true;
        State = (deltaTime) =>
        {
            // Cancels without calling the timeout callback, either because CountdownStop ran or
            // because the contents were hidden, for example by SetActiveContentsAll(false).
            if (m_isCountdown == false || m_contentsAll.activeInHierarchy == false)
            {
                State = null;
                m_isCountdown = false;
                return;
            }

            // Compares the integer part before and after subtracting this frame's time. Example:
            // 10.02 becomes 9.98, so 10 differs from 9 and the tween pulse replays for the new
            // digit "9".
            var intCounter = (int)counter;
            counter -= deltaTime;
            var intUpdateCounter = (int)counter;

            // The counter > 1 test skips the pulse on the final step, when the display drops to
            // "0" on the same frame as the timeout.
            if (intCounter != intUpdateCounter && counter > 1)
            {
                m_twAlpha.ResetToBeginning();
                m_twScale.ResetToBeginning();
                m_twAlpha.PlayForward();
                m_twScale.PlayForward();

            }
            // The text is written before the timeout check, so the last frame shows "0".
            m_countText.Text = ((int)counter).ToString();

            // The timeout callback runs once, and clearing State then stops Update from ticking
            // this lambda again.
            if (counter <= 1)
            {
                if (timeOutCallback != null)
                {
                    timeOutCallback();
                }
                State = null;
                m_isCountdown = false;
            }
        };
    }

    /// <summary>
    /// Ends a countdown without invoking its timeout callback.
    /// </summary>
    public void CountdownStop()
    {
        m_isCountdown = false;
        State = null;
    }

    public void SetActiveContentsAll(bool tf)
    {
        m_contentsAll.SetActive(tf);
    }

    public void SetActiveRematchStartAll(bool tf)
    {
        m_rematchStartText.gameObject.SetActive(tf);
    }

    /// <summary>
    /// Fills the whole popup for one result. It sets the wait-panel caption, the state text and the
    /// countdown limit. For a loss it also shows the ruby cost and the balance before and after
    /// paying it. Example: nowRuby 1500 and cost 100 show "1,500" and "1,400", with group
    /// separators from the current culture, and the after value is coloured by comparing 1500 with
    /// 1400.
    /// </summary>
    public void SetParameter(BattleJudge judge, PvpRematchType rematchOpponentState, int consumptionRuby, int nowRuby, int rematchCountDown)
    {
        m_matchingWaitUI.SetMatchingText(SystemText.GetText("pvp_rematch_0001"));
        SetMatchingStateText(judge, rematchOpponentState);
        m_countMax = rematchCountDown;
        // Shows the full limit before the countdown starts.
        m_countText.Text = m_countMax.ToString();

        switch (judge)
        {
            case BattleJudge.Win:
               m_ownAll.SetActive(false);
                break;
            case BattleJudge.Lose:
                m_loseMatchingRubyText.Text = consumptionRuby.ToString();
                m_ownAll.SetActive(true);
                m_beforeRubyText.Text = string.Format("{0:N0}", nowRuby);
                m_afterRubyText.Text = string.Format("{0:N0}", nowRuby - consumptionRuby);
                Utility.SetStatusTextColor(nowRuby, nowRuby - consumptionRuby, m_afterRubyText);
                break;
            // Any other judge value is only logged, and the own-ruby panel keeps its previous
            // visibility.
            default:
                Console.LogError("SetMatchingStateText judge = " + judge);
                break;
        }
    }

    /// <summary>
    /// A win shows the single state line, filled into the pvp_rematch_0002 template. A loss hides
    /// that line, shows the loss group, and puts the opponent text directly into its second line.
    /// Under both results Rematch maps to pvp_rematch_0004 and NoDecide to pvp_rematch_0003. Any
    /// other opponent state logs and leaves the old text.
    /// </summary>
    public void SetMatchingStateText(BattleJudge judge, PvpRematchType rematchOpponentState)
    {
        switch(judge)
        {
            case BattleJudge.Win:
                {
                    m_winMatchingStateText.gameObject.SetActive(true);
                    m_loseTextAll.SetActive(false);
                    switch (rematchOpponentState)
                    {
                        case PvpRematchType.Rematch:
                            m_winMatchingStateText.Text = string.Format(SystemText.GetText("pvp_rematch_0002"), SystemText.GetText("pvp_rematch_0004"));//pvp_rematch_0004
                            break;
                        case PvpRematchType.NoDecide:
                            m_winMatchingStateText.Text = string.Format(SystemText.GetText("pvp_rematch_0002"), SystemText.GetText("pvp_rematch_0003"));//pvp_rematch_0003
                            break;
                        default:
                            Console.LogError("SetSMatchingStateText BattleJudge.Win rematchOpponentState = " + rematchOpponentState);
                            break;
                    }
                }
                break;
            case BattleJudge.Lose:
                {
                    m_winMatchingStateText.gameObject.SetActive(false);
                    m_loseTextAll.SetActive(true);
                    switch (rematchOpponentState)
                    {
                        case PvpRematchType.Rematch:
                            m_loseMatchingStateText.Text = SystemText.GetText("pvp_rematch_0004");
                            break;
                        case PvpRematchType.NoDecide:
                            m_loseMatchingStateText.Text = SystemText.GetText("pvp_rematch_0003");//pvp_rematch_0003
                            break;
                        default:
                            Console.LogError("SetSMatchingStateText BattleJudge.Lose rematchOpponentState = " + rematchOpponentState);
                            break;
                    }
                }
                break;
            default:
                Console.LogError("SetMatchingStateText judge = " + judge);
                break;
        }
    }

    /// <summary>
    /// A win gets fixed text. A loss formats the ruby cost into the pvp_rematch_0010 template. The
    /// text becomes visible only through SetActiveRematchStartAll(true).
    /// </summary>
    public void SetRematchStartText(BattleJudge judge, int consumptionRuby)
    {
        switch(judge)
        {
            case BattleJudge.Win:
                {
                    m_rematchStartText.Text = SystemText.GetText("pvp_rematch_0009");
                }
                break;
            case BattleJudge.Lose:
                {
                    m_rematchStartText.Text = string.Format(SystemText.GetText("pvp_rematch_0010"), consumptionRuby);
                }
                break;
            default:
                Console.LogError("SetRematchStartText judge = " + judge);
                break;
        }
    }
}
