using System;
using LanvoRix;
using LanvoRix.QuanoTro;
using UnityEngine;

/// <summary>
/// The example's account command: the account client's flow against the account server stand-in.
/// </summary>
public static class AccountCommand
{
	public static void Run(MonoBehaviour runner, string gameId, int build, string name, string password)
	{
		QuanoTroController account = new QuanoTroController(runner, gameId, build);
		account.CreateInstallEvent += (ok, message, code) => Console.WriteLine("CreateInstallEvent " + ok + " " + message + " " + code);
		account.CreatePlayerEvent += (ok, message, code) => Console.WriteLine("CreatePlayerEvent " + ok + " " + message + " " + code);
		account.LinkEvent += (ok, message, code) => Console.WriteLine("LinkEvent " + ok + " " + message + " " + code);
		account.PlayerLoginEvent += (ok, message, code) => Console.WriteLine("PlayerLoginEvent " + ok + " " + message + " " + code);
		account.LoginLostEvent += () => Console.WriteLine("LoginLostEvent");
		// The game's account screen asks the rules before it sends anything.
		if(!account.IsValidPlayername(name) || !account.IsValidPassword(password))
		{
			Console.WriteLine(account.IsValidPlayername(name) ? "Invalid password: 5 characters or more" : "Invalid player name: 3 to 25 characters, none of {}()[]");
			return;
		}
		// Offline there is no point going on once the install cannot register.
		if(account.IsInstallRegistered || Finish(account.RegisterInstall()) == HttpCodes.HTTP_OK)
		{
			int created = Finish(account.CreatePlayerName(name, password));
			// The server lost the install kept here: as the client warns, a new one is made.
			if(created == 404)
			{
				account.ClearInstall();
				if(Finish(account.RegisterInstall()) == HttpCodes.HTTP_OK)
				{
					created = Finish(account.CreatePlayerName(name, password));
				}
			}
			// A name already taken may be this player's own: log in with it and link this install.
			if(created == 409)
			{
				Finish(account.LinkToPlayerName(name, password));
			}
		}
		Console.WriteLine("IsInstallRegistered " + account.IsInstallRegistered);
		Console.WriteLine("IsLinkedToPlayerName " + account.IsLinkedToPlayerName);
		Console.WriteLine("IsPlayerLoggedIn " + account.IsPlayerLoggedIn);
		Console.WriteLine("PlayerName " + account.PlayerName);
	}

	/// <summary>
	/// Runs frames until the task ends; gives the failure's HTTP code, or 200 when it succeeded.
	/// </summary>
	private static int Finish(ICoroutineTask task)
	{
		for(int i = 0; i < 100 && !task.IsDone; i++)
		{
			EngineHost.Frame(0.1f);
		}
		if(!task.IsDone)
		{
			Console.WriteLine("No answer in time");
			return 0;
		}
		try
		{
			task.CheckForException();
			return HttpCodes.HTTP_OK;
		}
		catch(QuanoTroException e)
		{
			Console.WriteLine("Failed (" + e.HttpCode + "): " + e.Message);
			return e.HttpCode;
		}
	}
}
