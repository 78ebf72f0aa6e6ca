using UnityEngine;

/// <summary>
/// Component used for displaying a geometric square object
/// </summary>
[AddComponentMenu("Geometry/Quad")]
[ExecuteInEditMode]
public class Quad : GeometricPrimitive
{
    private const int TOP_LEFT_ID = 0;
    private const int TOP_RIGHT_ID = 1;
    private const int BOTTOM_RIGHT_ID = 2;
    private const int BOTTOM_LEFT_ID = 3;

	[SerializeField] private Vector2 _size = Vector2.one;
	[SerializeField] private Vector2 _subdivisions = Vector2.one;

	[SerializeField] private Vector3[] _vertices = new Vector3[4];
	[SerializeField] private Vector2[] _uv = new Vector2[4];
	[SerializeField] private int[]	   _triangles = new int[6];
	[SerializeField] private Color[]   _colors = new Color[4];

    /// <summary>
    /// Initilizes the traingle array. Seperated is the _triangle array is not serializable.
    ///  https://support.unity3d.com/hc/en-us/articles/209931966-Why-didn-t-triangles-get-serialized-
    /// </summary>
    public override void Init()
    {
        // Triangle winding is fixed and depends only on the corner ids, so this can be set once
        // rather than on every draw.
        _triangles[0] = TOP_LEFT_ID;
        _triangles[1] = BOTTOM_LEFT_ID;
        _triangles[2] = TOP_RIGHT_ID;

        _triangles[3] = BOTTOM_LEFT_ID;
        _triangles[4] = BOTTOM_RIGHT_ID;
        _triangles[5] = TOP_RIGHT_ID;
    }

    /// <summary>
    /// Builds the mesh object that composies the quad geometry component
    /// </summary>
    /// <param name="mesh">The mesh object this component is using for display</param>
    public override void GetMesh( Mesh mesh )
    {
        // The arrays must be filled before being assigned, because the mesh setters take the array
        // contents at that moment.
        FillArrays();

        // Writes to _mesh, not to the mesh parameter, so this only works when the caller passes
        // that same mesh.
        _mesh.vertices = _vertices;
        _mesh.uv = _uv;
        _mesh.triangles = _triangles;
        _mesh.colors = _colors;
        _mesh.RecalculateNormals();
    }

    /// <summary>
    /// Fills the vertex, uv, and color arrays based off the size and the common geometric properies
    /// of the object
    /// </summary>
    private void FillArrays()
    {
        // Example: with a size of (4, 2) the corners sit at x ±2 and y ±1 before the pivot offset
        // is added.
        float halfW = _size.x / 2;
        float halfH = _size.y / 2;
        Vector2 pivotOffset = GetOffset();
        float offsetX = pivotOffset.x;
        float offsetY = pivotOffset.y;

        // The TOP ids take the negative Y value, so "top" here means smaller Y.
        _vertices[ TOP_LEFT_ID ]     = new Vector3( -halfW + offsetX, -halfH + offsetY, 0 );
        _vertices[ TOP_RIGHT_ID ]    = new Vector3( halfW + offsetX, -halfH + offsetY, 0 );
        _vertices[ BOTTOM_RIGHT_ID ] = new Vector3( halfW + offsetX, halfH + offsetY, 0 );
        _vertices[ BOTTOM_LEFT_ID ]  = new Vector3( -halfW + offsetX, halfH + offsetY, 0 );

        // With zero offset the UVs run from (0,0) to uvTiling; a tiling of (2,1) repeats the
        // texture twice across the width.
        _uv[TOP_LEFT_ID] = Vector2.zero + uvOffset;
        _uv[TOP_RIGHT_ID] = new Vector2(uvTiling.x, 0) + uvOffset;
        _uv[BOTTOM_RIGHT_ID] = uvTiling + uvOffset;
        _uv[BOTTOM_LEFT_ID] = new Vector2(0, uvTiling.y) + uvOffset;

        _colors[TOP_LEFT_ID] = color;
        _colors[TOP_RIGHT_ID] = color;
        _colors[BOTTOM_RIGHT_ID] = color;
        _colors[BOTTOM_LEFT_ID] = color;
    }

    /// <summary>
    /// Returns a offset for the quad based on the anchor points
    /// </summary>
    /// <returns>the vector2 offset</returns>
    private Vector2 GetOffset()
    {
        // Shifts the shape so that the named anchor lands at the local origin. For example, with
        // TOP_LEFT and a size of (4, 2) the offset is (2, -1).
        float halfW = _size.x / 2;
        float halfH = _size.y / 2;
        float offsetX = 0;
        float offsetY = 0;

        // MIDDLE_CENTER has no case, so it keeps the zero offset and the quad stays centred.
        switch ( anchor )
        {
            case GeometricAnchorPoint.TOP_LEFT:
                {
                    offsetX = halfW;
                    offsetY = -halfH;
                    break;
                }
            case GeometricAnchorPoint.TOP_RIGHT:
                {
                    offsetX = -halfW;
                    offsetY = -halfH;
                    break;
                }
            case GeometricAnchorPoint.TOP_CENTER:
                {
                    offsetY = -halfH;
                    break;
                }
            case GeometricAnchorPoint.MIDDLE_LEFT:
                {
                    offsetX = halfW;
                    break;
                }
            case GeometricAnchorPoint.MIDDLE_RIGHT:
                {
                    offsetX = -halfW;
                    break;
                }
            case GeometricAnchorPoint.BOTTOM_LEFT:
                {
                    offsetX = halfW;
                    offsetY = halfH;
                    break;
                }
            case GeometricAnchorPoint.BOTTOM_CENTER:
                {
                    offsetY = halfH;
                    break;
                }
            case GeometricAnchorPoint.BOTTOM_RIGHT:
                {
                    offsetX = -halfW;
                    offsetY = halfH;
                    break;
                }
        }

        return new Vector2( offsetX, offsetY );
    }

	/// <summary>
	/// The size of the quad object
	/// </summary>
	public Vector2 size				{ get { return _size; } set { _size = value; Draw(); } }
	/// <summary>
	/// The number of subdivisions
	/// </summary>
	public Vector2 subdivisions		{ get { return _subdivisions; } set { _subdivisions = value; Draw(); } }

    /// <summary>
    /// The anchor point or center of the geometric object
    /// </summary>
    public override GeometricAnchorPoint anchor { get { return base.anchor; } set { base.anchor = value; Draw(); } }
}
