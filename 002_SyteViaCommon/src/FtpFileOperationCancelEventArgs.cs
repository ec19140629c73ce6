/*
 * Extends FTP file-operation event data with a Cancel flag that handlers can set.
 */
namespace SyteVia.Common
{
    public class FtpFileOperationCancelEventArgs : FtpFileOperationEventArgs
    {
        private bool _cancel;

        public FtpFileOperationCancelEventArgs(string file, string operation)
            : base(file, operation)
        {
        }

        /// <summary>
        /// Starts false, because the constructor leaves it unset.
        /// </summary>
        public bool Cancel
        {
            get
            {
                return _cancel;
            }
            set
            {
                _cancel = value;
            }
        }
    }
}
