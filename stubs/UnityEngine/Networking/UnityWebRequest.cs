// Stand-in for the Unity engine: UnityWebRequest (a real HTTP request, run off the frame loop; done when the answer has arrived).
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbPOST = "POST";

		readonly Dictionary<string, string> m_requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		Dictionary<string, string> m_responseHeaders;
		UnityWebRequestAsyncOperation m_operation;
		byte[] m_body;
		int m_cacheVersion = -1;
		volatile bool m_done;
		volatile bool m_aborted;
		long m_expected = -1;
		long m_received;

		public UnityWebRequest()
		{
			method = kHttpVerbGET;
		}

		public UnityWebRequest(string url) : this()
		{
			this.url = url;
		}

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public static UnityWebRequest Get(string uri)
		{
			UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbGET);
			r.downloadHandler = new DownloadHandlerBuffer();
			return r;
		}

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbPOST);
			r.downloadHandler = new DownloadHandlerBuffer();
			r.m_body = formData.data;
			foreach (KeyValuePair<string, string> h in formData.headers)
			{
				r.SetRequestHeader(h.Key, h.Value);
			}
			return r;
		}

		public static UnityWebRequest Post(string uri, string postData)
		{
			UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbPOST);
			r.downloadHandler = new DownloadHandlerBuffer();
			r.m_body = Encoding.UTF8.GetBytes(postData ?? "");
			r.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
			return r;
		}

		public static UnityWebRequest GetAssetBundle(string uri)
		{
			UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbGET);
			r.downloadHandler = new DownloadHandlerAssetBundle(uri, 0);
			return r;
		}

		// Kept by Caching under the version; a cached bundle is answered without a request.
		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
		{
			UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbGET);
			r.downloadHandler = new DownloadHandlerAssetBundle(uri, version, crc);
			r.m_cacheVersion = (int)(version & 0x7fffffff);
			return r;
		}

		public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
		{
			return GetAssetBundle(uri, (uint)hash.GetHashCode(), crc);
		}

		public string url { get; set; }
		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public int timeout { get; set; }
		public bool isDone { get { return m_done; } }
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get { return m_done && responseCode >= 400; } }
		// As the engine of the game's time has it: a failure to get an answer (an HTTP error status is not one).
		public bool isError { get { return isNetworkError; } }
		public ulong downloadedBytes { get { return (ulong)Interlocked.Read(ref m_received); } }
		public float uploadProgress { get { return m_done ? 1f : 0f; } }

		public float downloadProgress
		{
			get
			{
				if (m_done)
				{
					return 1f;
				}
				long expected = Interlocked.Read(ref m_expected);
				return expected > 0 ? Math.Min(1f, (float)Interlocked.Read(ref m_received) / expected) : 0f;
			}
		}

		public void SetRequestHeader(string name, string value)
		{
			m_requestHeaders[name] = value;
		}

		public string GetRequestHeader(string name)
		{
			string v;
			return m_requestHeaders.TryGetValue(name, out v) ? v : null;
		}

		public string GetResponseHeader(string name)
		{
			string v;
			return m_responseHeaders != null && m_responseHeaders.TryGetValue(name, out v) ? v : null;
		}

		public Dictionary<string, string> GetResponseHeaders()
		{
			return m_responseHeaders;
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_operation != null)
			{
				return m_operation;
			}
			m_operation = new UnityWebRequestAsyncOperation(this);
			if (m_cacheVersion >= 0)
			{
				byte[] cached = Engine.CachedBundle(url, m_cacheVersion);
				if (cached != null)
				{
					responseCode = 200;
					m_responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					if (downloadHandler != null)
					{
						downloadHandler.Length(cached.Length);
						downloadHandler.Receive(cached, cached.Length);
						downloadHandler.Complete();
					}
					m_done = true;
					return m_operation;
				}
			}
			if (timeout > 0)
			{
				m_cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
			}
			Http.Begin();
			Task.Run(Run);
			return m_operation;
		}

		public AsyncOperation Send()
		{
			return SendWebRequest();
		}

		async Task Run()
		{
			DownloadHandler handler = downloadHandler;
			bool cache = m_cacheVersion >= 0;
			List<byte> kept = cache ? new List<byte>() : null;
			byte[] buffer = handler != null && handler.m_buffer != null && handler.m_buffer.Length > 0 ? handler.m_buffer : new byte[65536];
			Http.Answer answer = await Http.Fetch(method, url, m_body, m_requestHeaders,
				n =>
				{
					Interlocked.Exchange(ref m_expected, n);
					if (handler != null)
					{
						handler.Length(n);
					}
				},
				(b, n) =>
				{
					Interlocked.Add(ref m_received, n);
					if (kept != null)
					{
						kept.AddRange(new ArraySegment<byte>(b, 0, n));
					}
					return handler == null || handler.Receive(b, n);
				},
				buffer, m_cancel.Token);
			responseCode = answer.status;
			m_responseHeaders = answer.headers;
			if (answer.networkError != null)
			{
				isNetworkError = true;
				error = m_aborted ? "Request aborted" : answer.networkError;
			}
			else if (answer.status >= 400)
			{
				error = "HTTP/1.1 " + answer.status + " " + answer.reason;
			}
			else if (cache)
			{
				Engine.CacheBundle(url, m_cacheVersion, kept.ToArray());
			}
			if (handler != null)
			{
				handler.Complete();
			}
			m_done = true;
			Http.End();
		}

		public void Abort()
		{
			m_aborted = true;
			m_cancel.Cancel();
		}

		public void Dispose()
		{
			if (!m_done)
			{
				Abort();
			}
			if (downloadHandler != null)
			{
				downloadHandler.Dispose();
			}
		}
	}

	// What Send/SendWebRequest give back: done when its request is.
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation(UnityWebRequest request)
		{
			webRequest = request;
		}

		public UnityWebRequest webRequest { get; private set; }

		public override bool isDone
		{
			get { return webRequest.isDone; }
		}

		public override float progress
		{
			get { return webRequest.downloadProgress; }
		}
	}
}
