/*
 * Lays out the objects in m_parts at even angles around an ellipse and turns that ring in response
 * to the Press and Drag overrides. Input drives a state machine kept in the State delegate:
 * StateInit settles into StateIdle, StatePress becomes StateDrag once the finger moves far enough,
 * and release switches to StateMove, which springs the ring to a multiple of the part spacing.
 * Changes to the rotation or the part list set m_isUpdateParts, and LateUpdate then repositions,
 * rescales and re-depths the parts through UpdateParts. m_partsRadian holds one base angle per
 * entry of m_parts and is rebuilt by CalcPartsRadian whenever the list length changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class GarbezaUIRingScroll : IGarbezaUIScroll {
	/// <summary>
	/// Spring strength handed to NGUIMath.SpringLerp in InterpolateMove; a larger value closes more
	/// of the gap to m_endRadian each frame.
	/// </summary>
	private const float Strength = 13.5f;

	[SerializeField]
	private Vector3 m_radius = Vector2.zero;				/* 球のX,Y,Z半径 */
	[SerializeField]
	private Vector3 m_depthScale = Vector3.one;				/* 前後のパーツの奥行きスケール */
	[SerializeField]
	private float m_maxRotation = 20.0f;					/* 最大回転角 */
	[SerializeField]
	private float m_dragRate = 0.25f;						/* ドラッグレート */

	[SerializeField]
	private List<GameObject> m_parts = new List<GameObject>();
	/// <summary>
	/// Base angle per part, i × PartsDiffRadian, read by the same index as m_parts, so both lists
	/// must keep the same length.
	/// </summary>
	private List<float> m_partsRadian = new List<float>();

	/// <summary>
	/// Signed, rate-scaled drag; at release its size and sign choose between the nearest slot and a
	/// slot in the drag direction.
	/// </summary>
	private float m_dragDistance = 0.0f;					/* ドラッグ距離 */
	/// <summary>
	/// Unsigned sum of raw drag, compared with TouchMargin to turn a press into a drag.
	/// </summary>
	private float m_dragTotal = 0.0f;						/* 総ドラッグ距離 */
	private float m_radian = 0.0f;							/* ラジアン */
	private float m_startRadian = 0.0f;						/* 開始ラジアン */
	private float m_endRadian = 0.0f;						/* 終了ラジアン */
	private bool m_isUpdateParts = false;					/* パーツの更新フラグ */

	/* ------------------------------------------------------------ */
	/* パブリックアクセサ
	/* ------------------------------------------------------------ */
	public GameObject[] Parts {
		// ToArray returns a new array, so editing it leaves the ring unchanged; use Set, Add or
		// Remove instead.
		get { return this.m_parts.ToArray(); }
	}

	public Vector3 Radius {
		get { return this.m_radius; }
		set { this.m_radius = value; }
	}

	public Vector3 DepthScale {
		get { return this.m_depthScale; }
		set { this.m_depthScale = value; }
	}

	public float MaxRotation {
		get { return this.m_maxRotation; }
		set { this.m_maxRotation = value; }
	}

	public float DragRate {
		get { return this.m_dragRate; }
		set { this.m_dragRate = value; }
	}

	public bool IsIdle {
		get { return State == StateIdle; }
	}

	public bool IsPress {
		get { return State == StatePress; }
	}

	public bool IsDrag {
		get { return State == StateDrag; }
	}

	public bool IsMove {
		get { return State == StateMove; }
	}

	public bool IsScrolling {
		get { return IsDrag || IsMove; }
	}

	public float Radian {
		get { return this.m_radian; }
		set {
			// Jumps to the angle with no step limit; Reload then drops any drag or snap in
			// progress by going through StateInit.
			DirectMove(value, false);
			Reload();
		}
	}

	public float PartsDiffRadian {
		// Four parts give π/2; Press snaps with this spacing only when there are at least two
		// parts.
		get { return 360.0f * Mathf.Deg2Rad / this.m_parts.Count; }
	}

	/* ------------------------------------------------------------ */
	/* 有効な制御関数を差し替える
	/* ------------------------------------------------------------ */
	private System.Action State {
		// Null until Start, Reload or Press assigns a handler, so Update runs nothing before then.
		get; set;
	}

	/* ------------------------------------------------------------ */
	/* 最大ラジアン
	/* ------------------------------------------------------------ */
	private float MaxRadian {
		get { return this.m_maxRotation * Mathf.Deg2Rad; }
	}

	/* ------------------------------------------------------------ */
	/* 初期化処理
	/* ------------------------------------------------------------ */
	void Awake() {
		// SetChild parents each part and resets its local transform before the first layout; it
		// skips null entries.
		foreach(GameObject parts in this.m_parts) {
			GarbezaUIUtility.SetChild(parts, gameObject);
		}
		CalcPartsRadian();
		Apply();
	}

	/* ------------------------------------------------------------ */
	/* 各コンポーネントが有効化された時に処理を開始する
	/* ------------------------------------------------------------ */
	void Start() {
		// Keeps any state set before Start, such as one from a Radian assignment or an early
		// press.
		if(State == null)
			Reload();
	}

	/* ------------------------------------------------------------ */
	/* 動的更新
	/* ------------------------------------------------------------ */
	void Update() {

		/* 制御
		 ----------------------------------------------------- */
		if(State != null)
			State();
	}

	/* ------------------------------------------------------------ */
	/* 後処理の更新の更新
	/* ------------------------------------------------------------ */
	void LateUpdate() {
		if(this.m_isUpdateParts == true)
			UpdateParts();
	}

	/* ------------------------------------------------------------ */
	/* プレス処理
	/* ------------------------------------------------------------ */
	public override void Press(bool isPressed) {
		// With fewer than two parts the state is left untouched, but PressCallback still fires.
		if(enabled == false || gameObject.activeInHierarchy == false)
			return;

		/* パーツが一個より多い時のみスクロールする
		 ----------------------------------------------------- */
		if(this.m_parts.Count > 1) {

			/* 開始と終了
			 ----------------------------------------------------- */
			if(isPressed == true) {								// 指が置かれた
				this.m_dragTotal = 0.0f;
				this.m_dragDistance = 0.0f;
				this.m_startRadian = this.m_radian;
				this.m_endRadian = 0.0f;

				State = StatePress;
			} else {											// 指が離された
				// Compared against the rate-scaled distance, so at a DragRate of 0.25 less than
				// eight TouchMargins of raw movement snaps to the nearest slot instead of moving
				// in the drag direction.
				if(Mathf.Abs(this.m_dragDistance) < GarbezaUIResolution.TouchMargin * 2.0f) {	// ドラッグ距離が足りていない場合は慣性移動しない
					// With four parts (spacing ≈ 1.571) and m_radian 2.0: index 1, a 1.571, b
					// 3.142; 2.0 lies 0.429 from a and 1.142 from b, so a becomes the target.
					int index = (int)(this.m_radian / PartsDiffRadian);
					float a = PartsDiffRadian * index;
					float b = a + PartsDiffRadian;

					if(this.m_radian - a < b - this.m_radian) {
						this.m_endRadian = a;
					} else {
						this.m_endRadian = b;
					}
				} else {
					// A negative drag steps down from 2π to the largest slot at or below m_radian
					// (1.571 for 2.0 with four parts); a positive drag steps up from zero to the
					// smallest slot at or above it (3.142).
					if(this.m_dragDistance < 0.0f) {
						this.m_endRadian = PartsDiffRadian * this.m_parts.Count;
						while(this.m_endRadian > this.m_radian) {
							this.m_endRadian -= PartsDiffRadian;
						}
					} else {
						this.m_endRadian = 0.0f;
						while(this.m_endRadian < this.m_radian) {
							this.m_endRadian += PartsDiffRadian;
						}
					}
				}
				this.m_startRadian = this.m_radian;

				State = StateMove;
			}
		
		}

		/* プレスコールバック
		 ----------------------------------------------------- */
		if(this.PressCallback != null)
			this.PressCallback(this, isPressed);
	}

	/* ------------------------------------------------------------ */
	/* ドラッグ処理
	/* ------------------------------------------------------------ */
	public override void Drag(Vector2 delta) {
		// Only drags that follow a press count; in StateMove or StateIdle the deltas are ignored.
		if(enabled == false || gameObject.activeInHierarchy == false)
			return;

		if(State == StatePress || State == StateDrag) {
			if(IsHorizontal == true) {
				this.m_dragTotal += Mathf.Abs(delta.x);
				this.m_dragDistance += delta.x * this.m_dragRate;
			} else {
				this.m_dragTotal += Mathf.Abs(delta.y);
				this.m_dragDistance += delta.y * this.m_dragRate;
			}

			// Applies the drag in this same frame; StatePress may switch to StateDrag and run it
			// too.
			State();

			if(this.DragCallback != null)
				this.DragCallback(this, delta);
		}
	}

	/* ------------------------------------------------------------ */
	/* パーツを設定する
	/* ------------------------------------------------------------ */
	public bool Set(int index, GameObject part) {
		// Only replaces an existing slot, so the list length and m_partsRadian stay valid without
		// recalculation.
		if(index >= this.m_parts.Count)
			return false;

		if(part != null) {
			// Rejects any object already listed, even the one already in this slot; null leaves an
			// empty slot that UpdateParts skips.
			if(this.m_parts.Contains(part) == true)
				return false;
		}

		this.m_parts[index] = part;
		GarbezaUIUtility.SetChild(part, gameObject);
		this.m_isUpdateParts = true;

		return true;
	}

	/* ------------------------------------------------------------ */
	/* パーツを追加する
	/* ------------------------------------------------------------ */
	public bool Add(GameObject part) {
		if(part != null) {
			if(this.m_parts.Contains(part) == true)
				return false;
		}

		this.m_parts.Add(part);
		
		// A null slot still gets its angle, so m_partsRadian keeps one entry per entry of m_parts.
		if(part == null) {
			CalcPartsRadian();
			this.m_isUpdateParts = true;
			return true;
		}

		GarbezaUIUtility.SetChild(part, gameObject);
		CalcPartsRadian();
		this.m_isUpdateParts = true;
		return true;
	}

	/* ------------------------------------------------------------ */
	/* パーツを削除する
	/* ------------------------------------------------------------ */
	public bool Remove(int index) {
		// Later parts shift down one index and the spacing widens, so every remaining part gets a
		// new base angle.
		if(index < this.m_parts.Count) {
			this.m_parts.RemoveAt(index);
			CalcPartsRadian();
			this.m_isUpdateParts = true;
			return true;
		}
		return false;
	}

	public bool Remove(GameObject part) {
		// Removes the first match only; the object stays parented where it is.
		if(this.m_parts.Remove(part) == true) {
			CalcPartsRadian();
			this.m_isUpdateParts = true;
			return true;
		}
		return false;
	}

	/* ------------------------------------------------------------ */
	/* パーツをクリア
	/* ------------------------------------------------------------ */
	public void Clear() {
		this.m_parts.Clear();
		CalcPartsRadian();
	}

	/* ------------------------------------------------------------ */
	/* パーツの更新
	/* ------------------------------------------------------------ */
	public void UpdateParts() {
		for(int i = 0; i < this.m_parts.Count; i++) {
			if(this.m_parts[i] != null) {
				// Scale is computed first because CalcPosition multiplies by it.
				Vector3 scale = CalcScale(this.m_radian + this.m_partsRadian[i]);
				Vector3 pos = CalcPosition(this.m_radian + this.m_partsRadian[i], scale);
				this.m_parts[i].transform.localPosition = pos;
				this.m_parts[i].transform.localScale = scale;
			}
		}
		// Runs after the positions change so widget depth follows Z, the front part getting the
		// highest depth.
		GarbezaUIUtility.ZtoDepth(gameObject);

		this.m_isUpdateParts = false;
	}

	/* ------------------------------------------------------------ */
	/* 設定を適用する
	/* ------------------------------------------------------------ */
	public void Apply() {
		Radius = this.m_radius;
		DepthScale = this.m_depthScale;
		MaxRotation = this.m_maxRotation;
		DragRate = this.m_dragRate;

		this.m_isUpdateParts = true;
	}

	/* ------------------------------------------------------------ */
	/* 再度描画し直す
	/* ------------------------------------------------------------ */
	private void Reload() {
		State = StateInit;
	}

	/* ------------------------------------------------------------ */
	/* ラジアンを補正する
	/* ------------------------------------------------------------ */
	private float ClampRadian(float radian) {
		// Wraps into 0 to 2π inclusive: -0.5 becomes about 5.783 and 7.0 about 0.717.
		for(; radian < 0.0f; radian += Mathf.PI * 2.0f);
		for(; radian > Mathf.PI * 2.0f; radian -= Mathf.PI * 2.0f);
		return radian;
	}

	/* ------------------------------------------------------------ */
	/* パーツのスケールを決める
	/* ------------------------------------------------------------ */
	private Vector3 CalcScale(float radian) {
		// |sin(θ/2)| is 0 at the front and 1 at the back; a depth scale of 0.5 at π/2 gives 1 −
		// 0.5 × 0.707 ≈ 0.646.
		Vector3 dif = Vector3.one - this.m_depthScale;
		return Vector3.one - dif * Mathf.Abs(Mathf.Sin(radian * 0.5f));
	}

	/* ------------------------------------------------------------ */
	/* パーツの位置を決める
	/* ------------------------------------------------------------ */
	private Vector3 CalcPosition(float radian, Vector3 scale) {
		Vector3 position = Vector3.zero;

		// The front part (θ = 0) sits at -radius.z, and the cross axis shifts by up to its radius
		// toward the back. Horizontal with radius (100, 20, 50) and scale one at θ = π/2 gives
		// (100, about 14.1, 0).
		if(IsVertical == true) {
			position = new Vector3(
				this.m_radius.x * Mathf.Abs(Mathf.Sin(radian * 0.5f)),
				this.m_radius.y * Mathf.Sin(radian) * scale.y,
				-this.m_radius.z * Mathf.Cos(radian) * scale.z
			);
		} else {
			position = new Vector3(
				this.m_radius.x * Mathf.Sin(radian) * scale.x,
				this.m_radius.y * Mathf.Abs(Mathf.Sin(radian * 0.5f)),
				-this.m_radius.z * Mathf.Cos(radian) * scale.z
			);
		}

		return position;
	}

	/* ------------------------------------------------------------ */
	/* パーツのラジアンを計算する
	/* ------------------------------------------------------------ */
	private void CalcPartsRadian() {
		this.m_partsRadian.Clear();
		for(int i = 0; i < this.m_parts.Count; i++) {
			this.m_partsRadian.Add(PartsDiffRadian * i);
		}
	}

	private void DirectMove(float radian, bool isMoveLimit) {
		// The limit is measured from the unwrapped current angle: with MaxRadian 0.349, a move
		// from 1.0 toward 2.0 stops at 1.349.
		if(isMoveLimit == true) {			// 最大移動量で補正する場合
			if(this.m_radian < radian) {
				radian = Mathf.Clamp(radian, this.m_radian, this.m_radian + MaxRadian);
			} else {
				radian = Mathf.Clamp(radian, this.m_radian - MaxRadian, this.m_radian);
			}
		}
		this.m_radian = ClampRadian(radian);

		this.m_isUpdateParts = true;
	}

	private void InterpolateMove(float from, float to, bool isMoveLimit) {
		// SpringLerp moves part of the way each frame, depending on Strength and the frame time;
		// DirectMove then adds the optional step limit.
		DirectMove(NGUIMath.SpringLerp(from, to, Strength, Time.deltaTime), isMoveLimit);
	}

	/* ------------------------------------------------------------ */
	/* 初期化状態
	/* ------------------------------------------------------------ */
	private void StateInit() {
		// Re-applying the current angle wraps it and flags a relayout.
		this.m_dragDistance = 0.0f;
		this.m_dragTotal = 0.0f;

		DirectMove(this.m_radian, false);
		State = StateIdle;
	}

	/* ------------------------------------------------------------ */
	/* 待機状態
	/* ------------------------------------------------------------ */
	private void StateIdle() {
	}

	/* ------------------------------------------------------------ */
	/* プレス状態
	/* ------------------------------------------------------------ */
	private void StatePress() {
		if(this.m_dragTotal > GarbezaUIResolution.TouchMargin) {
			State = StateDrag;
			State();
		}
	}

	/* ------------------------------------------------------------ */
	/* ドラッグ状態
	/* ------------------------------------------------------------ */
	private void StateDrag() {
		// A start of 0 with a distance of 30 gives about 0.524 radians; negative results wrap
		// through ClampRadian.
		DirectMove(this.m_startRadian + this.m_dragDistance * Mathf.Deg2Rad, false);
	}

	/* ------------------------------------------------------------ */
	/* スクロール状態
	/* ------------------------------------------------------------ */
	private void StateMove() {
		// In radians; once within this distance the ring snaps exactly to the target and goes
		// idle.
		const float Threshold = 0.01f;
		if(Mathf.Abs(this.m_endRadian - this.m_radian) > Threshold) {	// 移動中
			InterpolateMove(this.m_radian, this.m_endRadian, true);
		} else {														// 移動終了
			DirectMove(this.m_endRadian, true);
			State = StateIdle;
		}
	}

}
