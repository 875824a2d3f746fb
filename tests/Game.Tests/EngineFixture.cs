using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The engine stand-in is one player per process: tests that drive it run one at a time, each on a fresh player.
	[CollectionDefinition("engine", DisableParallelization = true)]
	public class EngineCollection { }

	[Collection("engine")]
	public abstract class EngineTest : IDisposable
	{
		protected readonly string DataDir;

		protected EngineTest()
		{
			EngineLoop.Reset();
			DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataDir);
			Application.persistentDataPath = DataDir;
		}

		public virtual void Dispose()
		{
			EngineLoop.Reset();
			try { Directory.Delete(DataDir, true); } catch (IOException) { }
		}

		protected static T MakeComponent<T>(string name) where T : Component
		{
			return new GameObject(name).AddComponent<T>();
		}
	}
}
