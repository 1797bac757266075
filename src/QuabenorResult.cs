using System.Net;
using Quabenor.Outlook.AddIn.ServiceObjects;

namespace Quabenor.Outlook.AddIn
{
    /// <summary>
    /// Outcome of a service call: its status code and message, judged by JsonResult's rules.
    /// </summary>
    public class QuabenorResult
    {
        private JsonResult result = new JsonResult();

        public int Code => result.StatusCode;
        public string Message => result.Message;
        public bool Success => result.IsSuccess;
        public bool NeedsAuth => result.IsUnauthorized;

        public QuabenorResult()
        {
        }

        public QuabenorResult(int code, string message)
        {
            SetResult(code, message);
        }

        public void SetResult(JsonResult result)
        {
            this.result = result;
        }

        public void SetResult(int code, string message)
        {
            result = new JsonResult((HttpStatusCode)code, message);
        }
    }

    /// <summary>
    /// Outcome of a service call with the value read from its reply.
    /// </summary>
    public class QuabenorResult<T> : QuabenorResult
    {
        public T Value { get; private set; }

        public void SetValue(T value)
        {
            Value = value;
        }
    }
}
