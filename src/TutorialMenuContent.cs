/*
 * Controls one entry of the tutorial menu list: a lock overlay of several sprites and a text
 * sharing one alpha, four sprite animations under the base button, and a Step value recording the
 * entry's look or transition. The Set methods snap straight to a settled look. Open, DefaultOpen,
 * Complete, Select and StartAnimation instead start a transition that Update advances frame by
 * frame until a settled Step is reached. IsStable returns false during those transitions, and
 * TutorialMenu polls it before moving on.
 */
using UnityEngine;
using System;

/// <summary>
/// チュートリアルメニューのリストパーツを管理するクラス
/// </summary>
public class TutorialMenuContent : MonoBehaviour {
    /// <summary>
    /// ステップ
    /// </summary>
    enum Step {
        /// <summary>
        /// 閉じている
        /// </summary>
        Close = 0,
        /// <summary>
        /// ロック演出中
        /// </summary>
        OpeningOut,
        /// <summary>
        /// 開封演出中
        /// </summary>
        Opening,
        /// <summary>
        /// 開けるようになっている
        /// </summary>
        Opened,
        /// <summary>
        /// 完了演出中
        /// </summary>
        Completing,
        /// <summary>
        /// 完了している
        /// </summary>
        Completed,
        /// <summary>
        /// 未選択
        /// </summary>
        Unselected,
        /// <summary>
        /// 選択中
        /// </summary>
        Selecting,
        /// <summary>
        /// 選択して開放をのちに終了させる
        /// </summary>
        Selected,
        /// <summary>
        /// 終了演出
        /// </summary>
        Start,
        /// <summary>
        /// 終了までさせる
        /// </summary>
        Started
    }
    /// <summary>
    /// ロック用オブジェクトパス
    /// </summary>
    private const string LockPath = "LockAll";
    /// <summary>
    /// 完了用アニメーション
    /// </summary>
    private const string CompleteAnimationPath = "CompleteAnimation";
    /// <summary>
    /// 開封用アニメーション
    /// </summary>
    private const string OpenAnimationPath = "OpenAnimation1";
    /// <summary>
    /// 終了用フラッシュアニメーション
    /// </summary>
    private const string FlashAnimationPath = "FlashAnimation";
    /// <summary>
    /// 選択中用アニメーション
    /// </summary>
    private const string SelectAnimationPath = "Root/SelectAnimation";
    /// <summary>
    /// ロック用オブジェクト番号パス
    /// </summary>
    private const string LockNumberPath = "LockAll/Number";
    /// <summary>
    /// ロック用オブジェクトヘッダーパス
    /// </summary>
    private const string LockHeaderPath = "LockAll/Header";
    /// <summary>
    /// ロック用オブジェクトアイコンパス
    /// </summary>
    private const string LockIconPath = "LockAll/Icon";
    /// <summary>
    /// ロック用オブジェクト説明パス
    /// </summary>
    private const string LockTextPath = "LockAll/Text";
    /// <summary>
    /// ロック用オブジェクトベースパス
    /// </summary>
    private const string LockBasePath = "LockAll/Base";

    // Widget参照================================================================
    /// <summary>
    /// ベースボタン
    /// </summary>
    private GarbezaUIButton m_base;
    /// <summary>
    /// 終了を隠すオブジェクト
    /// </summary>
    private GameObject m_lock;
    /// <summary>
    /// 完了アニメーション
    /// </summary>
    private GarbezaSsSpritePlayer m_completeAnimation;
    /// <summary>
    /// 開封アニメーション
    /// </summary>
    private GarbezaSsSpritePlayer m_openAnimation;
    /// <summary>
    /// 終了用フラッシュ演出
    /// </summary>
    private GarbezaSsSpritePlayer m_flashAnimation;
    /// <summary>
    /// 選択アニメーション
    /// </summary>
    private GarbezaSsSpritePlayer m_selectAnimation;
    /// <summary>
    /// ロック中番号
    /// </summary>
    private UISprite m_lockNumber;
    /// <summary>
    /// ロック中ヘッダー
    /// </summary>
    private UISprite m_lockHeader;
    /// <summary>
    /// ロック中アイコン
    /// </summary>
    private UISprite m_lockIcon;
    /// <summary>
    /// ロック中説明内容
    /// </summary>
    private GarbezaUIText m_lockText;
    /// <summary>
    /// ロック中ベース画像
    /// </summary>
    private UISprite m_lockBase;
    // ==========================================================================
    /// <summary>
    /// ロック透過度
    /// </summary>
    private float m_lockAlpha = 1f;
    /// <summary>
    /// ステップ情報
    /// </summary>
    private Step m_step;

    /// <summary>
    /// Fetched from Toolbox on first use and cached; only the lock fade in UpdateOpeningOut reads
    /// it.
    /// </summary>
    private TimeManager m_timeManager;
    private TimeManager timeManager {
        get {
            if(m_timeManager == null) {
                m_timeManager = Toolbox.Get<TimeManager>();
            }
            return m_timeManager;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake() {
        // The base button is taken from this same object, and every later lookup starts from it,
        // so the lock and animation paths are relative to the button.
        Utility.ComponentNullCheck(gameObject, out m_base);
        Utility.FindChildNullCheck(m_base.transform, LockPath, out m_lock);
        // The Show and Hide helpers return early for any animation reference that is null.
        Utility.FindChildAndComponentNullCheck(m_base.gameObject, CompleteAnimationPath, out m_completeAnimation);
        Utility.FindChildAndComponentNullCheck(m_base.gameObject, OpenAnimationPath, out m_openAnimation);
        Utility.FindChildAndComponentNullCheck(m_base.gameObject, FlashAnimationPath, out m_flashAnimation);
        Utility.FindChildAndComponentNullCheck(m_base.gameObject, SelectAnimationPath, out m_selectAnimation);
        // The lock parts are held one by one so that UpdateLockAlpha can give the same alpha to
        // each part that exists.
        Utility.FindChildAndComponentNullCheck(m_base.gameObject, LockNumberPath, out m_lockNumber);
        Utility.FindChildAndComponentNullCheck(m_base.gameObject, LockHeaderPath, out m_lockHeader);
        Utility.FindChildAndComponentNullCheck(m_base.gameObject, LockIconPath, out m_lockIcon);
        Utility.FindChildAndComponentNullCheck(m_base.gameObject, LockTextPath, out m_lockText);
        Utility.FindChildAndComponentNullCheck(m_base.gameObject, LockBasePath, out m_lockBase);
    }
    /// <summary>
    /// 毎フレームアップデート
    /// </summary>
    void Update() {
        // Only the five transition steps are advanced here; the settled steps need no per-frame
        // work.
        switch (m_step) {
            // ロック解除
            case Step.OpeningOut:
                UpdateOpeningOut();
                break;
            // 開封
            case Step.Opening:
                UpdateOpening();
                break;
            // 完了
            case Step.Completing:
                UpdateCompleting();
                break;
            // 選択中
            case Step.Selecting:
                // Selecting is advanced on the next frame after Select, moving straight to
                // Selected without waiting for an animation.
                UpdateSelecting();
                break;
            // 終了を開始
            case Step.Start:
                UpdateStart();
                break;
        }
    }

    /// <summary>
    /// 保留情報へ
    /// </summary>
    public void SetClose() {
        // 閉じている
        m_step = Step.Close;
        // 全演出を止める
        HideCompleteAnimation();
        // This is the locked look: all four animations are stopped and hidden, and the lock
        // overlay stays active at full alpha.
        HideOpenAnimation();
        HideFlashAnimation();
        HideSelectAnimation();
        // 透過情報を設定しておく
        SetLockAlpha(1f);
        // ロックを隠さない
        m_lock.SetActive(true);
    }
    /// <summary>
    /// 完了後情報へ
    /// </summary>
    public void SetCompleted() {
        // 完了している
        m_step = Step.Completed;
        // 完了演出以外を止める
        ShowCompleteAnimation(false);
        // The complete animation is shown already on its last frame instead of played, and the
        // lock stays active but at alpha 0.
        HideOpenAnimation();
        HideFlashAnimation();
        HideSelectAnimation();
        // 透過情報を設定しておく
        SetLockAlpha(0f);
        // ロックを隠さない
        m_lock.SetActive(true);
    }
    /// <summary>
    /// 未選択
    /// </summary>
    public void SetUnselected() {
        // 未選択
        m_step = Step.Unselected;
        // 全演出を止める
        HideCompleteAnimation();
        // Unlike the other Set methods, this deactivates the lock overlay object as well as making
        // it transparent.
        HideOpenAnimation();
        HideFlashAnimation();
        HideSelectAnimation();
        // 透過情報を設定しておく
        SetLockAlpha(0f);
        // ロックを隠す
        m_lock.SetActive(false);
    }
    /// <summary>
    /// 明けた後
    /// </summary>
    public void SetOpened(bool a_isSelected = false) {
        // 開けるようになっている
        m_step = Step.Opened;
        // 全演出を止める
        HideCompleteAnimation();
        HideFlashAnimation();
        // With true, the open animation and the select animation's In play; TutorialMenu passes
        // true only for the stage in progress. The step is Opened either way, and Opened is a
        // settled step, so nothing waits for these animations.
        if (a_isSelected) {
            ShowOpenAnimation();
            ShowSelectAnimation();
        } else {
            HideOpenAnimation();
            HideSelectAnimation();
        }

        // 透過情報を設定しておく
        SetLockAlpha(0f);
        // ロックを隠さない
        m_lock.SetActive(true);
    }
    /// <summary>
    /// ベースボタンのアクションを登録
    /// </summary>
    public void SetButtonAction(Action<GarbezaUIButton> a_action) {
        // Replaces any earlier click action on the base button; in TutorialMenu this is set only
        // in the browsing layout.
        m_base.ClickCallback = a_action;
    }
    /// <summary>
    /// 完了アニメーションを非表示にする
    /// </summary>
    void HideCompleteAnimation() {
        // All four Hide helpers share this shape: return when the reference is null, otherwise
        // stop playback and deactivate the object.
        if (m_completeAnimation == null) {
            return;
        }
        m_completeAnimation.Stop();
        m_completeAnimation.gameObject.SetActive(false);
    }
    /// <summary>
    /// 開封アニメーションを非表示にする
    /// </summary>
    void HideOpenAnimation() {
        if (m_openAnimation == null) {
            return;
        }
        m_openAnimation.Stop();
        m_openAnimation.gameObject.SetActive(false);
    }
    /// <summary>
    /// 終了用フラッシュアニメーションを非表示にする
    /// </summary>
    void HideFlashAnimation() {
        if (m_flashAnimation == null) {
            return;
        }
        m_flashAnimation.Stop();
        m_flashAnimation.gameObject.SetActive(false);
    }
    /// <summary>
    /// 選択アニメーションを非表示にする
    /// </summary>
    void HideSelectAnimation() {
        if (m_selectAnimation == null) {
            return;
        }
        m_selectAnimation.Stop();
        m_selectAnimation.gameObject.SetActive(false);
    }
    /// <summary>
    /// 完了アニメーションを表示
    /// </summary>
    void ShowCompleteAnimation(bool a_play = true) {
        if (m_completeAnimation == null) {
            return;
        }
        // 再生
        m_completeAnimation.gameObject.SetActive(true);
        // Play always runs; when a_play is false the player is then moved to its last frame, so
        // SetCompleted shows the finished animation.
        m_completeAnimation.Play();

        // 再生を行わず、最後のフレームにする
        if (!a_play) {
            m_completeAnimation.SetFrame(m_completeAnimation.GetMaxFrame());
        }
    }
    /// <summary>
    /// 開封アニメーションを表示
    /// </summary>
    void ShowOpenAnimation() {
        if (m_openAnimation == null) {
            return;
        }
        // 開封演出
        m_openAnimation.gameObject.SetActive(true);
        m_openAnimation.Play();
    }
    /// <summary>
    /// 終了用フラッシュアニメーション
    /// </summary>
    void ShowFlashAnimation() {
        if (m_flashAnimation == null) {
            return;
        }
        // 選択演出
        m_flashAnimation.gameObject.SetActive(true);
        m_flashAnimation.Play();
    }
    /// <summary>
    /// 選択アニメーションを表示
    /// </summary>
    void ShowSelectAnimation(bool a_loop = false) {
        if (m_selectAnimation == null) {
            return;
        }
        m_selectAnimation.gameObject.SetActive(true);
        // Every call in this class passes no argument, so In is used rather than Loop.
        if (a_loop) {
            // ループ開始
            m_selectAnimation.Loop();
        } else {
            // 出現
            m_selectAnimation.In();
        }
    }
    /// <summary>
    /// 開く
    /// </summary>
    public void Open() {
        // Starts the unlock: the lock is made fully opaque, and UpdateOpeningOut fades it out
        // before the open animation plays.
        m_step = Step.OpeningOut;
        HideOpenAnimation();
        HideSelectAnimation();
        SetLockAlpha(1f);
    }
    /// <summary>
    /// デフォルトの開く
    /// </summary>
    public void DefaultOpen() {
        // Skips the lock fade and starts directly at Opening, so IsStable turns true once the open
        // animation stops.
        m_step = Step.Opening;
        SetLockAlpha(0f);
        ShowOpenAnimation();
        ShowSelectAnimation();
    }
    /// <summary>
    /// 完了演出
    /// </summary>
    public void Complete() {
        // Completing lasts until the complete animation stops playing; the lock is hidden at once
        // and a sound effect is played by its ID.
        m_step = Step.Completing;
        ShowCompleteAnimation();
        SetLockAlpha(0f);
        Toolbox.Get<SoundManager>().PlaySe("Play_se_0009");
    }
    /// <summary>
    /// 選択
    /// </summary>
    public void Select() {
        // The open and select animations play, but the step settles to Selected on the next frame
        // rather than when they finish.
        m_step = Step.Selecting;
        ShowOpenAnimation();
        ShowSelectAnimation();
        SetLockAlpha(0f);
    }
    /// <summary>
    /// 選択解除
    /// </summary>
    public void Unselect() {
        // Unselected is a settled step, so IsStable stays true after this.
        m_step = Step.Unselected;
        HideOpenAnimation();
        HideSelectAnimation();
    }
    /// <summary>
    /// 終了演出
    /// </summary>
    public void StartAnimation() {
        // Reached from the menu's right-button click: the open and select animations give way to
        // the flash, and Start lasts until the flash stops playing.
        m_step = Step.Start;
        HideOpenAnimation();
        HideSelectAnimation();
        ShowFlashAnimation();
        SetLockAlpha(0f);
    }
    /// <summary>
    /// 解放アニメーション中
    /// </summary>
    void UpdateOpeningOut() {
        // ロック部分をフェードアウトさせる
        m_lockAlpha -= timeManager.Dt();
        // Alpha falls by one per unit of Dt. With Dt 0.25 each frame it goes 0.75, 0.5, 0.25, 0,
        // and on that fourth frame it is clamped to 0 and the open phase begins. The drawn alpha
        // still ends at exactly 0.
        if (m_lockAlpha <= 0f) {
            // ロックを解放しておく
            m_lockAlpha = 0f;
            // 開封演出を開始
            m_step = Step.Opening;
            // 開封演出を開始
            ShowOpenAnimation();
            // The open and select animations and a sound effect start only once the lock has fully
            // faded.
            ShowSelectAnimation();

            // SE再生
            Toolbox.Get<SoundManager>().PlaySe("Play_se_0012");
        }
        // 演出を行う
        UpdateLockAlpha(m_lockAlpha);
    }
    /// <summary>
    /// 開封アニメーション中
    /// </summary>
    void UpdateOpening() {
        // 演出が残っていればstay
        if (m_openAnimation != null && m_openAnimation.IsPlaying) {
            // A null open animation counts as finished, so the step moves to Opened on the first
            // update.
            return;
        }
        // 演出を消しておく
        HideOpenAnimation();
        // 段階を終了させる
        m_step = Step.Opened;
    }
    /// <summary>
    /// 完了アニメーション中
    /// </summary>
    void UpdateCompleting() {
        // 演出が残っていればstay
        if (m_completeAnimation != null && m_completeAnimation.IsPlaying) {
            // Only the step changes, which makes IsStable true; the complete animation stays
            // visible.
            return;
        }
        // 演出終了段階へ移動
        m_step = Step.Completed;
    }
    /// <summary>
    /// 選択アニメーション中
    /// </summary>
    void UpdateSelecting() {
        // 開放状態へ移行
        m_step = Step.Selected;
    }
    /// <summary>
    /// 終了アニメーション中
    /// </summary>
    void UpdateStart() {
        // Same wait as Completing, but for the flash; Started is a settled step.
        if (m_flashAnimation != null && m_flashAnimation.IsPlaying) {
            return;
        }
        // 演出終了段階へ移動
        m_step = Step.Started;
    }
    /// <summary>
    /// ロックの透過度を指定(即時反映)
    /// </summary>
    /// <param name="a_alpha">透過度</param>
    void SetLockAlpha(float a_alpha) {
        // 反映情報を登録
        m_lockAlpha = a_alpha;
        // 描画に反映させる
        UpdateLockAlpha(m_lockAlpha);
    }
    /// <summary>
    /// ロックの透過度を指定
    /// </summary>
    /// <param name="a_alpha">透過度</param>
    void UpdateLockAlpha(float a_alpha) {
        // 各ロック部分の演出を行う
        if (m_lockNumber != null) {
            // This method only draws. SetLockAlpha also stores the value that the OpeningOut fade
            // continues from. Each lock part that exists gets the same alpha.
            m_lockNumber.alpha = a_alpha;
        }
        if (m_lockHeader != null) {
            m_lockHeader.alpha = a_alpha;
        }
        if (m_lockIcon != null) {
            m_lockIcon.alpha = a_alpha;
        }
        if (m_lockBase != null) {
            m_lockBase.alpha = a_alpha;
        }
        if (m_lockText != null) {
            // The text part takes its alpha through TextAlpha followed by UpdateParam, unlike the
            // sprites' alpha field.
            m_lockText.TextAlpha = a_alpha;
            m_lockText.UpdateParam();
        }

    }
    /// <summary>
    /// 安定しているか
    /// </summary>
    /// <returns>安定か</returns>
    public bool IsStable() {
        // The five transition steps, the same ones Update advances, count as unstable; Close,
        // Opened, Completed, Unselected, Selected and Started are settled.
        switch (m_step) {
        // 解除
        case Step.OpeningOut:
        // 開封
        case Step.Opening:
        // 完了
        case Step.Completing:
        // 選択
        case Step.Selecting:
        // 開始
        case Step.Start:
            return false;
        default:
            return true;
        }
    }
}
