using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace WWWKit
{
	/// <summary>
	/// One HTTP POST of form fields with extra headers, run as a coroutine on its owner.
	/// OnDone gets the finished WWW when it has no error, OnFail when it has one;
	/// when no answer comes within Timeout seconds (wall clock) the request is disposed and OnDisposed is called.
	/// </summary>
	public class WWWClient
	{
		readonly MonoBehaviour m_owner;
		readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();
		readonly Dictionary<string, string> m_data = new Dictionary<string, string>();

		public string Url { get; private set; }
		public ReqID RequestIdTag { get; set; }
		public float Timeout { get; set; }
		public int RetryCount { get; set; }
		public string Serial { get; set; }

		public Action<WWW> OnDone { get; set; }
		public Action<WWW> OnFail { get; set; }
		public Action OnDisposed { get; set; }

		public WWWClient(MonoBehaviour owner, string url)
		{
			m_owner = owner;
			Url = url;
			Timeout = 5.0f;
		}

		public void AddHeader(string name, string value)
		{
			m_headers[name] = value;
		}

		public void AddData(string name, string value)
		{
			m_data[name] = value;
		}

		public void Request()
		{
			m_owner.StartCoroutine(RequestRoutine());
		}

		IEnumerator RequestRoutine()
		{
			WWWForm form = new WWWForm();
			foreach (KeyValuePair<string, string> pair in m_data)
			{
				form.AddField(pair.Key, pair.Value);
			}
			Dictionary<string, string> headers = new Dictionary<string, string>(form.headers);
			foreach (KeyValuePair<string, string> pair in m_headers)
			{
				headers[pair.Key] = pair.Value;
			}

			WWW www = new WWW(Url, form.data, headers);
			Stopwatch watch = Stopwatch.StartNew();
			while (!www.isDone)
			{
				if (Timeout > 0f && watch.Elapsed.TotalSeconds > Timeout)
				{
					www.Dispose();
					if (OnDisposed != null)
					{
						OnDisposed();
					}
					yield break;
				}
				yield return null;
			}

			if (string.IsNullOrEmpty(www.error))
			{
				if (OnDone != null)
				{
					OnDone(www);
				}
			}
			else if (OnFail != null)
			{
				OnFail(www);
			}
		}
	}
}
