/*
 * Runs the full sign-in flow in a small status window. On load it reads the current environment's
 * auth URL and opens SamlBrowserDialog modally. If that dialog returns OK, the temporary token is
 * exchanged, the device is fetched and the account details are checked, with the status label
 * updated at each await. Access to meetings is required. If every step succeeds, the profile is
 * stored and saved, presets are loaded, OnLogin runs, and the form closes with OK. Any failure
 * clears the session token and shows the error panel, whose Retry link restarts the whole flow.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quabenor.Outlook.AddIn.Authentication;

namespace Quabenor.Outlook.AddIn.Forms
{
	public class WardenSignInForm : Form
	{
		#region Fields
		private SamlBrowserDialog browserDialog;
		private IContainer components;

		private ProgressBar pgrValidation;
		private Button btnCancel;
		private Label lblStatus;
		private Label lblError;
		private LinkLabel lnkRetry;
		private Panel pnlValidating;
		private Panel pnlError;
		#endregion

		#region Constructor
		public WardenSignInForm()
		{
			this.InitializeComponent();
		}
		#endregion

		#region Properties
		public string SamlUrl { get; private set; }
		#endregion

		#region Overrides
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			this.SamlUrl = ThisAddIn.CurrentEnvironment.FullAuthUrl;

			this.ShowValidating();
			this.LaunchAuthBrowser();
		}
		#endregion

		#region Methods
		/// <summary>
		/// A null message falls back to the generic text. Re-enabling Cancel lets the user leave
		/// from the error panel.
		/// </summary>
		private void ShowError(string message = null)
		{
			this.btnCancel.Enabled = true;
			this.lblError.Text = message ?? "There was an error validating your authentication.\r\nPlease try again or contact your IT department.";
			this.pnlValidating.Visible = false;
			this.pnlError.Visible = true;
		}

		private void ShowValidating()
		{
			this.pnlValidating.Visible = true;
			this.pnlError.Visible = false;
		}

		private async void LaunchAuthBrowser()
		{
			try
			{
				// On retry the previous browser dialog is disposed before a fresh one is built.
				this.browserDialog?.Dispose();
				this.browserDialog = new SamlBrowserDialog
				{
					SamlUrl = this.SamlUrl
				};
			}
			catch (System.Threading.ThreadStateException)
			{
				this.DialogResult = DialogResult.Abort;
				this.Close();
				return;
			}

			// This call blocks until the browser dialog closes. Its result is OK only once a token
			// and a known environment were found.
			var result = this.browserDialog.ShowDialog(this); // Show popup for user interaction.
			if (result == DialogResult.OK)
			{
				this.ShowValidating();
				this.btnCancel.Enabled = false;
				this.btnCancel.Enabled = true;
				// success stays false unless every call succeeds and meetings access is present.
				// failureMessage is set only for missing access, so any other failure shows the
				// generic text.
				var success = false;
				string failureMessage = null;

				var profile = new UserProfile();
				// User is done, move on to continue
				this.ShowValidating();
				this.btnCancel.Enabled = false;

				this.lblStatus.Text = "Exchanging token...";
				var response = await Globals.ThisAddIn.AuthService.ExchangeTemporaryToken(this.browserDialog.TempToken);
				if (response.Success)
				{
					this.lblStatus.Text = "Verifying account...";
					profile.WardenAuth = response.Data;
					// The environment is stored as its enum name, such as "Staging".
					profile.Environment = this.browserDialog.Environment.ToString();
					var citadelResp = await Globals.ThisAddIn.AuthService.GetCitadelDevice(profile.WardenAuth);
					if (citadelResp.Success)
					{
						this.lblStatus.Text = "Verifying entitlements...";
						profile.CitadelAuth = citadelResp.Data;
						var detailsResp = await Globals.ThisAddIn.AuthService.GetCitadelDetails(profile.CitadelAuth, profile.WardenAuth.Token);
						if (detailsResp.Success)
						{
							// A successful details call alone is not enough; the device must also
							// report meetings access.
							if (profile.CitadelAuth.HasMeetings)
							{
								success = true;
							}
							else
							{
								failureMessage = 
									"You currently do not have access to Quabenor Meetings." + Environment.NewLine +
									"If you have any questions, please contact your IT department.";
							}
						}
					}
				}
				this.lblStatus.Text = string.Empty;
				if (success)
				{
					// The add-in's Profile is assigned before the save and the preset load run.
					Globals.ThisAddIn.Profile = profile;
					this.lblStatus.Text = "Saving profile...";
					await Globals.ThisAddIn.AuthService.SaveUserProfile(profile);

					this.lblStatus.Text = "Getting user preferences...";
					// If presets fail to load, the user is signed out and the generic error is
					// shown.
					if (await Globals.ThisAddIn.LoadPresets())
					{
						Globals.ThisAddIn.OnLogin();
						this.DialogResult = DialogResult.OK;
						this.Close();
					}
					else
					{
						ThisAddIn.Log.Warn("[form] Failed to get user account info. Signing out.");
						ThisAddIn.Ucapi.ClearSessionToken();
						
						this.ShowError();
					}
				}
				else
				{
					ThisAddIn.Log.Warn("[form] Failed to get user account info. Signing out.");
					ThisAddIn.Ucapi.ClearSessionToken();

					this.ShowError(failureMessage);
				}
			}
			else
			{
				// Both Cancel and Abort from the browser dialog close this form with Cancel.
				this.DialogResult = DialogResult.Cancel;
				this.Close();
			}
		}

		/// <summary>
		/// Retry reruns the whole flow against the same SamlUrl, starting from a new browser
		/// dialog.
		/// </summary>
		private void lnkRetry_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			this.LaunchAuthBrowser();
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			if (disposing)
			{
				// The browser dialog is not in components, so it is disposed here.
				this.browserDialog?.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region WinForms Designer Generated Code
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(WardenSignInForm));
			this.pgrValidation = new ProgressBar();
			this.btnCancel = new Button();
			this.lblStatus = new Label();
			this.lblError = new Label();
			this.lnkRetry = new LinkLabel();
			this.pnlValidating = new Panel();
			this.pnlError = new Panel();
			this.pnlValidating.SuspendLayout();
			this.pnlError.SuspendLayout();
			this.SuspendLayout();

			this.pgrValidation.Anchor = ((AnchorStyles.None));
			this.pgrValidation.Location = new System.Drawing.Point(2, 47);
			this.pgrValidation.Margin = new Padding(2);
			this.pgrValidation.Name = "pgrValidation";
			this.pgrValidation.Size = new System.Drawing.Size(308, 29);
			this.pgrValidation.Style = ProgressBarStyle.Marquee;
			this.pgrValidation.TabIndex = 0;

			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(252, 133);
			this.btnCancel.Margin = new Padding(2);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 32);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;

			this.lblStatus.AutoSize = true;
			this.lblStatus.Location = new System.Drawing.Point(72, 20);
			this.lblStatus.Margin = new Padding(2, 0, 2, 0);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(167, 13);
			this.lblStatus.TabIndex = 3;
			this.lblStatus.Text = "Validating Authentication Token...";

			this.lblError.AutoSize = true;
			this.lblError.Location = new System.Drawing.Point(2, 22);
			this.lblError.Margin = new Padding(2, 0, 2, 0);
			this.lblError.Name = "lblError";
			this.lblError.Size = new System.Drawing.Size(0, 13);
			this.lblError.TabIndex = 5;
			this.lblError.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

			this.lnkRetry.AutoSize = true;
			this.lnkRetry.Location = new System.Drawing.Point(136, 68);
			this.lnkRetry.Margin = new Padding(2, 0, 2, 0);
			this.lnkRetry.Name = "lnkRetry";
			this.lnkRetry.Size = new System.Drawing.Size(32, 13);
			this.lnkRetry.TabIndex = 6;
			this.lnkRetry.TabStop = true;
			this.lnkRetry.Text = "Retry";
			this.lnkRetry.VisitedLinkColor = System.Drawing.Color.Blue;
			this.lnkRetry.LinkClicked += this.lnkRetry_LinkClicked;

			this.pnlValidating.Anchor = ((AnchorStyles.None));
			this.pnlValidating.Controls.Add(this.pgrValidation);
			this.pnlValidating.Controls.Add(this.lblStatus);
			this.pnlValidating.Location = new System.Drawing.Point(12, 12);
			this.pnlValidating.Name = "pnlValidating";
			this.pnlValidating.Size = new System.Drawing.Size(312, 116);
			this.pnlValidating.TabIndex = 7;

			this.pnlError.Controls.Add(this.lnkRetry);
			this.pnlError.Controls.Add(this.lblError);
			this.pnlError.Location = new System.Drawing.Point(8, 12);
			this.pnlError.Name = "pnlError";
			this.pnlError.Size = new System.Drawing.Size(316, 116);
			this.pnlError.TabIndex = 8;

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(332, 171);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.pnlError);
			this.Controls.Add(this.pnlValidating);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			this.Margin = new Padding(2);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WardenSignInForm";
			this.Text = "Sign In To Quabenor";
			this.pnlValidating.ResumeLayout(false);
			this.pnlValidating.PerformLayout();
			this.pnlError.ResumeLayout(false);
			this.pnlError.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
