/*
 * Sends JSON API calls through an IHttpController and adds unity=1, the app id and the build
 * number to every URL. Each text reply becomes either a JSONValue for the response handler or a
 * code and message for the error handler. Post and Get handle replies the same way. A body
 * starting with { is parsed as an object, and a body starting with [ is wrapped under a data key
 * so the object parser can read the array. An object that has both code and message counts as a
 * server error. The error handler is also passed straight to the HTTP layer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Boomlagoon.JSON;

namespace LanvoRix.QuanoTro {
	[Obsolete("Use ApiRequest with IXBERO scheduler.")]
	public class ApiController {

        private IHttpController _http;
        private String _gameUuid;
        private int _gameBuild;

        public ApiController(IHttpController http, String gameUuid, int gameBuild) {
            _http = http;
            _gameUuid = gameUuid;
            _gameBuild = gameBuild;
        }

        public void ApiPost(string call, JSONValue json, Action<JSONValue> responseHandler, Action<int, string> errorHandler) {
            // Example: "users" becomes "users?unity=1&app=<uuid>&v=<build>", and "users?id=3"
            // becomes "users?id=3&unity=1&app=<uuid>&v=<build>".
            call += call.Contains("?") ? "&unity=1" : "?unity=1";
            call += "&app=" + _gameUuid + "&v=" + _gameBuild;

            var enc = new UTF8Encoding();
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");
            _http.Post(call, enc.GetBytes(json.ToString()), headers,
            (int code, string response) => {
                // Any body that does not start with a bracket after trimming, such as an HTML
                // page, goes to the error handler with code 0 and the raw text.
                if (response.Trim().StartsWith("{") || response.Trim().StartsWith("[")) {
                    JSONValue obj;
                    if (response.Trim().StartsWith("{")) {
                        JSONObject result = JSONObject.Parse(response);
                        if (result == null) { errorHandler(0, "Unable to parse server json."); return; }
                        obj = new JSONValue(result);
                    }
                    else {
                        // Example: "[1,2]" is parsed as {"data":[1,2]}, and obj becomes the array
                        // value itself.
                        JSONObject result = JSONObject.Parse("{\"data\":" + response + "}");
                        if (result == null) { errorHandler(0, "Unable to parse server json."); return; }
                        obj = result.GetValue("data");
                    }

                    // {"code":404,"message":"x"} becomes errorHandler(404, "x"). An object with
                    // only one of the two keys, or an array, is passed on as a success.
                    if (obj.Type == JSONValueType.Object && obj.Obj.ContainsKey("code") && obj.Obj.ContainsKey("message")) {
                        errorHandler((int)obj.Obj.GetNumber("code"), obj.Obj.GetString("message"));
                    }
                    else {
                        responseHandler(obj);
                    }
                }
                else {
                    errorHandler(0, "no internet :" + response);
                }
            },
            errorHandler);
        }

        /// <summary>
        /// Uses the same query parameters and reply handling as ApiPost, but sends no body or
        /// headers.
        /// </summary>
        public void ApiGet(string call, Action<JSONValue> responseHandler, Action<int, string> errorHandler) {
            call += call.Contains("?") ? "&unity=1" : "?unity=1";
            call += "&app=" + _gameUuid + "&v=" + _gameBuild;
            _http.Get(call,
            (int code, string response) => {
                if (response.Trim().StartsWith("{") || response.Trim().StartsWith("[")) {
                    JSONValue obj;

                    if (response.Trim().StartsWith("{")) {
                        JSONObject result = JSONObject.Parse(response);
                        if (result == null) { errorHandler(0, "Unable to parse server json."); return; }
                        obj = new JSONValue(result);
                    }
                    else {
                        JSONObject result = JSONObject.Parse("{\"data\":" + response + "}");
                        if (result == null) { errorHandler(0, "Unable to parse server json."); return; }
                        obj = result.GetValue("data");
                    }

                    if (obj.Type == JSONValueType.Object && obj.Obj.ContainsKey("code") && obj.Obj.ContainsKey("message")) {
                        errorHandler((int)obj.Obj.GetNumber("code"), obj.Obj.GetString("message"));
                    }
                    else {
                        responseHandler(obj);
                    }
                }
                else {
                    errorHandler(0, "no internet :" + response);
                }
            },
            errorHandler);
        }

    }

}
