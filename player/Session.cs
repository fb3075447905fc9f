// One run of the game: the engine, the scenes and the inputs that stand for taps.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Player
{
	public class Session
	{
		private readonly TextWriter output;

		public Session(string _dataPath, TextWriter _output)
		{
			output = _output;
			Engine.Reset();
			Engine.dataPath = Path.GetFullPath(_dataPath);
			Directory.CreateDirectory(Engine.dataPath);
			Scenes.RegisterAssets();
			Engine.RegisterScene("main", Scenes.BuildMain);
			Scenes.BuildInit();
			Engine.Frame();
		}

		// One input line: "wait S", "screen", "pause", "resume", or "Type.Method [args]" ("Type[i].Method" for the i-th object, "Type[name].Method" for the one so named)
		public void Do(string _line)
		{
			string line = _line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) return;
			string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (parts[0] == "wait") Engine.Run(parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 1f);
			else if (parts[0] == "screen") output.Write(Screen());
			else if (parts[0] == "pause" || parts[0] == "resume") // the player leaves the game, or comes back to it
			{
				Engine.Broadcast("OnApplicationPause", parts[0] == "pause");
				Engine.Broadcast("OnApplicationFocus", parts[0] == "resume");
				Engine.Frame();
			}
			else
			{
				Tap(parts[0], parts.Skip(1).ToArray());
				Engine.Frame();
			}
			output.Flush();
		}

		// Every active Text in the scene: the stand-in for the screen
		public static string Screen()
		{
			string result = "--- screen ---\n";
			foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
			{
				if (!string.IsNullOrEmpty(text.text)) result += text.gameObject.name + ": " + text.text.Replace("\n", " ") + "\n";
			}
			foreach (string text in GUI.drawn) result += "GUI: " + text.Replace("\n", " ") + "\n";
			return result + "--------------\n";
		}

		// Calls a public method on the active object of that type, or a static one as it is
		public void Tap(string _target, string[] _args)
		{
			int dot = _target.LastIndexOf('.');
			if (dot <= 0) { Console.Error.WriteLine("unknown input: " + _target); return; }
			string typeName = _target.Substring(0, dot);
			string pick = null;
			int open = typeName.IndexOf('['); // "Type[i].Method": the i-th active object of that type; "Type[name].Method": the one whose object is so named
			if (open > 0) { pick = typeName.Substring(open + 1).TrimEnd(']'); typeName = typeName.Substring(0, open); }
			Type type = FindType(typeName);
			string name = _target.Substring(dot + 1);
			if (type == null) { Console.Error.WriteLine("unknown type: " + typeName); return; }
			MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
				.FirstOrDefault(m => m.Name == name && m.GetParameters().Count(p => !p.IsOptional) <= _args.Length && m.GetParameters().Length >= _args.Length);
			if (method == null) { Console.Error.WriteLine("unknown method: " + _target); return; }
			object target = null;
			if (!method.IsStatic)
			{
				UnityEngine.Object[] all = UnityEngine.Object.FindObjectsOfType(type);
				target = pick == null ? all.FirstOrDefault() : int.TryParse(pick, out int index) ? all.ElementAtOrDefault(index) : all.FirstOrDefault(o => o.name == pick);
				if (target == null) { Console.Error.WriteLine("no active " + type.Name + " for " + _target); return; }
			}
			ParameterInfo[] pars = method.GetParameters();
			object[] values = new object[pars.Length];
			try { for (int i = 0; i < pars.Length; i++) values[i] = i < _args.Length ? Parse(_args[i], pars[i].ParameterType) : pars[i].DefaultValue; }
			catch (Exception e) { Console.Error.WriteLine("bad argument for " + _target + ": " + e.Message); return; }
			try { method.Invoke(target, values); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		public static Type FindType(string _name)
		{
			foreach (Assembly assembly in new[] { typeof(Director).Assembly, typeof(Engine).Assembly })
			{
				Type type = assembly.GetType(_name) ?? assembly.GetTypes().FirstOrDefault(t => t.Name == _name || t.FullName.Replace('+', '.') == _name);
				if (type != null) return type;
			}
			return null;
		}

		private static object Parse(string _value, Type _type)
		{
			if (_value == "\"\"") _value = ""; // "" stands for an empty argument
			if (_type == typeof(string)) return _value;
			if (_type.IsEnum) return Enum.Parse(_type, _value, true);
			if (_type == typeof(PointerEventData) || _type == typeof(Vector3)) // a pointer for the drag and tap handlers: "x,y" or "x,y,dx,dy" in screen pixels; the mouse is there too
			{
				float[] v = _value.Split(',').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
				if (_type == typeof(Vector3)) return new Vector3(v[0], v[1], 0f); // a screen point "x,y", e.g. for UnityEngine.Input.set_mousePosition
				Input.mousePosition = new Vector3(v[0], v[1], 0f);
				return new PointerEventData(EventSystem.current) { position = new Vector2(v[0], v[1]), delta = v.Length > 3 ? new Vector2(v[2], v[3]) : Vector2.zero };
			}
			return Convert.ChangeType(_value, _type, CultureInfo.InvariantCulture);
		}

		public void Quit()
		{
			Engine.Quit();
		}
	}
}
