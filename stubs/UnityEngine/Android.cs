// Stand-in for UnityEngine.AndroidJavaObject/AndroidJavaClass: there is no Java VM; calls and fields answer with empty holders or defaults.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		static T Answer<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default;
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) => Answer<T>();
		public T CallStatic<T>(string methodName, params object[] args) => Answer<T>();
		public T GetStatic<T>(string fieldName) => Answer<T>();
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
