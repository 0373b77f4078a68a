/*
 * Appends a line to log.txt in the iSlips Sync\Settings folder under the user's Personal folder,
 * only when the shared sync settings have debug mode on.
 */
using System;
using System.IO;
using lorneDex.DataSync;

namespace lorneDex
{
	public class DebugClass
	{
		public DebugClass()
		{
			// nothing here.
		}

		public static void WriteLogEntry( string logEntry )
		{
            if( DataSyncManager.Instance.settings.debugMode )
            {
                string logFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\iSlips Sync\\Settings\\log.txt";
                File.AppendAllText(logFile, logEntry + "\r\n");
            }
		}
	}
}
