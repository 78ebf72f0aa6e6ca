using UnityEngine;

/// <summary>
/// Base class of the mesh components (Line, Quad, Ring, Wedge). It owns the mesh shown by the
/// object's MeshFilter and rebuilds it whenever a property changes.
/// </summary>
public abstract class GeometricPrimitive : MonoBehaviour
{
	[SerializeField] private Color _color = Color.white;
	[SerializeField] private Vector2 _uvOffset = Vector2.zero;
	[SerializeField] private Vector2 _uvTiling = Vector2.one;
	[SerializeField] private GeometricAnchorPoint _anchor = GeometricAnchorPoint.MIDDLE_CENTER;

	/// <summary>
	/// The mesh this component draws into; null until Awake
	/// </summary>
	protected Mesh _mesh;

	/// <summary>
	/// Creates the mesh, hands it to the MeshFilter of the object (adding one if there is none),
	/// then initializes and draws the geometry
	/// </summary>
	void Awake()
	{
		_mesh = new Mesh();

		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if ( meshFilter == null )
			meshFilter = gameObject.AddComponent<MeshFilter>();
		meshFilter.mesh = _mesh;

		Init();
		Draw();
	}

	/// <summary>
	/// Prepares the data a component keeps between draws. Runs in Awake, before the first Draw.
	/// </summary>
	public virtual void Init()
	{
	}

	/// <summary>
	/// Builds the geometry of the component into the given mesh
	/// </summary>
	/// <param name="mesh">The mesh object this component is using for display</param>
	public abstract void GetMesh( Mesh mesh );

	/// <summary>
	/// Rebuilds the mesh from the current properties. Does nothing before Awake has made the mesh.
	/// </summary>
	public void Draw()
	{
		if ( _mesh == null )
			return;

		GetMesh( _mesh );
	}

	/// <summary>
	/// Empties the mesh of its vertices, triangles and other data
	/// </summary>
	public void ClearMesh()
	{
		_mesh.Clear();
	}

	/// <summary>
	/// The vertex color of the object
	/// </summary>
	public Color color			{ get { return _color; } set { _color = value; Draw(); } }
	/// <summary>
	/// The offset added to the texture coordinates
	/// </summary>
	public Vector2 uvOffset		{ get { return _uvOffset; } set { _uvOffset = value; Draw(); } }
	/// <summary>
	/// The number of times the texture repeats across the object
	/// </summary>
	public Vector2 uvTiling		{ get { return _uvTiling; } set { _uvTiling = value; Draw(); } }
	/// <summary>
	/// The anchor point or center of the geometric object
	/// </summary>
	public virtual GeometricAnchorPoint anchor { get { return _anchor; } set { _anchor = value; } }
}
