/*
 * Holds per-device session data: the device id is fixed at construction, and the other fields can
 * be assigned only by code inside this assembly.
 */
using Quabenor.Outlook.AddIn.ServiceObjects;

namespace Quabenor.Outlook.AddIn.Authentication
{
    public class CitadelSession
    {
        public long DeviceId { get; private set; }
        public string Extension { get; internal set; }
        public bool HasCalls { get; internal set; }
        public bool HasMeetings { get; internal set; }
        public CanaryOverrides BaseUrls { get; internal set; }

        public CitadelSession(long deviceId)
        {
            DeviceId = deviceId;
        }
    }
}
