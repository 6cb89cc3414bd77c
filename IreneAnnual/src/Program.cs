/*
 * Starts IreneAnnual. It sets AppName before anything reads it, keeps a CampaignService in
 * ServiceInstance and passes it to RunProgram with tray and window starters built on ConfigForm.
 * Saved settings come from ConfigForm.GetConfigValue.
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
            AppHelpers.AppName = "IreneAnnual";
            AppHelpers.ServiceInstance = new CampaignService();
            AppHelpers.RunProgram(args, AppHelpers.ServiceInstance, () => new ConfigForm().RunInTray(), () => new ConfigForm());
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
