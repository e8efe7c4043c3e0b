/*
 * Runs a small HTTP server on a free loopback port for the tests, answering GET requests from the
 * Feeds table and POST requests with a SOAP envelope built from AdAnswer. The constructor picks
 * the port and starts a background thread that runs Serve until Dispose closes the listener. Tests
 * build feed text with Rss and Item, fill Feeds and AdAnswer before rendering, and read AdRequest
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;

namespace FreeRssMuncherTests
{
    // Serves the tests' feeds on 127.0.0.1: Feeds maps a path to its text, any other path answers 404.
    // A POST is the ad service's SOAP call: it is kept in AdRequest and answered with AdAnswer, if set.
    class FeedServer : IDisposable
    {
        private HttpListener listener = new HttpListener();

        public Dictionary<string, string> Feeds = new Dictionary<string, string>();

        public string Url;

        public string AdAnswer;

        public string AdRequest;

        public FeedServer()
        {
            // Port 0 lets the system pick a free port; the probe is stopped at once so the
            // HttpListener can then bind that same port under Url.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();

            listener.Prefixes.Add(Url);
            listener.Start();
            // As a background thread it does not keep the test process alive; it ends when Dispose
            // closes the listener.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static string Rss(params string[] items)
        {
            return "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>Feed</title><link>http://127.0.0.1/</link>"
                + string.Join("", items) + "</channel></rss>";
        }

        public static string Item(string title, string link, string pubDate)
        {
            // Title and link are XML-escaped, so "a & b" is stored as "a &amp; b" and the reader
            // gets "a & b" back; pubDate goes in as given.
            return "<item><title>" + SecurityElement.Escape(title) + "</title><link>" + SecurityElement.Escape(link)
                + "</link><pubDate>" + pubDate + "</pubDate></item>";
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch
                {
                    // GetContext throws once Dispose has closed the listener, and returning here
                    // ends the thread.
                    return;
                }

                string text;
                Feeds.TryGetValue(context.Request.Url.AbsolutePath, out text);
                // A POST with no AdAnswer falls through to the path lookup, so it gets 404 unless
                // its path is in Feeds.
                if (context.Request.HttpMethod == "POST" && AdAnswer != null)
                {
                    AdRequest = new StreamReader(context.Request.InputStream).ReadToEnd();
                    // AdAnswer is escaped inside the result element, so any markup in it reaches
                    // the client as text, not as XML elements.
                    text = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                        + "<GetAdHTMLResponse xmlns=\"http://galrinor.com/\"><GetAdHTMLResult>" + SecurityElement.Escape(AdAnswer)
                        + "</GetAdHTMLResult></GetAdHTMLResponse></soap:Body></soap:Envelope>";
                }
                if (text == null)
                {
                    context.Response.StatusCode = 404;
                    text = "not found";
                }

                byte[] body = Encoding.UTF8.GetBytes(text);
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
