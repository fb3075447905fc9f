// Stand-in for Unity's Instantiate: clones an object, its children and its components' fields, references inside the clone pointing to the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class Engine
	{
		const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly MethodInfo s_memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Clone(Object original, Transform parent)
		{
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original as GameObject ?? (original as Component)?.m_go;
			var map = new Dictionary<Object, Object>();
			if (src == null)
			{
				var o = (Object)s_memberwise.Invoke(original, null);
				o.m_id = Object.NextId();
				CopyFields(original, o, typeof(Object), map, 0);
				o.name = original.name + "(Clone)";
				return o;
			}
			BeginScene();
			try
			{
				var g = CloneTree(src, map);
				foreach (var kv in map)
					if (kv.Key is Component c)
					{
						if (c is Transform t) { var ct = (Transform)kv.Value; ct.m_pos = t.m_pos; ct.m_rot = t.m_rot; ct.m_scale = t.m_scale; }
						if (c is Behaviour b) ((Behaviour)kv.Value).m_enabled = b.m_enabled;
						CopyFields(c, kv.Value, c is MonoBehaviour ? typeof(MonoBehaviour) : c is Transform ? typeof(Transform) : c is Behaviour ? typeof(Behaviour) : typeof(Component), map, 0);
					}
				g.name = src.name + "(Clone)";
				var tr = g.m_transform;
				tr.SetParent(parent, false);
				if (parent is null) { tr.position = src.m_transform.position; tr.rotation = src.m_transform.rotation; }
				return map[original];
			}
			finally { EndScene(); }
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name) { m_active = src.m_active, tag = src.tag };
			if (src.m_transform is RectTransform) RectTransform.Upgrade(g);
			map[src] = g;
			map[src.m_transform] = g.m_transform;
			foreach (var c in src.m_comps)
			{
				if (c is Transform) continue;
				var n = GameObject.Create(c.GetType());
				n.m_go = g;
				g.m_comps.Add(n);
				map[c] = n;
				Added(n);
			}
			foreach (var t in src.m_transform.m_children)
			{
				var ct = CloneTree(t.m_go, map).m_transform;
				ct.m_parent = g.m_transform;
				g.m_transform.m_children.Add(ct);
			}
			return g;
		}

		static void CopyFields(object src, object dst, Type stop, Dictionary<Object, Object> map, int depth)
		{
			// Every field is copied, private and unserialized ones included, and only delegates
			// are skipped; Unity copies only serialized fields and leaves the clone's other fields
			// as construction set them.
			for (var t = src.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
					if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(dst, Remap(f.GetValue(src), map, depth));
		}

		// References into the cloned hierarchy go to the clones; arrays, lists, dictionaries and [Serializable] classes are copied.
		static object Remap(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var r) ? r : o;
				case string _: return v;
				case Array a when a.Rank == 1:
					var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map, depth), i);
					return na;
			}
			var type = v.GetType();
			if (type.IsValueType || depth > 8) return v;
			if (v is IList l && type.IsGenericType)
			{
				var nl = (IList)Activator.CreateInstance(type);
				foreach (var e in l) nl.Add(Remap(e, map, depth));
				return nl;
			}
			// Dictionaries are copied here, while Unity does not serialize them, so in Unity a
			// cloned dictionary field keeps only what the clone's construction put there.
			if (v is IDictionary d && type.IsGenericType)
			{
				var nd = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry e in d) nd[Remap(e.Key, map, depth)] = Remap(e.Value, map, depth);
				return nd;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate))
			{
				var n = RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(v, n, typeof(object), map, depth + 1);
				return n;
			}
			return v;
		}
	}
}
