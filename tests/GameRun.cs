// A run of the start in a load context of its own, so each test has the game's statics fresh.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Newtonsoft.Json.Linq;

namespace Tests
{
	/// <summary>
	/// Each run loads Player, Game and Stubs into a load context of its own; Dispose quits the
	/// session, which writes the prefs.
	/// </summary>
	public sealed class GameRun : IDisposable
	{
		private static readonly string bin = Path.GetDirectoryName(typeof(GameRun).Assembly.Location);

		private sealed class Context : AssemblyLoadContext
		{
			public Context() : base(true) { }
			protected override Assembly Load(AssemblyName _name)
			{
				string path = Path.Combine(bin, _name.Name + ".dll");
				// Returning null leaves the load to the default context, so Newtonsoft.Json is one
				// shared assembly and its types are the same on both sides; any assembly not in
				// bin also loads there.
				return _name.Name != "Newtonsoft.Json" && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
			}
		}

		public readonly string dir;
		public readonly StringWriter output = new StringWriter();
		private readonly Context context = new Context();
		private readonly Assembly player, game, stubs;
		private readonly object session;
		private bool quit;

		// A new run on the save folder _dir (a fresh one when null)
		public GameRun(string _dir = null)
		{
			dir = _dir ?? Path.Combine(Path.GetTempPath(), "catgame-" + Guid.NewGuid().ToString("N"));
			player = context.LoadFromAssemblyPath(Path.Combine(bin, "Player.dll"));
			game = context.LoadFromAssemblyPath(Path.Combine(bin, "Game.dll"));
			stubs = context.LoadFromAssemblyPath(Path.Combine(bin, "Stubs.dll"));
			// Set before the session is built, so output holds the log from its very start.
			stubs.GetType("UnityEngine.Engine").GetField("log").SetValue(null, output);
			session = Activator.CreateInstance(player.GetType("Player.Session"), dir, output);
		}

		// A run on the save folder _dir (a new one when null) whose saved prefs hold _ints and _strings ("key": value, ...)
		// and whose remote config holds _config, played through the consent to the main screen
		public static GameRun Main(string _ints = "", string _strings = "", string _config = "", string _dir = null)
		{
			AwayFromCycleEnd();
			_dir = _dir ?? Path.Combine(Path.GetTempPath(), "catgame-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_dir);
			// _ints and _strings go into the JSON as they are: comma-separated members with no
			// trailing comma; empty gives empty objects.
			File.WriteAllText(Path.Combine(_dir, "playerprefs.json"), "{\"ints\": {" + _ints + "}, \"strings\": {" + _strings + "}}");
			File.WriteAllText(Path.Combine(_dir, "remoteconfig.json"), "{" + _config + "}");
			GameRun run = new GameRun(_dir);
			run.Do("Belnoren.Legal.HitConsent", "wait 20");
			return run;
		}

		// The game's clock (Belnoren.Tools.NowSeconds): seconds since 1970 in local time
		public static long now { get { return (long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds; } }

		// A string pref that keeps the saved daily quests (with the int "firstQuestsReset": 1): they are this 12-hour cycle's
		public static string cycle { get { AwayFromCycleEnd(); return "\"dailyStartTime\": \"" + (now - now % 43200) + "\""; } }

		// Waits out the last 30 s of a daily cycle (12 h), so that no test straddles its end
		static void AwayFromCycleEnd()
		{
			while (now % 43200 > 43200 - 30) System.Threading.Thread.Sleep(1000);
		}

		// Input lines, as on the start's standard input
		public string Do(params string[] _lines)
		{
			// Only the output written by these lines is returned.
			int start = output.ToString().Length;
			foreach (string line in _lines) session.GetType().GetMethod("Do").Invoke(session, new object[] { line });
			return output.ToString().Substring(start);
		}

		public string Log { get { return output.ToString(); } }

		public Type Type(string _name)
		{
			return (Type)player.GetType("Player.Session").GetMethod("FindType").Invoke(null, new object[] { _name });
		}

		// A static member, or a member of the active object of that type: "UIController.uiState"
		public object Get(string _path)
		{
			// The last dot splits the type from the member, so a type name may hold dots:
			// "Belnoren.Publi.noads".
			int dot = _path.LastIndexOf('.');
			Type type = Type(_path.Substring(0, dot));
			string name = _path.Substring(dot + 1);
			const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy;
			MemberInfo member = type.GetMember(name, all).First();
			object target = null;
			// A member that is not a field is taken as a property; any other kind throws on the
			// cast.
			bool isStatic = member is FieldInfo f ? f.IsStatic : ((PropertyInfo)member).GetGetMethod(true).IsStatic;
			// An instance member is read from the active object of the type; with none, the target
			// is null.
			if (!isStatic) target = stubs.GetType("UnityEngine.Object").GetMethod("FindObjectOfType", new[] { typeof(Type) }).Invoke(null, new object[] { type });
			return member is FieldInfo field ? field.GetValue(target) : ((PropertyInfo)member).GetValue(target);
		}

		// Calls a static method, as only a test may (e.g. the billing stand-in's completion)
		public object CallStatic(string _path, params object[] _args)
		{
			int dot = _path.LastIndexOf('.');
			// Types the session can't find are looked up in Stubs, as UnityPurchasing is.
			Type type = Type(_path.Substring(0, dot)) ?? stubs.GetType(_path.Substring(0, dot));
			string name = _path.Substring(dot + 1);
			// Arguments match by their runtime type: a boxed int doesn't fit a long parameter, and
			// a null argument matches nothing.
			MethodInfo method = type.GetMethods().First(m => m.Name == name && m.GetParameters().Length >= _args.Length
				&& m.GetParameters().Select((p, i) => i >= _args.Length ? p.IsOptional : p.ParameterType.IsInstanceOfType(_args[i])).All(ok => ok));
			object[] values = method.GetParameters().Select((p, i) => i < _args.Length ? _args[i] : p.DefaultValue).ToArray();
			return method.Invoke(null, values);
		}

		// A member of an object of the game: field or property
		public static object Member(object _target, string _name)
		{
			const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			Type type = _target.GetType();
			// A field wins over a property; only instance members count, and a base type's private
			// fields aren't found.
			FieldInfo field = type.GetField(_name, all);
			return field != null ? field.GetValue(_target) : type.GetProperty(_name, all).GetValue(_target);
		}

		// The saved prefs (after a quit, or a save of the game)
		public JObject Prefs
		{
			get
			{
				string file = Path.Combine(dir, "playerprefs.json");
				return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
			}
		}

		public void Quit()
		{
			// Quit runs once, so Dispose after an explicit Quit does nothing.
			if (quit) return;
			quit = true;
			session.GetType().GetMethod("Quit").Invoke(session, null);
		}

		// A saved int pref, or _default when it was never saved
		public int SavedInt(string _key, int _default = 0)
		{
			return (int?)Prefs["ints"][_key] ?? _default;
		}

		public void Dispose()
		{
			Quit();
		}
	}
}
