// Stand-in for UnityEngine.MonoBehaviour: game scripts, their coroutines and Invoke calls (the lifecycle itself runs in Engine).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_on, m_started, m_queued;

		public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine);
		public void StopCoroutine(Coroutine routine) => Coroutine.Stop(c => c == routine);
		public void StopCoroutine(IEnumerator routine) => Coroutine.Stop(c => c.m_root == routine);
		public void StopAllCoroutines() => Coroutine.Stop(c => c.m_owner == this);

		public void Invoke(string methodName, float time) => Engine.Invokes.Add(new Engine.Inv { mb = this, method = methodName, at = Time.time + time, rate = -1 });
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Invokes.Add(new Engine.Inv { mb = this, method = methodName, at = Time.time + time, rate = repeatRate });
		public void CancelInvoke() => Engine.Invokes.RemoveAll(i => ReferenceEquals(i.mb, this));
		public void CancelInvoke(string methodName) => Engine.Invokes.RemoveAll(i => ReferenceEquals(i.mb, this) && i.method == methodName);
		public bool IsInvoking() => Engine.Invokes.Exists(i => ReferenceEquals(i.mb, this));
		public bool IsInvoking(string methodName) => Engine.Invokes.Exists(i => ReferenceEquals(i.mb, this) && i.method == methodName);

		public static void print(object message) => Debug.Log(message);
	}
}
