// The backend replacement's profiles: log a profile in and out, and keep each profile's sqlite file.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	/// <summary>
	/// Each profile is profiles/&lt;uuid&gt;.sqlite in the data folder, with &lt;uuid&gt;.json holding the name,
	/// score and md5 (32 lowercase hex digits, as the game computes it) of the last upload.
	/// </summary>
	public static class Profiles
	{
		public class Info
		{
			public string Name { get; set; }
			public float Score { get; set; }
			public string Md5 { get; set; }
		}

		public static void MapEndpoints(WebApplication app, string data)
		{
			string folder = Path.Combine(data, "profiles");
			Directory.CreateDirectory(folder);

			// Replies "login,uuid": the account's profile, which is this one when the account has none yet.
			app.MapPost("/profiles/{uuid}/register", async (string uuid, HttpRequest request) =>
			{
				IFormCollection form = await request.ReadFormAsync();
				if (!Guid.TryParse(uuid, out _))
					return Backend.Text(400, "not a profile id: " + uuid);
				lock (Backend.Gate)
				{
					IResult refused;
					Accounts.Account account = Accounts.LogIn(data, form["login"], form["password"], out refused);
					if (account == null)
						return refused;
					if (string.IsNullOrEmpty(account.Uuid))
					{
						System.Collections.Generic.List<Accounts.Account> accounts = Accounts.Load(data);
						account = accounts.First(a => a.Name == account.Name);
						account.Uuid = uuid;
						Accounts.Store(data, accounts);
					}
					return Results.Text(account.Name + "," + account.Uuid);
				}
			});

			app.MapGet("/profiles/{uuid}/unregister", (string uuid) =>
			{
				lock (Backend.Gate)
				{
					bool known = Accounts.Load(data).Any(a => a.Uuid == uuid) || File.Exists(Path.Combine(folder, uuid + ".json"));
					return known ? Results.Text("OK") : Backend.Text(404, "unknown profile " + uuid);
				}
			});

			// An unknown profile still answers 200, with succeed false: the game then creates it.
			app.MapGet("/profiles/{uuid}/view", (string uuid) =>
			{
				Info info = Read(folder, uuid);
				return Results.Text(JsonSerializer.Serialize(new { succeed = info != null, md5 = info == null ? string.Empty : info.Md5 }), "application/json");
			});

			app.MapGet("/profiles/{uuid}/download", (string uuid) =>
			{
				lock (Backend.Gate)
				{
					if (Read(folder, uuid) == null)
						return Backend.Text(404, "unknown profile " + uuid);
					return Results.Bytes(File.ReadAllBytes(Path.Combine(folder, uuid + ".sqlite")), "application/octet-stream");
				}
			});

			app.MapPost("/profiles/{uuid}/update", async (string uuid, HttpRequest request) =>
			{
				IFormCollection form = await request.ReadFormAsync();
				if (Read(folder, uuid) == null)
					return Backend.Text(404, "unknown profile " + uuid);
				return Keep(folder, uuid, form);
			});

			app.MapPost("/profiles", async (HttpRequest request) =>
			{
				IFormCollection form = await request.ReadFormAsync();
				string uuid = form["uuid"];
				if (!Guid.TryParse(uuid, out _))
					return Backend.Text(400, "not a profile id: " + uuid);
				if (Read(folder, uuid) != null)
					return Backend.Text(409, "the profile exists: " + uuid);
				return Keep(folder, uuid, form);
			});
		}

		/// <summary>Stores the uploaded file when its md5 is the one sent, and replies that md5.</summary>
		static IResult Keep(string folder, string uuid, IFormCollection form)
		{
			IFormFile file = form.Files["sqlite"];
			if (file == null)
				return Backend.Text(400, "no sqlite file");
			byte[] bytes = new byte[file.Length];
			using (Stream s = file.OpenReadStream())
				s.ReadExactly(bytes, 0, bytes.Length);
			string md5 = Md5Sum(bytes);
			if (md5 != form["md5"])
				return Backend.Text(400, "the md5 sent does not match the file");
			float score;
			float.TryParse(((string)form["score"] ?? "0").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out score);
			lock (Backend.Gate)
			{
				File.WriteAllBytes(Path.Combine(folder, uuid + ".sqlite"), bytes);
				File.WriteAllText(Path.Combine(folder, uuid + ".json"), JsonSerializer.Serialize(new Info { Name = form["name"], Score = score, Md5 = md5 }));
			}
			return Results.Text(md5);
		}

		static Info Read(string folder, string uuid)
		{
			if (!Guid.TryParse(uuid, out _))
				return null;
			string path = Path.Combine(folder, uuid + ".json");
			lock (Backend.Gate)
				return File.Exists(path) ? JsonSerializer.Deserialize<Info>(File.ReadAllText(path)) : null;
		}

		/// <summary>As the game's SDUtil.Md5Sum: 32 lowercase hex digits.</summary>
		public static string Md5Sum(byte[] data)
		{
			return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
		}
	}
}
