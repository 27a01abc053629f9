using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LanvoRix.QuanoTro
{
	/// <summary>
	/// Runs each request on the runner's coroutines and calls back when it ends.
	/// </summary>
	public class HttpController : IHttpController
	{
		private readonly MonoBehaviour runner;

		public HttpController(MonoBehaviour runner)
		{
			this.runner = runner;
		}

		public void Post(string url, byte[] data, Dictionary<string, string> headers, Action<int, string> response, Action<int, string> error)
		{
			this.runner.StartCoroutine(this.Answer(HttpRequest.Post(url, data, headers), response, error));
		}

		public void Get(string url, Action<int, string> response, Action<int, string> error)
		{
			this.runner.StartCoroutine(this.Answer(HttpRequest.Get(url), response, error));
		}

		private IEnumerator Answer(HttpRequest request, Action<int, string> response, Action<int, string> error)
		{
			yield return request.YieldUntilDone();
			// Error bodies come as replies too; the callers read them.
			if(request.Response.Code > 0)
			{
				response(request.Response.Code, request.Response.Data);
			}
			else
			{
				error(0, request.Response.Data);
			}
		}
	}
}
