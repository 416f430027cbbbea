using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GarbezaAssetBundleDump : MonoBehaviour
{
	public List<Object> m_objectList = new List<Object>();	// AssetBundle.LoadAllAssets で取得したAsset一覧

	public Object m_mainAsset = null;

	public string	m_logText		= string.Empty;	// ログ書き出しテキスト

	public string	m_openPath		= string.Empty;	// ダンプ作業ディレクトリ

	public string	m_subFolder		= string.Empty;	// サブディレクトリ

	public List<string>	m_bundleList	= new List<string>();	// ダンプ対象AssetBundle一覧

	[SerializeField]
	private bool	m_autoExec		= false;		// 自動実行(エディタデバッグ用)
	[SerializeField]
	private string	m_setName		= string.Empty;	// エディタデバッグ用ファイル名

	private StreamWriter					m_streamWriter;	// ダンプファイル書き出しStreamWriter

	private LoadState						m_bundleLoadState;	// ロードステーマス
	private int								m_currentBundle;	// 現在のバンドルキー番号
	private	bool							m_next;				// 次のバンドルを処理するかのフラグ


	private bool		m_isLogInit;

	private enum LoadState
	{
		None,
		Idle,
		End,
	}

	void Awake()
	{
		m_bundleLoadState 	= LoadState.None;
		m_currentBundle		= 0;
		m_next				= false;
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		switch(m_bundleLoadState)
		{
			case LoadState.None:
			break;
			
			case LoadState.Idle:
				if(m_next)
				{
					if(m_currentBundle < m_bundleList.Count)
					{
						DumpBundle(m_bundleList[m_currentBundle]);
					}
					else
					{
						m_bundleLoadState = LoadState.End;
					}
					
					m_next = false;
				}
			break;
			
			case LoadState.End:
				if (m_streamWriter != null)
				{
					m_streamWriter.Close();
				}
				
				m_bundleLoadState = LoadState.None;
			break;
		}
	}
	/// <summary>
	/// アセットバンドルロード呼び出し
	/// </summary>
	/// <param name="LoadFile">Load file.</param>
	public void AssetBundleLoadTest(string LoadFile)
	{
		m_isLogInit		= false;

#if UNITY_5
#pragma warning disable 618
#endif
		Caching.CleanCache();
#if UNITY_5
#pragma warning restore 618
#endif
		StartCoroutine(LoadStart(LoadFile));
	}

	public void DumpBundleList()
	{
#if UNITY_5
#pragma warning disable 618
#endif
		Caching.CleanCache();
#if UNITY_5
#pragma warning restore 618
#endif
				
		m_currentBundle 	= 0;
		m_bundleLoadState	= LoadState.Idle;
		DumpBundle(m_bundleList[m_currentBundle]);
	}

	/// <summary>
	/// ロード処理コルーチン
	/// </summary>
	/// <param name="LoadFile"></param>
	/// <returns></returns>
	private IEnumerator LoadStart(string LoadFile)
	{
		WWW www = WWW.LoadFromCacheOrDownload("file://" + LoadFile, 0);

		yield return www;

		if (www.error != null)
		{
			Console.Log(">>> " + www.error, true);
		}
		else 
		{
			m_objectList.Clear();

			Console.Log("load assetbundle", true);

			m_mainAsset = www.assetBundle.mainAsset;
			Console.Log("mainAsset : " + m_mainAsset, true);

#if UNITY_5
#pragma warning disable 618
#endif
			Object[] objList = www.assetBundle.LoadAllAssets();
#if UNITY_5
#pragma warning restore 618
#endif
			foreach (Object obj in objList)
			{
				m_objectList.Add(obj);

				if (obj.GetType() == typeof(AssetBundleManifest))
				{
					Console.LogWarning("@@@ " + obj.name, true);
					AssetBundleManifest mani = obj as AssetBundleManifest;
					string[] bundles = mani.GetAllAssetBundles();
					foreach (string bdl in bundles)
					{
#if UNITY_5
#pragma warning disable 618
#endif
						Console.LogWarning(">> " + bdl + " : " + mani.GetAssetBundleHash(bdl).ToString(), true);
#if UNITY_5
#pragma warning restore 618
#endif
					}
				}

				if (obj.GetType() == typeof(TextAsset))
				{
					Console.LogWarning("@@@ " + obj.name, true);
					TextAsset dumpText = obj as TextAsset;
					Console.LogWarning(dumpText.text, true);
				}
			}

			DumpText(objList);
			
			www.assetBundle.Unload(false);
		}
	}

	/// <summary>
	/// バンドル処理
	/// </summary>
	/// <param name="LoadFile"></param>
	private void DumpBundle(string LoadFile)
	{
		string loadPath = m_openPath + m_subFolder + LoadFile;
		
		Console.Log(">>> " + loadPath, true);
		StartCoroutine(LoadStart(loadPath));
		
		m_currentBundle++;
		m_next = true;
	}
	
	/// <summary>
	/// アセットの出力処理本体
	/// </summary>
	private void DumpText(Object[] objs)
	{
		string logFilePath = string.Empty;

		StreamWriter logFile	= null;

		
		if(string.IsNullOrEmpty(m_logText) == true)
		{
			return;
		}
		
        if (Path.IsPathRooted(m_logText))
        {
            logFilePath = m_logText;
        }
        else
        {
            logFilePath = Path.GetFullPath(m_openPath + m_logText);
        }
		

		Encoding enc = Encoding.UTF8;

		logFile = new StreamWriter(logFilePath, m_isLogInit, enc);

		m_isLogInit = true;	// 次回からログファイルの中身追記

		if(logFile != null)
		{
			List<Object> m_sortList = new List<Object>();
			foreach(Object obj in objs)
			{
				m_sortList.Add(obj);
			}
			m_sortList.Sort((Object a, Object b) => a.name.CompareTo(b.name));

			foreach(Object obj in m_sortList)
			{
				logFile.WriteLine(obj.name + " : " + obj.GetType());
			}
			logFile.Close();
		}
	}
}
