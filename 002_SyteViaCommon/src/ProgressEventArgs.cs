/*
 * Event data for extraction progress: the current file, bytes extracted against total bytes, and
 * files extracted against file count, plus a ContinueRunning flag that a handler can clear to ask
 * for the extraction to stop.
 */
using System;

namespace SyteVia.Common
{
    public class ProgressEventArgs : EventArgs
    {
        private bool _continueRunning;
        private string _fileName;
        private long _totalExtracted;
        private long _totalSize;
        private int _fileCount;
        private int _filesExtracted;

        /// <summary>
        /// Whether the extraction process should continue (Eg: User can cancel an operation)
        /// </summary>
        public bool ContinueRunning
        {
            get { return _continueRunning; }
            set { _continueRunning = value; }
        }

        /// <summary>
        /// What file is being extracted
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
        public long TotalExtracted
        {
            get { return _totalExtracted; }
            set { _totalExtracted = value; }
        }
        public long TotalSize
        {
            get { return _totalSize; }
            set { _totalSize = value; }
        }
        public int FileCount
        {
            get { return _fileCount; }
            set { _fileCount = value; }
        }
        public int FilesExtracted
        {
            get { return _filesExtracted; }
            set { _filesExtracted = value; }
        }
        public double PercentComplete
        {
            // Multiplies before dividing, so 250 extracted of 1000 gives 25000 / 1000 = 25.0; the
            // division is done in double, so a TotalSize of zero gives infinity or NaN rather than
            // an exception.
            get { return (double)(TotalExtracted * 100) / TotalSize; }
        }

        public ProgressEventArgs(string fileName, long totalExtracted, long totalSize, int fileCount, int filesExtracted)
        {
            // Starts as true, so the default answer is to keep running; a handler has to set it to
            // false to ask for a stop.
            ContinueRunning = true;
            FileName = fileName;
            TotalExtracted = totalExtracted;
            TotalSize = totalSize;
            FileCount = fileCount;
            FilesExtracted = filesExtracted;
        }
    }
}
