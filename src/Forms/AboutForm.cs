using System.Drawing;
using System.Windows.Forms;

namespace Quabenor.Outlook.AddIn.Forms
{
    /// <summary>
    /// Shows the add-in's version, branch and commit, the environment it signs in to and the copyright.
    /// </summary>
    public class AboutForm : Form
    {
        private Label lblInfo;
        private Button btnOk;

        public AboutForm()
        {
            this.InitializeComponent();
            this.lblInfo.Text = string.Format("Quabenor for Outlook Meetings{0}Version: {1}{0}Branch: {2}{0}Commit: {3}{0}Environment: {4}{0}{0}{5}",
                System.Environment.NewLine, EnvironmentInfo.Version, EnvironmentInfo.Branch, EnvironmentInfo.Commit,
                ThisAddIn.CurrentEnvironment?.Name, AssemblyInfo.CopyrightHolder);
        }

        private void InitializeComponent()
        {
            this.lblInfo = new Label();
            this.btnOk = new Button();
            this.SuspendLayout();
            this.lblInfo.Location = new Point(12, 12);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new Size(330, 110);
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new Point(267, 128);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 27);
            this.btnOk.Text = "OK";
            this.AcceptButton = this.btnOk;
            this.ClientSize = new Size(354, 167);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "About Quabenor for Outlook Meetings";
            this.ResumeLayout(false);
        }
    }
}
