using System.IO;
using UnityEngine.Networking;

/// <summary>
/// Download handler that writes the received bytes straight to a file (created anew), so the file
/// is complete once the request is done.
/// </summary>
public class FileDownloadHandler : DownloadHandlerScript
{
	readonly FileStream m_stream;

	public FileDownloadHandler(string path, byte[] buffer) : base(buffer)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		m_stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete, 1);
	}

	protected override bool ReceiveData(byte[] data, int dataLength)
	{
		if (data == null || dataLength <= 0)
		{
			return false;
		}
		m_stream.Write(data, 0, dataLength);
		return true;
	}

	protected override void CompleteContent()
	{
		m_stream.Flush();
		m_stream.Dispose();
	}
}
