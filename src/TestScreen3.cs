using UnityEngine;

/// <summary>
/// The third debug screen in the chain, with the same two bottom buttons. Its push button goes back
/// to TestScreen1, closing the loop 1 → 2 → 3 → 1; its pop button removes the current screen, and
/// every lifecycle hook returns true.
/// </summary>
public class TestScreen3 : GarbezaScreenBase {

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
		
		// Same layout as the other test screens: a fifth of the width by an eighth of the height,
		// 5 pixels above the bottom edge.
		debugRect    = new Rect( xMB + ( xMB + w ) * 0  , UnityEngine.Screen.height - ( h + yMB ) * 1 , w , h );
		if( UnityEngine.GUI.Button( debugRect , "push@\nscreen3" ) )
		{
			OnTapPushScreenButton();
		}
		
		// Shifted right by w plus the 5-pixel margin; on 1000x800 it starts at x 210.
		debugRect    = new Rect( xMB + ( xMB + w ) * 1  , UnityEngine.Screen.height - ( h + yMB ) * 1 , w , h );
		if( UnityEngine.GUI.Button( debugRect , "pop@\nscreen3" ) )
		{
			OnTapPopScreenButton();
		}
		
	}
	
	void OnTapPushScreenButton()
	{
		Console.Log( "push : TestScreen3 > TestScreen1" );
		// Naming TestScreen1 here lets repeated taps cycle through all three screens with no end.
		Toolbox.Get<GarbezaScreenManager>().PushScreen( "TestScreen1" , null , null );
	}
	
	void OnTapPopScreenButton()
	{
		Console.Log( "pop @ TestScreen3" );
		Toolbox.Get<GarbezaScreenManager>().PopScreen( null , null );
	}

}
