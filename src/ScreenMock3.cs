/*
 * Test screen built like ScreenMock2, with two buttons each opening a two-button confirmation
 * message box. Confirming runs a fade whose callback pushes either the "SceneMock" or the
 * "SceneMock2" scene through SceneManager. OnInitialize returns false on its first call and
 * resumes the fade on the next, and OnStart returns false while the fade runs.
 */
using UnityEngine;

public class ScreenMock3 : GarbezaScreenBase
{
    private bool m_isWaitOneFrame = false;

	private GameObject m_goGUIScaler;

	private GarbezaUIButton m_settingsButton;
	private GarbezaUIButton m_infoButton;

    protected override void OnCreate()
    {
		GameObject goParentGUI = ScreenManager.GetPanel(GarbezaScreenManager.Layer.GUI);
		// Any failed lookup ends OnCreate early, leaving the buttons after it without callbacks.
		if(!Utility.FindChildNullCheck(goParentGUI.transform, "AnchorMock3/" + GameConst.FILE_DEF_PATH, out m_goGUIScaler ))return;

        if(!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goGUIScaler, "UIButtonSettings", out m_settingsButton))return;
		m_settingsButton.FinishCallback =
			delegate(GarbezaUIButton button)
			{
				MessageBoxManager.MsgData msgData = new MessageBoxManager.MsgData();
				string text = "ScreenMockに移行してもよろしいでしょうか？"; 

				msgData.TitleText = "シーン遷移";
				msgData.Text = text;
				msgData.FontSize = 22;
				// There are two button entries: index 0 has only a name, and index 1 also carries
				// the transition action.
				msgData.BtnActs = new MessageBoxManager.BtnActData[2];

				msgData.BtnActs[0] = new MessageBoxManager.BtnActData();
				msgData.BtnActs[0].BtnName = "キャンセル";
				msgData.BtnActs[1] = new MessageBoxManager.BtnActData();
				msgData.BtnActs[1].BtnName = "移行する";
				msgData.BtnActs[1].Act =
					delegate()
					{
						// The scene push is passed to ScreenMaskFade.DefaultRun as a callback
						// rather than run directly on the press.
						ScreenMaskFade.DefaultRun( FadeType.Normal, delegate{ 
							Toolbox.Get<SceneManager>().PushScene("SceneMock", null);
						}, true);					
					};
						
                Toolbox.Get<MessageBoxManager>().SetActive(msgData);
			};

		Utility.DisableMultipleInput(m_settingsButton);
		
		if(!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goGUIScaler, "UIButtonInformation", out m_infoButton))return;
		m_infoButton.FinishCallback =
			delegate(GarbezaUIButton button)
			{
				MessageBoxManager.MsgData msgData = new MessageBoxManager.MsgData();
				string text = "ScreenMock2に移行してもよろしいでしょうか？"; 

				msgData.TitleText = "シーン遷移";
				msgData.Text = text;
				msgData.FontSize = 22;
				msgData.BtnActs = new MessageBoxManager.BtnActData[2];

				msgData.BtnActs[0] = new MessageBoxManager.BtnActData();
				msgData.BtnActs[0].BtnName = "キャンセル";
				msgData.BtnActs[1] = new MessageBoxManager.BtnActData();
				msgData.BtnActs[1].BtnName = "移行する";
				msgData.BtnActs[1].Act =
					delegate()
					{
						ScreenMaskFade.DefaultRun( FadeType.Normal, delegate{ 
							// Same dialog as the settings button, but the confirm action pushes
							// "SceneMock2".
							Toolbox.Get<SceneManager>().PushScene("SceneMock2", null);
						}, true);	
					};
							
                Toolbox.Get<MessageBoxManager>().SetActive(msgData);
			};

		Utility.DisableMultipleInput(m_infoButton);
}

    protected override bool OnInitialize()
    {
        // Waits one call: the first call sets the flag and returns false, and the second resumes
        // the fade and returns true.
        if (!m_isWaitOneFrame)
        {
            m_isWaitOneFrame = true;
            return false;
        }

		ScreenMaskFade.FadeResume( FadeType.NoneSelected );
        return true;
    }

    protected override bool OnStart()
    {
        // Keeps OnStart returning false until ScreenMaskFade stops reporting a fade.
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
