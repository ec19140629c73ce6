// Replacement for the Microsoft.ApplicationBlocks.Updater application block (not served as a
// package), with the members the update helper calls. ResumePendingUpdates applies the pending
// updates of one application: each is a folder <PendingUpdatesFolder>/<applicationId>/<update>/
// holding manifest.xml and the files it lists; the files are copied into the manifest's
// application location and the folder is removed. PendingUpdatesFolder is an appSettings entry.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Microsoft.ApplicationBlocks.Updater
{
    public delegate void ActivationErrorEventHandler(object sender, ManifestErrorEventArgs e);
    public delegate void ActivationCompletedEventHandler(object sender, ActivationCompleteEventArgs e);

    public class ManifestErrorEventArgs : EventArgs
    {
        public ManifestErrorEventArgs(Manifest manifest, Exception exception)
        {
            this.Manifest = manifest;
            this.Exception = exception;
        }

        public Manifest Manifest { get; private set; }

        public Exception Exception { get; private set; }
    }

    public class ActivationCompleteEventArgs : EventArgs
    {
        public ActivationCompleteEventArgs(Manifest manifest, bool success)
        {
            this.Manifest = manifest;
            this.Success = success;
        }

        public Manifest Manifest { get; private set; }

        public bool Success { get; private set; }
    }

    [XmlRoot("manifest")]
    public class Manifest
    {
        [XmlElement("application")]
        public ApplicationManifest Application { get; set; }

        [XmlArray("files")]
        [XmlArrayItem("file")]
        public List<FileManifest> Files { get; set; }
    }

    /// <summary>
    /// The application: its folder, the entryPoint element (file attribute) and the properties
    /// element.
    /// </summary>
    public class ApplicationManifest
    {
        [XmlElement("location")]
        public string Location { get; set; }

        [XmlAnyElement("entryPoint")]
        public XmlElement StartCommand { get; set; }

        [XmlAnyElement("properties")]
        public XmlElement Any { get; set; }
    }

    public class FileManifest
    {
        [XmlAttribute("source")]
        public string Source { get; set; }
    }

    public static class ApplicationUpdaterManager
    {
        public static ApplicationUpdater GetUpdater(string applicationId)
        {
            return new ApplicationUpdater(applicationId);
        }
    }

    public class ApplicationUpdater
    {
        public ApplicationUpdater(string applicationId)
        {
            this.ApplicationId = applicationId;
        }

        public string ApplicationId { get; private set; }

        public event ActivationErrorEventHandler ActivationError;

        public event ActivationCompletedEventHandler ActivationCompleted;

        public void ResumePendingUpdates()
        {
            string root = ConfigurationManager.AppSettings["PendingUpdatesFolder"];
            string folder = string.IsNullOrEmpty(root) ? null : Path.Combine(root, this.ApplicationId);
            if (folder == null || !Directory.Exists(folder)) return;

            string[] updates = Directory.GetDirectories(folder);
            Array.Sort(updates, StringComparer.Ordinal);
            foreach (string update in updates)
            {
                Manifest manifest = null;
                try
                {
                    using (FileStream stream = File.OpenRead(Path.Combine(update, "manifest.xml")))
                    {
                        manifest = (Manifest)new XmlSerializer(typeof(Manifest)).Deserialize(stream);
                    }

                    foreach (FileManifest file in manifest.Files)
                    {
                        string target = Path.Combine(manifest.Application.Location, file.Source);
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.Copy(Path.Combine(update, file.Source), target, true);
                    }

                    Directory.Delete(update, true);
                }
                catch (Exception ex)
                {
                    if (this.ActivationError != null) this.ActivationError(this, new ManifestErrorEventArgs(manifest, ex));
                    if (this.ActivationCompleted != null) this.ActivationCompleted(this, new ActivationCompleteEventArgs(manifest, false));
                    continue;
                }

                if (this.ActivationCompleted != null) this.ActivationCompleted(this, new ActivationCompleteEventArgs(manifest, true));
            }
        }
    }
}

namespace Microsoft.ApplicationBlocks.Updater.Configuration
{
    /// <summary>
    /// The configuration of an activation processor; AnyElement holds its properties element.
    /// </summary>
    public class ActivationProcessorProviderData
    {
        [XmlAnyElement]
        public XmlElement AnyElement { get; set; }
    }
}
