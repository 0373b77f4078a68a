/*
 * Wraps a native database API in an object that owns one database handle. The constructor
 * initializes the API and sets its access level. OpenDatabase picks a database id from
 * databaseType, opens the path and returns the API's error codes. CloseDatabase releases the
 * handle, and Disconnect also disposes the API and marks that the next OpenDatabase must
 * initialize it again. The query methods return empty or false results while no database is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseClasses;

namespace TSAPIDatabase
{
    public class TSAPIDatabaseManager : BaseClass
    {
        // Constants
        private static Guid accessLevelGUID = new Guid("{83AE21A3-4AC0-4C97-99D6-6FBE4C04196E}");
        /// <summary>
        /// Passed to DB_GetDatabase. TSRemote uses cDBIDTSRemote, and every other database type
        /// uses cDBIDTSFull.
        /// </summary>
        private static UInt16 cDBIDTSFull = 1;
        private static UInt16 cDBIDTSRemote = 10;

        // Variables
        public IntPtr database;
        public String databaseId = "";
        private String databasePath;
        /// <summary>
        /// Must be set before OpenDatabase, which uses it to choose the id and the form of the
        /// path.
        /// </summary>
        public DatabaseType databaseType;

        public char privateText;

        /// <summary>
        /// Disconnect sets this after disposing the API. It tells OpenDatabase to set the API up
        /// again and tells Dispose not to dispose it a second time.
        /// </summary>
        private Boolean needToSetupAPI = false;

        public TSAPIDatabaseManager()
        {
            SetupAPI();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    CloseDatabase();
                    // Disconnect has already disposed the API.
                    if (!needToSetupAPI)
                        TSDBAP32Wrapper.DB_APIDispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        // Methods
        public void SetupAPI()
        {
            TSDBAP32Wrapper.DB_APIInitialize();
            TSError.CheckError();

            TSDBAP32Wrapper.DB_SetAccessLevel(accessLevelGUID);
            TSError.CheckError();
        }

        /// <summary>
        /// Returns (0, 0, message) on success. Nonzero API codes are returned as they are, without
        /// updating databaseId. A failed open with no error codes, or any exception, returns (-1,
        /// -1, "").
        /// </summary>
        public Tuple<int, int, String> OpenDatabase(String path, IntPtr mainWindowHandle)
        {
            if(needToSetupAPI)
            {
                SetupAPI();
                needToSetupAPI = false;
            }

            // Closes and releases any open handle before replacing it, as CloseDatabase does.
            if (database != IntPtr.Zero)
            {
                TSDBAP32Wrapper.DB_CloseDatabase(database);
                TSDBAP32Wrapper.DB_ReleaseDatabase(database);
                TSError.CheckError();
            }

            if(databaseType == DatabaseType.ClientServer)
            {
                // Only client-server paths get the Server; prefix here, so callers pass the bare
                // path for every database type.
                databasePath = "Server;" + path;
            }
            else
            {
                databasePath = path;
            }

            try
            {
                if (databaseType == DatabaseType.TSRemote)
                {
                    database = TSDBAP32Wrapper.DB_GetDatabase(cDBIDTSRemote);
                }
                else
                {
                    database = TSDBAP32Wrapper.DB_GetDatabase(cDBIDTSFull);
                }
            
                TSError.CheckError();

                bool uResult = TSDBAP32Wrapper.DB_OpenDatabase(database, databasePath, mainWindowHandle);
                var results = TSError.GetErrorCodes();

                // if no errors after open commands...
                if (results.Item1 == 0 && results.Item2 == 0)
                {    
                    // worked, so set other variables
                    if (uResult)
                    {
                        // databaseId and privateText are refreshed only after a clean open. After
                        // a failure they keep their earlier values.
                        databaseId = GetDatabaseId();
                        this.privateText = TSDBAP32Wrapper.DB_TSPrivateTextChar(database);
                    }
                    else
                    {
                        return Tuple.Create(-1, -1, "");
                    }
                }

                return results;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return Tuple.Create(-1, -1, "");
            }

        }

        public Boolean CloseDatabase()
        {
            Boolean result = true;
            if (database != IntPtr.Zero)
            {
                TSDBAP32Wrapper.DB_CloseDatabase(database);
                // Returns true when no handle is open. Otherwise it returns the release call's
                // result and clears the handle, so a second call does nothing.
                result = TSDBAP32Wrapper.DB_ReleaseDatabase(database);
                database = IntPtr.Zero;
            }
                
            return result;
        }

        public void Disconnect()
        {
            CloseDatabase();
            TSDBAP32Wrapper.DB_APIDispose();
            needToSetupAPI = true;
        }

        public String GetDatabaseId()
        {
            String result = "";
            if(database != IntPtr.Zero)
            {
                result = TSDBAP32Wrapper.DB_GetDatabaseUniqueID(database).ToString();
                TSError.CheckError();
            }
            return result;
        }

        public String GetDefaultDatabasePath()
        {
            byte[] path = new byte[255];
            TSDBAP32Wrapper.DB_TSDefaultDBPath(path, 255);
            TSError.CheckError();

            // The buffer starts zeroed, so trimming trailing nulls leaves only the text the API
            // wrote, decoded with the system's default code page.
            return System.Text.Encoding.Default.GetString(path).TrimEnd('\0');
        }

        public String GetTerminology(int terminologyId, Boolean plural)
        {
            String result = "";
            if (database != IntPtr.Zero)
            {
                byte[] outString = new byte[100];
                TSDBAP32Wrapper.DB_TSTerminology(database, terminologyId, plural, outString, 100);
                TSError.CheckError();

                result = System.Text.Encoding.Default.GetString(outString).TrimEnd('\0');
            }
            return result;
        }

        public List<String> GetNetworkDatabases()
        {
            List<String> newList = new List<String>();

            byte[] balUserList = new byte[1024];
            TSDBAP32Wrapper.DB_GetNetworkDatabases(balUserList, 1024);
            TSError.CheckError();

            String databases = System.Text.Encoding.Default.GetString(balUserList).TrimEnd('\0');
            // An empty result still gives a list holding one empty string, because splitting an
            // empty string returns one element.
            return databases.Split(',').ToList();
        }

        public bool HaveAccess(int tableId, int rightId)
        {
            bool result = false;
            // Returns false without asking the API when no database is open.
            if (database != IntPtr.Zero)
            {
                result = TSDBAP32Wrapper.DB_TSTestSecurity(database, tableId, rightId);
                TSError.CheckError();
            }
            return result;
        }

        public long APIVersion()
        {
            int version = TSDBAP32Wrapper.DB_GetAPIVersion();
            return version;
        }
    }
}
