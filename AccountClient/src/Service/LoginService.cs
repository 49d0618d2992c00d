/*
 * Drives account sign-in, sign-up, status long polling and link signing over two channels. One is
 * signed XML RPC calls to the account server through a lazily built cloud client. The other is
 * JSON calls to a local service through a lock-serialized command client and a separate long-poll
 * client. CreateRpcRequest builds each RPC body, and ProcessRpcCommonResponse checks each reply
 * before a value is read. Login chains activation, account lookup, a token request and a PUT to
 * the local service, while CreateAccount chains creation, activation and PartialLogin. The RPC and
 * login page addresses are static and filled by the constructor, which must run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using AccountClient.REST;
using AccountClient.Properties;
using NLog;
using Utils;
using Newtonsoft.Json;
using WebRedirection;

namespace AccountClient.Service
{
    public class LoginService : ILoginService
    {
        /// <summary>
        /// Base address of the local service; every relative path passed to CommandClient and
        /// LongPollClient, such as /api/apf/account, resolves against it.
        /// </summary>
        private static readonly Uri BaseUri = new Uri("http://localhost:9110/");
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const string OriginHttpHeaderName = "Origin";

        /// <summary>
        /// Shared by all LoginService instances for command requests to the local service; its
        /// internal semaphore lets only one of these requests run at a time across the process.
        /// </summary>
        private static readonly ServiceHttpClient CommandClient = new ServiceHttpClient(BaseUri, Logger);
        /// <summary>
        /// Kept apart from CommandClient so that a long poll, which the server may hold open, does
        /// not take the command semaphore and cannot block logins, logouts or link requests while
        /// it waits.
        /// </summary>
        private static readonly HttpClient LongPollClient = new HttpClient(new LoggingHandler(new WebRequestHandler {
            UseDefaultCredentials = true, UnsafeAuthenticatedConnectionSharing = true
        }, Logger, new List<string>())) {
            BaseAddress = BaseUri
        };

        /// <summary>
        /// Built on first use by GetCloudHttpClient and then reused for the life of the process;
        /// the handlers are held alongside the client that wraps them.
        /// </summary>
        private static HttpClient _cloudClient;
        private static HttpClientHandler _cloudHandler;
        private static LoggingHandler _cloudLoggingHandler;

        /// <summary>
        /// Static, yet assigned by the instance constructor, so constructing a second LoginService
        /// with the other environment flag switches these addresses for every existing instance
        /// too.
        /// </summary>
        private static string _loginPageUri;
        private static string _rpcV1Uri;
        private static string _rpcV3Uri;

        /// <summary>
        /// Timestamp from the last account info received, sent on the next long poll;
        /// PollAccountInfo resets it to 0 whenever an attempt yields no info.
        /// </summary>
        private long _timestamp;
        /// <summary>
        /// Used both as the number of long-poll attempts and as the number of extra PUT attempts
        /// PutJsonAsync allows on BadRequest.
        /// </summary>
        private const int MaxRetryCount = 3;

        public LoginService(bool useTestEnvironment)
        {
            _loginPageUri = useTestEnvironment
                                ? Settings.Default.LoginPageTestUri
                                : Settings.Default.LoginPageProdUri;

            var rpcUriFormat = useTestEnvironment
                ? Settings.Default.RpcTestUri
                : Settings.Default.RpcProdUri;

            // The format setting must carry a {0} slot for the protocol version. The 1.1 address
            // serves every XML RPC request here, while the 3.0 address is only forwarded to the
            // local service during Login.
            _rpcV1Uri = string.Format(rpcUriFormat, "1.1");
            _rpcV3Uri = string.Format(rpcUriFormat, "3.0");
        }

        /// <summary>
        /// Runs once before the type is first used, giving the shared long-poll client keep-alive,
        /// a JSON accept header and an infinite timeout. The server may hold a poll up to the
        /// requested timeout, so only the cancellation token ends it.
        /// </summary>
        static LoginService()
        {
            LongPollClient.DefaultRequestHeaders.Connection.Clear();
            LongPollClient.DefaultRequestHeaders.Connection.Add("Keep-Alive");
            LongPollClient.DefaultRequestHeaders.Accept.Clear();
            LongPollClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            LongPollClient.Timeout = Timeout.InfiniteTimeSpan;
        }

        /// <summary>
        /// First stage for every RPC reply. A non-success HTTP status gives InternalError with no
        /// document; otherwise the body is parsed and the root's Status child is mapped
        /// case-insensitively, so Ok, ok and OK all give Success.
        /// </summary>
        private static async Task<Tuple<AccountResult, XmlDocument>> ProcessRpcCommonResponse(HttpResponseMessage rpcResponse)
        {
            if (!rpcResponse.IsSuccessStatusCode)
            {
                return Tuple.Create(AccountResult.InternalError, (XmlDocument)null);
            }

            // A null resolver stops the loader from fetching anything an incoming document
            // references, such as an external DTD.
            var xmlResponse = new XmlDocument { XmlResolver = null };
            // Malformed XML makes LoadXml throw; the exception is not caught here, so it reaches
            // the public method that issued the request.
            xmlResponse.LoadXml(await rpcResponse.Content.ReadAsStringAsync());
            var statusNode = xmlResponse.DocumentElement?.SelectSingleNode("Status");

            // A missing Status still returns the parsed document, but callers read the document
            // only after Success, so it goes unused in this case.
            if (statusNode == null)
            {
                return Tuple.Create(AccountResult.InternalError, xmlResponse);
            }

            switch (statusNode.InnerText.ToLower())
            {
                case "badcredentials":
                    return Tuple.Create(AccountResult.BadCredentials, xmlResponse);

                case "exists":
                    return Tuple.Create(AccountResult.AlreadyExists, xmlResponse);

                case "ok":
                    return Tuple.Create(AccountResult.Success, xmlResponse);

                default:
                    return Tuple.Create(AccountResult.InternalError, xmlResponse);
            }
        }

        /// <summary>
        /// Second stage for RPCs that return one value. After a Success status it reads the text at
        /// returnPath, an XPath relative to the root, so Data/Url reads the Url element inside
        /// Data. A missing node turns Success into InternalError, and every failure carries an
        /// empty string.
        /// </summary>
        private static async Task<Tuple<AccountResult, string>> ProcessRpcResponse(HttpResponseMessage rpcResponse, string returnPath = "Description")
        {
            var commonResponse = await ProcessRpcCommonResponse(rpcResponse);
            if (AccountResult.Success != commonResponse.Item1)
            {
                return new Tuple<AccountResult, string>(commonResponse.Item1, "");
            }

            var resultNode = commonResponse.Item2?.DocumentElement?.SelectSingleNode(returnPath);
            if (resultNode == null)
            {
                return Tuple.Create(AccountResult.InternalError, "");
            }
            return Tuple.Create(AccountResult.Success, resultNode.InnerText);
        }

        /// <summary>
        /// Second stage for the activation RPC. It maps Data/PlatformAccountStatus
        /// case-insensitively: active gives Success, inprocess gives NotCreatedYet, and syncfailed,
        /// any other value or a missing node gives InternalError. The string part is always empty.
        /// </summary>
        private static async Task<Tuple<AccountResult, string>> ProcessRpcActivateResponse(HttpResponseMessage rpcResponse)
        {
            var commonResponse = await ProcessRpcCommonResponse(rpcResponse);
            if (AccountResult.Success != commonResponse.Item1)
            {
                return new Tuple<AccountResult, string>(commonResponse.Item1, "");
            }

            var platformAccountStatus = commonResponse.Item2?.DocumentElement?.SelectSingleNode("Data/PlatformAccountStatus");
            if (platformAccountStatus == null)
            {
                return Tuple.Create(AccountResult.InternalError, "");
            }

            switch (platformAccountStatus.InnerText.ToLower())
            {
                case "active":
                    return Tuple.Create(AccountResult.Success, "");

                case "syncfailed":
                    Logger.Error("Account sync to platform failed");
                    return Tuple.Create(AccountResult.InternalError, "");

                case "inprocess":
                    Logger.Warn("Account is not yet created on platform");
                    return Tuple.Create(AccountResult.NotCreatedYet, "");

                default:
                    return Tuple.Create(AccountResult.InternalError, "");
            }
        }

        /// <summary>
        /// Returns the shared cloud client, creating it on the first call with a JSON accept header
        /// and an Origin header. The Origin value comes from the production login page setting,
        /// whichever environment the constructor chose.
        /// </summary>
        private HttpClient GetCloudHttpClient()
        {
            if (_cloudClient != null)
            {
                return _cloudClient;
            }

            _cloudHandler = new HttpClientHandler();
            _cloudLoggingHandler = new LoggingHandler(_cloudHandler, Logger, new List<string>());
            _cloudClient = new HttpClient(_cloudLoggingHandler);
            _cloudClient.DefaultRequestHeaders.Accept.Clear();
            _cloudClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            _cloudClient.DefaultRequestHeaders.Add(OriginHttpHeaderName, Settings.Default.LoginPageProdUri);
            return _cloudClient;
        }

        /// <summary>
        /// Logins to account server. 
        /// </summary>
        /// <param name="login">The login.</param>
        /// <param name="password">The password.</param>
        /// <returns>Success on success. Otherwise an error.</returns>
        public async Task<AccountResult> Login(string login, SecureString password, CancellationToken token)
        {
            // Login runs four steps in order and returns at the first failure: the activation RPC,
            // a lookup of the account's server URL on the login page, a password-grant token
            // request to that server, and a PUT of the refresh token to the local service.
            var client = GetCloudHttpClient();

            // The lines below are necessary to create new account on platform
            // 1. RSS will send ActivateRequest
            // 2. APF calls ActivateRequest
            // 3. If result of ActivateRequest is NotCreatedYet then wait for a while and try again
            // It is possible we have done all the actions above but account still not created on platform            
            // It seems to be very rare case
            using (var activateResponse = await ActivateRequest(client, login, password, token))
            {
                // Any activation result other than Success, NotCreatedYet included, ends the login
                // here and is returned as is.
                var result = await ProcessRpcActivateResponse(activateResponse);
                if (result.Item1 != AccountResult.Success)
                {
                    Logger.Info($"Login result: '{result.Item1}'. Reason: ActivateRequest returned '{result}'");
                    return result.Item1;
                }
            }

            // Escaping keeps characters such as + or & in the login from altering the query; for
            // example, a+b@c becomes a%2Bb%40c.
            var escapedString = Uri.EscapeDataString(login);
            LoginData loginData;
            using (var request = new HttpRequestMessage(HttpMethod.Get, $"{_loginPageUri}/api/1/accounts/?login={escapedString}"))
            using (var response = await client.SendAsync(request, token))
            {
                // A 404 is reported as NotCreatedYet, unlike the other failing statuses below,
                // which give InternalError.
                if (HttpStatusCode.NotFound == response.StatusCode)
                {
                    Logger.Info($"Login result: 'AccountResult.NotCreatedYet'. Reason: '{request.RequestUri}' returned 'HttpStatusCode.NotFound'");
                    return AccountResult.NotCreatedYet;
                }

                if (!response.IsSuccessStatusCode)
                {
                    Logger.Error($"Login result: 'AccountResult.InternalError'. Reason: '{request.RequestUri}' returned '{response.StatusCode}'");
                    return AccountResult.InternalError;
                }

                var rawResponseResult = await response.Content.ReadAsStringAsync();
                try
                {
                    // Deserialization errors are caught and logged with the raw body, giving
                    // InternalError instead of an exception.
                    loginData = JsonConvert.DeserializeObject<LoginData>(rawResponseResult);
                }
                catch (Exception e)
                {
                    Logger.Error($"Login result: 'AccountResult.InternalError'. Reason: failed to deserialize request '{request.RequestUri}' result '{rawResponseResult}' with exception: {e}");
                    return AccountResult.InternalError;
                }

                // A server URL equal to this fixed value is also treated as NotCreatedYet, so the
                // token request below is only sent to some other server.
                if (loginData.ServerUrl == "https://web-api-cloud.example")
                {
                    Logger.Info($"Login result: 'AccountResult.NotCreatedYet'. Reason: '{request.RequestUri}' returned '{rawResponseResult}'");
                    return AccountResult.NotCreatedYet;
                }
            }

            // Password-grant form. The value from password.ToPlainString() goes only to the
            // identity server's token endpoint; the PUT below carries the refresh token instead.
            var tokenRequest = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
                                         {
                                             new KeyValuePair<string, string>("grant_type", "password"),
                                             new KeyValuePair<string, string>("client_id", "backupAgent"),
                                             new KeyValuePair<string, string>("username", login),
                                             new KeyValuePair<string, string>("password", password.ToPlainString())
                                         });

            // Plain concatenation, so ServerUrl is expected without a trailing slash; a trailing
            // slash would produce a double slash before api.
            var idpAddress = loginData.ServerUrl + "/api/idp/v1/token";
            TokenData tokenData;
            using (var idpResponse = await client.PostAsync(idpAddress, tokenRequest, token))
            {
                if (!idpResponse.IsSuccessStatusCode)
                {
                    Logger.Error($"Login result: AccountResult.InternalError. Reason: '{idpAddress}' returned '{idpResponse.StatusCode}'");
                    return AccountResult.InternalError;
                }

                var rawIdpResponseResult = await idpResponse.Content.ReadAsStringAsync();
                try
                {
                    tokenData = JsonConvert.DeserializeObject<TokenData>(rawIdpResponseResult);
                }
                catch (Exception e)
                {
                    Logger.Error($"Login result: AccountResult.InternalError. Reason: failed to deserialize request '{idpAddress}' result '{rawIdpResponseResult}' with exception: {e}");
                    return AccountResult.InternalError;
                }
            }

            // The local service gets the refresh token, the identity server base and the 3.0 RPC
            // address, which is the only place _rpcV3Uri is used.
            var loginRequest = new ApfLoginData
                               {
                                   RefreshToken = tokenData.RefreshToken,
                                   IdpAddress = loginData.ServerUrl,
                                   RpcAddress = _rpcV3Uri
                               };

            // A 400 reply is retried up to MaxRetryCount more times inside PutJsonAsync; any other
            // non-success status gives InternalError at once.
            using (var responseLogin = await CommandClient.PutJsonAsync("/api/apf/account/login", loginRequest, MaxRetryCount, token))
            {
                return responseLogin.IsSuccessStatusCode ? AccountResult.Success : AccountResult.InternalError;
            }
        }

        /// <summary>
        /// Logins partially to account server.
        /// NOTE: Use only if user does not need to be redirected to other site.
        /// </summary>
        /// <param name="login">The login.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public async Task<AccountResult> PartialLogin(string login, SecureString password, CancellationToken token)
        {
            // Asks the account server, through the GetRedirect RPC, for a redirect URL holding a
            // cipher, then hands its two halves and the email to the local service, with no
            // identity token request.
            var client = GetCloudHttpClient();
            string[] data;
            using (var response = await GetRedirectRequest(client, login, password, token))
            {
                var result = await ProcessRpcResponse(response, "Data/Url");
                if (result.Item1 != AccountResult.Success)
                {
                    return result.Item1;
                }

                // parse url and cipher
                data = result.Item2.Split(new[] { "?cipher=" }, StringSplitOptions.None);
                // The URL must contain ?cipher= exactly once: X?cipher=ab!c splits into X and
                // ab!c, while zero or two occurrences give one or three parts and InternalError.
                if (2 != data.Length)
                {
                    return AccountResult.InternalError;
                }
            }

            // Every ! is removed from the cipher before it is sent, so ab!c goes out as abc.
            var accountRequest = new PartLoginData()
            {
                RsAddress = data[0],
                Cipher = data[1].Replace("!", ""),
                Email = login
            };
            using (var responseLogin = await CommandClient.PutJsonAsync("/api/apf/account/login", accountRequest, MaxRetryCount, token))
            {
                return responseLogin.IsSuccessStatusCode
                            ? AccountResult.Success // current user has already logged in
                            : AccountResult.InternalError;
            }
        }

        /// <summary>
        /// Logs out from account server.
        /// </summary>
        public async Task<bool> Logout(CancellationToken token)
        {
            // True only when the local service answers the DELETE with a success status;
            // cancellation before the command lock is taken throws instead.
            using (var responseLogout = await CommandClient.DeleteAsync("/api/apf/account/login", token))
            {
                return responseLogout.IsSuccessStatusCode;
            }
        }

        /// <summary>
        /// One long-poll attempt, returning the info (or null) with a flag telling PollAccountInfo
        /// whether a retry is worthwhile. All exceptions are caught here, so this method itself
        /// does not throw.
        /// </summary>
        private async Task<Tuple<AccountInfo, bool>> DoGetAccountInfo(string timeout, CancellationToken canceltoken = default(CancellationToken))
        {
            AccountInfo info = null;
            bool mayRetry = false;

            try
            {
                // Both the server-side hold time and the last received timestamp travel in the
                // query; timeout is inserted without escaping.
                using (var response = await LongPollClient.GetAsync($"/api/apf/account?timeout={timeout}&timestamp={_timestamp}", canceltoken))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        // A success body that fails to parse, or parses to null so that info.State
                        // throws, lands in the general catch below and counts as retryable.
                        info = JsonConvert.DeserializeObject<AccountInfo>(await response.Content.ReadAsStringAsync());
                        Logger.Debug($"/api/apf/account result received: {info.State} {info.Email}");
                    }

                    // Only 500, 502, 503 and 504 are retryable. A 2xx leaves the flag false, and
                    // other statuses such as 404 leave info null and stop polling.
                    mayRetry = response.StatusCode == HttpStatusCode.InternalServerError
                               || response.StatusCode == HttpStatusCode.BadGateway
                               || response.StatusCode == HttpStatusCode.ServiceUnavailable
                               || response.StatusCode == HttpStatusCode.GatewayTimeout;
                }
            }
            catch (TaskCanceledException e)
            {
                // Cancellation leaves mayRetry false, so PollAccountInfo stops instead of
                // retrying.
                Logger.Error($"Account polling task canceled: {e.Message}");
            }
            catch (Exception e)
            {
                Logger.Error($"Account polling task throws: {e.Message}");
                // Any other failure, such as a refused connection, is treated as retryable.
                mayRetry = true;
            }

            return new Tuple<AccountInfo, bool>(info, mayRetry);
        }
        
        /// <summary>
        /// Asks for account information.
        /// NOTE: It is a long-polling request.
        /// </summary>
        /// <param name="timeout">Max time of request processing on server side.</param>
        /// <param name="canceltoken">Can be used to cancel the current request.</param>
        /// <returns>Account info. Otherwise <code>null</code>.</returns>
        public async Task<AccountInfo> PollAccountInfo(string timeout, CancellationToken canceltoken = default(CancellationToken))
        {
            // Makes up to MaxRetryCount attempts, 1 s apart; for example, a 503 followed by a 200
            // gives one warning, a one-second wait and the parsed info.
            var result = new Tuple<AccountInfo, bool>(null, false);
            var attempt = 0;
            while (attempt < MaxRetryCount)
            {
                if (canceltoken.IsCancellationRequested)
                    break;

                result = await DoGetAccountInfo(timeout, canceltoken);
                // The timestamp follows the latest attempt, falling back to 0 when that attempt
                // produced no info.
                _timestamp = result.Item1?.Timestamp ?? 0;
                // Stops on info or on a non-retryable failure; after three retryable failures the
                // loop ends and null is returned.
                if ((result.Item1 != null) || (result.Item2 == false))
                    break;

                Logger.Warn($"Account info was not received - retrying: {attempt + 1} attempt");
                // Cancellation during the wait throws TaskCanceledException out of this method,
                // unlike cancellation inside DoGetAccountInfo.
                await Task.Delay(1000, canceltoken);
                ++attempt;
            }

            return result.Item1;
        }

        /// <summary>
        /// Creates a new account. Also logins to it.
        /// </summary>
        public async Task<AccountResult> CreateAccount(string username, SecureString password, string firstName, string lastName, bool isBusinessCustomer, CancellationToken token)
        {
            // Runs the CreateAccount RPC, then the activation RPC, then PartialLogin, returning
            // the first failing result.
            var client = GetCloudHttpClient();

            // 1) Creation
            using (var response = await CreateAccountRequest(client, username, password, firstName, lastName, isBusinessCustomer, token))
            {
                // Creation reads Description, the default return path, only to confirm it exists.
                // A reply without it gives InternalError, and an exists status gives
                // AlreadyExists.
                var result = await ProcessRpcResponse(response);
                if (result.Item1 != AccountResult.Success)
                {
                    return result.Item1;
                }

                // 2) Activation
                using (var activateResponse = await ActivateRequest(client, username, password, token))
                {
                    result = await ProcessRpcActivateResponse(activateResponse);
                }

                // NotCreatedYet is let through alongside Success, so partial login still runs
                // while the platform reports the account as in process.
                if (result.Item1 != AccountResult.Success && result.Item1 != AccountResult.NotCreatedYet)
                {
                    return result.Item1;
                }
            }

            // 3) Login partially
            return await PartialLogin(username, password, token);
        }

        /// <summary>
        /// Asks an account server (via an apf service) to get quota in an async mode.
        /// </summary>
        /// <param name="updateRules"></param>
        /// <param name="token">Task cancel token.</param>
        /// <returns>True if asking of quota has been successfully started.</returns>
        public async Task<bool> StartPollingQuota(UpdateRules updateRules, CancellationToken token)
        {
            // With null rules the PUT body is an empty string; otherwise it is the JSON of the
            // rules.
            var serializedData = "";
            if (updateRules != null)
            {
                serializedData = JsonConvert.SerializeObject(updateRules);
            }

            // StringContent without an encoding or media type is sent as text/plain in UTF-8, even
            // when the body holds JSON.
            using (var stringContent = new StringContent(serializedData))
            using (var response = await CommandClient.PutAsync("/api/apf/account/quota", stringContent, token))
            {
                return response.IsSuccessStatusCode;
            }
        }

        /// <summary>
        /// Updates local usage info from a storage.
        /// </summary>
        /// <param name="token">Task cancel token.</param>
        /// <returns>True if updating of usage has been successfully started.</returns>
        public async Task<bool> UpdateUsage(CancellationToken token)
        {
            // The body is empty; the result only says whether the local service accepted the
            // request.
            using (var stringContent = new StringContent(""))
            using (var response = await CommandClient.PutAsync("/api/apf/account/usage", stringContent, token))
            {
                return response.IsSuccessStatusCode;
            }
        }

        /// <summary>
        /// Check for when account server is avaibale to login.
        /// </summary>
        public async Task<TimeSpan> WhenCanLoginToAccountServer(string username, SecureString password, CancellationToken token)
        {
            // Returns half of the NextCall seconds from the GetCloudStatus RPC, or zero when the
            // RPC fails or the value is not positive.
            int retryTime; // in secs
            using (var response = await GetCloudStatusRequest(GetCloudHttpClient(), username, password, token))
            {
                var result = await ProcessRpcResponse(response, "Data/NextCall");
                if (result.Item1 != AccountResult.Success)
                {
                    return TimeSpan.Zero;
                }

                // A value that is not an integer makes int.Parse throw FormatException or
                // OverflowException, which reaches the caller.
                retryTime = int.Parse(result.Item2);
                if (retryTime <= 0)
                {
                    return TimeSpan.Zero;
                }
            }

            // Integer division: NextCall 7 gives 3 seconds, and NextCall 1 gives 0 seconds, the
            // same as the zero case above.
            return new TimeSpan(0, 0, retryTime / 2);
        }

        public async Task<Uri> GetLink(LinkType linkType, CancellationToken token = default(CancellationToken))
        {
            // Seven types map straight to an unsigned redirect URI. Buy and KB sign a redirect URI
            // through the local service, and Browse, Account, Default and CleanupBox fetch a
            // signed alias, so these may return null.
            switch (linkType)
            {
                case LinkType.Help:
                    return Redirector.GetUri(WebRedirection.LinkType.Help);
                case LinkType.Feedback:
                    return Redirector.GetUri(WebRedirection.LinkType.Feedback);
                case LinkType.ReleaseNotes:
                    return Redirector.GetUri(WebRedirection.LinkType.ReleaseNotes);
                case LinkType.PatentNotices:
                    return Redirector.GetUri(WebRedirection.LinkType.PatentNotices);
                case LinkType.ThirdPartyNotices:
                    return Redirector.GetUri(WebRedirection.LinkType.ThirdPartyNotices);
                case LinkType.Uninstall:
                    return Redirector.GetUri(WebRedirection.LinkType.Uninstall);
                case LinkType.Buy:
                    return await SignLink(Redirector.GetUri(WebRedirection.LinkType.InApp), token);
                case LinkType.Browse:
                    return await GetSignedAlias(Settings.Default.LinkAliasBrowse, token);
                case LinkType.ForgotPassword:
                    return Redirector.GetUri(WebRedirection.LinkType.ForgotPassword);
                case LinkType.KB:
                    return await SignLink(Redirector.GetUri(WebRedirection.LinkType.KB), token);
                case LinkType.Default:
                case LinkType.Account:
                    return await GetSignedAlias(Settings.Default.LinkAliasAccount, token);
                case LinkType.CleanupBox:
                    return await GetSignedAlias(Settings.Default.LinkAliasCleanupBox, token);
                default:
                    // An enum value with no case here throws.
                    throw new ArgumentOutOfRangeException(nameof(linkType), linkType, null);
            }
        }

        /// <summary>
        /// Sends the link as JSON to the local service and returns the signed link from its reply.
        /// It returns null when the status is not success or the returned link is blank; an
        /// unparsable returned link makes new Uri throw.
        /// </summary>
        public async Task<Uri> SignLink(Uri uri, CancellationToken token = default(CancellationToken))
        {
            var json = JsonConvert.SerializeObject(new LinkUrl()
            {
                Link = uri.ToString(),
            });

            Uri replyUri = null;
            using (var stringContent = new StringContent(json))
            using (var response = await CommandClient.PutAsync("/api/apf/account/link", stringContent, token))
            {
                var signedUrl = response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<LinkUrl>(await response.Content.ReadAsStringAsync()) : null;
                if (!string.IsNullOrWhiteSpace(signedUrl?.Link))
                {
                    replyUri = new Uri(signedUrl.Link);
                }
            }
            return replyUri;
        }

        /// <summary>
        /// Asks the local service for the signed link stored under alias, with the same null and
        /// Uri rules as SignLink; alias is placed in the path unescaped.
        /// </summary>
        private async Task<Uri> GetSignedAlias(string alias, CancellationToken token = default(CancellationToken))
        {
            Uri replyUri = null;
            using (var response = await CommandClient.GetAsync($"/api/apf/account/link/{alias}", token))
            {
                if (response.IsSuccessStatusCode)
                {
                    var link = JsonConvert.DeserializeObject<LinkUrl>(await response.Content.ReadAsStringAsync());
                    if (!string.IsNullOrWhiteSpace(link?.Link))
                    {
                        replyUri = new Uri(link.Link);
                    }
                }
            }
            return replyUri;
        }

        /// <summary>
        /// GetRedirect RPC carrying the MD5 of the password; BrandId and Subaccount are fixed
        /// values.
        /// </summary>
        private async Task<HttpResponseMessage> GetRedirectRequest(HttpClient client, string username, SecureString password, CancellationToken canceltoken)
        {
            // SortedDictionary keeps keys in order, which fixes both the order of values in the
            // signature and the order of elements under Data.
            var requestParams = new SortedDictionary<string, string>
            {
                { "BrandId", "1" },
                { "EmailAddress", username },
                { "Password", GetMd5(password.ToPlainString()) },
                { "Subaccount", "-1" }
            };

            using (var content = new StringContent(CreateRpcRequest("GetRedirect", requestParams)))
            {
                return await client.PostAsync(_rpcV1Uri, content, canceltoken);
            }
        }

        /// <summary>
        /// The RPC action named Login serves as the activation step for both Login and
        /// CreateAccount, sending the password as MD5.
        /// </summary>
        private async Task<HttpResponseMessage> ActivateRequest(HttpClient client, string username, SecureString password, CancellationToken canceltoken)
        {
            var requestParams = new SortedDictionary<string, string>
            {
                { "EmailAddress", username },
                { "Password", GetMd5(password.ToPlainString()) }
            };

            using (var content = new StringContent(CreateRpcRequest("Login", requestParams)))
            {
                return await client.PostAsync(_rpcV1Uri, content, canceltoken);
            }
        }

        /// <summary>
        /// Unlike the other RPCs, this one sends the password in plain form. Locale swaps hyphens
        /// for underscores, so en-US becomes en_US.
        /// </summary>
        private static async Task<HttpResponseMessage> CreateAccountRequest(HttpClient client, string username, SecureString password, string firstName, string lastName, bool isBusinessCustomer, CancellationToken canceltoken)
        {
            var requestParams = new SortedDictionary<string, string>
            {
                { "EmailAddress", username },
                { "FirstName", firstName },
                { "LastName", lastName },
                { "Locale", Thread.CurrentThread.CurrentUICulture.IetfLanguageTag.Replace('-', '_') },
                { "Password", password.ToPlainString() },
                { "BusinessCustomer", isBusinessCustomer ? "1" : "0" }
            };

            using (var content = new StringContent(CreateRpcRequest("CreateAccount", requestParams)))
            {
                return await client.PostAsync(_rpcV1Uri, content, canceltoken);
            }
        }

        /// <summary>
        /// GetCloudStatus RPC whose reply carries Data/NextCall, which WhenCanLoginToAccountServer
        /// reads.
        /// </summary>
        private static async Task<HttpResponseMessage> GetCloudStatusRequest(HttpClient client, string username, SecureString password, CancellationToken canceltoken)
        {
            var requestParams = new SortedDictionary<string, string>
            {
                { "EmailAddress", username },
                { "Password", GetMd5(password.ToPlainString()) }
            };

            using (var content = new StringContent(CreateRpcRequest("GetCloudStatus", requestParams)))
            {
                return await client.PostAsync(_rpcV1Uri, content, canceltoken);
            }
        }

        /// <summary>
        /// Adds ProductId and Source to the caller's collection, which is changed for the caller as
        /// well. Those keys must not already be present, since SortedDictionary throws on a
        /// duplicate key.
        /// </summary>
        private static string CreateRpcRequest(string action, ICollection<KeyValuePair<string, string>> requestParams)
        {
            requestParams.Add(new KeyValuePair<string, string>("ProductId", "519"));
            requestParams.Add(new KeyValuePair<string, string>("Source", "APFree"));

            // generate md5 as it prescribed by a spec
            var signedText = $"<RPC_SIGN_SECRET>#{action}";
            // For Login the sorted keys are EmailAddress, Password, ProductId and Source. The
            // signed text is therefore the fixed prefix, then #Login, then
            // #email#passwordMd5#productId#source in that order.
            foreach (var p in requestParams)
            {
                signedText += "#";
                signedText += p.Value;
            }

            // form xml request
            using (var stringWriter = new StringWriter())
            {
                using (var xmlWriter = XmlWriter.Create(stringWriter))
                {
                    // The result is a RequestRPC document with a version attribute, holding
                    // Action, then Sign (the MD5 of the signed text), then Data with one element
                    // per parameter.
                    xmlWriter.WriteDocType("RequestRPC", null, null, null);
                    xmlWriter.WriteStartElement("RequestRPC");
                    xmlWriter.WriteAttributeString("version", "1.1");
                    xmlWriter.WriteElementString("Action", action);
                    xmlWriter.WriteElementString("Sign", GetMd5(signedText));
                    xmlWriter.WriteStartElement("Data");
                    foreach (var p in requestParams)
                    {
                        xmlWriter.WriteElementString(p.Key, p.Value);
                    }
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                }
                // Read only after the inner using has disposed the XmlWriter, which flushes its
                // buffered output into stringWriter.
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes and returns 32 lowercase hex digits, two per byte, so byte 0x0A
        /// becomes 0a.
        /// </summary>
        private static string GetMd5(string value)
        {
            using (var md5 = MD5.Create())
            {
                byte[] buffer = md5.ComputeHash(Encoding.UTF8.GetBytes(value));
                var sb = new StringBuilder();
                foreach (var b in buffer)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }

    /// <summary>
    /// Wraps one HttpClient for the local service and runs PUT, GET and DELETE one at a time
    /// through a single-slot semaphore.
    /// </summary>
    internal class ServiceHttpClient
    {
        private readonly HttpClient _client;
        private readonly Logger _logger;
        private readonly SemaphoreSlim _locker = new SemaphoreSlim(1, 1);

        public ServiceHttpClient(Uri baseUri, Logger logger)
        {
            _logger = logger;
            var requestProcessingPipe = new LoggingHandler(new WebRequestHandler
                                                           {
                                                               UseDefaultCredentials = true,
                                                               UnsafeAuthenticatedConnectionSharing = true
                                                           }, logger, new List<string>());
            _client = new HttpClient(requestProcessingPipe) {BaseAddress = baseUri};
            _client.DefaultRequestHeaders.Connection.Clear();
            _client.DefaultRequestHeaders.Connection.Add("Keep-Alive");
            _client.DefaultRequestHeaders.Accept.Clear();
            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public async Task<HttpResponseMessage> PutAsync(string api, HttpContent content, CancellationToken token)
        {
            // The wait sits outside try, so a wait canceled by the token throws without releasing
            // a slot it never took.
            await _locker.WaitAsync(token);
            try
            {
                return await _client.PutAsync(api, content, token);
            }
            finally
            {
                // Released even when the request throws or is canceled, so later calls are not
                // blocked forever.
                _locker.Release();
            }
        }

        /// <summary>
        /// Serializes once and PUTs up to retries + 1 times, repeating only on 400 and with no
        /// delay; a retries value below 1 throws ArgumentException.
        /// </summary>
        public async Task<HttpResponseMessage> PutJsonAsync<T>(string api, T value, int retries, CancellationToken token)
        {
            if (retries < 1)
            {
                throw new ArgumentException($"Retries value '{retries}' should be >= 1");
            }

            var json = JsonConvert.SerializeObject(value);

            var attempt = 0;
            while (true)
            {
                // Each attempt gets its own content object, built from the same JSON and disposed
                // after that attempt.
                using (var content = new StringContent(json, Encoding.UTF8, "application/json"))
                {
                    var response = await PutAsync(api, content, token);
                    // With retries 3, attempts 0 to 2 that get a 400 log Attempt 1 to 3 of 3 and
                    // repeat; at attempt 3, a 400 is returned like any other status.
                    if (response.StatusCode != HttpStatusCode.BadRequest || attempt == retries)
                    {
                        _logger.Info($"PUT '{api}' returned '{response.StatusCode}'");
                        return response;
                    }

                    _logger.Warn($"PUT '{api}' returned '{response.StatusCode}'. Attempt {++attempt} of {retries}");
                    // Discarded 400 replies are disposed here; the returned response is owned and
                    // disposed by the caller.
                    response.Dispose();
                }
            }
        }

        /// <summary>
        /// Same lock discipline as PutAsync; the lock is held only until the response arrives, and
        /// the response then belongs to the caller.
        /// </summary>
        public async Task<HttpResponseMessage> GetAsync(string api, CancellationToken token)
        {
            await _locker.WaitAsync(token);
            try
            {
                return await _client.GetAsync(api, token);
            }
            finally
            {
                _locker.Release();
            }
        }

        public async Task<HttpResponseMessage> DeleteAsync(string api, CancellationToken token)
        {
            await _locker.WaitAsync(token);
            try
            {
                return await _client.DeleteAsync(api, token);
            }
            finally
            {
                _locker.Release();
            }
        }
    }
}
