using System;
using System.Net;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace SyteVia.Common
{
    /// <summary>
    /// Provides functionality to manage files on an FTP server
    /// </summary>
    public static class FtpUtility
    {

        #region FileOperations

        /// <summary>
        /// Uploads a file or a folder (including files with the given extensions) to the specified FTP server
        /// </summary>
        /// <param name="parameters">The upload parameters</param>
        /// <returns>A list of successfully uploaded files</returns>
        /// <exception cref="System.ArgumentNullException">The LocalPath parameter is a null reference (Nothing in Visual Basic) </exception>
        /// <exception cref="System.ArgumentException">The local path does not exist</exception>
        /// <exception cref="FtpFileOperationException">Upload of file failed</exception>
        public static string[] FtpUploadFiles(FtpOperationParameters parameters)
        {
            List<String> uploadedFiles;

            ConnectionParametersValidate(parameters);

            if (string.IsNullOrEmpty(parameters.LocalPath)) throw new ArgumentNullException("parameters.LocalPath");
            if (!IOUtility.PathExists(parameters.LocalPath))
                throw new ArgumentException(string.Format("The local path '{0}' does not exist", parameters.LocalPath));

            // A path that exists but is neither file nor folder falls through and returns null.
            if (IOUtility.PathIsFile(parameters.LocalPath))
            {
                // Upload the file from the local file system
                if (FtpUploadFile(parameters, new FileInfo(parameters.LocalPath)))
                {
                    string[] files = new string[1];
                    files[0] = parameters.LocalPath;

                    return files;
                }
                else
                    return null;
            }
            else if (IOUtility.PathIsDirectory(parameters.LocalPath))
            {
                // Upload the files in the directory from the local file system
                uploadedFiles = new List<string>();

                FtpUploadDirectory(parameters, new DirectoryInfo(parameters.LocalPath), uploadedFiles);

                // May return an empty array if nothing was uploaded, while a single file that is
                // skipped or cancelled gives null.
                return uploadedFiles.ToArray();
            }
            else
                return null;
        }

        /// <summary>
        /// Uploads a file to the specified FTP server
        /// </summary>
        /// <param name="parameters">The upload parameters</param>
        /// <param name="file">The file to upload</param>
        /// <exception cref="FtpFileOperationException">Upload of file failed</exception>
        private static bool FtpUploadFile(FtpConnectionParameters parameters, FileInfo file)
        {
            string ftpPath;
            FtpWebRequest uploadRequest;
            FtpOperationParameters opParameters;
            int buffLength;
            byte[] buff;
            int contentLen;
            FileStream backupFileStream;
            Stream requestStream;
            bool result;

            long ftpFileSize;
            long fileSize;
            FtpFileOperationException exception;
            FtpFileOperationCancelEventArgs cancelArgs;

            const string operation = "Upload";

            if (file == null) return false;

            if (file.Exists == false) return false;

            // Get the remote FTP path
            ftpPath = FtpGetServerFilePath(parameters, file.FullName);

            // Makes sure the remote folder exists before the size probe and upload; a folder that
            // can't be made is reported as the file's error.
            if (!FtpCreateDirectory(parameters, ftpPath))
            {
                exception = new FtpFileOperationException(string.Format("Creation of folder '{0}' failed", ftpPath));
                if (parameters is FtpOperationParameters)
                    ((FtpOperationParameters)parameters).OnFileOperationError(new FtpFileOperationErrorEventArgs(file.FullName, operation, exception));
                throw exception;
            }

            if (parameters is FtpOperationParameters)
            {
                opParameters = (FtpOperationParameters)parameters;

                if (opParameters.OverwriteExisting == false)
                {
                    // Skips only when the remote size matches exactly; a missing file reads as
                    // size 0, so an empty local file is also taken to be present and is skipped.
                    ftpFileSize = FtpFileGetSize(parameters, ftpPath, file.Name);

                    if (ftpFileSize == file.Length)
                    {
                        // A skip is reported through the progress event rather than success, and
                        // returns false so the file is not added to the uploaded list.
                        opParameters.OnFileOperationSkipping(new FtpFileOperationEventArgs(file.FullName, operation));
                        return false;
                    }
                }

                // The cancel event is raised only after the existence check, so handlers are asked
                // only about files that will really be sent.
                cancelArgs = new FtpFileOperationCancelEventArgs(file.FullName, operation);

                opParameters.OnFileOperationStarting(cancelArgs);

                if (cancelArgs.Cancel)
                {
                    opParameters.OnFileOperationSkipping(new FtpFileOperationEventArgs(file.FullName, operation));
                    return false;
                }
            }

            result = false;

            try
            {
                // Create the FTP request message and setup it
                uploadRequest = FtpCreateRequest(parameters, ftpPath, file.Name);

                uploadRequest.Method = System.Net.WebRequestMethods.Ftp.UploadFile;
                // The declared length equals the local size, which the check after upload compares
                // against.
                uploadRequest.ContentLength = file.Length;

                buffLength = 2048;
                buff = new byte[buffLength];

                // The file is streamed in 2048-byte pieces, so memory use stays fixed whatever the
                // file size.
                using (backupFileStream = IOUtility.FileGetStream(file.FullName))
                {
                    using (requestStream = uploadRequest.GetRequestStream())
                    {
                        // Upload the file until end of the stream is reached
                        contentLen = backupFileStream.Read(buff, 0, buffLength);

                        while (contentLen > 0)
                        {
                            requestStream.Write(buff, 0, contentLen);
                            contentLen = backupFileStream.Read(buff, 0, buffLength);
                        }
                    }
                }

                // Once all data has been written, validate the file
                fileSize = FtpFileGetSize(parameters, ftpPath, file.Name);

                if (fileSize != file.Length)
                {
                    // If the file length on the FTP server is different than the one on the local machine,
                    // then an error occured during the upload, and we must warn the user by throwing a FtpFileOperationException.
                    var errorMessage = string.Format("Validation of file '{0}' failed (ServerFileSize={1}; LocalFileSize={2})", file.Name, fileSize.ToString(), file.Length.ToString());

                    exception = new FtpFileOperationException(errorMessage);

                    // The error event is raised here before the throw, because the
                    // FtpFileOperationException catch below rethrows without raising it again.
                    if (parameters is FtpOperationParameters)
                        ((FtpOperationParameters)parameters).OnFileOperationError(new FtpFileOperationErrorEventArgs(file.FullName, operation, exception));

                    throw exception;
                }
                else
                {
                    result = true;

                    if (parameters is FtpOperationParameters)
                        ((FtpOperationParameters)parameters).OnFileOperationComplete(new FtpFileOperationEventArgs(file.FullName, operation));
                }
            }
            catch (FtpFileOperationException)
            {
                // Kept apart from the general catch so that a validation failure is neither
                // wrapped nor reported twice.
                throw;
            }
            catch (Exception ex)
            {
                if (parameters is FtpOperationParameters)
                    ((FtpOperationParameters)parameters).OnFileOperationError(new FtpFileOperationErrorEventArgs(file.FullName, operation, ex));

                // Every other failure, network or file access alike, is reported once and wrapped,
                // so callers only see FtpFileOperationException.
                throw new FtpFileOperationException(string.Format("Upload of file '{0}' failed", file.FullName), ex);
            }

            return result;
        }

        /// <summary>
        /// Uploads a directory (and its sub-directories) from the local file system to the specified FTP server
        /// </summary>
        /// <param name="parameters">The operation parameters</param>
        /// <param name="localDirectory">The directory to upload to the FTP server</param>
        /// <param name="uploadedFiles">The list receiving the uploaded files</param>
        private static void FtpUploadDirectory(FtpOperationParameters parameters, DirectoryInfo localDirectory, List<String> uploadedFiles)
        {
            // Errors while listing files or subfolders are swallowed, so a folder that cannot be
            // read is skipped instead of ending the whole upload.
            FileInfo[] files = null;
            DirectoryInfo[] subDirectories = null;

            if (localDirectory == null)
                return;

            if (localDirectory.Exists == false)
                return;

            try
            {
                files = localDirectory.GetFiles();
            }
            catch { }

            // Upload all the files in the directory
            // Filter them using the specified file extensions
            if (files != null && files.Length > 0)
            {
                foreach (FileInfo fileToUpload in files)
                {
                    if (!IsExtensionSupported(parameters.FileExtensions, fileToUpload))
                        continue;

                    try
                    {
                        if (FtpUploadFile(parameters, fileToUpload))
                        {
                            uploadedFiles.Add(fileToUpload.FullName);
                        }
                    }
                    catch (FtpFileOperationException) { }
                }
            }

            // If the FTP parameters specify that the directory is to be uploaded recursively 
            // then upload all subdirectories
            if (parameters.Recursive == false)
                return;

            try
            {
                subDirectories = localDirectory.GetDirectories();
            }
            catch { }

            if (subDirectories == null)
            {
                return;
            }

            foreach (var subDirectory in subDirectories)
            {
                // Every level uses the same parameters, so paths are always mapped against the
                // top-level LocalPath.
                FtpUploadDirectory(parameters, subDirectory, uploadedFiles);
            }
        }


        /// <summary>
        /// Checks the parameters for downloading files from the FTP server to the local path
        /// </summary>
        /// <param name="parameters">The ftp parameters</param>
        /// <exception cref="System.ArgumentNullException">Local path is null</exception>
        public static string[] FtpDownloadFiles(FtpOperationParameters parameters)
        {
            ConnectionParametersValidate(parameters);

            if (string.IsNullOrEmpty(parameters.LocalPath)) throw new ArgumentNullException("parameters.LocalPath");
            if (!IOUtility.PathExists(parameters.LocalPath))
                throw new ArgumentException(string.Format("The local path '{0}' does not exist", parameters.LocalPath));

            // The server's files under ServerPath land in LocalPath, which must be a folder.
            List<string> downloadedFiles = new List<string>();

            FtpDownloadDirectory(parameters, new DirectoryInfo(parameters.LocalPath), downloadedFiles);

            return downloadedFiles.ToArray();
        }

        /// <summary>
        /// Downloads the file from specified FTP server
        /// </summary>
        /// <param name="parameters">The FTP parameters</param>
        /// <param name="file">The file</param>
        private static bool FtpDownloadFile(FtpConnectionParameters parameters, FileInfo file)
        {
            string ftpPath;
            FtpWebRequest downloadRequest;
            int buffLength;
            byte[] buff;
            int contentLen;
            FileStream destinationFileStream;
            Stream responseStream;
            FtpOperationParameters opParameters;
            FtpFileOperationCancelEventArgs cancelArgs;

            const string operation = "Download";

            if (file == null) return false;

            // Get the remote FTP path of the folder that the local file goes into
            ftpPath = FtpGetServerFilePath(parameters, file.DirectoryName);

            if (parameters is FtpOperationParameters)
            {
                opParameters = (FtpOperationParameters)parameters;

                // As for upload, a local file of the remote file's size is taken to be there already.
                if (opParameters.OverwriteExisting == false && file.Exists && FtpFileGetSize(parameters, ftpPath, file.Name) == file.Length)
                {
                    opParameters.OnFileOperationSkipping(new FtpFileOperationEventArgs(file.FullName, operation));
                    return false;
                }

                cancelArgs = new FtpFileOperationCancelEventArgs(file.FullName, operation);

                opParameters.OnFileOperationStarting(cancelArgs);

                if (cancelArgs.Cancel)
                {
                    opParameters.OnFileOperationSkipping(new FtpFileOperationEventArgs(file.FullName, operation));
                    return false;
                }
            }

            try
            {
                downloadRequest = FtpCreateRequest(parameters, ftpPath, file.Name);

                downloadRequest.Method = WebRequestMethods.Ftp.DownloadFile;

                buffLength = 2048;
                buff = new byte[buffLength];

                // The server's file is read from the response and written to the local file.
                using (WebResponse response = downloadRequest.GetResponse())
                {
                    using (responseStream = response.GetResponseStream())
                    {
                        using (destinationFileStream = File.Create(file.FullName))
                        {
                            contentLen = responseStream.Read(buff, 0, buffLength);

                            while (contentLen > 0)
                            {
                                destinationFileStream.Write(buff, 0, contentLen);
                                contentLen = responseStream.Read(buff, 0, buffLength);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (parameters is FtpOperationParameters)
                    ((FtpOperationParameters)parameters).OnFileOperationError(new FtpFileOperationErrorEventArgs(file.FullName, operation, ex));

                throw new FtpFileOperationException(string.Format("Download of file '{0}' failed", file.FullName), ex);
            }

            if (parameters is FtpOperationParameters)
                ((FtpOperationParameters)parameters).OnFileOperationComplete(new FtpFileOperationEventArgs(file.FullName, operation));

            return true;
        }

        /// <summary>
        /// Downloads a directory (and its sub-directories) from the specified FTP server
        /// </summary>
        /// <param name="parameters">The operation parameters</param>
        /// <param name="localDirectory">The local directory</param>
        /// <param name="downloadedFiles">The list receiving the downloaded files</param>
        private static void FtpDownloadDirectory(FtpOperationParameters parameters, DirectoryInfo localDirectory, List<string> downloadedFiles)
        {
            string ftpPath;
            string[] names;
            List<DirectoryInfo> subDirectories = new List<DirectoryInfo>();

            if (localDirectory == null)
                return;

            if (localDirectory.Exists == false)
                return;

            // The remote folder that matches this local folder
            ftpPath = FtpGetServerFilePath(parameters, localDirectory.FullName);

            try
            {
                names = FtpGetFileList(parameters, ftpPath);
            }
            catch (Exception ex)
            {
                parameters.OnFileOperationError(new FtpFileOperationErrorEventArgs(ftpPath, "Download", ex));
                throw new FtpFileOperationException(string.Format("Listing of '{0}' failed", ftpPath), ex);
            }

            // Filter the files using the specified file extensions; remote folders are kept for
            // the recursive walk below
            foreach (string name in names)
            {
                // A name that can itself be listed is a folder; listing a file fails.
                try
                {
                    FtpGetFileList(parameters, ftpPath + "/" + name);
                    subDirectories.Add(new DirectoryInfo(Path.Combine(localDirectory.FullName, name)));
                    continue;
                }
                catch (WebException) { }

                FileInfo fileToDownload = new FileInfo(Path.Combine(localDirectory.FullName, name));

                if (!IsExtensionSupported(parameters.FileExtensions, fileToDownload))
                    continue;

                try
                {
                    if (FtpDownloadFile(parameters, fileToDownload))
                    {
                        downloadedFiles.Add(fileToDownload.FullName);
                    }
                }
                catch (FtpFileOperationException) { }
            }

            // If the FTP parameters specify that the directory is to be processed recursively 
            // then process all subdirectories
            if (parameters.Recursive == false)
                return;

            foreach (var subDirectory in subDirectories)
            {
                subDirectory.Create();
                FtpDownloadDirectory(parameters, subDirectory, downloadedFiles);
            }
        }

        #endregion

        #region FtpMiscellaneous

        /// <summary>
        /// Gets the list of files available on the FTP server
        /// </summary>
        /// <param name="parameters">The ftp parameters</param>
        /// <returns>All the file names on the server</returns>
        public static string[] FtpGetFileList(FtpConnectionParameters parameters)
        {
            return FtpGetFileList(parameters, FtpGetRemoteDirectory(parameters));
        }

        /// <summary>
        /// Gets the list of files available on the FTP server
        /// </summary>
        /// <param name="parameters">The ftp parameters</param>
        /// <param name="subFolderName">The sub-folder name </param>
        /// <returns>All the file names in the sub-folder within home folder on the server</returns>
        /// <exception cref="System.ArgumentNullException">FTP parameters is null</exception>
        public static string[] FtpGetFileList(FtpConnectionParameters parameters, string subFolderName)
        {
            string[] files;
            StringBuilder stringBuilder;
            WebResponse response;
            FtpWebRequest request;
            StreamReader reader;
            string fileName;

            ConnectionParametersValidate(parameters);

            files = null;

            stringBuilder = new StringBuilder();

            // The sub-folder is passed as given and is not mapped through FtpGetServerFilePath.
            request = FtpCreateRequest(parameters, subFolderName);

            // Tell the ftp object that it should use a directory listing script
            request.Method = WebRequestMethods.Ftp.ListDirectory;

            using (response = request.GetResponse())
            {
                // Read all the output from the remote ftp server
                using (reader = new StreamReader(response.GetResponseStream()))
                {
                    fileName = reader.ReadLine();

                    while (fileName != null)
                    {
                        stringBuilder.Append(fileName);
                        stringBuilder.Append("\n");

                        fileName = reader.ReadLine();
                    }

                    // stringBuilder will contain all of the output of the directory 
                    // listing script separated by \n

                    // remove the last \n
                    if (stringBuilder.Length > 0)
                        stringBuilder.Remove(stringBuilder.ToString().LastIndexOf('\n'), 1);

                    // RemoveEmptyEntries drops blank lines, so an empty listing gives an empty
                    // array rather than one empty string.
                    files = stringBuilder.ToString().Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }

            return files;
        }

        /// <summary>
        /// Creates an FTP request message
        /// </summary>
        /// <param name="parameters">The FTP connection parameters</param>
        /// <returns>An instance of System.Net.FtpWebRequest object</returns>
        public static FtpWebRequest FtpCreateRequest(FtpConnectionParameters parameters)
        {
            return FtpCreateRequest(parameters, FtpGetRemoteDirectory(parameters), string.Empty);
        }

        /// <summary>
        /// Creates an FTP request message
        /// </summary>
        /// <param name="parameters">The FTP connection parameters</param>
        /// <param name="subFolderName">The sub folder</param>
        /// <returns>An instance of System.Net.FtpWebRequest object</returns> 
        public static FtpWebRequest FtpCreateRequest(FtpConnectionParameters parameters, string subFolderName)
        {
            return FtpCreateRequest(parameters, subFolderName, string.Empty);
        }

        /// <summary>
        /// Creates an FTP request message
        /// </summary>
        /// <param name="parameters">The FTP connection parameters</param>
        /// <param name="subFolderName">The sub folder</param>
        /// <param name="fileName">The files name with relative path from parameters.ServerLocation</param>
        /// <returns>An instance of System.Net.FtpWebRequest object</returns> 
        /// <exception cref="ArgumentNullException">FTP parameters is null</exception>
        public static FtpWebRequest FtpCreateRequest(FtpConnectionParameters parameters, string subFolderName, string fileName)
        {
            string webRequestUri;
            FtpWebRequest requestMessage;

            ConnectionParametersValidate(parameters);

            // Setup the URI
            webRequestUri = "ftp://" + parameters.Server + "/";

            if (!string.IsNullOrEmpty(subFolderName))
                webRequestUri += subFolderName + "/";

            if (!string.IsNullOrEmpty(fileName))
                webRequestUri += fileName;

            // The Uri is built from plain concatenation with no escaping, so names holding
            // characters such as '#' or '%' reach the Uri constructor unchanged.
            requestMessage = (FtpWebRequest)WebRequest.Create(new Uri(webRequestUri));

            // Setup the transfer options
            requestMessage.UseBinary = true;
            requestMessage.Credentials = new NetworkCredential(parameters.UserName, parameters.Password);

            return requestMessage;
        }

        /// <summary>
        /// Checks if the specified directory exists, otherwise it is created
        /// </summary>
        /// <param name="parameters">The FTP parameters</param>
        public static bool FtpCreateDirectory(FtpConnectionParameters parameters)
        {
            return FtpCreateDirectory(parameters, parameters.ServerPath);
        }

        /// <summary>
        /// Checks if the specified directory exists, otherwise it is created
        /// </summary>
        /// <param name="parameters">The FTP parameters</param>
        /// <param name="directory">The directory to create</param>
        public static bool FtpCreateDirectory(FtpConnectionParameters parameters, string directory)
        {
            FtpWebRequest createDirectory;
            FtpWebResponse response;

            // Because any failure in FtpDirectoryExists reads as "missing", a MakeDirectory
            // attempt can follow on an existing folder; its failure is swallowed and returns
            // false, which FtpUploadFile reports as the file's error.
            if (FtpDirectoryExists(parameters, directory) == false)
            {
                // Create the directory
                try
                {
                    createDirectory = FtpCreateRequest(parameters, directory);

                    createDirectory.Method = WebRequestMethods.Ftp.MakeDirectory;

                    response = (FtpWebResponse)createDirectory.GetResponse();

                    response.Close();

                    return true;
                }
                catch { }

                // Reached only when the MakeDirectory request threw; the exception is discarded.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the size of the specified file
        /// </summary>
        /// <param name="parameters">The FTP parameters</param>
        /// <param name="fileName">The file name with relative path from parameters.ServerLocation</param>
        /// <returns>The file's size</returns>
        public static long FtpFileGetSize(FtpConnectionParameters parameters, string fileName)
        {
            return FtpFileGetSize(parameters, FtpGetRemoteDirectory(parameters), fileName);
        }

        /// <summary>
        /// Gets the size of the specified file
        /// </summary>
        /// <param name="parameters">The FTP parameters</param>
        /// <param name="directory">The directory</param>
        /// <param name="fileName">The file name with relative path from parameters.ServerLocation</param>
        /// <returns>The file's size</returns>
        public static long FtpFileGetSize(FtpConnectionParameters parameters, string directory, string fileName)
        {
            if (ConnectionParametersValidate(parameters))
            {
                try
                {
                    FtpWebRequest getFileSize = FtpCreateRequest(parameters, directory, fileName);

                    getFileSize.Method = WebRequestMethods.Ftp.GetFileSize;

                    FtpWebResponse response = (FtpWebResponse)getFileSize.GetResponse();

                    response.Close();

                    // ContentLength is read after Close; the value is kept on the response object,
                    // so closing first does not lose it.
                    return response.ContentLength;
                }
                catch { }
            }

            // Returns 0 both on failure and for an empty file; callers that compare sizes treat
            // these the same.
            return 0;
        }

        /// <summary>
        /// Checks if the file exists on FTP server
        /// </summary>
        /// <param name="parameters">The FTP parameters</param>
        /// <param name="fileName">The file to check</param>
        /// <returns>True if file exists, false otherwise</returns>
        public static bool FtpFileExists(FtpConnectionParameters parameters, string fileName)
        {
            return FtpFileExists(parameters, FtpGetRemoteDirectory(parameters), fileName);
        }

        /// <summary>
        /// Checks if the file exists on FTP server
        /// </summary>
        /// <param name="parameters">The FTP parameters</param>
        /// <param name="directory">The directory to check under</param>
        /// <param name="fileName">The file to check</param>
        /// <returns>True if file exists, false otherwise</returns>
        public static bool FtpFileExists(FtpConnectionParameters parameters, string directory, string fileName)
        {
            // A file of zero bytes reports as missing, because FtpFileGetSize also returns 0 on
            // any failure and the two cannot be told apart.
            return (FtpFileGetSize(parameters, directory, fileName) > 0);
        }

        /// <summary>
        /// Checks if the directory exists on FTP server
        /// </summary>
        /// <param name="parameters">The FTP parameters</param>
        /// <returns>True if directory exists, false otherwise</returns>
        public static bool FtpDirectoryExists(FtpConnectionParameters parameters)
        {
            return FtpDirectoryExists(parameters, FtpGetRemoteDirectory(parameters));
        }

        /// <summary>
        /// Checks if the directory exists on FTP server
        /// </summary>
        /// <param name="parameters">The FTP parameters</param>
        /// <param name="directory">The directory to check</param>
        /// <returns>True if directory exists, false otherwise</returns>
        public static bool FtpDirectoryExists(FtpConnectionParameters parameters, string directory)
        {
            if (ConnectionParametersValidate(parameters))
            {
                try
                {
                    FtpWebRequest getFileSize = FtpCreateRequest(parameters, directory);

                    // Listing has to enter the URI's folder, so success is taken to mean the folder
                    // exists; any error, including a login or network error, reads as "does not exist".
                    getFileSize.Method = WebRequestMethods.Ftp.ListDirectory;

                    FtpWebResponse response = (FtpWebResponse)getFileSize.GetResponse();

                    response.Close();

                    return true;
                }
                catch { }
            }

            return false;
        }

        /// <summary>
        /// Gets the remote directory of the given parameters
        /// </summary>
        /// <param name="parameters">The FTP parameters</param>
        /// <returns>The server path</returns>
        private static string FtpGetRemoteDirectory(FtpConnectionParameters parameters)
        {
            return FtpGetServerFilePath(parameters, "");
        }

        /// <summary>
        /// Gets the server directory of the given absolute path, relative to parameters.ServerPath
        /// </summary>
        /// <param name="parameters">The FTP parameters</param>
        /// <param name="absoluteFilePath">The file path</param>
        /// <returns>The server directory of the path</returns>
        private static string FtpGetServerFilePath(FtpConnectionParameters parameters, string absoluteFilePath)
        {
            string serverFilePath;
            string baseDirectory;
            FtpOperationParameters opParameters;

            // ServerPath is the fallback for every early return below, so anything that cannot be
            // related to LocalPath goes to the root upload folder.
            serverFilePath = parameters.ServerPath;

            if (string.IsNullOrEmpty(absoluteFilePath))
                return serverFilePath;

            if (!(parameters is FtpOperationParameters))
                return serverFilePath;

            opParameters = (FtpOperationParameters)parameters;

            if (string.IsNullOrEmpty(opParameters.LocalPath))
                return serverFilePath;

            baseDirectory = "";

            // When LocalPath is a single file, its parent folder is the base, so that file lands
            // directly in ServerPath.
            if (IOUtility.PathIsFile(opParameters.LocalPath))
                baseDirectory = new FileInfo(opParameters.LocalPath).DirectoryName;
            else if (IOUtility.PathIsDirectory(opParameters.LocalPath))
                baseDirectory = new DirectoryInfo(opParameters.LocalPath).FullName.TrimEnd(Path.DirectorySeparatorChar);

            if (string.IsNullOrEmpty(baseDirectory))
                return serverFilePath;

            // A file path is reduced to its folder here, so the result is a directory, not a file
            // path; the file name is added later by FtpCreateRequest.
            if (IOUtility.PathIsFile(absoluteFilePath))
                absoluteFilePath = new FileInfo(absoluteFilePath).DirectoryName;
            absoluteFilePath = absoluteFilePath.TrimEnd(Path.DirectorySeparatorChar);

            // The comparison ignores case because Windows paths are case-insensitive; a file
            // directly in the base folder maps to ServerPath itself.
            if (string.Compare(baseDirectory, absoluteFilePath, true) == 0)
                return serverFilePath;

            // Appends the part of the file's folder below the local base, with backslashes turned
            // into slashes. Example: base C:\Data and file C:\Data\Sub\a.txt give ServerPath +
            // "/\Sub" -> ServerPath + "//Sub", since the removed prefix leaves the leading
            // separator in place.
            serverFilePath += "/" + absoluteFilePath.Remove(0, baseDirectory.Length).Replace("\\", "/");

            return serverFilePath;
        }

        #endregion

        #region Validation

        /// <summary>
        /// Throws rather than returns false on any missing value, so callers that test the result
        /// only ever see true; an empty password is rejected too, so anonymous logins with a blank
        /// password cannot pass.
        /// </summary>
        private static bool ConnectionParametersValidate(FtpConnectionParameters parameters)
        {
            if (parameters == null) throw new ArgumentNullException("parameters");
            if (string.IsNullOrEmpty(parameters.Server)) throw new ArgumentNullException("parameters.Server");
            if (string.IsNullOrEmpty(parameters.UserName)) throw new ArgumentNullException("parameters.UserName");
            if (string.IsNullOrEmpty(parameters.Password)) throw new ArgumentNullException("parameters.Password");

            return true;
        }

        /// <summary>
        /// Checks if the extension is supported
        /// </summary>
        /// <param name="extensions">List of extensions supported (ex: .exe .bin e.t.c)</param>
        /// <param name="file">The file</param>
        /// <returns>True if file is one of the supported extension otherwise false</returns>
        private static bool IsExtensionSupported(string[] extensions, FileInfo file)
        {
            string ext;
            bool found;

            found = false;

            if (file == null)
                return found;

            // A null or empty list means no filter, so every file passes.
            if (extensions == null) return true;
            if (extensions.Length == 0) return true;

            // Test if the file extension is supported
            foreach (string extension in extensions)
            {
                ext = extension;

                // Empty entries are ignored, so a list of only empty strings matches nothing.
                if (string.IsNullOrEmpty(ext))
                    continue;

                // Entries may be given with or without the dot and in any case: "TXT", ".txt" and
                // "t.xt" all become ".txt" before matching.
                if (string.Compare(file.Extension, "." + ext.Replace(".", ""), true) == 0)
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        #endregion
    }
}
