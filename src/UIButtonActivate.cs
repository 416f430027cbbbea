using UnityEngine;

/// <summary>
/// Very simple script that activates or deactivates an object when the button is clicked.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	/// <summary>
	/// Target object that will get activated or deactivated.
	/// </summary>

	public GameObject target;

	/// <summary>
	/// Whether the target object will be activated or deactivated.
	/// </summary>

	public bool state = true;

	void OnClick ()
	{
		// Sets the target to the given state rather than toggling it, and does nothing when no
		// target is assigned.
		if (target != null) NGUITools.SetActive(target, state);
	}
}
