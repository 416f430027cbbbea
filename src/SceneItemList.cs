/*
 * Shows the item list screen for several list types: equipping, enhancement base, evolution,
 * warehouse sale, material selection and picture book. Creation queues a chain of tasks: download
 * the system sound bank and wait for it, download any item icon bundles still needed while a
 * progress display updates, then hide that display. Initialization reports done only once the task
 * player reads null. Start picks the item set and opens the screen. The public methods post server
 * requests or leave the scene with a fade, and termination sends pending lock changes and releases
 * the sound bank.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SceneItemList : SceneBase
{
	protected enum LoadProcess:int
	{
		SoundInit,
		SoundLoading,
		Init,
		Loading,
		Completed,

	}

	protected LoadIndicatorManager IndicatorManager
	{
		get { return Toolbox.Get<LoadIndicatorManager>(); }
	}

	private const string SoundBankName = "se_sys_home";
	private ScreenItemList screen = null;
	public AssetBundleManager ABManager;
	/// <summary>
	/// Shared load state, written by the sound and icon callbacks and polled by the waiting tasks.
	/// </summary>
	LoadProcess m_LoadProcess;


	TaskPlayer m_TaskPlayer;
	int 		m_progCountNow;
	int 		m_progCountMax;
	bool		m_isNonCacheDownload = false;

	public  Dictionary<ItemType, Dictionary<int, ItemData>> CarryItems { get; set; }

	protected override void OnCreate()
		{
		switch (StaticGameVarbs.ItListType) {
		case ItemListType.SelectBase:
			// Counts a page view for the list type; types not listed in this switch add no count.
			PvCountSetter.SetIncrement( PvCountTypes.EquipEnhancementList );
			break;
		case ItemListType.SelectEvolution:
			PvCountSetter.SetIncrement( PvCountTypes.EquipEvolutionList );
			break;
		case ItemListType.Warehouse:
			PvCountSetter.SetIncrement( PvCountTypes.EquipSale );
			break;
		case ItemListType.PictureBook:
			PvCountSetter.SetIncrement( PvCountTypes.EquipLibrary );
			break;
		}

		ABManager 		= AssetBundleManager;
		m_LoadProcess 	= LoadProcess.SoundInit;
		m_TaskPlayer 	= Utility.SetComponent<TaskPlayer>(gameObject);

		// The frame rate is raised for loading and dropped back to 30 once the screen has opened
		// in OnStart.
		Application.targetFrameRate = 60;

		m_TaskPlayer.AddTask(() => // ロード開始の準備
			{
				m_LoadProcess = LoadProcess.SoundLoading;
				Toolbox.Get<SoundManager>().DownloadBank(SoundBankName, () => {
					m_LoadProcess = LoadProcess.Init;
				});
				return true;
			}
			);

		m_TaskPlayer.AddTask(() => // 無言待ち
			{
				// Reports unfinished until the sound bank callback has moved the state to Init.
				if (m_LoadProcess == LoadProcess.Init)
					return true;
				return false;
			}
			);



		m_TaskPlayer.AddTask(() => // 入手したアイテムアイコンのロード
			{
				m_LoadProcess = LoadProcess.Loading;
				// Bundle names whose icons need no loading are removed first; if none remain, the
				// state jumps straight to Completed and no download display is shown.
				StaticGameVarbs.ItemBundleNameList = IconCacheLoader.RemoveIconLoadBundleNames (StaticGameVarbs.ItemBundleNameList);
				if (StaticGameVarbs.ItemBundleNameList != null && StaticGameVarbs.ItemBundleNameList.Count > 0) {
					Toolbox.Get<LoadIndicatorManager>().SetRun(false, LoadIndicatorManager.Type.Loading);
					Toolbox.Get<LoadIndicatorManager>().DownloadUI.Show(false, () =>
						{
							// Icon loading is ordered only after the download display has
							// appeared, and its completion callback is what ends the progress
							// polling below.
							IconCacheLoader.CreateOrderList(StaticGameVarbs.ItemBundleNameList.Keys.ToArray(), () => {
								m_LoadProcess = LoadProcess.Completed;
							});
						});
				} else {
					m_LoadProcess = LoadProcess.Completed;
				}
				return true;
			}
			);

		m_TaskPlayer.AddTask(() => // Downloadの進捗確認
			{
				// Progress is pushed to the display on each poll, so the bar keeps moving until
				// the state reaches Completed.
				m_progCountNow 	= IconCacheLoader.IsProgress();
				m_progCountMax 	= IconCacheLoader.IsLength();
				Toolbox.Get<LoadIndicatorManager>().DownloadUI.SetProgressPercent((ulong)m_progCountNow, (ulong)m_progCountMax, m_isNonCacheDownload);
				if (m_LoadProcess == LoadProcess.Completed)
					return true;
				return false;
			}
			);

		m_TaskPlayer.AddTask(() => // Download表示を閉じる
			{
				Toolbox.Get<LoadIndicatorManager>().DownloadUI.Hide(null);
				return true;
			}
			);
		
		m_TaskPlayer.PlayTask(true);
		}

	protected override bool OnInitialize()
		{
		// Initialization finishes only when m_TaskPlayer compares equal to null; in Unity a
		// destroyed component does so.
		return (m_TaskPlayer == null) ? true : false;
		}

	protected override bool OnStart()
		{
		// Item data is chosen before the screen is requested, so CarryItems is set when the screen
		// builds.
		SetShowItemData();
		ScreenManager.SetScreen("ScreenItemList", null, () =>
			{
				screen 						= ScreenManager.CurrentScreen as ScreenItemList;
				Application.targetFrameRate = 30;
			});

		return true;
		}

	protected override void OnUpdate()
		{
		}

	protected override bool OnTerminate()
		{
		ScreenManager.ClearScreen();
		// Lock changes are sent to the server only when some are pending.
		if (StaticGameVarbs.LockCarryItems != null && StaticGameVarbs.LockCarryItems.Count > 0) {
			Console.LogWarning ("SceneItemList LockItemUpdate Request.", true);
			Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.ChangeLockItem,string.Empty);
		}

		// Releases the bank downloaded by the first loading task.
		Toolbox.Get<SoundManager>().ReleaseBank(SoundBankName);
		return true;
		}

	private void SetShowItemData()
		{
		// Picture book lists show library items; every other type shows the carried items.
		if (StaticGameVarbs.ItListType != ItemListType.PictureBook) {
			CarryItems = StaticGameVarbs.CarryItems;
		} else {
			CarryItems = StaticGameVarbs.LibraryItems;
		}
		}


	/// <summary>
	/// 装備変更ボタン送信
	/// </summary>
	public void SendEquipChangeButton()
		{
		Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.ChangeEquipItem,string.Empty);
		}

	/// <summary>
	/// 装備変更レスポンス
	/// </summary>
	public void ResponsedEquipChange(bool fSuccess)
		{
		screen.FinishAction(fSuccess);
		}

	/// <summary>
	/// 強化ボタン送信
	/// </summary>
	public void SendEnhancementButton()
		{
		// Screen updates stop before the fade, so the list does not change while leaving.
		screen.m_IsUpdate = false;
		screen.SetEnhancementFixData();
		ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0f, 0.3f, 1f, 0.3f, true, () =>
		{
			screen.SetAnchorActive(false);
			Toolbox.Get<SceneManager>().PopScene();
		}
		);
		}

	/// <summary>
	/// 売却ボタン送信
	/// </summary>
	public void SendSaleButton()
		{
		ScreenManager.SetEventReceiver(false);
		Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.ItemSaleSend,string.Empty);
		}

	/// <summary>
	/// 売却レスポンス
	/// </summary>
	public void ResponsedSale(bool fSuccess)
		{
		ScreenManager.SetEventReceiver(true);
		if (fSuccess) {
			// Sold items are removed from the carried data only on success, before the screen is
			// told the result.
			StaticGameVarbs.SelectItemAndCarryItemRemove();
		}
		screen.FinishSaleAction(fSuccess);
		}

	/// <summary>
	/// シーン切り替える時の処理
	/// </summary>
	public void SceneTerminal()
		{
		screen.DestroyAnchorAll();
		StaticGameVarbs.EquipItemOverSceneName = null;
		StaticGameVarbs.EnhanceEvoClear();
		}

	/// <summary>
	/// もどる
	/// </summary>
	public void BackScene()
		{
		screen.m_IsUpdate = false;
		ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0f, 0.3f, 0f, 0.3f, true, () =>
		{
			// Each branch removes or hides the list anchors before leaving; the equipment-related
			// types return early and so skip the PopScene at the end.
			switch (StaticGameVarbs.ItListType) {
			case ItemListType.Change:
				screen.DestroyAnchorAll();
				break;
			case ItemListType.SelectBase:
			case ItemListType.SelectEvolution:
			case ItemListType.Warehouse:
			case ItemListType.PictureBook:
				screen.DestroyAnchorAll();
				// With no recorded return scene the equipment scene is set directly; otherwise the
				// name is cleared and the previous scene is popped.
				if (string.IsNullOrEmpty(StaticGameVarbs.EquipItemOverSceneName)) {
					SceneManager.SetScene("SceneEquipment");
				} else {
					Console.Log("Back To " + StaticGameVarbs.EquipItemOverSceneName, true);
					StaticGameVarbs.EquipItemOverSceneName = string.Empty;
					SceneManager.PopScene();
				}
				return;
			case ItemListType.SelectMaterial:
				screen.SetAnchorActive(false);
				// With no materials chosen, the enhanced item is rebuilt from the selected item
				// and the simulation and material list are cleared; otherwise the chosen materials
				// are fixed for enhancement.
				if (StaticGameVarbs.SelectMaterialItemList.Count == 0) {
					StaticGameVarbs.EnhancedItem = new ItemData( StaticGameVarbs.SelectItem );
					StaticGameVarbs.EnhancementSimulation = null;
					StaticGameVarbs.SelectMaterialItemList = null;
				} else {
					screen.SetEnhancementFixData();
				}
				break;
			// Unknown types are logged and still reach the PopScene below.
			default:
				Console.LogError("Illigal ItemListType " + StaticGameVarbs.ItListType, true);
				break;
			}

			SceneManager.PopScene();
		});
		}

	}
