/*
 * Builds and runs the equipment-change screen. It orders the owned characters, shows them as two
 * fixed cards or as a carousel of three per page, and routes each card's buttons and long taps to
 * the scene, to the character status scene, or to an item detail popup. OnCreate finds the UI
 * under two anchors and builds everything. OnInitialize then holds the screen until the scroll
 * state reaches Finish and every card is stable, and OnStart waits for the fade to end. At most
 * one detail popup exists at a time, and while it is open the models are moved off screen and
 * dragging is disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 装備変更画面.
/// </summary>
public class ScreenChangeEquipment : GarbezaScreenBase
{
	private const int NotScrollNumOfCharacter = 2;//カルーセル使用しないキャラ数
	private SceneChangeEquipment m_scene = null;
    private GameObject m_goGUIScaler = null;
    private GameObject m_goFrontGUIScaler = null;
    // ボタン
    private GarbezaUIButton m_backButton = null;
    private CommonHomeUI m_homeButton = null;

    // 詳細
    private GameObject m_goDetailParent = null;
    private ItemDetailBaseUI m_itemDeatil = null;
    
    // スクロール
    private UIScrollView m_scrollView = null;
    private UICenterOnChild m_scrollCenterOnChild = null;
    private UIGrid m_scrollGrid = null;
    private List<ChangeEquipmentListPage> m_scrollPageList = new List<ChangeEquipmentListPage>();
    /// <summary>
    /// Index into m_scrollPageList of the page now centered; both arrow buttons step from it with
    /// wraparound.
    /// </summary>
    private int m_currentScrollCenterIndex = 0;
    /// <summary>
    /// Name of the centered page; UpdateScrollCenter does nothing when it receives this same name
    /// again.
    /// </summary>
    private string m_currentScrollCenterName = string.Empty;
    /// <summary>
    /// Stays None until a layout is built, and OnInitialize will not finish until it is Finish, so
    /// an early return during setup keeps the screen loading.
    /// </summary>
    private ScrollInitializeState m_scrollInitializeState = ScrollInitializeState.None;
    private GarbezaUIButton m_scrollLeftButton = null;
    private GarbezaUIButton m_scrollRightButton = null;

    // キャラクターリスト
    private List<ChangeEquipmentListItem> m_characterList = new List<ChangeEquipmentListItem>();
    /// <summary>
    /// Drag components that are disabled while a detail popup is open; whichever layout gets built
    /// refills this list.
    /// </summary>
    private List<UIDragScrollView> m_dragScrollViewList = new List<UIDragScrollView>();

    // 並び変え済みキャラリスト
    private List<CharaStatusData> m_displayOrderCharacterList = new List<CharaStatusData>();
    /// <summary>
    /// Set on the first poll where everything else is ready, so OnInitialize returns true one frame
    /// later.
    /// </summary>
    private bool m_isStable = false;
    
    /// <summary>初期化時最初の同期処理.</summary>
    protected override void OnCreate()
    {
        // If the current scene is not a SceneChangeEquipment, nothing is built and the scroll
        // state stays None.
        m_scene = Toolbox.Get<SceneManager>().CurrentScene as SceneChangeEquipment;
        if (m_scene == null)
        {
            Console.LogError("Not Current Scene SceneChangeEquipment");
			return;
        }

        var goAnchor = Toolbox.Get<GarbezaScreenManager>().GetGameObject("AnchorChangeEquipment");

        if (Utility.FindChildNullCheck(goAnchor.transform, GameConst.FILE_DEF_PATH, out m_goGUIScaler) == false)
        {
            return;
        }

        var goAnchorFront = Toolbox.Get<GarbezaScreenManager>().GetGameObject("AnchorChangeEquipmentFront");

        if (Utility.FindChildNullCheck(goAnchorFront.transform, GameConst.FILE_DEF_PATH, out m_goFrontGUIScaler) == false)
        {
            return;
        }

        // Order matters: both initializers read the scaler objects found above.
        InitializeCommon();
        InitializeCharacterList();
    }

    /// <summary>非同期読み込み用.</summary>
    /// <returns>ロード終了でTrueを返す.</returns>
    protected override bool OnInitialize()
    {

        if (m_scrollInitializeState != ScrollInitializeState.Finish)
        {
            return false;
        }

        // Each card loads asynchronously, and any card that is not yet stable keeps the screen
        // loading.
        for (int i = 0; i < m_characterList.Count; i++)
        {
            if (m_characterList[i].IsStable == false)
            {
                return false;
            }
        }

        // 1F待機
        if (m_isStable == false)
        {
            // 1F待機.
            m_isStable = true;
            return false;
        }

        // フェードの再開.
        ScreenMaskFade.FadeResume(FadeType.NoneSelected);

        return true;
    }

    /// <summary>開始.</summary>
    /// <returns>開始ならTrueを返す.</returns>
    protected override bool OnStart()
    {
        // Start is held back while a fade is still running, including the one resumed at the end
        // of OnInitialize.
        if (ScreenMaskFade.IsFading())
        {
            return false;
        }

        return true;
    }

    /// <summary>更新.</summary>
    protected override void OnUpdate()
    {
    }

    /// <summary>終了前.</summary>
    /// <returns>終了前ならTrueを返す.</returns>
    protected override bool OnStop()
    {
        return true;
    }

    /// <summary>完了.</summary>
    /// <returns>終了したらTrueを返す.</returns>
    protected override bool OnTerminate()
    {
        // Models are detached from each card before the list is emptied; the card objects
        // themselves are not destroyed here.
        for (int i = 0; i < m_characterList.Count; i++)
        {
            m_characterList[i].DetachModel();
        }

        m_characterList.Clear();

        return true;
    }

    /// <summary>共通の初期化.</summary>
    private void InitializeCommon()
    {
        if (Utility.FindChildAndComponentNullCheck(m_goFrontGUIScaler, "ScreenTitleAll/BackButtonAll/BackBUtton", out m_backButton) == false
        || Utility.FindChildAndComponentNullCheck(m_goFrontGUIScaler, "ScreenTitleAll/GlobalMenuButtonAll", out m_homeButton) == false)
        {
            return;
        }

        // PopScene runs inside the fade's completion callback, so the previous scene returns only
        // after the screen is covered.
        m_backButton.FinishCallback = (button) =>
        {
            ScreenMaskFade.Run(FadeType.LeftWave, Color.black, 0f, 0.3f, 1f, 0.3f, true, () =>
            {
                Toolbox.Get<SceneManager>().PopScene();
            });
            ScreenMaskFade.SetAfterPause(true);
        };
        Utility.DisableMultipleInput(m_backButton);
    }

    /// <summary>キャラクターリストの初期化.</summary>
    private void InitializeCharacterList()
    {
        // Grid and UICenterOnChild are looked up on the same child, while the arrows and the
        // detail anchor live under the front scaler. Any missing object aborts before a card is
        // made and leaves the scroll state at None.
        if (Utility.FindChildAndComponentNullCheck(m_goGUIScaler, "ScrollAll/ScrollView", out m_scrollView) == false
        || Utility.FindChildAndComponentNullCheck(m_scrollView.gameObject, "Grid", out m_scrollGrid) == false
        || Utility.FindChildAndComponentNullCheck(m_scrollView.gameObject, "Grid", out m_scrollCenterOnChild) == false
        || Utility.FindChildAndComponentNullCheck(m_goFrontGUIScaler, "ArrowAll/ArrowLeft", out m_scrollLeftButton) == false
        || Utility.FindChildAndComponentNullCheck(m_goFrontGUIScaler, "ArrowAll/ArrowRight", out m_scrollRightButton) == false
        || Utility.FindChildNullCheck(m_goFrontGUIScaler.transform, "DetailPoint", out m_goDetailParent) == false)
        {
            return;
        }

        // キャラクターの並び変え
        InitializeDisplayOrderCharacterList();

        int charaCount = m_displayOrderCharacterList.Count;
        // Example: two characters use the fixed two-card layout, and three or more use the
        // carousel.
        if (charaCount <= NotScrollNumOfCharacter)
        {
            // 二体以下ならスクロールせずに表示を行う.
            InitializeNonScrollCharacterList();
        }
        else
        {
            // それ以上ならスクロール形式.
            CreateScrollListItem();

            m_scrollLeftButton.FinishCallback = (button) =>
            {
                // Count is added before subtracting so the value never goes negative: with 3 pages
                // and index 0 this gives (0+3-1)%3 = 2, the last page.
                int index = (m_currentScrollCenterIndex + m_scrollPageList.Count - 1) % m_scrollPageList.Count;
                m_scrollCenterOnChild.CenterOn(m_scrollPageList[index].transform);
            };
            Utility.DisableMultipleInput(m_scrollLeftButton);
            m_scrollRightButton.FinishCallback = (button) =>
            {
                // With 3 pages and index 2 this gives (2+1)%3 = 0, wrapping to the first page.
                int index = (m_currentScrollCenterIndex + 1) % m_scrollPageList.Count;
                m_scrollCenterOnChild.CenterOn(m_scrollPageList[index].transform);
            };
            Utility.DisableMultipleInput(m_scrollRightButton);
        }
    }

    /// <summary>キャラクター一覧の並び変え.</summary>
    private void InitializeDisplayOrderCharacterList()
    {
        m_displayOrderCharacterList.Clear();

        if (StaticGameVarbs.CharacterList == null)
        {
            Console.LogError("StaticGameVarbs.CharacterList null");
            return;
        }

        // Characters come out in UniqueCharaSortOrder order. Sort ids missing from CharacterList
        // are skipped, and characters whose id is not in the sort order are left out entirely.
        List<CharaStatusData> orderCharaList = new List<CharaStatusData>();
        {
            // キャラクターの表示順に並び変え.
            for (int i = 0; i < StaticGameVarbs.UniqueCharaSortOrder.Count; i++)
            {
                for (int j = 0; j < StaticGameVarbs.CharacterList.Count; j++)
                {
                    if (StaticGameVarbs.UniqueCharaSortOrder[i] == StaticGameVarbs.CharacterList[j].Chara.Id)
                    {
                        // 見つかったので並び変えキャラに追加.
                        orderCharaList.Add(StaticGameVarbs.CharacterList[j]);
                        // Only the first character with a matching id is taken for each sort
                        // entry.
                        break;
                    }
                }
            }
        }

        // パーティに選択中のキャラクターの表示順を優先して並び変え.
        var inGameIdList = UserSelectCharaData.LoadSelectChara();
        // Party members are pulled to the front in the saved selection order, ids that are not
        // found are ignored, and the rest keep the sort order. Example: sort order A,B,C,D with
        // party C,A gives C,A,B,D.
        if (inGameIdList != null)
        {
            for (int i = 0; i < inGameIdList.Count; i++)
            {
                for (int j = 0; j < orderCharaList.Count; j++)
                {
                    if (orderCharaList[j].Chara.Id == inGameIdList[i])
                    {
                        m_displayOrderCharacterList.Add(orderCharaList[j]);
                        // Removing inside the loop is safe because the inner loop breaks right
                        // after. It also keeps a character from being added twice.
                        orderCharaList.Remove(orderCharaList[j]);
                        break;
                    }
                }
            }
        }
        m_displayOrderCharacterList.AddRange(orderCharaList);
    }



    /// <summary>カルーセル利用しないキャラ一覧の初期化.</summary>
    private void InitializeNonScrollCharacterList()
    {
        // スクロールボタンを非表示にする.
        m_scrollLeftButton.gameObject.SetActive(false);
        // With no carousel there is no movement to wait for, so the state goes straight to Finish
        // below.
        m_scrollRightButton.gameObject.SetActive(false);
        // スクロール状態が終了しているので終了状態にする.
        m_scrollInitializeState = ScrollInitializeState.Finish;

		// Zero or one character is logged and no cards are shown, but the state is already Finish,
		// so loading can still complete.
		if (m_displayOrderCharacterList.Count != NotScrollNumOfCharacter)
		{
			Console.LogError("CharacterList " + m_displayOrderCharacterList.Count);
			return;
        }

        var cardTransform = new GameObject[NotScrollNumOfCharacter];
        if (Utility.FindChildNullCheck(m_goGUIScaler.transform, "TwoCharacterAll/LeftCharacter", out cardTransform[0]) == false
        || Utility.FindChildNullCheck(m_goGUIScaler.transform, "TwoCharacterAll/RightCharacter", out cardTransform[1]) == false)
        {
            return;
        }

        m_dragScrollViewList.Clear();
        // Card i goes under the left or right anchor in display order. The drag components under
        // each card are gathered so they can be disabled during popups.
        for (int i = 0; i < NotScrollNumOfCharacter; i++)
        {
            CreateAddCharacter(cardTransform[i],
                m_displayOrderCharacterList[i].Chara.ModelId,
                m_displayOrderCharacterList[i]
                );

            m_dragScrollViewList.AddRange(cardTransform[i].GetComponentsInChildren<UIDragScrollView>());
        }
    }


    /// <summary>スクロール一覧の生成.</summary>
    private void CreateScrollListItem()
    {

        // 3体ずつでページ分け.
        int pageCount = m_displayOrderCharacterList.Count / 3;
        // Rounds up: 7 characters give 7/3 = 2, plus one page for the remainder, so 3 pages.
        if (m_displayOrderCharacterList.Count % 3 > 0)
        {
            pageCount++;
        }

        for (int i = 0; i < pageCount; i++)
        {
            // Page names must be unique, because UpdateScrollCenter identifies the centered page
            // by its GameObject name.
            var pageName = string.Format("Page_{0}", i + 1);
            var pageItem = ChangeEquipmentListPage.Create(m_scrollGrid.gameObject, pageName);
            m_scrollPageList.Add(pageItem);
        }


        for (int i = 0; i < m_displayOrderCharacterList.Count; i++)
        {
            // Example: the fifth character (i = 4) goes to page 1, slot 1.
            int pageNum = i / 3;
            int pointNum = i % 3;

			var parent = m_scrollPageList[pageNum].GetCharacterPoint(pointNum);

			// If a page has no slot object for this position, the character gets no card.
			if (parent != null)
			{
				var itemName = string.Format("Character_{0}", i + 1);
				CreateAddCharacter(parent, itemName, m_displayOrderCharacterList[i]);
			}
        }

        // 中心位置を指定したスクロール中心の再選択.
        m_scrollCenterOnChild.Recenter();

        // 位置、Clip再調整.
        m_scrollGrid.Reposition();
        m_scrollView.ResetPosition();

        // 装備変更から戻ってきたときに最後に見ていたカードが中心に来るように調整.
        if (StaticGameVarbs.ChangeEquipmentLastPage > 0)
        {
            // Moves the view left by the saved page times the cell width and adds the same amount
            // to the clip offset, so the visible window follows the move. Example: page 2 with
            // cellWidth 1000 lowers localPosition.x by 2000 and raises clipOffset.x by 2000.
            var center = m_scrollView.transform.localPosition;
            var shiftTransform = center - new Vector3(StaticGameVarbs.ChangeEquipmentLastPage * m_scrollGrid.cellWidth, 0f, 0f);
            m_scrollView.transform.localPosition = shiftTransform;
            var shift = shiftTransform - center;
            var clipOffset = m_scrollView.panel.clipOffset;
            clipOffset.x -= shift.x;
            clipOffset.y -= shift.y;
            m_scrollView.panel.clipOffset = clipOffset;
        }

        // コールバック設定.
        m_scrollCenterOnChild.onCenter = OnScrollChildCenter;
        // Callbacks are attached only after the restore shift. The onFinished of the settling
        // movement is what moves the state from MoveFinishWait to Finish.
        m_scrollCenterOnChild.onFinished = OnScrollMoveFinished;

        // スクロール位置を最後に見ていた場所に調整するのに多少時間がかかるのでFinishを監視する.
        m_scrollInitializeState = ScrollInitializeState.MoveFinishWait;

        // スクロールViewを止める.
        m_dragScrollViewList.Clear();
        // The carousel's drag components are gathered from every card under the grid.
        m_dragScrollViewList.AddRange(m_scrollGrid.GetComponentsInChildren<UIDragScrollView>());

        // ページ末尾ならスクロールボタンを非表示にする.
        if (StaticGameVarbs.ChangeEquipmentLastPage == 0)
        {
            // Arrow visibility is set here from the saved page; after that, UpdateScrollCenter
            // keeps it in step.
            m_scrollLeftButton.gameObject.SetActive(false);
        }
        else
        {
            m_scrollLeftButton.gameObject.SetActive(true);
        }
        if (StaticGameVarbs.ChangeEquipmentLastPage == m_scrollPageList.Count - 1)
        {
            m_scrollRightButton.gameObject.SetActive(false);
        }
        else
        {
            m_scrollRightButton.gameObject.SetActive(true);
        }
    }

    /// <summary>装備変更リスト項目生成.</summary>
    private void CreateAddCharacter(GameObject parent, string itemName, CharaStatusData charaStatus)
    {
        var listItem = ChangeEquipmentListItem.Create(parent, itemName);
        listItem.Initialize(charaStatus);
        // The costume filter is chosen from the gender of the current costume's model. Any other
        // gender is logged and no request is sent.
        listItem.ChangeCostumeButtonFinishCallback = (charaData) =>
        {
            var costumeData = charaData.CharaData.Costume;
            GenderType gender = ModelStaticData.GetGenderType(costumeData.ModelId);
            switch (gender)
            {
                default:
                    Console.LogErrorFormat("Illegal Gender = {0}", gender);
                    break;

                case GenderType.Female:
                    m_scene.SendChangeEquipment(charaData.CharaData.Chara.Id, FilterCategory.WoManCostume);
                    break;

                case GenderType.Male:
                    m_scene.SendChangeEquipment(charaData.CharaData.Chara.Id, FilterCategory.ManCostume);
                    break;
            }
        };
        // Weapon changes need no gender check and always use the Weapon filter.
        listItem.ChangeWeaponButtonFinishCallback = (charaData) =>
        {
            m_scene.SendChangeEquipment(charaData.CharaData.Chara.Id, FilterCategory.Weapon);
        };

        listItem.LongTapCallback = (longTapItem) =>
        {
            Toolbox.Get<SoundManager>().PlaySe("PLAY_SE_0001", null);
            TransitionCharacterDetail(longTapItem.CharaData.Chara.Id);
        };

        // Icon long taps open a popup, and a second long tap is ignored while a popup still
        // exists.
        listItem.WeaponIconLongTapCallback = (longTapItem) =>
        {
            CreateWeaponDetail(longTapItem.CharaData);
        };

        listItem.CostumeIconLongTapCallback = (longTapItem) =>
        {
            CreateCostumeDetail(longTapItem.CharaData);
        };

        m_characterList.Add(listItem);
    }

    /// <summary>スクロールリストの中心にあるオブジェクトが変わったとき.</summary>
    private void OnScrollChildCenter(GameObject centerObj)
    {
        UpdateScrollCenter(centerObj.name);
    }

    /// <summary>スクロールの移動が終了したとき.</summary>
    private void OnScrollMoveFinished()
    {
        // The centered object is applied before the state changes, so this first settle, still in
        // MoveFinishWait, does not overwrite the saved page.
        UpdateScrollCenter(m_scrollCenterOnChild.centeredObject.name);

        // スクロールの位置調整の待機処理ならば終了状態を終了にする.
        switch (m_scrollInitializeState)
        {
            case ScrollInitializeState.MoveFinishWait:
                {
                    m_scrollInitializeState = ScrollInitializeState.Finish;
                }
                break;
        }
    }

    private void UpdateScrollCenter(string centerName)
    {
        // Only a name that matches a page has any effect; other names leave the index, the arrows
        // and the saved page untouched.
        if (centerName != m_currentScrollCenterName)
        {
            for (int i = 0; i < m_scrollPageList.Count; i++)
            {
                // スクロールの中心名から位置を割り出す.
                if (m_scrollPageList[i].name == centerName)
                {
                    // スクロールの位置から見ていたキャラの初期化.
                    m_currentScrollCenterIndex = i;
                    m_currentScrollCenterName = centerName;

                    // 先行、末尾だったらスクロールボタンを非表示にする.
                    if (i == 0)
                    {
                        m_scrollLeftButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_scrollLeftButton.gameObject.SetActive(true);
                    }
                    if (i == m_scrollPageList.Count - 1)
                    {
                        m_scrollRightButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_scrollRightButton.gameObject.SetActive(true);
                    }

                    // 最後に見ていたページを保存.
                    if (m_scrollInitializeState == ScrollInitializeState.Finish)
                    {
                        // The page is saved only after initialization, so the restore movement
                        // cannot overwrite it before the user scrolls.
                        StaticGameVarbs.ChangeEquipmentLastPage = i;
                    }

                    break;
                }
            }
        }
    }

    /// <summary>キャラ詳細画面へ遷移.</summary>
    private void TransitionCharacterDetail(int charaId)
    {
        // The selected id is written and the scene is pushed only once the fade completes.
        ScreenMaskFade.Run(FadeType.Normal, Color.black, 0f, 0.3f, 1f, 0.3f, true, () =>
        {
            StaticGameVarbs.SelectCharaId = charaId;
            Toolbox.Get<SceneManager>().PushScene("SceneCharacterStatus");
        });
    }

    /// <summary>武器詳細生成.</summary>
    /// <param name="charaData">所持しているキャラ情報.</param>
    private void CreateWeaponDetail(CharaStatusData charaData)
    {
        // Only one popup at a time: the field stays set until the close animation in CloseDetail
        // finishes and destroys the popup.
        if (m_itemDeatil != null)
        {
            return;
        }

        var itemDetail = ItemWeaponDetailUI.Create(m_goDetailParent, "ItemWeaponDetailUI");
        var itemData = new ItemData();
        // EquipId holds the owning character's id, and weapon and unit are wrapped in new data
        // objects built from the character's own.
        itemData.EquipId = charaData.Chara.Id;
        itemData.Type = ItemType.Weapon;
        itemData.Weapon = new WeaponData(charaData.Weapon);
        itemData.Unit = new UnitData(charaData.Unit);
        // The parent's local z is truncated to int and passed as the third argument.
        itemDetail.Initialize(
            itemData,
            true,
            (int)m_goDetailParent.transform.localPosition.z);
        itemDetail.Title.SystemID = "txt_change_equipment_0003";
        m_itemDeatil = itemDetail;
        OpenDetail();
    }

    /// <summary>コスチューム詳細生成.</summary>
    /// <param name="charaData">所持しているキャラ情報.</param>
    private void CreateCostumeDetail(CharaStatusData charaData)
    {
        if (m_itemDeatil != null)
        {
            return;
        }

        // Same flow as CreateWeaponDetail, but with ItemType.Costume, costume data and no unit
        // data.
        var itemDetail = ItemCostumeDetailUI.Create(m_goDetailParent, "ItemCostumeDetailUI");
        var itemData = new ItemData();
        itemData.EquipId = charaData.Chara.Id;
        itemData.Type = ItemType.Costume;
        itemData.Costume = new CostumeData(charaData.Costume);
        itemDetail.Initialize(
            itemData,
            true,
            (int)m_goDetailParent.transform.localPosition.z);
        itemDetail.Title.SystemID = "txt_change_equipment_0004";
        m_itemDeatil = itemDetail;
        OpenDetail();
    }


    /// <summary>詳細画面を開く.</summary>
    private void OpenDetail()
    {
        if (m_itemDeatil == null)
        {
            return;
        }
        // Guards against opening twice.
        if (m_itemDeatil.IsOpen == true)
        {
            return;
        }

        // 説明文は非表示.
        m_itemDeatil.Explain.Text = string.Empty;
        // ロックボタンは非表示
        m_itemDeatil.SetLockButtonVisible(false);
        // 中央のボタンは閉じるボタンとして変更する
        m_itemDeatil.CenterButton.SystemID = "txt_sys_0001";
        Utility.DisableMultipleInput(m_itemDeatil.CenterButton);
        // The handler is added with +=, and each popup is used for one open only, since
        // CloseDetail destroys it.
        m_itemDeatil.CenterButton.FinishCallback += (button) =>
        {
            CloseDetail();
        };

        // Tapping outside the popup also closes it, with a sound.
        m_itemDeatil.ShieldClickCallback = () =>
        {
            CloseDetail();
			Toolbox.Get<SoundManager>().PlaySe("Play_se_0002", null);
		};

        // 詳細開く.
        m_itemDeatil.Open(() =>
        {
        });

        // ボタンなどが押せなくなるので外に出す
        SetModelScreenOutside(true);
    }

    /// <summary>詳細画面を閉じる.</summary>
    private void CloseDetail()
    {
        if (m_itemDeatil == null)
        {
            return;
        }
        if (m_itemDeatil.IsClose == true)
        {
            return;
        }

        // Models and dragging come back only after the close animation ends. The field is cleared
        // there, so new popups stay blocked until then.
        m_itemDeatil.Close(() =>
        {
            // 元に戻し
            SetModelScreenOutside(false);

            // 破棄
            Destroy(m_itemDeatil.gameObject);
            m_itemDeatil = null;
        });
    }

    /// <summary>モデルを画面外に出すか.</summary>
    /// <param name="isOutside">trueなら画面外に出す.</param>
    private void SetModelScreenOutside(bool isOutside)
    {
        // Each card moves its model off screen or back, and drag components are enabled only when
        // isOutside is false.
        for (int i = 0; i < m_characterList.Count; i++)
        {
            m_characterList[i].SetModelScreenOutside(isOutside);
        }

        // スクロールコンポーネント無効
        for (int i = 0; i < m_dragScrollViewList.Count; i++)
        {
            m_dragScrollViewList[i].enabled = !isOutside;
        }

        if (isOutside == true)
        {
            // Ends any press the scroll view is tracking when the popup opens.
            m_scrollView.Press(false);
        }
    }

    /// <summary>スクロール初期化状態.</summary>
    private enum ScrollInitializeState
    {
        /// <summary>
        /// None: nothing built yet. MoveFinishWait: the carousel is built and settling onto the
        /// saved page. Finish: the screen is ready, and page changes are saved.
        /// </summary>
        None = 0,
        MoveFinishWait = 1,
        Finish = 2,
    }
}
