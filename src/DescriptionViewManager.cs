/*
 * Shows one-time description panels through a DescriptionViewUI that sits inside an anchor prefab
 * on the top GUI layer. InitializeUI must run before ShowLoad, ShowOpen or the pass-through
 * setters, because each of them dereferences the UI reference it fills. ShowLoad records the view
 * type and close callback, and starts loading a banner only when the saved preference still allows
 * that type and it has not been seen this session. ShowOpen then marks the type as seen. Closing
 * with the hide box checked turns that type's saved flag off, and the stored close callback runs
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// DescriptionView管理クラス
/// </summary>
public class DescriptionViewManager : IToolboxSingleton
{
	/// <summary>
	/// DescriptionView種別.
	/// </summary>
	public enum DescriptionViewType
	{
		/// <summary>
		/// NumOfType is also the starting value of m_viewType, before any ShowLoad has picked a
		/// type.
		/// </summary>
		MultiTutorial = 0,
		CameraTips,
		DifficultyTips,
		NumOfType,
	}

	private const string CommonPath = "Tutorial/";
	private const string AnchorName = "AnchorTips";

	private const string CreateAnchorPath = "2D/Parts/Common/AnchorTips";

	DescriptionViewUI m_descriptionViewUI = null;
	private Action m_closeCallback;
	/// <summary>
	/// Set once in Awake by InitializeURL; callers read it through URL to build banner paths.
	/// </summary>
	private string m_url = string.Empty;

	/// <summary>
	/// URLを取得.
	/// </summary>
	public string URL
	{
		get { return m_url; }
	}
	/// <summary>
	/// Holds the type last accepted by ShowLoad. ShowOpen and the close callback both act on this
	/// value, so a second ShowLoad before closing changes which type gets marked as seen or hidden.
	/// </summary>
	private DescriptionViewType m_viewType = DescriptionViewType.NumOfType;

	//一度見たviewに関しては、表示しない
	private HashSet<DescriptionViewType> m_ShowedView = new HashSet<DescriptionViewType>();


	// 開発URL
	private string DevelopURL
	{
		get { return "https://dev.example/webview/workspace/"; }
	}

	// ステージングURL
	private string StagingURL
	{
		get { return "https://staging.example/webview/"; }
	}

	// リリースURL
	private string ReleaseURL
	{
		get { return "https://resource.example/webview/"; }
	}

	/// <summary>
	/// Screenマネージャー
	/// </summary>
	private GarbezaScreenManager ScreenManager
	{
		get { return Toolbox.Get<GarbezaScreenManager>(); }
	}

	protected override void Awake()
	{
		base.Awake();
		InitializeURL();
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	IEnumerator Start()
	{
		// Checks once per frame and registers with Toolbox only after both the screen manager and
		// the system text exist, so lookups of this manager through Toolbox depend on that.
		while (!Toolbox.IsExist<GarbezaScreenManager>())
		{
			yield return 0;
		}

		while (!Toolbox.IsExist<GarbezaSystemText>())
		{
			yield return 0;
		}

		Toolbox.Set(this);
	}
	void Update()
	{

	}

	/// <summary>
	/// 全てのDescriptionViewのセーブキーを削除する.
	/// </summary>
	[ContextMenu("ResetDescriptionViewShowFlags")]
	public void ResetDescriptionViewShowFlags()
	{
		PlayerPreference.ResetDescriptionViewShowFlags();
	}


	/// <summary>
	/// 見たViewをリセット
	/// </summary>
	[ContextMenu("ResetShowedView")]
	public void ResetShowedView()
	{
		// Clears only the in-memory session set; the saved hide flags cleared by
		// ResetDescriptionViewShowFlags are left as they are.
		if (m_ShowedView != null)
		{
			m_ShowedView.Clear();
		}
	}

	/// <summary>
	/// UI初期化
	/// </summary>
	public void InitializeUI()
	{
		// Anchor 生成
		GameObject anchorObject = GarbezaUIUtility.CreateGameObject(AnchorName, ScreenManager.GetPanel(GarbezaScreenManager.Layer.TopGUI), CreateAnchorPath);
		// On failure the method returns before the UI lookup, which leaves m_descriptionViewUI
		// null and installs no close callback.
		if (anchorObject == null)
		{
			Console.LogError("Create Failur Prefab:" + CreateAnchorPath);
			return;
		}
		// AddObject.
		ScreenManager.AddObject(GarbezaScreenManager.Layer.TopGUI, anchorObject, false);
		if (!Utility.FindChildAndComponentNullCheck(anchorObject, GameConst.FILE_DEF_PATH + "/" + "DescriptionViewUI",
													out m_descriptionViewUI))
		{
			return;
		}
		m_descriptionViewUI.Initialize();

		// 一旦閉じるコールバックセット
		m_descriptionViewUI.CloseCallback = (bool isHide) =>
		{
			//バナーの非表示チェックが有る場合、表示フラグを保存
			//チェックを押した状態で閉じた場合、このバナーはもう表示しない。
			if (isHide)
			{
				// Reads m_viewType when the panel closes, so the flag written belongs to the type
				// last passed to ShowLoad.
				PlayerPreference.SetDescriptionViewShowFlag(m_viewType, false);
			}
			// The stored callback is cleared after it runs, so it fires at most once per ShowLoad.
			if (m_closeCallback != null)
			{
				m_closeCallback();
				m_closeCallback = null;
			}
		};
	}

	/// <summary>
	/// Descriptionの読み込み
	/// </summary>
	/// <param name="bannerName">Banner name.</param>
	/// <param name="type">Type.</param>
	/// <param name="finishCallback">Finish callback.</param>
	/// <param name="closeCallback">Close callback.</param>
	public bool ShowLoad(string bannerName, DescriptionViewType type, Action<bool> finishCallback, Action closeCallback = null)
	{
		if (string.IsNullOrEmpty(bannerName))
		{
			Console.LogError("BannerName NullOrEmpty");
			return false;
		}

		// Both gates must pass: the saved flag checked by IsShow and the session set. The type
		// enters the set only in ShowOpen, so loading twice without opening loads the banner
		// again.
		if (IsShow(type) && !m_ShowedView.Contains(type))
		{
			string fileName = bannerName;
			m_viewType = type;
			m_closeCallback = closeCallback;
			m_descriptionViewUI.Load(fileName, finishCallback);
			return true;
		}
		return false;
	}

    /// <summary>
    /// 開く
    /// </summary>
    public void ShowOpen(Action finishCallback = null)
    {
		//見たViewに保存
		m_ShowedView.Add(m_viewType);
		// The type is added to the seen set before the UI opens, using whatever m_viewType holds
		// at that moment.
		m_descriptionViewUI.ShowOpen(finishCallback);
    }

	/// <summary>
	/// Descriptionを表示するかのチェック.
	/// </summary>
	/// <param name="type">Type.</param>
	public bool IsShow(DescriptionViewType type)
	{
		return PlayerPreference.GetDescriptionViewShowFlag(type);
	}

    /// <summary>
    /// シールドOFF
    /// </summary>
    public void ShieldOff()
    {
        m_descriptionViewUI.ShieldOFF();
    }

	/// <summary>
	/// Set the check mark visible.
	/// </summary>
	/// <param name="isVisible">If set to <c>true</c> is visible.</param>
	public void SetCheckMarkVisible(bool isVisible)
	{
		m_descriptionViewUI.SetCheckMarkVisible(isVisible);
	}

	/// <summary>
	/// Set the text.
	/// </summary>
	/// <param name="isNotice">If set to <c>true</c> is notice.</param>
	public void SetText(bool isNotice)
	{
		m_descriptionViewUI.SetText(isNotice);
	}


	/// <summary>
	/// URL初期化
	/// </summary>
	private void InitializeURL()
	{
		string rootPath = string.Empty;

		// リソースはリリース環境固定
		rootPath = ReleaseURL;

		// m_url is the release root followed by CommonPath, whatever the build.
		m_url = rootPath + CommonPath;
	}


	/// <summary>
	/// テスト表示
	/// </summary>
	[ContextMenu("TestShow")]
	void TestShow()
	{
		// 初回チュートリアルMultiTutorial
		// 難易度説明CameraTips, DifficultyTips
		ShowLoad(URL + "tutorial_008.png", DescriptionViewType.NumOfType, (bool isTipsOpen) =>
		{
			// When the banner is ready, the test hides the check mark, sets the notice text and
			// opens the UI directly. It goes around ShowOpen, so nothing is added to the seen set.
			if (isTipsOpen)
			{
				SetCheckMarkVisible(false);
				SetText(true);
				m_descriptionViewUI.ShowOpen(null);
			}
			else
			{
				ShieldOff();
			}
		});
	}

}
