// Stand-in for the NGUI UI kit: layout (grid, scroll view, wrap content, centre on child); position math only.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	/// <summary>Cells per row (per column when vertical); 0 for no limit.</summary>
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;

	/// <summary>The children that take a cell, in cell order.</summary>
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf)
			{
				list.Add(t);
			}
		}
		if (sorting == Sorting.Alphabetic)
		{
			list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		}
		return list;
	}

	public void AddChild(Transform t)
	{
		if (t != null)
		{
			t.parent = transform;
			Reposition();
		}
	}

	/// <summary>Child n goes to its cell: columns cellWidth apart to the right, rows cellHeight apart downwards.</summary>
	public void Reposition()
	{
		List<Transform> list = GetChildList();
		int x = 0;
		int y = 0;
		for (int i = 0; i < list.Count; i++)
		{
			Transform t = list[i];
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public UIProgressBar verticalScrollBar;

	UIPanel mPanel;
	bool mStartKept;
	Vector3 mStartPosition;
	Vector2 mStartOffset;
	bool mPressed;

	/// <summary>The panel that clips the view (added if the object has none).</summary>
	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				UIPanel[] panels = GetComponents<UIPanel>();
				mPanel = panels.Length > 0 ? panels[0] : gameObject.AddComponent<UIPanel>();
			}
			return mPanel;
		}
	}

	void Awake()
	{
		KeepStart();
	}

	void KeepStart()
	{
		if (!mStartKept)
		{
			mStartKept = true;
			mStartPosition = transform.localPosition;
			mStartOffset = panel.clipOffset;
		}
	}

	/// <summary>Moves the content by relative; the clip region follows the other way.</summary>
	internal void MoveRelative(Vector3 relative)
	{
		KeepStart();
		transform.localPosition += relative;
		Vector2 offset = panel.clipOffset;
		offset.x -= relative.x;
		offset.y -= relative.y;
		panel.clipOffset = offset;
	}

	/// <summary>Back to where the view started, scroll bar at its start.</summary>
	public void ResetPosition()
	{
		KeepStart();
		transform.localPosition = mStartPosition;
		panel.clipOffset = mStartOffset;
		if (verticalScrollBar != null)
		{
			verticalScrollBar.value = 0f;
		}
	}

	/// <summary>Content is not measured, so the view stays where it is.</summary>
	public void UpdatePosition()
	{
	}

	/// <summary>Content is not measured, so the scroll bars keep their values.</summary>
	public void UpdateScrollbars()
	{
	}

	public void Press(bool pressed)
	{
		mPressed = pressed;
	}
}

public class UIDragScrollView : MonoBehaviour
{
}

public class UIWrapContent : MonoBehaviour
{
	public int itemSize = 100;
	public bool horizontal = true;

	/// <summary>Orders the children by name and lays them out again.</summary>
	public void SortAlphabetically()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			list.Add(transform.GetChild(i));
		}
		list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for (int i = 0; i < list.Count; i++)
		{
			list[i].SetSiblingIndex(i);
		}
		WrapContent();
	}

	/// <summary>Child n goes n * itemSize along the axis (right, or down when not horizontal).</summary>
	public void WrapContent()
	{
		int n = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf)
			{
				continue;
			}
			float z = t.localPosition.z;
			t.localPosition = horizontal ? new Vector3(itemSize * n, 0f, z) : new Vector3(0f, -itemSize * n, z);
			n++;
		}
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;
	public SpringPanel.OnFinished onFinished;

	GameObject mCentered;

	public GameObject centeredObject { get { return mCentered; } }

	// The grid starts centred on its nearest child (screens read their first choice from onCenter).
	void Start()
	{
		Recenter();
	}

	/// <summary>Centres the active child nearest to the centre of the view.</summary>
	public void Recenter()
	{
		UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
		Transform best = null;
		float bestDistance = float.MaxValue;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy)
			{
				continue;
			}
			float d = view != null ? OffsetFromCentre(view, t).sqrMagnitude : i;
			if (d < bestDistance)
			{
				bestDistance = d;
				best = t;
			}
		}
		if (best != null)
		{
			CenterOn(best);
		}
	}

	/// <summary>Moves the view at once so target is in its centre, then raises onCenter and onFinished.</summary>
	public void CenterOn(Transform target)
	{
		if (target == null)
		{
			return;
		}
		UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (view != null)
		{
			view.MoveRelative(-OffsetFromCentre(view, target));
		}
		mCentered = target.gameObject;
		if (onCenter != null)
		{
			onCenter(mCentered);
		}
		if (onFinished != null)
		{
			onFinished();
		}
	}

	static Vector3 OffsetFromCentre(UIScrollView view, Transform target)
	{
		Vector4 clip = view.panel.finalClipRegion;
		Vector3 local = view.transform.InverseTransformPoint(target.position);
		return new Vector3(local.x - clip.x, local.y - clip.y, 0f);
	}
}

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();
}
