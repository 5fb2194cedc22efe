// Stand-in for the network camera, a device this machine lacks. It answers the camera's HTTP CGI
// (xaccma.cgi) on 127.0.0.1 so that SXController's own code can run: Set<X> stores a value,
// Get<X> gives it back. It moves no lens and makes no picture.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Threading;

namespace CameraStandIn
{
    public class Camera
    {
        private readonly HttpListener _listener = new HttpListener();
        // The Authorization header that HTTP Basic sends for the camera's account.
        private readonly string _authorization;

        /// <summary>
        /// The values the program has set, by name without "Set" (e.g. "BLC").
        /// </summary>
        public ConcurrentDictionary<string, string> Values { get; } = new ConcurrentDictionary<string, string>();

        public Camera(int port, string userName, string password)
        {
            _authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                if (context.Request.Headers["Authorization"] != _authorization)
                {
                    context.Response.StatusCode = 401;
                    context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"camera\"");
                    context.Response.Close();
                    continue;
                }
                Reply(context.Response, Answer(context.Request));
            }
        }

        /// <summary>
        /// Returns the reply's value, or null for result NG.
        /// </summary>
        private string Answer(HttpListenerRequest request)
        {
            string cmd = request.QueryString["cmd"]?.Trim('"') ?? "";
            string arg = request.QueryString["arg"]?.Trim('"') ?? "";
            Console.WriteLine(cmd + " " + arg);
            if (request.Url.AbsolutePath != "/xaccma.cgi" || cmd.Length <= 3)
            {
                return null;
            }
            string name = cmd.Substring(3);
            if (cmd.StartsWith("Set"))
            {
                Values[name] = arg;
                return arg;
            }
            if (cmd.StartsWith("Get") && Values.TryGetValue(name, out string value))
            {
                return value;
            }
            return null;
        }

        private static void Reply(HttpListenerResponse response, string value)
        {
            string xml = value == null
                ? "<ccma><output><result>NG</result></output></ccma>"
                : "<ccma><output><result>OK</result><operation><argument><value>" + value + "</value></argument></operation></output></ccma>";
            byte[] body = Encoding.UTF8.GetBytes(xml);
            response.ContentType = "text/xml; charset=utf-8";
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
