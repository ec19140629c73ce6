// Stand-in for Microsoft.SqlServer.MessageBox.ExceptionMessageBox (the SQL Server exception
// dialog, not served as a package): shows the exception's message in a plain WinForms message box.
using System;
using System.Windows.Forms;

namespace Microsoft.SqlServer.MessageBox
{
    public enum ExceptionMessageBoxButtons
    {
        OK
    }

    public enum ExceptionMessageBoxSymbol
    {
        Error
    }

    public class ExceptionMessageBox
    {
        private readonly Exception _Exception;

        public ExceptionMessageBox(Exception exception, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol)
        {
            this._Exception = exception;
        }

        public DialogResult Show(IWin32Window owner)
        {
            return System.Windows.Forms.MessageBox.Show(owner, this._Exception.Message, this._Exception.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
