/*
 * Carries an HTTP status with an optional message and parsed JSON payload, and classifies the
 * status for callers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;

namespace Quabenor.Outlook.AddIn.ServiceObjects
{
    public class JsonResult
    {
        public HttpStatusCode Status;
        public string Message;
        public JToken Data;
        public JsonResult()
        {
        }
        public JsonResult(HttpStatusCode status, string message)
        {
            Message = message;
            Status = status;
        }

        public int StatusCode
        {
            get { return (int)Status; }
        }

        /// <summary>
        /// True for 200 through 299, so 204 counts and 302 does not. A default-constructed result
        /// has status 0 and is not a success.
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                return StatusCode >= 200 && StatusCode < 300;
            }
        }

        public bool IsUnauthorized
        {
            get
            {
                return Status == HttpStatusCode.Unauthorized || Status == HttpStatusCode.Forbidden;

            }
        }
    }
}
