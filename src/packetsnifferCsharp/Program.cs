using System;
using System.Windows.Forms;

namespace packetsnifferCsharp
{
    static class Program
    {
        /// <summary>
        /// Ponto de entrada principal para o aplicativo.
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
