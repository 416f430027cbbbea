using UnityEngine;

/// <summary>
/// A debug screen identical in layout to TestScreen1, with two bottom buttons. The first pushes
/// TestScreen3 through the screen manager and the second pops the current screen; every lifecycle
/// hook simply returns true.
/// </summary>
public class TestScreen2 : GarbezaScreenBase {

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
		
		// Each button is a fifth of the width by an eighth of the height; on 1000x800 this first
		// one is 200x100 at (5, 695).
		debugRect    = new Rect( xMB + ( xMB + w ) * 0  , UnityEngine.Screen.height - ( h + yMB ) * 1 , w , h );
		if( UnityEngine.GUI.Button( debugRect , "push@\nscreen2" ) )
		{
			OnTapPushScreenButton();
		}
		
		// Offset right by one width plus the 5-pixel margin, so the two buttons never overlap.
		debugRect    = new Rect( xMB + ( xMB + w ) * 1  , UnityEngine.Screen.height - ( h + yMB ) * 1 , w , h );
		if( UnityEngine.GUI.Button( debugRect , "pop@\nscreen2" ) )
		{
			OnTapPopScreenButton();
		}
		
	}
	
	void OnTapPushScreenButton()
	{
		Console.Log( "push : TestScreen2 > TestScreen3" );
		// Continues the chain one screen further, to TestScreen3.
		Toolbox.Get<GarbezaScreenManager>().PushScreen( "TestScreen3" , null , null );
	}
	
	void OnTapPopScreenButton()
	{
		Console.Log( "pop @ TestScreen2" );
		Toolbox.Get<GarbezaScreenManager>().PopScreen( null , null );
	}

}
