/*
 * Runs the in-node panel. Entering a node credits the node's bounty and compute reward to the
 * player, fills the text meshes with stats and prices, and scales the panel pieces in with iTween
 * tweens named "activation". Each frame, Update casts a ray from the player's pointer to highlight
 * the virus and hack buttons, buys on a Forward press, and on endpoint nodes starts tube travel. A
 * purchase deducts money, doubles the price, animates the text through ValueTo callbacks and calls
 * UpdateStats when done. Deactivate, InstaDeactivate and Interrupt cancel pending scale-ins by
 * that shared tween name.
 */
using UnityEngine;

public class NodeUI : MonoBehaviour {

	public Player player;
	private tk2dTextMesh CPUDescription;
	private tk2dTextMesh CPUOption;
	private tk2dTextMesh LevelIndicator;
	private GameObject FlavorText;
	private tk2dTextMesh NodeName;
	private tk2dTextMesh VirusOption;
	private tk2dTextMesh VirusDescription;
	private tk2dTextMesh NodeMoney;
	private tk2dTextMesh PlayerMoney;
	private tk2dTextMesh NewHackNote;
	private GameObject CPUOptionButton;
	private GameObject VirusOptionButton;
	private GameLogic logic;

	private Color bgcolor = new Color(1.0f,0.0f,0.0f,0.9f);
	public tk2dTextMesh FlavorTextText;
	/// <summary>
	/// Snapshots taken before a transfer, so the ValueTo countdown callbacks show in-between totals
	/// from a fixed base while the real node and player values have already changed.
	/// </summary>
	private float nodeBeforeMoney;
	private float playerBeforeMoney;
	private float playerAfterMoney;
	private float nodeBeforeCPU;
	private float playerBeforeCPU;
	private float playerBeforeVirusCost;
	private float playerBeforeHackCost;
	/// <summary>
	/// Last frame's hover state; comparing it with this frame's plays the hover sound only on the
	/// frame the pointer first lands on a button.
	/// </summary>
	private bool hoveringVirus;
	private bool hoveringCPU;

	public GameObject HackProjectilePrefab, VirusPrefab;
	private bool addedNewHack;
	/// <summary>
	/// True while Update may skip the running entry or notification animation on a Forward or Back
	/// press.
	/// </summary>
	public bool interruptable;
	/// <summary>
	/// Highlight strength kept in 0..1 by Update; 0 draws the button white and 1 draws it pure red.
	/// </summary>
	private float virusOptionColor;
	private float cpuOptionColor;

	// Use this for initialization
	void Start () {
		// Prepares iTween on this object so the zero-time ScaleTo calls at the end of Start act at
		// once.
		iTween.Init (gameObject);

		// Needs an object named "GameLogic" in the scene; without it the GetComponent call throws.
		logic = GameObject.Find ("GameLogic").GetComponent<GameLogic> ();

        // Each lookup follows a child path under this panel; a missing child makes the chained
        // .gameObject throw.
        CPUOption = gameObject.transform.Find("CPUOption").gameObject.GetComponent<tk2dTextMesh>();
        CPUDescription = gameObject.transform.Find("CPUOption/CPUDescription").gameObject.GetComponent<tk2dTextMesh>();

		LevelIndicator = gameObject.transform.Find("LevelIndicator").gameObject.GetComponent<tk2dTextMesh>();
		FlavorText = gameObject.transform.Find("FlavorText").gameObject;
		NodeName = gameObject.transform.Find("NodeName").gameObject.GetComponent<tk2dTextMesh>();
		VirusOption = gameObject.transform.Find("VirusOption").gameObject.GetComponent<tk2dTextMesh>();
		VirusDescription = gameObject.transform.Find("VirusOption/VirusDescription").gameObject.GetComponent<tk2dTextMesh>();
		NodeMoney = gameObject.transform.Find("NodeMoney").gameObject.GetComponent<tk2dTextMesh>();
		PlayerMoney = gameObject.transform.Find("PlayerMoney").gameObject.GetComponent<tk2dTextMesh>();
		NewHackNote = gameObject.transform.Find("NewHackNote").gameObject.GetComponent<tk2dTextMesh>();

		VirusOptionButton = gameObject.transform.Find("VirusOption/ButtonQuad").gameObject;
		CPUOptionButton = gameObject.transform.Find("CPUOption/ButtonQuad").gameObject;

		// Raises the render queue of every direct child by 8 and every grandchild by 7, so the
		// panel draws after materials left at their base queue. For FlavorText the loop works on
		// its first child instead, and the inner loop then walks that child's children.
		for (int i = 0; i < gameObject.transform.childCount; i++ ) {
			GameObject child = gameObject.transform.GetChild(i).gameObject;
			if (child.name == "FlavorText") 
				child = child.transform.GetChild(0).gameObject;

			child.renderer.material.renderQueue += 8;

			for (int j = 0; j < child.transform.childCount; j++) {
				GameObject childChild = child.transform.GetChild(j).gameObject;
				childChild.renderer.material.renderQueue += 7;


			}

		}

		// Extra offsets on top of the loop: the button quads end at +9 and the descriptions at +8,
		// above their +8 option text. The note ends at +10 and its UIQuad at +9.
		VirusOptionButton.renderer.material.renderQueue += 2;
		CPUOptionButton.renderer.material.renderQueue += 2;
		VirusDescription.renderer.material.renderQueue ++;
		CPUDescription.renderer.material.renderQueue ++;
		NewHackNote.renderer.material.renderQueue += 2;
		NewHackNote.transform.Find("UIQuad").gameObject.renderer.material.renderQueue += 2;

		// A zero time shrinks every piece to nothing at start; the activation tweens later grow
		// them to 0.1.
		iTween.ScaleTo(CPUOption.gameObject, Vector3.zero, 0f);
		iTween.ScaleTo(LevelIndicator.gameObject, Vector3.zero, 0f);
		iTween.ScaleTo(FlavorText.gameObject, Vector3.zero, 0f);
		iTween.ScaleTo(NodeName.gameObject, Vector3.zero, 0f);
		iTween.ScaleTo(VirusOption.gameObject, Vector3.zero, 0f);
		iTween.ScaleTo(NodeMoney.gameObject, Vector3.zero, 0f);
		iTween.ScaleTo(PlayerMoney.gameObject, Vector3.zero, 0f);
		iTween.ScaleTo(NewHackNote.gameObject, Vector3.zero, 0f);
	}

	// Update is called once per frame
	void Update () {

        // While paused everything below is skipped, including the highlight fade, so button
        // colours freeze.
        if (logic.paused)
            return;

		// Rebuilt every frame so the flavor lines track whatever node is current.
		BuildFlavorText ();

		bool doHoverVirus = false;
		bool doHoverCPU = false;


		if (GameLogic.state == GameState.InNode) {
			if (interruptable) {
				// Skipping jumps straight to the button stage by way of Interrupt.
				if (Input.GetButtonDown("Forward") || Input.GetButtonDown("Back")) {
					Interrupt (true);
				}
			}
		}

		// Highlights fade at 3 per second. Hovering an affordable virus adds 6 per second, a net
		// +3, so it reaches full red in about 1/3 s. The hack button adds 9, a net +6, so it takes
		// about 1/6 s.
		virusOptionColor -= 3*Time.deltaTime;
		cpuOptionColor -= 3*Time.deltaTime;
		// Hovering and buying work only while no transition is running; each purchase sets
		// transitionTime to 2.5, which blocks a second buy during its animation.
		if (GameLogic.state == GameState.InNode && GameLogic.transitionTime <= 0) {
			RaycastHit hit;
			// hit holds data only when isColliding is true, so every test below checks both.
			bool isColliding = Physics.Raycast(new Ray(player.pointer.transform.position,player.pointer.transform.forward),out hit);

			if (isColliding && hit.collider.gameObject == VirusOptionButton) {
				// In tutorial mode a button responds only in the phase that teaches that purchase.
				if (!logic.tutorialMode || logic.phase == TutorialPhase.BuyVirus) {
					doHoverVirus = true;
					if (player.money >= player.currentVirusCost) {
						virusOptionColor += 3.0f*2.0f*Time.deltaTime;
					}
				}
			} 

			if (isColliding && hit.collider.gameObject == CPUOptionButton) {
				if (!logic.tutorialMode || logic.phase == TutorialPhase.BuyHack) {
					doHoverCPU = true;
					if (player.money >= player.currentHackCost) {
						cpuOptionColor += 3.0f*3.0f*Time.deltaTime;
					}
				}
			}

			// On an endpoint node, pointing at the transition tube and pressing Forward starts the
			// trip out.
			if (logic.currentNode.isEndpoint) {
				if (isColliding && hit.collider.gameObject == logic.transitionTube.gameObject) {

					if (Input.GetButtonDown("Forward")) {
						string sceneToLoad = "LoadTimeTrial";

						if (logic.tutorialMode) {
							sceneToLoad = "LoadTimeTrial";
						}

						// Tutorial runs leave difficulty unchanged, so they never move the run
						// toward the endgame branch in InstaActivate.
						if (!logic.tutorialMode) {
							logic.difficulty ++;
						}
						Debug.Log("difficulty: "+logic.difficulty);
						// 16 keeps the Update gate closed for the whole trip. The 10 s move then
						// calls the method named by sceneToLoad on the GameLogic object.
						GameLogic.transitionTime = 16;
						iTween.MoveTo(player.gameObject, iTween.Hash("position", logic.transitionTube.endingPoint.transform.position, 
						                                                                          "time", 10, "delay", 0, "easetype", iTween.EaseType.easeInCubic, 
						                                                                          "oncomplete",sceneToLoad,"oncompletetarget",logic.gameObject));
						player.PlayerAudio.TubeTravelAudio.Play();
					}
				
				}
			}

			
			// Hover state and sounds are updated only when the virus is affordable; otherwise
			// hoveringVirus keeps its old value.
			if (player.money >= player.currentVirusCost) {
				
				if (hoveringVirus && !doHoverVirus) {
				} else if (!hoveringVirus && doHoverVirus) {
					player.PlayerAudio.ButtonHover.Play();
				}
				
				hoveringVirus = doHoverVirus;
				
				// Buying needs the pointer on the button and Forward pressed in the same frame.
				if (hoveringVirus && Input.GetButtonDown("Forward") ) {
					BuyNewVirus();
					player.PlayerAudio.ButtonSelect.Play();
				}
			}
			
			// Same pattern as the virus button, priced by currentHackCost.
			if (player.money >= player.currentHackCost) {
				
				if (hoveringCPU && !doHoverCPU) {
				}
				else if (!hoveringCPU && doHoverCPU) {
					player.PlayerAudio.ButtonHover.Play();
				}
				
				hoveringCPU = doHoverCPU;
				
				if (hoveringCPU && Input.GetButtonDown("Forward") ) {
					BuyNewHack();
					player.PlayerAudio.ButtonSelect.Play();
				}
			}
		}

		// Clamping after all this frame's changes keeps the fade from building up below 0 or above
		// 1.
		cpuOptionColor = Mathf.Clamp01(cpuOptionColor);
		virusOptionColor = Mathf.Clamp01(virusOptionColor);

		// Green and blue drop as the value rises: 0 gives white (1,1,1), 0.5 gives (1,0.5,0.5), 1
		// gives red.
		CPUOptionButton.renderer.material.color = new Color(1.0f,1.0f-cpuOptionColor,1.0f-cpuOptionColor,1.0f);
		VirusOptionButton.renderer.material.color = new Color(1.0f,1.0f-virusOptionColor,1.0f-virusOptionColor,1.0f);
	}


	/// <summary>
	/// Refreshes the stats, then after the delay scales in the name and level and, on normal nodes,
	/// the options, money and flavor text. Each tween is named "activation" so the deactivate paths
	/// can cancel them. Setting interruptable false means this stage can't be skipped.
	/// </summary>
	public void InstaActivate(Node node, float delay) {
		UpdateStats();
		interruptable = false;


		player.PlayerAudio.ScaleIn.PlayDelayed(delay);


		iTween.ScaleTo(NodeName.gameObject, iTween.Hash("name","activation","scale", Vector3.one*0.1f, "time",1.5f, "delay",delay));
		iTween.ScaleTo(LevelIndicator.gameObject, iTween.Hash("name","activation","scale", Vector3.one*0.1f, "time",1.5f, "delay", delay));

		if (!node.isEndpoint) {
			// During the tutorial's hack phases the virus option stays hidden; ScaleInVirusOption
			// shows it later.
			if (!logic.tutorialMode || (logic.phase != TutorialPhase.BuyHack && logic.phase != TutorialPhase.HackedNode && logic.phase != TutorialPhase.HackEasyNode)) {
				iTween.ScaleTo(VirusOption.gameObject, iTween.Hash("name","activation","scale", Vector3.one*0.1f, "time",1.5f, "delay", delay));
			}
			iTween.ScaleTo(CPUOption.gameObject, iTween.Hash("name","activation","scale", Vector3.one*0.1f, "time",1.5f, "delay", delay));
			iTween.ScaleTo(PlayerMoney.gameObject, iTween.Hash("name","activation","scale", Vector3.one*0.1f, "time",1.5f, "delay", delay));
			iTween.ScaleTo(FlavorText.gameObject, iTween.Hash("name","activation","scale", Vector3.one*0.1f, "time",1.5f, "delay", delay));
		}

		if (node.isEndpoint) {

			// Below difficulty 3 an endpoint gets the transition tube. Anything higher takes the
			// endgame branch below.
			if (logic.difficulty<3) {

				// Places the tube three node widths behind the node along its forward axis, raised
				// by 0.15, and turned to face back. Example: node at the origin with forward
				// (0,0,1) and x scale 2 puts the tube at (0,0.15,-6).
				logic.transitionTube.transform.position = node.transform.position - (node.transform.localScale.x*node.transform.forward) * 3 + new Vector3(0,0.15f,0);
				logic.transitionTube.transform.rotation = node.transform.rotation;
				logic.transitionTube.transform.Rotate(0, 180, 0);
				iTween.ScaleTo(logic.transitionTube.gameObject, iTween.Hash("scale", Vector3.one*(2.5f), 
				                                                           "time",2, "delay", 1.5f + delay, "easetype", iTween.EaseType.easeInOutQuad));
				// The data orb travels into the tube after the tube has grown, then gets a "Hide"
				// message.
				iTween.MoveTo(logic.dataOrb.gameObject, iTween.Hash("position", logic.transitionTube.endingPoint.transform.position, 
				                                                    "time", 6.5f, "delay", 3.5f + delay, "easetype", iTween.EaseType.linear, 
				                                                    "oncomplete","Hide","oncompletetarget",logic.dataOrb.gameObject));

				// Only raises transitionTime to at least 4.7, never shortens a longer running
				// transition.
				if (GameLogic.transitionTime < 4.7f) {
					GameLogic.transitionTime = 4.7f;
				}
			}

			// END GAME!

			else {
				// Parenting the orb to the player makes it follow the player's endgame fall.
				// EndgameSequence2 undoes this.
				logic.dataOrb.transform.parent = player.transform;
				iTween.MoveTo(logic.dataOrb.gameObject, iTween.Hash("position", ((node.transform.position + player.transform.position)/2), 
				                                                    "time", 1, "delay", delay, "oncomplete","EndgameSequence","oncompletetarget",gameObject));
				// 14.5 covers the 1 s orb move, EndgameSequence's 3.5 s wait and 4 s drop, and
				// EndgameSequence2's 5 s return.
				GameLogic.transitionTime = 14.5f;

				
			}
		}

	}

	/// <summary>
	/// Runs when the orb reaches the midpoint. It logs the time, then drops the player far below
	/// after 3.5 s while the glow fades from 1.25 to 0. The orb shrinks away at 5.5 s, and
	/// EndgameSequence2 runs when the drop ends.
	/// </summary>
	public void EndgameSequence() {
		logic.LogTime();
		player.MoveBack();
		iTween.MoveTo(player.gameObject, iTween.Hash("position", new Vector3(0,-1200,0), 
		                                             "time", 4, 
		                                             "easetype", iTween.EaseType.easeInQuad, 
		                                             "delay",3.5f, "oncomplete","EndgameSequence2","oncompletetarget",gameObject));
		iTween.ScaleTo(logic.dataOrb.gameObject, iTween.Hash("scale", Vector3.zero, "time",1.5f,"delay",5.5f));
		iTween.ValueTo(player.gameObject, iTween.Hash("time",2f, "delay", 3.5f, "from",1.25f,"to",0f, "onupdate","AdjustTotalGlow"));
		player.PlayerAudio.ScaleIn.PlayDelayed(5.5f);
	}

	/// <summary>
	/// Resets the game, puts the player above the origin with the main menu loaded, brings the glow
	/// back and eases the player down to the origin. The orb is unparented last.
	/// </summary>
	public void EndgameSequence2() {
		logic.ResetAll();
		player.transform.position = new Vector3(0,100,0);
		player.crosshair.SetDist(8);
		logic.mainMenu.LoadMainMenu();

		iTween.ValueTo(player.gameObject, iTween.Hash("time",2f, "delay", 0, "from",0f,"to",1.25f, "onupdate","AdjustTotalGlow"));

		iTween.MoveTo(player.gameObject, iTween.Hash("position", Vector3.zero, 
		                                             "time", 5, 
		                                             "easetype", iTween.EaseType.easeOutCirc, 
		                                             "delay",0));

		logic.dataOrb.transform.parent = null;
	}

	/// <summary>
	/// A node with no bounty goes straight to InstaActivate after 1 s. Otherwise the bounty is
	/// shown draining into the player's money, and ActivateSecondStage brings up the buttons.
	/// </summary>
	public void Activate(Node node) {
		interruptable = true;
		if (node.bounty == 0){
			InstaActivate(node, 1);

        } else {
			// Credits the money at once and zeroes node.bounty; the countdown below only animates
			// from the saved snapshots. Example: bounty 40 and player 10 shows the node going from
			// $40.0 to $0.0 and the player from $10.0 to $50.0.
			UpdateStats();

			player.PlayerAudio.ScaleIn.PlayDelayed(0);
			iTween.ScaleTo(NodeMoney.gameObject, iTween.Hash("name","activation","scale", Vector3.one*0.1f, "time",1f));
			
			if (!node.isEndpoint) {
				iTween.ScaleTo(PlayerMoney.gameObject, iTween.Hash("name","activation","scale", Vector3.one*0.1f, "time",1f));
			}
			
			iTween.ScaleTo(NodeName.gameObject, iTween.Hash("name","activation","scale", Vector3.one*0.1f, "time",1f));
			
			iTween.ValueTo(gameObject, iTween.Hash("name","activation","from",0,"to",nodeBeforeMoney, "onupdate", "UpdateBountyCountdown", 
			                                       "delay",1.5f, "time",1.0f));
			
			player.PlayerAudio.Money.PlayDelayed(1.5f);
			
			player.PlayerAudio.ScaleOut.PlayDelayed(2.75f);

			// When NodeMoney finishes shrinking at about 3.75 s, ActivateSecondStage runs, unless
			// a deactivate path has stopped this "activation" tween first.
			iTween.ScaleTo(NodeMoney.gameObject, iTween.Hash("name","activation","scale", Vector3.zero, "time",1f, "delay",2.75f,
			                                                 "oncomplete", "ActivateSecondStage", "oncompletetarget", gameObject));
		}
	}

	public void ActivateSecondStage () {
		// Uses logic.currentNode, not the node given to Activate. Bounty and gflopsToGive are
		// already zero, so the second UpdateStats normally only refreshes text.
		InstaActivate(logic.currentNode, 0);
	}

	/// <summary>
	/// Shows the virus option on its own, for the tutorial phases where InstaActivate left it
	/// hidden.
	/// </summary>
	public void ScaleInVirusOption(float delay) {
		iTween.ScaleTo(VirusOption.gameObject, iTween.Hash("name","activation","scale", Vector3.one*0.1f, "time",1.5f, "delay", delay));
	}

	private void UpdateStats() {
		Node node = logic.currentNode;

		// The node's compute reward is credited as whole hacks; addedNewHack tells that it gave one.
		int hacksBefore = player.hacks;

		Debug.Log("adding gflops");
		// The cast drops the fraction: a reward of 2.7 adds 2 hacks, and the leftover 0.7 is lost
		// when the field is zeroed.
		player.hacks += (int)node.gflopsToGive;
		node.gflopsToGive = 0;

		if (player.hacks > hacksBefore) {
			addedNewHack = true;
		}


        // Snapshots are taken before the transfer so the bounty countdown can run from the old
        // totals.
        nodeBeforeMoney = node.bounty;
		playerBeforeMoney = player.money;
		playerAfterMoney = player.money + node.bounty;

		NodeMoney.text = "This node contains:\n$" + nodeBeforeMoney.ToString("F1");
		NodeMoney.Commit();

		PlayerMoney.text = "You have: $" + playerBeforeMoney.ToString("F1");
		PlayerMoney.Commit();

		player.money += node.bounty;

		node.bounty = 0;

        NodeName.text = node.title;
        NodeName.Commit();

		// The preview matches the doubling done on each purchase: a price of 10 shows "Next hack
		// will cost $20.0".
		float newHackCost = player.currentHackCost*2f;
		string word = "hack";
		// Only exactly one takes the singular, so 0 reads "0 hacks".
		if (player.hacks != 1)
			word = "hacks";

		CPUDescription.text = "You currently\nhave " + player.hacks + " " + word + "\n\n" + "Next hack will\ncost $" + newHackCost.ToString("F1");
		CPUDescription.Commit();

        CPUOption.text = "Add New Hack?\n($" + player.currentHackCost.ToString("F1") + ")";
        CPUOption.Commit();

        LevelIndicator.text = "Level " + node.level + " node";
        LevelIndicator.Commit();


		float newVirusCost = player.currentVirusCost*2f;
		string word2 = "virus";
		if (player.viruses != 1)
			word2 = "viruses";

		VirusDescription.text = "You currently\nhave " + player.viruses + " " + word2 + ".\n\n" + "Next virus will\ncost $" + newVirusCost.ToString("F1");
		VirusDescription.Commit();

		VirusOption.text = "Buy Virus?\n($" + player.currentVirusCost.ToString("F1") + ")";
		VirusOption.Commit();
		
        BuildFlavorText();
	}

	private void BuildFlavorText() {
		string text = string.Empty;
		// With no current node the flavor text is cleared; otherwise each line is followed by a
		// newline.
		if (logic.currentNode != null) {
			for (int i = 0; i < logic.currentNode.flavorTextLines.Count; i++) {
				text += logic.currentNode.flavorTextLines[i] + "\n";
			}
		}
		FlavorTextText.text = text;
		FlavorTextText.Commit();
	}


	/// <summary>
	/// The null checks only log. Stopping every "activation" tween keeps a pending delayed scale-in
	/// or ActivateSecondStage from reopening the panel, then each piece shrinks over 1 s. Tweens
	/// started without that name keep running.
	/// </summary>
	public void Deactivate(bool sound) {
		if (gameObject == null)
			Debug.Log("gameObject is null");
		if (PlayerMoney.gameObject == null)
			Debug.Log("PlayerMoney.gameObject is null");
		if (NodeName.gameObject == null)
			Debug.Log("NodeName.gameObject is null");
		if (CPUOption.gameObject == null)
			Debug.Log("CPUOption.gameObject is null");
		if (LevelIndicator.gameObject == null)
			Debug.Log("CPUStats.gameObject is null");
		if (FlavorText.gameObject == null)
			Debug.Log("FlavorText.gameObject is null");
		if (VirusOption.gameObject == null)
			Debug.Log("VirusOption.gameObject is null");
		if (NodeMoney.gameObject == null)
			Debug.Log("NodeMoney.gameObject is null");
		if (NewHackNote.gameObject == null)
			Debug.Log("NewHackNote.gameObject is null");

		iTween.StopByName(gameObject, "activation");
		iTween.StopByName(PlayerMoney.gameObject, "activation");
		iTween.StopByName(NodeName.gameObject, "activation");
		iTween.StopByName(CPUOption.gameObject, "activation");
		iTween.StopByName(LevelIndicator.gameObject, "activation");
		iTween.StopByName(FlavorText.gameObject, "activation");
		iTween.StopByName(VirusOption.gameObject, "activation");
		iTween.StopByName(NodeMoney.gameObject, "activation");
		iTween.StopByName(NewHackNote.gameObject, "activation");



		iTween.ScaleTo(PlayerMoney.gameObject, Vector3.zero, 1f);
		iTween.ScaleTo(NodeName.gameObject, Vector3.zero, 1f);
		iTween.ScaleTo(CPUOption.gameObject, Vector3.zero, 1f);
		iTween.ScaleTo(LevelIndicator.gameObject, Vector3.zero, 1f);
		iTween.ScaleTo(FlavorText.gameObject, Vector3.zero, 1f);
		iTween.ScaleTo(VirusOption.gameObject, Vector3.zero, 1f);
		iTween.ScaleTo(NodeMoney.gameObject, Vector3.zero, 1f);
		iTween.ScaleTo(NewHackNote.gameObject, Vector3.zero, 1f);

		if(sound)
			player.PlayerAudio.ScaleOut.Play();
	}

	/// <summary>
	/// Same cancellation as Deactivate, but the pieces vanish in the same frame and no sound plays.
	/// </summary>
	public void InstaDeactivate() {
		if (gameObject == null)
			Debug.Log("gameObject is null");
		if (PlayerMoney.gameObject == null)
			Debug.Log("PlayerMoney.gameObject is null");
		if (NodeName.gameObject == null)
			Debug.Log("NodeName.gameObject is null");
		if (CPUOption.gameObject == null)
			Debug.Log("CPUOption.gameObject is null");
		if (LevelIndicator.gameObject == null)
			Debug.Log("CPUStats.gameObject is null");
		if (FlavorText.gameObject == null)
			Debug.Log("FlavorText.gameObject is null");
		if (VirusOption.gameObject == null)
			Debug.Log("VirusOption.gameObject is null");
		if (NodeMoney.gameObject == null)
			Debug.Log("NodeMoney.gameObject is null");
		if (NewHackNote.gameObject == null)
			Debug.Log("NewHackNote.gameObject is null");

		iTween.StopByName(gameObject, "activation");
		iTween.StopByName(PlayerMoney.gameObject, "activation");
		iTween.StopByName(NodeName.gameObject, "activation");
		iTween.StopByName(CPUOption.gameObject, "activation");
		iTween.StopByName(LevelIndicator.gameObject, "activation");
		iTween.StopByName(FlavorText.gameObject, "activation");
		iTween.StopByName(VirusOption.gameObject, "activation");
		iTween.StopByName(NodeMoney.gameObject, "activation");
		iTween.StopByName(NewHackNote.gameObject, "activation");



		PlayerMoney.gameObject.transform.localScale = Vector3.zero;
		NodeName.gameObject.transform.localScale = Vector3.zero;
		CPUOption.gameObject.transform.localScale = Vector3.zero;
		LevelIndicator.gameObject.transform.localScale = Vector3.zero;
		FlavorText.gameObject.transform.localScale = Vector3.zero;
		VirusOption.gameObject.transform.localScale = Vector3.zero;
		NodeMoney.gameObject.transform.localScale = Vector3.zero;
		NewHackNote.gameObject.transform.localScale = Vector3.zero;
	}


	/// <summary>
	/// Cancels the bounty or notification animation and shrinks the money and note. It then runs
	/// the button stage after 1 s. Money was already credited in UpdateStats, so skipping loses
	/// nothing.
	/// </summary>
	public void Interrupt(bool sound) {
		if (gameObject == null)
			Debug.Log("gameObject is null");
		if (PlayerMoney.gameObject == null)
			Debug.Log("PlayerMoney.gameObject is null");
		if (NodeName.gameObject == null)
			Debug.Log("NodeName.gameObject is null");
		if (CPUOption.gameObject == null)
			Debug.Log("CPUOption.gameObject is null");
		if (LevelIndicator.gameObject == null)
			Debug.Log("CPUStats.gameObject is null");
		if (FlavorText.gameObject == null)
			Debug.Log("FlavorText.gameObject is null");
		if (VirusOption.gameObject == null)
			Debug.Log("VirusOption.gameObject is null");
		if (NodeMoney.gameObject == null)
			Debug.Log("NodeMoney.gameObject is null");
		if (NewHackNote.gameObject == null)
			Debug.Log("NewHackNote.gameObject is null");

		iTween.StopByName(gameObject, "activation");
		iTween.StopByName(PlayerMoney.gameObject, "activation");
		iTween.StopByName(NodeName.gameObject, "activation");
		iTween.StopByName(CPUOption.gameObject, "activation");
		iTween.StopByName(LevelIndicator.gameObject, "activation");
		iTween.StopByName(FlavorText.gameObject, "activation");
		iTween.StopByName(VirusOption.gameObject, "activation");
		iTween.StopByName(NodeMoney.gameObject, "activation");
		iTween.StopByName(NewHackNote.gameObject, "activation");
		iTween.ScaleTo(NodeMoney.gameObject, Vector3.zero, 1f);
		iTween.ScaleTo(NewHackNote.gameObject, Vector3.zero, 1f);

		if(sound)
			player.PlayerAudio.ScaleOut.Play();

		InstaActivate(logic.currentNode, 1f);
		// Keeps hover and buying off until just after the 1 s scale-in delay.
		GameLogic.transitionTime = 1.1f;
	}


	/// <summary>
	/// Runs as the onstart of a notification's scale-out, so Forward or Back stops skipping once
	/// the note starts to leave.
	/// </summary>
	public void InterruptableOff() {
		interruptable = false;
	}

	private void PresentNewHackNotification(float delay) {
		interruptable = true;

		// Projects the node's forward onto the ground, scales it by 2.25 node widths and adds the
		// node position; blobEnd drops 0.6 and steps one unit back. Example: node at the origin,
		// forward (0,0,1), scale 2 gives (0,0,4.5) and an end of (0,-0.6,3.5).
		Vector3 blobStart = new Vector3(logic.currentNode.transform.forward.x,0,logic.currentNode.transform.forward.z).normalized*2.25f*logic.currentNode.transform.localScale.x + logic.currentNode.transform.position;
		Vector3 blobEnd = blobStart + new Vector3(0,-0.6f,0) - logic.currentNode.transform.forward*1f;
		Vector3 textBlobStart = NewHackNote.transform.position + new Vector3(0,-0.15f,0)*logic.currentNode.transform.localScale.y + logic.currentNode.transform.forward*0.1f;
		
		NewHackNote.text = "New hack unlocked\n";
		NewHackNote.Commit();
		
		// The blob spawns just under the note text, not at blobStart.
		GameObject blob = (GameObject)Instantiate(HackProjectilePrefab,textBlobStart, logic.currentNode.transform.rotation);
		blob.renderer.material.renderQueue += 8;
		
		// Timeline after delay: the note grows at 0, the blob tints at 0.25 and moves at 0.75 for
		// 1.5 s, the note shrinks at 1.5 and the blob fades at 2.5. With BuyNewHack's 0.75 that is
		// 0.75 to 3.25 s.
		iTween.ColorTo(blob, iTween.Hash("color", new Color(1f,0.125f,0.075f), "time", 0.5f, "delay", delay + 0.25f));
		
		iTween.ScaleTo(NewHackNote.gameObject, iTween.Hash("name","activation","scale", Vector3.one*0.1f, "time",0.5f, "delay", delay));
		player.PlayerAudio.ScaleIn.PlayDelayed(delay);
		iTween.MoveTo(blob, iTween.Hash("position", blobEnd, "time",1.5f, "delay", 0.75f + delay, "easetype", iTween.EaseType.easeOutQuad));
		iTween.ColorTo(blob, iTween.Hash("color", Color.clear, "time", 0.5f, "delay", 2.5f + delay));
		iTween.ScaleTo(NewHackNote.gameObject, iTween.Hash("scale", Vector3.zero, "time",0.5f, "delay",1.5f + delay, "onstart","InterruptableOff", "onstarttarget", gameObject));
		player.PlayerAudio.ScaleOut.PlayDelayed(1.5f + delay);
	}
	
	private void PresentNewVirusNotification(float delay) {
		interruptable = true;
		
		Vector3 blobStart = new Vector3(logic.currentNode.transform.forward.x,0,logic.currentNode.transform.forward.z).normalized*2.25f*logic.currentNode.transform.localScale.x + logic.currentNode.transform.position;
		Vector3 blobEnd = blobStart + new Vector3(0,-0.6f,0) - logic.currentNode.transform.forward*1f;
		// Starts lower than the hack blob, 0.35 against 0.15, and draws one queue step higher.
		Vector3 textBlobStart = NewHackNote.transform.position +  new Vector3(0,-0.35f,0)*logic.currentNode.transform.localScale.y + logic.currentNode.transform.forward*0.1f;
		
		NewHackNote.text = "Virus purchased\n";
		NewHackNote.Commit();
		
		GameObject blob = (GameObject)Instantiate(VirusPrefab,textBlobStart, logic.currentNode.transform.rotation);
		blob.renderer.material.renderQueue += 9;
		
		iTween.ScaleTo(blob, iTween.Hash("scale", Vector3.one*0.15f, "time", 1f, "delay", delay + 0.25f));
		
		iTween.ScaleTo(NewHackNote.gameObject, iTween.Hash("name","activation","scale", Vector3.one*0.1f, "time",0.5f, "delay", delay));
		player.PlayerAudio.ScaleIn.PlayDelayed(delay);
		iTween.MoveTo(blob, iTween.Hash("position", blobEnd, "time",1.5f, "delay", 0.75f + delay, "easetype", iTween.EaseType.easeOutQuad));
		// After shrinking to zero the blob is sent "Suicide" on completion.
		iTween.ScaleTo(blob, iTween.Hash("scale", Vector3.zero, "time", 0.5f, "delay", 2.5f + delay, "oncomplete", "Suicide"));
		iTween.ScaleTo(NewHackNote.gameObject, iTween.Hash("scale", Vector3.zero, "time",0.5f, "delay",1.5f + delay, "onstart","InterruptableOff", "onstarttarget", gameObject));
		player.PlayerAudio.ScaleOut.PlayDelayed(1.5f + delay);
	}


	/// <summary>
	/// amt runs from 0 to the old bounty, moving the same amount from the node total to the player
	/// total.
	/// </summary>
	private void UpdateBountyCountdown(float amt) {

		NodeMoney.text = "This node contains:\n$" + (nodeBeforeMoney-amt).ToString("F1");
		NodeMoney.Commit();

		PlayerMoney.text = "You have: $" + (playerBeforeMoney+amt).ToString("F1");
		PlayerMoney.Commit();

	}

	/// <summary>
	/// amt is an absolute amount from 0 to the old virus price, so the price shown counts down to
	/// $0.0.
	/// </summary>
	private void UpdateVirusCountdown(float amt) {
		
		VirusOption.text = "Buy Virus?\n($" + (playerBeforeVirusCost-amt).ToString("F1") + ")";
		VirusOption.Commit();
		
		PlayerMoney.text = "You have: $" + (playerBeforeMoney-amt).ToString("F1");
		PlayerMoney.Commit();
		
	}

	/// <summary>
	/// amt is a fraction from 0 to 1. With a price of 20 and amt 0.5, the price shows $10.0 and
	/// money shows the old total minus 10.
	/// </summary>
	private void UpdateCPUCountdown(float amt) {

		CPUOption.text = "Add New Hack?\n($" + (playerBeforeHackCost*(1-amt)).ToString("F1") + ")";
		CPUOption.Commit();

		PlayerMoney.text = "You have: $" + (playerBeforeMoney-playerBeforeHackCost*amt).ToString("F1");
		PlayerMoney.Commit();
	}

	private void BuyNewVirus() {

		// Blocks hover and buying in Update until the purchase animation is over.
		GameLogic.transitionTime = 2.5f;

		player.viruses ++;

		playerBeforeVirusCost = player.currentVirusCost;

		// UpdateStats runs when the countdown ends and shows the doubled price. Example: price 10
		// and money 25 animate $10.0 to $0.0 and $25.0 to $15.0, then the button reads $20.0 and
		// the next price $40.0.
		iTween.ValueTo(gameObject, iTween.Hash("from",0, "to",player.currentVirusCost, "onupdate","UpdateVirusCountdown", "delay",0,"time",0.5f, 
		                                       "oncomplete","UpdateStats", "oncompletetarget",gameObject));
		
		playerBeforeMoney = player.money;
		
		// Money and price change right away; the text shown catches up only through the countdown
		// and UpdateStats.
		player.money -= player.currentVirusCost;
		
		playerAfterMoney = player.money;

		player.currentVirusCost *= 2;
		
		PresentNewVirusNotification(0.75f);

		// Reports the virus purchase to the tutorial.
		logic.ProgressTutorialPhase(TutorialPhase.BuyVirus);

	}

	private void BuyNewHack() {

		GameLogic.transitionTime = 2.5f;

		// The hack is added before the countdown; UpdateStats shows the new count when the ValueTo
		// completes.
		player.hacks ++;

		playerBeforeMoney = player.money;

		player.money -= player.currentHackCost;

		playerAfterMoney = player.money;

		playerBeforeHackCost = player.currentHackCost;

		// Runs 0 to 1 instead of 0 to the price, so UpdateCPUCountdown scales by
		// playerBeforeHackCost.
		iTween.ValueTo(gameObject, iTween.Hash("from",0, "to",1, "onupdate","UpdateCPUCountdown", "delay",0,"time",0.5f, 
		                                       "oncomplete","UpdateStats", "oncompletetarget",gameObject));

		player.currentHackCost *= 2;

		PresentNewHackNotification(0.75f);

		// Reports the hack purchase to the tutorial.
		logic.ProgressTutorialPhase(TutorialPhase.BuyHack);

	}



}
