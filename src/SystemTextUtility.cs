/*
 * Keeps three static string tables: one read from Resources, one from a single asset bundle, and
 * one for story text read from bundles or from edit-mode files. Initialize hands GarbezaSystemText
 * three delegates over these tables: a lookup, a total count and a key list. Every loader feeds
 * AnalyzeTextAsset, which flattens nested JSON into one of the tables. Reset empties the bundle
 * and story tables but keeps the Resources one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public static class SystemTextUtility
{
	/// <summary>
	/// Filled only by LoadPrein and never cleared by Reset, so its entries last for the life of the
	/// process.
	/// </summary>
	static Dictionary<string,string> m_preinDictionary = new Dictionary<string, string> ();
	static Dictionary<string,string> m_appendDictionary = new Dictionary<string, string> ();
	static Dictionary<string,string> m_storyDictionary = new Dictionary<string, string> ();

	public static bool IsInitialized
	{
		get;
		private set;
	}

	public static void Initialize()
	{
		// Lookup order gives the append table priority over story, and story over prein; a key
		// present in both append and prein returns the append text. A null, empty or unknown key
		// yields string.Empty rather than null.
		Toolbox.Get<GarbezaSystemText>().SetMethod( 
		(string key) =>
		{
			if( string.IsNullOrEmpty( key ) )
			{
				return string.Empty;
			}
			
			if( m_appendDictionary.ContainsKey( key ) )
			{
				return m_appendDictionary[key];
			}

			if( m_storyDictionary.ContainsKey( key ) )
			{
				return m_storyDictionary[key];
			}

			if( m_preinDictionary.ContainsKey( key ) )
			{
				return m_preinDictionary[key];
			}

			return string.Empty;
		},
			() =>
		{
			// A key stored in two tables is counted twice, so this total can exceed the number of
			// distinct keys.
			return m_preinDictionary.Count + m_appendDictionary.Count + m_storyDictionary.Count;
		},
			() =>
		{
			// Keys are gathered prein, then story, then append, which is not the lookup order, and
			// a key held by several tables appears once per table.
			List<string> keyList = new List<string>();
			foreach( string key in m_preinDictionary.Keys )
			{
				keyList.Add( key );
			}

			foreach( string key in m_storyDictionary.Keys )
			{
				keyList.Add( key );
			}

			foreach( string key in m_appendDictionary.Keys )
			{
				keyList.Add( key );
			}

			return keyList.ToArray();
		}
		);

		IsInitialized = true;
	}

	public static void Reset()
	{
		m_appendDictionary.Clear();
		m_storyDictionary.Clear();
	}
	
	public static void LoadPrein( string jsonFileName )
	{
		if( string.IsNullOrEmpty( jsonFileName ) )
		{
			return;
		}

		// LoadPrein never clears its table, so loading a second file adds to it; a missing or
		// non-text asset arrives as null and is ignored.
		TextAsset textAsset = Resources.Load( "Database/" + jsonFileName ) as TextAsset;
		AnalyzeTextAsset( textAsset , m_preinDictionary );
	}

	public static void LoadBundle( string jsonFileName , System.Action finishCallback )
	{
		if( string.IsNullOrEmpty( jsonFileName )  )
		{
			return;
		}
		
		// The old append text is dropped before the download starts, so lookups made meanwhile
		// fall through to story and prein, and after a failed download the table stays empty.
		m_appendDictionary.Clear();

		Toolbox.Get<AssetBundleManager>().Download( jsonFileName , ( AssetBundle assetBundle ) =>
			{
				// The text asset inside the bundle must carry the same name as the bundle, and the
				// bundle is released only after its text has been parsed.
				TextAsset textAsset = assetBundle.LoadAsset( jsonFileName , typeof( TextAsset ) ) as TextAsset;
				AnalyzeTextAsset( textAsset , m_appendDictionary );
				Toolbox.Get<AssetBundleManager>().Release( jsonFileName );

				if( finishCallback != null )
				{
					finishCallback();
				}
			} ,
			( string errorFileName ) =>
			{
				// The finish callback fires on failure as well, so reaching it does not mean the
				// text was loaded.
				Console.LogError( "SystemTextUtility assetBundle not found. [ " + errorFileName + " ]" );
				if( finishCallback != null )
				{
					finishCallback();
				}
			},
			".bndl"
		);
	}

	public static void LoadStoryEvent( System.Action finishCallback )
	{
		// Story text is loaded at most once; a load that ended with nothing added leaves the table
		// empty, so the next call tries again.
		if( m_storyDictionary.Count > 0 )
		{
			if( finishCallback != null )
			{
				finishCallback();
			}

			return;
		}

		string[] jsonFileNames = new string[]
		{
			"StoryNameTextJson" ,
			"StorySerifTextJson" ,
		};

		if( PlayerPreference.StoryEditMode )
		{
			for( int i = 0 ; i < jsonFileNames.Length ; ++ i )
			{
				// In edit mode, the bare file name without ".txt" is passed as the JSON root key,
				// so each file must wrap its data under that name.
				string jsonBody = StoryEventManager.ParseStoryEvent( jsonFileNames[i] + ".txt" );
				if( ! string.IsNullOrEmpty( jsonBody ) )
				{
					AnalyzeTextAsset( jsonBody , jsonFileNames[i], m_storyDictionary );
				}
				else
				{
					Console.LogError( "SystemTextUtility load error. = " + jsonFileNames[ i ] );
				}
			}
			if( finishCallback != null )
			{
				finishCallback();
			}
		}
		else
		{
			Toolbox.Get<AssetBundleManager>().Download( jsonFileNames , ( AssetBundle[] assetBundles ) =>
			{
				if( assetBundles != null )
				{
					for( int i = 0 ; i < assetBundles.Length ; ++ i )
					{
						// Each returned bundle is matched to a file name by index, so the order of
						// the bundles must follow jsonFileNames.
						TextAsset textAsset = assetBundles[i].LoadAsset( jsonFileNames[i] , typeof( TextAsset ) ) as TextAsset;
						AnalyzeTextAsset( textAsset , m_storyDictionary );
					}
				}
				else
				{
					Console.LogError( "SystemTextUtility assetBundles is null." );
				}
				
				Toolbox.Get<AssetBundleManager>().Release( jsonFileNames );
				
				if( finishCallback != null )
				{
					finishCallback();
				}
			} ,
			() =>
			{
				Console.LogError( "SystemTextUtility assetBundle not found." );
				if( finishCallback != null )
				{
					finishCallback();
				}
			},
			".bndl"
			);
		}
	}

	public static Dictionary<string,string> DuplicateAppendDictionary()
	{
		// Returns a new dictionary, so callers can change the copy without touching the live
		// lookup table.
		return new Dictionary<string, string>( m_appendDictionary );
	}
	
	static void AnalyzeTextAsset( TextAsset textAsset  , Dictionary<string,string> dictionary )
	{
		if( textAsset == null )
		{
			return;
		}

		// The asset's name serves as the JSON root key.
		AnalyzeTextAsset( textAsset.text , textAsset.name , dictionary );
	}

	static void AnalyzeTextAsset( string textBody , string textName  , Dictionary<string,string> dictionary )
	{
		if( string.IsNullOrEmpty( textBody ) )
		{
			return;
		}

		if( string.IsNullOrEmpty( textName ) )
		{
			return;
		}
		
		// Expected shape is {textName: {group: {key: text}}}; group names are dropped and only the
		// inner keys are stored, so {"A":{"g1":{"k1":"x"},"g2":{"k2":"y"}}} read as "A" adds k1→x
		// and k2→y.
		IDictionary json = (IDictionary)JsonFx.Json.JsonReader.Deserialize(textBody);
		if( json == null )
		{
			return;
		}
		
		IDictionary data = (IDictionary)( json[textName] );
		if( data == null )
		{
			return;
		}
		
		foreach( var key1 in data.Keys )
		{
			string keyFormat1 = key1 as string;
			// Every group value must itself be a JSON object, since it is cast straight to
			// IDictionary.
			IDictionary data2 = (IDictionary)( data[key1] );
			foreach( var key2 in data2.Keys )
			{
				string keyFormat2 = key2 as string;
				// Non-string values turn into null through as and are skipped, together with empty
				// strings.
				string texts = data2[key2] as string;

				if( string.IsNullOrEmpty( texts ) )
				{
					continue;
				}
				
				// The first text stored for a key wins, including across several files loaded into
				// the same table; later copies are only logged.
				if( dictionary.ContainsKey( keyFormat2 ) )
				{
					Console.LogWarning( "SystemTextUtility already exist [ " + keyFormat2 + " ]" );
					continue;
				}

				dictionary.Add( keyFormat2 , texts );
			}
		}
	}

}
