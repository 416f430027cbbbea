/*
 * Holds one owned or reward item of any kind: shared fields such as Type, Id, Num and the lock and
 * new-get flags, plus one type-specific object for a weapon, unit, costume, ruby, gold or
 * evolution material. CreateItemFormat fills that object from master data chosen by Type and Id,
 * reads the count and price from a JSON node, and can record icon ids in a dictionary the caller
 * supplies. Most remaining properties read and write through Weapon or Costume, and IconId, Name
 * and FaceValue also through Ruby, Gold or EvoMaterial, all selected by Type. For other types
 * these properties return 0, empty or null, and their setters do nothing. Type must be set and the
 * matching object filled before any of these pass-through properties is used. RubyItemData,
 * GoldItemData and EvoMaterialData are plain holders, each with a copy constructor.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// アイテムデータ送信先
/// </summary>
public class ItemData
{
    //==============================================================================
    #region メンバ変数

    #region 経験値付与

    private const int FixAttachExpMax = 999999;


    #endregion 経験値付与

    /// <summary>
    /// Backing value for FixAttachExp. It only changes through that property's setter, which
    /// enforces the upper limit.
    /// </summary>
    private int m_fixAttachExp;
    #endregion メンバ変数
    //==============================================================================
    #region プロパティ

    // アイテムの種別
    public ItemType Type { get; set; }

    // アイテムID
    public int Id { get; set; }

    // キャリー上限の拡張回数(最大が３回なので１～３の値)
    public int CarryId { get; set; }

    // 装備した武器のID(EquipId == 0で未装備)
    public int EquipId { get; set; }

    // マテリアルID
    public int MaterialId { get; set; }

    // 取得済みならば0。新規取得ならば1。新規取得済みになったが天界編成一画面目でまだ取得してないならば2。
    public int NewGet { get; set; }


    // Lock中:1 Locklder:0
    public int Lock { get; set; }

    // 経験値付与用(武器or衣装を除く全アイテム0なので送られてきません)
    public int AttachExp { get; set; }

    #region 経験値付与
    /// <summary>
    /// 武器付与経験値
    /// </summary>
    public int FixAttachExp
    {
        get { return m_fixAttachExp; }
        set
        {
            // Values above FixAttachExpMax are clamped, so 1,200,000 is stored as 999999. Values
            // at or below the limit, negative ones included, are stored as given.
            if (value > FixAttachExpMax)
            {
                m_fixAttachExp = FixAttachExpMax;
            }
            else
            {
                m_fixAttachExp = value;
            }
        }
    }
    #endregion 経験値付与

    // 個数
    public int Num { get; set; }

    // メダルもち中の武器のみ
    public DateTime? RecivedDate { get; set; }

    //強化ボタンのPlus表示で使用 LMAxxx
    //強化チェックで使用 L#6634
    public int EnhancementTotalCost { get; set; }

    //強化チェックで使用 L#6634
    public int ResultReinforceExp { get; set; }

    //====> L#14958
    public int SuccessLv { get; set; }
    public float SuccessValue { get; set; }
    //<==== L#14958

    //ガチャ詳細で使用
    public GachaSuggest SuggestType { get; set; }


    //ログイン時のボーナス状況
    public LoginBnsState LoginBonusState { get; set; }

    //クエストクリア報酬の状況
    public QuestItemState QuestRewardState { get; set; }

    //=================================================


    // 武器のデータ
    public WeaponData Weapon { get; set; }

    // ユニットのデータ
    public UnitData Unit { get; set; }

    // 衣装のデータ
    public CostumeData Costume { get; set; }

    // ルビーのデータ
    public RubyItemData Ruby { get; set; }

    // ゴールドのデータ
    public GoldItemData Gold { get; set; }

    // 進化素材のデータ
    public EvoMaterialData EvoMaterial { get; set; }

    #endregion プロパティ
    //==============================================================================
    #region コンストラクタ

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ItemData()
    {

    }

    /// <summary>
    /// コンストラクタ(コピー用)
    /// </summary>
    /// <param name="target"></param>
    public ItemData(ItemData target)
    {
        // The scalar fields are copied one by one. The typed sub-objects are rebuilt with their
        // own copy constructors, so the new item does not share them with target.
        this.Type = target.Type;
        this.Id = target.Id;
        this.CarryId = target.CarryId;
        this.EquipId = target.EquipId;
        this.MaterialId = target.MaterialId;
        this.NewGet = target.NewGet;
        this.Lock = target.Lock;
        this.AttachExp = target.AttachExp;

        // A null sub-object on target stays null here, so the copy's Type still selects the same
        // filled or empty object as on target.
        if (target.Weapon != null)
            this.Weapon = new WeaponData(target.Weapon);

        if (target.Unit != null)
            this.Unit = new UnitData(target.Unit);

        if (target.Costume != null)
            this.Costume = new CostumeData(target.Costume);

        if (target.Ruby != null)
            this.Ruby = new RubyItemData(target.Ruby);

        if (target.Gold != null)
            this.Gold = new GoldItemData(target.Gold);

        if (target.EvoMaterial != null)
            this.EvoMaterial = new EvoMaterialData(target.EvoMaterial);

        //強化ボタンのPlus表示で使用 LMAxxx
        //強化チェックで使用 L#6634
        this.EnhancementTotalCost = target.EnhancementTotalCost;

        //強化チェックで使用 L#6634
        this.ResultReinforceExp = target.ResultReinforceExp;

        //====> L#14958
        this.SuccessLv = target.SuccessLv;
        this.SuccessValue = target.SuccessValue;
        //<==== L#14958

        this.SuggestType = target.SuggestType;

        // RecivedDate is a nullable value type, so assigning it copies the value, including the
        // no-date case.
        this.Num = target.Num;
        this.RecivedDate = target.RecivedDate;

    }


    /// <summary>
    /// コンストラクタ(Shop用)
    /// </summary>
    /// <param name="target"></param>
    public ItemData(ShopLineupData target)
    {
        // Only Type, Id and the weapon, costume and unit objects are set from the shop entry.
        // Every other field keeps its default, for example Num stays 0.
        this.Type = target.Type;

        // When both a costume and a weapon are present, Id is taken from Weapon, because that
        // assignment runs second.
        if (target.Costume != null)
        {
            Id = target.Costume.Id;
            Costume = new CostumeData(target.Costume);
        }


        if (target.Weapon != null)
        {
            Id = target.Weapon.Id;
            Weapon = new WeaponData(target.Weapon);
        }

        // Unit is copied without changing Id, so Id comes only from the costume or the weapon.
        if (target.Unit != null)
            this.Unit = new UnitData(target.Unit);

    }
    #endregion コンストラクタ

    //==============================================================================
    #region パブリック関数

    /// <summary>
    /// アイテムフォーマットの作成
    /// </summary>
    public void CreateItemFormat(JsonNode item, Dictionary<string, int> itemBundleNames = null)
    {
        // A null item node, like a null "num" value, leaves Num unchanged.
        if (item != null && item["num"].Get<object>() != null)
            Num = (int)item["num"].Get<long>();

        // Type and Id must already be set, because they choose both the master table and the entry
        // in it. Any type not listed here gets no sub-object from this call.
        switch (Type)
        {
            case ItemType.Weapon:
                // Weapon and its unit are both looked up with the same Id string.
                Weapon = WeaponMaster.GetWeaponData(Id.ToString());
                Unit = WeaponMaster.GetWeaponSetUnitData(Id.ToString());
                // Each icon id is stored as a key with value 1. A repeated icon overwrites its
                // existing entry, so the dictionary ends up holding each icon only once.
                if (itemBundleNames != null)
                {
                    if (!string.IsNullOrEmpty(Weapon.IconId))
                    {
                        itemBundleNames[Weapon.IconId] = 1;
                    }
                    if (!string.IsNullOrEmpty(Unit.IconId))
                    {
                        itemBundleNames[Unit.IconId] = 1;
                    }
                }
                break;
            case ItemType.Costume:
                Costume = CostumeMaster.GetCostumeData(Id.ToString());
                if (itemBundleNames != null && !string.IsNullOrEmpty(Costume.IconId))
                {
                    itemBundleNames[Costume.IconId] = 1;
                }
                break;
            case ItemType.Ruby:
                // The format-table entry for this Id is copied, so writing FaceValue below changes
                // only this item and leaves the shared table entry untouched.
                Ruby = new RubyItemData(MultiBattleStaticGameVarbs.RubyItemFormat[Id]);
                // Without a JSON node, FaceValue keeps the value copied from the format table.
                if (item != null)
                    Ruby.FaceValue = (int)item["price"].Get<long>();
                if (itemBundleNames != null && !string.IsNullOrEmpty(Ruby.IconId))
                {
                    itemBundleNames[Ruby.IconId] = 1;
                }
                break;
            case ItemType.Gold:
                // Gold follows the same steps as Ruby: copy the table entry, override FaceValue
                // from "price" when a node is given, then register the icon.
                Gold = new GoldItemData(MultiBattleStaticGameVarbs.GoldItemFormat[Id]);
                if (item != null)
                    Gold.FaceValue = (int)item["price"].Get<long>();
                if (itemBundleNames != null && !string.IsNullOrEmpty(Gold.IconId))
                {
                    itemBundleNames[Gold.IconId] = 1;
                }
                break;
            case ItemType.EvoMaterial:
                // Evolution materials are loaded from their own master table. No icon id is added
                // to itemBundleNames for them.
                EvoMaterial = EvoMaterialsMaster.GetEvoMaterialData(Id.ToString());
                break;
        }
    }

    /// <summary>
    /// This and the following pass-through properties dispatch on Type. For Weapon or Costume they
    /// need the matching object to be non-null, otherwise reading or writing the member throws.
    /// </summary>
    public int OriginId
    {
        get
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    return Weapon.OriginId;
                case ItemType.Costume:
                    return Costume.OriginId;
                default:
                    return 0;
            }
        }
        set
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    Weapon.OriginId = value;
                    break;
                case ItemType.Costume:
                    Costume.OriginId = value;
                    break;
            }
        }
    }

    /// <summary>
    /// Rarity is read and written on Weapon or Costume. Other types read 0, and setting the value
    /// has no effect.
    /// </summary>
    public int Rarity
    {
        get
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    return Weapon.Rarity;
                case ItemType.Costume:
                    return Costume.Rarity;
                default:
                    return 0;
            }
        }
        set
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    Weapon.Rarity = value;
                    break;
                case ItemType.Costume:
                    Costume.Rarity = value;
                    break;
            }
        }
    }

    /// <summary>
    /// EvoRank has only a getter. For types other than Weapon and Costume it reads 0.
    /// </summary>
    public int EvoRank
    {
        get
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    return Weapon.EvoRank;
                case ItemType.Costume:
                    return Costume.EvoRank;
                default:
                    return 0;
            }
        }
    }
    /// <summary>
    /// 現在のレベル
    /// </summary>
    public int Level
    {
        // Level maps directly onto Weapon.Level or Costume.Level.
        get
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    return Weapon.Level;
                case ItemType.Costume:
                    return Costume.Level;
                default:
                    return 0;
            }
        }
        set
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    Weapon.Level = value;
                    break;
                case ItemType.Costume:
                    Costume.Level = value;
                    break;
            }
        }
    }
    /// <summary>
    /// 最大レベル
    /// </summary>
    public int MaxLevel
    {
        get
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    return Weapon.MaxLevel;
                case ItemType.Costume:
                    return Costume.MaxLevel;
                default:
                    return 0;
            }
        }
        set
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    Weapon.MaxLevel = value;
                    break;
                case ItemType.Costume:
                    Costume.MaxLevel = value;
                    break;
            }
        }
    }
    /// <summary>
    /// 累積経験値
    /// </summary>
    public int NowTotalExp
    {
        // NowTotalExp maps onto the NowExp member of Weapon or Costume.
        get
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    return Weapon.NowExp;
                case ItemType.Costume:
                    return Costume.NowExp;
                default:
                    return 0;
            }
        }
        set
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    Weapon.NowExp = value;
                    break;
                case ItemType.Costume:
                    Costume.NowExp = value;
                    break;
            }
        }
    }



    /// <summary>
    /// 次のレベルに必要な経験値
    /// </summary>
    public int TargetExp
    {
        // TargetExp is forwarded to Weapon or Costume, and reads 0 for every other type.
        get
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    return Weapon.TargetExp;
                case ItemType.Costume:
                    return Costume.TargetExp;
                default:
                    return 0;
            }
        }
        set
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    Weapon.TargetExp = value;
                    break;
                case ItemType.Costume:
                    Costume.TargetExp = value;
                    break;
            }
        }
    }

    /// <summary>
    /// 転生すると、強くてニューゲーム
    /// </summary>
    public int Grade
    {
        // Grade is stored in the Luck member of Weapon or Costume.
        get
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    return Weapon.Luck;
                case ItemType.Costume:
                    return Costume.Luck;
                default:
                    return 0;
            }
        }
        set
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    Weapon.Luck = value;
                    break;
                case ItemType.Costume:
                    Costume.Luck = value;
                    break;
            }
        }
    }

    /// <summary>
    /// GradeMax is stored in MaxLuck. For any other type it reads 0 and writes are dropped.
    /// </summary>
    public int GradeMax
    {
        get
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    return Weapon.MaxLuck;
                case ItemType.Costume:
                    return Costume.MaxLuck;
                default:
                    return 0;
            }
        }
        set
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    Weapon.MaxLuck = value;
                    break;
                case ItemType.Costume:
                    Costume.MaxLuck = value;
                    break;
            }
        }
    }

    /// <summary>
    /// 変身先ID
    /// </summary>
    public int EvoTargetId
    {
        // EvoTargetId maps onto the EvolutionId member of Weapon or Costume.
        get
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    return Weapon.EvolutionId;
                case ItemType.Costume:
                    return Costume.EvolutionId;
                default:
                    return 0;
            }
        }
        set
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    Weapon.EvolutionId = value;
                    break;
                case ItemType.Costume:
                    Costume.EvolutionId = value;
                    break;
            }
        }
    }

    /// <summary>
    /// モデルID
    /// </summary>
    public string ModelId
    {
        // For types without a weapon or costume, ModelId reads as an empty string rather than
        // null.
        get
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    return Weapon.ModelId;
                case ItemType.Costume:
                    return Costume.ModelId;
                default:
                    return string.Empty;
            }
        }
        set
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    Weapon.ModelId = value;
                    break;
                case ItemType.Costume:
                    Costume.ModelId = value;
                    break;
            }
        }
    }

    /// <summary>
    /// IconId
    /// </summary>
    public string IconId
    {
        // IconId covers all five typed objects, so only the types outside that set fall back to an
        // empty string.
        get
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    return Weapon.IconId;
                case ItemType.Costume:
                    return Costume.IconId;
                case ItemType.Ruby:
                    return Ruby.IconId;
                case ItemType.Gold:
                    return Gold.IconId;
                case ItemType.EvoMaterial:
                    return EvoMaterial.IconId;
                default:
                    return string.Empty;
            }
        }
        set
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    Weapon.IconId = value;
                    break;
                case ItemType.Costume:
                    Costume.IconId = value;
                    break;
                case ItemType.Ruby:
                    Ruby.IconId = value;
                    break;
                case ItemType.Gold:
                    Gold.IconId = value;
                    break;
                case ItemType.EvoMaterial:
                    EvoMaterial.IconId = value;
                    break;
            }
        }
    }

    /// <summary>
    /// Unlike the integer pass-throughs, EvoCondition returns null for types other than Weapon and
    /// Costume, so callers must check it before enumerating. The getter hands back the sub-object's
    /// own dictionary, so changes made through it are seen by Weapon or Costume.
    /// </summary>
    public Dictionary<string, int> EvoCondition
    {
        get
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    return Weapon.EvoCondition;
                case ItemType.Costume:
                    return Costume.EvoCondition;
                default:
                    return null;
            }

        }
        set
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    Weapon.EvoCondition = value;
                    break;
                case ItemType.Costume:
                    Costume.EvoCondition = value;
                    break;
            }
        }
    }
    /// <summary>
    /// アイテムの名前を取得する
    /// </summary>
    public string Name
    {
        // Name is read from whichever of the five typed objects Type selects. Writing it changes
        // that same object.
        get
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    return Weapon.Name;
                case ItemType.Costume:
                    return Costume.Name;
                case ItemType.Ruby:
                    return Ruby.Name;
                case ItemType.Gold:
                    return Gold.Name;
                case ItemType.EvoMaterial:
                    return EvoMaterial.Name;
                default:
                    return string.Empty;
            }
        }
        set
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    Weapon.Name = value;
                    break;
                case ItemType.Costume:
                    Costume.Name = value;
                    break;
                case ItemType.Ruby:
                    Ruby.Name = value;
                    break;
                case ItemType.Gold:
                    Gold.Name = value;
                    break;
                case ItemType.EvoMaterial:
                    EvoMaterial.Name = value;
                    break;
            }
        }
    }

    /// <summary>
    /// SalePrice is defined only for weapons and costumes. Every other type reads 0.
    /// </summary>
    public int SalePrice
    {
        get
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    return Weapon.SalePrice;
                case ItemType.Costume:
                    return Costume.SalePrice;
                default:
                    return 0;
            }
        }
        set
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    Weapon.SalePrice = value;
                    break;
                case ItemType.Costume:
                    Costume.SalePrice = value;
                    break;
            }
        }
    }
    #region 図鑑



    /// <summary>
    /// LibraryId is forwarded to Weapon or Costume. Other types read 0 and ignore writes.
    /// </summary>
    public int LibraryId
    {
        get
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    return Weapon.LibraryId;
                case ItemType.Costume:
                    return Costume.LibraryId;
                default:
                    return 0;
            }
        }
        set
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    Weapon.LibraryId = value;
                    break;
                case ItemType.Costume:
                    Costume.LibraryId = value;
                    break;
            }
        }
    }

    /// <summary>
    /// Types without a weapon or costume always report ItemLibraryState.NotFound.
    /// </summary>
    public ItemLibraryState LibraryState
    {
        get
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    return Weapon.LibraryState;
                case ItemType.Costume:
                    return Costume.LibraryState;
                default:
                    return ItemLibraryState.NotFound;
            }
        }
        set
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    Weapon.LibraryState = value;
                    break;
                case ItemType.Costume:
                    Costume.LibraryState = value;
                    break;
            }
        }
    }
    #endregion

    /// <summary>
    /// FaceValue applies only to Ruby and Gold. Every other type reads 0 and ignores writes.
    /// </summary>
    public int FaceValue
    {
        get
        {
            switch (Type)
            {
                case ItemType.Ruby:
                    return Ruby.FaceValue;
                case ItemType.Gold:
                    return Gold.FaceValue;
                default:
                    return 0;
            }
        }
        set
        {
            switch (Type)
            {
                case ItemType.Ruby:
                    Ruby.FaceValue = value;
                    break;
                case ItemType.Gold:
                    Gold.FaceValue = value;
                    break;
            }
        }
    }

    /// <summary>
    /// IsBaseEnhance reads false for every type other than Weapon and Costume.
    /// </summary>
    public bool IsBaseEnhance
    {
        get
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    return Weapon.IsBaseEnhance;
                case ItemType.Costume:
                    return Costume.IsBaseEnhance;
                default:
                    return false;
            }
        }
        set
        {
            switch (Type)
            {
                case ItemType.Weapon:
                    Weapon.IsBaseEnhance = value;
                    break;
                case ItemType.Costume:
                    Costume.IsBaseEnhance = value;
                    break;
            }
        }
    }
    /// <summary>
    /// Login bonus reward states, held in LoginBonusState. The numeric values are set explicitly.
    /// </summary>
    public enum LoginBnsState
    {
        NotGet = 0,                                                             //報酬未取得でまだ次ではないもの
        NowGet = 1,                                                             //現在取得可能なもの
        NextGet = 2,                                                            //次に取得できるもの

        GetAfter = 3                                                            //取得済みのもの
    }
    /// <summary>
    /// Quest clear reward states, held in QuestRewardState.
    /// </summary>
    public enum QuestItemState
    {
        NotGet = 0,                                                             //報酬未取得
        GetAfter = 1                                                            //取得済み
    }
    #endregion パブリック関数

}


/// <summary>
/// ルビーアイテムデータ
/// </summary>
public class RubyItemData
{
    #region プロパティ

    public int Id { get; set; }                                                 //アイテムID

    public string Name { get; set; }                                            //アイテムの名前

    public string Detail { get; set; }                                          //アイテム説明

    public string IconId { get; set; }                                          //アイコンID

    public int FaceValue { get; set; }                                          //額面

    #endregion プロパティ
    //=====================================================================
    #region コンストラクタ
    public RubyItemData()
    {

    }
    /// <summary>
    /// Copies each field of target into a new instance, so later changes to this copy, such as a
    /// new FaceValue, do not reach target.
    /// </summary>
    public RubyItemData(RubyItemData target)
    {
        Id = target.Id;
        Name = target.Name;
        Detail = target.Detail;
        IconId = target.IconId;
        FaceValue = target.FaceValue;
    }
    #endregion コンストラクタ

}
/// <summary>
/// ゴールドアイテムデータ
/// </summary>
public class GoldItemData
{
    #region プロパティ

    public int Id { get; set; }                                                 //アイテムID

    public string Name { get; set; }                                            //アイテムの名前

    public string Detail { get; set; }                                          //アイテム説明

    public string IconId { get; set; }                                          //アイコンID

    public int FaceValue { get; set; }                                          //額面

    #endregion プロパティ

    #region コンストラクタ
    public GoldItemData()
    {

    }

    /// <summary>
    /// Copies each field of target into a new instance, in the same way as RubyItemData.
    /// </summary>
    public GoldItemData(GoldItemData target)
    {
        Id = target.Id;
        Name = target.Name;
        Detail = target.Detail;
        IconId = target.IconId;
        FaceValue = target.FaceValue;
    }
    #endregion コンストラクタ
}

/// <summary>
/// 進化データ
/// </summary>
public class EvoMaterialData
{
    #region プロパティ
    public ItemType Type { get; set; }

    public int Id { get; set; }                                                     //進化素材Id

    public string IconId { get; set; }                                              //アイコンId

    public string Name { get; set; }                                                //進化素材名

    public string Detail { get; set; }                                              //説明

    public EvoMatCategory Category { get; set; }                                    //属性

    public EvoMatSize Size { get; set; }                                            //サイズ

    public int CarryNum { get; set; }                                               //キャリー数

    public int UpConvNum { get; set; }                                              //上位変換用消費量

    public int OrderCount { get; set; }                                             //消費の順番用
    #endregion プロパティ
    #region コンストラクタ
    public EvoMaterialData()
    {

    }

    /// <summary>
    /// Copies every field of target into a new instance, including Category, Size and the carry,
    /// conversion and ordering counts.
    /// </summary>
    public EvoMaterialData(EvoMaterialData target)
    {
        Type = target.Type;
        Id = target.Id;
        IconId = target.IconId;
        Name = target.Name;
        Detail = target.Detail;
        Category = target.Category;
        Size = target.Size;
        CarryNum = target.CarryNum;
        UpConvNum = target.UpConvNum;
        OrderCount = target.OrderCount;
    }
    #endregion コンストラクタ
}
