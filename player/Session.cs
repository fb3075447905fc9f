// One run of the game: the engine, the scenes and the inputs that stand for taps.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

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

		// One input line: "wait S", "screen", or "Type.Method [args]"
		public void Do(string _line)
		{
			string line = _line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) return;
			string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (parts[0] == "wait") Engine.Run(parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 1f);
			else if (parts[0] == "screen") output.Write(Screen());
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
			return result + "--------------\n";
		}

		// Calls a public method on the active object of that type, or a static one as it is
		public void Tap(string _target, string[] _args)
		{
			int dot = _target.LastIndexOf('.');
			if (dot <= 0) { Console.Error.WriteLine("unknown input: " + _target); return; }
			Type type = FindType(_target.Substring(0, dot));
			string name = _target.Substring(dot + 1);
			if (type == null) { Console.Error.WriteLine("unknown type: " + _target.Substring(0, dot)); return; }
			MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
				.FirstOrDefault(m => m.Name == name && m.GetParameters().Count(p => !p.IsOptional) <= _args.Length && m.GetParameters().Length >= _args.Length);
			if (method == null) { Console.Error.WriteLine("unknown method: " + _target); return; }
			object target = null;
			if (!method.IsStatic)
			{
				target = UnityEngine.Object.FindObjectOfType(type);
				if (target == null) { Console.Error.WriteLine("no active " + type.Name + " for " + _target); return; }
			}
			ParameterInfo[] pars = method.GetParameters();
			object[] values = new object[pars.Length];
			for (int i = 0; i < pars.Length; i++) values[i] = i < _args.Length ? Parse(_args[i], pars[i].ParameterType) : pars[i].DefaultValue;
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
			if (_type == typeof(string)) return _value;
			if (_type.IsEnum) return Enum.Parse(_type, _value, true);
			return Convert.ChangeType(_value, _type, CultureInfo.InvariantCulture);
		}

		public void Quit()
		{
			Engine.Quit();
		}
	}
}
