/*
 * Supplies Outlook's custom ribbon XML and answers the ribbon's callbacks for the appointment
 * window and the main explorer. GetCustomUI picks an embedded XML resource by ribbon id.
 * Ribbon_Load stores the IRibbonUI so RefreshControl and RefreshRibbon can later make Office
 * re-query callbacks. GetAction inspects the open appointment and decides whether the meeting
 * button creates, starts or joins a meeting. The label, tip, visibility and click callbacks all
 * share that decision. Button handlers hand the work to the ThisAddIn instance and log any
 * exception instead of letting it escape to Outlook.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using stdole;
using Exception = System.Exception;

namespace Quabenor.Outlook.AddIn {
    [ComVisible(true)]
    public partial class Ribbon : IRibbonExtensibility {
        /// <summary>
        /// Stays null until Ribbon_Load runs, so both refresh helpers check for null first.
        /// </summary>
        private IRibbonUI ribbon;
        private readonly ThisAddIn main;

        public Ribbon(ThisAddIn thisAddIn) {
            main = thisAddIn;
        }

        /// <summary>
        /// The behavior of the single meeting button for the open item; None makes
        /// OnQuabenorGroupVisible hide the group.
        /// </summary>
        private enum BtnAction {
            None,
            Create,
            Start,
            Join,
        }

        /// <summary>
        /// A null inspector leaves appt and status null, so no branch matches and the result is
        /// None. An item that is not an appointment fails the cast, is logged and also yields None.
        /// For a plain appointment or a meeting the user organizes, the result is Start when the
        /// MeetingId user property exists and Create otherwise. Statuses not tested here also give
        /// None. For example, a received invitation whose body has no meeting URL gives None, which
        /// hides the group.
        /// </summary>
        private BtnAction GetAction(Inspector inspector) {
            BtnAction action = BtnAction.None;
            try {
                AppointmentItem appt = (AppointmentItem)inspector?.CurrentItem;
                OlMeetingStatus? status = appt?.MeetingStatus;
                if (status == OlMeetingStatus.olNonMeeting) {
                    action = (ThisAddIn.GetUserProperty(appt, ThisAddIn.MeetingId) != null) ? BtnAction.Start : BtnAction.Create;
                }
                else if (status == OlMeetingStatus.olMeeting) {
                    action = (ThisAddIn.GetUserProperty(appt, ThisAddIn.MeetingId) != null) ? BtnAction.Start : BtnAction.Create;
                }
                else if (status == OlMeetingStatus.olMeetingReceived) {
                    // A received invitation has no MeetingId property of its own, so the meeting
                    // is recognized from a URL found in the body text.
                    string meetingUrl = main.GetQuabenorMeetingUrl(appt?.Body);
                    action = (!string.IsNullOrWhiteSpace(meetingUrl)) ? BtnAction.Join : BtnAction.None;
                }
                else action = BtnAction.None;
            }
            catch (Exception e) {
                // Logs the whole exception rather than only its message, then falls through and
                // returns None.
                ThisAddIn.Log.Error($"get ribbon action exception: {e}");
            }
            return action;
        }

        #region IRibbonExtensibility members

        /// <summary>
        /// Office calls this with a ribbon id. Only the appointment and explorer ribbons get XML,
        /// and every other id gets an empty string. If the resource is missing, GetResourceText
        /// returns null.
        /// </summary>
        public string GetCustomUI(string ribbonId) {
            return ribbonId == "Microsoft.Outlook.Appointment" ? GetResourceText("Quabenor.Outlook.AddIn.RibbonAppointment.xml") :
                   ribbonId == "Microsoft.Outlook.Explorer" ? GetResourceText("Quabenor.Outlook.AddIn.RibbonExplorer.xml") :
                   string.Empty;
        }

        #endregion

        #region Ribbon Callbacks

        public IPictureDisp GetImage(string imageName) {
            // Only "scheduleMeeting_small" gets the context-menu bitmap, and every other image
            // name falls back to the add-in icon.
            return imageName == "scheduleMeeting_small" ? ConvertImage.Convert(Properties.Resources.scheduleMeeting_context) :
                                                          PictureConverter.IconToPictureDisp(Properties.Resources.QUABENOR);
        }

        public void OnAbout(IRibbonControl control) {
            try {
                ThisAddIn.About();
            }
            catch (Exception e) {
                ThisAddIn.Log.Error($"on menu item 'About' exception: {e.Message}");
            }
        }

        /// <summary>
        /// Ribbon callbacks must return void, so this is async void. The try/catch is needed
        /// because an exception escaping an async void method is raised on the synchronization
        /// context and is not returned to Office.
        /// </summary>
        public async void OnQuabenorContextMenuNewMeeting(IRibbonControl control) {
            try {
                await main.OnContextMenuNewMeeting();
            }
            catch (Exception e) {
                ThisAddIn.Log.Error($"on calendar context menu 'New Quabenor Meeting...' exception: {e.Message}");
            }
        }

        public async void OnQuabenorMeeting(IRibbonControl control) {
            try {
                // For controls on the appointment ribbon, the context is the Inspector window that
                // hosts the item.
                Inspector appointmentWindow = (Inspector)control.Context;
                AppointmentItem appt = (AppointmentItem)appointmentWindow.CurrentItem;

                // Uses the same GetAction decision that produced the visible label, so the click
                // does what the button text says.
                BtnAction action = GetAction(appointmentWindow);
                if (action == BtnAction.Create) await main.CreateMeeting(appt);
                else if (action == BtnAction.Start) main.StartMeeting(appt);
                else if (action == BtnAction.Join) main.JoinMeeting(appt);
                else ThisAddIn.Log.Error($"on Quabenor button error: invalid action");
            }
            catch (Exception e) {
                ThisAddIn.Log.Error($"on Quabenor button exception: {e.Message}");
            }
        }

        /// <summary>
        /// Office calls this again whenever the control or ribbon is invalidated, so the text
        /// follows changes such as a MeetingId being added after Create.
        /// </summary>
        public string OnQuabenorMeetingLabel(IRibbonControl control) {
            switch (GetAction((Inspector)control.Context)) {
                case BtnAction.Create: return "Create Quabenor Meeting";
                case BtnAction.Start: return "Start Quabenor Meeting";
                case BtnAction.Join: return "Join Quabenor Meeting";
                // None only occurs while the group is hidden by OnQuabenorGroupVisible, so this
                // default is not normally seen.
                default: return "Create Quabenor Meeting";
            }
        }

        public string OnQuabenorMeetingScreenTip(IRibbonControl control) {
            switch (GetAction((Inspector)control.Context)) {
                case BtnAction.Create: return "Schedule a Quabenor Meeting";
                case BtnAction.Start: return "Start Quabenor Meeting";
                case BtnAction.Join: return "Join Quabenor Meeting";
                default: return "Quabenor Meeting Action";
            }
        }

        /// <summary>
        /// Returns false when GetAction finds no applicable action.
        /// </summary>
        public bool OnQuabenorGroupVisible(IRibbonControl control) {
            return GetAction((Inspector)control.Context) != BtnAction.None;
        }

        public string OnQuabenorMeetingSupertip(IRibbonControl control) {
            switch (GetAction((Inspector)control.Context)) {
                case BtnAction.Create: return "Turns meeting or appointment into a Quabenor meeting.";
                case BtnAction.Start: return "Starts this scheduled Quabenor Meeting.";
                case BtnAction.Join: return "Joins a scheduled Quabenor Meeting via meeting number.";
                default: return "Turns meeting or appointment into a Quabenor meeting.";
            }
        }

        public async void OnMeetNow(IRibbonControl control) {
            try {
                await main.MeetNow();
            }
            catch (Exception e) {
                ThisAddIn.Log.Error($"on split button 'Quabenor' exception: {e.Message}");
            }
        }

        public async void OnMeetingOptions(IRibbonControl control) {
            try {
                Inspector appointmentWindow = (Inspector)control.Context;
                AppointmentItem appointment = (AppointmentItem)appointmentWindow.CurrentItem;
                await main.SetMeetingOptions(appointment);
            }
            catch (Exception e) {
                ThisAddIn.Log.Error($"on Options button exception: {e.Message}");
            }
        }

        public bool OnMeetingOptionsVisible(IRibbonControl control) {
            // Options only appear for a signed-in user on an item that already carries a
            // MeetingId.
            return IsSignedIn(control) && GetAction((Inspector)control.Context) == BtnAction.Start;
        }

        public async void OnScheduleMeeting(IRibbonControl control) {
            try {
                await main.ScheduleMeeting();
            }
            catch (Exception e) {
                ThisAddIn.Log.Error($"on menu item 'Schedule Meeting' exception: {e.Message}");
            }
        }

        public async void OnCheckUpdates(IRibbonControl control) {
            try {
                await main.CheckForUpdates(true);
            }
            catch (Exception e) {
                ThisAddIn.Log.Error($"on menu item 'Check For Updates' exception: {e.Message}");
            }
        }

        public void OnSignOut(IRibbonControl control) {
            try {
                main.SignOut();
            }
            catch (Exception e) {
                ThisAddIn.Log.Error($"on menu item 'Sign In' exception: {e.Message}");
            }
        }

        public void OnWardenSignIn(IRibbonControl control) {
            try {
                main.WardenSignIn();
            }
            catch (Exception e) {
                ThisAddIn.Log.Error($"on menu item 'Warden Sign In' exception: {e.Message}");
            }
        }

        /// <summary>
        /// Invalidating one control makes Office re-request its label, tips and visibility. Before
        /// Ribbon_Load has run, this does nothing.
        /// </summary>
        public void RefreshControl(string controlId) {
            ribbon?.InvalidateControl(controlId);
        }

        public void Ribbon_Load(IRibbonUI ribbon) {
            this.ribbon = ribbon;
        }

        public void OnEndQuabenorSession(IRibbonControl ribbon) {
            main.EndSession();
        }

        /// <summary>
        /// Being signed in needs both a non-blank session id and loaded user settings. IsSignedOut
        /// is the exact negation of this check.
        /// </summary>
        public bool IsSignedIn(IRibbonControl control) {
            return !string.IsNullOrWhiteSpace(ThisAddIn.Ucapi?.SessionId) && ThisAddIn.UserSettings != null;
        }

        /// <summary>
        /// Update checks are enabled under the same condition as being signed in.
        /// </summary>
        public bool CanCheckUpdates(IRibbonControl control) {
            return IsSignedIn(control);
        }

        public bool IsSignedOut(IRibbonControl control) {
            return string.IsNullOrWhiteSpace(ThisAddIn.Ucapi?.SessionId) || ThisAddIn.UserSettings == null;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Invalidates every control, so each getLabel and getVisible style callback runs again.
        /// </summary>
        public void RefreshRibbon() {
            if (ribbon != null) ribbon.Invalidate();
        }

        /// <summary>
        /// Walks the manifest resource names and compares them ignoring case, so
        /// "quabenor.outlook.addin.ribbonexplorer.xml" would also match. The first match is read to
        /// the end as text. Null is returned when no name matches.
        /// </summary>
        private static string GetResourceText(string resourceName) {
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            foreach (string name in resourceNames) {
                if (string.Compare(resourceName, name, StringComparison.OrdinalIgnoreCase) == 0) {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(name))) {
                        return resourceReader.ReadToEnd();
                    }
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// https://msdn.microsoft.com/en-us/library/aa302298(v=office.11).aspx
        /// </summary>
        private class PictureConverter : AxHost {
            /// <summary>
            /// Deriving from AxHost gives access to its protected static picture conversion
            /// helpers. The private constructor keeps the class from being instantiated.
            /// </summary>
            private PictureConverter() : base(String.Empty) { }
            public static IPictureDisp IconToPictureDisp(Icon icon) {
                // The icon is turned into a Bitmap first, because the conversion helper takes an
                // Image.
                return ImageToPictureDisp(icon.ToBitmap());
            }

            private static IPictureDisp ImageToPictureDisp(Image image) {
                return (IPictureDisp)GetIPictureDispFromPicture(image);
            }

            public static Image PictureDispToImage(IPictureDisp picture) {
                return GetPictureFromIPicture(picture);
            }
        }
    }
}
