// Stand-in for UnityEngine.SceneManagement: loading runs the scene that the start registered (Engine.RegisterScene).
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (!Engine.scenes.ContainsKey(sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not registered"); return null; }
			return new Load(sceneName, mode);
		}

		class Load : AsyncOperation
		{
			readonly string m_name;
			readonly LoadSceneMode m_mode;
			int m_frames;
			internal Load(string name, LoadSceneMode mode) { m_name = name; m_mode = mode; }
			internal override bool Tick()
			{
				// The load always finishes on the third Tick, with progress 0.3, 0.6 and then 0.9;
				// Unity's timing follows the real loading work.
				progress = Math.Min(0.9f, ++m_frames * 0.3f);
				if (m_frames < 3) return false;
				Build(m_name, m_mode);
				return true;
			}
		}

		static void Build(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (var g in Engine.objects.ToArray())
					if (g.m_transform.m_parent is null && !g.m_asset && !g.m_keep) Engine.DestroyNow(g);
				Time.LevelLoaded();
			}
			Engine.BeginScene();
			try { Engine.scenes[name](); }
			catch (Exception e) { Debug.LogException(e); }
			finally { Engine.EndScene(); }
		}
	}
}
