/*
 * Sends game requests as JSON over HTTP POST and turns the responses into JsonNode results for
 * ServerConnectManager. Post builds a WWWClient with device headers and an encrypted JsonData
 * field, then routes the done, fail and dispose callbacks to the handlers below. On success, the
 * key is chosen again from the request id and the ENCRYPTED response header sets
 * m_ResponseEncrypted. Parsing then runs off the main thread, and the result comes back on it.
 * m_BlowFishKey, m_ResponseEncrypted and m_ErrType are instance state shared between these steps,
 * so they hold values from the latest response handled.
 */
using System.Collections;
using System.Collections.Generic;
using BlowFishCS;
using CielaSpike;
using MiniJSON;
using System;
using System.Text;
using WWWKit;

///=============================================================================
/// リクエスト処理クライアント
///=============================================================================
public class RequestClient : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Seconds given to WWWClient.Timeout; Post multiplies this by 15 for FirstUpdateHome, which
	/// gives 75 seconds.
	/// </summary>
	public static readonly float timeoutInterval = 5.0f; // 通信タイムアウトを設定
	public static readonly int timeoutRetryCap = 3; // 再送回数
	public static readonly int errorRetryCount = 5; // エラー時の再送回数

	/// <summary>
	/// Outcome of a response: None and Other deliver parsed JSON, while Connect, Server and Json
	/// are passed to DidFailWithError.
	/// </summary>
	public enum ErrorType
	{
		None,
		Connect,
		Server,
		Json,
		Other,
	}

	// web接続先
	public static readonly string ConnApiDomainesMember = "https://dev.app.example/{0}";
	public static readonly string ConnApiDomainesDevelop = "https://dev.app.example/develop";
	public static readonly string WebRoot = "/code/app";
	static readonly string m_ApiRoot = "/code/api";

	// サーバ接続用url
	public static readonly string ConnApiDomainesStaging = "https://staging-api.app.example/api";
	public static readonly string ConnWebDomainesStaging = "https://staging-webview.app.example/app";
	public static readonly string ConnApiDomainesProduction = "https://api.app.example/api";
	public static readonly string ConnWebDomainesProduction = "https://webview.app.example/app";
	public static readonly string ConnApiDomainesOpenBeta = "https://obt-api.app.example/api";
	public static readonly string ConnWebDomainesOpenBeta = "https://obt-webview.app.example/app";

	public enum AccessTarget{
		FirstLaunch = -1,
		Develop,
		Staging,
		Release,
		OpenBeta,
	}

	/// <summary>
	/// Set to true here and never reassigned in this class, so Post encrypts every body and
	/// IsFirstKey can return true.
	/// </summary>
	private readonly bool fEncryption = true;
	public static AccessTarget NowApiAccessTarget { get; private set; } // 現在の接続先

	/// <summary>
	/// Request header names added by SetHeaderField, plus the response header that OnPostDoneAction
	/// reads to decide whether the body needs decrypting.
	/// </summary>
	private readonly string kPlatform = "plf";
	private readonly string kOSVersion = "osv";
	private readonly string kDeviceName = "dvn";
	private readonly string kWoSId = "wosid";
	private readonly string kKeyType = "ktype";
	private readonly string kEncrypted = "ENCRYPTED";

	/// <summary>
	/// These two parts are joined into the key used for FirstRun and ResetRun, and as the fallback
	/// when PlayerPreference.BfToken is empty.
	/// </summary>
	protected string FirstKey1 = "FIRST_KEY_PART_1"; // ブロックoverflow割れ防止
	protected string FirstKey2 = "FIRST_KEY_PART_2"; // ブロックoverflow割れ防止

	/// <summary>
	/// Set from the ENCRYPTED header on each success; when the header is absent or not an integer,
	/// the value from the previous response stays.
	/// </summary>
	private bool m_ResponseEncrypted = false;
	/// <summary>
	/// Written by the background parse through an out parameter, then read by the main-thread
	/// callback that follows it.
	/// </summary>
	private ErrorType m_ErrType = ErrorType.None;

	private string m_BlowFishKey = string.Empty;

	///-------------------------------------------------------------------------
	/// Public
	///-------------------------------------------------------------------------
	public string BaseURL { get; private set; }

	// ※em_develop_urlと連動して設定
	public static string DevUrlSetting(bool isApi = true)
	{
		// ドメイン内Apiパスを利用
		string path = m_ApiRoot;
		// Picks the first dev flag set in DebugManager, checked from dev1 to dev5, and fills that
		// user name into the member domain; with none set it uses the develop domain. For example,
		// dev2 set with isApi true gives the user_dev2 member domain followed by /code/api.
		if(!isApi) path = WebRoot;

		var dmain = string.Empty;
		if(Toolbox.Get<DebugManager>().Programer["dev1"].Flag){
			dmain = string.Format(ConnApiDomainesMember, "user_dev1");
		}
		else if(Toolbox.Get<DebugManager>().Programer["dev2"].Flag){
			dmain = string.Format(ConnApiDomainesMember, "user_dev2");
		}
		else if(Toolbox.Get<DebugManager>().Programer["dev3"].Flag){
			dmain = string.Format(ConnApiDomainesMember, "user_dev3");
		}
		else if(Toolbox.Get<DebugManager>().Programer["dev4"].Flag){
			dmain = string.Format(ConnApiDomainesMember, "user_dev4");
		}
		else if(Toolbox.Get<DebugManager>().Programer["dev5"].Flag){
			dmain = string.Format(ConnApiDomainesMember, "user_dev5");
		}
		else {
			dmain = ConnApiDomainesDevelop;
		}

		return (string.Format("{0}{1}", dmain, path));
	}
	
	/// <summary>
	/// Returns the production API or web domain and records Release as NowApiAccessTarget; Post
	/// calls this on every request.
	/// </summary>
	public static string UrlPathSetting(bool isApi = true)
	{
		string urlData = string.Empty;
		var tgt = AccessTarget.Release; // デフォルトはリリース

		// api用のサーバアドレス
		urlData = ConnApiDomainesProduction;
		if(!isApi) urlData = ConnWebDomainesProduction;
		tgt = AccessTarget.Release;

		// アドレスが取得できない場合はエラーを表示
		if(string.IsNullOrEmpty(urlData))
		{
			Console.LogError("UrlPathSetting Not Found.");
		}
		
		// 現在のアクセス先を更新
		NowApiAccessTarget = tgt;

		return urlData;
	}

	private void SetHeaderField(WWWClient client)
	{
		// The wosid header is sent only when a value is stored. ktype is 0 for FirstRun and
		// ResetRun and 1 otherwise, which mirrors the request ids for which Encrypt and GetBfKey
		// use the fixed key parts.
		client.AddHeader(this.kPlatform, GetPlatformCode());
		client.AddHeader(this.kOSVersion, UnityEngine.SystemInfo.operatingSystem);
		var dvnName = UnityEngine.SystemInfo.deviceModel;
		// modelNameはiPadだったりiPhoneだったりと、世代しかわからなくなる
		client.AddHeader(this.kDeviceName, dvnName);
		if(PlayerPreference.WoSID != string.Empty)
			client.AddHeader(this.kWoSId, PlayerPreference.WoSID);
		
		// 暗号化キー判別用
		string isFrist = "1";
		if(client.RequestIdTag == ReqID.FirstRun || client.RequestIdTag == ReqID.ResetRun) { isFrist = "0"; }
		client.AddHeader(this.kKeyType, isFrist);
	}

	///=============================================================================
	/// リクエスト送信
	///=============================================================================
	public void Post(ReqID reqId, System.Collections.Generic.List<object> postList, int callCount = 0, string serial = "")
	{
		// 送信データをjson形式に
		string sendData = Json.Serialize(postList);
		NetworkConsole.LogWarning("Post: Request Json. (Non Encrypt String)\n" + sendData);
		
		// 接続先設定
		this.BaseURL = UrlPathSetting();
		NetworkConsole.Log("Post: Request Url = " + this.BaseURL);

		// 引数でPOSTパラメータを指定可能とする。
		// パラメータは連想配列にて複数指定可能
		WWWClient client = new WWWClient(this, this.BaseURL);
		client.RequestIdTag = reqId;
		client.Timeout = timeoutInterval;

		if(reqId == ReqID.FirstUpdateHome){
			client.Timeout = timeoutInterval * 15f;
		}

		// callCount and serial ride on the client so the timeout handler can hand them back to
		// DidFailWithTimeout.
		client.RetryCount = callCount;
		client.Serial = serial;
		this.SetHeaderField(client);

		// 暗号化の有無
		if(this.fEncryption)
		{
			bool authFlag = false;
			// FirstRun and ResetRun force the fixed key parts; any other request uses BfToken when
			// one is stored.
			if(reqId == ReqID.FirstRun || reqId == ReqID.ResetRun) { authFlag = true; }
			var encodeData = this.Encrypt(sendData, authFlag);
			client.AddData("JsonData", encodeData);
		}
		else
		{
			client.AddData("JsonData", sendData);
		}

		// 成功時のハンドリング
		client.OnDone = (UnityEngine.WWW www) =>
		{
			// Each handler captures this request's own client, so the request id, retry count and
			// serial stay paired with the response.
			this.OnPostDoneAction(www, client);
		} ;

		// 失敗時のハンドリング (timeout ではない)
		client.OnFail = (UnityEngine.WWW www)	=> 
		{
			this.OnPostFailAction(www, client);
		} ;

		// リクエストタイムアウト時のハンドリング
		client.OnDisposed = () =>
		{
			this.OnPostTimeoutAction(client);
		} ;

		client.Request();
	}



	///-------------------------------------------------------------------------
	/// Private
	///-------------------------------------------------------------------------
	private void OnPostDoneAction(UnityEngine.WWW www, WWWClient client)
	{
		// The response key is worked out again from the request id and the current BfToken, not
		// remembered from Post, so a token change while the request is in flight changes the key.
		this.m_BlowFishKey = this.GetBfKey( this.IsFirstKey(client) );

		int secType = 0;
		string enc = string.Empty;
		if(www.responseHeaders.ContainsKey(this.kEncrypted))
		{
			enc = www.responseHeaders[this.kEncrypted];
			// Any nonzero integer marks the body as encrypted; 0 marks it as plain.
			if(int.TryParse(enc, out secType))
			{
				this.m_ResponseEncrypted = (secType == 0)? false: true;
			}
		}

		// AsyncRoutine runs through StartCoroutineAsync so parsing happens off the main thread.
		// The callback then sends None to the normal handler, Other (a plain body) to the
		// non-encrypted handler, and any other type to a failure with an empty message.
		this.StartCoroutineAsync(this.AsyncRoutine(www.bytes, (obj) => {
			if(this.m_ErrType == ErrorType.None) {
				Toolbox.Get<ServerConnectManager>().DidFinishResponse(client.RequestIdTag, obj);
			}
			else if(this.m_ErrType == ErrorType.Other) {
				Toolbox.Get<ServerConnectManager>().DidFinishNonEncryptedResponse(client.RequestIdTag, obj);
			}
			else {
				Toolbox.Get<ServerConnectManager>().DidFailWithError(client.RequestIdTag, this.m_ErrType, string.Empty, null);
			}
		}));
	}

	private void OnPostFailAction(UnityEngine.WWW www, WWWClient client)
	{
		// Defaults to Server with the raw WWW error text. An error containing offline becomes
		// Connect with the localized txt_error_04 text, and an empty error leaves the message
		// null.
		ErrorType errType = ErrorType.Server;
		string subErrMsg = null;
		if(!string.IsNullOrEmpty(www.error)) {
			subErrMsg = www.error;
			if(subErrMsg.Contains("offline")) {
				errType = ErrorType.Connect;
				subErrMsg = Toolbox.Get<GarbezaSystemText>().GetText("txt_error_04");
			}
		}
		Toolbox.Get<ServerConnectManager>().DidFailWithError(client.RequestIdTag, errType, subErrMsg, null);
	}

	private void OnPostTimeoutAction(WWWClient client)
	{
		// Passes the retry count and serial that Post stored on the client.
		Toolbox.Get<ServerConnectManager>().DidFailWithTimeout(client.RequestIdTag, client.RetryCount, client.Serial);
	}

	/// <summary>
	/// Json解析を自動で行うコルーチン
	/// </summary>
	private IEnumerator AsyncRoutine(byte[] bytes, System.Action<JsonNode> finishCallback)
	{
		// Runs on a worker thread; JumpToUnity switches back to Unity's main thread before
		// finishCallback is called.
		JsonNode json = this.WWWBytesResponseData(bytes, this.m_BlowFishKey, out this.m_ErrType);
		yield return Ninja.JumpToUnity;

		finishCallback(json);
	}

	private JsonNode WWWBytesResponseData(byte[] bytes, string key, out ErrorType errType)
	{
		JsonNode parsedJson = null;
		// A missing body counts as a Server error and yields a null node.
		if(bytes == null) {
			errType = ErrorType.Server;
			return (parsedJson);
		}

		var resData = string.Empty;
		// Encrypted bodies are raw Blowfish ECB bytes, not Base64 text, so they go straight to
		// DecryptBytes. Plain bodies return as Other even when they parse, and a failed parse is
		// passed on as null.
		if(this.m_ResponseEncrypted){
			resData = DecryptBytes(bytes, key);
			NetworkConsole.LogWarning("OnPostDoneAction: Decrypted Response.\n" + resData, false);
		}
		else {
			resData = System.Text.Encoding.UTF8.GetString(bytes);
			NetworkConsole.LogWarning("OnPostDoneAction: NonDecrypted Response.\n" + resData, false);

			// non encrypt non success data.
			errType = ErrorType.Other;
			parsedJson = JsonNode.Parse(resData);
			return (parsedJson);
		}

		parsedJson = JsonNode.Parse(resData);
		// Only an encrypted body that decrypts to unparseable text yields Json.
		if(parsedJson == null) {
			errType = ErrorType.Json;
			return (parsedJson);
		}

		errType = ErrorType.None;
		return (parsedJson);
	}

	///=============================================================================
	// 暗号化データを文字列のHEXへ変換
	private string Encrypt(string json, bool IsFirstKey)
	{
		string key;
		// Uses the same key rule as GetBfKey: the fixed parts when IsFirstKey is set or no BfToken
		// is stored. The ciphertext is Base64-encoded and then passed through
		// Encryptor.SafeUrlBase64Encoding for the form field.
		if(!IsFirstKey && PlayerPreference.BfToken != string.Empty) {
			key = PlayerPreference.BfToken;
		}
		else {
			key = this.FirstKey1 + this.FirstKey2;
		}
		BlowFish fish = new BlowFish( key );
		
		// BlowFishで暗号化後base64にして
		// さらにバイナリデータをUTF8形式にして
		// URL-Safe設定のエンコード文字にする
		byte[] encrypted = fish.Encrypt_ECB(Encoding.UTF8.GetBytes(json));
		string base64 = Convert.ToBase64String(encrypted);
		var hex = Encryptor.SafeUrlBase64Encoding(base64, true);

		return (hex);
	}
	
	///=============================================================================
	// 暗号化済HEXデータを文字列へ復号化
	private string Decrypt(string hex, string key)	
	{
		// Undoes the steps of Encrypt in reverse: the URL-safe form, then Base64, then Blowfish
		// ECB with the given key.
		string data = Encryptor.SafeUrlBase64Decoding(hex, true);
		byte[] binBase64  = Convert.FromBase64String(data);
		BlowFish fish = new BlowFish(key);

		var byteArray = fish.Decrypt_ECB(binBase64);
		return( Encoding.UTF8.GetString(byteArray) );
	}

	private string DecryptBytes(byte[] bytes, string key)
	{
		BlowFish fish = new BlowFish(key);

		var byteArray = fish.Decrypt_ECB(bytes);
		return( Encoding.UTF8.GetString(byteArray) );
	}

	private string GetBfKey(bool IsFirstKey)
	{
		string key;
		if(!IsFirstKey && PlayerPreference.BfToken != string.Empty) {
			key = PlayerPreference.BfToken;
		}
		else {
			key = this.FirstKey1 + this.FirstKey2;
		}

		return(key);
	}

	private bool IsFirstKey(WWWClient client)
	{
		// True only while encryption is on and the request is FirstRun or ResetRun.
		if(this.fEncryption){
			if(client.RequestIdTag == ReqID.FirstRun || client.RequestIdTag == ReqID.ResetRun) {
				return(true);
			}
		}

		return(false);
	}

	public static string GetPlatformCode()
	{
		// The second assignment decides the result, so the plf header carries Android.
		string platform = "iOS";
		platform = "Android";

		return(platform);
	}
}
