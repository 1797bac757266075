namespace Quabenor.Outlook.AddIn.Properties
{
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.8.0.0")]
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)System.Configuration.SettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [System.Configuration.ApplicationScopedSetting]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Configuration.DefaultSettingValue("15")]
        public int apptReminderMin
        {
            get { return (int)this["apptReminderMin"]; }
        }

        [System.Configuration.UserScopedSetting]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Configuration.DefaultSettingValue("False")]
        public bool isValidated
        {
            get { return (bool)this["isValidated"]; }
            set { this["isValidated"] = value; }
        }

        [System.Configuration.UserScopedSetting]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Configuration.DefaultSettingValue("https://meetings.example")]
        public string quabenorUrl
        {
            get { return (string)this["quabenorUrl"]; }
            set { this["quabenorUrl"] = value; }
        }

        [System.Configuration.UserScopedSetting]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Configuration.DefaultSettingValue("-1")]
        public int tollfree
        {
            get { return (int)this["tollfree"]; }
            set { this["tollfree"] = value; }
        }

        [System.Configuration.UserScopedSetting]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Configuration.DefaultSettingValue("1")]
        public int doVersionCheck
        {
            get { return (int)this["doVersionCheck"]; }
            set { this["doVersionCheck"] = value; }
        }

        [System.Configuration.UserScopedSetting]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Configuration.DefaultSettingValue("2010-10-23")]
        public System.DateTime dateVersionCheck
        {
            get { return (System.DateTime)this["dateVersionCheck"]; }
            set { this["dateVersionCheck"] = value; }
        }

        [System.Configuration.UserScopedSetting]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Configuration.DefaultSettingValue("0")]
        public int countVersionCheck
        {
            get { return (int)this["countVersionCheck"]; }
            set { this["countVersionCheck"] = value; }
        }

        [System.Configuration.UserScopedSetting]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Configuration.DefaultSettingValue("1")]
        public int majorVersion
        {
            get { return (int)this["majorVersion"]; }
            set { this["majorVersion"] = value; }
        }

        [System.Configuration.UserScopedSetting]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Configuration.DefaultSettingValue("7")]
        public int minorVersion
        {
            get { return (int)this["minorVersion"]; }
            set { this["minorVersion"] = value; }
        }

        [System.Configuration.UserScopedSetting]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Configuration.DefaultSettingValue("logger.xml")]
        public string logConfigFile
        {
            get { return (string)this["logConfigFile"]; }
            set { this["logConfigFile"] = value; }
        }

        [System.Configuration.UserScopedSetting]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Configuration.DefaultSettingValue("0")]
        public int DefaultPreset
        {
            get { return (int)this["DefaultPreset"]; }
            set { this["DefaultPreset"] = value; }
        }

        [System.Configuration.UserScopedSetting]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Configuration.DefaultSettingValue("Production")]
        public string Environment
        {
            get { return (string)this["Environment"]; }
            set { this["Environment"] = value; }
        }

        [System.Configuration.UserScopedSetting]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Configuration.DefaultSettingValue("")]
        public string DeviceGuid
        {
            get { return (string)this["DeviceGuid"]; }
            set { this["DeviceGuid"] = value; }
        }
    }
}
