/*
 * Builds body and head clip names from gender, weapon and animation type, and keeps a running
 * order for the three attack animations. The six orderings of 1, 2 and 3 are arranged into six
 * lists, each holding them in a different order and keyed 1 to 6. Construct picks a list,
 * GetAnimationName reads the next attack number from it, and ForwardAttackAnimNo advances through
 * it, wrapping after 18 numbers. GetCurrentAttackAnimNo reads the position saved at the last
 * advance, which is the attack just returned.
 */
using System.Collections.Generic;

/// <summary>
/// キャラ攻撃アニメーションパターンクラスです。
/// </summary>
public class CharacterAnimationPattern
{
	#region const
	/// <summary>
    /// 攻撃アニメーションパターン1
    /// </summary>
	private static readonly int[] attackPattern1 = { 1, 2, 3 };
	/// <summary>
    /// 攻撃アニメーションパターン2
    /// </summary>
	private static readonly int[] attackPattern2 = { 1, 3, 2 };
	/// <summary>
    /// 攻撃アニメーションパターン3
    /// </summary>
	private static readonly int[] attackPattern3 = { 2, 1, 3 };
	/// <summary>
    /// 攻撃アニメーションパターン4
    /// </summary>
	private static readonly int[] attackPattern4 = { 2, 3, 1 };
	/// <summary>
    /// 攻撃アニメーションパターン5
    /// </summary>
	private static readonly int[] attackPattern5 = { 3, 1, 2 };
	/// <summary>
    /// 攻撃アニメーションパターン6
    /// </summary>
	private static readonly int[] attackPattern6 = { 3, 2, 1 };
	
	/// <summary>
    /// 攻撃アニメーションパターンリスト1
    /// </summary>
	private static readonly List<int[]> pattern1List = new List<int[]>()
	{
		attackPattern1, attackPattern3, attackPattern5, 
		attackPattern2, attackPattern4, attackPattern6
	};
	/// <summary>
    /// 攻撃アニメーションパターンリスト2
    /// </summary>
	private static readonly List<int[]> pattern2List = new List<int[]>()
	{
		attackPattern6, attackPattern4, attackPattern2,
		attackPattern1, attackPattern3, attackPattern5
	};
	/// <summary>
    /// 攻撃アニメーションパターンリスト3
    /// </summary>
	private static readonly List<int[]> pattern3List = new List<int[]>()
	{
		attackPattern3, attackPattern1, attackPattern6,
		attackPattern2, attackPattern5, attackPattern4
	};
	/// <summary>
    /// 攻撃アニメーションパターンリスト4
    /// </summary>
	private static readonly List<int[]> pattern4List = new List<int[]>()
	{
		attackPattern4, attackPattern3, attackPattern6,
		attackPattern5, attackPattern2, attackPattern1
	};
	/// <summary>
    /// 攻撃アニメーションパターンリスト5
    /// </summary>
	private static readonly List<int[]> pattern5List = new List<int[]>()
	{
		attackPattern5, attackPattern6, attackPattern1,
		attackPattern2, attackPattern3, attackPattern4
	};
	/// <summary>
    /// 攻撃アニメーションパターンリスト6
    /// </summary>
	private static readonly List<int[]> pattern6List = new List<int[]>()
	{
		attackPattern6, attackPattern1, attackPattern5,
		attackPattern2, attackPattern4, attackPattern3
	};
		
	#endregion const

	/// <summary>
    /// パターンリストを格納したパターン辞書
    /// </summary>
	private Dictionary<int, List<int[]>> patternDict = new Dictionary<int, List<int[]>>(){
		{1, pattern1List}, 
		{2, pattern2List},
		{3, pattern3List}, 
		{4, pattern4List}, 
		{5, pattern5List}, 
		{6, pattern6List}
	}; 

	/// <summary>
    /// 攻撃アニメパターンの決定番号
    /// </summary>
	private int attackPatternNo = 1;
	/// <summary>
    /// 攻撃アニメのインデックス
    /// </summary>
	private int attackNoIndex = 0;
	/// <summary>
    /// 攻撃アニメの判定用パターンのインデックス
    /// </summary>
	private int attackPatternIndex = 0;
	
	/// <summary>
    /// 予め進めておく一時的なインデックスアクセス用
    /// </summary>
	private int tempAttackNoIndex = 0;
	/// <summary>
	/// Together with tempAttackNoIndex, this records the position that was read just before the
	/// last ForwardAttackAnimNo.
	/// </summary>
	private int tempAttackPatternIndex = 0;
	
	/// <summary>
	/// Clip base name used for AnimationType.Skill.
	/// </summary>
	private string skillAnimName;
	
	/// <summary>
	/// patternNo must be a dictionary key from 1 to 6, or the next lookup throws
	/// KeyNotFoundException. The running indices are kept, so the position carries over into the
	/// new list.
	/// </summary>
	public void Construct(int patternNo, string skillAnimName) {
		attackPatternNo = patternNo;
		this.skillAnimName = skillAnimName;
	}
	
	// スキル時はこちら
	public int GetCurrentAttackAnimNo() {
		// Before any ForwardAttackAnimNo call the saved indices are 0, so this returns the first
		// number of the chosen list's first ordering.
		var attackPatterns = patternDict[attackPatternNo];
		var changeAttackList = attackPatterns[tempAttackPatternIndex];
		int attacknumber = changeAttackList[tempAttackNoIndex];
		return attacknumber;
	}
	// 普通の描画はこちら
	private int GetAttackAnimNo() {
		var attackPatterns = patternDict[attackPatternNo];
		var changeAttackList = attackPatterns[attackPatternIndex];
		int attacknumber = changeAttackList[attackNoIndex];
		return attacknumber;
	}
	
	// 次回に使用するパターンを予約しておく
	public void ForwardAttackAnimNo() {
		
		// Saves the position being left, then steps one number forward. It moves to the next
		// ordering after three numbers and back to the first after six orderings. For pattern 1
		// the sequence is 1,2,3, 2,1,3, 3,1,2, 1,3,2, 2,3,1, 3,2,1, and then it repeats.
		tempAttackNoIndex = attackNoIndex;
		tempAttackPatternIndex = attackPatternIndex;
		
		attackNoIndex++;
		// Lengths are taken from attackPattern1 and pattern1List, and every ordering here has 3
		// entries and every list 6.
		if(attackNoIndex == attackPattern1.Length){
			attackNoIndex = 0;
			attackPatternIndex++;
			if(attackPatternIndex == pattern1List.Count){
				attackPatternIndex = 0;
			}
		}
	}
	// アニメーション名取得
	public void GetAnimationName(GenderType genderType, WeaponType weapType, AnimationType animType, string charaID, IdleAnimType idleType, ref string bodyName, ref string headName, bool forwardIndex = true) {
		
		// Each name is the weapon prefix, then the gender prefix, then the clip name, with the
		// head clip taking an _h suffix.
		string genderPrefix = GetGenderPrefix(genderType);
		string weapPrefix = GetWeaponPrefix(weapType);
		
		// ホーム画面待機はちょっと特殊(古い処理はCM時にここから探して確認したアニメーション名がここに記載されている場合があります
		// 気をつけましょう
		if(weapType == WeaponType.None) {
			// Without a weapon, only the home idle, ExIdle and Evolution types set a name. Any
			// other type leaves bodyName as passed in, and headName becomes bodyName plus _h
			// either way.
			switch(animType) 
			{
				case AnimationType.HomeIdle1_1:
					bodyName = weapPrefix + genderPrefix + "idle1_1";
					break;
				case AnimationType.HomeIdle2_1:
					bodyName = weapPrefix + genderPrefix + "idle2_1";
					break;
				case AnimationType.HomeIdle1_2:
					bodyName = weapPrefix + genderPrefix + "idle1_2";
					break;
				case AnimationType.HomeIdle2_2:
					bodyName = weapPrefix + genderPrefix + "idle2_2";
					break;
				case AnimationType.HomeIdle1_3:
					bodyName = weapPrefix + genderPrefix + "idle1_3";
					break;
				case AnimationType.HomeIdle2_3:
					bodyName = weapPrefix + genderPrefix + "idle2_3";
					break;
				
				case AnimationType.ExIdle:
					bodyName = weapPrefix + genderPrefix + "idle3_1";
					break;
				case AnimationType.Evolution:
					bodyName = weapPrefix + genderPrefix + "idle4_1";
					break;
			}
			headName = bodyName + "_h";
			return;
		}
		
		switch(animType)
		{
			case AnimationType.Attack:
			{
				// The number is read before the index moves, so with forwardIndex false the next
				// call returns the same attack. For number 2 the body is the prefixes plus attack2
				// and the head the prefixes plus attack2_h.
				int atknumber = GetAttackAnimNo();
				if(forwardIndex == true) ForwardAttackAnimNo();
				
				headName = weapPrefix + genderPrefix + GetRandomAttackName(atknumber, false);
				bodyName = weapPrefix + genderPrefix + GetRandomAttackName(atknumber, true);
			}
			break;
			case AnimationType.Idle:
			{
				headName = weapPrefix + genderPrefix + "idle_h";
				bodyName = weapPrefix + genderPrefix + "idle";
			}
			break;
			
			case AnimationType.Run:
			{
				headName = weapPrefix + genderPrefix + "run_h";
				bodyName = weapPrefix + genderPrefix + "run";
			}
			break;
			
			case AnimationType.Die:
			{
				headName = weapPrefix + genderPrefix + "die_h";
				bodyName = weapPrefix + genderPrefix + "die";
			}
			break;
			
			case AnimationType.Win1:
			{
				headName = weapPrefix + genderPrefix + "win1_h";
				bodyName = weapPrefix + genderPrefix + "win1";
			}
			break;
			
			case AnimationType.Win2:
			{
				headName = weapPrefix + genderPrefix + "win2_h";
				bodyName = weapPrefix + genderPrefix + "win2";
			}
			break;
			
			case AnimationType.Lose1:
			{
				headName = weapPrefix + genderPrefix + "lose1_h";
				bodyName = weapPrefix + genderPrefix + "lose1";
			}
			break;
			
			case AnimationType.Lose2:
			{
				headName = weapPrefix + genderPrefix + "lose2_h";
				bodyName = weapPrefix + genderPrefix + "lose2";
			}
			break;
			
			// Skill, CreateHeart and OpenPandora use the no-weapon prefix whatever weapType is.
			// Types with no case here leave both names as passed in.
			case AnimationType.Skill:
			{
				headName = GetWeaponPrefix(WeaponType.None) + genderPrefix + skillAnimName + "_h";
				bodyName = GetWeaponPrefix(WeaponType.None) + genderPrefix + skillAnimName;
			}
			break;
			
			case AnimationType.CreateHeart:
			{
				headName = GetWeaponPrefix(WeaponType.None) + genderPrefix + "create_h";
				bodyName = GetWeaponPrefix(WeaponType.None) + genderPrefix + "create";
			}
			break;
			
			case AnimationType.OpenPandora:
			{
				headName = GetWeaponPrefix(WeaponType.None) + genderPrefix + "open_h";
				bodyName = GetWeaponPrefix(WeaponType.None) + genderPrefix + "open";
			}
			break;
		}
	}
	
	// アタック用のアニメーション名を返す
	public string GetRandomAttackName(int suf, bool isBody) {
		// suf is appended as its decimal text, so 3 gives attack3 or attack3_h.
		string result = "attack";
		
		if(isBody == true) {
			return result + suf.ToString();
		} else {
			return result + suf.ToString() + "_h";
		}
	}
	
	// 性別ごとのプレフィックス文字列を取得する
	public string GetGenderPrefix(GenderType gender)
	{
		return ModelStaticData.GetGenderPrefix(gender);
	}
	// 武器ごとのプレフィックス文字列を取得
	public string GetWeaponPrefix(WeaponType weapType)
	{
		// The underscore separates the weapon prefix from the gender prefix that follows it.
		return ModelStaticData.GetCharaAnimPrefix(weapType) + "_";
	}
}
