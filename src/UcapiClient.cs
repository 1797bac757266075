/*
 * Wraps the meetings REST service and the Citadel version service for the add-in. Initialize must
 * run first: it builds two HttpClients with their own handlers, the snake_case and camelCase JSON
 * settings, and the per-install device GUID. Setting a session token puts the same bearer token on
 * both clients and raises SessionChanged. Each public call builds a URL, sends it through JsonCall
 * (NoLogJsonCall for log upload), copies the status into a QuabenorResult and parses the JSON body
 * into the result's value only on success. Transport failures come back as a 500 result rather
 * than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Quabenor.Outlook.AddIn.ServiceObjects;
using Quabenor.Outlook.AddIn.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using TracerX;

namespace Quabenor.Outlook.AddIn {
  class UcapiClient {

    private const string UcapiError = "UCAPI call failed";

    // HTTP Header keywords
    private const string AuthHeaderKey = "Authorization";
    private const string WebResponseStatus = "WebResponseStatus";
    private const string WebResponseMessage = "WebResponseMessage";
    private const string ErrorMessage = "ErrorMessage";

    // Crypto data
    private const string InitVector = "IV_PLACEHOLDER16";
    private const string PassPhrase = "PASSPHRASE_PLACEHOLDER";
    private static CryptoBox crypter = new CryptoBox(PassPhrase, InitVector);

    // Support for multiple clients
    private HttpClient httpMeetingsClient;
    private HttpClient httpCitadelClient;
    private HttpClientHandler meetingsHandler;
    private HttpClientHandler citadelHandler;

    private JsonSerializerSettings ucapiJsonSettings;
    private JsonSerializerSettings citadelJsonSetting;

    // Create a new connection
    public void Initialize() {
      // The proxy is chosen once, from goApiUrl as it resolves at this moment, so a later change
      // of profile base URL does not change it until Initialize runs again.
      meetingsHandler = new HttpClientHandler() {
        AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
        Proxy = ProxyHelper.DetermineProxy(goApiUrl)
      };
      citadelHandler = new HttpClientHandler() {
        AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
        Proxy = ProxyHelper.DetermineProxy(goApiUrl)
      };
      // ServicePointManager is static, so this protocol list applies to every HTTP connection in
      // the AppDomain, not only these two clients.
      ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls
                                       | SecurityProtocolType.Tls11
                                       | SecurityProtocolType.Tls12
                                       ;
      // Setup the client for general meeting apis
      httpMeetingsClient = new HttpClient(meetingsHandler);
      httpMeetingsClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
      httpMeetingsClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("text/plain"));
      httpMeetingsClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("*/*"));
      // These AcceptEncoding defaults pair with the handler's AutomaticDecompression, so gzip or
      // deflate bodies reach JsonCall already decompressed.
      httpMeetingsClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
      httpMeetingsClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
      // Meetings API member names are snake_case (for example start_time), dates are handled as
      // UTC, and null members are left out when serializing.
      ucapiJsonSettings = new JsonSerializerSettings {
        NullValueHandling = NullValueHandling.Ignore,
        ContractResolver = new DefaultContractResolver {
          NamingStrategy = new SnakeCaseNamingStrategy()
        },
        DateTimeZoneHandling = DateTimeZoneHandling.Utc
      };

      // Setup the client for citadel requests
      httpCitadelClient = new HttpClient(citadelHandler);
      httpCitadelClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
      httpCitadelClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("text/plain"));
      httpCitadelClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("*/*"));
      httpCitadelClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
      httpCitadelClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
      // Citadel payloads use camelCase names instead; only GetNextVersion uses these settings.
      citadelJsonSetting = new JsonSerializerSettings {
        NullValueHandling = NullValueHandling.Ignore,
        ContractResolver = new DefaultContractResolver {
          NamingStrategy = new CamelCaseNamingStrategy()
        },
        DateTimeZoneHandling = DateTimeZoneHandling.Utc
      };

      // The GUID is created once and saved to user settings, so later runs send the same
      // X-Quabenor-Hint value on log uploads.
      DeviceGuid = Properties.Settings.Default.DeviceGuid;
      if(string.IsNullOrWhiteSpace(DeviceGuid)) {
        DeviceGuid = Guid.NewGuid().ToString();
        Properties.Settings.Default.DeviceGuid = DeviceGuid;
        Properties.Settings.Default.Save();
      }
    }

        /// <summary>
        /// Resolved on every read: the GoAPI base from the signed-in profile wins, and the
        /// environment's GoUrl is used when the profile or any link in that chain is null. Callers
        /// append paths that start with '/'.
        /// </summary>
        private string goApiUrl {
            get {         
                var url = Globals.ThisAddIn.Profile?.CitadelAuth?.BaseUrls?.GoAPI;
                return url ?? ThisAddIn.CurrentEnvironment.GoUrl;
            }
        }

    #region Session Management
    /// <summary>
    /// Raised only when the token actually changes, and only after both clients' Authorization
    /// headers have been updated.
    /// </summary>
    public event EventHandler SessionChanged;

    // aka JWT
    private string session = string.Empty;
    // Managed session Id
    public string SessionId {
      get { return session; }
      private set {
        // An equal value returns early, so setting the same token again neither rebuilds headers
        // nor raises the event. The setter touches both clients, so it needs Initialize to have
        // run first.
        if(session != value) {
          session = value;
          if(session == null) {
            httpMeetingsClient.DefaultRequestHeaders.Authorization = null;
            httpCitadelClient.DefaultRequestHeaders.Authorization = null;
          } else {
            httpMeetingsClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", session);
            httpCitadelClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", session);
          }
          SessionChanged?.Invoke(this, new EventArgs());
        }
      }
    }

    public void SetSessionToken(string sessionToken) {
      SessionId = sessionToken;
    }

    /// <summary>
    /// Passing null, rather than an empty string, is what removes the Authorization header from
    /// both clients.
    /// </summary>
    public void ClearSessionToken() {
      SetSessionToken(null);
    }
    /// <summary>
    /// Filled by Initialize from settings and empty until then.
    /// </summary>
    private string DeviceGuid = string.Empty;
    #endregion

    #region Async REST-calls to UCAPI

    /// <summary>
    /// Drains the Splunk buffer and posts it to /v2/logs. With no buffered entries it makes no
    /// request and returns 200 with a message. A buffer that reports entries but dumps none gives
    /// code -1. Otherwise the response's status and message are returned, and on any non-success
    /// the dumped events go back into the buffer so a later call sends them again.
    /// </summary>
    public async Task<QuabenorResult> UploadLogsToSplunk() {
      var fResult = new QuabenorResult((int)HttpStatusCode.OK, "No logs to upload.");

      if(Logger.SplunkLogging.HasEntries) {
        string url = $"{goApiUrl}/v2/logs";
        var req = new LogRequest() { Events = Logger.SplunkLogging.DumpBuffer() };

        if(req.Events.Length == 0) {
          fResult.SetResult(-1, $"No events to upload, when events expected. HasEntries: {Logger.SplunkLogging.HasEntries}, Events: {req.Events.Length}");
          return fResult;
        }

        // Serialized with Newtonsoft's default settings, not ucapiJsonSettings, so property names
        // keep their declared casing.
        string data = Newtonsoft.Json.JsonConvert.SerializeObject(req);

        using(var request = new HttpRequestMessage(HttpMethod.Post, url)) {
          // Added to this request only, not to the client defaults, so no other call sends these
          // headers.
          request.Headers.Add("X-Quabenor-ClientType", "OutlookVSTO");
          request.Headers.Add("X-Quabenor-Platform", "win");
          request.Headers.Add("X-Quabenor-Hint", DeviceGuid);

          // isJson true sends application/json, truncateBody keeps the events out of any logged
          // request line, and the null client selects the meetings client with its bearer token.
          var response = await NoLogJsonCall(request, data, true, null, true);
          fResult.SetResult(response.StatusCode, response.Message);

          // NoLogJsonCall turns exceptions into a 500 result when no response arrived, so a
          // network failure also puts the events back.
          if(!response.IsSuccess) {
            Logger.SplunkLogging.ReinsertLogs(req.Events);
          }
        }
      }

      return fResult;
    }

    public async Task<QuabenorResult<QuabenorMeeting>> GetMeetingGo(int id) {
      QuabenorResult<QuabenorMeeting> fResult = new QuabenorResult<QuabenorMeeting>();
      // format=text asks for the plain-text invitation, which ParseJsonMeeting reads from
      // invite_template's text/plain member.
      string url = $"{goApiUrl}/v2/meetings/{id}?getInvitationText=1&format=text";
      var response = await JsonCall(url);
      fResult.SetResult(response);
      if(response.IsSuccess) {
        QuabenorMeeting meeting = ParseJsonMeeting(response.Data);
        fResult.SetValue(meeting);
      }
      return fResult;
    }

    public async Task<QuabenorResult<QuabenorMeeting>> CreateMeetingGo(Microsoft.Office.Interop.Outlook.AppointmentItem item, string moderatorEmail, string mode, MeetingDefaultSettings options) {
      QuabenorResult<QuabenorMeeting> fResult = new QuabenorResult<QuabenorMeeting>();
      var postUrl = $"{goApiUrl}/v2/meetings";
      var newMeeting = new CreateMeeting(item.Subject, item.Start, item.End, mode, options);
      if(item.Recipients?.Count > 0) {
        StringBuilder sb = new StringBuilder();
        foreach(Microsoft.Office.Interop.Outlook.Recipient invitee in item.Recipients) {
          var ourInvitee = new QuabenorInvitee(invitee);
          if(!string.IsNullOrWhiteSpace(ourInvitee.Address) && ourInvitee.Address != "Unknown") {
            sb.Append(ourInvitee.Address + ",");
          }
        }
        // TrimEnd drops the last separator; if every address was skipped, the result is an empty
        // string.
        newMeeting.Emails = sb.ToString().TrimEnd(new[] { ',' });
      }
      // isJson is left false, so the body goes out with the form-encoded content type JsonCall
      // picks.
      var response = await JsonCall(postUrl, newMeeting.ToString(), RequestType.POST);

      fResult.SetResult(response);
      if(response.IsSuccess) {
        fResult.SetValue(ParseJsonMeeting(response.Data));
      }

      return fResult;
    }

    public async Task<QuabenorResult<QuabenorMeeting>> UpdateMeetingGo(QuabenorMeeting updated) {
      QuabenorResult<QuabenorMeeting> fResult = new QuabenorResult<QuabenorMeeting>();

      // On success the response is parsed as a full meeting, so the returned value is the server's
      // copy rather than the object that was passed in.
      var postUrl = $"{goApiUrl}/v2/meetings/{updated.id}";
      var patch = new PatchMeeting(updated);

      var response = await JsonCall(postUrl, patch.ToString(), RequestType.PATCH);

      fResult.SetResult(response);
      if(response.IsSuccess) {
        fResult.SetValue(ParseJsonMeeting(response.Data));
      }

      return fResult;
    }

    public async Task<QuabenorResult<MeetingsUser>> GetPreferencesGo() {
      var fResult = new QuabenorResult<MeetingsUser>();
      var url = $"{goApiUrl}/v1/users/me?embed=capabilities";
      var response = await JsonCall(url);
      fResult.SetResult(response);

      if(response.IsSuccess) {
        // The whole response body is mapped onto MeetingsUser using snake_case names.
        var ok = response.Data.ToObject<MeetingsUser>(JsonSerializer.Create(ucapiJsonSettings));
        fResult.SetValue(ok);
      }

      return fResult;
    }

    public async Task<QuabenorResult<List<QuabenorMeeting>>> ListMeetingsGo(DateTime start, DateTime end) {
      var fResult = new QuabenorResult<List<QuabenorMeeting>>();
      var meetings = new List<QuabenorMeeting>();
      // XmlDateTimeSerializationMode.Utc converts local or unspecified times to UTC before
      // formatting, so both bounds reach the server in UTC whatever their Kind.
      var url = $"{goApiUrl}/v2/meetings?after={XmlConvert.ToString(start, XmlDateTimeSerializationMode.Utc)}&before={XmlConvert.ToString(end, XmlDateTimeSerializationMode.Utc)}";
      var response = await JsonCall(url);
      fResult.SetResult(response);
      // A success with an empty or non-array body still yields an empty list rather than null; a
      // failure leaves the value unset.
      if (response.IsSuccess) {
        JArray array = response.Data as JArray;
        if (array?.Count > 0) {
          foreach (JToken jitem in array) {
            QuabenorMeeting cmeeting = ParseJsonMeeting(jitem);
            meetings.Add(cmeeting);
          }
        }
        fResult.SetValue(meetings);
      }
      return fResult;
    }

    /// <summary>
    /// Reach out to Citadel to determine if a new version of the Add-in is avaialble for this user
    /// </summary>
    /// <returns>QuabenorResult<CitadelVersionResponse>.Value will only be true when the successfully request was made and returned data</returns>
    public async Task<QuabenorResult<CitadelVersionResponse>> GetNextVersion(CancellationToken cancelToken) {
      var fResult = new QuabenorResult<CitadelVersionResponse>();
      // The relative path is appended directly, so CitadelUrl must end with '/'.
      var url = ThisAddIn.CurrentEnvironment.CitadelUrl + $"applications/fuzeoutlook/windows/versions/{ThisAddIn.ProductVersion}/next";
      // Goes through the Citadel client with its camelCase data. The token lets the caller abandon
      // the check, and a cancellation comes back as a failed result.
      var response = await JsonCall(url, "", RequestType.GET, false, httpCitadelClient, false, cancelToken);
      fResult.SetResult(response);
      // A 204 counts as success but carries no body, so it leaves Value unset. Otherwise the
      // payload sits under the top-level data member.
      if (response.IsSuccess && response.Status != HttpStatusCode.NoContent) {
        var ok = response.Data["data"].ToObject<CitadelVersionResponse>(JsonSerializer.Create(citadelJsonSetting));
        fResult.SetValue(ok);
      }

      return fResult;
    }

    private enum RequestType : byte {
      GET = 0,
      POST,
      PATCH
    }
    #endregion

    /// <summary>
    /// Determine whether the logged in user was the owner of the given meeting (relevant for paid subscribers)
    /// </summary>
    /// <param name="meeting">Selected meeeting</param>
    /// <returns></returns>
    public bool DoesUserOwnMeeting(QuabenorMeeting meeting) {
      // Compares the signed-in account number with the user_id that ParseJsonMeeting stored as
      // OwnerAccountId.
      return ThisAddIn.UserSettings.AccountNumber == meeting.OwnerAccountId;
    }

    /// <summary>
    /// Sends one request on the given client, or the meetings client by default, and returns a
    /// JsonResult. Request failures never throw out of it: any exception, including cancellation or
    /// an unparsable body, is logged and becomes an error result. Both the request and the response
    /// body are always logged; truncateBody hides only the request body. data is sent only for POST
    /// and PATCH and is ignored for GET.
    /// </summary>
    private async Task<JsonResult> JsonCall(string url, string data = "", RequestType method = RequestType.GET, bool isJson = false, HttpClient client = null, bool truncateBody = false, CancellationToken cancelToken = default) {
      HttpResponseMessage response = null;
      JsonResult result = null;

      if (client == null) {
        client = httpMeetingsClient;
      }

      try {
        ThisAddIn.Log.Info($"[ucapi] REQUEST {method}:{url}{Environment.NewLine}Body: {(truncateBody ? "--TRUNCATED--" : data)}");
        var uri = new Uri(url);
        string contentType = isJson ? "application/json" : "application/x-www-form-urlencoded";
        switch (method) {
          case RequestType.GET:
            response = await client.GetAsync(uri, cancelToken);
            break;
          case RequestType.POST:
            response = await client.PostAsync(uri, new StringContent(data, Encoding.UTF8, contentType), cancelToken);
            break;
          case RequestType.PATCH:
            using (HttpRequestMessage req = new HttpRequestMessage(new HttpMethod("PATCH"), uri)) {
              req.Content = new StringContent(data, Encoding.UTF8, contentType);
              response = await client.SendAsync(req, cancelToken);
            }
            break;
        }
        // A non-success status is not an exception here. The body is still read and parsed, so
        // error payloads reach the caller in Data, and the caller decides by IsSuccess.
        result = new JsonResult(response.StatusCode, response.ReasonPhrase);

        if (response.Content != null) {
          string json = await response.Content.ReadAsStringAsync();
          if (!string.IsNullOrWhiteSpace(json)) {
            result.Data = JToken.Parse(json);
          }
        } else {
          result.Data = null;
        }

        ThisAddIn.Log.Info($"[ucapi] RESPONSE {method}:{url}{Environment.NewLine}Body: {result.Data ?? (JToken)"N/A"}");
      } catch (Exception ex) {
        ThisAddIn.Log.Error($"[ucapi] jsonCall to {url} failed (exception: {ex})");
        // A non-success status already recorded is kept and only Data is replaced. For example, a
        // 404 whose body is not valid JSON stays 404. A missing or successful result becomes 500
        // "Error".
        if (result == null || result.IsSuccess) {
          result = new JsonResult(HttpStatusCode.InternalServerError, "Error");
        }
        // Data holds a single JProperty named Error carrying the exception message, not the
        // response body.
        result.Data = new JProperty("Error", ex.Message);
      } finally {
        // response is not in a using block, so it is disposed here on both the success and the
        // failure path.
        response?.Dispose();
      }
      return result;
    }

    /// <summary>
    /// Sends a request the caller built, so headers set on it survive. Unlike JsonCall, it writes
    /// no log on success: the request and response lines are only written when an exception occurs.
    /// A null data string attaches no content, and no cancellation token is used.
    /// </summary>
    private async Task<JsonResult> NoLogJsonCall(HttpRequestMessage req, string data = "", bool isJson = false, HttpClient client = null, bool truncateBody = false) {
      HttpResponseMessage response = null;
      JsonResult result = null;

      // Only a null request throws; every later failure is returned as a result.
      if (req == null) { throw new ArgumentException("A request is required", "req"); }
            
      if (client == null) { client = httpMeetingsClient;}

      string contentType = isJson ? "application/json" : "application/x-www-form-urlencoded";
      string requestLog = string.Empty;
      string responseLog = string.Empty;
      try {
        requestLog = $"[ucapi] REQUEST {req.Method.Method}:{req.RequestUri.AbsoluteUri}{Environment.NewLine}Body: {(truncateBody ? "--TRUNCATED--" : data)}";

        if (!string.IsNullOrWhiteSpace(data)) {
          req.Content = new StringContent(data, Encoding.UTF8, contentType);
        }

        using (response = await client.SendAsync(req)) {
          result = new JsonResult(response.StatusCode, response.ReasonPhrase);

          string json = null;
          // The body is read only when the response media type contains "json", so a text or HTML
          // error page leaves json null.
          if (response.Content != null && response.Content.Headers?.ContentType?.MediaType?.ToLower().Contains("json") == true) {
            json = await response.Content.ReadAsStringAsync();
          }

          if (!string.IsNullOrWhiteSpace(json)) {
            try {
              result.Data = JToken.Parse(json);
            } catch (Exception ex) {
              ThisAddIn.Log.Error($"Failed to parse expected json response. ContentType: {response.Content?.Headers?.ContentType?.MediaType}{Environment.NewLine}Error: {ex}");
            }
          } else {
            result.Data = null;
          }
          // Logs the parsed body, or the raw text when parsing failed, or N/A when nothing was
          // read.
          responseLog =
            $"[ucapi] RESPONSE {req.Method.Method}:{req.RequestUri.AbsoluteUri}{Environment.NewLine}Body: {(result.Data ?? (JToken)(json ?? "N/A"))}";
        }
      } catch (Exception ex) {
        ThisAddIn.Log.Info(requestLog);
        if (!string.IsNullOrWhiteSpace(responseLog)) {
          ThisAddIn.Log.Info(responseLog);
        }
        ThisAddIn.Log.Error($"[ucapi] jsonCall to {req.RequestUri.AbsoluteUri} failed (exception: {ex})");
        // Unlike JsonCall, a result that was already built keeps its status, even a success. Only
        // when no response arrived does the call report 500.
        if (result == null) {
          result = new JsonResult(HttpStatusCode.InternalServerError, "Error");
        }
        result.Data = new JProperty("Error", ex.Message);
      } finally {
        response?.Dispose();
      }
      return result;
    }

    /// <summary>
    /// Maps the snake_case meeting JSON onto QuabenorMeeting by hand. Every member except
    /// invite_template must be present: a missing one makes the lookup null and its conversion
    /// throws out of the public method that called this. invite_template's text/plain member gives
    /// the invitation body, or null when the template is absent.
    /// </summary>
    private QuabenorMeeting ParseJsonMeeting(JToken data) {
      QuabenorMeeting ok = new QuabenorMeeting() {
        Mode = data["mode"].Value<string>(),
        id = data["id"].Value<int>(),
        subject = data["subject"].Value<string>(),
        audiochimes = data["enable_chimes"].Value<bool>(),
        autoaccept = data["auto_accept"].Value<bool>(),
        endTime = data["end_time"].Value<DateTime>(),
        url = data["access_url"].Value<string>(),
        startTime = data["start_time"].Value<DateTime>(),
        recording = data["auto_record"].Value<bool>(),
        tollfree = data["display_toll_free"].Value<bool>(),
        InvitationBody = data["invite_template"]?.Value<string>("text/plain"),
        OwnerAccountId = data["user_id"].Value<long>(),
        muteOnEntry = data["mute_on_entry"].Value<bool>()
      };
      return ok;
    }
  }
}
