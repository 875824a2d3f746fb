// Stand-in for the Unity player: starts the stand-in server, points the program's server setting at it, loads the first scene, runs frames until the program idles, then takes the player's acts from standard input.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using StandInServer;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class Program
	{
		static int lastActivity;

		public static int Main(string[] args)
		{
			int maxFrames = args.Length > 0 ? int.Parse(args[0]) : 20000;
			var server = new GameServer(null, Path.Combine(Application.persistentDataPath, "server-players.json"));
			string url = server.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
			Console.WriteLine("stand-in server at " + url);
			Console.WriteLine("save data in " + Application.persistentDataPath);

			EngineLoop.Log += line => { Console.WriteLine("[frame " + Time.frameCount + "] " + line); lastActivity = Time.frameCount; };
			server.OnServed += method => { Console.WriteLine("[server] served " + method); lastActivity = Time.frameCount; };
			Scenes.Install();
			Scenes.Load("init");
			RunUntilIdle(maxFrames);

			// The player's acts, one a line: "tap <path>", "drag <path> <x> <y>", "type <path> <text>", "show"; and "server stop", "server start".
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				Console.WriteLine("> " + line);
				string[] words = line.Split(new[] { ' ' }, 3);
				if (words[0] == "show") foreach (var s in Player.Show()) Console.WriteLine(s);
				else if (words[0] == "tap" && words.Length > 1) { if (!Player.Tap(line.Substring(4).Trim())) Console.WriteLine("nothing to tap there"); }
				else if (words[0] == "drag" && words.Length > 2 && line.Split(' ').Length > 3)
				{
					string[] d = line.Substring(5).Trim().Split(' ');
					if (!Player.Drag(string.Join(" ", d.Take(d.Length - 2)), float.Parse(d[d.Length - 2]), float.Parse(d[d.Length - 1]))) Console.WriteLine("nothing to drag there");
				}
				else if (words[0] == "type" && words.Length > 2) { if (!Player.Type(words[1], words[2])) Console.WriteLine("no input field there"); }
				// Not the player's act: the server goes out of reach and comes back.
				else if (line == "server stop") server.Stop();
				else if (line == "server start") server.Start();
				else Console.WriteLine("acts: tap <path> | drag <path> <x> <y> | type <path> <text> | show | server stop | server start");
				// What the act sounded at once (a button's click), as the player's speakers give it.
				foreach (var s in UnityEngine.Object.FindObjectsOfType<AudioSource>()) if (s.isPlaying && !s.loop && s.clip != null) Console.WriteLine("[sound] " + s.clip.name);
				lastActivity = Time.frameCount;
				RunUntilIdle(maxFrames);
			}

			Console.WriteLine("idle after " + Time.frameCount + " frames");
			Console.WriteLine("scenes loaded: " + string.Join(" → ", SceneManager.History.Prepend("init")));
			Console.WriteLine("requests served: " + string.Join(", ", server.Served));
			Console.WriteLine("exceptions: " + EngineLoop.Exceptions.Count);
			server.Stop();
			return 0;
		}

		/// <summary>Runs frames until nothing has been reported or served for 600 frames.</summary>
		static void RunUntilIdle(int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				EngineLoop.Frame();
				Thread.Sleep(1);
				if (Time.frameCount - lastActivity > 600) break;
			}
		}
	}
}
