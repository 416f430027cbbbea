// Stand-in for the Unity engine: DownloadHandler and the kinds the game uses (buffer, script, asset bundle).
using System;
using System.IO;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine.Networking
{
	public abstract class DownloadHandler : IDisposable
	{
		internal byte[] m_buffer;
		volatile bool m_done;

		public bool isDone { get { return m_done; } }

		protected virtual byte[] GetData()
		{
			return null;
		}

		protected virtual string GetText()
		{
			byte[] d = GetData();
			if (d == null)
			{
				return null;
			}
			string s = Encoding.UTF8.GetString(d);
			return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
		}

		protected virtual bool ReceiveData(byte[] data, int dataLength)
		{
			return true;
		}

		protected virtual void ReceiveContentLength(int contentLength)
		{
		}

		protected virtual void CompleteContent()
		{
		}

		protected virtual float GetProgress()
		{
			return 0f;
		}

		public virtual void Dispose()
		{
		}

		// Called from the request as the answer arrives (off the frame loop).
		internal bool Receive(byte[] data, int length)
		{
			return ReceiveData(data, length);
		}

		internal void Length(long length)
		{
			ReceiveContentLength((int)Math.Min(length, int.MaxValue));
		}

		internal void Complete()
		{
			CompleteContent();
			m_done = true;
		}
	}

	public class DownloadHandlerBuffer : DownloadHandler
	{
		readonly MemoryStream m_stream = new MemoryStream();

		protected override bool ReceiveData(byte[] data, int dataLength)
		{
			m_stream.Write(data, 0, dataLength);
			return true;
		}

		protected override byte[] GetData()
		{
			return m_stream.ToArray();
		}
	}

	// For the game's own handlers: ReceiveData gets each chunk in the buffer given here.
	public class DownloadHandlerScript : DownloadHandler
	{
		public DownloadHandlerScript(byte[] preallocatedBuffer)
		{
			m_buffer = preallocatedBuffer;
		}
	}

	// The bundle is made from the downloaded bytes (a zip of text assets) when first asked for.
	public class DownloadHandlerAssetBundle : DownloadHandler
	{
		readonly MemoryStream m_stream = new MemoryStream();
		AssetBundle m_bundle;
		bool m_made;

		public DownloadHandlerAssetBundle(string url, uint version, uint crc)
		{
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (isDone && !m_made)
				{
					m_made = true;
					m_bundle = Engine.LoadAssetBundle(m_stream.ToArray());
				}
				return m_bundle;
			}
		}

		protected override bool ReceiveData(byte[] data, int dataLength)
		{
			m_stream.Write(data, 0, dataLength);
			return true;
		}

		protected override byte[] GetData()
		{
			return m_stream.ToArray();
		}
	}
}
