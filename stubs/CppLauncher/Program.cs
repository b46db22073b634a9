// Stand-in for the native host CppLauncher.exe: InsuranceAppForm.startWebOnNewWindow starts it with
// a URL-encoded InsCompInfo JSON, and it shows that insurer's site in MainForm with IE tabs.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace CppLauncher
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // The program starts it as StartupPath + "\CppLauncher.exe": Mono then takes the folder
            // above as the application base, where the libraries and CompanyConfig.json are not.
            // Run again in a domain based on this exe's own folder.
            string exe = Assembly.GetEntryAssembly().Location.Replace('\\', '/');
            string dir = Path.GetDirectoryName(exe) + "/";
            if (AppDomain.CurrentDomain.BaseDirectory.Replace('\\', '/') != dir)
            {
                var setup = new AppDomainSetup { ApplicationBase = dir, ConfigurationFile = exe + ".config" };
                AppDomain.CreateDomain("CppLauncher", null, setup).ExecuteAssembly(exe, args);
                return;
            }
            Run(args[0]);
        }

        // Apart from Main, so that Main runs before MainForm's library is looked for.
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Run(string arg)
        {
            Application.EnableVisualStyles();
            Application.Run(new InsuranceBrowserLib.MainForm(arg));
        }
    }
}
