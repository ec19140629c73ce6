/*
 * Carries a file string and an operation string in readonly fields, set once by the constructor.
 */
using System;

namespace SyteVia.Common
{
    public class FtpFileOperationEventArgs : EventArgs
    {
        public readonly string File;
        public readonly string Operation;
        public FtpFileOperationEventArgs(string file, string operation)
        {
            File = file;
            Operation = operation;
        }
    }
}
