using System;
using System.IO;
using System.ServiceProcess;
using System.Windows.Forms;
using FenviNia;
using Iris;

namespace Norletia
{
    internal static class Program
    {
        [STAThread]
        internal static void Main(string[] args)
        {
            AppHelpers.AppName = "IreneAnnual";
            AppHelpers.ServiceInstance = new CampaignService();
            // Under mono-service the command is the host, not this program.
            if (Path.GetFileName(Environment.GetCommandLineArgs()[0]) != AppHelpers.AppFileName)
            {
                ServiceBase.Run(AppHelpers.ServiceInstance);
                return;
            }
            Application.EnableVisualStyles();
            if (args.Length == 0)
            {
                new ConfigForm().RunInTray();
                return;
            }
            if (args[0] == "insertLicense" && args.Length >= 3)
            {
                AppHelpers.PendingUpdateFile = args[1];
                AppHelpers.PendingUpdateTarget = args[2].Replace("%SPC%", " ");
            }
            Application.Run(new ConfigForm());
        }
    }
}

namespace FenviNia
{
    internal static partial class AppHelpers
    {
        internal static CampaignService ServiceInstance;

        private static string ReadSavedSetting(string key)
        {
            return Norletia.ConfigForm.GetConfigValue(key);
        }
    }
}
