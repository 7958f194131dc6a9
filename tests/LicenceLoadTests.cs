/*
 * Tests how the licensing item's timer tick loads the file at Globals.PATH. The tick is driven by
 * reflection. The tests cover each case: a missing or zero-byte file gives "License not
 * installed". A tampered file is deleted and reported only the first time in a process. An expired
 * licence is deleted, reported with its expiry date and clears VERIFIED. The tests also check that
 * BunifuEncrypt reads back what it wrote and fails without the entropy file.
 */
using Bunifu.Framework;
using Bunifu.Framework.Lib;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using Xunit;

namespace WindowsFormsControlLibrary1.Tests
{
    public class LicenceLoadTests : LicensingTest
    {
        /// <summary>
        /// A fixed start in the past means the licence built from it has already expired, 30 days
        /// later, whenever the test runs.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2020, 1, 10);

        private static LicenseObject PastLicence()
        {
            return new LicenseObject { uid = "AABBCCDDEEFF", license_key = "KEY-PAST", start_date = Start, expiry = Start.AddDays(30), days = 30 };
        }

        private static void Tick()
        {
            // timer1_Tick is a private instance handler, so it is called through reflection with a
            // null sender on a fresh item.
            typeof(Bunifu_Licensing_Item1).GetMethod("timer1_Tick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new Bunifu_Licensing_Item1(), new object[] { null, EventArgs.Empty });
        }

        [Fact]
        public void BunifuFonts_sets_up_its_licensing_item()
        {
            new BunifuFonts(new Container());
            // Constructing BunifuFonts sets these Globals as a side effect.
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "license.blf"), Globals.PATH);
            Assert.Equal("Bunifu UI", Globals.APP_NAME);
            Assert.Equal(Color.Purple, Globals.HeaderColor);
        }

        [Fact]
        public void Load_reports_a_missing_or_empty_file_as_not_installed()
        {
            Tick();
            Assert.Equal("License not installed", Globals.LAST_ERROR);
            // A zero-byte file is reported exactly as a missing one.
            File.WriteAllBytes(path, new byte[0]);
            Globals.LAST_ERROR = null;
            Tick();
            Assert.Equal("License not installed", Globals.LAST_ERROR);
        }

        [Fact]
        public void Load_deletes_a_tampered_file_once_a_process()
        {
            BunifuEncrypt.GenerateLicense(path, PastLicence(), false);
            byte[] cipher = File.ReadAllBytes(path);
            // Flipping one byte in the middle of the protected data makes it fail to unprotect.
            cipher[cipher.Length / 2] ^= 0xFF;
            File.WriteAllBytes(path, cipher);
            Tick();
            Assert.False(File.Exists(path));
            Assert.Equal("License tampered, Contact support", Globals.LAST_ERROR);

            // The same tampered bytes a second time in the process leave the file in place and set
            // no error, so the delete-and-report step does not repeat.
            File.WriteAllBytes(path, cipher);
            Globals.LAST_ERROR = null;
            Tick();
            Assert.True(File.Exists(path));
            Assert.Null(Globals.LAST_ERROR);
        }

        [Fact]
        public void Load_deletes_an_expired_file()
        {
            // VERIFIED starts true so the test can show that loading an expired licence clears it.
            Globals.VERIFIED = true;
            BunifuEncrypt.GenerateLicense(path, PastLicence(), false);
            Tick();
            Assert.False(File.Exists(path));
            Assert.Equal("Expired at " + Start.AddDays(30).ToLongDateString(), Globals.LAST_ERROR);
            Assert.False(Globals.VERIFIED);
        }

        [Fact]
        public void Licence_file_reads_back_what_was_written_and_needs_its_entropy()
        {
            BunifuEncrypt.GenerateLicense(path, PastLicence(), false);
            LicenseObject read = BunifuEncrypt.GetLicense(path);
            // The licences are compared through ToString, which gives the JSON of their fields.
            Assert.Equal(PastLicence().ToString(), read.ToString());
            // Without its entropy file the protected license file cannot be read.
            File.Delete(path + ".entropy");
            Assert.ThrowsAny<Exception>(() => BunifuEncrypt.GetLicense(path));
        }
    }
}
