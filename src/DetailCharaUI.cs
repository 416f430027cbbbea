/*
 * Runs the character detail panel. Awake walks the direct children once and caches labels,
 * sprites, the EXP widget and the skill change button by child name; UpdateCharaParameter later
 * fills them from a CharaStatusData. Level and bonus percentages come from the character part; HP,
 * defense, attack, range and speeds come from the costume, weapon and unit parts. Luck of 200 or
 * more shows a MAX sprite; below that it shows a number, colored once it reaches the costume and
 * weapon luck caps combined. CreateUI builds the panel from a prefab path and attaches this
 * component.
 */
using UnityEngine;
using System;

public class DetailCharaUI : MonoBehaviour {
	
	#region Field
	/* 【文字情報】　<所持キャラ> [CharacterData][CharacterDataex][SkillData][WeaponData][CostumeData] */
	private GarbezaUIText m_level;			// Lv(CharacterData)
	private CharaExpUI m_expUI;		// 経験値(UIコンポーネント)
	private GarbezaUIText m_hp;			// HP(CostumeData)
	private GarbezaUIText m_hpBonus;		// HP ボーナス(CharacterData)
	private GarbezaUIText m_attack;		// 攻撃力(WeaponData)
	private GarbezaUIText m_attackBonus;	// 攻撃力 ボーナス(CharacterData)
	private GarbezaUIText m_moveSpeed;		// 移動速度(CharacterData)
	private GarbezaUIText m_range;			// 射程(WeaponData)
	private GarbezaUIText m_grade;			// 幸運度(CostumeData)
	private GarbezaUIText m_defense;		// 防御力(CostumeData)
	private GarbezaUIText m_defenseBonus;	// ボーナス(CharacterData)
	private GarbezaUIText m_summonSpeed;	// 召喚速度(UnitData)
	private GarbezaUIText m_summonSpeedBonus;	// 召喚速度 ボーナス(CharacterData)
	private GarbezaUIText m_attackSpeed;	// 攻撃速度
	private GarbezaUIText m_skillName;	// スキル名前(SkillData)
	private GarbezaUIText m_skillExplanation;	// スキル説明(SkillData)
	private GarbezaUIText m_charaWeaponType;	// 武器種(WeaponData)
	/* 【画像情報】　<所持キャラ> [CharacterData][CharacterDataex][SkillData][WeaponData][CostumeData] */
	private UISprite m_skillIcon;	// スキルアイコン(SkillData)
	private GarbezaUIText m_charaSpAtkLb = null;		/// SPATK共通
	private GarbezaUIText m_abilityName;		// アビリティネーム
	private UITexture m_abilityIcon;		//アビリティアイコン
	// sprites
	private UISprite m_gradeMax;
	// buttons
	public GarbezaUIButton SkillChangeBtn { get; private set; }
	
	#endregion
	
	#region アクセサ
	/// <summary>
	/// キャッシュ取得(SystemText)
	/// </summary>
	protected GarbezaSystemText sysText { get { return Toolbox.Get<GarbezaSystemText>(); } }
	
	/// <summary>
	/// Set to false in Awake. When true, UpdateCharaSkillParameter leaves the skill change button's
	/// enabled state as it was.
	/// </summary>
	public bool IsFriendMode{ get; set; }
	
	#endregion
	
	#region MonoBehaviourで継承したプロテクト関数
	void Awake()
	{
		InitCharaParameter();
		
		IsFriendMode = false;
	}
	#endregion

	#region Private Functions
	private void InitCharaParameter()
	{
		// Only direct children are visited. Each child's name with "All" removed selects the
		// fields it fills; for example "HPAll" becomes "HP". Any failed lookup returns from the
		// whole method, so children visited later stay uncached.
		foreach (Transform all in gameObject.transform)
		{
			
			GarbezaUIText buf = null;
			GarbezaUIButton btnBuf = null;
			string all_Plus_Bonus = "AddNum";
			
			//子がいない場合スキップ
			if( all.transform.childCount == 0 )
			{
				continue;
			}
			
			// 出力用の名前をセット
			Transform buf_Name = all.transform.GetChild(0);
			// The first child's parent is the child itself, so this is simply the child's own
			// name.
			string name = buf_Name.parent.name;
			name = name.Replace("All","");
			
			//各ラベルをキャッシュ
			switch ( name ) 
			{
				// In this switch, continue moves on to the next child for groups with no "Num"
				// label. Grade uses break instead, so it also gets the shared "Num" lookup below.
				case "SPAttack":
					// SP攻撃テキスト
					if( !Utility.FindChildAndComponentNullCheck<GarbezaUIText>( all.gameObject, "SPAttack_Type", out m_charaSpAtkLb ) )
						return;
					continue;
					
				case "Skill":	
					// スキル(下部のスキル)
					if( !Utility.FindChildAndComponentNullCheck<UISprite>( all.gameObject, "Icon", out m_skillIcon ) 
					 || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>( all.gameObject, "SkillName", out m_skillName ) 
					 || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>( all.gameObject, "SkillDescription", out m_skillExplanation ) 
					)
						return;
					continue;
					
				case "Change":	
					// 変更ボタン
					if( !Utility.ComponentNullCheck<GarbezaUIButton>( all.gameObject, out btnBuf ) )
						return;
					
					SkillChangeBtn = btnBuf;

					continue;

				case "Ability":
					// アビリティの項目
					if( !Utility.FindChildAndComponentNullCheck<UITexture>( all.gameObject, "AbilityIcon", out m_abilityIcon ) 
					 || !Utility.FindChildAndComponentNullCheck<GarbezaUIText>( all.gameObject, "AbilityName", out m_abilityName ) 
					)
						return;
					
					continue;
					
				case "EXP":	
					if( !Utility.ComponentNullCheck<CharaExpUI>( all.gameObject, out m_expUI ) )
						return;
					
					continue;
					
				case "Grade":	
					
					// MAXスプライト
					if( !Utility.FindChildAndComponentNullCheck<UISprite>( all.gameObject, "MAX", out m_gradeMax ) )
						return;
					
					// Stays hidden until UpdateCharaParameter sees luck of 200 or more.
					m_gradeMax.gameObject.SetActive( false );
					
					//共通のセットの流用
					break;
			}

			// Every child that reaches this point must have a label named after it plus "Num",
			// such as "AttackNum". Otherwise caching stops here.
			if( !Utility.FindChildAndComponentNullCheck<GarbezaUIText>( all.gameObject, name + "Num", out buf ) )
				return;
			
			switch (name) 
			{
				case "HP":	
					m_hp = buf;
					// Bonus labels are named after the group plus "AddNum", such as "HPAddNum".
					if( !Utility.FindChildAndComponentNullCheck<GarbezaUIText>( all.gameObject, name + all_Plus_Bonus, out m_hpBonus ) )
						return;
					break;
					
				case "Attack":	
					m_attack = buf;
					if( !Utility.FindChildAndComponentNullCheck<GarbezaUIText>( all.gameObject, name + all_Plus_Bonus, out m_attackBonus ) )
						return;
					break;
					
				case "Defense":	
					m_defense = buf;
					if( !Utility.FindChildAndComponentNullCheck<GarbezaUIText>( all.gameObject, name + all_Plus_Bonus, out m_defenseBonus ) )
						return;
					break;
					
				case "SummonSpeed":	
					m_summonSpeed = buf;
					if( !Utility.FindChildAndComponentNullCheck<GarbezaUIText>( all.gameObject, name + all_Plus_Bonus, out m_summonSpeedBonus ) )
						return;
					break;
					
				case "Level":	
					m_level = buf;
					break;
					
				case "MoveSpeed":	
					m_moveSpeed = buf;
					break;
					
				case "Range":	
					m_range = buf;
					break;
					
				case "AttackType":	
					m_charaWeaponType = buf;
					break;
					
				case "Grade":	
					m_grade = buf;
					break;
					
				case "AttackSpeed":	
					m_attackSpeed = buf;
					break;
			}
		}
	}
	#endregion
	
	#region Public Functions
	
	/// <summary>
	/// キャラクターステータス情報を更新
	/// </summary>
	/// <param name="csData">更新を行うキャラステータスデータ</param>
	public void UpdateCharaParameter(CharaStatusData csData )
	{
		if( csData == null )
		{
			return;
		}
		
		CharacterData cData = csData.Chara;
		UnitData uData = csData.Unit;
		SkillData sData = csData.Skill;
		WeaponData wData = csData.Weapon;
		CostumeData coData = csData.Costume;
		
		// Any missing part aborts the whole update, leaving the previous values on screen.
		if( cData == null || sData == null || wData == null || coData == null || uData == null)
		{
			return;
		}
		int level = cData.Level;
		// Levels above MaxLevel are clamped for display and drawn in the max-level color. For
		// example, level 52 with MaxLevel 50 shows 50.
		if( level >= cData.MaxLevel )
		{
			level = cData.MaxLevel;
			m_level.TextColor = GameConst.LEVEL_MAX_COLOR;
		}
		else
		{
			m_level.TextColor = Color.white;		
		}
		
		//レベル
		m_level.Text = string.Format( sysText.GetText( "txt_sys_0006" ), level );
		
		// 経験値
		m_expUI.SetExpPrm( cData );
		
		// ＨＰ
		m_hp.Text = coData.FixHp().ToString();
		// HPボーナス
		m_hpBonus.Text = "(+" + cData.HpBonus.ToString() + "%)";		//キャラクターの初期HPボーナスの部分
		
		// 攻撃力
		m_attack.Text = wData.FixAttack().ToString();
		// 攻撃力ボーナス
		m_attackBonus.Text = "(+" + cData.AtkBonus.ToString() + "%)";		//キャラクターの初期攻撃力ボーナスの部分
		
		// 防御力
		m_defense.Text = coData.FixDefense().ToString();
		// 防御力ボーナス
		m_defenseBonus.Text = "(+" + cData.DefBonus.ToString() + "%)";		//キャラクターの初期ディフェンスボーナスの部分
		
		// 速度
		m_moveSpeed.Text = cData.RunSpeedRank;
		
		// 射程
		m_range.Text = wData.Range.ToString();
		
		// 武器
		m_charaWeaponType.Text = wData.GetAttackTypeLong();
		
		//幸運度
		if(csData.Grade >= 200)
		{
			//幸運は２００上限
			m_gradeMax.gameObject.SetActive(true);
			// At 200 or more the MAX sprite replaces the number, so the text is emptied.
			m_grade.Text = string.Empty;
		}
		else
		{
			// Below 200 the number is shown, colored once it reaches CostumeData.MaxLuck plus
			// WeaponData.MaxLuck. For example, caps of 40 and 60 color a luck of 100.
			m_gradeMax.gameObject.SetActive(false);
			
			// 色付け
			if( csData.Grade >= coData.MaxLuck + wData.MaxLuck )
			{
				m_grade.TextColor = GameConst.LEVEL_MAX_COLOR;
			}
			else
			{
				m_grade.TextColor = Color.white;
			}
			
			m_grade.Text = csData.Grade.ToString();
		}
		
		// 召喚速度
		m_summonSpeed.Text = uData.SummonFrame.ToString();
		
		// (召喚速度ボーナス)
		m_summonSpeedBonus.Text = "(+" + cData.FixSummonSpeedBonus().ToString() + "%)";
		
		// アタックスピード
		m_attackSpeed.Text = wData.AttackSpanFrame.ToString();
		
		// Skill icon, name, description and change button state are set by the public skill
		// method, which callers can also use on its own.
		UpdateCharaSkillParameter( sData );
		
		// SP攻撃種類
		m_charaSpAtkLb.Text = wData.GetSpAtkText();
		// アビリティ項目
		if(coData.Ability != null)
		{
			// アビリティの名前
			m_abilityName.Text = coData.Ability.Name; 
			// アイコンを破棄
			m_abilityIcon.mainTexture = null;
			
			// The icon is cleared first, so an ability with no icon name does not keep the
			// previous icon. When Ability is null, the ability name and icon are left unchanged.
			if( !string.IsNullOrEmpty( coData.Ability.IconName ) )
			{
				// 取得したアイコンの情報を元にキャッシュされたアイコンをセットする
				m_abilityIcon.mainTexture = IconCacheLoader.AllCacheDict[coData.Ability.IconName];
			}
		}
	}
	
	/// <summary>
	/// スキル情報を編集
	/// </summary>
	/// <param name="sData">スキル情報</param>
	public void UpdateCharaSkillParameter(SkillData sData )
	{
		if( sData == null )
		{
			Console.LogWarning("UpdateCharaSkillParameter Not Skill!!",true);
			return;
		}
		
		// UI欠け
		if( SkillChangeBtn == null )
		{
			// Returns before the icon and texts are set if Awake never found the change button.
			return;
		}

		//友達時は変更ボタンは押せないようにする
		if( !IsFriendMode )
		{

			// 描画
			if( sData.UnlockIds.Count == 0 )
			{
				// An empty UnlockIds list disables the button; any entries enable it.
				SkillChangeBtn.SetEnable( false, true );
			}
			else
			{
				SkillChangeBtn.SetEnable( true, true );
			}
		}

		// 画像描画
		m_skillIcon.spriteName = sData.Icon;

		// テキスト編集
		m_skillName.Text = sData.Name;
		m_skillExplanation.Text = sData.Detail;

	}
	#endregion
	
	#region 新規作成用スタティック関数
	/// <summary>
	/// 親となるゲームオブジェクト( Canvasゲームオブジェクト )を指定して生成
	/// </summary>
	/// <param name="parentObj">親ゲームオブジェクト</param>
	/// <param name="name">生成ゲームオブジェクトのゲームオブジェクト名( 初期値DetailCharaUI )</param>
	public static DetailCharaUI CreateUI( GameObject parentObj, string name = null )
	{
		DetailCharaUI rtnObj = null;
		
		// 空欄
		if( string.IsNullOrEmpty( name ) )
		{
			// A null or empty name falls back to the class name. The prefab path is
			// DETAIL_RESOURCE_PATH followed by "CharacterStatusAll".
			name = "DetailCharaUI";
		}
		
		// 指定したゲームオブジェクトを使用して生成
		GameObject buff_gameObj = GarbezaUIUtility.CreateGameObject( name, parentObj, GameConst.DETAIL_RESOURCE_PATH + "CharacterStatusAll" );
		
		// null参照チェック
		if( buff_gameObj == null )
		{
			Console.LogError( "Miss DetailCharaUI Create", true );
			// Returns null when creation fails, so callers must check the result.
			return null;
		}
		
		// 変数にメインコンポーネントをキャッシュ
		rtnObj = Utility.SetComponent<DetailCharaUI>( buff_gameObj );
		
		// メインコンポーネントを返し、終了
		return rtnObj;
	}
	#endregion
	
}
