// Stand-in for the licence server, which can't be had here. It always refuses: every POST to
// <API_KEY>/<key>/activate/ or .../check/ gets {"code": 401, "message": "..."} naming the key.
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace LicensingServer
{
    public static class LicensingServer
    {
        /// <summary>
        /// Usage: LicensingServer.exe PORT. Serves http://127.0.0.1:PORT/ until it is ended.
        /// </summary>
        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("Licence server stand-in on http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(int port)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                    Answer(listener.GetContext());
            }) { IsBackground = true }.Start();
        }

        private static void Answer(HttpListenerContext context)
        {
            Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath);
            string[] parts = context.Request.Url.AbsolutePath.Split('/');
            if (context.Request.HttpMethod != "POST" || parts.Length != 5 || (parts[3] != "activate" && parts[3] != "check"))
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            JObject reply = new JObject();
            reply.Add("code", 401);
            reply.Add("message", "License key '" + Uri.UnescapeDataString(parts[2]) + "' is not recognised");
            byte[] body = Encoding.UTF8.GetBytes(reply.ToString());
            context.Response.ContentType = "application/json";
            context.Response.Close(body, false);
        }
    }
}
