/*
 * Reads and writes the update helper's launch file through the ClientBase XML hooks. ReadXmlItem
 * is called for each child element and dispatches on its local name. WriteXmlElements writes the
 * base elements first and then this class's own. The element names in the two methods must match
 * each other, or a written file no longer reads back. Lists go through ReadStringList and
 * WriteStringList, and a list left null is not written, so on reading it stays null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using SyteVia.Common.Client;
using SyteVia.Common.Serialization;

namespace SyteVia.ClientUpdater.Library
{
    /// <summary>
    /// The launch file that tells the update helper what to wait for and what to start afterwards.
    /// Each list is written as an element holding one "string" element per entry.
    /// </summary>
    [XmlRoot("LaunchParms")]
    public class LaunchParms : ClientBase
    {
        #region Constructors (1)

        public LaunchParms()
        {
        }

        #endregion Constructors

        #region Properties (6)

        /// <summary>
        /// Where the file was loaded from; not stored in the file.
        /// </summary>
        [XmlIgnore]
        public string FilePath { get; set; }

        public bool StandaloneMode { get; set; }

        public string HostWorkingDirectory { get; set; }

        public List<string> ExecutableFilesToStart { get; set; }

        public List<string> FileNamesToWait { get; set; }

        public List<string> MutexesToWait { get; set; }

        #endregion Properties

        #region Methods (3)

        // Protected Methods (2) 

        protected override void ReadXmlItem(XmlReaderHelper helper)
        {
            // Matching uses the local name only and is case-sensitive; an element this class does
            // not know is passed on to ClientBase.
            switch (helper.LocalName)
            {
                case "standaloneMode":
                    this.StandaloneMode = helper.ReadElementAsBool();
                    break;
                case "hostWorkingDirectory":
                    this.HostWorkingDirectory = helper.ReadElementAsString();
                    break;
                case "executableFilesToStart":
                    this.ExecutableFilesToStart = ReadStringList(helper);
                    break;
                case "fileNamesToWait":
                    this.FileNamesToWait = ReadStringList(helper);
                    break;
                case "mutexesToWait":
                    this.MutexesToWait = ReadStringList(helper);
                    break;
                default:
                    base.ReadXmlItem(helper);
                    break;
            }
        }

        protected override void WriteXmlElements(XmlWriterHelper helper)
        {
            base.WriteXmlElements(helper);

            helper.WriteElement("standaloneMode", this.StandaloneMode);
            helper.WriteElement("hostWorkingDirectory", this.HostWorkingDirectory);
            WriteStringList(helper, "executableFilesToStart", this.ExecutableFilesToStart);
            WriteStringList(helper, "fileNamesToWait", this.FileNamesToWait);
            WriteStringList(helper, "mutexesToWait", this.MutexesToWait);
        }

        // Private Methods (2) 

        private static List<string> ReadStringList(XmlReaderHelper helper)
        {
            List<string> list = new List<string>();
            // The callback reads each item's text and appends it, so the entries keep the order in
            // which they are handed over. A list element present in the file always yields a new
            // list, never null.
            SerializationUtility.ReadXml(helper, item => list.Add(item.ReadElementAsString()));
            return list;
        }

        private static void WriteStringList(XmlWriterHelper helper, string name, List<string> list)
        {
            // A null list writes nothing at all, while an empty list writes an empty element, so
            // the two can be told apart in the file.
            if (list == null) return;

            helper.WriteStartElement(name);
            foreach (string value in list)
            {
                helper.WriteElement("string", value);
            }
            helper.WriteEndElement();
        }

        #endregion Methods
    }
}
