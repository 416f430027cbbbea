/*
 * Shows the player's missions in a scroll list split over three tabs: limited offers, normal
 * missions and received rewards. Awake finds the tab buttons, scroll view, grid and empty-list
 * text, and Initialize runs only if all were found. Initialize wires the tabs and opens the
 * limited tab when it has missions, the normal tab otherwise. ReInitializeScroll then fills a
 * reused pool of MissionScrollItemUI rows from the matching list in StaticGameVarbs.MyMissionList.
 * Row clicks are passed up through ClickCallback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MissionBoard : MonoBehaviour 
{
    /// <summary>
    /// Indexed by TabType, so this order must match the enum order; each name builds the ON and OFF
    /// button paths under TabAll.
    /// </summary>
    private static readonly string[] TabTypeNames =
    {
        "LimitedTab",
        "NormalTab",
        "ReceiveTab",
    }; 

    private UIScrollView m_scrollView;
    private UIGrid m_grid;
    private GarbezaUIText m_listEmptyText;

    private TabType m_currentTab;
    /// <summary>
    /// One Tab per TabType value; NumOfType is the count and not a real tab.
    /// </summary>
    private Tab[] m_tabs = new Tab[(int)TabType.NumOfType];

    /// <summary>
    /// Row pool shared by all tabs; it only grows, and rows beyond the current list are hidden
    /// instead of destroyed.
    /// </summary>
    private List<MissionScrollItemUI> m_itemList = new List<MissionScrollItemUI>();
    
    /// <summary>
    /// クリックコールバック
    /// </summary>
    public Action<MissionScrollItemUI> ClickCallback
    {
        private get;
        set;
    }

    private GarbezaSystemText SystemText
    {
        get { return Toolbox.Get<GarbezaSystemText>(); }
    }

    private bool m_isCanInitialize;     //!< 初期化できるか

    #region MonoBehaviour

    private void Awake()
    {
        for(int index = 0; index < (int)TabType.NumOfType; ++index)
        {
            m_tabs[index] = new Tab();

            string onPath = "TabAll/" + TabTypeNames[index] + "ONAll";
            string offPath = "TabAll/" + TabTypeNames[index] + "OFFAll";

            // Stops at the first tab with a missing button, leaving m_isCanInitialize false so
            // Initialize refuses to run.
            if(!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, onPath, out m_tabs[index].m_onButton)
                || !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, offPath, out m_tabs[index].m_offButton))
            {
                return;
            }
        }

        if(!Utility.FindChildAndComponentNullCheck<UIScrollView>(gameObject, "BaseAll/ScrollAll/ScrollView", out m_scrollView)
            || !Utility.FindChildAndComponentNullCheck<UIGrid>(m_scrollView.gameObject, "Grid", out m_grid)
            || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>(gameObject, "BaseAll/ScrollAll/Text", out m_listEmptyText))
        {
            return;
        }

        m_isCanInitialize = true;
    }

    #endregion

    #region public メソッド

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize()
    {
        if(!m_isCanInitialize)
        {
            Console.LogError("Not Initialize");
            return;
        }

        TabTapSetting(m_tabs[(int)TabType.LimitedTimeOffer]);
        TabTapSetting(m_tabs[(int)TabType.Normal]);
        TabTapSetting(m_tabs[(int)TabType.AlreadyReceived]);


        // The received tab always starts off; which tab opens first depends only on whether any
        // limited missions exist.
        if(StaticGameVarbs.MyMissionList.LimitedList.Count > 0)
        {
            m_currentTab = TabType.LimitedTimeOffer;
            m_tabs[(int)TabType.LimitedTimeOffer].SetEnable(true);
            m_tabs[(int)TabType.Normal].SetEnable(false);
        }
        else
        {
            m_currentTab = TabType.Normal;
            m_tabs[(int)TabType.Normal].SetEnable(true);
            m_tabs[(int)TabType.LimitedTimeOffer].SetEnable(false);
        }
        
        m_tabs[(int)TabType.AlreadyReceived].SetEnable(false);

        ReInitializeScroll();
    }

    /// <summary>
    /// スクロールを再初期化
    /// </summary>
    public void ReInitializeScroll()
    {
        InitializeScrollItemList();

        List<MissionData> list = null;

        switch(m_currentTab)
        {
            case TabType.LimitedTimeOffer:
                // The list is copied, so the rows are built from a snapshot of the shared mission
                // list.
                list = new List<MissionData>(StaticGameVarbs.MyMissionList.LimitedList);
                break;

            case TabType.Normal:
                list = new List<MissionData>(StaticGameVarbs.MyMissionList.NormalList);
                break;

            case TabType.AlreadyReceived:
                list = new List<MissionData>(StaticGameVarbs.MyMissionList.ReceivedList);
                break;

            default:
                Console.LogError("Illegal TabType = " + m_currentTab);
                return;
        }

        // With no sorting, Reposition lays rows out in pool order, which matches the mission list
        // order.
        m_grid.sorting = UIGrid.Sorting.None;

        bool isLimitedTimeOffer = (m_currentTab == TabType.LimitedTimeOffer);
        // Example: with 5 pooled rows and 2 missions, rows 0 and 1 show those missions and rows 2
        // to 4 are deactivated.
        for(int i = 0; i < m_itemList.Count; ++i)
        {
            if(i < list.Count)
            {
                m_itemList[i].gameObject.SetActive(true);
                m_itemList[i].Initialize(list[i], isLimitedTimeOffer);
            }
            else
            {
                m_itemList[i].gameObject.SetActive(false);
            }
        }

        if(list.Count == 0)
        {
            m_listEmptyText.Label.enabled = true;

            // The received tab has its own empty-list text; the other two tabs share one.
            m_listEmptyText.SystemID = (m_currentTab == TabType.AlreadyReceived) ? 
                "txt_mission_0016" : "txt_mission_0015";
        }
        else
        {
            m_listEmptyText.Label.enabled = false;
        }

        m_grid.Reposition();
        m_scrollView.ResetPosition();

        GarbezaUIUtility.ZtoDepth(gameObject, 0.0f);
    }

	
    private void InitializeScrollItemList()
    {
        MissionList missionList = StaticGameVarbs.MyMissionList;

        int currentCount = m_itemList.Count;
        int maxCount = currentCount;
        maxCount = Mathf.Max(maxCount, missionList.LimitedList.Count);
        maxCount = Mathf.Max(maxCount, missionList.NormalList.Count);
        maxCount = Mathf.Max(maxCount, missionList.ReceivedList.Count);

        // Example: a pool of 3 and lists of 2, 5 and 0 give maxCount 5, so two rows named Item_4
        // and Item_5 are added.
        if(maxCount > currentCount)
        {
            int increaseAmount = maxCount - currentCount;

            for(int i = 0; i < increaseAmount; ++i)
            {
                string name = string.Format("Item_{0}", i + currentCount + 1);
                var item = MissionScrollItemUI.Create(m_grid.gameObject, name);
                // The row handler reads the board's ClickCallback at click time, so a callback set
                // after the rows exist still receives clicks.
                item.ClickCallback = (missionUI) =>
                {
                    if(ClickCallback != null)
                    {
                        ClickCallback(missionUI);
                    }
                };

                m_itemList.Add(item);
            }
        }
    }

    #endregion
    private void TabTapSetting(Tab tab)
    {
        // Only the OFF button, shown on an inactive tab, is wired. Tapping it turns that tab on
        // and all others off, records its index as m_currentTab and rebuilds the list. Tabs are
        // matched by reference against m_tabs.
        tab.m_offButton.FinishCallback = (button) =>
        {
            for(int i = 0; i < m_tabs.Length; ++i)
            {
                if(tab == m_tabs[i])
                {
                    m_tabs[i].SetEnable(true);
                    m_currentTab = (TabType)i;

                    ReInitializeScroll();
                }
                else
                {
                    m_tabs[i].SetEnable(false);
                }
            }
        };

        Utility.DisableMultipleInput(tab.m_offButton);
    }

    private string GetScrollItemFormat(int num)
    {
        int digits = (int)Mathf.Log10(num) + 1;
        string format = "Item_{" + string.Format("0:D{0}", digits) + "}";

        return format;
    }
    #region クラス

    /// <summary>
    /// ミッションのタイプ
    /// </summary>
    private enum TabType
    {
        LimitedTimeOffer,
        Normal,
        AlreadyReceived,

        NumOfType,
    }

    /// <summary>
    /// タブ
    /// </summary>
    private class Tab
    {
        public GarbezaUIButton m_onButton;
        public GarbezaUIButton m_offButton;

        /// <summary>
        /// The ON button shows for the active tab and the OFF button otherwise, so one of the pair
        /// is visible at a time.
        /// </summary>
        public void SetEnable(bool isEnable)
        {
            m_onButton.gameObject.SetActive(isEnable);
            m_offButton.gameObject.SetActive(!isEnable);
        }
    }

    #endregion    
}
