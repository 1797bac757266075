/*
 * Four settable flags: webinar, recording, toll-free and international dial.
 */
namespace Quabenor.Outlook.AddIn.ServiceObjects
{
    public class MeetingCapabilities
    {
        public bool Webinar;
        public bool Recording;
        public bool Tollfree;
        public bool InternationalDial;
    }
}
