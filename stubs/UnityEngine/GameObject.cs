// Stand-in for UnityEngine.GameObject: components, active state, tags, lookup by tag.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_comps = new List<Component>();
		internal Transform m_transform;
		internal bool m_active = true, m_asset, m_keep;
		/// <summary>
		/// Any string is taken as a tag here, while Unity throws when a tag not defined in the
		/// project is assigned or searched for.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_transform = new Transform { m_go = this };
			m_comps.Add(m_transform);
			Engine.objects.Add(this);
		}

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		public bool activeSelf => m_active;
		public bool activeInHierarchy => m_active && (m_transform.m_parent is null || m_transform.m_parent.m_go.activeInHierarchy);
		internal bool isAsset => m_transform.root.m_go.m_asset;
		public bool CompareTag(string t) => tag == t;

		public void SetActive(bool value)
		{
			if (m_active == value) return;
			m_active = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(m_transform is RectTransform)) RectTransform.Upgrade(this);
				return m_transform;
			}
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) is null) AddComponent(r.m_Type0);
			var c = Create(type);
			c.m_go = this;
			m_comps.Add(c);
			Engine.Added(c);
			return c;
		}

		// Like Unity: the parameterless constructor when there is one, else an object with its fields unset but for the engine's own (id, enabled)
		internal static Component Create(Type type)
		{
			if (type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return (Component)Activator.CreateInstance(type, true);
			var c = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			c.m_id = NextId();
			if (c is Behaviour b) b.m_enabled = true;
			return c;
		}

		public T GetComponent<T>() { foreach (var c in m_comps) if (c is T t) return t; return default; }
		public Component GetComponent(Type type) { foreach (var c in m_comps) if (type.IsInstanceOfType(c)) return c; return null; }
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			Collect(this, l, includeInactive);
			return l.ToArray();
		}
		static void Collect<T>(GameObject g, List<T> l, bool all)
		{
			if (!all && !g.activeInHierarchy) return;
			l.AddRange(g.m_comps.OfType<T>());
			foreach (var ch in g.m_transform.m_children) Collect(ch.m_go, l, all);
		}
		/// <summary>
		/// Inactive objects are searched too, while Unity's parameterless GetComponentInParent only
		/// returns components on active GameObjects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (var t = m_transform; t != null; t = t.m_parent)
			{
				var c = t.m_go.GetComponent<T>();
				if (c != null) return c;
			}
			return default;
		}

		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => !g.m_destroyed && !g.isAsset && g.activeInHierarchy && g.tag == tag).ToArray();
	}
}
