/*
 * Fills a panel for one PvP team: user name, level, class-rank icon, up to four character slots
 * and a 3D model of the first character. Awake finds all child parts and sets m_isCanInitialize
 * only if every lookup succeeds. Initilaize releases the previous model through Finish, then
 * builds the player's own model from the cached resources in StaticGameVarbs or downloads asset
 * bundles for another user's model. Finish and the download callback share m_isDownloading, so a
 * model that arrives after Finish is not created.
 */
using UnityEngine;

using System.Linq;

public class PvPOpponentConfirmTeamUI : MonoBehaviour
{
	private GarbezaUIText m_userNameText;
	private GarbezaUIText m_userRankNumText;
	private UISprite m_userRankBaseSprite;
	private GameObject m_goRankIconParent;
	private ClassRankIconUI m_rankIcon;

	private GameObject m_goModelParent;
	private GameObject m_goLoadingIndicator;

	private CharaResourceData m_charaResource;

	private ModelBean m_modelBean;
	private CharacterAnimationPlayer m_modelPlayer;

	//初期化できたか
	private bool m_isCanInitialize;

	/// <summary>
	/// Slots Char1All to Char4All, filled in Awake.
	/// </summary>
	private PvPCharaInfoUI[] m_characterUIs = new PvPCharaInfoUI[4];

	//キャラクターの情報
	private string[] m_bundleNames;
	private bool m_isDownloading;

	private AssetBundleManager AssetBundleMgr { get { return Toolbox.Get<AssetBundleManager>(); } }
	private ModelCreator Creator { get { return Toolbox.Get<ModelCreator>(); } }

	// Use this for initialization
	private void Awake()
	{
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(gameObject, "UserInfoAll/NameAll/Name", out m_userNameText) ||
				!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(gameObject, "UserInfoAll/RankAll/RankNum", out m_userRankNumText) ||
				!Utility.FindChildAndComponentNullCheck<UISprite>(gameObject, "UserInfoAll/RankAll/Base", out m_userRankBaseSprite) ||
				!Utility.FindChildNullCheck(transform, "UserInfoAll/ClassAll", out m_goRankIconParent))
			return;

		if (!Utility.FindChildNullCheck(transform, "CharaModelAll/3DPlayer", out m_goModelParent) ||
				!Utility.FindChildNullCheck(transform, "CharaModelAll/LoadingSprite", out m_goLoadingIndicator))
			return;

		// Any missing slot stops Awake and leaves the panel uninitialized.
		for (int i = 0; i < m_characterUIs.Length; ++i)
		{
			string key = string.Format("Char{0}All", i+1);

			if (!Utility.FindChildAndComponentNullCheck<PvPCharaInfoUI>(gameObject, key, out m_characterUIs[i]))
				return;
		}
		
		m_isCanInitialize = true;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="multiData">自身が対戦しているチームのキャラ</param>
	public void Initilaize(MultiSendData multiData)
	{
		if (!m_isCanInitialize)
		{
			Console.LogError("Not Initialize", true);
			return;
		}

		if (multiData == null)
		{
			Console.LogError("multiData null", true);
			return;
		}

		//ユーザーの名前を設定
		m_userNameText.Text = multiData.UserName;
		//ユーザーのランクを設定
		m_userRankNumText.Text = string.Format("{0}", multiData.UserLevel);

		//クラスランクアイコン初期化
		if (m_rankIcon != null)
			Destroy(m_rankIcon.gameObject);
		// The old icon is destroyed and a new one is made on every call, so repeated
		// initialization keeps a single icon.
		m_rankIcon = ClassRankIconUI.CreateUI(m_goRankIconParent);
		PvP.BattleRankData rankData = PvP.BattleRankMaster.GetRankData(multiData.ClassRank);
		m_rankIcon.SetCacheIconTex(rankData.TexName);
		
		//キャラクターの対戦情報を設定する
		int maxCharaNum = Mathf.Min(4, multiData.Characters.Count);
		// At most four characters are shown; slots beyond Characters.Count keep their earlier
		// contents.
		for (int i = 0; i < maxCharaNum; ++i)
		{
			m_characterUIs[i].Initilaize(multiData.Characters[i]);
		}

		//前回のモデルとキャッシュを解放する
		Finish();

		//触っているのが自分なら生成済みのを使う、相手なら生成する
		if (multiData.UserID == StaticGameVarbs.PlayerUserStatus.UserID)
		{
			SetLoadingIndicatorVisible(false);

			// Characters needs at least one entry, since the model in both branches comes from
			// Characters[0].
			InitializeMyModel(multiData.Characters[0]);
		}
		else
		{
			CreateModel(multiData.Characters[0]);
		}
	}

	/// <summary>
	/// 初期値を設定する
	/// </summary>
	public void SetEmptyParameter()
	{
		if (!m_isCanInitialize)
		{
			Console.LogError("Not Initialize", true);
			return;
		}

		//終了処理
		Finish();

		m_userNameText.Text = string.Empty;
		m_userRankNumText.Text = string.Empty;

		SetLoadingIndicatorVisible(false);

		for (int i = 0; i < m_characterUIs.Length; i++)
		{
			if (m_characterUIs[i] != null)
				m_characterUIs[i].SetEmptyParameter();
		}

		//ランクアイコン削除
		if (m_rankIcon != null)
		{
			Destroy(m_rankIcon.gameObject);
			m_rankIcon = null;
		}
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	public void Finish()
	{
		//キャッシュ用のアバターの情報開放
		if (m_charaResource != null)
		{
			// m_charaResource is set only by InitializeMyModel, so this release applies to the
			// player's own cached model.
			m_charaResource.SceneReleaseResource();
			m_charaResource = null;
		}

		//ダウンロード中なら中止する
		if (m_isDownloading)
			m_isDownloading = false;

		//アバターデータがあるなら削除しておく
		if (m_modelBean != null)
		{
			// With the download flag cleared above, a pending download callback skips building, so
			// no model appears after this call.
			Destroy(m_modelBean.Body);
			m_modelBean = null;
		}
	}

	/// <summary>
	/// ランクの背景画像を回線している自分がどうかで変更する
	/// </summary>
	/// <param name="isMyTteam">自分のチームか？</param>
	public void SetRankBaseSpriteName(bool isMyTteam)
	{
		if (!m_isCanInitialize)
		{
			Console.LogError("Not Initialize", true);
			return;
		}

		// The two sprite names select the own-team and other-team backgrounds.
		m_userRankBaseSprite.spriteName = (isMyTteam) ? "other_017" : "other_0031";
	}

	public void SetLoadingIndicatorVisible(bool isEnable)
	{
		if(m_goLoadingIndicator != null)
			m_goLoadingIndicator.SetActive(isEnable);
	}

	/// <summary>
	/// プレイヤーの生成済みモデルデータ初期化
	/// </summary>
	private void InitializeMyModel(MultiCharacterData charaData)
	{
		// The cached entry must exist and pass WeaponResourceCheck. Otherwise an error is logged,
		// no model is built, and m_charaResource keeps what it was given, which Finish later
		// releases.
		if (StaticGameVarbs.CharacterResourceDict.ContainsKey(charaData.Id))
		{
			m_charaResource = StaticGameVarbs.CharacterResourceDict[charaData.Id];

			if (m_charaResource != null && m_charaResource.WeaponResourceCheck())
			{
				//スワップしながら表示アバター差し替え
				m_charaResource = Creator.CreateCharacterCacheModelNoneAdd2D(
					charaData.Id,
					m_goModelParent.transform,
					charaData.HeadModelId,
					charaData.BodyModelId,
					charaData.WeaponModelId,
					AnimationType.Idle,
					IdleAnimType.None
					);
			}
			else
			{
				Console.LogErrorFormat("Not ModelCache " + charaData.Name);
			}
		}
		else
		{
			Console.LogErrorFormat("StaticGameVarbs.CharacterResourceDict[{0}] not Contains", charaData.Id);
		}
	}

	/// <summary>
	/// モデルデータ生成
	/// </summary>
	private void CreateModel(MultiCharacterData charaData)
	{
		//回転するローディング画像を使う
		SetLoadingIndicatorVisible(true);

		// Set before the download so Finish can stop model creation while bundles load.
		m_isDownloading = true;

		// Only the keys of the map from GetCharacterBundleNames are used, as the names to download
		// and later release.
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
			// False here means Finish ran during the download, so the bundles are released without
			// building a model.
			if(m_isDownloading)
			{
				SetLoadingIndicatorVisible(false);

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

			// Bundles are released whether or not a model was built, and the download state is
			// reset.
			AssetBundleMgr.Release(m_bundleNames);
			m_isDownloading = false;
			m_bundleNames = null;
		},
		() =>
		{
			// On failure the bundles are released and the state is reset; the loading indicator is
			// not hidden here.
			AssetBundleMgr.Release(m_bundleNames);
			m_isDownloading = false;
			m_bundleNames = null;
		},
		".bndl"
		);
	}
}
