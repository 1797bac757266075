/*
 * Tests the calendar-level commands: Meet Now, Schedule Meeting and the new-meeting entry of the
 * calendar's context menu. It checks what the browser opened, which calendar items exist and what
 * times and ids the created item holds.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Quabenor.Outlook.AddIn.Tests.Outlook;

namespace Quabenor.Outlook.AddIn.Tests
{
    /// <summary>Meet Now, Schedule Meeting and the calendar's context menu.</summary>
    public class CalendarTests
    {
        private static int Opened(string prefix) => Regex.Matches(Browser, Regex.Escape(prefix)).Count;

        [Fact]
        public void MeetNowStartsANewMeetingOrAsksWhichOneToStart()
        {
            // With --fresh services there are no meetings, so the first Meet Now goes straight to
            // the properties dialog. With one meeting, ConflictFormOne offers it or a new one;
            // with two, ConflictFormMore appears.
            Given(services: "--fresh");
            Post("click btnMeetNow");
            Press(Dialog("MeetingProperties"), "OK");
            Until(() => Opened("https://meet.example/") == 1, "the ad-hoc meeting to start");
            var adHoc = Property(1, "meetingId");
            Assert.Contains($"https://meet.example/{adHoc}?sessionToken=", Browser);
            Assert.Contains("\"New Meeting\"", Do("items"));

            Post("click btnMeetNow");
            Press(Dialog("ConflictFormOne"), "Scheduled");
            // Choosing Scheduled reopens the same meeting id, so that URL's count rises to 2 and
            // no calendar item is added.
            Until(() => Opened($"https://meet.example/{adHoc}?") == 2, "the scheduled meeting to start");
            Assert.Single(Do("items").Split('\n'));

            Post("click btnMeetNow");
            Press(Dialog("ConflictFormOne"), "New Meeting");
            Press(Dialog("MeetingProperties"), "OK");
            Until(() => Opened("https://meet.example/") == 3, "a second meeting to start");
            Assert.Equal(2, Do("items").Split('\n').Length);

            Post("click btnMeetNow");
            Press(Dialog("ConflictFormMore"), "Cancel");
            // Cancel starts nothing. Waiting for the fourth GET of the meeting list shows the
            // lookup has finished before the counts are checked.
            Until(() => ServicesLog.Split('\n').Count(l => l.Contains("/v2/meetings 200") && l.StartsWith("GET")) == 4, "the list of meetings");
            Assert.Equal(3, Opened("https://meet.example/"));
            Assert.Equal(2, Do("items").Split('\n').Length);
        }

        [Fact]
        public void ScheduleMeetingOpensANewMeetingAtTheNextHalfHour()
        {
            Given();
            Post("click btnScheduleMeeting");
            Press(Dialog("MeetingProperties"), "OK");
            Until(() => Do("ribbon").Contains("inspector:"), "the new meeting to open");

            var item = Do("show");
            var start = DateTime.Parse(Regex.Match(item, "start: (.*)").Groups[1].Value);
            // The start must fall on a half hour, at most a minute in the past or 30 minutes
            // ahead: at 10:07 it is 10:30. The end is 30 minutes after the start.
            Assert.Equal(0, start.Minute % 30);
            Assert.InRange(start - DateTime.Now, TimeSpan.FromMinutes(-1), TimeSpan.FromMinutes(30));
            Assert.Equal(start.AddMinutes(30), DateTime.Parse(Regex.Match(item, "end: (.*)").Groups[1].Value));
            Assert.Matches("meetingId=\\d+", item);
            Assert.Contains("in Calendar", Do("ribbon"));
        }

        [Fact]
        public void ScheduleMeetingInASharedCalendarMakesTheItemThere()
        {
            Given();
            Do("calendar shared bob@quabenor.example");
            Post("click btnScheduleMeeting");
            Press(Dialog("MeetingProperties"), "OK");
            Until(() => Do("ribbon").Contains("inspector:"), "the new meeting to open");

            // With a shared calendar selected, the inspector's ribbon names that calendar, which
            // shows the item was made there and not in the user's own calendar.
            Assert.Contains("in Calendar - bob@quabenor.example", Do("ribbon"));
        }

        [Fact]
        public void TheContextMenuMakesAMeetingForTheSelectedTime()
        {
            Given();
            Do("select 2026-12-23 14:00 | 2026-12-23 15:30");
            Post("menu btnContextNewMeeting");
            Press(Dialog("MeetingProperties"), "OK");
            Until(() => Do("ribbon").Contains("inspector:"), "the new meeting to open");

            var item = Do("show");
            Assert.Contains("start: 2026-12-23 14:00", item);
            Assert.Contains("end: 2026-12-23 15:30", item);
            var meeting = Meeting(Regex.Match(item, "meetingId=(\\d+)").Groups[1].Value);
            // Times are compared in UTC so that a differing offset between the local time and the
            // service value cannot fail the check.
            Assert.Equal(new DateTime(2026, 12, 23, 14, 0, 0).ToUniversalTime(), ((DateTime)meeting["start_time"]).ToUniversalTime());
        }
    }
}
