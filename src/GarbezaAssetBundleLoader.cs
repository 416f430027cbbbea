/*
 * Component that keeps a per-object registry of requested AssetBundles on top of a shared
 * GarbezaAssetBundleLoadSystem, which it finds in the scene or creates on Awake. Each download,
 * remove or cancel first updates the local GarbezaAssetBundleObjectDictionary and then forwards
 * the request to that system. The system's completion callbacks write the resulting handle back
 * into the dictionary entry. m_loadCount tracks download requests still waiting for their callback
 * and drives IsLoading. On destroy the component cancels every name it still holds and then
 * unregisters itself from the system.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/**
 * @brief ダウンロード後のAssetBundleを操作する<br>
 *        Bundleデータやパッケージアセットデータは<br>
 *        GarbezaAssetBundleHandle型で返却されます。
 */
public class GarbezaAssetBundleLoader : MonoBehaviour {
    /// <summary>
    /// Maps each requested file name to an entry holding its handle; an entry exists from the
    /// moment a download is requested, before the handle arrives.
    /// </summary>
    private GarbezaAssetBundleObjectDictionary m_bundleDictionary = new GarbezaAssetBundleObjectDictionary();
    private GarbezaAssetBundleLoadSystem m_bundleLoadSystem;
    /// <summary>
    /// Number of download requests whose completion callback has not run yet; a list download
    /// counts as one request however many names it holds.
    /// </summary>
    private Int32 m_loadCount;

    /// @brief 準備完了フラグ
    public bool IsReady {
        get {
            if( m_bundleLoadSystem == null ){
                return false;
            }
            // Ready means the shared system reports at least one bundle, not just bundles
            // requested through this loader.
            return ( m_bundleLoadSystem.BundleList.Count >0) ? true : false;                
       }
    }

    /// @brief ロード中フラグ
    public bool IsLoading {
        get {
            return ( m_loadCount > 0 );
       }
    }

    /// @brief バンドルリストを外部から参照
    public List<KeyValuePair<string, Int32>> BundleList {
        get {
            return m_bundleDictionary.List;
        }
    }

    /// @brief initialize
    void Awake () {
        if( m_bundleLoadSystem == null ){
            // Reuses a load system already in the scene so several loaders share one; a new
            // GameObject is created to host it only when none exists.
            m_bundleLoadSystem = GameObject.FindObjectOfType<GarbezaAssetBundleLoadSystem>();
            if( m_bundleLoadSystem == null ){
                GameObject loadObj = new GameObject();
                loadObj.name = "DefaultAssetBundleLoadSystemObject";
                m_bundleLoadSystem = loadObj.AddComponent<GarbezaAssetBundleLoadSystem>();
            }
        }
        if( m_bundleLoadSystem != null ){
            // Registers with the system; OnDestroy undoes this with Remove.
            m_bundleLoadSystem.Add(this);
        }else{
            GarbezaAssetBundleConsole.LogError("GarbezaAssetBundleLoadSystem Not Found.");
        }
    }

    void OnDestroy () {
        // Cancellation runs while still registered, since ClearBundlData goes through
        // CancelBundle, which needs m_bundleLoadSystem.
        ClearBundlData();
        if( m_bundleLoadSystem != null ){
            m_bundleLoadSystem.Remove(this);
            
        }

    }

    /**
     * @brief 単一のAssetBundleデータダウンロード<br>
     *        ※ロード済みのファイル名を指定した場合はロードを行わずに返却されます。
     */
    public void DownloadBundle( String fileName , Action < GarbezaAssetBundleHandle > finishCallback , String fileExt = ".bndl" ){
        // With no system or an empty name the method returns without invoking finishCallback, so a
        // caller waiting on it gets no callback in those cases.
        if( m_bundleLoadSystem == null ){
            return;
        }
        if( String.IsNullOrEmpty(fileName) ){
            return;
        }
        // The entry is added before the request so IsExistBundle reports the name at once; the
        // lambda captures this entry object and fills its handle when the download finishes.
        GarbezaAssetBundleObject bundleObject =  m_bundleDictionary.Add(fileName);
        ++m_loadCount;
        m_bundleLoadSystem.DownloadBundle(fileName , ( GarbezaAssetBundleHandle bundleHandle) => {
            --m_loadCount;
            bundleObject.m_handle = bundleHandle;
            if( finishCallback != null ){
                finishCallback(bundleHandle);
            }
        }, fileExt);
    }

    /**
     * @brief 複数のAssetBundleデータをダウンロード<br>
     *        ※ロード済みのファイル名を指定した場合はロードを行わずに返却されます。
     */
    public void DownloadBundleFromList( String[] fileNames , Action < GarbezaAssetBundleHandle[] > finishCallback , String fileExt = ".bndl" ){
        if( m_bundleLoadSystem == null ){
            return;
        }

        if (fileNames == null)
        {
            return;
        }

        // Null or empty names are not registered, but the full array, empties included, is passed
        // to the system.
        foreach( String assetName in fileNames ){
            if( !String.IsNullOrEmpty(assetName) ){
                m_bundleDictionary.Add(assetName);
            }
        }
        ++m_loadCount;
        m_bundleLoadSystem.DownloadBundleFromList (fileNames, (GarbezaAssetBundleHandle[] handles) => {
            --m_loadCount;
            // handles is read at the same index as fileNames, so the system's callback must return
            // one slot per input name; slots with a null handle or an empty name are skipped.
            for (int i = 0 ; i < fileNames.Length ; ++i){
                if (!String.IsNullOrEmpty (fileNames [i]) && handles[i] != null) {
                    // A null lookup means the name was removed or cancelled while the download was
                    // running; the handle is then only logged and not stored.
                    if ( m_bundleDictionary [fileNames [i]] == null) {
                        GarbezaAssetBundleConsole.LogWarning ("Released!!! : " + fileNames[i]);
                    } else {
                        m_bundleDictionary [fileNames [i]].m_handle = handles [i];
                    }
                }
            }
            if( finishCallback != null ){
                finishCallback(handles);
            }

        }, fileExt);
    }

    /// @brief bundleHandleを破棄
    public void RemoveBundle( String fileName ){
        if( m_bundleLoadSystem == null ){
            return;
        }
        if( String.IsNullOrEmpty(fileName) ){
            return; 
        }

        // Names not registered with this loader are ignored, so a bundle requested through another
        // loader cannot be removed through this one.
        if( m_bundleDictionary.Contains (fileName)){
            m_bundleLoadSystem.RemoveBundle(fileName);
            m_bundleDictionary.Remove(fileName);
        }
    }

    /// @brief bundleHandleの配列から破棄
    public void RemoveBundleFromList( String[] fileNames ){
        // Each name goes through RemoveBundle, so empty or unknown names are skipped one by one.
        foreach( String assetName in fileNames ){
            RemoveBundle (assetName);
        }
    }

    /// @brief bundleHandle削除(ダウンロード中をキャンセル)
    public void CancelBundle( String fileName ){
        if( m_bundleLoadSystem == null ){
            return;
        }
        if( String.IsNullOrEmpty(fileName) ){
            return; 
        }

        // Same guard as RemoveBundle, but the system is asked to cancel rather than remove, for
        // names whose download may still be pending.
        if( m_bundleDictionary.Contains (fileName)){
            m_bundleLoadSystem.CancelBundle(fileName);
            m_bundleDictionary.Remove(fileName);
        }
    }

	/// @brief Clear loadingBundleData and Asset
	///  when transitioning
	public bool ClearBundlData(){
        if( m_bundleDictionary == null ){
            return false;
        }

        // CancelBundle is called as many times as the entry's integer value, e.g. a name with
        // value 3 gets three cancel calls before the dictionary is cleared.
        foreach( KeyValuePair< String,Int32 > data in m_bundleDictionary.List ){
            for( int i = 0 ; i < data.Value ; ++i ){
		        CancelBundle(data.Key);
            }
        }
        m_bundleDictionary.Clear();
		return true;
	}

    /// @brief 指定したAssetBundleが読み込まれているかを判定
    public bool IsExistBundle( String fileName ){
        // True from the moment a download is requested, so it does not by itself mean the handle
        // has arrived.
        return m_bundleDictionary.Contains(fileName);
    }


    /// <summary>
    /// Returns null for unknown names; for a known name it returns the entry's handle, which is
    /// assigned only when the download callback runs.
    /// </summary>
    public GarbezaAssetBundleHandle GetBundleHandle( String fileName ){
        if( m_bundleDictionary.Contains(fileName) ){
            return m_bundleDictionary[fileName].m_handle;
        }
        return null;
    }
}
