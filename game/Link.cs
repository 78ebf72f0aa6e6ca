using UnityEngine;
using System.Collections;

/// <summary>
/// Connection between two nodes, coloured from both ends, along which a virus spreads.
/// </summary>
public class Link : MonoBehaviour
{
	public Node node1;
	public Node node2;
	
	public Vector3 node1Point;
	public Vector3 node2Point;
	
	private int lastVirusNum;
	
	void Start ()
	{
		// The link is spawned midway and facing along the line, so stretching z spans it from
		// one node's surface to the other's.
		transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, Vector3.Distance(node1Point, node2Point));
		
		recolor();
	}
	
	public void recolor ()
	{
		renderer.material.color = Color.Lerp(node1.myColor, node2.myColor, 0.5f);
	}
	
	/// <summary>
	/// Each virus crosses a link only once, so it cannot bounce back along the way it came.
	/// </summary>
	public void PropagateVirus (Node from, int virusNum)
	{
		if (virusNum == lastVirusNum)
			return;
		
		lastVirusNum = virusNum;
		
		Node to = node1;
		if (from == node1)
			to = node2;
		
		StartCoroutine(CarryVirus(to, virusNum));
	}
	
	IEnumerator CarryVirus (Node to, int virusNum)
	{
		yield return new WaitForSeconds(0.5f);
		to.VirusCaptureAttempt(virusNum);
	}
}
