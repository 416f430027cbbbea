/*
 * Base class for MonoBehaviours in the present box scene; it returns the current scene as
 * ScenePost, or null when another scene is current.
 */
using UnityEngine;

public abstract class ScenePostObject : MonoBehaviour {
	//>> ScenePost
	//--------------
	protected static ScenePost scene {
		get {
			var scene = Toolbox.Get<SceneManager>().CurrentScene;
			return scene as ScenePost;
		}
	}
	///<< ScenePost
	//--------------
}
