// Stand-in for the Photon client library (PUN classic): Photon.MonoBehaviour, PhotonView, and the hidden frame-loop handler.
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
	}
}

// No object is synchronised over the network here: every view belongs to this client.
public class PhotonView : Photon.MonoBehaviour
{
	public bool isMine
	{
		get { return true; }
	}

	public static PhotonView Get(Component component)
	{
		return component.GetComponent<PhotonView>();
	}
}

// Lives on the hidden "PhotonMono" object (kept across scenes) and hands what the server sent to the game each frame.
internal class PhotonHandler : UnityEngine.MonoBehaviour
{
	void Update()
	{
		PhotonNetwork.Dispatch();
	}

	void OnDestroy()
	{
		if (PhotonNetwork.handler == this)
		{
			PhotonNetwork.handler = null;
			PhotonNetwork.Disconnect();
		}
	}
}
