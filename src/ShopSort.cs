/*
 * Adds fade animations and order and category syncing to a sort menu built on SortMenuBaseUI.
 * Awake finds the order button and either a detail or an easy toggle button. It then gives every
 * child sprite and text a TweenAlpha whose settings are copied from the one on this object. FadeIn
 * plays all of these tweens in reverse and FadeOut plays them forward, with m_fadeState tracking
 * progress. The Update methods copy the on-screen choices into StaticGameVarbs, and the Show
 * methods push the stored choices back onto the buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopSort : SortMenuBaseUI {

    // 状態
    protected enum FadeState
    {
        /// <summary>
        /// As the first member, FadeIn is also the default of m_fadeState, so a fresh menu counts
        /// as faded in and its first FadeIn call only runs the callback.
        /// </summary>
        FadeIn,
        FadeInAnimation,
        FadeOut,
        FadeOutAnimation,
        NumOfState
    }

    /*************************************************
    * メンバ
    **************************************************/

    /// <summary>
    /// 状態
    /// </summary>
    private FadeState m_fadeState;
    
    /// <summary>
    /// 昇降順ボタン
    /// </summary>
    private GarbezaUIButton m_orderButton;

    /// <summary>
    /// 簡易表示切り替えボタン
    /// </summary>
    private GarbezaUIButton m_switchDetailEasyButton;

    /// <summary>
    /// 全体のアルファ操作処理
    /// </summary>
    private TweenAlpha m_tweenAlphaBase;
    /// <summary>
    /// その子の操作処理のリスト
    /// </summary>
    private List<TweenAlpha> m_tweenAlphaList = new List<TweenAlpha>();


    /// <summary>
    /// フェードイン中かどうか
    /// </summary>
    public bool IsFadeIn
    {
        get
        {
            return (m_fadeState == FadeState.FadeIn || m_fadeState == FadeState.FadeInAnimation);
        }
    }
    /// <summary>
    /// フェードアウト中かどうか
    /// </summary>
    public bool IsFadeOut
    {
        get
        {
            return (m_fadeState == FadeState.FadeOut || m_fadeState == FadeState.FadeOutAnimation);
        }
    }

    public GarbezaUIButton SwitchDetailEasyButton
    {
        get
        {
            return m_switchDetailEasyButton;
        }
    }
    
    /// <summary>
    /// Init from the base class runs first. Any failed lookup below returns early and leaves
    /// m_isCanInitialize false, which makes FadeIn and FadeOut log an error and do nothing.
    /// </summary>
    void Awake()
    {
        Init();

        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "OrderButton", out m_orderButton))
        {
            return;
        }
        // Input is switched off while the order button animates and back on when it finishes, at
        // which point its label flips between the ascending and descending text ids;
        // UpdateListOrder reads that label later.
        m_orderButton.ClickCallback = delegate(GarbezaUIButton button)
        {
            ScreenManager.SetEventReceiver(false);
        };
        m_orderButton.FinishCallback = delegate(GarbezaUIButton button)
        {
            if (button.SystemID == AscendingOrderSystemTextID)
            {
                button.SystemID = DescendingOrderSystemTextID;
            }
            else
            {
                button.SystemID = AscendingOrderSystemTextID;
            }

            ScreenManager.SetEventReceiver(true);
        };
        
        
        // DetailButton is tried before EasyButton, and whichever is found sets m_SortType and
        // becomes m_switchDetailEasyButton; if neither exists the type is None and setup stops.
        Transform target = transform.FindChild( "DetailButton" );
        
        if( target != null )
        {
            m_SortType = SortMenuType.Detail;
        }else{
            target = transform.FindChild("EasyButton");
            
            if( target != null )
            {
                m_SortType = SortMenuType.EasyDetail;
            }else{
                m_SortType = SortMenuType.None;
                Console.LogError("Not Find DetailButton or EasyButton");
                return;
            }
        }
        
        if (!Utility.ComponentNullCheck<GarbezaUIButton>(target.gameObject, out m_switchDetailEasyButton))
        {
            return;
        }

        if (!Utility.ComponentNullCheck<TweenAlpha>(gameObject, out m_tweenAlphaBase))
        {
            return;
        }
        // Sprites and texts anywhere below this object each get a TweenAlpha from
        // Utility.SetComponent; null results are skipped, and the list order decides which tween
        // reports completion.
        UISprite[] uISpriteList = gameObject.GetComponentsInChildren<UISprite>();
        for (int i = 0; i < uISpriteList.Length; i++)
        {
            TweenAlpha tmp = Utility.SetComponent<TweenAlpha>(uISpriteList[i].gameObject);
            if (tmp == null)
            {
                continue;
            }

            m_tweenAlphaList.Add(tmp);
        }
        GarbezaUIText[] garbezaUITextList = gameObject.GetComponentsInChildren<GarbezaUIText>();
        for (int i = 0; i < garbezaUITextList.Length; i++)
        {
            TweenAlpha tmp = Utility.SetComponent<TweenAlpha>(garbezaUITextList[i].gameObject);
            if (tmp == null)
            {
                continue;
            }

            m_tweenAlphaList.Add(tmp);
        }
        // Gives every child tween the base range, curve, duration and delay before the first fade.
        CopyTweenAlphaValueAll();

        m_isCanInitialize = true;
    }
    
    
    /// <summary>
    /// フェードイン
    /// </summary>
    /// <param name="finishCallback">終了時に呼びたい関数 API呼んでる時に使う</param>
    /// <param name="SkipFlag">アニメーションがあるかどうか</param>
    public void FadeIn(bool SkipFlag = false, System.Action finishCallback = null)
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }

        // A repeat call while already fading in or faded in starts nothing and runs the callback
        // at once.
        if (IsFadeIn)
        {
            if (finishCallback != null)
            {
                finishCallback();
            }
            return;
        }

        // Only the first tween's onFinished marks the end; every tween gets the same duration and
        // delay from the base, so it finishes along with the others. EventDelegate.Set replaces
        // the handler left by an earlier fade.
        m_fadeState = FadeState.FadeInAnimation;

        // 終了時にすることを登録する
        EventDelegate.Set(m_tweenAlphaList[0].onFinished, delegate
            {
                Console.Log("FadeIn Finished");
                m_fadeState = FadeState.FadeIn;

                if (finishCallback != null)
                {
                    finishCallback();
                }
            });

        for (int i = 0; i < m_tweenAlphaList.Count; i++)
        {
            // Copying again restores the base duration, so a zero duration set by a skipped fade
            // lasts for that fade only.
            CopyTweenAlphaValue(m_tweenAlphaList[i]);

            if (SkipFlag)
            {
                // スキップするなら時間を0にして一時的にスキップする
                m_tweenAlphaList[i].duration = 0.0f;
            }

            // アニメーション開始
            m_tweenAlphaList[i].PlayReverse();
        }

        // Only fading in plays a sound; FadeOut plays none.
        PlaySe("Play_se_0006");
    }

    /// <summary>
    /// フェードアウト
    /// </summary>
    /// <param name="finishCallback">終了時に呼びたい関数 API呼んでる時に使う</param>
    /// <param name="SkipFlag">アニメーションがあるかどうか</param>
    public void FadeOut(bool SkipFlag = false, System.Action finishCallback = null)
    {
        if (!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }

        // Mirrors FadeIn, but plays the tweens forward, from the base tween's from value to its to
        // value.
        if (IsFadeOut)
        {
            if (finishCallback != null)
            {
                finishCallback();
            }
            return;
        }

        m_fadeState = FadeState.FadeOutAnimation;

        // 終了時にすることを登録する
        EventDelegate.Set(m_tweenAlphaList[0].onFinished, delegate
            {
                m_fadeState = FadeState.FadeOut;
                Console.Log("FadeOut Finished");

                if (finishCallback != null)
                {
                    finishCallback();
                }
            });

        for (int i = 0; i < m_tweenAlphaList.Count; i++)
        {
            CopyTweenAlphaValue(m_tweenAlphaList[i]);

            if (SkipFlag)
            {
                // スキップするなら時間を0にして一時的にスキップする
                m_tweenAlphaList[i].duration = 0.0f;
            }

            // アニメーション開始
            m_tweenAlphaList[i].PlayForward();
        }
    }
    
    /// <summary>
    /// 押されている並び替え基準ボタンから並び替え基準のタイプを更新する
    /// </summary>
    public void UpdateSortCategory()
    {
        // The first button showing the selected sprite decides the category; if none is selected,
        // StaticGameVarbs.SoCategory keeps its previous value.
        foreach (KeyValuePair<SortCategory, GarbezaUIButton> pair in SortBtnDict)
        {
            //# 選択中
            if (pair.Value.SpriteName == BUTTON_YES_NAME)
            {
                StaticGameVarbs.SoCategory = SortMenuBaseUI.NameToSortType(pair.Value.name);
                break;
            }
        }
    }
    /// <summary>
    /// 並び替え基準に対応するボタンの状態を更新する
    /// </summary>
    public void ShowSortCategory()
    {
        // Records whether any button matched the stored category, so SaleStartDate can be marked
        // selected when none did.
        bool isFound = false;
        foreach (KeyValuePair<SortCategory, GarbezaUIButton> pair in SortBtnDict)
        {
            //# プレイヤーの並び替え基準と同じ
            if (SortMenuBaseUI.NameToSortType(pair.Value.name) == StaticGameVarbs.SoCategory)
            {
                pair.Value.SpriteName = BUTTON_YES_NAME;
                isFound = true;
            }
            else
            {
                pair.Value.SpriteName = BUTTON_NO_NAME;
            }
        }

        // キャラクター強化画面用
        // # 出現asc以外で開いた時には一つも選択中にならないのでasc選択中に修正
        if (!isFound)
        {
            SortBtnDict[SortCategory.SaleStartDate].SpriteName = BUTTON_YES_NAME;
        }
    }

    /// <summary>
    /// 選択中の並び切り替えボタンが何かを取得し、並び順に使うstaticメンバに格納する
    /// </summary>
    public void UpdateListOrder()
    {
        // Reads the label set by the order button's finish callback: the ascending text id means
        // Ascend, and any other id means Descend.
        if (m_orderButton.SystemID == AscendingOrderSystemTextID)
        {
            StaticGameVarbs.ListOrderType = ListOrder.Ascend;
        }
        else
        {
            StaticGameVarbs.ListOrderType = ListOrder.Descend;
        }
    }
    /// <summary>
    /// 昇降順ボタンの状態を選んでいる方向に変更する
    /// </summary>
    public void ShowListOrder()
    {
        if (StaticGameVarbs.ListOrderType == ListOrder.Ascend)
        {
            m_orderButton.SystemID = AscendingOrderSystemTextID;
        }
        else
        {
            m_orderButton.SystemID = DescendingOrderSystemTextID;
        }
    }

    /// <summary>
    /// 全体のアルファ設定を全ての子にコピー
    /// </summary>
    private void CopyTweenAlphaValueAll()
    {
        foreach (TweenAlpha target in m_tweenAlphaList)
        {
            CopyTweenAlphaValue(target);
        }
    }

    /// <summary>
    /// 全体のアルファ設定を他のオブジェクトにコピー
    /// </summary>
    /// <param name="tweenAlpha"></param>
    private void CopyTweenAlphaValue(TweenAlpha tweenAlpha)
    {
        // Copies every setting the fade depends on, so a change to the base TweenAlpha on this
        // object changes every child's fade.
        tweenAlpha.from = m_tweenAlphaBase.from;
        tweenAlpha.to = m_tweenAlphaBase.to;
        tweenAlpha.animationCurve = m_tweenAlphaBase.animationCurve;
        tweenAlpha.duration = m_tweenAlphaBase.duration;
        tweenAlpha.delay = m_tweenAlphaBase.delay;
        tweenAlpha.tweenGroup = m_tweenAlphaBase.tweenGroup;
        tweenAlpha.ignoreTimeScale = m_tweenAlphaBase.ignoreTimeScale;
    }
}
