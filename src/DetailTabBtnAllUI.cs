/*
 * Holds the detail screen's tab buttons and switches which ones show. Awake collects a
 * GarbezaUIButton from each direct child into StatusTitleBtn. SetTabActive turns a STATUS_TAB_TYPE
 * into the tab's "_OFF" name through TabToString, then shows the matching "_ON" button plus every
 * other "_OFF" button. CreateUI builds the object from the TabBtnAll prefab.
 */
using UnityEngine;

//////////////////////////
///<summary>詳細画面のタブボタンをクラス</summary>
//////////////////////////
public class DetailTabBtnAllUI : MonoBehaviour
{
    //=======プロパティ============================
    //=============================================
    /// <summary>ステータスタイトルボタン"</summary>
    public GarbezaUIButton[] StatusTitleBtn { get; set; }


    //=======メンバ関数============================
    //=============================================
    private void Awake()
    {
        GameObject tmp;
        bool ret;

        int childCount = gameObject.transform.childCount;
        // One slot per direct child; a child without a GarbezaUIButton leaves its slot null,
        // which SetTabActive does not check.
        StatusTitleBtn = new GarbezaUIButton[childCount];

        for (int i = 0; i < childCount; i++)
        {
            Transform child = gameObject.transform.GetChild(i);
            // A failed lookup just moves on to the next child, so the array keeps its full length
            // even when some children are skipped.
            if (child == null) continue;
            tmp = child.gameObject;
            // The out argument writes straight into slot i, so a child's index in the hierarchy is
            // its index in the array.
            ret = Utility.ComponentNullCheck<GarbezaUIButton>(tmp, out StatusTitleBtn[i]);
            if (ret == false) continue;
        }
    } // Awake()

    private void Start()
    {
        
    }

    private void Update()
    {

    }

    /// <summary>タブをアクティブ状態に切り替える/summary>
    /// <param name="type">詳細画面の切り替え部分</param>
    public void SetTabActive(STATUS_TAB_TYPE type)
    {
        string onStr = TabToString(type);
        // An unknown type makes TabToString return null, and every button is left as it was.
        if (string.IsNullOrEmpty(onStr)) return;

        string offStr = onStr;
        // Despite its name, offStr holds the selected tab's "_ON" name; for example, "Weapon_OFF"
        // becomes "Weapon_ON".
        offStr = offStr.Replace("OFF", "ON");

        for (int i = 0; i < StatusTitleBtn.Length; i++)
        {
            // 切り替える名前のやつがきたら表示して、そうじゃなかったら非表示にする
            // だがOFFとついたやつはボタンとして使うので表示しておく
            StatusTitleBtn[i].gameObject.SetActive(false);
            // Traced for WEAPON: Weapon_ON is shown, and Status_OFF and Costume_OFF stay shown as
            // clickable tabs. Weapon_OFF, Status_ON and Costume_ON are hidden.
            if (StatusTitleBtn[i].name == offStr ||
                        (StatusTitleBtn[i].name.Contains("OFF") && StatusTitleBtn[i].name != onStr))
            {
                StatusTitleBtn[i].gameObject.SetActive(true);
            }
        } // for (int i = 0; i < StatusTitleBtn.Length; i++)
    } // SetTabActive()

    /// <summary>タブ文字列取得/summary>
    /// <param name="TAB_TYPE">タブ種類</param>
    /// <returns name="string">タブ文字列名</returns>
    private static string TabToString(STATUS_TAB_TYPE type)
    {
        switch (type)
        {
            case STATUS_TAB_TYPE.CHARA:
                // These strings must match the child button names exactly, because SetTabActive
                // compares names with == and Contains.
                return "Status_OFF";
            case STATUS_TAB_TYPE.WEAPON:
                return "Weapon_OFF";
            case STATUS_TAB_TYPE.COSTUME:
                return "Costume_OFF";
            default:
                return null;
        }
    } // TabToString()

    /// <summary>DetailTabBtnAllUIのプレハブをもとに作る/summary>
    /// <param name="parentObj">親オブジェクト</param>
    /// <param name="name">オブジェクト名、null なら"DetailTabBtnAllUI"</param>
    /// <returns name="DetailTabBtnAllUI">クラスのインスタンス</returns>
    public static DetailTabBtnAllUI CreateUI(GameObject parentObj, string name = null)
    {
        DetailTabBtnAllUI ui = null;

        if (string.IsNullOrEmpty(name))
            name = "DetailTabBtnAllUI";

        GameObject detailTabBtnAllObj = null;
	    // The prefab path is GameConst.DETAIL_RESOURCE_PATH plus "TabBtnAll"; on failure the
	    // method logs an error and returns null.
	    detailTabBtnAllObj = GarbezaUIUtility.CreateGameObject(name, parentObj, GameConst.DETAIL_RESOURCE_PATH + "TabBtnAll");
        if (detailTabBtnAllObj == null)
        {
            Console.LogError("Miss detailTabBtnAllObj Create");
            return null;
        }
        ui = Utility.SetComponent<DetailTabBtnAllUI>(detailTabBtnAllObj);

        return ui;
    } // CreateUI()
} // public class DetailTabBtnAllUI : MonoBehaviour
