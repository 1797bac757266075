/*
 * Shows a fixed-size warning dialog, centred on its parent, saying other meetings start within 30
 * minutes. It reports the choice through DialogResult: Cancel comes from the Cancel button or
 * Escape, and Yes comes from New Meeting.
 */
using Quabenor.Outlook.AddIn.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quabenor.Outlook.AddIn.Forms
{
    public class ConflictFormMore : Form
    {
        private IContainer components = null;
        private Button btnCancel;
        private Button newMeeting;
        private TextBox header;
        private TextBox footer;

        public ConflictFormMore() => this.InitializeComponent();

        private void BtnCancelClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// The new-meeting choice is reported as Yes rather than OK, so a caller has to test for
        /// DialogResult.Yes.
        /// </summary>
        private void NewMeetingClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Yes;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ConflictFormMore));
            this.btnCancel = new Button();
            this.newMeeting = new Button();
            this.header = new TextBox();
            this.footer = new TextBox();
            this.SuspendLayout();
            this.btnCancel.AutoSize = true;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(582, 163);
            this.btnCancel.Margin = new Padding(4, 4, 4, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(112, 44);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.BtnCancelClick);
            this.newMeeting.AutoSize = true;
            this.newMeeting.Location = new System.Drawing.Point(704, 163);
            this.newMeeting.Margin = new Padding(4, 4, 4, 4);
            this.newMeeting.Name = "newMeeting";
            this.newMeeting.Size = new System.Drawing.Size(160, 44);
            this.newMeeting.TabIndex = 1;
            this.newMeeting.Text = "New Meeting";
            this.newMeeting.UseVisualStyleBackColor = true;
            this.newMeeting.Click += new EventHandler(this.NewMeetingClick);
            this.header.BackColor = System.Drawing.SystemColors.Control;
            this.header.BorderStyle = BorderStyle.None;
            this.header.Cursor = Cursors.Arrow;
            this.header.Location = new System.Drawing.Point(28, 19);
            this.header.Margin = new Padding(4, 4, 4, 4);
            this.header.Multiline = true;
            this.header.Name = "header";
            this.header.ReadOnly = true;
            this.header.Size = new System.Drawing.Size(824, 65);
            this.header.TabIndex = 4;
            this.header.TabStop = false;
            this.header.Text = "Are you sure you want to start a new meeting? You scheduled other meetings to start within the next 30 minutes.";
            this.footer.BackColor = System.Drawing.SystemColors.Control;
            this.footer.BorderStyle = BorderStyle.None;
            this.footer.Cursor = Cursors.Arrow;
            this.footer.Location = new System.Drawing.Point(28, 96);
            this.footer.Margin = new Padding(4, 4, 4, 4);
            this.footer.Multiline = true;
            this.footer.Name = "footer";
            this.footer.ReadOnly = true;
            this.footer.Size = new System.Drawing.Size(824, 65);
            this.footer.TabIndex = 8;
            this.footer.TabStop = false;
            this.footer.Text = "If your intention was to start the scheduled meeting, click Cancel and select the meeting you want to start, otherwise click New Meeting to start a new meeting.";
            this.AutoScaleDimensions = new SizeF(12f, 25f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(884, 231);
            this.Controls.Add(this.footer);
            this.Controls.Add(this.header);
            this.Controls.Add(this.newMeeting);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
            this.Margin = new Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.Name = "ConflictFormMore";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Quabenor Meeting - Warning! You have other scheduled meetings starting soon.";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
