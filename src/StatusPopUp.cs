/*
 * Binds UI components from a status panel's hierarchy into weapon and unit display holders, and
 * declares plain holders for character, common, skill and item displays. SetPrmInit walks each
 * direct child of a parent and derives a key by removing "All" from the child's name. It binds a
 * few fixed cases itself and hands every other child to the CaseState delegate. StatusState and
 * EquipState match that delegate's signature and read the key left in m_prmName by the loop, so
 * they match the current child only when run as CaseState during that loop. StatusState binds the
 * full field list, and EquipState binds only the values an equip view rewrites.
 */
using System;
using UnityEngine;

/// <summary>
/// ステータス表示用クラス
/// </summary>
public class WeaponStatusDisplayData
{
	/// <summary>レベル</summary>
	public GarbezaUIText Level = null;
	/// <summary>武器の名前</summary>
	public GarbezaUIText Name = null;
	/// <summary>経験値</summary>
	public GarbezaUIText Exp = null;
	/// <summary>レア度アイコン</summary>
	public ItemRarityUI ItemRarity = null;
	/// <summary>攻撃力</summary>
	public GarbezaUIText Attack = null;
	/// <summary>攻撃速度</summary>
	public GarbezaUIText AttackSpeed = null;
	/// <summary>攻撃タイプ</summary>
	public GarbezaUIText AttackType = null;
	/// <summary>グレード</summary>
	public GarbezaUIText Grade = null;
	/// <summary>攻撃範囲</summary>
	public GarbezaUIText Range = null;
	/// <summary>グレードMAX</summary>
	public UISprite GradeMax = null;
	/// <summary>EXPゲージ</summary>
	public UISprite ExpGage = null;
	/// <summary>バースト名</summary>
	public GarbezaUIText SpAtkLb = null;
	/// <summary>バーストゲージ</summary>
	public UISprite[] SpAtk = null;
	/// <summary>武器のアイコン</summary>
	public UITexture WeaponIcon = null;

	/// <summary>
	/// Holds the key for the child being processed. SetPrmInit writes it before each switch, and
	/// StatusState and EquipState read it through CaseState; after the loop it keeps the last key.
	/// </summary>
	private string m_prmName = string.Empty;
	/// <summary>
	/// 追加でセットしたい物有る場合
	/// </summary>
	public Action<Transform> CaseState
	{
		// Called with each child whose key matches no case in SetPrmInit; while it is null those
		// children are skipped. Assigning StatusState or EquipState here chooses which set of
		// fields the panel binds.
		get;
		set;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="Parent">親Object</param>
	public void SetPrmInit(Transform Parent)
	{
		// Any failed lookup below returns from the whole method instead of moving on, so children
		// after that point stay unbound and their fields keep their earlier values.
		foreach (Transform child in Parent) {
			UISprite innerSprite = null;

			// Children with no children of their own are skipped, which also keeps GetChild(0)
			// below in range.
			if (0 == child.transform.childCount) {
				continue;
			}

			Transform inner = child.transform.GetChild(0);

			// The parent of inner is child itself, so this is child's name; e.g. "WeaponNameAll"
			// becomes "WeaponName" and "AttackAll" becomes "Attack". Replace removes every
			// occurrence of "All", not only a suffix.
			string parentName = inner.parent.name;
			m_prmName = parentName.Replace("All", string.Empty);

			switch (m_prmName) {
			case "WeaponName":
				//武器の名前
				if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(child.gameObject, m_prmName, out Name)) {
					return;
				}
				break;
			case "SPAttack":
			case "Special":
				// The array is allocated only for the first matching child: "Special" gets one
				// slot per child and "SPAttack" one fewer. A later matching child reuses the array
				// and overwrites it from index 0.
				if (SpAtk == null) {
					if (m_prmName == "Special") {
						SpAtk = new UISprite[child.childCount];
					} else {
						SpAtk = new UISprite[child.childCount - 1];
					}
				}
				int prm_index = 0;
				for (int ii = 0; ii < child.childCount; ii++) {
					Transform tra = child.GetChild(ii);
					// Children whose names have no underscore are skipped. For example, an
					// "SPAttackAll" node holding children "SPAttackLabel", "A_1" and "A_2" gets a
					// two-slot array filled with the sprites of "A_1" and "A_2".
					string[] parts = tra.name.Split('_');
					if (1 == parts.Length) {
						continue;
					}
					if (!Utility.ComponentNullCheck<UISprite>(tra.gameObject, out innerSprite)) {
						return;
					}
					SpAtk[prm_index] = innerSprite;
					// Each gauge sprite starts hidden here, and nothing in this class shows it
					// again.
					SpAtk[prm_index].gameObject.SetActive(false);
					prm_index++;
				}
				if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(child.gameObject, "SPAttackLabel", out SpAtkLb)) {
					return;
				}
				break;
			case "ItemRarityUI":
				//レアユニット表示
				ItemRarity = Utility.SetComponent<ItemRarityUI>(child.gameObject);
				break;
			case "Type":
				//武器種類
				if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(child.gameObject, "Detail", out AttackType)) {
					return;
				}
				break;
			default:
				// Unmatched children go to the callback even when it has no case for their key;
				// the switches in StatusState and EquipState simply ignore unknown keys.
				if (null != CaseState) {
					CaseState(child);
				}
				break;
			}
		}
	}

	/// <summary>
	/// 各種ステータス
	/// </summary>
	/// <param name="child">レベル、攻撃力など</param>
	public void StatusState(Transform child)
	{
		GarbezaUIText num = null;
		// Every status row must hold a "Num" text; without it the method returns and no field
		// changes for that row.
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(child.gameObject, "Num", out num)) {
			return;
		}
		switch (m_prmName) {
		case "Attack":
			//攻撃力
			Attack = num;
			break;
		case "AttackSpeed":
			// 攻撃スピード
			AttackSpeed = num;
			break;
		case "Range":
			//攻撃範囲
			Range = num;
			break;
		case "AttackType":
			//攻撃タイプ
			AttackType = num;
			break;
		case "Level":
			// レベル
			Level = num;
			break;
		// Grade is assigned before the MAX lookup, so it stays bound even when that lookup fails
		// and returns.
		case "Grade":
			//グレード
			Grade = num;
			if (!Utility.FindChildAndComponentNullCheck<UISprite>(child.gameObject, "MAX", out GradeMax)) {
				return;
			}
			break;
		// Exp is assigned before the EXPBar lookup, so it stays bound even if the gauge sprite is
		// not found.
		case "EXP":
			//経験値
			Exp = num;
			if (!Utility.FindChildAndComponentNullCheck<UISprite>(child.gameObject, "EXPBar", out ExpGage)) {
				return;
			}
			break;
		}
	}

	/// <summary>
	/// 装備時の書き換わる各種パラメータ
	/// </summary>
	/// <param name="child">攻撃力、攻撃速度、射程、グレードのみ</param>
	public void EquipState(Transform child)
	{
		GarbezaUIText num = null;
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(child.gameObject, "Num", out num)) {
			return;
		}
		// Unlike StatusState, this switch ignores the Level, EXP and AttackType keys, so in an
		// equip view those fields keep whatever they held before.
		switch (m_prmName) {
		case "Attack":
			//攻撃力
			Attack = num;
			break;
		case "AttackSpeed":
			// 攻撃スピード
			AttackSpeed = num;
			break;
		case "Range":
			//攻撃範囲
			Range = num;
			break;
		case "Grade":
			//グレード
			Grade = num;
			if (!Utility.FindChildAndComponentNullCheck<UISprite>(child.gameObject, "MAX", out GradeMax)) {
				return;
			}
			break;
		}
	}
}

/// <summary>
/// ステータス表示用クラス
/// </summary>
public class UnitStatusDisplayData
{
	/// <summary>ユニット名</summary>
	public GarbezaUIText Name = null;
	/// <summary>体力</summary>
	public GarbezaUIText Hp = null;
	/// <summary>攻撃力</summary>
	public GarbezaUIText Attack = null;
	/// <summary>攻撃タイプ</summary>
	public GarbezaUIText AttackType = null;
	/// <summary>移動速度</summary>
	public GarbezaUIText MoveSpeed = null;
	/// <summary>防御力</summary>
	public GarbezaUIText Defense = null;
	/// <summary>コスト</summary>
	public GarbezaUIText Cost = null;
	/// <summary>ユニットのアイコン</summary>
	public UITexture UnitIcon = null;

	/// <summary>
	/// Plays the same role as in the weapon class: it is the current child's key, set by SetPrmInit
	/// and read by StatusState and EquipState.
	/// </summary>
	private string m_prmName = string.Empty;
	/// <summary>
	/// 追加でセットしたい物有る場合
	/// </summary>
	public Action<Transform> CaseState
	{
		get;
		set;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="Parent">親Object</param>
	public void SetPrmInit(Transform Parent)
	{
		foreach (Transform child in Parent) {
			if (0 == child.transform.childCount) {
				continue;
			}

			Transform inner = child.transform.GetChild(0);

			string parentName = inner.parent.name;
			// For example, "UnitHPAll" becomes "UnitHP", which StatusState maps to Hp.
			m_prmName = parentName.Replace("All", string.Empty);

			switch (m_prmName) {
			// Both keys read the text from a descendant named "UnitName", so a "NameAll" node must
			// still contain a child with that name.
			case "Name":
			case "UnitName":
				//ユニット名
				if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(child.gameObject, "UnitName", out Name)) {
					return;
				}
				break;
			// Title rows are neither bound nor passed to CaseState.
			case "UnitTitle":
				break;
			default:
				if (null != CaseState) {
					CaseState(child);
				}
				break;
			}
		}
	}

	/// <summary>
	/// 各種ステータス
	/// </summary>
	/// <param name="child">コスト、攻撃力、体力、移動速度、防御力、攻撃タイプのみ</param>
	public void StatusState(Transform child)
	{
		GarbezaUIText num = null;
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(child.gameObject, "Num", out num)) {
			return;
		}
		// These keys carry the "Unit" prefix, while EquipState expects "HP", "MoveSpeed", "Attack"
		// and "Defense" for the same fields. Only "UnitCost" and "AttackType" work with both
		// methods.
		switch (m_prmName) {
		case "UnitCost":
			//コスト
			Cost = num;
			break;
		case "UnitAttack":
			//攻撃力
			Attack = num;
			break;
		case "UnitHP":
			//体力
			Hp = num;
			break;
		case "UnitMoveSpeed":
			//移動速度
			MoveSpeed = num;
			break;
		case "UnitDefense":
			//防御力
			Defense = num;
			break;
		case "AttackType":
			//攻撃タイプ
			AttackType = num;
			break;
		}
	}

	/// <summary>
	/// 装備時の書き換わる各種パラメータ
	/// </summary>
	/// <param name="child">コスト、体力、移動速度、攻撃力、防御力、攻撃タイプのみ</param>
	public void EquipState(Transform child)
	{
		GarbezaUIText num = null;
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(child.gameObject, "Num", out num)) {
			return;
		}
		// A panel whose rows are named "UnitHPAll" binds Hp under StatusState but leaves it
		// unbound under EquipState, which needs "HPAll".
		switch (m_prmName) {
		case "UnitCost":
			//コスト
			Cost = num;
			break;
		case "HP":
			//体力
			Hp = num;
			break;
		case "MoveSpeed":
			//移動速度
			MoveSpeed = num;
			break;
		case "Attack":
			//攻撃力
			Attack = num;
			break;
		case "Defense":
			//防御力
			Defense = num;
			break;
		case "AttackType":
			//攻撃タイプ
			AttackType = num;
			break;
		}
	}
}


/// <summary>
/// キャラクター詳細ステータスデータ
/// </summary>
public class CharaFullStatusData
{
	/// <summary>
	/// None of these fields has an initializer, so all start null. Their prefixes group them into
	/// character, weapon, unit and costume parts, and nothing here ties those groups together.
	/// </summary>
	public GameObject SpecialAttackObj;

	public UILabel Level;
	public UILabel Name;
	public UILabel Exp;
	public UILabel Hp;
	public UILabel HpBonus;
	public UILabel Attack;
	public UILabel AttackBonus;
	public UILabel MoveSpeed;
	public UILabel Range;
	public UILabel Grade;
	public UILabel Defense;
	public UILabel DefenseBonus;
	public UILabel SummonSpeed;
	public UILabel AttackSpeed;
	public UILabel SkillName;
	public UILabel SkillExplanation;

	public UILabel CharaWeaponType;

	public UISprite ExpGage;
	public UISprite SkillIcon;

	public UISprite[] CharaSpAtk;
	public UILabel CharaSpAtkLb;

	public UILabel AbilityName;
	public UITexture AbilityIcon;
	public UISprite GradeMax;
	public GarbezaUIButton ChangeSkill;

	public UILabel WeaponLevel;
	public UILabel WeaponName;
	public UILabel WeaponExp;
	public UILabel WeaponAttack;
	public UILabel WeaponAttackSpeed;
	public UILabel WeaponGrade;
	public UILabel WeaponRange;
	public UILabel WeaponType;

	public UISprite WeaponExpGage;

	public UISprite[] WeaponSpAtk;
	public UILabel WeaponSpAtkLb;

	public UISprite[] WeaponRarity;
	public UITexture WeaponIcon;
	public ItemRarityUI WeaponRarityUI;

	public WeaponIconUI WeaponIconUIAll;
	public UISprite WeaponGradeMax;

	public UILabel UnitName;
	public UILabel UnitHp;
	public UILabel UnitMoveSpeed;
	public UILabel UnitAttack;
	public UILabel UnitDefense;
	public UILabel UnitSummonSpeed;
	public UITexture UnitIcon;
	public UISprite UnitSize;

	public UILabel CostumeLevel;
	public UILabel CostumeName;
	public UILabel CostumeHp;
	public UILabel CostumeExp;
	public UILabel CostumeDefense;
	public UILabel CostumeGrade;
	public UILabel CostumeAbilityName;
	public UILabel CostumeAbilityText;
	public UITexture CostumeAbilityIcon;
	public UITexture CostumeIcon;

	public CostumeIconUI CostumeIconUIAll;
	public ItemRarityUI CostumeRarityUI;
	public UISprite CostumeGradeMax;

	public UISprite CostumeExpGage;
	public UISprite[] CostumeRarity;
}

/// <summary>
/// 汎用ステータス表示データ
/// </summary>
public class CommonDisplayData
{
	/// <summary>レベル</summary>
	public GarbezaUIText Level = null;
	/// <summary>名前</summary>
	public GarbezaUIText Name = null;
	/// <summary>経験値</summary>
	public GarbezaUIText Exp = null;
	/// <summary>EXPゲージ</summary>
	public UISprite ExpGage = null;
	/// <summary>アイコン変更に伴う位置調整用オブジェクト</summary>
	public GameObject IconPos;
	/// <summary>レア度アイコン</summary>
	public ItemRarityUI ItemRarity = null;
	/// <summary>コスチュームアイコン</summary>
	public CostumeIconUI CostumeUi = null;
	/// <summary>武器アイコンUIコンポーネント</summary>
	public WeaponIconUI WeaponUi = null;
}

/// <summary>
/// スキルデータ表示データ
/// </summary>
public class SkillDisplayData
{
	/// <summary>スキルボタン</summary>
	public GarbezaUIButton SkillBtn = null;
	/// <summary>コライダー</summary>
	public UnityEngine.BoxCollider SkillCollider;
	/// <summary>選択時アイコン表示</summary>
	public UISprite SelectSp = null;
	/// <summary>装備中アイコン</summary>
	public UISprite EquipIcon = null;
}

/// <summary>
/// アイテム表示データ
/// </summary>
public class ItemDisplayData
{
	/// <summary>
	/// 装備中アイコン
	/// </summary>
	public GameObject EquipObj = null;
	/// <summary>
	/// メインアイコン
	/// </summary>
	public UITexture MainTex = null;
	/// <summary>
	/// サブアイコン
	/// </summary>
	public UITexture SubTex = null;
	/// <summary>
	/// 種類アイコン
	/// </summary>
	public UISprite TypeIcon = null;
	/// <summary>
	/// サイズアイコン（stone用）
	/// </summary>
	public UISprite SizeIcon = null;
	/// <summary>
	/// グレードアイコン
	/// </summary>
	public UISprite GradeIcon = null;
	/// <summary>
	/// アイテムアイコン
	/// </summary>
	public UITexture EquipIcon = null;
	/// <summary>
	/// グレード表示用文字
	/// </summary>
	public UILabel GradeNum = null;
	/// <summary>
	/// 選択中画像
	/// </summary>
	public UISprite Dim = null;
	/// <summary>
	/// 選択中のみ有効部品
	/// </summary>
	public InputPartsUI DimInput = null;
	/// <summary>
	/// コスチュームアイコンUIコンポーネント
	/// </summary>
	public CostumeIconUI CostumeUi = null;
	/// <summary>
	/// 武器アイコンUIコンポーネント
	/// </summary>
	public WeaponIconUI WeaponUi = null;
	/// <summary>
	/// 枠
	/// </summary>
	public UISprite Frame = null;
}

/// <summary>
/// アイテム表示データ
/// </summary>
public class ItemPopUpDisplayData
{
	/// <summary>タイトル</summary>
	public UILabel Title = null;
	/// <summary>強化ボタンオブジェクト</summary>
	public GameObject ReinforceBtnAllObj = null;
	/// <summary>装備ボタンオブジェクト</summary>
	public GameObject EquipBtnAllObj = null;
}
