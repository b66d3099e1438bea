// Stand-ins, on 127.0.0.1, for the three servers that TFT calls and that can't be reached here:
// - the time service: /api/timezone/Etc/UTC answers this machine's current UTC time;
// - the link shortener, an ad service, so a plain stand-in: /api?api=TOKEN&url=URL answers a
//   short address on this server that redirects to URL; it never reads the key in URL;
// - the latest release: a path ending in /releases/latest answers the newest release of a list
//   file, one "tag_name html_url" a line, newest last.
// Usage: mono Stubs.exe PORT [RELEASES_FILE]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace Stubs
{
    public static class StubServer
    {
        static readonly List<string> shortened = new List<string>();

        static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args.Length > 1 ? args[1] : "releases.txt");
            Console.WriteLine("Stand-ins listening on http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(int port, string releasesFile)
        {
            string prefix = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    Answer(context, prefix, releasesFile);
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Answer(HttpListenerContext context, string prefix, string releasesFile)
        {
            HttpListenerResponse response = context.Response;
            string path = context.Request.Url.AbsolutePath;
            string rawUrl = context.Request.RawUrl;
            object body = null;
            if (path == "/api/timezone/Etc/UTC")
            {
                body = new { utc_datetime = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.ffffff'+00:00'") };
            }
            else if (path == "/api")
            {
                // The address is sent unencoded, so everything after "url=" is taken as it is.
                int at = rawUrl.IndexOf("url=");
                string url = at < 0 ? "" : rawUrl.Substring(at + 4);
                if (string.IsNullOrEmpty(HttpUtility.ParseQueryString(context.Request.Url.Query)["api"]) || url == "")
                {
                    body = new { status = "error" };
                }
                else
                {
                    lock (shortened)
                    {
                        shortened.Add(url);
                        body = new { status = "success", shortenedUrl = prefix + "s/" + (shortened.Count - 1) };
                    }
                }
            }
            else if (path.EndsWith("/releases/latest"))
            {
                string[] newest = File.ReadAllLines(releasesFile).Where(line => line.Trim() != "")
                    .Select(line => line.Trim().Split(' ')).LastOrDefault();
                if (newest != null)
                {
                    body = new { tag_name = newest[0], html_url = newest[newest.Length - 1] };
                }
            }
            else if (path.StartsWith("/s/") && int.TryParse(path.Substring(3), out int id) && id < shortened.Count)
            {
                response.Redirect(shortened[id]);
            }

            if (body != null)
            {
                byte[] json = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(body));
                response.ContentType = "application/json";
                response.OutputStream.Write(json, 0, json.Length);
            }
            else if (response.StatusCode != 302)
            {
                response.StatusCode = 404;
            }
            response.Close();
        }
    }
}
