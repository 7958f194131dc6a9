using Bunifu.Core;
using Bunifu.Framework;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace WindowsFormsControlLibrary1.Tests
{
    public class LicenceServerTests : LicensingTest
    {
        /// <summary>
        /// At 36 characters this key passes IsValidLicense, which needs more than 29.
        /// </summary>
        private const string Key = "ABCDEFGH-1234-5678-9ABC-DEF012345678";

        /// <summary>
        /// Polls every 100 ms for up to 15 seconds and returns either way; the assertions that
        /// follow decide the outcome.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 15000)
                Thread.Sleep(100);
        }

        [Fact]
        public void Activate_refused_deletes_the_file_and_keeps_the_message()
        {
            // A file is present beforehand, so the test can show that a refused activation deletes
            // it.
            File.WriteAllText(path, "old");
            License.Init(Key);
            License.Activate("1.5.4", "dev@example.org", "5550100", License.UserType.corporate);
            Assert.False(Globals.VERIFIED);
            Assert.False(File.Exists(path));
            Assert.Equal("License key '" + Key + "' is not recognised", Globals.LAST_ERROR);
        }

        [Fact]
        public void Check_refused_revokes_with_the_given_licence_key()
        {
            File.WriteAllText(path, "installed");
            Globals.VERIFIED = true;
            // This timer stands in for the licensing service that Check must stop on refusal.
            System.Windows.Forms.Timer service = new System.Windows.Forms.Timer();
            service.Start();
            // Init uses a different key, so the expected message proves that Check sends the
            // licence object's key.
            License.Init("ANOTHER-KEY");
            License.Check(new LicenseObject { uid = "AABBCCDDEEFF", license_key = Key }, service);
            // Check finishes in the background, hence the wait for LAST_ERROR to be set.
            WaitFor(() => Globals.LAST_ERROR != null);
            Assert.Equal("License key '" + Key + "' is not recognised", Globals.LAST_ERROR);
            Assert.False(service.Enabled);
            Assert.False(File.Exists(path));
            Assert.False(Globals.VERIFIED);
        }

        [Fact]
        public void Check_without_a_server_leaves_the_licence_in_place()
        {
            // FreePort closes its probe, so nothing listens on this port and the request fails to
            // connect.
            Environment.SetEnvironmentVariable("LICENSE_SERVER", "http://127.0.0.1:" + FreePort() + "/");
            File.WriteAllText(path, "installed");
            Globals.VERIFIED = true;
            System.Windows.Forms.Timer service = new System.Windows.Forms.Timer();
            service.Start();
            License.Check(new LicenseObject { license_key = Key }, service);
            // There is no state change to poll for, so the test waits a fixed 3 seconds before
            // asserting that nothing changed.
            Thread.Sleep(3000);
            Assert.True(service.Enabled);
            Assert.True(File.Exists(path));
            Assert.True(Globals.VERIFIED);
            Assert.Null(Globals.LAST_ERROR);
        }

        [Fact]
        public void Dialog_does_not_open_while_a_licence_is_in_force()
        {
            // The first call returns because of VERIFIED and the second because the file exists.
            // SESSION stays false, which shows the guard runs before SESSION is set and that no
            // modal dialog blocks the test.
            Globals.VERIFIED = true;
            Auth.InitializeComponent("Product");
            Globals.VERIFIED = false;
            File.WriteAllText(path, "installed");
            Auth.InitializeComponent("Product");
            Assert.False(Globals.SESSION);
        }

        [Fact]
        public void Dialog_rejects_bad_input_and_shows_the_server_refusal()
        {
            // The constructor is called directly, bypassing the static guard, so the dialog opens
            // whatever Globals hold.
            using (Auth auth = new Auth("Product"))
            {
                auth.Show();
                // Controls[name] finds the dialog's top-level controls by the Name given in its
                // layout code.
                Control status = auth.Controls["lblStatus"];
                Button activate = (Button)auth.Controls["btnActivate"];
                // "short" fails the key check, which comes before the email check.
                auth.Controls["txtKey"].Text = "short";
                auth.Controls["txtEmail"].Text = "dev@example.org";
                activate.PerformClick();
                Assert.Equal("Invalid license key", status.Text);
                auth.Controls["txtKey"].Text = Key;
                auth.Controls["txtEmail"].Text = "dev-at-example";
                activate.PerformClick();
                Assert.Equal("Invalid email", status.Text);
                // RESPONSE is still null, so neither rejected input led to a server exchange.
                Assert.Null(Globals.RESPONSE);

                auth.Controls["txtEmail"].Text = "dev@example.org";
                activate.PerformClick();
                Assert.Equal("License key '" + Key + "' is not recognised", status.Text);
                // After the refusal VERIFIED stays false, so the dialog stays open and shows the
                // message.
                Assert.True(auth.Visible);
            }
        }
    }
}
