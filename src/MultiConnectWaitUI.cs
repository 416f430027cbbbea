/*
 * Shows a waiting dialog for a multiplayer connection, with a shield object and an animated dot
 * message. CreateAndComponentReference instantiates the prefab and attaches this component; its
 * Awake then finds the open/close animator, title, message and shield. Open and Close show and
 * hide the dialog and shield together. Update rewrites the message every frame with a dot pattern
 * that advances roughly every 0.2 seconds.
 */
using System;
using UnityEngine;

public class MultiConnectWaitUI : MonoBehaviour {
	CommonOpenClose m_TwOpneClose;
	GarbezaUIText m_Title;
	GarbezaUIText m_Message;
	//---
	GameObject m_Shield;
	//---
	private const float MarkInterval = 0.2f;
	int m_counter;
	float m_countTimer, m_intervalChecker;
	//---
	static readonly string[] WaitMark = new string[]{"      ", ".     ", ". .   ", ". . . "};
	//---
	private GarbezaSystemText SystemText{ get{ return Toolbox.Get<GarbezaSystemText>();}}
	//---
	void Awake() {
		string GameObjectPath = null;
		GameObject TempObject = null;
		//---
		GameObjectPath = "WaitingAll";
		// Setup stops here only when WaitingAll exists but has no CommonOpenClose component.
		if( Utility.FindChildNullCheck( this.transform, GameObjectPath, out TempObject ) != false &&
		    Utility.ComponentNullCheck( TempObject, out m_TwOpneClose ) == false )
		{
			return;
		}
		//---
		GameObjectPath = "TitleAll/Title";
		if( Utility.FindChildNullCheck( m_TwOpneClose.transform, GameObjectPath, out TempObject ) != false )
		{
			if( Utility.ComponentNullCheck( TempObject, out m_Title ) == false ){ return;}
			m_Title.Text = SystemText.GetText("MultiConfirm01");
		}
		GameObjectPath = "ContentsAll/Text";
		if( Utility.FindChildNullCheck( m_TwOpneClose.transform, GameObjectPath, out TempObject ) != false )
		{
			if( Utility.ComponentNullCheck( TempObject, out m_Message ) == false ){ return;}
		}
		//---
		GameObjectPath = "Shield";
		if( Utility.FindChildNullCheck( this.transform, GameObjectPath, out m_Shield ) == false    ){ return; }
	}
	//==============================================
	void Start() {
	}
	//==============================================
	void Update() {
		UpdateIndicateLabel();
	}
	//==============================================
	static public MultiConnectWaitUI CreateAndComponentReference( GameObject parent ) {
		string UIObjectName = "MultiConnectWaitAll";
		string FilePath = "2D/Parts/Common/" + UIObjectName;
		MultiConnectWaitUI Self = null;
		GameObject TempObject = GarbezaUIUtility.CreateGameObject( UIObjectName, parent, FilePath );
		if( TempObject == null )
		{
			Console.LogError("Missing MultiConnectWaitUI Create.", true);
			return null;
		}
		Self = Utility.SetComponent<MultiConnectWaitUI>( TempObject );
		return Self;
	}
	//==============================================
	public void Open( Action finishCallback = null ) {
		SetActive( true );
		m_TwOpneClose.Open( finishCallback );
	}
	//==============================================
	public void Close( Action finishCallback = null ) {
		// The caller's callback runs before the dialog and shield are deactivated.
		m_TwOpneClose.Close( delegate() {
			if( finishCallback != null ){ finishCallback(); }
			SetActive( false );
		});
	}
	//==============================================
	public void SetActive(bool IsHide) {
		// Passing true activates both the dialog and its shield; false deactivates both.
		this.gameObject.SetActive( IsHide );
		m_Shield.SetActive( IsHide );
	}
	//==============================================
	private void UpdateIndicateLabel() {
		if( m_Message == null ){ return; }
		//---
		m_countTimer += Time.deltaTime;
		// Advances at most one step per frame, once more than 0.2 seconds have passed since the
		// last step. The counter cycles through the four dot strings, so the second step shows two
		// dots.
		if( m_countTimer - m_intervalChecker > MarkInterval ) {
			m_intervalChecker = m_countTimer;
			m_counter++;
		}
		m_Message.Text = string.Format( SystemText.GetText("MultiConfirm02"), WaitMark[ m_counter % WaitMark.Length ] );
 	}
}
