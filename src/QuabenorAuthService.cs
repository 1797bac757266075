/*
 * Signs a user in through two HTTP services and keeps the result on disk. A temporary token is
 * posted to the Warden URL and exchanged for a WardenAuth. That auth's token is then used against
 * the Citadel URL, first to get a device id and then to read the device's entitlements and feature
 * flags into a CitadelSession. Every call goes through SubmitRequest with a fresh handler and
 * returns a ServiceResponse holding either the result or an error message. SaveUserProfile writes
 * the profile as a plaintext length-prefixed version followed by an AES-encrypted body, and
 * LoadUserProfile reads it back in the same order and then refreshes the Citadel details. SignOut
 * removes the file and clears the add-in's in-memory profile.
 */
namespace Quabenor.Outlook.AddIn
{
    using System;
    using System.Linq;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using TracerX;
    using Util;
    using Authentication;
    using Newtonsoft.Json.Linq;
    using Properties;
    using ServiceObjects;

    /// <summary>
    /// Each call builds its own request, handler and client, so the only state shared between calls
    /// is the log prefix and the logger captured at construction.
    /// </summary>
    internal class QuabenorAuthService
    {
        /// <summary>
        /// Each method shadows this with a local that appends its own name, but SubmitRequest and
        /// DeleteProfile log with this class-level prefix only.
        /// </summary>
        private string logHeader;
        private Logger log;

        public QuabenorAuthService()
        {
            this.logHeader = "QuabenorAuthService::";
            // The add-in's shared logger is read once here, so ThisAddIn.Log must already be set
            // when this service is constructed.
            this.log = ThisAddIn.Log;
        }

        public async Task<ServiceResponse<WardenAuth>> ExchangeTemporaryToken(string tempToken)
        {
            var logHeader = this.logHeader + "ExchangeTemporaryToken::";
            // The path is appended by plain concatenation, so WardenUrl must end with a slash for
            // the address to be well formed.
            var url = ThisAddIn.CurrentEnvironment.WardenUrl + "tokens/current/exchange";
            var req = new HttpRequestMessage(HttpMethod.Post, url);
            // The temporary token itself is the bearer credential, and no body is sent with this
            // request.
            req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", tempToken);

            try
            {
                var resp = await SubmitRequest(req, GetHttpClientHandler(ThisAddIn.CurrentEnvironment.WardenUrl));

                if (resp.IsSuccessStatusCode)
                {
                    var respBody = await resp.Content.ReadAsStringAsync();

                    // Properties are resolved at runtime, so a response lacking data, entity or
                    // grant throws during member access and ends in the catch block rather than
                    // the else branch.
                    dynamic authData = JObject.Parse(respBody).GetValue("data");

                    // UserName is taken from entity.origin.id rather than a name field. The grant
                    // token kept here is the bearer that both Citadel calls send later.
                    var warden = new WardenAuth()
                    {
                        UserName = authData.entity.origin.id,
                        FullName = authData.entity.fullName,
                        Token = authData.grant.token
                    };

                    log.Info(logHeader + " Token exchange completed for " + warden.FullName + ".");

                    return new ServiceResponse<WardenAuth>(true, warden);
                }
                else
                {
                    // A non-success status is logged and returned as the failure message without
                    // any dialog; the dialog appears only when an exception is thrown.
                    var message = string.Format("Token exchange failed. {0}: {1}", resp.StatusCode, resp.ReasonPhrase);
                    log.Error(logHeader + " " + message, "ExchangeTemporaryToken", 80);
                    return new ServiceResponse<WardenAuth>(message);
                }

            }
            catch (Exception ex)
            {
                // Network failures and parse failures both land here: the full exception is
                // logged, a modal dialog is shown, and only a generic message reaches the caller.
                log.Error(string.Format("{0} Failed exchange temporary token. Exception: {1}", logHeader, ex), "ExchangeTemporaryToken", 86);
                MessageBox.Show("There was an error contacting the Quabenor Auth web-service. Please check that you are connected to the internet and try again", "Sign In Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return new ServiceResponse<WardenAuth>("An error occured while authenticating.");
            }
        }

        public async Task<ServiceResponse<CitadelSession>> GetCitadelDevice(WardenAuth auth)
        {
            var logHeader = this.logHeader + "GetCitadelDevice::";
            var url = ThisAddIn.CurrentEnvironment.CitadelUrl + "users/me/devices";
            var req = new HttpRequestMessage(HttpMethod.Post, url);
            // This bearer is the exchanged Warden token, so ExchangeTemporaryToken must have
            // succeeded before this call.
            req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", auth.Token);

            // The literal uses single quotes and unquoted names, which JObject.Parse accepts;
            // ToString then re-serialises it as standard double-quoted JSON.
            var body = JObject.Parse("{ clientId: 'outlook', appName: 'fuzeoutlook', appPlatform: 'windows' }").ToString();

            try
            {
                // Passing the body makes SubmitRequest attach it as application/json content on
                // this POST.
                var resp = await SubmitRequest(req, GetHttpClientHandler(ThisAddIn.CurrentEnvironment.CitadelUrl), body);

                if (resp.IsSuccessStatusCode)
                {
                    var respBody = await resp.Content.ReadAsStringAsync();

                    var citDevice = JObject.Parse(respBody).GetValue("data");

                    // The session starts with only the device id; entitlement flags and base URLs
                    // are filled in afterwards by GetCitadelDetails.
                    var session = new CitadelSession(citDevice.Value<long>("deviceId"));

                    return new ServiceResponse<CitadelSession>(true, session);
                }
                else
                {
                    var message = string.Format("Authentication failed. {0}: {1}", resp.StatusCode, resp.ReasonPhrase);
                    log.Error(logHeader + " " + message, "GetCitadelDevice", 111);
                    return new ServiceResponse<CitadelSession>(message);
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("{0} Failed exchange temporary token. Exception: {1}", logHeader, ex), "GetCitadelDevice", 117);
                MessageBox.Show("There was an error contacting the Quabenor Auth web-service. Please check that you are connected to the internet and try again", "Sign In Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return new ServiceResponse<CitadelSession>("An error occured while authenticating.");
            }
        }

        /// <summary>
        /// Fills in the session object it is given and returns that same instance. The device id
        /// must already be set, and the token is the Warden grant token.
        /// </summary>
        public async Task<ServiceResponse<CitadelSession>> GetCitadelDetails(CitadelSession session, string token)
        {
            var logHeader = this.logHeader + "GetCitadelDetails::";
            // For example, DeviceId 42 gives users/me/devices/42/options appended to the Citadel
            // base URL.
            var url = ThisAddIn.CurrentEnvironment.CitadelUrl + string.Format("users/me/devices/{0}/options", session.DeviceId);
            var req = new HttpRequestMessage(HttpMethod.Get, url);
            req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

            try
            {
                var resp = await SubmitRequest(req, GetHttpClientHandler(ThisAddIn.CurrentEnvironment.CitadelUrl));

                if (resp.IsSuccessStatusCode)
                {
                    var respBody = await resp.Content.ReadAsStringAsync();

                    var deviceInfo = JObject.Parse(respBody).GetValue("data");

                    // Each entitlement becomes an id and code pair. If the entitlements array is
                    // absent, Value returns null and Select throws, which ends in the catch block.
                    var list = deviceInfo.Value<JArray>("entitlements").Select(x =>
                        new CitadelEntitlement(x.Value<int>("id"), x.Value<string>("code"))).ToList();

                    // Any one of the three codes is enough to set HasMeetings. Neither flag is
                    // ever reset to false here, so flags set by an earlier call survive a later
                    // one.
                    if (list.HasEntitlement("quabenor-premium") || list.HasEntitlement("quabenor-pro") || list.HasEntitlement("quabenor-rooms"))
                    {
                        log.Info(logHeader + " Verified Meetings entitlement");
                        session.HasMeetings = true;
                    }


                    if (list.HasEntitlement("pbx-exten"))
                    {
                        // Calls need pbx-exten together with softphone or mobile. For example,
                        // pbx-exten plus mobile sets HasCalls, while softphone without pbx-exten
                        // does not.
                        if (list.HasEntitlement("softphone") || list.HasEntitlement("mobile"))
                        {
                            log.Info(logHeader + " Verified Call Services entitlement");
                            session.HasCalls = true;
                        }
                    }

                    // Both featureFlags and baseUrls are optional; if either is missing,
                    // session.BaseUrls keeps whatever value it already had.
                    var featureFlags = deviceInfo.Value<JObject>("featureFlags");
                    if (featureFlags != null)
                    {
                        var overrides = featureFlags.Value<JObject>("baseUrls");
                        if (overrides != null)
                        {
                            // Either override may be null on its own. Note that CanaryOverrides
                            // receives the goapi value first and the ucapi value second.
                            var urlPlanService = overrides.Value<string>("ucapi");
                            var urlGoService = overrides.Value<string>("goapi");
                            session.BaseUrls = new CanaryOverrides(urlGoService, urlPlanService);
                        }
                    }

                    return new ServiceResponse<CitadelSession>(true, session);
                }
                else
                {
                    var message = string.Format("Authentication failed. {0}: {1}", resp.StatusCode, resp.ReasonPhrase);
                    log.Error(logHeader + " " + message, "GetCitadelDetails", 166);
                    return new ServiceResponse<CitadelSession>(message);
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("{0} Failed to get account info. Exception: {1}", logHeader, ex), "GetCitadelDetails", 172);
                MessageBox.Show("There was an error contacting the Quabenor account info web-service. Please check that you are connected to the internet and try again", "Sign In Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return new ServiceResponse<CitadelSession>("An error occured while authenticating.");
            }
        }

        /// <summary>
        /// Returns null when the file is missing, empty, has a short version header, or has a
        /// version other than 1.0. Otherwise it reads back exactly the layout that SaveUserProfile
        /// writes.
        /// </summary>
        public async Task<UserProfile> LoadUserProfile()
        {
            var logHeader = this.logHeader + "ReadProfile::";
            // GetProfilePath also creates the profile folder if it does not exist yet.
            var path = GetProfilePath();
            
            if (File.Exists(path))
            {
                log.Info(this.logHeader + " Loading existing user profile.");
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    
                    // If file stream is empty
                    if (fs.Length < 1)
                    {
                        log.Warn(this.logHeader + " User profile is corrupt or empty.");
                        fs.Close();
                        DeleteProfile();
                        return null;
                    }

                    // Read the version 
                    var len = fs.ReadByte();
                    // The first byte holds the length of the UTF-8 version string, 0 to 255,
                    // matching the single byte SaveUserProfile writes.
                    var data = new byte[len];
                    var numBytesRead = fs.Read(data, 0, len);

                    // A single Read can return fewer bytes than requested; any shortfall is
                    // treated as corruption and the file is deleted.
                    if(numBytesRead != len)
                    {
                        log.Error(string.Format("{0} Error reading version string. Expected {1} bytes got {2}. ", logHeader, len, numBytesRead), "LoadUserProfile", 203);
                        fs.Close();
                        DeleteProfile();
                        return null;
                    }

                    var version = Encoding.UTF8.GetString(data);
                    // The version must be exactly 1.0, ignoring case. For example, 1.1 returns
                    // null, but unlike the corrupt cases the file is left in place.
                    if (!version.Equals("1.0", StringComparison.InvariantCultureIgnoreCase))
                    {
                        log.Warn(logHeader + " Profile version [" + version + "] incompatible with expected version. [1.0]");
                        return null;
                    }

                    // Read the encrypted content
                    using (SymmetricAlgorithm algorithm = new AesCryptoServiceProvider())
                    {
                        // Key and IV come from resources as ASCII bytes, identical to
                        // SaveUserProfile. Their lengths must be valid AES sizes, or these setters
                        // throw.
                        algorithm.Key = Encoding.ASCII.GetBytes(Properties.Resources.Key);
                        algorithm.IV = Encoding.ASCII.GetBytes(Properties.Resources.InitialVector);
                        ICryptoTransform transform = algorithm.CreateDecryptor();

                        var p = new UserProfile();
                        p.Version = version;
                        // The stream is now positioned just after the version bytes, which is
                        // exactly where SaveUserProfile started its encrypted stream.
                        using (CryptoStream cryptoStream = new CryptoStream(fs, transform, CryptoStreamMode.Read))
                        using (BinaryReader reader = new BinaryReader(cryptoStream))
                        {
                            // The order must match SaveUserProfile field for field: environment,
                            // user name, token, full name, then device id. ReadString expects the
                            // length prefix that BinaryWriter writes.
                            p.Environment = reader.ReadString();

                            p.WardenAuth = new WardenAuth() {
                                UserName = reader.ReadString(),
                                Token = reader.ReadString(),
                                FullName = reader.ReadString()
                            };

                            p.CitadelAuth = new CitadelSession(reader.ReadInt64());
                        }

                        // A device id alone does not restore entitlements or base URLs, so they
                        // are fetched again with the saved token. The response is not inspected,
                        // so the profile is returned even when that refresh fails.
                        if(p?.CitadelAuth != null)
                        {
                            await GetCitadelDetails(p.CitadelAuth, p.WardenAuth.Token);
                        }
                        

                        return p;
                    }
                    
                }
            }

            return null;
        }

        /// <summary>
        /// The work runs on the thread pool and replaces any existing file. The profile, its
        /// WardenAuth and CitadelAuth, and all of its strings must be non-null, because
        /// BinaryWriter.Write throws on a null string.
        /// </summary>
        public async Task SaveUserProfile(UserProfile profile)
        {
           await Task.Run(() => 
            {
                using (SymmetricAlgorithm algorithm = new AesCryptoServiceProvider())
                {
                    algorithm.Key = Encoding.ASCII.GetBytes(Properties.Resources.Key);
                    algorithm.IV = Encoding.ASCII.GetBytes(Properties.Resources.InitialVector);
                    ICryptoTransform transform = algorithm.CreateEncryptor();

                    // Create the path if it doesn't exist.
                    var path = GetProfilePath();

                    // Save the profile file
                    using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                    {
                        // Write a single byte of version information [ 0 - 255 ] then write the version 
                        // string UTF-8. This allows the serialization to support updates without totally
                        // breaking the add-in.
                        var bytesVersion = Encoding.UTF8.GetBytes(profile.Version);
                        // Convert.ToByte throws OverflowException if the version exceeds 255
                        // bytes. For example, 1.0 is 3 bytes, so the file starts with 0x03
                        // followed by those three bytes.
                        fileStream.WriteByte(Convert.ToByte(bytesVersion.Length));
                        fileStream.Write(bytesVersion, 0, bytesVersion.Length);

                        // Write the encrypted profile data.
                        using (CryptoStream cryptoStream = new CryptoStream(fileStream, transform, CryptoStreamMode.Write))
                        using (BinaryWriter writer = new BinaryWriter(cryptoStream))
                        {
                            writer.Write(profile.Environment);
                            writer.Write(profile.WardenAuth.UserName);
                            writer.Write(profile.WardenAuth.Token);
                            writer.Write(profile.WardenAuth.FullName);
                            // LoadUserProfile reads this back with ReadInt64, so the value written
                            // must occupy eight bytes.
                            writer.Write(profile.CitadelAuth.DeviceId);
                        }
                    }
                }
            });
        }

        public void SignOut()
        {
            // DeleteProfile logs failures instead of throwing, so the in-memory profile is cleared
            // even if the file could not be removed.
            DeleteProfile();
            Globals.ThisAddIn.Profile = null;
        }

        /// <summary>
        /// Logs the request with its token masked, attaches the optional JSON body, and sends it.
        /// The response is returned unchecked; callers test IsSuccessStatusCode themselves.
        /// </summary>
        private async Task<HttpResponseMessage> SubmitRequest(HttpRequestMessage req, HttpClientHandler handler, string body = null)
        {
            var reqMsg = string.Format("{0}Request [{1}]: Headers: {2}", logHeader, req.RequestUri, req.Headers);

            // Remove the token from the log
            var token = req.Headers?.Authorization?.Parameter;
            if (!string.IsNullOrWhiteSpace(token))
            {
                // Only the first four characters are kept. For example, a token abcd1234 appears
                // in the log as abcd--TRUNCATED--.
                reqMsg = reqMsg.Replace(token, token.Substring(0, 4) + "--TRUNCATED--");
            }

            log.Info(reqMsg);

            if (body != null)
            {
                req.Content = new StringContent(body, Encoding.UTF8, "application/json");
            }

            // Disposing the client also disposes the handler passed in, which is why every call
            // gets a new handler from GetHttpClientHandler.
            using (HttpClient client = new HttpClient(handler))
            {
                var resp = await client.SendAsync(req);

                // The Body slot logs the body that was sent with the request, alongside the
                // response's status, reason and headers.
                log.Info(string.Format("{0}Response [{1}]: {2} {3}\r\nHeaders: {4}\r\nBody: {5}",
                            logHeader, req.RequestUri, resp.StatusCode, resp.ReasonPhrase, resp.Headers, body));

                return resp;
            }
        }

        private string GetProfilePath()
        {
            var profileDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SoldaTia/Outlook/");

            // Load, save and delete all call this, so whichever runs first creates the folder
            // under the user's local application data.
            if (!Directory.Exists(profileDir))
            {
                Directory.CreateDirectory(profileDir);
            }

            return Path.Combine(profileDir, "UserProfile.dat");
        }

        private bool DeleteProfile()
        {
            try
            {
                // File.Delete does not throw when the file is absent, so this returns true even if
                // no profile existed.
                File.Delete(GetProfilePath());
                log.Info(logHeader + " profile deleted.");
                return true;
            }
            catch (Exception ex)
            {
                log.Error(string.Format("{0} Failed to delete profile.{1}{2}", logHeader, Environment.NewLine, ex), "DeleteProfile", 332);
                return false;
            }
        }

        private HttpClientHandler GetHttpClientHandler(string serviceBase)
        {
            // The handler accepts gzip and deflate responses and takes its proxy from
            // ProxyHelper.DetermineProxy for the given service base URL.
            var handler = new HttpClientHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
                Proxy = ProxyHelper.DetermineProxy(serviceBase)
            };
            return handler;
        }
    }
}
