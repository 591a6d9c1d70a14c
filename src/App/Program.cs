/*
 * Starts the form's message loop on an STA thread, which CaptureForm's clipboard use needs.
 */
using System;
using System.Security.Permissions;
using System.Windows.Forms;

namespace App {

    internal static class Program {

        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new CaptureForm());
        }
    }
}
