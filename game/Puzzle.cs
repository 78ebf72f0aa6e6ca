/*
 * Lays out the security programs of a node's puzzle as SecPlan entries in a square spanning −512
 * to 512 on both axes. The constructor picks either an orbit layout of concentric circular lanes
 * or a line layout of parallel straight lanes at a random angle, clipped to the square. For each
 * program it tries up to 50 random spots and drops any that crowd a lane. Tutorial builders swap
 * in fixed layouts, and rescale trims the list. BoundsIntersection and LineIntersection clip lanes
 * to the square.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Puzzle
{
	public List<SecPlan> secplans = new List<SecPlan>();
	
	float currentInjectionsTarget = 1;
	public float scale = 1;
	
	/// <summary>
	/// Line-mode lane ends, one entry per lane in matching order; laneRadii and laneDirection play
	/// the same role in orbit mode.
	/// </summary>
	public List<Vector2> lanePoints1 = new List<Vector2>();
	public List<Vector2> lanePoints2 = new List<Vector2>();
	public List<float> laneRadii = new List<float>();
	public List<bool> laneDirection = new List<bool>();
	
	/// <summary>
	/// Plans already placed in each lane, used only for spacing checks during generation.
	/// </summary>
	public List<List<SecPlan>> laneContents = new List<List<SecPlan>>();
	
	/// <summary>
	/// Divided by scale to give the slot size, so a larger scale means smaller slots and more
	/// lanes; scale 2 gives 60.
	/// </summary>
	float nonScaledSize = 120;
	
	public Puzzle(float injectionsTarget, float puzzleScale)
	{
		// The target is clamped to at least 1 and truncated when cast, so 2.7 asks for two
		// programs.
		float tempInjectionsTarget = injectionsTarget;
		if (tempInjectionsTarget < 1)
			tempInjectionsTarget = 1;
		
		scale = puzzleScale;
		
		if (UnityEngine.Random.value < 0.5f)
			BuildOrbitPuzzle((int) tempInjectionsTarget);
		else
			BuildLinePuzzle((int)tempInjectionsTarget);
		
		
		currentInjectionsTarget = injectionsTarget;
	}
	
	void BuildLinePuzzle(int numSecProgs)
	{
		float actualSlotSize = nonScaledSize/scale;
		float outerSlotSize = actualSlotSize * 1.6f;
		
		// A line turned half a turn is the same line, so 0–180 degrees covers every lane
		// direction.
		float mainAngle = UnityEngine.Random.value * 180;
		float perpAngle = mainAngle + 90;
		
		Vector2 mainDirection = new Vector2(Mathf.Cos (mainAngle *Mathf.Deg2Rad), Mathf.Sin(Mathf.Deg2Rad*mainAngle));
		Vector2 perpDirection = new Vector2(Mathf.Cos (perpAngle *Mathf.Deg2Rad), Mathf.Sin (Mathf.Deg2Rad*perpAngle));
		
		Vector2 intersection1 = Vector2.zero;
		Vector2 intersection2 = Vector2.zero;
		
		// Clips a long line through the origin, perpendicular to the lanes, to the square shrunk
		// by one outer slot; its length sets how many lanes fit. At scale 1 the slots are 120 and
		// 192, the half-size 320, and at angle 0 the length 640 gives three lanes.
		if (!BoundsIntersection(perpDirection*(-3000), perpDirection*3000, 512 - outerSlotSize, ref intersection1, ref intersection2))
		{
			Debug.Log("errorz");
		}
		
		float range = Vector2.Distance(intersection1, intersection2);
		
		int numLines = (int) (range/outerSlotSize);
		
		for (int i = 0; i < numLines; i++)
		{
			// Centers the lanes on the origin; three lanes 192 apart sit at −192, 0 and 192.
			float distOffset = (i - (numLines - 1)/2f)*outerSlotSize;
			
			Vector2 start = perpDirection * distOffset;
			if (!BoundsIntersection(start - mainDirection*3000, start + mainDirection*3000, 512 - outerSlotSize, ref intersection1, ref intersection2))
			{
				Debug.Log("errorz!");
			}
			
			lanePoints1.Add(intersection1);
			lanePoints2.Add(intersection2);
		}
		
		for (int i = 0; i < numLines; i++)
		{
			laneContents.Add(new List<SecPlan>());
		}
		
		for (int j = 0; j < numSecProgs; j++)
		{
		// When all 50 tries fail, that program is skipped, so fewer plans than requested can
		// result, as the log reports.
		for (int i = 0; i < 50; i++)
		{
			bool isValidPos = true;
			// The int overload of Random.Range excludes its max, so every lane can be chosen.
			int randLane = UnityEngine.Random.Range(0, numLines);
			if (randLane < 0)
				Debug.Log("er: "+ numLines);
			float lineRange = Vector2.Distance(lanePoints1[randLane], lanePoints2[randLane]);
			// start and end are fractions of the lane, so the slot size becomes a fraction too; a
			// 640-unit lane with 120 slots gives 0.1875.
			float sepValue = actualSlotSize / lineRange * 1.0f;
			float start = UnityEngine.Random.value;
			float end = UnityEngine.Random.value;
			
			// A lane holds at most two plans; a second must lie wholly before or after the first
			// with a gap over sepValue.
			if (laneContents[randLane].Count > 1)
				isValidPos = false;
			
			if (laneContents[randLane].Count == 1)
			{
				SecPlan temp = laneContents[randLane][0];
				isValidPos = false;
				
				if (Mathf.Max(temp.startingPoint, temp.endingPoint) < Mathf.Min(start, end))
				{
					if (Mathf.Abs(Mathf.Max(temp.startingPoint, temp.endingPoint) - Mathf.Min(start, end)) > sepValue*1.0f)
					{
						isValidPos = true;
					}
				}
				else
				{
					if (Mathf.Min(temp.startingPoint, temp.endingPoint) > Mathf.Max(start, end))
					{
						if (Mathf.Abs(Mathf.Min(temp.startingPoint, temp.endingPoint) - Mathf.Max(start, end)) > sepValue*1.0f)
						{
							isValidPos = true;
						}
					}
				}
			}
			
			// A span must be longer than one slot along its lane.
			if (Mathf.Abs(end - start) < sepValue*1.0f)
				isValidPos = false;
			if (Mathf.Abs(end - start) > sepValue*10.0f)
				isValidPos = false;
			
			if (isValidPos)
			{
				Vector2 moveDir = (lanePoints2[randLane] - lanePoints1[randLane]).normalized;
				// Turns the fractions into points along the lane; start may exceed end, keeping
				// that direction of travel.
				Vector2 secPlanStart = lanePoints1[randLane] + moveDir*start*lineRange;
				Vector2 secPlanEnd = lanePoints1[randLane] + moveDir*end * lineRange;
				
				SecPlan plan = new SecPlan(secPlanStart, secPlanEnd, start, end, nonScaledSize/scale);
				
				secplans.Add( plan );
				laneContents[randLane].Add(plan);
			
				break;
			}
		}
		}
		
		Debug.Log ("attempted to generate " + numSecProgs + " secprogs, ended up with " + secplans.Count);
	}
	
	void BuildOrbitPuzzle(int numSecProgs)
	{
		float actualSlotSize = nonScaledSize/scale;
		float orbitSlotSize = actualSlotSize * 1.6f;
		
		int numOrbits = 0;
		
		// Adds orbits while the next one's outer edge stays inside 512 minus half a slot; with 192
		// slots this yields radii 96 and 288, each turning a random way.
		while ((numOrbits + 0.5f) * orbitSlotSize < (512 - orbitSlotSize/2))
		{
			numOrbits += 1;
			laneRadii.Add((numOrbits - 0.5f)*orbitSlotSize);
			laneDirection.Add(UnityEngine.Random.value < 0.5f);
		}
		
		for (int i = 0; i < numOrbits; i++)
		{
			laneContents.Add(new List<SecPlan>());
		}
		
		for (int j = 0; j < numSecProgs; j++)
		{
		for (int i = 0; i < 50; i++)
		{
			bool isValidPos = true;
			int randLane = UnityEngine.Random.Range(0, numOrbits);
			if (randLane < 0)
				Debug.Log("er: "+ numOrbits);
			// Turns 1.5 slots of arc into degrees on this orbit; radius 96 with 192 slots gives
			// about 172°, so that orbit fits two programs at most.
			float sepValue = orbitSlotSize*1.5f / (laneRadii[randLane]*2*Mathf.PI) * 360;
			float randAngle = UnityEngine.Random.value * 360;
			float randRadius = laneRadii[randLane];
			
			if (laneContents[randLane].Count > 0)
			{
				foreach(SecPlan other in laneContents[randLane])
				{
					// DeltaAngle takes the short way round, so 350° and 10° count as 20° apart.
					if (Mathf.Abs(Mathf.DeltaAngle(randAngle, other.startingAngle)) < sepValue)
					{
						isValidPos = false;
						break;
					}
				}
			}
			
			if (isValidPos)
			{			
				SecPlan plan = new SecPlan(randRadius, randAngle, laneDirection[randLane], nonScaledSize/scale);
				
				secplans.Add( plan );
				laneContents[randLane].Add(plan);
			
				break;
			}
		}
		}
		
		Debug.Log ("attempted to generate " + numSecProgs + " secprogs, ended up with " + secplans.Count);
	}
	
	/// <summary>
	/// Replaces any generated list with two programs opposite each other on radius 256; the lane
	/// lists are left as they were.
	/// </summary>
	public void BuildTutorialSampleNodePuzzle()
	{
		secplans = new List<SecPlan>();
		secplans.Add( new SecPlan(256, 0, true, nonScaledSize/scale) );
		secplans.Add( new SecPlan(256, 180, true, nonScaledSize/scale) );
	}
	
	/// <summary>
	/// Two programs on radius 128 turning the other way, and three on radius 376 at 120° spacing.
	/// </summary>
	public void BuildTutorialLargerNodePuzzle()
	{
		secplans = new List<SecPlan>();
		
		secplans.Add( new SecPlan(128, 120, false, nonScaledSize/scale) );
		secplans.Add( new SecPlan(128, 240, false, nonScaledSize/scale) );
		secplans.Add( new SecPlan(376, 180, true, nonScaledSize/scale) );
		secplans.Add( new SecPlan(376, 60, true, nonScaledSize/scale) );
		secplans.Add( new SecPlan(376, 300, true, nonScaledSize/scale) );
	}
	
	/// <summary>
	/// Removes random plans until the count reaches injectionsTarget but never below one; five
	/// plans with target 2 lose three, and a target at or above the count removes none.
	/// </summary>
	public void rescale(int injectionsTarget)
	{
		int numToDelete = secplans.Count - injectionsTarget;
		for (int i = 0; i < numToDelete; i++)
		{
			if (secplans.Count > 1)
			{
				secplans.RemoveAt( UnityEngine.Random.Range(0, secplans.Count));
			}
		}
	}
	
	#region Intersections
	/// <summary>
	/// Tests the segment against the four edges of a square centered on the origin with half-size
	/// boundsRectSize; the first hit goes to intersection1, later ones to intersection2, and it
	/// returns true only for exactly two hits.
	/// </summary>
	public bool BoundsIntersection(Vector2 p1, Vector2 p2, float boundsRectSize, ref Vector2 intersection1, ref Vector2 intersection2)
	{
		int numIntersections = 0;
		
		Vector2 int1 = Vector2.zero;
		Vector2 int2 = Vector2.zero;
		
		Vector2 tl = new Vector2(-boundsRectSize, boundsRectSize);
		Vector2 bl = new Vector2(-boundsRectSize, -boundsRectSize);
		if (LineIntersection(p1, p2, tl, bl, ref int1))
		{
			numIntersections += 1;
		}
		
		Vector2 tr = new Vector2(boundsRectSize, boundsRectSize);
		if (numIntersections == 0)
		{
			if (LineIntersection(p1,p2,tl,tr, ref int1))
			{
				numIntersections += 1;
			}
		}
		else
		{
			if (LineIntersection(p1,p2,tl,tr, ref int2))
			{
				numIntersections += 1;
			}
		}
		
		Vector2 br = new Vector2(boundsRectSize, -boundsRectSize);
		if (numIntersections == 0)
		{
			if (LineIntersection(p1,p2,tr,br, ref int1))
			{
				numIntersections += 1;
			}
		}
		else
		{
			if (LineIntersection (p1, p2, tr, br, ref int2))
			{
				numIntersections += 1;
			}
		}
		
		if (numIntersections == 0)
		{
			if (LineIntersection(p1, p2, bl, br, ref int1))
			{
				numIntersections += 1;
			}
		}
		else
		{
			if (LineIntersection(p1, p2, bl, br, ref int2))
			{
				numIntersections += 1;
			}
		}
		
		
		// Both outputs are written even when the test fails.
		intersection1 = int1;
		intersection2 = int2;
		if (numIntersections == 1 || numIntersections > 2)
		{
			Debug.Log("line intersection is all like what yo");
		}
		if (numIntersections == 2)
			return true;
		else
			return false;
	}
	
	/// <summary>
	/// Segment-against-segment test: quick x and y bounding-box rejects, then range checks on the
	/// parameters d/f and e/f, done by sign and without dividing, so both stay within 0..1.
	/// Parallel segments, where f is 0, return false. The hit point is p1 + (d / f) × (p2 − p1).
	/// </summary>
	public bool LineIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, ref Vector2 intersection)
	{
	    float Ax,Bx,Cx,Ay,By,Cy,d,e,f,num;
	    float x1lo,x1hi,y1lo,y1hi;
	    
	    Ax = p2.x-p1.x;
	    Bx = p3.x-p4.x;
	
	    // X bound box test//
	    if (Ax<0) {           
	        x1lo=p2.x; x1hi=p1.x;
	    } else {  
	        x1hi=p2.x; x1lo=p1.x;
	    }
	    if (Bx>0) {
	        if (x1hi < p4.x || p3.x < x1lo) return false;
	    } 
	    else {
	        if (x1hi < p3.x || p4.x < x1lo) return false;
	    }
	    
	    
	    Ay = p2.y-p1.y;
	    By = p3.y-p4.y;
	
	    //Y bound box test//
	    if (Ay<0) {                 
	        y1lo=p2.y; y1hi=p1.y;
	    } else {  
	        y1hi=p2.y; y1lo=p1.y;
	    }
	    if (By>0) {
	        if (y1hi < p4.y || p3.y < y1lo) return false;
	    } 
	    else {
	        if (y1hi < p3.y || p4.y < y1lo) return false;
	    }
	    
	    Cx = p1.x-p3.x;
	    Cy = p1.y-p3.y;
	    
	    d = By*Cx - Bx*Cy;  
	    f = Ay*Bx - Ax*By;  
	    
	    if(f>0) {
	        if(d<0 || d>f) return false;
	    }
	    else {
	        if(d>0 || d<f) return false;
	    }
	    
	    e = Ax*Cy - Ay*Cx;  
	    if(f>0) {
	        if(e<0 || e>f) return false;
	    } 
	    else {
	        if(e>0 || e<f) return false;
	    }
	    
	    //check if they are parallel
	    if(f==0){
	        return false;
	    }
	    //compute intersection coordinates
	    num = d * Ax;                   
	
	    intersection.x = p1.x + num / f;
	
	    num = d * Ay;
	
	    intersection.y = p1.y + num / f;
		return true;
	}
	#endregion
	
}

/// <summary>
/// Holds one of two shapes: a line plan with end positions and lane fractions, or an orbit plan
/// with radius, start angle and turning direction, told apart by lineVersion.
/// </summary>
public class SecPlan
{
	public Vector2 startingPos;
	public Vector2 endingPos;
	
	public float size;
	public float startingPoint;
	public float endingPoint;
	
	public float startingAngle;
	
	public float radius;
	
	public bool lineVersion = true;
	public bool rotatingClockwise = true;
	
	public SecPlan(Vector2 startpos, Vector2 endpos, float startportion, float endportion, float s)
	{
		startingPos = startpos;
		endingPos = endpos;
		size = s;
		startingPoint = startportion;
		endingPoint = endportion;
	}
	
	public SecPlan(float r, float angle, bool clockwise, float s)
	{
		lineVersion = false;
		startingAngle = angle;
		radius = r;
		rotatingClockwise = clockwise;
		// Places the orbit start on its circle; radius 256 at 0° gives (256, 0) and at 90° gives
		// (0, 256).
		startingPos = new Vector2(Mathf.Cos(angle*Mathf.Deg2Rad), Mathf.Sin(angle*Mathf.Deg2Rad)) * radius;
		
		size = s;
	}
}
