using System;
using UnityEngine;

/// <summary>
/// Base of the small pop-up windows made from a prefab with a "WindowAll" child (CommonOpenClose) and
/// a "Shield" child (InputShieldUI): starts closed, opens and closes the window with the shield on
/// while it is shown.
/// </summary>
public abstract class OpenCloseWindowUI : MonoBehaviour
{
	protected const string WindowPath = "WindowAll";
	protected const string ShieldPath = "Shield";
	protected const string ButtonPath = "WindowAll/ButtonAll/";

	// OpenClose
	protected CommonOpenClose m_openClose = null;

	// 入力シールド
	protected InputShieldUI m_inputShield = null;

	#region -------- パブリックメソッド
	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="finishCallback">開き終わったら</param>
	public void Open(Action finishCallback = null)
	{
		if (m_inputShield != null)
		{
			m_inputShield.SetEnable(true);
		}
		if (m_openClose == null)
		{
			if (finishCallback != null) finishCallback();
			return;
		}
		m_openClose.gameObject.SetActive(true);
		OnWindowShown();
		m_openClose.Open(finishCallback);
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	/// <param name="finishCallback">閉じ終わったら</param>
	public void Close(Action finishCallback = null)
	{
		if (m_openClose == null)
		{
			Closed(finishCallback);
			return;
		}
		m_openClose.Close(() => Closed(finishCallback));
	}

	/// <summary>
	/// このオブジェクトと子のdepthをオフセット分だけ加算する
	/// </summary>
	public void ZtoDepth(int Offset = 0)
	{
		GarbezaUIUtility.ZtoDepth(gameObject, Offset);
	}
	#endregion

	#region -------- 派生クラス向け
	/// <summary>
	/// Awake の最後に呼ぶ: シールドとウィンドウを探し、閉じた状態で始める
	/// </summary>
	protected void InitWindow()
	{
		Utility.FindChildAndComponentNullCheck(gameObject, ShieldPath, out m_inputShield);
		if (Utility.FindChildAndComponentNullCheck(gameObject, WindowPath, out m_openClose))
		{
			// 閉じた状態で始める
			m_openClose.gameObject.SetActive(false);
		}
		if (m_inputShield != null)
		{
			m_inputShield.SetEnable(false);
		}
	}

	/// <summary>
	/// ウィンドウを表示にしてから開き始める前に呼ばれる
	/// </summary>
	protected virtual void OnWindowShown()
	{
	}

	/// <summary>
	/// ボタンを探して多重入力を防ぐ。無ければ null
	/// </summary>
	protected GarbezaUIButton FindButton(string path)
	{
		GarbezaUIButton button;
		if (!Utility.FindChildAndComponentNullCheck(gameObject, path, out button))
		{
			return null;
		}
		Utility.DisableMultipleInput(button);
		return button;
	}

	/// <summary>
	/// UI生成: プレハブ (resourcePath + 型名) から parentObj の下に作る
	/// </summary>
	protected static T CreateWindow<T>(GameObject parentObj, string name, string resourcePath) where T : OpenCloseWindowUI
	{
		string typeName = typeof(T).Name;
		if (string.IsNullOrEmpty(name))
		{
			name = typeName;
		}
		GameObject obj = GarbezaUIUtility.CreateGameObject(name, parentObj, resourcePath + typeName);
		if (obj == null)
		{
			Console.LogError("Miss " + typeName + " Create");
			return null;
		}
		return Utility.SetComponent<T>(obj);
	}
	#endregion

	private void Closed(Action finishCallback)
	{
		if (m_openClose != null)
		{
			m_openClose.gameObject.SetActive(false);
		}
		if (m_inputShield != null)
		{
			m_inputShield.SetEnable(false);
		}
		if (finishCallback != null)
		{
			finishCallback();
		}
	}
}

/// <summary>
/// Base of the pop-up windows with a yes and a no button under "WindowAll/ButtonAll/".
/// </summary>
public abstract class YesNoWindowUI : OpenCloseWindowUI
{
	/// <summary>はいボタン</summary>
	public GarbezaUIButton BtnYes { get; private set; }

	/// <summary>いいえボタン</summary>
	public GarbezaUIButton BtnNo { get; private set; }

	/// <summary>
	/// はい・いいえボタンを探す (Awake で InitWindow より前に)
	/// </summary>
	protected void FindYesNoButtons()
	{
		BtnYes = FindButton(ButtonPath + "YesButton");
		BtnNo = FindButton(ButtonPath + "NoButton");
	}
}
