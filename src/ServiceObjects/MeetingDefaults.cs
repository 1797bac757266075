using Newtonsoft.Json;
using System;

namespace Quabenor.Outlook.AddIn.ServiceObjects
{
    /// <summary>
    /// Default options for each meeting type, plus the selected Mode.
    /// </summary>
    public class MeetingDefaults
    {
        public MeetingDefaultSettings Closed;
        public MeetingDefaultSettings Open;
        public MeetingDefaultSettings Webinar;
        private string mode;
        /// <summary>
        /// Create a default config for a specific meeting
        /// </summary>
        /// <param name="meeting">The meeting to base the config on</param>
        public MeetingDefaults(QuabenorMeeting meeting) : this()
        {
            // Runs after this() fills all three types with their defaults; only the slot that
            // matches the mode is then replaced.
            Mode = meeting.Mode;
            var settings = new MeetingDefaultSettings
            {
                AudioChimes = meeting.audiochimes,
                AutoAccept = meeting.autoaccept,
                AutoRecord = meeting.recording,
                MuteOnEntry = meeting.muteOnEntry,
                Tollfree = meeting.tollfree
            };
            switch (meeting.Mode)
            {
                // Modes map to slots as in the string indexer. Other modes keep the built-in
                // defaults, and then reading Default throws.
                case "O":
                    Open = settings;
                    break;
                case "R":
                case "P":
                case "C":
                    Closed = settings;
                    break;
                case "E":
                case "W":
                    Webinar = settings;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Create a complete config with default values
        /// </summary>
        public MeetingDefaults()
        {
            // Built-in defaults: Open and Webinar auto-accept, only Webinar mutes on entry, and
            // all three show toll-free.
            Mode = "O";
            Open = new MeetingDefaultSettings
            {
                AutoAccept = true,
                AutoRecord = false,
                AudioChimes = false,
                MuteOnEntry = false,
                Tollfree = true,
            };
            Closed = new MeetingDefaultSettings
            {
                AutoAccept = false,
                AutoRecord = false,
                AudioChimes = false,
                MuteOnEntry = false,
                Tollfree = true,
            };
            Webinar = new MeetingDefaultSettings
            {
                AutoAccept = true,
                AutoRecord = false,
                AudioChimes = false,
                MuteOnEntry = true,
                Tollfree = true,
            };
        }
        /// <summary>
        /// Get or set the defaults by index
        /// 0 => Open
        /// 1 => Closed
        /// 2 => Webinar
        /// </summary>
        /// <param name="idx">The index to get or set</param>
        /// <returns>the default settings for index</returns>
        [JsonIgnore]
        public MeetingDefaultSettings this[int idx]
        {
            get
            {
                // Any index outside 0–2 throws IndexOutOfRangeException.
                switch (idx)
                {
                    default:
                        throw new IndexOutOfRangeException();
                    case 0:
                        return Open;
                    case 1:
                        return Closed;
                    case 2:
                        return Webinar;
                }
            }
            set
            {
                switch (idx)
                {
                    default:
                        throw new IndexOutOfRangeException();
                    case 0:
                        Open = value;
                        break;
                    case 1:
                        Closed = value;
                        break;
                    case 2:
                        Webinar = value;
                        break;

                }
            }
        }
        /// <summary>
        /// Get the defaults by mode
        /// </summary>
        /// <param name="idx">The mode to get O,R,P,C,E,W</param>
        /// <returns>the default settings for mode</returns>
        [JsonIgnore]
        public MeetingDefaultSettings this[string idx]
        {
            get
            {
                // Several modes share one slot: "R", "P" and "C" give Closed; "E" and "W" give
                // Webinar. Any other value, including null, throws.
                switch (idx)
                {
                    default:
                        throw new IndexOutOfRangeException();
                    case "O":
                        return Open;
                    case "R":
                    case "P":
                    case "C":
                        return Closed;
                    case "E":
                    case "W":
                        return Webinar;
                }
            }
        }
        /// <summary>
        /// Get the defaults for the current mode
        /// </summary>
        [JsonIgnore]
        public MeetingDefaultSettings Default { get { return this[Mode]; } }
        /// <summary>
        /// Get the MeetingMode object for the currently selected default
        /// </summary>
        [JsonIgnore]
        public MeetingMode MeetingMode { get { return MeetingMode.FromId(Mode); } }
        /// <summary>
        /// Default and MeetingMode both derive from this value, so an unknown mode makes Default
        /// throw.
        /// </summary>
        public string Mode
        {
            get { return mode; }
            set
            {
                if (value != mode)
                {
                    mode = value;
                }
            }
        }
    }
}
