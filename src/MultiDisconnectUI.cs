/*
 * Shows a window telling the player that a multiplayer participant has disconnected, and who the
 * host is. Awake finds the open/close component on the same object, then the "Title", "Text" and
 * "OKButton" children, and wires the OK button to close the window. InitializeStatus must run
 * after Awake because it writes to the labels Awake found; it also stores the player's Photon id.
 * IsMatchUser later compares an incoming id with that stored id and opens the window only on a
 * match.
 */
using System;
using UnityEngine;

/// <summary>
/// マルチプレイプレイヤー切断表示ウインドウ.
/// </summary>
public class MultiDisconnectUI : MonoBehaviour
{
	#region PRIVATE MEMBER


	// プレイヤーのPhotonNetworkで設定されるID
	private int m_UserPhotonId;
	// プレイヤー名テキスト
	private UILabel m_UserNameLbl;
	// ホスト名テキスト
	private UILabel m_HostNameLbl;
	// OKボタン
	private GarbezaUIButton m_DoneButton;
	// ウインドウ開閉制御クラス
	private CommonOpenClose m_TwOpneClose;

	// プレイヤー名
	private string m_UserName = string.Empty;

	/// システムコールプロパティ
	private GarbezaSystemText SystemText { get { return Toolbox.Get<GarbezaSystemText>(); } }
	#endregion

	#region MONO_BEHAVIOUR
	/// <summary>
	/// 最初の起動時
	/// </summary>
	protected virtual void Awake()
	{

		// Without the open/close component, Awake stops before any child lookup, so no label or
		// button is assigned.
		if (!Utility.ComponentNullCheck(gameObject, out m_TwOpneClose)) { return; }

		string path = "Title";
		// 見出しラベル
		GameObject title;
		// A missing child is skipped and the remaining lookups still run; only a child that exists
		// but lacks the expected component ends Awake early.
		if (Utility.FindChildNullCheck(transform, path, out title))
		{
			if (!Utility.ComponentNullCheck(title, out m_UserNameLbl)) { return; }
		}

		path = "Text";
		// テキストラベル
		GameObject text;
		if (Utility.FindChildNullCheck(transform, path, out text))
		{
			if (!Utility.ComponentNullCheck(text, out m_HostNameLbl)) { return; }
		}


		path = "OKButton";
		// OKボタン
		GameObject ok;
		if (Utility.FindChildNullCheck(transform, path, out ok))
		{
			if (!Utility.ComponentNullCheck(ok, out m_DoneButton)) { return; }
			// The handler ignores the button argument and closes the window without a follow-up
			// callback.
			m_DoneButton.FinishCallback = (GarbezaUIButton) =>
            {
                Close();
            };
		}
	}
	#endregion

	#region PUBLIC METHOD

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="characterStatus"></param>
	public void InitializeStatus(CharaStatusData characterStatus, string hostName, bool isMyHost)
	{
		// A null status leaves the stored id as it was, which is zero if this method never
		// succeeded.
		if (characterStatus == null) { return; }

		// プレイヤーのPhotonIDを保存
		m_UserPhotonId = characterStatus.User.PhotonId;
		m_UserName = characterStatus.User.Name;
		// The system text for this key is used as a format string, with the player name as its
		// first argument.
		m_UserNameLbl.text = string.Format(SystemText.GetText("txt_common_multi_008"), m_UserName);

		// When the local player is the host, hostName is not used.
		if (isMyHost)
		{
			// 自分がホストなら
			m_HostNameLbl.text = SystemText.GetText("txt_common_multi_010");
		}
		else
		{
			m_HostNameLbl.text = string.Format(SystemText.GetText("txt_common_multi_009"), hostName);
		}
	}
	/// <summary>
	/// 同IDユーザーか比較
	/// </summary>
	/// <param name="targetPhotonId"></param>
	/// <param name="openCallback">もし画面表示されていなかったら呼びたいCallBackメゾット</param>
	public void IsMatchUser(int targetPhotonId, Action openCallback = null)
	{
		// The callback goes to Open as its finish callback, so it runs only when the ids are
		// equal.
		if (m_UserPhotonId == targetPhotonId) { Open(openCallback); }
	}

	/// <summary>
	/// 開く.
	/// </summary>
	public void Open(Action finishCallback = null)
	{
		m_TwOpneClose.Open(finishCallback);
	}
	/// <summary>
	/// 閉じる.
	/// </summary>
    public void Close(Action finishCallback = null)
	{
		// The wrapper checks for null, so the open/close component always receives a non-null
		// delegate.
		m_TwOpneClose.Close(() =>
		{
			if (finishCallback != null) { finishCallback(); }
		});
	}
	#endregion
}
