// Stand-in for the Unity engine's Material, MaterialPropertyBlock and Shader (UnityEngine): properties
// kept by name (colours, floats, ints, vectors, textures, texture offsets and scales); nothing is drawn. Materials are
// art and do not ship: where data names one (a prefab's material field, a renderer's material slot) a blank material
// stands in, whose textures read as blank 1x1 textures until set.
using System.Collections.Generic;
namespace UnityEngine
{
	public class Material : Object
	{
		private Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		private Dictionary<string, float> m_floats = new Dictionary<string, float>();
		private Dictionary<string, int> m_ints = new Dictionary<string, int>();
		private Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
		private Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		private Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
		private Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();

		/// A blank material standing in for one that does not ship.
		internal bool m_Blank;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = string.Empty;
		}

		public Material(Material source)
		{
			name = source.name;
			CopyPropertiesFromMaterial(source);
			shader = source.shader;
			m_Blank = source.m_Blank;
		}

		internal static Material Blank(string name)
		{
			return new Material((Shader)null) { name = name, m_Blank = true };
		}

		public Shader shader { get; set; }

		/// The main colour ("_Color"), white until set.
		public Color color
		{
			get
			{
				Color value;
				return m_colors.TryGetValue("_Color", out value) ? value : Color.white;
			}
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public void SetColor(string name, Color value)
		{
			m_colors[name] = value;
		}

		public Color GetColor(string name)
		{
			if (name == "_Color")
			{
				return color;
			}
			Color value;
			return m_colors.TryGetValue(name, out value) ? value : default(Color);
		}

		public void SetFloat(string name, float value)
		{
			m_floats[name] = value;
		}

		public float GetFloat(string name)
		{
			float value;
			return m_floats.TryGetValue(name, out value) ? value : 0f;
		}

		public void SetInt(string name, int value)
		{
			m_ints[name] = value;
		}

		public void SetVector(string name, Vector4 value)
		{
			m_vectors[name] = value;
		}

		public void SetTexture(string name, Texture value)
		{
			m_textures[name] = value;
		}

		public Texture GetTexture(string name)
		{
			Texture value;
			if (!m_textures.TryGetValue(name, out value) && m_Blank)
			{
				value = new Texture2D(1, 1) { name = name };
				m_textures[name] = value;
			}
			return value;
		}

		public void SetTextureOffset(string name, Vector2 value)
		{
			m_offsets[name] = value;
		}

		public void SetTextureScale(string name, Vector2 value)
		{
			m_scales[name] = value;
		}

		/// Nothing is drawn, so every pass is ready.
		public bool SetPass(int pass)
		{
			return true;
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			m_colors = new Dictionary<string, Color>(mat.m_colors);
			m_floats = new Dictionary<string, float>(mat.m_floats);
			m_ints = new Dictionary<string, int>(mat.m_ints);
			m_vectors = new Dictionary<string, Vector4>(mat.m_vectors);
			m_textures = new Dictionary<string, Texture>(mat.m_textures);
			m_offsets = new Dictionary<string, Vector2>(mat.m_offsets);
			m_scales = new Dictionary<string, Vector2>(mat.m_scales);
		}
	}

	public sealed class MaterialPropertyBlock
	{
		private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

		public void SetColor(string name, Color value)
		{
			m_colors[name] = value;
		}
	}

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		private static readonly HashSet<string> s_keywords = new HashSet<string>();

		private Shader(string name)
		{
			this.name = name;
		}

		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		/// One shader object per name, made on first request (no shader code exists here).
		public static Shader Find(string name)
		{
			Shader shader;
			if (!s_shaders.TryGetValue(name, out shader))
			{
				shader = new Shader(name);
				s_shaders[name] = shader;
			}
			return shader;
		}

		public static void EnableKeyword(string keyword)
		{
			s_keywords.Add(keyword);
		}

		public static void DisableKeyword(string keyword)
		{
			s_keywords.Remove(keyword);
		}
	}
}
