using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ruby purchase windows and the purchase flow. The front window (FrontGUI panel) lists the
/// ruby products of the server's product list; tapping one opens the top window (TopGUI panel) to
/// confirm; a confirmed purchase asks the app store for it and then has the server verify it.
/// The app store side is a billing stand-in (BillingStandIn below): it answers unpaid, so no
/// product is ever purchased and every purchase attempt is cancelled, unless a test sets its hook.
/// </summary>
public class RubyPurchaseManager : IToolboxSingleton
{
	/// <summary>
	/// Stand-in for the app store billing plug-in: no product is owned and purchases are cancelled.
	/// Only a test may set TestPurchase (product id and developer payload in, purchase data out;
	/// null means cancelled).
	/// </summary>
	public static class BillingStandIn
	{
		public static Func<string, string, string> TestPurchase;

		internal static string Purchase(string productId, string payload)
		{
			return TestPurchase == null ? null : TestPurchase(productId, payload);
		}
	}

	const string FrontWindowName = "AnchorRubyFrontWindow";
	const string TopWindowName = "AnchorRubyTopWindow";
	const string FrontWindowPath = "2D/Parts/Common/AnchorRubyFrontWindow";
	const string TopWindowPath = "2D/Parts/Common/AnchorRubyTopWindow";

	Action m_hideFinishCallback;
	Action m_purchaseFinishCallback;
	Action m_pushCloseButtonCallback;
	readonly List<GameObject> m_productObjects = new List<GameObject>();
	List<RubyData> m_products = new List<RubyData>();
	RubyData m_selected;

	public bool IsWindowActive { get; private set; }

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

	public bool ExistsRubyFrontWindow()
	{
		return ScreenManager.GetGameObject(GarbezaScreenManager.Layer.FrontGUI, FrontWindowName) != null;
	}

	public bool ExistsRubyTopWindow()
	{
		return ScreenManager.GetGameObject(GarbezaScreenManager.Layer.TopGUI, TopWindowName) != null;
	}

	public void MakeRubyFrontWindow()
	{
		GameObject window = MakeWindow(GarbezaScreenManager.Layer.FrontGUI, FrontWindowName, FrontWindowPath);
		SetButton(window, "UIButton_Close", OnPushClose);
		m_productObjects.Clear();
	}

	public void MakeRubyTopWindow()
	{
		GameObject window = MakeWindow(GarbezaScreenManager.Layer.TopGUI, TopWindowName, TopWindowPath);
		SetButton(window, "UIButton_Yes", OnConfirmPurchase);
		SetButton(window, "UIButton_No", () => SetWindowActive(GarbezaScreenManager.Layer.TopGUI, TopWindowName, false));
	}

	/// <summary>
	/// Opens the front window and asks the server for the product list. The flag is passed as
	/// false by every caller and changes nothing here.
	/// </summary>
	public void Show(bool flag)
	{
		IsWindowActive = true;
		SetWindowActive(GarbezaScreenManager.Layer.FrontGUI, FrontWindowName, true);
		ServerConnect.PostRequest(ReqID.RubyAndroidProduct, ShowProductList, null);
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
		IsWindowActive = false;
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

	public void SetPurchaseFinishCallback(Action callback)
	{
		m_purchaseFinishCallback = callback;
	}

	public void SetPushCloseButtonCallback(Action callback)
	{
		m_pushCloseButtonCallback = callback;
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

	void ShowProductList()
	{
		GameObject window = ScreenManager.GetGameObject(GarbezaScreenManager.Layer.FrontGUI, FrontWindowName);
		if (window == null || StaticGameVarbs.RubyDataList == null)
		{
			return;
		}
		List<RubyData> products = new List<RubyData>(StaticGameVarbs.RubyDataList);
		products.Sort((a, b) => a.Order.CompareTo(b.Order));
		for (int i = 0; i < products.Count; i++)
		{
			if (i == m_productObjects.Count)
			{
				int index = i;
				GarbezaUIButton button = SetButton(window, "ProductList/Product" + (i + 1), () => OnSelectProduct(index));
				m_productObjects.Add(button.gameObject);
			}
			RubyData product = products[i];
			SetLabel(m_productObjects[i], "Label", string.Format("{0} {1}", product.RubyText, product.Price));
			m_productObjects[i].SetActive(true);
		}
		for (int i = products.Count; i < m_productObjects.Count; i++)
		{
			m_productObjects[i].SetActive(false);
		}
		m_products = products;
	}

	void OnSelectProduct(int index)
	{
		if (index >= m_products.Count)
		{
			return;
		}
		m_selected = m_products[index];
		GameObject top = ScreenManager.GetGameObject(GarbezaScreenManager.Layer.TopGUI, TopWindowName);
		if (top == null)
		{
			return;
		}
		SetLabel(top, "MessageLabel", string.Format("{0} {1}", m_selected.RubyDetail, m_selected.Price));
		top.SetActive(true);
	}

	/// <summary>
	/// Android flow: the server hands out a developer payload, the store is asked for the product,
	/// and the server verifies the purchase data the store returned.
	/// </summary>
	void OnConfirmPurchase()
	{
		SetWindowActive(GarbezaScreenManager.Layer.TopGUI, TopWindowName, false);
		if (m_selected == null)
		{
			return;
		}
		StaticGameVarbs.AndroidProductData = new PurchaseAndroidProductData();
		StaticGameVarbs.AndroidProductData.PurchaseProductId = m_selected.ProductId;
		ServerConnect.PostRequest(ReqID.AndroidDeveloperPayload, OnPayloadReceived, null);
	}

	void OnPayloadReceived()
	{
		PurchaseAndroidProductData product = StaticGameVarbs.AndroidProductData;
		string purchaseData = BillingStandIn.Purchase(product.PurchaseProductId, product.PurchaseDeveloperPayload);
		if (purchaseData == null)
		{
			// キャンセル: nothing was bought; the window stays open.
			return;
		}
		product.PurchaseData = purchaseData;
		ServerConnect.PostRequest(ReqID.PurchaseAndroidProduct, OnPurchaseVerified, null);
	}

	void OnPurchaseVerified()
	{
		if (m_purchaseFinishCallback != null)
		{
			m_purchaseFinishCallback();
		}
	}

	void OnPushClose()
	{
		if (m_pushCloseButtonCallback != null)
		{
			Action callback = m_pushCloseButtonCallback;
			m_pushCloseButtonCallback = null;
			callback();
		}
		Hide();
	}
}
