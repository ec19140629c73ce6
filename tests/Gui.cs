using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyteVia.Tests
{
    /// <summary>
    /// Finds and answers the program's windows on the X display (xdotool), and runs the program.
    /// </summary>
    internal static class Gui
    {
        public static string Run(string file, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output.Trim();
            }
        }

        /// <summary>
        /// The id of the first window whose title is exactly title, waiting up to seconds; null if none shows.
        /// </summary>
        public static string WaitForWindow(string title, int seconds)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(200))
            {
                string id = Run("xdotool", "search --name \"^" + title + "$\"");
                if (id.Length > 0) return id.Split('\n')[0];
            }
            return null;
        }

        public static bool WaitForNoWindow(string title, int seconds)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(200))
            {
                if (Run("xdotool", "search --name \"^" + title + "$\"").Length == 0) return true;
            }
            return false;
        }

        /// <summary>
        /// Presses Enter in the window with that title (answers a message box).
        /// </summary>
        public static void Answer(string title)
        {
            Press(title, "key --window {0} Return");
        }

        public static void Click(string title)
        {
            Press(title, "mousemove --window {0} 5 5 click 1");
        }

        /// <summary>
        /// Presses again until the window is gone, since a window can show before it takes input;
        /// waiting and pressing share 30 s.
        /// </summary>
        private static void Press(string title, string command)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            string id = WaitForWindow(title, 30);
            Assert.NotNull(id);
            for (; DateTime.Now < end; Thread.Sleep(500))
            {
                Run("xdotool", string.Format(command, id));
                Thread.Sleep(500);
                if (Array.IndexOf(Run("xdotool", "search --name \"^" + title + "$\"").Split('\n'), id) < 0) return;
            }
            Assert.Fail(title + " is still shown");
        }

        /// <summary>
        /// Runs the action in an application domain of its own: under Mono, saving application
        /// settings or calling System.Web reloads the host's configuration, which would hide the
        /// test configuration from the tests that follow.
        /// </summary>
        public static void InOwnDomain(CrossAppDomainDelegate action)
        {
            AppDomain domain = AppDomain.CreateDomain("Isolated", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(action);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// A new empty folder under the temp folder.
        /// </summary>
        public static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "syte-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Starts a copy of sleep under another name, so that only the test's process has that name.
        /// </summary>
        public static Process StartNamedSleep(string folder, string name, int seconds)
        {
            string path = Path.Combine(folder, name);
            File.Copy(Run("which", "sleep"), path);
            Run("chmod", "+x " + path);
            return Process.Start(new ProcessStartInfo(path, seconds.ToString()) { UseShellExecute = false });
        }

        /// <summary>
        /// A shell script that writes the marker file beside itself when it runs.
        /// </summary>
        public static void WriteMarkerScript(string path)
        {
            File.WriteAllText(path, "#!/bin/sh\ntouch \"$(dirname \"$0\")/started.marker\"\n");
            Run("chmod", "+x " + path);
        }
    }
}
