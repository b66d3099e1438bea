using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TFT
{
    /// <summary>
    /// Marquee-only splash with no close box. StartPosition is Manual, so the caller must set
    /// Location.
    /// </summary>
    public class formLoading : Form
    {
        private System.ComponentModel.IContainer components = null;

        public formLoading()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.ProgressBar probarLoading;
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formLoading));
            this.probarLoading = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // probarLoading
            // 
            this.probarLoading.Dock = System.Windows.Forms.DockStyle.Fill;
            this.probarLoading.Location = new System.Drawing.Point(0, 0);
            this.probarLoading.MarqueeAnimationSpeed = 30;
            this.probarLoading.Name = "probarLoading";
            this.probarLoading.Size = new System.Drawing.Size(302, 24);
            this.probarLoading.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.probarLoading.TabIndex = 0;
            // 
            // formLoading
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(302, 24);
            this.ControlBox = false;
            this.Controls.Add(this.probarLoading);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "formLoading";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Loading...";
            this.ResumeLayout(false);

        }
    }
}
