using System;
using System.Windows.Forms;

namespace TalviZo
{
    public partial class MainForm : Form
    {
        private MainController _controller;

        public MainForm()
        {
            InitializeComponent();
            _controller = new MainController(this);
        }

        internal void FromController_ShowStatusText(string text)
        {
            statusLabel.Text = text;
            // The step runs on the UI thread from the click handler, so without Refresh nothing
            // repaints until it returns.
            statusLabel.Refresh();
        }

        internal void FromController_ShowProgress(int progress)
        {
            // Setting Value outside the bar's range, 0 to 100 by default, throws.
            progressBar.Value = progress;
            progressBar.Refresh();
        }

        private void installButton_Click(object sender, EventArgs e) => RunWithButtonsDisabled(_controller.FromMain_StartInstall);

        private void emergencyButton_Click(object sender, EventArgs e) => RunWithButtonsDisabled(_controller.FromMain_EmergencyCertificateOverride);

        private void RunWithButtonsDisabled(Action run)
        {
            // Both buttons stay disabled while either step runs.
            installButton.Enabled = emergencyButton.Enabled = false;
            run();
            installButton.Enabled = emergencyButton.Enabled = true;
        }
    }
}
