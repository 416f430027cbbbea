using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The warehouse extension window (FrontGUI panel: the extensions on sale, bought with rubies)
/// and the stamina recovery window (TopGUI panel: refill the stamina with rubies).
/// </summary>
public class WarehouseExtensionManager : IToolboxSingleton
{
	const string FrontWindowName = "AnchorWarehouseFrontWindow";
	const string TopWindowName = "AnchorWarehouseTopWindow";
	const string FrontWindowPath = "2D/Parts/Common/AnchorWarehouseFrontWindow";
	const string TopWindowPath = "2D/Parts/Common/AnchorWarehouseTopWindow";

	Action m_hideFinishCallback;
	Action m_extendWarehouseFinishCallback;
	readonly List<GameObject> m_itemObjects = new List<GameObject>();

	GarbezaScreenManager ScreenManager
	{
		get { return Toolbox.Get<GarbezaScreenManager>(); }
	}

	ServerConnectManager ServerConnect
	{
		get { return Toolbox.Get<ServerConnectManager>(); }
	}

	protected override void Awake()
	{
		base.Awake();
		Toolbox.Set(this);
	}

	public bool ExistsWarehouseFrontWindow()
	{
		return ScreenManager.GetGameObject(GarbezaScreenManager.Layer.FrontGUI, FrontWindowName) != null;
	}

	public bool ExistsWarehouseTopWindow()
	{
		return ScreenManager.GetGameObject(GarbezaScreenManager.Layer.TopGUI, TopWindowName) != null;
	}

	public void MakeWarehouseFrontWindow()
	{
		GameObject window = MakeWindow(GarbezaScreenManager.Layer.FrontGUI, FrontWindowName, FrontWindowPath);
		SetButton(window, "UIButton_Close", Hide);
		m_itemObjects.Clear();
	}

	public void MakeWarehouseTopWindow()
	{
		GameObject window = MakeWindow(GarbezaScreenManager.Layer.TopGUI, TopWindowName, TopWindowPath);
		SetButton(window, "UIButton_Yes", OnRecoverStamina);
		SetButton(window, "UIButton_No", Hide);
	}

	/// <summary>
	/// Opens the extension window and asks the server for the extensions on sale.
	/// </summary>
	public void ShowWarehouseWindow()
	{
		SetWindowActive(GarbezaScreenManager.Layer.FrontGUI, FrontWindowName, true);
		ServerConnect.PostRequest(ReqID.WarehouseProduct, ShowWarehouseList, null);
	}

	/// <summary>
	/// Opens the stamina window with the price from the service status. The flag (true from the
	/// stage select, false from the ruby store) changes nothing here.
	/// </summary>
	public void ShowStaminaWindow(bool flag)
	{
		GameObject window = ScreenManager.GetGameObject(GarbezaScreenManager.Layer.TopGUI, TopWindowName);
		if (window == null)
		{
			return;
		}
		int price = StaticGameVarbs.ServiceStatus != null ? StaticGameVarbs.ServiceStatus.StaminaRubyPrice : 0;
		SetLabel(window, "MessageLabel", price.ToString());
		window.SetActive(true);
	}

	/// <summary>
	/// Closes both windows; a frame later (when the window is gone, so a callback set right after
	/// this call is the one that runs) runs once the callback set by SetHideFinishCallback.
	/// </summary>
	public void Hide()
	{
		SetWindowActive(GarbezaScreenManager.Layer.TopGUI, TopWindowName, false);
		SetWindowActive(GarbezaScreenManager.Layer.FrontGUI, FrontWindowName, false);
		StartCoroutine(HideFinish());
	}

	IEnumerator HideFinish()
	{
		yield return null;
		Action callback = m_hideFinishCallback;
		m_hideFinishCallback = null;
		if (callback != null)
		{
			callback();
		}
	}

	public void SetHideFinishCallback(Action callback)
	{
		m_hideFinishCallback = callback;
	}

	public void SetExtendWarehouseFinishCallback(Action callback)
	{
		m_extendWarehouseFinishCallback = callback;
	}

	GameObject MakeWindow(GarbezaScreenManager.Layer layer, string name, string path)
	{
		GameObject window = GarbezaUIUtility.CreateGameObject(name, ScreenManager.GetPanel(layer), path);
		ScreenManager.AddObject(layer, window, false);
		window.SetActive(false);
		return window;
	}

	void SetWindowActive(GarbezaScreenManager.Layer layer, string name, bool active)
	{
		GameObject window = ScreenManager.GetGameObject(layer, name);
		if (window != null)
		{
			window.SetActive(active);
		}
	}

	static GarbezaUIButton SetButton(GameObject window, string path, Action action)
	{
		GarbezaUIButton button = window.transform.Find(path).gameObject.GetComponent<GarbezaUIButton>();
		button.FinishCallback = (GarbezaUIButton b) => action();
		return button;
	}

	static void SetLabel(GameObject parent, string path, string text)
	{
		parent.transform.Find(path).gameObject.GetComponent<UILabel>().text = text;
	}

	void ShowWarehouseList()
	{
		GameObject window = ScreenManager.GetGameObject(GarbezaScreenManager.Layer.FrontGUI, FrontWindowName);
		if (window == null || StaticGameVarbs.WarehouseList == null)
		{
			return;
		}
		List<ExpansionWarehouseData> items = StaticGameVarbs.WarehouseList;
		for (int i = 0; i < items.Count; i++)
		{
			if (i == m_itemObjects.Count)
			{
				int index = i;
				GarbezaUIButton button = SetButton(window, "WarehouseList/Warehouse" + (i + 1), () => OnSelectExtension(index));
				m_itemObjects.Add(button.gameObject);
			}
			ExpansionWarehouseData item = items[i];
			SetLabel(m_itemObjects[i], "Label", string.Format("{0} +{1} {2}", item.Name, item.Amount, item.Ruby));
			m_itemObjects[i].SetActive(true);
		}
		for (int i = items.Count; i < m_itemObjects.Count; i++)
		{
			m_itemObjects[i].SetActive(false);
		}
	}

	void OnSelectExtension(int index)
	{
		List<ExpansionWarehouseData> items = StaticGameVarbs.WarehouseList;
		if (items == null || index >= items.Count)
		{
			return;
		}
		if (StaticGameVarbs.RubyShopData == null)
		{
			StaticGameVarbs.RubyShopData = new RubyShopData();
		}
		StaticGameVarbs.RubyShopData.ExtendWarehouseAmount = items[index].Amount;
		StaticGameVarbs.RubyShopData.SpendRubyForExpansion = items[index].Ruby;
		ServerConnect.PostRequest(ReqID.ExtendWarehouse, OnWarehouseExtended, null);
	}

	void OnWarehouseExtended()
	{
		if (m_extendWarehouseFinishCallback != null)
		{
			m_extendWarehouseFinishCallback();
		}
		else
		{
			Hide();
		}
	}

	void OnRecoverStamina()
	{
		ServerConnect.PostRequest(ReqID.StaminaRuby, Hide, null);
	}
}
