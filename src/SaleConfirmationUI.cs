using System;
using UnityEngine;

/// <summary>
/// Yes/no window of the item box that asks before the picked items are sold, with their count and
/// the gold they fetch. The caller sets the buttons' callbacks (BtnYes, BtnNo) and opens and closes
/// the window.
/// </summary>
public class SaleConfirmationUI : MonoBehaviour
{
	private const string WindowPath = "WindowAll";
	private const string ShieldPath = "Shield";
	private const string ButtonPath = "WindowAll/ButtonAll/";

	// OpenClose
	private CommonOpenClose m_openClose = null;

	// 入力シールド
	private InputShieldUI m_inputShield = null;

	// 売却数・売却額
	private UILabel m_saleNum = null;
	private UILabel m_saleGold = null;

	#region -------- プロパティ
	/// <summary>はいボタン</summary>
	public GarbezaUIButton BtnYes { get; private set; }

	/// <summary>いいえボタン</summary>
	public GarbezaUIButton BtnNo { get; private set; }
	#endregion

	#region -------- Unity からのコールバック
	void Awake()
	{
		GarbezaUIButton button;
		if (Utility.FindChildAndComponentNullCheck(gameObject, ButtonPath + "YesButton", out button))
		{
			BtnYes = button;
			Utility.DisableMultipleInput(BtnYes);
		}
		if (Utility.FindChildAndComponentNullCheck(gameObject, ButtonPath + "NoButton", out button))
		{
			BtnNo = button;
			Utility.DisableMultipleInput(BtnNo);
		}

		Utility.FindChildAndComponentNullCheck(gameObject, WindowPath + "/SellNumAll/Num", out m_saleNum);
		Utility.FindChildAndComponentNullCheck(gameObject, WindowPath + "/SellGoldAll/Gold", out m_saleGold);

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
	#endregion

	#region -------- パブリックメソッド
	/// <summary>
	/// 売却数と売却額を表示
	/// </summary>
	public void UpdatePrmAll()
	{
		if (m_saleNum != null)
		{
			int count = (StaticGameVarbs.SelectMaterialItemList != null) ? StaticGameVarbs.SelectMaterialItemList.Count : 0;
			m_saleNum.text = count.ToString();
		}
		if (m_saleGold != null)
		{
			m_saleGold.text = string.Format("{0:N0}", StaticGameVarbs.BoxSaleGold);
		}
	}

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

	/// <summary>
	/// UI生成: プレハブから parentObj の下に作る
	/// </summary>
	public static SaleConfirmationUI CreateUI(GameObject parentObj, string name = null)
	{
		if (string.IsNullOrEmpty(name))
		{
			name = "SaleConfirmationUI";
		}
		GameObject obj = GarbezaUIUtility.CreateGameObject(name, parentObj, GameConst.VIEW_RESOURCE_PATH + "SaleConfirmationUI");
		if (obj == null)
		{
			Console.LogError("Miss SaleConfirmationUI Create");
			return null;
		}
		return Utility.SetComponent<SaleConfirmationUI>(obj);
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
