// Stand-in for the Unity engine: WWW (a real HTTP request, run off the frame loop; done when the answer has arrived).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		volatile bool m_done;
		byte[] m_bytes = new byte[0];
		string m_error;
		Dictionary<string, string> m_headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		AssetBundle m_bundle;
		bool m_bundleMade;
		Texture2D m_texture;

		public WWW(string url) : this(url, null, null, -1)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, -1)
		{
		}

		// cacheVersion >= 0: a bundle download kept by Caching under that version.
		WWW(string url, byte[] postData, Dictionary<string, string> headers, int cacheVersion)
		{
			this.url = url;
			if (cacheVersion >= 0)
			{
				byte[] cached = Engine.CachedBundle(url, cacheVersion);
				if (cached != null)
				{
					m_bytes = cached;
					m_headers["STATUS"] = "HTTP/1.1 200 OK";
					m_done = true;
					return;
				}
			}
			Dictionary<string, string> sent = headers != null ? new Dictionary<string, string>(headers) : null;
			Http.Begin();
			Task.Run(() => Run(postData != null ? "POST" : "GET", postData, sent, cacheVersion));
		}

		async Task Run(string method, byte[] body, Dictionary<string, string> headers, int cacheVersion)
		{
			MemoryStream received = new MemoryStream();
			Http.Answer answer = await Http.Fetch(method, url, body, headers, n => { }, (b, n) => { received.Write(b, 0, n); return true; }, new byte[65536], m_cancel.Token);
			m_bytes = received.ToArray();
			m_headers = answer.headers;
			if (answer.networkError != null)
			{
				m_error = answer.networkError;
			}
			else if (answer.status >= 400)
			{
				m_error = answer.status + " " + answer.reason;
			}
			else if (cacheVersion >= 0)
			{
				Engine.CacheBundle(url, cacheVersion, m_bytes);
			}
			m_done = true;
			Http.End();
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, null, null, version);
		}

		public string url { get; private set; }
		public bool isDone { get { return m_done; } }
		public override bool keepWaiting { get { return !m_done; } }
		public string error { get { return m_done ? m_error : null; } }
		public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }

		public string text
		{
			get
			{
				if (!m_done)
				{
					return "";
				}
				string s = Encoding.UTF8.GetString(m_bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return m_done ? m_headers : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase); }
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (m_done && !m_bundleMade)
				{
					m_bundleMade = true;
					m_bundle = m_error == null ? Engine.LoadAssetBundle(m_bytes) : null;
				}
				return m_bundle;
			}
		}

		/// <summary>
		/// The texture is made once and kept, so a read before the download ends keeps an empty 2x2
		/// texture even after it arrives; Unity makes a new texture on each read.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				if (m_texture == null)
				{
					m_texture = new Texture2D(2, 2);
					if (m_done)
					{
						m_texture.LoadImage(m_bytes);
					}
				}
				return m_texture;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (m_done && tex != null)
			{
				tex.LoadImage(m_bytes);
			}
		}

		public void Dispose()
		{
			m_cancel.Cancel();
		}

		public static string UnEscapeURL(string s)
		{
			return WebUtility.UrlDecode(s);
		}
	}
}
