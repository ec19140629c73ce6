/*
 * Event data that names the file whose extraction finished and holds any exception it raised; the
 * parameterless constructor leaves both values null until the properties are set.
 */
using System;

namespace SyteVia.Common
{
    public class ExtractionFinishedEventArgs : EventArgs
    {
        private Exception _exception;
        private string _fileName;

        public Exception Exception
        {
            get { return _exception; }
            set { _exception = value; }
        }

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public ExtractionFinishedEventArgs() { }
        public ExtractionFinishedEventArgs(string fileName, Exception ex)
        {
            Exception = ex;
            FileName = fileName;
        }
    }
}
