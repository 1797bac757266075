/*
 * Tests the meeting button and the Options button of an appointment inspector. A new appointment
 * offers Create; creating stores a meetingId user property, sends subject, time and invitees to
 * the service, and writes the access URL and invite text into the item, after which the button
 * offers Start. A received invitation offers Join when its body holds a meeting URL and hides the
 * button otherwise. Options reopen the meeting properties, send a PATCH only for a real change and
 * follow the user's capabilities and the meeting's mode. An expired session signs the user out.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;
using static Quabenor.Outlook.AddIn.Tests.Outlook;

namespace Quabenor.Outlook.AddIn.Tests
{
    /// <summary>Creating, starting, joining and changing meetings from an open appointment.</summary>
    public class MeetingTests
    {
        [Fact]
        public void CreateTurnsTheAppointmentIntoAMeeting()
        {
            Given();
            // The fields are subject, start, end and attendees, separated by |. Before a meeting
            // exists the button reads Create and Options is hidden.
            Do("new Planning | 2026-12-20 10:00 | 2026-12-20 10:30 | bob@quabenor.example, carol@quabenor.example");
            Assert.Equal("\"Create Quabenor Meeting\" visible, enabled", Control("btnQuabenorMeeting"));
            Assert.StartsWith("\"Options\" hidden", Control("btnMeetingOptions"));

            Post("click btnQuabenorMeeting");
            Press(Dialog("MeetingProperties"), "OK");
            Until(() => Property(1, "meetingId") != null, "the meeting id");

            var meeting = Meeting(Property(1, "meetingId"));
            Assert.Equal("Planning", (string)meeting["subject"]);
            Assert.Equal(new DateTime(2026, 12, 20, 10, 0, 0).ToUniversalTime(), ((DateTime)meeting["start_time"]).ToUniversalTime());
            // The invitees must be the appointment's two attendees, in the order they were given.
            Assert.Equal(new[] { Bob, Carol }, meeting["invitees"].Values<string>());
            // The item's location and its meetingUrl property both carry the access URL, and the
            // body takes the plain-text invite template.
            var item = Do("show 1");
            Assert.Contains($"location: {meeting["access_url"]}", item);
            Assert.Contains($"meetingUrl={meeting["access_url"]}", item);
            Assert.Contains((string)meeting["invite_template"]["text/plain"], item);
            Assert.Equal("\"Start Quabenor Meeting\" visible, enabled", Control("btnQuabenorMeeting"));
            Assert.Equal("\"Options\" visible, enabled", Control("btnMeetingOptions"));
        }

        [Fact]
        public void StartOpensTheMeetingWithTheSessionToken()
        {
            Given();
            var id = Create();

            Do("click btnQuabenorMeeting");

            Until(() => Browser.Contains($"https://meet.example/{id}?sessionToken="), "the browser");
            // A token must follow sessionToken=; an empty value would show as sessionToken= right
            // before the line break.
            Assert.DoesNotContain("sessionToken=\n", Browser);
        }

        [Theory]
        [InlineData("Join at https://www.meetings.example/quabenor/app/k3y/4567 today", "https://www.meetings.example/quabenor/app/k3y/4567")]
        [InlineData("Long https://www.meetings.example/quabenor/app/k3y/4567, short https://meet.example/4567", "https://meet.example/4567")]
        public void JoinOpensTheUrlFoundInAReceivedInvitation(string body, string opened)
        {
            Given(signedIn: false);
            Do("new Review | 2026-12-21 09:00 | 2026-12-21 09:30 | alice@quabenor.example");
            Do($"body 1 {body}");
            // Turning the appointment into a received invitation makes the button offer Join, even
            // while signed out.
            Do("invite 1");
            Do("open 1");
            Assert.Equal("\"Join Quabenor Meeting\" visible, enabled", Control("btnQuabenorMeeting"));

            Do("click btnQuabenorMeeting");

            Until(() => Browser.Contains(opened), "the browser");
        }

        [Fact]
        public void AReceivedInvitationWithoutAMeetingUrlHidesTheButton()
        {
            Given();
            Do("new Lunch | 2026-12-21 12:00 | 2026-12-21 13:00 | alice@quabenor.example");
            Do("body 1 Lunch at noon, no link");
            Do("invite 1");
            Do("open 1");

            Assert.StartsWith("\"Create Quabenor Meeting\" hidden", Control("btnQuabenorMeeting"));
        }

        [Fact]
        public void OptionsShowTheMeetingAndSendOnlyAChange()
        {
            Given();
            var id = Create();
            Do("click btnMeetingOptions");
            var dialog = Dialog("MeetingProperties");
            Assert.False(Find<CheckBox>(dialog, c => c.Text.StartsWith("Display toll-free")).Enabled);
            // PATCH lines are counted before the first OK, which changes nothing, so the final
            // count shows that only the recording change was sent.
            var patches = ServicesLog.Split('\n').Count(l => l.StartsWith("PATCH"));
            Press(dialog, "OK");
            // The presets request marks that the first, unchanged dialog has been handled before
            // Options is opened again.
            Until(() => ServicesLog.Contains($"GET api.meetings.example/v1/users/me 200"), "the presets");

            Post("click btnMeetingOptions");
            dialog = Dialog("MeetingProperties");
            var recording = Find<CheckBox>(dialog, c => c.Text == "Start recording automatically");
            Assert.False(Host.Run(() => recording.Checked));
            Host.Run(() => recording.Checked = true);
            Press(dialog, "OK");

            Until(() => (bool)Meeting(id)["auto_record"], "the change to reach the service");
            Assert.Equal(patches + 1, ServicesLog.Split('\n').Count(l => l.StartsWith("PATCH")));
        }

        [Fact]
        public void OptionsOfAPrivateVariantMeetingKeepItsSettings()
        {
            Given();
            // The meeting is made directly on the service in mode P and tied to a new appointment
            // only through its id, bypassing the add-in's create path.
            var id = (string)JObject.Parse(Api(HttpMethod.Post, "v2/meetings", "subject=Planning&mode=P&start_time=2026-12-20T09:00:00Z&end_time=2026-12-20T09:30:00Z"))["id"];
            Do("new Planning | 2026-12-20 10:00 | 2026-12-20 10:30 |");
            Host.Run(() => ThisAddIn.SetUserProperty(Host.App.Calendar.Items[1], "meetingId", id));

            Post("click btnMeetingOptions");
            var dialog = Dialog("MeetingProperties");
            // Mode P shows as Private Meeting. After a plain OK the service holds mode R and keeps
            // toll-free off.
            Assert.Equal("Private Meeting", Host.Run(() => Find<ComboBox>(dialog, c => true).Text));
            Press(dialog, "OK");

            Until(() => (string)Meeting(id)["mode"] == "R", "the options to reach the service");
            Assert.False((bool)Meeting(id)["display_toll_free"]);
        }

        [Fact]
        public void TheOptionsFollowTheUsersCapabilities()
        {
            // For this user the preset at index 2 leaves OK disabled and index 1 enables it.
            // Toll-free is unavailable and recording is available, and the meeting made with index
            // 1 gets mode R.
            Given(services: "--user bob@quabenor.example");
            Do("new Sync | 2026-12-22 10:00 | 2026-12-22 10:30 |");
            Post("click btnQuabenorMeeting");
            var dialog = Dialog("MeetingProperties");
            var preset = Find<ComboBox>(dialog, c => true);
            var ok = Find<Button>(dialog, b => b.Text == "&OK");

            Host.Run(() => preset.SelectedIndex = 2);
            Assert.False(Host.Run(() => ok.Enabled));
            Host.Run(() => preset.SelectedIndex = 1);
            Assert.True(Host.Run(() => ok.Enabled));
            Assert.False(Find<CheckBox>(dialog, c => c.Text.StartsWith("Display toll-free")).Enabled);
            Assert.True(Find<CheckBox>(dialog, c => c.Text == "Start recording automatically").Enabled);
            Press(dialog, "OK");

            Until(() => Property(1, "meetingId") != null, "the meeting id");
            Assert.Equal("R", (string)Meeting(Property(1, "meetingId"))["mode"]);
        }

        [Fact]
        public void AnExpiredSessionSignsTheUserOut()
        {
            Given();
            // The test treats the session as expired after this call: the create ends in the
            // signed-out notice, the ribbon returns to Sign In and the appointment keeps no
            // meetingId.
            Services(" ");
            Do("new Planning | 2026-12-20 10:00 | 2026-12-20 10:30 | bob@quabenor.example");
            Post("click btnQuabenorMeeting");
            Press(Dialog("MeetingProperties"), "OK");

            Answer("Signed out of Quabenor for Outlook Meetings", "OK");
            Until(() => Control("btnSignIn").StartsWith("\"Sign In\" visible"), "the ribbon to show Sign In");
            Assert.Null(Property(1, "meetingId"));
        }
    }
}
