// Stand-in for the Unity engine: the one HTTP client behind WWW and UnityWebRequest (real requests, off the frame loop).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.StandIn
{
	internal static class Http
	{
		static readonly HttpClient s_client = new HttpClient(new HttpClientHandler
		{
			AutomaticDecompression = DecompressionMethods.All,
			UseCookies = false,
		})
		{
			Timeout = Timeout.InfiniteTimeSpan,
		};

		static int s_inFlight;

		// A request is in flight from its Task.Run until its WWW or UnityWebRequest is done.
		internal static void Begin()
		{
			Interlocked.Increment(ref s_inFlight);
		}

		internal static void End()
		{
			Interlocked.Decrement(ref s_inFlight);
		}

		// A frame starts once every request in flight has its answer (10 s at the most), so an answer arrives before the
		// next frame and every run takes the same path whatever the machine's load.
		internal static void WaitForAnswers()
		{
			SpinWait.SpinUntil(() => Volatile.Read(ref s_inFlight) == 0, 10000);
		}

		internal class Answer
		{
			public long status;
			public string reason = "";
			public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			public string networkError;
		}

		// Sends the request (the url goes through the host map first) and hands the body to receive in chunks.
		// Never throws: a failure comes back as networkError.
		internal static async Task<Answer> Fetch(string method, string url, byte[] body, IDictionary<string, string> headers,
			Action<long> contentLength, Func<byte[], int, bool> receive, byte[] buffer, CancellationToken cancel)
		{
			Answer answer = new Answer();
			try
			{
				string target = Hosts.Resolve(url);
				if (target.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					string path = Uri.UnescapeDataString(new Uri(target).LocalPath);
					if (!File.Exists(path))
					{
						answer.networkError = "Couldn't open file " + path;
						return answer;
					}
					byte[] bytes = File.ReadAllBytes(path);
					answer.status = 200;
					answer.reason = "OK";
					contentLength(bytes.Length);
					receive(bytes, bytes.Length);
					return answer;
				}
				using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), target))
				{
					if (body != null)
					{
						request.Content = new ByteArrayContent(body);
					}
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> h in headers)
						{
							if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
							{
								if (request.Content != null)
								{
									request.Content.Headers.Remove(h.Key);
									request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
								}
							}
							else
							{
								request.Headers.Remove(h.Key);
								request.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
						}
					}
					if (body != null && request.Content.Headers.ContentType == null)
					{
						request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					}
					using (HttpResponseMessage response = await s_client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel))
					{
						answer.status = (long)response.StatusCode;
						answer.reason = response.ReasonPhrase ?? "";
						answer.headers["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + answer.status + " " + answer.reason;
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
						{
							answer.headers[h.Key] = string.Join(", ", h.Value);
						}
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
						{
							answer.headers[h.Key] = string.Join(", ", h.Value);
						}
						if (response.Content.Headers.ContentLength.HasValue)
						{
							contentLength(response.Content.Headers.ContentLength.Value);
						}
						using (Stream stream = await response.Content.ReadAsStreamAsync(cancel))
						{
							int n;
							while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cancel)) > 0)
							{
								if (!receive(buffer, n))
								{
									break;
								}
							}
						}
					}
				}
			}
			catch (OperationCanceledException)
			{
				answer.networkError = "Request timeout";
			}
			catch (HttpRequestException e) when (e.InnerException is SocketException s && s.SocketErrorCode == SocketError.HostNotFound)
			{
				answer.networkError = "Cannot resolve destination host";
			}
			catch (HttpRequestException)
			{
				answer.networkError = "Cannot connect to destination host";
			}
			catch (Exception e)
			{
				answer.networkError = e.Message;
			}
			return answer;
		}
	}
}
