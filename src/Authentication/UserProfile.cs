/*
 * Groups a user's three authentication sessions with an environment name and a version string,
 * which starts as "1.0".
 */
namespace Quabenor.Outlook.AddIn.Authentication
{
    public class UserProfile
    {
        public string Environment { get; set; }
        public string Version { get; set; }
        public WardenAuth WardenAuth { get; set; }
        public CitadelSession CitadelAuth { get; set; }
        public MeetingsSession MeetingsAuth { get; set; }

        public UserProfile()
        {
            Version = "1.0";
        }
    }
}
