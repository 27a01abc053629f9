using System.Collections.Generic;
using System.Text;
using Boomlagoon.JSON;
using UnityEngine;

namespace LanvoRix.QuanoTro
{
	/// <summary>
	/// One JSON call to the account server, tagged with unity=1, the game id and the build as
	/// ApiController tags its calls.
	/// </summary>
	public class ApiRequest : ICoroutineTask
	{
		private readonly HttpRequest request;

		private ApiResponse response;

		private ApiRequest(HttpRequest request)
		{
			this.request = request;
		}

		public static ApiRequest Post(string url, JSONValue json, string version, string gameId)
		{
			url += url.Contains("?") ? "&unity=1" : "?unity=1";
			url += "&app=" + gameId + "&v=" + version;
			Dictionary<string, string> headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
			return new ApiRequest(HttpRequest.Post(url, Encoding.UTF8.GetBytes(json.ToString()), headers));
		}

		public bool IsDone
		{
			get { return this.request.IsDone; }
		}

		public bool Running
		{
			get { return !this.request.IsDone; }
		}

		/// <summary>
		/// Read as OAuthRequest reads its reply; kept once the request is done.
		/// </summary>
		public ApiResponse Response
		{
			get
			{
				if(this.response == null && this.request.IsDone)
				{
					this.response = this.Read();
				}
				return this.response ?? this.Read();
			}
		}

		public void Stop()
		{
			Debug.LogWarning("Cannot stop a WWW request task!");
		}

		/// <summary>
		/// Nothing to rethrow: failures show in Response.Code and Response.Error.
		/// </summary>
		public void CheckForException()
		{
		}

		public object YieldUntilDone()
		{
			return this.request.YieldUntilDone();
		}

		private ApiResponse Read()
		{
			HttpRequest.HttpResponse reply = this.request.Response;
			if(reply.Code != HttpCodes.HTTP_OK)
			{
				return new ApiResponse { Code = reply.Code, Error = "no internet :" + reply.Data };
			}
			// An array is read wrapped in an object, as the JSON library only parses objects.
			JSONObject wrapped = JSONObject.Parse("{\"data\":" + reply.Data + "}");
			JSONValue data = wrapped == null ? null : wrapped.GetValue("data");
			if(data == null)
			{
				return new ApiResponse { Code = 0, Error = "Server returned invalid json" };
			}
			if(data.Type == JSONValueType.Object && data.Obj.ContainsKey("code") && data.Obj.ContainsKey("message"))
			{
				// An error inside a successful HTTP reply.
				return new ApiResponse { Code = (int)data.Obj.GetNumber("code"), Error = data.Obj.GetString("message"), ErrorCode = (int)data.Obj.GetNumber("error") };
			}
			return new ApiResponse { Code = HttpCodes.HTTP_OK, Data = data };
		}

		public class ApiResponse
		{
			public int Code { get; set; }

			/// <summary>
			/// The reply's JSON: an object or an array.
			/// </summary>
			public JSONValue Data { get; set; }

			public string Error { get; set; }

			public int ErrorCode { get; set; }
		}
	}
}
