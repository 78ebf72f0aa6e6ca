using UnityEngine;

/// <summary>
/// Ring struct containing the inner vertex and outer vertex of a ring section
/// </summary>
struct RingSection
{
	public Vector3 inner;
	public Vector3 outer;
}

/// <summary>
/// Component used for displaying a geometric circle
/// </summary>
[AddComponentMenu("Mesh/Ring")]
public class Ring : GeometricPrimitive
{
	[SerializeField] private bool _isDashed = false;
	RingSection[] _sections;
	[SerializeField]private float _radius = 10f;
	[SerializeField]private float _thickness = 0.3f;
	[SerializeField]private int _segments = 20;

    /// <summary>
    /// Builds the meshes that form the circle
    /// </summary>
    /// <param name="mesh"></param>
	public override void GetMesh(Mesh mesh)
	{
		mesh.Clear();
		// Holds one extra slot that repeats the first section, so the last strip closes the loop
		// through distinct vertex indices.
		_sections = new RingSection[_segments + 1];
		float angle = 0f;
		// Uses 6.28 rather than 2π, so the last generated angle stops slightly short of a full
		// turn; the repeated first section closes the gap.
		float angleStep = 6.28f / _segments;
		// Example: a radius of 10 and a thickness of 0.3 give an inner radius of 9.85 and an outer
		// radius of 10.15.
		float innerRadius = _radius - (_thickness / 2);
		float outerRadius = _radius + (_thickness / 2);

		for (int i = 0; i < _segments; i++)
		{
			RingSection section = new RingSection();
			float x = Mathf.Sin(angle) * innerRadius;
			float y = Mathf.Cos(angle) * innerRadius;
			section.inner = new Vector3(x, y, 0);
			x = Mathf.Sin(angle) * outerRadius;
			y = Mathf.Cos(angle) * outerRadius;
			section.outer = new Vector3(x, y, 0);
            _sections[i] = section;

			if (i == 0)
				_sections[_segments] = section;

			angle += angleStep;
		}

		Vector3[] vertices = new Vector3[_sections.Length * 2];
		Vector2[] uv = new Vector2[_sections.Length * 2];
		Vector3[] normal = new Vector3[_sections.Length * 2];
		Color[] colors = new Color[_sections.Length * 2];

		for (int i = 0; i < _sections.Length; i++)
		{
			RingSection sec = _sections[i];
			// U advances from uvOffset.x to uvOffset.x + uvTiling.x across the sections. When
			// dashed, U alternates between 0 and the tiled value instead.
			float uvPos = (float)i / _segments * uvTiling.x + uvOffset.x;
			if(_isDashed)
				uvPos = ( i % 2 != 0 ) ? uvTiling.x + uvOffset.x : 0;
			Vector3 n = Vector3.forward;
            vertices[i * 2] = sec.inner;
			vertices[i * 2 + 1] = sec.outer;
			normal[i * 2] = n;
			normal[i * 2 + 1] = n;
			uv[i * 2] = new Vector2(uvPos, uvOffset.y);
			uv[i * 2 + 1] = new Vector2(uvPos, uvOffset.y + uvTiling.y);
			colors[i * 2] = color;
			colors[i * 2 + 1] = color;
		}

		int dashStep = (!_isDashed) ? 1 : 2;
		// When dashed, only every other strip is emitted, giving half the triangles. For example,
		// 20 segments give 21 sections and 60 indices solid, or 30 dashed.
		int[] triangles = new int[((_sections.Length - 1) * (2/dashStep)) * 3];
		for (int i = 0; i < triangles.Length / 6; i++)
		{
			// A step of 2·dashStep skips one section pair per dash, leaving a gap after each drawn
			// strip.
			triangles[i * 6] = i * (2 * dashStep);
			triangles[i * 6 + 1] = i * (2 * dashStep) + 1;
			triangles[i * 6 + 2] = i * (2 * dashStep) + 2;
			triangles[i * 6 + 3] = i * (2 * dashStep) + 2;
			triangles[i * 6 + 4] = i * (2 * dashStep) + 1;
			triangles[i * 6 + 5] = i * (2 * dashStep) + 3;
		}
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;
		mesh.normals = normal;
		mesh.colors = colors;
		// Recalculating replaces the forward normals assigned just above.
		mesh.RecalculateNormals();
	}

	/// <summary>
	/// The radius of the the circle
	/// </summary>
	public float radius { get { return _radius; } set { _radius = Mathf.Max( value, _thickness / 2 ); Draw(); } }
	/// <summary>
	/// The number of edges
	/// </summary>
	public int segments { get { return _segments; } set { _segments = Mathf.Max( value, 3 ); Draw(); } }
	/// <summary>
	/// The thickness of the ring or stroke
	/// </summary>
	public float thickness { get { return _thickness; } set { _thickness = Mathf.Max( 0, value ); Draw(); } }
	/// <summary>
	/// Indicates whether the ring is drawn with broken or dashed lines
	/// </summary>
	public bool isDashed { get { return _isDashed; } set { _isDashed = value; Draw(); } }
}
