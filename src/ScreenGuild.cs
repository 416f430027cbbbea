/*
 * Shows the guild screen and closes it by popping the scene when its single button finishes.
 */
using UnityEngine;

/// <summary>
/// ギルドドデモ
/// </summary>
public class ScreenGuild : GarbezaScreenBase
{
	protected override void OnCreate()
	{
		GameObject screenRoot = Toolbox.Get<GarbezaScreenManager>().GetGameObject( "AnchorGuild" );

		// ボタン
		GarbezaUIButton button = null;
		GameObject srcButton;
		bool isFindButton	= Utility.FindChildNullCheck( screenRoot.transform, "AnchorCenter/UIScaler/UIButton", out srcButton );
		bool isComponent	= Utility.ComponentNullCheck( srcButton, out button );
		// If either the button object or its component is missing, no callback is set and the
		// button does nothing.
		if( isFindButton == false || isComponent == false ) { return; }

		// ボタンを押したら画面を閉じる
		button.FinishCallback = ( pressedButton ) =>
		{
			// Pops the current scene off the scene stack.
			Toolbox.Get<SceneManager>().PopScene();
		};
	}

	protected override bool OnInitialize()
	{
		return true;
	}

	protected override bool OnStart()
	{
		return true;
	}

	protected override void OnUpdate()
	{
	}

	protected override bool OnStop()
	{
		return true;
	}

	protected override bool OnTerminate()
	{
		return true;
	}
}
