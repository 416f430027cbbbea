using UnityEngine;

/// <summary>
/// Base of the system managers. Despite the name it is a behaviour; each manager calls
/// Toolbox.Set(this) itself once it is ready.
/// </summary>
public abstract class IToolboxSingleton : MonoBehaviour
{
	protected virtual void Awake()
	{
	}
}
