/*
 * Animates a matching-in-progress label by appending a cycling dot pattern to a text, advancing
 * one mark every MarkInterval seconds while Play has set State. Play resets the counter and shows
 * the label and stop button, and Stop clears State and hides them. SetMatchingText changes the
 * prefix that the next frame picks up.
 */
using UnityEngine;

public class PvPMatchingWaitUI : MonoBehaviour
{
	//マッチング待機に使用する文字の配列
	private static readonly string[] WaitMark = new string[] { "      ", ".     ", ". .   ", ". . . " };

	//描画を切り替える処理間隔
	private const float MarkInterval = 0.2f;

	//待機中に表示するLabel
	private GarbezaUIText m_indicateLabel;

	//カウント
	private int m_counter;
	//経過時間
	private float m_countTimer;

	//マッチング中のテキスト
	private string m_matchingText;

	//初期化に成功したか
	private bool m_isInitialize;

	//停止ボタン
	public GarbezaUIButton StopBtn { get; private set; }

	private GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }

	//ステートマシン
	private System.Action State;

	private void Awake()
	{
		// Awake returns early only when a child exists but lacks the needed component; a missing
		// Text or StopButton child is passed over and initialization still completes.
		GameObject childGo = null;
		GarbezaUIButton stopBtn = null;

		//マッチング中のテキストを取得
		m_matchingText = SystemText.GetText("pvp_matching_0004");

		//コンポーネント取得
		if (Utility.FindChildNullCheck(gameObject.transform, "Text", out childGo) &&	//テキストの取得
				!Utility.ComponentNullCheck<GarbezaUIText>(childGo, out m_indicateLabel))
			return;

		if (Utility.FindChildNullCheck(gameObject.transform, "StopButton", out childGo))	//停止ボタンの取得
		{
			if (!Utility.ComponentNullCheck<GarbezaUIButton>(childGo, out stopBtn))
				return;

			StopBtn = stopBtn;
		}

		//初期化が完了
		m_isInitialize = true;
	}

	private void Update()
	{
		if (!m_isInitialize)
			return;

		//ステートマシン更新
		if (State != null)
			State();
	}

	public void SetEnabled(bool tf)
	{
		m_indicateLabel.enabled = tf;
		StopBtn.enabled = tf;
	}

	/// <summary>
	/// カウンタループ
	/// </summary>
	public void Play()
	{
		if (!m_isInitialize)
			return;

		// Restarting always begins from the first mark.
		m_counter = 0;
		m_countTimer = 0;

		SetEnabled(true);
		State = UpdateIndicateLabel;
	}

	/// <summary>
	/// カウンタストップ
	/// </summary>
	public void Stop()
	{
		State = null;
		SetEnabled(false);
	}

	/// <summary>
	/// マッチング中に表示しているテキストを変更
	/// ※PlayしていてもPlayし直す必要がない
	/// </summary>
	/// <param name="text">マッチング中に表示するテキスト</param>
	public void SetMatchingText(string text)
	{
		m_matchingText = text;
	}

	/// <summary>
	/// カウンタ部分の更新
	/// </summary>
	private void UpdateIndicateLabel()
	{
		m_countTimer += Time.deltaTime;

		//一定間隔ごとに切り替える
		if (m_countTimer > MarkInterval)
		{
			// Reset to zero rather than reduced by the interval, so each switch waits a full
			// interval after the previous one.
			m_countTimer = 0;

			// With four marks the counter runs 0, 1, 2, 3, then wraps to 0.
			m_counter++;

			//リング文字の最大値に到達
			m_counter %= WaitMark.Length;
		}

		//マッチングのテキストを文字列連結して表示
		m_indicateLabel.Text = string.Format("{0} {1}", m_matchingText, WaitMark[m_counter]);
	}
}
