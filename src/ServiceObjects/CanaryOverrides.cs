/*
 * Immutable pair of API base URL strings, stored as CitadelSession.BaseUrls and set only by the
 * constructor.
 */
namespace Quabenor.Outlook.AddIn.ServiceObjects
{
    public class CanaryOverrides
    {
        public string GoAPI { get; private set; }
        public string UCAPI { get; private set; }
        public CanaryOverrides(string goApi, string ucApi)
        {
            GoAPI = goApi;
            UCAPI = ucApi;
        }
    }
}
