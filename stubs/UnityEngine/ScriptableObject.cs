// Stand-in for UnityEngine.ScriptableObject and TextAsset: data assets.
using System;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(string className) => CreateInstance(Resources.FindType(className));
		public static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type)) { Debug.LogError("CreateInstance: not a ScriptableObject type: " + type); return null; }
			var o = (ScriptableObject)Activator.CreateInstance(type, true);
			o.Wake();
			return o;
		}
		internal void Wake() { Engine.Call(this, "Awake"); Engine.Call(this, "OnEnable"); }
	}

	public class TextAsset : Object
	{
		readonly byte[] m_bytes;
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }
		public string text => Encoding.UTF8.GetString(m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? m_bytes.Skip(3).ToArray() : m_bytes);
		public override string ToString() => text;
	}
}
