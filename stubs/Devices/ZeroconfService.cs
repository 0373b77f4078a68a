// Stand-in for the Bonjour library (ZeroconfService): NetServiceBrowser and NetService with the
// members WifiSyncManager calls, plus Publish for the phone stand-in.
// It finds only services registered on this machine: a published service is one small file
// "<name>" holding "<process id> <address>:<port>" in a folder named by its type under the temp
// directory, or under ZEROCONF_REGISTRY when that is set (so tests see only their own services).
// Multicast does not work on these machines' loopback, so no mDNS is sent or heard.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

namespace ZeroconfService
{
    public delegate void NetServiceBrowserServiceFound(NetServiceBrowser browser, NetService service, bool moreComing);
    public delegate void NetServiceBrowserServiceRemoved(NetServiceBrowser browser, NetService service, bool moreComing);
    public delegate void NetServiceResolved(NetService service);

    /// <summary>
    /// The folder that holds the services registered on this machine, one folder per type.
    /// </summary>
    static class ServiceRegistry
    {
        public static string TypeFolder(string type)
        {
            string registry = Environment.GetEnvironmentVariable("ZEROCONF_REGISTRY");
            if (String.IsNullOrEmpty(registry))
                registry = Path.Combine(Path.GetTempPath(), "zeroconf-services");
            return Path.Combine(registry, type.Trim('.'));
        }

        /// <summary>
        /// The registered address of a service, or null when it is not registered or its
        /// publishing process has ended.
        /// </summary>
        public static IPEndPoint Lookup(string type, string name)
        {
            string text;
            try
            {
                text = File.ReadAllText(Path.Combine(TypeFolder(type), name)).Trim();
            }
            catch (IOException)
            {
                return null;
            }
            string[] parts = text.Split(' ');
            if (parts.Length != 2 || !ProcessRuns(Convert.ToInt32(parts[0])))
                return null;
            int colon = parts[1].LastIndexOf(':');
            return new IPEndPoint(IPAddress.Parse(parts[1].Substring(0, colon)), Convert.ToInt32(parts[1].Substring(colon + 1)));
        }

        static bool ProcessRuns(int processId)
        {
            try
            {
                return !Process.GetProcessById(processId).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Searches for services of one type; found and removed services are reported from a
    /// background poll through InvokeableObject, so the handlers run on its thread.
    /// </summary>
    public class NetServiceBrowser
    {
        public event NetServiceBrowserServiceFound DidFindService;
        public event NetServiceBrowserServiceRemoved DidRemoveService;

        public ISynchronizeInvoke InvokeableObject { get; set; }

        Timer pollTimer;
        string searchType;
        string searchDomain;
        Dictionary<string, NetService> found = new Dictionary<string, NetService>();
        readonly object sync = new object();

        public void SearchForService(string type, string domain)
        {
            lock (sync)
            {
                Stop();
                searchType = type;
                searchDomain = domain;
                pollTimer = new Timer(Poll, null, 0, 500);
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                if (pollTimer != null)
                {
                    pollTimer.Dispose();
                    pollTimer = null;
                }
                found.Clear();
            }
        }

        void Poll(object state)
        {
            lock (sync)
            {
                if (pollTimer == null)
                    return;

                List<string> names = new List<string>();
                string folder = ServiceRegistry.TypeFolder(searchType);
                if (Directory.Exists(folder))
                {
                    foreach (string file in Directory.GetFiles(folder))
                    {
                        string name = Path.GetFileName(file);
                        if (ServiceRegistry.Lookup(searchType, name) != null)
                            names.Add(name);
                    }
                }

                List<NetService> added = new List<NetService>();
                foreach (string name in names)
                {
                    if (!found.ContainsKey(name))
                    {
                        NetService service = new NetService(searchDomain, searchType, name);
                        service.browser = this;
                        found[name] = service;
                        added.Add(service);
                    }
                }
                List<NetService> removed = new List<NetService>();
                foreach (string name in new List<string>(found.Keys))
                {
                    if (!names.Contains(name))
                    {
                        removed.Add(found[name]);
                        found.Remove(name);
                    }
                }

                for (int i = 0; i < added.Count; i++)
                {
                    NetService service = added[i];
                    bool moreComing = i < added.Count - 1;
                    Raise(() =>
                    {
                        if (pollTimer != null && DidFindService != null)
                            DidFindService(this, service, moreComing);
                    });
                }
                for (int i = 0; i < removed.Count; i++)
                {
                    NetService service = removed[i];
                    bool moreComing = i < removed.Count - 1;
                    Raise(() =>
                    {
                        if (DidRemoveService != null)
                            DidRemoveService(this, service, moreComing);
                    });
                }
            }
        }

        /// <summary>
        /// Runs the call through InvokeableObject when there is one, otherwise on a pool thread.
        /// </summary>
        internal void Raise(Action call)
        {
            if (InvokeableObject != null)
                InvokeableObject.BeginInvoke(call, null);
            else
                ThreadPool.QueueUserWorkItem(state => call());
        }
    }

    /// <summary>
    /// One service: found by a browser and resolved to its address, or published by this process.
    /// </summary>
    public class NetService : IDisposable
    {
        public event NetServiceResolved DidResolveService;

        public string Domain { get; }
        public string Type { get; }
        public string Name { get; }
        public int Port { get; }
        public IList<IPEndPoint> Addresses { get; private set; }

        internal NetServiceBrowser browser;
        bool resolving = false;
        string publishedFile;

        public NetService(string domain, string type, string name)
        {
            Domain = domain;
            Type = type;
            Name = name;
        }

        /// <summary>
        /// A service to publish on this machine at 127.0.0.1:port.
        /// </summary>
        public NetService(string domain, string type, string name, int port) : this(domain, type, name)
        {
            Port = port;
        }

        public void Publish()
        {
            string folder = ServiceRegistry.TypeFolder(Type);
            Directory.CreateDirectory(folder);
            publishedFile = Path.Combine(folder, Name);
            File.WriteAllText(publishedFile, Process.GetCurrentProcess().Id + " " + IPAddress.Loopback + ":" + Port);
        }

        /// <summary>
        /// The registry holds no TXT records, so there are no changes to watch for.
        /// </summary>
        public void StartMonitoring()
        {
        }

        /// <summary>
        /// Looks the service up and raises DidResolveService with its address; a service that is
        /// no longer registered within the timeout raises nothing.
        /// </summary>
        public void ResolveWithTimeout(int seconds)
        {
            resolving = true;
            DateTime until = DateTime.Now.AddSeconds(seconds);
            ThreadPool.QueueUserWorkItem(state =>
            {
                IPEndPoint endPoint = null;
                while (resolving && endPoint == null && DateTime.Now < until)
                {
                    endPoint = ServiceRegistry.Lookup(Type, Name);
                    if (endPoint == null)
                        Thread.Sleep(200);
                }
                if (endPoint == null)
                    return;
                Action call = () =>
                {
                    if (!resolving)
                        return;
                    resolving = false;
                    Addresses = new List<IPEndPoint> { endPoint };
                    if (DidResolveService != null)
                        DidResolveService(this);
                };
                if (browser != null)
                    browser.Raise(call);
                else
                    call();
            });
        }

        /// <summary>
        /// Cancels a resolve, and unpublishes a published service.
        /// </summary>
        public void Stop()
        {
            resolving = false;
            if (publishedFile != null)
            {
                File.Delete(publishedFile);
                publishedFile = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
