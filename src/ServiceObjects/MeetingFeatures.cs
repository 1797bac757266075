/*
 * Two settable flags, Labs and NGV, with no behavior.
 */
namespace Quabenor.Outlook.AddIn.ServiceObjects
{
    public class MeetingFeatures
    {
        public bool Labs;
        public bool NGV;
    }
}
