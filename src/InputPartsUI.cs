/*
 * Turns NGUI press, drag and click events on its collider into press, drag, click, double-tap and
 * long-tap callbacks. The current state is held as a delegate: Update calls it every frame and
 * OnDrag calls it once per drag event. OnPress moves between press and idle, and records the old
 * state so OnClick and IsDrop can tell how the touch ended.
 */
using UnityEngine;
using System;

public class InputPartsUI : MonoBehaviour {

	public const float LongTapTime = 0.5f;
	public const float DoubleTapTime = 0.2f;
	private float m_longTapTime = 0f;
	private float m_clickStartTime = 0f;
	private float m_clickEndTime = 0f;

	private Vector2 m_dragDistance = Vector2.zero;
	private Vector2 m_dragDelta = Vector2.zero;
	private Vector2 m_oldPos = Vector2.zero;

	public Vector2 oldpos() { return m_oldPos;}
	public Vector2 dragDistance() { return m_dragDistance;}
	
	public Action<InputPartsUI, bool> PressCallback { get; set; }
	public Action<InputPartsUI, Vector2> DragCallback { get; set; }
	public Action<InputPartsUI> ClickCallback { get; set; }
	public Action<InputPartsUI> DoubleTapCallback { get; set; }
	public Action<InputPartsUI> LongTapCallback { get; set; }

	public bool IsIdle
	{
		get{ return State == StateIdle; }
	}
	public bool IsPress
	{
		get{ return State == StatePress; }
	}
	public bool IsLongTap
	{
		get{ return State == StateLongTap; }
	}
	public bool IsDrag
	{
		get{ return State == StateDrag; }
	}
	
	/// <summary>
	/// True after a drag or a long tap has just been released.
	/// </summary>
	public bool IsDrop
	{
		get{ return (OldState == StateDrag || OldState == StateLongTap) && State == StateIdle; }
	}
	
	public bool IsColliderEnable {
		get {
			return m_collider.enabled;
		}
		set {
			m_collider.enabled = value;
		}
	}
	private Collider m_collider = null;
	private Action State { get; set; }
	private Action OldState { get; set; }

	
	protected virtual void Awake()
	{
		// When no collider exists, NGUI adds one sized to the widget so touch events can reach
		// this object.
		m_collider = GetComponent<Collider>();
		
		if (m_collider == null)
		{
			NGUITools.AddWidgetCollider(this.gameObject);
			m_collider = gameObject.GetComponent<Collider>();
		}
	}
	
	protected virtual void Update()
	{
		if (State != null)
			State();
	}
	
	protected virtual void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			m_dragDelta = Vector2.zero;
			m_dragDistance = Vector2.zero;
			m_longTapTime = 0f;
			State = StatePress;
		}
		else
		{
			// The old state is kept so OnClick only fires for a release straight from the press
			// state, not after a drag or long tap.
			OldState = State;
			State = StateIdle;
		}
		
		if (PressCallback != null)
			PressCallback(this, isPressed);
	}
	
	protected virtual void OnDrag(Vector2 delta)
	{
		// The delta is scaled to base resolution before it is summed. The distance total decides
		// the drag threshold, and the delta total is what gets handed to DragCallback.
		delta = GarbezaUIResolution.ToBaseSizeDelta(delta);
		
		m_dragDelta += delta;
		m_dragDistance += delta;
		State();
	}
	
	protected virtual void OnClick()
	{
		if (OldState == StatePress)
		{
			// A double tap needs an earlier click time, which is only recorded after ClickCallback
			// has run. For example, a first click at 10.00 s and a second at 10.15 s give 0.15 ≤
			// 0.2, which is a double tap. A second click at 10.30 s resets the timer and counts as
			// a new single click.
			if(m_clickStartTime > 0f){
				m_clickEndTime = Time.realtimeSinceStartup;
				float duaration = m_clickEndTime - m_clickStartTime;
				if(DoubleTapCallback != null && duaration <= DoubleTapTime){
					m_oldPos = Input.mousePosition;
					DoubleTapCallback(this);
					return;
				}else{
					m_clickStartTime = 0f;
					m_clickEndTime = 0f;
				}
			}
			if (ClickCallback != null)
			{
				m_oldPos = Input.mousePosition;
				ClickCallback(this);
				m_clickStartTime = Time.realtimeSinceStartup;
			}
		}
	}
	
	private void StateIdle()
	{}
	
	/// <summary>
	/// If the drag threshold and the 0.5 s long-tap time are both passed in one frame, the long-tap
	/// state wins because it is assigned last. Leaving the press state makes LongTapCallback fire
	/// only once per press.
	/// </summary>
	private void StatePress()
	{
		if (m_dragDistance.magnitude > GarbezaUIResolution.TouchMargin)
			State = StateDrag;
		
		m_longTapTime += Time.deltaTime;
		if (m_longTapTime >= LongTapTime)	{
			if (LongTapCallback != null){
				LongTapCallback(this);
			}
			State = StateLongTap;
		}
	}
	
	private void StateLongTap()
	{}
	
	private void StateDrag()
	{
		// Sends the delta gathered since the last delivery, then resets it to zero.
		if (DragCallback != null && m_dragDelta.magnitude > 0f)
		{
			DragCallback(this, m_dragDelta);
			m_dragDelta = Vector2.zero;
		}
	}
}
