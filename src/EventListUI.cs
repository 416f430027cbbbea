/*
 * Drives one row of an event list: a button whose label counts down the event's remaining time, a
 * flash that marks the selected row, a banner image loaded from a URL, and a detail button.
 * CreateUI instantiates the row prefab and attaches this component, and Awake caches the child
 * parts. SetParameter then fills the row from an EventBaseData and starts a per-second countdown
 * that rewrites the label until it reaches zero.
 */
using UnityEngine;
using System;

public class EventListUI : MonoBehaviour {

	public GarbezaUIButton EventBtn { get ; private set; }
	public TweenScale TwFlashScl { get ; private set; }
	public UITexture Banner { get ; private set; }
	public WWWImageLoader ImgLoader { get ; private set; }
	public GarbezaUIButton DetailBtn { get ; private set; }

	/// <summary>
	/// Font colour captured in Awake before any countdown recolouring; it is used for rows with a
	/// day or more left and restored by SetSelectedButton.
	/// </summary>
	private Color defTextColor;
	private Color nowTextColor;

	private GarbezaSystemText SystemText
	{
		get {
			return Toolbox.Get<GarbezaSystemText>();
		}
	}

	private void Awake () {
		GarbezaUIButton button;
		TweenScale tw_scl;
		UITexture uiTex;
		GameObject obj;

		// EventBtn has to be found first, because the flash, banner and detail button are all
		// searched under its transform.
		if( Utility.FindChildNullCheck( transform, "EventListButton", out obj) )
		{
			if( !Utility.ComponentNullCheck<GarbezaUIButton>( obj, out button ) )return;
			EventBtn = button;
			defTextColor = EventBtn.FontColor;
		}
		if( Utility.FindChildNullCheck( EventBtn.transform, "Root/Flash", out obj) )
		{
			if( !Utility.ComponentNullCheck<TweenScale>( obj, out tw_scl ) )return;
			TwFlashScl = tw_scl;
			TwFlashScl.gameObject.SetActive( false );
		}
		if( Utility.FindChildNullCheck( EventBtn.transform, "Root/EventBanner", out obj ) )
		{
			if( !Utility.ComponentNullCheck<UITexture>( obj, out uiTex ) )return;
			Banner = uiTex;
			ImgLoader = Utility.SetComponent<WWWImageLoader>( Banner.gameObject );
		}
		if( Utility.FindChildNullCheck( EventBtn.transform, "Root/DetailButton", out obj ) )
		{
			if( !Utility.ComponentNullCheck<GarbezaUIButton>( obj, out button ) )return;
			DetailBtn = button;
		}
	}

	public static EventListUI CreateUI( GameObject parentObj, string name = null )
	{
		EventListUI ui = null;

		if( string.IsNullOrEmpty(name) )
		{
			name = "EventListUI";
		}

		GameObject obj = GarbezaUIUtility.CreateGameObject( name, parentObj, GameConst.SELECTSTAGE_QUESTLIST_RESOURCE_PATH + "EventList_Org" );
		if( obj == null )
		{
			Console.LogError( "Miss EventListUIObj Create" );
			return null;
		}

		ui = Utility.SetComponent<EventListUI>(obj);
		return ui;
	}

	public void SetParameter( int index, bool selected, EventBaseData eData )
	{
		EventBtn.name = string.Format( "eventBtn_{0}", index );

		CountDownTimer timer = Utility.SetComponent<CountDownTimer>( EventBtn.gameObject );
		// The label is written once before the timer starts so the time shows at once, and then
		// again on every tick with the seconds left.
		UpdateCountDownLabel( EventBtn, eData.LeftTime );
		timer.StartSecCountDown( eData.LeftTime, delegate ( int countSec ) {
			UpdateCountDownLabel( EventBtn, countSec );
		} );

		SetSelectedButton( selected );
		ImgLoader.Initialize( eData.BannerUrl );

		DetailBtn.name = string.Format( "detailBtn_{0}", index );
		if( string.IsNullOrEmpty(eData.DetailUrl) )
		{
			DetailBtn.SetEnable( false );
		}
    }

	private void UpdateCountDownLabel( GarbezaUIButton button, int countSec ) {
		if( countSec > 0 ) {
			// Example: 90061 seconds gives countDay of about 1.04, shown as 2 days by CeilToInt.
			// 3725 seconds is under a day and gives 1 hour, 2 minutes and 5 seconds, formatted
			// through StageSelect_17 in red. countHour is not reduced modulo 24 because only this
			// sub-day branch uses it.
			float countDay = countSec / 86400f;
			int countHour = countSec / ( 60 * 60 );
			int countMinute = ( countSec - ( countHour * 60 * 60 ) ) / 60;
			int countSecond = countSec % 60;
			Color textColor = this.defTextColor;
			if( countDay >= 1 ) {
				button.Text = string.Format (
					"{0} {1}{2}",
					SystemText.GetText( "StageSelect_13" ),
					Mathf.CeilToInt (countDay),
					SystemText.GetText( "StageSelect_15" )
				);
			} else {
				string detail = string.Format (
					SystemText.GetText( "StageSelect_17" ),
					countHour,
					countMinute,
					countSecond
				);
				button.Text = string.Format( "{0} {1}",
					SystemText.GetText( "StageSelect_13" ),
					detail );
				textColor = Color.red;
			}
			EventBtn.FontColor = textColor;
		} else {
			// At zero or below, the label switches to the finished text in red and the row's
			// CountDownTimer is stopped.
			EventBtn.FontColor = Color.red;
			button.Text = SystemText.GetText( "txt_gacha_0005" );
			button.GetComponent<CountDownTimer>().StopCount();
		}
	}

	public void SetSelectedButton( bool selected )
	{
		EventBtn.SetEnable( !selected, false );
		EventBtn.IsEnableSE = !selected;
		// The label colour read before SetEnableColor is put back if it was red, so an urgent
		// countdown stays red whether or not the row is selected; any other colour is reset to
		// defTextColor.
		nowTextColor = EventBtn.Label.TextColor;
		EventBtn.SetEnableColor( selected );
		if( nowTextColor == Color.red )
		{
			EventBtn.Label.TextColor = nowTextColor;
		} else
		{
			EventBtn.Label.TextColor = defTextColor;
		}
		TwFlashScl.gameObject.SetActive( selected );
	}
}
