/*
 * Drives the account controller, the OAuth controller and the API controller against request
 * handlers registered with EngineHost, stepping engine frames until each coroutine task or event
 * has finished. Every request to the accounts host goes through a lambda that counts it and passes
 * it to one AccountServer kept for the whole test instance. Each test begins from EngineHost.Reset
 * and a fresh Serve. When a test calls Reset without Serve again, the register request fails with
 * code 0. AccountCommandTests instead runs the example program several times on one data folder
 * and reads its console log.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using IXBERO.Storage;
using LanvoRix;
using LanvoRix.QuanoTro;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class AccountTests
{
	/// <summary>
	/// Built once per test instance and never replaced by Serve, so players created before the
	/// Reset in LinkFromSecondInstall are still known when the second device links.
	/// </summary>
	private readonly AccountServer server = new AccountServer();

	private MonoBehaviour runner;

	/// <summary>
	/// Incremented inside the handler, so a test can compare it before and after a call to count
	/// the requests that reached the server.
	/// </summary>
	private int requests;

	public AccountTests()
	{
		EngineHost.Reset();
		this.Serve();
	}

	private void Serve()
	{
		// Calling this again replaces the handler for the host, as BadSecretOrTokenTypeFailsLogin
		// relies on. It also makes a new runner for coroutines, so it is called again after each
		// Reset.
		EngineHost.Serve("accounts.example", (method, url, body) =>
		{
			this.requests++;
			return this.server.Handle(method, url, body);
		});
		this.runner = new GameObject("runner").AddComponent<MonoBehaviour>();
	}

	/// <summary>
	/// Steps at most 100 frames of 0.1 s each, about 10 s of engine time, and returns whether or
	/// not done became true, so callers must assert the outcome themselves.
	/// </summary>
	private static void Until(Func<bool> done)
	{
		for(int i = 0; i < 100 && !done(); i++)
		{
			EngineHost.Frame(0.1f);
		}
	}

	private static ICoroutineTask Run(ICoroutineTask task)
	{
		// The task is returned even if it is unfinished, so callers can chain CheckForException on
		// it.
		Until(() => task.IsDone);
		return task;
	}

	private QuanoTroController Created(string name, List<string> events)
	{
		QuanoTroController account = new QuanoTroController(this.runner, "game", 7);
		// The listeners are attached before CreatePlayerName so the install registration it
		// triggers is recorded too. CreatePlayerNameLogsIn expects install, create and login in
		// that order.
		account.CreateInstallEvent += (ok, message, code) => events.Add("install " + ok);
		account.CreatePlayerEvent += (ok, message, code) => events.Add("create " + ok + " " + code);
		account.LinkEvent += (ok, message, code) => events.Add("link " + ok);
		account.PlayerLoginEvent += (ok, message, code) => events.Add("login " + ok + " " + code);
		// The task's exception is not checked here, so a failed creation shows only in the events
		// list.
		Run(account.CreatePlayerName(name, "secret"));
		return account;
	}

	// QuanoTroController

	[Fact]
	public void RegisterInstallStoresCredentials()
	{
		QuanoTroController account = new QuanoTroController(this.runner, "game", 7);
		bool? registered = null;
		account.CreateInstallEvent += (ok, message, code) => registered = ok;
		Run(account.RegisterInstall()).CheckForException();
		// Reads the Forever storage back under the controller's key, to show that the UUID and
		// secret were persisted and not only held in memory.
		Dictionary<string, object> stored = Storage.Get(StorageLifecycle.Forever).GetDictionary(QuanoTroController.StorageKey);
		Assert.True(registered);
		Assert.NotEmpty(account.InstallUuid);
		Assert.Equal(account.InstallUuid, stored[QuanoTroController.InstallUuidKey]);
		Assert.Equal(account.InstallSecret, stored[QuanoTroController.InstallSecretKey]);
	}

	[Fact]
	public void CreatePlayerNameLogsIn()
	{
		List<string> events = new List<string>();
		QuanoTroController account = this.Created("alice", events);
		// A success reports code 0 with each event.
		Assert.Equal(new[] { "install True", "create True 0", "login True 0" }, events);
		Assert.True(account.IsLinkedToPlayerName);
		Assert.True(account.IsPlayerLoggedIn);
		Assert.Equal("alice", account.PlayerName);
	}

	[Fact]
	public void LinkFromSecondInstall()
	{
		string uuid = this.Created("alice", new List<string>()).PlayerUuid;
		// A second device: a fresh data folder on the same server.
		EngineHost.Reset();
		this.Serve();
		QuanoTroController account = new QuanoTroController(this.runner, "game", 7);
		bool? linked = null;
		account.LinkEvent += (ok, message, code) => linked = ok;
		Run(account.LinkToPlayerName("alice", "secret")).CheckForException();
		Assert.True(linked);
		Assert.True(account.IsLinkedToPlayerName);
		// The link on a fresh data folder yields the first device's player UUID, so the account is
		// found through the server and not the device.
		Assert.Equal(uuid, account.PlayerUuid);
	}

	[Fact]
	public void WrongPasswordLogsOut()
	{
		List<string> events = new List<string>();
		QuanoTroController account = this.Created("alice", events);
		// A wrong password on a logged-in account raises PlayerLoginEvent with false and 401 and
		// leaves the player logged out.
		Run(account.LinkToPlayerName("alice", "wrong"));
		Assert.Equal("login False 401", events[events.Count - 1]);
		Assert.False(account.IsPlayerLoggedIn);
		// Beside an install login to the same address, the wrong password still gets its own reply.
		events.Clear();
		account = new QuanoTroController(this.runner, "game", 7);
		account.PlayerLoginEvent += (ok, message, code) => events.Add("login " + ok + " " + code);
		// The create task is started but not driven until after the 401 is checked, so its
		// requests share frames with the link; it is then run to the end and must still succeed.
		ICoroutineTask create = account.CreatePlayerName("bob", "secret");
		Run(account.LinkToPlayerName("alice", "wrong"));
		Assert.Equal("login False 401", events[0]);
		Run(create).CheckForException();
	}

	[Fact]
	public void TakenNameFails()
	{
		List<string> events = new List<string>();
		QuanoTroController account = this.Created("alice", events);
		// A taken name is rejected with 409, both through CreatePlayerEvent and as the HttpCode of
		// the exception thrown by CheckForException.
		QuanoTroException e = Assert.Throws<QuanoTroException>(() => Run(account.CreatePlayerName("alice", "other")).CheckForException());
		Assert.Equal("create False 409", events[events.Count - 1]);
		Assert.Equal(409, e.HttpCode);
	}

	[Fact]
	public void LogOutAndClearInstall()
	{
		QuanoTroController account = this.Created("alice", new List<string>());
		// Logging out keeps the link to the player name. ClearInstall drops the install and the
		// link, while PlayerName still reads the old name.
		account.LogOutPlayer();
		Assert.False(account.IsPlayerLoggedIn);
		Assert.True(account.IsLinkedToPlayerName);
		account.ClearInstall();
		Assert.False(account.IsInstallRegistered);
		Assert.False(account.IsLinkedToPlayerName);
		Assert.Equal("alice", account.PlayerName);
	}

	[Fact]
	public void NameAndPasswordRules()
	{
		QuanoTroController account = new QuanoTroController(this.runner, "game", 7);
		// The rules as these cases pin them: three characters pass, two fail, 26 fail, and
		// parentheses are refused; a password of five characters passes and four fails.
		Assert.True(account.IsValidPlayername("abc"));
		Assert.False(account.IsValidPlayername("ab"));
		Assert.False(account.IsValidPlayername("abc(1)"));
		Assert.False(account.IsValidPlayername(new string('a', 26)));
		Assert.True(account.IsValidPassword("abcde"));
		Assert.False(account.IsValidPassword("abcd"));
	}

	[Fact]
	public void OfflineRegisterFails()
	{
		// Without Serve the accounts host has no handler, so only a new runner is made. The
		// register call then reports false and an HttpCode of 0.
		EngineHost.Reset();
		this.runner = new GameObject("runner").AddComponent<MonoBehaviour>();
		QuanoTroController account = new QuanoTroController(this.runner, "game", 7);
		bool? registered = null;
		account.CreateInstallEvent += (ok, message, code) => registered = ok;
		ICoroutineTask task = Run(account.RegisterInstall());
		Assert.False(registered);
		Assert.Equal(0, Assert.Throws<QuanoTroException>(() => task.CheckForException()).HttpCode);
	}

	// OAuthController

	private OAuthController OAuth(out QuanoTroController account)
	{
		// Registers an install first so there is a UUID and secret to log in with. The OAuth
		// controller gets its own HttpController on the same runner.
		account = new QuanoTroController(this.runner, "game", 7);
		Run(account.RegisterInstall());
		OAuthController oauth = new OAuthController { OAuthResource = "accounts" };
		oauth.SetControllers(new HttpController(this.runner), "game", 7);
		return oauth;
	}

	[Fact]
	public void LoginInstallGivesToken()
	{
		QuanoTroController account;
		OAuthController oauth = this.OAuth(out account);
		AccessToken token = null;
		oauth.InstallLoginEvent += (access, refresh, grant) => token = access;
		oauth.LoginInstall(account.InstallUuid, account.InstallSecret, "read-write");
		// LoginInstall is not run as a task here, so the frames are stepped until the event sets
		// the token.
		Until(() => token != null);
		Assert.NotEmpty(token.Token);
		Assert.False(token.hasExpired);
	}

	[Fact]
	public void SecondLoginWhileBusySendsNothing()
	{
		QuanoTroController account;
		OAuthController oauth = this.OAuth(out account);
		int logins = 0;
		oauth.InstallLoginEvent += (access, refresh, grant) => logins++;
		int before = this.requests;
		// Two logins are issued before any frame runs. The request counter shows one reached the
		// server, and the event fired once.
		oauth.LoginInstall(account.InstallUuid, account.InstallSecret, "read-write");
		oauth.LoginInstall(account.InstallUuid, account.InstallSecret, "read-write");
		Until(() => logins > 0);
		// One frame beyond the first login gives a second request the chance to arrive if it had
		// been sent.
		EngineHost.Frame(0.1f);
		Assert.Equal(1, this.requests - before);
		Assert.Equal(1, logins);
	}

	[Fact]
	public void BadSecretOrTokenTypeFailsLogin()
	{
		QuanoTroController account;
		OAuthController oauth = this.OAuth(out account);
		int failed = 0;
		oauth.InstallLoginFailedEvent += (code, message, grant) => failed = code;
		oauth.LoginInstall(account.InstallUuid, "bad", "read-write");
		Until(() => failed != 0);
		Assert.Equal(401, failed);
		// The -1 sentinel tells "no failure yet" apart from the 0 the next case expects.
		failed = -1;
		// A 200 reply whose token_type is mac is reported as a failed login with code 0. The
		// handler is replaced, so these requests are no longer counted.
		EngineHost.Serve("accounts.example", (method, url, body) => (200, "{\"token_type\":\"mac\"}"));
		oauth.LoginInstall(account.InstallUuid, account.InstallSecret, "read-write");
		Until(() => failed != -1);
		Assert.Equal(0, failed);
	}

	// ApiController

	private List<string> Api(params string[] calls)
	{
		// Each path maps to a canned body: an object, an array, an error object with code and
		// message, and plain text that is not JSON.
		Dictionary<string, string> bodies = new Dictionary<string, string> { { "/object", "{\"a\":1}" }, { "/array", "[1,2]" }, { "/error", "{\"code\":404,\"message\":\"gone\"}" }, { "/text", "oops" } };
		EngineHost.Serve("api.example", (method, url, body) => (200, bodies[url.AbsolutePath]));
		ApiController api = new ApiController(new HttpController(this.runner), "game", 7);
		List<string> seen = new List<string>();
		// Each handler adds one line, so two lines mean both calls have answered. Success lines
		// hold the JSON type and then the value; failure lines hold the code and then the message.
		api.ApiGet("https://api.example" + calls[0], value => seen.Add(value.Type + " " + value), (code, message) => seen.Add(code + " " + message));
		api.ApiPost("https://api.example" + calls[1], new JSONValue(new JSONObject { { "x", new JSONValue(1) } }), value => seen.Add(value.Type + " " + value), (code, message) => seen.Add(code + " " + message));
		Until(() => seen.Count == 2);
		return seen;
	}

	[Fact]
	public void ApiRepliesGoToResponseHandler()
	{
		Assert.Equal(new[] { "Object {\"a\":1}", "Array [1,2]" }, this.Api("/object", "/array"));
	}

	[Fact]
	public void ApiErrorsGoToErrorHandler()
	{
		// A body with code and message goes to the error handler even with status 200. A body that
		// does not parse reports code 0, with the raw text after the message.
		Assert.Equal(new[] { "404 gone", "0 no internet :oops" }, this.Api("/error", "/text"));
	}
}

/// <summary>
/// Runs the example program's account command on one data folder, once with a bad password and
/// twice with the same valid name.
/// </summary>
public class AccountCommandTests : GameTest
{
	[Fact]
	public void TheCommandAsksTheRulesAndReplacesAnInstallTheServerLost()
	{
		string data = NewDataFolder();
		// A four-character password is refused by the rule check.
		Assert.Contains("Invalid password", this.RunExample(data, "account erin abcd\nquit\n"));
		this.RunExample(data, "account carol secret3\nquit\n");
		string output = this.RunExample(data, "account carol secret3\nquit\n");
		// The log holds every run, so it is cut at the last "Install not found". The asserts then
		// only see that, after that message, the player is created and the name is reported.
		output = output.Substring(output.LastIndexOf("Install not found"));
		Assert.Contains("CreatePlayerEvent True", output);
		Assert.Contains("PlayerName carol", output);
	}
}
