/*
 * Shows which of a given set of process ids, or executable file names, are still running, so the
 * user can close them before an update goes on. LoadRunningProcesses rebuilds the list from
 * scratch. It looks up each id or name, hooks Exited on each live process, and for a name with no
 * process checks whether the file under the host working directory is locked. Each hit becomes a
 * RunningProcessInfo that holds the name, the directory and an icon added to imageList1. An empty
 * result sets DialogResult to OK. Otherwise the three-second timer, the Retry button and process
 * exit events each reload the list until the form closes.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using SyteVia.ClientUpdater.Library;

namespace SyteVia.ClientUpdater.WaitForExecutablesExitProcess
{
    using Common = SyteVia.ClientUpdater.Library.Common;

    public partial class MainForm : Form
    {
		#region Fields (9)

        /// <summary>
        /// Reloads the list every 3 seconds. It starts only after a reload finds something running,
        /// and OnClosing stops it.
        /// </summary>
        protected System.Windows.Forms.Timer _RefreshTimer;
        /// <summary>
        /// Set by OnClosing. Once it is true, LoadRunningProcesses and Process_Exited return
        /// without doing anything.
        /// </summary>
        private bool _FormExited = false;
        private string _HostWorkingDirectory;
		/// <summary>
		/// Each public constructor sets only one of _ProcessIds and _ProcessFileNames. The other
		/// stays null, and the null checks in LoadRunningProcesses skip it.
		/// </summary>
		private int[] _ProcessIds;
        private string[] _ProcessFileNames;
        /// <summary>
        /// Entries from the latest reload. ClearRunningProcesses disposes and empties them at the
        /// start of each reload.
        /// </summary>
        private List<RunningProcessInfo> _RunningProcesses = new List<RunningProcessInfo>();
        /// <summary>
        /// Ids whose Exited event is already hooked. Nothing here removes ids from it, so a process
        /// still running at the next reload is not subscribed a second time.
        /// </summary>
        private List<int> _ListeningProcessIds = new List<int>();
        /// <summary>
        /// Taken with TryEnter in Process_Exited, so only one exit handler at a time can start a
        /// reload.
        /// </summary>
        private object _ProcessExitedSyncLock = new object();
        /// <summary>
        /// Held by both LoadRunningProcesses and ClearRunningProcesses. Both run on the UI thread
        /// after Invoke, and the lock is re-entrant for the nested clear.
        /// </summary>
        private object _SyncLock = new object();

		#endregion Fields

        #region Constructors (3)

        /// <summary>
        /// Both public constructors chain here, so the controls and the timer exist before their
        /// first LoadRunningProcesses call can start the timer.
        /// </summary>
        private MainForm()
		{
			InitializeComponent();

            // Registering the timer with components means components.Dispose in Dispose also
            // disposes the timer.
            this._RefreshTimer = new System.Windows.Forms.Timer(this.components);
            this._RefreshTimer.Interval = (int)(new System.TimeSpan(0, 0, 3).TotalMilliseconds);
            this._RefreshTimer.Tick += new System.EventHandler(this.RefreshTimer_Tick);
        }

		/// <summary>
		/// Loads the list during construction, so RunningProcessCount is known before the caller
		/// decides whether to call ShowDialog.
		/// </summary>
		public MainForm(int[] processIds, string hostWorkingDirectory)
			: this()
		{
            this._HostWorkingDirectory = hostWorkingDirectory;
            this._ProcessIds = processIds;

            this.LoadRunningProcesses();
		}

        public MainForm(string[] processFileNames, string hostWorkingDirectory)
            : this()
        {
            this._HostWorkingDirectory = hostWorkingDirectory;
            this._ProcessFileNames = processFileNames;

            this.LoadRunningProcesses();
        }

        #endregion Constructors

        #region Properties (5)

        public int[] ProcessIds
        {
            get { return this._ProcessIds; }
        }

        public string[] ProcessFileNames
        {
            get { return this._ProcessFileNames; }
        }

        public string HostWorkingDirectory
        {
            get { return this._HostWorkingDirectory; }
        }

        /// <summary>
        /// Counts processes and locked files from the last reload.
        /// </summary>
        public int RunningProcessCount
        {
            get { return this._RunningProcesses.Count; }
        }

        public bool FormExited
        {
            get { return this._FormExited; }
            set { this._FormExited = value; }
        }

        #endregion Properties

        #region Methods (10)

        // Public Methods (1) 

        public void LoadRunningProcesses()
        {
            if (this.FormExited) return;

            // Exited events arrive on a thread other than the UI thread. Invoke runs the whole
            // reload on the UI thread and blocks the caller until it finishes.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(this.LoadRunningProcesses));
            }
            else
            {
                lock (this._SyncLock)
                {
                    this.ClearRunningProcesses();

                    if (this.ProcessIds != null && this.ProcessIds.Length > 0)
                    {
                        foreach (int processId in this.ProcessIds)
                        {
                            // GetProcessById throws when no process has that id, for example one
                            // that already exited. The empty catch simply leaves that id out of
                            // the list.
                            try
                            {
                                Process p = Process.GetProcessById(processId);

                                if (p != null)
                                {
                                    this.CheckAddRunningProcess(p);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                    if (this.ProcessFileNames != null && this.ProcessFileNames.Length > 0)
                    {
                        foreach (string fileName in this.ProcessFileNames)
                        {
                            try
                            {
                                // GetProcessesByName expects a name without extension, so
                                // "App.exe" is looked up as "App".
                                string processName = Common.GetFileNameNoExtension(fileName);
                                Process[] procs = Process.GetProcessesByName(processName);

                                if (procs != null && procs.Length > 0)
                                {
                                    foreach (Process p in procs)
                                    {
                                        this.CheckAddRunningProcess(p);
                                    }
                                }
                                else
                                {
                                    // When no process has that name, the file itself is checked. A
                                    // file that is locked still counts as running and is listed
                                    // without a process behind it.
                                    this.CheckAddRunningFileName(Path.Combine(this.HostWorkingDirectory, fileName));

                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                    foreach (RunningProcessInfo procInfo in this._RunningProcesses)
                    {
                        string[] row = new string[] { procInfo.FileName, procInfo.FileDirectory };
                        // Adds the entry's icon to imageList1 the first time and returns its
                        // index. Default-icon entries share index 0.
                        int iconIndex = procInfo.SetIconImageList(this.imageList1);

                        var lvi = new ListViewItem(row, iconIndex);
                        this.processesListView.Items.Add(lvi);
                    }

                    // Zero entries sets DialogResult to OK, which closes the form when it is shown
                    // with ShowDialog.
                    if (this.RunningProcessCount == 0)
                    {
                        this.DialogResult = DialogResult.OK;
                    }
                    else if (!this._RefreshTimer.Enabled)
                    {
                        // The Enabled check keeps a reload from restarting the timer, which would
                        // reset the interval.
                        this._RefreshTimer.Start();
                    }
                }
            }
        }

        // Protected Methods (1) 

        protected void ClearRunningProcesses()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(this.ClearRunningProcesses));
            }
            else
            {
                lock (this._SyncLock)
                {
                    try
                    {
                        this.processesListView.Items.Clear();
                    }
                    catch
                    {
                    }

                    // With no entries, no per-entry icons were added, so the early return leaves
                    // nothing stale in imageList1.
                    if (this._RunningProcesses == null || this._RunningProcesses.Count == 0) return;

                    foreach (RunningProcessInfo procInfo in this._RunningProcesses)
                    {
                        try
                        {
                            // Each entry owns its icon, and disposing the entry disposes that
                            // icon.
                            procInfo.Dispose();
                        }
                        catch
                        {
                        }
                    }

                    this._RunningProcesses.Clear();

                    try
                    {
                        // Index 0 holds the designer's window.ico, which default-icon entries
                        // point to, so only later images are removed. For example, 4 images are
                        // trimmed to 1.
                        while (this.imageList1.Images.Count > 1)
                        {
                            this.imageList1.Images.RemoveAt(this.imageList1.Images.Count - 1);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        // Private Methods (6) 

        private void CheckAddRunningProcess(Process process)
        {
            bool isRunning = false;

            try
            {
                // Any exception from Common.IsProcessRunning leaves isRunning false, so the
                // process is not listed.
                isRunning = Common.IsProcessRunning(process);
            }
            catch
            {
            }

            if (isRunning)
            {
                try
                {
                    if (!this._ListeningProcessIds.Contains(process.Id))
                    {
                        // Exited only fires when EnableRaisingEvents is true.
                        process.EnableRaisingEvents = true;
                        process.Exited += new System.EventHandler(this.Process_Exited);
                        this._ListeningProcessIds.Add(process.Id);
                    }

                    // Reads the executable path from the process's main module. If that throws,
                    // the catch drops the entry, but the Exited hook above stays in place.
                    RunningProcessInfo procInfo = new RunningProcessInfo(process);
                    this._RunningProcesses.Add(procInfo);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Lists a file that has no process only when Common.IsFileLocked reports it locked. An
        /// exception counts as not in use.
        /// </summary>
        private void CheckAddRunningFileName(string fileName)
        {
            bool isInUse = false;

            try
            {
                isInUse = Common.IsFileLocked(fileName);
            }
            catch
            {
            }

            if (isInUse)
            {
                try
                {
                    RunningProcessInfo procInfo = new RunningProcessInfo(fileName);
                    this._RunningProcesses.Add(procInfo);
                }
                catch
                {
                }
            }
        }

        private void Process_Exited(object sender, System.EventArgs e)
        {
            try
            {
                // A zero timeout means an exit arriving while another handler is reloading returns
                // at once without waiting. The timer or Retry picks up the change later.
                if (Monitor.TryEnter(this._ProcessExitedSyncLock, System.TimeSpan.Zero))
                {
                    try
                    {
                        // After closing or disposal, a late exit event must not touch the form.
                        if (!this.IsDisposed && !this.FormExited)
                        {
                            this.LoadRunningProcesses();
                        }
                    }
                    finally
                    {
                        Monitor.Exit(this._ProcessExitedSyncLock);
                    }
                }
            }
            catch
            {
            }
        }

        private void retryButton_Click(object sender, EventArgs e)
        {
            this.LoadRunningProcesses();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Closes the modal form, and ShowDialog returns Cancel to its caller.
            this.DialogResult = DialogResult.Cancel;
        }
        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            this.LoadRunningProcesses();
        }

        // Protected Methods (2) 

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Set after base.OnClosing. From here on, timer ticks and exit events no longer
            // reload.
            this.FormExited = true;

            if (this._RefreshTimer.Enabled)
            {
                try
                {
                    this._RefreshTimer.Stop();
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Disposing components disposes imageList1 and the timer, then ClearRunningProcesses
        /// disposes each entry's icon.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();

                try
                {
                    this.ClearRunningProcesses();
                }
                catch
                {
                }
            }

            base.Dispose(disposing);
        }

        #endregion Methods

        // Custom classes that's used for storing running program file details.
        private class RunningProcessInfo
            : IDisposable
        {
            #region Fields (4)

            private string _FileName;
            private string _FilePath;
            private string _FileDirectory;
            private Icon _FileIcon;

            #endregion Fields

            #region Constructors (2)

            /// <summary>
            /// Keeps the name, path and directory of the file and takes its first embedded icon. If
            /// extraction fails or finds none, it uses the shared window resource and marks the
            /// icon as default.
            /// </summary>
            public RunningProcessInfo(string filePath)
            {
                this._FileName = Path.GetFileName(filePath);
                this._FilePath = filePath;
                this._FileDirectory = Path.GetDirectoryName(filePath);

                Icon ico = null;

                try
                {
                    using (IconExtractor extractor = new IconExtractor(this._FilePath))
                    {
                        if (extractor.IconCount > 0)
                        {
                            ico = extractor.GetIcon(0);
                        }
                    }
                }
                catch
                {
                }

                if (ico == null)
                {
                    ico = Properties.Resources.window;
                    this._FileIconIsDefault = true;
                }

                this._FileIcon = ico;
            }

            /// <summary>
            /// Uses the path of the process's main module, so the list shows the executable file
            /// rather than the process name.
            /// </summary>
            public RunningProcessInfo(Process process)
                : this(process.MainModule.FileName)
            {
            }

            #endregion Constructors

            #region Properties (6)

            public string FileName
            {
                get { return this._FileName; }
            }

            public string FilePath
            {
                get { return this._FilePath; }
            }

            public string FileDirectory
            {
                get { return this._FileDirectory; }
            }

            public Icon FileIcon
            {
                get { return this._FileIcon; }
            }

            public bool FileIconIsDefault
            {
                get { return this._FileIconIsDefault; }
            }

            private bool _FileIconIsDefault = false;

            public int IconIndex
            {
                // A default icon reports 0, the designer's preloaded image. Other icons report -1
                // until SetIconImageList stores an index.
                get { return (this.FileIconIsDefault ? 0 : this._IconIndex); }
            }

            private int _IconIndex = -1;

            #endregion Properties

            #region Methods (4)

            // Public Methods (2) 

            public int SetIconImageList(ImageList imgList)
            {
                // Example: with only the default image in the list, the first call adds this icon,
                // making the count 2, and returns index 1. Later calls return 1 without adding it
                // again.
                if (this.IconIndex < 0)
                {
                    imgList.Images.Add(this.FileIcon);
                    this._IconIndex = imgList.Images.Count - 1;
                }

                return this.IconIndex;
            }


            public void Dispose()
            {
                if (!this.disposed)
                {
                    // Call the virtual Dispose method.
                    this.Dispose(true);

                    // Take yourself off the Finalization queue 
                    // to prevent finalization code for this object
                    // from executing a second time.
                    GC.SuppressFinalize(this);
                }
            }

            private bool disposed = false;

            /// <summary>
            /// The finalizer calls Dispose(false), which skips the icon's Dispose and only drops
            /// the reference.
            /// </summary>
            ~RunningProcessInfo()
            {
                this.Dispose(false);
            }

            // Protected Methods (1) 

            protected virtual void Dispose(bool disposing)
            {
                // The icon is disposed only on an explicit Dispose call, not from the finalizer.
                if (disposing)
                {
                    // Dispose all managed resources.
                    if (this._FileIcon != null)
                    {
                        try
                        {
                            this._FileIcon.Dispose();
                        }
                        catch
                        {
                        }
                    }
                }

                this._FileIcon = null;
            }

            #endregion Methods
        }
    }
}
