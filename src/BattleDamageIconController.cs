using UnityEngine;
using System;

/// <summary>
/// バトルダメージアイコンのControllerクラス
/// </summary>
public class BattleDamageIconController : MonoBehaviour
{
	public BattleDamageIconManager manager
	{
		private get
		{
			return m_manager;
		}
		set
		{
			m_manager = value;
		}
	}

	//================================================================================
	// 定数
	//================================================================================

	/// <summary> ボディ用オブジェクトへのパス </summary>
	private const string BodyPath = "BodyAll";
	/// <summary> 矢印用オブジェクトへのパス </summary>
	private const string ArrowPath = "ArrowAll";
	/// <summary> 番号へのパス </summary>
	private const string NumberPath = "Number";
	/// <summary> 顔へのパス </summary>
	private const string FacePath = "Face";
	/// <summary> フレームへのパス </summary>
	private const string FramePath = "Frame";
	/// <summary> 色変更部分へのパス </summary>
	private const string BodyBasePath = "Base";
	/// <summary> 色変更部分へのパス </summary>
	private const string ArrowBasePath = "Arrow";

	/// <summary> アイコンの左上へのパス </summary>
	private const string LeftTopPath = "LeftTop";
	/// <summary> アイコンの右下へのパス </summary>
	private const string RightBottomPath = "RightBottom";

	/// <summary> 軌跡アニメーションへのパス </summary>
	private const string TraceAnimPath = "ShivEffect";
	private const string TracePartsName = "damage_01_1";

	/// <summary> ダメージアニメーションへのパス </summary>
	private const string DamageAnimPath = "DamEffect";

	/// <summary> ステータスアイコンオブジェクトへのパス </summary>
	private const string StatusPath = "StatusAll";
	/// <summary> ステータスアイコンへのパス </summary>
	private const string StatusIconPath = "icon";

	/// <summary> チュートリアルのガイドへのパス </summary>
	private const string TapGuidePath = "TapPointAll/LDPointPosition";

	//================================================================================
	// enum
	//================================================================================

	/// <summary>
	/// 体力のレベル
	/// </summary>
	private enum HpLevel
	{
		None,
		High,
		Middle,
		Low
	};

	/// <summary>
	/// 移動状況
	/// </summary>
	private enum MoveStep
	{
		NoMove,
		Moving,
	};

	/// <summary>
	/// 表示状態
	/// </summary>
	private enum ShowState
	{
		Show,
		Hide
	};

	/// <summary>
	/// 左右
	/// </summary>
	public enum Side
	{
		None,
		Left,
		Right
	};

	//================================================================================
	// メンバ変数
	//================================================================================

	private BattleDamageIconManager m_manager = null;
	/// <summary> Scaleの変化 </summary>
	private TweenScale m_tween = null;
	/// <summary> ボディ部分 </summary>
	private GameObject m_body = null;
	/// <summary> 矢印部分 </summary>
	private GameObject m_arrow = null;
	/// <summary> 番号 </summary>
	private UISprite m_number = null;
	/// <summary> 顔 </summary>
	private UISprite m_face = null;
	/// <summary> ボディのフレーム </summary>
	private UISprite m_bodyFrame = null;
	/// <summary> ボディの色変更部分 </summary>
	private UISprite m_bodyBase = null;
	/// <summary> 矢印のフレーム </summary>
	private UISprite m_arrowFrame = null;
	/// <summary> 矢印の色変更部分 </summary>
	private UISprite m_arrowBase = null;
	/// <summary> 左上 </summary>
	private Transform m_leftTop = null;
	/// <summary> 右下 </summary>
	private Transform m_rightBottom = null;
	/// <summary> 入力 </summary>
	private InputPartsUI m_input = null;
	/// <summary> 軌跡アニメーション </summary>
	private GarbezaSsSpritePlayer m_traceAnim = null;
	/// <summary> 軌跡追跡 </summary>
	private GarbezaSsSpriteTracer m_tracer = null;
	/// <summary> ダメージアニメーション </summary>
	private GarbezaSsSpritePlayer m_damageAnim = null;
	/// <summary> ステータスオブジェクト </summary>
	private GameObject m_status = null;
	/// <summary> ステータスアイコン </summary>
	private UISprite m_statusIcon = null;
	/// <summary> チュートリアルのガイド </summary>
	private TutorialGuide m_tapGuide = null;

	/// <summary> ターゲット </summary>
	private BaseController m_target = null;
	/// <summary> アイコン名 </summary>
	private string m_iconName = null;
	/// <summary> 番号名 </summary>
	private string m_numberName = null;
	/// <summary> 表示終了までのカウンター </summary>
	private float m_hideCounter = 0f;
	/// <summary> 体力の状態 </summary>
	private HpLevel m_hpLevel = HpLevel.None;
	/// <summary> 移動状態 </summary>
	private MoveStep m_moveStep = MoveStep.NoMove;
	/// <summary> 左右どちらと共鳴しているか </summary>
	private Side m_side = Side.None;
	/// <summary> タッチされたとき呼び出される関数 </summary>
	private Action<InputPartsUI> m_callBack = null;
	/// <summary> 垂直方向の位置 </summary>
	private float m_verticalOriginalPosition = 0f;
	/// <summary> 画面内に映っているターゲットの位置 </summary>
	private Vector3 m_targetScreenPosition = Vector3.zero;

	/// <summary> 表示状態 </summary>
	private bool m_isHidden = true;
	/// <summary> ダメージ状態 </summary>
	private bool m_isDamage = true;
	/// <summary> 自キャラフラグ </summary>
	private bool m_isMyCharacter = true;
	/// <summary> 表示状態 </summary>
	private ShowState m_showState = ShowState.Hide;

	//================================================================================
	// プロパティ
	//================================================================================

	/// <summary> 自動で隠すか </summary>
	private static bool isAutoHide { get { return false; } }
	/// <summary> 隠れるまでの時間 </summary>
	private static float hideTime { get { return 1f; } }
	/// <summary> 矢印の楕円率 </summary>
	private static float ellipticity { get { return 0.7f; } }

	/// <summary> 垂直方向の位置 </summary>
	public float verticalOriginalPosition { get { return m_verticalOriginalPosition; } }
	/// <summary> アイコンの上部の位置 </summary>
	public float Top
	{
		get
		{
			if (m_leftTop == null)
			{
				return 0;
			}
			// Scaled by the icon's own scale, so Top and Bottom shrink to zero while the icon is
			// tweened out.
			return m_leftTop.localPosition.y * transform.localScale.y;
		}
	}
	/// <summary> アイコンの下部の位置 </summary>
	public float Bottom
	{
		get
		{
			if (m_rightBottom == null)
			{
				return 0;
			}
			return m_rightBottom.localPosition.y * transform.localScale.y;
		}
	}
	/// <summary> 左右どちらと共鳴しているか </summary>
	public Side side { get { return m_side; } }

	/// <summary> ダメージ表示状態 </summary>
	public bool isDamage { get { return m_isDamage; } }

	//================================================================================
	// Unity関数
	//================================================================================

	// Use this for initialization
	private void Start()
	{
		// Tweenのコンポーネント
		Utility.ComponentNullCheck(gameObject, out m_tween);

		// ボディ部分
		if (Utility.FindChildNullCheck(transform, BodyPath, out m_body))
		{
			// 番号
			Utility.FindChildAndComponentNullCheck(m_body, NumberPath, out m_number);
			// 顔
			Utility.FindChildAndComponentNullCheck(m_body, FacePath, out m_face);
			// フレーム
			Utility.FindChildAndComponentNullCheck(m_body, FramePath, out m_bodyFrame);
			// 色変更部分
			Utility.FindChildAndComponentNullCheck(m_body, BodyBasePath, out m_bodyBase);
			// アニメーション
			Utility.FindChildAndComponentNullCheck(m_body, DamageAnimPath, out m_damageAnim);
			// 入力
			m_input = m_body.AddComponent<InputPartsUI>();
			// 軌跡を追跡
			m_tracer = m_body.AddComponent<GarbezaSsSpriteTracer>();
		}

		// 矢印部分
		if (Utility.FindChildNullCheck(transform, ArrowPath, out m_arrow))
		{
			// フレーム
			Utility.FindChildAndComponentNullCheck(m_arrow, FramePath, out m_arrowFrame);
			// 色変更部分
			Utility.FindChildAndComponentNullCheck(m_arrow, ArrowBasePath, out m_arrowBase);
		}

		if (Utility.FindChildAndComponentNullCheck(gameObject, TraceAnimPath, out m_traceAnim))
		{
			// 軌跡アニメーションを初期化
			m_traceAnim.Initialize();

			// 非表示
			m_traceAnim.gameObject.SetActive(false);

			// 追跡するパーツを指定
			if (m_tracer != null)
			{
				// TracePartsName picks which part of the trail animation the body follows.
				m_tracer.SetSprite(m_traceAnim.Sprite, TracePartsName);
			}
		}

		// ステータス
		if (Utility.FindChildNullCheck(transform, StatusPath, out m_status))
		{
			// アイコン
			Utility.FindChildAndComponentNullCheck(m_status, StatusIconPath, out m_statusIcon);
		}

		// 左上
		Utility.FindChildAndComponentNullCheck(gameObject, LeftTopPath, out m_leftTop);
		// 右下
		Utility.FindChildAndComponentNullCheck(gameObject, RightBottomPath, out m_rightBottom);

		if (manager != null)
		{
			// 親の設定
			transform.parent = manager.baseTransform;
			// Scale starts at zero so the icon stays invisible until the tween grows it; the small
			// negative z draws it in front of siblings.
			transform.localPosition = Vector3.back * 10f;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.zero;
		}

		// 部品を初期化
		InitializeParts();

		// 最初は隠しておく
		if (isAutoHide)
		{
			Hide();
			m_showState = ShowState.Show;
		}
		else
		{
			Show();
			m_showState = ShowState.Hide;
		}

		// ダメージ状態ではない
		HideDamage();

		// チュートリアルのガイド
		GameObject obj = null;
		if (Utility.FindChildNullCheck(transform, TapGuidePath, out obj))
		{
			// m_tapGuide stays null when the path is missing, and SetTapGuideActive uses it
			// without a check.
			m_tapGuide = Utility.SetComponent<TutorialGuide>(obj);
			m_tapGuide.SetActive(false);
		}
	}

	// Update is called once per frame
	private void Update()
	{
		// ターゲットの画面内に映った位置を調査
		UpdateTargetScreenPosition();

		// 表示終了までを更新
		UpdateHideCounter();

		// 表示状態を更新
		UpdateShowState();

		// 停止状態を更新
		UpdatePause();

		// 軌跡を更新
		UpdateTrace();

		// 色とサイズを更新
		UpdateColorSize();

		// サイドを更新
		UpdateChangeSide();

		// 位置を更新
		UpdateOriginalPosition();

		// 回転を更新
		UpdateRotation();
	}

	//================================================================================
	// マネージャーから使用される関数
	//================================================================================

	/// <summary>
	/// ターゲットの設定
	/// </summary>
	/// <param name="a_target"> ターゲット </param>
	/// <param name="a_iconName"> 顔の名前 </param>
	/// <param name="a_action"> タッチされたとき呼び出される関数 </param>
	/// <param name="a_numberName"> 番号の名前 </param>
	public void SetTarget(BaseController a_target, string a_iconName, Action<InputPartsUI> a_action, string a_numberName = null)
	{
		// ターゲットの設定
		m_target = a_target;
		m_iconName = a_iconName;
		m_numberName = a_numberName;
		// a_target must not be null; IsMine is called on it straight away.
		m_isMyCharacter = a_target.IsMine();
		m_callBack = a_action;

		// 部品を初期化
		InitializeParts();

		// 位置を初期化
		m_side = DecideSide();
	}

	/// <summary>
	/// 部品を初期化
	/// </summary>
	private void InitializeParts()
	{
		// ダメージ番号
		if (m_number != null)
		{
			// A null number name hides the number sprite rather than leaving the previous one.
			if (m_numberName != null)
			{
				m_number.spriteName = m_numberName;
				m_number.enabled = true;
			}
			else
			{
				m_number.enabled = false;
			}
		}

		// 顔
		if (m_face != null)
		{
			m_face.spriteName = m_iconName;
		}

		// フレームの状態
		SetFrameEnabled(m_isMyCharacter);

		// 入力
		if (m_input != null)
		{
			m_input.ClickCallback = m_callBack;
		}

		// ステータスは非表示
		if (m_status != null)
		{
			// Every (re)initialisation clears the status badge; SetStatusIcon must be called again
			// after SetTarget.
			m_status.SetActive(false);
		}
	}

	/// <summary>
	/// ターゲットの画面内に映った位置を調査
	/// </summary>
	private void UpdateTargetScreenPosition()
	{
		if (manager == null)
		{
			return;
		}

		if (m_target == null)
		{
			return;
		}

		m_targetScreenPosition = manager.GetTargetPosition(m_target.transform);
	}

	/// <summary>
	/// フレームの状態を設定
	/// </summary>
	/// <param name="a_isEnabled"> 有効フラグ </param>
	public void SetFrameEnabled(bool a_isEnabled)
	{
		if (m_bodyFrame != null)
		{
			m_bodyFrame.enabled = a_isEnabled;
		}
		if (m_arrowFrame != null)
		{
			m_arrowFrame.enabled = a_isEnabled;
		}
	}

	/// <summary>
	/// 表示終了までを更新
	/// </summary>
	private void UpdateHideCounter()
	{
		if (manager == null)
		{
			return;
		}

		// The counter runs whenever the icon is shown or a damage effect is playing, and stops
		// only when both are off.
		if (!m_isDamage && m_isHidden)
		{
			return;
		}

		m_hideCounter += manager.deltaTime;

		// After hideTime (1 second of manager time) from the last Show, the damage effect ends;
		// with isAutoHide false the icon itself stays shown.
		if (m_hideCounter < hideTime)
		{
			return;
		}

		// ダメージ状態を解除
		HideDamage();

		if (!isAutoHide)
		{
			return;
		}

		// 表示終了フラグを立てる
		Hide();
	}

	/// <summary>
	/// 隠す
	/// </summary>
	private void Hide()
	{
		// 表示終了までを初期化
		m_hideCounter = 0;
		// 表示終了フラグを立てる
		m_isHidden = true;
	}

	/// <summary>
	/// 表示
	/// </summary>
	public void Show()
	{
		// 表示終了までを初期化
		m_hideCounter = 0;
		// 表示終了フラグを下ろす
		m_isHidden = false;
	}

	/// <summary>
	/// ダメージを表示
	/// </summary>
	public void ShowDamage()
	{
		Show();

		// ダメージ状態を有効化
		m_isDamage = true;

		// アニメーションを再生
		if (m_damageAnim != null && !m_damageAnim.IsPlaying)
		{
			m_damageAnim.gameObject.SetActive(true);
			m_damageAnim.Play(true);
		}
		// 軌跡を再生
		if (m_traceAnim != null && !m_traceAnim.IsPlaying)
		{
			m_traceAnim.gameObject.SetActive(true);
			m_traceAnim.Play(true);
		}
	}

	/// <summary>
	/// ダメージを非表示
	/// </summary>
	public void HideDamage()
	{
		// ダメージ状態を無効化
		m_isDamage = false;

		// アニメーションを停止
		if (m_damageAnim != null)
		{
			m_damageAnim.Stop();
			m_damageAnim.gameObject.SetActive(false);
		}

		// 軌跡を停止
		if (m_traceAnim != null)
		{
			m_traceAnim.Stop();
			m_traceAnim.gameObject.SetActive(false);
		}

		// ボディの位置を調整
		m_body.transform.localPosition = Vector3.zero;
		m_body.transform.localRotation = Quaternion.identity;
		m_body.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// 表示状態を更新
	/// </summary>
	private void UpdateShowState()
	{
		switch (m_showState)
		{
		case ShowState.Show:
			// 隠れる条件を満たしているかどうか調べて、表示終了へ
			if (DecideShowStateHide())
			{
				m_showState = ShowState.Hide;

				m_tween.PlayReverse();
			}
			break;
		case ShowState.Hide:
			// 表示状態に戻る条件を満たしているかどうか調べて、左右どちらかを決定して、表示へ
			if (!DecideShowStateHide())
			{
				// 左右どちらかを決定
				m_side = DecideSide();

				// 表示状態
				m_showState = ShowState.Show;

				m_tween.PlayForward();
			}
			break;
		}
	}

	public void UpdatePause()
	{
		// アニメーションの停止状態を更新
		if (m_damageAnim != null &&
			m_damageAnim.gameObject.activeSelf &&
			(m_damageAnim.IsPlaying == manager.isPaused))
		{
			if (manager.isPaused)
			{
				m_damageAnim.Stop();
			}
			else
			{
				m_damageAnim.Play(true);
			}
		}
		// 軌跡の停止状態を更新
		if (m_traceAnim != null &&
			m_traceAnim.gameObject.activeSelf &&
			(m_traceAnim.IsPlaying == manager.isPaused))
		{
			if (manager.isPaused)
			{
				m_traceAnim.Stop();
			}
			else
			{
				m_traceAnim.Play(true);
			}
		}
	}

	/// <summary>
	/// 画面表示状態で非表示になる条件を満たしているか
	/// </summary>
	/// <returns> 満たしているならtrue </returns>
	private bool DecideShowStateHide()
	{
		if (manager == null)
		{
			return true;
		}

		return
			// 非表示
			m_isHidden ||
			// 体力が無い
			m_hpLevel == HpLevel.None ||
			// 移動中
			m_moveStep == MoveStep.Moving ||
			// 隠れているステートの場合
			manager.IsHideSceneState() ||
			// アイコンが両サイドよりも中央にある場合
			(m_targetScreenPosition.x > BattleDamageIconManager.leftEnd &&
				m_targetScreenPosition.x < BattleDamageIconManager.rightEnd &&
				m_targetScreenPosition.y < BattleDamageIconManager.topEnd &&
				m_targetScreenPosition.y > BattleDamageIconManager.lowerEnd);
	}

	/// <summary>
	/// ガイドを表示
	/// </summary>
	/// <param name="a_value"> 有効状態 </param>
	public void SetTapGuideActive(bool a_value)
	{
		m_tapGuide.SetActive(a_value);

		// アクティブ状態にするなら
		if (a_value)
		{
			// ターゲットを設定
			m_tapGuide.SetTarget(transform);
		}
	}

	/// <summary>
	/// 共鳴表示の位置の更新
	/// </summary>
	private void UpdateOriginalPosition()
	{
		// 水平方向の位置
		float horizontal = HorizontalPosition();

		// 垂直方向の位置
		m_verticalOriginalPosition = VerticalPosition(horizontal);

		// 位置を更新
		Vector3 position = transform.localPosition;
		position.x = horizontal;
		transform.localPosition = position;
	}

	/// <summary>
	/// 垂直方向の位置
	/// </summary>
	/// <returns></returns>
	private float VerticalPosition(float a_horizontal)
	{
		if (manager == null)
		{
			return 0;
		}

		// ターゲットの高さを調整して、アイコン同士の高さを中央に揃う位置
		float num = Mathf.Abs(
			(Utility.IsFloatEqual(m_targetScreenPosition.x, 0f, 0.0001f)) ? 1f : (a_horizontal / m_targetScreenPosition.x)
		);
		float verticalPosition =
			// ターゲットの画面位置を左上基準にしている
			(m_targetScreenPosition.y *
				// アイコンの高さを調整(0.0001f以下にあると除算が爆走するため)
				num);

		return verticalPosition;
	}

	/// <summary>
	/// 水平方向の位置
	/// </summary>
	/// <returns></returns>
	private float HorizontalPosition()
	{
		if (manager == null)
		{
			return 0;
		}

		// アイコンの大きさ
		float scale = transform.localScale.x;

		// アイコンの横幅
		if (m_side == Side.Left)
		{
			if (m_leftTop == null)
			{
				return BattleDamageIconManager.leftEnd;
			}
			// Offsets the screen edge by the scaled corner marker so the icon's outer edge, not
			// its centre, sits at the edge.
			return BattleDamageIconManager.leftEnd - (m_leftTop.localPosition.x * scale);
		}
		else if (m_side == Side.Right)
		{
			if (m_rightBottom == null)
			{
				return BattleDamageIconManager.rightEnd;
			}
			return BattleDamageIconManager.rightEnd - (m_rightBottom.localPosition.x * scale);
		}
		// Side.None gives x = 0, the screen centre; CheakChangeSide treats None as needing a move.
		return 0;
	}

	/// <summary>
	/// 移動状態の変化
	/// </summary>
	private void UpdateChangeSide()
	{
		switch (m_moveStep)
		{
		case MoveStep.NoMove:
			// サイドを変える条件を満たしたら
			if (CheakChangeSide())
			{
				// 変化させる
				m_moveStep = MoveStep.Moving;
			}
			break;
		case MoveStep.Moving:
			// 大きさが0になったら
			if (transform.localScale.x <= 0.0f)
			{
				// 元の状態
				m_moveStep = MoveStep.NoMove;
			}
			break;
		}
	}

	/// <summary>
	/// 行動状態の変化の確認
	/// </summary>
	/// <returns></returns>
	private bool CheakChangeSide()
	{
		if (manager == null)
		{
			return false;
		}

		// 見えてないなら
		if (m_showState == ShowState.Hide)
		{
			return false;
		}

		// 共鳴していないなら
		if (m_side == Side.None)
		{
			// 移動する
			return true;
		}

		// 左サイドで右端を越えたら
		else if (m_side == Side.Left &&
			BattleDamageIconManager.rightJudgment < m_targetScreenPosition.x)
		{
			// 移動する
			return true;
		}

		// 右サイドで左端を越えたら
		else if (m_side == Side.Right &&
			BattleDamageIconManager.leftJudgment > m_targetScreenPosition.x)
		{
			// 移動する
			return true;
		}

		return false;
	}

	/// <summary>
	/// 左右どちらかを決定
	/// </summary>
	private Side DecideSide()
	{
		// 画面左なら
		if (m_targetScreenPosition.x < 0)
		{
			return Side.Left;
		}
		// 画面右なら
		else if (m_targetScreenPosition.x >= 0)
		{
			return Side.Right;
		}
		return Side.None;
	}

	/// <summary>
	/// 共鳴表示の位置の更新
	/// </summary>
	public void UpdatePosition(float a_verticalGoalPosition)
	{
		// 位置を更新
		Vector3 notSoldierPosition = transform.localPosition;
		// Only the y axis is set here; x is owned by UpdateOriginalPosition each frame.
		notSoldierPosition.y = (m_showState == ShowState.Hide) ? a_verticalGoalPosition :
			Mathf.MoveTowards(
				notSoldierPosition.y,
				a_verticalGoalPosition,
				(Top - Bottom) * manager.deltaTime * 10f
			);
		transform.localPosition = notSoldierPosition;
	}

	/// <summary>
	/// 色とサイズを更新
	/// </summary>
	private void UpdateColorSize()
	{
		if (m_target == null)
		{
			return;
		}

		// 非表示状態なら
		if (m_isHidden)
		{
			return;
		}

		// 体力
		HpLevel hp = GetHpLevel(m_target.GetHpRate());

		// 変更がないなら
		if (m_hpLevel == hp)
		{
			return;
		}

		// 体力状態
		m_hpLevel = hp;

		// 色の取得
		Color color = GetBodyColor(hp);

		// 色変更部分
		if (m_bodyBase != null)
		{
			m_bodyBase.color = color;
		}
		if (m_arrowBase != null)
		{
			m_arrowBase.color = color;
		}
	}

	/// <summary>
	/// 体力の状態を取得
	/// </summary>
	/// <param name="a_hpRate"> 体力の割合 </param>
	/// <returns></returns>
	private static HpLevel GetHpLevel(float a_hpRate)
	{
		if (a_hpRate >= 0.5f)
		{
			return HpLevel.High;
		}
		else if (a_hpRate >= 0.25f)
		{
			return HpLevel.Middle;
		}
		if (a_hpRate > 0)
		{
			return HpLevel.Low;
		}
		return HpLevel.None;
	}

	/// <summary>
	/// 共鳴部分の色を体力状態で取得
	/// </summary>
	/// <param name="a_level"> 体力状態 </param>
	/// <returns></returns>
	private static Color GetBodyColor(HpLevel a_level)
	{
		switch (a_level)
		{
		case HpLevel.High:
			return new Color(0f, 1f, 100f / 255f, 1f);
		case HpLevel.Middle:
			return new Color(1f, 230f / 255f, 0f, 1f);
		}
		// Low and None both fall through to red.
		return new Color(1f, 0f, 0f, 1f);
	}

	/// <summary>
	/// 軌跡を更新
	/// </summary>
	private void UpdateTrace()
	{
		if (m_body == null ||
			m_tracer == null)
		{
			return;
		}

		if (!m_isDamage)
		{
			return;
		}

		// ガイドを追跡
		m_body.transform.localPosition = m_tracer.Position;
		m_body.transform.localRotation = m_tracer.RotationQuaternion;
		m_body.transform.localScale = m_tracer.Scale;
	}

	/// <summary>
	/// 回転を更新
	/// </summary>
	private void UpdateRotation()
	{
		if (manager == null)
		{
			return;
		}

		if (m_target == null)
		{
			return;
		}

		// ターゲットの位置
		Vector3 targetPosition = manager.GetTargetPosition(m_target.transform);

		// 矢印の位置を回転
		m_arrow.transform.localRotation = GetRotateArrow(
			transform.localPosition,
			targetPosition
		);

		// 矢印の角度に応じて、大きさを調整
		if (
			(
				m_arrow.transform.localEulerAngles.z < 90f &&
				m_arrow.transform.localEulerAngles.z > -90f
			) ||
			(
				(
					m_arrow.transform.localEulerAngles.z < 450f &&
					m_arrow.transform.localEulerAngles.z > 270f
				) ||
				(
					m_arrow.transform.localEulerAngles.z < -270f &&
					m_arrow.transform.localEulerAngles.z > -450f
				)
			)
		)
		{
			// Unity reports localEulerAngles.z in 0..360, so in practice the test is true for
			// 0..90 and 270..360; the other branch flips y to -1 so the arrow art stays upright
			// when it points right.
			m_arrow.transform.localScale = new Vector3(GetArrowScale(m_arrow.transform.localEulerAngles.z), 1f, 1f);
		}
		else
		{
			m_arrow.transform.localScale = new Vector3(GetArrowScale(m_arrow.transform.localEulerAngles.z), -1f, 1f);
		}
	}

	/// <summary>
	/// 矢印の比率を取得
	/// </summary>
	/// <param name="a_value"> sinで求める元になる値 </param>
	/// <returns></returns>
	private static float GetArrowScale(float a_value)
	{
		float sin = Mathf.Abs(Mathf.Sin(a_value * Mathf.Deg2Rad));
		// Blends between full width and the ellipticity as the angle nears vertical: 0° gives 1.0,
		// 90° gives 0.7, 30° gives 0.7*0.5 + 0.5 = 0.85, so the arrow looks squashed when pointing
		// up or down.
		return ellipticity * sin + (1f - sin);
	}

	/// <summary>
	/// 矢印の回転値を指定
	/// </summary>
	/// <param name="a_origin"> 矢印の根元の位置 </param>
	/// <param name="a_target"> 矢印の先の位置 </param>
	private static Quaternion GetRotateArrow(Vector3 a_origin, Vector3 a_target)
	{
		a_target.z = 0;
		a_origin.z = 0;
		// The arrow sprite's rest direction is taken as pointing left, so the rotation turns
		// Vector3.left onto the on-screen direction to the target; z is zeroed first so depth
		// never tilts the arrow out of the screen plane.
		return Quaternion.FromToRotation(Vector3.left, (a_target - a_origin).normalized);
	}

	/// <summary>
	/// ステータスアイコンを設定
	/// </summary>
	/// <param name="a_iconName"> スプライト名 </param>
	public void SetStatusIcon(string a_iconName)
	{
		// Without the icon sprite nothing is shown, even if the status object exists.
		if (m_statusIcon == null) { return; }

		m_statusIcon.spriteName = a_iconName;

		if (m_status != null)
		{
			m_status.SetActive(true);
		}
	}

	/// <summary>
	/// ステータスアイコンを非表示
	/// </summary>
	public void HideStatusIcon()
	{
		if (m_status != null)
		{
			m_status.SetActive(false);
		}
	}
}
