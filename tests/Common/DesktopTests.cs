/*
 * Exercises the desktop helpers of the common library: reflection utilities, rounded paths and
 * drawing, a timer whose ticks must not overlap, registry- and shell-backed Windows helpers, and
 * the double-click and restore-point wrappers. The host is Unix-like under Mono, so the registry
 * is Mono's and the browser and explorer are shell scripts written to a temp folder. Each script
 * writes its arguments to a marker file, and the test polls for that file. Publisher, Subscriber
 * and Order exist only as targets for the reflection test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SyteVia.Common;
using SyteVia.Common.Graphics;
using Xunit;

namespace SyteVia.Tests.Common
{
    /// <summary>
    /// Its event is private, so only reflection can attach to it; Raise returns 1 when a handler
    /// ran and 0 when none is attached, which lets the test confirm a detach.
    /// </summary>
    public class Publisher
    {
        private event EventHandler Hidden;

        public int Raise()
        {
            if (this.Hidden == null) return 0;
            this.Hidden(this, EventArgs.Empty);
            return 1;
        }
    }

    /// <summary>
    /// OnHidden is private and only counts calls, so it is reached solely through a delegate made
    /// by reflection; Describe&lt;T&gt; appends the type argument's simple name to the prefix.
    /// </summary>
    public class Subscriber
    {
        public int Calls;

        private void OnHidden(object sender, EventArgs e)
        {
            this.Calls++;
        }

        public static string Describe<T>(string prefix)
        {
            return prefix + typeof(T).Name;
        }
    }

    /// <summary>
    /// Root object for the dotted-path pattern, which walks from it through Customer to Email.
    /// </summary>
    public class Order
    {
        public Customer Customer { get; set; }
    }

    public class DesktopTests
    {
        [Fact]
        public void ReflectionHelpers()
        {
            // Arguments are (candidate, base): Customer counts as an implementation of Contact but
            // not the reverse.
            Assert.True(ReflectionUtility.IsImplementationOf(typeof(Customer), typeof(Contact)));
            Assert.True(ReflectionUtility.IsImplementationOf<List<int>, IEnumerable<int>>());
            Assert.False(ReflectionUtility.IsImplementationOf(typeof(Contact), typeof(Customer)));
            // GetReferenceType turns a value type into its nullable form and leaves a reference
            // type unchanged.
            Assert.Equal(typeof(int?), ReflectionUtility.GetReferenceType(typeof(int)));
            Assert.Equal(typeof(string), ReflectionUtility.GetReferenceType(typeof(string)));
            Assert.IsType<List<string>>(ReflectionUtility.CreateGenericInstance(typeof(List<>), typeof(string)));
            // Describe<int> is invoked with "type " as prefix, giving "type " plus
            // typeof(int).Name, that is "type Int32".
            Assert.Equal("type Int32", ReflectionUtility.InvokeGenericMethod(typeof(Subscriber), typeof(int), "Describe", new object[] { "type " }));

            Publisher publisher = new Publisher();
            Subscriber subscriber = new Subscriber();
            // The returned delegate is kept because DetachEventHandler needs that instance; once
            // it is removed, the event is null again and Raise returns 0.
            Delegate handler = ReflectionUtility.AttachEventHandler(subscriber, "OnHidden", publisher, "Hidden");
            publisher.Raise();
            Assert.Equal(1, subscriber.Calls);
            ReflectionUtility.DetachEventHandler(handler, publisher, "Hidden");
            Assert.Equal(0, publisher.Raise());

            Assert.Equal(typeof(void), ReflectionUtility.GetDelegateReturnType(typeof(EventHandler)));
            Assert.Equal(new[] { typeof(object), typeof(EventArgs) }, ReflectionUtility.GetDelegateParameterTypes(typeof(EventHandler)));
            Assert.Contains(typeof(Customer), ReflectionUtility.GetDerivedTypes(typeof(Contact), typeof(Contact).Assembly));

            Order order = new Order { Customer = new Customer { Email = "ann@example.com" } };
            Dictionary<string, object> roots = new Dictionary<string, object> { { "Order", order } };
            // Each %%Root.Path%% token is looked up by its first segment in roots and then walked
            // property by property; a token whose root is absent stays in the text unchanged.
            Assert.Equal("Hi ann@example.com!", ReflectionUtility.ResolveObjectHierarchyPattern(roots, "Hi %%Order.Customer.Email%%!"));
            Assert.Equal("Hi %%Missing.Name%%", ReflectionUtility.ResolveObjectHierarchyPattern(roots, "Hi %%Missing.Name%%"));
            // The Value form starts from an object directly, so the path leaves out the root name.
            Assert.Equal("ann@example.com", ReflectionUtility.ResolveObjectHierarchyPatternValue(order, "Customer.Email"));
        }

        [Fact]
        public void RoundedPathsForEveryCornerAndFlip()
        {
            Rectangle r = new Rectangle(10, 10, 100, 60);
            // A radius of 8 on a 100x60 box at (10,10) must still span the whole box: left 10,
            // right 10+100=110, bottom 10+60=70, within one decimal place.
            using (GraphicsPath path = GraphicsUtility.GetRoundedPath(r, 8))
            {
                RectangleF bounds = path.GetBounds();
                Assert.Equal(10, bounds.Left, 1);
                Assert.Equal(110, bounds.Right, 1);
                Assert.Equal(70, bounds.Bottom, 1);
            }

            // Covers all four combinations of horizontal and vertical flip with a positive and a
            // negative corner size; a rounded outline needs more than a rectangle's four points.
            foreach (Curvature.CurvatureCorners flipH in new[] { Curvature.CurvatureCorners.None, Curvature.CurvatureCorners.All })
            {
                foreach (Curvature.CurvatureCorners flipV in new[] { Curvature.CurvatureCorners.None, Curvature.CurvatureCorners.All })
                {
                    foreach (int size in new[] { 6, -6 })
                    {
                        using (GraphicsPath path = Curvature.GetRoundedPath(r, new Curvature(size, size, size, size, flipH, flipV)))
                        {
                            Assert.True(path.PointCount > 4);
                        }
                    }
                }
            }
        }

        [Fact]
        public void DrawingMeasuringAndClipping()
        {
            using (Bitmap bitmap = new Bitmap(120, 40))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 10))
            {
                GraphicsUtility.DrawGradient(g, Color.Red, Color.Blue, 120, 40, LinearGradientMode.Horizontal);
                Assert.True(bitmap.GetPixel(0, 20).R > 200 && bitmap.GetPixel(119, 20).B > 200);
                Assert.True(GraphicsUtility.MeasureStringWidth(g, "wide text", font) > GraphicsUtility.MeasureStringWidth(g, "w", font));

                bool ellipsed = false;
                // The stub width is 10 per character, so the 12-letter text measures 120, above
                // the 80 limit, and is clipped to "abcde..." with ellipsed set; "short" measures
                // 50 and comes back unchanged.
                GraphicsUtility.MeasureStringWidthDelegate tenEach = (graphics, text) => text.Length * 10;
                Assert.Equal("abcde...", GraphicsUtility.CalculateClipText(g, "abcdefghijkl", tenEach, 80, ref ellipsed));
                Assert.True(ellipsed);
                Assert.Equal("short", GraphicsUtility.CalculateClipText(g, "short", tenEach, 80));
            }

            using (Icon icon = new Icon(SystemIcons.Information, 16, 16))
            using (Image image = GraphicsUtility.CreateImageFromIcon(icon))
            using (Image transparent = GraphicsUtility.CreateTransparentImage(image))
            {
                Assert.Equal(image.Size, transparent.Size);
            }

            // PointFToPoint rounds each coordinate: 2.6 becomes 3 and 4.4 becomes 4.
            Assert.Equal(new Point(3, 4), GraphicsUtility.PointFToPoint(new PointF(2.6f, 4.4f)));
            Assert.Equal(new PointF(3, 4), GraphicsUtility.PointToPointF(new Point(3, 4)));
        }

        [Fact]
        public void TimerTicksNeverOverlap()
        {
            // Each tick sleeps 60 ms against a 20 ms interval, so ticks would pile up if they
            // fired regardless; running counts handlers in flight, and any value above 1 is an
            // overlap.
            int running = 0, overlaps = 0, ticks = 0;
            using (TimerHelper timer = new TimerHelper(20) { AutoReset = true })
            {
                timer.Elapsed += (s, e) =>
                {
                    if (Interlocked.Increment(ref running) > 1) overlaps++;
                    Thread.Sleep(60);
                    Interlocked.Increment(ref ticks);
                    Interlocked.Decrement(ref running);
                };
                Assert.False(timer.IsRunning);
                timer.Start();
                Assert.True(timer.IsRunning);
                // At 60 ms per tick, 500 ms leaves room for at least three finished ticks; after
                // Stop the state reads Disabled.
                Thread.Sleep(500);
                timer.Stop();
                Assert.Equal(TimerHelper.TimerStates.Disabled, timer.TimerState);
            }

            Assert.True(ticks >= 3);
            Assert.Equal(0, overlaps);
        }

        [Fact]
        public void WindowsHelpersThroughTheRegistryAndShell()
        {
            string folder = Gui.NewFolder();
            // On this host the shortcut file holds a URL line that points at the target path.
            string shortcut = WindowsUtility.CreateShortcut("Acme", folder, "/opt/acme/client.exe");
            Assert.Contains("URL=file:////opt/acme/client.exe", File.ReadAllText(shortcut));
            // Expected to match whether the process runs as root.
            Assert.Equal(Environment.UserName == "root", WindowsUtility.IsRunningAsAdministrator());

            string browser = Path.Combine(folder, "browser.sh");
            // The script writes its arguments to browser.marker beside itself; below, it is
            // registered as the open command of a test file class.
            File.WriteAllText(browser, "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/browser.marker\"\n");
            Gui.Run("chmod", "+x " + browser);
            // The extension maps to a ProgID whose shell\open\command runs the script with the
            // file as %1; GetRegisteredApplication returns the script path from that command.
            using (RegistryKey type = Registry.ClassesRoot.CreateSubKey(".acmepage")) type.SetValue(null, "AcmePage");
            using (RegistryKey command = Registry.ClassesRoot.CreateSubKey(@"AcmePage\shell\open\command")) command.SetValue(null, browser + " \"%1\"");
            File.WriteAllText(Path.Combine(folder, "page.acmepage"), "<html/>");
            string application = "", command2 = "";
            Assert.True(WindowsUtility.GetRegisteredApplication(Path.Combine(folder, "page.acmepage"), ref application, ref command2));
            Assert.Equal(browser, application);
            // The file none.acmepage is never written, so the lookup fails even though its
            // extension is registered.
            Assert.False(WindowsUtility.GetRegisteredApplication(Path.Combine(folder, "none.acmepage")));

            // With .html mapped to the same class, OpenDefaultBrowser runs the script; the loop
            // waits up to 50 x 100 ms = 5 s for the marker.
            using (RegistryKey html = Registry.ClassesRoot.CreateSubKey(".html")) html.SetValue(null, "AcmePage");
            Assert.True(WindowsUtility.OpenDefaultBrowser("http://127.0.0.1/page"));
            for (int i = 0; i < 50 && !File.Exists(Path.Combine(folder, "browser.marker")); i++) Thread.Sleep(100);
            Assert.Contains("http://127.0.0.1/page", File.ReadAllText(Path.Combine(folder, "browser.marker")));

            string explorer = Path.Combine(folder, "explorer.exe");
            File.WriteAllText(explorer, "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/explorer.marker\"\n");
            Gui.Run("chmod", "+x " + explorer);
            string path = Environment.GetEnvironmentVariable("PATH");
            // Prepending the folder to PATH (colon-separated) lets the script named explorer.exe
            // be found first; the finally block restores PATH. The marker must show "/select,"
            // followed by the shortcut path.
            Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
            try
            {
                WindowsUtility.ShowWindowsExplorer(shortcut);
                for (int i = 0; i < 50 && !File.Exists(Path.Combine(folder, "explorer.marker")); i++) Thread.Sleep(100);
                Assert.Contains("/select," + shortcut, File.ReadAllText(Path.Combine(folder, "explorer.marker")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void InstalledSoftwareAndFileInstallInfo()
        {
            // A random suffix keeps the uninstall key unique per run; both uninstall roots are
            // created so they exist before enumeration.
            string key = "AcmeTest" + Guid.NewGuid().ToString("N").Substring(0, 6);
            foreach (string root in new[] { @"Software\Microsoft\Windows\CurrentVersion\Uninstall", @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall" })
            {
                using (Registry.LocalMachine.CreateSubKey(root)) { }
            }
            using (RegistryKey item = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + key))
            {
                item.SetValue("DisplayName", " Acme Test Suite ");
            }
            // An entry flagged SystemComponent=1 must be left out of the installed list.
            using (RegistryKey hidden = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + key + "Hidden"))
            {
                hidden.SetValue("DisplayName", "Acme Hidden");
                hidden.SetValue("SystemComponent", 1);
            }

            List<SoftwareItem> installed = WindowsUtility.GetInstalledSoftware();
            // Mono's registry keeps key names in lower case.
            SoftwareItem suite = Assert.Single(installed, s => string.Equals(s.Key, key, StringComparison.OrdinalIgnoreCase));
            // Description is the trimmed DisplayName, while GetKey returns the raw value with its
            // spaces.
            Assert.Equal("Acme Test Suite", suite.Description);
            Assert.DoesNotContain(installed, s => s.Description == "Acme Hidden");
            Assert.Equal(" Acme Test Suite ", RegistryUtility.GetKey<string>(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Uninstall\" + key, "DisplayName"));

            // For this assembly, the suite's key and description fill ProductCode and
            // FileDescription, ProductDate is null and Provider is empty; a text file with no
            // version resource gives an empty ProductCode.
            Dictionary<string, string> info = WindowsUtility.GetFileInstallInfo(typeof(SafeValue).Assembly.Location, suite);
            Assert.Null(info["ProductDate"]);
            Assert.Equal("SyteVia.Common.dll", info["FileName"]);
            Assert.Equal("Acme Test Suite", info["FileDescription"]);
            Assert.Equal(suite.Key, info["ProductCode"]);
            Assert.Equal("", info["Provider"]);

            string plain = Path.Combine(Path.GetTempPath(), key + ".txt");
            File.WriteAllText(plain, "no version resource");
            Assert.Equal("", WindowsUtility.GetFileInstallInfo(plain)["ProductCode"]);
        }

        [Fact]
        public void DoubleClickAndRestorePointStopAtTheWindowsCalls()
        {
            // The test object itself is passed as the control. A right-button press raises
            // nothing, while a left press reaches Windows calls that throw on this host.
            DoubleClick clicks = new DoubleClick(this);
            int events = 0;
            clicks.SingleClicked += (s, e) => events++;
            clicks.DoubleClicked += (s, e) => events++;

            clicks.Control_MouseDown(this, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
            Assert.Equal(0, events);
            Assert.ThrowsAny<Exception>(() => clicks.Control_MouseDown(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));

            // CreateRestorePoint throws here as well; VistaUtilityException keeps the inner
            // exception it was built with.
            Assert.ThrowsAny<Exception>(() => SystemUtility.CreateRestorePoint("Before update", 0, 100));
            Assert.Equal("inner", new VistaUtilityException("outer", new Exception("inner")).InnerException.Message);
        }
    }
}
