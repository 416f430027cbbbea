/*
 * Keeps a list of SpriteStudio sprites to follow, each tied to one part and a set of
 * SSAnimTraceAttr flags, and reads that part's animated position, rotation, scale and transparency
 * at the sprite's current frame. AddSSAnim and AddSSAnimEx register entries, first removing an
 * earlier entry for the same sprite, or for the same sprite and part name; the Remove methods take
 * entries out. GetCurrentAnimState and GetCurrentAnimPartsState walk the list, skip entries that
 * fail the name filter, and combine the flagged channels of every matching entry: positions and
 * angles are summed, while scale and transparency are multiplied. The Print methods write the
 * traced parts and user-data names to the log.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 追跡対象データ(SpriteStudio用)
/// </summary>
class SSTraceTarget {
    public SsSprite m_sprite;					//フィールド上のインスタンス
    public SSAnimTraceAttr m_updateTarget;	//追跡対象パラメーター
    public SsPartRes m_partRes;				//追跡対象
    public string m_name;				//SRTファイル名
    //リセット
    public void Init ()
    {
        m_sprite = null;
        m_updateTarget = SSAnimTraceAttr.SS_NONE;
        m_partRes = null;
        m_name = string.Empty;
    }
}

/// <summary>
/// SpriteStudioアニメーション追跡コンポーネント
/// </summary>
public class SpriteStudioAnimTracer : MonoBehaviour {
	//追跡対象テーブル
	List<SSTraceTarget> m_traceList = new List<SSTraceTarget>();

	void Awake(){
		this.m_traceList.Clear ();
	}

	//初期化処理
	void Start () {
	}

	//更新
	void Update () {
	}

	/// <summary>
	/// アニメーションのパーツ名をすべて出力
	/// </summary>
	public void PrintAllParts()
	{
		int num = 0;
		string logString = string.Empty;
		foreach( SSTraceTarget target in this.m_traceList )
		{
			// Entries are numbered in list order, and every part of the entry's sprite is listed
			// under it, so a sprite traced by several entries is printed once per entry.
			logString += "[" + num + "]: " + target.m_name + "\n";
			num ++;

			SsPartRes[]  prs = target.m_sprite.PartResList;

			for(int i = 0; i < prs.Length; ++i)
			{
				SsPartRes pr = prs[ i ];
				logString += " > " + i + ": " + pr.Name + "\n";
			}
		}

		Console.Log (logString, true);
	}

	/// <summary>
	/// ssアニメーションのユーザーデータを取得
	/// </summary>
	public void PrintUserInfo()
	{
		string logString = string.Empty;

		for( int i = 0; i < this.m_traceList.Count; ++i )
		{
			SSTraceTarget    target = this.m_traceList[ i ];

			logString += "[" + i + "]: " + target.m_name + "\n";

			List<string>		names		= this.GetUserInfo( i );
			for( int j = 0; j < names.Count; ++j )
			{
				string			name		= names[ j ];
				logString += " > [" + j + "]  " + name + "\n";
			}

		}
		
		Console.Log (logString, true);
	}

	public List<string> GetUserInfo (int aTraceListIndex)
	{
		// An index outside m_traceList throws from the List indexer.
		SSTraceTarget    target = this.m_traceList[ aTraceListIndex ];

		// Each call fills a new SsDispPosition from the sprite; its m_ssPosData supplies the id
		// and name pairs.
		SsDispPosition   p = new SsDispPosition (); 

		p.SetSsSprite (target.m_sprite);
		List<SsPosData>  posData = p.m_ssPosData;

		List <string>    retList = new List<string>();
		
		foreach( SsPosData data in posData )
		{
			string    name = data.m_name;
			int       id   = data.m_id;

			// Entries with a negative id are left out of the result.
			if( id < 0 )
			{
				continue;
			}
			// Cast
			string    idNamePair = "" + id + ":" + name;
			retList.Add( idNamePair );
		}
		
		retList.Sort( delegate( string a, string b ) 
		          {
				// Sorts by the number before the first colon, so 3:head comes before 12:arm,
				// though a text sort would put 12 first: 12 - 3 = 9 is positive, so 12:arm goes
				// after.
				int       aindex      = a.IndexOf (":");
				int       bindex      = b.IndexOf (":");
				// Every item built above contains a colon, so this branch only logs for strings of
				// some other shape.
				if( aindex < 0 || bindex < 0 )
				{
					Console.Log ("[error] Sort fail! :" + a + ", " + b, true);
					return 1;
				}
				string    aIdStr      = a.Substring (0, aindex);
				string    bIdStr      = b.Substring (0, bindex);
				int       aId         = int.Parse (aIdStr);
				int       bId         = int.Parse (bIdStr);
				
				return      aId - bId;
				} );
		
		return    retList;
	}

	/// <summary>
	/// 追跡対象データからパーツパラメータを取得する
	/// </summary>
	public bool GetCurrentAnimPartsState(out Vector3 pos, out float rot, out Vector3 scale, out float trans, string parts_name="", string ssax_name="")
	{
		// An empty part name falls back to the part registered on each entry, through
		// GetCurrentAnimState.
		if( parts_name == string.Empty )
		{	//パーツを指定しない場合
			return this.GetCurrentAnimState( out pos, out rot, out scale, out trans, ssax_name );
		}

		// Starting values are neutral for combining: sums start at 0 and products at 1.
		pos   = Vector3.zero;
		rot   = 0.0f;
		scale = Vector3.one;
		trans = 1.0f;

		bool  res = false;
		int   frame;

		foreach( SSTraceTarget target in this.m_traceList) {
			// An empty ssax_name matches every entry; otherwise only entries whose m_name compares
			// equal are read.
			if( ssax_name != string.Empty && target.m_name.CompareTo(ssax_name) != 0 )
			{	//追跡名が指定されかつssax_nameと一致しないとき
				continue;
			}

			foreach( SsPartRes part in target.m_sprite.PartResList )
			{	//指定した名前のパーツを探す
				// The break below stops at the first part with this name in each sprite, but the
				// search still goes on through the remaining entries.
				if( part.Name == parts_name )
				{
					// AnimFrame is truncated, so a frame of 12.7 reads frame 12.
					frame = (int)target.m_sprite.AnimFrame;
					if( (target.m_updateTarget & SSAnimTraceAttr.SS_POS_X) == SSAnimTraceAttr.SS_POS_X) {
						pos.x += part.PosX (frame);
					}
					if( (target.m_updateTarget & SSAnimTraceAttr.SS_POS_Y) == SSAnimTraceAttr.SS_POS_Y) {
						// Y is subtracted, so the result has the opposite vertical sign to the
						// part's own PosY.
						pos.y -= part.PosY (frame);
					}
					if( (target.m_updateTarget & SSAnimTraceAttr.SS_ROT) == SSAnimTraceAttr.SS_ROT) {
						rot += part.Angle (frame);
					}
					if( (target.m_updateTarget & SSAnimTraceAttr.SS_SCALE_X) == SSAnimTraceAttr.SS_SCALE_X) {
						// Scales multiply across matching entries: two entries with ScaleX 2 and
						// 0.5 give 1.
						scale.x *= part.ScaleX (frame);
					}
					if( (target.m_updateTarget & SSAnimTraceAttr.SS_SCALE_Y) == SSAnimTraceAttr.SS_SCALE_Y) {
						scale.y *= part.ScaleY (frame);
					}
					if( (target.m_updateTarget & SSAnimTraceAttr.SS_TRANS) == SSAnimTraceAttr.SS_TRANS) {
						trans *= part.Trans (frame);
					}
					// The result is true once any entry had the part, even if none of its flags
					// were set.
					res = true;
					break;
				}
			}
		}
		
		return res;
	}

	/// <summary>
	/// 追跡対象データからパーツパラメータを取得する
	/// </summary>
	public bool GetCurrentAnimState(out Vector3 pos, out float rot, out Vector3 scale, out float trans, string name="")
	{
		pos = Vector3.zero;
		rot = 0.0f;
		scale = Vector3.one;
		trans = 1.0f;

		bool res = false;
		int frame;

		foreach( SSTraceTarget target in this.m_traceList) {
			if( name != string.Empty && target.m_name.CompareTo(name) != 0 )
			{	//名前が指定されていて一致しないとき
				continue;
			}

			// Entries without a part are skipped and do not make the result true.
			if( target.m_partRes != null )
			{
				frame = (int)target.m_sprite.AnimFrame;
				if( (target.m_updateTarget & SSAnimTraceAttr.SS_POS_X) == SSAnimTraceAttr.SS_POS_X) {
					// Positions add across entries: PosX 10 on one and 5 on another give pos.x 15.
					pos.x += target.m_partRes.PosX (frame);
				}
				if( (target.m_updateTarget & SSAnimTraceAttr.SS_POS_Y) == SSAnimTraceAttr.SS_POS_Y) {
					pos.y -= target.m_partRes.PosY (frame);
				}
				if( (target.m_updateTarget & SSAnimTraceAttr.SS_ROT) == SSAnimTraceAttr.SS_ROT) {
					rot += target.m_partRes.Angle (frame);
				}
				if( (target.m_updateTarget & SSAnimTraceAttr.SS_SCALE_X) == SSAnimTraceAttr.SS_SCALE_X) {
					scale.x *= target.m_partRes.ScaleX (frame);
				}
				if( (target.m_updateTarget & SSAnimTraceAttr.SS_SCALE_Y) == SSAnimTraceAttr.SS_SCALE_Y) {
					scale.y *= target.m_partRes.ScaleY (frame);
				}
				if( (target.m_updateTarget & SSAnimTraceAttr.SS_TRANS) == SSAnimTraceAttr.SS_TRANS) {
					trans *= target.m_partRes.Trans (frame);
				}
				res = true;
			}
		}

		return res;
	}
        
	/// <summary>
	/// 追跡対象データ(全パーツ)を追加する
	/// </summary>
	/// <returns>追加できたか</returns>
	public bool AddSSAnim(SsSprite anim, SSAnimTraceAttr target)
	{
		SSTraceTarget prev_target = null;
		foreach( SSTraceTarget t in this.m_traceList )
		{
			// Only the first entry for this sprite is removed, whatever part name it was
			// registered with.
			if( t.m_sprite == anim )
			{
				prev_target = t;
				break;
			}
		}
		if( prev_target != null )
		{
			this.m_traceList.Remove( prev_target );
		}

		// The old entry is already gone if this check fails, so a false return leaves the sprite
		// untraced.
		SsPart part = anim.GetPart( 1 );
		if( part == null ) {
			return false;
		}
		
		SSTraceTarget add = new SSTraceTarget();
		add.m_sprite = anim;
		add.m_updateTarget = target;
		// The part at index 1 is traced, and its Name becomes the entry name that the name filters
		// compare against.
		add.m_partRes = anim.PartResList[1];
		add.m_name = add.m_partRes.Name;
		
		this.m_traceList.Add (add);
		return true;
	}

	/// <summary>
	/// 追跡対象データ(任意のパーツ)を追加する
	/// </summary>
	/// <returns>追加できたか</returns>
	public bool AddSSAnimEx(SsSprite anim, SSAnimTraceAttr target, string name)
	{
		SSTraceTarget prev_target = null;
		foreach( SSTraceTarget t in this.m_traceList )
		{
			if( t.m_sprite == anim && t.m_name == name)
			{
				prev_target = t;
				break;
			}
		}
		if( prev_target != null )
		{
			this.m_traceList.Remove( prev_target );
		}

		SSTraceTarget add = new SSTraceTarget();
		add.m_sprite = anim;
		add.m_updateTarget = target;
		// The entry is built before the lookup; if no part has this name, the earlier entry has
		// still been removed and nothing is added.
		int id = this.GetSSPartsID (anim, name, out add.m_partRes);
		add.m_name = name;
		if( id == -1) {
			return false;
		}
		
		this.m_traceList.Add( add );
		return true;
	}

	/// <summary>
	/// ssアニメーションに対する追跡を停止
	/// </summary>
	public bool RemoveSSAnim(SsSprite anim)
	{
		bool ret = false;
		// Every entry for this sprite is removed, including named-part entries added through
		// AddSSAnimEx.
		foreach( SSTraceTarget tg in this.m_traceList.ToArray() )
		{
			// The loop walks a ToArray copy, so removing from m_traceList inside it does not break
			// the enumeration.
			if( tg.m_sprite == anim )
			{
				this.m_traceList.Remove( tg );
				ret = true;
			}
		}
		return ret;
	}

	/// <summary>
	/// すべてのssアニメーションに対する追跡を停止
	/// </summary>
	public bool RemoveAllSSAnim()
	{
		// Returns true only when there was something to clear.
		if( this.m_traceList.Count > 0 )
		{
			this.m_traceList.Clear ();
			return true;
		}
		return false;
	}

	/// <summary>
	/// 指定したアニメーション、名前に一致するパーツを検索
	/// </summary>
	private int GetSSPartsID(SsSprite anim, string name, out SsPartRes partRes)
	{
		int ret = -1;
		partRes = null;
		if( anim == null ) {
			return ret;
		}
		
		// Gives the index of the first part whose Name compares equal and sets partRes to it;
		// returns -1 with a null partRes when nothing matches or anim is null.
		for(int i=0; i<anim.PartResList.Length; ++i) {
			SsPartRes one = anim.PartResList[i];
			if( one.Name.CompareTo(name) == 0 ) {
				partRes = one;
				ret = i;
				break;
			}
		}
		
		return ret;
	}
}
