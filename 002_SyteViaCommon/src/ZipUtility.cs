using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Windows.Forms;
using System.Xml.Xsl;
using ICSharpCode.SharpZipLib.Zip;
using System.Threading;

namespace SyteVia.Common
{
    public class ZipUtility
    {
        
        #region Data Attributes
        public enum DAMZipFileStatus
        {
            /// <summary>
            /// Contains only 1 file matching a valid installer file name
            /// </summary>
            SingleInstallFile=1,
            /// <summary>
            /// Multiple files matching valid installer file names
            /// </summary>
            MultipleInstallFiles,
            /// <summary>
            /// No installer files
            /// </summary>
            MissingInstallFile,
            /// <summary>
            /// A single EXE file whose name does not match a valid installer file name
            /// </summary>
            NonstandardInstallFileName,
            /// <summary>
            /// Multiple EXE files whose names do not match a valid installer file name
            /// </summary>
            MultipleNonstandardInstallFileNames,
            /// <summary>
            /// Single MSI file
            /// </summary>
            SingleMSIInstallFile,
            /// <summary>
            /// Multiple MSI files
            /// </summary>
            MultipleMSIInstallFiles,
            /// <summary>
            /// Default - It is not known if the zip file contains a single installer file
            /// </summary>
            Unknown=0
        }    
        #endregion Data Attributes

        #region Class Attributes
            /// <summary>
            /// This is written by the worker thread and by callers through StopExtraction, without
            /// any locking.
            /// </summary>
            private bool _stopExtraction = false;


            /// <summary>
            /// Event is raise when a portion of the file has extracted; containing the percentage complete information.
            /// </summary>
            public event ProgressChangedEventHandler progressChanged;


            /// <summary>
            /// Event is raised when the extraction has either finished or failed.  If the zip failed to extract the 
            /// exception will be set in the ExtractionFinishedEventArgs.Exception property.
            /// </summary>
            public event ExtractionFinishedEventHandler extractionFinished;
            
            /// <summary>
            /// Event is raised when an indiviudal file has extracted.
            /// </summary>
            public event FileFinishedExtracting currentFileFinishedExtracting;

            /// <summary>
            /// Returns true if the extraction was stopped by the user.
            /// </summary>
            public bool StopExtraction
            {
                get { return _stopExtraction; }
                set { _stopExtraction = value; }
            }
        #endregion Class Attributes

        #region Events
        /// <summary>
        /// Method for raise the progress changed event.
        /// </summary>
        /// <remarks>
        /// The event arguments include information about the file being extracted as well as information about the file that is extracting and its progress.
        /// </remarks>
        /// <param name="e">Instance of ProgressEventArgs containing information about the zip file being extracted.
        /// </param>
        /// <see cref="ProgressEventArgs"/>
        protected virtual void OnProgressChanged(ProgressEventArgs e)
        {
            // With no handler attached, progress is not reported and extraction cannot be stopped
            // through ContinueRunning.
            if (progressChanged != null)
                progressChanged(this, e);
        }


        /// <summary>
        /// Method for raise the extraction finished event.
        /// </summary>
        /// <remarks>
        /// The event arguments include information on the status of extraction as well as an exception if it failed.
        /// </remarks>
        /// <param name="fileName">The file name of the zip file being extracted.
        /// </param>
        /// <param name="ex">The exception raised during extraction, or null if it succeeded.
        /// </param>
        /// <see cref="ExtractionFinishedEventArgs"/>
        protected virtual void OnExtractionFinished(string fileName, System.Exception ex)
        {
            if (extractionFinished != null)
                extractionFinished(this, new ExtractionFinishedEventArgs(fileName, ex));
        }


        /// <summary>
        /// Method to raise the file finished extracting event.
        /// </summary>
        /// <remarks>
        /// This is event contains the file name of the file that just extracted.
        /// </remarks>
        /// <param name="fileName"> The file name of the file that has finished extracting.
        /// </param>
        protected virtual void OnFileFinishedExtracting(string fileName)
        {
            if (currentFileFinishedExtracting!=null)
                currentFileFinishedExtracting(this, fileName);
        } 
        #endregion Events

        #region Public Methods
        
        /// <summary>
        /// Sets up the extraction from a separate thread.  The extractFromFile is complete file path of the file to be extracted 
        /// and the extractToFolder is the directory to extract the contents to.
        /// </summary>
        /// <remarks>
        /// This code is executed on a background thread of execution.  To receive progress information about this extraction the user needs to
        /// hook up a handler to the  progressChanged event.
        /// </remarks>
        /// <param name="extractFromFile">
        /// The file to be extracted specified in full path format.
        /// </param>
        /// <param name="extractToFolder">
        /// Folder the contents of the zip file will be extracted to.
        /// </param>
        /// <see cref="OnProgressChanged"/>
        public void unZipAsnc(string extractFromFile, string extractToFolder)
        {
            // This returns at once. Every event is raised on a thread pool thread, so Windows
            // Forms handlers have to marshal to the UI thread themselves.
            ThreadPool.QueueUserWorkItem(new WaitCallback(StartUnZippingProcess), BuildArguments(extractFromFile,extractToFolder));              
        }
        
        /// <summary>
        /// Retrieves a collection of Zipentry objects from the specified zip file.
        /// </summary>
        /// <remarks>
        /// This method retrieves all the file names contained in the specified zip file.
        /// </remarks>
        /// <param name="extractFromFile">
        /// The file to be extracted specified in full path format.
        /// </param>
        /// <returns>
        /// ZipEntry collection containing all the file names contained in the zip file specified.
        /// </returns>
        public List<ZipEntry> GetZipFileEntries(string extractFromFile)
        {
            List<ZipEntry> zipEntries = new List<ZipEntry>();
            // Entries are read in stream order. The loop also ends early when StopExtraction is
            // set.
            using (ZipInputStream unZipper = new ZipInputStream(File.OpenRead(extractFromFile)))
            {
                ZipEntry zipEntry = unZipper.GetNextEntry();

                // The first entry is added before any check is made; an empty archive has none.
                do
                {
                    if (zipEntry == null) break;
                    zipEntries.Add(zipEntry);
                }
                while ((zipEntry = unZipper.GetNextEntry()) != null && !StopExtraction);
            }
            return zipEntries;
        }      

        /// <summary>
        /// Method for creating an array of objects.
        /// </summary>
        /// <remarks>
        /// This method is used for passing more than 1 parameter to the thread pool queue.
        /// </remarks>
        /// <param name="extractFromFile">    
        /// The file to be extracted specified in full path format.
        /// </param>
        /// <param name="extractToFolder">
        /// Folder the contents of the zip file will be extracted to.
        /// </param>
        /// <returns>
        /// Array of parameters being sent to the threadpool queue for execution.
        /// </returns>
        protected object[] BuildArguments(string extractFromFile, string extractToFolder)
        {
            // Index order here must match the casts in StartUnZippingProcess.
            object[] args = new object[2];           
            args[0] = extractFromFile;
            args[1] = extractToFolder;

            return args;
        }

        #endregion Public Methods
        #region Private Methods
        /// <summary>
        /// Method used for the callback on the queue user work item.
        /// </summary>
        /// <remarks>
        /// This method just calls the extraction method.  There is a single parameter this parameter is an array.
        /// </remarks>
        /// <param name="args">
        /// Array containing all the arguments being sent on the threadpool queue.
        /// </param> 
        private void StartUnZippingProcess(object args)
        {
            // The argument array always comes from BuildArguments: index 0 is the archive path and
            // index 1 is the target folder.
            ExtractInnerZipFilesRecursively((string)((object[])args)[0], (string)((object[])args)[1]);
        }

        /// <summary>
        /// This method does all the extraction.
        /// </summary>
        /// <remarks>    
        /// This method uses SharpZipLib to extract the files.  This method will read over all the files in the zip file.  An event will
        /// be dispatched every 2048 bytes the read is not complete.  The ProgressEventArgs will contain information about the zip archive.
        /// At conclusion this method will raise the extraction finished event and extracting the extraction finished event args will contain
        /// any errors during extraction.
        /// </remarks>
        /// <param name="extractFromFile">
        /// The file to be extracted specified in full path format.
        /// </param>
        /// <param name="extractToFolder">
        /// Folder the contents of the zip file will be extracted to.
        /// </param>
        /// <see cref="OnFileFinishedExtracting"/>
        /// <see cref="OnProgressChanged"/>
        /// <see cref="OnExtractionFinished"/>
        private void ExtractInnerZipFilesRecursively(string extractFromFile, string extractToFolder)
        {
            FileStream outputStream = null;
            // A folder that was there before the run is not deleted on a stop.
            bool folderExisted = Directory.Exists(extractToFolder);
                
            try
            {
                int fileCheck = 0;
                // The ZipFile is opened only to read the total entry count for progress reporting.
                // The entries themselves are streamed in order through a second handle on the same
                // file.
                using (ZipFile originalZipFile = new ZipFile(File.OpenRead(extractFromFile))) 
                {
                    using (ZipInputStream unZipper = new ZipInputStream(File.OpenRead(extractFromFile)))
                    {
                        ZipEntry zipEntry = unZipper.GetNextEntry();
                        do
                        {
                            // An empty archive has no first entry.
                            if (zipEntry == null) break;

                            // This counts every entry read, including skipped and directory
                            // entries, so it can be compared with the ZipFile count as an entry
                            // index.
                            fileCheck++;

                            string extractedFile = Path.Combine(extractToFolder, zipEntry.Name);

                            // Entries whose combined path resolves outside the target folder, such
                            // as names with "..", are skipped before any directory or file is
                            // created for them.
                            if (!IsInsideFolder(extractToFolder, extractedFile))
                                continue;

                            string fileDirectory = Path.Combine(extractToFolder, Path.GetDirectoryName(zipEntry.Name));

                            // Path.Combine returns the base folder when the entry has no directory
                            // part, so CreateDirectory also makes the target folder itself on the
                            // first file.
                            if (fileDirectory.Length > 0)
                                Directory.CreateDirectory(fileDirectory);

                            // Entries that name only a directory have an empty file name. Their
                            // folder has been created just above, so there is nothing left to
                            // write.
                            if (Path.GetFileName(zipEntry.Name)==string.Empty)
                                continue;
                            
                            // An existing file whose length equals the entry's uncompressed size
                            // is left as it is and not counted as finished. This lets a rerun into
                            // the same folder pass over files that were already written in full.
                            if (!File.Exists(extractedFile) || new FileInfo(extractedFile).Length != zipEntry.Size)
                                outputStream = File.Create(extractedFile);
                            else
                                continue;

                            try
                            {
                                int size = 2048;
                                byte[] data = new byte[2048];
                                long totalProgress = 0;
                                
                                Stopwatch sw = new Stopwatch();
                                sw.Start();
                                while ((size = unZipper.Read(data, 0, data.Length)) > 0)
                                {
                                    outputStream.Write(data, 0, size);
                                    totalProgress = totalProgress + size;
                                    TimeSpan ts = sw.Elapsed;

                                    // Raiese a progress changed event.                     
                                    ProgressEventArgs args = new ProgressEventArgs(extractedFile, totalProgress, zipEntry.Size, (int)originalZipFile.Count, fileCheck);
                                    
                                    OnProgressChanged(args);

                                    // A handler asks to stop by clearing ContinueRunning. The flag
                                    // is read right after the event is raised, and the stop also
                                    // ends the entry loop below.
                                    if (!args.ContinueRunning)
                                    {
                                        StopExtraction = true;
                                        break;
                                    }
                                }

                                // A file cut short by a stop is not reported as finished.
                                if (!StopExtraction)
                                    OnFileFinishedExtracting(zipEntry.Name);
                            }
                            finally
                            {
                                // Each output stream is closed before the next entry is read, even
                                // when a write throws. The exception then goes on to the outer
                                // catch.
                                if (outputStream != null)
                                    outputStream.Dispose();
                            }
                        }
                        while ((zipEntry = unZipper.GetNextEntry()) != null && !StopExtraction);
                        
                        // After a user stop the target folder is deleted recursively when this
                        // extraction created it, so anything that was there before is kept.
                        // Errors while deleting are ignored, so the finished event is still
                        // raised.
                        if (StopExtraction && !folderExisted)
                        {
                            try
                            {
                                Directory.Delete(extractToFolder, true);
                            }
                            catch (Exception) { }
                        }

                        // The flag is cleared once the run ends, whether it completed or was
                        // stopped, so the same instance can list or extract again.
                        StopExtraction = false;

                        OnExtractionFinished(Path.GetFileName(extractFromFile), null);
                    }
                }
            }
            catch(System.Exception exception)
            {
              // Any failure, including a missing or unreadable archive, is reported through the
              // same finished event with the exception attached instead of being thrown. Work on
              // the pool thread therefore never throws to the caller.
              OnExtractionFinished(Path.GetFileName(extractFromFile), exception);              
            }
        }

        /// <summary>
        /// Determines if the file follows the standard DAM naming convention.
        /// </summary>
        /// <remarks>
        /// This method finds all file entries within a zip file for file names that match the entries in the entries
        /// within the ZipSettings.config file.
        /// </remarks>
        /// <param name="validInstallerNames">
        /// The collection of acceptable installer file names.
        /// </param>
        /// <param name="fileNames">
        /// The file names contained in the zip file.
        /// </param>
        /// <returns>
        /// Returns zip file status.
        /// </returns>
        /// <see cref="DAMZipFileStatus"/>
        public ZipUtility.DAMZipFileStatus DetermineZipFileStatus(string[] validInstallerNames, ArrayList fileNames)
        {
            //Iterate over the directory information extracting the attributes we need          
            bool fileFound = false;
            string fileName = string.Empty;
            
            int exeFileCount = 0;
            int fileFoundCount = 0;
            int msiFileCount = 0;
            int fileCount = 0;


            foreach (string zippedFileName in fileNames)
            {
                fileCount = 0;
                fileName = zippedFileName;
                fileFound = false;

                while (fileCount < validInstallerNames.Length)
                {
                    // Names are compared without regard to case, after upper-casing both sides.
                    if (validInstallerNames[fileCount].ToUpper().Equals(fileName.ToUpper()))
                    {
                        //The installer contained a valid file name
                        fileFoundCount++;
                        fileFound = true;
                        break;
                    }

                    fileCount++;
                }
                // A file that matches an accepted installer name is not counted again as an EXE or
                // MSI file.
                if (fileFound)
                    continue;

                // Only the extension decides this. "SETUP.EXE" and "setup.exe" both count.
                if (zippedFileName.ToUpper().EndsWith(".EXE"))
                {
                    exeFileCount++;
                }
                else
                    if (zippedFileName.ToUpper().EndsWith(".MSI"))
                    {
                        msiFileCount++;

                    }

            }

            // The checks are ordered by priority. Any accepted installer name outranks loose EXE
            // files, and EXE files outrank MSI files. For example, one matching name together with
            // three EXE files gives SingleInstallFile.
            if (fileFoundCount == 1)
                return DAMZipFileStatus.SingleInstallFile;

            if (fileFoundCount > 1)
                return DAMZipFileStatus.MultipleInstallFiles;

            if (exeFileCount == 1)
                return DAMZipFileStatus.NonstandardInstallFileName;

            if (exeFileCount > 1)
                return DAMZipFileStatus.MultipleNonstandardInstallFileNames;

            if (msiFileCount == 1)                
                return DAMZipFileStatus.SingleMSIInstallFile;                
            else
                if (msiFileCount > 1)                    
                    return DAMZipFileStatus.MultipleMSIInstallFiles;                

            // This is also the result for an empty list of file names.
            return DAMZipFileStatus.MissingInstallFile;
        }
        

        /// <summary>
        /// Method gets all files and directory names from the MemberDrivers.zip file.
        /// </summary>
        /// <remarks>
        /// This method performs the work of parsing out all file names and then places the file names in the collection
        /// reference that is passed.  This method will also parse out the sub directory structure if it exists.
        /// </remarks>
        /// <param name="extractFromFile">
        /// The file to be extracted specified in full path format.
        /// </param>
        /// <param name="fileNames">
        /// Refrence to the file names array.
        /// </param>
        /// <param name="files">
        /// ZipInnerFile array.
        /// </param>
        /// <param name="subDirectories">
        /// ZipDirectory array.
        /// </param>
        public void ParseEntries(string extractFromFile, ArrayList fileNames, List<ZipInnerFile> files, List<ZipDirectory> subDirectories)
        {
            // The file name list is cleared here, but the files and subDirectories lists are only
            // added to. Callers have to pass those in empty to avoid duplicate entries.
            fileNames.Clear();            
            List<ZipEntry> zipFileEntries = GetZipFileEntries(extractFromFile);

            // Parse all file entries retrieving the file name and directory if it exists.
            foreach (ZipEntry zipFileEntry in zipFileEntries)
            {
                string fullEntryName = zipFileEntry.Name;
                string fileName = string.Empty;
                try
                {
                    fileName = Path.GetFileName(zipFileEntry.Name);
                }
                catch (System.ArgumentException){ continue; }

                // Directory entries add an empty string here, so fileNames can hold more items
                // than there are real files.
                fileNames.Add(fileName);
                string directory = Path.GetDirectoryName(fullEntryName);
       
                if (string.IsNullOrEmpty(directory))
                {
                    if (!string.IsNullOrEmpty(fileName))
                        files.Add(new ZipInnerFile(fileName));
                }
                else
                {
                    // Add sub directories when there are directories parsed
                    string topDirectory = GetDirectory(fullEntryName);
                    // Directories are grouped by their first path segment only. Deeper folders
                    // fall under their top-level folder.
                    ZipDirectory hold = FindDirectory(topDirectory, subDirectories);
                    if (hold == null)
                    {
                        // A new group is made from the full entry name, and FindDirectory matches
                        // on DirectoryName against the top segment. Merging later entries into the
                        // same group relies on ZipDirectory storing just that top segment.
                        hold = new ZipDirectory(fullEntryName);
                        subDirectories.Add(hold);                            
                    }

                    // An entry that is only a directory adds no file.
                    if (string.IsNullOrEmpty(fileName))
                        continue;

                    // The second argument is the path below the top folder. For "drv/x64/a.inf" it
                    // is "x64/a.inf".
                    hold.AddFile(new ZipInnerFile(fileName), GetFile(fullEntryName));
                }
            }
        }

        /// <summary>
        /// Strips out the complete filename leaving just the file name, this method is used when you have directory structure within the 
        /// MemberDriver.zip file.  The filename is within the Name string within the directory.
        /// </summary>
        /// <remarks>
        /// This method scans ther string specified from the index 0 to the first '/' and then returns that string.
        /// This method is ment to work on the Name paramter of the ZipEntry object when there are subdirectories.
        /// </remarks>
        /// <param name="str">
        /// String to be parsed.
        /// </param>
        /// <returns>
        /// string containing the directory name part of the full name.
        /// </returns>
        string GetDirectory(string str)
        {
            // A forward slash, the usual zip separator, is tried before a backslash. For
            // "drv/a.exe" the result is "drv". A name with no separator is returned unchanged.
            int indexOf = str.IndexOf("/");
            if (indexOf == -1)
                indexOf = str.IndexOf("\\");

            if (indexOf > -1)
                return str.Substring(0, indexOf);
            
            return str;
        }

        /// <summary>
        /// Strips out the file name from a complete file name (i.e. strips the directory name if one exists).
        /// </summary>
        /// <remarks>
        /// This method will strip out the directory name if one exists and then returns the remaining string which will
        /// be the file name.
        /// </remarks>
        /// <param name="str">
        /// File name to be stripped.
        /// </param>
        /// <returns>
        /// The file name without any directory information.
        /// </returns>
        string GetFile(string str)
        {   
            // The split happens at the first separator only. "a/b/c.txt" gives "b/c.txt", and a
            // name with no separator gives an empty string.
            int indexOf = str.IndexOf("/");
            if (indexOf == -1)
                indexOf = str.IndexOf("\\");

            if (indexOf > -1)            
                return str.Substring(indexOf + 1, str.Length - (indexOf + 1));
                        
            return string.Empty;
            
        }

        /// <summary>
        /// Retrieves a collection reference to a directory within a collection of directory structures stored as ZippedDirectory objects.
        /// </summary>
        /// <remarks>
        /// This method retrieves a ZippedDirectory object by using the string key which we create based upon the full file name and subdirectory
        /// name.
        /// </remarks>
        /// <param name="directoryName">
        /// The name of the subdirectory
        /// </param>
        /// <param name="directories">
        /// Collection reference to the ZippedDirectory objects
        /// </param>
        /// <returns>
        /// Collection reference to the ZippedDirectory.
        /// </returns>
        ZipDirectory FindDirectory(string directoryName, List<ZipDirectory> directories)
        {
            ZipDirectory dir = null;
            // Iterate over the directories for what we need
            foreach(ZipDirectory directory in directories)
            {
                // Directory names are matched by exact, case-sensitive comparison. "Drv" and "drv"
                // make separate groups.
                if (directory.DirectoryName.Equals(directoryName))
                {
                    dir = directory;
                    break;
                }
            }
            return dir;
        }        

        /// <summary>
        /// This method will find a reference to a ZipDirectory reference in the list of directories passed as an argument.
        /// </summary>
        /// <param name="directoryName">
        /// The subdirectory that will be searched for within the directory stored within the list.
        /// </param>
        /// <param name="directories">
        /// List containing ZipDirectory references to each of the sub directories within the zip file.
        /// </param>
        /// <returns>
        /// True if the directory is found within the ZipDirectory object false if not.
        /// </returns>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // An empty or null base folder is treated as the current directory, so both sides are
            // compared as full paths.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            // The trailing separator keeps a sibling such as "C:\out2\x" from matching the base
            // "C:\out". Without it a prefix test on the bare folder name would accept it.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;

            string fullPath = Path.GetFullPath(path);
            // The comparison ignores case, as Windows paths do, so "C:\Out\a" counts as inside
            // "c:\out\".
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        bool HasDirectory(string directoryName, List<ZipDirectory> directories)
        {
            foreach (ZipDirectory directory in directories)
                if (directory.DirectoryName.Equals(directoryName))
                    return true;

            return false;
        }
        #endregion Private Methods
    }
}
