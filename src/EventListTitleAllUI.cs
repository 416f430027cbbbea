/*
 * Slides a popup in and out using the TweenPosition on its own object, and tracks which of four
 * states it is in so that repeated Open or Close calls do nothing extra. Awake caches the tween
 * and the UILabel on the child named Title. Open and Close either snap straight to the tween's end
 * points, or play the tween and change state from its one-shot finish handler. In every path the
 * caller's callback is invoked.
 */
using UnityEngine;
using System;

public class EventListTitleAllUI : MonoBehaviour {
	public enum PopupState {
		Close=0,
		CloseAnimation,
		Open,
		OpenAnimation,
		NumOfState
	}
	
	/// <summary>
	/// Because the field is public, Unity serializes it and it can start in any state; Open and
	/// Close only do work when the state is neither the target nor moving toward it.
	/// </summary>
	public PopupState m_popupState;

	public bool IsOpen { get { return m_popupState == PopupState.Open; } }
	public bool IsClose { get { return m_popupState == PopupState.Close; } }
	public bool IsOpenOrAnim { get { return m_popupState == PopupState.Open || m_popupState == PopupState.OpenAnimation; } }
	public bool IsCloseOrAnim { get { return m_popupState == PopupState.Close || m_popupState == PopupState.CloseAnimation; } }

	public TweenPosition TwPos { get; private set; }

	public UILabel Title { get; private set; }

	private void Awake () {
		UILabel title;
		TweenPosition twPos;
		GameObject title_obj;

		// Open and Close need TwPos, so the object must carry a TweenPosition; without one, Awake
		// stops here and Title is never set either.
		if( !Utility.ComponentNullCheck<TweenPosition>( gameObject, out twPos ) )return;
		TwPos = twPos;

		bool found = Utility.FindChildNullCheck ( transform, "Title", out title_obj );
		bool hasLabel = Utility.ComponentNullCheck<UILabel>( title_obj, out title );
		if( !found || !hasLabel )return;
		Title = title;
	}

	public void Close ( bool IsAnimation = true, Action finishCallback = null )
	{
		if( IsCloseOrAnim )
		{
			if( finishCallback != null )
			{
				finishCallback();
			}
			return;
		}
		if( IsAnimation == false )
		{
			// Snapping disables the tween and sets tweenFactor to 0, so a later animated Open
			// plays the whole slide from the from position.
			TwPos.enabled = false;
			gameObject.transform.localPosition = TwPos.from;
			m_popupState = PopupState.Close;
			TwPos.tweenFactor = 0.0f;
			if( finishCallback != null )
			{
				finishCallback();
			}
			return;
		}
		this.m_popupState = PopupState.CloseAnimation;
		// The state only becomes Close once the reverse tween finishes; oneShot drops the handler
		// after it fires, and SetOnFinished replaces any handler an unfinished Open left on the
		// tween.
		EventDelegate ed = new EventDelegate( delegate()
		{
			this.m_popupState = PopupState.Close;
			TwPos.enabled = false;
			if( finishCallback != null )
			{
				finishCallback();
			}
		} );
		ed.oneShot = true;
		this.TwPos.SetOnFinished( ed );
		TwPos.PlayReverse();
	}

	public void Open ( bool IsAnimation = true, Action finishCallback = null )
	{
		if( IsOpenOrAnim )
		{
			if( finishCallback != null )
			{
				finishCallback();
			}
			return;
		}
		if( IsAnimation == false )
		{
			TwPos.enabled = false;
			gameObject.transform.localPosition = TwPos.to;
			m_popupState = PopupState.Open;
			TwPos.tweenFactor = 1.0f;
			if( finishCallback != null )
			{
				finishCallback();
			}
			return;
		}
		TwPos.enabled = true;
		this.m_popupState = PopupState.OpenAnimation;
		EventDelegate ed = new EventDelegate( delegate()
		{
			this.m_popupState = PopupState.Open;
			TwPos.enabled = false;
			if( finishCallback != null )
			{
				finishCallback();
			}
		} );
		ed.oneShot = true;
		this.TwPos.SetOnFinished( ed );
		TwPos.PlayForward();
	}
}
