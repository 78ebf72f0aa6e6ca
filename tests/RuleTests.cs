/*
 * Checks the single rules that the game flows rest on: puzzle generation and its geometry helpers,
 * reprotection by firewalled neighbours, the size needed to take a node when leaving, the cost of
 * overlap between malware and programs, record keeping, and the guards in the tutorial and the
 * shop. Most tests build only the objects they need, from GameLogic prefabs or a bare Puzzle, and
 * step frames directly with Engine.Frame.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths the jobs rest on.</summary>
public class RuleTests
{
	[Fact]
	public void PuzzlePlansStayInsideTheSquareAndNeverExceedTheAsk()
	{
		bool orbits = false, lines = false, outerRing = false;
		for (int seed = 0; seed < 40; seed++)
		{
			// Seeding Unity's random generator makes each case repeatable. The asked count runs
			// from 1 to 30, and the second argument cycles through five values.
			UnityEngine.Random.seed = seed;
			int asked = 1 + seed % 30;
			Puzzle puzzle = new Puzzle(asked, new[] { 1.2f, 1.95f, 2.8f, 4.5f, 7f }[seed % 5]);
			// A plan may place fewer programs than asked, but never more.
			Assert.InRange(puzzle.secplans.Count, 1, asked);
			foreach (SecPlan plan in puzzle.secplans)
			{
				orbits |= !plan.lineVersion;
				lines |= plan.lineVersion;
				// outerRing records a plan placed on the last lane radius when the puzzle has more
				// than one lane.
				outerRing |= puzzle.laneRadii.Count > 1 && plan.radius == puzzle.laneRadii.Last();
				foreach (Vector2 p in plan.lineVersion ? new[] { plan.startingPos, plan.endingPos } : new[] { plan.startingPos })
					Assert.True(Mathf.Abs(p.x) <= 512 && Mathf.Abs(p.y) <= 512);
			}
		}
		// All three kinds must appear across the 40 seeds, so every branch is known to be reached.
		Assert.True(orbits && lines && outerRing);
	}

	[Fact]
	public void IntersectionsNeedACrossingWithinBothSegments()
	{
		Puzzle puzzle = new Puzzle(1, 1);
		Vector2 hit = Vector2.zero, other = Vector2.zero;
		// The diagonals from (-1,-1) to (3,3) and from (-1,3) to (3,-1) cross at (1,1).
		Assert.True(puzzle.LineIntersection(new Vector2(-1, -1), new Vector2(3, 3), new Vector2(-1, 3), new Vector2(3, -1), ref hit));
		Assert.Equal(1, hit.x, 4);
		Assert.Equal(1, hit.y, 4);
		// The lines y = x and y = 3 - x would meet at (1.5, 1.5), which lies beyond both segments.
		Assert.False(puzzle.LineIntersection(new Vector2(0, 0), new Vector2(1, 1), new Vector2(3, 0), new Vector2(2, 1), ref hit));
		// These segments lie on the parallel lines y = x and y = x - 1, which never meet.
		Assert.False(puzzle.LineIntersection(new Vector2(0, 0), new Vector2(2, 2), new Vector2(1, 0), new Vector2(3, 2), ref hit));

		// A horizontal line at y = 100 crosses the square of half-side 512 at x = -512 and x =
		// 512.
		Assert.True(puzzle.BoundsIntersection(new Vector2(-1000, 100), new Vector2(1000, 100), 512, ref hit, ref other));
		Assert.Equal(-512, hit.x, 3);
		Assert.Equal(512, other.x, 3);
		// A line at y = 600 passes above the square.
		Assert.False(puzzle.BoundsIntersection(new Vector2(-1000, 600), new Vector2(1000, 600), 512, ref hit, ref other));
		// A segment that starts at the centre is also expected to report no intersection.
		Assert.False(puzzle.BoundsIntersection(Vector2.zero, new Vector2(1000, 0), 512, ref hit, ref other));
	}

	static Node NewNode(GameLogic logic, float x, bool firewalled)
	{
		// Spawns a level-1 node from the first node prefab at x, 60 units along z.
		Node node = ((GameObject)Object.Instantiate(logic.node1Prefab, new Vector3(x, 0, 60), Quaternion.identity)).GetComponent<Node>();
		node.level = 1;
		node.firewalled = firewalled;
		return node;
	}

	static void Join(Node a, Node b)
	{
		// Links both ways, since neighbours may be read from either end.
		a.linkedNodes.Add(b);
		b.linkedNodes.Add(a);
	}

	[Fact]
	public void OnlyAFirewalledNeighbourOfItsOwnSideReprotects()
	{
		GameLogic logic = Play.Start();
		Node wall = NewNode(logic, 0, true), covered = NewNode(logic, 10, false);
		Node playerWall = NewNode(logic, 20, true), open = NewNode(logic, 30, false);
		Join(wall, covered);
		Join(playerWall, open);
		playerWall.side = Side.Player;
		// One frame lets the nodes update their reprotection.
		Engine.Frame();
		Assert.True(covered.reprotected);
		Assert.False(open.reprotected);

		// Capturing the wall removes its firewall, and the covered node loses its reprotection
		// within the same call, without another frame.
		wall.Capture();
		Assert.False(wall.firewalled);
		Assert.False(covered.reprotected);
	}

	[Fact]
	public void LeavingTakesTheNodeOnlyPastFourToOne()
	{
		GameLogic logic = Play.TimeTrial();
		Node node = Play.Easy();
		float bounty = node.bounty;
		logic.Enter(node);
		logic.Do("aim PuzzleDisplay", "press Forward");
		Malware malware = GameObject.FindGameObjectsWithTag("malware").Single().GetComponent<Malware>();
		GameObject.FindGameObjectsWithTag("secprog").Single().GetComponent<SecProgram>().SetSize(100);

		// The only program is size 100. Malware of 400, exactly four times its size, is not enough
		// to take the node on leaving; 401 is.
		malware.SetSize(400);
		node.PlayerLeaves();
		Assert.Equal(Side.Computer, node.side);
		malware.SetSize(401);
		node.PlayerLeaves();
		Assert.Equal(Side.Player, node.side);
		Assert.Equal(bounty, logic.player.money);
	}

	[Fact]
	public void OverlapCostsMalwareThreeTimesWhatItCostsTheProgram()
	{
		GameLogic logic = Play.Start();
		logic.currentPuzzle = new Puzzle(1, 1);
		SecProgram sec = ((GameObject)Object.Instantiate(logic.SecurityProgramPrefab, new Vector3(-10000, 0, 0), Quaternion.identity)).GetComponent<SecProgram>();
		Malware malware = ((GameObject)Object.Instantiate(logic.MalwarePrefab, new Vector3(-9960, 30, 0), Quaternion.identity)).GetComponent<Malware>();
		sec.SetSize(100);
		malware.SetSize(100);
		malware.growthRate = 500;

		// One fixed step: the gap is 40 - 50 - 50 = -60, then the malware grows for 0.02 s.
		Engine.Frame(0.02f);
		// The program shrinks by 30, to 70, while the malware loses three times that, 90. The
		// malware then grows by 75 * 0.02 = 1.5, reaching 11.5.
		Assert.Equal(70, sec.size, 3);
		Assert.Equal(100 - 90 + 75 * 0.02f, malware.size, 3);
		// The fight replaces growthRate 500 with 75, which then climbs 5 per second to 75.1. Drag
		// is set to 5, and fightValue falls 2 per second to 0.96.
		Assert.Equal(75 + 5 * 0.02f, malware.growthRate, 3);
		Assert.Equal(5, sec.rigidbody.drag);
		Assert.Equal(1 - 2 * 0.02f, sec.fightValue, 3);
	}

	[Fact]
	public void OnlyAStrictlyLowerTimeIsARecord()
	{
		GameLogic logic = Play.Start();
		logic.timer.running = true;
		logic.timer.time = 75.456f;
		logic.LogTime();
		Assert.False(logic.timer.running);
		// 75.456 seconds shows as 1:15.45: the hundredths are cut off, not rounded up to .46.
		Assert.Equal("New record!\n1:15.45", logic.mainMenu.Description.shownText);
		Assert.Equal(75.456f, PlayerPrefs.GetFloat("BestTime"));

		// The same time again is not strictly lower, so it is reported without a record.
		logic.LogTime();
		Assert.Equal("You finished in:\n1:15.45", logic.mainMenu.Description.shownText);

		// A restart loads the saved time.
		logic = Scene.Build();
		Engine.Frame();
		Assert.Equal("Time to beat:\n1:15.45", logic.mainMenu.TimeTrialDescription.shownText);
	}

	[Fact]
	public void StaleRepeatedOrEarlyTutorialEventsDoNothing()
	{
		GameLogic logic = Play.Start();
		// A Welcome event before the tutorial has started changes nothing.
		logic.ProgressTutorialPhase(TutorialPhase.Welcome);
		Assert.Equal(TutorialPhase.Welcome, logic.phase);

		logic.Do("aim TutorialOption", "press Forward", "wait 3.5");
		Assert.Equal(TutorialPhase.Welcome, logic.phase);
		// A stale event (Beginning) and an early one (BuyHack) are both ignored.
		logic.ProgressTutorialPhase(TutorialPhase.Beginning);
		logic.ProgressTutorialPhase(TutorialPhase.BuyHack);
		Assert.Equal(TutorialPhase.Welcome, logic.phase);
		// Two Welcome events in turn take the phase on to EnterNode.
		logic.ProgressTutorialPhase(TutorialPhase.Welcome);
		logic.ProgressTutorialPhase(TutorialPhase.Welcome);
		Assert.Equal(TutorialPhase.EnterNode, logic.phase);
	}

	[Fact]
	public void PanelCountInIsSkippedAndUnaffordableButtonsDoNothing()
	{
		GameLogic logic = Play.TimeTrial();
		logic.Enter(Play.Easy());
		logic.Do("aim PuzzleDisplay", "press Forward");
		// Steps up to 1200 frames, stopping once the panel becomes interruptable.
		for (int i = 0; i < 1200 && !logic.nodeUI.interruptable; i++)
			Engine.Frame();
		Transform cpu = logic.nodeUI.transform.Find("CPUOption");
		// Back here skips the panel's count-in instead of leaving the node. The state stays
		// InNode, interruptable clears, and the CPU option is already scaled up.
		logic.Do("press Back", "wait 1.6");
		Assert.Equal(GameState.InNode, GameLogic.state);
		Assert.False(logic.nodeUI.interruptable);
		Assert.True(cpu.localScale.x > 0);

		// With 0.5 money, below both prices, neither button changes money, stock or costs.
		logic.player.money = 0.5f;
		logic.Do("wait 2", "aim CPUOption/ButtonQuad", "press Forward", "aim VirusOption/ButtonQuad", "press Forward");
		Assert.Equal(new float[] { 0.5f, 1, 0, 4, 1 }, new float[] { logic.player.money, logic.player.hacks, logic.player.viruses,
			logic.player.currentHackCost, logic.player.currentVirusCost });
	}
}
