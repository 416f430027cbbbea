/// <summary>
/// The tutorial part of a battle reply: the partner model and which tutorial features are on (non-zero).
/// </summary>
public class TutorialInfo
{
	public string PartnerCharaModelId { get; set; }
	public int AbilityState { get; set; }
	public int PandoraState { get; set; }
	public int SightState { get; set; }
}
