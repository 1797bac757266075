/*
 * Lets the user pick one of three meeting presets (Open, Private, Large) from a drop-down, toggle
 * four options on it, then confirm with OK or leave with Escape. The constructor builds its own
 * MeetingDefaults from the caller's and picks the starting index from the mode id. Selecting that
 * index in cbPreset runs CbPresetSelectedIndexChanged, which shows the matching description and
 * image, loads the checkboxes from Selected and sets which controls are enabled. Each checkbox
 * change writes straight back into Selected.Value, and callers read the result through Selected.
 */
using Quabenor.Outlook.AddIn.ServiceObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quabenor.Outlook.AddIn.Forms
{
    public class MeetingProperties : Form
    {
        /// <summary>
        /// Built from this form's presets; its order has to match OpenIndex, PrivateIndex and
        /// LargeIndex, because the same index reads Options, images and cbPreset items.
        /// </summary>
        public readonly OptionsList Options;
        public const int OpenIndex = 0;
        public const int PrivateIndex = 1;
        public const int LargeIndex = 2;
        private readonly MeetingDefaults presets;
        private int selectedIndex;
        /// <summary>
        /// Cleared by DisableTollNumbers and ANDed with the toll-free capability on every preset
        /// change, so the toll-free box stays disabled after switching presets.
        /// </summary>
        private bool tollNumbers = true;
        private int defaultIndex;
        private List<Bitmap> images = new List<Bitmap>(3);
        private IContainer components = null;
        private ComboBox cbPreset;
        private Label lbMeeting;
        private Label lbOptions;
        private Label lbDescription;
        private CheckBox chTollFreeNumber;
        private CheckBox chAutoAccept;
        private CheckBox chAudioChimes;
        private CheckBox chAutoRecording;
        private Button btnOk;
        private PictureBox pbPreset;

        public MeetingProperties()
          : this(new MeetingDefaults())
        {
        }

        public MeetingProperties(MeetingDefaults defaultPresets)
        {
            this.presets = new MeetingDefaults()
            {
                Mode = defaultPresets.Mode,
                Open = defaultPresets.Open.Clone(),
                Closed = defaultPresets.Closed.Clone(),
                Webinar = defaultPresets.Webinar.Clone()
            };
            // Runs before the controls exist. The private variants "P" and "C" come here as "R";
            // ids it doesn't match leave index 0 (Open).
            this.SelectMode(this.presets.MeetingMode.Id);
            // Added in combo order, so images[selectedIndex] gives the icon for the chosen preset;
            // these bitmaps are disposed by this form.
            this.images.Add(new Bitmap(Properties.Resources.icon_open_meeting));
            this.images.Add(new Bitmap(Properties.Resources.icon_closed_meeting));
            this.images.Add(new Bitmap(Properties.Resources.icon_webinar));
            this.defaultIndex = this.selectedIndex;
            this.Options = new OptionsList(this.presets);
            this.InitializeComponent();
            this.KeyPreview = true;
            this.KeyDown += new KeyEventHandler(this.FormEscapeKeyDown);
            this.cbPreset.Items.AddRange(this.Options.ToArray());
            // These enable states are provisional: setting SelectedIndex below raises
            // CbPresetSelectedIndexChanged, which recomputes all of them.
            this.chTollFreeNumber.Enabled = ThisAddIn.UserSettings.Capabilities.Tollfree;
            this.chAutoRecording.Enabled = ThisAddIn.UserSettings.Capabilities.Recording;
            this.chAutoAccept.Enabled = true;
            this.chAudioChimes.Enabled = true;
            // After AddRange the index is -1, so moving it to 0, 1 or 2 always fires the change
            // handler once here; the items must be added first or the index is out of range.
            this.cbPreset.SelectedIndex = this.selectedIndex;
        }

        public OptionItem Selected => this.Options[this.selectedIndex];

        /// <summary>
        /// Case-sensitive, and it only changes selectedIndex: lowercase or unknown ids keep the
        /// current index, and after construction the combo box, image and checkboxes aren't
        /// refreshed.
        /// </summary>
        public void SelectMode(string mode)
        {
            switch (mode)
            {
                case "O":
                    this.selectedIndex = OpenIndex;
                    break;
                case "R":
                    this.selectedIndex = PrivateIndex;
                    break;
                case "E":
                case "W":
                    this.selectedIndex = LargeIndex;
                    break;
            }
        }

        /// <summary>
        /// Touches chTollFreeNumber, so it only works after construction.
        /// </summary>
        public void DisableTollNumbers()
        {
            this.tollNumbers = false;
            this.chTollFreeNumber.Enabled = false;
        }

        /// <summary>
        /// KeyPreview, set in the constructor, lets the form see Escape even when a child control
        /// has focus; this form sets no CancelButton.
        /// </summary>
        private void FormEscapeKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Escape)
                return;
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void BtnOkClick(object sender, EventArgs e)
        {
            // The name is used only in the log line, and any index other than 1 or 2 is logged as
            // Open.
            string meetingName = "Open Meeting";
            switch (this.selectedIndex)
            {
                case PrivateIndex:
                    meetingName = "Closed Meeting";
                    break;
                case LargeIndex:
                    meetingName = "Large Meeting";
                    break;
            }
            ThisAddIn.Log.Info(string.Format("Selected {0}. Preferences:{1}{2}", meetingName, Environment.NewLine, this.Selected?.Value));
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void CbPresetSelectedIndexChanged(object sender, EventArgs e)
        {
            // selectedIndex has to be updated first, because Selected, the image lookup and the
            // description switch all read it.
            this.selectedIndex = this.cbPreset.SelectedIndex;
            this.presets.Mode = this.Selected.Mode;
            this.pbPreset.Image = this.images[this.selectedIndex];
            switch (this.selectedIndex)
            {
                case OpenIndex:
                    this.lbDescription.Text = "Anyone in my company can start my meetings or join as a Presenter.";
                    break;
                case PrivateIndex:
                    this.lbDescription.Text = "Private meetings may only be started by the host/delegate.\nEveryone else will be joined as an attendee.";
                    break;
                case LargeIndex:
                    this.lbDescription.Text = "In Large Meeting mode attendees cannot see each other and can only chat with the Host.";
                    break;
            }
            // Setting Checked raises each CheckedChanged handler, which writes the same value back
            // into Selected.Value, so loading the boxes leaves the preset as it was.
            this.BindChecks();
            // Without the Webinar capability, the Large preset disables every option and OK, so
            // Escape or closing the window are the only ways out.
            if (!ThisAddIn.UserSettings.Capabilities.Webinar && this.selectedIndex == LargeIndex)
            {
                this.chTollFreeNumber.Enabled = false;
                this.chAutoAccept.Enabled = false;
                this.chAudioChimes.Enabled = false;
                this.chAutoRecording.Enabled = false;
                this.btnOk.Enabled = false;
            }
            else
            {
                this.chTollFreeNumber.Enabled = ThisAddIn.UserSettings.Capabilities.Tollfree && this.tollNumbers;
                // Auto accept and chimes can only be edited for Open and Private. For example,
                // with the Tollfree capability true but DisableTollNumbers called, the toll-free
                // box gets true && false and stays disabled.
                this.chAutoAccept.Enabled = this.chAudioChimes.Enabled = this.selectedIndex != LargeIndex;
                this.chAutoRecording.Enabled = ThisAddIn.UserSettings.Capabilities.Recording;
                this.btnOk.Enabled = true;
            }
        }

        /// <summary>
        /// The box is labelled as muting, so it is the inverse of AudioChimes: checked stores false
        /// and unchecked stores true, matching the inversion in BindChecks.
        /// </summary>
        private void ChAudioChimesCheckedChanged(object sender, EventArgs e) => this.Selected.Value.AudioChimes = !((CheckBox)sender).Checked;

        private void ChAutoAcceptCheckedChanged(object sender, EventArgs e) => this.Selected.Value.AutoAccept = ((CheckBox)sender).Checked;

        private void ChAutoRecordingCheckedChanged(object sender, EventArgs e) => this.Selected.Value.AutoRecord = ((CheckBox)sender).Checked;

        private void ChTollFreeNumberCheckedChanged(object sender, EventArgs e) => this.Selected.Value.Tollfree = ((CheckBox)sender).Checked;

        private void BindChecks()
        {
            this.chTollFreeNumber.Checked = this.Selected.Value.Tollfree;
            this.chAutoAccept.Checked = this.Selected.Value.AutoAccept;
            this.chAudioChimes.Checked = !this.Selected.Value.AudioChimes;
            this.chAutoRecording.Checked = this.Selected.Value.AutoRecord;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            // The bitmaps aren't in components, so they are disposed here; pbPreset.Image points
            // at one of them.
            if (disposing)
                this.images.ForEach(image => image.Dispose());
            base.Dispose(disposing);
        }

        /// <summary>
        /// DisplayMember Name makes the drop-down show each option's Name, and DropDownList lets
        /// the user pick only listed items, never type text.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(MeetingProperties));
            this.cbPreset = new ComboBox();
            this.lbMeeting = new Label();
            this.lbOptions = new Label();
            this.lbDescription = new Label();
            this.chTollFreeNumber = new CheckBox();
            this.chAutoAccept = new CheckBox();
            this.chAudioChimes = new CheckBox();
            this.chAutoRecording = new CheckBox();
            this.btnOk = new Button();
            this.pbPreset = new PictureBox();
            ((ISupportInitialize)this.pbPreset).BeginInit();
            this.SuspendLayout();
            this.cbPreset.DisplayMember = "Name";
            this.cbPreset.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbPreset.FormattingEnabled = true;
            this.cbPreset.Location = new Point(78, 10);
            this.cbPreset.Margin = new Padding(2, 3, 2, 3);
            this.cbPreset.MaxDropDownItems = 3;
            this.cbPreset.Name = "cbPreset";
            this.cbPreset.Size = new Size(110, 21);
            this.cbPreset.TabIndex = 0;
            this.cbPreset.ValueMember = "Value";
            this.cbPreset.SelectedIndexChanged += new EventHandler(this.CbPresetSelectedIndexChanged);
            this.lbMeeting.AutoSize = true;
            this.lbMeeting.Location = new Point(10, 10);
            this.lbMeeting.Margin = new Padding(0);
            this.lbMeeting.Name = "lbMeeting";
            this.lbMeeting.Size = new Size(45, 13);
            this.lbMeeting.TabIndex = 1;
            this.lbMeeting.Text = "Meeting";
            this.lbMeeting.TextAlign = ContentAlignment.MiddleCenter;
            this.lbOptions.AutoSize = true;
            this.lbOptions.Location = new Point(10, 25);
            this.lbOptions.Margin = new Padding(2, 0, 2, 0);
            this.lbOptions.Name = "lbOptions";
            this.lbOptions.Size = new Size(46, 13);
            this.lbOptions.TabIndex = 2;
            this.lbOptions.Text = "Options:";
            this.lbDescription.AutoSize = true;
            this.lbDescription.ForeColor = Color.FromArgb(55, 55, 55);
            this.lbDescription.Location = new Point(75, 38);
            this.lbDescription.Margin = new Padding(2, 0, 2, 0);
            this.lbDescription.Name = "lbDescription";
            this.lbDescription.Size = new Size(0, 13);
            this.lbDescription.TabIndex = 3;
            this.chTollFreeNumber.AutoSize = true;
            this.chTollFreeNumber.Location = new Point(78, 66);
            this.chTollFreeNumber.Name = "chTollFreeNumber";
            this.chTollFreeNumber.Size = new Size(191, 17);
            this.chTollFreeNumber.TabIndex = 4;
            this.chTollFreeNumber.Text = "Display toll-free number in invitation";
            this.chTollFreeNumber.UseVisualStyleBackColor = true;
            this.chTollFreeNumber.CheckedChanged += new EventHandler(this.ChTollFreeNumberCheckedChanged);
            this.chAutoAccept.AutoSize = true;
            this.chAutoAccept.Location = new Point(78, 89);
            this.chAutoAccept.Name = "chAutoAccept";
            this.chAutoAccept.Size = new Size(97, 17);
            this.chAutoAccept.TabIndex = 6;
            this.chAutoAccept.Text = "Auto accept all";
            this.chAutoAccept.UseVisualStyleBackColor = true;
            this.chAutoAccept.CheckedChanged += new EventHandler(this.ChAutoAcceptCheckedChanged);
            this.chAudioChimes.AutoSize = true;
            this.chAudioChimes.Location = new Point(78, 115);
            this.chAudioChimes.Name = "chAudioChimes";
            this.chAudioChimes.Size = new Size(196, 17);
            this.chAudioChimes.TabIndex = 7;
            this.chAudioChimes.Text = "Mute audio chimes on entry and exit";
            this.chAudioChimes.UseVisualStyleBackColor = true;
            this.chAudioChimes.CheckedChanged += new EventHandler(this.ChAudioChimesCheckedChanged);
            this.chAutoRecording.AutoSize = true;
            this.chAutoRecording.Location = new Point(78, 141);
            this.chAutoRecording.Name = "chAutoRecording";
            this.chAutoRecording.Size = new Size(159, 17);
            this.chAutoRecording.TabIndex = 8;
            this.chAutoRecording.Text = "Start recording automatically";
            this.chAutoRecording.UseVisualStyleBackColor = true;
            this.chAutoRecording.CheckedChanged += new EventHandler(this.ChAutoRecordingCheckedChanged);
            this.btnOk.AutoSize = true;
            this.btnOk.Location = new Point(467, 170);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(56, 27);
            this.btnOk.TabIndex = 11;
            this.btnOk.Text = "&OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.BtnOkClick);
            this.pbPreset.Location = new Point(23, 40);
            this.pbPreset.Name = "pbPreset";
            this.pbPreset.Size = new Size(36, 25);
            this.pbPreset.TabIndex = 12;
            this.pbPreset.TabStop = false;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(535, 209);
            this.Controls.Add(this.pbPreset);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.chAutoRecording);
            this.Controls.Add(this.chAudioChimes);
            this.Controls.Add(this.chAutoAccept);
            this.Controls.Add(this.chTollFreeNumber);
            this.Controls.Add(this.lbDescription);
            this.Controls.Add(this.lbOptions);
            this.Controls.Add(this.lbMeeting);
            this.Controls.Add(this.cbPreset);
            this.Font = new Font("Microsoft Sans Serif", 11f, FontStyle.Regular, GraphicsUnit.Pixel, (byte)204);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.Name = "MeetingProperties";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Quabenor Meeting - Online Meeting Options";
            ((ISupportInitialize)this.pbPreset).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
