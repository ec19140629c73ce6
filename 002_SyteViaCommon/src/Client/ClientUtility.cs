using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using SyteVia.Common.Properties;
using System.Configuration;
using SyteVia.DriverDetective.ExceptionLogging;

namespace SyteVia.Common.Client
{
    public static class ClientUtility
    {
        /// <summary>
        /// path from environment + distributorName + productName
        /// </summary>
        /// <param name="distributorName">Name of organization that distributes this product</param>
        /// <param name="productName">Name of product unique at distributor</param>
        /// <returns>CSIDL_COMMON_APPDATA + distributorName + productName</returns>               
        public static string GetCommonAppDataPath (string distributorName, string productName)
        {
            return GetAppSpecialFolderPath(Environment.SpecialFolder.CommonApplicationData, distributorName, productName);
        }

        /// <summary>
        /// path from environment + distributorName + productName
        /// </summary>
        /// <param name="distributorName">Name of organization that distributes this product</param>
        /// <param name="productName">Name of product unique at distributor</param>
        /// <returns>CSIDL_APPDATA + distributorName + productName</returns>
        public static string GetUserAppDataPath(string distributorName, string productName)
        {
            return GetAppSpecialFolderPath(Environment.SpecialFolder.ApplicationData, distributorName, productName);
        }

        /// <summary>
        /// path from environment + distributorName + productName
        /// </summary>
        /// <param name="distributorName">Name of organization that distributes this product</param>
        /// <param name="productName">Name of product unique at distributor</param>
        /// <returns>special folder + distributorName + productName, or empty if the special folder is unknown</returns>
        public static string GetAppSpecialFolderPath(Environment.SpecialFolder specialFolder,
                                                        string distributorName,
                                                        string productName)
        {
            string path = Environment.GetFolderPath(specialFolder);
            if (string.IsNullOrEmpty(path))
            {
                // The same call is made a second time before the Win32 fallback is tried.
                path = Environment.GetFolderPath(specialFolder);
            }

            if (string.IsNullOrEmpty(path))
            {
                path = IOUtility.Win32GetSpecialFolderPath(specialFolder);
            }

            if (string.IsNullOrEmpty(path))
            {
                // An unresolved folder gives an empty string rather than a path made only of the
                // distributor and product names.
                return string.Empty;
            }

            // A null or empty name is skipped, so passing neither returns the bare special folder.
            // For example, distributor "Acme" and product "Tool" under C:\ProgramData give
            // C:\ProgramData\Acme\Tool.
            if (!String.IsNullOrEmpty(distributorName))
            {
                path = Path.Combine(path, distributorName);
            }

            if (!String.IsNullOrEmpty(productName))
            {
                path = Path.Combine(path, productName);
            }

            return path;
        }

        public static bool IsDebugMachineEnabled()
        {
            bool isDebugMachine = false;
            string machineNamesEnabled = ConfigurationManager.AppSettings["DebugMachineNamesEnabled"];
            if (!String.IsNullOrEmpty(machineNamesEnabled))
            {
                // Only "true" or "yes" enable the check, in any case; any other non-empty value
                // leaves it off.
                isDebugMachine = string.Compare(machineNamesEnabled, "true", true) == 0;
                if (!isDebugMachine)
                {
                    isDebugMachine = string.Compare(machineNamesEnabled, "yes", true) == 0;
                }
            }
            return isDebugMachine;
        }

        public static bool IsDebugMachine()
        {
            return (IsDebugMachine(Environment.MachineName));
        }

        public static bool IsDebugMachine(string machineName)
        {
            bool result = false;
            string debugMachineNames = ConfigurationManager.AppSettings["DebugMachineNames"];
            if (!string.IsNullOrEmpty(debugMachineNames))
            {
                // Names may be split by semicolons or commas. Empty entries from doubled or
                // trailing separators stay in the array, and spaces around a name are not trimmed,
                // so "a; b" never matches "b".
                string[] names = debugMachineNames.Split(new char[] { ';', ',' });
                for (int i = 0; i < names.Length; i++)
                {
                    string name = names[i];
                    // The comparison ignores case, as Windows machine names do.
                    if (string.Compare(name, machineName, true).Equals(0))
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }
       
        private const string DEBUG_FLAG = @"/debug";

        public static bool IsDebugRequested()
        {
            // When the machine-name switch is on, the config list alone decides and the /debug
            // argument is ignored, even if the list does not name this machine.
            if (IsDebugMachineEnabled())
            {
                return IsDebugMachine();
            }

            string[] args = Environment.GetCommandLineArgs();
            if (args != null && 
                args.Length > 0)
            {
                foreach (string str in args)
                {
                    // The match is case-insensitive and must cover the whole argument, so "/DEBUG"
                    // counts but "/debug:1" does not. The program path in args[0] is checked as
                    // well.
                    if (string.Compare(str, DEBUG_FLAG, true) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool PauseForDebugRequested(string productName)
        {
            return PauseForDebugRequested(productName, false);
        }

        public static bool PauseForDebugRequested(string productName, bool forceMessage)
        {
            bool isPaused = false;
            // forceMessage asks for the attach prompt even when debugging was not requested.
            if (IsDebugRequested() || forceMessage)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    isPaused = true;
                }
                else
                {
                    Process process = Process.GetCurrentProcess();
                    MessageBox.Show(String.Format("To debug {0}, please attach debugger to running process ({1})'{2}'",
                                                    productName, process.Id.ToString(), process.ProcessName), productName);
                    // The modal message box holds this thread until it is dismissed, which gives
                    // time to attach a debugger. The method reports true whether or not one gets
                    // attached.
                    isPaused = true;
                }
            }
            return isPaused;
        }

        public static string AppendDebugRequestedString()
        {
            return ClientUtility.AppendDebugRequestedString(string.Empty);
        }

        public static string AppendDebugRequestedString(string value)
        {
            string newvalue = value;
            // An attached debugger also adds the switch, so a child process started with these
            // arguments asks for debugging as well.
            if (ClientUtility.IsDebugRequested() ||
                System.Diagnostics.Debugger.IsAttached)
            {
                // value must not be null, because Trim is called on it. A space is added only if
                // the text has visible characters, so "" becomes "/debug" and "a" becomes "a
                // /debug".
                if (!string.IsNullOrEmpty(newvalue.Trim()))
                {
                    newvalue += " ";
                }
                newvalue += DEBUG_FLAG;
            }
            return newvalue;
        }

        /// <summary>
        /// Attempt to open the given file; if an error occurs, display a detailed error message.
        /// </summary>
        /// <param name="errorHandle">Handle of the window that should own error messages</param>
        /// <param name="fileName">Name of the file to open</param>
        /// <param name="waitForExit">
        /// If true, wait for process to exit
        /// </param>
        /// <returns>true if successful, false otherwise</returns>
        public static bool OpenFile(IntPtr errorHandle, string fileName, bool waitForExit)
        {
            return OpenFile(errorHandle, fileName, string.Empty, waitForExit);
        }

        public static event EventHandler OpenFileExited;
        public static void OnOpenFileExited(object sender, EventArgs e)
        {
            if (OpenFileExited != null)
            {
                OpenFileExited(sender, e);
            }
        }

        /// <summary>
        /// Attempt to open the given file; if an error occurs, display a detailed error message.
        /// </summary>
        /// <param name="errorHandle">Handle of the window that should own error messages</param>
        /// <param name="fileName">Name of the file to open</param>
        /// <param name="arguments">Command-line arguments passed when opening the file</param>
        /// <returns>true if successful, false otherwise</returns>
        public static bool OpenFile(IntPtr errorHandle,
                                    string fileName,
                                    string arguments,
                                    bool waitForExit)
        {
            Process process = null;

            // A null name returns false without showing any message; an empty name still reaches
            // Start and fails inside the try.
            if (fileName == null)
            {
                return false;
            }
            else if (process == null)
            {
                process = new Process();
            }

            bool isSuccessful = false;
            try
            {
                process.StartInfo = new ProcessStartInfo(fileName, arguments);
                process.StartInfo.UseShellExecute = true;
                // Windows shows its own dialog for shell failures, parented to errorHandle. The
                // catch below still adds its own message boxes for the error codes it maps.
                process.StartInfo.ErrorDialog = true;
                process.StartInfo.ErrorDialogParentHandle = errorHandle;
                process.EnableRaisingEvents = true;

                Uri uri = null;
                // A failed parse leaves uri null, so any string that is not an absolute URI, such
                // as a relative path, is treated as a local file name below.
                Uri.TryCreate(fileName, UriKind.Absolute, out uri);

                FileInfo fi = null;
                if (uri != null)
                {
                    if (uri.IsFile)
                    {
                        fi = new FileInfo(fileName);
                    }
                }
                else
                {
                    fi = new FileInfo(fileName);
                }

                if (fi != null)
                {
                    if (fi.Extension.ToUpper() == ".EXE" ||
                        fi.Extension.ToUpper() == ".COM")
                    {
                        // Only .exe and .com targets get the Exited hook, so OpenFileExited is
                        // raised just for launched programs; a document opened through its
                        // associated app never raises it. A URI that is not a file URI leaves fi
                        // null and gets no hook.
                        process.Exited += new EventHandler(process_Exited);
                    }
                }

                // With UseShellExecute on, Start may hand the file to an already running
                // application, so the process object need not stand for the program that shows the
                // file; Start then returns false and there is no process to wait for.
                if (process.Start() && waitForExit)
                {
                    // The process may already have finished by the time Start returns, so the wait
                    // is skipped in that case.
                    if (!process.HasExited)
                    { 
                        process.WaitForExit();
                    }
                }
                isSuccessful = true;
            }
            catch (System.ComponentModel.Win32Exception win32e)
            {
                // 1155 means Windows doesn't associate user file with any executable
                if (win32e.NativeErrorCode == 1155)
                {
                    // try again with shell32.dll, which shows the Windows Open With dialog
                    process.StartInfo.FileName = Environment.SystemDirectory + "\\rundll32.exe";
                    // The file name is appended unquoted after the OpenAs_RunDLL entry point, so
                    // the Open With dialog is offered for the file that had no association.
                    process.StartInfo.Arguments = Environment.SystemDirectory + "\\shell32.dll, OpenAs_RunDLL " + fileName;
                    // A failure here is not caught by the sibling catch below; it propagates out
                    // of OpenFile to the caller.
                    process.Start();
                    isSuccessful = true;
                }
                else if (win32e.NativeErrorCode == 2)
                {
                    // file wasn't found
                    MessageBox.Show(Resources.FileNotFound, Resources.FileNotFoundCaps,
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    isSuccessful = false;
                }
                else if (win32e.NativeErrorCode == 1223)
                {
                    // user cancelled operation
                    isSuccessful = false;
                }
                else
                {
                    MessageBox.Show(Resources.FileOpenError, Resources.FileAccessError,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    isSuccessful = false;
                }
            }
            catch (Exception e)
            {
                // Anything other than a Win32 error is logged with the file name attached and
                // reported as a failure instead of being rethrown.
                ExceptionProvider.SetExceptionData(e, "FileName", fileName);
                ExceptionProvider.HandleException(e, "Client");
                isSuccessful = false;
            }

            return isSuccessful;
        }

        static void process_Exited(object sender, EventArgs e)
        {
            OnOpenFileExited(sender, e);
        }
    }
}
