/*
 * Windows helpers that check for administrator rights, open Explorer, write desktop shortcuts,
 * find the program registered for a file extension, open URLs and collect install details for a
 * file. OpenDefaultBrowser falls back on GetRegisteredApplication when the shell cannot open the
 * URL. GetFileInstallInfo combines version resources, the signing certificate and, when no
 * SoftwareItem is given, a search of the list built by GetInstalledSoftware from the Uninstall
 * registry keys.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Security.Principal;
using System.Threading;
using System.Security;

namespace SyteVia.Common
{
	public static class WindowsUtility
	{
		/// <summary>
		/// Checks if current user is an administrator
		/// </summary>
		/// <returns>True if current user is an administrator and false otherwise</returns>
        public static bool IsRunningAsAdministrator()
        {
            AppDomain appDomain = Thread.GetDomain();
            // The policy must be set before Thread.CurrentPrincipal is read so that the principal
            // is a WindowsPrincipal for the cast; the setting applies to the whole app domain.
            appDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
            WindowsPrincipal principal = (WindowsPrincipal)Thread.CurrentPrincipal;
            
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

		public static void ShowWindowsExplorer()
		{
			// An empty path leaves out the /select argument, so Explorer opens without any item
			// selected.
			ShowWindowsExplorer(string.Empty);
		}

		public static void ShowWindowsExplorer(string path)
		{
			Process p = new Process();
			p.StartInfo.FileName = "explorer.exe";
			if (!string.IsNullOrEmpty(path))
			{
				// The quotes keep a path with spaces as one argument; /select opens the containing
				// folder with the item highlighted.
				p.StartInfo.Arguments = string.Format("/select,\"{0}\"", path);
			}
			p.StartInfo.UseShellExecute = true;
			p.Start();

		}

		public static string CreateDesktopShortcut()
		{
			return CreateShortcut(Application.ProductName, Environment.GetFolderPath(Environment.SpecialFolder.Desktop), Application.ExecutablePath);
		}

		public static string CreateDesktopShortcut(string shortcutName)
		{
			return CreateShortcut(shortcutName, Environment.GetFolderPath(Environment.SpecialFolder.Desktop), Application.ExecutablePath);
		}

		public static string CreateShortcut(string shortcutName, string shortcutFolder, string shortcutTargetFile)
		{
			// The shortcut is a plain-text .url Internet Shortcut, and an existing file with the
			// same name is overwritten.
			string result = Path.Combine(shortcutFolder, shortcutName + ".url");
			using(StreamWriter writer = new StreamWriter(result))
			{
				writer.WriteLine("[InternetShortcut]");
				writer.WriteLine("URL=file:///" + shortcutTargetFile);
				writer.WriteLine("IconIndex=0");
				string icon = shortcutTargetFile.Replace('\\', '/');
				writer.WriteLine("IconFile=" + icon);
				writer.Flush();
			}

			return result;
		}

		public static bool GetRegisteredApplication(string filePathToLaunch)
		{
			string defaultApplicationPath = "";
			string executableString = "";
			// The outputs are thrown away; the result only says whether a handler was found.
			return GetRegisteredApplication(filePathToLaunch, ref defaultApplicationPath, ref executableString);
		}

		public static bool GetRegisteredApplication(string filePathToLaunch, ref string defaultApplicationPath, ref string executableString)
		{
			FileInfo filePathToLaunchInfo = IOUtility.GetFileInfoFromPath(filePathToLaunch);
			if (filePathToLaunchInfo == null)
			{
				return false;
			}
			
			return GetRegisteredApplication(filePathToLaunchInfo.FullName, filePathToLaunchInfo.Extension, ref defaultApplicationPath, ref executableString);
		}

		public static bool GetRegisteredApplication(string filePathToLaunch, string extension, ref string defaultApplicationPath, ref string executableString)
		{
			try
			{
				string RegValue;
				string Value;
				RegistryKey root;

				// "html" and ".html" both become ".html".
				if (!extension.StartsWith("."))
					extension = "." + extension;

				try
				{
					root = Registry.ClassesRoot;
				}
				catch
				{
					return false;
				}

				RegValue = null; Value = null;

				try
				{
					// The extension key's default value names a file type, and that type's
					// shell\open\command default value holds the open command. A missing key or
					// value throws here and gives false.
					using (RegistryKey key2 = root.OpenSubKey(extension))
					{
						RegValue = key2.GetValue(null).ToString();
					}

					using (RegistryKey key3 = root.OpenSubKey(RegValue + @"\shell\open\command"))
					{
						Value = key3.GetValue(null).ToString();
					}

				}
				catch 
				{
					return false;
				}

				// The file placeholder and everything after it are cut off, quoted form first,
				// then bare: "C:\x\app.exe" "%1" -n becomes "C:\x\app.exe". A placeholder at index
				// 0 is not removed.
				int pos = Value.IndexOf(@"""%1""");
				if (pos > 0)
				{
					Value = Value.Substring(0, pos).Trim();
				}

				pos = Value.IndexOf(@"%1");
				if (pos > 0)
				{
					Value = Value.Substring(0, pos).Trim();
				}

				defaultApplicationPath = Value;
				executableString = string.Format("{0} \"{1}\"", Value, filePathToLaunch);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Three attempts, in order: shell-open the URL, start the .html handler with the URL as
		/// argument, then Help.ShowHelp. False only if none of them succeeds.
		/// </summary>
		public static bool OpenDefaultBrowser(string url)
		{
			bool success = false;
			try
			{
				Process p = new Process();
				p.StartInfo.UseShellExecute = true;
				p.StartInfo.FileName = url;
				p.Start();
				
				success = true;
			
			}
			catch (Exception) { }

			if (!success)
			{
				try
				{
					string browserPath = string.Empty;
					string executableString = string.Empty;
					// The URL goes in as the file path, so only the handler path is used from the
					// lookup.
					if (GetRegisteredApplication(url, ".html", ref browserPath, ref executableString))
					{
						Process p = new Process();
						p.StartInfo.UseShellExecute = true;
						p.StartInfo.FileName = browserPath;
						p.StartInfo.Arguments = string.Format("\"{0}\"", url);
						p.Start();
						success = true;
					}
					
				}
				catch
				{
				}
			}

			if (!success)
			{
				try
				{
					Help.ShowHelp(null, url);
					success = true;
				}
				catch
				{					
				}
			}

			return success;
		}

		public static Dictionary<string, string> GetFileInstallInfo(string fileFullName)
		{
			return GetFileInstallInfo(fileFullName, null);
		}

		/// <summary>
		/// The result always holds exactly these keys: ProductDate, ProductVersion,
		/// FileDescription, FileName, Provider and ProductCode. ProductDate is null when the file
		/// has no signing timestamp.
		/// </summary>
		public static Dictionary<string, string> GetFileInstallInfo(string fileFullName, SoftwareItem softwareItem)
		{
			Predicate<SoftwareItem> criteria = null;
			Dictionary<string, string> fileRelatedInfo = new Dictionary<string, string>();
			DateTime? fileDateTime  = IOUtility.GetFileSigningTimestamp(fileFullName);
			if (fileDateTime != null)
			{
				fileRelatedInfo.Add("ProductDate", fileDateTime.Value.ToShortDateString());
			}
			else
			{
				fileRelatedInfo.Add("ProductDate", null);
			}

			FileInfo fileInfo = new FileInfo(fileFullName);
			// Version info is read outside any try block, so a missing file throws to the caller.
			FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(fileFullName);
			string subject = string.Empty;

			try
			{
				// An unsigned file makes this constructor throw, which leaves the subject empty
				// and the Provider empty.
				X509Certificate2 fileCertificate = new X509Certificate2(fileFullName);				
				subject = fileCertificate.Subject.Replace("\"", string.Empty);
			}
			catch
            {
				// expected fail condition
			}

			if (softwareItem == null)
			{
				List<SoftwareItem> installedSoftware = GetInstalledSoftware();
				if (installedSoftware != null && installedSoftware.Count > 0 && fileVersionInfo.FileDescription != null)
				{
					// The first installed item whose description contains the file description
					// wins, compared case-insensitively; an empty file description matches every
					// item, and a file without one is looked up in none.
					criteria = item => item.Description.ToUpper().Contains(fileVersionInfo.FileDescription.ToUpper().Trim());
					softwareItem = installedSoftware.Find(criteria);
				}
			}

			fileRelatedInfo.Add("ProductVersion", fileVersionInfo.ProductVersion);
			fileRelatedInfo.Add("FileDescription", fileVersionInfo.FileDescription);
			fileRelatedInfo.Add("FileName", fileInfo.Name);

			if (string.IsNullOrEmpty(subject))
			{
				fileRelatedInfo.Add("Provider", "");
			}
			else
			{

				// Quotes are stripped first, so O="Example, Labs" becomes O=Example, Labs and the
				// match stops at the comma, giving "Example". From "CN=A, O=Example Labs, C=US" it
				// gives "Example Labs".
				Regex reg = new Regex(@"O=([\d\s\w]*)");
				fileRelatedInfo.Add("Provider", reg.Match(subject).Groups[1].Value);
			}
			
			if (softwareItem != null)
			{
				// The matched item's description overrides the file's own description, and its
				// subkey name becomes ProductCode.
				fileRelatedInfo["FileDescription"] = softwareItem.Description;
				fileRelatedInfo.Add("ProductCode", softwareItem.Key);
			}
			else
			{
				fileRelatedInfo.Add("ProductCode", "");
			}

			return fileRelatedInfo;
		}
		
		/// <summary>
		/// Reads the Uninstall key and, on a 64-bit system, also its Wow6432Node copy. Entries
		/// without a DisplayName or with any SystemComponent value are skipped, and entries present
		/// in both views are kept twice.
		/// </summary>
		public static List<SoftwareItem> GetInstalledSoftware()
		{
			RegistryKey parentKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
			int subKeyCount = parentKey.SubKeyCount;

			List<SoftwareItem> softwareItemList = new List<SoftwareItem>();			
			if (OSHelper.Is64BitOperatingSystem)
			{
				RegistryKey parentKey64bit = Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
				subKeyCount = subKeyCount + parentKey64bit.SubKeyCount;
				string[] subKeyNames64bit = parentKey64bit.GetSubKeyNames();
				for (int i = 0; i < subKeyNames64bit.Length; i++)
				{
					string newKeyPath = subKeyNames64bit[i];
					RegistryKey newKey = parentKey64bit.OpenSubKey(newKeyPath);
					object oDisplayName = newKey.GetValue("DisplayName");
					if (oDisplayName != null)
					{
						object systemComponent = newKey.GetValue("SystemComponent");
						if (systemComponent == null)
						{
							// The opened subkey stays open inside the item and belongs to the
							// caller from here on.
							softwareItemList.Add(new SoftwareItem(oDisplayName.ToString().Trim(), newKey, newKeyPath));
						}
					}
				}
				parentKey64bit.Close();
			}

			string[] subKeyNames = parentKey.GetSubKeyNames();
			for (int i = 0; i < subKeyNames.Length; i++)
			{
				string newKeyPath = subKeyNames[i];
				RegistryKey newKey = parentKey.OpenSubKey(newKeyPath);
			
				object oDisplayName = newKey.GetValue("DisplayName");
				if (oDisplayName != null)
				{
					object systemComponent = newKey.GetValue("SystemComponent");
					if (systemComponent == null)
					{
						softwareItemList.Add(new SoftwareItem(oDisplayName.ToString().Trim(), newKey, newKeyPath));
					}
				}
			}
			parentKey.Close();
			// Sorting uses SoftwareItem.CompareTo, so the list ends up ordered by description.
			softwareItemList.Sort();
			return softwareItemList;
		}
	}
}
