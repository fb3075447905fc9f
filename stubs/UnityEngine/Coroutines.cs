// Stand-in for UnityEngine's coroutines: Coroutine, the yield instructions and the scheduler that Engine.Frame runs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal static readonly List<Coroutine> s_all = new List<Coroutine>();
		internal MonoBehaviour m_owner;
		internal bool m_done;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		object m_wait;
		int m_frame;
		float m_until;
		bool m_eof;

		internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (!mb.m_go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!"); return null; }
			var c = new Coroutine { m_owner = mb };
			c.m_stack.Push(routine);
			s_all.Add(c);
			c.Step();
			return c;
		}

		internal static void Stop(Predicate<Coroutine> which) { foreach (var c in s_all) if (which(c)) c.m_done = true; }

		// Runs the routine up to its next yield (nested IEnumerators, CustomYieldInstructions included, run inside it).
		void Step()
		{
			while (!m_done)
			{
				var e = m_stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception x) { Debug.LogException(x); m_done = true; break; }
				if (m_done) break;
				if (!more)
				{
					m_stack.Pop();
					if (m_stack.Count == 0) m_done = true;
					continue;
				}
				var y = e.Current;
				if (y is IEnumerator inner) { m_stack.Push(inner); continue; }
				m_wait = y;
				m_eof = y is WaitForEndOfFrame;
				m_frame = Time.frameCount + (m_eof && !Engine.inEndOfFrame ? 0 : 1);
				if (y is WaitForSeconds w) m_until = Time.time + w.m_Seconds;
				break;
			}
		}

		bool Ready(bool eof)
		{
			if (m_eof != eof || Time.frameCount < m_frame) return false;
			switch (m_wait)
			{
				case WaitForSeconds _: return Time.time >= m_until;
				case Coroutine c: return c.m_done;
				case AsyncOperation a: return a.isDone;
				default: return true;
			}
		}

		internal static void Run(bool endOfFrame)
		{
			foreach (var c in s_all.ToArray())
			{
				if (c.m_done) continue;
				if (c.m_owner.m_destroyed || !c.m_owner.m_go.activeInHierarchy) c.m_done = true;
				else if (c.Ready(endOfFrame)) c.Step();
			}
			s_all.RemoveAll(c => c.m_done);
		}
	}
}
