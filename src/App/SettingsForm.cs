/*
 * Moves the upload settings between Settings.Default and the text boxes. Load copies the stored
 * server, login, password, link and autorun values into the controls. The save button copies them
 * back, updates the Run registry entry through SetAutorun, persists with Save and closes.
 * CaptureForm creates this window from its Load handler and its tray menu, and FormClosed hands
 * the single-window flag back to it. Closing with the close button skips every write, so nothing
 * typed is kept.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

namespace App {
    /// <summary>
    /// Edits the stored upload settings and the autorun entry. Only one instance is open at a time;
    /// OwnerForm.settingsOpen guards this and must be set before Show.
    /// </summary>
    public class SettingsForm : Form {

        private const string AppName = "PrtScr";
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.TextBox serverTextBox;
        private System.Windows.Forms.TextBox loginTextBox;
        private System.Windows.Forms.Label loginLabel;
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.Label serverPrefixLabel;
        private System.Windows.Forms.TextBox linkTextBox;
        private System.Windows.Forms.Label linkLabel;
        private System.Windows.Forms.Label linkPrefixLabel;
        private System.Windows.Forms.Label infoLabel;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.CheckBox autorunCheckBox;
        private System.Windows.Forms.Label hintLabel;
        public CaptureForm OwnerForm;

        /// <summary>
        /// base.Dispose disposes the child controls in Controls; the helper handles only the
        /// components container, which it skips while it is null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            DisposeHelper.Dispose(this, disposing);
            base.Dispose(disposing);
        }

        /// <summary>
        /// The two prefix labels take their text from f.dj and f.df, the same ftp and http scheme
        /// strings that CaptureForm puts in front of the server and link settings, so the server
        /// and link boxes hold only the part after the scheme.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new HashedComponentResourceManager(typeof(SettingsForm));
            titleLabel = new System.Windows.Forms.Label();
            serverTextBox = new System.Windows.Forms.TextBox();
            loginTextBox = new System.Windows.Forms.TextBox();
            loginLabel = new System.Windows.Forms.Label();
            passwordTextBox = new System.Windows.Forms.TextBox();
            passwordLabel = new System.Windows.Forms.Label();
            closeButton = new System.Windows.Forms.Button();
            serverPrefixLabel = new System.Windows.Forms.Label();
            linkTextBox = new System.Windows.Forms.TextBox();
            linkLabel = new System.Windows.Forms.Label();
            linkPrefixLabel = new System.Windows.Forms.Label();
            infoLabel = new System.Windows.Forms.Label();
            saveButton = new System.Windows.Forms.Button();
            autorunCheckBox = new System.Windows.Forms.CheckBox();
            hintLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            titleLabel.AutoSize = true;
            titleLabel.Font = new System.Drawing.Font((string)f.dt(), 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)204);
            titleLabel.Location = new System.Drawing.Point(12, 9);
            titleLabel.Name = (string)f.du();
            titleLabel.Size = new System.Drawing.Size(202, 16);
            titleLabel.TabIndex = 0;
            titleLabel.Text = (string)f.dv();
            serverTextBox.Location = new System.Drawing.Point(66, 28);
            serverTextBox.Name = (string)f.dw();
            serverTextBox.Size = new System.Drawing.Size(193, 20);
            serverTextBox.TabIndex = 1;
            loginTextBox.Location = new System.Drawing.Point(15, 70);
            loginTextBox.Name = (string)f.dx();
            loginTextBox.Size = new System.Drawing.Size(244, 20);
            loginTextBox.TabIndex = 3;
            loginLabel.AutoSize = true;
            loginLabel.Font = new System.Drawing.Font((string)f.dt(), 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)204);
            loginLabel.Location = new System.Drawing.Point(12, 51);
            loginLabel.Name = (string)f.dy();
            loginLabel.Size = new System.Drawing.Size(52, 16);
            loginLabel.TabIndex = 2;
            loginLabel.Text = (string)f.dz();
            passwordTextBox.Location = new System.Drawing.Point(15, 112);
            passwordTextBox.Name = (string)f.ea();
            passwordTextBox.PasswordChar = '*';
            passwordTextBox.Size = new System.Drawing.Size(244, 20);
            passwordTextBox.TabIndex = 5;
            passwordLabel.AutoSize = true;
            passwordLabel.Font = new System.Drawing.Font((string)f.dt(), 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)204);
            passwordLabel.Location = new System.Drawing.Point(12, 93);
            passwordLabel.Name = (string)f.eb();
            passwordLabel.Size = new System.Drawing.Size(63, 16);
            passwordLabel.TabIndex = 4;
            passwordLabel.Text = (string)f.ec();
            closeButton.Location = new System.Drawing.Point(181, 255);
            closeButton.Name = (string)f.ed();
            closeButton.Size = new System.Drawing.Size(75, 23);
            closeButton.TabIndex = 7;
            closeButton.Text = (string)f.ee();
            closeButton.UseVisualStyleBackColor = true;
            closeButton.Click += new System.EventHandler(closeButton_Click);
            serverPrefixLabel.AutoSize = true;
            serverPrefixLabel.Font = new System.Drawing.Font((string)f.dt(), 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)204);
            serverPrefixLabel.Location = new System.Drawing.Point(12, 29);
            serverPrefixLabel.Name = (string)f.ef();
            serverPrefixLabel.Size = new System.Drawing.Size(39, 16);
            serverPrefixLabel.TabIndex = 8;
            serverPrefixLabel.Text = (string)f.dj();
            linkTextBox.Location = new System.Drawing.Point(66, 161);
            linkTextBox.Name = (string)f.eg();
            linkTextBox.Size = new System.Drawing.Size(193, 20);
            linkTextBox.TabIndex = 9;
            linkLabel.AutoSize = true;
            linkLabel.Font = new System.Drawing.Font((string)f.dt(), 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)204);
            linkLabel.Location = new System.Drawing.Point(12, 142);
            linkLabel.Name = (string)f.eh();
            linkLabel.Size = new System.Drawing.Size(192, 16);
            linkLabel.TabIndex = 10;
            linkLabel.Text = (string)f.ei();
            linkPrefixLabel.AutoSize = true;
            linkPrefixLabel.Font = new System.Drawing.Font((string)f.dt(), 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)204);
            linkPrefixLabel.Location = new System.Drawing.Point(12, 162);
            linkPrefixLabel.Name = (string)f.ej();
            linkPrefixLabel.Size = new System.Drawing.Size(47, 16);
            linkPrefixLabel.TabIndex = 11;
            linkPrefixLabel.Text = (string)f.df();
            infoLabel.AutoSize = true;
            infoLabel.Location = new System.Drawing.Point(104, 260);
            infoLabel.Name = (string)f.ek();
            infoLabel.Size = new System.Drawing.Size(55, 13);
            infoLabel.TabIndex = 12;
            infoLabel.Text = (string)f.el();
            saveButton.Location = new System.Drawing.Point(12, 255);
            saveButton.Name = (string)f.em();
            saveButton.Size = new System.Drawing.Size(75, 23);
            saveButton.TabIndex = 13;
            saveButton.Text = (string)f.en();
            saveButton.UseVisualStyleBackColor = true;
            saveButton.Click += new System.EventHandler(saveButton_Click);
            autorunCheckBox.AutoSize = true;
            autorunCheckBox.Font = new System.Drawing.Font((string)f.dt(), 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)204);
            autorunCheckBox.Location = new System.Drawing.Point(15, 187);
            autorunCheckBox.Name = (string)f.eo();
            autorunCheckBox.Size = new System.Drawing.Size(132, 20);
            autorunCheckBox.TabIndex = 14;
            autorunCheckBox.Text = (string)f.ep();
            autorunCheckBox.UseVisualStyleBackColor = true;
            autorunCheckBox.CheckedChanged += new System.EventHandler(autorunCheckBox_CheckedChanged);
            hintLabel.AutoSize = true;
            hintLabel.Font = new System.Drawing.Font((string)f.dt(), 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)204);
            hintLabel.Location = new System.Drawing.Point(12, 223);
            hintLabel.Name = (string)f.eq();
            hintLabel.Size = new System.Drawing.Size(144, 16);
            hintLabel.TabIndex = 15;
            hintLabel.Text = (string)f.er();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(188, 199, 216);
            this.ClientSize = new System.Drawing.Size(270, 290);
            this.Controls.Add(hintLabel);
            this.Controls.Add(autorunCheckBox);
            this.Controls.Add(saveButton);
            this.Controls.Add(infoLabel);
            this.Controls.Add(linkPrefixLabel);
            this.Controls.Add(linkLabel);
            this.Controls.Add(linkTextBox);
            this.Controls.Add(serverPrefixLabel);
            this.Controls.Add(closeButton);
            this.Controls.Add(passwordTextBox);
            this.Controls.Add(passwordLabel);
            this.Controls.Add(loginTextBox);
            this.Controls.Add(loginLabel);
            this.Controls.Add(serverTextBox);
            this.Controls.Add(titleLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = (System.Drawing.Icon)resources.GetObject((string)f.dd());
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = (string)f.es();
            this.Text = (string)f.cw();
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(SettingsForm_FormClosed);
            this.Load += new System.EventHandler(SettingsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        private System.ComponentModel.IContainer components = null;
        public SettingsForm() => InitializeComponent();

        private void closeButton_Click(object sender, EventArgs e) => Close();

        /// <summary>
        /// Fills the fields from the saved settings each time the window loads, so unsaved edits
        /// from a previous opening are dropped.
        /// </summary>
        private void SettingsForm_Load(object sender, EventArgs e)
        {
            serverTextBox.Text = PrtScr.Properties.Settings.Default.server;
            loginTextBox.Text = PrtScr.Properties.Settings.Default.login;
            passwordTextBox.Text = PrtScr.Properties.Settings.Default.pass;
            linkTextBox.Text = PrtScr.Properties.Settings.Default.ssilka;
            // Setting Checked can raise CheckedChanged, whose handler does nothing, so loading
            // never touches the registry; only the save button does.
            autorunCheckBox.Checked = PrtScr.Properties.Settings.Default.autorun;
        }

        /// <summary>
        /// Clears the owner's flag so the tray menu can open a new settings window. OwnerForm must
        /// be assigned before the form closes.
        /// </summary>
        private void SettingsForm_FormClosed(object sender, FormClosedEventArgs e) => OwnerForm.settingsOpen = false;

        /// <summary>
        /// The settings are assigned first and persisted only at the end with Save. The Run entry
        /// is updated in between, and its success or failure has no effect on whether the settings
        /// are saved.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            // These assignments change the in-memory Settings.Default, which CaptureForm's upload
            // worker and completion handler read on each upload.
            PrtScr.Properties.Settings.Default.server = serverTextBox.Text;
            PrtScr.Properties.Settings.Default.login = loginTextBox.Text;
            PrtScr.Properties.Settings.Default.pass = passwordTextBox.Text;
            PrtScr.Properties.Settings.Default.ssilka = linkTextBox.Text;
            PrtScr.Properties.Settings.Default.autorun = autorunCheckBox.Checked;
            SetAutorun(autorunCheckBox.Checked);
            PrtScr.Properties.Settings.Default.Save();
            Close();
        }

        private void autorunCheckBox_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Adds or removes this executable's path under a key in the current user's registry hive.
        /// CreateSubKey opens the key, creating it if absent. The method returns false when the
        /// registry call throws; for example, DeleteValue throws if the value does not exist.
        /// </summary>
        public bool SetAutorun(bool enable)
        {
            // The value written is the full path of the running executable, so moving the program
            // afterwards leaves the entry pointing at the old location until settings are saved
            // again.
            string executablePath = Application.ExecutablePath;
            // CreateSubKey sits outside the try, so if it throws, the exception leaves SetAutorun
            // and reaches saveButton_Click instead of producing false.
            RegistryKey runKey = Registry.CurrentUser.CreateSubKey((string)f.dr());
            // The finally block closes the key on every path, including when the catch returns
            // false.
            try {
                if (enable)
                    runKey.SetValue((string)f.ds(), executablePath);
                else
                    runKey.DeleteValue((string)f.ds());
            } catch { return false; } finally { runKey.Close(); }
            return true;
        }

        internal class DisposeHelper {

            static internal void Dispose(SettingsForm form, bool disposing)
            {
                if (disposing && form.components != null) {
                    form.components.Dispose();
                }
            }
        }
    }
}
