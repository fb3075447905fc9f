// Stand-in for UnityEngine.Resources: registered prefabs, TextAssets and JSON data assets from the Resources folder (Engine.resourcesPath); one path, one object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		static Dictionary<string, List<string>> s_files;
		static string s_filesRoot;

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type)
		{
			if (Engine.prefabs.TryGetValue(path, out var p)) return Fit(p, type);
			// Asking for Object or any type other than TextAsset finds the JSON-described asset
			// before the file itself, so such a .json file comes back as that asset; Unity would
			// give a TextAsset for any .json file under Resources and loads other assets from
			// files built by its editor.
			if (type != typeof(TextAsset)) { var a = Asset(path); if (!(a is null)) return Fit(a, type); }
			return type.IsAssignableFrom(typeof(TextAsset)) ? Text(path) : null;
		}
		public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest(path, type);

		static Object Fit(Object o, Type type)
		{
			if (type.IsInstanceOfType(o)) return o;
			return o is GameObject g && typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : null;
		}

		// Resources/<path>.json holding {"type": "ClassName", "name": ..., fields...}.
		static Object Asset(string path)
		{
			if (s_cache.TryGetValue("a:" + path, out var o)) return o;
			var f = FindFile(path, ".json");
			if (f == null) return null;
			JObject j;
			try { j = JObject.Parse(File.ReadAllText(f)); }
			catch (Exception e) { Debug.LogException(new Exception("Resources: " + f, e)); return null; }
			var tn = (string)j["type"];
			if (tn == null) return null;
			var t = FindType(tn);
			if (t == null || !typeof(Object).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject))
			{
				Debug.LogError("Resources: " + f + ": unknown asset type " + tn);
				return null;
			}
			o = (Object)Activator.CreateInstance(t, true);
			o.name = (string)j["name"] ?? Path.GetFileNameWithoutExtension(f);
			s_cache["a:" + path] = o;
			try { JsonSerializer.Create(UnityJson.Settings).Populate(j.CreateReader(), o); }
			catch (Exception e) { Debug.LogException(new Exception("Resources: " + f, e)); }
			(o as ScriptableObject)?.Wake();
			return o;
		}

		static Object Text(string path)
		{
			if (s_cache.TryGetValue("t:" + path, out var o)) return o;
			var f = FindFile(path, null);
			if (f == null) return null;
			return s_cache["t:" + path] = new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) };
		}

		// An asset field's path: the asset, else a blank placeholder of the field's type (none for GameObjects and components).
		internal static Object LoadRef(string path, Type type)
		{
			if (string.IsNullOrEmpty(path)) return null;
			var o = Load(path, type);
			if (!(o is null) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return o;
			if (s_cache.TryGetValue("p:" + path, out o)) return type.IsInstanceOfType(o) ? o : null;
			try { o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true); }
			catch (Exception e) { Debug.LogError("Resources: no placeholder " + type.Name + " for " + path + ": " + e.Message); return null; }
			o.name = Path.GetFileName(path);
			return s_cache["p:" + path] = o;
		}

		static string FindFile(string path, string ext)
		{
			var root = Engine.resourcesPath;
			if (s_files == null || s_filesRoot != root)
			{
				s_files = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
				s_filesRoot = root;
				if (Directory.Exists(root))
					foreach (var f in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
					{
						var rel = Path.GetRelativePath(root, f).Replace('\\', '/');
						rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
						if (!s_files.TryGetValue(rel, out var l)) s_files[rel] = l = new List<string>();
						l.Add(f);
					}
			}
			if (!s_files.TryGetValue(path.Replace('\\', '/'), out var files)) return null;
			if (ext != null) return files.FirstOrDefault(f => f.EndsWith(ext, StringComparison.OrdinalIgnoreCase));
			return files.FirstOrDefault(f => f.EndsWith(".txt")) ?? files.FirstOrDefault(f => f.EndsWith(".json")) ?? files.FirstOrDefault(f => !f.EndsWith(".meta"));
		}

		internal static Type FindType(string name)
		{
			if (s_types.TryGetValue(name, out var t)) return t;
			// the assemblies loaded beside this one (a test may run several games, each in a load context of its own)
			foreach (var a in System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Resources).Assembly).Assemblies)
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
				t = types.FirstOrDefault(x => x.FullName == name) ?? types.FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
				if (t != null) break;
			}
			if (t != null) s_types[name] = t;
			return t;
		}

		internal static void Reset() { s_cache.Clear(); s_files = null; }
	}
}
