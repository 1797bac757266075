using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;

namespace Quabenor.Outlook.AddIn
{
    /// <summary>
    /// A meeting as the meetings service returns it (see UcapiClient.ParseJsonMeeting), with the invitees that
    /// PatchMeeting sends.
    /// </summary>
    public class QuabenorMeeting
    {
        public int id;
        public string subject;
        public string Mode;
        public DateTime startTime;
        public DateTime endTime;
        public string url;
        public bool audiochimes;
        public bool autoaccept;
        public bool recording;
        public bool tollfree;
        public bool webinar;
        public bool muteOnEntry;
        public string InvitationBody;
        public long OwnerAccountId;
        public List<QuabenorInvitee> Invitees = new List<QuabenorInvitee>();
    }

    /// <summary>
    /// One invitee, taken from an Outlook recipient.
    /// </summary>
    public class QuabenorInvitee
    {
        public string Address;

        public QuabenorInvitee(Recipient recipient)
        {
            Address = recipient.Address;
        }
    }
}
