// Stand-in for Firebase Realtime Database: one JSON tree in <Engine.dataPath>/database.json stands for the server; references read it, update it and push keys into it.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase.Database
{
	public class FirebaseDatabase
	{
		public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

		public DatabaseReference RootReference { get { return new DatabaseReference(new string[0]); } }

		public DatabaseReference GetReference(string _path) { return RootReference.Child(_path); }

		static string file { get { return Path.Combine(Engine.dataPath, "database.json"); } }

		internal static JObject Load()
		{
			if (!File.Exists(file)) return new JObject();
			var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
			return JsonConvert.DeserializeObject<JObject>(File.ReadAllText(file), settings) ?? new JObject();
		}

		internal static void Save(JObject _root)
		{
			Directory.CreateDirectory(Engine.dataPath);
			File.WriteAllText(file, _root.ToString());
		}

		internal static string[] Split(string _path)
		{
			string[] parts = _path.Split('/', StringSplitOptions.RemoveEmptyEntries);
			foreach (string part in parts)
				if (part.IndexOfAny(new[] { '.', '#', '$', '[', ']' }) >= 0) throw new ArgumentException("Invalid Firebase Database path: " + _path);
			return parts;
		}

		internal static JToken Find(JToken _node, string[] _path)
		{
			foreach (string key in _path) _node = (_node as JObject)?[key];
			return _node == null || _node.Type == JTokenType.Null ? null : _node;
		}
	}

	public class DatabaseReference
	{
		const string pushChars = "-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz";
		static readonly System.Random random = new System.Random();

		readonly string[] path;

		internal DatabaseReference(string[] _path) { path = _path; }

		public string Key { get { return path.Length == 0 ? null : path[path.Length - 1]; } }

		public DatabaseReference Child(string _path) { return new DatabaseReference(Join(FirebaseDatabase.Split(_path))); }

		// A new child with a unique key, ordered by time as Firebase push keys are (8 chars of milliseconds, 12 random).
		public DatabaseReference Push()
		{
			char[] key = new char[20];
			long time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			for (int i = 7; i >= 0; i--, time /= 64) key[i] = pushChars[(int)(time % 64)];
			// Unlike Firebase, which increments the previous random part when two keys share a
			// millisecond so that they sort in push order, this stub draws fresh random
			// characters, so such keys sort at random.
			for (int i = 8; i < 20; i++) key[i] = pushChars[random.Next(64)];
			return Child(new string(key));
		}

		public FirebaseTask<DataSnapshot> GetValueAsync()
		{
			return new FirebaseTask<DataSnapshot>(() => new DataSnapshot(Key, FirebaseDatabase.Find(FirebaseDatabase.Load(), path)));
		}

		// Each key is a path under this reference; a null value deletes, and parents left empty go too.
		public FirebaseTask UpdateChildrenAsync(IDictionary<string, object> _update)
		{
			return new FirebaseTask(() => {
				JObject root = FirebaseDatabase.Load();
				foreach (KeyValuePair<string, object> pair in _update)
					Set(root, Join(FirebaseDatabase.Split(pair.Key)), pair.Value == null ? null : JToken.FromObject(pair.Value));
				FirebaseDatabase.Save(root);
			});
		}

		string[] Join(string[] _sub)
		{
			string[] full = new string[path.Length + _sub.Length];
			path.CopyTo(full, 0);
			_sub.CopyTo(full, path.Length);
			return full;
		}

		static void Set(JObject _root, string[] _path, JToken _value)
		{
			if (_path.Length == 0) throw new ArgumentException("Cannot update the root itself");
			List<JObject> chain = new List<JObject> { _root };
			for (int i = 0; i < _path.Length - 1; i++) {
				JObject next = chain[i][_path[i]] as JObject;
				if (next == null) {
					if (_value == null) return;
					chain[i][_path[i]] = next = new JObject();
				}
				chain.Add(next);
			}
			string last = _path[_path.Length - 1];
			if (_value == null || (_value is JObject o && !o.HasValues)) chain[chain.Count - 1].Remove(last);
			else chain[chain.Count - 1][last] = _value;
			for (int i = chain.Count - 1; i > 0 && !chain[i].HasValues; i--) chain[i - 1].Remove(_path[i - 1]);
		}
	}

	public class DataSnapshot
	{
		readonly JToken node;

		internal DataSnapshot(string _key, JToken _node) { Key = _key; node = _node; }

		public string Key { get; }

		// As Firebase gives them: objects as Dictionary<string, object>, whole numbers as long, others as double, bool, string; null when absent.
		public object Value { get { return Plain(node); } }

		public IEnumerable<DataSnapshot> Children
		{
			get {
				if (node is JObject o)
					foreach (JProperty p in o.Properties()) yield return new DataSnapshot(p.Name, p.Value);
			}
		}

		public bool HasChild(string _path) { return FirebaseDatabase.Find(node, FirebaseDatabase.Split(_path)) != null; }

		static object Plain(JToken _node)
		{
			switch (_node) {
				case JObject o:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JProperty p in o.Properties()) dict[p.Name] = Plain(p.Value);
					return dict;
				case JArray a:
					List<object> list = new List<object>();
					foreach (JToken t in a) list.Add(Plain(t));
					return list;
				case JValue v:
					if (v.Type == JTokenType.Integer) return Convert.ToInt64(v.Value);
					if (v.Type == JTokenType.Float) return Convert.ToDouble(v.Value);
					return v.Value;
				default:
					return null;
			}
		}
	}
}
