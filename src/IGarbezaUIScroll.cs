using System;
using UnityEngine;

/// <summary>
/// Base of the free, page and ring scrolls: GarbezaUIScrollController passes presses and drags on.
/// </summary>
public abstract class IGarbezaUIScroll : MonoBehaviour
{
	[SerializeField]
	private bool m_isHorizontal = true;

	public bool IsHorizontal
	{
		get { return m_isHorizontal; }
		set { m_isHorizontal = value; }
	}

	public bool IsVertical
	{
		get { return !m_isHorizontal; }
		set { m_isHorizontal = !value; }
	}

	public Action<IGarbezaUIScroll, bool> PressCallback { get; set; }

	public Action<IGarbezaUIScroll, Vector2> DragCallback { get; set; }

	public abstract void Press(bool isPressed);

	public abstract void Drag(Vector2 delta);
}
