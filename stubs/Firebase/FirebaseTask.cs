// Stand-in for the Firebase SDK's asynchronous results: the call does its work at once; its continuation gets the finished System.Threading.Tasks.Task on the main thread at the next frame (Engine.onFrame), not on a worker thread; Engine.Reset drops pending ones.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
	public class FirebaseTask
	{
		readonly Task task;
		static int generation;

		static FirebaseTask() { Engine.onReset += () => generation++; }

		public FirebaseTask(Action _work)
		{
			try { _work(); task = Task.CompletedTask; }
			catch (Exception e) { Debug.LogWarning("Firebase: " + e.Message); task = Task.FromException(e); }
		}

		public void ContinueWith(Action<Task> _then) { NextFrame(() => _then(task)); }

		internal static void NextFrame(Action _action)
		{
			int born = generation;
			Action once = null;
			once = () => {
				Engine.onFrame -= once;
				if (born == generation) try { _action(); } catch (Exception e) { Debug.LogException(e); }
			};
			Engine.onFrame += once;
		}
	}

	public class FirebaseTask<T>
	{
		readonly Task<T> task;

		public FirebaseTask(Func<T> _work)
		{
			try { task = Task.FromResult(_work()); }
			catch (Exception e) { Debug.LogWarning("Firebase: " + e.Message); task = Task.FromException<T>(e); }
		}

		public void ContinueWith(Action<Task<T>> _then) { FirebaseTask.NextFrame(() => _then(task)); }
	}
}
