// The scenes and prefabs of the game, built as the Unity editor would have saved them:
// the game's own components, wired to each other, with blank placeholders for art and widgets.
using UnityEngine;
using UnityEngine.UI;
using Belnoren;

namespace Player
{
	public static partial class Scenes
	{
		// A new GameObject with the component T
		public static T New<T>(string _name, Transform _parent = null) where T : Component
		{
			GameObject go = new GameObject(_name);
			if (_parent != null) go.transform.SetParent(_parent, false);
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		// A prefab (an asset out of the scene) with the component T
		public static T Prefab<T>(string _path) where T : Component
		{
			GameObject go = Engine.NewPrefab(_path.Substring(_path.LastIndexOf('/') + 1));
			T component = go.AddComponent<T>();
			Engine.RegisterPrefab(_path, go);
			return component;
		}

		public static Transform[] Transforms(string _name, int _count, Transform _parent)
		{
			Transform[] result = new Transform[_count];
			for (int i = 0; i < _count; i++) result[i] = New<Transform>(_name + i, _parent);
			return result;
		}

		public static AnimationCurve Linear()
		{
			return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		}

		public static void RegisterAssets()
		{
			consent = Prefab<Consent>("Legal/Consent");
			New<Text>("ConsentText", consent.transform).text = "Consent";
			gameAnalytics = Engine.NewPrefab("GameAnalytics");
			RegisterMainAssets();
		}

		private static Consent consent;
		private static GameObject gameAnalytics;

		// Scene "init": SceneCore, InitEntry with its curtain and its loading text
		public static void BuildInit()
		{
			Engine.BeginScene();
			SceneCore core = New<SceneCore>("SceneCore");
			core.gameAnalyticsPrefab = gameAnalytics;
			core.consentPrefab = consent.gameObject;

			Canvas canvas = New<Canvas>("LoadingCanvas");
			Curtain curtain = New<Curtain>("Curtain");
			curtain.allContainer = New<Transform>("All", curtain.transform);
			curtain.wLevels = Transforms("Level", 4, curtain.allContainer);
			curtain.waves = Transforms("Wave", 8, curtain.allContainer);
			curtain.logo = New<Transform>("Logo", curtain.allContainer);
			curtain.startCurve = Linear();
			curtain.endCurve = Linear();
			curtain.endCurveLogo = Linear();
			curtain.tex = New<Text>("CurtainText", canvas.transform);
			curtain.loadingCanvas = canvas;

			InitEntry entry = New<InitEntry>("InitEntry");
			entry.consent = consent.gameObject;
			entry.curtain = curtain;
			entry.tex = New<Text>("Loading", canvas.transform);
			Engine.EndScene();
		}
	}
}
