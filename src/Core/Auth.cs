/*
 * Shows a modal dialog that collects a license key, email, phone and user type and passes them to
 * License for activation. The static InitializeComponent(string) opens the dialog only when
 * Globals.SESSION and Globals.VERIFIED are false and no file exists at Globals.PATH. The
 * constructor builds the controls, themes them from Globals and shows Globals.LAST_ERROR as the
 * opening status. On Activate, the input is checked locally first. Then License.Init and
 * License.Activate run, and the dialog closes only if Globals.VERIFIED has turned true; otherwise
 * the status label shows Globals.LAST_ERROR.
 */
using Bunifu.Framework;
using System;
using System.IO;
using System.Windows.Forms;

namespace Bunifu.Core
{
    /// <summary>
    /// The activation dialog. It opens once a session, and only while no license is in force.
    /// </summary>
    internal class Auth : Form
    {
        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.PictureBox picLogo;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Label lblKey;
        private System.Windows.Forms.TextBox txtKey;
        private System.Windows.Forms.Label lblEmail;
        private System.Windows.Forms.TextBox txtEmail;
        private System.Windows.Forms.Label lblPhone;
        private System.Windows.Forms.TextBox txtPhone;
        private System.Windows.Forms.ComboBox cmbType;
        private System.Windows.Forms.Button btnActivate;

        public Auth(string productName)
        {
            // The controls must exist before the following lines set their colours, image and
            // text.
            InitializeComponent();
            this.pnlHeader.BackColor = Globals.HeaderColor;
            this.lblTitle.ForeColor = Globals.HeaderForeColor;
            this.picLogo.Image = Globals.LOGO;
            // The header label and the window caption both show the product name.
            this.lblTitle.Text = this.Text = productName;
            this.Icon = Globals.Icon;
            this.lblStatus.Text = Globals.LAST_ERROR;
        }

        /// <summary>
        /// SESSION is set before the dialog shows, because the caller's timer keeps ticking behind
        /// the modal dialog.
        /// </summary>
        public static void InitializeComponent(string productName)
        {
            if (Globals.SESSION || Globals.VERIFIED || File.Exists(Globals.PATH))
                return;
            Globals.SESSION = true;
            using (Auth auth = new Auth(productName))
            {
                auth.ShowDialog();
            }
        }

        private void btnActivate_Click(object sender, EventArgs e)
        {
            // Both local checks return early, so a rejected key or email never reaches
            // License.Init or the activation request.
            if (!License.IsValidLicense(txtKey.Text))
            {
                lblStatus.Text = "Invalid license key";
                return;
            }
            if (!License.IsValidEmailId(txtEmail.Text))
            {
                lblStatus.Text = "Invalid email";
                return;
            }
            // Init takes the same key text, ahead of Activate.
            License.Init(txtKey.Text);
            // The cast cannot meet null, because the combo holds only UserType values and the
            // layout code selects index 0.
            License.Activate(Globals.APP_VERSION, txtEmail.Text, txtPhone.Text, (License.UserType)cmbType.SelectedItem);
            // Activate reports its outcome through Globals, not through a return value, so success
            // is read from VERIFIED afterwards.
            if (Globals.VERIFIED)
                Close();
            else
                lblStatus.Text = Globals.LAST_ERROR;
        }

        /// <summary>
        /// The tests look up lblStatus, txtKey, txtEmail and btnActivate by the Name set here, so
        /// renaming any of them breaks those tests. AcceptButton makes Enter trigger activation.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.picLogo = new System.Windows.Forms.PictureBox();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblKey = new System.Windows.Forms.Label();
            this.txtKey = new System.Windows.Forms.TextBox();
            this.lblEmail = new System.Windows.Forms.Label();
            this.txtEmail = new System.Windows.Forms.TextBox();
            this.lblPhone = new System.Windows.Forms.Label();
            this.txtPhone = new System.Windows.Forms.TextBox();
            this.cmbType = new System.Windows.Forms.ComboBox();
            this.btnActivate = new System.Windows.Forms.Button();
            this.pnlHeader.SuspendLayout();
            this.SuspendLayout();
            this.pnlHeader.Controls.Add(this.picLogo);
            this.pnlHeader.Controls.Add(this.lblTitle);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(384, 56);
            this.picLogo.Location = new System.Drawing.Point(12, 8);
            this.picLogo.Name = "picLogo";
            this.picLogo.Size = new System.Drawing.Size(40, 40);
            this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.lblTitle.Location = new System.Drawing.Point(60, 16);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(312, 24);
            this.lblStatus.ForeColor = System.Drawing.Color.Firebrick;
            this.lblStatus.Location = new System.Drawing.Point(12, 64);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(360, 32);
            this.lblKey.Location = new System.Drawing.Point(12, 104);
            this.lblKey.Name = "lblKey";
            this.lblKey.Size = new System.Drawing.Size(80, 20);
            this.lblKey.Text = "License key";
            this.txtKey.Location = new System.Drawing.Point(100, 101);
            this.txtKey.Name = "txtKey";
            this.txtKey.Size = new System.Drawing.Size(272, 20);
            this.lblEmail.Location = new System.Drawing.Point(12, 134);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.Size = new System.Drawing.Size(80, 20);
            this.lblEmail.Text = "Email";
            this.txtEmail.Location = new System.Drawing.Point(100, 131);
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.Size = new System.Drawing.Size(272, 20);
            this.lblPhone.Location = new System.Drawing.Point(12, 164);
            this.lblPhone.Name = "lblPhone";
            this.lblPhone.Size = new System.Drawing.Size(80, 20);
            this.lblPhone.Text = "Phone";
            this.txtPhone.Location = new System.Drawing.Point(100, 161);
            this.txtPhone.Name = "txtPhone";
            this.txtPhone.Size = new System.Drawing.Size(272, 20);
            this.cmbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbType.Items.AddRange(new object[] { License.UserType.individual, License.UserType.corporate });
            this.cmbType.Location = new System.Drawing.Point(100, 191);
            this.cmbType.Name = "cmbType";
            this.cmbType.SelectedIndex = 0;
            this.cmbType.Size = new System.Drawing.Size(150, 21);
            this.btnActivate.Location = new System.Drawing.Point(272, 224);
            this.btnActivate.Name = "btnActivate";
            this.btnActivate.Size = new System.Drawing.Size(100, 28);
            this.btnActivate.Text = "Activate";
            this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);
            this.AcceptButton = this.btnActivate;
            this.ClientSize = new System.Drawing.Size(384, 264);
            this.Controls.Add(this.pnlHeader);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblKey);
            this.Controls.Add(this.txtKey);
            this.Controls.Add(this.lblEmail);
            this.Controls.Add(this.txtEmail);
            this.Controls.Add(this.lblPhone);
            this.Controls.Add(this.txtPhone);
            this.Controls.Add(this.cmbType);
            this.Controls.Add(this.btnActivate);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Auth";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.pnlHeader.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
