/// <summary>
/// Scene names, used as SetScene(SceneType.X.ToString()).
/// </summary>
public enum SceneType
{
	SceneTitle,
	SceneTutorialBattle,
	ScenePrologue,
	SceneHome,
}
