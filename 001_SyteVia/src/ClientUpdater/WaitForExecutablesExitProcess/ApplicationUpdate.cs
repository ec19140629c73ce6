using System;
using System.Windows.Forms;

namespace SyteVia.ClientUpdater.WaitForExecutablesExitProcess
{
    /// <summary>
    /// Progress window shown on its own thread while mutexes are waited for and pending updates
    /// are resumed.
    /// </summary>
    public partial class ApplicationUpdate : Form
    {
        #region Constructors (1)

        public ApplicationUpdate()
        {
            InitializeComponent();

            this.copyPictureBox.Image = Properties.Resources.copy;
        }

        #endregion Constructors

        #region Methods (1)

        // Public Methods (1) 

        /// <summary>
        /// Closes the window from any thread; the call is marshalled to the window's own thread.
        /// </summary>
        public void CloseForm()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(this.CloseForm));
            }
            else
            {
                this.Close();
            }
        }

        #endregion Methods
    }
}
