/*
 * Runs a persistent overlay on the SystemGUI layer that shows a "now loading" or "now connecting"
 * label with cycling dots, an animation player and an optional progress readout. Start waits for
 * the screen manager, finds or creates the AnchorIndicator object, and looks up and hides its
 * child widgets. It then creates the download, multi-connect and wait-continue UIs under the same
 * parent and registers itself with Toolbox. Each frame, Update shows or hides the widgets to match
 * the run flag set through SetRun. It also starts and stops the Connecting indicator by itself,
 * following whether ServerConnectManager reports a request in progress.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class LoadIndicatorManager : IToolboxSingleton
{
    public enum Type
    {
        Loading,
        Connecting,
    }

    const float MarkInterval = 0.2f;

    /// <summary>
    /// Indexed by (int)Type, so the order of these strings must match the order of the Type enum
    /// members.
    /// </summary>
    string[] m_IndicateText = new string[] {
                                   "ＮＯＷ ＬＯＡＤＩＮＧ",
                                   "ＮＯＷ ＣＯＮＮＥＣＴＩＮＧ",
                               };
    //共通オブジェクト
    bool m_RunEnabled = false;
    int m_counter;
    float m_countTimer;
    float m_intervalChecker;
    GameObject m_Go;

	public string ProgressName  { get; set; }
	public int ProgressNow { get; set; }
	public int ProgressMax { get; set; }

    GameObject m_IndicatorBaseAll;
    GarbezaSsSpritePlayer m_IndicatorAnimSsPlayer;
    UILabel m_IndicateLabel;
    Type m_NowIndicateType;

    GameObject m_ProgressObject;
    UILabel[] m_ProgressLabel = new UILabel[4];
	UISprite m_ProgBar;

    CommonDownloadUI m_downloadUI;
    public CommonDownloadUI DownloadUI
    {
        get { return m_downloadUI; }
    }

    MultiConnectWaitUI m_MultiConnectWaitUI;
    public MultiConnectWaitUI MultiConnectUI
    {
        get { return m_MultiConnectWaitUI; }
    }

    WaitContinueUI m_WaitContinueUI;
    public WaitContinueUI WaitContinueUI
    {
        get { return m_WaitContinueUI; }
    }

    GarbezaSystemText SystemText
    {
        get
        {
            return Toolbox.Get<GarbezaSystemText>();
        }
    }

    ServerConnectManager ServerConnect
    {
        get { return Toolbox.Get<ServerConnectManager>(); }
    }

    AssetBundleManager ABManager
    {
        get { return Toolbox.Get<AssetBundleManager>(); }
    }

    /// <summary>
    /// All four marks are six characters long, so the label keeps the same width as the dots cycle.
    /// </summary>
    static readonly string[] WaitMark = new string[]
    {
        "      ",
        ".     ",
        ". .   ",
        ". . . ",
    };
    #region Run 
    protected override void Awake()
	{
        base.Awake();
        // Keeps this component alive across scene loads, so the indicator survives scene changes.
        DontDestroyOnLoad(this);
    }

    void OnDestroy()
    {
    }

    IEnumerator Start()
    {
        // Polls once per frame until the screen manager is available in Toolbox, because every
        // later lookup goes through it.
        while (Toolbox.Get<GarbezaScreenManager>() == null)
        {
            yield return 0;
        }
        m_Go = Toolbox.Get<GarbezaScreenManager>().GetGameObject(GarbezaScreenManager.Layer.SystemGUI, "AnchorIndicator");
        if (m_Go == null)
        {
            m_Go = GarbezaUIUtility.CreateGameObject("AnchorIndicator", Toolbox.Get<GarbezaScreenManager>().GetPanel(GarbezaScreenManager.Layer.SystemGUI), "2D/Parts/Common/AnchorIndicator");
        }
        Toolbox.Get<GarbezaScreenManager>().AddObject(GarbezaScreenManager.Layer.SystemGUI, m_Go, false);

		GameObject checkObj = null;
		string objName = string.Empty;
        GameObject goScale = null;
        // goScale becomes the parent of the three child UIs created near the end of this
        // coroutine.
        if (!Utility.FindChildNullCheck(m_Go.transform, GameConst.FILE_DEF_PATH, out goScale))
        {
            yield return 0;
        }
        if (!Utility.FindChildNullCheck(m_Go.transform, GameConst.FILE_DEF_PATH + "/IndicateBaseAll", out m_IndicatorBaseAll))
		{
			yield return 0;
		}

		// Each widget is hidden as soon as it is found, so nothing shows until Update sees the run
		// flag set.
		m_IndicatorBaseAll.gameObject.SetActive(false);

		if (!Utility.FindChildNullCheck(m_Go.transform, GameConst.FILE_DEF_PATH + "/IndicateLabel", out checkObj)
            || !Utility.ComponentNullCheck<UILabel>(checkObj, out m_IndicateLabel))
		{
			yield return 0;
		}

		m_IndicateLabel.gameObject.SetActive(false);
        if (!Utility.FindChildNullCheck(m_Go.transform, GameConst.FILE_DEF_PATH + "/Indicator/SsSpritePlayer", out checkObj)
            || !Utility.ComponentNullCheck<GarbezaSsSpritePlayer>(checkObj, out m_IndicatorAnimSsPlayer))
		{
			yield return 0;
		}

		m_IndicatorAnimSsPlayer.gameObject.SetActive(false);

		objName = string.Format("{0}/ProgressAll", GameConst.FILE_DEF_PATH);
		if(!Utility.FindChildNullCheck(m_Go.transform, objName, out m_ProgressObject))
		{
			yield return 0;
		}
		m_ProgressObject.gameObject.SetActive(false);
        
		objName = string.Format("{0}/ProgressAll/ProgressName", GameConst.FILE_DEF_PATH);
		if(!Utility.FindChildNullCheck(m_Go.transform, objName, out checkObj)
            || !Utility.ComponentNullCheck<UILabel>(checkObj, out m_ProgressLabel[0]))
		{
			yield return 0;
		}
		m_ProgressLabel[0].gameObject.SetActive(true);

		objName = string.Format("{0}/ProgressAll/ProgressNow", GameConst.FILE_DEF_PATH);
		if(!Utility.FindChildNullCheck(m_Go.transform, objName, out checkObj)
            || !Utility.ComponentNullCheck<UILabel>(checkObj, out m_ProgressLabel[1]))
		{
			yield return 0;
		}
		m_ProgressLabel[1].gameObject.SetActive(true);

		objName = string.Format("{0}/ProgressAll/ProgressMax", GameConst.FILE_DEF_PATH);
		if(!Utility.FindChildNullCheck(m_Go.transform, objName, out checkObj)
            || !Utility.ComponentNullCheck<UILabel>(checkObj, out m_ProgressLabel[2]))
		{
			yield return 0;
		}
		m_ProgressLabel[2].gameObject.SetActive(true);

		objName = string.Format("{0}/ProgressAll/ProgBar/PerNum", GameConst.FILE_DEF_PATH);
		if(!Utility.FindChildNullCheck(m_Go.transform, objName, out checkObj)
            || !Utility.ComponentNullCheck<UILabel>(checkObj, out m_ProgressLabel[3]))
		{
			yield return 0;
        }
		m_ProgressLabel[3].gameObject.SetActive(true);

		objName = string.Format("{0}/ProgressAll/ProgBar/Gauge", GameConst.FILE_DEF_PATH);
		if(!Utility.FindChildNullCheck(m_Go.transform, objName, out checkObj)
            || !Utility.ComponentNullCheck<UISprite>(checkObj, out m_ProgBar))
		{
			yield return 0;
		}
		m_ProgBar.gameObject.SetActive(true);

		// Hides every indicator widget together, including the progress group that the single
		// SetActive(true) calls above had left visible.
		SetAllActive(false);
		m_downloadUI = CommonDownloadUI.Create(goScale, "TIPS_Progress");
        m_downloadUI.Initialize();
        m_downloadUI.Hide(null);

        m_MultiConnectWaitUI = MultiConnectWaitUI.CreateAndComponentReference(goScale);
        m_MultiConnectWaitUI.SetActive(false);

        m_WaitContinueUI = global::WaitContinueUI.CreateAndComponentReference(goScale);
        m_WaitContinueUI.SetActive(false);

        // Registers this instance with Toolbox only after all widgets and child UIs exist.
        Toolbox.Set(this);
    }

    void Update()
    {
        // Still null until Start has found the base object, so Update does nothing before setup.
        if (m_IndicatorBaseAll == null)
        {
            return;
        }

        if (IsRun())
        {
            if (!m_IndicatorBaseAll.gameObject.activeSelf)
            {
                SetAllActive(true);
            }
            UpdateIndicateLabel(m_NowIndicateType, m_counter);
            UpdateProgressLabel();
        }
        else
        {
            if (m_IndicatorBaseAll.gameObject.activeSelf)
            {
                // Clears both progress values when the indicator hides, so the next run shows no
                // progress bar until SetProgress is called again.
                ProgressNow = ProgressMax = 0;
                SetAllActive(false);
            }
        }

        // Runs after the visibility check, so an indicator started here becomes visible on the
        // next frame. Only a Connecting indicator is stopped automatically; a Loading indicator
        // stays on until SetRun(false) is called.
        if (ServerConnect.IsRequestConnecting() && !IsRun())
        {
            SetRun(true, Type.Connecting);
        }
        else if (IsRun() && m_NowIndicateType == Type.Connecting && !ServerConnect.IsRequestConnecting())
        {
            SetRun(false, Type.Connecting);
        }
    }

	/// <summary>
	/// プログレスパーセンテージ表示用
	/// </summary>
	public void SetProgress(int now, int max, string name = "")
	{
        ProgressNow = now;
        ProgressMax = max;
        ProgressName = name;
    }

    #endregion

    /// <summary>
    /// 表示しているかどうか
    /// </summary>
    public bool IsRun()
    {
        return m_RunEnabled;
    }

    public bool IsRunType(Type type)
    {
        return m_NowIndicateType == type;
    }

    /// <summary>
    /// 起動するかどうかを設定
    /// </summary>
    public void SetRun(bool enabled,Type type = Type.Loading)
    {
        // Resets the dot timers but not m_counter, so the dots continue from whatever phase they
        // were in before.
        m_intervalChecker = 0;
        m_countTimer = 0;
        m_NowIndicateType = type;
        m_RunEnabled = enabled;
    }

    void UpdateIndicateLabel(Type type, int counter)
    {
        // m_counter advances once more than MarkInterval (0.2 s) has passed since the last step.
        // For example, counter 5 gives 5 % 4 = 1, which selects the "." mark.
        m_countTimer += Time.deltaTime;
        if (m_countTimer - m_intervalChecker > MarkInterval)
        {
            m_intervalChecker = m_countTimer;
            m_counter++;
        }
        // Uses the counter value passed in by Update, so a step taken in this call shows on the
        // next frame.
        m_IndicateLabel.text = string.Format("{0} {1}", m_IndicateText[(int)type], WaitMark[counter % WaitMark.Length]);
    }

	void SetActiveProgressLabel(bool active)
	{
		if(m_ProgressObject != null)
		{
			m_ProgressObject.SetActive(active);
		}
	}
	void UpdateProgressLabel()
	{
		if(m_ProgressLabel[0] != null &&
           m_ProgressLabel[1] != null &&
		   m_ProgressLabel[2] != null &&
		   m_ProgressLabel[3] != null
		   )
		{
			// A ProgressMax of zero or less hides the progress group and returns early, which also
			// keeps the division below from dividing by zero.
			if(ProgressMax > 0)
			{
				SetActiveProgressLabel(true);
			}
			else
			{
				SetActiveProgressLabel(false);
				return;
			}
			m_ProgressLabel[0].text = this.ProgressName;
			m_ProgressLabel[1].text = string.Format("{0}", this.ProgressNow);
			m_ProgressLabel[2].text = string.Format("{0}", this.ProgressMax);

			// For example, now = 30 and max = 120 give a rate of 0.25, shown as "25%". The int
			// cast truncates, so 1 of 3 shows "33%".
			float progRate = (float)ProgressNow/(float)ProgressMax;
			m_ProgressLabel[3].text = string.Format("{0}%", (int)(progRate*100f));

			// The gauge sprite's fillAmount takes the same rate, from 0 to 1 when now does not
			// exceed max.
			m_ProgBar.fillAmount = progRate;
		}
	}

	void SetAllActive(bool enabled)
	{
        // Dereferences the three widgets found in Start without checks, so it must run only after
        // Start has assigned them.
        m_IndicatorBaseAll.gameObject.SetActive(enabled);
        m_IndicateLabel.gameObject.SetActive(enabled);
        m_IndicatorAnimSsPlayer.gameObject.SetActive(enabled);
        SetActiveProgressLabel(enabled);
    }
}
