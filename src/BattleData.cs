/// <summary>
/// What a battle is set up from (MultiBattleSharedLogic.CreateBattleData): the quest, the map,
/// the pandora boxes, both sides, and the tutorial settings when it is a tutorial.
/// </summary>
public class BattleData
{
	public QuestData Quest { get; set; }
	public BattleFieldMapData Map { get; set; }
	public BattlePandoraBoxData Pandora { get; set; }
	public BattleSideInObjectData Player { get; set; }
	public BattleSideInObjectData Enemys { get; set; }
	public TutorialInfo Tutorial { get; set; }
}
