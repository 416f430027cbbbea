/*
 * Drives a tutorial menu panel that holds up to four TutorialMenuContent entries, attached in
 * Awake to child buttons found by the List{n}Button path pattern and keyed First to Forth.
 * InitializeState turns tutorial progress into one of two layouts: a progression layout, where
 * earlier entries are completed, the current one is opened and later ones are locked, or a
 * browsing layout, where every entry is clickable through Select. Complete starts a two-phase
 * sequence that Update advances through m_step: first the current entry's completion animation,
 * then a step to the next Index and its open animation. Callers poll IsStable to learn when that
 * sequence has settled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// チュートリアルメニュー管理クラス
/// </summary>
public class TutorialMenu : MonoBehaviour {

    /// <summary>
    /// メニュー情報
    /// </summary>
    public enum Index {
        /// <summary>
        /// 未選択
        /// </summary>
        NoSelect = 0,
        /// <summary>
        /// 1つ目
        /// </summary>
        First,
        /// <summary>
        /// 2つ目
        /// </summary>
        Second,
        /// <summary>
        /// 3つ目
        /// </summary>
        Third,
        /// <summary>
        /// 4つ目
        /// </summary>
        Forth,
        /// <summary>
        /// 終了
        /// </summary>
        End,
    }

    /// <summary>
    /// ステップ情報
    /// </summary>
    enum Step {
        /// <summary>
        /// なし
        /// </summary>
        None = 0,
        /// <summary>
        /// 完了アニメーション中
        /// </summary>
        CompleteAnimation,
        /// <summary>
        /// 開始アニメーション中
        /// </summary>
        OpenAnimation,
    }

    /// <summary>
    /// タイトルラベルパス
    /// </summary>
    private const string TitleLabelPath = "TitleAll/Title";
    /// <summary>
    /// 内容ラベルパス
    /// </summary>
    private const string TextLabelPath = "Text";
    /// <summary>
    /// 閉じるボタンベースパス
    /// </summary>
    private const string CloseButtonBasePath = "CloseAll";
    /// <summary>
    /// 閉じるボタンパス
    /// </summary>
    private const string CloseButtonPath = "CloseAll/CloseButton";
    /// <summary>
    /// 右ボタンパス
    /// </summary>
    private const string RightButtonPath = "RightButton";
    /// <summary>
    /// 左ボタンパス
    /// </summary>
    private const string LeftButtonPath = "LeftButton";
    /// <summary>
    /// 左ボタン2パス
    /// </summary>
    private const string LeftButton2Path = "LeftButton2";
    /// <summary>
    /// リストのボタンのパスフォーマット
    /// </summary>
    private const string ListButtonPathPattern = "ListAll/List{0}Button";
    
    // Widget参照================================================================
    /// <summary>
    /// 開閉アニメーション
    /// </summary>
    private CommonOpenClose m_openClose;
    /// <summary>
    /// タイトルラベル
    /// </summary>
    private GarbezaUIText m_titleLabel;
    /// <summary>
    /// 内容ラベル
    /// </summary>
    private GarbezaUIText m_textLabel;
    /// <summary>
    /// 閉じるボタンベース
    /// </summary>
    private GameObject m_closeButtonBase;
    /// <summary>
    /// 閉じるボタン
    /// </summary>
    private GarbezaUIButton m_closeButton;
    /// <summary>
    /// 右ボタン
    /// </summary>
    private GarbezaUIButton m_rightButton;
    /// <summary>
    /// 左ボタン
    /// </summary>
    private GarbezaUIButton m_leftButton;
    /// <summary>
    /// 左ボタン2
    /// </summary>
    private GarbezaUIButton m_leftButton2;
    /// <summary>
    /// 各リパーツ
    /// </summary>
    private Dictionary<Index, TutorialMenuContent> m_contents;
    // ==========================================================================
    /// <summary>
    /// 状態
    /// </summary>
    private Step m_step;
    /// <summary>
    /// 現ページ番号
    /// </summary>
    private Index m_currentIndex;
    /// <summary>
    /// 初期化済み？
    /// </summary>
    private bool m_isInitialize;
    /// <summary>
    /// UIカメラ揺れ制御
    /// </summary>
    private UICameraShakeController m_cameraShakeController;
    /// <summary>
    /// ページタイトル
    /// </summary>
    private readonly string[] TitleStringIds = { "TutorialMenu001", "TutorialMenu002", "TutorialMenu003", "TutorialMenu004", "TutorialMenu005" };
    /// <summary>
    /// ページ説明文
    /// </summary>
    private readonly string[] HelpStringIds = { "TutorialMenu014", "TutorialMenu010", "TutorialMenu011", "TutorialMenu012", "TutorialMenu013" };

    /// <summary>
    /// 初期化済みか
    /// </summary>
    public bool isInitialize {
        // Set at the end of InitializeObjects, which Awake runs, so it is true once the entry
        // dictionary and widget references have been looked up.
        get { return m_isInitialize; }
    }
    /// <summary>
    /// 現ページを取得
    /// </summary>
    public Index currentIndex {
        get { return m_currentIndex; }
    }

    /// <summary>
    /// 初期化(Void)
    /// </summary>
    void Awake() {
        // 初期化
        InitializeObjects();
    }
    /// <summary>
    /// 毎フレームアップデート
    /// </summary>
    void Update() {
        // Only the two animation phases need per-frame work; in Step.None nothing runs until
        // Complete starts a phase.
        switch (m_step) {
            // 完了アニメーション
            case Step.CompleteAnimation:
                // Waits for the current entry's completion animation, then moves on to the open
                // phase through TutorialOpen.
                UpdateComplete();
                break;
            // 開始アニメーション
            case Step.OpenAnimation:
                UpdateOpen();
                break;
        }
    }
    /// <summary>
    /// オブジェクト初期化
    /// </summary>
    void InitializeObjects() {
        // Widget参照長さの取得
        Utility.ComponentNullCheck<CommonOpenClose>(gameObject, out m_openClose);
        // Widget参照
        Utility.FindChildAndComponentNullCheck<GarbezaUIText>(gameObject, TitleLabelPath,      out m_titleLabel);
        Utility.FindChildAndComponentNullCheck<GarbezaUIText>(gameObject, TextLabelPath,       out m_textLabel);
        Utility.FindChildNullCheck(transform, CloseButtonBasePath,                          out m_closeButtonBase);
        Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, CloseButtonPath,   out m_closeButton);
        Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, RightButtonPath,   out m_rightButton);
        Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, LeftButtonPath,    out m_leftButton);
        Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, LeftButton2Path,   out m_leftButton2);

        // Read from this same object and used by Complete to shake the UI camera while an entry's
        // completion plays.
        Utility.ComponentNullCheck<UICameraShakeController>(gameObject, out m_cameraShakeController);
        
        // リストを作成
        m_contents = new Dictionary<Index, TutorialMenuContent>();
        // Keys 1 to 4 match Index First to Forth, so the dictionary never holds NoSelect or End. A
        // missing button leaves its key absent, and later lookups go through ContainsKey checks.
        for(int i = 1; i <= 4; i++) {
            // リストのボタンをパスから作成する
            GarbezaUIButton l_button;
            // The pattern is filled with the loop counter, e.g. i = 3 gives ListAll/List3Button;
            // the returned bool decides whether an entry is added for that key.
            if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, string.Format(ListButtonPathPattern, i), out l_button)) {
                continue;
            }
            // ボタン配下にあるリパーツの解析を行う
            m_contents.Add((Index)i, Utility.SetComponent<TutorialMenuContent>(l_button.gameObject));
        }
        // 初期化済み
        m_isInitialize = true;
    }
    /// <summary>
    /// 状態を初期化
    /// </summary>
    /// <param name="a_progress">現進行状況</param>
    public void InitializeState(Tutorial.Progress a_progress) {
        // The After value of one stage and the Before value of the next share that stage's Index
        // without selection. The stage itself passes true, so its entry opens with the open and
        // select animations playing. Progress values not listed here leave the menu unchanged.
        switch (a_progress) {
            case Tutorial.Progress.NameDone:
            case  Tutorial.Progress.BattleBasicBefore:
                // NoSelect is 0 and every entry key is 1 to 4, so every entry takes the locked
                // SetClose look and the labels use the first ID of each array.
                InitializeTutorialState(Index.NoSelect);
                break;
            // 基本操作
            case Tutorial.Progress.BattleBasic:
                InitializeTutorialState(Index.First, true);
                break;
            case Tutorial.Progress.BattleBasicAfter:
            case Tutorial.Progress.BattleHeartMachineBefore:
                InitializeTutorialState(Index.First);
                break;
            // ハートマシン
            case Tutorial.Progress.BattleHeartMachine:
                InitializeTutorialState(Index.Second, true);
                break;
            case Tutorial.Progress.BattleHeartMachineAfter:
            case Tutorial.Progress.BattleMultipleOperationBefore:
                InitializeTutorialState(Index.Second);
                break;
            // 複数行動
            case Tutorial.Progress.BattleMultipleOperation:
                InitializeTutorialState(Index.Third, true);
                break;
            case Tutorial.Progress.BattleMultipleOperationAfter:
            case Tutorial.Progress.BattleUnitAndSkillsBefore:
                InitializeTutorialState(Index.Third);
                break;
            // ユニット・スキル
            case Tutorial.Progress.BattleUnitAndSkills:
                InitializeTutorialState(Index.Forth, true);
                break;
            case Tutorial.Progress.BattleUnitAndSkillsAfter:
            case Tutorial.Progress.FirstBattleEnd:
                InitializeTutorialState(Index.Forth);
                break;
            // 常に全解放
            case Tutorial.Progress.End:
                // Only Progress.End switches to the browsing layout; FirstBattleEnd keeps the
                // progression layout with Forth current.
                InitializeMenuState();
                break;
        }
    }
    /// <summary>
    /// メニュー全解放型の初期化
    /// </summary>
    void InitializeMenuState() {
        // 各アイテムのボタンを配置
        foreach (KeyValuePair<Index, TutorialMenuContent> l_pair in m_contents) {
            // 状態を変更
            l_pair.Value.SetUnselected();
            // アクションを登録
            Index l_index = l_pair.Key;
            // The key is copied into a local that the lambda captures, so clicking entry n calls
            // Select with that entry's own Index.
            l_pair.Value.SetButtonAction((GarbezaUIButton a_button) => Select(l_index));
        }
        // 現在の選択idを変更
        m_currentIndex = Index.NoSelect;
        // 開始位置
        transform.localScale = Vector3.zero;

        // 位置を調整
        if (m_closeButtonBase != null) {
            m_closeButtonBase.SetActive(true);
        }

        // 表示内容
        if (m_titleLabel != null) {
            // With NoSelect the labels show the array entries at position 0; Select later changes
            // only the help text, not the title.
            m_titleLabel.SystemID = TitleStringIds[(int)Index.NoSelect];
        }
        if (m_textLabel != null) {
            m_textLabel.SystemID = HelpStringIds[(int)Index.NoSelect];
        }
        
        // ボタン初期化
        if (m_rightButton != null) {
            // Nothing is selected yet, so the right button stays disabled until Select picks an
            // entry.
            m_rightButton.SetEnable(false);
        }

        // 自身を消しておく
        if (m_openClose != null) {
            // The browsing layout starts at zero local scale and is closed through
            // CommonOpenClose. The progression layout instead sets scale one and opens the panel.
            m_openClose.Close();
        }
    }
    /// <summary>
    /// チュートリアル進行型の初期化
    /// </summary>
    /// <param name="a_currentIndex">変更先のidを指定</param>
    /// <param name="a_isSelected">選択状態</param>
    void InitializeTutorialState(Index a_currentIndex, bool a_isSelected = false) {
        // 各アイテムのボタンを配置
        foreach (KeyValuePair<Index, TutorialMenuContent> l_pair in m_contents) {
            // 後
            if (l_pair.Key > a_currentIndex) {
                // 選択不能
                l_pair.Value.SetClose();
            }
            // 前
            else if (l_pair.Key < a_currentIndex) {
                // 達成済み
                l_pair.Value.SetCompleted();
            } else {
                // 開封
                l_pair.Value.SetOpened(a_isSelected);
            }
        }
        // 現在の選択idを変更
        m_currentIndex = a_currentIndex;
        // 開始位置
        transform.localScale = Vector3.one;

        // 位置を調整
        if (m_closeButtonBase != null) {
            // Entries were compared by Index value above, e.g. with a_currentIndex Second, First
            // became completed, Second opened, and Third and Forth locked.
            m_closeButtonBase.SetActive(false);
        }

        // 表示内容
        if (m_titleLabel != null) {
            // The Index value is used directly as the array position, e.g. Second (2) picks the
            // third title and help IDs.
            m_titleLabel.SystemID = TitleStringIds[(int)m_currentIndex];
        }
        if (m_textLabel != null) {
            m_textLabel.SystemID = HelpStringIds[(int)m_currentIndex];
        }
        
        // 見えるようにしておく
        if (m_openClose != null) {
            m_openClose.Open();
        }
    }
    /// <summary>
    /// 移動ボタンのコールバックを設定
    /// </summary>
    /// <param name="a_clickCallback">クリック時のアクション</param>
    /// <param name="a_action">当該イベントが終了した際のアクション</param>
    public void SetRightButtonCallback(Action a_clickCallback, Action<GarbezaUIButton> a_action) {
        if (m_rightButton == null) {
            return;
        }
        // currentIndex is read when the button is clicked, not when this is set, so the flash
        // plays on whichever entry is current at that moment. The caller's action runs before the
        // entry's StartAnimation.
        m_rightButton.ClickCallback = (GarbezaUIButton button) => {
            // 処理を実行
            a_clickCallback();
            // 完了演出
            if (m_contents.ContainsKey(currentIndex)) {
                m_contents[currentIndex].StartAnimation();
            }
        };
        m_rightButton.FinishCallback = a_action; 

    }
    /// <summary>
    /// 戻るボタンのコールバックを設定
    /// </summary>
    /// <param name="a_clickCallback">クリック時のアクション</param>
    /// <param name="a_action">当該イベントが終了した際のアクション</param>
    public void SetLeftButtonCallback(Action a_clickCallback, Action<GarbezaUIButton> a_action) {
        // With no first left button nothing is set, and the second left button's visibility is
        // left as it is.
        if (m_leftButton == null) {
            return;
        }
        m_leftButton.ClickCallback = (GarbezaUIButton button) => {
            // 処理を実行
            a_clickCallback();
        };
        m_leftButton.FinishCallback = a_action; 
        // The two left buttons are shown one at a time: this one is activated and the second, if
        // present, is hidden. SetLeftButton2Callback does the reverse.
        m_leftButton.gameObject.SetActive(true);

        if (m_leftButton2 == null) {
            return;
        }
        m_leftButton2.gameObject.SetActive(false);
    }
    /// <summary>
    /// 戻るボタン2のコールバックを設定
    /// </summary>
    /// <param name="a_clickCallback">クリック時のアクション</param>
    /// <param name="a_action">当該イベントが終了した際のアクション</param>
    public void SetLeftButton2Callback(Action a_clickCallback, Action<GarbezaUIButton> a_action) {
        if (m_leftButton2 == null) {
            return;
        }
        m_leftButton2.ClickCallback = (GarbezaUIButton button) => {
            // 処理を実行
            a_clickCallback();
        };
        m_leftButton2.FinishCallback = a_action;
        m_leftButton2.gameObject.SetActive(true);

        if (m_leftButton == null) {
            return;
        }
        m_leftButton.gameObject.SetActive(false);
    }
    /// <summary>
    /// 閉じるボタンのコールバックを設定
    /// </summary>
    /// <param name="a_action">当該イベントが終了した際のアクション</param>
    public void SetCloseButtonCallback(Action<GarbezaUIButton> a_action) {
        if (m_closeButton == null) {
            return;
        }
        m_closeButton.FinishCallback = a_action;
    }
    /// <summary>
    /// 安定しているか
    /// </summary>
    /// <returns>安定か</returns>
    public bool IsStable() {
        // True only when no phase is running, the popup reports Open, and the current entry, if
        // one exists, is itself stable. With NoSelect or End there is no entry, so only the first
        // two conditions count.
        return m_step == Step.None && m_openClose.NowPopupState == CommonOpenClose.PopupState.Open &&
            (!m_contents.ContainsKey(m_currentIndex) || m_contents[m_currentIndex].IsStable());
    }
    /// <summary>
    /// 行動完了通知
    /// </summary>
    public void Complete() {
        // With a current entry the completion phase starts, and Update calls TutorialOpen once the
        // entry settles. With no entry, e.g. NoSelect, TutorialOpen runs at once, so NoSelect
        // advances straight to First's open animation.
        if (m_contents.ContainsKey(m_currentIndex)) {
            // 完了アニメーション中
            m_step = Step.CompleteAnimation;
            // パーツに演出を指示
            m_contents[m_currentIndex].Complete();
            // 画面を揺らす
            m_cameraShakeController.WaitShakeUICamera();
        } else {
            TutorialOpen();
        }
    }
    /// <summary>
    /// チュートリアル進行演出
    /// </summary>
    void TutorialOpen() {
        // 画面上のコマを1つ下げる
        m_currentIndex = m_currentIndex + 1;
        // From Forth (4) the index becomes End (5), which has no entry. The sequence then ends
        // here with m_step None and the labels untouched.
        if (!m_contents.ContainsKey(m_currentIndex)) {
            // 無演出で終了する
            m_step = Step.None;
            return;
        }
        // 開始アニメーション中
        m_step = Step.OpenAnimation;
        // 該当パーツに演出を指示
        m_contents[m_currentIndex].Open();
        // 上部タイトル更新
        if (m_titleLabel != null) {
            // Labels are only updated for an Index that has an entry, which keeps the position
            // within the five-entry arrays.
            m_titleLabel.SystemID = TitleStringIds[(int)m_currentIndex];
        }
        // 内容更新
        if (m_textLabel != null) {
            m_textLabel.SystemID = HelpStringIds[(int)m_currentIndex];
        }
    }
    /// <summary>
    /// 現ページのアニメーションを初期表示状態に再設定
    /// </summary>
    public void TutorialSelect() {
        // 状態を戻しておく
        m_step = Step.None;

        // パーツがない場合は終了
        if (!m_contents.ContainsKey(m_currentIndex)) {
            // With no entry only the m_step reset above takes effect; otherwise the entry's
            // DefaultOpen shows its open and select animations with the lock hidden.
            return;
        }

        // 初期表示コマを演出付きで開始
        m_contents[m_currentIndex].DefaultOpen();
    }
    /// <summary>
    /// 完了アニメーション中
    /// </summary>
    void UpdateComplete() {
        // Compしてから開始する場合がある
        if (!m_contents.ContainsKey(m_currentIndex)) {
            // If the current Index has no entry while this phase runs, there is nothing to wait
            // for and the open phase starts at once.
            TutorialOpen();
            return;
        }
        // 演出終了しているか
        if (!m_contents[m_currentIndex].IsStable()) {
            // The entry reports unstable while in Completing, so this returns each frame until its
            // complete animation stops playing.
            return;
        }
        // 演出情報を含ませなおしておく
        TutorialOpen();
    }
    /// <summary>
    /// 開始アニメーション中
    /// </summary>
    void UpdateOpen() {
        if (!m_contents.ContainsKey(m_currentIndex)) {
            // 無演出で終了する
            m_step = Step.None;
            return;
        }
        // 演出終了しているか
        if (!m_contents[m_currentIndex].IsStable()) {
            // The entry stays unstable through its lock fade (OpeningOut) and its open animation
            // (Opening), so this phase lasts until both finish.
            return;
        }
        // 演出終了
        m_step = Step.None;
    }
    /// <summary>
    /// 選択
    /// </summary>
    void Select(Index a_selectIndex) {
        // 選択済みであれば無効
        if (m_currentIndex == a_selectIndex) {
            return;
        }
        // 選択idの変更
        m_currentIndex = a_selectIndex;

        // 選択演出の移行
        foreach (KeyValuePair<Index, TutorialMenuContent> l_pair in m_contents) {
            if (l_pair.Key == a_selectIndex) {
                l_pair.Value.Select();
            } else {
                l_pair.Value.Unselect();
            }
        }

        // 内容更新
        if (m_textLabel != null) {
            // Only the help text follows the selection; the title keeps the value set at
            // initialization.
            m_textLabel.SystemID = HelpStringIds[(int)m_currentIndex];
        }

        // ボタンの状態更新
        if (m_rightButton != null) {
            // Select is only reached from entry buttons whose keys are First to Forth, so any
            // click enables the right button here.
            m_rightButton.SetEnable(m_currentIndex != Index.NoSelect);
        }
    }
    /// <summary>
    /// 開く
    /// </summary>
    public void Open() {
        // 開閉情報がなければ見えるようにしておく
        if (m_openClose == null) {
            // Without a CommonOpenClose the panel is only moved, to local position (1, 1, 1) here
            // and to zero in Close, with its scale left as set.
            transform.localPosition = Vector3.one;
            return;
        }
        // 開く
        m_openClose.Open();
    }
    /// <summary>
    /// 閉じる
    /// </summary>
    public void Close() {
        // 開閉情報がなければ見えないようにしておく
        if (m_openClose == null) {
            transform.localPosition = Vector3.zero;
            return;
        }
        // 閉じる
        m_openClose.Close();
    }
}
