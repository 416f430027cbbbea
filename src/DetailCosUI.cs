/*
 * Runs the costume detail panel. Awake caches the buttons, the indicator object and, by child name
 * under "CostumeStatusAll", the text labels, rarity and EXP widgets; UpdateCostumeParameter fills
 * them from a CostumeData. InitIcon must run before UpdateCostumeParameter and the icon methods:
 * it reuses an existing CostumeIconUI under "IconPosition" or creates a large one. IsDisplayMode
 * controls how much is shown: Result skips evolution rank and buttons, Friend skips the buttons,
 * and other modes enable the reinforce and evolution buttons from the costume's state.
 */
using UnityEngine;
using System;

public class DetailCosUI : MonoBehaviour 
{
	private GarbezaUIText m_level;  		// Lv         (CharacterData)
	private GarbezaUIText m_name;     	// 名前        (CharacterData)
	private GarbezaUIText m_hp;      		// HP          (CostumeData)
	private GarbezaUIText m_defense;			// 防御力      (CostumeData)
	private GarbezaUIText m_grade;  		// 幸運度      (CostumeData)
	private GarbezaUIText m_abilityName;		// アビリティ　(CostumeData)
	private GarbezaUIText m_abilityText;		// アビリティの説明
	private UITexture m_abilityIcon;	// アビリティアイコン
	private CostumeIconUI m_iconUIAll;	// コスチュームアイコン
	private ItemRarityUI m_rarityUI;	// アイテムのレア度
	private ItemExpUI m_expUI;	// 経験値UI
	// Gradeの部分のスプライト
	private UISprite m_gradeMax;
	
	/// <summary>
	/// 表示モードの列挙型
	/// </summary>
	public enum DisPlayMode
	{
		None,		//表示無し
		Detail,		//詳細
		Friend,		//フレンド
		Result,		//結果
	}
	
	#region アクセサ
	/// <summary>
	/// キャッシュ取得(SystemText)
	/// </summary>
	protected GarbezaSystemText sysText { get { return Toolbox.Get<GarbezaSystemText>(); } }
	
	/// <summary>
	/// 表示モードゲッタ、セッタ
	/// </summary>
	public DisPlayMode IsDisplayMode{ get; set; }
	
	//ボタンのキャッシュ
	public GarbezaUIButton EquipChangeBtn { get; private set; }				//変更ボタン
	public GarbezaUIButton ReinforceBtn { get; private set; }					//補強ボタン
	public GarbezaUIButton EnhancedCostumeBtn { get; private set; }			//進化ボタン
	#endregion
	
	#region MonoBehaviourで継承したプロテクト関数
	void Awake()
	{
		InitCostumeParameter();
		
		// Starts as None, which UpdateCostumeParameter treats like Detail, because it only checks
		// for Result and Friend.
		IsDisplayMode = DisPlayMode.None;
	}
	#endregion
	
	#region Protected Functions
	
	//コスチュームのパラメータ項目を全部取得しておく
	private void InitCostumeParameter()
	{
		GameObject buf = null;
		GarbezaUIButton btnBuf = null;
		
		// インジケータスプライトオブジェクトをキャッシュ
		if( !Utility.FindChildNullCheckThrough( gameObject.transform, "IndicatorSprite", out buf)){return;}
		m_indicatorObj = buf;
	
		// ボタン類をキャッシュ
		if( !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "Change", out btnBuf) )
			return;
		
		EquipChangeBtn = btnBuf;
		
		if( !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "ReinforceButton", out btnBuf) ){return;}
	
		ReinforceBtn = btnBuf;
		
		if( !Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "EvolutionButton", out btnBuf) ){return;}

		EnhancedCostumeBtn = btnBuf;
		
		// コスチュームステータス情報をキャッシュ
		if( !Utility.FindChildNullCheck(gameObject.transform, "CostumeStatusAll", out buf) ){return;}
		
		// Each direct child is keyed by its name with "All" removed. A failed lookup returns and
		// leaves the remaining fields unset.
		foreach (Transform all in buf.transform)
		{
			GarbezaUIText garbezaBuf = null;
			//子がいない場合スキップ
			if( all.transform.childCount == 0 )
			{
				continue;
			}
			
			// 出力用の名前をセット
			Transform buf_Name = all.transform.GetChild(0);
			// The first child's parent is the child itself, so this is the child's own name.
			string name = buf_Name.parent.name;
			name = name.Replace("All","");
			
			//各ラベルをキャッシュ
			switch ( name ) 
			{
				// In this switch, groups without a "Num" label use continue. Grade breaks out
				// instead, so it also gets the "GradeNum" lookup below.
				case "CostumeName":
					if( !Utility.FindChildAndComponentNullCheck<GarbezaUIText>( all.gameObject, name, out m_name ) ){return;}
					continue;
					
				case "Rarity":
					if( !Utility.ComponentNullCheck<ItemRarityUI>( all.gameObject, out m_rarityUI ) ){return;}
					continue;
					
				case "EXP":
					if( !Utility.ComponentNullCheck<ItemExpUI>( all.gameObject, out m_expUI ) ){return;}
					continue;
					
				case "AbilityBlank":
					m_blankAbilityObj = all.gameObject;
					continue;
				
				case "Ability":
					if
					(
						 !Utility.FindChildAndComponentNullCheck<UITexture>( all.gameObject, "AbilityIcon", out m_abilityIcon ) 
						|| !Utility.FindChildAndComponentNullCheck<GarbezaUIText>( all.gameObject, "AbilityName", out m_abilityName ) 
						|| !Utility.FindChildAndComponentNullCheck<GarbezaUIText>( all.gameObject, "AbilityDetail", out m_abilityText ) 
					)
					return;
					continue;
					
				case "Grade":
					if( !Utility.FindChildAndComponentNullCheck<UISprite>( all.gameObject, "MAX", out m_gradeMax ) ){return;}
					//共通のセットの流用
					break;
			}
			// Every child reaching this point needs a label named after it plus "Num", such as
			// "HPNum", or caching stops.
			if( !Utility.FindChildAndComponentNullCheck<GarbezaUIText>( all.gameObject, name + "Num", out garbezaBuf ) ){return;}
			
			switch (name) 
			{
				case "Defense":
					m_defense = garbezaBuf;
					break;
				case "HP":
					m_hp = garbezaBuf;
					break;
				case "Grade":
					m_grade = garbezaBuf;
					break;
				case "Level":
					m_level = garbezaBuf;
					break;
			}
		}
	}
	#endregion
	
	#region Public Functions
	
	#region Icon
	
	public void InitIcon()
	{
		GameObject buf = null;
		if( !Utility.FindChildNullCheck( gameObject.transform, "IconPosition", out buf) ){return;}
		GameObject iconBuf = null;
		// An existing CostumeIconUI under IconPosition is reused, so repeated calls do not add
		// icons. Otherwise a size-L icon is created there.
		if( !Utility.FindChildNullCheckThrough( gameObject.transform, "IconPosition/CostumeIconUI", out iconBuf))
		{
			m_iconUIAll = CostumeIconUI.CreateUI( buf, BaseIconUI.ICON_TYPE.L );
		}
		else
		{
			if( !Utility.ComponentNullCheck<CostumeIconUI>( iconBuf, out m_iconUIAll ) ){return;}
		}
	}
	
	/// <summary>
	/// ステータスアイコン削除
	/// </summary>
	public void DestroyIcon()
	{
		if( m_iconUIAll == null )
		{
			Console.LogError("CostumeIconUIAll null Error",true);
		}
		m_iconUIAll.DestroyIcon();
	}
	/// <summary>
	/// ステータスアイコンの表示非表示
	/// </summary>
	/// <param name="tf">If set to <c>true</c> tf.</param>
	public void SetIconAllActive( bool tf ) 
	{
		if( m_iconUIAll == null )
		{
			Console.LogError("CostumeIconUIAll null Error",true);
		}
		m_iconUIAll.gameObject.SetActive(tf);
	}
	
	/// <summary>
	/// ステータスアイコンの表示変更
	/// </summary>
	/// <param name="tex">アイコンのテクスチャ</param>
	public void SetIconTex( Texture2D tex ) 
	{
		if( m_iconUIAll == null )
		{
			Console.LogError("CostumeIconUIAll null Error",true);
		}
		m_iconUIAll.SetIconTex( tex );
	}
	
	#endregion
	#region Text

	public void UpdateCostumeParameter( CharaStatusData sData )
	{
		if( sData == null )
		{
			return;
		}

		UpdateCostumeParameter( sData.Costume );
	}

	public void UpdateCostumeParameter( CostumeData data )
	{
		// データチェック
		if( data == null ) {
			return;
		}

		// レベル設定。レベルが最大強化可能までであれば単純にMAXに。
		int lv = data.Level;
		// A costume that cannot be base-enhanced treats its current level as the maximum, so it
		// always shows in the max color. For example, level 10 with IsBaseEnhance false shows in
		// the max color, while level 10 with IsBaseEnhance true and MaxLevel 30 shows in white.
		var maxLevel = data.IsBaseEnhance ? data.MaxLevel : data.Level;
		if (data.Level >= maxLevel) {
			lv = maxLevel;
			m_level.TextColor = GameConst.LEVEL_MAX_COLOR;
		} else {
			m_level.TextColor = Color.white;		
		}

		m_level.Text = string.Format( sysText.GetText( "txt_sys_0006" ), lv );		// レベル
		m_name.Text = data.Name;	// 名前
		m_iconUIAll.SetCostumeData( data );
		m_hp.Text = data.FixHp().ToString();
		m_defense.Text = data.FixDefense().ToString();

		//幸運度
		if(data.Luck >= 100)
		{
			//幸運は１００上限
			m_gradeMax.enabled = true;
			// Luck of 100 or more is shown only by the MAX sprite.
			m_grade.Text = string.Empty;
		}
		else
		{
			//幸運は１００上限
			m_gradeMax.enabled = false;
			// Below 100 the number is shown, colored once it reaches the costume's MaxLuck.
			m_grade.Text = string.Format("{0}", data.Luck);
			
			//幸運度が最大まで行っている時
			if( data.Luck >= data.MaxLuck)
			{
				m_grade.TextColor = GameConst.LEVEL_MAX_COLOR;
			}
			else
			{
				m_grade.TextColor = Color.white;
			}
		}
		
		if(data.Ability != null)
		{
			// アビリティテキストの内容を設定
			m_abilityName.Text = data.Ability.Name; 
			// Cleared first, so a missing icon name leaves no stale texture behind.
			m_abilityIcon.mainTexture = null;
			if( !string.IsNullOrEmpty( data.Ability.IconName ) )
			{
				// 取得したアイコンの情報を元にキャッシュされたアイコンをセットする
				m_abilityIcon.mainTexture = IconCacheLoader.AllCacheDict[data.Ability.IconName];
				// Blank ability placeholder shows when there is no ability or it has no icon name.
				m_blankAbilityObj.SetActive( false );
			} else {
				m_blankAbilityObj.SetActive( true );
			}
			m_abilityText.Text = data.Ability.Detail;
		}
		else
		{
			m_abilityName.Text = string.Empty;
			m_abilityIcon.mainTexture = null;
			m_abilityText.Text = string.Empty;
			m_blankAbilityObj.SetActive( true );
		}
		
		//表示モードが結果画面の場合は強化ボタンは置かない
		if(IsDisplayMode == DisPlayMode.Result)
		{
			// Result mode passes false to the EXP widget and uses rarity 0 instead of EvoRank. It
			// then returns before any button is touched.
			m_expUI.SetTypeExpPrm( data, false );
			m_rarityUI.SetRarity( data.Rarity, 0 );	// 0 クリスタルなし
			return;
		}
		m_expUI.SetTypeExpPrm( data, true );
		m_rarityUI.SetRarity( data.Rarity, data.EvoRank );	// 進化ランク
		
		// Friend mode shows EXP and evolution rank but leaves the buttons as they were.
		if(IsDisplayMode == DisPlayMode.Friend)
		{
			return;
		}
			
		// The evolution check needs ServiceStatus.EvoRankMax. Without it, both buttons keep their
		// previous state.
		if(StaticGameVarbs.ServiceStatus == null)
		{
			Console.LogWarning("StaticGameVarbs.ServiceStatus null",true);
			return;
		}
			
		if( data.IsBaseEnhance )
		{
			ReinforceBtn.SetEnable( true, true );
		}
		else
		{
			ReinforceBtn.SetEnable( false, true );
		}
			
		// Evolution is offered only below the service-wide max rank and only when the costume has
		// a non-zero EvolutionId.
		if( data.EvoRank == StaticGameVarbs.ServiceStatus.EvoRankMax || data.EvolutionId == 0 )
		{
			EnhancedCostumeBtn.SetEnable( false, true );
		}
		else
		{
			EnhancedCostumeBtn.SetEnable( true, true );
		}
	}
	
	#endregion
	#region Indicator

	public void SetIndicatorActive( bool tf )
	{
		if (m_indicatorObj == null) return;
		m_indicatorObj.SetActive( tf );
	}

	#endregion
	#endregion
	
	// 右上のインジケータUIゲームオブジェクト
	private GameObject m_indicatorObj;
	/// <summary>
	/// The child whose name, with "All" removed, is "AbilityBlank". It is shown when there is no
	/// ability icon to display.
	/// </summary>
	private GameObject m_blankAbilityObj;
	
	#region 新規作成用スタティック関数
	/// <summary>
	/// 親となるゲームオブジェクト( Canvasゲームオブジェクト )を指定して生成
	/// </summary>
	/// <param name="parentObj">親ゲームオブジェクト</param>
	/// <param name="name">生成ゲームオブジェクトのゲームオブジェクト名( 初期値DetailCosUI )</param>
	public static DetailCosUI CreateUI( GameObject parentObj, string name = null )
	{
		DetailCosUI rtnObj = null;
		
		// 空欄
		if( string.IsNullOrEmpty( name ) )
		{
			// A null or empty name falls back to "DetailCosUI". The prefab path ends in
			// "CostumeStatusAll".
			name = "DetailCosUI";
		}
		
		// 指定したゲームオブジェクトを使用して生成
		GameObject buff_gameObj = GarbezaUIUtility.CreateGameObject( name, parentObj, GameConst.DETAIL_RESOURCE_PATH + "CostumeStatusAll" );
		
		// null参照チェック
		if( buff_gameObj == null )
		{
			Console.LogError( "Miss DetailCosUI Create", true );
			// A null result means the prefab could not be created.
			return null;
		}
		
		// 変数にメインコンポーネントをキャッシュ
		rtnObj = Utility.SetComponent<DetailCosUI>( buff_gameObj );
		
		// メインコンポーネントを返し、終了
		return rtnObj;
	}
	#endregion
}
