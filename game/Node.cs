/*
 * Controls one node in a hacking network map. Start finds the GameLogic object and the node's
 * child spheres, then sets bounty, security, puzzle size and textures from a tutorial flag or the
 * level. It calls CalcLinks to build the puzzle and work out firewall protection, then animates
 * the node into view. Update scrolls the security texture and, once the node is captured, rotates
 * the flavor text. Capture switches the node to the player and makes each linked node run
 * CalcLinks again. The virus methods pay the bounty and pass the virus along links, and the
 * PlayerEnters, PlayerStartsLeaving and PlayerLeaves methods set up and tear down the in-node
 * puzzle view.
 */
using UnityEngine;
using System.Collections.Generic;

public class Node : MonoBehaviour
{
	/// <summary>
	/// Capture is the only method here that changes this to Side.Player; CalcLinks compares it
	/// against neighbours to decide reprotection.
	/// </summary>
	public Side side = Side.Computer;
	/// <summary>
	/// Start sets this from the level. The first CalcLinks call resets it to the puzzle's secplans
	/// count, and Capture sets it to 0. Update uses it for the scroll speed.
	/// </summary>
	public int security = 1;
	public string title = "[testnodename.web server]";
	public tk2dTextMesh debugText;
	public int level;
	
	
	/// <summary>
	/// CalcLinks reads these neighbours for reprotection, and Capture asks each of them to run
	/// CalcLinks again. The links are recoloured on capture and used to spread viruses.
	/// </summary>
	public List<Node> linkedNodes = new List<Node>();	
	public List<Link> links = new List<Link>();
	private GameObject outSphere;
	private GameObject inSphere;
	private GameObject secSphere;
	public Color myColor = Color.white;
	public float bounty;
	public float gflops;
	public float gflopsToGive;
	/// <summary>
	/// CalcLinks always overwrites this with puzzle.secplans.Count.
	/// </summary>
	public int totalSecurity;
	public bool specialMoneyNode;
	public bool propagatingVirus;
	
	public Puzzle puzzle;
	private GameLogic logic;
	/// <summary>
	/// Grows every unpaused frame and is never reset; it only sets the UV offset.
	/// </summary>
	private float secTexOffset;
	
	public bool tutorialSampleNode, tutorialMoneyNode, tutorialLargerNode;
	/// <summary>
	/// Sets the Puzzle size and, in PlayerEnters, the display scale and background tiling.
	/// </summary>
	private float puzzleScale = 1;
	
	/// <summary>
	/// Holds a fixed window of ten lines. Start seeds ten empty strings, and Update drops the first
	/// line and appends one, so the count stays at ten.
	/// </summary>
	public List<string> flavorTextLines = new List<string>();
	List<string> flavorTextSourceLines = new List<string>();
	
	
	float timeTilNextFlavorTextLine = 3f;
	
	public tk2dTextMesh MoneyText;
	
	public float scannedTime;
	public bool isEndpoint;
	
	public bool firewalled;
	/// <summary>
	/// CalcLinks recomputes this on every call. Along with firewalled, it blocks
	/// VirusCaptureAttempt.
	/// </summary>
	public bool reprotected;
	
	public float myScale = 1f;
	public AudioClip CaptureClip;
	
	// Use this for initialization
	void Start ()
	{
		iTween.Init (gameObject);
		
		// These lookups need a scene object named GameLogic and children named OutSphere, InSphere
		// and SecSphere, with InSphereEndCap under InSphere.
		logic = GameObject.Find ("GameLogic").GetComponent<GameLogic> ();
		outSphere = transform.Find ("OutSphere").gameObject;
		inSphere = transform.Find ("InSphere").gameObject;
		secSphere = transform.Find ("SecSphere").gameObject;
		
		var inEndCap = inSphere.transform.Find ("InSphereEndCap").gameObject;
		
		// Stacks the draw order as sec sphere, in sphere, end cap. For example, a shared queue of
		// 3000 gives 3001, 3003 and 3021.
		secSphere.renderer.material.renderQueue = secSphere.renderer.sharedMaterial.renderQueue + 1;
		inSphere.renderer.material.renderQueue = secSphere.renderer.material.renderQueue + 2;
		inEndCap.renderer.material.renderQueue = secSphere.renderer.material.renderQueue + 20;
		
		
		// Random.value lies in [0,1], so variance lies in [0.75,1.25]. Only the level 2 and 3
		// bounties use it.
		float variance = 0.75f + 0.5f * Random.value;
		// Fixed at 1, so for now it leaves the bounty unchanged.
		float difficultyScale = 1f;
		
		
		// 2. Assign bounty, security, puzzle based on level
		if (tutorialSampleNode) {
			bounty = 1;
			security = 2;
			totalSecurity = 2;
			gflops = 1.2f;
			puzzleScale = 1.2f;
			outSphere.renderer.material.SetTextureScale ("_MainTex", new Vector2 (8, 4));
			inSphere.renderer.material.SetTextureScale ("_MainTex", new Vector2 (8, 4));
			puzzle = new Puzzle (totalSecurity,puzzleScale);
			puzzle.BuildTutorialSampleNodePuzzle ();
		} else if (tutorialMoneyNode) {
			bounty = 3;
			security = 2;
			totalSecurity = 2;
			gflops = 1.3f;
			puzzleScale = 1.2f;
			outSphere.renderer.material.SetTextureScale ("_MainTex", new Vector2 (8, 4));
			inSphere.renderer.material.SetTextureScale ("_MainTex", new Vector2 (8, 4));
			puzzle = new Puzzle (totalSecurity,puzzleScale);
			puzzle.BuildTutorialSampleNodePuzzle ();
			specialMoneyNode = true;
		} else if (tutorialLargerNode) {
			// This branch leaves gflops at its inspector value. Being firewalled, the node ignores
			// virus capture unless VirusFirstCapture is used.
			bounty = 0;
			security = 5;
			totalSecurity = 5;
			puzzleScale = 1.95f;
			outSphere.renderer.material.SetTextureScale ("_MainTex", new Vector2 (10, 5));
			inSphere.renderer.material.SetTextureScale ("_MainTex", new Vector2 (10, 5));
			puzzle = new Puzzle (totalSecurity,puzzleScale);
			puzzle.BuildTutorialLargerNodePuzzle ();
			isEndpoint = true;
			firewalled = true;
		} else if (level == 1) {
			// The integer Random.Range excludes its upper bound, so security runs from 2 to
			// difficulty+1. At difficulty 2 it is 2 or 3, and the halving below makes 2 come up
			// three times in four.
			bounty = 1 * Random.Range (1f, 1.5f) * difficultyScale;
			security = Random.Range (2, logic.difficulty + 2);
			
			if (logic.difficulty == 2 && security == 3 && Random.value < 0.5f) {
				security = 2;
			}
			
			puzzleScale = 1.2f;
			outSphere.renderer.material.SetTextureScale ("_MainTex", new Vector2 (8, 4));
			inSphere.renderer.material.SetTextureScale ("_MainTex", new Vector2 (8, 4));
		} else if (level == 2) {
			// Bounty runs 7.5 to 12.5, and security is 4+difficulty or 5+difficulty.
			bounty = 10 * variance * difficultyScale;
			security = Random.Range (4 + logic.difficulty, 6 + logic.difficulty);
			puzzleScale = 1.95f;
			outSphere.renderer.material.SetTextureScale ("_MainTex", new Vector2 (10, 5));
			inSphere.renderer.material.SetTextureScale ("_MainTex", new Vector2 (10, 5));
		} else if (level == 3) {
			// Bounty runs 75 to 125. At difficulty 1, Range(14,17) gives security 14 to 16.
			bounty = 100 * variance * difficultyScale;
			security = Random.Range (14, 15 + logic.difficulty * 2);
			puzzleScale = 2.8f;
			outSphere.renderer.material.SetTextureScale ("_MainTex", new Vector2 (12, 6));
			inSphere.renderer.material.SetTextureScale ("_MainTex", new Vector2 (12, 6));
		} else if (level == 4) {
			// Level 4 endpoint. The data orb is moved here at zero scale and grows to full size
			// over 1.5 s after a 4 s delay.
			bounty = 0;
			security = 24;
			if (logic.difficulty > 1) {
				security = 32;
			}
			gflops = 0;
			puzzleScale = 4.5f;
			outSphere.renderer.material.SetTextureScale ("_MainTex", new Vector2 (15, 8));
			inSphere.renderer.material.SetTextureScale ("_MainTex", new Vector2 (15, 8));
			
			isEndpoint = true;
			logic.dataOrb.transform.position = gameObject.transform.position;
			logic.dataOrb.transform.localScale = Vector3.zero;
			iTween.ScaleTo (logic.dataOrb.gameObject, iTween.Hash ("scale", Vector3.one, "time", 1.5F, "delay", 4));
		} else {
			bounty = 0;
			security = 60; 
			gflops = 0;
			puzzleScale = 7.0f;
			outSphere.renderer.material.SetTextureScale ("_MainTex", new Vector2 (15, 8));
			inSphere.renderer.material.SetTextureScale ("_MainTex", new Vector2 (15, 8));
			isEndpoint = true;
			logic.dataOrb.transform.position = gameObject.transform.position;
			logic.dataOrb.transform.localScale = Vector3.one;
		}
		gflopsToGive = gflops;
		// Must run after security and puzzleScale are set, because it builds the level nodes'
		// Puzzle from them and fixes totalSecurity.
		CalcLinks ();
		
		// Multiplies by 3 to 5 after the puzzle is built and before the label is written. For
		// example, the tutorial money node's 3 becomes 9 to 15.
		if (specialMoneyNode) {
			bounty *= 3 + 2 * Random.value;
		}

		//moneytext
		MoneyText.renderer.material.renderQueue = MoneyText.renderer.material.renderQueue + 8;
		MoneyText.transform.Find ("Quad").gameObject.renderer.material.renderQueue = MoneyText.renderer.material.renderQueue - 1;
		
		// Puts the label in front of the node along local z and turns its forward axis to point
		// from the player toward the label.
		MoneyText.transform.localPosition = new Vector3 (0, 0, transform.localScale.z + 1);
		MoneyText.transform.rotation = Quaternion.LookRotation (MoneyText.transform.position - logic.player.transform.position, Vector3.up);
		// "F1" keeps one decimal, so 9.34 shows as "$9.3".
		MoneyText.text = "$" + bounty.ToString ("F1");
		MoneyText.Commit ();
		
		// 3. Pick color
		Color tempcol = new Color (.45f, 1, .45f, 1);
		if (level == 2) {
			tempcol = new Color (.3f, 1, .3f, 1);
		}
		if (level == 3) {
			tempcol = new Color (.15f, 1, .15f, 1);
		}
		if (level >= 4) {
			tempcol = Color.green;
		}
		myColor = tempcol;
		
		// The random delay staggers when nodes pop in; the first two tutorial nodes appear sooner.
		float scaleTime = Random.Range (.2f, 3f);
		if (tutorialSampleNode || tutorialMoneyNode) {
			scaleTime = Random.Range (.2f, 1.2f);
		}
		
		// Vertical tiling is sqrt(level)*3, for example 6 at level 4 and 0 at level 0.
		secSphere.renderer.material.SetTextureScale ("_MainTex", new Vector2 (1, Mathf.Sqrt (level) * 3f));
		
		// The firewall colour replaces the level colour. CalcLinks has already started growing the
		// sec sphere to 7; this tween repeats it after scaleTime+1.
		if (firewalled) {
			myColor = new Color (0.0f, 0.8f, 1.0f, 1.0f);
			iTween.ScaleTo (secSphere, iTween.Hash ("scale", Vector3.one * 7f, "time", 3, "delay", scaleTime + 1));
		} else if (level >= 3) {
			Debug.Log ("WOAH");
		}
		
		// Every node starts at zero scale. The larger tutorial node gets no scale-in tween here,
		// so it stays invisible until something else scales it.
		gameObject.transform.localScale = Vector3.zero;
		if (!tutorialLargerNode) {
			iTween.ScaleTo (gameObject, iTween.Hash ("scale", Vector3.one * myScale, "time", 1, "delay", scaleTime));
		}
		iTween.ColorTo (outSphere, iTween.Hash ("color", myColor, "time", .5F, "delay", 0));
		
		
		
		
		PickTitle ();
		
		// Ten empty entries set the size of the scrolling window Update keeps.
		flavorTextLines.Add (string.Empty);
		flavorTextLines.Add (string.Empty);
		flavorTextLines.Add (string.Empty);
		flavorTextLines.Add (string.Empty);
		flavorTextLines.Add (string.Empty);
		flavorTextLines.Add (string.Empty);
		flavorTextLines.Add (string.Empty);
		flavorTextLines.Add (string.Empty);
		flavorTextLines.Add (string.Empty);
		flavorTextLines.Add (string.Empty);
		
		flavorTextSourceLines.Add ("Reconstructing passwords... Done.");
		flavorTextSourceLines.Add ("Copying user details table... Done.");
		flavorTextSourceLines.Add ("Imaging HDD partition...");
		flavorTextSourceLines.Add ("Deleting select database targets...");
		flavorTextSourceLines.Add ("Installing monitor.exe relay program... Done.");
		flavorTextSourceLines.Add ("Backtracing host personnel details... Done.");
		flavorTextSourceLines.Add ("Installing middleman.exe intercept program...");
		flavorTextSourceLines.Add ("Instantiating dummy connection... Done.");
		flavorTextSourceLines.Add ("Deleting security records...");
		flavorTextSourceLines.Add ("Interrupting security reinstall attempt... Done.");
		flavorTextSourceLines.Add ("Generating overwrite seclog...");
		flavorTextSourceLines.Add ("Installing silence.exe cover program...");
		flavorTextSourceLines.Add ("Mapping server DB connections...");
		flavorTextSourceLines.Add ("Reconfiguring secgrid algorithm...");
		flavorTextSourceLines.Add ("Installing limited backdoor capability... Done.");
		flavorTextSourceLines.Add ("Scanning for recapture attempts...");
		flavorTextSourceLines.Add ("Checking for other hackers... None found.");
		flavorTextSourceLines.Add ("Prepping configuration for next nodehack...");
		flavorTextSourceLines.Add ("Adjusting for hack countermeasures...");
		flavorTextSourceLines.Add ("Scaling hack algorithm for new data...");
		flavorTextSourceLines.Add ("Ending security reincarnate.exe process...");
		flavorTextSourceLines.Add ("Feeding back secure traffic log...");
		flavorTextSourceLines.Add ("Auto-refreshing security credentials...");
		flavorTextSourceLines.Add ("Increasing profile for reduced ICE...");
		flavorTextSourceLines.Add ("Buffering external vr environment...");
		flavorTextSourceLines.Add ("Refreshing internal node visualization...");
		flavorTextSourceLines.Add ("Layering fresh alibi log files...");
		
		// Money nodes add finance lines to the random pool.
		if (specialMoneyNode) {
			flavorTextSourceLines.Add ("Copying financial records... Done.");
			flavorTextSourceLines.Add ("Scraping CC numbers...");
			flavorTextSourceLines.Add ("Starting new currency trace...");
		}
		
		
	}
	
	
	/// <summary>
	/// Chooses a bracketed display title by level. At levels 1 to 3 a money node swaps in a finance
	/// list; from level 4 on specialMoneyNode is ignored, and at level 0 or below the title stays
	/// as it was. The generated addresses use Random.Range(0,255) and (0,65535), whose upper bounds
	/// are excluded.
	/// </summary>
	void PickTitle ()
	{
		var tempNames = new List<string> ();
		
		if (level == 1) {
			
			tempNames.Add ("mermdcoffee.web wifi hub");
			tempNames.Add ("freehost.web shared host");
			tempNames.Add ("popsi.cle shared host");
			tempNames.Add ("trgd.web commons server");
			tempNames.Add ("gmthi.re host server");
			tempNames.Add ("riftory.web DB backup server");
			tempNames.Add ("rightrsblk.web host server");
			tempNames.Add ("vrhub.web host server");
			tempNames.Add ("" + Random.Range (0, 255) + "." + Random.Range (0, 255) + "." + Random.Range (0, 255) + "." + Random.Range (0, 255) + ":" + Random.Range (0, 65535));
			tempNames.Add ("" + Random.Range (0, 255) + "." + Random.Range (0, 255) + "." + Random.Range (0, 255) + "." + Random.Range (0, 255) + ":" + Random.Range (0, 65535));
			tempNames.Add ("" + Random.Range (0, 255) + "." + Random.Range (0, 255) + "." + Random.Range (0, 255) + "." + Random.Range (0, 255) + ":" + Random.Range (0, 65535));
			tempNames.Add ("" + Random.Range (0, 255) + "." + Random.Range (0, 255) + "." + Random.Range (0, 255) + "." + Random.Range (0, 255) + ":" + Random.Range (0, 65535));
			tempNames.Add ("" + Random.Range (0, 255) + "." + Random.Range (0, 255) + "." + Random.Range (0, 255) + "." + Random.Range (0, 255) + ":" + Random.Range (0, 65535));
			
			if (specialMoneyNode) {
				tempNames = new List<string> ();
				tempNames.Add ("prsnl.bank shared host");
				tempNames.Add ("blmdiner.web finance server");
				tempNames.Add ("poorchan.web finance server");
				tempNames.Add ("get.sy host server");
			}
			
			// The upper bound of Random.Range excludes Count, so the index is always valid.
			title = "[" + tempNames [Random.Range (0, tempNames.Count)] + "]";
		} else if (level == 2) {
			tempNames.Add ("yyytube.web video server");
			tempNames.Add ("prsnrsdlmma.web host server");
			tempNames.Add ("wannab.web DB server");
			tempNames.Add ("wikiquick.web host server");
			tempNames.Add ("richmed.tv video server");
			tempNames.Add ("" + Random.Range (0, 255) + "." + Random.Range (0, 255) + "." + Random.Range (0, 255) + "." + Random.Range (0, 255) + ":" + Random.Range (0, 65535));
			tempNames.Add ("" + Random.Range (0, 255) + "." + Random.Range (0, 255) + "." + Random.Range (0, 255) + "." + Random.Range (0, 255) + ":" + Random.Range (0, 65535));
			
			if (specialMoneyNode) {
				tempNames = new List<string> ();
				tempNames.Add ("frugalshop.web host server");
				tempNames.Add ("plen.ty finance server");
				tempNames.Add ("grabbag.web finance server");
				tempNames.Add ("hexgrid.web finance server");
			}
			
			title = "[" + tempNames [Random.Range (0, tempNames.Count)] + "]";
		} else if (level == 3) {
			tempNames.Add ("blogagog.web VPS server");
			tempNames.Add ("bluetube.web video server");
			tempNames.Add ("gifserv.web host server");
			tempNames.Add ("xqstcorp.se host server");
			
			if (specialMoneyNode) {
				tempNames = new List<string> ();
				tempNames.Add ("1stdistributed.bank proc. server");
				tempNames.Add ("paycent.bank proc. server");
				tempNames.Add ("eastunion.web finance server");
			}
			
			title = "[" + tempNames [Random.Range (0, tempNames.Count)] + "]";
		} else if (level >= 4) {

			tempNames.Add ("openleaks.web DB backup server");
			tempNames.Add ("notthensa.web DB backup server");
			tempNames.Add ("sna.gov sigint database");
			tempNames.Add ("nuclearcsa.mil admin server");
			tempNames.Add ("tmz.web skeletoncloset:DB");
			
			title = "[" + tempNames [Random.Range (0, tempNames.Count)] + "]";
			
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// While paused, both the texture scroll and the flavor timer stop.
		if (logic.paused) {
			return;
		}
		
		// Scroll speed is (sqrt(security)/10+0.5)/2 per second. Security 16 gives 0.45; a captured
		// node at 0 gives 0.25.
		secTexOffset += (Mathf.Sqrt (security) / 10f + 0.5f) / 2f * Time.deltaTime;
		secSphere.renderer.material.mainTextureOffset = new Vector2 (0, secTexOffset);
		
		if (side == Side.Player) {
			timeTilNextFlavorTextLine -= Time.deltaTime;
			if (timeTilNextFlavorTextLine <= 0) {
				
				// The timer is reset to 1 rather than topped up, so one long frame adds only one
				// line.
				timeTilNextFlavorTextLine = 1f;
				flavorTextLines.RemoveAt (0);
				flavorTextLines.Add (flavorTextSourceLines [Random.Range (0, flavorTextSourceLines.Count)]);
			}
		}
		
	}
	
	/// <summary>
	/// Recomputes totalSecurity and reprotected and shows or hides the security shell. Start calls
	/// it, and Capture calls it on each neighbour.
	/// </summary>
	public void CalcLinks ()
	{
		totalSecurity = security;
		reprotected = false;
		foreach (Node n in linkedNodes) {
			// The node is reprotected when any linked node on the same side is firewalled.
			if (n.firewalled && n.side == side) {
				reprotected = true;
			}
		}
		// The puzzle is built only once, so later calls skip this block and leave security as it
		// is.
		if (puzzle == null) {
			print (security + ", ts: " + totalSecurity);
			puzzle = new Puzzle (totalSecurity,puzzleScale);
			// The puzzle may make a different number of secplans than requested. Subtracting the
			// difference makes security equal the count; for example, asking for 5 and getting 4
			// sets security to 4.
			int whatDifference = totalSecurity - puzzle.secplans.Count;
			security -= whatDifference;
		}
		totalSecurity = puzzle.secplans.Count;
		
		
		// A protected node shows the shell grown to 7; otherwise the shell shrinks away over 1.5
		// s.
		if (reprotected || firewalled) {
			iTween.ScaleTo (secSphere, Vector3.one * 7f, 3);
		} else {
			iTween.ScaleTo (secSphere, Vector3.zero, 1.5f);
		}
	}
	
	public void Capture ()
	{
		// The sound plays only if the node was still the computer's. Inside this node it uses the
		// player's audio, and elsewhere the node's own AudioSource.
		if (side == Side.Computer) {
			if (GameLogic.state == GameState.InNode && logic.currentNode == this) {
				logic.player.PlayerAudio.Capture.Play ();
				
			} else {
				audio.clip = CaptureClip;
				audio.Play ();
			}
		}
		
		side = Side.Player;
		
		// Zero security also slows the Update scroll to its base speed.
		security = 0;
		
		firewalled = false;
		myColor = new Color (1f, 0.15f, .15f);
		iTween.ScaleTo (secSphere, Vector3.zero, 2);
		iTween.ColorTo (outSphere, iTween.Hash ("color", myColor, "time", .5F));
		iTween.ColorTo (inSphere, iTween.Hash ("color", myColor, "time", .5F));
		foreach (Link l in links) {
			l.recolor ();
		}
		
		// Neighbours check again because this node's side change can alter their reprotected
		// state.
		foreach (Node n in linkedNodes) {
			n.CalcLinks ();
		}
		
		if (logic.currentNode == this) {
			logic.player.FadeOutHackProjectiles ();
		}
		
		// A captured endpoint's orb shrinks to 0.3 scale after 3 s.
		if (isEndpoint) {
			iTween.ScaleTo (logic.dataOrb.gameObject, iTween.Hash ("scale", Vector3.one * 0.3f, "time", 1.5F, "delay", 3));
		}
		
		
	}
	
	/// <summary>
	/// Captures with no firewall or reprotection check, then pays the bounty and spreads the virus
	/// tagged with the global currentVirusNum.
	/// </summary>
	public void VirusFirstCapture ()
	{
		Capture ();
		
		logic.player.money += bounty;
		bounty = 0;
		
		foreach (Link l in links) {
			l.PropagateVirus (this, GameLogic.currentVirusNum);
		}
	}
	
	/// <summary>
	/// A firewalled or reprotected node ignores the virus completely. The bounty is paid and then
	/// zeroed, so later attempts pay nothing.
	/// </summary>
	public void VirusCaptureAttempt (int virusNum)
	{
		if (firewalled || reprotected) {
			return;
		}
		
		if (bounty > 0) {
			// The money label grows in at 0.2 s and shrinks away at 1.7 s.
			iTween.ScaleTo (MoneyText.gameObject, iTween.Hash ("scale", Vector3.one, "time", .5F, "delay", .2F));
			iTween.ScaleTo (MoneyText.gameObject, iTween.Hash ("scale", Vector3.zero, "time", .5F, "delay", 1.7F));
		}
		
		logic.player.money += bounty;
		bounty = 0;
		
		Capture ();
		
		foreach (Link l in links) {
			l.PropagateVirus (this, virusNum);
		}
	}
	
	/// <summary>
	/// Swaps the outside spheres for the inner sphere. For an enemy node it lays out its puzzle in
	/// front of the node's face, and for a captured node it shows the node UI.
	/// </summary>
	public void PlayerEnters ()
	{
		secSphere.SetActive (false);
		outSphere.SetActive (false);
		inSphere.SetActive (true);
		iTween.ColorTo (inSphere, iTween.Hash ("color", myColor, "time", 0, "delay", 0));
		
		if (side == Side.Computer) {
			//instantiate the node layout
			logic.InstantiatePuzzle (puzzle);
			
			// The display is pushed one x-scale back along forward and turned 180° to face the
			// player.
			logic.PuzzleDisplay.transform.position = gameObject.transform.position - gameObject.transform.forward * gameObject.transform.localScale.x;
			logic.PuzzleDisplay.transform.rotation = gameObject.transform.rotation;
			logic.PuzzleDisplay.transform.Rotate (0, 180, 0);
			
			logic.PuzzleBackground.renderer.material.mainTextureScale = new Vector2 (20, 20) * puzzleScale;
			
			iTween.ScaleTo (logic.PuzzleDisplay, iTween.Hash ("scale", new Vector3 (3, 3, 3) * puzzleScale, "time", 2, "delay", .5f));
			iTween.ColorTo (logic.PuzzleDisplay, iTween.Hash ("color", new Color (1f, 1f, 1f, .9f), "time", 1, "delay", .5f));
		}
		logic.nodeUI.InstaDeactivate ();
		logic.nodeUI.transform.position = gameObject.transform.position + new Vector3 (0f, 0.5f * gameObject.transform.localScale.x, 0) - gameObject.transform.forward * gameObject.transform.localScale.x;
		logic.nodeUI.transform.rotation = gameObject.transform.rotation;
		logic.nodeUI.transform.Rotate (0, 180, 0);
		logic.nodeUI.transform.localScale = gameObject.transform.localScale * 1.15f;
		// The node UI is shown only once the node is the player's, and transitionTime is set to
		// 1.55 then.
		if (side == Side.Player) {
			logic.nodeUI.InstaActivate (this, 1);
			
			GameLogic.transitionTime = 1.55f;
		}
		
		// Inside an uncaptured endpoint the orb is hidden, and inside a captured one it sits at
		// 0.3. It draws just after the transition tube's end point.
		if (isEndpoint) {
			if (side == Side.Computer) {
				logic.dataOrb.transform.localScale = Vector3.zero;
			} else {
				logic.dataOrb.transform.localScale = Vector3.one * 0.3f;
			}
			logic.dataOrb.orb.renderer.material.renderQueue = logic.transitionTube.endingPoint.gameObject.renderer.material.renderQueue + 1;
		}
	}
	
	/// <summary>
	/// Adds up the sizes of malware and security programs on tagged objects and captures the node
	/// if malware is more than four times larger. For example, 9 against 2 captures, since 9 &gt;
	/// 8. With no security programs, any malware captures; with none at all, 0 &gt; 0 fails.
	/// </summary>
	public void PlayerLeaves ()
	{
		GameObject[] tempMals = GameObject.FindGameObjectsWithTag ("malware");
		float malsize = 0;
		foreach (GameObject g in tempMals) {
			malsize += g.GetComponent<Malware> ().size;
		}
		
		GameObject[] tempSecs = GameObject.FindGameObjectsWithTag ("secprog");
		float secsize = 0;
		foreach (GameObject g in tempSecs) {
			secsize += g.GetComponent<SecProgram> ().size;
		}
		
		if (malsize > secsize * 4) {
			logic.player.money += bounty;
			bounty = 0;
			Capture ();
		}
		
		outSphere.SetActive (true);
		inSphere.SetActive (false);
		// The sec sphere comes back only on a node still held by the computer.
		if (side == Side.Computer) {
			secSphere.SetActive (true);
		}
		// The size tally above is taken before this cleanup.
		logic.CleanUpPuzzle ();
		
		// An uncaptured endpoint shows its orb at full size again, drawn before the out sphere.
		if (isEndpoint && side == Side.Computer) {
			logic.dataOrb.transform.localScale = Vector3.one;
			logic.dataOrb.orb.renderer.material.renderQueue = outSphere.renderer.material.renderQueue - 1;
		}
	}
	
	public void PlayerStartsLeaving ()
	{
		// Shrinks and fades the puzzle display, and on the tutorial money node moves the tutorial
		// to the ExitNode phase.
		iTween.ScaleTo (logic.PuzzleDisplay, iTween.Hash ("scale", Vector3.zero, "time", 1.5f));
		iTween.ColorTo (logic.PuzzleDisplay, iTween.Hash ("color", Color.clear, "time", .5f));
		
		logic.nodeUI.Deactivate (true);
		
		if (tutorialMoneyNode) {
			logic.ProgressTutorialPhase (TutorialPhase.ExitNode);
		}
	}
}
