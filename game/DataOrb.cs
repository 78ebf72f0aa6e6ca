using UnityEngine;

/// <summary>
/// The data the player is after; it sits in the endpoint node and travels down the tube.
/// </summary>
public class DataOrb : MonoBehaviour
{
	public GameObject orb;
	
	/// <summary>
	/// Called when the orb reaches the end of the tube; a zero scale hides it.
	/// </summary>
	public void Hide()
	{
		transform.localScale = Vector3.zero;
	}
}
