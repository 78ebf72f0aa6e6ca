// Stand-in for the game engine's rendering values, meshes, sound and stored preferences. There is no
// renderer and no sound: colours, render queues, meshes and play times are held as values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public class Material
	{
		public Color color = Color.white;
		public int renderQueue = 2000;
		public Vector2 mainTextureScale = Vector2.one;
		public Vector2 mainTextureOffset = Vector2.zero;

		public Material() { }

		public Material(Material source)
		{
			color = source.color;
			renderQueue = source.renderQueue;
			mainTextureScale = source.mainTextureScale;
			mainTextureOffset = source.mainTextureOffset;
		}

		public void SetTextureScale(string propertyName, Vector2 scale)
		{
			if (propertyName == "_MainTex")
				mainTextureScale = scale;
		}
	}

	/// <summary>A mesh renderer: it only holds its material.</summary>
	public class Renderer : Component
	{
		[SerializeField] Material _sharedMaterial = new Material();
		bool ownMaterial;

		public Material sharedMaterial { get { return _sharedMaterial; } }

		/// <summary>The renderer's own copy of its material, made on first use.</summary>
		public Material material
		{
			get
			{
				if (!ownMaterial)
				{
					_sharedMaterial = new Material(_sharedMaterial);
					ownMaterial = true;
				}
				return _sharedMaterial;
			}
		}
	}

	public class Camera : Behaviour
	{
	}

	public class RenderTexture : Object
	{
	}

	/// <summary>Arrays are copied in and out.</summary>
	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		int[] _triangles = new int[0];
		Color[] _colors = new Color[0];
		Vector3[] _normals = new Vector3[0];

		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }
		public Color[] colors { get { return (Color[])_colors.Clone(); } set { _colors = (Color[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = (Vector3[])value.Clone(); } }

		public void Clear()
		{
			_vertices = new Vector3[0];
			_uv = new Vector2[0];
			_triangles = new int[0];
			_colors = new Color[0];
			_normals = new Vector3[0];
		}

		/// <summary>Each vertex normal is the normalised sum of its triangles' face normals.</summary>
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[_vertices.Length];
			for (int i = 0; i + 2 < _triangles.Length; i += 3)
			{
				int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
				Vector3 face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++)
				n[i] = n[i].normalized;
			_normals = n;
		}

		internal Mesh Copy()
		{
			Mesh m = new Mesh();
			m._vertices = _vertices;
			m._uv = _uv;
			m._triangles = _triangles;
			m._colors = _colors;
			m._normals = _normals;
			return m;
		}
	}

	public class MeshFilter : Component
	{
		[SerializeField] Mesh sharedMesh;
		bool ownMesh;

		/// <summary>A clone shares its original's mesh until it first reads this, then has its own copy.</summary>
		public Mesh mesh
		{
			get
			{
				if (!ownMesh && sharedMesh != null)
					sharedMesh = sharedMesh.Copy();
				ownMesh = true;
				return sharedMesh;
			}
			set
			{
				sharedMesh = value;
				ownMesh = true;
			}
		}
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		/// <summary>A blank clip; its length is samples / frequency.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.length = lengthSamples / (float)frequency;
			return clip;
		}
	}

	/// <summary>Plays nothing: it is playing from the call to Play until its clip's length has run.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		bool playing, paused;
		float endsAt;

		public bool isPlaying { get { return playing && !paused && Time.realTime < endsAt; } }

		public void Play() { PlayDelayed(0); }

		public void PlayDelayed(float delay)
		{
			playing = clip != null;
			paused = false;
			endsAt = Time.realTime + delay + (clip != null ? clip.length : 0);
		}

		public void Pause() { paused = true; }
		public void Stop() { playing = false; }
	}

	/// <summary>Kept in a small file (PLAYERPREFS_FILE, else one in the user's local data folder).</summary>
	public static class PlayerPrefs
	{
		static string FilePath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "standin-playerprefs.txt");
				return path;
			}
		}

		static Dictionary<string, float> Load()
		{
			Dictionary<string, float> prefs = new Dictionary<string, float>();
			if (File.Exists(FilePath))
				foreach (string line in File.ReadAllLines(FilePath))
				{
					int eq = line.LastIndexOf('=');
					if (eq > 0)
						prefs[line.Substring(0, eq)] = float.Parse(line.Substring(eq + 1), CultureInfo.InvariantCulture);
				}
			return prefs;
		}

		public static bool HasKey(string key) { return Load().ContainsKey(key); }

		public static float GetFloat(string key)
		{
			float v;
			return Load().TryGetValue(key, out v) ? v : 0;
		}

		public static void SetFloat(string key, float value)
		{
			Dictionary<string, float> prefs = Load();
			prefs[key] = value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, float> p in prefs)
				lines.Add(p.Key + "=" + p.Value.ToString("R", CultureInfo.InvariantCulture));
			string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			Directory.CreateDirectory(dir);
			File.WriteAllLines(FilePath, lines);
		}
	}
}
