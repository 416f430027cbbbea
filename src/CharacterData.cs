/*
 * Holds one character's profile read from server JSON, plus battle-time values such as side, slot
 * index and current attack, defense and HP. SetCharacterFormat copies the JSON fields, and the
 * Level, MaxLevel and attack, defense and HP bonus setters clamp values as they are stored. The
 * UpdateFix methods later overwrite the current stats by applying the stored percentage bonuses to
 * a base value that the caller passes in.
 */
using UnityEngine;

public class CharacterData
{
	private const int LevelDigitMax = 999;
	private const int   SummonSpeedMax = 9999;
	private const float BonusMax = 99.99f;

	//----[Extra]----

	//! 位置
	public int Index {
		get;
        set;
	}

	//! 所属陣営
	public BattleSide BattleSide {
		get;
		set;
	}

	//! 現在の攻撃力
	public int NowAttack {
		get;
        set;
	}

	//! 現在の防御力
	public int NowDefense {
		get;
        set;
	}

	//! 現在のHP
	public int NowHp {
		get;
        set;
	}
	//---------------

	//! モンスターID
	public int Id {
		get;
        set;
	}

	//! モンスター名
	public string Name {
		get;
        set;
	}

	//! モデル名
	public string ModelId {
		get;
        set;
	}

	//! 幸運
	public int Luck {
		get;
        set;
	}

	private int m_level;
	//! レベル
	public int Level {
		get{ return m_level; }
        set {
			// Only the upper bound is clamped: 1200 becomes 999, while negative values pass
			// through.
			if (value > LevelDigitMax) m_level = LevelDigitMax;
			else m_level = value;
		}
	}

	private int m_maxLevel;
	//! 最大レベル
	public int MaxLevel {
		get{ return m_maxLevel; }
        set {
			if (value > LevelDigitMax) m_maxLevel = LevelDigitMax;
			else m_maxLevel = value;
		}
	}

	//! アイコンテクスチャ名
	public string IconName {
		get;
        set;
	}

	//! 移動速度
	public float RunSpeed {
		get;
        set;
	}

	//! 移動速度ランク
	public string RunSpeedRank {
		get;
        set;
	}

	//! 視野
	public int Outlook {
		get;
        set;
	}

	//! 復活費用
	public int ReviveCost {
		get;
        set;
	}
	//! 復活時間
	public int ReviveInterval {
		get;
        set;
	}

	//! 召喚時間
	public int SummonInterval {
		get;
        set;
	}

	//! 開始座標
	public GridPosFormat StartPos {
		get;
		set;
	}

	//! 召喚可能数
	public int SummonMax {
		get;
        set;
	}

	//! 付属アイテム
	public int DropId {
		get;
        set;
	}

	//! 到達したまでの経験値
	public int PrevExp {
		get;
        set;
	}

	//! 到達した経験値
	public int NowExp {
		get;
        set;
	}

	//! 必要な経験値
	public int TargetExp {
		get;
        set;
	}

	//! 召喚速度
	public string SummonSpeedBonus {
		// The getter is private, so the string is read only through FixSummonSpeedBonus.
		private get;
        set;
	}

	public float FixSummonSpeedBonus() {
		// Converts the stored percentage s into 10000 / (100 - s) - 100. For s = 20 that gives 125
		// - 100 = 25, and for s = 10 about 11.111. An s of 100 divides by zero and yields
		// infinity, and a null or non-numeric string makes float.Parse throw.
		float bonus = 10000f / (100f - float.Parse(SummonSpeedBonus)) - 100f;
		if (bonus > BonusMax) {
			return bonus;
		}
		// Results above 99.99 skip this step and are returned unrounded. The rest are cut to two
		// decimals by formatting and parsing back, so 11.111 becomes 11.11.
		bonus = float.Parse (string.Format ("{0:f2}", bonus));
		return bonus;
	}

	//! 攻撃力の上昇率 %
	public string AtkBonus {
		get{ return m_atkBonus; }
        set {
			// float.Parse throws on null or non-numeric text. Anything above 99.99 is stored as
			// the text of BonusMax.
			if (float.Parse (value) > BonusMax) m_atkBonus = BonusMax.ToString ();
			else m_atkBonus = value;
		}
	}
	//! 防御力の上昇率 %
	public string DefBonus {
		get{ return m_defBonus; }
        set {
			if (float.Parse (value) > BonusMax) m_defBonus = BonusMax.ToString ();
			else m_defBonus = value;
		}
	}
	//! HPの上昇率 %
	public string HpBonus {
		get{ return m_hpBonus; }
		set {
			if (float.Parse (value) > BonusMax) m_hpBonus = BonusMax.ToString ();
			else m_hpBonus = value;
		}
	}
    //! コンストラクタ
	public CharacterData()
	{
	}

	private string m_atkBonus;
	private string m_defBonus;
	private string m_hpBonus;

	//! フォーマット取得
	public void SetCharacterFormat(JsonNode characterJson) {
		Id			 = (int)characterJson["Id"].Get<long>();
		Name		 = characterJson["name"].Get<string>();
		ModelId		 = characterJson["modelId"].Get<string>();		
		// The icon name is derived from the model ID by adding "_icn".
		IconName	 = ModelId + "_icn";		
		MaxLevel	 = (int)characterJson["maxLv"].Get<long>();
		Level		 = (int)characterJson["lv"].Get<long>();
		Luck		 = (int)characterJson["luck"].Get<long>();
		NowAttack	 = (int)characterJson["atk"].Get<long>();
		NowDefense	 = (int)characterJson["def"].Get<long>();
		NowHp		 = (int)characterJson["hp"].Get<long>();
		// The raw speed is scaled by 0.1, so 35 becomes 3.5.
		RunSpeed     = (int)characterJson["speed"].Get<long>() * 0.1f;		
		RunSpeedRank = characterJson["speedRank"].Get<string>();
		Outlook		 = (int)characterJson["fov"].Get<long>();
		// Any integer is accepted here, including ones that match no AIType entry.
		AiType 		 = (BaseParameter.AIType)(int)characterJson["ai"].Get<long>();
		ReviveCost	 = (int)characterJson["revivCost"].Get<long>();
		PrevExp		 = (int)characterJson["prevExp"].Get<long>();
		NowExp		 = (int)characterJson["nowExp"].Get<long>();
		TargetExp	 = (int)characterJson["targetExp"].Get<long>();
		AtkBonus     = characterJson["atkBonus"].Get<string>();		
		DefBonus	 = characterJson["defBonus"].Get<string>();		
		HpBonus		 = characterJson["hpBonus"].Get<string>();		
		SummonSpeedBonus = characterJson["summonBonus"].Get<string>();
	}

	//! 味方のAI
	public BaseParameter.AIType AiType {
		get;
		set;
	}

	//! 巡回ポイント
	public System.Collections.Generic.List<GridPosFormat> PatrolGrid {
		get;
		set;
	}

	//! AI に伴う追従するキャラID
	public int TrackingCharaId {
        get;
		set;
	}

	//  -------[LocalFor Extra ]-----------

	private int FixPrm(int prm, string prmBonus) {
		// A null or empty bonus returns 0, not the base value.
		if (string.IsNullOrEmpty (prmBonus)) {
			return 0;
		}
		var nr_prm = (float)prm;
		// The bonus text is a percentage. A base of 100 with bonus "15" gives 100 * 1.15, which
		// rounds to 115.
		var incr = float.Parse (prmBonus) * 0.01f + 1f;
		var fix_prm = Mathf.RoundToInt (nr_prm * incr);
		return fix_prm;
	}

	public void UpdateFixAttack(int weaponFixAttack) {
		NowAttack = FixPrm (weaponFixAttack, AtkBonus);
	}


	public void UpdateFixDefense(int costumeFixDefense) {
		NowDefense = FixPrm (costumeFixDefense, DefBonus);
	}

	public void UpdateFixHp(int costumeFixHp) {
		NowHp = FixPrm (costumeFixHp, HpBonus);
	}
}
