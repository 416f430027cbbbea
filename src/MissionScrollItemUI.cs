/*
 * Drives one row of the mission scroll list: new and clear marks, title, first reward with its
 * icon, progress, and a remaining-time line for limited offers. Create builds the row from a
 * prefab under a parent and attaches this component. Awake finds the parts, and Initialize fills
 * them from a MissionData only if all were found. Tapping the row or its reward icon raises
 * ClickCallback with this row, which MissionBoard passes on.
 */
using UnityEngine;
using System;

public class MissionScrollItemUI : MonoBehaviour 
{
    private UISprite m_newMark;
    private UISprite m_clearMark;

    private GarbezaUIText m_missionTitleText;
    private GarbezaUIText m_rewardText;

    private GameObject m_goRewardIconParent;
    private BaseIconUI m_icon;

    private GameObject m_goAchievementParent;
    private GarbezaUIText m_achievementText;

    private GameObject m_goTimeLeftParent;
    private GarbezaUIText m_timeLeftText;

    private GarbezaUIButton m_button;

    private MissionData m_missionData;

    private bool m_isCanInitialize;     //!< 初期化できるか

    /// <summary>
    /// Read when the button finishes its tap, not when Initialize runs, so it may be set before or
    /// after.
    /// </summary>
    public Action<MissionScrollItemUI> ClickCallback
    {
        private get;
        set;
    }

    public MissionData Mission
    {
        get { return m_missionData; }
    }

    private GarbezaSystemText SystemText
    {
        get { return Toolbox.Get<GarbezaSystemText>(); }
    }

    #region MonoBehaviour

    private void Awake()
    {
        if(!Utility.FindChildAndComponentNullCheck<UISprite>(gameObject, "Root/MarkAll/New", out m_newMark) 
            || !Utility.FindChildAndComponentNullCheck<UISprite>(gameObject, "Root/MarkAll/Clear", out m_clearMark))
        {
            return;
        }

        if(!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(gameObject, "Root/TitleAll/TitleText", out m_missionTitleText) 
            || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(gameObject, "Root/RewardAll/RewardText", out m_rewardText)
            || !Utility.FindChildNullCheck(transform, "Root/RewardAll/IconPosition", out m_goRewardIconParent))
        {
            return;
        }

        if(!Utility.FindChildNullCheck(transform, "Root/AchievementAll", out m_goAchievementParent)
            || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_goAchievementParent, "Num", out m_achievementText))
        {
            return;
        }

        if(!Utility.FindChildNullCheck(transform, "Root/TimeLeftAll", out m_goTimeLeftParent)
            || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_goTimeLeftParent, "Text", out m_timeLeftText))
        {
            return;
        }

        // The button sits on the row object itself, so the whole row is the tap target.
        if(!Utility.ComponentNullCheck<GarbezaUIButton>(gameObject, out m_button))
        {
            return;
        }

        m_isCanInitialize = true;
    }

    #endregion

    #region static メソッド

    /// <summary>
    /// 作成
    /// </summary>
    public static MissionScrollItemUI Create(GameObject parent, string objName = "MissionScrollItemUI")
    {
        // When the prefab can't be created, an error is logged and the caller receives null.
        var go = GarbezaUIUtility.CreateGameObject(objName, parent, "2D/Parts/ScrollMenu/MissionScroll_Org");

        if(go == null)
        {
            Console.LogError("Miss MissionScrollItemUI Create");
            return null;
        }

        var component = Utility.SetComponent<MissionScrollItemUI>(go);

        return component;
    }

    #endregion

    #region public メソッド

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize(MissionData mission, bool isLimitedTimeOffer)
    {
        if(!m_isCanInitialize)
        {
            Console.LogError("Not Start Initialize");
            return;
        }

        if(mission == null)
        {
            Console.LogError("MissionData null");
            return;
        }

        // Stored first, so Mission returns this data even if a later step stops early.
        m_missionData = mission;

        // An unknown state logs and returns before anything else is set, leaving the row showing
        // its previous mission's texts while m_missionData already points to the new one.
        switch(mission.State)
        {
            case MissionState.New:
                m_newMark.gameObject.SetActive(true);
                m_clearMark.gameObject.SetActive(false);
                break;
                
            case MissionState.Clear:
                m_newMark.gameObject.SetActive(false);
                m_clearMark.gameObject.SetActive(true);
                break;

            case MissionState.NotAchieved:
            case MissionState.RewardReceived:
                m_newMark.gameObject.SetActive(false);
                m_clearMark.gameObject.SetActive(false);
                break;

            default:
                Console.LogError("Illegal MissionState = " + mission.State);
                return;
        }


        // A reused row destroys its previous mission's icon before a new one is made.
        if(m_icon != null)
        {
            Destroy(m_icon.gameObject);
            m_icon = null;
        }

        m_missionTitleText.Text = mission.Title;

        if(mission.RewardItemList.Count > 0)
        {
            var item = mission.RewardItemList[0];

            m_icon = BaseIconUI.CreateUI(m_goRewardIconParent, BaseIconUI.ICON_TYPE.M, item.Type);
            m_icon.SetItemData(item);
            // Tapping the reward icon clicks the row button, so both lead to the same
            // ClickCallback.
            m_icon.InputUI.ClickCallback = (input) =>
            {
                // ボタンを押したことにする
                m_button.Click();
            };

            // Ruby and Gold show a face value built from a second text; other items show Name and
            // Num.
            if(item.Type != ItemType.Ruby && item.Type != ItemType.Gold)
            {
                m_rewardText.Text = string.Format(SystemText.GetText("txt_mission_0005"), item.Name, item.Num);
            }
            else
            {
                string valueText = string.Format(SystemText.GetText("txt_sys_0029"), item.FaceValue);
                m_rewardText.Text = string.Format(SystemText.GetText("txt_mission_0005"), item.Name, valueText);
            }
        }
        else
        {
            Console.LogErrorFormat("MissionID = {0} RewardItemList.Count = 0", mission.Id);
        }

        // 既に受け取ってる場合は隠す
        if(mission.State == MissionState.RewardReceived)
        {
            m_goAchievementParent.SetActive(false);
        }
        else
        {
            m_goAchievementParent.SetActive(true);

            // Same progress rules as the detail window, but with different fixed texts when
            // ProgressType is true; otherwise, for example, ProgressNow 4 and ProgressTarget 5 go
            // into the counter template.
            if(mission.ProgressType)
            {
                if(mission.State == MissionState.Clear)
                {
                    m_achievementText.SystemID = "txt_mission_0008";
                }
                else
                {
                    m_achievementText.SystemID = "txt_mission_0012";
                }              
            }
            else
            {
                m_achievementText.Text = string.Format(SystemText.GetText("txt_mission_0007"), mission.ProgressNow, mission.ProgressTarget);
            }
        }

        // スペシャル オファー
        if(isLimitedTimeOffer)
        {
            // Cleared limited missions show the receive deadline, others the challenge deadline;
            // unlike the detail window, an empty string is still passed into the template.
            m_goTimeLeftParent.gameObject.SetActive(true);

            if(mission.State != MissionState.Clear)
            {
                m_timeLeftText.Text = string.Format(SystemText.GetText("txt_mission_0010"), mission.ForTime);
            }
            else
            {
                m_timeLeftText.Text = string.Format(SystemText.GetText("txt_mission_0009"), mission.ForReceiveTime);
            }
        }
        else
        {
            m_goTimeLeftParent.gameObject.SetActive(false);
        }

        // Reassigned on every Initialize, so a reused row keeps a single handler.
        m_button.FinishCallback = (button) =>
        {
            if(ClickCallback != null)
            {
                ClickCallback(this);
            }
        };
        
        Utility.DisableMultipleInput(m_button);
    }

	#endregion
}
