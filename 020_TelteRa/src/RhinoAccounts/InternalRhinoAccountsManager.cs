/*
 * Runs a browser-based OAuth2/OpenID Connect sign-in against the Rhino Accounts endpoints and
 * keeps the resulting tokens in a per-user cache file encrypted with ProtectedData. The public
 * token operations only work inside ExecuteProtectedCodeAsync or ExecuteProtectedCode, which put
 * the delegate's method and a fresh SecretKey into shared static fields. Each operation passes
 * that key to _GetCallingAssembly, which checks it and returns the assembly declaring the
 * delegate, and cache entries are matched by that assembly plus client id. GetAuthTokensAsync
 * picks a loopback redirect URI, listens on it, opens the authorization URL in the system browser,
 * trades the returned code for tokens and rewrites the cache. The other methods read, refresh or
 * revoke cached entries through the same read and write helpers.
 */
using Eto.Forms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

using TelteRa.Network;

using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Runtime;
using Rhino.Runtime.RhinoAccounts;
using Rhino.UI;
using Rhino.UI.Runtime;
using HostUtils = Rhino.Runtime.HostUtils;

namespace TelteRa.RhinoAccounts
{
  public static class InternalRhinoAccountsManager
  {
    /// <summary>
    /// Path segments used by LicenseFolder; APP_COMPANY also names the fallback folder for the
    /// token cache.
    /// </summary>
    private const string APP_COMPANY = "TelteRa";
    private const string APP_NAME = "Rhinoceros";
    private const string APP_VERSION = "6.0";
    private const string APP_TITLE = "License Manager";
    private const string APP_FOLDER = "Licenses";

    /// <summary>
    /// Gives AppData\TelteRa\Rhinoceros\6.0\License Manager\Licenses, each part separated by the
    /// platform separator.
    /// </summary>
    public static string LicenseFolder()
    {
      var filename = new StringBuilder(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
      // Index 0 is the separator, placed before every segment, so the result is the AppData path
      // followed by six separator-prefixed parts, for example
      // "...\Roaming\<company>\Rhinoceros\6.0\License Manager\Licenses" on Windows.
      filename.AppendFormat("{0}{1}{0}{2}{0}{3}{0}{4}{0}{5}", Path.DirectorySeparatorChar, APP_COMPANY, APP_NAME, APP_VERSION, APP_TITLE, APP_FOLDER);
      return filename.ToString();
    }

    /// <summary>
    /// Recomputed on every access, so each read or write of the cache resolves the folder again.
    /// </summary>
    private static string _StoragePath
    {
      get
      {
        try
        {
          return Path.Combine(FileSettings.GetDataFolder(true), "ra_cache.txt");
        }
        catch // If SDK is not initialized throw exception (ApplicationSettings will do it in test cases)
        {
          // Used when the Rhino settings call throws. The cache then lives directly under AppData
          // in the company folder.
          return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), APP_COMPANY, "ra_cache.txt");
        }
      }
    }

    /// <summary>
    /// Authorization, token, userinfo and revocation endpoints of the same OAuth2 server. The
    /// authorization URL is opened in the browser, and the others are called with HttpClient.
    /// </summary>
    public const string RhinoAccountsAuthEndpoint = "https://accounts.rhino3d.com/oauth2/auth";
    public const string RhinoAccountsTokenEndpoint = "https://accounts.rhino3d.com/oauth2/token";
    public const string RhinoAccountsUserInfoEndpoint = "https://accounts.rhino3d.com/oauth2/userinfo";
    public const string RhinoAccountsRevokeEndpoint = "https://accounts.rhino3d.com/oauth2/revoke";

    /// <summary>
    /// Optional entropy passed to both ProtectedData.Protect and Unprotect. The two calls must use
    /// identical bytes, otherwise decryption throws CryptographicException and the readers report
    /// an empty cache.
    /// </summary>
    private static readonly byte[] _salt = Encoding.UTF8.GetBytes("CACHE_ENTROPY_PLACEHOLDER");
    /// <summary>
    /// Candidate loopback redirect URIs, tried in this order. Only those the default proxy bypasses
    /// are considered, and the first one the listener can bind to is used.
    /// </summary>
    private static readonly string[] _redirectURIs = new string[] {
      "http://127.0.0.1:1717/",
      "http://127.0.0.1:1718/",
      "http://127.0.0.1:1721/",
      "http://localhost:1717/",
      "http://localhost:1718/",
      "http://localhost:1721/",
    };
    /// <summary>
    /// Guards _action and _secretKey, which are always set together and cleared together.
    /// </summary>
    private static readonly object _actionLock = new object();
    /// <summary>
    /// Non-null while a protected block is running. Because the field is static, only one protected
    /// block can run per process at a time.
    /// </summary>
    private static MethodBase _action;
    private static SecretKey _secretKey;

    private static byte[] _GenerateRandomBytes(ushort length)
    {
      using (var crypto = new RNGCryptoServiceProvider())
      {
        var randomBytes = new byte[length];
        // GetNonZeroBytes fills every byte with a value from 1 to 255.
        crypto.GetNonZeroBytes(randomBytes);
        return randomBytes;
      }
    }

    private static string _GenerateRandomURLSafeString(ushort length)
    {
      // Base64URL = Base64 - ("+", "/", "=") + ("-", "_", nothing)
      return Convert.ToBase64String(_GenerateRandomBytes(length), Base64FormattingOptions.None).TrimEnd('=').Replace('+', '-').Replace('/', '_').Substring(0, length);
    }

    /// <summary>
    /// Builds a language tag from the culture, or from the current UI culture when none is given.
    /// For example, en-US gives "en-US" and the neutral culture "fr" gives "fr".
    /// </summary>
    private static string _GetLanguageId(CultureInfo cultureInfo = null)
    {
      if (cultureInfo == null) cultureInfo = Thread.CurrentThread.CurrentUICulture;

      RegionInfo regionInfo = null;
      // Neutral cultures have no region, so the country part is left off.
      if (!cultureInfo.IsNeutralCulture)
      {
        regionInfo = new RegionInfo(cultureInfo.LCID);
      }

      string country = regionInfo?.TwoLetterISORegionName?.ToUpper();
      string language = cultureInfo.TwoLetterISOLanguageName?.ToLower();

      // Falls back to "en" when no language code is available. The "-COUNTRY" part is appended
      // only when a region was found.
      return (language ?? "en") + (country == null ? "" : "-" + country);
    }

    private static StringWithQualityHeaderValue _AcceptLanguageHeader(CultureInfo cultureInfo = null)
    {
      return new StringWithQualityHeaderValue(_GetLanguageId(cultureInfo));
    }

    private static AuthenticationHeaderValue _BasicAuthenticationHeader(string username, string password)
    {
      // Standard Basic credentials: the UTF-8 bytes of "clientId:clientSecret" encoded in Base64.
      return new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password)));
    }

    private static void _OpenResourceWithSystem(string resource)
    {
      // Runs on the thread pool without being awaited, so the caller continues at once and any
      // exception stays inside the task.
      Task.Run(() => { Process.Start(resource); });
    }

    /// <summary>
    /// Builds "k=v&amp;k=v" with every key and value percent-escaped. Null or empty keys and keys
    /// with no values are skipped, and a key with several values is emitted once per value. For
    /// example, state "a b" becomes "state=a%20b".
    /// </summary>
    internal static string _ToQueryString(NameValueCollection nvc)
    {
      var sb = new StringBuilder();

      foreach (var key in nvc.Keys)
      {
        if (string.IsNullOrEmpty((string)key))
        {
          continue;
        }

        var values = nvc.GetValues((string)key);
        if (values == null)
        {
          continue;
        }

        foreach (var value in values)
        {
          // The '&' is added only when something has already been written, so there is no leading
          // separator.
          sb.Append(sb.Length == 0 ? "" : "&");
          sb.AppendFormat("{0}={1}", Uri.EscapeDataString((string)key), Uri.EscapeDataString((string)value));
        }
      }

      return sb.ToString();
    }

    /// <summary>
    /// Reverses _WriteCachedEntriesToDiskAsync: decodes the Base64 text, unprotects it for the
    /// current user with _salt, decodes the UTF-8 and deserializes the JSON list.
    /// </summary>
    private static List<CacheEntry> _ProcessReadCacheEntries(string encryptedEntriesAsString)
    {
      var entriesAsBytes = ProtectedData.Unprotect(Convert.FromBase64String(encryptedEntriesAsString), _salt, DataProtectionScope.CurrentUser);
      var decryptedEntries = Encoding.UTF8.GetString(entriesAsBytes);
      return JsonConvert.DeserializeObject<List<CacheEntry>>(decryptedEntries);
    }

    private static List<CacheEntry> _ReadCachedEntriesFromDisk(string storagePath)
    {
      try
      {
        return _ProcessReadCacheEntries(File.ReadAllText(storagePath, Encoding.UTF8));
      }
      catch (Exception e) when (e is IOException || e is JsonException || e is CryptographicException || e is ArgumentNullException || e is FormatException)
      {
        return new List<CacheEntry>();
      }
    }

    /// <summary>
    /// Asynchronous twin of _ReadCachedEntriesFromDisk, with the same exception filter and the same
    /// empty-list result.
    /// </summary>
    private static async Task<List<CacheEntry>> _ReadCachedEntriesFromDiskAsync(string storagePath)
    {
      try
      {
        using (var sr = new StreamReader(storagePath, Encoding.UTF8))
        {
          var sr_content = await sr.ReadToEndAsync().ConfigureAwait(false);
          return _ProcessReadCacheEntries(sr_content);
        }
      }
      catch (Exception e) when (e is IOException || e is JsonException || e is CryptographicException || e is ArgumentNullException || e is FormatException)
      {
        return new List<CacheEntry>();
      }
    }

    /// <summary>
    /// Replaces the whole file with the serialized, protected and Base64-encoded list. Callers
    /// therefore read the full list, change it and write all of it back.
    /// </summary>
    private static async Task _WriteCachedEntriesToDiskAsync(string storagePath, List<CacheEntry> cachedEntries)
    {
      var entriesAsString = JsonConvert.SerializeObject(cachedEntries);
      var encryptedString = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(entriesAsString),
                                                                          _salt,
                                                                          DataProtectionScope.CurrentUser));
      using (var sw = new StreamWriter(storagePath, false, Encoding.UTF8))
      {
        await sw.WriteAsync(encryptedString).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Copies _action and _secretKey under the lock and then checks them outside it. It throws when
    /// no protected block is running or when the key given is not the registered one. Otherwise it
    /// returns the assembly that declares the registered delegate's method, which is the identity
    /// cache entries are tied to.
    /// </summary>
    private static Assembly _GetCallingAssembly(SecretKey secretKey)
    {
      MethodBase action = null;
      SecretKey actionSecretKey = null;

      lock (_actionLock)
      {
        action = _action;
        actionSecretKey = _secretKey;
      }

      if (action == null) throw new InvalidOperationException("The method you are trying to call in " + nameof(InternalRhinoAccountsManager) + " must be called within the protected code passed to " + nameof(InternalRhinoAccountsManager) + ".ExecuteProtectedCodeAsync");
      if (!actionSecretKey.Equals(secretKey)) throw new InvalidOperationException("The secret key passed is incorrect. You must pass the secret key passed to your protected code in " + nameof(InternalRhinoAccountsManager) + ".ExecuteProtectedCodeAsync");

      return action.DeclaringType.Assembly;
    }

    /// <summary>
    /// Turns an error response body into an exception. A JSON object's error_description becomes
    /// the message, and every key is copied into Data. A body that is not JSON, or is the literal
    /// null, yields an exception with no message and an empty Data.
    /// </summary>
    public static RhinoAccountsServerException CreateRhinoAccountsServerException(string rawResponse)
    {
      RhinoAccountsServerException result;

      try
      {
        var res = JsonConvert.DeserializeObject<Dictionary<string, object>>(rawResponse);
        if (res == null) throw new JsonException("Response is null");

        if (res.ContainsKey("error_description"))
        {
          result = new RhinoAccountsServerException(res["error_description"]?.ToString(), null);
        }
        else
        {
          result = new RhinoAccountsServerException(null);
        }
        foreach (var k in res)
        {
          // Values whose type is serializable are stored as they are. Other values are stored as
          // their ToString text, and null stays null.
          result.Data[k.Key] = k.Value != null && k.Value.GetType().IsSerializable ? k.Value : k.Value?.ToString();
        }
      }
      catch (JsonException)
      {
        result = new RhinoAccountsServerException(null);
      }

      return result;
    }

    /// <summary>
    /// Creates a new SecretKey and registers the delegate's method and that key. If another block
    /// is already registered, it throws RhinoAccountsOperationInProgressException naming that
    /// block's assembly.
    /// </summary>
    public static async Task ExecuteProtectedCodeAsync(Func<SecretKey, Task> protectedCode)
    {
      var secretKey = new SecretKey();

      lock (_actionLock)
      {
        if (_action != null) throw new RhinoAccountsOperationInProgressException(_action.DeclaringType.Assembly, null);
        _action = protectedCode.Method;
        _secretKey = secretKey;
      }

      try
      {
        // Awaiting keeps the registration in place for the whole asynchronous body, so token calls
        // made after its awaits still pass _GetCallingAssembly.
        await protectedCode(secretKey);
      }
      finally
      {
        // Clears the registration even when the protected code throws, so a later call is not
        // blocked.
        lock (_actionLock)
        {
          _action = null;
          _secretKey = null;
        }
      }
    }

    /// <summary>
    /// Synchronous form of ExecuteProtectedCodeAsync with the same registration, conflict check and
    /// cleanup.
    /// </summary>
    public static void ExecuteProtectedCode(Action<SecretKey> protectedCode)
    {
      var secretKey = new SecretKey();

      lock (_actionLock)
      {
        if (_action != null) throw new RhinoAccountsOperationInProgressException(_action.DeclaringType.Assembly, null);
        _action = protectedCode.Method;
        _secretKey = secretKey;
      }

      try
      {
        protectedCode(secretKey);
      }
      finally
      {
        lock (_actionLock)
        {
          _action = null;
          _secretKey = null;
        }
      }
    }

    public static Tuple<OpenIDConnectToken, OAuth2Token> TryGetAuthTokens(string clientId, SecretKey secretKey)
    {
      // A null scope means an entry with any scope matches.
      return TryGetAuthTokens(clientId, null, secretKey);
    }

    /// <summary>
    /// Reads the cache synchronously and returns the first entry whose assembly and client id match
    /// the caller's. When a scope is given, the entry's scope must also be the same set, ignoring
    /// order and duplicates: ["email","openid"] matches {openid, email}. Returns null when nothing
    /// matches.
    /// </summary>
    public static Tuple<OpenIDConnectToken, OAuth2Token> TryGetAuthTokens(string clientId, IEnumerable<string> scope, SecretKey secretKey)
    {
      if (clientId == null) throw new ArgumentNullException(nameof(clientId));
      if (secretKey == null) throw new ArgumentNullException(nameof(secretKey));

      var callingAssembly = _GetCallingAssembly(secretKey);
      var storagePath = _StoragePath;

      var cachedEntries = _ReadCachedEntriesFromDisk(storagePath);

      var scopeHashSet = scope != null ? new HashSet<string>(scope) : null;
      foreach (var cachedEntry in cachedEntries)
      {
        if (callingAssembly.Equals(cachedEntry.GetAssembly()) && clientId == cachedEntry.ClientId)
        {
          if (scopeHashSet == null || scopeHashSet.SetEquals(cachedEntry.OAuth2Token.Scope))
          {
            return System.Tuple.Create(cachedEntry.OpenIDConnectToken, cachedEntry.OAuth2Token);
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Writes a page that sends the browser to redirectUri after 1000 ms and also shows a manual
    /// link with the localized text.
    /// </summary>
    private static void RenderRedirectHTML(Uri redirectUri, HttpListenerContext context)
    {
      // Doubled braces are string.Format escapes, so the script receives single braces around the
      // function body.
      var responseString = string.Format(@"
            <!doctype html>
            <html>
            <head>
              <meta charset=""utf-8"">
              <title>Rhinoceros</title>
            </head>
            <body style=""text-align: center; font-family: Lato, 'Helvetica Neue', Helvetica, Arial, sans-serif;"">
	            <p><a href='{0}' href>{1}</a></p>
            </body>
            <script>
              //This delay is important.
              setTimeout(function() {{ window.location.href = '{2}'; }}, 1000);
            </script>
            </html>
          ", redirectUri, Localization.LocalizeString("Please click here to continue if you are not automatically redirected.", 17), redirectUri);
      var buffer = Encoding.UTF8.GetBytes(responseString);
      context.Response.Headers.Add("Content-Type", "text/html");
      context.Response.ContentLength64 = buffer.Length;
      context.Response.OutputStream.Write(buffer, 0, buffer.Length);
    }

    private static void RenderHTML(string message, HttpListenerContext context)
    {
      // The message is concatenated rather than passed to string.Format, so the CSS braces need no
      // escaping. The message is inserted into the HTML exactly as given.
      var responseString = @"
            <!doctype html>
            <html>
            <head>
              <meta charset=""utf-8"">
              <title>Rhinoceros</title>
              <style>
  	            @keyframes fadeIn {
                    0% {opacity: 0.1;}
                    100% {opacity: 1;}
	              }
	
	              .fadeIn {
                      animation-duration: 5s;
		                  animation-name: fadeIn;
	              }
              </style>
            </head>
            <body style=""text-align: center; font-family: Lato, 'Helvetica Neue', Helvetica, Arial, sans-serif;"">
	            <div><img src=""https://media.vendor.example/media/2"" alt=""Rhinoceros"" style=""width: 256px; height: 256px;"" class=""fadeIn""></div>
	            <p>" + message + @"</p>
            </body>
            </html>
          ";
      var buffer = Encoding.UTF8.GetBytes(responseString);
      context.Response.Headers.Add("Content-Type", "text/html");
      context.Response.ContentLength64 = buffer.Length;
      context.Response.OutputStream.Write(buffer, 0, buffer.Length);
    }

    public static Task<Tuple<OpenIDConnectToken, OAuth2Token>> GetAuthTokensAsync(string clientId, string clientSecret, SecretKey secretKey, CancellationToken cancellationToken)
    {
      // Uses the default scopes openid, email, profile and groups, shows the progress dialog, and
      // sets no prompt, max age or progress reporter.
      return GetAuthTokensAsync(
        clientId: clientId,
        clientSecret: clientSecret,
        scope: new string[] { "openid", "email", "profile", "groups" },
        prompt: null,
        maxAge: null,
        showUI: true,
        progress: null,
        secretKey: secretKey,
        cancellationToken: cancellationToken
      );
    }

    public static Task<Tuple<OpenIDConnectToken, OAuth2Token>> GetAuthTokensAsync(string clientId, string clientSecret, IEnumerable<string> scope, string prompt, Int32? maxAge, bool showUI, IProgress<RhinoAccoountsProgressInfo> progress, SecretKey secretKey, CancellationToken cancellationToken)
    {
      // Uses no redirect callback, no second listen and no email hint.
      return GetAuthTokensAsync(
        clientId: clientId,
        clientSecret: clientSecret,
        scope: scope,
        prompt: prompt,
        maxAge: maxAge,
        showUI: showUI,
        progress: progress,
        redirectUriFn: null,
        keepListening: false,
        userEmail: null,
        secretKey: secretKey,
        cancellationToken: cancellationToken
      );
    }

    public static async Task<Tuple<OpenIDConnectToken, OAuth2Token>> GetAuthTokensAsync(string clientId, string clientSecret, IEnumerable<string> scope, string prompt, Int32? maxAge, bool showUI, IProgress<RhinoAccoountsProgressInfo> progress, Func<Uri, Tuple<OpenIDConnectToken, OAuth2Token>, CancellationToken, Task<Uri>> redirectUriFn, bool keepListening, string userEmail, SecretKey secretKey, CancellationToken cancellationToken)
    {
      // Parameters validation
      if (scope == null) throw new ArgumentNullException(nameof(scope));
      // Copying into a HashSet removes duplicate scopes and adds "openid" if it is missing. The
      // scope string in the URL follows the set's enumeration order.
      scope = new HashSet<string>(scope) { "openid" };    // Guarantee openid scope is there
      if (clientId == null) throw new ArgumentNullException(nameof(clientId));
      if (clientSecret == null) throw new ArgumentNullException(nameof(clientSecret));
      if (secretKey == null) throw new ArgumentNullException(nameof(secretKey));

      // Checks the key before any dialog, listener or network work starts.
      var callingAssembly = _GetCallingAssembly(secretKey);

      // Create progress info modal
      ProgressModal progressModal = null;

      // Create cancellation tokens
      var timedCts = new CancellationTokenSource(new TimeSpan(0, 10, 0));   // Timeout: 10 minutes
      // Listening and the token request stop on whichever comes first: the caller's token, the
      // 10-minute timer, or the dialog's Cancel button, which cancels timedCts.
      var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timedCts.Token);

      if (showUI)
      {
        // Invoke is synchronous, so progressModal is assigned before this method continues.
        Application.Instance.Invoke(() =>
        {
          progressModal = new ProgressModal(Localization.LocalizeString("Please Wait...", 9), true);

          // Switches the dialog to manual mode by showing the authorization URL, selecting it and
          // revealing the copy button.
          progressModal.BrowserDidntOpenButton.Click += delegate {
            progressModal.BrowserDidntOpenButton.Visible = false;
            progressModal.URLLabel.Visible = true;
            progressModal.URLLabel.SelectAll();
            progressModal.CopyButton.Visible = true;
            progressModal.MessageLabel.Text = Localization.LocalizeString("Copy and paste the URL below into your browser:", 10);
          };

          progressModal.CancelButton.Click += delegate {
            timedCts.Cancel();
          };
        });

        // ShowModal blocks until the dialog closes, so it is queued with AsyncInvoke and the
        // sign-in continues.
        Application.Instance.AsyncInvoke(() =>
        {
          progressModal.ShowModal(RhinoEtoApp.MainWindow);
        });
      }

      try
      {
        Tuple<OpenIDConnectToken, OAuth2Token> tokens = null;
        // A 64-character random value sent with the authorization request and checked on the
        // redirect, so a redirect that does not carry it is rejected.
        var state = _GenerateRandomURLSafeString(64);
        IWebProxy proxy = WebRequest.DefaultWebProxy;

        // Choose redirectURI, HttpListener without admin rights can only bind to localhosts's ports
        var redirectURIsEnabled = from x in _redirectURIs where proxy == null || proxy.IsBypassed(new System.Uri(x)) select x;
        // If the proxy handles every candidate URI, the browser could not reach the local
        // listener, so a proxy exception is thrown.
        if (redirectURIsEnabled.FirstOrDefault() == null)
        {
          throw new RhinoAccountsProxyException(null);
        }

        string chosenRedirectUri = null;
        // Tries the candidates in order and keeps the first one AsyncHttpServer reports as
        // bindable. If none can be bound, RhinoAccountsCannotListenException is thrown.
        foreach (var redirectURI in redirectURIsEnabled)
        {
          if (AsyncHttpServer.CanBindToPrefix(redirectURI))
          {
            chosenRedirectUri = redirectURI;
            break;
          }
        }

        if (chosenRedirectUri == null) throw new RhinoAccountsCannotListenException(null);

        // Retrieve current entries
        var entries = await _ReadCachedEntriesFromDiskAsync(_StoragePath).ConfigureAwait(false);

        // Define listening logic
        Func<HttpListenerContext, Task> processRequestAsYieldable = async context => {
          try
          {
            var requestQs = HttpUtility.ParseQueryString(context.Request.Url.Query);

            // A missing or different state fails the request with both values recorded in Data.
            if (requestQs.Get("state") != state)
            {
              throw new RhinoAccountsInvalidStateException(null) {
                Data = {
                  { "Request State", requestQs.Get("state") }, // Override `state` key
                  { "Inner State", state }
                }
              };
            }

            // The authorization server reports a denied or failed sign-in through an "error" query
            // parameter.
            if (requestQs.Get("error") != null)
            {
              throw new RhinoAccountsException(null)
              {
                Data = {
                  { "Error in Query String", requestQs.Get("error") }
                }
              };
            }

            var receivedCodeProgressInfo = new RhinoAccoountsProgressInfo(ProgressState.ReceivedRedirectCode);
            progress?.Report(receivedCodeProgressInfo);

            if (showUI)
            {
              // Hides the manual-URL controls and shows the received-code progress text.
              Application.Instance.Invoke(delegate
              {
                progressModal.URLLabel.Text = "";
                progressModal.BrowserDidntOpenButton.Visible = false;
                progressModal.URLLabel.Visible = false;
                progressModal.CopyButton.Visible = false;
                progressModal.MessageLabel.Text = receivedCodeProgressInfo.Description;
              });
            }

            // Make requests to OAuth2
            using (var client = Network.Proxy.CreateHttpClient())
            {
              try
              {
                // Exchange authentication code for tokens
                var content = new FormUrlEncodedContent(new[] {
                  new KeyValuePair<string, string>("code", requestQs.Get("code")),
                  new KeyValuePair<string, string>("redirect_uri", chosenRedirectUri),
                  new KeyValuePair<string, string>("grant_type", "authorization_code"),
                });
                // The redirect_uri sent here must equal the one in the authorization URL. The
                // client credentials go in a Basic header, and the code comes from the redirect's
                // query string.
                var request = new HttpRequestMessage(HttpMethod.Post, RhinoAccountsTokenEndpoint);
                request.Headers.Authorization = _BasicAuthenticationHeader(clientId, clientSecret);
                request.Headers.AcceptLanguage.Add(_AcceptLanguageHeader());
                request.Content = content;
                var response = await client.SendAsync(request, cts.Token).ConfigureAwait(false);
                // A non-success status becomes a RhinoAccountsServerException built from the
                // response body.
                if (!response.IsSuccessStatusCode)
                {
                  throw CreateRhinoAccountsServerException(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
                var res = JsonConvert.DeserializeObject<Dictionary<string, object>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                OpenIDConnectToken id_token = null;
                OAuth2Token access_token = null;
                // Both tokens are optional in the response. When access_token is present,
                // expires_in and scope are also read, and int.Parse throws if expires_in is not an
                // integer.
                if (res.ContainsKey("id_token"))
                {
                  id_token = new OpenIDConnectToken(
                      res["id_token"].ToString(), null
                    );
                }
                if (res.ContainsKey("access_token"))
                {
                  access_token = new OAuth2Token(
                    res["access_token"].ToString(),
                    int.Parse(res["expires_in"].ToString()),
                    res["scope"].ToString()
                  );
                }

                // Store tokens
                entries = await _ReadCachedEntriesFromDiskAsync(_StoragePath).ConfigureAwait(false);

                // The cache is read again because it may have changed while the user was in the
                // browser. The subject of the first entry is the account already stored, and the
                // name and email come from the first entries that have them.
                var currentSub = entries.FirstOrDefault()?.OpenIDConnectToken?.Sub;
                var currentName = entries.FirstOrDefault(x => x.OpenIDConnectToken?.Name != null)?.OpenIDConnectToken?.Name;
                var currentEmail = entries.FirstOrDefault(x => x.OpenIDConnectToken?.Emails?.FirstOrDefault() != null)?.OpenIDConnectToken?.Emails?.FirstOrDefault();
                // Signing in as a different subject than the cached account is refused, so the
                // cache never holds tokens for two accounts. The message shows "name - email" for
                // both accounts.
                if (currentSub != null && id_token != null && currentSub != id_token.Sub)
                {
                  throw new RhinoAccountsAuthTokenMismatchException(
                    currentName + " - " + currentEmail,
                    id_token?.Name + " - " + id_token?.Emails?.FirstOrDefault(),
                    null
                  );
                }

                // Iterates over a copy because entries are removed from the list being walked.
                // This drops any earlier entry for the same assembly and client id.
                foreach (var x in new List<CacheEntry>(entries))
                {
                  if (callingAssembly.Equals(x.GetAssembly()) && clientId == x.ClientId)
                  {
                    entries.Remove(x);
                  }
                }

                // The new entry takes the place of the removed ones and is tied to the assembly
                // that owns the protected block.
                var newEntry = new CacheEntry() {
                  ClientId = clientId,
                  OAuth2Token = access_token,
                  OpenIDConnectToken = id_token
                };
                newEntry.SetAssembly(callingAssembly);
                entries.Add(newEntry);

                await _WriteCachedEntriesToDiskAsync(_StoragePath, entries).ConfigureAwait(false);

                // Collects the analytics user id, device id, account subject and emails, and posts
                // them in the background so the sign-in does not wait.
                var userIds = new UserIds();
                userIds.UserDeviceId = Analytics.UserId.ToString();
                userIds.DeviceId = HostUtils.DeviceId.ToString();
                userIds.RhinoAccountId = newEntry.OpenIDConnectToken.Sub;
                userIds.Emails = newEntry.OpenIDConnectToken.Emails.ToList();

                SendUserInformation(userIds);

                tokens = new Tuple<OpenIDConnectToken, OAuth2Token>(id_token, access_token);
              }
              catch (HttpRequestException e)
              {
                // Network failures during the exchange are reported as the server being
                // unreachable.
                throw new RhinoAccountsServerNotReachableException(e);
              }
            }

            // The callback receives the loopback URI and the new tokens and returns the page the
            // browser goes to next. It gets the caller's cancellation token, not the linked one
            // with the timeout.
            if (redirectUriFn != null)
            {
              var redirectUri = await redirectUriFn(new Uri(chosenRedirectUri), tokens, cancellationToken).ConfigureAwait(false);
              RenderRedirectHTML(redirectUri, context);
            }
            else
            {
              RenderHTML(Localization.LocalizeString("Login completed. Please go back to Rhino.", 1), context);
            }
          }
          catch (Exception e)
          {
            // Any failure shows an error page with the exception message in the browser. The
            // exception is then rethrown to the listener.
            RenderHTML(string.Format(Localization.LocalizeString("Login error ({0}). Please go back to Rhino.", 18), e.Message), context);
            throw;
          }
        };

        // The listener starts before the browser opens, so the redirect finds it already running.
        var redirectTask = AsyncHttpServer.ListenAsync(new string[] { chosenRedirectUri }, processRequestAsYieldable, cts.Token);

        // Parsing an empty string gives an empty, writable collection for the query parameters.
        var qs = HttpUtility.ParseQueryString(string.Empty);
        qs.Add("state", state);
        qs.Add("response_type", "code");
        qs.Add("client_id", clientId);
        qs.Add("scope", string.Join(" ", scope));
        qs.Add("redirect_uri", chosenRedirectUri);
        // The first cached entry's subject is sent as login_hint so the server can offer the same
        // account.
        if (entries.Count > 0 && entries.First().OpenIDConnectToken != null)
        {
          qs.Add("login_hint", entries.First().OpenIDConnectToken.Sub);
        }
        if (prompt != null)
        {
          qs.Add("prompt", prompt);
        }
        if (maxAge != null)
        {
          qs.Add("max_age", maxAge.ToString());
        }
        if (userEmail != null)
        {
          qs.Add("email", userEmail);
        }
        var authURL = RhinoAccountsAuthEndpoint + "?" + _ToQueryString(qs);

        // The progress report carries the authorization URL under "auth_url" for callers that show
        // it themselves.
        var progressInfo = new RhinoAccoountsProgressInfo(ProgressState.OpeningBrowser, new Dictionary<object, object>() { { "auth_url", authURL } });
        progress?.Report(progressInfo);

        if (showUI)
        {
          Application.Instance.Invoke(delegate {
            progressModal.URLLabel.Text = authURL;
            progressModal.BrowserDidntOpenButton.Visible = true;
            progressModal.URLLabel.Visible = false;
            progressModal.CopyButton.Visible = false;
            progressModal.MessageLabel.Text = progressInfo.Description;
          });
        }

        _OpenResourceWithSystem(authURL);

        // Completes when the redirect handler finishes, so tokens has been set by the handler
        // before this point.
        await redirectTask;

        // With a callback and keepListening, the same loopback URI is served a second time,
        // answering the next request with a completion page.
        if (redirectUriFn != null && keepListening)
        {
          var processedCodeProgressInfo = new RhinoAccoountsProgressInfo(ProgressState.RedirectedCodeProcessed);
          progress?.Report(processedCodeProgressInfo);

          if (showUI)
          {
            Application.Instance.Invoke(delegate {
              progressModal.URLLabel.Text = "";
              progressModal.BrowserDidntOpenButton.Visible = false;
              progressModal.URLLabel.Visible = false;
              progressModal.CopyButton.Visible = false;
              progressModal.MessageLabel.Text = processedCodeProgressInfo.Description;
            });
          }

          Func<HttpListenerContext, Task> processFinalRequestAsYieldable = context =>
          {
            RenderHTML(Localization.LocalizeString("Task completed. Please go back to Rhino", 19), context);
            Thread.Sleep(500);
            return Task.CompletedTask;
          };
          // Uses the same linked token, so the 10-minute limit and Cancel still apply to this
          // second wait.
          await AsyncHttpServer.ListenAsync(new string[] { chosenRedirectUri }, processFinalRequestAsYieldable, cts.Token);
        }

        // Returns focus from the browser to Rhino once sign-in is done.
        PlatformServiceProvider.Service.BringCurrentProcessToForeground();

        return tokens;
      }
      catch (HttpListenerException e)
      {
        // Binding or listening failures are reported as RhinoAccountsCannotListenException.
        throw new RhinoAccountsCannotListenException(e);
      }
      finally
      {
        // Disposes both token sources and closes the dialog on success, failure or cancellation.
        cts.Dispose();
        timedCts.Dispose();
        if (showUI)
        {
          Application.Instance.Invoke(delegate {
            progressModal.Close();
          });
        }
      }
    }

    /// <summary>
    /// Refreshes the claims of an ID token using the access token that was issued with it. It
    /// verifies the pair through at_hash, calls the userinfo endpoint, and updates the matching
    /// cache entry if one exists.
    /// </summary>
    public static async Task<OpenIDConnectToken> UpdateOpenIDConnectTokenAsync(OpenIDConnectToken currentToken, OAuth2Token oauth2Token, SecretKey secretKey, CancellationToken cancellationToken)
    {
      if (currentToken == null) throw new ArgumentNullException(nameof(currentToken));
      if (oauth2Token == null) throw new ArgumentNullException(nameof(oauth2Token));
      if (secretKey == null) throw new ArgumentNullException(nameof(secretKey));

      var callingAssembly = _GetCallingAssembly(secretKey);

      byte[] dataHash;
      using (var sha256 = new SHA256CryptoServiceProvider())
        dataHash = sha256.ComputeHash(Encoding.UTF8.GetBytes(oauth2Token.RawToken));
      // at_hash is the Base64url form of the left half of the SHA-256 hash, which is 128 bits or
      // 16 bytes. 16 bytes encode to 24 characters ending in "==", and 22 are kept after trimming.
      // Padding is also trimmed from the stored value before comparing.
      var dataHashLeft = Convert.ToBase64String(dataHash.Take(128 / 8).ToArray()).Replace('+', '-').Replace('/', '_').TrimEnd('=');
      if (dataHashLeft != currentToken.AtHash?.TrimEnd('=')) throw new RhinoAccountsAuthTokenMismatchException("The OAuth2 token passed cannoot be used to update the OpenID Connect token passed; the at_hash property does not match.", null);

      try
      {
        using (var client = Network.Proxy.CreateHttpClient())
        {
          var request = new HttpRequestMessage(HttpMethod.Get, RhinoAccountsUserInfoEndpoint);
          request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", oauth2Token.RawToken);
          request.Headers.AcceptLanguage.Add(_AcceptLanguageHeader());
          var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
          if (!response.IsSuccessStatusCode)
          {
            throw CreateRhinoAccountsServerException(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
          }
          else
          {
            var res = JsonConvert.DeserializeObject<IDictionary<object, object>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            // The new token keeps the old raw ID token text but takes its claims from the userinfo
            // response.
            var newToken = new OpenIDConnectToken(currentToken.RawToken, res);

            // Update persisted entry
            var storagePath = _StoragePath;

            var cachedEntries = await _ReadCachedEntriesFromDiskAsync(storagePath).ConfigureAwait(false);

            // Matches on the old raw token text and the calling assembly. The file is rewritten
            // only when such an entry exists, and the new token is returned either way.
            var entry = cachedEntries.FirstOrDefault(x => x.OpenIDConnectToken?.RawToken == currentToken.RawToken && callingAssembly.Equals(x.GetAssembly()));
            if (entry != null)
            {
              entry.OpenIDConnectToken = newToken;
              await _WriteCachedEntriesToDiskAsync(storagePath, cachedEntries).ConfigureAwait(false);
            }

            return newToken;
          }
        }
      }
      catch (HttpRequestException e)
      {
        throw new RhinoAccountsServerNotReachableException(e);
      }
      catch (JsonException e)
      {
        // A userinfo body that is not valid JSON becomes RhinoAccountsInvalidResponseException.
        throw new RhinoAccountsInvalidResponseException(e);
      }
    }

    public static async Task RevokeAuthTokenAsync(OAuth2Token oauth2Token, SecretKey secretKey, CancellationToken cancellationToken)
    {
      if (oauth2Token == null) throw new ArgumentNullException(nameof(oauth2Token));
      if (secretKey == null) throw new ArgumentNullException(nameof(secretKey));

      var callingAssembly = _GetCallingAssembly(secretKey);

      var entries = await _ReadCachedEntriesFromDiskAsync(_StoragePath).ConfigureAwait(false);
      // Removes the caller's entries holding this token from the in-memory list before contacting
      // the server.
      foreach (var cachedEntry in new List<CacheEntry>(entries))
      {
        if (callingAssembly.Equals(cachedEntry.GetAssembly()) && oauth2Token.Equals(cachedEntry.OAuth2Token))
        {
          entries.Remove(cachedEntry);
        }
      }

      try
      {
        using (var client = Network.Proxy.CreateHttpClient())
        {
          var content = new FormUrlEncodedContent(new[] {
            new KeyValuePair<string, string>("token", oauth2Token.RawToken),
          });
          var request = new HttpRequestMessage(HttpMethod.Post, RhinoAccountsRevokeEndpoint);
          request.Headers.AcceptLanguage.Add(_AcceptLanguageHeader());
          request.Content = content;
          await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
      }
      catch (HttpRequestException)
      {
      }

      await _WriteCachedEntriesToDiskAsync(_StoragePath, entries).ConfigureAwait(false);
    }

    /// <summary>
    /// The result of _GetCallingAssembly is discarded, so the call only checks that a valid
    /// protected block is running. Entries of every assembly are then revoked.
    /// </summary>
    public static async Task RevokeAllAuthTokensAsync(SecretKey secretKey, CancellationToken cancellationToken)
    {
      _GetCallingAssembly(secretKey);

      var entries = await _ReadCachedEntriesFromDiskAsync(_StoragePath).ConfigureAwait(false);
      // Each entry is revoked with its own request, and a network failure on one entry does not
      // stop the rest.
      foreach (var cachedEntry in entries)
      {
        try
        {
          using (var client = Network.Proxy.CreateHttpClient())
          {
            var content = new FormUrlEncodedContent(new[] {
              new KeyValuePair<string, string>("token", cachedEntry.OAuth2Token.RawToken),
            });
            var request = new HttpRequestMessage(HttpMethod.Post, RhinoAccountsRevokeEndpoint);
            request.Headers.AcceptLanguage.Add(_AcceptLanguageHeader());
            request.Content = content;
            await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
          }
        }
        catch (HttpRequestException)
        {
        }
      }

      // Clears the cache by writing an empty list, whatever the revocation requests returned.
      await _WriteCachedEntriesToDiskAsync(_StoragePath, new List<CacheEntry>()).ConfigureAwait(false);
    }
    /// <summary>
    /// Synchronously posts the ids as JSON with a 5-second timeout and an Accept-Language taken
    /// from Rhino's language setting. It reads the reply to the end and ignores its content, and
    /// any exception is swallowed.
    /// </summary>
    private static void SendIdInformation(UserIds ids)
    {
      try
      {
        var json = JsonConvert.SerializeObject(ids);
        var request = (HttpWebRequest)WebRequest.Create("https://api.vendor.example/license/associate_device_and_account/");
        request.ContentType = "application/json";
        request.Accept = "application/json";
        request.Method = "POST";
        request.Timeout = 5000;

        var culture = new CultureInfo(AppearanceSettings.LanguageIdentifier);
        request.Headers["Accept-Language"] = culture.Name;

        using (var streamWriter = new StreamWriter(request.GetRequestStream()))
        {
          streamWriter.Write(json);
        }

        var response = (HttpWebResponse)request.GetResponse();
        using (var streamReader = new StreamReader(response.GetResponseStream()))
        {
          streamReader.ReadToEnd();
        }
      }
      catch
      {

      }
    }

    /// <summary>
    /// Runs SendIdInformation on the thread pool without awaiting it, so the caller continues at
    /// once.
    /// </summary>
    private static void SendUserInformation(UserIds userIds)
    {
      Task.Run(() => {
        SendIdInformation(userIds);
      });
    }
  }
}
