// Stand-in for the game engine's web requests (UnityEngine.WWW, WWWForm). A request is handed to
// the in-process server registered with EngineHost.Serve for the URL's host and is answered at
// the start of the next frame; with no server it fails as with no internet.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		private readonly StringBuilder fields = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if(this.fields.Length > 0)
			{
				this.fields.Append('&');
			}
			this.fields.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? string.Empty));
		}

		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(this.fields.ToString()); }
		}
	}

	public class WWW : CustomYieldInstruction
	{
		internal readonly string method;

		internal readonly byte[] body;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			this.method = postData == null ? "GET" : "POST";
			this.body = postData ?? new byte[0];
			this.responseHeaders = new Dictionary<string, string>();
			EngineHost.Request(this);
		}

		public string url { get; private set; }

		public bool isDone { get; internal set; }

		public string text { get; internal set; }

		/// <summary>Null on success; the reason otherwise.</summary>
		public string error { get; internal set; }

		/// <summary>STATUS holds the reply's status line, absent when no reply came.</summary>
		public Dictionary<string, string> responseHeaders { get; private set; }

		public override bool keepWaiting
		{
			get { return !this.isDone; }
		}
	}
}
