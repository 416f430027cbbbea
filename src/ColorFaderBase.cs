/*
 * Interpolates a colour over time as a small state machine. FadeIn, FadeOut or Brink set a start
 * colour, an end colour and a duration. Each Update then advances by Time.deltaTime, and Color()
 * returns the current value. Fades stop on their end colour and enter an End state; Brink loops
 * unless it is one-shot.
 */
using UnityEngine;

public class ColorFaderBase {

	public enum nState {
		nNone,
		nFadeOut,
		nFadeOutEnd,
		nFadeIn,
		nFadeInEnd,
		nBrink,
	};
	private float mTargetSec = 1.0f;
	private float mTimer;
	private Color mStartColor;
	private Color mNowColor = new Color();
	private Color mEndColor;
	private nState mState;
	private bool mbIsOneShot;

	private void _Start( float aSec, Color aStartColor, Color aEndColor ){
		mTimer = 0;
		mTargetSec = aSec;

		mStartColor = aStartColor;
		mEndColor = aEndColor;
		mNowColor.r = aStartColor.r;
		mNowColor.g = aStartColor.g;
		mNowColor.b = aStartColor.b;
		mNowColor.a = aStartColor.a;

		mbIsOneShot = false;
	}
	public nState State( ) {
		return mState;
	}
	public void FadeIn( float aSec, Color aStartColor, Color aEndColor ){

		_Start( aSec, aStartColor, aEndColor );
		mState = nState.nFadeIn;
	}
	public void FadeOut( float aSec, Color aStartColor, Color aEndColor ){

		_Start( aSec, aStartColor, aEndColor );
		mState = nState.nFadeOut;
	}
	public void Brink( float aSec, Color aStartColor, Color aEndColor, bool aIsOneShot ){

		_Start( aSec, aStartColor, aEndColor );
		mState = nState.nBrink;

		mbIsOneShot = aIsOneShot;
	}
	/// <summary>
	/// Returns true only on the frame a fade or a one-shot blink finishes. In nNone or an End state
	/// it changes nothing.
	/// </summary>
	public bool Update() {

		if( mState == nState.nBrink ) {
			// This check runs before the timer advances, so a one-shot blink ends one frame after
			// a full period. It keeps the colour last computed, which is near the start colour.
			if( mbIsOneShot && mTimer >= mTargetSec ) {
				mState = nState.nFadeOutEnd;
				return true;
			}

			mTimer += Time.deltaTime;

			// 0 ... 2PI.
			float deg = 2.0f * Mathf.PI * mTimer / mTargetSec;
			// 0 ... 1 ... 0
			float rate = 1 - ( Mathf.Cos( deg ) + 1.0f ) / 2.0f;

			// With aSec 2 and mTimer 0.5, deg is PI/2 and rate is 0.5. At mTimer 1 the rate peaks
			// at 1, which is the full end colour.
			mNowColor.r = Mathf.Lerp( mStartColor.r, mEndColor.r, rate );
			mNowColor.g = Mathf.Lerp( mStartColor.g, mEndColor.g, rate );
			mNowColor.b = Mathf.Lerp( mStartColor.b, mEndColor.b, rate );
			mNowColor.a = Mathf.Lerp( mStartColor.a, mEndColor.a, rate );
		}

		else if( mState == nState.nFadeOut || mState == nState.nFadeIn ) {

			mTimer += Time.deltaTime;
			// Clamping and snapping to mEndColor make the final colour exact. With aSec 0, the
			// first Update finishes at once.
			if( mTimer >= mTargetSec ) {
				mTimer = mTargetSec;
				mNowColor = mEndColor;
				mState = ( mState == nState.nFadeIn ) ? nState.nFadeInEnd : nState.nFadeOutEnd;

				return true;
			}
			
			float rate = mTimer / mTargetSec;
			mNowColor.r = Mathf.Lerp( mStartColor.r, mEndColor.r, rate );
			mNowColor.g = Mathf.Lerp( mStartColor.g, mEndColor.g, rate );
			mNowColor.b = Mathf.Lerp( mStartColor.b, mEndColor.b, rate );
			mNowColor.a = Mathf.Lerp( mStartColor.a, mEndColor.a, rate );
		}

		return false;
	}

	public bool IsFadeStarted( ) {
		return mState != nState.nNone;
	}
	public bool IsFadeBusy( ) {
		return ( mState == nState.nFadeIn ||  mState == nState.nFadeOut ||  mState == nState.nBrink );
	}
	public bool IsFadeEnd( ){
		return( mState == nState.nFadeInEnd || mState == nState.nFadeOutEnd );
	}
	public bool IsFadeInEnd( ){
		return( mState == nState.nFadeInEnd );
	}
	public bool IsFadeOutEnd( ){
		return( mState == nState.nFadeOutEnd );
	}
	/// <summary>
	/// Only the state changes, so Color() keeps returning the last colour.
	/// </summary>
	public void Reset() {
		mState = nState.nNone;
	}
	public Color Color() {
		return mNowColor;
	}
}
