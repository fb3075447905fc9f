// Stand-in for UnityEngine.Camera: an orthographic camera looking down +z (no rotation) that maps screen and viewport points to the world; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> cameras = new List<Camera>();

		public float orthographicSize = 5f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		public Camera() { cameras.Add(this); }

		// The first active and enabled camera in the scene tagged "MainCamera".
		public static Camera main
		{
			get
			{
				cameras.RemoveAll(c => c == null);
				foreach (Camera c in cameras) if (!c.gameObject.isAsset && c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float aspect = rect.width * Screen.width / (rect.height * Screen.height);
			Vector3 p = transform.position;
			return new Vector3(p.x + (position.x - 0.5f) * 2f * orthographicSize * aspect, p.y + (position.y - 0.5f) * 2f * orthographicSize, p.z + position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3((position.x - rect.x * Screen.width) / (rect.width * Screen.width),
				(position.y - rect.y * Screen.height) / (rect.height * Screen.height), position.z));
		}
	}
}
