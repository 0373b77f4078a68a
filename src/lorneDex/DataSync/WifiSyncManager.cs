/*
 * Syncs with phones on the local network. It finds them either from a saved list of addresses,
 * polled in turn, or through a Zeroconf service search. For each phone it downloads the phone's
 * data file over HTTP, imports its slips, exports desktop data and messages to files, and uploads
 * them back as multipart posts. Everything runs on the UI thread, pumping Application.DoEvents
 * between steps, while the shared browsing and syncing flags stop a second browse or sync from
 * starting. Progress goes through the syncStatus delegate, which must be set before a sync starts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using System.Net;
using System.Net.Sockets;
using System.IO;
using System.IO.Compression;
using System.Net.Json;
using ZeroconfService;
using RestSharp;
using RestSharp.Deserializers;
using lorneDex.Online;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using lorneDex.DataModel;

namespace lorneDex.DataSync
{
    class WifiSyncManager
    {
        // The delegate must have the same signature as the method
        // it will call asynchronously.
        public delegate void WifiSyncStatus(string statusText, bool boldText, bool syncing);

        public static WifiSyncManager Instance { get; } = new WifiSyncManager();

        /// <summary>
        /// Passed to the service browser as its InvokeableObject on each FindDevicesAndSync call.
        /// </summary>
        public Form parentForm;

        NetServiceBrowser nsBrowser = new NetServiceBrowser();
        /// <summary>
        /// True while the address poll loop or a service search is active; clearing it ends the
        /// poll loop.
        /// </summary>
        public bool browsing = false;
        /// <summary>
        /// When false and not in demo mode, DoSync skips exporting and uploading the desktop data
        /// file but still sends messages.
        /// </summary>
        public bool sendNames = true;
        /// <summary>
        /// In demo mode, DoSync counts slips in the downloaded file instead of importing them and
        /// uploads the bundled demodata.json.
        /// </summary>
        public bool isDemo = false;

        RestClient restClient;
        JsonSerializerSettings jsonSerializerSettings;

        public WifiSyncStatus syncStatus;
        /// <summary>
        /// Guards DoSync against re-entry, such as a resolve callback arriving during DoEvents
        /// while another sync is running.
        /// </summary>
        bool syncing = false;

        // The service that we are resolving.
        NetService resolvingService = null;

        /// <summary>
        /// Saved devices with their addresses, ports and abbreviations, queried for whether enough
        /// time has passed since each device's last sync and last attempt.
        /// </summary>
        DeviceSettingClass.DeviceSettingArray deviceSettings = new DeviceSettingClass.DeviceSettingArray();

        /// <summary>
        /// Settings are read first so the device list exists before any browse; null values are
        /// left out of JSON written with jsonSerializerSettings.
        /// </summary>
        private WifiSyncManager()
        {
            LoadDeviceSettings();
            // Set up the NSNetService browser and have it notify use (using the delegate methods below) when
            // it discovers or deletes the services it's looking for

            nsBrowser.DidFindService += nsBrowser_DidFindService;
            nsBrowser.DidRemoveService += nsBrowser_DidRemoveService;

            jsonSerializerSettings = new JsonSerializerSettings();
            jsonSerializerSettings.NullValueHandling = NullValueHandling.Ignore;
        }

        /// <summary>
        /// Acts as a toggle: when idle it starts a poll or a service search, and when already
        /// browsing it stops the search, any pending resolve and the poll loop.
        /// </summary>
        public void FindDevicesAndSync()
        {
            GC.Collect();

            nsBrowser.InvokeableObject = parentForm;

            if (!browsing)
            {
                
                // When addresses are saved, the method polls them in turn instead of using service
                // discovery.
                if (deviceSettings.HaveIPAddresses())
                {
                   
                    browsing = true;

                    syncStatus.Invoke(null,false, true);

                    int deviceInc = 0;

                    // This loop blocks the caller until browsing turns false, which happens only
                    // through ShutDown or a later call to this method; the DoEvents calls let such
                    // UI-driven calls run in between.
                    while (browsing)
                    {
                        Application.DoEvents();

                        // A device is tried only if enough time has passed since both its last
                        // successful sync and its last attempt; a closed port still counts as an
                        // attempt.
                        if (deviceSettings.EnoughTimeSinceSync(deviceInc) && deviceSettings.EnoughTimeSinceAttempt(deviceInc))
                        {
                            Application.DoEvents();

                            if (ScanPort(deviceSettings.GetJustAddress(deviceInc), deviceSettings.GetPort(deviceInc)))
                            {
                                Application.DoEvents();
                                // Only a successful DoSync is recorded with Synced, while
                                // AttemptedSync below runs either way.
                                bool synced = DoSync(deviceSettings.GetDevice(deviceInc).IPAddress, deviceSettings.GetDevice(deviceInc).name);
                                Application.DoEvents();
                                if (synced)
                                    deviceSettings.Synced(deviceInc);
                                Application.DoEvents();
                            }
                            deviceSettings.AttemptedSync(deviceInc);
                            Application.DoEvents();
                        }
                        Application.DoEvents();

                        // Wraps round-robin: with three devices the index goes 0, 1, 2, 0; with
                        // one device it stays at 0.
                        if (deviceInc < deviceSettings.Count - 1)
                            deviceInc++;
                        else if (!(deviceInc < deviceSettings.Count - 1))
                            deviceInc = 0;
                    }
                }
                else
                {
                    // Search Bonjour devices
                    String sType = "_islips._tcp.";
                    // Found services arrive through nsBrowser_DidFindService; browsing is set only
                    // if the search starts, and any failure is reported as the discovery service
                    // being missing.
                    try
                    {
                        nsBrowser.SearchForService(sType, "");
                        browsing = true;
                    }
                    catch
                    {
                        MessageBox.Show("Bonjour is not installed or is not working properly.\n\nPlease installed Bonjour or iTunes to correct the problem.");
                        browsing = false;
                    }
                }
            }
            else
            {
                // Stops the search and any pending resolve, then ends the poll loop by clearing
                // browsing.
                nsBrowser.Stop();
                // Stop Resolving if needed
                if (resolvingService != null)
                {
                    resolvingService.Stop();
                    resolvingService = null;
                }

                browsing = false;
            }
        }

        /// <summary>
        /// Does nothing unless browsing; afterwards nsBrowser is null, so this instance cannot
        /// browse again.
        /// </summary>
        public void ShutDown()
        {
            if (browsing)
            {
                browsing = false;
                nsBrowser.Stop();
                // Stop Resolving if needed
                if (resolvingService != null)
                {
                    resolvingService.Stop();
                    resolvingService = null;
                }
                nsBrowser = null;
            }
        }

        /// <summary>
        /// Prefers devices.xml in the settings folder under the user's documents and falls back to
        /// the copy beside the executable.
        /// </summary>
        public void LoadDeviceSettings()
        {
            if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\iSlips Sync\\Settings\\devices.xml"))
                deviceSettings.ReadSettingsXML(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\iSlips Sync\\Settings\\devices.xml");
            else
                deviceSettings.ReadSettingsXML(Application.StartupPath + "\\devices.xml");
        }

        void nsBrowser_DidRemoveService(NetServiceBrowser browser, NetService service, bool moreComing)
        {
            service.Dispose();
        }

        /// <summary>
        /// Each found service is monitored and resolved; starting a resolve stops the previous
        /// pending one, so with several phones only the last one found is still resolving.
        /// </summary>
        void nsBrowser_DidFindService(NetServiceBrowser browser, NetService service, bool moreComing)
        {
            service.DidResolveService += ns_DidResolveService;
            service.StartMonitoring();
            Resolve(service);
        }

        /// <summary>
        /// Syncs with the first resolved address only; a service whose Addresses is null is
        /// ignored.
        /// </summary>
        void ns_DidResolveService(NetService service)
        {
            if (service.Addresses != null)
            {
                String address = service.Addresses[0].ToString();
                DoSync(address, service.Name);
            }
        }


        void Resolve(NetService service)
        {
            if (resolvingService != null)
            {
                resolvingService.Stop();
            }
            resolvingService = service;
            // Resolves with a timeout of 5, after the previous resolving service, if any, has been
            // stopped.
            service.ResolveWithTimeout(5);
        }

        /// <summary>
        /// Returns true only if every step in the main try finishes: download attempt, import,
        /// export, uploads and final status. A database mismatch or any exception returns false,
        /// and in those cases finally still resets syncing.
        /// </summary>
        public bool DoSync(string address, string deviceName)
        {
            if (syncing)
                return false;

            SetupConnection("http://" + address);

            // Queries the phone's version endpoint; GetAppVersion returns null if no version data
            // came back.
            String appVersion = GetAppVersion();

            syncing = true;

            bool gotVersion = false;

            syncStatus.Invoke(null, false, syncing);
            GC.Collect();

            WebClient webClient = new WebClient();
            webClient.Headers.Remove("Connection");

            String clientFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\iSlips Sync\\Temp\\datatodesktop.json";
            String slipsFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\iSlips Sync\\Temp\\datatoislips.json";
            String zippedSlipsFilePath = Path.ChangeExtension(slipsFilePath, ".gz");
            String msgsFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\iSlips Sync\\Temp\\msgstoislips.json";
            String createMsgFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\iSlips Sync\\Temp\\createmsg.txt";

            // Clears files left by an earlier sync so that the later File.Exists checks reflect
            // only this run; deleting a missing file is not an error.
            File.Delete(clientFilePath);
            Application.DoEvents();
            File.Delete(slipsFilePath);
            Application.DoEvents();
            File.Delete(zippedSlipsFilePath);
            Application.DoEvents();
            File.Delete(msgsFilePath);
            Application.DoEvents();
            File.Delete(createMsgFilePath);
            Application.DoEvents();

            // Also clears the twenty numbered client JSON files, suffixes 1 through 20.
            for (int i = 1; i <= 20; i++)
            {
                File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\iSlips Sync\\Temp" + String.Format("\\clientstoislips{0}.json",i));
                Application.DoEvents();
            }

            String fileURI = String.Format("http://{0}/datatodesktop.json", address);
        try
            {
                // Download the data file from the device
                Application.DoEvents();
            // A failed download is swallowed; without the file, the import step is skipped and the
            // sync goes on to the export.
            try { 
                webClient.DownloadFile(fileURI, clientFilePath);
            }
            catch
            {
                Application.DoEvents();
            }

                syncStatus.Invoke(String.Format("Device {0} Found", deviceName), true, syncing);

                syncStatus.Invoke("Checking device for slips...", false, syncing);
                // Import the slips
                long slipsImportedCount = 0;
                bool compressionEnabled = false;
                if (File.Exists(clientFilePath))
                {
                    syncStatus.Invoke("Importing slips...", false, syncing);
                    try
                    {
                        string jsonString = File.ReadAllText(clientFilePath);
                        if (!isDemo)
                        {
                            // The import result is the slip count, with -1 meaning the file
                            // belongs to a different database.
                            slipsImportedCount = DataSyncManager.Instance.ImportSlipsJSON(jsonString,false); 
                        }
                        else
                        {
                            // Demo mode parses the file only to count the entries in its SLIPS
                            // collection; nothing is imported.
                            JsonTextParser parser = new JsonTextParser();

                            JsonCollection collection = parser.Parse(jsonString) as JsonCollection;

                            for (int i = 0; i < collection.Count; i++)
                            {
                                if (collection[i].Name == "SLIPS")
                                {
                                    JsonCollection slipCollection = (JsonCollection)collection[i];
                                    slipsImportedCount = slipCollection.Count;
                                }
                            }
                        }

                        if (slipsImportedCount == -1)
                        {
                            MessageBox.Show("The slips you are trying to import are for a different database\n\nPlease change to the database that was originally used to sync with iSlips.");
                            syncStatus.Invoke("Database mismatch issue.", true, false);
                            // Returning here still runs finally, which clears syncing.
                            return false;
                        }
                    }
                    catch
                    {
                        // Any import error is rethrown to the outer catch, which reports the sync
                        // as failed.
                        compressionEnabled = false;
                        throw;
                    }
                }
               
                syncStatus.Invoke("Gathering data from Timeslips...", false, syncing);

                if (sendNames || isDemo)
                {
                    // Create the clients and export the data
                    if (isDemo)
                    {
                        string filePath = AppDomain.CurrentDomain.BaseDirectory + "demodata.json";
                        File.Copy(filePath, slipsFilePath);
                    }
                    else
                    {
                        // The device's saved abbreviation is passed to the export.
                        string abbrev = deviceSettings.FindAbbrev(deviceName);
                        DataSyncManager.Instance.ExportDataToFile(slipsFilePath, true, abbrev);
                    }

                    if (File.Exists(slipsFilePath))
                    {
                        syncStatus.Invoke("Uploading data to the device...", false, syncing);

                        // As written, compressionEnabled stays false, so the plain .json upload
                        // path is taken.
                        if (compressionEnabled)
                        {
                            CompressFile(slipsFilePath, zippedSlipsFilePath);
                            slipsFilePath = zippedSlipsFilePath;
                            fileURI = String.Format("http://{0}/datatoislips.gz", address);
                        }
                        else
                        {
                            fileURI = String.Format("http://{0}/datatoislips.json", address);
                        }

                        // Send the json file to the device
                        UploadFileEx(slipsFilePath,
                                   fileURI,
                                   "uploadfile", "");

                        Application.DoEvents();
                    }
                }

                // The messages file is built whether or not the data file was uploaded, and it is
                // uploaded only if CreateMsgFile produced one.
                DataSyncManager.Instance.CreateMsgFile(msgsFilePath);

                if (File.Exists(msgsFilePath))
                {
                    syncStatus.Invoke("Uploading messages to the device...", false, syncing);

                    // Send the json file to the device
                    fileURI = String.Format("http://{0}/msgstoislips.json", address);
                    UploadFileEx(msgsFilePath,
                               fileURI,
                               "uploadfile", "");

                    Application.DoEvents();
                }

                // The count is shown only when it is positive; zero, or a demo file without a
                // SLIPS list, gives the plain success text.
                if (slipsImportedCount > 0)
                {
                    String message = String.Format("Data synced successfully!    {0} slips", slipsImportedCount);
                    syncStatus.Invoke(message, true, false);
                }
                else
                {
                    syncStatus.Invoke("Data synced successfully!", true, false);
                }

                // gotVersion serves as the success flag returned to FindDevicesAndSync.
                gotVersion = true;
            }
            catch
            {
                // Any failure, including upload errors, ends here, and the message is sent with
                // syncing false.
                syncStatus.Invoke("Data sync failed.", true, false);
                Application.DoEvents();
            }
            finally
            {
                syncing = false;
                Application.DoEvents();
                webClient.Dispose();
                webClient = null;
                Application.DoEvents();
            }

            return gotVersion;
        }
        
        /// <summary>
        /// Looks up the saved device by name and syncs with its stored address.
        /// </summary>
        public bool DoSyncUsingDeviceName(string deviceName)
        {
            return DoSync(deviceSettings.FindDevice(deviceName).IPAddress, deviceName);
        }

        /// <summary>
        /// Tests whether a TCP connection opens on the port. A refused or unreachable connection
        /// returns false, and the socket is closed either way. Connect blocks until it succeeds or
        /// fails, so an offline address holds up the poll loop until then.
        /// </summary>
        bool ScanPort(String IP, int Port)
        {
            System.Net.Sockets.TcpClient tcpClient = new System.Net.Sockets.TcpClient();
            try
            {
                tcpClient.Connect(IP, Port);
            }
            catch
            {
                tcpClient.Close();
                return false;
            }

            if (tcpClient.Connected)
            {
                tcpClient.Close();
                tcpClient = null;
                return true;
            }
            else
            {
                tcpClient.Close();
                tcpClient = null;
            }
                

            return false;
        }

        /// <summary>
        /// Caching is turned off so each request reaches the phone, and JSON replies go through the
        /// shared Newtonsoft serializer.
        /// </summary>
        public void SetupConnection(string URLString)
        {
            restClient = new RestClient(URLString);
            restClient.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
            restClient.AddHandler("application/json", Online.Networking.NewtonsoftJsonSerializer.Default);
        }

        /// <summary>
        /// Requests send and expect JSON through the same serializer.
        /// </summary>
        RestRequest createRequest(string resource, Method method)
        {
            RestRequest request = new RestRequest(resource, method);
            request.JsonSerializer = Online.Networking.NewtonsoftJsonSerializer.Default;
            request.RequestFormat = DataFormat.Json;

            return request;
        }

        /// <summary>
        /// Returns null when no version object could be read from the reply.
        /// </summary>
        public String GetAppVersion()
        {
            RestRequest request = createRequest("version", Method.GET);

            IRestResponse<AppVersion> response = restClient.Execute<AppVersion>(request);

            if (response.Data == null)
                return null;
            else
                return response.Data.version;
        }

        /// <summary>
        /// Posts one file as a hand-written multipart/form-data body: a part header naming the form
        /// field and file, then the file bytes, then a closing boundary. ContentLength is set from
        /// these three sizes before writing, so the bytes written must match exactly. An empty form
        /// name or content type falls back to file and application/octet-stream, and the return
        /// value is null.
        /// </summary>
        public static string UploadFileEx(string uploadfile, string url, string fileFormName, string contenttype)
        {
            if ((fileFormName == null) ||
                (fileFormName.Length == 0))
            {
                fileFormName = "file";
            }

            if ((contenttype == null) ||
                (contenttype.Length == 0))
            {
                contenttype = "application/octet-stream";
            }

            string postdata = "?";

            // The URL gets a trailing ? with no parameters.
            Uri uri = new Uri(url + postdata);

            // The boundary is ten dashes plus the current tick count in hex.
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");

            HttpWebRequest webrequest = (HttpWebRequest)HttpWebRequest.Create(uri);
            webrequest.ContentType = "multipart/form-data; boundary=" + boundary;
            webrequest.Method = "POST";

            // Build up the post message header
            StringBuilder sb = new StringBuilder();
            sb.Append("--");
            sb.Append(boundary);
            sb.Append("\r\n");
            sb.Append("Content-Disposition: form-data; name=\"");
            sb.Append(fileFormName);
            sb.Append("\"; filename=\"");
            sb.Append(Path.GetFileName(uploadfile));
            sb.Append("\"");
            sb.Append("\r\n");
            sb.Append("Content-Type: ");
            sb.Append(contenttype);
            sb.Append("\r\n");
            sb.Append("\r\n");

            string postHeader = sb.ToString();
            byte[] postHeaderBytes = Encoding.UTF8.GetBytes(postHeader);

            // Build the trailing boundary string as a byte array
            // ensuring the boundary appears on a line by itself
            byte[] boundaryBytes =
                Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

            FileStream fileStream = new FileStream(uploadfile,
                FileMode.Open, FileAccess.Read);
            // For example, a 150-byte header, a 10,000-byte file and a 31-byte trailer (a
            // 25-character boundary plus dashes and CRLFs) give a ContentLength of 10,181.
            long length = postHeaderBytes.Length + fileStream.Length +
                                                        boundaryBytes.Length;
            webrequest.ContentLength = length;

            Stream requestStream = webrequest.GetRequestStream();

            // Write out our post header
            requestStream.Write(postHeaderBytes, 0, postHeaderBytes.Length);
            requestStream.Flush();

            // Write out the file contents
            byte[] buffer = new Byte[checked((uint)Math.Min(4096, (int)fileStream.Length))];
            // The buffer holds at most 4,096 bytes and shrinks to the file size for small files;
            // an empty file gives a zero-length buffer, so the loop below writes nothing.
            int bytesRead = 0;
            while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                requestStream.Write(buffer, 0, bytesRead);
                requestStream.Flush();
                Application.DoEvents();
            }

            // Write out the trailing boundary
            fileStream.Close();
            // The trailer is written after the file stream is closed; leaving it out would make
            // the body shorter than ContentLength.
            requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
            requestStream.Flush();
            requestStream.Close();
            // Reading the reply hands the connection back, so a later upload to the same phone
            // does not wait for it.
            webrequest.GetResponse().Close();
            return null;
        }

        /// <summary>
        /// Reads the whole source into memory and writes it as gzip to the destination, replacing
        /// any existing file. Errors are swallowed, so a failure leaves a missing or partial .gz
        /// without telling the caller.
        /// </summary>
        public void CompressFile(string sourceFile, string destinationFile)
        {
            FileStream sourceStream = null;
            FileStream destinationStream = null;
            GZipStream compressedStream = null;

            byte[] buffer;
            int bytesRead = 0;

            try
            {
	            destinationStream = new FileStream(destinationFile, FileMode.Create, FileAccess.Write, FileShare.None);
                // leaveOpen is true, so the gzip stream and the file stream are closed separately
                // in finally; closing the gzip stream first flushes its last block and footer into
                // the still-open file.
                compressedStream = new GZipStream(destinationStream, CompressionMode.Compress, true);

                sourceStream = new FileStream(sourceFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                buffer = new byte[sourceStream.Length];
                bytesRead = sourceStream.Read(buffer, 0, buffer.Length);
                sourceStream.Close();
                sourceStream = null;

                compressedStream.Write(buffer, 0, buffer.Length);
            }
            catch (Exception e)
            {
            }
            finally
            {
                if (compressedStream != null)
                {
                    compressedStream.Close();
                    compressedStream = null;
                }

                if (destinationStream != null)
                {
                    destinationStream.Close();
                    destinationStream = null;
                }

                if (sourceStream != null)
                {
                    sourceStream.Close();
                    sourceStream = null;
                }
            }
        }

        /// <summary>
        /// Inflates a gzip file into the destination in 4,096-byte chunks until Read returns 0; as
        /// with compression, errors are swallowed by the empty catch.
        /// </summary>
        private void DecompressFile(string sourceFile, string destinationFile)
        {
            FileStream sourceStream = null;
            FileStream destinationStream = null;
            GZipStream decompressionStream = null;
            byte[] quartetBuffer = new byte[4096];
            int bytesRead = 0;

            try
            {
               sourceStream = new FileStream(sourceFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
               destinationStream = new FileStream(destinationFile, FileMode.Create, FileAccess.Write, FileShare.None);
               decompressionStream = new GZipStream(sourceStream, CompressionMode.Decompress, true);

                do
                {
                    bytesRead = decompressionStream.Read(quartetBuffer, 0, 4096);

                    if (bytesRead != 0)
                    {
                       destinationStream.Write(quartetBuffer, 0, bytesRead);
                    }
                } while (bytesRead != 0);
            }
            catch (Exception e)
            {
            }
            finally
            {
                if (decompressionStream != null)
                {
                    decompressionStream.Close();
                    decompressionStream = null;
                }

                if (destinationStream != null)
                {
                    destinationStream.Close();
                    destinationStream = null;
                }

                if (sourceStream != null)
                {
                    sourceStream.Close();
                    sourceStream = null;
                }
            }
        }
    }

    /// <summary>
    /// Shape of the version endpoint's reply; GetAppVersion reads its version field.
    /// </summary>
    public class AppVersion
    {
        public string version { get; set; }
    }
}
