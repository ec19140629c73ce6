/*
 * Runs the update helper as a separate mono process and checks its windows, exit codes and the
 * files it keeps, removes or writes. Helpers write the LaunchParms file, lay out a pending update
 * under PendingUpdates/app1, and start the program with its working directory, HOME and
 * XDG_CONFIG_HOME all set to the test folder, where the tests then look for the saved exception
 * file. Tests that need running programs start a named sleeper first. Two tests instead load
 * MainForm or the Program class in this process and reach private members by reflection. Dialogs
 * are answered by title, and every run is bounded by a WaitForExit timeout.
 */
extern alias Updater;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Updater::SyteVia.ClientUpdater.Library;
using SyteVia.ClientUpdater.WaitForExecutablesExitProcess;
using SyteVia.Common.Serialization;
using Xunit;

namespace SyteVia.Tests.ClientUpdater
{
    /// <summary>
    /// The update helper run as a user runs it: mono WaitForExecutablesExitProcess.exe launchFile appId isInternalDisplay.
    /// </summary>
    public class WaitForExecutablesExitProcessTests
    {
        /// <summary>
        /// Title of the window listing programs that must exit; tests wait for it to appear and to
        /// vanish.
        /// </summary>
        private const string WaitWindow = "Running Applications that Require Update";

        /// <summary>
        /// Made anew for each test; holds the launch file, scripts, markers and the app folder
        /// updates are written to.
        /// </summary>
        private readonly string _Folder = Gui.NewFolder();

        /// <summary>
        /// Null unless a test sets it, in which case WriteLaunchFile uses the test folder as the
        /// host working directory.
        /// </summary>
        private string _HostWorkingDirectory;

        private string LaunchFile
        {
            // Whether this file still exists after a run shows if the helper kept or removed it.
            get { return Path.Combine(this._Folder, "launch.xml"); }
        }

        private void WriteLaunchFile(string productName, string[] fileNamesToWait, string[] executableFilesToStart, string[] mutexesToWait)
        {
            // Null arrays stay null in the saved parameters rather than becoming empty lists, so
            // tests can leave out programs to wait for, programs to start or mutexes.
            LaunchParms parms = new LaunchParms();
            parms.DistributorName = "Acme";
            parms.ProductName = productName;
            parms.HostWorkingDirectory = this._HostWorkingDirectory ?? this._Folder;
            parms.FileNamesToWait = fileNamesToWait == null ? null : fileNamesToWait.ToList();
            parms.ExecutableFilesToStart = executableFilesToStart == null ? null : executableFilesToStart.ToList();
            parms.MutexesToWait = mutexesToWait == null ? null : mutexesToWait.ToList();
            parms.Save<LaunchParms>(this.LaunchFile);
        }

        /// <summary>
        /// A pending update for app1 that brings Client.sh; with missingFile, its manifest also lists a file that isn't there.
        /// </summary>
        private void WritePendingUpdate(bool missingFile)
        {
            // Layout is PendingUpdates/appId/updateId under the test folder; the resume test
            // expects this folder to be gone once the update is applied.
            string update = Path.Combine(this._Folder, "PendingUpdates", "app1", "update1");
            Directory.CreateDirectory(update);
            Gui.WriteMarkerScript(Path.Combine(update, "Client.sh"));
            // The location is the app folder, so applying the update is expected to put Client.sh
            // there; Missing.dll is listed with no file, which the activation test expects to fail
            // with FileNotFoundException.
            File.WriteAllText(Path.Combine(update, "manifest.xml"),
                "<manifest><application><location>" + Path.Combine(this._Folder, "app") + "</location><entryPoint file=\"Client.sh\" /></application>" +
                "<files><file source=\"Client.sh\" />" + (missingFile ? "<file source=\"Missing.dll\" />" : "") + "</files></manifest>");
        }

        private Process StartProgram(params string[] args)
        {
            // The helper executable is expected beside the test assembly.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WaitForExecutablesExitProcess.exe");
            // Each argument is quoted so paths with spaces stay one argument.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
            info.UseShellExecute = false;
            info.WorkingDirectory = this._Folder;
            // MONO_IOMAP=all makes Mono match file names without regard to case or path separator
            // style.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Pointing HOME and XDG_CONFIG_HOME at the test folder keeps per-user files the helper
            // writes inside the test folder.
            info.EnvironmentVariables["HOME"] = this._Folder;
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = this._Folder;
            return Process.Start(info);
        }

        [Fact]
        public void FewerThanThreeArgumentsEndAtOnceWithoutWindow()
        {
            // With only two arguments the helper is expected to exit with 0 and show nothing, even
            // though no launch file was written.
            using (Process p = this.StartProgram(this.LaunchFile, "app1"))
            {
                Assert.True(p.WaitForExit(20000));
                Assert.Equal(0, p.ExitCode);
            }
        }

        [Fact]
        public void ThirdArgumentThatIsNoBooleanIsReportedAndSaved()
        {
            // A valid launch file is written so the failure can only come from the third argument.
            this.WriteLaunchFile("Acme Client", null, null, null);

            using (Process p = this.StartProgram(this.LaunchFile, "app1", "maybe"))
            {
                // The error dialog's title is the exception type name, so answering
                // FormatException confirms how "maybe" was rejected.
                Gui.Answer("FormatException");
                Assert.True(p.WaitForExit(20000));
            }

            // The reported exception is saved as ClientUpdaterException.xml in the working folder,
            // and the launch file is kept.
            Exception saved = ExceptionSerializer.DeserializeExceptionFromFile(Path.Combine(this._Folder, "ClientUpdaterException.xml"));
            Assert.IsType<FormatException>(saved);
            Assert.True(File.Exists(this.LaunchFile));
        }

        [Fact]
        public void WaitWindowClosesByItselfWhenTheProgramExits()
        {
            // The sleeper lives 4 seconds, so the wait window must close by itself once it exits,
            // with no click.
            using (Process sleeper = Gui.StartNamedSleep(this._Folder, "acmeclient", 4))
            {
                this.WriteLaunchFile("Acme Client", new[] { "acmeclient.exe" }, null, null);

                using (Process p = this.StartProgram(this.LaunchFile, "app1", "False"))
                {
                    // The window must appear and then disappear, each within the limit passed.
                    Assert.NotNull(Gui.WaitForWindow(WaitWindow, 20));
                    Assert.True(Gui.WaitForNoWindow(WaitWindow, 20));
                    Assert.True(sleeper.HasExited);

                    // After the wait the helper shows a message titled with the product name;
                    // answering it lets the process exit with 0, and the launch file is then
                    // removed.
                    Gui.Answer("Acme Client");
                    Assert.True(p.WaitForExit(20000));
                    Assert.Equal(0, p.ExitCode);
                }
            }

            Assert.False(File.Exists(this.LaunchFile));
        }

        [Fact]
        public void CancelUpdateKeepsTheLaunchFileAndResumesNothing()
        {
            // A pending update is present so the test can show that cancelling applies none of it.
            this.WritePendingUpdate(false);

            using (Process sleeper = Gui.StartNamedSleep(this._Folder, "acmeclient", 60))
            {
                this.WriteLaunchFile("Acme Client", new[] { "acmeclient.exe" }, null, null);

                using (Process p = this.StartProgram(this.LaunchFile, "app1", "False"))
                {
                    // Cancelling while the 60-second sleeper still runs ends the helper; the
                    // sleeper is killed afterwards so it does not outlive the test.
                    Gui.Click("&Cancel Update");
                    Assert.True(p.WaitForExit(20000));
                }

                sleeper.Kill();
            }

            // The launch file stays and the update's Client.sh never reaches the app folder.
            Assert.True(File.Exists(this.LaunchFile));
            Assert.False(File.Exists(Path.Combine(this._Folder, "app", "Client.sh")));
        }

        [Fact]
        public void WaitWindowListsTheRunningProgramAndRetryRefreshes()
        {
            using (Process sleeper = Gui.StartNamedSleep(this._Folder, "acmeclient", 60))
            {
                // The pause lets the sleeper be listed when MainForm fills its list during
                // construction.
                Thread.Sleep(500);
                using (MainForm form = new MainForm(new[] { "acmeclient.exe" }, this._Folder))
                {
                    // The private list view is read by reflection to check the row contents.
                    ListView list = (ListView)typeof(MainForm).GetField("processesListView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

                    // One row: process name without extension, its folder in the second column,
                    // and image index 0.
                    Assert.Equal(1, form.RunningProcessCount);
                    Assert.Equal("acmeclient", list.Items[0].Text);
                    Assert.Equal(this._Folder, list.Items[0].SubItems[1].Text);
                    Assert.Equal(0, list.Items[0].ImageIndex);

                    sleeper.Kill();
                    sleeper.WaitForExit();
                    // Calling the private Retry handler re-scans; with the sleeper gone the count
                    // drops to 0 and the form sets DialogResult.OK, which closes a form shown
                    // modally.
                    typeof(MainForm).GetMethod("retryButton_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });

                    Assert.Equal(0, form.RunningProcessCount);
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
            }
        }

        [Fact]
        public void MutexesAreWaitedForBehindTheProgressWindow()
        {
            // The test takes started.marker appearing as the sign that Client.sh ran.
            Gui.WriteMarkerScript(Path.Combine(this._Folder, "Client.sh"));
            this.WriteLaunchFile("Acme Client", null, new[] { "Client.sh" }, new[] { "AcmeClientRunning" });
            string marker = Path.Combine(this._Folder, "started.marker");

            // The test thread owns the named mutex from creation, so the helper has to wait until
            // it is released.
            using (Mutex held = new Mutex(true, "AcmeClientRunning"))
            {
                // The private static Main runs in this process so its static _updatingDialog field
                // can be inspected afterwards.
                MethodInfo main = typeof(MainForm).Assembly.GetType("SyteVia.ClientUpdater.WaitForExecutablesExitProcess.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
                Thread run = new Thread(() => main.Invoke(null, new object[] { new[] { this.LaunchFile, "app1", "False" } }));
                // STA because Main shows WinForms windows on this thread.
                run.SetApartmentState(ApartmentState.STA);
                run.Start();

                // The progress window titled Application Update appears while the helper waits; 4
                // seconds later Client.sh must still not have started.
                Assert.NotNull(Gui.WaitForWindow("Application Update", 20));
                Thread.Sleep(4000);
                Form progress = (Form)main.DeclaringType.GetField("_updatingDialog", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                Assert.False(File.Exists(marker), "started before the mutex was let go");

                // Releasing the mutex lets Main start Client.sh and return, after which the
                // progress form must be disposed.
                held.ReleaseMutex();
                Assert.True(run.Join(20000), "still waiting");
                Assert.True(progress.IsDisposed, "progress window left open");
            }

            // The script runs in its own process, so the marker is polled for up to 50 × 100 ms =
            // 5 s.
            for (int i = 0; i < 50 && !File.Exists(marker); i++) Thread.Sleep(100);
            Assert.True(File.Exists(marker), "program not started");
        }

        [Fact]
        public void PendingUpdateIsResumedAndTheProgramStarted()
        {
            this.WritePendingUpdate(false);
            // The host working directory is the app folder the update writes to, so Client.sh
            // started there leaves its marker in app.
            this._HostWorkingDirectory = Path.Combine(this._Folder, "app");
            this.WriteLaunchFile("Acme Client", null, new[] { "Client.sh" }, null);

            // No window needs answering: the update applies, Client.sh starts, and the helper
            // exits with 0.
            using (Process p = this.StartProgram(this.LaunchFile, "app1", "False"))
            {
                Assert.True(p.WaitForExit(30000));
                Assert.Equal(0, p.ExitCode);
            }

            for (int i = 0; i < 50 && !File.Exists(Path.Combine(this._Folder, "app", "started.marker")); i++) Thread.Sleep(100);
            Assert.True(File.Exists(Path.Combine(this._Folder, "app", "started.marker")));
            Assert.False(Directory.Exists(Path.Combine(this._Folder, "PendingUpdates", "app1", "update1")));
        }

        [Fact]
        public void ActivationErrorIsReportedAndNothingStarted()
        {
            // Missing.dll makes activation fail; the Client.sh in the test folder would leave a
            // marker there if it were started anyway.
            this.WritePendingUpdate(true);
            Gui.WriteMarkerScript(Path.Combine(this._Folder, "Client.sh"));
            this.WriteLaunchFile("Acme Client", null, new[] { "Client.sh" }, null);

            using (Process p = this.StartProgram(this.LaunchFile, "app1", "False"))
            {
                Gui.Answer("FileNotFoundException");
                Assert.True(p.WaitForExit(20000));
                // The test expects exit code 4 for this failure, as for an unreadable launch file.
                Assert.Equal(4, p.ExitCode);
            }

            Assert.False(File.Exists(Path.Combine(this._Folder, "started.marker")));
            Assert.IsType<FileNotFoundException>(ExceptionSerializer.DeserializeExceptionFromFile(Path.Combine(this._Folder, "ClientUpdaterException.xml")));
        }

        [Fact]
        public void UnreadableLaunchFileIsReportedAndNoSuccessShown()
        {
            // The helper is expected to report the unreadable file as InvalidOperationException
            // and exit with 4 without any success message.
            File.WriteAllText(this.LaunchFile, "not a launch file");

            using (Process p = this.StartProgram(this.LaunchFile, "app1", "False"))
            {
                Gui.Answer("InvalidOperationException");
                Assert.True(p.WaitForExit(20000));
                Assert.Equal(4, p.ExitCode);
            }
        }

        [Fact]
        public void WithoutProgramsToStartTheRestartMessageShows()
        {
            // Empty product name and nothing to start; with True as third argument a restart
            // message titled Update Suite is expected.
            this.WriteLaunchFile("", null, null, null);

            using (Process p = this.StartProgram(this.LaunchFile, "app1", "True"))
            {
                Gui.Answer("Update Suite");
                Assert.True(p.WaitForExit(20000));
                Assert.Equal(0, p.ExitCode);
            }
        }

        [Fact]
        public void DebugFlagShowsTheAttachMessageFirstAndKeepsTheLaunchFile()
        {
            this.WriteLaunchFile("Acme Client", null, null, null);

            // A fourth argument /debug first shows a message titled with the helper's own name,
            // then the product message, and the launch file is kept.
            using (Process p = this.StartProgram(this.LaunchFile, "app1", "False", "/debug"))
            {
                Gui.Answer("WaitForExecutablesExitProcess");
                Gui.Answer("Acme Client");
                Assert.True(p.WaitForExit(20000));
            }

            Assert.True(File.Exists(this.LaunchFile));
        }
    }
}
