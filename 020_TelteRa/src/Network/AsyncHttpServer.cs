/*
 * Provides the plug-in's network plumbing: a one-shot local HTTP listener that waits for a request
 * on one of its prefix paths and hands it to a callback, plus proxy-aware HTTP and WebSocket
 * clients. Both clients resolve the system proxy for each target URI. They look up proxy
 * credentials first in an in-memory cache, then in a DPAPI-protected file, and on a 407 response
 * they ask the user through an Eto dialog on the UI thread. The credential cache and the dialog
 * are static and shared by every client, and each request or connection keeps a counter that is
 * decremented each time new credentials are tried.
 */
using Newtonsoft.Json;
using Rhino;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TelteRa.Network
{
  static public class AsyncHttpServer
  {
    private static bool PrefixPathMatces(ICollection<string> prefixes, Uri requestUrl)
    {
      foreach(var prefix in prefixes)
      {
        var uri = new Uri(prefix);
        if (uri.AbsolutePath == requestUrl.AbsolutePath)
          return true;
      }
      return false;
    }
    /// <summary>
    /// Serves one request only: it accepts contexts until one matches a prefix path, awaits
    /// responseFn on it, then stops the listener. Cancelling throws OperationCanceledException, and
    /// the finally block still stops the listener.
    /// </summary>
    static public async Task ListenAsync(ICollection<string> prefixes, Func<HttpListenerContext, Task> responseFn, CancellationToken cancelToken)
    {
      using (HttpListener listener = new HttpListener())
      {
        try
        {
          foreach (var prefix in prefixes)
            listener.Prefixes.Add(prefix);
          listener.Start();
          HttpListenerContext context;
          while (true)
          {
            // Task.Delay with an infinite timeout completes only when cancelToken fires, so
            // WhenAny works as a cancellable wait on GetContextAsync.
            var timeoutTask = Task.Delay(Timeout.Infinite, cancelToken);
            var contextTask = listener.GetContextAsync();
            await Task.WhenAny(timeoutTask, contextTask).ConfigureAwait(false);
            // This is checked after the wait, so cancellation wins even if a request arrived at
            // the same moment.
            cancelToken.ThrowIfCancellationRequested();

            context = await contextTask.ConfigureAwait(false);

            // A request whose path matches no prefix is skipped without a response, and the loop
            // waits for the next one.
            if (PrefixPathMatces(prefixes, context.Request.Url))
              break;
          }
          await responseFn(context).ConfigureAwait(false);
        }
        finally
        {
          // Runs after success, cancellation and a failing callback alike, releasing the bound
          // prefixes.
          listener.Stop();
        }
      }
    }

    /// <summary>
    /// Checks whether it is possible to bind an HttpListener to a given prefix. For more information read https://docs.microsoft.com/en-us/dotnet/api/system.net.httplistener.start
    /// </summary>
    /// <param name="prefix"></param>
    /// <returns></returns>
    static public bool CanBindToPrefix(string prefix)
    {
      // Start throws HttpListenerException when another listener holds the prefix or the user may
      // not register it; both cases map to false.
      try
      {
        HttpListener listener = new HttpListener { Prefixes = { prefix } };
        listener.Start();
        listener.Stop();
        return true;
      }
      catch (HttpListenerException)
      {
        return false;
      }
    }
  }

  class RhinoMainWindowHelper
  {
    public Eto.Forms.Window GetMainWindow()
    {
      return Rhino.UI.RhinoEtoApp.MainWindow;
    }
  }

  /// <summary>
  /// The static state below is shared by every HttpClient and WebSocket created here;
  /// _credentialsLock guards _cachedCredentials and _cachedCredentialsProxyUri.
  /// </summary>
  static public class Proxy
  {
    private static object _credentialsLock = new object();
    private static NetworkCredential _cachedCredentials = null;
    private static bool? _cachedBypassProxy = null;
    /// <summary>
    /// The proxy the cached credentials belong to; a cache hit requires it to equal the requested
    /// proxy URI.
    /// </summary>
    private static Uri _cachedCredentialsProxyUri = null;
    /// <summary>
    /// Non-null while a credentials dialog is open; later callers attach to that dialog instead of
    /// opening a second one.
    /// </summary>
    private static ProxyDialog _proxyDialog;
    /// <summary>
    /// Passed to ProtectedData as optional entropy, so stored values only unprotect with these same
    /// bytes under the same Windows user.
    /// </summary>
    private static readonly byte[] _salt = Encoding.UTF8.GetBytes("N-DLCMXU");
    /// <summary>
    /// Falls back to ApplicationData\TelteRa\proxy.txt when the Rhino data-folder call throws.
    /// </summary>
    static string _settingStorageFile
    {
      get 
      {
        try
        {
          return Path.Combine(Rhino.ApplicationSettings.FileSettings.GetDataFolder(true), "proxy.txt");
        }
        catch
        {
          return Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "TelteRa", "proxy.txt"
            );
        }
      }
    }
    
    /// <summary>
    /// Only whether this file exists matters; see _ShouldBypassProxy.
    /// </summary>
    static string _bypassProxyStorageFile
    {
      get 
      {
        try
        {
          return Path.Combine(Rhino.ApplicationSettings.FileSettings.GetDataFolder(true), "bypass_proxy.txt");
        }
        catch
        {
          return Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "TelteRa", "bypass_proxy.txt"
            );
        }
      }
    }

    /// <summary>
    /// Runs the dialog on the Eto UI thread through AsyncInvoke and returns a task completed from
    /// there with (credentials, remember flag). The credentials are null when the dialog is
    /// cancelled or closed through cancelToken.
    /// </summary>
    static Task<Tuple<NetworkCredential, bool>> _AskForCredentialsAsync(CancellationToken cancelToken, Uri proxyUri)
    {
      Trace.WriteLine("Begin _AskForCredentials");

      var tcs = new TaskCompletionSource<Tuple<NetworkCredential, bool>>();

      Eto.Forms.Application.Instance.AsyncInvoke(() =>
      {
        try
        {
          NetworkCredential credentials = null;
          bool saveCredentials = false;

          // If a dialog is already open, this call opens no other one; it waits for that dialog's
          // Closed event and shares its answer.
          if (_proxyDialog == null)
          {
            _proxyDialog = new ProxyDialog(proxyUri);
            _proxyDialog.Topmost = true;
            // Cancelling closes the dialog with a false result, so ShowModal returns false and the
            // task completes with null credentials.
            cancelToken.Register(() =>
            {
              Eto.Forms.Application.Instance.AsyncInvoke(() =>
              {
                _proxyDialog?.Close(false);
              });
            });
            Trace.WriteLine("Before ShowModal");
            
            var showModal = false;

            // Inside Rhino the dialog is owned by the main window; otherwise it is shown without
            // an owner.
            if (Rhino.Runtime.HostUtils.RunningInRhino)
            {
              var mainWindowHelper = new RhinoMainWindowHelper();
              var parentWindow = mainWindowHelper.GetMainWindow();
              showModal = _proxyDialog.ShowModal(parentWindow);
            }
            else
            {
              showModal = _proxyDialog.ShowModal();
            }           

            Trace.WriteLine("After ShowModal");
            if (showModal)
            {
              credentials = new NetworkCredential(_proxyDialog.Username.Text, _proxyDialog.Password.Text);
              saveCredentials = _proxyDialog.RememberCredentials.Checked.Value;
            }
            // Cleared before the result is set, so the next request that needs credentials opens a
            // fresh dialog.
            _proxyDialog = null;
            tcs.SetResult(Tuple.Create(credentials, saveCredentials));
          }
          else
          {
            _proxyDialog.Closed += (object sender, EventArgs e) =>
            {
              if (_proxyDialog.Result)
              {
                credentials = new NetworkCredential(_proxyDialog.Username.Text, _proxyDialog.Password.Text);
                saveCredentials = _proxyDialog.RememberCredentials.Checked.Value;
              }
              tcs.SetResult(Tuple.Create(credentials, saveCredentials));
            };
          }
        }
        catch (Exception e)
        {
          tcs.SetException(e);
        }
      });

      Trace.WriteLine("End _AskCredentials");
      return tcs.Task;
    }

    /// <summary>
    /// Bypass is switched on by the mere presence of bypass_proxy.txt; its content is never read.
    /// The answer is cached for the life of the process, so creating or deleting the file later has
    /// no effect until restart.
    /// </summary>
    static bool _ShouldBypassProxy()
    {
      try
      {
        if(_cachedBypassProxy == null)
          _cachedBypassProxy = File.Exists(_bypassProxyStorageFile);

        return _cachedBypassProxy.Value;
      }
      catch (Exception e) when (e is IOException || e is JsonException)
      {
        return false;
      }
    }

    /// <summary>
    /// Returns (null, null) when the path is null or the file is missing; a file that cannot be
    /// read, parsed or unprotected also yields nulls. The proxy URI is unprotected last, so a
    /// failure there can leave the credentials set with a null URI, which the caller then rejects
    /// because the URI comparison fails.
    /// </summary>
    static Tuple<NetworkCredential, Uri> _ReadCredentialsFromDisk(string storagePath)
    {
      Trace.WriteLine("Begin _ReadCredentialsFromDisk");
      NetworkCredential networkCredential = null;
      Uri proxyUri = null;
      if (storagePath == null)
        return Tuple.Create(networkCredential, proxyUri);

      try
      {
        Trace.WriteLine("Before ReadAllText");
        var storageContent = File.ReadAllText(storagePath);
        Trace.WriteLine("After ReadAllText");
        ProxyFile storageObject = JsonConvert.DeserializeObject<ProxyFile>(storageContent);

        var protectedProxy = storageObject.Proxy;
        var protectedUsername = storageObject.Username;
        var protectedPassword = storageObject.Password;

        Trace.WriteLine("Before Unprotect");
        networkCredential = new NetworkCredential(
          Encoding.UTF8.GetString(ProtectedData.Unprotect(protectedUsername, _salt, DataProtectionScope.CurrentUser)),
          Encoding.UTF8.GetString(ProtectedData.Unprotect(protectedPassword, _salt, DataProtectionScope.CurrentUser))
        );
        Trace.WriteLine("After Unprotect");
        proxyUri = new Uri(Encoding.UTF8.GetString(ProtectedData.Unprotect(protectedProxy, _salt, DataProtectionScope.CurrentUser)));
      }
      catch (Exception e) when (e is IOException || e is JsonException || e is CryptographicException || e is ArgumentNullException)
      {
      }
      Trace.WriteLine("End _ReadCredentialsFromDisk");
      return Tuple.Create(networkCredential, proxyUri);
    }

    /// <summary>
    /// Overwrites the whole file, so only one proxy's credentials are kept on disk. Each value is
    /// DPAPI-protected for the current user, and I/O and crypto failures are swallowed, leaving the
    /// in-memory cache as the only copy.
    /// </summary>
    static void _WriteCredentialsToDisk(string storagePath, NetworkCredential credentials, Uri proxyUri)
    {
      Trace.WriteLine("Begin _WriteCredentialsToDisk sotragePath: " + storagePath);
      if (storagePath == null)
        return;

      try
      {
        Trace.WriteLine("Before Protect");
        var proxyObject = new ProxyFile();
        proxyObject.Proxy = ProtectedData.Protect(Encoding.UTF8.GetBytes(proxyUri.ToString()), _salt, DataProtectionScope.CurrentUser);
        proxyObject.Username = ProtectedData.Protect(Encoding.UTF8.GetBytes(credentials.UserName), _salt, DataProtectionScope.CurrentUser);
        proxyObject.Password = ProtectedData.Protect(Encoding.UTF8.GetBytes(credentials.Password), _salt, DataProtectionScope.CurrentUser);
        Trace.WriteLine("After Protect");
        var storageContent = JsonConvert.SerializeObject(proxyObject);
        Trace.WriteLine("Before WriteAllText");
        File.WriteAllText(storagePath, storageContent);
        Trace.WriteLine("After WriteAllText");
      }
      catch (Exception e) when (e is IOException || e is CryptographicException)
      {
      }
      Trace.WriteLine("End _WriteCredentialsToDisk");
    }

    /// <summary>
    /// Treats null as unequal to everything, so passing no previous credentials never excludes a
    /// cached entry.
    /// </summary>
    static bool _CredentialsEqual(NetworkCredential a, NetworkCredential b)
    {
      if (a == null || b == null)
        return false;

      return a.UserName == b.UserName && a.Password == b.Password;
    }

    /// <summary>
    /// Tries to get the proxy's crendents from aboe mechanisms in the following order:
    /// - in-memory storate
    /// - disk
    /// - if still no credentials are available and askUser is set it will use a dialog to ask the user. 
    /// </summary>
    /// <param name="cancelToken"></param>
    /// <param name="proxyUri"></param>
    /// <param name="askUser"></param>
    /// <param name="previouslyUsedCredentialsForProxy">When set this function won't return credentials from in-memory or on-disk cache if they match previouslyUsedCredentialsForProxy</param>
    /// <returns></returns>
    async static Task<NetworkCredential> _TryGetProxyCredentialsAsync(CancellationToken cancelToken, Uri proxyUri, bool askUser, NetworkCredential previouslyUsedCredentialsForProxy)
    {
      // The previouslyUsedCredentialsForProxy exclusion turns a 407 into a prompt: the pair the
      // proxy just rejected is skipped both in memory and on disk, so the lookup falls through to
      // the dialog.
      Trace.WriteLine("Begin _TryGetProxyCredentials");
      if (cancelToken.IsCancellationRequested)
      {
        Trace.WriteLine("Returning in line 180");
        return null;
      }

      // The lock covers only the cache and disk lookups; it cannot span the awaited dialog. Two
      // callers may both reach the prompt, and _AskForCredentialsAsync joins a later caller onto
      // the dialog already open.
      lock (_credentialsLock)
      {
        Trace.WriteLine("After _credentialsLock");
        // Uri's == compares values, so an entry cached for another proxy host or port is not
        // returned.
        if (_cachedCredentials != null && _cachedCredentialsProxyUri == proxyUri && !_CredentialsEqual(_cachedCredentials, previouslyUsedCredentialsForProxy))
        {
          Trace.WriteLine("Returning in line 187");
          return _cachedCredentials;

        }

        // check if the settings file exists
        var diskCredentials = _ReadCredentialsFromDisk(_settingStorageFile);
        if (diskCredentials.Item1 != null && diskCredentials.Item2 == proxyUri && !_CredentialsEqual(diskCredentials.Item1, previouslyUsedCredentialsForProxy))
        {
          // A disk hit is copied into the memory cache, so later calls skip the file read.
          _cachedCredentials = diskCredentials.Item1;
          _cachedCredentialsProxyUri = proxyUri;
          Trace.WriteLine("Returning in line 199");
          return _cachedCredentials;
        }
      }

      if (askUser)
      {
        //ask user for username and password
        var userInputCredentials =
          await _AskForCredentialsAsync(cancelToken, proxyUri).ConfigureAwait(false);
        if (userInputCredentials.Item1 != null)
        {
          // The file is written only when the user ticked the remember option; the memory cache is
          // updated either way.
          if (userInputCredentials.Item2)
            _WriteCredentialsToDisk(_settingStorageFile, userInputCredentials.Item1, proxyUri);
          lock (_credentialsLock)
          {
            _cachedCredentials = userInputCredentials.Item1;
            _cachedCredentialsProxyUri = proxyUri;
            Trace.WriteLine("Returning in line 199");
            return _cachedCredentials;
          }
        }
      }
      Trace.WriteLine("End _TryGetProxyCredentials");
      return null;
    }

    /// <summary>
    /// GetProxy returns the target URI itself when no proxy applies, so equality means a direct
    /// connection.
    /// </summary>
    public static bool RequestIsProxied(string Uri)
    {
      var proxy = WebRequest.DefaultWebProxy;
      if (proxy == null)
        return false;

      Uri remoteUri = new Uri(Uri);
      if (proxy.GetProxy(remoteUri) == remoteUri)
        return false;// No proxy

      return true;
    }

    /// <summary>
    /// Exposes the protected SendAsync of the wrapped HttpClientHandler to the retry loop. Default
    /// Windows credentials are not sent, and UseProxy is off for a null proxy, so null means a
    /// direct connection rather than the system default.
    /// </summary>
    private class ProxyDelegatingHandler : DelegatingHandler
    {
      private HttpClientHandler _httpClientHandler;
      public ProxyDelegatingHandler(IWebProxy proxy) : base(new HttpClientHandler())
      {
        _httpClientHandler = (HttpClientHandler)InnerHandler;
        _httpClientHandler.Proxy = proxy;
        _httpClientHandler.PreAuthenticate = true;
        _httpClientHandler.UseDefaultCredentials = false;
        _httpClientHandler.UseProxy = proxy != null;
      }

      public Task<HttpResponseMessage> SendHttpRequestAsync(HttpRequestMessage request, CancellationToken cancellationToken)
      {
        Trace.WriteLine("Begin SendHttpRequestAsync");
        return base.SendAsync(request, cancellationToken);
      }
    }

    public class AuthenticatedProxyHttpClientHandler : HttpMessageHandler
    {
      /// <summary>
      /// Number of times to retry the request if the proxy rejects the
      /// current credentials
      /// </summary>
      public uint ProxyAuthorizationRetryCount { get; private set; }

      /// <summary>
      /// Same as a normal HttpClientHandler except the proxy, if set, that
      /// requires basic authentication
      /// </summary>
      /// <param name="proxyAuthorizationRetryCount"></param>
      public AuthenticatedProxyHttpClientHandler(uint proxyAuthorizationRetryCount = 2)
      {
        ProxyAuthorizationRetryCount = proxyAuthorizationRetryCount;
      }

      /// <summary>
      /// Handler that add an extra retry logic in case of proxy
      /// authentication request. The handler will ask again for the proxy
      /// credentials in case the proxy reject the previously given
      /// credentials for ProxyAuthorizationRetryCount times.
      /// </summary>
      /// <param name="request"></param>
      /// <param name="cancellationToken"></param>
      /// <returns></returns>
      protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
      {
        Trace.WriteLine("Begin SendAsync");
        // Checked before any proxy lookup, so no credential prompt can appear while internet
        // access is disabled.
        if (!RhinoApp.IsInternetAccessAllowed)
        {
          throw new HttpRequestException("Internet Access Blocked by System Administrator. See HKEY_LOCAL_MACHINE\\Software\\TelteRa\\DisableInternetAccess");
        }

        uint retryCount = ProxyAuthorizationRetryCount;
        Uri proxyUri = null;
        NetworkCredential credentials = null;
        var proxy = WebRequest.DefaultWebProxy;
        if (_ShouldBypassProxy())
          proxy = null;
        else if (proxy != null)
        {
          // For a proxied target, the system proxy is replaced by a WebProxy for the resolved
          // proxy URI, so credentials can be attached without changing WebRequest.DefaultWebProxy.
          if (!proxy.IsBypassed(request.RequestUri))
          {
            proxyUri = proxy.GetProxy(request.RequestUri);
            proxy = new WebProxy(proxyUri);
            // No prompt on the first attempt: only cached or saved credentials are used, and null
            // is allowed.
            credentials = await _TryGetProxyCredentialsAsync(cancellationToken, proxyUri, false, null).ConfigureAwait(false);
            proxy.Credentials = credentials;
          }
        }
        var proxyDelegatingHandler = new ProxyDelegatingHandler(proxy);
        Func<Task<HttpResponseMessage>> retryLoop = null;
        //retry loop
        Trace.WriteLine("Before RetryLoop");
        // The lambda calls itself after each credential refresh, and retryCount is shared by every
        // nesting level.
        retryLoop = async () =>
        {
          try
          {
            // This is a process-wide setting, applied again on every attempt.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            Trace.WriteLine("Before SendHttpRequestAsync");
            var result = await proxyDelegatingHandler.SendHttpRequestAsync(request, cancellationToken).ConfigureAwait(false);
            // The rejected credentials are passed as previouslyUsedCredentialsForProxy, so the
            // same pair is not reused and the user is prompted. If the user cancels, the 407
            // response is returned unchanged.
            if (result.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
            {
              Trace.WriteLine("Before trying to get credentials (A)");
              credentials = await _TryGetProxyCredentialsAsync(cancellationToken, proxyUri, true, credentials).ConfigureAwait(false);
              proxy.Credentials = credentials;
              Trace.WriteLine("After trying to get credentials (A)");
              if (proxy.Credentials != null)
              {
                // A new handler is built for the retry, so the request goes out through the proxy
                // that now carries the new credentials.
                proxyDelegatingHandler = new ProxyDelegatingHandler(proxy);
                retryCount--;
                return await retryLoop().ConfigureAwait(false);
              }
            }
            return result;
          }
          catch (HttpRequestException hre)
          {
            Trace.WriteLine($"In catch hre: {hre}");
            // A 407 can also arrive as a WebException inside HttpRequestException. This path
            // retries only while retryCount is above zero: with the default of 2, the third
            // rejection is rethrown.
            if (hre.InnerException is WebException we)
            {
              HttpWebResponse response = we.Response as HttpWebResponse;
              if (response != null)
              {
                if (response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired && proxy != null && retryCount > 0)
                {
                  Trace.WriteLine("Before trying to get credentials (B)");
                  credentials = await _TryGetProxyCredentialsAsync(cancellationToken, proxyUri, true, credentials).ConfigureAwait(false);
                  proxy.Credentials = credentials;
                  Trace.WriteLine("After trying to get credentials (B)");
                  if (proxy.Credentials != null)
                  {
                    proxyDelegatingHandler = new ProxyDelegatingHandler(proxy);
                    retryCount--;
                    return await retryLoop().ConfigureAwait(false);
                  }
                }
              }
            }
            // Any other failure, or a prompt that yields no credentials, rethrows with the
            // original stack.
            throw;
          }
        };
        return await retryLoop().ConfigureAwait(false);
      }
    }

    public static HttpClient CreateHttpClient()
    {
      return new HttpClient(new AuthenticatedProxyHttpClientHandler());
    }

    public static AuthenticatedProxyWebSocket CreateWebSocket()
    {
      return new AuthenticatedProxyWebSocket();
    }

    /// <summary>
    /// Wraps a websocket-sharp socket and re-raises its events. Connect must run before Send, Ping,
    /// Close or ReadyState, since they all use the socket it creates.
    /// </summary>
    public class AuthenticatedProxyWebSocket
    {
      private WebSocketSharp.WebSocket _websocket;
      /// <summary>
      /// Set by Close, so an abnormal close that follows it is not treated as a proxy drop.
      /// </summary>
      private bool _manuallyClosed;
      public event EventHandler<WebSocketSharp.CloseEventArgs> OnClose;
      public event EventHandler<WebSocketSharp.ErrorEventArgs> OnError;
      public event EventHandler<WebSocketSharp.MessageEventArgs> OnMessage;
      public event EventHandler OnOpen;
      public WebSocketSharp.WebSocketState ReadyState => _websocket.ReadyState;

      /// <summary>
      /// Synchronous: it blocks the calling thread on the credential lookup and the connect.
      /// </summary>
      public void Connect(CancellationToken cancelToken, string url, uint proxyAuthorizationRetryCount = 2, params string[] protocols)
      {
        var uri = new Uri(url);
        _websocket = new WebSocketSharp.WebSocket(url, protocols);
        _websocket.SslConfiguration.EnabledSslProtocols |= System.Security.Authentication.SslProtocols.Tls12;
        var retryCount = proxyAuthorizationRetryCount;
        Uri proxyUri = null;
        NetworkCredential credentials = null;
        var proxy = WebRequest.DefaultWebProxy;
        if (_ShouldBypassProxy())
          proxy = null;
        else if (proxy != null)
        {
          if (!proxy.IsBypassed(uri))
          {
            proxyUri = proxy.GetProxy(uri);
            // Only stored credentials are used here; when they are null, the proxy is set without
            // a user name or password.
            credentials = _TryGetProxyCredentialsAsync(cancelToken, proxyUri, false, null).GetAwaiter().GetResult();
            _websocket.SetProxy(proxyUri.ToString(), credentials?.UserName, credentials?.Password);
          }
        }

        Action retryLoop = null;
        //retry loop
        retryLoop = () =>
        {
          // Adds the wrapper's event delegates as they are at this moment, so handlers subscribed
          // to the wrapper after Connect are not forwarded. The close handler is wrapped so that a
          // retry can replace the socket before callers see the close.
          _websocket.OnOpen += OnOpen;
          _websocket.OnMessage += OnMessage;
          _websocket.OnError += OnError;
          _websocket.OnClose += (sender, e) =>
          {
            // 1006 is the WebSocket abnormal-closure code, reported when the connection drops
            // without a close frame.
            if (!_manuallyClosed && e.Code == 1006)
            {
              //this could be caused by a connection close from the proxy, some proxy conncetions time out after 60s
              //and require an extra authentication process
              if (proxy != null && retryCount > 0)
              {
                using (HttpClient client = new HttpClient())
                {
                  var uriBuilder = new UriBuilder(uri);
                  if(uri.Scheme == "wss")
                    uriBuilder.Scheme = "https";
                  else
                    uriBuilder.Scheme = "http";

                  try
                  {
                    // The probe uses a plain HttpClient, so a 407 from the proxy shows up as a
                    // status code or a WebException rather than being handled by the retrying
                    // handler.
                    var probeResponse = client.GetAsync(uriBuilder.Uri, cancelToken).GetAwaiter().GetResult();
                    if (probeResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                    {
                      credentials = _TryGetProxyCredentialsAsync(cancelToken, proxyUri, true, credentials).GetAwaiter().GetResult();
                      if (credentials != null)
                      {
                        // A new socket is built because a closed websocket-sharp instance is not
                        // reused here; it gets the same TLS 1.2 setting added above.
                        _websocket = new WebSocketSharp.WebSocket(url, protocols);
                        _websocket.SslConfiguration.EnabledSslProtocols |= System.Security.Authentication.SslProtocols.Tls12;
                        _websocket.SetProxy(proxyUri.ToString(), credentials.UserName, credentials.Password);
                        retryCount--;
                        // The retry connects synchronously from inside this close handler, and the
                        // caller's OnClose is not raised for the dropped socket.
                        retryLoop();
                        return;
                      }
                    }
                  }
                  catch (HttpRequestException hre)
                  {
                    if (hre.InnerException is WebException we)
                    {
                      HttpWebResponse response = we.Response as HttpWebResponse;
                      if (response != null && response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                      {
                        credentials = _TryGetProxyCredentialsAsync(cancelToken, proxyUri, true, credentials).GetAwaiter().GetResult();
                        if (credentials != null)
                        {
                          _websocket = new WebSocketSharp.WebSocket(url, protocols);
                          _websocket.SslConfiguration.EnabledSslProtocols |= System.Security.Authentication.SslProtocols.Tls12;
                          _websocket.SetProxy(proxyUri.ToString(), credentials.UserName, credentials.Password);
                          retryCount--;
                          retryLoop();
                          return;
                        }
                      }
                    }
                  }
                }
              }
            }

            // Reached for normal and manual closes, spent retries, probes without a 407 and
            // prompts that yield no credentials.
            OnClose?.Invoke(sender, e); 
          };

          _websocket.Connect();
        };
        retryLoop();
      }

      public void Close()
      {
        _manuallyClosed = true;
        _websocket.Close();
      }

      public void Send(string data)
      {
        _websocket.Send(data);
      }

      public void Send(byte[] data)
      {
        _websocket.Send(data);
      }

      public bool Ping()
      {
        return _websocket.Ping();
      }
    }
  }
}
