// Stand-in for UnityEngine renderers (Renderer, SpriteRenderer, MeshRenderer, LineRenderer, ParticleSystemRenderer), MaterialPropertyBlock and sorting layers: plain holders, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

	// Sorting layers by name; a name met for the first time takes the next id and order value after "Default" (0).
	internal static class SortingLayers
	{
		static readonly List<string> names = new List<string> { "Default" };
		internal static int NameToID(string _name)
		{
			if (string.IsNullOrEmpty(_name)) return 0;
			int i = names.IndexOf(_name);
			// A name never seen before is added as a new layer here, while Unity takes sorting
			// layers only from the project settings and never adds one at run time.
			if (i < 0) { names.Add(_name); i = names.Count - 1; }
			return i;
		}
		internal static string IDToName(int _id) { return _id >= 0 && _id < names.Count ? names[_id] : "Default"; }
	}

	public sealed class MaterialPropertyBlock
	{
		internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public void SetFloat(string name, float value) { values[name] = value; }
		public void SetColor(string name, Color value) { values[name] = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder, sortingLayerID;
		public string sortingLayerName { get { return SortingLayers.IDToName(sortingLayerID); } set { sortingLayerID = SortingLayers.NameToID(value); } }
		[SerializeField] Material m_Material;
		readonly Dictionary<string, object> block = new Dictionary<string, object>();

		// As in Unity, a renderer always has a material to hand out.
		public Material material { get { return m_Material ?? (m_Material = new Material()); } set { m_Material = value; } }

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			block.Clear();
			if (properties != null) foreach (var kv in properties.values) block[kv.Key] = kv.Value;
		}

		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			dest.values.Clear();
			foreach (var kv in block) dest.values[kv.Key] = kv.Value;
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public SpriteMaskInteraction maskInteraction;
	}

	public class MeshRenderer : Renderer { }

	public class ParticleSystemRenderer : Renderer
	{
		public Vector3 pivot;
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];
		public int positionCount { get { return positions.Length; } set { System.Array.Resize(ref positions, Mathf.Max(0, value)); } }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public Vector3 GetPosition(int index) { return positions[index]; }
	}
}
