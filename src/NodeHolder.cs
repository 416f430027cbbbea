/// <summary>
/// The result of one Rooter search: the goal's node, from which GetParent leads back to the start.
/// </summary>
public class NodeHolder
{
	private Node node;

	public NodeHolder(Node node)
	{
		this.node = node;
	}

	public Node GetNode()
	{
		return node;
	}
}
