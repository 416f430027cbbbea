/*
 * Keeps the label that shows a nice count. Awake binds the UILabel on the NiceNum child.
 * UpdatePrmDisplay writes a number into it and ResetPrmDisplay clears it; both do nothing when
 * Awake failed to bind it.
 */
using UnityEngine;

public class NiceUI : MonoBehaviour
{
	public UILabel NiceNum {
		get;
		set;
	}
	
	///-------------------------------
	// ユニティイベント
	//-------------------------------
	/// <summary>
	/// ナイス数表示クラス初期化
	/// </summary>
	void Awake ()
	{
		GameObject obj;
		UILabel	 niceTxt;
		bool childFound, componentFound;
		childFound = false;
		
		childFound  = Utility.FindChildNullCheck( gameObject.transform, "NiceNum", out obj );
		componentFound = Utility.ComponentNullCheck< UILabel >( obj, out niceTxt );
		
		// Either failure leaves NiceNum null.
		if( !childFound || !componentFound ) {
			return;
		}
		
		NiceNum = niceTxt;
		
	}
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
	
	
	///-------------------------------
	// メソッド
	//-------------------------------
	/// <summary>
	/// ナイス数表示更新
	/// </summary>
	/// <param name="Num">Number.</param>
	public void UpdatePrmDisplay( int Num ) {
		if ( NiceNum == null ) {
			return;
		}
		NiceNum.text = Num.ToString();
	}
	
	/// <summary>
	///  ナイス数表示リセット
	/// </summary>
	public void ResetPrmDisplay() {
		if ( NiceNum == null ) {
			return;
		}
		string str = string.Empty;
		NiceNum.text = str;
	}
}
