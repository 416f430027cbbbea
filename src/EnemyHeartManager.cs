using UnityEngine;

public class EnemyHeartManager : HeartManager
{
	public EnemyHeartManager()
	{
	}

	// Use this for initialization
	void Start()
	{
		// Registers itself so other components can look it up through the scene.
		Toolbox.Get<SceneManager>().CurrentScene.Set(this);
	}
}
