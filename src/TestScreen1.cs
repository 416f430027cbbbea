/*
 * A debug screen with no lifecycle work, since every hook returns true. OnGUI draws two buttons
 * side by side along the bottom edge: one pushes TestScreen2 through the screen manager and the
 * other pops the current screen.
 */
using UnityEngine;

public class TestScreen1 : GarbezaScreenBase {

	protected override bool OnInitialize() {
		
		return true;
	}
	
	protected override bool OnStart() {
		
		return true;
	}
	
	protected override void OnUpdate() {
		
	}
	
	protected override bool OnStop()
	{
		return true;
	}
	
	protected override bool OnTerminate()
	{
		return true;
	}

	void OnGUI()
	{
		float xMgn = 1f;
		float yMgn = 1f;
		
		float yMB = 5f * yMgn;
		float xMB = 5f * xMgn;
		float h = UnityEngine.Screen.height / 8f;
		float w = UnityEngine.Screen.width / 5;
		
		Rect debugRect;

		// Buttons are a fifth of the width (integer-divided) by an eighth of the height, 5 pixels
		// from the bottom; on 1000x800 each is 200x100 at y 695, the first at x 5.
		debugRect    = new Rect( xMB + ( xMB + w ) * 0  , UnityEngine.Screen.height - ( h + yMB ) * 1 , w , h );
		if( UnityEngine.GUI.Button( debugRect , "push@\nscreen1" ) )
		{
			OnTapPushScreenButton();
		}

		// The second button sits one button width plus a 5-pixel margin further right, at x 210 on
		// a 1000-wide screen.
		debugRect    = new Rect( xMB + ( xMB + w ) * 1  , UnityEngine.Screen.height - ( h + yMB ) * 1 , w , h );
		if( UnityEngine.GUI.Button( debugRect , "pop@\nscreen1" ) )
		{
			OnTapPopScreenButton();
		}

	}

	void OnTapPushScreenButton()
	{
		Console.Log( "push : TestScreen1 > TestScreen2" );
		Toolbox.Get<GarbezaScreenManager>().PushScreen( "TestScreen2" , null , null );
	}

	void OnTapPopScreenButton()
	{
		Console.Log( "pop @ TestScreen1" );
		Toolbox.Get<GarbezaScreenManager>().PopScreen( null , null );
	}
}
