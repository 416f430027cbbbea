/*
 * A test scene that shows the "TestScreen1" screen during initialization. Once started, it draws a
 * single Exit button that quits the application, and it hides that button while the debug menu is
 * enabled.
 */
using UnityEngine;
using System.Diagnostics;

public class ScreenTestScene : SceneBase {

	enum MainState
	{
		Init = 0,
		Main ,
		End,
	}

	private MainState m_state;

	protected override bool OnInitialize() {

		Toolbox.Get<GarbezaScreenManager>().SetScreen( "TestScreen1" , null , null );

		return true;
	}

	protected override bool OnStart() {

		// m_state starts at its default Init, so OnGUI draws nothing until OnStart has moved it to
		// Main.
		m_state = MainState.Main;

		return true;
	}
	
	[Conditional("CRYSTAL_DEBUG")]
	void OnGUI()
	{
		DebugManager debugMenu = Toolbox.Get<DebugManager>();
		if( debugMenu != null && debugMenu.IsEnableDebugMenu() ) {
			return;
		}

		if( m_state == MainState.Main )
		{
			DrawTestButton();
		}
	}

	void DrawTestButton()
	{
		float xMgn = 1f;
		float yMgn = 1f;
		
		float yMB = 5f * yMgn;
		float xMB = 5f * xMgn;
		float w = UnityEngine.Screen.height / 8f;
		// Rect takes x, y, width, height in that order, so h (a fifth of the screen width,
		// integer-divided) becomes the button's width and w (an eighth of the height) its height;
		// on 1000x800 the button is 200 wide and 100 tall at (5, 5).
		float h = UnityEngine.Screen.width / 5;
		
		Rect debugRect = new Rect( xMB + ( xMB + h ) * 0  , yMB , h , w );
		if( UnityEngine.GUI.Button( debugRect , "Exit" ) )
		{
			Application.Quit();
		}

	}
}
