/*
 * Shows one selectable opponent entry in a scrolling list: name, level, class-rank icon, up to
 * four character slots, map name, size and preview texture, and a 3D model of the first character
 * loaded from asset bundles. Create builds it from a prefab, Awake finds the child parts and wires
 * the button, and Initilaize fills everything from a MultiSendData. Pressing the button blocks
 * screen input until release, when ClickCallback receives this entry. IsStable is false while the
 * model download runs; Finish cancels it and removes the model and icon.
 */
using UnityEngine;

using System.Linq;

public class PvPOpponentSelectScrollParts : MonoBehaviour
{
	private GarbezaUIButton m_button;

	private UIDragScrollView m_dragScrollView;

	private GarbezaUIText m_userRankText;
	private GarbezaUIText m_userNameText;
	private GameObject m_goRankIconParent;
	private ClassRankIconUI m_rankIcon;

	private GameObject m_goModelParent;

	//モデルローディングインジゲータ
	private GameObject m_goLoadingIndicator;

	//モデルデータ
	private ModelBean m_modelBean;
	private CharacterAnimationPlayer m_modelPlayer;

	private GarbezaUIText m_mapNameText;
	private GarbezaUIText m_mapSizeText;
	private UITexture m_mapTexture;

	//初期化できたか
	private bool m_isCanInitialize;

	private PvPCharaInfoUI[] m_characterUIs = new PvPCharaInfoUI[4];

	//キャラクターの情報
	private string[] m_bundleNames;
	private bool m_isDownloading;

	/// <summary>
	/// Kept so the selection handler can read the chosen opponent back through MultiData.
	/// </summary>
	private MultiSendData m_multiData;

	/// <summary>
	/// クリックコールバックの追加
	/// </summary>
	public System.Action<PvPOpponentSelectScrollParts> ClickCallback { private get; set; }

	public MultiSendData MultiData { get { return m_multiData; } }

	/// <summary>
	/// 初期化が終了しているか
	/// </summary>
	public bool IsStable { get { return !m_isDownloading; } }

	/// <summary>
	/// DragScrollViewのEnableを設定。
	/// m_buttonの子なのでDragしながらButtonを押してしまうのでそれを修正する為に使う
	/// </summary>
	public bool DragScrollViewEnable
	{
		// Reads false when Awake could not find the drag component.
		get { return (m_dragScrollView != null) ? m_dragScrollView.enabled : false; }
		set
		{
			if (m_dragScrollView != null)
				m_dragScrollView.enabled = value;
		}
	}

		
	private GarbezaScreenManager ScreenMgr { get { return Toolbox.Get<GarbezaScreenManager>(); } }
	private AssetBundleManager AssetBundleMgr { get { return Toolbox.Get<AssetBundleManager>(); } }

	private GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }

	private ModelCreator Creator { get { return Toolbox.Get<ModelCreator>(); } }

	#region 初期化とか

	/// <summary>
	/// 生成
	/// </summary>
	public static PvPOpponentSelectScrollParts Create(GameObject parent, string objName = "PvPOpponentSelectScrollParts")
	{
		// Instantiates the entry prefab under parent; a failed load logs and returns null.
		GameObject go = GarbezaUIUtility.CreateGameObject(objName, parent, "2D/Parts/PvP/OpponentSelectAll");

		if (go == null)
		{
			Console.LogError("Miss PvPOpponentSelectScrollParts Create", true);
			return null;
		}

		PvPOpponentSelectScrollParts scrollParts = Utility.SetComponent<PvPOpponentSelectScrollParts>(go);
		return scrollParts;
	}	

	private void Awake()
	{
		// The drag component is read from the button's own object, so DragScrollViewEnable toggles
		// it apart from the button.
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "Button", out m_button) ||
				!Utility.ComponentNullCheck<UIDragScrollView>(m_button.gameObject, out m_dragScrollView))
			return;

		//ユーザー情報を取得
		GameObject userParent = null;
		// Each || chain stops at the first missing child; any failure leaves m_isCanInitialize
		// false, so Initilaize only logs.
		if(!Utility.FindChildNullCheck(m_button.transform, "Root/UserInfoAll",out userParent) ||
				!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(userParent, "UserRankNum", out m_userRankText) ||
				!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(userParent, "UserName", out m_userNameText) ||
				!Utility.FindChildNullCheck(userParent.transform,"ClassAll", out m_goRankIconParent))
			return;

		//キャラクター情報関連を初期化
		GameObject charaParent = null;
		if(!Utility.FindChildNullCheck(m_button.transform, "Root/CharInfoAll", out charaParent) ||
				!Utility.FindChildNullCheck(charaParent.transform, "CharaModelAll/3DPlayer", out m_goModelParent) ||
				!Utility.FindChildNullCheck(charaParent.transform, "CharaModelAll/LoadingSprite", out m_goLoadingIndicator))
			return;

		// Slots are looked up under CharInfoAll as Char1All to Char4All.
		for (int i = 0; i < m_characterUIs.Length; ++i)
		{
			string key = string.Format("Char{0}All",i+1);

			if(!Utility.FindChildAndComponentNullCheck<PvPCharaInfoUI>(charaParent, key, out m_characterUIs[i]))
				return;
		}

		//マップ情報を初期化
		GameObject mapParent = null;
		if(!Utility.FindChildNullCheck(m_button.transform, "Root/MapInfoAll", out mapParent) ||
				!Utility.FindChildAndComponentNullCheck<UITexture>(mapParent, "Texture", out m_mapTexture) ||
				!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(mapParent, "InfomationAll/Name", out m_mapNameText) ||
				!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(mapParent, "InfomationAll/Size", out m_mapSizeText))
			return;

		//ボタンコールバックで対戦相手選択できるようにする
		m_button.ClickCallback = button =>
		{
			// ボタンを押したらタップ無効化する
			ScreenMgr.SetEventReceiver(false);
		};

		// Release re-enables screen events before ClickCallback runs, so input is blocked only
		// while the button is held.
		m_button.FinishCallback =  button =>
		{
			// ボタンを離したらタップ有効化する
			ScreenMgr.SetEventReceiver(true);

			if(ClickCallback != null)
					ClickCallback(this);
		};

		//初期化が完了
		m_isCanInitialize = true;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="multiData">対戦相手のデータ</param>
	public void Initilaize(MultiSendData multiData)
	{
		if(!m_isCanInitialize)
		{
			Console.LogError("Not Initialize", true);
			return;
		}

		if(multiData == null)
		{
			Console.LogError("multiData null", true);
			return;
		}

		// Stored first, so MultiData matches the last data passed in.
		m_multiData = multiData;

		//ユーザーの名前を設定
		m_userNameText.Text = multiData.UserName;
		//ユーザーのランクを設定
		m_userRankText.Text = string.Format("{0}",multiData.UserLevel);

		//クラスランクアイコン初期化
		if (m_rankIcon != null)
			Destroy(m_rankIcon.gameObject);
		// The previous icon is destroyed before a new one is made, so repeated calls keep one
		// icon.
		m_rankIcon = ClassRankIconUI.CreateUI(m_goRankIconParent);
		PvP.BattleRankData rankData = PvP.BattleRankMaster.GetRankData(multiData.ClassRank);
		m_rankIcon.SetCacheIconTex(rankData.TexName);

		//キャラクターの対戦情報を設定する
		int maxCharaNum = Mathf.Min(4, multiData.Characters.Count);
		// Up to four characters are shown and extra slots keep earlier contents; Characters must
		// not be empty, since the model uses Characters[0].
		for (int i = 0; i < maxCharaNum; ++i)
		{
			m_characterUIs[i].Initilaize(multiData.Characters[i]);
		}

		//マップの情報を設定する
		SetMapData(multiData.MapMasterID);

		//モデル生成
		CreateModel(multiData.Characters[0]);
	}

	/// <summary>
	/// Clearing m_isDownloading makes a pending download callback skip model creation and turns
	/// IsStable true; the model body and rank icon are destroyed, while the texts and map texture
	/// stay as they are.
	/// </summary>
	public void Finish()
	{
		//ダウンロード中なら中止する
		if (m_isDownloading)
			m_isDownloading = false;
		//アバターデータがあるなら削除しておく
		if (m_modelBean != null)
		{
			Destroy(m_modelBean.Body);
			m_modelBean = null;
		}
		//ランクアイコン削除
		if (m_rankIcon != null)
		{
			Destroy(m_rankIcon.gameObject); 
			m_rankIcon = null;
		}
	}

	#endregion

	/// <summary>
	/// マップデータを設定する
	/// </summary>
	private void SetMapData(int mapMasterId)
	{
		// An unknown map id leaves the previous map name, size and texture in place.
		PvP.MapData mapData = MapListMaster.GetMapData(mapMasterId);

		if (mapData == null)
			return;

		m_mapNameText.Text = mapData.Name;
		// The size label is a system-text format string with SizeText inserted.
		m_mapSizeText.Text = string.Format(SystemText.GetText("pvp_map_size_0001"),mapData.SizeText);

		string bundleName = MapTextureCacheManager.ConvertMapIdToBundleName(mapData.ModelId);
		// The texture is assigned whenever the loader's callback runs, which may be after this
		// method returns.
		MapTextureCacheManager.LoadMapTexture(bundleName, texture =>
		{
			m_mapTexture.mainTexture = texture;
		});
	}

	/// <summary>
	/// モデルデータ生成
	/// </summary>
	private void CreateModel(MultiCharacterData charaData)
	{
		//ローディング画像を使う
		m_goLoadingIndicator.SetActive(true);

		// Keeps IsStable false until one of the two download callbacks resets it.
		m_isDownloading = true;

		m_bundleNames = Creator
			.GetCharacterBundleNames(
				charaData.HeadModelId,
				charaData.BodyModelId,
				charaData.WeaponModelId,
				LoadAnimType.IdleOnly,
				string.Empty,
				IdleAnimType.None)
			.Keys.ToArray();

		AssetBundleMgr.Download(m_bundleNames,
		bundles =>
		{
			// False when Finish ran while bundles loaded; the model is then not built.
			if (m_isDownloading)
			{
				m_goLoadingIndicator.SetActive(false);

				//モデルを生成
				m_modelBean = Creator.CreateCharacterNonController(
					charaData.HeadModelId,
					charaData.BodyModelId,
					charaData.WeaponModelId,
					IdleAnimType.None);

				GarbezaUIUtility.SetChild(m_modelBean.Body, m_goModelParent);

				m_modelPlayer = new CharacterAnimationPlayer(m_modelBean);
				m_modelPlayer.Play(AnimationType.Idle);
			}

			// Bundles are released after use, and the flags are reset so IsStable turns true.
			AssetBundleMgr.Release(m_bundleNames);
			m_isDownloading = false;
			m_bundleNames = null;
		}, 
		()=>
		{
			// On failure no model is made and the loading indicator stays shown.
			AssetBundleMgr.Release(m_bundleNames);
			m_isDownloading = false;
			m_bundleNames = null;
		},
		".bndl"
		);
	}
}
