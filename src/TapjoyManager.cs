/*
 * Wraps the Tapjoy SDK for one app. Start attaches the connection callbacks, sets the GCM sender
 * and registers the instance in Toolbox. Connect then opens the session with the SDK key. The
 * public methods forward purchases, build version, user id, rank and guild, bucketed player
 * statistics and ruby events to Tapjoy. Each public method does nothing while m_isEnable is false.
 */
using UnityEngine;
using TapjoyUnity;

public class TapjoyManager : IToolboxSingleton
{
	private const string SDK_Key = "YOUR_TAPJOY_SDK_KEY";
	private const string GCM_SenderID = "YOUR_GCM_SENDER_ID";
	/// <summary>
	/// Sent as the currency of every tracked purchase.
	/// </summary>
	private const string CURRENCY_CODE = "JPY";
	
	/// <summary>
	/// Values start at 1, so Ruby is slot 1 and LoginDaysTotal is slot 5 when cast to int for
	/// SetUserCohortVariable.
	/// </summary>
	public enum CohortIndex
	{
		Ruby=1,
		FreeRuby,
		ChargedRuby,
		Gold,
		LoginDaysTotal,
	}
	
	public enum RubyCategoly
	{
		Buy,
		Acquire,
	}
	
	public enum AcquireRubyKind
	{
		Other,
		Login,
		Quest,
		Drop,
		Mission,
		Apology,
	}
	
//		ルビー：～20、～60、～100、～200、～400、～600、～1000、～2000、～6000、～
//		有料ルビー：～10、～30、～50、～100、～200、～300、～500、～1,000、～3,000、～
//		無料ルビー：～10、～30、～50、～100、～200、～300、～500、～1,000、～3,000、～
//		ゴールド：～10,000、～50,000、～100,000、～300,000、～1,000,000、～3,000,000、～5,000,000、～10,000,000、～20,000,000、～
//		ログイン累計日数：～1、～3、～10、～20、～30、～60、～90、～150、～300、～
	private static readonly int[] TotalRubyTable    = { 20, 60, 100, 200, 400 , 600, 1000, 2000, 6000 };
	/// <summary>
	/// Each table holds nine ascending upper bounds, and a value's level is the number of bounds it
	/// exceeds, from 0 to 9.
	/// </summary>
	private static readonly int[] FreeRubyTable      = { 10, 30, 50, 100, 200 , 300, 500, 1000, 3000 };
	private static readonly int[] ChargedRubyTable   = { 10, 30, 50, 100, 200 , 300, 500, 1000, 3000 };
	private static readonly int[] GoldTable         = { 10000, 50000, 100000, 300000, 1000000 , 3000000, 5000000, 10000000, 20000000 };
	private static readonly int[] LoginDaysTable    = { 1, 3, 10, 20, 30 , 60, 90, 150, 300 };
	
	private bool m_isEnable = true;
	
	/// <summary>
	/// Handlers are attached here, so Connect must come after Start for the success or failure
	/// result to reach the flags below.
	/// </summary>
	void Start ()
	{
		//--------------------
		// Set Callback.
		//--------------------
		Tapjoy.OnConnectSuccess += ConnectSuccess;
		Tapjoy.OnConnectFailure += ConnectFailure;
		Tapjoy.SetGcmSender (GCM_SenderID);
		Tapjoy.SetDebugEnabled (false);
		
		Toolbox.Set (this);
	}
	
	public void Connect ()
	{
		if (!m_isEnable)
			return;
		Tapjoy.Connect (SDK_Key);
	}
	
	/// <summary>
	/// Written only by the two callbacks: the first marks that any result arrived, the second
	/// records which one.
	/// </summary>
	private bool m_isFinishConnectResponse = false;
	private bool m_isConnectSuccess = false;
	//------------------
	// Callbacks
	//------------------
	void ConnectSuccess ()
	{
		m_isConnectSuccess = true;
		m_isFinishConnectResponse = true;
		Console.Log ("Tapjoy Connect Success");
	}

	void ConnectFailure ()
	{
		m_isConnectSuccess = false;
		m_isFinishConnectResponse = true;
		Console.LogError ("Tapjoy Connect Failure");
	}
	
	
	public void TrackPurchaes (string productId, double price, string campaignId = null)
	{
		//--------------------
		// 課金事象メソッド
		//--------------------
		if (!m_isEnable)
			return;
		// The log prefix is built by reflection from the full type name and the current method
		// name.
		string sLogMessage = this.GetType().FullName + "." + System.Reflection.MethodInfo.GetCurrentMethod().Name;
		// Both branches send the same call; the null check only decides whether the log line
		// includes the campaign id.
		if (campaignId == null) {
			Console.Log ( sLogMessage + ": productId="+productId+" price="+price);
			Tapjoy.TrackPurchase (productId, CURRENCY_CODE, price, null);
		} else {
			Console.Log ( sLogMessage + ": productId="+productId+" price="+price+" campaignId="+campaignId);
			Tapjoy.TrackPurchase (productId, CURRENCY_CODE, price, campaignId);
		}
	}
	
	public void SetAppVersion (string ver)
	{
		//--------------------
		// ビルドのバージョンをセット
		//--------------------
		if (!m_isEnable)
			return;
		Tapjoy.SetAppDataVersion (ver);
		string sLogMessage = this.GetType().FullName + "." + System.Reflection.MethodInfo.GetCurrentMethod().Name;
		Console.Log ( sLogMessage + ": ver="+ver);
	}
	
	public void SetUserID (string userId)
	{
		//--------------------
		// ユーザーごとにユニークな数字列
		//--------------------
		if (!m_isEnable)
			return;
		Tapjoy.SetUserID (userId);
		string sLogMessage = this.GetType().FullName + "." + System.Reflection.MethodInfo.GetCurrentMethod().Name;
		Console.Log ( sLogMessage + ": userid="+userId);
	}
	
	public void SetUserBasicStatus (int rank, int guild)
	{
		//--------------------
		// ランクとギルド
		//--------------------
		if (!m_isEnable)
			return;
		// Rank is reported as the SDK's user level and guild as its friend count.
		Tapjoy.SetUserLevel (rank);
		Tapjoy.SetUserFriendCount (guild);
		string sLogMessage = this.GetType().FullName + "." + System.Reflection.MethodInfo.GetCurrentMethod().Name;
		Console.Log ( sLogMessage + ": rank="+rank+" guild="+guild);
	}
	
	public void SetUserExtendStatus (int totalRuby, int freeRuby, int chargedRuby, int gold, int loginDays)
	{
		//--------------------
		// 各ステータス（ルビーなど）
		//--------------------
		if (!m_isEnable)
			return;
		
		//--- ルビー
		int totalRubyMinLv = 0;
		// Counting stops at the first bound the value does not exceed: 150 rubies passes 20, 60
		// and 100 and stops at 200 for level 3, 20 stays at level 0, and 7000 exceeds all nine for
		// level 9.
		for (int i=0; i<TotalRubyTable.Length; ++i) {
			if (totalRuby <= TotalRubyTable [i])
				break;
			totalRubyMinLv ++;
		}
		Tapjoy.SetUserCohortVariable((int)TapjoyManager.CohortIndex.Ruby, totalRubyMinLv.ToString());
		
		//--- 無料ルビー
		int freeRubyMinLv = 0;
		for (int i=0; i<FreeRubyTable.Length; ++i) {
			if (freeRuby <= FreeRubyTable [i])
				break;
			freeRubyMinLv ++;
		}
		Tapjoy.SetUserCohortVariable((int)TapjoyManager.CohortIndex.FreeRuby, freeRubyMinLv.ToString());
		
		//--- 有料ルビー
		int chargedRubyMinLv = 0;
		for (int i=0; i<ChargedRubyTable.Length; ++i) {
			if (chargedRuby <= ChargedRubyTable [i])
				break;
			chargedRubyMinLv ++;
		}
		Tapjoy.SetUserCohortVariable((int)TapjoyManager.CohortIndex.ChargedRuby, chargedRubyMinLv.ToString());
		
		//--- ゴールド
		int goldMinLv = 0;
		// For example, 50000 gold exceeds only 10000 and gives level 1; zero or negative values
		// give level 0.
		for (int i=0; i<GoldTable.Length; ++i) {
			if (gold <= GoldTable [i])
				break;
			goldMinLv ++;
		}
		Tapjoy.SetUserCohortVariable((int)TapjoyManager.CohortIndex.Gold, goldMinLv.ToString());
		
		//--- 累計ログイン日数
		int loginDaysMinLv = 0;
		// One login day gives level 0 and two days give level 1.
		for (int i=0; i<LoginDaysTable.Length; ++i) {
			if (loginDays <= LoginDaysTable [i])
				break;
			loginDaysMinLv ++;
		}
		Tapjoy.SetUserCohortVariable((int)TapjoyManager.CohortIndex.LoginDaysTotal, loginDaysMinLv.ToString());
		
		string sLogMessage = this.GetType().FullName + "." + System.Reflection.MethodInfo.GetCurrentMethod().Name;
		Console.Log ( sLogMessage + ": ruby="+totalRuby+"("+freeRuby+" + "+chargedRuby+") Gold="+gold+" Days="+loginDays);
		// Repeats the layout of the line above with bucket levels instead of raw amounts.
		Console.Log ( sLogMessage + ": ruby="+totalRubyMinLv+"("+freeRubyMinLv+" + "+chargedRubyMinLv+") Gold="+goldMinLv+" Days="+loginDaysMinLv);
	}
	
	public void BuyRubyEvent (int val)
	{
		//--------------------
		// ルビーを購入した
		//--------------------
		if (!m_isEnable)
			return;
		// The second argument joins the amount to a fixed prefix, so each purchased amount is
		// tracked as a separate string.
		Tapjoy.TrackEvent ("ルビー取得", "購入ルビー"+val, (long)val);
	}
	
	public void AcquireRubyEvent (TapjoyManager.AcquireRubyKind kind, int val)
	{
		//--------------------
		// ルビーを取得した
		//--------------------
		if (!m_isEnable)
			return;
		// The kind's enum name becomes the event's second argument, for example "Quest", and the
		// amount goes through as a long.
		Tapjoy.TrackEvent ("ルビー取得", kind.ToString(), (long)val);
	}
}
