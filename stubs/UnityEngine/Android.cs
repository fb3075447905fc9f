// Stand-in for UnityEngine.AndroidJavaObject/AndroidJavaClass: there is no Java VM; calls and fields answer with empty holders or defaults,
// but for a device with no other app installed (no launch intent) and a stable android_id kept in <Engine.dataPath>/android_id.txt.
using System;
using System.IO;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		static T Answer<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default;
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) => methodName == "getLaunchIntentForPackage" ? default : Answer<T>();
		public T CallStatic<T>(string methodName, params object[] args) => args.Length > 1 && "android_id".Equals(args[1]) ? (T)(object)DeviceId() : Answer<T>();
		public T GetStatic<T>(string fieldName) => Answer<T>();
		public void Dispose() { }

		static string DeviceId()
		{
			string file = Path.Combine(Engine.dataPath, "android_id.txt");
			if (!File.Exists(file)) {
				Directory.CreateDirectory(Engine.dataPath);
				File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16));
			}
			return File.ReadAllText(file).Trim();
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
