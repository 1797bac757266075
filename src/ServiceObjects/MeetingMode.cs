/*
 * Maps one-letter meeting mode ids to shared MeetingMode instances, each pairing a display name
 * with its id.
 */
namespace Quabenor.Outlook.AddIn.ServiceObjects
{
    public class MeetingMode
    {
        public static MeetingMode Private = new MeetingMode("Private Meeting", "R");
        public static MeetingMode Open = new MeetingMode("Open Meeting", "O");
        public static MeetingMode Webinar = new MeetingMode("Large Meeting", "W");
        public static MeetingMode Event = new MeetingMode("Event", "E");
        public const string OpenMode = "O";
        public const string PrivateMode = "R";
        public const string PrivateModeP = "P";
        public const string PrivateModeC = "C";
        public const string WebinarMode = "W";
        public const string EventMode = "E";

        public string Name;
        public string Id;

        /// <summary>
        /// Case-insensitive. R, P and C all give Private, and both W and E give Webinar rather than
        /// Event, so Event is never returned. Null stays null through ?. and falls to default, as
        /// does any other id, and both return null.
        /// </summary>
        public static MeetingMode FromId(string mode)
        {
            mode = mode?.ToLowerInvariant();
            switch (mode)
            {
                case "o":
                    return MeetingMode.Open;
                case "r":
                case "p":
                case "c":
                    return MeetingMode.Private;
                case "w":
                case "e":
                    return MeetingMode.Webinar;
                default: 
                    return null;
            }
        }
        public MeetingMode(string name, string id)
        {
            this.Name = name;
            this.Id = id;
        }

    }

}
