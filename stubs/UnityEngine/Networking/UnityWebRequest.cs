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

		// Kept by Caching under the version; a cached bundle is answered without a request.
		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
		{
			UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbGET);
			r.downloadHandler = new DownloadHandlerAssetBundle(uri, version, crc);
			r.m_cacheVersion = (int)(version & 0x7fffffff);
			return r;
		}

		public string url { get; set; }
		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public int timeout { get; set; }
		public bool isDone { get { return m_done; } }
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public bool isNetworkError { get; private set; }
		// As the engine of the game's time has it: a failure to get an answer (an HTTP error status is not one).
		public bool isError { get { return isNetworkError; } }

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

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			// A repeated call hands back the first operation, where Unity throws an
			// InvalidOperationException because a request can be sent only once.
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
	}
}
