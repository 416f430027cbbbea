/*
 * Runs the age selection scene: OnCreate asks the server for the age-selection status, and a
 * successful reply builds ScreenSelectAge, which lets initialization finish. UpdateCharacter,
 * driven by OnStart and then OnUpdate, steps m_loadProcess through downloading and placing a 2D
 * image for each character in AgeCharaList, then downloading, creating and placing their 3D
 * models, then keeping idle and attack animations going. m_memberModels holds these per age and
 * list position, so textures, models and screen locators line up by that index. Confirming an age
 * sends a done request, and a successful reply fades into the tutorial's next scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SceneSelectAge : SceneBase
{
	// 画面名
	private const string ScreenName = "ScreenSelectAge";
	// 生成キャラ最大数。
	private const int CharactersMax = 6;

	// ロードプロセス
	private enum LoadProcess
	{
		/// <summary>
		/// Each Init step starts a download and moves to its Loading step; the download callback
		/// moves on to Placement, and placement moves to the next Init step or to Completed.
		/// </summary>
		InitTexture,
		LoadingTexture,
		PlacementTexture,
		InitModel,
		LoadingModel,
		PlacementModel,
		Completed,
	}

	// 画面管理
	private ScreenSelectAge currentScreen { get; set; }
	// 時代
	public AgeType age { get; private set; }
	// 初期化フラグ
	private bool m_isInitialize;
	// スタート待機
	private bool m_isWaitOnStart;
	// ロードプロセス
	private LoadProcess m_loadProcess;
	// キャラクターモデルセット
	private Dictionary<AgeType, List<ModelSet>> m_memberModels;

	// モデルセット
	private class ModelSet
	{
		// インデックス
		public int index;
		// 所持座標
		public ModelBean modelBean;
		// アニメーション所持者
		public CharacterAnimationPlayer animationPlayer;
		// 2Dキャラクターの画像
		public Texture2D character2d;
	}

	// アセットバンドルマネージャー
	private AssetBundleManager assetBundleManager { get { return Toolbox.Get<AssetBundleManager>(); } }
	// 2Dキャラクターアセット名を取得
	private static string Get2DCharacterId(AgeType a_type, GenderType a_gender)
	{
		// Any age other than the three listed falls through to string.Empty for either gender.
		if (a_gender == GenderType.Male)
		{
			switch (a_type)
			{
				case AgeType.Present: return "story_chara_01_01";
				case AgeType.Past:    return "story_chara_02_01";
				case AgeType.Future:  return "story_chara_03_01";
			}
		}
		else
		{
			switch (a_type)
			{
				case AgeType.Present: return "story_chara_04_01";
				case AgeType.Past:    return "story_chara_05_01";
				case AgeType.Future:  return "story_chara_06_01";
			}
		}
		return string.Empty;
	}

	// 2Dキャラクターアセット名を取得
	private static string Get2DCharacterId(AgeType a_type, string a_modelId)
	{
		// A model id containing "_f_" selects the Male image and any other id selects the Female
		// image.
		return Get2DCharacterId(a_type, a_modelId.Contains("_f_") ?
								GenderType.Male : GenderType.Female);
	}

	// 作成処理
	protected override void OnCreate()
	{
        // The frame rate is raised to 60 while loading; OnStart and OnTerminate set it back to 30.
        Tutorial.progress = Tutorial.Progress.SelectAge;
		m_loadProcess = LoadProcess.InitTexture;
		Application.targetFrameRate = 60;
		Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UserAgeSelectStatus, string.Empty);
	}

	// 初期化処理
	protected override bool OnInitialize()
	{
		// Stays false until a successful UserAgeSelectStatus reply has set up the screen; a failed
		// reply leaves it false.
		return m_isInitialize;
	}

	// 開始処理
	protected override bool OnStart()
	{
		// OnStart drives the load itself and returns false until the textures are placed, that is
		// until m_loadProcess is past PlacementTexture; the model load then continues from
		// OnUpdate.
		if (!m_isWaitOnStart)
		{
			UpdateCharacter();
			m_isWaitOnStart = (m_loadProcess > LoadProcess.PlacementTexture);
			return false;
		}

		Application.targetFrameRate = 30;

		// フェードが終わるまでタッチイベントを停止
		ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);
		ScreenManager.SetEventReceiver(true);
		return true;
	}

	// 更新処理
	protected override void OnUpdate()
	{
		UpdateCharacter();
	}

	// 終了処理
	protected override bool OnTerminate()
	{
		Application.targetFrameRate = 30;
		ScreenManager.ClearScreen();
		return true;
	}

	// 応答した場合の処理
	public void ResponsedCharacterData(bool fSuccess)
	{
		if (fSuccess)
		{
			// currentScreen is assigned in the same callback that lets OnInitialize succeed.
			ScreenManager.SetScreen(ScreenName, null, () =>
			{
				// 初期化
				currentScreen = ScreenManager.CurrentScreen as ScreenSelectAge;
				m_isInitialize = true;
			});
			Sound.PlayBgm("bgm_023");
		}
		else
		{
		}
	}

	// 更新
	public void UpdateCharacter()
	{
		switch (m_loadProcess)
		{
			case LoadProcess.InitTexture: LoadMemberTextures(); break;
			case LoadProcess.LoadingTexture: break;
			case LoadProcess.PlacementTexture: UpdateMemberTexturePosition(); break;
			case LoadProcess.InitModel: LoadMemberModels(); break;
			case LoadProcess.LoadingModel: break;
			case LoadProcess.PlacementModel: UpdateMemberPosition(); break;
			case LoadProcess.Completed: UpdateAnimation(); break;
		}
	}

	// バンドル名生成
	private HashSet<string> MakeBundleList2D()
	{
		// バンドルの重複を省く
		HashSet<string> bundleNames = new HashSet<string>();
		// Characters sharing an age and gender map to one image name, so the set keeps each bundle
		// once; two male Present characters add story_chara_01_01 only once.
		foreach(KeyValuePair<AgeType, List<CharaStatusData>> pair in StaticGameVarbs.AgeCharaList)
		{
			foreach(CharaStatusData data in pair.Value)
			{
				bundleNames.Add(Get2DCharacterId(pair.Key, data.Chara.ModelId));
			}
		}
		return bundleNames;
	}

	// メンバーキャラクターの2D画像読み込み
	private void LoadMemberTextures()
	{
		if (assetBundleManager.IsDownloading) return;

		// The state leaves InitTexture before the download starts, so later UpdateCharacter calls
		// wait instead of starting it again.
		m_loadProcess = LoadProcess.LoadingTexture;

		string[] list = MakeBundleList2D().ToArray();
		assetBundleManager.Download(list, (AssetBundle[] bundle) =>
		{
			// Only the call where DownloadCount reaches DownloadCountMax builds the textures,
			// releases the list and moves to PlacementTexture.
			if (assetBundleManager.DownloadCount < assetBundleManager.DownloadCountMax) return;

			MakeMemberTextures();
			assetBundleManager.Release(list);

			m_loadProcess = LoadProcess.PlacementTexture;
		}, null, ".bndl");
	}

	// メンバーキャラクターの生成
	private void MakeMemberTextures()
	{
		// 時代毎のキャラクターテクスチャを生成
		m_memberModels = new Dictionary<AgeType, List<ModelSet>>();
		foreach(KeyValuePair<AgeType, List<CharaStatusData>> pair in StaticGameVarbs.AgeCharaList)
		{
			// Each character gets a ModelSet even when its image bundle is missing, leaving
			// character2d null; index is its position in the age's list, following AgeCharaList
			// order.
			List<ModelSet> list = new List<ModelSet>();
			m_memberModels.Add(pair.Key, list);

			foreach(CharaStatusData data in pair.Value)
			{
				// モデルセット
				ModelSet set = new ModelSet();
				list.Add(set);

				// テクスチャ生成
				string name = Get2DCharacterId(pair.Key, data.Chara.ModelId);
				AssetBundle texBundle = assetBundleManager.GetBundle(name);
				if (texBundle != null)
				{
					set.character2d = texBundle.LoadAsset(name) as Texture2D;
				}

				// インデックス
				set.index = list.Count - 1;
			}
		}
	}

	// テクスチャをディスプレイへ出現させる
	private void UpdateMemberTexturePosition()
	{
		// キャラクターテクスチャをスクリーンへセットする
		foreach(KeyValuePair<AgeType, List<ModelSet>> pair in m_memberModels)
		{
			foreach(ModelSet set in pair.Value)
			{
				// Textures, null ones included, go to the screen slot for that age and index.
				currentScreen.SetCharacterTexture(pair.Key, set.index, set.character2d);
			}
		}

		// モデル生成
		m_loadProcess = LoadProcess.InitModel;
	}


	// バンドル名生成
	private HashSet<string> MakeBundleList3D()
	{
		// 使用状況に合わせたアセット名を返す。
		HashSet<string> bundleNames = new HashSet<string>();
		foreach(KeyValuePair<AgeType, List<CharaStatusData>> pair in StaticGameVarbs.AgeCharaList)
		{
			foreach (CharaStatusData data in pair.Value)
			{
				// Joins each character's model, costume, weapon and IdleAndAttack animation
				// bundles with its 2D image name in one deduplicated set.
				Dictionary<string, int> tempList =
					modelCreator.GetCharacterBundleNames(data.Chara.ModelId,
					                                     data.Costume.ModelId, data.Weapon.ModelId,
					                                     LoadAnimType.IdleAndAttack);
				bundleNames.UnionWith(tempList.Keys);
				bundleNames.Add(Get2DCharacterId(pair.Key, data.Chara.ModelId));
			}
		}
		return bundleNames;
	}

	// メンバーキャラクターのモデル読み込み
	private void LoadMemberModels()
	{
		if (assetBundleManager.IsDownloading) return;

		// As with the textures, the state moves before Download so the request is made once.
		m_loadProcess = LoadProcess.LoadingModel;

		string[] list = MakeBundleList3D().ToArray();
		assetBundleManager.Download(list, (AssetBundle[] bundle) =>
		{
			if (assetBundleManager.DownloadCount < assetBundleManager.DownloadCountMax) return;

			MakeMemberModels();
			assetBundleManager.Release(list);

			m_loadProcess = LoadProcess.PlacementModel;
		}, null, ".bndl");
	}

	// メンバーキャラクターの生成
	private void MakeMemberModels()
	{
		// 時代毎のキャラクターモデルを生成
		foreach (KeyValuePair<AgeType, List<CharaStatusData>> pair in StaticGameVarbs.AgeCharaList)
		{
			// listIndex walks AgeCharaList in the same order MakeMemberTextures used, so it picks
			// the ModelSet built for the same character.
			int listIndex = 0;
			foreach (CharaStatusData data in pair.Value)
			{
				ModelSet modelSet = GetModelSet(pair.Key, listIndex);
				if (modelSet == null)
				{
				}
				else
				{
					// モデル生成
					ModelBean modelBean =
					modelCreator.CreateCharacterNonController(data.Chara.ModelId,
					                                          data.Costume.ModelId,
					                                          data.Weapon.ModelId);
					// When creation returns null the set keeps a null modelBean and animation
					// player, which the placement and animation steps skip.
					if (modelBean == null)
					{
						++listIndex;
						continue;
					}
					// 最前面に配置
					Utility.SetLayerRecursively(modelBean.Body, "GUI");
					// 当たり判定の除去
					AddBasicComponent(modelBean.Body);
					// モデルセット
					modelSet.modelBean = modelBean;
					modelSet.animationPlayer = new CharacterAnimationPlayer(modelBean);
					// listIndex moves forward for every character, whether or not its model was created.
					++listIndex;
				}
			}
		}
	}

	// 表示用コンポーネント追加
	private static void AddBasicComponent(GameObject a_character)
	{
		// Unity's Destroy takes effect after the current update, so the removed components stay
		// attached until then.
		if (a_character.GetComponent<SinglePlayerInput>() != null)
		{
			Destroy(a_character.GetComponent<SinglePlayerInput>());
		}
		if (a_character.GetComponent<SinglePlayerController>() != null)
		{
			Destroy(a_character.GetComponent<SinglePlayerController>());
		}
		if (a_character.GetComponent<MotionEvent>() == null)
		{
			a_character.AddComponent<MotionEvent>();
		}
	}
	// モデルセットを取得
	private ModelSet GetModelSet(AgeType a_age, int a_index)
	{
		// Returns null for an age with no list or an index past its end; callers treat null as
		// nothing to do.
		if (!m_memberModels.ContainsKey(a_age)) return null;
		if (m_memberModels[a_age].Count <= a_index) return null;
		return m_memberModels[a_age][a_index];
	}
	
	// アニメーション再生
	public void Animation(AgeType a_age, int a_index)
	{
		// Ignored until every model is placed, and an Attack already playing on the body is not
		// restarted.
		if (m_loadProcess != LoadProcess.Completed) return;
		ModelSet modelSet = GetModelSet(a_age, a_index);
		if (modelSet == null || modelSet.animationPlayer == null) return;
		if (modelSet.animationPlayer.IsBodyPlaying(AnimationType.Attack)) return;
		modelSet.animationPlayer.Play(AnimationType.Attack);
	}

	// ディスプレイへ出現させる
	private void UpdateMemberPosition()
	{
		// 座標指定を配置指示から実行する
		foreach (KeyValuePair<AgeType, List<ModelSet>> pair in m_memberModels)
		{
			foreach (ModelSet modelSet in pair.Value)
			{
				// The break ends only this age's loop; its indicator is still hidden and the next
				// age is processed.
				GameObject locater = currentScreen.GetCharacterLocater(pair.Key, modelSet.index);
				if (locater == null)
				{
					// 配置先が無ければ以降の要素も存在しないのでブレイク。
					break;
				}
				else if (modelSet.modelBean != null)
				{
					// 座標設定
					Transform modelTransform = modelSet.modelBean.Body.transform;
					// After parenting, local position, scale and rotation are reset so the model
					// sits at the locator's origin.
					modelTransform.parent = locater.transform;
					modelTransform.localPosition = Vector3.zero;
					modelTransform.localScale = Vector3.one;
					modelTransform.localRotation = Quaternion.identity;
					
					// アニメーション再生
					modelSet.animationPlayer.Play(AnimationType.Idle);
				}
			}
			
			currentScreen.HideIndicator(pair.Key);
		}
		
		// 完了
		m_loadProcess = LoadProcess.Completed;
	}
	
	// アニメーション更新
	private void UpdateAnimation()
	{
		foreach (List<ModelSet> list in m_memberModels.Values)
		{
			foreach (ModelSet modelSet in list)
			{
				// Runs each frame after loading: any model playing neither Idle nor Attack, such
				// as one whose Attack has ended, is put back into Idle.
				if (modelSet.animationPlayer == null)
				{
					continue;
				}
				
				if (modelSet.animationPlayer.IsPlaying(AnimationType.Idle))
				{
					continue;
				}

				if (modelSet.animationPlayer.IsPlaying(AnimationType.Attack))
				{
					continue;
				}

				modelSet.animationPlayer.Play(AnimationType.Idle);
			}
		}
	}

	// 時代をセット
	public void SetAge(AgeType a_age)
	{
		// 時代をセット
		age = a_age;

		// アニメーション再生
		Animation(a_age, 0);
		// With the call above, plays Attack on the first two characters of the chosen age; missing
		// ones and calls before loading completes do nothing.
		Animation(a_age, 1);
		// 表示を更新
		currentScreen.SetAge(a_age);
	}

	// 時代選択時の応答
	public void FinishAgeConfirmButton(AgeType a_age)
	{
		// 時代をセット
		StaticGameVarbs.SelectAgeData = a_age;
		// チュートリアル用に現在選択している時代をセット
		Tutorial.age = a_age;
		
		// 時代完了通知
		SendUserAgeDone();
	}

	// [AGE]時代選択完了の送信
	public void SendUserAgeDone()
	{
		// Input stays off until ResponsedDoneAge turns it back on, whatever the reply.
		ScreenManager.SetEventReceiver(false);
		Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UserAgeDone, string.Empty);
	}

	// [AGE]時代選択完了の応答
	public void ResponsedDoneAge(bool fSuccess)
	{
		// タッチイベントを受け取れるように戻しておく
		ScreenManager.SetEventReceiver(true);

		if (fSuccess)
		{
			Tutorial.progress = Tutorial.Progress.AgeDone;
            // NextChange sets the same progress again before fading.
            NextChange(Tutorial.Progress.AgeDone);
		}
		else
		{
		}
	}

	// 遷移先へ送る
	public void NextChange(Tutorial.Progress a_progress)
	{
	    Tutorial.progress = a_progress;
		// The scene chosen by Tutorial.SceneName from the progress just set is pushed only after
		// the fade completes.
		ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0, 0.3f, 0, 0.3f, true, () =>
		{
		    Toolbox.Get<SceneManager>().PushScene(Tutorial.SceneName());
		});
	}
}
