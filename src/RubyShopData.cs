/// <summary>
/// Ruby store state: the sale flags of the rubyShopUpdate reply, the warehouse sizes of the
/// warehouse replies, and the extension the player picked (sent by extendWarehouse).
/// </summary>
public class RubyShopData
{
	public bool RubySaleFlag { get; set; }
	public bool WarehouseSaleFlag { get; set; }
	public int UserWarehouseAmount { get; set; }
	public int MaxWarehouseAmount { get; set; }
	public int ExtendWarehouseAmount { get; set; }
	public int SpendRubyForExpansion { get; set; }
}

/// <summary>
/// One ruby product of the product list replies.
/// </summary>
public class RubyData
{
	public int Price { get; set; }
	public string ProductId { get; set; }
	public string SpriteName { get; set; }
	public string RubyDetail { get; set; }
	public string RubyText { get; set; }
	public bool SaleIcon { get; set; }
	public string SaleText { get; set; }
	public int Tier { get; set; }
	public int RubyNum { get; set; }
	public int Order { get; set; }
}

/// <summary>
/// The player's billing amounts and birth month, for the purchase age limits.
/// </summary>
public class UserBillingData
{
	public int MonthBillingAmount { get; set; }
	public int BillingAmountLow { get; set; }
	public int BillingAmountMiddle { get; set; }
	public int BirthYear { get; set; }
	public int BirthMonth { get; set; }
}

/// <summary>
/// One transaction of the purchaseiOSProduct reply as the server verified it.
/// </summary>
public class VerifiedReceiptData
{
	public string TransactionId { get; set; }
	public int VerifiedState { get; set; }
	public int RubyNum { get; set; }
	public int FreeRubyNum { get; set; }
	public string ProductId { get; set; }
}

/// <summary>
/// The store receipt of an iOS purchase, sent to the server for verification.
/// </summary>
public class PurchaseiOSProcutData
{
	public string Base64Receipt { get; set; }
}

/// <summary>
/// An Android purchase: the product, the payload the server handed out, and the purchase data to verify.
/// </summary>
public class PurchaseAndroidProductData
{
	public string PurchaseProductId { get; set; }
	public string PurchaseDeveloperPayload { get; set; }
	public string PurchaseData { get; set; }
}

/// <summary>
/// One warehouse extension on sale (warehouseProduct reply).
/// </summary>
public class ExpansionWarehouseData
{
	public int Id { get; set; }
	public string Name { get; set; }
	public int Amount { get; set; }
	public int Ruby { get; set; }
	public bool Sale { get; set; }
	public string SaleText { get; set; }
}
