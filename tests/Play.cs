using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays the game as the host does: the host's scene, the stand-in frame loop and the host's
/// commands (wait, press, aim...). PlayerPrefs point at a new temporary file for each game.
/// </summary>
static class Play
{
	public static GameLogic Start(int seed = 1)
	{
		System.Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
		UnityEngine.Random.seed = seed;
		GameLogic logic = Scene.Build();
		Engine.Frame();
		return logic;
	}

	/// <summary>Runs host commands, one per argument, and returns what they print.</summary>
	public static string Do(this GameLogic logic, params string[] commands)
	{
		return string.Concat(commands.Select(c => Program.Command(logic, c)));
	}

	/// <summary>A time trial from the menu, past its intro and the nodes' growing in.</summary>
	public static GameLogic TimeTrial(int seed = 1)
	{
		GameLogic logic = Start(seed);
		logic.Do("aim TimeTrialOption", "press Forward", "wait 29");
		return logic;
	}

	public static Node[] Nodes()
	{
		return GameObject.FindGameObjectsWithTag("node").Select(g => g.GetComponent<Node>()).ToArray();
	}

	public static int Index(Node node)
	{
		return System.Array.IndexOf(Nodes(), node);
	}

	public static int Count(string tag)
	{
		return GameObject.FindGameObjectsWithTag(tag).Length;
	}

	/// <summary>Aims at the node, enters it and waits until the way in is over.</summary>
	public static void Enter(this GameLogic logic, Node node)
	{
		logic.Do("aim node " + Index(node), "press Forward", "wait 4");
	}

	/// <summary>The first unprotected level 1 node of the computer.</summary>
	public static Node Easy()
	{
		return Nodes().First(n => n.level == 1 && n.side == Side.Computer && !n.reprotected && !n.firewalled);
	}

	/// <summary>Enters the node, fires a hack at the display and waits for the panel.</summary>
	public static void Capture(this GameLogic logic, Node node)
	{
		logic.Enter(node);
		logic.Do("aim PuzzleDisplay", "press Forward", "wait 12");
	}
}
