// The backend replacement's event log: each game event is appended to events.log in the data folder.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	public static class Events
	{
		public static void MapEndpoints(WebApplication app, string data)
		{
			app.MapPost("/events", async (HttpRequest request) =>
			{
				string name = (await request.ReadFormAsync())["event"];
				if (string.IsNullOrWhiteSpace(name))
					return Backend.Text(400, "no event");
				lock (Backend.Gate)
					File.AppendAllText(Path.Combine(data, "events.log"), DateTime.UtcNow.ToString("o") + "\t" + name + "\n");
				return Results.Text("OK");
			});
		}
	}
}
