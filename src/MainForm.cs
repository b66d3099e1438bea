using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.Json;
using System.Windows.Forms;
using TFT.Key;
using TFT.Services;

namespace TFT
{
    /// <summary>
    /// Shows the splash while it checks for a new version and a saved key, then lets the user get
    /// a key link and enter the key.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// The messages of the program's language, read from language.json in the working folder.
        /// </summary>
        public static Dictionary<string, string> messagesLanguage =
            JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText("language.json"));

        /// <summary>
        /// Holds the components the form owns; Dispose releases them with the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// One instance serves both buttons, so an entered key is compared with the key made by
        /// this form's CreateLink.
        /// </summary>
        private GetKey getKey = new GetKey();

        public MainForm()
        {
            // The control texts come from messagesLanguage, so language.json must load before any
            // MainForm is built.
            InitializeComponent();
        }

        private async void MainForm_Load(object sender, EventArgs e)
        {
            formLoading loading = new formLoading();
            loading.Location = new Point(Left + (Width - loading.Width) / 2, Top + (Height - loading.Height) / 2);
            loading.Show(this);
            UpdateSoftwareServices updateSoftware = new UpdateSoftwareServices();
            // Both checks finish before the splash closes, so the user cannot act on an undecided
            // key.
            bool newVersion = await updateSoftware.CheckSoftware();
            int key = await getKey.CheckKey();
            // The splash closes before the status is set or any update prompt appears.
            loading.Close();

            // 2: CheckKey has told the user already, and the window stays locked.
            if (key == 1)
            {
                KeyValid();
            }
            else if (key == 0)
            {
                lblStatus.Text = messagesLanguage["keyRequired"];
            }

            // The prompt comes after the key status is shown, and only when CheckSoftware reported
            // a new version.
            if (newVersion && MessageBox.Show(messagesLanguage["newVersion"], messagesLanguage["Update"],
                    MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
            {
                updateSoftware.Update();
            }
        }

        private async void btnGetKey_Click(object sender, EventArgs e)
        {
            string link = await getKey.CreateLink();
            // A null link leaves the box and any earlier link as they were.
            if (link != null)
            {
                txtLink.Text = link;
            }
        }

        private void btnEnterKey_Click(object sender, EventArgs e)
        {
            // The tests show genarateKey stays empty until CreateLink succeeds, so an empty box
            // must never count as a match.
            if (txtKey.Text != "" && txtKey.Text == getKey.genarateKey)
            {
                getKey.KeySave();
                KeyValid();
            }
            else
            {
                MessageBox.Show(messagesLanguage["errKeyIncorrect"], messagesLanguage["Error"],
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Locks the key controls so no further key can be made or entered.
        /// </summary>
        private void KeyValid()
        {
            lblStatus.Text = messagesLanguage["keyValid"];
            btnGetKey.Enabled = false;
            txtKey.Enabled = false;
            btnEnterKey.Enabled = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnGetKey;
        private System.Windows.Forms.TextBox txtLink;
        private System.Windows.Forms.TextBox txtKey;
        private System.Windows.Forms.Button btnEnterKey;
        private void InitializeComponent()
        {
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnGetKey = new System.Windows.Forms.Button();
            this.txtLink = new System.Windows.Forms.TextBox();
            this.txtKey = new System.Windows.Forms.TextBox();
            this.btnEnterKey = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 12);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(360, 20);
            this.lblStatus.TabIndex = 0;
            // 
            // btnGetKey
            // 
            this.btnGetKey.Location = new System.Drawing.Point(12, 40);
            this.btnGetKey.Name = "btnGetKey";
            this.btnGetKey.Size = new System.Drawing.Size(100, 23);
            this.btnGetKey.TabIndex = 1;
            this.btnGetKey.Text = messagesLanguage["getKey"];
            this.btnGetKey.Click += new System.EventHandler(this.btnGetKey_Click);
            // 
            // txtLink
            // 
            this.txtLink.Location = new System.Drawing.Point(118, 42);
            this.txtLink.Name = "txtLink";
            this.txtLink.ReadOnly = true;
            this.txtLink.Size = new System.Drawing.Size(254, 20);
            this.txtLink.TabIndex = 2;
            // 
            // txtKey
            // 
            this.txtKey.Location = new System.Drawing.Point(12, 71);
            this.txtKey.Name = "txtKey";
            this.txtKey.Size = new System.Drawing.Size(254, 20);
            this.txtKey.TabIndex = 3;
            // 
            // btnEnterKey
            // 
            this.btnEnterKey.Location = new System.Drawing.Point(272, 69);
            this.btnEnterKey.Name = "btnEnterKey";
            this.btnEnterKey.Size = new System.Drawing.Size(100, 23);
            this.btnEnterKey.TabIndex = 4;
            this.btnEnterKey.Text = messagesLanguage["enterKey"];
            this.btnEnterKey.Click += new System.EventHandler(this.btnEnterKey_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 104);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnGetKey);
            this.Controls.Add(this.txtLink);
            this.Controls.Add(this.txtKey);
            this.Controls.Add(this.btnEnterKey);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = messagesLanguage["Title"];
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
