/*
 * Triangulates a simple 2D polygon by ear clipping. Process uses the signed Area to list vertex
 * indices in counterclockwise order. It then asks Snip whether three consecutive remaining
 * vertices form a convex ear with no other vertex inside, checked by InsideTriangle. Each ear is
 * written out and its middle vertex removed. The indices added to result refer to positions in the
 * original contour.
 */
using System.Collections.Generic; 
using UnityEngine; 

public class Triangulate
{	
	/// <summary>
	/// Shoelace formula, positive for counterclockwise input: the square (0,0),(1,0),(1,1),(0,1)
	/// gives 1.
	/// </summary>
	public static float Area( ref List<Vector2> contour ) 
	{ 
	    int n = contour.Count; 
	     
	    float A=0.0f; 
	     
	    int p = n-1;
		int i = 0;
	    while (i < n) 
	    { 
	        A += contour[p].x * contour[i].y - contour[i].x * contour[p].y; 
	        p = i++; 
	    } 
	    return A * 0.5f; 
	} 
	 
	/// <summary>
	/// P counts as inside, including on an edge, when all three edge cross products are
	/// non-negative, which fits a counterclockwise triangle.
	/// </summary>
	public static bool InsideTriangle( float Ax, float Ay, 
	                            float Bx, float By, 
	                            float Cx, float Cy, 
	                            float Px, float Py) 
	{ 
	    float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy; 
	    float cCROSSap, bCROSScp, aCROSSbp; 
	     
	    ax = Cx - Bx;  ay = Cy - By; 
	    bx = Ax - Cx;  by = Ay - Cy; 
	    cx = Bx - Ax;  cy = By - Ay; 
	    apx= Px - Ax;  apy= Py - Ay; 
	    bpx= Px - Bx;  bpy= Py - By; 
	    cpx= Px - Cx;  cpy= Py - Cy; 
	 
	    aCROSSbp = ax*bpy - ay*bpx; 
	    cCROSSap = cx*apy - cy*apx; 
	    bCROSScp = bx*cpy - by*cpx; 

	    return aCROSSbp >= 0f && bCROSScp >= 0f && cCROSSap >= 0f; 
	}

	/// <summary>
	/// u, v and w index into V rather than into the contour, and n is the number of vertices still
	/// remaining.
	/// </summary>
	public static bool Snip( ref List<Vector2> contour, int u, int v, int w, int n, ref List<int> V ) 
	{ 
	    int p; 
	    float Ax, Ay, Bx, By, Cx, Cy, Px, Py; 
	     
	    Ax = contour[V[u]].x; 
	    Ay = contour[V[u]].y; 
	     
	    Bx = contour[V[v]].x; 
	    By = contour[V[v]].y; 
	     
	    Cx = contour[V[w]].x; 
	    Cy = contour[V[w]].y; 
	     
	    // Rejects corners that turn clockwise or are almost collinear, since twice their signed
	    // area falls below EPSILON.
	    if ( EPSILON > (Bx-Ax)*(Cy-Ay) - (By-Ay)*(Cx-Ax) ) { 
	        return false; 
	    } 
	     
	    for (p=0;p<n;p++) 
	    { 
	        if( (p == u) || (p == v) || (p == w) ) { 
	            continue; 
	        } 
	         
	        Px = contour[V[p]].x; 
	        Py = contour[V[p]].y; 
	         
	        if (InsideTriangle(Ax,Ay,Bx,By,Cx,Cy,Px,Py)) { 
	            return false; 
	        } 
	    } 
	     
	    return true; 
	}

	private static float EPSILON = 0.0000000001f; 
	/// <summary>
	/// Returns false for fewer than 3 points, or when 2*nv tries in a row find no ear. result is
	/// appended to and can hold partial triangles on failure; counterClockwise reports the input's
	/// winding.
	/// </summary>
	public static bool Process ( ref List<Vector2> contour, ref List<int> result, out bool counterClockwise) 
	{
		counterClockwise = false;
		
	    int n=contour.Count;
	    if (n<3) {
	        return false;
		}
	     
	    /*  allocate and initialize list of Vertices in polygon */ 
		
		List<int> V = new List<int>();
	     
	    /* we want a counter-clockwise polygon in V */ 
		
		if ( Area ( ref contour ) > 0.0f) 
		{
            counterClockwise = true;
	         
	        for (int k=0;k<n;k++) {
	            V.Add(k);
			}
		}
		else 
		{
			for (int k=0;k<n;k++) {
	            // Clockwise input is walked in reverse so V is always counterclockwise.
	            V.Add((n-1)-k);
			}
		}
	     
	    int nv = n; 
	     
	    /*  remove nv-2 Vertices, creating 1 triangle every time */ 
	    int count = 2*nv;   /* error detection */ 
	     
		int m = 0;
		// Starting v at nv-1 makes the first candidate ear (nv-1, 0, 1).
		int v = nv-1;
	    while(nv>2) {
	        /* if we loop, it is probably a non-simple polygon */ 
	        if (0 >= count--) 
	        { 
	            //** Triangulate: ERROR - probable bad polygon!
	            return false; 
	        } 
	         
	        /* three consecutive vertices in current polygon, <u,v,w> */ 
	        int u=v;    
	        // Each index wraps to 0 past the end of the remaining polygon.
	        if (nv<=u) {
	            u=0;
			}
	        v=u+1;  
	        if (nv<=v) {
	            v=0;
			}
	        int w = v+1;       
	        if (nv<=w) {
	            w=0;
			}
	             
	        if (Snip(ref contour,u,v,w,nv,ref V)) 
	        { 
	            int a,b,c ,s,t; 
	            /* true names of the vertices */ 
	            a = V[u]; b = V[v]; c = V[w]; 
	            /* output triangle */ 
	            result.Add(c);
	            // The ear is written as c, b, a, the reverse of its counterclockwise order.
	            result.Add(b);
	            result.Add(a);
	 
	            m++; 
	             
	            /* remove v from remaining polygon */ 
	            for(s=v,t=v+1;t<nv;s++,t++) {
	                // Shifts the later entries left to drop the clipped vertex.
	                V[s] = V[t]; 
				}
	            nv--; 
	             
	            /* resest error detection counter */ 
	            count = 2 * nv;
	        } 
	    }
	     
	    return true; 
	} 
}
