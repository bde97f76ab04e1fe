namespace TalviZo
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.statusLabel = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.installButton = new System.Windows.Forms.Button();
            this.emergencyButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // statusLabel
            // 
            this.statusLabel.Location = new System.Drawing.Point(12, 9);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(360, 23);
            this.statusLabel.Text = "Ready";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 35);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(360, 23);
            // 
            // installButton
            // 
            this.installButton.Location = new System.Drawing.Point(12, 70);
            this.installButton.Name = "installButton";
            this.installButton.Size = new System.Drawing.Size(100, 30);
            this.installButton.Text = "Install";
            this.installButton.Click += new System.EventHandler(this.installButton_Click);
            // 
            // emergencyButton
            // 
            this.emergencyButton.Location = new System.Drawing.Point(152, 70);
            this.emergencyButton.Name = "emergencyButton";
            this.emergencyButton.Size = new System.Drawing.Size(220, 30);
            this.emergencyButton.Text = "Emergency Certificate Override";
            this.emergencyButton.Click += new System.EventHandler(this.emergencyButton_Click);
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(384, 112);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.installButton);
            this.Controls.Add(this.emergencyButton);
            this.Name = "MainForm";
            this.Text = "TalviZo";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button installButton;
        private System.Windows.Forms.Button emergencyButton;
    }
}
