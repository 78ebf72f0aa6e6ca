/*
 * Plays whole game flows end to end. Each test starts a game through Play and sends text commands
 * such as aim, press, wait and axis through logic.Do, then checks the scene, the player's state
 * and the text on screen. Enter and Capture put a node into a chosen state before the step under
 * test. Waits advance game time, so many checks depend on how long the game's intros, fades and
 * transitions take.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>One test a job of the game, played through the host's scene and commands.</summary>
public class JobTests
{
	[Fact]
	public void StartOpensTheMenuWithTheSavedBestTime()
	{
		GameLogic logic = Play.Start();

		// A fresh start is expected to hold 1800 as the best time, which the menu shows as
		// minutes, seconds and hundredths: 30:00.00.
		Assert.Equal(1800, PlayerPrefs.GetFloat("BestTime"));
		Assert.Equal("Time to beat:\n30:00.00", logic.mainMenu.TimeTrialDescription.shownText);
		// The show command's output is expected to name the menu's description object.
		Assert.Contains("menu TimeTrialDescription", logic.Do("show"));
	}

	[Fact]
	public void TimeTrialGeneratesTheLevelAfterTheIntro()
	{
		GameLogic logic = Play.Start();
		// Five seconds in, the intro is still playing: 84 flipquad objects are present and no node
		// exists yet.
		logic.Do("aim TimeTrialOption", "press Forward", "wait 5");
		Assert.Equal(84, Play.Count("flipquad"));
		Assert.Empty(Play.Nodes());

		// After 24 seconds in all, the intro objects are gone and the level has been generated.
		logic.Do("wait 19");
		Node[] nodes = Play.Nodes();
		Assert.Equal(0, Play.Count("flipquad"));
		// Levels 1 through 4 each get at least one node, and exactly one node is an endpoint.
		Assert.Equal(new[] { 1, 2, 3, 4 }, nodes.Select(n => n.level).Distinct().OrderBy(l => l));
		Assert.Single(nodes, n => n.isEndpoint);
		foreach (GameObject link in GameObject.FindGameObjectsWithTag("link"))
		{
			Link l = link.GetComponent<Link>();
			// No link may join nodes more than 20 + 3 * 4 = 32 units apart.
			Assert.True(Vector3.Distance(l.node1.transform.position, l.node2.transform.position) <= 20 + 3 * 4);
		}
		Assert.True(logic.timer.running);
		// The timer has only just started, so it reads 0:00.xx or 0:01.xx.
		Assert.Matches(new Regex(@"^0:0[01]\.\d\d$"), logic.timer.texts[0].shownText);
	}

	[Fact]
	public void AimingAtANodeScansIt()
	{
		GameLogic logic = Play.TimeTrial();
		Node node = Play.Easy();
		// Scanning takes more than a second. After one second the stats already show the node's
		// security and the HUD shows the hack count, but the node is counted as scanned only after
		// the second wait.
		logic.Do("aim node " + Play.Index(node), "wait 1");
		Assert.Equal("Security: " + node.totalSecurity, logic.player.statsText.shownText);
		Assert.Equal("Hacks: 1", logic.player.playerHUDText.shownText);
		Assert.Equal(0, logic.numNodesScanned);

		logic.Do("wait 1");
		Assert.Equal(1, logic.numNodesScanned);
	}

	[Fact]
	public void ForwardOnANodeEntersItsPuzzle()
	{
		GameLogic logic = Play.TimeTrial();
		Node node = Play.Easy();
		// Entering a node spawns one secprog per point of totalSecurity and a single hackproj.
		logic.Enter(node);

		Assert.Equal(GameState.InNode, GameLogic.state);
		Assert.Equal(node, logic.currentNode);
		Assert.Equal(node.totalSecurity, Play.Count("secprog"));
		Assert.Equal(1, Play.Count("hackproj"));
	}

	[Fact]
	public void MalwareCapturesTheNodeAndThePanelCountsTheBounty()
	{
		GameLogic logic = Play.TimeTrial();
		Node node = Play.Easy();
		float bounty = node.bounty;
		// Money starts at zero here and receives the whole bounty. The panel shows it with one
		// decimal, so a bounty of 3 reads "You have: $3.0".
		logic.Capture(node);

		Assert.Equal(Side.Player, node.side);
		Assert.Equal(0, Play.Count("secprog"));
		Assert.Equal(bounty, logic.player.money);
		Assert.Equal("You have: $" + bounty.ToString("F1"), logic.nodeUI.transform.Find("PlayerMoney").GetComponent<tk2dTextMesh>().shownText);
	}

	[Fact]
	public void HackFlipsTheNearestProgramAndALostPuzzleIsRebuilt()
	{
		GameLogic logic = Play.TimeTrial();
		Node node = Play.Nodes().First(n => n.level == 2 && !n.firewalled);
		logic.Enter(node);
		// The program closest to (-10000, 0, 0) is the one the hack is expected to flip.
		GameObject nearest = GameObject.FindGameObjectsWithTag("secprog")
			.OrderBy(g => Vector3.Distance(g.transform.position, new Vector3(-10000, 0, 0))).First();
		float size = nearest.GetComponent<SecProgram>().size;

		logic.Do("aim PuzzleDisplay", "press Forward", "wait 0.1");
		// Unity's overloaded == treats a destroyed object as null, so this checks that the program
		// was destroyed and that one malware of at least its size took its place.
		Assert.True(nearest == null);
		Malware malware = GameObject.FindGameObjectsWithTag("malware").Single().GetComponent<Malware>();
		Assert.True(malware.size >= size);
		Assert.Equal(node.totalSecurity - 1, Play.Count("secprog"));

		// The programs swarm the malware; with no hack left the display fades and the puzzle is rebuilt.
		logic.Do("wait 15");
		Assert.Equal(Side.Computer, node.side);
		Assert.Equal(node.totalSecurity, Play.Count("secprog"));
		// currentHack back at 0 and resettingPuzzle false show that the rebuild has finished, not
		// just started.
		Assert.Equal(0, logic.player.currentHack);
		Assert.False(logic.resettingPuzzle);
	}

	[Fact]
	public void PanelSellsHacksAndViruses()
	{
		GameLogic logic = Play.TimeTrial();
		logic.Capture(Play.Easy());
		logic.player.money = 20;
		tk2dTextMesh note = logic.nodeUI.transform.Find("NewHackNote").GetComponent<tk2dTextMesh>();

		logic.Do("aim CPUOption/ButtonQuad", "press Forward");
		// Starting from 20, a hack costs 4. That leaves 16 money, doubles the next hack's cost to
		// 8 and raises hacks from 1 to 2.
		Assert.Equal(new float[] { 16, 8, 2 }, new float[] { logic.player.money, logic.player.currentHackCost, logic.player.hacks });
		Assert.Equal("New hack unlocked\n", note.shownText);

		// After a three-second wait, a virus costs 1. That leaves 15 money, raises the next virus
		// cost to 2 and gives one virus.
		logic.Do("wait 3", "aim VirusOption/ButtonQuad", "press Forward");
		Assert.Equal(new float[] { 15, 2, 1 }, new float[] { logic.player.money, logic.player.currentVirusCost, logic.player.viruses });
		Assert.Equal("Virus purchased\n", note.shownText);
	}

	[Fact]
	public void BackLeavesTheNodeForTheHub()
	{
		GameLogic logic = Play.TimeTrial();
		Node node = Play.Easy();
		logic.Enter(node);

		// Back switches the state to Hub at once. Four seconds later the player is at the origin,
		// the puzzle's programs are gone and the untouched node still belongs to the computer.
		logic.Do("press Back");
		Assert.Equal(GameState.Hub, GameLogic.state);
		logic.Do("wait 4");
		Assert.Equal(Vector3.zero, logic.player.transform.position);
		Assert.Equal(0, Play.Count("secprog"));
		Assert.Equal(Side.Computer, node.side);
	}

	[Fact]
	public void VirusSpreadsAlongLinksUntilProtectedNodes()
	{
		GameLogic logic = Play.TimeTrial();
		// A node beside a firewalled one (so itself reprotected) and beside an unprotected one.
		Node start = Play.Nodes().First(n => n.level == 1 && n.linkedNodes.Any(m => m.firewalled)
			&& n.linkedNodes.Any(m => !m.firewalled && !m.reprotected));
		logic.Capture(start);
		logic.player.money = 10;
		// Buys one virus out of the 10 money, then leaves the node and waits for the return to the
		// hub.
		logic.Do("aim VirusOption/ButtonQuad", "press Forward", "wait 3", "press Back", "wait 4");
		// Those reached from the start over nodes that are neither firewalled nor reprotected.
		var reached = new System.Collections.Generic.List<Node> { start };
		// The loop rereads reached.Count on each pass, so nodes appended during the loop are
		// visited as well. The Contains check keeps each node to a single entry, which makes this
		// a breadth-first walk.
		for (int i = 0; i < reached.Count; i++)
			reached.AddRange(reached[i].linkedNodes.Where(n => !n.firewalled && !n.reprotected && !reached.Contains(n)));
		// Expected money is the current money plus the bounty of every reached node, the start
		// included.
		float money = logic.player.money + reached.Sum(n => n.bounty);
		// The walk must have stopped at both kinds of barrier, so the reached nodes must border
		// both a firewalled node and a reprotected one.
		Assert.Contains(reached.SelectMany(n => n.linkedNodes), n => n.firewalled);
		Assert.Contains(reached.SelectMany(n => n.linkedNodes), n => n.reprotected);

		logic.Do("aim node " + Play.Index(start), "wait 0.1");
		// Aiming at a captured node shows the virus count and money, with one decimal, in the HUD.
		Assert.Equal("Viruses: 1\nMoney: $" + logic.player.money.ToString("F1"), logic.player.playerHUDText.shownText);
		logic.Do("press UseVirus", "wait 6");
		Assert.Equal(0, logic.player.viruses);
		Assert.True(reached.Count > 1);
		// Every reached node ends on the player's side, and every other node stays with the
		// computer.
		Assert.All(Play.Nodes(), n => Assert.Equal(reached.Contains(n) ? Side.Player : Side.Computer, n.side));
		// Compares to three decimal places, since bounties are floats summed in a different order.
		Assert.Equal(money, logic.player.money, 3);

		// Each link carries a virus once: nothing goes on trying to capture.
		reached.Last().bounty = 1;
		logic.Do("wait 1");
		Assert.Equal(money, logic.player.money, 3);
	}

	[Fact]
	public void TubeOfACapturedEndpointLeadsToTheNextLevel()
	{
		GameLogic logic = Play.TimeTrial(1);
		Node endpoint = Play.Nodes().Single(n => n.level == 4);
		// Two hacks are given, one for each press of Forward in the endpoint's puzzle.
		logic.player.hacks = 2;
		logic.Enter(endpoint);
		logic.Do("aim PuzzleDisplay", "press Forward", "wait 0.3", "press Forward", "wait 20");
		Assert.Equal(Side.Player, endpoint.side);
		// Capturing the endpoint grows the transition tube to scale 2.5.
		Assert.Equal(Vector3.one * 2.5f, logic.transitionTube.transform.localScale);
		logic.Do("press Back");
		// Back does not leave this node: the state stays InNode.
		Assert.Equal(GameState.InNode, GameLogic.state);

		// Going through the tube raises difficulty to 2 and clears the old level. Fourteen seconds
		// later a new level exists with levelDist 60.
		logic.Do("aim transitionTube", "press Forward", "wait 10.5");
		Assert.Equal(2, logic.difficulty);
		Assert.Empty(Play.Nodes());
		logic.Do("wait 14");
		Assert.NotEmpty(Play.Nodes());
		Assert.Equal(60, logic.levelDist);
	}

	[Fact]
	public void LastEndpointLogsTheTimeAndReturnsToTheMenu()
	{
		GameLogic logic = Play.Start();
		logic.Do("aim TimeTrialOption", "press Forward");
		// Difficulty is set to 3 during the intro, so the level built is the last one.
		logic.difficulty = 3;
		logic.Do("wait 29");
		Node endpoint = Play.Nodes().Single(n => n.isEndpoint);
		logic.player.hacks = 3;
		logic.Enter(endpoint);
		// Three hacks, each fired 0.3 seconds apart, are expected to take the endpoint.
		logic.Do("aim PuzzleDisplay", "press Forward", "wait 0.3", "press Forward", "wait 0.3", "press Forward", "wait 25");

		Assert.True(logic.mainMenu.gameObject.activeSelf);
		Assert.StartsWith("New record!\n0:", logic.mainMenu.Description.shownText);
		// The run lasts under a minute, so the record text begins with "0:".
		Assert.True(logic.bestTime < 60);
		Assert.Equal(logic.bestTime, PlayerPrefs.GetFloat("BestTime"));
		Assert.Equal(GameState.Hub, GameLogic.state);
		Assert.Empty(Play.Nodes());
	}

	[Fact]
	public void TutorialAdvancesOnlyOnEachStepsOwnEvent()
	{
		GameLogic logic = Play.Start(2);
		logic.Do("aim TutorialOption", "press Forward", "wait 14");
		Assert.Equal(TutorialPhase.EnterNode, logic.phase);
		Node sample = Play.Nodes().First(n => n.tutorialSampleNode);
		Node money = Play.Nodes().Single(n => n.tutorialMoneyNode);

		// Forward on the sample node must not enter it. Only entering the money node moves the
		// phase on from EnterNode.
		logic.Do("aim node " + Play.Index(sample), "press Forward", "wait 1");
		Assert.Null(logic.currentNode);
		logic.Enter(money);
		Assert.Equal(TutorialPhase.HackEasyNode, logic.phase);
		// Back is ignored while the easy node is still to be hacked.
		logic.Do("press Back");
		Assert.Equal(GameState.InNode, GameLogic.state);
		logic.Do("aim PuzzleDisplay", "press Forward");
		Assert.Equal(TutorialPhase.HackedNode, logic.phase);
		logic.Do("wait 12");
		Assert.Equal(2, logic.player.hacks);
		// Pressing the virus button while a hack purchase is due must not skip ahead: the phase is
		// only BuyHack.
		logic.Do("aim VirusOption/ButtonQuad", "press Forward");
		Assert.Equal(TutorialPhase.BuyHack, logic.phase);
		logic.Do("aim CPUOption/ButtonQuad", "press Forward", "wait 5");
		Assert.Equal(TutorialPhase.BuyVirus, logic.phase);
		logic.Do("aim VirusOption/ButtonQuad", "press Forward", "wait 5");
		Assert.Equal(TutorialPhase.ExitNode, logic.phase);
		logic.Do("press Back", "wait 5");
		Assert.Equal(TutorialPhase.InstallVirus, logic.phase);
		logic.Do("aim node " + Play.Index(money), "press UseVirus", "wait 6");
		Assert.Equal(TutorialPhase.EnterTargetNode, logic.phase);
		logic.Enter(Play.Nodes().Single(n => n.tutorialLargerNode));
		Assert.Equal(TutorialPhase.CaptureTargetNode, logic.phase);
		// Two hacks fired a second apart capture the larger node and end the tutorial.
		logic.Do("aim PuzzleDisplay", "press Forward", "wait 1", "press Forward", "wait 12");
		Assert.Equal(TutorialPhase.End, logic.phase);
	}

	[Fact]
	public void PauseFreezesTimeAndBackQuitsToTheMenu()
	{
		GameLogic logic = Play.TimeTrial();
		logic.Do("press Pause");
		float time = logic.timer.time;
		logic.Do("wait 1");
		Assert.True(logic.paused);
		// While paused, the timer does not advance.
		Assert.Equal(time, logic.timer.time);
		Assert.True(logic.player.PauseMenu.activeSelf);
		Assert.False(logic.player.Music.audio.isPlaying);

		logic.Do("press Pause", "wait 1");
		Assert.True(logic.timer.time > time);
		Assert.True(logic.player.Music.audio.isPlaying);

		// Back from the pause menu unpauses the game, shows the menu and clears the level.
		logic.Do("press Pause", "press Back", "wait 1");
		Assert.False(logic.paused);
		Assert.True(logic.mainMenu.gameObject.activeSelf);
		Assert.Empty(Play.Nodes());

		// A new run's timer restarts from near zero rather than carrying on from the quit run.
		logic.Do("wait 3", "aim TimeTrialOption", "press Forward", "wait 24");
		Assert.True(logic.timer.running);
		Assert.True(logic.timer.time < 2);
	}

	[Fact]
	public void AxesTurnThePlayer()
	{
		GameLogic logic = Play.Start();
		logic.Do("axis Horizontal 1", "wait 0.5", "axis Horizontal 0");
		// Yaw is compared rounded to whole degrees.
		Assert.Equal(100, logic.player.transform.rotation.eulerAngles.y, 0);
		logic.Do("axis MacHorizontal -1", "wait 1");
		// MacHorizontal turns the player the other way, and the angle wraps past 0 to 310.
		Assert.Equal(310, logic.player.transform.rotation.eulerAngles.y, 0);
	}

	[Fact]
	public void MusicCyclesClashFollowsTheFightAndGlowFadesIn()
	{
		GameLogic logic = Play.Start();
		Assert.Equal("Track1", logic.player.Music.audio.clip.name);
		logic.Do("wait 5.5");
		Assert.Equal("Track2", logic.player.Music.audio.clip.name);

		logic.Do("aim TimeTrialOption", "press Forward");
		// The glow starts below 0.1 when a run begins and reaches 1.25 on both cameras after 3.1
		// seconds.
		Assert.True(logic.player.MainCamera.GetComponent<Glow11.Glow11>().settings.innerStrength < 0.1f);
		logic.Do("wait 3.1");
		Assert.Equal(1.25f, logic.player.MainCamera.GetComponent<Glow11.Glow11>().settings.innerStrength);
		Assert.Equal(1.25f, logic.player.OtherCamera.GetComponent<Glow11.Glow11>().settings.innerStrength);

		logic.Do("wait 26");
		logic.Enter(Play.Easy());
		logic.Do("aim PuzzleDisplay", "press Forward");
		float loudest = 0;
		// Samples the ClashLoop volume over 600 single frames. It must rise above 0.25 during the
		// fight and be back at 0 once the fight is over.
		for (int i = 0; i < 600; i++)
		{
			Engine.Frame();
			loudest = Mathf.Max(loudest, logic.player.PlayerAudio.ClashLoop.volume);
		}
		Assert.True(loudest > 0.25f);
		Assert.Equal(0, logic.player.PlayerAudio.ClashLoop.volume);
	}
}
