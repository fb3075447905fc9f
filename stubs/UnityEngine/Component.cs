// Stand-in for UnityEngine.Component and Behaviour: what is attached to a GameObject.

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_go;
		public GameObject gameObject => m_go;
		public Transform transform => m_go?.m_transform;
		public override string name { get => m_go?.name; set => m_go.name = value; }
		public string tag => m_go.tag;
		public bool CompareTag(string t) => m_go.CompareTag(t);
		public T GetComponent<T>() => m_go.GetComponent<T>();
		public T GetComponentInParent<T>() => m_go.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled
		{
			get => m_enabled;
			set { if (m_enabled == value) return; m_enabled = value; if (this is MonoBehaviour mb) Engine.Refresh(mb); }
		}
		public bool isActiveAndEnabled => m_enabled && m_go.activeInHierarchy;
	}
}
