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
		// Offline there is no point going on once the install cannot register.
		if(account.IsInstallRegistered || Finish(account.RegisterInstall()) == HttpCodes.HTTP_OK)
		{
			// A name already taken may be this player's own: log in with it and link this install.
			if(Finish(account.CreatePlayerName(name, password)) == 409)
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
