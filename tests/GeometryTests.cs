/*
 * Checks the procedural meshes and the triangulator against hand-computed geometry. Each mesh test
 * clears the engine, adds one component, changes a property and reads the mesh back, comparing
 * points within 1e-4. The Triangulate tests need no engine; they check signed area, winding, index
 * counts, and that too-short or self-crossing outlines are rejected. The last test runs one frame
 * to watch QuickieNormalFlip turn a hand-made quad inside out.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GeometryTests
{
	static T Add<T>() where T : Component, new() { return new GameObject(typeof(T).Name).AddComponent<T>(); }

	static Mesh M(Component c) { return c.GetComponent<MeshFilter>().mesh; }

	static void Near(Vector3 want, Vector3 got) { Assert.True(Vector3.Distance(want, got) < 1e-4f, want + " != " + got); }

	/// <summary>
	/// The result is positive when p lies left of the line from a to b. A point inside a triangle
	/// gets the same sign from all three edges, whichever way the triangle winds.
	/// </summary>
	static float Cross(Vector2 a, Vector2 b, Vector2 p) { return (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x); }

	[Fact]
	public void QuadAnchorShiftsCorners()
	{
		Engine.Clear();
		Quad q = Add<Quad>();
		q.size = new Vector2(4, 2);
		Vector3[] centred = M(q).vertices;
		Near(new Vector3(-2, -1), centred[0]);
		Near(new Vector3(2, 1), centred[2]);
		q.anchor = GeometricAnchorPoint.TOP_LEFT;
		// TOP_LEFT shifts every corner by (2, -1), which moves the top-left corner (-2, 1) to the
		// origin; BOTTOM_RIGHT likewise brings (2, -1) to the origin.
		for (int i = 0; i < 4; i++) Near(centred[i] + new Vector3(2, -1), M(q).vertices[i]);
		q.anchor = GeometricAnchorPoint.BOTTOM_RIGHT;
		for (int i = 0; i < 4; i++) Near(centred[i] + new Vector3(-2, 1), M(q).vertices[i]);
	}

	[Fact]
	public void RingSolidOrDashed()
	{
		Engine.Clear();
		Ring r = Add<Ring>();
		r.radius = 2;
		r.thickness = 1;
		Vector3[] v = M(r).vertices;
		// 42 vertices are 21 inner/outer pairs, with even indices at 2 - 0.5 = 1.5 and odd ones at
		// 2.5. 120 indices are 40 triangles, two for each of the 20 gaps, and dashing keeps half
		// of them.
		Assert.Equal(42, v.Length);
		Assert.Equal(120, M(r).triangles.Length);
		for (int i = 0; i < v.Length; i++) Assert.Equal(i % 2 == 0 ? 1.5f : 2.5f, v[i].magnitude, 4);
		r.isDashed = true;
		Assert.Equal(60, M(r).triangles.Length);
	}

	[Fact]
	public void WedgeEdgesAtItsAngles()
	{
		Engine.Clear();
		Wedge w = Add<Wedge>();
		w.radius = 2;
		Vector3[] v = M(w).vertices;
		Assert.Equal(22, v.Length);
		Assert.Equal(60, M(w).triangles.Length);
		// The arc runs a quarter turn, from (0, 2) at vertex 1 to (2, 0) at the last vertex.
		Near(new Vector3(0, 2), v[1]);
		Near(new Vector3(2, 0), v[21]);
		w.segments = 4;
		// The counts follow 2×segments+2 vertices and 6×segments indices: 4 segments gives 10 and
		// 24, and the default counts of 22 and 60 fit 10 segments.
		Assert.Equal(10, M(w).vertices.Length);
		Assert.Equal(24, M(w).triangles.Length);
	}

	[Fact]
	public void LineWidthIsVertical()
	{
		Engine.Clear();
		Line l = Add<Line>();
		l.end = new Vector2(2, 2);
		Vector3[] v = M(l).vertices;
		// The width is applied along y only, so the ends are shifted ±0.5 vertically even though
		// this line slopes at 45 degrees.
		Near(new Vector3(0, -0.5f), v[0]);
		Near(new Vector3(2, 1.5f), v[1]);
		Near(new Vector3(2, 2.5f), v[2]);
		Near(new Vector3(0, 0.5f), v[3]);
	}

	[Fact]
	public void ColorRecoloursEachMesh()
	{
		Engine.Clear();
		foreach (GeometricPrimitive p in new GeometricPrimitive[] { Add<Line>(), Add<Quad>(), Add<Ring>(), Add<Wedge>() })
		{
			p.color = Color.red;
			Assert.Equal(M(p).vertices.Length, M(p).colors.Length);
			Assert.All(M(p).colors, c => Assert.Equal(Color.red, c));
		}
	}

	[Fact]
	public void ProcessSquareEitherWinding()
	{
		List<Vector2> ccw = new List<Vector2> { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
		List<Vector2> cw = Enumerable.Reverse(ccw).ToList();
		// Area is signed: +1 for a counter-clockwise outline, -1 for the same square reversed.
		Assert.Equal(1f, Triangulate.Area(ref ccw), 5);
		Assert.Equal(-1f, Triangulate.Area(ref cw), 5);
		foreach (var (square, isCcw) in new[] { (ccw, true), (cw, false) })
		{
			List<Vector2> s = square;
			List<int> result = new List<int>();
			// Both windings must come out as two triangles that use all four corners, with the
			// winding reported through the out flag.
			Assert.True(Triangulate.Process(ref s, ref result, out bool counterClockwise));
			Assert.Equal(isCcw, counterClockwise);
			Assert.Equal(6, result.Count);
			Assert.Equal(new[] { 0, 1, 2, 3 }, result.Distinct().OrderBy(i => i));
		}
	}

	[Fact]
	public void ProcessConcaveTilesTheOutline()
	{
		List<Vector2> l = new List<Vector2> { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2) };
		List<int> t = new List<int>();
		Assert.True(Triangulate.Process(ref l, ref t, out bool _));
		// The six-corner L comes out as four triangles.
		Assert.Equal(12, t.Count);
		// Every sample point lies in one triangle inside the L, and in none in its notch.
		for (float x = 0.13f; x < 2; x += 0.25f)
			for (float y = 0.07f; y < 2; y += 0.25f)
			{
				// Starting the grid at 0.13 and 0.07 with steps of 0.25 keeps every sample off the
				// edges at 0, 1 and 2, where the strict sign tests would count no triangle.
				Vector2 p = new Vector2(x, y);
				int n = 0;
				for (int i = 0; i < t.Count; i += 3)
				{
					float a = Cross(l[t[i]], l[t[i + 1]], p), b = Cross(l[t[i + 1]], l[t[i + 2]], p), c = Cross(l[t[i + 2]], l[t[i]], p);
					if ((a > 0 && b > 0 && c > 0) || (a < 0 && b < 0 && c < 0)) n++;
				}
				// The notch is the square where both x and y exceed 1.
				Assert.Equal(x > 1 && y > 1 ? 0 : 1, n);
			}
	}

	[Fact]
	public void ProcessRejectsFewerThanThreePoints()
	{
		List<Vector2> two = new List<Vector2> { new Vector2(0, 0), new Vector2(1, 0) };
		List<int> result = new List<int>();
		Assert.False(Triangulate.Process(ref two, ref result, out bool _));
		// A rejected outline leaves the result list untouched.
		Assert.Empty(result);
	}

	[Fact]
	public void ProcessRejectsSelfCrossingOutline()
	{
		List<Vector2> bowTie = new List<Vector2> { new Vector2(0, 0), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 1) };
		List<int> result = new List<int>();
		Assert.False(Triangulate.Process(ref bowTie, ref result, out bool _));
	}

	[Fact]
	public void NormalFlipTurnsMeshInsideOut()
	{
		Engine.Clear();
		GameObject go = new GameObject("Flip");
		Mesh mesh = new Mesh();
		mesh.vertices = new[] { new Vector3(0, 0), new Vector3(1, 0), new Vector3(1, 1), new Vector3(0, 1) };
		mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
		mesh.normals = new[] { new Vector3(0, 0, 1), new Vector3(0, 1, 0), new Vector3(1, 0, 0), new Vector3(0, 0, 1) };
		mesh.uv = new[] { new Vector2(0, 0), new Vector2(0.25f, 0), new Vector2(0.25f, 1), new Vector2(0, 0.5f) };
		go.AddComponent<MeshFilter>().mesh = mesh;
		go.AddComponent<QuickieNormalFlip>();
		// Nothing changes until a frame runs.
		Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, mesh.triangles);
		Engine.Frame();
		Mesh m = go.GetComponent<MeshFilter>().mesh;
		// Each triangle's indices are reversed, so 0,1,2 becomes 2,1,0.
		Assert.Equal(new[] { 2, 1, 0, 3, 2, 0 }, m.triangles);
		Vector3[] n = m.normals;
		Near(new Vector3(0, 0, -1), n[0]);
		Near(new Vector3(0, -1, 0), n[1]);
		Near(new Vector3(-1, 0, 0), n[2]);
		Near(new Vector3(0, 0, -1), n[3]);
		// The normals are negated, and each u becomes 1 - u while v is kept: 0 becomes 1 and 0.25
		// becomes 0.75.
		Assert.Equal(new[] { new Vector2(1, 0), new Vector2(0.75f, 0), new Vector2(0.75f, 1), new Vector2(1, 0.5f) }, m.uv);
	}
}
