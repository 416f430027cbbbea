using UnityEngine;

/// <summary>
/// Yes/no window of the item box that asks before the picked items are sold, with their count and
/// the gold they fetch. The caller sets the buttons' callbacks (BtnYes, BtnNo) and opens and closes
/// the window.
/// </summary>
public class SaleConfirmationUI : YesNoWindowUI
{
	// 売却数・売却額
	private UILabel m_saleNum = null;
	private UILabel m_saleGold = null;

	#region -------- Unity からのコールバック
	void Awake()
	{
		FindYesNoButtons();

		Utility.FindChildAndComponentNullCheck(gameObject, WindowPath + "/SellNumAll/Num", out m_saleNum);
		Utility.FindChildAndComponentNullCheck(gameObject, WindowPath + "/SellGoldAll/Gold", out m_saleGold);

		InitWindow();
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
	/// UI生成: プレハブから parentObj の下に作る
	/// </summary>
	public static SaleConfirmationUI CreateUI(GameObject parentObj, string name = null)
	{
		return CreateWindow<SaleConfirmationUI>(parentObj, name, GameConst.VIEW_RESOURCE_PATH);
	}
	#endregion
}
