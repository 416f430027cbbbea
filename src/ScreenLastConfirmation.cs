/*
 * Runs the final confirmation screen shown before a stage starts. It shows the stage title with
 * its difficulty, up to four player status panels and a decision button. OnCreate queues an
 * ordered chain of TaskPlayer steps: wait for downloads, bind UI objects, fill the panels from the
 * current scene's confirmation list, build models, then wait for character resources. OnStart arms
 * a one-second timer in State, which OnUpdate advances each frame until the decision button
 * animates in. The back and decision buttons lock input and hand control back to the scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenLastConfirmation : GarbezaScreenBase
{
	private const float DECISION_TIME = 1f;

	private SceneSelectFriendLastConf m_currentScene;

	private GameObject m_anchorLastConfScaler;

	private GameObject m_anchorLastConfFrontScaler;

	private TaskPlayer m_taskPlayer;

	private GarbezaUIButton m_decisionBtn;

	private List<CharaDataSet> m_confirmationPlayerList;

	private LastConfirmationPlayerUI[] m_lastConfPlayerUI;

	private GarbezaUIText m_titleText;

	private GarbezaSsSpritePlayer m_decisionButtonPlayer;

	private UICameraShakeController m_uiCameraShakeController;

	private AssetBundleManager m_assetBundleManager;

	private float m_confirmationInAnimCounter;

	private bool m_isDecisionButton;

	/// <summary>
	/// Per-frame handler that OnUpdate calls with the frame delta; it sets itself to null when its
	/// work is done, so it stops running.
	/// </summary>
	private System.Action<float> State;

	/// <summary>
	/// Starts at 4 and is overwritten with the confirmation list's count in
	/// CreateConfirmationPlayerList.
	/// </summary>
	private int m_playerMax = 4;

	/// <summary>
	/// Set by outside code; the model task keeps returning false while this is still null.
	/// </summary>
	public System.Action CreateModel
	{
		private get;
		set;
	}

	/// <summary>
	/// Fetched from Toolbox on first access and cached after that.
	/// </summary>
	protected AssetBundleManager AssetBundleManager
	{
		get
		{
			if (m_assetBundleManager == null)
			{
				m_assetBundleManager = Toolbox.Get<AssetBundleManager>();
			}
			return m_assetBundleManager;
		}
	}

	public int SelectIndex
	{
		get;
		set;
	}

	protected override void OnCreate()
	{
		// The as-cast gives null if the current scene is of another type.
		m_currentScene = (Toolbox.Get<SceneManager>().CurrentScene as SceneSelectFriendLastConf);
		m_isDecisionButton = false;
		m_anchorLastConfScaler = ScreenManager.GetGameObject("AnchorLastConfirmation");
		m_anchorLastConfFrontScaler = ScreenManager.GetGameObject("AnchorLastConfirmationFront");
		m_anchorLastConfScaler.SetActive(true);
		m_anchorLastConfFrontScaler.SetActive(true);
		// Each anchor is replaced by its child at FILE_DEF_PATH; if either child is missing, no
		// tasks are queued and m_taskPlayer stays unset.
		if (!Utility.FindChildNullCheck(m_anchorLastConfScaler.transform, GameConst.FILE_DEF_PATH, out m_anchorLastConfScaler) || !Utility.FindChildNullCheck(m_anchorLastConfFrontScaler.transform, GameConst.FILE_DEF_PATH, out m_anchorLastConfFrontScaler))
		{
			return;
		}
		// Order matters: the UI lookup must precede panel creation, and the panels must exist
		// before CreateConfirmationPlayerList indexes them.
		m_taskPlayer = Utility.SetComponent<TaskPlayer>(base.gameObject);
		m_taskPlayer.AddTask(() => !AssetBundleManager.IsDownloading);
		m_taskPlayer.AddTask(InitLastConfirmation);
		m_taskPlayer.AddTask(CreateStatusDisplay);
		m_taskPlayer.AddTask(CreateConfirmationPlayerList);
		m_taskPlayer.AddTask(delegate
		{
			if (CreateModel == null)
			{
				return false;
			}
			CreateModel();
			return true;
		});
		m_taskPlayer.AddTask(delegate
		{
			// Succeeds only when every character's resources report ready.
			for (int i = 0; i < m_confirmationPlayerList.Count; i++)
			{
				if (!m_confirmationPlayerList[i].Resource.ResourceCheck())
				{
					return false;
				}
			}
			return true;
		});
		m_taskPlayer.AddTask(() => true);
		m_taskPlayer.PlayTask(true, null);
	}

	protected override bool OnInitialize()
	{
		// Reports that initialization is finished when m_taskPlayer compares equal to null.
		return (!(m_taskPlayer == null)) ? false : true;
	}

	protected override bool OnStart()
	{
		// The fade resumes only while the intro counter is zero or negative.
		if (m_confirmationInAnimCounter <= 0f)
		{
			ScreenMaskFade.FadeResume(FadeType.NoneSelected);
		}
		float counter = 0f;
		// The counter is captured by the closure. At 60 fps it reaches 1 after about 60 frames;
		// the button then animates in once and State is cleared.
		State = delegate(float deltaTime)
		{
			counter += deltaTime;
			if (!(counter < 1f))
			{
				DecisionButtonPlayerIn();
				State = null;
			}
		};
		return true;
	}

	protected override void OnUpdate()
	{
		if (State != null)
		{
			State(UnityEngine.Time.deltaTime);
		}
	}

	protected override bool OnStop()
	{
		return true;
	}

	protected override bool OnTerminate()
	{
		m_lastConfPlayerUI = null;
		m_confirmationPlayerList = null;
		return true;
	}

	public void ResetDecisionButtonPlayerIn()
	{
		m_decisionButtonPlayer.Loop();
	}

	public void DecisionButtonPlayerIn()
	{
		// The flag blocks a replay of the sound and animation. If the event receiver is disabled,
		// the call does nothing, and the OnStart timer does not retry.
		if (!m_isDecisionButton && ScreenManager.IsEnableEventReciver)
		{
			PlaySe("PLAY_SE_0011");
			m_decisionButtonPlayer.In(delegate
			{
				m_decisionBtn.SetEnable(true, false);
			});
			m_uiCameraShakeController.WaitShakeUICamera();
			m_isDecisionButton = true;
		}
	}

	public void DecisionButtonPlayerOut()
	{
		// Leaves m_isDecisionButton true, so a later In call stays blocked until
		// DecisionButtonPlayerHide resets it.
		if (m_isDecisionButton)
		{
			m_decisionButtonPlayer.Out(null);
			m_decisionBtn.SetEnable(false, false);
		}
	}

	public void DecisionButtonPlayerHide()
	{
		if (m_isDecisionButton)
		{
			// Rewinds to frame 0 and clears the flag so DecisionButtonPlayerIn can play again.
			m_decisionButtonPlayer.Stop();
			m_decisionButtonPlayer.SetFrame(0f);
			m_decisionBtn.SetEnable(false, false);
			m_isDecisionButton = false;
		}
	}

	private bool InitLastConfirmation()
	{
		GarbezaUIButton ui = null;
		GameObject result = null;
		// Only logs; the next lookup still dereferences the anchor.
		if (m_anchorLastConfFrontScaler == null)
		{
			Console.LogError("InitLastConfirmation m_AnchorLastConfFront null", true);
		}
		CommonHomeUI component = null;
		if (!Utility.FindChildNullCheck(m_anchorLastConfFrontScaler.transform, "TitleAll/ScreenTitleAll/GlobalMenuButtonAll", out result))
		{
			return false;
		}
		component = Utility.SetComponent<CommonHomeUI>(result);
		component.FinishCallback = m_currentScene.SceneTerminal;
		if (!Utility.FindChildAndComponentNullCheck(m_anchorLastConfFrontScaler, "TitleAll/ScreenTitleAll/TitleLabel", out m_titleText) || !Utility.FindChildAndComponentNullCheck(m_anchorLastConfFrontScaler, "TitleAll/BackButtonAll/Home", out ui) || !Utility.FindChildAndComponentNullCheck(m_anchorLastConfFrontScaler, "TitleAll/DecisionButtonPlayer", out m_decisionButtonPlayer))
		{
			return false;
		}
		// Example: title "Stage" with difficulty Normal gives "Stage【NORMAL】". Event stages use
		// EventDifficulty instead.
		string title = $"{StaticGameVarbs.SelectStageData.Title}";
		if (!StaticGameVarbs.SelectStageData.fEvent)
		{
			string difficulty = StaticGameVarbs.SelectStageData.Difficulty.ToString().ToUpper();
			title += $"【{difficulty}】";
		}
		else
		{
			string difficulty = StaticGameVarbs.SelectStageData.EventDifficulty.ToString().ToUpper();
			title += $"【{difficulty}】";
		}
		m_titleText.Text = title;
		// The click disables the event receiver so no other input lands during the transition.
		ui.ClickCallback = delegate
		{
			ScreenManager.SetEventReceiver(false);
		};
		ui.FinishCallback = delegate
		{
			m_decisionBtn.SetEnable(false, false);
			// Drops the last selection from the parallel lists at the same index, keeping them
			// aligned. An empty list gives -1, and RemoveAt throws ArgumentOutOfRangeException.
			int lastIndex = StaticGameVarbs.SelectCharaIds.Count - 1;
			StaticGameVarbs.SelectCharaIds.RemoveAt(lastIndex);
			StaticGameVarbs.BattleInPlayerCharaList.RemoveAt(lastIndex);
			// Multiplayer PvP send data carries its own character list, which is trimmed as well.
			if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp)
			{
				StaticGameVarbs.MyMultiSendData.Characters.RemoveAt(lastIndex);
			}
			m_currentScene.PopLastConfirmationSceneButton();
		};
		result = GarbezaUIUtility.CreateGameObject("ShakePrm", m_anchorLastConfFrontScaler, GameConst.LASTCONFIRMATION_RESOURCE_PATH + "ShakePrm");
		if (!Utility.ComponentNullCheck(result, out m_uiCameraShakeController))
		{
			return false;
		}
		if (m_anchorLastConfScaler == null)
		{
			Console.LogError("InitLastConfirmation m_AnchorLastConf null", true);
		}
		if (!Utility.FindChildAndComponentNullCheck(m_anchorLastConfScaler, "PlayerAll/Decision", out ui))
		{
			return false;
		}
		m_decisionBtn = ui;
		// The click locks input and plays the out animation; the finish callback notifies the
		// scene.
		ui.ClickCallback = delegate
		{
			ScreenManager.SetEventReceiver(false);
			DecisionButtonPlayerOut();
		};
		ui.FinishCallback = delegate
		{
			m_currentScene.SendLastConfirmationDoneButton();
		};
		// Stays disabled until the In animation's completion callback enables it.
		m_decisionBtn.SetEnable(false, false);
		return true;
	}

	private bool CreateStatusDisplay()
	{
		GameObject parent = null;
		if (m_anchorLastConfScaler == null)
		{
			Console.LogError("CreateStatusDisplay m_AnchorLastConf null", true);
		}
		if (!Utility.FindChildNullCheck(m_anchorLastConfScaler.transform, "PlayerAll", out parent))
		{
			return false;
		}
		// Four fixed panels whose child objects are named Player_01 through Player_04.
		m_lastConfPlayerUI = new LastConfirmationPlayerUI[4];
		for (int i = 0; i < 4; i++)
		{
			string playerName = "Player_0" + (i + 1);
			GameObject result = null;
			if (!Utility.FindChildNullCheck(parent.transform, playerName, out result))
			{
				return false;
			}
			Transform playerTransform = null;
			// An existing child with the same name is reused; otherwise a new panel UI is created
			// under it.
			if ((playerTransform = result.transform.Find(playerName)) == null)
			{
				m_lastConfPlayerUI[i] = LastConfirmationPlayerUI.CreateUI(result, playerName);
			}
			else if (!Utility.ComponentNullCheck(playerTransform.gameObject, out m_lastConfPlayerUI[i]))
			{
				return false;
			}
			// Every panel starts blank and not in other mode, until CreateConfirmationPlayerList
			// fills the used ones.
			m_lastConfPlayerUI[i].InitClassRank();
			m_lastConfPlayerUI[i].SetGradeMaxSpriteEnabled(false);
			m_lastConfPlayerUI[i].SetOtherMode(false);
			m_lastConfPlayerUI[i].SetBlankActive(true);
		}
		return true;
	}

	private bool CreateConfirmationPlayerList()
	{
		if (m_currentScene.ConfirmationPlayerList == null)
		{
			return false;
		}
		m_confirmationPlayerList = m_currentScene.ConfirmationPlayerList;
		m_playerMax = m_confirmationPlayerList.Count;
		for (int i = 0; i < m_playerMax; i++)
		{
			int uiIndex = i;
			bool otherMode = false;
			// The last entry is put in other mode and, with fewer than four players, moved to slot
			// 3. Example: with 3 players, entries 0 and 1 fill slots 0 and 1, entry 2 goes to slot
			// 3, and slot 2 stays blank.
			if (i == m_playerMax - 1)
			{
				otherMode = true;
				if (m_playerMax < 4)
				{
					uiIndex = 3;
				}
			}
			m_lastConfPlayerUI[uiIndex].SetOtherMode(otherMode);
			m_lastConfPlayerUI[uiIndex].UpdatePrmDisplay(m_confirmationPlayerList[i].Status);
			m_lastConfPlayerUI[uiIndex].SetBlankActive(false);
		}
		// Hands the panels to the scene, which uses them as roots for the character models.
		m_currentScene.SetLastConfirmationModelRoots(m_lastConfPlayerUI);
		return true;
	}

	private void PlaySe(string seId)
	{
		Toolbox.Get<SoundManager>().PlaySe(seId, null);
	}
}
