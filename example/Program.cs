using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the four mesh components on the stand-in engine, prints their meshes, then triangulates
/// a square in both windings.
/// </summary>
public static class Program
{
	public static void Main()
	{
		// AddComponent runs Awake, which gives each object a MeshFilter and draws the mesh.
		Line line = new GameObject( "Line" ).AddComponent<Line>();
		Print( "Line", line );

		Quad quad = new GameObject( "Quad" ).AddComponent<Quad>();
		quad.size = new Vector2( 4, 2 );
		Print( "Quad (4, 2), MIDDLE_CENTER", quad );
		quad.anchor = GeometricAnchorPoint.TOP_LEFT;
		Print( "Quad (4, 2), TOP_LEFT", quad );

		Ring ring = new GameObject( "Ring" ).AddComponent<Ring>();
		Print( "Ring, 20 segments", ring );
		ring.isDashed = true;
		Print( "Ring, 20 segments, dashed", ring );

		Wedge wedge = new GameObject( "Wedge" ).AddComponent<Wedge>();
		Print( "Wedge, 10 segments", wedge );

		// The same unit square listed clockwise, then counter-clockwise.
		Triangulated( "Clockwise square", new List<Vector2> { new Vector2( 0, 0 ), new Vector2( 0, 1 ), new Vector2( 1, 1 ), new Vector2( 1, 0 ) } );
		Triangulated( "Counter-clockwise square", new List<Vector2> { new Vector2( 0, 0 ), new Vector2( 1, 0 ), new Vector2( 1, 1 ), new Vector2( 0, 1 ) } );
	}

	/// <summary>
	/// Prints the vertex and triangle-index counts and the first four vertices of the object's mesh
	/// </summary>
	static void Print( string label, GeometricPrimitive primitive )
	{
		Mesh mesh = primitive.GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = mesh.vertices;
		List<string> first = new List<string>();
		for ( int i = 0; i < Math.Min( 4, vertices.Length ); i++ )
			first.Add( string.Format( "({0:0.##}, {1:0.##})", vertices[i].x, vertices[i].y ) );
		Console.WriteLine( "{0}: {1} vertices, {2} triangle indices; first vertices {3}", label, vertices.Length, mesh.triangles.Length, string.Join( " ", first ) );
	}

	/// <summary>
	/// Triangulates the polygon and prints the winding it was found to have and the indices
	/// </summary>
	static void Triangulated( string label, List<Vector2> contour )
	{
		List<int> result = new List<int>();
		bool counterClockwise;
		bool ok = Triangulate.Process( ref contour, ref result, out counterClockwise );
		Console.WriteLine( "{0}: ok {1}, counter-clockwise {2}, {3} triangles, indices {4}", label, ok, counterClockwise, result.Count / 3, string.Join( " ", result ) );
	}
}
