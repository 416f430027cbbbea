using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ruby purchase windows and the purchase flow. The front window (FrontGUI panel) lists the
/// ruby products of the server's product list; tapping one opens the top window (TopGUI panel) to
/// confirm; a confirmed purchase asks the app store for it and then has the server verify it.
/// The app store side is a billing stand-in (BillingStandIn below): it answers unpaid, so no
/// product is ever purchased and every purchase attempt is cancelled, unless a test sets its hook.
/// </summary>
public class RubyPurchaseManager : FrontTopWindowManager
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

	Action m_purchaseFinishCallback;
	Action m_pushCloseButtonCallback;
	List<RubyData> m_products = new List<RubyData>();
	RubyData m_selected;

	public RubyPurchaseManager()
		: base(FrontWindowName, FrontWindowPath, TopWindowName, TopWindowPath)
	{
	}

	public bool IsWindowActive { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		Toolbox.Set(this);
	}

	public bool ExistsRubyFrontWindow()
	{
		return FrontWindow != null;
	}

	public bool ExistsRubyTopWindow()
	{
		return TopWindow != null;
	}

	public void MakeRubyFrontWindow()
	{
		MakeFrontWindow(OnPushClose);
	}

	public void MakeRubyTopWindow()
	{
		MakeTopWindow(OnConfirmPurchase, () => SetTopWindowActive(false));
	}

	/// <summary>
	/// Opens the front window and asks the server for the product list. The flag is passed as
	/// false by every caller and changes nothing here.
	/// </summary>
	public void Show(bool flag)
	{
		IsWindowActive = true;
		SetFrontWindowActive(true);
		ServerConnect.PostRequest(ReqID.RubyAndroidProduct, ShowProductList, null);
	}

	protected override void OnHideFinish()
	{
		IsWindowActive = false;
	}

	public void SetPurchaseFinishCallback(Action callback)
	{
		m_purchaseFinishCallback = callback;
	}

	public void SetPushCloseButtonCallback(Action callback)
	{
		m_pushCloseButtonCallback = callback;
	}

	void ShowProductList()
	{
		if (StaticGameVarbs.RubyDataList == null)
		{
			return;
		}
		List<RubyData> products = new List<RubyData>(StaticGameVarbs.RubyDataList);
		products.Sort((a, b) => a.Order.CompareTo(b.Order));
		if (ShowList("ProductList/Product", products, OnSelectProduct, p => string.Format("{0} {1}", p.RubyText, p.Price)))
		{
			m_products = products;
		}
	}

	void OnSelectProduct(int index)
	{
		if (index >= m_products.Count)
		{
			return;
		}
		m_selected = m_products[index];
		GameObject top = TopWindow;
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
		SetTopWindowActive(false);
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
