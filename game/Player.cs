/*
 * Drives the player's view and actions among the nodes of a hub. Each frame it turns the view from
 * horizontal input and sets a clash sound from the summed fightValue of every "secprog" object. It
 * also raycasts from the pointer to float stats beside the node being aimed at. In the hub,
 * Forward starts MoveToNode, whose fade tween calls EnterNode when done, and UseVirus launches a
 * virus at a player-side node. Inside a node, Forward fires the next projectile made by
 * CreateHackProjectiles at the nearest security program, and Back runs MoveBack, whose fade calls
 * ExitNode. GameLogic's static state and transitionTime gate input while these tweens play.
 */
using UnityEngine;
using System.Collections.Generic;

public class Player : MonoBehaviour {
	
	/// <summary>
	/// Recomputed every Update from the two horizontal axes, in degrees per second about the Y
	/// axis.
	/// </summary>
	float rotateSpeed;
	public float money = 0;
	
	GameLogic logic;
	
	public Audio PlayerAudio;
	public Audio Music;
	public GameObject pointer;
	
	public GameObject fullScreenColor;

	public Camera MainCamera;
	public Camera OtherCamera;

	public Crosshair crosshair;
	public tk2dTextMesh statsText;
	public tk2dTextMesh playerHUDText;

	/// <summary>
	/// Index into hackProjectiles of the next projectile to fire; firing is allowed only while it
	/// is below hacks, and CreateHackProjectiles sets it back to 0.
	/// </summary>
	public int currentHack = 0;

	public int hacks = 1;
	public GameObject HackProjectilePrefab;
	/// <summary>
	/// Filled by CreateHackProjectiles with one object per hack, newest first, and indexed by
	/// currentHack when firing.
	/// </summary>
	List<GameObject> hackProjectiles = new List<GameObject>();
	public List<AudioClip> musicTracks = new List<AudioClip>();
	/// <summary>
	/// Index of the playing clip in musicTracks; Update wraps it back to 0 after the last track.
	/// </summary>
	int trackNum = 0;
	
	public int viruses = 0;
	public GameObject VirusPrefab;
	
	public GameObject PauseMenu;

	public float currentVirusCost = 1;
	public float currentHackCost = 1;
	
	// Use this for initialization
	void Start () {
		iTween.Init(gameObject);
		
		// Requires a scene object named "GameLogic" carrying a GameLogic component; nearly every
		// method below dereferences logic.
		logic = GameObject.Find("GameLogic").GetComponent<GameLogic>();
		
		// PauseMenu's queue is read from fullScreenColor before the next line raises it, so the
		// pause menu ends up exactly one queue above the full-screen fade (original +31 against
		// original +30) and draws over it.
		PauseMenu.renderer.material.renderQueue = fullScreenColor.renderer.material.renderQueue + 31;
		fullScreenColor.renderer.material.renderQueue = fullScreenColor.renderer.material.renderQueue + 30;
        crosshair.renderer.material.renderQueue = crosshair.renderer.material.renderQueue + 29;
		statsText.renderer.material.renderQueue = statsText.renderer.material.renderQueue + 8;
        // The "Quad" child is set one queue below its text, after the text's queue was raised, so
        // the backdrop draws just before the text.
        statsText.transform.Find("Quad").gameObject.renderer.material.renderQueue = statsText.renderer.material.renderQueue - 1;
		playerHUDText.renderer.material.renderQueue = playerHUDText.renderer.material.renderQueue + 8;
        playerHUDText.transform.Find("Quad").gameObject.renderer.material.renderQueue = playerHUDText.renderer.material.renderQueue - 1;
		
		crosshair.SetDist(8);

		// musicTracks needs at least one clip or this index throws; playback starts after one
		// second while iTween.AudioFrom raises the volume from 0 over five seconds.
		Music.audio.clip = musicTracks[0];
		Music.audio.PlayDelayed(1.0f);
		iTween.AudioFrom(Music.gameObject, 0f, 1f, 5f);
		
		Screen.showCursor = false;
	}
	
	/// <summary>
	/// Restores starting stats; replacing hackProjectiles only drops the references, while
	/// DestroyHackProjectiles is what removes the projectile objects by tag.
	/// </summary>
	public void Reset()
	{
		currentHackCost = 4;
		money = 0;
		hacks = 1;
		viruses = 0;
		currentVirusCost = 1;
		currentHack = 0;
		hackProjectiles = new List<GameObject>();
		crosshair.SetDist(logic.levelDist - 10);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// While paused the whole frame is skipped, including music advance and turning.
		if (logic.paused)
			return;
		// When the clip stops, the next track starts; with three tracks, trackNum goes 2 to 3,
		// which wraps to 0.
		if (!Music.audio.isPlaying)
		{
			trackNum += 1;
			if (trackNum >= musicTracks.Count)
				trackNum = 0;
			Music.audio.clip = musicTracks[trackNum];
			Music.audio.Play();
		}
		
		// Each security program adds 0.3 of its fightValue, clamped to 0..1 for volume;
		// fightValues 1, 1 and 2 give 1.2, which plays at full volume.
		float totalThreat = 0;
		GameObject[] secProgs = GameObject.FindGameObjectsWithTag("secprog");
		foreach(GameObject secProg in secProgs)
		{
			totalThreat += 0.3f*secProg.GetComponent<SecProgram>().fightValue;
		}
		PlayerAudio.ClashLoop.volume = Mathf.Clamp01(totalThreat);
		
		// The crosshair shows at 35% opacity only when no transition is running.
		if (GameLogic.transitionTime <= 0)
		{
          	crosshair.gameObject.renderer.material.color = new Color(1,1,1,0.35f);
		}
		else
		{
          	crosshair.gameObject.renderer.material.color = Color.clear;
		}
		
			
		// Only in the hub does this raycast look for a Node under the pointer; inside a node no
		// stats are shown.
		bool noticedNode = false;	
		Node noticedNodeScript = null;
		RaycastHit hit;
		if (GameLogic.state == GameState.Hub && Physics.Raycast(new Ray(pointer.transform.position, pointer.transform.forward), out hit))
		{
			noticedNodeScript = hit.collider.gameObject.GetComponent<Node>();
			if (noticedNodeScript != null)
			{
				noticedNode = true;
			}
		}
		
		if (noticedNode && GameLogic.transitionTime <= 0)
		{
			// The HUD text sits 3 × scale.y + 3 units below the node (a node of y scale 2 gives 9
			// units) and the stats text the same distance above, each turned so its forward axis
			// runs along the line from the player.
			playerHUDText.transform.position = noticedNodeScript.transform.position + new Vector3(0, noticedNodeScript.transform.localScale.y * -3 - 3, 0);
			playerHUDText.transform.rotation = Quaternion.LookRotation(playerHUDText.transform.position - this.gameObject.transform.position, Vector3.up);
			
			// Computer nodes show their security and the player's hacks, other nodes show viruses
			// and money; in the second case statsText keeps its last position.
			if (noticedNodeScript.side == Side.Computer)
			{
				statsText.text = "Security: " + noticedNodeScript.totalSecurity;
				statsText.transform.position = noticedNodeScript.transform.position + new Vector3(0, noticedNodeScript.transform.localScale.y * 3 + 3, 0);
				statsText.transform.rotation = Quaternion.LookRotation(statsText.transform.position - this.gameObject.transform.position, Vector3.up);
				
				playerHUDText.text = "Hacks: " + hacks;
			}
			else
			{
				playerHUDText.text = "Viruses: " + viruses + "\nMoney: $" + money.ToString("F1");
			}
			playerHUDText.Commit();
			statsText.Commit();
			
			// Aim time builds up while the node stays targeted; past 1.5 s it jumps to 1000, which
			// fails the < 100 test from then on, so each node is counted as scanned once.
			noticedNodeScript.scannedTime += Time.deltaTime;
			
			if (noticedNodeScript.scannedTime > 1.5f && noticedNodeScript.scannedTime < 100)
			{
				noticedNodeScript.scannedTime = 1000;
				
				logic.numNodesScanned += 1;
			}
		}
		else
		{
			// The labels are hidden by moving them far out of view instead of disabling them.
			statsText.transform.position = new Vector3(-10000,-10000,-10000);
			playerHUDText.transform.position = new Vector3(-10000, -10000, -10000);
		}
		
		// All button input waits until any transition has finished.
		if (GameLogic.transitionTime <= 0)
		{
			bool movedBack = false;
			if (GameLogic.state == GameState.InNode && Input.GetButtonDown("Back"))
			{
				// Back does nothing inside a player-side endpoint node, or during the tutorial
				// unless the phase is ExitNode.
				if (!(logic.currentNode.isEndpoint && logic.currentNode.side == Side.Player) && !(logic.tutorialMode && logic.phase != TutorialPhase.ExitNode))
				{
					MoveBack();
					// Stops a Forward press in the same frame from acting after leaving the node.
					movedBack = true;
				}
			}
			if (!movedBack && (Input.GetButtonDown("Forward") || Input.GetButtonDown("UseVirus")))
			{
				RaycastHit hitNode;
				if (Physics.Raycast(new Ray(pointer.transform.position, pointer.transform.forward), out hitNode))
				{
					if (GameLogic.state == GameState.InNode && Input.GetButtonDown ("Forward"))
					{
						// A shot needs an unused projectile, a hit on the object named
						// "PuzzleDisplay", and no puzzle reset in progress.
						if (currentHack < hacks && hitNode.collider.gameObject.name == "PuzzleDisplay" && !logic.resettingPuzzle)
						{
							// Maps the hit's texture UV from 0..1 to -512..512 and shifts x by
							// -10000 to the space where security programs sit; UV (0.5, 0.75)
							// becomes (-10000, 256, 0).
							Vector3 tempPos = new Vector3(1024*hitNode.textureCoord.x-512-10000, 1024*hitNode.textureCoord.y-512, 0);
							
							SecProgram closestSecProg = null;
							
							secProgs = GameObject.FindGameObjectsWithTag("secprog");
							// The search starts at 10000, so only a program nearer than that can
							// be chosen; if none is, nothing is fired.
							float closestVal = 10000;
							foreach(GameObject secProg in secProgs)
							{
								float testDist = Vector3.Distance(tempPos, secProg.transform.position);
								if (testDist < closestVal)
								{
									closestVal = testDist;
									closestSecProg = secProg.GetComponent<SecProgram>();
								}
							}
							
							if (closestSecProg != null)
							{
								logic.FlipSecProgram(closestSecProg);
								
						
								// Undoes the offset, scales grid units by the display's x scale
								// over 1024, then rotates and moves into world space; with scale
								// 10, a program at (-9744, 0, 0) becomes (256, 0, 0), then (2.5,
								// 0, 0) before rotation.
								Vector3 secProgGridPos = closestSecProg.gameObject.transform.position + new Vector3(10000,0,0);
								secProgGridPos *= logic.PuzzleDisplay.transform.localScale.x/1024;
								
								secProgGridPos = logic.PuzzleDisplay.transform.rotation*secProgGridPos;
								secProgGridPos += logic.PuzzleDisplay.transform.position;
								
								// The projectile flies for 0.2 s, then fades to clear over 0.1 s
								// once the flight ends.
								iTween.MoveTo(hackProjectiles[currentHack], iTween.Hash("position", secProgGridPos, "time", 0.2f, "easetype", iTween.EaseType.linear));
								iTween.ColorTo(hackProjectiles[currentHack], iTween.Hash("color", Color.clear, "time", 0.1f, "delay", 0.2f));
								
								currentHack += 1;
						
								PlayerAudio.FireHack.Play();
							}
						}
					}
					else if (GameLogic.state == GameState.Hub)
					{
						// This branch takes the Node from its own raycast, not from the scan
						// above.
						noticedNodeScript = hitNode.collider.gameObject.GetComponent<Node>();
						
						if (Input.GetButtonDown ("Forward"))
						{
							if (noticedNodeScript != null)
							{
								// Outside the tutorial any node can be entered; in it, only the
								// node flagged for the current phase.
								if (!logic.tutorialMode || (logic.phase == TutorialPhase.EnterNode && noticedNodeScript.tutorialMoneyNode) || (logic.phase == TutorialPhase.EnterTargetNode && noticedNodeScript.tutorialLargerNode))
								{
									MoveToNode(noticedNodeScript);
								}
							}
						}
						else if (Input.GetButtonDown ("UseVirus"))
						{
							if (noticedNodeScript != null && viruses > 0)
							{
								if (noticedNodeScript.side == Side.Player)
								{
									// The spawn point is five times the camera's forward vector, a
									// point measured from the world origin.
									GameObject newVirus = (GameObject) Instantiate(VirusPrefab, MainCamera.transform.forward*5, this.gameObject.transform.rotation);
									iTween.ScaleTo(newVirus, iTween.Hash("scale", Vector3.one*0.5f, "time", 0.75f, "easetype", iTween.EaseType.easeOutCubic));
							
									// After half a second the virus flies to the node for one
									// second and calls VirusFirstCapture on the node's object; at
									// 1.5 s it shrinks and calls Suicide on itself.
									iTween.MoveTo(newVirus, iTween.Hash("position", noticedNodeScript.transform.position, "time", 1, "easetype", iTween.EaseType.linear, "delay", 0.5f, "oncomplete", "VirusFirstCapture", "oncompletetarget", noticedNodeScript.gameObject));
									iTween.ScaleTo(newVirus, iTween.Hash("scale", Vector3.zero, "time", 0.25f, "delay", 1.5f, "oncomplete", "Suicide"));
							
									GameLogic.currentVirusNum += 1;
							
									// This class ignores input while transitionTime is above zero,
									// which covers the virus flight.
									GameLogic.transitionTime = 1.6f;
									
									viruses -= 1;
									
									logic.ProgressTutorialPhase(TutorialPhase.InstallVirus);
									
									PlayerAudio.FireVirus.PlayDelayed(0.475f);
								}
							}
						}
					}
				}
			}
		}
		
		// Turning runs even during transitions, at 200 degrees per second per unit of Horizontal
		// plus 150 per unit of MacHorizontal.
		rotateSpeed = Input.GetAxis("Horizontal") * 200;
		rotateSpeed += Input.GetAxis("MacHorizontal") * 150;
		gameObject.transform.Rotate(0, rotateSpeed * Time.deltaTime, 0);
	}
	
	/// <summary>
	/// Moves in two stages: an eased two-second move to 3 × scale along the node's flattened
	/// forward axis, then from a two-second delay a move to 2.25 × scale. For a node at the origin
	/// facing +Z with scale 4, the stops are (0,0,12) and (0,0,9). The two-second fade ends by
	/// calling EnterNode.
	/// </summary>
	void MoveToNode(Node node)
	{
		logic.nodeUI.interruptable = false;
		
		GameLogic.transitionTime = 3;
		logic.currentNode = node;
		
		PlayerAudio.EnterNodeAudio.Play();
		
		Vector3 dest = new Vector3(node.transform.forward.x, 0, node.transform.forward.z).normalized * 3 * node.transform.localScale.x + node.transform.position;
			iTween.MoveTo(this.gameObject, iTween.Hash("position", dest, "time", 2, "easetype", iTween.EaseType.easeInCubic));
		iTween.ColorTo(fullScreenColor, iTween.Hash("color", new Color(0,1,0,0), "time", 2, "onComplete", "EnterNode", "onCompleteTarget", this.gameObject));
		
		dest = new Vector3(node.transform.forward.x, 0, node.transform.forward.z).normalized * 2.25f * node.transform.localScale.x + node.transform.position;
		iTween.MoveTo(this.gameObject, iTween.Hash("position", dest, "time", 2, "easetype", iTween.EaseType.easeOutCubic, "delay", 2));
		
		if (logic.currentNode.tutorialMoneyNode)
			logic.ProgressTutorialPhase(TutorialPhase.EnterNode);
		if (logic.currentNode.tutorialLargerNode)
			logic.ProgressTutorialPhase(TutorialPhase.EnterTargetNode);

	}
	
	/// <summary>
	/// Runs as the fade's completion callback, so state becomes InNode only after the approach has
	/// faded out.
	/// </summary>
	void EnterNode()
	{
		GameLogic.state = GameState.InNode;
		logic.currentNode.PlayerEnters();
		
		iTween.ColorFrom(fullScreenColor, iTween.Hash("color", logic.currentNode.myColor, "time", 1.7f, "delay", 0.3f));
		// Sends the glow strength from 0 to 1.25 over two seconds through AdjustTotalGlow.
		iTween.ValueTo(gameObject, iTween.Hash("time", 2f, "delay", 0f, "from", 0f, "to", 1.25f, "onupdate", "AdjustTotalGlow"));
		
		if (logic.currentNode.side == Side.Computer)
			CreateHackProjectiles();
			
		crosshair.SetDist(3*logic.currentNode.gameObject.transform.localScale.x);
	}
	
	/// <summary>
	/// Sets the state to Hub at once, so hub scanning resumes, and keeps transitionTime at least
	/// 2.5 to block input. The view backs out to 3 × scale in 0.5 s and then moves to the origin
	/// over three seconds. ExitNode runs when the 0.5 s fade ends.
	/// </summary>
	public void MoveBack()
	{
		GameLogic.state = GameState.Hub;
		if (GameLogic.transitionTime < 2.5f)
			GameLogic.transitionTime = 2.5f;
		
		PlayerAudio.ExitNodeAudio.Play();
		
		Vector3 dest = new Vector3(logic.currentNode.transform.forward.x, 0, logic.currentNode.transform.forward.z).normalized * 3 * logic.currentNode.transform.localScale.x + logic.currentNode.transform.position;
			iTween.MoveTo(this.gameObject, iTween.Hash("position", dest, "time", 0.5f, "easetype", iTween.EaseType.easeInCubic));
		iTween.ColorTo(fullScreenColor, iTween.Hash("color", new Color(0,1,0,0), "time", 0.5f, "onComplete", "ExitNode", "onCompleteTarget", this.gameObject));
		
		iTween.MoveTo(this.gameObject, iTween.Hash("position", Vector3.zero, "time", 3, "easetype", iTween.EaseType.easeOutCubic, "delay", 0.5f));
			logic.currentNode.PlayerStartsLeaving();
	}
	
	/// <summary>
	/// Cleanup after leaving: removes projectiles, resets the crosshair to hub distance and stops
	/// the "resetpuzzle" tween on the logic object.
	/// </summary>
	void ExitNode()
	{	
		iTween.ColorFrom(fullScreenColor, iTween.Hash("color", logic.currentNode.myColor, "time", 1.0f, "delay", 0.3f));
		iTween.ValueTo(gameObject, iTween.Hash("time", 1.3f, "delay", 0f, "from", 0f, "to", 1.25f, "onupdate", "AdjustTotalGlow"));
		
		logic.currentNode.PlayerLeaves();
		
		DestroyHackProjectiles();
		crosshair.SetDist(logic.levelDist - 10);
		logic.resettingPuzzle = false;
		iTween.StopByName(logic.gameObject, "resetpuzzle");
		logic.nodeUI.InstaDeactivate();
		
		print("exited node");
	}
	
	void CaptureNode(Node node)
	{
		node.Capture();
	}
	
	/// <summary>
	/// Spreads hacks projectiles sideways along the node's right axis at i × 0.25 − (hacks − 1) ×
	/// 0.125; three hacks give −0.25, 0 and 0.25. They sit 0.6 below and one unit in front of the
	/// 2.25 × scale stop. Inserting at index 0 reverses creation order, so currentHack 0 fires the
	/// last one created.
	/// </summary>
	public void CreateHackProjectiles()
	{
		currentHack = 0;
		Vector3 dest = new Vector3(logic.currentNode.transform.forward.x, 0, logic.currentNode.transform.forward.z).normalized * 2.25f * logic.currentNode.transform.localScale.x + logic.currentNode.transform.position;
		
		for (int i = 0; i < hacks; i++)
		{
			GameObject tempHack = (GameObject) Instantiate(HackProjectilePrefab, dest + new Vector3(0, -0.6f, 0) - logic.currentNode.transform.forward*1 + logic.currentNode.transform.right * (i * 0.25f - ((hacks-1) * 0.25f/2f)), logic.currentNode.transform.rotation);
			// Raises each projectile's render queue by 7 so it draws later than objects left at
			// the prefab's queue.
			tempHack.renderer.material.renderQueue += 7;
			iTween.Init(tempHack);
			iTween.ColorTo(tempHack, iTween.Hash("color", Color.red, "time", 0.5f));
			
			hackProjectiles.Insert(0, tempHack);
		}
	}
	
	public void DestroyHackProjectiles()
	{
		// Finds projectiles by the "hackproj" tag, so the prefab must carry that tag.
		GameObject[] hackProj = GameObject.FindGameObjectsWithTag("hackproj");
		foreach(GameObject hack in hackProj)
		{
			Destroy(hack);
		}
		hackProjectiles = new List<GameObject>();
	}
	
	/// <summary>
	/// Fades only the projectiles still held in hackProjectiles, without removing them.
	/// </summary>
	public void FadeOutHackProjectiles()
	{
		foreach(GameObject hack in hackProjectiles)
		{
			iTween.ColorTo(hack, iTween.Hash("color", Color.clear, "time", 0.5f));
		}
	}
	
	/// <summary>
	/// Called by iTween.ValueTo as its onupdate; both cameras need a Glow11 component.
	/// </summary>
	void AdjustTotalGlow (float inner)
	{
		MainCamera.gameObject.GetComponent<Glow11.Glow11>().settings.innerStrength = inner;
		OtherCamera.gameObject.GetComponent<Glow11.Glow11>().settings.innerStrength = inner;
	}
}
