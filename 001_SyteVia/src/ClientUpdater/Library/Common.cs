/*
 * Static helpers for a client updater. They decide whether debug mode is on from app settings or a
 * "/debug" argument, and show exceptions in a message box, optionally saving them as XML under the
 * user's application data folder. They read entry points and executables from an updater manifest,
 * find which of those files are running or locked, and copy or extract files into place.
 * IsFileLocked probes a file by opening it exclusively, then copying it to a backup and moving it
 * into a temporary folder beside it and back. The only shared state is the lazily built exception
 * file path, and several lookups return null rather than an empty array when nothing is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using System.Xml;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Threading;

using System.Configuration;

using SyteVia.Common.Serialization;

using Microsoft.ApplicationBlocks.Updater;
using Microsoft.SqlServer.MessageBox;
using Microsoft.ApplicationBlocks.Updater.Configuration;

namespace SyteVia.ClientUpdater.Library
{
    /// <summary>
    /// The class has no instance state. Its only static field caches the exception file path.
    /// </summary>
    public static class Common
    {
        #region Get App Configuration Settings

        //Returns a bool value and depends on the appsetting parameter value defined in config file as Debug True or False.
        public static bool IsDebugMachineEnabled()
        {
            bool debugMachine = false;
            string debugMachineNamesEnabled = ConfigurationManager.AppSettings["DebugMachineNamesEnabled"];
            if (!string.IsNullOrEmpty( debugMachineNamesEnabled))
            {
                // Only "true" or "yes", in any case, enable name matching. For example "Yes" gives
                // true, while "1", a missing key or an empty value give false.
                debugMachine = (string.Compare(debugMachineNamesEnabled, "true", true) == 0);
                if (!debugMachine)
                {
                    debugMachine = (string.Compare(debugMachineNamesEnabled, "yes", true) == 0);
                }
            }
            return debugMachine;
        }

        public static bool IsDebugMachine()
        {
            return IsDebugMachine(Environment.MachineName);
        }

        /// <summary>
        /// DebugMachineNames is split on ';' and ',' and each piece is compared case-insensitively
        /// with no trimming. So "PC1, PC2" yields " PC2", which does not match a machine named PC2.
        /// </summary>
        public static bool IsDebugMachine(string machineName)
        {
            bool debugMachine = false;
            string debugMachineNames = ConfigurationManager.AppSettings["DebugMachineNames"];
            string[] names;
            if (!string.IsNullOrEmpty(debugMachineNames))
            {
                names = debugMachineNames.Split(new char[] { ';', ',' });
                foreach (string name in names)
                {
                    if (string.Compare(name, machineName, true) == 0)
                    {
                        debugMachine = true;
                        break;
                    }

                }
            }
            return debugMachine;
        }

        public static bool IsDebugRequested()
        {
            // When name matching is enabled, the command line is never consulted, so "/debug" has
            // no effect and only the machine list decides.
            if(IsDebugMachineEnabled()){
                return IsDebugMachine();
            }
            // The first element is normally the program path, which never equals "/debug", so
            // scanning every element is harmless.
            string[] args = Environment.GetCommandLineArgs();
            if (args != null && args.Length > 0)
            {
                foreach (string arg in args)
                {
                    if (string.Compare(arg, DEBUG_FLAG, true) == 0)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true whenever debug is requested. With no debugger attached, the modal box
        /// blocks this thread until it is dismissed, which gives time to attach using the process
        /// id shown.
        /// </summary>
        public static bool PauseForDebugRequested(string productName)
        {
            if (!IsDebugRequested())
                return false;
            if (Debugger.IsAttached)
                return true;

            Process p = Process.GetCurrentProcess();
            MessageBox.Show(string.Format("To debug {0}, please attach debugger to running process ({1})'{2}'", productName, p.Id, p.ProcessName), productName);

            return true;
        }

        /// <summary>
        /// IsDebugRequested and AppendDebugRequestedString share this one flag, so arguments built
        /// by the latter are recognized by the former.
        /// </summary>
        private const string DEBUG_FLAG = "/debug";

        public static string AppendDebugRequestedString()
        {
            return AppendDebugRequestedString(string.Empty);
        }

        public static string AppendDebugRequestedString(string value)
        {
            // The flag is added when debug is requested or a debugger is already attached.
            // Otherwise value comes back unchanged.
            if ((!Common.IsDebugRequested()) && (!Debugger.IsAttached))
                return value;
            string val = value;
            // value must be non-null here. Examples: "-x" becomes "-x /debug", "" becomes
            // "/debug", and "  " becomes "  /debug", because whitespace-only input gets no
            // separator.
            if (!string.IsNullOrEmpty(val.Trim()))
            {
                val += " ";
            }
            val += DEBUG_FLAG;
            return val;
        }

        #endregion Get App Configuration Settings

        #region Manage Exceptions

        public static void ReportException(Exception ex)
        {
            // Every overload ends in the two-argument form, which optionally saves the file and
            // then shows the box.
            ReportException(ex, false);
        }
        public static void ReportException(Exception ex, bool saveExceptionFile)
        {
            if (saveExceptionFile)
            {
                SaveClientUpdaterExceptionFile(ex);
            }
            ExceptionMessageBox msgBox = new ExceptionMessageBox(ex, ExceptionMessageBoxButtons.OK, ExceptionMessageBoxSymbol.Error);
            // A null owner means the box has no parent window, and execution waits until the user
            // presses OK.
            msgBox.Show(null);
        }
        public static void ReportException(Exception ex, string message)
        {
            ReportException(ex, message, false);
        }
        public static void ReportException(Exception ex, string message, bool saveExceptionFile)
        {
            // The original exception becomes the InnerException, so both the saved file and the
            // box show the wrapper with its message on top.
            Exception aEx = new ApplicationException(message, ex);
            ReportException(aEx, saveExceptionFile);
        }

        private static string _ClientUpdaterExceptionFilePath;
        public static string ClientUpdaterExceptionFilePath
        {
            get
            {
                // The path is computed on first use and then reused. A second computation would
                // yield the same string.
                if (string.IsNullOrEmpty(_ClientUpdaterExceptionFilePath))
                {
                    _ClientUpdaterExceptionFilePath = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "ClientUpdaterException.xml");
                }
                return _ClientUpdaterExceptionFilePath;
            }
        }

        public static void SaveClientUpdaterExceptionFile(Exception ex)
        {
            try
            {
                string path = ClientUpdaterExceptionFilePath;
                // EnsureFileDeleted removes the previous file if it can. Any error while saving is
                // swallowed, so reporting goes on without the file.
                EnsureFileDeleted(path);
                // EnsureFileDeleted derives a process name from the file's base name
                // ("ClientUpdaterException") and kills any process with that name before each
                // retry.
                ExceptionSerializer.SerializeExceptionToFile(ex, path);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns null when the file is absent or can't be read. The file is not removed, so each
        /// call returns the same exception until a later save replaces it.
        /// </summary>
        public static Exception GetSavedClientUpdaterException()
        {
            try
            {
                string path = ClientUpdaterExceptionFilePath;
                if (System.IO.File.Exists(path))
                {
                    return ExceptionSerializer.DeserializeExceptionFromFile(path);
                }
            }
            catch
            {

            }
            return null;
        }

        #endregion Manage Exceptions

        #region Get Manifest Elements

        public static string[] GetManifestEntryPoints(Manifest m)
        {
            // m and m.Application must be non-null at this point, unlike GetManifestProperties,
            // which tolerates both. The start command contributes its file attribute and any
            // nested entryPoint elements.
            List<string> newfiles = AddManifestFile(m.Application.StartCommand, null);
            List<XmlElement> kmProperties = GetManifestProperties(m);
            if (kmProperties != null && kmProperties.Count > 0)
            {
                foreach (XmlElement element in kmProperties)
                {
                    // Properties come back flattened, so an additionalEntryPoints element at any
                    // depth under properties is included. The name match ignores case.
                    if (string.Compare(element.Name, "additionalEntryPoints", true) == 0)
                    {
                        newfiles = AddManifestFile(element, newfiles);
                    }
                }
            }
            // Returns null, not an empty array, when no entry point was found, because
            // AddManifestFile creates the list only when it adds a file.
            if (newfiles != null)
                return newfiles.ToArray();
            return null;
        }
        /// <summary>
        /// Directory parts of each Source are dropped and only the file name is kept, and entry
        /// points are appended after the executables. Duplicates are removed by exact,
        /// case-sensitive text, so "App.exe" and "app.exe" are both kept. The result is never null;
        /// it can be empty.
        /// </summary>
        public static string[] GetManifestExecutables(Manifest m)
        {
            List<string> newfiles = new List<string>();
            // FileInfo.Extension includes the dot, and the comparison ignores case, so "Setup.EXE"
            // counts.
            string[] exts = new string[] { ".exe", ".com", ".cmd", ".bat" };

            bool isExec;
            foreach (FileManifest fm in m.Files)
            {
                isExec = false;
                FileInfo fi = new FileInfo(fm.Source);
                foreach (string ext in exts)
                {
                    if (string.Compare(fi.Extension, ext, true) == 0)
                    {
                        isExec = true;
                        break;
                    }
                }
                if (isExec)
                {
                    newfiles = AddManifestFile(fi.Name, newfiles);
                }
            }

            string[] addlFiles = GetManifestEntryPoints(m);
            if (addlFiles != null && addlFiles.Length > 0)
            {
                foreach (string file in addlFiles)
                {
                    newfiles = AddManifestFile(file, newfiles);
                }
            }
            return newfiles.ToArray();
        }
        /// <summary>
        /// Returns null when the manifest, its Application or its Any element is missing, or when
        /// Any isn't named "properties".
        /// </summary>
        public static List<XmlElement> GetManifestProperties(Manifest m)
        {
            if (m == null)
                return null;
            if (m.Application == null)
                return null;
            if (m.Application.Any == null)
                return null;

            return GetXmlElementProperties(m.Application.Any);
        }
        public static List<XmlElement> GetActivationProcessorProperties(ActivationProcessorProviderData config)
        {
            if (config == null)
                return null;
            if (config.AnyElement == null)
                return null;

            return GetXmlElementProperties(config.AnyElement);
        }

        private static List<XmlElement> GetXmlElementProperties(XmlElement element)
        {
            if (element == null)
                return null;
            // Only an element named "properties" qualifies. Passing false leaves that element out,
            // so the result holds its descendants only.
            if (string.Compare(element.Name, "properties", true) != 0)
                return null;
            return GetXmlNodeList(element, false);
        }
        /// <summary>
        /// Flattens depth-first in pre-order: each child element is added before its own children.
        /// For properties &gt; a &gt; b plus a sibling c, the result is [a, b, c]. Text and comment
        /// nodes are skipped, and an element without children gives an empty list, not null.
        /// </summary>
        private static List<XmlElement> GetXmlNodeList(XmlElement element, bool addParameterElement)
        {
            if (element == null)
                return null;

            List<XmlElement> list = new List<XmlElement>();
            if (addParameterElement)
            {
                list.Add(element);
            }

            if (element.ChildNodes != null && element.ChildNodes.Count > 0)
            {
                foreach (XmlNode node in element.ChildNodes)
                {
                    if (node is XmlElement)
                    {

                        List<XmlElement> kmList = GetXmlNodeList((XmlElement)node, true);
                        if (kmList != null && kmList.Count > 0)
                        {
                            list.AddRange(kmList);
                        }
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// The file attribute is split on ';' and ',' without trimming, so "a.exe; b.exe" yields
        /// "a.exe" and " b.exe". Empty pieces are dropped by the string overload. Child elements
        /// are followed only when their local name contains "entryPoint", a case-sensitive test
        /// that also covers exact equality.
        /// </summary>
        private static List<string> AddManifestFile(XmlElement element, List<string> list)
        {
            if (element == null)
                return list;

            if (element.HasAttribute("file"))
            {

                string filenames = element.Attributes["file"].Value;
                string[] names = filenames.Split(new char[] { ';', ',' });

                foreach (string name in names)
                {
                    list = AddManifestFile(name, list);
                }
            }

            if (element.HasChildNodes)
            {
                foreach (XmlNode node in element.ChildNodes)
                {
                    if ((node is XmlElement) && ((node.LocalName == "entryPoint") || (node.LocalName.Contains("entryPoint"))))
                    {
                        list = AddManifestFile((XmlElement)node, list);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// The list is created lazily, so a caller that passes null gets null back when nothing was
        /// added. Callers must always keep the returned reference, because it may be a new list.
        /// </summary>
        private static List<string> AddManifestFile(string file, List<string> list)
        {
            if (string.IsNullOrEmpty(file))
                return list;
            if (list == null)
                list = new List<string>();
            else
                if (list.Contains(file))
                    return list;
            list.Add(file);
            return list;
        }

        public static string GetFileNameNoExtension(string fileName)
        {
            // Only the last extension is removed: "C:\app\Tool.exe" gives "Tool" and "a.b.exe"
            // gives "a.b". An empty or invalid path makes FileInfo throw, which is why callers
            // filter empties first.
            FileInfo info = new FileInfo(fileName);
            return Path.GetFileNameWithoutExtension(info.Name);
        }

        /// <summary>
        /// Null input gives an empty array. Null or empty entries are skipped, and repeated base
        /// names are kept once, in first-seen order.
        /// </summary>
        public static string[] GetFileNamesNoExtension(string[] fileNames)
        {
            List<string> names = new List<string>();
            if (fileNames != null)
            {
                foreach (string fileName in fileNames)
                {
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        string shortName = GetFileNameNoExtension(fileName);
                        if ((!string.IsNullOrEmpty(shortName)) && (!names.Contains(shortName)))
                        {
                            names.Add(shortName);
                        }
                    }
                }
            }
            return names.ToArray();
        }

        /// <summary>
        /// Each file name is mapped to a process name by dropping its directory and extension. At
        /// most one id is recorded per file name, and null is returned when none is running.
        /// </summary>
        public static int[] GetRunningProcessIds(string[] fileNames, bool excludeCurrentProcess)
        {
            List<int> Ids = new List<int>();
            int currentProcessId = Process.GetCurrentProcess().Id;

            if (fileNames != null && fileNames.Length > 0)
            {
                foreach (string fileName in fileNames)
                {
                    string processName = GetFileNameNoExtension(fileName);
                    Process[] processes = Process.GetProcessesByName(processName);
                    if (processes != null && processes.Length > 0)
                    {
                        foreach (Process p in processes)
                        {
                            try
                            {
                                // The Ids check keeps two file names that map to the same process,
                                // such as "a.exe" and "a.com", from adding the same id twice.
                                if (((excludeCurrentProcess) && (p.Id == currentProcessId)) || (Ids.Contains(p.Id)))
                                    continue;

                                bool isRunning = false;
                                try
                                {
                                    isRunning = IsProcessRunning(p);
                                }
                                catch
                                {
                                    //if we get and error, the process could be in the states of starting or exiting - this
                                    //happens when we open KM while the UpdateLoader is running.  Setting this to true ensures
                                    //that the updater displays the waiting form.
                                    isRunning = true;
                                }
                                if (isRunning)
                                {
                                    Ids.Add(p.Id);
                                    // One running instance is enough to report this name, so the
                                    // remaining processes are skipped.
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                                //We want to skip any kind of error because we haven't figured out which process is not exited.
                            }
                        }
                    }
                }
                if (Ids.Count > 0)
                    return Ids.ToArray();
            }
            return null;
        }
        /// <summary>
        /// Returns the file names exactly as passed in, not process names, and null when none
        /// qualifies. A name that is repeated in the input is reported once.
        /// </summary>
        public static string[] GetRunningFileNames(string[] fileNames, bool excludeCurrentProcess)
        {
            List<string> names = new List<string>();
            int currentProcessId = Process.GetCurrentProcess().Id;

            if (fileNames != null && fileNames.Length > 0)
            {
                foreach (string fileName in fileNames)
                {
                    string processName = GetFileNameNoExtension(fileName);
                    Process[] processes = Process.GetProcessesByName(processName);
                    if (processes != null && processes.Length > 0)
                    {
                        foreach (Process p in processes)
                        {
                            try
                            {
                                // Once this fileName is listed, its other processes are skipped,
                                // so repeated input names produce a single entry.
                                if (((excludeCurrentProcess) && (p.Id == currentProcessId)) || (names.Contains(fileName)))
                                    continue;

                                bool isRunning = false;
                                try
                                {
                                    isRunning = IsProcessRunning(p);
                                }
                                catch
                                {
                                    //if we get and error, the process could be in the states of starting or exiting - this
                                    //happens when we open KM while the UpdateLoader is running.  Setting this to true ensures
                                    //that the updater displays the waiting form.
                                    isRunning = true;
                                }
                                if (isRunning)
                                {
                                    names.Add(fileName);
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                                //We want to skip any kind of error because we haven't figured out which process is not exited.
                            }
                        }
                    }
                    else
                    {
                        // When no process has the name, the file itself is probed for a lock, so a
                        // file held by a process with another name still counts. A relative name
                        // resolves against this assembly's folder, while an absolute one is used
                        // unchanged by Path.Combine.
                        if (IsFileLocked(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), fileName)))
                        {
                            names.Add(fileName);
                        }
                    }
                }
                if (names.Count > 0)
                    return names.ToArray();
            }
            return null;
        }
        public static string[] GetRunningProcessNames(string[] fileNames, bool excludeCurrentProcess)
        {

            // Because GetFileNamesNoExtension removes repeats, running "a.exe" and "a.com"
            // together give a single "a".
            string[] names = GetRunningFileNames(fileNames, excludeCurrentProcess);
            if (names != null && names.Length > 0)
            {
                return GetFileNamesNoExtension(names);
            }
            return null;
        }
        /// <summary>
        /// A null process gives false and a live one gives true. For an exited process, the answer
        /// is whether its executable file is still locked. Any exception from these queries yields
        /// true, so doubt counts as running.
        /// </summary>
        public static bool IsProcessRunning(Process p)
        {
            try
            {
                if (p == null)
                    return false;

                if (!p.HasExited)
                    return true;

                return IsFileLocked(p.MainModule.FileName);
            }
            catch (Exception)
            {
                return true;
            }
        }

        public static bool IsFileLocked(string path)
        {
            return IsFileLocked(new FileInfo(path));
        }
        /// <summary>
        /// A missing file counts as not locked. Otherwise a failed exclusive open, a failed backup
        /// copy, or a failed move into the temporary folder counts as locked. The file is always
        /// moved back or restored from the backup, and the backup and the folder are then removed.
        /// ReadOnly and Hidden attributes cleared on the way stay cleared afterward.
        /// </summary>
        public static bool IsFileLocked(FileInfo file)
        {
            if (!file.Exists)
                return false;

            //remove readonly and hidden attributes so any locked readonly files appear locked
            string filePath = file.FullName;

            #region Immediate DetectionOf A File Being Locked

            try
            {
                // File.Open without a share argument asks for no sharing, so the open fails
                // whenever any other handle is open on the file.
                using (System.IO.FileStream ifs = System.IO.File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite))
                {
                    //if we can open the file for exclusive access, then it's not being used by anything else
                }
            }
            catch (UnauthorizedAccessException) when ((file.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                // A read-only file can't be opened for writing; its attributes are cleared below
                // and the move test decides.
            }
            catch
            {
                return true;
            }

            #endregion Immediate DetectionOf A File Being Locked

            #region Detect If File Is Readonly/Hidden And Set Attributes For Reliable Detection

            try
            {
                //make sure readonly and hidden attributes are removed IF SET
                bool fileUnset = false;
                FileAttributes attZero = File.GetAttributes(filePath);
                if ((attZero & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // The attributes are masked in a local copy and written back once, and only
                    // when something changed.
                    attZero = attZero & ~(FileAttributes.ReadOnly);
                    fileUnset = true;
                }
                if ((attZero & FileAttributes.Hidden) == FileAttributes.Hidden)
                {
                    attZero = attZero & ~(FileAttributes.Hidden);
                    fileUnset = true;
                }
                if (fileUnset)
                {
                    System.IO.File.SetAttributes(filePath, attZero);
                }
            }
            catch //happens if we don't have the rights - but we'll still read it as locked in our processing below
            {
            }

            #endregion Detect If File Is Readonly/Hidden And Set Attributes For Reliable Detection

            #region Short Hand Filenames and Temp Folder Paths

            string shortFileName = Path.GetFileName(filePath);
            string dirName = Path.GetDirectoryName(filePath);
            // The folder sits in the file's own directory, so the move below stays on the same
            // volume. It is deleted recursively at the end, together with anything already inside
            // it.
            string tempdir = Path.Combine(dirName, "UpdaterTemp");

            #endregion Short Hand Filenames and Temp Folder Paths

            #region Create Temp Folder And OUTER TRY FINALLY: Delete Temp Folder When Finished

            try
            {
                // "UpdaterTemp" has no extension, so CreateFolder treats it as a folder and
                // creates it.
                CreateFolder(tempdir); //Create temp folder to temporarily backup and try moving the file
            }
            catch //won't happen but protecting with exception anyway
            {
            }

            //check on the directory, though it shouldn't be necessary since we just created it
            if (!Directory.Exists(tempdir))
                return false;

            #endregion Create Temp Folder And OUTER TRY FINALLY: Delete Temp Folder When Finished

            #region OUTER TRY FINALLY: Delete Backup File At End

            try
            {
                #region Making A Backup As Locked File Copy

                // For example, Tool.exe is backed up to UpdaterTemp\Tool.exe.bak.
                string tempfilebak = Path.Combine(tempdir, string.Format("{0}.bak", shortFileName));
                try
                {
                    System.IO.File.Copy(filePath, tempfilebak); //Try to get a backup
                }
                catch //won't happen but protecting with exception anyway
                {
                }
                // A copy that could not be made means the file could not be read, so it is
                // reported as locked.
                if (!File.Exists(tempfilebak))
                    return true; //looks locked

                #endregion Making A Backup As Locked File Copy

                #region Attempt To Move Original File In Temp Folder

                //We move the original so that if the process still has control of the file it will be unable to execute.  Also, if we find a file that can exclusively open (above), then we test the move.  We can't create a backup and just try to copy it over.
                try
                {
                    // The original keeps its name inside the temporary folder, which gives the
                    // move-back below a known source.
                    string moveTempFileName = Path.Combine(tempdir, shortFileName);
                    try
                    {
                        File.Move(filePath, moveTempFileName); //May limit processess access BUT, I found the move procedure takes time and still allows the process to open and if so, an exception is NOT returned to determine if it is locked.
                    }
                    catch //won't happen but protecting with exception anyway
                    {
                    }
                    if (!File.Exists(moveTempFileName)) //Was it moved?
                        return true; //Looks Locked

                    #region LAST TRY: Report Locked Or Not Based On If Original File Exists

                    try
                    {
                        // The file is considered free only when it appears in the folder and has
                        // left its original place.
                        if (File.Exists(filePath)) //Still Exists? Means that it failed to move, no rights, etc.
                            return true; //Looks Locked

                        return false; //Original File Is Gone... Did not fail move which means it can be Opend exclusively and cannot execute, therefore it is not locked.
                    }
                    finally
                    {
                        #region Move File Back FINALLY

                        //WE MUST MOVE IT BACK BEFORE FINISHING. MAKE SURE WE ALWAYS DO THIS

                        try
                        {
                            // This finally runs before either return value leaves, so the file is
                            // back in place before the caller sees the result. If both the move
                            // and the copy back throw, that exception escapes IsFileLocked after
                            // the outer finally blocks run.
                            File.Move(moveTempFileName, filePath);
                        }
                        catch //attempt failed, but we untested option to copy the file back, it might still work
                        {
                            File.Copy(tempfilebak, filePath); //USE UNTESTED HERE
                        }

                        #endregion Move File Back FINALLY

                    }

                    #endregion LAST TRY: Report Locked Or Not Based On If Original File Exists
                }
                finally
                {
                    #region Remove File And Folder Finally

                    try
                    {
                        // This runs even when the move-back fell back to the backup copy. The file
                        // copied back into place stays where it is.
                        File.Delete(tempfilebak);
                    }
                    catch
                    {
                    }
                    #endregion Remove File And Folder Finally


                }

                #endregion Attempt To Move Original File In Temp Folder
            }
            finally
            {
                #region Delete Temp Folder FINALLY

                try
                {
                    // If the original could not be moved back, the moved copy is still inside this
                    // folder and is removed here along with it.
                    Directory.Delete(tempdir, true);
                }
                catch
                {
                }

                #endregion Delete Temp Folder FINALLY
            }
            #endregion OUTER TRY FINALLY: Delete Backup File At End

        }

        #endregion Get Manifest Elements

        #region File Routines

        //This method parses the folder path looking for nonexisting directories and Creates nonexisting directories
        public static void CreateFolder(string path)
        {
            string tmp = string.Empty;
            FileInfo fi = new FileInfo(path);
            // A path with an extension is taken as a file, and its directory is created. For
            // example "C:\a\b\file.txt" creates "C:\a\b", while "C:\a\b" itself is created as
            // given.
            if (string.IsNullOrEmpty(fi.Extension))
            {
                tmp = fi.FullName;
            }
            else
            {
                tmp = fi.Directory.FullName;
            }
            if (!System.IO.Directory.GetParent(tmp).Exists)
            {
                // Parent folders are created first, one recursion level per missing level, before
                // the folder itself.
                CreateFolder(System.IO.Directory.GetParent(tmp).FullName);
            }
            if (!System.IO.Directory.Exists(tmp))
            {
                System.IO.Directory.CreateDirectory(tmp);
            }
        }

        public static void EnsureFileDeleted(string path)
        {
            FileInfo fi = new FileInfo(path);
            string processName = Path.GetFileNameWithoutExtension(fi.Name);
            // Each pass resets attributes and tries to delete. It then kills every process whose
            // name equals the file name without extension and waits two seconds. After ten passes
            // a file that another process holds, or that can't be deleted, is left in place.
            int passes = 0;
            while (File.Exists(path) && passes++ < 10)
            {
                try
                {
                    FileAttributes attrs = File.GetAttributes(path);
                    // Normal is only valid on its own, so setting it clears ReadOnly, Hidden and
                    // the other flags that would stop File.Delete.
                    if ((attrs & FileAttributes.Normal) != FileAttributes.Normal)
                        File.SetAttributes(path, FileAttributes.Normal);
                    File.Delete(path);

                }
                catch
                {
                }
                if (File.Exists(path))
                {
                    try
                    {
                        // The process name is the file name without its extension: deleting
                        // "C:\T\Tool.exe" kills every process named Tool.
                        Process[] p = Process.GetProcessesByName(processName);
                        if (p != null && p.Length > 0)
                        {
                            foreach (Process pr in p)
                            {
                                pr.Kill();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (File.Exists(path))
                {
                    // With ten passes of two seconds each, a file that never goes away holds the
                    // caller for about twenty seconds plus the work of each pass.
                    System.Threading.Thread.Sleep(2000);
                }
            }
        }


        public static string CopyLocalFile(string fileName, string targetFileDirectory)
        {
            // The file keeps its own name at the target.
            return CopyLocalFile(fileName, targetFileDirectory, fileName);
        }
        /// <summary>
        /// Returns an empty string when the source name or the target folder is empty, or when the
        /// source file doesn't exist. An empty target name falls back to the source name. The
        /// source resolves against this assembly's folder. For example ("Loader.exe", "C:\T", null)
        /// copies into and returns "C:\T\Loader.exe".
        /// </summary>
        public static string CopyLocalFile(string sourceFileName, string targetFileDirectory, string targetFileName)
        {
            if (string.IsNullOrEmpty(sourceFileName))
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(targetFileDirectory))
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(targetFileName))
            {
                targetFileName = sourceFileName;
            }
            // The target folder is created before the source check, so it can exist even when the
            // method returns an empty string.
            CreateFolder(targetFileDirectory);
            string sourcePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), sourceFileName);
            string targetPath = System.IO.Path.Combine(targetFileDirectory, targetFileName);
            if (!System.IO.File.Exists(sourcePath))
            {
                return string.Empty;
            }
            // The target must be cleared first. Processes named after the target's base name may
            // be killed, and errors from the copy below are not caught.
            EnsureFileDeleted(targetPath);
            System.IO.File.Copy(sourcePath, targetPath, true);
            FileAttributes attrs = File.GetAttributes(targetPath);
            if ((attrs & FileAttributes.Normal) != FileAttributes.Normal)
                File.SetAttributes(targetPath, FileAttributes.Normal);

            return targetPath;
        }

        /// <summary>
        /// resourceName must name a resource embedded in this assembly, and targetFileDirectory
        /// must already exist, because FileMode.Create makes no folders. If the old target survives
        /// EnsureFileDeleted, nothing is written and an empty string is returned.
        /// </summary>
        public static string ExtractResourceStream(string resourceName, string targetFileDirectory, string targetFileName)
        {
            string targetPath = System.IO.Path.Combine(targetFileDirectory, targetFileName);

            EnsureFileDeleted(targetPath);

            if (!System.IO.File.Exists(targetPath))
            {
                using (System.IO.Stream inStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    using (System.IO.FileStream outStream = new System.IO.FileStream(targetPath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    {
                        using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(outStream))
                        {
                            const int bufferSize = 1024;
                            byte[] buffer = new byte[bufferSize];
                            int bytesRead = 0;
                            // The copy runs in chunks of 1024 bytes and stops after the first read
                            // that returns less than a full buffer. A 2500-byte resource is read
                            // as 1024, 1024 and 452 bytes.
                            do
                            {
                                bytesRead = inStream.Read(buffer, 0, bufferSize);
                                writer.Write(buffer, 0, bytesRead);
                            } while (bytesRead >= bufferSize);
                        }
                    }
                }
                // The fresh copy is set to Normal so that later deletes and overwrites aren't
                // blocked by ReadOnly or Hidden.
                FileAttributes attrs = File.GetAttributes(targetPath);
                if ((attrs & FileAttributes.Normal) != FileAttributes.Normal)
                    File.SetAttributes(targetPath, FileAttributes.Normal);
                return targetPath;
            }
            return string.Empty;
        }


        #endregion File Routines

    }
}
