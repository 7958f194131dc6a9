using System.Net;
using System.Text;

namespace Bunifu.Framework.Lib
{
    internal static class RestAPI
    {
        /// <summary>
        /// Posts the JSON text and returns the response body.
        /// </summary>
        internal static string POST(string url, string json)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                return client.UploadString(url, json);
            }
        }
    }
}
