/*
 * Talks to the licensing web service. Init stores the license key. Activate posts device and
 * contact details to the activate endpoint; on code 200 it writes an encrypted LicenseObject to
 * Globals.PATH and marks the process verified. Check posts the device id from a background thread,
 * and on code 401 it stops the service timer and deletes the file. Server messages land in
 * Globals.LAST_ERROR, while transport and parse errors are swallowed. The other helpers parse
 * server dates and check the shape of e-mail and key input.
 */
using Bunifu.Framework.Lib;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Threading;

namespace Bunifu.Framework
{
    public class License
    {
        /// <summary>
        /// Shared static state: Activate uses whatever Init last stored, and Check overwrites it
        /// with the key of the license being checked.
        /// </summary>
        private static string _license = "";
        public enum UserType
        {
            individual = 0,
            corporate = 1
        }
        public static void Init(string LICENSE_KEY)
        {
            _license = LICENSE_KEY;
        }
        internal static void Activate(string PRODUCT_VERSION, string EMAIL, string PHONE, UserType TYPE)
        {
            Globals.API_KEY = "YOUR_API_KEY";
            // The address is the service base followed by the API key and the current license key
            // as path segments.
            string API_URL = "https://api.licensing.example/" + Globals.API_KEY + "/" + _license;

            try
            {
                JObject json = new JObject();
                json.Add("device_uid", GetUniqueID.Value());
                json.Add("device_name", Environment.UserDomainName);
                json.Add("platform", GetUniqueID.GetOsName());
                json.Add("product_version", PRODUCT_VERSION);
                json.Add("email", EMAIL);
                json.Add("phone", PHONE);
                json.Add("type", TYPE.ToString());
                // Month and day are not zero-padded, so month 3 and day 9 are sent as year-3-9
                // rather than year-03-09.
                json.Add("sys_date", DateTime.Today.Year + "-" + DateTime.Today.Month + "-" + DateTime.Now.Day);

                JObject resp = JObject.Parse(RestAPI.POST(API_URL + "/activate/", json.ToString()));
                Globals.RESPONSE = resp;
                if (resp["code"].ToString() == "200")
                {

                    // Expiry is start_date plus days, so a 30-day license expires 30 days after
                    // its start date. An unparseable start date yields DateTime.MinValue rather
                    // than an error.
                    LicenseObject lobj = new LicenseObject()
                    {
                        days = int.Parse(resp["data"]["days"].ToString()),
                        start_date = ParseDate(resp["data"]["start_date"].ToString()),
                        expiry = ParseDate(resp["data"]["start_date"].ToString()).AddDays(int.Parse(resp["data"]["days"].ToString()))
                    ,
                        uid = json["device_uid"].ToString(),
                        Salt = Globals.LOGO,
                        license_key = _license
                    };
                    // VERIFIED is set only if this write returns without throwing; a throw skips
                    // straight to the empty catch.
                    BunifuEncrypt.GenerateLicense(Globals.PATH, lobj, false);

                    Globals.VERIFIED = true;

                }
                else
                {
                    // A rejected activation removes any existing license file, and a failure to
                    // delete it is ignored.
                    try
                    {
                        File.Delete(Globals.PATH);
                    }
                    catch (Exception)
                    {

                    }

                    Globals.VERIFIED = false;
                    Globals.LAST_ERROR = resp["message"].ToString();
                }
            }
            catch (Exception )
            {

            }
        }
        /// <summary>
        /// Accepts only the yyyy-MM-dd format in invariant culture. On failure TryParseExact leaves
        /// DateTime.MinValue, which is returned silently.
        /// </summary>
        public static DateTime ParseDate(string dateString)
        {
            var format = "yyyy-MM-dd";

            DateTime.TryParseExact(dateString, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime dateValue);
            return dateValue;
        }

        /// <summary>
        /// The URL is built after the thread calls Init, so the check uses the given license's key.
        /// </summary>
        public static void Check(LicenseObject License, System.Windows.Forms.Timer service)
        {
            Globals.API_KEY = "YOUR_API_KEY";
            // The POST runs off the calling thread, so this method returns before the server
            // answers.
            new Thread(() =>
            {
                JObject json = new JObject();
                json.Add("device_uid", License.uid);
                Init(License.license_key);
                string API_URL = "https://api.licensing.example/" + Globals.API_KEY + "/" + _license;

                try
                {
                    // A failed POST or parse is swallowed below, and leaves the license in place.
                    JObject resp = JObject.Parse(RestAPI.POST(API_URL + "/check/", json.ToString()));
                    // Only code 401 revokes the license; any other code leaves the file and
                    // VERIFIED unchanged.
                    if (resp["code"].ToString() == "401")
                    {
                        service.Stop();
                        Thread.Sleep(2000);
                        File.Delete(Globals.PATH);
                        Globals.LAST_ERROR = resp["message"].ToString();
                        Globals.VERIFIED = false;
                    }
                }
                catch (Exception )
                {

                }
            }).Start();
        }
        /// <summary>
        /// Only checks that the trimmed text contains both an at sign and a dot, in any order. A
        /// null argument throws.
        /// </summary>
        public static bool IsValidEmailId(string EMAIL)
        {
            if (EMAIL.Trim().Contains("@") && EMAIL.Trim().Contains("."))
                return true;
            return false;
        }
        public static bool IsValidLicense(string LICENSE)
        {
            string A = "00000000-0000-0000-0000-000000";
            string B = "00000000-0000-0000-0000-000000000000";
 
            // A is 30 characters and B is 36, so in effect any key of 30 or more characters
            // passes. A 29-character key fails, and the characters themselves are never checked.
            if (LICENSE.Length == A.Length || LICENSE.Length > 30 || LICENSE.Length == B.Length)
            {
                return true;
            }
            else
                return false;
        }
    }
}
