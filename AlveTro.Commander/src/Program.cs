using System;
using System.Windows.Forms;

namespace AlveTro.Commander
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
            // The form closes itself when it cannot create the ASCOM connection; it is then not run.
            var mainForm = new MainForm();
            if (!mainForm.IsDisposed)
                Application.Run(mainForm);
        }
    }
}
