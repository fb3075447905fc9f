using UnityEngine;

namespace Belnoren
{
	// The hidden debug menu: ten taps on the options' debug text open it.
	// It lists the scheduled local notifications, one row each.
	public class DebugMenu : MonoBehaviour
	{
		const int ticksToOpen = 10;
		static int ticks = 0;
		static DebugMenu instance;

		public static void TickOpen()
		{
			ticks++;
			if (ticks < ticksToOpen || instance != null) return;
			ticks = 0;
			GameObject menu = new GameObject("DebugMenu");
			DontDestroyOnLoad(menu);
			instance = menu.AddComponent<DebugMenu>();
		}

		void OnGUI()
		{
			float x = 0f, y = 0f, height = Screen.height / 16f;
			if (DebugSection.Button(ref x, ref y, Screen.width, height, "Close")) Destroy(gameObject);
			if (NotificationsManager.notifs == null) return;
			foreach (NotificationInstance notif in NotificationsManager.notifs)
			{
				notif.GUIDebug(ref x, ref y, Screen.width, height);
			}
		}
	}
}
