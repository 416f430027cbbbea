/*
 * Keeps the open asset bundle groups, keyed by profile name. Open creates each group once and
 * returns the existing one on repeat calls. Close unloads a group and removes it. The counter
 * properties add up download progress over all groups. CloseAll and CloseDynamicAll gather keys
 * first and close them in a second loop, because Close removes entries from the dictionary being
 * enumerated.
 */
using UnityEngine;
using System.Collections.Generic;

public class GarbezaAssetBundleGroups {

	private Dictionary<string, GarbezaAssetBundleGroup> m_groups = new Dictionary<string, GarbezaAssetBundleGroup>();

	public GarbezaAssetBundleGroup this[string profile] 
	{
		get{ return Get(profile); }
	}

	public int DownloadGroupCounter{
		get{
			// A group counts while it still has downloads pending or while it is not in use, so a
			// group that was opened but never downloaded counts as pending; only a finished group
			// that is in use drops out.
			int counter = 0;

			foreach( KeyValuePair<string, GarbezaAssetBundleGroup> kvp in m_groups )
			{
				GarbezaAssetBundleGroup group = kvp.Value;
				if( group.DownloadCounter >= 1  || ( group.IsUsed == false ) ){ // DownloadCounter == 1 はプロファイルIdleが意味します
					counter ++;
				}
			}
			
			return counter;	
		}
	}
	//アセットグループ内のアセットのダウンロードカウンター
	public int DownloadHandleCounter{
		get{
			int counter = 0;
			
			foreach( KeyValuePair<string, GarbezaAssetBundleGroup> kvp in m_groups )
			{
				GarbezaAssetBundleGroup group = kvp.Value;
				if( group.DownloadCounter >= 1  ){
					// A group with DownloadCounter 4 adds 3; a finished group at 0 adds nothing.
					counter += group.DownloadCounter - 1; // -1はグループのプロファイルを差し引くため
				}
			}
			
			return counter;	
		}
	}

	public int DownloadPreLoadCounter{
		get{
			int counter = 0;
			
			foreach( KeyValuePair<string, GarbezaAssetBundleGroup> kvp in m_groups )
			{
				GarbezaAssetBundleGroup group = kvp.Value;
				// Sums each group's outstanding preloads straight from the public field.
				counter += group.m_preLoadCounter;
			}
			
			return counter;	
		}
	}
	
	public GarbezaAssetBundleGroup Open( string profile )
	{
		GarbezaAssetBundleGroup group;
		// A repeat open returns the same instance without reparsing its profile.
		if( m_groups.TryGetValue( profile, out group ) == true ){

			GarbezaAssetBundleConsole.LogWarning( "Alread Opened:" + profile );
			return group;
		}

		group = new GarbezaAssetBundleGroup( profile, this );
		
		m_groups.Add( profile, group );

		return group;
	}
	
	public void Close( string profile )
	{
		GarbezaAssetBundleGroup group;
		
		// An unknown profile name is ignored.
		if( m_groups.TryGetValue( profile, out group ) == true )
		{
			group.Unload();
			m_groups.Remove( profile );
		}
	}
	
	public GarbezaAssetBundleGroup Get( string profile )
	{		
		GarbezaAssetBundleGroup group;
		if( m_groups.TryGetValue( profile, out group ) == true )
		{
			return group;
		}

		return null;
	}

	public void CloseAll()
	{
		List<string> deleteKeys = new List<string>();

		foreach( KeyValuePair<string, GarbezaAssetBundleGroup> kvp in m_groups )
		{
			GarbezaAssetBundleGroup group = kvp.Value;

			// Groups whose Lock is set survive; all others are unloaded and removed.
			if( !group.Lock )
			{
				deleteKeys.Add( kvp.Key );
			}
		}

		foreach( string key in deleteKeys )
		{
			Close(key);
		}
	}
	public void CloseDynamicAll() {
		List<string> deleteKeys = new List<string>();

		foreach( KeyValuePair<string, GarbezaAssetBundleGroup> kvp in m_groups )
		{
			GarbezaAssetBundleGroup group = kvp.Value;
			
			if( !group.Lock )
			{
				if( group.IsDynamic() ){
					deleteKeys.Add( kvp.Key );
				}
			}
		}
		
		foreach( string key in deleteKeys )
		{
			Close(key);
		}

	}

	public Object Load( string name )
	{
		return Load( name, typeof( Object ) );
	}

	public Object Load( string name, System.Type type )
	{		
		// Groups are searched in dictionary order, and the first non-null asset found wins.
		foreach( KeyValuePair<string, GarbezaAssetBundleGroup> kvp in m_groups )
		{
			GarbezaAssetBundleGroup group = kvp.Value;
			
			UnityEngine.Object obj = group.Load( name, type );
			
			if( obj != null ) { return obj; }
		}
		
		return null;
	}

	public string GetGroupList()
	{
		string desc = string.Empty;
		
		foreach( KeyValuePair<string, GarbezaAssetBundleGroup> kvp in m_groups )
		{
			GarbezaAssetBundleGroup group = kvp.Value;
			// One line per group, with '*' appended to groups whose downloads are done.
			desc += string.Format("{0}{1}\n", group.Name, group.IsDone ? "*" : string.Empty );
		}

		return desc;
	}
}
