// Stand-in for the Unity engine's math types, not Unity itself: only the members that the game's scripts and the example call.
using System;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

		// As in Unity, equal within a tiny tolerance.
		public static bool operator ==(Vector3 a, Vector3 b)
		{
			Vector3 d = a - b;
			return d.x * d.x + d.y * d.y + d.z * d.z < 9.99999944E-11f;
		}

		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object other) { return other is Vector3 && this == (Vector3)other; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }

		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		public static Vector3 Lerp(Vector3 from, Vector3 to, float t)
		{
			t = Math.Max(0, Math.Min(1, t));
			return new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t);
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
	}

	public static class Mathf
	{
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
	}

	public static class Random
	{
		static System.Random s_random = new System.Random();

		// An int from min up to, but not including, max.
		public static int Range(int min, int max) { return s_random.Next(min, max); }
	}

	public struct Bounds
	{
		public Vector3 center, size;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}

		public Vector3 extents { get { return size * 0.5f; } }

		public bool Contains(Vector3 point)
		{
			Vector3 e = extents;
			return Math.Abs(point.x - center.x) <= e.x && Math.Abs(point.y - center.y) <= e.y && Math.Abs(point.z - center.z) <= e.z;
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit
	{
		public Transform transform;
	}

	public static class Physics
	{
		// The camera's rays run along +z: a ray hits an active object with a Renderer when its x and y fall inside the
		// object's box; the nearest face wins.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			float nearest = distance;
			foreach (GameObject o in Engine.Active())
			{
				Renderer renderer = o.renderer;
				if (renderer == null)
					continue;
				Bounds bounds = renderer.bounds;
				Vector3 e = bounds.extents;
				float d = bounds.center.z - e.z - ray.origin.z;
				// Unity's Physics.Raycast tests colliders along the ray's own direction; this stub
				// ignores ray.direction, tests only renderer boxes, and measures the distance in z
				// from the ray's origin to the box's near face.
				if (Math.Abs(ray.origin.x - bounds.center.x) <= e.x && Math.Abs(ray.origin.y - bounds.center.y) <= e.y && d >= 0 && d < nearest)
				{
					nearest = d;
					hitInfo.transform = o.transform;
				}
			}
			return hitInfo.transform != null;
		}
	}

	// Orthographic, looking along +z; with size 4.8 and 640x960 pixels, pixel (px,py) is world ((px-320)/100, (py-480)/100).
	public class Camera : Component
	{
		public float orthographicSize = 4.8f;
		/// <summary>
		/// Fixed 640 by 960 fields here, where Unity's pixelWidth and pixelHeight are read-only and
		/// follow the screen.
		/// </summary>
		public int pixelWidth = 640, pixelHeight = 960;

		public static Camera main
		{
			get
			{
				GameObject o = GameObject.FindGameObjectWithTag("MainCamera");
				return o == null ? null : o.GetComponent<Camera>();
			}
		}

		float UnitsPerPixel { get { return 2 * orthographicSize / pixelHeight; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - pixelWidth / 2f) * UnitsPerPixel, c.y + (p.y - pixelHeight / 2f) * UnitsPerPixel, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + pixelWidth / 2f, (p.y - c.y) / UnitsPerPixel + pixelHeight / 2f, p.z - c.z);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), new Vector3(0, 0, 1));
		}
	}
}
