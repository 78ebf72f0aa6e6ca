/// <summary>
/// Where the player is: in the hub looking at the network, or inside a node.
/// </summary>
public enum GameState
{
	Hub,
	InNode
}
