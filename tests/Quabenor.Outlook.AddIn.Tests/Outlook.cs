using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using OutlookHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quabenor.Outlook.AddIn.Tests
{
    /// <summary>
    /// Runs the add-in as a user does: the Outlook stand-in with the add-in loaded, the stand-in services behind it,
    /// and the add-in's windows answered through their buttons.
    /// </summary>
    public static class Outlook
    {
        public const string Alice = "alice@quabenor.example", Bob = "bob@quabenor.example", Carol = "carol@quabenor.example";
        private static readonly string Bin = Path.GetDirectoryName(typeof(Outlook).Assembly.Location);
        private static readonly string Root = FindRoot();
        public static readonly string Profile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SoldaTia/Outlook/UserProfile.dat");
        private static readonly StringBuilder output = new StringBuilder();
        private static Process services;
        private static string servicesArgs;
        private static readonly StringBuilder servicesLog = new StringBuilder();

        public static Host Host { get; private set; }
        public static string Output { get { lock (output) return output.ToString(); } }
        public static string ServicesLog { get { lock (servicesLog) return servicesLog.ToString(); } }
        public static string Browser => File.Exists(BrowserLog) ? File.ReadAllText(BrowserLog) : "";
        public static string BrowserLog => Environment.GetEnvironmentVariable("XDG_OPEN_LOG");

        private static string FindRoot()
        {
            var dir = Bin;
            while (!File.Exists(Path.Combine(dir, "Quabenor.Outlook.slnx"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        /// <summary>(Re)starts the stand-in services when they run with other options; a restart ends every session.</summary>
        public static void Services(string args = "")
        {
            if (services != null && !services.HasExited && servicesArgs == args) return;
            if (services != null && !services.HasExited) { services.Kill(); services.WaitForExit(); }
            var started = new ManualResetEventSlim();
            services = new Process { StartInfo = new ProcessStartInfo("dotnet", $"{Root}/stubs/Services/bin/Debug/net10.0/Services.dll {args}") { UseShellExecute = false, RedirectStandardOutput = true } };
            services.OutputDataReceived += (s, e) => { lock (servicesLog) servicesLog.AppendLine(e.Data); if (e.Data?.StartsWith("services:") == true) started.Set(); };
            services.Start();
            services.BeginOutputReadLine();
            servicesArgs = args;
            Assert.True(started.Wait(30000), "the services did not start");
            AppDomain.CurrentDomain.ProcessExit -= End;
            AppDomain.CurrentDomain.ProcessExit += End;
        }

        private static void End(object sender, EventArgs e)
        {
            try { services.Kill(); } catch (InvalidOperationException) { }
            Host?.Begin(() =>
            {
                if (!Host.Exited) Host.Execute("quit");
                Application.ExitThread();
            });
        }

        /// <summary>
        /// The state a test starts from, reached as a user would: the services with these options (a restart ends the
        /// session, so the user signs out first), signed in or out through the ribbon, and the calendar empty.
        /// </summary>
        public static void Given(bool signedIn = true, string services = "")
        {
            if (Host == null || Host.Exited)
            {
                // This process keeps the add-in's static session when Outlook closes; a new start begins signed out.
                if (Host != null) Do("click btnSignOut");
                Services(services);
                File.Delete(Profile);
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ThisAddIn).TypeHandle);
                var fired = Regex.Matches(Log, "Initialization timer fired").Count;
                Host = Host.Start(Alice, Path.Combine(Bin, "Quabenor.Outlook.AddIn.dll"));
                Host.Out = new StringWriter(output);
                Until(() => Regex.Matches(Log, "Initialization timer fired").Count > fired, "the start-up timer");
            }
            if (services != servicesArgs)
            {
                Services(services);
                if (SignedIn) Do("click btnSignOut");
            }
            Do("calendar own");
            Do("close");
            Host.Run(() => { Host.App.Calendar.Items.List.Clear(); return 0; });
            File.Delete(BrowserLog);
            lock (output) output.Clear();
            if (signedIn && !SignedIn) SignIn();
            if (!signedIn && SignedIn) Do("click btnSignOut");
        }

        /// <summary>Runs Outlook as its own program, as a user starts it, types these commands and returns what it printed.</summary>
        public static string RunOutlook(params string[] commands)
        {
            var exe = Path.Combine(Bin, "OutlookHost.exe");
            using (var outlook = Process.Start(new ProcessStartInfo("mono", exe) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true }))
            {
                var printed = outlook.StandardOutput.ReadToEndAsync();
                Thread.Sleep(4000);
                foreach (var command in commands.Concat(new[] { "quit" }))
                {
                    outlook.StandardInput.WriteLine(command);
                    Thread.Sleep(1000);
                }
                Assert.True(outlook.WaitForExit(20000), "Outlook did not close");
                return printed.Result;
            }
        }

        public static string Log => File.Exists(TracerX.Logger.DefaultTextFile.FullPath) ? File.ReadAllText(TracerX.Logger.DefaultTextFile.FullPath) : "";

        public static bool SignedIn => Control("btnSignOut").StartsWith("\"Sign Out\" visible");

        /// <summary>A ribbon control as Outlook shows it now: its label, visible or hidden, enabled or disabled.</summary>
        public static string Control(string id) =>
            Do("ribbon").Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith(id + " ")).Select(l => l.Substring(id.Length).Trim()).FirstOrDefault() ?? "absent";

        public static void SignIn()
        {
            Post("click btnSignIn");
            Until(() => SignedIn, "sign-in");
        }

        public static string Do(string command) => Host.Run(() => Host.Execute(command));

        public static void Post(string command) => Host.Post(command);

        public static void Until(Func<bool> condition, string what, int seconds = 30)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds) throw new TimeoutException($"waited {seconds} s for {what}; output:\n{Output}\nservices:\n{ServicesLog}");
                Thread.Sleep(100);
            }
        }

        /// <summary>Waits for a window of the add-in's, found by its name or its caption.</summary>
        public static Form Dialog(string nameOrCaption)
        {
            Form found = null;
            Until(() => (found = Host.Run(() => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && (f.Name == nameOrCaption || f.Text == nameOrCaption)))) != null, $"the window {nameOrCaption}");
            return found;
        }

        public static T Find<T>(Form form, Func<T, bool> match) where T : Control =>
            Host.Run(() => All(form).OfType<T>().FirstOrDefault(match)) ?? throw new InvalidOperationException($"no such {typeof(T).Name} on {form.Text}");

        private static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        public static string Text(Form form) => Host.Run(() => string.Join("\n", new[] { form.Text }.Concat(All(form).Where(c => c.Visible).Select(c => c.Text))));

        /// <summary>Presses the button that reads text, as the user would.</summary>
        public static void Press(Form form, string text)
        {
            var button = Find<Button>(form, b => b.Text.Replace("&", "") == text);
            form.BeginInvoke(new Action(button.PerformClick));
        }

        public static void Answer(string caption, string button) => Press(Dialog(caption), button);

        /// <summary>The item as the meetings service has it, read with a session of the test's own.</summary>
        public static JObject Meeting(string id) => JObject.Parse(Api(HttpMethod.Get, $"v2/meetings/{id}"));

        /// <summary>A call to the meetings service with a session of the test's own, as the user named.</summary>
        public static string Api(HttpMethod method, string path, string form = null, string user = Alice)
        {
            using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                var landing = http.GetAsync($"https://auth.platform.example/?login_hint={user}&redirectUri=https://outlookweb.webconf.example/").Result.Headers.Location.ToString();
                var exchange = new HttpRequestMessage(HttpMethod.Post, "https://warden.platform.example/api/v1/tokens/current/exchange");
                exchange.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", landing.Split('=').Last());
                var token = (string)JObject.Parse(http.SendAsync(exchange).Result.Content.ReadAsStringAsync().Result)["data"]["grant"]["token"];
                http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
                var request = new HttpRequestMessage(method, $"https://api.meetings.example/{path}");
                if (form != null) request.Content = new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded");
                return http.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>A new appointment (item 1 of the calendar) made a meeting through the ribbon; its meeting id.</summary>
        public static string Create(string subject = "Planning", string recipients = Bob + ", " + Carol)
        {
            Do($"new {subject} | 2026-12-20 10:00 | 2026-12-20 10:30 | {recipients}");
            Post("click btnQuabenorMeeting");
            Press(Dialog("MeetingProperties"), "OK");
            Until(() => Property(1, "meetingId") != null, "the meeting id on the item");
            return Property(1, "meetingId");
        }

        /// <summary>The value of a user property on item n, as the host lists it.</summary>
        public static string Property(int n, string name)
        {
            var line = Do($"show {n}").Split('\n').First(l => l.StartsWith("properties:"));
            return line.Substring(12).Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=')).FirstOrDefault(p => p[0] == name)?[1];
        }
    }
}
