using UnityEngine;
using System;

public class PluginCatchMessage : MonoBehaviour
{
	private System.Action<string> m_FinishCallback;

	[SerializeField] private string m_ClipboardMessage;

	public void SetCatchMessageCallback( System.Action<string> callback = null )
	{
		m_FinishCallback = callback;
	}

	public void OnClipboardCallback(string catchMessage)
	{
		m_ClipboardMessage = (string)catchMessage;

		#if UNITY_EDITOR
		Debug.Log ("OnClipboardCallback");
		#endif

		if (m_FinishCallback != null) {
			m_FinishCallback(m_ClipboardMessage);
		}
	}
}
