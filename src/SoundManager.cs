/*
 * Wraps the Wwise sound engine for the game: it plays, stops and tracks BGM, SE and voice events,
 * downloads sound banks as asset bundles, and stores volume, RTPC, switch and state values. Start
 * waits until Toolbox holds a WwiseManager and an AssetBundleManager, then loads the three volumes
 * from PlayerPreference, builds the state-id table and registers itself with Toolbox. Initialize
 * asks WwiseManager to load banks from asset bundles and sets IsInitialized when that finishes.
 * BGM changes run as chained callbacks: stop the BGM category, release the previous bank, download
 * the next one, post a Play_ event, then record the id in m_nowPlayingBgm, which the stop and
 * query methods read and clear.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : IToolboxSingleton
{
	/// <summary>
	/// Prepended to a BGM id to form its play event name, so PlayBgm("bgm_a") posts "Play_bgm_a".
	/// </summary>
	const string PlayPrefix = "Play_";	// プレイ用プレフィックス
	/// <summary>
	/// Prepended to an SE or BGM id to form its stop event name.
	/// </summary>
	const string StopPrefix = "Stop_";	// ストップ用プレフィックス

	/// <summary>
	/// Joined with the lowercased category name to form a volume RTPC name, e.g. SoundCategory.SE
	/// gives "bus_volume_se".
	/// </summary>
	const string VolumeEvent = "bus_volume_";	// ボリューム変更用イベント名	
	const string Language = "Japanese";	// 言語
	
	/****************************************
	 * 変数
	 */
	private string m_nowPlayingBgm = string.Empty;	// 再生中のBGM
	/// <summary>
	/// Only cleared in the shown code, by ResumeBgm.
	/// </summary>
	private string m_suspendBgm = string.Empty;		// サスペンド中のBGM
	
	/****************************************
	 * プロパティ
	 */
	public bool IsInitialized{ get; set; }
	
	private bool m_isSoundSkip = false;	// サウンドスキップフラグ
	public bool IsSoundSkip
	{
		get{ return m_isSoundSkip; }
		set{ 
			// Setting true stops every sound through WwiseManager; setting false only stores the
			// flag and restarts nothing.
			m_isSoundSkip = value;
			if(value) Wwise.StopAll();
		}
	}
	
	// 現在のBGM
	public string CurrentBgm
	{
		get{ return m_nowPlayingBgm; }
	}
	
	// ダウンロードチェック
	public bool IsDownload
	{
		// m_loader is assigned at the end of Start, so this property needs Start to have finished.
		get{ return m_loader.IsLoading; }
	}
	
	// サスペンド処理しない
	public bool NoSuspend
	{
		get;
		set;
	}
	
	// コンポーネント群
	private GarbezaAssetBundleLoader 	m_loader 		= null;			// アセットバンドルローダー
	private WwiseManager 			m_wwiseManager 	= null;			// サウンドマネージャー
	/// <summary>
	/// Fetched lazily from Toolbox on first use and cached; before Toolbox holds a WwiseManager
	/// this returns null and every call through it fails.
	/// </summary>
	private WwiseManager Wwise
	{
		get
		{
			if( m_wwiseManager == null )
				m_wwiseManager = Toolbox.Get<WwiseManager>();
			return m_wwiseManager;
		}	
	}
	
	/****************************************
	 * ボリューム系の設定
	 */
	// 現在のボリューム定数の格納
	private int[] m_volume;	// BGM, SE, Voice
	
	/****************************************
	 * WwiseStateChecker用に使うパラメータの設定
	 */
	private Dictionary<string, string> m_stateName = new Dictionary<string, string>();
	/// <summary>
	/// Maps Wwise ids back to the state names registered in CreateWwiseParamList, so
	/// CurrentSoundState can print readable names.
	/// </summary>
	private Dictionary<uint, string> m_wwiseParams = new Dictionary<uint, string>();
	/// <summary>
	/// Cached state ids for the menu, time and history groups, refreshed by CurrentSoundState.
	/// </summary>
	private uint m_wwiseStateMenu = 0;
	private uint m_wwiseStateTime = 0;
	private uint m_wwiseStateHistory = 0;
	private float m_updateTime = 0f;

	protected override void Awake()
	{
		base.Awake();
		this.IsInitialized = false;
		this.NoSuspend = false;
	}

	// Use this for initialization
	IEnumerator Start () 
	{
		// Toolboxから依存しているコンポーネントがセットされるまで待つ
		while (!Toolbox.IsExist<WwiseManager>())
		{
			// Start is a coroutine, so these loops wait one frame at a time instead of blocking;
			// m_volume and m_loader stay null until both managers exist.
			yield return 0;
		}
		while (!Toolbox.IsExist<AssetBundleManager>())
		{
			yield return 0;
		}
		
		// ボリューム数値の取得
		m_volume = new int[3];
		// Index order 0 = BGM, 1 = SE, 2 = Voice; SetVolume and GetVolume index by (int)category,
		// so the category values must match this layout.
		m_volume[0] = (int)PlayerPreference.VolumeBgm;
		m_volume[1] = (int)PlayerPreference.VolumeSe;
		m_volume[2] = (int)PlayerPreference.VolumeVoice;
		// wwiseとlinkするためのパラメータリストを作成する
		this.CreateWwiseParamList();
		// ここでマネージャー登録
		Toolbox.Set(this);

		// Goes through the property, so a stored skip setting of true stops all sound right away.
		IsSoundSkip = PlayerPreference.SkipSound;
		
		// アセットローダー
		m_loader = Utility.SetComponent<GarbezaAssetBundleLoader>(this.gameObject);
		
		// ステート初期化
		m_stateName.Clear();
	}

	/// <summary>
	/// Reacts to pause whatever NoSuspend says, unlike OnApplicationFocus.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus == true)
		{
			AkSoundEngine.Suspend( );
		}
		else
		{
			AkSoundEngine.WakeupFromSuspend( );
		}
		
		// 通常はOnApplicationFocusが呼ばれた次のタイミングでRenderAudioが呼ばれるが、
		// Android端末でスリープからホームキー復帰した場合などにRenderAudioが呼ばれないため、
		// Pauseか否かによってAkSoundEngine.RenderAudioを呼ぶようにする
		AkSoundEngine.RenderAudio( );
	}
	
	void OnApplicationFocus(bool focus)
	{
		// When NoSuspend is true, losing or regaining focus leaves the engine running and skips
		// RenderAudio.
		if( this.NoSuspend == true )
			return;
		
		if (focus == true)
		{
			AkSoundEngine.WakeupFromSuspend();
		}
		else
		{
			AkSoundEngine.Suspend();
		}
		AkSoundEngine.RenderAudio();
	}

	/****************************************************************
	 * 初期化
	 */
	public void Initialize(Action finishCallback)
	{
		// IsInitialized becomes true only inside this callback, after the banks have loaded, not
		// when Initialize returns.
		Wwise.InitBankFromAssetBundle(
			()=>
			{
				SoundConsole.LogWarning("InitBankFromAssetBundle finished.", true);
				IsInitialized = true;
				if(finishCallback != null) 
					finishCallback();
			});
	}
	
	//	ダウンロード完了後にlistenerを呼ぶ
	public void DownloadBank( string bankName, Action finishCallback = null )
	{
		// An already-held bundle counts as done: the callback runs at once and no bank is loaded
		// again.
		if( m_loader.IsExistBundle( bankName ) == true )
		{
			SoundConsole.LogWarning( "already exist : " + bankName, true );
			if(finishCallback != null)
				finishCallback();
			return;
		}
		m_loader.DownloadBundle( bankName,
				(GarbezaAssetBundleHandle handle) =>
				{
					// A null handle means the download failed; that is only logged, and the
					// callback below still runs, so callers cannot tell failure from success.
					if( handle != null )
						Wwise.LoadBankFromAssetBundle( bankName, handle.AssetBundle );
					else
						SoundConsole.LogError( "SoundManager::LoadBank() assetbundle download failed. [ " + bankName + " ]", true );
					// The bundle is removed from the loader in both cases once the bank has been
					// handed to Wwise.
					m_loader.RemoveBundle(bankName);
					
					if(finishCallback != null) 
						finishCallback();
				},
				".bndl"
		);
	}
	
	public void ReleaseBank( string bankName )
	{
		Wwise.ReleaseBank( bankName );
	}

	/****************************************************************
	 * サウンドオブジェクト制御
	 * 
	 * PPY移植にともないカテゴリ選定は削除
	 */
	public void SetSoundObject( GameObject go )
	{
		// Adds or reuses the Wwise game object component through Utility.SetComponent and turns
		// environment awareness off on it.
		AkGameObj akGameObj = Utility.SetComponent<AkGameObj>(go);
		akGameObj.isEnvironmentAware = false;
	}
	
	/****************************************************************
	 * SE系
	 */
	 
	// Seを再生する
	public void PlaySe(string seId, GameObject go, Action finishCallback = null)
	{
		GameObject targetObj = go;
		// With no target, the SE plays on the shared SE category object from WwiseManager.
		if(targetObj == null)
			targetObj = Wwise.GetCategoryObject(SoundCategory.SE);
		
		SetSoundObject( targetObj );
		// The SE id is posted as the event name with no Play_ prefix, unlike BGM.
		PostWwiseEvent(seId, SoundCategory.SE, targetObj, finishCallback);
	}
	public void PlaySe(string seId, Action finishCallback = null)
	{
		PlaySe(seId, (GameObject)null, finishCallback);
	}
	
	// Seを止める
	public void StopSound(GameObject targetObject)
	{
		if( targetObject == null )
			return;
		Wwise.StopObject( targetObject );
		return;
	}
	
	// Seを止める
	public void StopSE(string seId, GameObject go, Action finishCallback = null)
	{
		// Posts "Stop_" + seId on the given object, which may be null.
		PostWwiseEvent(StopPrefix + seId, SoundCategory.SE, go, finishCallback);
	}
	
	/****************************************************************
	 * BGM系
	 */
	
	// stopイベントで止める
	public bool IsPlayingBgm()
	{
		// An empty or null current id means no BGM is tracked.
		return !string.IsNullOrEmpty(m_nowPlayingBgm);
	}
	public void StopBgmEvent( Action finishCallback = null )
	{
		SoundConsole.Log( "stop bgm : " + m_nowPlayingBgm, true );
		// Posts the Stop_ event for the tracked id with a null target; if nothing is tracked the
		// callback just runs.
		StopBgm( m_nowPlayingBgm, null, finishCallback );
	}
	
	// カテゴリで止める
	public void StopBgm( Action finishCallback = null )
	{
		SoundConsole.Log( "stop bgm : " + m_nowPlayingBgm, true );
		// Stops the whole BGM category and runs the callback right away, so PlayBgm's chain
		// continues without waiting for sound to end.
		Wwise.StopCategory( SoundCategory.BGM );
		m_nowPlayingBgm = string.Empty;
		if( finishCallback != null )
			finishCallback();
	}
	
	public void StopBgm( GameObject go )
	{
		// The GameObject argument is ignored; this stops the whole BGM category.
		StopBgm( (Action)null );
		m_nowPlayingBgm = string.Empty;
	}
	
	public void StopBgm(string bgmId)
	{
		// bgmId is ignored; the whole BGM category is stopped.
		StopBgm( (Action)null );
	}
	
	public void StopBgm(string bgmId, GameObject go, Action finishCallback=null)
	{
		// With no id there is nothing to post, so the callback runs directly.
		if (string.IsNullOrEmpty(bgmId))
		{
			if(finishCallback != null) finishCallback();
		}
		else
		{
			PostWwiseEvent(StopPrefix + bgmId, SoundCategory.BGM, go, finishCallback);
		}
		// The tracked id is cleared right away, not when the stop event completes.
		m_nowPlayingBgm = string.Empty;
	}
	
	// BGMを再生する
	public void PlayBgm(string bgmId, Action finishCallback = null)
	{
		PlayBgm( bgmId, null, finishCallback );
	}
	public void PlayBgm(string bgmId, GameObject go, Action finishCallback = null)
	{
		// Asking for the BGM already playing only runs the callback and does not restart it.
		if (m_nowPlayingBgm == bgmId)
		{
			if(finishCallback != null) finishCallback();
			return;
		}
		
		// Captured before StopBgm clears m_nowPlayingBgm, so the old bank can still be released;
		// this is empty when nothing was playing.
		string prevBgm = m_nowPlayingBgm;
		// BGMを停止
		StopBgm(()=>
		{
			// prevBankをアンロード
			// nextBankをアセットバンドルからロード
			// nextBgmをPlayEvent
			// nowPlayingBgmに格納
			// finish処理を呼ぶ
			ReleaseBank(prevBgm);
			// Example: with "bgm_a" playing, PlayBgm("bgm_b") stops the category, releases bank
			// "bgm_a", downloads "bgm_b", posts "Play_bgm_b", then sets m_nowPlayingBgm to
			// "bgm_b". While the download runs, m_nowPlayingBgm is empty, so a repeated call with
			// the same id is not short-circuited.
			DownloadBank(bgmId, ()=>{
				PostWwiseEvent(PlayPrefix + bgmId, SoundCategory.BGM, go);
				m_nowPlayingBgm = bgmId;
				if(finishCallback != null) finishCallback();
			});		
		});
	}
	
	// ダウンロードしたBGMを再生する
	public void SimplePlayBgm(string bgmId, GameObject go = null, Action finishCallback = null)
	{
		if (m_nowPlayingBgm == bgmId)
		{
			if(finishCallback != null) finishCallback();
			return;
		}
		
		// Unlike PlayBgm, the previous BGM is neither stopped nor its bank released, so both can
		// sound at once.
		DownloadBank(bgmId, ()=>{
			PostWwiseEvent(PlayPrefix + bgmId, SoundCategory.BGM, go);
			m_nowPlayingBgm = bgmId;
			if(finishCallback != null) finishCallback();
		});
	}
	
	// サスペンドしたBGMを再開する
	private void ResumeBgm()
	{
		// Goes through PlayBgm, so the current BGM is stopped and its bank released first.
		PlayBgm(m_suspendBgm);
		m_suspendBgm = string.Empty;
	}

	/****************************************************************
	 * Voice系
	 */
	// voiceを再生する
	public void PlayVoice(string voiceId, GameObject go, Action finishCallback = null)
	{
		GameObject targetObj = go;
		// With no target, the voice plays on the shared Voice category object.
		if(targetObj == null)
			targetObj = Wwise.GetCategoryObject(SoundCategory.Voice);
		
		SetSoundObject( targetObj );
		PostWwiseEvent(voiceId, SoundCategory.Voice, targetObj, finishCallback);
	}
	public void PlayVoice(string voiceId, Action finishCallback = null)
	{
		PlayVoice(voiceId, (GameObject)null, finishCallback);
	}

	/****************************************************************
	 * パラメータ系
	 */
	
	// RTPCパラメータを設定する。enumを使う場合
	public void SetRTPCParameter(SoundInfo.RtpcParameterType paramType, float paramValue)
	{
		uint paramId = GetRTPCParameterId(paramType);
		SetRTPCParameter(paramId, paramValue);
	}
	// RTPCパラメータを設定する。param名を使う場合
	public void SetRTPCParameter(string paramName, float paramValue)
	{
		// The name is turned into an id by WwiseManager.EventNameToEventId; a result of 0 is
		// logged as an error below and nothing is set.
		uint paramId = Wwise.EventNameToEventId(paramName);
		SetRTPCParameter(paramId, paramValue);
	}
	// RTPCパラメータを設定する
	public void SetRTPCParameter(uint paramId, float paramValue)
	{
		// Zero means the name or enum could not be resolved to a parameter.
		if(paramId == 0)
			SoundConsole.LogError( "SoundManager : RTPC Param Error", true);
		else
			Wwise.SetRTPCValue(paramId, paramValue);
	}

	// enumからRTPCパラメータの名称を取得
	private uint GetRTPCParameterId(SoundInfo.RtpcParameterType paramType)
	{
		string paramName = string.Empty;
		uint paramId = 0;
		switch(paramType)
		{
		case SoundInfo.RtpcParameterType.PlayerCost:
			paramName = "player_cost";
			break;
		case SoundInfo.RtpcParameterType.EnemyDistance:
			paramName = "enemy_distance";
			break;
		case SoundInfo.RtpcParameterType.PlayerHP:
			paramName = "player_hp";
			break;
		}
		
		// Enum values without a case leave the name empty, so the id stays 0 and SetRTPCParameter
		// logs an error.
		if(paramName.Length > 0)
			paramId = AkSoundEngine.GetIDFromString(paramName);
		return paramId;
	}

	// スイッチパラメータを設定する
	public void SetSwitchParameter(string switchName, string switchValue, SoundCategory category)
	{
		Wwise.SetSwitchValue(switchName, switchValue, category);
	}
	
	// ステートを設定する
	public void SetStateParameter(string groupName, string stateValue)
	{
		// サウンド設定
		Wwise.SetStateValue(groupName, stateValue);
		
		// 保持変数に代入
		if(m_stateName.ContainsKey(groupName))
			m_stateName[groupName] = stateValue;
		else
			m_stateName.Add(groupName, stateValue);
	}
	public string GetStateParameter(string groupName)
	{
		// Returns the last value set through SetStateParameter for that group, or empty if none
		// was set; it is not read back from Wwise.
		return m_stateName.ContainsKey(groupName) ? m_stateName[groupName] : string.Empty;
	}
	
	/****************************************************************
	 * ボリューム設定
	 */
	public void SetVolume(SoundCategory category, int value)
	{
		switch(category)
		{
		// The new value is persisted to PlayerPreference before being sent to Wwise.
		case SoundCategory.BGM:	PlayerPreference.VolumeBgm = value;	break;
		case SoundCategory.SE:	PlayerPreference.VolumeSe = value;	break;
		case SoundCategory.Voice:	PlayerPreference.VolumeVoice = value;	break;
		default:	SoundConsole.LogError( "error type : " + category, true);	break;
		}
		// Sent through the name-based overload, e.g. BGM at 80 sets RTPC "bus_volume_bgm" to 80.
		SetRTPCParameter(VolumeEvent + category.ToString().ToLower(), (float)value);
		// Throws if called before Start has created m_volume.
		m_volume[(int)category] = value;
	}
	
	//カテゴリタイプとボリューム値を指定
	public int GetVolume(SoundCategory category)
	{
		return m_volume[(int)category];
	}
	
	// 現在の設定に合わせてボリューム調整
	public void SetCurrentVolume()
	{
		// Re-sends the stored values, which also writes them back to PlayerPreference.
		SetVolume(SoundCategory.BGM, m_volume[0]);
		SetVolume(SoundCategory.SE, m_volume[1]);
		SetVolume(SoundCategory.Voice, m_volume[2]);
	}
	
	/****************************************************************
	 * Wwiseのステートを取得してテキストで返す
	 * デバッグ用 
	 */
	public string CurrentSoundState()
	{
		string str = string.Empty;
		string paramStr = string.Empty;
		
		// Fresh state ids are fetched only when m_updateTime is above 1; otherwise the cached ids
		// are shown and the timer is reset after a fetch.
		if(m_updateTime > 1f)
		{
			m_wwiseStateMenu = Wwise.GetStateValue("menu");
			m_wwiseStateTime = Wwise.GetStateValue("time");
			m_wwiseStateHistory = Wwise.GetStateValue("history");
			m_updateTime = 0f;
		}
		
		// The bracketed hex codes set the text color for each heading and switch back to white.
		str += "[00ffff]BGM[ffffff] : " + m_nowPlayingBgm + "\n"; 
		str += "\n";
		str += "[00ff00]State[ffffff]\n";
		
		// Ids that were not registered in m_wwiseParams show as "---".
		paramStr = m_wwiseParams.ContainsKey(m_wwiseStateMenu) ? m_wwiseParams[m_wwiseStateMenu] : "---";
		str += "menu : " + paramStr + "\n";
		
		paramStr = m_wwiseParams.ContainsKey(m_wwiseStateTime) ? m_wwiseParams[m_wwiseStateTime] : "---";
		str += "time : " + paramStr + "\n";
		
		paramStr = m_wwiseParams.ContainsKey(m_wwiseStateHistory) ? m_wwiseParams[m_wwiseStateHistory] : "---";
		str += "history : " + paramStr + "\n";
		
		str += "\n";
		
		str += "[ff00ff]Volume[ffffff]\n";
		str += "BGM : " + PlayerPreference.VolumeBgm + "\n";
		str += "SE : " + PlayerPreference.VolumeSe + "\n";
		str += "VOICE : " + PlayerPreference.VolumeVoice + "\n";
		str += "\n";
		
		return str;
	}
	
	/****************************************************************
	 * その他Wwise関係 basic
	 */
	// Wwiseイベントの処理
	private void PostWwiseEvent(string eventName, SoundCategory category, 
		GameObject targetObject, Action finishCallback=null)
	{
		// シーン開始時にゲームオブジェクトを強制消去すると、消えた瞬間にamrなどの再生音が
		// 鳴るのでnullチェックは行わない。
		
		SoundConsole.Log( "PostWwiseEvent : " + eventName + " @ " + targetObject, true );
		// Posts even when targetObject is null; the callback is passed on to WwiseManager.
		Wwise.PostEvent(category, eventName, finishCallback, targetObject);
	}
	
	/****************************************************************
	 * その他Wwise関係 State
	 */
	// wwise
	private void CreateWwiseParamList()
	{
		// 使う場所のState名で決め打ち
		AddWwiseStateId("home");
		// Only these names can be turned back into text by CurrentSoundState.
		AddWwiseStateId("quest");
		AddWwiseStateId("customize");
		AddWwiseStateId("sally");
		AddWwiseStateId("day");
		AddWwiseStateId("morning");
		AddWwiseStateId("night");
		AddWwiseStateId("future");
		AddWwiseStateId("past");
		AddWwiseStateId("present");

		// 事前に取得できるものは引いておく
		m_wwiseStateMenu = Wwise.GetStateValue("menu");
		// Seeds the cached ids so CurrentSoundState has values before its first refresh.
		m_wwiseStateTime = Wwise.GetStateValue("time");
		m_wwiseStateHistory = Wwise.GetStateValue("history");
	}
	
	private void AddWwiseStateId(string param)
	{
		uint paramId = Wwise.EventNameToEventId(param);
		// Ids of 0 and duplicate ids are skipped, so the first name for an id is kept.
		if(paramId != 0 && !m_wwiseParams.ContainsKey(paramId))
			m_wwiseParams.Add(paramId, param);
	}
}
