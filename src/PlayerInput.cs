using UnityEngine;

/// <summary>
/// Where and how a player character was last ordered (SinglePlayerInput).
/// </summary>
public interface PlayerInput
{
	/// <summary>
	/// True once for each new order.
	/// </summary>
	bool IsTouched();
	TouchType GetTouchType();
	/// <summary>
	/// The screen position of the last order.
	/// </summary>
	Vector3 GetInput();
	void Clear();
}
