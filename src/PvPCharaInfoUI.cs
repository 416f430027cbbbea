/*
 * Shows one multiplayer character's level, weapon and costume rarity, and icon, using child
 * objects that Awake looks up by path. Initilaize fills these from a MultiCharacterData and takes
 * the icon texture only from StaticGameVarbs.CharaIconTexCache, while SetEmptyParameter blanks
 * them. Both only log and return unless Awake found every required child.
 */
using System;
using UnityEngine;

/// <summary>
/// PvPマルチのキャラ情報UI
/// </summary>
public class PvPCharaInfoUI : MonoBehaviour
{
#region クラス内変数/定数
    /// <summary>Lv</summary>
    private GarbezaUIText m_lvText;

    /// <summary>武器レアリティ</summary>
    private ItemRarityTextUI m_weaponRarity;

    /// <summary>衣装レアリティ</summary>
    private ItemRarityTextUI m_costumeRarity;

    /// <summary>アイコン</summary>
    private UITexture m_icon;

    /// <summary>Initilaize出来るか</summary>
    private bool m_isCanInitialize = false;
#endregion

    #region メソッド
        /// <summary>アタッチ時呼び出される</summary>
        private void Awake()
        {
            if(!Utility.FindChildAndComponentNullCheck(gameObject, "LvAll/LvNum", out m_lvText)) return;
            if(!Utility.FindChildAndComponentNullCheck(gameObject, "WeaponRarityAll", out m_weaponRarity)) return;
            if(!Utility.FindChildAndComponentNullCheck(gameObject, "CostumeRarityAll", out m_costumeRarity)) return;

            // The icon is optional: without an IconAll child, m_icon stays null and the icon steps
            // are skipped. An IconAll that lacks Icon, however, stops Awake before the ready flag
            // is set.
            GameObject iconAll = Utility.FindGameObjectInChildren(gameObject, "IconAll");

            if(iconAll != null)
            {
                if(!Utility.FindChildAndComponentNullCheck(iconAll, "Icon", out m_icon)) return;
            }

            m_isCanInitialize = true;
        }

        /// <summary>初期化</summary>
        /// <param name="charaData">キャラデータ</param>
        public void Initilaize(MultiCharacterData charaData)
        {
            if(!m_isCanInitialize)
            {
                Console.LogError("Not Initialize");
                return;
            }
            
            if (charaData == null)
            {
                Console.LogError("charaData null");
                return;
            }

            m_lvText.Text           = string.Format("{0}", charaData.Level);
            m_weaponRarity.SetRarity(charaData.WRarity, charaData.WEvoRank);
            m_costumeRarity.SetRarity(charaData.CRarity, charaData.CEvoRank);

            // アイコン取得
            if(m_icon != null)
            {
                // No texture is loaded here. An icon name missing from the cache clears the
                // texture instead of keeping the previous character's icon.
                if (StaticGameVarbs.CharaIconTexCache.ContainsKey(charaData.IconName))
                {
                    m_icon.mainTexture = StaticGameVarbs.CharaIconTexCache[charaData.IconName];
                }
                else
                {
                    m_icon.mainTexture = null;
                    Console.LogError("Not CharaIconTexCache : IconName = " + charaData.IconName);
                }
            }
        }

        /// <summary>
        /// Clears every displayed value so the slot shows no character; it needs the same
        /// successful Awake as Initilaize.
        /// </summary>
        public void SetEmptyParameter()
        {
            if(!m_isCanInitialize)
            {
                Console.LogError("Not Initialize");
                return;
            }

            m_lvText.Text = string.Empty;
            m_weaponRarity.SetEmptyText();
            m_costumeRarity.SetEmptyText();

            if (m_icon != null)
            {
                m_icon.mainTexture = null;
            }
        }
    #endregion
}
