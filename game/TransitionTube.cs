/*
 * Raises the render queues by 11, 10 and 9, so from equal base queues the quad draws first, then
 * the tube, and the ending point last.
 */
using UnityEngine;

public class TransitionTube : MonoBehaviour
{
	public GameObject endingPoint;
	
	public GameObject tube;	

	public GameObject quad;
	
	void Start ()
	{
		iTween.Init(gameObject);
		
		endingPoint.renderer.material.renderQueue += 11;
		tube.renderer.material.renderQueue += 10;
		quad.renderer.material.renderQueue += 9;
	}
	
	void Update ()
	{
	}
}
