/*
 * Holds per-user download preferences (a download location and a count of simultaneous downloads)
 * in a DownloadSettings.dat configuration file. Load tries to read the file. If it gets no object,
 * it creates a new one and saves it at once, so the file exists from then on. Either way,
 * SetSingletonInstance stamps the object with the given distributor and product names and
 * publishes it as Instance. The XML read/write overrides and CopyFrom cover the two fields on top
 * of what the base class handles.
 */
using System;
using System.Xml.Serialization;
using SyteVia.Common.Serialization;
using SyteVia.Common.Types;

namespace SyteVia.Common.Client
{
    public sealed class DownloadSettings : ClientConfigBase
    {
        private const string CONFIG_FILENAME = "DownloadSettings.dat";

        private static DownloadSettings instance = null;
        public static DownloadSettings Instance => instance;

        /// <summary>
        /// Never returns null unless CreateInstance does. A read that throws is handled and then
        /// treated the same as a missing file.
        /// </summary>
        public static DownloadSettings Load(string distributorName, string productName)
        {
            DownloadSettings settings = null;

            try
            {
                settings = Load<DownloadSettings>(distributorName, productName);
            }
            catch (Exception exception)
            {
                ExceptionUtility.HandleException(exception, "Other");
            }

            if (settings != null)
            {
                // Stamps a loaded object with the caller's names, replacing whatever names the
                // stored file held.
                SetSingletonInstance(settings, distributorName, productName);
            }
            else
            {
                settings = CreateInstance<DownloadSettings>(distributorName, productName);
                // Marks the new object as the singleton before Save, so it is saved after the
                // names and flag have been set.
                SetSingletonInstance(settings, distributorName, productName);
                settings.Save();
            }

            return settings;
        }

        private static void SetSingletonInstance(
            DownloadSettings settings, string distributorName, string productName)
        {
            // A null argument leaves the current Instance untouched.
            if(settings == null) return;
            settings.DistributorName = distributorName;
            settings.ProductName = productName;
            settings.IsSingletonInstance = true;
            instance = settings;
        }

        /// <summary>
        /// Field defaults: an empty location and one simultaneous download.
        /// </summary>
        private string downloadLocation = string.Empty;
        private int simultaneousDownloads = 1;

        [XmlElement("downloadLocation", Order = 2)]
        public string DownloadLocation { get { return downloadLocation; } set { downloadLocation = value; } }

        [XmlElement("simultaneousDownloads", Order = 3)]
        public int SimultaneousDownloads { get { return simultaneousDownloads; } set { simultaneousDownloads = value; } }

        protected override string GetConfigFileDirectory()
        {
            return UserAppDataPath;
        }

        public override void CopyFrom(ICloneable o, CloneParameters parameters)
        {
            base.CopyFrom(o, parameters);

            // Only a DownloadSettings source supplies the two fields. Any other source gets just
            // the base copy.
            if (o is DownloadSettings)
            {
                var source = (DownloadSettings)o;

                downloadLocation = source.downloadLocation;
                simultaneousDownloads = source.simultaneousDownloads;
            }
        }

        public override void Save()
        {
            Save<DownloadSettings>(this);
        }

        protected override void ReadXmlItem(XmlReaderHelper helper)
        {
            var localName = helper.LocalName;

            switch (localName)
            {
                case "downloadLocation": downloadLocation = helper.ReadElementAsString(); break;
                // The count is read as an integer and stored as read, with no range applied here.
                case "simultaneousDownloads": simultaneousDownloads = helper.ReadElementAsInt(); break;
                default: base.ReadXmlItem(helper); break;
            }
        }

        protected override void WriteXmlElements(XmlWriterHelper helper)
        {
            base.WriteXmlElements(helper);

            helper.WriteElement("downloadLocation", DownloadLocation);
            helper.WriteElement("simultaneousDownloads", SimultaneousDownloads);
        }

        public DownloadSettings(string distributorName, string productName)
            : base(distributorName, productName, CONFIG_FILENAME)
        { }

        /// <summary>
        /// Chains to the two-name constructor first, then sets both values through the properties.
        /// </summary>
        public DownloadSettings(
            string distributorName, string productName,
            string downloadLocation, int simultaneousDownloads)
            : this(distributorName, productName)
        {
            DownloadLocation = downloadLocation;
            SimultaneousDownloads = simultaneousDownloads;
        }

        public DownloadSettings(DownloadSettings clone)
            : base(clone)
        { }

        private DownloadSettings()
            : base(CONFIG_FILENAME)
        { }
    }
}
