using System;
using UnityEngine;

/// <summary>
/// Window of the item box that shows what a sale brought: the gold got, the gold before and after.
/// The caller records the gold before the sale (OldGold), sets the OK button's callbacks (BtnYes)
/// and opens and closes the window.
/// </summary>
public class SaleResultUI : MonoBehaviour
{
	private const string WindowPath = "WindowAll";
	private const string ShieldPath = "Shield";
	private const string ButtonPath = "WindowAll/ButtonAll/";

	// OpenClose
	private CommonOpenClose m_openClose = null;

	// 入力シールド
	private InputShieldUI m_inputShield = null;

	// 売却額・売却前・売却後の所持金
	private UILabel m_saleGold = null;
	private UILabel m_oldGold = null;
	private UILabel m_newGold = null;

	#region -------- プロパティ
	/// <summary>OKボタン</summary>
	public GarbezaUIButton BtnYes { get; private set; }

	/// <summary>売却前の所持金</summary>
	public int OldGold { get; set; }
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
		Utility.FindChildAndComponentNullCheck(gameObject, WindowPath + "/SellGoldAll/Gold", out m_saleGold);
		Utility.FindChildAndComponentNullCheck(gameObject, WindowPath + "/OldGoldAll/Gold", out m_oldGold);
		Utility.FindChildAndComponentNullCheck(gameObject, WindowPath + "/NewGoldAll/Gold", out m_newGold);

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
	/// 売却額と売却前後の所持金を表示 (売却額は StaticGameVarbs.BoxSaleGold がまだ持っている間に)
	/// </summary>
	public void UpdatePrmAll()
	{
		int newGold = (StaticGameVarbs.PlayerUserStatus != null) ? StaticGameVarbs.PlayerUserStatus.Gold : OldGold;
		if (m_saleGold != null)
		{
			m_saleGold.text = string.Format("{0:N0}", StaticGameVarbs.BoxSaleGold);
		}
		if (m_oldGold != null)
		{
			m_oldGold.text = string.Format("{0:N0}", OldGold);
		}
		if (m_newGold != null)
		{
			m_newGold.text = string.Format("{0:N0}", newGold);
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
	public static SaleResultUI CreateUI(GameObject parentObj, string name = null)
	{
		if (string.IsNullOrEmpty(name))
		{
			name = "SaleResultUI";
		}
		GameObject obj = GarbezaUIUtility.CreateGameObject(name, parentObj, GameConst.VIEW_RESOURCE_PATH + "SaleResultUI");
		if (obj == null)
		{
			Console.LogError("Miss SaleResultUI Create");
			return null;
		}
		return Utility.SetComponent<SaleResultUI>(obj);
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
