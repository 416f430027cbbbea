using UnityEngine;

/// <summary>
/// 吹き出し
/// </summary>
public class Baloon : MonoBehaviour {
    /// <summary>
    /// 状態
    /// </summary>
    enum State {
        /// <summary>
        /// 閉じろ
        /// </summary>
        Close,
        /// <summary>
        /// 出せ
        /// </summary>
        Open,
        /// <summary>
        /// 飛び出せ
        /// </summary>
        TweenPosition,
        /// <summary>
        /// 待て
        /// </summary>
        Wait,
    }
    /// <summary>
    /// 本体パス
    /// </summary>
    private const string BodyPath = "Baloon";
    /// <summary>
    /// 矢印パス
    /// </summary>
    private const string ArrowPath = "Arrow";
    /// <summary>
    /// 文章パス
    /// </summary>
    private const string LabelPath = "Word";

    /// <summary>
    /// 飛び出し後の待ち時間
    /// </summary>
    [SerializeField]
    private float WaitCount = 2f;
    /// <summary>
    /// 飛び出しにかかるジャンプ数
    /// </summary>
    [SerializeField]
    private int JumpNum = 2;

    /// <summary>
    /// 飛び出しアニメーション
    /// </summary>
    private TweenPosition m_tweenPosition;
    /// <summary>
    /// 拡縮アニメーション
    /// </summary>
    private TweenScale m_tweenScale;
    /// <summary>
    /// 本体
    /// </summary>
    private UISprite m_body;
    /// <summary>
    /// 矢印
    /// </summary>
    private UISprite m_Arrow;
    /// <summary>
    /// 文章
    /// </summary>
    private GarbezaUIText m_label;
    /// <summary>
    /// 飛び出しにかかる経過カウント
    /// </summary>
    private float m_counter;
    /// <summary>
    /// 状態
    /// </summary>
    private State m_state;

    /// <summary>
    /// 初期化
    /// </summary>
    void Start() {
        Utility.ComponentNullCheck(gameObject, out m_tweenPosition);
        Utility.ComponentNullCheck(gameObject, out m_tweenScale);
        Utility.FindChildAndComponentNullCheck(gameObject, BodyPath, out m_body);
        Utility.FindChildAndComponentNullCheck(gameObject, ArrowPath, out m_Arrow);
        Utility.FindChildAndComponentNullCheck(gameObject, LabelPath, out m_label);

        // 経過カウント初期化
        m_counter = 0;
        // 閉じる状態へ
        m_state = State.Close;
    }
    /// <summary>
    /// 毎フレームアップデート
    /// </summary>
    void Update() {
        // 何もせず終了
        if (m_state == State.Close) {
            return;
        }
        // 開いている状態であれば終了
        if (m_state == State.Open) {
            return;
        }

        // 時間計測を行う
        m_counter -= Toolbox.Get<TimeManager>().Dt();
        // The countdown is shared: it covers the bounce time in TweenPosition and the hold time in
        // Wait.
        if (m_counter > 0f) {
            return;
        }

        switch (m_state) {
        // 飛び出しアニメーション
        case State.TweenPosition:
            StartWait();
            break;
        // 待ち時間
        case State.Wait:
            Close();
            break;
        }
    }
    /// <summary>
    /// 開かせる
    /// </summary>
    /// <param name="a_text">文章</param>
    /// <param name="a_color">色</param>
    public void Open(string a_text, Color a_color) {
        m_body.color    = a_color;
        m_Arrow.color   = a_color;
        m_label.SystemID  = a_text;

        // 飛び出しアニメーションをキャンセル
        StopTweenPosition();
        // 開いていない状態であれば開く状態へ
        if (m_state == State.Close) {
            m_state = State.Open;
            m_tweenScale.SetOnFinished(StartTweenPosition);
            m_tweenScale.PlayForward();
        } else if (m_state != State.Open) {
            // 飛び出しアニメーションへ
            StartTweenPosition();
        }
    }
    /// <summary>
    /// 開かせる
    /// </summary>
    /// <param name="a_text">文章</param>
    public void Open(string a_text) {
        Open(a_text, Color.white);
    }
    /// <summary>
    /// 飛び出しアニメーション開始
    /// </summary>
    void StartTweenPosition() {
        // 状態変更
        m_state     = State.TweenPosition;
        // 飛び出しにかかる時間
        m_counter   = m_tweenPosition.duration * 2 * JumpNum;
        // 飛び出しアニメーション
        m_tweenPosition.PlayForward();
    }
    /// <summary>
    /// 待ち時間開始
    /// </summary>
    void StartWait() {
        // 状態変更
        m_state         = State.Wait;
        // 待ち時間のカウント
        m_counter       = WaitCount;
        // 元位置に戻しておく
        StopTweenPosition();
    }
    /// <summary>
    /// 閉じる
    /// </summary>
    void Close() {
        // 状態変更
        m_state     = State.Close;
        // カウント
        m_counter   = 0;
        // 縮小アニメーション終了時に行う
        m_tweenScale.SetOnFinished(End);

        m_tweenScale.PlayReverse();
        // 元位置に戻しておく
        StopTweenPosition();
    }
    /// <summary>
    /// 終了
    /// </summary>
    void End() {
        // 状態変更
        m_state     = State.Close;
    }
    /// <summary>
    /// 飛び出しキャンセル
    /// </summary>
    void StopTweenPosition() {
        // 元位置に戻しておく
        m_tweenPosition.ResetToBeginning();
        // The tween is disabled and the position set by hand, because resetting the tween alone
        // does not move the object back.
        m_tweenPosition.enabled = false;
        transform.localPosition = m_tweenPosition.from;
    }
}
