/*
 * Queues asset bundle work (index download, bundle download, removal, cancellation) as polled
 * tasks and runs them strictly in order from FixedUpdate. Each public request builds a small state
 * machine held in a local funcState delegate, which swaps itself for the next step and sets itself
 * to null when finished, so the queued Func<bool> reports completion. Only the head of m_taskList
 * is polled; later tasks wait until it completes. m_bundleDictionary records requested bundle
 * names immediately, while handles are looked up, downloaded and unloaded later through the queue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GarbezaAssetBundleLoadSystem : IToolboxSingleton
{

	/// <summary>
	/// Queue entry kinds; AddTask treats Cancel specially by purging queued Download entries for
	/// the same name.
	/// </summary>
	enum BundleLoadAction
	{
		DownloadIndex,
		Download,
		Remove,
		Cancel
	}

	/// <summary>
	/// One queued request; m_task is polled each tick and returns true once its work is complete.
	/// </summary>
	class BundleTask
	{
		public string			m_bundleName;
		public BundleLoadAction	m_actionType;
		public Func<bool>		m_task;
		public Action<GarbezaAssetBundleHandle>	m_finishCallback;
	}

	/// <summary>
	/// Kept only for de-duplicated registration and for GetLoaderList.
	/// </summary>
	List<GarbezaAssetBundleLoader>		m_bundleLoaders		= new List<GarbezaAssetBundleLoader>();
	GarbezaAssetBundleObjectDictionary m_bundleDictionary	= new GarbezaAssetBundleObjectDictionary();
	/// <summary>
	/// FIFO queue; index 0 is the only task that makes progress.
	/// </summary>
	List<BundleTask>				m_taskList				= new List<BundleTask>();

	public List<KeyValuePair<string, int>>	BundleList	{ get { return m_bundleDictionary.List; } }
	public List<string> QueueList
	{
		get
		{
			List<string> list = new List<string>();
			foreach( BundleTask task in m_taskList )
			{
				// Produces entries such as "ui : Download".
				list.Add( task.m_bundleName + " : " + task.m_actionType.ToString() );
			}

			return list;
		}
	}

	//--------------------------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();
	}


	//--------------------------------------------------------------------------------
	void Start()
	{
		// Registration happens in Start, so Toolbox.Get for this type finds it only from then on.
		Toolbox.Set( this );
	}

	//--------------------------------------------------------------------------------
	void FixedUpdate()
	{
		// Completed tasks are removed and the next is tried in the same tick; the first unfinished
		// task stops the loop, so requests never overlap.
		while( m_taskList.Count > 0 )
		{
			if( m_taskList[ 0 ].m_task() )
			{
				m_taskList.Remove( m_taskList[0] );
			}
			else
			{
				break;
			}
		}
	}
	
	//--------------------------------------------------------------------------------
	public void Add( GarbezaAssetBundleLoader loader )
	{
		// Adding a loader twice keeps a single entry.
		if( !m_bundleLoaders.Contains( loader ) )
		{
			m_bundleLoaders.Add( loader );
		}
	}

	//--------------------------------------------------------------------------------
	public void Remove( GarbezaAssetBundleLoader loader )
	{
		if( m_bundleLoaders.Contains( loader ) )
		{
			m_bundleLoaders.Remove( loader );
		}
	}

	//--------------------------------------------------------------------------------
	public void DownloadIndex( Action finishCallback )
	{
		Action funcState = null;

		bool can_download = false;
		// The first step starts the manager's index download, whose callback sets can_download,
		// and then replaces itself with a poller that waits for that flag.
		funcState = () =>
		{
			Toolbox.Get<GarbezaAssetManager>().DownloadIndex( () => { can_download = true; }, null );

			funcState = () =>
			{
				if( can_download )
				{
					if( finishCallback != null )
					{
						finishCallback();
					}
					funcState = null;
				}
			};

			// Polling at once lets a synchronous manager callback finish the task in the same
			// tick.
			funcState();
		};

		// The task is done once funcState has been cleared by the last step.
		AddTask( () =>
				{
					if( funcState != null ) funcState();
					return funcState == null;
				}, "DownloadIndex", BundleLoadAction.DownloadIndex, null );
	}
	
	//--------------------------------------------------------------------------------
	public void DownloadBundle( string fileName, Action<GarbezaAssetBundleHandle> finishCallback, string fileExt = ".bndl" )
	{
		if( string.IsNullOrEmpty( fileName ) && finishCallback != null )
		{
			finishCallback( null );
		}

		// The entry is created before the task runs; if an earlier request already stored a handle
		// on it, the step below reuses that handle instead of searching and downloading again.
		GarbezaAssetBundleObject bundleObject = m_bundleDictionary.Add( fileName );

		Action funcState = null;
		funcState = () =>
		{
			GarbezaAssetBundleHandle handle = bundleObject.m_handle;
			if( handle != null )
			{
				funcState = () =>
				{
					if( handle.IsDone )
					{
						if( finishCallback != null )
						{
							finishCallback( handle );
						}
						funcState = null;
					}
				};
				funcState();
			}
			else
			{
				funcState = () =>
				{
					// The lookup key is the name plus extension, e.g. "chara01" with ".bndl" gives
					// "chara01.bndl".
					handle = Toolbox.Get<GarbezaAssetManager>().Dictionary.Find( fileName + fileExt );
					if( handle != null )
					{
						bundleObject.m_handle = handle;
						// After starting the download the step becomes an IsDone poller, and
						// m_handle is now visible to GetBundleHandle.
						handle.Download( true, null );
						funcState = () =>
						{
							if( handle.IsDone )
							{
								if( finishCallback != null )
								{
									finishCallback( handle );
								}
								funcState = null;
							}
						};
						funcState();
					}
					else
					{
						// An unknown bundle still completes the task, passing null to the
						// callback.
						GarbezaAssetBundleConsole.LogError( "@@@ AssetBundle Not Found @@@ : " + fileName + fileExt );
						if( finishCallback != null )
						{
							finishCallback( null );
						}
						funcState = null;
					}
				};
				funcState();
			}
		};

		AddTask( () =>
				{
					if( funcState != null ) funcState();
					return funcState == null;
				}, fileName, BundleLoadAction.Download, finishCallback );
	}
	
	//--------------------------------------------------------------------------------
	public void DownloadBundleFromList( string[] fileNames, Action<GarbezaAssetBundleHandle[]> finishCallback, string fileExt = ".bndl" )
	{
		// counter holds the number of outstanding names; the callback fires when it reaches zero,
		// with handles in input order. With an empty array the loop never runs and finishCallback
		// is not called.
		int counter = fileNames.Length;
		GarbezaAssetBundleHandle[] handles = new GarbezaAssetBundleHandle[ counter ];

		for( int i = 0; i < fileNames.Length; i++ )
		{
			// The loop variable is copied so each closure writes its own slot.
			int index = i;
			string fileName = fileNames[i];
			if( !string.IsNullOrEmpty( fileName ) )
			{
				DownloadBundle( fileName, (GarbezaAssetBundleHandle handle) =>
						{
							counter--;
							handles[index] = handle;
							if( counter <= 0 && finishCallback != null )
							{
								finishCallback( handles );
							}
						}, fileExt );
			}
			else
			{
				// Empty names count as finished immediately with a null slot; for example three
				// names with one empty take counter from 3 to 2 here, and the callback fires after
				// the other two complete. If every name is empty it fires inside this call.
				counter--;
				handles[index] = null;
				if( counter <= 0 && finishCallback != null )
				{
					finishCallback( handles );
				}
			}
		}
	}
	
	//--------------------------------------------------------------------------------
	public void RemoveBundle( string fileName )
	{
		if( string.IsNullOrEmpty( fileName ) ) return;

		// The entry leaves the dictionary now, but the unload waits its turn in the queue, so a
		// download of the same name queued earlier completes before it.
		GarbezaAssetBundleObject bundleObject = m_bundleDictionary.Remove( fileName );

		Action funcState = null;
		funcState = () =>
		{
			if( bundleObject != null )
			{
				GarbezaAssetBundleHandle handle = bundleObject.m_handle;
				if( handle != null )
				{
					funcState = () =>
					{
						// Unloading waits until the handle reports IsDone.
						if( handle.IsDone )
						{
							bundleObject.m_handle.Unload();
							funcState = null;
						}
					};
					funcState();
				}
				else
				{
					funcState = null;
				}
			}
			else
			{
				funcState = null;
			}
		};

		AddTask( () =>
				{
					if( funcState != null ) funcState();
					return funcState == null;
				}, fileName, BundleLoadAction.Remove, null );
	}
	
	//--------------------------------------------------------------------------------
	public void CancelBundle( string fileName )
	{
		if( string.IsNullOrEmpty( fileName ) ) return;

		// Presence is read before Remove so the two cases below can be told apart.
		bool hasBundleObject = m_bundleDictionary.Contains( fileName );
		GarbezaAssetBundleObject bundleObject = m_bundleDictionary.Remove( fileName );

		Action funcState = null;
		funcState = () =>
		{
			if( bundleObject != null )
			{
				GarbezaAssetBundleHandle handle = bundleObject.m_handle;
				if( handle != null )
				{
					funcState = () =>
					{
						if( handle.IsDone )
						{
							bundleObject.m_handle.Unload();
							funcState = null;
						}
					};
					funcState();
				}
				else
				{
					funcState = null;
				}
			}
			else
			{
				funcState = null;
			}
		};

		// When the name was not tracked a Cancel task is still queued; it has nothing to unload,
		// but AddTask still purges queued downloads for that name.
		if( hasBundleObject == false )
		{
			AddTask( () =>
					{
						if( funcState != null ) funcState();
						return funcState == null;
					}, fileName, BundleLoadAction.Cancel, null );
		}
		else
		{
			// A tracked name whose Remove yields null queues nothing, so no purge happens.
			if( bundleObject == null ) return;

			AddTask( () =>
					{
						if( funcState != null ) funcState();
						return funcState == null;
					}, fileName, BundleLoadAction.Cancel, null );
		}
	}

	//--------------------------------------------------------------------------------
	public GarbezaAssetBundleHandle GetBundleHandle( string fileName )
	{
		// Returns null both for untracked names and while the queued download has not yet found
		// the handle.
		if( m_bundleDictionary.Contains( fileName ) )
		{
			return m_bundleDictionary[ fileName ].m_handle;
		}
		return null;
	}
	
	//--------------------------------------------------------------------------------
	void AddTask( Func<bool> task, string bundleName, BundleLoadAction taskType, Action<GarbezaAssetBundleHandle> finishCallback )
	{
		// A null task is ignored and nothing is queued.
		if( task != null )
		{
			// Cancel drops every queued Download for this name, including one already running at
			// the head, and reports null to its callback; i only advances when nothing was
			// removed, since RemoveAt shifts the next entry into place.
			if( taskType == BundleLoadAction.Cancel )
			{
				for( int i = 0; i < m_taskList.Count; )
				{
					if( m_taskList[i].m_bundleName == bundleName
						&& m_taskList[i].m_actionType == BundleLoadAction.Download )
					{
						if( m_taskList[i].m_finishCallback != null )
						{
							m_taskList[i].m_finishCallback( null );
						}

						m_taskList.RemoveAt( i );
					}
					else
					{
						i++;
					}
				}

			}

			BundleTask newTask = new BundleTask();

			newTask.m_task = task;
			newTask.m_bundleName = bundleName;
			newTask.m_actionType = taskType;
			newTask.m_finishCallback = finishCallback;

			m_taskList.Add( newTask );
		}
	}

	//--------------------------------------------------------------------------------
	public string[] GetAssetBundleList()
	{
		List<string> list = new List<string>();
		foreach( KeyValuePair<string, GarbezaAssetBundleObject> item in m_bundleDictionary )
		{
			// Produces lines such as "ui : counter = 2".
			list.Add( item.Key + " : counter = " + item.Value.m_counter );
		}
		return list.ToArray();
	}

	//--------------------------------------------------------------------------------
	public string[] GetLoaderList()
	{
		List<string> list = new List<string>();
		foreach( GarbezaAssetBundleLoader loader in m_bundleLoaders )
		{
			list.Add( loader.name );
		}
		return list.ToArray();
	}

	//--------------------------------------------------------------------------------
	public void DumpAssetBundle()
	{
		// Logs a header line and then one line per tracked bundle from GetAssetBundleList.
		GarbezaAssetBundleConsole.Log( "***** GarbezaAssetBundleLoadSystem::DumpAssetBundle *****" );
		foreach( string item in GetAssetBundleList() )
		{
			GarbezaAssetBundleConsole.Log( item );
		}
	}

	//--------------------------------------------------------------------------------
	public void DumpLoader()
	{
		// Same pattern as DumpAssetBundle, listing each registered loader's name.
		GarbezaAssetBundleConsole.Log( "***** GarbezaAssetBundleLoadSystem::DumpLoader *****" );
		foreach( string item in GetLoaderList() )
		{
			GarbezaAssetBundleConsole.Log( item );
		}
	}

}
