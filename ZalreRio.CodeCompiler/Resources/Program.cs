/*
 * Launcher entry point that sets up WinForms rendering and runs the package read from its own
 * executable. A script exception is not caught here and ends the process.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

static class Program
{
    [STAThread]
    static void Main()
    {
        bool enableVisualStyles = /*EVS*/;
        if (enableVisualStyles)
        {
            Application.EnableVisualStyles();
        }
        Application.SetCompatibleTextRenderingDefault(/*CTD*/);
        ZalreRio.Runner.LoadPackage(Assembly.GetEntryAssembly().Location);
    }
}
