using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the game as the host does: the host's scene, the stand-in frame loop and the host's
/// commands (wait, press, aim...). PlayerPrefs point at a new temporary file for each game.
/// </summary>
static class Play
{
	public static GameLogic Start(int seed = 2)
	{
		System.Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
		UnityEngine.Random.seed = seed;
		GameLogic logic = Scene.Build();
		Engine.Frame();
		clock.Restart();
		return logic;
	}

	static System.Diagnostics.Stopwatch clock = new System.Diagnostics.Stopwatch();

	/// <summary>
	/// Runs host commands, one per argument, and returns what they print. Waits run in steps of
	/// half a second, so a game that slows down for ever (a virus bouncing between nodes) fails
	/// instead of hanging.
	/// </summary>
	public static string Do(this GameLogic logic, params string[] commands)
	{
		string output = "";
		foreach (string command in commands)
		{
			float seconds = command.StartsWith("wait ") ? float.Parse(command.Substring(5), CultureInfo.InvariantCulture) : 0;
			for (; seconds > 0.5f; seconds -= 0.5f)
				Step(logic, "wait 0.5");
			output += Step(logic, seconds > 0 ? "wait " + seconds.ToString(CultureInfo.InvariantCulture) : command);
		}
		return output;
	}

	static string Step(GameLogic logic, string command)
	{
		Assert.True(clock.Elapsed.TotalSeconds < 30, "the game has slowed down");
		return Program.Command(logic, command);
	}

	/// <summary>A time trial from the menu, past its intro and the nodes' growing in.</summary>
	public static GameLogic TimeTrial(int seed = 2)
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
