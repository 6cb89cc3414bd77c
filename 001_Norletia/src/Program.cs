using System;

namespace Norletia
{
	internal static class Program
	{
		[STAThread]
		internal static void Main(string[] args)
		{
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
