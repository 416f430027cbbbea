/*
 * A message that scrolls right to left across the battle screen. Initialize or InitializeSystemId
 * places it at the right edge, resets its colour to white, sets font size and speed, and hides
 * every icon. Callers then set icons, a colour tween and an exit callback. On the first Update,
 * MoveStart lines the text up with the active icons. Each later Update slides it left and fires
 * the callback once its exit timing is reached. It removes itself through the screen manager once
 * its right edge passes the left edge of the screen.
 */
using UnityEngine;

public class BattleMessage : MonoBehaviour
{

	private const int	FontSizeDefault = 26;
	private const float	SpeedRateDefault = 20f;
	private const float	TweenDurationDefault = 0.5f;

	public enum ExitTiming
	{
		Immediately,
		Enter,
		Half,
		Outside
	}
	private TimeManager	m_timeManager;

	public UISprite[]	m_icons;			// アイコン
	public GarbezaUIText	m_messageText;		// メッセージ(テキスト)

	/// <summary>
	/// Screen pixel width divided by the horizontal resolution rate, giving UI units. With the
	/// object's origin at the screen centre, the edges sit at plus and minus half of this value.
	/// </summary>
	private static float ScreenWidth { get { return GarbezaUIResolution.ScreenSize.x / GarbezaUIResolution.ResolutionRateX; } }


	private bool					m_isStart;			// 移動した
	private float					m_speedRate;		// 減少速度

	private ExitTiming				m_callBackTiming;	// コールバック実行タイミング
	private BattleMessageManager.ExitCallBack	m_callBack;			// 退場コールバック
	private int						m_messageId;		// コールバック引数

	// 時間マネージャ
	private TimeManager timeManager
	{
		// The time manager is fetched from Toolbox on first use and cached.
		get { if (m_timeManager == null) { m_timeManager = Toolbox.Get<TimeManager>(); } return m_timeManager; }
	}

	// テキストの右端位置
	private float rightSide { get { return
				transform.localPosition.x +
				m_messageText.transform.parent.localPosition.x +
				m_messageText.transform.localPosition.x +
				m_messageText.Width; } }

	/// <summary>
	/// Uses the defaults of font size 26 and speed 20. UpdateParam runs last, so it sees both the
	/// new text and the new size.
	/// </summary>
	public void	Initialize(string a_message, float a_y)
	{
		SetMain(a_message, a_y);
		SetColor();
		m_messageText.Size = FontSizeDefault;
		m_speedRate		= SpeedRateDefault;
		m_messageText.UpdateParam(true);
	}

	/// <summary>
	/// Same as Initialize, except the message is also stored as the text's SystemID.
	/// </summary>
	public void	InitializeSystemId(string a_message, float a_y)
	{
		SetMainSystemId(a_message, a_y);
		SetColor();
		m_messageText.Size = FontSizeDefault;
		m_speedRate		= SpeedRateDefault;
		m_messageText.UpdateParam(true);
	}

	public void	Initialize(string a_message, float a_y, int a_size, float a_speedRate)
	{
		SetMain(a_message, a_y);
		SetColor();
		m_messageText.Size = a_size;
		m_speedRate		= a_speedRate;
		m_messageText.UpdateParam(true);
	}

	void	SetMain(string a_message, float a_y)
	{
		// 初期化
		transform.localPosition = new Vector3(ScreenWidth / 2f, a_y, 0f);	// 位置
		// Clearing SystemID here is the only difference from SetMainSystemId, which stores the
		// message in it instead.
		m_messageText.SystemID = string.Empty;
		transform.localScale = Vector3.one;
		m_messageText.Text = a_message;
		// Resetting the flag makes the next Update run MoveStart again, so a reused object is
		// realigned to its icons.
		m_isStart = false;
		foreach (UISprite icon in m_icons)
		{	// アイコン非表示
			icon.gameObject.SetActive(false);
		}
	}

	void	SetMainSystemId(string a_message, float a_y)
	{
		// 初期化
		transform.localPosition = new Vector3(ScreenWidth / 2f, a_y, 0f);	// 位置
		m_messageText.SystemID = a_message;
		transform.localScale = Vector3.one;
		m_messageText.Text = a_message;
		m_isStart = false;
		foreach (UISprite icon in m_icons)
		{	// アイコン非表示
			icon.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// メッセージカラーの設定.
	/// </summary>
	/// <param name="a_firstColor">A first color.</param>
	/// <param name="a_secondColor">A second color.</param>
	/// <param name="a_tweenDuration">A tween duration.</param>
	public void SetColor(Color a_firstColor, Color a_secondColor, float a_tweenDuration)
	{
		// Each call adds another TweenColor component to the text object, which ping-pongs between
		// the two colours over the given duration.
		TweenColor cTweenColor = m_messageText.gameObject.AddComponent<TweenColor>();
		cTweenColor.style = UITweener.Style.PingPong;
		cTweenColor.from = a_firstColor;
		cTweenColor.to = a_secondColor;
		cTweenColor.duration = a_tweenDuration;
	}

	/// <summary>
	/// メッセージカラーの設定.
	/// </summary>
	/// <param name="a_firstColor">A first color.</param>
	/// <param name="a_secondColor">A second color.</param>
	public void SetColor(Color a_firstColor, Color a_secondColor)
	{
		SetColor(a_firstColor, a_secondColor, TweenDurationDefault);
	}

	/// <summary>
	/// メッセージカラーの設定.
	/// 変化しない.
	/// </summary>
	/// <param name="a_firstColor">A first color.</param>
	public void SetColor(Color a_firstColor)
	{
		// Sets a fixed colour with no tween.
		m_messageText.TextColor = a_firstColor;
	}

	/// <summary>
	/// メッセージカラーの設定.
	/// </summary>
	void	SetColor()
	{
		SetColor(Color.white);
	}

	// アイコン設定(使用アイコン1つ)
	public void	SetIcon(string a_spriteName)
	{
		// 1番目に設定
		SetIcon(0, a_spriteName);
	}

	// アイコン設定(使用アイコン2つ)
	public void	SetIcon(string a_faceName, string a_iconName)
	{
		// 2つ使用
		if (a_faceName == null || a_faceName == string.Empty)
		{	// 顔データは名前指定がなければアイコンを使用する
			// With no face name, the icon takes slot 0 and slot 1 is hidden.
			SetIcon(0, a_iconName);
			SetIcon(1, string.Empty);
		}
		else
		{	// 指定があれば個別表示
			SetIcon(0, a_faceName);
			SetIcon(1, a_iconName);
		}
	}
	
	// アイコン設定
	public void	SetIcon(int a_index, string a_spriteName)
	{
		// An out-of-range index is ignored silently.
		if (a_index < 0 || a_index >= m_icons.Length)
		{
			return;
		}
		if (a_spriteName == null || a_spriteName == string.Empty)
		{	// 名称無しなら非表示
			m_icons[a_index].gameObject.SetActive(false);
			return;
		}
		// アイコンを設定
		m_icons[a_index].spriteName = a_spriteName;
		m_icons[a_index].gameObject.SetActive(true);
	}

	// コールバック設定
	public void	SetCallBack(BattleMessageManager.ExitCallBack a_callBack, int a_messageId, ExitTiming a_timing)
	{
		m_callBack		= a_callBack;	// コールバック
		m_messageId		= a_messageId;	// 引数
		m_callBackTiming= a_timing;		// タイミング
	}

	//-----------------------------------------------
	// 処理関数
	//-----------------------------------------------

	void	Update()
	{
		if (m_isStart)
		{
			Vector3 pos = transform.localPosition;
			// Speed is a percentage of screen width per unit of Dt. For example, width 1280, rate
			// 20 and Dt 0.1 give a step of 1280*20/100*0.1 = 25.6 units, so crossing one screen
			// width takes 100/20 = 5 units of Dt.
			pos.x -= ScreenWidth * m_speedRate / 100f * timeManager.Dt();
			transform.localPosition = pos;
		}
		else
		{	// 途中開始
			// The first Update only aligns the text and does not move it.
			MoveStart();
		}

		// 中断時用処理
		if (m_callBack != null && IsExit(m_callBackTiming))
		{
			m_callBack(m_messageId);
			// Clearing the callback makes it fire only once.
			m_callBack = null;
		}

		if (IsExit(ExitTiming.Outside))
		{
			// Checked every frame, so the object is removed on the first frame its right edge is
			// past the left edge of the screen.
			BattleMessageManager.ScreenManager.RemoveObjectDestroy(GarbezaScreenManager.Layer.GUI, gameObject);
		}
	}

	// 移動開始
	void	MoveStart()
	{
		if (m_isStart) { return; }

		// For each active icon whose parent is at or right of the text's parent, the text's parent
		// moves onto it. The text therefore ends at or right of every active icon.
		foreach (UISprite icon in m_icons)
		{	// アイコン探査
			if (!icon.gameObject.activeSelf) { continue; }	// 使用していない
			// すでにアイコン位置を置えているか
			if (m_messageText.transform.parent.localPosition.x > icon.transform.parent.localPosition.x)
			{	// 置えている
				continue;
			}
			// テキストの親をアイコンに置き換え
			m_messageText.transform.parent.localPosition = icon.transform.parent.localPosition;
		}
		m_isStart = true;
	}

	// メッセージ終了
	bool	IsExit(ExitTiming a_timing)
	{
		// rightSide adds the object's x, the text parent's x, the text's x and the text width.
		// With a width of 1280, Enter needs a right edge below 640 (fully on screen), Half below 0
		// (past the centre) and Outside below -640 (off the left edge).
		switch (a_timing)
		{
		case ExitTiming.Immediately:	// すぐ
			return true;
		case ExitTiming.Enter:	// 侵入きった時
			return (rightSide < ScreenWidth / 2f);
		case ExitTiming.Half:		// 中心到達時
			return (rightSide < 0f);
		case ExitTiming.Outside:	// 外に出たとき
			return (rightSide < -ScreenWidth / 2f);
		}
		return false;
	}
}
