/*
 * Shows the player's ruby count in the shared UI prefab and lets the buy button open the ruby
 * purchase screen. Awake looks up the child objects and sets m_isCanInitialize only when every
 * lookup succeeds, and each other entry point checks that flag first. In the None state, Update
 * polls StaticGameVarbs.PlayerUserStatus.Ruby and redraws the label when it changes. PlayAnimation
 * moves the state to Play, the last icon tween moves it to PlayFinish, and Update then steps
 * PlayFinish to Wait to None across two frames before running the finish callback. Update does not
 * redraw in the other states, so the animation's running count is not overwritten.
 */
using UnityEngine;

/// <summary>
/// 共通UIプレハブの
/// プレイヤーの持ちルビ情報の表示＆アニメーション＆操作を行うクラス
/// </summary>
public class CommonUserRubyUI : MonoBehaviour
{
    /// <summary>
    /// アニメーション状態
    /// </summary>
    private enum AnimState
    {
        None = 0,
        Play,
        /// <summary>
        /// Play is set by PlayAnimation; PlayFinish is set only by the finish handler of the last
        /// icon pulse.
        /// </summary>
        PlayFinish,
        Wait,   // アニメーション完了後、一瞬アニメ終了処理を受け付けないステート
        
        NumOfState,
    }
    
    /// <summary>
    /// アニメーション中のアイコン拡大率
    /// </summary>
    private const float AnimIconTweenScale = 1.4f;
        
    /// <summary>
    /// アニメーション中のアイコン反映時間
    /// </summary>
    private const float AnimIconTweenDuration = 0.07f;
    
    /// <summary>
    /// アニメーション一度に発生するルビアイコンの最大数(+1が1ルビの上昇なら20で20まで)
    /// </summary>
    private const int MaxAnimIcon = 20;
    
    /// <summary>
    /// ルビのアイコン
    /// </summary>
    private UISprite m_rubyIcon = null;
    
    /// <summary>
    /// ルビの数字
    /// </summary>
    private GarbezaUIText m_rubyText = null;
    
    /// <summary>
    /// ルビ購入ボタン
    /// </summary>
    private GarbezaUIButton m_rubyBuyBtn = null;
    
    /// <summary>
    /// ルビ購入ボタンのプラスアイコン
    /// </summary>
    private UISprite m_plusSprite = null;
    
    /// <summary>
    /// 以前のルビ数値
    /// </summary>
    private int m_prevRuby = 0;
    
    /// <summary>
    /// アニメーションの終了時に呼ぶコールバック
    /// </summary>
    private System.Action m_animFinishCallback = null;
        
    /// <summary>
    /// アニメーション状態
    /// </summary>
    private AnimState m_animState = AnimState.None;

    /// <summary>
    /// 初期化可能かどうか(初期化にはこれがtrueである必要がある)
    /// </summary>
    private bool m_isCanInitialize = false;
    
    /// <summary>
    /// スクリーンマネージャ
    /// </summary>
    private GarbezaScreenManager ScreenManager
    {
        get
        {
            // Fetched from Toolbox on every access, not cached.
            return Toolbox.Get<GarbezaScreenManager>();
        }
    }

    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
        // Each failed lookup returns before m_isCanInitialize is set, so Start, Update,
        // PlayAnimation and SetButtonEnable all do nothing for this instance.
        if (Utility.FindChildAndComponentNullCheck(this.gameObject, "Icon", out m_rubyIcon) == false)
        {
            return;
        }
        if (Utility.FindChildAndComponentNullCheck(this.gameObject, "Num", out m_rubyText) == false)
        {
            return;
        }
        // The plus sprite is searched under the button's own object, so the button lookup must
        // succeed first; the || stops at the first failure.
        if (Utility.FindChildAndComponentNullCheck(this.gameObject, "btn", out m_rubyBuyBtn) == false ||
            Utility.FindChildAndComponentNullCheck(m_rubyBuyBtn.gameObject, "Root/Plus", out m_plusSprite) == false)
        {
            return;
        }

        //ボタンの押下時コールバックの設定
        m_rubyBuyBtn.ClickCallback = (GarbezaUIButton button) =>
        {
            // On press, the screen manager's event receiver is switched off before the purchase
            // screen opens in FinishCallback.
            ScreenManager.SetEventReceiver(false);
        };

        //問い合わせ完了時コールバックの設定
        m_rubyBuyBtn.FinishCallback = (GarbezaUIButton button) =>
        {
            Toolbox.Get<RubyPurchaseManager>().Show(false);
        };
        
        m_isCanInitialize = true;
    }

    /// <summary>
    /// Start
    /// </summary>
    void Start()
    {
        //プレイヤーのルビ情報の反映
        if (m_isCanInitialize == true)
        {
            // Draws the starting value and records it in m_prevRuby, so the first Update does not
            // redraw unless the value has changed.
            UpdateRubyText();
        }
    }

    /// <summary>
    /// Update
    /// </summary>
    void Update()
    {
        //プレイヤーのルビ情報の反映
        if (m_isCanInitialize == true)
        {
            switch (m_animState)
            {
                case AnimState.None://ルビの増減のアニメーション前
                    // Polling happens only in None; during Play the label belongs to the splash
                    // callback.
                    if (IsChangeUserRuby() == true)
                    {
                        UpdateRubyText();
                    }
                    break;
                case AnimState.Play://ルビの増減アニメーション中
                    break;
                case AnimState.PlayFinish://ルビの増減アニメーション終了直後のフレーム
                    {
                        // The first frame after the tween ends only advances the state, so the
                        // callback runs on the following Update.
                        m_animState = AnimState.Wait;
                    }
                    break;
                case AnimState.Wait://ルビの増減アニメーション終了後、1フレーム待った状態
                    {
                        // The state returns to None and the field is cleared before the callback
                        // runs, so the callback can start another PlayAnimation and have its new
                        // callback kept.
                        m_animState = AnimState.None;
                        if (m_animFinishCallback != null)
                        {
                            System.Action callback = m_animFinishCallback;
                            m_animFinishCallback = null;
                            callback();
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// ルビのアニメーションを行う(前提としてルビの数値はサーバーから取得したものを表示中である必要がある)
    /// 演出終了後にfinishCallbackが呼ばれる
    /// </summary>
    /// <param name="beforeRuby">演出前のルビの数値</param>
    /// <param name="addRuby">増加ルビの数値</param>
    /// <param name="startTarget">アニメーションの起点</param>
    /// <param name="finishCallback">アニメーション終了時に呼ぶコールバック</param>
    public void PlayAnimation(int beforeRuby, int addRuby, Transform startTarget, System.Action finishCallback)
    {
        // The guards run in order: not initialized (silent), no start target, an animation already
        // running, or a non-positive amount. Each one returns before any state changes.
        if (m_isCanInitialize == false)
        {
            return;
        }
        
        if (startTarget == null)
        {
            Console.LogError("startTarget null");
            return;
        }

        if (m_animState != AnimState.None)
        {
            Console.LogError("Already PlayAnimation");
            return;
        }

        // Rejecting zero and negative values keeps numOfIcon at least 1 and the per-icon step
        // non-negative.
        if (addRuby <= 0)
        {
            Console.LogErrorFormat("addRuby({0}) <= 0", addRuby);
            return;
        }
        
        // The callback is held here and later run by Update once the state reaches Wait.
        m_animFinishCallback = finishCallback;
        m_animState = AnimState.Play;

        // 親からみたStartTargetトランスフォーム位置
        Vector3 startPos = this.transform.InverseTransformPoint(startTarget.position);
        // スプレッドするZ方向の位置はアイコンのZを基準にする
        startPos.z = m_rubyIcon.transform.localPosition.z;

        // 生成してくるCommonRubyCoinSplashのルートオブジェクト
        GameObject goAnimRoot = GarbezaUIUtility.CreateGameObject("AnimRoot", this.gameObject, (GameObject)null);

        // 演出後に表示するルビ数
        //※StaticGameVarbs.PlayerUserStatus.Rubyをすぐ更新すると演出が終わる前にルビUIが表示されてしまうため、別で持つ
        int afterRuby = Mathf.Clamp((beforeRuby + addRuby), 0, StaticGameVarbs.ServiceStatus.RubyCapacity);

        // アイコン演出中に表示している現在ルビ数
        int nowRuby = beforeRuby;

        // 実際に生成するアイコン数
        int numOfIcon = Mathf.Clamp(addRuby, 1, MaxAnimIcon);

        // Saved so that every pulse can start again from the icon's resting size and the final
        // pulse can restore it.
        Vector3 originScale = m_rubyIcon.transform.localScale;
        CommonRubyCoinSplash splash = CommonRubyCoinSplash.Create(goAnimRoot, "CommonRubyCoinSplash");
        splash.Play(m_rubyIcon,
                    numOfIcon,
                    startPos,
                    (int counter) =>
                    {
                        // The code treats a counter of 0 as the end of the spread. It writes the
                        // exact afterRuby, destroys the splash root, and starts one last pulse
                        // whose finish handler hands control to Update through PlayFinish.
                        if (0 == counter)
                        {
                            // スプレッドがすべて終了したら
                            m_rubyText.Text = string.Format("{0:N0}", afterRuby);   // 最後にもらったルビ数を設定する
                            GameObject.Destroy(goAnimRoot);
                            var twSc = TweenScale.Begin(m_rubyIcon.gameObject, AnimIconTweenDuration, new Vector3(AnimIconTweenScale, AnimIconTweenScale));
                            twSc.SetOnFinished(() =>
                            {
                                // Removes the tween component and resets the scale before the
                                // state change lets Update finish the sequence.
                                GameObject.Destroy(twSc);
                                m_rubyIcon.transform.localScale = originScale;
                                m_animState = AnimState.PlayFinish;
                            });
                        }
                        else
                        {
                            // Each arriving icon resets the scale so the pulse restarts from the
                            // original size, then raises the shown count by one integer step.
                            m_rubyIcon.transform.localScale = originScale;
                            TweenScale.Begin(m_rubyIcon.gameObject, AnimIconTweenDuration, new Vector3(AnimIconTweenScale, AnimIconTweenScale));
                            // The step is addRuby / numOfIcon in integer division: 50 over 20
                            // icons gives 2, so 20 arrivals show beforeRuby + 40 and the final
                            // branch writes the full +50. Mathf.Min keeps the count from passing a
                            // capacity-clamped afterRuby.
                            nowRuby = Mathf.Min(nowRuby + addRuby / numOfIcon, afterRuby);
                            m_rubyText.Text = string.Format("{0:N0}", nowRuby);
                        }
                    });
    }
    
    /// <summary>
    /// ルビ購入ボタンの有効/無効を設定する
    /// </summary>
    /// <param name="isEnable"></param>
    public void SetButtonEnable(bool isEnable)
    {
        if (m_isCanInitialize == false)
        {
            return;
        }
        
        m_rubyBuyBtn.SetEnable(isEnable, true);
        // Tints the plus icon with the button's normal or disabled color so it follows the enabled
        // state.
        m_plusSprite.color = isEnable ? m_rubyBuyBtn.Color : m_rubyBuyBtn.DisableColor;
    }
    
    /// <summary>
    /// プレイヤーのルビが変わっているかどうかを返す
    /// </summary>
    /// <returns></returns>
    private bool IsChangeUserRuby()
    {
        // With no status loaded yet, the method reports no change and the label keeps what it last
        // showed.
        if (StaticGameVarbs.PlayerUserStatus == null)
        {
            return false;
        }
        
        return m_prevRuby == StaticGameVarbs.PlayerUserStatus.Ruby ? false : true;
    }

    /// <summary>
    /// GUIのルビの数字を更新する
    /// </summary>
    private void UpdateRubyText()
    {
        // Missing status is shown as 0. The value is clamped to capacity, so with Ruby 1200 and a
        // capacity of 999 the label reads "999", and m_prevRuby stores the clamped value. {0:N0}
        // adds group separators.
        int ruby = (StaticGameVarbs.PlayerUserStatus != null) ? StaticGameVarbs.PlayerUserStatus.Ruby : 0;
        ruby = Mathf.Clamp(ruby, 0, StaticGameVarbs.ServiceStatus.RubyCapacity);
        m_rubyText.Text = string.Format("{0:N0}", ruby);
        m_prevRuby = ruby;
    }
}
