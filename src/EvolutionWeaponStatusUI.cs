/*
 * Shows a weapon's stats beside those of its evolution result, in before and after columns. Awake
 * finds each stat group under WeaponStatus and the Before and After children in it, storing them
 * in two StatusUI instances, and marks the component ready only when every lookup succeeds.
 * Initialize reads the selected weapon and, when StaticGameVarbs.EvolutionItem is set, that item's
 * weapon. With no evolution item the after texts are emptied and the after grade is set from
 * zeros. Grades go through SetGradeUI, which switches between a max sprite and number text.
 */
using UnityEngine;

//! 進化用武器ステータス
public class EvolutionWeaponStatusUI : MonoBehaviour
{
	/// <summary>
	/// Set at the end of Awake, only after every text and sprite was found.
	/// </summary>
	private bool m_isCanInitialize = false;
	
	//! 初期化
	public void Initialize()
	{
		if ( !m_isCanInitialize ) {
			Console.LogError( "Not Start Initialize ", true );
			return;
		}
		
		WeaponData weaponData = StaticGameVarbs.SelectItem.Weapon;
		// A missing evolution item leaves evolutionData null, and the after fields below are then
		// emptied instead of filled.
		WeaponData evolutionData = ( StaticGameVarbs.EvolutionItem != null ) ? StaticGameVarbs.EvolutionItem.Weapon : null;
		
		//==================================================
		// 攻撃力を入れる
		//==================================================
		//! 攻撃力は現レベルで計算。進化は進化した先の攻撃力
		var attack = weaponData.FixAttack();
		m_beforeStatusUI.m_attackText.Text = string.Format( "{0}", attack );
		if ( evolutionData != null ) {
			var evolutionAttack = evolutionData.FixAttack();
			m_afterStatusUI.m_attackText.Text = string.Format( "{0}", evolutionAttack );
			// 補正後をfloatで比較しない理由は、ちょぴっとでも向上していればいいから
			Utility.SetStatusTextColor<int>( attack, evolutionAttack, m_afterStatusUI.m_attackText );
		} else {
			m_afterStatusUI.m_attackText.Text = string.Empty;
		}
		
		//==================================================
		// 攻撃間隔を入れる
		//==================================================
		m_beforeStatusUI.m_attackSpeedText.Text = string.Format( "{0}", weaponData.AttackSpanFrame );
		if ( evolutionData != null ) {
			m_afterStatusUI.m_attackSpeedText.Text = string.Format( "{0}", evolutionData.AttackSpanFrame );
		} else {
			m_afterStatusUI.m_attackSpeedText.Text = string.Empty;
		}
		
		//==================================================
		// 攻撃の種類を入れる
		//==================================================
		m_beforeStatusUI.m_attackTypeText.Text = weaponData.GetAttackType();
		if ( evolutionData != null ) {
			m_afterStatusUI.m_attackTypeText.Text = evolutionData.GetAttackType();
		} else {
			m_afterStatusUI.m_attackTypeText.Text = string.Empty;
		}
		
		//==================================================
		// 射程を入れる
		//==================================================
		m_beforeStatusUI.m_rangeText.Text = string.Format( "{0}", weaponData.Range );
		if ( evolutionData != null ) {
			m_afterStatusUI.m_rangeText.Text = string.Format( "{0}", evolutionData.Range );
		} else {
			m_afterStatusUI.m_rangeText.Text = string.Empty;
		}
		
		//==================================================
		// グレードを入れる
		//==================================================
		SetGradeUI( weaponData.Luck, weaponData.MaxLuck, false, m_beforeStatusUI );
		if ( evolutionData != null ) {
			// The after column's maximum is highlighted only when evolving raises MaxLuck
			// strictly; an equal maximum stays white.
			var maxLuckIsUp = ( evolutionData.MaxLuck > weaponData.MaxLuck );
			SetGradeUI( evolutionData.Luck, evolutionData.MaxLuck, maxLuckIsUp, m_afterStatusUI );
		} else {
			// With no evolution item the after grade shows 0 of 0, and since 0 >= 0 the grade text
			// takes LEVEL_MAX_COLOR.
			SetGradeUI( 0, 0, false, m_afterStatusUI );
		}

        //==================================================
		// SP攻撃を入れる
		//==================================================
		m_beforeStatusUI.m_spAttackText.Text = weaponData.GetSpAtkText() ;
		if ( evolutionData != null ) {
			m_afterStatusUI.m_spAttackText.Text = evolutionData.GetSpAtkText();
		} else {
			m_afterStatusUI.m_spAttackText.Text = string.Empty;
		}
	}
	
	//! グレードUI入れ
	private void SetGradeUI( int grade, int gradeMax, bool isGradeMaxLimitUp, StatusUI ui )
	{
		// A grade of 100 or more shows the max sprite and makes the three texts transparent rather
		// than deactivating them, so their previous values remain but are invisible.
		if( grade >= 100 )
		{
			//! 最大レベルに到達しています
			ui.m_gradeMaxSprite.enabled = true;
			ui.m_gradeText.TextAlpha = 0f;
			ui.m_gradeSlash.TextAlpha = 0f;
			ui.m_gradeMaxText.TextAlpha = 0f;
		}
		else
		{
			//! 最大レベルに未達です
			ui.m_gradeMaxSprite.enabled = false;
			ui.m_gradeText.TextAlpha = 1f;
			ui.m_gradeSlash.TextAlpha = 1f;
			ui.m_gradeMaxText.TextAlpha = 1f;
			ui.m_gradeMaxText.Text = string.Format( "{0}", gradeMax );
			ui.m_gradeMaxText.TextColor = ( isGradeMaxLimitUp ) ? GameConst.STATUS_UP_COLOR : Color.white;
			// Reaching the current maximum, e.g. grade 30 of max 30, colors the grade with
			// LEVEL_MAX_COLOR; below it, the grade stays white.
			if ( grade >= gradeMax ){
				ui.m_gradeText.Text = string.Format( "{0}", grade );
				ui.m_gradeText.TextColor = GameConst.LEVEL_MAX_COLOR;
			} else {
				ui.m_gradeText.Text = string.Format( "{0}", grade );
				ui.m_gradeText.TextColor = Color.white;
			}
		}
	}
	
	/// <summary>
	/// Holds the widgets of one column, so the same filling code serves both the before and after
	/// sides.
	/// </summary>
	private class StatusUI
	{
		public GarbezaUIText m_attackText;
		public GarbezaUIText m_attackSpeedText;
		public GarbezaUIText m_attackTypeText;
		public GarbezaUIText m_rangeText;
		public GarbezaUIText m_gradeText;
		public GarbezaUIText m_gradeSlash;
		public GarbezaUIText m_gradeMaxText;
		public UISprite m_gradeMaxSprite;
        public GarbezaUIText m_spAttackText;
    }
	
	/// <summary>
	/// Both instances exist from construction; Awake only fills their fields.
	/// </summary>
	private StatusUI m_beforeStatusUI = new StatusUI();
	private StatusUI m_afterStatusUI = new StatusUI();
	
	//==================================================
	
	private void Awake()
	{
		//==================================================
		// UIを取得する
		//==================================================
		GameObject ownerGrameObj;
		//==================================================
		// 攻撃力
		//==================================================
		if ( !Utility.FindChildNullCheck( transform, "WeaponStatus/AttackAll", out ownerGrameObj ) ) {
			return;
		}
		// The || chain short-circuits, so once one lookup fails the later ones are not attempted.
		if ( !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( ownerGrameObj, "AttackBefore", out m_beforeStatusUI.m_attackText ) ||
		     !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( ownerGrameObj, "AttackAfter", out m_afterStatusUI.m_attackText ) 
		   ) {
			return;
		}
		
		//==================================================
		// 攻撃間隔
		//==================================================
		if ( !Utility.FindChildNullCheck( transform, "WeaponStatus/AttackSpeedAll", out ownerGrameObj ) ) {
			return;
		}
		if ( !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( ownerGrameObj, "AttackSpeedBefore", out m_beforeStatusUI.m_attackSpeedText ) ||
		     !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( ownerGrameObj, "AttackSpeedAfter", out m_afterStatusUI.m_attackSpeedText ) ) {
			return;
		}
		
		//==================================================
		// 攻撃の種類
		//==================================================
		if ( !Utility.FindChildNullCheck( transform, "WeaponStatus/AttackTypeAll", out ownerGrameObj ) ) {
			return;
		}
		if ( !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( ownerGrameObj, "AttackTypeBefore", out m_beforeStatusUI.m_attackTypeText ) ||
		     !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( ownerGrameObj, "AttackTypeAfter", out m_afterStatusUI.m_attackTypeText ) ) {
			return;
		}
		
		//==================================================
		// 射程
		//==================================================
		if ( !Utility.FindChildNullCheck( transform, "WeaponStatus/RangeAll", out ownerGrameObj ) ) {
			return;
		}
		if ( !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( ownerGrameObj, "RangeBefore", out m_beforeStatusUI.m_rangeText ) ||
		     !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( ownerGrameObj, "RangeAfter", out m_afterStatusUI.m_rangeText ) ) {
			return;
		}
		
		//==================================================
		// グレード
		//==================================================
		if ( !Utility.FindChildNullCheck( transform, "WeaponStatus/Grade", out ownerGrameObj ) ) {
			return;
		}
		//! Before
		if ( !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( ownerGrameObj, "GradeBefore", out m_beforeStatusUI.m_gradeText ) ||
		     !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( ownerGrameObj, "SlashBefore", out m_beforeStatusUI.m_gradeSlash ) ||
		     !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( ownerGrameObj, "GradeMaxValueBefore", out m_beforeStatusUI.m_gradeMaxText ) ||
		     !Utility.FindChildAndComponentNullCheck< UISprite >( ownerGrameObj, "MaxBefore", out m_beforeStatusUI.m_gradeMaxSprite )  
		   ) {
			return;
		}
		//! After
		if ( !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( ownerGrameObj, "GradeAfter", out m_afterStatusUI.m_gradeText ) ||
		     !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( ownerGrameObj, "SlashAfter", out m_afterStatusUI.m_gradeSlash ) ||
		     !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( ownerGrameObj, "GradeMaxValueAfter", out m_afterStatusUI.m_gradeMaxText ) ||
		     !Utility.FindChildAndComponentNullCheck< UISprite >( ownerGrameObj, "MaxAfter", out m_afterStatusUI.m_gradeMaxSprite )  
		   ) {
			return;
		}

        //==================================================
		// SP攻撃
		//==================================================
		if ( !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( gameObject, "WeaponStatus/SP/SPAttackBefore", out m_beforeStatusUI.m_spAttackText ) ||
		     !Utility.FindChildAndComponentNullCheck< GarbezaUIText >( gameObject, "WeaponStatus/SP/SPAttackAfter", out m_afterStatusUI.m_spAttackText ) ) {
			return;
		}
		
		//! 正常にAwakeが終わったのでInitializeを行かせてよい
		m_isCanInitialize = true;
	}
}
