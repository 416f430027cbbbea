/// <summary>
/// State numbers used by the AI, judge and single-player controllers next to BaseStatus's, in the
/// same currentStatus. Those with a BaseStatus counterpart take its number (Start and Wait are
/// idle); the others get numbers BaseStatus does not use.
/// </summary>
public static class Status
{
	public const int Start = BaseStatus.Idle;
	public const int Wait = BaseStatus.Idle;
	public const int OPENING_SKILL = BaseStatus.SkillWait;
	public const int DOING_SKILL = BaseStatus.OpenSkill;
	public const int OPENING_PANDORA_BOX_SKILL = BaseStatus.OpenPandoraBox;
	public const int LOSE_READY = 100;
	public const int ATTACK_ENEMY_INIT_FINISHED_BY_CUT_IN = 101;
	public const int DEMO_MOVIE_WAITING = 102;
}
