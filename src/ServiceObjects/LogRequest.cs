namespace Quabenor.Outlook.AddIn.ServiceObjects
{
    /// <summary>
    /// Body of a log upload: the buffered log events.
    /// </summary>
    public class LogRequest
    {
        public string[] Events;
    }
}
