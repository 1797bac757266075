/*
 * Base for meeting form bodies. It holds the wire field names and helpers that turn a value into
 * an '&name=value' fragment or an empty string. Subclasses write a first pair without '&' and
 * concatenate the fragments after it, so skipped values leave no gaps.
 */
using Newtonsoft.Json;
using System;
using System.Xml;

namespace Quabenor.Outlook.AddIn.ServiceObjects
{
    public class FormObject
    {
        protected const string ParamPassword = "password";
        protected const string ParamSubject = "subject";
        protected const string ParamInvitationMessage = "invitation_message";
        protected const string ParamStart = "start_time";
        protected const string ParamEnd = "end_time";
        protected const string ParamDisplayTollFree = "display_toll_free";
        protected const string ParamDisplayInternationalDial = "display_international_dial";
        protected const string ParamUserId = "user_id";
        protected const string ParamViewable = "viewable";
        protected const string ParamListable = "listable";
        protected const string ParamAutoRecord = "auto_record";
        protected const string ParamMode = "mode";
        protected const string ParamCreatedVia = "created_via";
        protected const string ParamSendInvitation = "send_invitation";
        protected const string ParamEmails = "emails";
        protected const string ParamEnableChimes = "enable_chimes";
        protected const string ParamAutoAccept = "auto_accept";
        protected const string ParamMuteOnEntry = "mute_on_entry";
        protected const string ParamNgv = "ngv";
        protected const string ParamInvText = "get_invitation_text";

        /// <summary>
        /// Null writes nothing. True and false become 1 and 0, so ("viewable", true) gives
        /// "&amp;viewable=1".
        /// </summary>
        protected virtual string appendBool(string name, bool? value)
        {
            return value.HasValue
                ? string.Format("&{0}={1}", name, value.Value ? '1' : '0')
                : "";
        }

        /// <summary>
        /// Null, empty and whitespace-only values are dropped. Others are percent-escaped with
        /// Uri.EscapeDataString, so "a&amp;b" becomes "a%26b" and cannot split the body.
        /// </summary>
        protected virtual string appendString(string name, string value)
        {

            return !string.IsNullOrWhiteSpace(value)
                ? string.Concat("&", name, "=", Uri.EscapeDataString(value))
                : string.Empty;
        }
        /// <summary>
        /// Writes the time in XML form through XmlConvert in Utc mode, ending in Z. The subclasses
        /// pass non-nullable DateTime values, so their dates are always written.
        /// </summary>
        protected virtual string appendDate(string name, DateTime? value)
        {
            return value != null
                ? string.Concat("&", name, "=", XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.Utc))
                : string.Empty;
        }

        protected virtual string appendNumber(string name, int? value)
        {
            return value != null
                ? string.Format("&{0}={1}", name, value)
                : string.Empty;
        }
        /// <summary>
        /// Serializer settings that make Newtonsoft.Json handle DateTime values as UTC wherever
        /// these settings are passed to it.
        /// </summary>
        protected JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        };
    }
}
