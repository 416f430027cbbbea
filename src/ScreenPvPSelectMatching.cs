/*
 * Shows the multiplayer matching menu, where the player chooses to wait for an opponent, search
 * for one or auto-match, and can lock the match behind a four-digit passcode. OnCreate finds the
 * widgets under two anchors and wires their callbacks. Most buttons turn screen input off in
 * ClickCallback and do their work in FinishCallback; input comes back later from a callback, from
 * OnUpdate or from PasswordSetButtonAction. The passcode is shared through
 * StaticGameVarbs.MultiPasscodeDict, keyed by NowPlayType, and for co-op and PvP it is also kept
 * in PlayerPreference. OnInitialize then applies the lock state, and OnUpdate polls the touch
 * keyboard each frame.
 */
using UnityEngine;

/// <summary>
/// 対戦マッチングセレクト画面クラス
/// </summary>
public class ScreenPvPSelectMatching : GarbezaScreenBase
{
    /// <summary>
    /// うなロック　.
    /// </summary>
    private const string ICON_LOCK = "icon_lock_01";

    /// <summary>
    /// うなロック解除　.
    /// </summary>
    private const string ICON_UNLOCK = "icon_lock_03";

	
	/// <summary>
	/// オートマッチングUI.
	/// </summary>
	private PvPAutoMatchingUI m_autoMatchingUI;
	
	
	/// <summary>
	/// シーンクラス.
	/// </summary>
    private ScenePvPSelectMatching m_scene;

    /// <summary>
    /// 相手を待つボタン.
    /// </summary>
    private GarbezaUIButton m_waitOpponentButton;

    /// <summary>
    /// 相手を探すボタン.
    /// </summary>
    private GarbezaUIButton m_serchOpponentButton;

	/// <summary>
	/// オートマッチングボタン.
	/// </summary>
	private GarbezaUIButton m_autoMatchingButton;

    /// <summary>
    /// パスワード文字UI.
    /// </summary>
    private GarbezaUIText m_PassWordText;

    /// <summary>
    /// カギikUIButton.
    /// </summary>
    private GarbezaUIButton m_LockButton;

    /// <summary>
    /// カギikの画像.
    /// </summary>
    private UISprite m_KeyIconSprite;

    /// <summary>
    /// パスワード編集ボタンUI.
    /// </summary>
    private GarbezaUIButton m_EditButton;

    /// <summary>
    /// マルチパスワードフラグ.
    /// </summary>
    private bool m_MultiPassEnabled;

    /// <summary>
    /// パスワード編集画面呼び出しフラグ.
    /// </summary>
    private bool m_VisibledPassCode;

    /// <summary>
    /// 活性色.
    /// </summary>
    private Color m_EnabledColor;

    /// <summary>
    /// 非活性色.
    /// </summary>
    private Color m_DisableColor;

    /// <summary>
    /// パスワード入力変数.
    /// </summary>
    private TouchScreenKeyboard m_TouchKeyBoard;

    /// <summary>
    /// サーバ通信系呼び出し ServerConnect.
    /// </summary>
    private ServerConnectManager m_ServerConnectManager;

    #region プロパティ

    /// <summary>
    /// GarbezaSystemText用プロパティ.
    /// </summary>
    private GarbezaSystemText SystemText
    {
        get
        {
            // Resolved through Toolbox on every access rather than cached, unlike ServerConnectMgr
            // below.
            return Toolbox.Get<GarbezaSystemText>();
        }
    }

    /// <summary>
    /// プロパティ ServerConnectManagerへのアクセス.
    /// </summary>
    private ServerConnectManager ServerConnectMgr
    {
        get
        {
            // Lazy lookup: the manager is fetched from Toolbox on first use and then reused from
            // the field.
            if (m_ServerConnectManager == null)
            {
                m_ServerConnectManager = Toolbox.Get<ServerConnectManager>();
            }

            return m_ServerConnectManager;
        }
    }

    #endregion プロパティ

    /// <summary>
    /// Called when [create].
    /// </summary>
    protected override void OnCreate()
    {
        // PvPシーンクラスを取得
        m_scene = Toolbox.Get<SceneManager>().CurrentScene as ScenePvPSelectMatching;

        // Each return in this method stops the wiring at that point, so every field assigned after
        // it stays unset.
        if (m_scene == null)
        {
            Console.LogError("Not CurrentScene ScenePvPSelectMatching");
            return;
        }

        GameObject anchor = ScreenManager.GetGameObject("AnchorPvPSelect");
		GameObject anchorFront = ScreenManager.GetGameObject("AnchorPvPSelectFront");
		
		
        GarbezaUIButton back = null;
        GameObject obj = null;
        GameObject parent = null;

        // parent is the FILE_DEF_PATH child of the main anchor. WaitOpponent, SerchOpponent,
        // AutoMatching and GlobalMenuButtonAll are looked up under it before it is reused for the
        // front anchor.
        if (!anchor.transform.FindChildNullCheck(GameConst.FILE_DEF_PATH, out parent))
        {
            return;
        }

        // A missing back button is skipped, but a back object without a GarbezaUIButton component
        // ends OnCreate here.
        if (anchor.transform.FindChildNullCheck(GameConst.FILE_DEF_PATH + "/BackAll/UIButton_Back", out obj))
        {
            if (!obj.ComponentNullCheck(out back))
            {
                return;
            }

            back.ClickCallback = (button) =>
            {
                ScreenManager.SetEventReceiver(false);
            };

            back.FinishCallback = (button) =>
            {
                CloseKeyboard();
                // Undoes the last character pick. It removes the same last index from three lists,
                // so it relies on them being the same length and non-empty. For example, Count 3
                // gives index 2 in each list.
                System.Action transiton = () =>
                {
                    // 操作するキャラを一つ減らす
                    int index = StaticGameVarbs.SelectCharaIds.Count - 1;
                    StaticGameVarbs.SelectCharaIds.RemoveAt(index); // ID
                    StaticGameVarbs.BattleInPlayerCharaList.RemoveAt(index); // プレイヤー操作キャラのparty index
                    StaticGameVarbs.MyMultiSendData.Characters.RemoveAt(index); // 自分のポケモンのデータ

                    // 戻る
                    Toolbox.Get<SceneManager>().SetScene("SceneSelectFriendLastConf", null);
                };

                // The scene change runs as the fade's callback, so it happens during the fade and
                // not before it.
                ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0.0f, 0.3f, 0.7f, 0.3f, true, transiton, true);
            };
        }

        CommonHomeUI globalHome;
        if (parent.FindChildAndComponentNullCheck("GlobalMenuButtonAll", out globalHome))
        {
            // Leaving through the global home menu also dismisses any open passcode keyboard.
            globalHome.FinishCallback = CloseKeyboard;
        }

        // マルチ合言葉が入っていたら、フラグをオンに
        m_MultiPassEnabled = !string.IsNullOrEmpty(StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType]);

        // パスワード系のUIを取得
        if (!anchor.transform.FindChildNullCheck("AnchorCenter/UIScaler/LockAll/PassNum", out obj))
        {
            return;
        }

        if (!obj.ComponentNullCheck(out m_PassWordText))
        {
            return;
        }

        // The text's initial color is kept as the enabled color. PasswordSet restores it when the
        // lock is on and uses the lock button's DisableColor (captured below) when it is off.
        m_EnabledColor = m_PassWordText.TextColor;

        if (!anchor.transform.FindChildNullCheck("AnchorCenter/UIScaler/LockAll/Lock", out obj))
        {
            return;
        }

        if (!obj.ComponentNullCheck(out m_LockButton))
        {
            return;
        }

        // Setting m_VisibledPassCode lets OnUpdate turn input back on once the system keyboard is
        // no longer visible, even if no text was entered.
        m_LockButton.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);

            m_VisibledPassCode = true;
        };

        // Pressing the lock toggles the lock state; see PasswordSetButtonAction.
        m_LockButton.FinishCallback = PasswordSetButtonAction;
        m_DisableColor = m_LockButton.DisableColor;

        if (!anchor.transform.FindChildNullCheck("AnchorCenter/UIScaler/LockAll/Lock/Root/Lock", out obj))
        {
            return;
        }

        if (!obj.ComponentNullCheck(out m_KeyIconSprite))
        {
            return;
        }

        if (!anchor.transform.FindChildNullCheck("AnchorCenter/UIScaler/LockAll/EditButton", out obj))
        {
            return;
        }

        if (!obj.ComponentNullCheck(out m_EditButton))
        {
            return;
        }

        m_EditButton.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);

            m_VisibledPassCode = true;
        };

        m_EditButton.FinishCallback = EditPasswordButtonAction;

        // 相手を待つボタン
        if (!parent.FindChildAndComponentNullCheck("WaitOpponent", out m_waitOpponentButton))
        {
            return;
        }

        // Waiting and searching only proceed when CheckPasscode returns true, and that call also
        // stores the current passcode.
        m_waitOpponentButton.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };

        m_waitOpponentButton.FinishCallback = (button) =>
        {
            if (CheckPasscode())
            {
                // このボタンの処理を実行
                m_scene.TransitionWaitOpponet();
            }
        };

        // 相手を探すボタン
        if (!parent.FindChildAndComponentNullCheck("SerchOpponent", out m_serchOpponentButton))
        {
            return;
        }

        m_serchOpponentButton.ClickCallback = (button) =>
        {
            ScreenManager.SetEventReceiver(false);
        };

        m_serchOpponentButton.FinishCallback = (button) =>
        {
            if (CheckPasscode())
            {
                // このボタンの処理を実行
                m_scene.ConnRequestCheckLobby();
            }
        };

		// オートマッチングボタン
		if (!parent.FindChildAndComponentNullCheck("AutoMatching", out m_autoMatchingButton))
		{
			return;
		}
		
		m_autoMatchingButton.ClickCallback = (button) =>
		{
			ScreenManager.SetEventReceiver(false);
		};
		// Input comes back and the scene changes only after the popup's Open callback fires.
		m_autoMatchingButton.FinishCallback = (button) =>
		{
			m_autoMatchingUI.Open(() =>
			                      {
				ScreenManager.SetEventReceiver(true);
				m_scene.TransitionAutoMatchingOpponent();
			});
		};
		
		
		
		
		
		
		// オートマッチング応答待ち画面
		// ポップアップウィンドウ生成
		if (!anchorFront.transform.FindChildNullCheck(GameConst.FILE_DEF_PATH, out parent))
		{
			// A second lookup, under the front anchor, builds the auto-matching popup and reuses
			// parent and obj.
			return;
		}
		
		
		if (!parent.transform.FindChildNullCheck("PopupWindowAll", out obj))
		{
			return;
		}
		// m_autoMatchingUI is assigned after the auto-matching button's callback is created; the
		// callback reads the field only when pressed.
		m_autoMatchingUI = Utility.SetComponent<PvPAutoMatchingUI>(obj);
		
		m_autoMatchingUI.Shield.SetEnable(false);
		// The popup uses a timeout value of 30.0f, and the timeout callback disconnects in the
		// same way as the stop button.
		m_autoMatchingUI.TimeOutTime = 30.0f;
		m_autoMatchingUI.TimeOutCallback = () =>
		{
			m_autoMatchingUI.Disonnect();
		};
		
		// Stop halts timeout updates before disconnecting, so the timeout callback does not also
		// fire. Closing the popup in FinishCallback then restores input.
		m_autoMatchingUI.StopBtn.ClickCallback = (button) =>
		{
			m_autoMatchingUI.IsTimeOutUpdate = false;
			ScreenManager.SetEventReceiver(false);
			
			// サーバと切断
			m_autoMatchingUI.Disonnect();
		};
		m_autoMatchingUI.StopBtn.FinishCallback = (button) =>
		{
			m_autoMatchingUI.Close(() =>
			                       {
				ScreenManager.SetEventReceiver(true);
			});
		};
    }

    /// <summary>
    /// Called when [initialize].
    /// </summary>
    /// <returns>初期化処理が終了したかどうか</returns>
    protected override bool OnInitialize()
    {
        // マルチ合言葉入力場所更新
        PasswordSet(m_MultiPassEnabled);
        // PasswordSet both refreshes the lock UI and silently checks the stored passcode, so
        // initialization finishes in one frame.
        return true;
    }

    /// <summary>
    /// Called when [start].
    /// </summary>
    /// <returns>実行開始が成功したかどうか</returns>
    protected override bool OnStart()
    {
        // マスクフェードをレジュームする
        ScreenMaskFade.FadeResume();
        // Resumes the mask fade once the screen starts.
        return true;
    }

    /// <summary>
    /// スクリーン更新処理のコールバック関数.
    /// </summary>
    protected override void OnUpdate()
    {
        // done becomes true once the user submits the keyboard. m_TouchKeyBoard is non-null only
        // between EditPasswordButtonAction and either this handling or CloseKeyboard.
        if (m_TouchKeyBoard != null && m_TouchKeyBoard.done)
        {
            // Empty input leaves the displayed passcode unchanged and only restores touch input.
            if (string.IsNullOrEmpty(m_TouchKeyBoard.text))
            {
                // 初期化
                m_TouchKeyBoard = null;

                // タッチ可
                ScreenManager.SetEventReceiver(true);
                return;
            }

            int length = m_TouchKeyBoard.text.Length;

            // Input is cut to four characters: "123456" becomes "1234", while "12" stays "12" and
            // is later rejected by CheckPasscode. RemoveBBCode runs after the cut, so the result
            // can be shorter than four.
            if (length >= 4)
            {
                // 入力文字列が4文字以上だったら4文字以上はカット
                length = 4;
            }

            // なかみを反映
            m_PassWordText.Text = m_TouchKeyBoard.text.Substring(0, length).RemoveBBCode();

            // 初期化
            m_TouchKeyBoard = null;

            // タッチ可
            ScreenManager.SetEventReceiver(true);
        }

        // パスコード編集画面から戻ってきたら
        if (!TouchScreenKeyboard.visible && m_VisibledPassCode)
        {
            // フラグを戻し
            m_VisibledPassCode = false;

            // タッチ可
            if (!ScreenManager.IsEnableEventReciver)
            {
                // Input is turned back on only if it is still off, for example when the keyboard
                // closed without done being handled above.
                ScreenManager.SetEventReceiver(true);
            }
        }
    }

    /// <summary>
    /// Called when [stop].
    /// </summary>
    /// <returns>実行停止が成功したかどうか</returns>
    protected override bool OnStop()
    {
        // Nothing to stop; always reports success.
        return true;
    }

    /// <summary>
    /// Called when [terminate].
    /// </summary>
    /// <returns>終了処理が成功したかどうか</returns>
    protected override bool OnTerminate()
    {
        // Nothing to release; always reports success.
        return true;
    }

    /// <summary>
    /// ボタン押下でパスワードセット
    /// </summary>
    /// <param name="button">GarbezaUIButtonクラス</param>
    private void PasswordSetButtonAction(GarbezaUIButton button)
    {
        // 表示更新
        this.PasswordSet(!m_MultiPassEnabled); // 状態は逆
        // Input is restored right after the toggle. If the lock is now on, the keyboard opens at
        // once so the player can enter a code.
        ScreenManager.SetEventReceiver(true);

        if (m_MultiPassEnabled == false)
        {
            return;
        }

        // The lock is on here, so EditPasswordButtonAction opens the number pad.
        this.EditPasswordButtonAction(button);
    }

    /// <summary>
    /// 合言葉をロックして合言葉を使用する
    /// </summary>
    /// <param name="isPasscodeEnable">合言葉を使用するか</param>
    private void PasswordSet(bool isPasscodeEnable)
    {
        // 合言葉ロックフラグを更新
        m_MultiPassEnabled = isPasscodeEnable;

        // 合言葉に何か入っていたら
        string multiPasscode = StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType];
        // For co-op and PvP, the saved preference overrides the dictionary entry. For any other
        // play type, the dictionary value is shown.
        if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop)
        {
            multiPasscode = PlayerPreference.CoopPasscode;
        }
        else if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp)
        {
            multiPasscode = PlayerPreference.PvPPasscode;
        }

        // With no passcode, a system text is shown in the passcode field instead.
        m_PassWordText.Text = string.IsNullOrEmpty(multiPasscode) ? SystemText.GetText("txt_sys_0025") : multiPasscode;

        // 更新
        if (m_MultiPassEnabled)
        {
            // ロックがONなら表示更新
            m_EditButton.SetEnable(true);
            m_LockButton.SpriteName = "other_0022";
            m_KeyIconSprite.spriteName = ICON_LOCK;
            m_PassWordText.TextColor = m_EnabledColor;
        }
        else
        {
            // ロックがOFFなら表示更新
            m_EditButton.SetEnable(false);
            m_LockButton.SpriteName = "b_button_base";
            m_KeyIconSprite.spriteName = ICON_UNLOCK;
            m_PassWordText.TextColor = m_DisableColor;
        }

        // パスコード文字取得
        CheckPasscode(true);
		
		// The silent CheckPasscode call before this line saves a valid shown code or clears the
		// dictionary entry when the lock is off. Auto-matching is then offered only while the lock
		// is off.
		m_autoMatchingButton.SetEnable(!m_MultiPassEnabled, true);
    }

    /// <summary>
    /// パスコードチェック
    /// </summary>
    /// <param name="isOnOffSwitch">ロック解除スイッチ</param>
    /// <returns>正常ならtrue</returns>
    private bool CheckPasscode(bool isOnOffSwitch = false)
    {
        // キーボードを非表示にする
        CloseKeyboard();

        // マルチ合言葉が入力されていてかつ数値型以外 もしくは4文字以下だったらエラーメッセージ表示
        if (m_MultiPassEnabled == true)
        {
            // 数値取得作成
            int value = 0;

            // A code passes only if it is non-empty, parses as an int and has exactly four
            // characters. "0123" passes, "12a4" fails parsing and "123" fails the length check.
            if (string.IsNullOrEmpty(m_PassWordText.Text) || !int.TryParse(m_PassWordText.Text, out value) || m_PassWordText.Text.Length != 4)
            {
                // Silent mode, used by PasswordSet, returns false without a message box.
                if (!isOnOffSwitch)
                {
                    string msg_title = SystemText.GetText("txt_sys_0025");
                    string[] msg_button = new string[] { SystemText.GetText("txt_sys_0001") };

                    // Shows an error dialog with a single button.
                    Toolbox.Get<MessageBoxManager>().SetActive(msg_title, SystemText.GetText("txt_sys_0026"), 22, msg_button);
                }

                return false;
            }

            // 設定文字列を代入する
            StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType] = m_PassWordText.Text;
            // Mirrors the read in PasswordSet, so a valid code persists in the preference for the
            // current play type.
            if (StaticGameVarbs.NowPlayType == PlayType.MultiCoop)
            {
                PlayerPreference.CoopPasscode = StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType];
            }
            else if (StaticGameVarbs.NowPlayType == PlayType.MultiPvp)
            {
                PlayerPreference.PvPPasscode = StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType];
            }

            Console.LogWarning(string.Format("マルチ合言葉パスコード「{0}」を設定しています", StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType]));
        }
        else
        {
            // Turning the lock off clears only the dictionary entry. The saved preference stays,
            // so re-enabling the lock for co-op or PvP shows the previous code again.
            StaticGameVarbs.MultiPasscodeDict[StaticGameVarbs.NowPlayType] = string.Empty;
            Console.LogWarning(string.Format("マルチ合言葉パスコードは設定していません"));
        }

        return true;
    }

    /// <summary>
    /// ボタン押下でキーボード起動
    /// </summary>
    /// <param name="button">GarbezaUIButtonクラス</param>
    private void EditPasswordButtonAction(GarbezaUIButton button)
    {
        // The keyboard is only offered while the lock is on.
        if (!m_MultiPassEnabled)
        {
            return;
        }
		

        // Opens a numeric keypad with empty starting text; the result is read later by OnUpdate.
        m_TouchKeyBoard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.NumberPad);
    }

    /// <summary>
    /// キーボード終了
    /// </summary>
    public void CloseKeyboard()
    {
        // Deactivating the keyboard and dropping the reference makes OnUpdate ignore any pending
        // input. It is called before checks, on back and on home.
        if (m_TouchKeyBoard != null)
        {
            m_TouchKeyBoard.active = false;
            m_TouchKeyBoard = null;
        }
    }
}
