/*
 * Builds and runs a friend-selection screen. OnCreate queues tasks that locate the anchor objects,
 * wire the detail popup and its tabs, build one list item per entry of the scene's FriendList, and
 * then show models whose resources pass their check. Each list item gets two callbacks: a tap
 * stores the chosen friend in static lists and reports to the scene, and a long tap opens the
 * detail popup behind an input shield. m_selectIndex is shared between the long tap, the tab
 * callbacks and the shield close. Most handlers turn input off on click and back on when they
 * finish.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ScreenSelectFriend : GarbezaScreenBase
{
  private SceneSelectFriendLastConf                m_currentScene; // 現在のシーン情報

  private List<FriendListUI>                       m_friendListsUI; // フレンドページUI
  private GameObject                               m_anchorSelectFriendScaler; // ゲーム画面基準座標設定オブジェクト
  private GameObject                               m_anchorSelectFriendFrontScaler; // 最前面ゲーム画面基準座標設定オブジェクト
  private List<CharaDataSet>                       m_friendList; // フレンド情報リスト。
  private int                                      m_selectIndex = -1; // 「詳細を見る」を押したリスト指定番号

  private UISprite                                 m_arrowLeft; // ドラッグスクロール可能時に表示するアレーマーク（左）
  private UISprite                                 m_arrowRight; // ドラッグスクロール可能時に表示するアレーマーク（右）
  private UIScrollBar                              m_scrolBer; // ドラッグスクロールバー
  private UIScrollView                             m_scrollView; // ドラッグスロールビュー
  private UIGrid                                   m_grid; // グリッド状ビュー

  private STATUS_TAB_TYPE                          m_statusType; // 選択されているステータスビュー
  private TaskPlayer                               m_taskPlayer = null; // タスクプレーヤー
  private CommonOpenClose                          m_friendDetailOpenClose; // 詳細ページ開く、閉じるアニメーション入り
  private InputShieldUI                            m_shieldUI; // 入力を受け付けなくする黒い画像
  private DetailDataUI                             m_detailDataManager; // 詳細ページのステータス表示デザインオブジェクト
  private DetailTabBtnAllUI                        m_detailTabBtnManager; // 詳細ページのタブボタン
  private GarbezaUIButton                             m_reloadBtn; // ヘルパー情報を更新するボタン
  private BoxCollider                              m_scrollBarCollider; // ドラッグスクロールバーのコライダー

  private int                                      m_friendMax; // フレンド情報の最大数、Limitation
  
  /// <summary>
  /// フレンド画面の生成されているか
  /// </summary>
  public bool IsTaskPlayer
  {
    get
    {
      // Returns true only while m_taskPlayer is null; OnCreate assigns it, so this stays false
      // unless other code clears the field.
      return (m_taskPlayer == null) ? true : false;
    }
  }
  
  protected override void OnCreate()
  {
    // The as cast gives null when the current scene is some other type.
    m_currentScene = Toolbox.Get<SceneManager>().CurrentScene as SceneSelectFriendLastConf;

    m_taskPlayer = Utility.SetComponent<TaskPlayer>(gameObject);
    m_taskPlayer.AddTask(() =>
    {
      m_anchorSelectFriendScaler = ScreenManager.GetGameObject("AnchorSelectFriend");
      m_anchorSelectFriendFrontScaler = ScreenManager.GetGameObject("AnchorSelectFriendFront");
      m_anchorSelectFriendScaler.SetActive(true);
      m_anchorSelectFriendFrontScaler.SetActive(true);
      // The out argument overwrites the anchor field with the child found at
      // GameConst.FILE_DEF_PATH, so later code works on that child and not on the object looked up
      // by name. The task returns false if the child is missing.
      if (!Utility.FindChildNullCheck(m_anchorSelectFriendScaler.transform, GameConst.FILE_DEF_PATH, out m_anchorSelectFriendScaler))
      {
        return false;
      }
      // The front anchor is replaced by its child in the same way; InitFriend and CreateScrollView
      // depend on these replaced fields.
      if (!Utility.FindChildNullCheck(m_anchorSelectFriendFrontScaler.transform, GameConst.FILE_DEF_PATH, out m_anchorSelectFriendFrontScaler))
      {
        return false;
      }
      m_anchorSelectFriendScaler.SetActive(true);
      return true;
    });

    // Depends on the previous task, because InitFriend searches under the front anchor's replaced
    // child.
    m_taskPlayer.AddTask(() => InitFriend());

    m_taskPlayer.AddTask(() =>
    {
      // Returns false while the scene has no friend list, so the list is not built from null.
      if (m_currentScene.FriendList == null)
      {
        return false;
      }
      m_friendList = m_currentScene.FriendList;
      m_friendMax = m_friendList.Count;
      CreateScrollView();
      // Hands the freshly built list items to the scene as model roots, so this must follow
      // CreateScrollView.
      m_currentScene.SetFriendModelRoots(m_friendListsUI);
      return true;
    });

    m_taskPlayer.AddTask(() =>
    {
      if (m_currentScene.ConfirmationPlayerList != null && m_currentScene.ConfirmationPlayerList.Count != 0)
      {
        m_currentScene.LastConfirmationModelToFriend();
      }

      // Holds the index of the first friend whose resource is null or fails ResourceCheck. For
      // example, if entries 2 and 4 fail, it ends as 2, and only that index goes to
      // StartFriendLoadListProgress.
      int resourceCheckError = -1;
      for (int i = 0; i < m_friendList.Count; i++)
      {
        // Friends that pass the check get their body and unit shown and set to idle, and their
        // loading indicator is hidden.
        if (m_friendList[i].Resource != null && m_friendList[i].Resource.ResourceCheck())
        {
          m_friendList[i].Resource.Model.Body.SetActive(true);
          m_friendList[i].Resource.UnitModel.SetActive(true);
          m_friendList[i].Resource.CharaAnim.Play(AnimationType.Idle);
          m_friendList[i].Resource.UnitAnim.Play(AnimationType.Idle);
          SetIndicatorObjActive(i, false);
        }
        else
        {
          if (resourceCheckError == -1)
          {
            resourceCheckError = i;
          }
        }
      }

      // The reload button is enabled only when every friend passed the check; otherwise it stays
      // disabled, as CreateScrollView left it.
      if (resourceCheckError == -1)
      {
        SetReloadBtnEnabled(true);
      }
      else
      {
        m_currentScene.StartFriendLoadListProgress(resourceCheckError);
      }

      // Clears the scene's selection so that a value from an earlier visit is not kept.
      m_currentScene.SelectIndex = -1;
      ScreenManager.SetEventReceiver(true);
      return true;
    });

    m_taskPlayer.AddTask(() =>
    {
      return true;
    });
        
    m_taskPlayer.PlayTask(true);
  }

  protected override bool OnInitialize()
  {
    // Initialization reports success through IsTaskPlayer, that is, only when m_taskPlayer is
    // null.
    return IsTaskPlayer;
  }

  /// <summary>
  /// Initialize()の後に呼ばれるメソッド。
  /// </summary>
  /// <returns></returns>
  protected override bool OnStart()
  {
    ScreenMaskFade.FadeResume();

    return true;
  }

  protected override void OnUpdate()
  {
    // コーラスバーの表示が一つでもある場合、
    // スクロールコーラスの矢印表示も行う
    if (m_scrollView.gameObject.activeInHierarchy)
    {
      m_arrowLeft.alpha = m_scrolBer.alpha;
      m_arrowRight.alpha = m_scrolBer.alpha;
    }
  }

  protected override bool OnStop()
  {
    return true;
  }

  protected override bool OnTerminate()
  {
    // Drops the references to the list items and the friend data; the GameObjects themselves are
    // not destroyed here.
    m_friendListsUI = null;
    m_friendList = null;
    return true;
  }

  /// <summary>
  /// ヘルパー情報を更新するとき
  /// </summary>
  public void ReloadHelperView()
  {
    // Re-reads the scene's list and rebuilds with fReload true, which skips wiring the reload
    // button and destroys the old items before creating new ones.
    m_friendList = m_currentScene.FriendList;
    m_friendMax = m_friendList.Count;
    CreateScrollView(true);
    m_currentScene.SetFriendModelRoots(m_friendListsUI);
  }

  /// <summary>
  /// インディケタを有効無効
  /// </summary>
  /// <param name="index"></param>
  /// <param name="tf"></param>
  public void SetIndicatorObjActive(int index, bool tf)
  {
    // Guards against a missing list, an index that is negative or past the end, and a null slot;
    // it logs and does nothing in those cases.
    if (m_friendListsUI == null || m_friendListsUI.Count <= index || index < 0 || m_friendListsUI[index] == null)
    {
      Console.LogError("SetIndicatorObjActive Error");
      return;
    }
    m_friendListsUI[index].SetIndicatorActive(tf);
  }

  /// <summary>
  /// ヘルパー更新ボタン有効無効
  /// </summary>
  /// <param name="enabled"></param>
  public void SetReloadBtnEnabled(bool enabled)
  {
    m_reloadBtn.SetEnable(enabled, true);
  }

  /// <summary>
  /// 詳細ページのUI初期化
  /// </summary>
  /// <returns></returns>
  private bool InitFriend()
  {
    GarbezaUIButton backBtn;
    GameObject friendDetailObj = null;

    // Null当たり判定チェック
    if (m_anchorSelectFriendFrontScaler == null)
    {
      Console.LogError("InitFriend m_AnchorSelectFriendFront null");
    }

    // デフォルト値を設定しておく
    m_statusType = STATUS_TAB_TYPE.CHARA;

    // 戻るボタンの取得
    if (!Utility.FindChildAndComponentNullCheck(m_anchorSelectFriendFrontScaler, "BackButtonAll/Home", out backBtn))
    {
      return false;
    }
    // A click turns input off, and the finish callback hands control to the scene's pop method
    // without turning input back on here.
    backBtn.ClickCallback = (GarbezaUIButton btton) =>
    {
      ScreenManager.SetEventReceiver(false);
    };
    backBtn.FinishCallback = (button) =>
    {
      m_currentScene.PopFriendSceneButton();
    };

    // ホームボタンの作成
    if (!Utility.FindChildNullCheck(m_anchorSelectFriendFrontScaler.transform, "ScreenTitleAll/GlobalMenuButtonAll", out friendDetailObj))
    {
      return false;
    }

    CommonHomeUI homeUI = null;
    homeUI = Utility.SetComponent<CommonHomeUI>(friendDetailObj);
    // The home control's finish is bound directly to the scene's SceneTerminal method.
    homeUI.FinishCallback = m_currentScene.SceneTerminal;

    // 詳細UIコンポーネントの取得
    if (!Utility.FindChildNullCheck(m_anchorSelectFriendFrontScaler.transform, "PopupAll/FriendDetailAll", out friendDetailObj))
    {
      return false;
    }
    // friendDetailObj is reused as a scratch variable for each lookup; here it holds the detail
    // popup.
    m_friendDetailOpenClose = Utility.SetComponent<CommonOpenClose>(friendDetailObj);

    // 詳細のステータスUIの初期化
    m_detailDataManager = DetailDataUI.CreateUI(friendDetailObj);
    // Friend mode hides every button that would edit the friend's skill, weapon, unit or costume,
    // so the popup is read-only.
    m_detailDataManager.InitIconAll();
    m_detailDataManager.CharaUI.IsFriendMode = true;
    m_detailDataManager.CharaUI.SkillChangeBtn.gameObject.SetActive(false);
    m_detailDataManager.WepUniUI.IsDisplayMode = DetailWepUniUI.DisPlayMode.Friend;
    m_detailDataManager.WepUniUI.EnhancedWeaponBtn.gameObject.SetActive(false);
    m_detailDataManager.WepUniUI.ReinforceBtn.gameObject.SetActive(false);
    m_detailDataManager.WepUniUI.EquipChangeBtn.gameObject.SetActive(false);
    m_detailDataManager.CosUI.IsDisplayMode = DetailCosUI.DisPlayMode.Friend;
    m_detailDataManager.CosUI.EnhancedCostumeBtn.gameObject.SetActive(false);
    m_detailDataManager.CosUI.ReinforceBtn.gameObject.SetActive(false);
    m_detailDataManager.CosUI.EquipChangeBtn.gameObject.SetActive(false);

    // 詳細のステータスタイトルタブボタンUIの初期化
    m_detailTabBtnManager = DetailTabBtnAllUI.CreateUI(friendDetailObj);
    // Tap-begin blocks input. The finish callback must turn it back on on every path.
    for (int i = 0; i < m_detailTabBtnManager.StatusTitleBtn.Length; i++)
    {
      // Each tab button turns input off on click; its finish callback selects the tab by the
      // button's name.
      m_detailTabBtnManager.StatusTitleBtn[i].ClickCallback = (GarbezaUIButton button) =>
      {
        ScreenManager.SetEventReceiver(false);
      };
      m_detailTabBtnManager.StatusTitleBtn[i].FinishCallback = (GarbezaUIButton button) =>
      {
        // The tab is chosen by the GameObject name of the pressed button. A name outside the three
        // cases turns input back on and returns early.
        switch (button.name)
        {
          case "Status_OFF":
            {
              m_statusType = STATUS_TAB_TYPE.CHARA;
              break;
            }
          case "Weapon_OFF":
            {
              m_statusType = STATUS_TAB_TYPE.WEAPON;
              break;
            }
          case "Costume_OFF":
            {
              m_statusType = STATUS_TAB_TYPE.COSTUME;
              break;
            }
          default:
            {
              ScreenManager.SetEventReceiver(true);
              return;
            }
        }

        CharaDataSet data = null;
        // Picks m_friendList[m_selectIndex] only when m_selectIndex is a valid index and that
        // entry is non-null. With the reset value -1, nothing matches and data stays null.
        for (int j = 0; j < m_friendList.Count; j++)
        {
          if (m_friendList[j] != null)
          {
            if (j == m_selectIndex)
            {
              data = m_friendList[m_selectIndex];
            }
          }
        }

        // With no selected friend, input is turned back on and the tab does not change.
        if (data == null)
        {
          ScreenManager.SetEventReceiver(true);
          return;
        }

        // Refreshes the parameters for the new tab and swaps the tab buttons, then hides the
        // pressed button.
        SetStatusBtn(m_statusType, data.Status);
        m_detailDataManager.SetStatusObjActive(m_statusType);
        button.gameObject.SetActive(false);

        ScreenManager.SetEventReceiver(true);
      };
    }
    // 最初態
    m_detailTabBtnManager.SetTabActive(m_statusType);

    // 詳細画面。数万ページ底のみが映っているところをタッチした時の処理
    if (!Utility.FindChildNullCheck(m_anchorSelectFriendFrontScaler.transform, "PopupAll/Shield", out friendDetailObj))
    {
      return false;
    }
    m_shieldUI = Utility.SetComponent<InputShieldUI>(friendDetailObj);
    // The shield starts hidden and is shown only while the detail popup is open.
    m_shieldUI.gameObject.SetActive(false);

    return true;
  }

  /// <summary>
  /// ビュー画面にあるフレンドリストの生成と設置
  /// </summary>
  /// <param name="fReload"></param>
  private void CreateScrollView(bool fReload = false)
  {
    // Null当たり判定チェック
    if (m_anchorSelectFriendScaler == null)
    {
      // Only logs; the lookups below still run on the null reference.
      Console.LogError("CreateScrollView m_AnchorSelectFriend null");
    }

    if (!fReload)
    {
      // ヘルパー情報を更新ボタン
      if (!Utility.FindChildAndComponentNullCheck(m_anchorSelectFriendScaler, "ReloadBtn", out m_reloadBtn))
      {
        return;
      }
      m_reloadBtn.ClickCallback = (GarbezaUIButton button) =>
      {
        ScreenManager.SetEventReceiver(false);
      };
      m_reloadBtn.FinishCallback = (GarbezaUIButton button) =>
      {
        m_currentScene.SendReloadHelperButton();
      };
      // Starts disabled; OnCreate's fourth task enables it once every resource check passes.
      SetReloadBtnEnabled(false);
    }

    // The scroll components are looked up once and cached in fields. Later calls, including
    // reloads, skip this block.
    if (m_scrollView == null)
    {
      // 初回はスクロールビュー
      if (!Utility.FindChildAndComponentNullCheck(m_anchorSelectFriendScaler, "ScrollAll/ScrollView", out m_scrollView))
      {
        return;
      }
    
      if (!Utility.FindChildAndComponentNullCheck(m_anchorSelectFriendScaler, "ScrollAll/ScrollView/Grid", out m_grid))
      {
        return;
      }

      // スクロールバー
      if (!Utility.FindChildAndComponentNullCheck(m_anchorSelectFriendScaler, "ScrollAll/ScrollBar", out m_scrolBer))
      {
        return;
      }

      // 左右の矢印表記（スクロールバー表示時に出るやつ）
      if (!Utility.FindChildAndComponentNullCheck(m_anchorSelectFriendScaler, "ScrollAll/ScrollBar/ArrowRight", out m_arrowRight))
      {
        return;
      }
      if (!Utility.FindChildAndComponentNullCheck(m_anchorSelectFriendScaler, "ScrollAll/ScrollBar/ArrowLeft", out m_arrowLeft))
      {
        return;
      }
      // コライダー（対象がバーのみでは触れないところもバーの操作になるように一律のコライダー作成）
      if (!Utility.FindChildAndComponentNullCheck(m_scrolBer.gameObject, "Back", out m_scrollBarCollider))
      {
        return;
      }
    }
    else
    {
      // リロードが有った場合、一旦リストを削除する。生成から再配置へと無理やり処理変更
      for (int i = m_friendListsUI.Count - 1; i >= 0; i--)
      {
        m_friendListsUI[i].gameObject.transform.parent = null;
        GameObject.Destroy(m_friendListsUI[i].gameObject);
      }
    }

    // フレンドリストパーツを配置する
    m_friendListsUI = new List<FriendListUI>();
    bool isCreate = true;
    for (int i = 0; i < m_friendMax; i++)
    {
      // Names are 1-based with two digits. For example, i = 0 gives "FriendList_01" and i = 9
      // gives "FriendList_10".
      int addId = i + 1;
      Transform friendObj = null;
      FriendListUI friendListUI = null;
      if ((friendObj = m_grid.gameObject.transform.FindChild(string.Format("FriendList_{0,0:D2}", addId))) == null)
      {
        friendListUI = FriendListUI.CreateUI(m_grid.gameObject, string.Format("FriendList_{0,0:D2}", addId));
      }
      else
      {
        if (!Utility.ComponentNullCheck(friendObj.gameObject, out friendListUI))
        {
          return;
        }
        // Set when any item already existed, and it then skips the reset and reposition at the
        // end.
        isCreate = false;
      }

      friendListUI.InitClassRank();
      // friendListUI is declared inside the loop, so each callback below captures its own item,
      // not the last one.
      friendListUI.FriendBtn.ClickCallback = (GarbezaUIButton button) =>
      {
        Toolbox.Get<GarbezaScreenManager>().SetEventReceiver(false);
      };
      friendListUI.SetFriendBtnFinishCallback((int selectindex) =>
      {
        // The index comes from the item's callback, not the loop variable, and it indexes
        // m_friendList directly.
        m_selectIndex = selectindex;

        // 他のシーンからフレンド情報を使用できるようにする
        StaticGameVarbs.BattleInPlayerCharaList.Add(m_friendList[m_selectIndex].Status);
        StaticGameVarbs.SelectCharaIds.Add(m_friendList[m_selectIndex].Status.Chara.Id);
        m_currentScene.SelectIndex = m_selectIndex;

        m_currentScene.SendFriendDoneButton();
      });

      // フレンドボタンが長押しの時
      friendListUI.SetLongTapCallback((CharaStatusData cData, int selectindex) =>
      {
        // Without status data, input is turned back on and the popup is not opened.
        if (cData == null)
        {
          ScreenManager.SetEventReceiver(true);
          return;
        }

        // Disables this item's button while its detail view is open; the shield close re-enables
        // it.
        friendListUI.FriendBtn.SetEnable(false, false);

        m_selectIndex = selectindex;

        // 元ページの触れなくする為のだけの黒い矩形
        m_shieldUI.gameObject.SetActive(true);

        // 押下された該当フレンドのステータスを反映する
        m_detailDataManager.SetStatusObjActive(m_statusType);
        m_detailDataManager.UpdateParameterAll(cData);
        m_detailDataManager.WepUniUI.SetIconAllActive(false);
        m_detailDataManager.CosUI.SetIconAllActive(false);

        // Replaced on each long tap. Keys are icon ids with value 1, so when the weapon, unit and
        // costume share an id it yields one key.
        StaticGameVarbs.ItemBundleNameList = new Dictionary<string, int>();
        StaticGameVarbs.ItemBundleNameList[cData.Weapon.IconId] = 1;
        StaticGameVarbs.ItemBundleNameList[cData.Unit.IconId] = 1;
        StaticGameVarbs.ItemBundleNameList[cData.Costume.IconId] = 1;

        // くるくるだけ表示する
        IconCacheLoader.CreateOrderList(StaticGameVarbs.ItemBundleNameList.Keys.ToArray(), () =>
        {
          CharaStatusData charaStatus = cData;
          // アイコンの優先順位
          m_detailDataManager.WepUniUI.SetIconAllActive(true);
          m_detailDataManager.CosUI.SetIconAllActive(true);
          Texture2D tex = null;
          if (IconCacheLoader.AllCacheDict.TryGetValue(charaStatus.Weapon.IconId, out tex))
          {
            m_detailDataManager.WepUniUI.SetMainIconTex(tex);
          }
          if (IconCacheLoader.AllCacheDict.TryGetValue(charaStatus.Unit.IconId, out tex))
          {
            m_detailDataManager.WepUniUI.SetSubIconTex(tex);
          }
          if (IconCacheLoader.AllCacheDict.TryGetValue(charaStatus.Costume.IconId, out tex))
          {
            m_detailDataManager.CosUI.SetIconTex(tex);
          }
          m_detailDataManager.WepUniUI.SetIndicatorActive(false);
          m_detailDataManager.CosUI.SetIndicatorActive(false);

          m_currentScene.AsyncCharaDownloadsReStart();
        });

        //スクロールの無効化.
        friendListUI.SetDragScrollViewEnabled(false);
        m_scrolBer.enabled = false;
        m_scrollBarCollider.enabled = false;

        m_friendDetailOpenClose.Open(null);
        // The shield's click callback is replaced on every long tap, so it always closes the popup
        // for the most recently opened item.
        m_shieldUI.InputParts.ClickCallback = (InputPartsUI input) =>
        {
          ScreenManager.SetEventReceiver(false);
          m_friendDetailOpenClose.Close(() =>
          {
            m_shieldUI.gameObject.SetActive(false);
            m_detailDataManager.WepUniUI.SetIndicatorActive(true);
            m_detailDataManager.CosUI.SetIndicatorActive(true);
            // Resets the selection so that tab callbacks fired after closing find no friend data.
            m_selectIndex = -1;

            friendListUI.FriendBtn.SetEnable(true, false);
            friendListUI.SetDragScrollViewEnabled(true);

            //スクロールの有効化。
            m_scrolBer.enabled = true;
            m_scrollBarCollider.enabled = true;

            ScreenManager.SetEventReceiver(true);
          });
        };
      });

      CharaStatusData data = m_friendList[i].Status;
      friendListUI.UpdatePrmDisplay(data);
      friendListUI.SetIndicatorActive(true);
      m_friendListsUI.Add(friendListUI);
    }

    // Reposition runs only when every item was newly created; on reload the old ones were
    // detached, so FindChild misses them and isCreate stays true.
    if (!isCreate) return;
    // 値のキャッシュを確実に。生成座標がわかっていないまま、グリッド再配置しない様に。
    m_scrollView.ResetPosition();
    m_grid.Reposition();
  }

  /// <summary>
  /// タブが押されたときの反映と消去可能なオブジェクトの設定
  /// </summary>
  /// <param name="sData"></param>
  private void SetStatusBtn(STATUS_TAB_TYPE type, CharaStatusData sData)
  {
    // Maps the tab to its OFF button name. CHARA updates no parameters here, and any other value
    // leaves name null and returns early.
    string name = null;
    switch (type)
    {
      case STATUS_TAB_TYPE.CHARA:
        {
          name = "Status_OFF";
          break;
        }
      case STATUS_TAB_TYPE.WEAPON:
        {
          name = "Weapon_OFF";
          m_detailDataManager.WepUniUI.UpdateWeaponParameter(sData);
          m_detailDataManager.WepUniUI.UpdateUnitParameter(sData);
          break;
        }
      case STATUS_TAB_TYPE.COSTUME:
        {
          name = "Costume_OFF";
          m_detailDataManager.CosUI.UpdateCostumeParameter(sData);
          break;
        }
    }
    if (string.IsNullOrEmpty(name))
      return;

    // For example, "Weapon_OFF" becomes "Weapon_ON".
    string on = name;
    on = on.Replace("OFF", "ON");

    for (int i = 0; i < m_detailTabBtnManager.StatusTitleBtn.Length; i++)
    {
      // Every tab button is hidden first. Then the selected tab's ON button and the OFF buttons of
      // the other tabs are shown. For WEAPON this shows Weapon_ON, Status_OFF and Costume_OFF.
      m_detailTabBtnManager.StatusTitleBtn[i].gameObject.SetActive(false);

      // 現在自身を表示して、次の有効化実物が現れる前にはソレが非表示になってほしい
      if (m_detailTabBtnManager.StatusTitleBtn[i].name == on || (m_detailTabBtnManager.StatusTitleBtn[i].name.Contains("OFF") && m_detailTabBtnManager.StatusTitleBtn[i].name != name))
      {
        m_detailTabBtnManager.StatusTitleBtn[i].gameObject.SetActive(true);
      }
    }
  }

  /// <summary>
  /// コライダーやスクロールビュー領域で音を鳴らしてしまっている
  /// </summary>
  /// <param name="seId"></param>
  protected void PlaySe(string seId)
  {
    // Passes the id straight to the SoundManager fetched from Toolbox.
    Toolbox.Get<SoundManager>().PlaySe(seId);
  }
}
