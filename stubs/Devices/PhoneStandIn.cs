// Stand-in for the phone app's WiFi sync server: the HTTP routes WifiSyncManager calls, on
// 127.0.0.1, published as "_islips._tcp." through the ZeroconfService stand-in.
// GET /version, GET /datatodesktop.json (the phone's slips file), and POST /datatoislips.json,
// /datatoislips.gz and /msgstoislips.json (multipart uploads, saved under receivedFolder).
// As a phone does, it sends its slips once: after the desktop's data for the slips' database has
// been uploaded (demo data is another's), the slips it last served are synced, and it serves them
// again only when the slips file is written again.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using ZeroconfService;

namespace Stubs
{
    public class PhoneStandIn
    {
        public const string ServiceType = "_islips._tcp.";

        public string Version = "3.1";
        /// <summary>
        /// File names of the uploads received so far, in order, each added once the file is saved.
        /// </summary>
        public string[] ReceivedFiles
        {
            get { lock (received) return received.ToArray(); }
        }

        List<string> received = new List<string>();

        int port;
        string slipsFile;
        string receivedFolder;
        string deviceName;
        // Last write times of the slips file when it was last served and when its slips were synced.
        DateTime servedWrite, syncedWrite;
        string servedDatabaseId;
        HttpListener listener;
        NetService service;

        public PhoneStandIn(int port, string slipsFile, string receivedFolder, string deviceName)
        {
            this.port = port;
            this.slipsFile = slipsFile;
            this.receivedFolder = receivedFolder;
            this.deviceName = deviceName;
        }

        public string Address
        {
            get { return "127.0.0.1:" + port; }
        }

        public void Start()
        {
            Directory.CreateDirectory(receivedFolder);
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();

            service = new NetService("", ServiceType, deviceName, port);
            service.Publish();
        }

        public void Stop()
        {
            if (service != null)
            {
                service.Stop();
                service = null;
            }
            if (listener != null)
            {
                listener.Close();
                listener = null;
            }
        }

        void Serve()
        {
            HttpListener current = listener;
            while (current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = current.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Phone stand-in: " + e.Message);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string method = context.Request.HttpMethod;
            HttpListenerResponse response = context.Response;
            response.KeepAlive = false;

            if (method == "GET" && path == "/version")
            {
                Reply(response, 200, "application/json", "{\"version\": \"" + Version + "\"}");
            }
            else if (method == "GET" && path == "/datatodesktop.json")
            {
                if (File.Exists(slipsFile))
                {
                    servedWrite = File.GetLastWriteTimeUtc(slipsFile);
                    string slips = File.ReadAllText(slipsFile);
                    JToken databaseInfo = JObject.Parse(slips)["DBINFO"];
                    servedDatabaseId = (string) databaseInfo["DBID"];
                    if (servedWrite == syncedWrite)
                        slips = new JObject(new JProperty("DBINFO", databaseInfo), new JProperty("SLIPS", new JArray())).ToString();
                    Reply(response, 200, "application/json", slips);
                }
                else
                    Reply(response, 404, "text/plain", "no slips file");
            }
            else if (method == "POST" && (path == "/datatoislips.json" || path == "/datatoislips.gz" || path == "/msgstoislips.json"))
            {
                string fileName = path.Substring(1);
                byte[] body;
                using (MemoryStream memory = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(memory);
                    body = memory.ToArray();
                }
                byte[] file = FilePart(body, context.Request.ContentType);
                File.WriteAllBytes(Path.Combine(receivedFolder, fileName), file);
                if (fileName != "msgstoislips.json")
                {
                    Stream data = new MemoryStream(file);
                    if (fileName.EndsWith(".gz"))
                        data = new GZipStream(data, CompressionMode.Decompress);
                    if ((string) JObject.Parse(new StreamReader(data).ReadToEnd())["GENERAL"]["DBID"] == servedDatabaseId)
                        syncedWrite = servedWrite;
                }
                lock (received)
                {
                    received.Add(fileName);
                }
                Reply(response, 200, "text/plain", "OK");
            }
            else
            {
                Reply(response, 404, "text/plain", "not found");
            }
        }

        static void Reply(HttpListenerResponse response, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// The content of the first part of a multipart/form-data body: after the part's blank
        /// line, up to the "\r\n--boundary" that follows.
        /// </summary>
        static byte[] FilePart(byte[] body, string contentType)
        {
            string boundary = contentType.Substring(contentType.IndexOf("boundary=") + "boundary=".Length).Trim('"');
            int start = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), 0) + 4;
            int end = IndexOf(body, Encoding.ASCII.GetBytes("\r\n--" + boundary), start);
            byte[] part = new byte[end - start];
            Array.Copy(body, start, part, 0, part.Length);
            return part;
        }

        static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            throw new InvalidDataException("multipart body without the expected separator");
        }
    }
}
