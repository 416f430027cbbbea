/*
 * Scrolls its own transform along one axis, within a range set by Size, using press and drag input
 * and a state handler run from Update. Press records the start position and enters StatePress;
 * each Drag event adds to the drag sums and runs the state at once. Once the total travel passes
 * TouchMargin, the state becomes StateDrag, which moves to start plus drag distance. A release
 * with speed left enters StateMove, which decays the speed each frame until it is small or a bound
 * is hit. Setting Position moves at once and queues StateInit to clamp again and go idle.
 */
using UnityEngine;
using System;

/// <summary>
/// スクロールパーツ.
/// </summary>
public class GarbezaUIFreeScroll : IGarbezaUIScroll {

	/// <summary>
	/// スクロールサイズ.
	/// </summary>
	[SerializeField]
	private int	m_size;
	public int Size {
		get { return m_size; }
		set {
			// Negative sizes become 0, and with Size 0 Press changes no state.
			m_size = Mathf.Clamp(value, 0, int.MaxValue);
		}
	}

	/// <summary>
	/// 位置.
	/// </summary>
	private float	m_position	= 0.0f;
	public float Position {
		get { return m_position; }
		set {
			// Moves now and queues StateInit, which clamps the position again on the next Update.
			DirectMove (value, false);
			Reload ();
		}
	}

	/// <summary>
	/// 止まっている.
	/// </summary>
	public bool IsIdle {
		get { return State == StateIdle; }
	}

	/// <summary>
	/// 押されている.
	/// </summary>
	public bool IsPress {
		get { return State == StatePress; }
	}

	/// <summary>
	/// ドラッグ中.
	/// </summary>
	public bool IsDrag {
		get { return State == StateDrag; }
	}

	/// <summary>
	/// 移動中.
	/// </summary>
	public bool IsMove {
		get { return State == StateMove; }
	}

	/// <summary>
	/// スクロール操作中.
	/// </summary>
	public bool IsScrolling {
		get { return (IsDrag || IsMove); }
	}

	/// <summary>
	/// 開始時の位置.
	/// </summary>
	private float	m_startPosition	= 0.0f;

	/// <summary>
	/// ドラッグ距離.
	/// </summary>
	private float	m_dragDistance	= 0.0f;

	/// <summary>
	/// ドラッグ合計距離.
	/// </summary>
	private float	m_dragTotal		= 0.0f;

	/// <summary>
	/// 移動速度.
	/// </summary>
	private float	m_speed			= 0.0f;

	/// <summary>
	/// 減衰率.
	/// </summary>
	[SerializeField]
	private float	m_attenuation	= 0.75f;

	/// <summary>
	/// 状態.
	/// </summary>
	private Action State	{get; set;}

	/// <summary>
	/// 開始時に呼ばれます.
	/// </summary>
	private void Start() {
		// On first start with no state set, StateInit clamps the stored position to the current
		// range.
		if (State == null) {
			Reload();
		}
	}

	/// <summary>
	/// 更新時に呼ばれます.
	/// </summary>
	private void Update() {
		if (State != null) {
			State();
		}
	}

	/// <summary>
	/// 押した時のイベント.
	/// </summary>
	/// <param name="isPressed">フラグ入力情報.</param>
	public override void Press(bool isPressed) {
		if (enabled && gameObject.activeInHierarchy) {

			if (Size > 0) {

				if (isPressed) {

					// Press.
					m_dragTotal		= 0.0f;
					m_dragDistance	= 0.0f;
					m_speed			= 0.0f;

					if (IsHorizontal) {
						// The start comes from the transform, not from m_position.
						m_startPosition	= transform.localPosition.x;
					} else {
						m_startPosition	= transform.localPosition.y;
					}

					State	= StatePress;

				} else {

					// Release.
					if (Mathf.Abs(m_speed) > 0.0f) {
						State	= StateMove;
					} else {
						State	= StateIdle;
					}
				}
			}

			if (PressCallback != null) {
				PressCallback(this, isPressed);
			}
		}
	}

	/// <summary>
	/// ドラッグ.
	/// </summary>
	/// <param name="delta">移動差分.</param>
	public override void Drag(Vector2 delta) {
		if (enabled && gameObject.activeInHierarchy) {

			if (State == StatePress || State == StateDrag) {

				if (IsHorizontal) {

					m_dragTotal		+= Mathf.Abs(delta.x);
					m_dragDistance	+= delta.x;
					m_speed			+= delta.x;

				} else {

					m_dragTotal		+= Mathf.Abs(delta.y);
					m_dragDistance	+= delta.y;
					m_speed			+= delta.y;
				}

				// The state runs on every drag event, not only in Update, so the content follows
				// each input delta.
				State();

				if (DragCallback != null) {
					DragCallback(this, delta);
				}
			}
		}
	}

	/// <summary>
	/// 再判定.
	/// </summary>
	private void Reload() {
		State	= StateInit;
	}

	/// <summary>
	/// 移動.
	/// </summary>
	/// <param name="position">移動先.</param>
	/// <param name="isMoveLimit">移動限界の有無.</param>
	private void DirectMove(float position, bool isMoveLimit) {
		if (isMoveLimit) {
			if (m_position < position) {
				// Limited moves step at most 106 units per call toward the target.
				position	= Mathf.Clamp(position, m_position, m_position+106);
			} else {
				position	= Mathf.Clamp(position, m_position-106, m_position);
			}
		}

		Vector3	p	= transform.localPosition;

		if (IsHorizontal) {
			// Horizontal range is -Size..0 and vertical 0..Size; e.g. with Size 500 a horizontal
			// target of 30 becomes 0 and -620 becomes -500.
			position	= Mathf.Clamp(position, -Size, 0.0f);
			p.x			= position;
		} else {
			position	= Mathf.Clamp(position, 0.0f, Size);
			p.y		= position;
		}

		transform.localPosition	= p;

		m_position	= position;
	}

	/// <summary>
	/// 初期化中.
	/// </summary>
	private void StateInit() {
		m_dragDistance	= 0.0f;
		m_dragTotal		= 0.0f;

		DirectMove(Position, false);

		State	= StateIdle;
	}

	/// <summary>
	/// 止まっている.
	/// </summary>
	private void StateIdle() {}

	/// <summary>
	/// 押されている.
	/// </summary>
	private void StatePress() {
		// Small jitter below TouchMargin keeps the gesture a press; once past it the drag state
		// runs at once.
		if (m_dragTotal > GarbezaUIResolution.TouchMargin) {
			State = StateDrag;
			State();
		}
	}

	/// <summary>
	/// ドラッグしている.
	/// </summary>
	private void StateDrag() {
		DirectMove(m_startPosition + m_dragDistance, false);
		m_speed	*= 0.95f;
	}

	/// <summary>
	/// 慣性で移動している.
	/// </summary>
	private void StateMove() {
		// E.g. speed 40 with attenuation 0.75 goes 30, 22.5, 16.9, and drops below 1 after 13
		// frames.
		m_speed	*= m_attenuation;

		DirectMove(m_position + m_speed, true);

		float	a	= Mathf.Abs(m_position);
		// Absolute value is used because horizontal positions are negative; at either end of the
		// range the speed is zeroed.
		if (a <= 0.0f || a >= Size) {
			m_speed	= 0.0f;
		}

		if (Mathf.Abs(m_speed) < 1.0f) {
			State	= StateIdle;
		}
	}
}
