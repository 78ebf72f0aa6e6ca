/*
 * Adds frame time while running is set and writes the total as minutes:seconds.hundredths into
 * every listed tk2d text mesh; Reset hides the object by zeroing its scale and writes a zero
 * reading.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimerDisplay : MonoBehaviour
{
	public float time;
	public bool running;
	
	public List<tk2dTextMesh> texts = new List<tk2dTextMesh>();
	
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (running)
		{
			time += Time.deltaTime;
			
		    System.TimeSpan t = System.TimeSpan.FromSeconds( time );
		
		    // 75.456 seconds gives "1:15.45", since 456 milliseconds divided by 10 is 45.
		    string answer = string.Format("{0}:{1:D2}.{2:D2}",
		        (int) t.TotalMinutes, 
		        t.Seconds, 
		        t.Milliseconds/10 );
		
			foreach (tk2dTextMesh texty in texts)
			{
			    texty.text = answer;
				// Commit is called after each text change so the mesh shows the new string.
				texty.Commit();
			}
		}
	}
	
	public void Reset()
	{
		gameObject.transform.localScale = Vector3.zero;
		foreach (tk2dTextMesh texty in texts)
		{
	        texty.text = "0:00.0";
			texty.Commit();
		}
	}
}
