/*
 * Binds a sale box panel's buttons, its count and gold labels, and three sub-window components
 * during Awake, then draws those labels from shared static game state. Awake looks up each child
 * by path and stops at the first one that is missing, so every property it would have set after
 * that stays null. Each sub-window is taken from the hierarchy when present and created under
 * BoxSubWindowAll when absent. SetPrmInit zeroes the shared sale gold and then refreshes both
 * labels through UpdatePrmAll.
 */
using UnityEngine;

public class ItemListBoxUI : MonoBehaviour
{
    public GarbezaUIButton SaleBtn { get; private set; }
    public GarbezaUIButton ResetBtn { get; private set; }
	
	public UILabel SaleNum { get; private set; }
	public UILabel GoldNum { get; private set; }
	
	public RarityConfirmationUI RarityConfirmation { get; private set; }
	public SaleConfirmationUI SaleConfirmation { get; private set; }
	public SaleResultUI       SaleResult { get; private set; }

	
	private void Awake()
	{
        GarbezaUIButton getGarbezaUIButton;
        UILabel getNum;
        GameObject getObj;
        
        // Each failed lookup returns from Awake, so this property, every later label and all three
        // sub-windows stay unset.
        if (!Utility.FindChildNullCheck(gameObject.transform,
            "BoxSell", out getObj)) return;
        if (!Utility.ComponentNullCheck<GarbezaUIButton>(getObj,
            out getGarbezaUIButton)) return;
        SaleBtn = getGarbezaUIButton;


        if (!Utility.FindChildNullCheck(gameObject.transform,
            "BoxReset", out getObj)) return;
        if (!Utility.ComponentNullCheck<GarbezaUIButton>(getObj,
            out getGarbezaUIButton)) return;
        ResetBtn = getGarbezaUIButton;


        if (!Utility.FindChildNullCheck(gameObject.transform,
            "BoxListTextAll/SellNumAll/SellNumNum", out getObj)) return;
        if (!Utility.ComponentNullCheck<UILabel>(getObj,
            out getNum)) return;
        SaleNum = getNum;


        if (!Utility.FindChildNullCheck(gameObject.transform,
            "BoxListTextAll/SellGoldAll/Gold", out getObj)) return;
        if (!Utility.ComponentNullCheck<UILabel>(getObj,
            out getNum)) return;
        GoldNum = getNum;
        
        if (!Utility.FindChildNullCheck(gameObject.transform,
            "BoxSubWindowAll", out getObj)) return;
        // Parent for any sub-window that has to be created; if BoxSubWindowAll is missing, Awake
        // stops before any sub-window exists.
        GameObject _rootObj = getObj;
        
        // A false result here does not end Awake; the else branch creates the window under the
        // root instead, while a found object lacking the component still returns.
        if (Utility.FindChildNullCheckThrough(gameObject.transform,
            "BoxSubWindowAll/RarityConfirmationUI", out getObj))
        {
            RarityConfirmationUI _getUIObj;
            if (!Utility.ComponentNullCheck<RarityConfirmationUI>(getObj,
                out _getUIObj)) return;
            RarityConfirmation = _getUIObj;
        }
        else
        {
            RarityConfirmation = RarityConfirmationUI.CreateUI(
                _rootObj, "RarityConfirmationUI");
        }
        
        
        if (Utility.FindChildNullCheckThrough(gameObject.transform,
            "BoxSubWindowAll/SaleConfirmationUI", out getObj))
        {
            SaleConfirmationUI _getUIObj;
            if (!Utility.ComponentNullCheck<SaleConfirmationUI>(getObj,
                out _getUIObj)) return;
            SaleConfirmation = _getUIObj;
        }
        else
        {
            SaleConfirmation = SaleConfirmationUI.CreateUI(
                _rootObj, "SaleConfirmationUI");
        }

        
        
        if (Utility.FindChildNullCheckThrough(gameObject.transform,
            "BoxSubWindowAll/SaleResultUI", out getObj))
        {
            SaleResultUI _getUIObj;
            if (!Utility.ComponentNullCheck<SaleResultUI>(getObj,
                out _getUIObj)) return;
            SaleResult = _getUIObj;
        }
        else
        {
            SaleResult = SaleResultUI.CreateUI(
                _rootObj, "SaleResultUI");	
        }
        
        // This line is reached only when all three windows are set; SaleResult is given an offset
        // five lower than the two confirmation windows.
        RarityConfirmation.ZtoDepth(0);              //親Widget繋がりで+5 5
        SaleConfirmation.ZtoDepth(0);                //親Widget繋がりで+5 5
        SaleResult.ZtoDepth(-5);                     //親Widget繋がりで+5 0
	}
	
	//起動時処理.
	private void Start()
	{
		
	}
	
	
	private void Update()
	{
		
	}

	public void SetPrmInit()
	{
		// Clearing the accumulated sale gold first means the refresh below shows zero gold.
		StaticGameVarbs.BoxSaleGold = 0;
		
		UpdatePrmAll();
	}
	
	
	public void UpdatePrmAll()
	{
		UpdateSaleNum();
		UpdateGold();
	}

	
    public void UpdateSaleNum()
    {
		// The selected material count is shown against a fixed capacity of 50, so 12 selected
		// items read "12/50".
		int getCount = StaticGameVarbs.SelectMaterialItemList.Count;
		int getMaxCount = 50;
		
		
		// Awake may have returned before binding this label, so the update is skipped rather than
		// failing.
		if (SaleNum == null) return;
		SaleNum.text = getCount + "/" + getMaxCount;
    }
    
    public void UpdateGold()
    {
		if (GoldNum == null) return;
		// N0 groups thousands and drops decimals, so 1234567 is shown as "1,234,567" under a
		// culture that uses comma separators.
		GoldNum.text = string.Format("{0:N0}", 
			StaticGameVarbs.BoxSaleGold);

    }
}
