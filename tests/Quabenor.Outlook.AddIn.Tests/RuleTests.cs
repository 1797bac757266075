/*
 * Checks rules directly on the add-in's objects: the form bodies built by CreateMeeting and
 * PatchMeeting, how MeetingDefaults picks presets by mode, and which redirect hosts let
 * SamlBrowserDialog accept a sign-in token. Only the last test needs the hosted Outlook, because
 * the dialog runs on the host and loads its page from the services.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Quabenor.Outlook.AddIn.Forms;
using Quabenor.Outlook.AddIn.ServiceObjects;
using Xunit;
using static Quabenor.Outlook.AddIn.Tests.Outlook;

namespace Quabenor.Outlook.AddIn.Tests
{
    /// <summary>The rules the jobs rest on: form bodies, presets by mode, and which sign-in redirects are taken.</summary>
    public class RuleTests
    {
        /// <summary>
        /// A fixed UTC start keeps the formatted times exact; End is 45 minutes later, 09:45Z.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2026, 12, 20, 9, 0, 0, DateTimeKind.Utc), End = Start.AddMinutes(45);

        [Fact]
        public void CreateMeetingSendsTheChosenOptionsAsAForm()
        {
            // The expected body shows the field order and the encoding: booleans are sent as 1 or
            // 0, & and space as %26 and %20, and @ as %40. Viewable and listable come out as 1
            // though they are not set here, and a create adds get_invitation_text.
            var options = new MeetingDefaultSettings { Tollfree = true, AutoAccept = false, AudioChimes = true, AutoRecord = false, MuteOnEntry = true };
            var form = new CreateMeeting("Q&A 1", Start, End, "R", options) { Emails = "bob@quabenor.example" }.ToString();

            Assert.Equal("created_via=Outlook&send_invitation=0&subject=Q%26A%201&start_time=2026-12-20T09:00:00Z&end_time=2026-12-20T09:45:00Z" +
                         "&display_toll_free=1&viewable=1&listable=1&auto_record=0&mode=R&emails=bob%40quabenor.example&enable_chimes=1&auto_accept=0" +
                         "&get_invitation_text=1", form);
        }

        [Fact]
        public void PatchMeetingSendsTheMeetingWithItsRealInvitees()
        {
            // The blank and "Unknown" recipients are dropped, and the two real addresses are
            // joined with a comma escaped as %2C. Unlike a create, there is no created_via or
            // get_invitation_text.
            var meeting = new QuabenorMeeting { id = 7, subject = "Sync", Mode = "W", startTime = Start, endTime = End, recording = true, tollfree = false };
            meeting.Invitees.AddRange(new[] { "bob@quabenor.example", " ", "Unknown", "carol@quabenor.example" }.Select(a => new QuabenorInvitee(new Recipient(a))));

            Assert.Equal("send_invitation=0&subject=Sync&start_time=2026-12-20T09:00:00Z&end_time=2026-12-20T09:45:00Z&display_toll_free=0" +
                         "&viewable=1&listable=1&auto_record=1&mode=W&emails=bob%40quabenor.example%2Ccarol%40quabenor.example&enable_chimes=0&auto_accept=0",
                         new PatchMeeting(meeting).ToString());
        }

        [Fact]
        public void MeetingDefaultsTakeTheMeetingsSettingsForItsModeOnly()
        {
            // Only the preset for the meeting's own mode R takes its recording setting; the others
            // keep their values, such as toll-free on for Open and mute on entry for Webinar. P
            // and C share Closed, and E maps to Webinar. An unknown mode, or the index 3, throws
            // IndexOutOfRangeException.
            var defaults = new MeetingDefaults(new QuabenorMeeting { Mode = "R", recording = true, tollfree = false });

            Assert.True(defaults.Default.AutoRecord);
            Assert.Same(defaults.Closed, defaults["P"]);
            Assert.Same(defaults.Closed, defaults["C"]);
            Assert.Same(defaults.Webinar, defaults["E"]);
            Assert.True(defaults.Open.Tollfree);
            Assert.True(defaults.Webinar.MuteOnEntry);
            Assert.Equal("R", defaults.MeetingMode.Id);
            Assert.Throws<IndexOutOfRangeException>(() => new MeetingDefaults(new QuabenorMeeting { Mode = "X" }).Default);
            Assert.Throws<IndexOutOfRangeException>(() => defaults[3]);
        }

        /// <summary>
        /// Only a webconf.example host ending in outlookweb gives OK with a token, and its prefix
        /// sets the environment: intg gives Staging, main gives Main and no prefix gives
        /// Production. Another webconf host aborts; a foreign domain leaves the dialog open. In
        /// both cases Environment stays Main.
        /// </summary>
        [Theory]
        [InlineData("intgoutlookweb.webconf.example", DialogResult.OK, EnvironmentCode.Staging)]
        [InlineData("mainoutlookweb.webconf.example", DialogResult.OK, EnvironmentCode.Main)]
        [InlineData("outlookweb.webconf.example", DialogResult.OK, EnvironmentCode.Production)]
        [InlineData("otherweb.webconf.example", DialogResult.Abort, EnvironmentCode.Main)]
        [InlineData("outlookweb.elsewhere.example", DialogResult.Cancel, EnvironmentCode.Main)]
        public void SignInTakesATokenOnlyFromAKnownWebconfHost(string landing, DialogResult result, EnvironmentCode environment)
        {
            Given(signedIn: false);
            SamlBrowserDialog dialog = null;
            var shown = DialogResult.None;
            // Remembering the log length lets the wait below look only at requests made by this
            // dialog.
            var requests = ServicesLog.Length;
            Host.Begin(() =>
            {
                dialog = new SamlBrowserDialog { SamlUrl = $"https://auth.platform.example/?redirectUri=https://{landing}/Views/Landing.html" };
                shown = dialog.ShowDialog();
            });
            Until(() => ServicesLog.Substring(requests).Contains("GET auth.platform.example/ 302"), "the sign-in page");
            if (result == DialogResult.Cancel)
            {
                // For a foreign host the dialog neither closes nor sets a result, so after two
                // seconds it is still open. Closing it here turns its result into Cancel.
                System.Threading.Thread.Sleep(2000);
                Assert.Equal(DialogResult.None, shown);
                Host.Begin(dialog.Close);
            }

            Until(() => shown != DialogResult.None, "the sign-in window to close");
            Assert.Equal(result, shown);
            Assert.Equal(environment, dialog.Environment);
            // A token of 32 characters is kept exactly when the result is OK; otherwise TempToken
            // is null or of another length.
            Assert.Equal(result == DialogResult.OK, dialog.TempToken?.Length == 32);
        }
    }
}
