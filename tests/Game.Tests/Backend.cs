using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Game.Tests
{
	/// <summary>The backend replacement, started in this process on a free loopback port; the game finds it through GAME_SERVER_URL.</summary>
	public class Backend : IDisposable
	{
		public readonly string Url;
		public readonly string data = Path.Combine(Path.GetTempPath(), "game-tests", "server-" + Guid.NewGuid().ToString("N"));
		readonly WebApplication app;

		public Backend()
		{
			app = GameServer.Backend.Start(data);
			Url = app.Urls.First();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", Url);
		}

		public void Dispose()
		{
			app.StopAsync().Wait();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
			Directory.Delete(data, true);
		}
	}

	[CollectionDefinition("backend")]
	public class BackendCollection : ICollectionFixture<Backend>
	{
	}
}
