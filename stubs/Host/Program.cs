// Stand-in for the Unity player: starts the stand-in server, points the program's server setting at it, loads the first scene and runs frames until the program idles.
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
		public static int Main(string[] args)
		{
			int maxFrames = args.Length > 0 ? int.Parse(args[0]) : 20000;
			var server = new GameServer();
			string url = server.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
			Console.WriteLine("stand-in server at " + url);
			Console.WriteLine("save data in " + Application.persistentDataPath);

			int lastActivity = 0;
			EngineLoop.Log += line => { Console.WriteLine("[frame " + Time.frameCount + "] " + line); lastActivity = Time.frameCount; };
			server.OnServed += method => { Console.WriteLine("[server] served " + method); lastActivity = Time.frameCount; };
			Scenes.Install();
			Scenes.Load("init");

			for (int i = 0; i < maxFrames; i++)
			{
				EngineLoop.Frame();
				Thread.Sleep(1);
				if (Time.frameCount - lastActivity > 600) break;
			}

			Console.WriteLine("idle after " + Time.frameCount + " frames");
			Console.WriteLine("scenes loaded: " + string.Join(" → ", SceneManager.History.Prepend("init")));
			Console.WriteLine("requests served: " + string.Join(", ", server.Served));
			Console.WriteLine("exceptions: " + EngineLoop.Exceptions.Count);
			server.Stop();
			return 0;
		}
	}
}
