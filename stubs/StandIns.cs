// Stand-ins for the outside servers that Authen.Test calls and that can't be reached here:
// LINE Notify (/api/notify), the maker's authentication server (/authen.php, /logout.php),
// a licence check that always refuses, and the economic-calendar server (/getdata.php).
// One HttpListener serves them on http://127.0.0.1:8787/; Start() points the code's fixed
// addresses at it with WebRequest.RegisterPrefix, so src stays as it is.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
namespace Authen {
    public class StandIns : IWebRequestCreate {
        public class Exchange {
            public string Path, Token, Answer;
            public Dictionary<string, string> Fields = new Dictionary<string, string>();
            public int Status = 200;
        }
        public static readonly List<Exchange> Served = new List<Exchange>();
        public static readonly List<KeyValuePair<string, string>> Delivered = new List<KeyValuePair<string, string>>();
        static readonly (string Country, DayOfWeek Day, TimeSpan Time, string Title)[] Events = {
            ("US", DayOfWeek.Wednesday, new TimeSpan(19, 0, 0), "FOMC Statement"),
            ("US", DayOfWeek.Friday, new TimeSpan(13, 30, 0), "Non-Farm Payrolls"),
            ("JP", DayOfWeek.Tuesday, new TimeSpan(23, 50, 0), "Tankan Survey")
        };
        static HttpListener listener;
        public static void Start() {
            lock (Served) {
                if (listener != null) {
                    return;
                }
                listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:8787/");
                listener.Start();
            }
            foreach (string prefix in new[] { "https://notify-api.line.me/", "http://auth.example/", "http://calendar.example/" }) {
                WebRequest.RegisterPrefix(prefix, new StandIns());
            }
            new Thread(() => { while (true) Serve(listener.GetContext()); }) { IsBackground = true }.Start();
        }
        public WebRequest Create(Uri uri) {
            return WebRequest.CreateDefault(new Uri("http://127.0.0.1:8787" + uri.AbsolutePath));
        }
        static void Serve(HttpListenerContext context) {
            Exchange e = new Exchange { Path = context.Request.Url.AbsolutePath };
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            foreach (string pair in body.Split('&')) {
                string[] field = pair.Split(new[] { '=' }, 2);
                if (field.Length == 2) {
                    e.Fields[WebUtility.UrlDecode(field[0])] = WebUtility.UrlDecode(field[1]);
                }
            }
            string authorization = context.Request.Headers["Authorization"] ?? "";
            e.Token = authorization.StartsWith("Bearer") ? authorization.Substring(6).Trim() : "";
            try {
                e.Answer = Answer(e);
            } catch (Exception err) {
                e.Status = 500;
                e.Answer = err.Message;
            }
            lock (Served) {
                Served.Add(e);
            }
            Console.Error.WriteLine("stand-in " + e.Path + " got " + body + " answered " + e.Status + " " + e.Answer.Replace("\n", "\\n"));
            byte[] answer = Encoding.UTF8.GetBytes(e.Answer);
            context.Response.StatusCode = e.Status;
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }
        static string Answer(Exchange e) {
            string value;
            switch (e.Path) {
                case "/api/notify":
                    // Any non-empty bearer token is accepted here, unlike LINE Notify, which
                    // answers 401 to a token it did not issue.
                    if (e.Token == "") {
                        e.Status = 401;
                        return "{\"status\":401,\"message\":\"Invalid access token\"}";
                    }
                    if (!e.Fields.TryGetValue("message", out value) || value == "") {
                        e.Status = 400;
                        return "{\"status\":400,\"message\":\"message: must not be empty\"}";
                    }
                    lock (Served) {
                        Delivered.Add(new KeyValuePair<string, string>(e.Token, value));
                    }
                    return "{\"status\":200,\"message\":\"ok\"}";
                case "/authen.php":
                    return "\nNO";
                case "/logout.php":
                    return "\nOK";
                case "/getdata.php":
                    if (!e.Fields.TryGetValue("country", out value) || value == "") {
                        e.Status = 400;
                        return "country is empty";
                    }
                    DateTime from = DateTime.ParseExact(e.Fields["datetime"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    return string.Join("||", Events.Where(v => v.Country == value).Select(v => {
                        DateTime at = from.Date.AddDays(((int)v.Day - (int)from.DayOfWeek + 7) % 7) + v.Time;
                        return (At: at < from ? at.AddDays(7) : at, v.Title);
                    }).OrderBy(v => v.At).Select(v => v.At.ToString("yyyy.MM.dd HH:mm", CultureInfo.InvariantCulture) + " " + v.Title));
                default:
                    e.Status = 404;
                    return "not found";
            }
        }
    }
}
