using System;
using System.Windows.Forms;

namespace packetsnifferCsharp
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Runs form1 on this single-threaded apartment thread until the window closes.
            Application.Run(new form1());
        }
    }
}
