/*
 * Checks a stored license file. The constructor picks the license path and, depending on RUNTIME
 * and on whether the host executable is devenv.exe, enables tmrInit. Its tick reads the file
 * through BunifuEncrypt.GetLicense. An unreadable or expired license has its file deleted and its
 * reason recorded in Globals.LAST_ERROR. A valid license is published into LicenseStatus and
 * starts tm_service, which passes it to License.Check on every tick. Most properties are thin
 * wrappers over the static Globals, so every instance shares the same settings and verification
 * state.
 */
using Bunifu.Framework.Lib;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Bunifu.Framework
{
    [ToolboxItem(false)]
    internal class Bunifu_Licensing_Item1 : Component
    {
        private bool _runtime;
        private LicenseObject lo;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer tmrInit;
        private System.Windows.Forms.NotifyIcon notifyIcon1;

        public Bunifu_Licensing_Item1()
        {
            InitializeComponent();
        }

        public Bunifu_Licensing_Item1(System.ComponentModel.IContainer container)
        {
            // Globals.PATH is process-wide, so constructing any instance resets the path that
            // other instances and License use.
            Globals.PATH = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
    @"license.blf");

            container.Add(this);
            InitializeComponent();

            // Once VERIFIED has been set, for example by a successful License.Activate, new
            // instances never enable the read timer.
            if (Globals.VERIFIED)
                return;
            if (RUNTIME)
            {
                if (!IsInDesignMode())
                {
                    // On this branch the license file is resolved against the working directory
                    // instead of the roaming application data folder.
                    Globals.PATH = "license.blf";
                    tmrInit.Enabled = true;
                }
            }
            else if (IsInDesignMode())
            {
                Globals.PATH = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
    @"license.blf");
                tmrInit.Enabled = true;
            }
        }

        public static bool IsInDesignMode()
        {
            if (Application.ExecutablePath.IndexOf("devenv.exe", StringComparison.OrdinalIgnoreCase) > -1)
                return true;
            return false;
        }

        public bool RUNTIME
        {
            get
            {
                return _runtime;
            }
            set
            {
                _runtime = value;
            }
        }

        public string API_KEY
        {
            get
            {
                return Globals.API_KEY;
            }
            set
            {
                Globals.API_KEY = value;
            }
        }

        public Image LOGO
        {
            get
            {
                return Globals.LOGO;
            }
            set
            {
                Globals.LOGO = value;
            }
        }

        public string APP_NAME
        {
            get
            {
                return Globals.APP_NAME;
            }
            set
            {
                Globals.APP_NAME = value;
            }
        }
        /// <summary>
        /// Milliseconds before the one-shot license read; BunifuFonts sets 100.
        /// </summary>
        public int Delay
        {
            get
            {
                return tmrInit.Interval;
            }
            set
            {
                tmrInit.Interval = value;
            }
        }

        /// <summary>
        /// Milliseconds between License.Check calls. InitializeComponent sets 60000, and
        /// BunifuFonts then overrides it with 6000.
        /// </summary>
        public int ServiceTimeout
        {
            get
            {
                return tm_service.Interval;
            }
            set
            {
                tm_service.Interval = value;
            }
        }

        public string APP_VERSION
        {
            get
            {
                return Globals.APP_VERSION;
            }
            set
            {
                Globals.APP_VERSION = value;
            }
        }
        public Color HeaderBackColor
        {
            get
            {
                return Globals.HeaderColor;
            }
            set
            {
                Globals.HeaderColor = value;
            }
        }

        public Color HeaderForeColor
        {
            get
            {
                return Globals.HeaderForeColor;
            }
            set
            {
                Globals.HeaderForeColor = value;
            }
        }

        /// <summary>
        /// Setting this also gives the tray icon to notifyIcon1, which shows the expiry balloon.
        /// </summary>
        public Icon Icon
        {
            get
            {
                return Globals.Icon;
            }
            set
            {
                notifyIcon1.Icon = Globals.Icon = value;
            }
        }

        /// <summary>
        /// Created in InitializeComponent, so ServiceTimeout relies on that having run first.
        /// </summary>
        public System.Windows.Forms.Timer tm_service;

        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped first, so the file is read once per enable rather than on
                // every interval.
                this.tmrInit.Stop();
                FileInfo fi = new FileInfo(Globals.PATH);
                // An empty file is treated the same as a missing one and falls through to "License
                // not installed".
                if (fi.Exists && fi.Length > 0)
                {
                    try
                    {
                        lo = BunifuEncrypt.GetLicense(fi.FullName);
                    }
                    catch (Exception)
                    {
                        // Only the first unreadable file is deleted and reported. Once SHOWN is
                        // set, later failures return without changing any state.
                        if (!Globals.SHOWN)
                        {
                            Globals.SHOWN = true;
                            if ((File.Exists(Globals.PATH)))
                                File.Delete(Globals.PATH);
                            Globals.LAST_ERROR = "License tampered, Contact support";
                            Globals.VERIFIED = false;
                        }
                        return;
                    }
                    // Expiry is compared with local time. Deleting the file means the next read
                    // reports the license as not installed.
                    if (DateTime.Now > lo.expiry)
                    {
                        File.Delete(Globals.PATH);
                        Globals.LAST_ERROR = "Expired at " + lo.expiry.ToLongDateString();
                        Globals.VERIFIED = false;
                        return;
                    }
                    LicenseStatus.Expiry = lo.expiry;
                    // This is a fractional count. An expiry two and a half days away gives 2.5,
                    // which is under 10, so the balloon shows "2.5 days".
                    LicenseStatus.REMAINING_DAYS = (lo.expiry - DateTime.Now).TotalDays;
                    LicenseStatus.LIC = lo;
                    if (LicenseStatus.REMAINING_DAYS < 10)
                    {
                        notifyIcon1.ShowBalloonTip(3000, APP_NAME, this.APP_NAME + " Will expire in " + LicenseStatus.REMAINING_DAYS + " days.", ToolTipIcon.Warning);
                    }
                    // The service timer starts only after an unexpired license is stored in
                    // LicenseStatus.LIC, which is the value tm_service_Tick sends.
                    tm_service.Start();
                    return;
                }
                // SHOWN keeps an earlier tamper message from being overwritten.
                if (!Globals.SHOWN)
                {
                    Globals.LAST_ERROR = "License not installed";
                    Globals.VERIFIED = false;
                }
            }
            catch (Exception)
            {
            }
        }

        private void tm_service_Tick(object sender, EventArgs e)
        {
            // License.Check does its work on its own thread and stops this timer itself when the
            // server answers 401.
            License.Check(LicenseStatus.LIC, tm_service);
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
            this.tmrInit = new System.Windows.Forms.Timer(this.components);
            this.tm_service = new System.Windows.Forms.Timer(this.components);
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.tmrInit.Tick += new System.EventHandler(this.timer1_Tick);
            this.tm_service.Interval = 60000;
            this.tm_service.Tick += new System.EventHandler(this.tm_service_Tick);
            this.notifyIcon1.Text = "notifyIcon1";
        }
    }

    /// <summary>
    /// Process-wide state shared by the licensing component and License: the settings from the
    /// designer properties, the license file path, the last server response and the outcome of
    /// verification.
    /// </summary>
    internal static class Globals
    {
        internal static JObject RESPONSE;
        public static string LAST_ERROR { get; internal set; }
        internal static bool VERIFIED = false;
        internal static string PATH = "";
        internal static bool SHOWN = false;
        internal static string API_KEY = null;
        internal static string APP_NAME;
        internal static string APP_VERSION = null;
        internal static Image LOGO = null;
        internal static Color HeaderColor;
        internal static Color HeaderForeColor;
        internal static Icon Icon = null;
        public static bool SESSION = false;
    }

    /// <summary>
    /// Filled only when a read finds an unexpired license, so LIC stays null until then.
    /// </summary>
    internal static class LicenseStatus
    {
        public static double REMAINING_DAYS;
        public static DateTime Expiry;
        public static LicenseObject LIC;
    }
}
