/*
 * Holds five meeting preference flags, each nullable so it can be left unset.
 */
namespace Quabenor.Outlook.AddIn.ServiceObjects
{
    public class MeetingPreferences
    {
        public bool? CallMe;
        public bool? VOIP;
        public bool? DialIn;
        public bool? HostDelegate;
        public bool? LockTollFree;
    }

}
