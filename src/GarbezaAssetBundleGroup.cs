/*
 * Builds a group of asset bundle handles from the profile text stored under its name, downloads
 * them as one unit, and loads assets from whichever handle's bundle holds them. The constructor
 * parses the profile into m_handles. DownloadByText starts each handle with DownloadCallback as
 * its completion hook, and starts a coroutine that waits for IsDone before running the profile's
 * '@' command lines. DownloadCounter, m_downloaded and m_preLoadCounter together decide IsDone.
 * Unload reverses the handle locks taken by a normal download.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GarbezaAssetBundleGroup
{
	/// <summary>
	/// Receives every column of a space-separated '@' line, so index 0 is the command name itself.
	/// </summary>
	private delegate void Command(string[] args);
	/// <summary>
	/// Static, so one table is shared by every group; it is filled by the first constructor to run
	/// and later read by DoCommands.
	/// </summary>
	static Dictionary<string, Command> m_Commands;

	public string Name { get; private set; }

	/// <summary>
	/// Set to 1 by DownloadByText and back to 0 by Unload, so in practice it only flags whether the
	/// group is in use.
	/// </summary>
	private int m_referenceCounter;
	private GarbezaAssetBundleGroups m_groups;
	/// <summary>
	/// Stays false until DownloadByText has started every handle, so IsDone cannot report
	/// completion before any download begins.
	/// </summary>
	private bool m_downloaded;

	/// <summary>
	/// Keyed by handle Name, so a bundle listed twice in the profile appears once.
	/// </summary>
	public Dictionary<string, GarbezaAssetBundleHandle> m_handles;
	/// <summary>
	/// Counts started downloads whose callback has not fired yet, plus one while DownloadByText is
	/// still starting them.
	/// </summary>
	public int DownloadCounter { get; private set; }
	public int m_preLoadCounter;
	static bool m_loadAsync = false;
	static bool m_preLoad = true;

	/// <summary>
	/// When true, cached or finished handles are skipped, retries are disabled, each bundle is
	/// unloaded as soon as it arrives, and Unload leaves the handles alone.
	/// </summary>
	private bool m_downloadMode;
	private string m_script;

	public GarbezaAssetBundleGroup( string name, GarbezaAssetBundleGroups groups )
	{
		GarbezaAssetBundleConsole.Log("name :: " + name);
		this.Name = name;
		m_groups = groups;

		if( m_Commands == null )
		{
			m_Commands = new Dictionary<string, Command>();
			m_Commands.Add("@PlayMusic", CommandPlayMusic);
		}

		m_script= GarbezaAssetProfiles.GetProfile( Name);

		m_handles = CreateList(m_script);

			m_downloaded = false;
	}

	public Dictionary<string,GarbezaAssetBundleHandle> Handles
	{
		get{
			return m_handles;
		}
	}
	/// <summary>
	/// Builds a fresh list on every call, in dictionary enumeration order, so callers can change it
	/// without touching m_handles.
	/// </summary>
	public List<GarbezaAssetBundleHandle> HandleList{
		get{
			if( m_handles == null ){
				return null;
			}
			List<GarbezaAssetBundleHandle> dictToList = new List<GarbezaAssetBundleHandle>();
			foreach( KeyValuePair<string,GarbezaAssetBundleHandle> kvp in m_handles ){
				GarbezaAssetBundleHandle handle = kvp.Value;
				dictToList.Add( handle );
			}
			return dictToList;
		}
	}
	public bool Lock{ get; set; } // 決してアンロードしない制御
	public string Error { get; private set; }

	public GarbezaAssetBundleHandle this[ string name ]
	{
		// Goes through Get, so an unknown name throws KeyNotFoundException instead of returning
		// null.
		get{
			return Get(name);
		}
	}


	public bool IsDonePreLoad
	{
		get{
			return m_preLoadCounter <= 0;
		}
	}
	
	public bool IsUsed
	{
		get{
			return m_referenceCounter > 0;
		}
	}
	
	// ダウンロード完了状態
	// 全てダウンロード完了状態になっていることを保証
	public bool IsDone
	{
		get{
			// Example: three handles started gives a counter of 1+3=4, which drops to 3 once the
			// loop ends, and reaches 0 after the third callback; pending preloads still hold it
			// false.
			return m_downloaded && DownloadCounter <= 0 && IsDonePreLoad;
		}
	}

	// Debug:async read toggle
	public static void ToggleAsync()
	{
		m_loadAsync = !m_loadAsync;
	}
	public static void TogglePreLoad()
	{
		m_preLoad = !m_preLoad;
	}

	// 情報表示
	public void Dump()
	{
		GarbezaAssetBundleConsole.Log("GROUP: " + Name);
		foreach(KeyValuePair<string ,GarbezaAssetBundleHandle> kvp in m_handles )
		{
			GarbezaAssetBundleHandle handle = kvp.Value;
			// Prints 'o' when the handle's bundle is loaded and 'x' when it is not.
			GarbezaAssetBundleConsole.Log("G[" + handle.Name + "]: " + ((handle.AssetBundle == null)?"x":"o"));
		}
	}

	public static GarbezaAssetBundleGroup Open(string profile){
		return null;
	}

	public void Close()
	{
		// The owning registry unloads this group and removes it by name; with no owner nothing
		// happens.
		if( m_groups != null ){ m_groups.Close(this.Name); }
	}


	public bool IsDynamic()
	{
		// Names starting with '[' are treated as dynamic, which is what CloseDynamicAll selects
		// on.
		if( Name[0] == '['){
			return true;
		}else{
			return false;
		}
	}

	public void SetDownloadMode( bool flag )
	{
		m_downloadMode = flag;
	}

	public UnityEngine.Object Load( string name )
	{
		return Load( name, typeof( UnityEngine.Object ) );
	}

	public UnityEngine.Object Load( string name, System.Type type )
	{
		// ハンドルの辞書がなければ返却
		if( m_handles == null )
		{
			return null;
		}

		// Returns the first non-null match in dictionary order; handles whose bundle has not
		// arrived yet are skipped, so the result is null until some download finishes.
		foreach(KeyValuePair<string ,GarbezaAssetBundleHandle> kvp in m_handles )
		{
			GarbezaAssetBundleHandle handle = kvp.Value;

			// ダウンロード完了前かもしれない
			if( handle.AssetBundle != null )
			{
				UnityEngine.Object obj = handle.AssetBundle.LoadAsset( name, type );
				if( obj != null )
				{
					return obj;
				}
			}
			
		}

		return null;
	}

	public UnityEngine.Object[] LoadAll()
	{
		return LoadAll( typeof(UnityEngine.Object));
	}

	public UnityEngine.Object[] LoadAll(System.Type type)
	{
		// Two passes: the first collects each bundle's array and sums the lengths, the second
		// copies them into one array, e.g. bundles holding 2 and 3 assets give a 5-element result.
		List<UnityEngine.Object[]> objectList = new List<UnityEngine.Object[]>();
		int totalLength = 0;
		foreach(KeyValuePair<string ,GarbezaAssetBundleHandle> kvp in m_handles )
		{
			GarbezaAssetBundleHandle handle = kvp.Value;
			// UnityEngine.Object converts to false when the reference is null or destroyed, so
			// unloaded bundles are skipped.
			if( handle.AssetBundle )
			{
				UnityEngine.Object[] objects = handle.AssetBundle.LoadAllAssets(type);
				objectList.Add (objects);
				totalLength += objects.Length;
			}
		}

		UnityEngine.Object[] combinedList = new UnityEngine.Object[totalLength];

		int counter = 0;

		foreach( UnityEngine.Object[] list in objectList ){
			foreach( UnityEngine.Object obj in list ){
				combinedList[counter++] = obj;
			}
		}

		return combinedList;
		
	}
	

	// privateだけどPublicじゃないと参照できないからしかたないんだよなー
	public void PreLoad( GarbezaAssetBundleHandle handle )
	{
		// Incremented before the coroutine starts, so IsDonePreLoad turns false immediately; the
		// coroutine runs on the manager because this class is not a MonoBehaviour.
		m_preLoadCounter++;

		Toolbox.Get<GarbezaAssetManager>().StartCoroutine( PreLoadAllWait( handle ) );
	}

	public IEnumerator PreLoadAllWait( GarbezaAssetBundleHandle handle )
	{
		// Waits for the end of the frame and two more frames, then loads everything synchronously
		// and logs the time, e.g. 0.0425 s is logged as 42ms.
		yield return new WaitForEndOfFrame();
		yield return 0;
		yield return 0; 
		float t0 = Time.realtimeSinceStartup;
		handle.AssetBundle.LoadAllAssets();
		float t1 = Time.realtimeSinceStartup - t0;
		GarbezaAssetBundleConsole.Log( "LoadAll:" + handle.Name + ":" + (int)(t1*1000) + "ms");
		m_preLoadCounter--;
		yield break;
	}
	
	public GarbezaAssetBundleHandle Get( string name )
	{
		return m_handles[name];
	}
	
	public void Download()
	{
		DownloadByText(m_script);
	}

	// プロファイル名をテキストを指定してダウンロード
	public void DownloadByText( string script )
	{
		// The handles come from the profile parsed in the constructor; the script argument only
		// drives the log line and the '@' commands run after completion.
		GarbezaAssetBundleConsole.Log("Download AssetGroup: " + Name + "\n" + script );

		// 2014/08/20 使用中なら空
		if( IsUsed )
		{
			GarbezaAssetBundleConsole.LogError("Asset.AssetBundleGroup is already used: " + Name );
			return;
		}
		
		m_referenceCounter = 1;
		Error = null;

		// １つ多くカウント
		DownloadCounter = 1;

		// ハンドルデータを回す
		foreach(KeyValuePair<string ,GarbezaAssetBundleHandle> kvp in m_handles )
		{
			GarbezaAssetBundleHandle handle = kvp.Value;

			// ダウンロードモードならキャッシュはダウンロードしない
			if( m_downloadMode )
			{
				// Download mode skips handles that are finished or already cached; they add
				// nothing to DownloadCounter.
				if( handle.IsDone )
				{
					continue;
				}

				if( handle.IsCached() )
				{
					// 2014/08/23: ダウンロードモードなら、すでにキャッシュしているものは落とさないように変更
					continue;
				}
			
			}
			else
			{
				// 2014/08/23 すでにあるにしても落とす
				// ゲーム中での通常ロードならロックをかける
				handle.Lock();
			}

			// Retries are allowed only outside download mode; the same flag also decides whether
			// the handle runs its per-extension post-processing.
			bool canRetry = m_downloadMode == true ? false : true;
			// Download returns false for a handle that is already loading or loaded; such handles
			// are not counted and their callback is not awaited, e.g. three handles with one
			// already loaded give 1+2=3.
			if( handle.Download( true, new GarbezaAssetBundleHandle.DownloadCallback( DownloadCallback ), canRetry ) == true )
			{
				DownloadCounter++;
			}
		}

		// The coroutine polls IsDone each frame; once it is true, it unloads the whole group on
		// any error or otherwise runs the script's '@' lines.
		Toolbox.Get<GarbezaAssetManager>().StartCoroutine( DownloadCommand( script ) );

		// Drops the extra count taken before the loop; if no handle was started, it reaches 0
		// here.
		DownloadCounter--;
		m_downloaded = true;
	}

	// リトライ数を数える
	public int CalcDownloadCount()
	{
		// Counts handles that still need downloading, using the same skip rules as DownloadByText.
		int retryCount = 0;
		
		// ハンドルデータを回す
		foreach(KeyValuePair<string ,GarbezaAssetBundleHandle> kvp in m_handles )
		{
			GarbezaAssetBundleHandle handle = kvp.Value;

			// ダウンロード完了
			if( handle.IsDone )
			{
				continue;
			}

			// ダウンロードモードならキャッシュ分はカウントしない
			if( m_downloadMode && handle.IsCached() )
			{
				continue;
			}

			retryCount ++;
		}

		return retryCount;
	}



	public void Unload()
	{
		// A group that was never downloaded, or was already unloaded, is left untouched.
		if( IsUsed == false ){ return; }

		if( !m_downloadMode )
		{
			foreach(KeyValuePair<string ,GarbezaAssetBundleHandle> kvp in m_handles )
			{
				GarbezaAssetBundleHandle handle = kvp.Value;
			
				// Each handle's bundle is released only when its own lock count falls to zero or
				// below, so a bundle also locked by another group stays loaded.
				handle.Unlock(); // 前JELLYでは内部でアンロックしていたが、クライアントでアンロックを実施
				handle.Unload();
			
			
			}
		}

		m_referenceCounter = 0;


	}

	private static void CommandPlayMusic( string[] args )
	{
		// Only logs the first argument after the command name.
		GarbezaAssetBundleConsole.Log( "@PlayMusic: " + args[1] );
	}

	private IEnumerator PreLoadAsyncWait( GarbezaAssetBundleHandle handle, GarbezaAssetBundleLoadAllRequest request )
	{
		// Polls once per frame until the request's counter drops to zero or below, then releases
		// this group's preload count.
		while( request.IsDone == false )
		{
			yield return 0;
		}

		m_preLoadCounter --;
	}

	// ダウンロード用リストアップ
	// 空白でスペレーションした行を返却
	//
	// 対応フォーマット
	// AssetBundle名 プリロードするかどうか
	//
	private Dictionary<string, GarbezaAssetBundleHandle> CreateList( string text )
	{
		// Each line is split on spaces; the first column names a bundle, or a pattern containing
		// '*' or '?', which the manager's dictionary expands into several handles.
		Dictionary<string, GarbezaAssetBundleHandle> dictionary = new Dictionary<string, GarbezaAssetBundleHandle>();
		char[] splitWord= { (char)' ' };

		foreach( string[] cols in CSVReader.Parser( text, splitWord, CSVReader.Options.None ) )
		{
			// Lines whose first column starts with '#' or '@' add no handles; the '@' lines are
			// run later by DoCommands.
			if ( cols[ 0 ][ 0 ] == '#' || cols[ 0 ][ 0 ] == '@' )
			{
				continue;
			}
			
			// ハンドルを参照（もしくは作成）
			// ワイルドカード対応のためのコード

			string target = cols[ 0 ];

			GarbezaAssetBundleHandle [] handles;
			if( target.Contains( "*" ) || target.Contains( "?" ) )
			{
				handles = Toolbox.Get<GarbezaAssetManager>().Dictionary.CollectAssetBundleHandles( target );
			}
			else
			{
				handles = new GarbezaAssetBundleHandle [] { Toolbox.Get<GarbezaAssetManager>().Dictionary[ target ] };
			}
			
			// 認識できなかったバンドル名
			if( handles == null || handles[0] == null )
			{
				GarbezaAssetBundleConsole.LogError( "Wrong bundlename:" + target );
				continue;
			}

			foreach( GarbezaAssetBundleHandle handle in handles )
			{
				// 入れてなければ入れる
				if( dictionary.ContainsKey( handle.Name ) == false )
				{
					dictionary.Add( handle.Name, handle );
				}

				// プリロードリクエストあれば設定 
				if( m_preLoad )
				{
					// A second column of exactly "L" marks the handle for preloading, e.g. "ui_*
					// L" marks every match; the flag is set on the handle object obtained from the
					// manager's dictionary, and only while the static preload toggle is on.
					if( cols.Length >= 2 )
					{
						if( cols[1] == "L" )
						{
							handle.PreLoad = true;
						}
					}
				}
			}
		}
		
		return dictionary;
	}

	// 空白でスペレーションされてた行を返却
	private void DoCommands( string text )
	{
		char[] splitWord= { (char)' ' };

		foreach( string[] cols in CSVReader.Parser( text, splitWord, CSVReader.Options.None ) )
		{
			// コマンド入力
			if( cols[0][0] == '@' )
			{
				// A command name missing from the table throws KeyNotFoundException.
				m_Commands[cols[0]].Invoke( cols );
			}
		}
	}

	private IEnumerator DownloadCommand( string script )
	{
		while( IsDone == false )
		{
			yield return 0;
		}

		if( Error != null )
		{
			// Any handle error unloads the whole group and skips the commands.
			Unload();
			yield break;
		}

		DoCommands( script );
	}
		
	private void DownloadCallback( GarbezaAssetBundleHandle handle )
	{
		// Called once for each started handle, after success, failure or cancellation alike.
		DownloadCounter--;

		// ダウンロード失敗
		if( handle.Error != null )
		{
			// Only the first failure is kept in Error; at that moment the manager's queued work is
			// cancelled, so the handles still waiting end through their cancel path.
			if( Error == null )
			{			
				Error = "ダウンロードに失敗しました。\n"+handle.Error;

				// 最初のエラー通知時にブロードキャストタスクを殺す
				Toolbox.Get<GarbezaAssetManager>().Dictionary.CancelWork();
			}

			return;
		}

		// ダウンロードモードならアンロードする
		if( m_downloadMode )
		{
			// In download mode each bundle is released as soon as it arrives, and an unused-assets
			// sweep runs whenever the counter lands on a multiple of 20, e.g. at 40, 20 and 0.
			handle.Unload();
			
			// 20を適当なデバッグ定数として扱っています
			if( DownloadCounter % 20 == 0 )
			{
				// 現在未使用のAssetをアンロードする
				Resources.UnloadUnusedAssets();
			}
		}
		else
		{
			if( handle.PreLoad ){
				// Outside download mode, handles flagged by an "L" column start preloading; this
				// keeps IsDone false until their assets are loaded.
				PreLoad( handle );
			}
		}
		

	}
}
