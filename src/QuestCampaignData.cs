/*
 * Plain holder of a quest campaign's type, title, seconds count, and the ages and difficulties it
 * lists.
 */
using System.Collections.Generic;

public class QuestCampaignData
{
  public CampaignType Type { get; set; }
  public string Title { get; set; }
  public int LeftSecCount { get; set; }
  public List<AgeType> AgeList { get; set; }
  public List<QuestDifficulty> DifficultyList { get; set; }
}
