/*
 * Turns the attached mesh inside out at start: reverses each triangle's winding, mirrors U, and
 * negates normals, then assigns the edited arrays back to the mesh.
 */
using UnityEngine;

public class QuickieNormalFlip : MonoBehaviour {
	// Use this for initialization
	void Start () {
		MeshFilter filter = transform.GetComponent("MeshFilter") as MeshFilter;
		Mesh mesh = filter.mesh;
		 // reverse triangle info
	     int[] triangles = mesh.triangles;
	     int faces = triangles.Length / 3;
	     for (int i = 0; i < faces; i++) {
	         // Swapping the first and third index reverses the winding, so the other face becomes
	         // the front.
	         int temp = triangles[i*3];
	         triangles[i*3] = triangles[i*3 + 2];
	         triangles[i*3 + 2] = temp;
	     }
	     // uv miroring
	     Vector2[] uv = mesh.uv;
	     for (int i = 0; i < uv.Length; i++) {
	         uv[i] = new Vector2(1f - uv[i].x, uv[i].y);
	     }
	     
	     // reversing normal directions
	     Vector3[] normals = mesh.normals;
	     for (int n = 0; n < normals.Length; n++) {
	         normals[n] = -normals[n];
	     }
	     
	     mesh.uv = uv;
	     mesh.triangles = triangles;
	     mesh.normals = normals;
	}
}
