// Stand-in for UnityEngine.AndroidJavaObject/AndroidJavaClass: there is no Java VM; plain holders that keep the fields set on them and answer calls with empty holders or defaults.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly Dictionary<string, object> m_fields = new Dictionary<string, object>();
		public string className { get; }
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		static T Answer<T>(string name) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default;
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) => Answer<T>(methodName);
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(methodName);
		public T Get<T>(string fieldName) => m_fields.TryGetValue(fieldName, out var v) ? (T)v : Answer<T>(fieldName);
		public void Set<T>(string fieldName, T value) => m_fields[fieldName] = value;
		public T GetStatic<T>(string fieldName) => Get<T>(fieldName);
		public void SetStatic<T>(string fieldName, T value) => Set(fieldName, value);
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
