using UnityEngine;

/// <summary>
/// Yes/no window of the item box shown before items of high rarity are sold. The caller sets the
/// buttons' callbacks (BtnYes, BtnNo) and opens and closes the window.
/// </summary>
public class RarityConfirmationUI : YesNoWindowUI
{
	#region -------- Unity からのコールバック
	void Awake()
	{
		FindYesNoButtons();
		InitWindow();
	}
	#endregion

	#region -------- パブリックメソッド
	/// <summary>
	/// UI生成: プレハブから parentObj の下に作る
	/// </summary>
	public static RarityConfirmationUI CreateUI(GameObject parentObj, string name = null)
	{
		return CreateWindow<RarityConfirmationUI>(parentObj, name, GameConst.VIEW_RESOURCE_PATH);
	}
	#endregion
}
