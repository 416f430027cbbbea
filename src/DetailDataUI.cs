/*
 * Builds the character detail screen's three status panels and passes calls on to them. Awake
 * places a character panel, a weapon-and-unit panel and a costume panel under the
 * CharacterStatusPos, WeaponUnitStatusPos and CostumeStatusPos children. Callers create the screen
 * with CreateUI, refresh it with a CharaStatusData through UpdateParameterAll or UpdateParameter,
 * and pick the visible panel with SetStatusObjActive. SetStatusObjActive matches panel object
 * names against GetStatusObjName. The other public methods do not check for null, so all three
 * panel properties must be set before they run.
 */
using UnityEngine;
using System.Collections.Generic;

//////////////////////////
///<summary>詳細画面タブキャラステータス用データクラス</summary>
//////////////////////////
public class DetailDataUI : MonoBehaviour
{

    //=======プロパティ=============================
    //==============================================
    /// <summary>キャラパラメータUI</summary>
    public DetailCharaUI CharaUI { get; set ; }

    /// <summary>武器ユニットパラメータUI</summary>
    public DetailWepUniUI WepUniUI { get; set ; }

    /// <summary>コスチュームステータスUI</summary>
    public DetailCosUI CosUI { get; set; }

    //=======メンバ関数============================
    //============================================
    private void Awake()
    {
        GameObject child = gameObject;
        // Panels are built in a fixed order and Awake returns at the first missing anchor. For
        // example, a missing WeaponUnitStatusPos leaves WepUniUI and CosUI null while CharaUI is
        // already set.
        bool ret = Utility.FindChildNullCheck(gameObject.transform, "CharacterStatusPos", out child);
        if (ret == false) return;
        CharaUI = DetailCharaUI.CreateUI(child);

        ret = Utility.FindChildNullCheck(gameObject.transform, "WeaponUnitStatusPos", out child);
        if (ret == false) return;
        WepUniUI = DetailWepUniUI.CreateUI(child);
        // Detail mode lets UpdateWeaponParameter run past the Friend and Result cut-offs, so it
        // also sets the evolution rank and the button states.
        WepUniUI.IsDisplayMode = DetailWepUniUI.DisPlayMode.Detail;

        ret = Utility.FindChildNullCheck(gameObject.transform, "CostumeStatusPos", out child);
        if (ret == false) return;
        CosUI = DetailCosUI.CreateUI(child);
        CosUI.IsDisplayMode = DetailCosUI.DisPlayMode.Detail;
    } // Awake()

    /// <summary>ステータスアイコンをすべて初期化/summary>
    public void InitIconAll()
    {
        // Only the weapon and costume panels have icons; CharaUI is not touched here.
        WepUniUI.InitIcon();
        CosUI.InitIcon();
    } // InitIconAll()

    /// <summary>パラメータをすべて更新</summary>
    public void UpdateParameterAll(CharaStatusData sData)
    {
        UpdateParameter(sData, STATUS_TAB_TYPE.CHARA);
        UpdateParameter(sData, STATUS_TAB_TYPE.WEAPON);
        UpdateParameter(sData, STATUS_TAB_TYPE.COSTUME);
    } // UpdateParameterAll()

    /// <summary>パラメータを更新</summary>
    public void UpdateParameter(CharaStatusData sData, STATUS_TAB_TYPE type)
    {
        switch (type)
        {
            case STATUS_TAB_TYPE.CHARA:
                CharaUI.UpdateCharaParameter(sData);
                break; 
            case STATUS_TAB_TYPE.WEAPON:
                // The weapon tab shows the weapon and its unit together, so both halves are
                // refreshed from the same data.
                WepUniUI.UpdateWeaponParameter(sData);
                WepUniUI.UpdateUnitParameter(sData);
                break; 
            case STATUS_TAB_TYPE.COSTUME:
                CosUI.UpdateCostumeParameter(sData);
                break; 
            default:
                break; 
        } // switch (type)
    } // UpdateParameter()

    /// <summary>オブジェクト名取得</summary>
    /// <returns>string オブジェクト名</returns>
    public string GetStatusObjName(STATUS_TAB_TYPE type)
    {
        switch (type)
        {
            case STATUS_TAB_TYPE.CHARA:
                return "DetailCharaUI";
            case STATUS_TAB_TYPE.WEAPON:
                return "DetailWepUniUI";
            case STATUS_TAB_TYPE.COSTUME:
                return "DetailCosUI";
            default:
                return string.Empty;
        }
    } // GetStatusObjName()

    /// <summary>キャラクター詳細ステータスオブジェクトをアクティブにして、他のオブジェクトを非アクティブ/summary>
    public void SetStatusObjActive(STATUS_TAB_TYPE type)
    {
        List<GameObject> objList = new List<GameObject>();
        objList.Add(this.CharaUI.gameObject);
        objList.Add(this.WepUniUI.gameObject);
        objList.Add(this.CosUI.gameObject);

        // An unknown type yields an empty string, and Contains("") is true for every name, so
        // every panel ends up active.
        string statusObjName = GetStatusObjName(type);

        // Each panel is hidden first and shown again only if its object name contains the wanted
        // string. With DetailWepUniUI.CreateUI's default name "DetailWepUniUI", WEAPON matches
        // that panel.
        for (int i = 0; i < objList.Count; i++)
        {
            // 全て非アクティブに
            objList[i].SetActive(false);

            // 文字列と同じのものはアクティブに
            if (objList[i].name.Contains(statusObjName))
            {
                objList[i].SetActive(true);
            }
        } // for (int i = 0; i < objList.Count; i++)

        objList.Clear();
        objList = null;
    } // SetStatusObjActive()

    /// <summary>キャラクター詳細ステータスオブジェクトを全て非アクティブにする/summary>
    public void SetStatusObjAllPassive()
    {
        List<GameObject> objList = new List<GameObject>();
        objList.Add(this.CharaUI.gameObject);
        objList.Add(this.WepUniUI.gameObject);
        objList.Add(this.CosUI.gameObject);

        // 全て非アクティブに
        for (int i = 0; i < objList.Count; i++)
        {
            objList[i].SetActive(false);
        } // for (int i = 0; i < objList.Count; i++)

        objList.Clear();
        objList = null;
    } // SetStatusObjAllPassive()

    /// <summary>DetailDataUIのプレハブをもとに作る/summary>
    /// <param name="parentObj">親オブジェクト</param>
    /// <param name="name">オブジェクト名、null なら"DataAllUI"</param>
    /// <returns name="DetailDataUI">クラスのインスタンス</returns>
    public static DetailDataUI CreateUI(GameObject parentObj, string name = null)
    {
        DetailDataUI ui = null;

        if (string.IsNullOrEmpty(name))
            name = "DataAllUI";

        GameObject detailDataObj = null;
	    // The prefab path is GameConst.DETAIL_RESOURCE_PATH plus "DataAll". A null result is
	    // logged and returned as null, so callers must check the return value.
	    detailDataObj = GarbezaUIUtility.CreateGameObject(name, parentObj, GameConst.DETAIL_RESOURCE_PATH + "DataAll");
        if (detailDataObj == null)
        {
            Console.LogError("Miss detailDataObj Create");
            return null;
        }
        // The returned component is the DetailDataUI on the new prefab instance; its panel
        // properties are filled by Awake.
        ui = Utility.SetComponent<DetailDataUI>(detailDataObj);

        return ui;
    } // CreateUI()
} // public class DetailDataUI : MonoBehaviour
