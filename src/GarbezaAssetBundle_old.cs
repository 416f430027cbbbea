/*
 * Keeps asset bundle bookkeeping in three parts: a logger that can be switched off, a component
 * that answers lookups against bundle settings loaded from an XML file, and a dictionary of bundle
 * handles built from a CSV file list. The component's queries return empty arrays, -1 or false
 * until a settings load has succeeded. The dictionary's Start creates its work queue and picks the
 * device branch folders. RegisterList then parses the list and decodes any encoded lines. Register
 * filters each path by branch folder, builds a platform-relative URL, and creates or updates a
 * handle keyed by the trimmed path. Calling ReloadStart, then RegisterList, then ReloadTerminate
 * drops bundles that are no longer listed.
 */
#pragma warning disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using UnityEngine;
using Object=UnityEngine.Object;

/// <summary>
/// ロガー
/// </summary>
public static class GarbezaAssetBundleConsole
{
	/// <summary>
	/// Off by default, so nothing reaches Console until LogEnable is set to true.
	/// </summary>
	private static bool logEnable = false;
	public static bool LogEnable
	{
		get { return logEnable; }
		set { logEnable = value; }
	}
	public static void Log(object message)
	{
		if(logEnable)Console.Log(message, true);
	}

	public static void LogWarning(object message)
	{
		if (logEnable)Console.LogWarning(message, true);
	}

	public static void LogError(object message)
	{
		if (logEnable)Console.LogError(message, true);
	}
}
	

public class GarbezaAssetBundleDataAccess:MonoBehaviour
{
	/// <summary>
	/// Set only by a successful XML load; every query below returns an empty or negative result
	/// while it is false, and changing the setting file clears it.
	/// </summary>
	private bool m_loadOK;
	private GarbezaResourceUploadSetting m_uploadSetting;
	public GarbezaAssetBundleSettingUtility		m_absu=new GarbezaAssetBundleSettingUtility();
	public List<GarbezaAssetBundleSetting> m_abSettings=new List<GarbezaAssetBundleSetting>();
	public string				m_exportPath	= string.Empty;
	/// <summary>
	/// This array and m_gpuFlag are passed by ref to LoadXMLFile, so a load may replace them.
	/// </summary>
	public bool[]				m_buildFlag		={true,true,true};
	public bool[]				m_gpuFlag		={false,false,false,false};
	string m_settingFile=string.Empty;
	public string SettingFile{
		get{ return m_settingFile; }
		set
		{
			// Only a different path clears m_loadOK, so assigning the same path keeps already
			// loaded settings usable.
			if(m_settingFile!=value)
			{
				m_loadOK=false;
				m_settingFile=value;
			}
		}
	}
	void Awake()
	{
		m_loadOK=false;
		// Loads only if the file exists at this point, and unlike LoadSettingFile it does not
		// clear m_abSettings first.
		if(File.Exists(m_settingFile)==true)
		{
			m_loadOK=m_absu.LoadXMLFile(m_settingFile,ref m_abSettings,ref m_exportPath,ref m_buildFlag,ref m_gpuFlag,ref m_uploadSetting);
		}
	}

	void Start () 
	{
	}
	
	void Update () 
	{
	
	}

	//--------------------------------------------------------------------------------------------------
	// アセットバンドルパスリスト作成に使うファイルリストのパスを設定
	public void SetSettingFile( string strFile)
	{
		// Unlike the SettingFile setter, this clears m_loadOK even when the path is unchanged, so
		// LoadSettingFile must be called again.
		m_loadOK=false;
		m_settingFile=strFile;
	}

	//--------------------------------------------------------------------------------------------------
	// アセットバンドルパスリスト作成に使うファイルリストをロード
	public bool LoadSettingFile()
	{
		m_loadOK=false;
		if(File.Exists(m_settingFile)==true)
		{
			// Cleared before loading so entries from an earlier file do not pile up; if the file
			// is missing, the old entries stay but m_loadOK remains false.
			m_abSettings.Clear();
			m_loadOK=m_absu.LoadXMLFile(m_settingFile,ref m_abSettings,ref m_exportPath,ref m_buildFlag,ref m_gpuFlag,ref m_uploadSetting);
		}
		return m_loadOK;
	}

	//--------------------------------------------------------------------------------------------------
	// 指定したオブジェクトが入っているアセットバンドル名を返す
	public string[] GetAssetBundleName( string useObjName, bool withExtension)
	{
		// Compares useObjName with each listed path's file name, with or without extension, using
		// culture-sensitive CompareTo. The inner break adds a setting's bundle name at most once,
		// but several settings can match, so an object listed in two settings yields two names.
		List<string> retNames=new List<string>();
		retNames.Clear();

		if(m_loadOK==false){ return retNames.ToArray() ;}

		foreach(GarbezaAssetBundleSetting settingElement in m_abSettings)
		{
			foreach(string ObjPath in settingElement.m_unityObjectPath)
			{
				string objName;

				if(withExtension==true)
				{
					objName=Path.GetFileName(ObjPath);
				}else{
					objName=Path.GetFileNameWithoutExtension(ObjPath);
				}

				if(useObjName.CompareTo(objName)==0)
				{
					retNames.Add(settingElement.m_assetBundleName);
					break;
				}

			}
		}
		return retNames.ToArray();
	}


	//--------------------------------------------------------------------------------------------------
	// 指定したアセットバンドル名のアセットバンドルに入っているアセットのファイル名を返す
	public string[] GetObjectList( string assetBundleName, bool withExtension)
	{
		List<string> retNames=new List<string>();
		retNames.Clear();

		if(m_loadOK==false){ return retNames.ToArray() ;}
		

		foreach(GarbezaAssetBundleSetting settingElement in m_abSettings)
		{
			// Only the first setting with this bundle name is used; later settings with the same
			// name are ignored.
			if(assetBundleName.CompareTo(settingElement.m_assetBundleName)==0)
			{
				foreach(string ObjPath in settingElement.m_unityObjectPath)
				{
					if(withExtension==true)
					{
						retNames.Add(Path.GetFileName(ObjPath));
					}else{
						retNames.Add(Path.GetFileNameWithoutExtension(ObjPath));
					}
				}
				break;
			}
		}
		return retNames.ToArray();
	}

	//--------------------------------------------------------------------------------------------------
	// 指定したアセットバンドルのバージョンを返す
	public float GetAssetBundleVersion( string assetBundleName)
	{
		// -1 means either the settings are not loaded or no setting has this bundle name.
		float retVal=-1;

		if(m_loadOK==false){ return -1;}

		foreach(GarbezaAssetBundleSetting settingElement in m_abSettings)
		{
			if(assetBundleName.CompareTo(settingElement.m_assetBundleName)==0)
			{
				retVal=settingElement.m_versionInfo;
				break;
			}
		}
		return retVal;
	}

	//--------------------------------------------------------------------------------------------------
	// 指定したアセットバンドルもシーンバンドル？
	public bool IsSceneBundleData(string assetBundleName)
	{
		bool retBool=true;

		if(m_loadOK==false){
			return false;
		}

		foreach(GarbezaAssetBundleSetting settingElement in m_abSettings)
		{
			if(assetBundleName.CompareTo(settingElement.m_assetBundleName)==0)
			{
				// One listed path without ".unity" is enough to make the result false.
				foreach(string path in settingElement.m_unityObjectPath)
				{
					if(path.Contains(".unity")==false){
						retBool=false;
					}
				}
				break;
			}
		}
		return retBool;
	}

}

//#######################################################################################################################
// Garbeza Engine 独自アセットバンドルハンドラ
public class GarbezaAssetBundleDictionary
{
	private const int WorkSize = 1;

	public bool m_dispLog = false;
	/// <summary>
	/// Keyed by the bundle path after Register decodes it and removes its branch prefix, or by the
	/// raw name for .banner entries added in Find.
	/// </summary>
	Dictionary<string, GarbezaAssetBundleHandle> m_assetBundleDictionary = new Dictionary<string, GarbezaAssetBundleHandle>();
	private GarbezaWorkSystem m_work;
	private int m_loadCount=0;			//アセットバンドルの予約数
	private bool m_enableWarning=false;

	string m_deviceDefault;
	string m_deviceBranch;
	string m_deviceBranchSub;

	string m_bundleList;
	/// <summary>
	/// Set to true by RegisterList as soon as one encoded line is seen; nothing in this class sets
	/// it back, and it changes how Register filters paths and builds URLs.
	/// </summary>
	bool m_encodeBundle = false;

	public string BundleList{
		get { return m_bundleList; }
	}
	
	public bool DevelopmentMode{ get; set; }
	
	public GarbezaAssetBundleHandle this[string name]{
		get{
			GarbezaAssetBundleHandle handle = Find( name );
			return handle;
		}
	}
	
	/// 破棄
	public void Destroy(){
		// Unloads every handle with UnloadForce but leaves the entries in the dictionary.
		foreach (KeyValuePair<string, GarbezaAssetBundleHandle> hg in m_assetBundleDictionary) {
			hg.Value.UnloadForce();
		}
	}
	
	/// @brief スタートアップ
	public void Start( MonoBehaviour mono )
	{
		// Must run before AddWork, CancelWork or WorkCount, which all use m_work.
		m_work = new GarbezaWorkSystem( mono, WorkSize );
		m_work.Start();
		InitializeDeviceBranch();
		DevelopmentMode = true;
	}

	/// 作業追加
	public void AddWork( IEnumerator enumerator ) {
		m_work.Add( enumerator );
	}
	
	/// 作業追加
	public void AddWork( IEnumerator enumerator, Action cancelAction ) {
		m_work.Add( enumerator, cancelAction );
	}
	
	/// 作業をキャンセル
	public void CancelWork() {
		m_work.Cancel();
	}

	//アセットバンドルリストの探索に対してエラーを出力
	public void EnableWarning()
	{
		m_enableWarning = true;
	}
	
	/// 検索
	public GarbezaAssetBundleHandle Find(string name)
	{
		// Only registered names, or names ending in .banner, produce a handle; any other unknown
		// name logs a warning and returns null.
		string path=name;
		GarbezaAssetBundleHandle ret;

		//辞書の中にあればそれを返す
		if(m_assetBundleDictionary.TryGetValue( path , out ret )) return ret;

		//PC用のバナー
		if(path.EndsWith(".banner"))
		{
			if(m_enableWarning)
				GarbezaAssetBundleConsole.LogError("old bundle extension");
			//-------------------------------------
			int format = 0;	
			//-------------------------------------
			uint crc = 0;
			// The banner handle gets a URL under /extra/<platform>/, format 0, mark true and CRC
			// 0, and is stored under the given name so later calls find it in the dictionary.
			ret = GarbezaAssetBundleHandle.Create( path,  "/extra/" + GarbezaPlatformSetting.GetPlatform().ToString() + "/"+ path, format, true , crc );
			m_assetBundleDictionary.Add( path,ret);
			GarbezaAssetBundleConsole.Log("AddBanner:" + ret.Path);
			return ret;
		}
		
		GarbezaAssetBundleConsole.LogWarning("no such assetbundle:" + name );
		return null;
	}

	/// デバイス毎の branch folder初期化
	public void InitializeDeviceBranch()
	{
		// All three start empty and only Android fills them, so on other platforms Register
		// rejects any path with a one-character root folder such as "o/". On Android the sub
		// branch is always "a/" and texture compression picks the main branch; ETC and PVRTC both
		// map to "o/", and an unlisted value logs an error and leaves it empty.
		m_deviceDefault = string.Empty;
		m_deviceBranch = string.Empty;
		m_deviceBranchSub = string.Empty;
		if (GarbezaPlatformSetting.GetPlatform() == PlatformType.android)
		{
			m_deviceBranchSub = "a/";
			switch(QualityManager.GetTextureCompression())
			{
			default:
			{
				GarbezaAssetBundleConsole.LogError("DAME!(A)");
				break;
			}
			case QualityManager.TextureCompression.ETC:
				m_deviceBranch = "o/";
				break;
				
			case QualityManager.TextureCompression.ATC:
				m_deviceBranch = "a/";
				break;
				
			case QualityManager.TextureCompression.DXT:
				m_deviceBranch = "d/";
				break;

			case QualityManager.TextureCompression.PVRTC:
				m_deviceBranch = "o/";
				break;
			}
		}
	}
	
	/// リストの登録
	public void RegisterList( string text )
	{
		string[] param = new string[6];
		GarbezaAssetManager manager = Toolbox.Get<GarbezaAssetManager>();
		// CRC-based file names are used only when a GarbezaAssetManager is available from Toolbox
		// and reports IsCrcFile.
		bool isCrcFile = manager != null ? manager.IsCrcFile : false;

		// Lines starting with "!" are encoded and are expanded into the six fields. Plain lines
		// must have all six columns, as field 5 is read as the CRC.
		IEnumerable<string[]> list = CSVReader.Parser(text, CSVReader.DefaultSeparator, (CSVReader.Options.Sort));
		foreach (string[] data in list)
		{
			// A line counts as encoded only when its first field starts with "!"; this also turns
			// on m_encodeBundle before Register runs for that same line.
			if (0 == data[0].IndexOf("!"))
			{
				m_encodeBundle = true;
				param = DecodeFileListParam(data[0]);
			}
			else
			{
				if (data.Length < 6)
				{
					// The return abandons the whole list, so lines after a short one are not
					// registered.
					GarbezaAssetBundleConsole.LogWarning("FileList format error: " + data[0]);
					return;
				}

				param = data;
			}
			// int.Parse and uint.Parse throw on malformed fields, which also abandons the rest of
			// the list; Register derives the stored version from the CRC, not from this timestamp
			// column.
			string name = param[0];
			// 実際のファイル上のバージョンを取得
			int version = int.Parse(param[3]);
	
			// このアセットバンドルのcrc32
			uint crc = uint.Parse(param[5]);
			//--------------------------------------------------------
			GarbezaAssetBundleHandle handle = this.Register( name, version, false, 0, crc, isCrcFile );
			
			// A null handle means Register skipped the path, either for another device branch or
			// as a non-bundle, so nothing is marked.
			if (handle != null)
			{
				handle.Registered = true;
			}
		}
	}
	
	//-------------------------------------------------
	//	unload all unused bundles
	public void UnloadUnused(){
		// Calls Unload on every handle; the entries stay in the dictionary.
		foreach( KeyValuePair<string, GarbezaAssetBundleHandle> hg in m_assetBundleDictionary ){
			hg.Value.Unload();
		}
	}

	public void RequestUnloadUnusedAssets()
	{
	}
	
	/// 更新
	public void Update()
	{
	}
	
	/// リロード開始
	public void ReloadStart()
	{
		// First step of a reload: clear every Registered flag, let RegisterList set it again for
		// listed bundles, then let ReloadTerminate drop the rest.
		foreach( KeyValuePair<string, GarbezaAssetBundleHandle> item in m_assetBundleDictionary )
		{
			item.Value.Registered = false;
		}
	}
	
	/// リロード終了
	public void ReloadTerminate()
	{
		// Keys are collected first and removed after the loop because a Dictionary cannot be
		// modified while it is being enumerated.
		List<string> removes = new List<string>();
		
		foreach( KeyValuePair<string, GarbezaAssetBundleHandle> item in m_assetBundleDictionary )
		{
			if ( ! item.Value.Registered ) {
				removes.Add( item.Key );
				item.Value.Unload();
			}
		}
		
		foreach ( string item in removes )
		{
			m_assetBundleDictionary.Remove( item );
		}
	}
	
	//-------------------------------------------------
	//	find the asset from asset bundle for public methods
	//-------------------------------------------------
	//	find item by name
	public GarbezaAssetBundleHandle FindContaints( string name ){
		foreach( KeyValuePair<string, GarbezaAssetBundleHandle> item in m_assetBundleDictionary ){
			GarbezaAssetBundleHandle hg = item.Value;
			// Only handles whose bundle is currently loaded are searched; the first one in
			// dictionary enumeration order that contains the asset name wins.
			if(hg.AssetBundle && hg.AssetBundle.Contains(name)){
				return hg;
			}
		}
		return null;
	}
	
	//	load by name
	public UnityEngine.Object Load( string name ){
		GarbezaAssetBundleHandle hg = FindContaints( name );
		if( null == hg ){
			GarbezaAssetBundleConsole.LogError("Cannot found in Dictionary: "+name );
			return null;
		}
		return hg.AssetBundle.LoadAsset( name );
	}
	
	/// ハッシュセット
	/// レジスタされ、かつ、デバッグ名でないアセットの名前を登録
	public HashSet<string> HashSet()
	{
		HashSet<string> hashes = new HashSet<string>();
		foreach ( KeyValuePair<string, GarbezaAssetBundleHandle> item in m_assetBundleDictionary )
		{
			if (item.Value.Registered && ! item.Key.StartsWith( "Debug" ))
				hashes.Add( item.Key );
		}

		return hashes;
	}
	
	/// ハンドルのパスが一致するキーを返す
	public string FindKey( GarbezaAssetBundleHandle handle )
	{
		foreach( KeyValuePair<string, GarbezaAssetBundleHandle> item in m_assetBundleDictionary )
		{
			// Matches on the handle's Path rather than on the reference, and returns the first key
			// found.
			if (item.Value.Path == handle.Path)
				return item.Key;
		}
		return null;
	}

	/// nameを元にIDを計算
	public string CalcID( string name )
	{
		// Seeds with 1, then reseeds with the previous output plus each character, so the result
		// depends on every character and its order. The final value modulo 999999 is zero-padded
		// to six digits, so 42 becomes "000042".
		EzRandom random = new EzRandom();
		random.SetSeed( 1 );
		foreach ( char ch in name )
		{
			random.SetSeed( random.Next() + ch );
		}
		int qid = (int)(random.Next() % 999999);
		string sqid = string.Format("{0:000000}",qid);
		return sqid;
	}

	/// 作業数を取得
	public int WorkCount
	{
		get {
			return m_work.Count;
		}
	}
	
	/// ダンプ
	public void Dump()
	{
		string dump = string.Empty;
		foreach( KeyValuePair<string, GarbezaAssetBundleHandle> item in m_assetBundleDictionary )
			dump = dump + item.Value.ToString() + "\n";
		GarbezaAssetBundleConsole.Log("!!!! AssetBundle Dictionary...\n" + dump);
	}

	/// ダンプ(キャッシュ済み以外)
	public void DumpNoCached()
	{
		string dump = string.Empty;
		foreach( KeyValuePair<string, GarbezaAssetBundleHandle> item in m_assetBundleDictionary )
		{
			GarbezaAssetBundleHandle handle = item.Value;
			if ( ! handle.IsCached() )			// キャッシュに登録されていない．
			{
				dump = dump + handle.Name + "\n";
			}
		}
		GarbezaAssetBundleConsole.Log("!!!! NoCached ...\n" + dump);
	}
	/// Bundle名リスト
	/// 登録済みバンドル名の一覧を作成
	public void GetBundleFileList()
	{
		// Rebuilds BundleList, which keeps its previous value until this is called again.
		m_bundleList = string.Empty;
		foreach( KeyValuePair<string, GarbezaAssetBundleHandle> item in m_assetBundleDictionary )
			m_bundleList = m_bundleList + item.Key.ToString() + "\n";
	}

	/// 登録済みの全バンドル名
	public string[] GetAllBundleNames()
	{
		List<string> list = new List<string>();
		foreach ( KeyValuePair<string, GarbezaAssetBundleHandle> item in m_assetBundleDictionary )
		{
			list.Add( item.Key );
		}
		return list.ToArray();
	}

	// ワイルドカード付きのファイル名に一致するハンドルを検索
	public GarbezaAssetBundleHandle[] CollectAssetBundleHandles( string wildcard )
	{
		string pattern = WildcardToRegexPattern( wildcard );
		Regex regex = new Regex( pattern );

		List<GarbezaAssetBundleHandle> handles = new List<GarbezaAssetBundleHandle>();

		foreach ( KeyValuePair<string, GarbezaAssetBundleHandle> item in m_assetBundleDictionary )
		{
			if ( regex.IsMatch(item.Key) )
				handles.Add( item.Value );
		}

		return handles.ToArray();
	}

	/// エンコードされたバンドルファイル名をデコードして返す
	public static string DecodeBundleFileName( string fileName ) 
	{
		string decname = fileName;
		// Only names that start with "!" and end with ".pbdl", the shape made by
		// MakeEncodeBundlePath and DecodeFileListParam, are decoded; anything else is returned
		// unchanged. After decoding, "@" becomes "/".
		if (fileName.IndexOf("!") == 0 && fileName.EndsWith(".pbdl"))
		{
			EzCrypt ez2 = new EzCrypt(11);
			string decfile = fileName.TrimStart('!');
			// decfile  = urlname.pbdl
			// decode時はURLにつけていた .pbdl の 拡張子をとる
			decfile = decfile.Substring(0, decfile.Length - 5);
			decname = new string(ez2.Decode(decfile.ToCharArray()));
			decname = decname.Replace("@", "/");
		}

		return decname;
	}

	/// エンコードされたリスト行をデコードした配列を返す
	/// Name = 0,Project = 1,Category = 2,TimeStamp = 3,Hash = 4,Crc = 5
	public static string[] DecodeFileListParam( string param )
	{
		string[] data = new string[6];
		EzCrypt ez2 = new EzCrypt(11);
		EzCrypt ez1 = new EzCrypt(12);
		string str = param.TrimStart('!');
		str = new string(ez1.Decode(str.ToCharArray()));
		// After the leading "!" is removed and ez1 decodes the text, it starts with six two-digit
		// lengths followed by the six fields back to back. A header of 050102100808 means a
		// 5-character name at offset 12, a 1-character project at 17, a 2-character category at
		// 18, and so on.
		int len0 = int.Parse(str.Substring(0, 2));
		int len1 = int.Parse(str.Substring(2, 2));
		int len2 = int.Parse(str.Substring(4, 2));
		int len3 = int.Parse(str.Substring(6, 2));
		int len4 = int.Parse(str.Substring(8, 2));
		int len5 = int.Parse(str.Substring(10, 2));

		data[0] = str.Substring(12, len0);
		StringBuilder sb = new StringBuilder();
		// The name is re-encoded with ez2 into the "!...pbdl" form, so Register sees a leading "!"
		// and DecodeBundleFileName can recover the plain path.
		data[0] = sb.Append("!").Append(ez2.Encode(data[0].ToCharArray())).Append(".pbdl").ToString();
		data[1] = str.Substring(12 + len0, len1);	//project
		data[2] = str.Substring(12 + len0 + len1, len2);	//category
		data[3] = str.Substring(12 + len0 + len1 + len2, len3); //timestamp
		data[4] = str.Substring(12 + len0 + len1 + len2 + len3, len4); //hash
		data[5] = str.Substring(12 + len0 + len1 + len2 + len3 + len4, len5); //crc

		return data;
	}

	public static string EncodeFileName( string name )
	{
		EzCrypt ez2 = new EzCrypt(11);
		// Unlike MakeEncodeBundlePath this adds no ".pbdl" suffix, so DecodeBundleFileName returns
		// its output unchanged.
		string path = "!" + new string(ez2.Encode(name.ToCharArray()));
		return path;
	}

	//----------------------------------------------------------
	/// log
	void Log(object message)
	{
		if(m_dispLog)GarbezaAssetBundleConsole.Log(message);
	}

	/// @brief この形式
	/// path - url
	/// template<version>
	/// mark
	/// format - (WWW.LoadFromCacheOrDownloadとWWW.LoadFromCacheの切り替え用．保留．動作に影響しない) 
	GarbezaAssetBundleHandle Register(
		string path_, 		//http://.../foo/pack.assetbundle
		int version, 
		bool mark,
		int format,
		uint crc,
		bool useCrcName
	) 
	{
		string url;		//url
		string path = path_;	// bundleのルートパス
		string path2 = path_; 	// 使わないルートディレクトリをトル
		string key = path_;	// 辞書のキー
		// !aiu --> .../Android/o/foo/pack.assetbundle. bndl
		if ( 0 == path_.IndexOf("!") )
		{
			// Encoded names are decoded first, so the decoded path serves as the key and for
			// branch matching.
			path = DecodeBundleFileName( path_ );
			path2 = path;
			key = path;
		}

		// The handle's version is the CRC reinterpreted as an int, so CRCs above int.MaxValue
		// become negative; 4294967295 gives -1.
		int comp_version = (int)crc;

		// CRCが ON の場合にはバージョンの代わりにCRCを使う
		if(useCrcName)
		{
			// Inserts the CRC before the first dot and keeps only the next segment. With CRC 123,
			// "o/foo/pack.bndl" becomes "o/foo/pack_123.bndl", while "a.b.bndl" becomes "a_123.b".
			// The dictionary key keeps the original name.
			string[] crcSplit = path.Split('.');
			if(crcSplit.Length >= 2 )
			{
				path = crcSplit[0] + "_" + crc.ToString() + "." + crcSplit[1];
			}
		}


		// d/
		// i/
		// o/
		// a/ localbranch

		if(path[1]=='/')
		{
			//ルートディレクトリが違う
			string str = path.Substring(0, 2);
			// path must have at least two characters here. A one-letter root folder must equal one
			// of the branch strings, or the path is skipped. Otherwise it is stripped from path2
			// and the key, so "o/foo/pack.bndl" with branch "o/" gets key "foo/pack.bndl".
			if( str != m_deviceBranch && str != m_deviceBranchSub &&  str != m_deviceDefault) return null;
			//サブパスの作成
			path2 = path.Substring(2);
			key = key.Substring(2);
		}
		else
		{
			path2=path;
		}
		// The URL keeps the branch folder, as in "<platform>/o/foo/pack.bndl"; with m_encodeBundle
		// set, only its file name is encoded.
		url = GarbezaPlatformSetting.GetPlatform().ToString() + "/" + MakeEncodeBundlePath(path);

		// Without encoding, only names ending in ".bndl" become handles; once m_encodeBundle is
		// set this check is skipped.
		if(false == path2.EndsWith(".bndl") && ! m_encodeBundle)
		{	//assetbundleではない
			GarbezaAssetBundleConsole.Log("register exclude : " + path2);
			return null;
		}
		GarbezaAssetBundleHandle handle;
		// A path that is listed again keeps its handle and only gets the new URL, version and CRC,
		// so duplicates update an entry rather than add one.
		if ( m_assetBundleDictionary.TryGetValue( key, out handle ) ) {	//バンドルを探す
			//見つかればURLとバージョンを更新して戻る
			handle.ChangeUrl( url, comp_version, crc );
			return handle;
		}
		//バンドルが見つからない
		handle = GarbezaAssetBundleHandle.Create( path, url, comp_version, mark, crc );
		m_assetBundleDictionary.Add( key, handle );	//バンドルを登録して
		return handle;
	}
	

	/// リスト登録
	void RegisterListLegacy( string text )
	{
		IEnumerable<string[]> list = CSVReader.Parser( text, CSVReader.DefaultSeparator, (CSVReader.Options.Sort) );

		foreach( string [] data in list )
		{
			// A short line ends the loop, so later lines are skipped; this path always passes mark
			// true and never uses CRC names.
			if( data.Length < (int)BundleListValue.End ) {
				GarbezaAssetBundleConsole.LogWarning("AssetBundleList format error: "+ data[0] );
				break;
			}
			
			string name = data[ (int)BundleListValue.Name]; // name from bundle file URL

			bool mark = true;

			// 実際のファイル上のバージョンを取得
			int version = int.Parse( data[ (int)BundleListValue.TimeStamp] );
		
	
			// このアセットバンドルのcrc32
			uint crc =uint.Parse(data[ (int)BundleListValue.Crc]);

			GarbezaAssetBundleHandle handle = this.Register( name, version, mark, 0, crc, false );

			if ( null != handle )
				handle.Registered = true;
		}
	}

	/// ワイルドカードをものすごく簡易的に正規表現に直す
	private static string WildcardToRegexPattern(string wildcard)
	{
		// Each character is replaced on its own: "?" becomes any single character, "*" any run,
		// and everything else is escaped, so "ui?*.bndl" becomes "ui..*\.bndl".
		string pattern = Regex.Replace(
			wildcard,
			@".",
			delegate(Match m) {
				string s = m.Value;
				if (s.Equals("?")) return ".";
				if (s.Equals("*")) return ".*";
				return Regex.Escape(s);
			}
		);
		return pattern;
	}

	string GetBundleFileName( string fileName )
	{
		string encname = fileName;
		// Works only with m_encodeBundle set; it appends ".bndl" if missing before encoding and
		// adds no ".pbdl" suffix.
		if ( m_encodeBundle )
		{
			EzCrypt ez2 = new EzCrypt(11);
			
			if (! encname.EndsWith(".bndl"))
				encname += ".bndl";
			
			encname = "!" + new string(ez2.Encode(encname.ToCharArray()));
		}

		return encname;
	}

	/// エンコードしたバンドルのパスを作ります
	string MakeEncodeBundlePath( string path )
	{
		EzCrypt ez2 = new EzCrypt(11);
		
		if (! m_encodeBundle)
		{
			return path;	// encode false
		}
		// Only the last path segment is encoded, so "o/foo/pack.bndl" becomes
		// "o/foo/!<encoded>.pbdl" with the folders left as they were.
		string[] pathparts = path.Split('/');
		string encFile = pathparts[pathparts.Length - 1];
		// ./foo/foo1/foo2/foo3/fileName.assetBundle.bndl
		//　ファイル名をエンコード
		string encname = "!" + new string(ez2.Encode(encFile.ToCharArray()))+".pbdl";
		pathparts[pathparts.Length - 1] = encname;

		string bndpath = string.Join("/", pathparts);

		return bndpath;
	}

	//-------------------------------------------------
	enum BundleListValue
	{
		Name = 0,		// abn name
		Project = 1,
		Category = 2,
		TimeStamp = 3,	// abn version
		/// <summary>
		/// End is the column count that RegisterListLegacy requires, not a column index, and it is
		/// declared out of order between TimeStamp and Hash.
		/// </summary>
		End = 6,
		Hash = 4,		// file hash
		Crc = 5, 		// bundle crc32
	}
}
