/*
 * Plain property bag describing one quest: its age and ID, titles, stamina cost, type and state,
 * item list, map, BGM and story IDs, follow-on stage and quest IDs, play restriction, description
 * and URLs, and further integer settings; it has no logic.
 */
using System.Collections.Generic;

public class QuestData
{
  public AgeType Age { get; set; }
  public int Id { get; set; }
  public string Title { get; set; }
  public string LockTitle { get; set; }
  public int StaminaCost { get; set; }
  public QuestType Type { get; set; }
  public QuestState State { get; set; }
  public List<ItemData> ItemList { get; set; }
  public string MapId { get; set; }
  public string BgmId { get; set; }
  public string StoryId { get; set; }
  public int NextStageId { get; set; }
  public bool SightEnabled { get; set; }
  public bool IsGestClear { get; set; }
  public List<int> NextQuestIds { get; set; }
  public LimitedPlayType OnlyPlayType { get; set; }
  public string Description { get; set; }
  public string TargetBannerUrl { get; set; }
  public string DetailLinkUrl { get; set; }
  public int fEnemyRivive { get; set; }
  public int[] SummonOrderList { get; set; }
  public int AiChangeTimer { get; set; }
  public int NormaTime { get; set; }
}
