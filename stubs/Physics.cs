// Stand-in for the game engine's physics: sphere and box colliders for the queries and the pointer's
// ray, and rigidbodies moved in fixed steps. Written from the scripts' calls and the engine's
// documented behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		/// <summary>For a box, where the ray crossed it, 0..1 across its local x and y.</summary>
		public Vector2 textureCoord;
	}

	public abstract class Collider : Component
	{
		public bool isTrigger;

		// The point of the shape nearest to p.
		internal abstract Vector3 Closest(Vector3 p);
		// Distance along the ray to the shape's surface; -1 for a miss or a ray that starts inside.
		internal abstract float Cast(Ray ray, out Vector2 textureCoord);

		internal bool Overlaps(Collider other)
		{
			SphereCollider s = (SphereCollider)other;
			return Vector3.Distance(Closest(s.transform.position), s.transform.position) < s.worldRadius;
		}
	}

	public class SphereCollider : Collider
	{
		/// <summary>Scaled by the largest scale axis.</summary>
		public float radius = 0.5f;

		internal float worldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		internal override Vector3 Closest(Vector3 p)
		{
			Vector3 c = transform.position;
			Vector3 d = p - c;
			return d.magnitude <= worldRadius ? p : c + d.normalized * worldRadius;
		}

		internal override float Cast(Ray ray, out Vector2 textureCoord)
		{
			textureCoord = Vector2.zero;
			Vector3 oc = ray.origin - transform.position;
			float r = worldRadius;
			float c = Vector3.Dot(oc, oc) - r * r;
			if (c <= 0)
				return -1;
			float b = Vector3.Dot(oc, ray.direction);
			float disc = b * b - c;
			if (b > 0 || disc < 0)
				return -1;
			return -b - Mathf.Sqrt(disc);
		}
	}

	public class BoxCollider : Collider
	{
		/// <summary>Scaled per axis.</summary>
		public Vector3 size = Vector3.one;

		Vector3 half { get { Vector3 s = transform.lossyScale; return new Vector3(Mathf.Abs(s.x * size.x), Mathf.Abs(s.y * size.y), Mathf.Abs(s.z * size.z)) / 2; } }

		internal override Vector3 Closest(Vector3 p)
		{
			Quaternion r = transform.rotation;
			Vector3 h = half;
			Vector3 l = r.inverse * (p - transform.position);
			l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
			return transform.position + r * l;
		}

		internal override float Cast(Ray ray, out Vector2 textureCoord)
		{
			textureCoord = Vector2.zero;
			Quaternion r = transform.rotation;
			Vector3 h = half;
			Vector3 o = r.inverse * (ray.origin - transform.position);
			Vector3 d = r.inverse * ray.direction;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { h.x, h.y, h.z };
			// A box scaled to nothing on an axis gets no hits.
			if (h.x == 0 || h.y == 0 || h.z == 0)
				return -1;
			if (Math.Abs(o.x) < h.x && Math.Abs(o.y) < h.y && Math.Abs(o.z) < h.z)
				return -1;
			float near = 0, far = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-9f)
				{
					if (Math.Abs(os[i]) > hs[i])
						return -1;
					continue;
				}
				float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			if (near > far || far <= 0)
				return -1;
			Vector3 hit = o + d * near;
			textureCoord = new Vector2(hit.x / (2 * h.x) + 0.5f, hit.y / (2 * h.y) + 0.5f);
			return near;
		}
	}

	/// <summary>Mass 1, no gravity.</summary>
	public class Rigidbody : Component
	{
		/// <summary>Speed is reduced by drag times the step in each fixed step.</summary>
		public float drag;
		public Vector3 velocity;
		Vector3 force;

		public void AddForce(Vector3 force) { this.force += force; }

		internal void Step(float dt)
		{
			velocity += force * dt;
			force = Vector3.zero;
			velocity = velocity * Mathf.Max(0, 1 - drag * dt);
			transform.position += velocity * dt;
		}
	}

	public static class Physics
	{
		// Colliders of active scene objects not being destroyed.
		internal static List<Collider> Active()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in Engine.SceneObjects())
				if (!go.pendingDestroy && go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Collider)
							list.Add((Collider)c);
			return list;
		}

		internal static void Step(float dt)
		{
			foreach (GameObject go in Engine.SceneObjects())
				if (!go.pendingDestroy && go.activeInHierarchy && go.rigidbody != null)
					go.rigidbody.Step(dt);
		}

		public static bool CheckSphere(Vector3 position, float radius)
		{
			return OverlapSphere(position, radius).Length > 0;
		}

		/// <summary>Colliders whose shape comes within radius of the point.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Active())
				if (Vector3.Distance(c.Closest(position), position) <= radius)
					found.Add(c);
			return found.ToArray();
		}

		/// <summary>The nearest hit; a ray that starts inside a collider does not hit that collider.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float best = float.MaxValue;
			foreach (Collider c in Active())
			{
				Vector2 uv;
				float t = c.Cast(ray, out uv);
				if (t >= 0 && t < best)
				{
					best = t;
					hitInfo.collider = c;
					hitInfo.textureCoord = uv;
				}
			}
			return hitInfo.collider != null;
		}
	}
}
