// The game's own marker for scenes that hold a multiplayer room.
/// <summary>
/// Marks a scene that works inside a room.
/// </summary>
public interface SceneRoom
{
}
