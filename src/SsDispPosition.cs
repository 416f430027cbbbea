/*
 * Reads a snapshot of each non-root part of an SsSprite's animation and answers position and size
 * queries about it by part id or name. Setting the sprite, directly or through a GameObject,
 * rebuilds m_ssPosData through GetSsPosData. That method clears the list first, skips root parts,
 * and reads each part's position, angle and scaled size with argument 0. A part's id is the Num of
 * its first user key, or -1 when it has none. The lookups scan the list in its current order,
 * return the first match, and negate y for positions.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[System.Serializable]
public class SsDispPosition
{
	// 制御対象SSPlayer取得
	public GameObject		m_spriteStudioData = null;
	/// <summary>
	/// Filled from m_spriteStudioData by GetSsPosData; both must be non-null for the lookups to
	/// succeed.
	/// </summary>
	private SsSprite		m_spriteData = null;
	public List< SsPosData > m_ssPosData = new List< SsPosData >();

	//---------------------------------------------------------------
	// デフォルトコンストラクタです
	public SsDispPosition()
	{
	}

	//---------------------------------------------------------------
	// m_ssPosDataの内容をコンソールに表示したい場合は、これを叩いてください。
	// また、このメソッドは m_ssPosData をソートして内容をコンソールに表示します。
	public bool Dump()
	{
		// Rebuilds the list before printing, so any earlier Sort order is lost; entries are
		// printed in part-list order and sorted only afterwards.
		bool ret = GetSsPosData();

		if( ret == true )
		{
			foreach( SsPosData p in m_ssPosData )
			{
				Console.Log( "[" + p.m_name + "] (" + p.m_id + ") : " + p.m_angle, true );
			}
			m_ssPosData.Sort( Compare );
		}
		else
		{
			Console.Log("!!! dump failed !!!", true);
		}
		return ret;
	}

	//---------------------------------------------------------------
	// m_ssPosDataをm_ssPosData.m_idでソートします。
	public bool Sort()
	{
		m_ssPosData.Sort( Compare );
		return true;
	}

	//---------------------------------------------------------------
	// SsSpriteをセットします。SetSsSprite()、またはSetSsSprite( GameObject go )
	// を使って初期化していただければ、取得した情報が入っているm_ssPosDataが使えます。
	public bool SetSsSprite( SsSprite sprite )
	{
		if( sprite == null )
			return false;

		m_spriteData			= sprite;
		m_spriteStudioData		= sprite.gameObject;

		// The result of GetSsPosData is ignored, so this returns true even when the sprite has no
		// non-root parts.
		GetSsPosData();

		return true;
	}

	//---------------------------------------------------------------
	public bool SetSsSprite( GameObject go )
	{
		if( go == null )
			return false;

		m_spriteData = go.GetComponent< SsSprite >();

		// If the object has no SsSprite, m_spriteStudioData keeps the previous object but
		// m_spriteData is now null, so lookups fail until a valid sprite is set.
		if( m_spriteData == null )
			return false;

		m_spriteStudioData		= go;

		GetSsPosData();

		return true;
	}

	//---------------------------------------------------------------
	// 指定パーツの位置を取得します。
	public bool GetPartsPos( int id, out Vector3 pos )
	{
		bool ret = false;
		pos = new Vector3( 0, 0, 0 );

		if( m_spriteStudioData == null )
			return false;

		if( m_spriteData == null )
			return false;

		// Parts without user keys all get id -1, so looking up -1 returns only the first of them.
		foreach( SsPosData p in m_ssPosData )
		{
			if( p.m_id == id )
			{
				pos = p.m_pos;
				// Y is negated on the way out, so a stored (10, 20) comes back as (10, -20, 0).
				pos.y *= -1;
				ret = true;
				break;
			}
		}

		return ret;
	}

	//---------------------------------------------------------------
	// 指定パーツの位置を取得します。
	public bool GetPartsPos( string name, out Vector3 pos )
	{
		bool ret = false;
		pos = new Vector3( 0, 0, 0 );

		if( m_spriteStudioData == null )
			return false;

		if( m_spriteData == null )
			return false;

		foreach( SsPosData p in m_ssPosData )
		{
			// Names are compared with culture-sensitive CompareTo, and the search stops at the
			// first part with that name.
			if( name.CompareTo( p.m_name ) == 0 )
			{
				pos = p.m_pos;
				pos.y *= -1;
				ret = true;
				break;
			}
		}

		return ret;
	}

	//---------------------------------------------------------------
	// 指定パーツの幅、高さを取得します。
	public bool GetPartsWH( int id, out Vector2 wh )
	{
		bool ret = false;
		wh = new Vector2( 0, 0 );

		if( m_spriteStudioData == null )
			return false;

		if( m_spriteData == null )
			return false;

		foreach( SsPosData p in m_ssPosData )
		{
			if( p.m_id == id )
			{
				// Width and height already include the part's scale; see GetSsPosData.
				wh.x = p.m_width;
				wh.y = p.m_height;
				ret = true;
				break;
			}
		}

		return ret;
	}

	//---------------------------------------------------------------
	// 指定パーツの幅、高さを取得します。
	public bool GetPartsWH( string name, out Vector2 wh )
	{
		bool ret = false;
		wh = new Vector2( 0, 0 );

		if( m_spriteStudioData == null )
			return false;

		if( m_spriteData == null )
			return false;

		foreach( SsPosData p in m_ssPosData )
		{
			if( name.CompareTo( p.m_name ) == 0 )
			{
				wh.x = p.m_width;
				wh.y = p.m_height;
				ret = true;
				break;
			}
		}

		return ret;
	}

	//---------------------------------------------------------------
	// List<SsPosData>のソートで使われるデリゲートです。
	private static int Compare( SsPosData x, SsPosData y )
	{
		// Orders by ascending m_id, so parts without user keys (id -1) sort before ids 0 and up.
		return (int)( x.m_id - y.m_id);
	}

	//---------------------------------------------------------------
	private bool GetSsPosData()
	{
		// Cleared first, so a failed refresh leaves the list empty rather than stale.
		m_ssPosData.Clear();

		if( m_spriteStudioData == null )
			return false;

		// Re-reads the component, so m_spriteData follows m_spriteStudioData even when only the
		// public GameObject field was changed.
		m_spriteData = m_spriteStudioData.GetComponent< SsSprite >();

		if( m_spriteData == null )
			return false;

		//------------------------------------------------------------
		// 表示したいのは parts の中の positionリスト
		//<パーツ数分の配列>_animation.PartList[パーツID]

		SsPosData posData;
		SsUserDataKeyFrame id;
		foreach( SsPartRes pr in m_spriteData._animation.PartList )
		{
			// type="ROOT" のときは処理しない事
			if( pr.Type == SsPartType.Root )
			{
				continue;
			}

			if( pr.UserKeys.Count == 0 )
			{
				id = new SsUserDataKeyFrame();
				id.Value = new SsUserDataKeyValue();
				id.Value.Num = -1;
			}
			else
			{
				id = pr.UserKeys[ 0 ];
			}

			posData = new SsPosData();

			posData.m_id	= id.Value.Num;
			posData.m_name	= pr.Name;

			Vector3 vec3;
			vec3.x = pr.PosX( 0 );
			vec3.y = pr.PosY( 0 );
			vec3.z = 0;
			posData.m_pos = vec3;

			posData.m_angle	= pr.Angle( 0 );

			// Size is picture area times scale, so a 32 by 16 area with scales 1.5 and 2 gives 48
			// by 32.
			posData.m_width	= pr.PicArea.Width	* pr.ScaleX( 0 );
			posData.m_height= pr.PicArea.Height	* pr.ScaleY( 0 );

			m_ssPosData.Add( posData );
		}

		// Returns false when the animation has only root parts, even though the sprite was found.
		if( m_ssPosData.Count == 0 )
			return false;

		return true;
	}
}
