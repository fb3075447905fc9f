// Stand-in for UnityEngine.Object: names, identity, destroyed objects equal to null, Instantiate/Destroy/Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int s_ids;
		internal int m_id = NextId();
		internal static int NextId() => ++s_ids;
		string m_name = "";
		internal bool m_destroyed;

		public virtual string name { get => m_name; set => m_name = value; }
		public int GetInstanceID() => m_id;
		public override string ToString() => (Dead(this) ? "null" : name) + " (" + GetType().FullName + ")";
		/// <summary>
		/// Equals compares references only, so a destroyed object never equals null here, whereas
		/// Unity's Equals treats a destroyed object as equal to null, just as the == operator below
		/// does.
		/// </summary>
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => m_id;

		static bool Dead(Object o) => o is null || o.m_destroyed;
		public static bool operator ==(Object a, Object b) { bool da = Dead(a), db = Dead(b); return da || db ? da && db : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);

		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent);

		public static void Destroy(Object obj) => Engine.Destroy(obj);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object obj)
		{
			var t = obj is GameObject g ? g.transform : (obj as Component)?.transform;
			if (t != null) t.root.gameObject.m_keep = true;
		}

		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type)
		{
			var r = new List<Object>();
			foreach (var g in Engine.objects)
				if (!g.m_destroyed && !g.isAsset && g.activeInHierarchy)
				{
					if (type.IsInstanceOfType(g)) r.Add(g);
					foreach (var c in g.m_comps) if (type.IsInstanceOfType(c)) r.Add(c);
				}
			return r.ToArray();
		}
	}
}
