/*
 * Runs the tutorial's voice-over and scenery, phase by phase. GameLogic passes a phase to
 * TutorialSequence, which loads the phase's clip into the player's tutorial audio source, plays it
 * after a delay and sets the static GameLogic.transitionTime from the clip length. Update replays
 * the current clip after 15 seconds of silence, while tutorial mode is on and the phase is not
 * End. Welcome and HackedNode also start coroutines that call ProgressTutorialPhase once their
 * clip has played. Welcome also grows the wall quads and animates the data orb, and Reset snaps
 * the quads back to clear and flat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialStuff : MonoBehaviour
{
	public Player player;
	
	public AudioClip TutorialMusic;
	public AudioClip TutorialClip1;
	public AudioClip TutorialClip2;
	public AudioClip TutorialClip3;
	public AudioClip TutorialClip4;
	public AudioClip TutorialClip5;
	public AudioClip TutorialClip6;
	public AudioClip TutorialClip7;
	public AudioClip TutorialClip8;
	public AudioClip TutorialClip9;
	public AudioClip TutorialClip10;
	public AudioClip TutorialClip11;
	
	public List<GameObject> wallQuads = new List<GameObject>();
	
	private float offset;
	
	private float angle;
	
	private GameLogic logic;
	
	private float timeSinceLastPlay;
	
	void Start ()
	{
		logic = GameObject.Find("GameLogic").GetComponent<GameLogic>();
	}
	
	void Update ()
	{
		offset += Time.deltaTime * 1f;
		angle += Time.deltaTime * 10;
		
		
		if (logic.tutorialMode && logic.phase != TutorialPhase.End)
		{
			if (!player.PlayerAudio.TutorialAudio.isPlaying)
			{
				timeSinceLastPlay += Time.deltaTime;
				// The counter only grows while the source is silent, and every phase change zeroes
				// it, so a finished clip repeats once per 15 silent seconds.
				if (timeSinceLastPlay > 15 && logic.phase != TutorialPhase.End)
				{
					timeSinceLastPlay = 0f;
					Debug.Log("REPLAY");
					player.PlayerAudio.TutorialAudio.Play();
				}
			}
		}
		
	}
	
	public void Reset()
	{
		foreach (GameObject g in wallQuads)
		{
			// A time of 0 makes iTween apply the change at once, and a y scale of 0 flattens each
			// quad.
			iTween.ColorTo(g, iTween.Hash("color", Color.clear,
			 "time", 0));
			iTween.ScaleTo(g, iTween.Hash("scale", new Vector3(1f, 0f, 1f),
			 "time", 0));
		}
	}
	
	public void TutorialSequence(TutorialPhase phase)
	{
		if (phase == TutorialPhase.Welcome)
		{
			player.PlayerAudio.TutorialAudio.clip = TutorialClip1;
			player.PlayerAudio.TutorialAudio.PlayDelayed(2f);
			timeSinceLastPlay = 0f;
			// Welcome allows 3 seconds beyond its clip, where the other phases allow 1.
			GameLogic.transitionTime = TutorialClip1.length + 3;
			foreach (GameObject g in wallQuads)
			{
				// The quads fade to translucent green over 3 seconds while growing to full scale
				// over 7 seconds, starting after 1 second.
				iTween.ColorTo(g, iTween.Hash("color", new Color(0,1,0,0.25f),
				 "time", 3));
				iTween.ScaleTo(g, iTween.Hash("scale", Vector3.one,
				 "time", 7,
				 "delay", 1,
				 "easetype", iTween.EaseType.easeInOutCubic));
			}
			
			
			
			// The orb starts invisible at (0, 10, 60), grows to 1.5 between 10 and 12 seconds,
			// then shrinks to 0.5 between 14 and 16 seconds.
			logic.dataOrb.transform.localScale = Vector3.zero;
			
			logic.dataOrb.transform.position = new Vector3(0, 10, 60);
			iTween.ScaleTo(logic.dataOrb.gameObject, iTween.Hash("scale", Vector3.one * 1.5f,
			 "time", 2,
			 "delay", 10));
			iTween.ScaleTo(logic.dataOrb.gameObject, iTween.Hash("scale", Vector3.one * .5f,
			 "time", 2,
			 "delay", 14));
			
			// The clip starts after 2 seconds and the coroutine waits length + 2, so Welcome
			// advances as the clip ends.
			StartCoroutine(EndWelcomeSequence());
			
		}
		else if (phase == TutorialPhase.EnterNode)
		{
			timeSinceLastPlay = 0f;
			player.PlayerAudio.TutorialAudio.clip = TutorialClip2;
			GameLogic.transitionTime = TutorialClip2.length + 1;
			player.PlayerAudio.TutorialAudio.PlayDelayed(1f);
		}
		else if (phase == TutorialPhase.HackEasyNode)
		{
			Debug.Log("HACKEASYNODE");
			timeSinceLastPlay = 0f;
			player.PlayerAudio.TutorialAudio.clip = TutorialClip3;
			GameLogic.transitionTime = TutorialClip3.length + 1;
			player.PlayerAudio.TutorialAudio.PlayDelayed(1f);
		}
		else if (phase == TutorialPhase.HackedNode)
		{
			Debug.Log("HACKEDNODE");
			timeSinceLastPlay = 0f;
			player.PlayerAudio.TutorialAudio.clip = TutorialClip4;
			GameLogic.transitionTime = TutorialClip4.length + 1;
			player.PlayerAudio.TutorialAudio.PlayDelayed(1f);
			// With a 1 second delay and a wait of length + 1, HackedNode likewise advances when
			// its clip ends.
			StartCoroutine(EndHackedNodeSequence());
		}
		else if (phase == TutorialPhase.BuyHack)
		{
			timeSinceLastPlay = 0f;
			player.PlayerAudio.TutorialAudio.clip = TutorialClip5;
			GameLogic.transitionTime = TutorialClip5.length + 1;
			player.PlayerAudio.TutorialAudio.PlayDelayed(1f);
		}
		else if (phase == TutorialPhase.BuyVirus)
		{
			timeSinceLastPlay = 0f;
			player.PlayerAudio.TutorialAudio.clip = TutorialClip6;
			GameLogic.transitionTime = TutorialClip6.length + 1;
			player.PlayerAudio.TutorialAudio.PlayDelayed(1f);
			
			logic.nodeUI.ScaleInVirusOption(3f);
		}
		else if (phase == TutorialPhase.ExitNode)
		{
			timeSinceLastPlay = 0f;
			player.PlayerAudio.TutorialAudio.clip = TutorialClip7;
			GameLogic.transitionTime = TutorialClip7.length + 1;
			player.PlayerAudio.TutorialAudio.PlayDelayed(1f);
		}
		else if (phase == TutorialPhase.InstallVirus)
		{
			timeSinceLastPlay = 0f;
			player.PlayerAudio.TutorialAudio.clip = TutorialClip8;
			GameLogic.transitionTime = TutorialClip8.length + 1;
			player.PlayerAudio.TutorialAudio.PlayDelayed(1f);
		}
		else if (phase == TutorialPhase.EnterTargetNode)
		{
			timeSinceLastPlay = 0f;
			player.PlayerAudio.TutorialAudio.clip = TutorialClip9;
			GameLogic.transitionTime = TutorialClip9.length + 1;
			player.PlayerAudio.TutorialAudio.PlayDelayed(1f);
		}
		else if (phase == TutorialPhase.CaptureTargetNode)
		{
			timeSinceLastPlay = 0f;
			player.PlayerAudio.TutorialAudio.clip = TutorialClip10;
			GameLogic.transitionTime = TutorialClip10.length + 1;
			player.PlayerAudio.TutorialAudio.PlayDelayed(1f);
		}
		else if (phase == TutorialPhase.End)
		{
			timeSinceLastPlay = 0f;
			player.PlayerAudio.TutorialAudio.clip = TutorialClip11;
			// Here transitionTime is set 5 seconds shorter than the clip rather than longer.
			GameLogic.transitionTime = TutorialClip11.length - 5;
			player.PlayerAudio.TutorialAudio.PlayDelayed(1f);
		}
	}
	
	IEnumerator EndWelcomeSequence()
	{
		yield return new WaitForSeconds(TutorialClip1.length + 2f);
		// Leaving tutorial mode during the wait stops this advance; EndHackedNodeSequence makes no
		// such check.
		if (logic.tutorialMode)
		{
			logic.ProgressTutorialPhase(TutorialPhase.Welcome);
		}
	}
	
	IEnumerator EndHackedNodeSequence()
	{
		yield return new WaitForSeconds(TutorialClip4.length + 1f);
		logic.ProgressTutorialPhase(TutorialPhase.HackedNode);
	}
}
