/*
 * Forwards NGUI press and drag events received on this object's BoxCollider to a target
 * IGarbezaUIScroll, converting each drag delta with GarbezaUIResolution.ToBaseSizeDelta; while
 * Target is null the events are dropped.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class GarbezaUIScrollController : MonoBehaviour {
	[SerializeField]
	private IGarbezaUIScroll m_target = null;					// 操作対象

	private bool m_canDrag = false;							// マルチタッチでバグるのでドラッグを制限する為

	/* ------------------------------------------------------------ */
	/* パブリックアクセサ
	 ------------------------------------------------------------ */
	public IGarbezaUIScroll Target {
		get { return this.m_target; }
		set { this.m_target = value; }
	}

	/* ------------------------------------------------------------ */
	/* 初期化
	 ------------------------------------------------------------ */
	void Start() {
	}

	/* ------------------------------------------------------------ */
	/* 動的更新
	 ------------------------------------------------------------ */
	void Update() {
		/* マルチタッチでドラッグイベントが２回発生するのでその対策
		 ----------------------------------------------------- */
		this.m_canDrag = true;		// 各フレームで最初のドラッグを許容する
	}

	/* ------------------------------------------------------------ */
	/* プレスイベント
	 ------------------------------------------------------------ */
	void OnPress(bool pressed) {
		// Presses are forwarded without the per-frame limit.
		if(Target != null)
			Target.Press(pressed);
	}

	/* ------------------------------------------------------------ */
	/* ドラッグイベント
	 ------------------------------------------------------------ */
	void OnDrag(Vector2 delta) {
		if(Target != null) {
			// Only the first drag event of a frame reaches the target; later ones are dropped
			// until Update sets the flag again.
			if(this.m_canDrag == true) {
				Target.Drag(GarbezaUIResolution.ToBaseSizeDelta(delta));
			}
			this.m_canDrag = false;
		}
	}
}
