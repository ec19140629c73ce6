/*
 * Exercises the updater library's Common helpers: debug-machine settings, exception reporting with
 * its dialog, manifest parsing into entry points and executables, lookup of running processes by
 * file name, and file routines. Each test works in its own folder from the _Folder initializer.
 * The exception test treats ReportException as blocking while its dialog is open, so it answers
 * the dialog from a second thread and joins that thread afterwards. The process test starts a
 * named sleeper process and pauses before its lookups.
 */
extern alias Updater;

using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.ApplicationBlocks.Updater;
using Microsoft.ApplicationBlocks.Updater.Configuration;
using Updater::SyteVia.ClientUpdater.Library;
using Xunit;

namespace SyteVia.Tests.ClientUpdater
{
    using Common = Updater::SyteVia.ClientUpdater.Library.Common;

    public class CommonTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so this runs once per test and
        /// tests never share files.
        /// </summary>
        private readonly string _Folder = Gui.NewFolder();

        [Fact]
        public void DebugSettingsComeFromTheMachineList()
        {
            // The test configuration enables the list "build-box;ci-box".
            Assert.True(Common.IsDebugMachineEnabled());
            // Matching ignores case: the configured list is lower-case and "CI-BOX" still matches.
            Assert.True(Common.IsDebugMachine("CI-BOX"));
            Assert.False(Common.IsDebugMachine("other-box"));
            // With no argument the check uses this machine's own name, and IsDebugRequested is
            // expected to agree with it.
            Assert.Equal(Common.IsDebugMachine(), Common.IsDebugRequested());
            // " /debug" is appended when debug is requested or a debugger is attached, so "-x"
            // becomes "-x /debug"; otherwise it stays "-x".
            Assert.Equal(Common.IsDebugRequested() || Debugger.IsAttached ? "-x /debug" : "-x", Common.AppendDebugRequestedString("-x"));
        }

        [Fact]
        public void ReportedExceptionIsShownSavedAndReadBack()
        {
            // The dialog's title is the shown exception's type name, so answering
            // "ApplicationException" shows the InvalidOperationException was wrapped before
            // display.
            Thread answer = new Thread(() => Gui.Answer("ApplicationException"));
            answer.Start();
            Common.ReportException(new InvalidOperationException("disk full"), "Update failed", true);
            answer.Join();

            // The saved copy is the wrapper, and the caption passed to ReportException is kept
            // under Data["OriginalExceptionMessage"].
            Exception saved = Common.GetSavedClientUpdaterException();
            Assert.IsType<ApplicationException>(saved);
            Assert.Equal("Update failed", saved.Data["OriginalExceptionMessage"]);
        }

        [Fact]
        public void ManifestEntryPointsExecutablesAndProperties()
        {
            // Two entry points share one attribute split by ';', two more sit under properties,
            // and only two of the three files are executables.
            Manifest manifest = (Manifest)new XmlSerializer(typeof(Manifest)).Deserialize(new StringReader(
                "<manifest><application><location>/opt/acme</location><entryPoint file=\"Client.exe;Tray.exe\" />" +
                "<properties><additionalEntryPoints file=\"Helper.exe\"><entryPoint file=\"Agent.exe\" /></additionalEntryPoints></properties></application>" +
                "<files><file source=\"bin/Setup.CMD\" /><file source=\"Client.exe\" /><file source=\"readme.txt\" /></files></manifest>"));

            // Entry points come first from the application entryPoint, in order, then from
            // additionalEntryPoints and its nested entryPoint.
            Assert.Equal(new[] { "Client.exe", "Tray.exe", "Helper.exe", "Agent.exe" }, Common.GetManifestEntryPoints(manifest));
            // Executable files come first with their folder dropped and extension matched
            // regardless of case (bin/Setup.CMD gives Setup.CMD), then entry points not already
            // listed, so Client.exe appears once.
            Assert.Equal(new[] { "Setup.CMD", "Client.exe", "Tray.exe", "Helper.exe", "Agent.exe" }, Common.GetManifestExecutables(manifest));
            // Every element below properties is listed, nested ones included, parent before child.
            Assert.Equal(new[] { "additionalEntryPoints", "entryPoint" }, Common.GetManifestProperties(manifest).ConvertAll(e => e.Name));

            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<properties><a><b /></a></properties>");
            // An AnyElement named properties yields its descendants: a and b make 2.
            Assert.Equal(2, Common.GetActivationProcessorProperties(new ActivationProcessorProviderData { AnyElement = doc.DocumentElement }).Count);
            doc.LoadXml("<other><a /></other>");
            // Any other root name yields null rather than an empty list.
            Assert.Null(Common.GetActivationProcessorProperties(new ActivationProcessorProviderData { AnyElement = doc.DocumentElement }));
        }

        [Fact]
        public void RunningProgramsAreFoundByFileName()
        {
            // The half-second pause lets the sleeper show up in the process list before the
            // lookups.
            using (Process sleeper = Gui.StartNamedSleep(this._Folder, "acmetray", 60))
            {
                Thread.Sleep(500);
                // Only the first name matches; "absent.exe" and the bare "absent" check that
                // misses in either form are skipped.
                string[] names = { "acmetray.exe", "absent.exe", "absent" };

                // The three lookups return ids, the matching input names with extension, and
                // process names without it.
                Assert.Equal(new[] { sleeper.Id }, Common.GetRunningProcessIds(names, true));
                Assert.Equal(new[] { "acmetray.exe" }, Common.GetRunningFileNames(names, true));
                Assert.Equal(new[] { "acmetray" }, Common.GetRunningProcessNames(names, true));
                Assert.True(Common.IsProcessRunning(sleeper));

                sleeper.Kill();
                sleeper.WaitForExit();
                // With nothing running, the id lookup returns null, not an empty array.
                Assert.Null(Common.GetRunningProcessIds(names, true));
            }

            // IsProcessRunning accepts null and reports false.
            Assert.False(Common.IsProcessRunning(null));
            Assert.False(Common.IsFileLocked(Path.Combine(this._Folder, "acmetray")));
            // FileShare.None blocks other openers, so IsFileLocked reports true until this handle
            // closes, and the check must not remove the file.
            using (File.Open(Path.Combine(this._Folder, "acmetray"), FileMode.Open, FileAccess.Read, FileShare.None))
            {
                Assert.True(Common.IsFileLocked(Path.Combine(this._Folder, "acmetray")));
            }
            Assert.True(File.Exists(Path.Combine(this._Folder, "acmetray")));
        }

        [Fact]
        public void FileRoutinesCreateCopyAndDelete()
        {
            // CreateFolder takes a file path and creates its folder chain a/b, not a folder named
            // log.txt.
            string nested = Path.Combine(this._Folder, "a", "b", "log.txt");
            Common.CreateFolder(nested);
            Assert.True(Directory.Exists(Path.GetDirectoryName(nested)));

            // The source name is resolved beside the running library; the result joins the target
            // folder and new name, and the copy folder is created along the way.
            string copied = Common.CopyLocalFile("SyteVia.ClientUpdater.Library.dll", Path.Combine(this._Folder, "copy"), "Library.dll");
            Assert.Equal(Path.Combine(this._Folder, "copy", "Library.dll"), copied);
            Assert.True(File.Exists(copied));
            // A missing source gives an empty string instead of an exception.
            Assert.Equal(string.Empty, Common.CopyLocalFile("Absent.dll", this._Folder));

            // Marking the copy read-only checks that EnsureFileDeleted still removes such files.
            File.SetAttributes(copied, FileAttributes.ReadOnly);
            Common.EnsureFileDeleted(copied);
            Assert.False(File.Exists(copied));
        }
    }
}
