/*
 * Base for every test class here. The constructor walks up from the test binary to the folder
 * holding Game.csproj. It points the game's resource, streaming-asset and data paths at it through
 * environment variables, then starts the program. Dispose resets the engine and removes the data
 * folder.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Each test starts the game afresh, as the Example does, on a data folder of its own.</summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string dataPath;

		protected GameTest()
		{
			string root = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(root, "Game.csproj")))
				root = Path.GetDirectoryName(root);
			Environment.SetEnvironmentVariable("GAME_RESOURCES", Path.Combine(root, "Resources"));
			Environment.SetEnvironmentVariable("GAME_STREAMING_ASSETS", Path.Combine(root, "StreamingAssets"));
			dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
			Example.Program.Start();
		}

		protected static void Load(string scene)
		{
			Application.LoadLevel(scene);
			Engine.Run(2);
		}

		public virtual void Dispose()
		{
			Engine.Reset();
			try
			{
				Directory.Delete(dataPath, true);
			}
			catch (IOException)
			{
			}
		}
	}
}
