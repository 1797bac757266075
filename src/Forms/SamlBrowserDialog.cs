/*
 * Shows a modal embedded-browser window for SAML sign-in and picks a temporary token out of the
 * page it finally lands on. Setting SamlUrl starts navigation. Every completed navigation is
 * checked in Browser_Navigated, which reads the query string of https pages on the allowed host.
 * When a token is found, the first label of the host decides the Environment. The dialog then
 * closes with OK and exposes TempToken. A host label it does not know closes the dialog with
 * Abort. Closing without a token leaves the preset Cancel result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Quabenor.Outlook.AddIn.Forms
{
	public class SamlBrowserDialog : Form
	{
		#region Fields
		private string samlUrl;
		private Uri samlUri;
		private IContainer components;

		private WebBrowser Browser;
		#endregion

		#region Constructor
		public SamlBrowserDialog()
		{
			this.InitializeComponent();

			this.Browser.Navigated += this.Browser_Navigated;

			// Cancel is the default result, so closing the window before a token arrives reports
			// Cancel to the caller.
			this.DialogResult = DialogResult.Cancel;
		}
		#endregion

		#region Properties
		public string SamlUrl
		{
			set
			{
				this.samlUrl = value;

				// A malformed value throws here, before the browser is pointed anywhere.
				this.samlUri = new Uri(value);
				this.Browser.Url = new Uri(string.Format("{0}{1}relay_state=https://relay.example/", value, value.Contains("?") ? '&' : '?'));
			}
			get { return this.samlUrl; }
		}

		public string TempToken { get; private set; }

		public EnvironmentCode Environment { get; private set; }
		#endregion

		#region Overrides
		protected override void OnShown(EventArgs e)
		{
			ThisAddIn.Log.Debug("[form] Authentication browser shown. Navigating to " + this.SamlUrl);
			base.OnShown(e);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			this.Browser.Stop();
			// Passing through the setter points the browser at a blank page rather than leaving
			// the sign-in page loaded.
			this.SamlUrl = "about:blank";
			base.OnClosing(e);
		}
		#endregion

		#region Methods
		private void Browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
		{
			var uri = e.Url;

			if (uri.Scheme == "https")
			{
				// Splitting on both '&' and '?' drops the leading '?'. For "?token=abcd&x",
				// "token" maps to "abcd" and "x" is skipped for having no '='. Only the text
				// between the first and second '=' is kept, and a repeated key keeps its last
				// value.
				var parameters = uri.Query.Split(new[] { '&', '?' }, StringSplitOptions.RemoveEmptyEntries);
				var parameterList = new Dictionary<string, string>();
				foreach (var p in parameters)
				{
					var values = p.Split('=');
					if (values.Length < 2) continue;
					parameterList[values[0]] = values[1];
				}

				if (parameterList.TryGetValue("token", out var token) && !string.IsNullOrWhiteSpace(token))
				{
					var host = e.Url.Host;
					// Tokens from any host other than webconf.example or its subdomains are
					// ignored and the dialog stays open.
					if (!string.Equals(host, "webconf.example", StringComparison.OrdinalIgnoreCase)
						&& !host.EndsWith(".webconf.example", StringComparison.OrdinalIgnoreCase)) return;
					// Only the first four characters of the token reach the log.
					ThisAddIn.Log.Info($"[form] Authentication token received: {token.Substring(0, 4)}--TRUNCATED--");

					if (!string.IsNullOrWhiteSpace(token))
					{
						// The first host label selects the environment. For example,
						// "intgoutlookweb.webconf.example" gives "intgoutlookweb", which maps to
						// Staging.
						var environment = e.Url.Host.Split('.').FirstOrDefault()?.ToLowerInvariant();
						switch (environment)
						{
							case "intgoutlookweb":
								this.Environment = EnvironmentCode.Staging;
								break;
							case "mainoutlookweb":
								this.Environment = EnvironmentCode.Main;
								break;
							case "outlookweb":
								this.Environment = EnvironmentCode.Production;
								break;
							default:
								ThisAddIn.Log.Error($"Unknown environment returned from login. [{environment}] not supported.");
								// Setting a result on a modal form closes it, so the caller sees
								// Abort and TempToken stays unset.
								this.DialogResult = DialogResult.Abort;
								return;
						}

						// TempToken is set before the result becomes OK, so a caller that checks
						// for OK can read it straight away.
						this.TempToken = token;
						this.DialogResult = DialogResult.OK;
						this.Close();
					}
				}
			}
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region WinForms Designer Generated Code
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(SamlBrowserDialog));
			this.Browser = new WebBrowser();
			this.SuspendLayout();

			this.Browser.Dock = DockStyle.Fill;
			this.Browser.Location = new Point(0, 0);
			this.Browser.Margin = new Padding(6);
			this.Browser.MinimumSize = new Size(40, 38);
			this.Browser.Name = "browser";
			this.Browser.ScriptErrorsSuppressed = true;
			this.Browser.Size = new Size(722, 458);
			this.Browser.TabIndex = 0;

			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(722, 458);
			this.Controls.Add(this.Browser);
			this.Icon = (Icon)resources.GetObject("$this.Icon");
			this.Name = "SamlBrowserDialog";
			this.Text = "Sign In To Quabenor";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
