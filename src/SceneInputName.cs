/*
 * Runs the name-entry step of the tutorial. On creation it sets tutorial progress, loads the name
 * input screen and plays music, then drives a small step machine. OnUpdate opens the entry form
 * once while in NameEntryOpen. The confirm callback stores the name and posts a sign request. The
 * response callback either moves the tutorial to its next scene or returns to NameEntryOpen so the
 * form reopens. Input is switched off while the request is pending and back on when the response
 * arrives.
 */
using UnityEngine;

/// <summary>
/// SceneInputName シーン用のスクリプト.
/// </summary>
public class SceneInputName : SceneBase
{
	private enum Step
	{
		/// <summary>
		/// 名前登録開始.
		/// </summary>
		NameEntryOpen,
		/// <summary>
		/// 名前入力中.
		/// </summary>
		NameEntry,
		/// <summary>
		/// 名前登録通信.
		/// </summary>
		NameEntryRequest,
	}

	/// <summary>現在の画面</summary>
	private ScreenInputName currentScreen { get; set; }

	private const string ScreenName = "ScreenInputName";
	private bool m_isInitialize = false;
	/// <summary>
	/// Makes OnStart report not started on its first call, so the fade resume and input enabling
	/// happen one call later.
	/// </summary>
	private bool m_isWaitOnStart = false;

	private Step m_step;

	/// <summary>
	/// 生成時の処理.
	/// </summary>
	protected override void OnCreate()
	{
		Tutorial.progress = Tutorial.Progress.InputName;

		m_step = Step.NameEntryOpen;

		ScreenManager.SetScreen(ScreenName, null, () =>
		{
			currentScreen = (ScreenManager.CurrentScreen as ScreenInputName);
			m_isInitialize = true;
		});
		Sound.PlayBgm("bgm_023", null);

	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <returns>初期化した.</returns>
	protected override bool OnInitialize()
	{
		return m_isInitialize;
	}

	/// <summary>
	/// 動作開始.
	/// </summary>
	/// <returns>動作開始した.</returns>
	protected override bool OnStart()
	{
		if ( !m_isWaitOnStart ) {
			m_isWaitOnStart = true;
			return false;
		}

		ScreenMaskFade.FadeResume(FadeType.NoneSelected);

		ScreenManager.SetEventReceiver(true);
		return true;
	}

	/// <summary>
	/// 毎フレームの処理.
	/// </summary>
	protected override void OnUpdate()
	{
		switch (m_step) {
		case Step.NameEntryOpen:
			UpdateNameEntryOpen();
			break;
		}
	}

	/// <summary>
	/// 動作終了.
	/// </summary>
	/// <returns>動作終了した.</returns>
	protected override bool OnTerminate()
	{
		Application.targetFrameRate = 30;
		ScreenManager.ClearScreen();
		return true;
	}

	/// <summary>
	/// 名前登録待機状態更新.
	/// </summary>
	private void UpdateNameEntryOpen()
	{
		currentScreen.OpenNameEntry();
		// Advancing the step right after opening keeps later updates from reopening the form;
		// OnUpdate has no case for NameEntry or NameEntryRequest, so those steps idle.
		m_step = Step.NameEntry;
	}

	/// <summary>
	/// 名前登録確定ボタン押した時の通知を受ける.
	/// </summary>
	/// <param name="a_name">名前.</param>
	public void FinishNameConfirmButton(string a_name)
	{
		// The name is kept in the shared game variables with BBCode markup removed before the
		// request is posted.
		StaticGameVarbs.nameEntryData = a_name.RemoveBBCode();
		ScreenManager.SetEventReceiver(false);
		this.m_step = Step.NameEntryRequest;

		Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UserNameSign, string.Empty);

		currentScreen.CloseNameEntry();
	}

	/// <summary>
	/// 名前登録通信結果通知を受ける.
	/// </summary>
	/// <param name="fSuccess">成功：<c>true</c>　失敗：<c>false</c>.</param>
	public void ResponsedNameEntry(bool fSuccess)
	{
		ScreenManager.SetEventReceiver(true);
		if( fSuccess )
			{
			Tutorial.progress = Tutorial.Progress.NameDone;
			ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
			{
				SceneManager.SetScene(Tutorial.SceneName());
			});
			}
		else
			{
			// On failure the step goes back, so the next OnUpdate reopens the name form.
			m_step = Step.NameEntryOpen;
			}
	}
}
