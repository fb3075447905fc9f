// Stand-in for UnityEngine.AsyncOperation and ResourceRequest: work that Engine.Frame completes over the next frames.
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		Action<AsyncOperation> m_completed;
		public bool isDone { get; private set; }
		public float progress { get; internal set; }
		public event Action<AsyncOperation> completed
		{
			add { if (isDone) value(this); else m_completed += value; }
			remove { m_completed -= value; }
		}

		internal AsyncOperation() { Engine.ops.Add(this); }
		// One frame's work; true when done.
		internal virtual bool Tick() => true;
		internal void Finish()
		{
			isDone = true;
			progress = 1;
			var c = m_completed;
			m_completed = null;
			try { c?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		readonly string m_path;
		readonly Type m_type;
		public Object asset { get; private set; }
		internal ResourceRequest(string path, Type type) { m_path = path; m_type = type; }
		/// <summary>
		/// The asset loads all at once in a single tick, where Unity loads it in the background.
		/// </summary>
		internal override bool Tick() { asset = Resources.Load(m_path, m_type); return true; }
	}
}
