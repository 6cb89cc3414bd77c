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
            AppHelpers.AppName = "IrisAnnual";
            AppHelpers.ServiceInstance = new ReportMailService();
            // Under mono-service the command is the host, not this program.
            if (Path.GetFileName(Environment.GetCommandLineArgs()[0]) != AppHelpers.AppFileName)
            {
                ServiceBase.Run(AppHelpers.ServiceInstance);
                return;
            }
            Application.EnableVisualStyles();
            if (args.Length == 0)
            {
                new ConfigForm().Run();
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
        internal static ReportMailService ServiceInstance;

        private static string ReadSavedSetting(string key)
        {
            return Norletia.ConfigForm.ReadSetting(key);
        }
    }
}

namespace Iris
{
    /// <summary>
    /// HtmlTable's amount formats, which IreneAnnual declares on its CampaignService, are the
    /// same Confx functions that ReportMailService declares here.
    /// </summary>
    internal static class CampaignService
    {
        internal static string GetCursorDetails(object value)
        {
            return ReportMailService.CurrencyToWords(value);
        }

        internal static string GetCursorText(object value)
        {
            return ReportMailService.CurrencyToText(value);
        }
    }
}
