/*
 * Waits one frame at a time until the current scene has a StageManager. It then asks that manager
 * to create one of two stages, picked by GameSettings.isShow3DModel, each with its own position
 * and rotation. Finally it shrinks the created object to 0.015 of its size on every axis.
 */
using UnityEngine;
using System.Collections;

class MainView3D : MonoBehaviour
{
	/// <summary>
	/// Start runs as a coroutine, and yield return 0 resumes it on the next frame, so the loop
	/// looks up the StageManager once per frame and never gives up.
	/// </summary>
	IEnumerator Start()
	{
		// Stage生成完了待ち
		while( Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>() == null )
		{
			// 1f待つ
			yield return 0;
		}

		// create
		string stageName = string.Empty;
		Vector3 stagePos = Vector3.zero;
		Quaternion stageQua = Quaternion.identity;
		if( GameSettings.isShow3DModel )
		{
			stageName = "FldB0500";
			stagePos = new Vector3( 37.5f , -0.1f , -57.5f );
			stageQua = Quaternion.Euler( new Vector3( 0f , -90f , 0f ) );
		}
		else
		{
			stageName = "map01_c";
			stagePos = new Vector3( 5.5f , 0f , -12f );
			stageQua = Quaternion.Euler( new Vector3( 90f, 90f, 0f ) );
		}

		GameObject stage = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().CreateStage( stageName , stagePos , stageQua );
		// The same uniform scale is applied whichever stage was created, after CreateStage has
		// placed and rotated it.
		stage.transform.localScale = new Vector3( 0.015f , 0.015f , 0.015f );
	}
}
