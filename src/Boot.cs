/*
 * Runs app startup as a coroutine: it loads the persistent _System scene if it is absent, then
 * waits frame by frame until the needed managers register in the Toolbox. Next it creates any
 * missing tap effect, purchase and warehouse windows, and then fades, continuing in FadeOutFinish.
 * FadeOutFinish sets up screen-wide objects, starts InitAssetBundleIndex and finally destroys the
 * Boot object. The index setup carries on through nested callbacks: bundle index, sound
 * initialisation, a common sound bank and server start-up, and then the warning scene.
 */
using System;
using UnityEngine;
using System.Collections;

public class Boot : MonoBehaviour
{
	IEnumerator Start()
	{
		//ログのイネーブル設定
		Console.LogEnable = false;
		
		PlayerPreference.LoadPrefs();
		
		//システム用シーンはマスターシーンで既に非同期で常駐している
		GameObject goSystem = GameObject.Find("_System");
		// The scene is loaded only when no "_System" object exists, so coming back here does not
		// add a second copy.
		if (goSystem == null)
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene("_System", UnityEngine.SceneManagement.LoadSceneMode.Additive);
		}
		
		//システム管理系の初期化が終わるまで待つ
		while(Toolbox.IsExist<SystemInitializer>() == false)
		{
			yield return null;
		}
		
		Console.Log("_System initialize done.", true);
		
		GarbezaUIScaler.Stable();
		
		
		// The created prefab is expected to register TapEffectManager, so the loop waits until it
		// appears before its isValid flag is set.
		if(Toolbox.IsExist<TapEffectManager>() == false)
		{
			GameObject goTapEffect = GarbezaUIUtility.CreateGameObject("AnchorTapEffectManager",Toolbox.Get<GarbezaScreenManager>().GetPanel(GarbezaScreenManager.Layer.SystemGUI),"2D/Parts/AnchorTapEffectManager");
			Toolbox.Get<GarbezaScreenManager>().AddObject(GarbezaScreenManager.Layer.SystemGUI,goTapEffect,false);

			while(Toolbox.IsExist<TapEffectManager>() == false)
			{
				yield return null;
			}
		}

		//起動時は一回いらない
		Toolbox.Get<TapEffectManager>().isValid = false;
		
		//ルビー購入画面生成処理が終わるまで待つ
		while(Toolbox.IsExist<RubyPurchaseManager>() == false)
		{
			yield return null;
		}

		// Each window is created only if missing, so a repeated boot does not duplicate them.
		if (Toolbox.Get<RubyPurchaseManager>().ExistsRubyFrontWindow() == false)
		{
			Toolbox.Get<RubyPurchaseManager>().MakeRubyFrontWindow();
		}

		if (Toolbox.Get<RubyPurchaseManager>().ExistsRubyTopWindow() == false)
		{
			Toolbox.Get<RubyPurchaseManager>().MakeRubyTopWindow();
		}
		
		//倉庫拡張画面生成処理が終わるまで待つ
		while(Toolbox.IsExist<WarehouseExtensionManager>() == false)
		{
			yield return null;
		}
		
		if (Toolbox.Get<WarehouseExtensionManager>().ExistsWarehouseFrontWindow() == false)
		{
			Toolbox.Get<WarehouseExtensionManager>().MakeWarehouseFrontWindow();
		}
		
		if (Toolbox.Get<WarehouseExtensionManager>().ExistsWarehouseTopWindow() == false)
		{
			Toolbox.Get<WarehouseExtensionManager>().MakeWarehouseTopWindow();
		}

		// FadeOutFinish is passed as the completion callback, so the rest of startup runs only
		// once the fade ends.
		ScreenMaskFade.Run(FadeType.LeftWave,Color.black,0f,0.3f,1f,0.3f,true,FadeOutFinish,true);
	}

	/// <summary>
	/// フェードアウト終了処理
	/// </summary>
	void FadeOutFinish()
	{
		//再度タップエフェクトを有効にする
		Toolbox.Get<TapEffectManager>().isValid = true;
		
		PlayerPreference.SavePrefs();
		
		//スリープ時間を変更
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		//インデックス初期化
		InitAssetBundleIndex();
		
		//縦帯生成
		GameObject goVertical = Toolbox.Get<GarbezaScreenManager>().GetGameObject(GarbezaScreenManager.Layer.SystemGUI, "VerticalBand");
		// Reuses an existing VerticalBand in the SystemGUI layer, otherwise creates one; in both
		// cases it is added to that layer.
		if(goVertical == null)
		{
			goVertical = GarbezaUIUtility.CreateGameObject("VerticalBand",Toolbox.Get<GarbezaScreenManager>().GetPanel(GarbezaScreenManager.Layer.SystemGUI),"2D/Parts/Common/VerticalBand");
		}
		Toolbox.Get<GarbezaScreenManager>().AddObject(GarbezaScreenManager.Layer.SystemGUI,goVertical,false);
		
		//エフェクトマネージャー生成
		if(Toolbox.IsExist<EffectManager>() == false)
		{
			// A new EffectManager is loaded from Resources and instantiated; an existing one is
			// only reinitialised for the GUI layer.
			EffectManager prefabEffectManager = (EffectManager)Resources.Load<EffectManager>("Scene/EffectManager");
			EffectManager retEffectManager = (EffectManager)GameObject.Instantiate(prefabEffectManager);
			retEffectManager.gameObject.name = "EffectManager";
			retEffectManager.InitEffect(GarbezaScreenManager.Layer.GUI);
			
			//シーンが最終的にロードされた際にEffectManagerを削除しないようにしているので、ここも同じように
			if (GameObject.Find("_System") != null)
			{
				retEffectManager.transform.parent = GameObject.Find("_System").transform;
			}
		}
		else
		{
			EffectManager.instance.InitEffect(GarbezaScreenManager.Layer.GUI);
		}
		
		// Only desktop players get a fixed windowed resolution taken from the UI base size.
		if(Application.platform == RuntimePlatform.WindowsPlayer
		   || Application.platform == RuntimePlatform.OSXPlayer)
		{
			Screen.SetResolution((int)GarbezaUIResolution.BaseSize.x,(int)GarbezaUIResolution.BaseSize.y,false);
		}

		Destroy(gameObject);
	}
	
	/// <summary>
	/// バンドルインデックス初期化処理
	/// </summary>
	void InitAssetBundleIndex()
	{
		//インデックスファイルに記載されているファイルが100を超す可能性があるので、一旦60に上げておく
		Application.targetFrameRate = 60;
		// The 60 frame rate and the loading indicator last until the common sound bank has loaded
		// or the index fails; both paths restore 30 and hide the indicator.
		Toolbox.Get<LoadIndicatorManager>().SetRun(true,LoadIndicatorManager.Type.Loading);
		
		//Indexの初期化
		Toolbox.Get<AssetBundleManager>().InitializeIndex(
			//成功
			() =>
			{
				//音ロードマネージャー起動
				Toolbox.Get<SoundManager>().Initialize(
					()=>
					{
						Toolbox.Get<SoundManager>().DownloadBank(
							"se_sys_common",
							()=>
							{
								Toolbox.Get<SoundManager>().SetCurrentVolume();
								Application.targetFrameRate = 30;
								Toolbox.Get<LoadIndicatorManager>().SetRun(false,LoadIndicatorManager.Type.Loading);
								//オプションデータダウンロード
								Toolbox.Get<ServerConnectManager>().AppStartUp(
									//成功
									() =>
									{
										Toolbox.Get<TapjoyManager>().Connect();
										
										Toolbox.Get<SceneManager>().SetScene(new SceneManager.SceneParameter("SceneWarning"));
									}
								);
							}
						);
					}
				);

			}
			//失敗
			,(errorText) =>
			{
				Console.LogError("Toolbox.Get<AssetBundleManager>().InitializeIndex: Error = " + errorText, true);
				Application.targetFrameRate = 30;
				Toolbox.Get<LoadIndicatorManager>().SetRun(false,LoadIndicatorManager.Type.Loading);
				//リセットを促すメッセージ
				string title =Toolbox.Get<GarbezaSystemText>().GetText("txt_error_02");
				string[] buttonLabels = { Toolbox.Get<GarbezaSystemText>().GetText("txt_sys_0019") };
				// The only button reruns InitAssetBundleIndex, which restarts the whole chain from
				// the index request with the 60 frame rate and the indicator.
				Action[] buttonActions = { InitAssetBundleIndex}; 		

				Toolbox.Get<MessageBoxManager>().SetActive(title,errorText,22,buttonLabels,buttonActions,true,null, MessageBoxManager.MsBtnActionType.Always);
			}
		);
		
	}
}
