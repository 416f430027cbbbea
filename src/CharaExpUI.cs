/*
 * Shows a character's experience on a label and fill bar from CharacterData. SetExpPrm only works
 * after Awake has succeeded with the base class's InitializeBaseParameter; otherwise each call
 * reports an error and returns.
 */
using UnityEngine;
using System;

/// <summary>
/// EXPの表示を管理するクラス
/// depends(拡張クラス-CharacterDataex.cs ※現在は使用されていない)
/// </summary>
public class CharaExpUI : BaseExpUI
{
	private bool m_isCanInitialize = false;
	
	// Use this for initialization
	void Awake()
	{
		if( !InitializeBaseParameter() )
			return;
		
		m_isCanInitialize = true;
	}
	
	/// <summary>
	/// CharacterData(プレイヤーデータ)からEXP情報をセットする
	/// </summary>
	/// <param name="cData">プレイヤー情報管理クラス</param>
	public void SetExpPrm( CharacterData cData )
	{
		
		if( !m_isCanInitialize )
		{
			Console.LogError( "Not Initialize", true );
			return;
		}
		
		if( cData == null )
		{
			Console.LogError( "CharacterData null", true );
			return;
		}
		
		// At or above MaxLevel only the current EXP is shown and the bar is filled completely.
		// Below it, the bar also uses PrevExp.
		if( cData.Level >= cData.MaxLevel )
		{
			SetMaxLvExpText( cData.NowExp );
			m_expBar.fillAmount = 1.0f;
			return;
		}
		
		SetExpText( cData.NowExp, cData.TargetExp);
		
		SetExpBer( cData.NowExp, cData.PrevExp, cData.TargetExp );
	}
}
