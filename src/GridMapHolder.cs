using UnityEngine;

/// <summary>
/// Scene component that keeps the battle's grid map where other managers can reach it.
/// </summary>
public class GridMapHolder : MonoBehaviour
{
	public BaseGridMap gridMap;
}
