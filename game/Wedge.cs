using UnityEngine;

/// <summary>
/// Component used for displaying a wedge or a squared segment
/// </summary>
[AddComponentMenu("Geometry/Wedge")]
public class Wedge : GeometricPrimitive
{
	[SerializeField]private float _innerRadius = 0;
	[SerializeField]private float _fromAngle = 0;
	[SerializeField]private float _radius = 1f;
	[SerializeField]private float _toAngle = 90f;
	[SerializeField] private int _segments = 10;

    private Vector3[] _vertices = new Vector3[0];
    private Vector2[] _uv = new Vector2[0];
    private int[] _triangles = new int[0];
    private Color[] _colors = new Color[0];

    /// <summary>
    /// Initilizes the geometry array since they are not serializable.
    /// https://support.unity3d.com/hc/en-us/articles/209931966-Why-didn-t-triangles-get-serialized-
    /// </summary>
    public override void Init()
    {
        // There is one inner and one outer vertex per edge, so segments + 1 edges; 10 segments
        // give 22 vertices and 60 indices.
        _vertices = new Vector3[_segments * 2 + 2];
        _uv = new Vector2[_vertices.Length];
        _triangles = new int[_segments * 2 * 3];
        _colors = new Color[_segments * 2 + 2];

        // Each segment is a quad made of two triangles joining the current pair (i·2, i·2+1) to
        // the next pair.
        for ( int i = 0; i < _triangles.Length / 6; i++ )
        {
            _triangles[i * 6] = i * 2;
            _triangles[i * 6 + 1] = i * 2 + 1;
            _triangles[i * 6 + 2] = i * 2 + 2;
            _triangles[i * 6 + 3] = i * 2 + 2;
            _triangles[i * 6 + 4] = i * 2 + 1;
            _triangles[i * 6 + 5] = i * 2 + 3;
        }
    }

    /// <summary>
    /// Builds the meshe that form the wedge object
    /// </summary>
    /// <param name="mesh">The mesh component the wedge will use for display</param>
	public override void GetMesh(Mesh mesh)
	{
		// The array lengths come from Init, so it must have run with the current _segments value
		// before this is called.
		FillArrays();
		mesh.vertices = _vertices;
		mesh.uv = _uv;
		mesh.triangles = _triangles;
		mesh.colors = _colors;
		mesh.RecalculateNormals();
	}

    /// <summary>
    /// Fills the vertex, color, and uv arrays based off the properties of object
    /// </summary>
    private void FillArrays()
	{
		float angle = _fromAngle * Mathf.Deg2Rad;
		// Example: 0° to 90° over 10 segments gives a 9° step, and the loop writes segments + 1
		// edges, the last one at toAngle.
		float angleStep = ((_toAngle - _fromAngle) / _segments) * Mathf.Deg2Rad;
		for (int i = 0; i < _vertices.Length; i += 2)
		{
			float x = Mathf.Sin(angle);
			float y = Mathf.Cos(angle);
			// Sin is used for X and Cos for Y, so 0° points along +Y and angles increase clockwise
			// when viewed facing +Z.
			_vertices[i] = new Vector3(x * _innerRadius, y * _innerRadius, 0);
			_vertices[i + 1] = new Vector3(x * _radius, y * _radius, 0);
			_colors[i] = color;
			_colors[i + 1] = color;
			angle += angleStep;
		}
        for ( int i = 0; i < _uv.Length; i += 2 )
        {
            // The lerp factor is i/Length, which never reaches 1, so U stops short of uvOffset.x +
            // uvTiling.x; the outer row is offset by one step of 1/Length.
            _uv[i] = Vector2.Lerp( new Vector2( uvOffset.x, uvOffset.y ), new Vector2( uvOffset.x + uvTiling.x, uvOffset.y ), (float)i / _uv.Length );
            _uv[i + 1] = Vector2.Lerp( new Vector2( uvOffset.x, uvOffset.y + uvTiling.y ), new Vector2( uvOffset.x + uvTiling.x, uvOffset.y + uvTiling.y ), (float)( i + 1 ) / _uv.Length );
        }
	}

	/// <summary>
	/// The number of edges of the object
	/// </summary>
	public int segments			{ get { return _segments; } set { _segments = Mathf.Max( 1, value ); ClearMesh(); Init(); Draw(); } }
	/// <summary>
	/// The Outer radius of the object
	/// </summary>
	public float radius			{ get { return _radius; } set { _radius = value; Draw(); } }
	/// <summary>
	/// The inner radius of the object
	/// </summary>
	public float innerRadius	{ get { return _innerRadius; } set { _innerRadius = value; Draw(); } }
	/// <summary>
	/// The starting angle of the wegde
	/// </summary>
	public float fromAngle		{ get { return _fromAngle; } set { _fromAngle = value; Draw(); } }
	/// <summary>
	/// The ending angle of the wedge
	/// </summary>
	public float toAngle		{ get { return _toAngle; } set { _toAngle = value; Draw(); } }
}
