/*
 * Drives the add-in's send path against a running Outlook host and a local services instance, and
 * checks what reaches the services, the output and the item. Each test starts from Given, builds a
 * meeting item (usually through Create, which returns the services' meeting id) and then changes
 * the item inside Host.Run. It triggers "send 1" and, where the add-in raises dialogs, answers
 * them in the order they appear. It then waits with Until before asserting on the output, the
 * services' copy of the meeting and the item's processState property.
 */
using System;
using System.Linq;
using System.Net.Http;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;
using Xunit;
using static Quabenor.Outlook.AddIn.Tests.Outlook;

namespace Quabenor.Outlook.AddIn.Tests
{
    /// <summary>Sending a meeting request keeps the meeting in step first.</summary>
    public class SendTests
    {
        /// <summary>
        /// Runs on the host through Host.Run; Outlook's Items collection is 1-based, so Item(1) is
        /// the first calendar item.
        /// </summary>
        private static AppointmentItem Item(int n) => Host.Run(() => Host.App.Calendar.Items[n]);

        [Fact]
        public void SendingUpdatesTheMeetingThenSends()
        {
            Given();
            var id = Create();
            Host.Run(() =>
            {
                var item = Item(1);
                item.Subject = "Planning, moved";
                item.Start = item.Start.AddHours(1);
                item.End = item.End.AddHours(1);
                item.Recipients.Add("dave@quabenor.example");
                return 0;
            });

            Post("send 1");

            // The send is only posted, so the test waits for the output line before it reads the
            // meeting back.
            Until(() => Output.Contains("sent: meeting request \"Planning, moved\""), "the request to go out");
            var meeting = Meeting(id);
            Assert.Equal("Planning, moved", (string)meeting["subject"]);
            // Both sides are in UTC, so the check holds whatever the local time zone is.
            Assert.Equal(Item(1).StartUTC, ((System.DateTime)meeting["start_time"]).ToUniversalTime());
            Assert.Equal(new[] { Bob, Carol, "dave@quabenor.example" }, meeting["invitees"].Values<string>());
            Assert.Null(Property(1, "processState"));
            // Exactly one "sent:" line proves the updated request went out once, not once per
            // change.
            Assert.Single(Output.Split('\n'), l => l.StartsWith("sent:"));
        }

        [Fact]
        public void ACancellationGoesOutUntouched()
        {
            Given();
            var id = Create();
            // Only services calls made after this point are searched, so the calls made by Create
            // do not count.
            var calls = ServicesLog.Length;

            Do("cancel 1");

            Assert.Contains("sent: cancellation \"Planning\"", Output);
            // No call to this meeting's URL means the cancellation was sent without updating the
            // meeting.
            Assert.DoesNotContain($"/v2/meetings/{id}", ServicesLog.Substring(calls));
            Assert.Null(Property(1, "processState"));
        }

        [Fact]
        public void AnOrganiserWhoDoesNotOwnTheMeetingIsNotBothered()
        {
            Given();
            // The meeting is created as Bob, so the item below points at a meeting its organiser
            // does not own.
            var bobs = JObject.Parse(Api(HttpMethod.Post, "v2/meetings", "subject=Bobs&start_time=2026-12-20T09:00:00Z&end_time=2026-12-20T09:30:00Z", Bob));
            Do("new Planning | 2026-12-20 10:00 | 2026-12-20 10:30 | carol@quabenor.example");
            Host.Run(() => ThisAddIn.SetUserProperty(Item(1), "meetingId", (string)bobs["id"]));

            Post("send 1");

            Until(() => Output.Contains("sent: meeting request \"Planning\""), "the request to go out");
            // The subject Bob gave stays unchanged, so the add-in did not write to his meeting,
            // yet the request was still sent.
            Assert.Equal("Bobs", (string)Meeting((string)bobs["id"])["subject"]);
        }

        [Fact]
        public void WhenTheUpdateFailsTheUserDecidesWhetherToSend()
        {
            Given();
            var id = Create();
            // An end before the start makes the update fail.
            Host.Run(() => Item(1).End = Item(1).Start.AddMinutes(-30));

            Post("send 1");
            // The first answer dismisses the error and the second declines to send anyway.
            Answer("Quabenor for Outlook Meetings Error", "OK");
            Answer("Quabenor for Outlook Meetings Error", "No");

            Until(() => Property(1, "processState") == null, "the add-in to give up the send");
            Assert.Contains("send of item 1 held by the add-in", Output);
            Assert.DoesNotContain("sent:", Output);
            // The services still hold the 10:30 end from Create, so the rejected change left the
            // meeting as it was.
            Assert.Equal(new DateTime(2026, 12, 20, 10, 30, 0).ToUniversalTime(), ((DateTime)Meeting(id)["end_time"]).ToUniversalTime());
        }

        [Fact]
        public void WhenTheMeetingCannotBeReadTheUserDecidesWhetherToSend()
        {
            Given();
            Do("new Planning | 2026-12-20 10:00 | 2026-12-20 10:30 | bob@quabenor.example");
            // No meeting was created under this id in this test, so reading it fails.
            Host.Run(() => ThisAddIn.SetUserProperty(Item(1), "meetingId", "700000"));

            Post("send 1");
            Answer("Quabenor for Outlook Meetings", "OK");
            Answer("Quabenor for Outlook Meetings Error", "No");
            Until(() => Property(1, "processState") == null, "the add-in to give up the send");

            // With the services out of reach, the failed call is logged without the session token.
            var log = Log.Length;
            Services("--port 444");
            Post("send 1");
            Answer("Quabenor for Outlook Meetings", "OK");
            Answer("Quabenor for Outlook Meetings Error", "No");
            Until(() => Property(1, "processState") == null, "the add-in to give up the send");

            Assert.DoesNotContain("sent:", Output);
            var failed = Log.Substring(log).Split('\n').Where(l => l.Contains("jsonCall to")).ToList();
            // Without at least one matching line, Assert.All below would pass on an empty list.
            Assert.NotEmpty(failed);
            // No line may carry a run of 32 hex digits.
            Assert.All(failed, l => Assert.DoesNotMatch("[0-9a-f]{32}", l));
        }

        [Theory]
        [InlineData("No", false)]
        [InlineData("Yes", true)]
        public void WhenNotSignedInTheUserDecidesWhetherToSend(string answer, bool sent)
        {
            // Carol has no access to the meeting, so sign-in fails and the user is asked whether
            // to send.
            Given(signedIn: false, services: "--user carol@quabenor.example");
            Do("new Planning | 2026-12-20 10:00 | 2026-12-20 10:30 | bob@quabenor.example");
            Host.Run(() => ThisAddIn.SetUserProperty(Item(1), "meetingId", "700100"));

            Post("send 1");
            var signIn = Dialog("WardenSignInForm");
            Until(() => Text(signIn).Contains("You currently do not have access to Quabenor Meetings."), "the sign-in to fail");
            Press(signIn, "Cancel");
            Answer("Quabenor for Outlook Meetings Error", answer);

            Until(() => Output.Contains("send of item 1 held by the add-in") || Output.Contains("sent:"), "the send to end");
            Assert.Equal(sent, Output.Contains("sent: meeting request \"Planning\""));
            // A declined send clears processState; a send that goes ahead leaves it at
            // "preProcessing".
            Assert.Equal(sent ? "preProcessing" : null, Property(1, "processState"));
        }
    }
}
