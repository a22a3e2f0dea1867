// Stands in for the Google Calendar data API (v2) and its ClientLogin sign-in, both retired.
// A plain HTTP server on 127.0.0.1 that answers the GData client library (Debian libgdata2.1-cil):
// the sign-in POST, and one calendar's event feed kept in memory (query, insert, update, delete).
// Any path serves the calendar's feed; an entry lives at the feed's path plus "/<number>".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace GoogleCalendarStandIn
{
    public class CalendarServer : IDisposable
    {
        static readonly XNamespace Atom = "http://www.w3.org/2005/Atom", Gd = "http://schemas.google.com/g/2005";
        readonly HttpListener _listener = new HttpListener();
        int _last;

        /// <summary>The calendar's events by number: Atom entries as the client sent them, without id and links.</summary>
        public readonly SortedDictionary<int, XElement> Events = new SortedDictionary<int, XElement>();

        public CalendarServer(int port)
        {
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 18080;
            using (new CalendarServer(port))
            {
                Console.WriteLine("Sign-in: http://127.0.0.1:{0}/accounts/ClientLogin  feed: http://127.0.0.1:{0}/www.google.com/calendar/feeds/default/private/full", port);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>Adds an event to the calendar, as one made on the service's side.</summary>
        public void Add(string title, DateTime start, DateTime end, string where)
        {
            lock (Events)
                Events[++_last] = new XElement(Atom + "entry",
                    new XElement(Atom + "title", title), new XElement(Atom + "content", ""),
                    new XElement(Gd + "when", new XAttribute("startTime", XmlConvert.ToString(start, XmlDateTimeSerializationMode.Local)),
                        new XAttribute("endTime", XmlConvert.ToString(end, XmlDateTimeSerializationMode.Local))),
                    new XElement(Gd + "where", new XAttribute("valueString", where)),
                    new XElement(Gd + "transparency", new XAttribute("value", "http://schemas.google.com/g/2005#event.opaque")));
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext c;
                try { c = _listener.GetContext(); }
                catch (Exception) { return; }
                lock (Events)
                    try
                    {
                        Answer(c.Request, c.Response);
                    }
                    catch (KeyNotFoundException)
                    {
                        c.Response.StatusCode = 404;
                        c.Response.Close();
                    }
            }
        }

        /// <summary>
        /// No request's Authorization header is read here, nor any version check on update or
        /// delete, whereas the Google service refused requests without a valid sign-in token.
        /// </summary>
        void Answer(HttpListenerRequest q, HttpListenerResponse r)
        {
            string path = q.Url.GetLeftPart(UriPartial.Path).TrimEnd('/'), body = new StreamReader(q.InputStream).ReadToEnd();
            string reply;
            int n;
            bool entry = int.TryParse(path.Substring(path.LastIndexOf('/') + 1), out n);
            string feed = entry ? path.Substring(0, path.LastIndexOf('/')) : path;
            // This stub answers a sign-in with fixed tokens whatever the account and password,
            // whereas the Google service checked them and answered 403 when sign-in failed.
            if (path.EndsWith("/ClientLogin"))
            {
                r.ContentType = "text/plain";
                reply = "SID=standin\nLSID=standin\nAuth=standin\n";
            }
            else if (q.HttpMethod == "DELETE")
            {
                Events.Remove(n);
                reply = "";
            }
            else
            {
                if (q.HttpMethod == "POST")
                {
                    n = ++_last;
                    r.StatusCode = 201;
                }
                if (body.Length > 0)
                {
                    XElement sent = XElement.Parse(body);
                    sent.Elements().Where(e => e.Name == Atom + "id" || e.Name == Atom + "link").Remove();
                    Events[n] = sent;
                }
                r.ContentType = "application/atom+xml";
                XElement x = entry || q.HttpMethod != "GET" ? Entry(feed, n) : new XElement(Atom + "feed", Events.Keys.Select(k => Entry(feed, k)));
                reply = x.ToString();
            }
            byte[] b = Encoding.UTF8.GetBytes(reply);
            r.ContentLength64 = b.Length;
            r.OutputStream.Write(b, 0, b.Length);
            r.Close();
        }

        XElement Entry(string feed, int n)
        {
            XElement e = new XElement(Events[n]);
            string url = feed + "/" + n;
            e.AddFirst(new XElement(Atom + "id", url), new XElement(Atom + "link", new XAttribute("rel", "edit"), new XAttribute("type", "application/atom+xml"), new XAttribute("href", url)));
            return e;
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
