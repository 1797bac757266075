using Quabenor.Outlook.AddIn.ServiceObjects;

namespace Quabenor.Outlook.AddIn
{
    /// <summary>
    /// Outcome of a service call: its status code and message. Any 2xx code is a success; 401 and 403 mean the
    /// session is no longer valid.
    /// </summary>
    public class QuabenorResult
    {
        public int Code { get; private set; }
        public string Message { get; private set; }
        public bool Success => Code >= 200 && Code < 300;
        public bool NeedsAuth => Code == 401 || Code == 403;

        public QuabenorResult()
        {
        }

        public QuabenorResult(int code, string message)
        {
            SetResult(code, message);
        }

        public void SetResult(JsonResult result)
        {
            SetResult(result.StatusCode, result.Message);
        }

        public void SetResult(int code, string message)
        {
            Code = code;
            Message = message;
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
