using UnityEngine;

/// <summary>
/// The chest over one item of the result's item list (on the front anchor, kept at its icon): the
/// chest shows up (at once for a battle drop, when a flying chest lands otherwise), then opens and
/// the item's icon takes its place. Frames are counted at 30 per second of game time.
/// </summary>
public class ResultGetItemEffectUI : MonoBehaviour
{
	//------------------------------
	// 定数
	//------------------------------
	private const string TresurePath = "TresureSprite";
	private const string ShowAnimPath = "ShowAnim";
	private const string OpenAnimPath = "OpenAnim";

	//------------------------------
	// メンバ
	//------------------------------
	private UISprite m_tresure = null;
	private GarbezaSsSpritePlayer m_showAnim = null;
	private GarbezaSsSpritePlayer m_openAnim = null;
	/// <summary>このアイテムのアイコン</summary>
	private BaseIconUI m_icon = null;
	/// <summary>アイコンに変わるまでの残り時間 (秒; 0 以下なら待っていない)</summary>
	private float m_changeCounter = 0f;

	//------------------------------
	// プロパティ
	//------------------------------
	/// <summary>戦闘終了ステート</summary>
	public ResultStateEvaluationDropItem resultState { private get; set; }

	/// <summary>戦闘中のドロップか (宝箱は最初から見えている)</summary>
	public bool isDrop { get; set; }

	//------------------------------
	// メソッド
	//------------------------------
	private void Awake()
	{
		Utility.FindChildAndComponentNullCheck(gameObject, TresurePath, out m_tresure);
		Utility.FindChildAndComponentNullCheck(gameObject, ShowAnimPath, out m_showAnim);
		Utility.FindChildAndComponentNullCheck(gameObject, OpenAnimPath, out m_openAnim);
	}

	private void Update()
	{
		// アイコンの位置に付いていく (グリッドの並び替え後も)
		if (m_icon != null)
		{
			transform.position = m_icon.transform.position;
		}

		if (m_changeCounter <= 0f)
		{
			return;
		}

		m_changeCounter -= (resultState != null && resultState.timeManager != null) ? resultState.timeManager.Dt() : Time.deltaTime;
		if (m_changeCounter <= 0f)
		{
			ShowIcon();
		}
	}

	/// <summary>
	/// 対応するアイコンをセット
	/// </summary>
	public void SetIcon(BaseIconUI a_icon)
	{
		m_icon = a_icon;
		if (m_icon != null)
		{
			transform.position = m_icon.transform.position;
		}
	}

	/// <summary>
	/// 初期化: アイコンは隠し、宝箱はドロップなら見せる
	/// </summary>
	public void Reset()
	{
		m_changeCounter = 0f;
		SetActive(m_showAnim, false);
		SetActive(m_openAnim, false);
		if (m_tresure != null)
		{
			m_tresure.gameObject.SetActive(isDrop);
		}
		if (m_icon != null)
		{
			m_icon.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 宝箱の出現 (a_frame フレームの演出)
	/// </summary>
	public void ShowTresure(float a_frame)
	{
		if (m_tresure != null)
		{
			m_tresure.gameObject.SetActive(true);
		}
		if (m_showAnim != null)
		{
			m_showAnim.gameObject.SetActive(true);
			m_showAnim.Play(false, () => SetActive(m_showAnim, false));
		}
	}

	/// <summary>
	/// 宝箱の出現スキップ
	/// </summary>
	public void SkipShowTresure()
	{
		SetActive(m_showAnim, false);
		if (m_tresure != null)
		{
			m_tresure.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// 宝箱を開ける: 演出を始め、a_frame フレーム後にアイコンに変わる
	/// </summary>
	public void ChangeIcon(float a_frame)
	{
		if (m_openAnim != null)
		{
			m_openAnim.gameObject.SetActive(true);
			m_openAnim.Play(false, () => SetActive(m_openAnim, false));
		}

		m_changeCounter = a_frame / 30f;
		if (m_changeCounter <= 0f)
		{
			ShowIcon();
		}
	}

	/// <summary>
	/// 開ける演出のスキップ: すぐにアイコンに変わる
	/// </summary>
	public void SkipChangeIcon()
	{
		SetActive(m_openAnim, false);
		ShowIcon();
	}

	private void ShowIcon()
	{
		m_changeCounter = 0f;
		if (m_tresure != null)
		{
			m_tresure.gameObject.SetActive(false);
		}
		if (m_icon != null)
		{
			m_icon.gameObject.SetActive(true);
		}
	}

	private static void SetActive(GarbezaSsSpritePlayer a_anim, bool a_active)
	{
		if (a_anim == null)
		{
			return;
		}
		if (!a_active)
		{
			a_anim.Stop();
		}
		a_anim.gameObject.SetActive(a_active);
	}
}
