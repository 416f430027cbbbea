/*
 * Runs the result scene. OnInitialize is polled as a state machine that loads item icon caches,
 * the system SE bank, the ScreenResult screen and the result asset bundles. Once those bundles are
 * in, it builds hidden item and castle models and hands them to the screen's drop-item and
 * level-up states as cached models. Async callbacks move LoadProcess forward, while LoadProgress
 * records which stage has already been started, so no stage is issued twice. OnStart then plays
 * the BGM keyed by the result's age string, and the public methods handle server replies and leave
 * for stage selection, home or a home update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// リザルトシーンクラス.
/// </summary>
public class SceneResult : SceneBase
{
	#region ローカル定義

	/// <summary>
	/// SE Bank名.
	/// </summary>
	const string SoundBankName = "se_sys_home";

	/// <summary>
	/// ロードプロセスの進行状態.
	/// </summary>
	protected enum ABLoadProcess
	{
		/// <summary> 初期化 </summary>
		Init = 0,
		/// <summary> アイコンリソースロード中 </summary>
		LoadIcon,
		/// <summary> アイコンキャッシュ生成中 </summary>
		LoadIconBundleCache,
		/// <summary> SEロード中 </summary>
		LoadSE,
		/// <summary> SEキャッシュ生成中 </summary>
		LoadSECache,
		/// <summary> スクリーン生成中 </summary>
		CreateScreen,
		/// <summary> リザルトバンドルロード中 </summary>
		LoadBundle,
		/// <summary> ロード完了 </summary>
		Completed,
	}
	#endregion

	#region private変数

	/// <summary>
	/// 非同期でロードしているAssetBundleリスト.
	/// </summary>
	protected string[] NowBundleNames;
	
	/// <summary>
	/// 読み込み完了フラグ.
	/// </summary>
	protected bool fLoadComplete;

	/// <summary>
	/// ロードプロセスフレーム.
	/// </summary>
	ABLoadProcess LoadProcess;
	
	/// <summary>
	/// ロードプロセス現在フレーム.
	/// </summary>
	ABLoadProcess LoadProgress;

	/// <summary>
	/// 画面.
	/// </summary>
	ScreenResult currentScreen;
	#endregion
	
	#region public変数
	/// <summary>
	/// アイテムモデルリスト.
	/// </summary>
	public List<NewItemModel> NewItemModelList;
	#endregion

	#region property
	/// <summary>
	/// アセットバンドルマネージャー.
	/// </summary>
	public AssetBundleManager ABManager
	{
		get;
		set;
	}
	/// <summary>
	/// エフェクトマネージャ.
	/// </summary>
	public EffectManager effectManager { get { return EffectManager.instance; } }
	#endregion

	#region simpleFunction

	/// <summary>
	/// シーン専用初期化関数.
	/// </summary>
	protected override void OnCreate()
	{
		// AssetBundleManager
		ABManager = AssetBundleManager;

		// ロード進行状態
		LoadProcess = ABLoadProcess.LoadIcon;
		// LoadProcess is the stage to run and LoadProgress the stage already started; starting
		// them unequal lets the first OnInitialize call enter the LoadIcon branch.
		LoadProgress = ABLoadProcess.Init;

		fLoadComplete = false;

		// When the drop-item state exists, MakeItemModel adds one entry per newly obtained item,
		// in the same order as ResultsInfo.NewGetItemList.
		NewItemModelList = new List<NewItemModel>();
	}
	#endregion

	/// <summary>
	/// 初期化する.
	/// </summary>
	/// <returns>初期化が完了したかどうかを返す.</returns>
	protected override bool OnInitialize()
	{
		// Called repeatedly until it returns true; each case either starts one asynchronous step
		// or waits for that step's callback to move LoadProcess on.
		switch (LoadProcess)
		{
			// アイコン画像読み込み
		case ABLoadProcess.LoadIcon:
			if( LoadProgress != LoadProcess)
			{
				LoadProcess = ABLoadProcess.LoadIconBundleCache;
				LoadProgress = LoadProcess;
				// Without item bundle names the icon step is skipped and both fields jump to
				// LoadSE, so the next call starts the SE download.
				if (StaticGameVarbs.ItemBundleNameList != null)
				{
					// The completion callback moves only LoadProcess, leaving LoadProgress at
					// LoadIconBundleCache; the LoadSE case runs without comparing the two.
					IconCacheLoader.CreateOrderList(StaticGameVarbs.ItemBundleNameList.Keys.ToArray(), () => LoadProcess = ABLoadProcess.LoadSE);
				}
				else
				{
					LoadProcess = ABLoadProcess.LoadSE;
					LoadProgress = LoadProcess;
				}
			}
			break;

		case ABLoadProcess.LoadIconBundleCache:
			// ここはLoad処理が実行していれば待つ
			break;
			
			// SEロード
		case ABLoadProcess.LoadSE:
			Toolbox.Get<SoundManager>().DownloadBank(SoundBankName, () => LoadProcess = ABLoadProcess.CreateScreen);
			// Moving to LoadSECache right after requesting the bank keeps later calls from
			// requesting it again while it downloads.
			LoadProcess = ABLoadProcess.LoadSECache;
			LoadProgress = LoadProcess;
			break;
			
		// Waits here until the bank download callback sets CreateScreen.
		case ABLoadProcess.LoadSECache:
			break;
			
			// Screen作成
		case ABLoadProcess.CreateScreen:
			// LoadProgress is still LoadSECache on arrival, so the screen is requested once;
			// setting LoadProgress first stops a repeat request on the next call.
			if ( LoadProgress != LoadProcess )
			{
				LoadProgress = LoadProcess;
				ScreenManager.SetScreen("ScreenResult", null, () =>
				{
					// The field is set only here, so OnStart and the model builders depend on this
					// callback having run.
					currentScreen =  ScreenManager.CurrentScreen as ScreenResult;
					LoadProcess = ABLoadProcess.LoadBundle;
					LoadProgress = LoadProcess;
				});
			}
			break;
		// Called on every pass while in LoadBundle; the guard inside ResultAssetBundlesDownload
		// keeps it to one download, and only the keys of the first AsyncResultBundleNames entry
		// are used.
		case ABLoadProcess.LoadBundle:
			ResultAssetBundlesDownload(StaticGameVarbs.AsyncResultBundleNames[0],
				MakeBundleObjects);
			break;
		case ABLoadProcess.Completed:
			// Reached when the download callback increments LoadProcess past LoadBundle;
			// fLoadComplete stays true from then on.
			if( LoadProgress != LoadProcess)
			{
				LoadProgress = LoadProcess;
				fLoadComplete = true;
			}
			break;
		}
		
		return fLoadComplete;
	}

	/// <summary>
	/// 開始する.
	/// </summary>
	/// <returns>開始できたかどうかを返す.</returns>
	protected override bool OnStart()
	{
		currentScreen.AllResourceUpdate();
		ScreenMaskFade.FadeResume(FadeType.NoneSelected, null);
		
		string ageString = AgeString.Instance.GetAgeStringForResult();
		// A null or empty age string ends the start with false before the history parameter or BGM
		// is set.
		if(string.IsNullOrEmpty(ageString))
		{
			Console.LogError("ageString IsNullOrEmpty Error", true);
			return false;
		}
		
		Sound.SetStateParameter("history", ageString);
		Sound.PlayBgm("bgm_020");
		
		return true;
	}

	/// <summary>
	/// 更新する.
	/// </summary>
	protected override void OnUpdate()
	{
	}

	/// <summary>
	/// 終了処理を行う.
	/// </summary>
	/// <returns>バンドルマネージャの終了が完了したかどうかを返す.</returns>
	protected override bool OnTerminate()
	{
		// Clears the result screen, then releases the SE bank downloaded in the LoadSE step under
		// the same SoundBankName; termination returns true unconditionally.
		ScreenManager.ClearScreen();

		// Release SE
		Toolbox.Get<SoundManager>().ReleaseBank(SoundBankName);

		return true;
	}

	/// <summary>
	/// ホーム画面へ戻る.
	/// </summary>
	public override void SceneBackHome()
	{
		SceneManager.SetScene("SceneHome", null);
	}

#region 素材読み込み

	/// <summary>
	/// 結果画面用アセットをすべて読み込む.
	/// </summary>
	/// <param name="AsyncBundleNames">非同期で読み込むバンドル名一覧.</param>
	/// <param name="CreateAction">結果画面用アセットバンドルオブジェクト生成時に行う処理.</param>
	private void ResultAssetBundlesDownload(Dictionary<string, int> AsyncBundleNames, Action CreateAction)
	{
		// Downloads only when nothing is downloading and LoadProcess equals LoadProgress; the
		// callback's increment makes them differ, and once Completed runs the LoadBundle case is
		// no longer reached.
		if (!ABManager.IsDownloading && LoadProcess == LoadProgress)
		{
			// The frame rate is raised to 60 for the download and set back to 30 when the last
			// bundle has been handled.
			Application.targetFrameRate = 60;

			// AssetBundleManager
			ABManager = AssetBundleManager;
			// 現在ロードしているバンドル名をセット
			NowBundleNames = AsyncBundleNames.Keys.ToArray();
		
			// NowBundleNames keeps the requested names so the callback releases the same set; the
			// failure callback does nothing.
			ABManager.Download(NowBundleNames,
				(AssetBundle[] bundle) =>
				{
					// Work happens only on the call where DownloadCount equals DownloadCountMax,
					// so models are built once all requested bundles are counted.
					if (ABManager.DownloadCount == ABManager.DownloadCountMax)
					{
						if (CreateAction != null)
						{
							CreateAction();
						}

						if( LoadProcess >= ABLoadProcess.LoadBundle)
						{
							ABManager.Release(NowBundleNames);
						}

						// From LoadBundle this becomes Completed, which OnInitialize turns into
						// fLoadComplete = true on its next pass.
						++LoadProcess;

						Application.targetFrameRate = 30;
					}
				},
				() => {},
				".bndl");
		}
	}
	
	/// <summary>
	/// バンドルオブジェクトでモデルを作成する.
	/// </summary>
	private void MakeBundleObjects()
	{
		// アイテムモデル→キャッスルモデル作成の順にしないと不具合あり。
		MakeItemModel();
		MakeCastle();
	}
	/// <summary>
	/// アイテムModel作成.
	/// </summary>
	void MakeItemModel()
	{
		// Without a drop-item state on the screen no models are built and NewItemModelList stays
		// empty.
		var evaluationDropItem = currentScreen.GetState<ResultStateEvaluationDropItem>();
		if (evaluationDropItem == null) return;
		
		for (int i = 0, max = StaticGameVarbs.ResultsInfo.NewGetItemList.Count; i < max; ++i)
		{
			ItemType itemType = StaticGameVarbs.ResultsInfo.NewGetItemList[i].Type;
			
			// An entry is added for every item; types other than Weapon and Costume keep all model
			// fields null, so list positions still match NewGetItemList.
			NewItemModel itemModel = new NewItemModel();

			switch (itemType)
			{
			case ItemType.Weapon:
			{
				string modelId = StaticGameVarbs.ResultsInfo.NewGetItemList[i].Weapon.ModelId;
				
				// 武器モデル
				itemModel.WeaponModel = modelCreator.CreateWeapon(modelId);
				// Weapon models are created hidden, handed to the drop-item state's cache and
				// named after their model id.
				itemModel.WeaponModel.SetActive(false);
				evaluationDropItem.AddCacheModel(itemModel.WeaponModel);
				itemModel.WeaponModel.name = modelId;
				
				// 弓のときは矢のモデル
				var weaponType = ModelStaticData.GetWeaponType(modelId);
				// Bows get a second hidden weapon model for the arrow, built from the id
				// GetChangeBowArrowPrefix returns and stored in SubWeaponModel.
				if (weaponType == WeaponType.Bow)
				{
					modelId = ModelStaticData.GetChangeBowArrowPrefix(modelId);
					itemModel.SubWeaponModel = modelCreator.CreateWeapon(modelId);
					itemModel.SubWeaponModel.SetActive(false);
					evaluationDropItem.AddCacheModel(itemModel.SubWeaponModel);
					itemModel.SubWeaponModel.name = modelId;
				}

				// ユニットモデル
				string unitModelId = StaticGameVarbs.ResultsInfo.NewGetItemList[i].Unit.ModelId;
				var unitSize = ModelStaticData.GetUnitSize(unitModelId);

				// Unlike the weapon models, the unit model is not deactivated here; it gets a
				// size-specific animation player started in Idle before being cached.
				itemModel.UnitModel = modelCreator.CreateUnitNonController(BattleSide.Player, unitModelId, false);
				itemModel.UnitModel.name = unitModelId;
				// Only LAEGE units get a ParticleSortingLayer set to the FrontGUI order-in-layer
				// name.
				if (unitSize == UnitData.SIZE.LAEGE)
				{
					var particleCtl = Utility.SetComponent<ParticleSortingLayer>(itemModel.UnitModel);
					particleCtl.SetOrderInLayerName("FrontGUI");
				}
				itemModel.UnitAnim = new UnitAnimationPlayer(itemModel.UnitModel, unitSize, unitModelId);
				itemModel.UnitAnim.Play(AnimationType.Idle);
				evaluationDropItem.AddCacheModel(itemModel.UnitModel);
			}
				break;
			case ItemType.Costume:
			{
				string modelId = StaticGameVarbs.ResultsInfo.NewGetItemList[i].Costume.ModelId;

				// キャラモデル
				GenderType gender = ModelStaticData.GetGenderType(modelId);
				// The character is built for the player's age with the costume's gender and given
				// Ex idle animations; only its body object goes into the cache.
				itemModel.CharaModel = modelCreator.CreateCharacterNonController(modelCreator.GetCharaIdOfMyAge(gender), modelId, string.Empty, IdleAnimType.None);
				itemModel.CharaAnim = new CharacterAnimationPlayer(itemModel.CharaModel);
				// The gender for the animations is read again from the created head's name rather
				// than reused from the costume id.
				var charaGender = ModelStaticData.GetGenderType(itemModel.CharaModel.Head.name);
				modelCreator.AddCharaAnimtion(itemModel.CharaModel.Head, itemModel.CharaModel.Body, charaGender,
				                              WeaponType.None, string.Empty, IdleAnimType.Ex);
				itemModel.CharaAnim.Play(AnimationType.ExIdle);
				evaluationDropItem.AddCacheModel(itemModel.CharaModel.Body);
			}
				break;
			}
			
			NewItemModelList.Add(itemModel);
		}
	}
	/// <summary>
	/// 城モデル作成.
	/// </summary>
	void MakeCastle()
	{
		// Nothing is built when the screen has no level-up state.
		var levelUp = currentScreen.GetState<ResultStateLevelUp>();
		if (levelUp == null) return;

		string castleModelId = StaticGameVarbs.ResultsInfo.Castle.ModelId;
		int castleVar = StaticGameVarbs.ResultsInfo.Castle.BaseVar;
		{
			// キャッスルモデル
			var castleModel = modelCreator.CreateCastleModel(BattleSide.Player, CastleManager.Status.None, castleModelId, castleVar);
			castleModel.transform.rotation = Quaternion.identity;
			
			// Every child Animation that has a move clip starts it before the model is hidden;
			// components without that clip are skipped.
			foreach (var anim in castleModel.GetComponentsInChildren<Animation>())
			{
				if (anim["move"] == null) continue;
				
				anim.Play("move");
			}
			castleModel.SetActive(false);
			levelUp.AddCacheModel(castleModel);

			effectManager.AddEffect("eff_1106_0_l", 1);
		}
		
		string castleNewModelId = StaticGameVarbs.ResultsInfo.Castle.NewModelId;
		int castleNewVar = StaticGameVarbs.ResultsInfo.Castle.NewVar;
		// A second, hidden castle is built only when NewModelId differs from string.Empty; the New
		// prefix keeps its name apart from the current castle's in the shared level-up cache.
		if (castleNewModelId != string.Empty)
		{
			// キャッスル進化用のモデル
			var castleModel = modelCreator.CreateCastleModel(BattleSide.Player, CastleManager.Status.None, castleNewModelId, castleNewVar);
			castleModel.transform.rotation = Quaternion.identity;
			
			castleModel.SetActive(false);
			
			castleModel.name = "New" + castleNewModelId;
			levelUp.AddCacheModel(castleModel);
		}
	}
#endregion

/// <summary>
/// ステージ情報を更新.
/// </summary>
public void UpdateStageSelect()
{
	// In the tutorial or viewer the server request is skipped and the result screen moves straight
	// to its next state.
	if (Tutorial.isInProgress || Tutorial.isViewer)
	{
		ResultEndResponsed(true);
	}
	else
	{
		// A missing stage selection is replaced with an empty StageQuestData so the writes below
		// have a target.
		if (StaticGameVarbs.SelectStageData == null)
		{
			StaticGameVarbs.SelectStageData = new StageQuestData();
		}
		
		// MULTIの場合ここで更新しない
		if (StaticGameVarbs.IsMultiCoopGest())
		{
		}
		else if (!StaticGameVarbs.SelectStageData.fEvent)
		{
			// For a non-event stage when IsMultiCoopGest is false, the cleared age, stage,
			// difficulty and play type become the current selection.
			StaticGameVarbs.SelectStageData.Age = StaticGameVarbs.ResultsInfo.ClearInfo.Age;
			StaticGameVarbs.SelectStageData.StageId = StaticGameVarbs.ResultsInfo.ClearInfo.StageId;
			StaticGameVarbs.SelectStageData.Difficulty = StaticGameVarbs.ResultsInfo.ClearInfo.Difficulty;
			StaticGameVarbs.NowPlayType = StaticGameVarbs.ResultsInfo.ClearInfo.PlayType;
		}
		
		{
			// Sent in every non-tutorial case, including multi co-op and event stages whose
			// selection was left unchanged.
			Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.StageListWithUD, "");
		}
	}
}
	/// <summary>
	/// サーバーの応答.結果画面終了.
	/// </summary>
	public void ResultEndResponsed(bool fSuccess)
	{
		// Success advances the current ScreenResult to its next state; failure only turns the
		// screen manager's event receiver back on.
		if (fSuccess)
		{
			// This local reads ScreenManager.CurrentScreen afresh instead of using the field of
			// the same name.
			var currentScreen = ScreenManager.CurrentScreen as ScreenResult;
			currentScreen.StateNext();
		}
		else
		{
			ScreenManager.SetEventReceiver(true);
		}
	}
	/// <summary>
	/// シーン切り替え.
	/// </summary>
	public void SceneChange()
	{
		// The fade starts only after the BGM stop callback, and the branch below runs only after
		// the fade completes.
		Toolbox.Get<SoundManager>().StopBgmEvent(() =>
				ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0, 0.3f, 0.7f, 0.3f, true, () =>
				{
			// マルチCO-OPの場合はホームへ戻る
			if (StaticGameVarbs.IsMultiCoopGest())
			{
				// 念の為、クリア判定で解放する
				int index = StageMaster.GetStageIndex(   StaticGameVarbs.ResultsInfo.ClearInfo.Age,
				                                      	 StaticGameVarbs.ResultsInfo.ClearInfo.StageId );
				// Unveiling the stage and resetting its QuestListAfterOrder entry both read
				// ClearInfo, so they must run before it is set to null.
				StageMaster.UnveilStageWithSave( StaticGameVarbs.ResultsInfo.ClearInfo.Age,
				                                 index );

				// クエスト完了リストを進行中へ戻すため登録を削除
				StaticGameVarbs.QuestListAfterOrder[StaticGameVarbs.ResultsInfo.ClearInfo.StageId] = 0;

				// ホーム遷移したいのでマルチCO-OPの結果情報は削除
				StaticGameVarbs.ResultsInfo.ClearInfo = null;
				// Multi co-op leaves through the home update request rather than a direct scene
				// change.
				Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UpdateHome, "");
			}
			else
			{
				//PUSH通知による復帰	
				if(StaticGameVarbs.CheckLoginBonusDate())
				{
					// When CheckLoginBonusDate is true the home update is requested instead of
					// opening stage selection.
					Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.UpdateHome, "");
				}
				else
				{
					//四次元管・タイプ選択へ遷移
					SceneManager.SetScene("SceneSelectStage", null);
				}
			}
		}));
	}
}
