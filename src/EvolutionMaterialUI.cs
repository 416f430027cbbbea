/*
 * Shows one evolution material: its name, the needed count, an icon and the count held. Awake
 * binds the icon parent and the name, needed and held texts, and sets the ready flag only when all
 * four are found. Initialize then formats the texts from the material data and the required count.
 */
using System;
using UnityEngine;

public class EvolutionMaterialUI : MonoBehaviour
{
	/// <summary>
	/// Fetched from Toolbox on each access rather than cached.
	/// </summary>
	private GarbezaSystemText SystemText
	{ get { return Toolbox.Get<GarbezaSystemText>(); } }
	
	private GameObject m_goIconParent;
	private GarbezaUIText m_nameText;
	private GarbezaUIText m_necessaryNumText;
	private GarbezaUIText m_possessionNumText;
	
	//======================================================================
	// UnityEvent
	//----------------------------------------------------------------------
	
	void Awake()
	{
		//======================================================================
		// UIComponentを取得する
		//----------------------------------------------------------------------
		if( !Utility.FindChildNullCheck( transform, "MaterialIconPoint", out m_goIconParent ) ) {
			return;
		}
		if( !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( gameObject, "MaterialName", out m_nameText ) ) {
			return;
		}
		if( !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( gameObject, "NecessaryNumber", out m_necessaryNumText ) ) {
			return;
		}
		if( !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( gameObject, "MaterialNumber", out m_possessionNumText ) ) {
			return;
		}
		
		//! 正常にAwakeが終わったのでInitializeを行かせてよい
		m_isCanInitialize = true;
	}
	
	//======================================================================
	// Method
	//----------------------------------------------------------------------
	
	//! 初期化
	public void Initialize( EvoMaterialData materialData, int needNum )
	{
		if ( !m_isCanInitialize ) {
			Console.LogError( "Not Start Initialize ", true );
			return;
		}
		
		if ( materialData == null ) {
			Console.LogError( "materialData null", true );
			return;
		}
		
		m_nameText.Text = materialData.Name;
		m_necessaryNumText.Text = string.Format( SystemText.GetText( "txt_evolution_0008" ), needNum );
		// A new icon is created under MaterialIconPoint on every call.
		var itemIconUI = EvolutionItemIconUI.CreateUI( m_goIconParent, BaseIconUI.ICON_TYPE.S, null );
		itemIconUI.SetEvolutuionItemData( materialData );
		
		// Two formats are used. When the player is short, only the held count is shown; otherwise
		// the held count and what remains after use are shown, e.g. 5 held and 3 needed gives a
		// rest of 2.
		if ( materialData.CarryNum < needNum ) {
			//! 足りていない
			m_possessionNumText.Text = string.Format( SystemText.GetText( "txt_evolution_0007" ), materialData.CarryNum );
		} else {
			//! 足りている
			int rest = materialData.CarryNum - needNum;
			m_possessionNumText.Text = string.Format( SystemText.GetText( "txt_evolution_0006" ), materialData.CarryNum, rest );
		}
	}
	
	//======================================================================
	// privateVariables
	//----------------------------------------------------------------------
	
	private bool m_isCanInitialize = false;
}
