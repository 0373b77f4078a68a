/*
 * Holds the application's configuration in public fields, sets defaults for them in the
 * constructor, and saves them to and loads them from an XML file. WriteSettingsXML appends one
 * element per setting under a single child of the root, in a fixed order. ReadSettingsXML reads
 * those elements back by their child position, not by element name, using the index constants, so
 * the write order and the constants must stay in step. When no settings file exists, a few values
 * come from older plain text files in the startup folder instead. GetTSAPIDatabaseType turns the
 * stored databaseType string into the enum used when a database is opened.
 */
using System;

using System.Globalization;

using System.Windows.Forms;

using System.Xml;

using TSAPIDatabase;

using lorneDex;

namespace SettingsClass
{
    /// <summary>
    /// Callers read and set the public fields directly. The private XML members are working state
    /// that lives only for the length of one read or write.
    /// </summary>
    public class Settings
    {
        #region Variables

        /// <summary>
        /// Each read and each write builds a new document here, and ReadSettingsXML sets it back to
        /// null when it finishes.
        /// </summary>
        private XmlDocument xmlDoc;
        /// <summary>
        /// This is the MainWindow element that WriteStringValue appends to. WriteSettingsXML sets
        /// it before it writes any value.
        /// </summary>
        private XmlElement parentElement;
        /// <summary>
        /// This is the element whose children ReadString indexes. ReadSettingsXML sets it, and it
        /// stays set after the read.
        /// </summary>
        private XmlNode parentNode;

        #endregion

        #region Public variables

        /// <summary>
        /// These four strings are the only values GetTSAPIDatabaseType tells apart. It compares
        /// them exactly and case sensitively.
        /// </summary>
        public const string cBDE = "BDE";
        public const string cPremium = "Premium";
        public const string cPremiumLocal = "PremiumLocal";
        public const string cRemote = "TSRemote";

        public string databasePath;
        public bool isRemote;
        public bool sendData;
        public bool search;
        /// <summary>
        /// Holds one of the four constants above. If the file has no such element, a value is
        /// chosen from isRemote instead.
        /// </summary>
        public string databaseType;
        public string timeslipsDatabaseId;
        public string onlineDatabaseId;

        public bool activeOnlineSyncing;
        /// <summary>
        /// The admin email and password are saved together as one encrypted element, joined by a
        /// colon.
        /// </summary>
        public string adminOnlineEmail;
        public string adminOnlinePassword;

        public int currentTab;

        public bool limitOnlineSync;
        public int onlineSyncStart;
        public int onlineSyncEnd;


        public int slipFullTSCheckFrequency;
        public int slipRecentTSCheckFrequency;

        public int userTSCheckFrequency;
        public int clientTSCheckFrequency;
        public int referenceTSCheckFrequency;
        public int activityTSCheckFrequency;
        public int abbreviationTSCheckFrequency;

        public int slipRecentTSCheckDays;

        public int disconnectTSCheckCycles;
        public int disconnectTSCheckMinutes;
        public int slipAllTSCheckDays;

        /// <summary>
        /// Saved encrypted. On read, stored text that fails to decrypt is kept exactly as it
        /// stands.
        /// </summary>
        public string tsPassword;
        public bool askedTSPassword;
        public int tsLoginID;

        public string clientSyncFilters;

        public bool periodicCheck;
        public int periodicCheckTimeframe;

        public bool debugMode;

        public string attachmentsPath;
        public bool includeTSAttachments;

        public bool editApproved;

        public bool syncNotes;
        public bool useNameAsDefaultDesc;

        public bool onlyAfter;
        /// <summary>
        /// The constructor does not set this field, so it stays DateTime.MinValue until a file or a
        /// caller sets it. That value is still written out.
        /// </summary>
        public DateTime onlyAfterDate;

        public int slipCheckLimit;
        public bool useSlipCheckLimit;
        #endregion

        #region Code

        /// <summary>
        /// A missing boolean or int element keeps the default set here, because the readers pass
        /// the current field value as their fallback. String settings read through ReadString
        /// become null instead.
        /// </summary>
        public Settings()
        {
            // set the defaults
            isRemote = false;
            sendData = true;
            search = false;
            databaseType = cBDE;
            activeOnlineSyncing = false;
            currentTab = 0;
            limitOnlineSync = false;
            onlineSyncStart = 18000;
            onlineSyncEnd = 82800;
            slipFullTSCheckFrequency = 40;
            slipRecentTSCheckFrequency = 1;
            userTSCheckFrequency = 6;
            clientTSCheckFrequency = 60;
            referenceTSCheckFrequency = 25;
            activityTSCheckFrequency = 8;
            abbreviationTSCheckFrequency = 7;
            slipRecentTSCheckDays = 1;
            disconnectTSCheckCycles = 0;
            disconnectTSCheckMinutes = 0;
            slipAllTSCheckDays = 31;
            tsPassword = "";
            askedTSPassword = false;
            tsLoginID = 0;
            clientSyncFilters = "";
            periodicCheck = true;
            periodicCheckTimeframe = 2;
            debugMode = false;
            // ReadSettingsXML rebuilds this same path under the user's Personal folder when the
            // stored path is empty, so change both places together.
            attachmentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\quaraTor Sync\\" + "Attachments";
            includeTSAttachments = false;
            editApproved = false;
            syncNotes = false;
            useNameAsDefaultDesc = false;
            onlyAfter = false;
            slipCheckLimit = 1000;
            useSlipCheckLimit = false;
        }

        /// <summary>
        /// Gives exactly the two spellings that TextToBoolean accepts, so a saved boolean reads
        /// back unchanged.
        /// </summary>
        public string BooleanToText(bool value)
        {
            if (value)
            return "True";
            else
            return "False";
        }

        public bool TextToBoolean(string value)
        {
                // The match is case sensitive, so "true", "TRUE" and an empty string all give
                // false.
                return value == "True";

        }

        /// <summary>
        /// A null or unknown databaseType falls through to BDE, and so does cBDE itself.
        /// </summary>
        public DatabaseType GetTSAPIDatabaseType()
        {
            if(databaseType == cPremium)
            {
                return DatabaseType.ClientServer;
            }
            else if (databaseType == cPremiumLocal)
            {
                return DatabaseType.Local;
            }
            else if (databaseType == cRemote)
            {
                return DatabaseType.TSRemote;
            }
            else
            return DatabaseType.BDE;
        }

        #region Settings

        // settings
        private const int cDatabasePath = 0;
        private const int cIsRemote = 1;
        private const int cSendData = 2;
        private const int cSearchForDevice = 3;
        private const int cDatabaseType = 4;
        private const int cTimeslipsDBId = 5;
        private const int cOnlineDBId = 6;
        private const int cActiveOnlineSyncing = 7;
        private const int cOnlineAdminCredentials = 8;
        private const int cCurrentTab = 9;
        private const int cLimitOnlineSync = 10;
        private const int cOnlineSyncStart = 11;
        private const int cOnlineSyncEnd = 12;
        private const int cSlipFullTSCheckFrequency = 13;
        private const int cSlipRecentTSCheckFrequency = 14;
        private const int cUserTSCheckFrequency = 15;
        private const int cClientTSCheckFrequency = 16;
        private const int cReferenceTSCheckFrequency = 17;
        private const int cActivityTSCheckFrequency = 18;
        private const int cAbbreviationTSCheckFrequency = 19;
        private const int cSlipRecentTSCheckDays = 20;
        private const int cDisconnectTSCheckCycles = 21;
        private const int cDisconnectTSCheckMinutes = 22;
        private const int cSlipAllTSCheckDays = 23;
        private const int cTSPassword = 24;
        private const int cAskedTSPassword = 25;
        private const int cTSLoginID = 26;
        private const int cClientSyncFilters = 27;
        private const int cPeriodicCheck = 28;
        private const int cPeriodicCheckTimeframe = 29;
        private const int cDebugMode = 30;
        private const int cAttachmentsPath = 31;
        private const int cIncludeTSAttachments = 32;
        private const int cEditApproved = 33;
        private const int cSyncNotes = 34;
        private const int cUseNameAsDefaultDesc = 35;
        private const int cOnlyAfter = 36;
        private const int cOnlyAfterDate = 37;
        private const int cSlipCheckLimit = 38;
        /// <summary>
        /// Index 39 is the last one. A new setting must take the next index and be written last in
        /// WriteSettingsXML. Older files without it then still read every earlier position
        /// correctly, and the new setting keeps its default.
        /// </summary>
        private const int cUseSlipCheckLimit = 39;

        /// <summary>
        /// Returns the text of the child at position nodeId. It returns null when the file has
        /// fewer children than that, because the XmlNodeList indexer gives null past the end.
        /// </summary>
        private string ReadString(int nodeId)
        {
            XmlElement element = (XmlElement)parentNode.ChildNodes[nodeId];

            if (element == null) 
            {
                return null;
            }
            return element.InnerText;
        }

        private bool ReadBoolean(int nodeId, bool defaultValue)
        {
            string value = ReadString(nodeId);
            // An element that exists but is empty reads as false, not as the default. Only a
            // missing element gives null here.
            if(value != null)
            {
                return TextToBoolean(value);
            }
            return defaultValue;
        }

        private int ReadInt(int nodeId, int defaultValue)
        {
            string value = ReadString(nodeId);
            // Empty text also keeps the default here, unlike in ReadBoolean. Text that is not a
            // number makes int.Parse throw.
            if (value != null && value.Length > 0)
            {
                return int.Parse(value);
            }
            return defaultValue;
        }

        /// <summary>
        /// Fields the file does not supply keep their current values, so call this after
        /// construction to keep the defaults as fallbacks.
        /// </summary>
        public void ReadSettingsXML(string path)
        {
            if (System.IO.File.Exists(path))
            {
                // create location for xml document
                xmlDoc = new XmlDocument();

                // load xml document from file
                xmlDoc.Load(path);

                // xmlDoc children
                // 0: version element
                // 1: settings element

                // get a handle on attributes element
                XmlNode element = xmlDoc.ChildNodes[1];
                // Child 1 of the document is the Settings root, because the writer puts the
                // declaration first. The root's first child is the MainWindow element, which holds
                // every value.
                parentNode = (XmlElement)element.ChildNodes[0];

                databasePath = ReadString(cDatabasePath);

                isRemote = ReadBoolean(cIsRemote, isRemote);

                sendData = ReadBoolean(cSendData, sendData);

                search = ReadBoolean(cSearchForDevice, search);

                // This is read after isRemote, because the fallback below depends on isRemote.
                databaseType = ReadString(cDatabaseType);
                if (databaseType == null)
                {
                    // default based on whether the database is remote
                    if (isRemote)
                    {
                        databaseType = cRemote;
                    }
                    else
                    {
                        databaseType = cBDE;
                    }
                }

                timeslipsDatabaseId = ReadString(cTimeslipsDBId);

                onlineDatabaseId = ReadString(cOnlineDBId);

                activeOnlineSyncing = ReadBoolean(cActiveOnlineSyncing, activeOnlineSyncing);

                // get encrypted credentials into variables
                string credential = ReadString(cOnlineAdminCredentials);
                if (credential != null)
                {
                    // decrpy value
                    credential = Encryption.Decrypt(credential);

                    // split string on first colon seperator
                    string[] credentials = credential.Split(new char[] { ':' }, 2);
                    // Splitting with a limit of 2 keeps any later colons in the password. For
                    // example, "a@b:x:y" gives email "a@b" and password "x:y". Text with no colon
                    // leaves both fields unchanged.
                    if (credentials.Length == 2)
                    {
                        adminOnlineEmail = credentials[0];
                        adminOnlinePassword = credentials[1];
                    }
                }

                currentTab = ReadInt(cCurrentTab, currentTab);

                limitOnlineSync = ReadBoolean(cLimitOnlineSync, limitOnlineSync);

                onlineSyncStart = ReadInt(cOnlineSyncStart, onlineSyncStart);
                onlineSyncEnd = ReadInt(cOnlineSyncEnd, onlineSyncEnd);

                slipFullTSCheckFrequency = ReadInt(cSlipFullTSCheckFrequency, slipFullTSCheckFrequency);
                slipRecentTSCheckFrequency = ReadInt(cSlipRecentTSCheckFrequency, slipRecentTSCheckFrequency);

                userTSCheckFrequency = ReadInt(cUserTSCheckFrequency, userTSCheckFrequency);

                clientTSCheckFrequency = ReadInt(cClientTSCheckFrequency, clientTSCheckFrequency);

                referenceTSCheckFrequency = ReadInt(cReferenceTSCheckFrequency, referenceTSCheckFrequency);

                activityTSCheckFrequency = ReadInt(cActivityTSCheckFrequency, activityTSCheckFrequency);

                abbreviationTSCheckFrequency = ReadInt(cAbbreviationTSCheckFrequency, abbreviationTSCheckFrequency);

                slipRecentTSCheckDays = ReadInt(cSlipRecentTSCheckDays, slipRecentTSCheckDays);

                disconnectTSCheckCycles = ReadInt(cDisconnectTSCheckCycles, disconnectTSCheckCycles);

                disconnectTSCheckMinutes = ReadInt(cDisconnectTSCheckMinutes, disconnectTSCheckMinutes);

                slipAllTSCheckDays = ReadInt(cSlipAllTSCheckDays, slipAllTSCheckDays);

                // Encrypted like the admin credentials; older files hold it as plain text. An
                // absent element keeps the default.
                string password = ReadString(cTSPassword);
                if (password != null)
                {
                    try { tsPassword = Encryption.Decrypt(password); } catch { tsPassword = password; }
                }

                askedTSPassword = ReadBoolean(cAskedTSPassword, askedTSPassword);

                // Falls back to 0, not to the current tsLoginID, when the element is missing or
                // empty.
                tsLoginID = ReadInt(cTSLoginID,0);

                // Becomes null when the element is missing, replacing the constructor's empty
                // string.
                clientSyncFilters = ReadString(cClientSyncFilters);

                periodicCheck = ReadBoolean(cPeriodicCheck, periodicCheck);

                periodicCheckTimeframe = ReadInt(cPeriodicCheckTimeframe, periodicCheckTimeframe);

                debugMode = ReadBoolean(cDebugMode, debugMode);

                attachmentsPath = ReadString(cAttachmentsPath);
                // An empty or missing path restores the default path. It also sets currentTab back
                // to 0, overriding the value read earlier.
                if (attachmentsPath == null || attachmentsPath.Length == 0)
                {
                    // set the default path
                    attachmentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\quaraTor Sync\\" + "Attachments";
                    currentTab = 0;
                }

                includeTSAttachments = ReadBoolean(cIncludeTSAttachments, includeTSAttachments);

                editApproved = ReadBoolean(cEditApproved, editApproved);

                syncNotes = ReadBoolean(cSyncNotes, syncNotes);

                useNameAsDefaultDesc = ReadBoolean(cUseNameAsDefaultDesc, useNameAsDefaultDesc);

                onlyAfter = ReadBoolean(cOnlyAfter, onlyAfter);

                string date = ReadString(cOnlyAfterDate);
                // A missing or empty element leaves onlyAfterDate unchanged.
                if (date != null && date.Length > 0)
                {
                    DateTime parsedDate;
                    // The writer uses this invariant format. Any other text falls back to
                    // DateTime.Parse under the current culture, which throws if it cannot parse
                    // the text.
                    if (DateTime.TryParseExact(date, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate))
                    {
                        onlyAfterDate = parsedDate;
                    }
                    else
                    {
                        onlyAfterDate = DateTime.Parse(date);
                    }
                }

                slipCheckLimit = ReadInt(cSlipCheckLimit, slipCheckLimit);

                useSlipCheckLimit = ReadBoolean(cUseSlipCheckLimit, useSlipCheckLimit);

                // all settings are saved in the xmlDoc
                // clean that out so we can start again from scratch next time
                xmlDoc = null;
            }
            else
            {
                // look for old config file and get some settings (and overwrite any already setup)
                if (System.IO.File.Exists(Application.StartupPath + "\\db.txt")) databasePath = System.IO.File.ReadAllText(Application.StartupPath + "\\db.txt");

                // Without an XML file, up to three legacy text files in the startup folder are
                // read. Each file is optional, and a missing one leaves its field unchanged.
                // Nothing is saved back to disk here.
                if (System.IO.File.Exists(Application.StartupPath + "\\isremdb.txt"))
                {
                    var text = System.IO.File.ReadAllText(Application.StartupPath + "\\isremdb.txt");
                    // Only the exact text TRUE sets isRemote. Any other content, including TRUE
                    // followed by a newline, clears it.
                    isRemote = text == "TRUE";
                }

                if (System.IO.File.Exists(Application.StartupPath + "\\senddata.txt"))
                {
                    var text = System.IO.File.ReadAllText(Application.StartupPath + "\\senddata.txt");
                    sendData = text == "FALSE";
                }

                return;
            }
        }

        /// <summary>
        /// Elements are appended in call order, so each call's position under parentElement becomes
        /// the index that ReadSettingsXML uses.
        /// </summary>
        private void WriteStringValue(string elementName, string value)
        {
            XmlElement element = xmlDoc.CreateElement(elementName);
            XmlText text = xmlDoc.CreateTextNode(value);
            parentElement.AppendChild(element);
            element.AppendChild(text);
        }

        private void WriteBooleanValue(string elementName, bool value)
        {
            WriteStringValue(elementName, BooleanToText(value));
        }

        private void WriteIntValue(string elementName, int value)
        {
            WriteStringValue(elementName, value.ToString());
        }

        /// <summary>
        /// Builds a new document on every call and overwrites the file at path. The Write calls
        /// below must stay in the order of the index constants.
        /// </summary>
        public void WriteSettingsXML(string path)
        {
            // create location for xml document
            xmlDoc = new XmlDocument();

            // write in xml doc type and style
            XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement element1 = xmlDoc.CreateElement("Settings");
            // DocumentElement is still null here, so the declaration becomes the first child. The
            // Settings root, appended next, becomes child 1, as the reader expects.
            xmlDoc.InsertBefore(xmldecl, xmlDoc.DocumentElement);
            xmlDoc.AppendChild(element1);

            // create root element
            parentElement = xmlDoc.CreateElement("MainWindow");
            // The reader does not check this ID attribute. It only takes the first child of the
            // root.
            parentElement.SetAttribute("ID", "Main");

            // add root element to doc
            xmlDoc.DocumentElement.AppendChild(parentElement);

            WriteStringValue("Database", databasePath);

            WriteBooleanValue("IsRemote", isRemote);

            WriteBooleanValue("SendData", sendData);

            WriteBooleanValue("Search", search);

            WriteStringValue("DatabaseType", databaseType);

            WriteStringValue("TSDatabaseId", timeslipsDatabaseId);

            WriteStringValue("OnlineDatabaseId", onlineDatabaseId);

            WriteBooleanValue("ActiveOnlineSyncing", activeOnlineSyncing);

            // Joined with a colon and encrypted as one string. A null email or password becomes
            // empty text on its side of the colon.
            string credentials = this.adminOnlineEmail + ":" + this.adminOnlinePassword;
            credentials = Encryption.Encrypt(credentials);
            WriteStringValue("Internal", credentials);

            // Writes the same text that WriteIntValue would produce.
            WriteStringValue("CurrentTab", currentTab.ToString());

            WriteBooleanValue("LimitOnlineSync", limitOnlineSync);

            WriteIntValue("OnlineSyncStart", onlineSyncStart);
            WriteIntValue("OnlineSyncEnd", onlineSyncEnd);

            WriteIntValue("SlipFullCheckFrequency", slipFullTSCheckFrequency);
            WriteIntValue("SlipRecentCheckFrequency", slipRecentTSCheckFrequency);

            WriteIntValue("UserCheckFrequency", userTSCheckFrequency);

            WriteIntValue("ClientCheckFrequency", clientTSCheckFrequency);

            WriteIntValue("ReferenceCheckFrequency", referenceTSCheckFrequency);

            WriteIntValue("ActivityCheckFrequency", activityTSCheckFrequency);

            WriteIntValue("AbbreviationCheckFrequency", abbreviationTSCheckFrequency);

            WriteIntValue("SlipRecentCheckDays", slipRecentTSCheckDays);

            WriteIntValue("DisconnectCycles", disconnectTSCheckCycles);

            WriteIntValue("DisconnectMinutes", disconnectTSCheckMinutes);

            WriteIntValue("SlipAllCheckDays", slipAllTSCheckDays);


            // Always written, so every later element keeps its read position; a null password is
            // stored as an empty one.
            WriteStringValue("TSInternal", Encryption.Encrypt(tsPassword ?? ""));

            WriteBooleanValue("TSInternalAsked", askedTSPassword);

            WriteIntValue("TSLoginID", tsLoginID);

            WriteStringValue("ClientSyncFilters", clientSyncFilters);

            WriteBooleanValue("PeriodicCheck", periodicCheck);

            WriteIntValue("PeriodicTimeframe", periodicCheckTimeframe);

            WriteBooleanValue("DebugMode", debugMode);

            WriteStringValue("AttachmentsPath", attachmentsPath);

            WriteBooleanValue("IncludeTSAttachments", includeTSAttachments);

            WriteBooleanValue("EditApproved", editApproved);

            WriteBooleanValue("SyncNotes", syncNotes);

            WriteBooleanValue("UseNameAsDefaultDesc", useNameAsDefaultDesc);

            WriteBooleanValue("OnlyAfter", onlyAfter);

            // Always written, even when onlyAfter is false, in the invariant format the reader
            // tries first.
            WriteStringValue("OnlyAfterDate", onlyAfterDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture));

            WriteIntValue("SlipCheckLimit", slipCheckLimit);

            WriteBooleanValue("UseSlipCheck", useSlipCheckLimit);

            // save the file
            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(path))
            {
                // The using block closes the writer, so the file is complete when this method
                // returns.
                xmlDoc.Save(writer);
            }
        }
        #endregion

        #endregion
    }
}
