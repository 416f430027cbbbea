/*
 * Test screen that loads a set of ability icons and then drives an ability cut-in effect from one
 * button. A second button toggles a background sprite, and a third opens a chat box whose pressed
 * button text is copied into a label. OnCreate finds the UI objects under the GUI and FrontGUI
 * panels, queues the icon names for loading and builds four sample abilities. The load callback
 * creates the cut-in controller and sets m_isIconLoadFinish. OnInitialize returns false until that
 * flag is set and the controller is stable, initializes the controller, and resumes the screen
 * fade only on a later call; OnStart returns false while the fade runs.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class ScreenMock : GarbezaScreenBase
{
	private static readonly List<string> ButtonText2 = new List<string>() { "A", "B", "C", "D", "Yes" };
    /// <summary>
    /// Set after the controller is initialized, so the fade resumes only on the next OnInitialize
    /// call, never in the same one.
    /// </summary>
    private bool m_isWaitOneFrame = false;

	private GameObject m_goGUIScaler;
	private GameObject m_goFrontGUIScaler;
	private GameObject m_goTopGUIScaler;

	private GarbezaUIButton m_yesButton;
	private GarbezaUIButton m_charaButton;
	private GarbezaUIButton m_changeBackgroundBtn;
	private GarbezaUIButton m_backToMainBtn;

	private UISprite m_BackgroundNameSprite;
	private bool m_isChangeSprite = true;

	private GvGChatBox m_gvgChatBox;
	private GarbezaUIText m_gvgChatText;

    private AbilityCutInEffect m_abilityCutInEffect;

    private GameObject m_goPanelFrontGUI;

    private AbilityData m_abilityData;
    List<AbilityData> m_abilityDataList = new List<AbilityData>();

    List<string> bundleListName = new List<string>();
    AbilityCutInEffectController m_abilityCutInEffectController;

    private GameObject m_obj;

    private GameObject m_goFront;

    private bool m_isIconLoadFinish = false;

    protected override void OnCreate()
    {
		GameObject goParentGUI = ScreenManager.GetPanel(GarbezaScreenManager.Layer.GUI);
		// Every failed lookup returns from OnCreate, leaving all later buttons without callbacks.
		if(!Utility.FindChildNullCheck(goParentGUI.transform, "AnchorMock/" + GameConst.FILE_DEF_PATH, out m_goGUIScaler ))return;

        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_goGUIScaler, "GvGChatText", out m_gvgChatText)) return;

		m_goPanelFrontGUI = ScreenManager.GetPanel(GarbezaScreenManager.Layer.FrontGUI);
		if(!Utility.FindChildNullCheck(m_goPanelFrontGUI.transform, "AnchorMockFront/" + GameConst.FILE_DEF_PATH, out m_goFrontGUIScaler ))return;

        // Builds 26 names, zero-padded to three digits: j = 7 gives "ability_007_icn" and j = 12
        // gives "ability_012_icn".
        for (int j = 1; j < 27; j++)
        {
            if(j < 10)
                bundleListName.Add("ability_00" + j + "_icn");
            else
                bundleListName.Add("ability_0" + j + "_icn");
        }

        // m_abilityData is reassigned on each pass, so the list holds four distinct sample
        // abilities using icons 001 to 004, and the field ends on the last one.
        for (int i = 1; i <= 4; i++)
        {
            m_abilityData = new AbilityData();
            m_abilityData.IconName = "ability_00" + i + "_icn";
            m_abilityData.Name = "攻撃力アップ" + i;
            m_abilityData.Id = 1;
            m_abilityDataList.Add(m_abilityData);
        }

        // The controller, with parts sized to the four sample abilities, is created only in this
        // completion callback, so it stays null until loading ends.
        IconCacheLoader.CreateOrderList(bundleListName.ToArray(),
                () =>
                {
                    m_abilityCutInEffectController = AbilityCutInEffectController.Create(m_goFrontGUIScaler, "AbilityCutInController");
                    m_abilityCutInEffectController.CreateParts(m_abilityDataList.Count);
                    m_isIconLoadFinish = true;
                });

        if(!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goGUIScaler, "UIButtonChara", out m_charaButton))return;
		m_charaButton.FinishCallback =
			delegate(GarbezaUIButton button)
			{
                m_abilityCutInEffectController.PlayFlashAnimation(null);
            };
		Utility.DisableMultipleInput(m_charaButton);

		if(!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goGUIScaler, "UIButtonChangeBackground", out m_changeBackgroundBtn))return;
		if(!Utility.FindChildAndComponentNullCheck<UISprite>(m_goGUIScaler, "BackgroundOne", out m_BackgroundNameSprite))return;
		m_changeBackgroundBtn.FinishCallback =
			delegate(GarbezaUIButton button)
			{
				// Alternates on each press: the first sets "evl_dir_bg" and clears the flag, the
				// second sets "BG_cha_slt", and so on.
				m_BackgroundNameSprite.spriteName = m_isChangeSprite ? "evl_dir_bg" : "BG_cha_slt";
				m_isChangeSprite = !m_isChangeSprite;
			};
		Utility.DisableMultipleInput(m_changeBackgroundBtn);

		if(!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goGUIScaler, "UIButtonBackToMain", out m_backToMainBtn))return;
		m_backToMainBtn.FinishCallback =
			delegate(GarbezaUIButton button)
			{
				// The chat box is created on the first press only; later presses reuse it, lay out
				// the labels again and reopen it.
				if(m_gvgChatBox == null)
				{
					m_gvgChatBox = GvGChatBox.Create( m_goGUIScaler, "GvGChatBox");
					m_gvgChatBox.ChatButtonFinishCallback =
						delegate(GarbezaUIButton chatButton)
						{
							m_gvgChatText.Text = chatButton.Text;
						};
				}
				m_gvgChatBox.LayoutButtons( ButtonText2 );
				m_gvgChatBox.Open(null);
			};
		Utility.DisableMultipleInput(m_backToMainBtn);
    }

    protected override bool OnInitialize()
    {
        if (!m_isIconLoadFinish) return false;
        if (!m_isWaitOneFrame)
        {
            // Initialize runs on the first call where the controller is stable; earlier calls only
            // return false.
            if (m_abilityCutInEffectController.IsStable)
            {
                m_abilityCutInEffectController.Initialize(m_abilityDataList);
                m_isWaitOneFrame = true;
            }
            return false;
        }

		ScreenMaskFade.FadeResume( FadeType.NoneSelected );
        return true;
    }

    protected override bool OnStart()
    {
        if (ScreenMaskFade.IsFading())
        {
            return false;
        }
        return true;
    }

    protected override void OnUpdate()
    {
    }

    protected override bool OnStop()
    {
        return true;
    }

    protected override bool OnTerminate()
    {
        return true;
    }
    
}
