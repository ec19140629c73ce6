/*
 * Declares event handler signatures for archive extraction progress and FTP file operations. Each
 * takes the sender and an event-args object, except FileFinishedExtracting, which passes the
 * finished file's name.
 */
using System.Runtime.Remoting.Channels;

namespace SyteVia.Common
{
    #region SharpZipLib Event Handlers

    public delegate void FileFinishedExtracting(object sender, string fileName);
    public delegate void ExtractionFinishedEventHandler(object sender, ExtractionFinishedEventArgs e);
    public delegate void ProgressChangedEventHandler(object sender, ProgressEventArgs e);

    #endregion

    #region FTP Event Handlers

    public delegate void FtpFileOperationEventHandler(object sender, FtpFileOperationEventArgs e);
    public delegate void FtpFileOperationErrorEventHandler(object sender, FtpFileOperationErrorEventArgs e);
    public delegate void FtpFileOperationCancelEventHandler(object sender, FtpFileOperationCancelEventArgs e);

    #endregion
}
