using System.Collections.Generic;

/// <summary>
/// One character of the battleWinResult reply: its player, levels, experience, stats before and
/// after, luck rewards and newly learned skills.
/// </summary>
public class ResultCharaData
{
	public ResultUserData User { get; set; }
	public int Id { get; set; }
	public string Name { get; set; }
	public string ModelId { get; set; }
	public string IconName { get; set; }
	public AgeType Age { get; set; }
	public GenderType Gender { get; set; }
	public int OldLv { get; set; }
	public int CapMaxLv { get; set; }
	public int Luck { get; set; }
	public int[] LuckRewards { get; set; }
	public int BaseExp { get; set; }
	public int LastExp { get; set; }
	/// <summary>
	/// Experience thresholds from the old level's band to the new level's band: [0] and [1] bound the
	/// old level, the last two the new one.
	/// </summary>
	public int[] TargetExpList { get; set; }
	// The stats are kept as the server's text.
	public string OldHp { get; set; }
	public string NewHp { get; set; }
	public string OldAtk { get; set; }
	public string NewAtk { get; set; }
	public string OldDef { get; set; }
	public string NewDef { get; set; }
	/// <summary>
	/// Skill id to how it was learned; null when none was.
	/// </summary>
	public Dictionary<string, SkillData.LearningType> LearningSkillIds { get; set; }
	public bool IsBattleMember { get; set; }
}
