/*
 * Account number, user name and capability flags for a meetings user.
 */
namespace Quabenor.Outlook.AddIn.ServiceObjects
{
    public class MeetingsUser
    {
        public long AccountNumber;
        public string Username;
        public MeetingCapabilities Capabilities;
    }
}
