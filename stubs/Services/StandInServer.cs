// Shared plumbing of the stand-in servers in this folder: an HttpListener on 127.0.0.1 that hands
// each request to the subclass, plus helpers to read the body and write a reply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public abstract class StandInServer
    {
        private readonly HttpListener listener = new HttpListener();
        private Thread thread;
        public readonly int Port;
        // "METHOD /raw/url" of every request received, in order.
        public readonly List<string> Requests = new List<string>();

        protected StandInServer(int port)
        {
            Port = port;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public string Address
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Loop);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                // The lock makes each request wait for the one before it, whereas a real service
                // serves clients at the same time. A slow or stuck handler therefore holds up
                // every later request.
                lock (this)
                {
                    Requests.Add(context.Request.HttpMethod + " " + context.Request.RawUrl);
                    Handle(context);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(GetType().Name + ": " + e);
                try
                {
                    // Any exception becomes a plain-text 500 carrying its message, not the error
                    // format of the imitated service.
                    Reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Called for every request, one at a time.
        /// </summary>
        protected abstract void Handle(HttpListenerContext context);

        /// <summary>
        /// The path without the query, with %2F and the other escapes decoded, without the
        /// leading slash.
        /// </summary>
        protected static string PathOf(HttpListenerRequest request)
        {
            string raw = request.RawUrl;
            int query = raw.IndexOf('?');
            if (query >= 0)
            {
                raw = raw.Substring(0, query);
            }
            return Uri.UnescapeDataString(raw).TrimStart('/');
        }

        protected static byte[] ReadBody(HttpListenerRequest request)
        {
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        protected static JObject ReadJson(HttpListenerRequest request)
        {
            string text = Encoding.UTF8.GetString(ReadBody(request));
            return text.Trim().Length > 0 ? ParseJson(text) : new JObject();
        }

        /// <summary>
        /// Dates stay strings, as the client's records keep them.
        /// </summary>
        protected static JObject ParseJson(string text)
        {
            var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None };
            return JObject.Load(reader);
        }

        protected static void Reply(HttpListenerContext context, int status, string contentType, byte[] body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        protected static void ReplyJson(HttpListenerContext context, int status, JToken json)
        {
            Reply(context, status, "application/json", Encoding.UTF8.GetBytes(json.ToString(Formatting.None)));
        }
    }
}
