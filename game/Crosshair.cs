using UnityEngine;

/// <summary>
/// Aiming mark, a child of the camera, kept a set distance straight ahead of it.
/// </summary>
public class Crosshair : MonoBehaviour
{
	public void SetDist(float dist)
	{
		transform.localPosition = new Vector3(0, 0, dist);
	}
}
