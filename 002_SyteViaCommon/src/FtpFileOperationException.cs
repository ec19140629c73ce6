/*
 * Exception type for FTP file-operation failures, with the three standard constructors that
 * forward the message and inner exception to System.Exception.
 */
using System;

namespace SyteVia.Common
{
    public class FtpFileOperationException : Exception
    {
        public FtpFileOperationException()
        {
        }

        public FtpFileOperationException(string message)
            : base(message)
        {
        }

        public FtpFileOperationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
