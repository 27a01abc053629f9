/*
 * Describes the account client the game uses: registering this install, creating or linking a
 * player name, logging a player out and clearing the install. The three calls that return tasks
 * can be yielded from a coroutine until done, and each result event carries a flag, a string and a
 * number.
 */
using System;

namespace LanvoRix.QuanoTro
{
	public interface IQuanoTroController
	{
		event Action<bool, string, int> CreateInstallEvent;

		event Action<bool, string, int> CreatePlayerEvent;

		event Action<bool, string, int> LinkEvent;

		event Action<bool, string, int> PlayerLoginEvent;

		event Action LoginLostEvent;

		bool IsLinkedToPlayerName { get; }

		bool IsPlayerLoggedIn { get; }

		bool IsInstallRegistered { get; }

		string InstallUuid { get; }

		string InstallSecret { get; }

		string PlayerUuid { get; }

		string PlayerName { get; }

		bool IsValidPlayername(string playername);

		bool IsValidPassword(string password);

		void LogOutPlayer();

		void ClearInstall();

		ICoroutineTask RegisterInstall();

		ICoroutineTask CreatePlayerName(string username, string password);

		ICoroutineTask LinkToPlayerName(string username, string password);
	}
}
