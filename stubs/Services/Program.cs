// Runs the stand-ins the program talks to: the online service, the shop portal, S3 and the phone.
// Usage: Services.exe [seedFile] [s3StorageFolder] [phoneSlipsFile]
// Ports come from ONLINE_SERVICE_PORT (5101), SHOP_PORTAL_PORT (5102), S3_PORT (5103) and
// PHONE_PORT (5104); the phone's slips file may also come from PHONE_SLIPS. It runs until stdin
// closes or Ctrl+C.
using System;
using System.IO;
using System.Threading;

namespace Stubs
{
    public static class Program
    {
        private static int Port(string name, int fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return value != null && value.Length > 0 ? int.Parse(value) : fallback;
        }

        private static string Arg(string[] args, int index, string fallback)
        {
            return args.Length > index && args[index].Length > 0 ? args[index] : fallback;
        }

        public static int Main(string[] args)
        {
            string exeFolder = AppDomain.CurrentDomain.BaseDirectory;
            string seedFile = Arg(args, 0, Path.Combine(exeFolder, "online-seed.json"));
            string storageFolder = Arg(args, 1, Path.Combine(exeFolder, "s3-storage"));
            string phoneSlips = Arg(args, 2, Environment.GetEnvironmentVariable("PHONE_SLIPS") ?? Path.Combine(exeFolder, "phone-slips.json"));
            string phoneName = Environment.GetEnvironmentVariable("PHONE_NAME") ?? "Phone";

            // The publish log goes beside the S3 folder, away from the seed in the repo.
            var online = new OnlineServiceStandIn(Port("ONLINE_SERVICE_PORT", 5101), seedFile, Path.GetDirectoryName(Path.GetFullPath(storageFolder)));
            var portal = new ShopPortalStandIn(Port("SHOP_PORTAL_PORT", 5102));
            var s3 = new S3StandIn(Port("S3_PORT", 5103), storageFolder);
            int phonePort = Port("PHONE_PORT", 5104);
            var phone = new PhoneStandIn(phonePort, phoneSlips, Path.Combine(exeFolder, "phone-received"), phoneName);

            online.Start();
            portal.Start();
            s3.Start();
            phone.Start();

            Console.WriteLine("Online service: ONLINE_SERVICE_URL=" + online.Address + "  (publish log: " + online.PublishLogFile + ")");
            Console.WriteLine("Shop portal:    SHOP_PORTAL_URL=" + portal.Address);
            Console.WriteLine("S3:             AWS_ENDPOINT_URL_S3=http://127.0.0.1:" + s3.Port + "  (objects in " + s3.StorageFolder + ")");
            Console.WriteLine("Phone:          127.0.0.1:" + phonePort + " \"" + phoneName + "\" (slips from " + phoneSlips + ")");
            Console.WriteLine("Running until stdin closes or Ctrl+C.");

            var done = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                done.Set();
            };
            var reader = new Thread(() =>
            {
                while (Console.In.ReadLine() != null)
                {
                }
                done.Set();
            });
            reader.IsBackground = true;
            reader.Start();
            done.WaitOne();

            phone.Stop();
            s3.Stop();
            portal.Stop();
            online.Stop();
            return 0;
        }
    }
}
