using Quabenor.Outlook.AddIn.ServiceObjects;
using System.Collections.Generic;

namespace Quabenor.Outlook.AddIn
{
    /// <summary>
    ///  This type provides the entries for the meeting option drop-down boxes.
    /// </summary> 
    public class OptionsList : List<OptionItem>
    {
        /// <summary>
        ///  Optionlist constructor
        /// </summary> 
        /// <param name="presets">Available meeting types for the user's account.</param>
        public OptionsList(MeetingDefaults presets) : base(3)
        {
            // The order fixes the drop-down order and the index of each type; presets must not be
            // null.
            Add(new OptionItem("Open Meeting", presets.Open, "O"));
            // The private meeting type draws on the Closed preset and uses the code "R".
            Add(new OptionItem("Private Meeting", presets.Closed, "R"));
            Add(new OptionItem("Large Meeting", presets.Webinar, "W"));
        }
    }
}
