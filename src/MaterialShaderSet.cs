/*
 * Pairs a named material with eight shader slots; MapFade reads slot 0 as the base shader.
 */
using UnityEngine;

public class MaterialShaderSet {
	public string mName;
	public Material mMat;
	public int Count{
		get{
			return mCount;
		}
		set{
			mCount = value;
		}
	}
	private int mCount;
	public Shader[] mShader;

	public MaterialShaderSet(){
		mCount = 8;
		mShader = new Shader[mCount];
	}

}
