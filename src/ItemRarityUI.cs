/*
 * Lights star sprites for an item's rarity, treating each direct child of this object as one star
 * slot in hierarchy order. Awake collects the sprites, and SetRarity enables the first slots up to
 * the rarity, giving base stars one sprite name and bonus stars another while disabling the rest.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アイテムのレアリティ★マークを管理するクラス.
/// </summary>
public class ItemRarityUI : MonoBehaviour
{
    //attachされたかどうか
    private bool m_isCanInitialize;
    
    
    //レアリティスプライトリスト.
    private List<UISprite> m_raritySpriteList = new List<UISprite>();
    
    
    
    
    //起動時処理.
    private void Awake()
    {
        // Children are added in transform order, which fixes each sprite's star index. A child
        // without a UISprite ends Awake early, keeping the sprites found so far but leaving the
        // flag false.
        foreach(Transform obj in transform)
		{
            UISprite getSprite = null;
            
            if (!Utility.ComponentNullCheck<UISprite>(obj.gameObject, 
                out getSprite)) return;
            
            
            //リストに追加.
            m_raritySpriteList.Add(getSprite);
        }
        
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
        
        // A rarity above the slot count only logs an error; the loop still runs and lights every
        // slot.
        if (rarity > m_raritySpriteList.Count)
            Console.LogError("Greater than Rarity = " + rarity +
                " spriteNum = " + m_raritySpriteList.Count, true);
                
        //ベースレア度.
        int getBaseRarity = rarity - addRarity;

        //レアリティの数だけ灯す.
        for (int i = 0; i < m_raritySpriteList.Count; i++)
        {
            // With rarity 5, a bonus of 2 and six slots, slots 0 to 2 get the base sprite, slots 3
            // and 4 get the bonus sprite, and slot 5 is disabled.
            if (i < rarity)
            {
                //毎回showしなくて済むので一応かんばん.
                m_raritySpriteList[i].enabled = true;
                
                if (i < getBaseRarity)
                {
                    //ベースレア度スプライト.
                    m_raritySpriteList[i].spriteName = "rarity_common_01";
                }
                else
                {
                    //Add./レアリティ分スプライト.
                    m_raritySpriteList[i].spriteName = "rarity_common_02";
                }
            }
            else
            {
                //表示しない.
                m_raritySpriteList[i].enabled = false;
            }
        }
	}
}
