/*
 * Holds five per-mode meeting flags. It offers a field-by-field copy, an equality check across all
 * five and a readable text listing.
 */
using System.Text;

namespace Quabenor.Outlook.AddIn.ServiceObjects
{
    public class MeetingDefaultSettings
    {
        public bool Tollfree;
        public bool MuteOnEntry;
        public bool AutoAccept;
        public bool AudioChimes;
        public bool AutoRecord;
        /// <summary>
        /// Returns a new instance, so changing the copy leaves this one untouched.
        /// </summary>
        public MeetingDefaultSettings Clone()
        {
            return new MeetingDefaultSettings
            {
                AudioChimes = AudioChimes,
                AutoAccept = AutoAccept,
                AutoRecord = AutoRecord,
                MuteOnEntry = MuteOnEntry,
                Tollfree = Tollfree
            };
        }

        /// <summary>
        /// Compares all five flags. A null argument throws NullReferenceException.
        /// </summary>
        public bool Matches(MeetingDefaultSettings defaults)
        {
            return this.Tollfree == defaults.Tollfree &&
                this.MuteOnEntry == defaults.MuteOnEntry &&
                this.AudioChimes == defaults.AudioChimes &&
                this.AutoAccept == defaults.AutoAccept &&
                this.AutoRecord == defaults.AutoRecord;
        }

        /// <summary>
        /// Lists four flags, each on its own tab-indented line. MuteOnEntry is not printed.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"\tDisplay Toll Free: {Tollfree}");
            sb.AppendLine($"\tAuto Accept: {AutoAccept}");
            sb.AppendLine($"\tAudio Chimes: {AudioChimes}");
            sb.AppendLine($"\tAuto Recording: {AutoRecord}");
            return sb.ToString();
        }
    }
}
