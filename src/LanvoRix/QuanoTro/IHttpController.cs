using System;
using System.Collections.Generic;

namespace LanvoRix.QuanoTro
{
	/// <summary>
	/// Sends web requests for ApiController and OAuthController. A reply, whatever its status, goes
	/// to response; error is for no reply at all (code 0).
	/// </summary>
	public interface IHttpController
	{
		void Post(string url, byte[] data, Dictionary<string, string> headers, Action<int, string> response, Action<int, string> error);

		void Get(string url, Action<int, string> response, Action<int, string> error);
	}
}
