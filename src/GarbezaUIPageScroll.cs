/*
 * Scrolls its own transform one page at a time along one axis, chosen by IsHorizontal, where page
 * n sits at x = -n·PageSize or y = +n·PageSize. The current state is an Action that Update calls
 * each frame. Reload sets StateInit, which snaps to the current page and then goes idle.
 * Press(true) records the start position and enters StatePress. Drag adds up the deltas and runs
 * the state, which switches to StateDrag past the touch margin and then follows the finger.
 * Releasing picks a page from the signed drag distance, and ScrollPage sets the target so that
 * StateMove springs toward it.
 */
using System;
using UnityEngine;

/// <summary>
/// ページ単位のスクロールクラス
/// </summary>
public class GarbezaUIPageScroll : IGarbezaUIScroll
{
	/// <summary>
	/// This is the spring strength passed to NGUIMath.SpringLerp; higher values reach the target
	/// page faster.
	/// </summary>
	const float Strength = 13.5f;

    /// <summary>
    /// スクロールコールバックデリゲート
    /// </summary>
    /// <param name="scroll">スクロール自身</param>
    /// <param name="page">現在のページ</param>
    public delegate void ScrollDelegate( GarbezaUIPageScroll scroll, int page );
	
	public int PageNum
	{
		get { return m_pageNum; }
		// Negative counts are clamped to 0.
		set { m_pageNum = Mathf.Clamp( value, 0, int.MaxValue ); }
	}
	public int PageSize
	{
		get { return m_pageSize; }
		set { m_pageSize = value; }
	}
	public int Page
	{
		get { return m_page; }
	}
	public float Position
	{
		get { return m_position; }
	}
	/// <summary>
	/// Delegate equality compares target and method, so a newly made delegate for the same method
	/// equals the one stored in State.
	/// </summary>
	public bool IsIdle		{ get { return this.State == new Action(StateIdle); } }
	public bool IsPress		{ get { return this.State == new Action(StatePress); } }
	public bool IsDrag		{ get { return this.State == new Action(StateDrag); } }
	public bool IsMove		{ get { return this.State == new Action(StateMove); } }
	/// <summary>
	/// True while the current axis position is more than TouchMargin away from the last target set
	/// by ScrollPage.
	/// </summary>
	public bool IsScrolling	{ get { return Mathf.Abs( m_endPosition - (IsHorizontal ? transform.localPosition.x : transform.localPosition.y) ) > GarbezaUIResolution.TouchMargin;	} }

	public ScrollDelegate ScrollCallback { get; set; }
	
	Action State { get; set; }
	
	[SerializeField] int m_pageNum;
	[SerializeField] int m_pageSize;
	int m_page;
	
	float m_position;
	float m_startPosition;
	float m_endPosition;
	float m_dragDistance;
	float m_dragTotal;
	
	// 初期化
	void Start()
	{
		// A state set before Start, for example by SetPage, is kept rather than reset.
		if ( State == null )
		{
			Reload();
		}
	}
	
	// アップデート   
	void Update()
	{
		if( State != null )
		{
			State();
		}
	}
	
	/// <summary>
	/// 押した／離した際の処理
	/// </summary>
	/// <param name="isPressed">押されたかどうか</param>
	public override void Press( bool isPressed )
	{
		if ( this.enabled && this.gameObject.activeInHierarchy )
		{
			// With one page or fewer, presses do not start a drag or a page change, but
			// PressCallback still fires.
			if ( m_pageNum > 1 )
			{
				if ( isPressed )
				{
					m_dragTotal = 0;
					m_dragDistance = 0;
					if ( IsHorizontal )
					{
						m_startPosition = transform.localPosition.x;
					}
					else
					{
						m_startPosition = transform.localPosition.y;
					}
					State = new Action(StatePress);
				}
				else
				{
					int page = 0;
					// A drag shorter than twice TouchMargin keeps the current page. With
					// TouchMargin 10, a horizontal drag of -15 stays on the page and -25 moves to
					// Page + 1.
					if ( Mathf.Abs( m_dragDistance ) < GarbezaUIResolution.TouchMargin * 2f )
					{
						page = Page;
					}
					else if ( IsHorizontal )
					{
						if ( m_dragDistance < 0f )
						{
							page = Page + 1;
						}
						else
						{
							page = Page - 1;
						}
					}
					else
					{
						// On the vertical axis a positive distance moves forward, because pages
						// lie at increasing y.
						if ( m_dragDistance >= 0f )
						{
							page = Page + 1;
						}
						else
						{
							page = Page - 1;
						}
					}
					// ScrollPage clamps the result, so a drag at the first or last page stays in
					// range.
					ScrollPage( page );
				}
			}
			
			if ( PressCallback != null )
			{
				PressCallback( this, isPressed );
			}
		}
	}
	
	public override void Drag( Vector2 delta )
	{
		if ( this.enabled && this.gameObject.activeInHierarchy )
		{
			// Deltas count only while pressed or dragging. State() runs right away so StatePress
			// can switch to dragging in the same call.
			if ( State == new Action(StatePress) || State == new Action(StateDrag) )
			{
				if ( IsHorizontal )
				{
					m_dragTotal += Mathf.Abs( delta.x );
					m_dragDistance += delta.x;
				}
				else
				{
					m_dragTotal += Mathf.Abs( delta.y );
					m_dragDistance += delta.y;
				}
				
				State();
				
				if ( DragCallback != null )
				{
					DragCallback( this, delta );
				}
			}
		}
	}
	
	/// <summary>
	/// ページを上書きして再構築します
	/// </summary>
	/// <param name="newPage"></param>
	public void SetPage( int newPage )
	{
		// newPage is stored unclamped; DirectMove clamps only the resulting position.
		m_page = newPage;
        Reload();
		// StateInit runs immediately, so the jump happens in this call and not on the next Update.
		State();
	}

	/// <summary>
	/// 指定ページに遷移する
	/// </summary>
	/// <param name="newPage"></param>
	public void ScrollPage( int newPage )
	{
		if ( this.enabled && this.gameObject.activeInHierarchy )
		{
			if ( m_pageNum > 1 )
			{
				m_page = Mathf.Clamp( newPage, 0, m_pageNum - 1 );
				if ( IsHorizontal )
				{
					// For example, with PageSize 400 and page 2 on the horizontal axis, the target
					// is -800.
					m_endPosition = -m_pageSize * Page;
				}
				else
				{
					m_endPosition = m_pageSize * Page;
				}
				State = new Action(StateMove);
			}
			else
			{
				// With a single page, everything resets to position 0 and goes idle.
				m_page = 0;
				m_position = 0.0f;
				m_startPosition = 0.0f;
				m_endPosition = 0.0f;
				State = new Action(StateIdle);
				DirectMove( 0f, false );
			}
			
			if ( ScrollCallback != null )
			{
				// Fires on both branches, with the clamped page.
				ScrollCallback( this, Page );
			}
		}
	}
	
	void Reload()
	{
		State = new Action(StateInit);
	}
	
	void DirectMove( float Position, bool isMoveLimit )
	{
		if ( isMoveLimit )
		{
			if ( m_position < Position )
			{
				// When limited, one call moves at most 106 units toward the target: from 0 toward
				// 300 it goes to 106.
				Position = Mathf.Clamp( Position, m_position, m_position + 106f );
			}
			else
			{
				Position = Mathf.Clamp( Position, m_position - 106f, m_position );
			}
		}
		
		Vector3 pivot = transform.localPosition;
		if ( IsHorizontal )
		{
			// With 3 pages of 400, x stays within -800 to 0.
			Position = Mathf.Clamp( Position, -m_pageSize * Mathf.Max( m_pageNum - 1, 0 ), 0f );
			pivot.x = Position;
		}
		else
		{
			Position = Mathf.Clamp( Position, 0f, m_pageSize * Mathf.Max( m_pageNum - 1, 0 ) );
			pivot.y = Position;
		}
		transform.localPosition = pivot;
		m_position = Position;
	}
	
	void InterpolateMove( float from, float to, bool isMoveLimit )
	{
		// SpringLerp uses Time.deltaTime, so each step covers a fraction of the remaining distance
		// scaled to the frame time.
		DirectMove( NGUIMath.SpringLerp( from, to, Strength, Time.deltaTime ), isMoveLimit );
	}
	
	void StateInit()
	{
		m_dragDistance = 0f;
		m_dragTotal = 0f;
		if ( IsHorizontal )
		{
			DirectMove( -Page * m_pageSize, false );
		}
		else
		{
			DirectMove( Page * m_pageSize, false );
		}
		State = new Action(StateIdle);
	}
	
	void StateIdle()
	{
	}
	
	void StatePress()
	{
		// The press becomes a drag once total absolute movement passes TouchMargin. The new state
		// runs at once, so the content follows the finger in the same call.
		if ( m_dragTotal > GarbezaUIResolution.TouchMargin )
		{
			State = new Action(StateDrag);
			State();
		}
	}
	
	void StateDrag()
	{
		// The position follows the finger with no per-step limit but stays clamped to the page
		// range.
		DirectMove( m_startPosition + m_dragDistance, false );
	}
	
	void StateMove()
	{
		// Within 0.01 of the target, the position snaps exactly onto it and the state goes idle.
		float length = 0.01f;
		if ( Mathf.Abs( m_endPosition - m_position ) > length )
		{
			InterpolateMove( m_position, m_endPosition, true );
		}
		else
		{
			DirectMove( m_endPosition, true );
			State = new Action(StateIdle);
		}
	}
}
