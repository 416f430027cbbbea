using UnityEngine;

/// <summary>
/// Window of the item box that shows what a sale brought: the gold got, the gold before and after.
/// The caller records the gold before the sale (OldGold), sets the OK button's callbacks (BtnYes)
/// and opens and closes the window.
/// </summary>
public class SaleResultUI : OpenCloseWindowUI
{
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
		BtnYes = FindButton(ButtonPath + "YesButton");

		Utility.FindChildAndComponentNullCheck(gameObject, WindowPath + "/SellGoldAll/Gold", out m_saleGold);
		Utility.FindChildAndComponentNullCheck(gameObject, WindowPath + "/OldGoldAll/Gold", out m_oldGold);
		Utility.FindChildAndComponentNullCheck(gameObject, WindowPath + "/NewGoldAll/Gold", out m_newGold);

		InitWindow();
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
	/// UI生成: プレハブから parentObj の下に作る
	/// </summary>
	public static SaleResultUI CreateUI(GameObject parentObj, string name = null)
	{
		return CreateWindow<SaleResultUI>(parentObj, name, GameConst.VIEW_RESOURCE_PATH);
	}
	#endregion
}
