// Stand-in for Amazon S3 as AttachmentManager uses it through the AWS SDK (path style, reached
// through AWS_ENDPOINT_URL_S3): GET object, PUT object and DeleteObjects. Objects are files under
// storageFolder/<bucket>/<key>; a bucket name holding a slash (sent as %2F) is simply a deeper
// folder. Signatures are not checked.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Stubs
{
    public class S3StandIn : StandInServer
    {
        private static readonly XNamespace s3 = "http://s3.amazonaws.com/doc/2006-03-01/";
        public readonly string StorageFolder;

        public S3StandIn(int port, string storageFolder) : base(port)
        {
            StorageFolder = Path.GetFullPath(storageFolder);
            Directory.CreateDirectory(StorageFolder);
        }

        /// <summary>
        /// The file that holds the object; "bucket/key" with either part holding slashes.
        /// </summary>
        public string FileFor(string objectPath)
        {
            string relative = objectPath.Trim('/').Replace('/', Path.DirectorySeparatorChar);
            string file = Path.GetFullPath(Path.Combine(StorageFolder, relative));
            if (!file.StartsWith(StorageFolder + Path.DirectorySeparatorChar))
            {
                throw new ArgumentException("Object path leaves the storage folder: " + objectPath);
            }
            return file;
        }

        protected override void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = PathOf(request);
            string method = request.HttpMethod;

            if (method == "POST" && request.Url.Query.TrimStart('?').Split('&').Contains("delete"))
            {
                DeleteObjects(context, path, Encoding.UTF8.GetString(ReadBody(request)));
            }
            else if (method == "GET")
            {
                GetObject(context, path);
            }
            else if (method == "PUT")
            {
                string file = FileFor(path);
                // Here, the first PUT to any bucket creates it, whereas S3 answers NoSuchBucket
                // for a bucket that does not exist.
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                byte[] body = ReadBody(request);
                File.WriteAllBytes(file, body);
                context.Response.Headers["ETag"] = ETag(body);
                Reply(context, 200, "text/plain", new byte[0]);
            }
            else
            {
                // HEAD and every method other than GET, PUT and the delete POST get 405 here,
                // whereas S3 answers HEAD with the object's headers.
                Error(context, 405, "MethodNotAllowed", "The specified method is not allowed against this resource.", path);
            }
        }

        private static string ETag(byte[] body)
        {
            using (var md5 = MD5.Create())
            {
                return "\"" + string.Concat(md5.ComputeHash(body).Select(b => b.ToString("x2"))) + "\"";
            }
        }

        private void GetObject(HttpListenerContext context, string path)
        {
            string file = FileFor(path);
            if (!File.Exists(file))
            {
                Error(context, 404, "NoSuchKey", "The specified key does not exist.", path);
                return;
            }
            byte[] body = File.ReadAllBytes(file);
            string extension = Path.GetExtension(file).ToLowerInvariant();
            context.Response.Headers["ETag"] = ETag(body);
            context.Response.Headers["Last-Modified"] = File.GetLastWriteTimeUtc(file).ToString("R");
            // The type comes from the file extension: .jpg and .jpeg give image/jpeg and anything
            // else application/octet-stream. S3 instead returns the Content-Type stored with the
            // object at upload.
            string contentType = extension == ".jpeg" || extension == ".jpg" ? "image/jpeg" : "application/octet-stream";
            Reply(context, 200, contentType, body);
        }

        /// <summary>
        /// The body is the SDK's &lt;Delete&gt; list; each key is relative to the bucket in the path.
        /// S3 reports a key that was not there as deleted too.
        /// </summary>
        private void DeleteObjects(HttpListenerContext context, string bucket, string body)
        {
            var result = new XElement(s3 + "DeleteResult");
            foreach (XElement key in XDocument.Parse(body).Descendants().Where(x => x.Name.LocalName == "Key"))
            {
                string file = FileFor(bucket.Trim('/') + "/" + key.Value);
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
                result.Add(new XElement(s3 + "Deleted", new XElement(s3 + "Key", key.Value)));
            }
            Reply(context, 200, "application/xml", Encoding.UTF8.GetBytes(result.ToString()));
        }

        private static void Error(HttpListenerContext context, int status, string code, string message, string path)
        {
            var error = new XElement("Error",
                new XElement("Code", code),
                new XElement("Message", message),
                new XElement("Key", path),
                new XElement("RequestId", Guid.NewGuid().ToString("N")));
            Reply(context, status, "application/xml", Encoding.UTF8.GetBytes(error.ToString()));
        }
    }
}
