/*
 * Entry point of a helper that finishes a pending update for one application id. Under a mutex
 * named after that id, it reads launch parameters from the file passed as the first argument. It
 * then shows MainForm while listed files are still in use, runs a progress dialog on its own
 * thread, waits for the listed named mutexes and resumes pending updates. The error handlers close
 * the dialog, report the exception and set exit code 4, and an activation result or a caught
 * exception decides UpdateError. After the mutex is released, success either starts the listed
 * executables or asks the user to restart.
 */
using System;
using System.IO;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;

using SyteVia.ClientUpdater.Library;

using Microsoft.ApplicationBlocks.Updater;

namespace SyteVia.ClientUpdater.WaitForExecutablesExitProcess
{
    using Common = SyteVia.ClientUpdater.Library.Common;

    static class Program
    {
        #region Fields (2)

        /// <summary>
        /// Created on LaunchDialog's thread. The error handlers and Main's finally close it and set
        /// it back to null.
        /// </summary>
        private static ApplicationUpdate _updatingDialog;
        /// <summary>
        /// Set by Updater_ActivationComplete or by Main's catch. Nothing is started when it is
        /// true.
        /// </summary>
        private static bool _UpdateError;

        #endregion Fields

        #region Properties (2)

        private static ApplicationUpdate UpdatingDialog
        {
            get { return _updatingDialog; }
            set { _updatingDialog = value; }
        }

        private static bool UpdateError
        {
            get { return _UpdateError; }
            set { _UpdateError = value; }
        }

        #endregion Properties

        #region Methods (6)

        // Private Methods (6) 

        private static void LaunchDialog()
        {
            // Runs on its own thread with its own message loop. Application.Run blocks that thread
            // until the dialog closes.
            Application.EnableVisualStyles();
            UpdatingDialog = new ApplicationUpdate();
            Application.Run(UpdatingDialog);
        }

        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            try
            {
                if (UpdatingDialog != null)
                {
                    UpdatingDialog.CloseForm();
                    UpdatingDialog = null;
                }
            }
            catch
            {
            }

            Common.ReportException(e.Exception, true);
            // Exit code 4 is the failure code used by every error path in this program.
            Environment.ExitCode = 4;
        }

        private static void Application_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                if (UpdatingDialog != null)
                {
                    UpdatingDialog.CloseForm();
                    UpdatingDialog = null;
                }
            }
            catch
            {
            }

            Common.ReportException((Exception)e.ExceptionObject, true);
            Environment.ExitCode = 4;
        }

        [STAThread]
        private static void Main(string[] args)
        {
            Common.PauseForDebugRequested("WaitForExecutablesExitProcess");

            Application.EnableVisualStyles();
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(Application_UnhandledException);

            // Three arguments are needed: the launch file path, the application id and a boolean
            // that Convert.ToBoolean parses. With fewer, the process exits and does nothing.
            if (args.Length < 3) return;

            string launchFilePath = args[0];
            string appId = args[1];
            bool isInternalDisplay = Convert.ToBoolean(args[2]);

            bool standaloneMode = false;
            string productName = "";
            string distributorName = "";
            string[] execFiles = null;
            string hostWorkingDirectory = "";

            // The per-appId mutex serialises helpers for one application, so a second helper
            // blocks here until the first one releases it at the end of the using block.
            using (Mutex mutex = new Mutex(false, string.Format(CultureInfo.InvariantCulture, "WaitApplication_{0}", appId)))
            {
                // A later helper blocks here until the earlier one releases; a helper that died
                // leaves the mutex abandoned, and the wait still takes it.
                try
                {
                    mutex.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                try
                {
                    try
                    {
						LaunchParms launchParms = null;
						// When the launch file is missing, the wait form is skipped and the
						// defaults stay: no product name and no executables. Pending updates are
						// still resumed.
						if (File.Exists(launchFilePath))
						{
							launchParms = LaunchParms.Load<LaunchParms>(launchFilePath);
                            launchParms.FilePath = launchFilePath;
                            standaloneMode = launchParms.StandaloneMode;
                            productName = launchParms.ProductName;
                            distributorName = launchParms.DistributorName;
                            hostWorkingDirectory = launchParms.HostWorkingDirectory;

                            if (launchParms.ExecutableFilesToStart != null && launchParms.ExecutableFilesToStart.Count > 0)
							{
                                execFiles = launchParms.ExecutableFilesToStart.ToArray();
							}

							if (launchParms.FileNamesToWait != null && launchParms.FileNamesToWait.Count > 0)
							{
								using (MainForm mainForm = new MainForm(launchParms.FileNamesToWait.ToArray(), hostWorkingDirectory))
								{
									// The form loaded its list in its constructor, so it is shown
									// only when something is still running. On Cancel, the return
									// runs both finally blocks, releasing the mutex, and no
									// executable is started.
									if (mainForm.RunningProcessCount > 0)
									{
										if (DialogResult.Cancel == mainForm.ShowDialog())
										{
											return;
										}
									}
								}
							}

							// The launch file is kept when a debug run is requested or a debugger
							// is attached. Errors while deleting it are ignored.
							if (!Common.IsDebugRequested() && !System.Diagnostics.Debugger.IsAttached)
							{
								try
								{
									File.Delete(launchFilePath);
								}
								catch
								{
								}
							}
						}

                        Thread thread = new Thread(new ThreadStart(LaunchDialog));
                        // The dialog thread gets the same UI culture as this thread, and Main
                        // keeps doing the blocking work while the dialog stays responsive.
                        thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        thread.Start();

                        // UpdatingDialog is null until LaunchDialog assigns it, and the finally
                        // below closes it only if it is set. This pause lets that thread create
                        // the dialog first.
                        Thread.Sleep(3000);

                        if (launchParms != null && launchParms.MutexesToWait != null && launchParms.MutexesToWait.Count > 0)
                        {
                            foreach (string mutexName in launchParms.MutexesToWait)
                            {
                                if (!string.IsNullOrEmpty(mutexName))
                                {
                                    bool createdNew = false;
                                    using (Mutex mutexAppInstance = new Mutex(false, mutexName, out createdNew))
                                    {
                                        // createdNew being true means no other process had created
                                        // this mutex, so there is nothing to wait for.
                                        if (!createdNew)
                                        {
                                            // The mutex is acquired and released at once, so this
                                            // only waits until the holder lets go; a holder that
                                            // ended without releasing leaves it abandoned.
                                            try
                                            {
                                                mutexAppInstance.WaitOne();
                                            }
                                            catch (AbandonedMutexException)
                                            {
                                            }
                                            mutexAppInstance.ReleaseMutex();
                                        }
                                    }
                                }
                            }
                        }

                        ApplicationUpdater updater = ApplicationUpdaterManager.GetUpdater(appId);

                        // Both handlers are attached before ResumePendingUpdates, so activation
                        // results raised during the resume update UpdateError and the exit code.
                        updater.ActivationError += new ActivationErrorEventHandler(Updater_ActivationError);
                        updater.ActivationCompleted += new Microsoft.ApplicationBlocks.Updater.ActivationCompletedEventHandler(Updater_ActivationComplete);

                        updater.ResumePendingUpdates();
                    }
                    finally
                    {
                        try
                        {
                            // Runs on success and on failure, so the progress dialog never
                            // outlives the update step.
                            if (UpdatingDialog != null)
                            {
                                UpdatingDialog.CloseForm();
                                UpdatingDialog.Dispose();
                                UpdatingDialog = null;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure to read the launch file, wait or resume is reported like a failed
                    // activation, and nothing is started.
                    UpdateError = true;
                    Common.ReportException(ex, true);
                    Environment.ExitCode = 4;
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }

            if (!UpdateError)
            {
                // A launch file with no executables, or no launch file at all, falls through to
                // the restart message.
                if (execFiles != null && execFiles.Length > 0)
                {
                    foreach (string execFile in execFiles)
                    {
                        try
                        {
                            // Each path is relative to the host working directory, and the "runas"
                            // verb asks the shell for an elevated start. On failure, the path
                            // details are added to the exception's Data and it is rethrown, which
                            // skips the remaining files.
                            System.Diagnostics.ProcessStartInfo execPSI = new System.Diagnostics.ProcessStartInfo(Path.Combine(hostWorkingDirectory, execFile));
                            execPSI.Verb = "runas";
                            System.Diagnostics.Process.Start(execPSI);
                        }
                        catch (Exception ex)
                        {
                            ex.Data.Add("FilePath", Path.Combine(hostWorkingDirectory, execFile));
                            ex.Data.Add("HostWorkingDirectory", hostWorkingDirectory);
                            ex.Data.Add("FileName", execFile);
                            throw ex;
                        }
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(productName))
                    {
                        // Fallback title and name for the message box when the launch file gave no
                        // product name.
                        productName = "Update Suite";
                    }

                    string message = string.Format("{0} update succeeded.  Please restart the application.", productName);

                    MessageBox.Show(message, productName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private static void Updater_ActivationComplete(object sender, ActivationCompleteEventArgs e)
        {
            // Each completion overwrites the flag, so a later successful result clears an earlier
            // failure.
            UpdateError = !e.Success;
        }

        /// <summary>
        /// Closes the progress dialog, reports the error and sets exit code 4, but leaves
        /// UpdateError unchanged.
        /// </summary>
        private static void Updater_ActivationError(object sender, ManifestErrorEventArgs e)
        {
            try
            {
                if (UpdatingDialog != null)
                {
                    UpdatingDialog.CloseForm();
                    UpdatingDialog = null;
                }
            }
            catch
            {
            }

            Common.ReportException(e.Exception, true);
            Environment.ExitCode = 4;
        }

        #endregion
    }
}
