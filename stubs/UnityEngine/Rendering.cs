// Stand-in for the Unity engine (UnityEngine): rendering and physics types; nothing is drawn, they only keep their values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Renderer : Component
	{
		Material m_Material;

		// Nothing is drawn here: a renderer counts as on screen, so the code that runs only for visible objects runs.
		public bool isVisible
		{
			get { return true; }
		}

		public Material material
		{
			get
			{
				if (m_Material == null)
					m_Material = new Material();
				return m_Material;
			}
			set { m_Material = value; }
		}
	}

	public partial class Material : Object
	{
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		public Shader shader;

		public Texture mainTexture
		{
			get
			{
				Texture t;
				return m_Textures.TryGetValue("_MainTex", out t) ? t : null;
			}
			set { SetTexture("_MainTex", value); }
		}

		public void SetColor(string propertyName, Color color)
		{
			m_Colors[propertyName] = color;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			m_Textures[propertyName] = texture;
		}
	}

	public partial class Shader : Object
	{
	}

	public partial class Texture : Object
	{
	}

	public partial class Texture2D : Texture
	{
	}

	public partial class Font : Object
	{
		// Glyphs are never rasterised here.
		public void RequestCharactersInTexture(string characters, int size, FontStyle style)
		{
		}
	}

	public partial class TextMesh : Component
	{
		public string text;
		public Color color = Color.white;
	}

	public partial class Collider : Component
	{
		public bool enabled = true;
	}

	public partial class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public partial class Animator : Behaviour
	{
	}
}
