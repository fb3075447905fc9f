// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy and a plain parent-chain placement (translate, rotate, scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_pos, m_scale = Vector3.one;
		internal Quaternion m_rot = Quaternion.identity;
		internal Transform() { }

		public Transform parent { get => m_parent; set => SetParent(value); }
		public Transform root { get { var t = this; while (!(t.m_parent is null)) t = t.m_parent; return t; } }
		public int childCount => m_children.Count;
		public Transform GetChild(int i) => m_children[i];
		public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
		public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_parent)) return;
			if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent: " + name + " can't be a child of its own descendant"); return; }
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			m_parent?.m_children.Remove(this);
			m_parent = p;
			p?.m_children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				var ps = p != null ? p.lossyScale : Vector3.one;
				m_scale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			Engine.Refresh(m_go);
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public Transform Find(string path)
		{
			var t = this;
			foreach (var part in path.Split('/'))
			{
				t = t.m_children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Vector3 localPosition { get => m_pos; set => m_pos = value; }
		public Quaternion localRotation { get => m_rot; set => m_rot = value; }
		public Vector3 localScale { get => m_scale; set => m_scale = value; }
		public Vector3 localEulerAngles { get => m_rot.eulerAngles; set => m_rot = Quaternion.Euler(value); }
		public Vector3 position { get => m_parent is null ? m_pos : m_parent.TransformPoint(m_pos); set => m_pos = m_parent is null ? value : m_parent.InverseTransformPoint(value); }
		public Quaternion rotation { get => m_parent is null ? m_rot : m_parent.rotation * m_rot; set => m_rot = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		public Vector3 lossyScale => m_parent is null ? m_scale : Vector3.Scale(m_parent.lossyScale, m_scale);
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
		/// <summary>
		/// The world matrix is built from position, rotation and lossyScale as one TRS, as
		/// TransformPoint below is; this matches Unity's product of local matrices only while no
		/// rotated child sits under a non-uniformly scaled parent, where Unity keeps the resulting
		/// skew and this stub drops it.
		/// </summary>
		public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public void Translate(Vector3 v) => position += TransformDirection(v);
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		/// <summary>
		/// Here anchoredPosition is localPosition's x and y whatever the anchors are; Unity
		/// measures it from the anchor reference point, so the two agree only while the anchors sit
		/// at the parent's pivot.
		/// </summary>
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
		public Rect rect
		{
			get
			{
				var p = m_parent as RectTransform;
				Vector2 ps = p != null ? p.rect.size : new Vector2(Screen.width, Screen.height);
				var size = new Vector2(ps.x * (anchorMax.x - anchorMin.x), ps.y * (anchorMax.y - anchorMin.y)) + sizeDelta;
				return new Rect(-size.x / 2, -size.y / 2, size.x, size.y); // pivot in the middle
			}
		}

		// Unity UI objects carry a RectTransform in place of the Transform.
		internal static RectTransform Upgrade(GameObject g)
		{
			var old = g.m_transform;
			var r = new RectTransform { m_go = g, m_parent = old.m_parent, m_pos = old.m_pos, m_rot = old.m_rot, m_scale = old.m_scale };
			r.m_children.AddRange(old.m_children);
			foreach (var c in r.m_children) c.m_parent = r;
			if (!(old.m_parent is null)) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = r;
			g.m_transform = r;
			g.m_comps[0] = r;
			old.m_destroyed = true;
			return r;
		}
	}
}
