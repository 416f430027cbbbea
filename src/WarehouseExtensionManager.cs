using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The warehouse extension window (FrontGUI panel: the extensions on sale, bought with rubies)
/// and the stamina recovery window (TopGUI panel: refill the stamina with rubies).
/// </summary>
public class WarehouseExtensionManager : FrontTopWindowManager
{
	const string FrontWindowName = "AnchorWarehouseFrontWindow";
	const string TopWindowName = "AnchorWarehouseTopWindow";
	const string FrontWindowPath = "2D/Parts/Common/AnchorWarehouseFrontWindow";
	const string TopWindowPath = "2D/Parts/Common/AnchorWarehouseTopWindow";

	Action m_extendWarehouseFinishCallback;

	public WarehouseExtensionManager()
		: base(FrontWindowName, FrontWindowPath, TopWindowName, TopWindowPath)
	{
	}

	protected override void Awake()
	{
		base.Awake();
		Toolbox.Set(this);
	}

	public bool ExistsWarehouseFrontWindow()
	{
		return FrontWindow != null;
	}

	public bool ExistsWarehouseTopWindow()
	{
		return TopWindow != null;
	}

	public void MakeWarehouseFrontWindow()
	{
		MakeFrontWindow(Hide);
	}

	public void MakeWarehouseTopWindow()
	{
		MakeTopWindow(OnRecoverStamina, Hide);
	}

	/// <summary>
	/// Opens the extension window and asks the server for the extensions on sale.
	/// </summary>
	public void ShowWarehouseWindow()
	{
		SetFrontWindowActive(true);
		ServerConnect.PostRequest(ReqID.WarehouseProduct, ShowWarehouseList, null);
	}

	/// <summary>
	/// Opens the stamina window with the price from the service status. The flag (true from the
	/// stage select, false from the ruby store) changes nothing here.
	/// </summary>
	public void ShowStaminaWindow(bool flag)
	{
		GameObject window = TopWindow;
		if (window == null)
		{
			return;
		}
		int price = StaticGameVarbs.ServiceStatus != null ? StaticGameVarbs.ServiceStatus.StaminaRubyPrice : 0;
		SetLabel(window, "MessageLabel", price.ToString());
		window.SetActive(true);
	}

	public void SetExtendWarehouseFinishCallback(Action callback)
	{
		m_extendWarehouseFinishCallback = callback;
	}

	void ShowWarehouseList()
	{
		ShowList("WarehouseList/Warehouse", StaticGameVarbs.WarehouseList, OnSelectExtension,
			item => string.Format("{0} +{1} {2}", item.Name, item.Amount, item.Ruby));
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
