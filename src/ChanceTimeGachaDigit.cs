/*
 * Draws a number of fixed length with one sprite per decimal place. Awake collects the place
 * sprites (ones, tens, hundreds) that exist under this object into a dictionary keyed by place.
 * SetNumber then sets each sprite's name from the matching digit.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ランダムガチャボタンの桁数
/// </summary>
public class ChanceTimeGachaDigit : MonoBehaviour
{
	#region private define
	/// <summary>
	/// 最大桁数
	/// </summary>
	private const int MaxDigit				= 3;

	#endregion

	#region private member
	private bool							m_isCanInitialize						= false;
	
	/// <summary>
	/// 桁数配置スプライト
	/// </summary>
	private readonly Dictionary<int, UISprite>		m_placeSpriteDictionary	= new Dictionary<int, UISprite>();


	#endregion


	#region as MonoBehaviour method

	private void Awake()
	{
		// Keys 1, 2 and 3 stand for the ones, tens and hundreds places, and SetNumber reads them
		// back with the same keys.
		for ( int i = 1 ; i <= MaxDigit ; i++ ) {
			string name = string.Empty;
			switch( i ) {
				case 1: name = "OnesPlace"; break;
				case 2: name = "TensPlace"; break;
				case 3: name = "HundredsPlace"; break;
				default: return;
			}
			Transform							objTrans	= transform.FindChild( name );
			// A missing place child ends the search without failing, so a one-digit display with
			// only OnesPlace still initializes with a single entry.
			if ( objTrans == null ) { break; }
			UISprite							obj;
			// A place child that exists but has no UISprite aborts, leaving the display
			// uninitialized so SetNumber does nothing.
			if ( !objTrans.gameObject.ComponentNullCheck( out obj ) ) { return; }
			m_placeSpriteDictionary[ i ]			= obj;
		}
		m_isCanInitialize = true;
	}
	
	#endregion

	#region public method
		/// <summary>
	/// 表示設定
	/// </summary>
	/// <param name="num"></param>
	public void						SetNumber( int num )
	{
		if ( !m_isCanInitialize ) { return; }
		int								digit				= num.GetDigit();
		// The number's digit count must match the number of place sprites this display has, so a
		// 2-digit number sent to a one-digit display is rejected.
		if ( m_placeSpriteDictionary.Count != digit ) {
			Console.LogError("num Digit "+digit);
			return;
		}
		//1桁ずつ配置
		for ( int i = 1 ; i <= digit ; i++ ) {
			//num % 10で1桁ずつ出せる
			string spriteName					= string.Format("g_num_{0}",num % 10);
			// Digits are taken from the lowest place up, so 47 sets key 1 to g_num_7, then num
			// becomes 4 and key 2 gets g_num_4.
			m_placeSpriteDictionary[ i ].spriteName = spriteName;
			num									/= 10;

		}
	}
	
	#endregion

}
