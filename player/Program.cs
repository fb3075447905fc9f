// The start: plays the Unity player's part. Builds the scene "init", registers "main",
// runs frames at a fixed step and takes taps from standard input (see README).
using System;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] _args)
		{
			Session session = new Session(_args.Length > 0 ? _args[0] : "./save", Console.Out);
			string line;
			while (!UnityEngine.Engine.quitRequested && (line = Console.ReadLine()) != null) session.Do(line); // Application.Quit ends the run
			session.Quit();
			return 0;
		}
	}
}
