// Stands in for Unity's rendering types (Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer,
// Material, Shader, Texture, Texture2D, RenderTexture, Graphics): they hold their state; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private bool _enabled = true;
		private Material _material;

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public Material material
		{
			get { return _material; }
			set { _material = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;

		private Color _startColor = Color.white;
		private Color _endColor = Color.white;
		private float _startWidth = 1f;
		private float _endWidth = 1f;
		private Vector3[] _positions = new Vector3[0];

		public void SetColors(Color start, Color end)
		{
			_startColor = start;
			_endColor = end;
		}

		public void SetWidth(float start, float end)
		{
			_startWidth = start;
			_endWidth = end;
		}

		public void SetVertexCount(int count)
		{
			Vector3[] positions = new Vector3[count];
			System.Array.Copy(_positions, positions, count < _positions.Length ? count : _positions.Length);
			_positions = positions;
		}

		public void SetPosition(int index, Vector3 position)
		{
			_positions[index] = position;
		}
	}

	public class Shader : Object
	{
		// Every shader name is found: its art is missing, so each is a blank placeholder.
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	// Property values by name; HasProperty is true for the properties that have been set.
	public class Material : Object
	{
		private Shader _shader;
		private Dictionary<string, float> _floats = new Dictionary<string, float>();
		private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		private Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();

		public Material(Shader shader)
		{
			_shader = shader;
		}

		public void SetFloat(string propertyName, float value)
		{
			_floats[propertyName] = value;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture texture;
			_textures.TryGetValue(propertyName, out texture);
			return texture;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			_textures[propertyName] = texture;
		}

		public Vector4 GetVector(string propertyName)
		{
			Vector4 vector;
			_vectors.TryGetValue(propertyName, out vector);
			return vector;
		}

		public void SetVector(string propertyName, Vector4 vector)
		{
			_vectors[propertyName] = vector;
		}

		public bool HasProperty(string propertyName)
		{
			return _floats.ContainsKey(propertyName) || _textures.ContainsKey(propertyName) || _vectors.ContainsKey(propertyName);
		}
	}

	public class Texture : Object
	{
		private int _width;
		private int _height;

		internal Texture(int width, int height)
		{
			_width = width;
			_height = height;
		}

		public int width
		{
			get { return _width; }
		}

		public int height
		{
			get { return _height; }
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : base(width, height)
		{
		}
	}

	public class RenderTexture : Texture
	{
		private int _depth;

		public RenderTexture(int width, int height, int depth) : base(width, height)
		{
			_depth = depth;
		}

		// There is no video memory to allocate, so creating always succeeds.
		public bool Create()
		{
			return true;
		}

		// Says that the next render into the texture keeps its contents; there are none to keep.
		public void MarkRestoreExpected()
		{
		}
	}

	// Blits draw nothing: textures hold no pixels here.
	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest)
		{
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
		}
	}
}
