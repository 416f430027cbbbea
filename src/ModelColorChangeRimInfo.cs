/*
 * Computes animated rim lighting. Calc turns elapsed time into a 0 to 1 rate, which either
 * oscillates (cycle) or ramps up, holds and ramps down over mLife (keep). It then blends a base
 * MaterialRimInfo toward this object's colour, power and offset by that rate.
 */
using System;
using UnityEngine;

[Serializable]
public class MaterialRimInfo{
	public Color mColor = Color.white;
	public float mPower = 0.15f;
	public float mOffset = 0.0f;	// %メモ　int にすると シェーダに渡す値がおかしくなるため 0.5fくらいが動作に変化がなく 扱いやすい
}
[Serializable]
public class ModelColorChangeRimInfo {

	public enum nType {
		cycle,
		keep,
	}

	public float mOffset = 0.0f;	// %メモ　int にすると シェーダに渡す値がおかしくなるため 0.5fくらいが動作に変化がなく 扱いやすい
	public nType mType = nType.cycle;
	public Color mColor = new Color( 1,1,1, 0 );
	public float mPower = 1.5f;
	public float mHalfCycle = 0.35f;	// なるべく少ない数えてガチャつかず CPU使用率を下げる
	public float mLife = 3.5f;
	
	static private float _CalcCycle( float aTime, float aCycle ) {
		// With aCycle 0.35, time 0.175 gives 90 degrees and a rate of 0.5, and time 0.35 gives 1.
		// Later times keep following the cosine, so the rate falls back to 0 at 0.7.
		float wDeg = aTime * 180 / aCycle;
		// wDeg : 0 ... 180.
		float wVa = UnityEngine.Mathf.Cos( wDeg * UnityEngine.Mathf.Deg2Rad );
		// wVa : 1(0), ... -1(180).
		return wVa * 0.5f * -1 + 0.5f;
		// -> 0 ... 1 --> ... {return}.
	}
	static private float _CalcKeep( float aTime, float aCycle, float aLife ) {
		if( aTime < aCycle ) {
			// upper.
			return _CalcCycle( aTime, aCycle );
		}
		if( aTime > aLife - aCycle ) {
			// lower.
			float t = aLife - aTime;
			return _CalcCycle( t, aCycle );
		}
		// in the keep.
		return 1.0f;
	}
	/// <summary>
	/// Returns a new object and only reads aBase.
	/// </summary>
	private MaterialRimInfo _Lerp( float rate, ref MaterialRimInfo aBase ) {
		Color col = new Color();
		col.r = UnityEngine.Mathf.Lerp( aBase.mColor.r, mColor.r, rate );
		col.g = UnityEngine.Mathf.Lerp( aBase.mColor.g, mColor.g, rate );
		col.b = UnityEngine.Mathf.Lerp( aBase.mColor.b, mColor.b, rate );
		col.a = UnityEngine.Mathf.Lerp( aBase.mColor.a, mColor.a, rate );
		
		MaterialRimInfo info = new MaterialRimInfo{
			mColor = col,
			mPower = UnityEngine.Mathf.Lerp( aBase.mPower, mPower, rate ),
			mOffset= UnityEngine.Mathf.Lerp( aBase.mOffset, mOffset, rate ),
		};
		return info;
	}

	public MaterialRimInfo Calc( float aTime, ref MaterialRimInfo aBase ) {
		float rate = 0.0f;
		if( mType == nType.cycle ) {
			rate = _CalcCycle( aTime, mHalfCycle );
		}
		else if( mType == nType.keep ) {
			rate = _CalcKeep( aTime, mHalfCycle, mLife );
		}

		return _Lerp( rate, ref aBase );
	}

}
