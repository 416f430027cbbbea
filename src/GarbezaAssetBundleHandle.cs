/*
 * Wraps one asset bundle file: its server path, version and CRC, the loaded AssetBundle, and a
 * state machine whose current step is the delegate m_phase. Download and Unload only record a
 * request and invoke the current phase. PhaseIdle turns a load request into a queued Load_
 * coroutine on the manager's dictionary. Load_ fetches the bundle through UnityWebRequest, retries
 * or fails, and LoadFinalize reports to the callback. PhaseStable acts on unload requests,
 * releasing the bundle only when LockCount is zero or below. GarbezaAssetBundleLoadAllRequest is a
 * counter that reports done at zero or below.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class GarbezaAssetBundleLoadAllRequest
{
	public Object[] m_assets;
	public int m_loadCounter;

	public bool IsDone
	{
		get{
			return m_loadCounter <= 0;
		}
	}
}

public class GarbezaAssetBundleHandle
{
	/// <summary>
	/// Rebuilt by UpdateLoadMeter: colour tags plus one '#' for each handle currently loading.
	/// </summary>
	public static string m_loadMeter;

	public delegate void DownloadCallback( GarbezaAssetBundleHandle handle );

	private enum Request
	{
		None = 0,
		Load = 1,
		Unload = 2,
	}

	public AssetBundle AssetBundle { get; private set; }
	public string Name
	{
		get{
			// The last '/'-separated segment of Path, e.g. "bundles/ui/main.unity3d" gives
			// "main.unity3d"; a path without '/' is returned whole.
			string[] items = Path.Split( "/".ToCharArray() );
			return items[ items.Length - 1 ];
		}
	}
	public string Extension { get; private set; }
	public string Path { get; private set; }
	public int Version { get; private set; }
	public uint CRC{ get ; private set; }
	public int LockCount { get; set; }
	/// <summary>
	/// A handle that failed while retries were still allowed is not done, because Load_ keeps
	/// trying it.
	/// </summary>
	public bool IsDone { get{ return m_phase == PhaseStable || (( m_isRetry == false )&&( Error != null ));} }
	public string Error { get; private set; }
	public float Progress { get; private set; }
	public bool PreLoad { get; set; }
	public bool Registered { get; set; }

	private bool m_unloadAllLoadedObjects;
	private bool m_isRetry;
	private int ErrorRetryCount { get; set; }
	private bool m_isExtensionPostProcess;

	public static bool CancelMode { get; set; }
	/// <summary>
	/// Shared by every handle; Load_ waits while it is true before counting a retry, and
	/// ResetStaticProperty clears it.
	/// </summary>
	private static bool m_retrySemaphore = false;

	private GarbezaAssetBundleHandle.Request m_request; 
	private bool m_isCachedFlag;
	/// <summary>
	/// The current state: PhaseNone after the constructor, PhaseIdle after Create, and
	/// PhaseLoading, PhaseStable or PhaseError later on.
	/// </summary>
	private System.Action m_phase;
	
	private GarbezaAssetBundleHandle.DownloadCallback m_callback;

	private static bool m_dispLog = true;

	
	public GarbezaAssetBundleHandle()
	{
		m_phase = PhaseNone;
		ErrorRetryCount = 0;
	}


	private static string m_timestamp;
	public static void ResetStaticProperty(){
		// These statics outlive every instance, so they must be reset explicitly.
		CancelMode = false;
		m_retrySemaphore = false;
		m_loadMeter = null;
	}

	public static string UncachedTimeStamp
	{
		get{
			// Always empty, so the full URL and the plain URL are the same string.
			return string.Empty;
		}
	}
	public string GetURL(){
		return MakeAssetBundleURL( Path );
	}
	
	public string GetFullURL(){
		return MakeAssetBundleFullURL( Path );
	}

	public static string MakeAssetBundleURL( string bundle_filename ){
		return Toolbox.Get<GarbezaAssetManager>().GetResourceServerURL() + bundle_filename;
	}
	
	public static string MakeAssetBundleFullURL( string bundle_filename ){
		return MakeAssetBundleURL( bundle_filename ) + UncachedTimeStamp;
	}

	// 作成（ゲームではダウンロード時に呼ばれる）
	public static GarbezaAssetBundleHandle Create( string name, string path, int version, bool mark, uint crc )
	{
		// Only the extension of name is kept; Name itself is derived from path.
		GarbezaAssetBundleHandle handle = new GarbezaAssetBundleHandle();
		handle.Path = path;
		handle.Version = version;
		handle.m_phase = handle.PhaseIdle;
		handle.Extension = System.IO.Path.GetExtension( name );
		handle.CRC = crc;

		return handle;
	}

	public void ChangeUrl( string path, int version, uint crc )
	{
		// Changes the download source only; a loaded bundle, the phase and the locks are left as
		// they are.
		Path = path;
		Version = version;
		CRC = crc;
	}


	public bool Download( bool isRetry, GarbezaAssetBundleHandle.DownloadCallback callback )
	{
		return Download( isRetry, callback, true );
	}



	public bool Download( bool isRetry, GarbezaAssetBundleHandle.DownloadCallback callback, bool isExtensionPostProcess )
	{
		Log("Download: " + Path );

		// A pending load or an already loaded bundle makes the call return false and leaves the
		// earlier callback in place.
		if( ( m_request == Request.Load ) || ( m_phase == PhaseStable ) ) { 
			Log("Download: false" );
			return false;
		}
		
		m_request = Request.Load;
		Progress = 0f;
		Error = null;
		m_isRetry = isRetry;
		m_callback = callback;
		m_isExtensionPostProcess = isExtensionPostProcess;

		// In PhaseIdle this queues the load; PhaseLoading ignores it, and PhaseNone only logs an
		// error.
		m_phase.Invoke();

		return true;
	}

	public void Unload()
	{
		Unload(false);
	}

	public void Unload( bool unloadAllLoadedObjects )
	{
		Log("Unload: " + this.Path + ": "+ unloadAllLoadedObjects );

		// Only PhaseStable consumes an unload request, so in other phases it stays pending until a
		// Download call replaces it.
		if( ( m_request == Request.Unload ) ) { return; }
		m_unloadAllLoadedObjects = unloadAllLoadedObjects;
		m_request = Request.Unload;
		m_phase.Invoke();
	}

	// キャッシュ有無を返します
	public bool IsCached()
	{
		// Uses the same URL and version as the download request, so both refer to the same cache
		// entry.
		return Caching.IsVersionCached( MakeAssetBundleFullURL(this.Path) , this.Version );
	}
	
	public void Lock()
	{
		// Neither counter is bounded; Unload_ treats any value of zero or below as unlocked.
		LockCount ++;
	}
	
	public void Unlock()
	{
		LockCount --;
	}
	
	public override string ToString ()
	{
		return string.Format( "{0}({1}).{2}", Path, Version, LockCount );
	}

	public void UnloadForce()
	{
		// Ignores LockCount and unloads every loaded object; the phase and request stay unchanged.
		if( AssetBundle != null )
		{
			AssetBundle.Unload(true);
			AssetBundle = null;
			LockCount = 0;
		}
	}

	private static void UpdateLoadMeter()
	{
		bool cur = false;
		// Example: loading handles that are uncached, cached, cached, uncached give
		// "[ff0000]#[0088ff]##[ff0000]#", with a new tag only where the cached state changes.
		m_loadMeter = "[ff0000]";
		foreach( GarbezaAssetBundleHandle handle in m_loadList ){
			if( cur != handle.m_isCachedFlag  )
			{
				cur = handle.m_isCachedFlag;
				m_loadMeter += cur ? "[0088ff]#" : "[ff0000]#";
			}
			else
			{
				m_loadMeter += "#";
			}
		}
	}

	private void Log( object message )
	{
		bool isLog=m_dispLog;
		
		if( isLog )
		{
			GarbezaAssetBundleConsole.Log( "Asset: " + message );
		}
	}

	private void PhaseNone()
	{
		if( m_request != Request.None )
		{
			GarbezaAssetBundleConsole.LogError( "need initialize" );
		}
	}
	
	private void PhaseIdle()
	{
		// Only a load request does anything here; the phase becomes PhaseLoading before the work
		// is queued, and the dictionary receives both the coroutine and the cancel hook.
		if( m_request == Request.Load )
		{
			// ダウンロードスレッドを実行する
			m_isCachedFlag = IsCached();
			m_loadList.Add( this );
			UpdateLoadMeter();
			
			m_phase = PhaseLoading;
			Toolbox.Get<GarbezaAssetManager>().Dictionary.AddWork( Load_(), LoadCancel_ ); // 多重ロード禁止
		}
	}

	static List<GarbezaAssetBundleHandle> m_loadList = new List<GarbezaAssetBundleHandle>();

	/// <summary>
	/// Deliberately inert: an Unload called during loading is carried out when Load_ invokes
	/// PhaseStable right after the bundle arrives.
	/// </summary>
	private void PhaseLoading()
	{
	}
	
	private void PhaseStable()
	{
		if( m_request == Request.Unload )
		{
			// If the bundle is locked, the request is still cleared and the phase stays stable, so
			// a later Unload call is needed.
			if( Unload_() )
			{
				m_phase = PhaseIdle;
			}
			m_request = Request.None;
		}
	}
	
	private void PhaseError()
	{
		// Returns the handle to idle so that a later Download can start it again.
		m_request = Request.None;
		m_phase = PhaseIdle;
	}

	IEnumerator Load_()
	{
		// Each pass through the loop is one attempt; CancelMode is checked first, so a cancel ends
		// the loop before the next attempt starts.
		while(true){

			// キャンセルします
			if( CancelMode )
			{		
				GarbezaAssetBundleConsole.Log("Cancel: " + Path );
				Error = "499 User Canceled";
				m_phase = PhaseIdle;
				m_request = Request.None;
				break;
			}
		
			Log("Download: " +(IsCached() ? "C," : "D,"  ) + Path + "," + Version + "\n");
			Error = null;
			Progress = 0f;

			// キャッシュ通信の準備が出来ていなければ待つ
			while(Caching.ready == false)
			{
				yield return null;
			}

			// Load処理
			{
				string url= MakeAssetBundleFullURL( Path );

				Log( "DL:" + url );

			 	//都度書き換え係かもしれないので
				url = MakeAssetBundleFullURL( Path );

				// The version is the cache key; a CRC of 0 tells Unity to skip its CRC check.
				UnityWebRequest request = UnityWebRequest.GetAssetBundle( url, (uint)Version, 0);

				yield return request.Send();

				if( request.isError )
				{
					// Request and handler errors fall through to the retry logic below.
					Error = request.error + "\n" + url + "";
					request.Dispose();
				}
				else
				{
					DownloadHandlerAssetBundle handlerAssetBundle = request.downloadHandler as DownloadHandlerAssetBundle;

					if( handlerAssetBundle == null )
					{
						Error = "downloadHandler not DownloadHandlerAssetBundle\n" + url + "\n";
						request.Dispose();
					}
					else
					{
						AssetBundle bundle = handlerAssetBundle.assetBundle;

						// A response that is not a bundle shows a message box and ends the load
						// with PhaseError, whatever the retry setting.
						if( bundle == null )
						{
							Error = "not assetbundle\n" + url;
							request.Dispose();

							// バンドルエラー
							string errorUrl= MakeAssetBundleFullURL( Path );
							string message = string.Format( "GarbezaAssetBundleHandle Load:\n{0}",errorUrl ); 

							Toolbox.Get<MessageBoxManager>().SetActive( "バンドルエラー", message, null, null );

							GarbezaAssetBundleConsole.LogError(Error);
							m_isRetry = false;
							m_phase = PhaseError;
							m_phase.Invoke();
							break;
						}

						// Assigned before OnLoad, which reads the bundle's mainAsset.
						AssetBundle = bundle;

						request.Dispose();

						string messageTemp = Path;

						Log( "Download: Done(1):" + messageTemp );

						// ロード直後
						OnLoad();

						Log( "Download: Done(2):" + messageTemp );

						// ダウンロード完了
						m_phase = PhaseStable;
						// Invoking the stable phase at once carries out any unload requested while
						// the load was running.
						m_phase.Invoke();

						// ダウンロード完了処理
						break;
					}
				}
			}

			GarbezaAssetBundleConsole.LogWarning( Error );

			// 2014/08/26: エラー時リトライする 
			if( m_isRetry )
			{
				//---- 多重エラー対応　--------
				
				//他にファイルのリトライセマフォが立っているなら、結果は未定ですが解放されるまで待ってみる
				
				if( m_retrySemaphore == true ){
					//専有権を破棄するまで待つ
					while ( m_retrySemaphore == true ){
						yield return 0;
					}
				}
								
				//---------------

				//リトライ回数を重ねる
				ErrorRetryCount += 1;
				
				// The count is only logged; nothing in the loop limits the number of retries.
				GarbezaAssetBundleConsole.Log("StartRetry:ErrorRetryCount[ " + ErrorRetryCount + " ]");
			}
			else
			{
				//リトライを許可されていなければそのまま次へ
				m_phase = PhaseError;
				// Without retry the handle returns to idle with Error set, which IsDone treats as
				// finished.
				m_phase.Invoke();
				


				break;
			}
			
			//keep going
			continue;
			
		} // while

		// 後始末
		LoadFinalize();
	}

	private void LoadFinalize()
	{
		// Reached after success, failure or cancellation; it removes the handle from the meter and
		// passes it to the group's callback.
		m_loadList.Remove( this );
		UpdateLoadMeter();
		
		if( m_callback != null )
		{
			m_callback( this );
		}
	}

	// キャンセルによってクエストのキャンセルが呼ばれる
	private void LoadCancel_()
	{
		// キャンセルされる
		GarbezaAssetBundleConsole.Log("Cancel: " + Path );
		// Called by the dictionary when queued work is cancelled; it sets the same error text as
		// the CancelMode path so that the callback sees a failure.
		Error = "499 User Canceled";
		m_phase = PhaseIdle;
		m_request = Request.None;
		
		LoadFinalize();
	}

	private bool Unload_()
	{
		// Releases the bundle only if it is loaded and unlocked, then asks the dictionary for an
		// unused-assets sweep; otherwise it returns false.
		if( AssetBundle != null && LockCount <= 0 )
		{
			OnUnload();
			AssetBundle.Unload( m_unloadAllLoadedObjects ); // 前JELLYではunloadAllLoadedObjectsフラグは常にtrue、RPGでは常にfalseにする
			AssetBundle = null;
			
			LockCount = 0;
			
			Log("Unload: " + Path );
			
			Toolbox.Get<GarbezaAssetManager>().Dictionary.RequestUnloadUnusedAssets();

			return true;
		}
		
		if( LockCount > 0 )
		{
			Log("Unload:" + Path + " is Locked(" + LockCount + ")\n");
		}

		return false;
	}

	private void OnLoad()
	{
		// リトライ対応
		if( m_isExtensionPostProcess == false )
		{
			return;
		}
		
		//拡張子ごとのこまごまとした後処理
		if( Extension == ".bgm" )
		{
			// Drops one lock as soon as a .bgm bundle loads.
			Unlock(); // BGM系はすぐに準備をするので、アンロックしてしまう。こうしないとSEへのハンドラが乗っ取られる

		}
		else if( Extension == ".zinf" )
		{
			// A .zinf bundle whose main asset is not a TextAsset is only logged; the load still
			// counts as done.
			TextAsset zinf = this.AssetBundle.mainAsset as TextAsset;
			if( zinf == null ){
				GarbezaAssetBundleConsole.LogError(".zinf bundle format error.");
			}
		}
		
	}

	private void OnUnload()
	{
		// リトライ対応
		if( m_isExtensionPostProcess == false )
		{
			return;
		}
	}

	// デバッグ
	public void Dump()
	{
		string desc = string.Empty;

		desc += string.Format("*** Handle: {0} ***\n", Name);
		desc += string.Format("Path: {0}\n", Path);
		desc += string.Format("IsCache: {0}\n", IsCached() );
		
		// The phase is shown by the name of the method the delegate points to.
		desc += string.Format("Phase: {0}\n", m_phase.Method.ToString() );
		desc += string.Format("AssetBundle: {0}\n", AssetBundle );

		GarbezaAssetBundleConsole.Log( desc );
	}
}
