using Quabenor.Outlook.AddIn.Authentication;
using Quabenor.Outlook.AddIn.Forms;
using Quabenor.Outlook.AddIn.ServiceObjects;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;
using Microsoft.CSharp.RuntimeBinder;
using TracerX;
using Exception = System.Exception;
using TraceLevel = TracerX.TraceLevel;

namespace Quabenor.Outlook.AddIn
{
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObject(0)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.Outlook.OutlookAddInBase
    {
        internal const string MeetingId = "meetingId";
        internal const string MeetingUrl = "meetingUrl";
        internal const string ProcessState = "processState";
        internal const string AppointmentPreProcessing = "preProcessing";
        internal const string AppointmentProcessing = "processing";
        internal const string AppointmentProcessed = "processed";
        private const string QuabenorOutlookResilienceKey = @"Software\Quabenor\Outlook\Resilience";

        internal static readonly Logger Log = Logger.GetLogger("Quabenor.Outlook.AddIn");
        internal static readonly UcapiClient Ucapi = new UcapiClient();
        internal static EnvironmentMeta CurrentEnvironment { get; private set; }
        internal static string VstoPath { get; private set; }
        internal static string ProductVersion { get; private set; }
        internal static MeetingsUser UserSettings { get; set; }

        internal QuabenorAuthService AuthService { get; private set; }

        private UserProfile profile;
        private Ribbon ribbon;
        private IntPtr waitCursor;
        private Regex longUrl;
        private Regex shortUrl;
        private System.Timers.Timer logUploadTimer;
        private System.Windows.Forms.Timer startupTimer;
        private System.Windows.Forms.Timer updateTimer;
        private string downloadedUpdatePath;
        private bool runUpdateOnShutdown;

        [DllImport("user32.dll")]
        private static extern IntPtr LoadCursor(IntPtr hInstance, IntPtr lpCursorName);

        [DllImport("user32.dll")]
        private static extern IntPtr SetCursor(IntPtr hCursor);

        private void InternalStartup()
        {
            Startup += ThisAddIn_Startup;
            Shutdown += ThisAddIn_Shutdown;
        }

        void ThisAddIn_Startup(object sender, EventArgs e)
        {
            Application.ItemSend += Application_ItemSend;
            ((ApplicationEvents_11_Event)Application).Quit += Outlook_Quit;

            startupTimer = new System.Windows.Forms.Timer { Interval = 1000 };
            startupTimer.Tick += OnInitializeTimerTick;
            startupTimer.Start();
        }

        /// <summary>
        /// Stops the timers and, when an update was downloaded, starts its installer. Runs on Outlook's quit and
        /// again on the add-in's shutdown; the second call finds nothing left to do.
        /// </summary>
        private void ShutDown()
        {
            startupTimer?.Stop();
            startupTimer?.Dispose();
            startupTimer = null;
            updateTimer?.Stop();
            updateTimer?.Dispose();
            updateTimer = null;
            logUploadTimer.Stop();
            logUploadTimer.Dispose();
            Logger.SplunkLogging.BufferFull -= HandleSplunkBufferFull;

            if (runUpdateOnShutdown)
            {
                runUpdateOnShutdown = false;
                Log.Info($"[main ] starting update {downloadedUpdatePath}");
                Process.Start(downloadedUpdatePath);
            }
        }

        internal UserProfile Profile
        {
            get { return profile; }
            set
            {
                profile = value;
                Ucapi.SetSessionToken(profile?.WardenAuth?.Token);

                ribbon?.RefreshRibbon();
            }
        }

        static ThisAddIn()
        {
            InitLogSystem();

            var vstoUri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
            VstoPath = Path.GetDirectoryName(vstoUri.LocalPath);

            ProductVersion = $"{AssemblyInfo.Version.Major}.{AssemblyInfo.Version.Minor}.{AssemblyInfo.Version.Revision}{AssemblyInfo.Version.Build}";

            Log.Info($"Running from {VstoPath}");

            var env = Properties.Settings.Default.Environment?.ToLowerInvariant();

            if (env == "intg" || env == "stage" || env == "integration" || env == "staging" || env == "qa")
            {
                CurrentEnvironment = EnvironmentInfo.Staging;
            }
            else if (env == "main" || env == "dev" || env == "qtw")
            {
                CurrentEnvironment = EnvironmentInfo.Main;
            }
            else
            {
                CurrentEnvironment = EnvironmentInfo.Production;
            }

            if (EnvironmentInfo.Branch == EnvironmentInfo.NotAvailable && EnvironmentInfo.Commit == EnvironmentInfo.NotAvailable)
            {
                Log.Warn($"Failed to parse assembly info description: [{AssemblyInfo.Description}]");
            }
        }

        /// <summary>
        /// Creates a new user property on the specified appointment item.
        /// </summary>
        /// <param name="item">Appointment item.</param>
        /// <param name="name">Property name.</param>
        /// <param name="value">Property value.</param>
        /// <param name="hidden">Visbility of properties.</param>
        /// <returns></returns>
        static private bool AddUserProperty(AppointmentItem item, string name, string value, bool hidden)
        {
            UserProperties properties = null;
            UserProperty property = null;

            try
            {
                properties = item.UserProperties;
                property = properties.Add(name, OlUserPropertyType.olText, hidden, 1);

                property.Value = value;
                return true;
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] add property '{name}' exception: {ex.Message}");
                return false;
            }
            finally
            {
                if (property != null) Marshal.ReleaseComObject(property);
                if (properties != null) Marshal.ReleaseComObject(properties);
            }
        }

        /// <summary>
        /// Deletes a user property on the specified appointment item.
        /// </summary>
        /// <param name="item">Appointment item.</param>
        /// <param name="name">Property name.</param>
        static private void DelUserProperty(AppointmentItem item, string name)
        {
            UserProperties properties = null;

            try
            {
                properties = item.UserProperties;

                var property = properties.Find(name, true);
                if (property != null && property.Type == OlUserPropertyType.olText)
                {
                    property.Delete();
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] del property '{name}' exception: {ex.Message}");
            }
            finally
            {
                if (properties != null) Marshal.ReleaseComObject(properties);
            }
        }

        /// <summary>
        /// Gets the value of the specified user property.
        /// </summary>
        /// <param name="item">Appointment item.</param>
        /// <param name="name">Property name.</param>
        /// <returns>Property value or null.</returns>
        static public string GetUserProperty(AppointmentItem item, string name)
        {
            string value = null;
            UserProperties properties = null;
            UserProperty property = null;

            try
            {
                properties = item?.UserProperties;
                property = properties?.Find(name, true);

                if (property != null && property.Type == OlUserPropertyType.olText)
                {
                    value = property.Value;
                }
            }
            catch (Exception ex)
            {
                Log.Warn($"[main ] get property '{name}' exception: {ex}");
            }
            finally
            {
                if (property != null) Marshal.ReleaseComObject(property);
                if (properties != null) Marshal.ReleaseComObject(properties);
            }

            return value;
        }

        /// <summary>
        /// Find and set the value of the specified property or creates one if not existing.
        /// </summary>
        /// <param name="item">Appointment item.</param>
        /// <param name="name">Property name.</param>
        /// <param name="value">Property value.</param>
        /// <returns></returns>
        static public string SetUserProperty(AppointmentItem item, string name, string value)
        {
            UserProperties properties = null;
            UserProperty property = null;

            try
            {
                properties = item.UserProperties;
                property = properties.Find(name, true);
                if (property != null && property.Type == OlUserPropertyType.olText)
                {
                    property.Value = value;
                }
                else
                {
                    AddUserProperty(item, name, value, false);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] get property '{name}' exception: {ex}");
            }
            finally
            {
                if (property != null) Marshal.ReleaseComObject(property);
                if (properties != null) Marshal.ReleaseComObject(properties);
            }

            return value;
        }

        /// <summary>
        /// Dispaly the about form box.
        /// </summary>
        static public void About()
        {
            try
            {
                using (var form = new AboutForm())
                {
                    form.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] about settings exception: {ex}");
            }
        }

        /// <summary>
        /// Determines if this installation is a per-machine or per-user installation.
        /// </summary>
        /// <returns>true = per machine</returns>
        static public bool IsPerMachine()
        {
            return Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office\Outlook\Addins\Quabenor.Outlook.AddIn", "Manifest", null) != null;
        }

        private async Task CreateAdhocMeeting()
        {
            try
            {
                var currentTime = DateTime.UtcNow.AddMinutes(1);
                var startTime = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, currentTime.Hour, currentTime.Minute, 0);
                var endTime = startTime.AddMinutes(30);
                var item = await CreateMeetingItem("New Meeting", startTime, endTime);
                if (item != null)
                {
                    item.Save();
                    StartMeeting(item);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] create ad-hoc meeting exception: {ex.Message}");
            }
        }

        /// <summary>
        /// The create a meeting for the specified appointment item.  On entry, the item has not been
        /// persisted to the exchange server so it has an entryId of null.
        /// </summary>
        /// <param name="item">Appointment item.</param>
        /// <returns></returns>
        public async Task CreateMeeting(AppointmentItem item)
        {
            var cursor = SetCursor(waitCursor);

            Log.Info("[main ] create meeting.");

            try
            {
                if (!Login())
                {
                    return;
                }

                MeetingDefaultSettings settings;
                MeetingMode mode;
                using (var form = new MeetingProperties())
                {
                    var result = form.ShowDialog();
                    if (result == DialogResult.Cancel)
                    {
                        return;
                    }

                    settings = form.Selected.Value;
                    mode = MeetingMode.FromId(form.Selected.Mode);
                }

                string sharedCalendar;
                Delegation.IsSharedCalendar(out sharedCalendar);

                var response = await Ucapi.CreateMeetingGo(item, sharedCalendar, mode.Id, settings);
                if (response.Success)
                {
                    var meeting = response.Value;

                    AddUserProperty(item, MeetingId, meeting.id.ToString(CultureInfo.InvariantCulture), false);
                    AddUserProperty(item, MeetingUrl, meeting.url, false);

                    if (string.IsNullOrEmpty(item.Location))
                    {
                        item.Location = meeting.url;
                    }
                    else
                    {
                        item.Location = item.Location + "; " + meeting.url;
                    }

                    item.Body = (item.Body ?? string.Empty) + Environment.NewLine + meeting.InvitationBody;

                    ribbon?.RefreshControl("btnQuabenorMeeting");
                    ribbon?.RefreshControl("btnMeetingOptions");
                }
                else if (response.NeedsAuth)
                {
                    NotifyUserOfSignout();
                }
                else
                {
                    MessageBox.Show("There was a problem scheduling your Quabenor Meeting. Please make sure you’re connected to the internet and have valid Quabenor login credentials.", "Quabenor for Outlook Meetings Error", 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch(Exception ex)
            {
                Log.Error($"[main ] create Quabenor meeting exception: {ex.Message}");
            }
            finally
            {
                SetCursor(cursor);
            }
        }

        private async Task<AppointmentItem> CreateMeetingItem(string subject, DateTime startTime, DateTime endTime)
        {
            AppointmentItem item = null;

            Log.Info("[main ] create new meeting item.");

            try
            {
                QuabenorMeeting meeting = null;
                string sharedCalendar;

                try
                {
                    bool isSharedCalendar = Delegation.IsSharedCalendar(out sharedCalendar);
                    if (isSharedCalendar)
                    {
                        var folder = Globals.ThisAddIn.Application.ActiveExplorer().CurrentFolder;

                        if (folder != null) item = folder.Items.Add(OlItemType.olAppointmentItem);
                    }
                    else
                    {
                        item = Application.CreateItem(OlItemType.olAppointmentItem);
                    }

                    if (item == null)
                    {
                        Log.Error($"[main ] could not create appointment item");
                        return null;
                    }

                    item.Subject = subject;
                    item.StartUTC = startTime;
                    item.EndUTC = endTime;
                    item.MeetingStatus = OlMeetingStatus.olMeeting;
                }
                catch (Exception ex)
                {
                    item = null;
                    Log.Error($"[main ] create new appointment item exception: {ex.Message}");
                    return null;
                }

                try
                {
                    if (!Login())
                    {
                        return null;
                    }

                    MeetingDefaultSettings settings;
                    MeetingMode mode;
                    using (var form = new MeetingProperties())
                    {
                        if (form.ShowDialog() == DialogResult.Cancel)
                        {
                            return null;
                        }

                        mode = MeetingMode.FromId(form.Selected.Mode);
                        settings = form.Selected.Value;
                    }

                    var response = await Ucapi.CreateMeetingGo(item, sharedCalendar, mode.Id, settings);
                    if(!response.Success)
                    {
                        if (response.NeedsAuth)
                        {
                            NotifyUserOfSignout();
                        }

                        return null;
                    }

                    meeting = response.Value;

                    item.Location = meeting.url;
                    item.Body = (item.Body ?? string.Empty) + Environment.NewLine + meeting.InvitationBody;

                    AddUserProperty(item, MeetingId, meeting.id.ToString(CultureInfo.InvariantCulture), false);
                    AddUserProperty(item, MeetingUrl, meeting.url, false);
                }
                catch (Exception ex)
                {
                    Log.Error($"[main ] create new quabenor meeting exception: {ex.Message}");

                    MessageBox.Show("There was a problem scheduling your Quabenor Meeting. Please make sure you’re connected to the internet and have valid Quabenor login credentials.", "Quabenor Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] create meeting item exception: {ex}");
            }

            return item;
        }

        /// <summary>
        /// Gets the Quabenor meeting url from the notes section of an appointment item.  First we look for short url then long, then give up if none found.
        /// </summary>
        /// <param name="body">Appointment item body</param>
        /// <returns>url</returns>
        public string GetQuabenorMeetingUrl(string body)
        {
            var url = string.Empty;

            if (string.IsNullOrWhiteSpace(body))
            {
                return null;
            }

            try
            {
                if (string.IsNullOrWhiteSpace(body))
                {
                    return null;
                }

                if (shortUrl.Match(body).Success)
                {
                    url = shortUrl.Match(body).Groups[0].Value;
                }
                else
                {
                    if (longUrl.Match(body).Success)
                    {
                        url = longUrl.Match(body).Groups[0].Value;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] get Quabenor meeting url exception: {ex}");
            }

            return url;
        }

        /// <summary>
        /// Joins a Quabenor meeting, which means opening the meeting url in the user's browser.
        /// </summary>
        /// <param name="item">Appointment item.</param>
        public void JoinMeeting(AppointmentItem item)
        {
            try
            {
                Log.Info("[main ] join meeeting.");

                var url = GetQuabenorMeetingUrl(item.Body);
                if (string.IsNullOrWhiteSpace(url))
                {
                    return;
                }

                OpenLink(url);
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] join Quabenor meeting exception: {ex}");
            }
        }

        public async Task<bool> LoadPresets()
        {
            try
            {
                var response = await Ucapi.GetPreferencesGo();
                if (response.Success)
                {
                    UserSettings = response.Value;
                    return true;
                }

                if (response.NeedsAuth)
                {
                    NotifyUserOfSignout();
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] load presets exception: {ex}");
                return false;
            }
        }
        
        private static bool Login()
        {
            bool loggedIn;

            try
            {
                loggedIn = false;
                
                if (string.IsNullOrWhiteSpace(Ucapi.SessionId))
                {
                    using (var dlg = new WardenSignInForm())
                    {
                        dlg.ShowDialog();
                    }

                    if (!string.IsNullOrWhiteSpace(Ucapi.SessionId))
                    {
                        loggedIn = true;
                    }
                }
                else
                {
                    loggedIn = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] login exception: {ex}");
                return false;
            }

            return loggedIn;
        }


        /// <summary>
        /// The meet now.
        /// </summary>
        public async Task MeetNow()
        {
            var cursor = SetCursor(waitCursor);

            Log.Info("[main ] meet now");

            try
            {
                if (!Login())
                {
                    return;
                }

                var currentTime = DateTime.UtcNow.AddMinutes(-30);
                var startTime = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, currentTime.Hour, currentTime.Minute, 0);
                var endTime = startTime.AddMinutes(60);

                var response = await Ucapi.ListMeetingsGo(startTime, endTime);
                if (response.Success)
                {
                    var meetings = response.Value;
                    var count = meetings == null ? 0 : meetings.Count;
                    if (count > 0)
                    {
                        if (meetings.Count == 1)
                        {
                            using (var conflict = new ConflictFormOne(meetings[0]))
                            {
                                var result = conflict.ShowDialog();
                                if (result == DialogResult.Yes)
                                {
                                    await CreateAdhocMeeting();
                                }
                                else if (result == DialogResult.No)
                                {
                                    var link = $@"{meetings[0].url}?sessionToken={Ucapi.SessionId}";
                                    OpenLink(link);
                                }

                                return;
                            }
                        }
                        else
                        {
                            using (var conflict = new ConflictFormMore())
                            {
                                var result = conflict.ShowDialog();
                                if (result == DialogResult.Yes)
                                {
                                    await CreateAdhocMeeting();
                                }

                                return;
                            }
                        }
                    }
                }
                else if(response.NeedsAuth)
                {
                    NotifyUserOfSignout();
                    return;
                }                

                await CreateAdhocMeeting();
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] create/start quabenor meeting exception: {ex}");
            }
            finally
            {
                SetCursor(cursor);
            }
        }


        public async Task OnContextMenuNewMeeting()
        {
            var cursor = SetCursor(waitCursor);

            Log.Info("[main ] create meeting from context menu");
                        
            try
            {
                var view = (Microsoft.Office.Interop.Outlook.View)Globals.ThisAddIn.Application.ActiveExplorer().CurrentView;
                if (view.ViewType == OlViewType.olCalendarView)
                {
                    var calendarView = (CalendarView)view;
                    var startTime = calendarView.SelectedStartTime.ToUniversalTime();
                    var endTime = calendarView.SelectedEndTime.ToUniversalTime();

                    var subject = string.Empty;
                    var item = await CreateMeetingItem(subject, startTime, endTime);
                    if (item != null)
                        item.Display(false);
                }
                else
                {
                    Log.Error($"[main ] calendar view context menu error: Unexprected view type.");
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] calendar view context menu exception: {ex}");
            }
            finally
            {
                SetCursor(cursor);
            }
        }
                
        public void OnLogin()
        {
            try
            {
                RefreshDelegateSettings();
                ribbon?.RefreshRibbon();

                updateTimer?.Dispose();
                updateTimer = new System.Windows.Forms.Timer
                {
                    Interval = 2000
                };
                updateTimer.Tick += OnUpdateTimerTick;
                updateTimer.Start();
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] on login exception: {ex}");
            }
        }

        public void OnLogout()
        {
        }

        /// <summary>
        /// Gets called when the "meeting options" button is clicked.
        /// </summary>
        public async Task OnMeetingOptions()
        {
            try
            {
                Log.Info("[main ] opened meeting options");
                await LoadPresets();

                using (var form = new MeetingProperties())
                {
                    form.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] on meeting options exception: {ex}");
            }
        }

        /// <summary>
        /// Opens the specified url in an external browser window.
        /// </summary>
        /// <param name="url"></param>
        void OpenLink(string url)
        {
            var loggedUrl = string.IsNullOrEmpty(url) ? "(null)" : url.Split('?')[0];

            try
            {
                Log.Info($"[main ] open url {loggedUrl}");

                var process = new Process
                {
                    StartInfo = {UseShellExecute = true, FileName = url}
                };

                process.Start();
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] open url {loggedUrl} exception: {ex}");
            }
        }

        private void RefreshDelegateSettings()
        {
            try
            {
                ribbon?.RefreshControl("btnDelegateSettings");
                ribbon?.RefreshControl("btnDelegateSettingsCalendar");
                ribbon?.RefreshControl("btnDelegateSettingsCalendarTableView");
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] refreshing 'delegate settings' controls exception: {ex}");
            }
        }

        /// <summary>
        /// Schedule a new meeting in the users' calendar.
        /// </summary>
        public async Task ScheduleMeeting()
        {
            var cursor = SetCursor(waitCursor);

            Log.Info("[main ] schedule meeting");

            try
            {
                var currentTime = DateTime.UtcNow;
                var minute = currentTime.Minute;
                if (minute > 0 && minute < 30)
                {
                    currentTime = currentTime.AddMinutes(30 - minute);
                }
                else if (minute > 30)
                {
                    currentTime = currentTime.AddMinutes(60 - minute);
                }

                var startTime = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, currentTime.Hour, currentTime.Minute, 0);
                var endTime = startTime.AddMinutes(30);

                var subject = string.Empty;
                var item = await CreateMeetingItem(subject, startTime, endTime);
                if (item != null)
                    item.Display(false);
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] schedule meeting exception: {ex}");
            }
            finally
            {
                SetCursor(cursor);
            }
        }

        /// <summary>
        /// Allows the user to set properties on a Quabenor Meeting by using the "Quabenor for Outlook Meetings" button in
        /// the ribbon bar while a meeting item is selected.
        /// </summary>
        public async Task SetMeetingOptions(AppointmentItem item)
        {
            var cursor = SetCursor(waitCursor);

            Log.Info("[main ] meeting options for appointment item");

            try
            {
                var meetingId = GetUserProperty(item, MeetingId);
                if (string.IsNullOrEmpty(meetingId))
                {
                    return;
                }

                if (!Login())
                {
                    return;
                }

                var subject = string.IsNullOrEmpty(item.Subject) ? string.Empty : item.Subject;

                var response = await Ucapi.GetMeetingGo(Convert.ToInt32(meetingId));
                if (!response.Success)
                {
                    if (response.NeedsAuth)
                    {
                        NotifyUserOfSignout();
                    }

                    Log.Error($"[main ] failed to execute getMeeting for {meetingId}");
                    return;
                }

                var meeting = response.Value;
                await LoadPresets();
                
                using (var properties = new MeetingProperties(new MeetingDefaults(meeting)))
                {
                    properties.SelectMode(meeting.Mode);
                    properties.DisableTollNumbers();
                    properties.Selected.Value.AudioChimes = meeting.audiochimes;
                    properties.Selected.Value.AutoAccept = meeting.autoaccept;
                    properties.Selected.Value.AutoRecord = meeting.recording;

                    var result = properties.ShowDialog();
                    if (result == DialogResult.Cancel)
                    {
                        return;
                    }

                    var s = properties.Selected;
                    if (s.Mode != meeting.Mode || !s.Value.Matches(new MeetingDefaults(meeting).Default) || subject != meeting.subject)
                    {
                        meeting.Mode = s.Mode;
                        meeting.tollfree = s.Value.Tollfree;
                        meeting.autoaccept = s.Value.AutoAccept;
                        meeting.audiochimes = s.Value.AudioChimes;
                        meeting.recording = s.Value.AutoRecord;
                        meeting.webinar = s.Mode == "W";
                        meeting.subject = subject;

                        var updateResponse = await Ucapi.UpdateMeetingGo(meeting);
                        if (!updateResponse.Success)
                        {
                            if (updateResponse.NeedsAuth)
                            {
                                NotifyUserOfSignout();
                            }
                            else
                            {
                                MessageBox.Show("Unable to update Quabenor meeting properties. Please try again.", "Quabenor for Outlook Meetings",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }

                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] set meeting options exception: {ex}");
            }
            finally
            {
                SetCursor(cursor);
            }
        }

        public async Task CheckForUpdates(bool fromUser)
        {
            using (var updater = new UpdateCheck(fromUser))
            {
                if (fromUser)
                {
                    updater.ShowDialog();
                }
                else
                {
                    await updater.CheckForUpdates();
                }
            }
        }

        public void SignOut()
        {
            EndSession();
            OnLogout();
        }

        public void WardenSignIn()
        {
            try
            {
                using (var dlg = new WardenSignInForm())
                {
                    dlg.ShowDialog();
                }
            }
            catch(Exception ex)
            {
                Log.Error($"[main ] warden sign in Exception: {ex}");                
            }
        }

        public void EndSession()
        {            
            AuthService.SignOut();
            UserSettings = null;            
        }

        public void StartMeeting(AppointmentItem item)
        {
            try
            {
                Log.Info("[main ] start quabenor meeting from appointment item.");

                var url = GetUserProperty(item, MeetingUrl);
                if (string.IsNullOrEmpty(url))
                {
                    return;
                }
                
                var link = $@"{url}?sessionToken={Ucapi.SessionId}";

                OpenLink(link);
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] start Quabenor meeting exception: {ex}");
            }
        }

        public void ShutdownAndUpdate(string pathToUpdate)
        {
            if(MessageBox.Show("In order to install the latest update for Quabenor for Outlook, Outlook must be closed. Click \"OK\" to close Outlook now, or \"Cancel\" to cancel the update.",
                "Quabenor for Outlook Update", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
            {
                downloadedUpdatePath = pathToUpdate;
                runUpdateOnShutdown = true;

                ((_Application)Application).Quit();
            }
        }

        /// <summary>
        /// Updates an existing meeting (changes time and invitees only).
        /// </summary>
        /// <param name="item">Updated appointment item.</param>
        /// <param name="meetingIdToUpdate">Quabenor meeting id.</param>
        /// <returns></returns>
        private async Task<bool> UpdateMeeting(AppointmentItem item, string meetingIdToUpdate)
        {
            var cursor = SetCursor(waitCursor);

            try
            {
                QuabenorMeeting meeting = null;

                var response = await Ucapi.GetMeetingGo(Convert.ToInt32(meetingIdToUpdate));
                if (!response.Success)
                {
                    Log.Error($"[Main.UpdateMeeting] GetMeeting request failed. MeetingId: '{meetingIdToUpdate}' Response Code: '{response.Code}' Response Message: '{response.Message}'");
                    if (response.NeedsAuth)
                    {
                        NotifyUserOfSignout();
                    }
                    else if (response.Code == (int)HttpStatusCode.NotFound)
                    {
                        MessageBox.Show($"Unable to retrieve meeting details. Meeting Id '{meetingIdToUpdate}' not found.", "Quabenor for Outlook Meetings",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        MessageBox.Show("Cannot get Quabenor meeting properties.", "Quabenor for Outlook Meetings",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    return false;
                }
                else
                {
                    meeting = response.Value;
                }
                var userOwnsMeeting = Ucapi.DoesUserOwnMeeting(meeting);
                if (!userOwnsMeeting) // Don't bother the user with Quabenor errors when they aren't even the organizer
                {
                    return true;
                }

                var update = false;
                if (meeting.startTime != item.StartUTC)
                {
                    meeting.startTime = item.StartUTC;
                    update = true;
                }

                if (meeting.endTime != item.EndUTC)
                {
                    meeting.endTime = item.EndUTC;
                    update = true;
                }

                if (meeting.subject != item.Subject)
                {
                    meeting.subject = item.Subject;
                    update = true;
                }

                if (item.Recipients != null)
                {
                    HashSet<QuabenorInvitee> existingInvitees = new HashSet<QuabenorInvitee>();
                    var recipients = item.Recipients.OfType<Recipient>();

                    foreach (var recipient in recipients)
                    {
                        if(recipient != null)
                        {
                            var invitee = meeting.Invitees.Where(i => i.Address == recipient.Address).FirstOrDefault();
                            if (invitee == null)
                            {
                                invitee = new QuabenorInvitee(recipient);
                                meeting.Invitees.Add(invitee);
                                update = true;
                            }
                            existingInvitees.Add(invitee);                            
                        }
                    }

                    if (recipients.Count() != meeting.Invitees.Count)
                    {                        
                        meeting.Invitees.RemoveAll(i => !existingInvitees.Contains(i));
                        update = true;
                    }

                }

                if (update)
                {
                    var updateResponse = await Ucapi.UpdateMeetingGo(meeting);
                    if (!updateResponse.Success)
                    {
                        Log.Error($"[Main.UpdateMeeting] UpdateMeeting request failed. Response Code: '{updateResponse.Code}' Response Message: '{updateResponse.Message}'");
                        if (updateResponse.NeedsAuth)
                        {
                            NotifyUserOfSignout();
                        }

                        else
                        {
                            MessageBox.Show("Unable to update Quabenor meeting properties.", "Quabenor for Outlook Meetings Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] update meeting exception: {ex}");
                return false;
            }
            finally
            {
                SetCursor(cursor);
            }

            return true;
        }

        protected override IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            ribbon = new Ribbon(this);
            return ribbon;
        }

        protected override Microsoft.Office.Tools.Ribbon.IRibbonExtension[] CreateRibbonObjects()
        {
            return null;
        }

        private static void InitLogSystem()
        {
            try
            {
                var logpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QuabenorBox\\Logs");

                Logger.Root.BinaryFileTraceLevel = TraceLevel.Off;
                Logger.Root.TextFileTraceLevel = TraceLevel.Verbose;
                Logger.Root.SplunkTraceLevel = TraceLevel.Info;
                Logger.Root.ConsoleTraceLevel = TraceLevel.Off;
                Logger.Root.DebugTraceLevel = TraceLevel.Off;
                Logger.Root.EventLogTraceLevel = TraceLevel.Off;
                Logger.Root.EventHandlerTraceLevel = TraceLevel.Off;

                Logger.DefaultTextFile.FullFilePolicy = FullFilePolicy.Roll;
                Logger.DefaultTextFile.Archives = 99U;
                Logger.DefaultTextFile.FormatString = "{level} {time:yyyy.MM.dd HH:mm:ss.fff} {ind}{msg}";
                Logger.DefaultTextFile.Directory = logpath;

                Logger.DefaultBinaryFile.Directory = logpath;

                Logger.ConsoleLogging.FormatString = "{level} {time:yyyy.MM.dd HH:mm:ss.fff} {ind}{msg}";
                Logger.DebugLogging.FormatString = "{level} {time:yyyy.MM.dd HH:mm:ss.fff} {ind}{msg}";

                var profile = Environment.ExpandEnvironmentVariables("%userprofile%");
                var userConfigPath = Path.Combine(profile, Properties.Settings.Default.logConfigFile);
                if (File.Exists(userConfigPath)) Logger.Xml.Configure(userConfigPath);

                if (Logger.Root.TextFileTraceLevel != TraceLevel.Off) Logger.DefaultTextFile.Open();
            }
            catch (ConfigurationException ex)
            {
                var errorMessage = $"InitLogSystem configuration exception: {ex.Message}\nFile: {ex.Filename}\nLine: {ex.Line}\nStack:\n{ex.StackTrace}";
                EventLog.WriteEntry("Outlook", errorMessage, EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Outlook", $"InitLogSystem exception: {ex}", EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Determines if item is a Quabenor meeting item.  If so then save updates locally (the exchange server copy).
        /// Also, a Quabenor meeting item can be re-sent/forwarded to invitees unchanged - this is the way to "communicate."
        /// </summary>
        void Application_ItemSend(object item, ref bool cancel)
        {            
            cancel = false;

            if (!(item is MeetingItem))
            {
                return;
            }

            var mi = item as MeetingItem;
            var ai = mi.GetAssociatedAppointment(false);
            var meetingId = GetUserProperty(ai, MeetingId);

            if (ai != null && !string.IsNullOrWhiteSpace(meetingId) &&             
                mi.Class != OlObjectClass.olMeetingCancellation &&
                mi.Class != OlObjectClass.olMeetingForwardNotification && 
                mi.Class != OlObjectClass.olMeetingResponsePositive && 
                mi.Class != OlObjectClass.olMeetingResponseTentative && 
                mi.Class != OlObjectClass.olMeetingResponseNegative)
            {
            var processState = GetUserProperty(ai, ProcessState);
            if (processState == AppointmentProcessed)
            {
                DelUserProperty(ai, ProcessState);
                ai.Save();
                }
                else
            {
                if (string.IsNullOrWhiteSpace(processState) && AddUserProperty(ai, ProcessState, AppointmentPreProcessing, false))
                {
                    processState = AppointmentPreProcessing;
                }

                if (!Login())
                {                    
                    var result = MessageBox.Show(
"Your Quabenor meeting will not be updated as you are not logged in. Would you like to send the updated meeting request anyway?", "Quabenor for Outlook Meetings Error", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.No)  // Abort
                    {
                        cancel = true;
                        DelUserProperty(ai, ProcessState);
                    }

                    return;
                }

                if (processState == AppointmentPreProcessing)
                {
                    cancel = true;
                    Application_ItemSendAsync(mi);
                }
            }
        }
        }

        async void Application_ItemSendAsync(MeetingItem item)
        {
            var cursor = SetCursor(waitCursor);

            var sendNow = true;
            try
            {
                if (item == null)
                {
                    return;
                }

                var appointmentItem = item.GetAssociatedAppointment(false);

                Log.Info($"[main ] on item send, class={item.Class}");

                if (item.Class == OlObjectClass.olMeetingCancellation || item.Class == OlObjectClass.olMeetingRequest)
                    {   
                    SetUserProperty(appointmentItem, ProcessState, AppointmentProcessing);
                    var meetingId = GetUserProperty(appointmentItem, MeetingId);                    
                    if (item.Class == OlObjectClass.olMeetingRequest && !string.IsNullOrEmpty(meetingId))
                    {
                        Log.Info($"[main ] send meeting item, meetingId = {meetingId}");
                        var updated = await UpdateMeeting(appointmentItem, meetingId);
                        sendNow = updated;
                    }
                }

                var result = DialogResult.No;
                if (!sendNow)
                {                    
                    result = MessageBox.Show("Your Quabenor meeting was not updated due to a failure. Would you like to send the updated meeting request anyway?",
                        "Quabenor for Outlook Meetings Error", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                }

                if (sendNow || result == DialogResult.Yes)
                {
                    if (string.IsNullOrEmpty(appointmentItem.Subject))
                    {
                        appointmentItem.Subject = " ";
                    }

                    SetUserProperty(appointmentItem, ProcessState, AppointmentProcessed);
                    appointmentItem.Send();
                }
                else
                {
                    DelUserProperty(appointmentItem, ProcessState);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] item send exception: {ex}");
            }
            finally
            {
                SetCursor(cursor);
            }
        }

        private async Task InitUcapiClient()
        {
            try
            {
                Ucapi.SessionChanged += HandleUcapiSessionChanged;

                ribbon?.RefreshRibbon();
                if (string.IsNullOrWhiteSpace(Ucapi.SessionId))
                {
                    return;
                }
                OnLogin();                
                await LoadPresets();
                ribbon?.RefreshRibbon();
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] init ucapi client exception {ex}");
            }
        }

        void Outlook_Quit()
        {
            ShutDown();
        }

        /// <summary>
        /// Fires once after startup to finish initialization.
        /// </summary>
        async void OnInitializeTimerTick(object sender, EventArgs e)
        {
            try
            {
                Log.Info($"[main ] Initialization timer fired");

                startupTimer.Stop();

                AddResiliency();
                DetectAndCleanupFaultyInstalls();

                Ucapi.Initialize();
                Profile = await AuthService.LoadUserProfile();
                await InitUcapiClient();

                Logger.SplunkLogging.BufferFull += HandleSplunkBufferFull;
                logUploadTimer.Elapsed += HandleLogUploadTimerTick;

                RestartUploadTimer();
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] initialization timer event handler exception: {ex}");
            }
            finally
            {
                startupTimer.Dispose();
                startupTimer = null;
            }
        }

        /// <summary>
        /// Fires once after login to check for updates.
        /// </summary>
        async void OnUpdateTimerTick(object sender, EventArgs e)
        {
            try
            {
                Log.Debug($"[main ] Auto-Update timer fired");
                updateTimer.Stop();

                if (string.IsNullOrWhiteSpace(Ucapi?.SessionId) || UserSettings == null)
                {
                    return;
                }

                await CheckForUpdates(false);
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] Auto-Update timer event handler exception: {ex}");
            }
            finally
            {
                updateTimer.Dispose();
                updateTimer = null;
            }
        }

        async void HandleLogUploadTimerTick(object sender, EventArgs e)
        {
            await UploadLogs();
        }
        
        /// <summary>
        /// VSTO plug-in shutdown.
        /// </summary>
        void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            ShutDown();
        }
        
        private void RestartUploadTimer()
        {
            logUploadTimer.Enabled = false;
            logUploadTimer.Interval = (1000 * 60 * 40);
            logUploadTimer.Start();
        }

        private async Task UploadLogs()
        {
            logUploadTimer.Stop();
            try
            {
                var response = await Ucapi.UploadLogsToSplunk();
                if(!response.Success)
                {
                    if(response.Code == -1)
                    {
                        Log.Warn(response.Message);
                    }
                    else
                    {
                        Log.Error($"Failed to upload logs to Splunk. Code: {response.Code}; {response.Message}");
                    }
                }
            }
            catch(Exception ex)
            {
                Log.Error($"Failed to upload logs to Splunk: {ex}");
            }
            finally
            {
                RestartUploadTimer();
            }
        }

        private async void HandleSplunkBufferFull(object sender, EventArgs e)
        {
            await UploadLogs();
        }

        private void HandleUcapiSessionChanged(object sender, EventArgs e)
        {
            ribbon?.RefreshRibbon();
        }

        /// <summary>
        /// End the session and alert the user that their session expired and needs to sign in again.
        /// </summary>
        private void NotifyUserOfSignout()
        {
            SignOut();
            MessageBox.Show("Your Quabenor session has expired. Please sign in again.", "Signed out of Quabenor for Outlook Meetings", MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }

        /// <summary>
        /// Dump meeting.
        /// </summary>
        /// <param name="item">Appointment item.</param>
        /// <returns>Summary.</returns>
        private static string DumpMeetingItem(AppointmentItem item)
        {
            try
            {
                return
                    $"subject={item.Subject ?? "(none)"} location={item.Location ?? "(none)"} mileage={item.Mileage ?? "(none)"} meeting status={item.MeetingStatus} response status={item.ResponseStatus}";
            }
            catch (Exception ex)
            {
                Log.Error($"[main ] dump meeting item exception: {ex}");
                return string.Empty;
            }
        }

        /// <summary>
        /// Inserts certain registry values to bypass Outlook's resiliency mechanism.
        /// Add this addin to the list of addins that never gets disabled on Crash.
        /// https://support.office.com/en-us/article/Outlook-hangs-or-crashes-when-it-starts-because-of-problems-in-an-add-in-e30da9bd-3fd8-40d2-893a-4aa435faa0df
        ///
        /// Always show the notification box when Outlook crashes due to an Add-in crash.
        /// https://support.office.com/en-us/article/Outlook-hangs-or-crashes-when-it-starts-because-of-problems-in-an-add-in-e30da9bd-3fd8-40d2-893a-4aa435faa0df
        ///
        /// Async because UI will hang if we do it synchronously.
        /// </summary>
        private async void AddResiliency()
        {
            var fullVersion = Application.Version;
            if (!fullVersion.StartsWith("15.") && !fullVersion.StartsWith("16."))
                return;

            await Task.Run(() =>
            {
                var majorVersion = fullVersion.Split('.').FirstOrDefault();
                
                try
                {
                    using (var outlookManifestVersionRoot = GetKey(QuabenorOutlookResilienceKey, true))
                    {
                        var resilienceMarker = $"Added{majorVersion}Resilience";
                        const string addinName = "Quabenor.Outlook.AddIn";
                        
                        if (outlookManifestVersionRoot.GetValue(resilienceMarker, null) == null)
                        {
                            //HKCU\Software\Microsoft\Office\{16,15}.0\Outlook\Resiliency\DoNotDisableAddinList, value Quabenor.Outlook.AddIn:
                            using (var dontDisableAddins =
                                GetKey($"Software\\Microsoft\\Office\\{majorVersion}.0\\Outlook\\Resiliency\\DoNotDisableAddinList", true))
                            {
                                dontDisableAddins?.SetValue(addinName, 1, RegistryValueKind.DWord);
                            }

                            using (var dontNotifyAddins = GetKey(
                                $"Software\\Microsoft\\Office\\{majorVersion}.0\\Outlook\\Resiliency\\NotificationReminderAddinData", true))
                            {
	                            dontNotifyAddins?.SetValue(addinName, int.MaxValue, RegistryValueKind.DWord);
								dontNotifyAddins?.SetValue($"{addinName}\\dtype", 0, RegistryValueKind.DWord);
                            }

                            outlookManifestVersionRoot.SetValue(resilienceMarker, 1);
                            Log.Info($@"[main ] Successfully inserted resiliency registry values for Outlook {majorVersion}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error($"[main ] Failed to insert resiliency registry values: {ex}");
                }
            });
        }

        private RegistryKey GetKey(string keyPath, bool createIfNotExists)
        {
            var registryHive = Registry.CurrentUser;

            var userRegistryHandle = registryHive.OpenSubKey(keyPath,
                RegistryKeyPermissionCheck.ReadWriteSubTree,
                RegistryRights.QueryValues | RegistryRights.SetValue | RegistryRights.EnumerateSubKeys);

            if (userRegistryHandle == null && createIfNotExists)
            {
                userRegistryHandle = registryHive.CreateSubKey(keyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }

            return userRegistryHandle;
        }

        private RegistryKey ReadHKLMKey(string path)
        {
            return Registry.LocalMachine.OpenSubKey(path,
                RegistryKeyPermissionCheck.ReadSubTree,
                RegistryRights.QueryValues);
        }

        private RegistryKey ReadHKCUKey(string path)
        {
            return Registry.CurrentUser.OpenSubKey(path,
                RegistryKeyPermissionCheck.ReadSubTree,
                RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys);
        }

        /// <summary>
        /// Detects and cleans up faulty per-machine and per-user add-in installs.
        /// </summary>
        private async void DetectAndCleanupFaultyInstalls()
        {
            if (!Environment.Is64BitOperatingSystem)
            {
                Log.Info("[unins] x86 Machine detected. Skipping problem detection.");
                return;
            }

            await Task.Run(() =>
            {
                try
                {
                    using (var resilienceKey = GetKey(QuabenorOutlookResilienceKey, true))
                    {
                        if (resilienceKey == null)
                        {
                            Log.Warn(
                                @"[unins] Unable to detect or create Quabenor Outlook Resilience key. Skipping problem detection.");
                            return;
                        }

                        var runMarker = "UnInstallDetectionRun";
                        if (resilienceKey.GetValue(runMarker) != null)
                        {
                            Log.Info("[unins] Resiliency key detected. Skipping problem detection.");
                            return;
                        }

                        resilienceKey.SetValue(runMarker, 1, RegistryValueKind.DWord);

                        Log.Info("[unins] Determining if Per-User and Per-Machine add-in are co-installed.");

                        var officeDetectionRoots = new[]
                        {
                            @"Software\Microsoft\Office\14.0\Outlook",
                            @"Software\Microsoft\Office\15.0\Outlook",
                            @"Software\Microsoft\Office\16.0\Outlook",
                            @"SOFTWARE\WOW6432Node\Microsoft\Office\14.0\Outlook",
                            @"SOFTWARE\WOW6432Node\Microsoft\Office\15.0\Outlook",
                            @"SOFTWARE\WOW6432Node\Microsoft\Office\16.0\Outlook"
                        };

                        using (var quabenorRoot = ReadHKLMKey(@"Software\Quabenor\Quabenor"))
                        {
                            if (quabenorRoot == null)
                            {
                                Log.Info("[unins] Quabenor Per-Machine isn't installed. Skipping detection.");
                                return;
                            }
                        }

                        foreach (var path in officeDetectionRoots)
                        {
                            using (var officeRoot = ReadHKLMKey(path))
                            {
                                if (officeRoot != null)
                                {
                                    var officeBits = officeRoot.GetValue("Bitness") as string;
                                    if (officeBits != null)
                                    {
                                        if (officeBits == "x64")
                                        {
                                            Log.Info(
                                                $"[unins] Detected x64 Outlook on an x64 machine. Skipping detection. [{path}]");
                                            return;
                                        }
                                        Log.Info(
                                            $"[unins] Dectected x86 Outlook on x64 machine. Proceeding with detection. [{path}]");
                                        break;
                                    }
                                }
                            }
                        }
                        


                        if (DetectAndRunUninstaller())
                        {
                            var registrationKey = @"Software\Microsoft\Office\Outlook\Addins\Quabenor.Outlook.AddIn";
                            Log.Info($"[unins] Removing {registrationKey} if orphaned.");
                            Registry.CurrentUser.DeleteSubKeyTree(registrationKey, false);

                            var vstoFileKey = @"Software\Quabenor\Outlook Add-in";
                            using (var vstoInstallationRoot = GetKey(vstoFileKey, false))
                            {
                                if (vstoInstallationRoot != null)
                                {
                                    var vstoInstallationRootValue = vstoInstallationRoot.GetValue("Path") as string;
                                    if (!string.IsNullOrWhiteSpace(vstoInstallationRootValue) &&
                                        Directory.Exists(vstoInstallationRootValue))
                                    {
                                        Log.Info($"[unins] Removing orphaned VSTO files at {vstoInstallationRootValue}");
                                        Directory.Delete(vstoInstallationRootValue, true);
                                    }
                                }
                            }

                            Log.Info($"[unins] Removing {vstoFileKey} if orphaned.");
                            Registry.CurrentUser.DeleteSubKeyTree(vstoFileKey, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error($"[unins] Per-User/Per-Machine multi-install cleanup failed: {ex}");
                }
            });
        }

        private bool DetectAndRunUninstaller()
        {
            using (var uninstallInfo = ReadHKCUKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall"))
            {
                if (uninstallInfo == null)
                {
                    Log.Info("[unins] Cannot search for problem installs. No access to the uninstall root.");
                    return false;
                }

                var installedApps = uninstallInfo.GetSubKeyNames();

                foreach (var appId in installedApps)
                {
                    using (var appInfo = uninstallInfo.OpenSubKey(appId))
                    {
                        if (appInfo == null)
                            continue;

                        var appName = appInfo.GetValue("DisplayName") as string;
                        if (appName == "Quabenor Outlook Add-In (per-user)")
                        {
                            Log.Info(
                                "[unins] Found problem scenario of 64Bit Windows, 32Bit Outlook, Per-Machine Quabenor Desktop, and a Per-User Quabenor for Outlook install. Removing problematic VSTO.");

                            var quietUninstallString = appInfo.GetValue("QuietUninstallString") as string;
                            if (quietUninstallString != null)
                            {
                                using (var proc = new Process())
                                {
                                    proc.StartInfo.FileName = Environment.GetFolderPath(Environment.SpecialFolder.System) +
                                                              "\\cmd.exe";
                                    proc.StartInfo.Arguments = $"/C {quietUninstallString}";
                                    proc.StartInfo.CreateNoWindow = true;

                                    Log.Info($"[unins] Executing per-user uninstaller: {quietUninstallString}");

                                    proc.Start();

                                    if (!proc.WaitForExit(120 * 1000))
                                    {
                                        Log.Error("[unins] Execution hung over 2 minutes. Uninstall unconfirmed.");
                                        return false;
                                    }

                                    if (uninstallInfo.GetSubKeyNames().Contains(appId))
                                    {
                                        Log.Error($"[unins] Execution complete. Uninstall failed, Exit Code: {proc.ExitCode}");
                                        return false;
                                    }
                                    Log.Info($"[unins] Execution complete. Uninstall succeeded.");
                                    return true;
                                }
                            }
                        }
                    }
                }

                Log.Info("[unins] Did not find problematic Quabenor add-in scenario.");
                return false;
            }
        }

        #region VSTO generated code

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        protected override void Initialize()
        {
            base.Initialize();

            Application = GetHostItem<Microsoft.Office.Interop.Outlook.Application>(typeof(Microsoft.Office.Interop.Outlook.Application), "Application");

            Globals.ThisAddIn = this;

            System.Windows.Forms.Application.EnableVisualStyles();
            InitializeCachedData();
            InitializeControls();
            InitializeComponents();
            InitializeData();
        }
        
        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        protected override void FinishInitialization()
        {
            InternalStartup();
            this.OnStartup();
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        protected override void InitializeDataBindings()
        {
            BeginInitialization();
            BindToData();
            EndInitialization();
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        private void InitializeCachedData()
        {
            if (DataHost == null)
                return;

            if (DataHost.IsCacheInitialized)
                DataHost.FillCachedData(this);
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        private void InitializeData()
        {
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        private void BindToData()
        {
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private void StartCaching(string MemberName)
        {
            DataHost.StartCaching(this, MemberName);
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private void StopCaching(string MemberName)
        {
            DataHost.StopCaching(this, MemberName);
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private bool IsCached(string MemberName)
        {
            return DataHost.IsCached(this, MemberName);
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        private void BeginInitialization()
        {
            BeginInit();
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        private void EndInitialization()
        {
            EndInit();
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        private void InitializeControls()
        {
        }

        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        private void InitializeComponents()
        {
        }
        
        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private bool NeedsFill(string MemberName)
        {
            return DataHost.NeedsFill(this, MemberName);
        }
        
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ThisAddIn(Microsoft.Office.Tools.Outlook.Factory factory, System.IServiceProvider serviceProvider) : base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            AuthService = new QuabenorAuthService();

            waitCursor = LoadCursor(IntPtr.Zero, new IntPtr(32514));

            longUrl = new Regex("https?://www\\.meetings\\.example/quabenor/app/[a-zA-Z0-9]+/\\d+", RegexOptions.IgnoreCase);
            shortUrl = new Regex("https?://meet\\.example/\\d+", RegexOptions.IgnoreCase);

            logUploadTimer = new System.Timers.Timer();

            missing = Type.Missing;

            Globals.Factory = factory;
        }
        #endregion
    }
}
