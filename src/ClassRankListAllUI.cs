/*
 * Pop-up list of PvP class ranks. CreateScrollView rebuilds one ClassRankPartsUI row in the grid
 * per rank up to the service's BattleRankMax. Open enables the shield and scrolls to the player's
 * current rank before playing the open animation, and Close reverses this. Update keeps the scroll
 * bar's end arrows at the bar's alpha.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ClassRankListAllUI : MonoBehaviour
{
	private List<PvP.BattleRankData> ClassRankDataList;

	private List<ClassRankPartsUI> ClassRankDispDataList;

	private UISprite m_ArrowUP;

	private UISprite m_ArrowDown;

	private CommonOpenClose m_openClose;

	/// <summary>
	/// Scroll bar value covered by one cell's height; CreateScrollView sets it and FocusQuestIndex
	/// uses it.
	/// </summary>
	private float m_cellhightpercent;

	public InputShieldUI Shield { get; private set; }

	public UIScrollView ScrollView { get; private set; }

	public UIScrollBar ScrollBar { get; private set; }

	public UIGrid Grid { get; private set; }

	protected virtual void Awake()
	{
		ClassRankDataList = new List<PvP.BattleRankData>();
		GameObject target = null;
		if (Utility.FindChildNullCheck(base.gameObject.transform, "ClassList", out target) && !Utility.ComponentNullCheck(target, out m_openClose))
		{
			return;
		}
		if (Utility.FindChildNullCheck(base.gameObject.transform, "Shield", out target))
		{
			if (!Utility.ComponentNullCheck(target, out InputShieldUI target2))
			{
				return;
			}
			Shield = target2;
		}
		if (Utility.FindChildNullCheck(m_openClose.gameObject.transform, "BaseAll/ScrollAll/ScrollView", out target))
		{
			if (!Utility.ComponentNullCheck(target, out UIScrollView target3))
			{
				return;
			}
			ScrollView = target3;
		}
		if (Utility.FindChildNullCheck(ScrollView.gameObject.transform, "Grid", out target))
		{
			if (!Utility.ComponentNullCheck(target, out UIGrid target4))
			{
				return;
			}
			Grid = target4;
		}
		if (Utility.FindChildNullCheck(m_openClose.gameObject.transform, "BaseAll/ScrollAll/ScrollBar", out target))
		{
			if (!Utility.ComponentNullCheck(target, out UIScrollBar target5))
			{
				return;
			}
			ScrollBar = target5;
		}
		if (Utility.FindChildNullCheck(ScrollBar.gameObject.transform, "start", out target) && !Utility.ComponentNullCheck(target, out m_ArrowUP))
		{
			return;
		}
		if (Utility.FindChildNullCheck(ScrollBar.gameObject.transform, "end", out target) && !Utility.ComponentNullCheck(target, out m_ArrowDown))
		{
			return;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		m_ArrowUP.alpha = ScrollBar.alpha;
		m_ArrowDown.alpha = ScrollBar.alpha;
	}

	public void CreateScrollView(Dictionary<int, PvP.BattleRankData> classRankDataDict)
	{
		if (ClassRankDispDataList != null)
		{
			// Removes rows from the end so the indices of rows not yet removed stay valid.
			for (int i = ClassRankDispDataList.Count - 1; i >= 0; i--)
			{
				DestroyScrollView(i);
			}
		}
		ClassRankDispDataList = new List<ClassRankPartsUI>();
		ClassRankDataList.Clear();
		int[] array = classRankDataDict.Keys.ToArray();
		// Reverses the dictionary's key order. Keys above BattleRankMax are skipped, but j still
		// counts them, so row names such as ClassRankPartsUI_03 can have gaps.
		Array.Reverse(array);
		int battleRankMax = StaticGameVarbs.ServiceStatus.BattleRankMax;
		for (int j = 0; j < array.Length; j++)
		{
			if (array[j] <= battleRankMax)
			{
				PvP.BattleRankData battleRankData = classRankDataDict[array[j]];
				ClassRankPartsUI classRankPartsUI = ClassRankPartsUI.CreateUI(Grid.gameObject, "ClassRankPartsUI_" + $"{j}".PadLeft(2, '0'));
				classRankPartsUI.SetClassRankData(battleRankData);
				ClassRankDispDataList.Add(classRankPartsUI);
				ClassRankDataList.Add(battleRankData);
			}
		}
		// The scrollable distance is all rows minus the visible panel: 10 ranks 100 high in a 400
		// panel give 600, so one cell is 100/600 ≈ 0.167 of the bar.
		float num = battleRankMax * Grid.cellHeight - ScrollView.panel.height;
		m_cellhightpercent = Grid.cellHeight / num;
		Grid.Reposition();
		ScrollView.ResetPosition();
	}

	private void DestroyScrollView(int index)
	{
		// Unparenting first takes the row out of the grid at once, because Destroy only takes
		// effect at frame end and Grid.Reposition would still lay the row out.
		ClassRankDispDataList[index].gameObject.transform.parent = null;
		UnityEngine.Object.Destroy(ClassRankDispDataList[index].gameObject);
		ClassRankDispDataList.Remove(ClassRankDispDataList[index]);
	}

	public void Open(Action finishCallback = null)
	{
		Shield.SetEnable(isEnable: true);
		// The scale is set to the tween's end size while resetting and focusing, so the scroll
		// maths sees the fully opened list. It is then restored so the open animation starts from
		// its own scale.
		Vector3 localScale = m_openClose.gameObject.transform.localScale;
		m_openClose.gameObject.transform.localScale = m_openClose.MyTweenScale.to;
		ScrollView.ResetPosition();
		FocusQuestIndex(StaticGameVarbs.PlayerUserStatus.MyBpRank.RankId);
		m_openClose.gameObject.transform.localScale = localScale;
		m_openClose.Open(finishCallback);
	}

	public void Close(Action finishCallback = null)
	{
		m_openClose.Close(delegate
		{
			if (finishCallback != null)
			{
				finishCallback();
			}
			Shield.SetEnable(isEnable: false);
		});
	}

	public void FocusQuestIndex(int classRankId)
	{
		int rankIndex = -1;
		int battleRankMax = StaticGameVarbs.ServiceStatus.BattleRankMax;
		for (int i = 0; i < ClassRankDataList.Count; i++)
		{
			if (classRankId == ClassRankDataList[i].RankId)
			{
				rankIndex = i;
			}
		}
		if (battleRankMax >= rankIndex)
		{
			// Counts rows below the target: with BattleRankMax 10 and 0.167 per cell, index 9
			// gives 1, and index 0 gives 1 - 1.5, which is clamped to 0.
			float scrollValue = 1f - m_cellhightpercent * (float)(battleRankMax - (rankIndex + 1));
			if (scrollValue < 0f)
			{
				scrollValue = 0f;
			}
			ScrollBar.value = scrollValue;
		}
	}
}
