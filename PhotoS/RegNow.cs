/*
 * Reads a purchase URL from a registry key, trying the local machine hive first and then the
 * current user hive.
 */
using System;
using Microsoft.Win32;

namespace PhotoS
{

	public class RegNow
	{
		public string RegNowBuyURL = "";

		public RegNow()
		{
			String myProduct;

			myProduct = "PhotoS";
			RegistryKey subKey = Registry.LocalMachine.OpenSubKey(("SOFTWARE\\Digital River\\SoftwarePassport\\" + "Velnozo Software" + "\\" + myProduct + "\\" + "0"));
			if (subKey == null)
			{
				subKey = Registry.CurrentUser.OpenSubKey(("SOFTWARE\\Digital River\\SoftwarePassport\\" + "Velnozo Software" + "\\" + myProduct + "\\" + "0"));
			}

			if (subKey != null)
			{
				// The default argument leaves the URL empty when the key exists but has no BuyURL
				// value.
				RegNowBuyURL = (string)subKey.GetValue("BuyURL", "");
			}

		}
	}
}
