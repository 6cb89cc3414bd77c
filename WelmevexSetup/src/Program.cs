/*
 * Starts the installer: it sets AppName, then hands the arguments to InstallerForm. Without saved
 * settings, OpenWithCompanyInfo needs an explicit connection string here.
 */
using System;
using FenviNia;

namespace Norletia
{
	internal static class Program
	{
		[STAThread]
		internal static void Main(string[] args)
		{
			AppHelpers.AppName = "WelmevexSetup";
			InstallerForm.LaunchInstaller(args);
		}
	}
}

namespace FenviNia
{
	internal static partial class AppHelpers
	{
		// The installer keeps no saved settings.
		private static string ReadSavedSetting(string key)
		{
			return "";
		}
	}
}
