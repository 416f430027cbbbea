/// <summary>
/// Marks a scene that works inside a room.
/// </summary>
public interface SceneRoom
{
}
