/*
 * Tests License's static input helpers and LicenseObject.ToString, which need no Globals reset and
 * no server.
 */
using Bunifu.Framework;
using Newtonsoft.Json.Linq;
using System;
using Xunit;

namespace WindowsFormsControlLibrary1.Tests
{
    public class PublicCallsTests
    {
        [Fact]
        public void ParseDate_reads_only_yyyy_MM_dd()
        {
            Assert.Equal(new DateTime(2024, 1, 10), License.ParseDate("2024-01-10"));
            // Only the exact yyyy-MM-dd form parses; an unpadded month, like any other unreadable
            // text, gives DateTime.MinValue rather than throwing.
            Assert.Equal(DateTime.MinValue, License.ParseDate("2024-1-10"));
            Assert.Equal(DateTime.MinValue, License.ParseDate("not a date"));
        }

        [Fact]
        public void IsValidEmailId_needs_an_at_and_a_dot()
        {
            // Surrounding spaces are accepted.
            Assert.True(License.IsValidEmailId(" dev@example.org "));
            Assert.False(License.IsValidEmailId("dev@example"));
            Assert.False(License.IsValidEmailId("example.org"));
        }

        [Fact]
        public void IsValidLicense_needs_more_than_29_characters()
        {
            // 30 characters pass and 29 fail, whatever the characters are.
            Assert.True(License.IsValidLicense("00000000-0000-0000-0000-000000"));
            Assert.True(License.IsValidLicense("00000000-0000-0000-0000-000000000000"));
            Assert.False(License.IsValidLicense("00000000-0000-0000-0000-00000"));
        }

        [Fact]
        public void LicenseObject_ToString_is_json_of_its_fields()
        {
            // ToString gives a JSON object whose properties are named after the fields.
            JObject json = JObject.Parse(new LicenseObject { uid = "U", license_key = "K", days = 30 }.ToString());
            Assert.Equal("K", json["license_key"].ToString());
            Assert.Equal("U", json["uid"].ToString());
            Assert.Equal(30, (int)json["days"]);
        }
    }
}
