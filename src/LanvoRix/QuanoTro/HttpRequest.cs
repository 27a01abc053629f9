using System.Collections.Generic;
using UnityEngine;

namespace LanvoRix.QuanoTro
{
	/// <summary>
	/// One web request over the engine's WWW.
	/// </summary>
	public class HttpRequest
	{
		private readonly WWW www;

		private HttpRequest(WWW www)
		{
			this.www = www;
		}

		public static HttpRequest Post(string url, byte[] data, Dictionary<string, string> headers)
		{
			return new HttpRequest(new WWW(url, data, headers));
		}

		public static HttpRequest Get(string url)
		{
			return new HttpRequest(new WWW(url));
		}

		public bool IsDone
		{
			get { return this.www.isDone; }
		}

		public HttpResponse Response
		{
			get
			{
				// The status line, e.g. "HTTP/1.1 200", is only there when a reply came.
				string status;
				int code = 0;
				if(this.www.responseHeaders.TryGetValue("STATUS", out status))
				{
					string[] parts = status.Split(' ');
					int.TryParse(parts.Length > 1 ? parts[1] : string.Empty, out code);
				}
				return new HttpResponse { Code = code, Data = code > 0 ? this.www.text : this.www.error };
			}
		}

		/// <summary>
		/// The engine resumes a coroutine that yields this when the request is done.
		/// </summary>
		public object YieldUntilDone()
		{
			return this.www;
		}

		public class HttpResponse
		{
			/// <summary>
			/// The HTTP status; 0 when no reply came.
			/// </summary>
			public int Code { get; set; }

			/// <summary>
			/// The body, or the reason when no reply came.
			/// </summary>
			public string Data { get; set; }
		}
	}
}
