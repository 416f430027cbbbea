/*
 * Holds one costume's stats and metadata, filled either from a server JSON node by
 * SetCostumeFormat or by copying another instance through the copy constructor. The Level,
 * MaxLevel and SalePrice setters clamp values above their caps. FixDefense and FixHp add an
 * enhancement bonus from EnhancementMaster to the current value and cap the sum.
 */
using System.Collections.Generic;
using UnityEngine;

public class CostumeData
{
	// 数値桁制限
	private const int LevelDigitMax = 999;
	private const int DefenseMax    = 99999;
	private const int HpMax         = 99999;
	private const int SalePriceMax  = 999999;
	
	private int m_level    = 0;
	private int m_maxLevel = 0;
	private int m_salePrice= 0;

	public CostumeData()
	{
	}

	/// <summary>
	/// Copies every property. Ability is rebuilt field by field as a new AbilityData, so
	/// target.Ability must not be null. EvoCondition gets its own dictionary, or stays null when
	/// the source has none. Level, MaxLevel and SalePrice pass through the clamping setters again.
	/// </summary>
	public CostumeData(CostumeData target)
	{
		//Common
		this.Id = target.Id;
		this.OriginId = target.OriginId;
		this.ModelId = target.ModelId;
		this.Name = target.Name;
		this.Rarity = target.Rarity;
		this.IconId = target.IconId;
		this.GrowType = target.GrowType;
		this.AddExp = target.AddExp;
		this.Level = target.Level;
		this.MaxLevel = target.MaxLevel;
		this.PrevExp = target.PrevExp;
		this.NowExp = target.NowExp;
		this.TargetExp = target.TargetExp;
		
		this.Luck = target.Luck;
		this.MaxLuck = target.MaxLuck;
		
		this.BaseDefense = target.BaseDefense;
		this.NowDefense = target.NowDefense;
		this.MaxDefense = target.MaxDefense;
		
		this.BaseHp = target.BaseHp;
		this.NowHp = target.NowHp;
		this.MaxHp = target.MaxHp;

		this.DefEnhanceBonus = target.DefEnhanceBonus;
		this.HpEnhanceBonus = target.HpEnhanceBonus;
		
		this.Ability = new AbilityData();
		this.Ability.Id = target.Ability.Id;
		this.Ability.Name = target.Ability.Name;
		this.Ability.IconName = target.Ability.IconName;
		this.Ability.Target = target.Ability.Target;
		this.Ability.Side = target.Ability.Side;
		this.Ability.Range = target.Ability.Range;
		this.Ability.Trigger = target.Ability.Trigger;
		this.Ability.Power = target.Ability.Power;
		this.Ability.Detail = target.Ability.Detail;
		this.Ability.EffectParameter = target.Ability.EffectParameter;

		this.IsBaseEnhance = target.IsBaseEnhance;
		this.EvolutionId = target.EvolutionId;

		if (target.EvoCondition != null)
		{
			this.EvoCondition = new Dictionary<string, int>(target.EvoCondition);
		}
		
		
		this.SalePrice = target.SalePrice;
		
		this.LibraryId = target.LibraryId;
		this.LibraryState = target.LibraryState;
	}

	/// <summary>
	/// Reads a costume JSON node into the properties. OriginId, GrowType, AddExp, PrevExp, the max
	/// defense and HP, EvoCondition, SalePrice and the library fields are not touched, so they keep
	/// their earlier values; Ability gets only its id, name, detail and icon name.
	/// </summary>
	public void SetCostumeFormat(JsonNode costumeJson)
	{
		Id			= (int)costumeJson["Id"].Get<long>();
		Name		= costumeJson["name"].Get<string>();
		Level		= (int)costumeJson["lv"].Get<long>();
		MaxLevel	= (int)costumeJson["maxLv"].Get<long>();
		Rarity		= (int)costumeJson["rarity"].Get<long>();
		ModelId = costumeJson["modelId"].Get<string>();
		// IconId is derived from ModelId, so ModelId must be assigned first.
		IconId      = ModelId + "_icn";
		Luck = (int)costumeJson["luck"].Get<long>();
		MaxLuck = (int)costumeJson["maxLuck"].Get<long>();
		
		BaseDefense = (int)costumeJson["baseDef"].Get<long>();
		NowDefense = (int)costumeJson["def"].Get<long>();
		BaseHp = (int)costumeJson["baseHp"].Get<long>();
		NowHp = (int)costumeJson["hp"].Get<long>();
		NowExp = (int)costumeJson["nowExp"].Get<long>();
		TargetExp = (int)costumeJson["targetExp"].Get<long>();
		DefEnhanceBonus = costumeJson["defEnhanceBonus"].Get<string>();
		HpEnhanceBonus = costumeJson["hpEnhanceBonus"].Get<string>();

		EvolutionId = (int)costumeJson["evolutionId"].Get<long>();

		Ability = new AbilityData();
		Ability.Id = (int)costumeJson["ability"]["Id"].Get<long>();
		Ability.Name = costumeJson["ability"]["name"].Get<string>();
		Ability.Detail = costumeJson["ability"]["detail"].Get<string>();
		Ability.IconName = costumeJson["ability"]["iconName"].Get<string>();
		
		// Any nonzero number counts as true.
		IsBaseEnhance = costumeJson["isBaseEnhance"].Get<long>() != 0;
	}

	public int Id { get; set; }
	public int OriginId { get; set; }
	public string ModelId { get; set; }
	public string Name { get; set; }
	public int Rarity { get; set; }
	public string IconId { get; set; }
	public GrowthFormulaType GrowType { get; set; }
	public int AddExp { get; set; }
	public int Level
	{
		get {return m_level;}
		set
		{
			// Values above LevelDigitMax are stored as LevelDigitMax, e.g. 1200 becomes 999;
			// negative values are kept as given.
			if (value > LevelDigitMax)
			{
				m_level = LevelDigitMax;
			}
			else
			{
				m_level = value;
			}
		}
	}
	public int MaxLevel
	{
		get{return m_maxLevel;}
		set
		{
			if (value > LevelDigitMax)
			{
				m_maxLevel = LevelDigitMax;
			}
			else
			{
				m_maxLevel = value;
			}
		}
	}
	public int PrevExp { get; set; }
	public int NowExp { get; set; }
	public int TargetExp { get; set; }
	/// <summary>
	/// Looks up the master data by the Id string on every read; nothing is cached.
	/// </summary>
	public int EvoRank { get{ return CostumeMaster.GetCostumeEvoRank(Id.ToString());  } }

	public int Luck { get; set; }
	public int MaxLuck { get; set; }
	
	public int BaseDefense { get; set; }
	public int NowDefense { get; set; }
	public int MaxDefense { get; set; }
	
	public int BaseHp { get; set; }
	public int NowHp { get; set; }
	public int MaxHp { get; set; }

	public string DefEnhanceBonus { get; set; }
	public string HpEnhanceBonus { get; set; }
	
	public AbilityData Ability { get; set; }
	public bool IsBaseEnhance { get; set; }

	public int EvolutionId { get; set; }

	public Dictionary<string, int> EvoCondition { get; set; }
	
	public int SalePrice
	{
		get {return m_salePrice;}
		set
		{
			// Caps at SalePriceMax, e.g. 1500000 is stored as 999999; there is no lower bound.
			if (value > SalePriceMax)
			{
				m_salePrice = SalePriceMax;
			}
			else
			{
				m_salePrice = value;
			}
		}
	}
	
	public int LibraryId { get; set; }
	public ItemLibraryState LibraryState { get; set; }
	
	/// <summary>
	/// Adds the enhancement bonus for BaseDefense and Luck to NowDefense, rounds with
	/// Mathf.RoundToInt and caps the result at DefenseMax. For example, NowDefense 100 with a bonus
	/// of 2.5 gives 102.5, which rounds to the even 102. No lower bound is applied.
	/// </summary>
	public int FixDefense()
	{
		float bonus = EnhancementMaster.GetEnhanceGradeBonusParam(BaseDefense, Luck);
		int defense = Mathf.RoundToInt(NowDefense + bonus);
		if (defense > DefenseMax)
		{
			defense = DefenseMax;
		}
		return defense;
	}
	
	/// <summary>
	/// Works like FixDefense for HP: NowHp plus the bonus for BaseHp and Luck, rounded and capped
	/// at HpMax.
	/// </summary>
	public int FixHp()
	{
		float bonus = EnhancementMaster.GetEnhanceGradeBonusParam(BaseHp, Luck);
		int hp = Mathf.RoundToInt(NowHp + bonus);
		if (hp > HpMax)
		{
			hp = HpMax;
		}
		return hp;
	}
}
