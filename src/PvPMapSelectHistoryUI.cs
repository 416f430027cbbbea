/*
 * Drives the age selection buttons of the map select screen. Awake maps each child GarbezaUIButton
 * to an AgeType by its object name and wires its finish callback to ClickAgeButtonCallback.
 * Initialize disables or hides ages that have no unlocked map. ChangeSelectAge moves the highlight
 * frame and scale tween from the previous age button to the new one, and both public methods only
 * log and return if Awake did not finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PvP;

/// <summary>
/// マップ選択のHistory部分(年代ボタン)
/// </summary>
public class PvPMapSelectHistoryUI : MonoBehaviour
{
    /// <summary>年代を押した時のコールバック</summary>
    public Action<AgeType> ClickAgeButtonCallback
    {
        private get;
        set;
    }
    #region クラス内構造体/クラス/Enum
    /// <summary>年代のボタンの付随した構造体</summary>
    private class AgeButton
    {
        public GarbezaUIButton m_button;
            
        public TweenAlpha   m_tweenAlpha;

        public TweenScale   m_tweenScale;
    }
    #endregion
    #region クラス内変数
    /// <summary>年代と年代ボタンのDictionary</summary>
    private Dictionary<AgeType, AgeButton> m_historyButtonDictionary = new Dictionary<AgeType, AgeButton>();

    /// <summary>現在選んでいる年代</summary>
    private AgeType m_currentSelectAge = AgeType.Length;

    /// <summary>Initilaize出来るか</summary>
    private bool m_isCanInitialize = false;
    #endregion

    #region メソッド
    /// <summary>アタッチ時呼び出される</summary>
    private void Awake()
    {
        // Buttons are keyed by the AgeType derived from their name. An unrecognized name maps to
        // AgeType.Length, and a later button that resolves to the same age replaces the earlier
        // entry.
        GarbezaUIButton[] garbezaButtons = gameObject.GetComponentsInChildren<GarbezaUIButton>();

        for(int i = 0; i < garbezaButtons.Length; ++ i)
        {
            AgeType ageType = ConvertAge(garbezaButtons[i].name);
            AgeButton ageButton = new AgeButton();

            ageButton.m_button = garbezaButtons[i];
            // Each button needs a TweenAlpha on Root/Frame and a TweenScale on itself; if one is
            // missing, Awake stops and the component stays unusable.
            if(!Utility.FindChildAndComponentNullCheck(ageButton.m_button.gameObject, "Root/Frame", out ageButton.m_tweenAlpha)) return;
            if(!Utility.ComponentNullCheck(ageButton.m_button.gameObject, out ageButton.m_tweenScale)) return;

            ageButton.m_tweenAlpha.gameObject.SetActive(false);
            // The age is recomputed from the clicked button's name when the click finishes, so the
            // object name decides the age that is reported.
            ageButton.m_button.FinishCallback = (button) =>
                                                {
                                                    if(ClickAgeButtonCallback != null)
                                                        ClickAgeButtonCallback(ConvertAge(button.name));
                                                };

            Utility.DisableMultipleInput(ageButton.m_button);

            m_historyButtonDictionary[ageType] = ageButton;
        }

        m_isCanInitialize = true;
    }

    /// <summary>初期化</summary>
    public void Initialize()
    {
        if(!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }
        
        // Only ages that have both a map group entry and a button are checked.
        List<AgeType> sortedAgeList = SelectMapList.AgeByGroupDict.Keys.ToList();

        for(int i = 0; i < sortedAgeList.Count; ++ i)
        {
            if (m_historyButtonDictionary.ContainsKey(sortedAgeList[i]) == false) continue;

            // An age counts as unlocked when any map in any of its groups has UnlockState set; the
            // loops stop at the first such map.
            bool isUnlock = false;
            List<MapGroupData> mapGroupList = SelectMapList.AgeByGroupDict[sortedAgeList[i]];

            for (int j = 0; j < mapGroupList.Count; j++)
            {
                List<MapData> maps = mapGroupList[j].Maps;

                for (int k = 0; k < maps.Count; k++)
                {
                    if (maps[k].UnlockState)
                    {
                        isUnlock = true;
                        break;
                    }
                }

                if (isUnlock) break;
            }

            // Locked ages keep their button visible but disabled, except AgeType.Another, whose
            // button is hidden.
            if (!isUnlock)
            {
                if (sortedAgeList[i] != AgeType.Another)
                    m_historyButtonDictionary[sortedAgeList[i]].m_button.SetEnable(false, true);
                else
                    m_historyButtonDictionary[sortedAgeList[i]].m_button.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>選んでいる年代の変更</summary>
    /// <param name="age">年</param>
    public void ChangeSelectAge(AgeType age)
    {
        if(!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }
        
        // Reselecting the current age does nothing. m_currentSelectAge starts at AgeType.Length,
        // so the first call has no previous button to reset unless some button name was
        // unrecognized.
        if(age == m_currentSelectAge) return;

        // The previous age's frame is hidden, its scale tween reversed and its button re-enabled.
        if(m_historyButtonDictionary.ContainsKey(m_currentSelectAge))
        {
            m_historyButtonDictionary[m_currentSelectAge].m_tweenAlpha.gameObject.SetActive(false);
            m_historyButtonDictionary[m_currentSelectAge].m_tweenScale.PlayReverse();
            m_historyButtonDictionary[m_currentSelectAge].m_button.SetEnable(true);
        }

        if(m_historyButtonDictionary.ContainsKey(age))
        {
            m_currentSelectAge = age;
            // The new age's frame restarts from full alpha with its tween at the start, and its
            // button is disabled so it cannot be pressed while selected.
            m_historyButtonDictionary[age].m_tweenAlpha.gameObject.SetActive(true);
            m_historyButtonDictionary[age].m_tweenAlpha.tweenFactor = 0;
            m_historyButtonDictionary[age].m_tweenAlpha.value = 1.0f;
            m_historyButtonDictionary[age].m_tweenAlpha.PlayForward();
            m_historyButtonDictionary[age].m_tweenScale.PlayForward();
            m_historyButtonDictionary[age].m_button.SetEnable(false);
        }
        else
        {
            // An age without a button is only logged, and m_currentSelectAge keeps its previous
            // value.
            Console.LogError("Illegal AgeType " + age);
        }
    }

    /// <summary>年代変換</summary>
    /// <param name="buttonName">ボタン名</param>
    private AgeType ConvertAge(string buttonName)
    {
        // Matches the object name exactly; any other name is logged and yields AgeType.Length.
        switch(buttonName)
        {
            case "Past":
                return AgeType.Past;
            case "Present":
                return AgeType.Present;
            case "Future":
                return AgeType.Future;
            case "Another":
                return AgeType.Another;
            default:
                Console.LogError("Illegal Button Name " + buttonName);
                return AgeType.Length;
        }
    }
        #endregion  // メソッド
}
