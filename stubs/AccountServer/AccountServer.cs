// Stands in for the account server behind https://accounts.example (sign-in), which is not
// rebuilt here: an in-memory server answering the calls the game's account client makes, from
// what was registered with it before. Register it with
// UnityEngine.EngineHost.Serve("accounts.example", server.Handle).
using System;
using System.Collections.Generic;
using System.Text.Json;

public class AccountServer
{
	private const int ExpiresIn = 3600;

	private readonly Dictionary<string, Player> players = new Dictionary<string, Player>();

	private readonly Dictionary<string, Install> installs = new Dictionary<string, Install>();

	private readonly Dictionary<string, Grant> accessTokens = new Dictionary<string, Grant>();

	private readonly Dictionary<string, Grant> refreshTokens = new Dictionary<string, Grant>();

	/// <summary>
	/// Answers one request. Errors come in a 200 reply as {"code", "message", "error"}, as the
	/// client reads them.
	/// </summary>
	public (int status, string body) Handle(string method, Uri url, string body)
	{
		string path = url.AbsolutePath;
		Dictionary<string, string> query = Form(url.Query.TrimStart('?'));
		try
		{
			if(method == "POST" && path == "/login/accounts")
			{
				return this.Login(Form(body));
			}
			if(method == "POST" && path == "/installs")
			{
				// The body must be JSON; the device details in it are not kept.
				JsonDocument.Parse(body).Dispose();
				return this.RegisterInstall();
			}
			if(method == "POST" && path == "/accounts")
			{
				return this.CreateAccount(this.Holder(query, false), JsonDocument.Parse(body).RootElement);
			}
			if(method == "POST" && path.StartsWith("/installs/link/"))
			{
				return this.Link(this.Holder(query, true), path.Substring("/installs/link/".Length), JsonDocument.Parse(body).RootElement);
			}
			return Error(404, "No such call: " + method + " " + path, 404);
		}
		catch(JsonException)
		{
			return Error(400, "Body is not JSON", 400);
		}
		catch(KeyNotFoundException e)
		{
			return Error(400, e.Message, 400);
		}
		catch(InvalidOperationException e)
		{
			return Error(400, e.Message, 400);
		}
		catch(Refused e)
		{
			return Error(e.Code, e.Message, e.ErrorCode);
		}
	}

	private (int, string) Login(Dictionary<string, string> form)
	{
		string grantType = Field(form, "grant_type");
		Grant grant;
		if(grantType == "refresh_token")
		{
			// A refresh token is good for one login and is replaced by the new one.
			if(!this.refreshTokens.Remove(Field(form, "refresh_token"), out grant))
			{
				throw new Refused(401, "Unknown refresh token", 401);
			}
		}
		else if(grantType == "password")
		{
			grant = this.CheckPassword(Field(form, "username"), Field(form, "password"));
		}
		else
		{
			throw new Refused(400, "Unsupported grant type: " + grantType, 400);
		}
		string scope = form.ContainsKey("scope") ? form["scope"] : string.Empty;
		string access = Guid.NewGuid().ToString("N");
		string refresh = Guid.NewGuid().ToString("N");
		this.accessTokens[access] = new Grant { Player = grant.Player, Install = grant.Install, Expires = DateTime.UtcNow.AddSeconds(ExpiresIn) };
		this.refreshTokens[refresh] = grant;
		return (200, JsonSerializer.Serialize(new { token_type = "bearer", access_token = access, refresh_token = refresh, scope = scope, expires_in = ExpiresIn }));
	}

	/// <summary>
	/// A player logs in with name and password, an install with its uuid and secret.
	/// </summary>
	private Grant CheckPassword(string username, string password)
	{
		Player player;
		Install install;
		if(this.players.TryGetValue(username, out player))
		{
			if(player.Password != password)
			{
				throw new Refused(401, "Wrong name or password", 401);
			}
			return new Grant { Player = player };
		}
		if(this.installs.TryGetValue(username, out install))
		{
			if(install.Secret != password)
			{
				throw new Refused(401, "Wrong install secret", 401);
			}
			return new Grant { Install = username };
		}
		throw new Refused(404, "Install or account not found", 408);
	}

	private (int, string) RegisterInstall()
	{
		string uuid = Guid.NewGuid().ToString();
		string secret = Guid.NewGuid().ToString("N");
		this.installs[uuid] = new Install { Secret = secret };
		return (200, JsonSerializer.Serialize(new { sagId = uuid, secret = secret }));
	}

	private (int, string) CreateAccount(Grant install, JsonElement json)
	{
		string username = json.GetProperty("username").GetString();
		string password = json.GetProperty("password").GetString();
		if(string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
		{
			throw new Refused(400, "Username and password are needed", 400);
		}
		if(this.players.ContainsKey(username))
		{
			throw new Refused(409, "Name is taken: " + username, 409);
		}
		Player player = new Player { Uuid = Guid.NewGuid().ToString(), Name = username, Password = password };
		this.players[username] = player;
		// The install that created the account is linked to it.
		this.installs[install.Install].Account = player;
		return (200, JsonSerializer.Serialize(new { uuid = player.Uuid, username = player.Name }));
	}

	private (int, string) Link(Grant playerGrant, string installUuid, JsonElement json)
	{
		Install install;
		if(!this.installs.TryGetValue(installUuid, out install))
		{
			throw new Refused(404, "Install not found", 408);
		}
		if(install.Secret != json.GetProperty("install_secret").GetString())
		{
			throw new Refused(401, "Wrong install secret", 401);
		}
		install.Account = playerGrant.Player;
		return (200, JsonSerializer.Serialize(new { accountUuid = install.Account.Uuid, playerName = install.Account.Name }));
	}

	/// <summary>
	/// The holder of the call's access token, which must be live and of the kind the call needs.
	/// </summary>
	private Grant Holder(Dictionary<string, string> query, bool player)
	{
		Grant grant;
		if(!query.ContainsKey("access_token") || !this.accessTokens.TryGetValue(query["access_token"], out grant) || grant.Expires <= DateTime.UtcNow || (grant.Player != null) != player)
		{
			throw new Refused(401, "Bad or expired access token", 401);
		}
		return grant;
	}

	private static (int, string) Error(int code, string message, int error)
	{
		return (200, JsonSerializer.Serialize(new { code = code, message = message, error = error }));
	}

	private static string Field(Dictionary<string, string> form, string key)
	{
		if(!form.ContainsKey(key))
		{
			throw new Refused(400, "Missing field: " + key, 400);
		}
		return form[key];
	}

	/// <summary>
	/// Reads url-encoded pairs, as a query or a form body.
	/// </summary>
	private static Dictionary<string, string> Form(string text)
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();
		foreach(string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int equals = pair.IndexOf('=');
			string key = equals < 0 ? pair : pair.Substring(0, equals);
			string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
			fields[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
		}
		return fields;
	}

	private class Player
	{
		public string Uuid;

		public string Name;

		public string Password;
	}

	private class Install
	{
		public string Secret;

		public Player Account;
	}

	/// <summary>
	/// Who a token was issued to: a player, or else an install by its uuid.
	/// </summary>
	private class Grant
	{
		public Player Player;

		public string Install;

		public DateTime Expires;
	}

	private class Refused : Exception
	{
		public Refused(int code, string message, int errorCode) : base(message)
		{
			this.Code = code;
			this.ErrorCode = errorCode;
		}

		public int Code { get; private set; }

		public int ErrorCode { get; private set; }
	}
}
