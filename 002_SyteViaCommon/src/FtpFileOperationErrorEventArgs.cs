/*
 * Event data for a failed FTP file operation, adding the causing Exception to the file and
 * operation kept by the base class.
 */
using System;

namespace SyteVia.Common
{
    public class FtpFileOperationErrorEventArgs : FtpFileOperationEventArgs
    {
        private Exception _exception;

        /// <summary>
        /// Exception stays null unless it is set afterwards.
        /// </summary>
        public FtpFileOperationErrorEventArgs(string file, string operation)
            : base(file, operation)
        {
        }

        public FtpFileOperationErrorEventArgs(string file, string operation, Exception ex)
            : base(file, operation)
        {
            Exception = ex;
        }


        public Exception Exception
        {
            get
            {
                return _exception;
            }
            set
            {
                _exception = value;
            }
        }
    }
}
