/*
 * Shows a gacha button's price and count, picking one of three count displays by how many digits
 * the count has. Awake looks up the button, the price text and the three digit displays under
 * fixed child paths, and only marks the object ready if all of them are found. Initialize must
 * come after Awake: it writes the price and passes the count to SetGachaCount, which shows exactly
 * one display and hides the other two.
 */
using UnityEngine;

/// <summary>
/// ランダムガチャボタン
/// </summary>
public class ChanceTimeGachaButton : MonoBehaviour
{
	#region private member

	/// <summary>
	/// GarbezaUIButton
	/// </summary>
	private GarbezaUIButton					m_button		= null;

	/// <summary>
	/// 課金額表示
	/// </summary>
	private GarbezaUIText						m_costText		= null;

	/// <summary>
	/// 1桁
	/// </summary>
	private ChanceTimeGachaDigit			m_oneDigit		= null;

	/// <summary>
	/// 2桁
	/// </summary>
	private ChanceTimeGachaDigit			m_twoDigit		= null;

	/// <summary>
	/// 3桁
	/// </summary>
	private ChanceTimeGachaDigit			m_threeDigit	= null;

	/// <summary>
	/// 初期化済みか
	/// </summary>
	private bool							m_isCanInitialize = false;

	#endregion

	#region public accessor

	/// <summary>
	/// GarbezaUIButton
	/// </summary>
	public GarbezaUIButton						Button			{ get { return m_button;						} }

	#endregion

	#region MonoBehaviour method

	void Awake()
	{
		// Each lookup returns early on failure, so any missing child leaves m_isCanInitialize
		// false and Initialize then only logs an error.
		if ( !gameObject.ComponentNullCheck( out m_button ) ) { return; }
		if ( !Utility.FindChildAndComponentNullCheck( gameObject, "Root/NormalCostAll/Num", out m_costText ) ) { return; }
		if ( !Utility.FindChildAndComponentNullCheck( gameObject, "Root/NumberAll/OneDigit", out m_oneDigit ) ) { return; }
		if ( !Utility.FindChildAndComponentNullCheck( gameObject, "Root/NumberAll/TwoDigit", out m_twoDigit ) ) { return; }
		if ( !Utility.FindChildAndComponentNullCheck( gameObject, "Root/NumberAll/ThreeDigit", out m_threeDigit ) ) { return; }
		m_isCanInitialize = true;
	}

	#endregion

	#region public method
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="gachaDeta"></param>
	public void						Initialize( GachaButtonData gachaDeta )
	{
		// Guards against Awake having stopped early, which would leave some of the referenced
		// components null.
		if (!m_isCanInitialize) {
			Console.LogError("Not Initialize");
			return;
		}
		// The price is written as its plain number with no currency or grouping.
		m_costText.Text = string.Format( "{0}", gachaDeta.Price );
		SetGachaCount( gachaDeta.Count );
	}

	#endregion

	#region private method
	/// <summary>
	/// 課金数設定
	/// </summary>
	/// <param name="count"></param>
	private void					SetGachaCount( int count )
	{
		// The switch treats GetDigit's result as a digit count, so a count whose result is 2 shows
		// only the two-digit display, which then fills its own sprites.
		int							digit				= count.GetDigit();
		switch ( digit ) {
			case 1:
				m_oneDigit.gameObject.SetActive( true );
				m_twoDigit.gameObject.SetActive( false );
				m_threeDigit.gameObject.SetActive( false );
				m_oneDigit.SetNumber( count );
				break;
			case 2:
				m_oneDigit.gameObject.SetActive( false );
				m_twoDigit.gameObject.SetActive( true );
				m_threeDigit.gameObject.SetActive( false );
				m_twoDigit.SetNumber( count );
				break;
			case 3:
				m_oneDigit.gameObject.SetActive( false );
				m_twoDigit.gameObject.SetActive( false );
				m_threeDigit.gameObject.SetActive( true );
				m_threeDigit.SetNumber( count );
				break;
			// Any other digit count only logs; the displays keep whatever visibility they had
			// before.
			default:
				Console.LogError("Out of Range Digit "+digit);
				break;
		}

	}
	#endregion


}
