using UnityEngine;

/// <summary>
/// Holds the player's sound sources so other scripts can play them by name.
/// </summary>
public class Audio : MonoBehaviour
{
	public AudioSource TutorialAudio;
	public AudioSource Capture;
	public AudioSource ButtonHover;
	public AudioSource ButtonSelect;
	public AudioSource ScaleIn;
	public AudioSource ScaleOut;
	public AudioSource Money;
	public AudioSource TubeTravelAudio;
	public AudioSource ClashLoop;
	public AudioSource FireHack;
	public AudioSource FireVirus;
	public AudioSource EnterNodeAudio;
	public AudioSource ExitNodeAudio;
}
