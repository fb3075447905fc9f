// Stand-in for UnityEngine's drawn assets (Material, Shader, Sprite, Font, Mesh) and their holders (MeshFilter, TextMesh): plain holders that keep what is set on them.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FontStyle { }

	public class Shader : Object { }

	public class Font : Object { }

	public class Sprite : Object
	{
		public Rect rect;
	}

	public class Material : Object
	{
		public Shader shader;
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
	}

	public class Mesh : Object
	{
		public List<Vector3> vertices = new List<Vector3>();
		public List<Vector2> uv = new List<Vector2>();
		public List<int> triangles = new List<int>();
		public void SetVertices(List<Vector3> inVertices) { vertices = new List<Vector3>(inVertices); }
		public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = new List<Vector2>(uvs); }
		public void SetTriangles(List<int> triangles, int submesh) { this.triangles = new List<int>(triangles); }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}
}
