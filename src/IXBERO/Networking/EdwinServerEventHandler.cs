using System;
using System.Collections.Generic;
using IXBERO.Storage;

namespace IXBERO.Networking
{
	/// <summary>
	/// Handles the event tokens the game's server sends: each token is announced once, then kept
	/// as registered.
	/// </summary>
	public static class EdwinServerEventHandler
	{
		private const string RegisteredTokensKey = "RegisteredEventTokens";

		public static event Action<string> RecievedNewNonRegisteredEventToken;

		public static void HandleEventToken(string token)
		{
			Dictionary<string, object> root = Storage.Storage.Get(StorageLifecycle.Player).Root;
			if(!root.ContainsKey(RegisteredTokensKey))
			{
				root[RegisteredTokensKey] = new List<object>();
			}
			List<object> registered = (List<object>)root[RegisteredTokensKey];
			if(!registered.Contains(token))
			{
				registered.Add(token);
				if(RecievedNewNonRegisteredEventToken != null)
				{
					RecievedNewNonRegisteredEventToken(token);
				}
			}
		}
	}
}
