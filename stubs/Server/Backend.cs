// The backend replacement's host: settings, the data folder, and every endpoint class of this assembly.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace GameServer
{
	/// <summary>
	/// Builds the server. Each endpoint class (Accounts, Profiles, Events...) has
	/// <c>public static void MapEndpoints(WebApplication app, string data)</c>, found here by name,
	/// so a new file adds its paths without touching this one. Settings: DataFolder (default
	/// server-data in the working folder) and GameVersion (the /version reply, default 1.0).
	/// </summary>
	public static class Backend
	{
		/// <summary>Every read and write of the data folder holds this lock.</summary>
		public static readonly object Gate = new object();

		public static WebApplication Build(string[] args)
		{
			WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			WebApplication app = builder.Build();
			string data = Path.GetFullPath(app.Configuration["DataFolder"] ?? "server-data");
			Directory.CreateDirectory(data);
			string version = app.Configuration["GameVersion"] ?? "1.0";
			app.MapGet("/version", () => version);
			foreach (Type t in typeof(Backend).Assembly.GetTypes().OrderBy(t => t.Name))
			{
				MethodInfo map = t.GetMethod("MapEndpoints", BindingFlags.Public | BindingFlags.Static, new[] { typeof(WebApplication), typeof(string) });
				if (map != null)
					map.Invoke(null, new object[] { app, data });
			}
			return app;
		}

		/// <summary>Starts a server on a free loopback port over the data folder; its address is app.Urls.First().</summary>
		public static WebApplication Start(string dataFolder)
		{
			WebApplication app = Build(new[] { "--urls", "http://127.0.0.1:0", "--DataFolder", dataFolder });
			app.StartAsync().Wait();
			return app;
		}

		/// <summary>A text reply with a status code, read by the game as the error text.</summary>
		public static IResult Text(int status, string text)
		{
			return Results.Text(text, "text/plain", null, status);
		}
	}
}
