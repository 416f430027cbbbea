/*
 * Fills and shows a window with one mission's details: title, scrolling description, first reward,
 * progress, deadline, and the receive and challenge buttons. Awake looks up every child part and
 * marks the window usable only when all are found; otherwise SetMission, Open and Close log an
 * error and do nothing. Button labels and visibility are set only in SetMission. Open and Close
 * animate through CommonOpenClose while an input shield blocks touches.
 */
using UnityEngine;
using System;

public class MissionDetailWindow : MonoBehaviour 
{
    private CommonOpenClose m_openClose;
    private GarbezaUIText m_titleText;

    // アイテムUI
    private GameObject m_goItemIconParent;
    private BaseIconUI m_icon;
    private GarbezaUIText m_periodText;
    private GarbezaUIText m_itemText;

    private GarbezaUIButton m_closeButton;
    private GarbezaUIButton m_receiveButton;
    private GarbezaUIButton m_challengeButton;
    private GameObject m_goAchievementParent;
    private GarbezaUIText m_achievementText;


    private UIScrollView m_scrollView;
    private GarbezaUIText m_scrollText;
    private BoxCollider m_scrollCollider;

    /// <summary>
    /// Last mission passed to SetMission, exposed through Mission.
    /// </summary>
    private MissionData m_missionData;
    private InputShieldUI m_frontShield;

    private GarbezaSystemText SystemText
    {
        get { return Toolbox.Get<GarbezaSystemText>(); }
    }

    private bool m_isCanInitialize;     //!< 初期化できるか

    #region プロパティ
    public CommonOpenClose OpenClose
    {
        get { return m_openClose; }
    }

    public GarbezaUIButton ReceiveButton
    {
        get { return m_receiveButton; }
    }

    public GarbezaUIButton CloseButton
    {
        get { return m_closeButton; }
    }

    public GarbezaUIButton ChallengeButton
    {
        get { return m_challengeButton; }
    }

    public MissionData Mission
    {
        get { return m_missionData; }
    }

    public BaseIconUI Icon
    {
        get { return m_icon; }
    }
    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        // Every failed lookup returns early, leaving m_isCanInitialize false.
        if(!Utility.ComponentNullCheck(gameObject, out m_openClose))
        {
            return;
        }

        if(!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "ReceiveButton", out m_receiveButton) 
            || !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "CloseAll/CloseButton", out m_closeButton)
            || !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "ChallengeButton", out m_challengeButton))
        {
            return;
        }

        if(!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(gameObject, "TitleAll/Title", out m_titleText))
        {
            return;
        }

        if(!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(gameObject, "ItemAll/Text", out m_itemText)
            || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(gameObject, "ItemAll/PeriodText", out m_periodText)
            || !Utility.FindChildNullCheck(transform, "ItemAll/IconPositon", out m_goItemIconParent))
        {
            return;
        }

        if(!Utility.FindChildNullCheck(transform, "AchievementAll", out m_goAchievementParent)
            || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_goAchievementParent, "Num", out m_achievementText))
        {
            return;
        }

        if(!Utility.FindChildAndComponentNullCheck<UIScrollView>(gameObject, "BodyAll/ScrollAll/ScrollView", out m_scrollView)
            || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_scrollView.gameObject, "Text", out m_scrollText)
            || !Utility.ComponentNullCheck(m_scrollText.gameObject, out m_scrollCollider))
        {
            return;
        }

        if(!Utility.FindChildAndComponentNullCheck<InputShieldUI>(gameObject, "FrontShield", out m_frontShield))
        {
            return;
        }

        m_isCanInitialize = true;
    }

    #endregion

    #region public メソッド

    /// <summary>
    /// ミッション情報の入ったデータを設定する
    /// </summary>
    public void SetMission(MissionData mission)
    {
        if(!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }

        if(mission == null)
        {
            Console.LogError("MissionData null");
            return;
        }

        m_missionData = mission;

        m_titleText.Text = mission.Title;
        UpdateScrollText(mission.Detail);

        // Each call removes the reward icon of the previous mission, so icons don't pile up under
        // the icon parent.
        if(m_icon != null)
        {
            Destroy(m_icon.gameObject);
            m_icon = null;
        }
        
        // Only the first reward item is shown; a mission without rewards just logs and keeps
        // whatever item text was shown before.
        if(mission.RewardItemList.Count > 0)
        {
            var item = mission.RewardItemList[0];

            m_icon = BaseIconUI.CreateUI(m_goItemIconParent, BaseIconUI.ICON_TYPE.M, item.Type);
            m_icon.SetItemData(item);

            // Ruby and Gold show their face value formatted by a separate text, while other items
            // show their count in the same reward template.
            if(item.Type != ItemType.Ruby && item.Type != ItemType.Gold)
            {
                m_itemText.Text = string.Format(SystemText.GetText("txt_mission_0005"), item.Name, item.Num);
            }
            else
            {
                string valueText = string.Format(SystemText.GetText("txt_sys_0029"), item.FaceValue);
                m_itemText.Text = string.Format(SystemText.GetText("txt_mission_0005"), item.Name, valueText);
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

            // ProgressType true shows one of two fixed texts depending on Clear; false shows a
            // count, for example ProgressNow 3 and ProgressTarget 10 filled into the counter
            // template.
            if(mission.ProgressType)
            {
                if(mission.State == MissionState.Clear)
                {
                    m_achievementText.SystemID = "txt_mission_0013";
                }
                else
                {
                    m_achievementText.SystemID = "txt_mission_0014";
                }
            }
            else
            {
                m_achievementText.Text = string.Format(SystemText.GetText("txt_mission_0007"), mission.ProgressNow, mission.ProgressTarget);
            }           
        }        

        // 期限表示.
        if(mission.State == MissionState.RewardReceived)
        {
            m_periodText.Text = SystemText.GetText("txt_mission_0004");
        }
        else if(mission.State == MissionState.Clear)
        {
            if(string.IsNullOrEmpty(mission.ForReceiveTime) == true)
            {
                m_periodText.Text = string.Empty;
            }
            else
            {
                m_periodText.Text = string.Format(SystemText.GetText("txt_mission_0009"), mission.ForReceiveTime);
            }
        }
        else
        {
            if(string.IsNullOrEmpty(mission.ForTime) == true)
            {
                m_periodText.Text = string.Empty;
            }
            else
            {
                m_periodText.Text = string.Format(SystemText.GetText("txt_mission_0010"), mission.ForTime);
            }
        }


        // 受け取るボタン
        if(mission.State != MissionState.Clear)
        {
            m_receiveButton.SystemID = "txt_sys_0001";
        }
        else
        {
            m_receiveButton.SystemID = "txt_mission_0006";
        }

        // 挑戦するボタン
        if(mission.State == MissionState.New || mission.State == MissionState.NotAchieved)
        {
            if(mission.ChallengeData == null)
            {
                m_challengeButton.gameObject.SetActive(false);
            }
            else
            {
                m_challengeButton.gameObject.SetActive(true);
            }
        }
        else
        {
            m_challengeButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ウィンドウを開く
    /// </summary>
    public void Open(Action finishCallback = null)
    {
        if(!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }

        // The shield goes up before the tween starts and comes down in the completion handler,
        // before finishCallback runs, so touches are blocked for the whole animation.
        m_frontShield.SetEnable(true, false);
        m_openClose.Open(() =>
        {
            m_frontShield.SetEnable(false);

            if(finishCallback != null)
            {
                finishCallback();
            }
        });
    }

    /// <summary>
    /// ウィンドウを閉じる
    /// </summary>
    public void Close(Action finishCallback = null)
    {
        if(!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }

        m_frontShield.SetEnable(true, false);
        // Same shield handling as Open; finishCallback is optional and runs after the shield is
        // lowered.
        m_openClose.Close(() =>
        {
            m_frontShield.SetEnable(false);

            if(finishCallback != null)
            {
                finishCallback();
            }
        });
    }

	#endregion

    private void UpdateScrollText(string text)
    {
        // UpdateParam runs before the label size is read, so the collider takes the label's size
        // for the new text.
        m_scrollText.Text = text;
        m_scrollText.UpdateParam();

        var size = new Vector3(m_scrollText.Label.width, m_scrollText.Label.height);
        m_scrollCollider.size = size;

        // The window is briefly set to the scale its open tween ends at, so ResetPosition measures
        // the scroll view at full size even when the window is closed or mid-animation; the
        // original scale is then restored.
        var scale = transform.localScale;
        transform.localScale = m_openClose.MyTweenScale.to;

        m_scrollView.ResetPosition();

        transform.localScale = scale;
    }
}
