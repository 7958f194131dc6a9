using System;
using System.Net;
using System.Text;

namespace Bunifu.Framework.Lib
{
    internal static class RestAPI
    {
        /// <summary>
        /// Posts the JSON text and returns the response body. When the LICENSE_SERVER environment
        /// variable is set, the request goes to that origin with the path of the given URL.
        /// </summary>
        internal static string POST(string url, string json)
        {
            string server = Environment.GetEnvironmentVariable("LICENSE_SERVER");
            if (!string.IsNullOrEmpty(server))
                url = new Uri(new Uri(server), new Uri(url).PathAndQuery).ToString();
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                return client.UploadString(url, json);
            }
        }
    }
}
