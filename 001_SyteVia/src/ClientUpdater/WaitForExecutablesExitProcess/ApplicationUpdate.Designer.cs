namespace SyteVia.ClientUpdater.WaitForExecutablesExitProcess
{
    partial class ApplicationUpdate
    {
        private System.Windows.Forms.PictureBox copyPictureBox;
        private System.Windows.Forms.Label messageLabel;
        private System.Windows.Forms.ProgressBar updateProgressBar;
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.copyPictureBox = new System.Windows.Forms.PictureBox();
            this.messageLabel = new System.Windows.Forms.Label();
            this.updateProgressBar = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.copyPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // copyPictureBox
            // 
            this.copyPictureBox.Location = new System.Drawing.Point(12, 12);
            this.copyPictureBox.Name = "copyPictureBox";
            this.copyPictureBox.Size = new System.Drawing.Size(48, 48);
            this.copyPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.copyPictureBox.TabIndex = 0;
            this.copyPictureBox.TabStop = false;
            // 
            // messageLabel
            // 
            this.messageLabel.Location = new System.Drawing.Point(72, 12);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(300, 23);
            this.messageLabel.TabIndex = 1;
            this.messageLabel.Text = "Updating, please wait...";
            // 
            // updateProgressBar
            // 
            this.updateProgressBar.Location = new System.Drawing.Point(72, 38);
            this.updateProgressBar.Name = "updateProgressBar";
            this.updateProgressBar.Size = new System.Drawing.Size(300, 22);
            this.updateProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.updateProgressBar.TabIndex = 2;
            // 
            // ApplicationUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 72);
            this.ControlBox = false;
            this.Controls.Add(this.updateProgressBar);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.copyPictureBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ApplicationUpdate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Application Update";
            ((System.ComponentModel.ISupportInitialize)(this.copyPictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
