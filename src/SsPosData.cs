using UnityEngine;
using System;

/// <summary>
/// SpriteStudioアニメ情報データ
/// </summary>
[Serializable]
public class SsPosData {
	/// <summary>
	/// パーツID
	/// </summary>
    public int      m_id         = default( int );

	/// <summary>
	/// パーツ名
	/// </summary>
    public string   m_name       = default( string );
	
	/// <summary>
	/// 位置
	/// </summary>
    public Vector3  m_pos        = default( Vector3 );

	/// <summary>
	/// 回転角度
	/// </summary>
    public float    m_angle      = default( float );

	/// <summary>
	/// 画像ノード下の幅
	/// </summary>
    public float    m_width      = default( float );

	/// <summary>
	/// 画像ノード下の高さ
	/// </summary>
    public float    m_height     = default( float );
}
