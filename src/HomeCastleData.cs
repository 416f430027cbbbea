/// <summary>
/// The home castle of the updateSceneHome reply.
/// </summary>
public class HomeCastleData
{
	public string ModelId { get; set; }
	public int Level { get; set; }
	public int Hp { get; set; }
	public int Defence { get; set; }
}
