/*
    立ちキャラ情報

    表示更新による通信量を減らす為にメンバは変換の必要が無い型にする
*/


/// <summary>
/// 立ちキャラデータ
/// </summary>
public class MultiCharacterData
{
    #region プロパティ
    //本来は目印だがマルチバトルではユーザID記録用(立ちキャラから見たendクエストユーザ)
    public string ParentUserId { get; set; }

    /// <summary>
    /// ShowIndex is the position at which this character is displayed.
    /// </summary>
    public int ShowIndex { get; set; }                                          //表示位置

    public int Id { get; set; }                                                 //キャラID

    public string Name { get; set; }                                            //キャラ名

    public int Level { get; set; }                                              //レベル

    public int Luck { get; set; }                                               //見てくれ

    public int LuckMax { get; set; }                                            //見てくれ最大

    public int WLevel { get; set; }                                             //武器Level

    public int WRarity { get; set; }                                            //武器レア度

    public int WEvoRank { get; set; }                                           //武器進化ランク

    public int CLevel { get; set; }                                             //衣装Level

    public int CRarity { get; set; }                                            //衣装レア度

    public int CEvoRank { get; set; }                                           //衣装進化ランク

    public string HeadModelId { get; set; }                                     //３D顔ID

    public string BodyModelId { get; set; }                                     //３D身体ID

    public string WeaponModelId { get; set; }                                   //３D武器ID

    public string UnitModelId { get; set; }                                     //３D足ID

    /// <summary>
    /// Appends "_icn" to HeadModelId. A null HeadModelId still yields "_icn", because string
    /// concatenation treats null as empty.
    /// </summary>
    public string IconName                                                      //顔アイコン名取得(取得のみ)
    {
        get { return HeadModelId + "_icn"; }
    }

    public int Hp { get; set; }                                                 //Hp

    public int Attack { get; set; }                                             //Atk

    public int Defense { get; set; }                                            //Def

    public string WeaponAttackType { get; set; }                                //武器属性

    public string SkillName { get; set; }                                       //スキル名

    public string Ability { get; set; }                                         //アビリティアイコン

    #endregion プロパティ
    //=====================================================================
    #region コンストラクタ

    public MultiCharacterData()
    {

    }

    /// <summary>
    /// Flattens a CharaStatusData into plain fields. Chara, Weapon, Costume, Unit, Skill and
    /// Costume.Ability must all be non-null, or the first missing one throws.
    /// </summary>
    public MultiCharacterData(CharaStatusData statusData)
    {
        // Starts empty. The multi-battle user id is filled in later by the caller.
        ParentUserId = string.Empty;

        this.Id = statusData.Chara.Id;
        this.Name = statusData.Chara.Name;
        this.Level = statusData.Chara.Level;

        // Luck takes the combined Grade, while LuckMax adds the two caps: weapon MaxLuck 5 and
        // costume MaxLuck 5 give 10.
        this.Luck = statusData.Grade;
        this.LuckMax = statusData.Weapon.MaxLuck + statusData.Costume.MaxLuck;

        this.WLevel = statusData.Weapon.Level;
        this.WRarity = statusData.Weapon.Rarity;
        this.WEvoRank = statusData.Weapon.EvoRank;

        this.CLevel = statusData.Costume.Level;
        this.CRarity = statusData.Costume.Rarity;
        this.CEvoRank = statusData.Costume.EvoRank;

        // The head model comes from the character, the body model from the costume, and the foot
        // model from the unit.
        this.HeadModelId = statusData.Chara.ModelId;
        this.BodyModelId = statusData.Costume.ModelId;
        this.WeaponModelId = statusData.Weapon.ModelId;
        this.UnitModelId = statusData.Unit.ModelId;

        this.Hp = statusData.Chara.NowHp;
        this.Attack = statusData.Chara.NowAttack;
        this.Defense = statusData.Chara.NowDefense;
        // The weapon's attack type is stored as the string returned by WeaponData.GetAttackType,
        // not as the raw value.
        this.WeaponAttackType = WeaponData.GetAttackType(statusData.Weapon.AttackType);
        this.Ability = statusData.Costume.Ability.IconName;
        this.SkillName = statusData.Skill.Name;

    }
    #endregion コンストラクタ    
}
