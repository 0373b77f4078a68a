using System;
using System.Windows.Forms;

using lorneDex.DataSync;

namespace lorneDex
{
    static class Program
    {
        /// <summary>
        /// Loads the settings and opens the databases before the main window is shown.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            DataSyncManager dataSyncManager = DataSyncManager.Instance;
            Application.Run(new MainForm());
        }
    }
}
