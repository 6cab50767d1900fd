// Stand-in for the maker's licence library, which is not in the project and can't be had: only
// the members frmMain calls. It holds no key scheme and no key, so CheckLicense always refuses;
// Key1-3 are only kept. The trial count lasts between runs in the current user's registry.
using System;
using Microsoft.Win32;

namespace License
{
	public class License
	{
		public static string CompanyName;
		public static string ProductName;
		public static int Key1, Key2, Key3;

		public static bool CheckLicense()
		{
			return false;
		}

		/// <summary>
		/// True while fewer than max sketches were counted by AddTrial.
		/// </summary>
		public static bool CheckTrial(short max)
		{
			return Trials() < max;
		}

		public static void AddTrial()
		{
			RegistryKey myKey = Registry.CurrentUser.CreateSubKey(KeyName());
			myKey.SetValue("Trials", Trials() + 1);
			myKey.Close();
		}

		private static int Trials()
		{
			RegistryKey myKey = Registry.CurrentUser.OpenSubKey(KeyName());
			if (myKey == null)
				return 0;
			int myTrials = (int)myKey.GetValue("Trials", 0);
			myKey.Close();
			return myTrials;
		}

		private static string KeyName()
		{
			return "Software\\" + CompanyName + "\\" + ProductName;
		}
	}
}
