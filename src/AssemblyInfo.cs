namespace Quabenor.Outlook.AddIn {
    using System.Reflection;
    public static class AssemblyInfo {
        public static string CopyrightHolder {
            get {
                object[] atts = Assembly.GetCallingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute),
                                                                                  false);
                if (atts.Length > 0) {
                    return ((AssemblyCopyrightAttribute)atts[0]).Copyright;
                }
                return string.Empty;
            }
        }

        public static string Description {
            get {
                object[] atts = Assembly.GetCallingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute),
                                                                                      false);
                if (atts.Length > 0) {
                    return ((AssemblyDescriptionAttribute)atts[0]).Description;
                }
                return string.Empty;
            }
        }

        public static System.Version Version {
            get {
                return Assembly.GetCallingAssembly().GetName().Version;
            }
        }
    }
}
