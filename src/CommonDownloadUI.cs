/*
 * Shows a loading overlay with a progress bar, an image, and tip text that changes on a timer.
 * Create builds it from a prefab, Awake finds its parts, and Initialize has to run once before any
 * Show. Each Show overload runs a chain of callbacks: load the image, then the common tips, then
 * for battles the map tips. The chain ends in BeginFadeIn, which shuffles the tips and fades in.
 * m_isStable turns away a second Show while a chain is still pending. Tip lists go into static
 * dictionaries shared by every instance. Hide closes the cancel window, fades out and deactivates
 * the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

///<summary>
///ダウンロード中表示を行うCommonコンポーネント
///</summary>
public class CommonDownloadUI : MonoBehaviour
{
	/// <summary>TIPSの共通部分のファイル名</summary>
	private const string TipsCommonBundleName = "TipsCommonTextJson";
	
	/// <summary>TIPSの共通部分のテキスト名</summary>
	private const string TipsCommonFormat = "Tips_Common_{0:D4}";

	/// <summary>TIPSのバトル共通部分のファイル名</summary>
	private const string TipsBattleCommonBundleName = "TipsBattleCommonTextJson";
	
	/// <summary>TIPSのバトル共通部分のテキスト名</summary>
	private const string TipsBattleCommonFormat = "Tips_Battle_Common_{0:D4}";

	/// <summary>バトルマップTIPSのファイル名</summary>
	private const string TipsBattleMapBundleName = "TipsBattleStageTextJson";

	/// <summary>バトルマップTIPSのテキスト名</summary>
	private const string TipsBattleMapFormat = "{0}_tips_{1:D4}";

	/// <summary>画像切り替え間隔</summary>
	private const float TipsChangeInterval = 10.0f;
	
	/// <summary>ループ回数制限値</summary>
	private const int TipsLoopLimit = 100;

	/// <summary>TIPS共通情報格納リスト</summary>
	private List<string> m_tipsCommonList = new List<string>();

	/// <summary>TIPS固有情報格納リスト</summary>
	private List<string> m_tipsUniqueList = new List<string>();

	/// <summary>毎回表示順が違う格納リスト</summary>
	private List<string> m_displayTipsList = new List<string>();
	
	/// <summary>ダウンロード進行ゲージ</summary>
	private DownloadProgressBarUI m_progressBar;
	
	/// <summary>バナー用テクスチャ</summary>
	private UITexture m_onePicture;
	
	/// <summary>バナー用テクスチャロード機能</summary>
	private WWWImageLoader m_loader;
	
	/// <summary>TIPSテキスト</summary>
	private GarbezaUIText m_tipsText;

	/// <summary>入力処理</summary>
	private InputPartsUI m_inputParts;
	
	/// <summary>切り替え用ウエイト</summary>
	private float m_nextTipsWait = 0.0f;
	
	/// <summary>現在TipsIndex</summary>
	private int m_currentTipsIndex = 0;
	
	/// <summary>キャンセルボタン</summary>
	private GarbezaUIButton m_cancelButton;
	
	/// <summary>キャンセルウインドウ</summary>
	private DownloadCancelWindoUI m_cancelWindow;

	/// <summary>ウインドウ用ブロッキングシールド</summary>
	private InputShieldUI m_windowBackShield;

	/// <summary>
	/// Made visible only by the battle Show overload.
	/// </summary>
	private GameObject m_goMapInfo;
	
	private InputShieldUI m_fadeShield;
	private TweenAlpha m_tweenAlpha;
	/// <summary>
	/// Starts in FadeOut. Update rotates tips only in FadeIn.
	/// </summary>
	private FadeState m_fadeState = FadeState.FadeOut;

	private GarbezaSystemText m_systemText;
	/// <summary>
	/// Fetched from Toolbox on first use and kept afterwards.
	/// </summary>
	private GarbezaSystemText SystemText
	{
		get
		{
			if (m_systemText == null)
			{
				m_systemText = Toolbox.Get<GarbezaSystemText>();
			}
			return m_systemText;
		}
	}
	
	private AssetBundleManager m_assetBundleMgr;
	private AssetBundleManager AssetBundleMgr
	{
		get
		{
			if (m_assetBundleMgr == null)
			{
				m_assetBundleMgr = Toolbox.Get<AssetBundleManager>();
			}
			return m_assetBundleMgr;
		}
	}

	private ModelCreator m_modelCreator;
	private ModelCreator Creator
	{
		get
		{
			if (m_modelCreator == null)
			{
				m_modelCreator = Toolbox.Get<ModelCreator>();
			}
			return m_modelCreator;
		}
	}
	
	/// <summary>
	/// Set only when every Awake lookup succeeds. While it is false, each public method logs an
	/// error and returns.
	/// </summary>
	private bool m_isInitialize = false;

	/// <summary>
	/// False from the start of a Show until BeginFadeIn.
	/// </summary>
	private bool m_isStable = true;
	
	/// <summary>
	/// キャンセル時のCallback
	/// </summary>
	public Action CancelCallback
	{
		private get;
		set;
	}

	/// <summary>
	/// Maps a bundle name, or a map's load format, to its tip list. Because it is static, a list
	/// loaded once serves later instances as well.
	/// </summary>
	private static Dictionary<string, List<string>> m_sTipsListCacheDictionary = new Dictionary<string, List<string>>();
	/// <summary>
	/// Stays null until the battle map tip bundle has been loaded once; from then on it holds the
	/// dictionary copied at that load.
	/// </summary>
	private static Dictionary<string, string> m_sTipsBattleMapCacheDictionary = null;
	
	private void Awake()
	{
		if (!Utility.FindChildAndComponentNullCheck<DownloadProgressBarUI>(gameObject, "ProgressBarAll", out m_progressBar)) { return; }
		if (!Utility.FindChildAndComponentNullCheck<UITexture>(gameObject, "PicturePosition", out m_onePicture)) { return; }
		if (!Utility.FindChildAndComponentNullCheck<WWWImageLoader>(gameObject, "PicturePosition", out m_loader)) { return; }
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(gameObject, "TIPSAll/TipsText", out m_tipsText)) { return; }
		if (!Utility.ComponentNullCheck<InputPartsUI>(gameObject, out m_inputParts)) { return; }
		if (!Utility.FindChildAndComponentNullCheck<InputShieldUI>(gameObject, "FadeShield", out m_fadeShield)) { return; }
		if (!Utility.ComponentNullCheck<TweenAlpha>(m_fadeShield.gameObject, out m_tweenAlpha)) { return; }
		if (!Utility.FindChildNullCheck(transform, "MapInfoAll", out m_goMapInfo)) { return; }
		
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "CancelButton", out m_cancelButton)) { return; }
		if (!Utility.FindChildAndComponentNullCheck<DownloadCancelWindoUI>(gameObject, "CancelWindowAll", out m_cancelWindow)) { return; }
		if (!Utility.FindChildAndComponentNullCheck<InputShieldUI>(gameObject, "WindoBackShield", out m_windowBackShield)) { return; }
		
		m_isInitialize = true;
	}
	
	private void Update()
	{
		if (m_fadeState == FadeState.FadeIn)
		{
			// The wait counts down only while fully faded in, not during either fade animation.
			m_nextTipsWait -= Time.deltaTime;
			if (m_nextTipsWait <= 0.0f)
			{
				ChangeNextTips();
			}
		}
	}
	
	/// <summary>
	/// CommonDownloadUIの生成
	/// </summary>
	/// <param name="parent">親GameObject</param>
	/// <param name="objName">生成GameObject名</param>
	public static CommonDownloadUI Create(GameObject parent, string objName = "TIPS_Progress")
	{
		GameObject newObject = GarbezaUIUtility.CreateGameObject(objName, parent, "2D/Parts/Common/TIPS_Progress");
		if (newObject == null)
		{
			Console.LogError("Miss CommonDownloadUI Create");
			return null;
		}
		// The component is attached to the new object, and its Awake runs the lookups that
		// Initialize relies on.
		CommonDownloadUI ui = Utility.SetComponent<CommonDownloadUI>(newObject);
		return ui;
	}
	
	/// <summary>
	/// ダウンロードUIの初期化(一回のみ実行)
	/// </summary>
	public void Initialize()
	{
		if (!m_isInitialize)
		{
			Console.LogError("Not Initialize");
			return;
		}
		
		// Puts the shield alpha back to the tween's start value, so the state matches FadeOut.
		m_fadeShield.SpriteAlpha = m_tweenAlpha.from;
		m_fadeState = FadeState.FadeOut;
		
		m_inputParts.ClickCallback = delegate(InputPartsUI input)
		{
			// A tap zeroes the wait, so the next Update moves to the next tip.
			m_nextTipsWait = 0;
		};

		InitializeCancelWindow();
	}
	
	/// <summary>
	/// 表示(フェードインの開始)
	/// </summary>
	/// <param name="prevFadeInCallback">フェードイン前のコールバック</param>
	public void Show(bool canBeCanceled = false, Action prevFadeInCallback = null)
	{
		if (!m_isInitialize)
		{
			Console.LogError("Not Initialize");
			return;
		}
		
		// A Show during a pending load logs a warning and returns, and its prevFadeInCallback is
		// never called.
		if(!m_isStable)
		{
			Console.LogWarning("DownloadUI Not Stable");
			return;
		}
		m_isStable = false;
		
		gameObject.SetActive(true);
		m_fadeShield.SetEnable(true);
		m_goMapInfo.gameObject.SetActive(false);

		if (canBeCanceled)
		{
			m_cancelButton.gameObject.SetActive(true);
		}
		else
		{
			m_cancelButton.gameObject.SetActive(false);
		}
		
		//load banner
		InitializeBanner(() =>
		{
			// On a cache hit the stored list instance is used directly, with no bundle load.
			m_tipsCommonList = GetTipsListFromCache(TipsCommonBundleName);
			if (m_tipsCommonList == null)
			{
				//load Client Side TIPS
				SystemTextUtility.LoadBundle(TipsCommonBundleName, () =>
				{
					List<string> tmpList = new List<string>();
					
					// Reads numbered texts from 0001 upward and stops at the first empty or
					// missing one, reading at most 100. Example: if texts 0001 to 0003 exist, the
					// list holds three tips.
					for (int index = 1; index <= TipsLoopLimit; index++)
					{
						string tips = SystemText.GetText(string.Format(TipsCommonFormat, index));
						if (string.IsNullOrEmpty(tips))
						{
							break;
						}
						tmpList.Add(tips);
					}
					
					//make cache
					m_sTipsListCacheDictionary[TipsCommonBundleName] = tmpList;
					
					m_tipsCommonList = tmpList;
					BeginFadeIn(prevFadeInCallback);
				});
			}
			else
			{
				BeginFadeIn(prevFadeInCallback);
			}
		});
	}

	/// <summary>
	/// バトル時専用の表示(フェードインの開始)
	/// </summary>
	/// <param name="quest">バトル情報</param>
	/// <param name="prevFadeInCallback">フェードイン前のコールバック</param>
	public void Show(QuestData quest, Action prevFadeInCallback = null)
	{
		if (!m_isInitialize)
		{
			Console.LogError("Not Initialize");
			return;
		}

		if (quest == null)
		{
			Console.LogError("QuestData null");
			return;
		}
		
		if(!m_isStable)
		{
			Console.LogWarning("DownloadUI Not Stable");
			return;
		}
		m_isStable = false;
		
		gameObject.SetActive(true);
		m_fadeShield.SetEnable(true);
		m_goMapInfo.gameObject.SetActive(true);
		m_cancelButton.gameObject.SetActive(false);

		// Cached and freshly loaded textures take the same path: set the picture, then load the
		// battle tips.
		string bundleName = MapTextureCacheManager.ConvertMapIdToBundleName(quest.MapId);
		Texture2D getTexture = MapTextureCacheManager.GetMapTextureFromCache(bundleName);
		if (getTexture == null)
		{
			MapTextureCacheManager.LoadMapTexture(
				bundleName,
				(Texture2D loadTexture) =>
				{
					m_onePicture.mainTexture = loadTexture;
					m_onePicture.MakePixelPerfect();
					
					InitializeLoadBattleCommonTips(quest, prevFadeInCallback);
				});
		}
		else
		{
			m_onePicture.mainTexture = getTexture;
			m_onePicture.MakePixelPerfect();
			
			InitializeLoadBattleCommonTips(quest, prevFadeInCallback);
		}
	}

	/// <summary>
	/// 非表示(フェードアウトの開始)
	/// </summary>
	/// <param name="finishCallback">終了時のコールバック</param>
	public void Hide(Action finishCallback = null)
	{
		if (!m_isInitialize)
		{
			Console.LogError("Not Initialize");
			return;
		}
		
		// The fade-out starts only after the cancel window reports that it has closed.
		CloseCancelWindow(() =>
		{
			m_fadeShield.SetEnable(true);
			FadeOut(() => {
				// Drops the image reference before the overlay is deactivated.
				m_onePicture.mainTexture = null;
				gameObject.SetActive(false);
				
				if (finishCallback != null)
				{
					finishCallback();
				}
			});
		});
		
	}
	
	/// <summary>
	/// プレグレスバー進行度の設定
	/// </summary>
	/// <param name="currentCount">現在カウント</param>
	/// <param name="numOfCount">最大カウント</param>
	/// <param name="isDownloadFormServer">サーバーからダウンロードしているならtrue、キャッシュからならfalse</param>
	public void SetProgressPercent(ulong currentCount, ulong numOfCount, bool isDownloadFormServer)
	{
		if (!m_isInitialize)
		{
			Console.LogError("Not Initialize");
			return;
		}
		
		m_progressBar.SetProgressPercent(currentCount, numOfCount, isDownloadFormServer);
	}

	private List<string> GetTipsListFromCache(string key)
	{
		if (m_sTipsListCacheDictionary.ContainsKey(key))
		{
			return m_sTipsListCacheDictionary[key];
		}
		return null;
	}
	
	private void InitializeBanner(Action finishCallback)
	{
		// The list is reset on each call, so the only unique tip is the description of the chosen
		// banner, if one is chosen.
		m_tipsUniqueList = new List<string>();

		if (BannerInfo.BannerDataList(BannerType.LoadingScreen) == null)
		{
			Console.LogError("BannerInfo is null.");
			if (finishCallback != null)
			{
				finishCallback();
			}
			return;
		}

		List<BannerData> bannerAllList = BannerInfo.BannerDataList(BannerType.LoadingScreen);
		List<BannerData> bannerEndDateList = new List<BannerData>();
		
		// Keeps only banners whose EndDate is later than now. Banners without an EndDate are left
		// out.
		for(int i = 0; i < bannerAllList.Count; i++){
			if(bannerAllList[i].EndDate.HasValue){
				if(DateTime.Now < bannerAllList[i].EndDate){
					bannerEndDateList.Add(bannerAllList[i]);
				}
			}
		}
		
		// With no banner in date, there are no unique tips and the chain goes straight on to the
		// common tips.
		if (bannerEndDateList.Count == 0)
		{
			if (finishCallback != null)
			{
				finishCallback();
			}
			return;
		}
		
		// Random.Range with int arguments excludes the upper bound, so every in-date banner is a
		// valid pick.
		int randomIndex = UnityEngine.Random.Range(0, bannerEndDateList.Count);
		BannerData banner = bannerEndDateList[randomIndex];
		
		m_tipsUniqueList.Add(banner.Description);

		m_loader.Initialize(banner.ImageUrl, () =>
		{
			m_onePicture.MakePixelPerfect();
			if (finishCallback != null)
			{
				finishCallback();
			}
		}, finishCallback);
	}

	private void InitializeCancelWindow()
	{
		// Pressing either button disables the other one until its own finish delegate runs, so
		// only one choice goes through.
		m_cancelWindow.StopButton.ClickCallback = delegate(GarbezaUIButton button)
		{
			m_cancelWindow.ContinueButton.SetEnable(false, false);
		};
		
		m_cancelWindow.StopButton.FinishCallback = delegate(GarbezaUIButton button)
		{
			m_cancelWindow.ContinueButton.SetEnable(true);
			CloseCancelWindow(() =>
			{
				if (CancelCallback != null)
				{
					CancelCallback();
				}
			});
		};
		
		m_cancelWindow.ContinueButton.ClickCallback = delegate(GarbezaUIButton button)
		{
			m_cancelWindow.StopButton.SetEnable(false, false);
		};
		
		m_cancelWindow.ContinueButton.FinishCallback = delegate(GarbezaUIButton button)
		{
			m_cancelWindow.StopButton.SetEnable(true);
			CloseCancelWindow();
		};
		
		// The fade shield blocks input while the window opens. The back shield stays on until
		// CloseCancelWindow turns it off.
		m_cancelButton.FinishCallback = delegate(GarbezaUIButton button)
		{
			m_fadeShield.ShieldEnable = true;
			m_cancelWindow.Open(delegate()
			{
				m_fadeShield.ShieldEnable = false;
			});
			
			m_windowBackShield.SetEnable(true);
		};
		
		m_windowBackShield.SetEnable(false);
	}

	private void CloseCancelWindow(Action finishCallback = null)
	{
		// Input is blocked during the close animation and released in the close callback, before
		// finishCallback runs.
		m_fadeShield.ShieldEnable = true;
		m_cancelWindow.Close(delegate()
		{
			m_windowBackShield.SetEnable(false);
			m_fadeShield.ShieldEnable = false;
			
			if (finishCallback != null)
			{
				finishCallback();
			}
		});
	}

	private void InitializeLoadBattleCommonTips(QuestData quest, Action prevFadeInCallback = null)
	{
		// Uses the same load-and-cache steps as the common tips in Show, but under a separate key
		// and text format.
		m_tipsCommonList = GetTipsListFromCache(TipsBattleCommonBundleName);
		if (m_tipsCommonList == null)
		{
			//load Client Side TIPS
			SystemTextUtility.LoadBundle(TipsBattleCommonBundleName, () =>
			{
				List<string> tmpList = new List<string>();
				
				for (int index = 1; index <= TipsLoopLimit; index++)
				{
					string tips = SystemText.GetText(string.Format(TipsBattleCommonFormat, index));
					if (string.IsNullOrEmpty(tips))
					{
						break;
					}
					tmpList.Add(tips);
				}

				//make cache
				m_sTipsListCacheDictionary[TipsBattleCommonBundleName] = tmpList;

				m_tipsCommonList = tmpList;
				
				InitializeLoadBattleMapTips(quest, prevFadeInCallback);
			});
		}
		else
		{
			InitializeLoadBattleMapTips(quest, prevFadeInCallback);
		}
	}
	
	private void InitializeLoadBattleMapTips(QuestData quest, Action prevFadeInCallback = null)
	{
		// This value is both the cache key for the map's list and the prefix of its text keys.
		string mapSystemIdFormat = MapTextureCacheManager.ConvertMapIdToLoadFormat(quest.MapId);
		
		m_tipsUniqueList = GetTipsListFromCache(mapSystemIdFormat);
		if (m_tipsUniqueList == null)
		{
			//すでにロード済みならロードせずクライアント側データをコピー
			if (m_sTipsBattleMapCacheDictionary != null)
			{
				// Once the map bundle has been loaded, later maps build their lists from the
				// stored copy with no further load.
				CreateBattleMapTipsList(mapSystemIdFormat);
				BeginFadeIn(prevFadeInCallback);
			}
			else
			{
				SystemTextUtility.LoadBundle(TipsBattleMapBundleName, () =>
				{
					m_sTipsBattleMapCacheDictionary = SystemTextUtility.DuplicateAppendDictionary();
					CreateBattleMapTipsList(mapSystemIdFormat);
					BeginFadeIn(prevFadeInCallback);
				});
			}
		}
		else
		{
			BeginFadeIn(prevFadeInCallback);
		}
	}

	private void BeginFadeIn(Action prevFadeInCallback = null)
	{
		// Cleared before the fade, so a new Show is accepted from here on.
		m_isStable = true;
		// Shuffling before SetTips makes the first tip shown come from the new order, and SetTips
		// also restarts the 10 second wait.
		ShuffleTipsList();
		SetTips();
		
		if (prevFadeInCallback != null)
		{
			prevFadeInCallback();
		}
		
		FadeIn(delegate()
		{
			m_fadeShield.ShieldEnable = false;
		});
	}
	
	private void CreateBattleMapTipsList(string mapSystemIdFormat)
	{
		List<string> tmpList = new List<string>();

		for (int index = 1; index <= TipsLoopLimit; index++)
		{
			// Keys run as the map prefix plus "_tips_0001", "_tips_0002" and so on. The loop stops
			// at the first missing key, reading at most 100.
			string key = string.Format(TipsBattleMapFormat, mapSystemIdFormat, index);
			if (!m_sTipsBattleMapCacheDictionary.ContainsKey(key))
			{
				break;
			}
			tmpList.Add(m_sTipsBattleMapCacheDictionary[key]);
		}
		
		//make cache
		m_sTipsListCacheDictionary[mapSystemIdFormat] = tmpList;
		m_tipsUniqueList = tmpList;
	}
	
	private void FadeIn(Action finishCallback = null)
	{
		if (!m_isInitialize)
		{
			Console.LogError("Not Initialize");
			return;
		}
		// If already faded in, FadeIn only runs the callback. During either fade animation it
		// returns without calling it.
		if (m_fadeState == FadeState.FadeIn)
		{
			if (finishCallback != null)
			{
				finishCallback();
			}
			return;
		}
		
		//フェードアウト途中でフェードインしようとした場合はなにもしない
		if (m_fadeState != FadeState.FadeOut)
		{
			return;
		}

		m_fadeState = FadeState.FadeInAnimation;
		
		m_tweenAlpha.SetOnFinished(delegate () {
			m_fadeState = FadeState.FadeIn;
			if (finishCallback != null)
			{
				finishCallback();
			}
		});
		m_tweenAlpha.PlayForward();
	}

	private void FadeOut(Action finishCallback = null)
	{
		if (!m_isInitialize)
		{
			Console.LogError("Not Initialize");
			return;
		}
		
		// FadeOut has no guard for animations: called during a fade-in, it starts the reverse
		// tween at once.
		if (m_fadeState == FadeState.FadeOut)
		{
			if (finishCallback != null)
			{
				finishCallback();
			}
			return;
		}
		
		m_fadeState = FadeState.FadeOutAnimation;
		
		m_tweenAlpha.SetOnFinished(delegate () {
			m_fadeState = FadeState.FadeOut;
			if (finishCallback != null)
			{
				finishCallback();
			}
		});
		m_tweenAlpha.PlayReverse();
	}

	private void ShuffleTipsList()
	{
		m_displayTipsList.Clear();
		
		//Uniqueをシャッフルして格納
		List<string> shuffleList = m_tipsUniqueList.OrderBy(index => Guid.NewGuid()).ToList();
		m_displayTipsList.AddRange(shuffleList);
		
		//Commonをシャッフルして格納
		shuffleList = m_tipsCommonList.OrderBy(index => Guid.NewGuid()).ToList();
		m_displayTipsList.AddRange(shuffleList);
		
		m_currentTipsIndex = 0;
	}

	private void SetTips()
	{
		// With no tips the text stays as it was and the wait is not reset.
		if (m_displayTipsList.Count == 0)
		{
			return;
		}

		if ((m_currentTipsIndex < 0) || (m_currentTipsIndex >= m_displayTipsList.Count))
		{
			Console.LogError("Out Of Range " + m_currentTipsIndex);
			return;
		}
		
		m_tipsText.Text = m_displayTipsList[m_currentTipsIndex];
		// Each shown tip restarts the 10 second countdown that Update uses.
		m_nextTipsWait = TipsChangeInterval;
	}

	private void ChangeNextTips()
	{
		m_currentTipsIndex++;
		// After the last tip the list is reshuffled and shown again from 0. Example: with 5 tips
		// the index goes 4 to 5, which triggers the reshuffle.
		if (m_currentTipsIndex >= m_displayTipsList.Count)
		{
			ShuffleTipsList();
		}
		
		SetTips();
	}
	
	private enum FadeState
	{
		FadeOut,
		FadeOutAnimation,
		FadeIn,
		FadeInAnimation,
		NumOfState,
	}
}
