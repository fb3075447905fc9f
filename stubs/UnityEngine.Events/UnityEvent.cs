// Stand-in for UnityEngine.Events: UnityAction delegates; UnityEvent calls its listeners in the order they were added, UnityEvent<T0> only keeps them.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase<TAction> where TAction : System.Delegate
	{
		protected readonly List<TAction> listeners = new List<TAction>();
		public void AddListener(TAction call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
	}

	public class UnityEvent : UnityEventBase<UnityAction>
	{
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
	}

	// Kept listeners only: nothing raises one here.
	public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>> { }
}
