/*
 * Creates the user settings folder before MainWorker.LoadSettings runs, then shows Form1 as the
 * main window until it closes.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ZalleDor
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Directory.CreateDirectory(MainWorker.userPathSettings);
            MainWorker.LoadSettings();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
