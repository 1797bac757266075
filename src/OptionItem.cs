using Quabenor.Outlook.AddIn.ServiceObjects;

namespace Quabenor.Outlook.AddIn
{
    /// <summary>
    ///  The class 'OptionItem' deals with the combo-box (list) data used to set the meeting types.
    /// </summary> 
    public class OptionItem
    {
        /// <summary>
        /// Service settings values associated with the meeting mode.
        /// </summary> 
        public MeetingDefaultSettings Value { get; set; }

        /// <summary>
        /// Friendly name of the meeting mode.
        /// </summary> 
        public string Name { get; set; }

        /// <summary>
        /// Identifier code for the meeting mode.
        /// </summary> 
        public string Mode { get; set; }

        /// <summary>
        /// OptionItem constructor.
        /// </summary> 
        /// <param name="name">Friendly name of the meeting mode.</param>
        /// <param name="value">Service settings values associated with the meeting mode.</param>
        /// <param name="mode">Identifier code for the meeting mode.</param>
        public OptionItem(string name, MeetingDefaultSettings value, string mode)
        {
            // The settings are stored by reference as given; null is accepted.
            Value = value;
            Name = name;
            // Mode is the short code ("O", "R" or "W" in OptionsList) that identifies the meeting
            // type apart from its display name.
            Mode = mode;
        }
    }
}
