// Stand-in for the engine's graphics, which keep their values and draw nothing: Shader property ids, Material,
// Texture2D, Sprite, the sprite and mesh renderers, ParticleSystem, and an orthographic Camera whose screen is the
// host's (Host.screenWidth by Host.screenHeight).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGBA32 = 4,
		RGBA4444 = 13
	}

	public enum SpriteAlignment
	{
		Center = 0,
		TopLeft = 1,
		TopRight = 3
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

		// The same id for the same name, for the whole run.
		public static int PropertyToID(string name)
		{
			int id;
			if (!ids.TryGetValue(name, out id))
			{
				id = ids.Count + 1;
				ids[name] = id;
			}
			return id;
		}

		// Host setup: a shader to make materials from.
		public static Shader Find(string name) { return new Shader { objectName = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Material(Shader shader) { objectName = shader == null ? "" : shader.name; }

		public Material(Material source)
		{
			objectName = source.name;
			mainTexture = source.mainTexture;
			floats = new Dictionary<int, float>(source.floats);
			scales = new Dictionary<string, Vector2>(source.scales);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public Texture mainTexture { get; set; }

		public void SetFloat(string name, float value) { floats[Shader.PropertyToID(name)] = value; }
		public void SetFloat(int nameID, float value) { floats[nameID] = value; }

		public float GetFloat(int nameID)
		{
			float value;
			return floats.TryGetValue(nameID, out value) ? value : 0f;
		}

		public void SetTextureScale(string name, Vector2 value) { scales[name] = value; }
		public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }

		public Vector2 GetTextureOffset(string name)
		{
			Vector2 value;
			return offsets.TryGetValue(name, out value) ? value : Vector2.zero;
		}
	}

	public class Texture : Object
	{
		internal int w, h;

		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public sealed class Texture2D : Texture
	{
		readonly TextureFormat textureFormat;
		Color32[] pixels;

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			w = width;
			h = height;
			this.textureFormat = textureFormat;
			pixels = new Color32[Math.Max(0, width * height)];
		}

		public TextureFormat format { get { return textureFormat; } }

		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }

		public void SetPixels32(Color32[] colors)
		{
			if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Array size must be width by height.");
			pixels = (Color32[])colors.Clone();
		}

		/// <summary>
		/// Apply does nothing here, whereas in Unity it uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public sealed class Sprite : Object
	{
		Texture2D spriteTexture;
		Rect spriteRect;
		Vector2 normalizedPivot;
		float unitPixels;

		// pivot is given relative to the rect (0..1) and read back in pixels, as in the engine.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { spriteTexture = texture, spriteRect = rect, normalizedPivot = pivot, unitPixels = pixelsPerUnit };
		}

		public Texture2D texture { get { return spriteTexture; } }
		public Rect rect { get { return spriteRect; } }
		/// <summary>
		/// textureRect is always the same rect as rect here; in Unity it can differ for a sprite
		/// packed in an atlas.
		/// </summary>
		public Rect textureRect { get { return spriteRect; } }
		public Vector2 pivot { get { return new Vector2(normalizedPivot.x * spriteRect.width, normalizedPivot.y * spriteRect.height); } }
		public float pixelsPerUnit { get { return unitPixels; } }
	}

	public class Renderer : Component
	{
		[SerializeField] Material m_Material;
		bool instanced;

		// The first read makes this renderer its own copy of the material, as in the engine.
		public Material material
		{
			get
			{
				if (!instanced && m_Material != null)
				{
					m_Material = new Material(m_Material);
					instanced = true;
				}
				return m_Material;
			}
			set
			{
				m_Material = value;
				instanced = true;
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] Color m_Color = Color.white;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class ParticleSystem : Component
	{
		[SerializeField] bool m_Emission = true;

		public bool enableEmission { get { return m_Emission; } set { m_Emission = value; } }

		/// <summary>
		/// Play and Simulate do nothing here and no particles exist, whereas in Unity they start
		/// the system and advance its particles by t seconds.
		/// </summary>
		public void Play() { }

		public void Simulate(float t, bool withChildren, bool restart) { }
	}

	// Orthographic, looking down -z from its position; the viewport is the whole screen.
	public class Camera : Behaviour
	{
		[SerializeField] float m_OrthographicSize = 5f;
		[SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
		/// <summary>
		/// These are always the whole host screen, whatever rect is set, while in Unity they are
		/// scaled by the camera's viewport rect.
		/// </summary>
		public int pixelWidth { get { return Host.screenWidth; } }
		public int pixelHeight { get { return Host.screenHeight; } }

		float Aspect { get { return pixelHeight > 0 ? pixelWidth / (float)pixelHeight : 1f; } }

		/// <summary>
		/// Screen points are mapped over the whole screen and rect is ignored, unlike Unity, which
		/// maps them through the camera's viewport rect.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float x = c.x + (position.x / Math.Max(1, pixelWidth) - 0.5f) * 2f * m_OrthographicSize * Aspect;
			float y = c.y + (position.y / Math.Max(1, pixelHeight) - 0.5f) * 2f * m_OrthographicSize;
			return new Vector3(x, y, c.z + position.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float x = (position.x - c.x) / (2f * m_OrthographicSize * Aspect) + 0.5f;
			float y = (position.y - c.y) / (2f * m_OrthographicSize) + 0.5f;
			return new Vector3(x, y, position.z - c.z);
		}
	}
}
