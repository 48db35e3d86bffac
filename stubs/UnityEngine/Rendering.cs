// Stand-in for Unity's cameras, renderers, materials, shaders, textures, Vector4 and
// RectTransform (nothing is drawn): they hold their state. A camera maps between screen,
// viewport and world points with its position, rotation and projection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Serializable]
	public struct Vector4
	{
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static implicit operator Vector4(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }
		public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public int cullingMask { get; set; } = -1;
		/// <summary>
		/// Aspect here is read-only and always the screen's width over height, unlike Unity, where
		/// it can be set and otherwise follows the camera's pixel rectangle.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>The enabled camera tagged MainCamera, as in Unity.</summary>
		public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }

		/// <summary>Half the extent of the view at a distance, in world units (x, y).</summary>
		Vector2 HalfExtent(float distance)
		{
			float h = orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector2 half = HalfExtent(v.z);
			Vector3 local = new Vector3((v.x * 2f - 1f) * half.x, (v.y * 2f - 1f) * half.y, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 half = HalfExtent(local.z);
			return new Vector3(half.x == 0 ? 0.5f : local.x / half.x * 0.5f + 0.5f, half.y == 0 ? 0.5f : local.y / half.y * 0.5f + 0.5f, local.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
			return new Ray(near, orthographic ? transform.forward : near - transform.position);
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// This stub never returns null. Any name, even an unknown one, gives a new Shader with
		/// that name, whereas Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader; renderQueue = source.renderQueue; name = source.name;
			foreach (var p in source.properties) properties[p.Key] = p.Value;
		}
		Material() { }

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public void SetColor(string name, Color value) { properties[name] = value; }
		public Color GetColor(string name) { return properties.TryGetValue(name, out object v) && v is Color c ? c : Color.white; }
		public void SetFloat(string name, float value) { properties[name] = value; }
		public void SetTextureOffset(string name, Vector2 value) { properties[name + "_ST_Offset"] = value; }
		public void SetTextureScale(string name, Vector2 value) { properties[name + "_ST_Scale"] = value; }
	}

	public class Renderer : Component
	{
		Material[] shared;
		[NonSerialized] bool instanced;
		public bool enabled { get; set; } = true;

		/// <summary>The renderer's own materials: copies of the shared ones on first use, as in Unity.</summary>
		public Material[] materials
		{
			get {
				if (!instanced) { shared = sharedMaterials.Select(m => new Material(m)).ToArray(); instanced = true; }
				return (Material[])shared.Clone();
			}
			set { shared = value ?? new Material[0]; instanced = true; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])(shared ?? (shared = new[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } })).Clone(); }
			set { shared = value ?? new Material[0]; instanced = false; }
		}
		public Material sharedMaterial
		{
			get { Material[] m = sharedMaterials; return m.Length > 0 ? m[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Texture : Object
	{
		public int width { get; set; } = 2;
		public int height { get; set; } = 2;
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// This stub maps anchoredPosition straight to the x and y of localPosition and ignores
		/// anchors and pivot. In Unity it is the pivot's offset from the anchor reference point.
		/// </summary>
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
	}
}
