using UnityEngine;
using System;
using System.Collections.Generic;
#if UNITY_EDITOR
#endif

/// <summary>
/// 進化アイテム変換画面
/// </summary>
public class ScreenEvolutionItem : GarbezaScreenBase
{
	private EvolutionItemConversionCheckWindowUI m_checkWindowUI;
	private GarbezaUIButton m_backButton;
	private CommonHomeUI m_homeButton;

	private Dictionary<int, EvolutionMaterialItemUI> m_evolutionItemUIDictionary = new Dictionary<int, EvolutionMaterialItemUI>();
	private Dictionary<int, UISprite> m_arrowUIDictionary = new Dictionary<int, UISprite>();

	private static readonly Color32 UpConversionArrowColor = new Color32(255, 180, 0, 255);
	private static readonly Color32 NotUpConversionArrowColor = new Color32(70, 68, 54, 255);

	/// <summary>
	/// OnCreate()
	/// </summary>
	protected override void OnCreate()
	{
	}

	/// <summary>
	/// OnInitialize()
	/// </summary>
	protected override bool OnInitialize()
	{
		InitializeCommon();
		InitializeEvolutionMaterialItems();
		return true;
	}

	/// <summary>
	/// OnStart()
	/// </summary>
	protected override bool OnStart()
	{
		return true;
	}

	/// <summary>
	/// OnUpdate()
	/// </summary>
	protected override void OnUpdate()
	{
	}

	/// <summary>
	/// OnStop()
	/// </summary>
	protected override bool OnStop()
	{
		return true;
	}

	/// <summary>
	/// OnTerminate()
	/// </summary>
	protected override bool OnTerminate()
	{
		return true;
	}

	private GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }
	private MessageBoxManager MessageBox { get { return Toolbox.Get<MessageBoxManager>(); } }

	/// <summary>
	/// 変換完了
	/// </summary>
	/// <param name="isSuccess"></param>
	public void FinishConversion(bool isSuccess)
	{
		if (isSuccess)
		{
			MessageBoxManager.MsgData data = new MessageBoxManager.MsgData();
			data.TitleText = SystemText.GetText("txt_evolution_item_0005");
			data.Text = SystemText.GetText("txt_evolution_item_0006");
			data.Text += string.Format(SystemText.GetText("txt_evolution_item_0007"), m_checkWindowUI.AfterItem.Name, m_checkWindowUI.NumOfConversion);
			data.BtnActs = new MessageBoxManager.BtnActData[1];
			data.BtnActs[0] = new MessageBoxManager.BtnActData();
			data.BtnActs[0].BtnName = SystemText.GetText("txt_sys_0001");

			MessageBox.SetActive(data, true, () =>
			{
			});

			DisplayUpdateEvolutionItemUIs();
		}
		else
		{
			Console.LogError("Failed Conversion", true);
		}
	}

	/// <summary>
	/// 共通UIの初期化
	/// </summary>
	private void InitializeCommon()
	{
		//前面生成UI
		GameObject front = ScreenManager.GetPanel(GarbezaScreenManager.Layer.FrontGUI);

		if (front == null)
		{
			Console.LogError("The path has been changed", true);
			return;
		}

		GameObject commonUI = null;
		if (!Utility.FindChildNullCheck(front.transform, "AnchorEvolutionItemFront/" + GameConst.FILE_DEF_PATH, out commonUI))
		{
			Console.LogError("The path has been changed", true);
			return;
		}

		// 確認ウィンドウ
		if (!Utility.FindChildAndComponentNullCheck<EvolutionItemConversionCheckWindowUI>(commonUI,
			"PopUPAll/EvolutionItemConversionCheckWindowUI", out m_checkWindowUI))
		{
			Console.LogError("The path has been changed", true);
			return;
		}
		m_checkWindowUI.Initialize();
		m_checkWindowUI.YesButton.FinishCallback = (button) =>
		{
			m_checkWindowUI.Close(() =>
			{
				SendEvoMaterialUpConversion();
			});
		};

		Utility.DisableMultipleInput(m_checkWindowUI.YesButton);

		m_checkWindowUI.NoButton.FinishCallback = (button) =>
		{
			m_checkWindowUI.Close(() =>
			{
			});
		};

		Utility.DisableMultipleInput(m_checkWindowUI.NoButton);

		GarbezaUIUtility.ZtoDepth(m_checkWindowUI.gameObject, 0);

		// 戻るボタン
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(commonUI, "BackButtonAll/BackButton", out m_backButton) ||
			!Utility.FindChildAndComponentNullCheck<CommonHomeUI>(commonUI, "TitleAll/GlobalMenuButtonAll", out m_homeButton))
		{
			Console.LogError("The path has been changed", true);
			return;
		}

		m_backButton.FinishCallback = (button) =>
		{
			ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0, 0.3f, 0.5f, 0.3f, true, () => 
				{
					Toolbox.Get<SceneManager>().PopScene();
				});
		};

		Utility.DisableMultipleInput(m_backButton);
	}

	/// <summary>
	/// 進化素材のUIの初期化
	/// </summary>
	private void InitializeEvolutionMaterialItems()
	{
		//奥UI
		GameObject back = ScreenManager.GetPanel(GarbezaScreenManager.Layer.GUI);
		if (back == null)
		{
			Console.LogError("The path has been changed", true);
			return;
		}

		GameObject itemsParent = null;
		if (!Utility.FindChildNullCheck(back.transform, "AnchorEvolutionItem/" + GameConst.FILE_DEF_PATH + "/EvoItemAll", out itemsParent))
		{
			Console.LogError("The path has been changed", true);
			return;
		}

		string[] evoMatSizeDirectory = { "Item_S", "Item_M", "Item_L" };
		Dictionary<int, EvoMaterialData> evoMaterialsDataDict = EvoMaterialsMaster.GetAllEvoMaterialsData();
		foreach (int itemId in evoMaterialsDataDict.Keys)
		{
			GameObject itemUIObject = null;
			EvolutionMaterialItemUI itemUI = null;
			EvoMaterialData evoMaterialData = evoMaterialsDataDict[itemId];

			switch (evoMaterialData.Category)
			{
			case EvoMatCategory.Common:
				if((int)evoMaterialData.Size >= evoMatSizeDirectory.Length)
				{
					Console.LogError("Error EvoMaterialItem.Size = " + evoMaterialData.Size, true);
					return;
				}
				if (!Utility.FindChildNullCheck(itemsParent.transform, "CommonAll/" + evoMatSizeDirectory[(int)evoMaterialData.Size], out itemUIObject))
				{
					Console.LogError("The path has been changed", true);
					return;
				}
				break;
			case EvoMatCategory.WeaponLowRange:
				if((int)evoMaterialData.Size >= evoMatSizeDirectory.Length)
				{
					Console.LogError("Error EvoMaterialItem.Size = " + evoMaterialData.Size, true);
					return;
				}
				if (!Utility.FindChildNullCheck(itemsParent.transform, "CategoryAll/LowRangeWeaponAll/" + evoMatSizeDirectory[(int)evoMaterialData.Size], out itemUIObject))
				{
					Console.LogError("The path has been changed", true);
					return;
				}
				break;
			case EvoMatCategory.WeaponLongRange:
				if((int)evoMaterialData.Size >= evoMatSizeDirectory.Length)
				{
					Console.LogError("Error EvoMaterialItem.Size = " + evoMaterialData.Size, true);
					return;
				}
				if (!Utility.FindChildNullCheck(itemsParent.transform, "CategoryAll/LongRangeWeaponAll/" + evoMatSizeDirectory[(int)evoMaterialData.Size], out itemUIObject))
				{
					Console.LogError("The path has been changed", true);
					return;
				}
				break;
			case EvoMatCategory.CostumeMale:
				if((int)evoMaterialData.Size >= evoMatSizeDirectory.Length)
				{
					Console.LogError("Error EvoMaterialItem.Size = " + evoMaterialData.Size, true);
					return;
				}
				if (!Utility.FindChildNullCheck(itemsParent.transform, "CategoryAll/MaleCostumeAll/" + evoMatSizeDirectory[(int)evoMaterialData.Size], out itemUIObject))
				{
					Console.LogError("The path has been changed", true);
					return;
				}
				break;
			case EvoMatCategory.CostumeFemale:
				if((int)evoMaterialData.Size >= evoMatSizeDirectory.Length)
				{
					Console.LogError("Error EvoMaterialItem.Size = " + evoMaterialData.Size, true);
					return;
				}
				if (!Utility.FindChildNullCheck(itemsParent.transform, "CategoryAll/FemaleCostumeAll/" + evoMatSizeDirectory[(int)evoMaterialData.Size], out itemUIObject))
				{
					Console.LogError("The path has been changed", true);
					return;
				}
				break;
			case EvoMatCategory.SuperEvolution:
				if (!Utility.FindChildNullCheck(itemsParent.transform, "SuperAll/Item_Super", out itemUIObject))
				{
					Console.LogError("The path has been changed", true);
					return;
				}
				break;
			default:
				Console.LogError("Error EvoMaterialItem.Category = " + evoMaterialData.Category, true);
				return;
			}

			itemUI = EvolutionMaterialItemUI.Create(itemUIObject, "EvolutionMaterialItemUI");
			itemUI.Initialize();
			
			m_evolutionItemUIDictionary.Add(itemId, itemUI);

			// 変換の対象可能な場合
			if (evoMaterialData.Size == EvoMatSize.Small || evoMaterialData.Size == EvoMatSize.Medium)
			{
				itemUI.ClickCallback = (selectItem) =>
				{
					if (selectItem != null)
					{
						OpenCheckWindow(selectItem);
					}
				};
				itemUI.IsColliderEnable = true;

				// 矢印設定
				UISprite arrowUI = null;
				string childPath = evoMaterialData.Size == EvoMatSize.Small ? "Arrow_S" : "Arrow_M";
				if (!Utility.FindChildAndComponentNullCheck<UISprite>(itemUIObject.transform.parent.gameObject, childPath, out arrowUI))
				{
					return;
				}
				m_arrowUIDictionary.Add(itemId, arrowUI);
			}
			// 変換の対象にならない場合
			else
			{
				itemUI.IsColliderEnable = false;
			}
		}

		//更新表示
		DisplayUpdateEvolutionItemUIs();

		GarbezaUIUtility.ZtoDepth(itemsParent, 0);
	}

	/// <summary>
	/// 進化素材を更新表示する
	/// </summary>
	private void DisplayUpdateEvolutionItemUIs()
	{
		foreach (int evolutionMaterialId in m_evolutionItemUIDictionary.Keys)
		{
			//更新された進化素材があるか？
			EvoMaterialData evoMatData = null;
			if (!StaticGameVarbs.CarryEvoMaterialItems.TryGetValue(evolutionMaterialId, out evoMatData))
			{
				evoMatData = EvoMaterialsMaster.GetEvoMaterialData(evolutionMaterialId.ToString());
			}

			m_evolutionItemUIDictionary[evolutionMaterialId].SetEvolutionMaterial(evoMatData, true);

			if (m_arrowUIDictionary.ContainsKey(evolutionMaterialId))
			{
				//矢印表示更新
				if (m_evolutionItemUIDictionary[evolutionMaterialId].IsUpConversion)
				{
					m_evolutionItemUIDictionary[evolutionMaterialId].IsColliderEnable = true;
					m_arrowUIDictionary[evolutionMaterialId].color = UpConversionArrowColor;
				}
				//変換できない素材はグレー表示にする
				else
				{
					m_evolutionItemUIDictionary[evolutionMaterialId].IsColliderEnable = false;
					m_arrowUIDictionary[evolutionMaterialId].color = NotUpConversionArrowColor;
				}
			}
		}
	}

	/// <summary>
	/// 確認ウィンドウを開く
	/// </summary>
	/// <param name="selectItem"></param>
	private void OpenCheckWindow(EvoMaterialData selectItem)
	{
		if(m_checkWindowUI.OpenClose.IsOpen)
		{
			return;
		}

		m_checkWindowUI.SetEvolutionMaterialItem(selectItem);
		m_checkWindowUI.Open();
	}

	/// <summary>
	/// 進化素材のアップコンバートのリクエスト送信
	/// </summary>
	private void SendEvoMaterialUpConversion()
	{
		ScreenManager.SetEventReceiver(false);

		StaticGameVarbs.SelectEvoMaterialItem = m_checkWindowUI.SelectItem;
		StaticGameVarbs.SelectEvoMaterialItem.OrderCount = m_checkWindowUI.NumOfConversion;

		Toolbox.Get<ServerConnectManager>().PostRequest(ReqID.EvoMatConversion, string.Empty);

		Console.Log("PostRequest(ReqID.EvoMatConversion) Start");
	}
}
