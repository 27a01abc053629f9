using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Boomlagoon.JSON;

namespace LanvoRix.QuanoTro
{
    /// <summary>
    /// OAuth controller.
    /// Asyncronious version of OAuth.
    /// Events for Failed and complete logins, sorted by INSTALL_LOGIN and PLAYER_LOGIN
    /// Note: Http controllers must be handled from the app, so should be passed in before logging in.
    /// </summary>
    [System.Serializable]
    public class OAuthController
    {
        // there are two types of login; this is for the event handling.
        public static int INSTALL_LOGIN = 0;    // log in the current install, used by default
        public static int PLAYER_LOGIN = 1;     // player login, when a player selects his/her own username

        // there are two types of login requests; this is for the request handling
        public static string GRANT_TYPE_PASSWORD = "password";               // this is when the login request is a usergenerated password request
        /// <summary>
        /// Only reported to event handlers; the request body sends "refresh_token" as grant_type.
        /// </summary>
        public static string GRANT_TYPE_REFRESHTOKEN = "refreshtoken";       // this when the login request is a refreshtoken request

        // the oauth handler for players and intalls.
        public string OAuthResource = string.Empty;

        // this is the servername url. Sometimes, you want to change this.
        string Servername = "https://accounts.example/login/";

        // events are sent when logins succeed or fail. 
        public event Action<AccessToken, string, string> PlayerLoginEvent;
        /// <summary>
        /// Arguments: failure code (0 when the body was not JSON or had another token type),
        /// message, grant-type constant.
        /// </summary>
        public event Action<int, string, string>        PlayerLoginFailedEvent;

        /// <summary>
        /// Arguments: access token, refresh token, grant-type constant.
        /// </summary>
        public event Action<AccessToken, string, string> InstallLoginEvent;
        public event Action<int, string, string>        InstallLoginFailedEvent;


        /// <summary>
        /// Fires the login failed event.
        /// </summary>
        /// <param name="errorCode">Error code.</param>
        /// <param name="message">Message.</param>
        /// <param name="grantType">Grant type.</param>
        protected virtual void FireLoginFailedEvent(int type, int code, string message, string grantType)
        {
            // Types other than INSTALL_LOGIN and PLAYER_LOGIN fire nothing. A missing subscriber
            // is not an error.
            if(type == INSTALL_LOGIN && InstallLoginFailedEvent != null)
            {
                InstallLoginFailedEvent(code, message, grantType);
            }
            if(type == PLAYER_LOGIN && PlayerLoginFailedEvent != null)
            {
                PlayerLoginFailedEvent(code, message, grantType);
            }
        }

        /// <summary>
        /// Fires the login event.
        /// </summary>
        /// <param name="accessToken">Access token string</param>
        /// <param name="refreshToken">Refresh token</param>
        /// <param name="grantType">Grant type.</param>
        protected virtual void FireLoginEvent(int type, AccessToken accessToken, string refreshToken, string grantType)
        {
            if(type == INSTALL_LOGIN && InstallLoginEvent != null)
            {
                InstallLoginEvent(accessToken, refreshToken, grantType);
            }
            if (type == PLAYER_LOGIN && PlayerLoginEvent != null)
            {
                PlayerLoginEvent(accessToken, refreshToken, grantType);
            }
        }

        // this is the login endpoint (servername with oAuthResource)
        private string LoginEndPoint
        {
            get
            {
                // Plain concatenation onto a Servername that ends in "/", e.g. "accounts" gives
                // ".../login/accounts". A leading "/" in OAuthResource gives a double slash.
                return Servername + OAuthResource;
            }
        }

        /// <summary>
        /// Login the specified username, password and _scope and _type.
        /// </summary>
        /// <param name="username">Username.</param>
        /// <param name="password">Password.</param>
        /// <param name="scope">Scope.</param>
        public void LoginPlayer(string username, string password, string scope)
        {
            Login(username, password, scope, PLAYER_LOGIN);
        }

        /// <summary>
        /// Login the specified refreshToken, scope and type.
        /// </summary>
        /// <param name="refreshToken">Refresh token.</param>
        /// <param name="scope">Scope.</param>
        public void LoginPlayer(string refreshToken, string scope)
        {
            Login(refreshToken, scope, PLAYER_LOGIN);
        }

        /// <summary>
        /// Login the specified installUuid, installSercet, scope and type.
        /// </summary>
        /// <param name="installUuid">Install uuid.</param>
        /// <param name="installSercet">Install sercet.</param>
        /// <param name="scope">Scope.</param>
        public void LoginInstall(string installUuid, string installSercet, string scope)
        {
            Login(installUuid, installSercet, scope, INSTALL_LOGIN);
        }

        /// <summary>
        /// Login the specified refreshToken, scope and type.
        /// </summary>
        /// <param name="refreshToken">Refresh token.</param>
        /// <param name="scope">Scope.</param>
        public void LoginInstall(string refreshToken, string scope)
        {
            Login(refreshToken, scope, INSTALL_LOGIN);
        }

        // http controller instance and busy checker.
        private IHttpController _http;
        /// <summary>
        /// Indexed by login type, so type must be INSTALL_LOGIN (0) or PLAYER_LOGIN (1); any other
        /// value throws at the first index. While an entry is true, Login for that type does
        /// nothing, with no warning and no event.
        /// </summary>
        private List<bool>      _loginBusy = new List<bool>{ false, false };

        // temp storage of game uid and build version.
        private string _gameUuid = string.Empty;
        private int _gameBuild = 0;

        /// <summary>
        /// Sets the controllers.
        /// we cant set this in constructor, because the constructor is called when a class variable is instanciated
        /// </summary>
        /// <param name="http">Http.</param>
        /// <param name="gameUuid">Game uuid.</param>
        /// <param name="gameBuild">Game build.</param>
        public void SetControllers(IHttpController http, string gameUuid, int gameBuild)
        {
            // set our temp storage
            _http = http;
            // Both go into every login URL as the app and v query parameters, so they must be set
            // before the first login.
            _gameUuid = gameUuid;
            _gameBuild = gameBuild;
        }

        /// <summary>
        /// Login with username and password on server, and report result to class delegates
        /// gameUuid and gameBuild are hardcoded as query parameters to the login url, just after unity=1
        /// </summary>
        /// <param name="username">Username of user (email ofcourse)</param>
        /// <param name="password">Password of user (as enetered in signup)</param>
        /// <param name="scope">scope of entities. Read, Read-Write, or none.</param>
        /// <param name="type">type of login event (install or player)</param>
        private void Login(string username, string password, string scope, int type)
        {
            // If SetControllers was not called first, no request is sent and no event fires; only
            // a warning is logged.
            if(_http != null && _loginBusy[type] == false)
            {
                // make a query string saver url
                // this is LoginUrl + data.

                string url = LoginEndPoint + ((LoginEndPoint.Contains("?")) ? "&unity=1" : "?unity=1");
                url = url + "&app=" + _gameUuid + "&v=" + _gameBuild;

                string grantType = "password";

                // set up post body
                WWWForm form = new WWWForm();

                // login form data
                form.AddField("scope", scope);
                form.AddField("grant_type", grantType);
                form.AddField("password", password);
                form.AddField("username", username);

                // wait for the response, handle it and fire off a login event.
                _loginBusy[type] = true;
                _http.Post(url, form.data, headers, (code, response) => HandleResponse(code, response, type, GRANT_TYPE_PASSWORD),
                    (code, response) => HandleError(code, response, type, GRANT_TYPE_PASSWORD));
            }
            else if(_http == null)
            {
                UnityEngine.Debug.LogWarning("Http controller of oAuth (" + LoginEndPoint + ") not set!");
            }
        }
        private void Login(string refreshToken, string scope, int type)
        {
            if (_http != null && _loginBusy[type] == false)
            {
                // make a query string saver url
                // this is LoginUrl + data.

                string url = LoginEndPoint + ((LoginEndPoint.Contains("?")) ? "&unity=1" : "?unity=1");
                url = url + "&app=" + _gameUuid + "&v=" + _gameBuild;

                string grantType = "refresh_token";

                // set up post body
                WWWForm form = new WWWForm();

                // login form data
                form.AddField("scope", scope);
                form.AddField("grant_type", grantType);
                form.AddField("refresh_token", refreshToken);

                // wait for the response, handle it and fire off a login event.
                _loginBusy[type] = true;
                _http.Post(url, form.data, headers, (code, response) => HandleResponse(code, response, type, GRANT_TYPE_REFRESHTOKEN), 
                                                     (code, response) => HandleError(code, response, type, GRANT_TYPE_REFRESHTOKEN));
            }
            else if (_http == null)
            {
                UnityEngine.Debug.LogWarning("Http controller of oAuth (" + LoginEndPoint + ") not set!");
            }
        }

        // content type that we request in.
        private Dictionary<string, string> headers = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

        /// <summary>
        /// Handles an http response from http controller, and calls login event if nescessary
        /// </summary>
        /// <param name="code">response code (must 200 for oAuth)</param>
        /// <param name="response">response body (must contain all fields as specified in API documentation for OAuth)</param>
        /// <param name="type">type of event</param>
        /// <param name="grantType">type of request</param>
        private void HandleResponse(int code, string response, int type, string grantType)
        {
            // all responses from servers should be json.
            JSONObject json = JSONObject.Parse(response);

            // if the response is not json, or there is no json in the response body, we must fail the login event.
            if (json == null)
            {
                // A non-JSON body fails with code 0 and an empty message, which also logs the
                // generic warning in HandleError.
                HandleError(0, string.Empty, type, grantType);
            }
            // if there is a code and a message, it is an error response.
            else if(json.ContainsKey("code") && json.ContainsKey("message"))
            {
                // An error even though HTTP succeeded; the body's "code" becomes the failure code.
                HandleError((int)json.GetNumber("code"), json.GetString("message"), type, grantType);
            }
            else
            {
                // oauth standard must have a token type of bearer.
                if(json.GetString("token_type") != "bearer")
                {
                    UnityEngine.Debug.LogWarning("OAuth server returned unexpected token type: " + json.GetString("token_type"));

                    _loginBusy[type] = false;
                    // Code 0, as OAuthRequest reports a wrong token type.
                    FireLoginFailedEvent(type, 0, "OAuth server returned unexpected token type: " + json.GetString("token_type"), grantType);

                    return;
                }

                string accessToken = json.GetString("access_token");
                string refreshToken = json.GetString("refresh_token");
                string scope = json.GetString("scope");
                // Expiry counts from when the response is handled, e.g. expires_in 3600 gives
                // UtcNow plus one hour. The cast drops any fraction.
                DateTime expire = DateTime.UtcNow.AddSeconds((int)json.GetNumber("expires_in"));

                // Below, the busy flag is cleared before the success event, so a handler may start
                // another login of the same type.
                AccessToken token = new AccessToken(accessToken, scope, expire);

                // set the busy flag off for this login type
                _loginBusy[type] = false;
                // and report a successful login
                FireLoginEvent(type, token, refreshToken, grantType);
            }
        }

        /// <summary>
        /// Handles an http error, which is a fail result to the login event.
        /// </summary>
        /// <param name="code">Response code</param>
        /// <param name="message">Response message</param>
        /// <param name="type">Type of event</param>
        /// <param name="grantType">Type of request</param>
        private void HandleError(int code, string message, int type, string grantType)
        {
            // An empty message, such as from a non-JSON body, only adds a generic warning. The
            // failure event still fires, after the busy flag is cleared, so a handler can retry at
            // once.
            if(string.IsNullOrEmpty(message))
            {
                UnityEngine.Debug.LogWarning("Unknown error when connecting to OAuth server");
            }

            // reset the busy flag.
            _loginBusy[type] = false;

            // fire a fail event.
            FireLoginFailedEvent(type, code, message, grantType);
        }
    }






    /// <summary>
    /// OAuth request class which logs in with the oauth server.
    /// Deprecated.
    /// </summary>
    [System.Obsolete]
    public class OAuthRequest : ICoroutineTask, ICoroutineTask<OAuthRequest.OAuthResponse>
    {
        /// <summary>
        /// Shared by all instances, with one entry per endpoint URL and credentials. If the same
        /// login is still running, the constructor takes it over instead of sending its own; a
        /// login with other credentials sends its own. Finished entries stay until the next
        /// request with that key replaces them.
        /// </summary>
        private static Dictionary<string, HttpRequest> _busy = new Dictionary<string, HttpRequest>();

        private HttpRequest _request;

        public static OAuthRequest LoginPassword(string endPoint, string username, string password, string scope)
        {
            return new OAuthRequest(endPoint, username, password, scope);
        }
        public static OAuthRequest LoginRefreshToken(string endPoint, string refreshToken, string scope)
        {
            return new OAuthRequest(endPoint, refreshToken, scope);
        }

        private OAuthRequest(string endPoint, string username, string password, string scope)
        {
            string key = endPoint + "\n" + scope + "\n" + username + "\n" + password;
            if (IsBusy(key))
            {
                _request = _busy[key];
            }
            else
            {
                string url = endPoint + (endPoint.Contains("?") ? "&unity=1" : "?unity=1");
                string grantType = "password";

                WWWForm form = new WWWForm();
                form.AddField("scope", scope);
                form.AddField("grant_type", grantType);
                form.AddField("password", password);
                form.AddField("username", username);

                Dictionary<string, string> headers = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

                _request = HttpRequest.Post(url, form.data, headers);
                _busy[key] = _request;
            }
        }

        private OAuthRequest(string endPoint, string refreshToken, string scope)
        {
            string key = endPoint + "\n" + scope + "\n" + refreshToken;
            if (IsBusy(key))
            {
                _request = _busy[key];
            }
            else
            {
                string url = endPoint + (endPoint.Contains("?") ? "&unity=1" : "?unity=1");
                string grantType = "refresh_token";

                WWWForm form = new WWWForm();
                form.AddField("scope", scope);
                form.AddField("grant_type", grantType);
                form.AddField("refresh_token", refreshToken);

                Dictionary<string, string> headers = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

                _request = HttpRequest.Post(url, form.data, headers);
                _busy[key] = _request;
            }
        }

        // translate from response to more specific response type

        public bool IsDone
        {
            get { return _request.IsDone; }
        }
        public bool Running
        {
            get { return !_request.IsDone; }
        }
        public OAuthResponse Value
        {
            get
            {
                return Response;
            }
        }

        /// <summary>
        /// Computed on every read. The body is parsed again and a new AccessToken is built whose
        /// expiry counts from the moment of the read, not from when the reply arrived. Read it once
        /// and keep the result if the expiry matters.
        /// </summary>
        public OAuthResponse Response
        {
            get
            {
                if (_request.Response.Code == HttpCodes.HTTP_OK)
                {
                    var data = _request.Response.Data;
                    var json = JSONObject.Parse(data);

                    // Code 0 here and for a wrong token type is the same code a reply without a
                    // status gives. Callers cannot tell these apart, and CoLoginPlayer handles all
                    // of them by keeping the stored refresh token.
                    if(json == null)
                    {
                        return new OAuthResponse { Code = 0, Error = "Server returned invalid json", ErrorCode = 0};
                    }
                    else if (json.ContainsKey("code") && json.ContainsKey("message"))
                    {
                        // A successful HTTP reply can still carry an error. A body with both
                        // "code" and "message" reports the body's code, and ErrorCode is read from
                        // the body's "error" field.
                        return new OAuthResponse { Code = (int)json.GetNumber("code"), Error = json.GetString("message"), ErrorCode = (int)json.GetNumber("error") };
                    }
                    else if (json.GetString("token_type") != "bearer")
                    {
                        return new OAuthResponse { Code = 0, Error = "OAuth server returned unexpected token type: " + json.GetString("token_type") };
                    }
                    else
                    {
                        string accessToken = json.GetString("access_token");
                        string refreshToken = json.GetString("refresh_token");
                        string scope = json.GetString("scope");
                        // The cast drops fractions, e.g. expires_in 3599.9 gives an expiry 3599
                        // seconds after this read.
                        DateTime expire = DateTime.UtcNow.AddSeconds((int)json.GetNumber("expires_in"));

                        AccessToken token = new AccessToken(accessToken, scope, expire);

                        return new OAuthResponse { Code = HttpCodes.HTTP_OK, AccessToken = token, RefreshToken = refreshToken, Scope = scope };
                    }
                }
                else
                {
                    return new OAuthResponse { Code = _request.Response.Code, Error = "no internet :" + _request.Response.Data, ErrorCode = 0 };
                }
            }
        }
        /// <summary>
        /// The request keeps running and stays in _busy until it finishes.
        /// </summary>
        public void Stop()
        {
            Debug.LogWarning("Cannot stop a WWW request task!");
        }
        /// <summary>
        /// There is nothing to rethrow here. Failures show only through Response.Code and
        /// Response.Error.
        /// </summary>
        public void CheckForException()
        {
            // do nothing, should be handled by the caller
            return;
        }
        public object YieldUntilDone()
        {
            return _request.YieldUntilDone();
        }

        [System.Obsolete("Use OAuthRequest.IsDone", false)]
        public bool isDone()
        {
            return _request.IsDone;
        }

        [System.Obsolete("Use OAuthRequest.YieldUntilDone", false)]
        public IEnumerator Wait()
        {
            // Check if some other process has completed our request.
            while (IsDone == false)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Only an unfinished request counts. A completed entry for the key is ignored and gets
        /// overwritten.
        /// </summary>
        private bool IsBusy(string key)
        {
            return _busy.ContainsKey(key) && _busy[key].IsDone == false;
        }

        public class OAuthResponse
        {
            // fields from Json encoded response body.
            public AccessToken AccessToken { get; set; }
            public string RefreshToken { get; set; }
            public string Scope { get; set; }

            // the server code and message, in case of error.
            public int Code { get; set; }
            public string Error { get; set; }
            public int ErrorCode { get; set; }
        }
    }














    /// <summary>
    /// Quanotro controller.
    /// Deprecated. Is no longer handling data or json ... this should moved to the caller, because it makes it more compatible with the rest of platform.
    /// Also no longer supports installs. The rest of the platform is now install-based, so this class should move into a consumer's POV.
    /// </summary>
    [System.Obsolete]
    public class QuanoTroController : IQuanoTroController
    {
        /// <summary>
        /// Names the stored dictionary that holds every key below. Changing a key string makes its
        /// getter return an empty value where a stored one existed.
        /// </summary>
        public const string StorageKey = "quanoTroController";
        public const string RefreshTokenKey = "refreshToken2";
        public const string AccessTokenKey = "accessToken";
        public const string InstallUuidKey = "installUuid";
        public const string PlayerUuidKey = "playerUuid";
        public const string InstallSecretKey = "installSecret";
        /// <summary>
        /// Also used as the JSON field name when reading the link response, so renaming it changes
        /// what CoLinkInstallToPlayerName parses.
        /// </summary>
        public const string PlayerNameKey = "playerName";

        private const string ServerUrl = "https://accounts.example";

        private const string LoginUrl      = "https://accounts.example/login/accounts";
        private const string InstallsCall  = "{0}/installs";
        private const string AccountsCall  = "{0}/accounts?access_token={1}";
        private const string LinkInstallCall = "{0}/installs/link/{1}?access_token={2}";


        private MonoBehaviour _runner;

        private string        _quanoTroGameId;
        private int           _buildVersion;

        private AccessToken   _installAccessToken;
        private AccessToken   _playerAccessToken;

        private bool          _creatingInstall = false;
        /// <summary>
        /// Keeps a second CoCreatePlayerName from running while one is in flight. Every path that
        /// finishes clears it.
        /// </summary>
        private bool          _creatingPlayer  = false;

        public QuanoTroController(MonoBehaviour runner, string quanoTroGameId, int buildVersion)
        {
            _runner = runner;
            _quanoTroGameId = quanoTroGameId;
            _buildVersion = buildVersion;
        }

        public event Action<bool, string, int> CreateInstallEvent;
        public event Action<bool, string, int> CreatePlayerEvent;
        public event Action<bool, string, int> LinkEvent;
        public event Action<bool, string, int> PlayerLoginEvent;
        public event Action                    LoginLostEvent;

        protected void FireLinkEvent(bool success, string message, int errorCode)
        {
            if(LinkEvent != null)
            {
                LinkEvent(success, message, errorCode);
            }
        }

        protected void FireCreateInstallEvent(bool success, string message, int errorCode)
        {
            if(CreateInstallEvent != null)
            {
                CreateInstallEvent(success, message, errorCode);
            }
        }

        protected void FireCreatePlayerEvent(bool success, string message, int errorCode)
        {
            if(CreatePlayerEvent != null)
            {
                CreatePlayerEvent(success, message, errorCode);
            }
        }

        protected virtual void FirePlayerLoginEvent(bool success, string message, int errorCode)
        {
            if(PlayerLoginEvent != null)
            {
                PlayerLoginEvent(success, message, errorCode);
            }
        }

        protected virtual void FireLoginLostEvent()
        {
            if(LoginLostEvent != null)
            {
                LoginLostEvent();
            }
        }

        #region Public Properties

        /// <summary>
        /// Both must be non-empty. A failed link clears PlayerUuid but not PlayerName, so this
        /// turns false.
        /// </summary>
        public bool IsLinkedToPlayerName {
            get {
                return !string.IsNullOrEmpty(PlayerUuid) && !string.IsNullOrEmpty(PlayerName);
            }
        }

        /// <summary>
        /// Only the stored refresh token counts; an expired or missing access token does not make
        /// this false.
        /// </summary>
        public bool IsPlayerLoggedIn {
            get {
                return !string.IsNullOrEmpty(RefreshToken);
            }
        }

        public bool IsInstallRegistered {
            get {
                return !string.IsNullOrEmpty(InstallSecret) && !string.IsNullOrEmpty(InstallUuid);
            }
        }

        public string InstallUuid {
            get {
                // Reading a missing key stores an empty string under it, so this and the other
                // getters return "" rather than null until a value is set.
                if(!storage.ContainsKey(InstallUuidKey))
                {
                    storage[InstallUuidKey] = string.Empty;
                }

                return (string)storage[InstallUuidKey];
            }
            private set {
                storage[InstallUuidKey] = value;
            }
        }

        public string InstallSecret {
            get {
                
                if(!storage.ContainsKey(InstallSecretKey))
                {
                    storage[InstallSecretKey] = string.Empty;
                }
                
                return (string)storage[InstallSecretKey];
            }
            private set {
                storage[InstallSecretKey] = value;
            }
        }

        public string PlayerUuid {
            get {

                if(!storage.ContainsKey(PlayerUuidKey))
                {
                    storage[PlayerUuidKey] = string.Empty;
                }

                return (string)storage[PlayerUuidKey];
            }
            private set {
                storage[PlayerUuidKey] = value;
            }
        }

        public string PlayerName {
            get {

                if(!storage.ContainsKey(PlayerNameKey))
                {
                    storage[PlayerNameKey] = string.Empty;
                }

                return (string)storage[PlayerNameKey];
            }
            private set {
                storage[PlayerNameKey] = value;
            }
        }


        private bool HasPlayerAccessToken {
            get {
                return _playerAccessToken != null && _playerAccessToken.hasExpired == false;
            }
        }

        private bool HasInstallAccessToken {
            get {
                return _installAccessToken != null && _installAccessToken.hasExpired == false;
            }
        }

        private string DeviceVendorId {
            get {
                return SystemInfo.deviceUniqueIdentifier;
            }
        }

        /// <summary>
        /// Looked up on every access; all stored credentials are read and written through this
        /// dictionary.
        /// </summary>
        private Dictionary<string, object> storage {
            get {
                return IXBERO.Storage.Storage.Get(IXBERO.Storage.StorageLifecycle.Forever).GetDictionary(StorageKey);
            }
        }

        private string RefreshToken {
            get {
                if(!storage.ContainsKey(RefreshTokenKey))
                {
                    storage[RefreshTokenKey] = string.Empty;
                }

                return (string)storage[RefreshTokenKey];
            }
            set {
                storage[RefreshTokenKey] = value;
            }
        }

        #endregion

        #region Public Methods

        public bool IsValidPlayername(string playername)
        {
            // Accepts 3 to 25 characters with none of { } ( ) [ ]. For example, "ab" and "abc(1)"
            // fail and "abc" passes.
            return !string.IsNullOrEmpty(playername) && playername.Length > 2 && playername.Length <= 25 && playername.IndexOfAny("{}()[]".ToCharArray()) == -1;
        }

        public bool IsValidPassword(string password)
        {
            // At least 5 characters; "abcd" fails and "abcde" passes.
            return !string.IsNullOrEmpty(password) && password.Length > 4;
        }

        /// <summary>
        /// log out the player from the game
        /// clear player 
        /// </summary>
        public void LogOutPlayer() 
        {
            // PlayerUuid and PlayerName stay stored, so IsLinkedToPlayerName is unchanged by
            // logout.
            _playerAccessToken = new AccessToken();
            RefreshToken = string.Empty;
        }

        /// <summary>
        /// logout player and install on game
        /// </summary>
        public void ClearInstall() 
        {
            // PlayerName is left in storage, but clearing PlayerUuid makes IsLinkedToPlayerName
            // false.
            LogOutPlayer();
            InstallUuid = string.Empty;
            InstallSecret = string.Empty;
            PlayerUuid = string.Empty;
        }

        public ICoroutineTask RegisterInstall()
        {
            return new UnityCoroutineTask(CoRegisterInstall(), _runner);
        }

        public ICoroutineTask CreatePlayerName(string username, string password)
        {
            return new UnityCoroutineTask(CoCreateAndLogin(username, password), _runner);
        }

        public ICoroutineTask LinkToPlayerName(string username, string password)
        {
            return new UnityCoroutineTask(CoLoginAndLink(username, password), _runner);
        }

        #endregion

        #region Internal Logic

        private ICoroutineTask LoginInstall(string installUuid, string installSecret)
        {
            return new UnityCoroutineTask(CoLoginInstall(installUuid, installSecret), _runner);
        }

        /// <summary>
        /// Sends nothing while a valid install token is held, so the task then completes at once.
        /// </summary>
        private IEnumerator CoLoginInstall(string installUuid, string installSecret)
        {
            // technically, we should only be doing one logout at a time, but lets throttle just in case (or else, will potentially mix "get/post" and "post/get" requests
            if(HasInstallAccessToken == false)
            {
                string scope = "read-write";
                // The install uuid and secret go out as username and password of a password grant.
                var request = OAuthRequest.LoginPassword(LoginUrl, installUuid, installSecret, scope);

                yield return request.YieldUntilDone(); 
                // A no-op for OAuthRequest; the outcome is read from Response.Code.
                request.CheckForException();

                if(request.Response.Code == HttpCodes.HTTP_OK)
                {
                    // assume things are ok if we get a response
                    _installAccessToken = request.Response.AccessToken;
                }
                else
                {
                    // treat any error as if we are not logged in
                    _installAccessToken = new AccessToken();

                    // Only a body code 404 with error 408 is logged as a warning instead of an
                    // error. The exception is thrown either way.
                    if(request.Response.Code == 404 && request.Response.ErrorCode == 408)
                    {
                        Debug.LogWarning("Install not found (" + request.Response.Error + "). Will create a new one");
                    }
                    else
                    {
                        Debug.LogError("install login failed: " + request.Response.Error);
                    }

                    // The exception carries the response code as HttpCode and the body's "error"
                    // field as ErrorCode.
                    throw new QuanoTroException(request.Response.Error, request.Response.Code, request.Response.ErrorCode);
                }
            }
        }

        private ICoroutineTask LoginPlayer(string playerRefreshToken)
        {
            return new UnityCoroutineTask(CoLoginPlayer(playerRefreshToken), _runner);
        }

        private IEnumerator CoLoginPlayer(string playerRefreshToken)
        {
            string scope = "read-write";
            var request = OAuthRequest.LoginRefreshToken(LoginUrl, playerRefreshToken, scope);

            yield return request.YieldUntilDone(); 
            request.CheckForException();

            if (request.Response.Code == HttpCodes.HTTP_OK)
            {
                _playerAccessToken = request.Response.AccessToken;
                // The refresh token from the reply replaces the stored one.
                RefreshToken = request.Response.RefreshToken;
            }
            else
            {
                _playerAccessToken = new AccessToken();

                // A non-zero code counts as a rejected refresh token: it is cleared and
                // LoginLostEvent fires. Code 0 (no status, bad JSON or wrong token type) keeps the
                // stored token, so a later try can reuse it.
                if (request.Response.Code != 0)
                {
                    RefreshToken = string.Empty;
                    FireLoginLostEvent();
                }
                else
                {
                    Debug.LogWarning("Failed to login with refresh token. No internet? (" + request.Response.Error + ")");
                }

                throw new QuanoTroException(request.Response.Error, request.Response.Code, request.Response.ErrorCode);
            }
        }

        /// <summary>
        /// Order matters. Install login needs the credentials stored by registration, and
        /// CreatePlayer puts the install token from step 2 into its URL. When a valid install token
        /// is already held, step 2 sends nothing and that token is used.
        /// </summary>
        private IEnumerator CoCreateAndLogin(string username, string password)
        {
            // Step 1.) Register Install if its not registered
            if(IsInstallRegistered == false)
            {
                var reg = RegisterInstall();

                yield return reg.YieldUntilDone();
                reg.CheckForException();
            }

            // Step 2.) Login with install
            if(HasInstallAccessToken == false)
            {
                var log = LoginInstall(InstallUuid, InstallSecret);

                yield return log.YieldUntilDone();
                log.CheckForException();
            }

            // Step 3.) Create player
            var create = CreatePlayer(_installAccessToken, username, password);

            yield return create.YieldUntilDone();
            create.CheckForException();

            // True only if CreatePlayer stored a non-empty uuid and name. The player then logs in
            // with the chosen name as username.
            if(IsLinkedToPlayerName)
            {
                var log = LoginPlayer(username, password);

                yield return log.YieldUntilDone();
                log.CheckForException();
            }
        }

        private ICoroutineTask LoginPlayer(string username, string password)
        {
            return new UnityCoroutineTask(CoLoginPlayer(username, password), _runner);
        }

        private IEnumerator CoLoginPlayer(string username, string password)
        {
            string scope = "read-write";
            var request = OAuthRequest.LoginPassword(LoginUrl, username, password, scope);

            yield return request.YieldUntilDone(); 
            request.CheckForException();

            if (request.Response.Code == HttpCodes.HTTP_OK)
            {
                _playerAccessToken = request.Response.AccessToken;
                // Stored before the event fires, so handlers already see IsPlayerLoggedIn as true.
                RefreshToken = request.Response.RefreshToken;

                FirePlayerLoginEvent(true, "Login successful", request.Response.ErrorCode);
            }
            else
            {
                _playerAccessToken = new AccessToken();

                // Same split as the refresh-token login: a non-zero code clears the stored refresh
                // token and code 0 keeps it. No LoginLostEvent fires here, only PlayerLoginEvent
                // with success false.
                if (request.Response.Code != 0)
                {
                    RefreshToken = string.Empty;

                    FirePlayerLoginEvent(false, request.Response.Error, request.Response.ErrorCode);
                }
                else
                {
                    FirePlayerLoginEvent(false, "No internet?", 0);
                }

                throw new QuanoTroException(request.Response.Error, request.Response.Code, request.Response.ErrorCode);
            }
        }

        private IEnumerator CoLoginAndLink(string username, string password)
        {
            // Step 1.) Register Install if its not registered
            if(IsInstallRegistered == false)
            {
                var reg = RegisterInstall();
                
                yield return reg.YieldUntilDone();
                reg.CheckForException();
            }

            // Step 2.) Login with player email and password
            var log = LoginPlayer(username, password);

            yield return log.YieldUntilDone();
            log.CheckForException();

            // Step 3.) link player email username to game using install if link doesnt match
            if(PlayerName != username)
            {
                // This is an ordinal, case-sensitive comparison, so "Bob" against a stored "bob"
                // relinks. An empty stored name always differs, so a first link always runs. When
                // the names match, no link call is made.
                Debug.LogWarning("Game already linked to other player! Relinking to new player name.");

                // Uses the player token just set by step 2. The link authenticates with that token
                // and the install secret, so no install login is needed.
                var link = LinkInstallToPlayerName(_playerAccessToken, InstallUuid, InstallSecret);

                yield return link.YieldUntilDone();
                link.CheckForException();
            }
        }

        private IEnumerator CoRegisterInstall()
        {
            // Returns without a request or CreateInstallEvent when both secret and uuid are
            // already stored.
            if(IsInstallRegistered)
            {
                Debug.LogWarning("This install is allready registered. Doing thing!");
                yield break;
            }

            // new install call,
            string url = string.Format(InstallsCall, ServerUrl);
            JSONValue json = jsonInstall();

            var request = ApiRequest.Post(url, json, _buildVersion.ToString(), _quanoTroGameId);

            yield return request.YieldUntilDone(); 
            request.CheckForException();

            if (request.Response.Code == HttpCodes.HTTP_OK)
            {
                var response = request.Response.Data;

                if (response.Type == JSONValueType.Object)
                {
                    var obj = response.Obj;

                    InstallSecret = obj.GetString("secret");
                    // The reply's "sagId" becomes InstallUuid; both values are stored before the
                    // event fires.
                    InstallUuid = obj.GetString("sagId");

                    FireCreateInstallEvent(true, "Register successful", request.Response.ErrorCode);
                }
                else
                {
                    Debug.LogError(url + " returned " + response.Type.ToString() + " but was expecting " + JSONValueType.Object.ToString());
                    throw new QuanoTroException("Server returned unexpected json!", 0, 0);
                }
            }
            else
            {
                FireCreateInstallEvent(false, request.Response.Error, request.Response.ErrorCode);
                throw new QuanoTroException(request.Response.Error, request.Response.Code, request.Response.ErrorCode);
            }
        }

        private ICoroutineTask CreatePlayer(AccessToken installAccessToken, string username, string password)
        {
            return new UnityCoroutineTask(CoCreatePlayerName(installAccessToken, username, password), _runner);
        }

        private IEnumerator CoLinkInstallToPlayerName(AccessToken playerAccessToken, string installUuid, string installSecret)
        {
            // Link install to playername with player credentials, install uuid and secret
            string url = string.Format(LinkInstallCall, ServerUrl, installUuid, playerAccessToken.Token);
            JSONValue json = new JSONValue(new JSONObject{ {"install_secret", new JSONValue(installSecret)} });

            var request = ApiRequest.Post(url, json, _buildVersion.ToString(), _quanoTroGameId);

            yield return request.YieldUntilDone(); 
            request.CheckForException();

            if (request.Response.Code == HttpCodes.HTTP_OK)
            {
                var response = request.Response.Data;

                if (response.Type == JSONValueType.Object)
                {
                    // Missing or non-string fields become empty strings rather than failing.
                    PlayerUuid = JSONParse.StringField(response.Obj, "accountUuid", string.Empty);
                    PlayerName = JSONParse.StringField(response.Obj, PlayerNameKey, string.Empty);

                    FireLinkEvent(true, "Register successful", request.Response.ErrorCode);
                }
                else
                {
                    PlayerUuid = string.Empty;
                    Debug.LogError(url + " returned " + response.Type.ToString() + " but was expecting " + JSONValueType.Object.ToString());
                    throw new QuanoTroException("Server returned unexpected json!", 0, 0);
                }
            }
            else
            {
                // PlayerUuid is cleared on every failure, so IsLinkedToPlayerName turns false.
                PlayerUuid = string.Empty;
                Debug.LogWarning("Server error(" + request.Response.Code + "): " + request.Response.Error);
                FireLinkEvent(false, request.Response.Error, request.Response.ErrorCode);
                throw new QuanoTroException(request.Response.Error, request.Response.Code, request.Response.ErrorCode);
            }
        }

        private IEnumerator CoCreatePlayerName(AccessToken installAccessToken, string username, string password)
        {
            // A call made while another is running throws at once, with no request and no
            // CreatePlayerEvent.
            if(_creatingPlayer == false)
            {
                _creatingPlayer = true;

                string url = string.Format(AccountsCall, ServerUrl, installAccessToken.Token);
                // Sends an empty email and no subscription; only username and password come from
                // the caller.
                JSONValue json = jsonPlayer(username, password, string.Empty, false);

                var request = ApiRequest.Post(url, json, _buildVersion.ToString(), _quanoTroGameId);
                
                yield return request.YieldUntilDone(); 
                request.CheckForException();

                if (request.Response.Code == HttpCodes.HTTP_OK)
                {
                    var response = request.Response.Data;
                    // Null means the body could not be read as player data. The flag is cleared
                    // before the throw so a later call can run.
                    var data = PlayerNameData.fromJson(response);

                    if (data != null)
                    {
                        PlayerUuid = data.Sauid;
                        PlayerName = data.Username;
                        _creatingPlayer = false;

                        FireCreatePlayerEvent(true, "Created new playername successfully", request.Response.ErrorCode);
                    }
                    else
                    {
                        Debug.LogError(url + " returned " + response.Type.ToString() + " but was expecting " + JSONValueType.Object.ToString());
                        _creatingPlayer = false;
                        throw new QuanoTroException("Server returned unexpected json!", 0, 0);
                    }
                }
                else
                {
                    // Code 0 is the case with no status; both branches fire the failure event and
                    // throw.
                    if (request.Response.Code == 0)
                    {
                        Debug.Log("No internet!");
                    }
                    else
                    {
                        Debug.LogWarning("Server error(" + request.Response.Code + "): " + request.Response.Error);
                    }

                    _creatingPlayer = false;
                    FireCreatePlayerEvent(false, request.Response.Error, request.Response.ErrorCode);
                    throw new QuanoTroException(request.Response.Error, request.Response.Code, request.Response.ErrorCode);
                }

                _creatingPlayer = false;
            }
            else
            {
                Debug.LogWarning("Cannot create new playername! Already busy creating one.");
                throw new QuanoTroException("Already busy creating a new Playername!", 0, 0);
            }
        }

        private ICoroutineTask LinkInstallToPlayerName(AccessToken playerAccessToken, string installUuid, string installSecret)
        {
            return new UnityCoroutineTask(CoLinkInstallToPlayerName(playerAccessToken, installUuid, installSecret), _runner);
        }

        #endregion

        #region Json Serializer

        private JSONValue jsonInstall()
        {
            // DeviceVendorId is SystemInfo.deviceUniqueIdentifier, read at the time of the call.
            return new JSONValue(new JSONObject{ {"gameId",   new JSONValue(_quanoTroGameId)},
                                                 {"deviceVendorId", new JSONValue(DeviceVendorId)},
                                                 {"deviceInfo", jsonDeviceInfo()} });
        }

        private JSONValue jsonPlayer(string username, string password, string email, bool aweber)
        {
            return new JSONValue(new JSONObject{ {"username", new JSONValue(username)},
                                                 {"email",    new JSONValue(email)},
                                                 {"password", new JSONValue(password)},
                                                 {"aweberSubscription", new JSONValue(aweber)}});
        }

        private JSONValue jsonDeviceInfo()
        {
            return new JSONValue(new JSONObject{ {"devicePlatform", new JSONValue(Application.platform.ToString())},
                                                 {"deviceHardware", new JSONValue(SystemInfo.deviceModel)},
                                                 {"deviceOs",       new JSONValue(SystemInfo.operatingSystem)},
                                                 {"deviceType",     new JSONValue(SystemInfo.deviceType.ToString())}});
        }

        #endregion
    }

}
