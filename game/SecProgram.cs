/*
 * Steers a physics body toward the nearest object tagged "malware", and patrols when it has never
 * found one. The patrol runs either back and forth between two points or around a circle. Update
 * picks the target and fades the quad's colour from fightValue, and FixedUpdate turns the chosen
 * goal into a force. Each trigger contact with a Malware shrinks both bodies by their overlap.
 * SetSize destroys this object once size is 3 or less. Start must run before any force is applied,
 * because it divides acceleration by the puzzle scale and applies the starting size.
 */
using UnityEngine;

public class SecProgram : MonoBehaviour
{	
	public float startingAngle;
	
	public float radius;
	
	private GameObject currentTarget;
	
	public bool lineVersion = true;
	public bool rotatingClockwise = true;
	
	public Vector3 startingPoint = Vector3.zero;
	public Vector3 endingPoint = Vector3.zero;
	
	private GameLogic logic;
	
	private bool hunting;
	
	private float acceleration = 500f;
	
	public float size = 1;
	
	public GameObject Quad;
	
	public float fightValue;
	
	private bool startToEnd = true;

	void Start ()
	{
		iTween.Init(gameObject);
		logic = GameObject.Find("GameLogic").GetComponent<GameLogic>();
		// Both the force and the patrol arrival distance (5 / scale) shrink as the puzzle scale
		// grows; a scale of 2 gives a force of 250.
		acceleration /= logic.currentPuzzle.scale;
		
		SetSize(size);
	}
	
	void Update ()
	{		
		GameObject[] malwarez = GameObject.FindGameObjectsWithTag("malware");
		
		// Only malware closer than 1000 units can be picked; with none in range, currentTarget
		// keeps its last value until Unity's null check reports it destroyed.
		float closestDist = 1000f;
		foreach (GameObject g in malwarez)
		{
			float dist = Vector3.Distance(gameObject.transform.position, g.transform.position);
			if (dist < closestDist)
			{
				closestDist = dist;
				currentTarget = g;
				// hunting is never set back to false, so after any target has been seen the patrol
				// branch in FixedUpdate no longer runs.
				hunting = true;
			}
		}
	
		// Green runs from 0.65 at fightValue 0 to 1.0 at fightValue 1; decaying at 2 per second, a
		// full flash fades in half a second.
		Quad.renderer.material.color = new Color(0.5f, (fightValue * 0.35f) + 0.65f, 1f);
		fightValue -= Time.deltaTime * 2f;
		fightValue = Mathf.Clamp01(fightValue);
	}
	
	
	void FixedUpdate ()
	{
		if (currentTarget != null)
		{
			rigidbody.AddForce((currentTarget.transform.position - gameObject.transform.position).normalized * acceleration);
			// The drag of 5 set on contact eases off by 0.2 per physics step, down to about 2.
			if (rigidbody.drag > 2f)
			{
				rigidbody.drag -= 0.2f;
			}
		}
		else if (!hunting)
		{
			if (lineVersion)
			{
				if (startToEnd)
				{
					rigidbody.AddForce((endingPoint - gameObject.transform.position).normalized * acceleration);
					
					if (Vector3.Distance(endingPoint, gameObject.transform.position) < 5f/logic.currentPuzzle.scale)
					{
						startToEnd = false;
					}
				}
				else
				{
					rigidbody.AddForce((startingPoint - gameObject.transform.position).normalized * acceleration);
					
					if (Vector3.Distance(startingPoint, gameObject.transform.position) < 5f / logic.currentPuzzle.scale)
					{
						startToEnd = true;
					}
				}
			}
			else //Circle version
			{	
				// The circle is centred on (-10000, 0, 0), so the angle is taken of the position
				// relative to that centre.
				Vector3 offset = gameObject.transform.position + new Vector3(10000,0,0);
				float angle = Mathf.Atan2(offset.y, offset.x);
				float newAngle = angle;
				if (rotatingClockwise)
				{
					newAngle -=  0.2f;
				}
				else
				{
					newAngle +=  0.2f;
				}
				// Aims 0.2 radians ahead along a circle of this radius, then shifts the point back
				// into world coordinates.
				Vector3 newPoint = new Vector3(Mathf.Cos(newAngle),Mathf.Sin(newAngle),0) * radius - new Vector3(10000,0,0);
				
				rigidbody.AddForce((newPoint - gameObject.transform.position).normalized * acceleration);
			}
		}
	}
	
	
	public void SetSize(float s)
	{
		size = s;
		// Visual scale is half of size, so a size of 10 gives a localScale of 5.
		gameObject.transform.localScale = Vector3.one * s/2f;
		
		if (size <= 3f)
		{
			Destroy(gameObject);
		}
	}
	
	private void OnTriggerStay(Collider other)
	{
		Malware mal = other.gameObject.GetComponent<Malware>();
		if (mal != null)
		{
			// Uses the larger of the x and y gaps, treating both bodies as squares, so a negative
			// diff is the overlap depth.
			float diff = Mathf.Max(Mathf.Abs(other.gameObject.transform.position.x - gameObject.transform.position.x),
				Mathf.Abs(other.gameObject.transform.position.y - gameObject.transform.position.y));
			
			diff = diff - size/2f - mal.size/2f;
			if (diff < 0)
			{
				// For sizes 8 and 6 with centres 5 apart, diff is 5 - 4 - 3 = -2, so the malware
				// loses 3 and this loses 1.
				mal.SetSize(mal.size + diff * 6f/4f);
				SetSize(size + diff * 2f/4f);
			}
				
			mal.growthRate = 75;
			mal.growthRatePrime = 5;
			
			rigidbody.drag = 5;
			
			fightValue = 1;
		}
	}
	
	/// <summary>
	/// Repeats the OnTriggerStay response so the first contact step also counts.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		Malware mal = other.gameObject.GetComponent<Malware>();
		if (mal != null)
		{
			float diff = Mathf.Max(Mathf.Abs(other.gameObject.transform.position.x - gameObject.transform.position.x),
				Mathf.Abs(other.gameObject.transform.position.y - gameObject.transform.position.y));
			
			diff = diff - size/2f - mal.size/2f;
			if (diff < 0)
			{
				mal.SetSize(mal.size + diff * 6f/4f);
				SetSize(size + diff * 2f/4f);
			}
				
			mal.growthRate = 75;
			mal.growthRatePrime = 5;
			
			rigidbody.drag = 5;
			
			fightValue = 1;
		}
	}
	
	public void Suicide()
	{
		Destroy(gameObject);
	}
}
