/*
 * Builds the sound event and bank name strings the battle code uses for character voices, weapon
 * swing and hit sounds, and the shared skill sounds, from model ids, weapon types, voice types and
 * skill numbers. Callers go through the lazily created Instance, whose constructor fills the set
 * of nine common skill sound names that IsInBattleCommonBank reads. Enemy model ids such as
 * "enm_m_002" are first mapped to character ids such as "ene_m_002" before a voice name is built,
 * while player ids are used as given. The plain heart enemy gets a letter suffix chosen from the
 * current quest's chaos chapter. The voice lookups return an empty string when no case matches.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// サウンド名を再設定しやすいよう
/// 再設定する項目を一か所に集約するクラス
/// SoundNamesを全般的に参照する際には、SoundNames.Instanceで参照すること。
/// </summary>
public class SoundNames{

	//バンク名
	//武器バンク名
	private const string BANK_NAME_WEP_SWD = "0201";
	private const string BANK_NAME_WEP_WND = "0251";
	private const string BANK_NAME_WEP_HMR = "0301";
	private const string BANK_NAME_WEP_BOW = "0351";	
	private const string BANK_NAME_WEP_GUN = "0401";
	private const string BANK_NAME_WEP_LNC = "0451";

	//キャラIDのプレイヤー定義部分
	private const string CHARAID_RNC = "m_001";	//ロンクー
	private const string CHARAID_IFI = "f_001";	//イフィ
	private const string CHARAID_BRT = "m_002";	//ビアート
	private const string CHARAID_PMR = "f_002";	//パメラ
	private const string CHARAID_GRW = "m_003";	//グレイロード
	private const string CHARAID_SPN = "f_003";	//スパナ

	//キャラIDの敵定義部分
	private const string MODELID_HRT = "enm_m_001"; //ハート
	private const string MODELID_HRT_O = "enm_m_001a"; //ハート(オレンジ)
	private const string MODELID_HRT_M = "enm_m_001b"; //ハート(マゼンダ)
	private const string MODELID_HRT_Y = "enm_m_001c"; //ハート(黄色)
	private const string MODELID_BRD = "enm_m_002"; 	//ビアード
	private const string MODELID_TLO = "enm_m_003";	//トレローブ
	private const string MODELID_DLM = "enm_f_001";	//ドルミー

	//キャラID(ビルド時にはラストIDが"c"の場合、章ごとに末尾IDをアサイン可能にする。未決定間はcハートとして配置する)
	private const string CHARAID_HRT = "ene_m_001"; //ハート
	private const string CHARAID_HRT_O = "ene_m_001a"; //ハート(オレンジ)
	private const string CHARAID_HRT_M = "ene_m_001b"; //ハート(マゼンダ)
	private const string CHARAID_HRT_Y = "ene_m_001c"; //ハート(黄色)
	private const string CHARAID_BRD = "ene_m_002"; 	//ビアード
	private const string CHARAID_TLO = "ene_m_003";		//トレローブ
	private const string CHARAID_DLM = "ene_f_001";	//ドルミー

	//バトル関連	
	//SE
	private const string SE_NAME = "se";
	private const string PLAY_NAME = "Play";
	//スイング、ヒット
	private const string EVENT_NAME_PRE = "Play_se_";
	private const string EVENT_NAME_ATTACK_SWG_SUF = "s";
	private const string EVENT_NAME_ATTACK_HIT_SUF = "h";
	
	//ボイス
	private const string BANK_NAME_VOICE_BATTLE_PRE = "battle_";
	private const string BANK_NAME_SE_BATTLE_COMMON = "common";
	//キャラの状態	
	//選択時
	private const string EVENT_NAME_SELECT = "bt001";
	//アタックボイス	
	private const string EVENT_NAME_ATTACK1_1 = "bt002";
	private const string EVENT_NAME_ATTACK1_2 = "bt003";
	private const string EVENT_NAME_ATTACK1_3 = "bt004";
	private const string EVENT_NAME_ATTACK2_1 = "bt005";
	private const string EVENT_NAME_ATTACK2_2 = "bt006";
	private const string EVENT_NAME_ATTACK2_3  = "bt007";
	private const string EVENT_NAME_ATTACK3_1 = "bt008";
	private const string EVENT_NAME_ATTACK3_2 = "bt009";
	private const string EVENT_NAME_ATTACK3_3 = "bt010";

	//ダメージボイス
	private const string EVENT_NAME_DAMAGE1 = "bt011";
	private const string EVENT_NAME_DAMAGE2 = "bt012";
	private const string EVENT_NAME_DAMAGE3 = "bt013";
	//戦闘不能
	private const string EVENT_NAME_DEAD = "bt014";
	//復帰
	private const string EVENT_NAME_REVIVE = "bt015";
	//スキルボイス
	//全体攻撃
	private const string EVENT_NAME_SKILL_S_ATK = "bt016";
	//全体回復
	private const string EVENT_NAME_SKILL_S_RCV = "bt017";
	//全体補助バフ
	private const string EVENT_NAME_SKILL_S_BFF = "bt018";	
	//2：単体攻撃
	private const string EVENT_NAME_SKILL_M_ATK = "bt019";
	//3:単体回復
	private const string EVENT_NAME_SKILL_M_RCV = "bt020";
	//4：単体攻撃(+補助)
	private const string EVENT_NAME_SKILL_L_ATK = "bt021";
	//5：単体回復(+補助）
	private const string EVENT_NAME_SKILL_L_RCV = "bt022";
	//6：単体補助（バフ）
	private const string EVENT_NAME_SKILL_L_BFF = "bt023";

	//勝利
	private const string EVENT_NAME_WIN = "bt024";
	//敗北
	private const string EVENT_NAME_LOSE = "bt025";
		//ユニット0ボイス（UI用）
	private const string EVENT_NAME_UNITZERO = "bt026";
	
	//共通スキルバンク
	private const string EVENT_NAME_COMMON_SKILL_SE01 = "se_0729";
	private const string EVENT_NAME_COMMON_SKILL_SE02 = "se_0730";
	private const string EVENT_NAME_COMMON_SKILL_SE03 = "se_0731";
	private const string EVENT_NAME_COMMON_SKILL_SE04 = "se_0732";
	private const string EVENT_NAME_COMMON_SKILL_SE05 = "se_0733";
	private const string EVENT_NAME_COMMON_SKILL_SE06 = "se_0734";
	private const string EVENT_NAME_COMMON_SKILL_SE07 = "se_0809";
	private const string EVENT_NAME_COMMON_SKILL_SE08 = "se_0810";
	private const string EVENT_NAME_COMMON_SKILL_SE09 = "se_0811";

	//戦闘音声タイプ
	public enum BattleVoiceType
	{
		Select,
		Attack,
		Damage,
		Dead,
		Revive,
		Skill,
		Win,
		Lose,
		UnitZero,
	};

	//インスタンス
	private static SoundNames instance;
	/// <summary>
	/// Exact names of the common skill hit sounds, filled once in the constructor and afterwards
	/// only read through Contains.
	/// </summary>
	private HashSet<string> battleCommonSkillHitEventNames;
	public static SoundNames Instance	
	{
		get
		{
			// Created on first access; with the constructor private this is the only way to get an
			// instance, so the common name set is filled before IsInBattleCommonBank can run.
			if(instance==null)
			{
				instance = new SoundNames();
			}
			return instance;
		}
	}

	// コンストラクタ
	private SoundNames() {
		battleCommonSkillHitEventNames = new HashSet<string>();
		battleCommonSkillHitEventNames.Add(EVENT_NAME_COMMON_SKILL_SE01);
		battleCommonSkillHitEventNames.Add(EVENT_NAME_COMMON_SKILL_SE02);
		battleCommonSkillHitEventNames.Add(EVENT_NAME_COMMON_SKILL_SE03);
		battleCommonSkillHitEventNames.Add(EVENT_NAME_COMMON_SKILL_SE04);
		battleCommonSkillHitEventNames.Add(EVENT_NAME_COMMON_SKILL_SE05);
		battleCommonSkillHitEventNames.Add(EVENT_NAME_COMMON_SKILL_SE06);
		battleCommonSkillHitEventNames.Add(EVENT_NAME_COMMON_SKILL_SE07);
		battleCommonSkillHitEventNames.Add(EVENT_NAME_COMMON_SKILL_SE08);
		battleCommonSkillHitEventNames.Add(EVENT_NAME_COMMON_SKILL_SE09);
	}

	
	//戦闘音声
	public bool IsInBattleCommonBank(string skillHitBankName) {
		// Compares against bare names such as "se_0729", without the "Play_" prefix that
		// GetSkillSEEventName adds.
		return battleCommonSkillHitEventNames.Contains(skillHitBankName);
	}

	//プレイヤー側イベント名首表
	//ボイス再生用イベント名取得
	public string GetPlayerBattleVoiceEventName(string modelId,BattleVoiceType voiceType,int attackAnimNo=1,int skillId=1)
	{
		// Passes Player, so the model id goes into the event name unchanged.
		return GetBattleVoiceEventName(BattleSide.Player,modelId,voiceType,attackAnimNo,skillId);
	}

	//敵側イベント名首表
	//ボイス再生用イベント名取得
	public string GetEnemyBattleVoiceEventName(string modelId,BattleVoiceType voiceType,int attackAnimNo=1,int skillId=1)
	{
		// Passes Enemys, so the shared method converts the enemy model id to its character id
		// first.
		return GetBattleVoiceEventName(BattleSide.Enemys,modelId,voiceType,attackAnimNo,skillId);
	}
	

	//戦闘ボイスイベント名取得
	public string GetBattleVoiceEventName(BattleSide battleSide,string modelId,BattleVoiceType voiceType,int attackAnimNo=1,int skillId=1)
	{
		// Stays empty unless one of the cases below matches.
		string retname=string.Empty;

		//敵はモデをCHAIDに変換
		if(battleSide == BattleSide.Enemys) {
			// For example "enm_m_002" becomes "ene_m_002"; an enemy model id not in the table
			// becomes empty and the check below returns an empty name.
			modelId = GetEnemyCharacterIdFromModelId(modelId);
		}

		// Player ids are not checked against any table, so any non-empty player id produces a
		// name.
		if(string.IsNullOrEmpty(modelId)) {
			return retname;
		}

		         
		string play = PLAY_NAME;
		// Every voice event is "Play_" + id + "_" + a bt code, e.g. player "m_001" with Select
		// gives "Play_m_001_bt001".
		string modelIdName =  play + "_" + modelId + "_";
		switch(voiceType)
		{
			//キャラの状態	
		case BattleVoiceType.Select:
			//セレクト時
			retname = modelIdName + EVENT_NAME_SELECT;
			break;
		// Only attack animations 1 to 3 are mapped, to bt002, bt005 and bt008; any other number
		// leaves the name empty.
		case BattleVoiceType.Attack:
				//常時
			switch(attackAnimNo)
			{
			case 1:
				retname =  modelIdName + EVENT_NAME_ATTACK1_1;
				break;
			case 2:
				retname =  modelIdName + EVENT_NAME_ATTACK2_1;
				break;
			case 3:
				retname = modelIdName + EVENT_NAME_ATTACK3_1;
				break;
			}
			break;
		// Damage always uses bt011, whatever the attack or skill numbers are.
		case BattleVoiceType.Damage:
			//ダメージ
			retname = modelIdName + EVENT_NAME_DAMAGE1;
			break;
		case BattleVoiceType.Dead:
			//戦闘不能時
			retname =  modelIdName + EVENT_NAME_DEAD;
			break;				
		case BattleVoiceType.Revive:
			//復帰
			retname =  modelIdName + EVENT_NAME_REVIVE;
			break;
		case BattleVoiceType.Skill:
			// Skill ids 1 to 9 repeat in threes: 1, 4, 7 give bt016, 2, 5, 8 give bt019 and 3, 6,
			// 9 give bt021; 10 to 18 do the same with bt017, bt020 and bt022, so skillId 14 gives
			// bt020.
			switch(skillId)
			{
			case 1:
			case 4:
			case 7:
				//1:全体攻撃
				retname =  modelIdName + EVENT_NAME_SKILL_S_ATK;
				break;
			case 2:
			case 5:
			case 8:
				//2：単体攻撃
				retname =  modelIdName + EVENT_NAME_SKILL_M_ATK;
				break;
			case 3:
			case 6:
			case 9:
				//4：単体攻撃(+補助)
				retname =  modelIdName + EVENT_NAME_SKILL_L_ATK;
				break;
			case 10:
			case 13:
			case 16:
				//全体回復
				retname =  modelIdName + EVENT_NAME_SKILL_S_RCV;
				break;
			case 11:
			case 14:
			case 17:
				//3:単体回復
				retname =  modelIdName + EVENT_NAME_SKILL_M_RCV;
				break;
			case 12:
			case 15:
			case 18:
				//5：単体回復(+補助）
				retname =  modelIdName + EVENT_NAME_SKILL_L_RCV;
				break;
			// Ids 19 to 49 all split between the two buff voices, bt018 for these and bt023 for
			// the rest; ids 0, negative or above 49 match no case and return an empty name.
			case 19:
			case 21:
			case 23:
			case 25:
			case 27:
			case 29:
			case 34:
			case 36:
			case 38:
			case 40:
			case 42:
			case 44:
			case 48:
				//全体補助バフ
				retname =  modelIdName + EVENT_NAME_SKILL_S_BFF;	
				break;
			case 20:
			case 22:
			case 24:
			case 26:
			case 28:
			case 30:
			case 31:
			case 32:
			case 33:
			case 35:
			case 37:
			case 39:
			case 41:
			case 43:
			case 45:
			case 46:
			case 47:
			case 49:
				//6：単体補助（バフ）
				retname =  modelIdName + EVENT_NAME_SKILL_L_BFF;
				break;
			}	
			break;
		case BattleVoiceType.Win:
			//勝利!!
			retname =  modelIdName + EVENT_NAME_WIN;
			break;
		case BattleVoiceType.Lose:
			//敗北.
			retname =  modelIdName + EVENT_NAME_LOSE;
			break;
		case BattleVoiceType.UnitZero:
			//ユニット0
			retname =  modelIdName + EVENT_NAME_UNITZERO;
			break;
		}
		return retname;
	}

	//共通バトルキャラ用SE名称
	public string GetButtleCommonSEBankName()
	{
		return "se_battle_common";
	}


	//固定エフェクトのアタックとスキルヒットバンク名(SE)
	public string GetSkillSEEventName(string bankName)
	{
		// E.g. bank name "se_0729" gives event "Play_se_0729"; GetUnitAttackSEEventName builds its
		// name the same way.
		return PLAY_NAME + "_" + bankName;
	}

	//ユニットにないアタック・スキルヒットバンク名(SE)
	public string GetUnitAttackSEEventName(string bankName)
	{
		return PLAY_NAME + "_" + bankName;
	}


	//武器種類ごとのSEバンク名称
	public string GetWeaponSEBankName(WeaponType weaponType)
	{
		// The bank is "se_" plus the weapon code, e.g. Bow gives "se_0351".
		return SE_NAME + "_" + GetWeaponTypeName(weaponType);
	}

	//スウィンドSEイベント名取得
	public string GetSwingSEEventName(string modelId, int attackAnimNo,WeaponType weaponType)
	{
		string genderStr = GetGenderString(modelId);
		// D2 pads the animation number to two digits, so 3 becomes "03" and 12 stays "12".
		string attackAnimNoStr = string.Format("{0:D2}",attackAnimNo);
		string weaponTypeStr = GetWeaponTypeName(weaponType);
		// E.g. a sword swing with animation 3 gives "Play_se_0201_" + gender string + "03s";
		// GetHitSEEventName differs only by the final "h".
		return  SoundNames.EVENT_NAME_PRE+ weaponTypeStr + "_"+      genderStr + attackAnimNoStr + EVENT_NAME_ATTACK_SWG_SUF;
	}
	//ヒットSEイベント名取得
	public string GetHitSEEventName(string modelId,int attackAnimNo,WeaponType weaponType)
	{
		string genderStr = GetGenderString(modelId);
		string attackAnimNoStr = string.Format("{0:D2}",attackAnimNo);
		string weaponTypeStr = GetWeaponTypeName(weaponType);
		return  SoundNames.EVENT_NAME_PRE+ weaponTypeStr+ "_"+genderStr + attackAnimNoStr + EVENT_NAME_ATTACK_HIT_SUF;
	}


	//戦闘ボイスバンク名取得
	public string GetBattleVoiceBankName(string modelId)
	{
		// ModelIDにcha(キャラクター)が含まれていたら自身のキャラクターバンク
		// 敵モデルの場合はcahraをhenemyに切り替える。
		if(IsCharacterModelId(modelId))
		{
			// Ids starting with "cha" lose their first four characters, e.g. "cha_m_001" gives
			// "m_001" and bank "battle_m_001"; a result not in the player table gives an empty
			// bank name.
			return GetPlayerBattleVoiceBankName(GetCharacterId(modelId));
		}
		else
		{
			// Any other id is looked up directly as an enemy model id, so an unknown id gives an
			// empty bank name.
			return GetEnemyBattleVoiceBankName(modelId);
		}
	}

	//プレイヤーキャラ用戦闘ボイスバンク名取得
	public string GetPlayerBattleVoiceBankName(string charaId)
	{
		string bankName = string.Empty;
		// Only the six listed player ids give a bank, which is "battle_" plus that same id.
		switch(charaId)
		{
			//ロンクー
		case CHARAID_RNC:
			bankName = BANK_NAME_VOICE_BATTLE_PRE + CHARAID_RNC;
			break;
			//イフィ
		case CHARAID_IFI:
			bankName = BANK_NAME_VOICE_BATTLE_PRE + CHARAID_IFI;
			break;		
			//ビアート
		case CHARAID_BRT:
			bankName = BANK_NAME_VOICE_BATTLE_PRE + CHARAID_BRT;
			break;
			//パメラ
		case CHARAID_PMR:
			bankName = BANK_NAME_VOICE_BATTLE_PRE + CHARAID_PMR;
			break;		
			//グレイロード
		case CHARAID_GRW:
			bankName = BANK_NAME_VOICE_BATTLE_PRE + CHARAID_GRW;
			break;
			//スパナ
		case CHARAID_SPN:
			bankName = BANK_NAME_VOICE_BATTLE_PRE + CHARAID_SPN;
			break;		
		}
		return bankName;
	}

	//エネミークリエイト用戦闘ボイスバンク名取得
	public string GetEnemyBattleVoiceBankName(string modelId)
	{

		string bankName = string.Empty;
		switch(modelId)
		{
			//ハート
		case MODELID_HRT:
			// Only the plain heart model takes the chapter-dependent suffix; the coloured variants
			// below always map to their fixed ids.
			bankName =BANK_NAME_VOICE_BATTLE_PRE + ConvertHeartRareModelId(CHARAID_HRT);
			break;
			//ハート(オレンジ)
		case MODELID_HRT_O:
			// These cases write "battle_" directly instead of using BANK_NAME_VOICE_BATTLE_PRE, so
			// changing that constant alone only changes the plain heart and player banks.
			bankName = "battle_" + CHARAID_HRT_O;
			break;		
			//ハート(マゼンダ)
		case MODELID_HRT_M:
			bankName = "battle_" + CHARAID_HRT_M;
			break;
			//ハート(黄色)
		case MODELID_HRT_Y:
			bankName = "battle_" + CHARAID_HRT_Y;
			break;			
			//ビアード
		case MODELID_BRD:
			bankName = "battle_" + CHARAID_BRD;
			break;
			//トレローブ
		case MODELID_TLO:
			bankName = "battle_" + CHARAID_TLO;
			break;
			//ドルミー
		case MODELID_DLM:
			bankName = "battle_" + CHARAID_DLM;
			break;
		}
		return bankName;
	}
	
	private bool IsCharacterModelId(string modelId) {
		// Prefix test on "cha"; enemy model ids begin with "enm" and so go to the enemy table.
		return modelId.StartsWith("cha");
	}

	//ModelIdからCharacterIdを取得 CharacterIdは、現在はCharacterUnit系の、Idを表示する。
	private string GetCharacterId(string modelId)
	{
		// Keeps everything after the first four characters, e.g. "cha_f_002" gives "f_002".
		string characterId = modelId.Substring(4,modelId.Length-4);
		return characterId;
	}

	//ModelIdから性別を識別する。
	private string GetGenderString(string modelId) {
		// The gender string comes from ModelStaticData and is placed as-is in the swing and hit
		// event names.
		return ModelStaticData.GetGenderString(modelId);
	}

	//戦闘音声再生時のモデルIdからCharacterIdに変換する。
	// Note:
	//  Enemyのモデル関連は機能確認中のため、AssetBundleからサウンドを入手する場合には、
	//	CharacterIdに変換して取ってくる。AudioAssetBundlePathで引いてくる場合は
	//  ModelIdのままで一向にかまわない。
	private string GetEnemyCharacterIdFromModelId(string modelId)
	{
		string characterId = string.Empty;
		switch(modelId)
		{
		//ハート
		case MODELID_HRT:
			// The plain heart id depends on the current quest, so the same model can give
			// different character ids in different battles.
			characterId =ConvertHeartRareModelId(CHARAID_HRT);
			break;
		//ハート(オレンジ)
		case MODELID_HRT_O:
			characterId = CHARAID_HRT_O;
			break;		
		//ハート(マゼンダ)
		case MODELID_HRT_M:
			characterId = CHARAID_HRT_M;
			break;
		//ハート(黄色)
		case MODELID_HRT_Y:
			characterId = CHARAID_HRT_Y;
			break;			
		//ビアード
		case MODELID_BRD:
			characterId = CHARAID_BRD;
			break;
		//トレローブ
		case MODELID_TLO:
			characterId = CHARAID_TLO;
			break;
		//ドルミー
		case MODELID_DLM:
			characterId = CHARAID_DLM;
			break;
		}
		return characterId;
	}

	//ハートのモデルIDを
	private string ConvertHeartRareModelId(string modelId) {
		string ret = modelId+"c";
		// Outside chaos stages the id keeps the default "c" suffix, giving "ene_m_001c".
		if (AgeString.Instance.IsChaosStage(StaticGameVarbs.BattleInObjects.Quest.Id)) {
			//カオスは別IDに変換する。
			AgeString.QuestChaosChapter chapter = AgeString.Instance.GetChapter(StaticGameVarbs.BattleInObjects.Quest.Id);
			switch(chapter)
			{
			case AgeString.QuestChaosChapter.Chapter11:
				// Chapter 11 replaces the trailing "c" with "a" ("ene_m_001a"), chapter 12 with
				// "b"; chapter 13 and any other chapter keep "c".
				ret = ret.Substring(0,ret.Length - 1) + "a";
				break;
			case AgeString.QuestChaosChapter.Chapter12:
				ret = ret.Substring(0,ret.Length - 1) + "b";
				break;
			case AgeString.QuestChaosChapter.Chapter13:
				break;
			}
		}
		return ret;
	}
	//武器タイプ→名前取得
	private string GetWeaponTypeName(WeaponType type)
	{
		// Starts from the sword code, so a weapon type with no case still yields a name.
		string weaponName = BANK_NAME_WEP_SWD;
		switch(type)
		{
		case WeaponType.Sword:
			weaponName = SoundNames.BANK_NAME_WEP_SWD;
			break;
		case WeaponType.Wand:
			weaponName = SoundNames.BANK_NAME_WEP_WND;
			break;
		case WeaponType.Hammer:
			weaponName = SoundNames.BANK_NAME_WEP_HMR;
			break;
		case WeaponType.Bow:
			weaponName = SoundNames.BANK_NAME_WEP_BOW;
			break;
		case WeaponType.Gun:
			weaponName = SoundNames.BANK_NAME_WEP_GUN;
			break;
		case WeaponType.Lance:
			weaponName = SoundNames.BANK_NAME_WEP_LNC;
			break;
		}
		return weaponName;
	}

}
