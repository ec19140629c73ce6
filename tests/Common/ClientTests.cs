using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using SyteVia.Common;
using SyteVia.Common.Client;
using SyteVia.Common.Cryptography;
using SyteVia.Common.FileDownloader;
using Xunit;

namespace SyteVia.Tests.Common
{
    /// <summary>
    /// XmlRoot names the root element config for XML serialisation.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("config")]
    public class DefaultsConfig : ClientStaticConfig
    {
        /// <summary>
        /// The file name is resolved beside the library assembly, the same path the static
        /// configuration test computes and deletes.
        /// </summary>
        public DefaultsConfig()
            : base("defaults-test.config")
        {
        }

        /// <summary>
        /// Overridden only to attach a DefaultValue; a new instance with no file is expected to
        /// start with fr-FR.
        /// </summary>
        [DefaultValue("fr-FR")]
        public override string Culture
        {
            get { return base.Culture; }
            set { base.Culture = value; }
        }

        [DefaultValue("support@example.com")]
        public override string SupportEmail
        {
            get { return base.SupportEmail; }
            set { base.SupportEmail = value; }
        }
    }

    public class TestAppSettings : ClientAppSettingsBase
    {
        /// <summary>
        /// Static so the count spans instances; the test zeroes it before the creations it counts.
        /// </summary>
        public static int Upgrades;

        public TestAppSettings(string distributorName, string productName)
            : base(distributorName, productName)
        {
        }

        /// <summary>
        /// Counts each call before the base upgrade runs.
        /// </summary>
        public override void Upgrade()
        {
            Upgrades++;
            base.Upgrade();
        }

        protected override Version CurrentSchemaVersion
        {
            get { return new Version(2, 0, 0, 0); }
        }
    }

    public class LoadingSettings : ClientConfigBase
    {
        public LoadingSettings()
        {
        }

        /// <summary>
        /// Passing true makes construction load loading.dat, which the lock-order test relies on.
        /// </summary>
        public LoadingSettings(string distributorName, string productName)
            : base(distributorName, productName, "loading.dat", true)
        {
        }

        /// <summary>
        /// Keeps the file in the per-user app data folder.
        /// </summary>
        protected override string GetConfigFileDirectory()
        {
            return UserAppDataPath;
        }
    }

    public class ClientTests
    {
        /// <summary>
        /// Guid "N" text is 32 hex digits; the first 8 keep each test's folders apart from other
        /// tests and earlier runs.
        /// </summary>
        private readonly string _Distributor = "Acme" + Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void AppDataFoldersComeFromDistributorAndProduct()
        {
            // Paths are ApplicationData/distributor/product and
            // CommonApplicationData/distributor/product.
            string user = ClientUtility.GetUserAppDataPath(this._Distributor, "Client");
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), this._Distributor, "Client"), user);
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), this._Distributor, "Client"), ClientUtility.GetCommonAppDataPath(this._Distributor, "Client"));

            // ClientBase appends the file name to the user path, and the folder is expected to
            // exist afterwards.
            Assert.Equal(Path.Combine(user, "a.dat"), ClientBase.GetUserAppDataPath(this._Distributor, "Client", "a.dat"));
            Assert.True(Directory.Exists(user));
        }

        [Fact]
        public void SettingsFilesSaveLoadReloadAndDelete()
        {
            ProxySettings proxy = new ProxySettings(this._Distributor, "Client", "proxy.local", "8080", "ann", "secret", true);
            proxy.Save();
            // The saved file must not show the address as plain text.
            Assert.DoesNotContain("proxy.local", File.ReadAllText(proxy.FileFullName));
            Assert.Equal(proxy.FileFullName, ClientConfigBase.GetConfigFilePath<ProxySettings>(this._Distributor, "Client"));

            ProxySettings loaded = ProxySettings.Load(this._Distributor, "Client");
            Assert.Equal("proxy.local", loaded.Address);
            Assert.Equal("8080", loaded.Port);
            Assert.True(loaded.IsActive);
            Assert.True(ClientConfigBase.Load<ProxySettings>(this._Distributor, "Client").IsLoaded);

            string distributorName, productName;
            // A blank DownloadSettings is passed with the path of a ProxySettings file, and both
            // names still come back from the path.
            Assert.True(ClientConfigBase.GetDistributorProductNamesFromPath(new DownloadSettings("", ""), loaded.FileFullName, out distributorName, out productName));
            Assert.Equal(this._Distributor, distributorName);
            Assert.Equal("Client", productName);

            DownloadSettings download = new DownloadSettings(this._Distributor, "Client");
            download.DownloadLocation = "/tmp/downloads";
            download.SimultaneousDownloads = 4;
            // Saved through SerializationBase directly, then read by Reload on a fresh instance,
            // which sets IsLoaded and both values.
            SyteVia.Common.Serialization.SerializationBase.Save<DownloadSettings>(download, download.FileFullName, Encoding.UTF8);
            DownloadSettings reloaded = new DownloadSettings(this._Distributor, "Client");
            reloaded.Reload();
            Assert.True(reloaded.IsLoaded);
            Assert.Equal(4, reloaded.SimultaneousDownloads);
            Assert.Equal("/tmp/downloads", reloaded.DownloadLocation);

            CPUID cpu = new CPUID(this._Distributor, "Client") { ProcessorName = "Test CPU", CodeName = "Lake" };
            cpu.Save();
            Assert.Equal("Lake", CPUID.Load(this._Distributor, "Client").CodeName);

            // After Delete the file is gone and the generic Load returns null instead of throwing.
            reloaded.Delete();
            Assert.False(File.Exists(reloaded.FileFullName));
            Assert.Null(ClientConfigBase.Load<DownloadSettings>(this._Distributor, "Client"));
        }

        [Fact]
        public void LoadAndALoadingConstructorTakeTheLocksInOneOrder()
        {
            LoadingSettings saved = new LoadingSettings(this._Distributor, "Client");
            saved.Save();
            // The lock object kept for this path.
            object pathLock = IOUtility.GetPathSyncLock(saved.FileFullName);

            // Background threads, so a deadlock fails the test by timeout instead of keeping the
            // test run alive.
            Thread constructing = new Thread(() => new LoadingSettings(this._Distributor, "Client")) { IsBackground = true };
            Thread loading = new Thread(() =>
            {
                // This thread holds the path lock while the constructor thread starts and, 500 ms
                // later, calls Load; if Load and the loading constructor took their locks in
                // opposite orders, the threads would block each other and the joins would time
                // out.
                lock (pathLock)
                {
                    constructing.Start();
                    Thread.Sleep(500);
                    ClientConfigBase.Load<LoadingSettings>(saved.FileFullName);
                }
            }) { IsBackground = true };
            loading.Start();
            // Each thread gets up to 10 seconds to finish.
            Assert.True(loading.Join(10000) && constructing.Join(10000));
        }

        [Fact]
        public void UnreadableSettingsFileIsDeletedAndTheErrorRaised()
        {
            string path = ClientConfigBase.GetConfigFilePath<DownloadSettings>(this._Distributor, "Client");
            File.WriteAllText(path, "not a settings file");

            // An unparsable file makes Load throw with LoadExceptionDefault in Data and delete the
            // file.
            Exception ex = Assert.ThrowsAny<Exception>(() => ClientConfigBase.Load<DownloadSettings>(path));
            Assert.True(ex.Data.Contains("LoadExceptionDefault"));
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void StaticConfigurationTakesDefaultsThenItsFile()
        {
            // The file sits in the library assembly's folder; deleting it first makes the values
            // come from the attributes.
            string path = Path.Combine(Path.GetDirectoryName(typeof(ClientStaticConfigBase).Assembly.Location), "defaults-test.config");
            File.Delete(path);

            DefaultsConfig defaults = new DefaultsConfig();
            Assert.Equal("fr-FR", defaults.Culture);
            Assert.Equal("support@example.com", defaults.SupportEmail);
            // IsLoaded is true even though no file existed.
            Assert.True(defaults.IsLoaded);

            defaults.Culture = "de-DE";
            defaults.Save();
            try
            {
                DefaultsConfig loaded = ClientConfigBase.Load<DefaultsConfig>(path);
                Assert.Equal("de-DE", loaded.Culture);
                // SetAsSingletonInstance makes this object the shared
                // ClientStaticConfigBase.Instance.
                loaded.SetAsSingletonInstance();
                Assert.Same(loaded, ClientStaticConfigBase.Instance);
                Assert.True(loaded.IsSingletonInstance);
            }
            finally
            {
                // Removed so later runs start from the attributes again.
                File.Delete(path);
            }
        }

        [Fact]
        public void AppSettingsUpgradeAndCarryProxyAndDownloadSettings()
        {
            // Static state set inside the separate application domain is discarded with that
            // domain.
            Gui.InOwnDomain(AppSettingsInOwnDomain);
        }

        private static void AppSettingsInOwnDomain()
        {
            string distributor = "Acme" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string product = "Client" + distributor;
            // A proxy file saved before any settings exist is expected to be picked up by the
            // settings created below.
            new ProxySettings(distributor, product, "proxy.local", "3128", "", "", true).Save();

            // Settings that earlier runs saved go back to their defaults first.
            ClientAppSettingsBase.CreateInstance<TestAppSettings>(distributor, product).Reset();
            // Zeroed after the reset so only the creations below are counted.
            TestAppSettings.Upgrades = 0;

            TestAppSettings settings = ClientAppSettingsBase.CreateInstance<TestAppSettings>(distributor, product);
            Assert.Equal(new Version(2, 0, 0, 0), settings.SavedSchemaVersion);
            Assert.True(settings.FirstRun);
            Assert.Equal("proxy.local", settings.ProxySettings.Address);

            settings.FirstRun = false;
            settings.DownloadSettings.SimultaneousDownloads = 6;
            settings.Save();
            // Saving the settings also writes the nested download settings to their own file, read
            // back here.
            Assert.Equal(6, DownloadSettings.Load(distributor, product).SimultaneousDownloads);

            // The next start reads the saved flag and schema version, so it does not upgrade again.
            TestAppSettings again = ClientAppSettingsBase.CreateInstance<TestAppSettings>(distributor, product);
            Assert.False(again.FirstRun);
            // One upgrade over two creations: the first upgraded, the second did not.
            Assert.Equal(1, TestAppSettings.Upgrades);
        }

        [Fact]
        public void LicenceFileHoldsEncryptedTokensForThisMachine()
        {
            LicenseFile licence = new LicenseFile(this._Distributor, "Client", "test.lic");
            string fingerPrint = new FingerPrint().Value(false);
            Assert.Equal(8, fingerPrint.Length);
            // The machine token starts with the 8-character fingerprint, and the user token is the
            // empty Guid until a key is registered.
            Assert.StartsWith(fingerPrint, licence.MachineToken);
            Assert.Equal(Guid.Empty.ToString(), licence.UserToken);
            // Tokens are stored encrypted, so the plain machine token does not appear in the file.
            Assert.DoesNotContain(licence.MachineToken, File.ReadAllText(licence.FileFullName));

            ComputerInfo info = new ComputerInfo(this._Distributor, "Client", "test.lic");
            Assert.False(info.HasRegistrationKey);
            Guid key = Guid.NewGuid();
            // Setting RegistrationKey writes it as the user token, seen by fresh LicenseFile and
            // ComputerInfo instances.
            info.RegistrationKey = key;
            Assert.Equal(key.ToString(), new LicenseFile(this._Distributor, "Client", "test.lic").UserToken);
            Assert.True(new ComputerInfo(this._Distributor, "Client", "test.lic").HasRegistrationKey);

            // Attributes are reset so File.Create can overwrite the file.
            File.SetAttributes(licence.FileFullName, FileAttributes.Normal);
            // Rewrites the file in its layout, a header string then the encrypted machine and user
            // tokens, with a machine token that does not belong to this machine.
            using (BinaryWriter writer = new BinaryWriter(File.Create(licence.FileFullName)))
            {
                writer.Write("DO NOT MODIFY");
                writer.Write(Cryptographer.EncryptDefault("0THERPC0-1111-2222-3333-444455556666"));
                writer.Write(Cryptographer.EncryptDefault(key.ToString()));
            }
            LicenseFile moved = new LicenseFile(this._Distributor, "Client", "test.lic");
            // A machine token that does not match this machine is replaced by one starting with
            // Value(true), while the registered key is kept.
            Assert.StartsWith(new FingerPrint().Value(true), moved.MachineToken);
            Assert.Equal(key.ToString(), moved.UserToken);
        }

        [Fact]
        public void TrialFlagFlipsThroughTheRegistry()
        {
            TrialDownload trial = new TrialDownload();
            // FlipSwitch(false) sets the trial flag and true clears it, the cleared state showing
            // as Data = 1 under that key; the last call restores the flag for later runs.
            trial.FlipSwitch(false);
            Assert.True(trial.HasTrialDownload);
            trial.FlipSwitch(true);
            Assert.False(new TrialDownload().HasTrialDownload);
            Assert.Equal(1, Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Authority").GetValue("Data"));
            trial.FlipSwitch(false);
        }

        [Fact]
        public void ComputerInventoryFallsBackWhereWmiIsMissing()
        {
            ComputerInfo info = new ComputerInfo(this._Distributor, "Client", "test.lic");
            // Where WMI gives nothing, text values fall back to Unknown or None, resolution comes
            // from the primary screen and the OS is Unknown.
            Assert.Equal("Unknown", info.Manufacturer);
            Assert.Equal("Unknown", info.BIOS.BIOSVersion);
            Assert.Equal("None", info.SoundCard);
            Assert.Equal(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width, info.HorzontalResolution);
            Assert.NotEmpty(info.FreeHDSpace);
            Assert.False(info.HasDVDRom);
            Assert.Equal(Environment.MachineName, info.ComputerName);
            Assert.Equal(OperatingSystems.Unknown, info.OperatingSystem);
        }

        [Fact]
        public void OperatingSystemsAreIdentified()
        {
            Assert.Equal(2, OperatingSystemInfo.GetOperatingSystems(true).Count);
            Assert.Equal(OperatingSystems.Unknown, OSUtility.GetOperatingSystemEnum());
            Assert.Equal("Unknown", OSUtility.GetFriendlyOSName());
            // Win32NT-6.1-8 maps to Windows7x64 and Win32NT-6.1-4 to the name Windows 7.
            Assert.Equal(OperatingSystems.Windows7x64, OSUtility.GetOperatingSystemEnum("Win32NT-6.1-8"));
            Assert.Equal("Windows 7", OSUtility.GetFriendlyOSName("Win32NT-6.1-4"));
            Assert.Equal("Win32NT-6.1-8", OSUtility.GetOperatingSystemInfo("Win32NT-6.1-8").FunkyString);
            // An unknown identifier comes back unchanged as its own friendly name.
            Assert.Equal("not-an-os", OSUtility.GetFriendlyOSName("not-an-os"));

            Assert.Equal(OperatingSystems.Unknown, OSUtility.GetOperatingSystemInfo().OperatingSystemEnum);
            Assert.Equal(OperatingSystems.AllOperatingSystems, OperatingSystemInfo.AllSupportedOperatingSystems);
            // Combining Windows7 and Windows7x64 gives AllOperatingSystems, and comparing
            // AllOperatingSystems with Windows7 gives the overlap, Windows7.
            Assert.Equal(OperatingSystems.AllOperatingSystems, OperatingSystemInfo.CombineOperatingSystems(OperatingSystems.Windows7, OperatingSystems.Windows7x64));
            Assert.Equal(OperatingSystems.Windows7, OperatingSystemInfo.CompareOperatingSystems(OperatingSystems.AllOperatingSystems, OperatingSystems.Windows7));
            Assert.True(OperatingSystemInfo.IsAllOperatingSystems(OperatingSystems.AllOperatingSystems));
            Assert.Equal(OperatingSystems.Windows7x64, OperatingSystemInfo.GetOperatingSystemValues("Win7x64"));
        }

        [Fact]
        public void DebugHelpersOpenFileAndThreadCulture()
        {
            // ClientUtility reads the same debug machine list, matching Build-Box regardless of
            // case.
            Assert.True(ClientUtility.IsDebugMachineEnabled());
            Assert.True(ClientUtility.IsDebugMachine("Build-Box"));
            Assert.False(ClientUtility.IsDebugMachine("elsewhere"));

            string folder = Gui.NewFolder();
            Gui.WriteMarkerScript(Path.Combine(folder, "open.sh"));
            // With true the marker must already exist when OpenFile returns.
            Assert.True(ClientUtility.OpenFile(IntPtr.Zero, Path.Combine(folder, "open.sh"), true));
            Assert.True(File.Exists(Path.Combine(folder, "started.marker")));
            // A null path gives false.
            Assert.False(ClientUtility.OpenFile(IntPtr.Zero, null, false));

            DownloaderConfig config = new DownloaderConfig { Culture = "de-DE" };
            // SetThreadCulture sets the UI culture and returns true for a known name, and returns
            // false for an unknown one.
            Assert.True(config.SetThreadCulture());
            Assert.Equal("de-DE", System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
            config.Culture = "no such culture";
            Assert.False(config.SetThreadCulture());
        }
    }
}
