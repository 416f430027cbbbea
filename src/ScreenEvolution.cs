/*
 * Builds the evolution screen for StaticGameVarbs.SelectItem. At creation it finds the item and
 * material list UIs, computes the evolved item data, wires the home, back and evolve buttons, and
 * draws both lists. The evolve button is enabled only when the item is at max level and every
 * required material is carried in enough quantity. Pressing it blocks input and posts an evolve
 * request, and FinishConnectEvolution is the return path that fades to the production screen on
 * success or restores input on failure.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 進化画面
/// </summary>
public class ScreenEvolution : GarbezaScreenBase
{

	private EvolutionItemListUI m_itemListUI;
	private EvolutionMaterialListUI m_materialListUI;

	private GameObject m_goScaler;

	private CommonHomeUI m_toHomeButton;
	private GarbezaUIButton m_backButton;
	private GarbezaUIButton m_evolutionButton;
	private GarbezaUIText m_levelShortageText;

	protected override void OnCreate()
	{
		GameObject gui = ScreenManager.GetPanel(GarbezaScreenManager.Layer.GUI);
		// Any failed lookup here returns early and skips every initialization step below.
		if (!Utility.FindChildNullCheck(gui.transform, "AnchorEvolution/" + GameConst.FILE_DEF_PATH, out m_goScaler))
		{
			return;
		}

		if (!Utility.FindChildAndComponentNullCheck<EvolutionItemListUI>(m_goScaler, "ItemList", out m_itemListUI))
		{
			return;
		}
		if (!Utility.FindChildAndComponentNullCheck<EvolutionMaterialListUI>(m_goScaler, "MaterialList", out m_materialListUI))
		{
			return;
		}

		// InitializeData runs before the UI steps so that EvolutionItem is set before the buttons
		// and lists are built.
		InitializeData();
		InitializeCommon();
		InitializeItemList();
		InitializeMaterialList();
	}

	protected override bool OnInitialize()
	{
		// Keeps initialization from completing until the item list reports stable, then resumes
		// the fade.
		if (!m_itemListUI.IsStable)
		{
			return false;
		}

		ScreenMaskFade.FadeResume();

		return true;
	}

	protected override bool OnStart()
	{
		if (ScreenMaskFade.IsFading())
		{
			return false;
		}

		return true;
	}

	protected override void OnUpdate()
	{

	}

	protected override bool OnStop()
	{
		return true;
	}

	protected override bool OnTerminate()
	{
		return true;
	}

	/// <summary>
	/// 進化完了通信完了時
	/// </summary>
	public void FinishConnectEvolution(bool isConnectSuccess)
	{
		if (isConnectSuccess)
		{
			ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
			{
				Toolbox.Get<GarbezaScreenManager>().SetScreen("ScreenEvolutionProduction", () =>
				{

				}, null);
			});
		}
		// 失敗したら
		else
		{
			// ConnectEvolution disabled input before posting, so a failed request turns it back on
			// for the user to retry.
			ScreenManager.SetEventReceiver(true);
		}
	}

	/// <summary>
	/// データ初期化
	/// </summary>
	private void InitializeData()
	{
		StaticGameVarbs.DetailToEvoEnhancedItemData();

		var itemType = StaticGameVarbs.SelectItem.Type;
		var evoTargetId = StaticGameVarbs.SelectItem.EvoTargetId;
		// A missing evolution target id, or a rarity above the evolution limit, leaves
		// EvolutionItem null. Otherwise it becomes a new ItemData built from the selected item,
		// with its weapon or costume replaced by the target's master data and the selected grade
		// kept. An unknown type logs and returns before the grade is applied.
		if (evoTargetId <= 0 || EvoMaterialsMaster.EvoLimitRarity < StaticGameVarbs.SelectItem.Rarity)
		{
			StaticGameVarbs.EvolutionItem = null;
			return;
		}

		// データ設定
		StaticGameVarbs.EvolutionItem = new ItemData(StaticGameVarbs.SelectItem);

		switch (itemType)
		{
			case ItemType.Weapon:
				StaticGameVarbs.EvolutionItem.Weapon = WeaponMaster.GetWeaponData(evoTargetId.ToString());
				break;
			case ItemType.Costume:
				StaticGameVarbs.EvolutionItem.Costume = CostumeMaster.GetCostumeData(evoTargetId.ToString());
				break;
			default:
				Console.LogError("Illegal ItemType = " + itemType);
				return;
		}

		// 読み込んだ等級を進化データに適用する
		StaticGameVarbs.EvolutionItem.Grade = StaticGameVarbs.SelectItem.Grade;
	}

	/// <summary>
	/// 共通UI初期化
	/// </summary>
	private void InitializeCommon()
	{
		GameObject common;
		if (!Utility.FindChildNullCheck(m_goScaler.transform, "Common", out common))
		{
			return;
		}

		if (!Utility.FindChildAndComponentNullCheck<CommonHomeUI>(common, "ScreenTitleAll/TitleAll/GlobalMenuButtonAll", out m_toHomeButton))
		{
			return;
		}

		// Going home removes the item list anchors from both GUI layers and clears the enhance and
		// evolve selection state.
		m_toHomeButton.FinishCallback = () =>
		{
			ScreenManager.RemoveObjectDestroy(GarbezaScreenManager.Layer.GUI, GameConst.ANCHOR_ITEMLIST);
			ScreenManager.RemoveObjectDestroy(GarbezaScreenManager.Layer.FrontGUI, GameConst.ANCHOR_ITEMLIST_FRONT);
			StaticGameVarbs.EnhanceEvoClear();
			StaticGameVarbs.IsCharaDetailTransition = false;
		};

		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(common, "ScreenTitleAll/BackButtonAll/BackButton", out m_backButton))
		{
			return;
		}

		// Back returns to the previous scene in evolution-select list mode with no selection. The
		// item bundle name list is dropped only when IsCharaDetailTransition is set.
		m_backButton.FinishCallback = (targetButton) =>
		{
			ScreenMaskFade.DefaultRun(FadeType.LeftWave, () =>
			{
				StaticGameVarbs.ItListType = ItemListType.SelectEvolution;
				StaticGameVarbs.SelectItem = null;

				if (StaticGameVarbs.IsCharaDetailTransition)
				{
					StaticGameVarbs.ItemBundleNameList = null;
				}

				Toolbox.Get<SceneManager>().PopScene();
			});
		};
		Utility.DisableMultipleInput(m_backButton);

		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(common, "EvolutionButton", out m_evolutionButton))
			return;

		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_evolutionButton.gameObject, "Text", out m_levelShortageText))
			return;

		if (IsEvolutionPossible())
		{
			m_levelShortageText.gameObject.SetActive(false);
			m_evolutionButton.SetEnable(true);
			m_evolutionButton.ClickCallback = (targetButton) =>
			{
				ScreenManager.SetEventReceiver(false);
			};
			m_evolutionButton.FinishCallback = (targetButton) =>
			{
				// ポップアップを表示し通信
				ConnectEvolution();
			};
		}
		else
		{
			m_evolutionButton.SetEnable(false);

			ItemData selectData = StaticGameVarbs.SelectItem;
			// The level-shortage text shows only when the level is below max. At max level, a
			// missing material or evolution id disables the button without it.
			if ( selectData.Level < selectData.MaxLevel )
				m_levelShortageText.gameObject.SetActive(true);
			else
				m_levelShortageText.gameObject.SetActive(false);

		}
	}

	/// <summary>
	/// 選択中の武器一覧初期化
	/// </summary>
	private void InitializeItemList()
	{
		if (m_itemListUI == null)
		{
			Console.LogError("Not GetComponent EvolutionItemListUI");
			return;
		}

		// データ加工して描画
		m_itemListUI.Initialize();
	}

	/// <summary>
	/// 所持素材一覧初期化
	/// </summary>
	private void InitializeMaterialList()
	{
		if (m_materialListUI == null)
		{
			Console.LogError("Not GetComponent EvolutionMaterialListUI");
			return;
		}

		// データ加工して描画
		m_materialListUI.Initialize();
	}

	/// <summary>
	/// 進化完了に必要な通信開始
	/// </summary>
	private void ConnectEvolution()
	{
		ScreenManager.SetEventReceiver(false);

		// 進化送信処理を行う
		Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.EvoSend, string.Empty);
	}

	/// <summary>
	/// 進化が可能かどうかを設定する
	/// </summary>
	private bool IsEvolutionPossible()
	{
		ItemData itemdata = StaticGameVarbs.SelectItem;
		//最大まで強化されてなかったら進化不可能
		if (itemdata.Level < itemdata.MaxLevel)
		{
			return false;
		}

		// アイテム・素材一覧を取得できてなかったら進化不可能 (普通は途中でエラー吐くけど、念の為)
		if (StaticGameVarbs.CarryEvoMaterialItems == null)
		{
			return false;
		}

		// 左一覧から対象伸化情報を取得
		Dictionary<string, int> evochain = null;
		switch (itemdata.Type)
		{
			case ItemType.Weapon:
				if (itemdata.Weapon.EvolutionId == 0)
				{
					return false;
				}
				evochain = itemdata.Weapon.EvoCondition;
				break;
			case ItemType.Costume:
				if (itemdata.Costume.EvolutionId == 0)
				{
					return false;
				}
				evochain = itemdata.Costume.EvoCondition;
				break;
			default:
				Console.LogError("Illegal type SelectItemData.Type");
				return false;
		}

		// 進化に必要な育成素材リスト
		foreach (string key in evochain.Keys)
		{
			int num = 0;
			// 対象素材のデータ取得できてるか
			if (int.TryParse(key.ToString(), out num))
			{
				// 取得
				EvoMaterialData sampleEvoMaterialData;
				if (StaticGameVarbs.CarryEvoMaterialItems.TryGetValue(num, out sampleEvoMaterialData))
				{
					//素数足りない
					if (evochain[key] > sampleEvoMaterialData.CarryNum)
					{
						return false;
					}
				}
				// 所持素材になかったら進化不可能
				else
				{
					return false;
				}
			}
			// おかしかったら進化不可
			else
			{
				Console.LogError("Illegal key = " + key);
				return false;
			}
		}

		return true;
	}

	public void ForceEvolution()
	{
	}
}
