/*
 * Builds the URL-encoded form body for updating an existing meeting, using the same FormObject
 * helpers as CreateMeeting. The constructor copies the meeting's id, times, subject, mode and
 * flags from a QuabenorMeeting. It also flattens the invitees into a comma-separated address list.
 * ToString writes the fields in a fixed order and leaves out nulls and blank strings.
 */
using System;
using Newtonsoft.Json;
using System.Text;
using System.Linq;
using Newtonsoft.Json.Linq;
using Quabenor.Outlook.AddIn.Properties;

namespace Quabenor.Outlook.AddIn.ServiceObjects
{
    public class PatchMeeting : FormObject
    {
        public int MeetingId;
        public string Subject;
        public string Mode;
        public DateTime StartTime;
        public DateTime EndTime;
        public string Password;
        public string InvitationMessage;
        public string Emails;
        public bool? DisplayTollFree;
        public bool Viewable = true;
        public int Listable = 1;
        public bool? AutoRecord;
        public bool? EnableChimes;
        public bool? AutoAccept;
        public bool? MuteOnEntry;
        public bool? Ngv;
        public PatchMeeting(QuabenorMeeting meeting)
        {
            // MeetingId is kept for the caller and is not part of the body. MuteOnEntry and Ngv
            // stay null and are omitted.
            MeetingId = meeting.id;
            AutoAccept = meeting.autoaccept;
            AutoRecord = meeting.recording;
            DisplayTollFree = meeting.tollfree;
            EnableChimes = meeting.audiochimes;
            StartTime = meeting.startTime;
            EndTime = meeting.endTime;
            Subject = meeting.subject;
            Mode = meeting.Mode;
            // The null-conditional comparison is false when Invitees is null. Emails then stays
            // null, and no emails field is written.
            if (meeting.Invitees?.Count > 0)
            {
                var sb = new StringBuilder();
                foreach (var i in meeting.Invitees)
                    if (!string.IsNullOrWhiteSpace(i.Address) && i.Address != "Unknown")
                        sb.Append(i.Address + ",");
                // Blank and "Unknown" addresses are skipped and the last comma is trimmed, so A,
                // Unknown, B gives "A,B". If every address is skipped, the resulting empty string
                // is also omitted.
                Emails = sb.ToString().TrimEnd(',');
            }
        }

        public override string ToString()
        {
            // Unlike the create body, this one always turns invitations off and sends neither
            // created_via nor get_invitation_text.
            string output = "send_invitation=0";
            output += appendString(ParamPassword, Password);
            output += appendString(ParamSubject, Subject);
            output += appendString(ParamInvitationMessage, InvitationMessage);
            output += appendDate(ParamStart, StartTime);
            output += appendDate(ParamEnd, EndTime);
            output += appendBool(ParamDisplayTollFree, DisplayTollFree);
            output += appendBool(ParamViewable, Viewable);
            output += appendNumber(ParamListable, Listable);
            output += appendBool(ParamAutoRecord, AutoRecord);
            output += appendString(ParamMode, Mode);
            output += appendString(ParamEmails, Emails);
            output += appendBool(ParamEnableChimes, EnableChimes);
            output += appendBool(ParamAutoAccept, AutoAccept);
            output += appendBool(ParamMuteOnEntry, MuteOnEntry);
            output += appendBool(ParamNgv, Ngv);
            return output;
        }
    }
}
