// The backend replacement's crash logs: each report posted to /crashlogs/ is kept with its fields as crashlogs/<n>.json in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	public static class CrashLogs
	{
		public static void MapEndpoints(WebApplication app, string data)
		{
			string folder = Path.Combine(data, "crashlogs");
			Directory.CreateDirectory(folder);

			// The fields the game sends: application, version, scene, type, clientDate, condition,
			// stacktrace, count, platform, device_model, device_name, device_type.
			app.MapPost("/crashlogs/", async (HttpRequest request) =>
			{
				if (!request.HasFormContentType)
					return Backend.Text(400, "a report is a form");
				Dictionary<string, string> report = (await request.ReadFormAsync()).ToDictionary(f => f.Key, f => f.Value.ToString());
				report["received"] = DateTime.UtcNow.ToString("o");
				lock (Backend.Gate)
				{
					int n = Directory.GetFiles(folder, "*.json").Length + 1;
					File.WriteAllText(Path.Combine(folder, n + ".json"), JsonSerializer.Serialize(report));
					return Results.Text("report " + n + " stored");
				}
			});
		}
	}
}
