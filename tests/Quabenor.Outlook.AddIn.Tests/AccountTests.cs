/*
 * Tests account-level behaviour of the add-in hosted in Outlook: signing out, a sign-in refused
 * for lack of entitlement, update checks and installs, the About window and the upload of buffered
 * log events. Each test starts from Given, drives ribbon buttons by name and answers or presses
 * dialog buttons. It then waits with Until on what can be observed: the profile file, the ribbon's
 * control strings, the services log or the browser record. The log-upload test also empties the
 * TracerX buffer and sets its capacity directly.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static Quabenor.Outlook.AddIn.Tests.Outlook;

namespace Quabenor.Outlook.AddIn.Tests
{
    /// <summary>Sign-out, entitlements, updates, About and the log upload.</summary>
    public class AccountTests
    {
        /// <summary>
        /// Both buttons must end the session the same way: the profile file is deleted, Sign In
        /// comes back, End Session is hidden and Check for Updates is disabled. Each control string
        /// reads caption, visibility, then enabled state.
        /// </summary>
        [Theory]
        [InlineData("btnSignOut")]
        [InlineData("btnEndSession")]
        public void SigningOutDeletesTheProfileAndShowsSignIn(string button)
        {
            Given();
            Assert.True(File.Exists(Profile));

            Do($"click {button}");

            Assert.False(File.Exists(Profile));
            Assert.Equal("\"Sign In\" visible, enabled", Control("btnSignIn"));
            Assert.Equal("\"End Session\" hidden, enabled", Control("btnEndSession"));
            Assert.Equal("\"Check for Updates\" visible, disabled", Control("btnCheckUpdates"));
        }

        [Fact]
        public void AUserWithoutMeetingsStaysSignedOutAndRetryStartsAgain()
        {
            // With this user the token exchange still answers 200, but the sign-in window reports
            // no access, so only a count of exchange lines can tell a retry apart from the first
            // failure.
            Given(signedIn: false, services: "--user carol@quabenor.example");
            Post("click btnSignIn");
            var signIn = Dialog("WardenSignInForm");
            Until(() => Text(signIn).Contains("You currently do not have access to Quabenor Meetings."), "the sign-in to fail");
            // Counting the successful exchanges before Retry lets the wait below prove that Retry
            // really started a new sign-in, rather than matching the old failure text still on
            // screen.
            var exchanges = ServicesLog.Split('\n').Count(l => l.Contains("tokens/current/exchange 200"));

            // OnLinkClicked is not public on LinkLabel, so it is invoked through reflection inside
            // Host.Begin to act as a click on the Retry link.
            Host.Begin(() => typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(Find<LinkLabel>(signIn, l => l.Text == "Retry"), new object[] { new LinkLabelLinkClickedEventArgs(null) }));
            Until(() => ServicesLog.Split('\n').Count(l => l.Contains("tokens/current/exchange 200")) > exchanges, "the retry");
            Until(() => Text(signIn).Contains("You currently do not have access"), "the retry to fail");
            Press(signIn, "Cancel");

            // After Cancel the user must still be signed out: Sign In is available and no profile
            // file was written.
            Until(() => !Host.Run(() => signIn.Visible), "the sign-in window to close");
            Assert.Equal("\"Sign In\" visible, enabled", Control("btnSignIn"));
            Assert.False(File.Exists(Profile));
        }

        [Fact]
        public void ANewerVersionIsDownloadedAndInstalledWhenOutlookCloses()
        {
            // The services advertise 121.5.0, so both the automatic prompt and the later manual
            // check find an update.
            Given(services: "--next-version 121.5.0");
            Answer("Quabenor for Outlook Meetings: Update available", "No");  // the check that follows sign-in
            // Waiting until no form is visible keeps the manual check from starting while the
            // declined prompt is still closing.
            Until(() => Host.Run(() => Application.OpenForms.Cast<Form>().All(f => !f.Visible)), "the declined update to close");
            Post("click btnCheckUpdates");
            Answer("Quabenor for Outlook Meetings: Update available", "Yes");
            Answer("Quabenor for Outlook Update", "OK");

            // The installer starts only once Outlook has exited. Its file name carries the version
            // with dots turned into underscores, so 121.5.0 gives 121_5_0.
            Until(() => Host.Exited, "Outlook to close");
            Until(() => Browser.Contains("OutlookInstallerPerUser-121_5_0.exe"), "the installer to start");
            Assert.Contains("/SoldaTia/Updates/Outlook/OutlookInstallerPerUser-121_5_0.exe", Browser);
        }

        [Theory]
        [InlineData("")]
        [InlineData("--next-version 122.0")]
        public void WithoutAWellFormedNewerVersionTheUserIsOnTheLatest(string services)
        {
            Given(services: services);
            Post("click btnCheckUpdates");

            Answer("Quabenor for Outlook Meetings: No New Update", "OK");
            var update = Dialog("UpdateCheck");
            Press(update, "Cancel");
            Until(() => !Host.Run(() => update.Visible), "the update window to close");
        }

        [Fact]
        public void AboutShowsVersionBranchCommitEnvironmentAndCopyright()
        {
            Given(signedIn: false);
            Post("click btnAbout");
            var about = Dialog("AboutForm");
            var text = Text(about);

            foreach (var part in new[] { "121.04.19518", "rc210416", "5c0bc59ef75", "Production", "Copyright © 2021 Quabenor. All rights reserved." })
                Assert.Contains(part, text);
            Press(about, "OK");
            Until(() => !Host.Run(() => about.Visible), "About to close");
        }

        [Fact]
        public void AFullLogBufferIsUploadedAndAFailedUploadKeepsTheEvents()
        {
            Given();
            // A meeting is created first, then the buffer is emptied and its capacity set to 4, so
            // the events of the two clicks below fill it and trigger one upload of 4 events.
            Create();
            TracerX.Logger.SplunkLogging.DumpBuffer();
            TracerX.Logger.SplunkLogging.Capacity = 4;
            try
            {
                Do("click btnQuabenorMeeting");
                Do("click btnQuabenorMeeting");
                Until(() => ServicesLog.Contains("POST api.meetings.example/v2/logs 200 alice@quabenor.example 4 event(s)"), "the upload");

                // Once signed out, the upload is refused with 401, and the add-in must put the
                // events back into the buffer instead of losing them.
                Do("click btnSignOut");
                TracerX.Logger.SplunkLogging.DumpBuffer();
                Do("click btnQuabenorMeeting");
                Do("click btnQuabenorMeeting");
                Until(() => ServicesLog.Contains("POST api.meetings.example/v2/logs 401"), "the refused upload");
                Until(() => TracerX.Logger.SplunkLogging.HasEntries, "the events to be put back");
            }
            finally
            {
                // Capacity is static, so it is restored even when the test fails; otherwise later
                // tests would upload after every four events.
                TracerX.Logger.SplunkLogging.Capacity = 1000;
            }
        }
    }
}
