/*
 * Builds the URL-encoded form body for creating a meeting, using the FormObject helpers to append
 * each field. The constructor takes the subject, times, mode and four flags from a
 * MeetingDefaultSettings, and the caller sets the other fields afterwards. ToString writes the
 * fields in a fixed order. Null flags and blank strings are left out, while viewable, listable and
 * get_invitation_text are always written.
 */
using System;

namespace Quabenor.Outlook.AddIn.ServiceObjects
{
    public class CreateMeeting : FormObject
    {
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
        public bool? SendInvitation = false;
        public string CreatedVia = "Outlook";
        /// <summary>
        /// MuteOnEntry and Ngv are not taken from options, so they stay null and are left out of
        /// the body until assigned. options must not be null.
        /// </summary>
        public CreateMeeting(string subject, DateTime start, DateTime end, string mode, MeetingDefaultSettings options)
        {
            Subject = subject;
            StartTime = start;
            EndTime = end;
            Mode = mode;
            DisplayTollFree = options.Tollfree;
            AutoAccept = options.AutoAccept;
            EnableChimes = options.AudioChimes;
            AutoRecord = options.AutoRecord;
        }
        public override string ToString()
        {
            // created_via is the only pair without a leading '&' and is written without escaping.
            // Each helper's '&name=value' fragment can then follow it.
            string output = "created_via=" + CreatedVia;
            // SendInvitation starts as false, so send_invitation=0 is sent unless a caller sets it
            // to true or null.
            output += appendBool(ParamSendInvitation, SendInvitation);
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
            output += appendBool(ParamInvText, true);

            return output;
        }
    }
}
