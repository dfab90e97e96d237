// The backend replacement's shouts: each host's call to play (POST /shout) is kept in shouts.log and listed back (GET /shout).
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	public static class Shouts
	{
		public static void MapEndpoints(WebApplication app, string data)
		{
			string log = Path.Combine(data, "shouts.log");
			app.MapPost("/shout", async (HttpRequest request) =>
			{
				IFormCollection form = await request.ReadFormAsync();
				string name = form["name"], level = form["level"];
				if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(level))
					return Backend.Text(400, "no name or level");
				lock (Backend.Gate)
					File.AppendAllText(log, DateTime.UtcNow.ToString("o") + "\t" + OneLine(name) + "\t" + OneLine(level) + "\n");
				return Results.Text("OK");
			});
			app.MapGet("/shout", () =>
			{
				lock (Backend.Gate)
					return Results.Text(File.Exists(log) ? File.ReadAllText(log) : string.Empty);
			});
		}

		static string OneLine(string text)
		{
			return text.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
		}
	}
}
