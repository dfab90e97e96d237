// The backend replacement's accounts: register, recover a password, and the account lookup of a login.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	/// <summary>Accounts live in accounts.json in the data folder; the password is kept as its SHA-256.</summary>
	public static class Accounts
	{
		public class Account
		{
			public string Name { get; set; }
			public string Email { get; set; }
			public string Password { get; set; }
			/// <summary>The profile the account plays with, taken from the first profile that logs in.</summary>
			public string Uuid { get; set; }
		}

		public static void MapEndpoints(WebApplication app, string data)
		{
			app.MapPost("/register", async (HttpRequest request) =>
			{
				IFormCollection form = await request.ReadFormAsync();
				string name = form["name"], email = form["email"], password = form["password"];
				if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(password))
					return Backend.Text(400, "name, e-mail and password are needed");
				lock (Backend.Gate)
				{
					List<Account> accounts = Load(data);
					if (Find(accounts, name) != null || Find(accounts, email) != null)
						return Backend.Text(409, "an account with this name or e-mail exists");
					accounts.Add(new Account { Name = name.Trim(), Email = email.Trim(), Password = Hash(password), Uuid = string.Empty });
					Store(data, accounts);
				}
				return Results.Text("OK");
			});

			// A new password replaces the old one and is mailed: the mail is written to mail/<e-mail>.txt.
			app.MapPost("/recoverpw", async (HttpRequest request) =>
			{
				string email = (await request.ReadFormAsync())["email"];
				lock (Backend.Gate)
				{
					List<Account> accounts = Load(data);
					Account account = string.IsNullOrWhiteSpace(email) ? null : accounts.FirstOrDefault(a => Same(a.Email, email));
					if (account == null)
						return Backend.Text(404, "no account has this e-mail");
					string password = Convert.ToHexString(RandomNumberGenerator.GetBytes(4)).ToLowerInvariant();
					account.Password = Hash(password);
					Store(data, accounts);
					Directory.CreateDirectory(Path.Combine(data, "mail"));
					File.WriteAllText(Path.Combine(data, "mail", account.Email + ".txt"), "Hello " + account.Name + ",\nyour new password is " + password + "\n");
				}
				return Results.Text("a new password was sent to " + email);
			});
		}

		/// <summary>The account of a login (its name or its e-mail) if the password is right; else the error to answer.</summary>
		public static Account LogIn(string data, string login, string password, out IResult refused)
		{
			refused = null;
			Account account = Find(Load(data), login);
			if (account == null)
				refused = Backend.Text(404, "unknown login " + login);
			else if (account.Password != Hash(password ?? string.Empty))
				refused = Backend.Text(403, "wrong password");
			return refused == null ? account : null;
		}

		public static List<Account> Load(string data)
		{
			string path = Path.Combine(data, "accounts.json");
			return File.Exists(path) ? JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(path)) : new List<Account>();
		}

		public static void Store(string data, List<Account> accounts)
		{
			File.WriteAllText(Path.Combine(data, "accounts.json"), JsonSerializer.Serialize(accounts));
		}

		static Account Find(List<Account> accounts, string login)
		{
			return string.IsNullOrWhiteSpace(login) ? null : accounts.FirstOrDefault(a => Same(a.Name, login) || Same(a.Email, login));
		}

		static bool Same(string a, string b)
		{
			return string.Equals(a, b.Trim(), StringComparison.OrdinalIgnoreCase);
		}

		static string Hash(string password)
		{
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password)));
		}
	}
}
