using UnityEngine;

public class SingleUnitInput : MonoBehaviour, UnitInput {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Implements UnitInput with no action on click.
	/// </summary>
	public void UIClick(GarbezaUIButton btn)	{
	}
}
