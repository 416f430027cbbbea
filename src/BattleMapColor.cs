/*
 * Drives one map's colour fade. OnInitialize wraps the model's materials in a MapFade set to
 * per-material mode, fading between white and the MapFadeInfo colour. OnStart darkens toward that
 * colour, OnEnd returns to white, and Update advances the fade each frame once info exists.
 */
using UnityEngine;

public class BattleMapColor : MonoBehaviour
{
	private MapFadeInfo mInfo;
	private MapFade mCtrl;

	void Start() {
		Toolbox.Get<SceneManager>().CurrentScene.Set( this );
	}
	//各Mapが持つ

	public void OnInitialize( GameObject aModelRoot, MapFadeInfo aInfo ) {
		mInfo = aInfo;
		if( aModelRoot == null ){
			aModelRoot = this.gameObject;
		}
		BattleConsole.Log( "MapFadeName : " + aModelRoot.name, true );
		mCtrl = new MapFade();
		mCtrl.OnInitialize( aModelRoot, null );
		mCtrl.IsModeGlobal( false );

		mCtrl.FadeInColor( Color.white );
		mCtrl.FadeOutColor( mInfo.mColor );
	}
	/// <summary>
	/// Durations in aInfo are read later, when OnStart or OnEnd run.
	/// </summary>
	public void OnUpdateInfo( MapFadeInfo aInfo ) {
		mInfo = aInfo;
		mCtrl.FadeOutColor( mInfo.mColor );
	}
	public void OnStart() {

		if( mInfo == null ) {
			return;
		}

		mCtrl.FadeOut( mInfo.mFadeOutSec );
	}
	public void OnEnd() {
		if( mInfo == null ) {
			return;
		}

		mCtrl.FadeIn( mInfo.mFadeInSec );
	}
	public void OnReset() {
		mCtrl.Reset();
	}


	public void OnDebugUpdate( MapFadeInfo aInfo ) {
		mInfo = aInfo;
	}


	//------------------------------
	void Update() {
		if( mInfo == null ) {
			return;
		}
		mCtrl.Update();
	}
}

[System.Serializable]
public class MapFadeInfo
{
	public Color mColor = new Color( 0.1f, 0.1f, 0.1f, 1.0f );
	public float mFadeOutSec = 0.5f;
	public float mFadeInSec = 0.5f;
}
