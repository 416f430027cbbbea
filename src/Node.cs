/// <summary>
/// A cell on a route found by Rooter. Following GetParent from the goal's node leads back to the
/// start's node, whose parent is null.
/// </summary>
public class Node
{
	public int X { get; private set; }
	public int Y { get; private set; }

	// Cost from the start (G) and G plus the estimate to the goal (F), while Rooter searches.
	public float G { get; set; }
	public float F { get; set; }

	private Node parent;

	public Node(int x, int y)
	{
		X = x;
		Y = y;
	}

	public Node GetParent()
	{
		return parent;
	}

	public void SetParent(Node node)
	{
		parent = node;
	}
}
