/*
 * Switches to NextScene on each update; NextScene is the home scene unless a subclass overrides
 * it.
 */
using UnityEngine;

public class SceneLoadResource : SceneBase
{
	protected virtual string NextScene { get { return SceneType.SceneHome.ToString (); } }
	protected override void OnCreate()
	{
	}

	protected override bool OnInitialize()
	{	
		return true; 
	}

	protected override bool OnStart()
	{
		return true;
	}

	protected override void OnUpdate()
	{
		SceneChange();
	}

	protected override bool OnTerminate()
	{
		return true;
	}


	/// <summary>
	/// シーンをロードして切り替える
	/// </summary>
	private void SceneChange()
	{
		SceneManager.SetScene(NextScene);
	}

}
