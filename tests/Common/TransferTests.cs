/*
 * Integration tests for the FTP, zip, proxy and remoting helpers. They run against a loopback FTP
 * server started as a Python script, zip archives built on the fly, and an in-process HTTP
 * listener. Each test gets its own scratch folder. Dispose kills the FTP process if a test started
 * one and it is still running. The proxy test saves the process-wide default proxy and restores it
 * afterwards, because the helpers replace it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Principal;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using SyteVia.Common;
using SyteVia.Common.Security;
using Xunit;

namespace SyteVia.Tests.Common
{
    public class TransferTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so this initializer gives every test a fresh
        /// folder.
        /// </summary>
        private readonly string _Folder = Gui.NewFolder();
        /// <summary>
        /// Set only by StartFtpServer; it stays null in tests that use no FTP server, which Dispose
        /// allows for.
        /// </summary>
        private Process _Server;

        public void Dispose()
        {
            if (this._Server != null && !this._Server.HasExited) this._Server.Kill();
        }

        private static int FreePort()
        {
            // Port 0 makes the OS pick an unused loopback port. The listener is stopped straight
            // away so that the number can be bound by another process, or used as a port with
            // nothing listening.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts the loopback FTP server on an empty root folder.
        /// </summary>
        private string StartFtpServer()
        {
            string root = Path.Combine(this._Folder, "server");
            Directory.CreateDirectory(root);
            int port = FreePort();
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Common", "ftpserver.py");
            // The script path and root folder are quoted in case they contain spaces. They are
            // followed by the port and the user name and password that the tests pass to the
            // parameter objects.
            this._Server = Process.Start(new ProcessStartInfo("/usr/bin/python3", string.Format("\"{0}\" \"{1}\" {2} tester secret", script, root, port)) { UseShellExecute = false });
            // Polls up to 100 times, 100 ms apart (about ten seconds), until a TCP connect
            // succeeds. A refused connect sleeps and retries, and the loop ends after the
            // hundredth try either way.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) break;
                }
                catch (SocketException) { Thread.Sleep(100); }
            }
            // The host:port form that FtpOperationParameters and FtpConnectionParameters take as
            // their server.
            return "127.0.0.1:" + port;
        }

        [Fact]
        public void FtpUploadsListsAndDownloadsAFolder()
        {
            string server = this.StartFtpServer();
            string local = Path.Combine(this._Folder, "local");
            Directory.CreateDirectory(Path.Combine(local, "sub"));
            File.WriteAllText(Path.Combine(local, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(local, "b.csv"), "1,2,3");
            File.WriteAllText(Path.Combine(local, "c.log"), "not sent");
            File.WriteAllText(Path.Combine(local, "sub", "d.txt"), "delta");
            // bare/deep/e.txt passes the filter, but it is the one file the test expects to raise
            // an error event rather than complete.
            Directory.CreateDirectory(Path.Combine(local, "bare", "deep"));
            File.WriteAllText(Path.Combine(local, "bare", "deep", "e.txt"), "its remote parent is missing");

            List<string> events = new List<string>();
            // The "txt, csv" filter keeps a.txt, b.csv, sub/d.txt and bare/deep/e.txt, so c.log is
            // never sent.
            FtpOperationParameters upload = new FtpOperationParameters(server, "tester", "secret", "up", local + Path.DirectorySeparatorChar, "txt, csv", true);
            // The remote "up" folder must not exist before the first upload.
            Assert.False(FtpUtility.FtpDirectoryExists(upload));
            upload.FtpFileOperationStarting += (s, e) => events.Add("start " + Path.GetFileName(e.File));
            upload.FtpFileOperationComplete += (s, e) => events.Add("done " + Path.GetFileName(e.File));
            upload.FtpFileOperationSkipping += (s, e) => events.Add("skip " + Path.GetFileName(e.File));
            upload.FtpFileOperationError += (s, e) => events.Add("error " + Path.GetFileName(e.File));

            // Four files pass the filter and e.txt fails, so three uploaded paths come back:
            // a.txt, b.csv and sub/d.txt.
            Assert.Equal(3, FtpUtility.FtpUploadFiles(upload).Length);
            Assert.Contains("done d.txt", events);
            Assert.Contains("error e.txt", events);
            // The file lands under server/up/sub, so the upload recreated the local subfolder
            // remotely.
            Assert.Equal("delta", File.ReadAllText(Path.Combine(this._Folder, "server", "up", "sub", "d.txt")));
            Assert.False(File.Exists(Path.Combine(this._Folder, "server", "up", "c.log")));

            events.Clear();
            // A second identical run returns an empty array and raises exactly three skip events,
            // one for each file already present.
            Assert.Empty(FtpUtility.FtpUploadFiles(upload));
            Assert.Equal(3, events.Count(e => e.StartsWith("skip")));

            // A handler that throws keeps neither the handlers after it from running nor their cancel.
            FtpOperationParameters cancelled = new FtpOperationParameters(server, "tester", "secret", "up", Path.Combine(local, "a.txt"), "", false, true);
            cancelled.FtpFileOperationStarting += (s, e) => { throw new InvalidOperationException(); };
            cancelled.FtpFileOperationStarting += (s, e) => e.Cancel = true;
            // A cancelled upload returns null, not the empty array returned above when every file
            // was skipped.
            Assert.Null(FtpUtility.FtpUploadFiles(cancelled));

            FtpConnectionParameters connection = new FtpConnectionParameters(server, "tester", "secret", "up");
            // Lists only the immediate entries of "up": two files and the sub folder. The list is
            // sorted because the test relies on no server order.
            Assert.Equal(new[] { "a.txt", "b.csv", "sub" }, FtpUtility.FtpGetFileList(connection).OrderBy(n => n).ToArray());
            // 5 is the byte length of "alpha".
            Assert.Equal(5, FtpUtility.FtpFileGetSize(connection, "a.txt"));
            Assert.True(FtpUtility.FtpFileExists(connection, "b.csv"));
            Assert.False(FtpUtility.FtpFileExists(connection, "c.log"));
            Assert.True(FtpUtility.FtpDirectoryExists(connection));
            // Creating a folder that already exists still returns true.
            Assert.True(FtpUtility.FtpCreateDirectory(connection));

            string back = Path.Combine(this._Folder, "back");
            Directory.CreateDirectory(back);
            // The filter is "txt" only, so b.csv stays remote, and d.txt is written to back/sub,
            // mirroring the remote tree.
            string[] downloaded = FtpUtility.FtpDownloadFiles(new FtpOperationParameters(server, "tester", "secret", "up", back, "txt", true));
            Assert.Equal(new[] { Path.Combine(back, "a.txt"), Path.Combine(back, "sub", "d.txt") }, downloaded.OrderBy(n => n).ToArray());
            Assert.Equal("delta", File.ReadAllText(Path.Combine(back, "sub", "d.txt")));
        }

        [Fact]
        public void FtpWithWrongCredentialsRaisesTheError()
        {
            string server = this.StartFtpServer();
            // Same server and user as before, with a wrong password and the constructor that takes
            // no filter.
            FtpOperationParameters download = new FtpOperationParameters(server, "tester", "wrong", "up", this._Folder);
            int errors = 0;
            download.FtpFileOperationError += (s, e) => errors++;

            Assert.Throws<FtpFileOperationException>(() => FtpUtility.FtpDownloadFiles(download));
            // The failed login both raises the error event exactly once and throws, in that order
            // of checks.
            Assert.Equal(1, errors);
            // With bad credentials the existence check returns false instead of throwing.
            Assert.False(FtpUtility.FtpDirectoryExists(download));
        }

        /// <summary>
        /// Writes a uniquely named archive in the test folder. Names ending in "/" become directory
        /// entries with no data. Every other entry holds 5000 'x' characters followed by its own
        /// name, so setup.exe is 5009 bytes and its content identifies it.
        /// </summary>
        private string WriteZip(params string[] entries)
        {
            string path = Path.Combine(this._Folder, Guid.NewGuid().ToString("N") + ".zip");
            // Disposing the ZipOutputStream writes the archive's central directory and closes the
            // file.
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(path)))
            {
                foreach (string entry in entries)
                {
                    zip.PutNextEntry(new ZipEntry(entry));
                    if (!entry.EndsWith("/"))
                    {
                        byte[] data = Encoding.ASCII.GetBytes(new string('x', 5000) + entry);
                        zip.Write(data, 0, data.Length);
                    }
                }
            }
            return path;
        }

        [Fact]
        public void ZipEntriesFolderTreeAndInstallerStatus()
        {
            ZipUtility zip = new ZipUtility();
            string archive = this.WriteZip("setup.exe", "docs/", "docs/readme.txt", "docs/more/", "docs/more/notes.txt");

            // Entries come back in archive order, directory entries included with their trailing
            // slash.
            Assert.Equal(new[] { "setup.exe", "docs/", "docs/readme.txt", "docs/more/", "docs/more/notes.txt" }, zip.GetZipFileEntries(archive).Select(e => e.Name).ToArray());
            Assert.Empty(zip.GetZipFileEntries(this.WriteZip()));

            ArrayList names = new ArrayList();
            List<ZipInnerFile> files = new List<ZipInnerFile>();
            List<ZipDirectory> directories = new List<ZipDirectory>();
            // Fills three caller-owned lists. names receives the entry names, while files and
            // directories receive only top-level items. Nested folders and their files hang off
            // each ZipDirectory.
            zip.ParseEntries(archive, names, files, directories);
            Assert.Contains("setup.exe", names.Cast<string>());
            Assert.Equal("setup.exe", Assert.Single(files).FileName);
            ZipDirectory docs = Assert.Single(directories);
            Assert.Equal("docs", docs.DirectoryName);
            Assert.Equal("readme.txt", Assert.Single(docs.Files).FileName);
            Assert.Equal("notes.txt", Assert.Single(Assert.Single(docs.SubDirectories).Files).FileName);

            // A deep clone copies the subdirectory objects, whereas the plain Clone below shares
            // the file objects.
            ZipDirectory deep = (ZipDirectory)docs.DeepClone(new SyteVia.Common.Types.CloneParameters { IsDeepCopy = true });
            Assert.NotSame(docs.SubDirectories[0], deep.SubDirectories[0]);
            Assert.Equal("notes.txt", deep.SubDirectories[0].Files[0].FileName);
            Assert.Same(docs.Files[0], ((ZipDirectory)docs.Clone()).Files[0]);

            // "SETUP.EXE" matches the setup.exe entry despite case. An expected name that is
            // absent while setup.exe is present gives the nonstandard status, and an empty name
            // list gives the missing status.
            Assert.Equal(ZipUtility.DAMZipFileStatus.SingleInstallFile, zip.DetermineZipFileStatus(new[] { "SETUP.EXE" }, names));
            Assert.Equal(ZipUtility.DAMZipFileStatus.NonstandardInstallFileName, zip.DetermineZipFileStatus(new[] { "install.exe" }, names));
            Assert.Equal(ZipUtility.DAMZipFileStatus.MissingInstallFile, zip.DetermineZipFileStatus(new[] { "install.exe" }, new ArrayList()));
        }

        /// <summary>
        /// Subscribes the caller's lists to the given ZipUtility and starts the asynchronous
        /// extraction. It then blocks until extractionFinished fires and returns that event's
        /// arguments. Each call adds handlers again, so every call is given a fresh ZipUtility.
        /// </summary>
        private static ExtractionFinishedEventArgs Extract(ZipUtility zip, string archive, string target, List<ProgressEventArgs> progress, List<string> finishedFiles)
        {
            ExtractionFinishedEventArgs finished = null;
            ManualResetEvent done = new ManualResetEvent(false);
            zip.progressChanged += (s, e) => progress.Add(e);
            zip.currentFileFinishedExtracting += (s, name) => finishedFiles.Add(name);
            zip.extractionFinished += (s, e) => { finished = e; done.Set(); };
            zip.unZipAsnc(archive, target);
            // The test fails if extraction has not finished within 20 seconds.
            Assert.True(done.WaitOne(20000));
            return finished;
        }

        [Fact]
        public void ZipExtractsAsynchronouslyWithProgress()
        {
            ZipUtility zip = new ZipUtility();
            string archive = this.WriteZip("setup.exe", "docs/", "docs/readme.txt");
            string target = Path.Combine(this._Folder, "out");
            List<ProgressEventArgs> progress = new List<ProgressEventArgs>();
            List<string> finishedFiles = new List<string>();

            ExtractionFinishedEventArgs finished = Extract(zip, archive, target, progress, finishedFiles);

            Assert.Null(finished.Exception);
            Assert.Equal(Path.GetFileName(archive), finished.FileName);
            // Only file entries are reported, by their archive paths; "docs/" is not.
            Assert.Equal(new[] { "setup.exe", "docs/readme.txt" }, finishedFiles);
            Assert.Equal(100, progress.Last().PercentComplete);
            // Checks the extracted content through the entry name that WriteZip appended.
            Assert.EndsWith("docs/readme.txt", File.ReadAllText(Path.Combine(target, "docs", "readme.txt")));
            // Extracting leaves the archive readable, with all three entries intact.
            Assert.Equal(3, zip.GetZipFileEntries(archive).Count);

            // A stop asked for while a file takes over five seconds ends the run after that file,
            // and a folder that was there before keeps its files.
            File.WriteAllText(Path.Combine(this._Folder, "keep.txt"), "mine");
            ZipUtility slow = new ZipUtility();
            bool asked = false;
            // The first progress event requests the stop and then blocks for six seconds inside
            // the handler. Later events pass through unchanged.
            slow.progressChanged += (s, e) => { if (!asked) { asked = true; slow.StopExtraction = true; Thread.Sleep(6000); } };
            finishedFiles.Clear();
            // Extracts into the test folder itself, which already holds keep.txt.
            Extract(slow, archive, this._Folder, progress, finishedFiles);
            Assert.Empty(finishedFiles);
            Assert.True(File.Exists(Path.Combine(this._Folder, "keep.txt")));

            Assert.Null(Extract(new ZipUtility(), this.WriteZip(), Path.Combine(this._Folder, "empty"), progress, finishedFiles).Exception);
            // A missing archive is reported through the finished event's Exception rather than
            // thrown from unZipAsnc.
            Assert.IsType<FileNotFoundException>(Extract(new ZipUtility(), Path.Combine(this._Folder, "none.zip"), target, progress, finishedFiles).Exception);
        }

        /// <summary>
        /// A plain HTTP proxy on loopback that answers every request itself with 200 and keeps
        /// each request line.
        /// </summary>
        private static TcpListener StartProxy(out int port, List<string> requests)
        {
            // Binding port 0 lets the OS choose; the chosen port is handed back through the out
            // parameter.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Serves one connection at a time on a background thread. When the test calls Stop,
            // AcceptTcpClient throws, the catch ends the thread, and the process is not held open.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        using (TcpClient client = listener.AcceptTcpClient())
                        {
                            NetworkStream stream = client.GetStream();
                            StreamReader reader = new StreamReader(stream);
                            requests.Add(reader.ReadLine());
                            // Drains the headers up to the blank line that ends them, or until end
                            // of stream, where ReadLine returns null.
                            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                            byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                            stream.Write(answer, 0, answer.Length);
                        }
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return listener;
        }

        [Fact]
        public void ProxyIsTestedThenSetAsTheDefault()
        {
            int port;
            List<string> requests = new List<string>();
            // Saved so that the finally block can put the process-wide default back.
            IWebProxy before = WebRequest.DefaultWebProxy;
            TcpListener listener = StartProxy(out port, requests);
            try
            {
                // SetProxy sends a test request through the proxy and returns true once it
                // succeeds. The single recorded line is an absolute-URI GET, the form a proxy
                // receives.
                Assert.True(ProxyUtility.SetProxy("Acme", "Client", "http://127.0.0.1", port.ToString(), "", ""));
                Assert.StartsWith("GET http://www.driver-support.example/", Assert.Single(requests));
                Assert.Equal(new Uri(string.Format("http://127.0.0.1:{0}/", port)), ((WebProxy)WebRequest.DefaultWebProxy).Address);

                // With a null proxy the URL is fetched directly, so the request line carries only
                // the path. The installed default then has no address.
                Assert.True(ProxyUtility.SetDefaultProxy(string.Format("http://127.0.0.1:{0}/direct", port), null));
                Assert.Equal("GET /direct HTTP/1.1", requests[1]);
                Assert.Null(((WebProxy)WebRequest.DefaultWebProxy).Address);

                WebProxy given = new WebProxy(string.Format("http://127.0.0.1:{0}", port));
                // A proxy passed in is used for the test request and installed as the same
                // instance.
                Assert.True(ProxyUtility.SetDefaultProxy("http://www.driver-support.example/given", given));
                Assert.Equal("GET http://www.driver-support.example/given HTTP/1.1", requests[2]);
                Assert.Same(given, WebRequest.DefaultWebProxy);

                // FreePort returns a port with nothing listening, so the test request fails and
                // both helpers return false.
                Assert.False(ProxyUtility.SetProxy("Acme", "Client", "http://127.0.0.1", FreePort().ToString(), "", ""));
                Assert.False(ProxyUtility.SetDefaultProxy(string.Format("http://127.0.0.1:{0}/", FreePort()), null));
            }
            finally
            {
                // Restores the default proxy and stops the listener whether or not an assertion
                // failed.
                WebRequest.DefaultWebProxy = before;
                listener.Stop();
            }
        }

        /// <summary>
        /// A MarshalByRefObject type handed to the registration call as the served type.
        /// </summary>
        public class Echo : MarshalByRefObject
        {
            public string Say(string text)
            {
                return text;
            }
        }

        [Fact]
        public void RemotingChannelRegistersAndUnregisters()
        {
            // S-1-1-0 is the well-known SID of the World (Everyone) group.
            Assert.Equal("S-1-1-0", SidTranslator.GetSid(WellKnownSidType.WorldSid));
            Assert.False(RemotingUtility.IsRemotingChannelRegistered("syte-test"));

            // The authorised group's name is looked up in advapi32, which Mono does not have.
            Assert.Throws<DllNotFoundException>(() => RemotingUtility.RegisterRemotingChannel("syte-test", "syte-test-port", "echo", typeof(Echo)));

            // Registers an IPC channel directly under the same name, with security off, so that
            // the name-based lookup can be checked.
            Hashtable properties = new Hashtable { { "name", "syte-test" }, { "portName", "syte-test-port" } };
            IpcChannel channel = new IpcChannel(properties, null, null);
            System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(channel, false);
            Assert.True(RemotingUtility.IsRemotingChannelRegistered("syte-test"));

            RemotingUtility.UnRegisterRemotingChannel(channel);
            Assert.False(RemotingUtility.IsRemotingChannelRegistered("syte-test"));
        }
    }
}
