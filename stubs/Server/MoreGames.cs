// The backend replacement's "more games": the list of MoreGames/games.json beside the server, and each game's icon MoreGames/<id>.png.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	/// <summary>
	/// The list is sent as the game reads it: {"data":[{"id":..,"eng_title":..,"is_released":"1"..}]};
	/// a game with no icon file answers 404 to getimage.
	/// </summary>
	public static class MoreGames
	{
		public static void MapEndpoints(WebApplication app, string data)
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "MoreGames");

			app.MapGet("/more_games/getmoregames", () => Results.Text(File.ReadAllText(Path.Combine(folder, "games.json")), "application/json"));

			app.MapPost("/more_games/getimage", async (HttpRequest request) =>
			{
				int id;
				if (!request.HasFormContentType || !int.TryParse((await request.ReadFormAsync())["game_id"], out id))
					return Backend.Text(400, "game_id is needed");
				string icon = Path.Combine(folder, id + ".png");
				return File.Exists(icon) ? Results.Bytes(File.ReadAllBytes(icon), "image/png") : Backend.Text(404, "no icon for game " + id);
			});
		}
	}
}
