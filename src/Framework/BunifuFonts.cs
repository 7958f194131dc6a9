/*
 * A hidden component that creates a licensing component with fixed settings, plus a timer that
 * fires every three seconds and calls Auth.InitializeComponent whenever the executable path
 * contains devenv.exe. Both objects live in the components container, so disposing this component
 * disposes them too.
 */
using Bunifu.Core;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Bunifu.Framework
{
    [ToolboxItem(false)]
    internal class BunifuFonts : Component
    {
        private System.ComponentModel.IContainer components;
        private Bunifu_Licensing_Item1 bunifu_Licensing_Item11;
        private System.Windows.Forms.Timer timer1;

        public BunifuFonts()
        {
            InitializeComponent();
        }

        public BunifuFonts(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        /// <summary>
        /// The match is case-insensitive and may occur anywhere in the executable path.
        /// </summary>
        public bool IsInDesignMode()
        {
            if (Application.ExecutablePath.IndexOf("devenv.exe", StringComparison.OrdinalIgnoreCase) > -1)
                return true;
            return false;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (IsInDesignMode())
            {
                Auth.InitializeComponent(@"Bunifu UI WinForms");
            }
        }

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
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.bunifu_Licensing_Item11 = new Bunifu_Licensing_Item1(this.components);
            this.timer1.Enabled = true;
            this.timer1.Interval = 3000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            this.bunifu_Licensing_Item11.API_KEY = "YOUR_API_KEY";
            this.bunifu_Licensing_Item11.APP_NAME = "Bunifu UI";
            this.bunifu_Licensing_Item11.APP_VERSION = "1.5.4";
            this.bunifu_Licensing_Item11.Delay = 100;
            this.bunifu_Licensing_Item11.HeaderBackColor = System.Drawing.Color.Purple;
            this.bunifu_Licensing_Item11.HeaderForeColor = System.Drawing.Color.White;
            this.bunifu_Licensing_Item11.Icon = null;
            this.bunifu_Licensing_Item11.LOGO = null;
            this.bunifu_Licensing_Item11.RUNTIME = false;
            this.bunifu_Licensing_Item11.ServiceTimeout = 6000;
        }
    }
}
