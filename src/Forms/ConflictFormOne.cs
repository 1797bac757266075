/*
 * Warns that one scheduled meeting starts soon and shows that meeting's subject and its start and
 * end times in local time. It returns the user's choice through DialogResult: Cancel from the
 * Cancel button or Escape, No from Scheduled, and Yes from New Meeting.
 */
using Quabenor.Outlook.AddIn.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quabenor.Outlook.AddIn.Forms
{
    public class ConflictFormOne : Form
    {
        private IContainer components = null;
        private Button btnCancel;
        private Button newMeeting;
        private Button btnScheduled;
        private Panel panel1;
        private TextBox header;
        private Panel panel2;
        private Label subject;
        private Label time;
        private TextBox footer;

        public ConflictFormOne(QuabenorMeeting meeting)
        {
            this.InitializeComponent();
            this.subject.Text = string.IsNullOrEmpty(meeting.subject) ? string.Empty : meeting.subject;
            // The T format is the current culture's long time pattern, so only times show and no
            // dates; both ends are converted to local time first.
            this.time.Text = string.Format("{0:T} - {1:T}", meeting.startTime.ToLocalTime(), meeting.endTime.ToLocalTime());
        }

        private void BtnCancelClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void BtnScheduledClick(object sender, EventArgs e)
        {
            // No stands for going to the scheduled meeting, so the caller gets three distinct
            // results to tell apart: Yes, No and Cancel.
            this.DialogResult = DialogResult.No;
            this.Close();
        }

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
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ConflictFormOne));
            this.btnCancel = new Button();
            this.newMeeting = new Button();
            this.btnScheduled = new Button();
            this.panel1 = new Panel();
            this.header = new TextBox();
            this.panel2 = new Panel();
            this.subject = new Label();
            this.time = new Label();
            this.footer = new TextBox();
            this.SuspendLayout();
            this.btnCancel.AutoSize = true;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(428, 287);
            this.btnCancel.Margin = new Padding(4, 4, 4, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(112, 44);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.BtnCancelClick);
            this.newMeeting.AutoSize = true;
            this.newMeeting.Location = new System.Drawing.Point(548, 287);
            this.newMeeting.Margin = new Padding(4, 4, 4, 4);
            this.newMeeting.Name = "newMeeting";
            this.newMeeting.Size = new System.Drawing.Size(160, 44);
            this.newMeeting.TabIndex = 1;
            this.newMeeting.Text = "New Meeting";
            this.newMeeting.UseVisualStyleBackColor = true;
            this.newMeeting.Click += new EventHandler(this.NewMeetingClick);
            this.btnScheduled.AutoSize = true;
            this.btnScheduled.Location = new System.Drawing.Point(708, 287);
            this.btnScheduled.Margin = new Padding(4, 4, 4, 4);
            this.btnScheduled.Name = "btnScheduled";
            this.btnScheduled.Size = new System.Drawing.Size(146, 44);
            this.btnScheduled.TabIndex = 2;
            this.btnScheduled.Text = "Scheduled";
            this.btnScheduled.UseVisualStyleBackColor = true;
            this.btnScheduled.Click += new EventHandler(this.BtnScheduledClick);
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.panel1.Location = new System.Drawing.Point(28, 88);
            this.panel1.Margin = new Padding(4, 4, 4, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(824, 0);
            this.panel1.TabIndex = 3;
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
            this.header.Text = "Are you sure you want to start a new meeting?  You scheduled another meeting to start within the next 30 minutes.";
            this.panel2.BorderStyle = BorderStyle.FixedSingle;
            this.panel2.Location = new System.Drawing.Point(28, 190);
            this.panel2.Margin = new Padding(4, 4, 4, 4);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(824, 0);
            this.panel2.TabIndex = 5;
            this.subject.Location = new System.Drawing.Point(28, 106);
            this.subject.Margin = new Padding(4, 0, 4, 0);
            this.subject.Name = "subject";
            this.subject.Size = new System.Drawing.Size(824, 27);
            this.subject.TabIndex = 6;
            this.subject.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.time.AutoEllipsis = true;
            this.time.Location = new System.Drawing.Point(28, 154);
            this.time.Margin = new Padding(4, 0, 4, 0);
            this.time.Name = "time";
            this.time.Size = new System.Drawing.Size(824, 27);
            this.time.TabIndex = 7;
            this.time.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.footer.BackColor = System.Drawing.SystemColors.Control;
            this.footer.BorderStyle = BorderStyle.None;
            this.footer.Cursor = Cursors.Arrow;
            this.footer.Location = new System.Drawing.Point(28, 212);
            this.footer.Margin = new Padding(4, 4, 4, 4);
            this.footer.Multiline = true;
            this.footer.Name = "footer";
            this.footer.ReadOnly = true;
            this.footer.Size = new System.Drawing.Size(824, 65);
            this.footer.TabIndex = 8;
            this.footer.TabStop = false;
            this.footer.Text = "If your intention was to start the scheduled meeting, click Scheduled, otherwise click New Meeting to start a new meeting.";
            this.AutoScaleDimensions = new SizeF(12f, 25f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(884, 354);
            this.Controls.Add(this.footer);
            this.Controls.Add(this.time);
            this.Controls.Add(this.subject);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.header);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnScheduled);
            this.Controls.Add(this.newMeeting);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
            this.Margin = new Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.Name = "ConflictFormOne";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Quabenor Meeting - Warning! You have a scheduled meeting starting soon.";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
