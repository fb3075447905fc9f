// Stand-in for UnityEngine.MonoBehaviour: game scripts and their coroutines (the lifecycle itself runs in Engine).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_on, m_started, m_queued;

		public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine);

		public static void print(object message) => Debug.Log(message);
	}
}
