/*
 * Holds one activated license: device id, key, start date, length in days, expiry and an image
 * kept as Salt. It is marked serializable, and ToString renders every field except Salt as JSON,
 * with long date strings.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;

namespace Bunifu.Framework
{
    [Serializable()]
    public class LicenseObject
    {
        public string uid = "";
        public string license_key = "";
        public Image Salt;
        public DateTime start_date;
        public DateTime expiry;
        public int days;
        public string ToString()
        {
            JObject json = new JObject();
            json.Add("start_date", start_date.ToLongDateString());
            json.Add("expiry", expiry.ToLongDateString());
            json.Add("days", days);
            json.Add("uid", uid);
            json.Add("license_key", license_key);
            return json.ToString();
        }
    }
}
