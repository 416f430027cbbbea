/// <summary>
/// Plain property bag tying a stage to its quest and event: their IDs, age, names, map, normal and
/// event difficulty, play types before and after, and clear, unlock and host flags; it has no
/// logic.
/// </summary>
public class StageQuestData
{
  public AgeType Age { get; set; }
  public int StageId { get; set; }
  public int QuestId { get; set; }
  public int EventId { get; set; }
  public string StageName { get; set; }
  public string Title { get; set; }
  public string MapId { get; set; }
  public QuestDifficulty Difficulty { get; set; }
  public QuestDifficulty EventDifficulty { get; set; }
  public bool fEvent { get; set; }
  public PlayType PlayType { get; set; }
  public bool FirstClear { get; set; }
  public OpenQuestType OpenQuestType { get; set; }
  public bool IsPvPUnlock { get; set; }
  public PlayType AfterPlayType { get; set; }
  public bool IsAfterCoopHost { get; set; }
}
