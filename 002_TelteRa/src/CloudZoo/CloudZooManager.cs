/*
 * Keeps one file-backed store of sign-in tokens and product leases that any process opening the
 * same path can share, and keeps those leases current with a licensing server. Every
 * read-modify-write of the store takes the native event handle first and releases it with Set in a
 * finally block. The constructor starts a timer loop that runs _BackgroundUpdates. Each tick, a
 * file sync compares the store's version with the last one seen, raises change events and opens or
 * closes the WebSocket. When more than two minutes have passed since the last lease watch, that
 * watch drops stale leases, retries voids, renews aging leases and pings the socket.
 */
using TelteRa.IPC;
using TelteRa.RhinoAccounts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using WebSocketSharp;
using static TelteRa.Network.Proxy;

namespace TelteRa.CloudZoo
{
    /// <summary>
    /// Owns the store, the cross-process handle, the timer loop and the WebSocket, and releases all
    /// of them in Dispose.
    /// </summary>
    public class CloudZooManager : IDisposable
    {
        private Task _backgroundUpdatesTask;
        /// <summary>
        /// Starts a day in the past, so the first background tick already passes the two-minute
        /// check and runs the lease watch.
        /// </summary>
        private DateTime _lastLeaseWatchExecutionDate = DateTime.UtcNow - TimeSpan.FromDays(1);
        /// <summary>
        /// Shared store for this path; a null from GetData is treated everywhere as an empty
        /// CloudZooData.
        /// </summary>
        private IPCDatabase<CloudZooData> _data;

        /// <summary>
        /// Cancelled in Dispose to end the timer loop started by the constructor.
        /// </summary>
        private CancellationTokenSource _timerTaskCancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Cross-process lock named from _pathHash. Wait or WaitAsync acquires it, and Set in a
        /// finally block releases it around each store update.
        /// </summary>
        private AsyncEventHandle _eventHandle;
        private NamedPipeServerStream _pipeServer;
        /// <summary>
        /// Snapshot and version from the last completed _FileSyncAsync. Both are replaced together
        /// only after the WebSocket step has finished, so a sync that throws is retried on the next
        /// tick.
        /// </summary>
        private CloudZooData _cachedData = new CloudZooData();
        private Guid _cahcedDataVersion = Guid.Empty;
        private bool disposedValue;

        /// <summary>
        /// Server error codes that turn a failed renewal into RemotelyVoided in
        /// _UpdateAllLeaseTokensAsync; any other error keeps the lease's state and only records the
        /// failure.
        /// </summary>
        private readonly string[] _catchableErrors = new string[] { "ErrorUserLeaseNoLicenses", "ErrorUserLeaseNoValidSeats", "ErrorUserLeaseLicensesExpired", "ErrorSeatBillingNotSupported", "ErrorHourlyBillingNotSupported", "ErrorForbidden" };
        /// <summary>
        /// Hash of the store path, set in the constructor. It is sent with lease and WebSocket
        /// requests, and its first eight characters name the event handle.
        /// </summary>
        private Guid _pathHash;

        /// <summary>
        /// Reads the store on every access; an empty store yields null.
        /// </summary>
        public OAuth2Token OAuth2Token => (_data.GetData() ?? new CloudZooData()).Oauth2Token;
        public OpenIDConnectToken OpenIDConnectToken => (_data.GetData() ?? new CloudZooData()).OpenIdToken;
        /// <summary>
        /// Builds a new dictionary on each get that holds only valid leases of this manager's
        /// Version; editing it does not touch the store.
        /// </summary>
        public IDictionary<Guid, LeaseToken> LeaseTokens
        {
            get
            {
                var data = _data.GetData() ?? new CloudZooData();

                var leases = new Dictionary<Guid, LeaseToken>();
                foreach (var x in data.LeaseTokens)
                {
                    if (x.Value.IsValid && x.Value.Version == this.Version) leases[x.Key] = x.Value;
                }

                return leases;
            }
        }
        public bool UseLocalhost { get; private set; }
        public CloudZooVersion Version { get; private set; }

        /// <summary>
        /// Shape written to and read from the store: both auth tokens plus leases keyed by product
        /// id.
        /// </summary>
        internal class CloudZooData
        {
            public OpenIDConnectToken OpenIdToken { get; set; }
            public OAuth2Token Oauth2Token { get; set; }
            public Dictionary<Guid, LeaseToken> LeaseTokens { get; set; } = new Dictionary<Guid, LeaseToken>();
        }

        /// <summary>
        /// Posts device, group, product and path hash as JSON with the OAuth token as bearer. A
        /// non-success status becomes a server exception built from the response body, and a
        /// transport failure becomes a not-reachable exception. The body of a success is wrapped as
        /// an Active lease of this Version.
        /// </summary>
        async Task<LeaseToken> _GetLeaseTokenAsync(CancellationToken cancelToken, OAuth2Token oauth2Token, Guid productId, string groupId = null)
        {
            var payload = new Dictionary<string, object>();
            payload["Device"] = Utilities.GetCurrentDevice();
            // A null groupId is still sent, as a JSON null.
            payload["GroupId"] = groupId;
            payload["ProductId"] = productId;
            payload["PathHash"] = _pathHash.ToString();

            using (var httpClient = CreateHttpClient())
            using (var request = new HttpRequestMessage(HttpMethod.Post, Secrets.GetCloudZooLeaseEndpoint(UseLocalhost, Version)))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", oauth2Token.RawToken);
                request.Headers.AcceptLanguage.Add(Utilities.AcceptLanguageHeader());
                request.Content = new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json");

                try
                {
                    HttpResponseMessage response = await httpClient.SendAsync(request, cancelToken).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode == false) throw TelteRaCloudZooServerException.FromRawResponse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));

                    string serializedLeaseToken = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // Cancellation via cancelToken is not an HttpRequestException, so it passes
                    // the catch below unchanged.
                    return new LeaseToken(serializedLeaseToken, version: this.Version, state: LeaseToken.LeaseState.Active);
                }
                catch (HttpRequestException e)
                {
                    throw new TelteRaCloudZooServerNotReachableException(e);
                }
            }
        }

        /// <summary>
        /// Voids one lease with a DELETE carrying the raw lease in the query string and no
        /// Authorization header. Error mapping matches _GetLeaseTokenAsync.
        /// </summary>
        async Task _VoidLeaseAsync(CancellationToken cancelToken, LeaseToken leaseToken)
        {
            using (var httpClient = CreateHttpClient())
            using (var request = new HttpRequestMessage(HttpMethod.Delete, Secrets.GetCloudZooLeaseEndpoint(UseLocalhost, Version) + "?lease=" + leaseToken.RawToken))
            {
                request.Headers.AcceptLanguage.Add(Utilities.AcceptLanguageHeader());

                try
                {
                    HttpResponseMessage response = await httpClient.SendAsync(request, cancelToken).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode == false) throw TelteRaCloudZooServerException.FromRawResponse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
                catch (HttpRequestException e)
                {
                    throw new TelteRaCloudZooServerNotReachableException(e);
                }
            }
        }

        /// <summary>
        /// Starts every delete before awaiting any, so they run together. They are then awaited in
        /// list order, and the first one that fails ends the loop with its exception.
        /// </summary>
        async Task _VoidLeasesAsync(CancellationToken cancelToken, ICollection<LeaseToken> leaseTokens)
        {
            var voidTasks = new List<Task>();
            foreach (var leaseToken in leaseTokens)
            {
                voidTasks.Add(_VoidLeaseAsync(cancelToken, leaseToken));
            }

            foreach (var task in voidTasks)
            {
                await task.ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Keeps a WebSocket open only while the given data holds at least one valid lease of this
        /// Version. It reconnects when there is no socket, the socket is closed or closing, or a
        /// reconnection is forced; an open socket is otherwise left alone.
        /// </summary>
        async Task _WebSocketSync(bool forceReconnection, CloudZooData newData)
        {
            // Deferred query; it is evaluated again at FirstOrDefault and at First below.
            var validLeases = newData.LeaseTokens.Values.ToList().Where(x => x.IsValid && x.Version == this.Version);

            if (validLeases.FirstOrDefault() != null)
            {
                if (_websocket == null || _websocket.ReadyState == WebSocketState.Closed || _websocket.ReadyState == WebSocketState.Closing || forceReconnection)
                {
                    if (_websocket != null)
                    {
                        // Closes an open or connecting socket before it is replaced, so the old
                        // connection is not left running.
                        if (_websocket.ReadyState == WebSocketState.Open || _websocket.ReadyState == WebSocketState.Connecting)
                        {
                            await Task.Run(() => _websocket.Close());
                        }
                    }

                    var device = Utilities.GetCurrentDevice();
                    var queryString = System.Web.HttpUtility.ParseQueryString(string.Empty);
                    // The groupIds key is repeated once per group of the signed-in user; the first
                    // valid lease identifies this client.
                    foreach (string x in newData.OpenIdToken.AllGroups.Keys)
                    {
                        queryString.Add("groupIds", x);
                    }
                    queryString.Add("lease", validLeases.First().RawToken);
                    queryString.Add("deviceName", device.Name);
                    queryString.Add("devicePlatform", device.Platform.ToString());
                    queryString.Add("languageId", device.LanguageId);
                    queryString.Add("pathHash", _pathHash.ToString());

                    _websocket = new AuthenticatedProxyWebSocket();
                    _websocket.OnClose += (sender, e) => { };

                    _websocket.OnOpen += (sender, e) => { };

                    _websocket.OnError += (sender, e) => { };

                    // Handles server pushes; only the cmdLeaseVoid command is acted on, and any
                    // other command is ignored.
                    _websocket.OnMessage += (sender, e) =>
                    {
                        var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(e.Data);
                        if (data["Command"].ToString() == "cmdLeaseVoid")
                        {
                            Guid productId = data.ContainsKey("ProductId") && data["ProductId"] != null ? new Guid(data["ProductId"].ToString()) : Guid.Empty;
                            string reason = data.ContainsKey("Message") ? data["Message"]?.ToString() : null;
                            string groupId = data.ContainsKey("GroupId") ? data["GroupId"]?.ToString() : null;
                            // AutoRenegotiate is read as a nullable bool; an absent key leaves it
                            // null, which counts as true below.
                            bool? renegotiate = data.ContainsKey("AutoRenegotiate") ? data["AutoRenegotiate"] as bool? : null;

                            // A first check without the lock skips pushes for leases this store
                            // does not hold with the same group. The lease is checked again under
                            // the lock, because another process may have changed the store
                            // meanwhile.
                            var cachedData = _data.GetData() ?? new CloudZooData();
                            if (cachedData.LeaseTokens.ContainsKey(productId) && cachedData.LeaseTokens[productId].GroupId == groupId)
                            {
                                _eventHandle.Wait();
                                try
                                {
                                    CloudZooData diskData = _data.GetData() ?? new CloudZooData();
                                    if (diskData.LeaseTokens.ContainsKey(productId) && diskData.LeaseTokens[productId].GroupId == groupId && diskData.LeaseTokens[productId].State != LeaseToken.LeaseState.RemotelyVoided)
                                    {
                                        // A group lease with renegotiation allowed is fetched
                                        // anew; a lease without a group, or one with renegotiation
                                        // turned off, is marked RemotelyVoided with the server's
                                        // message.
                                        if (groupId != null && renegotiate.GetValueOrDefault(true))
                                        {
                                            // Renegotiates only if the stored lease still equals
                                            // the one read before the lock, volatile fields
                                            // included. Otherwise nothing is changed, although the
                                            // store is still rewritten below.
                                            if (cachedData.LeaseTokens[productId].Equals(diskData.LeaseTokens[productId], ignoreVolatileFields: false))
                                            {
                                                try
                                                {
                                                    // A 100000 ms limit, that is 100 s, for the request.
                                                    // The handler is synchronous, so it blocks on
                                                    // Result, and a failure arrives wrapped in an
                                                    // AggregateException.
                                                    var cts = new CancellationTokenSource(100000);
                                                    var newToken = _GetLeaseTokenAsync(cts.Token, diskData.Oauth2Token, productId, groupId).Result;
                                                    diskData.LeaseTokens[productId] = newToken;
                                                }
                                                catch (AggregateException ae)
                                                {
                                                    var token = diskData.LeaseTokens[productId];
                                                    // Keeps the raw token and version, but stores a new
                                                    // failure id, time and the inner exception, so the
                                                    // next file sync sees a changed lease and can raise
                                                    // OnLeaseRemotelyVoided.
                                                    diskData.LeaseTokens[productId] = new LeaseToken(token.RawToken, token.Version, LeaseToken.LeaseState.RemotelyVoided, Guid.NewGuid(), DateTime.UtcNow, new ExceptionInfo(ae.InnerException));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            var token = diskData.LeaseTokens[productId];
                                            diskData.LeaseTokens[productId] = new LeaseToken(token.RawToken, token.Version, LeaseToken.LeaseState.RemotelyVoided, Guid.NewGuid(), DateTime.UtcNow, new ExceptionInfo(new TelteRaCloudZooLeaseRemotelyVoidedException(reason)));
                                        }

                                        _data.SetData(diskData);
                                    }
                                }
                                finally
                                {
                                    _eventHandle.Set();
                                }
                            }
                        }
                    };

                    // The connect attempt is given 90 seconds.
                    using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(90)))
                    {
                        await Task.Run(() => _websocket.Connect(cts.Token, Secrets.GetCloudZooWebSocketEndpoint(UseLocalhost, Version) + "?" + Extensions.NameValueCollectionExtensions.ToQueryString(queryString)));
                    }
                }
            }
            else
            {
                // No valid lease is left, so any open or connecting socket is closed.
                if (_websocket != null)
                {
                    if (_websocket.ReadyState == WebSocketState.Open || _websocket.ReadyState == WebSocketState.Connecting)
                    {
                        await Task.Run(() => _websocket.Close());
                    }
                }
            }
        }

        public event EventHandler<OnAuthTokensChangedArgs> OnAuthTokensChanged;
        public event EventHandler<OnLeaseChangedArgs> OnLeaseChanged;
        public event EventHandler<OnLeaseUpdateFailedArgs> OnLeaseUpdateFailed;
        public event EventHandler<OnLeaseRemotelyVoidedArgs> OnLeaseRemotelyVoided;
        public event EventHandler<OnLeaseVoidedArgs> OnLeaseVoided;
        /// <summary>
        /// Created by _WebSocketSync and closed there or in Dispose.
        /// </summary>
        private AuthenticatedProxyWebSocket _websocket = null;

        /// <summary>
        /// Turns differences between the cached snapshot and the store into events, then syncs the
        /// socket. It does nothing when the store's version equals the cached one, and it swallows
        /// every exception so the timer loop keeps running.
        /// </summary>
        async Task _FileSyncAsync()
        {
            try
            {
                if (_cahcedDataVersion != _data.GetVersion())
                {
                    bool forceReconnection = false;
                    Guid newVersion;
                    var newData = _data.GetData(out newVersion) ?? new CloudZooData();
                    // Fires OnAuthTokensChanged when either token differs, but forces a reconnect
                    // only when the OpenID token differs, since the socket's group ids come from
                    // it.
                    if (!object.Equals(_cachedData.Oauth2Token, newData.Oauth2Token) || !object.Equals(_cachedData.OpenIdToken, newData.OpenIdToken))
                    {
                        forceReconnection = !object.Equals(_cachedData.OpenIdToken, newData.OpenIdToken);
                        OnAuthTokensChanged?.Invoke(this, new OnAuthTokensChangedArgs(newData.Oauth2Token, newData.OpenIdToken));
                    }

                    // Each lease absent from the old values under default equality is reported. It
                    // counts as a failed update or a remote void when the cached lease for that
                    // product matches under Equals with volatile fields compared; otherwise it
                    // counts as a changed lease.
                    foreach (var tokenChanged in newData.LeaseTokens.Values.Except(_cachedData.LeaseTokens.Values))
                    {
                        if (_cachedData.LeaseTokens.ContainsKey(tokenChanged.ProductId) && _cachedData.LeaseTokens[tokenChanged.ProductId].Equals(tokenChanged, ignoreVolatileFields: false))
                        {
                            if (tokenChanged.State == LeaseToken.LeaseState.RemotelyVoided)
                                OnLeaseRemotelyVoided?.Invoke(this, new OnLeaseRemotelyVoidedArgs(tokenChanged, tokenChanged.LastUpdateExceptionInfo));
                            else
                                OnLeaseUpdateFailed?.Invoke(this, new OnLeaseUpdateFailedArgs(tokenChanged));
                        }
                        else
                        {
                            OnLeaseChanged?.Invoke(this, new OnLeaseChangedArgs(tokenChanged, newData.Oauth2Token, newData.OpenIdToken));
                        }
                    }

                    // Products present before but missing now raise OnLeaseVoided, with product
                    // details taken from the old snapshot.
                    foreach (var productId in _cachedData.LeaseTokens.Keys.Except(newData.LeaseTokens.Keys))
                    {
                        var leaseTokenChanged = _cachedData.LeaseTokens[productId];
                        OnLeaseVoided?.Invoke(this, new OnLeaseVoidedArgs(productId, leaseTokenChanged.ProductTitle, leaseTokenChanged.ProductVersion, leaseTokenChanged.ProductType));
                    }

                    // The cache advances only after this await, so a socket error leaves the old
                    // version in place and the whole diff runs again next tick.
                    await _WebSocketSync(forceReconnection, newData).ConfigureAwait(false);
                    _cahcedDataVersion = newVersion;
                    _cachedData = newData;
                }
            }
            catch (Exception) { }
        }



        /// <summary>
        /// Runs the periodic maintenance under a single 90-second budget: drop stale leases, retry
        /// pending voids, renew, then check the socket. A throw in any step skips the later steps
        /// and is swallowed.
        /// </summary>
        async Task _LeaseWatchAsync()
        {
            var cts = new CancellationTokenSource(TimeSpan.FromSeconds(90));
            try
            {
                await _DeleteAllExpiredLeaseTokensAsync(cts.Token).ConfigureAwait(false);
                // No exemptions, and Active leases are left alone, so only leases already
                // PendingInactive are retried here.
                await _VoidPendingInactiveLeasesAsync(cts.Token, new Guid[0], false).ConfigureAwait(false);
                await _UpdateAllLeaseTokensAsync(cts.Token).ConfigureAwait(false);
                bool forceReconnection = false;
                if (_websocket != null && _websocket.ReadyState == WebSocketState.Open)
                {
                    // A ping that fails forces the sync below to reconnect.
                    forceReconnection = await Task.Run(() => !_websocket.Ping());
                }

                await _WebSocketSync(forceReconnection, _data.GetData()).ConfigureAwait(false);
            }
            catch (Exception) { }
            finally
            {
                cts.Dispose();
            }
        }

        /// <summary>
        /// Removes leases that are invalid or belong to another Version, and always writes the
        /// store back under the lock.
        /// </summary>
        async Task _DeleteAllExpiredLeaseTokensAsync(CancellationToken cancelToken)
        {
            await _eventHandle.WaitAsync(cancelToken);
            try
            {
                var data = _data.GetData() ?? new CloudZooData();
                foreach (var x in new Dictionary<Guid, LeaseToken>(data.LeaseTokens))
                {
                    if (!x.Value.IsValid || x.Value.Version != this.Version)
                        data.LeaseTokens.Remove(x.Key);
                }

                _data.SetData(data);
            }
            finally
            {
                _eventHandle.Set();
            }
        }

        /// <summary>
        /// Renews aging leases under the lock. With no failure recorded, a lease issued at second 0
        /// that expires at second 1000 is renewed once more than 100 s have passed since issue.
        /// After a failure at second 500, the retry waits until more than 50 s have passed since
        /// then, a tenth of the remaining 500 s. PendingActive leases are renewed on every run.
        /// </summary>
        async Task _UpdateAllLeaseTokensAsync(CancellationToken cancelToken)
        {
            await _eventHandle.WaitAsync(cancelToken).ConfigureAwait(false);
            try
            {
                var tasks = new Dictionary<Guid, Task<LeaseToken>>();
                CloudZooData data = _data.GetData() ?? new CloudZooData();

                foreach (var x in new Dictionary<Guid, LeaseToken>(data.LeaseTokens))
                {
                    if (x.Value.IsValid
                    && x.Value.State != LeaseToken.LeaseState.RemotelyVoided
                    && x.Value.State != LeaseToken.LeaseState.Inactive
                    && x.Value.State != LeaseToken.LeaseState.PendingInactive
                    && x.Value.Version == this.Version)
                    {
                        // Holds the seconds elapsed since the last failure, not a percentage.
                        var expiredPercentFromFailure = 0d;
                        var lifetimeFromFailure = 0d;
                        if (x.Value.LastUpdateFailureTime.HasValue)
                        {
                            expiredPercentFromFailure = (DateTime.UtcNow - x.Value.LastUpdateFailureTime.Value).TotalSeconds;
                            lifetimeFromFailure = (x.Value.Exp.Value - x.Value.LastUpdateFailureTime.Value).TotalSeconds;
                        }
                        var expiredFromIat = (DateTime.UtcNow - x.Value.Iat.Value).TotalSeconds;
                        var lifetimeFromIat = (x.Value.Exp.Value - x.Value.Iat.Value).TotalSeconds;
                        if ((!x.Value.LastUpdateFailureTime.HasValue && expiredFromIat > lifetimeFromIat / 10.0) || (x.Value.LastUpdateFailureTime.HasValue && expiredPercentFromFailure > lifetimeFromFailure / 10.0) || x.Value.State == LeaseToken.LeaseState.PendingActive)
                        {
                            // Without a usable OAuth token no request is sent; the lease keeps its
                            // state and records a missing-token failure, which restarts its retry
                            // timing.
                            if (data.Oauth2Token == null || data.Oauth2Token.IsExpired)
                            {
                                var updateFailedToken = new LeaseToken(x.Value.RawToken, x.Value.Version, x.Value.State, Guid.NewGuid(), DateTime.UtcNow, new ExceptionInfo(new TelteRaCloudZooMissingAuthTokenException()));
                                data.LeaseTokens[x.Key] = updateFailedToken;
                            }
                            else
                            {
                                // Requests for all due leases are started before any is awaited,
                                // so they run concurrently.
                                tasks[x.Key] = _GetLeaseTokenAsync(cancelToken, data.Oauth2Token, x.Value.ProductId, x.Value.GroupId);
                            }
                        }
                    }
                }

                foreach (var kvp in tasks)
                {
                    try
                    {
                        var leaseToken = await kvp.Value.ConfigureAwait(false);
                        // Stored under the product id carried by the returned lease, not under the
                        // dictionary key.
                        data.LeaseTokens[leaseToken.ProductId] = leaseToken;
                    }
                    catch (Exception e)
                    {
                        // Each failure is handled alone, so one failed renewal does not stop the
                        // others from being saved.
                        var leaseState = data.LeaseTokens[kvp.Key].State;
                        if (e is TelteRaCloudZooServerException se && se.Data.Contains("Error") && _catchableErrors.Contains(se.Data["Error"].ToString()))
                        {
                            leaseState = LeaseToken.LeaseState.RemotelyVoided;
                        }

                        // A new failure id and the current time mark the attempt, which
                        // _FileSyncAsync reports and which resets the one-tenth retry wait.
                        LeaseToken updateFailedToken = new LeaseToken(data.LeaseTokens[kvp.Key].RawToken, data.LeaseTokens[kvp.Key].Version, leaseState, Guid.NewGuid(), DateTime.UtcNow, new ExceptionInfo(e));
                        data.LeaseTokens[kvp.Key] = updateFailedToken;
                    }
                }

                _data.SetData(data);
            }
            finally
            {
                _eventHandle.Set();
            }
        }

        /// <summary>
        /// Voids every valid lease of this Version that is PendingInactive, or also Active when
        /// voidActiveProducts is set, unless its product is exempt. A success becomes Inactive; a
        /// failure stays PendingInactive and is retried by a later lease watch.
        /// </summary>
        async Task _VoidPendingInactiveLeasesAsync(CancellationToken cancelToken, IEnumerable<Guid> exemptProducts, bool voidActiveProducts)
        {
            await _eventHandle.WaitAsync(cancelToken).ConfigureAwait(false);
            try
            {
                var data = _data.GetData() ?? new CloudZooData();
                var originalLeaseTokens = new Dictionary<Guid, LeaseToken>(data.LeaseTokens);
                var tasks = new Dictionary<Guid, Task>();
                foreach (var x in originalLeaseTokens)
                {
                    if (x.Value.IsValid
                    && ((voidActiveProducts && x.Value.State == LeaseToken.LeaseState.Active) || x.Value.State == LeaseToken.LeaseState.PendingInactive)
                    && x.Value.Version == Version
                    && !exemptProducts.Contains(x.Key))
                    {
                        tasks[x.Key] = _VoidLeaseAsync(cancelToken, x.Value);
                    }
                }

                foreach (var kvp in tasks)
                {
                    LeaseToken.LeaseState localState;
                    try
                    {
                        await kvp.Value.ConfigureAwait(false);
                        localState = LeaseToken.LeaseState.Inactive;
                    }
                    catch (Exception)
                    {
                        localState = LeaseToken.LeaseState.PendingInactive;
                    }

                    var currentLeaseToken = data.LeaseTokens[kvp.Key];
                    // Only the state changes; the raw token and the failure fields are carried
                    // over unchanged.
                    data.LeaseTokens[kvp.Key] = new LeaseToken(currentLeaseToken.RawToken, currentLeaseToken.Version, localState, currentLeaseToken.LastUpdateFailureId, currentLeaseToken.LastUpdateFailureTime, currentLeaseToken.LastUpdateExceptionInfo);
                }

                _data.SetData(data);
            }
            finally
            {
                _eventHandle.Set();
            }
        }

        /// <summary>
        /// One timer tick: sync with the store every time, and run the lease watch when more than
        /// two minutes have passed since its last run. The watch time is stamped only after the
        /// watch returns.
        /// </summary>
        async Task _BackgroundUpdates()
        {
            try
            {
                await _FileSyncAsync().ConfigureAwait(false);
                if (_lastLeaseWatchExecutionDate < DateTime.UtcNow - TimeSpan.FromMinutes(2))
                {
                    await _LeaseWatchAsync().ConfigureAwait(false);
                    _lastLeaseWatchExecutionDate = DateTime.UtcNow;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Needs both tokens stored and the OAuth token unexpired; otherwise it throws before
        /// contacting anything. The refreshed OpenID token is saved under the lock and returned.
        /// </summary>
        public async Task<OpenIDConnectToken> UpdateOpenIDConnectTokenAsync(CancellationToken cancelToken, IProgress<ProgressInfo> progress)
        {
            await _eventHandle.WaitAsync(cancelToken).ConfigureAwait(false);
            try
            {
                progress?.Report(new ProgressInfo(ProgressState.UpdatingOpenIDToken));

                CloudZooData data = _data.GetData() ?? new CloudZooData();
                if (data.Oauth2Token == null || data.OpenIdToken == null || data.Oauth2Token.IsExpired) throw new TelteRaCloudZooMissingAuthTokenException();

                OpenIDConnectToken updatedToken = null;
                await InternalRhinoAccountsManager.ExecuteProtectedCodeAsync(async (secretKey) =>
                {
                    var openIDConnectToken = await InternalRhinoAccountsManager.UpdateOpenIDConnectTokenAsync(data.OpenIdToken, data.Oauth2Token, secretKey, cancelToken).ConfigureAwait(false);
                    updatedToken = openIDConnectToken;
                }).ConfigureAwait(false);
                data.OpenIdToken = updatedToken;
                _data.SetData(data);
                return updatedToken;
            }
            finally
            {
                _eventHandle.Set();
            }
        }

        /// <summary>
        /// Signs in through the accounts manager under the lock. The login prompt is requested only
        /// when no OAuth token is stored. Signing in as a different subject than the stored OpenID
        /// token throws a mismatch naming both accounts and leaves the store unchanged.
        /// </summary>
        public async Task<Tuple<OAuth2Token, OpenIDConnectToken>> LoginAsync(CancellationToken cancelToken, IProgress<ProgressInfo> progress, Func<Uri, Tuple<OpenIDConnectToken, OAuth2Token>, CancellationToken, Task<Uri>> redirectUriFn, bool keepListening, string userEmail)
        {
            await _eventHandle.WaitAsync(cancelToken).ConfigureAwait(false);
            try
            {
                CloudZooData data = _data.GetData() ?? new CloudZooData();
                var rhinoAccountsProgressInfo = new Progress<Rhino.Runtime.RhinoAccounts.RhinoAccoountsProgressInfo>(x =>
                {
                    if (x.State == Rhino.Runtime.RhinoAccounts.ProgressState.AwaitingLogin)
                        progress?.Report(new ProgressInfo(ProgressState.AwaitingLogin, x.Metadata));
                });

                Tuple<OpenIDConnectToken, OAuth2Token> newAuthTokens = null;
                await InternalRhinoAccountsManager.ExecuteProtectedCodeAsync(async (secretKey) =>
                {
                    var x = await InternalRhinoAccountsManager.GetAuthTokensAsync("CLIENT_ID_PLACEHOLDER", "CLIENT_SECRET_PLACEHOLDER", new string[] { "openid", "profile", "email", "groups", "licenses", "noexpire" }, data.Oauth2Token == null ? "login" : null, null, false, rhinoAccountsProgressInfo, redirectUriFn, keepListening, userEmail, secretKey, cancelToken).ConfigureAwait(false);
                    newAuthTokens = x;
                }).ConfigureAwait(false);

                if (data.OpenIdToken != null && newAuthTokens.Item1 != null && data.OpenIdToken.Sub != newAuthTokens.Item1.Sub)
                {
                    throw new Rhino.Runtime.RhinoAccounts.RhinoAccountsAuthTokenMismatchException(data.OpenIdToken.Name + " - " + data.OpenIdToken.Emails.FirstOrDefault(), newAuthTokens.Item1.Name + " - " + newAuthTokens.Item1.Emails.FirstOrDefault());
                }

                data.Oauth2Token = newAuthTokens.Item2;
                data.OpenIdToken = newAuthTokens.Item1;
                _data.SetData(data);
                // The order is flipped from the accounts manager's tuple to OAuth first, OpenID
                // second.
                return Tuple.Create(newAuthTokens.Item2, newAuthTokens.Item1);
            }
            finally
            {
                _eventHandle.Set();
            }
        }

        /// <summary>
        /// Plain sign-in: no redirect callback, no keep-listening, no preset email.
        /// </summary>
        public async Task<Tuple<OAuth2Token, OpenIDConnectToken>> LoginAsync(CancellationToken cancelToken, IProgress<ProgressInfo> progress)
        {
            var result = await LoginAsync(cancelToken, progress, null, false, null).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Revokes the auth tokens, then voids every stored lease on the server, then clears the
        /// store. If voiding throws, the store keeps its tokens and leases although the revoke call
        /// has already run.
        /// </summary>
        public async Task LogoutAsync(CancellationToken cancelToken, IProgress<ProgressInfo> progress)
        {
            await _eventHandle.WaitAsync(cancelToken).ConfigureAwait(false);
            try
            {
                progress?.Report(new ProgressInfo(ProgressState.LoggingOut));

                var data = _data.GetData() ?? new CloudZooData();
                await InternalRhinoAccountsManager.ExecuteProtectedCodeAsync(async (secretKey) =>
                {
                    await InternalRhinoAccountsManager.RevokeAllAuthTokensAsync(secretKey, cancelToken).ConfigureAwait(false);
                }).ConfigureAwait(false);
                if (data.LeaseTokens != null)
                {
                    await _VoidLeasesAsync(cancelToken, data.LeaseTokens.Values).ConfigureAwait(false);
                }

                data.Oauth2Token = null;
                data.OpenIdToken = null;
                data.LeaseTokens.Clear();
                _data.SetData(data);
            }
            finally
            {
                _eventHandle.Set();
            }
        }

        /// <summary>
        /// Gets a lease for productId: a valid one already held is handed back unless refresh is
        /// set; otherwise, after a sign-in when none is stored (loginPrompt asks the user first, and
        /// a no cancels), getGroupId chooses the group (null: the user's own licences) and the
        /// server is asked. Only a lease that passes IsValid is stored and returned.
        /// </summary>
        public async Task<Tuple<LeaseToken, OAuth2Token, OpenIDConnectToken>> GetLeaseAsync(CancellationToken cancelToken, IProgress<ProgressInfo> progress, Func<CancellationToken, Task<bool>> loginPrompt, Func<CancellationToken, Func<Task<OpenIDConnectToken>>, Task<string>> getGroupId, Guid productId, bool refresh)
        {
            // Read without the lock so a held, usable lease returns at once.
            var data = _data.GetData() ?? new CloudZooData();
            if (!refresh && data.Oauth2Token != null && data.OpenIdToken != null && data.LeaseTokens.TryGetValue(productId, out var heldToken)
                && heldToken.IsValid && heldToken.Version == Version && heldToken.State != LeaseToken.LeaseState.RemotelyVoided)
            {
                return Tuple.Create(heldToken, data.Oauth2Token, data.OpenIdToken);
            }

            // Sign-in happens before this method takes the handle, because LoginAsync takes it
            // itself; a refused prompt ends the call as cancelled.
            if (data.Oauth2Token == null || data.Oauth2Token.IsExpired || data.OpenIdToken == null)
            {
                if (!await loginPrompt(cancelToken).ConfigureAwait(false))
                    throw new OperationCanceledException(cancelToken);
                await LoginAsync(cancelToken, progress).ConfigureAwait(false);
            }

            // The group callback gets a way to refresh the OpenID token. That refresh also takes
            // the handle, so it must run before the lock below.
            var groupId = await getGroupId(cancelToken, () => UpdateOpenIDConnectTokenAsync(cancelToken, progress)).ConfigureAwait(false);

            await _eventHandle.WaitAsync(cancelToken).ConfigureAwait(false);
            try
            {
                progress?.Report(new ProgressInfo(ProgressState.GettingLease));

                // Read again under the lock, since sign-in or another process may have changed the
                // store since the first read.
                data = _data.GetData() ?? new CloudZooData();
                if (data.Oauth2Token == null || data.OpenIdToken == null || data.Oauth2Token.IsExpired) throw new TelteRaCloudZooMissingAuthTokenException();

                var leaseToken = await _GetLeaseTokenAsync(cancelToken, data.Oauth2Token, productId, groupId).ConfigureAwait(false);
                if (!leaseToken.IsValid) throw new TelteRaCloudZooInvalidLeaseTokenException();

                data.LeaseTokens[leaseToken.ProductId] = leaseToken;
                _data.SetData(data);
                return Tuple.Create(leaseToken, data.Oauth2Token, data.OpenIdToken);
            }
            finally
            {
                _eventHandle.Set();
            }
        }

        /// <summary>
        /// Voids one product's lease on the server and removes it only if the server call succeeds.
        /// An unknown product id does nothing.
        /// </summary>
        public async Task VoidLeaseAsync(CancellationToken cancelToken, IProgress<ProgressInfo> progress, Guid productId)
        {
            await _eventHandle.WaitAsync(cancelToken).ConfigureAwait(false);
            try
            {
                progress?.Report(new ProgressInfo(ProgressState.VoidingLease));

                var data = _data.GetData() ?? new CloudZooData();
                if (data.LeaseTokens.ContainsKey(productId))
                {
                    await _VoidLeaseAsync(cancelToken, data.LeaseTokens[productId]).ConfigureAwait(false);
                    data.LeaseTokens.Remove(productId);
                    _data.SetData(data);
                }
            }
            finally
            {
                _eventHandle.Set();
            }
        }

        /// <summary>
        /// Voids every stored lease in parallel; if any void fails, the store is left as it was.
        /// </summary>
        public async Task VoidAllLeasesAsync(CancellationToken cancelToken, IProgress<ProgressInfo> progress)
        {
            await _eventHandle.WaitAsync(cancelToken).ConfigureAwait(false);
            try
            {
                progress?.Report(new ProgressInfo(ProgressState.VoidingLeases));

                var data = _data.GetData() ?? new CloudZooData();
                await _VoidLeasesAsync(cancelToken, data.LeaseTokens.Values).ConfigureAwait(false);
                data.LeaseTokens.Clear();
                _data.SetData(data);
            }
            finally
            {
                _eventHandle.Set();
            }
        }

        /// <summary>
        /// Resolves any request for an assembly named CloudZooClient to the executing assembly, so
        /// references made under that name load from here.
        /// </summary>
        static CloudZooManager()
        {
            AppDomain.CurrentDomain.AssemblyResolve += delegate (object sender, ResolveEventArgs args)
            {
                AssemblyName assemblyName = new AssemblyName(args.Name);
                if (assemblyName.Name == "CloudZooClient")
                {
                    return System.Reflection.Assembly.GetExecutingAssembly();
                }
                return null;
            };
        }

        /// <summary>
        /// Creates the store's folder if it is missing, opens the store encrypted or as plain JSON,
        /// derives the path hash and lock name, optionally seeds auth tokens, and finally starts
        /// the timer loop.
        /// </summary>
        public CloudZooManager(string filepath, CloudZooVersion version, bool useLocalhost, IEnumerable<Guid> alwaysActiveProductIds, Tuple<OAuth2Token, OpenIDConnectToken> authTokens = null, bool encryptedDatabase = true)
        {
            string directory = Path.GetDirectoryName(filepath);
            if (Directory.Exists(directory) == false)
            {
                Directory.CreateDirectory(directory);
            }

            if (encryptedDatabase)
            {
                _data = new IPCEncryptedDatabase<CloudZooData>(filepath, 2097152L, Secrets.IPCDatabasePublicKey);
            }
            else
            {
                _data = new IPCJSONDatabase<CloudZooData>(filepath, 2097152L);
            }

            // Derived from the path text, so every manager opened on the same path gets the same
            // hash and lock name.
            _pathHash = Utilities.GenerateGuidFromData(Encoding.UTF8.GetBytes(filepath));

            this.Version = version;
            this.UseLocalhost = useLocalhost;

            // Uses the first eight characters of the hash's text form, the leading hex digits.
            var eventName = "com.teltera.zoo." + _pathHash.ToString().Substring(0, 8);
            _eventHandle = new NativeEventHandle(true, eventName);

            if (authTokens != null)
            {
                _eventHandle.Wait();
                try
                {
                    CloudZooData diskData = _data.GetData() ?? new CloudZooData();
                    // Seeds only when the given OAuth token differs from the stored one. The store
                    // is then replaced with just the two tokens, which drops any stored leases.
                    if (!authTokens.Item1.Equals(diskData.Oauth2Token))
                    {
                        var updatedData = new CloudZooData() { Oauth2Token = authTokens.Item1, OpenIdToken = authTokens.Item2 };
                        _data.SetData(updatedData);
                    }
                }
                finally
                {
                    _eventHandle.Set();
                }
            }

            // Started last, after the store and lock exist. The loop is handed a two-second
            // interval and the token that Dispose cancels.
            Func<Task> action = async () => await Utilities.TimerAsync(_timerTaskCancellationTokenSource.Token, TimeSpan.FromSeconds(2), _BackgroundUpdates).ConfigureAwait(false); ;
            _backgroundUpdatesTask = action();
        }

        /// <summary>
        /// Runs its cleanup only once. It cancels the timer token, closes the socket, and disposes
        /// the store, the lock and the pipe server.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _timerTaskCancellationTokenSource.Cancel();
                    _timerTaskCancellationTokenSource.Dispose();
                    _websocket?.Close();
                    _data.Dispose();
                    _eventHandle.Dispose();
                    _pipeServer?.Dispose();
                }


                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
