/*
 * Shows a small outlined label at the bottom-left of the UI that can be hidden for a fixed time,
 * and reads the programmer flag table from the DebugManager found through Toolbox. The label is
 * assigned only in Create, so instances need to come from Create before Pause or the countdown in
 * Update touch it. Init is attempted in Start and retried every frame in Update until both the
 * manager and its table are available.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// デバッグフラグログ
/// </summary>
public class DebugFlagLog : MonoBehaviour
{
	private const string FlagDispText = "デバッグモード";
	/// <summary>ポーズ時間</summary>
	private const float PauseTime = 30.0f; // ポーズ時間

	/// <summary>デバッグマネージャー</summary>
	private DebugManager m_debugManager;
    /// <summary>プログラマAPIのフラグ</summary>
	private Dictionary<string, DebugManager.ProgramerData> m_programer;

	/// <summary>初期化されたかどうか</summary>
	private bool m_init = false;

	private GarbezaUIText m_text;
	private bool m_pause = false;
	private float m_pauseTime;
	
	public DebugFlagLog(){}

    /// <summary>
    /// スタート.
    /// </summary>
    private void Start()
    {
        Init();
    }

    /// <summary>
    /// アップデート.
    /// </summary>
    private void Update()
    {
    	// While uninitialized, the frame is spent retrying Init and the pause countdown is
    	// skipped, so a pause started before init does not count down.
    	if(!m_init)
    	{
    		Init();
    		return;
    	}
    	
    	//-------ここからポーズフラグ動作--------

    	if(m_pause)
    	{
    		// Time.deltaTime follows Time.timeScale, so the 30 second hide lasts longer in slowed
    		// time and does not advance while timeScale is zero.
    		m_pauseTime -= Time.deltaTime;
        	if(m_pauseTime < 0.0f)
    		{
    			m_pause = false;
				m_pauseTime = 0.0f;
				m_text.Label.enabled = true;
    		}
    	}
    	
    	//-------ここまで--------
    }

    /// <summary>
    /// 作成.
    /// </summary>
    /// <returns></returns>
    public static DebugFlagLog Create(GameObject parent, Font font)
    {
        // The anchor sits on the base object and the label on a child object, and the script is
        // added to the base.
        GameObject baseObj = GarbezaUIUtility.CreateGameObject("DebugFlagLog", parent, (GameObject)null);
        
        UIAnchor anchor = baseObj.AddComponent<UIAnchor>();
        anchor.side = UIAnchor.Side.Bottom;

    	GameObject labelObj = GarbezaUIUtility.CreateGameObject("FlagLabel", baseObj, (GameObject)null);
        labelObj.AddComponent<GarbezaUIScaler>();

    	DebugFlagLog script = baseObj.AddComponent<DebugFlagLog>();
        script.m_text = labelObj.AddComponent<GarbezaUIText>();
        script.m_text.TruetypeFont = font;
    	script.m_text.Size = 16;
		script.m_text.Text = FlagDispText;
    	script.m_text.Alignment = NGUIText.Alignment.Left;
		script.m_text.EffectType = UILabel.Effect.Outline;
        script.m_text.EffectColor = Color.black;
        script.m_text.EffectDistance = new Vector2(1.0f, 1.0f);
    	script.m_text.Dimentions = new Vector2(GarbezaUIResolution.BaseSize.x, 16);
		script.m_text.Pivot = UIWidget.Pivot.BottomLeft;
        script.m_text.Overflow = UILabel.Overflow.ShrinkContent;

        // Shifting the child left by BaseCenter.x, with a bottom-left pivot and left alignment,
        // makes the text start from the left side of the anchored base.
        labelObj.transform.localPosition = new Vector3(-GarbezaUIResolution.BaseCenter.x, 0, 0);
        
    	return script;
    }
	
	/// <summary>
	/// リフレッシュ
	/// </summary>
	public void Refresh(){}

    /// <summary>
    /// ポーズ
    /// </summary>
	public void Pause()
	{
		m_pause = true;
		// Calling Pause while already paused restarts the full 30 seconds rather than adding to
		// what remains.
		m_pauseTime = PauseTime;
		m_text.Label.enabled = false;
	}

    /// <summary>
    /// 初期化処理.
    /// </summary>
    private void Init()
    {
        if (m_init)
        { return; }

        m_debugManager = Toolbox.Get<DebugManager>();
        if (m_debugManager != null)
        {
            m_programer = m_debugManager.Programer;
        }
        
        if (m_programer != null)
        {
            Refresh();
            m_init = true;
        }
    }

    /// <summary>
    /// デバッグフラグが有効かどうか.
    /// </summary>
    /// <returns></returns>
    private bool IsDebugFlag()
    {
		return false;
    }

    /// <summary>
    /// プログラマが有効かどうか.
    /// </summary>
    /// <returns></returns>
    private bool IsProgramFlag()
    {
        bool flag = false;

        if (m_programer == null)
        {
            return flag;
        }

        // Returns true when at least one entry's Flag is set; a null or empty table gives false.
        foreach (string key in m_programer.Keys)
        {
            if (m_programer[key].Flag)
            {
                flag = true;
            }
        }

        return flag;
    }
	
	/// <summary>
	/// フラグ
	/// </summary>
	private string GetFlagMark(bool flag)
	{
		return (flag) ? "○" : "×";
	}
}
