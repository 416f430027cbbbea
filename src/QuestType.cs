/// <summary>
/// The kind of a quest (the server's quest type number).
/// </summary>
public enum QuestType
{
	Battle = 0,
	StoryPrologue,
	StoryEpilogue,
	EventBattle,
	EventStoryPrologue,
	EventStoryEpilogue,
	Other,
}
