/*
 * Starts IrisAnnual with a ReportMailService as the service and ConfigForm.ReadSetting for saved
 * settings, setting AppName first. It also declares a static CampaignService whose two methods
 * forward unchanged to ReportMailService.CurrencyToWords and CurrencyToText. Code that calls
 * CampaignService to format amounts therefore gets ReportMailService's results in this program.
 */
using System;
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
            AppHelpers.RunProgram(args, AppHelpers.ServiceInstance, () => new ConfigForm().Run(), () => new ConfigForm());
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
