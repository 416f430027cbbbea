/*
 * Fades a set of materials toward a colour by swapping shaders. Initialisation collects the
 * materials and registers "+ MapColor" variants of each base shader, plus keyword variants if a
 * keyword is given. Fade calls start a ColorFaderBase and queue a shader index. Update applies
 * that index, advances the fader and writes its colour to "_FadeColor", either globally or per
 * material. A completed fade-in restores index 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapFade
{
	private List<MaterialShaderSet> mList;
	private bool mIsModeGlobal = true;
	private ColorFaderBase mFader;
	private Color mFadeOutColor;
	private Color mFadeInColor;

	private int mFadeShader = 0;


	public bool OnInitialize( GameObject aRootObject, string aShaderKeyword = null) {

		List<MaterialShaderSet> sets = new List<MaterialShaderSet>();
		ShaderUtil.CollectMaterials( aRootObject, ref sets );
		return _Initialize( ref sets, aShaderKeyword );

	}
	public bool Initialize( string aMapManagerGameObjName, string aShaderKeyword = null) {

		List<MaterialShaderSet> sets = ShaderUtil.CollectMaterials2( aMapManagerGameObjName );
		return _Initialize( ref sets, aShaderKeyword );

	}
	private bool _Initialize( ref List<MaterialShaderSet> list, string aShaderKeyword ) {

		// An empty list returns false before mFader exists, so calls that use mFader need a
		// successful initialisation first.
		if( list.Count == 0 ) {
			return false;
		}

		Dictionary<string, Shader> wDic = new Dictionary<string, Shader>();
		// Keeps one entry per base shader name, taken from slot 0. A variant that Shader.Find
		// cannot find is logged and still stored as null.
		foreach( MaterialShaderSet sets in list ) {
			if( sets.mShader == null || sets.mShader[0] == null ) {
				continue;
			}
			string key = sets.mShader[0].name;
			string wName = key + " + MapColor";
			Shader sha = Shader.Find( wName );
			if( sha == null ) {
				Console.Log( "not find shader:" + wName, true );
			}
			wDic[key] = sha;
		}
		// Index 1 is the slot FadeIn and FadeOut later select; index 2, holding the keyword
		// variants, is selected by Brink.
		ShaderUtil.AttachShaderDictionary( list, wDic, 1 );


		if( aShaderKeyword != null ) {
			Dictionary<string, Shader> fDic = new Dictionary<string, Shader>();
			foreach( MaterialShaderSet sets in list ) {
				if( sets.mShader == null || sets.mShader[0] == null ) {
					continue;
				}
				string key = sets.mShader[0].name;
				string fName = key + " + " + aShaderKeyword;
				Shader sha = Shader.Find( fName );
				if( sha == null ) {
					Console.Log( "not find shader:" + fName, true );
				}
				fDic[key] = sha;
			}
			ShaderUtil.AttachShaderDictionary( list, fDic, 2 );
		}

		mList = list;

		mFader = new ColorFaderBase();
		mFadeOutColor = new Color( 0.0f, 0.0f, 0.0f, 1.0f );
		mFadeInColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f );

		mFadeShader = 0;

		return true;
	}
	public void IsModeGlobal( bool aValue ) {
		mIsModeGlobal = aValue;
	}

	//------------------------------
	public void FadeOutColor( Color aColor ) {
		mFadeOutColor = aColor;
	}
	public void FadeInColor( Color aColor ) {
		mFadeInColor = aColor;
	}
	
	/// <summary>
	/// Queued swaps happen on the next Update and only once, because mFadeShader is cleared after
	/// use.
	/// </summary>
	private void UpdateShader() {
		if( mFadeShader != 0 ) {
			ShaderUtil.SetShader( mList, mFadeShader );
		    mFadeShader = 0;
		}
	}
	
	public ColorFaderBase.nState State() {
		return mFader.State();
	}
	public bool IsBusy() {
		return mFader.IsFadeBusy();
	}
	// aSec [sec]
	public void FadeOut( float aSec ) {
		Console.Log( "FadeOut ##", true );
		mFader.FadeOut( aSec, mFadeInColor, mFadeOutColor );
		mFadeShader = 1;
	}
	public void FadeIn( float aSec ) {
		Console.Log( "FadeIn ##", true );
		mFader.FadeIn( aSec, mFadeOutColor, mFadeInColor );
		mFadeShader = 1;
	}
	public void Brink( float aSec, bool aIsOneShot ) {
		mFader.Brink( aSec, mFadeInColor, mFadeOutColor, aIsOneShot );
		mFadeShader = 2;
	}

	public void Reset() {
		mFadeShader = 0;
		ShaderUtil.SetShader( mList, mFadeShader );
		mFader.Reset();
	}
	public void Update() {

		UpdateShader();

		if( mFader.IsFadeStarted() ){
		
			mFader.Update();
			// Colour is written while the fade is busy and on every frame after it ends, so a
			// finished fade-out holds its colour.
			if( mFader.IsFadeBusy() || mFader.IsFadeEnd() ){
			
				Color c = mFader.Color();
				if( mIsModeGlobal ) {
					Shader.SetGlobalColor( "_FadeColor", c );
				}
				else{
					ShaderUtil.SetColor( "_FadeColor", mList, c );
				}
			}
			// Finishing a fade-in resets to shader index 0 and puts the fader in nNone, which
			// stops further colour writes.
			if( mFader.IsFadeInEnd() ){
				Reset();
			}
		}
	}


	private int mShaderId = 0;
	public int ShaderId() {
		return mShaderId;
	}
	/// <summary>
	/// Applies the index at once, outside the fade flow. ShaderId reports this value, not the
	/// queued fade index.
	/// </summary>
	public void DebugShaderId( int aShaderId ) {
		mShaderId = aShaderId;
		ShaderUtil.SetShader( mList, mShaderId );
	}
}
