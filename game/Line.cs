using UnityEngine;

/// <summary>
/// Component used to display a line using a mesh
/// </summary>
[AddComponentMenu("Mesh/Line")]
public class Line : GeometricPrimitive
{
	[SerializeField] private float _width = 1f;
	[SerializeField] private Vector3 _start = Vector3.zero;
	[SerializeField] private Vector3 _end = new Vector3( 1, 0 );

	/// <summary>
	/// Builds the mesh object that composes the of the line component
	/// </summary>
	/// <param name="mesh"></param>
	public override void GetMesh( Mesh mesh )
	{
		// Resets the mesh first so that stale triangles never index past the four vertices written
		// below.
		mesh.Clear();
		// The vertical width is applied in Y only, so a line that is not horizontal looks thinner,
		// and a vertical line has zero area.
		mesh.vertices = new Vector3[] {
			_start + new Vector3( 0, -( _width / 2 ) ),
			_end + new Vector3( 0, -( _width / 2 ) ),
			_end + new Vector3( 0, _width / 2 ),
			_start + new Vector3( 0, _width / 2 )
		};

        mesh.uv = new Vector2[] 
        {
            Vector2.zero + uvOffset, 
            new Vector2(uvTiling.x, 0) + uvOffset,
            uvTiling + uvOffset,
            new Vector2(0, uvTiling.y) + uvOffset
        };

		// Two triangles share the 3-1 diagonal; vertex order is 0 start-bottom, 1 end-bottom, 2
		// end-top, 3 start-top.
		mesh.triangles = new int[] { 0, 3, 1, 3, 2, 1 };
		mesh.colors = new Color[] { color, color, color, color };
		mesh.RecalculateNormals();
	}

	/// <summary>
	/// The Width of the line
	/// </summary>
	public float width { get { return _width; } set { _width = value; Draw(); } }
	/// <summary>
	/// The start point of the line
	/// </summary>
	public Vector2 start	{ get { return _start; } set { _start = value; Draw(); } }
	/// <summary>
	/// The end point of the line
	/// </summary>
	public Vector2 end		{ get { return _end; } set { _end = value; Draw(); } }
}
