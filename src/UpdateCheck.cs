/*
 * Asks a version service for a newer release, offers it to the user, downloads the installer with
 * progress and hands the file to the add-in for shutdown and install. OnShown starts
 * CheckForUpdates unless a download already re-showed the form. CheckForUpdates picks the
 * per-machine or per-user installer URL and calls DownloadAndRunUpdate. The Cancel button and
 * OnClosing share one cancellation token and the WebClient field, which they use to abort
 * whichever step is running. Check failures are logged rather than rethrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Quabenor.Outlook.AddIn.ServiceObjects;

namespace Quabenor.Outlook.AddIn
{
	public partial class UpdateCheck : Form
	{
		private WebClient client;
		/// <summary>
		/// When true, a "latest version" message is shown if there is no update; automatic checks
		/// stay silent.
		/// </summary>
		private bool isUserInitiated;

		public bool Downloaded { get; private set; }
		private string version;
		private string prodVersion;
		private string installerPath;
		private bool isPerMachine;
		private bool userCancelled;

		private bool isShown;
		private bool alreadyChecked;

		public UpdateCheck(bool fromUser) : this()
		{
			this.isUserInitiated = fromUser;
		}

		/// <summary>
		/// Passed to GetNextVersion and cancelled in OnClosing when the dialog closes with Cancel.
		/// </summary>
		CancellationTokenSource cancellationSource = new CancellationTokenSource();

		public UpdateCheck()
		{
			this.InitializeComponent();
		}

		protected override async void OnShown(EventArgs e)
		{
			this.isShown = true;
			base.OnShown(e);

			if (!alreadyChecked)
			{
				await CheckForUpdates();
			}
		}

		public async Task CheckForUpdates()
		{
			this.lblStatus.Text = "Checking for updates...";

			try // Any errors, fail silently and allow setup to proceed
			{
				var token = this.cancellationSource.Token;
				var server = await ThisAddIn.Ucapi.GetNextVersion(token);

				// Cancel pressed during the request sets DialogResult, so a late answer is
				// ignored. A 204 status or a null value means no update.
				if (this.DialogResult != DialogResult.Cancel
					&& server.Success
					&& server.Code != (int)HttpStatusCode.NoContent
					&& server.Value != null
					&& this.IsNewVersion(server.Value))
				{
					this.version = server.Value.Version;
					this.prodVersion = server.Value.ProductVersion;
					ThisAddIn.Log.Info($"[form ] New update, version [{this.version}] available.");
					// Check for machine-local installation
					if (ThisAddIn.IsPerMachine())
					{
						this.isPerMachine = true;
						// TryGetValue leaves installerPath null when the key is absent, and the
						// check below treats that as no update.
						server.Value.Binaries.TryGetValue("perMachineInstaller", out this.installerPath);
					}
					else
					{
						server.Value.Binaries.TryGetValue("installer", out this.installerPath);
					}
				}

				// Check completed.
				this.lblStatus.Text = string.Empty;
				// Switching from marquee to a full continuous bar shows that the check finished.
				this.pgrStatus.Minimum = 0;
				this.pgrStatus.Maximum = 1;
				this.pgrStatus.Value = 1;
				this.pgrStatus.Style = ProgressBarStyle.Continuous;

				// Show dialog or automatically update on full check? 
				if (string.IsNullOrWhiteSpace(this.installerPath))
				{
					// nothing to do.
					if (this.isUserInitiated)
					{
						MessageBox.Show(null, "You are already on the latest version of Quabenor for Outlook Meetings.", "Quabenor for Outlook Meetings: No New Update");
					}
				}
				else if (MessageBox.Show(null, $"A new update to version {this.prodVersion ?? this.version} of Quabenor for Outlook Meetings is available. Download it now?",
					"Quabenor for Outlook Meetings: Update available", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
				{
					await this.DownloadAndRunUpdate(this.installerPath, this.isPerMachine, this.version);
				}
			}
			catch (Exception ex)
			{
				ThisAddIn.Log.Error($"[main ] Update check failed: {ex}");
			}
			finally // Hide dialog
			{
				if (this.isShown) // Prevent fading
				{
					this.Close();
				}
			}
		}

		private async Task DownloadAndRunUpdate(string installerPath, bool isPerMachine, string version)
		{
			if (this.isShown == false) // Hidden possibly from full check
			{
				// Marks the check as done, so the OnShown raised by Show does not run
				// CheckForUpdates a second time.
				this.alreadyChecked = true;
				this.Show();
			}

			this.pgrStatus.Maximum = 100;
			this.pgrStatus.Minimum = 0;
			this.pgrStatus.Style = ProgressBarStyle.Continuous;
			this.lblStatus.Text = "Downloading Update...";

			var destination = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SoldaTia\\Updates\\Outlook");
			if (!Directory.Exists(destination))
			{
				ThisAddIn.Log.Info($"[form ] Created updates directory at: [{destination}]");
				Directory.CreateDirectory(destination);
			}
			else // Purge dir
			{
				// Every file already in the updates folder is deleted, so only the installer about
				// to be downloaded remains.
				var dir = new DirectoryInfo(destination);
				foreach (var file in dir.EnumerateFiles())
				{
					ThisAddIn.Log.Info($"[form ] Removing old update file: [{destination}]");
					file.Delete();
				}
			}
			
			using (this.client = new WebClient())
			{
				var target = isPerMachine ? "OutlookInstallerPerMachine" : "OutlookInstallerPerUser";
				// For example, version "2.10.3" on a per-user install gives
				// OutlookInstallerPerUser-2_10_3.exe.
				target += "-" + version.Replace('.', '_') + ".exe";
				destination = Path.Combine(destination, target);

				this.client.DownloadProgressChanged += this.HandleDownloadProgressChanged;
				ThisAddIn.Log.Info($"[form ] Downloading {installerPath} to {destination}");

				var task = this.client.DownloadFileTaskAsync(installerPath, destination);
				try
				{
					await task;
					this.lblStatus.Text = "Download complete.";

					// Only a file present on disk sets Downloaded and triggers ShutdownAndUpdate.
					if (task.IsCompleted && File.Exists(destination))
					{
						this.Downloaded = true;
						Globals.ThisAddIn.ShutdownAndUpdate(destination);
						this.Close();
					}
				}
				catch (Exception ex)
				{
					// CancelAsync makes the awaited download throw, so userCancelled decides
					// whether this is shown as a cancel or logged as a failure.
					if (this.userCancelled)
					{
						this.lblStatus.Text = "Download cancelled.";
					}
					else
					{
						this.lblStatus.Text = "Download failed.";
						ThisAddIn.Log.Error($"[form ] Failed to download update {ex}");
					}
				}
			}

			// Cleared so that the Cancel button and OnClosing stop using the disposed client.
			this.client = null;
		}

		/// <summary>
		/// Compares dotted versions part by part, most significant first. Current 1.4.9 against
		/// update 1.5.0 returns true at the minor step; 1.5.0 against 1.5.0 returns false.
		/// Non-numeric parts or a current version with fewer than three parts throw, and
		/// CheckForUpdates catches and logs this.
		/// </summary>
		private bool IsNewVersion(CitadelVersionResponse data)
		{
			// Explode version strings and count parts. Only accept #.#.#
			if (string.IsNullOrWhiteSpace(data.Version) || data.Version.Count(x => x == '.') != 2)
			{
				ThisAddIn.Log.Warn($"[form ] Unexpected or malformed version number: {data.Version}. Skipping update.");
				return false;
			}

			var current = ThisAddIn.ProductVersion.Split('.').Select(x => int.Parse(x)).ToList();
			var update = data.Version.Split('.').Select(x => int.Parse(x)).ToList();

			if (update[0] > current[0]) // check major version, most significant
			{
				return true;
			}
			else if (update[0] == current[0] && update[1] > current[1]) // check minor version
			{
				return true;
			}
			else if (update[0] == current[0] && update[1] == current[1] && update[2] > current[2]) // check revision
			{
				return true;
			}

			// same or less version
			return false;
		}

		private void HandleDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			// WebClient reports 0 to 100, which matches the Maximum of 100 set before the
			// download.
			this.pgrStatus.Value = e.ProgressPercentage;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			if (this.client != null && this.client.IsBusy)
			{
				ThisAddIn.Log.Info($"[form ] Update task cancelled by user.");
				this.userCancelled = true;
				this.client.CancelAsync();
			}

			// Cancel must be set before Close, because OnClosing allows closing only with that
			// result.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Only a Cancel result lets the form close, after the token and any running download are
		/// cancelled. Any other close request is refused by setting e.Cancel.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (this.DialogResult == DialogResult.Cancel)
			{
				if (this.cancellationSource != null && !this.cancellationSource.IsCancellationRequested)
				{
					this.cancellationSource.Cancel();
					ThisAddIn.Log.Debug("Cancelled update via cancellation token.");
				}

				if (this.client?.IsBusy ?? false)
				{
					this.client.CancelAsync();
					ThisAddIn.Log.Debug("Cancelled update via request.");
				}

				base.OnClosing(e);
			}
			else
			{
				e.Cancel = true;
			}
		}
	}
}
