// Stand-in for the NGUI UI kit: UICamera (taps and typed text reach objects as a touch would), UIInput, UIPopupList.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>A touch, as handlers read it while it is being handled.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public GameObject current;
	}

	static readonly List<UICamera> mList = new List<UICamera>();
	static GameObject mPressed;

	/// <summary>Layers whose objects take touches.</summary>
	public LayerMask eventReceiverMask = -1;
	/// <summary>Whether a touch is taken while another touch is down.</summary>
	public bool allowMultiTouch = true;

	/// <summary>The touch being handled, null between touches.</summary>
	public static MouseOrTouch currentTouch;
	/// <summary>World position of the last touch.</summary>
	public static Vector3 lastWorldPosition;

	void OnEnable()
	{
		if (!mList.Contains(this))
		{
			mList.Add(this);
		}
	}

	void OnDisable()
	{
		mList.Remove(this);
	}

	/// <summary>The first enabled UI camera whose camera draws that layer, or null.</summary>
	public static UICamera FindCameraForLayer(int layer)
	{
		for (int i = 0; i < mList.Count; i++)
		{
			Camera cam = mList[i] != null && mList[i].isActiveAndEnabled ? mList[i].GetComponent<Camera>() : null;
			if (cam != null && (cam.cullingMask & (1 << layer)) != 0)
			{
				return mList[i];
			}
		}
		return null;
	}

	public static bool IsPressed(GameObject go)
	{
		return go != null && mPressed == go;
	}

	/// <summary>
	/// A tap on target, as a touch does it: OnPress(true), OnPress(false), then OnClick, each sent with
	/// SendMessage (no receiver required). Nothing happens, and false is returned, when the object is
	/// missing or inactive, when it has colliders and all are off, or when no enabled UICamera takes
	/// touches on its layer (while any UICamera is enabled; one that does not allow multi-touch takes
	/// none while another touch is down).
	/// </summary>
	public static bool Tap(GameObject target)
	{
		if (target == null || !target.activeInHierarchy || !Reaches(target))
		{
			return false;
		}
		lastWorldPosition = target.transform.position;
		currentTouch = new MouseOrTouch();
		currentTouch.current = target;
		try
		{
			mPressed = target;
			target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			mPressed = null;
			if (target != null)
			{
				target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			}
			if (target != null && target.activeInHierarchy)
			{
				target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
		}
		finally
		{
			mPressed = null;
			currentTouch = null;
		}
		return true;
	}

	/// <summary>
	/// A finger held down on target (OnPress(true)) or lifted from it (OnPress(false), no click: a drag's release); a
	/// press reaches the object as a tap does (false when it does not).
	/// </summary>
	public static bool Press(GameObject target, bool down)
	{
		if (target == null || (down && (!target.activeInHierarchy || !Reaches(target))))
		{
			return false;
		}
		mPressed = down ? target : null;
		target.SendMessage("OnPress", down, SendMessageOptions.DontRequireReceiver);
		return true;
	}

	/// <summary>The held finger moved by delta (pixels) over target: OnDrag(delta).</summary>
	public static void Drag(GameObject target, Vector2 delta)
	{
		if (target != null)
		{
			target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Types text into the UIInput on target (or below it): its value becomes the text, raising
	/// onChange, then it is submitted, raising onSubmit, as pressing return does. With no UIInput there,
	/// the text goes to the on-screen keyboard the game opened, if one is open.
	/// </summary>
	public static bool TypeText(GameObject target, string text)
	{
		if (target == null || !target.activeInHierarchy)
		{
			return false;
		}
		// Only an input that is there (GetComponentInChildren would make one on a placeholder).
		UIInput[] inputs = target.GetComponentsInChildren<UIInput>();
		if (inputs.Length == 0)
		{
			return UnityEngine.StandIn.Keyboard.Type(text);
		}
		UIInput input = inputs[0];
		input.value = text;
		input.Submit();
		return true;
	}

	static bool Reaches(GameObject target)
	{
		// A widget scaled to nothing (a window before it scales in) has no area to touch.
		for (Transform t = target.transform; t != null; t = t.parent)
		{
			if (t.localScale == Vector3.zero)
			{
				return false;
			}
		}
		Collider[] colliders = target.GetComponents<Collider>();
		if (colliders.Length > 0)
		{
			bool on = false;
			for (int i = 0; i < colliders.Length; i++)
			{
				on |= colliders[i].enabled;
			}
			if (!on)
			{
				return false;
			}
		}
		bool anyCamera = false;
		for (int i = 0; i < mList.Count; i++)
		{
			UICamera cam = mList[i];
			if (cam == null || !cam.isActiveAndEnabled)
			{
				continue;
			}
			anyCamera = true;
			if ((cam.eventReceiverMask.value & (1 << target.layer)) != 0 && (mPressed == null || cam.allowMultiTouch))
			{
				return true;
			}
		}
		return !anyCamera;
	}
}

public class UIInput : MonoBehaviour
{
	public enum InputType
	{
		Standard,
		AutoCorrect,
		Password,
	}

	public enum KeyboardType
	{
		Default,
		ASCIICapable,
		NumbersAndPunctuation,
		URL,
		NumberPad,
		PhonePad,
		NamePhonePad,
		EmailAddress,
	}

	public enum Validation
	{
		None,
		Integer,
		Float,
		Alphanumeric,
		Username,
		Name,
	}

	[SerializeField] string mValue = "";

	public UILabel label;
	public string defaultText = "";
	public int characterLimit;
	public InputType inputType = InputType.Standard;
	public KeyboardType keyboardType = KeyboardType.Default;
	public Validation validation = Validation.None;
	public Color activeTextColor = Color.white;
	public Color caretColor = new Color(1f, 1f, 1f, 0.8f);
	public Color selectionColor = new Color(1f, 0.875f, 0.553f, 0.5f);
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>The text; a change is shown on the label and raises onChange.</summary>
	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit)
			{
				v = v.Substring(0, characterLimit);
			}
			if (v == mValue)
			{
				return;
			}
			mValue = v;
			if (label != null)
			{
				label.text = v;
			}
			EventDelegate.Execute(onChange);
		}
	}

	/// <summary>What pressing return does: raises onSubmit.</summary>
	public void Submit()
	{
		EventDelegate.Execute(onSubmit);
	}
}

public class UIPopupList : MonoBehaviour
{
	/// <summary>The list whose onChange is being raised.</summary>
	public static UIPopupList current;

	[SerializeField] string mValue;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>The selection; a change raises onChange.</summary>
	public string value
	{
		get { return mValue; }
		set
		{
			if (value == mValue)
			{
				return;
			}
			mValue = value;
			UIPopupList previous = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = previous;
			}
		}
	}

	public void Clear()
	{
		items.Clear();
	}
}
