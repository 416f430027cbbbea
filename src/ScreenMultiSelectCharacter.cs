/*
 * Extends the single-select character screen for multiplayer rooms by adding a four-digit passcode
 * that can be toggled, edited with the on-screen number pad and checked before the selection is
 * sent. OnCreate finds the passcode widgets under the front UI group and wires their callbacks,
 * and OnInitialize applies the on/off state found there. OnUpdate copies finished keyboard input
 * into the passcode label. Passcode state is spread over m_MultiPassEnabled, the label text, the
 * StaticGameVarbs.MultiPasscodeDict entry for the current play type and PlayerPreference. When the
 * decision button finishes, the selection is copied into StaticGameVarbs as data to send and as
 * bundle name lists, then the passcode is checked before SendDoneButton.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenMultiSelectCharacter : ScreenSingleSelectCharacter
{
	//キーアイコンのスプライト
	protected const string ICON_LOCK = "icon_lock_01";
	protected const string ICON_UNLOCK = "icon_lock_03";

	//マルチパスワード
	protected GarbezaUIText m_PassWordText;
	protected GarbezaUIButton m_LockButton;
	protected UISprite m_KeyIconSprite;
	protected GarbezaUIButton m_EditButton;
	/// <summary>
	/// First set in OnCreate from whether the current play type has a non-empty passcode entry,
	/// then flipped by the lock button.
	/// </summary>
	protected bool m_MultiPassEnabled;
	/// <summary>
	/// Captured in OnCreate from the label's own color and the lock button's DisableColor, then
	/// used by PasswordSet to show the passcode as on or off.
	/// </summary>
	private Color m_EnabledColor;
	private Color m_DisableColor;

	/// <summary>
	/// Holds the open keyboard while the player types and is null otherwise; OnUpdate polls it
	/// every frame.
	/// </summary>
	private TouchScreenKeyboard m_TouchKeyBoard = null;

	protected GarbezaSystemText SystemText
	{
		get { return Toolbox.Get<GarbezaSystemText>(); }
	}

	protected override string UIFront
	{
		get { return "AnchorSelectCharacterFrontMulti"; }
	}

	protected override void OnCreate()
	{
		base.OnCreate();

		GameObject tGo = null;
		GameObject frontGroup = ScreenManager.GetGameObject(UIFront);
		// frontGroup is replaced by its child at GameConst.FILE_DEF_PATH, and every lookup below
		// is relative to that child. Each failed lookup returns early and leaves the later fields
		// null.
		if (!Utility.FindChildNullCheck(frontGroup.transform, GameConst.FILE_DEF_PATH, out frontGroup)) return;

		m_MultiPassEnabled = !string.IsNullOrEmpty(StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType]);

		if (m_titleLbl != null)
		{
			m_titleLbl.Text = SystemText.GetText("CharSelect_04");
		}

		// The RockAll group is shown only in coop, but its children are still looked up and wired
		// in every play type.
		if (!Utility.FindChildNullCheck(frontGroup.transform, "RockAll", out tGo)) return;

		if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop)
		{
			tGo.SetActive(true);
		}
		else
		{
			tGo.SetActive(false);
		}

		if (!Utility.FindChildNullCheck(frontGroup.transform, "RockAll/PassNum", out tGo)) return;
		if (!Utility.ComponentNullCheck<GarbezaUIText>(tGo, out m_PassWordText)) return;
		m_EnabledColor = m_PassWordText.TextColor;

		if (!Utility.FindChildNullCheck(frontGroup.transform, "RockAll/Lock", out tGo)) return;
		if (!Utility.ComponentNullCheck<GarbezaUIButton>(tGo, out m_LockButton)) return;
		// A click turns screen input off, and FinishCallback turns it back on through
		// PasswordSetButtonAction. For the edit button, input stays off until OnUpdate handles the
		// closed keyboard or resets input.
		m_LockButton.ClickCallback = (button) =>
		{
			ScreenManager.SetEventReceiver(false);
		};
		m_LockButton.FinishCallback = PasswordSetButtonAction;
		m_DisableColor = m_LockButton.DisableColor;

		if (!Utility.FindChildNullCheck(frontGroup.transform, "RockAll/Lock/Root/Lock", out tGo)) return;
		if (!Utility.ComponentNullCheck<UISprite>(tGo, out m_KeyIconSprite)) return;

		if (!Utility.FindChildNullCheck(frontGroup.transform, "RockAll/EditButton", out tGo)) return;
		if (!Utility.ComponentNullCheck<GarbezaUIButton>(tGo, out m_EditButton)) return;
		m_EditButton.ClickCallback = (button) =>
		{
			ScreenManager.SetEventReceiver(false);
		};
		m_EditButton.FinishCallback = EditPasswordButtonAction;

		if (m_messageLbl != null)
		{
			m_messageLbl.Text = SystemText.GetText("CharSelect_01");
		}
	}

	//パスワード機能
	protected override bool OnInitialize ()
	{
		base.OnInitialize ();

		// Runs after the base init so the widgets match the state read in OnCreate. PasswordSet
		// also loads the saved passcode into the label.
		PasswordSet(m_MultiPassEnabled);

		return true;
	}

	//パスワード機能
	protected override void OnUpdate()
	{
		// done becomes true once the player closes the keyboard. Empty text leaves the label
		// unchanged and only restores input.
		if (m_TouchKeyBoard != null && m_TouchKeyBoard.done)
		{
			if (string.IsNullOrEmpty(m_TouchKeyBoard.text ))
			{
				m_TouchKeyBoard = null;
				ScreenManager.SetEventReceiver(true);
				return;
			}

			// Keeps at most the first four characters, so "123456" becomes "1234". Shorter input
			// such as "12" is kept here and later rejected by CheckPasscode because it is not four
			// characters long.
			var len = m_TouchKeyBoard.text.Length;
			if (len >= 4)
				len = 4;
			m_PassWordText.Text = m_TouchKeyBoard.text.Substring(0, len).RemoveBBCode();
			m_TouchKeyBoard = null;
			ScreenManager.SetEventReceiver(true);
		}
		
		//TouchScreenKeyboardの挙動がおかしくなるケースがあるので、リセットする処理を入れておく。
		//原因はわからず…
		if (!TouchScreenKeyboard.visible && !ScreenManager.IsEnableEventReciver)
		{
			ScreenManager.SetEventReceiver(true);
		}
	}

	//パスワード機能を付け足して、おデッキボタンに処理を足しただけ。
	protected override void DecisionButtonFinishCallBack(GarbezaUIButton button)
	{
		// Nothing below runs unless CheckSelectIds(true) succeeds.
		if (m_currentScene.CheckSelectIds(true))
		{

            // A coop host records the room's quest. Event stages get a field-by-field copy with
            // Difficulty taken from EventDifficulty, while other stages assign SelectStageData
            // directly.
            if(StaticGameVarbs.IsMultiPlayerHost && StaticGameVarbs.NowPlayType == PlayType.MultiCoop)
            {
                if(StaticGameVarbs.SelectStageData.fEvent)
                {
                    StaticGameVarbs.HostQuestData = new StageQuestData();
                    StaticGameVarbs.HostQuestData.Age = StaticGameVarbs.SelectStageData.Age;
                    StaticGameVarbs.HostQuestData.StageId = StaticGameVarbs.SelectStageData.StageId;
                    StaticGameVarbs.HostQuestData.QuestId = StaticGameVarbs.SelectStageData.QuestId;
                    StaticGameVarbs.HostQuestData.EventId = StaticGameVarbs.SelectStageData.EventId;
                    StaticGameVarbs.HostQuestData.StageName = StaticGameVarbs.SelectStageData.StageName;
                    StaticGameVarbs.HostQuestData.Title = StaticGameVarbs.SelectStageData.Title;
                    StaticGameVarbs.HostQuestData.MapId = StaticGameVarbs.SelectStageData.MapId;
                    StaticGameVarbs.HostQuestData.fEvent = StaticGameVarbs.SelectStageData.fEvent;
                    StaticGameVarbs.HostQuestData.PlayType = StaticGameVarbs.SelectStageData.PlayType;
                    StaticGameVarbs.HostQuestData.FirstClear = StaticGameVarbs.SelectStageData.FirstClear;
                    StaticGameVarbs.HostQuestData.OpenQuestType = StaticGameVarbs.SelectStageData.OpenQuestType;
                    StaticGameVarbs.HostQuestData.IsPvPUnlock = StaticGameVarbs.SelectStageData.IsPvPUnlock;
                    StaticGameVarbs.HostQuestData.AfterPlayType = StaticGameVarbs.SelectStageData.AfterPlayType;
                    StaticGameVarbs.HostQuestData.IsAfterCoopHost = StaticGameVarbs.SelectStageData.IsAfterCoopHost;
                    StaticGameVarbs.HostQuestData.Difficulty = StaticGameVarbs.SelectStageData.EventDifficulty;
                    StaticGameVarbs.HostQuestData.EventDifficulty = StaticGameVarbs.SelectStageData.EventDifficulty;
                }
                else
                {
                    StaticGameVarbs.HostQuestData = StaticGameVarbs.SelectStageData;
                }
            }

			//マルチに渡すデータを作成しておく(ここは他の遷移に影響ないので汎用的に使ってください)
			StaticGameVarbs.MyMultiSendData = new MultiSendData();
			StaticGameVarbs.MyMultiSendData.UserID = StaticGameVarbs.PlayerUserStatus.UserID;
			StaticGameVarbs.MyMultiSendData.UserName = StaticGameVarbs.PlayerUserStatus.Name;
			StaticGameVarbs.MyMultiSendData.UserLevel = StaticGameVarbs.PlayerUserStatus.Level;
			StaticGameVarbs.MyMultiSendData.UserNiceCount = StaticGameVarbs.PlayerUserStatus.Nice;
			StaticGameVarbs.MyMultiSendData.ClassRank = StaticGameVarbs.PlayerUserStatus.MyBpRank.RankId;
			StaticGameVarbs.MyMultiSendData.Characters = new List<MultiCharacterData>();
			StaticGameVarbs.SelectCharaIds = new List<int>();
			StaticGameVarbs.BattleInPlayerCharaList = new List<CharaStatusData>();
			for (int cnt = 0; cnt < m_currentScene.SelectCharaIds.Count; cnt++)
			{
				int uuid = m_currentScene.SelectCharaIds[cnt];
				StaticGameVarbs.SelectCharaIds.Add(uuid);
				CharaDataSet charaDataSet = m_currentScene.GetCharaIdData(uuid);
				StaticGameVarbs.BattleInPlayerCharaList.Add(charaDataSet.Status);

				MultiCharacterData charaData = new MultiCharacterData(charaDataSet.Status);
				StaticGameVarbs.MyMultiSendData.Characters.Add(charaData);
			}

			// Builds one bundle-name dictionary per character, in the same order as Characters.
			// Each holds "shadow" merged with that character's idle-only model bundles and its
			// player-side unit bundles.
			StaticGameVarbs.AsyncMultiRoomBundleNames = new List<Dictionary<string, int>>();
			for (int k = 0, max = StaticGameVarbs.MyMultiSendData.Characters.Count; k < max; k++)
			{
				string headId = StaticGameVarbs.MyMultiSendData.Characters[k].HeadModelId;
				string bodyId = StaticGameVarbs.MyMultiSendData.Characters[k].BodyModelId;
				string weaponId = StaticGameVarbs.MyMultiSendData.Characters[k].WeaponModelId;
				string unitId = StaticGameVarbs.MyMultiSendData.Characters[k].UnitModelId;

				Dictionary<string, int> bundleNames = new Dictionary<string, int>();
				bundleNames["shadow"] = 1;

				var charaBundleNames = Toolbox.Get<ModelCreator>().GetCharacterBundleNames(headId, bodyId, weaponId, LoadAnimType.IdleOnly);
				StaticGameVarbs.MergedBundleNameList(ref bundleNames, charaBundleNames);
				var unitActor = Toolbox.Get<ModelCreator>().GetUnitBundleNames(BattleSide.Player, unitId);
				StaticGameVarbs.MergedBundleNameList(ref bundleNames, unitActor);
				StaticGameVarbs.AsyncMultiRoomBundleNames.Add(bundleNames);
			}

			// The selection is saved before the passcode check, so it stays saved even if the
			// check then aborts the send.
			UserSelectCharaData.SaveSelectChara(StaticGameVarbs.SelectCharaIds);

			//パスコードチェック
			if (m_MultiPassEnabled && (StaticGameVarbs.NowPlayType == PlayType.MultiCoop))
			{
				if (!CheckPasscode())
				{
					ScreenManager.SetEventReceiver(true);
					return;
				}
			}
			else if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp)
			{

			}
			else
			{
				StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType] = string.Empty;
				Console.LogWarning(string.Format("マルチ合言葉パスコードは設定していません"));
			}
            m_currentScene.SendDoneButton();
        }
	}

	//パスワード機能
	private void PasswordSetButtonAction(GarbezaUIButton btn)
	{
		// Flips the passcode state. Turning it on also opens the keyboard through
		// EditPasswordButtonAction, while turning it off returns right after restoring input.
		PasswordSet(!m_MultiPassEnabled);
		ScreenManager.SetEventReceiver(true);
		if (!m_MultiPassEnabled)
		{
			return;
		}

		EditPasswordButtonAction(btn);
	}

	private void PasswordSet(bool isPasscodeEnable)
	{
		m_MultiPassEnabled = isPasscodeEnable;

		// Starts from the dictionary entry, but coop and PvP replace it with the saved preference,
		// so the dictionary value is shown only for other play types.
		string passcode = StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType];
		if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop)
		{
			passcode = PlayerPreference.CoopPasscode;
		}
		else if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp)
		{
			passcode = PlayerPreference.PvPPasscode;
		}
		// An empty passcode shows the txt_sys_0025 system text instead of digits.
		m_PassWordText.Text = (string.IsNullOrEmpty(passcode)) ? SystemText.GetText("txt_sys_0025") : passcode;
		
		if (m_MultiPassEnabled)
		{
			m_EditButton.SetEnable(true, false);
			m_LockButton.SpriteName = "other_0022";
			m_KeyIconSprite.spriteName = ICON_LOCK;
			m_PassWordText.TextColor = m_EnabledColor;
		}
		else
		{
			m_EditButton.SetEnable(false, false);
			m_LockButton.SpriteName = "b_button_base";
			m_KeyIconSprite.spriteName = ICON_UNLOCK;
			m_PassWordText.TextColor = m_DisableColor;
		}
		// Passing true makes an invalid code return false quietly with no message box. A valid
		// code is stored, and turning the passcode off clears the dictionary entry.
		CheckPasscode(true);
		
	}
	
	/// <summary>
	/// Closes any open keyboard first. When the passcode is on, the label must be exactly four
	/// characters that parse as an int, so "0123" passes while "12" or "12a4" fail.
	/// </summary>
	private bool CheckPasscode(bool isOnOffSwitch = false)
	{
		CloseKeyboard();

		if (m_MultiPassEnabled)
		{
			int passNum = 0;
			if (string.IsNullOrEmpty(m_PassWordText.Text) || !int.TryParse(m_PassWordText.Text, out passNum) || m_PassWordText.Text.Length != 4 )
			{
				if (isOnOffSwitch == false)
				{
					var header = SystemText.GetText("txt_sys_0025");
					var btn = new string[] {
										SystemText.GetText("txt_sys_0001"),
									};
					var actions = new System.Action[] {
										() => {
												// The single OK button closes the box and disables
												// m_sceneChangeShild.
												m_sceneChangeShild.enabled = false;
										},
									};
					Toolbox.Get<MessageBoxManager>().SetActive(header, SystemText.GetText("txt_sys_0026"), 22, btn, actions);
				}
				return false;
			}

			// A valid code is stored for the current play type and also saved to the coop or PvP
			// preference.
			StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType] = m_PassWordText.Text;
			if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop)
			{
				PlayerPreference.CoopPasscode = StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType];
			}
			else if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp)
			{
				PlayerPreference.PvPPasscode = StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType];
			}

			Console.LogWarning("マルチ合言葉パスコードを設定しています");
		}
		else
		{
			// With the passcode off, the entry is cleared and the check always passes.
			StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType] = string.Empty;
			Console.LogWarning(string.Format("マルチ合言葉パスコードは設定していません"));
		}
		return true;
	}
	
	private void EditPasswordButtonAction(GarbezaUIButton btn)
	{
		// The edit button does nothing while the passcode is off.
		if (!m_MultiPassEnabled)
		{
			return;
		}
		// Opens an empty number pad, and OnUpdate reads the result once it is done.
		m_TouchKeyBoard = TouchScreenKeyboard.Open(string.Empty,TouchScreenKeyboardType.NumberPad);
	}

	/// <summary>
	/// Sets active to false to hide the keyboard, then drops the reference so OnUpdate no longer
	/// reads it.
	/// </summary>
	public void CloseKeyboard()
	{
		if (m_TouchKeyBoard != null)
		{
			m_TouchKeyBoard.active = false;
			m_TouchKeyBoard = null;
		}
	}
}
