/// <summary>
/// Owner of a node: the computer at first, the player once captured.
/// </summary>
public enum Side
{
	Computer,
	Player
}
