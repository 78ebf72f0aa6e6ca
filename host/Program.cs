/*
 * Runs the game without a screen, driven by standard input. Main builds the scene, runs one engine
 * frame so the scripts' Start methods run, then hands each input line to Command and writes
 * whatever it returns. Command picks a branch from the first word and the word count. The branches
 * either drive the engine (wait, press, axis, aim) or turn scene state into text (show, nodes).
 * Each line's report goes into its own StringWriter, so an exception partway through still returns
 * the lines already written plus one error line. Show and Nodes only read the scene; aim changes
 * it by turning the head.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's start: builds the scene, runs one frame (the scripts' Start), then reads commands
/// from standard input, one per line, and prints only what they report.
/// </summary>
public static class Program
{
	public static void Main()
	{
		GameLogic logic = Scene.Build();
		Engine.Frame();

		string line;
		// ReadLine gives null at end of input, which ends the loop; a blank line produces no
		// output.
		while ((line = Console.ReadLine()) != null)
			Console.Write(Command(logic, line));
	}

	/// <summary>
	/// Runs one command line and returns its output lines (empty for a command that reports
	/// nothing): wait S, press B, axis A V, aim WHAT [N], show, nodes.
	/// </summary>
	public static string Command(GameLogic logic, string line)
	{
		// A null separator array splits on any whitespace and drops empty pieces, so "  wait   2 "
		// gives two words.
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return "";
		// Setting the culture makes every F1/F2 ToString below use a dot as the decimal separator,
		// whatever the machine's culture is; it stays set for the rest of the process.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		StringWriter output = new StringWriter();
		try
		{
			string command = words[0];
			// Each branch also checks the word count, so a command with too many or too few words,
			// such as a bare "wait", falls through to the unknown-command error.
			if (command == "wait" && words.Length == 2)
				Engine.Run(Number(words[1]));
			else if (command == "press" && words.Length == 2)
			{
				Engine.Press(words[1]);
				// The frame right after Press lets the scripts' Update react to the button; axis
				// runs no frame, so its value only takes effect at the next wait or press.
				Engine.Frame();
			}
			else if (command == "axis" && words.Length == 3)
				Engine.SetAxis(words[1], Number(words[2]));
			else if (command == "aim" && (words.Length == 2 || words.Length == 3))
				Aim(logic, words[1], words.Length == 3 ? (int)Number(words[2]) : 0, output);
			else if (command == "show" && words.Length == 1)
				Show(logic, output);
			else if (command == "nodes" && words.Length == 1)
				Nodes(output);
			else
				output.WriteLine("error: unknown command: " + line.Trim());
		}
		catch (Exception e)
		{
			// Newlines in the message are flattened so the error stays on one output line; a bad
			// number, for example, reports FormatException here.
			output.WriteLine("error: " + line.Trim() + ": " + e.GetType().Name + ": " + e.Message.Replace("\n", " "));
		}
		return output.ToString();
	}

	static float Number(string word)
	{
		// Parsing always uses the invariant culture, so "0.5" is read the same on every machine.
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Turns the head toward the nth active object with the tag, else toward the object found by
	/// name or path.
	/// </summary>
	static void Aim(GameLogic logic, string what, int n, StringWriter output)
	{
		GameObject target = null;
		// Tag matches take priority over a name: once any object carries the tag, a name lookup is
		// never tried.
		GameObject[] tagged = GameObject.FindGameObjectsWithTag(what);
		if (tagged.Length > 0)
		{
			// An index outside the tagged list leaves target null and ends in the error below; it
			// does not fall back to a name lookup.
			if (n >= 0 && n < tagged.Length)
				target = tagged[n];
		}
		else if (n == 0)
			target = GameObject.Find(what);

		if (target == null)
		{
			// For example, "aim node 5" with three tagged nodes prints "error: nothing to aim at:
			// node 5".
			output.WriteLine("error: nothing to aim at: " + what + (n != 0 ? " " + n : ""));
			return;
		}
		Transform head = logic.player.MainCamera.transform;
		// This rotates the MainCamera transform in world space. The pointer is a child of that
		// camera, so "pointing at" in show follows the aim. A target at the head's own position
		// gives a zero direction, which LookRotation turns into identity.
		head.rotation = Quaternion.LookRotation(target.transform.position - head.position);
	}

	static void Show(GameLogic logic, StringWriter output)
	{
		Player player = logic.player;
		output.WriteLine("state: " + GameLogic.state + "  difficulty: " + logic.difficulty + "  tutorial: " + YesNo(logic.tutorialMode)
			+ "  phase: " + logic.phase + "  paused: " + YesNo(logic.paused) + "  transition: " + GameLogic.transitionTime.ToString("F2"));

		Vector3 at = player.transform.position;
		output.WriteLine("player: at (" + at.x.ToString("F1") + ", " + at.y.ToString("F1") + ", " + at.z.ToString("F1")
			+ ")  heading " + player.transform.rotation.eulerAngles.y.ToString("F1"));

		RaycastHit hit;
		Transform pointer = player.pointer.transform;
		// The ray starts at the pointer and follows its forward axis with no length limit; the
		// report gives the hit collider's full path, such as "mainMenu/TutorialOption".
		bool pointing = Physics.Raycast(new Ray(pointer.position, pointer.forward), out hit);
		output.WriteLine("pointing at: " + (pointing ? Path(hit.collider.transform) : "nothing"));

		if (player.PauseMenu.activeSelf)
			output.WriteLine("pause menu: shown");
		// The menu texts are printed whenever the menu object itself is active, with no Visible
		// test.
		if (logic.mainMenu.gameObject.activeSelf)
		{
			output.WriteLine("menu Description: " + Quote(logic.mainMenu.Description));
			output.WriteLine("menu TimeTrialDescription: " + Quote(logic.mainMenu.TimeTrialDescription));
		}
		if (Visible(player.statsText.transform))
			output.WriteLine("statsText: " + Quote(player.statsText));
		if (Visible(player.playerHUDText.transform))
			output.WriteLine("playerHUDText: " + Quote(player.playerHUDText));

		Transform panel = logic.nodeUI.transform;
		// Only the panel's direct children are tested with Visible. Each visible child and its own
		// children, one level down, are searched for text meshes; deeper objects are ignored.
		for (int i = 0; i < panel.childCount; i++)
		{
			Transform child = panel.GetChild(i);
			if (!Visible(child))
				continue;
			List<Transform> parts = new List<Transform> { child };
			for (int j = 0; j < child.childCount; j++)
				parts.Add(child.GetChild(j));
			foreach (Transform part in parts)
			{
				tk2dTextMesh text = part.GetComponent<tk2dTextMesh>();
				if (text != null)
					output.WriteLine("panel " + part.name + ": " + Quote(text));
			}
		}

		TimerDisplay timer = logic.timer;
		// A timer with no texts prints an empty pair of quotes.
		string timerText = timer.texts.Count > 0 ? Quote(timer.texts[0]) : "\"\"";
		output.WriteLine("timer: " + timerText + (Visible(timer.transform) ? " shown" : " hidden")
			+ (timer.running ? " running " : " stopped ") + timer.time.ToString("F2") + " s");

		output.WriteLine("money: " + player.money.ToString("F1") + "  hacks: " + player.hacks + " (used " + player.currentHack
			+ ", next $" + player.currentHackCost.ToString("F1") + ")  viruses: " + player.viruses
			+ " (next $" + player.currentVirusCost.ToString("F1") + ")  scanned: " + logic.numNodesScanned);
		AudioSource voice = player.PlayerAudio.TutorialAudio;
		output.WriteLine("sound: music " + Playing(player.Music.audio) + "  clash " + player.PlayerAudio.ClashLoop.volume.ToString("F2")
			+ "  voice " + Playing(voice));
		output.WriteLine("glow: " + player.MainCamera.GetComponent<Glow11.Glow11>().settings.innerStrength.ToString("F2"));
		// The in-memory best time is printed next to the value stored under the PlayerPrefs key
		// "BestTime", or "none" when that key is absent, so the two can be compared.
		output.WriteLine("best time: " + logic.bestTime.ToString("F2") + "  saved: "
			+ (PlayerPrefs.HasKey("BestTime") ? PlayerPrefs.GetFloat("BestTime").ToString("F2") : "none"));

		output.WriteLine("puzzle: secprogs [" + Sizes("secprog") + "]  malware [" + Sizes("malware") + "]");
	}

	static void Nodes(StringWriter output)
	{
		// This uses the same lookup as aim, so while the set of nodes is unchanged and comes back
		// in the same order, line i describes what "aim node i" turns toward.
		GameObject[] nodes = GameObject.FindGameObjectsWithTag("node");
		for (int i = 0; i < nodes.Length; i++)
		{
			Node node = nodes[i].GetComponent<Node>();
			output.WriteLine(i + " " + node.title + "  level " + node.level + "  " + node.side + "  security "
				+ node.security + "/" + node.totalSecurity + "  bounty " + node.bounty.ToString("F1") + "  firewalled "
				+ YesNo(node.firewalled) + "  reprotected " + YesNo(node.reprotected) + "  links " + node.links.Count);
		}
		if (nodes.Length == 0)
			output.WriteLine("no nodes");
	}

	static string Sizes(string tag)
	{
		List<string> sizes = new List<string>();
		foreach (GameObject go in GameObject.FindGameObjectsWithTag(tag))
		{
			SecProgram sec = go.GetComponent<SecProgram>();
			Malware mal = go.GetComponent<Malware>();
			// An object with both components counts as a SecProgram; one with neither adds
			// nothing, so the list can be shorter than the number of tagged objects.
			if (sec != null)
				sizes.Add(sec.size.ToString("F1"));
			else if (mal != null)
				sizes.Add(mal.size.ToString("F1"));
		}
		return string.Join(" ", sizes);
	}

	/// <summary>
	/// An object is seen when it is active, not scaled to nothing and not parked far below.
	/// </summary>
	static bool Visible(Transform t)
	{
		// Scene parks hidden objects at y = -10000 or scales them to zero, and the -5000 threshold
		// catches the parked ones. Only the x scale and the object's own active flag are checked,
		// not those of its parents.
		return t.gameObject.activeSelf && t.localScale.x > 0 && t.position.y > -5000;
	}

	static string Quote(tk2dTextMesh text)
	{
		// Newlines are escaped so a multi-line text stays on one output line; a null text shows as
		// "".
		return "\"" + (text.shownText ?? "").Replace("\n", "\\n") + "\"";
	}

	static string Path(Transform t)
	{
		// The recursion builds the path from the root down, for example
		// "Player/MainCamera/pointer".
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}

	static string Playing(AudioSource source)
	{
		return (source.clip != null ? source.clip.name : "none") + (source.isPlaying ? " playing" : " silent");
	}

	static string YesNo(bool value)
	{
		return value ? "yes" : "no";
	}
}
