/*
 * Holds one weapon's stats, filled either from a JSON node by SetWeaponFormat or copied from
 * another instance. Setters for range, level, max level, attack interval and sale price cap values
 * at fixed display limits, and FixAttack caps the final attack. Static helpers map an attack type
 * to its hit count and to a simultaneous or chain category, then join localized text for both.
 * Special attack data drives colored size labels and icon names.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponData{
	/// <summary>
	/// System text keys for the category suffix appended after the count text; the Long pair is
	/// used by GetAttackTypeLong and the short pair by GetAttackType.
	/// </summary>
	const string AttackId					= "AttackTypeKind001";		//攻撃単体表示用ID
	const string ChainId					= "AttackTypeKind002";		//攻撃連鎖表示用ID
	const string AttackIdLong				= "AttackTypeKind101";		//攻撃単体表示用ID
	const string ChainIdLong				= "AttackTypeKind102";		//攻撃連鎖表示用ID
	/// <summary>
	/// Formats a hit count as a three-digit text key, so 3 becomes AttackTypeNumber003.
	/// </summary>
	const string NumberPattern				= "AttackTypeNumber{0:000}";//表示数字用ベース

	const int LevelDigitMax					= 999;//レベル表示桁数(※既存のまま。)
	
	/// <summary>
	/// These caps apply only from above, attack in FixAttack and the others in their setters;
	/// negative values pass through unchanged.
	/// </summary>
	const int AttackMax						= 99999;	//武器攻撃力最大値
	const int SpanFrameMax					= 9999;		//攻撃間隔Frame表示値
	const int RangeMax						= 99;		//攻撃範囲表示値
	const int SalePriceMax					= 999999;	//売却値表示値	
	public int Id{ get; set; }	//ID
	public int OriginId{ get; set; }	//オリジナル武器ID
	public int UnitId{ get; set; }	//ユニットID
	
	public string Name{ get; set; }	//武器名
		
	public string ModelId{ get; set; }	//プレハブ名
	public int Rarity{ get; set; }	//希少度
	
	int m_range;
	/// <summary>
	/// Values above RangeMax are stored as RangeMax, so 120 is kept as 99.
	/// </summary>
	public int Range{	//攻撃範囲
		get{
			return m_range;
		}
		set{
			if(value >RangeMax){
				m_range = RangeMax;
			}else{
				m_range = value;
			}
		}
	}
	public WeaponParameter.RangeType RangeType{ get; set; }
	public WeaponParameter.AttackType AttackType{ get; set; }	//攻撃方法
	public WeaponType WeaponType{ get; set; }	//武器の属性
	
	public GrowthFormulaType GrowType{ get; set; }	//武器成長率用ID
	
	public int AddExp{ get; set; }	//強化ポイント
	
	public string AtkEnhanceBonus{ get; set; }	//○倍で倒せた際の強化ポイントボーナス
		
	public string IconId{ get; set; }	//アイコン画像名
	
	public string AtkEffectId{ get; set; }	//攻撃エフェクト名
	public string[] AtkEffects{ get; set; }	//攻撃エフェクト名

	public string SelfEffectId{ get; set; }	//必殺時自キャラエフェクト名
	
	public string[] AtkSounds{ get; set; }	//攻撃時効果音
	public string SelfSoundId{ get; set; }	//必殺時効果音
	
	int m_level;
	public int Level{	//レベル
		get{
			return m_level;
		}
		set{
			if(value > LevelDigitMax){
				m_level = LevelDigitMax;
			}else{
				m_level = value;
			}
		}
	}
	int m_maxLevel;
	public int MaxLevel{	//レベル
		get{
			return m_maxLevel;
		}
		set{
			if(value > LevelDigitMax){
				m_maxLevel = LevelDigitMax;
			}else{
				m_maxLevel = value;
			}
		}
	}
	public int PrevExp{ get; set; }	//前レベルに必要な経験値
	public int NowExp{ get; set; }	//総経験値
	public int TargetExp{ get; set; }	//所持経験値(所持経験値もしくは、次Lv経験値)
	/// <summary>
	/// Not stored: every read looks the rank up in WeaponMaster with Id as a string, so it follows
	/// Id and needs no copying.
	/// </summary>
	public int EvoRank{
		get{
			return WeaponMaster.GetWeaponEvoRank(Id.ToString());
		}
	}
	public int StepUpExp{ get; set; }	//レベルアップ残り必要経験値
	
	public int Luck{ get; set; }	//幸運
	public int MaxLuck{ get; set; }	//上限(自キャラの場合、幸運所持値)
	
	public int BaseAttack{ get; set; }	//基礎攻撃力
	public int NowAttack{ get; set; }	//現攻撃力
	public int MaxAttack{ get; set; }	//最大攻撃力
	
	int m_attackSpanFrame;
	public int AttackSpanFrame{	//攻撃間隔
		get{
			return m_attackSpanFrame;
		}
		set{
			if(value >SpanFrameMax){
				m_attackSpanFrame = SpanFrameMax;
			}else{
				m_attackSpanFrame = value;
			}
		}
	}
	
	public SpAtkData SpAtk{ get; set; }	//特殊攻撃
	
	public bool IsBaseEnhance{ get; set; }	//ゲージ強化可能フラグ
	public int EvolutionId{ get; set; }	//進化ID
	
	/// <summary>
	/// Not filled by SetWeaponFormat; the copy constructor gives the copy its own dictionary when
	/// the source has one.
	/// </summary>
	public Dictionary<string, int> EvoCondition { get; set; }
	int m_salePrice;
	public int SalePrice{	//売却値
		get{
			return m_salePrice;
		}
		set{
			if(value > SalePriceMax){
				m_salePrice = SalePriceMax;
			}else{
				m_salePrice = value;
			}
		}
	}
	public int LibraryId{ get; set; }
	public ItemLibraryState LibraryState{ get; set; }
		
	public WeaponData(){
	}
		
	/// <summary>
	/// Copies through the setters, so the caps apply again. AtkEffects, AtkSounds and
	/// SpAtk.TargetSizeList are assigned by reference and stay shared with the source, while SpAtk
	/// and EvoCondition become new objects. The source must have a non-null SpAtk.
	/// </summary>
	public WeaponData(WeaponData target){
		Id = target.Id;
		OriginId = target.OriginId;
		UnitId = target.UnitId;

		Name = target.Name;
		ModelId = target.ModelId;
		Rarity = target.Rarity;
		Range = target.Range;
		RangeType = target.RangeType;
		AttackType = target.AttackType;
		WeaponType = target.WeaponType;
		GrowType = target.GrowType;
		AddExp = target.AddExp;
		AtkEnhanceBonus = target.AtkEnhanceBonus;
		IconId = target.IconId;
		AtkEffectId = target.AtkEffectId;
		AtkEffects = target.AtkEffects;
		SelfEffectId = target.SelfEffectId;
		AtkSounds = target.AtkSounds;
		SelfSoundId = target.SelfSoundId;
		Level = target.Level;
		MaxLevel = target.MaxLevel;
		PrevExp = target.PrevExp;
		NowExp = target.NowExp;
		TargetExp = target.TargetExp;
		StepUpExp = target.StepUpExp;
		Luck = target.Luck;
		MaxLuck = target.MaxLuck;
		NowAttack = target.NowAttack;
		BaseAttack = target.BaseAttack;
		MaxAttack = target.MaxAttack;
		AttackSpanFrame = target.AttackSpanFrame;
		SpAtk = new SpAtkData();
		SpAtk.Id = target.SpAtk.Id;
		SpAtk.Type = target.SpAtk.Type;
		SpAtk.TargetSizeList = target.SpAtk.TargetSizeList;
		IsBaseEnhance = target.IsBaseEnhance;
		EvolutionId = target.EvolutionId;
		if (target.EvoCondition != null) {
			EvoCondition = new Dictionary<string, int>(target.EvoCondition);
		}
		SalePrice = target.SalePrice;
		LibraryId = target.LibraryId;
		LibraryState = target.LibraryState;
	}
	
	/// <summary>
	/// Reads every field from a fixed key, narrowing each long to int. WeaponType and IconId are
	/// derived from modelId, so a model id m yields the icon name m_icn. Fields without a key here,
	/// such as OriginId, SalePrice, MaxAttack, PrevExp and EvoCondition, keep their previous
	/// values.
	/// </summary>
	public void SetWeaponFormat(JsonNode weaponJson){
		Id = (int)weaponJson["Id"].Get<long>();
		Name = weaponJson["name"].Get<string>();
		Level = (int)weaponJson["lv"].Get<long>();
		MaxLevel = (int)weaponJson["maxLv"].Get<long>();
		Rarity = (int)weaponJson["rarity"].Get<long>();
		ModelId = weaponJson["modelId"].Get<string>();
		WeaponType = MultiBattleSharedLogic.GetWeaponType(ModelId);
		IconId = ModelId + "_icn";
		Luck = (int)weaponJson["luck"].Get<long>();
		MaxLuck = (int)weaponJson["maxLuck"].Get<long>();
		NowAttack = (int)weaponJson["atk"].Get<long>();
		BaseAttack = (int)weaponJson["baseAtk"].Get<long>();
		Range = (int)weaponJson["atkRange"].Get<long>();
		RangeType = (WeaponParameter.RangeType)(int)weaponJson["atkRangeType"].Get<long>();
		AttackType	= (WeaponParameter.AttackType)(int)weaponJson["atkType"].Get<long>();
		AttackSpanFrame	= (int)weaponJson["atkInterval"].Get<long>();
		UnitId = (int)weaponJson["unitId"].Get<long>();
		NowExp = (int)weaponJson["nowExp"].Get<long>();
		TargetExp = (int)weaponJson["targetExp"].Get<long>();
		AtkEnhanceBonus = weaponJson["atkEnhanceBonus"].Get<string>();
		EvolutionId = (int)weaponJson["evolutionId"].Get<long>();
		SpAtk = new SpAtkData();
		SpAtk.Id = (int)weaponJson["spAtk"]["Id"].Get<long>();
		SpAtk.Type = (SpAtkData.SpAtkType)(int)weaponJson["spAtk"]["type"].Get<long>();
		// An empty targetSize array leaves TargetSizeList null, which GetSpAtkText and
		// EnumSpecialIcons both check for.
		int targetSizeArrayLength = weaponJson["spAtk"]["targetSize"].Count;
		if(targetSizeArrayLength > 0) {
			SpAtk.TargetSizeList = new List<UnitData.SIZE>();
			for(int count = 0;count < targetSizeArrayLength;count++) {
				SpAtk.TargetSizeList.Add((UnitData.SIZE)(int)weaponJson["spAtk"]["targetSize"][count].Get<long>());
			}
		}
		// Any nonzero value counts as true.
		IsBaseEnhance = (weaponJson["isBaseEnhance"].Get<long>() == 0) ? false : true;
	}	
	
	//攻撃力計算
	public int FixAttack(){
		// Adds the enhancement bonus for BaseAttack and Luck to NowAttack, rounds, and caps at
		// AttackMax. Mathf.RoundToInt rounds halves to even, so NowAttack 1000 with a bonus of
		// 12.5 gives 1012, and any sum above 99999 returns 99999.
		float bornus = EnhancementMaster.GetEnhanceGradeBonusParam(BaseAttack, Luck);
		int dmg = Mathf.RoundToInt(NowAttack + bornus);
		if(dmg > AttackMax){
			dmg = AttackMax;
		}
		
		return dmg;
	}
	
	//攻撃方法表示用テキスト取得関数
	static string GetAttackNunText(WeaponParameter.AttackType a_attackType){
		// GetAttackNum returns only 0 to 9, so every nonzero count selects its numbered text key,
		// and 0, as for Unknown, yields an empty string.
		switch(GetAttackNum(a_attackType)){
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
			case 8:
			case 9:
				return Toolbox.Get<GarbezaSystemText>().GetText(string.Format(NumberPattern, GetAttackNum(a_attackType)));
			default:
				return string.Empty;
		}
	}
	
	
	//攻撃方法表示用テキストLong取得関数
	static public string GetAttackTypeLong(WeaponParameter.AttackType a_attackType){
		// Joins the count text with the long category suffix, so TwoChain gives the
		// AttackTypeNumber002 text followed by the AttackTypeKind102 text. A type in neither
		// category gets no suffix.
		string a_attackText = GetAttackNunText(a_attackType);
		switch(GetChainType(a_attackType)){
			case WeaponParameter.AttackType.Simultaneous:
				a_attackText += Toolbox.Get<GarbezaSystemText>().GetText(AttackIdLong);
				break;
			case WeaponParameter.AttackType.Chain:
				a_attackText += Toolbox.Get<GarbezaSystemText>().GetText(ChainIdLong);
				break;
		}
		return a_attackText;
	}

	//攻撃方法表示用テキストLong取得関数
	public string GetAttackTypeLong(){
		return GetAttackTypeLong(AttackType);
	}
	
	//攻撃方法表示用テキスト取得関数
	static public string GetAttackType(WeaponParameter.AttackType a_attackType){
		// Same composition as GetAttackTypeLong but with the short keys, so Double gives the
		// AttackTypeNumber002 text plus the AttackTypeKind001 text.
		string a_attackText = GetAttackNunText(a_attackType);
		switch(GetChainType(a_attackType)){
			case WeaponParameter.AttackType.Simultaneous:
				a_attackText += Toolbox.Get<GarbezaSystemText>().GetText(AttackId);
				break;
			case WeaponParameter.AttackType.Chain:
				a_attackText += Toolbox.Get<GarbezaSystemText>().GetText(ChainId);
				break;
		}
		return a_attackText;
	}
	
	//攻撃方法表示用テキスト取得関数
	public string GetAttackType(){
		return GetAttackType(AttackType);
	}
	
	/// <summary>
	/// Returns a category rather than a count. Simultaneous shares value 1 with Single and Chain
	/// shares 4 with ThreeChain, so callers compare the result against the category names. Values
	/// in neither list, Unknown included, return Unknown.
	/// </summary>
	public static WeaponParameter.AttackType GetChainType(WeaponParameter.AttackType a_attackType){
		switch(a_attackType){
			case WeaponParameter.AttackType.Single:
			case WeaponParameter.AttackType.Triple:
			case WeaponParameter.AttackType.FiveTimes:
			case WeaponParameter.AttackType.Double:
			case WeaponParameter.AttackType.Quadruple:
			case WeaponParameter.AttackType.SixTimes:
			case WeaponParameter.AttackType.SevenTimes:
			case WeaponParameter.AttackType.EightTimes:
			case WeaponParameter.AttackType.NineTimes:
					return WeaponParameter.AttackType.Simultaneous;
					
			case WeaponParameter.AttackType.ThreeChain:
			case WeaponParameter.AttackType.FiveChain:
			case WeaponParameter.AttackType.SevenChain:
			case WeaponParameter.AttackType.TwoChain:
			case WeaponParameter.AttackType.FourChain:
			case WeaponParameter.AttackType.SixChain:
			case WeaponParameter.AttackType.EightChain:
			case WeaponParameter.AttackType.NineChain:
					return WeaponParameter.AttackType.Chain;
			default:
				break;
		}
		
		return WeaponParameter.AttackType.Unknown;
	}
	
	//攻撃回数取得
	public static int GetAttackNum(WeaponParameter.AttackType a_attackType){
		// The repeated type and the chain type with the same count map to one number, and Single
		// also covers Simultaneous because they share a value. Unknown and unlisted values return
		// 0.
		switch(a_attackType){
			case WeaponParameter.AttackType.Single:
				return 1;
			
			case WeaponParameter.AttackType.Double:
			case WeaponParameter.AttackType.TwoChain:
				return 2;
				
			case WeaponParameter.AttackType.Triple:
			case WeaponParameter.AttackType.ThreeChain:
				return 3;
				
			case WeaponParameter.AttackType.Quadruple:
			case WeaponParameter.AttackType.FourChain:
				return 4;
				
			case WeaponParameter.AttackType.FiveTimes:
			case WeaponParameter.AttackType.FiveChain:
				return 5;
			
			case WeaponParameter.AttackType.SixTimes:
			case WeaponParameter.AttackType.SixChain:
				return 6;
			
			case WeaponParameter.AttackType.SevenChain:
			case WeaponParameter.AttackType.SevenTimes:
				return 7;
			
			case WeaponParameter.AttackType.EightTimes:
			case WeaponParameter.AttackType.EightChain:
				return 8;
			
			case WeaponParameter.AttackType.NineTimes:
			case WeaponParameter.AttackType.NineChain:
				return 9;
		}
		
		return 0;
	}
	
	//特殊攻撃テキスト取得
	public string GetSpAtkText(){
		// Builds text only for a TYPE0 special attack with a nonzero Id and a size list. Each size
		// becomes a colored label closed by [-], with one space between labels and none after the
		// last. For SMALL then LAEGE, the result is the SMALL label in [00ffff], a space, then the
		// LAEGE label in [ff0000]. Unlisted sizes get [000000].
		string text = string.Empty;
		if(SpAtk.Id != 0 && SpAtk.Type == SpAtkData.SpAtkType.TYPE0 && SpAtk.TargetSizeList != null){
			int size = SpAtk.TargetSizeList.Count;
			for(int i = 0;i < size;i++){
				UnitData.SIZE sizeType = SpAtk.TargetSizeList[i];
				string space = string.Empty;
				if(size > 1 && i != size -1){
					space = " ";
				}
				string colorCode = string.Empty;
				switch(sizeType){
					case UnitData.SIZE.SMALL:
						colorCode = "[00ffff]";
						break;
					case UnitData.SIZE.MIDDLE:
						colorCode = "[ffff00]";
						break;
					case UnitData.SIZE.LAEGE:
						colorCode = "[ff0000]";
						break;
					default:
						colorCode = "[000000]";
						break;
				}
				string fullText = string.Format("{0}{1}[-]{2}",colorCode,UnitData.GetSizeString(sizeType),space);	//武器ステータスUI用に空白を空けている
				text += fullText;
			}
		}
		
		return text;
	}
	
	/// <summary>
	/// スペシャルアイコン名を列挙する
	/// </summary>
	public IEnumerable<string> EnumSpecialIcons() {
		// Runs lazily, only when enumerated, and does not check SpAtk.Id. It yields names only for
		// TYPE0, skips sizes without an icon, and yields nothing when SpAtk or its size list is
		// null.
		if(SpAtk == null) {
			yield break;
		}

		switch(SpAtk.Type) {
		case SpAtkData.SpAtkType.TYPE0:
			if (SpAtk.TargetSizeList == null) {
				yield break;
			}

			foreach (UnitData.SIZE size in SpAtk.TargetSizeList) {
				string name = GetSpecialIconNameUnitSize(size);
				if (name != null) {
					yield return name;
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// 敵サイズ一致時に切り替わるスペシャルアイコン名を取得する
	/// </summary>
	/// <param name="a_size">サイズ</param>
	/// <returns>アイコン名</returns>
	string GetSpecialIconNameUnitSize(UnitData.SIZE a_size){
		// Returns null for any size other than SMALL, MIDDLE and LAEGE, which EnumSpecialIcons
		// filters out.
		switch(a_size){
			case UnitData.SIZE.SMALL:
				return "unit_s_common";
			case UnitData.SIZE.MIDDLE:
				return "unit_m_common";
			case UnitData.SIZE.LAEGE:
				return "unit_l_common";
		}			
		return null;
	}
}
