using System;
using System.Windows.Forms;

namespace Quabenor.Outlook.AddIn
{
	partial class UpdateCheck
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private ProgressBar pgrStatus;
		private Label lblStatus;
		private Button btnCancel;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateCheck));
			this.pgrStatus = new System.Windows.Forms.ProgressBar();
			this.lblStatus = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// pgrStatus
			// 
			this.pgrStatus.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.pgrStatus.Location = new System.Drawing.Point(12, 84);
			this.pgrStatus.Margin = new System.Windows.Forms.Padding(2);
			this.pgrStatus.Name = "pgrStatus";
			this.pgrStatus.Size = new System.Drawing.Size(308, 29);
			this.pgrStatus.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.pgrStatus.TabIndex = 4;
			// 
			// lblStatus
			// 
			this.lblStatus.AutoSize = true;
			this.lblStatus.Location = new System.Drawing.Point(108, 55);
			this.lblStatus.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(117, 13);
			this.lblStatus.TabIndex = 5;
			this.lblStatus.Text = "Checking for updates...";
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(245, 136);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// UpdateCheck
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(332, 171);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.pgrStatus);
			this.Controls.Add(this.lblStatus);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "UpdateCheck";
			this.Text = "Quabenor";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

	}
}
