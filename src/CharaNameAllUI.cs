/*
 * Shows a character's name as a sprite on the child "Name", picked by model id plus "_n". For
 * example, model id "c01" selects sprite "c01_n".
 */
using UnityEngine;

public class CharaNameAllUI : MonoBehaviour
{
	#region Field
	private UISprite m_charaNameSprite; // キャラ名
	#endregion
	
	#region Unity methods
	
	void Awake()
	{
		
		if( !Utility.FindChildAndComponentNullCheck<UISprite>( gameObject, "Name", out m_charaNameSprite ) )
			return;
	}
	#endregion
	
	#region Public Function
	
	/// <summary>
	/// キャラクターネーム情報更新処理
	/// </summary>
	/// <param name="modelId">キャラクターのモデルID</param>
	public void SetCharaName( string modelId )
	{
		m_charaNameSprite.spriteName = modelId + "_n"; // mo_char_地上キャラの番号
	}
	
	#endregion
}
