/*
 * Keeps named entries with reference counts. Add creates an entry with count 1, or increments the
 * count of an existing one. Remove decrements the count and deletes the entry only when it reaches
 * zero, returning the entry at that point and null otherwise. Null or empty keys are ignored by
 * Add, Remove and Contains, and the indexer returns null for them. Add leaves each entry's handle
 * null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GarbezaAssetBundleObject {
	
	public GarbezaAssetBundleHandle m_handle;
	public int m_counter;
}

// こいつはイレギュラーな存在なのでPaonDictionaryは継承していません
public class GarbezaAssetBundleObjectDictionary
	: System.Collections.IEnumerable
{
	/// <summary>
	/// The only store; each value holds how many Add calls are not yet matched by Remove.
	/// </summary>
	private Dictionary<string, GarbezaAssetBundleObject> m_dictionary = new Dictionary<string, GarbezaAssetBundleObject>();

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return	GetEnumerator();
	}
	
	public GarbezaAssetBundleObject this[string key]
	{
		get{
			if( string.IsNullOrEmpty( key ) == false )
			{
				if( m_dictionary.ContainsKey( key ) == true )
				{
					return m_dictionary[key];
				}
			}

			return null;
		}
	}

	public List<KeyValuePair<string, int>> List
	{
		get{
			// A snapshot of key and count pairs; later Add or Remove calls do not change it.
			List<KeyValuePair<string, int>> stackedList = new List<KeyValuePair<string, int>>();
			
			foreach( KeyValuePair<string, GarbezaAssetBundleObject> kvp in m_dictionary )
			{
				stackedList.Add( new KeyValuePair<string,int>( kvp.Key, kvp.Value.m_counter ) );
			}

			return stackedList;
		}
	}
	
	public GenericEnumrator<string, GarbezaAssetBundleObject> GetEnumerator()
	{
		return	new GenericEnumrator<string, GarbezaAssetBundleObject>( m_dictionary );
	}
	
	// Dictionaryへの追加
	public GarbezaAssetBundleObject Add( string key )
	{
		// もしかするとnullかもしれない
		if( string.IsNullOrEmpty( key ) == true )
		{
			return null;
		}

		GarbezaAssetBundleObject obj= null;
		
		if( m_dictionary.ContainsKey( key ) == false )
		{
			obj = new GarbezaAssetBundleObject();
			obj.m_counter = 1;
			obj.m_handle = null;
		
			m_dictionary.Add( key, obj );
		}else{
			obj = m_dictionary[key];
			// Example: Add("a") twice gives a count of 2; the first Remove("a") returns null and
			// leaves 1, and the second returns the entry and deletes it.
			obj.m_counter ++;
		}

		return obj;
	}
	
	// Dictionaryから消去
	public GarbezaAssetBundleObject Remove( string key )
	{
		// もしかするとnullかもしれない
		if( string.IsNullOrEmpty( key ) == true )
		{
			return null;
		}
		
		if( m_dictionary.ContainsKey( key ) == false )
		{
			return null;
		}
		
		GarbezaAssetBundleObject obj= m_dictionary[key];

		// A count can only reach zero here because every stored entry starts at 1 and grows only
		// through Add.
		obj.m_counter --;

		if( obj.m_counter > 0 ){
			return null;
		}
		
		m_dictionary.Remove( key );

		return obj;
	}

	public void Clear()
	{
		// Drops every entry regardless of its count.
		m_dictionary.Clear();
	}
		
	public bool Contains( string key )
	{
		// もしかするとnullかもしれない
		if( string.IsNullOrEmpty( key ) == true )
		{
			return false;
		}
		
		// True for any stored key; a key stays stored for as long as its count is above zero.
		return m_dictionary.ContainsKey( key );
	}
}
