using System;

namespace LanvoRix.QuanoTro
{
	public class AccessToken
	{
		private readonly DateTime expireUtc;

		/// <summary>
		/// An empty token that has already expired, held after a failed login.
		/// </summary>
		public AccessToken() : this(string.Empty, string.Empty, DateTime.MinValue)
		{
		}

		public AccessToken(string token, string scope, DateTime expireUtc)
		{
			this.Token = token;
			this.Scope = scope;
			this.expireUtc = expireUtc;
		}

		public string Token { get; private set; }

		public string Scope { get; private set; }

		public bool hasExpired
		{
			get { return DateTime.UtcNow >= this.expireUtc; }
		}
	}
}
