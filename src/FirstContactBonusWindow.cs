/*
 * Shows a window listing up to three players with their first-contact count and the bonus rubies
 * each gave. Create instantiates the prefab and attaches this component. Awake binds the shields,
 * the open/close logic, the confirm button and the three player rows, and sets m_isCanInitialize
 * only if every lookup succeeds. Open and Close run the open/close animation with the front shield
 * up during the transition, while the second shield stays on for as long as the window is shown.
 * SetOKButonAction makes the confirm button run the caller's callback and then Close, and
 * DisplayInfo fills the rows from a member list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 初回接続ボーナスの獲得ルビ演出ウィンドウ
/// </summary>
public class FirstContactBonusWindow : MonoBehaviour
{
    /// <summary>
    /// ウィンドウのロジック
    /// </summary>
    private CommonOpenClose m_openClose = null;

    /// <summary>
    /// OKボタン
    /// </summary>
    private GarbezaUIButton m_confirmationButton = null;

    /// <summary>
    /// 開透過
    /// </summary>
    private InputShieldUI m_frontShield = null;
    
    /// <summary>
    /// 表示中透過
    /// </summary>
    private InputShieldUI m_Shield = null;

    /// <summary>
    /// プレイヤーの表示オブジェクト
    /// </summary>
    private GameObject[] m_players = new GameObject[3];
    
    /// <summary>
    /// プレイヤーのデータ
    /// </summary>
    private PlayerData[] m_playerData = new PlayerData[3];

    /// <summary>
    /// 初期化可能かどうか
    /// </summary>
    bool m_isCanInitialize = false;

    /// <summary>
    /// Groups the three labels of one player row, which Awake finds under that row's object.
    /// </summary>
    private class PlayerData
    {
        public GarbezaUIText m_name                           = null;
        public GarbezaUIText m_firstContact                = null;
        public GarbezaUIText m_bonusRuby                      = null;
    }

    /// <summary>
    /// 文章管理データベースオブジェクト取得.
    /// </summary>
    private GarbezaSystemText SystemText
    {
        get
        {
            return Toolbox.Get<GarbezaSystemText>();
        }
    }

    /// <summary>
    /// ロジック系初期化処理
    /// </summary>
    void Awake()
    {
        if (Utility.FindChildAndComponentNullCheck(this.gameObject, "FrontShield", out m_frontShield) == false)
        {
            return;
        }
        if (Utility.FindChildAndComponentNullCheck(this.gameObject, "Shield", out m_Shield) == false)
        {
            return;
        }
        if (Utility.FindChildAndComponentNullCheck(this.gameObject, "WindowAll", out m_openClose) == false)
        {
            return;
        }
        if (Utility.FindChildAndComponentNullCheck(m_openClose.gameObject, "BaseAll/ConfirmButton", out m_confirmationButton) == false)
        {
            return;
        }
        // The array length of 3 sets the number of rows; each row needs all three labels or Awake
        // stops.
        for (int i=0;i<m_players.Length;++i)
        {
            // Allocated before the lookups, because the out parameters write into this instance's
            // fields.
            m_playerData[i] = new PlayerData();
            
            // Row objects are named Player01 to Player03, so i + 1 is appended to the "Player0"
            // prefix.
            if (Utility.FindChildNullCheck(m_openClose.gameObject.transform, "BaseAll/ContactAll/Player0" + (i + 1), out m_players[i]) == false)
            {
                return;
            }
            if (Utility.FindChildAndComponentNullCheck(m_players[i], "UserName", out m_playerData[i].m_name) == false)
            {
                return;
            }
            if (Utility.FindChildAndComponentNullCheck(m_players[i], "FirstContact", out m_playerData[i].m_firstContact) == false)
            {
                return;
            }
            if (Utility.FindChildAndComponentNullCheck(m_players[i], "Num", out m_playerData[i].m_bonusRuby) == false)
            {
                return;
            }
        }
        
        // Only reached when every shield, button and row lookup above succeeded.
        m_isCanInitialize = true;
    }
    
    /// <summary>
    /// ウィンドウの生成
    /// </summary>
    /// <param name="objName"></param>
    /// <returns></returns>
    public static FirstContactBonusWindow Create(GameObject parent, string objName = "FirstContactBonusWindow")
    {
        // Instantiates the window prefab under the given parent; the component is then added to
        // the new object.
        GameObject windowObj = GarbezaUIUtility.CreateGameObject(objName, parent, "2D/Parts/Common/FirstContactAll");
        if (windowObj == null)
        {
            Console.LogError("Miss FirstContactBonusWindow Create");
            return null;
        }

        //シーン生成物の取得
        FirstContactBonusWindow windowCtrl  = Utility.SetComponent<FirstContactBonusWindow>(windowObj);
        
        return windowCtrl;
    }

    /// <summary>
    /// ウィンドウオープン
    /// </summary>
    public void Open(System.Action finishCallback = null)
    {
        if (m_isCanInitialize == false)
        {
            Console.LogError("Not Initialized");
            return;
        }
        // Both shields go up: the front shield blocks input only while opening, and the second
        // stays on until Close completes.
        m_frontShield.SetEnable(true);
        m_Shield.SetEnable(true);
        
        m_openClose.Open(() =>
        {
            m_frontShield.SetEnable(false);
            if (finishCallback != null)
            {
                finishCallback();
            }
        });
    }
    
    /// <summary>
    /// ウィンドウクローズ
    /// </summary>
    public void Close(System.Action finishCallback = null)
    {
        if (m_isCanInitialize == false)
        {
            Console.LogError("Not Initialized");
            return;
        }
        // Only the front shield is raised here; the second shield is still on from Open. Both are
        // cleared once the close animation ends.
        m_frontShield.SetEnable(true);
        
        m_openClose.Close(() =>
        {
            m_frontShield.SetEnable(false);
            m_Shield.SetEnable(false);
            if (finishCallback != null)
            {
                finishCallback();
            }
        });
    }

    /// <summary>
    /// 選択アイコンボタンの決定ボタンを押したときのイベント登録
    /// </summary>
    /// <param name="confirmButtonFinishCallback">決定ボタン押下後のコールバック</param>
    public void SetOKButonAction(System.Action<GarbezaUIButton> confirmButtonFinishCallback = null, System.Action closeFinishCallback = null)
    {
        // Replaces any earlier handler. The caller's callback runs first, then Close, and
        // closeFinishCallback runs after the close animation.
        m_confirmationButton.FinishCallback = (GarbezaUIButton button) =>
        {
            if (confirmButtonFinishCallback != null)
            {
                confirmButtonFinishCallback(button);
            }
            Close(closeFinishCallback);
        };
        Utility.DisableMultipleInput(m_confirmationButton);
    }

    /// <summary>
    /// 透過の有効/無効設定
    /// </summary>
    /// <param name="isShield"></param>
    /// <param name="isSprite"></param>
    public void SetShields(bool isShield, bool isSprite)
    {
        // Sets both shields together; the second argument is passed straight to SetEnable.
        m_frontShield.SetEnable(isShield, isSprite);
        m_Shield.SetEnable(isShield, isSprite);
    }
    
    /// <summary>
    /// 表示情報の設定
    /// </summary>
    public void DisplayInfo(List<MultiFirstMemberData> firstMemberBonusList)
    {
        // A null list leaves the rows as they were.
        if (firstMemberBonusList == null)
        {
            return;
        }

        for (int i = 0; i < m_players.Length; ++i)
        {
            // Rows without a matching entry are hidden: a list of 2 shows Player01 and Player02
            // and hides Player03, and entries beyond the third are ignored.
            if (i < firstMemberBonusList.Count)
            {
                m_players[i].SetActive(true);
                m_playerData[i].m_name.Text            = firstMemberBonusList[i].Name;
                // The system text acts as a format string, and the member's Count fills its {0}
                // slot.
                m_playerData[i].m_firstContact.Text = string.Format(SystemText.GetText("FirstContact_002"), firstMemberBonusList[i].Count);
                m_playerData[i].m_bonusRuby.Text       = firstMemberBonusList[i].BonusRuby.ToString();
            }
            else
            {
                m_players[i].SetActive(false);
            }
        }
    }
}
