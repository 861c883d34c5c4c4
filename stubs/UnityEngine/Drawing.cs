// Stand-in for the Unity engine's math and drawing state (not Unity's code): nothing is rendered;
// materials, colours, texts and cameras are kept for the player's `look`.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z); }
	}

	public static class Mathf
	{
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public static Quaternion identity { get { return new Quaternion { w = 1f }; } }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", r, g, b, a); }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public class Material : Object
	{
		public Color color = new Color(1f, 1f, 1f, 1f);
		internal bool _instanced;

		public Material() { }
		public Material(Material source) { name = source.name + " (Instance)"; color = source.color; _instanced = true; }
	}

	public class Renderer : Component
	{
		Material[] _materials = new Material[0];

		public Material[] materials
		{
			get { return (Material[])_materials.Clone(); }
			set { _materials = (Material[])value.Clone(); }
		}

		/// <summary>
		/// The first material; a shared asset is copied for this renderer first, so a colour set on it
		/// stays here.
		/// </summary>
		public Material material
		{
			get
			{
				if (_materials.Length == 0) return null;
				if (_materials[0] != null && !_materials[0]._instanced) _materials[0] = new Material(_materials[0]);
				return _materials[0];
			}
			set { _materials = new Material[] { value }; }
		}
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
		public Color color = new Color(1f, 1f, 1f, 1f);
	}

	public class GUIText : Behaviour
	{
		public string text = string.Empty;
		public Vector2 pixelOffset;
		public int fontSize;
	}

	// Art assets: only their presence is tested by the scripts.
	public class Sprite : Object { }
	public class TextAsset : Object { }

	public class Camera : Behaviour
	{
		/// <summary>
		/// A straight ray from the screen point, at the camera's depth, into the scene.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(new Vector3(position.x, position.y, transform.position.z), Vector3.forward);
		}
	}
}
