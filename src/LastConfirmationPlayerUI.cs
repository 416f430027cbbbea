/*
 * Shows one character frame of a final confirmation list. The frame holds HP, grade, attack,
 * attack type, defence, ability icon and skill name, plus either a character name plate or a user
 * name with nice count and class rank. CreateUI creates the object from the prefab path and takes
 * the frame's IndexId from its name, and Awake binds the widgets, mostly under FrameBtn/Root.
 * SetOtherMode picks which name parts are visible; the UpdatePrmDisplay overloads and
 * ResetPrmDisplay then fill or clear the fields, branching on that mode. InitClassRank creates or
 * reuses the rank icon, which is updated only while it is active.
 */
using UnityEngine;

public class LastConfirmationPlayerUI : MonoBehaviour
{

	private UserNameUI m_userNameAllUI;									//!< 名前				(No2以降) UserName兼ClassRank
	private NamePlateUI m_charaNameAllUI;								//!< 名前				(No1)	  使っている奴をレンダーテクスチャで映す
	private NiceUI niceAllUI;											//!< ナイス数			(No2以降) 
	private GarbezaUIText m_hp;											//!< HP
	private GarbezaUIText m_grade;											//!< グレード
	private UISprite m_gradeMaxSprite;									//!< グレードMaxスプライト
	private GarbezaUIText m_attackNum;										//!< 攻撃力
	private GarbezaUIText m_weaponAttackType;								//!< 武器の攻撃タイプ
	private GarbezaUIText m_defence;										//!< 守備力
	
	private UITexture m_abilityIcon;									//!< アビリティ画像
	private GarbezaUIText m_skillName;										//!< スキルの名前
	
	private GameObject m_indicatorObj;									//!< 誰の項目なのか分かるように表示する弊プライト
	private ClassRankIconUI m_rankIconUI;								//!< クラスランクアイコンUI
	
	private GameObject m_blankObj;										//!< 何もないときのフレーム
	
	private GameObject m_rootObj;										//!< ルート
	
	// Use this for initialization
	void Awake()
	{
		GameObject obj = null;
		// Every later lookup is relative to this root except the indicator sprite, which is looked
		// up from this object itself.
		if( !Utility.FindChildNullCheck( gameObject.transform, "FrameBtn/Root", out m_rootObj ) ) {
			return;
		}
		//-------------------------------
		// ネームプレート( No2以降　GuestCharaNamePlateUIを取る)
		//-------------------------------	
		{
			if( !Utility.FindChildNullCheck( m_rootObj.transform, "NamePlateAll", out obj ) ) {
				return;
			}
			// The three name parts get their controller components through Utility.SetComponent on
			// the child objects found.
			m_charaNameAllUI = Utility.SetComponent<NamePlateUI>(obj);
		}
		
		//-------------------------------
		// ユーザー名
		//-------------------------------	
		{
			if( !Utility.FindChildNullCheck( m_rootObj.transform, "UserNameAll", out obj ) ) {
				return;
			}
			m_userNameAllUI = Utility.SetComponent<UserNameUI>(obj);	
		}
		//-------------------------------
		// ナイス数
		//-------------------------------	
		{
			if( !Utility.FindChildNullCheck( m_rootObj.transform, "NiceAll", out obj ) ) {
				return;
			}
			niceAllUI = Utility.SetComponent<NiceUI>(obj);
		}
		
		// The lookups are chained with ||, so the first missing child ends Awake and the later
		// fields remain null.
		if( !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( m_rootObj, "TextAll/HPAll/HPNum", out m_hp ) ||
		    !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( m_rootObj, "TextAll/GradeAll/GradeNum", out m_grade ) ||	
		    //! グレードMaxスプライト
		    !Utility.FindChildAndComponentNullCheck< UISprite >( m_rootObj, "TextAll/GradeAll/GradeMax", out m_gradeMaxSprite ) ||	
		    !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( m_rootObj, "TextAll/AttackAll/AttackNum", out m_attackNum ) ||
		    !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( m_rootObj, "TextAll/AttackTypeAll/AttackTypeLb", out m_weaponAttackType ) ||
		    !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( m_rootObj, "TextAll/DefenceAll/DefenceNum", out m_defence ) ||
		    //! アビリティ
		    !Utility.FindChildAndComponentNullCheck< UITexture >( m_rootObj, "TextAll/AbilityAll/AbilityIcon", out m_abilityIcon ) ||
		    !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( m_rootObj, "TextAll/SkillAll/SkillName", out m_skillName ) ||
		    //! 選択表示スプライト
		    !Utility.FindChildNullCheck( gameObject.transform, "IndicatorSprite", out m_indicatorObj ) ||
		    //! 空フレーム
		    !Utility.FindChildNullCheck( m_rootObj.transform, "BlankAll", out m_blankObj )
		  ) {
			return;
		}
		
		// The indicator starts hidden until SetIndicatorActive turns it on.
		m_indicatorObj.SetActive(false);
		
	}
	
	
	/// <summary>
	/// クラスランクIconの初期化
	/// LastConfMan.csから呼び出される
	/// </summary>
	public void InitClassRank()
	{
		///! ClassRankIconUI
		GameObject parentObj;
		bool flag = false;
		
		// Relies on Awake having set m_rootObj.
		flag = Utility.FindChildNullCheck( m_rootObj.transform, "ClassRankPosition", out parentObj );
		if( !flag ) {
			return;
		}
		
		Transform classRankIconUI;
		// An existing ClassRankIconUI child is reused, so repeated calls do not add more icons;
		// otherwise one is created under ClassRankPosition.
		if( ( classRankIconUI = parentObj.transform.FindChild( "ClassRankIconUI" ) ) == null ) {
			m_rankIconUI = ClassRankIconUI.CreateUI( parentObj, null );
		} else {
			ClassRankIconUI rankIconUI;
			if ( Utility.ComponentNullCheck<ClassRankIconUI>( classRankIconUI.gameObject, out rankIconUI ) ) {
				m_rankIconUI = rankIconUI;
			}
		}
		
		// The icon's depth is derived from the parent's local z position.
		m_rankIconUI.ZtoDepth( parentObj.transform.localPosition.z );
	}
	
	
	/// <summary>
	/// 自分か他人かを判別する
	/// </summary>
	/// <param name="tf">If set to <c>true</c> th.</param>
	public void SetOtherMode( bool tf )
	{
		IsOtherMode = tf;
		// Own mode shows the numbered character name plate and hides the user name, nice count and
		// rank icon; other mode does the reverse. The rank icon is null until InitClassRank has
		// run, hence the null checks.
		if( !IsOtherMode ) {
			m_userNameAllUI.gameObject.SetActive(false);
			niceAllUI.gameObject.SetActive(false);
			m_charaNameAllUI.gameObject.SetActive(true);
			m_charaNameAllUI.SetNumberUI( IndexId );			
			if( m_rankIconUI != null ) {
				m_rankIconUI.gameObject.SetActive(false);
			}
		} else {
			m_charaNameAllUI.gameObject.SetActive(false);
			niceAllUI.gameObject.SetActive(true);
			m_userNameAllUI.gameObject.SetActive(true);
			m_userNameAllUI.SetNumberUI( IndexId );
			if( m_rankIconUI != null ) {
				m_rankIconUI.gameObject.SetActive(true);
			}
		}
	}
	
	
	/// <summary>
	/// ステータスの表示を変更(未選択状態)
	/// </summary>
	/// <param name="data">Data.</param>
	public void UpdatePrmDisplay( CharaStatusData data )
	{
		m_hp.Text = data.Chara.NowHp.ToString();
		m_attackNum.Text = data.Chara.NowAttack.ToString();
		m_weaponAttackType.Text = WeaponData.GetAttackType( data.Weapon.AttackType );
		
		m_defence.Text = data.Chara.NowDefense.ToString();
	
		m_skillName.Text = data.Skill.Name;
		
		// The name part that receives data follows the mode last set by SetOtherMode.
		if( !IsOtherMode ) {
			m_charaNameAllUI.UpdatePrmDisplay( data.Chara.Name );
		} else {
			m_userNameAllUI.UpdatePrmDisplay( data.User );
			niceAllUI.UpdatePrmDisplay( data.User.Nice );
		}
		// A grade of 200 or more shows the max sprite with empty text. Below that, the grade is
		// colored as maxed once it reaches the combined weapon and costume MaxLuck; for example,
		// 100 plus 80 gives a limit of 180.
		if( data.Grade >= 200 )
		{
			m_gradeMaxSprite.enabled = true;
			m_grade.Text = string.Empty;
		}
		else
		{
			m_gradeMaxSprite.enabled = false;
			m_grade.Text = string.Format( "{0}",  data.Grade );
			if ( data.Grade >= ( data.Weapon.MaxLuck + data.Costume.MaxLuck ) ) {
				m_grade.TextColor = GameConst.LEVEL_MAX_COLOR;
			} else{
				m_grade.TextColor = Color.white;
			}
		}
		
		// Ability textures come from the icon cache, keyed by icon name; an empty name clears the
		// texture.
		if( !string.IsNullOrEmpty( data.Costume.Ability.IconName ) ) {
			m_abilityIcon.mainTexture = IconCacheLoader.AllCacheDict[ data.Costume.Ability.IconName ];
		} else {
			m_abilityIcon.mainTexture = null;
		}
		
		//! ランク
		if( m_rankIconUI != null && m_rankIconUI.gameObject.activeInHierarchy ) {
			m_rankIconUI.SetClassRankData( data.User.MyBpRank );
		}
		
	}
	
	
	/// <summary>
	/// ステータスの表示を変更(デバッグ用)
	/// </summary>
	/// <param name="data">Data.</param>
	public void UpdatePrmDisplay( MultiSendData sData, MultiCharacterData data )
	{
		// Unlike the other overload, this one writes the user name and nice count whatever the
		// mode is.
		m_hp.Text = data.Hp.ToString();
		m_attackNum.Text = data.Attack.ToString();
		m_weaponAttackType.Text = data.WeaponAttackType;
		
		m_defence.Text = data.Defense.ToString();
		
		m_skillName.Text = data.SkillName;
		
		m_userNameAllUI.UpdatePrmDisplay( sData.UserName, sData.UserLevel );
		
		niceAllUI.UpdatePrmDisplay( sData.UserNiceCount );
			
		// Uses the same 200 threshold as above, but the grade limit here is data.LuckMax directly.
		if( data.Luck >= 200 )
		{
			SetGradeMaxSpriteEnabled( true );
			m_grade.Text = string.Empty;
		}
		else
		{
			SetGradeMaxSpriteEnabled( false );
			m_grade.Text = string.Format( "{0}",  data.Luck );
			if ( data.Luck >= data.LuckMax ) {
				m_grade.TextColor = GameConst.LEVEL_MAX_COLOR;
			} else{
				m_grade.TextColor = Color.white;
			}
		}
		
		if( !string.IsNullOrEmpty( data.Ability ) ) {
			m_abilityIcon.mainTexture = IconCacheLoader.AllCacheDict[ data.Ability ];
		} else {
			m_abilityIcon.mainTexture = null;
		}
		
		//! ランク
		if( m_rankIconUI != null && m_rankIconUI.gameObject.activeInHierarchy ) {
			// The rank texture name comes from the battle rank master entry for the sent class
			// rank.
			PvP.BattleRankData rankData = PvP.BattleRankMaster.GetRankData( sData.ClassRank  );
			m_rankIconUI.SetCacheIconTex( rankData.TexName ) ;
		}
		
		
	}
	
	
	/// <summary>
	/// ステータスの表示を非表示かにする
	/// </summary>
	public void ResetPrmDisplay()
	{
		// Clears every text field to empty. For the grade, the max sprite is hidden and the grade
		// label object is reactivated.
		string deaultValue = string.Empty;
		
		m_hp.Text = deaultValue;
		m_attackNum.Text = deaultValue;
		m_weaponAttackType.Text = deaultValue;
		
		m_defence.Text = deaultValue;

		m_skillName.Text = deaultValue;
		
		if ( !IsOtherMode ) {
			m_charaNameAllUI.ResetPrmDisplay();
		} else {
			m_userNameAllUI.ResetPrmDisplay();
			niceAllUI.ResetPrmDisplay();
		}
		
		m_abilityIcon.mainTexture = null;
		
		SetGradeMaxSpriteEnabled( false );
		m_grade.gameObject.gameObject.SetActive(true);
		m_grade.Text = deaultValue;
		
		//! ランク
		if( m_rankIconUI != null && m_rankIconUI.gameObject.activeInHierarchy ) {
			m_rankIconUI.ResetIcon();
		}
	}
	
	
	/// <summary>
	/// 一番したのIndicatorSpriteの表示非表示を切り替える
	/// </summary>
	/// <param name="tf">If set to <c>true</c> th.</param>
	public void SetIndicatorActive( bool tf )
	{
		// Null when Awake stopped before reaching this lookup; the same holds for the other two
		// setters below.
		if ( m_indicatorObj == null ) {
			return;
		}
		
		m_indicatorObj.SetActive( tf );
	}
	
	//! グレードMaxか否か
	public void SetGradeMaxSpriteEnabled( bool tf )
	{
		if( m_gradeMaxSprite == null ) {
			return;
		}
		
		m_gradeMaxSprite.enabled = tf;
	}
	
	//! 空フレームの表示非表示を切り替える
	public void SetBlankActive( bool a_value )
	{
		if( m_blankObj == null ) {
			return;
		}
		
		m_blankObj.SetActive( a_value );
	}
	
	
	/// <summary>
	/// UI 自作
	/// 動的自動生成はこれしか使っちゃ駄目だよ
	/// </summary>
	/// <param name="parentObj">Parent object.</param>
	public static LastConfirmationPlayerUI CreateUI( GameObject parentObj, string name = "LastConfirmationPlayerUI_00" ) 
	{
		LastConfirmationPlayerUI obj = null;
		GameObject	retobj = GarbezaUIUtility.CreateGameObject( name,
		                                                     parentObj ,GameConst.LASTCONFIRMATION_RESOURCE_PATH + "LastConfirmationPlayerUI");
		if ( retobj == null ) {
			Console.LogError( "Miss LastConfirmationPlayerUI Create", true );
			return null;
		}
		
		// The created object's name must split on '_' into exactly two parts. The default
		// LastConfirmationPlayerUI_00 gives IndexId 0, while a name with no underscore, or with
		// more than one, logs an error and returns null.
		string[] splitdata = retobj.name.Split( new char[] {'_'} );
		
		if( splitdata.Length != 2 ) {
			Console.LogError( "Select Chara Split Error", true );
			return null;
		}
		
		obj = Utility.SetComponent< LastConfirmationPlayerUI >( retobj );
		
		// int.Parse throws if the part after the underscore is not an integer.
		obj.IndexId = int.Parse( splitdata[ 1 ] );
		
		return obj;
	}
	
	
	private bool IsOtherMode;											//!< 他人（ guest ）のフレンドか否
	
	private int IndexId;												//!< 登場順ID
	
}
