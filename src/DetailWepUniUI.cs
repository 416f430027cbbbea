/*
 * Shows one weapon and the unit it summons, and owns the equip-change, reinforce and evolution
 * buttons. Awake wires every text and sprite by walking the WeaponStatusAll and UnitStatusAll
 * children, each a group named "<Stat>All" holding a "<Stat>Num" text, and then resets
 * IsDisplayMode to None. InitIcon must run before the update methods, because
 * UpdateWeaponParameter writes to the icon without a null check. IsDisplayMode decides how far
 * UpdateWeaponParameter goes: Result and Friend stop after experience and rarity, and other modes
 * go on to set the button states.
 */
using UnityEngine;

//////////////////////////
/// <summary>装備詳細画面のステータスパラメータUI</summary>
//////////////////////////
public class DetailWepUniUI : MonoBehaviour
{
    //=======列挙型================================
    //=============================================
    /// <summary>表示モード</summary>
    public enum DisPlayMode
    {
        /// <summary>
        /// Awake sets None; the owner changes it afterwards, as DetailDataUI does when it sets
        /// Detail.
        /// </summary>
        None = 0, // なし

        Detail, // DetailDataUIで最初に設定するやつ

        Friend, // フレンド情報

        /// <summary>
        /// Result hides gained experience, passes rarity rank 0 and stops before any button is
        /// touched.
        /// </summary>
        Result, // リザルト画面
    } // public enum DisPlayMode

    //=======フィールド=============================
    //=============================================
    /// <summary>レベル</summary>
    private GarbezaUIText m_level;

    /// <summary>武器名</summary>
    private GarbezaUIText m_wepName;

    /// <summary>武器攻撃力</summary>
    private GarbezaUIText m_wepAttack;

    /// <summary>武器攻撃速度</summary>
    private GarbezaUIText m_attackSpeed;

    /// <summary>武器しあげ</summary>
    private GarbezaUIText m_grade;

    /// <summary>武器射程</summary>
    private GarbezaUIText m_range;

    /// <summary>武器オンリー攻撃属性</summary>
    private GarbezaUIText m_type;

    /// <summary>武器オンリー必殺技</summary>
    private GarbezaUIText m_spAtk;

    /// <summary>アイテムレア度UI</summary>
    private ItemRarityUI m_rarityUI;

    /// <summary>アイテム経験値UI</summary>
    private ItemExpUI m_expUI;

    /// <summary>武器ステータスアイコンのクラス</summary>
    private WeaponIconUI m_iconUIAll;

    /// <summary>MAXの文字</summary>
    private UISprite m_gradeMax;


    /// <summary>ユニット名</summary>
    private GarbezaUIText m_uniName;

    /// <summary>ユニットHP</summary>
    private GarbezaUIText m_hp;

    /// <summary>ユニット速度</summary>
    private GarbezaUIText m_moveSpeed;

    /// <summary>ユニット攻撃</summary>
    private GarbezaUIText m_uniAttack;

    /// <summary>ユニット守備</summary>
    private GarbezaUIText m_defense;

    /// <summary>ユニット攻撃属性</summary>
    private GarbezaUIText m_attackType;

    /// <summary>ユニットコスト</summary>
    private GarbezaUIText m_unitCost;

    /// <summary>ユニットサイズ</summary>
    private UISprite m_unitSize;

    /// <summary>強化装備変更時に表示される矢印</summary>
    private GameObject m_indicatorObj;

    //=======プロパティ============================
    //=============================================
    /// <summary> 文字列処理関数</summary>
    protected GarbezaSystemText sysText { get { return Toolbox.Get<GarbezaSystemText>(); } }

    /// <summary>表示モード</summary>
    public DisPlayMode IsDisplayMode { get; set; }

    /// <summary>装備交換するボタン</summary>
    public GarbezaUIButton EquipChangeBtn { get; private set; }

    /// <summary>強化するボタン</summary>
    public GarbezaUIButton ReinforceBtn { get; private set; }

    /// <summary>強化武器にするボタン</summary>
    public GarbezaUIButton EnhancedWeaponBtn { get; private set; }


    //=======メンバ関数============================
    //=============================================
    private void Awake()
    {
        InitWeaponParameter();
        // Weapon setup runs before unit setup, but each half returns only on its own failures, so
        // a broken weapon half does not stop the unit half.
        InitUnitParameter();

        // Any mode other than Result and Friend, including this None, runs UpdateWeaponParameter
        // through to the button updates.
        IsDisplayMode = DisPlayMode.None; // 最初は未設定;
    } // Awake()

    /// <summary>武器ステータスパラメータを設定/summary>
    private void InitWeaponParameter()
    {
        GarbezaUIButton button = null;

        // インジゲータ
        bool ret;
        ret = Utility.FindChildNullCheckThrough(gameObject.transform, "IndicatorSprite", out m_indicatorObj);
        // Every lookup returns on failure, so one missing child leaves all later fields and
        // buttons of the weapon half unset.
        if (ret == false) return;

        // 装備変更ボタン
        ret = Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "Change", out button);
        if (ret == false) return;
        // Apart from exposing these properties, this class touches the buttons only through
        // SetEnable in UpdateWeaponParameter.
        EquipChangeBtn = button;

        // 強化ボタン
        ret = Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "ReinforceButton", out button);
        if (ret == false) return;
        ReinforceBtn = button;

        // 強化武器ボタン
        ret = Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "EvolutionButton", out button);
        if (ret == false) return;
        EnhancedWeaponBtn = button;


        // ステータスパラメータ
        GameObject all = null;
        ret = Utility.FindChildNullCheck(gameObject.transform, "WeaponStatusAll", out all);
        if (ret == false) return;

        foreach (Transform statusTran in all.transform)
        {
            if (statusTran.transform.childCount == 0) continue;

            Transform obj = statusTran.transform.GetChild(0);
            // obj.parent is statusTran itself, so name is the group's own name with every "All"
            // removed. For example, "AttackSpeedAll" becomes "AttackSpeed". Groups with no
            // children are skipped.
            string name = obj.parent.name;
            name = name.Replace("All", string.Empty);

            // 名前の部分
            if (name == "WeaponName")
            {
                ret = Utility.FindChildAndComponentNullCheck<GarbezaUIText>(statusTran.gameObject, name, out m_wepName);
                if (ret == false) return;
                continue;
            }

            // スペシャル攻撃
            if (name == "SPAttack")
            {
                // This text is looked up as "SPAttack_Type", not as "SPAttackNum" the way the
                // numeric groups are.
                ret = Utility.FindChildAndComponentNullCheck<GarbezaUIText>(statusTran.gameObject, "SPAttack_Type", out m_spAtk);
                if (ret == false) return;
                continue;
            }
            
            // レアリティ
            if (name == "Rarity")
            {
                // Rarity and EXP carry their UI components on the group object itself rather than
                // on a child.
                ret = Utility.ComponentNullCheck<ItemRarityUI>(statusTran.gameObject, out m_rarityUI);
                if (ret == false) return;
                continue;
            }

            // 経験値
            if (name == "EXP")
            {
                ret = Utility.ComponentNullCheck<ItemExpUI>(statusTran.gameObject, out m_expUI);
                if (ret == false) return;
                continue;
            }
            
            // MAXの部分
            if (name == "Grade")
            {
                // Grade has no continue: after finding the MAX sprite it falls through and also
                // picks up GradeNum as m_grade.
                ret = Utility.FindChildAndComponentNullCheck<UISprite>(statusTran.gameObject, "MAX", out m_gradeMax);
                if (ret == false) return;
            }

            // パラメータ
            GarbezaUIText numText = null;
            // Every remaining group must have a "<name>Num" child even when the switch has no case
            // for it. Otherwise the loop returns and later groups are left unset.
            ret = Utility.FindChildAndComponentNullCheck<GarbezaUIText>(statusTran.gameObject, name + "Num", out numText);
            if (ret == false) return;

            switch (name)
            {
                case "Attack":
                    m_wepAttack = numText;
                    break;
                case "AttackSpeed":
                    m_attackSpeed = numText;
                    break;
                case "Range":
                    m_range = numText;
                    break;
                case "Grade":
                    m_grade = numText;
                    break;
                case "AttackType":
                    m_type = numText;
                    break;
                case "Level":
                    m_level = numText;
                    break;
            } // switch (name)
        } // foreach (Transform statusTran in all.transform)
    } // InitWeaponParameter()

    /// <summary>ステータスアイコンを初期化/summary>
    public void InitIcon()
    {
        GameObject obj = null;
        bool ret;

        // アイコンポジション
        ret = Utility.FindChildNullCheck(gameObject.transform, "IconPosition", out obj);
        if (ret == false) return;

        // すでに生成されていたら再生成しない
        GameObject iconObj = null;
        // Looking for an existing WeaponIcon first makes repeated calls reuse that icon instead of
        // creating another one.
        ret = Utility.FindChildNullCheckThrough(gameObject.transform, "IconPosition/WeaponIcon", out iconObj);
        if (ret == false)
        {
            m_iconUIAll = WeaponIconUI.CreateUI(obj, BaseIconUI.ICON_TYPE.L/*大きめのアイコン表示*/);
        }
        else
        {
            ret = Utility.ComponentNullCheck<WeaponIconUI>(iconObj, out m_iconUIAll);
            if (ret == false) return;
        }
    } // InitIcon()

    /// <summary>ステータスアイコンを削除/summary>
    public void DestroyIcon()
    {
        if (m_iconUIAll == null)
            Console.LogError("DestroyIcon WeaponIconUIAll null Error");

        // This method and the icon methods below forward to the WeaponIconUI that InitIcon created
        // or found.
        m_iconUIAll.DestroyIcon();
    } // DestroyIcon()

    /// <summary>アイコンをアクティブ状態にするか</summary>
    public void SetIconAllActive(bool tf)
    {
        if (m_iconUIAll == null)
            Console.LogError("SetIconAllActive WeaponIconUIAll null Error");

        // Shows or hides the whole icon object, not only its textures.
        m_iconUIAll.gameObject.SetActive(tf);
    } // SetIconAllActive()

    /// <summary>メインアイコンテクスチャをセットする/summary>
	/// <param name="SubTex">セットするテクスチャ</param>
    public void SetMainIconTex(Texture2D mainTex)
    {
        if (m_iconUIAll == null)
            Console.LogError("SetIconAllActive WeaponIconUIAll null Error");

        m_iconUIAll.SetMainIconTex(mainTex);
    } // SetMainIconTex()

    /// <summary>サブアイコンテクスチャをセットする/summary>
	/// <param name="SubTex">セットするテクスチャ</param>
    public void SetSubIconTex(Texture2D subTex)
    {
        if (m_iconUIAll == null)
            Console.LogError("SetSubIconTex WeaponIconUIAll null Error");

        m_iconUIAll.SetSubIconTex(subTex);
    } // SetSubIconTex()

    /// <summary>  武器ステータスデータをすべてセットする/summary>
    /// <param name="sData">キャラステータスデータクラス</param>
    public void UpdateWeaponParameter(CharaStatusData sData)
    {
        if (sData == null) return;
        // The weapon and unit both come from the same CharaStatusData, because the icon receives
        // both in SetWeaponData.
        this.UpdateWeaponParameter(sData.Weapon, sData.Unit);
    }

    /// <summary>  武器ステータスデータをすべてセットする/summary>
    /// <param name="data">ステータスデータクラス</param>
    public void UpdateWeaponParameter(WeaponData data, UnitData udata)
    {
        if (data == null) return;
        // Both arguments are required: a null unit returns before anything is written, even though
        // only the icon uses it.
        if (udata == null) return;

        int level = data.Level;
        // For a weapon that is not base-enhance, nextLevel equals Level, so the max branch is
        // always taken and the level shows in the max color.
        int nextLevel = (data.IsBaseEnhance) ? data.MaxLevel : data.Level;
        // Worked example for a base-enhance weapon with MaxLevel 40: Level 45 shows 40 in the max
        // color, and Level 30 shows 30 in white.
        if (data.Level >= nextLevel)
        {
            // レベルがレベル保持リミットを過ぎていたら
            // nextLevelはレベルリミットにしておく
            level = nextLevel;
            m_level.TextColor = GameConst.LEVEL_MAX_COLOR;
        }
        else
        {
            // 通常
            m_level.TextColor = Color.white;
        }

        // txt_sys_0006 is a format text from GarbezaSystemText that takes the level as argument
        // {0}.
        m_level.Text = string.Format(sysText.GetText("txt_sys_0006"), level);

        m_wepName.Text = data.Name;
        m_iconUIAll.SetWeaponData(data, udata);
        // Attack comes from FixAttack() rather than a raw field, speed from AttackSpanFrame, and
        // range from Range.
        m_wepAttack.Text = data.FixAttack().ToString();
        m_attackSpeed.Text = data.AttackSpanFrame.ToString();
        m_type.Text = WeaponData.GetAttackType(data.AttackType);
        m_range.Text = data.Range.ToString();

        // Luck of 100 or more swaps the number for the MAX sprite. Below that, Luck 80 with
        // MaxLuck 80 reads "80" in the max color, and with MaxLuck 90 it reads "80" in white.
        if (data.Luck >= 100)
        {
            m_gradeMax.enabled = true;
            m_grade.Text = string.Empty;
        }
        else
        {
            m_gradeMax.enabled = false;
            m_grade.Text = string.Format("{0}", data.Luck);
            if (data.Luck >= data.MaxLuck)
            {
                m_grade.TextColor = GameConst.LEVEL_MAX_COLOR;
            }
            else
            {
                m_grade.TextColor = Color.white;
            }
        }

        m_spAtk.Text = data.GetSpAtkText();

        // The widgets above are filled in every mode; from here on, the mode decides how far the
        // update goes.
        if (IsDisplayMode == DisPlayMode.Result)
        {
            // 獲得経験値表示なし
            m_expUI.SetTypeExpPrm(data, false);

            // 強化/強化武器進化ではないので進化順位はなしにする
            m_rarityUI.SetRarity(data.Rarity, 0);
            return;
        }
        else
        {
            // 獲得経験値表示あり
            m_expUI.SetTypeExpPrm(data, true);

            // 進化順位を渡す
            m_rarityUI.SetRarity(data.Rarity, data.EvoRank);
        }

        // フレンド化head画面の場合はタブ単品で表示する必要があり、
        // 武器詳細画面の機能がいろいろ使えないので、ボタン表示とかを操作しないように関数終了
        if (IsDisplayMode == DisPlayMode.Friend) return;

        // ステータス情報に基づきボタンの表示を変更する
        if (StaticGameVarbs.ServiceStatus == null)
        {
            // Without service status, the button states are left as they were.
            Console.LogWarning("StaticGameVarbs.ServiceStatus null");
            return;
        }

        // Reinforce is enabled only for base-enhance weapons. The evolution button is disabled
        // when EvoRank equals the service's EvoRankMax or when EvolutionId is 0, and enabled
        // otherwise.
        if (data.IsBaseEnhance)
        { // 強化武器の場合のみ強化ボタンを有効にする
            ReinforceBtn.SetEnable(true, true);
        }
        else
        {
            ReinforceBtn.SetEnable(false, true);
        }
        //強化武器への進化
        if (data.EvoRank == StaticGameVarbs.ServiceStatus.EvoRankMax)
        {//進化順位が最大の武器はボタン無効
		    EnhancedWeaponBtn.SetEnable(false, true);
        }
        else if (data.EvolutionId == 0)
        {// 進化先のない武器はボタン無効
            EnhancedWeaponBtn.SetEnable(false, true);
        }
        else
        {
            EnhancedWeaponBtn.SetEnable(true, true);
        }
    } // UpdateWeaponParameter()

    /// <summary>ユニットステータスパラメータを設定/summary>
    private void InitUnitParameter()
    {
        GameObject all = null;
        bool ret;
        string name = string.Empty;

        // ステータスのデフォルト値
        ret = Utility.FindChildNullCheck(gameObject.transform, "UnitStatusAll", out all);
        if (ret == false) return;
        foreach (Transform statusTran in all.transform)
        {
            if (statusTran.transform.childCount == 0) continue;
            Transform obj = statusTran.transform.GetChild(0);
            // The naming rule matches the weapon groups: "UnitHPAll" gives "UnitHP", whose value
            // text is "UnitHPNum".
            name = obj.parent.name;
            name = name.Replace("All", string.Empty);

            // 名前の部分
            if (name == "UnitName")
            {
                // The UnitName group holds both the name text and the unit size sprite.
                ret = Utility.FindChildAndComponentNullCheck<GarbezaUIText>(statusTran.gameObject, name, out m_uniName);
                if (ret == false) return;

                ret = Utility.FindChildAndComponentNullCheck<UISprite>(statusTran.gameObject, "UnitSize", out m_unitSize);
                if (ret == false) return;
                continue;
            }
            else if (name == "UnitTitle")
            {
                // UnitTitle is skipped, so it needs no "UnitTitleNum" child.
                continue;
            }

            GarbezaUIText text = null;
            ret = Utility.FindChildAndComponentNullCheck<GarbezaUIText>(statusTran.gameObject, name + "Num", out text);
            if (ret == false) return;

            switch (name)
            {
                case "UnitAttack":
                    m_uniAttack = text;
                    break;
                case "UnitHP":
                    m_hp = text;
                    break;
                case "UnitMoveSpeed":
                    m_moveSpeed = text;
                    break;
                case "UnitDefense":
                    m_defense = text;
                    break;
                case "UnitAttackType":
                    m_attackType = text;
                    break;
                case "UnitCost":
                    m_unitCost = text;
                    break;
            } // switch (name)
        }
    } // InitUnitParameter()

    /// <summary>  ユニットステータスデータをすべてセットする/summary>
    /// <param name="sData">キャラステータスデータクラス</param>
    public void UpdateUnitParameter(CharaStatusData sData)
    {
        if (sData == null) return;
        // Only the unit half is refreshed here; for the weapon tab, UpdateParameter calls this
        // after UpdateWeaponParameter.
        this.UpdateUnitParameter(sData.Unit);
    } // UpdateUnitParameter()

    /// <summary>  ユニットステータスデータをすべてセットする/summary>
    /// <param name="data">ステータスデータクラス</param>
    public void UpdateUnitParameter(UnitData data)
    {
        if (data == null) return;

        // 名前の部分
        m_uniName.Text = data.Name;

        // The size sprite name comes from the second '_'-separated part of ModelId; for example,
        // "x_m_01" gives "unit_m_common". ModelId needs at least one '_', or id[1] throws
        // IndexOutOfRangeException.
        string[] id = data.ModelId.Split('_');
        string sizeTypeStr = "unit_" + id[1] + "_common";
        m_unitSize.spriteName = sizeTypeStr;

        // パラメータ
        m_uniAttack.Text = data.Attack.ToString();
        m_defense.Text = data.Defense.ToString();
        m_hp.Text = data.Hp.ToString();

        // RunSpeedRank is shown as it is given, while the other stats are numbers turned into text
        // with ToString.
        m_moveSpeed.Text = data.RunSpeedRank;
        // The unit's attack type uses the same WeaponData.GetAttackType lookup as the weapon's.
        m_attackType.Text = WeaponData.GetAttackType(data.AttackType);

        m_unitCost.Text = data.SummonCost.ToString();
    } // UpdateUnitParameter()

	/// <summary>強化インジゲータの表示非表示を行います</summary>
    /// <param>表示状態</param>
    public void SetIndicatorActive(bool tf)
    {
        // If IndicatorSprite was not found in Awake, this method does nothing.
        if (m_indicatorObj == null) return;
        m_indicatorObj.SetActive(tf);
    } // SetIndicatorActive()

    /// <summary>DetailWepUniUIのプレハブをもとに作る/summary>
    /// <param name="parentObj">親オブジェクト</param>
    /// <param name="name">オブジェクト名、null なら"DetailWepUniUI"</param>
    /// <returns name="DetailWepUniUI">クラスのインスタンス</returns>
    public static DetailWepUniUI CreateUI(GameObject parentObj, string name = null)
    {
        DetailWepUniUI ui = null;

        if (string.IsNullOrEmpty(name))
            name = "DetailWepUniUI";

        GameObject detailWepUniObj = null;
	    // The prefab path is GameConst.DETAIL_RESOURCE_PATH plus "WeaponUnitStatusAll"; on failure
	    // the method logs an error and returns null.
	    detailWepUniObj = GarbezaUIUtility.CreateGameObject(name, parentObj, GameConst.DETAIL_RESOURCE_PATH + "WeaponUnitStatusAll");
        if (detailWepUniObj == null)
        {
            Console.LogError("Miss DetailWepUniUI Create");
            return null;
        }
        ui = Utility.SetComponent<DetailWepUniUI>(detailWepUniObj);

        return ui;
    } // CreateUI()
} // public class DetailWepUniUI : MonoBehaviour
