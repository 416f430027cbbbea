/*
 * Shows the carried weapons and costumes as a scrolling icon grid that reuses a few row objects
 * instead of making one per row. CreateScrollIconAll rebuilds the equip map (InitItemList),
 * filters the items (CreateFilList) and orders them (CreateSoList). It then makes one empty anchor
 * per row of ListMax items, and only enough icon-filled "Dram" rows to cover the view. Each frame
 * Update maps the scroll bar value to a first row, moves the Dram rows onto the matching anchors
 * and rebinds their icons through UpdateIconUI, which applies DimChange and SortPrmUpdate. Icon
 * callbacks map a tapped slot back to its item and pass it to the current ScreenItemList, chosen
 * by the mode in StaticGameVarbs.ItListType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// 所持武器・衣装量に合わせて生成したアイテムボタンの初期化
/// </summary>
public class ItemListScrollManager : MonoBehaviour
{
	// 所持しているアイテムデータ一覧
	private Dictionary<ItemType, Dictionary<int,ItemData>> m_carryItems = null;

	// フィルタリングした所持アイテムデータ一覧
	private List<ItemData> m_filCarryItemList;

	/// <summary>
	/// Weapon-only and costume-only subsets of the filtered list, filled by CreateFilList.
	/// CreateSoList sorts one of them for stat categories that fit only one item type, then appends
	/// the other.
	/// </summary>
	private List<ItemData> m_filWeaponCarryItemList;
	private List<ItemData> m_filCostumeCarryItemList;

	// 所持武器データUI
	private List<IconBaseAllUI> m_carryItemDisplays;

	// 装着している武器IDセット
	private Dictionary<ItemType, Dictionary<int, int>> m_charaEquipCarryIdList = null;

	/// <summary>
	/// Runtime copy of the placeholder texture loaded in Awake. UpdateIconUI shows it for
	/// picture-book entries whose LibraryState is NotFound, and TexDestroy releases it.
	/// </summary>
	private Texture2D m_blankCharaTex = null;

	/// <summary>
	/// The screen that was current when Awake ran. The tap and long-tap callbacks forward the
	/// chosen item and its icon to its popup and selection methods.
	/// </summary>
	private ScreenItemList m_currentScreen = null;

	/// <summary>
	/// アイテム一アイコンの表示数（分割点）
	/// </summary>
	[SerializeField]
	private int ListMax = 6;

	/// <summary>
	/// 分割点の数
	/// </summary>
	private List<GameObject> m_scrollPointObj = null;

	/// <summary>
	/// 表示用Dramの数
	/// </summary>
	private GameObject[] m_scrollDramObjs = null;

	/// <summary>
	/// 表示用のDramの配置場所の管理
	/// </summary>
	private int[] m_scrollDramIndexs = null;

	private UIScrollView m_scrollView = null;
	private UIScrollBar m_scrollBar = null;

	private UIGrid m_gridUI = null;
	private UISprite m_arrowUP = null;
	private UISprite m_arrowDown = null;
	private UISprite m_dummySprite = null;

	/// <summary>
	/// Set only at the very end of Awake, so it stays false if any component lookup there fails,
	/// and Update then does nothing.
	/// </summary>
	private bool m_isCanInitialize = false;
	// 1画面に表示できる分割点の数
	private int m_numListMax = 0;
	/// <summary>
	/// Number of rows needed for all filtered items at ListMax per row, rounded up in
	/// CreateScrollIconAll.
	/// </summary>
	private int m_listNum = 0;
	/// <summary>
	/// Index into m_filCarryItemList of the item most recently tapped or long-tapped, set by the
	/// icon callbacks.
	/// </summary>
	private int m_nowIndex = 0;

	// スクロール開始位置
	private int m_listStartPoint = 0;

	protected ModelCreator modelCreator => Toolbox.Get<ModelCreator>();
	protected GarbezaScreenManager ScreenManager => Toolbox.Get<GarbezaScreenManager>();

	/// <summary>
	/// Handler picked on each tap in the button FinishCallback from the list mode. It receives the
	/// tapped item and the icon slot showing it.
	/// </summary>
	private Action<ItemData, IconBaseAllUI> TapState = null;

	/// <summary>
	/// Looks up the scroll view, its vertical bar, the bar's two arrow sprites, the "Grid" and the
	/// "Dummy" sprite. Each lookup returns early on failure, which leaves m_isCanInitialize false.
	/// </summary>
	private void Awake()
	{
		bool isLoop = false;
		isLoop = Utility.ComponentNullCheck<UIScrollView>(this.gameObject, out m_scrollView);
		if (isLoop == false)
		{
			return;
		}

		this.m_scrollBar = m_scrollView.verticalScrollBar as UIScrollBar;

		isLoop = Utility.FindChildAndComponentNullCheck<UISprite>(m_scrollBar.gameObject, "ArrowUP", out m_arrowUP);
		if (isLoop == false)
		{
			return;
		}

		isLoop = Utility.FindChildAndComponentNullCheck<UISprite>(m_scrollBar.gameObject, "ArrowDown", out m_arrowDown);
		if (isLoop == false)
		{
			return;
		}

		isLoop = Utility.FindChildAndComponentNullCheck<UIGrid>(this.gameObject, "Grid", out m_gridUI);
		if (isLoop == false)
		{
			return;
		}

		isLoop = Utility.FindChildAndComponentNullCheck<UISprite>(this.gameObject, "Dummy", out m_dummySprite);
		if (isLoop == false)
		{
			return;
		}

		// The Dummy sprite spans the clip width and later grows by one cellHeight per row in
		// CreateScrollIconAll. Its height gives the scroll view a content height that covers every
		// row, even though only the Dram rows hold icons.
		m_dummySprite.width = (int)m_scrollView.panel.finalClipRegion.z;
		m_dummySprite.height = 0;

		// Cast with as, so this is null when the current screen is not a ScreenItemList.
		m_currentScreen = this.ScreenManager.CurrentScreen as ScreenItemList;

		m_charaEquipCarryIdList = new Dictionary<ItemType, Dictionary<int, int>>();

		Texture2D loadBlankTex = Resources.Load(GameConst.PICTUREBOOK_PATH) as Texture2D;

		if (loadBlankTex == null)
		{
			Console.LogError("PictureBookTex error", true);
		}

		// The icons use this copy, which lets the loaded asset be unloaded right after.
		m_blankCharaTex = Texture2D.Instantiate(loadBlankTex) as Texture2D;

		// Resourceをアンロードするとコルーチン内でnull参照になる為修正
		if (loadBlankTex != null)
		{
			Resources.UnloadAsset(loadBlankTex);
		}
		loadBlankTex = null;


		m_isCanInitialize = true;
	}


	/// <summary>
	/// Runs every frame once Awake has succeeded. It mirrors the bar's fade onto the arrows,
	/// derives the first visible row from the bar value and refreshes the icons.
	/// </summary>
	private void Update()
	{
		if (m_isCanInitialize == false)
		{
			return;
		}

		// The arrows follow the scroll bar's alpha, so they fade in and out with it.
		m_arrowUP.alpha = m_scrollBar.alpha;
		m_arrowDown.alpha = m_scrollBar.alpha;

		// Maps the bar value 0..1 onto a first row. Example: m_listNum 10 and m_numListMax 4 give
		// a span of 7, so value 0.5 gives (int)3.5 = 3, and value 0.99 gives 6.
		m_listStartPoint = (int)((m_listNum - (m_numListMax - 1)) * m_scrollBar.value);
		// Only a value of exactly 1 reaches the full span (7 in the example). It is pulled back to
		// m_listNum - m_numListMax = 6, so the last of the four Dram rows lands on row 9, the
		// final row, and no anchor index runs past the list.
		if (m_listStartPoint == m_listNum - (m_numListMax - 1))
		{
			m_listStartPoint = m_listNum - m_numListMax;
		}
		// With fewer rows than visible slots (the start then truncates to 0 or goes negative)
		// every icon is refreshed in place and the row objects are not moved.
		if (m_listStartPoint < 0 || m_listNum < m_numListMax)
		{
			ScrollUpdate();
			return;
		}

		if (m_scrollDramIndexs == null)
		{
			return;
		}

		// There are enough rows to scroll, so the Dram rows are moved onto the rows now in view
		// and their icons are rebound.
		DramScrollUpdate();
	}

	/// <summary>
	/// Rebinds icon i to filtered item i. It is used when there are fewer rows than Dram rows; in
	/// that case every row got its own Dram at creation, so the icon list lines up one to one with
	/// the items.
	/// </summary>
	private void ScrollUpdate()
	{
		for (int i = 0; i < m_filCarryItemList.Count; i++)
		{
			ItemData Idata = m_filCarryItemList[i];
			IconBaseAllUI Ddata = m_carryItemDisplays[i];

			UpdateIconUI(Idata, Ddata);
		}
	}

	/// <summary>
	/// Places Dram row i on row m_listStartPoint + i and fills its ListMax icons from that row's
	/// items. Example with ListMax 6: start 3 puts Dram 0 on row 3, and its icons 0..5 show items
	/// 18..23.
	/// </summary>
	private void DramScrollUpdate()
	{
		for (int i = 0; i < m_numListMax; i++)
		{
			//降順
			m_scrollDramIndexs[i] = m_listStartPoint + i;

			// Reparenting with worldPositionStays false makes the Dram take the anchor row's place
			// in the grid, which is what moves the icons on screen.
			m_scrollDramObjs[i].transform.SetParent(m_scrollPointObj[m_scrollDramIndexs[i]].transform, false);

			for (int j = 0; j < ListMax; j++)
			{
				// ItemIndex is the item's place in the whole filtered list. IconIndex is the
				// slot's place in m_carryItemDisplays, which is ordered Dram by Dram.
				int ItemIndex = m_scrollDramIndexs[i] * ListMax + j;
				int IconIndex = i * ListMax + j;

				// The icon list can be shorter than m_numListMax * ListMax, because creation stops
				// at the last item.
				if (IconIndex >= m_carryItemDisplays.Count)
				{
					break;
				}
				// Slots past the end of the list, as on a partly filled last row, are hidden
				// instead of rebound.
				if (ItemIndex >= m_filCarryItemList.Count)
				{
					m_carryItemDisplays[IconIndex].SetWindowActive(false);
				}
				else
				{
					m_carryItemDisplays[IconIndex].SetWindowActive(true);
					UpdateIconUI(m_filCarryItemList[ItemIndex]
								, m_carryItemDisplays[IconIndex]);
				}
			}
		}
	}

	/// <summary>
	/// 一覧の大きさを決める
	/// </summary>
	public void CreateScrollIconAll(Dictionary<ItemType, Dictionary<int, ItemData>> CarryItemDict,
		FilterCategory FilCategory = FilterCategory.All, SortCategory SoCategory = SortCategory.Obtaining,
		ListOrder LiOrder = ListOrder.Ascend, bool IsEquippedItemWithFrontOfList = false)
	{
		// Rebuilds the whole grid for one filter and sort. The order is: equip map and list first,
		// then row counts, anchors, Dram rows with their icons, and each icon's input callbacks.
		if (CarryItemDict == null)
		{
			Console.LogError("CarryItemDict null Error", true);
			return;
		}

		m_listStartPoint = 0;
		// Only the first call stores the dictionary. Later calls still null-check the argument but
		// keep working on the dictionary stored then.
		if (m_carryItems == null)
		{
			m_carryItems = CarryItemDict;
			CarriedNum = 0;
		}

		InitItemList();
		CreateFilList(FilCategory);
		CreateSoList(LiOrder, SoCategory, IsEquippedItemWithFrontOfList);

		// Row count, rounded up. Example: 13 items with ListMax 6 give 13 / 6 = 2 with remainder
		// 1, so 3 rows.
		m_listNum = m_filCarryItemList.Count / ListMax;
		if (m_filCarryItemList.Count % ListMax != 0)
		{
			m_listNum++;
		}

		// Dram rows needed: the rows that fit in the clip height, plus 1 when the content is
		// taller than the view, or plus 2 when it is taller by more than half a cell. Example:
		// clip 520 and cell 100 give 5; 10 rows (1000) exceed 570, so 7.
		m_numListMax = (int)(m_scrollView.panel.finalClipRegion.w / m_gridUI.cellHeight);
		if (m_gridUI.cellHeight * m_listNum > m_scrollView.panel.finalClipRegion.w + m_gridUI.cellHeight * 0.5f)
		{
			m_numListMax += 2;
		}
		else if (m_gridUI.cellHeight * m_listNum > m_scrollView.panel.finalClipRegion.w)
		{
			m_numListMax += 1;
		}

		// On a rebuild, the grid and view are reset first, and existing anchor rows up to the new
		// row count are kept for reuse.
		if (m_scrollPointObj != null)
		{
			m_gridUI.Reposition();
			m_scrollView.ResetPosition();

			// Anchor rows beyond the new row count are removed, walking from the end so RemoveAt
			// does not shift entries still to be checked.
			for (int i = m_scrollPointObj.Count - 1; i >= 0; i--)
			{
				if (i >= m_listNum)
				{
					Destroy(m_scrollPointObj[i]);
					m_scrollPointObj.RemoveAt(i);
				}
			}
		}
		else
		{
			m_scrollPointObj = new List<GameObject>();
		}

		// Dram rows and their icons are always destroyed and recreated, since their count and
		// contents depend on the new list.
		if (m_scrollDramObjs != null)
		{
			for (int i = 0; i < m_scrollDramObjs.Length; i++)
			{
				Destroy(m_scrollDramObjs[i]);
			}
		}
		m_scrollDramObjs = new GameObject[m_numListMax];
		m_scrollDramIndexs = new int[m_numListMax];

		// The old icon objects were children of the destroyed Dram rows, so the list starts empty
		// and is refilled in Dram order.
		m_carryItemDisplays = new List<IconBaseAllUI>();
		m_dummySprite.height = 0;

		for (int i = 0; i < m_listNum; i++)
		{
			if (m_scrollPointObj.Count <= i)
			{
				// Anchor rows are empty objects numbered from 1. They are created only where an
				// earlier build did not leave one.
				m_scrollPointObj.Add(GarbezaUIUtility.CreateGameObject("Item_All_" + (i + 1), m_gridUI.gameObject, (GameObject)null));
			}
			// The dummy height grows for every row, so the scroll range matches the full list.
			m_dummySprite.height += (int)m_gridUI.cellHeight;

			// Only the first m_numListMax rows get a Dram with icons. The remaining rows stay
			// empty anchors until Update moves a Dram onto them.
			if (i < m_scrollDramObjs.Length)
			{
				m_scrollDramIndexs[i] = i;

				// Each Dram is its own UIGrid with the main grid's cell size and ListMax cells per
				// line, so its icons lay out as one row.
				m_scrollDramObjs[i] = GarbezaUIUtility.CreateGameObject("Dram_" + (i + 1), m_scrollPointObj[i], (GameObject)null);
				UIGrid uiGrid = Utility.SetComponent<UIGrid>(m_scrollDramObjs[i]);
				uiGrid.cellHeight = m_gridUI.cellHeight;
				uiGrid.cellWidth = m_gridUI.cellWidth;
				uiGrid.maxPerLine = ListMax;

				string resName = GameConst.MENU_RESOURCE_PATH + "IconBaseAll_Org";

				for (int j = 0; j < ListMax; j++)
				{
					//表示するアイテムが所持アイテムを越えたら初期化
					if (m_filCarryItemList.Count <= i * ListMax + j)
					{
						// Only the last row can be partly filled, so this exit is taken only when
						// that row has a Dram. By then the dummy height for every row has been
						// added. The grids and view are repositioned here because the closing
						// block of the method is not reached on this path.
						uiGrid.Reposition();
						m_gridUI.Reposition();
						m_scrollView.ResetPosition();
						// Recomputes the equip map and, in the picture-book list, the
						// CarriedNum count.
						InitItemList();
						return;
					}

					// The name carries the Dram index and the column as "IconAll_" + i + "_" + j.
					// The callbacks below read this same format back from their input's parent
					// name through GetDramAndSelectIndex.
					GameObject iconBaseObj = GarbezaUIUtility.CreateGameObject("IconAll_" + i + "_" + j, m_scrollDramObjs[i], resName);

					IconBaseAllUI IconBase = null;
					// IconBase is declared inside the loop body, so every lambda below captures
					// its own icon.
					bool isLoop = Utility.ComponentNullCheck<IconBaseAllUI>(iconBaseObj, out IconBase);
					if (isLoop == false)
					{
						return;
					}

					IconBase.ScrollView = m_scrollView;

					UpdateIconUI(m_filCarryItemList[i * ListMax + j], IconBase);

					// Press on the dim overlay: pressing blocks screen events. Releasing plays a
					// sound unless the touch became a long tap or a drop, and then lets screen
					// events through again.
					IconBase.DimInput.PressCallback = (inp, press) =>
					{
						if (press == true)
						{
							ScreenManager.SetEventReceiver(false);
						}
						else
						{
							if (inp.IsLongTap == false && inp.IsDrop == false)
							{
								PlaySe("Play_se_0005");
							}

							ScreenManager.SetEventReceiver(true);
						}
					};

					// A long tap on the dim overlay opens the status popup, except while dragging.
					IconBase.DimInput.LongTapCallback = (inp) =>
					{
						if (inp.IsDrag == true)
						{
							return;
						}
						ScreenManager.SetEventReceiver(false);
						int DramIndex = -1;
						int SelectIndex = -1;

						//インデックスの取得
						GetDramAndSelectIndex(inp.transform.parent.name, out DramIndex, out SelectIndex);

						// The tapped slot becomes an item index through the row its Dram currently
						// sits on. Example with ListMax 6: Dram 1 placed on row 7 at column 2
						// gives item 7 * 6 + 2 = 44 and icon slot 1 * 6 + 2 = 8.
						this.m_nowIndex = m_scrollDramIndexs[DramIndex] * ListMax + SelectIndex;

						int IconIndex = DramIndex * ListMax + SelectIndex;

						// In the picture book, entries that are not carried open no popup.
						if (StaticGameVarbs.ItListType == ItemListType.PictureBook &&
							m_filCarryItemList[m_nowIndex].LibraryState != ItemLibraryState.Carried)
						{
							return;
						}

						m_currentScreen.ShowWepCosStatusPopUp(m_filCarryItemList[m_nowIndex], m_carryItemDisplays[IconIndex]);
					};

					// A click blocks screen events. FinishCallback below re-enables them itself
					// only in the picture-book case of an entry that is not carried.
					IconBase.Btn.ClickCallback = (button) =>
					{
						ScreenManager.SetEventReceiver(false);
					};

					// Picks the ScreenItemList method for the current ItListType, resolves the
					// tapped slot to an item the same way the long-tap callbacks do, and calls
					// that method.
					IconBase.Btn.FinishCallback = (button) =>
					{
						TapState = null;

						switch (StaticGameVarbs.ItListType)
						{
							case ItemListType.Change:
								TapState = m_currentScreen.ShowWepCosPopUp;
								break;

							case ItemListType.SelectBase:
								TapState = m_currentScreen.ChangeReinforceSelect;
								break;

							case ItemListType.SelectEvolution:
								TapState = m_currentScreen.ChangeRevolutionSelect;
								break;

							case ItemListType.SelectMaterial:
								TapState = m_currentScreen.SelectReinforceMaterial;
								break;

							case ItemListType.Warehouse:
								TapState = m_currentScreen.SelectSeleMaterial;
								break;

							case ItemListType.PictureBook:
								TapState = m_currentScreen.ShowWepCosStatusPopUp;
								break;
						}

						int DramIndex = -1;
						int SelectIndex = -1;

						//インデックスの取得
						GetDramAndSelectIndex(button.transform.parent.name, out DramIndex, out SelectIndex);

						this.m_nowIndex = m_scrollDramIndexs[DramIndex] * ListMax + SelectIndex;

						int IconIndex = DramIndex * ListMax + SelectIndex;

						// Screen events were blocked in ClickCallback, so this early return has to
						// release them again.
						if (StaticGameVarbs.ItListType == ItemListType.PictureBook &&
							m_filCarryItemList[m_nowIndex].LibraryState != ItemLibraryState.Carried)
						{
							ScreenManager.SetEventReceiver(true);
							return;
						}

						TapState(m_filCarryItemList[m_nowIndex], m_carryItemDisplays[IconIndex]);
					};

					// Press on the icon itself. Releasing a normal tap while the button's root is
					// active plays the button's click sound; any other release lets screen events
					// through again.
					IconBase.UiInput.PressCallback = (inp, press) =>
					{
						if (press == true)
						{
							ScreenManager.SetEventReceiver(false);
						}
						else
						{
							if (inp.IsLongTap == false && inp.IsDrop == false && IconBase.Btn.Root.activeInHierarchy == true)
							{
								IconBase.Btn.PlaySeClick();
							}
							else
							{
								ScreenManager.SetEventReceiver(true);
							}
						}
					};

					// Same as the long tap on the dim overlay, but also ignored while the button's
					// root is inactive.
					IconBase.UiInput.LongTapCallback = (inp) =>
					{
						if (inp.IsDrag == true || IconBase.Btn.Root.activeInHierarchy == false)
						{
							return;
						}
						ScreenManager.SetEventReceiver(false);
						int DramIndex = -1;
						int SelectIndex = -1;

						//インデックスの取得
						GetDramAndSelectIndex(inp.transform.parent.name, out DramIndex, out SelectIndex);

						this.m_nowIndex = m_scrollDramIndexs[DramIndex] * ListMax + SelectIndex;

						int IconIndex = DramIndex * ListMax + SelectIndex;

						if (StaticGameVarbs.ItListType == ItemListType.PictureBook &&
							m_filCarryItemList[m_nowIndex].LibraryState != ItemLibraryState.Carried)
						{
							return;
						}

						m_currentScreen.ShowWepCosStatusPopUp(m_filCarryItemList[m_nowIndex], m_carryItemDisplays[IconIndex]);
					};

					// Icons are added in creation order, so slot index = Dram index * ListMax +
					// column. This matches the IconIndex arithmetic in the callbacks and in
					// DramScrollUpdate.
					m_carryItemDisplays.Add(IconBase);
				}

				uiGrid.Reposition();
			}
		}
		// Reached when the creation loop ends without the early exit. This happens when there are
		// more rows than Dram rows, when the items fill every created row, or when the list is
		// empty.
		m_gridUI.Reposition();
		m_scrollView.ResetPosition();
		m_scrollView.UpdateScrollbars();
	}

	/// <summary>
	/// 指定のオブジェクト名からDramIndex,SelectIndexを求める
	/// </summary>
	/// <param name="DramName"></param>
	/// <param name="DramIndex"></param>
	/// <param name="SelectIndex"></param>
	private void GetDramAndSelectIndex(string DramName, out int DramIndex, out int SelectIndex)
	{
		// Splits a name such as "IconAll_1_3" on '_' and parses the second and third parts, giving
		// DramIndex 1 and SelectIndex 3. int.TryParse leaves 0 when a part is not a number, and
		// that 0 is what gets logged and returned.
		string tempName = DramName;
		string[] names = tempName.Split(new char[] { '_' });
		if (names.Length < 1)
		{
			Console.LogError("GetDramAndSelectIndex Length Error Name = " + tempName, true);
		}
			
		int dramIndex = -1;
		int selectIndex = -1;
		if (int.TryParse(names[1], out dramIndex) == false)
		{
			Console.LogError("GetDramAndSelectIndex dramIndex TryParse Error dramIndex =" + dramIndex, true);

		}
		DramIndex = dramIndex;

		if (int.TryParse(names[2], out selectIndex) == false)
		{
			Console.LogError("GetDramAndSelectIndex selectIndex TryParse Error selectIndex =" + selectIndex, true);

		}
		SelectIndex = selectIndex;
	}

	/// <summary>
	/// Rebuilds the equip map from m_carryItems and refreshes per-item derived data for the current
	/// list mode. It reads m_carryItems directly, so it needs that field set first.
	/// </summary>
	public void InitItemList()
	{
		// The map goes ItemType -> equipping character id (EquipId) -> CarryId.
		// GetNowCharaItemData and EquipIconChange read it.
		m_charaEquipCarryIdList[ItemType.Weapon] = new Dictionary<int, int>();
		m_charaEquipCarryIdList[ItemType.Costume] = new Dictionary<int, int>();
		this.CarriedNum = 0;

		// Keys are copied to arrays before the loops that index into the dictionaries.
		ItemType [] typeA = m_carryItems.Keys.ToArray();
		for (int i = 0; i < typeA.Length; i++)
		{
			int[] a = m_carryItems[typeA[i]].Keys.ToArray();
			for (int j = 0; j < a.Length; j++)
			{
				ItemData Idata = m_carryItems[typeA[i]][a[j]];
				// EquipId 0 means not equipped. A later item with the same type and EquipId
				// overwrites an earlier entry.
				if (Idata.EquipId != 0)
				{
					m_charaEquipCarryIdList[Idata.Type][Idata.EquipId] = Idata.CarryId;
				}

				// Recomputed on every call, so the Exp sort key and the Exp label in SortPrmUpdate
				// use a fresh value.
				Idata.FixAttachExp = ScreenItemList.BonusExpSimulation(Idata);

				switch (StaticGameVarbs.ItListType)
				{
					case ItemListType.Change:
						break;

					case ItemListType.SelectMaterial:
						if (StaticGameVarbs.SelectMaterialItemList.Contains(Idata))
						{
							// MaterialId is the 1-based position in the selection list, which
							// keeps 0 free to mean unselected. UpdateIconUI shows the number, and
							// DimChange dims the icon when the value is non-zero.
							int Index = StaticGameVarbs.SelectMaterialItemList.IndexOf(Idata);
							Idata.MaterialId = Index + 1;
						}
						break;

					case ItemListType.SelectBase:
						break;

					case ItemListType.SelectEvolution:
						break;

					case ItemListType.Warehouse:
						break;

					case ItemListType.PictureBook:
						if (Idata.LibraryState == ItemLibraryState.Carried)
						{
							// CarriedNum is reset at the start of each call, so it is recounted.
							this.CarriedNum++;
						}
						break;
				}
			}
		}
	}
	public int CarriedNum { get; private set; }

	/// <summary>
	/// Sum of carried weapons and costumes. Both keys must exist in m_carryItems, because the
	/// indexers throw otherwise.
	/// </summary>
	public int NumCarryItem()
	{
		int num = 0;
		num += m_carryItems[ItemType.Weapon].Count;
		num += m_carryItems[ItemType.Costume].Count;
		return num;
	}


	/// <summary>
	/// Destroys the texture copy made in Awake; the loaded asset itself was already unloaded there.
	/// </summary>
	public void TexDestroy()
	{
		if (m_blankCharaTex != null)
		{
			Destroy(m_blankCharaTex);
		}
	}

	/// <summary>
	/// 所持アイテムをフィルタリングする
	/// </summary>
	/// <param name="Category"></param>
	public void CreateFilList(FilterCategory Category)
	{
		// The filtered list and its weapon and costume subsets are replaced by new lists on every
		// call, then filled from m_carryItems.
		m_filCarryItemList = new List<ItemData>();
		m_filWeaponCarryItemList = new List<ItemData>();
		m_filCostumeCarryItemList = new List<ItemData>();

		// 変身の場合は今のキャラの性別に合わせた衣装を表示する
		if (Category == FilterCategory.None)
		{
			// None is treated as All. In Change mode the XOR then flips the costume flag for the
			// gender opposite the selected character's model, which clears it when All contains
			// it.
			Category = FilterCategory.All;
			if (StaticGameVarbs.ItListType == ItemListType.Change)
			{
				int selectCharaId = StaticGameVarbs.SelectEquipCharaId;
				GenderType gender = ModelStaticData.GetGenderType(StaticGameVarbs.UniqueCharacterList[selectCharaId.ToString()].ModelId);
				switch (gender)
				{
				case GenderType.Female:
					Category ^= FilterCategory.ManCostume;
					break;
				case GenderType.Male:
					Category ^= FilterCategory.WoManCostume;
					break;
				}
			}
		}
		
		// Weapon, Costume and All match only these exact values. Any combined mask, including the
		// one built above, goes to the default branch.
		switch (Category)
		{
			case FilterCategory.Weapon:
				m_filCarryItemList = m_carryItems[ItemType.Weapon].Values.ToList();
				m_filWeaponCarryItemList = m_carryItems[ItemType.Weapon].Values.ToList();
				break;

			case FilterCategory.Costume:
				m_filCarryItemList = m_carryItems[ItemType.Costume].Values.ToList();
				m_filCostumeCarryItemList = m_carryItems[ItemType.Costume].Values.ToList();
				break;

			case FilterCategory.All:
				m_filCarryItemList = m_carryItems[ItemType.Weapon].Values.ToList();
				m_filCarryItemList = m_filCarryItemList.Concat(m_carryItems[ItemType.Costume].Values.ToList()).ToList();
				m_filWeaponCarryItemList = m_carryItems[ItemType.Weapon].Values.ToList();
				m_filCostumeCarryItemList = m_carryItems[ItemType.Costume].Values.ToList();
				break;

			// Checks each item against every set flag: weapon flags compare WeaponType, and
			// costume flags compare the gender of the costume's model. An item with no Weapon or
			// Costume fails those checks. Items keep the dictionaries' enumeration order.
			default:
				foreach (var carryDataArray in m_carryItems)
				{
					foreach (var carryData in carryDataArray.Value.Values)
					{
						// Comparing the count before and after the flag checks shows whether this
						// item was added, and only then is it also put into its type subset.
						int prevCount = m_filCarryItemList.Count;

						if ((Category & FilterCategory.Sword) != 0)
						{
							if (carryData.Weapon != null)
							{
								if (carryData.Weapon.WeaponType == WeaponType.Sword)
								{
									m_filCarryItemList.Add(carryData);
								}
							}
						}

						if ((Category & FilterCategory.Lance) != 0)
						{
							if (carryData.Weapon != null)
							{
								if (carryData.Weapon.WeaponType == WeaponType.Lance)
								{
									m_filCarryItemList.Add(carryData);
								}
							}
						}

						if ((Category & FilterCategory.Hammer) != 0)
						{
							if (carryData.Weapon != null)
							{
								if (carryData.Weapon.WeaponType == WeaponType.Hammer)
								{
									m_filCarryItemList.Add(carryData);
								}
							}
						}

						if ((Category & FilterCategory.Bow) != 0)
						{
							if (carryData.Weapon != null)
							{
								if (carryData.Weapon.WeaponType == WeaponType.Bow)
								{
									m_filCarryItemList.Add(carryData);
								}
							}
						}

						if ((Category & FilterCategory.Gun) != 0)
						{
							if (carryData.Weapon != null)
							{
								if (carryData.Weapon.WeaponType == WeaponType.Gun)
								{
									m_filCarryItemList.Add(carryData);
								}
							}
						}

						if ((Category & FilterCategory.Wand) != 0)
						{
							if (carryData.Weapon != null)
							{
								if (carryData.Weapon.WeaponType == WeaponType.Wand)
								{
									m_filCarryItemList.Add(carryData);
								}
							}
						}

						if ((Category & FilterCategory.WoManCostume) != 0)
						{
							if (carryData.Costume != null)
							{
								if (ModelStaticData.GetGenderType(carryData.Costume.ModelId) == GenderType.Female)
								{
									m_filCarryItemList.Add(carryData);
								}
							}
						}

						if ((Category & FilterCategory.ManCostume) != 0)
						{
							if (carryData.Costume != null)
							{
								if (ModelStaticData.GetGenderType(carryData.Costume.ModelId) == GenderType.Male)
								{
									m_filCarryItemList.Add(carryData);
								}
							}
						}


						if (prevCount < m_filCarryItemList.Count)
						{
							switch (carryData.Type)
							{
								case ItemType.Weapon: m_filWeaponCarryItemList.Add(carryData); break;
								case ItemType.Costume: m_filCostumeCarryItemList.Add(carryData); break;
							}
						}

					}
				}
				break;
		}
	}

	/// <summary>
	/// 並び替えを行う。
	/// </summary>
	/// <param name="Order"></param>
	/// <param name="SoCategory"></param>
	public void CreateSoList(ListOrder Order, SortCategory SoCategory, bool IsEquippedItemWithFrontOfList)
	{
		// Needs CreateFilList to have run first, so that the weapon and costume subsets match the
		// filtered list being sorted.
		if (m_filCarryItemList == null)
		{
			Console.LogError("ListNot!!", true);
			return;
		}

		// 現在のアイテムリストをソートして置いておく
		IOrderedEnumerable<ItemData> firstSorted = null;

		// ソートを行う2つ目のリスト用の変数
		IOrderedEnumerable<ItemData> secondSorted = null;
		IOrderedEnumerable<ItemData> secondCostumeSorted = null;

		IOrderedEnumerable<ItemData> thirdSorted = null;

		// Every sort ends with Rarity, EvoRank, OriginId and Id as tie breakers in the same
		// direction. LINQ ordering is stable, so any remaining ties keep the filtered order.
		switch (Order)
		{
			case ListOrder.Ascend:
				switch (SoCategory)
				{
				case SortCategory.Obtaining:
					// Obtaining sorts by received date, then by CarryId, before the shared tie
					// breakers.
					firstSorted
						= m_filCarryItemList.OrderBy(s => s.RecivedDate)
							.ThenBy(s => s.CarryId)
							.ThenBy(s => s.Rarity)
							.ThenBy(s => s.EvoRank)
							.ThenBy(s => s.OriginId)
							.ThenBy(s => s.Id);
					break;

				case SortCategory.Rarity:
					firstSorted
						= m_filCarryItemList.OrderBy(s => s.Rarity)
							.ThenBy(s => s.EvoRank)
							.ThenBy(s => s.OriginId)
							.ThenBy(s => s.Id);
					break;
				case SortCategory.Level:
					firstSorted
						= m_filCarryItemList.OrderBy(s => s.Level)
							.ThenBy(s => s.Rarity)
							.ThenBy(s => s.EvoRank)
							.ThenBy(s => s.OriginId)
							.ThenBy(s => s.Id);
					break;

				case SortCategory.Grade:
					firstSorted
						= m_filCarryItemList.OrderBy(s => s.Grade)
							.ThenBy(s => s.Rarity)
							.ThenBy(s => s.EvoRank)
							.ThenBy(s => s.OriginId)
							.ThenBy(s => s.Id);
					break;

				case SortCategory.Exp:
					firstSorted
						= m_filCarryItemList.OrderBy(s => s.FixAttachExp)
							.ThenBy(s => s.Rarity)
							.ThenBy(s => s.EvoRank)
							.ThenBy(s => s.OriginId)
							.ThenBy(s => s.Id);
					break;

				case SortCategory.SalePrice:
					firstSorted
						= m_filCarryItemList.OrderBy(s => s.SalePrice)
							.ThenBy(s => s.Rarity)
							.ThenBy(s => s.EvoRank)
							.ThenBy(s => s.OriginId)
							.ThenBy(s => s.Id);
					break;

				// Weapon stat sorts read only the weapon subset, since the key needs Weapon or
				// Unit. Costumes are appended after the switch below.
				case SortCategory.Attack:
						firstSorted
							= m_filWeaponCarryItemList.OrderBy(s => s.Weapon.FixAttack())
								.ThenBy(s => s.Rarity)
								.ThenBy(s => s.EvoRank)
								.ThenBy(s => s.OriginId)
								.ThenBy(s => s.Id);
						break;

				case SortCategory.AttackType:
					firstSorted
						= m_filWeaponCarryItemList.OrderBy(s => s.Weapon.AttackType)
								.ThenBy(s => s.Rarity)
								.ThenBy(s => s.EvoRank)
								.ThenBy(s => s.OriginId)
								.ThenBy(s => s.Id);
					break;

				case SortCategory.AttackSpeed:
					firstSorted
						= m_filWeaponCarryItemList.OrderBy(s => s.Weapon.AttackSpanFrame)
								.ThenBy(s => s.Rarity)
								.ThenBy(s => s.EvoRank)
								.ThenBy(s => s.OriginId)
								.ThenBy(s => s.Id);
					break;

				case SortCategory.Range:
					firstSorted
						= m_filWeaponCarryItemList.OrderBy(s => s.Weapon.Range)
								.ThenBy(s => s.Rarity)
								.ThenBy(s => s.EvoRank)
								.ThenBy(s => s.OriginId)
								.ThenBy(s => s.Id);
					break;

				case SortCategory.UnitSize:
						firstSorted
							= m_filWeaponCarryItemList.OrderBy(s => s.Unit.Size)
									.ThenBy(s => s.Rarity)
									.ThenBy(s => s.EvoRank)
									.ThenBy(s => s.OriginId)
									.ThenBy(s => s.Id);
						break;

					case SortCategory.UnitHp:
						firstSorted
							= m_filWeaponCarryItemList.OrderBy(s => s.Unit.Hp)
									.ThenBy(s => s.Rarity)
									.ThenBy(s => s.EvoRank)
									.ThenBy(s => s.OriginId)
									.ThenBy(s => s.Id);
						break;

				case SortCategory.UnitAttack:
					firstSorted
						= m_filWeaponCarryItemList.OrderBy(s => s.Unit.Attack)
								.ThenBy(s => s.Rarity)
								.ThenBy(s => s.EvoRank)
								.ThenBy(s => s.OriginId)
								.ThenBy(s => s.Id);
					break;

				case SortCategory.UnitDefense:
					firstSorted
						= m_filWeaponCarryItemList.OrderBy(s => s.Unit.Defense)
								.ThenBy(s => s.Rarity)
								.ThenBy(s => s.EvoRank)
								.ThenBy(s => s.OriginId)
								.ThenBy(s => s.Id);
					break;

				case SortCategory.UnitSpeed:
						firstSorted
							= m_filWeaponCarryItemList.OrderBy(s => s.Unit.RunSpeed)
									.ThenBy(s => s.Rarity)
									.ThenBy(s => s.EvoRank)
									.ThenBy(s => s.OriginId)
									.ThenBy(s => s.Id);
						break;
				// Picture-book order sorts weapons and costumes separately, each by its own
				// LibraryId. The costume result is appended after the weapons below.
				case SortCategory.PictureBookID:
					firstSorted
						= m_filWeaponCarryItemList.OrderBy(s => s.Weapon.LibraryId)
							.ThenBy(s => s.Rarity)
							.ThenBy(s => s.EvoRank)
							.ThenBy(s => s.OriginId)
							.ThenBy(s => s.Id);
					secondSorted
						= m_filCostumeCarryItemList.OrderBy(s => s.Costume.LibraryId)
							.ThenBy(s => s.Rarity)
							.ThenBy(s => s.EvoRank)
							.ThenBy(s => s.OriginId)
							.ThenBy(s => s.Id);
					break;

					// Hp and Defense need Costume, so only the costume subset is sorted here; the
					// weapons are appended after.
					case SortCategory.Hp:
						firstSorted
							= m_filCostumeCarryItemList.OrderBy(s => s.Costume.FixHp())
									.ThenBy(s => s.Rarity)
									.ThenBy(s => s.EvoRank)
									.ThenBy(s => s.OriginId)
									.ThenBy(s => s.Id);
						break;

					case SortCategory.Defense:
						firstSorted
							= m_filCostumeCarryItemList.OrderBy(s => s.Costume.FixDefense())
									.ThenBy(s => s.Rarity)
									.ThenBy(s => s.EvoRank)
									.ThenBy(s => s.OriginId)
									.ThenBy(s => s.Id);
						break;

				// Ability also sorts only costumes. The block after the switch reorders them and
				// appends the weapons.
				case SortCategory.Ability:
					firstSorted
						= m_filCostumeCarryItemList.OrderBy(s => s.Costume.Ability.Id)
							.ThenBy(s => s.Rarity)
							.ThenBy(s => s.EvoRank)
							.ThenBy(s => s.OriginId)
							.ThenBy(s => s.Id);
					break;

				default:
					Console.LogError("SoCategory Error",true);
					break;
				}				
				break;

			case ListOrder.Descend:
				switch (SoCategory)
				{
				case SortCategory.Obtaining:
					firstSorted
						= m_filCarryItemList.OrderByDescending(s => s.RecivedDate)
							.ThenByDescending(s => s.CarryId)
							.ThenByDescending(s => s.Rarity)
							.ThenByDescending(s => s.EvoRank)
							.ThenByDescending(s => s.OriginId)
							.ThenByDescending(s => s.Id);
					break;

				case SortCategory.Rarity:
					firstSorted
						= m_filCarryItemList.OrderByDescending(s => s.Rarity)
							.ThenByDescending(s => s.EvoRank)
							.ThenByDescending(s => s.OriginId)
							.ThenByDescending(s => s.Id);
					break;
				case SortCategory.Level:
					firstSorted
						= m_filCarryItemList.OrderByDescending(s => s.Level)
							.ThenByDescending(s => s.Rarity)
							.ThenByDescending(s => s.EvoRank)
							.ThenByDescending(s => s.OriginId)
							.ThenByDescending(s => s.Id);
					break;

				case SortCategory.Grade:
					firstSorted
						= m_filCarryItemList.OrderByDescending(s => s.Grade)
							.ThenByDescending(s => s.Rarity)
							.ThenByDescending(s => s.EvoRank)
							.ThenByDescending(s => s.OriginId)
							.ThenByDescending(s => s.Id);
					break;

				case SortCategory.Exp:
					firstSorted
						= m_filCarryItemList.OrderByDescending(s => s.FixAttachExp)
							.ThenByDescending(s => s.Rarity)
							.ThenByDescending(s => s.EvoRank)
							.ThenByDescending(s => s.OriginId)
							.ThenByDescending(s => s.Id);
					break;

				case SortCategory.SalePrice:
					firstSorted
						= m_filCarryItemList.OrderByDescending(s => s.SalePrice)
							.ThenByDescending(s => s.Rarity)
							.ThenByDescending(s => s.EvoRank)
							.ThenByDescending(s => s.OriginId)
							.ThenByDescending(s => s.Id);
					break;

				case SortCategory.Attack:
						firstSorted
							= m_filWeaponCarryItemList.OrderByDescending(s => s.Weapon.FixAttack())
									.ThenByDescending(s => s.Rarity)
									.ThenByDescending(s => s.EvoRank)
									.ThenByDescending(s => s.OriginId)
									.ThenByDescending(s => s.Id);
						break;

				case SortCategory.AttackType:
					firstSorted
						= m_filWeaponCarryItemList.OrderByDescending(s => s.Weapon.AttackType)
								.ThenByDescending(s => s.Rarity)
								.ThenByDescending(s => s.EvoRank)
								.ThenByDescending(s => s.OriginId)
								.ThenByDescending(s => s.Id);
					break;

				case SortCategory.AttackSpeed:
					firstSorted
						= m_filWeaponCarryItemList.OrderByDescending(s => s.Weapon.AttackSpanFrame)
								.ThenByDescending(s => s.Rarity)
								.ThenByDescending(s => s.EvoRank)
								.ThenByDescending(s => s.OriginId)
								.ThenByDescending(s => s.Id);
					break;

				case SortCategory.Range:
					firstSorted
						= m_filWeaponCarryItemList.OrderByDescending(s => s.Weapon.Range)
								.ThenByDescending(s => s.Rarity)
								.ThenByDescending(s => s.EvoRank)
								.ThenByDescending(s => s.OriginId)
								.ThenByDescending(s => s.Id);
					break;

				case SortCategory.UnitSize:
						firstSorted
							= m_filWeaponCarryItemList.OrderByDescending(s => s.Unit.Size)
									.ThenByDescending(s => s.Rarity)
									.ThenByDescending(s => s.EvoRank)
									.ThenByDescending(s => s.OriginId)
									.ThenByDescending(s => s.Id);
						break;

					case SortCategory.UnitHp:
						firstSorted
							= m_filWeaponCarryItemList.OrderByDescending(s => s.Unit.Hp)
									.ThenByDescending(s => s.Rarity)
									.ThenByDescending(s => s.EvoRank)
									.ThenByDescending(s => s.OriginId)
									.ThenByDescending(s => s.Id);
						break;

				case SortCategory.UnitAttack:
					firstSorted
						= m_filWeaponCarryItemList.OrderByDescending(s => s.Unit.Attack)
								.ThenByDescending(s => s.Rarity)
								.ThenByDescending(s => s.EvoRank)
								.ThenByDescending(s => s.OriginId)
								.ThenByDescending(s => s.Id);
					break;

				case SortCategory.UnitDefense:
					firstSorted
						= m_filWeaponCarryItemList.OrderByDescending(s => s.Unit.Defense)
								.ThenByDescending(s => s.Rarity)
								.ThenByDescending(s => s.EvoRank)
								.ThenByDescending(s => s.OriginId)
								.ThenByDescending(s => s.Id);
					break;

				case SortCategory.UnitSpeed:
						firstSorted
							= m_filWeaponCarryItemList.OrderByDescending(s => s.Unit.RunSpeed)
									.ThenByDescending(s => s.Rarity)
									.ThenByDescending(s => s.EvoRank)
									.ThenByDescending(s => s.OriginId)
									.ThenByDescending(s => s.Id);
						break;

				case SortCategory.PictureBookID:
					firstSorted
						= m_filWeaponCarryItemList.OrderByDescending(s => s.Weapon.LibraryId)
							.ThenByDescending(s => s.Rarity)
							.ThenByDescending(s => s.EvoRank)
							.ThenByDescending(s => s.OriginId)
							.ThenByDescending(s => s.Id);
					secondSorted
						= m_filCostumeCarryItemList.OrderByDescending(s => s.Costume.LibraryId)
							.ThenByDescending(s => s.Rarity)
							.ThenByDescending(s => s.EvoRank)
							.ThenByDescending(s => s.OriginId)
							.ThenByDescending(s => s.Id);
					break;

					case SortCategory.Hp:
						firstSorted
							= m_filCostumeCarryItemList.OrderByDescending(s => s.Costume.FixHp())
									.ThenByDescending(s => s.Rarity)
									.ThenByDescending(s => s.EvoRank)
									.ThenByDescending(s => s.OriginId)
									.ThenByDescending(s => s.Id);
						break;

					case SortCategory.Defense:
						firstSorted
							= m_filCostumeCarryItemList.OrderByDescending(s => s.Costume.FixDefense())
									.ThenByDescending(s => s.Rarity)
									.ThenByDescending(s => s.EvoRank)
									.ThenByDescending(s => s.OriginId)
									.ThenByDescending(s => s.Id);
						break;

				case SortCategory.Ability:
					firstSorted
						= m_filCostumeCarryItemList.OrderByDescending(s => s.Costume.Ability.Id)
							.ThenByDescending(s => s.Rarity)
							.ThenByDescending(s => s.EvoRank)
							.ThenByDescending(s => s.OriginId)
							.ThenByDescending(s => s.Id);
					break;

				default:
					Console.LogError("SoCategory Error",true);
					break;
				}

				break;

		default:
				Console.LogError("Order Error",true);
			break;
		}

		// ここまでに、firstSortedに武器のリスト、secondSortedに衣装のリストができているはず
		m_filCarryItemList = firstSorted.ToList();
		// At this point the list holds the first sort's result. For categories that cover one type
		// only, the other type is appended here, sorted by the tie breakers in the same direction.
		// Example: Attack descending gives all weapons by attack, then all costumes by rarity
		// descending.
		switch (SoCategory)
		{
		case SortCategory.Obtaining:
		case SortCategory.Rarity:
		case SortCategory.Level:
		case SortCategory.Grade:
		case SortCategory.Exp:
		case SortCategory.SalePrice:
			// どれにも該当しない場合は後続処理をパスする
			break;
		case SortCategory.Attack:
		case SortCategory.AttackType:
		case SortCategory.AttackSpeed:
		case SortCategory.Range:
		case SortCategory.UnitSize:
		case SortCategory.UnitHp:
		case SortCategory.UnitAttack:
		case SortCategory.UnitDefense:
		case SortCategory.UnitSpeed:
			// 昇降順の処理用に作成したソート結果を取得し、オーダー(昇降順)に応じてソートし直す
			switch (Order) {
			case ListOrder.Ascend:
				secondCostumeSorted = m_filCostumeCarryItemList.OrderBy(s => s.Rarity)
					.ThenBy(s => s.EvoRank)
					.ThenBy(s => s.OriginId)
					.ThenBy(s => s.Id);
				break;
			case ListOrder.Descend:
				secondCostumeSorted = m_filCostumeCarryItemList.OrderByDescending(s => s.Rarity)
					.ThenByDescending(s => s.EvoRank)
					.ThenByDescending(s => s.OriginId)
					.ThenByDescending(s => s.Id);
				break;
			default:
				Console.LogError("Order Error", true);
				break;
			}
			m_filCarryItemList = m_filCarryItemList.Concat(secondCostumeSorted.ToList()).ToList();
			break;
		case SortCategory.PictureBookID:
			// ここが衣装
			// ここで合成する
			m_filCarryItemList = m_filCarryItemList.Concat(secondSorted.ToList()).ToList();
			break;
		case SortCategory.Hp:
		case SortCategory.Defense:
			// 昇降順の処理用に作成したソート結果を取得し、オーダー(昇降順)に応じてソートし直す
			switch (Order) {
			case ListOrder.Ascend:
				thirdSorted = m_filWeaponCarryItemList.OrderBy(s => s.Rarity)
					.ThenBy(s => s.EvoRank)
					.ThenBy(s => s.OriginId)
					.ThenBy(s => s.Id);
				break;
			case ListOrder.Descend:
				thirdSorted = m_filWeaponCarryItemList.OrderByDescending(s => s.Rarity)
					.ThenByDescending(s => s.EvoRank)
					.ThenByDescending(s => s.OriginId)
					.ThenByDescending(s => s.Id);
				break;
			default:
				Console.LogError("Order Error", true);
				break;
			}
			m_filCarryItemList = m_filCarryItemList.Concat(thirdSorted.ToList()).ToList();
			break;
		// Costumes with Ability Id 0 are pulled out and placed after the costumes that have an
		// ability, in either direction. All weapons follow after them.
		case SortCategory.Ability:
			// いわくつきが非いわくつきより前に出るように順序の格納
			List<ItemData> firstAbilityItem = new List<ItemData>();
			IOrderedEnumerable<ItemData> firstAbilitySorted = null;
			IOrderedEnumerable<ItemData> firstWeaponSorted = null;
			IOrderedEnumerable<ItemData> secondAbilitySorted = null;
			for (int i = 0; i < m_filCarryItemList.Count; i++)
			{
				if (m_filCarryItemList[i].Costume.Ability.Id == 0)
				{
					 firstAbilityItem.Add(m_filCarryItemList[i]);
				}
			}

			// Removed back to front so that RemoveAt does not shift entries not yet checked.
			for (int i = m_filCarryItemList.Count - 1; i >= 0; i--)
			{
				if (m_filCarryItemList[i].Costume.Ability.Id == 0)
				{
					m_filCarryItemList.RemoveAt(i);
				}
			}

			// オーダーに応じて並び替え
			switch (Order)
			{
				case ListOrder.Ascend:
					firstAbilitySorted
						= firstAbilityItem.OrderBy(s => s.Rarity)
										  .ThenBy(s => s.EvoRank)
										  .ThenBy(s => s.OriginId)
										  .ThenBy(s => s.Id);
					secondAbilitySorted = m_filCarryItemList.OrderBy(s => s.Costume.Ability.Id)
										  .ThenBy(s => s.Rarity)
										  .ThenBy(s => s.EvoRank)
										  .ThenBy(s => s.OriginId)
										  .ThenBy(s => s.Id);
					firstWeaponSorted = m_filWeaponCarryItemList.OrderBy(s => s.Rarity)
									.ThenBy(s => s.EvoRank)
									.ThenBy(s => s.OriginId)
									.ThenBy(s => s.Id);
					break;
				case ListOrder.Descend:
					firstAbilitySorted
						= firstAbilityItem.OrderByDescending(s => s.Rarity)
										  .ThenByDescending(s => s.EvoRank)
										  .ThenByDescending(s => s.OriginId)
										  .ThenByDescending(s => s.Id);
					secondAbilitySorted
						= m_filCarryItemList.OrderByDescending(s => s.Costume.Ability.Id)
											.ThenByDescending(s => s.Rarity)
											.ThenByDescending(s => s.EvoRank)
											.ThenByDescending(s => s.OriginId)
											.ThenByDescending(s => s.Id);
					firstWeaponSorted
						= m_filWeaponCarryItemList.OrderByDescending(s => s.Rarity)
										   .ThenByDescending(s => s.EvoRank)
										   .ThenByDescending(s => s.OriginId)
										   .ThenByDescending(s => s.Id);
					break;
				default:
					Console.LogError("Order Error", true);
					break;
			}
			m_filCarryItemList = secondAbilitySorted.ToList().Concat(firstAbilitySorted.ToList()).ToList();
			// Weapons go last, ordered only by the tie breakers.
			m_filCarryItemList = m_filCarryItemList.Concat(firstWeaponSorted.ToList()).ToList();
			break;
	}

	// Applied last, so equipped items are pulled out of the finished order and moved to the front.
	if (IsEquippedItemWithFrontOfList)
	{
		// 装備している武器・衣装は前につける
		EquippedItemWithFrontOfList();
	}
}

	/// <summary>
	/// 装備している武器・衣装は前につける
	/// </summary>
	private void EquippedItemWithFrontOfList() {
		// One slot for each EquipId from 1 to 6. The switch maps each id to a fixed display
		// position n, so equipped items come out in that position order rather than by id.
		ItemData[] listCostume = new ItemData[6];
		ItemData[] listWeapon = new ItemData[6];

		for (int i = m_filCarryItemList.Count - 1; i >= 0; i--)
		{
			ItemData item = m_filCarryItemList[i];
			if (item.EquipId != 0)
			{
				// 装備中
				int n = 0;
				// Example: EquipId 2 maps to position 0, so that character's weapon and costume
				// become the first two entries.
				switch (item.EquipId)
				{
				case 1: // キイ
					n = 2; break;
				case 2: // イヨ
					n = 0; break;
				case 3: // 奏
					n = 4; break;
				case 4: // 伊織
					n = 3; break;
				case 5: // 恭文
					n = 1; break;
				case 6: // タイガ
					n = 5; break;
				default:
						Console.LogError("Illegal EquipId = " + item.EquipId, true);
					// An unknown EquipId is logged, and the item stays where it is in the sorted
					// order.
					continue;
				}

				if (item.Type == ItemType.Weapon)
				{
					listWeapon[n] = item;
				}
				else
				{
					listCostume[n] = item;
				}
				m_filCarryItemList.RemoveAt(i);
			}
		}

		// Items that are not equipped keep their sorted order behind the equipped ones.
		List<ItemData> listAll = m_filCarryItemList;
		m_filCarryItemList = new List<ItemData>();

		// At each position the weapon goes before the costume; empty positions are skipped.
		for (int i = 0; i < 6; i++)
		{
			if (listWeapon[i] != null)
			{
				m_filCarryItemList.Add(listWeapon[i]);
			}
			if (listCostume[i] != null)
			{
				m_filCarryItemList.Add(listCostume[i]);
			}
		}

		// まだ使われてない武器・衣装は後ろにつける
		m_filCarryItemList.AddRange(listAll);
	}

	// 選択キャラのデータを返す
	public ItemData GetNowCharaItemData(ItemType type)
	{
		// Returns the item the selected character has equipped for this type. After InitItemList
		// the Weapon and Costume keys exist, but the character key must also exist, or the indexer
		// throws KeyNotFoundException.
		if (m_charaEquipCarryIdList.ContainsKey(type) == false)
		{
			Console.LogWarning("type errer ",true);
			return null;
		}
		int selectCharaId = StaticGameVarbs.SelectEquipCharaId;

		int carryId = m_charaEquipCarryIdList[type][selectCharaId];

		return m_carryItems[type][carryId];
	}

	/// <summary>
	/// 表示するアイコンのリソース設定
	/// </summary>
	/// <param name="Idata"></param>
	/// <param name="Ddata"></param>
	public void UpdateIconUI(ItemData Idata, IconBaseAllUI Ddata)
	{
		// Binds one item to one icon. Dram icons are reused as the list scrolls, so every call
		// sets each part of the icon, including the switch between the weapon and costume sub-UI.
		string iconBasePath = GameConst.CATEGORYICON_RESOURCE_PATH;
		string itemName = string.Empty;
		string iconStr = "Icon";

		switch (Idata.Type)
		{
			case ItemType.Costume:
				// An icon that last showed a weapon drops that UI before a costume UI is made on
				// it.
				if (Ddata.WeaponUi != null)
				{
					Ddata.RemoveWeaponUI();
				}

				itemName = "Costume";
				iconBasePath += itemName + iconStr + "_M2";

				// The callback passed in turns off the collider of the new sub-UI's InputUI.
				Ddata.CreateCostumeUI("IconAll_" + itemName + '_' + Idata.CarryId, iconBasePath,
					() => 
					{
						Ddata.CostumeUi.InputUI.IsColliderEnable = false;
					});

				// Every entry shows real data except a picture-book entry that is NotFound, which
				// shows the blank texture instead.
				if (StaticGameVarbs.ItListType != ItemListType.PictureBook ||
					Idata.LibraryState != ItemLibraryState.NotFound)
				{
					Ddata.CostumeUi.SetCostumeData(Idata.Costume);
				}
				else
				{
					Ddata.CostumeUi.SetIconTex(m_blankCharaTex);
				}

				break;

			case ItemType.Weapon:
				if (Ddata.CostumeUi != null)
				{
					Ddata.RemoveCostumeUI();
				}

				itemName = "Weapon";
				iconBasePath += itemName + iconStr + "_M2";

				Ddata.CreateWeaponUI("IconAll_" + itemName + '_' + Idata.CarryId, iconBasePath,
					() =>
					{
						Ddata.WeaponUi.InputUI.IsColliderEnable = false;
					});

				if (StaticGameVarbs.ItListType != ItemListType.PictureBook ||
					Idata.LibraryState != ItemLibraryState.NotFound)
				{
					Ddata.WeaponUi.SetWeaponData(Idata.Weapon, Idata.Unit);
				}
				else
				{
					// A NotFound weapon gets the blank main texture and an empty sub icon.
					Ddata.WeaponUi.SetMainIconTex(m_blankCharaTex);
					Ddata.WeaponUi.SetSubIconTex(string.Empty);
					Ddata.WeaponUi.SetSizeIcon();
				}
				break;
		}




		if (StaticGameVarbs.ItListType != ItemListType.PictureBook)
		{
			// The limit is MaxLevel only when IsBaseEnhance is set; otherwise it is the current
			// level, so the check passes and the level shows in LEVEL_MAX_COLOR. Example: level 5
			// with IsBaseEnhance false shows as maxed.
			int maxLevel = (Idata.IsBaseEnhance) ? Idata.MaxLevel : Idata.Level;
			if (Idata.Level >= maxLevel)
			{
				Ddata.SetLevelNum(Idata.Level, GameConst.LEVEL_MAX_COLOR);
			}
			else
			{
				Ddata.SetLevelNum(Idata.Level, Color.white);
			}
		}
		else
		{
			if (Ddata.LevelNumObj.activeInHierarchy)
			{
				Ddata.LevelNumObj.SetActive(false);
			}
			Ddata.SetActiveLibrary(true);
		}

		//選択更新
		if (StaticGameVarbs.ItListType == ItemListType.SelectMaterial ||
			StaticGameVarbs.ItListType == ItemListType.Warehouse)
		{
			//選択数の更新
			if (Idata.MaterialId != 0)
			{
				// Shows the 1-based selection number assigned in InitItemList.
				Ddata.SetMatSelectActive(true, Idata.MaterialId);
			}
			else
			{
				Ddata.SetMatSelectActive(false, 0);
			}
		}
		else
		{
			Ddata.SetMatSelectActive(false, 0);
		}


		// Picture-book icons skip the lock, equip and new markers, and DimChange sets their sort
		// label.
		if (StaticGameVarbs.ItListType == ItemListType.PictureBook)
		{
			DimChange(Idata, Ddata);
			return;
		}

		//装備アイコン更新
		if (Idata.Lock != 0 && Idata.EquipId == 0)
		{
			// The lock mark shows only on items that are not equipped; otherwise the equip mark
			// takes its place.
			Ddata.SetLockActive(true);

		}
		else
		{
			Ddata.SetLockActive(false);
		}

		if (Idata.EquipId != 0)
		{
			Ddata.SetEquipActive(true, Idata.EquipId);
		}
		else
		{
			Ddata.SetEquipActive(false, 0);
		}

		Ddata.SetNewSprite(Idata.NewGet);

		// The label uses the sort category and order stored in StaticGameVarbs, not the values
		// passed to CreateScrollIconAll.
		SortPrmUpdate(Idata, Ddata, StaticGameVarbs.SoCategory, StaticGameVarbs.ListOrderType);

		DimChange(Idata, Ddata);
	}

	/// <summary>
	/// Sets the dim overlay for each list mode. Its collider is switched together with it, which
	/// decides whether the DimInput press and long-tap callbacks set up in CreateScrollIconAll can
	/// fire.
	/// </summary>
	private void DimChange(ItemData Idata, IconBaseAllUI Ddata)
	{
		switch (StaticGameVarbs.ItListType)
		{
			case ItemListType.Change://変更
									 //装備中のキャラがいる　±　選択中のキャラにまだ装備させていない（選択アイコンに重ならない）
				bool isDim = (StaticGameVarbs.SelectEquipCharaId == Idata.EquipId )
							||
							(StaticGameVarbs.SelectItem != null && StaticGameVarbs.SelectItem.Type == Idata.Type &&
							StaticGameVarbs.SelectItem.CarryId == Idata.CarryId);

				// Change mode dims the item the selected character already wears and the item that
				// is currently selected.
				if (isDim == true)
				{
					Ddata.SetDimEnabled(true);
					Ddata.DimInput.IsColliderEnable = true;
				}
				else
				{
					Ddata.SetDimEnabled(false);
					Ddata.DimInput.IsColliderEnable = false;
				}

				break;

			case ItemListType.SelectEvolution://進化

				// Evolution mode dims items at the service's max EvoRank or without an evolution
				// target. It undims items below that rank that have a target, and each branch
				// changes the overlay only when its state differs.
				if (Idata.EvoRank == StaticGameVarbs.ServiceStatus.EvoRankMax || Idata.EvoTargetId == 0)
				{
					if (!Ddata.GetDimEnabled())
					{
						Ddata.SetDimEnabled(true);
						Ddata.DimInput.IsColliderEnable = true;
					}
				}
				if (Idata.EvoRank < StaticGameVarbs.ServiceStatus.EvoRankMax && Idata.EvoTargetId != 0)
				{
					if (Ddata.GetDimEnabled())
					{
						Ddata.SetDimEnabled(false);
						Ddata.DimInput.IsColliderEnable = false;
					}
				}
				break;

			case ItemListType.SelectBase://母体に選択可能ならDimしない
				//母体になり得ない武器はDimする
				if (Idata.IsBaseEnhance)
				{
					// Base selection dims every item that cannot be an enhancement base.
					Ddata.SetDimEnabled(false);
					Ddata.SetDimColliderEnabled(false);
				}
				else if (Idata.IsBaseEnhance == false)
				{
					Ddata.SetDimEnabled(true);
					Ddata.SetDimColliderEnabled(true);
				}
				break;

			case ItemListType.SelectMaterial:
			case ItemListType.Warehouse:
				//選択アイコン、装備中武器　±　材料アイコン
				bool isDimDef = Idata.EquipId != 0 || Idata.Lock != 0 ||
								(StaticGameVarbs.SelectItem != null && StaticGameVarbs.SelectItem.Type == Idata.Type &&
								StaticGameVarbs.SelectItem.CarryId == Idata.CarryId);
				// Equipped, locked or currently selected items get a dim whose collider is on.
				// Chosen materials show a dim with its collider off, so the dim's callbacks do not
				// receive the touch.
				bool isDimMat = Idata.MaterialId != 0;

				if (isDimDef == true)
				{
					Ddata.SetDimEnabled(true);

					Ddata.DimInput.IsColliderEnable = true;
				}
				else if (isDimMat == true)
				{
					Ddata.SetDimEnabled(true);

					Ddata.DimInput.IsColliderEnable = false;
				}
				else
				{
					Ddata.DimInput.IsColliderEnable = false;
					Ddata.SetDimEnabled(false);
				}

				break;

			// Carried entries are undimmed; Discovered and NotFound entries are dimmed with the
			// dim collider on.
			case ItemListType.PictureBook:
				if (Idata.LibraryState == ItemLibraryState.Carried)
				{
					Ddata.SetDimEnabled(false);
					Ddata.DimInput.IsColliderEnable = false;

					Ddata.DimInput.enabled = true;
				}
				else if (Idata.LibraryState == ItemLibraryState.Discovered)
				{
					Ddata.SetDimEnabled(true);
					Ddata.DimInput.IsColliderEnable = true;

					Ddata.DimInput.enabled = true;
				}
				else if (Idata.LibraryState == ItemLibraryState.NotFound)
				{
					Ddata.SetDimEnabled(true);
					Ddata.DimInput.IsColliderEnable = true;
					Ddata.DimInput.enabled = true;
				}
				// Picture-book icons return from UpdateIconUI before its own SortPrmUpdate call,
				// so the label is set here instead.
				SortPrmUpdate(Idata, Ddata, StaticGameVarbs.SoCategory, StaticGameVarbs.ListOrderType);
				break;
		}
	}

	/// <summary>
	/// 装備アイコンを変更
	/// </summary>
	public void EquipIconChange()
	{
		// Swaps equipment for the selected character. Its current item of this type takes the
		// selected item's old EquipId, and the selected item takes the character. Example:
		// character 3 wears A and picks B, which character 5 wears; A gets EquipId 5, B gets 3,
		// and the map becomes 3 -> B and 5 -> A.
		int selectCharaId = StaticGameVarbs.SelectEquipCharaId;
		ItemType type = StaticGameVarbs.SelectItem.Type;

		// Must be read before the swap, while the map still points at the old item.
		ItemData nowItem = GetNowCharaItemData(type);

		// 中身交換
		ItemData selectItem = StaticGameVarbs.SelectItem;
		nowItem.EquipId = selectItem.EquipId;
		selectItem.EquipId = StaticGameVarbs.SelectEquipCharaId;

		m_charaEquipCarryIdList[type][selectCharaId] = selectItem.CarryId;

		
		//bundleListをアップデート
		StaticGameVarbs.UpdateCharaDetailWithBundleList(selectItem, StaticGameVarbs.SelectCharaId);

		// 取り替える衣装・武器があらかじめ別のキャラに装備されていたら、キャラのリソースを開放する
		CharaResourceData.CacheResourceDestroy(StaticGameVarbs.SelectEquipCharaId);

		// EquipId 0 means the selected item was unequipped, so the old item is now free and no
		// other character needs updating.
		if (nowItem.EquipId != 0)
		{
			m_charaEquipCarryIdList[type][nowItem.EquipId] = nowItem.CarryId;

			//bundleListをアップデート
			StaticGameVarbs.UpdateCharaDetailWithBundleList(nowItem, nowItem.EquipId);

			// 古い衣装、武器は強制リロードへ
			CharaResourceData.CacheResourceDestroy(nowItem.EquipId);
		}
	}

	/// <summary>
	/// Sets the value shown on an icon for a sort category, and hides the size, rarity and ability
	/// parts that the category does not use.
	/// </summary>
	public void SortPrmUpdate(ItemData Idata, IconBaseAllUI Ddata,
		SortCategory SoCategory, ListOrder Order)
	{
		switch (SoCategory)
		{
			case SortCategory.Obtaining:
				Ddata.SetSizeActive(false, null);
				Ddata.SetRarityActive(false, 1, 0);
				Ddata.SetAbilityActive(false, null);
				switch (Order)
				{
					case ListOrder.Ascend:
						// Obtaining shows the rank in the list: position + 1 when ascending, count
						// - position when descending. Example: with 20 items the first entry shows
						// 1 ascending and 20 descending. IndexOf scans the list once for each
						// icon.
						Ddata.SetPrmNum(m_filCarryItemList.IndexOf(Idata) + 1, Color.white, true);
						break;
					case ListOrder.Descend:
						Ddata.SetPrmNum(m_filCarryItemList.Count - m_filCarryItemList.IndexOf(Idata), Color.white, true);
						break;
				}
				break;



			case SortCategory.Rarity:
				Ddata.SetSizeActive(false, null);
				Ddata.SetPrmNum(0, Color.white, false);
				Ddata.SetRarityActive(true, Idata.Rarity, Idata.EvoRank);
				break;

			case SortCategory.Level:
				Ddata.SetSizeActive(false, null);
				Ddata.SetRarityActive(false, 1, 0);
				Ddata.SetAbilityActive(false, null);
				// Level turns LEVEL_MAX_COLOR at or above MaxLevel; here the IsBaseEnhance rule
				// used in UpdateIconUI does not apply.
				if (Idata.Level >= Idata.MaxLevel)
				{
					Ddata.SetPrmNum(Idata.Level, GameConst.LEVEL_MAX_COLOR, true);
				}
				else
				{
					Ddata.SetPrmNum(Idata.Level, Color.white, true);
				}
				break;

			case SortCategory.Exp:
				Ddata.SetSizeActive(false, null);
				Ddata.SetRarityActive(false, 1, 0);
				Ddata.SetAbilityActive(false, null);
				int AttachExpSim = Idata.FixAttachExp;
				// The bonus color marks items whose simulated FixAttachExp differs from AttachExp.
				if (AttachExpSim == Idata.AttachExp)
				{
					Ddata.SetPrmNum(AttachExpSim, Color.white, true);
				}
				else
				{
					Ddata.SetPrmNum(AttachExpSim, GameConst.ENHANCEMENT_BONUS_COLOR, true);
				}
				break;

			case SortCategory.Attack:
				Ddata.SetSizeActive(false, null);
				Ddata.SetRarityActive(false, 1, 0);
				Ddata.SetAbilityActive(false, null);
				if (Idata.Weapon != null)
				{
					Ddata.SetPrmNum(Idata.Weapon.FixAttack(), Color.white, true);
				}
				else
				{
					Ddata.SetPrmNum("-", Color.white, true);
				}
				break;

			case SortCategory.AttackType:
				Ddata.SetSizeActive(false, null);
				Ddata.SetRarityActive(false, 1, 0);
				Ddata.SetAbilityActive(false, null);
				if (Idata.Weapon != null)
				{
					Ddata.SetPrmNum(WeaponData.GetAttackType(Idata.Weapon.AttackType), Color.white, true);
				}
				else
				{
					Ddata.SetPrmNum("-", Color.white, true);
				}
				break;

			case SortCategory.AttackSpeed:
				Ddata.SetSizeActive(false, null);
				Ddata.SetRarityActive(false, 1, 0);
				Ddata.SetAbilityActive(false, null);
				if (Idata.Weapon != null)
				{
					Ddata.SetPrmNum(Idata.Weapon.AttackSpanFrame, Color.white, true);
				}
				else
				{
					Ddata.SetPrmNum("-", Color.white, true);
				}
				break;

			case SortCategory.Range:
				Ddata.SetSizeActive(false, null);
				Ddata.SetRarityActive(false, 1, 0);
				Ddata.SetAbilityActive(false, null);
				if (Idata.Weapon != null)
				{
					Ddata.SetPrmNum(Idata.Weapon.Range, Color.white, true);
				}
				else
				{
					Ddata.SetPrmNum("-", Color.white, true);
				}
				break;

			case SortCategory.Grade:
				Ddata.SetSizeActive(false, null);
				Ddata.SetRarityActive(false, 1, 0);
				Ddata.SetAbilityActive(false, null);
				Ddata.SetGradeNum(Idata.Grade, Idata.GradeMax, true);
				break;

			case SortCategory.UnitSize:
			   Ddata.SetAbilityActive(false, null);
				Ddata.SetPrmNum(0, Color.white, false);
				if (Idata.Unit != null)
				{
					// Size is shown as a size string instead of a number.
					Ddata.SetSizeActive(true, UnitData.GetSizeStringLower(Idata.Unit.Size));
				}
				else
				{
					Ddata.SetPrmNum("-", Color.white, true);
					Ddata.SetSizeActive(false, null);
				}
				break;

			case SortCategory.UnitHp:
				Ddata.SetSizeActive(false, null);
				Ddata.SetRarityActive(false, 1, 0);
				Ddata.SetAbilityActive(false, null);
				if (Idata.Unit != null)
				{
					Ddata.SetPrmNum(Idata.Unit.Hp, Color.white, true);
				}
				else
				{
					Ddata.SetPrmNum("-", Color.white, true);
				}
				break;

			case SortCategory.UnitAttack:
				Ddata.SetSizeActive(false, null);
				Ddata.SetRarityActive(false, 1, 0);
				Ddata.SetAbilityActive(false, null);
				if (Idata.Unit != null)
				{
					Ddata.SetPrmNum(Idata.Unit.Attack, Color.white, true);
				}
				else
				{
					Ddata.SetPrmNum("-", Color.white, true);
				}
				break;

			case SortCategory.UnitDefense:
				Ddata.SetSizeActive(false, null);
				Ddata.SetRarityActive(false, 1, 0);
				Ddata.SetAbilityActive(false, null);
				if (Idata.Unit != null)
				{
					Ddata.SetPrmNum(Idata.Unit.Defense, Color.white, true);
				}
				else
				{
					Ddata.SetPrmNum("-", Color.white, true);
				}
				break;

			case SortCategory.UnitSpeed:
				Ddata.SetSizeActive(false, null);
				Ddata.SetRarityActive(false, 1, 0);
				Ddata.SetAbilityActive(false, null);
				if (Idata.Unit != null)
				{
					Ddata.SetPrmNum(Idata.Unit.RunSpeedRank, Color.white, true);
				}
				else
				{
					Ddata.SetPrmNum("-", Color.white, true);
				}
				break;

				case SortCategory.Hp:
					Ddata.SetSizeActive(false, null);
					Ddata.SetRarityActive(false, 1, 0);
					Ddata.SetAbilityActive(false, null);
					if (Idata.Costume != null)
					{
						Ddata.SetPrmNum(Idata.Costume.FixHp(), Color.white, true);
					}
					else
					{
						Ddata.SetPrmNum("-", Color.white, true);
					}
					break;

				case SortCategory.Defense:
					Ddata.SetSizeActive(false, null);
					Ddata.SetRarityActive(false, 1, 0);
					Ddata.SetAbilityActive(false, null);
					if (Idata.Costume != null)
					{
						Ddata.SetPrmNum(Idata.Costume.FixDefense(), Color.white, true);
					}
					else
					{
						Ddata.SetPrmNum("-", Color.white, true);
					}
					break;

			case SortCategory.PictureBookID:
				Ddata.SetSizeActive(false, null);
				Ddata.SetRarityActive(false, 1, 0);
				Ddata.SetAbilityActive(false, null);
				Ddata.SetPrmNum(Idata.LibraryId, Color.white, true);
				break;

			case SortCategory.SalePrice:
				Ddata.SetSizeActive(false, null);
				Ddata.SetRarityActive(false, 1, 0);
				Ddata.SetAbilityActive(false, null);
				Ddata.SetPrmNum(Idata.SalePrice, Color.white, true);
				break;

			case SortCategory.Ability:
				Ddata.SetSizeActive(false, null);
				Ddata.SetRarityActive(false, 1, 0);
				// Costumes with an ability show its icon with an empty number; all others show
				// "-".
				if (Idata.Costume != null && Idata.Costume.Ability.Id != 0)
				{
					Ddata.SetPrmNum(string.Empty, Color.white, true);
					Ddata.SetAbilityActive(true, Idata.Costume.Ability.IconName);
				}
				else
				{
					Ddata.SetPrmNum("-", Color.white, true);
					Ddata.SetAbilityActive(false, null);
				}
				break;
		}
	}


	private void PlaySe(string seId)
	{
		Toolbox.Get<SoundManager>().PlaySe(seId);
	}

	/// <summary>
	/// Clears NewGet for every item that is in the current filtered list, and writes 0 into
	/// nowNewGetList at the same type and key. Each type in nowCarryItemList must already be a key
	/// of nowNewGetList.
	/// </summary>
	public void CarryItemListNewUpdate(Dictionary<ItemType, Dictionary<int, ItemData>> nowCarryItemList, Dictionary<ItemType, Dictionary<int,int>> nowNewGetList)
	{
		if(nowCarryItemList == null)
		{
			Console.LogError("nowCarryItemList = null", true);
			return;
		}

		ItemType[] typeArray = nowCarryItemList.Keys.ToArray();

		for (int i = 0; i < typeArray.Length; i++)
		{
			int[] loadKeys = nowCarryItemList[typeArray[i]].Keys.ToArray();

			for (int j = 0; j < loadKeys.Length; j++)
			{
				ItemData nowCost = nowCarryItemList[typeArray[i]][loadKeys[j]];

				// Contains is a linear scan of the filtered list for each item.
				if (m_filCarryItemList.Contains(nowCost) == true)
				{
					nowCost.NewGet = 0;
					nowNewGetList[typeArray[i]][loadKeys[j]] = nowCost.NewGet;
				}

			}
		}
	}
}
