/*
 * Runs the PvP map selection screen. InitializeCommon wires the back button and an age history
 * bar, and restores the last selected age from PlayerPreference, falling back to the player's age.
 * It then builds a horizontal scroll of group parts for that age. ReInitializeScroll is rerun
 * whenever the age changes. It reuses or creates parts, parks surplus ones under a hidden parent,
 * and centers the first group that has any unlocked map. The center-on-child callbacks keep
 * m_currentScrollCenterIndex and the arrow visibility in step with the centered part. A part click
 * confirms its map and asks the scene for a lobby.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ScreenPvPMapSelect : GarbezaScreenBase
{
	private ScenePvPMapSelect		m_scene					= null;
	private GameObject				m_goScaler				= null;
	private GameObject				m_goFrontScaler			= null;
	private GarbezaUIButton			m_backButton			= null;
	private PvPMapSelectHistoryUI	m_historyUI				= null;
	
	private AgeType					m_selectAge				= AgeType.Past;
	
	private GarbezaUIButton			m_scrollLeftButton		= null;
	private GarbezaUIButton			m_scrollRightButton		= null;
	private UIScrollView			m_scrollView			= null;
	private UIGrid					m_scrollGrid			= null;
	private UICenterOnChild			m_scrollCenterOnChild	= null;
	private GameObject				m_goHideParent			= null;
	private int						m_currentScrollCenterIndex	= 0;
	private string					m_currentScrollCenterName	= null;
	private List<PvPMapSelectScrollParts> m_scrollPartsList = new List<PvPMapSelectScrollParts>();
	
	private SceneManager			SceneMgr			{ get { return Toolbox.Get<SceneManager>(); } }
	
	protected override void OnCreate()
	{
		m_scene = Toolbox.Get<SceneManager>().CurrentScene as ScenePvPMapSelect;
		if (m_scene == null)
		{
			// m_scene stays null when the current scene has another type.
			Console.LogError("Not CurrentScene ScenePvPMapSelect", true);
			return;
		}
	}
	
	protected override bool OnInitialize()
	{
		InitializeCommon();
		ScreenMaskFade.FadeResume(FadeType.NoneSelected);
		return true;
	}
	
	protected override bool OnStart()
	{
		// Reports not started while a screen fade is still running.
		if (ScreenMaskFade.IsFading())
		{
			return false;
		}
		return true;
	}
	
	protected override void OnUpdate()
	{
	}
	
	protected override bool OnStop()
	{
		return true;
	}
	
	protected override bool OnTerminate()
	{
		return true;
	}
	
	private void InitializeCommon()
	{
		GameObject goGUI		= ScreenManager.GetPanel(GarbezaScreenManager.Layer.GUI);
		GameObject goFrontGUI	= ScreenManager.GetPanel(GarbezaScreenManager.Layer.FrontGUI);
		
		// Each missing object ends setup early, and everything after that point stays unwired.
		if (!Utility.FindChildNullCheck(goGUI.transform, "AnchorPvPMapSelect/" + GameConst.FILE_DEF_PATH, out m_goScaler) ||
			!Utility.FindChildNullCheck(goFrontGUI.transform, "AnchorPvPMapSelectFront/" + GameConst.FILE_DEF_PATH, out m_goFrontScaler))
		{
			return;
		}
		
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goScaler, "BackAll/UIButton_Back", out m_backButton))
		{
			return;
		}
		m_backButton.FinishCallback = ((GarbezaUIButton button) =>
		{
			// Fades out before popping the scene.
			ScreenMaskFade.DefaultRun(FadeType.LeftWave, () => { SceneMgr.PopScene(); });
		});
		Utility.DisableMultipleInput(m_backButton);
		
		if (!Utility.FindChildAndComponentNullCheck<PvPMapSelectHistoryUI>(m_goScaler, "HistoryAll", out m_historyUI))
		{
			return;
		}
		m_historyUI.ClickAgeButtonCallback = ((AgeType age) =>
		{
			m_historyUI.ChangeSelectAge(age);
			m_selectAge = age;
			// The age is saved on every click, not only when a map is confirmed.
			PlayerPreference.PvPMapSelectLastAge = (int)age;			// 直に反映
			ReInitializeScroll();
		});
		
		// A stored value of 0 means no age has been saved yet.
		if (PlayerPreference.PvPMapSelectLastAge == 0)
		{// 前回の選択状態が無い場合はプレイヤーの年代
			m_selectAge = StaticGameVarbs.PlayerUserStatus.MyAge;
		}
		else
		{
			m_selectAge = (AgeType)PlayerPreference.PvPMapSelectLastAge;
		}
		m_historyUI.Initialize();
		m_historyUI.ChangeSelectAge(m_selectAge);
		
		InitializeScroll();
	}
	
	//! マップ選択を確定。
	private void ConfirmSelectMap(PvP.MapData map)
	{
		Console.LogFormat("{0}_{1}",map.Name,map.DiffName);
		// The map id is stored before the lobby request so the scene can use it.
		StaticGameVarbs.MyMultiSendData.MapMasterID = map.Id;
		m_scene.ConnRequestLobbyName();
	}
	
	// スクロール関係 ========================================================================
	private void InitializeScroll()
	{
		if (!Utility.FindChildAndComponentNullCheck<UIScrollView>(m_goScaler, "ScrollAll/ScrollView", out m_scrollView) ||
			!Utility.FindChildAndComponentNullCheck<UIGrid>(m_scrollView.gameObject, "Grid", out m_scrollGrid) ||
			!Utility.FindChildAndComponentNullCheck<UICenterOnChild>(m_scrollView.gameObject, "Grid", out m_scrollCenterOnChild) ||
			!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goFrontScaler, "LeftArrow", out m_scrollLeftButton) ||
			!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(m_goFrontScaler, "RightArrow", out m_scrollRightButton) ||
			!Utility.FindChildNullCheck(m_goScaler.transform, "ScrollAll/HideObject", out m_goHideParent))
		{
			return;
		}
		
		m_scrollLeftButton.FinishCallback = ((GarbezaUIButton button) =>
		{
			// Adding Count - 1 steps back one with wraparound. With 4 parts, index 0 gives (0 + 3)
			// % 4 = 3.
			int scrollIndex = (m_currentScrollCenterIndex + (m_scrollPartsList.Count - 1)) % m_scrollPartsList.Count;
			m_scrollCenterOnChild.CenterOn(m_scrollPartsList[scrollIndex].transform);
		});
		Utility.DisableMultipleInput(m_scrollLeftButton);
		
		m_scrollRightButton.FinishCallback = ((GarbezaUIButton button) =>
		{
			// Steps forward with wraparound. With 4 parts, index 3 gives 0.
			int scrollIndex = (m_currentScrollCenterIndex + 1) % m_scrollPartsList.Count;
			m_scrollCenterOnChild.CenterOn(m_scrollPartsList[scrollIndex].transform);
		});
		Utility.DisableMultipleInput(m_scrollRightButton);
		
		// 隠すのは最後に一回だけ
		m_goHideParent.SetActive(false);
		
		ReInitializeScroll();
	}
	
	private void ReInitializeScroll()
	{
		// An age missing from the dictionary logs an error and leaves the scroll as it was.
		if (!PvP.SelectMapList.AgeByGroupDict.ContainsKey(m_selectAge))
		{
			Console.LogError("Not Add PvP.SelectMapList.AgeByGroupDict " + m_selectAge, true);
			return;
		}
		
		List<PvP.MapGroupData> groupList = PvP.SelectMapList.AgeByGroupDict[m_selectAge];
		
		// スクロールパーツのActive処理
		int scrollActiveIndex = groupList.Count;
		// Loops over the longer of the group list and the part list, so surplus parts get hidden.
		for (int i = 0; i < groupList.Count || i < m_scrollPartsList.Count; i++)
		{
			if (i < groupList.Count)
			{
				var data = groupList[i];
				if (i < m_scrollPartsList.Count)
				{
					// A reused part is moved back into the grid at index i to keep the display
					// order matching groupList.
					m_scrollPartsList[i].transform.parent = m_scrollGrid.transform;
					m_scrollPartsList[i].transform.SetSiblingIndex(i);
				}
				else
				{
					string name = string.Format("Parts_{0}", (i + 1));
					PvPMapSelectScrollParts part = PvPMapSelectScrollParts.Create(m_scrollGrid.gameObject, name);
					// The click callback is set only when a part is created, and reused parts keep
					// it.
					part.ClickCallback = ((PvP.MapData map) =>
					{
						ConfirmSelectMap(map);
					});
					m_scrollPartsList.Add(part);
				}
				m_scrollPartsList[i].Initialize(data);
				
				// Once a default is found, later groups skip the unlock check. With groups
				// [locked, unlocked, unlocked], the index becomes 1 and group 2 is skipped.
				if (scrollActiveIndex < i)		// 処理済み
				{
					continue;
				}
				
				// 左から走査して、どれか1つでも開放されていたら、スクロールのデフォルト位置とする。
				for (int j = 0; j < data.Maps.Count; j++)
				{
					if (data.Maps[j].UnlockState)
					{
						scrollActiveIndex = i;
						break;
					}
				}
			}
			else	// これは不要分なので隠す。
			{
				m_scrollPartsList[i].transform.parent = m_goHideParent.transform;
			}
		}
		
		// The starting value of Count still means nothing was found, so the scroll falls back to
		// the first group.
		if (scrollActiveIndex == groupList.Count)	// すべて開放されていないなら先頭から
		{
			scrollActiveIndex = 0;
		}
		m_scrollLeftButton.gameObject.SetActive(false);
		// The callbacks are detached while the grid is re-laid out, and are reattached at the end.
		m_scrollCenterOnChild.onCenter = null;
		m_scrollCenterOnChild.onFinished = null;
		m_scrollCenterOnChild.Recenter();
		m_scrollGrid.Reposition();
		m_scrollView.ResetPosition();
		m_currentScrollCenterIndex = scrollActiveIndex;
		// Clearing the name lets the next center callback update the index and arrows even for the
		// same part.
		m_currentScrollCenterName = null;
		
		// 最初に指定されてる位置に移動
		if (scrollActiveIndex > 0)
		{
			Vector3 pos = m_scrollView.transform.localPosition;
			// The view moves left by whole cells and the clip offset moves the opposite way,
			// keeping the same visible area. For example, index 2 with a cell width of 300 gives x
			// -= 600 and clipOffset.x += 600.
			Vector3 newPos = pos - new Vector3(scrollActiveIndex * m_scrollGrid.cellWidth, 0);
			m_scrollView.transform.localPosition = newPos;
			Vector3 diffPos =  newPos - pos;
			
			var clipOffset = m_scrollView.panel.clipOffset;
			clipOffset.x -= diffPos.x;
			clipOffset.y -= diffPos.y;
			m_scrollView.panel.clipOffset = clipOffset;
		}
		else if (groupList.Count == 1)
		{
			m_scrollView.transform.localPosition = new Vector3(0, m_scrollView.transform.localPosition.y);
			m_scrollView.panel.clipOffset = Vector2.zero;
		}
		
		// 左右ボタンの非表示処理
		if (scrollActiveIndex == 0)
		{
			m_scrollLeftButton.gameObject.SetActive(false);
		}
		else
		{
			m_scrollLeftButton.gameObject.SetActive(true);
		}
		if (scrollActiveIndex == (groupList.Count - 1))
		{
			m_scrollRightButton.gameObject.SetActive(false);
		}
		else
		{
			m_scrollRightButton.gameObject.SetActive(true);
		}
		
		m_scrollCenterOnChild.onCenter = new UICenterOnChild.OnCenterCallback(OnScrollChildCenter);
		m_scrollCenterOnChild.onFinished = new SpringPanel.OnFinished(OnScrollMoveFinished);
	}
	
	private void OnScrollChildCenter(GameObject centerObj)
	{
		UpdateScrollCenter(centerObj.name);
	}
	
	private void OnScrollMoveFinished()
	{
		UpdateScrollCenter(m_scrollCenterOnChild.centeredObject.name);
	}

	private void UpdateScrollCenter(string centerName)
	{
		// Parts are matched by GameObject name, and each created part gets a distinct Parts_n
		// name.
		if (centerName != m_currentScrollCenterName)
		{
			for (int i = 0; i < m_scrollPartsList.Count; i++)
			{
				if (m_scrollPartsList[i].name == centerName)
				{
					m_currentScrollCenterIndex = i;
					m_currentScrollCenterName = centerName;
					// 左右ボタンの非表示処理
					if (i == 0)
					{
						m_scrollLeftButton.gameObject.SetActive(false);
					}
					else
					{
						m_scrollLeftButton.gameObject.SetActive(true);
					}
					// The right arrow hides on the last group, or when there is at most one group.
					if (PvP.SelectMapList.AgeByGroupDict[m_selectAge].Count <= 1 ||
						i == (PvP.SelectMapList.AgeByGroupDict[m_selectAge].Count - 1))
					{
						m_scrollRightButton.gameObject.SetActive(false);
					}
					else
					{
						m_scrollRightButton.gameObject.SetActive(true);
					}
					break;
				}
			}
		}
	}
}
