/*
 * Checks the add-in's start-up state as seen through the printed ribbon, the host's log file, the
 * registry and the saved profile. Each test starts from Given and, where it matters, runs a fresh
 * Outlook with RunOutlook, whose printed ribbon shows which buttons are visible and enabled. The
 * tests change the profile file, the log settings or the user-profile folder before that start.
 */
using System.IO;
using System.Text;
using Microsoft.Win32;
using Xunit;
using static Quabenor.Outlook.AddIn.Tests.Outlook;

namespace Quabenor.Outlook.AddIn.Tests
{
    /// <summary>Start-up, sign-in, the saved profile, sign-out and the expired session.</summary>
    public class SessionTests
    {
        [Fact]
        public void StartupWritesItsLogSetsResiliencyAndShowsSignIn()
        {
            Given(signedIn: false);
            var printed = RunOutlook("ribbon");

            Assert.Contains("btnSignIn              \"Sign In\" visible, enabled", printed);
            Assert.Contains("btnSignOut             \"Sign Out\" hidden", printed);
            Assert.Contains("btnCheckUpdates        \"Check for Updates\" visible, disabled", printed);
            // The host's log is read from the folder of TracerX's default text file.
            var log = File.ReadAllText(Path.Combine(Path.GetDirectoryName(TracerX.Logger.DefaultTextFile.FullPath), "OutlookHost.txt"));
            Assert.Contains("[main ] Initialization timer fired", log);
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\16.0\Outlook\Resiliency\DoNotDisableAddinList"))
                Assert.Equal(1, key.GetValue("Quabenor.Outlook.AddIn"));
        }

        [Fact]
        public void ALogSettingThatFailsStillLetsTheAddInStart()
        {
            Given(signedIn: false);
            var home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "quabenor-home")).FullName;
            // The trace level holds a literal placeholder, so the setting cannot be applied.
            File.WriteAllText(Path.Combine(home, "logger.xml"), "<TracerX><TextFileTraceLevel>{Verbose}</TextFileTraceLevel></TracerX>");
            System.Environment.SetEnvironmentVariable("userprofile", home);  // Mono's name for %userprofile%
            // A first start: Mono saves every setting, logConfigFile too, once the add-in saves its device id.
            var saved = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "OutlookHost");
            // Removing the saved settings makes this a first start.
            if (Directory.Exists(saved)) Directory.Delete(saved, true);
            try
            {
                Assert.Contains("btnSignIn              \"Sign In\" visible, enabled", RunOutlook("ribbon"));
            }
            finally
            {
                // Resetting the variable in finally keeps the temporary home out of later tests,
                // even when the assertion fails.
                System.Environment.SetEnvironmentVariable("userprofile", null);
            }
        }

        [Fact]
        public void SignInSavesTheProfileAndTheNextStartIsSignedInFromIt()
        {
            Given(signedIn: false);
            SignIn();
            Assert.Equal("\"Check for Updates\" visible, enabled", Control("btnCheckUpdates"));
            // After sign-in the add-in checks for updates, and the services answer 204.
            Until(() => ServicesLog.Contains("versions/121.4.019518/next 204"), "the update check after sign-in");

            // A new start shows Sign Out without signing in again, so it was restored from the
            // saved profile.
            Assert.Contains("btnSignOut             \"Sign Out\" visible", RunOutlook("ribbon"));
        }

        [Theory]
        [InlineData(new byte[0])]
        [InlineData(new byte[] { 3, (byte)'2', (byte)'.', (byte)'0', 1, 2, 3 })]
        public void ACorruptOrForeignProfileIsDropped(byte[] profile)
        {
            Given(signedIn: true);
            // An empty file and a short byte sequence each replace the saved profile; either way
            // the next start shows Sign In.
            File.WriteAllBytes(Profile, profile);

            Assert.Contains("btnSignIn              \"Sign In\" visible", RunOutlook("ribbon"));
        }
    }
}
