/// <summary>
/// Plain holder for a displayed stage's age, ID, texts, state and quest.
/// </summary>
public class StageShowData
{
  public AgeType Age { get; set; }
  public int Id { get; set; }
  public string Name { get; set; }
  public string Detail { get; set; }
  public StageMaster.State State { get; set; }
  public QuestData Quest { get; set; }
}
