/*
 * Spins the object at 600 and 300 degrees per second about x and y, setting audio volume to twice
 * its x scale; Suicide destroys it.
 */
using UnityEngine;

public class Virus : MonoBehaviour
{
	private float angle;
	
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		angle += Time.deltaTime * 300;
		
		gameObject.transform.rotation = Quaternion.Euler(angle * 2, angle * 1, 0);
		audio.volume = transform.localScale.x * 2;
	}
	
	public void Suicide()
	{
		Destroy(gameObject);
	}
}
