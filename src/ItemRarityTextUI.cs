/*
 * Shows an item's rarity as text split into a base value and a bonus, using two child text
 * components found in Awake. SetRarity does nothing but log an error unless both were found, and
 * SetEmptyText blanks both.
 */
using UnityEngine;

/// <summary>
/// アイテムのレアリティを文字で表示するクラス.
/// </summary>
public class ItemRarityTextUI : MonoBehaviour
{
    //ベース.
    private GarbezaUIText m_baseRarityText;
    //合成ボーナス.
    private GarbezaUIText m_addRarityText;
    
    //アタッチされたか.
    private bool m_isCanInitialize;



    //起動時処理.
    private void Awake()
    {
        // If either child is missing, Awake returns before setting the flag, and SetRarity then
        // refuses to run.
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(
            this.gameObject, "BaseRarity", out m_baseRarityText)) return;

        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(
            this.gameObject, "AddRarity", out m_addRarityText)) return;
        
        //初期化出来るように.
        m_isCanInitialize = true;
    }
    
    
    
    
    /// <summary>
    /// レアリティをセットします.
    /// </summary>
    public void SetRarity(int rarity, int addRarity)
    {
        //初期化処理を開始してないとはじく.
        if(!m_isCanInitialize)
        {
            Console.LogError("Not Start Initialize ", true);
            return;
        }
        
        //ベースレア度.
        int getBaseRarity = rarity - addRarity;
        // The base value is the total minus the bonus, so a rarity of 5 with a bonus of 2 shows
        // "3".
        m_baseRarityText.Text = string.Format("{0}", 
            getBaseRarity);
        
        
        //ボーナス.
        if (addRarity > 0)
        {
            // The bonus text comes from the system text template "txt_sys_0030", with the bonus
            // filled in as its argument.
            m_addRarityText.Text = string.Format(
                Toolbox.Get<GarbezaSystemText>().GetText("txt_sys_0030"), 
                addRarity);
        }
		else
		{
			//ボーナスがない時は表示しない.
            m_addRarityText.Text = string.Empty;
		}
    }
    
	/// <summary>
	/// 空のテキストをセットする.
	/// </summary>
	public void SetEmptyText()
	{
        // This method needs both text components to be bound, but unlike SetRarity it does not
        // check the initialization flag.
        m_baseRarityText.Text = string.Empty;
        m_addRarityText.Text = string.Empty;
	}
}
