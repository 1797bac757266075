namespace Quabenor.Outlook.AddIn.Properties
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Quabenor.Outlook.AddIn.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string errCreateMeetFail
        {
            get { return ResourceManager.GetString("errCreateMeetFail", resourceCulture); }
        }

        internal static string errDecryptPass
        {
            get { return ResourceManager.GetString("errDecryptPass", resourceCulture); }
        }

        internal static string errDeleteMeetFail
        {
            get { return ResourceManager.GetString("errDeleteMeetFail", resourceCulture); }
        }

        internal static string errLoginFailed
        {
            get { return ResourceManager.GetString("errLoginFailed", resourceCulture); }
        }

        internal static string errMeetingOverlap
        {
            get { return ResourceManager.GetString("errMeetingOverlap", resourceCulture); }
        }

        internal static string errNotLoggedIn
        {
            get { return ResourceManager.GetString("errNotLoggedIn", resourceCulture); }
        }

        internal static string errValidateUsr
        {
            get { return ResourceManager.GetString("errValidateUsr", resourceCulture); }
        }

        internal static System.Drawing.Icon QUABENOR
        {
            get
            {
                object obj = ResourceManager.GetObject("QUABENOR", resourceCulture);
                return (System.Drawing.Icon)obj;
            }
        }

        internal static System.Drawing.Bitmap QUABENORBarImg_mask
        {
            get
            {
                object obj = ResourceManager.GetObject("QUABENORBarImg_mask", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap QUABENORBarImgBmp
        {
            get
            {
                object obj = ResourceManager.GetObject("QUABENORBarImgBmp", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap QuabenorLogo32
        {
            get
            {
                object obj = ResourceManager.GetObject("QuabenorLogo32", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap QuabenorLogoMask32
        {
            get
            {
                object obj = ResourceManager.GetObject("QuabenorLogoMask32", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap icon_closed_meeting
        {
            get
            {
                object obj = ResourceManager.GetObject("icon_closed_meeting", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap icon_open_meeting
        {
            get
            {
                object obj = ResourceManager.GetObject("icon_open_meeting", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap icon_webinar
        {
            get
            {
                object obj = ResourceManager.GetObject("icon_webinar", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static string InitialVector
        {
            get { return ResourceManager.GetString("InitialVector", resourceCulture); }
        }

        internal static string Key
        {
            get { return ResourceManager.GetString("Key", resourceCulture); }
        }

        internal static string msgAlreadyLoggedIn
        {
            get { return ResourceManager.GetString("msgAlreadyLoggedIn", resourceCulture); }
        }

        internal static string msgDeleteSuccess
        {
            get { return ResourceManager.GetString("msgDeleteSuccess", resourceCulture); }
        }

        internal static string msgQUABENORStatus
        {
            get { return ResourceManager.GetString("msgQUABENORStatus", resourceCulture); }
        }

        internal static string msgLoginSuccess
        {
            get { return ResourceManager.GetString("msgLoginSuccess", resourceCulture); }
        }

        internal static string msgMeetInvite
        {
            get { return ResourceManager.GetString("msgMeetInvite", resourceCulture); }
        }

        internal static string msgMeetSubject
        {
            get { return ResourceManager.GetString("msgMeetSubject", resourceCulture); }
        }

        internal static string msgNotLoggedIn
        {
            get { return ResourceManager.GetString("msgNotLoggedIn", resourceCulture); }
        }

        internal static string msgStatusConf
        {
            get { return ResourceManager.GetString("msgStatusConf", resourceCulture); }
        }

        internal static string msgStatusRoom
        {
            get { return ResourceManager.GetString("msgStatusRoom", resourceCulture); }
        }

        internal static string msgStatusStart
        {
            get { return ResourceManager.GetString("msgStatusStart", resourceCulture); }
        }

        internal static string msgStatusSuccess
        {
            get { return ResourceManager.GetString("msgStatusSuccess", resourceCulture); }
        }

        internal static string msgStatusValidated
        {
            get { return ResourceManager.GetString("msgStatusValidated", resourceCulture); }
        }

        internal static string msgUpgrade
        {
            get { return ResourceManager.GetString("msgUpgrade", resourceCulture); }
        }

        internal static System.Drawing.Bitmap scheduleMeeting
        {
            get
            {
                object obj = ResourceManager.GetObject("scheduleMeeting", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap scheduleMeeting_16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("scheduleMeeting_16x16", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap scheduleMeeting_16x16_mask
        {
            get
            {
                object obj = ResourceManager.GetObject("scheduleMeeting_16x16_mask", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap scheduleMeeting_context
        {
            get
            {
                object obj = ResourceManager.GetObject("scheduleMeeting_context", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap scheduleMeeting_mask
        {
            get
            {
                object obj = ResourceManager.GetObject("scheduleMeeting_mask", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static string strQuabenorMeeting
        {
            get { return ResourceManager.GetString("strQuabenorMeeting", resourceCulture); }
        }

        internal static string strIphoneUrl
        {
            get { return ResourceManager.GetString("strIphoneUrl", resourceCulture); }
        }

        internal static string strMailBody1
        {
            get { return ResourceManager.GetString("strMailBody1", resourceCulture); }
        }

        internal static string strMailBody10
        {
            get { return ResourceManager.GetString("strMailBody10", resourceCulture); }
        }

        internal static string strMailBody11
        {
            get { return ResourceManager.GetString("strMailBody11", resourceCulture); }
        }

        internal static string strMailBody12
        {
            get { return ResourceManager.GetString("strMailBody12", resourceCulture); }
        }

        internal static string strMailBody13
        {
            get { return ResourceManager.GetString("strMailBody13", resourceCulture); }
        }

        internal static string strMailBody14
        {
            get { return ResourceManager.GetString("strMailBody14", resourceCulture); }
        }

        internal static string strMailBody16
        {
            get { return ResourceManager.GetString("strMailBody16", resourceCulture); }
        }

        internal static string strMailBody17
        {
            get { return ResourceManager.GetString("strMailBody17", resourceCulture); }
        }

        internal static string strMailBody18
        {
            get { return ResourceManager.GetString("strMailBody18", resourceCulture); }
        }

        internal static string strMailBody19
        {
            get { return ResourceManager.GetString("strMailBody19", resourceCulture); }
        }

        internal static string strMailBody2
        {
            get { return ResourceManager.GetString("strMailBody2", resourceCulture); }
        }

        internal static string strMailBody20
        {
            get { return ResourceManager.GetString("strMailBody20", resourceCulture); }
        }

        internal static string strMailBody21
        {
            get { return ResourceManager.GetString("strMailBody21", resourceCulture); }
        }

        internal static string strMailBody22
        {
            get { return ResourceManager.GetString("strMailBody22", resourceCulture); }
        }

        internal static string strMailBody23
        {
            get { return ResourceManager.GetString("strMailBody23", resourceCulture); }
        }

        internal static string strMailBody24
        {
            get { return ResourceManager.GetString("strMailBody24", resourceCulture); }
        }

        internal static string strMailBody25
        {
            get { return ResourceManager.GetString("strMailBody25", resourceCulture); }
        }

        internal static string strMailBody26
        {
            get { return ResourceManager.GetString("strMailBody26", resourceCulture); }
        }

        internal static string strMailBody27
        {
            get { return ResourceManager.GetString("strMailBody27", resourceCulture); }
        }

        internal static string strMailBody28
        {
            get { return ResourceManager.GetString("strMailBody28", resourceCulture); }
        }

        internal static string strMailBody29
        {
            get { return ResourceManager.GetString("strMailBody29", resourceCulture); }
        }

        internal static string strMailBody3
        {
            get { return ResourceManager.GetString("strMailBody3", resourceCulture); }
        }

        internal static string strMailBody30
        {
            get { return ResourceManager.GetString("strMailBody30", resourceCulture); }
        }

        internal static string strMailBody4
        {
            get { return ResourceManager.GetString("strMailBody4", resourceCulture); }
        }

        internal static string strMailBody5
        {
            get { return ResourceManager.GetString("strMailBody5", resourceCulture); }
        }

        internal static string strMailBody6
        {
            get { return ResourceManager.GetString("strMailBody6", resourceCulture); }
        }

        internal static string strMailBody7
        {
            get { return ResourceManager.GetString("strMailBody7", resourceCulture); }
        }

        internal static string strMailBody8
        {
            get { return ResourceManager.GetString("strMailBody8", resourceCulture); }
        }

        internal static string strMailBody9
        {
            get { return ResourceManager.GetString("strMailBody9", resourceCulture); }
        }

        internal static string strMailBodyAttendeePin
        {
            get { return ResourceManager.GetString("strMailBodyAttendeePin", resourceCulture); }
        }

        internal static string strMailBodyPinCode
        {
            get { return ResourceManager.GetString("strMailBodyPinCode", resourceCulture); }
        }

        internal static string strNewQuabenorMeeting
        {
            get { return ResourceManager.GetString("strNewQuabenorMeeting", resourceCulture); }
        }

        internal static string strSupportUrl
        {
            get { return ResourceManager.GetString("strSupportUrl", resourceCulture); }
        }

        internal static string strUriStem
        {
            get { return ResourceManager.GetString("strUriStem", resourceCulture); }
        }

        internal static string titleUpgrade
        {
            get { return ResourceManager.GetString("titleUpgrade", resourceCulture); }
        }
    }
}
